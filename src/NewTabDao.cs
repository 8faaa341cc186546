/*
 * Caches the home screen's NEW tab data in static fields, filled from an already parsed server
 * response and read through static getters. homeNewDataDao walks a fixed set of response keys, and
 * each key that is present and non-null replaces its cached object; several results are also
 * passed, together with their raw value, to HomeDao. Keys absent from a response keep what an
 * earlier call stored. The collection getters create empty collections on first access so they
 * never return null, while the DAO and single-DTO getters return null until a response carries
 * their key. StoryInfoDto and PastReleaseStoryInfoDto turn story rows into typed objects.
 */
using SolteDor;

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ホーム画面DAO
/// </summary>
public class NewTabDao
{
    /// <summary>
    /// These DAOs stay null until homeNewDataDao sees their key, so callers of the matching getters
    /// must allow for null.
    /// </summary>
    private static MHomeLayoutDao mHomeLayoutDao; //ホーム画面表示リスト
    private static MHomeLayoutBannerDao mHomeLayoutBannerDao; //ホーム画面表示バナー
    private static MAnnounceBannerDao mAnnounceBannerDao; //告知バナー
    private static MMorePopupHeaderDao mMorePopupHeaderDao;	//動態バナーポップアップ表示ヘッダー
    private static MFeatureGroupDao mFeatureGroupDao;	//表示機能グループ
    private static MFeatureListDao mFeatureListDao;	//表示機能リスト
    private static MHomeLayoutBannerDao mHomeScenarioChoiceBannerDao; // 物語の選択肢作成

    private static HighlyRecommendInfoDto highlyRecommendInfoDto; // 感動の物語
    private static List<StoryInfoDto> latestReleaseStoryList; // 最新配信の物語リスト
    private static List<PastReleaseStoryInfoDto> pastReleaseStoryInfoList; // 過去配信の物語リスト
    private static List<int> newTitleList; // NEWマークをつける物語のリスト
    private static IDictionary<int, HighlyRecommendInfoDto> highlyRecommendInfoDic; // 感動の物語リストの状態

    /// <summary>
    /// ホーム画面表示リスト
    /// </summary>
    public static MHomeLayoutDao MHomeLayoutDao
    {
        get
        {
            return mHomeLayoutDao;
        }
    }

    /// <summary>
    /// ホーム画面表示バナー
    /// </summary>
    public static MHomeLayoutBannerDao MHomeLayoutBannerDao
    {
        get
        {
            return mHomeLayoutBannerDao;
        }
    }

    public static MAnnounceBannerDao MAnnounceBannerDao
    {
        get
        {
            return mAnnounceBannerDao;
        }
    }

    public static MMorePopupHeaderDao MMorePopupHeaderDao
    {
        get
        {
            return mMorePopupHeaderDao;
        }
    }
    
    public static MFeatureGroupDao MFeatureGroupDao
    {
        get
        {
            return mFeatureGroupDao;
        }
    }
    

    public static MFeatureListDao MFeatureListDao
    {
        get
        {
            return mFeatureListDao;
        }
    }

    public static HighlyRecommendInfoDto HighlyRecommendInfo // 感動の物語
    {
        get
        {
            return highlyRecommendInfoDto;
        }
    }

    public static MHomeLayoutBannerDao MHomeScenarioChoiceBannerDao // 物語の選択肢作成
    {
        get
        {
            return mHomeScenarioChoiceBannerDao;
        }
    }

    public static IDictionary<int, HighlyRecommendInfoDto> HighlyRecommendInfoDic // 感動の物語リストの状態
    {
        get
        {
            // Because the collections are created lazily here, reading the dictionary before any
            // response has arrived gives an empty one, not null.
            init();
            return highlyRecommendInfoDic;
        }
    }

    /// <summary>最新配信の物語リスト</summary>
    public static List<StoryInfoDto> LatestReleaseStoryList
    {
        get
        {
            init();
            return latestReleaseStoryList;
        }
    }

