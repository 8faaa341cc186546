/*
 * Loads the character comments of the current vote event from the server once and keeps them in
 * static fields for screens to read. Using is a coroutine: it sends the event ID from session
 * data, steps the web request until it ends, parses the JSON, then fills mCharaCommentVoteDto and
 * mVoteCharaCommentList. Once isDone is set, later calls return at once until Reset clears it, so
 * call Reset before Using when fresh data is needed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class VoteCharaCommentDao
{

    #region 変数

    /// <summary>
    /// Set only after a full parse succeeds. An empty response or a missing key leaves it false, so
    /// the next Using call fetches again.
    /// </summary>
    static bool isDone = false;

    // 総選挙情報取得API　投票コメントデータ用変数
    static int voteId;
    public static MCharaCommentVoteDto mCharaCommentVoteDto;
    public static IList<MVoteCharaCommentDto> mVoteCharaCommentList = new List<MVoteCharaCommentDto>();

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
        sendDic.Add("vote_id", voteId);

        string responseData = string.Empty;
        var process = CommonWebRequest.Api("/api/get_vote_chara_comment_api.php", sendDic, (string response) =>
        {
            responseData = response;
        }, true);
        // Stepping the inner enumerator by hand and yielding null each step lets the calling
        // coroutine wait through the request without starting a nested coroutine.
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
                if (pair.Key == "active_status")
                {
                    mCharaCommentVoteDto = new MCharaCommentVoteDto(pair.Value as Dictionary<string, object>);
                }
                else if (pair.Key == "vote_chara_comment_list")
                {
                    if (pair.Value != null)
                    {
                        var dataList = pair.Value as IList;
                        // The list is replaced, not cleared, so a reference taken from an earlier
                        // VoteCharaCommentDtoList read keeps the old items.
                        mVoteCharaCommentList = new List<MVoteCharaCommentDto>(dataList.Count);
                        foreach (Dictionary<string, object> data in dataList)
                        {
                            mVoteCharaCommentList.Add(new MVoteCharaCommentDto(data));
                        }
                    }
                }
            }
            isDone = true;
        }
        catch (KeyNotFoundException ex)
        {
            UnityEngine.Debug.LogError("総選挙ホーム画面データ取得失敗（インターフェースが異なる）");
            UnityEngine.Debug.LogError(ex.StackTrace);
        }
    }

    public static void Reset()
    {
        isDone = false;
    }

    public static MCharaCommentVoteDto MCharaCommentVoteEventDto
    {
        get { return mCharaCommentVoteDto; }
    }

    public static IList<MVoteCharaCommentDto> VoteCharaCommentDtoList
    {
        get
        {
            if (mVoteCharaCommentList == null)
            {
                mVoteCharaCommentList = new List<MVoteCharaCommentDto>();
            }
            return mVoteCharaCommentList;
        }
    }
    #endregion
}
