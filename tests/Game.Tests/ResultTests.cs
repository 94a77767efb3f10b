using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UniFramework.Fsm;
using UniFramework.Generic;
using UnityEngine;
using Xunit;

/// <summary>Clearing and failing a stage, the result scenes.</summary>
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

	/// <summary>Taps the stage's entry, then its play button, closes the explanation if one shows and waits for play.</summary>
	static void Play(params string[] taps)
	{
		foreach (string tap in taps)
		{
			Assert.True(Commands.Tap(tap), tap);
			Game.Run("wait 1");
		}
		Ready();
	}

	static void Ready()
	{
		Game.WaitFor(() => Game.State() == "GamePlayState" || Game.Find("panelExplain") != null, 15);
		if (Game.Find("panelExplain") != null)
		{
			Game.Run("tap closeButton");
			Game.WaitFor(() => Game.State() == "GamePlayState", 10);
		}
	}



	/// <summary>A touch from the point to dx to the side (0: a tap), then waits until the board is idle or the play ended.</summary>
	static void Touch(Vector3 p, float dx)
	{
		Commands.Touch(new Vector2(p.x, p.y), new Vector2(p.x + dx, p.y));
		Game.Run("wait 0.2");
		Game.WaitFor(() => Game.State() != "GamePlayState" || Game.Component<PuzzleBoard>().Interactable, 10);
	}

	/// <summary>Taps the cloche on top of the time attack's tower, which clears it.</summary>
	static void TapCloche()
	{
		Touch(Game.Component<Cloche>().transform.position + new Vector3(0, 60), 0);
	}

	/// <summary>Waits for the result scene's Next button.</summary>
	static void Result(float seconds = 40)
	{
		Game.WaitFor(() => Game.Find("nextButton") != null, seconds);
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
		Touch(new Vector3(48, 144), 96);  // part 1: yellow, ingredient, yellow in a row
		Game.WaitFor(() => Game.Log.Count(l => l == "scene loaded: GamePlay") == 2, 15);
		Ready();
		Touch(new Vector3(-144, 240), 96);  // part 2: yellow over the ingredient over yellow
		Result();
		int stars = User.GetStarAmountByRecipeId(1);
		Assert.InRange(stars, 1, 3);
		Assert.Equal(stars, new[] { "stars0", "stars1", "stars2" }.Count(name => Game.Find(name) != null));
		Assert.Equal(Info.totalScore.ToString(), Game.Text("textScore"));
		Assert.NotEqual("0", Game.Text("textScore"));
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
		Touch(new Vector3(144, 432), -96);  // the yellows drop on both sides of each ingredient
		Touch(new Vector3(-144, 432), 96);
		Result();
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
		Play("recipe6", "usableItems0", "timeAttackPlayButton");
		Touch(Game.Component<BombBlock>().transform.position, 0);
		int score = Game.Container().playerData.score.Value;
		Assert.True(score > 0);
		Result(200);  // the time runs out
		Assert.True(Game.Loaded("GameFailed"));
		Assert.Equal(score.ToString(), Game.Text("textScore"));
		Assert.Equal("icon/recipe/recipe_icon_6", Icon());

		Game.Run("tap retryButton");
		Ready();
		Game.Run("wait 0.1");
		Assert.Equal("6", Game.Text("stageNo"));
		Assert.NotNull(Game.Component<Cloche>());
		Assert.Equal("icon/item/item_icon_1", Game.Find("image").GetComponent<UnityEngine.UI.Image>().sprite.name);
		Assert.Equal(2, Game.Container().playerData.itemList.First(o => o.item.index == 1).count.Value);
	}

	[Fact]
	public void HunterAppearsAfterAClearAndItsStageEndsTheHunterMode()
	{
		ToStageSelect(() => User.UpdateTotalStarAmount(30));
		Common.isHunterDebug = true;
		try
		{
			Play("recipe6", "timeAttackPlayButton");
			TapCloche();
			Result();
		}
		finally
		{
			Common.isHunterDebug = false;
		}
		Assert.True(Info.userHunterModeInfo.hunterAppear);
		Assert.Equal(6, Info.userHunterModeInfo.hunterModeRecipeId);
		Game.Run("tap nextButton", "wait 1");
		Assert.True(Game.Loaded("HunterAppearPopup"));
		Assert.Equal("Hunter Gaston", Game.Text("hunterNameText"));
		Assert.Equal("hunterImage/hunter_1", Game.Find("hunterImage").GetComponent<UnityEngine.UI.Image>().sprite.name);
		Game.WaitFor(() => !Game.Loaded("HunterAppearPopup"), 10);
		Assert.StartsWith("The gourmet hunter wants your", Game.Text("message"));

		// The hunter on the map, then its play button
		Play("hunter", "hunterPlayButton");
		Assert.Equal(2, Info.userHunterModeInfo.leftChallengeCount);
		TapCloche();
		Result(60);
		Assert.Null(Game.Find("starsParent"));
		Assert.NotNull(Game.Find("hunter(Clone)"));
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
		// The hunter's last try runs out of time: no retry, and stage select ends the hunter mode
		ToStageSelect(() => { User.UpdateTotalStarAmount(30); User.UpdateBestStarCount(6, 1); User.SetAppearedHunterInfo(1); User.DecreaseHunterChallengeCount(); User.DecreaseHunterChallengeCount(); });
		Play("hunter", "hunterPlayButton");
		Result(200);
		Assert.True(Game.Loaded("GameFailed"));
		Assert.Null(Game.Find("retryButton"));
		Game.Run("tap nextButton", "wait 1");
		Assert.Equal("The hunter got away...", Game.Text("message"));
		Assert.False(Info.userHunterModeInfo.hunterAppear);

		// The daily mission's last try runs out of moves: no retry
		User.ReduceDailyMissionLeftChallengeCount();
		User.ReduceDailyMissionLeftChallengeCount();
		Play("dailyMissionButton", "dailyMissionPlayButton");
		for (int moves = 0; moves < 12 && Game.State() == "GamePlayState"; moves++)
		{
			// The top of the taller of the first two columns goes over to the other
			PuzzleBoard board = Game.Component<PuzzleBoard>();
			int from = board.lines[0].GetBlockCount() >= board.lines[1].GetBlockCount() ? 0 : 1;
			Touch(board.GetBlock(from, board.lines[from].GetBlockCount() - 1).Position, from == 0 ? 96 : -96);
		}
		Result();
		Assert.True(Game.Loaded("GameFailed"));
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