    /// <summary>過去配信の物語リスト</summary>
    public static List<PastReleaseStoryInfoDto> PastReleaseStoryInfoList
    {
        get
        {
            init();
            return pastReleaseStoryInfoList;
        }
    }

    /// <summary>NEWマークをつける物語のリスト</summary>
    public static List<int> NewTitleList
    {
        get
        {
            init();
            return newTitleList;
        }
    }


    /// <summary>
    /// Dictionary/Listの参照の空チェック兼初期化
    /// </summary>
    private static void init()
    {
        // Only fields that are still null are created, so collections already filled by
        // homeNewDataDao are left unchanged. This makes the call from every getter cheap after the
        // first time.
        if (latestReleaseStoryList == null)
        {
            latestReleaseStoryList = new List<StoryInfoDto>();
        }

        if (pastReleaseStoryInfoList == null)
        {
            pastReleaseStoryInfoList = new List<PastReleaseStoryInfoDto>();
        }

        if (newTitleList == null)
        {
            newTitleList = new List<int>();
        }

        if (highlyRecommendInfoDic == null)
        {
            highlyRecommendInfoDic = new Dictionary<int, HighlyRecommendInfoDto>();
        }
    }
    
    private static bool isDone = false;
    /// <summary>
    /// ホーム画面-NEW生成
    /// </summary>
    public static void homeNewDataDao(IDictionary<string, object> responseDataDic)
    {
        // Only KeyNotFoundException is caught. Blocks that ran before a throw keep their new
        // values, so a failure can leave a mix of old and new data.
        try
        {
            if (responseDataDic != null)
            {
                //ホーム画面表示リスト
                if (responseDataDic.ContainsKey("m_home_layout_list") && responseDataDic["m_home_layout_list"] != null)
                {
                    // The DAO is built from the list, and HomeDao then receives both the raw value
                    // and this same DAO instance.
                    mHomeLayoutDao = new MHomeLayoutDao(responseDataDic["m_home_layout_list"] as IList);
                    HomeDao.SetMHomeLayoutDao(responseDataDic["m_home_layout_list"], mHomeLayoutDao);
                }
                //ホーム画面表示バナー
                if (responseDataDic.ContainsKey("m_home_layout_banner") && responseDataDic["m_home_layout_banner"] != null)
                {
                    // This follows the same pattern as the layout list: build the DAO, then give
                    // HomeDao the raw value and that DAO.
                    mHomeLayoutBannerDao = new MHomeLayoutBannerDao(responseDataDic["m_home_layout_banner"] as IList);
                    HomeDao.SetMHomeLayoutBanner(responseDataDic["m_home_layout_banner"], mHomeLayoutBannerDao);
                }
                //告知バナー
                if (responseDataDic.ContainsKey("m_announce_banner_free_list") && responseDataDic["m_announce_banner_free_list"] != null)
                {
                    // The m_announce_banner_free_list array becomes an MAnnounceBannerDao, which
                    // stays empty when the array is empty.
                    mAnnounceBannerDao = new MAnnounceBannerDao(responseDataDic["m_announce_banner_free_list"] as IList);
                    HomeDao.SetMAnnounceBannerDao(responseDataDic["m_announce_banner_free_list"], mAnnounceBannerDao);
                }
                //動態バナーポップアップ表示ヘッダー
                if (responseDataDic.ContainsKey("m_more_popup_header_list") && responseDataDic["m_more_popup_header_list"] != null)
                {
                    mMorePopupHeaderDao = new MMorePopupHeaderDao(responseDataDic["m_more_popup_header_list"] as IList);
                    HomeDao.SetMMorePopupHeaderDao(responseDataDic["m_more_popup_header_list"], mMorePopupHeaderDao);
                }
                //表示機能グループ
                if (responseDataDic.ContainsKey("m_feature_group") && responseDataDic["m_feature_group"] != null)
                {
                    // Feature group and feature list arrive as JSON objects rather than arrays, so
                    // they are cast to a dictionary before their DAOs are built.
                    mFeatureGroupDao = new MFeatureGroupDao(responseDataDic["m_feature_group"] as Dictionary<string, object>);
                    HomeDao.SetMFeatureGroupDao(responseDataDic["m_feature_group"], mFeatureGroupDao);
                }
                //表示機能リスト
                if (responseDataDic.ContainsKey("m_feature_list") && responseDataDic["m_feature_list"] != null)
                {
                    mFeatureListDao = new MFeatureListDao(responseDataDic["m_feature_list"] as Dictionary<string, object>);
                    HomeDao.SetMFeatureListDao(responseDataDic["m_feature_list"], mFeatureListDao);
                }
                if (responseDataDic.ContainsKey("home_caption_list") && responseDataDic["home_caption_list"] != null)
                {
                    IDictionary<string, object> captionList = responseDataDic["home_caption_list"] as Dictionary<string, object>;
                    // Captions are not cached in this class; they are only handed to HomeDao.
                    HomeDao.SetGstoryCaptionList(captionList);
                }

                if (responseDataDic.ContainsKey("m_scenario_choice_story_list") && responseDataDic["m_scenario_choice_story_list"] != null)
                {
                    // The scenario choice banners reuse the layout banner DAO type but, unlike the
                    // banner blocks above, are kept only in this class.
                    mHomeScenarioChoiceBannerDao = new MHomeLayoutBannerDao(responseDataDic["m_scenario_choice_story_list"] as IList);
                }

                if (responseDataDic.ContainsKey("highly_recommend_info") && responseDataDic["highly_recommend_info"] != null)
                {
                    highlyRecommendInfoDto = new HighlyRecommendInfoDto(responseDataDic["highly_recommend_info"] as Dictionary<string, object>);
                }

                if (responseDataDic.ContainsKey("latest_release_story_list") && responseDataDic["latest_release_story_list"] != null)
                {
                    IList dataList = responseDataDic["latest_release_story_list"] as IList;
                    // Each list is rebuilt from scratch with its capacity set from the row count.
                    // A present key therefore fully replaces the earlier list, and an empty array
                    // leaves an empty list rather than the old data.
                    latestReleaseStoryList = new List<StoryInfoDto>(dataList.Count);
                    foreach (IDictionary<string, object> data in dataList)
                    {
                        latestReleaseStoryList.Add(new StoryInfoDto(data));
                    }
                }

                if (responseDataDic.ContainsKey("past_release_story_info") && responseDataDic["past_release_story_info"] != null)
                {
                    IList dataList = responseDataDic["past_release_story_info"] as IList;
                    pastReleaseStoryInfoList = new List<PastReleaseStoryInfoDto>(dataList.Count);
                    foreach (IDictionary<string, object> data in dataList)
                    {
                        pastReleaseStoryInfoList.Add(new PastReleaseStoryInfoDto(data));
                    }
                }

                if (responseDataDic.ContainsKey("new_title_list") && responseDataDic["new_title_list"] != null)
                {
                    IList dataList = responseDataDic["new_title_list"] as IList;
                    newTitleList = new List<int>(dataList.Count);
                    // Story IDs may arrive as a boxed long or a string, so each one goes through
                    // Convert.ToInt32. For example, the JSON array [12, "15"] yields the list 12,
                    // 15.
                    foreach (object data in dataList)
                    {
                        newTitleList.Add(Convert.ToInt32(data));
                    }
                }

                if (responseDataDic.ContainsKey("highly_recommend_info_list") && responseDataDic["highly_recommend_info_list"] != null)
                {
                    IList dataList = responseDataDic["highly_recommend_info_list"] as IList;
                    // A fresh dictionary replaces the old one, so stories missing from this
                    // response no longer have an entry.
                    highlyRecommendInfoDic = new Dictionary<int, HighlyRecommendInfoDto>();
                    foreach (IDictionary<string, object> data in dataList)
                    {
                        // This local shadows the static highlyRecommendInfoDto, so the single
                        // highlight set above is left untouched. Rows that share a story ID
                        // overwrite one another and the last one wins; for example, rows with
                        // GstoryId 5, 7, 5 leave two entries, with 5 holding the third row.
                        HighlyRecommendInfoDto highlyRecommendInfoDto = new HighlyRecommendInfoDto(data);
                        highlyRecommendInfoDic[highlyRecommendInfoDto.GstoryId] = highlyRecommendInfoDto;
                    }
                }

            }
        }
        catch (KeyNotFoundException e)
        {
            Debug.LogError("ホームNEW画面データ取得失敗（インターフェースが異なる）");
            Debug.LogError(e.StackTrace);
        }
    }
}

