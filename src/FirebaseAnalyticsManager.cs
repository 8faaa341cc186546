/*
 * Queues scene names in a static list, so calls made before Firebase is ready are kept; once the
 * dependency check reports Available, the next Update logs each name as a scene_ event and empties
 * the list.
 */
using System.Collections.Generic;
using Firebase;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.SceneManagement;


public class FirebaseAnalyticsManager : MonoBehaviour {

	private bool firebaseInitialized = false;
	private string sceneEventPrefix = "scene_";
	private static List<string> sendSceneEventQueueList = new List<string>();

	void Awake() {
		// インスタンスの取得はどこでも発火可能。取得する前に FirebaseAnalytics を使うと失敗する
		FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
			// If the status is not Available the flag stays false and queued names are never sent.
			var dependencyStatus = task.Result;
			if (dependencyStatus == DependencyStatus.Available) {
				firebaseInitialized = true;
			} else {
				Debug.LogError(
					string.Format("Could not resolve all Firebase dependencies: {0}", dependencyStatus));
			}
		});
	}

	void Update() {
		if (firebaseInitialized && sendSceneEventQueueList.Count > 0) {
			foreach (string sceneName in sendSceneEventQueueList) {
				FirebaseAnalytics.LogEvent(sceneEventPrefix + sceneName);
			}
			sendSceneEventQueueList.Clear();
		}
	}

	public static void AnalyticsLoadScene(string sceneName) {
		sendSceneEventQueueList.Add(sceneName);
	}
}
