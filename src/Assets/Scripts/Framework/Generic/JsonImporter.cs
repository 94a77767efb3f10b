/*
 * Fetches data from the server with a GET request carrying the URI-escaped token in the query
 * string and, when the response has no error, parses its JSON with JsonUtility into UserInfo or
 * AdConditionCheckInfo for the success callback. The chosen constructor sets only one success
 * callback, so the other import method finds its callback null and skips the success path; errors
 * go to failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniFramework.Generic;

/*
   JSON形式でのデータ受取クラス
*/
public class JsonImporter
{
	private string url = string.Empty;
	private string token = string.Empty;
	private Action<WWW, UserInfo> successLoadUserData;
	private Action<WWW, AdConditionCheckInfo> successAdCheck;
	private Action<WWW> failure;

	/*
	 * 通信データ格納
	 * @param _url サーバーURL
	 * @param _token ユーザーごとの識別用トークン
	 * @param _success 処理成功時(返信成功時)呼ばれるコールバック
	 * @param failure 処理失敗時(https返信エラー時)呼ばれるコールバック
	 */ 
	public JsonImporter(string _url, string _token, Action<WWW, UserInfo> _success = null, Action<WWW> _failure = null)
	{
		url = _url;
		token = _token;
		successLoadUserData = _success;
		failure = _failure;
	}

	public JsonImporter(string _url, string _token, Action<WWW, AdConditionCheckInfo> _success = null, Action<WWW> _failure = null)
	{
		url = _url;
		token = _token;
		successAdCheck = _success;
		failure = _failure;
	}
	
	/*
	 * プレイヤーユーザー情報をインポート
	 */
	public IEnumerator ImportUserInfo()
	{
		WWW lWWW = new WWW(url + "?x-bribevel-token=" + Uri.EscapeUriString(token));
		yield return lWWW;
		if (lWWW.error == null)
		{
			if (null != successLoadUserData)
			{
				// Parsing happens only when a callback is set; JsonUtility fills the fields whose
				// names match response keys and leaves the others at their defaults.
				successLoadUserData(lWWW, JsonUtility.FromJson<UserInfo>(lWWW.text));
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

	public IEnumerator ImportAdCondition()
	{
		WWW lWWW = new WWW(url + "?x-bribevel-token=" + Uri.EscapeUriString(token));
		yield return lWWW;
		if (lWWW.error == null)
		{
			if (null != successAdCheck)
			{
				successAdCheck(lWWW, JsonUtility.FromJson<AdConditionCheckInfo>(lWWW.text));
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
