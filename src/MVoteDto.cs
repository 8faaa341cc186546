/*
 * Holds the main settings of one vote event: status, ID, tickets granted, name, banner image,
 * ticket name, banner background colour and ticket icon. VoteHomeDao.Using builds it from the
 * "vote_event" entry. The other vote DTOs read its MVoteId to locate their images. Both image
 * getters build their URLs on every read, and only TicketIconUrl checks its input first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class MVoteDto
{
    #region 変数
    
    // アクティブ状態ID
    private int activeStatusId;

    // 総選挙ID
    int mVoteId;

    // 獲得チケット数
    int ticketNumber;
    
    // 総選挙名
    string voteName;

    // 画像ファイル名
    string imgUrl;

    // チケット名
    string ticketName;

    // バナー背景色
    Color bgColor;

    // チケット獲得時アイコン画像URL
    string ticketIconUrl;

    #endregion

    #region プロパティ

    /// <summary>
    /// アクティブ状態ID
    /// </summary>
    public int ActiveStatusId
    {
        get { return activeStatusId; }
    }

    /// <summary>
    /// 総選挙ID
    /// </summary>
    public int MVoteId
    {
        get { return mVoteId; }
    }

    /// <summary>
    /// 獲得チケット数
    /// </summary>
    public int TicketNumber
    {
        get { return ticketNumber; }
    }

    /// <summary>
    /// 総選挙名
    /// </summary>
    public string VoteName
    {
        get { return voteName; }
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
                MasterDao.GetVoteSrcFilePath(MasterDao.KEY.m_vote, MasterDao.SUB_KEY.image_file_name, mVoteId) +
                MasterDao.SetCacheType(MasterDao.KEY.m_vote,MasterDao.SUB_KEY.image_file_name, imgUrl);
        }
    }

    /// <summary>
    /// チケット名
    /// </summary>
    public string TicketName
    {
        get { return ticketName; }
    }

    /// <summary>
    /// バナー背景色
    /// </summary>
    public Color BgColor
    {
        get { return bgColor; }
    }

    /// <summary>
    /// チケット獲得時アイコン画像URL
    /// </summary>
    public string TicketIconUrl
    {
        get
        {
            // A null or empty icon name returns null without calling SetPathUrl.
            if (string.IsNullOrEmpty(ticketIconUrl))
            {
                return null;
            }
            else
            {
                // Unlike ImgUrl, the icon path is built with the none keys and zero IDs instead of
                // this event's ID.
                return MasterDao.SetPathUrl(ticketIconUrl, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
            }
        }
    }

    #endregion

    /// <summary>
    /// constructor
    /// データを受け取る
    /// </summary>
    /// <param name="data">Data.</param>
    public MVoteDto(IDictionary<string, object> data)
    {
        // A null dictionary leaves every field at its default: zero IDs, null strings and a zero
        // Color.
        if (data != null)
        {
            activeStatusId = System.Convert.ToInt32(data["active_status"]);
            mVoteId = System.Convert.ToInt32(data["m_vote_id"]);
            ticketNumber = System.Convert.ToInt32(data["get_ticket_number"]);
            voteName = (string)data["vote_name"];
            imgUrl = (string)data["image_file_name"];
            ticketName = (string)data["ticket_name"];
            // A string such as "#FF8800" parses to red 1, green about 0.53, blue 0 and alpha 1.
            // The returned success flag is ignored, so a string that does not parse raises no
            // error.
            ColorUtility.TryParseHtmlString((string)data["background_color"], out bgColor);
            ticketIconUrl = (string)data["ticket_icon_file_name"];
        }
    }
}
