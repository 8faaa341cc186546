using System.Collections.Generic;
using SolteDor;

/// <summary>
/// お知らせのデータをもつDTO
/// </summary>
public class MVoteNewsTopicDto
{
    #region 変数

    // お知らせ日
    string displayDate;

    // お知らせタイトル
    string voteTopicsTitle;

    // リンク先URL
    string linkUrl;

    #endregion

    #region プロパティ

    /// <summary>
    /// お知らせ日
    /// </summary>
    public string DisplayDate
    {
        get { return displayDate; }
    }

    /// <summary>
    /// お知らせタイトル
    /// </summary>
    public string VoteTopicsTitle
    {
        get { return voteTopicsTitle; }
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
    public MVoteNewsTopicDto(IDictionary<string, object> data)
    {
        // All three keys are required. displayDate is kept as the server's string and is not
        // parsed.
        displayDate = (string)data["display_date"];
        voteTopicsTitle = (string)data["topics_title"];
        // The link is returned as sent, with no path or domain added.
        linkUrl = (string)data["link_url"];
    }
}
