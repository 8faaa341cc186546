/*
 * Fetches one advertisement from the web API and keeps its image URL and lead URL in static
 * fields, which IMG_URL and LEAD_URL read back. Using must run as a coroutine and finish before
 * the values mean anything. Until then both are null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AdvDao
{
	// ------------------------------------------
	// フィールド
	// ------------------------------------------
	
	// 広告画像URL
	private static string imgUrl;
	
	// リードURL
	private static string leadUrl;

	// ------------------------------------------
	// プロパティ
	// ------------------------------------------
	
	// 広告画像URL
	public static string IMG_URL
	{
		get { return imgUrl; }
	}

	// リードURL
	public static string LEAD_URL
	{
		get { return leadUrl; }
	}

	// ------------------------------------------
	// メソッド
	// ------------------------------------------
	
	// 利用する
	public static IEnumerator Using()
	{
		//---ここからWebAPIとの通信-----------------------------
		string responseData = string.Empty;
		// The callback stores the raw response text. If it stays empty, the coroutine ends below
		// without touching the URLs.
		IEnumerator process = CommonWebRequest.AsynchronousAPI("/api/get_advertisement_api.php", null, null, (string response)=>{
			//データをセットしておく
			responseData = response;
		});
		// Steps the request enumerator by hand, yielding one frame per step, so this coroutine
		// ends only when the request does.
		while (process.MoveNext()) {
			yield return null;
		}
		//---ここまで-------------------------------------------
		if (string.IsNullOrEmpty(responseData)) yield break;

		// 受け取ったパラメータをデシリアライズ
		IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

		if (responseDataDic != null)
		{
		    if (responseDataDic.ContainsKey("ad")) {

			    IDictionary<string, object> adDic = responseDataDic["ad"] as Dictionary<string, object>;
			    if (adDic != null)
			    {
			        // Each URL is replaced only when its key is present and non-null, so a missing
			        // key keeps the value from an earlier call.
			        if (adDic.ContainsKey("img_url") && adDic["img_url"] != null)
			        {
			            imgUrl = (string)adDic["img_url"];
			        }

			        if (adDic.ContainsKey("lead_url") && adDic["lead_url"] != null)
			        {
			            leadUrl = (string)adDic["lead_url"];
			        }
			    }
			}
		}
				
	}
}
