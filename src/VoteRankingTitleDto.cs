/*
 * Holds the master data for one vote title (ID, event ID, name and sort order), read from a parsed
 * response dictionary in which every key is optional.
 */
using System;
using System.Collections.Generic;

public class VoteRankingTitleDto {
    //ランキング部title
    private int voteTitleId;
    private int voteId;
    private string name;
    private int sortNumber;

    /// <summary>
    /// A missing key leaves the number at 0 and the name at null. A name that is present but not a
    /// string throws InvalidCastException from the cast.
    /// </summary>
    public VoteRankingTitleDto(IDictionary<string, object> data)
	{
        voteTitleId = data.ContainsKey("m_vote_title_id") ? Convert.ToInt32(data["m_vote_title_id"]) : voteTitleId;
        voteId = data.ContainsKey("m_vote_id") ? Convert.ToInt32(data["m_vote_id"]) : voteId;
        name = data.ContainsKey("vote_title_name") ? (string)data["vote_title_name"] : name;
        sortNumber = data.ContainsKey("sort_number") ? Convert.ToInt32(data["sort_number"]) : sortNumber;
    }

    /// <summary>
    /// 称号マスターID取得
    /// </summary>
    public int VoteTitleId
    {
        get { return voteTitleId; }
    }

    /// <summary>
    /// イベントID取得
    /// </summary>
    public int VoteId
    {
        get { return voteId; }
    }

    /// <summary>
    /// 名前取得
    /// </summary>
    public string Name
    {
        get { return name; }
    }

    /// <summary>
    /// 並べる順を取得
    /// </summary>
    public int SortNumber
    {
        get { return sortNumber; }
    }
}
