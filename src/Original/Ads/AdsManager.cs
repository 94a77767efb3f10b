/*
 * Plays rewarded video ads through the Google Mobile Ads SDK and grants the matching reward.
 * RequestAd maps an item type to an ad unit, blocks taps, pauses music and starts a load. The SDK
 * event handlers mostly just write nextState and record error or reward data; Update compares it
 * with curState once per frame and acts on each change, showing an error popup on LOADERROR or
 * paying out on DONE. Both of those paths return the states to NONE and clear the request data,
 * which is what lets the next RequestAd through. A separate region fetches and posts ad condition
 * flags to a server in coroutines that share one endCallback field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniFramework;
using UniFramework.Generic;
using GoogleMobileAds.Api;

public class AdsManagerDefine
{
	public const string APPID_ADMOB_AOS = "YOUR_ADMOB_APP_ID_AOS";
	public const string APPID_ADMOB_IOS = "YOUR_ADMOB_APP_ID_IOS";

	public const string UNITID_ADMOB_COIN_AOS = "YOUR_ADMOB_UNIT_ID_COIN_AOS";
	public const string UNITID_ADMOB_COIN_IOS = "YOUR_ADMOB_UNIT_ID_COIN_IOS";
	public const string UNITID_ADMOB_ITEM1_AOS = "YOUR_ADMOB_UNIT_ID_ITEM1_AOS";
	public const string UNITID_ADMOB_ITEM1_IOS = "YOUR_ADMOB_UNIT_ID_ITEM1_IOS";
	public const string UNITID_ADMOB_ITEM2_AOS = "YOUR_ADMOB_UNIT_ID_ITEM2_AOS";
	public const string UNITID_ADMOB_ITEM2_IOS = "YOUR_ADMOB_UNIT_ID_ITEM2_IOS";
	public const string UNITID_ADMOB_ITEM3_AOS = "YOUR_ADMOB_UNIT_ID_ITEM3_AOS";
	public const string UNITID_ADMOB_ITEM3_IOS = "YOUR_ADMOB_UNIT_ID_ITEM3_IOS";
}

public class AdsManager : SingletonMonoBehaviour<AdsManager>
{
	public enum State
	{
		NONE,
		LOADING,
		LOADERROR,
		SHOWING,
		DONE
	}

	/// <summary>
	/// curState is the state Update last handled, while nextState is written by RequestAd and the
	/// SDK handlers; Update works on any gap between them. RequestAd only proceeds while curState
	/// is NONE.
	/// </summary>
	State curState;
	State nextState;
	/// <summary>
	/// Keeps the four SDK handlers from being added again if Initiate runs more than once, which
	/// would fire each callback several times per event.
	/// </summary>
	bool isEventHandlersSet;
	TapBlocker tapBlocker;

	AdsUnit requestedAdUnit;
	Action updateCallback;
	AdItemInfo adItemInfo;
	string errorString;
	BaseSceneController delegateSceneController;

	public AdConditionCheckInfo adConditionCheckInfo = new AdConditionCheckInfo();
	string sceneNameRequestsAd;
	/// <summary>
	/// Shared by both server requests: each call replaces it before starting its coroutine, and
	/// every success and failure handler invokes whatever is stored at that moment.
	/// </summary>
	Action endCallback;

	public void Initiate()
	{
		if (isEventHandlersSet == false)
		{
			RewardBasedVideoAd.Instance.OnAdLoaded += OnAdLoaded;
			RewardBasedVideoAd.Instance.OnAdFailedToLoad += OnAdLoadFailed;
			RewardBasedVideoAd.Instance.OnAdRewarded += OnAdRewarded;
			RewardBasedVideoAd.Instance.OnAdClosed += OnAdClosed;

			isEventHandlersSet = true;
		}

		string appId = string.Empty;

		OSType osType = Common.GetOSType();

		if (osType == OSType.AOS)
		{
			appId = AdsManagerDefine.APPID_ADMOB_AOS;
		}
		else if (osType == OSType.IOS)
		{
			appId = AdsManagerDefine.APPID_ADMOB_IOS;
		}

		// appId stays empty on any OS other than AOS or IOS, so SDK initialization is skipped
		// there.
		if (appId.Length > 0)
		{
			MobileAds.Initialize(appId);
		}
	}

	// MonoBehaviour /////////////////////////////////////////////////////////////////
	void Awake()
	{
		Initiate();
	}

	// Update is called once per frame
	void Update()
	{
		// Nothing is done until a handler changes nextState, so each transition is processed once.
		if (curState == nextState)
		{
			return;
		}

		switch (nextState)
		{
			case State.LOADERROR:
				ShowErrorPopup();
				break;

			case State.DONE:
				DoneAllAdProcess();
				break;

			default:
				break;
		}

		// After ShowErrorPopup or DoneAllAdProcess both fields are already NONE; for LOADING and
		// SHOWING this just records the transition so it is not handled again.
		curState = nextState;

	}

	// public/////////////////////////////////////////////////////////////////////////
	public bool CanRequestAds()
	{
		// Ads are refused when there is no network and when running in the editor.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return false;
		}

		if (Common.IsRunningOnEditor())
		{
			return false;
		}

		return true;
	}

	// Private/////////////////////////////////////////////////////////////////////////
	void ResetAllInfo()
	{
		Debug.Log("★★★ ResetAllInfo.. " + DateTime.Now);

		requestedAdUnit = AdsUnit.NONE;
		updateCallback = null;
		adItemInfo = null;
		errorString = null;
		delegateSceneController = null;
	}


	void MakeTapBlocker()
	{
		// The blocker is instantiated from the Resources prefab only when no instance is held.
		if (tapBlocker == null)
		{
			tapBlocker =
				((UnityEngine.Object.Instantiate(Resources.Load("prefabs/tapBlocker/TapBlocker")) as GameObject)).GetComponent<TapBlocker>();
		}

		// Music is paused while the ad flow runs; KillTapBlocker resumes it.
		SingletonMonoBehaviour<SoundManager>.Instance.PauseBGM();
	}


	void KillTapBlocker()
	{
		if (tapBlocker != null)
		{
			tapBlocker.SetKill();
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlayCurrentBGM();
	}


	/// <summary>
	/// Picks the unit id by ad unit and OS; the result is null for an unlisted unit or for an OS
	/// other than AOS or IOS.
	/// </summary>
	string GetUnitID(AdsUnit unit)
	{

		string unitID = null;

		OSType osType = Common.GetOSType();

		switch (unit)
		{
			case AdsUnit.COIN:
				if (osType == OSType.AOS)
				{ unitID = AdsManagerDefine.UNITID_ADMOB_COIN_AOS; }
				else if (osType == OSType.IOS)
				{ unitID = AdsManagerDefine.UNITID_ADMOB_COIN_IOS; }
				break;

			case AdsUnit.ITEM_IN_REWARD_SCENE:
				if (osType == OSType.AOS)
				{ unitID = AdsManagerDefine.UNITID_ADMOB_ITEM1_AOS; }
				else if (osType == OSType.IOS)
				{ unitID = AdsManagerDefine.UNITID_ADMOB_ITEM1_IOS; }
				break;

			case AdsUnit.ITEM2:
				if (osType == OSType.AOS)
				{ unitID = AdsManagerDefine.UNITID_ADMOB_ITEM2_AOS; }
				else if (osType == OSType.IOS)
				{ unitID = AdsManagerDefine.UNITID_ADMOB_ITEM2_IOS; }
				break;

			case AdsUnit.ITEM3:
				if (osType == OSType.AOS)
				{ unitID = AdsManagerDefine.UNITID_ADMOB_ITEM3_AOS; }
				else if (osType == OSType.IOS)
				{ unitID = AdsManagerDefine.UNITID_ADMOB_ITEM3_IOS; }
				break;

			default:
				return null;
		}

		return unitID;
	}

	/// <summary>
	/// Any unmapped AdItemType yields NONE, which RequestAd treats as a no-op.
	/// </summary>
	AdsUnit ConvertAdItemTypeToAdsUnit(AdItemType type)
	{
		AdsUnit unit = AdsUnit.NONE;

		switch (type)
		{
			case AdItemType.Coin:
				unit = AdsUnit.COIN;
				break;

			case AdItemType.ItemInRewardScene:
				unit = AdsUnit.ITEM_IN_REWARD_SCENE;
				break;

			case AdItemType.Item2:
				unit = AdsUnit.ITEM2;
				break;

			case AdItemType.Item3:
				unit = AdsUnit.ITEM3;
				break;

			default:
				break;
		}

		return unit;
	}


	// Public///////////////////////////////////////////////////////////////////////////
	public void RequestAd(AdItemType type, Action callback, BaseSceneController sceneController, string sceneName)
	{
		AdsUnit adsUnit = ConvertAdItemTypeToAdsUnit(type);

		if (adsUnit == AdsUnit.NONE)
		{
			return;
		}

		// Only one ad flow at a time: requests made while not idle are dropped.
		if (curState != State.NONE)
		{
			return;
		}

		nextState = State.LOADING;

		// Clears the previous request data before the new callback, scene controller and unit are
		// stored; the reverse order would wipe them.
		ResetAllInfo();

		this.updateCallback = callback;
		this.delegateSceneController = sceneController;

		requestedAdUnit = adsUnit;
		sceneNameRequestsAd = sceneName;

		MakeTapBlocker();

		string unitID = GetUnitID(requestedAdUnit);

		AdRequest.Builder builder = new AdRequest.Builder();
		AdRequest request = builder.Build();

		RewardBasedVideoAd.Instance.LoadAd(request, unitID);

		SingletonMonoBehaviour<LogManager>.Instance.SendAFLogWatchAD(true, requestedAdUnit, adItemInfo, sceneNameRequestsAd);
	}

	/// <summary>
	/// Maps requestedAdUnit back to an AdItemType, with COIN and anything unmatched falling to
	/// Coin, then takes the first master-data entry of that type. LINQ First throws
	/// InvalidOperationException if no entry matches.
	/// </summary>
	void SetAdItemInfo()
	{
		Debug.Log("★★★ SET REWRARD " + requestedAdUnit.ToString());

		AdItemType type = AdItemType.Coin;

		switch (requestedAdUnit)
		{
			case AdsUnit.ITEM_IN_REWARD_SCENE:
				type = AdItemType.ItemInRewardScene;
				break;
			case AdsUnit.ITEM2:
				type = AdItemType.Item2;
				break;
			case AdsUnit.ITEM3:
				type = AdItemType.Item3;
				break;

			default:
				break;
		}

		adItemInfo = SingletonMonoBehaviour<MasterDataManager>.Instance.GetAdItemInfos().adItemInfos.First(o =>
		{
			return o.adItemType == type;
		});

	}

	/// <summary>
	/// Reached from Update on LOADERROR. It resumes music, logs the unit and error text, and shows
	/// the common error popup through the scene controller that requested the ad, then returns to
	/// idle.
	/// </summary>
	void ShowErrorPopup()
	{
		KillTapBlocker();
		SingletonMonoBehaviour<LogManager>.Instance.SendGALogAdRequestFailed ((int)requestedAdUnit, errorString);


		Dictionary<string, object> param = Common.GetAdWatchErrorDictionary(null);

		delegateSceneController.Popup("CommonPopup", param, null, null);

		curState = State.NONE;
		nextState = State.NONE;

		ResetAllInfo();
	}

	/// <summary>
	/// A reward is paid only if OnAdRewarded ran before the close and set adItemInfo; an ad closed
	/// without a reward skips straight to cleanup.
	/// </summary>
	void DoneAllAdProcess()
	{
		KillTapBlocker();

		if (adItemInfo != null)
		{
			string displayName = string.Empty;

			if (adItemInfo.adItemType == AdItemType.Coin)
			{
				// Coins go straight onto the user's coinAmount, so an amount of 50 turns 100 coins
				// into 150; other types are added as items by id.
				SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().coinAmount += adItemInfo.adItemAmount;
				displayName = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.UserResourceItemName, ((int)UserResourceItem.Coin).ToString());
			}
			else
			{
				SingletonMonoBehaviour<UserDataManager>.Instance.AddUserItemInfo(adItemInfo.adItemId, adItemInfo.adItemAmount);
				displayName = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ItemName, adItemInfo.adItemId.ToString());
			}
			SingletonMonoBehaviour<LogManager>.Instance.SendAFLogWatchAD(false, requestedAdUnit, adItemInfo, sceneNameRequestsAd);
			SingletonMonoBehaviour<LogManager>.Instance.SendGALogGetADReward (adItemInfo, requestedAdUnit);

			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("title",
								SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.AdSceneText, "Reward_Get_Title"));

			// The localized template receives the display name as argument 0 and the amount as
			// argument 1.
			param.Add("message",
								string.Format(
									SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.AdSceneText, "Reward_Get_Message"),
									displayName,
									adItemInfo.adItemAmount
								)
							 );

			param.Add("buttonText",
								new string[] { SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "OK") }
							 );

			// The array holds the delegate itself, so ResetAllInfo nulling updateCallback
			// afterwards does not remove the OK button action.
			param.Add("buttonAction",
								new Action[] { updateCallback }
							 );

			delegateSceneController.Popup("CommonPopup", param, null, null);
		}

		curState = State.NONE;
		nextState = State.NONE;

		ResetAllInfo();
	}

	// Admob event handler

	public void OnAdLoaded(object sender, object arg)
	{

		// A loaded ad is shown at once; if the SDK reports it as not loaded, the flow is treated
		// as a load error.
		if (RewardBasedVideoAd.Instance.IsLoaded())
		{
			RewardBasedVideoAd.Instance.Show();
			nextState = State.SHOWING;
		}
		else
		{
			errorString = "[GBS] ad loading is delayed";
			Debug.Log("★★★ Admob Ad Load Failed.... " + errorString);
			nextState = State.LOADERROR;

		}

	}
	public void OnAdLoadFailed(object sender, AdFailedToLoadEventArgs args)
	{
		// Kept so ShowErrorPopup can include the SDK's message in the failure log.
		errorString = args.Message;
		Debug.Log("★★★ Admob Ad Load Failed.... " + args.Message);
		nextState = State.LOADERROR;
	}

	/// <summary>
	/// The SDK reward is only logged; the payout comes from master data chosen by SetAdItemInfo.
	/// </summary>
	public void OnAdRewarded(object sender, Reward reward)
	{

		if (reward != null)
		{
			Debug.Log("★★★ Admob Rewarded.. " + reward.Type + " " + reward.Amount);
		}

		SetAdItemInfo();

	}
	public void OnAdClosed(object sender, object arg)
	{
		Debug.Log("★★★ Admob OnAdClosed.. " + DateTime.Now);

		if (adItemInfo != null)
		{
			Debug.Log("★★★ REWRARD GET " + adItemInfo.adItemId + "  " + adItemInfo.adItemAmount);
		}

		// Closing always moves to DONE, rewarded or not; DoneAllAdProcess decides whether anything
		// is granted.
		nextState = State.DONE;
	}


	#region Admob Server Request Scope.

	public void CheckAdCondition(Action callback)
	{
		endCallback = callback;

		// Both flags are reset to false before the request, so they stay false if the request
		// fails.
		SingletonMonoBehaviour<AdsManager>.Instance.adConditionCheckInfo.InitParams();

		JsonImporter jsonImporter = new JsonImporter(GetAdURL(), PPLoginMemberInfo.GetPPAccessToken(),
													SucceedCheckAdCondition, FailedCheckAdCondition);

		StartCoroutine(jsonImporter.ImportAdCondition());
	}

	void SucceedCheckAdCondition(WWW www, AdConditionCheckInfo tempInfo)
	{

		// The parsed result replaces the whole object, then it is logged as JSON and a save upload
		// is triggered before the callback runs.
		SingletonMonoBehaviour<AdsManager>.Instance.adConditionCheckInfo = tempInfo;

        var result = JsonUtility.ToJson(SingletonMonoBehaviour<AdsManager>.Instance.adConditionCheckInfo);
		Debug.Log("Succeed to check ad condition : " + result);
		SingletonMonoBehaviour<SaveDataManager>.Instance.SendSaveDataToServer();
		if (endCallback != null)
		{
			endCallback();
		}
	}

	void FailedCheckAdCondition(WWW www)
	{
		Debug.Log("failed to check ad condition : " + www.url + " : " + www.error);

		// The callback runs on failure too, so callers continue either way.
		if (endCallback != null)
		{
			endCallback();
		}
	}
	public void SendAdConditionToServer(AdItemType type, Action callback)
	{
		endCallback = callback;

		JsonExporter jsonExporter = new JsonExporter(GetAdURL(), PPLoginMemberInfo.GetPPAccessToken(), SucceedSendAdToServer, FailedSendAdToServer);

		StartCoroutine(jsonExporter.ExportAdCondition(type));
	}

	void SucceedSendAdToServer(WWW www)
	{

		Debug.Log("Succeed to update ad condition : " + www.text);

		if (endCallback != null)
		{
			endCallback();
		}
	}

	void FailedSendAdToServer(WWW www)
	{
		Debug.Log("Failed to update ad condition : " + www.error);

		if (endCallback != null)
		{
			endCallback();
		}
	}

	string GetAdURL()
	{
		string url = "https://ad-condition.example/v{0}-ad";

		// Dots in the app version become hyphens before being placed into the template, so version
		// 2.1.0 is inserted as 2-1-0.
		string version = Common.CURRENT_APP_VERSION.Replace('.', '-');

		return string.Format(
			url,
			version
		);
	}

	#endregion
}

/// <summary>
/// Serializable so JsonUtility can write it for logging; InitParams sets both flags to false.
/// </summary>
[Serializable]
public class AdConditionCheckInfo
{
	public bool item;
	public bool coin;

	public void InitParams()
	{
		item = coin = false;
	}
}

[Serializable]
public class AdConditionUpdateRequestParam
{
	public string type;
}
