using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UniFramework.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Stage select, the menu and the option popup.</summary>
public class StageSelectTests
{
	static readonly string[] Explains = { "collectionEgg", "gameMode", "itemselect_longtap", "dailyMissionUI" };

	static UserDataManager User { get { return SingletonMonoBehaviour<UserDataManager>.Instance; } }

	/// <summary>Title, then the save seeded through the game's own methods (recipes 1..cleared with 3 stars,
	/// item id/amount pairs, explanations seen), then tap to start.</summary>
	static StageSelectController ToStageSelect(int cleared = 0, bool explainsSeen = true, params int[] items)
	{
		Game.ToTitle();
		for (int id = 1; id <= cleared; id++)
		{
			User.AddRecipes();
			User.UpdateBestStarCount(id, 3);
		}
		foreach (string id in explainsSeen ? Explains : new string[0])
		{
			User.AddShownExplain(id);
		}
		for (int i = 0; i + 1 < items.Length; i += 2)
		{
			User.AddUserItemInfo(items[i], items[i + 1]);
		}
		User.SaveUserData();
		Game.Run("tap tapToStart", "wait 1");
		return Game.Component<StageSelectController>();
	}

	static bool[] Stars()
	{
		return new[] { "starArray0", "starArray1", "starArray2" }.Select(s => Game.Find(s) != null).ToArray();
	}

	static int ShownItems()
	{
		return Enumerable.Range(0, 7).Count(i => Game.Find("usableItems" + i) != null);
	}

	static UserInfo Saved()
	{
		return JsonUtility.FromJson<UserInfo>(PlayerPrefs.GetString(UserDataManager.USER_DATA_KEY));
	}

	[Fact]
	public void PickRecipeShowsItsDetailThenCloses()
	{
		StageSelectController select = ToStageSelect(5);
		Game.Run("tap recipe6", "wait 1");
		Assert.Equal(-214f, select.detailPanel.localPosition.y);
		Assert.Equal("Bouillabaisse", Game.Text("recipeName"));
		Assert.Equal("2", Game.Text("stageLevel"));
		Assert.Equal(new[] { false, false, false }, Stars());
		Assert.NotNull(Game.Find("timeAttackPlayButton"));
		Assert.Equal(7, ShownItems());
		Assert.Equal(new Vector3(-600, 200, 0), select.worldMapController.map.localPosition);

		Game.Run("tap closeDetailButton", "wait 1");
		Assert.Equal(-1120f, select.detailPanel.localPosition.y);
		Assert.Null(Game.Find("normalPlayButton"));
		Assert.Null(Game.Find("timeAttackPlayButton"));
		Assert.Equal(Vector3.zero, select.worldMapController.map.localPosition);

		// A cleared tutorial recipe: its best stars, no time attack and no items to bring
		Game.Run("tap recipe3", "wait 1");
		Assert.Equal("Sushi", Game.Text("recipeName"));
		Assert.Equal(new[] { true, true, true }, Stars());
		Assert.Equal(3, Game.Find("starBase").transform.childCount);
		Assert.NotNull(Game.Find("normalPlayButton"));
		Assert.Null(Game.Find("timeAttackPlayButton"));
		Assert.Equal(0, ShownItems());
	}

