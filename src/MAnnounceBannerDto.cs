/*
 * Wraps one announcement-banner row, requiring most keys and defaulting only the A/B test id. It
 * keeps the raw image value and resolves it into a full path only when ImgUrl is read, while the
 * counting name is taken from the raw value.
 */
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// アナウンスバナー情報テーブルのDto
/// </summary>
public class MAnnounceBannerDto
{
    private int homeAnounceId;
    private int homeLayoutId;
    private string imgUrl;
    private int actionType;
    private string actionData;
    private int abtestId;

    public MAnnounceBannerDto(IDictionary<string, object> data)
    {
        // These keys are required: a missing one makes the dictionary indexer throw, and a
        // non-string "img" or "data" value fails the cast.
        homeAnounceId = Convert.ToInt32(data["habid"]);
        homeLayoutId  = Convert.ToInt32(data["hlid"]);
        imgUrl        = (string)data["img"];
        actionType    = Convert.ToInt32(data["type"]);
        actionData    = (string)data["data"];
        // Rows without "abid" get 0 here.
        abtestId = data.ContainsKey("abid") ? Convert.ToInt32(data["abid"]) : 0;
    }

    public string ImgUrl { get { return MasterDao.SetPathUrl(imgUrl, MasterDao.KEY.m_home_announce_banner, MasterDao.SUB_KEY.image_file_name); } }
    public int HomeAnounceId { get { return homeAnounceId; } }
    public int HomeLayoutId { get { return homeLayoutId; } }
    public int ActionType { get { return actionType; } }
    public string ActionData { get { return actionData; } }
    public int AbtestId { get { return abtestId; } }
    /// <summary>
    /// Uses the unresolved value, e.g. "banner_01.png" gives "banner_01".
    /// </summary>
    public string ImgFileNameForCount { get { return Path.GetFileNameWithoutExtension(imgUrl); } }
}
