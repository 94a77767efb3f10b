/*
 * Drives in-app purchase and restore through a store plugin controller and a game-server receipt
 * check, then grants the premium package. Plugin and network callbacks only write nextState or
 * curState. Update turns each change of nextState into one entry action on the main loop: it shows
 * the tap blocker on SEND, grants and finishes the purchase on DONE, and shows the failure popup
 * on ERROR. A purchase runs DoPurchase, then OnSuccessPurchase, then CheckReceiptFromGameServer,
 * then OnCheckReceiptSucceed, then DoProcessSuccess. A restore first fetches a restore count and
 * then feeds each restored transaction through the same success path.
 */
using System.Collections.Generic;
using UnityEngine;

using UniFramework.Generic;

public class IAPManager : SingletonMonoBehaviour<IAPManager> {
	
	/// <summary>
	/// Lifecycle of one purchase or restore. NONE means idle, and DoPurchase refuses to start
	/// unless curState is NONE.
	/// </summary>
	private enum State {
		NONE,
		SEND,
		CHECKRECEIPT,
		ERROR,
		DONE,
	}

	public class IAPDefine {
		public const string ID_PREMIUM_PACKAGE_IOS = "com.neowizgames.game.go.cookpuzzle.premiumpackage.ios";
		public const string ID_PREMIUM_PACKAGE_AOS = "com.neowizgames.game.go.cookpuzzle.premiumpackage.aos";
	}
	
	public enum IAPGoodsType {
		PREMIUM_PACKAGE = 1,
	}

	/// <summary>
	/// curState is the state whose entry action has already run. nextState is the state requested
	/// by callbacks. They differ only until the next Update.
	/// </summary>
	private State curState;
	private State nextState;

	private TapBlocker tapBlocker;

	private bool isRestore;
	private string receiptID;
	private string payID;
	private string receivedIapID;

	private string payLoad;
	private string purchaseToken;

	/// <summary>
	/// Number of restored transactions still expected. It is set from the restore response and
	/// decremented once per granted transaction.
	/// </summary>
	private int needRestoreCount;
	
	private string errorString;

	/// <summary>
	/// Set after a price response is applied, so RequestPriceInfo asks the store at most once per
	/// run.
	/// </summary>
	private bool isUpdatedPriceInfo;
	private Dictionary<IAPGoodsType, string> priceList;

	private UniFramework.BaseSceneController baseScene;
	private System.Action endPurchase;

	/// <summary>
	/// The premium entry starts as an empty string, so GetPrice returns empty rather than null
	/// until prices arrive.
	/// </summary>
	private void Awake() {
		priceList = new Dictionary<IAPGoodsType, string>();
		priceList.Add(IAPGoodsType.PREMIUM_PACKAGE, string.Empty);
		isUpdatedPriceInfo = false;

		ResetAllData();
	}

	/// <summary>
	/// Entry actions run once per change, because curState catches up to nextState right after the
	/// switch. DONE and ERROR handlers reset both states to NONE, and the assignment then keeps
	/// them NONE.
	/// </summary>
	private void Update() {
		if (curState == nextState) {
			return;
		}
		switch(nextState) {
		    case State.SEND:
			    if(tapBlocker == null) MakeTapBlocker();
			    break;
		    case State.DONE:
			    DoProcessSuccess();
			    break;
		    case State.ERROR:
			    DoProcessFailed();
			    break;
		}
		curState = nextState;

	}

	private void ResetAllData() {
		receiptID = null;
		payID = null;
		receivedIapID = null;
		payLoad = null;
		purchaseToken = null;
		needRestoreCount = 0;
		isRestore = false;
		errorString = null;
	}

	/// <summary>
	/// Subscribes OnRetryPurchase to the plugin's retry event, so re-delivered purchases go through
	/// the same receipt check as new ones.
	/// </summary>
	public void SetRetryCallbacks() {
		Debug.Log(">>★★★★★★ Set Retry Purchase Callback ★★★★★★");
		SelleDor.Unity.PPPlugController.Instance.OnRetryPurchase += OnRetryPurchase;
	}

	/// <summary>
	/// Returns false when there is no network, when running in the editor, or when there is no
	/// plugin login. Returns true only if all three checks pass.
	/// </summary>
	public bool CanPurchase() {
		// Network
		if (Application.internetReachability == NetworkReachability.NotReachable) return false;

		// Editor
		if (Common.IsRunningOnEditor()) return false;

		// BribeVel login
		if (PPLoginMemberInfo.GetPPIsLogin() == false) return false;

		return true;
	}

