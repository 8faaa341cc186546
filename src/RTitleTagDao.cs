/*
 * Holds title–tag links built from "r_title_tag" rows with "tag" and "tid" keys.
 */
using System.Collections.Generic;
using SolteDor;

public class RTitleTagDao 
{
	private IList<RTitleTagDto> mDtoList = new List<RTitleTagDto>();

	public RTitleTagDao(System.Collections.IList dataList)
	{
		mDtoList = new List<RTitleTagDto>(dataList.Count);
		foreach(IDictionary<string, object> d in dataList)
		{
			mDtoList.Add(new RTitleTagDto(d));
		}
	}

	/// <summary>
	/// Returns a copy of all links without checking titles, so callers can change the list without
	/// affecting the stored one.
	/// </summary>
	public IList<RTitleTagDto> GetDtoList()
	{
		var items = new List<RTitleTagDto>();
		foreach(RTitleTagDto dto in mDtoList)
		{
			items.Add( dto );
		}
		return items;
	}
	
	/// <summary>
	/// Returns an empty list when MasterDao.MTitleDao lacks the title; otherwise it returns the
	/// title's links in stored order.
	/// </summary>
	public IList<RTitleTagDto> GetDtoListTitle(int titleId)
	{
		var items = new List<RTitleTagDto>();
		if(MasterDao.MTitleDao.GetDto(titleId) == null)
		{
			return items;
		}
		foreach(RTitleTagDto dto in mDtoList)
		{
			if(dto.TitleId == titleId)
			{
				items.Add( dto );
			}
		}
		return items;
	}
}

public class RTitleTagDto 
{
	private int tagId;
	private int titleId;

	public RTitleTagDto( IDictionary<string, object> data )
	{
		tagId = System.Convert.ToInt32(data["tag"]);
		titleId = System.Convert.ToInt32(data["tid"]);
	}
	
	public int TagId			{ get { return tagId; }	}
	public int TitleId			{ get { return titleId; }	}
}
