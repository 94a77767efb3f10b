/*
 * Daily mission table keyed by stageId; each entry holds a challenge count, a bonus item id and
 * amount, a countToMove value and its ingredients.
 */
using UnityEngine;

public class DailyMissionInfos : ScriptableObject
{
    public DailyMissionInfo[] dailyMissionInfos;
}

[System.Serializable]
public class DailyMissionInfo
{
    public int stageId;
    public int challengeCount;
    public int bonusItemId;
    public int bonusItemAmount;
    public int countToMove;
    public Ingredient[] ingredients;
}
