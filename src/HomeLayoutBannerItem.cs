/*
 * Holds the layout type and the data record that one home banner item was built from, so other
 * code can read which kind of record it shows.
 */
using UnityEngine;

/// <summary>
/// 各バナー生成.
/// </summary>
public class HomeLayoutBannerItem : MonoBehaviour
{

    /// <summary>
    /// レイアウトの種類.
    /// </summary>
    public HomeSceneController.E_HomeLayoutType _layoutType;

    /// <summary>
    /// 各状態.
    /// </summary>
    public MHomeLayoutBannerDto _homeLayoutBannerDto = null;
    public MAnnounceBannerDto _announceBannerDto = null;
    public MBundleDto _bundleDto = null;
    public MFeatureGroupDto _featureDto = null;
    public RankingDto _rankingDto = null;
    public DailyFreeListDto _dailyFreeDto = null;


    /// <summary>
    /// 生成.
    /// </summary>
    public void Init<T>(T dto, IHomeBanner banner, HomeSceneController.E_HomeLayoutType layoutType)
    {
        _layoutType = layoutType;

        // The runtime type of dto picks the single field that is set; the other fields keep their
        // values, so a later Init with a different type leaves the earlier record in place. A dto
        // of none of these types only updates the layout type.
        if (dto is MHomeLayoutBannerDto)
        {
            _homeLayoutBannerDto = dto as MHomeLayoutBannerDto;

        }
        else if (dto is MAnnounceBannerDto)
        {
            _announceBannerDto = dto as MAnnounceBannerDto;
        }
        else if (dto is MBundleDto)
        {
            _bundleDto = dto as MBundleDto;
        }
        else if (dto is MFeatureGroupDto)
        {
            _featureDto = dto as MFeatureGroupDto;
        }
        else if (dto is RankingDto)
        {
            _rankingDto = dto as RankingDto;
        }
        else if (dto is DailyFreeListDto)
        {
            _dailyFreeDto = dto as DailyFreeListDto;
        }
    }


}
