/*
 * How-to-play stage layouts keyed by stageIdentifier, stored as stage, then columns, then blocks,
 * each block giving an identifier, a color and an ingredient id.
 */
using UnityEngine;
using UniFramework;

public class HowToPlayStageInfos : ScriptableObject
{
    public HowToPlayStageInfo[] howToPlayStageInfos;
}

[System.Serializable]
public class HowToPlayStageInfo
{
    public HowToPlayColumnInfo[] columnInfos;
    /// <summary>
    /// New entries default to an empty string rather than null.
    /// </summary>
    public string stageIdentifier = string.Empty;
}

[System.Serializable]
public class HowToPlayColumnInfo
{
    public HowToPlayBlockInfo[] blockInfos;
}

[System.Serializable]
public class HowToPlayBlockInfo
{
    [PopupDerivedClass(typeof(Block))]
    public string blockIdentifier;
    public BlockColor blockColor;
    public int ingredientId;
}
