/*
 * Loads a point-history list from a web API inside a coroutine and keeps it in static state for
 * PointHistoryList to read. Using must run to completion first; until then the getter logs an
 * error but still returns the list, creating an empty one if none exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class PointHistoryDao
{
	private static IList<PointHistoryDto> pointHistoryList;
	public PointHistoryDao() {}

	public static IList<PointHistoryDto> PointHistoryList
	{ 
		get{ init(); return pointHistoryList; }
	}

  private static bool isDone = false;
	private static void init() 
  {
		if(!isDone)
			Debug.LogError("MasterDaoへのアクセスはUsing後!!");
		if(pointHistoryList == null)
			pointHistoryList = new List<PointHistoryDto>();
	}
		
	public static System.Collections.IEnumerator Using(Dictionary<string, object> sendDic)
	{   
    isDone = false;
    if(isDone) 
    	yield break;

    pointHistoryList = new List<PointHistoryDto>();
    string responseData = string.Empty;
    IEnumerator Process = CommonWebRequest.Api ("/api/get_point_history_api.php", sendDic, response => 
      {
        responseData = response;
      }, true, null);

    // Steps the request one frame at a time, and responseData is set only when the callback runs.
    while (Process.MoveNext()) {
      yield return null;
    }

    // On an empty response the coroutine stops here, leaving the list empty and isDone false.
    if(string.IsNullOrEmpty(responseData)) 
      yield break;

    IDictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
    if (responseDataDic != null)
    {
      if (responseDataDic.ContainsKey("u_point_history") && responseDataDic["u_point_history"] != null)
      {
      	IList pointHistoryDic = responseDataDic["u_point_history"] as IList;
      	pointHistoryList = new List<PointHistoryDto>(pointHistoryDic.Count);
      	foreach (IDictionary<string, object> item in pointHistoryDic) 
      		pointHistoryList.Add(new PointHistoryDto(item));
      }
    }
    isDone = true;
	}
}
