/*
 * Parses a JSON string into a dictionary, reads an optional reserve id and open pattern id, and
 * starts a PushLogDao coroutine that posts them when the reserve id is non-empty; any exception is
 * logged against this component.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class PushNotificationAchievementController : MonoBehaviour {

	private const string KEY_RESERVE_ID =  "reserve_id";
	private const string KEY_NOTIFICATION = "notification";
	private const string KEY_OPEN_PATTERN_ID = "open_pattern_id";
	
	public void SendAchievementLog(string json) {
		try {
			string reserveID = string.Empty;
			bool shot = false;
			string patternID = string.Empty;
			// If the text is not a JSON object, the cast yields null and the ContainsKey call
			// throws, which the catch logs.
			Dictionary<string,object> achievementLogData = Json.Deserialize(json) as Dictionary<string, object>;
			if (achievementLogData.ContainsKey(KEY_RESERVE_ID)) {
				reserveID = System.Convert.ToString(achievementLogData[KEY_RESERVE_ID]);
			}
			if (achievementLogData.ContainsKey(KEY_NOTIFICATION)) {
				shot = System.Convert.ToBoolean(achievementLogData[KEY_NOTIFICATION]);
			}
			if(achievementLogData.ContainsKey(KEY_OPEN_PATTERN_ID)) {
				patternID = System.Convert.ToString(achievementLogData[KEY_OPEN_PATTERN_ID]);
			}
			// The pattern id may still be empty here; only the reserve id decides whether the post
			// starts.
			if(!string.IsNullOrEmpty(reserveID)) {
				StartCoroutine(PushLogDao.DoPushLogCallPostAPI(reserveID, patternID));
			}
		} catch(System.Exception exp) {
			Debug.LogException(exp, this);
		}
	}
	
	public void SendAchievementIOS(string json) {
		
	}
}
