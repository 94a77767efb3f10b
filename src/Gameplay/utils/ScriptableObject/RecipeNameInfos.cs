using UnityEngine;

/// <summary>
/// RecipeName用ScriptableObject　クラス
/// </summary>
public class RecipeNameInfos : ScriptableObject
{
	/// <summary>
	/// Localized recipe names, one entry per recipe.
	/// </summary>
	public LocalizedNameInfo[] recipeNameInfos;
}
