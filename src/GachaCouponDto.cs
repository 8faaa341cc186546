/*
 * Holds one coupon record parsed from a string-keyed dictionary, such as an entry of the coupon
 * list that GachaEventTopDao.Using builds. Each field is copied only when its key is present, so
 * absent keys leave 0 or null. A null dictionary leaves every field at its default.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GachaCouponDto
{
		//Getterこれより下に記述///////////////////////////////////////////////////

		private int mGetItemId;
		private int couponType;
		private string name;
		private int count;
		private string startDate;
		private string endDate;
		private string getLatestDate;
		private string caption;
		private string imageUrl;

		/// <summary>
		/// Captured when the object is created, before the constructor body runs, so a placeholder
		/// start date becomes the creation time.
		/// </summary>
		private System.DateTime nowDate = System.DateTime.Now;


		public GachaCouponDto (IDictionary<string,object>data)
		{
				if (data != null) {	
						mGetItemId = data.ContainsKey ("m_get_item_id") ? System.Convert.ToInt32 (data ["m_get_item_id"]) : mGetItemId;
						couponType = data.ContainsKey ("coupon_type") ? System.Convert.ToInt32 (data ["coupon_type"]) : couponType;
						name = data.ContainsKey ("name") ? (string)data ["name"] : name;
						count = data.ContainsKey ("count") ? System.Convert.ToInt32 (data ["count"]) : count;
						// The all-zero date text is replaced by the local current time from
						// DateTime.ToString, whose layout depends on the current culture. Any
						// other value, or an absent key, takes the else branch.
						if (data.ContainsKey ("start_date") && (string)data ["start_date"] == "0000-00-00 00:00:00") {
								startDate = nowDate.ToString ();
						} else {
								startDate = data.ContainsKey ("start_date") ? (string)data ["start_date"] : startDate;
						}

						endDate = data.ContainsKey ("end_date") ? (string)data ["end_date"] : endDate;
						getLatestDate = data.ContainsKey ("get_latest_date") ? (string)data ["get_latest_date"] : getLatestDate;
						caption = data.ContainsKey ("caption") ? (string)data ["caption"] : caption;
						imageUrl = data.ContainsKey ("image_url") ? (string)data ["image_url"] : imageUrl;
				}

		}

		public int MGetItemId {
				get {
						return mGetItemId;
				}
		}

		public int CouponType {
				get {
						return couponType;
				}
		}

		public string Name {
				get {
						return name;
				}
		}

		public int Count {
				get {
						return count;
				}
		}

		public string StartDate {
				get {
						return startDate;
				}
		}

		public string EndDate {
				get {
						return endDate;
				}
		}

		public string GetLatestDate {
				get {
						return getLatestDate;
				}
		}

		public string Caption {
				get {
						return caption;
				}
		}

		public string ImageUrl {
				get {
						// The stored file name is never returned as it is; on every read it is
						// passed through MasterDao.SetPathUrl with the coupon master keys.
						return MasterDao.SetPathUrl (imageUrl, MasterDao.KEY.m_coupon, MasterDao.SUB_KEY.image_file_name, 0, 0, 0);
				}
		}

		//Getterここより上に記述///////////////////////////////////////////////////
}
