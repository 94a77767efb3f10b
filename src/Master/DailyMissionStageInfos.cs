/*
 * Daily mission stage layouts stored as nested arrays: a stage has columns and a column has
 * blocks. Each block gives a block identifier, a color and an ingredient id.
 */
using UnityEngine;
using UniFramework;

public class DailyMissionStageInfos : ScriptableObject
{
    public DailyMissionStageInfo[] dailyMissionStageInfos;
}

[System.Serializable]
public class DailyMissionStageInfo
{
    /// <summary>
    /// A stageId value, with one columnInfos array per stage.
    /// </summary>
    public int stageId;
    public DailyMissionColumnInfo[] columnInfos;
}

[System.Serializable]
public class DailyMissionColumnInfo
{
    public DailyMissionBlockInfo[] blockInfos;
}

[System.Serializable]
public class DailyMissionBlockInfo
{
    [PopupDerivedClass(typeof(Block))]
    public string blockIdentifier;
    public BlockColor blockColor;
    public int ingredientId;
}
