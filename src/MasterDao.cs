/*
 * Holds the app's master and config data as static state parsed from JSON API responses, and
 * builds resource URLs from it. CheckCommonMasterData turns the "common_master_data" section into
 * one Dao per table and records refreshDate. CheckConfigData copies the "config_data.other"
 * section into static fields such as the source domain, cache settings and per-key path templates.
 * SetPathUrl combines these: it appends a cache-type query parameter through SetCacheType,
 * prefixes bare file names with a template from GetSrcFilePath or GetVoteSrcFilePath, and prepends
 * SRC_DOMAIN. Using fetches the campaign lists once until Reset clears isDone, and isTimeout
 * reports when the master data is more than fifteen minutes old.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// プロフィール画像マスターデータDto.
/// </summary>
public class MTopImageDto
{
	private int topImageId;
	private int imageType;
	private string img;
	
	/// <summary>
	/// Reads the "topid", "imgtype" and "img" keys of one m_top_image row; a missing key throws
	/// KeyNotFoundException, and the boxed numbers are converted with Convert.ToInt32.
	/// </summary>
	public MTopImageDto( System.Collections.Generic.IDictionary<string, object> data )
	{
		topImageId = System.Convert.ToInt32(data["topid"]);
		imageType = System.Convert.ToInt32(data["imgtype"]);
		img = (string)data["img"];
	}
	
	public int TopImageId{		get { return topImageId;		}	}
	public int ImageType{		get { return imageType;			}	}
	
	/// <summary>
	/// Returns empty when the stored name is empty or exactly "UNKNOWN"; otherwise it resolves the
	/// name through SetPathUrl with the m_top_image / image_file_name templates, so config data
	/// must already be loaded.
	/// </summary>
	public string Img
	{
		get
		{ 
			if(0 < img.Length && img != "UNKNOWN")
			{
				return MasterDao.SetPathUrl(img, MasterDao.KEY.m_top_image,MasterDao.SUB_KEY.image_file_name);
			}
			return string.Empty;
		}
	}
}

public class MasterDao 
{
	/// <summary>
	/// Member names are used as strings (via ToString) to find top-level entries in the
	/// src_file_path and cache_type config dictionaries, so renaming a member changes which config
	/// entry it matches.
	/// </summary>
	public enum KEY {
		none,
		common,
		m_home_announce_banner,
		m_home_feature_layout_group,
		m_home_layout,
		m_home_layout_new_gstory,
		m_title,
		m_chara,
		m_title_announce_banner,
		m_title_layout,
		m_gstory,
		m_album,
		m_bgm,
		m_illust,
		m_movie,
		m_voice_file,
		m_dlc_version,
		m_more_popup_header,
		m_top_image,
		m_bundle,
		m_bundle_get_item,
		m_daily_free,
		m_daily_free_chara,
		m_vote,
		m_vote_announce_banner,
		m_vote_chara,
		m_vote_fever,
		m_vote_help,
		m_vote_event,
		m_novel,
		m_profile_image,
		m_coupon,
		m_ranking_image,
	};
	/// <summary>
	/// Member names are looked up as second-level keys under a KEY entry in the same dictionaries;
	/// SetPathUrl skips both lookups when either key is none.
	/// </summary>
	public enum SUB_KEY {
		none,
		weekly,
		persistent,
		myroom,
		image_file_name,
		thumbnail_file_name,
		download_file_name,
		introduction_file_name,
		button_image_file_name,
		chara_image_file_name,
		chara_introduction_image_file_name,
		file_data,
		file_path,
		icon_image_file_name,
		common_file_name,
		background_image_file_name
	}
	//マスターデータ
	private static IDictionary<string, object> tutorial_dic;
	public static string loadingIconName;
	public static int tibiIconNum;

	static private MTitleDao mTitleDao;
	static private MTitleLayoutDao mTitlePageDao;
	static private MCharaDao mCharaDao;
	static private MGstoryDao mGstoryDao;
	static private MTagDao mTagDao;
	static private MGenreDao mGenreDao;
	static private MBundleDao mBundleDao;
	static private MBundleGetItemDao mBundleGetItemDao;
	static private RTitleTagDao rTitleTagDao;
	static private RGstoryTagDao rGstoryTagDao;
	static private MTopImageDao mTopImageDao;
	static private MTitleAnnounceBannerDao mTitleAnnounceBannerDao;
	static private MTitleIntroductionLabelDao mTitleIntroductionLabelDao;
	static private MNovelDao mNovelDao;
	static private MProfileImageDao mProfileImageDao;

	static private FunctionDao functionDao;
	
	//コンフィグデータ
	static private string mSrcDomain;
	static private string mFooterVipMessage;
	public static string mPolicyVersion;

	static private int mCacheKeepDays;
	static private int mCacheStoryResourceKeepDays;
	static private long mCacheSizeLimit;
	static private string  mCacheTypeParamName;
	/// <summary>
	/// Starts with no value, so isTimeout reports a timeout until CheckCommonMasterData or Reset
	/// sets it.
	/// </summary>
	static private System.DateTime? refreshDate = new System.DateTime?();
	
	/// <summary>
	/// Nested dictionary keyed by KEY name, then SUB_KEY name, holding the cache-type number that
	/// SetCacheType appends.
	/// </summary>
	static private Dictionary<string, object> mCacheType;
	/// <summary>
	/// Nested dictionary with the same keys, holding path templates that may contain the "xxx" and
	/// "yyy" placeholders.
	/// </summary>
	static private Dictionary<string, object> mSrcFilePath;
	
	//チュートリアルページスキーム
	static private Dictionary<int, string> titleSchemeList;

	static private int mShowCalbezoTransferButton;
	static private int mCommonTitleId;
	static private bool firstFlag;

	public static MTitleDao MTitleDao
	{
		get
		{
			return mTitleDao;
		}
	}

	public static MTitleLayoutDao MTitlePageDao
	{
		get
		{
			return mTitlePageDao;
		}
	}

	public static MCharaDao MCharaDao
	{
		get
		{
			return mCharaDao;
		}
	}

	public static MGstoryDao MGstoryDao
	{
		get
		{
			return mGstoryDao;
		}
	}

	public static MTagDao MTagDao
	{
		get
		{
			return mTagDao;
		}
	}

	public static MGenreDao MGenreDao
	{
		get
		{
			return mGenreDao;
		}
    }

	public static MBundleDao MBundleDao
	{
		get
		{
			return mBundleDao;
		}
    }

	public static MBundleGetItemDao MBundleGetItemDao
	{
		get
		{
			return mBundleGetItemDao;
        }
    }

	public static RTitleTagDao RTitleTagDao
	{
		get
		{
			return rTitleTagDao;
		}
	}

	public static RGstoryTagDao RGstoryTagDao
	{
		get
		{
			return rGstoryTagDao;
		}
	}

	public static MTopImageDao MTopImageDao
	{
		get
		{
			return mTopImageDao;
		}
	}

	public static MTitleAnnounceBannerDao MTitleAnnounceBannerDao
	{
		get
		{
			return mTitleAnnounceBannerDao;
		}
	}

	public static MTitleIntroductionLabelDao MTitleIntroductionLabelDao
	{
		get
		{
			return mTitleIntroductionLabelDao;
		}
	}

    public static MNovelDao MNovelDao
    {
        get
        {
            return mNovelDao;
        }
    }

	public static MProfileImageDao MProfileImageDao
	{
		get
        {
			return mProfileImageDao;
        }
    }
	
	public static FunctionDao FunctionDao
	{
		get
        {
			return functionDao;
        }
    }

	public static string SRC_DOMAIN
	{
		get
		{
			return mSrcDomain;
		}
	}
	
	/// <summary>
	/// Requires CheckConfigData to have set the message first; the two characters backslash and n
	/// from config become real line breaks.
	/// </summary>
	public static string FooterVipMessage
	{
		get
		{
			if(0 < mFooterVipMessage.Length)
			{
				return mFooterVipMessage.Replace("\\n", "\n");
			}
			return string.Empty;
		}
	}

	public static string MPolicyVersion
	{
		get
		{
			return mPolicyVersion;
		}
	}

	public static int MCacheKeepDays
	{
		get
		{
			return mCacheKeepDays;
		}
	}

	public static int MCacheStoryResourceKeepDays
	{
		get
		{
			return mCacheStoryResourceKeepDays;
		}
	}

	public static long MCacheSizeLimit
	{
		get
		{
			return mCacheSizeLimit;
		}
	}

	public static string MCacheTypeParamName
	{
		get
		{
			return mCacheTypeParamName;
		}
	}

	public static Dictionary<int, string> TitleSchemeList
	{
		get
		{
			return titleSchemeList;
        }
    }

	// 共通タイトル（m_title の common_flag 1）のID：キャンペーンで抽選（ロト）パネルを開く
	public static int MCommonTitleId
	{
		get
		{
			return mCommonTitleId;
		}
	}

	public static int MShowCalbezoTransferButton
	{
		get
		{
			return mShowCalbezoTransferButton;
		}
	}

    static private bool isDone = false;
	
	/// <summary>
	/// Runs as a coroutine: each yield returns control while the request or the timing report is
	/// still in progress. It builds CampaignTitleListDao.campaignDataDic only if that dictionary is
	/// still null, so one built earlier by MyPageDao.Using or a previous call is kept.
	/// </summary>
	public static IEnumerator Using(bool loading = true)
	{
		if(isDone)
		{
			yield break;
		}

		System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch(); 
		sw.Start();

		var responseDataStr = string.Empty;
		// The callback stores the response body; the campaign block below runs only if that body
		// parses into a dictionary containing a non-null campaign_list.
		var process = CommonWebRequest.Api("/api/top_api.php", null, response => responseDataStr = response, loading);
		while (process.MoveNext())
		{
			yield return null;
		}

		var responseData = SolteDor.MiniJson.Deserialize(responseDataStr) as Dictionary<string, object>;
		try
		{
			if(responseData != null && responseData.ContainsKey("campaign_list") && responseData["campaign_list"] != null)
			{
				// Each key is an integer id written as a string and each value is a list of rows.
				// For example, {"3":[{...},{...}]} gives campaignDataDic[3] with two dtos. A
				// non-numeric key makes int.Parse throw FormatException, which propagates out of
				// the coroutine.
				IDictionary<string, object> data = responseData["campaign_list"] as Dictionary<string, object>;
				IList<int> keyList = new List<int>();

				if(CampaignTitleListDao.campaignDataDic == null)
				{
					CampaignTitleListDao.campaignDataDic = new Dictionary<int, IList<CampaignTitleListDto>>();
					
					foreach(var elem in data)
					{
						keyList.Add(int.Parse(elem.Key));
						var innerList = elem.Value as IList;
						var dtoList = new List<CampaignTitleListDto>(innerList.Count);
						foreach(IDictionary<string, object> elem2 in innerList)
						{
							dtoList.Add(new CampaignTitleListDto(elem2));
						}
						CampaignTitleListDao.campaignDataDic.Add(int.Parse(elem.Key),dtoList);
					}
				}
			}
		}
		catch(KeyNotFoundException e)
		{
			// Only missing keys are handled here; the method logs them and carries on to mark
			// itself done.
			Debug.LogError("TOP画面データ取得失敗（インターフェースが異なる）");
			Debug.LogError(e.StackTrace);
		}

		sw.Stop();
		// The elapsed time covers the request and parsing.
		Debug.LogError(sw.Elapsed + " : responsTime : MasterAll");
		// 10000ミリ秒（10秒以上ならエラー判定）
		if( 10000 <= sw.ElapsedMilliseconds)
		{	
			// When the total reaches 10000 ms, an INFO report is posted and waited for before
			// isDone is set.
			var process_log = ErrorCallDao.DoErrorCallPostAPI("MasterDao Response All Comp Time : " + sw.Elapsed, ErrorCallDao.ERROR_TYPE.INFO);
			while (process_log.MoveNext())
			{
				yield return null;
			}
		}

        // Later calls return at once until Reset clears this.
        isDone = true;
    }

	/// <summary>
	/// Returns true only when parsing threw, after calling Reset. It returns false both on success
	/// and when the section is missing or not a dictionary. Each table is rebuilt only when its key
	/// is present, so absent tables keep their earlier Daos.
	/// </summary>
	public static bool CheckCommonMasterData(string apiResponseData)
	{
		var ret = false;

		try
		{
			var apiResponseDataObj = SolteDor.MiniJson.Deserialize(apiResponseData) as Dictionary<string, object>;
			
			if(apiResponseDataObj != null && apiResponseDataObj.ContainsKey("common_master_data"))
			{
				var data = apiResponseDataObj["common_master_data"] as Dictionary<string, object>;
				
				if(data == null)
				{
					return ret;
				}
				
				//Dao生成
				if(data.ContainsKey("m_title"))						mTitleDao = new MTitleDao(data["m_title"] as IList);
				// 共通タイトル（common_flag 1）のID
				if(data.ContainsKey("m_title"))						mCommonTitleId = mTitleDao.GetCommonTitleId();
				if(data.ContainsKey("m_title_layout"))				mTitlePageDao = new MTitleLayoutDao(data["m_title_layout"] as IList );
				if(data.ContainsKey("m_chara"))						mCharaDao = new MCharaDao(data["m_chara"] as IList );
				// m_gstory arrives as a dictionary, not a list, and is loaded into the shared
				// MGstoryDao singleton rather than a new instance.
				if(data.ContainsKey("m_gstory"))					{mGstoryDao = MGstoryDao.Singleton();mGstoryDao.setList(data["m_gstory"] as Dictionary<string, object> );}
				if(data.ContainsKey("m_title_announce_banner_list"))mTitleAnnounceBannerDao = new MTitleAnnounceBannerDao(data["m_title_announce_banner_list"] as IList);
				if(data.ContainsKey("m_title_introduction_label"))	mTitleIntroductionLabelDao = new MTitleIntroductionLabelDao(data["m_title_introduction_label"] as IList);
				if(data.ContainsKey("m_tag"))						mTagDao = new MTagDao(data["m_tag"] as IList);
				if(data.ContainsKey("r_title_tag"))					rTitleTagDao = new RTitleTagDao(data["r_title_tag"] as IList);
				if(data.ContainsKey("r_gstory_tag"))				rGstoryTagDao = new RGstoryTagDao(data["r_gstory_tag"] as IList);
				if(data.ContainsKey("m_genre"))						mGenreDao = new MGenreDao(data["m_genre"] as IList);
				if(data.ContainsKey("m_bundle"))					mBundleDao = new MBundleDao(data["m_bundle"] as IList);
				if(data.ContainsKey("m_bundle_get_item"))			mBundleGetItemDao = new MBundleGetItemDao(data["m_bundle_get_item"] as IList);
				if(data.ContainsKey("m_novel"))						mNovelDao = new MNovelDao(data["m_novel"] as IList);
                if (data.ContainsKey("m_top_image")) 				mTopImageDao = new MTopImageDao(data["m_top_image"] as IList);
				// A fresh titleSchemeList is created only when the section is present; otherwise
				// the loop below writes into the existing one.
				if(data.ContainsKey("m_tutorial_title_list")) 
				{
					titleSchemeList = new Dictionary<int, string>();
					tutorial_dic = data["m_tutorial_title_list"] as IDictionary<string, object>;
				}
				if(tutorial_dic != null)
				{
					foreach(var elem in tutorial_dic)
					{
						var _data = elem.Value as IDictionary<string, object>;
						// Entries with the same m_title_id overwrite each other, so the last one
						// iterated wins.
						titleSchemeList[System.Convert.ToInt32(_data["m_title_id"])] = (string)_data["active_scheme_name"];
					}
				}
				if(data.ContainsKey("m_profile_image"))				mProfileImageDao = new MProfileImageDao(data["m_profile_image"] as IList);

				//FunctionDao
				if(data.ContainsKey("m_function_l"))				{functionDao = FunctionDao.Singleton();functionDao.SetFunctionLData(data["m_function_l"] as IList );}
				// Both function tables are loaded into the same FunctionDao singleton, one setter
				// each.
				if(data.ContainsKey("m_function_s"))				{functionDao = FunctionDao.Singleton();functionDao.SetFunctionSData(data["m_function_s"] as IList );}

				// Set only after every present table has been built; isTimeout measures fifteen
				// minutes from this moment.
				refreshDate = System.DateTime.Now;
			}
		}
		catch (System.Exception e)
		{
			Debug.LogError("マスターデータ取得失敗（インターフェースが異なる）: KeyNotFoundException");
			Debug.LogError(e.StackTrace);
			// Any exception reaches here, including casts and conversions inside the Dao
			// constructors. The Daos already assigned before the failure stay in place.
			ret = true;
			Reset();
		}
		return ret;
    }

    /// <summary>
    /// Copies each config field only when its key exists, so missing keys keep their earlier
    /// values. KeyNotFoundException and FormatException are logged and swallowed; other exceptions,
    /// such as invalid casts, propagate.
    /// </summary>
    public static void CheckConfigData( string apiResponseData )
	{
		try
		{
			var apiResponseDataObj = SolteDor.MiniJson.Deserialize(apiResponseData) as Dictionary<string, object>;
			
			if(apiResponseDataObj != null && apiResponseDataObj.ContainsKey("config_data"))
			{
				var data = apiResponseDataObj["config_data"] as Dictionary<string, object>;
				
				if(data == null)
				{
					return;
				}
				
				// The "other" key is required; if it is absent, KeyNotFoundException is caught
				// below and no field is updated.
				var others = data["other"] as Dictionary<string, object>;
				
                // Dictionaryの該当の値をメンバ変数に変えて代入
				if(others.ContainsKey("src_domain"))				mSrcDomain = (string)others["src_domain"];
				if(others.ContainsKey("footer_vip_message"))		mFooterVipMessage = (string)others["footer_vip_message"];
				if(others.ContainsKey("cache_keep_days"))			mCacheKeepDays = System.Convert.ToInt32(others["cache_keep_days"]);
				if(others.ContainsKey("cache_story_resource_keep_days"))			mCacheStoryResourceKeepDays = System.Convert.ToInt32(others["cache_story_resource_keep_days"]);
				if(others.ContainsKey("cache_size_limit"))			mCacheSizeLimit = System.Convert.ToInt64(others["cache_size_limit"]);
				if(others.ContainsKey("cache_type_param_name"))		mCacheTypeParamName = (string)others["cache_type_param_name"];
				if(others.ContainsKey("cache_type"))				mCacheType = others["cache_type"] as Dictionary<string, object>;
				if(others.ContainsKey("src_file_path"))				mSrcFilePath = others["src_file_path"] as Dictionary<string, object>;
				if(others.ContainsKey("show_calbezo_transfer_button"))	mShowCalbezoTransferButton = System.Convert.ToInt32(others["show_calbezo_transfer_button"]);
				if(others.ContainsKey("m_policy_version"))			mPolicyVersion = (string)others["m_policy_version"];
            }
		}
		catch (KeyNotFoundException e)
		{
			Debug.LogError("コンフィグデータ取得失敗（インターフェースが異なる）: KeyNotFoundException");
			Debug.LogError(e.StackTrace);
		}
		catch (System.FormatException e)
		{
			Debug.LogError("コンフィグデータ取得失敗（インターフェースが異なる）: FormatException");
			Debug.LogError(e.StackTrace);
		}
	}
	
	/// <summary>
	/// ソースファイルパスを取得する.
	/// </summary>
	/// <returns>The source path.</returns>
	/// <param name="key">Key.</param>
	/// <param name="subKey">Sub key.</param>
	/// <param name="titleId">Title identifier.</param>
	/// <param name="gstoryId">Gstory identifier.</param>
	public static string GetSrcFilePath(KEY key, SUB_KEY subKey, int titleId = 0, int gstoryId = 0)
	{
		string titlePath	= string.Empty;
		string replacePath	= string.Empty;

		var titleDto = MTitleDao.GetDto(titleId);
		if(titleDto != null)
		{
			titlePath = titleDto.DomainName;
		}

		if(mSrcFilePath != null && mSrcFilePath.ContainsKey(key.ToString()))
		{
			var subDic = mSrcFilePath[key.ToString()] as Dictionary<string, object>;
			
			if(subDic.ContainsKey(subKey.ToString()))
			{
				string str = (string)subDic[subKey.ToString()];
				
				//xxx or yyy が存在した場合は置き換える
				replacePath = str.Replace("xxx", titlePath).Replace("yyy", gstoryId.ToString());
			}
		}
		return replacePath;
	}

	/// <summary>
	/// Uses the same template lookup as GetSrcFilePath but substitutes only "xxx", with the vote
	/// id. For example, "vote/xxx/" with 7 gives "vote/7/".
	/// </summary>
	public static string GetVoteSrcFilePath(KEY key, SUB_KEY subKey, int voteId)
	{
		string replacePath	= string.Empty;

		if(mSrcFilePath != null && mSrcFilePath.ContainsKey(key.ToString()))
		{
			var subDic = mSrcFilePath[key.ToString()] as Dictionary<string, object>;
			
			if(subDic.ContainsKey(subKey.ToString()))
			{
				string str = (string)subDic[subKey.ToString()];
				
				//xxx が存在した場合は置き換える
				replacePath = str.Replace("xxx", voteId.ToString());
			}
		}
		return replacePath;
	}
	
	/// <summary>
	/// Appends name=value, using '&amp;' if the url already has a '?' and '?' otherwise. With param
	/// name "ct" and value 2, "a.png" becomes "a.png?ct=2" and "a.png?v=1" becomes
	/// "a.png?v=1&amp;ct=2". The url is returned unchanged when config or the key pair is missing.
	/// </summary>
	public static string SetCacheType(KEY key, SUB_KEY subKey, string url)
	{
		//URL情報が存在しない場合空文字かえして終わり
		if(url == null || url == string.Empty)
		{
			return string.Empty;
		}
		
		//パラメタの付加
		if(mCacheType != null && mCacheTypeParamName != null)
		{
			if(mCacheType.ContainsKey(key.ToString()))
			{
				var subDic = mCacheType[key.ToString()] as Dictionary<string, object>;
				
				if(subDic.ContainsKey(subKey.ToString()))
				{
					var c = (url.IndexOf('?') >= 0)? '&' : '?';
					var t = System.Convert.ToInt32(subDic[subKey.ToString()]);
					url += c + string.Format("{0}={1}",mCacheTypeParamName,t.ToString());
				}
			}
		}
		return url;
	}
	
	/// <summary>
	/// Order matters: cache parameter first, then the template prefix, then the domain. For
	/// example, "b.png" with template "img/xxx/", title domain "abc" and ct=2 becomes "b.png?ct=2",
	/// then "img/abc/b.png?ct=2", then SRC_DOMAIN plus that. A voteId takes precedence over a
	/// titleId.
	/// </summary>
	public static string SetPathUrl(string path, KEY key = KEY.none, SUB_KEY subKey = SUB_KEY.none, int titleId = 0, int gstoryId = 0, int voteId = 0)
	{
		string url= string.Empty;
		string fromFilesPath = string.Empty;
		string pathUrl = string.Empty;
		
		//URL情報が存在しない場合空文字かえして終わり
		if(path == null || path == string.Empty || path.Contains("UNKNOWN"))
		{
			return url;
		}

		//キャッシュタイプ付け加えるパスにキャッシュタイプURLがついてなかったら追加
		if(path.Contains(mCacheTypeParamName) == false)
		{
			if(key != KEY.none && subKey != SUB_KEY.none)
			{
				path = SetCacheType(key, subKey , path);
			}
		}

		//ファイル名しかない場合sourceFilesPathからひっぱってくる 
		if(path.Contains("/") == false)
		{
			if(key != KEY.none && subKey != SUB_KEY.none)
			{
				if(voteId != 0)
				{
					fromFilesPath	= GetVoteSrcFilePath(key, subKey, voteId);
				}
				else if (titleId != 0)
				{
					fromFilesPath	= GetSrcFilePath(key, subKey, titleId, gstoryId);
				}
				else
				{
					fromFilesPath	= GetSrcFilePath(key, subKey, 0, 0);
				}
			}
			// With KEY.none or SUB_KEY.none the prefix stays empty, so the bare name goes directly
			// after the domain.
			path = fromFilesPath + path;
		}
		url = SRC_DOMAIN + path;
		return url;
	}

	/// <summary>
	/// Clearing isDone makes the next Using fetch again; setting refreshDate to now keeps isTimeout
	/// false for the next fifteen minutes.
	/// </summary>
	public static void Reset()
	{
		isDone = false;
		refreshDate = System.DateTime.Now;
	}
	
	/// <summary>
	/// Returns true when no refresh has been recorded, or when now is later than refreshDate plus
	/// 15 minutes. For example, a refresh at 10:00 reads as timed out at 10:15:01.
	/// </summary>
	public static bool isTimeout()
	{
		System.DateTime? date = refreshDate;
		if(!date.HasValue)
		{
			return true;
		}
		
		System.DateTime tmpData;
		tmpData = refreshDate.Value.AddMinutes(15);
		
		if(0 > tmpData.CompareTo(System.DateTime.Now))
		{
			return true;
		}
		
		return false;
	}
}
