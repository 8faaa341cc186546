using System;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// MVoteGroupオブジェクトのDTO
/// </summary>
public class MVoteGroupDto
{
    #region 変数
    
    // 総選挙女優グループID
    int voteGroupId;

    // １.グループの名称
    string groupName;

    // ２.グループの概要
    string details;

    // ３.獲得枚数の説明文
    string description;
    #endregion

    #region プロパティ
    /// <summary>
    /// 総選挙女優グループID
    /// </summary>
    public int VoteGroupId
    {
        get { return voteGroupId; }
    }

    /// <summary>
    /// 総選挙女優グループ名
    /// </summary>
    public string GroupName
    {
        get { return groupName; }
    }

    /// <summary>
    /// グループの概要
    /// </summary>
    public string Details
    {
        get { return details; }
    }

    /// <summary>
    /// 獲得枚数の説明文
    /// </summary>
    public string Description
    {
        get { return description; }
    }

    #endregion

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="data">Data.</param>
    public MVoteGroupDto(IDictionary<string, object> data)
    {
        // All four keys are required. The server key group_name becomes GroupName.
        voteGroupId = System.Convert.ToInt32(data["m_vote_group_id"]);
        groupName = (string)data["group_name"];
        details = (string)data["details"];
        description = (string)data["description"];
    }
}
