/*
 * Holds title announce banner rows and filters them against the title master. Both getters build
 * new lists that keep only banners whose TitleId is found by MasterDao.MTitleDao, so banners for
 * unknown titles are hidden but stay stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
/// <summary>
/// Dao(マスターデータ)
/// </summary>
public class MTitleAnnounceBannerDao
{
    private IList<MTitleAnnounceBannerDto> mDtoList = new List<MTitleAnnounceBannerDto>();

    /// <summary>
    /// 全件取得.
    /// </summary>
    /// <returns></returns>
    public IList<MTitleAnnounceBannerDto> GetDtoList()
    {
        // A new list on each call; the stored rows keep their load order in it.
        IList<MTitleAnnounceBannerDto> returnList = new List<MTitleAnnounceBannerDto>();
        foreach (MTitleAnnounceBannerDto dto in mDtoList)
        {
            // The title master is checked on every call, so results follow its current contents.
            if (null != MasterDao.MTitleDao.GetDto(dto.TitleId))
            {
                returnList.Add(dto);
            }
        }
        return returnList;
    }

    /// <summary>
    /// 指定タイトルの表示データ一覧取得
    /// </summary>
    public IList<MTitleAnnounceBannerDto> GetDtoListTitle(int titleId)
    {
        IList<MTitleAnnounceBannerDto> returnList = new List<MTitleAnnounceBannerDto>();
        // タイトルIDがなければ何も返さない
        if (null == MasterDao.MTitleDao.GetDto(titleId))
        {
            return returnList;
        }

        // Runs only once the title exists; matching banners keep load order.
        foreach (MTitleAnnounceBannerDto dto in mDtoList)
        {
            if (dto.TitleId == titleId)
            {
                returnList.Add(dto);
            }
        }
        return returnList;
    }
    public MTitleAnnounceBannerDao(IList dataList)
    {
        // dataList must not be null, because Count is read before anything else.
        mDtoList = new List<MTitleAnnounceBannerDto>(dataList.Count);

        foreach (IDictionary<string, System.Object> data in dataList)
        {
            mDtoList.Add(new MTitleAnnounceBannerDto(data));
        }
    }
}
