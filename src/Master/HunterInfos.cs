/*
 * Hunter table with challenge, time and bonus values, plus two path templates.
 */
using UnityEngine;


public class HunterInfos : ScriptableObject
{
    /// <summary>
    /// Unity does not serialize these readonly paths, so they always come from the initializers.
    /// The animation path's {0} placeholder is meant for string.Format-style substitution.
    /// </summary>
    public readonly string hunterImagePath = "hunterImage/hunter_";
    public readonly string hunterAnimationPath = "hunterAnimation/{0}/hunter";
    public HunterInfo[] hunterInfos;
}

[System.Serializable]
public class HunterInfo
{
    public int hunterId;
    public int challengeCount;
    public int playableMinutes;
    public int bonusItemId;
    public int bonusItemAmount;
}
