/*
 * Builds the vote home screen by cloning hidden template rows under a scroll table and filling
 * them with vote data. Awake prepares the scene and hides the templates. StartTask then waits for
 * master data and vote data, works out which vote, ranking and event features are open, and calls
 * the matching Create* methods. It finishes with tutorial, unlimited-ticket and ticket-gift
 * popups. Update later watches a shared session flag, which dims the event web view while a popup
 * is open, and watches a ticket-refresh flag. Several handlers look up the ticket count label by
 * the clone name "003", so they depend on CreateVoteButton having built that row.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VoteHomeSceneController : MonoBehaviour {
    /// <summary>
    /// Cached instance for Singleton(); it is filled lazily from the loaded scene.
    /// </summary>
    private static VoteHomeSceneController _Instance;
    [SerializeField]
    private Transform BackgroundPanel;
    /// <summary>
    /// The scroll table that holds both the hidden templates and their named clones; every layout
    /// lookup goes through it.
    /// </summary>
    private Transform contentsTable;
    /// <summary>
    /// Holds only the most recently cloned row; each Create* method overwrites it before filling
    /// its own clone.
    /// </summary>
    private GameObject layout;
    private GameObject ticketHistory;
    private Transform ticketCount;
    /// <summary>
    /// Prefix for clone names, so a layout type of 3 gives the name "003", and row index 1 gives
    /// "001".
    /// </summary>
    private string InitialNum = "00";

    /// <summary>
    /// Raw status from the vote data; the three flags below are derived from it once in StartTask
    /// and then gate which buttons and rows are live.
    /// </summary>
    private int activeType;
    private bool voteActive;
    private bool rankingActive;
    private bool eventActive;
    private Transform mContentHeader;
    private Transform mContentsTable;

    /// <summary>
    /// Zero means no vote was passed in through the session; StartTask then takes the id from the
    /// loaded vote data.
    /// </summary>
    private int voteId;
    /// <summary>
    /// The numeric values act as the build order in the non-event layout and also as the clone
    /// names, for example buttonLayoutType gives "003".
    /// </summary>
    public enum E_VoteHomeLayoutType
    {
        bannerLayoutType = 1,
        newsLayoutType = 2,
        buttonLayoutType = 3,
        helpButtonLayoutType = 4,
        voteHistoryLayoutType = 5
    }

    /// <summary>
    /// Finds the scene's instance on first use and reuses it after that; it returns null when no
    /// instance is in the scene.
    /// </summary>
    public static VoteHomeSceneController Singleton()
    {
        if (_Instance == null)
        {
            _Instance = GameObject.FindObjectOfType<VoteHomeSceneController>();
        }

        return _Instance;
    }

    void Awake()
    {
        CommonSceneManager.AwakeScene(SessionData.Get<string>(SessionDataKey.VOTE_TOP_NAME), SelectedFooterButtonType.NONE, true);

        // イベントログ送信
        StartCoroutine(EventLogDao.DoEventLogAPI(
                EventLogDao.ScreenView,
                "VoteHomeScene"));

        // Clears the vote data before StartTask reloads it through VoteHomeDao.Using.
        VoteHomeDao.Reset();

        //スクロール領域外を表示しないようにする
        contentsTable = GameObject.Find("UIRoot/MainCamera/ScrollPanel/ContentsTable").transform;
        // Deactivates every template row, so any clone made from one starts inactive and is shown
        // only by the Create* method that fills it.
        foreach (Transform child in contentsTable)
        {
            child.gameObject.SetActive(false);
        }
        UIPanel panel = GameObject.Find("UIRoot/MainCamera/ScrollPanel").GetComponent<UIPanel>();
        panel.clipping = UIDrawCall.Clipping.SoftClip;

        // Zero marks a popup as covering the screen; this is the rule Update uses to dim the event
        // web view until the startup popups are gone.
        SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);
    }

    void Start()
    {
        StartCoroutine(StartTask());
    }

    void Update()
    {
        //チケット枚数の更新
        if (VoteHomeDao.UpdateTicketFlag)
        {
            // The flag is cleared right after the request starts, so one set of the flag triggers
            // only one ticket request.
            StartCoroutine(UpdateTicketNumber());
            VoteHomeDao.UpdateTicketFlag = false;
        }

        // Only the event layout has a "Webview" clone, so this lookup runs only when eventActive
        // is true.
        if (eventActive)
        {
            int noPopupWebView = SessionData.Get<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);
            if (noPopupWebView == 1)
            {
                contentsTable.Find("Webview/WebviewPanel").GetComponent<UIWidget>().alpha = 1f;
            }
            else
            {
                contentsTable.Find("Webview/WebviewPanel").GetComponent<UIWidget>().alpha = 0.1f;
            }
        }
    }

    /// <summary>
    /// 処理を開始する
    /// </summary>
    /// <returns></returns>
    private IEnumerator StartTask()
    {
        // Reads the id before any loading, so a value from the session takes priority over the id
        // in the vote data.
        voteId = SessionData.Get<int>(SessionDataKey.VOTE_ID, 0);

        //マスターを更新する
        yield return StartCoroutine(MasterDao.Using(true));

        //選挙データを取得する
        yield return StartCoroutine(VoteHomeDao.Using());

        //VoteIdが未登録だった場合
        if (voteId == 0)
        {
            // Fallback when no vote id came through the session.
            voteId = VoteHomeDao.mVoteDto.MVoteId;
        }

        //背景色を変更する
        BackgroundPanel.Find("Background").GetComponent<UITexture>().color = VoteHomeDao.mVoteDto.BgColor;

        // Status mapping: 1 opens voting and ranking, 2 only voting, 3 only ranking, 5 only the
        // event layout, and every other value (0, 4 and so on) leaves all three closed.
        activeType = VoteHomeDao.mVoteDto.ActiveStatusId;
        voteActive = false;
        rankingActive = false;
        eventActive = false;
        switch (activeType)
        {
            case 1:
                //票集計中
                voteActive = true;
                rankingActive = true;
                break;
            case 2:
                //投票中
                voteActive = true;
                break;
            case 3:
                //集計中
                rankingActive = true;
                break;
            case 5:
                //イベント公開中
                voteActive = false;
                rankingActive = false;
                eventActive = true;
                break;
            default:
                //選挙終了
                voteActive = false;
                rankingActive = false;
                break;
        }

        //layoutを生成
        SetVoteHomeLayout();

        // Only status 0 sends the user home; other closed statuses still show the greyed layout.
        if (activeType == 0) {
            openGoHomePopup();
        }

        //ソート
        contentsTable.GetComponent<UITable>().onCustomSort = (Transform a, Transform b) =>
        {
            decimal resulta;
            decimal resultb;
            // Numeric names compare by value, so "003" sorts before "005"; if either name is not
            // numeric, such as "Webview" or a template name like "2Announce", a plain string
            // comparison is used.
            if (decimal.TryParse(a.name, out resulta) && decimal.TryParse(b.name, out resultb))
            {
                return resulta.CompareTo(resultb);
            }
            else
            {
                return string.Compare(a.name, b.name);
            }
        };

        // Refreshes the header's unlimited ticket display before the unlimited-ticket end notice
        // is checked.
        GameObject.Find("HeaderFooterPanel").GetComponent<HeaderFooterPanel>().SetUnlimitedTicket();
        //アンリミテッドチケット終了
        UnlimitedTicketFinishPopup();

        //選挙ホームチュートリアル表示
        bool isVoteHomeTutorial = false;
        //初回選挙チュートリアル表示
        bool isFirstVoteTutorial = false;
        //選挙ホームのチュートリアルが出たかどうか
        isVoteHomeTutorial =  UserDao.GetDtoVoteTutoriaDisplay(voteId, VoteTutorialType.VoteHomeFirstTime);
        // A true result means this tutorial should still be shown; ShowTutorial both opens it and
        // records it as seen.
        if (isVoteHomeTutorial)
        {
            ShowTutorial(VoteTutorialType.VoteHomeFirstTime, "40cn90ZV90cYRvdnlibF8w");
        }

        // Records whether any tutorial opened; a tutorial's close callback opens the ticket popup,
        // so it is opened directly only when no tutorial appeared.
        bool tutorialFlag = isVoteHomeTutorial;
        //キャラのリスト取得
        if (VoteHomeDao.VoteInfoList.Count >= 1)
        {
            //初回投票画面のチュートリアルが出たかどうか
            isFirstVoteTutorial = UserDao.GetDtoVoteTutoriaDisplay(voteId, VoteTutorialType.VoteFirstTime);
            if (isFirstVoteTutorial)
            {
                ShowTutorial(VoteTutorialType.VoteFirstTime, "40cn90ZV90cYRvdnlibF8y");
            }

            // The character tutorial is checked only when the vote has at least one character
            // entry.
            if (!tutorialFlag)
            {
                tutorialFlag = isFirstVoteTutorial;
            }
        }

        //チュートリアル非表示の場合
        if (!tutorialFlag)
        {
            //チケットがもらえた場合の処理
            OpenGetVoteTickePopup();
        }

        // With no tutorial shown, the web view is undimmed right away instead of waiting for a
        // tutorial to close.
        if (!isVoteHomeTutorial && !isFirstVoteTutorial)
        {
            SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
        }
    }

    /// <summary>
    /// The OK button and the popup's close callback both load the home scene, so any way of
    /// dismissing the popup leaves this screen.
    /// </summary>
    public void openGoHomePopup()
    {
        MessagePopup.Format mesFormat = new MessagePopup.Format();
        mesFormat.SetButton(Message.OK, delegate
        {
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
        });
        CommonPopupManager.ShowSmallPopupMessage(Message.VoteStatusNotVote, delegate
        {
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
        }, format: mesFormat);
    }

    /// <summary>
    /// 投票Home内のレイアウトをパネルに貼り付ける
    /// </summary>
    void SetVoteHomeLayout()
    {
        //イベント中～参加賞・ランキングなし
        if (eventActive)
        {
            // The event layout has only the announcement and news rows, followed by the web view.
            CreateAnnounce((int)E_VoteHomeLayoutType.bannerLayoutType);
            CreateNews((int)E_VoteHomeLayoutType.newsLayoutType);

            // Drag scrolling is turned off on every descendant of the table, templates included,
            // so drags inside the event page do not move the outer scroll view.
            List<GameObject> objects = GetAllChildren(contentsTable.gameObject);
            foreach (GameObject obj in objects)
            {
                if (obj.GetComponent<UIDragScrollView>() != null)
                {
                    obj.GetComponent<UIDragScrollView>().enabled = false;
                }
            }

            contentsTable.GetComponent<UITable>().Reposition();

            CreateWebView();
        }
        else
        {
            // Enum values come back in ascending order (1 to 5), so news is built before the
            // button row; CreateNews hides the button template's "Container", and this order makes
            // that change reach the clone.
            foreach(int whileCnt in System.Enum.GetValues(typeof(E_VoteHomeLayoutType)))
            {
                CreateLayout(whileCnt);
                contentsTable.GetComponent<UITable>().Reposition();
            }
        }
        // The scene is started only after every row has been created and positioned.
        StartCoroutine(CommonSceneManager.StartScene());
    }

    /// <summary>
    /// Maps a layout type to its builder; a value that matches no enum member creates nothing.
    /// </summary>
    void CreateLayout(int type)
    {
        if(type == (int)E_VoteHomeLayoutType.bannerLayoutType)
        {
            CreateAnnounce(type);
        }
        else if(type == (int)E_VoteHomeLayoutType.newsLayoutType)
        {
            CreateNews(type);
        }
        else if(type == (int)E_VoteHomeLayoutType.buttonLayoutType)
        {
            CreateVoteButton(type);
        }
        else if(type == (int)E_VoteHomeLayoutType.helpButtonLayoutType)
        {
            CreateHelpButton(type);
        }
        else if(type == (int)E_VoteHomeLayoutType.voteHistoryLayoutType)
        {
            CreateVoteHistory(type);
        }
    }

    /// <summary>
    /// お知らせ表示処理
    /// </summary>
    void CreateAnnounce(int type)
    {
        // The template is inactive after Awake, so the clone stays hidden unless there is at least
        // one banner.
        GameObject copyBase = contentsTable.Find("2Announce").gameObject;

        layout = Instantiate(copyBase, contentsTable);
        layout.name = type.ToString();

        if (VoteHomeDao.VoteAnnounceBannerDtoList.Count != 0)
        {
            layout.SetActive(true);
            layout.GetComponent<VoteAnnounceContainer>().setBanner();
        }
        // Overwrites the temporary name so that the custom sort places this row by its number, for
        // example "001".
        layout.name = InitialNum + type.ToString();
    }

    /// <summary>
    /// ストーリー詳細ポップアップを表示する
    /// </summary>
    public void ShowPopupStoryDetail(int gstoryId)
    {
        Debug.Log("CLICK.STORYID:" + gstoryId);
        // Dims the event web view while the story popup is open, and the close callback restores
        // it.
        SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), delegate
        {
            SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
        });
        popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gstoryId);

    }

    /// <summary>
    /// 選挙トピック表示処理
    /// </summary>
    void CreateNews(int type)
    {
        GameObject copyBase = contentsTable.Find("3News").gameObject;

        layout = Instantiate(copyBase, contentsTable);
        layout.name = InitialNum + type.ToString();

        // The count comes from mVoteNewsTopicList, while the rows below are read from
        // VoteNewsTopicList.
        int bannerCount = VoteHomeDao.mVoteNewsTopicList.Count;

        //ニュースが1件もない場合、ニュースレイアウトを削除・ナビボタン削除
        if (bannerCount == 0)
        {
            // With no news, the whole row is hidden and so is the button template's "Container".
            layout.SetActive(false);
            contentsTable.Find("4Buttons/Container").gameObject.SetActive(false);
        }
        else
        {
            // With one item the "Container" is hidden too, so it stays visible only when there are
            // two or more news items.
            if (bannerCount == 1)
            {
                contentsTable.Find("4Buttons/Container").gameObject.SetActive(false);
            }

            layout.transform.Find("NewsBannerTable/ContentHeader/Label").gameObject.GetComponent<UILabel>().text = Message.VoteNewsLabel;
            // The "more" link is shown only for three or more items, because at most two are drawn
            // inline.
            GameObject viewLink = layout.transform.Find("NewsBannerTable/ContentHeader/MoreView").gameObject;
            viewLink.GetComponent<UILabel>().text = Message.VoteMoreViewLabel;
            //ニュースが3件以上ある場合、もっと見るボタン作成
            if (bannerCount <= 2)
            {
                viewLink.SetActive(false);
            }
            else
            {
                EventDelegate viewLinkEvent = new EventDelegate(this, "OnTapOpenWebView");
                // The EventDelegate fills OnTapOpenWebView's single string parameter with this
                // path, which includes the current vote id.
                viewLinkEvent.parameters[0].value = string.Format("/webview/vote_event/vote_topics.php?vote={0}", voteId);
                UIEventTrigger viewLinkTrigger = viewLink.GetComponent<UIEventTrigger>();
                viewLinkTrigger.onClick.Add(viewLinkEvent);
            }

            Transform newsBannerTable = layout.transform.Find("NewsBannerTable");
            Transform bannerGrid = layout.transform.Find("NewsBannerTable/BannerGrid/");
            GameObject copyBanner = layout.transform.Find("NewsBannerTable/BannerGrid/BannerBase").gameObject;

            //カード生成
            IList<MVoteNewsTopicDto> mVoteNewsTopicDtoList = VoteHomeDao.VoteNewsTopicList;
            for (int i = 0; i < bannerCount; i++)
            {
                // Only the first two topics get a banner; any later ones are reached through the
                // "more" link.
                if (i < 2)
                {
                    MVoteNewsTopicDto mVoteNewsTopicDto = mVoteNewsTopicDtoList[i];

                    GameObject copyBannerBase = Instantiate(copyBanner, bannerGrid);
                    copyBannerBase.name = InitialNum + i.ToString();

                    //日付登録
                    string strDate = mVoteNewsTopicDto.DisplayDate;
                    // Expects DisplayDate laid out as "YYYY-MM-DD…", taking characters 5–6 as the
                    // month and 8–9 as the day; a shorter string throws
                    // ArgumentOutOfRangeException.
                    string month = strDate.Substring(5, 2);
                    string days = strDate.Substring(8, 2);
                    copyBannerBase.transform.Find("MonthDays").GetComponent<UILabel>().text = string.Format(Message.VoteTopicsDate, month, days);

                    //トピックスタイトル登録
                    copyBannerBase.transform.Find("NewsName").GetComponent<UILabel>().text = mVoteNewsTopicDto.VoteTopicsTitle;

                    //Webview遷移イベント登録
                    EventDelegate newsEvent = new EventDelegate(this, "OnTapOpenWebView");
                    newsEvent.parameters[0].value = mVoteNewsTopicDto.LinkUrl;
                    UIEventTrigger newsTrigger = copyBannerBase.GetComponent<UIEventTrigger>();
                    newsTrigger.onClick.Add(newsEvent);
                }
            }

            // Moves the clone's own row template under the hidden scene template and hides it, so
            // the grid positions only the real banners.
            copyBanner.transform.parent = copyBase.transform;
            copyBanner.SetActive(false);

            //レイアウトリポジション
            newsBannerTable.GetComponent<UITable>().Reposition();
            bannerGrid.GetComponent<UIGrid>().Reposition();
            layout.SetActive(true);
        }
    }
    /// <summary>
    /// Builds the vote, ticket exchange, ranking and ticket history buttons; open features get a
    /// click handler, and closed ones get their ButtonActionManager disabled and a greyed sprite.
    /// </summary>
    void CreateVoteButton(int type)
    {
        GameObject copyBase = contentsTable.Find("4Buttons").gameObject;

        layout = Instantiate(copyBase, contentsTable);
        layout.name = InitialNum + type.ToString();

        //投票ボタン
        GameObject voteButton = layout.transform.Find("VotePopupButton").gameObject;
        GameObject ticketExchangeButton = layout.transform.Find("TicketExchangeButton").gameObject;
        // The vote button and the ticket exchange button are enabled or disabled together by
        // voteActive.
        if (voteActive)
        {
            voteButton.GetComponent<UISprite>().spriteName = "1810_event_bt_01_en";
            EventDelegate voteEvent = new EventDelegate(this, "TapVoteOfficeButton");
            UIEventTrigger voteTrigger = voteButton.GetComponent<UIEventTrigger>();
            voteTrigger.onClick.Add(voteEvent);
            
            int feverOdds = 0;
            feverOdds = VoteHomeDao.MFeverDto.FeverOdds;
            // An odds value of 1 shows no fever image; any other value loads it.
            if(feverOdds != 1)
            {
                GameObject feverImage = voteButton.transform.Find("FeverTexture").gameObject;
                feverImage.SetActive(true);
                feverImage.AddComponent<LazyLoadTexture>().SetUrl(VoteHomeDao.MFeverDto.ImgUrl, texture => 
                {
                    UITexture feverImageTexture = feverImage.GetComponent<UITexture>();
                    feverImageTexture.mainTexture = texture;
                    // The texture starts fully transparent, and enabling the TweenAlpha fades it
                    // in after the download arrives.
                    feverImageTexture.alpha = 0;
                    feverImage.GetComponent<TweenAlpha>().enabled = true;
                });
            }

            //チケット交換ボタン
            ticketExchangeButton.GetComponent<UISprite>().spriteName = "senkyo_heart_btn_01_en";
            EventDelegate ticketExchangeEvent = new EventDelegate(this, "TapTicketExchangeButton");
            UIEventTrigger ticketExchangeTrigger = ticketExchangeButton.GetComponent<UIEventTrigger>();
            ticketExchangeTrigger.onClick.Add(ticketExchangeEvent);
        }
        else
        {
            // No click handler is added here, so the closed buttons do nothing besides showing the
            // grey sprite.
            voteButton.GetComponent<ButtonActionManager>().enabled = false;
            voteButton.GetComponent<UISprite>().spriteName = "1810_event_bt_01_g_en";
            ticketExchangeButton.GetComponent<ButtonActionManager>().enabled = false;
            ticketExchangeButton.GetComponent<UISprite>().spriteName = "senkyo_heart_btn_01_gr_en";
        }

        //ランキングボタン
        GameObject rankingButton = layout.transform.Find("VoteRankingButton").gameObject;
        // Ranking is enabled by its own flag, so status 3 gives a live ranking button next to a
        // grey vote button.
        if (rankingActive)
        {
            rankingButton.GetComponent<UISprite>().spriteName = "vote_bt_02_01_en";
            EventDelegate rankingEvent = new EventDelegate(this, "TapVoteRankingButton");
            UIEventTrigger rankingTrigger = rankingButton.GetComponent<UIEventTrigger>();
            rankingTrigger.onClick.Add(rankingEvent);
        }
        else
        {
            rankingButton.GetComponent<ButtonActionManager>().enabled = false;
            rankingButton.GetComponent<UISprite>().spriteName = "1810_event_bt_02_en";
        }


        //チケット履歴表示ボタン
        layout.SetActive(true);
        GameObject ticketHistoryButton = layout.transform.Find("TicketHistoryButton").gameObject;
        // The icon is loaded only when a URL is set; otherwise the button keeps its template
        // image.
        if (VoteHomeDao.mVoteDto.TicketIconUrl != null)
        {
            ticketHistoryButton.AddComponent<LazyLoadTexture>().SetUrl(VoteHomeDao.mVoteDto.TicketIconUrl, texture =>
            {
                //縦横比を固定して最大サイズを指定する
                float aspect = (float)texture.width / (float)texture.height;

                UITexture ticketIcon = ticketHistoryButton.transform.Find("TicketIcon").GetComponent<UITexture>();
                ticketIcon.mainTexture = texture;
                ticketIcon.width = 63;
                // The width is fixed at 63 and the height follows the aspect ratio, for example a
                // 126×84 texture gives an aspect of 1.5 and a height of 42.
                ticketIcon.height = System.Convert.ToInt32(63f / aspect);

            });
        }
        // This "003" name is what TapTicketExchangeButton, OnTapOpenPopup, showVotePopupDao and
        // UpdateTicketNumber use to find the ticket count label.
        layout.name = InitialNum + type.ToString();

        layout.transform.Find("TicketHistoryButton/TicketCount").gameObject.GetComponent<UILabel>().text = string.Format(Message.VoteTicket, VoteHomeDao.TotalTicketCount);
        ticketHistoryButton.GetComponent<UISprite>().spriteName = "senkyo_heart_btn_02";
        // Handlers are bound by method name as a string, so renaming OnTapOpenWebView would break
        // these links without a compile error.
        EventDelegate ticketHistoryEvent = new EventDelegate(this, "OnTapOpenWebView");
        ticketHistoryEvent.parameters[0].value = string.Format("/webview/vote_event/vote_ticket_history.php?vote={0}", voteId);
        UIEventTrigger ticketHistoryTrigger = ticketHistoryButton.GetComponent<UIEventTrigger>();
        ticketHistoryTrigger.onClick.Add(ticketHistoryEvent);
    }
    public void TapVoteOfficeButton()
    {
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteOfficeScene));
    }
    public void TapVoteRankingButton()
    {
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteRankingScene));
    }
    public void TapTicketExchangeButton()
    {
        // The popup calls back after tickets change, and the callback rewrites the count label
        // from VoteHomeDao.TotalTicketCount.
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/VoteEvent/VoteTicketExchangePopup"));
        popup.GetComponent<VoteTicketPopup>().SetVoteHomeGetTicket(delegate
        {
            contentsTable.transform.Find(InitialNum + 3 + "/TicketHistoryButton/TicketCount").gameObject.GetComponent<UILabel>().text = string.Format(Message.VoteTicket, VoteHomeDao.TotalTicketCount);
        });
    }
    void CreateHelpButton(int type)
    {
        GameObject copyBase = contentsTable.Find("6HelpButton").gameObject;
        layout = Instantiate(copyBase, contentsTable);
        layout.name = InitialNum + type.ToString();

        Transform helpButtonTable = layout.transform.Find("HelpButtonGrid");
        // DetailBase is the row template inside the clone; each help topic gets its own copy named
        // "000", "001" and so on.
        GameObject btn = helpButtonTable.Find("DetailBase").gameObject;

        int helpcount = VoteHomeDao.mVoteHelpTopicList.Count;
        IList<MVoteHelpTopicDto> mVoteHelpTopicDtoList = VoteHomeDao.mVoteHelpTopicList;
        for (int i = 0; i < helpcount; i++)
        {
            MVoteHelpTopicDto mVoteHelpTopicDto = mVoteHelpTopicDtoList[i];

            GameObject copyBase2 = Instantiate(btn, helpButtonTable);
            copyBase2.name = InitialNum + i.ToString();

            // The frame tint is an 8-digit HTML hex string, in which the last two digits give the
            // alpha.
            copyBase2.transform.Find("Frame").GetComponent<UISprite>().color = GetColor("#AE5DA1FF");
            copyBase2.AddComponent<LazyLoadTexture>().SetUrl(mVoteHelpTopicDto.ImgUrl, texture =>
            {
                UITexture lazyLoadTexture = copyBase2.transform.Find("Texture").GetComponent<UITexture>();
                lazyLoadTexture.mainTexture = texture;
                lazyLoadTexture.alpha = 0;
                copyBase2.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
                copyBase2.transform.GetComponent<UISprite>().color = GetColor("#AE5DA1FF");
            });

            EventDelegate helpButtonEvent = new EventDelegate(this, "OnTapOpenWebView");
            helpButtonEvent.parameters[0].value = mVoteHelpTopicDto.LinkUrl;
            UIEventTrigger detailTrigger = copyBase2.GetComponent<UIEventTrigger>();
            detailTrigger.onClick.Add(helpButtonEvent);
        }

        // The row template leaves the grid and is hidden, so Reposition lays out only the topic
        // buttons.
        btn.transform.parent = copyBase.transform;
        btn.SetActive(false);
        helpButtonTable.gameObject.GetComponent<UIGrid>().Reposition();
        layout.SetActive(true);
    }

    Color GetColor(string colorCode)
    {
        Color col;
        // The success result is ignored, so an unparseable code returns whatever value the failed
        // parse left in col.
        ColorUtility.TryParseHtmlString(colorCode, out col);
        return col;
    }

    /// <summary>
    /// Builds the vote history row, which shows a placeholder when there are no entries, up to two
    /// character cards otherwise, and a "more" link when there are more than two.
    /// </summary>
    void CreateVoteHistory(int type)
    {
        GameObject copyBase = contentsTable.Find("7VoteHistory").gameObject;

        layout = Instantiate(copyBase, contentsTable);
        layout.name = InitialNum + type.ToString();

        // Read from mVoteInfoList, which is a different member from the VoteInfoList checked in
        // StartTask.
        int Count = VoteHomeDao.mVoteInfoList.Count;


        Transform voteCharaTable = layout.transform.Find("VoteCharaTable/VoteCharaGrid");
        GameObject charaBase = voteCharaTable.Find("CharaBase").gameObject;
        GameObject noCharaBase = voteCharaTable.Find("NoCharaBase").gameObject;

        layout.transform.Find("VoteCharaTable/ContentHeader/Label").gameObject.GetComponent<UILabel>().text = Message.VoteHistoryLabel;
        GameObject viewLink = layout.transform.Find("VoteCharaTable/ContentHeader/MoreView").gameObject;
        viewLink.GetComponent<UILabel>().text = Message.VoteMoreViewLabel;

        GameObject copyBase2;
        // With no entries, the "no character" template is activated before cloning, so its copy
        // (named "000") is visible and shows the empty-history text.
        if (Count == 0)
        {
            charaBase.SetActive(false);
            noCharaBase.SetActive(true);
            viewLink.transform.parent = copyBase.transform;
            viewLink.SetActive(false);

            copyBase2 = Instantiate(noCharaBase, voteCharaTable);
            copyBase2.name = InitialNum + Count.ToString();
            UILabel label = copyBase2.transform.Find("CommentLabel").gameObject.GetComponent<UILabel>();
            label.text = Message.NoVoteHistoryLabel;
        }
        else
        {
            noCharaBase.SetActive(false);
            charaBase.SetActive(true);

            //もっと見るボタン作成
            if (Count <= 2)
            {
                // Moving the link under the hidden template takes it out of the header, which is
                // different from only deactivating it in place.
                viewLink.transform.parent = copyBase.transform;
                viewLink.SetActive(false);
            }
            else
            {
                EventDelegate viewLinkEvent = new EventDelegate(this, "OnTapOpenPopup");
                viewLinkEvent.parameters[0].value = "Prefabs/Popup/VoteEvent/VoteCharaCommentPopup";
                UIEventTrigger viewLinkTrigger = viewLink.GetComponent<UIEventTrigger>();
                viewLinkTrigger.onClick.Add(viewLinkEvent);
                // Caps the loop, so five entries show cards for index 0 and index 1 only, and the
                // rest are reached through the popup link.
                Count = 2;//2投票分表示する
            }

            IList<MVoteInfoDto> mVoteInfoDtoList = VoteHomeDao.mVoteInfoList;
            for (int i = 0; i < Count; i++)
            {
                copyBase2 = Instantiate(charaBase, voteCharaTable);
                CreateVoteChara(copyBase2, mVoteInfoDtoList[i], i);
            }
        }
        GameObject Layout = layout.transform.Find("VoteCharaTable/VoteHistoryButton/Button").gameObject;
        CreateVoteHistoryButton(Layout);

        layout.SetActive(true);
        // Both card templates move out of the grid and are hidden, so Reposition places only the
        // cloned cards.
        charaBase.transform.parent = copyBase.transform;
        noCharaBase.transform.parent = copyBase.transform;
        charaBase.SetActive(false);
        noCharaBase.SetActive(false);
        voteCharaTable.gameObject.GetComponent<UIGrid>().Reposition();
        layout.SetActive(true);
    }
    /// <summary>
    /// Fills one character card: rank, name, picture, personalised comment and the two vote
    /// buttons, which are wired only while voting is open.
    /// </summary>
    void CreateVoteChara(GameObject copyBase, MVoteInfoDto infoDto, int i)
    {
        copyBase.name = InitialNum + i.ToString();

        //ランキング表示の処理
        UILabel currentRank = copyBase.transform.Find("RankSprite/RankLabel").gameObject.GetComponent<UILabel>();

        // A rank of 0 or a closed ranking shows "-" and moves the label to a fixed spot.
        if (infoDto.CurrentRank == 0 || rankingActive == false)
        {
            currentRank.text = "-";
            currentRank.transform.localPosition = new Vector3(69, -6, 0);
        }
        else
        {
            currentRank.text = string.Format(Message.VoteRankLabel, infoDto.CurrentRank.ToString());
        }

        //キャラ名
        UILabel charaName = copyBase.transform.Find("RankSprite/CharaNameLabel").gameObject.GetComponent<UILabel>();
        charaName.text = infoDto.Name;

        //画像
        copyBase.AddComponent<LazyLoadTexture>().SetUrl(infoDto.ImgUrl, texture =>
        {
            //キャラ画像 最大120 * 120
            UITexture uiTexture = copyBase.transform.Find("Texture").GetComponent<UITexture>();
            float aspect = (float)texture.width / (float)texture.height;
            // Landscape and square pictures are forced to 120×120, while tall ones are 100 wide
            // with a height of 100 divided by the aspect, for example a 300×600 picture gives an
            // aspect of 0.5 and a height of 200.
            if (aspect >= 1)
            {
                uiTexture.width = 120;
                uiTexture.height = 120;
            }
            else
            {
                uiTexture.width = 100;
                uiTexture.height = System.Convert.ToInt32(100f / aspect);
            }

            uiTexture.mainTexture = texture;
            uiTexture.alpha = 0;
            copyBase.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        });

        //コメント登録
        UILabel commentLabel = copyBase.transform.Find("CommentBlloon/CommentLabel").gameObject.GetComponent<UILabel>();
        string mDemoCharaName = Message.VoteCharaCommentLabel;
        // The user's first name replaces the placeholder; with an empty name, the default label
        // text from Message is used instead.
        if (UserDao.FirstName != string.Empty)
        {
            mDemoCharaName = UserDao.FirstName;
        }
        string comment = infoDto.Comment;
        // Only this exact bracketed token is replaced; the rest of the comment text is kept as it
        // is.
        string SetComment = comment.Replace("【ヒロイン】", mDemoCharaName);
        commentLabel.text = SetComment;

        //投票ボタン文言
        copyBase.transform.Find("VoteTotalButton/Label").gameObject.GetComponent<UILabel>().text = Message.TotalVoteLabel;
        copyBase.transform.Find("VoteGroupButton/Label").gameObject.GetComponent<UILabel>().text = Message.GroupVoteLabel;

        //投票中以外はボタンを押せない
        if (voteActive == false)
        {
            // While voting is closed, both buttons are greyed and their actions disabled, but no
            // click handler is added.
            copyBase.transform.Find("VoteTotalButton").gameObject.GetComponent<ButtonActionManager>().enabled = false;
            copyBase.transform.Find("VoteTotalButton").gameObject.GetComponent<UISprite>().color = Color.gray;
            copyBase.transform.Find("VoteGroupButton").gameObject.GetComponent<ButtonActionManager>().enabled = false;
            copyBase.transform.Find("VoteGroupButton").gameObject.GetComponent<UISprite>().color = Color.gray;
            //前回選挙がない場合は前回選挙ボタンを表示しない。
            if (infoDto.LastVoteGroupId == 0)
            {
                // A LastVoteGroupId of 0 means there is no previous group, so the group button is
                // removed whether voting is open or closed.
                copyBase.transform.Find("VoteGroupButton").gameObject.SetActive(false);
            }
        }
        else
        {
            //投票ボタンを押した時の処理登録
            EventDelegate trotalVoteEvent = new EventDelegate(this, "OnTapVoteOpenPopup");
            // Parameters are filled by index in OnTapVoteOpenPopup's order (charaId, groupId,
            // popupPath), and a groupId of 0 means a total vote.
            trotalVoteEvent.parameters[0].value = infoDto.CharaId;//charaId
            trotalVoteEvent.parameters[1].value = 0;//groupId
            trotalVoteEvent.parameters[2].value = "Prefabs/Popup/VoteEvent/VotePopup";//popupPath
            UIEventTrigger charaTotalVoteTrigger = copyBase.transform.Find("VoteTotalButton").gameObject.GetComponent<UIEventTrigger>();
            charaTotalVoteTrigger.onClick.Add(trotalVoteEvent);

            // The group vote button passes the character's LastVoteGroupId in place of 0.
            if (infoDto.LastVoteGroupId == 0)
            {
                //前回選挙ボタン
                copyBase.transform.Find("VoteGroupButton").gameObject.SetActive(false);
            }
            else
            {
                //投票ボタンを押した時の処理登録
                EventDelegate groupVoteEvent = new EventDelegate(this, "OnTapVoteOpenPopup");
                groupVoteEvent.parameters[0].value = infoDto.CharaId;//charaId
                groupVoteEvent.parameters[1].value = infoDto.LastVoteGroupId;//groupId
                groupVoteEvent.parameters[2].value = "Prefabs/Popup/VoteEvent/VotePopup";//popupPath
                UIEventTrigger charaGroupVoteTrigger = copyBase.transform.Find("VoteGroupButton").gameObject.GetComponent<UIEventTrigger>();
                charaGroupVoteTrigger.onClick.Add(groupVoteEvent);
            }
        }
    }

    void CreateVoteHistoryButton(GameObject Layout)
    {
        Layout.transform.Find("Label").gameObject.GetComponent<UILabel>().text = Message.VoteHistoryButtonLabel;
        EventDelegate viewLinkEvent = new EventDelegate(this, "OnTapOpenWebView");
        // Opens this vote's history page in the shared web view popup.
        viewLinkEvent.parameters[0].value = string.Format("/webview/vote_event/vote_history.php?vote={0}", voteId);
        UIEventTrigger viewLinkTrigger = Layout.GetComponent<UIEventTrigger>();
        viewLinkTrigger.onClick.Add(viewLinkEvent);
    }

    void CreateWebView()
    {
        GameObject copyBase = contentsTable.Find("WebView").gameObject;

        layout = Instantiate(copyBase, contentsTable);
        // Named "Webview" because Update finds the panel by this exact path to set its alpha.
        layout.name = "Webview";
        layout.SetActive(true);
        GameObject webView = layout.transform.Find("WebviewPanel").gameObject;
        webView.GetComponent<EventWebviewPanel>().SetUrl(string.Format("/webview/vote_event/event_info.php?vote={0}", voteId));
    }

    /// <summary>
    /// チュートリアルポップアップ表示
    /// </summary>
    public void ShowTutorial(VoteTutorialType type, string actionData)
    {
        // Closing a tutorial opens the ticket-gift popup, which StartTask opens directly only when
        // no tutorial is shown.
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), delegate
        {
            //初回チュートリアル表示時のみ
            OpenGetVoteTickePopup();
        });
        popup.GetComponent<WebViewPopup>().SetUrl(string.Format("/webview/vote_event/vote_common.php?vote={0}&tf={1}", voteId, actionData));

        // Records the tutorial as seen at the same time as it opens; this is not waited on.
        StartCoroutine(VoteTutorialUpdateDao.Using(voteId, type));
    }

    /// <summary>
    /// WebView表示
    /// </summary>
    public void OnTapOpenWebView(string url)
    {
        // Sets the shared flag to 0 so the event web view dims behind the popup, and the close
        // callback sets it back to 1.
        SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), delegate
        {
            SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
        });
        popup.GetComponent<WebViewPopup>().SetUrl(url);
    }

    /// <summary>
    /// The prefab at popupPath must have a VoteCharaCommentPopup component, and its ticket callback
    /// refreshes the "003" count label.
    /// </summary>
    public void OnTapOpenPopup(string popupPath)
    {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>(popupPath), null);
        popup.GetComponent<VoteCharaCommentPopup>().ShowCharaCommentPop();
        popup.GetComponent<VoteCharaCommentPopup>().SetVoteHomeGetTicket(delegate
        {
            contentsTable.transform.Find(InitialNum + 3 + "/TicketHistoryButton/TicketCount").gameObject.GetComponent<UILabel>().text = string.Format(Message.VoteTicket, VoteHomeDao.TotalTicketCount);
        });
    }

    /// <summary>
    /// 集計データ取得・投票画面表示
    /// </summary>
    public void OnTapVoteOpenPopup(int charaId, int groupId, string popupPath)
    {
        // The popup is shown at once, and showVotePopupDao fills it after the server reply.
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>(popupPath), null);
        StartCoroutine(showVotePopupDao(charaId, groupId));
    }

    private IEnumerator showVotePopupDao(int charaId, int groupId)
    {
        // Request keys are vote_id, vote_chara_id and group_id, where group_id is 0 for a total
        // vote.
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("vote_id", voteId);
        sendDic.Add("vote_chara_id", charaId);
        sendDic.Add("group_id", groupId);

        yield return StartCoroutine(VoteSelectNumberDao.Using(sendDic));
        // Statuses 0 and 3 are the ones StartTask treats as not allowing votes, so the go-home
        // popup opens if the vote closed while the screen was open.
        if (VoteSelectNumberDao.VoteActiveStatusDto.ActiveStatus == 0 || VoteSelectNumberDao.VoteActiveStatusDto.ActiveStatus == 3)
        {
            openGoHomePopup();
        }
        // Finds the popup opened by OnTapVoteOpenPopup and tells it which character and vote to
        // show.
        VotePopup popup = FindObjectOfType<VotePopup>();
        popup.ShowPopup(charaId, voteId);
        popup.SetVoteHomeUseTicket(delegate
        {
            contentsTable.transform.Find(InitialNum + 3 + "/TicketHistoryButton/TicketCount").gameObject.GetComponent<UILabel>().text = string.Format(Message.VoteTicket, VoteHomeDao.TotalTicketCount);
        });
    }

    /// <summary>
    /// アンリミテッドチケット終了案内ポップアップ表示
    /// </summary>
    private void UnlimitedTicketFinishPopup()
    {
        // Shown only when unlimited ticket info exists and its TicketUseStatus is 2.
        if ((UserDao.UnlimitedTicketInfo != null) && (UserDao.UnlimitedTicketInfo.TicketUseStatus == 2))
        {
            // Pads the hour value to two digits, so 5 becomes "05:00:00".
            string finishDayTime = string.Format("{0:D2}:00:00", UserDao.UnlimitedTicketInfo.LimitTimeInterval);
            string formatMessage = string.Format(Message.UnlimitedTicketTimeOverNotScriptMessage, finishDayTime, UserDao.UnlimitedTicketInfo.TicketName);
            MessagePopup.Format mesFormat = new MessagePopup.Format();
            mesFormat.SetButton(Message.MoreRead, delegate
            {
                CommonPopupManager.ClosePopup();
                // The shop tab is stored in the session before the shop popup is created, so the
                // popup can open on the unlimited ticket tab.
                SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.UNLIMITED_TICKET);
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"));
            }, Message.Finish, delegate
            {
                // Choosing Finish closes the notice and shows a second, OK-only message.
                CommonPopupManager.ClosePopup();
                UnlimitedTicketFinishMessagePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(formatMessage, format: mesFormat);
        }
    }

    /// <summary>
    /// アンリミテッドチケット終了メッセージ表示
    /// </summary>
    private void UnlimitedTicketFinishMessagePopup()
    {
        MessagePopup.Format mesFormat = new MessagePopup.Format();
        mesFormat.SetButton(Message.OK, delegate
        {
            CommonPopupManager.ClosePopup();
        });
        CommonPopupManager.ShowSmallPopupMessage(Message.UnlimitedTicketFinishMessage, format: mesFormat);
    }
    /// <summary>
    /// 選挙チケットポップアップ表示
    /// </summary>
    private void OpenGetVoteTickePopup()
    {
        //選挙チケットポップアップ表示
        int voteTicket = VoteHomeDao.mVoteDto.TicketNumber;
        // The title is formatted with the ticket name and the number of tickets given.
        string title = string.Format(Message.VoteTicketAcquiredLabelTop
            , VoteHomeDao.mVoteDto.TicketName
            , voteTicket.ToString());
        string message = Message.VoteTicketComfirmMessageTop;

        MessagePopup.Format mesFormat = new MessagePopup.Format();
        mesFormat.SetButton(Message.Yes, delegate
        {
            CommonPopupManager.ClosePopup();
        });
        // The popup appears only for a positive ticket number, and in both branches the web view
        // is undimmed, either when the popup closes or at once.
        if (voteTicket > 0)
        {
            CommonPopupManager.ShowSmallPopupMessage(title + message, delegate
            {
                SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
            }, format: mesFormat);
        }
        else
        {
            SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
        }
    }

    /// <summary>
    /// 選挙チケット枚数取得・更新
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpdateTicketNumber()
    {
        // Asks the server for this vote's current ticket total.
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("vote_id", voteId);

        string responseData = string.Empty;
        // The callback stores the raw response text that is parsed after the loop.
        IEnumerator process = CommonWebRequest.Api("/api/get_vote_ticket_number_api.php", sendDic, delegate (string response)
        {
            responseData = response;
        });
        //レスポンスを待つ
        while (process.MoveNext())
        {
            // Advances the request enumerator by hand, one step per frame; whatever the request
            // yields is discarded, not run as a nested coroutine.
            yield return null;
        }
        //responseを辞書に変換する
        IDictionary<string, object> responseDataMap = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        //枚数が変わっていたら
        int ticketCount = System.Convert.ToInt32(responseDataMap["ticket_count"]);
        // The label is written only when the total changed, and the cached total in VoteHomeDao is
        // kept in step with it.
        if (ticketCount != VoteHomeDao.TotalTicketCount)
        {
            VoteHomeDao.TotalTicketCount = ticketCount;
            contentsTable.transform.Find(InitialNum + 3 + "/TicketHistoryButton/TicketCount").gameObject.GetComponent<UILabel>().text = string.Format(Message.VoteTicket, ticketCount);
        }
    }
    /// <summary>
    /// 親階層から子供を辿って全てのGameObjectを取得する
    /// </summary>
    private List<GameObject> GetAllChildren(GameObject obj)
    {
        // Gathers descendants depth-first, starting with the first child, and leaves out the root
        // itself; for A with children B (holding C) and D, the list is B, C, D.
        List<GameObject> children = new List<GameObject>();
        GetChildren(obj, ref children);
        return children;
    }
    private void GetChildren(GameObject obj, ref List<GameObject> allChildren)
    {
        Transform children = obj.transform;
        if (children.childCount == 0)
        {
            return;
        }
        foreach (Transform child in children)
        {
            allChildren.Add(child.gameObject);
            GetChildren(child.gameObject, ref allChildren);
        }
    }
}
