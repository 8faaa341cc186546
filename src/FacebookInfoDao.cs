/*
 * Fetches the player's Facebook registration status and new name fields from the server once,
 * caching them in static fields that the property getters return. Callers must run the Using
 * coroutine to completion before reading, and Reset allows another fetch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class FacebookInfoDao {
	/// <summary>
	/// Set only after a non-empty response is parsed, so an empty reply leaves it false and the
	/// next Using call retries.
	/// </summary>
	static bool isDone = false;

	static int fbRegistStatus; // Facebook登録状況、0:未登録、1：登録済み
	static string newLastName; // 姓
	static string newFirstName; // 名

	public static int FbRegistStatus {
		get {
			init ();
			return fbRegistStatus;
		}
	}

	public static string NewLastName {
		get {
			init ();
			return newLastName;
		}
	}

	public static string NewFirstName {
		get {
			init ();
			return newFirstName;
		}
	}

	/// <summary>
	/// Only logs an error when read too early; the getter still returns the current value (0 or
	/// null before any fetch).
	/// </summary>
	static void init() {
		if (!isDone) {
			Debug.LogError ("MasterDaoへのアクセスはUsing後!!");
		}
	}

	public static IEnumerator Using(Dictionary<string, object> sendDic) {
		if (isDone) {
			yield break;
		}

		// サーバからの戻り値格納用
		string responseData = string.Empty;

		// サーバアクセス処理
		var process = CommonWebRequest.Api("/api/post_fb_info_api.php", sendDic, (string response) =>  {
			responseData = response;
		}, true, null);

		// Yields one frame per step so the caller waits until the callback has stored the
		// response.
		while (process.MoveNext()) {
			yield return null;
		}

		if (string.IsNullOrEmpty (responseData)) {
			yield break;
		}

		var responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

		// Keys not listed here are ignored, and a missing key keeps its earlier value.
		foreach (var item in responseDataDic) 
		{
			if (item.Key == "fb_regist_status") {
				fbRegistStatus = System.Convert.ToInt32 (item.Value);
			} else if(item.Key == "new_last_name") {
				newLastName = (string)item.Value;
			} else if(item.Key == "new_first_name") {
				newFirstName = (string)item.Value;
			}
		}

		isDone = true;
	}

	public static void Reset() {
		isDone = false;
	}
}
