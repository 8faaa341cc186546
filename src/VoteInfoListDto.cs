/*
 * Parses one character's vote-screen entry: its ID, name, release date, image file name and two
 * lists of IDs. Each ID list has repeats removed. The image property builds a full URL through
 * MasterDao, using the event ID that VoteOfficeDao holds at the moment it is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class VoteInfoListDto
{
    //投票情報受け渡し用Dto
    private int voteCharaId; //投票キャラのマスタID
    private List<int> voteTitleIdList; //投票させる部のID
    private String charaName; //キャラ名
    private String releaseDate; //公開日
    private String imgFileName;
    private List<int> voteGroupIdList;

	public VoteInfoListDto(IDictionary<string, object> data)
	{
        //部情報取得
        voteCharaId = Convert.ToInt32(data["chara_id"]);

        // The cast with "as" turns a value that is not a list into null, which gives an empty
        // list. The key itself must still be present, because the indexer is used.
        IList m_vote_title_id_listList = data["m_vote_title_id_list"] as IList;
        voteTitleIdList = new List<int>(m_vote_title_id_listList != null ? m_vote_title_id_listList.Count : 0);
        if (m_vote_title_id_listList != null)
        {
            foreach (object item in m_vote_title_id_listList)
            {
                int id = Convert.ToInt32(item);
                // Repeats are dropped and the first occurrence keeps its position, so [3, 1, 3]
                // becomes [3, 1]. Contains scans the whole list, so each check costs time in
                // proportion to the list's length.
                if (!voteTitleIdList.Contains(id))
                    this.voteTitleIdList.Add(id);
            }
        }
        // These are hard casts: a null value stays null, and a value that is not a string throws
        // InvalidCastException.
        charaName = (String)data["chara_name"];
        releaseDate = (String)data["release_date"];
        imgFileName = (String)data["image_file_name"];
        // Uses the same handling as the title list above: a value that is not a list gives an
        // empty list, and repeats are removed.
        IList m_vote_group_id_listList = data["m_vote_group_id_list"] as IList;
        voteGroupIdList = new List<int>(m_vote_group_id_listList != null ? m_vote_group_id_listList.Count : 0);
        if (m_vote_group_id_listList != null)
        {
            foreach (object item in m_vote_group_id_listList)
            {
                int id = Convert.ToInt32(item);
                if (!voteGroupIdList.Contains(id))
                    voteGroupIdList.Add(id);
            }
        }
	}

    /// <summary>
    /// 投票するキャラのマスタID取得
    /// </summary>
    public int VoteCharaId
    {
        get { return voteCharaId; }
    }

    /// <summary>
    /// 投票させる部ID取得
    /// </summary>
    public List<int> VoteTitleIdList
    {
        get { return voteTitleIdList; }
    }

    public List<int> VoteGroupIdList
    {
        get { return voteGroupIdList; }
    }

    /// <summary>
    /// キャラの名前取得
    /// </summary>
    public string CharaName
    {
        get { return charaName; }
    }

    /// <summary>
    /// いつから開始か
    /// </summary>
    public string ReleaseDate
    {
        get { return releaseDate; }
    }

    /// <summary>
    /// 画像URL取得
    /// </summary>
    public string ImgFileName
    {
        // The event ID comes from VoteOfficeDao.VoteEventDto, not from this object, and is read
        // each time the property is accessed, so the URL depends on which event is loaded at that
        // moment.
        get { return MasterDao.SRC_DOMAIN + MasterDao.GetVoteSrcFilePath(MasterDao.KEY.m_vote_chara, MasterDao.SUB_KEY.image_file_name, VoteOfficeDao.VoteEventDto.MVoteId) + MasterDao.SetCacheType(MasterDao.KEY.m_vote_chara, MasterDao.SUB_KEY.image_file_name, imgFileName); }
    }
}
