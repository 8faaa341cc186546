/*
 * Holds title layout rows and selects every layout that belongs to one title, keeping input order.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// MTitleLayoutDaoクラス
/// </summary>
public class MTitleLayoutDao
{
    private IList<MTitleLayoutDto> mDtoList = new List<MTitleLayoutDto>();

    public MTitleLayoutDao(IList dataList)
    {
        mDtoList = new List<MTitleLayoutDto>(dataList.Count);
        foreach (IDictionary<string, object> dataDict in dataList)
        {
            mDtoList.Add(new MTitleLayoutDto(dataDict));
        }
    }

    public IList<MTitleLayoutDto> GetDtoList()
    {
        return this.mDtoList;
    }

    public IList<MTitleLayoutDto> GetDtoListTitle(int titleId)
    {
        // Builds a fresh list on each call, so an unknown title ID gives an empty list rather than
        // null.
        IList<MTitleLayoutDto> dtoList = new List<MTitleLayoutDto>();
        foreach (MTitleLayoutDto dto in mDtoList)
        {
            if (dto.TitleId == titleId)
            {
                dtoList.Add(dto);
            }
        }
        return dtoList;
    }
}
