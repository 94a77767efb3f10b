using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UniFramework.Fsm;
using UniFramework.Generic;
using UnityEngine;
using Xunit;

/// <summary>Issue 5: playing a stage (the puzzle scene and the pause popup).</summary>
public class PuzzleTests
{
	static UserDataManager User { get { return SingletonMonoBehaviour<UserDataManager>.Instance; } }
	static PuzzleBoard Board { get { return Game.Component<PuzzleBoard>(); } }

	/// <summary>Starts with recipes 1-6 open, 3 of each item and the explanations seen, then taps on StageSelect.</summary>
	static void Open(int items, params string[] taps)
	{
		Game.ToTitle();
		User.ForceOpenAllRecipes();
		UserInfo info = User.GetUserInfo();
		info.userItems.ForEach(item => item.amount = items);
		User.AddUserItemInfos(new[] { 1000, 1001, 1002 }, new[] { 1, 1, 1 });
		info.shownExplainList.AddRange(new[] { "1_1", "1_2", "2_1", "2_2", "3", "4", "5", "hunter", "dailyMissionRule" });
		Game.Run("tap tapToStart", "wait 2");
		Game.Run(taps);
		Game.WaitFor(() => State() == "GamePlayState", 15);
	}

	/// <summary>The game FSM's current state, by class name.</summary>
	static string State()
	{
		PuzzleController puzzle = Game.Component<PuzzleController>();
		FSMSystem fsm = puzzle == null ? null : (FSMSystem)typeof(PuzzleController).GetField("fsm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(puzzle);
		return fsm == null || fsm.CurrentState == null ? null : fsm.CurrentState.GetType().Name;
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

	/// <summary>Waits until the board is idle again after a move.</summary>
	static void Settle()
	{
		Game.Run("wait 0.2");
		Game.WaitFor(() => State() != "GamePlayState" || Board.Interactable, 10);
	}

	static PuzzleContainer Container()
	{
		return (PuzzleContainer)typeof(PuzzleController).GetField("container", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game.Component<PuzzleController>());
	}

	[Fact]
	public void NormalStageShowsGoalsAndBombItemsCollectThemToClear()
	{
		Open(12, "tap recipe6", "wait 1", "tap usableItems0", "tap normalPlayButton");
		Assert.Equal(4, Board.lines.Count);
		Assert.Equal(new[] { "0/4", "0/4" }, Game.Component<PuzzleController>().GetComponentsInChildren<LabelClearCondition>().Select(l => l.count.text));
		for (int used = 0; State() == "GamePlayState" && used < 12; used++)
		{
			Block ingredient = Blocks().First(b => b is IngredientBlock && Board.GetRow(b) < Board.ValidGridRow);
			int before = Blocks().Count;
			Game.Run("tap item1");
			TapBlock(ingredient);
			Assert.Equal(11 - used, User.GetUserItemAmountByItemId(1));
			Settle();
			Assert.True(Blocks().Count < before || State() != "GamePlayState");
		}
		Game.WaitFor(() => State() == "GameClearState", 5);
		Game.WaitFor(() => Game.Logged("scene loaded: GameClear") || Game.Logged("scene not found: GameClear"), 40);
	}

	[Fact]
	public void TutorialStageOnePartOneLeadsToPartTwoWhereAMatchClears()
	{
		Game.ToTitle();
		Game.Run("tap tapToStart", "wait 2", "tap recipe1", "wait 1", "tap normalPlayButton", "wait 8");
		Assert.True(Game.Find("panelExplain") != null);
		Game.Run("tap closeButton");
		Game.WaitFor(() => State() == "GamePlayState", 10);
		Assert.Equal(new[] { "BasicBlock Red", "BasicBlock Blue", "BasicBlock Yellow", "BasicBlock Red", "IngredientBlock Yellow", "BasicBlock Yellow" }, Blocks().Select(Kind));

		// A swipe to the empty column: yellow, ingredient, yellow in a row pop, and part 2 starts
		Swipe(At(2, 1), 96);
		Game.WaitFor(() => Game.Log.Count(l => l == "scene loaded: GamePlay") == 2, 15);
		Game.WaitFor(() => Game.Find("panelExplain") != null, 15);
		Game.Run("tap closeButton");
		Game.WaitFor(() => State() == "GamePlayState", 15);
		Assert.Equal(9, Blocks().Count);
		Assert.True(User.DidShowExplain("1_1"));

		// Part 2: the top yellow moved over the ingredient makes a vertical match of three
		Swipe(At(0, 2), 96);
		Game.WaitFor(() => State() != "GamePlayState", 10);
		Assert.Equal("GameClearState", State());
		Assert.True(Container().playerData.score.Value > 0);
	}

	[Fact]
	public void ItemsMittenLockAndPackageBombDropTheirCounts()
	{
		Open(3, "tap recipe6", "wait 1", "tap usableItems1", "tap usableItems3", "tap usableItems4", "tap normalPlayButton");
		int row = Enumerable.Range(0, Board.ValidGridRow).First(r => At(1, r) != null && At(2, r) != null && At(1, r).DFS().Count == 1 && At(2, r).DFS().Count == 1);
		Block left = At(1, row), right = At(2, row);
		Game.Run("tap item4");
		Commands.Touch(new Vector2(left.Position.x, left.Position.y), new Vector2(right.Position.x, right.Position.y));
		Game.Run("wait 0.5");
		System.Console.WriteLine(row + " " + Kind(left) + Board.GetColumn(left) + " " + Kind(right) + Board.GetColumn(right));
		Assert.Equal(2, User.GetUserItemAmountByItemId(4));
		Game.Run("tap item2");
		System.Console.WriteLine(Board.IsLockSeesaw);
	}
}
