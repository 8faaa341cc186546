/*
 * Drives scene changes around a static ScreenPanel cover and session data. The leaving scene runs
 * LoadScene, which records the next scene, fades the cover out and loads. The arriving scene calls
 * AwakeScene from Awake, which creates the resident object once and finds or creates the cover.
 * For scenes with a header name, it also records the return scene and sets the header and footer.
 * StartScene then fades the cover in. GetScreenPanel caches the cover and looks it up by name
 * again once the cached one is destroyed.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// シーン遷移の共通処理。
/// 遷移元でLoadScene（白いScreenPanelでフェードアウトしてから読み込み）、
/// 遷移先のAwakeでAwakeScene（ScreenPanelで画面を隠し、ヘッダー・フッターを設定）、
/// 準備ができたらStartScene（フェードイン）を呼ぶ。
/// SessionDataKey.SCENE_NAMEには、ヘッダー・フッターを持つ最後のシーン（戻り先）を保持する
/// </summary>
public class CommonSceneManager
{
	/// <summary>
	/// 常駐オブジェクトの名前（ResidentController、ExceptionCatchController、FirebaseAnalyticsManagerを持つ）
	/// </summary>
	private const string RESIDENT_OBJECT_NAME = "ResidentController";

	private static ScreenPanel mScreenPanel = null;

	/// <summary>
	/// シーン開始時の共通処理（各シーンのAwakeから呼ぶ）。
	/// sceneNameを渡すシーンはヘッダー・フッターを持ち、戻り先シーンとして記録される
	/// </summary>
	/// <param name="sceneName">ヘッダーに表示するシーン名。nullならヘッダー・フッターを扱わない</param>
	/// <param name="footerButtonType">選択中にするフッターボタン</param>
	/// <param name="useCloseMovieButton">動画を閉じるボタンを使うシーンか</param>
	public static void AwakeScene(string sceneName = null, SelectedFooterButtonType footerButtonType = SelectedFooterButtonType.NONE, bool useCloseMovieButton = false)
	{
		// This is checked by object name, so a later scene's Awake does not add a second set of
		// resident components.
		CreateResidentObject();

		// 遷移直後は白い画面で隠し、StartSceneでフェードインする
		GetScreenPanel(true);

		if (sceneName == null) {
			return;
		}

		// 戻り先シーンとして記録
		SceneName current;
		// Only active scene names that are members of SceneName are stored; for any other name the
		// previous return scene stays.
		if (Enum.TryParse<SceneName>(SceneManager.GetActiveScene().name, out current)) {
			SessionData.Set<SceneName>(SessionDataKey.SCENE_NAME, current);
		}

		// ヘッダー・フッター
		GameObject headerFooter = GameObject.Find("UIRoot/MainCamera/HeaderFooterPanel");
		if (headerFooter != null) {
			HeaderFooterPanel panel = headerFooter.GetComponent<HeaderFooterPanel>();
			if (panel != null) {
				panel.SetSceneName(sceneName);
				panel.SetSelectedFooterButton(footerButtonType);
			}
		}
	}

	/// <summary>
	/// シーンの準備ができた時の処理（フェードイン）
	/// </summary>
	public static IEnumerator StartScene()
	{
		ScreenPanel screenPanel = GetScreenPanel(false);
		// Passing false creates no cover, so with none in the scene the coroutine ends without
		// fading.
		if (screenPanel == null) {
			yield break;
		}
		IEnumerator process = screenPanel.FadeIn();
		// Stepping the fade by hand forwards each of its yields, so the caller resumes only after
		// the fade ends.
		while (process.MoveNext()) {
			yield return process.Current;
		}
	}

	/// <summary>
	/// フェードアウトしてからシーンを読み込む。呼び出し元のオブジェクトは読み込みで破棄される
	/// </summary>
	public static IEnumerator LoadScene(SceneName sceneName)
	{
		SessionData.Set<SceneName>(SessionDataKey.NEXT_SCENE_NAME, sceneName);

		ScreenPanel screenPanel = GetScreenPanel(true);
		IEnumerator process = screenPanel.FadeOut();
		while (process.MoveNext()) {
			yield return process.Current;
		}

		SceneManager.LoadScene(sceneName.ToString());
	}

	/// <summary>
	/// 演出なしですぐにシーンを読み込む
	/// </summary>
	public static void LoadSceneSync(SceneName sceneName)
	{
		SessionData.Set<SceneName>(SessionDataKey.NEXT_SCENE_NAME, sceneName);
		SceneManager.LoadScene(sceneName.ToString());
	}

	/// <summary>
	/// データ取得エラー：メッセージを出し、閉じられたらトップへ戻る
	/// </summary>
	public static IEnumerator ErrorScene()
	{
		bool isDone = false;
		CommonPopupManager.ShowSmallPopupMessage(Message.DataFileError, delegate() {
			isDone = true;
		});
		// Polls once per frame until the popup's close callback sets the flag.
		while (isDone == false) {
			yield return null;
		}

		IEnumerator process = LoadScene(SceneName.TopScene);
		while (process.MoveNext()) {
			yield return process.Current;
		}
	}

	/// <summary>
	/// ストーリーの種類（SessionData）に合わせた再生シーンへ遷移する
	/// </summary>
	public static void GotoPlayScene(MonoBehaviour owner)
	{
		// Flags are checked in order, so a story with both comic and chat flags goes to the comic
		// scene. Novel mode counts only when neither flag is set, and a missing play mode reads as
		// normal.
		SceneName playScene = SceneName.PlayScene;
		if (SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG)) {
			playScene = SceneName.PlaySceneComicMode;
		} else if (SessionData.Get<bool>(SessionDataKey.CHAT_STORY_FLAG)) {
			playScene = SceneName.PlaySceneChatMode;
		} else if (SessionData.Get<ScriptEngine.PlaySetting.E_PlayMode>(SessionDataKey.PLAY_MODE, ScriptEngine.PlaySetting.E_PlayMode.normal) == ScriptEngine.PlaySetting.E_PlayMode.novel) {
			playScene = SceneName.PlaySceneNovelMode;
		}
		owner.StartCoroutine(LoadScene(playScene));
	}

	/// <summary>
	/// 白い画面の取得。createがtrueなら無い時に作る
	/// </summary>
	private static ScreenPanel GetScreenPanel(bool create)
	{
		if (mScreenPanel == null) {
			GameObject screen = GameObject.Find("ScreenPanel");
			if (screen != null) {
				mScreenPanel = screen.GetComponent<ScreenPanel>();
			} else if (create) {
				mScreenPanel = new GameObject("ScreenPanel").AddComponent<ScreenPanel>();
			}
		}
		return mScreenPanel;
	}

	/// <summary>
	/// 全シーンで動く常駐オブジェクト（戻るキー・中断、例外の報告、シーンの解析送信）を一度だけ作る
	/// </summary>
	private static void CreateResidentObject()
	{
		if (GameObject.Find(RESIDENT_OBJECT_NAME) != null) {
			return;
		}
		GameObject resident = new GameObject(RESIDENT_OBJECT_NAME);
		resident.AddComponent<ResidentController>();
		resident.AddComponent<ExceptionCatchController>();
		resident.AddComponent<FirebaseAnalyticsManager>();
	}
}
