/*
 * Holds one coupon record read from a response dictionary. The constructor reads every key by
 * indexer, so a missing key throws KeyNotFoundException, and numeric values go through
 * Convert.ToInt32.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class CouponCheckDto {
	private int mGetItemId;
	private int couponType;
	private string name;
	private int count;
	private string startDate;
	private string endDate;
	private string imageUrl;

	/// <summary>
	/// Captured when the object is created and used only as the start date fallback below.
	/// </summary>
	private System.DateTime nowDate = System.DateTime.Now;

	public CouponCheckDto(IDictionary<string, object> data) {
		mGetItemId = System.Convert.ToInt32(data["m_get_item_id"]);
		couponType = System.Convert.ToInt32(data["coupon_type"]);
		name = (string)data["name"];
		count = System.Convert.ToInt32(data["count"]);
		// An all-zero start_date becomes the creation time, formatted by DateTime.ToString with
		// the current culture, so StartDate may hold either format.
		startDate = ((string)data["start_date"] == "0000-00-00 00:00:00") ? nowDate.ToString() : (string)data["start_date"];
		endDate = (string)data["end_date"];
		imageUrl = (string)data["image_url"];
	}

	public int MGetItemId {
		get { return mGetItemId; }
	}

	public int CouponType {
		get { return couponType; }
	}

	public string Name {
		get { return name; }
	}

	public int Count {
		get { return count; }
	}

	public string StartDate {
		get { return startDate; }
	}

	public string EndDate {
		get { return endDate; }
	}

	public string ImageUrl {
		// The stored name is passed to MasterDao.SetPathUrl on every read; the result is not
		// cached.
		get { return MasterDao.SetPathUrl(imageUrl, MasterDao.KEY.m_coupon, MasterDao.SUB_KEY.image_file_name, 0, 0, 0); }
	}
}
