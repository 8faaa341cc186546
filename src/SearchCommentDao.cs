/*
 * Loads the latest and recommended review lists from the review search API into two static lists.
 * Using fetches only while isDone is false. It sets the flag once a non-empty reply has been
 * processed, even if parsing failed, and Reset allows the next call to fetch again. The getters
 * create empty lists when the fields are null, so callers can read before fetching.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class SearchCommentDao : MonoBehaviour {
	/// <summary>
	/// The tab numbers are 1 and 2. They are not read in this class.
	/// </summary>
	public const int TAB_NEW = 1;
	public const int TAB_RECOMMEND = 2;
	private static bool isDone = false;
	private static IList<LatestReviewListDto> latestReviewList;
	private static IList<RecommendReviewListDto> recommendReviewList;
	
	public static IList<LatestReviewListDto> LatestReviewList {
		get{ 
			initLatest ();
			return latestReviewList; }
	}
	
	public static IList<RecommendReviewListDto> RecommendReviewList {
		get{ 
			initReccomend();
			return recommendReviewList; }
	}
	
	static void initLatest() {
		if (latestReviewList == null) {
			latestReviewList = new List<LatestReviewListDto> ();
		}
	}
	
	static void initReccomend() {
		if (recommendReviewList == null) {
			recommendReviewList = new List<RecommendReviewListDto> ();
		}
	}
	
	public static IEnumerator Using(Dictionary<string,object> sendDic = null, System.Action callback = null) {
		// 有効なデータがない場合のみ取得
		if (isDone == true)
			yield break;
		
		
		// Both lists are emptied before the request, so after an empty reply both read as empty.
		latestReviewList   = new List<LatestReviewListDto>();
		recommendReviewList = new List<RecommendReviewListDto>();
		
		
		// サーバーから取得
		string responseData = string.Empty;
		
		// The reply comes back through the delegate. The true flag and the callback go on to
		// CommonWebRequest.Api unchanged.
		IEnumerator process = CommonWebRequest.Api ("/api/review_search_api.php",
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
				if (responseDataDic.ContainsKey("latest_review_list")     && responseDataDic["latest_review_list"] != null) {
					
					IList latestResponse = responseDataDic["latest_review_list"] as IList;
					// A value that is not a list leaves the empty list set before the request.
					if (latestResponse != null) {
						latestReviewList = new List<LatestReviewListDto> (latestResponse.Count);
						foreach (IDictionary<string, object> latestListDic in latestResponse) {
							// A row missing a key throws from the DTO constructor. The list then
							// keeps only the rows added before it, and the recommended list is not
							// read.
							latestReviewList.Add (new LatestReviewListDto (latestListDic));
						}
					}
				}
				
				if (responseDataDic.ContainsKey("recommend_review_list")     && responseDataDic["recommend_review_list"] != null) {
					
					IList recommendResponse = responseDataDic["recommend_review_list"] as IList;
					if (recommendResponse != null) {
						recommendReviewList = new List<RecommendReviewListDto> (recommendResponse.Count);
						foreach (IDictionary<string, object> recommendListDic in recommendResponse) {
							recommendReviewList.Add (new RecommendReviewListDto (recommendListDic));
						}
					}
				}
			}
			isDone = true;
		}
		catch(KeyNotFoundException e) {
			// 指定したキーがDictionary内に存在しない場合に例外
			Debug.LogError( "データ取得失敗（インターフェースが異なる）" );
			Debug.LogError( e.StackTrace );
		}
		
		// The flag is set whether or not the try finished, so a failed parse is not retried until
		// Reset.
		isDone = true;
	}
	
	public static void Reset() {
		isDone = false;
	}
}
