/*
 * Wraps one entry of the acquired list from the profile image list reply. It copies seven values
 * out of a string-keyed dictionary into read-only properties. ImageUrl passes the stored path
 * through MasterDao.SetPathUrl on each read.
 */
using System.Collections.Generic;
using System;

public class AcquiedListDto {
	int     mProfileImageId;
	int     mGetItemId;
	int     titleId;
	string  name;
	string  caption;
	string  imageUrl;
	int     newFlag;

	public AcquiedListDto(IDictionary<string, object> data) {
		// A null dictionary leaves every field at its default, 0 or null. A missing key throws
		// from the indexer, which ends the list fill in ProfileImageDao.Using partway.
		if (data != null) {
			this.mProfileImageId       = Convert.ToInt32 (data["m_profile_image_id"]);
			this.mGetItemId = Convert.ToInt32 (data["m_get_item_id"]);
			this.titleId    = Convert.ToInt32 (data["title_id"]);
			this.name       = (string) data["name"];
			this.caption    = (string) data["caption"];
			this.imageUrl   = (string) data["image_url"];
			this.newFlag    = Convert.ToInt32 (data["new_flag"]);
		}
	}

	public int MProfileImageId {
		get{ return mProfileImageId; }
	}

	public int MGetItemId {
		get{ return mGetItemId; }
	}

	public int TitleId {
		get{ return titleId; }
	}

	public string Name {
		get{ return name; }
	}

	public string Caption {
		get{ return caption; }
	}

	public string ImageUrl {
		// Only the raw path is stored, so the conversion call repeats on every get.
		get{ return MasterDao.SetPathUrl(imageUrl,MasterDao.KEY.none,MasterDao.SUB_KEY.none,0,0,0); }
	}

	public int NewFlag {
		get{ return newFlag; }
	}
}
