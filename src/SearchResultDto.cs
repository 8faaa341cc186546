/*
 * Models one search. Send holds the user's words, split into tags and free words, plus the
 * category, sort and range, and turns them into the request dictionary. Response holds three
 * result lists built from the parsed JSON. Each list extends ListBase, which reads the returned
 * range and sort settings, and each entry extends Base, which reads ratings, dates, names and
 * captions before the subclass adds its id, a master data lookup and a fixed category. Parsing
 * runs from Response.ToObj down through each list's ToObj to each entry's ToObj.
 */
using System.Collections.Generic;
using UnityEngine;
public class SearchResultDto
{
    /// <summary>
    /// Request keys used by ToDic; ListBase reuses key_limit_min and key_limit_max when reading
    /// each list in the response.
    /// </summary>
    const string key_category = "category";
    const string key_sort_type = "sort_type";
    const string key_order_type = "order_type";
    const string key_limit_min = "limit_min";
    const string key_limit_max = "limit_max";
    const string key_tags = "tags";
    const string key_free_words = "free_words";

    /// <summary>
    /// Assigned by SearchResultDao.Using; ListBase reads its sort and order as a fallback while
    /// parsing.
    /// </summary>
    internal Send m_Send;
    internal Response m_Response;
    //検索カテゴリ
    [System.Serializable]
    public enum Category
    {
        /// <summary>
        /// ToDic casts the category to int, so these numbers are the values the server receives;
        /// each parsed entry also sets its own category from here.
        /// </summary>
        all   = 0, 
        title = 1,
        gstory = 2, 
        chara = 3 
    }
    /// <summary>
    /// Only the response is created; m_Send stays null until it is assigned.
    /// </summary>
    public SearchResultDto()
    {
        m_Response = new Response();
    }

    /// <summary>
    /// 送信
    /// </summary>
    public class Send
    {
        public Category category;
        public SortType sort_type;
        public OrderType order_type;
        public int limit_min;
        public int limit_max;
        public List<string> tags;
        public List<string> free_words;
        /// <summary>
        /// Every constructor creates both word lists, so SetWords and org_search_words can rely on
        /// them; fields left unset keep their defaults: category all, sort hit, order desc, limits
        /// 0.
        /// </summary>
        public Send()
        {
            tags = new List<string>();
            free_words = new List<string>();
        }
        public Send(string search_words)
        {
            tags = new List<string>();
            free_words = new List<string>();
            SetWords(search_words);
        }
        /// <summary>
        /// Words are split first, then the category, sort and order are set as given.
        /// </summary>
        public Send(string search_words, Category k_category, SortType sortType, OrderType orderType)
        {
            tags = new List<string>();
            free_words = new List<string>();
            SetWords(search_words);
            // カテゴリ
            category = k_category;
            // ソート条件
            sort_type = sortType;
            // オーダー条件
            order_type = orderType;
        }

        //UIに表示している文字列
        public string org_search_words
        {
            get
            {
                // Rebuilds the displayed text with tags first and free words after, joined by
                // single spaces; tags ["#a"] and free words ["b","c"] give "#a b c", so the typed
                // order of the two kinds is not kept.
                string search_words = string.Empty;
                foreach (string tag in tags)
                {
                    if (search_words.Length > 0) search_words += " ";
                    search_words += tag;
                }
                foreach (string free_word in free_words)
                {
                    if (search_words.Length > 0) search_words += " ";
                    search_words += free_word;
                }
                return search_words;
            }
        }

