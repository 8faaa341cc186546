/*
 * Holds one gift-box entry with fields copied from a response dictionary, and turns its icon file
 * name into a path each time it is read.
 */
using System.Collections.Generic;

//ギフト一覧Dto
public class GiftDto
{
    // ユニークID
    private int uStockId;
    // 有効期限
    private string receiveEndDate;
    // アイテムタイプ
    private int itemType;
    // アイコンファイル名
    private string iconFilePath;
    // アイテム名
    private string itemName;
    // プレゼント送信者名/プレゼント受け取り
    private string sendInfo;
     

    public GiftDto(IDictionary<string, object> data) {
        // Null data leaves every field at its default, 0 or null; GiftDao passes null for null
        // list elements.
        if(null != data){
            // A missing key throws KeyNotFoundException, which GiftDao.Using catches and logs.
            this.uStockId = System.Convert.ToInt32(data["u_stock_id"]);
            this.receiveEndDate = (string)data["receive_end_date"];
            this.itemType = System.Convert.ToInt32(data["item_type"]);
            this.iconFilePath = (string)data["icon_file_path"];
            this.itemName = (string)data["item_name"];
            // A non-string value under any of these string keys throws InvalidCastException
            // instead.
            this.sendInfo = (string)data["send_info"];
        }
    }

    // ユニークID
    public int UStockId { get { return uStockId; } }
    // 有効期限
    public string ReceiveEndDate { get { return receiveEndDate; } }
    // アイテムタイプ
    public int ItemType { get { return itemType; } }
    // アイコンファイル名
    public string IconFilePath { get { return 
            MasterDao.SetPathUrl(this.iconFilePath, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
        } }
    // アイテム名
    public string ItemName { get { return itemName; } }
    // プレゼント送信者名/プレゼント受け取り
	public string SendInfo { get { return sendInfo; } }
}
