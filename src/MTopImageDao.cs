/*
 * Holds top images built from dictionaries and finds one by its image type.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// MTopImageDao
/// </summary>
public class MTopImageDao
{
    private IList<MTopImageDto> mDtoList = new List<MTopImageDto>();

    public MTopImageDao(IList dataList)
    {
        mDtoList = new List<MTopImageDto>(dataList.Count);
        foreach (IDictionary<string, object> dataDict in dataList)
        {
            mDtoList.Add(new MTopImageDto(dataDict));
        }
    }

    /// <summary>
    /// The argument is matched against ImageType; the first match is returned, or null when none
    /// matches.
    /// </summary>
    public MTopImageDto GetDto(int typeid)
    {
        foreach (MTopImageDto dto in mDtoList)
        {
            if (dto.ImageType == typeid)
                return dto;
        }
        return null;
    }

    public IList<MTopImageDto> GetDtoList()
    {
        return mDtoList;
    }
}