        /// <summary>
        /// タグ、フリーワードに振り分ける
        /// </summary>
        /// <param name="search_words"></param>
        public void SetWords(string search_words)
        {
            // Both lists are emptied first, so null or empty input leaves no words at all.
            tags.Clear();
            free_words.Clear();

            if (string.IsNullOrEmpty(search_words)) return;

            // Full-width spaces and full-width number signs become their ASCII forms, so they
            // split and classify the same as half-width input.
            search_words = search_words.Replace("　", " ");
            search_words = search_words.Replace("＃", "#");

            // Splitting on single spaces leaves empty pieces for runs of spaces, which the loop
            // skips; "#cat  dog" gives "#cat", "" and "dog".
            string[] strs = search_words.Split(' ');
            
            foreach (string str in strs)
            {
                if (string.IsNullOrEmpty(str)) continue;
                //先頭が#からはじまる
                if (System.Text.RegularExpressions.Regex.IsMatch(str, "^#"))
                {
                    if (!tags.Contains(str)) tags.Add(str);
                }
                else
                {
                    if (!free_words.Contains(str))
                     free_words.Add(str);
                }
            }
            foreach(string free_word in free_words) 
            {
                foreach(string tag in tags) 
                {
                    if(tag == free_word) 
                    {
                        free_words.Remove(free_word);
                    }
                }
            }
        }

        /// <summary>
        /// 特殊文字チェック
        /// </summary>
        public static bool checkFreeWords(List<string> words)
        {
            return true;
        }

        /// <summary>
        /// URL用文字列生成
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> ToDic()
        {
            // Enums go in as ints, and the word lists go in as the same List instances the Send
            // holds; the limits are passed as set by the caller.
            Dictionary<string, object> Dic = new Dictionary<string, object>();
            Dic.Add(key_category, (int)category);
            Dic.Add(key_sort_type, (int)sort_type);
            Dic.Add(key_order_type, (int)order_type);
            Dic.Add(key_free_words, free_words);
            Dic.Add(key_tags, tags);
            Dic.Add(key_limit_min, limit_min);
            Dic.Add(key_limit_max, limit_max);
            
            return Dic;
        }

        /// <summary>
        /// Copies field by field into an existing instance; tags and free_words are assigned by
        /// reference, so afterwards both Send objects share the same lists and a SetWords on either
        /// one changes the words of both.
        /// </summary>
        public static void Copy(ref Send to, Send from)
        {
            to.category = from.category;
            to.limit_max = from.limit_max;
            to.limit_min = from.limit_min;
            to.tags = from.tags;
            to.free_words = from.free_words;
            to.sort_type = from.sort_type;
            to.order_type = from.order_type;
        }
    }

    /// <summary>
    /// 受け取り
    /// </summary>
    public class Response
    {
        const string key_title_list = "title_list";
        const string key_gstory_list = "gstory_list";
        const string key_chara_list = "chara_list";

        internal TitleList title_list;
        internal GStoryList gstory_list;
        internal CharaList chara_list;
        public Response()
        {
            title_list = new TitleList();
            gstory_list = new GStoryList();
            chara_list = new CharaList();
        }
        /// <summary>
        /// Each list is parsed only when its key is present, so a missing key leaves that list's
        /// current contents; a value that is not a JSON object reaches the list's ToObj as null,
        /// which clears that list.
        /// </summary>
        public void ToObj(Dictionary<string, object> dic)
        {
            if (dic.ContainsKey(key_title_list))
            {
                title_list.ToObj(dic[key_title_list] as Dictionary<string, object>);
            }

            if (dic.ContainsKey(key_gstory_list))
            {
                gstory_list.ToObj(dic[key_gstory_list] as Dictionary<string, object>);
            }
            if (dic.ContainsKey(key_chara_list))
            {
                chara_list.ToObj(dic[key_chara_list] as Dictionary<string, object>);
            }
        }

    }

    /// <summary>
    /// 基礎リストのソート、抽出条件。
    /// </summary>
    public class ListBase
    {
        public const string key_sort_type = "sort_type";
        public const string key_order_type = "order_type";
        public const string key_list = "list";    //リスト抽出
        //Send 分
        public int limit_min;
        public int limit_max;
        //ソート
        public SortType sort_type;
        //並び順
        public OrderType order_type;

        public ListBase(){
        }

