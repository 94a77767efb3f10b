/*
 * Sends data to a server through Unity's WWW, calling the success callback when the response has
 * no error and the failure callback otherwise. Each constructor fills the fields that one group of
 * exports reads: the token one for user info, options and ad condition, the payload one for the
 * IAP receipt, and the version one for the version check. The Export methods are coroutines to be
 * run with StartCoroutine, and the POST ones share ExportInternal.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using UnityEngine;
using UniFramework.Generic;

/*
   JSON形式でのデータ送信クラス
*/
public class JsonExporter
{
	private string url = string.Empty;
	private string token = string.Empty;
	private string payLoad = string.Empty;
	private string purchaseToken = string.Empty;
	private string version = string.Empty;
	private string os = string.Empty;
      private Action<WWW> success;
	private Action<WWW> failure;

	/*
	 * 通信データ格納
	 * @param _url サーバーURL
	 * @param _token ユーザーごとの識別用トークン
	 * @param _success 処理成功時(返信成功時)呼ばれるコールバック
	 * @param failure 処理失敗時(https返信エラー時)呼ばれるコールバック
	 */ 
	public JsonExporter(string _url, string _token, Action<WWW> _success = null, Action<WWW> _failure = null)
	{
		url = _url;
		token = _token;
		success = _success;
		failure = _failure;
	}

	/*
	 * 通信データ格納
	 * @param _url サーバーURL
	 * @param _token ユーザーごとの識別用トークン
	 * @param _payLoad iOS受領書情報文字列
	 * @param _purchaseToken Android受領書情報文字列
	 * @param _success 処理成功時(返信成功時)呼ばれるコールバック
	 * @param failure 処理失敗時(https返信エラー時)呼ばれるコールバック
	 */ 
	public JsonExporter(string _url, string _token,string _payLoad,string _purchaseToken, Action<WWW> _success = null, Action<WWW> _failure = null)
	{
		url = _url;
		token = _token;
		payLoad = _payLoad;
		purchaseToken = _purchaseToken;
		success = _success;
		failure = _failure;
	}

	/*
	 * 通信データ格納
	 * @param _url サーバーURL
	 * @param _version チェック対象端末バージョン
	 * @param _os チェック対象OS
	 * @param _success 処理成功時(返信成功時)呼ばれるコールバック
	 * @param failure 処理失敗時(https返信エラー時)呼ばれるコールバック
	 */ 
	public JsonExporter(string _url, string _version, string _os, Action<WWW> _success = null, Action<WWW> _failure = null)
	{
		// The token stays empty here; three string arguments select this overload, while four
		// select the receipt one.
		url = _url;
		version = _version;
		os = _os;
		success = _success;
		failure = _failure;
	}

	/*
	 * HTTPS通信モジュールを通してサーバーにデータを送る
	 * 
	 * @param json serverへ送るJSONデータ
	 * @return HTTPS通信モジュールのWWWデータ
	 */
	private WWW ExportInternal(string json)
	{
		// HTTPS接続。
		Dictionary<string, string> header = new Dictionary<string, string>();
		header.Add("Content-Type", "application/json");
		header.Add("X-BRIBEVEL-TOKEN", token);
		Debug.Log ("json length = " + (json != null ? json.Length : 0));
		// Giving WWW post data makes the request a POST; the request starts on construction, and
		// callers yield on it.
		byte[] lByte = Encoding.UTF8.GetBytes(json);
		WWW lWWW = new WWW (url, lByte, header);		
		return lWWW; 

	}

	/*
	 * ユーザーデータをサーバーにエクスポート
	 */ 
	public IEnumerator ExportUserInfo()
	{
		// saveCount is incremented and saved locally before the upload, so the count rises whether
		// or not the request succeeds.
		SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().saveCount++;
		SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();
		string json = SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfoJson();
		WWW lWWW = ExportInternal(json);
		yield return lWWW;
		// error is null on success; any error goes to failure, and a null callback leaves the
		// result unreported.
		if (lWWW.error == null)
		{
			if (null != success)
			{
				success(lWWW);
			}
		}
		else
		{
			if (null != failure)
			{
				failure(lWWW);
			}
		}
	}

	/*
	 * ユーザーオプションデータをサーバーにエクスポート
	 */ 
	public IEnumerator ExportUserOptionInfo()
	{
		SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().saveCount++;
		SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();
		// Wraps the option JSON in an object, so option JSON {"a":1} becomes
		// {"userOptionInfo":{"a":1}}; the saveCount bumped above belongs to the user info, not the
		// options.
		string json = "{\"userOptionInfo\":" + SingletonMonoBehaviour<UserDataManager>.Instance.GetUserOptionInfoJson() + "}";
		WWW lWWW = ExportInternal(json);
		yield return lWWW;
		if (lWWW.error == null)
		{
			if (null != success)
			{
				success(lWWW);
			}
		}
		else
		{
			if (null != failure)
			{
				failure(lWWW);
			}
		}
	}

	public IEnumerator ExportAdCondition(AdItemType type)
	{
		string typeString = string.Empty;
		// Only Coin and ItemInRewardScene map to a string; any other AdItemType sends an empty
		// type.
		switch (type)
		{
			case AdItemType.Coin:
				typeString = "coin";
				break;
			case AdItemType.ItemInRewardScene:
				typeString = "item";
				break;
		}
		AdConditionUpdateRequestParam param = new AdConditionUpdateRequestParam();
		param.type = typeString;
		string json = JsonUtility.ToJson(param);
		WWW lWWW = ExportInternal(json);
		yield return lWWW;
		if (lWWW.error == null)
		{
			if (null != success)
			{
				success(lWWW);
			}
		}
		else
		{
			if (null != failure)
			{
				failure(lWWW);
			}
		}
	}

	/*
	 * IAPの受領書をサーバーにエクスポート
	 */ 
	public IEnumerator ExportIAPRecipt()
	{
		// Builds an object with premiumPackageBuy true plus the receipt and token strings, both of
		// which stay empty unless the receipt constructor was used.
		JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
		j.AddField("premiumPackageBuy", true);
		j.AddField("premiumPackageReceipt", payLoad);
		j.AddField("premiumPackageToken", purchaseToken);
		string json = j.Print();
		WWW lWWW = ExportInternal(json);
		yield return lWWW;
		if (lWWW.error == null)
		{
			if (null != success)
			{
				success(lWWW);
			}
		}
		else
		{
			if (null != failure)
			{
				failure(lWWW);
			}
		}
	}

	/*
	 * ゲームバージョン情報をサーバーにエクスポート
	 */ 
	public IEnumerator ExportVersionCheck()
	{
		// A GET with version and os in the query and no token header; for example, version 1.2 and
		// os ios give url?version=1.2&os=ios.
		WWW lWWW = new WWW(url + "?version=" + version + "&os=" + os);
		yield return lWWW;
		if (lWWW.error == null)
		{
			if (null != success)
			{
				success(lWWW);
			}
		}
		else
		{
			if (null != failure)
			{
				failure(lWWW);
			}
		}
	}
}