	/// <summary>
	/// Maps a goods type to the store product ID for the current OS. It returns null for any OS
	/// other than AOS or IOS, and for unknown goods.
	/// </summary>
	private string GetIapID(IAPGoodsType goodsType) {
		string id = null;
		OSType os = Common.GetOSType();
		
		switch (goodsType) {
			case IAPGoodsType.PREMIUM_PACKAGE:
				if (os == OSType.AOS) {
					id = IAPDefine.ID_PREMIUM_PACKAGE_AOS;
				}
				else if (os == OSType.IOS) {
					id = IAPDefine.ID_PREMIUM_PACKAGE_IOS;
				}
				break;
		}
		return id;
	}

	/// <summary>
	/// Loads and instantiates the blocker prefab from Resources only once, and pauses background
	/// music while the store is in front.
	/// </summary>
	private void MakeTapBlocker() {
		if (tapBlocker == null) {
			tapBlocker = (Instantiate(Resources.Load("prefabs/tapBlocker/TapBlocker")) as GameObject).GetComponent<TapBlocker>();
		}
		SoundManager.Instance.PauseBGM();
	}

	/// <summary>
	/// Undoes MakeTapBlocker: it kills the blocker and resumes the current background music.
	/// </summary>
	private void KillTapBlocker() {
		if (tapBlocker != null) {
			tapBlocker.SetKill();
		}
		SoundManager.Instance.PlayCurrentBGM();
	}

