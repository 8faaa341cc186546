/*
 * Holds one entry of the active gacha list, built by GachaEventListDao from a string-keyed
 * dictionary. Each field is copied only when its key is present, so absent keys leave ints at 0
 * and strings null, except releasePointDisplayFlag, which stays 1. The dictionary must not be
 * null, since ContainsKey is called on it directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GachaEventListDto
{
		//Getterこれより下に記述///////////////////////////////////////////////////

		private int mGachaId;
		private int releasePoint;
		private int exchangeFlag;
		private string title;
		private string detail;
		private string bannerImage;
		private string endDate;
		/// <summary>
		/// Starts at 1 so that a response without release_point_display_flag reads as 1, not 0.
		/// </summary>
		private int releasePointDisplayFlag = 1;
		private string freeGachaStartDate;

		public GachaEventListDto (IDictionary<string,object>data)
		{
				mGachaId = data.ContainsKey ("m_gacha_id") ? System.Convert.ToInt32 (data ["m_gacha_id"]) : mGachaId;
				releasePoint = data.ContainsKey ("release_point") ? System.Convert.ToInt32 (data ["release_point"]) : releasePoint;
				exchangeFlag = data.ContainsKey ("exchange_flag") ? System.Convert.ToInt32 (data ["exchange_flag"]) : exchangeFlag;
				// The (string) cast throws InvalidCastException if the value is present but not a
				// string; a present null value yields null.
				title = data.ContainsKey ("title") ? (string)data ["title"] : title;
				detail = data.ContainsKey ("detail") ? (string)data ["detail"] : detail;
				bannerImage = data.ContainsKey ("banner_image") ? (string)data ["banner_image"] : bannerImage;
				endDate = data.ContainsKey ("end_date") ? (string)data ["end_date"] : endDate;
				releasePointDisplayFlag = data.ContainsKey ("release_point_display_flag") ? System.Convert.ToInt32(data ["release_point_display_flag"]) : releasePointDisplayFlag;
				freeGachaStartDate = data.ContainsKey ("free_gacha_start_date") ? (string)data ["free_gacha_start_date"] : freeGachaStartDate;
		}

		public int MGachaId {
				get { return mGachaId; }
		}

		public int ReleasePoint { get { return releasePoint; } }

		public int ExchangeFlag { get { return exchangeFlag; } }

		public string Title { get { return title; } }

		public string Detail { get { return detail; } }

		public string BannerImage { get { return bannerImage; } }
		
		public string EndDate { get { return endDate; } }

		public int ReleasePointDisplayFlag { get {return releasePointDisplayFlag;}}
		public string FreeGachaStartDate { get { return freeGachaStartDate; } }

		//バナー画像のURL
		public string BannerImagePath {
				// Returns the banner file name after MasterDao.SetPathUrl, whereas BannerImage
				// returns it unchanged.
				get { return MasterDao.SetPathUrl (bannerImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0); }
		}

		//Getterここより上に記述///////////////////////////////////////////////////
}
