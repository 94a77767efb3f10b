using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UniFramework.Fsm;
using UniFramework.Generic;
using UnityEngine;
using Xunit;

/// <summary>Playing a stage (the puzzle scene and the pause popup).</summary>
public class PuzzleTests
{
	static UserDataManager User { get { return SingletonMonoBehaviour<UserDataManager>.Instance; } }
	static PuzzleBoard Board { get { return Game.Component<PuzzleBoard>(); } }

	/// <summary>Starts with recipes 1-6 open and the tutorial passed, the given amount of items 1-4 and one of each package
	/// item, and the explanations seen (seed changes the save further), then taps on StageSelect and waits for play.</summary>
	static void Open(int items, params string[] taps) { Open(items, null, taps); }

	static void Open(int items, System.Action seed, params string[] taps)
	{
		Game.ToTitle();
		if (seed != null)
		{
			seed();
		}
		User.ForceOpenAllRecipes();
		UserInfo info = User.GetUserInfo();
		info.userItems.ForEach(item => item.amount = items);
		User.AddUserItemInfos(new[] { 1000, 1001, 1002 }, new[] { 1, 1, 1 });
		User.UpdateBestStarCount(5, 1);
		info.shownExplainList.AddRange(new[] { "1_1", "1_2", "2_1", "2_2", "3", "4", "5", "hunter", "dailyMissionRule" });
		Game.Run("tap tapToStart", "wait 2");
		Game.Run(taps);
		Game.WaitFor(() => Game.State() == "GamePlayState", 15);
	}


	static List<Block> Blocks()
	{
		return Board.lines.SelectMany(line => Enumerable.Range(0, line.GetBlockCount()).Select(line.GetBlock)).ToList();
	}

	static Block At(int column, int row) { return Board.GetBlock(column, row); }

	static string Kind(Block block) { return block is ColorBlock ? block.GetType().Name + " " + ((ColorBlock)block).Color : block.GetType().Name; }

	static void Swipe(Block block, float dx)
	{
		Vector3 p = block.Position;
		Commands.Touch(new Vector2(p.x, p.y), new Vector2(p.x + dx, p.y));
	}

	static void TapBlock(Block block) { Swipe(block, 0); }

	/// <summary>Taps the item's button: the item buttons are all named image, told apart by their icons as show lists them.</summary>
	static void TapItem(int id)
	{
		List<string> images = Commands.Show().Split('\n').Where(l => l.StartsWith("  image: ")).ToList();
		Game.Run("tap image " + (images.FindIndex(l => l.Contains("item_icon_" + id + ",")) + 1));
	}

	/// <summary>Waits until the board is idle again after a move.</summary>
	static void Settle()
	{
		Game.Run("wait 0.2");
		Game.WaitFor(() => Game.State() != "GamePlayState" || Board.Interactable, 10);
	}


	[Fact]
	public void NormalStageShowsGoalsAndBombItemsCollectThemToClear()
	{
		Open(12, "tap recipe6", "wait 1", "tap usableItems0", "tap normalPlayButton");
		Assert.Equal(4, Board.lines.Count);
		Assert.Equal(new[] { "0/4", "0/4" }, Game.Component<PuzzleController>().GetComponentsInChildren<LabelClearCondition>().Select(l => l.count.text));
		for (int used = 0; Game.State() == "GamePlayState" && used < 12; used++)
		{
			Block ingredient = Blocks().First(b => b is IngredientBlock && Board.GetRow(b) < Board.ValidGridRow);
			int before = Blocks().Count;
			TapItem(1);
			TapBlock(ingredient);
			Assert.Equal(11 - used, User.GetUserItemAmountByItemId(1));
			Settle();
			Assert.True(Blocks().Count < before || Game.State() != "GamePlayState");
		}
		Game.WaitFor(() => Game.State() == "GameClearState", 5);
		Game.WaitFor(() => Game.Loaded("GameClear"), 40);
	}

