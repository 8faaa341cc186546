/*
 * Parses the "feature" part of the home response into static master objects and makes them
 * readable through static getters. HomeCommonDao.Using passes the "feature" sub-dictionary to
 * homeFeatureDataDao. Each known key builds a new object from the value under that key, and most
 * of them also hand the raw value and the built object to a matching HomeDao setter. A key that is
 * absent or null leaves the object from an earlier call in place, so data from earlier responses
 * can persist.
 */
using System.Collections.Generic;

//--------------------------------------------------------------------------------------------
// 特集/おすすめタブ
//--------------------------------------------------------------------------------------------
public class FeatureTabDao
{
    //バナーマスタ
    private static MHomeLayoutDao mHomeLayoutDao;

    //バナーマスタ
    private static MHomeLayoutBannerDao mHomeLayoutBannerDao;

    //移動先バナーマスタ
    private static MAnnounceBannerDao mAnnounceBannerDao;
    // インフォ
    private static MMorePopupHeaderDao mMorePopupHeaderDao;
    // 特集
    private static MFeatureGroupDao mFeatureGroupDao;
    // 特集商品リスト
    private static MFeatureListDao mFeatureListDao;
    /// <summary>
    /// Set true once a parse pass ends without a KeyNotFoundException, which includes a pass where
    /// the dictionary was null.
    /// </summary>
    private static bool isDone = false;

    /// <summary>
    /// Uses the layout-banner type but is filled from "m_scenario_choice_story_list", and unlike
    /// the other objects it is kept only here and not passed to HomeDao.
    /// </summary>
    private static MHomeLayoutBannerDao mHomeScenarioChoiceBannerDao;
    //バナーマスタ
    public static MHomeLayoutDao MHomeLayoutDao { get { return mHomeLayoutDao; } }

    /// <summary>
    /// Returns null until a response containing "m_home_layout_banner" has been parsed; the other
    /// getters behave the same for their own keys.
    /// </summary>
    public static MHomeLayoutBannerDao MHomeLayoutBannerDao { get { return mHomeLayoutBannerDao; } }

    // 移動先バナーマスタ
    public static MAnnounceBannerDao MAnnounceBannerDao { get { return mAnnounceBannerDao; } }
    // インフォ
    public static MMorePopupHeaderDao MMorePopupHeaderDao { get { return mMorePopupHeaderDao; } }
    // 特集
    public static MFeatureGroupDao MFeatureGroupDao { get { return mFeatureGroupDao; } }
    // 特集商品リスト
    public static MFeatureListDao MFeatureListDao { get { return mFeatureListDao; } }

    /// <summary>
    /// Null until "m_scenario_choice_story_list" has been present in a parsed response.
    /// </summary>
    public static MHomeLayoutBannerDao MHomeScenarioChoiceBannerDao { get { return mHomeScenarioChoiceBannerDao; } }

