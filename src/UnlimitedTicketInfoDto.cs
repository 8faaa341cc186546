/*
 * Holds one bonus challenge-ticket record from the server: ticket ID, where the ticket may be
 * used, expiry time, the server's current time, an interval in minutes and the ticket name. The
 * constructor copies the six keys once, and every property is read-only. Both times stay as
 * strings in the format the field comments give, so any date comparison is left to callers.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 挑戦可能数加算分情報DTO
/// </summary>
public class UnlimitedTicketInfoDto
{
    #region 変数定義
    private int unlimitedTicketId;                      // 商品ID
    private int ticketUseStatus;                        // 回数制限付きの「挑戦チケット増加分」を有効期限内に使用すると、遊べる時間が延長されます 1<<スマホライブ、2<<ソシャゲ、3<<どちらでも使用可
    private string limitTime;                           // 有効期限（YYYY-MM-DD hh:mm:ss）
    /// <summary>
    /// Both times arrive as strings in the same response, so comparing LimitTime with NowTime does
    /// not depend on the device clock.
    /// </summary>
    private string nowTime;                             // 現在時刻（YYYY-MM-DD hh:mm:ss）
    private int limitTimeInterval;                      // 限界の差異（分）
    private string ticketName;                          // チケット名
    #endregion //変数定義

    /// <summary>
    /// コンストラクタ
    /// データ受け取る
    /// </summary>
    public UnlimitedTicketInfoDto(IDictionary<string, object> data)
    {
        // A missing key throws KeyNotFoundException from the indexer, and a null data throws
        // NullReferenceException. The constructor handles neither.
        unlimitedTicketId = System.Convert.ToInt32(data["m_unlimited_ticket_id"]);
        ticketUseStatus = System.Convert.ToInt32(data["ticket_use_status"]);
        limitTime = (string)data["limit_time"];
        nowTime = (string)data["now_time"];
        limitTimeInterval = System.Convert.ToInt32(data["limit_time_interval"]);
        ticketName = (string)data["ticket_name"];
    }

    #region プロパティ
    /// <summary>
    /// 商品ID
    /// </summary>
    public int UnlimitedTicketId
    {
        get { return unlimitedTicketId; }
    }

    /// <summary>
    ///回数制限付きの「挑戦チケット増加分」を有効期限内に使用すると、遊べる時間が延長されます 1<<スマホライブ、2<<ソシャゲ、3<<どちらでも使用可
    /// </summary>
    public int TicketUseStatus
    {
        get { return ticketUseStatus; }
    }

    /// <summary>
    /// 有効期限（YYYY-MM-DD hh:mm:ss）
    /// </summary>
    public string LimitTime
    {
        get { return limitTime; }
    }

    /// <summary>
    /// 現在時刻（YYYY-MM-DD hh:mm:ss）
    /// </summary>
    public string NowTime
    {
        get { return nowTime; }
    }

    /// <summary>
    /// 限界の差異（分）
    /// </summary>
    public int LimitTimeInterval
    {
        get { return limitTimeInterval; }
    }

    /// <summary>
    /// チケット名
    /// </summary>
    public string TicketName
    {
        get { return ticketName; }
    }
    #endregion
}
