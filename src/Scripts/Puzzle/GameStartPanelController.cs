using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniFramework.Generic;

/// <summary>
/// The banner shown when a stage starts: start message, clear condition icons, challenges left.
/// </summary>
public class GameStartPanelController : MonoBehaviour
{
	public Text startMessage;
	public Text challengeCount;
	public Transform iconParent;
	public float showDuration = 1.5f;

	private List<GameObject> icons = new List<GameObject>();

	public void ShowGameStartPanel(string startMessageKey, bool isHunterMode, bool isDailyMission, List<Sprite> clearIcons, Action onFinished)
	{
		TextManager textManager = SingletonMonoBehaviour<TextManager>.Instance;
		startMessage.text = textManager.GetText(LocalizedTextType.GameSceneText, startMessageKey);

		// Hunter and daily mission stages have a limited number of challenges
		UserInfo userInfo = SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo();
		challengeCount.gameObject.SetActive(isHunterMode || isDailyMission);
		if (isHunterMode || isDailyMission)
		{
			int left = isHunterMode ? userInfo.userHunterModeInfo.leftChallengeCount : userInfo.userDailyMissionInfo.leftChallengeCount;
			challengeCount.text = string.Format(textManager.GetText(LocalizedTextType.GameSceneText, "Hunter_Challenge_Count"), left);
		}

		foreach (GameObject icon in icons)
		{
			Destroy(icon);
		}
		icons.Clear();
		foreach (Sprite sprite in clearIcons)
		{
			GameObject icon = new GameObject("clearIcon");
			icon.transform.SetParent(iconParent, false);
			icon.AddComponent<Image>().sprite = sprite;
			icons.Add(icon);
		}

		StopAllCoroutines();
		StartCoroutine(WaitAndFinish(onFinished));
	}

	private IEnumerator WaitAndFinish(Action onFinished)
	{
		yield return new WaitForSeconds(showDuration);
		if (onFinished != null)
		{
			onFinished();
		}
	}
}
