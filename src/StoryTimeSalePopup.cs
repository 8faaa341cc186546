/*
 * Shows a countdown sale popup for one story, filled from the time-sale data in TimeSaleDao, and
 * switches to a closed panel once the deadline passes. ShowStoryTimeSale resets that data and
 * reloads it through TimeSaleDao.Using before calling SetPanel, while OneShowTimeSale calls
 * SetPanel on the data already held. SetPanel fills the labels and clears isStartTimeLimit, which
 * lets Update count down on a local clock seeded from server time. The purchase button asks the
 * server for an exchange item id and opens a coupon or exchange popup, and closing that popup
 * rechecks the purchase and refreshes home data.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class StoryTimeSalePopup : MonoBehaviour {

	/// <summary>
	/// Story id shared by SetPanel, the exchange request and the purchase check; 0 or less means
	/// there is no active sale.
	/// </summary>
	private int gstoryId;
	private MTitleDto mTitleDto;
	private DateTime limitTime;
	/// <summary>
	/// Seeded from the server's time in SetPanel and then advanced in Update, so the countdown does
	/// not read the device clock.
	/// </summary>
	private DateTime nowTime;
	private TimeSpan diffTime;
	[SerializeField]
	private	UILabel TimeText;
	/// <summary>
	/// Latches once the deadline passes, so Update stops counting and the timeout switch runs only
	/// once.
	/// </summary>
	private bool isTimeOut;
	[SerializeField]
	private GameObject salePopup;
	[SerializeField]
	private GameObject closePopup;
	/// <summary>
	/// True from the purchase tap until CheckHomeSaleFlag finishes, and it suppresses the fade in
	/// SetTimeOutAnimation.
	/// </summary>
	private bool isOpenPopup;
	/// <summary>
	/// Stays true until SetPanel has parsed both times, so Update cannot count from unset DateTime
	/// values.
	/// </summary>
	private bool isStartTimeLimit;

	void Awake () {
		isTimeOut = false;
		isOpenPopup = false;
		isStartTimeLimit = true;
		salePopup.SetActive (true);
		closePopup.SetActive (false);
	}

	/*
   * ストーリー1話クリア後に表示
   * */
	public void ShowStoryTimeSale(int gstory=0) {
		gstoryId = gstory;
		// Resets the sale data before Show's coroutine loads it again through TimeSaleDao.Using.
		TimeSaleDao.Reset ();
		Show ();
	}