	[Fact]
	public void TutorialStageOnePartOneLeadsToPartTwoWhereAMatchClears()
	{
		Game.ToTitle();
		Game.Run("tap tapToStart", "wait 2", "tap recipe1", "wait 1", "tap normalPlayButton", "wait 8");
		Assert.True(Game.Find("panelExplain") != null);
		Game.Run("tap closeButton");
		Game.WaitFor(() => Game.State() == "GamePlayState", 10);
		Assert.Equal(new[] { "BasicBlock Red", "BasicBlock Blue", "BasicBlock Yellow", "BasicBlock Red", "IngredientBlock Yellow", "BasicBlock Yellow" }, Blocks().Select(Kind));

		// A swipe to the empty column: yellow, ingredient, yellow in a row pop, and part 2 starts
		Swipe(At(2, 1), 96);
		Game.WaitFor(() => Game.Log.Count(l => l == "scene loaded: GamePlay") == 2, 15);
		Game.WaitFor(() => Game.Find("panelExplain") != null, 15);
		Game.Run("tap closeButton");
		Game.WaitFor(() => Game.State() == "GamePlayState", 15);
		Assert.Equal(9, Blocks().Count);
		Assert.True(User.DidShowExplain("1_1"));

		// Part 2: the top yellow moved over the ingredient makes a vertical match of three
		Swipe(At(0, 2), 96);
		Game.WaitFor(() => Game.State() != "GamePlayState", 10);
		Assert.Equal("GameClearState", Game.State());
		Assert.True(Game.Container().playerData.score.Value > 0);
	}

	/// <summary>The item's count on its button in play, and its amount in the save.</summary>
	static int[] Counts(int id)
	{
		UserItemInfo saved = User.GetUserData().userItems.FirstOrDefault(o => o.itemId == id);
		return new[] { Game.Container().playerData.itemList.First(o => o.item.index == id).count.Value, saved == null ? -1 : saved.amount };
	}

	[Fact]
	public void MittenSwapsTwoBlocksLockHoldsTheSeesawAndPackageItemsStayInTheSave()
	{
		Open(3, "tap recipe6", "wait 1", "tap usableItems1", "tap usableItems3", "tap usableItems4", "tap normalPlayButton");

		// Mitten: a drag from one single block to its neighbour swaps the two
		int row = Enumerable.Range(0, Board.ValidGridRow).First(r => At(1, r) != null && At(2, r) != null && At(1, r).DFS().Count == 1 && At(2, r).DFS().Count == 1);
		Block left = At(1, row), right = At(2, row);
		TapItem(4);
		Commands.Touch(new Vector2(left.Position.x, left.Position.y), new Vector2(right.Position.x, right.Position.y));
		Game.Run("wait 0.3");
		Assert.Equal(new[] { 2, 1 }, new[] { left.Column, right.Column });
		Assert.Equal(new[] { 2, 2 }, Counts(4));
		Settle();

		// Lock: the seesaw is held for the action's time, then let go
		TapItem(2);
		Assert.True(Board.IsLockSeesaw);
		Assert.True(Game.Find("lockAnimationController") != null);
		Assert.Equal(new[] { 2, 2 }, Counts(2));
		Game.Run("wait 8");
		Assert.True(Board.IsLockSeesaw);
		Game.WaitFor(() => !Board.IsLockSeesaw, 10);

		// The package bomb pops blocks; its count drops in play, but not in the save
		int before = Blocks().Count;
		TapItem(1000);
		TapBlock(At(1, 0));
		Settle();
		Assert.True(Blocks().Count < before);
		Assert.Equal(new[] { 0, 1 }, Counts(1000));
	}

