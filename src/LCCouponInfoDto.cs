/*
 * Holds one coupon record built from a string-keyed dictionary, converting numeric entries with
 * Convert.ToInt32 and casting text entries directly, then exposes them read-only; the image path
 * is resolved through MasterDao on every read.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class LCCouponInfoDto
{
    private int mGetItemId;
    private int couponType;
    private string name;
    private int count;
    private string startDate;
    private string endDate;
    private string imageUrl;
    private int discountPoint;

    /// <summary>
    /// Captured once at construction and used only as the start-date substitute.
    /// </summary>
    private DateTime nowDate = DateTime.Now;

    public LCCouponInfoDto (IDictionary<string, object> data, string index)
    {
        mGetItemId = Convert.ToInt32 (data ["m_get_item_id"]);
        couponType = Convert.ToInt32 (data ["coupon_type"]);
        name = (string)data ["name"];
        count = Convert.ToInt32 (data ["count"]);
        // An all-zero start date such as "0000-00-00 00:00:00" becomes the construction time's
        // ToString() text, whose format follows the current culture.
        startDate = (string)data ["start_date"] == "0000-00-00 00:00:00" ? nowDate.ToString () : (string)data ["start_date"];
        endDate = (string)data ["end_date"];
        discountPoint = Convert.ToInt32 (data ["discount_point"]);
        imageUrl = (string)data ["image_url"];
    }

    public int MGetItemId {
        get{ return mGetItemId; }
    }

    public int CouponType {
        get{ return couponType; }
    }

    public string Name {
        get{ return name; }
    }

    public int Count {
        get{ return count; }
    }

    public string StartDate {
        get{ return startDate; }
    }

    public string EndDate {
        get{ return endDate; }
    }

    public int DiscountPoint {
        get{ return discountPoint; }
    }

    public string ImageUrl {
        // Never returns the stored value directly; each read builds it with coupon master keys and
        // zero numeric arguments.
        get { return MasterDao.SetPathUrl(imageUrl, MasterDao.KEY.m_coupon, MasterDao.SUB_KEY.image_file_name, 0, 0, 0); }
    }
}
