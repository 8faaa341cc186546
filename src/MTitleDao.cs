/*
 * Keeps title rows in two forms: a list in input order and a dictionary keyed by title ID.
 * GetDtoList and GetCommonTitleId filter the list by CommonFlag, while GetDto uses the dictionary.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// MTitleDaoクラス
/// </summary>
public class MTitleDao
{
    private IList<MTitleDto> mDtoList = new List<MTitleDto>();
    private IDictionary<int, MTitleDto> mDtoDic = new Dictionary<int, MTitleDto>();

    public MTitleDao(IList dataList)
    {
        mDtoList = new List<MTitleDto>(dataList.Count);
        mDtoDic = new Dictionary<int, MTitleDto>();
        foreach (IDictionary<string, object> dataDict in dataList)
        {
            // Two separate Dto objects are built per row, so the list entry and the dictionary
            // entry are different instances. With duplicate IDs, the dictionary keeps the last row
            // while the list keeps all of them.
            mDtoList.Add(new MTitleDto(dataDict));
            MTitleDto dto = new MTitleDto(dataDict);
            this.mDtoDic[dto.TitleId] = dto;
        }
    }

    public IList<MTitleDto> GetDtoList()
    {
        // Builds a new list holding only rows with CommonFlag 0; rows with any other flag value
        // are left out.
        IList<MTitleDto> titleList = new List<MTitleDto>();
        foreach (MTitleDto dto in mDtoList)
        {
            if (dto.CommonFlag == 0)
            {
                titleList.Add(dto);
            }
        }

        return titleList;
    }

    /// <summary>
    /// 共通タイトル（CommonFlag 1）のIDを返す。なければ0
    /// </summary>
    public int GetCommonTitleId()
    {
        foreach (MTitleDto dto in mDtoList)
        {
            if (dto.CommonFlag == 1)
            {
                return dto.TitleId;
            }
        }

        // Reached when no row has CommonFlag 1.
        return 0;
    }

    public MTitleDto GetDto(int titleId)
    {
        if (this.mDtoDic.ContainsKey(titleId))
        {
            return this.mDtoDic[titleId];
        }

        return null;
    }
}
