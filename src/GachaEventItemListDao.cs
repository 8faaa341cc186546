/*
 * Caches, in static fields, the item list, images, acquisition counts and draw odds for one gacha
 * series, fetched by the Using coroutine from the gacha item list API. Using runs at most once
 * until Reset clears isDone, and readers use the static properties, GetDto and the image URL
 * methods afterwards. The parsed odds are also handed to GachaEventTopDao through setGachaOdds, so
 * both classes hold the latest rates. Before the first successful Using, the lists are empty and
 * the image fields null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// /Gacha交換所トップデータ
/// </summary>
public class GachaEventItemListDao : MonoBehaviour
{
		public static bool isDone = false;
		private static int maxGetCount = 0;
		private static int getCount = 0;
		private static string completeImage;
		private static string lowQualityImage;
		private static string bannerImage;
		private static bool myroomTrialStatus = false;
		private static IList<GachaItemDto> gachaItemList;

		private static IDictionary <string, float> oddsList = new Dictionary <string, float>();

		public static int MaxGetCount {get{return maxGetCount;}}
		public static int GetCount {get{return getCount;}}
		public static string CompleteImage {get{return completeImage;}}
		public static string LowQualityImage {get{return lowQualityImage;}}
		public static string BannerImage {get{return bannerImage;}}
		public static bool MyroomTrialStatus {get{return myroomTrialStatus;}}
		/// <summary>
		/// Reading through this property replaces a null list with an empty one, so callers get an
		/// empty list rather than null before data arrives.
		/// </summary>
		public static IList <GachaItemDto> GachaItemList {get{init (); return gachaItemList;}}
		public static IDictionary<string, float> getOddsList{ get{ init (); return oddsList; } }

		/// <summary>
		/// ガチャアイテムリストを返す
		/// </summary>
		/// <returns>The dto.</returns>
		/// <param name="gachaItemId">Gacha item identifier.</param>
		public static GachaItemDto GetDto (int gachaItemId)
		{
				init ();
				// Linear search: if ids repeat, the first matching item wins, and null is returned
				// when none matches or the list is empty.
				foreach (GachaItemDto gachaItemDto in gachaItemList) {
						if (gachaItemDto.MGachaItemId == gachaItemId) {
								return gachaItemDto;
						}
				}

				return null;
		}
		/// <summary>
		/// 完成アイテムの画像URLを取得する
		/// </summary>
		/// <returns>画像URL</returns>
		public static string GetCompleteImageUrl () {
				// completeImage stays null until Using reads complete_image, and whatever it holds
				// is passed to SetPathUrl as it is.
				string url = MasterDao.SetPathUrl (completeImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
				return url;
		}
		/// <summary>
		/// 完成アイテムの画質悪い時に使う画像URLを取得する
		/// </summary>
		/// <returns>画質を落とした画像URL</returns>
		public static string GetLowQualityImageUrl () {
				string url = MasterDao.SetPathUrl (lowQualityImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
				return url;
		}
		/// <summary>
		/// TOPバナーの画像URLを取得する
		/// </summary>
		/// <returns>画像URL</returns>
		public static string GetBannerImageUrl () {
				string url = MasterDao.SetPathUrl (bannerImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
				return url;
		}

		/// <summary>
		/// データの初期化を行います
		/// </summary>
		static void init ()
		{
				if (gachaItemList == null) {
						gachaItemList = new List <GachaItemDto>();
				}
				if (oddsList == null) {
						oddsList = new Dictionary <string, float>();
				}
		}

		/// <summary>
		/// web情報取得
		/// </summary>
		/// <returns>The using.</returns>
		public static IEnumerator Using (int gachaSeriesId)
		{
				// Once a fetch has finished, even with a logged error, further calls return at
				// once until Reset is called.
				if (isDone) {
						yield break;
				}

				// sendedDataセット
				Dictionary<string, object> sendDic = new Dictionary<string, object> ();
				sendDic.Add ("m_gacha_series_id", gachaSeriesId);


				// 通信
				string responseData = string.Empty;
				IEnumerator process = CommonWebRequest.Api ("/api/gacha_item_list_api.php", sendDic, response => {
						responseData = response;
				}, true, null);
				// Advances the request enumerator one step per frame. The values it yields are not
				// passed on, so this loop only waits for it to end and for the callback to fill
				// responseData.
				while (process.MoveNext ()) {
						yield return null;
				}

				// An empty or missing response leaves isDone false, so a later call sends the
				// request again.
				if (string.IsNullOrEmpty (responseData)) {
						yield break;
				}

				// 受信データ取得noticeCount
				Dictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize (responseData) as Dictionary<string, object>;
				try {
						if (responseDataDic != null) {

								// ガチャ獲得済みステータス取得
								if (responseDataDic.ContainsKey ("gacha_get_status") && null != responseDataDic ["gacha_get_status"]) {
										IDictionary<string, object> gachaGetStatusDic = responseDataDic ["gacha_get_status"] as IDictionary<string, object>;
										if (gachaGetStatusDic != null) {
												// A missing count key keeps the value from the
												// previous fetch instead of resetting it to zero.
												maxGetCount = gachaGetStatusDic.ContainsKey ("max_get_count") ? System.Convert.ToInt32 (gachaGetStatusDic ["max_get_count"]) : maxGetCount;
												getCount = gachaGetStatusDic.ContainsKey ("get_count") ? System.Convert.ToInt32 (gachaGetStatusDic ["get_count"]) : getCount;
										}
								}
								// コンプリート画像URL取得
								if (responseDataDic.ContainsKey ("complete_image") && null != responseDataDic ["complete_image"]) {
										completeImage = (string)responseDataDic ["complete_image"];
								}
								// 画質を落としたコンプリート画像URL取得
								if (responseDataDic.ContainsKey ("low_quality_image") && null != responseDataDic ["low_quality_image"]) {
										lowQualityImage = (string)responseDataDic ["low_quality_image"];
								}
								// バナー画像URL取得
								if (responseDataDic.ContainsKey ("banner_image") && null != responseDataDic ["banner_image"]) {
										bannerImage = (string)responseDataDic ["banner_image"];
								}
								// マイルーム獲得済みステータス取得
								if (responseDataDic.ContainsKey ("myroom_trial_status") && null != responseDataDic ["myroom_trial_status"]) {
										myroomTrialStatus = System.Convert.ToBoolean (responseDataDic ["myroom_trial_status"]);
								}
								// ガチャアイテムリスト取得
								if (responseDataDic.ContainsKey ("gacha_item_list") && null != responseDataDic ["gacha_item_list"]) {
										IList itemList = responseDataDic ["gacha_item_list"] as IList;
										if (null != itemList) {
												// リストの再生成
												gachaItemList = new List<GachaItemDto> (itemList.Count);

												foreach (IDictionary<string,object>itemDic in itemList) {
														gachaItemList.Add (new GachaItemDto (itemDic));
												}
										}
								}

								// ガチャ演出＆プレイ用の抽選排出率を抽出
								if (responseDataDic.ContainsKey ("gacha_item_odds") && null != responseDataDic ["gacha_item_odds"]) {
										IDictionary<string, object> itemDic = responseDataDic ["gacha_item_odds"] as Dictionary<string, object>;
										if (null != itemDic) {
												// Cleared first because Add throws on a key that is
												// already present. An odds key absent from the
												// response is simply not added.
												oddsList.Clear ();
												if (itemDic.ContainsKey ("odds_normal") && null != itemDic ["odds_normal"]) {
														oddsList.Add ("odds_normal", System.Convert.ToSingle (itemDic ["odds_normal"]));
												}
												if (itemDic.ContainsKey ("odds_rare") && null != itemDic ["odds_rare"]) {
														oddsList.Add ("odds_rare", System.Convert.ToSingle (itemDic ["odds_rare"]));
												}
												if (itemDic.ContainsKey ("odds_sr") && null != itemDic ["odds_sr"]) {
														oddsList.Add ("odds_sr", System.Convert.ToSingle (itemDic ["odds_sr"]));
												}

												// Gachaで使用する場所に値渡し
												GachaEventTopDao.setGachaOdds (oddsList);
										}
								}
						}
						isDone = true;
				} catch (KeyNotFoundException e) {
						Debug.LogError ("データ取得失敗（インターフェースが異なる）");
						Debug.LogError (e.StackTrace);
				}
				// Reached after a normal finish and after a KeyNotFoundException. Any other
				// exception leaves the coroutine before this line with isDone still false.
				isDone = true; //エラーでもデータリクエストとする

		}

		/// <summary>
		/// WEBのフラグをリセット
		/// </summary>
		public static void Reset ()
		{
				isDone = false;
		}

}
