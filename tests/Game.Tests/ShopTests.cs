using System;
using System.Collections.Generic;
using System.Linq;
using UniFramework.Generic;
using UnityEngine;
using Xunit;

/// <summary>The shop, the premium package and rewarded ads.</summary>
public class ShopTests : IDisposable
{
	GameServer.Server server;

	public void Dispose()
	{
		LocalServer.Stop();
	}

	/// <summary>Runs the server stand-in on a free port, as the start does for a local GAME_SERVER_URL.</summary>
	void Serve(bool coinAd = true)
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:0");
		server = LocalServer.StartIfLocal();
		server.CoinAdOffered = coinAd;
	}

	static UserDataManager User { get { return SingletonMonoBehaviour<UserDataManager>.Instance; } }

	static int Amount(int itemId)
	{
		UserItemInfo item = User.GetUserInfo().userItems.FirstOrDefault(o => o.itemId == itemId);
		return item == null ? 0 : item.amount;
	}

	/// <summary>The save written to the device.</summary>
	static UserInfo Saved()
	{
		return JsonUtility.FromJson<UserInfo>(PlayerPrefs.GetString(UserDataManager.USER_DATA_KEY));
	}

	/// <summary>Starts the game (against the server stand-in when serve), seeds coins and bombs, taps to stage select.</summary>
	void ToStageSelect(bool serve, int coins = 0, int bombs = 0, bool offline = false)
	{
		if (serve)
		{
			Serve();
		}
		Game.ToTitle(offline: offline, serverUrl: serve ? server.Url : null);
		User.GetUserInfo().coinAmount = coins;
		User.AddUserItemInfo(1, bombs);
		User.SaveUserData();
		Game.Run("tap tapToStart", "wait 1");
	}

	/// <summary>Opens the shop through the menu and waits for the ad check to fill it.</summary>
	void ToShop(bool serve, int coins = 0, int bombs = 0, bool offline = false)
	{
		ToStageSelect(serve, coins, bombs, offline);
		Game.Run("tap menuButton", "tap shopButton");
		Game.WaitFor(() => Game.Find("shopContents") != null, 5);
	}

	/// <summary>Opens the package tab and taps Buy; waits for the popup that ends the purchase and returns its message.</summary>
	static string BuyPackage()
	{
		if (Game.Find("package") == null)
		{
			Game.Run("tap packageToggle");
		}
		Game.Run("tap buyButton");
		Game.WaitFor(() => Game.Loaded("CommonPopup"), 5);
		return Game.Text("message");
	}

	[Fact]
	public void ShopFromMenuListsItemsAndPackageAndBackReturns()
	{
		ToShop(false, coins: 45);
		List<string> cells = Player.Objects("Shop").Select(o => o.GetComponent<ShopItemCellController>()).Where(c => c != null)
			.Select(c => c.itemName.text + " " + c.itemPrice.text).ToList();
		Assert.Equal(new[] { "Bomb x3 30", "Lock x3 30", "Stopwatch x3 30", "Mitten x3 30", "Bomb x10 90" }, cells);
		Assert.Equal("45", Game.Text("coinNum"));
		Assert.Null(Game.Find("package"));

		Game.Run("tap packageToggle");
		Assert.Null(Game.Find("item"));
		Assert.Equal("Premium", Game.Text("titleTopText"));
		Assert.Equal(new[] { "Premium Bomb", "Premium Lock", "Premium Stopwatch", "Coin x100" },
			new[] { 1, 2, 3, 4 }.Select(i => Game.Text("itemNameText" + i)));
		Assert.True(Game.Interactable("buyButton"));
		Assert.Null(Game.Find("restoreButton"));

		Game.Run("tap itemToggle");
		Assert.NotNull(Game.Find("item"));
		Game.Run("tap backButton", "wait 1");
		Assert.True(Game.Loaded("StageSelect"));
		Assert.False(Game.Loaded("Shop"));
	}

	[Fact]
	public void BuyItemWithCoinsShowsBeforeAfterTakesCoinsAddsItemsAndSaves()
	{
		ToShop(false, coins: 30, bombs: 2);
		Game.Run("tap button", "wait 1");
		Assert.Equal("Bomb x3", Game.Text("title"));
		Assert.Equal("Owned 2 → <color=#FF0000FF>5</color>\nBlows up the blocks around it.", Game.Text("message"));
		Assert.Equal("30", Game.Text("priceText"));

		// Cancel changes nothing, and the cell can be tapped again
		Game.Run("tap buttonNo", "wait 1");
		Assert.False(Game.Loaded("PurchasePopup"));
		Assert.Equal(30, User.GetUserInfo().coinAmount);
		Assert.Equal(2, Amount(1));

		// Buy with exactly the price
		Game.Run("tap button", "wait 1", "tap buttonYes", "wait 1");
		Assert.Equal(0, User.GetUserInfo().coinAmount);
		Assert.Equal(5, Amount(1));
		Assert.Equal(0, Saved().coinAmount);
		Assert.Equal(5, Saved().userItems.First(o => o.itemId == 1).amount);
		Assert.Equal("0", Game.Text("coinNum"));
		Assert.True(Game.Loaded("ItemGetPopup"));
		Assert.Equal("You got Bomb×3!", Game.Text("title"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TooFewCoinsOffersTheCoinAdOnlyWhenTheServerDoes(bool offered)
	{
		Serve(offered);
		Game.ToTitle(serverUrl: server.Url);
		Game.Run("tap tapToStart", "wait 1", "tap menuButton", "tap shopButton");
		Game.WaitFor(() => Game.Find("shopContents") != null, 5);
		Game.Run("tap button", "wait 1");
		Assert.Equal("Not enough Coin.", Game.Text("message"));
		Game.Run("tap button1", "wait 1");
		Assert.Equal(offered, Game.Loaded("AdPopup"));
		if (offered)
		{
			Assert.Equal("Watch a video to get Coin x10!", Game.Text("message"));
			Game.Run("tap closeButton", "wait 1");
		}
		// The cell answers again
		Game.Run("tap button", "wait 1");
		Assert.True(Game.Loaded("CommonPopup"));
	}

	[Fact]
	public void PremiumPackageFailsUnpaidRefusedOrOfflineAndGrantsNothing()
	{
		// Billing answers unpaid
		ToShop(true, coins: 40);
		Assert.Equal("The purchase was not paid.", BuyPackage());
		Assert.Equal("The purchase failed.", Game.Text("title"));
		Game.Run("tap button1", "wait 1");
		Assert.True(Game.Interactable("buyButton"));

		// Paid, but the receipt check refuses
		SelleDor.Unity.PPPlugController.PlayerNextPurchasePaid();
		Assert.StartsWith("[CheckReceipt]", BuyPackage());
		Game.Run("tap button1", "wait 1");
		Assert.False(User.GetUserInfo().premiumPackageBuy);
		Assert.Equal(40, User.GetUserInfo().coinAmount);
		Assert.Equal(0, Amount(1000));
		Assert.True(Game.Interactable("buyButton"));
		Assert.Null(Game.Find("TapBlocker(Clone)"));

		// After a failed purchase the item cells still answer
		Game.Run("tap itemToggle", "tap button", "wait 1");
		Assert.True(Game.Loaded("PurchasePopup"));

		// Offline: the network-error popup, and billing is not asked
		ToShop(false, offline: true);
		Game.Log.Clear();
		Assert.Equal("Please check your network connection.", BuyPackage());
		Assert.False(Game.Logged("SelleDor: Purchase"));
	}

	[Fact]
	public void PaidPackageWithAcceptedReceiptGrantsOnceAndHidesBuy()
	{
		ToShop(true, coins: 5);
		server.AcceptReceipts = true;
		SelleDor.Unity.PPPlugController.PlayerNextPurchasePaid();
		Assert.Equal("Thank you for your purchase!", BuyPackage());
		Assert.True(User.GetUserInfo().premiumPackageBuy);
		Assert.Equal(105, User.GetUserInfo().coinAmount);
		Assert.Equal(new[] { 1, 1, 1 }, new[] { 1000, 1001, 1002 }.Select(Amount));
		Assert.True(Saved().premiumPackageBuy);
		Assert.True(Game.Logged("SelleDor: FinishPurchase"));

		Game.Run("tap button1", "wait 1");
		Assert.Null(Game.Find("buyButton"));
		Assert.Equal("105", Game.Text("coinNum"));

		// Reopened, the shop keeps the Buy button hidden
		Game.Run("tap backButton", "wait 1", "tap menuButton", "tap shopButton");
		Game.WaitFor(() => Game.Find("shopContents") != null, 5);
		Game.Run("tap packageToggle");
		Assert.Null(Game.Find("buyButton"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void CoinAdFromStageSelectRewardsCoinsAndTellsTheServer(bool offered)
	{
		Serve(offered);
		Game.ToTitle(serverUrl: server.Url);
		User.GetUserInfo().coinAmount = 3;
		Game.Run("tap tapToStart");
		Game.WaitFor(() => Game.Logged("Succeed to check ad condition"), 5);
		Assert.Equal(offered, Game.Find("addCoinButton") != null);
		if (!offered)
		{
			return;
		}
		// The server is told; asked again, it no longer offers the coin ad, so the button goes
		WatchAd("addCoinButton", "Coin x10", "{\"item\":true,\"coin\":false}");
		Assert.Equal(13, User.GetUserInfo().coinAmount);
		Assert.True(Game.Logged("MobileAds: Show"));
		Assert.Equal("13", Game.Text("coinAmount"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ItemAdFromRewardSceneRewardsAnItemAndTellsTheServer(bool offered)
	{
		Serve();
		server.ItemAdOffered = offered;
		Game.ToTitle(serverUrl: server.Url);
		Game.Run("tap tapToStart", "wait 1", "tap menuButton", "tap rewardButton");
		Game.WaitFor(() => Game.Find("getButton") != null, 5);
		Assert.Equal(offered, Game.Find("watchAdButton") != null);
		if (!offered)
		{
			return;
		}
		Assert.Equal("Video Reward", Game.Find("watchAdButton").transform.parent.Find("titleText").GetComponent<UnityEngine.UI.Text>().text);
		WatchAd("watchAdButton", "Bomb x1", "{\"item\":false,\"coin\":true}");
		Assert.Equal(1, Amount(1));
	}

	/// <summary>Watches the ad its button offers, takes the reward, and waits for the server's new condition to take the button away.</summary>
	static void WatchAd(string button, string reward, string condition)
	{
		Game.Run("tap " + button, "wait 1");
		Assert.Equal("Watch a video to get " + reward + "!", Game.Text("message"));
		Game.Run("tap watchButton");
		Game.WaitFor(() => Game.Loaded("CommonPopup"), 5);
		Assert.Equal("You got " + reward + "!", Game.Text("message"));
		Game.Run("tap button1");
		Game.WaitFor(() => Game.Find(button) == null, 5);
		Assert.False(Game.Loaded("AdPopup"));
		Assert.True(Game.Logged("Succeed to update ad condition : " + condition));
	}
}
