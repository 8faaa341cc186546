/*
 * Loads the player's campaign titles and coupons from the campaign title web API once and caches
 * them in static fields. Using skips the request while isDone is set. Otherwise it clears both
 * collections, waits for the reply a frame at a time, then fills a map from title ID to its
 * campaign entries, a coupon list and the ustock_latest_date value. It sets isDone only when
 * parsing finishes. GetCurrentTitleList and GetHistoryTitleList reduce each title to one date
 * string, chosen by flags and sort order, while GetDtoCurrentList and GetDto look up a single
 * title or coupon. Reset clears the flag so the next Using fetches again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class CampaignTitleListDao {
	public static IDictionary<int ,IList<CampaignTitleListDto>> campaignDataDic;	//キャンペーン情報ディクショナリ
	private static IList<CouponListDto> couponDataDic;								//クーポン情報リスト
	private static string ustockLatestDate;											// Uストックの新着（上限チェック）
	private static string itemLatestDate;											// アイテムの新着（上限チェック）
	private static bool isDone = false;
	
	//----------------------------------------------------------------------
	// キャンペーンタイトルリストの取得
	//
	// < 更新日 >
	// 2019/05/06
	//----------------------------------------------------------------------
	public static  IEnumerator Using() {
		// After one successful parse, later calls return at once with the cached data until Reset
		// clears the flag; an empty or failed reply leaves the flag false, so the next call
		// retries.
		if (isDone) {
			yield break;
		}
		//データ受け取り用変数初期化
		campaignDataDic = new Dictionary<int ,IList<CampaignTitleListDto>>();
		couponDataDic = new List<CouponListDto>();
		
		//webAPI
		string				responseData			= string.Empty;				//API応答のJSON文字列格納用
		IEnumerator			process					= CommonWebRequest.Api("/api/get_campaign_title_api.php", null, (response) => {
			responseData = response;
		});

		// Runs the request to its end, one frame per step, before the reply is read.
		while(process.MoveNext()){
			yield return null;
		}
		if (string.IsNullOrEmpty(responseData)) {
			//webAPIにてエラーが返ってきた場合の処理は戻り値処理などで対応してください
			yield break;
		}
		IDictionary<string, object>		responseDataDic			= MiniJson.Deserialize(responseData)	as IDictionary<string, object>;
		try{
			// Keys are matched by name, so their order in the reply does not matter and unknown
			// keys are ignored.
			foreach (KeyValuePair<string, object> dataDic in responseDataDic) {
				if (dataDic.Key == "campaign_list") {
					if (dataDic.Value != null){
						//IDictionary型にキャスト
						IDictionary<string, object> listValue = dataDic.Value as IDictionary<string, object>;
						IList<int> idList = new List<int>();

						//Dictionaryの要素数分回す
						foreach (KeyValuePair<string, object> data in listValue) {
							idList.Add(Int32.Parse(data.Key));
							//IList型にキャスト
							IList keyValue = data.Value as IList;
							//リストの要素数分回す
							List<CampaignTitleListDto> campaignList = new List<CampaignTitleListDto>(keyValue.Count);
				  			foreach (IDictionary<string, object> c_data in keyValue) {
								campaignList.Add(new CampaignTitleListDto(c_data));
							}
							// Keyed by the parsed title ID, so {"3": [a, b]} is stored as 3 mapped
							// to a List of two entries in reply order; Add throws
							// ArgumentException if two keys parse to the same number.
							campaignDataDic.Add(Int32.Parse(data.Key), campaignList);
						}

					}
				} else if (dataDic.Key == "coupon_list") {
					if (dataDic.Value != null) {
						IList listValue = dataDic.Value as IList;
						// Coupons keep reply order, and GetDto returns the first match, so this
						// order decides which of two coupons with the same ID is found.
						foreach (IDictionary<string, object> data in listValue) {
							CouponListDto CouponDto = new CouponListDto(data);
							couponDataDic.Add(CouponDto);
						}
					}
				} else if (dataDic.Key == "ustock_latest_date" ) {
					if (dataDic.Value != null) {
						ustockLatestDate = (string)dataDic.Value;
					}
				}
			}
			// Reached only when the whole loop has finished; a KeyNotFoundException from a DTO
			// constructor skips it, so the partly filled collections are kept but the next Using
			// call fetches again.
			isDone = true;
		} catch (KeyNotFoundException e){
			Debug.LogError("キャンペーンデータ取得失敗（インターフェースが異なる）");
			Debug.LogError(e.StackTrace);
		}
	}
	
	//データ取得処理１
	//----------------------------------------------------------------------
	// < 更新日 >
	// 2019/05/08
	//----------------------------------------------------------------------
	public static  IDictionary<int ,IList<CampaignTitleListDto>> CampaignDataDic{
		// init makes this return an empty dictionary, not null, before any fetch; otherwise it
		// returns the cache itself.
		get{
			init();
			return campaignDataDic;
		}
	}

	//データ取得処理２
	//----------------------------------------------------------------------
	// < 更新日 >
	// 2019/05/08
	//----------------------------------------------------------------------
	public static IList<CouponListDto> CouponDataDic {
		get {
			init();
			return couponDataDic;
		}
	}

	//データ取得処理３
	//----------------------------------------------------------------------
	// < 更新日 >
	// 2019/10/18　V6.2.0
	//----------------------------------------------------------------------
	public static string UstockLatestDate {
		// Null until a reply carrying ustock_latest_date has been parsed.
		get {
			return ustockLatestDate;
		}
	}

	//データ取得処理４
	//----------------------------------------------------------------------
	// < 更新日 >
	// 2019/10/18　V6.2.0
	//----------------------------------------------------------------------
	public static string ItemLatestDate {
		get {
			return itemLatestDate;
		}
	}

	//data取得
	//----------------------------------------------------------------------
	// < 更新日 >
	// 2019/05/15
	//----------------------------------------------------------------------
	public static IDictionary<int, string> GetCurrentTitleList(int dateFrag = 0) {
		//リリースフラグが0(開催中)のデータ取得
		IDictionary<int, string> getDto = new Dictionary<int, string>();

		// Reads the raw field, not CampaignDataDic, so it returns null instead of an empty result
		// when nothing has been loaded or initialized.
		if (campaignDataDic == null) {
			return null;
		}

		foreach (KeyValuePair<int, IList<CampaignTitleListDto>>  data in campaignDataDic) {
			List<CampaignTitleListDto> dataList =  null;
			// Using always stores List instances, so this cast holds for any data it loaded.
			dataList =  (List<CampaignTitleListDto>)data.Value;

			List<CampaignTitleListDto> valueDto = new List<CampaignTitleListDto>();
			//利用可かつリリースフラグが0のデータのみ配列内に保存
			foreach(CampaignTitleListDto viewDto in dataList) {
				// Current entries are those with EnableFlag 1 and ReleaseFlag 0; a title with none
				// of them is left out of the result.
				if (viewDto.EnableFlag == 1 && viewDto.ReleaseFlag == 0) {
					valueDto.Add(viewDto);
				}
			}
			if ( valueDto.Count != 0 ) {
				if (dateFrag == 0) {
					//開始日から新しい順でソート（降順）
					valueDto.Sort(delegate (CampaignTitleListDto a, CampaignTitleListDto b) {return string.Compare(a.StartDate, b.StartDate);});
					valueDto.Reverse();
					getDto.Add(Convert.ToInt32(data.Key), valueDto[0].StartDate);
				} else {
					//終了日から古い順でソート（昇順）
					valueDto.Sort(delegate (CampaignTitleListDto a, CampaignTitleListDto b) { return string.Compare(a.EndDate, b.EndDate); });
					getDto.Add(Convert.ToInt32(data.Key), valueDto[0].EndDate);
				}
			}
		}
		return getDto;
	}

	//終了済みデータ取得
	//----------------------------------------------------------------------
	// < 更新日 >
	// 2019/05/15
	//----------------------------------------------------------------------
	public static IDictionary<int, string> GetHistoryTitleList() {
		//リリースフラグが1のデータ取得
		IDictionary<int, string> getDto = new Dictionary<int, string>();

		// Iterates the raw field with no null check, so Using or a CampaignDataDic read must have
		// run first.
		foreach (KeyValuePair<int, IList<CampaignTitleListDto>> data in campaignDataDic) {
			List<CampaignTitleListDto> dataList = null;
			dataList = (List<CampaignTitleListDto>)data.Value;

			List<CampaignTitleListDto> valueDto = new List<CampaignTitleListDto>();
			//リリースフラグが1のデータのみ配列内に保存
			foreach (CampaignTitleListDto viewDto in dataList) {
				// Only ReleaseFlag 1 is tested here; EnableFlag is ignored, unlike in the current
				// list.
				if (viewDto.ReleaseFlag == 1) {
					valueDto.Add(viewDto);
				}
			}
			if (valueDto.Count != 0) {
				//獲得日時から新しい順でソート（降順）
				valueDto.Sort(delegate (CampaignTitleListDto a, CampaignTitleListDto b) { return string.Compare(a.GetDate, b.GetDate); });
				valueDto.Reverse();
				getDto.Add(Convert.ToInt32(data.Key), valueDto[0].GetDate);
			}
		}
		return getDto;
	}

	//data取得
	//----------------------------------------------------------------------
	// < 更新日 >
	// 2019/05/13
	//----------------------------------------------------------------------
	public static IList<CampaignTitleListDto> GetDtoCurrentList(int titleId) {
		// Returns the cached list itself when the title exists, not a copy, or a new empty list
		// otherwise; campaignDataDic must be non-null, since ContainsKey is called on it directly.
		IList<CampaignTitleListDto> getDto = new List<CampaignTitleListDto>();
		//Dictionary内のKeyがtitleIdと一致
		if (campaignDataDic.ContainsKey(titleId)) {
			getDto = (IList <CampaignTitleListDto>)campaignDataDic[titleId];
		}
		return getDto;
	}

	//data取得
	//----------------------------------------------------------------------
	// < 更新日 >
	// 2019/05/19
	//----------------------------------------------------------------------
	public static CouponListDto GetDto(int getItemId) {
		if (CouponDataDic == null) { 
			return null;
		}

		// Linear search that returns the first coupon whose CouponGetItemId matches, or null when
		// none does.
		foreach( CouponListDto data in CouponDataDic) {
			if (data.CouponGetItemId == getItemId) {
				return data;
			}
		}

		return null;
	}

	private static void init() {
		if (campaignDataDic == null) {
			campaignDataDic = new Dictionary<int ,IList<CampaignTitleListDto>>();
		}
		if (couponDataDic == null) {
			couponDataDic = new List<CouponListDto>();
		}
	}
	
//----------------------------------------------------------------------
	/// <summary>
	/// 	退会、ログアウト時に取得済みフラグを初期化
	/// </summary>
	/// 
	/// < 作成日 >
	/// 2019/05/20　V4
	///----------------------------------------------------------------------
	public static void Reset() {
		// Only the flag is cleared; the cached collections and dates stay readable until the next
		// Using replaces them.
		isDone = false;
	}

}

public class CampaignTitleListDto {
	private int campaignId;				//キャンペーンID
	private int titleId;				//キャンペーンタイトル
	private string name;				//キャンペーン名
	private int enableFlag;				//利用可
	private int releaseFlag;			//公開開始済みフラグ
	private string startDate;			//キャンペーン開始日
	private string endDate;				//キャンペーン終了日
	private string getDate;				//獲得日時

    #region Constructor
    /// <summary>
    /// A null dictionary leaves the ids and flags at zero and the strings null; otherwise every key
    /// must be present, and the four text fields must hold strings or null, since a direct cast of
    /// another type throws InvalidCastException.
    /// </summary>
    public CampaignTitleListDto(IDictionary<string, object> data) {
        if (data != null) {
			campaignId = Convert.ToInt32(data["campaign_id"]);
			titleId = Convert.ToInt32(data["title_id"]);
			name = (string)data["name"];
			enableFlag = Convert.ToInt32(data["enable_flag"]);
			releaseFlag = Convert.ToInt32(data["release_flag"]);
			startDate = (string)data["start_date"];
			endDate = (string)data["end_date"];
			getDate = (string)data["get_date"];

        }	
	}
    #endregion

	//get initialize キャンペーンID
	public int CampaignId { get { return campaignId; } }
	
	//get initialize キャンペーンタイトル
	public int TitleId { get { return titleId; } }
	
	//get initialize キャンペーン名
	public string Name { get { return name; } }
	
	//get initialize 利用可
	public int EnableFlag { get { return enableFlag; } }
	
	//get initialize 公開開始済みフラグ
	public int ReleaseFlag { get { return releaseFlag; } }
	
	//get initialize キャンペーン開始日
	public string StartDate { get { return startDate; } }
	
	//get initialize キャンペーン終了日
	public string EndDate { get { return endDate; } }
	
	//get initialize 獲得日時
	public string GetDate { get { return getDate; } }
}

public class CouponListDto {
	private int couponGetItemId;		//クーポンキャンペーン所持ID
	private int count;					//クーポン所持数
	private string getDate;				//獲得日時
	private string name;				//クーポン名
	private string startDate;			//クーポン開始日
	private string endDate;				//クーポン終了日
	private bool expiredFlag;			//期限切れフラグ
	private int couponType;				//クーポンタイプ
	private string caption;				//内容
	private string imageUrl;			//クーポン画像

    #region Constructor
    public CouponListDto(IDictionary<string, object> data) {
        if (data != null) {
			couponGetItemId = Convert.ToInt32(data["m_get_item_id"]);
			count = Convert.ToInt32(data["count"]);
			getDate = (string)data["get_latest_date"];
			name = (string)data["name"];
			// A start_date of all zeros is replaced with the construction time, formatted by
			// DateTime.ToString in the current culture rather than in the reply's format.
			startDate = (string)data["start_date"] == "0000-00-00 00:00:00" ? nowDate.ToString() : (string)data["start_date"];
			endDate = (string)data["end_date"];
			// Expiry is fixed at construction by comparing the local time then with end_date as
			// read by DateTime.Parse; a coupon that passes its end date later keeps false until
			// the list is reloaded.
			expiredFlag = (nowDate > DateTime.Parse((string)data["end_date"]) ? true : false);
			couponType = Convert.ToInt32(data["coupon_type"]);
			caption = (string)data["caption"];
			imageUrl = (string)data["image_url"];
        }	
	}
    #endregion

	//get initialize クーポンキャンペーン所持ID
	public int CouponGetItemId { get { return couponGetItemId; } }
	
	//get initialize クーポン所持数
	public int Count { get { return count; } }
	
	//get initialize 獲得日時
	public string GetDate { get { return getDate; } }
	
	//get initialize クーポン名
	public string Name { get { return name; } }
	
	//get initialize クーポン開始日
	public string StartDate { get { return startDate; } }
	
	//get initialize クーポン終了日
	public string EndDate { get { return endDate; } }
	
	//get initialize 期限切れフラグ
	public bool ExpiredFlag { get { return expiredFlag; } }
	
	//get initialize クーポンタイプ
	public int CouponType { get { return couponType; } }
	
	//get initialize 内容
	public string Caption { get { return caption; } }
	
	//get initialize クーポン画像
	public string ImageUrl {
		get {
			// The stored value is passed through MasterDao.SetPathUrl with the coupon master keys
			// on every read, and the raw value is never exposed.
			return MasterDao.SetPathUrl(imageUrl, MasterDao.KEY.m_coupon, MasterDao.SUB_KEY.image_file_name);
		}
	}
	
	/// <summary>
	/// Field initializers run before the constructor body, so nowDate already holds the creation
	/// time when the constructor reads it, even though it is declared last.
	/// </summary>
	private DateTime nowDate = DateTime.Now;
}
