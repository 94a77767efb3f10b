/*
 * Holds shared game constants: scene names, item IDs, server URL templates, tutorial keys and
 * package contents. It also builds the dictionaries that describe popups. Every popup builder
 * fills a fresh Dictionary with some of the keys "title", "message", "buttonText" and
 * "buttonAction". The last two hold arrays matched by index, so buttonText[i] labels the button
 * that runs buttonAction[i]. Most builders fetch localized text from the TextManager singleton, so
 * that singleton must exist before they are called.
 */
using System.Collections.Generic;
using UnityEngine;
using UniFramework.Generic;

/*
   共通処理クラス
*/
public class Common
{
	// ゲーム共通
	public const string CURRENT_APP_VERSION = "1.4.0"; // テストでアプリ内での最新バージョンを変えるとき用
	/// <summary>
	/// Returns the compile-time constant, so changing CURRENT_APP_VERSION changes what every caller
	/// sees.
	/// </summary>
	public static string GetAppVersion() { return CURRENT_APP_VERSION; }
	
	// マーケット
	public const string IOS_APP_ID = "YOUR_IOS_APP_ID"; // two.minutes to go! アプリID
	public const string ANDROID_APP_ID = "YOUR_ANDROID_APP_ID"; // two.minutes to go! アプリID

	// AppsFlyer
	public const string APPS_FLYER_KEY = "YOUR_APPSFLYER_DEV_KEY";

	// FPS設定
	public const int TARGET_FPS = 30;

	// サーバーURL
	public const string SERVER_URL_GAMEDATA_RELEASE = "https://live-api.example/v{0}-gamedata"; // リリース用サーバーURL
	/// <summary>
	/// The versioned URL templates contain a {0} slot that callers must fill with string.Format
	/// before use; the version-check URLs have no slot.
	/// </summary>
	public const string SERVER_URL_GAMEDATA_DEVELOP = "https://dev-api.example/v{0}-gamedata"; // 開発用サーバーURL

	public const string SERVER_URL_IAP_RECEIPT_RELEASE = "https://live-api.example/v{0}-receipt"; // リリース用サーバーURL
	public const string SERVER_URL_IAP_RECEIPT_DEVELOP = "https://dev-api.example/v{0}-receipt"; // 開発用サーバーURL

	public const string SERVER_URL_AD_RELEASE = "https://live-api.example/v{0}-ad"; // リリース用サーバーURL
	public const string SERVER_URL_AD_DEVELOP = "https://dev-api.example/v{0}-ad"; // 開発用サーバーURL

	public const string SERVER_URL_VERSION_CHECK_RELEASE = "https://live-api.example/version"; // リリース用サーバーURL
	public const string SERVER_URL_VERSION_CHECK_DEVELOP = "https://dev-api.example/version"; // 開発用サーバーURL
	
	// シーン名
	public const string SCENE_NAME_TITLE = "Title";
	/// <summary>
	/// IsFadeEnableScene matches these names by exact string equality, so they must be spelled
	/// exactly as callers pass them.
	/// </summary>
	public const string SCENE_NAME_STAGE_SELECT = "StageSelect";
	public const string SCENE_NAME_GAME_PLAY = "GamePlay";
	public const string SCENE_NAME_SHOP = "Shop";
	public const string SCENE_NAME_COLLECTION = "Collection";
	public const string SCENE_NAME_REWARD = "Reward";
	public const string SCENE_NAME_GAME_CLEAR = "GameClear";
	public const string SCENE_NAME_GAME_FAILED = "GameFailed";
	public const string SCENE_NAME_MORE_GAME = "MoreGame";
	public const string SCENE_NAME_PAUSE = "Pause";
	public const string SCENE_NAME_OPTION = "Option";
	
