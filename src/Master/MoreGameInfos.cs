/*
 * Asset holding the more-games table, where each entry pairs iOS and Android links with display
 * media, link text and ids.
 */
using System;
using UnityEngine;

public class MoreGameInfos : ScriptableObject
{
    public MoreGameInfo[] moreGameInfos;
}

[Serializable]
public class MoreGameInfo
{
    public int contentId;
    public string linkIOS;
    public string linkAndroid;
    public int dataType;
    public string imageName;
    public string movieName;
    public string linkText;
    public int appId;
}
