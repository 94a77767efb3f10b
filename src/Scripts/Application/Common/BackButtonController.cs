/*
 * Makes the attached Button call the assigned scene's back handler, and does nothing while no
 * scene is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using UniFramework;

public class BackButtonController : MonoBehaviour
{
	[HideInInspector]
	public BaseSceneController baseScene;

	private void Awake()
	{
		ButtonCreator.CreateButton(this.GetComponent<Button>(), OnClick);
	}

	private void OnClick()
	{
		if (baseScene == null)
		{
			return;
		}
		baseScene.OnClickBack(null);
	}
}
