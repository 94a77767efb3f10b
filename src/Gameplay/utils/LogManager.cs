/*
 * Collects gameplay, ad, purchase and more-game events and forwards them to AppsFlyer rich events,
 * Google Analytics events and screens, and the more-game tracking call of PPPlugController. Each
 * SendAFLog* method builds a string dictionary from its arguments and the current UserInfo held by
 * UserDataManager. SendAFLog then hands that dictionary to the nested sender, which appends shared
 * context fields before tracking, and echoes every pair to the console. SendGALog* methods build
 * category, action and label strings from zero-padded numbers and pass them to SendGALog. Console
 * output from all three paths goes through ShowDebugLog, which is gated by showDebugLog.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UniFramework.Generic;

/// <summary>
/// AppsFlyerとGoogleAnalyticsのログ送信を管理するクラス。
/// </summary>
public class LogManager : UniFramework.Generic.SingletonMonoBehaviour<LogManager>
{
	/// <summary>
	/// Initialized to true and never reassigned in this class, so every AF, GA and more-game
	/// message is written to the Unity console.
	/// </summary>
	private bool showDebugLog = true;

	public LogManager()
	{
	}

	/// <summary>
	/// INHOUSEADS_ACTION_DOWNLOAD and CK2COUPON_ACTION_DOWNLOAD hold the same text, so the two
	/// groups cannot be told apart by value alone.
	/// </summary>
	public readonly string INHOUSEADS_ACTION_IMPRESSION = "Impression";
	public readonly string INHOUSEADS_ACTION_DOWNLOAD = "Download";
	public readonly string INHOUSEADS_ACTION_WATCHMOVIE = "WatchMovie";

	public readonly string CK2COUPON_ACTION_COUPONGET = "CouponGet";
	public readonly string CK2COUPON_ACTION_DOWNLOAD = "Download";
	public readonly string CK2COUPON_ACTION_INPUTCOUPON = "InputCoupon";

	#region << AppsFlyer Log >>
	/// <summary>
	/// Wraps the AppsFlyer calls: one-time setup, and sending a rich event with shared context
	/// fields merged in.
	/// </summary>
	class AppsFlyerEventSender : MonoBehaviour
	{
		public AppsFlyerEventSender()
		{
		}

		/// <summary>
		/// Sets the developer key and app id before init, then requests conversion data and names
		/// the callback object that receives it.
		/// </summary>
		public void InitAppsFlyer()
		{
			AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
			AppsFlyer.setAppID("com.example.cookpuzzle");
			AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
			AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks");
		}

		public void SendTrackingEvent(string key, Dictionary<string, string> value)
		{
			// The five context fields are added into the caller's own dictionary, so Add throws if
			// the caller already used one of these keys, and SendAFLog's console dump shows them
			// as well.
			value.Add("time", DateTime.UtcNow.ToString());
			value.Add("user", PPLoginMemberInfo.GetPPMemberId());
			value.Add("version", Common.GetAppVersion());
			value.Add("language", SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().userOptionInfo.selectedLanguage.ToString());
			// finalStage is read through the LogManager singleton because this nested class holds
			// no reference to its outer instance.
			value.Add("finalStage", SingletonMonoBehaviour<LogManager>.Instance.GetFinalStageId().ToString());
			AppsFlyer.trackRichEvent(key, value);
		}
	}

	private AppsFlyerEventSender appsFlyerEventSender = new AppsFlyerEventSender();

	public void InitAppsFlyer()
	{
		appsFlyerEventSender.InitAppsFlyer();
	}

	/// <summary>
	/// Tracking runs before the message is built, so the printed pairs include the context fields
	/// the sender added, e.g. "AFLog  [ Shop ]" followed by one bulleted line per key.
	/// </summary>
	public void SendAFLog(string category, Dictionary<string, string> value)
	{
		appsFlyerEventSender.SendTrackingEvent(category, value);
		string message = "AFLog  [ " + category + " ]\n";
		foreach (var item in value) {
			message += "      ● " + item.Key + " : [ " + item.Value + " ]\n";
		}
		ShowDebugLog(message);
	}

	public void SendAFLogLogin()
	{
		UserInfo userInfo = SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo();
		Dictionary<string, string> value = new Dictionary<string, string>();
		value.Add("coin", userInfo.coinAmount.ToString());
		value.Add("star", userInfo.totalStarAmount.ToString());
		SendAFLog("Login", value);
	}

	/// <summary>
	/// Each item dictionary becomes comma-joined "id-count" pairs in enumeration order. For
	/// example, broughtItems {3:1, 7:2} gives "3-1,7-2", and an empty dictionary gives "".
	/// </summary>
	public void SendAFLogStagePlay(int stageId, int score, int gainedStar, int finalStar, Dictionary<int, int> broughtItems, Dictionary<int, int> usedItems, int challengedHunterId)
	{
		UserInfo userInfo = SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo();
		string buyItem = string.Empty;
		foreach (int itemId in broughtItems.Keys) {
			// The comma goes in only once something is already written, so the result has no
			// leading or trailing comma.
			if (buyItem.Length > 0) {
				buyItem += ",";
			}
			buyItem += string.Format("{0}-{1}", itemId, broughtItems[itemId]);
		}
		string useItem = string.Empty;
		foreach (int itemId in usedItems.Keys) {
			if (useItem.Length > 0) {
				useItem += ",";
			}
			useItem += string.Format("{0}-{1}", itemId, usedItems[itemId]);
		}
		Dictionary<string, string> value = new Dictionary<string, string>();
		value.Add("playRecipe", stageId.ToString());
		value.Add("playScore", score.ToString());
		value.Add("gainedStar", gainedStar.ToString());
		value.Add("finalStar", finalStar.ToString());
		value.Add("totalStar", userInfo.totalStarAmount.ToString());
		value.Add("hunterID", challengedHunterId.ToString());
		value.Add("hunterPlay", userInfo.hunterPlayCount.ToString());
		value.Add("hunterClear", userInfo.hunterClearCount.ToString());
		value.Add("buyItem", buyItem);
		value.Add("useItem", useItem);
		SendAFLog("StagePlay", value);
	}

	/// <summary>
	/// Snapshot at stage select: the difficulty of the furthest cleared recipe, star and coin
	/// totals, the current hunter, and every owned item as "itemId-amount".
	/// </summary>
	public void SendAFLogStageSelect()
	{
		UserInfo userInfo = SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo();
		string items = string.Empty;
		foreach (UserItemInfo itemInfo in userInfo.userItems) {
			if (items.Length > 0) {
				items += ",";
			}
			items += string.Format("{0}-{1}", itemInfo.itemId, itemInfo.amount);
		}
		Dictionary<string, string> value = new Dictionary<string, string>();
		value.Add("level", GetFinalStageLevel().ToString());
		value.Add("star", userInfo.totalStarAmount.ToString());
		value.Add("coin", userInfo.coinAmount.ToString());
		value.Add("currentHunterId", userInfo.userHunterModeInfo.currentHunterId.ToString());
		value.Add("hunterClear", userInfo.hunterClearCount.ToString());
		value.Add("allItem", items);
		SendAFLog("StageSelect", value);
	}

	/// <summary>
	/// Reward ids are joined with commas. For example, ids 4 and 9 give "4,9", and an empty list
	/// sends "".
	/// </summary>
	public void SendAFLogReward(List<RewardInfo> rewardList)
	{
		string rewardIds = string.Empty;
		foreach (RewardInfo rewardInfo in rewardList) {
			if (rewardIds.Length > 0) {
				rewardIds += ",";
			}
			rewardIds += rewardInfo.rewardId;
		}
		Dictionary<string, string> value = new Dictionary<string, string>();
		value.Add("rewardClear", rewardIds);
		SendAFLog("Reward", value);
	}

	public void SendAFLogShopPurchaseItem(int shopItemId)
	{
		Dictionary<string, string> value = new Dictionary<string, string>();
		value.Add("getItem", shopItemId.ToString());
		SendAFLog("Shop", value);
	}

	public void SendAFLogWatchAD(bool isRequest, AdsUnit adUnit, AdItemInfo adItemInfo, string sceneName)
	{
		Dictionary<string, string> value = new Dictionary<string, string>();
		string adPlacement = null;
		// Units other than these four leave adPlacement null, and that null is stored as the
		// value.
		switch (adUnit) {
			case AdsUnit.COIN: adPlacement = "Coin"; break;
			case AdsUnit.ITEM_IN_REWARD_SCENE: adPlacement = "Item1"; break;
			case AdsUnit.ITEM2: adPlacement = "Item2"; break;
			case AdsUnit.ITEM3: adPlacement = "Item3"; break;
		}
		value.Add("place", sceneName);
		value.Add("adPlacement", adPlacement);
		value.Add("preCoin", GetCurrentCoinAmount().ToString());
		// Without adItemInfo, the three reward fields are sent as empty strings rather than left
		// out, so the payload keeps the same keys.
		value.Add("rewardId", adItemInfo != null ? adItemInfo.id.ToString() : string.Empty);
		value.Add("rewardItemId", adItemInfo != null ? adItemInfo.adItemId.ToString() : string.Empty);
		value.Add("rewardItemAmount", adItemInfo != null ? adItemInfo.adItemAmount.ToString() : string.Empty);
		string category = isRequest ? "RequestAD" : "WatchAD";
		SendAFLog(category, value);
	}

	public void SendAFLogBuyPremiumPackageSucceed(bool isRestore)
	{
		Dictionary<string, string> value = new Dictionary<string, string>();
		// The flag is encoded as "1" or "0".
		string restore = isRestore ? "1" : "0";
		value.Add("isRestore", restore);
		value.Add("coin", GetCurrentCoinAmount().ToString());
		value.Add("star", SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().totalStarAmount.ToString());
		SendAFLog("PremiumPackage", value);
	}
	#endregion

	#region << Util Method >>
	/// <summary>
	/// Returns the highest recipeId among cleared recipes, or 0 when none are cleared (e.g. cleared
	/// 1, 2, 5 gives 5). The count check keeps Max from throwing on an empty sequence.
	/// </summary>
	public int GetFinalStageId()
	{
		if (SingletonMonoBehaviour<UserDataManager>.Instance.GetClearedUserRecipeInfos().Count > 0) {
			return SingletonMonoBehaviour<UserDataManager>.Instance.GetClearedUserRecipeInfos().Max(o => o.recipeId);
		} else {
			return 0;
		}
	}

	/// <summary>
	/// For id 0 it returns 0 without a lookup. Otherwise First finds the master RecipeInfo whose
	/// recipeIndex equals the id and throws if none matches, so every reachable cleared id needs a
	/// master entry.
	/// </summary>
	private int GetFinalStageLevel()
	{
		int finalStageId = GetFinalStageId();
		if (finalStageId == 0) {
			return 0;
		} else {
			RecipeInfo recipeInfo = SingletonMonoBehaviour<MasterDataManager>.Instance.GetRecipeInfos().recipeInfos.First(o => o.recipeIndex == finalStageId);
			return recipeInfo.difficulty;
		}
	}

	private int GetCurrentCoinAmount()
	{
		return SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().coinAmount;
	}
	#endregion

	#region << GA Log >>
	/// <summary>
	/// デバッグモードのときにログを表示する
	/// </summary>
	private void ShowDebugLog(string log)
	{
		if (!showDebugLog) { return; }

		Debug.Log(log);
	}

	/// <summary>
	/// GoogleAnalyticsログを送信する
	/// </summary>
	public void SendGALog(string category, string action, string label, long value)
	{
		// A NullReferenceException from the GA call, such as when GoogleAnalyticsV4.instance is
		// unset, is printed instead of propagating. In that case the debug line after LogEvent is
		// skipped.
		try {
			GoogleAnalyticsV4.instance.LogEvent(category, action, label, value);
			ShowDebugLog(string.Format("GALog  [ {0} ]  [ {1} ]  [ {2} ]  [ {3} ]", category, action, label, value));
		} catch (NullReferenceException e) {
			Debug.Log(
				e.Message);
		}
	}

	/// <summary>
	/// GoogleAnalyticsログを送信する
	/// </summary>
	public void SendGALogScreen(string sceneName)
	{
		try {
			// Same guard as SendGALog; nothing is printed on success.
			GoogleAnalyticsV4.instance.LogScreen(sceneName); 
		} catch (NullReferenceException e) {
			Debug.Log(
				e.Message);
		}
	}

	public void SendGALogRelogin()
	{
		// The action embeds the furthest stage: stage 7 gives "Coin_ReloginAt007". The label is
		// the coin balance rounded down to thousands, and the value is the exact balance.
		SendGALog("Retention_Coin", "Coin_ReloginAt" + Format3digitsWithZero(GetFinalStageId()), GetLabelCoinAmount(), GetCurrentCoinAmount());
	}

	public void SendGALogGameClearScore(int stageNo, int score)
	{
		// For stage 12 and score 34567, the action is "Score_StageClear012", the label
		// "SCORE034000", and the value 34567.
		SendGALog("StageClear_Score", "Score_StageClear" + Format3digitsWithZero(stageNo), GetLabelScore(score), score);
	}

	public void SendGALogGameClearGetStar(int stageNo, int star)
	{
		SendGALog("StageClear_Star", "Star_StageClear" + Format3digitsWithZero(stageNo), GetLabelStar(star), star);
	}

	public void SendGALogGameFailedGetScore(int stageNo, int score)
	{
		SendGALog("StageFailed_Score", "Score_StageFailed" + Format3digitsWithZero(stageNo), GetLabelScore(score), score);
	}

	public void SendGALogUsedItem(int stageNo, List<int> usedItemIds)
	{
		// For ids [2, 5], the label is "ITEM2,5"; the value is always 0.
		SendGALog("PlayItemUsed", "Item_UsedInAt" + Format3digitsWithZero(stageNo), GetLabelItem(usedItemIds), 0);
	}

	public void SendGALogMoreGame(enMoreGameTarget target, int targetID, bool isOnline)
	{
		var category = "MoreGame";
		string action = null;
		// Targets outside these three leave action null, and concatenation treats null as empty.
		// For DOWNLOAD, id 12 and online, the action is "Coin_MoreGameDown0012N"; offline ends in
		// "F".
		switch (target) {
			case enMoreGameTarget.MOVIE: action = "Coin_MoreGameMovie"; break;
			case enMoreGameTarget.DOWNLOAD: action = "Coin_MoreGameDown"; break;
			case enMoreGameTarget.EVSAVO_STORE: action = "Coin_MoreGameEvsavo"; break;
		}
		string isOnlineName = isOnline ? "N" : "F";
		SendGALog(category, action + Format4digitsWithZero(targetID) + isOnlineName, GetLabelFinalStage(), GetCurrentCoinAmount());
	}

	public void SendGALogPlayCount(int stageNo, int playCount)
	{
		// The play count goes in the action, the stage in the label and value. Stage 4 on its
		// third play gives "Stage_PlayNumber003", label "STAGE004", value 4.
		SendGALog("PlayNumber", "Stage_PlayNumber" + Format3digitsWithZero(playCount), GetLabelStage(stageNo), stageNo);
	}

	public void SendGALogGetADReward(AdItemInfo adItemInfo, AdsUnit unit)
	{
		var category = "ADRewarded";
		// COIN reports the coin balance, while the three item units report the rewarded item id
		// and therefore need a non-null adItemInfo. Any other unit sends nothing.
		switch (unit) {
			case AdsUnit.COIN: SendGALog(category, "Coin", string.Empty, GetCurrentCoinAmount()); break;
			case AdsUnit.ITEM_IN_REWARD_SCENE: SendGALog(category, "ItemInRewardScene", string.Empty, adItemInfo.adItemId); break;
			case AdsUnit.ITEM2: SendGALog(category, "Item2", string.Empty, adItemInfo.adItemId); break;
			case AdsUnit.ITEM3: SendGALog(category, "Item3", string.Empty, adItemInfo.adItemId); break;
		}
	}

	public void SendGALogAdRequestFailed(int requestedAdUnit, string errorString)
	{
		// The ad unit is padded to two digits: 3 gives "AdRequestFailed03".
		SendGALog("AdRequestFailed", "AdRequestFailed" + Format2digitsWithZero(requestedAdUnit), errorString, 0);
	}

	public void SendGALogBuyPremiumPackageSucceed(bool isRestore)
	{
		SendGALog("PremiumPackage", "Coin_PurchaseAt" + Format3digitsWithZero(GetFinalStageId()), string.Empty, GetCurrentCoinAmount());
	}

	public void SendGALogBuyPremiumPackageFailed(string errorString)
	{
		SendGALog("PurchaseFailed", "Purchase Failed", errorString, 0);
	}

	public void SendGALogDailyMissionClear(int stageNo)
	{
		// Four-digit padding: stage 25 gives "DailyMissionClear0025".
		SendGALog("DailyMissionClear", "DailyMissionClear" + Format4digitsWithZero(stageNo), string.Empty, 0);
	}

	public void SendGALogDailyMissionFailed(int stageNo)
	{
		SendGALog("DailyMissionFailed", "DailyMissionFailed" + Format4digitsWithZero(stageNo), string.Empty, 0);
	}

	public void SendGALogStageFirstClear(int stageNo)
	{
		SendGALog("StageFirstClear", "StageFirstClear" + Format4digitsWithZero(stageNo), string.Empty, 0);
	}

	private string GetLabelStage(int stageNo)
	{
		return "STAGE" + Format3digitsWithZero(stageNo);
	}

	private string GetLabelFinalStage()
	{
		return "STAGE" + Format3digitsWithZero(GetFinalStageId());
	}

	private string GetLabelCoinAmount()
	{
		return "COIN" + Format6digitsWithZero(GetCurrentCoinAmount());
	}

	private string GetLabelScore(int score)
	{
		return "SCORE" + Format6digitsWithZero(score);
	}

	private string GetLabelStar(int star)
	{
		return "STAR" + star;
	}

	/// <summary>
	/// An empty list yields just "ITEM".
	/// </summary>
	private string GetLabelItem(List<int> itemIds)
	{
		string label = string.Empty;
		foreach (int id in itemIds) {
			if (label.Length > 0) {
				label += ",";
			}
			label += id;
		}
		return "ITEM" + label;
	}

	private string Format2digitsWithZero(int value)
	{
		// Zero padding sets a minimum width only: 1234 formatted with "000" prints "1234", so
		// larger numbers are never cut.
		return string.Format("{0:00}", value);
	}

	private string Format3digitsWithZero(int value)
	{
		return string.Format("{0:000}", value);
	}

	private string Format4digitsWithZero(int value)
	{
		return string.Format("{0:0000}", value);
	}

	private string Format6digitsWithZero(int value)
	{
		// The value is rounded down to a multiple of 1000 before padding. For 12345: 12.345,
		// floored to 12, times 1000 is 12000, printed "012000"; 999 prints "000000".
		return string.Format("{0:000000}", Mathf.FloorToInt(value * 0.001f) * 1000);
	}
	#endregion

	#region << GA Evsavo Tracking Code >>

	public void SendMoreGameTrackingCode(string category, string action)
	{
		// Nothing is printed or tracked unless GetPPIsLogin reports a logged-in member.
		if (!PPLoginMemberInfo.GetPPIsLogin()) return;

		string message = " ★★★ >_< MORE GAME Tracking >>  [ " + category + " ]  [ " + action + " ] ";
		ShowDebugLog(message);
		SelleDor.Unity.PPPlugController.Instance.LogTrackingEvent(category, action);
	}

	public void MGTrackingIMP()
	{
		SendMoreGameTrackingCode("MOREGAME_C", "IMP");
    }

    public void MGTrackingDOWNLOAD(MoreGameSlot slot)
	{
		// Slots whose data is not online are not tracked. The category combines app id and
		// material id as "MOREGAME_C_{app}_{material}".
		if (!slot.GetData().IsOnlineData()) return;

		string Category = string.Format("MOREGAME_C_{0}_{1}", slot.GetData().GetAppId(), slot.GetData().GetMaterialId());
		SendMoreGameTrackingCode(Category, "DOWNLOAD");
    }

	public void MGTrackingVIEWSTART(MoreGameSlot slot)
	{
		if (!slot.GetData().IsOnlineData()) return;

		// View events add the material category as a third part; start and end share this category
		// and differ only in the action.
		string Category = string.Format("MOREGAME_C_{0}_{1}_{2}", slot.GetData().GetAppId(), slot.GetData().GetMaterialId(), slot.GetData().GetMaterialCategory());
		SendMoreGameTrackingCode(Category, "VIEW_START");
    }

    public void MGTrackingVIEWEND(MoreGameSlot slot)
	{
		if (!slot.GetData().IsOnlineData()) return;

		string Category = string.Format("MOREGAME_C_{0}_{1}_{2}", slot.GetData().GetAppId(), slot.GetData().GetMaterialId(), slot.GetData().GetMaterialCategory());
		SendMoreGameTrackingCode(Category, "VIEW_END");
    }
	#endregion
}