	[Fact]
	public void TimeAttackStopWatchHoldsTheTimerTheClocheClearsAndTimeOutEnds()
	{
		Open(3, "tap recipe6", "wait 1", "tap usableItems2", "tap timeAttackPlayButton");
		UnityEngine.UI.Slider slider = Game.Container().ui.panelConditionList.GetComponentInChildren<UnityEngine.UI.Slider>();
		float start = slider.value;
		Game.Run("wait 2");
		Assert.InRange(start - slider.value, 1.9f, 2.1f);

		// The stop-watch holds the timer for its time
		TapItem(3);
		Assert.Equal(new[] { 2, 2 }, Counts(3));
		float held = slider.value;
		Game.Run("wait 4");
		Assert.Equal(held, slider.value);
		Game.WaitFor(() => slider.value < held, 10);

		// The time running out ends the game
		Game.WaitFor(() => Game.State() != "GamePlayState", 130);
		Assert.Equal("GameOverState", Game.State());
		Game.WaitFor(() => Game.Logged("scene loaded: GameFailed"), 20);

		// Another try: the cloche on top of the tower clears
		Open(3, "tap recipe6", "wait 1", "tap timeAttackPlayButton");
		Vector3 cloche = Game.Component<Cloche>().transform.position;
		Game.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "touch {0} {1} {0} {1}", cloche.x, cloche.y + 60));
		Game.WaitFor(() => Game.State() != "GamePlayState", 2);
		Assert.Equal("GameClearState", Game.State());
	}

	[Fact]
	public void PauseClosesRetiresAndRetriesAndTheBackKeyAsksToRetire()
	{
		Open(3, "tap recipe6", "wait 1", "tap normalPlayButton");
		Game.Run("tap btnPause", "wait 0.5");
		Assert.Equal(0, Time.timeScale);
		Game.Run("tap closeButton", "wait 0.5");
		Assert.False(Game.Loaded("Pause"));
		Assert.Equal(1, Time.timeScale);

		// Retire: No keeps the pause, Yes goes to stage select
		Game.Run("tap btnPause", "wait 0.5", "tap retireButton", "wait 0.5", "tap selectable2Buttons0", "wait 0.5");
		Assert.True(Game.Loaded("Pause"));
		Game.Run("tap retireButton", "wait 0.5", "tap selectable2Buttons1");
		Game.WaitFor(() => Game.Loaded("StageSelect"), 5);
		Assert.False(Game.Loaded("GamePlay"));

		// Retry: the same stage again
		Game.Run("tap recipe6", "wait 1", "tap normalPlayButton");
		Game.WaitFor(() => Game.State() == "GamePlayState", 15);
		PuzzleController first = Game.Component<PuzzleController>();
		Game.Run("tap btnPause", "wait 0.5", "tap retryButton", "wait 0.5", "tap selectable2Buttons1");
		Game.WaitFor(() => Game.State() == "GamePlayState" && Game.Component<PuzzleController>() != first, 15);
		Assert.Equal("6", Game.Text("stageNo"));

		// The back key asks to retire
		Game.Run("back", "wait 0.5");
		Assert.Equal("Do you want to retire?", Game.Text("message"));
		Game.Run("tap selectable2Buttons1");
		Game.WaitFor(() => Game.Loaded("StageSelect"), 5);
	}

	[Fact]
	public void DailyMissionCountsItsMovesDownToGameOver()
	{
		Open(0, "tap dailyMissionButton", "wait 1", "tap dailyMissionPlayButton");
		Assert.Equal(new[] { 5, 3, 3, 5 }, Board.lines.Select(l => l.GetBlockCount()));
		Assert.Equal("10", Game.Text("moveCountText"));
		int moves = 0;
		while (Game.State() == "GamePlayState" && moves < 10)
		{
			// The top block of a column with room beside it in that row, to the right else to the left
			int[] heights = Board.lines.Select(l => l.GetBlockCount()).ToArray();
			int dir = Enumerable.Range(0, 3).Any(c => heights.Skip(c + 1).Any(h => h < heights[c])) ? 1 : -1;
			int column = Enumerable.Range(0, 4).First(c => heights.Where((h, k) => (k - c) * dir > 0).Any(h => h < heights[c]));
			Swipe(At(column, heights[column] - 1), 96 * dir);
			Settle();
			Assert.Equal((10 - ++moves).ToString(), Game.Text("moveCountText"));
		}
		Assert.Equal(10, moves);
		Assert.Equal("GameOverState", Game.State());
	}

	[Fact]
	public void TutorialTwoEarnsAnItemByAFiveMatchThenExplainsItAndItsBombClears()
	{
		Game.ToTitle();
		User.ForceOpenAllRecipes();
		User.AddShownExplain("2_1");
		Game.Run("tap tapToStart", "wait 2", "tap recipe2", "wait 1", "tap normalPlayButton");
		Game.WaitFor(() => Game.State() == "GamePlayState", 15);
		// The blue pushed in over the red makes a line of five blues: the first temporary item, then the second explanation
		Swipe(At(0, 2), 96);
		Game.WaitFor(() => Game.Find("panelExplain") != null, 10);
		Assert.Equal("explain/en/2_2_1", Game.Find("panelExplain").GetComponentInChildren<ImageSwitchPlayer>().image.sprite.name);
		Assert.Equal(new[] { 1, -1 }, Counts(100));
		Game.Run("tap closeButton", "wait 0.5");
		TapItem(100);
		TapBlock(At(3, 0));
		Game.WaitFor(() => Game.State() != "GamePlayState", 10);
		Assert.Equal("GameClearState", Game.State());
	}

	[Fact]
	public void NoMoveLeftInATutorialStageIsLostAndItRestarts()
	{
		Open(0, "tap recipe2", "wait 1", "tap normalPlayButton");
		PuzzleController first = Game.Component<PuzzleController>();
		// The red between the blues out: four blues pop; then the reds down beside the bottom row, which leaves two full rows
		Swipe(At(1, 2), 96);
		Settle();
		Swipe(At(2, 2), -96);
		Settle();
		Swipe(At(0, 2), 96);
		Game.WaitFor(() => Game.State() != "GamePlayState", 5);
		Assert.Equal("GameOverState", Game.State());
		Game.WaitFor(() => Game.Component<PuzzleController>() != first && Game.State() == "GamePlayState", 30);
		Assert.False(Game.Logged("scene loaded: GameFailed"));
		Assert.Equal(12, Blocks().Count);

		// Recoloured so that three blues pop and leave one red on top, which only a move to the right matches: play goes on
		BlockColor R = BlockColor.Red, B = BlockColor.Blue, Y = BlockColor.Yellow;
		Board.SwitchBlock(B, 0, 1);
		Board.SwitchBlock(Y, 1, 1);
		Board.SwitchBlock(B, 1, 2);
		Board.SwitchBlock(R, 1, 3);
		Board.SwitchBlock(R, 2, 1);
		Game.Run("wait 0.1");
		Swipe(At(1, 4), 96);
		Game.Run("wait 2");
		Assert.Equal(new[] { 2, 3, 2, 2 }, Board.lines.Select(l => l.GetBlockCount()));
		Assert.Equal("GamePlayState", Game.State());
	}

	[Fact]
	public void HunterStageFromTheHunterOnTheMapAttacksEveryFewSecondsUntilTheTimeRunsOut()
	{
		Open(0, () => { User.UpdateTotalStarAmount(30); User.UpdateBestStarCount(6, 1); User.SetAppearedHunterInfo(1); }, "tap hunter", "wait 1", "tap hunterPlayButton");
		Assert.Equal(2, User.GetUserInfo().userHunterModeInfo.leftChallengeCount);
		// An attack every 5 seconds: the clip's event reaches the hunter, whose handler plays the attack's sound
		System.Func<int> attacks = () => Game.Log.Count(l => l == "animation event: LeftAttack on GurumeHunter(Clone)" || l == "animation event: RightAttack on GurumeHunter(Clone)");
		AudioSource se = Game.Component<SoundController>().seControl.seGroup1.seGroupAudioSource;
		int before = attacks();
		for (int attack = 1; attack <= 3; attack++)
		{
			if (attack > 1)
			{
				Game.Run("wait 4.9");
				Assert.Equal(before + attack - 1, attacks());
			}
			Game.WaitFor(() => attacks() == before + attack, 5.2f);
			Assert.Equal("sound/se/HunterAttack", se.clip.name);
			se.clip = null;
		}
		Game.WaitFor(() => Game.State() != "GamePlayState", 90);
		Assert.Equal("GameOverState", Game.State());
		Game.WaitFor(() => Game.Logged("scene loaded: GameFailed"), 20);
	}

	[Fact]
	public void PauseOnTheLastDailyMissionTryHasNoRetryAndRetires()
	{
		Open(0, () => { User.UpdateDailyMissionInfo(); User.ReduceDailyMissionLeftChallengeCount(); User.ReduceDailyMissionLeftChallengeCount(); }, "tap dailyMissionButton", "wait 1", "tap dailyMissionPlayButton");
		Game.Run("tap btnPause", "wait 0.5");
		Assert.True(Game.Loaded("Pause"));
		Assert.Null(Game.Find("retryButton"));
		Game.Run("tap retireButton", "wait 0.5", "tap selectable2Buttons1");
		Game.WaitFor(() => Game.Loaded("StageSelect"), 5);
	}

	[Fact]
	public void TappingABombBlockPopsTheBlocksAroundIt()
	{
		Open(0, "tap recipe6", "wait 1", "tap normalPlayButton");
		Block bomb = Blocks().First(b => b is BombBlock);
		List<Block> around = Board.Near8Dir(bomb.Column, Board.GetRow(bomb)).ToList();
		int before = Blocks().Count;
		TapBlock(bomb);
		Settle();
		Assert.True(around.Count > 1);
		Assert.All(around, b => Assert.DoesNotContain(b, Blocks()));
		Assert.True(Blocks().Count <= before - around.Count);
		Assert.True(Game.Container().playerData.score.Value > 0);
	}

	[Fact]
	public void SwipeMakingFiveInALinePopsCascadesScoresAndEarnsATemporaryItem()
	{
		Open(0, "tap recipe6", "wait 1", "tap normalPlayButton");
		// The two middle columns recoloured (twice, to undo chains): red red blue red red, then yellow and blue
		// in turn; beside them blue yellow red, then blue and yellow in turn
		BlockColor R = BlockColor.Red, B = BlockColor.Blue, Y = BlockColor.Yellow;
		for (int pass = 0; pass < 2; pass++)
		{
			for (int r = 0; r < Board.lines[1].GetBlockCount(); r++)
			{
				Board.SwitchBlock(r < 5 ? (r == 2 ? B : R) : (r % 2 == 1 ? Y : B), 1, r);
			}
			for (int r = 0; r < Board.lines[2].GetBlockCount(); r++)
			{
				Board.SwitchBlock(r < 3 ? new[] { B, Y, R }[r] : (r % 2 == 1 ? B : Y), 2, r);
			}
		}
		Game.Run("wait 0.1");
		Swipe(At(2, 2), -96);
		Settle();

		// The five reds pop (50 + 200 points), the pushed blue falls beside two blues and they pop in the cascade ((30 + 50) x 1.2)
		Assert.Equal(346, Game.Container().playerData.score.Value);
		Assert.Equal(18, Blocks().Count);
		Assert.DoesNotContain(Blocks(), b => ((ColorBlock)b).Color == R);

		// The big match earned a temporary item: its button has 1, the save has none; using it empties the button
		ItemData earned = Game.Container().playerData.itemList.Single();
		int id = earned.item.index;
		Assert.Contains(id, new[] { 100, 101, 102 });
		Game.WaitFor(() => Commands.Show().Contains("image icon/item/item_icon_" + id + ", button"), 2);
		Assert.Equal(new[] { 1, -1 }, Counts(id));
		TapItem(id);
		if (earned.item is InteractiveItem)
		{
			TapBlock(At(1, 0));
		}
		Assert.Equal(new[] { 0, -1 }, Counts(id));
	}

	[Fact]
	public void TutorialStagesTwoToFiveShowTheirExplanationAndFixedBoards()
	{
		Game.ToTitle();
		User.ForceOpenAllRecipes();
		Game.Run("tap tapToStart", "wait 2");
		foreach (int stage in new[] { 2, 3, 4, 5 })
		{
			Game.Run("tap recipe" + stage, "wait 1", "tap normalPlayButton");
			Game.WaitFor(() => Game.Find("panelExplain") != null, 15);
			Assert.StartsWith("explain/en/" + stage, Game.Find("panelExplain").GetComponentInChildren<ImageSwitchPlayer>().image.sprite.name);
			Game.Run("tap closeButton");
			Game.WaitFor(() => Game.State() == "GamePlayState", 10);
			Assert.True(User.DidShowExplain(stage == 2 ? "2_1" : stage.ToString()));
			if (stage < 5)
			{
				HowToPlayStageInfo info = SingletonMonoBehaviour<MasterDataManager>.Instance.GetHowToPlayStageInfo(stage.ToString());
				Assert.Equal(info.columnInfos.SelectMany(c => c.blockInfos.Select(b => b.blockIdentifier + " " + b.blockColor)), Blocks().Select(Kind));
			}
			Game.Run("back", "wait 0.5", "tap selectable2Buttons1");
			Game.WaitFor(() => Game.Loaded("StageSelect"), 5);
		}
	}
}
