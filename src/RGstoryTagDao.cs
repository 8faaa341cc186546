/*
 * Holds gstory–tag links built from "r_gstory_tag" rows with "tag" and "gsid" keys. Both queries
 * filter against MasterDao.MGstoryDao, so that Dao must be loaded first.
 */
using System.Collections.Generic;
using SolteDor;

public class RGstoryTagDao
{
    private IList<RGstoryTagDto> mDtoList = new List<RGstoryTagDto>();

    public RGstoryTagDao( System.Collections.IList dataList )
    {
        mDtoList = new List<RGstoryTagDto>( dataList.Count );
        foreach ( IDictionary<string, object> d in dataList )
        {
            mDtoList.Add( new RGstoryTagDto( d ) );
        }
    }

	/// <summary>
	/// Returns a new list with only the links whose gstory exists in MGstoryDao.
	/// </summary>
	public IList<RGstoryTagDto> GetDtoList()
    {
        var items = new List<RGstoryTagDto>();
        foreach ( RGstoryTagDto dto in mDtoList )
        {
            if(MasterDao.MGstoryDao.GetDto(dto.GstoryId) != null)
            {
                items.Add( dto );
            }
        }
        return items;
    }

    /// <summary>
    /// Returns an empty list when the gstory is unknown; otherwise it returns every link for it, in
    /// stored order.
    /// </summary>
    public IList<RGstoryTagDto> GetDtoListGstory(int gstoryId)
    {
        var items = new List<RGstoryTagDto>();
        if(MasterDao.MGstoryDao.GetDto(gstoryId) == null)
        {
            return items;
        }
		foreach ( RGstoryTagDto dto in mDtoList )
		{
			if(dto.GstoryId == gstoryId)
			{
				items.Add( dto );
			}

		}
		return items;
	}
}

public class RGstoryTagDto
{
    private int tagId;
    private int gstoryId;

    public RGstoryTagDto( System.Collections.Generic.IDictionary<string, object> data )
	{   
		tagId = System.Convert.ToInt32(data["tag"]);
		gstoryId = System.Convert.ToInt32(data["gsid"]);
    }
	
    public int TagId         { get { return tagId;       } }
    public int GstoryId      { get { return gstoryId;    } }
}
