/*
 * Fetches the list of active gachas with caller-supplied request parameters and rebuilds a static
 * list of GachaEventListDto from the active_gacha_list array. Here isDone marks a request in
 * progress: it is true from the start of Using until it ends. An overlapping call therefore
 * returns at once, and init logs an error if the list is read in that window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// /Gachaリストデータ
/// </summary>
public class GachaEventListDao
{
		private static IList <GachaEventListDto> mDtoList = new List <GachaEventListDto> ();
		private static bool isDone = false;
		/// <summary>
		/// M_ガチャリストDTOを返す
		/// </summary>
		/// <value>The get M dto.</value>
		public static IList <GachaEventListDto> getMDtoList{get{init (); return mDtoList;}}

		/// <summary>
		/// データの初期化を行います
		/// </summary>
		static void init ()
		{
				if (isDone) {
						Debug.LogError ("DaoへのアクセスはUsing後!!");
				}
				if (mDtoList == null) {
						mDtoList = new List <GachaEventListDto>();
				}
		}

		/// <summary>
		/// web情報取得
		/// </summary>
		/// <returns>The using.</returns>
		public static IEnumerator Using (Dictionary<string, object> sendDic)
		{
				if (isDone) {
						yield break;
				}
				isDone = true;

				string responseData = string.Empty;
				IEnumerator process = CommonWebRequest.Api ("/api/gacha_list_api.php", sendDic, response => {
						responseData = response;
				}, true, null);
				while (process.MoveNext ()) {
						yield return null;
				}

				// Clears the flag before leaving so the next call can retry; the earlier list is
				// kept.
				if (string.IsNullOrEmpty (responseData)) {
						isDone = false;
						yield break;
				}

				Dictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize (responseData) as Dictionary<string, object>;
				if (null != responseDataDic && responseDataDic.ContainsKey ("active_gacha_list") && null != responseDataDic ["active_gacha_list"]) {
						IList gachaList = responseDataDic ["active_gacha_list"] as IList;
						if (null != gachaList) {
								// リストの再生成
								mDtoList = new List<GachaEventListDto> (gachaList.Count);

								foreach (IDictionary<string,object>gachaDic in gachaList) {
										mDtoList.Add (new GachaEventListDto (gachaDic));
								}
						}
				}
				isDone = false;

		}
}