/// <summary>
/// 最新配信の物語のDTO
/// </summary>
public class StoryInfoDto
{
    private int gstoryId;
    private string storyReleaseDate;
    
    /// <summary>
    /// Missing keys keep the defaults, so a row without gsid gives story ID 0 and a row without rd
    /// gives a null date. A null row gives both defaults.
    /// </summary>
    public StoryInfoDto(IDictionary<string, object> data)
    {
        if (data != null)
        {
            gstoryId = data.ContainsKey("gsid") ? Convert.ToInt32(data["gsid"]) : gstoryId;
            storyReleaseDate = data.ContainsKey("rd") ? (string)data["rd"] : storyReleaseDate;
        }
    }

    public int GstoryId
    {
        get
        {
            return gstoryId;
        }
    }
    
    public string StoryReleaseDate
    {
        get
        {
            return storyReleaseDate;
        }
    }
}

/// <summary>
/// 過去配信の物語一覧のDTO
/// </summary>
public class PastReleaseStoryInfoDto
{
    private int releaseMonth;
    /// <summary>
    /// This starts as an empty list, so GstoryList is not null even when story_list is absent or
    /// null.
    /// </summary>
    private List<StoryInfoDto> gstoryList = new List<StoryInfoDto>();
    
    public PastReleaseStoryInfoDto(IDictionary<string, object> data)
    {
        if (data != null)
        {
            // Convert.ToInt32 turns either 3 or "3" into 3, and a missing key leaves 0.
            releaseMonth = data.ContainsKey("release_month") ? Convert.ToInt32(data["release_month"]) : releaseMonth;

            if (data.ContainsKey("story_list") && data["story_list"] != null)
            {
                IList dataList = data["story_list"] as IList;
                // Rows in story_list are parsed the same way as the top-level latest list, giving
                // one StoryInfoDto per row in the same order.
                gstoryList = new List<StoryInfoDto>(dataList.Count);
                foreach (IDictionary<string, object> d in dataList)
                {
                    gstoryList.Add(new StoryInfoDto(d));
                }
            }
        }
    }

    public int ReleaseMonth
    {
        get
        {
            return releaseMonth;
        }
    }

    public List<StoryInfoDto> GstoryList
    {
        get
        {
            return gstoryList;
        }
    }

    public string ReleaseMonthName
    {
        get
        {
            // Months 1 to 12 map to English names, and any other value, including 0 from a missing
            // release_month, yields an empty string. For example, 3 gives "March" and 13 gives "".
            switch (releaseMonth)
            {
                case 1:
                    return "January";
                case 2:
                    return "February";
                case 3:
                    return "March";
                case 4:
                    return "April";
                case 5:
                    return "May";
                case 6:
                    return "June";
                case 7:
                    return "July";
                case 8:
                    return "August";
                case 9:
                    return "September";
                case 10:
                    return "October";
                case 11:
                    return "November";
                case 12:
                    return "December";
                default:
                    return string.Empty;
            }
        }
    }
}
