/*
 * Fetches the top screen data for one gacha series from the gacha top API and keeps it in static
 * fields: the draw odds, the coupon list and a GachaEventTopDto built from the whole response. The
 * odds can also be overwritten by setGachaOdds, which GachaEventItemListDao calls, so the values
 * read come from whichever of the two ran last. isDone is true while Using runs, and init logs an
 * error if the dto or coupon list is read then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ガチャTOPデータ
/// </summary>
public class GachaEventTopDao
{

		private static bool isDone;//データ取得が終わっているか
		private static GachaEventTopDto mDto = null;//よくあるdto
		private static int mGachaId;
		private static float oddsNormal;
		private static float oddsRare;
		private static float oddsSr;
		private static IList<GachaCouponDto> gachaCouponList; //GachaCouponDtoのリスト

		/// <summary>
		/// 排出率_normal
		/// </summary>
		/// <value>The odds_normal.</value>
		public static float OddsNormal {
				get { 
						return oddsNormal;
				}
		}

		/// <summary>
		/// 排出率_rare
		/// </summary>
		/// <value>The odds_rare.</value>
		public static float OddsRare {
				get { 
						return oddsRare;
				}
		}

		/// <summary>
		/// 排出率_sr
		/// </summary>
		/// <value>The odds_sr.</value>
		public static float OddsSr {
				get { 
						return oddsSr;
				}
		}
		/// <summary>
		/// ガチャの排出率を設定.
		/// </summary>
		/// <param name="oddsList">Odds list.</param>
		public static void setGachaOdds (IDictionary <string, float> oddsList)
		{
				// Reads each key by index, so a dictionary missing one throws KeyNotFoundException
				// after the fields before it are set. For example, without odds_rare, oddsNormal
				// is updated but oddsRare and oddsSr are not.
				oddsNormal = oddsList ["odds_normal"];
				oddsRare = oddsList ["odds_rare"];
				oddsSr = oddsList ["odds_sr"];
		}

		/// <summary>
		/// よくあるdtoを返す
		/// </summary>
		/// <value>The get dto.</value>
		public static GachaEventTopDto GetMDto { 
				get {
						init ();
						return mDto;
				}
		}

		/// <summary>
		/// GachaCouponDtoのリストを参照する
		/// </summary>
		/// <value>The gachaCouponList.</value>
		public static IList <GachaCouponDto> GachaCouponList {
				get {
						// Replaces a null coupon list with an empty one; mDto, by contrast, stays
						// null until a Using call builds it.
						init ();
						return gachaCouponList;
				}
		}

		/// <summary>
		/// データの初期化を行います
		/// </summary>
		static void init ()
		{
				if (isDone) {
						Debug.LogError ("DaoへのアクセスはUsing後!!");
				}
				if (gachaCouponList == null) {
						gachaCouponList = new List <GachaCouponDto>();
				}
		}
		/// <summary>
		/// ガチャ番号取得
		/// </summary>
		/// <value>The get M gacha identifier.</value>
		public int GetMGachaId {
				get { 
						return mGachaId;
				}
		}

		/// <summary>
		/// web情報取得
		/// </summary>
		/// <returns>The using.</returns>
		public static IEnumerator Using (int mGachaSeriesId)
		{
				isDone = false;
				if (isDone) {
						yield break;
				}
				// Stays true while the request runs, so reads through GetMDto or GachaCouponList
				// in that window log an error.
				isDone = true;

				Dictionary<string, object> sendDic = new Dictionary<string, object> ();
				sendDic.Add ("m_gacha_series_id", mGachaSeriesId);
				// The series id is stored as mGachaId, which GetMGachaId returns.
				mGachaId = mGachaSeriesId;

				string responseData = string.Empty;
				IEnumerator process = CommonWebRequest.Api ("/api/gacha_top_api.php", sendDic, response => {
						responseData = response;
				}, true, null);
				while (process.MoveNext ()) {
						yield return null;
				}

				// An empty response leaves isDone true, so init keeps logging errors until a later
				// Using call reaches its end.
				if (string.IsNullOrEmpty (responseData)) {
						yield break;
				}

				Dictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize (responseData) as Dictionary<string, object>;
				if (responseDataDic != null) {

						//排出率情報
						if (responseDataDic.ContainsKey ("gacha_item_odds")) {
								IDictionary<string, object> gachaItemOddsDic = responseDataDic ["gacha_item_odds"] as Dictionary<string, object>;
								if (gachaItemOddsDic != null) {
										// A missing or null rate keeps its earlier value.
										if (gachaItemOddsDic.ContainsKey ("odds_normal") && null != gachaItemOddsDic ["odds_normal"]) {
												oddsNormal = System.Convert.ToSingle (gachaItemOddsDic ["odds_normal"]);
										}
										if (gachaItemOddsDic.ContainsKey ("odds_rare") && null != gachaItemOddsDic ["odds_rare"]) {
												oddsRare = System.Convert.ToSingle (gachaItemOddsDic ["odds_rare"]);
										}
										if (gachaItemOddsDic.ContainsKey ("odds_sr") && null != gachaItemOddsDic ["odds_sr"]) {
												oddsSr = System.Convert.ToSingle (gachaItemOddsDic ["odds_sr"]);
										}
								}
						}

						//クーポン情報
						if (responseDataDic.ContainsKey ("gacha_coupon_list")) {
								IList couponList = responseDataDic ["gacha_coupon_list"] as IList;
								if (couponList != null) {
										// The coupon list is replaced only when the response
										// carries an array under this key; otherwise the previous
										// coupons stay.
										gachaCouponList = new List<GachaCouponDto> (couponList.Count);
										foreach (IDictionary<string, object> item in couponList) {
												gachaCouponList.Add (new GachaCouponDto (item));
										}
								}
						}

						// GachaEventTopDto reads most keys by index without ContainsKey, so a
						// response lacking one throws here. Nothing catches it, which leaves mDto
						// unchanged and isDone true.
						mDto = new GachaEventTopDto (responseDataDic);
				}
				isDone = false;
		}
}
