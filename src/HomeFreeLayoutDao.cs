/*
 * Keeps the home screen's free-content master data in static fields that any caller can read.
 * homeFreeDataDao walks one response dictionary and handles each section that is present and
 * non-null. For most sections it builds the matching Dao and also passes it, with the raw value,
 * to the matching HomeDao setter. Caption lists from three different keys all go to
 * HomeDao.SetGstoryCaptionList. Help URLs and the two daily free image names are stored as strings
 * and read back through the properties and GetDailyFreeMeetImage, while SetLayoutData stores a
 * layout DTO separately.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class HomeFreeLayoutDao {

	/// <summary>
	/// Each static value persists across calls: a later response that omits a section leaves the
	/// value parsed earlier in place.
	/// </summary>
	private static MHomeLayoutDao mHomeLayoutDao;
	private static MHomeLayoutBannerDao mHomeLayoutBannerDao;
	private static MHomeLayoutBannerDao mHomeFreeStoryBannerDao;
	private static MHomeLayoutBannerDao mHomeScenarioChoiceBannerDao;
	private static MFeatureGroupDao mFeatureGroupDao;
	private static MFeatureListDao mFeatureListDao;
	private static MAnnounceBannerDao mAnnounceBannerDao;
	private static MMorePopupHeaderDao mMorePopupHeaderDao;
	
	/// <summary>
	/// Key names matched inside the m_home_daily_free object by SetDailyFreeMeetImage.
	/// </summary>
	private const string DAILY_FREE_ON = "daily_free_image_on";
	private const string DAILY_FREE_OFF = "daily_free_image_off";
	
	private static string dailyFreeImageOn;
	private static string dailyFreeImageOff;
	
	//バナー遷移種別、デイリーフリー
    public const int ATION_TYPE_NEWS = 1;


	private static string dailyFreeHelpUrl;
	private static string scenarioChoiceHelpUrl;
	private static string freeStoryHelpUrl;
	
	/// <summary>
	/// Exposed both as this public field and through the DailyFree property, which returns the same
	/// reference.
	/// </summary>
	public static DailyFreeDto mDailyFree;

	private static IDictionary<int, bool> isFirstFlag;

	public static MHomeLayoutDto homeLayoutDto;


	/// <summary>
	/// Gets the m more popup header dao.
	/// </summary>
	/// <value>The m more popup header dao.</value>
	public static MMorePopupHeaderDao MMorePopupHeaderDao {
		get {
			return mMorePopupHeaderDao;
		}
	}

	/// <summary>
	/// Gets the m home layout dao.
	/// </summary>
	/// <value>The m home layout dao.</value>
	public static MHomeLayoutDao MHomeLayoutDao {
		get {
			return mHomeLayoutDao;
		}
	}

	/// <summary>
	/// Gets the m home layout banner dao.
	/// </summary>
	/// <value>The m home layout banner dao.</value>
	public static MHomeLayoutBannerDao MHomeLayoutBannerDao {
		get {
			return mHomeLayoutBannerDao;
		}
	}
	
	/// <summary>
	/// Gets the m home free story banner dao.
	/// </summary>
	/// <value>The m home layout banner dao.</value>
	public static MHomeLayoutBannerDao MHomeFreeStoryBannerDao {
		get {
			return mHomeFreeStoryBannerDao;
		}
	}
	
	/// <summary>
	/// Gets the m home scenario choice banner dao.
	/// </summary>
	/// <value>The m home layout banner dao.</value>
	public static MHomeLayoutBannerDao MHomeScenarioChoiceBannerDao {
		get {
			return mHomeScenarioChoiceBannerDao;
		}
	}
	
	/// <summary>
	/// Gets the m feature group dao.
	/// </summary>
	/// <value>The m feature group dao.</value>
	public static MFeatureGroupDao MFeatureGroupDao {
		get {
			return mFeatureGroupDao;
		}
	}

	/// <summary>
	/// Gets the m feature list dao.
	/// </summary>
	/// <value>The m feature list dao.</value>
	public static MFeatureListDao MFeatureListDao {
		get {
			return mFeatureListDao;
		}
	}

	/// <summary>
	/// Gets the m announce banner dao.
	/// </summary>
	/// <value>The m announce banner dao.</value>
	public static MAnnounceBannerDao MAnnounceBannerDao {
		get {
			return mAnnounceBannerDao;
		}
	}

	/// <summary>
	/// Ms the daily free dao.
	/// </summary>
	public static DailyFreeDto DailyFree {
		get {
			return mDailyFree;
		}
	}
	
	public static string FreeStoryHelpUrl {
		get {
			// A missing URL becomes an empty string here, and the getter stores it back.
			// DailyFreeHelpUrl and ScenarioChoiceHelpUrl instead return null until their keys have
			// been received.
			if (freeStoryHelpUrl == null) {
				freeStoryHelpUrl = string.Empty;
			}
			return freeStoryHelpUrl;
		}
	}

	/// <summary>
	/// Ms the daily free help URL.
	/// </summary>
	public static string DailyFreeHelpUrl {
		get {
			return dailyFreeHelpUrl;
		}
	}

	public static string ScenarioChoiceHelpUrl {
		get {
			return scenarioChoiceHelpUrl;
		}
	}

	/// <summary>
	/// The URL is MasterDao.SRC_DOMAIN followed by the on or off file name. If that name was never
	/// received, concatenation treats null as empty and only the domain is returned.
	/// </summary>
	public static string GetDailyFreeMeetImage( bool flag ){
		
		if( flag ){
			return MasterDao.SRC_DOMAIN + dailyFreeImageOn;
		}
		
		return MasterDao.SRC_DOMAIN + dailyFreeImageOff;
	}
	
	public static void SetLayoutData(MHomeLayoutDto mHomeLayoutDto){
		homeLayoutDto = mHomeLayoutDto;
	}

	/*
	 * デイリーフリーの初登場すべきリストを作成
	 */
	private static void DailyFreeFirstFlagList() {
		// The map is rebuilt on each call from DailyFree.dailyFreeList, so mDailyFree and its list
		// must be set first. Two entries with the same DailyFreeId make Add throw
		// ArgumentException.
		isFirstFlag = new Dictionary<int, bool>();
		foreach (DailyFreeListDto info in DailyFree.dailyFreeList) {
			isFirstFlag.Add(info.DailyFreeId, info.IsFirstFlag);
		}
	}
	
	private static void SetDailyFreeMeetImage(Dictionary<string, object> dataList){
		// Only the two known keys are copied; any other entries in the object are ignored.
		foreach(KeyValuePair<string, object> child in dataList ){
			if(child.Key == DAILY_FREE_ON){
				dailyFreeImageOn = (string)child.Value;
			}
			else if(child.Key == DAILY_FREE_OFF){
				dailyFreeImageOff = (string)child.Value;
			}
		}
	}
	
	static bool isDone = false;

	/// <summary>
	/// Every section is optional and checked with ContainsKey plus a null test, so a partial
	/// response updates only what it carries. A null response skips parsing but still sets isDone.
	/// </summary>
	public static void homeFreeDataDao(IDictionary<string, object> responseDataDic){
		try {
			if (responseDataDic != null) {

				if( responseDataDic.ContainsKey("m_home_layout_list") && responseDataDic["m_home_layout_list"] != null){
					mHomeLayoutDao = new MHomeLayoutDao( responseDataDic["m_home_layout_list"] as IList );
					HomeDao.SetMHomeLayoutDao(responseDataDic["m_home_layout_list"], mHomeLayoutDao);
				} 
				if( responseDataDic.ContainsKey("m_home_layout_banner_free_list") && responseDataDic["m_home_layout_banner_free_list"] != null){
					mHomeLayoutBannerDao = new MHomeLayoutBannerDao( responseDataDic["m_home_layout_banner_free_list"] as IList );
					HomeDao.SetMHomeLayoutBanner(responseDataDic["m_home_layout_banner_free_list"], mHomeLayoutBannerDao);
				}
				if( responseDataDic.ContainsKey("m_feature_group") && responseDataDic["m_feature_group"] != null){
					// The feature group and feature list sections are objects, so they are cast to
					// Dictionary rather than IList.
					mFeatureGroupDao = new MFeatureGroupDao( responseDataDic["m_feature_group"] as Dictionary<string, object> );
					HomeDao.SetMFeatureGroupDao(responseDataDic["m_feature_group"], mFeatureGroupDao);
				}
				if( responseDataDic.ContainsKey("m_feature_list") && responseDataDic["m_feature_list"] != null){
					mFeatureListDao = new MFeatureListDao( responseDataDic["m_feature_list"] as Dictionary<string, object> );
					HomeDao.SetMFeatureListDao(responseDataDic["m_feature_list"], mFeatureListDao);
				}
				if( responseDataDic.ContainsKey("feature_caption_list") && responseDataDic["feature_caption_list"] != null){
					HomeDao.SetGstoryCaptionList(responseDataDic["feature_caption_list"]  as Dictionary<string, object>);
				}
				if( responseDataDic.ContainsKey("m_announce_banner_free_list") && responseDataDic["m_announce_banner_free_list"] != null){
					mAnnounceBannerDao = new MAnnounceBannerDao( responseDataDic["m_announce_banner_free_list"] as IList );
					HomeDao.SetMAnnounceBannerDao(responseDataDic["m_announce_banner_free_list"], mAnnounceBannerDao);
				}
				//フリーストーリー関連情報
				if( responseDataDic.ContainsKey("m_all_free_story_list") && responseDataDic["m_all_free_story_list"] != null){
					// The free story and scenario choice banners reuse MHomeLayoutBannerDao.
					// Unlike the other Dao sections, they are kept only in this class and not
					// passed to a HomeDao setter.
					mHomeFreeStoryBannerDao = new MHomeLayoutBannerDao( responseDataDic["m_all_free_story_list"] as IList );
				}
				if( responseDataDic.ContainsKey("m_all_free_story_caption_list") && responseDataDic["m_all_free_story_caption_list"] != null){
					HomeDao.SetGstoryCaptionList(responseDataDic["m_all_free_story_caption_list"]  as Dictionary<string, object>);
				}

				//シナリオチョイス関連情報
				if( responseDataDic.ContainsKey("m_scenario_choice_story_list") && responseDataDic["m_scenario_choice_story_list"] != null){
					mHomeScenarioChoiceBannerDao = new MHomeLayoutBannerDao( responseDataDic["m_scenario_choice_story_list"] as IList );
				}
				if( responseDataDic.ContainsKey("m_scenario_choice_story_caption_list") && responseDataDic["m_scenario_choice_story_caption_list"] != null){
					HomeDao.SetGstoryCaptionList(responseDataDic["m_scenario_choice_story_caption_list"]  as Dictionary<string, object>);
				}

				//もっと見るの情報
				if( responseDataDic.ContainsKey("m_more_popup_header_list") && responseDataDic["m_more_popup_header_list"] != null){
					mMorePopupHeaderDao = new MMorePopupHeaderDao( responseDataDic["m_more_popup_header_list"] as IList );
					HomeDao.SetMMorePopupHeaderDao(responseDataDic["m_more_popup_header_list"], mMorePopupHeaderDao);
				}

				//デイリーフリーの画像URL
				if( responseDataDic.ContainsKey("m_home_daily_free") && responseDataDic["m_home_daily_free"] != null){
					SetDailyFreeMeetImage(responseDataDic["m_home_daily_free"]  as Dictionary<string, object>);
				}
				//デイリーフリー遷移ヘルプ
				if( responseDataDic.ContainsKey("daily_free_help_url") && responseDataDic["daily_free_help_url"] != null){
					// A value that is not a string throws InvalidCastException here, which the
					// catch below does not handle.
					dailyFreeHelpUrl = (string)responseDataDic["daily_free_help_url"];
				}
				//シナリオチョイス遷移ヘルプ
				if( responseDataDic.ContainsKey("scenario_choice_help_url") && responseDataDic["scenario_choice_help_url"] != null){
					scenarioChoiceHelpUrl = (string)responseDataDic["scenario_choice_help_url"];
				}
				
				//フリーストーリー遷移ヘルプ
				if( responseDataDic.ContainsKey("free_story_help_url") && responseDataDic["free_story_help_url"] != null){
					freeStoryHelpUrl = (string)responseDataDic["free_story_help_url"];
				}

			}
			// Reached only when no KeyNotFoundException was thrown, including when responseDataDic
			// is null.
			isDone = true;
		} catch(KeyNotFoundException e){
			// Only KeyNotFoundException is caught; sections assigned before the failing one keep
			// their new values and isDone is left unchanged.
			Debug.LogError ("ホームNEW画面データ取得失敗（インターフェースが異なる）");
			Debug.LogError (e.StackTrace);
		}
	}
}