    //ホーム特集/おすすめタブ情報
    public static void homeFeatureDataDao(IDictionary<string, object> responseDataDic)
    {
        // Only KeyNotFoundException is caught here, so any other exception from a constructor or a
        // HomeDao setter propagates to the caller.
        try {
            // A null section is treated as nothing to parse, and isDone still becomes true.
            if (null != responseDataDic) {
                //バナーマスタ
                if (responseDataDic.ContainsKey("m_home_layout_list")
                 && null != responseDataDic["m_home_layout_list"]) {
                    // The "as IList" cast yields null when the value is a JSON object rather than
                    // an array, so the constructor then receives null.
                    mHomeLayoutDao
                        = new MHomeLayoutDao(responseDataDic["m_home_layout_list"] as System.Collections.IList);

                    // ホームDTO作成
                    HomeDao.SetMHomeLayoutDao(responseDataDic["m_home_layout_list"], mHomeLayoutDao);
                }

                // HomeDao receives both the raw value and the parsed object, so it can build its
                // own home data from either.
                if (responseDataDic.ContainsKey("m_home_layout_banner")
                 && null != responseDataDic["m_home_layout_banner"]) {
                    mHomeLayoutBannerDao
                        = new MHomeLayoutBannerDao(responseDataDic["m_home_layout_banner"] as System.Collections.IList);

                    // ホームDTO作成
                    HomeDao.SetMHomeLayoutBanner(responseDataDic["m_home_layout_banner"], mHomeLayoutBannerDao);
                }

                //移動先バナーマスタ
                if (responseDataDic.ContainsKey("m_announce_banner_feature_list")
                 && null != responseDataDic["m_announce_banner_feature_list"]) {
                    // Banner data for the feature tab comes from "m_announce_banner_feature_list".
                    mAnnounceBannerDao
                        = new MAnnounceBannerDao(responseDataDic["m_announce_banner_feature_list"] as System.Collections.IList);

                    // ホームDTO作成
                    HomeDao.SetMAnnounceBannerDao(responseDataDic["m_announce_banner_feature_list"], mAnnounceBannerDao);
                }

                // インフォ
                if (responseDataDic.ContainsKey("m_more_popup_header_list")
                 && null != responseDataDic["m_more_popup_header_list"]) {
                    // Header entries for the info popup are read from "m_more_popup_header_list"
                    // as a list.
                    mMorePopupHeaderDao
                        = new MMorePopupHeaderDao(responseDataDic["m_more_popup_header_list"] as System.Collections.IList);
                    // ホームDTO作成
                    HomeDao.SetMMorePopupHeaderDao(responseDataDic["m_more_popup_header_list"], mMorePopupHeaderDao);
                }

                // 特集
                if (responseDataDic.ContainsKey("m_feature_group")
                 && null != responseDataDic["m_feature_group"]) {
                    // The feature group is read as a dictionary rather than a list, so a JSON
                    // array here would reach the constructor as null.
                    mFeatureGroupDao
                        = new MFeatureGroupDao(responseDataDic["m_feature_group"] as Dictionary<string, object>);
                    // ホームDTO作成
                    HomeDao.SetMFeatureGroupDao(responseDataDic["m_feature_group"], mFeatureGroupDao);
                }

                // 特集商品リスト
                if (responseDataDic.ContainsKey("m_feature_list")
                 && null != responseDataDic["m_feature_list"]) {
                    // The feature item list is also keyed like a dictionary and cast the same way
                    // as the feature group.
                    mFeatureListDao
                        = new MFeatureListDao(responseDataDic["m_feature_list"] as Dictionary<string, object>);
                    // ホームDTO作成
                    HomeDao.SetMFeatureListDao(responseDataDic["m_feature_list"], mFeatureListDao);
                }

                //ランダム応援トロフィー
                if (responseDataDic.ContainsKey("home_caption_list") && null != responseDataDic["home_caption_list"]) {
                    // If "home_caption_list" is not a JSON object, the cast gives null, and that
                    // null is passed on without a check of its own.
                    IDictionary<string, object> gStoryList = responseDataDic["home_caption_list"] as Dictionary<string, object>;
                    // HomeCaptionDao uses the same HomeDao setter, so whichever of the two runs
                    // last sets the caption list.
                    HomeDao.SetGstoryCaptionList(gStoryList);
                }

                //イベント看板置き場
                if (responseDataDic.ContainsKey("m_scenario_choice_story_list")
                 && null != responseDataDic["m_scenario_choice_story_list"]) {
                    // Stored only in this class, so consumers must read
                    // MHomeScenarioChoiceBannerDao instead of going through HomeDao.
                    mHomeScenarioChoiceBannerDao
                        = new MHomeLayoutBannerDao(responseDataDic["m_scenario_choice_story_list"] as System.Collections.IList);
                }
            }
            // Reached after every key has been handled, so objects replaced before a failure stay
            // replaced even when the flag is not set.
            isDone = true;
        } catch (System.Collections.Generic.KeyNotFoundException ex) {

            // The message blames a changed interface because a missing key inside one of the
            // constructors is what raises this exception.
            UnityEngine.Debug.LogError("ホーム画面データ取得失敗（インターフェースが異なる）");
            // Only the stack trace is logged, not the message, so the missing key name does not
            // appear in the log.
            UnityEngine.Debug.LogError(ex.StackTrace);
        }
    }

}
