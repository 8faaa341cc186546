/*
 * Wraps a list of ranking image master rows. The constructor turns each dictionary in the given
 * list into an MRankingImageDto, GetDtoList returns that same list, and GetDto searches it in
 * order by ranking number, returning the first match or null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// DAO：ランキングイメージ
/// </summary>
public class MRankingImageDao
{
    // 表示順マスタリスト
    private IList<MRankingImageDto> mDtoList = new List<MRankingImageDto>();

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="dataList">データリスト</param>
    public MRankingImageDao(IList dataList)
    {
        // Every element must be an IDictionary<string, object>; the foreach cast throws on
        // anything else.
        mDtoList = new List<MRankingImageDto>(dataList.Count);
        foreach (IDictionary<string, object> data in dataList)
        {
            mDtoList.Add(new MRankingImageDto(data));
        }
    }

    /// <summary>
    /// データセットを取得
    /// </summary>
    /// <returns>データセット</returns>
    public IList<MRankingImageDto> GetDtoList()
    {
        return mDtoList;
    }

    /// <summary>
    /// データセットを取得
    /// </summary>
    /// <returns>データセット</returns>
    public MRankingImageDto GetDto(int rank)
    {
        foreach (MRankingImageDto dto in mDtoList)
        {
			if(dto.RankingNo == rank)
            {
                return dto;
            }
        }
        return null;
    }
}
