/*
 * Reward table asset in which each entry pairs a condition type and threshold with the item type,
 * id and amount granted.
 */
using System;
using UnityEngine;

public class RewardInfos : ScriptableObject
{
    public RewardInfo[] rewardInfos;
}

[Serializable]
public class RewardInfo
{
    public int rewardId;
    public RewardConditionType rewardConditionType;
    public float rewardConditionValue;
    public RewardItemType rewardItemType;
    public int rewardItemId;
    public int rewardItemAmount;
}
