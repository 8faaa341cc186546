using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// DAO：タイトル詳細カテゴリ
/// </summary>
public class MTitleSubCategoryDao
{
    // タイトル詳細カテゴリリスト
    private IList<MTitleSubCategoryDto> mDtoList = new List<MTitleSubCategoryDto>();

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="dataList">データリスト</param>
    public MTitleSubCategoryDao(IList dataList)
    {
        // dataList must not be null and each element must be a key/value object, otherwise this
        // throws.
        mDtoList = new List<MTitleSubCategoryDto>(dataList.Count);
        foreach (IDictionary<string, object> data in dataList)
        {
            mDtoList.Add(new MTitleSubCategoryDto(data));
        }
    }

    /// <summary>
    /// データセットを取得
    /// </summary>
    /// <returns>データセット</returns>
    public IList<MTitleSubCategoryDto> GetDtoList()
    {
        return mDtoList;
    }

    /// <summary>
    /// データセットを取得
    /// </summary>
    /// <returns>データセット</returns>
    public MTitleSubCategoryDto GetDto(int subCategoryId)
    {
        // Compares the argument with each entry's SubCategoryId property and returns the first hit,
        // or null.
        foreach (MTitleSubCategoryDto dto in mDtoList)
        {
            if(dto.SubCategoryId == subCategoryId)
            {
                return dto;
            }
        }
        return null;
    }
}
