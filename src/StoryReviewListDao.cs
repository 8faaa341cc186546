/*
 * Loads one page of story reviews from the review list API into static fields that all callers
 * share. Using is a coroutine: it clears the previous data, steps the web request, parses the
 * JSON, and fills the review list, page count and the caller's own review. It then sets a done
 * flag, so later calls return at once until Reset clears it. The ReviewList and OwnReviewDic
 * getters create empty collections on demand and so never return null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
using UnityEngine;

public class StoryReviewListDao : MonoBehaviour {

	#region [public :Variable]

	// 状態
	// レビュー投稿中
	public const int REPORT_STATUS_POSTING = 1;
	// 審査中
	public const int REPORT_STATUS_JUDGE = 2;
	// レビュー拒否中
	public const int REPORT_STATUS_REJECT = 3;

	#endregion

	#region [private :Variable]

	// レビュー一覧
	private static IList<StoryReviewListDto> reviewList;
	// 最大ページ数
	private static int maxPage;
	// 自分が投稿したレビュー
	private static IDictionary<string, object> ownReviewDic;

	// ロード完了フラグ
	private static bool isDone = false;

	#endregion

	#region [public :MethodName - Super ]
	public StoryReviewListDao () {}

	public static IList<StoryReviewListDto> ReviewList {
		get {
			init();
			return reviewList;
		}
	}

	public static int MaxPage {
		get { return maxPage; }
	}

	public static IDictionary<string, object> OwnReviewDic {
		get {
			init();
			return ownReviewDic;
		}
	}

	// データ初期化
	private static void init() {
		// Only null fields are replaced, so collections filled by Using are kept.
		if (reviewList == null) {
			reviewList = new List<StoryReviewListDto>();
		}
		if(ownReviewDic == null) {
			ownReviewDic = new Dictionary<string, object>();
		}
	}

	/// <summary>
	/// 利用
	/// </summary>
	/// <returns>The using.</returns>
	/// <param name="sendDic">Send dic.</param>
	/// <param name="callback">Callback.</param>
	public static IEnumerator Using(Dictionary<string, object> sendDic = null, Action callback = null) {
		// チラつき防止
		if(isDone) {
			// A finished load is reused as is; call Reset before Using to request again.
			yield break;
		}

		// 一覧データ初期化
		maxPage = 0;
		// Cleared before the request, so an empty or failed response leaves empty data rather than
		// the previous page.
		reviewList = new List<StoryReviewListDto>();
		ownReviewDic = new Dictionary<string, object>();

		string responseData = string.Empty;
		IEnumerator process = CommonWebRequest.Api("/api/review_list_api.php", 
		                                  sendDic, 
		                                  (response) => {
													responseData = response;
											}, true, callback);
		// Stepping the request enumerator by hand yields one frame per step, so this coroutine
		// waits until the request ends.
		while(process.MoveNext()) {
			yield return null;
		}

		// An empty response returns before isDone is set, so the next call requests again.
		if(string.IsNullOrEmpty(responseData)) {
			yield break;
		}

		IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		try {
			if(responseDataDic != null) {
				// レビュー一覧を取得
				if(responseDataDic.ContainsKey("review_list") && responseDataDic["review_list"] != null) {
					IList reviewListResponse = responseDataDic["review_list"] as IList;
					if(reviewListResponse != null) {
						reviewList = new List<StoryReviewListDto>(reviewListResponse.Count);
						foreach(IDictionary<string, object> data in reviewListResponse) {
							reviewList.Add(new StoryReviewListDto(data));
						}
					}
				}
				// 全ページ数を取得
				if(responseDataDic.ContainsKey("max_page") && responseDataDic["max_page"] != null) {
					maxPage = System.Convert.ToInt32(responseDataDic["max_page"]);
				}
				// 自分が投稿したレビューを取得
				if(responseDataDic.ContainsKey("my_review") && responseDataDic["my_review"] != null) {
					// A my_review value that is not an object becomes null; the OwnReviewDic
					// getter then replaces it with an empty dictionary.
					ownReviewDic = responseDataDic["my_review"] as IDictionary<string, object>;
				}
			}
			isDone = true;
		}
		catch(KeyNotFoundException exp) {
			// A list item missing an expected key throws from the StoryReviewListDto constructor;
			// reviews added before that item stay in the list.
			Debug.LogError("データ取得失敗（インターフェースが異なる）");
			Debug.LogError(exp.StackTrace);
		}
		isDone = true;
	}

	public static void Reset() {
		// Only clears the flag; the lists are cleared by the next Using call before it requests.
		isDone = false;
	}
	#endregion
}
