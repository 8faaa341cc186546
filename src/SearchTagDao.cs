/*
 * Loads the search tag data through a coroutine and keeps it in static fields: tags parsed into
 * SearchTagDto, a list of recommended gstory ids, and a copy of the title_and_tag_list dictionary.
 * After a completed load, Using skips further requests until Reset clears the flag. init creates
 * empty containers and logs an error when data is read before loading. GetTitleTagList finds one
 * title's tag list in a dictionary whose keys are numeric title ids. SearchTagDto's Response and
 * Tag classes turn the tags array into objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SolteDor;
using System;
using SearchTop;

public class SearchTagDao
{
    /// <summary>
    /// 検索タグ特徴データ
    /// </summary>
    private static SearchTagDto m_Dto;
    /// <summary>
    /// おすすめGSIDリスト
    /// </summary>
    private static IList<int> recommendGstoryIdList;
    /// <summary>
    /// 検索タグ月別リストデータ
    /// </summary>
    private static IDictionary<string, object> titleAndTagList;

    /// <summary>
    /// Unlike TitleAndTagList this getter does not call init, so it returns null before the first
    /// Using.
    /// </summary>
    public static SearchTagDto _Dto
    {
        get
        {
            return m_Dto;
        }
    }
    
    /// <summary>
    /// おすすめの二次創作リスト
    /// </summary>
    public static IList<int> RecommendGstoryIdList
    {
        get
        {
            return recommendGstoryIdList;
        }
    }
    
    /// <summary>
    /// 検索タグ月別リストデータ
    /// </summary>
    public static IDictionary<string, object> TitleAndTagList
    {
        get
        {
            // Reading before a load logs an error but still returns an empty dictionary rather
            // than null.
            init();
            return titleAndTagList;
        }
    }
    
    /// <summary>
    /// 初期化
    /// </summary>
    private static void init()
    {
        // The error is only logged; init still goes on to create the containers.
        if (!isDone) 
        {
            Debug.LogError("SearchResultDaoへのアクセスはUsing後!!");
        }
        
        if (m_Dto == null)
        {
            m_Dto = new SearchTagDto();
        }

        if(titleAndTagList == null) 
        {
            titleAndTagList = new Dictionary<string, object>();
        }
    }
    
    private static bool isDone = false;
    
    /// <summary>
    /// 通信
    /// </summary>
    public static IEnumerator Using()
    {
        // Once a load has completed, later calls return at once until Reset.
        if (isDone) yield break;
        init();

        string responseData = string.Empty;
        IEnumerator process = CommonWebRequest.Api("/api/get_search_tags_api.php", null, (string response) => responseData = response);
        while (process.MoveNext()) yield return null;

        // An empty response leaves isDone false, so the next call requests again.
        if (string.IsNullOrEmpty(responseData)) yield break;

        Dictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        m_Dto.m_Response.ToObj(responseDataDic);
        
        // Starts empty so that a response without recommend_gstory_list clears the old ids.
        recommendGstoryIdList = new List<int>();
        
        try
        {
            foreach (KeyValuePair<string, object> pair in responseDataDic)
            {
                if (pair.Key == "recommend_gstory_list" && pair.Value != null)
                {
                    var list = pair.Value as IList;
                    recommendGstoryIdList = new List<int>(list.Count);
                    if (list != null)
                    {
                        foreach (var e in list)
                        {
                            // Each element is converted to int and repeats are skipped, so [3,5,3]
                            // gives [3,5] in first-seen order.
                            int id = Convert.ToInt32(e);
                            if (!recommendGstoryIdList.Contains(id))
                            {
                                recommendGstoryIdList.Add(id);
                            }
                        }
                    }
                }
            }

            if (responseDataDic.ContainsKey("title_and_tag_list")
                && responseDataDic["title_and_tag_list"] != null)
            {
                IDictionary<string, object> dic = responseDataDic["title_and_tag_list"] as IDictionary<string, object>;
                // A shallow copy: the top-level entries are copied, while nested values remain the
                // parsed objects.
                titleAndTagList = new Dictionary<string, object>(dic);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("何かしらエラーしてます。");
            Debug.LogError(e.StackTrace);
        }
        
        // Reached after a caught exception as well, so a partly parsed load still counts as done
        // and is not retried until Reset.
        isDone = true;
        yield break;
    }
    
    /// <summary>
    /// リロードするのに先立って初期化する
    /// </summary>
    public static void Reset()
    {
        // Only the flag is cleared; the old data stays until the next load replaces it.
        isDone = false;
    }
    
    /// <summary>
    /// タイトルに紐付くタグ配列を取得
    /// </summary>
    public static IList GetTitleTagList(int titleId, IDictionary<string, object> titleTagList)
    {
        // Scans every entry and converts each key to int; the first key equal to titleId, such as
        // "12" for 12, returns its value as an IList. A null dictionary, no match, or a value that
        // is not a list gives null.
        if (titleTagList != null)
        {
            foreach (KeyValuePair<string, object> item in titleTagList)
            {
                int titleIndex = Convert.ToInt32(item.Key);
                if (titleIndex == titleId)
                {
                    IList tagList = item.Value as IList;
                    return tagList;
                }
            }
        }
        return null;
    }
}

public class SearchTagDto
{
    internal Response m_Response;
    public SearchTagDto()
    {
        m_Response = new Response();
    }

    #region Response以下
    
    public class Response
    {
        const string key_tags = "tags";
        
        internal List<Tag> _tags;
        
        public Response()
        {
            _tags = new List<Tag>();
        }
        
        /// <summary>
        /// Rebuilds _tags on each call; a missing or non-array tags value leaves it empty, and
        /// elements that are not objects are skipped.
        /// </summary>
        public void ToObj(Dictionary<string, object> Dic)
        {
            _tags.Clear();
            List<object> __tags = null;

            if (Dic.ContainsKey(key_tags))
            {
                __tags = Dic[key_tags] as List<object>;
            }
            if (__tags == null) return;

            foreach (object O in __tags)
            {
                Dictionary<string, object> D = O as Dictionary<string, object>;
                if(D != null)
                {
                    Tag T = new Tag();
                    T.ToObj(D);
                    _tags.Add(T);
                }
            }
        }
    }
    #endregion

    #region Tag以下
    public class Tag
    {
        const string key_m_search_tag_id = "m_search_tag_id";
        const string key_name = "name";
        public int m_search_tag_id;
        public string name;

        public Tag()
        {
        }

        public void ToObj(Dictionary<string, object> Dic)
        {
            // Only the keys that are present are set, so a missing id stays 0 and a missing name
            // stays null.
            if (Dic.ContainsKey(key_m_search_tag_id))
            {
                m_search_tag_id = System.Convert.ToInt32(Dic[key_m_search_tag_id]);
            }
            
            if (Dic.ContainsKey(key_name))
            {
                name = System.Convert.ToString(Dic[key_name]);
            }
        }
    }
    #endregion
}
