using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniFramework.Generic;

/// <summary>
/// The list of opened recipes on the stage select screen: one button per recipe.
/// </summary>
public class StageListViewController : MonoBehaviour
{
	public StageSelectController stageSelectController;
	public Transform content;

	private readonly string CELL_NAME = "recipe{0}";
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
			cells.Add(CreateCell(info.recipeId));
		}
	}

	private GameObject CreateCell(int recipeId)
	{
		GameObject cell = new GameObject(string.Format(CELL_NAME, recipeId));
		cell.transform.SetParent(content, false);
		Button button = cell.AddComponent<Button>();

		GameObject label = new GameObject("name");
		label.transform.SetParent(cell.transform, false);
		label.AddComponent<Text>().text = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.RecipeName, recipeId.ToString());

		// The sound is played by OnClickStageObject itself. The hunter's recipe opens the hunter mode while the hunter is there.
		button.onClick.AddListener(() =>
		{
			UserHunterModeInfo hunter = SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userHunterModeInfo;
			stageSelectController.OnClickStageObject(recipeId, hunter.hunterAppear && hunter.hunterModeRecipeId == recipeId);
		});
		return cell;
	}
}
