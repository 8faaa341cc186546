/*
 * Hosts a web page inside a popup and turns messages sent from that page into in-app actions.
 * Awake creates the native web view and routes every page message to callbackAction. Update then
 * shows or hides the view as the popup widget fades. SetUrl rewrites links to the app's own server
 * so their query values are encoded and carry device and session parameters, then loads the page.
 * Each page message is a command name plus '&'-separated key=value pairs. The command name picks a
 * popup to open, a scene to load, a movie or sound to play, or closes the popup, and most of these
 * pass their values through SessionData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ScriptEngine;

public class WebViewPopup : MonoBehaviour
{
    /// <summary>
    /// Set on the first close tap and never cleared, so any later taps neither log again nor close
    /// a second popup.
    /// </summary>
    private bool isClose = false;

    /// <summary>
    /// Remembers the visibility last given to the web view, so Update calls SetVisibility only when
    /// it changes rather than every frame.
    /// </summary>
    private bool isVisible = false;

    /// <summary> UIwidget </summary>
    private UIWidget mWidget;

    /// <summary> WebViewObject </summary>
    private WebViewObject mWebView;

    private Transform Label;

    private static Dictionary<string, int> Map_str;

    private static Action action;

    /// <summary>
    ///	初回フレーム更新直前処理
    /// </summary>
    private void Awake()
    {
        // ロード画面を表示
        CommonWebRequest.GetLoadingPanel().Visible(700);

        // The widget's alpha is read each frame in Update to decide whether the web view should be
        // visible.
        mWidget = GetComponent<UIWidget>();

        this.mWebView = SolteDor.VCWebViewUtility.CreateObject();
        // Making the web view a child of this popup means Unity destroys it along with the popup.
        this.mWebView.transform.parent = this.transform;
        // Every message the page sends comes back through this callback as one string and is
        // handled by callbackAction.
        this.mWebView.Init((eventMessage) =>
        {
            this.callbackAction(eventMessage);
        });

        SolteDor.VCWebViewUtility.VCSetViewSize(this.mWebView, 9, 16, 634f, 400f);
    }

    /// <summary>
    /// フレーム更新
    /// </summary>
    private void Update()
    {
        // The web view can only be switched on or off, so it follows the widget's fade with a 0.9
        // alpha threshold. While hidden it is shown once alpha reaches 0.9. While shown it is
        // hidden once alpha falls to 0.9 or below.
        if (this.isVisible == false)
        {
            // The loading panel opened in Awake is dismissed the first time the page becomes
            // visible.
            if (0.9f <= this.mWidget.alpha)
            {
                this.mWebView.SetVisibility(true);
                this.isVisible = true;

                // ロード表示を終了
                CommonWebRequest.GetLoadingPanel().Invisibul();
            }
        }
        else
        {
            if (this.mWidget.alpha <= 0.9f)
            {
                this.mWebView.SetVisibility(false);
                this.isVisible = false;
            }
        }
    }

    /// <summary>
    /// WebViewで読み込むページを変更する
    /// </summary>
    /// <param name="url">URL</param>
    public void SetUrl(string url)
    {
        // Links to the app's own server come back with encoded query values and extra parameters.
        // Links to any other host come back unchanged.
        url = GetWebViewUrl(url);

        // Only the part before '?' is logged, so the encoded parameters added by GetWebViewUrl
        // stay out of the log. A null URL is logged as it is, without calling Split.
        Debug.Log("WebView URL:" + (url != null ? url.Split('?')[0] : url));

        // The final URL, not the one passed in, is what gets stored in the session.
        SessionData.Set(SessionDataKey.WEBVIEW_URL, url);
        this.mWebView.LoadURL(url);
    }

    /// <summary>
    /// 閉じるボタンが押された時
    /// </summary>
    public void OnCloseButton()
    {
        if (!isClose)
        {
            // The tap is logged with the current scene name before the popup closes.
            // StartCoroutine runs on this component.
            StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ButtonTap, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "WebviewPopup", "CloseButton", string.Empty));

            isClose = true;
            CommonPopupManager.ClosePopup();
        }
    }

    /// <summary>
    /// コールバック
    /// </summary>
    /// <param name="catchEvent"></param>
    private void callbackAction(string catchEvent)
    {
        // Parses a message such as "StoryPlay&scenario_id=12&play_mode=1". The first '&' segment,
        // "StoryPlay", becomes the command, and the key=value segments fill param with string
        // values. A segment without '=' adds nothing. In "a=b=c" only "b" is kept as the value.
        Dictionary<string, object> param = new Dictionary<string, object>();
        string[] splitPath = catchEvent.Split('&');
        for (int i = 0; i < splitPath.Length; i++)
        {
            string[] splitParam = splitPath[i].Split('=');
            if (splitParam.Length > 1)
            {
                // Dictionary.Add throws ArgumentException if the same key appears twice in one
                // message.
                param.Add(splitParam[0], splitParam[1]);
            }
        }

        // Only the command segment is compared, and it must match exactly and with the same case.
        // An unknown command does nothing.
        if (splitPath[0].Equals("StoryPlay"))
        {
            // TutorialTitleRecommend
            if (SessionData.Get<bool>(SessionDataKey.TUTORIAL_TITLE_RECOMMEND))
            {
                // The flag is deleted before the log call, so the tutorial recommendation tap is
                // logged only once.
                SessionData.Delete(SessionDataKey.TUTORIAL_TITLE_RECOMMEND);
                StartCoroutine(LogCallDao.DoLogCallPostAPI(string.Format(Message.TapTitleRecommendWebView, SessionData.Get<int>(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID)), LogCallDao.LOG_TYPE.TAPLOG, 1.0f));
            }

            //Adjustイベントリプレイ(prologue)
            if (SessionData.Get<int>(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID) != 0)
            {
                // The tracking event is sent only when a tutorial title token id is stored, that
                // is, when it is not 0.
                AdjustSettings.TrackEventTutorialPrologue(SessionData.Get<int>(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID));
            }

            // The page's key for play mode is the enum member's name in lower case. For
            // SessionDataKey.PLAY_MODE that gives "play_mode".
            string play_mode = SessionDataKey.PLAY_MODE.ToString().ToLower();
            // Only one story id is stored, with scenario_id taking priority, then chapter_id, then
            // gstory_id. For example, "scenario_id=3&chapter_id=5" stores only scenario 3.
            // Convert.ToInt32 throws FormatException if the value is not a whole number.
            if (param.ContainsKey("scenario_id") && (param["scenario_id"] != null))
            {
                SessionData.Set(SessionDataKey.STORY_SCENARIO_ID, Convert.ToInt32(param["scenario_id"]));
            }
            else if (param.ContainsKey("chapter_id") && (param["chapter_id"] != null))
            {
                SessionData.Set(SessionDataKey.STORY_CHAPTER_ID, Convert.ToInt32(param["chapter_id"]));
            }
            else if (param.ContainsKey("gstory_id") && (param["gstory_id"] != null))
            {
                SessionData.Set(SessionDataKey.STORY_GSTORY_ID, Convert.ToInt32(param["gstory_id"]));
            }
            if (param.ContainsKey(play_mode) && (param[play_mode] != null))
            {
                int num = Convert.ToInt32(param[play_mode]);
                // Enum.ToObject accepts any integer, so a number with no named PlayMode member is
                // still stored as that value.
                PlaySetting.E_PlayMode e_PlayMode = (PlaySetting.E_PlayMode)Enum.ToObject(typeof(PlaySetting.E_PlayMode), num);
                SessionData.Set(SessionDataKey.PLAY_MODE, e_PlayMode);
            }
            // Sets the session's scene name from the page. "TitleListScene" is stored as
            // TitleScene here, and any name not listed leaves the stored scene unchanged.
            if (param.ContainsKey("scene_name") && (param["scene_name"] != null))
            {
                switch (param["scene_name"].ToString())
                {
                    case "HomeScene":
                        SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.HomeScene);
                        break;
                    case "TitleScene":
                        SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.TitleScene);
                        break;
                    case "BookshelfScene":
                        SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.BookshelfScene);
                        break;
                    case "TopScene":
                        SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.TopScene);
                        break;
                    case "TitleListScene":
                        SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.TitleScene);
                        break;
                }
            }

            // The popup is closed and both webview flags are set before the story scene starts
            // loading.
            CommonPopupManager.ClosePopup();
            SessionData.Set(SessionDataKey.WEBVIEW_STORY_START_FLAG, 1);
            SessionData.Set(SessionDataKey.WEBVIEW_POPUP_FLAG, 1);
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
        }
        else if (splitPath[0].Equals("ChatStoryPlay"))
        {
            // Same flow as StoryPlay, but it marks the story as a chat story and skips the
            // tutorial logging, the tracking event and play mode.
            SessionData.Set(SessionDataKey.CHAT_STORY_FLAG, true);
            if (param.ContainsKey("scenario_id") && (param["scenario_id"] != null))
            {
                SessionData.Set(SessionDataKey.STORY_SCENARIO_ID, Convert.ToInt32(param["scenario_id"]));
            }
            else if (param.ContainsKey("chapter_id") && (param["chapter_id"] != null))
            {
                SessionData.Set(SessionDataKey.STORY_CHAPTER_ID, Convert.ToInt32(param["chapter_id"]));
            }
            else if (param.ContainsKey("gstory_id") && (param["gstory_id"] != null))
            {
                SessionData.Set(SessionDataKey.STORY_GSTORY_ID, Convert.ToInt32(param["gstory_id"]));
            }
            if (param.ContainsKey("scene_name") && (param["scene_name"] != null))
            {
                switch (param["scene_name"].ToString())
                {
                    case "HomeScene":
                        SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.HomeScene);
                        break;
                    case "TitleScene":
                        SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.TitleScene);
                        break;
                    case "BookshelfScene":
                        SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.BookshelfScene);
                        break;
                    case "TopScene":
                        SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.TopScene);
                        break;
                    case "TitleListScene":
                        SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.TitleScene);
                        break;
                }
            }

            CommonPopupManager.ClosePopup();
            SessionData.Set(SessionDataKey.WEBVIEW_STORY_START_FLAG, 1);
            SessionData.Set(SessionDataKey.WEBVIEW_POPUP_FLAG, 1);
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
        }
        else if (splitPath[0].Equals("ExternalLink"))
        {
            // Asks for confirmation first. Yes closes the confirmation and opens the link in the
            // device's browser, and No only closes the confirmation.
            if (param.ContainsKey("url") && (param["url"] != null))
            {
                MessagePopup.Format format = new MessagePopup.Format();
                format.SetButton(
                    Message.Yes,
                    () =>
                    {
                        CommonPopupManager.ClosePopup();
                        string url = catchEvent.Replace("ExternalLink&url=", string.Empty);
                        Application.OpenURL(url);
                    },
                    Message.No,
                    () =>
                    {
                        CommonPopupManager.ClosePopup();
                    });
                CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, null, 20, format, false, false, "[0e1438]");
            }
        }
        else if (splitPath[0].Equals("DetailPopup"))
        {
            if (param.ContainsKey("gstory_id") && (param["gstory_id"] != null))
            {
                if (param.ContainsKey("buy_route") && (param["buy_route"] != null))
                {
                    // The purchase route, if sent, is stored before the detail popup opens.
                    SessionData.Set(SessionDataKey.TAPLOG_BUY_ROUTE, Convert.ToInt32(param["buy_route"]));
                }

                GameObject detail_popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
                detail_popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(Convert.ToInt32(param["gstory_id"]));
            }
        }
        else if (splitPath[0].Equals("SceneMove"))
        {
            if (param.ContainsKey("scene_name") && (param["scene_name"] != null))
            {
                // The web popup is closed before the switch, so an unknown scene_name closes it
                // without loading any scene.
                CommonPopupManager.ClosePopup();
                switch (param["scene_name"].ToString())
                {
                    case "HomeScene":
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
                        break;
                    case "TitleScene":
                        // title_id is read without checking it is present, so a TitleScene move
                        // with no title_id throws KeyNotFoundException. tab_id and chara_id are
                        // optional.
                        SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, Convert.ToInt32(param["title_id"]));
                        if (param.ContainsKey("tab_id") && (param["tab_id"] != null))
                        {
                            SessionData.Set(SessionDataKey.TITLE_SCENE_SELECT_TAB_FROM_WEBVIEW, Convert.ToInt32(param["tab_id"]));
                        }
                        if (param.ContainsKey("chara_id") && (param["chara_id"] != null))
                        {
                            SessionData.Set(SessionDataKey.TITLE_SCENE_SELECT_CHARA, Convert.ToInt32(param["chara_id"]));
                        }
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
                        break;
                    case "MyPageScene":
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyPageScene));
                        break;
                    case "BookshelfScene":
                        if (param.ContainsKey("tab_id") && (param["tab_id"] != null))
                        {
                            SessionData.Set(SessionDataKey.BOOKSHELF_SELECT_TAB, Convert.ToInt32(param["tab_id"]));
                        }
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.BookshelfScene));
                        break;
                    case "TitleListScene":
                        SessionData.Set(SessionDataKey.SEARCHTOP_TAB, SearchTop.DefaultTab.title);
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
                        break;
                    case "SearchScene":
                        SessionData.Set(SessionDataKey.SEARCHTOP_TAB, SearchTop.DefaultTab.search);
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
                        break;
                    case "TopScene":
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
                        break;
                    case "VoteHomeScene":
                        // Each vote scene clears the stored vote id and name, then refills them
                        // from the current vote event held by HomeDao.
                        SessionData.Delete(SessionDataKey.VOTE_ID);
                        SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
                        SessionData.Set(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                        SessionData.Set(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
                        break;
                    case "VoteOfficeScene":
                        SessionData.Delete(SessionDataKey.VOTE_ID);
                        SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
                        SessionData.Set(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                        SessionData.Set(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteOfficeScene));
                        break;
                    case "VoteRankingScene":
                        SessionData.Delete(SessionDataKey.VOTE_ID);
                        SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
                        SessionData.Set(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                        SessionData.Set(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteRankingScene));
                        break;
                    case "MyRoomScene":
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
                        break;
                    case "GachaEventListScene":
                        SessionData.Set(SessionDataKey.GACHA_EVENT_LIST_SCENE_DISPLAY_TAB, GachaEventListSceneController.TAB.ACTIVE);
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventListScene));
                        break;
                    case "GachaEventTopScene":
                        // gacha_event_id is required here in the same way as title_id above.
                        SessionData.Delete(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID);
                        SessionData.Set(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, Convert.ToInt32(param["gacha_event_id"]));
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
                        break;
                }
            }
        }
        else if (splitPath[0].Equals("IllustPopup"))
        {
            if (param.ContainsKey("illust_path") && (param["illust_path"] != null))
            {
                //URL作成
                string url = MasterDao.SetPathUrl(param["illust_path"].ToString(), MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);

                GameObject ad_popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/AlbumDownloadPopup"), null);
                ad_popup.GetComponent<AlbumDownloadPopup>().SetThumnailTexture(url, true);
            }
        }
        else if (splitPath[0].Equals("CouponPopup"))
        {
            if (param.ContainsKey("get_item_id") && (param["get_item_id"] != null) &&
                param.ContainsKey("coupon_type_id") && (param["coupon_type_id"] != null))
            {
                int get_item_id = Convert.ToInt32(param["get_item_id"]);
                int coupon_type_id = Convert.ToInt32(param["coupon_type_id"]);
                GameObject coupon_popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CouponDetailPopup"), null);
                coupon_popup.GetComponent<CouponDetailPopup>().ShowCouponDetailPopup(get_item_id, coupon_type_id, Convert.ToInt32(CouponDetailPopup.POPUP_MODE.USE));
            }
        }
        else if (splitPath[0].Equals("MovieStart"))
        {
            if (param.ContainsKey("movie_path") && (param["movie_path"] != null))
            {
                //URL作成
                string url = MasterDao.SetPathUrl(param["movie_path"].ToString(), MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);

                // The movie's return scene is the current scene, or HomeScene if none is stored.
                // The flag records that playback started from the web view.
                SessionData.Set(SessionDataKey.MOVIE_RETURN_SCENE, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene));
                SessionData.Set(SessionDataKey.WEBVIEW_POPUP_FLAG, 1);

                GameObject camera = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Panel/DownloadMoviePanel"), null);
                camera.GetComponent<DownloadMoviePanel>().LocalMoviePlay(url, "webview_movie");
            }
        }
        else if (splitPath[0].Equals("SeemorePopup"))
        {
            if (param.ContainsKey("layout_id") && (param["layout_id"] != null) &&
                param.ContainsKey("layout_type") && (param["layout_type"] != null))
            {
                // popup_id is optional and is 0 when the page does not send it.
                int pId = 0;
                if (param.ContainsKey("popup_id") && (param["popup_id"] != null))
                {
                    pId = Convert.ToInt32(param["popup_id"]);
                }
                IList<MHomeLayoutBannerDto> lMHomeLayoutBannerDto = new List<MHomeLayoutBannerDto>();
                lMHomeLayoutBannerDto = HomeDao.MHomeLayoutBannerDao.GetDtoListLayout(Convert.ToInt32(param["layout_id"]));
                // Banners already held by HomeDao are shown straight away. If there are none,
                // StartSeemoreInfoTask loads them first and shows the popup afterwards, with type
                // 1 meaning a banner layout.
                if (lMHomeLayoutBannerDto != null && lMHomeLayoutBannerDto.Count != 0)
                {
                    GameObject seek_popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), null);
                    seek_popup.GetComponent<SeeMorePopup>().ShowSeeMorePopup(Convert.ToInt32(param["layout_type"]), Convert.ToInt32(param["layout_id"]), lMHomeLayoutBannerDto, pId);
                }
                else
                {
                    //レイアウトID,レイアウトタイプ,ポップアップID
                    Dictionary<string, object> sendDic = new Dictionary<string, object>();
                    sendDic.Add("layout_id", Convert.ToInt32(param["layout_id"]));
                    sendDic.Add("layout_type", Convert.ToInt32(param["layout_type"]));
                    sendDic.Add("popup_id", pId);
                    StartCoroutine(StartSeemoreInfoTask(sendDic, 1));
                }
            }
        }
        else if (splitPath[0].Equals("SeemoreFeaturePopup"))
        {
            if (param.ContainsKey("group_id") && (param["group_id"] != null) &&
                param.ContainsKey("layout_id") && (param["layout_id"] != null))
            {
                int pId = 0;
                if (param.ContainsKey("popup_id") && (param["popup_id"] != null))
                {
                    pId = Convert.ToInt32(param["popup_id"]);
                }
                IList<MFeatureListDto> lMFeatureListDto = new List<MFeatureListDto>();
                lMFeatureListDto = HomeDao.MFeatureListDao.GetGroupIdDtoList(Convert.ToInt32(param["group_id"]));
                IDictionary<int, IList<MFeatureGroupDto>> dMFeatureGroupDtoList = HomeDao.MFeatureGroupDao.GetHomeLayoutDtoList(Convert.ToInt32(param["layout_id"]));
                // && binds tighter than ||, so the popup opens at once if either the feature list
                // or the layout's group map is non-empty. Otherwise the data is loaded first
                // through StartSeemoreInfoTask with type 2.
                if (lMFeatureListDto != null && lMFeatureListDto.Count != 0 || dMFeatureGroupDtoList != null && dMFeatureGroupDtoList.Count != 0)
                {
                    string displayName = string.Empty;
                    // Goes through every group in every layout entry, and the label of the last
                    // group whose id matches group_id is used as the title. It stays empty if none
                    // match.
                    foreach (int key in dMFeatureGroupDtoList.Keys)
                    {
                        foreach (MFeatureGroupDto dto in dMFeatureGroupDtoList[key])
                        {
                            if (dto.GroupId == Convert.ToInt32(param["group_id"]))
                            {
                                displayName = dto.DisplayLabel;
                            }
                        }
                    }

                    GameObject seek_popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), null);
                    seek_popup.GetComponent<SeeMorePopup>().ShowSeeMoreFeaturePopup(lMFeatureListDto, displayName, pId);
                }
                else
                {
                    //レイアウトID,グループID,ポップアップID
                    Dictionary<string, object> sendDic = new Dictionary<string, object>();
                    sendDic.Add("layout_id", Convert.ToInt32(param["layout_id"]));
                    sendDic.Add("group_id", Convert.ToInt32(param["group_id"]));
                    sendDic.Add("popup_id", pId);
                    StartCoroutine(StartSeemoreInfoTask(sendDic, 2));
                }
            }
        }
        else if (splitPath[0].Equals("SeemoreBundlePopup"))
        {
            if (param.ContainsKey("layout_id") && (param["layout_id"] != null))
            {
                int pId = 0;
                if (param.ContainsKey("popup_id") && (param["popup_id"] != null))
                {
                    pId = Convert.ToInt32(param["popup_id"]);
                }
                GameObject seek_popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), null);
                // Unlike the other "see more" commands, this one does not check or load any data
                // before opening the popup.
                seek_popup.GetComponent<SeeMorePopup>().ShowSeeMoreBundlPopup(Convert.ToInt32(param["layout_id"]), pId, null);
            }
        }
        else if (splitPath[0].Equals("DetailBundlePopup"))
        {
            if (param.ContainsKey("bundle_id") && (param["bundle_id"] != null))
            {
                GameObject bundle_popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/BundleDetailPopup"), null);
                bundle_popup.GetComponent<BundleDetailPopup>().ShowBundleDetailPopup(Convert.ToInt32(param["bundle_id"]));
            }
        }
        else if (splitPath[0].Equals("BGMPopup"))
        {
            if (param.ContainsKey("bgm_path") && (param["bgm_path"] != null))
            {
                GameObject seek_popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/BgmPlayPopup"), null);
                seek_popup.GetComponent<BgmPlayPopup>().LocalBgmPlay(param["bgm_path"].ToString(), BgmPlayPopup.DIRECTORY_TYPE.DEFAULT);
            }
        }
        else if (splitPath[0].Equals("ShopPopup"))
        {
            // "history" keeps the initial POINT tab, and an unknown or missing tab also falls back
            // to POINT.
            ShopPopup.TAB ShopPopupId = ShopPopup.TAB.POINT;
            string showScene = "point";

            if (param.ContainsKey("tab") && (param["tab"] != null))
            {
                showScene = param["tab"].ToString();
            }

            switch (showScene)
            {
                case ("point"):
                    ShopPopupId = ShopPopup.TAB.POINT;
                    break;
                case ("history"):
                    break;
                case ("subscribe"):
                    ShopPopupId = ShopPopup.TAB.SUBSCRIBE;
                    break;
                case ("heart"):
                    ShopPopupId = ShopPopup.TAB.HEART;
                    break;
                case ("limit_ticket"):
                    ShopPopupId = ShopPopup.TAB.UNLIMITED_TICKET;
                    break;
                default:
                    ShopPopupId = ShopPopup.TAB.POINT;
                    break;
            }

            // The tab is stored in the session before the shop popup is created. The popup itself
            // receives no tab argument.
            SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopupId);
            GameObject shopPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"), null);
        }
        else if (splitPath[0].Equals("CampaignListPopup"))
        {
            if (param.ContainsKey("title_id") && (param["title_id"] != null))
            {
                GameObject campaign_popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CampaignPopup"), null);
                campaign_popup.GetComponent<CampaignPopup>().ShowCampaignPopup(Convert.ToInt32(param["title_id"]), 1);
            }
        }
        else if (splitPath[0].Equals("ChallengePopup"))
        {
            GameObject challengePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ChallengePopup"), null);
        }
        else if (splitPath[0].Equals("ClosePopup"))
        {
            // Closes through CommonPopupManager, just as the close button does, but without the
            // tap log and without setting isClose.
            CommonPopupManager.ClosePopup();
        }
    }

    /// <summary>
    /// Runs only after callbackAction found no cached data. It waits for SeemoreInfoDao.Using to
    /// finish loading, then rereads HomeDao and opens the same popup that callbackAction would
    /// have. sendDic already holds the values as ints.
    /// </summary>
    public IEnumerator StartSeemoreInfoTask(Dictionary<string, object> sendDic, int type)
    {
        yield return StartCoroutine(SeemoreInfoDao.Using(sendDic));

        // type 1 reopens the banner layout and type 2 the feature group. Any other value loads the
        // data but shows nothing.
        if (type == 1)
        {
            IList<MHomeLayoutBannerDto> lMHomeLayoutBannerDto = new List<MHomeLayoutBannerDto>();
            lMHomeLayoutBannerDto = HomeDao.MHomeLayoutBannerDao.GetDtoListLayout(Convert.ToInt32(sendDic["layout_id"]));
            GameObject seek_popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), null);
            seek_popup.GetComponent<SeeMorePopup>().ShowSeeMorePopup(Convert.ToInt32(sendDic["layout_type"]), Convert.ToInt32(sendDic["layout_id"]), lMHomeLayoutBannerDto, Convert.ToInt32(sendDic["popup_id"]));
        }
        else if (type == 2)
        {
            IList<MFeatureListDto> lMFeatureListDto = new List<MFeatureListDto>();
            lMFeatureListDto = HomeDao.MFeatureListDao.GetGroupIdDtoList(Convert.ToInt32(sendDic["group_id"]));
            IDictionary<int, IList<MFeatureGroupDto>> dMFeatureGroupDtoList = HomeDao.MFeatureGroupDao.GetHomeLayoutDtoList(Convert.ToInt32(sendDic["layout_id"]));
            string displayName = string.Empty;
            foreach (int key in dMFeatureGroupDtoList.Keys)
            {
                foreach (MFeatureGroupDto dto in dMFeatureGroupDtoList[key])
                {
                    if (dto.GroupId == Convert.ToInt32(sendDic["group_id"]))
                    {
                        displayName = dto.DisplayLabel;
                    }
                }
            }

            // After loading, the popup opens without checking whether the lists are empty. This
            // differs from the check callbackAction makes before loading.
            GameObject seek_popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), null);
            seek_popup.GetComponent<SeeMorePopup>().ShowSeeMoreFeaturePopup(lMFeatureListDto, displayName, Convert.ToInt32(sendDic["popup_id"]));
        }
    }

    /// <summary>
    /// WebViewで読み込むURLを取得する
    /// </summary>
    /// <param name="url">URL</param>
    /// <returns></returns>
    private static string GetWebViewUrl(string url)
    {
        //ベースURLを作成
        System.Uri baseUri = new System.Uri("https://app.example");
        //URLを作成
        System.Uri checkUri = new System.Uri(baseUri, url);
        //URLチェック判定
        if (CheckOwnServer(checkUri.GetLeftPart(System.UriPartial.Authority)))
        {
            //リクエストパラメータ取得
            string paramString = GetRequestParamsToString(checkUri.Query);
            // A relative url is resolved against the fixed base address, while an absolute url
            // keeps its own host. When the scheme, host and port match the app's own server, the
            // URL is rebuilt as scheme, host and path plus the query returned by
            // GetRequestParamsToString, and any fragment is dropped. For example, "/news?id=5"
            // becomes the base address plus "/news" with an encoded id and the standard
            // parameters.
            return checkUri.GetLeftPart(System.UriPartial.Path) + paramString;
        }

        // Any other host returns the caller's string as it was passed in, not the resolved Uri.
        return url;
    }

    /// <summary>
    /// 自サーバー判定を行う
    /// </summary>
    /// <param name="domain">ドメイン</param>
    /// <returns></returns>
    private static bool CheckOwnServer(string domain)
    {
        // The argument is GetLeftPart(Authority), so it includes the scheme and any port, and the
        // match must be exact. An address with the same host but http or an explicit port is not
        // treated as the own server.
        if (domain == "https://app.example")
        {
            return true;
        }

        if (domain == "https://app.example")
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// リクエストパラメータを取得する
    /// </summary>
    /// <param name="queryString">クエリ文字列</param
    /// <returns></returns>
    public static string GetRequestParamsToString(string queryString = null)
    {
        //パラメータ作成
        Dictionary<string, string> newParam = null;
        // A null query skips parsing, so the result holds only the standard parameters that
        // GetRequestParams adds.
        if (queryString != null)
        {
            newParam = StringUtility.ParseQueryString(queryString);
        }

        // Values are encoded and the standard keys are added before the dictionary is turned back
        // into a query string.
        string paramString = StringUtility.ToQueryString(GetRequestParams(newParam));

        return paramString;
    }

    /// <summary>
    /// リクエストパラメータを取得する
    /// </summary>
    /// <param name="param">パラメータ</param>
    /// <returns></returns>
    private static Dictionary<string, string> GetRequestParams(Dictionary<string, string> param = null)
    {
        // A null parameter set is replaced with an empty one, so the standard keys can still be
        // added.
        if (param == null)
        {
            param = new Dictionary<string, string>();
        }

        // 値が数値なら暗号化し、Decodeできるなら暗号化済みとする。
        List<string> list = new List<string>(param.Keys);
        // Copying the keys into a list first lets the loop overwrite values without enumerating
        // the dictionary it changes.
        foreach (string key in list)
        {
            string value = string.Empty;
            // A numeric value is always encoded. Any other value is encoded unless it already
            // decodes to a non-empty string, in which case it is taken as already encoded and
            // kept. This keeps values from being encoded twice when a URL passes through here
            // again.
            if (StringUtility.IsNumeric(param[key]))
            {
                value = EncryptUtility.Encode(param[key]);
            }
            else
            {
                try
                {
                    string decodeValue = EncryptUtility.Decode(param[key]);
                 // An empty decode result means the value was not valid encoded text, so it is
                 // encoded like plain text.
                 if (decodeValue == string.Empty)
                 {
                     value = EncryptUtility.Encode(param[key]);
                 }
                 else
                 {
                        value = param[key];
                 }
                }
                catch (System.FormatException)
                {
                    // A value that Decode rejects with FormatException is treated as plain text
                    // and encoded. Any other exception is not caught here.
                    value = EncryptUtility.Encode(param[key]);
                }
            }

            param[key] = value;
        }

        // The standard keys are written after the loop, so they replace any same-named values from
        // the page URL. dlap_uid is the one added value that is not encoded.
        param["dlap_uid"] = SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.UID);
        param["install_token"] = EncryptUtility.Encode(SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.INSTALL_TOKEN));
        param["platform_id"] = EncryptUtility.Encode(SolteDor.VCPlugin.GetPlatformID().ToString());
        param["appli_version"] = EncryptUtility.Encode(SolteDor.VCPlugin.GetAppliVersion(false));
        param["integrate_flag"] = EncryptUtility.Encode(true.ToString());
        // The screen parameter carries the current scene name, so the page's requests reflect
        // where the popup was opened.
        param[EventLogDao.SCREEN] = EncryptUtility.Encode(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString());
        
        // The same dictionary that was passed in is returned, with its values changed in place.
        return param;
    }
}
