/*
 * Holds the title ID list in a static field shared by all instances, and each constructor call
 * with a non-null list replaces it.
 */
using SolteDor;
using System;
using System.Collections.Generic;

public class AlbumTitleDto
{
	private static List<int> titleIdList;
	public AlbumTitleDto(List<int> data)
	{
		if (data != null)
		{
			titleIdList = data;
		}
	}

	public static List<int> TitleIdList{
		get{
			return titleIdList;
		}
	}

	public static List<int> GetReverseTitleIdList(){
		var reverseList = new List<int> (titleIdList);
		reverseList.Reverse ();
		return reverseList;
	}
}
public class Reading
{
	public int ScenarioId{set;get;}
	public string uUpdateDate{ set; get; }
}
