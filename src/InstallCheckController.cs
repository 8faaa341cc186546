/*
 * On Start, serializes SendTitleList to JSON and passes it, with the current Android activity, to
 * the installAppInfo plugin's static checkOwn method. The plugin's string reply is parsed and
 * handed to Callback. Any exception during the native call is logged and reported as a null result
 * through Finish.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class InstallCheckController : MonoBehaviour {

	private const string UnityPlayerClassName = "com.unity3d.player.UnityPlayer";
    private const string InstallAppInfoClassName = "com.voltage.installAppInfo.InstallAppInfoPlugin";
	private const string CurrentActivityName = "currentActivity";
    private const string CheckOwnMethodName = "checkOwn";

	public IDictionary<int,string> SendTitleList {get;set;}
	public Action<Dictionary<string, object>> Callback {get;set;}

    private void Start() {
        try {
            CheckOwn();
        } catch (Exception ex) {
            Debug.LogException(ex);
            Finish(null);
        }
    }

    private void Check() {
        Finish(null);
    }

    private void Finish(Dictionary<string, object> jsonData) {
        if (Callback != null) {
            Callback(jsonData);
        }
    }

    public void CheckOwn() {

	    // Unityプレイヤーのプログラムを呼び出す
		AndroidJavaClass classPlayer = new AndroidJavaClass(UnityPlayerClassName);
		AndroidJavaObject objectActivity = classPlayer.GetStatic<AndroidJavaObject>(CurrentActivityName);

		AndroidJavaClass classPushPlugin = new AndroidJavaClass(InstallAppInfoClassName);
		// The JNI handles are disposed right after the call because the reply is already a plain
		// string.
		string rt = classPushPlugin.CallStatic<string> (CheckOwnMethodName,objectActivity,MiniJSON.Json.Serialize (SendTitleList));

		//解放
        classPlayer.Dispose();
        objectActivity.Dispose();
		classPushPlugin.Dispose();

		// A null reply, or one that is not a JSON object, gives a null dictionary.
		Dictionary<string, object> jsonData = rt != null ? (MiniJSON.Json.Deserialize(rt) as Dictionary<string, object>) : null;

		Callback(jsonData);
    }
}
