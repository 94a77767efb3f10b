/*
 * Sends the Escape key, which Unity reports for the Android back button, to the most recently
 * registered scene controller, treating the registration list as a stack.
 */
using System.Collections.Generic;
using UnityEngine;
using UniFramework.Generic;
using UniFramework;

public class AndroidBackKeyCheckManager : SingletonMonoBehaviour<AndroidBackKeyCheckManager>
{

	/// <summary>
	/// Order is registration order and the last entry receives the key. SetBaseScene skips
	/// duplicates, so a scene appears at most once.
	/// </summary>
	List<BaseSceneController> baseSceneList = new List<BaseSceneController>();
	private bool backKeyEnable = true;

	private void Update()
	{
		if (backKeyEnable == false) {
			return;
		}

		if (baseSceneList.Count == 0)
		{
			return;
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Example: with A then B registered, B handles the key. After RemoveBaseScene(B), A
			// does.
			BaseSceneController sceneController = baseSceneList[baseSceneList.Count - 1];
			sceneController.OnAndroidBackKey();
		}
	}

	public void SetBaseScene(BaseSceneController baseScene)
	{
		if (!baseSceneList.Contains(baseScene))
		{
			baseSceneList.Add(baseScene);
		}
	}

	public void RemoveBaseScene(BaseSceneController baseScene)
	{
		if (baseSceneList.Contains(baseScene))
		{
			baseSceneList.Remove(baseScene);
		}
	}

	public void RemoveAllBaseScene()
	{
		baseSceneList.Clear();
	}

	public void SetAndroidBackKeyEnable(bool enable) {
		
		backKeyEnable = enable;
	}
}
