/*
 * Holds title introduction labels in input order and finds one by title ID.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// MTitleIntroductionLabelDaoクラス
/// </summary>
public class MTitleIntroductionLabelDao
{
    private IList<MTitleIntroductionLabelDto> mDtoList = new List<MTitleIntroductionLabelDto>();

    public MTitleIntroductionLabelDao(IList dataList)
    {
        mDtoList = new List<MTitleIntroductionLabelDto>(dataList.Count);
        foreach (IDictionary<string, object> dataDict in dataList)
        {
            mDtoList.Add(new MTitleIntroductionLabelDto(dataDict));
        }
    }

    public IList<MTitleIntroductionLabelDto> GetDtoList()
    {
        return this.mDtoList;
    }

    public MTitleIntroductionLabelDto GetDto(int titleId)
    {
        // Linear scan that returns the first label for the title, or null. Any later label with
        // the same title ID is unreachable here but still appears in GetDtoList.
        foreach (MTitleIntroductionLabelDto dto in mDtoList)
        {
            if (dto.TitleId == titleId)
                return dto;
        }

        return null;
    }
}
