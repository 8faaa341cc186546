/*
 * Turns raw master rows, each a dictionary of field names to values, into MBundleGetItemDto
 * objects held in one list, then answers lookups by scanning that list in order. The constructor
 * fills the list, and every getter reads that same list afterwards. GetStoryItemDto returns only
 * the first entry with a matching GstoryId. GetDtoList(int) and GetDtoBundleList each build a new
 * list of every entry whose BundleId or GstoryId matches.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// MBundleGetItemDTODa`Eu[XǗ
/// </summary>
public class MBundleGetItemDao
{
    private IList<MBundleGetItemDto> mDtoList = new List<MBundleGetItemDto>();
    //--------------------------------------
    // RXgN^
    //--------------------------------------
    /// <summary>
    /// Rτ
    /// </summary>
    /// <param name="dataList">MSTf[^(IList<IDictionary<string, object>,)^</param>
    public MBundleGetItemDao(IList dataList)
    {
        mDtoList = new List<MBundleGetItemDto>(dataList.Count);

        // The foreach casts each element to IDictionary<string, object>, so an element of another
        // type throws InvalidCastException.
        foreach (IDictionary<string, object> dataMap in dataList)
        {
            mDtoList.Add(new MBundleGetItemDto(dataMap));
        }
    }
    /// <summary>
    /// MStory_Item.csւ̃Θꗦݒ
    /// </summary>
    ///<param name="gstoryId"> МStoryItem.csvungstory_id</param>
	/// <returns>Rv</returns>
    public MBundleGetItemDto GetStoryItemDto(int gstoryId)
    {
        foreach (MBundleGetItemDto dto in mDtoList)
        {
            // The first match in list order wins; later entries with the same GstoryId are never
            // returned here, and null comes back when none match.
            if (dto.GstoryId == gstoryId)
            {
                return dto;
            }
        }
        return null;
    }

    //--------------------------------------
    // ֐
    //--------------------------------------
    /// <summary>
    /// e[uf[^XgԂ
    /// </summary>
    /// <returns>e[uf[^XgԂ|</returns>
    public IList<MBundleGetItemDto> GetDtoList()
    {
        // Returns the held list itself, so a caller that adds or removes items changes what every
        // later lookup sees.
        return mDtoList;
    }
    /// <summary>
    /// w BundleId Mf[^XgԂ
    /// </summary>
    /// <returns>w BundleId Mf[^XgԂ|</returns>
    public IList<MBundleGetItemDto> GetDtoList(int bundleId)
    {
        // A new list is built on each call, and it is empty rather than null when nothing matches.
        IList<MBundleGetItemDto> dtoList = new List<MBundleGetItemDto>();

        foreach (MBundleGetItemDto dto in mDtoList)
        {
            if (dto.BundleId == bundleId)
            {
                dtoList.Add(dto);
            }
        }
        return dtoList;
    }
    /// <summary>
    /// wStoryIŉ悤GStoryId̃Xg
    /// </summary>
    public IList<MBundleGetItemDto> GetDtoBundleList(int gstoryId)
    {
        IList<MBundleGetItemDto> dtoList = new List<MBundleGetItemDto>();

        foreach (MBundleGetItemDto dto in mDtoList)
        {
            if (dto.GstoryId == gstoryId)
            {
                dtoList.Add(dto);
            }
        }
        return dtoList;
    }
}