/*
   * アプリ起動後1回のみ
   * */
	public void OneShowTimeSale () {
		OneShowStoryTimeSalePopupTask ();
	}

	/*
   * ストーリー1話クリア前後に表示
   * */
	void OneShowStoryTimeSalePopupTask () {
		// Reads TimeSaleData without loading it, so the data must already be in place; a GstoryId
		// of 0 makes SetPanel show only the closed panel.
		gstoryId = TimeSaleDao.TimeSaleData.GstoryId != 0 ? TimeSaleDao.TimeSaleData.GstoryId : 0;
		SetPanel (gstoryId);
	}

	public void Show() {
		StartCoroutine(ShowStoryTimeSalePopupTask());
	}
		
    /*
     * ストーリー1話クリア前後に表示
     * */
	private IEnumerator ShowStoryTimeSalePopupTask() {
		// Waits for the load to finish before TimeSaleData is read.
		yield return StartCoroutine (TimeSaleDao.Using());
        gstoryId = TimeSaleDao.TimeSaleData.GstoryId != 0 ? TimeSaleDao.TimeSaleData.GstoryId : 0;
        SetPanel (gstoryId);
    }

	private IEnumerator LoadStoryTimeSaleTask () {
		yield return StartCoroutine (TimeSaleDao.Using());
	}

	/*
   * 共通処理
   * */
	public void SetPanel(int gstoryId) {

		// With no sale, only the closed panel is filled and shown, and isStartTimeLimit stays set
		// so Update never counts down.
		if (gstoryId <= 0) {
			SetClosePanel ();
			salePopup.SetActive (false);
			closePopup.SetActive (true);
			return;
		}

		/*
	     * データ取得
	     * */
		mTitleDto = MasterDao.MTitleDao.GetDto (TimeSaleDao.TimeSaleData.TitleId);

		/*
	     * ストーリー情報取得
	     * */
		transform.Find("SalePopup/TitleLabel").GetComponent<UILabel>().text = string.Empty;
		transform.Find("SalePopup/TitleBackground").GetComponent<UISprite>().color = mTitleDto.BgColor1;
		transform.Find("SalePopup/TitleLabel").GetComponent<UILabel>().color = mTitleDto.TextColor1;
		transform.Find("SalePopup/MessageLabel").GetComponent<UILabel> ().color = mTitleDto.TextColor1;
		transform.Find("SalePopup/StoryPurchaseButton/Label").GetComponent<UILabel>().color = mTitleDto.TextColor2;
		transform.Find ("SalePopup/TimeLimitLabel").GetComponent<UILabel> ().color = Color.black;
		transform.Find ("SalePopup/Caution-1").GetComponent<UILabel> ().color = Color.black;
		transform.Find ("SalePopup/Caution-2").GetComponent<UILabel> ().color = Color.black;
		transform.Find ("SalePopup/TitleMainLabel").GetComponent<UILabel> ().color = Color.black;
		TimeText.color = new Color (0.81f, 0.32f, 0.59f, 1f);

		/* ストーリー購入ボタン */
		var storyPurchaseButton = transform.Find ("SalePopup/StoryPurchaseButton");
		storyPurchaseButton.gameObject.GetComponent<UISprite> ().color = new Color (0.81f, 0.32f, 0.59f, 1f);
		storyPurchaseButton.Find ("Label").GetComponent<UILabel>().text = Message.TimeSaleLabelPurchase;

		// The balloon is turned on only when coupons exist and is never turned off here.
		if (TimeSaleDao.CouponInfoList.Count != 0) {
			storyPurchaseButton.Find ("CouponBallon/Label").GetComponent<UILabel>().text = Message.CouponStoryBalloon;
			storyPurchaseButton.Find ("CouponBallon").gameObject.SetActive (true);
		}

		/*
	     * バナー画像取得
	     * */
		StartCoroutine (CommonWebRequest.Texture (MasterDao.MGstoryDao.GetDto (gstoryId).ImgUrl, (Texture2D texture) => {
			transform.Find("SalePopup/StoryImageBase/Loading").gameObject.SetActive(false);
			transform.Find ("SalePopup/StoryImageBase/StoryImage").GetComponent<UITexture> ().mainTexture = texture;
		}));
		

		// DateTime.Parse throws a FormatException for strings it cannot read. Example: now
		// 12:00:00 and limit 13:30:15 give a span of 1:30:15.
		nowTime = DateTime.Parse(TimeSaleDao.TimeSaleData.NowTime);
		limitTime = DateTime.Parse(TimeSaleDao.TimeSaleData.TimeSaleLimit);

		TimeSpan span = limitTime - nowTime;
		// Clearing this flag starts the countdown in Update.
		isStartTimeLimit = false;

        transform.Find("SalePopup/TitleLabel").GetComponent<UILabel>().text = TimeSaleDao.TimeSaleData.GstoryName;
        transform.Find("SalePopup/MessageLabel").GetComponent<UILabel>().text = String.Format(Message.StoryClearPopupMessage2, TimeSaleDao.TimeSaleData.ChapterName);
        transform.Find ("SalePopup/TimeLimitLabel").GetComponent<UILabel> ().text = Message.TimeSaleEndLabel;
		transform.Find ("SalePopup/Caution-1").GetComponent<UILabel> ().text = Message.TimeSaleCautionLabel1st;
		transform.Find ("SalePopup/Caution-2").GetComponent<UILabel> ().text = Message.TimeSaleCautionLabel2nd;
		transform.Find ("SalePopup/TitleMainLabel").GetComponent<UILabel> ().text = Message.TimeSaleTitleLabel;

		/*
		 * 時、分、秒を表示する
		 */
		TimeText.text = String.Format("{0:D2}:{1:D2}:{2:D2}", span.Hours, span.Minutes, span.Seconds);

		// The closed panel is filled ahead of time so it is ready when the timer runs out.
		SetClosePanel ();
	}

	public void SetClosePanel() {
		transform.Find ("ClosePopup/MessageLabel").GetComponent<UILabel> ().color = Color.black;
		transform.Find ("ClosePopup/CautionLabel1st").GetComponent<UILabel> ().color = Color.black;
		transform.Find ("ClosePopup/CautionLabel3rd").GetComponent<UILabel> ().color = Color.black;
		transform.Find ("ClosePopup/MessageLabel").GetComponent<UILabel>().text = Message.TimedOutSaleLabel;
		transform.Find ("ClosePopup/CautionLabel1st").GetComponent<UILabel> ().text = Message.TimeSaleCautionLabel1st;
		transform.Find ("ClosePopup/CautionLabel3rd").GetComponent<UILabel> ().text = Message.TimeSaleCautionLabel3rd;
	}

	public void OnStoryPurchaseButton() {
		isOpenPopup = true;

		/*
		 * クリア後販売ポップアップからの表示判定 : 1
		 */
		SessionData.Set<int> (SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, 1);

		StartCoroutine (ShowExchangePopup());
	}

	private IEnumerator ShowExchangePopup() {
		var param = new Dictionary<string, object>();
		param.Add ("m_gstory_id", gstoryId);

		var responseData = string.Empty;
		yield return CommonWebRequest.Api ("/api/get_exchange_item_id_api.php", param, (string response) => {
			responseData = response;
		}, true);

		// An empty response ends the flow without opening any popup.
		if (string.IsNullOrEmpty (responseData)) {
			yield break;
		}

		var responseDataDic = SolteDor.MiniJson.Deserialize (responseData) as Dictionary<string, object>;
		// The exchange item id is read from the response's "m_gstory_id" key.
		int exchangeItemId = Convert.ToInt32(responseDataDic ["m_gstory_id"]);

		if (TimeSaleDao.CouponInfoList.Count != 0) {
			int couponPromotionTypeId = 6;	// クーポン適用GタイプID

			// The coupon popup's close callback also runs OnCloseButton, so this popup closes
			// whether or not the story was bought; the plain exchange path runs only CloseCheck.
			var gstoryExchangeCouponPopup = CommonPopupManager.ShowPopup (Resources.Load<GameObject> ("Prefabs/Popup/GstoryExchangeCouponPopup"), () => {
				CloseCheck ();
				OnCloseButton ();
			});
			gstoryExchangeCouponPopup.GetComponent<GstoryExchangeCouponPopup> ().SetLayout (exchangeItemId, gstoryId, couponPromotionTypeId, 0, true);
		} else {
			OnExchangePopup(exchangeItemId);
		}
	}

	public void OnExchangePopup (int exchangeItemId) {
		var exchangePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject> ("Prefabs/Popup/ExchangePopup"), () => {
			CloseCheck();
		});
		exchangePopup.GetComponent<ExchangePopup> ().ShowPopupExchangeItem (exchangeItemId, 0);
	}

    /// <summary>
    /// ポップアップクローズボタン
    /// </summary>
    public void OnCloseButton() {

		/*
		 * 
		 * クリア後販売
		 * 
		 * クリア後販売ポップアップからの表示判定 : クリア
		 * クリア後販売交換ポップアップ判定 : 閉じる
		 */
		SessionData.Set<int> (SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, 0);
		SessionData.Set<int> (SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, 0);
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// サーバーに購入状態を再確認
    /// </summary>
    private void CloseCheck() {
		// Only after a confirmed purchase does it close this popup, open the story detail, and
		// reset and reload home data.
		if(UserDao.isGstoryPurchase(gstoryId)) {
			OnCloseButton();

			/*
		     * 購入後ストーリー詳細ポップアップを表示
		     * */
			var storyDetailPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"));
			storyDetailPopup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gstoryId);

			HomeDao.Reset();
			StartCoroutine(CheckHomeSaleFlag());
		}
	}

	private IEnumerator CheckHomeSaleFlag() {
		HomeCommonDao.ReConnect();
		yield return StartCoroutine (HomeCommonDao.Using ());

		// With no time-sale stories left, the home sale icon is hidden and the icon group is laid
		// out again.
		if (UserDao.TimeSaleGstoryList.Count <= 0) {
			GameObject.Find ("UIRoot/MainCamera/IconButtonGroup/Grid/SaleButton").gameObject.SetActive (false);
			GameObject.Find ("Controller").gameObject.GetComponent<HomeSceneController> ().RepositionIconGroup ();
        }

        // Cleared only after the home refresh, so a timeout during the purchase flow skips the
        // fade.
        isOpenPopup = false;
    }

	private void SetTimeOutAnimation() {
		if (!isOpenPopup) {
			// ClosePanel stays hidden during the 0.7 s fade and comes back when the tween
			// finishes.
			transform.Find ("ClosePanel").gameObject.SetActive (false);
			var tweenAlpha = gameObject.AddComponent<TweenAlpha> ();
			tweenAlpha.from = 0.0f;
			tweenAlpha.to = 1.0f;
			tweenAlpha.duration = 0.7f;
			tweenAlpha.style = UITweener.Style.Once;
			EventDelegate.Set (tweenAlpha.onFinished, () => {
				transform.Find ("ClosePanel").gameObject.SetActive (true);
			});
        }
		salePopup.SetActive (false);
		closePopup.SetActive (true);
    }

	void Update() {
		if(!isTimeOut && !isStartTimeLimit) {
			/*
			 * 少数大きすぎるため修正　例：00:23:32:025423352　ずれ補正
			 */
			nowTime = nowTime.Add(TimeSpan.FromSeconds(1.0f * Time.deltaTime));
			TimeSpan span = limitTime - nowTime;

			/*
			 * 時、分、秒を表示する
			 */
			TimeText.text = String.Format("{0:D2}:{1:D2}:{2:D2}", span.Hours, span.Minutes, span.Seconds);

			// TotalHours is negative only once the deadline has passed, so this branch runs at
			// most once because isTimeOut latches.
			if (span.TotalHours < 0) {
				isTimeOut = true;

				SetTimeOutAnimation();
			}
		}
	}
}
