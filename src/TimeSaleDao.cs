/*
 * Downloads the user's time-sale record and story coupon list through CommonWebRequest.Api, parses
 * the JSON with MiniJson, and caches both in static fields shared by every caller. Callers must
 * drive the Using coroutine to completion before reading TimeSaleData or CouponInfoList. Reading
 * earlier logs an error and returns empty placeholder objects. TimeSaleDto fills its fields from
 * the time_sale_data dictionary, and CouponSaleCheckDto builds one coupon from each entry of
 * story_coupon_list. SendParametersRequest posts the cached story id back to the server, and Reset
 * clears the done flag so the next Using fetches again.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// タイムセール取得用APIクラス
/// </summary>
public class TimeSaleDao
{
	private static bool isDone = false;	//ダウンロード終了フラグ
	private static TimeSaleDto timeSalaData;
	//クーポン情報
	private static IList<CouponSaleCheckDto> couponInfoList;
	
	/// <summary>
	/// セールデータ
	/// </summary>
	public TimeSaleDao()
	{
	}
	
	/// <summary>
	/// セールAPIズデータ取得
	/// </summary>
	public static TimeSaleDto TimeSaleData
	{
		get {
			init();
			return timeSalaData;
		}
	}
	
	/// <summary>
	/// 対象クーポン取得
	/// </summary>
	public static IList<CouponSaleCheckDto> CouponInfoList
	{
		get {
			init();
			return couponInfoList;
		}
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	public static void init()
	{
		// Reading before Using finishes only logs an error. The getters still return objects,
		// falling back to an empty DTO and an empty list, so callers never get null.
		if (!isDone) {
			Debug.LogError("MasterDaoへのアクセスはUsing後!!");
		}
		if (timeSalaData == null) {
			timeSalaData = new TimeSaleDto();
		}
		if(couponInfoList == null)
		{
			couponInfoList = new List<CouponSaleCheckDto>();
		}
	}
	
	/// <summary>
	/// APIダウンロードをしてクラスに格納
	/// 強制ダウンロードはしない、初回のみ
	/// </summary>
	/// <returns></returns>
	public static IEnumerator Using ()
	{
		// Once a download has succeeded, later calls return at once without a request until Reset
		// is called.
		if (isDone) {
			yield break;
		}

		string responseData = string.Empty;
		IEnumerator process = CommonWebRequest.Api ("/api/user_time_sale_api.php", null, (string response) => {
			responseData = response;
		}, true);
		while (process.MoveNext ()) {
			yield return null;
		}

		// An empty or failed response leaves isDone false and the old cached data in place, so the
		// next Using tries again.
		if (string.IsNullOrEmpty (responseData)) {
			yield break;
		}

		var responseDataDic = SolteDor.MiniJson.Deserialize (responseData) as Dictionary<string, object>;
		TimeSaleDto addDic = new TimeSaleDto ();
		foreach (KeyValuePair<string, object> kvp in responseDataDic)
		{
			if (kvp.Value != null)
			{
				if (responseDataDic.ContainsKey ("time_sale_data") && responseDataDic ["time_sale_data"] != null) {
					var dic = responseDataDic["time_sale_data"] as Dictionary<string, object>;
					if(dic!=null) addDic.Set(dic);
				}
				if(responseDataDic.ContainsKey ("story_coupon_list") && responseDataDic["story_coupon_list"] != null) {
					var dic = responseDataDic["story_coupon_list"] as Dictionary<string, object>;
					if(dic!=null) {
						// The coupon list is replaced only when story_coupon_list is a dictionary;
						// its keys are ignored and each value becomes one coupon.
						couponInfoList = new List<CouponSaleCheckDto>(dic.Count);
					   	foreach (KeyValuePair<string, object> kvp2 in dic) {
						  	var _dic = kvp2.Value as IDictionary<string, object>;
						  	couponInfoList.Add(new CouponSaleCheckDto(_dic));
						}
					}
				}
			}
		}
		// The sale record is swapped in only after parsing; if time_sale_data was absent, this is
		// a DTO with zero, null and false fields.
		timeSalaData = addDic;
		isDone = true;
	}
		
	/// <summary>
	/// セールを開催したことをサーバーに通知
	/// </summary>
	/// <returns></returns>
	public static IEnumerator SendParametersRequest()
	{
		Dictionary<string, object> sendDic = new Dictionary<string, object >();
		// Reads the cached id through TimeSaleData, so it should run after Using; before that the
		// id is 0 and init logs an error.
		sendDic.Add ("m_gstory_id", TimeSaleData.GstoryId);
		IEnumerator process = CommonWebRequest.Api("/api/user_time_sale_popup_flag_change_api.php", sendDic, null, true);
		while (process.MoveNext ()) {
			yield return null;
		}
	}
	
	/// <summary>
	/// タイムセール情報をリフレッシュしたいときに呼ぶメソッド
	/// </summary>
	public static void Reset()
	{
		isDone = false;
	}
}

public class TimeSaleDto
{
	private int gstoryId;
	private int titleId;
	private string timeSaleLimit;
	private string nowTime;
	private string chapterName;
	private string gstoryName;
	private bool isAutoViewFlag;
	
	/// <summary>
	/// セールAPIデータ
	/// </summary>
	public TimeSaleDto()
	{
	}
	
	public int GstoryId
	{
		get {return gstoryId;}
	}
	
	public int TitleId
	{
		get {return titleId;}
	}
	
	public string TimeSaleLimit
	{
		get {return timeSaleLimit;}
	}
	
	public string NowTime
	{
		get {return nowTime;}
	}
	
	public string ChapterName
	{
		get {return chapterName;}
	}
	
	public string GstoryName
	{
		get {return gstoryName;}
	}
	
	public bool IsAutoViewFlag
	{
		get {return isAutoViewFlag;}
	}
	
	/// <summary>
	/// Each field is overwritten only when its key is present, otherwise it keeps its current
	/// value; Convert.ToInt32 accepts numbers and numeric strings, e.g. "15" gives 15.
	/// </summary>
	public void Set(IDictionary<string, object> data)
	{
		gstoryId = data.ContainsKey ("gstory_id") ? Convert.ToInt32 (data["gstory_id"]) : gstoryId ;
		timeSaleLimit = data.ContainsKey ("time_sale_limit") ? (string)data["time_sale_limit"] : timeSaleLimit ;
		nowTime = data.ContainsKey ("now_time") ? (string)data["now_time"] : nowTime ;
		titleId = data.ContainsKey ("title_id") ? Convert.ToInt32 (data["title_id"]) : titleId ;
		chapterName = data.ContainsKey ("chapter_name") ? (string)data["chapter_name"] : chapterName ;
		gstoryName = data.ContainsKey ("gstory_name") ? (string)data["gstory_name"] : gstoryName ;
		isAutoViewFlag = data.ContainsKey("auto_popup_flag")? Convert.ToBoolean(data ["auto_popup_flag"]) : isAutoViewFlag ;
	}
}

/// <summary>
/// クーポンDTO
/// </summary>
public class CouponSaleCheckDto
{
	private int mGetItemId;
	private int couponType;
	private string name;
	private int count;
	private string startDate;
	private string endDate;
	private string imageUrl;
	
	DateTime nowDate = DateTime.Now;
	
	public CouponSaleCheckDto (IDictionary<string, object> data)
	{
		mGetItemId = Convert.ToInt32(data["m_get_item_id"]);
		couponType = Convert.ToInt32(data["coupon_type"]);
		name = (string)data ["name"];
		count = Convert.ToInt32(data["count"]);
		// nowDate is captured when the object is created, so a zero start date from the server
		// becomes that moment in DateTime.ToString() form, whose format follows the current
		// culture.
		startDate = (string)data ["start_date"] == "0000-00-00 00:00:00"?nowDate.ToString():(string)data ["start_date"];
		endDate = (string)data ["end_date"];
		imageUrl = (string)data ["image_url"];
	}
	
	/// <summary>
	///  クーポンid
	/// </summary>
	public int MGetItemId
	{
		get {return mGetItemId;}
	}
	
	/// <summary>
	/// クーポンタイプ
	/// </summary>
	public int CouponType
	{
		get {return couponType;}
	}
	
	/// <summary>
	/// クーポン名
	/// </summary>
	public string Name
	{
		get {return name;}
	}
	
	/// <summary>
	/// 数
	/// </summary>
	public int Count
	{
		get {return count;}
	}
	
	/// <summary>
	/// 開始日時
	/// </summary>
	public string StartDate
	{
		get {return startDate;}
	}
	
	/// <summary>
	/// 終了日
	/// </summary>
	public string EndDate
	{
		get {return endDate;}
	}
	
	/// <summary>
	/// ImageUrl
	/// </summary>
	public string ImageUrl
	{
		get {return MasterDao.SetPathUrl(imageUrl, MasterDao.KEY.m_coupon, MasterDao.SUB_KEY.image_file_name, 0, 0, 0);}
	}
}
