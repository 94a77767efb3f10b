using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UniFramework.Fsm;
using UniFramework.Generic;
using UnityEngine;
using Xunit;

/// <summary>Issue 6: clearing and failing a stage, the result scenes.</summary>
public class ResultTests
{
	static UserDataManager User { get { return SingletonMonoBehaviour<UserDataManager>.Instance; } }
	static UserInfo Info { get { return User.GetUserInfo(); } }

	/// <summary>Starts the game, seeds the save on the title (through UserDataManager) and goes to stage select.</summary>
	static void ToStageSelect(Action seed = null)
	{
		Game.ToTitle();
		if (seed != null)
		{
			seed();
		}
		Game.Run("tap tapToStart", "wait 1");
	}

	/// <summary>Taps the stage's entry, then its play button, and waits for the puzzle.</summary>
	static void Play(params string[] taps)
	{
		foreach (string tap in taps)
		{
			Assert.True(Commands.Tap(tap), tap);
			Game.Run("wait 1");
		}
		Game.WaitFor(() => Game.Component<PuzzleController>() != null, 5);
	}

	/// <summary>Ends the puzzle through its own state machine (GAME_CLEAR / GAME_OVER) and waits for the next scene.</summary>
	static void End(string state, string scene = null)
	{
		PuzzleController puzzle = Game.Component<PuzzleController>();
		object fsm = typeof(PuzzleController).GetField("fsm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(puzzle);
		((FSMSystem)fsm).SendEvent(state);
		if (scene == "GamePlay")
		{
			Game.WaitFor(() => Game.Component<PuzzleController>() != null && !ReferenceEquals(Game.Component<PuzzleController>(), puzzle), 20);
			return;
		}
		Game.WaitFor(() => Game.Find("nextButton") != null, 60);
	}

	static string Icon()
	{
		return Game.Find("imageRecipeIcon").GetComponent<UnityEngine.UI.Image>().sprite.name;
	}

	static string SavedJson { get { return PlayerPrefs.GetString(UserDataManager.USER_DATA_KEY); } }

	[Fact]
	public void ClearingAStageShowsStarsPaysAndOpensTheNextRecipe()
	{
		ToStageSelect();
		Play("recipe1", "normalPlayButton");
		End("GAME_CLEAR", "GamePlay");  // the tutorial's first part goes on to its second
		End("GAME_CLEAR");
		Assert.True(Game.Loaded("GameClear"));
		int stars = User.GetStarAmountByRecipeId(1);
		Assert.InRange(stars, 1, 3);
		Assert.Equal(stars, new[] { "stars0", "stars1", "stars2" }.Count(name => Game.Find(name) != null));
		Assert.Equal(Info.totalScore.ToString(), Game.Text("textScore"));
		Assert.Equal("icon/recipe/recipe_icon_1", Icon());
		Assert.Equal("10", Game.Text("bonusCoinAmount"));
		Assert.Equal(10, Info.coinAmount);
		StageHandle stage = Resources.Load<ScriptableObject>("data/stage/1/NormalStage") as StageHandle;
		Assert.Equal(stage.eggAmount, Info.eggAmount);
		Assert.Equal("x" + stage.eggAmount, Game.Text("getAmountText"));
		Assert.Equal(stars, Info.totalStarAmount);
		UserInfo saved = JsonUtility.FromJson<UserInfo>(SavedJson);
		Assert.Equal(10, saved.coinAmount);
		Assert.Equal(stars, saved.userRecipeInfos.First(o => o.recipeId == 1).starAmount);
		Assert.Contains(saved.userRecipeInfos, o => o.recipeId == 2);

		Game.Run("tap nextButton", "wait 1");
		Assert.True(Game.Loaded("StageSelect"));
		Assert.Equal("Miso Soup", Game.Find("recipe2").GetComponentInChildren<UnityEngine.UI.Text>().text);
		Assert.Equal("You got a new recipe!", Game.Text("message"));
	}

	[Fact]
	public void ClearingTheDailyMissionGivesItsItemThroughThePopup()
	{
		ToStageSelect(() => { User.UpdateTotalStarAmount(4); User.UpdateBestStarCount(5, 1); });
		Play("dailyMissionButton", "dailyMissionPlayButton");
		End("GAME_CLEAR");
		Assert.Null(Game.Find("starsParent"));
		Assert.Null(Game.Find("bonusCoinObject"));
		Assert.Equal("icon/dailyMissionRecipe/icon", Icon());
		Assert.Equal(0, Info.coinAmount);

		Game.Run("tap nextButton", "wait 1");
		Assert.True(Game.Loaded("ItemGetPopup"));
		Assert.Equal("You got Mitten!", Game.Text("title"));
		Assert.Equal(1, Info.userItems.First(o => o.itemId == 4).amount);
		Game.Run("tap button", "wait 1");
		Assert.True(Game.Loaded("StageSelect"));
		Assert.False(Game.Loaded("ItemGetPopup"));
		Assert.False(Game.Loaded("GameClear"));
	}

	[Fact]
	public void FailingShowsTheScoreAndRetryPlaysTheSameStageWithTheSameItems()
	{
		ToStageSelect(() => { User.UpdateTotalStarAmount(5); User.AddUserItemInfos(new[] { 1 }, new[] { 2 }); });
		Play("recipe6", "usableItems0", "normalPlayButton");
		StageHandle stage = Resources.Load<ScriptableObject>("data/stage/6/NormalStage") as StageHandle;
		End("GAME_OVER");
		Assert.True(Game.Loaded("GameFailed"));
		Assert.Equal("0", Game.Text("textScore"));
		Assert.NotNull(Game.Find("retryButton"));
		Assert.Equal("icon/recipe/recipe_icon_6", Icon());

		Game.Run("tap retryButton");
		Game.WaitFor(() => Game.Component<PuzzleController>() != null, 5);
		Game.Run("wait 1");
		Assert.Equal("6", Game.Text("stageNo"));
		Assert.NotNull(Game.Find("item1"));
		End("GAME_OVER");
		Game.Run("tap nextButton", "wait 1");
		Assert.True(Game.Loaded("StageSelect"));
	}

	[Fact]
	public void HunterAppearsAfterAClearAndItsStageEndsTheHunterMode()
	{
		ToStageSelect(() => User.UpdateTotalStarAmount(30));
		Common.isHunterDebug = true;
		try
		{
			Play("recipe6", "normalPlayButton");
			End("GAME_CLEAR");
		}
		finally
		{
			Common.isHunterDebug = false;
		}
		Assert.True(Info.userHunterModeInfo.hunterAppear);
		Assert.Equal(6, Info.userHunterModeInfo.hunterModeRecipeId);
		Game.Run("tap nextButton", "wait 1");
		Assert.True(Game.Loaded("HunterAppearPopup"));
		Game.WaitFor(() => !Game.Loaded("HunterAppearPopup"), 10);

		// The hunter map's tap, then the hunter's play button
		Game.Component<StageSelectController>().OnClickStageObject(6, true);
		Play("hunterPlayButton");
		Assert.Equal(2, Info.userHunterModeInfo.leftChallengeCount);
		End("GAME_CLEAR");
		Assert.Null(Game.Find("starsParent"));
		Assert.True(Info.userHunterModeInfo.clear);
		Assert.Equal(2, Info.userItems.First(o => o.itemId == 1).amount);
		Game.Run("tap nextButton", "wait 1", "tap button", "wait 1");
		Assert.True(Game.Loaded("StageSelect"));
		Assert.Equal("You beat the hunter and got Bomb!", Game.Text("message"));
		Assert.False(Info.userHunterModeInfo.hunterAppear);
	}

	[Fact]
	public void RetryIsHiddenWhenTheHuntersOrTheDailyMissionsTriesAreUsedUp()
	{
		// The hunter's last try fails: no retry, and stage select ends the hunter mode
		ToStageSelect(() => { User.UpdateTotalStarAmount(30); User.UpdateBestStarCount(6, 1); User.SetAppearedHunterInfo(1); User.DecreaseHunterChallengeCount(); User.DecreaseHunterChallengeCount(); });
		Game.Component<StageSelectController>().OnClickStageObject(6, true);
		Play("hunterPlayButton");
		End("GAME_OVER");
		Assert.Null(Game.Find("retryButton"));
		Game.Run("tap nextButton", "wait 1");
		Assert.Equal("The hunter got away...", Game.Text("message"));
		Assert.False(Info.userHunterModeInfo.hunterAppear);

		// The daily mission's last try fails: no retry; with a try left, retry is offered
		User.ReduceDailyMissionLeftChallengeCount();
		Play("dailyMissionButton", "dailyMissionPlayButton");
		End("GAME_OVER");
		Assert.NotNull(Game.Find("retryButton"));
		Game.Run("tap retryButton");
		Game.WaitFor(() => Game.Component<PuzzleController>() != null, 5);
		End("GAME_OVER");
		Assert.Equal(0, Info.userDailyMissionInfo.leftChallengeCount);
		Assert.Null(Game.Find("retryButton"));
	}

	[Fact]
	public void BestStarsAreKeptAndTheHunterChanceGrowsFromThirtyStars()
	{
		ToStageSelect();
		var clear = new Dictionary<string, object> { { "stage", Resources.Load<ScriptableObject>("data/stage/1/NormalStage") }, { "SCORE", 500 }, { "STAR_COUNT", 3 }, { "broughtItem", new Dictionary<int, int>() }, { "usedItem", new Dictionary<int, int>() } };
		Game.Component<StageSelectController>().Switch("GameClear", clear);
		clear["STAR_COUNT"] = 1;
		Game.Component<GameClearController>().Switch("GameClear", clear);
		Assert.Equal(3, User.GetStarAmountByRecipeId(1));
		Assert.Equal(3, Info.totalStarAmount);
		Assert.Equal(20, Info.coinAmount);
		Assert.Equal(1000, Info.totalScore);
		Assert.Equal(0, Info.userHunterModeInfo.hunterAppearPercentage);

		User.UpdateTotalStarAmount(27);
		Game.Component<GameClearController>().Switch("GameClear", clear);
		Assert.Equal(10, Info.userHunterModeInfo.hunterAppearPercentage);
		Game.Component<GameClearController>().Switch("GameClear", clear);
		Assert.Equal(12, Info.userHunterModeInfo.hunterAppearPercentage);
	}
}
