/*
 * Wraps one story entry of a coupon's applicable story list, read from a parsed JSON dictionary.
 * Each field falls back to 0 or an empty string when its key is absent. CouponDetailDao sorts
 * entries into main or sub lists by GenreType and filters them by TitleId and GstoryId. ImgUrl
 * builds a full preview address instead of returning the stored image value.
 */
using System.Collections;
using System.Collections.Generic;
using ScriptEngine;

/// <summary>
/// Couponの詳細
/// </summary>
public class CouponDetailDto
{
    // Gストーリー
    int gstoryId = 0;

    // タイトルId
    int titleId = 0;

    // ジャンルタイプ
    int genreType = 0;

    // Couponの名前
    string name = string.Empty;

    // リリース日
    string releaseDate = string.Empty;

    // プレビュー画像
    string imgUrl = string.Empty;

    /// <summary>
    /// CouponDetailDto Constructor
    /// </summary>
    /// <param name="data">詳細データ.</param>
    public CouponDetailDto(IDictionary<string, object> data)
    {
        // Couponの名前
        name = data.ContainsKey("name") ? (string)data["name"] : name;

        // GストーリーのID
        gstoryId = data.ContainsKey("m_gstory_id") ? System.Convert.ToInt32(data["m_gstory_id"]) : gstoryId;

        // M_TitleのID
        titleId = data.ContainsKey("m_title_id") ? System.Convert.ToInt32(data["m_title_id"]) : titleId;

        // メイン・サブのジャンルID
        genreType = data.ContainsKey("genre_type") ? System.Convert.ToInt32(data["genre_type"]) : genreType;

        // リリース日
        releaseDate = data.ContainsKey("release_date") ? (string)data["release_date"] : releaseDate;

        // プレビュー画像
        imgUrl = data.ContainsKey("image_url") ? (string)data["image_url"] : imgUrl;

    }

    /// <summary>
    /// Couponの名前
    /// </summary>
    public string Name
    {
        get { return name; }
    }

    /// <summary>
    /// Gストーリー
    /// </summary>
    public int GstoryId
    {
        get { return gstoryId; }
    }

    /// <summary>
    /// タイトルId
    /// </summary>
    public int TitleId
    {
        get { return titleId; }
    }
    /// <summary>
    /// ジャンルタイプ
    /// </summary>
    public int GenreType
    {
        get { return genreType; }
    }

    // リリース日
    public string ReleaseDate
    {
        get { return releaseDate; }
    }

    /// <summary>
    /// プレビュー画像
    /// </summary>
    public string ImgUrl
    {
        get
        {
            // The address is the source domain, then a path built from titleId and gstoryId, then
            // a part MasterDao derives from the stored image_url, so a missing ID changes the path
            // even when image_url is present.
            return MasterDao.SRC_DOMAIN + MasterDao.GetSrcFilePath(MasterDao.KEY.m_gstory, 
                                                                    MasterDao.SUB_KEY.thumbnail_file_name, 
                                                                    titleId, 
                                                                    gstoryId) + MasterDao.SetCacheType(MasterDao.KEY.m_gstory, MasterDao.SUB_KEY.thumbnail_file_name, imgUrl);
        }
    }

}
