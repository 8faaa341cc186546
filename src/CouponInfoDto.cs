/*
 * Builds a read-only coupon record from a string-keyed dictionary, converting numeric entries with
 * Convert.ToInt32 and casting text entries to string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CouponInfoDto{
	private int mGetItemId;
	private int couponType;
	private string name;
	private int count;
	private string startDate;
	private string endDate;
	private string imageUrl;
	/// <summary>
	/// Set when the object is created, and used only as the substitute start date.
	/// </summary>
	private DateTime nowDate = DateTime.Now;

	public CouponInfoDto(IDictionary<string,object> data){
		this.mGetItemId = Convert.ToInt32(data["m_get_item_id"]);
		this.couponType = Convert.ToInt32(data["coupon_type"]);
		this.name = (string)data["name"];
		this.count = Convert.ToInt32(data["count"]);
		// An all-zero start timestamp becomes the creation time in the default DateTime.ToString
		// format, which can differ from the input's format.
		this.startDate = (string)data["start_date"] == "0000-00-00 00:00:00" ? this.nowDate.ToString() : (string)data["start_date"];
		this.endDate = (string)data["end_date"];
		this.imageUrl = (string)data["image_url"];
	}

    public int MGetItemId
    {
        get
        {
            return mGetItemId;
        }
    }
    public int CouponType
    {
        get
        {
            return couponType;
        }
    }
    public string Name
    {
        get
        {
            return name;
        }
    }
    public int Count
    {
        get
        {
            return count;
        }
    }
    public string StartDate
    {
        get
        {
            return startDate;
        }
    }
    public string EndDate
    {
        get
        {
            return endDate;
        }
    }
    public string ImageUrl {
		 get{
		   // Not the stored value: each read passes it to MasterDao.SetPathUrl with the coupon
		   // keys.
		   return MasterDao.SetPathUrl(imageUrl , MasterDao.KEY.m_coupon , MasterDao.SUB_KEY.image_file_name);
       }
	}
}
