/*
 * Holds one recently voted character entry for the home screen: name, image, comment, rank,
 * character ID and the group last voted for. VoteHomeDao.Using builds one for each item of
 * "recently_vote_info_list". The image uses the same m_vote_chara key as MVoteCharaCommentDto, but
 * it is assembled from domain, event folder and cached name rather than through SetPathUrl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class MVoteInfoDto
{
    #region 変数

    // 総選挙キャラ名
    string name;

    // 画像ファイル名
    string imgUrl;

    // コメント
    string comment;

    // 現在の順位
    int currentRank;

    // 総選挙キャラID
    int charaId;

    // 最終投票グループID
    int lastVoteGroupId;

    // 投票獲得枚数
    int voteTicketNumber;

    #endregion

    #region プロパティ

    /// <summary>
    /// 画像ファイル名
    /// </summary>
    public string ImgUrl
    {
        get
        {
            // mVoteDto is dereferenced directly here. Reading this before VoteHomeDao.Using has
            // stored an event throws NullReferenceException.
            return
                MasterDao.SRC_DOMAIN +
                MasterDao.GetVoteSrcFilePath(MasterDao.KEY.m_vote_chara, MasterDao.SUB_KEY.image_file_name, VoteHomeDao.mVoteDto.MVoteId) +
                MasterDao.SetCacheType(MasterDao.KEY.m_vote_chara, MasterDao.SUB_KEY.image_file_name, imgUrl);
        }
    }

    /// <summary>
    /// 総選挙キャラ名
    /// </summary>
    public string Name
    {
        get { return name; }
    }

    /// <summary>
    /// コメント
    /// </summary>
    public string Comment
    {
        get { return comment; }
    }

    /// <summary>
    /// 現在の順位
    /// </summary>
    public int CurrentRank
    {
        get { return currentRank; }
    }


    /// <summary>
    /// 総選挙キャラID
    /// </summary>
    public int CharaId
    {
        get { return charaId; }
    }

    /// <summary>
    /// 投票を行ったグループID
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
    public MVoteInfoDto(IDictionary<string, object> data)
    {
        // Each indexer throws KeyNotFoundException for a missing key. That exception ends
        // VoteHomeDao.Using's loop and leaves its isDone flag false.
        imgUrl = (string)data["image_file_name"];
        name = (string)data["chara_name"];
        comment = (string)data["chara_comment"];
        currentRank = System.Convert.ToInt32(data["current_rank"]);
        charaId = System.Convert.ToInt32(data["chara_id"]);
        lastVoteGroupId = System.Convert.ToInt32(data["last_m_vote_group_id"]);
    }
}
