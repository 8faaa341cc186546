/*
 * Sends a push log record, made of a reserve id and a wakeup type, through
 * CommonWebRequest.AsynchronousAPI. Calls that come within one second of the last sent one are
 * dropped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class PushLogDao {
	
	private const float PUSH_LOG_CALL_INTERVAL = 1.0f; // 1秒
	private static float lastPushLogCallTime = 0;
	
    static public IEnumerator DoPushLogCallPostAPI(string reserveId, string wakeupType) {
		float currentTime = Time.realtimeSinceStartup;
		// Time.realtimeSinceStartup ignores time scale. For example, a call 0.5s after the last
		// one is skipped, while a call 1.2s after it is sent.
		if (lastPushLogCallTime == 0 || currentTime - lastPushLogCallTime > PUSH_LOG_CALL_INTERVAL) {
			lastPushLogCallTime = currentTime;
			Dictionary<string,object> sendDic = new Dictionary<string,object>();
			sendDic.Add("reserve_id",     reserveId);
			sendDic.Add("wakeup_type",    wakeupType);
			
			// API経由でログ送信
			IEnumerator process = CommonWebRequest.AsynchronousAPI("/api/push_log_call_api.php", sendDic);
			while (process.MoveNext ())
				yield return null;
		}
    }
}