        /// <summary>
        /// JSONパーツのListにあるのでシリアライズ
        /// </summary>
        public virtual void ToObj(Dictionary<string , object> dic )
        {
            // A null dictionary leaves the range and sort fields unchanged.
            if (dic == null) return;

            if (dic.ContainsKey(key_limit_min))
            {
                limit_min = System.Convert.ToInt32(dic[key_limit_min]);
            }
            if (dic.ContainsKey(key_limit_max))
            {
                limit_max = System.Convert.ToInt32(dic[key_limit_max]);
            }
            if (dic.ContainsKey(key_sort_type))
            {
                var sort_type_int = System.Convert.ToInt32(dic[key_sort_type]);
                // A number outside the enum, such as sort_type 7, falls back to the sort type of
                // the last request held by SearchResultDao, so m_Send must be set before any
                // parsing.
                if (System.Enum.IsDefined(typeof(SortType), sort_type_int))
                {
                    // sort_typeがenumに定義済みの場合
                    sort_type = (SortType)System.Enum.ToObject(typeof(SortType), sort_type_int);
                }
                else
                {
                    // 未定義の場合は一旦送信値のタイプを使用する
                    sort_type = SearchResultDao._Dto.m_Send.sort_type;
                }
            }
            if (dic.ContainsKey(key_order_type))
            {
                var order_type_int = System.Convert.ToInt32(dic[key_order_type]);
                // Same rule as sort_type: only 0 and 1 are taken, and any other number uses the
                // order from the last request.
                if (System.Enum.IsDefined(typeof(OrderType), order_type_int))
                {
                    // order_typeがenumに定義済みの場合
                    order_type = (OrderType)System.Enum.ToObject(typeof(OrderType), order_type_int);
                }
                else
                {
                    // 未定義の場合は一旦送信値のタイプを使用する
                    order_type = SearchResultDao._Dto.m_Send.order_type;
                }
            }
        }
    }
    //リストごとのソートタイプ
    [System.Serializable]
    public enum SortType
    {
        /// <summary>
        /// ToDic sends these as integers, and ListBase accepts from the response only values
        /// defined here, 0 to 3.
        /// </summary>
        hit         =0,
        view_count  =1,
        review      =2,
        release_date=3
    }
    //リストごとの抽出タイプ
    [System.Serializable]
    public enum OrderType
    {
        /// <summary>
        /// Accepted from the response only as 0 or 1.
        /// </summary>
        desc =0,
        asc  =1
    }

    public class TitleList : ListBase
    {
        internal List<Title> list;
        public TitleList()
        {
            list = new List<Title>();
        }
        public override void ToObj(Dictionary<string, object> dic)
        {
            // Base fields are read first, then the list is rebuilt from scratch, so each call
            // replaces the entries instead of appending.
            base.ToObj(dic);

            list.Clear();
            if (dic == null) return;

            // list
            List<object> Work = dic[key_list] as List<object>;
            // Only a non-empty JSON array under list produces entries; each element is parsed into
            // a new Title and added in array order.
            if (Work != null && Work.Count > 0)
            {
                foreach (object O in Work)
                {
                    var D = O as Dictionary<string, object>;
                    if (O != null)
                    {
                        Title T = new Title();
                        T.ToObj(D);
                        list.Add(T);
                    }
                }
            }
        }
    }
    public class GStoryList : ListBase
    {
        internal List<Gstory> list;
        public GStoryList()
        {
            list = new List<Gstory>();
        }
        public override void ToObj(Dictionary<string, object> dic)
        {
            // Follows the same steps as TitleList but creates Gstory entries.
            base.ToObj(dic);

            list.Clear();
            if (dic == null) return;
            
            // list
            List<object> Work = dic[key_list] as List<object>;
            if (Work != null && Work.Count > 0)
            {
                foreach (object O in Work)
                {
                    var D = O as Dictionary<string, object>;
                    if (O != null)
                    {
                        Gstory T = new Gstory();
                        T.ToObj(D);
                        list.Add(T);
                    }
                }
            }
        }
    }
    public class CharaList : ListBase
    {
        internal List<Chara> list;
        public CharaList()
        {
            list = new List<Chara>();
        }
        public override void ToObj(Dictionary<string, object> dic)
        {
            // Clears before reading the base fields, unlike the other two lists; the result is the
            // same because base.ToObj does not touch the list.
            list.Clear();
            base.ToObj(dic);
            if (dic == null) return;

            // list
            List<object> Work = dic[key_list] as List<object>;
            if (Work != null && Work.Count > 0)
            {
                foreach (object O in Work)
                {
                    var D = O as Dictionary<string, object>;
                    if (O != null)
                    {
                        Chara T = new Chara();
                        T.ToObj(D);
                        list.Add(T);
                    }
                }
            }
        }
    }

