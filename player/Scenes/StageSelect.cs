using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
	static partial void StageSelect()
	{
		Scene("StageSelect", false, typeof(StageSelectController))
			.Add("loading", Loading)
			.Add("normalPlayButton", typeof(Button))
			.Add("timeAttackPlayButton", typeof(Button))
			.Add("hunterPlayButton", typeof(Button))
			.Add("dailyMissionPlayButton", typeof(Button))
			.Add("itemDescriptionArea/pointerImage", typeof(RectTransform))
			.Add("itemDescriptionArea/backgroundBalloon", typeof(RectTransform))
			.Length("StageSelectController.starArray", 3)
			.Length("StageSelectController.usableItems", 7)
			.Length("DailyMissionMoveController.trails", 3)
			.Then(root =>
			{
				Labels(root);
				// The detail panel waits below the screen; its play buttons are shown by the recipe chosen
				Move(root, "detailPanel", "recipeIcon", "recipeName", "stageLevel", "starBase", "closeDetailButton", "normalPlayButton",
					"timeAttackPlayButton", "hunterPlayButton", "dailyMissionPlayButton", "usableItems0", "usableItems1", "usableItems2",
					"usableItems3", "usableItems4", "usableItems5", "usableItems6");
				Move(root, "detailPanel/starBase", "starArray0", "starArray1", "starArray2");
				for (int i = 0; i < 3; i++)
				{
					// A star is its image, shown by the recipe's best stars
					GameObject star = root.transform.Find("detailPanel/starBase/starArray" + i).gameObject;
					star.AddComponent<Image>().sprite = Resources.Load<Sprite>("star");
					star.SetActive(false);
				}
				root.transform.Find("detailPanel").localPosition = new Vector3(0, -1120f, 0);
				Hidden(root, "detailPanel/normalPlayButton", "detailPanel/timeAttackPlayButton", "detailPanel/hunterPlayButton",
					"detailPanel/dailyMissionPlayButton", "loading", "shieldForExplain");
				for (int i = 0; i < 7; i++)
				{
					Hidden(root, "detailPanel/usableItems" + i);
				}
				// The menu's buttons are in its panel; the daily mission button is the walking chara, shown after the tutorial
				Move(root, "menuController/menuPanel", "menuController/shopButton", "menuController/collectionButton",
					"menuController/rewardButton", "menuController/moreGameButton");
				Move(root, "dailyMissionMoveController", "dailyMissionButton");
				Hidden(root, "dailyMissionMoveController", "hunterModeController/hunterMode", "hunterModeController/fadeImage");
				root.transform.Find("itemDescriptionArea").localScale = Vector3.zero;
			});
	}
}
