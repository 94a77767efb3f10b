using UnityEngine;

/// <summary>
/// ChefName用ScriptableObject　クラス
/// </summary>
public class ChefNameInfos : ScriptableObject
{
	/// <summary>
	/// Localized chef names, one entry per chef.
	/// </summary>
	public LocalizedNameInfo[] chefNameInfos;
}
