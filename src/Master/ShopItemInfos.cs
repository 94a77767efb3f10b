/*
 * Shop item table asset. MasterDataManager reads CoinIconPath from it to load the coin sprite.
 */
using UnityEngine;
using System;

public class ShopItemInfos : ScriptableObject
{
    public ShopItemInfo[] shopItemInfos;
    /// <summary>
    /// Private and readonly, so this is not serialized. CoinIconPath turns it into
    /// icon/shopItem/coin_icon.
    /// </summary>
    private readonly string shopItemIconPath = "icon/shopItem/";

    public string CoinIconPath
    {
        get
        {
            return this.shopItemIconPath + "coin_icon";
        }
    }
}

[Serializable]
public class ShopItemInfo
{
    public int shopItemId;
    public int shopItemIconId;
    public int shopItemDescriptionId;
    public int shopItemAmount;
    public int shopItemPrice;
}
