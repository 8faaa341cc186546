/*
 * Loads bundle rows once at construction into an ordered list and an id-keyed dictionary, then
 * answers whole-list and single-id lookups from them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// バンドルテーブルデータアクセスクラス
/// </summary>
public class MBundleDao
{
    private IList<MBundleDto> mDtoList = new List<MBundleDto>();
    private IDictionary<int, MBundleDto> mDtoDic = new Dictionary<int, MBundleDto>();

    public MBundleDao(IList dataList)
    {
        // With null or empty input the field initializers stay in place, so GetDtoList returns an
        // empty list rather than null.
        if (dataList == null || dataList.Count == 0)
        {
            return;
        }
        mDtoList = new List<MBundleDto>(dataList.Count);

        mDtoDic = new Dictionary<int, MBundleDto>();

        foreach (IDictionary<string, object> data in dataList)
        {
            mDtoList.Add(new MBundleDto(data));

            MBundleDto masterDto = new MBundleDto(data);
            // With a duplicate "bid", the later row replaces the earlier one here, while the list
            // keeps both rows.
            mDtoDic[masterDto.BundleId] = masterDto;
        }
    }

    public IList<MBundleDto> GetDtoList()
    {
        return mDtoList;
    }

    public MBundleDto GetDto(int bundleId)
    {
        // An unknown id yields null, so callers must check the result.
        if (mDtoDic.ContainsKey(bundleId))
        {
            return mDtoDic[bundleId];
        }

        return null;
    }
}
