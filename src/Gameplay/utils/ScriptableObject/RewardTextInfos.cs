/*
 * Stores, per reward id, a title and a detail text, each held as English, Japanese and Korean
 * strings inside a ScriptableObject.
 */
using UnityEngine;
using System;

/// <summary>
/// RewardTexto用ScriptableObject　クラス
/// </summary>
public class RewardTextInfos : ScriptableObject
{
	public RewardTextInfo[] rewardTextInfos;
}

[Serializable]
public class RewardTextInfo
{
	public int rewardId;
	public RewardText rewardTitle;
	public RewardText rewardDetail;
}

[Serializable]
public class RewardText
{
	public string english;
	public string japanese;
	public string korean;
}
