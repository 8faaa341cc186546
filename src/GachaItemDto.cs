/*
 * Holds one item of a gacha's prize list, parsed by GachaEventItemListDao from a string-keyed
 * dictionary. Each field is copied only when its key is present, leaving 0, false or null
 * otherwise. Two derived URL properties choose their source by itemType, compared with the
 * GET_ITEM_TYPE constants of GachaPlayDao.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GachaItemDto
{
		//Getterこれより下に記述///////////////////////////////////////////////////

		private int mGachaItemId;
		private string itemName;
		private int rate;
		private string itemImage;
		private string itemDetails;
		private bool getFlag;
		private int itemType;
		private int mGstoryId;
		private string downloadFileName;
		private int getMyroomScore;
		private int releasCharaId;
		private bool myroomReleasFlag;

		public GachaItemDto (IDictionary<string,object>data)
		{
				mGachaItemId = data.ContainsKey ("m_gacha_item_id") ? System.Convert.ToInt32 (data ["m_gacha_item_id"]) : mGachaItemId;
				// A present null value casts to null, while a non-string value throws
				// InvalidCastException.
				itemName = data.ContainsKey ("name") ? (string)data ["name"] : itemName;
				rate = data.ContainsKey ("rate") ? System.Convert.ToInt32 (data ["rate"]) : rate;
				itemImage = data.ContainsKey ("item_image") ? (string)data ["item_image"] : itemImage;
				itemDetails = data.ContainsKey ("item_details") ? (string)data ["item_details"] : itemDetails;
				// Convert.ToBoolean accepts a bool, a number or the text True or False. Any
				// nonzero number gives true; for example, 1 gives true and 0 gives false.
				getFlag = data.ContainsKey ("get_flag") ? System.Convert.ToBoolean (data ["get_flag"]) : getFlag;
				itemType = data.ContainsKey ("item_type") ? System.Convert.ToInt32 (data ["item_type"]) : itemType;
				mGstoryId = data.ContainsKey ("m_gstory_id") ? System.Convert.ToInt32 (data ["m_gstory_id"]) : mGstoryId;
				downloadFileName = data.ContainsKey ("download_file_name") ? (string)data ["download_file_name"] : downloadFileName;
				getMyroomScore = data.ContainsKey ("get_myroom_score") ? System.Convert.ToInt32 (data ["get_myroom_score"]) : getMyroomScore;
				releasCharaId = data.ContainsKey ("releas_chara_id") ? System.Convert.ToInt32 (data ["releas_chara_id"]) : releasCharaId;
				myroomReleasFlag = data.ContainsKey ("myroom_releas_flag") ? System.Convert.ToBoolean (data ["myroom_releas_flag"]) : myroomReleasFlag;
		}

		public int MGachaItemId { get { return mGachaItemId; } }

		public string ItemName { get { return itemName; } }

		public int Rate { get { return rate; } }

		public string ItemImage { get { return itemImage; } }

		public string ItemDetails { get { return itemDetails; } }

		public bool GetFlag { get { return getFlag; } }

		public int ItemType { get { return itemType; } }

		public int MGstoryId { get { return mGstoryId; } }

		public string DownloadFileName { get { return downloadFileName; } }

		public int GetMyroomScore { get { return getMyroomScore; } }

		public int ReleasCharaId { get { return releasCharaId; } }

		public bool MyroomReleasFlag { get { return myroomReleasFlag; } }

		public string GetItemImageUrl { get {  
						// Story items (type 1) take their image from the story master entry for
						// mGstoryId rather than from itemImage. Every other type passes itemImage
						// through SetPathUrl.
						if (itemType == GachaPlayDao.GET_ITEM_TYPE_STORY)
								return MasterDao.MGstoryDao.GetDto (mGstoryId).ImgUrl;
						return MasterDao.SetPathUrl (itemImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
				}
		}

		public string GetDownloadFileUrl { get {  
						// BGM items (type 8) return downloadFileName unchanged. A type 2 item with
						// the same name gets the SetPathUrl form instead.
						if (itemType == GachaPlayDao.GET_ITEM_TYPE_BGM)
								return downloadFileName;
						return MasterDao.SetPathUrl (downloadFileName, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
				}
		}

		//Getterここより上に記述///////////////////////////////////////////////////
}
