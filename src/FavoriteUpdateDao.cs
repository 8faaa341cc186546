/*
 * Posts a favorite update to the given url and keeps the returned favorite_flag for the
 * FavoriteFlag property.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class FavoriteUpdateDao {
	static bool isDone = false;

	static int favoriteFlag; // お気に入りフラグ

	public static int FavoriteFlag {
		get {
			return favoriteFlag;
		}
	}

	/// <summary>
	/// Has no done check, so each call sends a request and overwrites the flag.
	/// </summary>
	public static IEnumerator Using(string url, Dictionary<string, object> sendDic) {
		// サーバからの戻り値格納用
		string responseData = string.Empty;

		// サーバアクセス処理
		var process = CommonWebRequest.AsynchronousAPI (url, sendDic, null, (string response) =>  {
			responseData = response;
		});

		while (process.MoveNext()) {
			yield return null;
		}

		// An empty reply leaves FavoriteFlag at its previous value, 0 before any success.
		if (string.IsNullOrEmpty (responseData)) {
			yield break;
		}

		var responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

		favoriteFlag = System.Convert.ToInt32 (responseDataDic ["favorite_flag"]);
	}
}
