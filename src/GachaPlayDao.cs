/*
 * Sends one gacha play request and keeps the result in static fields: play status, heart and free
 * play counts, acquisition counts, the list of obtained items and several flags. Using runs once
 * until Reset clears isDone, so each later play needs Reset first. A value is overwritten only
 * when the response carries a non-null key, so a field absent from a response keeps its value from
 * an earlier play. The item type constants are also read by GachaItemDto to choose its URLs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// /ガチャデータ
/// </summary>
public class GachaPlayDao
{
		// 送信時関連
		public const int GET_ITEM_TYPE_STORY = 1;
		public const int GET_ITEM_TYPE_ILLUST = 2;
		public const int GET_ITEM_TYPE_BGM = 8;
		public const int GET_ITEM_TYPE_MYROOM_CHARA_DRESS = 16;
		public const int GET_ITEM_TYPE_MYROOM_CHARA_COMMENT_PACK = 17;
		public const int GET_ITEM_TYPE_MYROOM_BG_IMAGE = 18;

		public const int RATE_NORMAL = 1; //ノーマルレア度
		public const int RATE_RARE = 2; //レア
		public const int RATE_SUPER_RARE = 3; //スーパーレア

		public static bool isDone = false;
		private static int playStatus = 0;
		private static int exchangeHeartNumber = 0;
		private static int freePlayFlag = 0;
		private static int freePlayCount = 0;
		private static int maxGetCount = 0;
		private static int getCount = 0;
		private static bool myroomTrialStatus = false;
		private static IList <GetItemInfoDto> getItemInfoList;
		/// <summary>
		/// The flag is reachable as a public field as well as through a property with a setter, so
		/// callers can override the server value until the next Using writes it again.
		/// </summary>
		public static bool beginnerSetHeartStatusFlag = false;
		private static int bonusPopupDisplayFlag = 0;
		private static bool multiPlayFlag = false;
		private static bool couponFlag = false;

		public static int PlayStatus {get{return playStatus;}}
		public static int ExchangeHeartNumber {get{return exchangeHeartNumber;}}
		public static int FreePlayFlag {get{return freePlayFlag;}}
		public static int FreePlayCount {get{return freePlayCount;}}
		public static int MaxGetCount {get{return maxGetCount;}}
		public static int GetCount {get{return getCount;}}
		public static bool MyroomTrialStatus {get{return myroomTrialStatus;}}
		/// <summary>
		/// Returns an empty list rather than null before the first play.
		/// </summary>
		public static IList <GetItemInfoDto> GetItemInfoList {get{init (); return getItemInfoList;}}
		public static bool BeginnerSetHeartStatusFlag {
				get { 
						return beginnerSetHeartStatusFlag;
				}

				set {
						beginnerSetHeartStatusFlag = value;
				}
		}
		public static int BonusPopupDisplayFlag {
				get {
						return bonusPopupDisplayFlag;
				}

				// Writable so callers can change it after reading; the next Using overwrites it
				// only when the response carries the key.
				set {
						bonusPopupDisplayFlag = value;
				}
		}
		public static bool MultiPlayFlag {
				get {
						return multiPlayFlag;
				}
		}
		public static bool CouponFlag {
				get {
						return couponFlag;
				}
		}

		/// <summary>
		/// データの初期化を行います
		/// </summary>
		static void init ()
		{
				if (getItemInfoList == null) {
						getItemInfoList = new List <GetItemInfoDto>();
				}
		}

		/// <summary>
		/// web情報取得
		/// </summary>
		/// <returns>The using.</returns>
		public static IEnumerator Using (int gachaSeriesId, int gachaType, int gachaPlayNumber, int couponMGetItemId = 0, int couponNumber = 0)
		{
				// Once a play has finished, even with a logged error, calls return at once until
				// Reset, which keeps it to one request per Reset.
				if (isDone) {
						yield break;
				}
				// sendedDataセット
				Dictionary<string, object> sendDic = new Dictionary<string, object> ();
				sendDic.Add ("m_gacha_series_id", gachaSeriesId);
				// This flag is always sent as 1, and the coupon id and number are sent as 0 when
				// the caller omits them.
				sendDic.Add ("free_gacha_appli_flag", 1);
				sendDic.Add ("gacha_type", gachaType);
				sendDic.Add ("play_number", gachaPlayNumber);
				sendDic.Add ("coupon_m_get_item_id", couponMGetItemId);
				sendDic.Add ("coupon_number", couponNumber);

				// 通信
				string responseData = string.Empty;
				IEnumerator process = CommonWebRequest.Api ("/api/gacha_play_api.php", sendDic, response => {
						responseData = response;
				}, true, null);
				// Steps the request one frame at a time until it ends; the values it yields are
				// not forwarded.
				while (process.MoveNext ()) {
						yield return null;
				}

				// An empty response returns without setting isDone, so the same play can be
				// requested again without calling Reset.
				if (string.IsNullOrEmpty (responseData)) {
						yield break;
				}

				// 受信データ取得noticeCount
				Dictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize (responseData) as Dictionary<string, object>;
				try {
						if (responseDataDic != null) {

								if (responseDataDic.ContainsKey ("play_status") && null != responseDataDic ["play_status"]) {
										playStatus = System.Convert.ToInt32 (responseDataDic ["play_status"]);
								}		
								if (responseDataDic.ContainsKey ("exchange_heart_number") && null != responseDataDic ["exchange_heart_number"]) {
										exchangeHeartNumber = System.Convert.ToInt32 (responseDataDic ["exchange_heart_number"]);
								}		
								if (responseDataDic.ContainsKey ("free_play_flag") && null != responseDataDic ["free_play_flag"]) {
										freePlayFlag = System.Convert.ToInt32 (responseDataDic ["free_play_flag"]);
								}		
								if (responseDataDic.ContainsKey ("free_play_count") && null != responseDataDic ["free_play_count"]) {
										freePlayCount = System.Convert.ToInt32 (responseDataDic ["free_play_count"]);
								}		
								if (responseDataDic.ContainsKey ("gacha_get_status") && null != responseDataDic ["gacha_get_status"]) {
										IDictionary<string, object> gachaGetStatusDic = responseDataDic ["gacha_get_status"] as IDictionary<string, object>;
										if (gachaGetStatusDic != null) {
												// A missing count key keeps the earlier value.
												maxGetCount = gachaGetStatusDic.ContainsKey ("max_get_count") ? System.Convert.ToInt32 (gachaGetStatusDic ["max_get_count"]) : maxGetCount;
												getCount = gachaGetStatusDic.ContainsKey ("get_count") ? System.Convert.ToInt32 (gachaGetStatusDic ["get_count"]) : getCount;
										}
								}		
								if (responseDataDic.ContainsKey ("myroom_trial_status") && null != responseDataDic ["myroom_trial_status"]) {
										myroomTrialStatus = System.Convert.ToBoolean (responseDataDic ["myroom_trial_status"]);
								}		
								if (responseDataDic.ContainsKey ("get_item_info") && null != responseDataDic ["get_item_info"]) {
										IList getInfoList = responseDataDic ["get_item_info"] as IList;
										if (null != getInfoList) {
												// リストの再生成
												getItemInfoList = new List<GetItemInfoDto> (getInfoList.Count);
												
												foreach (IDictionary<string,object>getInfoDic in getInfoList) {
														getItemInfoList.Add (new GetItemInfoDto (getInfoDic));
												}
										}
								}		
								if (responseDataDic.ContainsKey ("beginner_set_heart_status_flag") && null != responseDataDic ["beginner_set_heart_status_flag"]) {
										// This is a direct (bool) cast, as are multi_play_flag and
										// coupon_flag below. A non-boolean value throws
										// InvalidCastException, which the KeyNotFoundException
										// handler does not catch, so isDone stays false.
										beginnerSetHeartStatusFlag = (bool)responseDataDic ["beginner_set_heart_status_flag"];
								}		
								if (responseDataDic.ContainsKey ("bonus_popup_display_flag") && null != responseDataDic ["bonus_popup_display_flag"]) {
										bonusPopupDisplayFlag = System.Convert.ToInt32 (responseDataDic ["bonus_popup_display_flag"]);
								}		

								if (responseDataDic.ContainsKey ("multi_play_flag") && null != responseDataDic ["multi_play_flag"]) {
										multiPlayFlag = (bool)responseDataDic ["multi_play_flag"];
								}		

								if (responseDataDic.ContainsKey ("coupon_flag") && null != responseDataDic ["coupon_flag"]) {
										couponFlag = (bool)responseDataDic ["coupon_flag"];
								}		
						}
						isDone = true;
				} catch (KeyNotFoundException e) {
						Debug.LogError ("データ取得失敗（インターフェースが異なる）");
						Debug.LogError (e.StackTrace);
				}
				// Set after a normal finish or after a KeyNotFoundException, when the fields may
				// be only partly updated. Reset must be called before the next play.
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
