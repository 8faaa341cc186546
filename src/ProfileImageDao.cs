/*
 * Loads the player's acquired and unacquired profile image lists from the profile image list API
 * into two static lists. Using runs as a coroutine. After the first call that gets a non-empty
 * reply, isDone is set at the end, and later calls return at once until Reset. The getters create
 * an empty list when a field is null, so they can be read before any fetch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class ProfileImageDao : MonoBehaviour {
	/// <summary>
	/// The tab numbers are 1 and 2. They are not read within this class.
	/// </summary>
	public const int TAB_ACQUIRED = 1;
	public const int TAB_UNACQUIRED = 2;
	private static bool isDone = false;
	private static IList<AcquiedListDto> acquiredList;
	private static IList<UnAcquiedListDto> unacquiredList;

	public static IList<AcquiedListDto> AcquiredList {
		get{ 
			initAcquired ();
			return acquiredList; }
	}

	public static IList<UnAcquiedListDto> UnacquiredList {
		get{ 
			initUnacquired ();
			return unacquiredList; }
	}

	static void initAcquired() {
		if (acquiredList == null) {
			acquiredList = new List<AcquiedListDto> ();
		}
	}

	static void initUnacquired() {
		if (unacquiredList == null) {
			unacquiredList = new List<UnAcquiedListDto> ();
		}
	}

	public static IEnumerator Using(Dictionary<string,object> sendDic = null, System.Action callback = null) {
		// 有効なデータがない場合のみ取得
		if (isDone == true)
			yield break;


		// Both lists are replaced with empty ones before the request. Readers therefore see empty
		// lists while it runs and after an empty reply.
		acquiredList   = new List<AcquiedListDto>();
		unacquiredList = new List<UnAcquiedListDto>();


		// サーバーから取得
		string responseData = string.Empty;

		// The reply comes back through the delegate. The true flag and the caller's callback are
		// handed on to CommonWebRequest.Api unchanged.
		IEnumerator process = CommonWebRequest.Api ("/api/get_profile_image_list_api.php",
                                           sendDic,
		                                   delegate (string response) { responseData = response; } ,
		                                   true,
		                                   callback);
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
				if (responseDataDic.ContainsKey("acquired_list")     && responseDataDic["acquired_list"] != null) {

					// A value that is not a list leaves the empty list set before the request.
					IList acquiredListResponse = responseDataDic["acquired_list"] as IList;
					if (acquiredListResponse != null) {
						// Capacity is preset to the element count. The foreach casts each element
						// to a string-keyed dictionary.
						acquiredList = new List<AcquiedListDto> (acquiredListResponse.Count);
						foreach (IDictionary<string, object> acquiredListDic in acquiredListResponse) {
							// If an element lacks a key, the constructor throws. The list then
							// keeps only the entries added before it, and the unacquired list is
							// not read.
							acquiredList.Add (new AcquiedListDto (acquiredListDic));
						}
					}
				}

				if (responseDataDic.ContainsKey("unacquired_list")     && responseDataDic["unacquired_list"] != null) {

					IList unAcquiredListResponse = responseDataDic["unacquired_list"] as IList;
					if (unAcquiredListResponse != null) {
						unacquiredList = new List<UnAcquiedListDto> (unAcquiredListResponse.Count);
						foreach (IDictionary<string, object> unAcquiredListDic in unAcquiredListResponse) {
							unacquiredList.Add (new UnAcquiedListDto (unAcquiredListDic));
						}
					}
				}
			}
		}
		catch(KeyNotFoundException e) {
			// 指定したキーがDictionary内に存在しない場合に例外
			Debug.LogError( "データ取得失敗（インターフェースが異なる）" );
			Debug.LogError( e.StackTrace );
		}


		// ここまで到達していればデータ取得完了
		isDone = true;
	}

	public static void Reset() {
		isDone = false;
	}
}
