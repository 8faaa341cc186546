/*
 * Shows a confirmation popup that offers to spend hearts to shorten the wait for a daily free
 * entry, then shows the outcome. ShowPopupDailyFreeExchange stores the id and the remaining time,
 * then runs a coroutine that asks the server for the heart cost and a status code.
 * SetComfirmDisplay uses that code to pick which container and buttons to show. The exchange
 * button sends a second request, and its result code drives SetResultDisplay. Closing reopens the
 * daily free popup, so the id stored by the first call is shared by both requests and the close
 * path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

// デイリーフリーガチャ時間短縮ポップアップ
public class DailyFreeExchangeComfirmPopup : MonoBehaviour {

	// 背景
	[SerializeField]
	private Transform Background;

	/// <summary>
	/// Holds the confirm screen's labels and buttons; shown for check results 2 and 3.
	/// </summary>
	[SerializeField]
	private Transform mExchangeContainer;
	/// <summary>
	/// Single-message panel used for the waiting, heart shortage and error texts.
	/// </summary>
	[SerializeField]
	private Transform mMessageContainer;
	/// <summary>
	/// Shown only when the exchange result is 3.
	/// </summary>
	[SerializeField]
	private Transform succesMessageContainer;

	private string mItemName = string.Empty;

	/// <summary>
	/// Remaining time from the caller; only its Hours and Minutes components are shown, so a span
	/// of 26h 10m displays as 2 and 10.
	/// </summary>
	private TimeSpan diffTime;

	// 表示モード
	public enum DISPLAY_MODE
	{
		/// <summary>
		/// The confirm switch matches OUTSERVICE as 1 and uses the literals 0, 2 and 3 for the
		/// other members' values.
		/// </summary>
		ERROR = 0,
		OUTSERVICE,
		NOHEART,
		SUCCES
	};
	DISPLAY_MODE mDisplayMode;

	private int mdailyFreeId;

	/// <summary>
	/// Heart cost from the check request; also used in the success text after the exchange.
	/// </summary>
	private int needHeart;

	/// <summary>
	/// Selects the confirm layout according to the DISPLAY_MODE numbering.
	/// </summary>
	private int checkResultStatus;

	private int heartTime;

	private int exchangeHeart;

	private int exchangeResultStatus;

	private int mTotalHeart;
	/// <summary>
	/// Hour value from the check request, inserted into the tutorial message.
	/// </summary>
	private	int				checkHour;

	/// <summary>
	/// Hides every panel so nothing appears until a server answer has been applied.
	/// </summary>
	void Awake () {
		Background.gameObject.SetActive(false);
		mExchangeContainer.gameObject.SetActive(false);
		mMessageContainer.gameObject.SetActive(false);
		succesMessageContainer.gameObject.SetActive(false);
	}

	void Start()
	{
	}

	void Update(){
	}

	/// <summary>
	/// Entry point; it must run before OnExchangeButton or OnCloseButton, because both use the id
	/// stored here.
	/// </summary>
	public void ShowPopupDailyFreeExchange(int dailyFreeId, TimeSpan diff)
	{
		diffTime = diff;

		mdailyFreeId = dailyFreeId;

		StartCoroutine (ShowTask ());
	}

	private IEnumerator ShowTask()
	{
		// Waits for the whole request so the confirm screen is built from the values it just
		// stored.
		yield return StartCoroutine(GetExchangeHeartInfo());

		SetComfirmDisplay ();
	}

	private IEnumerator GetExchangeHeartInfo()
	{

		string responseData = string.Empty;

		var post = new Dictionary<string, object>();
		post.Add("daily_free_id", mdailyFreeId);

		IEnumerator process = CommonWebRequest.Api("/api/get_daily_free_heart_exchange_api.php", post, (response) => {
			responseData = response;
		}, true);
		// Steps the request coroutine by hand, yielding one frame per step; the callback fills
		// responseData before the loop ends.
		while (process.MoveNext()) {
			yield return null;
		}


		// All four keys must be present, since the dictionary indexer throws on a missing key.
		var responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		needHeart 			= Convert.ToInt32(responseDataDic["check_heart_count"]);
		checkResultStatus 	= Convert.ToInt32(responseDataDic["check_result"]);
		checkHour = Convert.ToInt32(responseDataDic["check_hour"]);

		heartTime 	= Convert.ToInt32(responseDataDic["heart_time"]);
	}

	private IEnumerator UseExchangeHeartInfo()
	{

		string responseData = string.Empty;

		var post = new Dictionary<string, object>();
		post.Add("daily_free_id", mdailyFreeId);

		IEnumerator process = CommonWebRequest.Api("/api/use_daily_free_heart_exchange_api.php", post, (response) => {
			responseData = response;
		}, true);
		while (process.MoveNext()) {
			yield return null;
		}


		var responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

		exchangeHeart 			= Convert.ToInt32(responseDataDic["exchange_heart_count"]);
		// The result code read here drives SetResultDisplay: 3 shows the success panel, 1 the
		// waiting text, 2 the heart shortage text, anything else the error text.
		exchangeResultStatus 	= Convert.ToInt32(responseDataDic["exchange_result"]);
	}

	// 表示する確認画面のセット
	private void SetComfirmDisplay()
	{

		// Current heart count, shown in OwnLabel.
		mTotalHeart = UserDao.Heart;

		Background.gameObject.SetActive (true);
		succesMessageContainer.gameObject.SetActive (false);

		//確認画面にセットするメッセージ
		switch(checkResultStatus)
		{
		case 3:
				int hour = 0;
				int minute = 0;
				// A negative span leaves 0 hours and 0 minutes; a span of 1h 20m gives 1 and 20.
				if(diffTime.TotalSeconds >= 0)
				{				
					hour = Mathf.Abs(diffTime.Hours);
					minute = Mathf.Abs(diffTime.Minutes);
				}
			mExchangeContainer.gameObject.SetActive(true);
			mMessageContainer.gameObject.SetActive(false);

			mExchangeContainer.Find ("MessageLabel").GetComponent<UILabel> ().text = Message.NextCharaCheckMessage;
			mExchangeContainer.Find ("DetailLabel").GetComponent<UILabel> ().text = string.Format (Message.ChoiceUseHaert,hour,minute);
			mExchangeContainer.Find ("ComfirmLabel").GetComponent<UILabel> ().text = string.Format (Message.HeartReductionTime,heartTime);
			mExchangeContainer.Find ("OwnLabel").GetComponent<UILabel> ().text = string.Format (Message.NowHeart,mTotalHeart);

			mExchangeContainer.Find ("CloseButton/Label").GetComponent<UILabel> ().text = Message.Back;

			// With a cost of zero the release button replaces the exchange button; otherwise the
			// exchange button carries the cost in its label.
			if (needHeart == 0) {
				mExchangeContainer.Find ("ReleaseButton").gameObject.SetActive(true);
				mExchangeContainer.Find ("ExchangeButton").gameObject.SetActive(false);

				mExchangeContainer.Find ("ReleaseButton/Label").GetComponent<UILabel> ().text = string.Format (Message.NextChara,needHeart);
			} else {
				mExchangeContainer.Find ("ReleaseButton").gameObject.SetActive(false);
				mExchangeContainer.Find ("ExchangeButton").gameObject.SetActive(true);

				mExchangeContainer.Find ("ExchangeButton/Label").GetComponent<UILabel> ().text = string.Format (Message.SkipNextChara,needHeart);
			}
			ShowTutorial ();
			break;

		case (int)DISPLAY_MODE.OUTSERVICE:
			mMessageContainer.gameObject.SetActive(true);

			mMessageContainer.Find("MessageLabel").GetComponent<UILabel> ().text = Message.NextCharaWaiting;
			break;

		// Same layout as case 3, but the exchange button is disabled and greyed, and the hours and
		// minutes are taken as absolute values without the negative check.
		case 2:
			mExchangeContainer.gameObject.SetActive(true);
			mMessageContainer.gameObject.SetActive(false);

			mExchangeContainer.Find ("MessageLabel").GetComponent<UILabel> ().text = Message.NextCharaCheckMessage;
			mExchangeContainer.Find ("DetailLabel").GetComponent<UILabel> ().text = string.Format (Message.ChoiceUseHaert,Mathf.Abs(diffTime.Hours),Mathf.Abs(diffTime.Minutes));
			mExchangeContainer.Find ("ComfirmLabel").GetComponent<UILabel> ().text = string.Format (Message.HeartReductionTime,heartTime);
			mExchangeContainer.Find ("OwnLabel").GetComponent<UILabel> ().text = string.Format (Message.NowHeart,mTotalHeart);

			mExchangeContainer.Find ("CloseButton/Label").GetComponent<UILabel> ().text = Message.Back;

			mExchangeContainer.Find ("ExchangeButton").GetComponent<UIButton> ().isEnabled = false;
			mExchangeContainer.Find ("ExchangeButton").GetComponent<UISprite> ().color = Color.gray;
			mExchangeContainer.Find ("ExchangeButton/Label").GetComponent<UILabel> ().text = string.Format (Message.SkipNextChara,needHeart);

			ShowTutorial();
			break;

		// Any code other than 1, 2 or 3 shows the generic error text.
		case 0:
		default:
			mMessageContainer.gameObject.SetActive(true);

			mMessageContainer.Find("MessageLabel").GetComponent<UILabel> ().text = Message.DailyFreeErrorMessage;
			break;
		}

	}


	// 表示するメッセージ結果のセット
	private void SetResultDisplay()
	{
		// Hides the confirm screen and replaces it with the one panel chosen by the exchange
		// result.
		mTotalHeart = UserDao.Heart;

		mExchangeContainer.gameObject.SetActive (false);
		switch(exchangeResultStatus)
		{

		case 3:

			mMessageContainer.gameObject.SetActive(false);

			succesMessageContainer.gameObject.SetActive(true);

			// The success text uses needHeart, the cost reported by the check request.
			succesMessageContainer.Find("MessageLabel").GetComponent<UILabel> ().text = string.Format(Message.ExchangeHeart,needHeart);
			break;

		case 1:
			mMessageContainer.gameObject.SetActive(true);
			succesMessageContainer.gameObject.SetActive(false);

			mMessageContainer.Find("MessageLabel").GetComponent<UILabel> ().text = Message.NextCharaWaiting;
			break;

		case 2:
			mMessageContainer.gameObject.SetActive(true);
			succesMessageContainer.gameObject.SetActive(false);

			mMessageContainer.Find("MessageLabel").GetComponent<UILabel> ().text = Message.HeartLack;
			break;

		case 0:
		default:
			mMessageContainer.gameObject.SetActive(true);
			succesMessageContainer.gameObject.SetActive(false);

			mMessageContainer.Find("MessageLabel").GetComponent<UILabel> ().text = Message.DailyFreeErrorMessage;
			break;
		}
	}

	public void ShowTutorial()
	{
		// The overlay appears only while this flag is true; tapping its background
		// (OntapTutorialBackground) hides it again.
		bool isDisplay = UserDao.GetDtoTutoriaDisplay(TutorialType.DailyFreePopupFirstHeartChange, 0);

		GameObject tutorial = this.transform.Find ("TutorialPanel").gameObject;
		// Cleared in both branches, so pressing the tutorial background tints nothing.
		tutorial.transform.Find ("Background").GetComponent<UIButton> ().tweenTarget = null;
		if(isDisplay)
		{
			tutorial.SetActive (true);

			tutorial.transform.Find ("Background").gameObject.SetActive (true);
			tutorial.transform.Find ("TutorialMask1").gameObject.SetActive (true);
			tutorial.transform.Find ("MessageLabel1").gameObject.SetActive (true);
			tutorial.transform.Find ("MessageLabel1/Label").GetComponent<UILabel>().text = String.Format(Message.DailyFreeTutorialMessage5,checkHour);
		}
		else
		{
			tutorial.SetActive (false);
		}
	}

// *************************************** ボタンイベント ***************************************

	//  閉じるボタン
	public void OnCloseButton()
	{
		// Closes this popup first, then opens a fresh daily free popup with the same id.
		CommonPopupManager.ClosePopup();
		showDailyFreePopUpPanel ();
	}

	//  エフェクトシーン決定ボタン
	public void OnEffectButton()
	{
		// The flag is set before the close path reopens the daily free popup.
		SessionData.Set<bool>(SessionDataKey.DAILY_FREE_EFFECT_START_FLAG, true);
		OnCloseButton();
	}

	//  時短交換ボタン
	public void OnExchangeButton()
	{
		StartCoroutine (ShowExchangeTask ());
	}

	private IEnumerator ShowExchangeTask()
	{
		// Shows the result only after the use request has finished and its codes are stored.
		yield return StartCoroutine (UseExchangeHeartInfo ());

		SetResultDisplay ();
	}

	public void OntapTutorialBackground()
	{
		GameObject tutorial = this.transform.Find ("TutorialPanel").gameObject;
		tutorial.SetActive (false);

		// Starts the update for the same tutorial type and index 0 that ShowTutorial checks,
		// passing true.
		StartCoroutine(TutorialUpdateDao.Using(TutorialType.DailyFreePopupFirstHeartChange, true, 0));
	}
		

	// 遷移アニメーションを付ける
	private void SetTweenVisible(GameObject gameObject)
	{
		// Adds a new TweenAlpha on each call and plays one 0.3 second fade from transparent to
		// opaque; ResetToBeginning makes it start at alpha 0.
		TweenAlpha tweenAlpha 	= gameObject.AddComponent<TweenAlpha>();
		tweenAlpha.style		= UITweener.Style.Once;
		tweenAlpha.from			= 0f;
		tweenAlpha.to			= 1f;
		tweenAlpha.duration		= 0.3f;
		tweenAlpha.ResetToBeginning();
		tweenAlpha.PlayForward();
	}

	// デイリーフリーポップアップを表示
	void showDailyFreePopUpPanel()
	{
		// Loads the prefab from Resources on each call and hands the new popup the stored id.
		GameObject dailyFreePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/DailyFreePopup"));
		dailyFreePopup.GetComponent<DailyFreePopup> ().ShowDailyFreePopup (mdailyFreeId);
	}
}
