/*
 * Sends the given parameters to the reward play API and waits for the request to finish, one frame
 * per step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RewardPlayDao {
	
    static public IEnumerator PlayReward(Dictionary<string,object> sendDic) {
		// サーバーから取得
		string responseData = string.Empty;
		IEnumerator process = CommonWebRequest.Api ("/api/reward_play_api.php",
			                                   sendDic,
			                                   delegate(string response) { responseData = response; });
		// The reply is captured but not parsed or stored. The coroutine ends once the request
		// does, whatever the reply.
		while (process.MoveNext ())
			yield return null;
		
		
		// responseがない場合、処理を戻す
		if (string.IsNullOrEmpty (responseData))
			yield break;
    }
}
