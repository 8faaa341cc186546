/*
 * Wraps one item-acquisition result dictionary and resolves its file names into paths through
 * MasterDao.SetPathUrl. The constructor copies only the keys that are present. The URL properties
 * pick between a master lookup, the raw value, and path resolution based on itemType.
 */
using System.Collections.Generic;

/// <summary>
/// Every field starts at its default and the constructor falls back to that same field, so an
/// absent key leaves a string null, a number 0 and the flag false.
/// </summary>
public class GetItemInfoDto
{
    //プロパティ
    //アイテム名
    private string itemName;
    //アイテム説明
    private string itemDetails;
    //アイテムサムネ
    private string itemImage;
    //アイテムのレート
    private int rate;
    //アイテム種別
    private int itemType;
    //ゲット看板ID
    private int mGstoryId;
    //ゲットキャラID
    private int mCharaId;
    //キャラコメント
    private string charaComment;
    //キャラフル画像
    private string charaImage;
    //キャラパフォーマス
    private string performanceImage;
    //ダウンロードファイル名
    private string downloadFileName;
    //解放したキャラIDを格納
    private int releasCharaId;
    //マイルームに解放可能かフラグ
    private bool myroomReleasFlag;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="data">タブレスポンス</param>
    public GetItemInfoDto(IDictionary<string, object> data) {

        //アイテム名
        this.itemName = data.ContainsKey("item_name") ? (string)data["item_name"] : this.itemName;
        //アイテム説明
        this.itemDetails = data.ContainsKey("item_details") ? (string)data["item_details"] : this.itemDetails;
        //アイテムサムネ
        this.itemImage = data.ContainsKey("item_image") ? (string)data["item_image"] : this.itemImage;
        //アイテムのレート
        this.rate = data.ContainsKey("rate") ? System.Convert.ToInt32(data["rate"]) : this.rate;
        //アイテム種別
        this.itemType = data.ContainsKey("item_type") ? System.Convert.ToInt32(data["item_type"]) : this.itemType;
        //ゲット看板ID
        this.mGstoryId = data.ContainsKey("m_gstory_id") ? System.Convert.ToInt32(data["m_gstory_id"]) : this.mGstoryId;
        //ゲットキャラID
        this.mCharaId = data.ContainsKey("m_chara_id") ? System.Convert.ToInt32(data["m_chara_id"]) : this.mCharaId;
        //キャラコメント
        this.charaComment = data.ContainsKey("chara_comment") ? (string)data["chara_comment"] : this.charaComment;
        //キャラフル画像
        this.charaImage = data.ContainsKey("chara_image") ? (string)data["chara_image"] : this.charaImage;
        //キャラパフォーマス
        this.performanceImage = data.ContainsKey("performance_image") ? (string)data["performance_image"] : this.performanceImage;
        //ダウンロードファイル名
        this.downloadFileName = data.ContainsKey("download_file_name") ? (string)data["download_file_name"] : this.downloadFileName;
        //解放したキャラIDを格納
        this.releasCharaId = data.ContainsKey("releas_chara_id") ? System.Convert.ToInt32(data["releas_chara_id"]) : this.releasCharaId;
        //マイルームに解放可能かどうか
        this.myroomReleasFlag = data.ContainsKey("myroom_releas_flag") ? System.Convert.ToBoolean(data["myroom_releas_flag"]) : this.myroomReleasFlag;
    }

    /// <summary>
    /// These getters return raw values as received; the *Url properties below give the resolved
    /// paths.
    /// </summary>
    public string ItemName { get { return this.itemName;    } }
    public string ItemDetails { get { return this.itemDetails;    } }
    public string ItemImage { get { return this.itemImage;    } }
    public int Rate { get { return this.rate;    } }
    public int ItemType { get { return this.itemType;    } }
    public int MGstoryId { get { return this.mGstoryId;    } }
    public int MCharaId { get { return this.mCharaId;    } }
    public string CharaComment { get { return this.charaComment;    } }
    public string CharaImage { get { return this.charaImage;    } }
    public string PerformanceImage { get { return this.performanceImage;    } }
    public string DownloadFileName { get { return this.downloadFileName;    } }
    public int ReleasCharaId { get { return this.releasCharaId;    } }
    public bool MyroomReleasFlag { get { return this.myroomReleasFlag;    } }

    //キャラフル画像パス取得
    public string CharaImageUrl
    {
        get
        {
            // Resolves on every read; the KEY.none, SUB_KEY.none and zero arguments are used for
            // all of this class's paths.
            return MasterDao.SetPathUrl(this.charaImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
        }
    }
    //キャラパフォーマス画像パス取得
    public string PerformanceImageUrl
    {
        get
        {
            // Reads through the PerformanceImage property, which returns the same field.
            return MasterDao.SetPathUrl(this.PerformanceImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
        }
    }
    //アイテムサムネ画像パス取得
    public string GetItemImageUrl
    {
        get
        {
            // For item type 1 the thumbnail comes from the story master record for mGstoryId
            // rather than from item_image.
            if (this.itemType == 1) {
                // mGstoryId is 0 when "m_gstory_id" was absent, so a type 1 item needs that key
                // for the lookup to find its record.
                MGstoryDto gstoryMasterDao = MasterDao.MGstoryDao.GetDto(this.mGstoryId);
                return gstoryMasterDao.ImgUrl;
            } else {
                // All other item types resolve item_image the same way as the character images.
                return MasterDao.SetPathUrl(this.itemImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
            }
        }
    }
    //ダウンロードファイルパス取得
    public string GetDownloadFileUrl
    {
        get
        {
            // For item type 8 the download name is returned unchanged, not run through SetPathUrl.
            if (this.itemType == 8){
                return this.downloadFileName;
            } else {
                // Every other item type treats download_file_name as a name to resolve into a
                // path.
                return MasterDao.SetPathUrl(this.downloadFileName, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
            }
        }
    }
}
