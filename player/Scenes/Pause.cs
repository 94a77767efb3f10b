using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
	static partial void Pause()
	{
		Scene("Pause", false, typeof(PuzzlePauseController))
			.Add("explainPanel", typeof(ExplainPanelController))
			.Add("userOption", typeof(UserOptionController))
			.Add("userOption/howToPlayList", typeof(UserOptionHowToPlaySelectController))
			.Prefab("UserOptionHowToPlaySelectController.buttonPrefab", HowToPlayButtonPrefab)
			.Button("userOption/howToPlayTransform/howToPlayButton", typeof(UserOptionController), "OnClickHowToPlay", true)
			.Button("userOption/howToPlayList/howToPlayBackButton", typeof(UserOptionController), "OnClickHowToPlay", false)
			.Then(root =>
			{
				// The pause's option has the sound toggles and how to play, no language choice
				Transform user = root.transform.Find("userOption");
				UserOptionController option = user.GetComponent<UserOptionController>();
				option.optionController = null;
				option.showLanguageSelect = false;
				Object.DestroyImmediate(user.Find("optionController").gameObject);

				Move(root, "retireButton", "retireButtonText");
				Move(root, "retryButton", "retryButtonText");
				Move(root, "userOption/howToPlayTransform/howToPlayButton", "userOption/howToPlayButtonText");
				Move(root, "userOption/howToPlayList/howToPlayBackButton", "userOption/howToPlayList/backButtonText");
				Group(user, "bgmToggles", "BGMToggleOn", "BGMToggleOff");
				Group(user, "seToggles", "SEToggleOn", "SEToggleOff");
				Hidden(root, "userOption/howToPlayList");
				Labels(root);
			});
	}
}
