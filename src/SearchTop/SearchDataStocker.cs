/*
 * Caches search results per query so that pages already fetched need not be requested again. Each
 * query is keyed by its search words with all spaces removed, plus the sort and order type names.
 * Each key maps to a Stock that holds a separate growing list for titles, stories and characters.
 * AddCurrent reads the latest request and response from SearchResultDao and appends that page to
 * the matching category list, evicting one entry once 30 keys are held. The Get and range methods
 * then answer later requests from the cache, returning null when the requested page is not held.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace SearchTop {
	public class SearchDataStocker {

		/// <summary>
		/// Upper bound on cached queries; CheckCountMax removes one entry before a new key would go
		/// past it.
		/// </summary>
		private const int DIC_COUNT_MAX = 30;
		/// <summary>
		/// Maps a key built by ConvertKey to the cached results for all three categories of that
		/// query.
		/// </summary>
		public Dictionary<string,Stock> StockDic;

		//!< コンストラクタ
		public SearchDataStocker() {
			this.StockDic = new Dictionary<string, Stock> ();
		}

		/// <summary>
		/// Builds a text report of every cached key with each category's current page offset, page
		/// size and item names, then overwrites a file at a fixed path with it.
		/// </summary>
		public void Dump() {
			string log = string.Empty;
			log += "Dump Begin >>>>>>>>>>>\n";
			foreach(KeyValuePair<string,Stock> kvp in this.StockDic) {
				log += "-----" + kvp.Key + "------\n";
				log += "   title::::::::::::::::::\n";
				log += "       limi_min=" + kvp.Value.title.limit_min_current +
				",max=" + kvp.Value.title.limit_max_current + "\n";
				int i = 0;
				foreach(SearchResultDto.Title title in kvp.Value.title.list) {
					log += "           [" + i + "]" + title.name + "\n";
					++i;
				}
				log += "   story::::::::::::::::::\n";
				log += "       limi_min=" + kvp.Value.gstory.limit_min_current +
					",max=" + kvp.Value.gstory.limit_max_current + "\n";
				i=0;
				foreach(SearchResultDto.Gstory gstory in kvp.Value.gstory.list) {
					log += "           [" + i + "]" + gstory.name + "\n";
					++i;
				}
				log += "   chara::::::::::::::::::\n";
				log += "       limi_min=" + kvp.Value.chara.limit_min_current +
					",max=" + kvp.Value.chara.limit_max_current + "\n";
				i=0;
				foreach(SearchResultDto.Chara chara in kvp.Value.chara.list) {
					log += "           [" + i + "]" + chara.name + "\n";
					++i;
				}
			}
			log += "Dump End >>>>>>>>>>>\n";

			string path = "D:\\Projects\\Portal\\_UnityProj\\search\\unity\\dump.txt";
			File.WriteAllText(path,log);
		}


		/// <summary>
		/// Returns the whole Stock for the request's key only when the requested category already
		/// holds the page starting at limit_min, or that category had an empty response; otherwise
		/// returns null, which tells the caller the page must be fetched.
		/// </summary>
		public Stock Get(SearchResultDto.Send sendData) {
			string wk_key = ConvertKey(sendData.org_search_words,sendData.sort_type,sendData.order_type);
			if(!this.StockDic.ContainsKey(wk_key)) {
				return null;
			}

			Stock wk_stock = this.StockDic[wk_key];

			bool isGot = false;
			switch(sendData.category) {
			case SearchResultDto.Category.title:
				StockTitle title = wk_stock.title;
				if(title.isGot(sendData.limit_min)) { isGot = true; }
				break;
			case SearchResultDto.Category.gstory:
				StockGStory gstory = wk_stock.gstory;
				if(gstory.isGot(sendData.limit_min)) { isGot = true; }
				break;
			case SearchResultDto.Category.chara:
				StockChara chara = wk_stock.chara;
				if(chara.isGot(sendData.limit_min)) { isGot = true; }
				break;
			default:
				break;
			}

			if(isGot) {
				return wk_stock;
			} else {
				return null;
			}
		}

		/// <summary>
		/// Stores the response currently held in SearchResultDao under the key of the request in
		/// m_Send, so it relies on m_Send and m_Response describing the same search.
		/// </summary>
		public void AddCurrent() {

			SearchResultDto.Send sendData = SearchResultDao._Dto.m_Send;
			string key = ConvertKey(sendData.org_search_words,sendData.sort_type,sendData.order_type);

			// Eviction runs before the add, so the dictionary never grows past DIC_COUNT_MAX.
			CheckCountMax(key);

			if(!this.StockDic.ContainsKey(key)) {
				this.StockDic.Add(key,new Stock());
			}

			Stock currentStock = this.StockDic[key];

			switch(sendData.category) {
			case SearchResultDto.Category.title:
				StockTitle title = currentStock.title;
				List<SearchResultDto.Title> titleList = SearchResultDao._Dto.m_Response.title_list.list;
				// An empty or missing result marks the category as exhausted; isGot then reports
				// every later page as held, so no further requests are made for this key and
				// category.
				if(titleList == null || titleList.Count == 0) {
					title.isResultNull = true;
				} else {
					// Appends only when the requested offset is past the last held page, so a
					// response for a page already held is not added twice. Example: with 25 titles
					// held, limit_min_current is 20, so a response for offset 20 is skipped and
					// one for offset 30 is appended.
					if(!title.isGot(sendData.limit_min)) {
						title.list.AddRange(titleList);
					}
				}
				currentStock.title = title;
				break;
			case SearchResultDto.Category.gstory:
				StockGStory gstory = currentStock.gstory;
				List<SearchResultDto.Gstory> gstoryList = SearchResultDao._Dto.m_Response.gstory_list.list;
				if(gstoryList == null || gstoryList.Count == 0) {
					gstory.isResultNull = true;
				} else {
					if(!gstory.isGot(sendData.limit_min)) {
						gstory.list.AddRange(gstoryList);
					}
				}
				currentStock.gstory = gstory;
				break;
			case SearchResultDto.Category.chara:
				StockChara chara = currentStock.chara;
				List<SearchResultDto.Chara> charaList = SearchResultDao._Dto.m_Response.chara_list.list;
				if(charaList == null || charaList.Count == 0) {
					chara.isResultNull = true;
				} else {
					if(!chara.isGot(sendData.limit_min)) {
						chara.list.AddRange(charaList);
					}
				}
				currentStock.chara = chara;
				break;
			default:
				break;
			}

			this.StockDic[key] = currentStock;

		}
		/// <summary>
		/// Returns the full accumulated title list, not just the requested page, when Get finds
		/// that page held.
		/// </summary>
		public List<SearchResultDto.Title> GetTitleList(SearchResultDto.Send sendData) {
			Stock wk_stock = Get(sendData);
			if(wk_stock != null) {
				return wk_stock.title.list;
			}
			return null;
		}
		public List<SearchResultDto.Gstory> GetGStoryList(SearchResultDto.Send sendData) {
			Stock wk_stock = Get(sendData);
			if(wk_stock != null) {
				return wk_stock.gstory.list;
			}
			return null;
		}
		public List<SearchResultDto.Chara> GetCharaList(SearchResultDto.Send sendData) {
			Stock wk_stock = Get(sendData);
			if(wk_stock != null) {
				return wk_stock.chara.list;
			}
			return null;
		}
		/// <summary>
		/// Returns only the requested page: limit_min is the start index and limit_max is the item
		/// count passed to GetRange. A null request returns null.
		/// </summary>
		public List<SearchResultDto.Title> GetTitleListRange(SearchResultDto.Send sendData) {
			if(sendData == null) {
				return null;
			}
			string key = ConvertKey(sendData.org_search_words,sendData.sort_type,sendData.order_type);
			if(!this.StockDic.ContainsKey(key)) {
				return null;
			}
			Stock currentStock = this.StockDic[key];
			if(currentStock.title.isGot(sendData.limit_min)) {
				return currentStock.title.GetRange(sendData.limit_min,sendData.limit_max);
			}
			return null;
		}
		/// <summary>
		/// Story counterpart of GetTitleListRange, using the same start index and count.
		/// </summary>
		public List<SearchResultDto.Gstory> GetGStoryListRange(SearchResultDto.Send sendData) {
			string key = ConvertKey(sendData.org_search_words,sendData.sort_type,sendData.order_type);
			if(!this.StockDic.ContainsKey(key)) {
				return null;
			}
			Stock currentStock = this.StockDic[key];
			if(currentStock.gstory.isGot(sendData.limit_min)) {
				return currentStock.gstory.GetRange(sendData.limit_min,sendData.limit_max);
			}
			return null;
		}
		/// <summary>
		/// Character counterpart of GetTitleListRange, using the same start index and count.
		/// </summary>
		public List<SearchResultDto.Chara> GetCharaListRange(SearchResultDto.Send sendData) {
			string key = ConvertKey(sendData.org_search_words,sendData.sort_type,sendData.order_type);
			if(!this.StockDic.ContainsKey(key)) {
				return null;
			}
			Stock currentStock = this.StockDic[key];
			if(currentStock.chara.isGot(sendData.limit_min)) {
				return currentStock.chara.GetRange(sendData.limit_min,sendData.limit_max);
			}
			return null;
		}

		/// <summary>
		/// When the key is new and 30 keys are already held, removes the first key the dictionary
		/// enumeration yields; an existing key never causes eviction.
		/// </summary>
		private void CheckCountMax(string new_key) {
			if(!this.StockDic.ContainsKey(new_key) && this.StockDic.Count >= DIC_COUNT_MAX) {
				int i = 0;
				string wk_key = string.Empty;
				foreach(KeyValuePair<string,Stock> kvp in this.StockDic) {
					if(i == 0) {
						wk_key = kvp.Key;
						break;
					}
				}
				this.StockDic.Remove(wk_key);
			}
		}
		/// <summary>
		/// Builds the cache key by trimming, deleting ASCII and full-width spaces, then appending
		/// the sort and order enum names. Example: words " red cat" with sort name S and order name
		/// O give "redcatSO", so queries that differ only in spacing share one entry.
		/// </summary>
		private string ConvertKey(string search_words,SearchResultDto.SortType sortType,SearchResultDto.OrderType orderType) {
			string wk = search_words.Trim ();
			wk = wk.Replace(" ",string.Empty);
			wk = wk.Replace("　",string.Empty);
			wk = wk + sortType.ToString() + orderType.ToString();
			return wk;
		}

	}

	/// <summary>
	/// Cached results for one query key, with an independently paged list for each category.
	/// </summary>
	public class Stock {
		public StockTitle title;
		public StockGStory gstory;
		public StockChara chara;

		public Stock() {
			title = new StockTitle();
			gstory = new StockGStory();
			chara = new StockChara();
		}
	}

	//!< データ保持構造体
	public class StockData {
		/// <summary>
		/// Set when a response for this category came back empty; isGot then treats every offset as
		/// held.
		/// </summary>
		public bool isResultNull;

		public StockData() {}

		/// <summary>
		/// Start offset of the last page held, full or not. Examples: 0 to 10 items gives 0, 25 items
		/// gives (24/10)*10 = 20, 30 items gives 20.
		/// </summary>
		public int limit_min_current {
			get {
				if(this.list_count <= 0) {
					return 0;
				}
				//10件以下ならば0
				if(this.list_count <= 10) {
					return 0;
				}
				return ((this.list_count - 1) / 10) * 10;
			}
		}
		/// <summary>
		/// Page size; each page holds at most 10 items.
		/// </summary>
		public int limit_max_current { get { return 10; } }
		/// <summary>
		/// Offset of the page after the last held one. Example: 25 items gives 20 + 10 = 30.
		/// </summary>
		public int limit_min_next { get { return (this.limit_min_current + 10); } }
		public int limit_max_next { get { return 10; } }
		/// <summary>
		/// Each subclass overrides this to report its list size; the base value of 0 means a plain
		/// StockData never holds a page.
		/// </summary>
		public virtual int list_count { get { return 0; } }

		/// <summary>
		/// Decides whether the page starting at limit_min is already cached. Example: with 25 items
		/// limit_min_current is 20, so limit_min 20 returns true and limit_min 30 returns false; an
		/// empty list returns false unless isResultNull is set.
		/// </summary>
		public bool isGot(int limit_min) {
			if(this.isResultNull) {
				return true;
			}
			if(this.list_count == 0) {
				return false;
			}
			if(limit_min <= this.limit_min_current) {
				return true;
			} else {
				return false;
			}
		}
	}

	//!< StockTitle
	public class StockTitle : StockData {
		public List<SearchResultDto.Title> list;

		public StockTitle() {
			list = new List<SearchResultDto.Title>();
		}

		public override int list_count { get {
				return list.Count;
			}
		}

		/// <summary>
		/// Returns up to count items starting at index; when the request runs past the end it
		/// copies from index to the end instead of calling List.GetRange. Example: 25 items, index
		/// 20, count 10 gives 25 &lt;= 30, so items 20 to 24 are returned; an index at or past the
		/// end gives an empty list.
		/// </summary>
		public List<SearchResultDto.Title> GetRange(int index,int count) {
			if(list.Count <= (index + count)) {
				List<SearchResultDto.Title> wk_list = new List<SearchResultDto.Title>();
				for(int i = index; i < list_count; i++) {
					wk_list.Add(list[i]);
				}
				return wk_list;
			} else {
				return list.GetRange(index,count);
			}
		}
	}

	//!< StockGStory
	public class StockGStory : StockData {
		public List<SearchResultDto.Gstory> list;
		
		public StockGStory() {
			list = new List<SearchResultDto.Gstory>();
		}
		
		public override int list_count { get { return list.Count; } }
		
		/// <summary>
		/// Same paging as StockTitle.GetRange, over story items.
		/// </summary>
		public List<SearchResultDto.Gstory> GetRange(int index,int count) {
			if(list.Count <= (index + count)) {
				List<SearchResultDto.Gstory> wk_list = new List<SearchResultDto.Gstory>();
				for(int i = index; i < list_count; i++) {
					wk_list.Add(list[i]);
				}
				return wk_list;
			} else {
				return list.GetRange(index,count);
			}
		}
	}

	//!< StockChara
	public class StockChara : StockData {
		public List<SearchResultDto.Chara> list;
		
		public StockChara() {
			list = new List<SearchResultDto.Chara>();
		}
		
		public override int list_count { get { return list.Count; } }
		
		/// <summary>
		/// Same paging as StockTitle.GetRange, over character items.
		/// </summary>
		public List<SearchResultDto.Chara> GetRange(int index,int count) {
			if(list.Count <= (index + count)) {
				List<SearchResultDto.Chara> wk_list = new List<SearchResultDto.Chara>();
				for(int i = index; i < list_count; i++) {
					wk_list.Add(list[i]);
				}
				return wk_list;
			} else {
				return list.GetRange(index,count);
			}
		}
	}

}
