/*
 * Drives the "My Page" screen: it wires up the scene's buttons, shows the NEW and sale badges, and
 * opens the popups, web views and scenes those buttons lead to. Awake looks up fixed child paths
 * under ScrollPanel, stores them in static fields, and fills the label text. Start then runs
 * StartTask, which waits for MyPageDao.Using and afterwards reads MyPageDao and HomeDao values to
 * set badges and layout. Badge state is remembered between visits through VCPermanentData keys
 * that the button handlers update. Update polls UserDao.SaleFlag every frame and redraws the sale
 * badge whenever it changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// マイページ画面のマイページ画面コントローラ
/// </summary>
public class MyPageSceneController : MonoBehaviour {

    /// <summary>
    /// Banner object set in the Inspector; it stays transparent until SetBanner gets a texture for
    /// it.
    /// </summary>
    [SerializeField]
    private GameObject vlink_banner; //vlinkバナー

    /// <summary>
    /// Stays null until SetBanner has waited for StartAd, so OnTapBanner ignores taps made before
    /// then.
    /// </summary>
    private VCVLinkBanner banner;
    public UITexture iconTexture;
    /// <summary>スクロールパネル</summary>
    public static GameObject scrollPanel;

    /// <summary>
    /// These statics are assigned in Awake and replaced on each scene load; Unity does not
    /// serialize them.
    /// </summary>
    [NonSerialized]
    public static GameObject mSideGridButton;
    [NonSerialized]
    public static GameObject mHeightGridButton;

    [NonSerialized]
    public static GameObject mSaleButtonShop;
    [NonSerialized]
    public static GameObject mNewButtonNews;
    [NonSerialized]
    public static GameObject mNewButtonEnquete;
    [NonSerialized]
    public static GameObject mNewButtonCampaign;
    [NonSerialized]
    public static GameObject mLinkButton;
    [NonSerialized]
    public static GameObject mNewButtonIcon;
    [NonSerialized]
    public static GameObject mNewButtonIconBallon;

    /// <summary>初期化時のサーバお知らせフラグ退避用</summary>
    private Boolean mSaleFlag = false;
    /// <summary>ニックネーム</summary>
    private string mNickName;

    private string uLimitTime;

    /// <summary>
    ///  初回起動処理
    /// </summary>
    private void Awake()
    {
        // シーンの初期化処理を実行
        CommonSceneManager.AwakeScene(Message.MyPageSceneName, SelectedFooterButtonType.MYPAGE, useCloseMovieButton: true);

        // Logs the screen-view event without waiting for it, so scene setup goes on while the
        // request runs.
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ScreenView, "MyPageScene", string.Empty, string.Empty, string.Empty));

        //★シーン開始時の処理
        scrollPanel = GameObject.Find("UIRoot/MainCamera/ScrollPanel").gameObject;

        // Every Find below relies on this exact child hierarchy; if a path is missing, Find
        // returns null and the .gameObject access throws.
        mSideGridButton = scrollPanel.transform.Find("BlockButton/SideGrid").gameObject;
        mHeightGridButton = scrollPanel.transform.Find("Button/HeightGrid").gameObject;

        // The sale marker on the shop button; SetSale and Update keep it in step with
        // UserDao.SaleFlag.
        mSaleButtonShop = scrollPanel.transform.Find("TopButton/ShopButton/Sale").gameObject;

        // Each side-grid button has a child named New that StartTask shows or hides by comparing
        // dates.
        mNewButtonNews = mSideGridButton.transform.Find("NewsTopics/New").gameObject;
        mNewButtonEnquete = mSideGridButton.transform.Find("Enquete/New").gameObject;
        mNewButtonCampaign = mSideGridButton.transform.Find("Campaign/New").gameObject;

        mLinkButton = scrollPanel.transform.Find("Link").gameObject;

        // Profile has two markers, a plain NEW badge and a balloon; StartTask shows at most one of
        // them.
        mNewButtonIcon = mSideGridButton.transform.Find("Profile/New").gameObject;
        mNewButtonIconBallon = mSideGridButton.transform.Find("Profile/Ballon").gameObject;

        //★文言
        scrollPanel.transform.Find("TopButton/ShopButton/Label").GetComponent<UILabel>().text = Message.Shop;
        scrollPanel.transform.Find("TopButton/HistoryButton/Label").GetComponent<UILabel>().text = Message.History;
        mSideGridButton.transform.Find("Enquete/Label").GetComponent<UILabel>().text = Message.Enquete;
        mSideGridButton.transform.Find("Schedule/Label").GetComponent<UILabel>().text = Message.Schedule;
        mSideGridButton.transform.Find("NewsTopics/Label").GetComponent<UILabel>().text = Message.NewsTopics;
        mSideGridButton.transform.Find("Campaign/Label").GetComponent<UILabel>().text = Message.Campaign;
        mSideGridButton.transform.Find("Profile/Label").GetComponent<UILabel>().text = Message.Profile;
        mSideGridButton.transform.Find("NotificationSetting/Label").GetComponent<UILabel>().text = Message.Notificationsetting;
        mSideGridButton.transform.Find("Album/Label").GetComponent<UILabel>().text = Message.Album;
        mSideGridButton.transform.Find("Skin/Label").GetComponent<UILabel>().text = Message.Skin;
        scrollPanel.transform.Find("MiddleButton/Help/Label").GetComponent<UILabel>().text = Message.Help;
        scrollPanel.transform.Find("MiddleButton/CacheClear/Label").GetComponent<UILabel>().text = Message.CacheClear;
        mHeightGridButton.transform.Find("SupportId/Label").GetComponent<UILabel>().text = Message.SupportId;
        mHeightGridButton.transform.Find("SupportId/Button/Label").GetComponent<UILabel>().text = Message.SupportIdCopy;
        mHeightGridButton.transform.Find("HowToPlay/Label").GetComponent<UILabel>().text = Message.HowToPlay;
        mHeightGridButton.transform.Find("Policy/Label").GetComponent<UILabel>().text = Message.Policy;
        mHeightGridButton.transform.Find("PrivacyPolicy/Label").GetComponent<UILabel>().text = Message.PlivacyPolicy;
        mHeightGridButton.transform.Find("SpecialThanks/Label").GetComponent<UILabel>().text = Message.SpecialThanks;
        mNewButtonIconBallon.transform.Find("Label").GetComponent<UILabel>().text = Message.AnnounceNewIcon;

        // Shows the user's UID as the support ID; OnSupportIdCopyButton copies the same value.
        mHeightGridButton.transform.Find("SupportId/Id").GetComponent<UILabel>().text = VCPermanentData.GetData(VCPermanentData.KEY.UID);

        // Sets the sale badge at once and records the flag, so Update reacts only to later
        // changes.
        SetSale();

        // Makes the banner transparent while its texture loads; SetBanner sets it back to white or
        // hides it.
        vlink_banner.GetComponent<UITexture>().color = Color.clear;
    }

    /// <summary>
    /// Update
    /// </summary>
    private void Update()
    {
        // mSaleFlag holds the last value applied, so SetSale runs once per change rather than
        // every frame.
        if (mSaleFlag != UserDao.SaleFlag)
        {
            Debug.Log("UPDATE:SALE");
            SetSale();
        }
    }

    /// <summary>
    /// Start
    /// </summary>
    private void Start()
	{
		// Unity calls Start after Awake, so the static object references are set before StartTask
		// uses them.
		StartCoroutine(StartTask());
	}

	/// <summary>
	/// バナー非同期処理
	/// </summary>
	/// <returns></returns>
	private IEnumerator SetBanner()
    {
        // Waits for StartAd to finish before reading AdvDao's static image and link URLs.
        yield return StartCoroutine(StartAd());
		Dictionary<string,object> param = new Dictionary<string,object>();
		param.Add("lead_img_path", AdvDao.IMG_URL);
        param.Add("lead_url", AdvDao.LEAD_URL);

        // The banner takes its image path and lead URL from this parameter dictionary.
        banner = new VCVLinkBanner(param);
		StartCoroutine(banner.GetTexture((Texture2D texture) => 
        {
            // A non-null texture shows the banner; a null one removes it from the layout.
            if (null != texture)
            {
				vlink_banner.GetComponent<UITexture>().color = Color.white;
				vlink_banner.GetComponent<UITexture>().mainTexture = texture;
			}
            else
            {
				vlink_banner.SetActive(false);
				UIPanel panel = scrollPanel.GetComponent<UIPanel>();
				// Hides the banner and rewrites the panel's clip range: x and z stay as they were,
				// while y becomes 20 and w becomes 714.
				panel.clipRange = new Vector4(panel.clipRange.x, 20, panel.clipRange.z, 714);
			}
		}));
	}


	/// <summary>
	/// 開始時の処理
	/// </summary>
	/// <returns></returns>
	private IEnumerator StartTask()
    {
        // マイページ情報の取得
        MyPageDao.Reset();
        // MyPageDao is reset and then filled by Using; every MyPageDao value read below depends on
        // this wait.
        yield return StartCoroutine(MyPageDao.Using());
        // Runs before the SpecialThanks shift below, so when album and skin are both off, Link
        // moves 100 there and then 46 here, 146 units in all.
        SetAlbumAndSkin();

        //お知らせ情報は所得できているのが確認できているので、
        //お知らせ情報ができていない場合の場合の枠を非表示にする処理
        mHeightGridButton.transform.Find("SpecialThanks").gameObject.SetActive(false);
        // SpecialThanks is hidden, so the items below it move up by 46 local units to close the
        // gap; a y of -200 becomes -154.
        var moveRange = 46;
        mHeightGridButton.transform.Find("PrivacyPolicy").localPosition = new Vector3(mHeightGridButton.transform.Find("PrivacyPolicy").localPosition.x, mHeightGridButton.transform.Find("PrivacyPolicy").localPosition.y + moveRange); //（移動させたい座標＋現在の座標）
        mHeightGridButton.transform.Find("Policy").localPosition = new Vector3(mHeightGridButton.transform.Find("Policy").localPosition.x, mHeightGridButton.transform.Find("Policy").localPosition.y + moveRange); //（移動させたい座標＋現在の座標）
        scrollPanel.transform.Find("Link").localPosition = new Vector3(scrollPanel.transform.Find("Link").localPosition.x, scrollPanel.transform.Find("Link").localPosition.y + moveRange); //（移動させたい座標＋現在の座標）


        //足切りの設定をしてない時は、日時の最小値を入れる
        DateTime defaultTime = DateTime.MinValue;
        // With no saved badge date, the comparison starts from DateTime.MinValue as a string, so
        // any campaign date that sorts after it is stored.
        string pushIconTIme = defaultTime.ToString();
        int infoNewsBadgeFlag = 0;

        // HasKeyAndNullOrEmptyCheck guards both reads, so an empty stored value keeps the defaults
        // above.
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck(PrefsDataKey.FOOTER_INFO_BADGE_DATE))
        {
            pushIconTIme = VCPermanentData.GetData(PrefsDataKey.FOOTER_INFO_BADGE_DATE);
        }

        if (VCPermanentData.HasKeyAndNullOrEmptyCheck(PrefsDataKey.FOOTER_INFO_NEWS_POPUP_FLAG))
        {
            infoNewsBadgeFlag = int.Parse(VCPermanentData.GetData(PrefsDataKey.FOOTER_INFO_NEWS_POPUP_FLAG));
        }

        // キャンペーン情報が届けば、最終更新日の値を保存する
        if (HomeDao.CampaignLatestDate != null && HomeDao.CampaignLatestDate.CompareTo(pushIconTIme) == 1)
        {
            // A campaign date that sorts after the saved one replaces it; this is a string
            // comparison, and only a result of exactly 1 counts.
            VCPermanentData.SetData(PrefsDataKey.FOOTER_INFO_BADGE_DATE, HomeDao.CampaignLatestDate);
        }
        else if (infoNewsBadgeFlag == 1)
        {
            // Otherwise, if the news popup flag is set to 1, the notification fetch time is saved
            // as the badge date.
            VCPermanentData.SetData(PrefsDataKey.FOOTER_INFO_BADGE_DATE, HomeDao.NotificationGetTime);
        }

        // NEW表示処理
        // (API結果とローカルのキーを比較)
        // 開いた際にローカルのキーにAPIの値をセット
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck(PrefsDataKey.NEW_DISPLAY_NEWS))
        {
            // The news NEW badge is set only when a stored date exists; it needs an API date
            // sorting after the stored one and not equal to "0". With no key, the badge keeps its
            // prefab state.
            if (MyPageDao.NewsTopicsDate.CompareTo(VCPermanentData.GetData(PrefsDataKey.NEW_DISPLAY_NEWS)) == 1 && MyPageDao.NewsTopicsDate != "0")
            {
                mNewButtonNews.SetActive(true);
            }
            else
            {
                mNewButtonNews.SetActive(false);
            }
        }

        if (VCPermanentData.HasKeyAndNullOrEmptyCheck(PrefsDataKey.NEW_DISPLAY_ENQUETE))
        {
            // The enquete check uses plain inequality instead of ordering, so any stored date that
            // differs shows the badge, unless the API value is "0".
            if (MyPageDao.EnquateDate != VCPermanentData.GetData(PrefsDataKey.NEW_DISPLAY_ENQUETE) && MyPageDao.EnquateDate != "0")
            {
                mNewButtonEnquete.SetActive(true);
            }
            else
            {
                mNewButtonEnquete.SetActive(false);
            }
        }

        // With a stored campaign date, the badge shows only for a newer date that is not the
        // DateTime.MinValue string. No stored key counts as a first visit, handled in the else
        // branch.
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck(PrefsDataKey.NEW_DISPLAY_CAMPAIGN))
        {
            if (HomeDao.CampaignLatestDate != null)
            {
                if (HomeDao.CampaignLatestDate.CompareTo(VCPermanentData.GetData(PrefsDataKey.NEW_DISPLAY_CAMPAIGN)) == 1 && HomeDao.CampaignLatestDate != DateTime.MinValue.ToString())
                {
                    mNewButtonCampaign.SetActive(true);
                }
                else
                {
                    mNewButtonCampaign.SetActive(false);
                }
            }
        }
        else
        {
            // On a first visit, any real campaign date shows the badge, and that date is saved so
            // later visits compare against it.
            if (HomeDao.CampaignLatestDate != null)
            {
                if (HomeDao.CampaignLatestDate.CompareTo(DateTime.MinValue.ToString()) == 1)
                {
                    mNewButtonCampaign.SetActive(true);
                }
                else
                {
                    mNewButtonCampaign.SetActive(false);
                }
                VCPermanentData.SetData(PrefsDataKey.NEW_DISPLAY_CAMPAIGN, HomeDao.CampaignLatestDate);
            }
        }

        // The balloon check runs second, so if both flags are 1 the balloon is shown and the badge
        // hidden.
        if (HomeDao.ProfileImageBadgeFlag == 1)
        {
            mNewButtonIcon.SetActive(true);
            mNewButtonIconBallon.SetActive(false);
        }

        if (HomeDao.ProfileImageBallonFlag == 1)
        {
            mNewButtonIcon.SetActive(false);
            mNewButtonIconBallon.SetActive(true);
        }

        // アンケート無い時のボタン処理
        if (MyPageDao.EnquateCount == 0)
        {
            // With no enquetes, the button is disabled by turning off its collider and is grayed
            // out; its NEW badge is also hidden.
            GameObject obj = mSideGridButton.transform.Find("Enquete").gameObject;

            // ボタンの無効化
            obj.GetComponent<BoxCollider>().enabled = false;
            obj.transform.GetComponent<UISprite>().color = GetColor("#EBEBEB");
            obj.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#9B9B9B");
            mNewButtonEnquete.SetActive(false);

        }



        // 詳細ストーリー再生処理
        if (SessionData.Get<int>(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0) == 1)
        {
            // The flag is cleared before the popup opens, so the story detail popup appears once
            // per request.
            SessionData.Set<int>(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0);
            int storyId = SessionData.Get<int>(SessionDataKey.GSTORY_ID);
            Debug.Log("CLICK.STORYID:" + SessionData.Get<int>(SessionDataKey.GSTORY_ID).ToString());

            GameObject popup = CommonPopupManager.ShowPopup(
                Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup")
            );
            popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(storyId);
        }

        // Needs a HeaderFooterPanel object in the scene; Find returns null without one.
        HeaderFooterPanel hfPanel = GameObject.Find("HeaderFooterPanel").GetComponent<HeaderFooterPanel>();
        hfPanel.SetUnlimitedTicket();

        // シーンの開始処理を実行
        StartCoroutine(CommonSceneManager.StartScene());

        // プレイ時間無制限チケットが切れてるかのチェック
        UnlimitedTicketFinishPopup();

        //WebViewで使用する新着情報バッジのフラグを確認、1だったらポップアップを開く
        var infoBadgeFlag = 0;
        // The same key is read again here, after the badge date logic above has used its value.
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck(PrefsDataKey.FOOTER_INFO_NEWS_POPUP_FLAG))
        {
            infoBadgeFlag = int.Parse(VCPermanentData.GetData(PrefsDataKey.FOOTER_INFO_NEWS_POPUP_FLAG));
        }
        // With the flag at 1, the news web view opens at once; OnNewsTopicsButton writes "0" back,
        // so it won't reopen on the next visit.
        if (infoBadgeFlag == 1)
        {
            OnNewsTopicsButton();
        }

        // Link buttons are set up only after MyPageDao.Using has filled their image and URL
        // values.
        SetButtomBanner();

        // Starts the banner load without waiting for it, since StartTask ends on the next line.
        StartCoroutine(SetBanner());
        yield break;
    }

    /// <summary>
    /// Stores the current flag before using it, so the comparison in Update is against the value
    /// last shown.
    /// </summary>
    public void SetSale()
    {
        mSaleFlag = UserDao.SaleFlag;
        if (mSaleFlag)
        {
            mSaleButtonShop.SetActive(true);
        }
        else
        {
            mSaleButtonShop.SetActive(false);
        }
    }

    /// <summary>
    /// プレイ時間無制限切れてるかのチェック
    /// </summary>
    private void UnlimitedTicketFinishPopup()
    {
        // Only a ticket whose use status is 2 leads to the expiry popup; a null ticket or any
        // other status returns at once.
        if (UserDao.UnlimitedTicketInfo == null || UserDao.UnlimitedTicketInfo.TicketUseStatus != 2)
        {
            // チケット使用していない場合は何もしない
            return;
        }

        // 制限時間の表示
        string limitTime = string.Format("{0:D2}:00:00", UserDao.UnlimitedTicketInfo.LimitTimeInterval);

        // ポップアップの内容文言
        string message = string.Format(Message.UnlimitedTicketTimeOverNotScriptMessage, limitTime, UserDao.UnlimitedTicketInfo.TicketName);

        // メッセージ
        MessagePopup.Format buttonFormat = new MessagePopup.Format();
        // "Read more" closes this popup and opens the shop on the unlimited ticket tab; "Finish"
        // closes it and opens the final notice.
        buttonFormat.SetButton(Message.MoreRead, () =>
        {
            CommonPopupManager.ClosePopup();

            // タブ指定をする
            SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.UNLIMITED_TICKET);

            // ショップ表示
            CommonPopupManager.ShowPopup(
                Resources.Load<GameObject>("Prefabs/Popup/ShopPopup")
            );
        }, Message.Finish, () =>
        {
            CommonPopupManager.ClosePopup();
            // The second popup is shown only after this one closes, so the two never appear
            // together.
            UnlimitedTicketFinishMessagePopup();
        });

        // Each small popup here uses the same size 20, no show callback and the same color tag.
        CommonPopupManager.ShowSmallPopupMessage(message, null, 20, buttonFormat, false, false, "[0e1438]");
    }

    /// <summary>
    /// プレイ時間無制限チケットの終了ポップアップ
    /// </summary>
    private void UnlimitedTicketFinishMessagePopup()
    {
        // メッセージ
        MessagePopup.Format buttonFormat = new MessagePopup.Format();
        buttonFormat.SetButton(Message.OK, () =>
        {
            CommonPopupManager.ClosePopup();
        });

        CommonPopupManager.ShowSmallPopupMessage(Message.UnlimitedTicketFinishMessage, null, 20, buttonFormat, false, false, "[0e1438]");
    }

    /// <summary>
    /// ショップボタン押下時
    /// </summary>
    public void OnShopButton()
    {
        //◆ショップポップアップを開く
        SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.SUBSCRIBE);

        // The shop tab is written to SessionData before the popup is created; the history button
        // passes HISTORY instead.
        CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/ShopPopup")
        );
    }

    /// <summary>
    /// 購入履歴ボタン押下時
    /// </summary>
    public void OnHistoryButton()
    {
        //購入履歴ポップアップを開く
        SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.HISTORY);

        CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/ShopPopup")
        );
    }

    /// <summary>
    /// プロフィールボタン押下時
    /// </summary>
    public void OnProfileButton()
    {
        // The review feature switch picks between the review user-page popup and the plain profile
        // popup.
        if (MasterDao.FunctionDao.isEnableReview())
        {
            GameObject popup = CommonPopupManager.ShowPopup(
                Resources.Load<GameObject>("Prefabs/Popup/StoryReview/StoryReviewUserPagePopup")
            );

            popup.GetComponent<StoryReviewUserPagePopup>().ShowPopupProfile();
        }
        else
        {
            CommonPopupManager.ShowPopup(
                Resources.Load<GameObject>("Prefabs/Popup/ProfilePopup")
            );
        }
    }

    /// <summary>
    /// 遊び方ボタン押下
    /// </summary>
    public void OnHowToPlayButton()
    {
        //◆ポップアップを開く ハウツー表示（開く：接続するURL）
        GameObject webViewPopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup")
        );
        // Loads a relative path into the WebView popup; the same pattern is used for the schedule,
        // question and special thanks pages.
        webViewPopup.GetComponent<WebViewPopup>().SetUrl("/webview/howtoplay.php");
    }

    /// <summary>
    /// お知らせボタン押下
    /// </summary>
    public void OnNewsTopicsButton()
    {
        //◆ポップアップを開く
        StartCoroutine(HomeDao.OpenNotification(1, null));

        // Marks the notification as opened without waiting for the request before the news page is
        // shown.
        GameObject webViewPopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup")
        );
        webViewPopup.GetComponent<WebViewPopup>().SetUrl("/webview/news_topics.php");

        // Saving the current news date makes the NEW check in StartTask see no newer date on the
        // next visit.
        mNewButtonNews.SetActive(false);
        VCPermanentData.SetData(PrefsDataKey.NEW_DISPLAY_NEWS, MyPageDao.NewsTopicsDate);
        // Setting the popup flag to "0" stops StartTask from opening news again automatically.
        VCPermanentData.SetData(PrefsDataKey.FOOTER_INFO_NEWS_POPUP_FLAG, "0");
    }

    /// <summary>
    /// アンケートボタン押下
    /// </summary>
    public void OnEnqueteButton()
    {
        //◆ポップアップを開く
        GameObject webViewPopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup")
        );
        webViewPopup.GetComponent<WebViewPopup>().SetUrl("/webview/enquete.php");

        mNewButtonEnquete.SetActive(false);
        // Stores the enquete date so the inequality check in StartTask hides the badge until the
        // date changes.
        VCPermanentData.SetData(PrefsDataKey.NEW_DISPLAY_ENQUETE, MyPageDao.EnquateDate);
    }

    /// <summary>
    /// スケジュールボタン押下
    /// </summary>
    public void OnScheduleButton()
    {
        //◆ポップアップを開く
        GameObject webViewPopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup")
        );
        webViewPopup.GetComponent<WebViewPopup>().SetUrl("/webview/schedule_list.php");
    }

    /// <summary>
    /// よくある質問ボタン押下
    /// </summary>
    public void OnQuestionButton()
    {
        //◆ポップアップを開く
        GameObject webViewPopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup")
        );
        webViewPopup.GetComponent<WebViewPopup>().SetUrl("/webview/question_topics.php");
    }

    /// <summary>
    /// お問い合わせボタン押下
    /// </summary>
    public void OnInquiryButton()
    {
        //ブラウザが開きます
        //ポップアップを開く
        MessagePopup.Format buttonFormat = new MessagePopup.Format();
        // "Yes" closes the prompt and opens the external browser on the inquiry page, with the UID
        // in the query.
        buttonFormat.SetButton(Message.Yes, () =>
        {
            //閉じるボタン
            CommonPopupManager.ClosePopup();
            //========================

            var url = string.Format("https://support.example/ggl/view_inquire.php?d={0}",VCPermanentData.GetData(VCPermanentData.KEY.UID));
            Application.OpenURL(url);
            //========================
        },
            Message.No, () =>
            {
                //閉じるボタン
                CommonPopupManager.ClosePopup();
                //========================
            }
    );
        CommonPopupManager.ShowSmallPopupMessage(
            Message.ExternalBrowserMessage, null, 20, buttonFormat, false, false, "[0e1438]");
    }

    /// <summary>
    /// 規約ボタン押下
    /// </summary>
    public void OnPolicyButton()
    {
        //◆ポップアップを開く
        GameObject PolicyDisagreePopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/PolicyDisagreePopup")
        );
        // Terms and privacy policy use the same popup prefab with different API paths and titles.
        PolicyDisagreePopup.GetComponent<PolicyDisagreePopup>().ShowPopup("/api/get_policy_api.php", Message.TitlePolicyAgree);
    }

    /// <summary>
    /// プライバシーポリシーボタン押下
    /// </summary>
    public void OnPrivacyPolicyButton()
    {
        //◆ポップアップを開く
        GameObject PrivacyPolicyPopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/PolicyDisagreePopup")
        );
        PrivacyPolicyPopup.GetComponent<PolicyDisagreePopup>().ShowPopup("/api/get_privacy_policy_api.php", Message.TitlePrivacyPolicyAgree);
    }

    /// <summary>
    /// 謝辞ボタン押下
    /// </summary>
    public void OnSpecialThanksButton()
    {
        //◆ポップアップを開く
        GameObject webViewPopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup")
        );
        webViewPopup.GetComponent<WebViewPopup>().SetUrl("/webview/common.php?tf=82c3BlY2lhbF.1ZGFuZ3M");
    }

    /// <summary>
    /// 機種変更/サインアウトボタン押下
    /// </summary>
    public void OnTransferButton()
    {
        //◆ポップアップを開く
        CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/TransferSelectionPopup")
        );
    }

    /// <summary>
    /// キャッシュクリアボタン押下
    /// </summary>
    public void OnCacheClearButton()
    {
        //メッセージ
        MessagePopup.Format buttonFormat = new MessagePopup.Format();
        // "Yes" closes the prompt first and then starts CacheClearComp; "No" only closes it.
        buttonFormat.SetButton(Message.Yes, () =>
        {
            //閉じるボタン
            CommonPopupManager.ClosePopup();
            //========================

            StartCoroutine(CacheClearComp());
        },
            Message.No, () =>
            {
                //閉じるボタン
                CommonPopupManager.ClosePopup();
                //========================
            }
    );
        // An empty callback is passed here where the other small popups pass null.
        CommonPopupManager.ShowSmallPopupMessage(
            Message.CacheClearMessage, ()=> { 
                //ポップアップ表示のコールバック
            }, 20, buttonFormat, false, false, "[0e1438]");
    }

    /// <summary>
    /// 特典詳細リンクボタン押下
    /// </summary>
    public void OnShopDetailButton()
    {
        //◆ポップアップを開く
        CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/ShopDetailPopup")
        );
    }

    /// <summary>
    /// キャッシュクリア完了処理
    /// </summary>
    private IEnumerator CacheClearComp()
    {
        // Deletes all directories that FileUtility manages before the completion message.
        FileUtility.AllDeleteDirectory();

        // Waits half a second after deletion before the completion message appears.
        yield return new WaitForSeconds(0.5f);
        // With a null button format, this message has no buttons defined here.
        CommonPopupManager.ShowSmallPopupMessage(
            Message.CacheClearEnd, null, 20, null, false, false, "[0e1438]");

    }

    /// <summary>
    /// キャンペーンボタン押下
    /// </summary>
    public void OnCampaignButton()
    {
        //◆キャンペーン画面を表示する   ポップアップの開閉時イベント
        GameObject obj = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/CampaignListPopup"),
            () =>
            {
            }
        );

        obj.GetComponent<CampaignListPopup>().ShowCampaignListPopup();

        // Hides the badge right away; the stored date below changes only when the latest campaign
        // date sorts after it.
        mNewButtonCampaign.SetActive(false);

        if (HomeDao.CampaignLatestDate != null && HomeDao.CampaignLatestDate.CompareTo(VCPermanentData.GetData(PrefsDataKey.NEW_DISPLAY_CAMPAIGN)) == 1)
        {
            VCPermanentData.SetData(PrefsDataKey.NEW_DISPLAY_CAMPAIGN, HomeDao.CampaignLatestDate);
        }
    }

    /// <summary>
    /// 通知設定ボタン
    /// </summary>
    public void OnNotificationPopup()
    {
        //◆通知設定ポップアップを表示
        GameObject obj = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/NotificationSettingPopup")
            );

        // The popup has to be created before ShowNotificationSettingPopup can be called on its
        // component.
        obj.GetComponent<NotificationSettingPopup>().ShowNotificationSettingPopup();
    }

    /// <summary>
    /// アルバムボタン押下
    /// </summary>
    public void OnAlbumButton()
    {
        //アルバム画面に遷移する
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.AlbumListScene));

    }

    /// <summary>
    /// きせかえボタン押下
    /// </summary>
    public void OnSkinButton()
    {
        //きせかえ画面に遷移する
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.SkinScene));

    }

    /// <summary>
    /// サポートIDコピーボタン押下
    /// </summary>
    public void OnSupportIdCopyButton()
    {
        // Copies the UID to the clipboard and then confirms the copy with an OK popup.
        UniClipboard.SetText(VCPermanentData.GetData(VCPermanentData.KEY.UID));

        MessagePopup.Format buttonFormat = new MessagePopup.Format();
        buttonFormat.SetButton(Message.OK, () =>
        {
            CommonPopupManager.ClosePopup();
        });
        CommonPopupManager.ShowSmallPopupMessage(
            Message.SupportIdCopyMessage, null, 20, buttonFormat, false, false, "[0e1438]");
    }

    /// <summary>
    /// Waits for AdvDao.Using; SetBanner yields on this so the ad data is loaded before the banner
    /// is built.
    /// </summary>
    private IEnumerator StartAd()
    {
        yield return StartCoroutine(AdvDao.Using());
    }

    /// <summary>
    /// バナー押下時処理
    /// </summary>
    public void OnTapBanner()
    {
        // Taps are ignored until SetBanner has created the banner; after confirmation,
        // banner.Click handles the tap.
        if (banner != null)
        {
            //ポップアップ生成
            MessagePopup.Format buttonFormat = new MessagePopup.Format();
            buttonFormat.SetButton(Message.Yes, () =>
            {
                //閉じるボタン
                CommonPopupManager.ClosePopup();
                //========================
                banner.Click();
            },
            Message.No, () =>
            {
                //閉じるボタン
                CommonPopupManager.ClosePopup();
                //========================
            }
        );
            CommonPopupManager.ShowSmallPopupMessage(
                Message.ExternalBrowserMessage, null, 20, buttonFormat, false, false, "[0e1438]");
        }
    }

    //色の選択
    Color GetColor (string colorCode)
    {
        var color = new Color();
        // Parses an HTML-style hex color such as "#EBEBEB" into a Unity Color; the parse result is
        // not checked.
        ColorUtility.TryParseHtmlString(colorCode, out color);

        return color;
    }

    /// <summary>
    /// Sets up the three link buttons (Line, Site and Twitter) from MyPageDao image and URL pairs
    /// through SetLink.
    /// </summary>
    private void SetButtomBanner()
    {
        //Line遷移先を更新
        GameObject lineObj = mLinkButton.transform.Find("Line").gameObject;
        SetLink(lineObj, MyPageDao.LineLinkImg, MyPageDao.LineLinkUrl);

        //サイト遷移先を更新
        GameObject siteObj = mLinkButton.transform.Find("Site").gameObject;
        SetLink(siteObj, MyPageDao.SiteLinkImg, MyPageDao.SiteLinkUrl);

        //Twitter遷移先を更新
        GameObject twitterObj = mLinkButton.transform.Find("Twitter").gameObject;
        SetLink(twitterObj, MyPageDao.TwitterLinkImg, MyPageDao.TwitterLinkUrl);
    }

    public void SetLink(GameObject buttonObj, string img, string url)
    {
        // Each call adds a new LazyLoadTexture; when the image arrives, the Loading child is
        // hidden and the texture is shown.
        buttonObj.AddComponent<LazyLoadTexture>().SetUrl(img, (texture) =>
        {
            buttonObj.transform.Find("Loading").gameObject.SetActive(false);
            buttonObj.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
        });

        // NGUI binds this delegate to OnTapLink by name, so renaming that method breaks the link.
        EventDelegate eventDelegate = new EventDelegate(this, "OnTapLink");
        // The URL is bound as the delegate's first parameter and passed to OnTapLink as
        // action_data on each click.
        eventDelegate.parameters[0].value = url;
        UIEventTrigger trigger = buttonObj.GetComponent<UIEventTrigger>();
        // onClick.Add appends, so calling SetLink twice on one button would open two confirmations
        // per click.
        trigger.onClick.Add(eventDelegate);
    }

    /// <summary>
    /// Asks for confirmation before opening the bound URL in the external browser.
    /// </summary>
    public void OnTapLink(string action_data)
    {
        MessagePopup.Format buttonFormat = new MessagePopup.Format();
        buttonFormat.SetButton(Message.Yes, () =>
        {
            //閉じるボタン
            CommonPopupManager.ClosePopup();
            //========================
            Application.OpenURL(action_data);
            //========================
        },
        Message.No, () =>
        {
            //閉じるボタン
            CommonPopupManager.ClosePopup();
            //========================
        }
    );

        CommonPopupManager.ShowSmallPopupMessage(
            Message.ExternalBrowserMessage, null, 20, buttonFormat, false, false, "[0e1438]");
    }

    /// <summary>
    /// アルバムと着せ替えの表示・非表示処理
    /// </summary>
    private void SetAlbumAndSkin()
    {
        // Album and Skin are hidden separately when their feature switch is off.
        if (!MasterDao.FunctionDao.isEnableAlbum())
        {
            mSideGridButton.transform.Find("Album").gameObject.SetActive(false);
        }

        if (!MasterDao.FunctionDao.isEnableSkin())
        {
            mSideGridButton.transform.Find("Skin").gameObject.SetActive(false);
        }

        // Only when both are off are the separator lines hidden and the lower sections moved up to
        // fill the empty row.
        if (!MasterDao.FunctionDao.isEnableAlbum() && !MasterDao.FunctionDao.isEnableSkin())
        {
            var lineObj = scrollPanel.transform.Find("BlockButton/Line");

            //ライン部分を非表示
            lineObj.Find("Border4").gameObject.SetActive(false);
            lineObj.Find("VerticalLine3").gameObject.SetActive(false);
            lineObj.Find("VerticalLine4").gameObject.SetActive(false);

            //ミドルボタン、下ボタン・LINE
            var moveRange = 100;
            // MiddleButton, Button and Link each move up 100 local units; a y of -400 becomes
            // -300.
            scrollPanel.transform.Find("MiddleButton").localPosition = new Vector3(scrollPanel.transform.Find("MiddleButton").localPosition.x, scrollPanel.transform.Find("MiddleButton").localPosition.y + moveRange); //（移動させたい座標＋現在の座標）
            scrollPanel.transform.Find("Button").localPosition = new Vector3(scrollPanel.transform.Find("Button").localPosition.x, scrollPanel.transform.Find("Button").localPosition.y + moveRange); //（移動させたい座標＋現在の座標）
            scrollPanel.transform.Find("Link").transform.localPosition = new Vector3(scrollPanel.transform.Find("Link").localPosition.x, scrollPanel.transform.Find("Link").localPosition.y + moveRange); //（移動させたい座標＋現在の座標）
        }
    }
}
