using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
	const string HowToPlayButtonPrefab = "prefabs/option/HowToPlaySelectButton";

	static partial void Option()
	{
		Scene("Option", false, typeof(OptionController))
			.Add("explainPanel", typeof(ExplainPanelController))
			.Add("userOption", typeof(UserOptionController))
			.Add("userOption/languageSelect", typeof(UserOptionLanguageSelectController))
			.Add("userOption/howToPlayList", typeof(UserOptionHowToPlaySelectController))
			.Length("UserOptionLanguageSelectController.selectableLanguageList", 3)
			.Prefab("UserOptionHowToPlaySelectController.buttonPrefab", HowToPlayButtonPrefab)
			.Button("userOption/languageGroup/languageButton", typeof(UserOptionController), "OnClickLanguage", true)
			.Button("userOption/howToPlayTransform/howToPlayButton", typeof(UserOptionController), "OnClickHowToPlay", true)
			.Button("userOption/languageSelect/languageBackButton", typeof(UserOptionController), "OnClickLanguage", false)
			.Button("userOption/howToPlayList/howToPlayBackButton", typeof(UserOptionController), "OnClickHowToPlay", false)
			.Button("userOption/languageSelect/selectableLanguageList0", typeof(LanguageSelectObject), "OnClick")
			.Button("userOption/languageSelect/selectableLanguageList1", typeof(LanguageSelectObject), "OnClick")
			.Button("userOption/languageSelect/selectableLanguageList2", typeof(LanguageSelectObject), "OnClick")
			.Then(root =>
			{
				// The option of the pause popup is another scene's: here the field is empty
				Transform user = root.transform.Find("userOption");
				user.GetComponent<UserOptionController>().pauseController = null;
				Object.DestroyImmediate(user.Find("pauseController").gameObject);

				Move(root, "userOption/languageGroup/languageButton", "userOption/languageButtonText", "userOption/countryIcon");
				Move(root, "userOption/howToPlayTransform/howToPlayButton", "userOption/howToPlayButtonText");
				Move(root, "userOption/languageSelect/languageBackButton", "userOption/languageSelect/backButtonText");
				Move(root, "userOption/howToPlayList/howToPlayBackButton", "userOption/howToPlayList/backButtonText");
				Group(user, "bgmToggles", "BGMToggleOn", "BGMToggleOff");
				Group(user, "seToggles", "SEToggleOn", "SEToggleOff");
				string[] names = { "languageJapanese", "languageEnglish", "languageKorean" };
				UserOptionLanguageSelectController languages = user.GetComponentInChildren<UserOptionLanguageSelectController>(true);
				for (int i = 0; i < names.Length; i++)
				{
					languages.selectableLanguageList[i].languageType = (LanguageType)i;
					languages.selectableLanguageList[i].name = names[i];
				}
				Hidden(root, "userOption/languageSelect", "userOption/howToPlayList");
				Labels(root);
			});
	}

	/// <summary>Puts the toggles under a new child of parent holding their ToggleGroup.</summary>
	static void Group(Transform parent, string name, params string[] toggles)
	{
		GameObject group = new GameObject(name);
		group.transform.SetParent(parent, false);
		ToggleGroup toggleGroup = group.AddComponent<ToggleGroup>();
		foreach (string toggle in toggles)
		{
			Transform t = parent.Find(toggle);
			t.SetParent(group.transform, false);
			t.GetComponent<Toggle>().group = toggleGroup;
		}
	}
}
