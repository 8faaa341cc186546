/*
 * Holds announcement banner DTOs built from parsed JSON rows, and lets callers filter them by
 * layout ID or merge in more banners without repeats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 告知バナー初期表示DAO
/// </summary>
public class MAnnounceBannerDao
{
	private IList<MAnnounceBannerDto> mDtoList = new List<MAnnounceBannerDto>();

	/// <summary>
	/// A null or empty list leaves the initial empty list in place, so GetDtoList never returns
	/// null.
	/// </summary>
	public MAnnounceBannerDao(IList dataList)
	{
		if (dataList == null || dataList.Count == 0)
		{
			return;
		}

		this.mDtoList = new List<MAnnounceBannerDto>(dataList.Count);
		foreach (IDictionary<string, object> data in dataList)
		{
			this.mDtoList.Add(new MAnnounceBannerDto(data));
		}
	}

	/// <summary>
	/// Returns the held list itself, so changes made by the caller also affect this DAO.
	/// </summary>
	public IList<MAnnounceBannerDto> GetDtoList()
	{
		return this.mDtoList;
	}

	/// <summary>
	/// 指定したレイアウトIDのDto取得
	/// </summary>
	/// <param name="layoutId">レイアウトID</param>
	/// <returns>MAnnounceBannerDtoのリスト</returns>
	public IList<MAnnounceBannerDto> GetDtoListLayout(int layoutId)
	{
		IList<MAnnounceBannerDto> returnDtoList = new List<MAnnounceBannerDto>();
		foreach (MAnnounceBannerDto dto in this.mDtoList)
		{
			if (dto.HomeLayoutId == layoutId)
			{
				returnDtoList.Add(dto);
			}
		}
		return returnDtoList;
	}

	/// <summary>
	/// Each incoming banner is checked against the growing list, so repeats inside setDtoList are
	/// skipped as well. Two banners count as the same when layout ID, announce ID, action type and
	/// action data all match.
	/// </summary>
	public void SetDtoList(IList<MAnnounceBannerDto> setDtoList)
	{
		if (setDtoList != null)
		{
			foreach (MAnnounceBannerDto setDto in setDtoList)
			{
				if (!isSetDto(setDto))
				{
					this.mDtoList.Add(setDto);
				}
			}
		}
	}

	public bool isSetDto(MAnnounceBannerDto targetDto)
	{
		foreach (MAnnounceBannerDto dto in this.mDtoList)
		{
			if (dto.HomeLayoutId == targetDto.HomeLayoutId && dto.HomeAnounceId == targetDto.HomeAnounceId && dto.ActionType == targetDto.ActionType && dto.ActionData == targetDto.ActionData)
			{
				return true;
			}
		}
		return false;
	}
}
