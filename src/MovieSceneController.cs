/*
 * Plays a movie full screen, then moves to a scene. Awake registers the scene and sends a
 * screen-view log. Start reads the movie URL (empty if unset) and the return scene (HomeScene if
 * unset) from session data, plays the movie, then loads that scene.
 */
using UnityEngine;

/// <summary>
/// 動画シーン
/// </summary>
public class MovieSceneController : MonoBehaviour
{
	//=========================================================================================
	
	private void Awake ()
	{
		CommonSceneManager.AwakeScene();
		
		// 画面ビュー用単独Log送信
		StartCoroutine(EventLogDao.DoEventLogAPI( EventLogDao.ScreenView, "MovieScene",string.Empty,string.Empty,string.Empty ));
	}
	
	private void Start ()
	{
		SetResolution.SettingFirstLeftOrientation();
		string movieUrl = SessionData.Get<string>(SessionDataKey.MOVIE_URL, string.Empty);
		SceneName returnScene = SessionData.Get<SceneName>(SessionDataKey.MOVIE_RETURN_SCENE, SceneName.HomeScene);
		SetResolution.ResetFirstLeftOrientation();

		// CancelOnInput lets a tap end playback early; the scene load is queued only after this
		// call returns.
		Handheld.PlayFullScreenMovie(movieUrl, Color.black, FullScreenMovieControlMode.CancelOnInput);
		StartCoroutine(CommonSceneManager.LoadScene(returnScene));
	}
}
