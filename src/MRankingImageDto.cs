using System;
using System.Collections.Generic;

/// <summary>
/// DTO：ランキングイメージ
/// </summary>
public class MRankingImageDto
{
    // ランキングイメージID
    private int rankingImageId;

    // 順位
    private int rankingNo;
    // 画像ファイル名
    private string imgFileName;

    /// <summary>
    /// Gets the ranking image identifier.
    /// </summary>
    /// <value>The ranking image identifier.</value>
    public int RankingImageId
    {
        get{ return rankingImageId; }
    }

    /// <summary>
    /// Gets the ranking no.
    /// </summary>
    /// <value>The ranking no.</value>
    public int RankingNo
    {
        get{ return rankingNo; }
    }

    public string ImgUrl
    {
        get 
        {
            // An empty or "UNKNOWN" file name yields an empty URL. Otherwise the URL is the
            // domain, then the master's source path, then the cache-typed file name, in that
            // order.
            if (0 < imgFileName.Length && imgFileName != "UNKNOWN")
            {
                return MasterDao.SRC_DOMAIN + MasterDao.GetSrcFilePath(MasterDao.KEY.m_ranking_image, MasterDao.SUB_KEY.image_file_name) + MasterDao.SetCacheType(MasterDao.KEY.m_ranking_image, MasterDao.SUB_KEY.image_file_name, imgFileName);
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public MRankingImageDto(IDictionary<string, object> data)
    {
        // All three keys are required. A missing one throws KeyNotFoundException.
        rankingImageId = Convert.ToInt32(data["m_ranking_image_id"]);
        rankingNo = Convert.ToInt32(data["ranking_no"]);
        imgFileName = (string)data["image_file_name"];
    }
}
