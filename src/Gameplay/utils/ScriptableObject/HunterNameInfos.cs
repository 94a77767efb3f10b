using UnityEngine;

/// <summary>
/// HunterName用ScriptableObject　クラス
/// </summary>
public class HunterNameInfos : ScriptableObject
{
	/// <summary>
	/// Localized hunter names, one entry per hunter.
	/// </summary>
	public LocalizedNameInfo[] hunterNameInfos;
}
