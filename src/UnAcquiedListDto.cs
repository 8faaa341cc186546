/*
 * Holds one entry of the unacquired list from the profile image list reply; ProfileImageDao.Using
 * builds one per element. It shares six fields with AcquiedListDto. It has no profile image id and
 * adds an exchange item id and a point value.
 */
using System.Collections.Generic;
using System;

public class UnAcquiedListDto {
	int     mGetItemId;
	int     mExchangeGetItemId;
	int     titleId;
	string  name;
	string  caption;
	string  imageUrl;
	int     point;
	int     newFlag;

	public UnAcquiedListDto(IDictionary<string, object> data) {
		// A null dictionary leaves zeros and null strings. A missing key throws from the indexer
		// and ends the unacquired list fill in ProfileImageDao partway.
		if (data != null) {
			this.mGetItemId          	 = Convert.ToInt32 (data["m_get_item_id"]);
			this.mExchangeGetItemId      = Convert.ToInt32 (data["m_exchange_get_item_id"]);
			this.titleId   = Convert.ToInt32 (data["title_id"]);
			this.name      = (string) data["name"];
			this.caption   = (string) data["caption"];
			this.imageUrl  = (string) data["image_url"];
			this.point     = Convert.ToInt32 (data["point"]);
			this.newFlag   = Convert.ToInt32 (data["new_flag"]);
		}
	}
		
	public int MGetItemId {
		get{ return mGetItemId; }
	}

	public int MExchangeGetItemId {
		get{ return mExchangeGetItemId; }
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
		// The raw path is stored and converted through MasterDao.SetPathUrl on every read.
		get{ return MasterDao.SetPathUrl(imageUrl,MasterDao.KEY.none,MasterDao.SUB_KEY.none,0,0,0); }
	}

	public int Point {
		get{ return point; }
	}

	public int NewFlag {
		get{ return newFlag; }
	}
}
