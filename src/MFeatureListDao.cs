/*
 * Groups MFeatureListDto rows by group id, read from a dictionary whose string keys are group ids
 * and whose values are lists of row dictionaries. Lookups by group return an empty list when the
 * id is absent. SetDtoDic adds groups that are not yet present.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class MFeatureListDao{
	private IDictionary<int, IList<MFeatureListDto>> featureDic;
	public MFeatureListDao(Dictionary<string, object> dataList){
		featureDic = new Dictionary<int, IList<MFeatureListDto>> ();
		IDictionary<string, object> groupData = dataList;
		if (dataList == null || dataList.Count == 0) {
            return;
        }
        foreach (KeyValuePair<string,object> pair in groupData) {
			// A value that is not an IList becomes null, and groupList.Count then throws
			// NullReferenceException.
			IList groupList = pair.Value as IList;
			var dtoList = new List<MFeatureListDto>( groupList.Count );
			foreach (IDictionary<string, object> data in groupList) {
				dtoList.Add(new MFeatureListDto(data));
			}
			// Keys such as "7" and "007" both parse to 7, so the second Add throws
			// ArgumentException. A non-numeric key throws FormatException.
			featureDic.Add (Int32.Parse(pair.Key), dtoList);
		}
	}
	
	public IDictionary<int, IList<MFeatureListDto>> GetDtoList(){
		return featureDic;
	}

	public IList<MFeatureListDto> GetGroupIdDtoList(int groupId){
		// A fresh empty list is returned for unknown ids, so callers need no null check.
		IList<MFeatureListDto> group = new List<MFeatureListDto>();
		if (featureDic.ContainsKey(groupId)) {
			group = featureDic[groupId];
		}
		return group;
	}

	/// <summary>
	/// Keys already present are kept. Incoming lists are stored by reference.
	/// </summary>
	public void SetDtoDic(IDictionary<int, IList<MFeatureListDto>> setDtoDic)
    {
        if(setDtoDic != null)
        {
            foreach (var setDto in setDtoDic)
            {
                if (!featureDic.ContainsKey(setDto.Key))
                {
                    featureDic.Add(setDto.Key, setDtoDic[setDto.Key]);
                }
            }
        }
    }
}
