/*
 * Holds, as a ScriptableObject, English, Japanese and Korean names and descriptions for shop
 * items, one serializable entry per shop item id.
 */
using UnityEngine;
using System;

/// <summary>
/// ShopItemTexto用ScriptableObject　クラス
/// </summary>
public class ShopItemTextInfos : ScriptableObject
{
	public LocalizedShopItemTextInfo[] shopItemTextInfos;
}

[Serializable]
public class LocalizedShopItemTextInfo
{
	public int id;
	public string nameEN;
	public string nameJP;
	public string nameKR;
	public string descriptionEN;
	public string descriptionJP;
	public string descriptionKR;
}
