/*
 * Holds the top screen state of one gacha, built by GachaEventTopDao from the whole top API
 * response. The constructor reads every key by direct index except free_gacha_start_date, so a
 * response missing any other key throws KeyNotFoundException. The properties return the stored
 * values, and the two image path properties pass file names through MasterDao.SetPathUrl on each
 * read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GachaEventTopDto
{
		//Getterこれより下に記述///////////////////////////////////////////////////
		// ガチャサービス可動中フラグ
		private int activeStatus;
		// ガチャ交換用ハート枚数
		private int exchangeHeartNumber;
		//　途中からプレイ用特典付与基準
		private int backNumberReleasePoint;
		// 交換所交換フラグ
		private int exchangeFlag;
		//無料プレイ可能回数
		private int freePlayCount;
		//ガチャ最大獲得団数
		private int maxGetCount;
		//ガチャ獲得済み数
		private int getCount;
		//このガチャは無料プレイできるかどうか
		private bool freePlayFlag;
		//また倍プレイサービス可動中フラグ
		private int multiPlayStatus;
		//また倍ガチャのプレイ回数
		private int multiPlayNumber;
		//※確定レア排出数
		private int definiteRareNumber;
		//ガチャタイトル
		private string title;
		// 終了日
		private string endDate;
		//バナー画像
		private string bannerImage;
		//TOP画像
		private string gachaTopImage;
		//BGMファイル名
		private string bgmFileName;
		//ハート無し引換券切替フラグ
		public bool beginnerSetHeartStatusFlag;
		//月額会員フラグ
		public bool subscriptionFlag;
		private string freeGachaStartDate; //無料ガチャ完走スタート始時間

		//Getterここまで記述///////////////////////////////////////////////////


		public GachaEventTopDto (IDictionary<string,object>data)
		{
				// Convert.ToInt32 accepts numeric values and numeric strings, and turns a null
				// value into 0.
				activeStatus = System.Convert.ToInt32 (data ["active_status"]);
				exchangeHeartNumber = System.Convert.ToInt32 (data ["exchange_heart_number"]);
				backNumberReleasePoint = System.Convert.ToInt32 (data ["back_number_release_point"]);
				exchangeFlag = System.Convert.ToInt32 (data ["exchange_flag"]);
				freePlayCount = System.Convert.ToInt32 (data ["free_play_count"]);
				// The as cast yields null if gacha_get_status is not a Dictionary<string, object>,
				// and the next line then throws NullReferenceException. Its max_get_count and
				// get_count keys are also read by index.
				IDictionary<string, object> gachaGetStatus = data ["gacha_get_status"] as Dictionary<string, object>;
				maxGetCount = System.Convert.ToInt32 (gachaGetStatus ["max_get_count"]);
				getCount = System.Convert.ToInt32 (gachaGetStatus ["get_count"]);
				// Unlike the Convert calls, this direct cast requires a boxed bool; a numeric 0 or
				// 1 throws InvalidCastException. The same holds for
				// beginner_set_heart_status_flag.
				freePlayFlag = (bool)data ["free_play_flag"];
				multiPlayStatus = System.Convert.ToInt32 (data ["multi_play_status"]);
				multiPlayNumber = System.Convert.ToInt32 (data ["multi_play_number"]);
				definiteRareNumber = System.Convert.ToInt32 (data ["definite_rare_number"]);
				// A present null value casts to a null string without error; a non-string value
				// throws InvalidCastException.
				title = (string)data ["title"];
				endDate = (string)data ["end_date"];
				bannerImage = (string)data ["banner_image"];
				gachaTopImage = (string)data ["gacha_top_image"];
				bgmFileName = (string)data ["bgm_file_name"];
				beginnerSetHeartStatusFlag = (bool)data ["beginner_set_heart_status_flag"];
				// This is the only key read with ContainsKey; when it is absent, the field keeps
				// its default of null.
				freeGachaStartDate = data.ContainsKey ("free_gacha_start_date") ? (string)data ["free_gacha_start_date"] : freeGachaStartDate;
		}

		//よくある獲得アイテムのプロパティ
		public int ActiveStatus {
				get { 
						return activeStatus;
				}
		}
		public int ExchangeHeartNumber {
				get { 
						return exchangeHeartNumber;
				}
		}
		public int BackNumberReleasePoint {
				get { 
						return backNumberReleasePoint;
				}
		}
		public int ExchangeFlag {
				get { 
						return exchangeFlag;
				}
		}
		public int FreePlayCount {
				get { 
						return freePlayCount;
				}
		}
		public int MaxGetCount {
				get { 
						return maxGetCount;
				}
		}
		public int GetCount {
				get { 
						return getCount;
				}
		}
		public bool FreePlayFlag {
				get { 
						return freePlayFlag;
				}
		}
		public int MultiPlayStatus {
				get { 
						return multiPlayStatus;
				}
		}
		public int MultiPlayNumber {
				get { 
						return multiPlayNumber;
				}
		}
		public int DefiniteRareNumber {
				get { 
						return definiteRareNumber;
				}
		}
		public string Title {
				get { 
						return title;
				}
		}
		public string EndDate {
				get { 
						return endDate;
				}
		}
		public string BannerImage {
				get { 
						return bannerImage;
				}
		}
		public string GachaTopImage {
				get { 
						return gachaTopImage;
				}
		}
		public string BgmFileName {
				get { 
						return bgmFileName;
				}
		}
		/// <summary>
		/// The setter, like the public field itself, lets callers change this flag after
		/// construction; otherwise it keeps the value read from beginner_set_heart_status_flag.
		/// </summary>
		public bool BeginnerSetHeartStatusFlag {
				get {
						return beginnerSetHeartStatusFlag;
				}

				set {
						beginnerSetHeartStatusFlag = value;
				}
		}

		public bool SubscriptionFlag {
				get {
						return subscriptionFlag;
				}
		}
		public string FreeGachaStartDate {
				get {
						return freeGachaStartDate;
				}
		}

		//バナー画像のURL
		public string BannerImagePath {
				get { 
						// Converts the stored banner file name through SetPathUrl each time it is
						// read, whereas BannerImage gives the raw name.
						return MasterDao.SetPathUrl (bannerImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
				}
		}

		//TOP画像のURL
		public string GachaTopImagePath {
				get { 
						return MasterDao.SetPathUrl (gachaTopImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
				}
		}
}
