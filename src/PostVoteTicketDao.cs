/*
 * Posts to the vote ticket API and keeps the reply's ticket count, vote status, group id and group
 * name in static fields that the getters expose. Using is a coroutine the caller drives. Once a
 * reply has been parsed into a dictionary, isDone makes later calls return at once until Reset
 * clears it. When a non-empty reply cannot be stored, it runs the error scene and then waits one
 * second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;


public class PostVoteTicketDao {
	/// <summary>
	/// The flag is public and static, so it is shared by every caller and any code can change it.
	/// </summary>
	public static bool isDone = false;
	static int needTicket;
	static int voteStatus;
	static int groupId;
	static string groupName;


	public PostVoteTicketDao() { }



	public static int NeedTicket {
		get { return needTicket; }
	}

	public static int VoteStatus {
		get { return voteStatus; }
	}

	public static int GroupId {
		get { return groupId; }
	}

	public static string GroupName {
		get { return groupName; }
	}


	public static IEnumerator Using(Dictionary<string,object> sendDic) {
		if (isDone == true)
			yield break;


		// Earlier values are cleared before the request, so a failed call leaves zeros and an
		// empty name rather than stale data.
		needTicket = 0;
		voteStatus = 0;
		groupId = 0;
		groupName = string.Empty;


		// サーバーから取得
		string responseData = string.Empty;
		IEnumerator process = CommonWebRequest.Api ("/api/post_vote_ticket_api.php",
			                                   sendDic,
			                                   delegate(string response) { responseData = response; });
		// Each MoveNext advances the request one step, and the yield null hands control back for a
		// frame.
		while (process.MoveNext ())
			yield return null;


		// responseがない場合、処理を戻す
		if (string.IsNullOrEmpty (responseData))
			yield break;


		// JSON解析（Deserialize）してIDictionary型に挿入
		IDictionary<string, object> responseDataDic = MiniJson.Deserialize (responseData) as IDictionary<string, object>;


		// データストア
		try {
			if (responseDataDic != null) {
				// A key absent from the reply keeps the zero or empty value set above.
				if (responseDataDic.ContainsKey("need_ticket"))
					needTicket = Convert.ToInt32(responseDataDic["need_ticket"]);
				if (responseDataDic.ContainsKey("vote_status"))
					voteStatus = Convert.ToInt32(responseDataDic["vote_status"]);
				if (responseDataDic.ContainsKey("group_id"))
					groupId    = Convert.ToInt32(responseDataDic["group_id"]);
				if (responseDataDic.ContainsKey("group_name"))
					groupName  = Convert.ToString(responseDataDic["group_name"]);

				// This is set whenever the reply parsed to a dictionary, even if none of the four
				// keys were present.
				isDone = true;
			}
		}
		catch (KeyNotFoundException e) {
			// 指定したキーがDictionary内に存在しない場合に例外
			Debug.LogError( e.StackTrace );
		}


		// isDone falseならネットワークなどのエラー
		if (isDone == false) {
			// A response that is not a JSON object reaches here. An empty response has already
			// returned without showing the error scene.
			IEnumerator errorProcess = CommonSceneManager.ErrorScene();
			while (errorProcess.MoveNext ())
				yield return null;
			// The one-second wait starts only after the error scene coroutine has finished.
			yield return new WaitForSeconds (1);
		}
	}

	public static void Reset() {
		isDone = false;
	}
}
