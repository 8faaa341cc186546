/*
 * Holds the master data for one vote group (name, details, description and sort order), read from
 * a parsed response dictionary in which every key is optional.
 */
using System;
using System.Collections.Generic;

public class VoteRankingGroupDto {
    //投票グループのマスタ管理Dto
    private int voteGroupId;
    private int voteId;
    private string name;
    private string details;
    private string description;
    private int sortNumber;

    /// <summary>
    /// A missing key leaves the field at its default: 0 for numbers, null for strings. A present
    /// null string stays null, and a present value that is not a string throws InvalidCastException
    /// from the cast.
    /// </summary>
    public VoteRankingGroupDto(IDictionary<string, object> data)
	{
        voteGroupId = data.ContainsKey("m_vote_group_id") ? Convert.ToInt32(data["m_vote_group_id"]) : voteGroupId;
        voteId = data.ContainsKey("m_vote_id") ? Convert.ToInt32(data["m_vote_id"]) : voteId;
        name = data.ContainsKey("group_name") ? (string)data["group_name"] : name;
        details = data.ContainsKey("details") ? (string)data["details"] : details;
        description = data.ContainsKey("description") ? (string)data["description"] : description;
        sortNumber = data.ContainsKey("sort_number") ? Convert.ToInt32(data["sort_number"]) : sortNumber;

    }

    /// <summary>
    /// グループのマスターID取得
    /// </summary>
    public int VoteGroupId
    {
        get { return voteGroupId; }
    }

    /// <summary>
    /// イベントID取得
    /// </summary>
    public int VoteId
    {
        get { return voteId; }
    }

    /// <summary>
    /// グループ名取得
    /// </summary>
    public string Name
    {
        get { return name; }
    }

    /// <summary>
    /// 内容取得
    /// </summary>
    public string Details
    {
        get { return details; }
    }

    /// <summary>
    /// 説明文取得
    /// </summary>
    public string Description
    {
        get { return description; }
    }

    /// <summary>
    /// 並べる順を取得
    /// </summary>
    public int SortNumber
    {
        get { return sortNumber; }
    }
}
