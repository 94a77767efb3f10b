using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniFramework.Generic;

/// <summary>
/// The list of opened recipes on the stage select screen: one button per recipe, and the hunter while it is there.
/// </summary>
public class StageListViewController : MonoBehaviour
{
    public StageSelectController stageSelectController;
    public Transform content;

    private readonly string CELL_NAME = "recipe{0}";
    private readonly string HUNTER_NAME = "hunter";
    private List<GameObject> cells = new List<GameObject>();

    /// <summary>
    /// Rebuilds the list from the recipes the user has opened
    /// </summary>
    public void OnStart()
    {
        foreach (GameObject cell in cells)
        {
            if (cell != null)
            {
                Destroy(cell);
            }
        }
        cells.Clear();

        foreach (UserRecipeInfo info in SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userRecipeInfos)
        {
            cells.Add(CreateCell(string.Format(CELL_NAME, info.recipeId), LocalizedTextType.RecipeName, info.recipeId, info.recipeId, false));
        }

        // The hunter stands on the map apart from the recipes while it is there, and opens its own stage
        UserHunterModeInfo hunter = SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userHunterModeInfo;
        if (hunter.hunterAppear)
        {
            cells.Add(CreateCell(HUNTER_NAME, LocalizedTextType.HunterName, hunter.currentHunterId, hunter.hunterModeRecipeId, true));
        }
    }

    private GameObject CreateCell(string name, LocalizedTextType textType, int textId, int recipeId, bool hunterMode)
    {
        GameObject cell = new GameObject(name);
        cell.transform.SetParent(content, false);
        Button button = cell.AddComponent<Button>();

        GameObject label = new GameObject("name");
        label.transform.SetParent(cell.transform, false);
        label.AddComponent<Text>().text = SingletonMonoBehaviour<TextManager>.Instance.GetText(textType, textId.ToString());

        // The sound is played by OnClickStageObject itself
        button.onClick.AddListener(() => stageSelectController.OnClickStageObject(recipeId, hunterMode));
        return cell;
    }
}