    public class Base
    {
        /// <summary>
        /// Read from total_rating_avg; falls back to 0 when that value cannot be parsed as a float.
        /// </summary>
        internal float rating_avg;
        internal int total_rating_count;
        //検索対象
        internal Category category;
        internal string release_date;
        internal string name;
        // キャプションかURLのどちらか
        internal string caption;

        public Base()
        {
        }

        public virtual void ToObj(Dictionary<string, object> dic)
        {
            // Each field is set only when its key exists, so missing keys keep the defaults of 0
            // or null; the average is converted through its string form, so both integer and
            // decimal JSON numbers parse.
            if (dic.ContainsKey("total_rating_avg"))
            {
                if (!float.TryParse(System.Convert.ToString(dic["total_rating_avg"]), out rating_avg))
                {
                    rating_avg = 0;
                }
            }
            
            if (dic.ContainsKey("total_rating_count"))
            {
                total_rating_count = System.Convert.ToInt32(dic["total_rating_count"]);
            }
            
            if (dic.ContainsKey("target_release_date"))
            {
                release_date = System.Convert.ToString(dic["target_release_date"]);
            }
            
            if (dic.ContainsKey("target_name"))
            {
                name = System.Convert.ToString(dic["target_name"]);
            }
            
            if (dic.ContainsKey("caption"))
            {
                caption = System.Convert.ToString(dic["caption"]);
            }
        }
    }

	public class Title : Base
	{
        internal int m_title_id;
        //キャッシュデータ
        internal MTitleDto Dto;
        public Title()
        {
        }
		
		/// <summary>
		/// After the base fields, the id selects the cached master record; when m_title_id is
		/// missing, the id stays 0 and 0 is what gets passed to the lookup.
		/// </summary>
		public override void ToObj(Dictionary<string, object> dic)
		{
            base.ToObj(dic);
            if (dic.ContainsKey("m_title_id"))
            {
                m_title_id = System.Convert.ToInt32(dic["m_title_id"]);
            }

            Dto = MasterDao.MTitleDao.GetDto(m_title_id);
            category = Category.title;
        }
    }
    public class Gstory : Base
    {
        //Item 固有データ
        internal int m_gstory_id;
        internal MGstoryDto Dto;

        public Gstory()
        {
        }

        public override void ToObj(Dictionary<string, object> dic)
        {
            // Same order as Title: base fields, then m_gstory_id, then the master lookup and the
            // fixed category.
            base.ToObj(dic);
            if (dic.ContainsKey("m_gstory_id"))
            {
                m_gstory_id = System.Convert.ToInt32(dic["m_gstory_id"]);
            }
            Dto = MasterDao.MGstoryDao.GetDto(m_gstory_id);
            category = Category.gstory;
        }
    }
    public class Chara : Base
    {
        internal int m_chara_id;
        internal int m_gstory_id;

        internal MCharaDto Dto;
        public Chara()
        {
        }

        public override void ToObj(Dictionary<string, object> dic)
        {
            // Reads two ids but looks up the master record only by m_chara_id; m_gstory_id is kept
            // exactly as the response returned it.
            base.ToObj(dic);
            if (dic.ContainsKey("m_chara_id"))
            {
                m_chara_id = System.Convert.ToInt32(dic["m_chara_id"]);
            }
            if (dic.ContainsKey("m_gstory_id"))
            {
                m_gstory_id = System.Convert.ToInt32(dic["m_gstory_id"]);
            }
            Dto = MasterDao.MCharaDao.GetDto(m_chara_id);
            category = Category.chara;
        }
    }
}
