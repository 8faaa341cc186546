/*
 * Fetches a challenge list from the server and caches it in static fields, split by the request's
 * challenge_type: 1 fills the limited list and 0 fills the normal list. Callers must run Using as
 * a coroutine to the end before reading the properties. Using steps through CommonWebRequest.Api,
 * parses the JSON reply with MiniJson, and sets isDone only once parsing finishes. The list
 * getters go through init, which logs an error if no fetch has finished and replaces a null list
 * with an empty one, so they never return null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SolteDor;

public class ChallengeListDao
{
    /// <summary>
    /// False until a Using call has finished parsing a reply. It stays false after an empty
    /// response, so later reads keep logging the error.
    /// </summary>
    private static bool isDone = false;
   
    private static IList<ChallengeListDto> limitedChallengeList;
    public static IList<ChallengeListDto> LimitedChallengeList {
        get {
            init();
            return limitedChallengeList;
        }
    }

    private static IList<ChallengeListDto> normalChallengeList;
    public static IList<ChallengeListDto> NormalChallengeList {
        get {
            init();
            return normalChallengeList;
        }
    }
    
    private static string nowTime;
    public static string NowTime {
        get { return nowTime; }
    }
    
    private static int clearChallengeCount;
    public static int ClearChallengeCount {
        get { return clearChallengeCount; }
    }
    
    private static int newClearChallengeCount;
    public static int NewClearChallengeCount {
        get { return newClearChallengeCount; }
    }
    
    private static void init ()
    {
        if(!isDone){
            Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }
        if(limitedChallengeList == null)
        {
            limitedChallengeList = new List<ChallengeListDto>();
        }
        
        if(normalChallengeList == null)
        {
            normalChallengeList = new List<ChallengeListDto>();
        }
    }
    
    /// <summary>
    /// sendDic is sent unchanged and must contain challenge_type. Equals compares the boxed value,
    /// so only an int 1 or 0 selects a list; a long or string value leaves both lists and the
    /// new-clear count untouched.
    /// </summary>
    public static System.Collections.IEnumerator Using(Dictionary<string, object> sendDic)
    {
        isDone = false;
        
        if (isDone)  yield break;
        
        // Only the list being fetched is emptied, so an empty reply leaves that list empty rather
        // than showing stale data. The other list keeps its data.
        if(sendDic["challenge_type"].Equals(1))
        {
            limitedChallengeList = new List<ChallengeListDto>();
        } else if(sendDic["challenge_type"].Equals(0))
        {
            normalChallengeList = new List<ChallengeListDto>();
        }
        
        string responseData = string.Empty;
        var process = CommonWebRequest.Api("/api/get_challenge_list_api.php", sendDic, (response) =>
        {
            responseData = response;
        }, true, null);
        // Drives the request enumerator by hand, yielding one frame per step. responseData stays
        // empty if the callback never stored a response.
        while (process.MoveNext()) {
            yield return null;
        }
        if(string.IsNullOrEmpty(responseData))
        {
            yield break;
        }
        
        IDictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        if(responseDataDic != null)
        {
            if(responseDataDic.ContainsKey("challenge_list") && responseDataDic["challenge_list"] != null)
            {
                var challengeList = responseDataDic["challenge_list"] as System.Collections.IList;
                if(sendDic["challenge_type"].Equals(1))
                {
                    limitedChallengeList = new List<ChallengeListDto>(challengeList.Count);
                    foreach(IDictionary<string, object> listData in challengeList)
                    {
                        limitedChallengeList.Add(new ChallengeListDto(listData));
                    }
                } else if(sendDic["challenge_type"].Equals(0))
                {
                    normalChallengeList = new List<ChallengeListDto>(challengeList.Count);
                    foreach(IDictionary<string, object> listData in challengeList)
                    {
                        normalChallengeList.Add(new ChallengeListDto(listData));
                    }
                }
            }
            
            // now_time and both counts keep their previous values when a key is missing or null.
            if(responseDataDic.ContainsKey("now_time") && responseDataDic["now_time"] != null)
            {
                nowTime = (string)responseDataDic["now_time"];
            }
            
            if(responseDataDic.ContainsKey("clear_challenge_count") && responseDataDic["clear_challenge_count"] != null)
            {
                clearChallengeCount = Convert.ToInt32(responseDataDic["clear_challenge_count"]);
            }
            
            // The new-clear count is taken only from normal-list (type 0) requests.
            if(responseDataDic.ContainsKey("new_clear_challenge_count") && responseDataDic["new_clear_challenge_count"] != null && sendDic["challenge_type"].Equals(0))
            {
                newClearChallengeCount = Convert.ToInt32(responseDataDic["new_clear_challenge_count"]);
            }
        }
        
        isDone = true;
    }
}
