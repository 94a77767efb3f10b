using System.Linq;
using UniFramework.Generic;
using UnityEngine;
using Xunit;

/// <summary>The collection, the rewards and the more-games list.</summary>
public class CollectionRewardMoreGameTests
{
	static UserInfo User { get { return SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo(); } }

	static UserInfo Saved()
	{
		return JsonUtility.FromJson<UserInfo>(PlayerPrefs.GetString(UserDataManager.USER_DATA_KEY));
	}

	/// <summary>From the title's tap-to-start through the stage select menu to the scene its button opens.</summary>
	static void Open(string menuButton)
	{
		Game.Run("tap tapToStart", "wait 1", "tap menuButton", "tap " + menuButton, "wait 1");
	}

	/// <summary>Starts the server stand-in on a free port, as the start does for GAME_SERVER_URL.</summary>
	static GameServer.Server Serve()
	{
		System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:0");
		return LocalServer.StartIfLocal();
	}

	static void ToCollection(int eggs)
	{
		Game.ToTitle();
		User.eggAmount = eggs;
		Open("collectionButton");
		Assert.True(Game.Loaded("Collection"));
		Game.Run("tap closeButton");
	}

	static void BackToStageSelect()
	{
		Game.Run("tap backButton", "wait 1");
		Assert.True(Game.Loaded("StageSelect"));
	}

	[Fact]
	public void ChefsPageByRarityAndAreExchangedForEggs()
	{
		ToCollection(5);
		Assert.Equal("0 / 6", Game.Text("chefCountText"));
		Assert.Equal("5", Game.Text("eggAmountText"));
		Assert.Equal("Trade 3 eggs for a chef!", Game.Text("eggAmountToGetText"));
		Assert.Null(Game.Find("prevButton"));
		Game.Run("tap nextButton", "wait 1");
		Assert.Equal("Trade 6 eggs for a chef!", Game.Text("eggAmountToGetText"));
		Assert.Equal(-720f, Game.Find("content").transform.localPosition.x);

		// A rarity-2 chef costs 6: too few eggs
		Game.Run("tap chefs2");
		Assert.Equal("Not enough Egg.", Game.Text("message"));
		Game.Run("tap button1", "tap chefs0");
		Assert.Equal("Apprentice Taro", Game.Text("titleText"));
		Assert.Equal("2", Game.Text("eggAmountAfterExchangeText"));
		Game.Run("tap buttonYes", "wait 1");
		Assert.False(Game.Loaded("CollectionExchangePopup"));
		Assert.Equal(2, Saved().eggAmount);
		Assert.Equal(new[] { 1 }, Saved().chefList);
		Assert.Equal("1 / 6", Game.Text("chefCountText"));
		Assert.Equal(Color.white, Game.Find("chefs0").GetComponent<ChefController>().chefImage.color);

		// The owned chef shows its detail with the rarity-1 name plate
		Game.Run("tap chefs0", "wait 1");
		Assert.NotNull(Game.Find("plateArray0"));
		Assert.Equal("Apprentice Taro", Game.Text("nameText"));
		Game.Run("tap hideDetailButton", "wait 1");
		Assert.Null(Game.Find("detailController"));
		BackToStageSelect();
	}

	[Fact]
	public void DecliningTheExchangeKeepsEggsAndTheLastPageStops()
	{
		ToCollection(10);
		Game.Run("tap nextButton", "tap nextButton", "wait 1");
		Assert.Null(Game.Find("nextButton"));
		Assert.Equal("Trade 10 eggs for a chef!", Game.Text("eggAmountToGetText"));
		Game.Run("tap chefs4", "tap buttonNo", "wait 1");
		Assert.False(Game.Loaded("CollectionExchangePopup"));
		Assert.Equal(10, User.eggAmount);
		Assert.Empty(User.chefList);
		Assert.Equal(Color.black, Game.Find("chefs4").GetComponent<ChefController>().chefImage.color);

		// Declining, by No or by the back key, frees the chefs: the next exchange goes through
		Game.Run("tap chefs4", "back", "wait 1");
		Assert.False(Game.Loaded("CollectionExchangePopup"));
		Game.Run("tap chefs5", "tap buttonYes", "wait 1");
		Assert.Equal(0, Saved().eggAmount);
		Assert.Equal(new[] { 6 }, Saved().chefList);
	}

	[Fact]
	public void RewardsShowProgressAndAreGranted()
	{
		Game.ToTitle();
		User.totalStarAmount = 3;
		User.chefList.Add(1);
		Open("rewardButton");
		Assert.True(Game.Loaded("Reward"));
		Assert.Equal("Star Collector", Game.Text("titleText"));
		Assert.Equal("3/3", Game.Text("progressText"));
		Assert.True(Game.Interactable("allGetButton"));

		// Get: 10 coins, the popup, the next tier listed with its progress
		Game.Run("tap getButton");
		Assert.Equal(10, Saved().coinAmount);
		Assert.True(Saved().userRewardInfos.Single(o => o.rewardId == 100).alreadyGot);
		Assert.Equal("You got Coin x10!", Game.Text("title"));
		Game.Run("tap button", "wait 1");
		Assert.False(Game.Loaded("ItemGetPopup"));
		Assert.DoesNotContain(Game.Find("Reward").GetComponentsInChildren<RewardListCellController>(), c => c.targetRewardInfo.rewardId == 100);
		RewardListCellController next = Game.Find("Reward").GetComponentsInChildren<RewardListCellController>().Single(c => c.targetRewardInfo.rewardId == 101);
		Assert.Equal("3/10", next.progressText.text);
		Assert.False(next.getButton.interactable);

		// All Get: the chef reward's two bombs
		Game.Run("tap allGetButton");
		Assert.Equal(2, Saved().userItems.Single(o => o.itemId == 1).amount);
		Assert.Equal("Bomb x2", Game.Text("message"));
		Game.Run("tap button", "wait 1");
		Assert.False(Game.Interactable("allGetButton"));
		Assert.Equal(10, Saved().coinAmount);
		BackToStageSelect();
	}

