/*
 * Holds one vote event's summary taken from a server dictionary: status, event ID, name and image
 * file name. The constructor copies the four values once, and the properties only read them back.
 * Only the image getter does any work: it builds a path from the stored file name and this
 * object's own event ID.
 */
using System;
using System.Collections.Generic;
using SolteDor;

public class MCharaCommentVoteDto
{
    #region 変数

    // アクティブ状態ID
    private int activeStatusId;

    // 総選挙ID
    int mVoteId;

    // 総選挙名
    string voteName;

    // 画像ファイル名
    string imgUrl;

    #endregion

    #region プロパティ

    /// <summary>
    /// アクティブ状態ID
    /// </summary>
    public int ActiveStatusId
    {
        get
        {
            return activeStatusId;
        }
    }

    /// <summary>
    /// 総選挙ID
    /// </summary>
    public int MVoteId
    {
        get { return mVoteId; }
    }

    /// <summary>
    /// 総選挙名
    /// </summary>
    public string VoteName
    {
        get { return voteName; }
    }

    /// <summary>
    /// 画像ファイル名
    /// </summary>
    public string ImgUrl
    {
        get
        {
            // The event ID passed here is this object's own mVoteId, not the one held by
            // VoteHomeDao, so the path follows the response this object was built from.
            return MasterDao.SetPathUrl(imgUrl, MasterDao.KEY.m_vote, MasterDao.SUB_KEY.image_file_name, 0, 0, mVoteId);
        }
    }

    #endregion

    /// <summary>
    /// constructor
    /// データを受け取る
    /// </summary>
    /// <param name="data">Data.</param>
    public MCharaCommentVoteDto(IDictionary<string, object> data)
    {
        // A missing key throws KeyNotFoundException from the indexer, and
        // VoteCharaCommentDao.Using catches that exception and logs it.
        activeStatusId = System.Convert.ToInt32(data["active_status"]);
        mVoteId = System.Convert.ToInt32(data["m_vote_id"]);
        voteName = (string)data["vote_name"];
        imgUrl = (string)data["image_file_name"];
    }
}