	public const string SCENE_NAME_COMMON_POPUP = "CommonPopup";
	public const string SCENE_NAME_PURCHASE_POPUP = "PurchasePopup";
	public const string SCENE_NAME_ITEM_GET_POPUP = "ItemGetPopup";
	public const string SCENE_NAME_COLLECTION_EXCHANGE_POPUP = "CollectionExchangePopup";
	public const string SCENE_NAME_HUNTER_APPEAR_POPUP = "HunterAppearPopup";
	public const string SCENE_NAME_AD_POPUP = "AdPopup";
	
	// ハンターモード関連
	public const int MIN_RECIPE_LEVEL_FOR_HUNTER_MODE = 2; // ハンターモード出現最低収集レベル
	public const int MIN_STAR_COUNT_FOR_HUNTER_MODE = 30; // ハンターモード出現最低スター数

	// チュートリアル最終ステージ
	public const int TUTORIAL_LAST_STAGE_NO = 5;

	// Tutorial用のID
	public const string HOW_TO_PLAY_IDENTIFIER_COLLECTION_EGG = "collectionEgg";
	public const string HOW_TO_PLAY_IDENTIFIER_COLLECTION_CHEF = "collectionChef";
	public const string HOW_TO_PLAY_IDENTIFIER_GAME_MODE = "gameMode";

	public const string HOW_TO_PLAY_IDENTIFIER_ITEM_TAP = "itemselect_longtap";

	// デイリーミッション関連
	public const string HOW_TO_PLAY_IDENTIFIER_DAILY_MISSION_UI = "dailyMissionUI";
	public const string HOW_TO_PLAY_IDENTIFIER_DAILY_MISSION_RULE = "dailyMissionRule";

	public const int MIN_DAILY_MISSION_STAGE_NO = 1000; // デイリーミッションのステージ番号から

	// ハンターモード出現用Tutorial
	public const string HOW_TO_PLAY_IDENTIFIER_HUNTER = "hunter";

	// アプリ内課金プレミアムコインパッケージアイテムデータ
	public static int premiumPackageCoinAmount = 100;
	// 下記の配列の順番と内容を変える場合、アイテム配布処理でエラーが発生するかと思います
	public static int[] premiumPackageItemIds = new int[]
	{
		ITEM_PACKAGE_BOMB_ID,
		ITEM_PACKAGE_LOCK_ID,
		ITEM_PACKAGE_STOPWATCH_ID
	};
	/// <summary>
	/// Read in step with premiumPackageItemIds: the package item at index i is granted
	/// premiumPackageItemAmount[i], so both arrays must keep the same length and order.
	/// </summary>
	public static int[] premiumPackageItemAmount = new int[]
	{
		1,
		1,
		1
	};

	// IAP
	public static bool showIAPSuccessPopup = false;

	// スプライトアニメーション
	private static string[] fadeDisableScene = new string[]
	{
		SCENE_NAME_GAME_CLEAR
	};

	// アイテムID
	public const int ITEM_BOMB_ID = 1;
	/// <summary>
	/// IDs fall into three bands: 1–4 for regular items, 100–102 for temporary items and 1000–1002
	/// for package items. The package IDs are the ones listed in premiumPackageItemIds.
	/// </summary>
	public const int ITEM_LOCK_ID = 2;
	public const int ITEM_STOPWATCH_ID = 3;
	public const int ITEM_MITTEN_ID = 4;
	public const int ITEM_TEMPORARY_BOMB_ID = 100;
	public const int ITEM_TEMPORARY_LOCK_ID = 101;
	public const int ITEM_TEMPORARY_STOPWATCH_ID = 102;
	public const int ITEM_PACKAGE_BOMB_ID = 1000;
	public const int ITEM_PACKAGE_LOCK_ID = 1001;
	public const int ITEM_PACKAGE_STOPWATCH_ID = 1002;

	// テキストキー
	public const string TEXT_KEY_AD_IN_REWARD = "10000";

	// デバッグ用フラグ
	public static bool isHunterDebug = false;
	public static bool isDailyMissionDebug = false;
	public static int rarityForRewardDebug = 1;

