/*
 * Registers with the server whether a tutorial should be shown, and keeps the display flag the
 * server answers with. Using goes through CommonWebRequest.AsynchronousAPI and never sets isDone.
 * DisplayFlag can be read at any time without a check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class TutorialUpdateDao {
	/// <summary>
	/// 読み込み済みかどうか
	/// </summary>
	private static bool isDone = false;

	private static int displayFlag;
	public static int DisplayFlag {
		get {
			return displayFlag;
		}
	}

	public static IEnumerator Using(TutorialType tutorialId, bool isShow = true, int titleId = 0) {
		Dictionary<string,object> sendDic = new Dictionary<string, object>();
		// The flag goes out as 1 or 0, and the tutorial enum goes out as its int value.
		sendDic.Add("display_flag", isShow ? 1 : 0);
		sendDic.Add("title_id", titleId);
		sendDic.Add("tutorial_id", (int)tutorialId);

		string responseData = string.Empty;
        IEnumerator process = CommonWebRequest.AsynchronousAPI("/api/tutorial_regist_api.php", sendDic, null,
            delegate (string response) {
                responseData = response;
            }
        );
        while (process.MoveNext()) {
            yield return null;
        }

		// If the parsed reply is not a map or lacks display_flag, DisplayFlag keeps its earlier
		// value.
		IDictionary<string,object> responseDataDic = MiniJson.Deserialize (responseData) as IDictionary<string,object>;
		if (responseDataDic != null && responseDataDic.ContainsKey("display_flag")) {
			displayFlag = Convert.ToInt32(responseDataDic ["display_flag"]);
		}
	}
}
