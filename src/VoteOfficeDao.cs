/*
 * Fetches the vote office data and keeps it in static fields: the participating character list,
 * group details keyed by group ID, title names keyed by title ID, and the event object. Using is a
 * coroutine that takes its request parameters from the caller, clears the earlier results, steps
 * the web request, then fills each field from the matching top-level key of the JSON. The public
 * isDone flag stops refetching until Reset. The two dictionary properties create empty
 * dictionaries on read, so they never return null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class VoteOfficeDao
{
    public static bool isDone = false;

    // 総選挙-VoteOffice情報取得API　voteOffice基本情報用変数
    private static VoteInfoListDao voteInfoListDao;
    private static IDictionary<int, MVoteGroupDto> mGroupDtoDic;

    private static VoteEventDto voteEvent;

    // 総選挙-VoteOffice情報取得API　称号名用変数
    private static IDictionary<int, MVoteTitleDto> mVoteTitleDic;

    public VoteOfficeDao()
    {
    }

    public static VoteInfoListDao VoteInfoListDao
    {
        get { return voteInfoListDao; }
    }

    public static VoteEventDto VoteEventDto
    {
        get { return voteEvent; }
    }

    public static IDictionary<int, MVoteGroupDto> MGroupDtoDic
    {
        get
        {
            init();

            return mGroupDtoDic;
        }
    }

    public static IDictionary<int, MVoteTitleDto> MVoteTitleDic
    {
        get
        {
            init();
            return mVoteTitleDic;
        }
    }

    /// <summary>
    /// Scans every pair and returns the first whose key equals titleId, or null if none does. It
    /// does not call init, so Using or MVoteTitleDic must have created the dictionary first.
    /// </summary>
    public static MVoteTitleDto GetTitle(int titleId)
    {
        foreach (KeyValuePair<int, MVoteTitleDto> pair in mVoteTitleDic)
        {
            // 称号を見つけた場合
            if (pair.Key == titleId)
            {
                return pair.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// Creates each dictionary only when it is null, so data stored by Using is never replaced
    /// here.
    /// </summary>
    private static void init()
    {
        if (mVoteTitleDic == null)
        {
            mVoteTitleDic = new Dictionary<int, MVoteTitleDto>();

        }
        if (mGroupDtoDic == null)
        {
            mGroupDtoDic = new Dictionary<int, MVoteGroupDto>();
        }
    }

    /// <summary>
    /// An instance method that reads static state. Like GetTitle it skips init, so mGroupDtoDic
    /// must already exist.
    /// </summary>
    public MVoteGroupDto GetGroupDto(int groupId)
    {
        if (mGroupDtoDic.ContainsKey(groupId))
        {
            return mGroupDtoDic[groupId];
        }
        return null;
    }

    /// <summary>
    /// 総選挙-VoteOffice情報取得　名目用DAOによる 利用開始
    /// </summary>
    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        if (isDone)
        {
            yield break;
        }
        // The earlier results are discarded before the request. During the wait, and after an
        // empty response, the properties return null objects and empty dictionaries.
        voteInfoListDao = null;
        voteEvent = null;
        mVoteTitleDic = new Dictionary<int, MVoteTitleDto>();
        mGroupDtoDic = new Dictionary<int, MVoteGroupDto>();

        string responseData = string.Empty;

        // ----------------------------------------------------
        // 該当画面に必要なAPIをC#共通から、「呼ぶ」
        // ----------------------------------------------------
        var process = CommonWebRequest.Api("/api/get_vote_office_api.php", sendDic, (string response) =>
        {
            responseData = response;
        }, true);
        while (process.MoveNext())
        {
            yield return null;
        }

        // An empty response returns without setting isDone, so the next call fetches again.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }
        // ----------------------------------------------------------
        // **** JSON を List型へ変換
        // ----------------------------------------------------------
        var responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        
        foreach (KeyValuePair<string, object> pair in responseDataDic)
        {
            // 称号名 搭載
            if (pair.Key == "m_vote_title_list")
            {
                if (pair.Value != null)
                {
                    var dataList = pair.Value as Dictionary<string, object>;
                    // A value that is not an object becomes an empty dictionary through the
                    // null-coalescing operator, so no titles are added.
                    foreach (KeyValuePair<string, object> inPair in dataList ?? new Dictionary<string, object>())
                    {
                        var data = inPair.Value as IDictionary<string, object>;
                        var voteTitleDto = new MVoteTitleDto(data);
                        // Title IDs arrive as JSON object keys, which are strings, so a key such
                        // as "12" is parsed to 12. A non-numeric key throws FormatException.
                        mVoteTitleDic.Add(Int32.Parse(inPair.Key), voteTitleDto);
                    }
                }
            }
            else if (pair.Key == "vote_info_list")
            {
                if (pair.Value != null)
                {
                    voteInfoListDao = new VoteInfoListDao(pair.Value as IList);
                }
            }
            else if (pair.Key == "m_vote_group_info")
            {
                if (pair.Value != null)
                {
                    // Recreated here even though Using cleared it at the start, so only this
                    // response's groups remain.
                    mGroupDtoDic = new Dictionary<int, MVoteGroupDto>();
                    var dataList = pair.Value as Dictionary<string, object>;
                    if (dataList != null)
                    {
                        foreach (KeyValuePair<string, object> inPair in dataList)
                        {
                            var groupId = Convert.ToInt32(inPair.Key);
                            var data = inPair.Value as IDictionary<string, object>;
                            mGroupDtoDic.Add(groupId, new MVoteGroupDto(data));
                        }
                    }
                }
            }
            else if (pair.Key == "vote_event")
            {
                if (pair.Value != null)
                {
                    var dataList = pair.Value as Dictionary<string, object>;
                    voteEvent = new VoteEventDto(dataList);
                }
            }
        }
        isDone = true;
    }

    public static void Reset()
    {
        isDone = false;
    }
}
