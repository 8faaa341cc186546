/*
 * Holds the master data for one vote character, read from a parsed response dictionary with
 * optional keys. Its image property builds a full URL through MasterDao from the stored file name
 * and this object's own event ID.
 */
using System;
using System.Collections.Generic;

public class VoteRankingCharaDto {
    /// <summary>
    /// 投票キャラのマスタ管理Dto
    /// </summary>
    private int voteCharaId;
    private int voteId;
    private string name;
    private string imgUrl;
    private int sortNumber;

	/// <summary>
	/// A missing key leaves the numbers at 0 and the strings at null. A string key that is present
	/// is hard-cast, so a value that is not a string throws InvalidCastException.
	/// </summary>
	public VoteRankingCharaDto(IDictionary<string, object> data)
	{
        voteCharaId = data.ContainsKey("m_vote_chara_id") ? Convert.ToInt32(data["m_vote_chara_id"]) : voteCharaId;
        voteId = data.ContainsKey("m_vote_id") ? Convert.ToInt32(data["m_vote_id"]) : voteId;
        name = data.ContainsKey("chara_name") ? (string)data["chara_name"] : name;
        imgUrl = data.ContainsKey("image_file_name") ? (string)data["image_file_name"] : imgUrl;
        sortNumber = data.ContainsKey("sort_number") ? Convert.ToInt32(data["sort_number"]) : sortNumber;
    }

    /// <summary>
    /// キャラのマスタID
    /// </summary>
    public int VoteCharaId
    {
        get { return voteCharaId; }
    }

    /// <summary>
    /// イベントID取得
    /// </summary>
    public int VoteId
    {
        get { return voteId; }
    }

    /// <summary>
    /// キャラ名取得
    /// </summary>
    public string Name
    {
        get { return name; }
    }

    /// <summary>
    /// 画像URL取得
    /// </summary>
    public string ImgUrl
    {
        // The path is keyed by the voteId stored here, so characters from different events get
        // different paths.
        get { return MasterDao.SRC_DOMAIN + MasterDao.GetVoteSrcFilePath(MasterDao.KEY.m_vote_chara, MasterDao.SUB_KEY.image_file_name, voteId) + MasterDao.SetCacheType(MasterDao.KEY.m_vote_chara, MasterDao.SUB_KEY.image_file_name, imgUrl); }
    }

    /// <summary>
    /// 優先順位取得
    /// </summary>
    public int SortNumber
    {
        get { return sortNumber; }
    }
}
