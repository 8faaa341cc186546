using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 獲得クーポン情報Dto
/// </summary>
public class GetCouponInfoDto
{
    #region 変数定義
    private int mGetItemId;           // 獲得アイテムID
    private int couponType;           // クーポン種類 1<<チケット交換クーポン、2<<称号購入クーポン、3<<衣装購入クーポン
    private string conditionType;     // チケット交換券の条件 1<<制限付き、2<<制限なし
    private string couponName;        // クーポンアイテム名
    private int count;                // 個数
    #endregion //変数定義

    /// <summary>
    /// コンストラクタ
    /// データ受け取る
    /// </summary>
    public GetCouponInfoDto(IDictionary<string, object> data)
    {
        // All five keys must be present or the constructor throws KeyNotFoundException.
        mGetItemId = System.Convert.ToInt32(data["m_get_item_id"]);
        couponType = System.Convert.ToInt32(data["coupon_type"]);
        // conditionType is read as a string even though its codes are numeric. A JSON number in
        // this field would throw InvalidCastException.
        conditionType = (string)data["condition_type"];
        couponName = (string)data["coupon_name"];
        // Count is stored as sent and is not checked for range.
        count = System.Convert.ToInt32(data["count"]);
    }

    #region プロパティ
    /// <summary>
    /// 獲得アイテムID
    /// </summary>
    public int MGetItemId
    {
        get { return mGetItemId; }
    }

    /// <summary>
    /// クーポン種類 1<<チケット交換クーポン、2<<称号購入クーポン、3<<衣装購入クーポン
    /// </summary>
    public int CouponType
    {
        get { return couponType; }
    }

    /// <summary>
    /// チケット交換券の条件 1<<制限付き、2<<制限なし
    /// </summary>
    public string ConditionType
    {
        get { return conditionType; }
    }

    /// <summary>
    /// クーポンアイテム名
    /// </summary>
    public string CouponName
    {
        get { return couponName; }
    }

    /// <summary>
    /// 個数
    /// </summary>
    public int Count
    {
        get { return count; }
    }
    #endregion
}
