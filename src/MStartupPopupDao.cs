/*
 * Wraps startup popup rows as a list built in input order from the given dictionaries. A null list
 * throws on Count.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// MStartupPopupDaoクラス
/// </summary>
public class MStartupPopupDao
{
    private IList<MStartupPopupDto> mDtoList = new List<MStartupPopupDto>();

    public MStartupPopupDao(IList dataList)
    {
        mDtoList = new List<MStartupPopupDto>(dataList.Count);
        foreach (IDictionary<string, object> dataDict in dataList)
        {
            mDtoList.Add(new MStartupPopupDto(dataDict));
        }
    }

    public IList<MStartupPopupDto> GetDtoList()
    {
        // Returns the internal list, not a copy.
        return this.mDtoList;
    }
}