	/*
	 * 指定シーンがフェードを利用可能か調べる
	 * 
	 * @param sceneName シーン名
	 * @return 利用可能かどうか
	 */ 
	public static bool IsFadeEnableScene(string sceneName)
	{
		// Array.IndexOf returns -1 when the name is absent, so any name not in fadeDisableScene
		// allows a fade. "GameClear" is at index 0 and gives false; "Title" gives -1 and so true;
		// null also gives true, since the array holds no null.
		return System.Array.IndexOf(fadeDisableScene, sceneName) < 0;
	}

	private static readonly int IPHONE_X_WIDTH = 1125;
    private static readonly int IPHONE_X_HEIGHT = 2436;

    /*
	 * 動作OSを取得
	 * 
	 * @return OS
	 */ 
    public static OSType GetOSType()
    {
        return OSType.AOS;
    }

    /*
	 * 端末が iPhoneX 画面サイズかどうか調べる
	 * 
	 * @return iPhoneX系かどうか
	 */ 
    public static bool IsiPhoneXScreenSize()
    {
        return false;
    }

	/*
	 * エディター動作かどうか調べる
	 * 
	 * @return エディター実行かどうか
	 */ 
	public static bool IsRunningOnEditor()
	{
		return false;
	}

	/*
	 * アプリ終了ポップアップダイアログ情報を取得
	 * 
	 * @param no "No"を選択した際に呼ばれるコールバック
	 * @param yes "Yes"を選択した際に呼ばれるコールバック
	 * @return ポップアップ情報
	 */ 
	public static Dictionary<string, object> GetQuitApplicationDictionary(System.Action no, System.Action yes)
	{
		// The quit popup sets no "title" key, only message, buttons and actions.
		Dictionary<string, object> dic = new Dictionary<string, object>();
		dic.Add("message", SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.StageSelectSceneText, "Quit_Game"));
		// The labels are ordered No then Yes, matching the { no, yes } action array below, so
		// swapping one array without the other would run the wrong callback.
		dic.Add("buttonText", new string[] { SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "No"), SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "Yes") });
		dic.Add("buttonAction", new System.Action[] { no, yes});
		return dic;
	}

	/*
	 * リタイヤ確認ポップアップダイアログ情報を取得
	 * 
	 * @param no "No"を選択した際に呼ばれるコールバック
	 * @param yes "Yes"を選択した際に呼ばれるコールバック
	 * @param hunterMode ハンターモードかどうか
	 * @param dailyMission デイリーミッションかどうか
	 * @return ポップアップ情報
	 */ 
	public static Dictionary<string, object> GetRetirePopupDictionary(System.Action no, System.Action yes, bool hunterMode, bool dailyMission)
	{
		// The retire and retry builders share one layout and differ only in their title and
		// base-message text keys.
		Dictionary<string, object> dic = new Dictionary<string, object>();
		dic.Add("title", SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.GameSceneText, "Retire_Confirm_Title"));
		string confirmMessage = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.GameSceneText, "Retire_Confirm_Message");
		// The hunter check runs first, so when both flags are true only the hunter text is
		// appended. The extra text is joined directly onto the base message with no separator.
		if (hunterMode == true)
		{
			confirmMessage += SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.GameSceneText, "Hunter_Confirm_Message");
		}
		else if (dailyMission == true)
		{
			confirmMessage += SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.GameSceneText, "Daily_Mission_Confirm_Message");
		}
		dic.Add("message", confirmMessage);
		dic.Add("buttonText", new string[] { SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "No"), SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "Yes") });
		dic.Add("buttonAction", new System.Action[] { no, yes});
		return dic;
	}

	/*
	 * リトライ確認ポップアップダイアログ情報を取得
	 * 
	 * @param no "No"を選択した際に呼ばれるコールバック
	 * @param yes "Yes"を選択した際に呼ばれるコールバック
	 * @param hunterMode ハンターモードかどうか
	 * @param dailyMission デイリーミッションかどうか
	 * @return ポップアップ情報
	 */ 
	public static Dictionary<string, object> GetRetryPopupDictionary(System.Action no, System.Action yes, bool hunterMode, bool dailyMission)
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();
		dic.Add("title", SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.GameSceneText, "Retry_Confirm_Title"));
		string confirmMessage = SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.GameSceneText, "Retry_Confirm_Message");
		if (hunterMode == true)
		{
			confirmMessage += SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.GameSceneText, "Hunter_Confirm_Message");
		}
		else if (dailyMission == true)
		{
			confirmMessage += SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.GameSceneText, "Daily_Mission_Confirm_Message");
		}
		dic.Add("message", confirmMessage);
		dic.Add("buttonText", new string[] { SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "No"), SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "Yes") });
		dic.Add("buttonAction", new System.Action[] { no, yes});
		return dic;
	}
	
	/*
	 * ネットワークエラーダイアログ情報を取得
	 * 
	 * @param ok "Ok"を選択した際に呼ばれるコールバック
	 * @return ポップアップ情報
	 */ 
	public static Dictionary<string, object> GetNetworkErrorPopupDictionary(System.Action ok = null)
	{
		// When ok is null, buttonAction still holds a one-element array whose element is null.
		Dictionary<string, object> dic = new Dictionary<string, object>();
		dic.Add("title", SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ErrorText, "Title_Network_Error"));
		dic.Add("message", SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ErrorText, "Message_Network"));
		dic.Add("buttonText", new string[] { SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "OK") });
		dic.Add("buttonAction", new System.Action[] { ok });
		return dic;
	}
	
	/*
	 * ゲームアイテム数の不足ダイアログ情報を取得
	 * 
	 * @param itemName 不足しているアイテム名
	 * @param buttonTexts ポップアップに設定するテキストの配列
	 * @param callbacks ポップアップで選択したボタンに応じて呼ばれるコールバック
	 * @return ポップアップ情報
	 */ 
	public static Dictionary<string, object> GetLackOfAmountErrorPopupDictionary(string itemName, string[] buttonTexts, System.Action[] callbacks = null)
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();
		dic.Add("title", SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ErrorText, "Title_Common_Error"));
		// string.Format places itemName at the {0} slot of the localized template.
		dic.Add("message", string.Format(SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ErrorText, "Message_Lack_Of_Amount"), itemName));
		// buttonTexts and callbacks are stored exactly as given; callbacks defaults to null, so
		// "buttonAction" can hold null, and callers must keep both arrays aligned by index.
		dic.Add("buttonText", buttonTexts);
		dic.Add("buttonAction", callbacks);
		return dic;
	}

	/*
	 * 広告動画表示失敗確認ダイアログ情報を取得
	 * 
	 * @param ok "Ok"を選択した際に呼ばれるコールバック
	 * @return ポップアップ情報
	 */ 
	public static Dictionary<string, object> GetAdWatchErrorDictionary(System.Action ok = null)
	{
		// Same one-button shape as the network error popup, but with the common error title and
		// the ad-failure message.
		Dictionary<string, object> dic = new Dictionary<string, object>();
		dic.Add("title", SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ErrorText, "Title_Common_Error"));
		dic.Add("message", SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ErrorText, "Message_Ad_Watch_Failed"));
		dic.Add("buttonText", new string[] { SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "OK") });
		dic.Add("buttonAction", new System.Action[] { ok });
		return dic;
	}

	/*
	 * アイテム獲得通知ダイアログ情報を取得
	 * 
	 * @param title ポップアップで表示するタイトル
	 * @param message ポップアップで表示するメッセージ
	 * @return ポップアップ情報
	 */ 
	public static Dictionary<string, object> GetItemGetPopupDictionary(string title, string message)
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();
		// Keys are added only for non-empty text, so the result can be an empty dictionary when
		// both arguments are null or "".
		if (string.IsNullOrEmpty(title) == false)
		{
			dic.Add("title", title);
		}
		if (string.IsNullOrEmpty(message) == false)
		{
			dic.Add("message", message);
		}
		return dic;
	}
}
