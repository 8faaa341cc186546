/*
 * Holds the fever odds and the fever image name for the current vote event. The image getter joins
 * the source domain, a folder path keyed by the event ID that VoteHomeDao currently holds, and a
 * cache-typed file name. It reads VoteHomeDao.mVoteDto each time it is called, so that object must
 * already be loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class MFeverDto
{
    #region 変数

    // フィーバーオッズ（何倍に当たるか設定されることを想定）
    int feverOdds;

    // 画像ファイル名
    string imgUrl;
    #endregion

    #region プロパティ

    /// <summary>
    /// フィーバーオッズ（何倍に当たるか設定されることを想定）
    /// </summary>
    public int FeverOdds
    {
        get { return feverOdds; }
    }

    /// <summary>
    /// 画像ファイル名
    /// </summary>
    public string ImgUrl
    {
        get
        {
            return
                MasterDao.SRC_DOMAIN +
                MasterDao.GetVoteSrcFilePath(MasterDao.KEY.m_vote_fever, MasterDao.SUB_KEY.image_file_name, VoteHomeDao.mVoteDto.MVoteId) +
                MasterDao.SetCacheType(MasterDao.KEY.m_vote_fever,MasterDao.SUB_KEY.image_file_name, imgUrl);
        }
    }

    #endregion

    /// <summary>
    /// constructor
    /// データを受け取る
    /// </summary>
    /// <param name="data">Data.</param>
    public MFeverDto(IDictionary<string, object> data)
    {
        // A null dictionary leaves both fields at their defaults: odds 0 and image name null.
        if (data != null)
        {
            feverOdds = System.Convert.ToInt32(data["fever_odds"]);
            imgUrl = (string)data["fever_image_file_name"];
        }
    }
}
