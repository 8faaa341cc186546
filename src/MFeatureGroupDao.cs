/*
 * Builds a two-level index of MFeatureGroupDto objects from nested dictionaries. The outer string
 * key is parsed as a home layout id. Each inner string key is converted to a line number whose
 * value is a list of row dictionaries. Lookups by layout return an empty dictionary instead of
 * null, and SetDtoDic merges further layouts in without replacing any already present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class MFeatureGroupDao{
	private IDictionary<int, IDictionary<int, IList<MFeatureGroupDto>>> featureDic;
	public MFeatureGroupDao(Dictionary<string, object> dataList){
		featureDic = new Dictionary<int, IDictionary<int, IList<MFeatureGroupDto>>> ();
		// A null or empty input leaves featureDic empty rather than throwing.
		if (dataList != null && dataList.Count > 0) {
			IDictionary<string, object> layoutData = dataList;
			foreach (KeyValuePair<string,object> pair in layoutData) {
				// An outer value that is not a Dictionary becomes null through the as cast, and
				// the inner foreach then throws NullReferenceException.
				IDictionary<string,object> lineData = pair.Value as Dictionary<string,object>;
				var groupLineObj = new Dictionary<int, IList<MFeatureGroupDto>> ();
				foreach( KeyValuePair<string,object> lineDataPair in lineData) {
					IList lineList = lineDataPair.Value as IList;
					IList<MFeatureGroupDto> groupList = new List<MFeatureGroupDto> ();
					foreach (IDictionary<string, object> data in lineList) {
						groupList.Add(new MFeatureGroupDto(data));
					}
					groupLineObj.Add(Convert.ToInt32(lineDataPair.Key),groupList);
				}
				// Int32.Parse throws FormatException on a non-numeric key. Keys "1" and "01" both
				// parse to 1, so the second Add throws ArgumentException.
				featureDic.Add (Int32.Parse(pair.Key), groupLineObj);
			}
		} 
	}
	
	public IDictionary<int, IDictionary<int, IList<MFeatureGroupDto>>> GetDtoList(){
		return featureDic;
	}

	public IDictionary<int, IList<MFeatureGroupDto>> GetHomeLayoutDtoList(int homeLayoutid){
		IDictionary<int, IList<MFeatureGroupDto>> group = new Dictionary<int, IList<MFeatureGroupDto>>();
        if(featureDic.ContainsKey(homeLayoutid)) {
			group = featureDic[homeLayoutid];
		}
		return group;
	}

    /// <summary>
    /// Existing layout ids always win. The incoming inner dictionaries are added by reference, not
    /// copied.
    /// </summary>
    public void SetDtoDic(IDictionary<int, IDictionary<int, IList<MFeatureGroupDto>>> setDtoDic)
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
