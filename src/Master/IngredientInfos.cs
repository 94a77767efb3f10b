/*
 * Ingredient table plus a fixed, non-serialized icon path prefix.
 */
using UnityEngine;

public class IngredientInfos : ScriptableObject
{
    public readonly string ingredientIconPath = "icon/ingredients/ingredient_icon_";
    public IngredientInfo[] infos;
}
