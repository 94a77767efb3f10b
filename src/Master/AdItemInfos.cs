/*
 * Ad item table; each entry ties an id to an AdItemType, an item id and an amount.
 */
using UnityEngine;

public class AdItemInfos : ScriptableObject
{
    public AdItemInfo[] adItemInfos;
}

[System.Serializable]
public class AdItemInfo
{
    public int id;
    public AdItemType adItemType;
    public int adItemId;
    public int adItemAmount;
}
