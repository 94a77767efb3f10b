/*
 * Compares the running app version with the server's and either lets the caller continue or
 * prompts an update. CheckVersion stores the continuation, sets checking, and posts the version
 * and OS type through a JsonExporter coroutine; SucceedVersionCheck or FailedVersionCheck then
 * decides. The equal, server-not-newer, skipped and failed cases run the continuation and clear
 * checking at once. A newer server version instead opens a CommonPopup on the stored scene, and
 * its buttons clear checking later.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UniFramework.Generic;

/// <summary>
/// アプリのバージョンチェックを管理するクラス。
/// </summary>
public class VersionCheckManager : UniFramework.Generic.SingletonMonoBehaviour<VersionCheckManager>
{
	private Action callback;
	private string newVersion;
	private UniFramework.BaseSceneController baseScene;
	/// <summary>
	/// Stays true while a request or popup is outstanding. CheckVersion returns early while it is
	/// set, so overlapping calls are dropped without running their action.
	/// </summary>
	[HideInInspector]
	public bool checking;

	public VersionCheckManager()
	{
	}

	/// <summary>
	/// バージョンチェック
	/// </summary>
	/// <param name="baseSceneController">バージョンチェック実施するシーン</param>
	/// <param name="action">チェック後の処理</param>
	public void CheckVersion(UniFramework.BaseSceneController baseSceneController, Action action)
	{
		
		if (checking) {
			return;
		}
		
		callback = action;

		// In the editor, the action runs immediately, no request is sent, and checking is never
		// set.
		if (Common.IsRunningOnEditor()) {
			if (callback != null) {
				callback.Invoke();
			}
			return;
		}

		checking = true;
		baseScene = baseSceneController;
		string osType = Common.GetOSType() == OSType.IOS ? "ios" : "android";
		JsonExporter jsonExporter = new JsonExporter(GetVersionCheckURL(), Common.GetAppVersion(), osType, SucceedVersionCheck, FailedVersionCheck);
		this.StartCoroutine(jsonExporter.ExportVersionCheck());
	}

	private string GetVersionCheckURL()
	{
		string serverUrl = "https://game-server.example/version";
		return serverUrl;
	}

	private void SucceedVersionCheck(WWW www)
	{
		string responseText = www.text;
		VersionCheckJson responseJson = JsonUtility.FromJson<VersionCheckJson>(responseText);
		// An exact string match continues at once; otherwise the versions are compared
		// numerically.
		if (responseJson.GetServerVersion().Equals(responseJson.GetClientVersion())) {
			Debug.Log("Succeed version check : " + responseText);
			if (callback != null) {
				callback.Invoke();
			}
			checking = false;
		} else {
			// Each dot-separated part becomes a base-1000 digit: "1.2.10" gives (1*1000+2)*1000+10
			// = 1002010, which ranks above "1.2.9" (1002009). The loop length comes from the
			// server parts, so the client version needs at least as many parts, each must parse as
			// int, and parts below 1000 keep the order.
			var serverVersionEl = responseJson.GetServerVersion().Split('.');
			var clientVersionEl = responseJson.GetClientVersion().Split('.');
			int length = serverVersionEl.Length;
			int serverVersion = 0, clientVersion = 0;
			for (var i=0;i<length;i++) {
				serverVersion *= 1000;
				serverVersion += int.Parse(serverVersionEl[i]);
				clientVersion *= 1000;
				clientVersion += int.Parse(clientVersionEl[i]);
			}
			Debug.Log (string.Format("##### version check #### {0} {1}",serverVersion, clientVersion));
			if (serverVersion <= clientVersion) {
				Debug.Log("Succeed version check : " + responseText);
				if (callback != null) {
					callback.Invoke();
				}
				checking = false;
			} else if (!responseJson.GetServerVersion().Equals(SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().skipAppVersion)) {
				if (responseJson.IsUpgradeRequired()) {
					Debug.Log("Succeed version check but update required : " + responseText);
					ShowNeedToUpdatePopup();
				} else {
					Debug.Log("Succeed version check and new version exists but not need to update : " + responseText);
					// newVersion is set only on this optional path; CancelUpdate reads it to
					// record the skip.
					newVersion = responseJson.GetServerVersion();
					ShowNewVersionExistsPopup();
				}
			} else {
				Debug.Log("Succeed version check and skip version " + SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().skipAppVersion);
				if (callback != null) {
					callback.Invoke();
				}
				checking = false;
			}
		}
	}

	private void FailedVersionCheck(WWW www)
	{
		Debug.Log("Failed version check : " + www.error);
		// A failed request does not block: the action runs as if the check had passed.
		if (callback != null) {
			callback.Invoke();
		}
		checking = false;
	}

	private void ShowNewVersionExistsPopup()
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("message",      SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.VersionCheckText, "Exist_New_Version"));
		// Button texts and actions are paired by index: "Play" with CancelUpdate, "Update" with
		// GoToShop.
		parameters.Add("buttonText",   new string[] { SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "Play"), SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "Update") } );
		parameters.Add("buttonAction", new Action[]  { CancelUpdate, GoToShop });
		baseScene.Popup("CommonPopup", parameters, null, null);
	}

	private void ShowNeedToUpdatePopup()
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("message", SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.VersionCheckText, "Need_To_Update"));
		parameters.Add("buttonText",   new string[] { SingletonMonoBehaviour<TextManager>.Instance.GetText(LocalizedTextType.ButtonText, "Update") } );
		// This popup's only button is GoToShop, so the continuation is never run from it.
		parameters.Add("buttonAction", new Action[]  { GoToShop});
		baseScene.Popup("CommonPopup", parameters, null, null);
	}


	/// <summary>
	/// Opens the store page and clears checking but does not invoke the continuation.
	/// </summary>
	private void GoToShop()
	{
		string storeURL = "market://details?id=com.example.cookpuzzle";
		if (storeURL != null) {
			Application.OpenURL(storeURL);
		}
		checking = false;
	}

	/// <summary>
	/// Saves the offered version as skipAppVersion, so later checks against the same server version
	/// continue without a popup. A null newVersion leaves the skip value unchanged.
	/// </summary>
	private void CancelUpdate()
	{
		if (newVersion != null) {
			SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().skipAppVersion = newVersion;
			SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();
		}
		if (callback != null) {
			callback.Invoke();
		}
		checking = false;
	}
}

/// <summary>
/// バージョンチェックAPIのレスポンス用クラス。
/// </summary>
public class VersionCheckJson
{
	/// <summary>
	/// The private fields carry the JSON key names, and SerializeField lets JsonUtility fill them
	/// from the response text.
	/// </summary>
	[SerializeField]
	private string server_version;
	[SerializeField]
	private string client_version;
	[SerializeField]
	private bool upgrade_required;
	public VersionCheckJson()
	{
	}

	public string GetServerVersion()
	{
		return this.server_version;
	}

	public string GetClientVersion()
	{
		return this.client_version;
	}

	public bool IsUpgradeRequired()
	{
		return this.upgrade_required;
	}
}
