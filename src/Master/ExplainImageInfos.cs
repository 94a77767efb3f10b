/*
 * Explanation image sequences per stage identifier, stored as three separate arrays, one per
 * language.
 */
using UnityEngine;

public class ExplainImageInfos : ScriptableObject
{
    public ExplainImageInfo[] explainImageInfos;
}

[ System.Serializable ]
public class ExplainImageInfo
{
    public string stageIdentifier;
    /// <summary>
    /// The three detail subclasses add no fields, so each array holds the same sprite-and-count
    /// pairs. Renaming these fields would lose data already stored in assets, because Unity matches
    /// serialized values by field name.
    /// </summary>
    public ExplainImageDetailEnglishInfo[] explainImageDetailEngilshInfos;
    public ExplainImageDetailJapaneseInfo[] explainImageDetailJapaneseInfos;
    public ExplainImageDetailKoreaInfo[] explainImageDetailKoreaInfos;
}

[ System.Serializable ]
public class ExplainImageDetailInfo
{
    public Sprite sprite;
    /// <summary>
    /// Each detail pairs one sprite with an integer count.
    /// </summary>
    public int spriteCountToWait;
}

[ System.Serializable ]
public class ExplainImageDetailEnglishInfo : ExplainImageDetailInfo
{
}

[ System.Serializable ]
public class ExplainImageDetailJapaneseInfo : ExplainImageDetailInfo
{
}
[ System.Serializable ]
public class ExplainImageDetailKoreaInfo : ExplainImageDetailInfo
{
}
