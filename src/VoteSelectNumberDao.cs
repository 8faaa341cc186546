/*
 * Keeps static state for the vote-selection screen. Using first resets most fields to defaults,
 * then calls the API and fills each field whose key is present in the response. The URL properties
 * combine the stored file names with the event ID from the stored VoteActiveStatusDto, so they are
 * meant to be read after Using has set it. The file also defines VoteActiveStatusDto, which parses
 * the nested active_status object.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class VoteSelectNumberDao
{
    /// <summary>
    /// イベントアクティブステータス
    /// </summary>
    private static VoteActiveStatusDto voteActiveStatusDto;

    /// <summary>
    /// イベント開催中かどうか取得
    /// </summary>
    public static VoteActiveStatusDto VoteActiveStatusDto
    {
        get { return voteActiveStatusDto; }
    }

    /// <summary>
    /// チケット数
    /// </summary>
    private static int ticketNumber;

    /// <summary>
    /// チケット数取得
    /// </summary>
    public static int TicketNumber
    {
        get { return ticketNumber; }
        // The setter lets callers change the count locally. The next Using resets it to 0 and then
        // overwrites it from the response.
        set { ticketNumber = value; }
    }

    /// <summary>
    /// キャラ画像ファイル名
    /// </summary>
    private static string charaImgUrl;

    /// <summary>
    /// キャラ画像のURLを取得
    /// </summary>
    public static string CharaImgUrl
    {
        // Dereferences the stored VoteActiveStatusDto. It is null until a response with
        // active_status has been parsed, and reading the property in that state throws
        // NullReferenceException.
        get { return MasterDao.SRC_DOMAIN + MasterDao.GetVoteSrcFilePath(MasterDao.KEY.m_vote_chara, MasterDao.SUB_KEY.image_file_name, VoteActiveStatusDto.MVoteId) + MasterDao.SetCacheType(MasterDao.KEY.m_vote_chara, MasterDao.SUB_KEY.image_file_name, charaImgUrl); }
    }

    /// <summary>
    /// キャラ名
    /// </summary>
    private static string charaName;

    /// <summary>
    /// キャラ名の取得
    /// </summary>
    public static string CharaName
    {
        get { return charaName; }
    }

    /// <summary>
    /// 称号
    /// </summary>
    private static string charaTitle;

    /// <summary>
    /// 称号取得
    /// </summary>
    public static string CharaTitle
    {
        get { return charaTitle; }
    }

    /// <summary>
    /// グループID
    /// </summary>
    private static int groupId;

    /// <summary>
    /// グループID取得
    /// </summary>
    public static int GroupId
    {
        get { return groupId; }
    }

    /// <summary>
    /// グループ名
    /// </summary>
    private static string groupName;

    /// <summary>
    /// グループ名
    /// </summary>
    public static string GroupName
    {
        get { return groupName; }
    }

    /// <summary>
    /// フィーバーオッズ率ステータス
    /// </summary>
    private static int feverOdds;

    /// <summary>
    /// フィーバーステータス
    /// </summary>
    public static int FeverOdds
    {
        get { return feverOdds; }
    }

    /// <summary>
    /// フィーバー画像
    /// </summary>
    private static string feverImageFileName;

    /// <summary>
    /// フィーバー画像
    /// </summary>
    public static string FeverImageFileName
    {
        // Built in the same way as CharaImgUrl, but under the fever master key, and it has the
        // same need for the stored VoteActiveStatusDto.
        get { return MasterDao.SRC_DOMAIN + MasterDao.GetVoteSrcFilePath(MasterDao.KEY.m_vote_fever, MasterDao.SUB_KEY.image_file_name, VoteActiveStatusDto.MVoteId) + MasterDao.SetCacheType(MasterDao.KEY.m_vote_fever, MasterDao.SUB_KEY.image_file_name, feverImageFileName); }
    }

    /// <summary>
    /// 画像ファイル名
    /// </summary>
    private static string imageFileName;

    /// <summary>
    /// 画像URL取得
    /// </summary>
    public static string ImageFileName
    {
        get
        {
            // An empty or null name gives null instead of a URL. imageFileName is not reset at the
            // start of Using, so when a response lacks it, the value from an earlier call is still
            // used.
            if (string.IsNullOrEmpty(imageFileName))
            {
                return null;
            }
            return MasterDao.SetPathUrl(imageFileName, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
        }
    }

    /// <summary>
    /// 投票画面情報取得処理
    /// </summary>
    /// <param name="sendDic">api取得用に送るパラメーター</param>
    /// <returns></returns>
    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {

        // Clearing happens before the request starts. While the request is running, and after an
        // empty or failed response, the getters return these defaults instead of the previous
        // screen's data.
        voteActiveStatusDto = null;
        ticketNumber = 0;
        charaImgUrl = string.Empty;
        charaName = string.Empty;
        charaTitle = string.Empty;
        groupId = 0;
        groupName = string.Empty;
        feverOdds = 0;
        feverImageFileName = string.Empty;

        string responseData = string.Empty;
        IEnumerator process = CommonWebRequest.Api("/api/get_vote_select_number_api.php", sendDic, response => {
            responseData = response;
        }, true, null);
        // Steps the request by hand, waiting one frame per step, in the same way as the other
        // DAOs' Using methods.
        while (process.MoveNext())
        {
            yield return null;
        }

        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }
        IDictionary<string, object> responseDataDic =
            SolteDor.MiniJson.Deserialize(responseData) as IDictionary<string, object>;
        //レスポンス解析
        try
        {
            // A response that is not a JSON object deserializes to null, and the fields keep their
            // reset defaults.
            if (responseDataDic != null)
            {
                // active_status is a nested object, not a number. Its own keys are read by
                // VoteActiveStatusDto.
                if (responseDataDic.ContainsKey("active_status") && responseDataDic["active_status"] != null)
                {
                    IDictionary<string, object> dictionary = responseDataDic["active_status"] as IDictionary<string, object>;
                    voteActiveStatusDto = new VoteActiveStatusDto(dictionary);
                }
                if (responseDataDic.ContainsKey("ticket_number"))
                {
                    ticketNumber = Convert.ToInt32(responseDataDic["ticket_number"]);
                }
                if (responseDataDic.ContainsKey("chara_img_url"))
                {
                    // Convert.ToString turns a null value into an empty string, so these fields
                    // never become null from a null JSON value.
                    charaImgUrl = Convert.ToString(responseDataDic["chara_img_url"]);
                }
                if (responseDataDic.ContainsKey("chara_name"))
                {
                    charaName = Convert.ToString(responseDataDic["chara_name"]);
                }
                if (responseDataDic.ContainsKey("chara_title"))
                {
                    charaTitle = Convert.ToString(responseDataDic["chara_title"]);
                }
                if (responseDataDic.ContainsKey("group_id"))
                {
                    groupId = Convert.ToInt32(responseDataDic["group_id"]);
                }
                if (responseDataDic.ContainsKey("group_name"))
                {
                    groupName = Convert.ToString(responseDataDic["group_name"]);
                }
                if (responseDataDic.ContainsKey("fever_odds"))
                {
                    feverOdds = Convert.ToInt32(responseDataDic["fever_odds"]);
                }
                if (responseDataDic.ContainsKey("fever_image_file_name"))
                {
                    feverImageFileName = Convert.ToString(responseDataDic["fever_image_file_name"]);
                }
                if (responseDataDic.ContainsKey("image_file_name") && responseDataDic["image_file_name"] != null)
                {
                    imageFileName = Convert.ToString(responseDataDic["image_file_name"]);
                }
            }
        }
        catch (KeyNotFoundException e)
        {
            // Only KeyNotFoundException is caught, such as when the nested active_status object
            // lacks one of its keys. Fields assigned before the throw keep their new values, and
            // the ones after it keep the reset defaults.
            Debug.LogError("データ取得失敗（インターフェースが異なる）");
            Debug.LogError(e.StackTrace);
        }
    }
}

/// <summary>
/// アクティブステータスを受け取る為のDto
/// </summary>
public class VoteActiveStatusDto
{

    private int activeStatus;
    private int mVoteId;
    /// <summary>
    /// Both keys are required. A missing key throws from the indexer, and Using catches that, while
    /// a null value converts to 0.
    /// </summary>
    public VoteActiveStatusDto(IDictionary<string, object> data)
    {
        //イベント状況のステータス取得
        activeStatus = Convert.ToInt32(data["active_status"]);
        mVoteId = Convert.ToInt32(data["m_vote_id"]);
    }

    /// <summary>
    /// イベント開催状況
    /// </summary>
    public int ActiveStatus
    {
        get { return activeStatus; }
    }

    public int MVoteId
    {
        get { return mVoteId; }
    }
}
