/*
 * Holds one gacha series that a coupon can be used on, built from a parsed JSON dictionary;
 * CouponDetailDao.Using creates one for each entry of applicable_gacha_series_list. A missing key
 * leaves the ID at 0 and the banner null, and BannerImagePath turns the stored banner name into a
 * path through MasterDao.
 */
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// クーポン対象ガチャシリーズの詳細
/// </summary>
public class ApplicableGachaSeriesDto
{
    // ガチャシリーズID
    int gachaSeriesId = 0;

    // ガチャのバナー画像
    string bannerImage;

    /// <summary>
    /// ApplicableGachaSeriesDto Constructor
    /// </summary>
    /// <param name="data">詳細データ.</param>
    public ApplicableGachaSeriesDto(IDictionary<string, object> data)
    {
        // ガチャシリーズID
        gachaSeriesId = data.ContainsKey("m_gacha_series_id") ? Convert.ToInt32(data["m_gacha_series_id"]) : gachaSeriesId;

        // ガチャのバナー画像
        bannerImage = data.ContainsKey("banner_image") ? (string)data["banner_image"] : bannerImage;
    }

    /// <summary>
    /// ガチャシリーズID
    /// </summary>
    public int GachaSeriesId
    {
        get { return gachaSeriesId; }
    }

    /// <summary>
    /// ガチャのバナー画像のゲッター
    /// </summary>
    public string BannerImage
    {
        get { return bannerImage; }
    }

    /// <summary>
    /// ガチャのバナー画像のパス名のゲッター
    /// </summary>
    public string BannerImagePath
    {
        get
        {
            // Every key and ID argument is none or 0, so the stored banner name is the only input
            // that differs between series.
            return MasterDao.SetPathUrl(bannerImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
        }
    }

}
