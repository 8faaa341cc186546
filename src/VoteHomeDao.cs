/*
 * Loads the vote home screen data once and keeps it in static fields shared across the game: event
 * settings, banners, news, fever info, help topics, recent vote entries and the ticket total.
 * Using is a coroutine: it sends the event ID from session data, steps the web request, then
 * routes each top-level JSON key to the matching DTO or list. Other DTOs read mVoteDto.MVoteId to
 * build image URLs, so this data must be loaded before their images are used. isDone blocks
 * refetching until Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class VoteHomeDao
{

    #region 変数

    static bool isDone = false;

    // チケット枚数更新フラグ
    public static bool UpdateTicketFlag;

    // 総選挙情報取得API　基本情報用変数
    static int voteId;
    /// <summary>
    /// Stays null until a response carries a non-null "vote_event". The image getters of several
    /// vote DTOs dereference it directly.
    /// </summary>
    public static MVoteDto mVoteDto;
    /// <summary>
    /// The lists start empty, so callers can enumerate them before any load. Using replaces each
    /// one with a new list whenever its key holds an array.
    /// </summary>
    public static IList<MVoteAnnounceBannerDto> mVoteAnnounceBannerList = new List<MVoteAnnounceBannerDto>();
    public static IList<MVoteNewsTopicDto> mVoteNewsTopicList = new List<MVoteNewsTopicDto>();
    public static MFeverDto mFeverDto;
    public static IList<MVoteHelpTopicDto> mVoteHelpTopicList = new List<MVoteHelpTopicDto>();
    public static IList<MVoteInfoDto> mVoteInfoList = new List<MVoteInfoDto>();

    static int totalTicketCount;
    public static int TotalTicketCount
    {
        get { return totalTicketCount; }
        set { totalTicketCount = value; }
    }
    #endregion

    #region 総選挙ホーム画面情報 総選挙基本情報取得のDAO
    /// <summary>
    /// 総選挙ホーム画面の基本情報 取得のDAOによる 利用開始
    /// </summary>
    public static IEnumerator Using()
    {
        if (isDone)
        {
            yield break;
        }

        var sendDic = new Dictionary<string, object>();

        // 総選挙IDはセッションデータからもらう
        voteId = SessionData.Get<int>(SessionDataKey.VOTE_ID, 0);
        sendDic.Add("m_vote_id", voteId);

        string responseData = string.Empty;
        var process = CommonWebRequest.Api("/api/get_vote_home_api.php", sendDic, (string response) =>
        {
            responseData = response;
        }, true);
        while (process.MoveNext())
        {
            yield return null;
        }

        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }
        var responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        try
        {
            foreach (KeyValuePair<string, object> pair in responseDataDic)
            {
                if (pair.Key == "vote_event")
                {
                    if (pair.Value != null)
                    {
                        mVoteDto = new MVoteDto(pair.Value as Dictionary<string, object>);
                    }
                }
                else if (pair.Key == "banner_list")
                {
                    var dataList = pair.Value as IList;
                    if (dataList != null)
                    {
                        mVoteAnnounceBannerList = new List<MVoteAnnounceBannerDto>(dataList.Count);
                        // A new list sized to the element count replaces the old one, so a
                        // response with an empty array leaves an empty list rather than the
                        // previous banners.
                        foreach (Dictionary<string, object> data in dataList)
                        {
                            mVoteAnnounceBannerList.Add(new MVoteAnnounceBannerDto(data));
                        }
                    }
                }
                else if (pair.Key == "news_topics_list")
                {
                    var dataList = pair.Value as IList;
                    if (dataList != null)
                    {
                        mVoteNewsTopicList = new List<MVoteNewsTopicDto>(dataList.Count);
                        foreach (Dictionary<string, object> data in dataList)
                        {
                            mVoteNewsTopicList.Add(new MVoteNewsTopicDto(data));
                        }
                    }
                }
                else if (pair.Key == "fever_info")
                {
                    if (pair.Value != null)
                    {
                        // A null value keeps whatever fever object an earlier load stored, because
                        // Reset clears only isDone.
                        mFeverDto = new MFeverDto(pair.Value as Dictionary<string, object>);
                    }
                }
                else if (pair.Key == "help_list")
                {
                    var dataList = pair.Value as IList;
                    if (dataList != null)
                    {
                        mVoteHelpTopicList = new List<MVoteHelpTopicDto>(dataList.Count);
                        foreach (Dictionary<string, object> data in dataList)
                        {
                            mVoteHelpTopicList.Add(new MVoteHelpTopicDto(data));
                        }
                    }
                }
                else if (pair.Key == "recently_vote_info_list")
                {
                    var dataList = pair.Value as IList;
                    if (dataList != null)
                    {
                        mVoteInfoList = new List<MVoteInfoDto>(dataList.Count);
                        foreach (Dictionary<string, object> data in dataList)
                        {
                            mVoteInfoList.Add(new MVoteInfoDto(data));
                        }
                    }
                }
                else if (responseDataDic.ContainsKey("total_ticket") && responseDataDic["total_ticket"] != null)
                {
                    // This branch runs for every key not matched above, including "total_ticket"
                    // itself, and reads "total_ticket" from the whole dictionary each time. For
                    // example, keys vote_event, total_ticket and status set the count twice to the
                    // same value. A response holding only the six handled keys leaves the count
                    // unchanged.
                    totalTicketCount = Convert.ToInt32(responseDataDic["total_ticket"]);
                }
            }
            // Reached only when the whole loop finishes. A KeyNotFoundException from any DTO
            // constructor skips it, so the fields already filled stay and the next call fetches
            // again.
            isDone = true;
        }
        catch (KeyNotFoundException ex)
        {
            UnityEngine.Debug.LogError("総選挙ホーム画面データ取得失敗（インターフェースが異なる）");
            UnityEngine.Debug.LogError(ex.StackTrace);
        }
    }

    /// <summary>
    /// Clears only the flag. The stored DTOs and lists stay readable until the next successful
    /// Using overwrites them.
    /// </summary>
    public static void Reset()
    {
        isDone = false;
    }


    public static MVoteDto MVoteEventDto
    {
        get { return mVoteDto; }
    }

    public static IList<MVoteAnnounceBannerDto> VoteAnnounceBannerDtoList
    {
        get
        {
            // The public field can be set to null from outside, so the getter swaps null for an
            // empty list and never returns null.
            if (mVoteAnnounceBannerList == null)
            {
                mVoteAnnounceBannerList = new List<MVoteAnnounceBannerDto>();
            }
            return mVoteAnnounceBannerList;
        }
    }

    public static IList<MVoteNewsTopicDto> VoteNewsTopicList
    {
        get
        {
            if (mVoteNewsTopicList == null)
            {
                mVoteNewsTopicList = new List<MVoteNewsTopicDto>();
            }
            return mVoteNewsTopicList;
        }
    }
    public static MFeverDto MFeverDto
    {
        get { return mFeverDto; }
    }

    public static IList<MVoteHelpTopicDto> VoteHelpTopicList
    {
        get
        {
            if (mVoteHelpTopicList == null)
            {
                mVoteHelpTopicList = new List<MVoteHelpTopicDto>();
            }
            return mVoteHelpTopicList;
        }
    }

    public static IList<MVoteInfoDto> VoteInfoList
    {
        get
        {
            if (mVoteInfoList == null)
            {
                mVoteInfoList = new List<MVoteInfoDto>();
            }
            return mVoteInfoList;
        }
    }

    #endregion

}
