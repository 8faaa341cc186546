/*
 * Builds and runs the event gacha top screen. Awake reads the chosen gacha id from session data,
 * caches scene objects and wires the header buttons. Start then runs StartTask, which loads the
 * event data through GachaEventTopDao, stores free-gacha dates, lays out the banner, progress
 * meter and play buttons, and starts the scene. The button layout depends on the event's
 * ActiveStatus and, for paid active events, on MultiPlayStatus. Each button gets an EventDelegate
 * naming a handler here with preset parameters. The shared isRedraw flag lets StartTask run again
 * after the member shop closes, rebuilding only the buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using SolteDor;

public class GachaEventTopSceneController : MonoBehaviour {

	/// <summary>
	/// Local positions for the two star sprites, one pair per button state. PlayStarAnimation puts
	/// starPlay at the first of a pair and starPlay1 at the second. ACTIVE uses the Play pair,
	/// COMPLETE uses the Complete pair, and NO_OPEN with ExchangeFlag on uses the Release pair.
	/// </summary>
	private Vector3 starPlayPosition = new Vector3(-85f, 61f, 0f);
	private Vector3 starPlayPosition1 = new Vector3(65f, -8f, 0f);
	private Vector3 starCompletePosition = new Vector3(-85f, 61f, 0f);
	private Vector3 starCompletePosition1 = new Vector3(69f, -8f, 0f);
	private Vector3 starReleasePosition = new Vector3(-87f, 64f, 0f);
	private Vector3 starRelsasePosition1 = new Vector3(71f, 1f, 0f);

	[Header("Header")]
	[SerializeField]
	private GameObject backSceneButton;

	[SerializeField]
	private GameObject returnRoomButton;

	[Header("Infomation")]
	[SerializeField]
	private Transform helpIcon;

	[SerializeField]
	private GameObject lpTextureObject;

	[SerializeField]
	private Transform infoItemButton;

	[SerializeField]
	private Transform infoItemComplete;

	[Header("GachaTexture")]
	[SerializeField]
	private GameObject gachaTexture;

	/// <summary>
	/// FLAG_ON is used both as an on value and as the single-play gacha type. Single-play buttons
	/// pass FLAG_ON as gachaType, which equals GACHA_TYPE.SINGLE (1), so OnGachaPlayButton takes
	/// its single branch.
	/// </summary>
	private const int FLAG_ON = 1;
	private const int FLAG_OFF = 0;
    /// <summary>
    /// Compared with the integer dto.ActiveStatus. DEFAULT has the same value as END (3), so either
    /// name selects the END branch.
    /// </summary>
    public enum GACHA_STATUS { ACTIVE = 0, COMPLETE, NO_OPEN, END, NO_MEMBER, DEFAULT = END }
	/// <summary>
	/// Sent as the first EventDelegate parameter to OnGachaPlayButton. SINGLE starts at 1, so
	/// MULTI_RARE is 2 and MULTI_NORARE is 3.
	/// </summary>
	public enum GACHA_TYPE { SINGLE = 1, MULTI_RARE, MULTI_NORARE }
	/// <summary>
	/// Compared with dto.MultiPlayStatus. NO_DISPLAY (0) keeps the one-button layout even when a
	/// multi play count is set.
	/// </summary>
	public enum MULTI_GACHA_STATUS {NO_DISPLAY = 0, FIX_RARE, NO_FIX_RARE, SHORTAGE_ITEM}

	/// <summary>
	/// Set to true by the close callback of the member-only shop popup before StartTask is rerun.
	/// CreateEventLayout then skips its one-time setup and sendCreateGachaType clears the old click
	/// handlers. StartTask resets the flag instead of calling StartScene.
	/// </summary>
	private bool isRedraw = false;

	private int mGachaId;
	private Transform scrollPanel;
	private GameObject subGachaTexture;
	private GameObject multiGachaTexture;
	private Transform starPlay;
	private Transform starPlay1;
	/// <summary>
	/// Shared by the local play path and the download play path, and each sets isLoop before
	/// calling Play.
	/// </summary>
	private VCSoundUtility.BGMOption option = new VCSoundUtility.BGMOption() { };
	/// <summary>
	/// Set by the completion callback in DownloadBgm when the download reports failure. It is read
	/// after the download to decide whether to play the track.
	/// </summary>
	private bool isDlError = false;

	void Awake(){
		// Registers this scene with the common scene manager and marks MYROOM as the selected
		// footer button.
		CommonSceneManager.AwakeScene(Message.GachaEventTopSceneName, SelectedFooterButtonType.MYROOM, true);

		StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ScreenView, "GachaEventTopScene", string.Empty, string.Empty, string.Empty));
		// Falls back to 0 when the session has no id, and StartTask treats 0 as the error case.
		mGachaId = SessionData.Get<int>(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, 0);

		// These lookups run in Awake, before Start, so sendCreateGachaType can rely on them. If a
		// path is missing, Find returns null and the next member access throws.
		scrollPanel = GameObject.Find("UIRoot/MainCamera/ScrollPanel").transform;
		starPlay = gachaTexture.transform.Find("StarPlay");
		starPlay1 = gachaTexture.transform.Find("StarPlay1");
		subGachaTexture = scrollPanel.Find("SubGachaTexture").gameObject;
		multiGachaTexture = scrollPanel.Find("MultiGachaTexture").gameObject;

		SetBasicObject();
	}

    //共通のレイアウトをセットする
    private void SetBasicObject()
	{
		// ヘッダー部
		backSceneButton.transform.Find("Label").GetComponent<UILabel>().text = Message.GachaEventBackButton;
		// NGUI's EventDelegate finds the target method by its name string. Renaming OnBackButton
		// or OnReturnRoomButton would break the button without a compile error.
		EventDelegate backSceneEd = new EventDelegate(this, "OnBackButton");
		backSceneButton.transform.GetComponent<UIEventTrigger>().onClick.Add(backSceneEd);

		returnRoomButton.transform.Find("Label").GetComponent<UILabel>().text = Message.GachaEventGoRoomButton;
		EventDelegate returnRoomEd = new EventDelegate(this, "OnReturnRoomButton");
		returnRoomButton.transform.GetComponent<UIEventTrigger>().onClick.Add(returnRoomEd);
	}

	void Start()
	{
		StartCoroutine(StartTask());
	}

	/// <summary>
	/// StartTask loads the data, then draws the layout, stores the flags, and either starts the
	/// scene or ends a redraw. OnMemberOnlyGacha also calls it, with isRedraw set.
	/// </summary>
	IEnumerator StartTask()
	{
		if(mGachaId == 0)
		{
			StartCoroutine(CommonSceneManager.ErrorScene());
		}

		// The DAO is read through the static GetMDto afterwards, so this load must finish first.
		// The odds and coupon list used later are also static DAO fields.
		yield return StartCoroutine(GachaEventTopDao.Using(mGachaId));

		// JSON取得
		GachaEventTopDto eventDto = GachaEventTopDao.GetMDto;

		// A null DTO means the load produced no data. The coroutine stops after starting the error
		// scene, so no layout is built.
		if (eventDto == null)
		{
			StartCoroutine(CommonSceneManager.ErrorScene());
			yield break;
		}
        
        // Saves the event's free-gacha start date before the layout is drawn, under a key that
        // includes mGachaId.
        SetFreeGachaStartDate(eventDto);

        // Waits for CreateEventLayout, including its 0.4 second delay, so the buttons exist before
        // the flags are stored and the scene starts.
        yield return StartCoroutine(CreateEventLayout(eventDto));

        // Only ACTIVE and COMPLETE events write the NEW key, and only when it is missing or empty.
        // With mGachaId 12, the key is GACHA_EVENT_LIST_ACTIVE_NEW_12 and the stored value is "1".
        if (eventDto.ActiveStatus == (int)GACHA_STATUS.ACTIVE || eventDto.ActiveStatus == (int)GACHA_STATUS.COMPLETE) {
            // 対象ガシャのキーがなければNewマークを出すためにキーをセットする
            if (!VCPermanentData.HasKeyAndNullOrEmptyCheck(string.Format("GACHA_EVENT_LIST_ACTIVE_NEW_{0}", mGachaId))) {
                VCPermanentData.SetData(string.Format("GACHA_EVENT_LIST_ACTIVE_NEW_{0}", mGachaId), FLAG_ON.ToString());
            }
        }

	    // Runs on both first draw and redraw, so the footer free badge is cleared every time this
	    // screen is built.
	    HideFreeBadge();

        // 再描画時はスタートシーン処理を飛ばす
        if (isRedraw)
		{
			// A redraw leaves the scene already running, so the scene start is skipped and the
			// flag is reset for the next run.
			isRedraw = false;
		}
		else
		{
			StartCoroutine(CommonSceneManager.StartScene());
		}
	}

	// TOP画像部分の表示まで
	IEnumerator CreateEventLayout(GachaEventTopDto dto)
	{
		GachaEventTopDao dao = new GachaEventTopDao();

		// 再描画時はカウント部分以外の処理を飛ばす
		if(!isRedraw)	
		{
			// BGM is started only when the DTO names a file and MyRoomDao.Bgm is not empty.
			// PlaySetBgm also returns on an empty name.
			if(dto.BgmFileName != string.Empty && !string.IsNullOrEmpty(MyRoomDao.Bgm))
			{
				PlaySetBgm(dto.BgmFileName);
			}

			// The texture is assigned only when the lazy loader calls back, so the image can
			// appear after this coroutine has finished.
			lpTextureObject.AddComponent<LazyLoadTexture>().SetUrl(dto.GachaTopImagePath, texture =>
			{
				lpTextureObject.transform.GetComponent<UITexture>().mainTexture = texture;
			});

			// 期間表示
			DateTime oldDate = DateTime.Parse(dto.EndDate);
			lpTextureObject.transform.Find("EventEndDate/Label").GetComponent<UILabel>().text
				= string.Format(Message.GachaEventEndDate,oldDate.Month, oldDate.Day, oldDate.Hour, oldDate.Minute);

			// The end-date label is hidden first, then shown again only while the current local
			// time is at or before the end time.
			lpTextureObject.transform.Find("EventEndDate").gameObject.SetActive(false);
	
			if(DateTime.Now <= oldDate)
			{
				lpTextureObject.transform.Find("EventEndDate").gameObject.SetActive(true);
			}

			// ガシャの遊び方 ヘルプボタン
			EventDelegate helpIconEd = new EventDelegate(this, "OnHelpIcon");
			// parameters[0] fills the url argument of OnHelpIcon. The value is a relative webview
			// path whose query value is encoded.
			helpIconEd.parameters[0].value = string.Format("/webview/help_info.php?tf={0}", EncryptUtility.Encode("gacha_info"));

			helpIcon.transform.GetComponent<UIEventTrigger>().onClick.Add(helpIconEd);

			// ガシャの儀率（アイテムラインナップ）ボタン
			infoItemButton.transform.Find("Label").GetComponent<UILabel>().text = Message.GachaEventItemInfoButton;
			EventDelegate infoItemButtonEd = new EventDelegate(this, "OnItemInfoButton");

			// Each query value goes through EncryptUtility.Encode. The three odds come from static
			// DAO fields filled by GachaEventTopDao.Using.
			infoItemButtonEd.parameters[0].value = 
				string.Format("/webview/gacha_event/gacha_event_common.php?gacha={0}&tf={1}&gacha_image={2}&n={3}&r={4}&sr={5}"
			              , EncryptUtility.Encode(mGachaId.ToString())
			              , EncryptUtility.Encode("gacha_item_info")
			              , EncryptUtility.Encode((dto.BannerImagePath).ToString())
						  , EncryptUtility.Encode(GachaEventTopDao.OddsNormal.ToString())
						  , EncryptUtility.Encode(GachaEventTopDao.OddsRare.ToString())
						  , EncryptUtility.Encode(GachaEventTopDao.OddsSr.ToString()));

			infoItemButton.transform.GetComponent<UIEventTrigger>().onClick.Add(infoItemButtonEd);

			infoItemComplete.transform.Find("Meter/Name/Label").GetComponent<UILabel>().text = Message.GachaEventItemCompleteInfo;

			int getCount = dto.GetCount;
			int maxGetCount = dto.MaxGetCount;

			// イベント達成度表示
			infoItemComplete.transform.Find("Meter/MeterNumber/GetLabel").GetComponent<UILabel>().text = getCount.ToString();
			infoItemComplete.transform.Find("Meter/MeterNumber/MaxLabel").GetComponent<UILabel>().text
				= string.Format(Message.GachaEventItemCompleteNumber, maxGetCount.ToString());

			// 達成度ゲージ
			UISprite completeBar = infoItemComplete.transform.Find("Meter/ProgressBar").GetComponent<UISprite>();
			// Float division gives the gauge fill. For example, 3 of 10 gives 0.3. When
			// maxGetCount is 0, float division gives infinity or NaN rather than throwing.
			completeBar.fillAmount = (float)getCount / (float)maxGetCount;

			// アイテムボタン
			infoItemComplete.transform.Find("GetItemList/Label").GetComponent<UILabel>().text = Message.GachaEventGetItemList;
			EventDelegate infoItemCompleteEd = new EventDelegate(this, "OnInfoItemComplete");
            
			infoItemComplete.transform.Find("GetItemList").GetComponent<UIEventTrigger>().onClick.Add(infoItemCompleteEd);
			
			// スターアニメーション
			StartCoroutine(
				PlayDelayStarAnimation(
					0.5f
					, () =>
						{
							scrollPanel.Find("Background/CoverStarSpriteLeft").GetComponent<TweenAlpha>().enabled = true;
						}
				)
			);
		}

		// Runs on both first draw and redraw, so the play buttons always reflect the latest DTO.
		sendCreateGachaType(dto);

		// 再描画時の後処理が走る前にレイアウトを描画する為のカウントダウン
		yield return new WaitForSeconds(0.4f);
	}

	public void OnInfoItemComplete()
	{
		showItemListScene();
	}

	private void showItemListScene()
	{
		StartCoroutine(CommonSceneManager.LoadScene (SceneName.GachaEventItemListScene));
	}

	/// <summary>
	/// Picks one layout for the play button area from ActiveStatus and binds the click handlers for
	/// it. It then loads the chosen button image into both the main and the sub texture.
	/// </summary>
	private void sendCreateGachaType (GachaEventTopDto dto)
	{
		string path = string.Empty;
		string multiGachaPath = string.Empty;
		// Starts at 1 for single play. The FIX_RARE and NO_FIX_RARE cases overwrite it with
		// multiNumber before binding the multi button.
		int GACHA_PLAY_NUMBER = 1;

		UILabel gachaLabel = gachaTexture.transform.Find("Label").GetComponent<UILabel>();
		UILabel subGachaLabel = subGachaTexture.transform.Find("Label").GetComponent<UILabel>();
		UILabel multiGachaLabel = multiGachaTexture.transform.Find("Label").GetComponent<UILabel>();
		UILabel rareLabel = multiGachaTexture.transform.Find("RareLabel").GetComponent<UILabel>();
		UILabel discountLabel = multiGachaTexture.transform.Find("DiscountLabel").GetComponent<UILabel>();

		GameObject gachaCaption = gachaTexture.transform.Find("GachaCaption/GachaBackGround").gameObject;
		UILabel gachaCaptionLabel = gachaCaption.transform.Find("Label").GetComponent<UILabel>();

		GameObject subGachaCaption = subGachaTexture.transform.Find("GachaCaption/GachaBackGround").gameObject;
		UILabel subGachaCaptionLabel = subGachaCaption.transform.Find("Label").GetComponent<UILabel>();

		GameObject multiGachaCaption = multiGachaTexture.transform.Find("GachaCaption/GachaBackGround").gameObject;
		UILabel multiGachaCaptionLabel = multiGachaCaption.transform.Find("Label").GetComponent<UILabel>();

		GameObject releaseGachaCaption = gachaTexture.transform.Find("GachaCaption/ReleaseBackGround").gameObject;
		UILabel releaseGachaCaptionLabel = releaseGachaCaption.transform.Find("Label").GetComponent<UILabel>();

		// All captions and both stars are hidden first, so only the elements the chosen branch
		// turns on remain visible. This matters most on a redraw.
		gachaCaption.SetActive(false);
		subGachaCaption.SetActive(false);
		multiGachaCaption.SetActive(false);
		releaseGachaCaption.SetActive(false);
		starPlay.gameObject.SetActive(false);
		starPlay1.gameObject.SetActive(false);

		// 再描画時：OnGachaPlayずらしなどのリセット
		if(isRedraw)
		{
			gachaTexture.transform.GetComponent<UIEventTrigger>().onClick.Clear();
			subGachaTexture.transform.GetComponent<UIEventTrigger>().onClick.Clear();
			multiGachaTexture.transform.GetComponent<UIEventTrigger>().onClick.Clear();
		}

		// ACTIVE_STATUS
		if (dto.ActiveStatus == (int)GACHA_STATUS.ACTIVE)
		{
			// Stays at 0 for free play, so the caption shows a cost of zero hearts.
			int exchangeHeartNumber = 0;
			path = MasterDao.SetPathUrl("common/gacha/common/gacha_event_btn_play.png", MasterDao.KEY.common, MasterDao.SUB_KEY.weekly);
			gachaLabel.gameObject.SetActive(false);
			PlayStarAnimation(starPlayPosition, starPlayPosition1);

			if(dto.FreePlayFlag == true)
			{
				// 無料ガシャの場合

				gachaTexture.transform.Find("FreeGachaObjectEn/DiscountLabel").GetComponent<UILabel>().text
					= string.Format(Message.GachaEventDiscountFreePlay, dto.FreePlayCount.ToString());

				gachaTexture.transform.Find("FreeGachaObjectEn").gameObject.SetActive(true);
				gachaCaptionLabel.text = string.Format(Message.GachaEventGachaUseHeart, exchangeHeartNumber.ToString());

				EventDelegate gachaPlayEd = new EventDelegate(this, "OnGachaPlayButton");
				gachaPlayEd.parameters[0].value = FLAG_ON;
				gachaPlayEd.parameters[1].value = GACHA_PLAY_NUMBER;
				gachaTexture.transform.GetComponent<UIEventTrigger>().onClick.Add(gachaPlayEd);

				gachaTexture.GetComponent<TweenPosition>().enabled = true;
				gachaCaption.SetActive(true);
			}
			else
			{
				// 無料ガシャではない場合
				exchangeHeartNumber = dto.ExchangeHeartNumber;
				// ガシャが連ガシャの場合
				if(dto.MultiPlayStatus != (int)MULTI_GACHA_STATUS.NO_DISPLAY && dto.MultiPlayNumber != 0)
				{
					int exchangeMultiHeartNumber = 0;
					int multiNumber = dto.MultiPlayNumber;
					// The total multi cost is the single cost times the count. For example, 30
					// hearts times 10 plays is 300.
					exchangeMultiHeartNumber = exchangeHeartNumber * multiNumber;

					// The main texture is hidden. The sub texture becomes the single-play button
					// and the multi texture the multi-play button beside it.
					gachaTexture.gameObject.SetActive(false);
					subGachaTexture.gameObject.SetActive(true);

					// 一回遊べるハートの表示
					subGachaCaption.gameObject.SetActive(true);
					subGachaCaptionLabel.text = string.Format(Message.GachaEventGachaUseHeart, exchangeHeartNumber.ToString());

					// 1回遊べる場合のOnGachaPlayボタン
					EventDelegate oneGachaPlayEd = new EventDelegate(this, "OnGachaPlayButton");
					oneGachaPlayEd.parameters[0].value = FLAG_ON;
					oneGachaPlayEd.parameters[1].value = GACHA_PLAY_NUMBER;
					subGachaTexture.transform.GetComponent<UIEventTrigger>().onClick.Add(oneGachaPlayEd);
					subGachaTexture.GetComponent<TweenPosition>().enabled = false;

					// クーポンがある場合のバルーン表示
					if(GachaEventTopDao.GachaCouponList.Count > 0)
					{
						subGachaTexture.transform.Find("CouponBalloon").gameObject.SetActive(true);
						subGachaTexture.transform.Find("CouponBalloon/Label").GetComponent<UILabel>().text = Message.GachaEventCouponBalloon;
					}
				
					multiGachaTexture.gameObject.SetActive(true);
				
					// ガシャのステータスによって変わる処理
					switch (dto.MultiPlayStatus) 
					{
						// Fixed rare case: shows the guaranteed rare count, the play count and the
						// total cost, and binds the multi button as MULTI_RARE.
						case (int)MULTI_GACHA_STATUS.FIX_RARE:
						// レアが決まっている場合のレイアウト
						int definitRareNumber = dto.DefiniteRareNumber;
	
						rareLabel.gameObject.SetActive(true);
						rareLabel.text = string.Format(Message.GachaEventMultiGachaRare, definitRareNumber.ToString());
						multiGachaLabel.gameObject.SetActive(true);
						multiGachaLabel.text = string.Format(Message.GachaEventMultiGachaNumber, multiNumber.ToString());

						multiGachaCaption.gameObject.SetActive(true);
						multiGachaCaptionLabel.text = string.Format(Message.GachaEventGachaUseHeart, exchangeMultiHeartNumber.ToString());

						GACHA_PLAY_NUMBER = multiNumber;

						// 10連回すボタンのイベント発生
						EventDelegate multiGachaPlayEd = new EventDelegate(this, "OnGachaPlayButton");
						multiGachaPlayEd.parameters[0].value = (int)GACHA_TYPE.MULTI_RARE;
						multiGachaPlayEd.parameters[1].value = GACHA_PLAY_NUMBER;
						multiGachaTexture.transform.GetComponent<UIEventTrigger>().onClick.Add(multiGachaPlayEd);

						// レイアウト描画
						multiGachaPath = MasterDao.SetPathUrl("common/gacha/common/gacha_event_btn_multi_play_fix.png", MasterDao.KEY.common, MasterDao.SUB_KEY.weekly);
						multiGachaTexture.AddComponent<LazyLoadTexture>().SetUrl(multiGachaPath, texture =>
						{
							multiGachaTexture.transform.GetComponent<UITexture>().mainTexture = texture;
						});

						multiGachaTexture.GetComponent<TweenPosition>().enabled = true;
						scrollPanel.Find("Background").gameObject.SetActive(false);
						scrollPanel.Find("MultiBackground").gameObject.SetActive(true);
						break;



						// Same as the fixed rare case, but with no rare label and the button bound
						// as MULTI_NORARE.
						case (int)MULTI_GACHA_STATUS.NO_FIX_RARE:
						// レアが決まっていない場合のレイアウト
						multiGachaLabel.gameObject.SetActive(true);
						multiGachaLabel.text = string.Format(Message.GachaEventMultiGachaNumber, multiNumber.ToString());

						multiGachaCaption.gameObject.SetActive(true);
						multiGachaCaptionLabel.text = string.Format(Message.GachaEventGachaUseHeart, exchangeMultiHeartNumber.ToString());

						GACHA_PLAY_NUMBER = multiNumber;
						
						// 10連回すボタンのイベント発生
						EventDelegate multiGachaPlayEd1 = new EventDelegate(this, "OnGachaPlayButton");
						multiGachaPlayEd1.parameters[0].value = (int)GACHA_TYPE.MULTI_NORARE;
						multiGachaPlayEd1.parameters[1].value = GACHA_PLAY_NUMBER;
						multiGachaTexture.transform.GetComponent<UIEventTrigger>().onClick.Add(multiGachaPlayEd1);

						// レイアウト描画
						multiGachaPath = MasterDao.SetPathUrl("common/gacha/common/gacha_event_btn_multi_play.png", MasterDao.KEY.common, MasterDao.SUB_KEY.weekly);
						multiGachaTexture.AddComponent<LazyLoadTexture>().SetUrl(multiGachaPath, texture =>
						{
							multiGachaTexture.transform.GetComponent<UITexture>().mainTexture = texture;
						});

						multiGachaTexture.GetComponent<TweenPosition>().enabled = true;
						scrollPanel.Find("Background").gameObject.SetActive(false);
						scrollPanel.Find("MultiBackground").gameObject.SetActive(true);
						break;



						// No handler is added to multiGachaTexture here, so only the single-play
						// button on subGachaTexture responds. The tween also moves from the multi
						// button to the sub button.
						case (int)MULTI_GACHA_STATUS.SHORTAGE_ITEM:
						// 連ガシャ100回遊べない場合のレイアウト：回遊べるガシャボタンだけ表示
						discountLabel.gameObject.SetActive(true);
						discountLabel.text = string.Format(Message.GachaEventNoMultiGacha);
						
						multiGachaPath = MasterDao.SetPathUrl("common/gacha/common/gacha_event_btn_unable.png", MasterDao.KEY.common, MasterDao.SUB_KEY.weekly);
						multiGachaTexture.AddComponent<LazyLoadTexture>().SetUrl(multiGachaPath, texture =>
						{
							multiGachaTexture.transform.GetComponent<UITexture>().mainTexture = texture;
						});

						multiGachaTexture.GetComponent<TweenPosition>().enabled = false;
						subGachaTexture.GetComponent<TweenPosition>().enabled = true;
						scrollPanel.Find("Background").gameObject.SetActive(false);
						scrollPanel.Find("MultiBackground").gameObject.SetActive(true);
						break;
						
					}
				}
				// 連ガシャではない場合
				else
				{
					// Paid single play without a multi option: the caption shows the heart cost
					// and the main texture carries the single-play handler.
					gachaCaptionLabel.text = string.Format(Message.GachaEventGachaUseHeart, exchangeHeartNumber.ToString());

					EventDelegate gachaPlayEd = new EventDelegate(this, "OnGachaPlayButton");
					gachaPlayEd.parameters[0].value = FLAG_ON;
					gachaPlayEd.parameters[1].value = GACHA_PLAY_NUMBER;
					gachaTexture.transform.GetComponent<UIEventTrigger>().onClick.Add(gachaPlayEd);

					// クーポンがある場合のバルーン表示
					if(GachaEventTopDao.GachaCouponList.Count > 0)
					{
						gachaTexture.transform.Find("CouponBalloon").gameObject.SetActive(true);
						gachaTexture.transform.Find("CouponBalloon/Label").GetComponent<UILabel>().text = Message.GachaEventCouponBalloon;
					}

					gachaTexture.GetComponent<TweenPosition>().enabled = true;
					gachaCaption.SetActive(true);
				}
			}
		}

		// COMPLETE_STATUS
		else if (dto.ActiveStatus == (int)GACHA_STATUS.COMPLETE)
		{
			gachaLabel.gameObject.SetActive(false);
			path = MasterDao.SetPathUrl("common/gacha/common/gacha_event_btn_complete.png", MasterDao.KEY.common, MasterDao.SUB_KEY.weekly);
			PlayStarAnimation(starCompletePosition, starCompletePosition1);

			gachaTexture.GetComponent<TweenPosition>().enabled = true;
		}

		// NO_OPEN_STATUS
		else if (dto.ActiveStatus == (int)GACHA_STATUS.NO_OPEN)
		{
			// When ExchangeFlag equals FLAG_ON, the event can be unlocked with points. Otherwise
			// it is shown as ended, the same as END.
			if(dto.ExchangeFlag == FLAG_ON)
			{
				gachaLabel.gameObject.SetActive(false);
				path = MasterDao.SetPathUrl("common/gacha/common/gacha_event_btn_release.png", MasterDao.KEY.common, MasterDao.SUB_KEY.weekly);
				PlayStarAnimation(starReleasePosition, starRelsasePosition1);

				gachaTexture.GetComponent<TweenPosition>().enabled = true;

				// カケラ交換ボタンの表示
				releaseGachaCaptionLabel.text = string.Format(Message.GachaEventReleaseGachaPoint, dto.BackNumberReleasePoint);
				EventDelegate gachaPlayEd = new EventDelegate(this, "OnReleaseGacha");
				// The parameter order matches the OnReleaseGacha signature: points, banner path,
				// then title.
				gachaPlayEd.parameters[0].value = dto.BackNumberReleasePoint;
				gachaPlayEd.parameters[1].value = dto.BannerImagePath;
				gachaPlayEd.parameters[2].value = dto.Title;
				gachaTexture.transform.GetComponent<UIEventTrigger>().onClick.Add(gachaPlayEd);

				releaseGachaCaption.SetActive(true);
			}
			else
			{
				gachaLabel.text = Message.GachaEventGachaEnd;

				// ガシャが終了してる場合
				gachaLabel.gameObject.SetActive(true);
				path = MasterDao.SetPathUrl("common/gacha/common/gacha_event_btn_unable.png", MasterDao.KEY.common, MasterDao.SUB_KEY.weekly);

				gachaTexture.GetComponent<TweenPosition>().enabled = false;
			}
		}

		// STATUS: END
		else if (dto.ActiveStatus == (int)GACHA_STATUS.END)
		{
			gachaLabel.text = Message.GachaEventGachaEnd;

			// ガシャが終了してる場合
			gachaLabel.gameObject.SetActive(true);
			path = MasterDao.SetPathUrl("common/gacha/common/gacha_event_btn_unable.png", MasterDao.KEY.common, MasterDao.SUB_KEY.weekly);

			gachaTexture.GetComponent<TweenPosition>().enabled = false;
		}

		// STATUS: NO_MEMBER
		else if (dto.ActiveStatus == (int)GACHA_STATUS.NO_MEMBER)
		{
			gachaLabel.text = Message.GachaEventGachaOnlyMember;

			// ガシャがメンバー限定の場合
			gachaLabel.gameObject.SetActive(true);
			path = MasterDao.SetPathUrl("common/gacha/common/gacha_event_btn_unable.png", MasterDao.KEY.common, MasterDao.SUB_KEY.weekly);

			gachaTexture.GetComponent<TweenPosition>().enabled = false;

			// メンバー登録に関するプラス発生
			EventDelegate memberGachaPlayEd = new EventDelegate(this, "OnMemberOnlyGacha");
			// The handlers are cleared here even on first draw, so the member-only handler is the
			// only one attached to the button.
			gachaTexture.transform.GetComponent<UIEventTrigger>().onClick.Clear();
			gachaTexture.transform.GetComponent<UIEventTrigger>().onClick.Add(memberGachaPlayEd);
		}

		// The same image goes to both textures. In the multi layout, the sub texture therefore
		// shows the single-play image.
		if(path != null)
		{
			gachaTexture.AddComponent<LazyLoadTexture>().SetUrl(path, texture =>
			{
				gachaTexture.transform.GetComponent<UITexture>().mainTexture = texture;
			});

			subGachaTexture.AddComponent<LazyLoadTexture>().SetUrl(path, texture =>
			{
				subGachaTexture.transform.GetComponent<UITexture>().mainTexture = texture;
			});
		}
	}

	/// <summary>
	/// Places and shows both stars right away, then plays the Animation on starPlay1 half a second
	/// later.
	/// </summary>
	private void PlayStarAnimation(Vector3 positionLeft, Vector3 positionRight)
	{
		starPlay.localPosition = positionLeft;
		starPlay1.localPosition = positionRight;
		starPlay.gameObject.SetActive(true);
		starPlay1.gameObject.SetActive(true);

		StartCoroutine(
			PlayDelayStarAnimation(
				0.5f
				, () => 
					{
						starPlay1.GetComponent<Animation>().Play();
						return;
					}
			)
		);
	}

	/// <summary>
	/// Waits the given number of seconds and then runs the action. It must be started with
	/// StartCoroutine to have any effect.
	/// </summary>
	private IEnumerator PlayDelayStarAnimation(float waitTime, System.Action action)
	{
		yield return new WaitForSeconds(waitTime);
		action();
	}

	// ガシャ側のイベント設定用
	public void OnGachaPlayButton(int gachaType, int gachaPlayNumber)
	{
		// Reads the DTO again at click time instead of capturing it when the layout was built.
		GachaEventTopDto dto = GachaEventTopDao.GetMDto;
		if(dto != null)
		{
			// Converts the bool to 1 or 0 so it can be compared with FLAG_ON and FLAG_OFF.
			int FREE_FLAG = Convert.ToInt32(dto.FreePlayFlag);
			int gachaSeriesId = mGachaId;

			// Free play costs nothing in either mode. Otherwise the multi cost is the single cost
			// times MultiPlayNumber.
			int exchangeHeartNumber = (FREE_FLAG == FLAG_ON) ? 0 : dto.ExchangeHeartNumber;
			int exchangeMultiHeartNumber = (FREE_FLAG == FLAG_ON) ? 0 : dto.ExchangeHeartNumber * dto.MultiPlayNumber;

			// 1回のみ
			if (gachaType == (int)GACHA_TYPE.SINGLE)
			{
				// クーポンが持てるガシャはクーポンを使うか否かの表示する
				if (GachaEventTopDao.GachaCouponList.Count > 0 && FREE_FLAG == FLAG_OFF)
				{
					MessagePopup.Format yesNoPopupFormat = new MessagePopup.Format();
					yesNoPopupFormat.SetButton (Message.Yes, () =>
						{
							CommonPopupManager.ClosePopup();
							var popupObj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CouponGachaListPopup"), null);
							// Opens the coupon list for this gacha series and type. Choosing No
							// falls through to a normal single play.
							popupObj.GetComponent<CouponGachaListPopup>().SetLayout(gachaSeriesId, gachaType);
						}
						, Message.No, () => 
						{
							CommonPopupManager.ClosePopup();
							singleGachaPlay(exchangeHeartNumber, gachaSeriesId, gachaType, gachaPlayNumber, dto);
						}
					);

					CommonPopupManager.ShowSmallPopupMessage
					(Message.CouponExchangeMessage, null, 20, yesNoPopupFormat, false, false, "[0e1438]");
				}
				else
				{
					singleGachaPlay(exchangeHeartNumber, gachaSeriesId, gachaType, gachaPlayNumber, dto);
				}
			}
			// 多操作
			if (gachaType == (int)GACHA_TYPE.MULTI_RARE || gachaType == (int)GACHA_TYPE.MULTI_NORARE)
			{
				multiGachaPlay(exchangeMultiHeartNumber, gachaSeriesId, gachaType, gachaPlayNumber, dto);
			}
		}
	}

	// 1ガシャプレイ処理
	private void singleGachaPlay(int exchangeHeartNumber, int gachaSeriesId, int gachaType, int gachaPlayNumber, GachaEventTopDto dto)
	{
		// A balance equal to the cost is enough. For example, 30 hearts against a cost of 30 opens
		// the exchange popup.
		if(UserDao.Heart >= exchangeHeartNumber)
		{
			GameObject obj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaPlayExchangePopup"), null);
			obj.GetComponent<GachaPlayExchangePopup>().ShowPopup(gachaSeriesId, gachaType, gachaPlayNumber, exchangeHeartNumber);
		}
		else
		{
			string errorNotice = string.Format(Message.GachaEventLackHeart, exchangeHeartNumber, UserDao.Heart);
			MessagePopup.Format yesNoPopupFormat = new MessagePopup.Format();
			yesNoPopupFormat.SetButton (Message.Yes, () =>
				{
					CommonPopupManager.ClosePopup();
					SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.HEART);

					// When the shop closes, OnGachaPlayButton is called again with the same
					// arguments, so the heart check repeats after a purchase.
					// BeginnerSetHeartStatusFlag on the captured DTO is cleared first.
					CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"), () =>
						{
							if(dto.BeginnerSetHeartStatusFlag)
							{
								dto.BeginnerSetHeartStatusFlag = false;
							}

							OnGachaPlayButton(gachaType, gachaPlayNumber);
						}
				    );
				}
				, Message.Close, () => 
				{
					CommonPopupManager.ClosePopup();
				}
			);
			CommonPopupManager.ShowSmallPopupMessage
			(errorNotice, null, 20, yesNoPopupFormat, false, dto.BeginnerSetHeartStatusFlag, "[0e1438]");
		}
	}

	// 連ガシャプレイ処理
	private void multiGachaPlay(int exchangeMultiHeartNumber, int gachaSeriesId, int gachaType, int gachaPlayNumber, GachaEventTopDto dto)
	{
		// Same flow as singleGachaPlay, but it uses the multi cost and has no coupon step.
		if(UserDao.Heart >= exchangeMultiHeartNumber)
		{
			GameObject obj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaPlayExchangePopup"), null);
			obj.GetComponent<GachaPlayExchangePopup>().ShowPopup(gachaSeriesId, gachaType, gachaPlayNumber, exchangeMultiHeartNumber);
		}
		else
		{
			string errorNotice = string.Format(Message.GachaEventLackHeart, exchangeMultiHeartNumber, UserDao.Heart);
			MessagePopup.Format yesNoPopupFormat = new MessagePopup.Format();
			yesNoPopupFormat.SetButton (Message.Yes, () =>
				{
					CommonPopupManager.ClosePopup();
					SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.HEART);

					CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"), () =>
						{
							if(dto.BeginnerSetHeartStatusFlag)
							{
								dto.BeginnerSetHeartStatusFlag = false;
							}

							OnGachaPlayButton(gachaType, gachaPlayNumber);
						}
				    );
				}
				, Message.Close, () => 
				{
					CommonPopupManager.ClosePopup();
				}
			);
			CommonPopupManager.ShowSmallPopupMessage
			(errorNotice, null, 20, yesNoPopupFormat, false, dto.BeginnerSetHeartStatusFlag, "[0e1438]");
		}
	}

    // ガシャ引換え
    private void OnReleaseGacha(int backNumberReleasePoint, string bannerImageUrl, string gachaSeriesTitle)
	{
		// Opens the unlock popup and passes the current gacha id with the values bound to the
		// button.
		var popupObj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaEventReleasePopup"), () => {Debug.Log("POPUP CLOSE"); });

		popupObj.GetComponent<GachaEventReleasePopup>().ShowGachaEventReleasePopup
			(mGachaId, backNumberReleasePoint, bannerImageUrl, gachaSeriesTitle);
	}

	// メンバー限定ガシャのイベント処理
	private void OnMemberOnlyGacha()
	{
		// Opens the shop on the subscription tab. On close, StartTask reruns as a redraw, so any
		// status change is picked up and the buttons are rebuilt.
		SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.SUBSCRIBE);
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"), () => 
		{
				isRedraw = true;
				StartCoroutine(StartTask());
		});
	}

	// 商品を表示するシーンへ
	public void onEventBanner()
	{
		ShowGetEventItemScene();
	}

	private void ShowGetEventItemScene()
	{
		StartCoroutine(CommonSceneManager.LoadScene (SceneName.GachaEventItemListScene));
	}

	// 自室へ戻るボタン
	public void OnReturnRoomButton()
	{
		ShowMyRoomScene();
	}
	
	// 自室を表示するシーンへ
	private void ShowMyRoomScene()
	{
		StartCoroutine(CommonSceneManager.LoadScene (SceneName.MyRoomScene));
	}

	// 遊び方ヘルプアイコン
	public void OnHelpIcon(string url)
	{
		OpenWebviewPopup(url);
	}

	// アイテムラインナップのWebview表示
	public void OnItemInfoButton(string url)
	{
		OpenWebviewPopup(url);
	}

	public void OpenWebviewPopup(string url)
	{
		GameObject webViewPop = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
		webViewPop.GetComponent<WebViewPopup>().SetUrl(url);
	}

	// ガシャリストへ戻るボタン
	public void OnBackButton()
	{
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventListScene));
	}

    // フッターの無料ガシャバッジを未表示にする
    void HideFreeBadge()
    {
        // The date stays null when the home start date is empty. It is stored as a string under a
        // fixed key, and the footer free flag in the session is cleared.
        DateTime? tmp = null;
        if(!String.IsNullOrEmpty(HomeDao.FreeGachaStartDate))
        {
            tmp = DateTime.Parse(HomeDao.FreeGachaStartDate);
        }

        VCPermanentData.SetData(Message.FreeGachaStartDateKey, tmp.ToString());
        SessionData.Set<bool>(SessionDataKey.FOOTER_GACHA_FREE_FLAG, false);
    }

    void SetFreeGachaStartDate(GachaEventTopDto eventDto)
    {
        DateTime? tmp = null;
        if (!String.IsNullOrEmpty(eventDto.FreeGachaStartDate))
        {
            tmp = DateTime.Parse(eventDto.FreeGachaStartDate);
        }
        // The key joins GachaEventListKey and mGachaId with an underscore, so each gacha id keeps
        // its own stored date.
        VCPermanentData.SetData(string.Format("{0}_{1}",Message.GachaEventListKey, mGachaId), tmp.ToString());
    }

    private void PlaySetBgm(string bgmurl)
	{
		if (String.IsNullOrEmpty(bgmurl))
        {
            return;
        }
		
		LocalBgmPlay(bgmurl);
	}
	
	// ダウンロード済みのファイルならLocalから再生する
	public void LocalBgmPlay(string bgmurl)
	{
		// Drops any query string by splitting at "?". For example, "bgm/a.mp3?v=2" gives
		// bgmList[0] = "bgm/a.mp3".
		List<string> bgmList = StringUtility.StringToList(bgmurl, "?");
		// The relative path puts the MyRoom cache folder in front, and the full path adds the
		// persistent data root, Audio and the BGM type folders.
		string localUrlPath = FileUtility.CACHE_TYPE.MyRoom + "/" + bgmList[0];
		string localFullpath = VCPlugin.GetPersistentDataPath() + "/" + "Audio" + "/" + VCSoundUtility.SoundType.BGM + "/" + localUrlPath;
		
		// 対象の音声ファイルが存在しているか
		if (File.Exists(localFullpath))
		{
			option.isLoop = true;
			// Play receives the cache-relative path, not the full path. DownloadBgm uses the same
			// form after a download.
			VCSoundUtility.Play(localUrlPath, VCSoundUtility.SoundType.BGM, option);
			VCSoundUtility.SetVolume(VCSoundUtility.SoundType.BGM, 0.3f);
		}
		else
		{
			// Checks only that a remote URL can be built. DownloadBgm builds the same URL again.
			string url = MasterDao.SetPathUrl(bgmList[0], MasterDao.KEY.none, MasterDao.SUB_KEY.none);
			if (String.IsNullOrEmpty(url))
            {
                return;
            }
			
			StartCoroutine(DownloadBgm(bgmList[0], localFullpath));
		}
	}

	// Bgmを差し替える処理
	// localPath はそのまま内部のローカルパス
	public IEnumerator DownloadBgm(string bgmurl, string fullPath)
	{
        // Downloads the file to fullPath, then plays it from its cache-relative path if no failure
        // was reported.
        string url = MasterDao.SetPathUrl(bgmurl, MasterDao.KEY.none, MasterDao.SUB_KEY.none);
		string bgmPath = FileUtility.CACHE_TYPE.MyRoom + "/" + bgmurl;

		IEnumerator process = CommonWebRequest.Download(url, fullPath, result => 
		                             {
					                         	if(!result)
												{
													isDlError = true;
												}
				                             }, true);
		// Steps the download enumerator by hand, yielding one frame per step. Each value the
		// download yields is discarded rather than handed to Unity.
		while (process.MoveNext())
		{
			yield return null;
		}

		// Adds a short pause after the download loop ends, before the file is played.
		yield return new WaitForSeconds(0.5f);

		if(!isDlError)
		{
			option.isLoop = true;
			VCSoundUtility.Play(bgmPath, VCSoundUtility.SoundType.BGM, option);
			VCSoundUtility.SetVolume(VCSoundUtility.SoundType.BGM, 0.3f);
		}
	}
}
