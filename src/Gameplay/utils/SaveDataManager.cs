/*
 * Synchronizes the player's progress with the game server. LoadSaveDataFromServer keeps a
 * completion callback and runs a JsonImporter coroutine. On success, the server UserInfo is merged
 * into UserDataManager, exported straight back, and the callback runs; on failure, only the
 * callback runs. Exports use a URL built from the app version plus the member access token, and
 * their results are only logged.
 */
using UnityEngine;
using System;
using UniFramework.Generic;

/// <summary>
/// ユーザーの進行データを保存・読込を管理するクラス。
/// </summary>
public class SaveDataManager : UniFramework.Generic.SingletonMonoBehaviour<SaveDataManager>
{
	public SaveDataManager()
	{
	}

	/// <summary>
	/// Only one pending callback is held: a second load started before the first finishes replaces
	/// it, so both completions call the newer one.
	/// </summary>
	private Action endLoadingCallback;

	public void LoadSaveDataFromServer(Action callback)
	{
		this.endLoadingCallback = callback;
		JsonImporter jsonImporter = new JsonImporter(GetGameServerURL(), PPLoginMemberInfo.GetPPAccessToken(), SucceedLoadDataFromServer, FailedLoadDataFromServer);
		StartCoroutine(jsonImporter.ImportUserInfo());
	}

	private void SucceedLoadDataFromServer(WWW www, UserInfo tempInfo)
	{
		SingletonMonoBehaviour<UserDataManager>.Instance.UpdateUserDataWithServerUserData(tempInfo);
		string userInfoJson = SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfoJson();
		Debug.Log("Succeed to load data : " + userInfoJson);
		// The export starts its own coroutine, so the callback below runs without waiting for the
		// save to finish.
		SendSaveDataToServer();
		if (endLoadingCallback != null) {
			this.endLoadingCallback();
		}
	}

	private void FailedLoadDataFromServer(WWW www)
	{
		Debug.Log("failed to load data : " + www.url + " : " + www.error);
		// The callback runs on failure too, so the caller's flow continues whichever way the
		// request ends.
		if (endLoadingCallback != null) {
			this.endLoadingCallback();
		}
	}

	public void SendSaveDataToServer()
	{
		JsonExporter jsonExporter = new JsonExporter(GetGameServerURL(), PPLoginMemberInfo.GetPPAccessToken(), SucceedSendDataToServer, FailedSendDataToServer);
		StartCoroutine(jsonExporter.ExportUserInfo());
	}

	public void SendOptionDataToServer()
	{
		JsonExporter jsonExporter = new JsonExporter(GetGameServerURL(), PPLoginMemberInfo.GetPPAccessToken(), SucceedSendDataToServer, FailedSendDataToServer);
		StartCoroutine(jsonExporter.ExportUserOptionInfo());
	}

	private void SucceedSendDataToServer(WWW www)
	{
		Debug.Log("Succeed to save data : " + www.text);
	}

	private void FailedSendDataToServer(WWW www)
	{
		Debug.Log("Failed to save data : " + www.error);
	}

	private string GetGameServerURL()
	{
		string serverUrl = "https://game-server.example/v{0}-gamedata";
		// Version "1.2.3" becomes "1-2-3" and fills the {0} slot of the URL template.
		string currentVersion = Common.GetAppVersion().Replace('.', '-');
		return string.Format(serverUrl, currentVersion);
	}
}