	/// <summary>
	/// Grants only when the store reported the premium package ID. The blocker is removed and the
	/// state is reset in every case.
	/// </summary>
	private void DoProcessSuccess() {
		// Premium Package
		if ( string.Equals(receivedIapID, GetIapID(IAPGoodsType.PREMIUM_PACKAGE) ) ) {
			UserDataManager.Instance.BuyPremiumPackage();
			UserDataManager.Instance.SaveUserData();
			
			LogManager.Instance.SendAFLogBuyPremiumPackageSucceed(isRestore);
			LogManager.Instance.SendGALogBuyPremiumPackageSucceed(isRestore);
			
			Debug.Log(">>★★★★★★ Send Finish Purchase ★★★★★★ " + receiptID + " " + payID);
			// Completes the transaction with the plugin only after the grant is saved locally.
			SelleDor.Unity.PPPlugController.Instance.FinishPurchase(receiptID, payID, null);

			// Example: with restore_count 2, the first grant leaves 1 and returns without a popup
			// or reset. The second leaves 0 and shows a single Restore_Succeed popup.
			if (isRestore) {
				needRestoreCount--;
				if (needRestoreCount > 0) return;
			}
			
			if (baseScene != null) {
				string key = isRestore ? "Restore_Succeed" : "Purchase_Succeed";
				string message = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ShopSceneText, key);
				Dictionary<string,object> param = new Dictionary<string,object>();
				param.Add("message", message);
				param.Add("buttonText", new string[]{ SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "OK") });
				param.Add("buttonAction", new System.Action[]{ endPurchase });
				// The popup's OK button runs the callback passed to DoPurchase or DoRestore.
				baseScene.Popup("CommonPopup", param, null, null);
			} else {
				// 종료시 되었을 때 팝업 뜨지 않기
				Common.showIAPSuccessPopup = true;
			}
		}

		KillTapBlocker();
		curState = State.NONE;
		nextState = State.NONE;

		ResetAllData();
	}

	/// <summary>
	/// Shows the plugin's or server's error text as the popup message under a localized failure
	/// title. The failure is logged to analytics even when no scene is set.
	/// </summary>
	private void DoProcessFailed() {
		KillTapBlocker();

		if (baseScene != null) {
			string key = isRestore ? "Restore_Failed" : "Purchase_Failed";
			string title = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ShopSceneText, key);
			Dictionary<string,object> param = new Dictionary<string,object>();
			param.Add("title", title);
			param.Add("message", errorString);
			param.Add("buttonText", new string[]{ SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "OK") });
			param.Add("buttonAction", new System.Action[]{ endPurchase });
			baseScene.Popup("CommonPopup", param, null, null);
		}
		LogManager.Instance.SendGALogBuyPremiumPackageFailed(errorString);
		curState = State.NONE;
		nextState = State.NONE;


		ResetAllData ();
	}

	/// <summary>
	/// Asks for localized prices only on iOS, when purchasing is possible and prices have not yet
	/// been fetched.
	/// </summary>
	public void RequestPriceInfo() {
		if (!CanPurchase()) return;
		if (isUpdatedPriceInfo) return;
		if (Common.GetOSType() == OSType.AOS) return; // androidOS는 국가별 가격 호출을 비권장

		Debug.Log("[IAP]>>★★★★★★ Send Price Info ★★★★★★");
		SelleDor.Unity.PPPlugController.Instance.GetPriceLocalization(
			new string[]{
				GetIapID(IAPGoodsType.PREMIUM_PACKAGE),
			},
			new SelleDor.Unity.PPEventHandler(OnSuccessPriceInfo, OnFailedPriceInfo)
		);
	}

	private void OnSuccessPriceInfo(string msg) {
		Debug.Log("[IAP]>>★★★★★★ OnSuccessPriceInfo ★★★★★★");
		// The response holds value.store_nation and value.price, a map from product ID to a
		// display price string.
		JSONObject json = new JSONObject(msg, -2, false, false);

		JSONObject value = json.GetField("value");
		string storeNation = value.GetField("store_nation").str.ToUpper();
		Dictionary<string,string> priceInfo = value.GetField("price").ToDictionary();

		// Keeps only the entry whose key matches the premium package ID for this OS, and ignores
		// other products.
		foreach (KeyValuePair<string,string> pair in priceInfo) {
			if (pair.Key.Equals( GetIapID (IAPGoodsType.PREMIUM_PACKAGE) ) ) {
				priceList[ IAPGoodsType.PREMIUM_PACKAGE ] = pair.Value;
				Debug.Log("[IAP]>>★★★ update Premium Package Price Info " + storeNation  + " " + pair.Value);
			}
		}

		isUpdatedPriceInfo = true;
		
		// The store nation also sets the region code used by MoreGameManager.
		MoreGameManager.Instance.SetStoreRegionCode(storeNation.ToUpper());
	}

	private void OnFailedPriceInfo(string msg) {
		PPlusPriceInfo_FailedResultJSON result = JsonUtility.FromJson<PPlusPriceInfo_FailedResultJSON>(msg);
		Debug.Log("[IAP]>>★★★★★★ OnFailedPriceInfo ★★★★★★ " + result.value.result_msg);
	}

	/// <summary>
	/// Returns the stored display string. On Android it stays empty, because prices are never
	/// requested there.
	/// </summary>
	public string GetPrice(IAPGoodsType type) {
		if (priceList.ContainsKey(type)) {
			return priceList [type];
		}
		return null;
	}

	/// <summary>
	/// Stores the scene and callback for the result popup and clears fields left from a previous
	/// transaction before calling the plugin.
	/// </summary>
	public void DoPurchase(IAPGoodsType goodsType, UniFramework.BaseSceneController scene, System.Action callback) {
		if (curState != State.NONE) return;
		
		baseScene = scene;
		endPurchase = callback;

		ResetAllData();
		
		Debug.Log("[IAP]>>★★★★★★ Send Purchase ★★★★★★");
		SelleDor.Unity.PPPlugController.Instance.Purchase(
			GetIapID(goodsType),
			new SelleDor.Unity.PPEventHandler(OnSuccessPurchase, OnFailedPurchase)
		);

		nextState = State.SEND;
	}

	/// <summary>
	/// Shared success handler for new, retried and restored purchases. The transaction and pay IDs
	/// are kept for FinishPurchase, and the payload and token are sent to the game server.
	/// </summary>
	private void OnSuccessPurchase(string msg) {
		Debug.Log ("[IAP]>>★★★★★★ OnSuccessPurchase ★★★★★★");
		PPlusPurchase_SuccessResultJSON result = JsonUtility.FromJson<PPlusPurchase_SuccessResultJSON>(msg);

		receiptID = result.value.transaction_id;
		payID = result.value.pay_id;
		receivedIapID = result.value.store_product_id;
		payLoad = result.value.developer_payload;
		purchaseToken = result.value.purchase_token;

		CheckReceiptFromGameServer();
	}

	/// <summary>
	/// Forcing curState to SEND lets OnFailedPurchase treat a retried purchase like one started
	/// here.
	/// </summary>
	private void OnRetryPurchase(string msg) {
		Debug.Log ("[IAP]>>★★★★★★ OnRetryPurchase ★★★★★★");
		curState = State.SEND;
		OnSuccessPurchase(msg);
	}

	private void OnFailedPurchase(string msg) {
		// The answer may come before Update has moved curState to SEND
		if (nextState != State.SEND || curState == State.CHECKRECEIPT) return;

		PPlusPurchase_FailedResultJSON result = JsonUtility.FromJson<PPlusPurchase_FailedResultJSON>(msg);
		errorString = result.value.result_msg;
		Debug.Log ("[IAP]>>★★★★★★ OnFailedPurchase ★★★★★★ " + errorString);

		nextState = State.ERROR;
	}

	/// <summary>
	/// Unlike DoPurchase, this does not check curState before starting.
	/// </summary>
	public void DoRestore(UniFramework.BaseSceneController scene, System.Action callback) {
		baseScene = scene;
		endPurchase = callback;
		
		ResetAllData();
		
		isRestore = true;
		Debug.Log ("[IAP]>>★★★★★★ Send Restore ★★★★★★");
		SelleDor.Unity.PPPlugController.Instance.RestoreCompletedPurchases(
			new SelleDor.Unity.PPEventHandler(OnSuccessRestore, OnFailedRestore)
		);

		nextState = State.SEND;
	}

	/// <summary>
	/// First step of a restore: it records how many transactions to expect, then asks the plugin to
	/// replay them through the purchase handlers.
	/// </summary>
	private void OnSuccessRestore(string msg) {
		Debug.Log ("[IAP]>>★★★★★★ OnCheckReceiptSucceed ★★★★★★ ");
		PPlusPurchaseRestoreCompleted_SuccessResultJSON result = JsonUtility.FromJson<PPlusPurchaseRestoreCompleted_SuccessResultJSON>(msg);
		needRestoreCount = result.value.restore_count;
		Debug.Log("[IAP]>>★★★★★★ send restore all transanction ★★★★★★ ");
		SelleDor.Unity.PPPlugController.Instance.RestoreAllTransaction(
			new SelleDor.Unity.PPEventHandler(OnSuccessPurchase, OnFailedPurchase)
		);
	}
	
	private void OnFailedRestore(string msg) {
		Debug.Log ("[IAP]>>★★★★★★ OnFailedRestoreComplete ★★★★★★ " + msg);
		PPlusPurchase_FailedResultJSON result = JsonUtility.FromJson<PPlusPurchase_FailedResultJSON>(msg);
		// The prefix separates restore-query errors from purchase and receipt errors in the popup
		// and in analytics.
		errorString = "[RestoreCom]" + result.value.result_msg;
		nextState = State.ERROR;
	}


	/// <summary>
	/// Sets curState directly, without an Update entry action, so that late purchase failures are
	/// dropped while the server check runs.
	/// </summary>
	private void CheckReceiptFromGameServer() {
		Debug.Log ("[IAP]>>★★★★★★ Check Receipt Purchase ★★★★★★");
		CheckIAPReceipt(payLoad, purchaseToken, OnCheckReceiptSucceed, OnCheckReceiptFailed);
		curState = State.CHECKRECEIPT;
	}

	/// <summary>
	/// Runs the upload as a coroutine on this component, sending the payload and token with the
	/// plugin access token.
	/// </summary>
	private void CheckIAPReceipt(string payLoad, string purchaseToken, System.Action<WWW> succeedCallback, System.Action<WWW> failedCallback) {
		JsonExporter exporter = new JsonExporter(GetIAPReciptURL(), PPLoginMemberInfo.GetPPAccessToken(), payLoad, purchaseToken, succeedCallback, failedCallback);
		StartCoroutine(exporter.ExportIAPRecipt());
	}
	/// <summary>
	/// Only requests DONE here. The actual grant happens in DoProcessSuccess on the next Update.
	/// </summary>
	private void OnCheckReceiptSucceed(WWW www) {
		Debug.Log ("[IAP]>>★★★★★★ OnCheckReceiptSucceed ★★★★★★ ");
		Debug.Log (JsonUtility.ToJson (SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfoJson ()));
		nextState = State.DONE;
	}

	private void OnCheckReceiptFailed(WWW www) {
		Debug.Log ("[IAP]>>★★★★★★ OnCheckReceiptFailed ★★★★★★ " + "\nTo: > " + www.url + "\nError: > " + www.error);
		errorString = "[CheckReceipt]" + www.error;
		nextState = State.ERROR;
	}

	/// <summary>
	/// Dots in the app version become hyphens before it is inserted into the {0} placeholder of the
	/// receipt URL.
	/// </summary>
	private string GetIAPReciptURL() {
		string url = "https://receipt-check.example/v{0}-receipt";
		string version = Common.GetAppVersion().Replace('.', '-');
		return string.Format(url, version);
	}
}
