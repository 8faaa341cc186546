/*
 * Holds the single shared search result and runs the search request as a coroutine that callers
 * step through. init creates the shared DTO and the stocker once. Using stores the send conditions
 * and returns early when there are no words or the stocker already holds a match. Otherwise it
 * clears the three result lists, may post a tap log, calls the search API and parses the JSON into
 * the shared response before handing it to the stocker. When the response has an undefined sort or
 * order, ListBase in the DTO falls back to the send conditions stored here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
using SearchTop;

public class SearchResultDao
{
    /// <summary>
    /// Shared by every caller and null until init runs; Using writes m_Send before it calls init,
    /// so init must run before the first Using.
    /// </summary>
    private static SearchResultDto m_Dto;
    public static SearchResultDto _Dto
    {
        get
        {
            return m_Dto;
        }
    }
    /// <summary>
    /// expandLimitMinと被る
    /// </summary>
    public const int _LIMIT_MAX_DEFAULT = 10;
    
    internal static SearchDataStocker _Stocker;
    /// <summary>
    ///初期化
    /// </summary>
    public static void init(MonoBehaviour controller)
    {
        // Both null checks make init idempotent: repeated calls keep the existing DTO and stocker,
        // so earlier results and stock survive.
        if (m_Dto == null)
        {
            m_Dto = new SearchResultDto();
        }

        if(_Stocker == null) 
        {
            _Stocker = new SearchDataStocker();
        }
    }

    /// <summary>
    /// データ削除
    /// </summary>
    public static void Clear()
    {
        // Only the three entry lists are emptied; each list's limit and sort fields keep their
        // last values.
        if (_Dto == null) return;
        _Dto.m_Response.title_list.list.Clear();
        _Dto.m_Response.gstory_list.list.Clear();
        _Dto.m_Response.chara_list.list.Clear();
    }

    private static bool isDone = false;
    /// <summary>
    /// 一致より、閲覧数や日付を優先させたい場合の並び比較項目
    /// </summary>
    public static readonly List<SortOrderPair> _SortOrderPair = new List<SortOrderPair>()
    {
        new SortOrderPair("Most Reviewed ▼", SearchResultDto.SortType.view_count, SearchResultDto.OrderType.desc),
        new SortOrderPair("Newest ▼",SearchResultDto.SortType.release_date,SearchResultDto.OrderType.desc),
        new SortOrderPair("Oldest ▼",SearchResultDto.SortType.release_date,SearchResultDto.OrderType.asc)
    };
    /// <summary>
    /// ExpandListであくせすしてる。
    /// </summary>
    public static IEnumerator Using(SearchResultDto.Send sendData,MonoBehaviour controller)
    {
        _Dto.m_Send = sendData;

        // A condition with neither tags nor free words sends no request and leaves the previous
        // response as it was, although m_Send has already been replaced.
        if (_Dto.m_Send.tags.Count == 0 && _Dto.m_Send.free_words.Count == 0)
        {
            yield break;
        }

        // ストック済み検索条件の場合、キャッシュData通信行わない
        var stock = _Stocker.Get(sendData);
        // When the stocker returns an entry for these conditions, the coroutine ends before
        // clearing or requesting anything.
        if (stock != null) { yield break; }

        Clear();
        //ここで、終了しなかったら終了させる
        isDone = true;
        if (!isDone) yield break;
        isDone = false;
        init(controller);

        Dictionary<string, object> sendDic = _Dto.m_Send.ToDic();

        //新規検索コールロガー
        if (_Dto.m_Send.limit_min == 0) 
        {
            // The log coroutine is stepped by hand, yielding one frame per step, so the log post
            // finishes before the search request starts.
            var proc = LogCallDao.DoLogCallPostAPI(string.Format(Message.TapSearchWord
                , (int)_Dto.m_Send.category, _Dto.m_Send.org_search_words), LogCallDao.LOG_TYPE.TAPLOG);
            while (proc.MoveNext()) yield return null;
        }

        string responseData = string.Empty;
        // The callback stores the response text; an empty text afterwards ends the coroutine with
        // the result lists already cleared.
        IEnumerator process = CommonWebRequest.Api("/api/get_search_result_api.php", sendDic, (string response) => responseData = response);
        while (process.MoveNext()) yield return null;

        if (string.IsNullOrEmpty(responseData)) yield break;

        // A body that is not a JSON object yields null here.
        Dictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        m_Dto.m_Response.ToObj(responseDataDic);

        // Runs only after the response has been parsed, so it follows the freshly filled result.
        _Stocker.AddCurrent();// ストックにセット
        
        //ここまでできたら無事終了扱いにする
        isDone = true;
    }

    /// <summary>
    /// ソート、表示の順並び
    /// </summary>
    public class SortOrderPair
    {
        public string title;
        public SearchResultDto.SortType sortType;
        public SearchResultDto.OrderType orderType;
        public SortOrderPair(string k_title
            ,SearchResultDto.SortType k_sortType
            ,SearchResultDto.OrderType k_orderType )
        {
                title     = k_title;
                sortType  = k_sortType;
                orderType = k_orderType;
        }
    }
}
