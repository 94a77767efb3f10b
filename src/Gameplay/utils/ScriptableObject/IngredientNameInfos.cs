using UnityEngine;

/// <summary>
/// IngredientName用ScriptableObject　クラス
/// </summary>
public class IngredientNameInfos : ScriptableObject
{
	/// <summary>
	/// Localized ingredient names, one entry per ingredient.
	/// </summary>
	public LocalizedNameInfo[] ingredientNameInfos;
}
