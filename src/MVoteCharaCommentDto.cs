/*
 * Holds one character's comment entry in a vote event: character ID, name, image, comment text,
 * current rank and the group last voted for. VoteCharaCommentDao.Using creates one of these for
 * each item of the server's comment list. The constructor reads all six keys at once, so a
 * dictionary that lacks any one of them fails the whole object.
 */
using System;
using System.Collections.Generic;
using SolteDor;

public class MVoteCharaCommentDto
{
    #region 変数

    // 総選挙キャラID
    int charaId;

    // 総選挙キャラ名
    string charaName;

    // 画像ファイル名
    string imgUrl;

    // コメント
    string charaComment;

    // 現在の順位
    int currentRank;

    // 最終投票グループID
    int lastVoteGroupId;

    #endregion

    #region プロパティ

    /// <summary>
    /// 総選挙キャラID
    /// </summary>
    public int CharaId
    {
        get { return charaId; }
    }

    /// <summary>
    /// 総選挙キャラ名
    /// </summary>
    public string CharaName
    {
        get { return charaName; }
    }

    /// <summary>
    /// 画像ファイル名
    /// </summary>
    public string ImgUrl
    {
        get
        {
            // The folder comes from VoteHomeDao.mVoteDto's event ID, not from
            // VoteCharaCommentDao's own event. Reading this before VoteHomeDao has stored an event
            // throws NullReferenceException.
            return MasterDao.SetPathUrl(imgUrl, MasterDao.KEY.m_vote_chara, MasterDao.SUB_KEY.image_file_name, 0, 0, VoteHomeDao.mVoteDto.MVoteId);        }
    }

    /// <summary>
    /// コメント
    /// </summary>
    public string CharaComment
    {
        get { return charaComment; }
    }

    /// <summary>
    /// 現在の順位
    /// </summary>
    public int CurrentRank
    {
        get { return currentRank; }
    }

    /// <summary>
    /// 最終投票グループID
    /// </summary>
    public int LastVoteGroupId
    {
        get { return lastVoteGroupId; }
    }

    #endregion

    /// <summary>
    /// constructor
    /// データを受け取る
    /// </summary>
    /// <param name="data">Data.</param>
    public MVoteCharaCommentDto(IDictionary<string, object> data)
    {
        charaId      = System.Convert.ToInt32(data["chara_id"]);
        charaName    = (string)data["chara_name"];
        imgUrl       = (string)data["image_file_name"];
        charaComment = (string)data["chara_comment"];
        currentRank  = System.Convert.ToInt32(data["current_rank"]);
        // The server key carries an "m_" prefix that the field name drops.
        lastVoteGroupId = System.Convert.ToInt32(data["last_m_vote_group_id"]);
    }
}
