/*
 * Wraps a list of title category master rows. The constructor turns each dictionary in the given
 * list into an MTitleCategoryDto, GetDtoList returns that same list, and GetDto searches it in
 * order by category ID, returning the first match or null when none matches.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// DAO：タイトルカテゴリ
/// </summary>
public class MTitleCategoryDao
{
    // タイトルカテゴリリスト
    private IList<MTitleCategoryDto> mDtoList = new List<MTitleCategoryDto>();

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="dataList">データリスト</param>
    public MTitleCategoryDao(IList dataList)
    {
        mDtoList = new List<MTitleCategoryDto>(dataList.Count);
        foreach (IDictionary<string, object> data in dataList)
        {
            mDtoList.Add(new MTitleCategoryDto(data));
        }
    }

    /// <summary>
    /// データセットを取得
    /// </summary>
    /// <returns>データセット</returns>
    public IList<MTitleCategoryDto> GetDtoList()
    {
        return mDtoList;
    }

    /// <summary>
    /// データセットを取得
    /// </summary>
    /// <returns>データセット</returns>
    public MTitleCategoryDto GetDto(int categoryId)
    {
        foreach (MTitleCategoryDto dto in mDtoList)
        {
            if(dto.CategoryId == categoryId)
            {
                return dto;
            }
        }
        return null;
    }
}
