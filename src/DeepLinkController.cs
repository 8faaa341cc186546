/*
 * Records an incoming deep link in session data and, unless the top scene is active, routes it at
 * once. Routing waits in turn for the first-launch tutorial check, the update check and a tutorial
 * item request. It then tests the link against four URI patterns, pulls numeric ids out of it,
 * writes them to session data and loads the target scene. A link matching no pattern only
 * refreshes the top image when the top scene is showing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SolteDor;

public class DeepLinkController : MonoBehaviour {

	private const string URI_PATTERN_STORY_DETAIL_POPUP = "://title/[0-9]+/gstory/[0-9]+";
	private const string URI_PATTERN_TITLE_TOP = "://title/[0-9]+";
	private const string URI_PATTERN_HOME_SEEMORE = "://home/[0-9]+/layout/[0-9]+";
	private const string URI_PATTERN_HOME = "://home/[0-9]+";

	private const string PATTERN_GSTORY = "gstory";
	private const string PATTERN_TITLE = "title";
	private const string PATTERN_HOME = "home";
	private const string PATTERN_LAYOUT = "layout";

	/// <summary>
	/// In the top scene the call stops after storing, so the link and the start flag stay set in
	/// session data.
	/// </summary>
	public void Receive(string link) {
		// セッションベースメモリへ保存
		SessionData.Set(SessionDataKey.DEEP_LINK_URI, link);
		SessionData.Set(SessionDataKey.DEEP_LINK_START_FLAG, true);

		// シーンを遷移する場合
		if (SceneManager.GetActiveScene().name != SceneName.TopScene.ToString()) {
			MoveScene(link);
		}
	}

	/// <summary>
	/// Both stored values are cleared before routing starts, so the session shows no pending link
	/// while StartTask runs.
	/// </summary>
	public void MoveScene (string link) {
		// セッションベースメモリへ保存
		SessionData.Set(SessionDataKey.DEEP_LINK_URI, string.Empty);
		SessionData.Set(SessionDataKey.DEEP_LINK_START_FLAG, false);
		StartCoroutine(StartTask(link));
	}

	/// <summary>
	/// Each setup step is awaited through a nested StartCoroutine, so all three finish before any
	/// scene load is started.
	/// </summary>
	IEnumerator StartTask(string link) {

		// アプリ起動時チュートリアルの存在をチェックする
		yield return StartCoroutine(TutorialUpdateDao.Using(TutorialType.FirstLaunchApp, true));

		// アップデートチェック
		yield return StartCoroutine(SolteDor.VCDeviceCheck.StartUpdate(null));

		// 遷移先ページに対しての制限アイテム情報取得
		yield return StartCoroutine(TutorialLimitItem());


		//-------------------------------------------------------------------------
		// ディープリンク処理
		//-------------------------------------------------------------------------

		if (System.Text.RegularExpressions.Regex.IsMatch (link, URI_PATTERN_STORY_DETAIL_POPUP)) { // ストーリー一覧を表示中にストーリーの詳細へ遷移さえる処理を追加
			int titleId = patternToInt(link, PATTERN_TITLE);
			int gstoryId = patternToInt(link, PATTERN_GSTORY);
			if (titleId > 0 && gstoryId > 0) {
				SessionData.Set(SessionDataKey.TITLE_ID, titleId);
				SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);
				SessionData.Set<int>(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 1);
				SessionData.Set(SessionDataKey.GSTORY_ID, gstoryId);
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
			}
		} else if (System.Text.RegularExpressions.Regex.IsMatch (link, URI_PATTERN_TITLE_TOP)) { // 作品 一覧表示処理を追加
			int titleId = patternToInt(link, PATTERN_TITLE);
			if (titleId > 0) {
				SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
			}
		} else if (System.Text.RegularExpressions.Regex.IsMatch (link, URI_PATTERN_HOME_SEEMORE)) { // ホーム-セクション-セクション管理画面
			int homeId = patternToInt(link, PATTERN_HOME);
			int layoutId = patternToInt(link, PATTERN_LAYOUT);
			if (homeId > 0 && layoutId > 0) {
				SessionData.Set(SessionDataKey.HOME_SEEMORE_LAYOUT_ID, layoutId);
				moveHomeTab(homeId);
			}
		} else if (System.Text.RegularExpressions.Regex.IsMatch (link, URI_PATTERN_HOME)) { // ホーム-タブ
			int homeId = patternToInt(link, PATTERN_HOME);
			if (homeId > 0) {
				moveHomeTab(homeId);
			}
		} else {
			// TOPの場合最新に更新(タイムアウトもリトライがかかる)
			if (SceneManager.GetActiveScene ().name == SceneName.TopScene.ToString()) {
				// The top scene's controller is found by object name; without an object named
				// Controller the refresh is skipped.
				var objController = GameObject.Find ("Controller");
				if (objController != null) {
					objController.GetComponent<TopSceneController> ().SetTopImage ();
				}
			}
		}
	}



	int patternToInt(string target, string pattern) {
		Match match = Regex.Match (target, pattern + "/[0-9]+");
		string tmpWord = match.Value.Replace(pattern + "/", string.Empty);
		return System.Convert.ToInt32(tmpWord);
	}



	/// <summary>
	/// Tabs 1 to 5 store the same number as the selected home tab; any other id, such as 9, falls
	/// back to tab 2, and every case loads the home scene.
	/// </summary>
	void moveHomeTab(int tabId) {
		switch (tabId) {
		case 1: // おすすめ
			SessionData.Set<int>(SessionDataKey.HOME_SELECT_TAB, 1);
			StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
			break;
		case 2: // 本棚
			SessionData.Set<int>(SessionDataKey.HOME_SELECT_TAB, 2);
			StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
			break;
		case 3: // 無料
			SessionData.Set<int>(SessionDataKey.HOME_SELECT_TAB, 3);
			StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
			break;
		case 4: // ストア
			SessionData.Set<int>(SessionDataKey.HOME_SELECT_TAB, 4);
			StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
			break;
		case 5: // マイページ
			SessionData.Set<int>(SessionDataKey.HOME_SELECT_TAB, 5);
			StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
			break;
		default:
			SessionData.Set<int>(SessionDataKey.HOME_SELECT_TAB, 2);
			StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
			break;
		}
	}



	/// <summary>
	/// Requests the tutorial title list with an empty body, then from the JSON reply schedules at
	/// most one beginner local push and stores the beginner limit id.
	/// </summary>
	IEnumerator TutorialLimitItem() {

		string responseData = string.Empty;
		IDictionary<string, object> post = new Dictionary<string, object>();
		IEnumerator process = CommonWebRequest.Api ("/api/get_tutorial_title_list_api.php", post, (string response) => {
			responseData = response;
		});
		// The request enumerator is stepped by hand; values it yields are not passed to Unity, so
		// the loop waits one frame per step.
		while (process.MoveNext()) {
			yield return null;
		}

		// Once a push is reserved the other push key is skipped, so which one wins depends on
		// dictionary enumeration order.
		bool pushNoticeBeginnerSetFlag = false;
		IDictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		if (responseDataDic == null) {
			yield break;
		}
		foreach (var kvp in responseDataDic) {

			// ローカルプッシュ通知登録
			if (kvp.Key == "local_push" && kvp.Value != null && !pushNoticeBeginnerSetFlag) {
				IDictionary<string, object> localPush = kvp.Value as IDictionary<string, object>;
				if (localPush != null) {
					// Item ids are offset by 80, so limited_item_id 3 gives push id 83.
					int pushId = 80 + System.Convert.ToInt32(localPush["limited_item_id"]);
					if (UserDao.pushFlag(0)) { // ローカルプッシュの通知ONの場合通知する
						LocalPushHelper.ReserveLocalPush(Message.LocalPushBeginnerItem, System.Convert.ToInt32(localPush["push_time"]), pushId);
						pushNoticeBeginnerSetFlag = true;
					}
				}
			} 

			// アプリ開始制限時間
			else if (kvp.Key == "beginner_flag" && kvp.Value != null) {
				int limitId = System.Convert.ToInt32(kvp.Value);
				SolteDor.VCPermanentData.SetData("LIMITED_ITEM_BEGINNER", limitId.ToString());
			}

			// ローカルプッシュ通知登録
			else if (kvp.Key == "local_push_heart" && kvp.Value != null && !pushNoticeBeginnerSetFlag) {
				IDictionary<string, object> localPush = kvp.Value as IDictionary<string, object>;
				if (localPush != null) {
					int pushId = 81; // ハートの場合は間受信箱のコレクションIDにしたいので固定
					if (UserDao.pushFlag(0)) { // ローカルプッシュの通知ONの場合通知する
						LocalPushHelper.ReserveLocalPush(Message.LocalPushBeginnerItem, System.Convert.ToInt32(localPush["push_time"]), pushId);
						pushNoticeBeginnerSetFlag = true;
					}
				}
			}
		}
	}
}
