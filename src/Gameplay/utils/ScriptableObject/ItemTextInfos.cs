/*
 * Holds, as a ScriptableObject, per-item names and descriptions in English, Japanese and Korean,
 * one serializable entry per item id.
 */
using UnityEngine;
using System;

/// <summary>
/// ItemTexto用ScriptableObject　クラス
/// </summary>
public class ItemTextInfos : ScriptableObject
{
	public LocalizedItemTextInfo[] itemTextInfos;
}

[Serializable]
public class LocalizedItemTextInfo
{
	public int id;
	public string nameEN;
	public string nameJP;
	public string nameKR;
	public string descriptionEN;
	public string descriptionJP;
	public string descriptionKR;
}
