/*
 * Loads heart history records from a web API into one static list shared by all callers. The Using
 * coroutine must finish before HeartHistoryList is read; reading it earlier logs an error but
 * still returns the current list, which may be empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeartHistoryDao {


	#region リスト

	private static IList <HeartHistoryDto> heartHistoryList;
	
	#endregion

	#region Use時状態

	private static bool isDone = false;

	#endregion
	
	#region コンストラクタ

	public HeartHistoryDao() {
		
	}

	#endregion
	
	public static IList <HeartHistoryDto> HeartHistoryList {
		get {
			init();
			return heartHistoryList;
		}
	}
	
	/// <summary>
	/// This only warns and does not block the read; it also creates an empty list so the getter
	/// never returns null.
	/// </summary>
	private static void init() {
		if (! isDone) {
			Debug.LogError("MasterDaoへのアクセスはUsing後!!");
		}

		if (heartHistoryList == null) {
			heartHistoryList = new List <HeartHistoryDto>();
		}
	}
	
	public static IEnumerator Using(Dictionary <string, object> sendDic) {
		isDone = false;
		
		if (isDone) {
			yield break;
		}
		
		// Clears earlier results, so an empty response leaves no stale records.
		heartHistoryList = new List<HeartHistoryDto>();
		
		string responseData = string.Empty;
		var process = CommonWebRequest.Api("/api/get_heart_history_api.php", sendDic, ((response) => {
			responseData = response;
		}), true, null);
		// Advances the request one step per frame, so the caller's coroutine waits for the reply.
		while (process.MoveNext()) {
			yield return null;
		}
		
		// Returns with isDone still false, so later reads log the error.
		if (string.IsNullOrEmpty(responseData)) {
			yield break;
		}
		
		IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		
		foreach (var v in responseDataDic) {
			if (v.Key == "u_heart_history") {
				if (v.Value != null) {
					IList responseItemDics = v.Value as IList;
					heartHistoryList = new List <HeartHistoryDto>(responseItemDics.Count);
					foreach (IDictionary<string, object> res in responseItemDics) {
						heartHistoryList.Add(new HeartHistoryDto(res));
					}
				}
			}
		}
		
		isDone = true;
	}
}
