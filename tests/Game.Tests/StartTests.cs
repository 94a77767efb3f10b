using UniFramework.Generic;
using UnityEngine;
using Xunit;

/// <summary>Start the game.</summary>
public class StartTests
{
	[Fact]
	public void TitleStartsAndTapToStartOpensStageSelect()
	{
		Game.ToTitle("ja_JP.UTF-8");
		Assert.Equal("Ver. 1.4.0", Game.Text("versionText"));
		Assert.True(Game.Logged("Failed version check"));
		Assert.True(Game.Logged("success login"));
		Assert.Equal("titleLogo/titleLogo_jp", Game.Find("titleLogo").GetComponent<UnityEngine.UI.Image>().sprite.name);

		Game.Run("tap tapToStart", "wait 1");
		Assert.True(Game.Loaded("StageSelect"));
		Assert.False(Game.Loaded("Title"));
	}

	[Fact]
	public void NewSaveIsWrittenThenReadBack()
	{
		Game.ToTitle("ko_KR.UTF-8");
		UserInfo info = JsonUtility.FromJson<UserInfo>(PlayerPrefs.GetString(UserDataManager.USER_DATA_KEY));
		Assert.True(info.userOptionInfo.playBGM);
		Assert.True(info.userOptionInfo.playSE);
		Assert.Equal(LanguageType.Korean, info.userOptionInfo.selectedLanguage);
		Assert.Equal(1000, info.userDailyMissionInfo.challengingStageId);
		Assert.Equal(new[] { 1, 2, 3, 4 }, info.userItems.ConvertAll(item => item.itemId));
		Assert.All(info.userItems, item => Assert.Equal(0, item.amount));

		// A second run in another language keeps the first run's save
		SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userOptionInfo.playSE = false;
		SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();
		Game.ToTitle("en_US.UTF-8", keepSave: true);
		Assert.False(SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userOptionInfo.playSE);
		Assert.Equal(LanguageType.Korean, SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userOptionInfo.selectedLanguage);
	}

	[Fact]
	public void BackKeyIsOffWhileTheTitleIsLoading()
	{
		Game.Start();
		Player.Frame();
		Assert.NotNull(Game.Find("loading"));
		Game.Run("back");
		Assert.False(Game.Loaded("CommonPopup"));
		Game.WaitFor(() => Game.Interactable("tapToStart"), 15);
		Assert.Null(Game.Find("loading"));
		Game.Run("back");
		Assert.Equal("Quit the game?", Game.Text("message"));
	}
}