	[Fact]
	public void AllGetGrantsEveryRewardThatCanBeHadAndNothingTwice()
	{
		Game.ToTitle();
		User.totalStarAmount = 10;
		User.totalScore = 999;
		User.chefList.Add(1);
		Open("rewardButton");
		Game.Run("tap allGetButton");
		// 100 (10 coins), 101 (1 bomb), 800 (2 bombs); 200 wants 1000 points
		Assert.Equal(10, Saved().coinAmount);
		Assert.Equal(3, Saved().userItems.Single(o => o.itemId == 1).amount);
		Assert.Equal(new[] { 100, 101, 800 }, Saved().userRewardInfos.Where(o => o.alreadyGot).Select(o => o.rewardId).OrderBy(o => o));
		Game.Run("tap button", "wait 1");
		Assert.Null(Game.Find("Reward").GetComponentsInChildren<UnityEngine.UI.Button>().FirstOrDefault(b => b.name == "getButton" && b.interactable));
		Game.Run("tap allGetButton");
		Assert.False(Game.Loaded("ItemGetPopup"));
		Assert.Equal(10, Saved().coinAmount);
	}

	[Fact]
	public void OfflineMoreGamesListPlaysMovieAndButtonShowsNetworkError()
	{
		Game.ToTitle(offline: true);
		Open("moreGameButton");
		Assert.True(Game.Loaded("MoreGame"));
		// The offline list: a game with a movie, one coming soon, the Evsavo store; Valrevo only in the Japanese store
		MoreGameSlot[] slots = Game.Find("cellParent").GetComponentsInChildren<MoreGameSlot>();
		Assert.Equal(new[] { 1, 2, 9001 }, slots.Select(s => s.GetData().GetIndex()));
		Assert.True(slots[1].comingSoon.activeSelf);
		Assert.False(slots[1].button.gameObject.activeSelf);
		Assert.True(slots[2].buttonTextEvsavoStore.activeSelf);

		Game.Run("tap playMarkObject", "wait 3");
		Assert.True(Game.Logged("PlayFullScreenMovie: moregame/cookpuzzle2.mp4"));
		Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
		Assert.Null(Game.Find("tapBlocker"));

		Game.Run("tap button");
		Assert.Equal("Network Error", Game.Text("title"));
		Assert.False(Game.Logged("OpenURL"));
		Game.Run("tap button1");
		BackToStageSelect();
	}

	[Fact]
	public void ServerMoreGamesListOpensAddressesAndPlaysItsMovie()
	{
		GameServer.Server server = Serve();
		server.MoreGames.Add(new MoreGameListJSONAtom { content_id = 30, app_id = 2001, link_aos = "https://example.com/game2001", image_url = "http://more-api.example/img/2001.png",
			material_type = MoreGameManager.MATERIAL_TYPE_MOVIE, material_link = "https://example.com/movie2001.mp4", orientation = "portrait" });
		server.MoreGames.Add(new MoreGameListJSONAtom { content_id = 31, app_id = 2002, link_aos = "https://example.com/game2002", image_url = "http://more-api.example/img/2002.gif" });
		try
		{
			Game.ToTitle(serverUrl: server.Url);
			Game.Run("tap tapToStart");
			Game.WaitFor(() => SingletonMonoBehaviour<MoreGameManager>.Instance.IsLoadedMoreGameListFromOnline(), 5);
			Game.Run("tap menuButton", "tap moreGameButton", "wait 1");
			// The server's entries, then the Evsavo store from the master data (Valrevo only in the Japanese store)
			MoreGameSlot[] slots = Game.Find("cellParent").GetComponentsInChildren<MoreGameSlot>();
			Assert.Equal(new[] { 30, 31, 9001 }, slots.Select(s => s.GetData().GetIndex()));
			Assert.False(slots[0].loading.activeSelf);
			Assert.Equal("http://more-api.example/img/2001.png", slots[0].slotImage.texture.name);

			// An image that fails to download leaves its slot blank but answering
			Assert.False(slots[1].loading.activeSelf);
			Game.Run("tap button 2");
			Assert.True(Game.Logged("OpenURL: https://example.com/game2002"));

			Game.Run("tap button");
			Assert.True(Game.Logged("OpenURL: https://example.com/game2001"));
			Game.Run("tap playMarkObject", "wait 3");
			Assert.True(Game.Logged("PlayFullScreenMovie: https://example.com/movie2001.mp4"));
			Assert.False(Game.Logged("Screen.orientation: LandscapeLeft"));
		}
		finally
		{
			LocalServer.Stop();
		}
	}
}
