/*
 * Sends the event ID and the tutorial type to the tutorial registration API, then stores the
 * update_result value it returns as a static status.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class VoteTutorialUpdateDao
{
    private static int updateStatus;

    public VoteTutorialUpdateDao()
    {
    }
    //アップデート状況のステータス
    public static int UpdateStatus
    {
        get { return updateStatus; }
    }

    public static IEnumerator Using(int voteId, VoteTutorialType votetutorialId)
    {

        // The flag is cleared before the request and set again only after a non-empty response has
        // been parsed, so an empty response leaves it false.
        isDone = false;
        var sendDic = new Dictionary<string, object>();
        sendDic.Add("vote_id", voteId);
        // The enum is sent as its integer value.
        sendDic.Add("tutorial_type", (int)votetutorialId);
        string responseData = string.Empty;
        IEnumerator process = CommonWebRequest.Api("/api/tutorial_vote_regist_api.php", sendDic, response => {responseData = response; }, true, null);
        while (process.MoveNext())
        {
            yield return null;
        }
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }
        IDictionary<string, object> responseDataDic =
            SolteDor.MiniJson.Deserialize(responseData) as IDictionary<string, object>;
        // update_result is required. A null value converts to 0, and the status keeps its earlier
        // value when the response is empty.
        updateStatus = Convert.ToInt32(responseDataDic["update_result"]);
        isDone = true;
    }

    private static bool isDone = false;
}
