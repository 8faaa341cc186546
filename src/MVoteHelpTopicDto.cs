/*
 * Holds one help topic of the vote home screen: an image and a link URL. The image URL is built on
 * every read from the source domain, the current event's folder (found through
 * VoteHomeDao.mVoteDto) and the cache-typed file name. The link is returned exactly as stored.
 */
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class MVoteHelpTopicDto
{
    #region 変数

    // おたすけ画像
    string imgUrl;

    // リンク先URL
    string linkUrl;

    #endregion

    #region プロパティ

    /// <summary>
    /// おたすけ画像
    /// </summary>
    public string ImgUrl
    {
        get {
            return
                MasterDao.SRC_DOMAIN +
                MasterDao.GetVoteSrcFilePath(MasterDao.KEY.m_vote_help, MasterDao.SUB_KEY.image_file_name, VoteHomeDao.mVoteDto.MVoteId) +
                MasterDao.SetCacheType(MasterDao.KEY.m_vote_help, MasterDao.SUB_KEY.image_file_name, imgUrl);
        }
    }

    /// <summary>
    /// リンク先URL
    /// </summary>
    public string LinkUrl
    {
        get { return linkUrl; }
    }

    #endregion

    /// <summary>
    /// constructor
    /// データを受け取る
    /// </summary>
    /// <param name="data">Data.</param>
    public MVoteHelpTopicDto(IDictionary<string, object> data)
    {
        imgUrl = (string)data["image_file_name"];
        linkUrl = (string)data["link_url"];
    }
}
