/*
 * Item table; each row flags an item as temporary or purchased and holds its Item, next to a fixed
 * icon path prefix.
 */
using System;
using UnityEngine;

public class ItemInfos : ScriptableObject
{
    public readonly string itemIconPath = "icon/item/item_icon_";
    public ItemInfo[] infos;
}

[Serializable]
public class ItemInfo
{
    public int itemId;
    public bool isTemporaryItem;
    public bool isPurchasedItem;

    [SerializeField]
    public Item item;
}
