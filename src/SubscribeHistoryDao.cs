/*
 * Fetches the user's subscription history from the server and keeps it as a static list of
 * entries. Using posts the caller's map, waits on the request frame by frame, and rebuilds the
 * list from the reply's u_subscription_history array. SubscribeHistoryList logs an error if read
 * before a Using call has completed, and it never returns null because init creates an empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ScriptEngine;
using SolteDor;

public class SubscribeHistoryDao {
	/// <summary>
	/// 読み込み済みかどうか
	/// </summary>
	private static bool isDone = false;

	private static IList<SubscribeHistoryDto> subscribeHistoryList;
	public static IList<SubscribeHistoryDto> SubscribeHistoryList
	{
		get { 
			init();
			return subscribeHistoryList; 
		}
	}

	private static void init(){
		if(!isDone){
			UnityEngine.Debug.LogError ("MasterDaoへのアクセスはUsing後!!");
		}

		if (subscribeHistoryList == null) {
			subscribeHistoryList = new List<SubscribeHistoryDto> ();
		}
	}

	public static IEnumerator Using(Dictionary<string,object> sendDic){

		// 既に読み込みを行っていたら、実行しない
		isDone = false;
		if(isDone){
			yield break;
		}

		// The list is replaced before the request, so an empty reply leaves it empty rather than
		// holding the earlier history.
		subscribeHistoryList = new List<SubscribeHistoryDto> ();

		string responseData = string.Empty;
		IEnumerator process = CommonWebRequest.Api ("/api/get_subscription_history_api.php", sendDic, delegate(string response) {
			responseData = response;
		});

		while(process.MoveNext()){
			yield return null;
		}

		if(string.IsNullOrEmpty(responseData)){
			yield break;
		}

		IDictionary<string,object> responseDataDic = SolteDor.MiniJson.Deserialize (responseData) as IDictionary<string,object>;

		if (responseDataDic != null
			&& responseDataDic.ContainsKey ("u_subscription_history")
			&& responseDataDic ["u_subscription_history"] != null) {

			var u_subscription_history = responseDataDic ["u_subscription_history"] as IList;
			subscribeHistoryList = new List<SubscribeHistoryDto> (u_subscription_history.Count);

			// The foreach casts each array element to a string-keyed map and hands it to
			// SubscribeHistoryDto, which reads planname, date and name from it.
			foreach (IDictionary<string,object> subscribeData in u_subscription_history) {
				subscribeHistoryList.Add (new SubscribeHistoryDto (subscribeData));
			}
		}

		isDone = true;
	}
}
