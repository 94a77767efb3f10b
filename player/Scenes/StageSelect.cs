using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
	static partial void StageSelect()
	{
		Scene("StageSelect", false, typeof(StageSelectController))
			.Add("normalPlayButton", typeof(Button))
			.Add("timeAttackPlayButton", typeof(Button))
			.Add("hunterPlayButton", typeof(Button))
			.Add("dailyMissionPlayButton", typeof(Button))
			.Length("StageSelectController.starArray", 3)
			.Length("StageSelectController.usableItems", 7)
			.Length("DailyMissionMoveController.trails", 3)
			.Then(root =>
			{
				Labels(root);
				Hidden(root, "detailPanel", "loading", "shieldForExplain");
			});
	}
}
