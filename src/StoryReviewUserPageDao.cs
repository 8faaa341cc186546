/*
 * Loads a user's review profile page from the user page API into static fields shared by all
 * readers: profile values, counts, paging and sort settings, and lists of reviews, best stories
 * and liked reviews. Using runs as a coroutine that steps the web request, parses the JSON and
 * copies each key that is present and not null, so a key missing from a response keeps the value
 * from the previous load. A done flag makes repeat calls return at once until Reset clears it. The
 * list getters create empty lists on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
using UnityEngine;

/// <summary>
/// All state is static, so any instance of this component carries none of the page data.
/// </summary>
public class StoryReviewUserPageDao : MonoBehaviour {

	#region [private :Variable]

	// ロード完了フラグ
	private static bool isDone = false;
	// ページ種別(1:自作プロフィール, 2:他人のプロフィール)
	private static int pageType;
	// ユーザーID
	private static int mProfileImageId;
	// イメージ画像URL
	private static string imageFileName;
	// ニックネーム
	private static string nickname;
	// プライベートフラグ
	private static int privateFlag;
	// total_like数(Total like......のTotalの部分)
	private static int totalLikeCount;
	// レビュー投稿数
	private static int reviewCount;
	// 読書済み数
	private static int readStoryCount;
	// クリア数
	private static int readTitleCount;
	// 紹介文
	private static string introduction;
	// 名前
	private static string name;
	// 誕生日
	private static int birthday;
	// レビュー一覧最大ページ数
	private static int reviewListMaxPage;
	// レビュー一覧ソートタイプ（1:物語投稿順、2:最終いいね順番）
	private static int reviewListSortType;
	// いいね！一覧最大ページ数
	private static int likeListMaxPage;
	// いいね！一覧ソートタイプ（1:古い順、2:新しい順）
	private static int likeListSortType;
	// レビューリスト
	private static IList<StoryReviewUserPageReviewDto> reviewList;
	// ベストストーリーリスト
	private static IList<StoryReviewUserPageBestStoryDto> bestStoryList;
	// いいね！リスト
	private static IList<StoryReviewUserPageReviewDto> likeList;

	#endregion

	#region [public :MethodName - Public]

	public StoryReviewUserPageDao () {}

	// ページ種別(1:自作プロフィール, 2:他人のプロフィール)
	public static int PageType {
		get { return pageType; }
	}
	// ユーザーID
	public static int MProfileImageId {
		get { return mProfileImageId; }
	}
	// イメージ画像URL
	public static string ImageFileName {
		get {
			// The check compares only with string.Empty, so before the first load the null field
			// takes this branch and is passed to SetCacheType; a loaded empty name gives an empty
			// string.
			if(imageFileName != string.Empty) {
				return MasterDao.SRC_DOMAIN + MasterDao.SetCacheType(MasterDao.KEY.m_profile_image, 
				                                                     MasterDao.SUB_KEY.image_file_name, 
				                                                     imageFileName);
			}
			return string.Empty;
		}
	}
	// ニックネーム
	public static string Nickname {
		get { return nickname; }
	}
	// プライベートフラグ
	public static int PrivateFlag {
		get { return privateFlag; }
	}
	// total_like数
	public static int TotalLikeCount {
		get { return totalLikeCount; }
	}
	// レビュー投稿数
	public static int ReviewCount {
		get { return reviewCount; }
	}
	// 読書済み数
	public static int ReadStoryCount {
		get { return readStoryCount; }
	}
	// クリア数
	public static int ReadTitleCount {
		get { return readTitleCount; }
	}
	// 紹介文
	public static string Introduction {
		get { return introduction; }
	}
	// 名前
	public static string Name {
		get { return name; }
	}
	// 誕生日
	public static int Birthday {
		get { return birthday; }
	}
	// レビュー一覧最大ページ数
	public static int ReviewListMaxPage {
		get { return reviewListMaxPage; }
	}
	// レビュー一覧ソートタイプ（1:物語投稿順、2:最終いいね順番）
	public static int ReviewListSortType {
		get { return reviewListSortType; }
	}
	// いいね！一覧最大ページ数
	public static int LikeListMaxPage {
		get { return likeListMaxPage; }
	}
	// いいね！一覧ソートタイプ（1:古い順、2:新しい順）
	public static int LikeListSortType {
		get { return likeListSortType; }
	}
	// レビューリスト
	public static IList<StoryReviewUserPageReviewDto> ReviewList {
		get {
			init();
			return reviewList;
		}
	}
	// ベストストーリーリスト
	public static IList<StoryReviewUserPageBestStoryDto> BestStoryList {
		get {
			init();
			return bestStoryList;
		}
	}
	// いいね！リスト
	public static IList<StoryReviewUserPageReviewDto> LikeList {
		get {
			init();
			return likeList;
		}
	}


	/// <summary>
	/// 指定ランクのベストストーリーのオブジェクトを返す
	/// </summary>
	/// <returns>The best story dto.</returns>
	/// <param name="rank">Rank.</param>
	public static StoryReviewUserPageBestStoryDto GetBestStoryDto(int rank) {
		// Precondition: bestStoryList must already exist, from the BestStoryList getter or a load
		// with best_story_list, since this loop reads the field without init. With entries ranked
		// 1, 2 and 3, rank 2 returns the second and rank 4 returns null.
		foreach(StoryReviewUserPageBestStoryDto dto in bestStoryList) {
			if(dto.Rank == rank) {
				return dto;
			}
		}
		return null;
	}

	// データ初期化
	private static void init() {
		// Each list is created only when null, so lists filled by Using are kept.
		if (reviewList == null) {
			reviewList = new List<StoryReviewUserPageReviewDto>();
		}
		if (bestStoryList == null) {
			bestStoryList = new List<StoryReviewUserPageBestStoryDto>();
		}
		if (likeList == null) {
			likeList = new List<StoryReviewUserPageReviewDto>();
		}
	}

	public static IEnumerator Using(Dictionary<string, object> sendDic = null) {
		// チラつき防止
		if(isDone) {
			// A finished load is reused; call Reset first to fetch the page again, for example for
			// another user or sort order.
			yield break;
		}

		// Unlike StoryReviewListDao.Using, nothing is cleared here, so values from an earlier load
		// stay until this response replaces them.
		string responseData = string.Empty;
		IEnumerator process = CommonWebRequest.Api("/api/review_user_page_api.php", sendDic, 
		                                  (response) => {
												responseData = response;
											}, true, null);
		// Each step of the request enumerator yields one frame, so this coroutine waits until the
		// request ends.
		while(process.MoveNext()) {
			yield return null;
		}

		// An empty response leaves isDone false and every field untouched, so the next call
		// retries.
		if(string.IsNullOrEmpty(responseData)) {
			yield break;
		}

		// A top-level value that is not a JSON object gives null, which skips every field but
		// still sets isDone.
		IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		try {
			if(responseDataDic != null) {
				// ページ種別
				if(responseDataDic.ContainsKey("page_type") && responseDataDic["page_type"] != null) {
					// Each scalar is copied only when its key exists and is not null;
					// Convert.ToInt32 turns the parsed number into int and throws on a value that
					// is not numeric.
					pageType = System.Convert.ToInt32(responseDataDic["page_type"]);
				}
				// ユーザーのプロフィール画像を取得
				if(responseDataDic.ContainsKey("m_profile_image_id") && responseDataDic["m_profile_image_id"] != null) {
					mProfileImageId = System.Convert.ToInt32(responseDataDic["m_profile_image_id"]);
				}
				if(responseDataDic.ContainsKey("image_file_name") && responseDataDic["image_file_name"] != null) {
					// Stored as the raw name; the ImageFileName getter builds the full path on
					// each read.
					imageFileName = (string)responseDataDic["image_file_name"];
				}
				// ニックネーム
				if(responseDataDic.ContainsKey("nickname") && responseDataDic["nickname"] != null) {
					nickname = (string)responseDataDic["nickname"];
				}
				// プライベートフラグ
				if(responseDataDic.ContainsKey("private_flag") && responseDataDic["private_flag"] != null) {
					privateFlag = System.Convert.ToInt32(responseDataDic["private_flag"]);
				}
				// total_like数
				if(responseDataDic.ContainsKey("total_like_count") && responseDataDic["total_like_count"] != null) {
					totalLikeCount = System.Convert.ToInt32(responseDataDic["total_like_count"]);
				}
				// レビュー投稿数
				if(responseDataDic.ContainsKey("review_count") && responseDataDic["review_count"] != null) {
					reviewCount = System.Convert.ToInt32(responseDataDic["review_count"]);
				}
				// 読書済み数
				if(responseDataDic.ContainsKey("read_story_count") && responseDataDic["read_story_count"] != null) {
					readStoryCount = System.Convert.ToInt32(responseDataDic["read_story_count"]);
				}
				// クリア数
				if(responseDataDic.ContainsKey("read_title_count") && responseDataDic["read_title_count"] != null) {
					readTitleCount = System.Convert.ToInt32(responseDataDic["read_title_count"]);
				}
				// 紹介文
				if(responseDataDic.ContainsKey("introduction") && responseDataDic["introduction"] != null) {
					introduction = (string)responseDataDic["introduction"];
				}
				// 名前
				if(responseDataDic.ContainsKey("name") && responseDataDic["name"] != null) {
					name = (string)responseDataDic["name"];
				}
				// 誕生日
				if(responseDataDic.ContainsKey("birthday") && responseDataDic["birthday"] != null) {
					birthday = System.Convert.ToInt32(responseDataDic["birthday"]);
				}
				// レビュー数一覧の最大ページ数
				if(responseDataDic.ContainsKey("review_list_max_page") && responseDataDic["review_list_max_page"] != null) {
					reviewListMaxPage = System.Convert.ToInt32(responseDataDic["review_list_max_page"]);
				}
				// レビュー一覧ソートタイプ
				if(responseDataDic.ContainsKey("review_list_sort_type") && responseDataDic["review_list_sort_type"] != null) {
					reviewListSortType = System.Convert.ToInt32(responseDataDic["review_list_sort_type"]);
				}
				// いいね！一覧の最大ページ数
				if(responseDataDic.ContainsKey("like_list_max_page") && responseDataDic["like_list_max_page"] != null) {
					likeListMaxPage = System.Convert.ToInt32(responseDataDic["like_list_max_page"]);
				}
				// いいね！一覧ソートタイプ
				if(responseDataDic.ContainsKey("like_list_sort_type") && responseDataDic["like_list_sort_type"] != null) {
					likeListSortType = System.Convert.ToInt32(responseDataDic["like_list_sort_type"]);
				}
				// レビュー一覧を取得
				if(responseDataDic.ContainsKey("review_list") && responseDataDic["review_list"] != null) {
					IList reviewListResponse = responseDataDic["review_list"] as IList;
					if(reviewListResponse != null) {
						// The list is replaced, not appended to, and presized to the item count; a
						// review_list that is not an array leaves the previous list in place.
						reviewList = new List<StoryReviewUserPageReviewDto>(reviewListResponse.Count);
						// StoryReviewUserPageReviewDto checks each key with ContainsKey, so an
						// item missing a key keeps that field's default instead of throwing.
						foreach(IDictionary<string, object> data in reviewListResponse) {
							reviewList.Add(new StoryReviewUserPageReviewDto(data));
						}
					}
				}
				// ベスト１０ストーリー一覧を取得
				if(responseDataDic.ContainsKey("best_story_list") && responseDataDic["best_story_list"] != null) {
					IList bestStoryListResponse = responseDataDic["best_story_list"] as IList;
					if(bestStoryListResponse != null) {
						// Same replace rule as review_list; GetBestStoryDto later searches this
						// list by Rank, so two entries with one rank resolve to the first.
						bestStoryList = new List<StoryReviewUserPageBestStoryDto>(bestStoryListResponse.Count);
						foreach(IDictionary<string, object> data in bestStoryListResponse) {
							bestStoryList.Add(new StoryReviewUserPageBestStoryDto(data));
						}
					}
				}
				// いいね！リストを取得
				if(responseDataDic.ContainsKey("like_list") && responseDataDic["like_list"] != null) {
					IList likeListResponse = responseDataDic["like_list"] as IList;
					if(likeListResponse != null) {
						// Liked reviews reuse the review DTO, so the same key defaults apply.
						likeList = new List<StoryReviewUserPageReviewDto>(likeListResponse.Count);
						foreach(IDictionary<string, object> data in likeListResponse) {
							likeList.Add(new StoryReviewUserPageReviewDto(data));
						}
					}
				}
			}
			isDone = true;
		}
		catch(KeyNotFoundException exp) {
			Debug.LogError("データ取得失敗（インターフェースが異なる）");
			Debug.LogError(exp.StackTrace);
		}
		// Set whether or not the catch ran, so a failed parse still blocks reloading until Reset.
		isDone = true;
	}

	public static void Reset() {
		// Only clears the flag; cached values and lists stay until the next Using replaces them.
		isDone = false;
	}

	#endregion
}
