/*
 * Loads purchased bookshelf stories page by page and caches each page in StockDic under a key
 * built from title, sort type and offset. Using serves a cached page when one exists; otherwise it
 * calls the purchased API, fills purchaseStoryList and stores it. GetPreviousStockData joins
 * cached pages back together from offset zero, and CleartStockData empties the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

	public class BookshelfPurchasedDao
	{
	public const int LIMIT_ROW_COUNT = 36;
		public static Dictionary<string, IList<BookshelfDto>> StockDic;

		private static IList<BookshelfDto> purchaseStoryList;

		public static IList<BookshelfDto> PurchaseStoryList {
			get {
			init ();

				return purchaseStoryList;
			}
		}

		private static void init ()
		{
			if (purchaseStoryList == null) {
				purchaseStoryList = new List<BookshelfDto> ();
			}

			if (StockDic == null) {
				StockDic = new Dictionary<string, IList<BookshelfDto>> ();
			}
		}

		/**
	 	* 本棚システムのアイテム欄の初期表示
	 	* 本棚システムのアイテム欄を開いた際に利用。
	 	* 購入済みの中での並び替えの機能にも利用。
		*/
		public static IEnumerator Using (Dictionary<string, object> sendDic)
		{
			// The list is reset first, so the property reads empty while a request runs.
			purchaseStoryList = new List<BookshelfDto> ();
			IList<BookshelfDto> stock = new List<BookshelfDto> ();
			stock = GetStockData (sendDic);
			if (stock != null) {
				// A cache hit hands out the same list object that stays in the cache.
				purchaseStoryList = stock;
				yield break;
			}


			string responseData = string.Empty;

			IEnumerator process = CommonWebRequest.Api ("/api/bookshelf_purchased_api.php", sendDic, response => {
				responseData = response;
			});
			while (process.MoveNext ()) {
				yield return null;
			}

			if (string.IsNullOrEmpty (responseData)) {
				yield break;
			}

			IDictionary<string, object> responseDataDic = MiniJson.Deserialize (responseData) as Dictionary<string, object>;

			foreach (KeyValuePair<string, object> purchaseStoryPair in responseDataDic) {
				if (purchaseStoryPair.Key == "bookshelf_purchase") {
					if (purchaseStoryPair.Value != null) {
						// This local shadows the static field, which is why the next lines use the
						// class-qualified name; outside this block the name refers to the field
						// again.
						IList purchaseStoryList = purchaseStoryPair.Value as IList;

						BookshelfPurchasedDao.purchaseStoryList = new List<BookshelfDto> (purchaseStoryList.Count);
						foreach (IDictionary<string, object> purchaseStory in purchaseStoryList) {
							BookshelfPurchasedDao.purchaseStoryList.Add (new BookshelfDto (purchaseStory));
						}
					} else {
						purchaseStoryList = new List<BookshelfDto> ();
					}
					SetStockData (sendDic, purchaseStoryList);
				}
			}
		}


	public static void SetStockData(Dictionary<string,object> dic,IList<BookshelfDto> response){
		string key = ConvertKey (dic);
		if (StockDic == null) {
			StockDic = new Dictionary<string, IList<BookshelfDto>> ();
		}
		// The first list stored for a key is kept, and later ones are ignored.
		if(!StockDic.ContainsKey(key)){
			StockDic [key] = response;
		}
	}

	public static IList<BookshelfDto> GetStockData(Dictionary<string,object> dic){
		string key = ConvertKey (dic);
		if (string.IsNullOrEmpty (key)) {
			return null;
		}

		if (StockDic != null && StockDic.ContainsKey (key)) {
			// Only values that are List<BookshelfDto> are returned; anything else counts as a
			// miss.
			List<BookshelfDto> retList = StockDic [key] as List<BookshelfDto>;
			if (retList != null) {
				return retList;
			}
		}
		return null;
			
		}

	/**
	 * 次のページの対象データを取得する * 
	 * バグ防止の為に一つ前のデータを取得し直す処理が走る
	 * 
	 */
	public static IList<BookshelfDto> GetPreviousStockData(int titleId,int currentSort,int offset){
		List<BookshelfDto> dtoList = new List<BookshelfDto> ();
		Dictionary<string,object> cacheKeyDic = new Dictionary<string, object> ();
		// With offset 72 and 36 rows per page, this reads the pages at offsets 0, 36 and 72,
		// stopping at the first missing or empty page.
		int loopCount = (offset / LIMIT_ROW_COUNT) + 1;
		for (int i = 0; i < loopCount; i++) {
			IList<BookshelfDto> dtoData = new List<BookshelfDto> ();
			int newOffset = LIMIT_ROW_COUNT * i;
			cacheKeyDic.Add ("m_title_id", titleId);
			cacheKeyDic.Add ("offset", newOffset);
			cacheKeyDic.Add ("sort_type", currentSort);
			dtoData= GetStockData (cacheKeyDic);
			if (dtoData != null && dtoData.Count > 0) {
				dtoList.AddRange (dtoData);
				// Clearing is needed because Add throws on a key that is already present in the
				// next pass.
				cacheKeyDic.Clear ();
			} else {
				break;
			}
		}
		return dtoList;
	}


		public static void CleartStockData ()
		{
			init ();
			StockDic.Clear ();
		}

	private static string ConvertKey(Dictionary<string,object> dic){
		// Without all three keys the key is empty, so GetStockData reports a miss. For example,
		// title 12, sort 1 and offset 36 give "12_1_36".
		if (!dic.ContainsKey ("m_title_id") || !dic.ContainsKey("sort_type") || !dic.ContainsKey("offset")) {
			return string.Empty;
		}
		var title = dic["m_title_id"].ToString();
		var sortType = dic["sort_type"].ToString ();
		var nextOffset = dic["offset"].ToString ();
		return string.Format("{0}_{1}_{2}",title,sortType,nextOffset);
	}
	}
