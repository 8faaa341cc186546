/*
 * Requests the see-more information with the caller's parameters and passes each recognised
 * top-level key of the JSON reply to a matching master data object. Most of these objects are also
 * handed, with the raw value, to a HomeDao setter. Keys are matched by exact name in one pass, so
 * their order in the reply does not matter, and unknown keys are ignored. The parsed objects are
 * also kept in static fields here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class SeemoreInfoDao
{
    private static bool isDone = false;

    private static MHomeLayoutDao mHomeLayoutDao;
    private static MHomeLayoutBannerDao mHomeLayoutBannerDao;
    private static MAnnounceBannerDao mAnnounceBannerDao;
    private static MMorePopupHeaderDao mMorePopupHeaderDao;
    private static MFeatureGroupDao mFeatureGroupDao;
    private static MFeatureListDao mFeatureListDao;
    /// <summary>
    /// Same type as the home layout banner, but filled from the scenario choice list and not passed
    /// on to HomeDao.
    /// </summary>
    private static MHomeLayoutBannerDao mHomeScenarioChoiceBannerDao;
    

    /// <summary>
    /// 通信
    /// </summary>
    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        string responseData = string.Empty;
        IEnumerator process = CommonWebRequest.Api("/api/get_seemore_info_api.php", sendDic, (string response) => responseData = response);
        while (process.MoveNext()) yield return null;

        // An empty response ends without changes, so objects from an earlier call stay.
        if (string.IsNullOrEmpty(responseData)) yield break;

        IDictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        try
        {
            foreach (var pair in responseDataDic)
            {
                if (pair.Key == "m_home_layout_list" && pair.Value != null)
                {
                    mHomeLayoutDao = new MHomeLayoutDao(pair.Value as IList);
                    HomeDao.SetMHomeLayoutDao(pair.Value, mHomeLayoutDao);
                }
                else if (pair.Key == "m_home_layout_banner" && pair.Value != null)
                {
                    mHomeLayoutBannerDao = new MHomeLayoutBannerDao(pair.Value as IList);
                    HomeDao.SetMHomeLayoutBanner(pair.Value, mHomeLayoutBannerDao);
                }
                else if (pair.Key == "m_announce_banner_feature_list")
                {
                    // Unlike most branches, this key is handled even when its value is null, and
                    // the constructor then receives null.
                    mAnnounceBannerDao = new MAnnounceBannerDao(pair.Value as IList);
                    HomeDao.SetMAnnounceBannerDao(pair.Value, mAnnounceBannerDao);
                }
                else if (pair.Key == "m_more_popup_header_list" && pair.Value != null)
                {
                    mMorePopupHeaderDao = new MMorePopupHeaderDao(pair.Value as IList);
                    HomeDao.SetMMorePopupHeaderDao(pair.Value, mMorePopupHeaderDao);
                }
                else if (pair.Key == "m_feature_group" && pair.Value != null)
                {
                    // m_feature_group and m_feature_list are read as JSON objects and cast to
                    // dictionaries rather than lists.
                    mFeatureGroupDao = new MFeatureGroupDao(pair.Value as Dictionary<string, object>);
                    HomeDao.SetMFeatureGroupDao(pair.Value, mFeatureGroupDao);
                }
                else if (pair.Key == "m_feature_list" && pair.Value != null)
                {
                    mFeatureListDao = new MFeatureListDao(pair.Value as Dictionary<string, object>);
                    HomeDao.SetMFeatureListDao(pair.Value, mFeatureListDao);
                }
                else if (pair.Key == "home_caption_list" && pair.Value != null)
                {
                    IDictionary<string, object> dic = pair.Value as Dictionary<string, object>;
                    // The caption dictionary goes straight to HomeDao without a wrapper object.
                    HomeDao.SetGstoryCaptionList(dic);
                }
                else if (pair.Key == "m_scenario_choice_story_list")
                {
                    mHomeScenarioChoiceBannerDao = new MHomeLayoutBannerDao(pair.Value as IList);
                }
            }
        }
        catch (KeyNotFoundException e)
        {
            // Only KeyNotFoundException is caught and logged; any other exception escapes the
            // coroutine to its caller.
            Debug.LogError("キャンペーンデータ取得失敗（インターフェースが異なる）");
            Debug.LogError(e.StackTrace);
        }
    }
}
