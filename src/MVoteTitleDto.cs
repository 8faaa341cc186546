using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// MVoteTitleオブジェクトのDTO
/// </summary>
public class MVoteTitleDto
{
    #region 変数
    
	// 称号名
    string titleName;
    #endregion

	#region プロパティ
    /// <summary>
	/// 称号名
    /// </summary>
    public string TitleName
    {
        get { return titleName; }
    }
	
    #endregion

	/// <summary>
	/// constructor
	/// </summary>
	/// <param name="data">Data.</param>
	public MVoteTitleDto(IDictionary<string, object> data)
	{
        // Only title_name is read. The title id is the dictionary key used by VoteOfficeDao.
        titleName = (string)data["title_name"];
	}
}
