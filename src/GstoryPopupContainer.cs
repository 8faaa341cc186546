/*
 * Shows a popup that offers the next story after a free read or a recommendation, and rebuilds
 * itself each time it is shown. Show activates the object and starts StartTask. StartTask posts
 * the gstory and chapter ids through StoryEndNextDetailDao and then calls SetPanel. SetPanel
 * chooses one of four child panels from the returned flags, resizes the parent's background, and
 * fills in colours, labels and buttons. Every purchase handler opens another popup: when it
 * closes, the handler either loads the story scene (if the exchange-complete session flag is on)
 * or calls Show again. During a time sale, Update counts down and restores the normal purchase
 * button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// おすすめなど、グループコンテンツで使用するポップアップのdisplayPanel
/// </summary>
public class GstoryPopupContainer : MonoBehaviour
{
	/// <summary>
	/// Set by ShowFromFreeEndStory and read by the request, the story-image lookup and the prefs
	/// removal after a completed exchange.
	/// </summary>
	private int gstoryId;
	private bool isRecommend;
	/// <summary>
	/// Both times come from server strings in IsHourOnlyStoryPurchas, so the countdown never reads
	/// the device clock.
	/// </summary>
	private DateTime timeLimit;//終了時刻
	private DateTime nowTime;//現在時刻
	/// <summary>
	/// While true, Update advances nowTime each frame; it is cleared the first time the limit
	/// passes, so CleanUpTimeSale runs only once per sale.
	/// </summary>
	private bool isCheckTime;//終了確認
	[SerializeField]
	Transform followBoth;
	[SerializeField]
	Transform followExchange;
	[SerializeField]
	Transform followItem;
	[SerializeField]
	Transform NotFollow;

	/// <summary>
	/// The panel shown now, one of the four serialized panels; null until the first SetPanel, which
	/// hides the previous one before choosing again.
	/// </summary>
	Transform displayPanel;

	private const int FLAG_ON = 1;
	private const int FLAG_OFF = 0;

	//パネルを切り替える際に使う
	private int BaseBackGroundSpriteHeight;//UISpriteの標準高さ
	private int BaseDotTileSpriteHeight;//DotTileのUISpriteの標準高さ
	private Vector3 BaseClosePanelLocalPosition;
	private int changeBackGroundBothSpriteHeight = 390;//特別関門の高さ
	private int changeDotTileBothSpriteHeight = 360;//特別関門の枠の高さ
	private int changeBackGroundSpriteHeight = 360;//FOLLOW有りの高さ
	private int changeDotTileSpriteHeight = 330;//FOLLOW有りの枠の高さ
	private float changeClosePanelBothTransform  = 220f;//特別関門で変更
	private float changeClosePanelTransform  = 205f;//特別関門で変更
	/// <summary>
	/// True while the parent's Background and ClosePanel hold enlarged values; the base values are
	/// captured only while it is false.
	/// </summary>
	private bool isChangePanel;
	private MTitleDto mTitleDto;
	/// <summary>
	/// Defaults to RECOMMEND (the enum's zero value) and is changed only by ShowFromFreeEndStory; a
	/// plain Show keeps whatever was last set.
	/// </summary>
	private transitionFrom from;

	public enum transitionFrom
	{
		RECOMMEND,
		READ_FREE_END,
	}

	void Update()
	{
		if(isCheckTime){
			// Time.deltaTime is in seconds, so at 60 fps each frame adds about 0.0167 s to the
			// server-supplied time.
			nowTime = nowTime.AddSeconds (1 * Time.deltaTime);
			// A negative difference means the limit has passed. Example: now 12:00:00 and limit
			// 12:30:00 trigger after about 1800 seconds of accumulated frame time.
			if(0 > (timeLimit - nowTime).TotalHours){
				isCheckTime = false;
				CleanUpTimeSale();
			}
		}
	}

	/// <summary>
	/// Marks the popup as coming from the end of a free read; this later selects the message
	/// wording in SetPanel's switch.
	/// </summary>
	public void ShowFromFreeEndStory(int gstory){
		from = transitionFrom.READ_FREE_END;
		gstoryId = gstory;
		isRecommend = false;
		Show();
	}

	public void Show()
	{
		// Activates the object first, because Unity cannot start a coroutine on an inactive
		// GameObject.
		gameObject.SetActive(true);
		StartCoroutine(StartTask());
	}
	
	private IEnumerator StartTask(){
		// recommend_flag is sent only when isRecommend is set; otherwise the key is left out
		// entirely.
		Dictionary<string, object> sendDic = new Dictionary<string, object>();
		sendDic.Add("gstory_id", gstoryId);
		sendDic.Add("chapter_id", SessionData.Get<int>(SessionDataKey.CHAPTER_ID));
		sendDic.Add("next_chapter_id", SessionData.Get<int>(SessionDataKey.NEXT_CHAPTER_ID));
		if(isRecommend){
			sendDic.Add("recommend_flag", FLAG_ON);
		}

		yield return StartCoroutine(StoryEndNextDetailDao.Using(sendDic));
		// Runs only after the request coroutine finishes, because SetPanel and every button
		// handler read StoryEndNextDetailData.
		SetPanel(gstoryId);
	}

	public void SetPanel(int gstoryId)
	{
		mTitleDto = MasterDao.MTitleDao.GetDto(StoryEndNextDetailDao.StoryEndNextDetailData.TitleId);

		int RewardFlag = StoryEndNextDetailDao.StoryEndNextDetailData.RewardFlag;//小仕事で貰えるフラグ
		int ChapterRewardFlag = StoryEndNextDetailDao.StoryEndNextDetailData.ChapterRewardFlag;//ストリーク報酬フラグ
		int FirstExchangeStoryFlag = StoryEndNextDetailDao.StoryEndNextDetailData.FirstExchangeStoryFlag;//サインアップボーナストリークフラグ
		int BeginnerItemSaleFlag = StoryEndNextDetailDao.StoryEndNextDetailData.BeginnerItemSaleFlag;//初購買ストーリーのフラグ

		// SetPanel runs again on every Show, so the previous panel must be hidden or two panels
		// would stay visible.
		if(displayPanel != null){
			displayPanel.gameObject.SetActive(false);
		}

		// The branches are checked in order and the first match wins. A reward flag overrides all
		// sale flags. FirstExchangeStoryFlag 1 with BeginnerItemSaleFlag 0, or any value other
		// than 0 or 1, falls through to NotFollow.
		if( 1 == RewardFlag || 1 == ChapterRewardFlag){
			//follow初回
			displayPanel = followItem;
			ChangeFollowBackGroundSize();
			//TEXTUREの切り替えとイベントは上書きする
			followItem.Find("FollowTexture/BeginnerItemTexture").gameObject.SetActive(false);
			Transform RewardTexture = followItem.Find("FollowTexture/RewardTexture");
			RewardTexture.gameObject.SetActive(true);
			// Rebinds the reward texture's click to OnFollowRewardPlayTexture with the current
			// ids, so a tap plays the reward for this data.
			SetRewardPlayEvent(RewardTexture.gameObject, 1, StoryEndNextDetailDao.StoryEndNextDetailData.ChapterExchangeItemId, StoryEndNextDetailDao.StoryEndNextDetailData.ScenarioId, ChapterRewardFlag);
		}else if(0 == FirstExchangeStoryFlag && 1 == BeginnerItemSaleFlag){
			//follow初回
			displayPanel = followBoth;
			ChangeFollowBackGroundSizeBoth();
		}else if(0 == FirstExchangeStoryFlag && 0 == BeginnerItemSaleFlag){
			//followなし
			displayPanel = followExchange;
			ChangeFollowBackGroundSize();
		}else if(1 == FirstExchangeStoryFlag && 1 == BeginnerItemSaleFlag){
			//follow初回
			displayPanel = followItem;
			ChangeFollowBackGroundSize();
			followItem.Find("FollowTexture/RewardTexture").gameObject.SetActive(false);
			followItem.Find("FollowTexture/BeginnerItemTexture").gameObject.SetActive(true);
		}else{
			//follow出ない
			displayPanel = NotFollow;
			// The background is restored only if a follow branch enlarged it earlier; the saved
			// base sizes are meaningful only in that case.
			if(isChangePanel){
				ChangeBaseBackGroundsize();
			}
		}
		displayPanel.gameObject.SetActive(true);

		displayPanel.transform.Find("StoryObject/TitleLabel").GetComponent<UILabel>().text = string.Empty;

		displayPanel.transform.Find("StoryObject/TitleBackground").GetComponent<UISprite>().color = mTitleDto.BgColor1;
		displayPanel.transform.Find("StoryObject/TitleLabel").GetComponent<UILabel>().color = mTitleDto.TextColor1;

		displayPanel.transform.Find("StoryObject/MessageLabel").GetComponent<UILabel>().color = mTitleDto.TextColor1;
		displayPanel.transform.Find("ButtonObject/StoryPurchaseButton/Label").GetComponent<UILabel>().color  = mTitleDto.TextColor2;
		displayPanel.transform.Find("ButtonObject/StoryPurchaseButton").GetComponent<UISprite>().color  = mTitleDto.BgColor4;

		displayPanel.transform.Find("ButtonObject/StoryPurchaseButton/SaleObject/LineSprite").GetComponent<UISprite>().color = mTitleDto.TextColor1;
		displayPanel.transform.Find("ButtonObject/StoryPurchaseButton/SaleObject/AfterPointLabel").GetComponent<UILabel>().color  = mTitleDto.TextColor2;
		displayPanel.transform.Find("ButtonObject/StoryPurchaseButton/SaleObject/BeforePointLabel").GetComponent<UILabel>().color  = mTitleDto.TextColor2;
		// Fixed pink, matching the sale colour the sale methods give the purchase button.
		displayPanel.transform.Find("ButtonObject/StoryPurchaseButton/SaleObject/DiscountLabel").GetComponent<UILabel>().color  = new Color(0.81f, 0.32f, 0.59f);

		displayPanel.transform.Find("ButtonObject/StoryPurchaseButton/CouponBallon/Label").GetComponent<UILabel>().text  = Message.GachaEventCouponBalloon;

		displayPanel.transform.Find("ButtonObject/ChapterPurchaseButton/Label").GetComponent<UILabel>().color  = mTitleDto.TextColor2;
		displayPanel.transform.Find("ButtonObject/ChapterPurchaseButton").GetComponent<UISprite>().color  = mTitleDto.BgColor4;

		displayPanel.transform.Find("ButtonObject/MonthPurchaseButton/Label").GetComponent<UILabel>().color  = mTitleDto.TextColor2;
		displayPanel.transform.Find("ButtonObject/MonthPurchaseButton").GetComponent<UISprite>().color  = mTitleDto.BgColor2;

		Transform purchaseButton = displayPanel.transform.Find("ButtonObject/StoryPurchaseButton");
		purchaseButton.Find("Label").GetComponent<UILabel>().text = string.Format(Message.AllPurchaseLabel, StoryEndNextDetailDao.StoryEndNextDetailData.Point);

		// The coupon balloon is switched on when at least one coupon exists; this code never
		// switches it off.
		if(0 != StoryEndNextDetailDao.StoryEndNextDetailData.CouponInfoList.Count){
			displayPanel.transform.Find("ButtonObject/StoryPurchaseButton/CouponBallon").gameObject.SetActive(true);
		}

		Transform chapterPurchaseButton = displayPanel.transform.Find("ButtonObject/ChapterPurchaseButton");
		chapterPurchaseButton.Find("Label").GetComponent<UILabel>().text = string.Format(Message.ChapterPurchaseLabel, StoryEndNextDetailDao.StoryEndNextDetailData.ChapterNo, StoryEndNextDetailDao.StoryEndNextDetailData.ChapterPoint);

		// When ChapterExchangeFlag is 0, the label shows only the chapter number, and the button
		// is greyed and its collider disabled so it cannot be tapped.
		if(0 == StoryEndNextDetailDao.StoryEndNextDetailData.ChapterExchangeFlag){
			//IF第一話なら購入ボタンを非活性化します
			chapterPurchaseButton.Find("Label").GetComponent<UILabel>().text = string.Format(Message.ChapterNoPurchaseLabel, StoryEndNextDetailDao.StoryEndNextDetailData.ChapterNo);
			chapterPurchaseButton.GetComponent<UISprite>().color =  Color.gray;
			chapterPurchaseButton.GetComponent<BoxCollider>().enabled = false;
		}

		Transform monthPurchaseButton = displayPanel.transform.Find("ButtonObject/MonthPurchaseButton");
		monthPurchaseButton.Find("Label").GetComponent<UILabel>().text = string.Format(Message.RegCourseLabel);

		// The image loads asynchronously. The callback reads the displayPanel field when it runs,
		// so it fills whichever panel is current at that moment.
		StartCoroutine(CommonWebRequest.Texture(MasterDao.MGstoryDao.GetDto(gstoryId).ImgUrl, (Texture2D texture) => 
            {
				displayPanel.transform.Find("StoryObject/StoryImageBase/Loading").gameObject.SetActive(false);
                displayPanel.transform.Find("StoryObject/StoryImageBase/StoryImage").GetComponent<UITexture>().mainTexture = texture;
            }));

		displayPanel.transform.Find("StoryObject/TitleLabel").GetComponent<UILabel>().text = StoryEndNextDetailDao.StoryEndNextDetailData.GstoryName;
		switch(from)
		{
			case transitionFrom.RECOMMEND:
				displayPanel.transform.Find("StoryObject/MessageLabel").GetComponent<UILabel>().text = StoryEndNextDetailDao.StoryEndNextDetailData.Caption;
				break;
			case transitionFrom.READ_FREE_END:
				// Same chapter and next chapter ids show the bare caption; otherwise the caption
				// is wrapped in StoryClearPopupMessage2.
				if(SessionData.Get<int>(SessionDataKey.CHAPTER_ID) == SessionData.Get<int>(SessionDataKey.NEXT_CHAPTER_ID)){
					displayPanel.transform.Find("StoryObject/MessageLabel").GetComponent<UILabel>().text = StoryEndNextDetailDao.StoryEndNextDetailData.Caption;
				}else{
					displayPanel.transform.Find("StoryObject/MessageLabel").GetComponent<UILabel>().text = string.Format(Message.StoryClearPopupMessage2, StoryEndNextDetailDao.StoryEndNextDetailData.Caption);
				}
				break;
		}

		// When StoryExchangeFlag is 0, all three purchase buttons are greyed and made untappable,
		// regardless of the earlier per-button setup.
		if(0 == StoryEndNextDetailDao.StoryEndNextDetailData.StoryExchangeFlag){
			purchaseButton.GetComponent<UISprite>().color =  Color.gray;
			purchaseButton.GetComponent<BoxCollider>().enabled = false;
			chapterPurchaseButton.GetComponent<UISprite>().color =  Color.gray;
			chapterPurchaseButton.GetComponent<BoxCollider>().enabled = false;
			monthPurchaseButton.GetComponent<UISprite>().color =  Color.gray;
			monthPurchaseButton.GetComponent<BoxCollider>().enabled = false;
		}
		// IsSubscriptionMember may start loading the story scene directly. The time-sale check
		// runs after the normal-sale check, so its before-price and label override the normal-sale
		// text when both apply.
		IsSubscriptionMember();
		IsNormalSaleStoryPurchas();
		IsHourOnlyStoryPurchas();
	}

	public void OnFreeChapterButton()
	{
		// Loads the story scene with the scenario id stored in SessionData. It is reached from the
		// exchange-complete close callbacks and from IsSubscriptionMember.
		SessionData.Set(SessionDataKey.STORY_SCENARIO_ID, StoryEndNextDetailDao.StoryEndNextDetailData.ScenarioId);
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
	}

	public void OnStoryPurchaseButton()
	{
		// CLEAR_POPUP_EXCHANGE_FLAG and the member-free values are set before the popup opens, for
		// the popup to read; its close callback resets both exchange flags on either path.
		SessionData.Set(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, FLAG_ON);
		SessionData.Set(SessionDataKey.CLEAR_POPUP_MEMBER_FREE_STORY_FLAG, StoryEndNextDetailDao.StoryEndNextDetailData.MemberFreeFlag);
		SessionData.Set(SessionDataKey.CLEAR_POPUP_MEMBER_FREE_SCENARIO_ID, StoryEndNextDetailDao.StoryEndNextDetailData.ScenarioId);
		if(0 != StoryEndNextDetailDao.StoryEndNextDetailData.CouponInfoList.Count){
			var showPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangeCouponPopup"), ()=>{
				// The exchange-complete flag decides the outcome. If on, the not-bought record for
				// this gstory is removed and the story opens; if off, Show re-requests the data
				// and rebuilds the panel.
				if(SessionData.Get<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, FLAG_OFF) == FLAG_ON){
					SessionData.Set(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, FLAG_OFF);
					SessionData.Set(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, FLAG_OFF);
					PrefsCustomData.Remove("RECCOMEND_NOT_BUY_DATA", gstoryId);
					OnFreeChapterButton();
				}else{
					SessionData.Set(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, FLAG_OFF);
					SessionData.Set(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, FLAG_OFF);
					Show();
				}
			});
			// The coupon popup is told a normal sale is active when BeforePoint is positive, the
			// same test IsNormalSaleStoryPurchas uses.
			bool CouponNotChargePointFLAG = false;
			int CouponFindPoint = 5;
			if(StoryEndNextDetailDao.StoryEndNextDetailData.BeforePoint > 0)
			{
				CouponNotChargePointFLAG = true;
			}
			// Layout is set on the instantiated popup after ShowPopup returns; the close callback
			// above is registered first.
			showPopup.GetComponent<GstoryExchangeCouponPopup>().SetLayout(StoryEndNextDetailDao.StoryEndNextDetailData.ExchangeItemId, StoryEndNextDetailDao.StoryEndNextDetailData.GstoryId, CouponFindPoint, 0, CouponNotChargePointFLAG);
		}else{
			var showPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangePopup"), ()=>{
				if(SessionData.Get<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, FLAG_OFF) == FLAG_ON){
					SessionData.Set(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, FLAG_OFF);
					SessionData.Set(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, FLAG_OFF);
					PrefsCustomData.Remove("RECCOMEND_NOT_BUY_DATA", gstoryId);
					OnFreeChapterButton();
				}else{
					SessionData.Set(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, FLAG_OFF);
					SessionData.Set(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, FLAG_OFF);
					Show();
				}
			});
			showPopup.GetComponent<GstoryExchangePopup>().SetData(StoryEndNextDetailDao.StoryEndNextDetailData.GstoryId);
		}
	}
	
	public void OnChapterPurchaseButton()
	{
		SessionData.Set(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, FLAG_ON);
		SessionData.Set(SessionDataKey.CLEAR_POPUP_MEMBER_FREE_STORY_FLAG, StoryEndNextDetailDao.StoryEndNextDetailData.MemberFreeFlag);
		SessionData.Set(SessionDataKey.CLEAR_POPUP_MEMBER_FREE_SCENARIO_ID, StoryEndNextDetailDao.StoryEndNextDetailData.ScenarioId);
		// Works like the story purchase flow but exchanges the chapter item, and it does not
		// remove the not-bought prefs entry on success.
		var showPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"), ()=>{
			if(SessionData.Get<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, FLAG_OFF) == FLAG_ON){
				SessionData.Set(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, FLAG_OFF);
				SessionData.Set(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, FLAG_OFF);
				OnFreeChapterButton();
			}else{
				SessionData.Set(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, FLAG_OFF);
				SessionData.Set(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, FLAG_OFF);
				Show();
			}
		});
		showPopup.GetComponent<ExchangePopup>().ShowPopupExchangeItem(StoryEndNextDetailDao.StoryEndNextDetailData.ChapterExchangeItemId, 0);
	}
	
    public void OnMonthPurchaseButton()
	{
		Debug.Log("==OnMonthPurchaseButton========");
		// When subscription exchange is unavailable, only a message with an OK button is shown;
		// IsSubscriptionMember greys this button but leaves it tappable so this message can
		// appear.
		if(StoryEndNextDetailDao.StoryEndNextDetailData.NoSubscriptionExchangeFlag == FLAG_ON){
			MessagePopup.Format format = new MessagePopup.Format();
			format.SetButton(Message.OK, () =>
			{
				CommonPopupManager.ClosePopup();
			});
			CommonPopupManager.ShowSmallPopupMessage(Message.ShopNoSubscriptionExchange, null, 20, format, false, false, "[0e1438]");
		}else{
			SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopSmallPopup.TAB.SUBSCRIBE);
			// Opens the shop on the subscribe tab. On close, the subscription state is rechecked
			// and the panel rebuilt, since the user may have subscribed.
			CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopSmallPopup"), ()=>
			{
				IsSubscriptionMember();
				Show();
			});
		}
	}

	public void OnFollowBeginnerSetTexture()
	{
		// Opens the same shop popup but on the point tab, then rebuilds the panel when it closes.
		SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.POINT);
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopSmallPopup"), ()=>
		{
			Show();
		});
	}

	private void SetRewardPlayEvent(GameObject obj, int rewardEnablePlayFlag, int exchangeId, int scenarioId, int chapterRewardFlag){
		// NGUI resolves the handler by method name, so renaming OnFollowRewardPlayTexture breaks
		// this binding silently. The parameters are filled by index in the order of that method's
		// signature.
		EventDelegate rewardPlayEvent = new EventDelegate(this, "OnFollowRewardPlayTexture");
		rewardPlayEvent.parameters[0].value = rewardEnablePlayFlag;
		rewardPlayEvent.parameters[1].value = exchangeId;
		rewardPlayEvent.parameters[2].value = scenarioId;
		rewardPlayEvent.parameters[3].value = chapterRewardFlag;
		UIEventTrigger trigger = obj.GetComponent<UIEventTrigger>();
		// Cleared before adding, so repeated SetPanel calls leave exactly one handler instead of
		// stacking them.
		trigger.onClick.Clear();
		trigger.onClick.Add(rewardPlayEvent);
	}

	//報酬獲得演出
	private void OnFollowRewardPlayTexture(int rewardEnablePlayFlag, int exchangeId, int scenarioId, int chapterRewardFlag){
		// Play mode is 3 for a chapter reward and 2 otherwise; the popup's close callback rebuilds
		// this panel through Show.
		int rewardPopupPlayMode = 0;
		
		if(chapterRewardFlag == FLAG_ON){
			rewardPopupPlayMode = 3;
		}else{
			rewardPopupPlayMode = 2;
		}

		var showPopup01 = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/RewardPopup"), ()=>{
			Show();
		});
		showPopup01.GetComponent<RewardStoryPopup>().ShowPopupRewardReleaseItemTypeStory(rewardEnablePlayFlag, rewardPopupPlayMode, 0, exchangeId, scenarioId, ScriptEngine.PlaySetting.E_PlayMode.normal);
	}
	
	//非同期実行問題により、会員ステータス処理が終わってからポップ表示をする仕組みに変更
	private void IsSubscriptionMember(){
		Transform monthPurchaseButton = displayPanel.transform.Find("ButtonObject/MonthPurchaseButton");
		// When subscription exchange is unavailable, a subscriber gets no month button, and a
		// non-subscriber sees it greyed. When it is available, only subscribers are affected. In
		// both cases a subscriber with MemberFreeFlag on is sent straight into the story.
		if(StoryEndNextDetailDao.StoryEndNextDetailData.NoSubscriptionExchangeFlag == FLAG_ON){
			if(0 < UserDao.SubscriptionContinuedMonths){
				//IF 継続課金をしているなら
				//有料会員特典ボタン非活性化
				monthPurchaseButton.gameObject.SetActive(false);
				if(StoryEndNextDetailDao.StoryEndNextDetailData.MemberFreeFlag == FLAG_ON){
					OnFreeChapterButton();
				}
			}else{
				monthPurchaseButton.gameObject.SetActive(true);
				monthPurchaseButton.GetComponent<UISprite>().color = Color.gray;
			}
		}else if(0 < UserDao.SubscriptionContinuedMonths){
			//IF 継続課金をしているなら
			//有料会員特典ボタン非活性化
			monthPurchaseButton.gameObject.SetActive(false);
			if(StoryEndNextDetailDao.StoryEndNextDetailData.MemberFreeFlag == FLAG_ON){
				OnFreeChapterButton();
			}
		}
	}

	/// <summary>
	/// 通常販売時のストーリー購入商品表示＆有功チェック
	/// </summary>
	private void IsNormalSaleStoryPurchas(){
		// A positive BeforePoint marks a normal sale. Example: BeforePoint 300 and Point 200 show
		// 300 struck through, 200 as the price and 100 as the discount.
		if(0 < StoryEndNextDetailDao.StoryEndNextDetailData.BeforePoint){
			Transform storyPurchaseButton = displayPanel.transform.Find("ButtonObject/StoryPurchaseButton");
			storyPurchaseButton.Find("Label").gameObject.SetActive(false);
			storyPurchaseButton.Find("SaleObject").gameObject.SetActive(true);
			storyPurchaseButton.GetComponent<UISprite>().color = new Color(0.81f, 0.32f, 0.59f);
			storyPurchaseButton.Find("SaleObject/AfterPointLabel").GetComponent<UILabel>().text = string.Format(Message.TimeSaleAfterPoint, StoryEndNextDetailDao.StoryEndNextDetailData.Point);
		
			storyPurchaseButton.Find("SaleObject/BeforePointLabel").GetComponent<UILabel>().text = string.Format(Message.TimeSaleBeforePoint, StoryEndNextDetailDao.StoryEndNextDetailData.BeforePoint);
			storyPurchaseButton.Find("SaleObject/DiscountLabel").GetComponent<UILabel>().text  = string.Format(Message.SaleDiscountPoint, StoryEndNextDetailDao.StoryEndNextDetailData.BeforePoint - StoryEndNextDetailDao.StoryEndNextDetailData.Point);
		}
	}

	/// <summary>
	/// セール時間中のストーリー購入商品表示＆有功チェック
	/// </summary>
	private void IsHourOnlyStoryPurchas(){
		if(StoryEndNextDetailDao.StoryEndNextDetailData.TimeSaleFlag){
			//ストーリー購入ボタン表示（セール時間）
			Transform storyPurchaseButton = displayPanel.transform.Find("ButtonObject/StoryPurchaseButton");
			storyPurchaseButton.Find("Label").gameObject.SetActive(false);
			storyPurchaseButton.Find("SaleObject").gameObject.SetActive(true);
			storyPurchaseButton.GetComponent<UISprite>().color = new Color(0.81f, 0.32f, 0.59f);
			storyPurchaseButton.Find("SaleObject/AfterPointLabel").GetComponent<UILabel>().text = string.Format(Message.TimeSaleAfterPoint, StoryEndNextDetailDao.StoryEndNextDetailData.Point);
		
			// A time sale shows SaleBeforePont as the old price and a fixed sale label instead of
			// a computed discount.
			storyPurchaseButton.Find("SaleObject/BeforePointLabel").GetComponent<UILabel>().text = string.Format(Message.TimeSaleBeforePoint, StoryEndNextDetailDao.StoryEndNextDetailData.SaleBeforePont);
			storyPurchaseButton.Find("SaleObject/DiscountLabel").GetComponent<UILabel>().text = Message.TimeSaleLabel;

			//セール時間終了の監視地を設定
			isCheckTime = true;
			// DateTime.Parse throws FormatException on a string it cannot read, and it uses the
			// current culture's date format.
			nowTime = DateTime.Parse(StoryEndNextDetailDao.StoryEndNextDetailData.TimeSaleLimitNow);
			timeLimit = DateTime.Parse(StoryEndNextDetailDao.StoryEndNextDetailData.TimeSaleLimit);
		}
	}

	/// <summary>
	/// ストーリー購入ボタン表示をセール時間から変更する際に使用するメソッド
	/// </summary>
	private void CleanUpTimeSale(){
		Transform purchaseButton = displayPanel.transform.Find("ButtonObject/StoryPurchaseButton");
		// The collider stays disabled until the fade-in finishes, so the button cannot be tapped
		// mid-change. Each call adds another TweenAlpha component.
		purchaseButton.gameObject.GetComponent<BoxCollider>().enabled = false;
		TweenAlpha tween = purchaseButton.gameObject.AddComponent<TweenAlpha>();
		tween.from = 0f;
		tween.to = 1f;
		tween.duration = 0.7f;
		tween.style = UITweener.Style.Once;

		purchaseButton.Find("Label").gameObject.SetActive(true);
		purchaseButton.Find("SaleObject").gameObject.SetActive(false);
		// The button returns to the title colour SetPanel gave it, which is why mTitleDto must
		// still be set.
		purchaseButton.GetComponent<UISprite>().color = mTitleDto.BgColor4;
		EventDelegate.Set(tween.onFinished, () =>
		{
			purchaseButton.gameObject.GetComponent<BoxCollider>().enabled = true;
		});
	}

	private void ChangeFollowBackGroundSizeBoth(){
		// Relies on the parent having a Background child with a DotTile child, plus a ClosePanel
		// sibling.
		Transform background = transform.parent.transform.Find("Background");
		if(!isChangePanel){
			//1人初回のタイミングでのみ取得、NOFOLLOW後も切り替えられる状態で取得し続けてしまうと(従来)初回時の高さの値から総取りするので、縮む処理になります。
			BaseBackGroundSpriteHeight = background.GetComponent<UISprite>().height;
			BaseDotTileSpriteHeight = background.Find("DotTile").GetComponent<UISprite>().height;
			BaseClosePanelLocalPosition = transform.parent.transform.Find("ClosePanel").localPosition;
		}

		// Sets fixed heights, 390 for the background and 360 for the dot tile. Only the close
		// panel's y changes; x and z are kept.
		background.GetComponent<UISprite>().height = changeBackGroundBothSpriteHeight;
		background.transform.Find("DotTile").GetComponent<UISprite>().height = changeDotTileBothSpriteHeight;
		transform.parent.transform.Find("ClosePanel").localPosition = new Vector3(transform.parent.transform.Find("ClosePanel").localPosition.x, changeClosePanelBothTransform, transform.parent.transform.Find("ClosePanel").localPosition.z);
		// Setting this stops later follow changes from capturing already-enlarged values as the
		// base size.
		isChangePanel = true;
	}
	
	private void ChangeFollowBackGroundSize(){
		Transform background = transform.parent.transform.Find("Background");
		if(!isChangePanel){
			//1人初回のタイミングでのみ取得、NOFOLLOW後も切り替えられる状態で取得し続けてしまうと(従来)初回時の高さの値から総取りするので、縮む処理になります。
			BaseBackGroundSpriteHeight = background.GetComponent<UISprite>().height;
			BaseDotTileSpriteHeight = background.Find("DotTile").GetComponent<UISprite>().height;
			BaseClosePanelLocalPosition = transform.parent.transform.Find("ClosePanel").localPosition;
		}
		
		// The smaller follow layout: 360 and 330 high, with the close panel at y 205.
		background.GetComponent<UISprite>().height = changeBackGroundSpriteHeight;
		background.transform.Find("DotTile").GetComponent<UISprite>().height = changeDotTileSpriteHeight;
		transform.parent.transform.Find("ClosePanel").localPosition = new Vector3(transform.parent.transform.Find("ClosePanel").localPosition.x, changeClosePanelTransform, transform.parent.transform.Find("ClosePanel").localPosition.z);
		isChangePanel = true;
	}

	/// <summary>
	/// Restores the values captured on the first enlargement and clears isChangePanel, so the next
	/// enlargement captures the base again.
	/// </summary>
	private void ChangeBaseBackGroundsize(){
		Transform background = transform.parent.transform.Find("Background");

		background.GetComponent<UISprite>().height = BaseBackGroundSpriteHeight;
		background.transform.Find("DotTile").GetComponent<UISprite>().height = BaseDotTileSpriteHeight;
		transform.parent.transform.Find("ClosePanel").localPosition = BaseClosePanelLocalPosition;
		isChangePanel = false;
	}
}
