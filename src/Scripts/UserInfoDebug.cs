/*
 * ScriptableObject asset holding a full set of user progress values (currencies, recipes, stats,
 * items, options, hunter-mode and daily-mission state, rewards and purchase flags), plus the
 * serializable daily-mission record it embeds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UserDailyMissionInfo
{
	public int challengingStageId;
	public string dailyMissionStartTime;
	/// <summary>
	/// Initialised to an empty list, so a new record starts with no expired missions instead of
	/// null.
	/// </summary>
	public List<int> expiredDailyMissionList = new List<int>();
	public int leftChallengeCount;
}
public class UserInfoDebug : ScriptableObject {

	public int coinAmount;
	public int eggAmount;
	public List<UserRecipeInfo> userRecipeInfos;
	public int totalStarAmount;
	public int totalScore;
	public int maxComboCount;
	public int maxSameTimeDestroyCount;
	public int totalTrashDestroyCount;
	public int totalPlayTime;
	public List<UserItemInfo> userItems;
	public UserOptionInfo userOptionInfo;
	public UserHunterModeInfo userHunterModeInfo;
	public List<string> shownExplainList;
	public List<UserRewardInfo> userRewardInfos;
	public UserDailyMissionInfo userDailyMissionInfo;
	public List<int> chefList;
	public string skipAppVersion;
	public int saveCount;
	public bool installConfirm;
	public bool premiumPackageBuy;
	public int hunterPlayCount;
	public int hunterClearCount;
}
