/*
 * Fetches the cleared-challenge list from the server into static fields, using the same pattern as
 * ChallengeListDao. Callers must run Using as a coroutine to the end, then read the properties.
 * Using clears the list, steps through CommonWebRequest.Api one frame at a time, parses the JSON
 * reply with MiniJson and sets isDone to mark completion. Reading ClearChallengeList before that
 * logs an error, and a null list is replaced with an empty one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SolteDor;

public class ClearChallengeListDao
{
    private static bool isDone = false;
   
    private static IList<ClearChallengeListDto> clearChallengeList;
    public static IList<ClearChallengeListDto> ClearChallengeList {
        get {
            init();
            return clearChallengeList;
        }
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
        if(clearChallengeList == null)
        {
            clearChallengeList = new List<ClearChallengeListDto>();
        }
    }
    
    public static System.Collections.IEnumerator Using(Dictionary<string, object> sendDic)
    {
        isDone = false;
        
        if (isDone)  yield break;
        
        // Cleared first so that an empty reply leaves an empty list instead of stale entries.
        clearChallengeList = new List<ClearChallengeListDto>();
        
        string responseData = string.Empty;
        var process = CommonWebRequest.Api("/api/get_clear_challenge_list_api.php", sendDic, (response) =>
        {
            responseData = response;
        }, true, null);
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
            if(responseDataDic.ContainsKey("clear_challenge_list") && responseDataDic["clear_challenge_list"] != null)
            {
                // This local shadows the static field, which is why the next lines qualify the
                // field with the class name. Every element must be a string-keyed dictionary, or
                // the foreach cast throws.
                var clearChallengeList = responseDataDic["clear_challenge_list"] as System.Collections.IList;
                ClearChallengeListDao.clearChallengeList = new List<ClearChallengeListDto>(clearChallengeList.Count);
                foreach(IDictionary<string, object> listData in clearChallengeList)
                {
                    ClearChallengeListDao.clearChallengeList.Add(new ClearChallengeListDto(listData));
                }
            }
            
            // Keeps the previous count when the key is absent or null.
            if(responseDataDic.ContainsKey("new_clear_challenge_count") && responseDataDic["new_clear_challenge_count"] != null)
            {
                newClearChallengeCount = Convert.ToInt32(responseDataDic["new_clear_challenge_count"]);
            }
        }
        
        isDone = true;
    }
}
