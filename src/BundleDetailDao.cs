/*
 * Fetches bundle exchange details from the bundle detail web API and keeps them in static fields
 * for later reads. Using is a coroutine that clears every collection, runs the request one frame
 * at a time, then parses the JSON reply. The reply fills a BundleItemInfoDto, a list of
 * BundleItemDto, an int-to-int map and four dictionaries of ClosetItemDto keyed by item ID. The
 * static properties return those fields. All of them except BundleItemInfo go through init, so
 * they give an empty collection rather than null even before Using has run. Data from one call
 * stays until the next call to Using replaces it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class BundleDetailDao {
	public static bool isDone = false;
	
	//データ受け取り用変数用意
	private static BundleItemInfoDto bundleItemInfo;
	private static IDictionary<int,int> getItemGstoryDic;
	private static IList<BundleItemDto> bundleItemList;
	private static IDictionary<int,ClosetItemDto> dressDic;
	private static IDictionary<int,ClosetItemDto> commentPackDic;
	private static IDictionary<int,ClosetItemDto> bgImageDic;
	private static IDictionary<int,ClosetItemDto> bgmDic;

	// 交換アイテム取得タイプ定数
	public const int GET_ITEM_TYPE_GSTORY = 1;		// ストーリー
	public const int GET_ITEM_TYPE_BGM = 8;			// BGM
	public const int GET_ITEM_TYPE_ROOM_CHARA = 15;	// キャラ
	public const int GET_ITEM_TYPE_ROOM_DRESS = 16;	// 服
	public const int GET_ITEM_TYPE_ROOM_COMMENT = 17;	// 台詞
	public const int GET_ITEM_TYPE_ROOM_BG_IMAGE = 18;	// 背景


	//----------------------------------------------------------------------
	// バンドル詳細情報の取得
	//
	// < 更新日 >
	// 2019/05/06
	//----------------------------------------------------------------------
	public static  IEnumerator Using(Dictionary<string, object> sendDic = null) {

		//データ受け取り用変数初期化
		bundleItemInfo = null;
		// Each call starts from fresh, empty collections, so a failed or partial reply never mixes
		// with data from an earlier bundle.
		bundleItemList = new List<BundleItemDto>();
		getItemGstoryDic = new Dictionary<int,int>();
		dressDic = new Dictionary<int,ClosetItemDto>();
		commentPackDic = new Dictionary<int,ClosetItemDto>();
		bgImageDic = new Dictionary<int,ClosetItemDto>();
		bgmDic = new Dictionary<int,ClosetItemDto>();
		
		//webAPI
		string				responseData			= string.Empty;				//API応答のJSON文字列格納用
		// The callback stores the raw reply text; if it never runs, responseData stays empty and
		// the check below ends the coroutine.
		IEnumerator			process					= CommonWebRequest.Api("/api/bundle_detail_api.php", sendDic, (response) => {
			responseData = response;
		});

		// Steps the request enumerator to its end, yielding one frame per step, so parsing starts
		// only after the request has finished; callers must run Using as a coroutine, or step it
		// themselves, for any data to load.
		while(process.MoveNext()){
			yield return null;
		}
		// An empty or failed reply ends the call with the collections already reset to empty,
		// and bundleItemInfo reset to null.
		if (string.IsNullOrEmpty(responseData)) {
			//webAPIにてエラーが返ってきた場合の処理は戻り値処理などで対応してください
			yield break;
		}
		// Any reply that is not a JSON object leaves every collection in its reset state, and
		// bundleItemInfo null.
		IDictionary<string, object>		responseDataDic			= MiniJson.Deserialize(responseData)	as IDictionary<string, object>;
		// Only KeyNotFoundException is caught, which the DTO constructors throw when an entry
		// lacks a field; it is logged and parsing stops there, so sections handled before the
		// failure stay filled and the rest stay empty.
		try{
			if (responseDataDic != null) {
				// A bundle_info entry that is missing or null leaves bundleItemInfo null, which
				// readers of BundleItemInfo must handle.
				if (responseDataDic.ContainsKey("bundle_info") && responseDataDic["bundle_info"] != null) {
					IDictionary<string, object> listValue = responseDataDic["bundle_info"] as IDictionary<string, object>;
					bundleItemInfo = new BundleItemInfoDto(listValue);
				}
				// The reset list is replaced with one sized to the reply, and entries are added in
				// reply order.
				if (responseDataDic.ContainsKey("bundle_item_list") && responseDataDic["bundle_item_list"] != null) {
					//リストの場合はIList→Dictionaryの順でデータを受け取る
					//IList型にキャスト
					IList listValue = responseDataDic["bundle_item_list"] as IList;
					//Dictionaryの要素数分回す
					bundleItemList = new List<BundleItemDto>(listValue.Count);
					foreach (IDictionary<string, object> data in listValue) {
						bundleItemList.Add(new BundleItemDto(data));
					}
				}
				// The object's string keys and values are both converted to int, so a reply of
				// {"12": 3} yields the entry 12 mapped to 3.
				if (responseDataDic.ContainsKey("gstory_list") && responseDataDic["gstory_list"] != null) {
					IDictionary<string, object> listValue = responseDataDic["gstory_list"] as IDictionary<string, object>;
					//Dictionaryの要素数分回す
					foreach (KeyValuePair<string, object> data in listValue) {
						getItemGstoryDic.Add(Convert.ToInt32(data.Key), Convert.ToInt32(data.Value));
					}
				}

				// A later entry with the same GetItemId overwrites an earlier one, because the
				// indexer is used rather than Add; the three lists below follow the same rule.
				if (responseDataDic.ContainsKey("dress_list") && responseDataDic["dress_list"] != null) {
					IList listValue = responseDataDic["dress_list"] as IList;
					foreach (IDictionary<string, object> data in listValue) {
						ClosetItemDto dressDto = new ClosetItemDto(data);
						dressDic[dressDto.GetItemId] = dressDto;
					}
				}
				
				if (responseDataDic.ContainsKey("comment_pack_list") && responseDataDic["comment_pack_list"] != null) {
					IList listValue = responseDataDic["comment_pack_list"] as IList;
					foreach (IDictionary<string, object> data in listValue) {
						ClosetItemDto commentDto = new ClosetItemDto(data);
						commentPackDic[commentDto.GetItemId] = commentDto;
					}
				}
				
				if (responseDataDic.ContainsKey("bg_image_list") && responseDataDic["bg_image_list"] != null) {
					IList listValue = responseDataDic["bg_image_list"] as IList;
					foreach (IDictionary<string, object> data in listValue) {
						ClosetItemDto bgDto = new ClosetItemDto(data);
						bgImageDic[bgDto.GetItemId] = bgDto;
					}
				}
				
				if (responseDataDic.ContainsKey("bgm_list") && responseDataDic["bgm_list"] != null) {
					IList listValue = responseDataDic["bgm_list"] as IList;
					foreach (IDictionary<string, object> data in listValue) {
						ClosetItemDto bgMDto = new ClosetItemDto(data);
						bgmDic[bgMDto.GetItemId] = bgMDto;
					}
				}
	        }
		}catch (KeyNotFoundException e){
			Debug.LogError("データ取得失敗（インターフェースが異なる）");
			Debug.LogError(e.StackTrace);
		}
	}
	
	//データ取得処理１
	//----------------------------------------------------------------------
	// < 更新日 >
	// 2019/05/08
	//----------------------------------------------------------------------
	public static BundleItemInfoDto BundleItemInfo {
		// Not routed through init, so this returns null until a reply containing bundle_info has
		// been parsed, and again after any later Using call resets it.
		get {
			return bundleItemInfo;
		}
	}

	// データ取得処理２
	//----------------------------------------------------------------------
	// < 更新日 >
	// 2019/05/08
	//----------------------------------------------------------------------
	public static IDictionary<int,int>GetItemGstoryDic {
		// init only replaces null fields; once Using has run it returns the parsed collection
		// itself, so a change made by one caller is seen by every other reader.
		get {
			init();
			return getItemGstoryDic;
		}
	}

	// データ取得処理３
	//----------------------------------------------------------------------
	// < 更新日 >
	// 2019/05/08
	//----------------------------------------------------------------------
	public static IList<BundleItemDto> BundleItemList {
		get {
			init();
			return bundleItemList;
		}
	}

	//データ取得処理４
	//----------------------------------------------------------------------
	// < 更新日 >
	// 2019/05/08
	//----------------------------------------------------------------------
	public static IDictionary<int,ClosetItemDto> DressDic {
		get{
			init();
			return dressDic;
		}
	}

	//データ取得処理５
	//----------------------------------------------------------------------
	// < 更新日 >
	// 2019/05/08
	//----------------------------------------------------------------------
	public static IDictionary<int, ClosetItemDto> CommentPackDic {
		get {
			init();
			return commentPackDic;
		}
	}

	//データ取得処理６
	//----------------------------------------------------------------------
	// < 更新日 >
	// 2019/05/08
	//----------------------------------------------------------------------
	public static IDictionary<int, ClosetItemDto> BgImageDic {
		get {
			init();
			return bgImageDic;
		}
	}

	//データ取得処理７
	//----------------------------------------------------------------------
	// < 更新日 >
	// 2019/05/08
	//----------------------------------------------------------------------
	public static IDictionary<int, ClosetItemDto> BgmDic {
		get {
			init();
			return bgmDic;
		}
	}

	/// <summary>
	/// Replaces any null collection with an empty one, so the getters never return null even when
	/// read before Using has run.
	/// </summary>
	private static void init() {
		if (getItemGstoryDic == null) {
			getItemGstoryDic = new Dictionary<int,int>();
		}
		if (bundleItemList == null) {
			bundleItemList = new List<BundleItemDto>();
		}
		if (dressDic == null) {
			dressDic = new Dictionary<int, ClosetItemDto>();
		}
		if (commentPackDic == null) {
			commentPackDic = new Dictionary<int, ClosetItemDto>();
		}
		if (bgImageDic == null) {
			bgImageDic = new Dictionary<int, ClosetItemDto>();
		}
		if (bgmDic == null) {
			bgmDic = new Dictionary<int, ClosetItemDto>();
		}
	}

	public static void Reset() {
	}
}

//バンドル詳細情報
public class BundleItemDto {
	private	int bundleGetItemId;				//バンドル交換ID
	private	int bundleId;						//バンドルID
	private	int getItemId;						//交換アイテムID
	private	int getItemCategoryType;			//交換アイテムカテゴリタイプ
	private	int sort;							//ソート

    #region Constructor
    /// <summary>
    /// A null dictionary leaves every field at zero; otherwise each of the five keys must be
    /// present, or the indexer throws KeyNotFoundException, which Using catches.
    /// </summary>
    public BundleItemDto(IDictionary<string, object> data) {
        if (data != null) {
			bundleGetItemId = Convert.ToInt32(data["bgiid"]);
			bundleId = Convert.ToInt32(data["bid"]);
			getItemId = Convert.ToInt32(data["giid"]);
			getItemCategoryType = Convert.ToInt32(data["gict"]);
			sort = Convert.ToInt32(data["sort"]);
        }	
	}
    #endregion

	//get initialize バンドル交換ID
	public int BundleGetItemId { get { return bundleGetItemId; } }

	//get initialize バンドルID
	public int BundleId { get { return bundleId; } }

	//get initialize 交換アイテムID
	public int GetItemId { get { return getItemId; } }

	//get initialize 交換アイテムカテゴリタイプ
	public int GetItemCategoryType { get { return getItemCategoryType; } }

	//get initialize ソート
	public int Sort { get { return sort; } }
}

//バンドル交換情報
public class BundleItemInfoDto {
	private int bundleExchangeItemId;	// バンドル交換アイテムID
	private int bundleExchangeType;	// バンドル交換タイプ
	private int resultStatus;			// 処理結果
	private int defaultBeforePoint;	// 標準交換前価格
	private int defaultAfterPoint;		// 標準交換後価格
	private int bundleBeforePoint;		// バンドル交換前価格
	private int bundleAfterPoint;		// バンドル交換後価格
	private int bundleDiffPoint;		// バンドル差分価格

	/// <summary>
	/// Unlike BundleItemDto there is no null check here; each of the eight keys must be present,
	/// and a missing one throws KeyNotFoundException, which ends parsing in Using.
	/// </summary>
	public BundleItemInfoDto(IDictionary<string, object> data) {
		bundleExchangeItemId = Convert.ToInt32(data["bundle_exchange_item_id"]);
		bundleExchangeType = Convert.ToInt32(data["bundle_exchange_type"]);
		resultStatus = Convert.ToInt32(data["result_status"]);
		defaultBeforePoint = Convert.ToInt32(data["default_before_point"]);
		defaultAfterPoint = Convert.ToInt32(data["default_after_point"]);
		bundleBeforePoint = Convert.ToInt32(data["need_user_before_point"]);
		bundleAfterPoint = Convert.ToInt32(data["need_user_after_point"]);
		bundleDiffPoint = Convert.ToInt32(data["diff_point"]);
	}

	//取得　交換アイテムID
	public int BundleExchangeItemId { get { return bundleExchangeItemId; } }

	//取得　交換アイテムタイプ
	public int BundleExchangetype { get { return bundleExchangeType; } }

	//取得　処理結果
	public int ResultStatus { get { return resultStatus; } }

	//取得　標準交換前価格
	public int DefaultBeforePoint { get { return defaultBeforePoint; } }

	//取得　標準交換後価格
	public int DefaultAfterPoint { get { return defaultAfterPoint; } }

	//取得　バンドル交換前価格
	public int BundleBeforePoint { get { return bundleBeforePoint; } }

	//取得　バンドル交換後価格
	public int BundleAfterPoint { get { return bundleAfterPoint; } }

	//取得　バンドル差分価格
	public int BundleDiffPoint { get { return bundleDiffPoint; } }

}
