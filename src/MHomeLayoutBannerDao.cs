/*
 * Holds home layout banner DTOs built from master rows and filters them by HomeLayoutId. It can
 * also merge in extra DTOs, skipping any whose HomeLayoutId, TitleId, GstoryId and EndDate all
 * equal an entry already held. The constructor runs first, and SetDtoList may then append to the
 * same list that GetDtoList hands out.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// HomeLayoutBannerDto Access Manager
/// </summary>
public class MHomeLayoutBannerDao
{
    // HomeLayoutBanner Dto List
    private IList<MHomeLayoutBannerDto> mDtoList = new List<MHomeLayoutBannerDto>();

    //--------------------------------------
    // Constructor
    //--------------------------------------
    /// <summary>
    /// RXgN^
    /// </summary>
    /// <param name="dataList">}X^f[^XgiIList<IDictionary<string, object>>j</param>
    public MHomeLayoutBannerDao(IList dataList)
    {
        // Null or empty input returns early and keeps the field's initial empty list, so
        // SetDtoList can still append afterwards.
        if (dataList == null || dataList.Count == 0)
        {
            return;
        }

        mDtoList = new List<MHomeLayoutBannerDto>(dataList.Count);

        foreach (IDictionary<string, object> dataMap in dataList)
        {
            mDtoList.Add(new MHomeLayoutBannerDto(dataMap));
        }
    }
    //--------------------------------------
    // method
    //--------------------------------------
    /// <summary>
    /// [CAEgbLO^炤
    /// </summary>
    /// <returns>e[uf[^Xg|</returns>
    public IList<MHomeLayoutBannerDto> GetDtoList()
    {
        return mDtoList;
    }
    /// <summary>
    /// [CAEgp HomeLayoutIdGMasterdata擾
    /// </summary>
    /// <param name="layoutId">HomeLayoutId</param>
    /// <returns>e[uf[^XgԂ|</returns>
    public IList<MHomeLayoutBannerDto> GetDtoListLayout(int layoutId)
    {
        // A new list is built on each call, and it is empty rather than null when no banner has
        // this layout id.
        IList<MHomeLayoutBannerDto> dtoList = new List<MHomeLayoutBannerDto>();

        foreach (MHomeLayoutBannerDto dto in mDtoList)
        {
            //layoutId ŃtB^[
            if (dto.HomeLayoutId == layoutId)
            {
                dtoList.Add(dto);
            }
        }

        return dtoList;
    }
    /// <summary>
    /// [UdbfLoad\Ȃ}X^[f[^
    /// </summary>
    /// <param name="setDtoList">a[CAEgp}X^f[^Xg</param>
    public void SetDtoList(IList<MHomeLayoutBannerDto> setDtoList)
    {
        if (setDtoList != null)
        {
            foreach (MHomeLayoutBannerDto sdto in setDtoList)
            {
                //݂Ȃ
                if (!isSetDto(sdto))
                {
                    //fWXgɕێ
                    mDtoList.Add(sdto);
                }
            }
        }
    }
    /// <summary>
    /// \ȃ}X^[f[^[J
    /// </summary>
    /// <param name="targetDto">W̃}X^[f.</param>
    /// <returns>true : dFalse : O`</returns>
    public bool isSetDto(MHomeLayoutBannerDto targetDto)
    {
        foreach(MHomeLayoutBannerDto dto in mDtoList)
        {
            // HomeLayoutId, TitleId, GstoryId, EndDate ɏdȂ̃fw
            if (dto.HomeLayoutId == targetDto.HomeLayoutId
           && dto.TitleId == targetDto.TitleId
            && dto.GstoryId == targetDto.GstoryId
            && dto.EndDate == targetDto.EndDate
            )
            {
                return true;
            }
        }
        return false;
    }
}
