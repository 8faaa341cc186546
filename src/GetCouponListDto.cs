/*
 * Holds one coupon parsed from the "coupon_list" response, exposed through read-only getters.
 */
using System;
using System.Collections.Generic;
using SolteDor;

public class GetCouponListDto {
    //--------------------------------------------------------------------------------------------
    //プロパティ
    //--------------------------------------------------------------------------------------------
    //商品ID
    private int mGetItemId;
    //クーポン種別
    private int couponType;
    //クーポンの名称
    private string name;
    //枚数
    private int count;
    //開始日付
    private string startDate;
    //終了日時
    private string endDate;
    //画像URL
    private string imageUrl;


    /// <summary>
    /// Each key is read with the indexer, so a missing key throws KeyNotFoundException, which
    /// GetCouponListDao catches and logs.
    /// </summary>
    public GetCouponListDto(IDictionary<string, object> data, string index) {
        // Convert.ToInt32 turns a boxed long or numeric string into an int and turns a JSON null
        // into 0.
        this.mGetItemId = System.Convert.ToInt32(data["m_get_item_id"]);
        this.couponType = System.Convert.ToInt32(data["coupon_type"]);
        // The direct cast keeps a null as null, but a value that is not a string, such as a
        // number, throws InvalidCastException.
        this.name = (string)data["name"];
        this.count = System.Convert.ToInt32(data["count"]);
        // Dates are kept as the raw strings from the response and never parsed.
        this.startDate = (string)data["start_date"];
        this.endDate = (string)data["end_date"];
        // The stored value is a raw path or file name; unlike other DTOs, no path resolution is
        // applied here.
        this.imageUrl = (string)data["image_url"];
    }

    //--------------------------------------------------------------------------------------------
    //ゲッター
    //--------------------------------------------------------------------------------------------
    //商品ID
    public int MGetItemId{ get { return mGetItemId; } }
    //クーポン種別
    public int CouponType { get { return couponType; } }
    //クーポンの名称
    public string Name { get { return name; } }
    //枚数
    public int Count { get { return count; } }
    //開始日付
    public string StartDate { get { return startDate; } }
    //終了日時
    public string EndDate { get { return endDate; } }
    //画像URL
    public string ImageUrl { get { return imageUrl; } }
}
