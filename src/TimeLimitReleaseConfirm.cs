/*
 * Runs the flow for unlocking a time-limited chapter with points. A button wired through
 * SetCallTrigger calls ShowPopup, which requests release info for the chapter. Depending on the
 * server status, it then shows a message popup, a lack-of-points popup, or an exchange
 * confirmation. The confirmation's button calls RequestRelease, which sends the release request
 * and, on success, stores the scenario and loads StoryScene. isStoryListButtonFlag is set on each
 * ShowPopup call and decides whether closing a popup just ends the flow or reopens the story
 * detail popup. Each response is read from its DAO's static DTO after the request coroutine
 * finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 限定配信フロー管理
/// </summary>
public class TimeLimitReleaseConfirm : MonoBehaviour
{
	/// <summary>
	/// Shared by every popup callback of one flow; a new ShowPopup call overwrites it.
	/// </summary>
	private bool  isStoryListButtonFlag = false; // [true]:SceneStorylist [false]:SceneHome

	/////////////////////////////////////////////////////
	// シングルトン式
	private static TimeLimitReleaseConfirm _Instance;
	private static System.Action Debug_onClosed = null;
	private static Dictionary<string, int> Debug_Param = null;

	/// <summary>
	/// Returns the cached instance, else one found in the scene, else a new GameObject carrying
	/// this component, so callers always get a usable object.
	/// </summary>
	public  static TimeLimitReleaseConfirm Singleton(){
		if (_Instance == null){
			_Instance = FindObjectOfType<TimeLimitReleaseConfirm>();
		}
		if (_Instance == null){
			_Instance = Make();
		}
		return _Instance;
	}
	private static TimeLimitReleaseConfirm Make(){
		GameObject _go = new GameObject("TimeLimitReleaseConfirm");
		TimeLimitReleaseConfirm _target = _go.AddComponent<TimeLimitReleaseConfirm>();
		return _target;
	}
	/////////////////////////////////////////////////////


	/// <summary>
	/// [0]TimeLimitReleaseBtn/[1]NextStoryBtn/[2]LimitedStoryListItem
	/// </summary>
	public void SetCallTrigger(UIEventTrigger eTrigger, int nextChapterId = 0)
	{
		// The delegate calls ShowPopup by name. Its first parameter is bound only when
		// nextChapterId is nonzero, and ShowPopup treats 0 as "use the current story's next
		// chapter".
		EventDelegate funcOnClick = new EventDelegate(this, "ShowPopup");
		if(nextChapterId != 0)
		{
			funcOnClick.parameters[0].value = nextChapterId;
		}
		eTrigger.onClick.Add(funcOnClick);
	}

	public void ShowPopup(int nextChapterId = 0)
	{
		int chapterId = 0;
		// For example, ShowPopup(1205) uses chapter 1205 and marks a story-list flow, while
		// ShowPopup() takes StoryDetailDao.PlayLimitInfo.NextChapterId and marks a detail-popup
		// flow.
		if(nextChapterId != 0)
		{
			chapterId = nextChapterId;
			isStoryListButtonFlag = true;
		}
		else
		{
			chapterId = StoryDetailDao.PlayLimitInfo.NextChapterId;
			isStoryListButtonFlag = false;
		}
		CommonPopupManager.ClosePopup();
		StartCoroutine(RequestTimeReleaseInfo(chapterId));
	}

	/// <summary>
	/// ExchangePopupを表示して、開放or回避のターン開始（このフローの初回のみDBに保存されている各種情報取得と、見放しはPlayer保持する。）
	/// </summary>
	private IEnumerator RequestTimeReleaseInfo(int chapter_id)
	{
		int next_chapter_id = chapter_id;
		// Waits for the info request to finish; only then is the static response in _Dto current.
		yield return StartCoroutine( TimeReleaseStoryInfoDao.Using(next_chapter_id) );

		TimeReleaseStoryInfoDto.Response res = TimeReleaseStoryInfoDao._Dto.m_Response;
		switch (res.check_result)
		{
			case TimeReleaseStoryInfoDto.Response.Status.relased:  ShowPlanePopup(Message.TimeRelease_AlreadyReleased); break;

			case TimeReleaseStoryInfoDto.Response.Status.error:    ShowPlanePopup(Message.ApiErrorUnknown); break;

			// In the confirmation, closing from a story list only closes the popup, while closing
			// from the detail flow reopens the detail popup; the exchange button calls
			// RequestRelease on this object.
			case TimeReleaseStoryInfoDto.Response.Status.can_release:
				if(isStoryListButtonFlag)
				{
					ShowExPTConfirmConsent(CommonPopupManager.ClosePopup, "RequestRelease", this);
				}
				else {
					ShowExPTConfirmConsent(this.RefreshDetalPopup, "RequestRelease", this);
				}
				break;
			case TimeReleaseStoryInfoDto.Response.Status.lack_of_pt: ShowLackOpPt(); break;
			// Any other status goes straight back to the story detail popup.
			default:   RefreshDetalPopup(); break;
		}
	}
	/// <summary>
	/// ★汎用※即時実行不可
	/// 以下の関数が呼ばれた場合はCloseボタンフローを実行している。
	/// ShowPlanePopup/ShowExPTConfirm
	/// </summary>
	/// <param name="msg"></param>
	private void ShowPlanePopup(string msg)
	{
		// The Close button also resets the home tab when HomeScene is active. It then either
		// clears the story-list flag or reopens the detail popup, matching where the flow began.
		CommonPopupManager.ClosePopup();
		MessagePopup.Format mf = new MessagePopup.Format();
		mf.SetButton( Message.Close, () => {
			CommonPopupManager.ClosePopup();
			if(SceneManager.GetActiveScene().name == SceneName.HomeScene.ToString())
			{
				HomeSceneController.Singleton().ResetHomeTab();
			}
			if(isStoryListButtonFlag){
				isStoryListButtonFlag = false;
			}
			else {
				RefreshDetalPopup();
			}
		});
		CommonPopupManager.ShowSmallPopupMessage (msg, null, 20, mf, false, false, "[0e1438]");
	}
	/// <summary>
	/// ラブチョイス時は次話で使用できるP以下の場合
	/// </summary>
	private void ShowLackOpPt()
	{
		TimeReleaseStoryInfoDto.Response res = TimeReleaseStoryInfoDao._Dto.m_Response;
		// The message shows the points required by the release and the user's current total.
		string strMessage = string.Format(Message.TimeRelease_LackPt, res.exchange_point, UserDao.TotalPoint);

		MessagePopup.Format mf = new MessagePopup.Format();
		// The Shop button opens ShopPopup on its point tab through session data. When the shop
		// closes, the same story-list or detail branch as Close is applied.
		mf.SetButton(Message.Shop, () => {
			CommonPopupManager.ClosePopup();
			SessionData.Set( SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.POINT );
			CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"), () => {
				if(isStoryListButtonFlag){
					isStoryListButtonFlag = false;
				}
				else {
					RefreshDetalPopup();
				}
			});
		}, Message.Close, () => {
			if(isStoryListButtonFlag){
				CommonPopupManager.ClosePopup();
				isStoryListButtonFlag = false;
			}
			else {
				RefreshDetalPopup();
			}
		});

		CommonPopupManager.ShowSmallPopupMessage (strMessage, null, 20, mf, false, false, "[0e1438]");
	}


	/////////////////////////////////////////////////////////////////

	/// <summary>
	/// 【参考】ExchangePopup
	/// </summary>
	public static void ShowExPTConfirmConsent (System.Action onClosed, string onExchanged, MonoBehaviour target)
	{
		// Builds ExchangePopup from the latest release-info response. onClosed runs whenever the
		// popup is closed, and the exchange button is rewired to call the method named onExchanged
		// on target.
		TimeReleaseStoryInfoDto.Response res = TimeReleaseStoryInfoDao._Dto.m_Response;

		CommonPopupManager.ClosePopup();
		GameObject loveChoicePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"), ()=>{ onClosed(); });
		loveChoicePopup.transform.Find("ExchangeContainer/LoveChoiceMessageLabel").gameObject.SetActive(true);

		UILabel[] labels = loveChoicePopup.GetComponentsInChildren<UILabel>();
		// Labels are matched by object name: item-point rows are hidden, and the own-point row is
		// shifted to fill the space they leave.
		foreach (UILabel iLabel in labels)
		{
			switch (iLabel.name)
			{
				case "MessageLabel":
					iLabel.color = Color.white;
					iLabel.text = string.Format(Message.TimeRelease_Confirm, res.exchange_point, res.chapter_name);
					break;
				case "ItemPoint": 	iLabel.gameObject.SetActive(false); break;
				case "OwnPoint":
					iLabel.text = string.Format (Message.ExchangePointText, UserDao.TotalPoint);
					iLabel.transform.localPosition = new Vector3 (45, 5, 0);
					break;
				case "DiffPoint":
					// The remaining balance is clamped at zero; with 30 owned and 50 required it
					// shows 0, not -20.
					int diff = UserDao.TotalPoint - res.exchange_point;
					if(diff < 0){ diff = 0; }
					iLabel.text = string.Format (Message.ExchangePointText, diff);
					break;
				case "OwnPointLabel":   iLabel.transform.localPosition = new Vector3 (40, 5, 0); break;
				case "ItemPointLabel":  iLabel.gameObject.SetActive(false); break;
				case "LoveChoiceMessageLabel":
					iLabel.color = Color.white;
					iLabel.text = Message.TimeRelease_NotReread;
					iLabel.gameObject.SetActive(true);
					break;
			}
		}

		Transform exchangeButtonTransform = loveChoicePopup.transform.Find("ExchangeContainer/ExchangeButton");
		// If the prefab has no ExchangeButton, the popup shows without an exchange action.
		if (exchangeButtonTransform != null) {
			UIButton button = exchangeButtonTransform.gameObject.GetComponent<UIButton> ();
			// Clearing first drops the prefab's own handlers, so only onExchanged runs on tap.
			button.onClick.Clear ();
			EventDelegate ok = new EventDelegate ();
			ok.target = target;
			ok.methodName = onExchanged;
			button.onClick.Add (ok);
		}
	}
	
	/////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////
	/// <summary>
	/// シーン状態を記憶してから一本道を動画再生へ
	/// </summary>
	private void StartStory(int scenarioId)
	{
		SessionData.Set(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
		// The detail-popup flag is stored only for flows started from the detail popup, not from a
		// story list.
		if(isStoryListButtonFlag == false)
		{
			SessionData.Set( SessionDataKey.STORY_DETAIL_POPUP_FLAG, 1 );
		}
		StartCoroutine( CommonSceneManager.LoadScene( SceneName.StoryScene ) );
	}

	/// <summary>
	/// 次話情報より開放要求してシナリオへ
	/// </summary>
	private void RequestRelease()
	{
		// Closes the exchange popup before sending the release request.
		CommonPopupManager.ClosePopup();
		StartCoroutine( RequestTimeReleaseStory( ) );
	}

	/// <summary>
	/// 次話情報より開放要求して
	/// </summary>
	private IEnumerator RequestTimeReleaseStory( )
	{
		// The chapter comes from the info response, not from the id originally passed to
		// ShowPopup.
		int next_chapter_id = TimeReleaseStoryInfoDao._Dto.m_Response.next_chapter_id;
		yield return StartCoroutine( TimeReleaseRequestDao.Using( next_chapter_id ) );

		TimeReleaseRequestDto.Response res = TimeReleaseRequestDao._Dto.m_Response;
		switch (res.exchange_result)
		{
			// Both "can release" and "already released" count as success and start the story; any
			// other result shows the unknown-error message.
			case TimeReleaseStoryInfoDto.Response.Status.can_release:
			case TimeReleaseStoryInfoDto.Response.Status.relased:
				StartStory (res.scenario_id);
				break;
			default:
				ShowPlanePopup( Message.ApiErrorUnknown );
				break;
		}
	}


	/// <summary>
	/// 開いていたPopupを再表示する
	/// </summary>
	private void RefreshDetalPopup()
	{
		// Reopens the story detail popup for the story in StoryDetailDao.GStoryinfo, closing
		// whatever popup is open first.
		CommonPopupManager.ClosePopup();
		GameObject detailPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
		detailPopup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(StoryDetailDao.GStoryinfo.GstoryId);
	}
	/////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////
}
