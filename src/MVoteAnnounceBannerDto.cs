/*
 * Describes one announcement banner on the vote home screen: an image, an action type and that
 * action's data string. VoteHomeDao.Using builds one of these for each entry of "banner_list".
 * ImgUrl is rebuilt on every read from the domain, an event-specific folder and the cache-typed
 * file name, using the event ID in VoteHomeDao.mVoteDto.
 */
using System;
using System.Collections.Generic;
using SolteDor;

public class MVoteAnnounceBannerDto
{
    #region 変数

    // 画像ファイル名
    string imgUrl;

    // アクション種別
    int actionType;

    // アクションデータ（遷移先情報）
    string actionData;

    #endregion

    #region プロパティ

    /// <summary>
    /// 画像ファイル名
    /// </summary>
    public string ImgUrl
    {
        get
        {
            return
                MasterDao.SRC_DOMAIN +
                MasterDao.GetVoteSrcFilePath(MasterDao.KEY.m_vote_announce_banner, MasterDao.SUB_KEY.image_file_name, VoteHomeDao.mVoteDto.MVoteId) +
                MasterDao.SetCacheType(MasterDao.KEY.m_vote_announce_banner, MasterDao.SUB_KEY.image_file_name, imgUrl);
        }
    }

    /// <summary>
    /// アクション種別取得
    /// </summary>
    public int ActionType
    {
        get
        {
            return actionType;
        }
    }

    /// <summary>
    /// アクションデータ取得
    /// </summary>
    public string ActionData
    {
        get
        {
            return actionData;
        }
    }

    #endregion

    /// <summary>
    /// constructor
    /// データを受け取る
    /// </summary>
    /// <param name="data">Data.</param>
    public MVoteAnnounceBannerDto(IDictionary<string, object> data)
    {
        // The constructor makes no null check on data. A missing key throws KeyNotFoundException,
        // which VoteHomeDao.Using catches and logs.
        imgUrl = (string)data["image_file_name"];
        actionType = System.Convert.ToInt32(data["type"]);
        actionData = (string)data["data"];
    }
}
