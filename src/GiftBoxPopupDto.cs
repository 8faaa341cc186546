/*
 * Read-only view of one gift entry, built from a parsed JSON object. The constructor reads each
 * field only when its key is present and otherwise leaves 0 or an empty string; a null dictionary
 * leaves every field at its default. IconFilePath builds a full URL from the stored path each time
 * it is read.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// プレゼントボックス
/// </summary>
public class GiftBoxPopupDto
{
    // ストックID
    private int uStockId;
    /// <summary>
    /// ストックID
    /// </summary>
    public int UStockId
    {
        get{ return uStockId; }
    }

    // アイテムタイプ
    private int itemType;
    /// <summary>
    /// アイテムタイプ
    /// </summary>
    public int ItemType
    {
        get{ return itemType; }
    }

    // アイコンファイルパス
    private string iconFilePath = string.Empty;
    /// <summary>
    /// アイコンファイルパス　取得時にパスを整形して返す
    /// </summary>
    public string IconFilePath
    {
        get
        {
            // Empty values and the literal UNKNOWN are returned unchanged, so emptiness checks
            // still work. Any other path, such as a/b.png, becomes SRC_DOMAIN + a/b.png + "?" +
            // the cache-type parameter name + "=" + the integer value of CACHE_TYPE.Persistent.
            if (!string.IsNullOrEmpty(iconFilePath) && iconFilePath != "UNKNOWN")
            {
                return MasterDao.SRC_DOMAIN + iconFilePath + "?" + MasterDao.MCacheTypeParamName + "=" + Convert.ToInt32(FileUtility.CACHE_TYPE.Persistent).ToString();
            }
            else
            {
                return iconFilePath;
            }
        }
    }
    // アイテム名
    private string itemName = string.Empty;
    /// <summary>
    /// アイテム名
    /// </summary>
    public string ItemName
    {
        get{ return itemName; }
    }

    // ギフトメッセージ
    private string sendInfo = string.Empty;
    /// <summary>
    /// ギフトメッセージ
    /// </summary>
    public string SendInfo
    {
        get{ return sendInfo; }
    }

    // 期限
    private string receiveEndDate = string.Empty;
    /// <summary>
    /// 期限
    /// </summary>
    public string ReceiveEndDate
    {
        get{ return receiveEndDate; }
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="data">データ</param>
    public GiftBoxPopupDto(IDictionary<string, object> data)
    {
        if (data != null)
        {

            // Convert.ToInt32 accepts the numeric values the JSON parser produces and numeric
            // strings, and a null value gives 0. For the string fields below, a present key
            // holding a non-string value makes the cast throw.
            uStockId = data.ContainsKey("u_stock_id") ? Convert.ToInt32(data["u_stock_id"]) : 0;
            itemType = data.ContainsKey("item_type") ? Convert.ToInt32(data["item_type"]) : 0;
            iconFilePath = data.ContainsKey("icon_file_path") ? (string)data["icon_file_path"] : string.Empty;
            itemName = data.ContainsKey("item_name") ? (string)data["item_name"] : string.Empty;
            sendInfo = data.ContainsKey("send_info") ? (string)data["send_info"] : string.Empty;
            receiveEndDate = data.ContainsKey("receive_end_date") ? (string)data["receive_end_date"] : string.Empty;
        }
    }
}
