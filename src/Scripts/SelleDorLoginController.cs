/// <summary>
/// データベースへのログインを司る
/// </summary>
using UnityEngine;
using SelleDor.Unity;
using UniFramework.Generic;

public class SelleDorLoginController
{
	private System.Action endLoginCallback;

    public SelleDorLoginController()
    {

    }

	// ログインを開始
	public void StartLogin(System.Action callback)
	{
		this.endLoginCallback = callback;
		this.Init();
	}

	// 初期化
	private void Init()
	{
		PropertyBuilder properties = new PropertyBuilder(SelleDorSettings.BribevelAppId,
				SelleDorSettings.BribevelAppKey,
				SelleDorSettings.BribevelAppSecret);
		properties.TargetServer(SelleDorSettings.TargetServer)
			.LogLevel(SelleDorSettings.LogLevel)
			.AndroidGcmSenderId(SelleDorSettings.GcmSenderId)
			.ShareUdid(false)
			.AndroidUseImei(false)
			.UseAnalytics(true);
		
		#if UNITY_ANDROID
		properties.AndroidMarket(SelleDorSettings.AndroidMarket)
			.AndroidScreenOrientation(SelleDorSettings.AndroidScreenOrientation)
			.AndroidCsboardOrientation(SelleDorSettings.AndroidCSBoardOrientation);
		#endif

		#if UNITY_IOS
		properties.IOSPushType(SelleDorSettings.IOSPushType);
		#endif

		string propertyJSON = properties.ToJSON();

		PPPlugController.Instance.Initialize(propertyJSON);

		this.Login();
	}

	// ログイン実行
	private void Login()
	{
		if (Common.IsRunningOnEditor())
		{
			this.EndLogin();
			return;
		}

		// ローカル通知で受け取る場合の設定
		PPPlugController.Instance.SetAdvertisePolicyLocal(true,
				true);

		// ゲスト認証
		Debug.Log("★★★ Send Login.. ★★★");
		
		SingletonMonoBehaviour<IAPManager>.Instance.SetRetryCallbacks();
		PPPlugController.Instance.LoginByGamePlayIdGuest(
			new PPEventHandler((string msg) =>
		{
			Debug.Log("★★★ success login ★★★");

			PPLoginMemberInfo.SetPPIsLogin(true);

			SelleDorLoginResultJSON resultJson = JsonUtility.FromJson<SelleDorLoginResultJSON>(msg);
			PPLoginMemberInfo.SetPPMemberId(resultJson.value.member.member_id);
			PPLoginMemberInfo.SetPPAccessToken(resultJson.value.access_token);
			PPLoginMemberInfo.SetPPRegNation(resultJson.value.member.reg_nation);
			PPLoginMemberInfo.SetIsGuestLogin(resultJson.value.is_guest_login);
			
			PPLoginMemberInfo.SetPPConflictMemberID(resultJson.value.conflict_member_id);
			
			Debug.Log("★★★★★★ guest login ★★★★★★ " + PPLoginMemberInfo.GetPPIsGuestLogin());
			Debug.Log("★★★★★★ member id ★★★★★★ " + PPLoginMemberInfo.GetPPMemberId());
			if (PPLoginMemberInfo.GetPPConflictMemberID() != string.Empty) {
				Debug.Log("★★★★★★ conflict member id ★★★★★★ " + PPLoginMemberInfo.GetPPConflictMemberID());
			}

			SingletonMonoBehaviour<MoreGameManager>.Instance.SetStoreRegionCode(resultJson.value.member.reg_nation);

			// AppsFlyerからのログ送信
			SingletonMonoBehaviour<LogManager>.Instance.SendAFLogLogin();

			// セーブ情報のサーバ取得
			Debug.Log("★★★ load data from server ★★★");
			
			SingletonMonoBehaviour<SaveDataManager>.Instance.LoadSaveDataFromServer(EndLogin);
			
			SingletonMonoBehaviour<IAPManager>.Instance.RequestPriceInfo();
		},
		(string msg) =>
		{
			Debug.Log("★★★ failed login ★★★");

			PPLoginMemberInfo.SetPPIsLogin(false);

			PPUtils.Log("login fail: ", msg);

			this.EndLogin();
		})
		);

		// Gameanalyticsからのログ送信
		SingletonMonoBehaviour<LogManager>.Instance.SendGALogRelogin();
	}

	private void EndLogin()
	{
		if (this.endLoginCallback != null)
			this.endLoginCallback();
	}
}
