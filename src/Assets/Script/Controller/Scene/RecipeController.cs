/*
 * Builds the recipe book screen. On open, RecipeController creates one list cell per master
 * recipe, enables only the cells for recipes the user has at least one star on, and shows an
 * unlocked/total count. Each enabled cell's toggle shares one ToggleGroup. When a toggle turns on,
 * the cell calls OnClickRecipeCell, which fills the detail panel with the recipe's icon, name,
 * flag and ingredient names. The first unlocked cell starts selected, so the detail panel is
 * already filled when setup ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniFramework;
using UniFramework.Generic;

[Serializable]
public class UserDailyMission {
    public int challengingStageId;
    public string dailyMissionStartTime;
    public int leftChallengeCount;
    public List<int> expiredDailyMissionList = new List<int>();
}
public class RecipeController : UniFramework.BaseSceneController
{
    [SerializeField]
    public UIRecipeInfo recipeUI;
    [SerializeField]
    public UIIngredientsInfo ingredientsUI;
    [SerializeField]
    public UIRecipeList recipeListUI;
    public BackButtonController backButton;
    /// <summary>
    /// Stays true until the first selection callback, which comes from setting up the pre-selected
    /// cell, so only that call skips the tap sound.
    /// </summary>
    private bool defaultSelect = true;

    public override void OnOpen(Dictionary<string, System.Object> arguments) {
        base.OnOpen(arguments);
        if ((arguments != null) && arguments.ContainsKey(PARAM_SCENENAME_TO_GO)) {
            sceneNameToGo = (string)arguments[PARAM_SCENENAME_TO_GO];
        }
        backButton.baseScene = this;
        SetRecipeListUI();
    }

    private void SetRecipeListUI() {
        var recipeInfo = SingletonMonoBehaviour<MasterDataManager>.Instance.GetRecipeInfos();
        var userRecipeInfoList = SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userRecipeInfos;
        userRecipeInfoList.Sort((a, b) => a.recipeId - b.recipeId);
        
        int unlockedRecipeCount = 0;
        foreach (var recipe in recipeInfo.recipeInfos) {
            // Every master recipe gets a cell. Locked ones keep the disabled look set by Init and
            // never get SetRecipeInfo.
            var listCellObject = Instantiate(recipeListUI.listCellPrefab, recipeListUI.listCellParent).GetComponent<RecipeListCellController>();
            listCellObject.Init(recipeListUI.togglGroup);
            
            // The recipe is unlocked only if a user entry's recipeId equals this recipeIndex and
            // its starAmount is above zero. An entry with zero stars leaves the cell locked.
            if (userRecipeInfoList.Any(o => o.recipeId == recipe.recipeIndex && o.starAmount > 0)) {
                // Only the first unlocked recipe in master order passes true. For example, with
                // recipes 1 and 3 of 5 unlocked, recipe 1 starts selected and the label reads 2/5.
                listCellObject.SetRecipeInfo(recipe, OnClickRecipeCell, unlockedRecipeCount == 0);
                ++unlockedRecipeCount;
            }
        }
        recipeListUI.recipeCount.text = string.Format(recipeListUI.recipeCountFormat, unlockedRecipeCount, recipeInfo.recipeInfos.Length);
    }

    private void OnClickRecipeCell(RecipeInfo recipe, Sprite recipeIcon) {
        if (!defaultSelect) {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.ButtonTap);
        }
        defaultSelect = false;
        
        recipeUI.recipeIcon.sprite = recipeIcon;
        recipeUI.reciepName.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.RecipeName, recipe.recipeIndex.ToString());
        recipeUI.flag.sprite = SingletonMonoBehaviour<MasterDataManager>.Instance.GetCountryFlagIcon(recipe.countryId);
        
        var ingredients = recipe.ingredients;
        // Loops over the UI slots, not the ingredients, clearing each slot before filling it. For
        // example, 3 ingredients and 5 slots leave slots 3 and 4 blank, and any ingredient past
        // the last slot is not shown.
        for (int i = 0; i < ingredientsUI.ingredientNameArray.Length; i++) {
            Text ingredientName = ingredientsUI.ingredientNameArray[i];
            ingredientName.text = string.Empty;
            if (i < ingredients.Length) {
                ingredientName.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.IngredientName, ingredients[i].ingredientIndex.ToString());
            }
        }
    }
}
[System.Serializable]
public class UIRecipeInfo {
    public Image recipeIcon;
    public Image flag;
    public Text reciepName;
}
[System.Serializable]
public class UIIngredientsInfo {
    public Text[] ingredientNameArray;
}
[System.Serializable]
public class UIRecipeList {
    public Text recipeCount;
    public GameObject listCellPrefab;
    public Transform listCellParent;
    public ToggleGroup togglGroup;
    [HideInInspector]
    public string recipeCountFormat = "{0}/{1}";
}
public class RecipeListCellController : MonoBehaviour
{
    public GameObject disableGroup;
    public GameObject enableGroup;
    public GameObject unselectedImage;
    public GameObject selectedImage;
    public Image recipeIcon;
    public Text recipeName;
    public Toggle toggle;
    private RecipeInfo recipe;
    private System.Action<RecipeInfo, Sprite> onClickDelegate;
    private Sprite recipeIconSprite;
    private Color selectedTextColor = new Color(0.92941177f, 0.5568628f, 0.20392157f, 1f);
    private Color unselectedTextColor = Color.white;

    /// <summary>
    /// Puts the cell in its locked state: the toggle is off and disabled but still joins the group.
    /// </summary>
    public void Init(ToggleGroup toggleGroup) {
        disableGroup.SetActive(true);
        enableGroup.SetActive(false);
        toggle.enabled = toggle.isOn = false;
        toggle.group = toggleGroup;
    }

    public void SetRecipeInfo(RecipeInfo recipeInfo, System.Action<RecipeInfo, Sprite> onClick, bool selected) {
        recipe = recipeInfo;
        onClickDelegate = onClick;
        disableGroup.SetActive(false);
        enableGroup.SetActive(true);
        toggle.enabled = true;
        toggle.isOn = selected;
        // The listener is added after isOn is set, so the explicit call below is what applies the
        // visuals and, for the pre-selected cell, fires the callback once.
        toggle.onValueChanged.AddListener(OnValueChanged);
        recipeIcon.sprite = recipeIconSprite = SingletonMonoBehaviour<MasterDataManager>.Instance.GetRecipeIcon(recipe.recipeIndex);
        recipeName.text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.RecipeName, recipeInfo.recipeIndex.ToString());
        OnValueChanged(toggle.isOn);
    }
    /// <summary>
    /// Called by the toggle and directly from SetRecipeInfo. Turning a cell off only restyles it,
    /// and only a cell turning on notifies the controller.
    /// </summary>
    public void OnValueChanged(bool selected) {
        recipeName.color = selected ? selectedTextColor : unselectedTextColor;
        unselectedImage.SetActive(!selected);
        selectedImage.SetActive(selected);
        if (selected) {
            onClickDelegate(recipe, recipeIconSprite);
        }
    }
}
