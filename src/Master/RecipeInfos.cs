/*
 * Recipe table asset in which each recipe lists its ingredients. MasterDataManager reads the icon
 * path prefixes here to load recipe sprites.
 */
using UnityEngine;
using System;
using UniFramework;

public class RecipeInfos : ScriptableObject
{
    public RecipeInfo[] recipeInfos;
    /// <summary>
    /// Unity does not serialize readonly fields, so these prefixes always come from code, never
    /// from the asset.
    /// </summary>
    public readonly string recipeIconPath = "icon/recipe/recipe_icon_";
    public readonly string dailyMissionRecipeIconPath = "icon/dailyMissionRecipe/icon";
}

[Serializable]
public class RecipeInfo
{
    public int recipeIndex;
    public string recipeName;
    public int difficulty;
    public int countryId;
    public int starAmountToOpen;
    /// <summary>
    /// These are defaults that values saved in the asset override.
    /// </summary>
    public float timeDifficulty = 0.7f;
    public float starBonusRate1 = 1.1f;
    public float starBonusRate2 = 1.2f;
    public float starBonusRate3 = 1.3f;
    public int coinAmount;
    public Ingredient[] ingredients;
}

[Serializable]
public class Ingredient
{
    public int ingredientIndex;
    public int clearCount;
    [PopupDerivedClass(typeof(Block))]
    public string blockIdentifier = "IngredientBlock";
}