	[Fact]
	public void ChosenItemsReachTheGameAndLongPressDescribesThem()
	{
		StageSelectController select = ToStageSelect(5, true, 1, 2);
		Game.Run("tap recipe6", "wait 1");
		Assert.Equal("2", Game.Find("usableItems0").transform.Find("count").GetComponent<Text>().text);
		Assert.True(Game.Interactable("usableItems0"));
		Assert.False(Game.Interactable("usableItems1"));

		// A long press shows the item's name and description while it is held; letting go hides them
		Game.Run("press usableItems0 1");
		Assert.Contains("  itemName: text \"Bomb\"\n  itemDescription: text \"Blows up the blocks around it.\"", Game.Log.Last());
		Game.Run("wait 0.5");
		Assert.Equal(Vector3.zero, select.itemDescriptionArea.transform.localScale);
		Assert.Null(Game.Find("selectedMark"));
		Assert.Equal("2", Game.Find("usableItems0").transform.Find("count").GetComponent<Text>().text);

		// Tapping toggles: in, out, in; the lock the save has none of cannot be taken
		Game.Run("tap usableItems0", "tap usableItems0", "tap usableItems0", "tap usableItems1", "tap timeAttackPlayButton", "wait 1");
		Assert.True(Game.Loaded("GamePlay"));
		var args = (Dictionary<string, object>)typeof(StageSelectController).GetField("stageDataArgs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(select);
		Assert.Equal(new[] { 1 }, ((List<ItemInfo>)args["useItemInfos"]).Select(i => i.itemId));
		Assert.IsType<TimeAttackStage>(args["stage"]);
		Assert.Equal(6, ((StageHandle)args["stage"]).stageNumber);
	}

	[Fact]
	public void DailyMissionButtonShowsItsDetailAfterTheTutorial()
	{
		ToStageSelect(4);
		Assert.Null(Game.Find("dailyMissionButton"));

		// Its start is saved on a Korean device, then read after the device's region has changed
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			CultureInfo.CurrentCulture = new CultureInfo("ko-KR");
			ToStageSelect(5, true, 1, 2);
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			Game.ToTitle(keepSave: true);
			Game.Run("tap tapToStart", "wait 1", "tap dailyMissionButton", "wait 1");
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
		Assert.Equal("Daily Mission", Game.Text("recipeName"));
		Assert.Equal("？", Game.Text("stageLevel"));
		Assert.Null(Game.Find("starBase"));
		Assert.NotNull(Game.Find("dailyMissionPlayButton"));
		Assert.Equal(1000, Saved().userDailyMissionInfo.challengingStageId);

		// A chosen item goes into play
		StageSelectController select = Game.Component<StageSelectController>();
		Game.Run("tap usableItems0", "tap dailyMissionPlayButton", "wait 1");
		Assert.True(Game.Loaded("GamePlay"));
		var args = (Dictionary<string, object>)typeof(StageSelectController).GetField("stageDataArgs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(select);
		Assert.Equal(new[] { 1 }, ((List<ItemInfo>)args["useItemInfos"]).Select(i => i.itemId));
	}

	[Fact]
	public void OptionTogglesAreSavedAndSetTheVolume()
	{
		ToStageSelect();
		Game.Run("tap optionButton", "tap BGMToggleOff", "tap SEToggleOff");
		SoundController sound = Game.Component<SoundController>();
		Assert.Equal(0f, sound.bgmControl.bgmAudioSource.volume);
		Assert.All(sound.seControl.seAudioSources, se => Assert.Equal(0f, se.volume));
		Assert.False(Saved().userOptionInfo.playBGM);
		Assert.False(Saved().userOptionInfo.playSE);

		Game.Run("tap BGMToggleOn", "tap closeButton", "wait 1");
		Assert.False(Game.Loaded("Option"));
		Assert.Equal(1f, sound.bgmControl.bgmAudioSource.volume);
		Assert.True(Saved().userOptionInfo.playBGM);
		Assert.True(Game.Logged("Failed to save data"));
	}

	[Fact]
	public void ChangingLanguageAsksThenReturnsToTitleInThatLanguage()
	{
		ToStageSelect();
		Game.Run("tap optionButton", "tap languageButton", "wait 1");
		// The current language is no choice; No keeps it
		Game.Run("tap languageEnglish", "tap languageKorean");
		Assert.Equal("Change the language and return to the title?", Game.Text("message"));
		Game.Run("tap selectable2Buttons0", "wait 1");
		Assert.True(Game.Loaded("Option"));
		Assert.Equal(LanguageType.English, Saved().userOptionInfo.selectedLanguage);

		Game.Run("tap languageJapanese", "tap selectable2Buttons1", "wait 1");
		Assert.True(Game.Loaded("Title"));
		Assert.Equal(LanguageType.Japanese, Saved().userOptionInfo.selectedLanguage);
		Game.WaitFor(() => Game.Interactable("tapToStart"), 15);
		Assert.Equal("titleLogo/titleLogo_jp", Game.Find("titleLogo").GetComponent<Image>().sprite.name);
		Game.Run("tap tapToStart", "wait 1");
		Assert.Equal("おにぎり", Game.Text("name"));
	}

	[Fact]
	public void HowToPlayListOpensItsExplanationPages()
	{
		ToStageSelect();
		Game.Run("tap optionButton", "tap howToPlayButton", "wait 1");
		Assert.Equal("2.  Line up three", Game.Find("Option").GetComponentsInChildren<HowToPlaySelectButton>()[1].GetComponentInChildren<Text>().text);
		Game.Run("tap HowToPlaySelectButton(Clone) 2");
		Image page = Game.Component<OptionController>().howToPlayController.explainController.imageSwitchPlayer.image;
		Assert.Equal("explain/en/1_2_1", page.sprite.name);
		Game.Run("wait 0.15");
		Assert.Equal("explain/en/1_2_2", page.sprite.name);

		// Back closes the pages, then the option
		Game.Run("back");
		Assert.Null(Game.Find("explainPanel"));
		Assert.True(Game.Loaded("Option"));
		Game.Run("back", "wait 1");
		Assert.False(Game.Loaded("Option"));
	}

	[Fact]
	public void HunterOnTheMapOpensItsStageApartFromItsRecipeUntilItHasGone()
	{
		Game.ToTitle();
		User.UpdateTotalStarAmount(5);
		User.UpdateBestStarCount(6, 1);
		User.SetAppearedHunterInfo(1);
		System.Array.ForEach(Explains, User.AddShownExplain);
		Game.Run("tap tapToStart", "wait 1");

		// Its recipe plays as usual; the hunter's own object opens the hunter's stage
		Game.Run("tap recipe6", "wait 1");
		Assert.NotNull(Game.Find("normalPlayButton"));
		Assert.NotNull(Game.Find("timeAttackPlayButton"));
		Assert.Null(Game.Find("hunterPlayButton"));
		Game.Run("tap closeDetailButton", "wait 1", "tap hunter", "wait 1");
		Assert.Equal("Hunter Gaston", Game.Find("hunter").GetComponentInChildren<Text>().text);
		Assert.NotNull(Game.Find("hunterPlayButton"));
		Assert.Null(Game.Find("normalPlayButton"));
		Assert.Equal("？", Game.Text("stageLevel"));
		Game.Run("tap closeDetailButton", "wait 1");

		// Its time over, the hunter says so and the map is reloaded without it
		User.GetUserInfo().userHunterModeInfo.hunterAppearTime = System.DateTime.Now.AddHours(-2).ToString(CultureInfo.InvariantCulture);
		Game.Run("tap hunter");
		Assert.Equal("The hunter has already left.", Game.Text("message"));
		Game.Run("tap button1", "wait 1");
		Assert.Null(Game.Find("hunter"));
		Assert.False(Saved().userHunterModeInfo.hunterAppear);
	}

	[Fact]
	public void ClearingEveryRecipeWithThreeStarsReachesTheHuntersThirtyStars()
	{
		ToStageSelect();
		// Each recipe opens by the stars of those before it
		for (UserRecipeInfo open; (open = User.GetUserInfo().userRecipeInfos.FirstOrDefault(r => r.starAmount < 3)) != null;)
		{
			User.UpdateBestStarCount(open.recipeId, 3);
		}
		Assert.Equal(30, User.GetUserInfo().totalStarAmount);
		Assert.Equal(Enumerable.Range(1, 10), User.GetUserInfo().userRecipeInfos.Select(r => r.recipeId));
		User.UpdateHunterAppearPercentage();
		Assert.Equal(10, User.GetUserInfo().userHunterModeInfo.hunterAppearPercentage);

		// Every recipe has its name and stages, and the hunter picks only recipes with a hunter stage
		foreach (int id in Enumerable.Range(1, 10))
		{
			Assert.False(string.IsNullOrEmpty(SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.RecipeName, id.ToString())));
			Assert.NotNull(Resources.Load<StageHandle>("data/stage/" + id + "/NormalStage"));
			Assert.Equal(id > 5, Resources.Load<StageHandle>("data/stage/" + id + "/TimeAttackStage") != null);
		}
		for (int i = 0; i < 40; i++)
		{
			User.SetAppearedHunterInfo(1);
			int recipe = User.GetUserInfo().userHunterModeInfo.hunterModeRecipeId;
			Assert.True(Resources.Load<StageHandle>("data/hunterStage/" + recipe + "/TimeAttackHunterStage") != null, "recipe " + recipe);
		}
	}

	[Fact]
	public void BackClosesMenuThenDetailThenAsksToQuit()
	{
		StageSelectController select = ToStageSelect();
		Game.Run("tap menuButton", "tap recipe1", "wait 1");
		Assert.NotNull(Game.Find("shopButton"));
		Game.Run("back");
		Assert.Null(Game.Find("shopButton"));
		Assert.Equal(-214f, select.detailPanel.localPosition.y);
		Game.Run("back", "wait 1");
		Assert.Equal(-1120f, select.detailPanel.localPosition.y);
		Assert.False(Game.Loaded("CommonPopup"));

		Game.Run("back");
		Assert.Equal("Quit the game?", Game.Text("message"));
		Game.Run("tap selectable2Buttons0", "wait 1");
		Assert.False(Game.Logged("Application.Quit"));
		Game.Run("back", "tap selectable2Buttons1");
		Assert.True(Game.Logged("Application.Quit"));
	}

	[Fact]
	public void ExplanationsShowOnceEachAndTheShieldLiftsAfterTheLast()
	{
		StageSelectController select = ToStageSelect(5, false);
		foreach (string id in Explains)
		{
			Assert.NotNull(Game.Find("shieldForExplain"));
			Assert.Equal("explain/en/" + id + "_1", select.panelExplain.imageSwitchPlayer.image.sprite.name);
			Game.Run("tap closeButton");
		}
		Assert.Null(Game.Find("shieldForExplain"));
		Assert.Null(Game.Find("panelExplain"));
		Assert.Equal(Explains, Saved().shownExplainList);
	}
}
