/*
 * Hosts an in-game web page and turns the page's script callbacks into game actions such as scene
 * loads, popups, story playback and opening an external browser. Awake creates the native web
 * view, registers callbackAction as its script callback and positions the view, and SetUrl loads a
 * page after rewriting URLs on the fixed base server. Update ties the view's visibility to the
 * host widget's alpha. Most callback branches set SessionDataKey.NO_POPUP_WEBVIW to 0 while their
 * popup is open and back to 1 in the popup's close callback, so that flag is shared state that
 * other code reads. StartSeemoreInfoTask is the async fallback for the SeeMore branches when local
 * master data has nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using System.Collections;

/// <summary>
/// WebView
/// </summary>
public class EventWebviewPanel : MonoBehaviour
{

    /// <summary>
    /// Whether the native view is currently shown, so SetVisibility and hiding the loading panel
    /// run only when alpha crosses the threshold, not every frame.
    /// </summary>
    bool isVisible;

    /// <summary>
    /// Host NGUI widget whose alpha drives the web view's visibility in Update.
    /// </summary>
    UIWidget mWidget;
    /// <summary>
    /// Native web view child created in Awake; SetUrl and Update need it to exist, so they rely on
    /// Awake having run first.
    /// </summary>
    WebViewObject mWebView;

    /// <summary>
    /// Sets up the web view once per component: it shows the loading panel, creates and parents the
    /// view, registers the script callback and fixes the view's position before any page is loaded.
    /// </summary>
    void Awake()
    {

        // The loading panel stays up until Update first sees the widget's alpha reach 0.9 and
        // hides it there.
        CommonWebRequest.GetLoadingPanel().Visible(700);

        // The widget must be on the same GameObject; Update reads its alpha every frame.
        mWidget = gameObject.GetComponent<UIWidget>();
        // Parenting to this transform keeps the view's object tied to this panel's lifetime in the
        // hierarchy.
        mWebView = SolteDor.VCWebViewUtility.CreateObject(null);
        mWebView.transform.parent = this.transform;

        // Every message the page sends through its script bridge arrives as one string and is
        // routed to callbackAction.
        mWebView.Init(
            (catchEvent) =>
            {
                // JavaScript処理
                this.callbackAction(catchEvent);
            },
            false,
            string.Empty,
            null,
            null,
            null,
            false);

        // 初期は非表示になるので、ポジション設定だけ先に。
        SolteDor.VCWebViewUtility.VCSetViewSize(mWebView, 9, 16, 274, 475, -215f);
    }

    /// <summary>
    /// The web view here only has a shown/hidden switch, so it follows the widget's fade by
    /// switching at an alpha of 0.9 instead of fading.
    /// </summary>
    void Update()
    {
        // Hidden state: wait for the widget to fade in far enough before showing the native view.
        if (!isVisible)
        {
            // For example an alpha of 0.95 shows the view and ends the loading panel started in
            // Awake.
            if (0.9f <= mWidget.alpha)
            {
                mWebView.SetVisibility(true);
                isVisible = true;
                CommonWebRequest.GetLoadingPanel().Invisibul();
            }
        }
        else
        {
            // Shown state: hide the native view once the widget fades back to 0.9 or below.
            if (mWidget.alpha <= 0.9f)
            {
                mWebView.SetVisibility(false);
                isVisible = false;
            }
        }
    }

    /// <summary>
    /// Loads a page in the web view; the final URL, after the own-server rewrite, is also stored
    /// under SessionDataKey.WEBVIEW_URL for other code to read.
    /// </summary>
    public void SetUrl(string url)
    {

        // 送信するParamを設定
        url = GetWebViewUrl(url);

        Debug.Log("WebView URL:" + url);

        // The stored value is the rewritten URL, not the argument as passed in.
        SessionData.Set(SessionDataKey.WEBVIEW_URL, url);
        mWebView.LoadURL(url);
    }

    // WebViewのURL作成
    private static string GetWebViewUrl(string url)
    {
        // Uriクラスを取得
        System.Uri baseUri = new System.Uri("https://webview.example");
        // A relative url resolves against the base, while an absolute url replaces it; for example
        // "event?id=3" becomes the base host with path "/event" and query "?id=3".
        System.Uri baseUri2 = new System.Uri(baseUri, url);

        //自サーバーかチェック
        if (CheckOwnServer(baseUri2.GetLeftPart(UriPartial.Authority)))
        {
            // GetLeftPart(Path) keeps scheme, host and path but drops the query and fragment, so
            // the query is rebuilt by WebViewPopup.GetRequestParamsToString from the original
            // "?id=3" and appended after the path.
            string queryParam = WebViewPopup.GetRequestParamsToString(baseUri2.Query);
            // Pathに変数郡をくっつけたものを返却する
            return baseUri2.GetLeftPart(UriPartial.Path) + queryParam;
        }
        else
        {
            // URLs on any other host are loaded exactly as passed, without the added request
            // parameters.
            return url;
        }
    }

    // 自サーバーのドメインチェック
    private static bool CheckOwnServer(string domain)
    {

        // The argument is GetLeftPart(Authority), i.e. scheme plus host plus any non-default port,
        // and it must equal the base string exactly, so another scheme or an explicit non-default
        // port does not count as the own server.
        if (domain == "https://webview.example")
        {
            return true;
        }
        if (domain == "https://webview.example")
        {
            return true;
        }

        return false;
    }

    // 送信クエリを取得
    private static Dictionary<string, string> GetRequestParams(Dictionary<string, string> param = null)
    {

        // Dicがnullの場合
        if (param == null)
        {
            // With no input, the result holds only the five common parameters added below.
            param = new Dictionary<string, string>();
        }
        else
        {
            // Keys are copied first so values can be overwritten in the loop without enumerating
            // the live key collection while it is written to.
            List<string> listKey = new List<string>(param.Keys);

            foreach (string key in listKey)
            {
                string encodeValue = string.Empty;
                // Numeric values are always encoded.
                if (StringUtility.IsNumeric(param[key]))
                {
                    encodeValue = EncryptUtility.Encode(param[key]);
                }
                else
                {
                    try
                    {
                        // Non-numeric values are test-decoded: a non-empty decode result means the
                        // value is taken as already encoded and kept, so it is not encoded twice.
                        string decodeValue = EncryptUtility.Decode(param[key]);
                        // An empty decode result counts as not encoded, so the raw value is
                        // encoded.
                        if (decodeValue == string.Empty)
                        {
                            encodeValue = EncryptUtility.Encode(param[key]);
                        }
                        else
                        {
                            encodeValue = param[key];
                        }
                    }
                    catch (FormatException)
                    {
                        // A value that Decode rejects with FormatException is treated as plain
                        // text and encoded.
                        encodeValue = EncryptUtility.Encode(param[key]);
                    }
                }
                param[key] = encodeValue;
            }
        }

        // 共通のパラメーターを追加
        param["dlap_uid"] = SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.UID);
        // Common parameters are written after the loop, so they replace any caller entries of the
        // same name; the uid is stored as read while the other four go through Encode.
        param["install_token"] = EncryptUtility.Encode(SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.INSTALL_TOKEN));
        param["platform_id"] = EncryptUtility.Encode(SolteDor.VCPlugin.GetPlatformID().ToString());
        param["appli_version"] = EncryptUtility.Encode(SolteDor.VCPlugin.GetAppliVersion(false));
        param["integrate_flag"] = EncryptUtility.Encode(true.ToString());
        return param;
    }

    /// <summary>
    /// JavaScript処理
    /// </summary>
    /// <param name="catchEvent">Catch event.</param>
    void callbackAction(string catchEvent)
    {

        // The message is a command name followed by key=value pairs, all joined with '&'; values
        // are kept as strings and are not URL-decoded.
        Dictionary<string, object> queryParam = new Dictionary<string, object>();

        // URLを分割
        string[] arrayParam = catchEvent.Split('&');

        // 分割したクエリをポップアップ用に変数に格納
        foreach (string str in arrayParam)
        {
            // Only the first two '=' pieces are used: "url=a=b" stores "a" for url.
            string[] paramList = str.Split('=');
            // Pieces without '=' are skipped, which is how the leading command name stays out of
            // queryParam.
            if (paramList.Length > 1)
            {
                // A repeated key makes Dictionary.Add throw ArgumentException, which ends this
                // callback before any command runs.
                queryParam.Add(paramList[0], paramList[1]);
            }
        }

        // ####################
        // ストーリーを再生
        // ####################
        if (arrayParam[0].Equals("StoryPlay"))
        {
            // When the recommend flag from the tutorial is still set, it is cleared and a tap log
            // naming the tutorial token id is posted, so the log is sent only once.
            if (SessionData.Get<bool>(SessionDataKey.TUTORIAL_TITLE_RECOMMEND))
            {
                // チュートリアルプロローグ残存セッションクリア
                SessionData.Delete(SessionDataKey.TUTORIAL_TITLE_RECOMMEND);
                StartCoroutine(LogCallDao.DoLogCallPostAPI(string.Format(Message.TapTitleRecommendWebView, SessionData.Get<int>(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID)), LogCallDao.LOG_TYPE.TAPLOG));
            }

            // A token id of 0 means no tutorial title, so tracking is skipped.
            if (SessionData.Get<int>(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID) != 0)
            {
                // チュートリアルのプロローグ再生時計測
                AdjustSettings.TrackEventTutorialPrologue(SessionData.Get<int>(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID));
            }

            // プレイモード再生タイプ判定
            string playMode = SessionDataKey.PLAY_MODE.ToString().ToLower();

            // シナリオID
            if (queryParam.ContainsKey("scenario_id") && queryParam["scenario_id"] != null)
            {
                // Only the first present id of scenario_id, chapter_id and gstory_id is stored, in
                // that order; for example a message with both scenario_id and gstory_id stores
                // only the scenario id, and ids left over from earlier sessions are not cleared
                // here.
                SessionData.Set(SessionDataKey.STORY_SCENARIO_ID, Convert.ToInt32(queryParam["scenario_id"]));
            }
            //チャプターID
            else if (queryParam.ContainsKey("chapter_id") && queryParam["chapter_id"] != null)
            {
                SessionData.Set(SessionDataKey.STORY_CHAPTER_ID, Convert.ToInt32(queryParam["chapter_id"]));
            }
            //ストーリーID
            else if (queryParam.ContainsKey("gstory_id") && queryParam["gstory_id"] != null)
            {
                SessionData.Set(SessionDataKey.STORY_GSTORY_ID, Convert.ToInt32(queryParam["gstory_id"]));
            }
            //プレイモードタイプ
            if (queryParam.ContainsKey(playMode) && queryParam[playMode] != null)
            {
                // The query key for play mode is the enum member name lowercased, so
                // SessionDataKey.PLAY_MODE looks for "play_mode"; Convert.ToInt32 throws
                // FormatException on non-numeric text.
                int playModeType = Convert.ToInt32(queryParam[playMode]);
                // Enum.ToObject does not check that the number names a defined E_PlayMode member.
                ScriptEngine.PlaySetting.E_PlayMode sceneMode = (ScriptEngine.PlaySetting.E_PlayMode)Enum.ToObject(typeof(ScriptEngine.PlaySetting.E_PlayMode), playModeType);
                SessionData.Set(SessionDataKey.PLAY_MODE, sceneMode);
            }

            // シーン名
            if (queryParam.ContainsKey("scene_name") && queryParam["scene_name"] != null)
            {
                // An unknown scene_name leaves SessionDataKey.SCENE_NAME as it was.
                switch (queryParam["scene_name"].ToString())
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
                    default:
                        break;
                }
            }

            // All session values above are set before the scene load starts, so the story scene
            // can read them when it opens.
            CommonPopupManager.ClosePopup();
            SessionData.Set(SessionDataKey.WEBVIEW_STORY_START_FLAG, 1);
            SessionData.Set(SessionDataKey.WEBVIEW_POPUP_FLAG, 1);
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
        }
        // ####################
        // 会話ストーリーを再生
        // ####################
        else if (arrayParam[0].Equals("ChatStoryPlay"))
        {
            // 会話ストーリーで再生するフラグ
            SessionData.Set(SessionDataKey.CHAT_STORY_FLAG, true);

            // シナリオID
            if (queryParam.ContainsKey("scenario_id") && queryParam["scenario_id"] != null)
            {
                // Same id priority as StoryPlay: scenario_id, then chapter_id, then gstory_id;
                // this branch sets no play mode and does no tutorial tracking.
                SessionData.Set(SessionDataKey.STORY_SCENARIO_ID, Convert.ToInt32(queryParam["scenario_id"]));
            }
            //チャプターID
            else if (queryParam.ContainsKey("chapter_id") && queryParam["chapter_id"] != null)
            {
                SessionData.Set(SessionDataKey.STORY_CHAPTER_ID, Convert.ToInt32(queryParam["chapter_id"]));
            }
            //ストーリーID
            else if (queryParam.ContainsKey("gstory_id") && queryParam["gstory_id"] != null)
            {
                SessionData.Set(SessionDataKey.STORY_GSTORY_ID, Convert.ToInt32(queryParam["gstory_id"]));
            }

            // シーン名
            if (queryParam.ContainsKey("scene_name") && queryParam["scene_name"] != null)
            {
                // Same scene_name mapping as in StoryPlay; unknown names change nothing.
                switch (queryParam["scene_name"].ToString())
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
                    default:
                        break;
                }
            }
            // Same closing steps as StoryPlay, with the chat flag set above telling the story
            // scene which kind of story to play.
            CommonPopupManager.ClosePopup();
            SessionData.Set(SessionDataKey.WEBVIEW_STORY_START_FLAG, 1);
            SessionData.Set(SessionDataKey.WEBVIEW_POPUP_FLAG, 1);
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
        }
        // ####################
        // 外部ブラウザ起動
        // ####################
        else if (arrayParam[0].Equals("ExternalLink") && queryParam.ContainsKey("url") && queryParam["url"] != null)
        {
            // ポップアップ表示対象外にする
            SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 0);

            // The confirm popup's Yes button closes the popup and then opens the link; No only
            // closes it.
            MessagePopup.Format messageFormat = new MessagePopup.Format();

            // ボタンアクションを設定
            messageFormat.SetButton(Message.Yes, delegate
            {
                CommonPopupManager.ClosePopup();

                // valueにクエリがあった場合を考慮してこの取得方法を採用
                string url = catchEvent.Replace("ExternalLink&url=", string.Empty);

                // The URL is cut from the whole raw message, not taken from queryParam, so '&' and
                // '=' inside it survive: "ExternalLink&url=P?a=1&b=2" opens "P?a=1&b=2", while
                // queryParam["url"] holds only "P?a". Replace removes every occurrence of the
                // prefix, not only the first.
                Application.OpenURL(url);
            }, Message.No, delegate
            {
                CommonPopupManager.ClosePopup();
            });
            // The second delegate runs when this popup closes and sets the flag back to 1.
            CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, delegate
            {
                // ポップアップ表示対象対象にする
                SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 1);
            }, 20, messageFormat, false, false);
        }
        // ####################
        // 作品詳細ポップアップ
        // ####################
        else if (arrayParam[0].Equals("DetailPopup") && queryParam.ContainsKey("gstory_id") && queryParam["gstory_id"] != null)
        {
            // ポップアップ表示対象外にする
            SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 0);

            // buy_route is optional and is stored only when present.
            if (queryParam.ContainsKey("buy_route") && queryParam["buy_route"] != null)
            {
                SessionData.Set(SessionDataKey.TAPLOG_BUY_ROUTE, Convert.ToInt32(queryParam["buy_route"]));
            }

            // The popup is created first and then filled with the story id; the close delegate
            // resets the popup flag.
            GameObject storyDetailPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), delegate
            {
                // ポップアップ表示対象対象にする
                SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 1);
            });

            // 作品情報取得
            storyDetailPopup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(Convert.ToInt32(queryParam["gstory_id"]));
        }
        // ####################
        // 画面遷移
        // ####################
        else if (arrayParam[0].Equals("SceneMove") && queryParam.ContainsKey("scene_name") && queryParam["scene_name"] != null)
        {
            // The current popup is closed before the switch runs, so an unknown scene name still
            // closes it but loads nothing.
            CommonPopupManager.ClosePopup();
            // Each case sets the session values its target scene reads before starting the load
            // coroutine.
            switch (queryParam["scene_name"].ToString())
            {
                case "HomeScene":
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
                    break;
                case "TitleScene":
                    {
                        // title_id is required here and is read without a presence check, while
                        // tab_id and chara_id below are optional.
                        SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, Convert.ToInt32(queryParam["title_id"]));

                        // タブID
                        if (queryParam.ContainsKey("tab_id") && queryParam["tab_id"] != null)
                        {
                            SessionData.Set(SessionDataKey.TITLE_SCENE_SELECT_TAB_FROM_WEBVIEW, Convert.ToInt32(queryParam["tab_id"]));
                        }

                        // キャラID
                        if (queryParam.ContainsKey("chara_id") && queryParam["chara_id"] != null)
                        {
                            SessionData.Set(SessionDataKey.TITLE_SCENE_SELECT_CHARA, Convert.ToInt32(queryParam["chara_id"]));
                        }

                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
                        break;
                    }
                case "MyPageScene":
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyPageScene));
                    break;
                case "BookshelfScene":
                    {
                        // タブID
                        if (queryParam.ContainsKey("tab_id") && queryParam["tab_id"] != null)
                        {
                            SessionData.Set(SessionDataKey.BOOKSHELF_SELECT_TAB, Convert.ToInt32(queryParam["tab_id"]));
                        }
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.BookshelfScene));
                        break;
                    }
                case "TitleListScene":
                    // Title list and search both open the search-top scene and differ only in the
                    // tab stored before loading.
                    SessionData.Set(SessionDataKey.SEARCHTOP_TAB, SearchTop.DefaultTab.title);
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
                    break;
                case "SearchScene":
                    SessionData.Set(SessionDataKey.SEARCHTOP_TAB, SearchTop.DefaultTab.search);
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
                    break;
                // TOP
                case "TopScene":
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
                    break;
                // VoteHome
                case "VoteHomeScene":
                    // The vote id and name are deleted, then set again from HomeDao's current vote
                    // event; the two other vote cases below do the same.
                    SessionData.Delete(SessionDataKey.VOTE_ID);
                    SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
                    SessionData.Set(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                    SessionData.Set(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
                    break;
                // VoteOffice
                case "VoteOfficeScene":
                    SessionData.Delete(SessionDataKey.VOTE_ID);
                    SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
                    SessionData.Set(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                    SessionData.Set(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteOfficeScene));
                    break;
                //VoteRanking
                case "VoteRankingScene":
                    SessionData.Delete(SessionDataKey.VOTE_ID);
                    SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
                    SessionData.Set(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                    SessionData.Set(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteRankingScene));
                    break;
                //MyRoom
                case "MyRoomScene":
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
                    break;
                //ガチャイベント一覧
                case "GachaEventListScene":
                    SessionData.Set(SessionDataKey.GACHA_EVENT_LIST_SCENE_DISPLAY_TAB, GachaEventListSceneController.TAB.ACTIVE);
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventListScene));
                    break;
                //ガチャイベントトップ画面
                case "GachaEventTopScene":
                    SessionData.Delete(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID);
                    // gacha_event_id is required here and is read without a presence check.
                    SessionData.Set(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, Convert.ToInt32(queryParam["gacha_event_id"]));
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
                    break;
                // Unknown scene names do nothing after the popup close above.
                default:
                    break;
            }
        }
        // ####################
        // 画像アイテムポップアップ
        // ####################
        else if (arrayParam[0].Equals("IllustPopup") && queryParam.ContainsKey("illust_path") && queryParam["illust_path"] != null)
        {
            // ポップアップ表示対象外にする
            SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 0);

            // The illust path is passed through MasterDao.SetPathUrl before use, as is the movie
            // path below.
            string localImagePath = MasterDao.SetPathUrl(queryParam["illust_path"].ToString());

            GameObject albumDownloadPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/AlbumDownloadPopup"), delegate
            {
                // ポップアップ表示対象対象にする
                SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 1);
            });

            // 画像アイテム情報をセット
            albumDownloadPopup.GetComponent<AlbumDownloadPopup>().SetThumnailTexture(localImagePath, true);
        }
        // ####################
        // クーポンアイテムポップアップ
        // ####################
        else if (arrayParam[0].Equals("CouponPopup")
            && queryParam.ContainsKey("get_item_id") && queryParam["get_item_id"] != null
            && queryParam.ContainsKey("coupon_type_id") && queryParam["coupon_type_id"] != null)
        {
            // ポップアップ表示対象外にする
            SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 0);

            // Both ids are parsed before the popup is created, so non-numeric text throws
            // FormatException before anything is shown.
            int getItemId = Convert.ToInt32(queryParam["get_item_id"]);
            int couponTypeId = Convert.ToInt32(queryParam["coupon_type_id"]);

            GameObject couponDetailPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CouponDetailPopup"), delegate
            {
                // ポップアップ表示対象対象にする
                SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 1);
            });

            // クーポン情報取得
            couponDetailPopup.GetComponent<CouponDetailPopup>().ShowCouponDetailPopup(getItemId, couponTypeId, (int)CouponDetailPopup.POPUP_MODE.USE);
        }
        // ####################
        // 動画再生
        // ####################
        else if (arrayParam[0].Equals("MovieStart") && queryParam.ContainsKey("movie_path") && queryParam["movie_path"] != null)
        {
            // ポップアップ表示対象外にする
            SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 0);

            // The return scene is the current SCENE_NAME session value, with HomeScene when none
            // is set.
            string localMoviePath = MasterDao.SetPathUrl(queryParam["movie_path"].ToString());

            // 動画終了後に戻るシーンセット
            SessionData.Set(SessionDataKey.MOVIE_RETURN_SCENE, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene));

            // 動画再生で必要な通知用フラグセット
            SessionData.Set(SessionDataKey.WEBVIEW_POPUP_FLAG, 1);

            // The movie is started on the panel right after it is created; closing the panel
            // resets the popup flag.
            GameObject downloadmoviePanel = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Panel/DownloadMoviePanel"), delegate
            {
                // ポップアップ表示対象対象にする
                SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 1);
            });
            // ローカルムービー再生
            downloadmoviePanel.GetComponent<DownloadMoviePanel>().LocalMoviePlay(localMoviePath, "webview_movie");
        }
        // ####################
        // SeeMoreポップアップ(バナー)
        // ####################
        else if (arrayParam[0].Equals("SeemorePopup")
            && queryParam.ContainsKey("layout_id") && queryParam["layout_id"] != null
            && queryParam.ContainsKey("layout_type") && queryParam["layout_type"] != null)
        {
            // ポップアップ表示対象外にする
            SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 0);

            // popup_id is optional and 0 when it is missing; the two SeeMore branches below use
            // the same default.
            int popuUpId = 0;
            if (queryParam.ContainsKey("popup_id") && queryParam["popup_id"] != null)
            {
                popuUpId = Convert.ToInt32(queryParam["popup_id"]);
            }

            IList<MHomeLayoutBannerDto> listHomeLayoutBannerDto = new List<MHomeLayoutBannerDto>();
            // Local master data is checked first; the popup is shown from it when it holds
            // entries.
            listHomeLayoutBannerDto = HomeDao.MHomeLayoutBannerDao.GetDtoListLayout(Convert.ToInt32(queryParam["layout_id"]));

            // With no local banners, the ids are packed into sendDic and the popup is shown only
            // after StartSeemoreInfoTask has fetched data; the popup flag stays 0 until that popup
            // closes.
            if (listHomeLayoutBannerDto == null || listHomeLayoutBannerDto.Count == 0)
            {
                Dictionary<string, object> sendDic = new Dictionary<string, object>();
                sendDic.Add("layout_id", Convert.ToInt32(queryParam["layout_id"]));
                sendDic.Add("layout_type", Convert.ToInt32(queryParam["layout_type"]));
                sendDic.Add("popup_id", popuUpId);

                StartCoroutine(StartSeemoreInfoTask(sendDic, 1));
            }
            else
            {
                // The close delegate resets the popup flag, as for the other popups.
                GameObject seemorePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), delegate
                {
                    // ポップアップ表示対象対象にする
                    SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 1);
                });

                // SeeMoreポップアップ表示
                seemorePopup.GetComponent<SeeMorePopup>().ShowSeeMorePopup(Convert.ToInt32(queryParam["layout_type"]), Convert.ToInt32(queryParam["layout_id"]), listHomeLayoutBannerDto, popuUpId);
            }
        }
        // ####################
        // SeeMoreポップアップ(フィーチャー)
        // ####################
        else if (arrayParam[0].Equals("SeemoreFeaturePopup")
            && queryParam.ContainsKey("group_id") && queryParam["group_id"] != null
            && queryParam.ContainsKey("layout_id") && queryParam["layout_id"] != null)
        {
            // ポップアップ表示対象外にする
            SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 0);

            int popuUpId = 0;
            if (queryParam.ContainsKey("popup_id") && queryParam["popup_id"] != null)
            {
                popuUpId = Convert.ToInt32(queryParam["popup_id"]);
            }

            IList<MFeatureListDto> listMFeatureListDto = new List<MFeatureListDto>();
            // The feature list is looked up by group id and the group table by layout id; the
            // popup is shown if either of them has entries.
            listMFeatureListDto = HomeDao.MFeatureListDao.GetGroupIdDtoList(Convert.ToInt32(queryParam["group_id"]));

            IDictionary<int, IList<MFeatureGroupDto>> dicMFeatureGroup = new Dictionary<int, IList<MFeatureGroupDto>>();
            dicMFeatureGroup = HomeDao.MFeatureGroupDao.GetHomeLayoutDtoList(Convert.ToInt32(queryParam["layout_id"]));

            if ((listMFeatureListDto != null && listMFeatureListDto.Count != 0) ||
                (dicMFeatureGroup != null && dicMFeatureGroup.Count != 0))
            {
                string featurTitleName = string.Empty;
                // The title is the DisplayLabel of a group whose GroupId matches group_id; if
                // several match, the last one visited wins, and it stays empty when none matches.
                foreach (int key in dicMFeatureGroup.Keys)
                {
                    foreach (MFeatureGroupDto mFeatureGroupDto in dicMFeatureGroup[key])
                    {
                        if (mFeatureGroupDto.GroupId == Convert.ToInt32(queryParam["group_id"]))
                        {
                            featurTitleName = mFeatureGroupDto.DisplayLabel;
                        }
                    }
                }

                GameObject seemorePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), delegate
                {
                    // ポップアップ表示対象対象にする
                    SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 1);
                });

                // SeeMoreポップアップ表示
                seemorePopup.GetComponent<SeeMorePopup>().ShowSeeMoreFeaturePopup(listMFeatureListDto, featurTitleName, popuUpId);
            }
            else
            {
                Dictionary<string, object> sendDic = new Dictionary<string, object>();
                sendDic.Add("layout_id", Convert.ToInt32(queryParam["layout_id"]));
                sendDic.Add("group_id", Convert.ToInt32(queryParam["group_id"]));
                sendDic.Add("popup_id", popuUpId);

                // Type 2 makes StartSeemoreInfoTask take the feature path after fetching.
                StartCoroutine(StartSeemoreInfoTask(sendDic, 2));
            }
        }
        // ####################
        // SeeMoreポップアップ(バンドル)
        // ####################
        else if (arrayParam[0].Equals("SeemoreBundlePopup")
            && queryParam.ContainsKey("layout_id") && queryParam["layout_id"] != null)
        {
            // ポップアップ表示対象外にする
            SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 0);

            int popuUpId = 0;
            if (queryParam.ContainsKey("popup_id") && queryParam["popup_id"] != null)
            {
                popuUpId = Convert.ToInt32(queryParam["popup_id"]);
            }

            // The bundle popup is shown straight away with no local data check and no fetch
            // fallback.
            GameObject seemorePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), delegate
            {
                // ポップアップ表示対象対象にする
                SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 1);
            });

            // SeeMoreポップアップ表示
            seemorePopup.GetComponent<SeeMorePopup>().ShowSeeMoreBundlPopup(Convert.ToInt32(queryParam["layout_id"]), popuUpId, null);
        }
        // ####################
        // バンドル詳細ポップアップ
        // ####################
        else if (arrayParam[0].Equals("DetailBundlePopup")
            && queryParam.ContainsKey("bundle_id") && queryParam["bundle_id"] != null)
        {
            // ポップアップ表示対象外にする
            SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 0);

            // The popup is created and then filled with the bundle id.
            GameObject detailPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/BundleDetailPopup"), delegate
            {
                // ポップアップ表示対象対象にする
                SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 1);
            });

            // 画像アイテム情報をセット
            detailPopup.GetComponent<BundleDetailPopup>().ShowBundleDetailPopup(Convert.ToInt32(queryParam["bundle_id"]));
        }
        // ####################
        // BGM再生
        // ####################
        else if (arrayParam[0].Equals("BGMPopup")
            && queryParam.ContainsKey("bgm_path") && queryParam["bgm_path"] != null)
        {
            // ポップアップ表示対象外にする
            SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 0);

            GameObject bgmPlayPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/BgmPlayPopup"), delegate
            {
                // ポップアップ表示対象対象にする
                SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 1);
            });

            // Unlike the illust and movie paths, the BGM path is passed on as sent, without
            // SetPathUrl.
            bgmPlayPopup.GetComponent<BgmPlayPopup>().LocalBgmPlay(queryParam["bgm_path"].ToString(), BgmPlayPopup.DIRECTORY_TYPE.DEFAULT);
        }
        // ####################
        // ショップ表示
        // ####################
        else if (arrayParam[0].Equals("ShopPopup"))
        {
            // ポップアップ表示対象外にする
            SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 0);

            // 初期表示タブ設定
            ShopPopup.TAB selectTab = ShopPopup.TAB.POINT;
            // Tab defaults to "point" when missing; for example "heart" selects HEART, and unknown
            // names or "history" leave POINT.
            string tab = "point";
            if (queryParam.ContainsKey("tab") && queryParam["tab"] != null)
            {
                tab = queryParam["tab"].ToString();
            }

            switch (tab)
            {
                case "point":
                    selectTab = ShopPopup.TAB.POINT;
                    break;
                // No assignment here, so selectTab keeps its POINT starting value.
                case "history":
                    // ポイント履歴は削除
                    break;
                case "subscribe":
                    selectTab = ShopPopup.TAB.SUBSCRIBE;
                    break;
                case "heart":
                    selectTab = ShopPopup.TAB.HEART;
                    break;
                case "limit_ticket":
                    selectTab = ShopPopup.TAB.UNLIMITED_TICKET;
                    break;
                default:
                    selectTab = ShopPopup.TAB.POINT;
                    break;
            }

            // 初期選択タブセット
            SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, selectTab);

            // The tab is stored in session before the popup is created, so the popup can read it.
            GameObject shopPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"), delegate
            {
                // ポップアップ表示対象対象にする
                SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 1);
            });
        }
        // ####################
        // キャンペーン表示
        // ####################
        else if (arrayParam[0].Equals("CampaignListPopup") && queryParam.ContainsKey("title_id") && queryParam["title_id"] != null)
        {
            // ポップアップ表示対象外にする
            SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 0);

            // Campaign popup is shown for title_id in campaign mode; non-numeric title_id throws
            // before showing.
            GameObject campaignListPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CampaignPopup"), delegate
            {
                // ポップアップ表示対象対象にする
                SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 1);
            });

            // キャンペーン情報表示
            campaignListPopup.GetComponent<CampaignPopup>().ShowCampaignPopup(Convert.ToInt32(queryParam["title_id"]), (int)CampaignPopup.POPUP_MODE.CAMPAIGN);
        }
        // ####################
        // チャレンジ報酬ポップアップ
        // ####################
        else if (arrayParam[0].Equals("ChallengePopup"))
        {
            // ポップアップ表示対象外にする
            SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 0);

            // No parameters are needed; only the popup flag handling applies. Command names that
            // match no branch, or whose required keys are missing, do nothing.
            GameObject ChallengePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ChallengePopup"), delegate
            {
                // ポップアップ表示対象対象にする
                SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 1);
            });
        }

    }

    /// <summary>
    /// Runs after a SeeMore branch finds no local data: it waits for SeemoreInfoDao.Using to finish
    /// with sendDic, then reads master data again and shows the matching popup; type 1 is banner
    /// and 2 is feature.
    /// </summary>
    public IEnumerator StartSeemoreInfoTask(Dictionary<string, object> sendDic, int type)
    {

        // Master data is read only after this fetch coroutine completes, so the lookups below see
        // the fetched result.
        yield return StartCoroutine(SeemoreInfoDao.Using(sendDic));

        //バナー
        if (type == 1)
        {

            IList<MHomeLayoutBannerDto> listHomeLayoutBannerDto = new List<MHomeLayoutBannerDto>();
            // The banner popup is shown with whatever list the lookup now returns; layout_type and
            // popup_id come from sendDic as packed by callbackAction.
            listHomeLayoutBannerDto = HomeDao.MHomeLayoutBannerDao.GetDtoListLayout(Convert.ToInt32(sendDic["layout_id"]));

            GameObject seemorePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), delegate
            {
                // ポップアップ表示対象対象にする
                SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 1);
            });

            // SeeMoreポップアップ表示
            seemorePopup.GetComponent<SeeMorePopup>().ShowSeeMorePopup(Convert.ToInt32(sendDic["layout_type"]), Convert.ToInt32(sendDic["layout_id"]), listHomeLayoutBannerDto, Convert.ToInt32(sendDic["popup_id"]));

        }
        //フィーチャー
        else if (type == 2)
        {

            IList<MFeatureListDto> listMFeatureListDto = new List<MFeatureListDto>();
            listMFeatureListDto = HomeDao.MFeatureListDao.GetGroupIdDtoList(Convert.ToInt32(sendDic["group_id"]));

            IDictionary<int, IList<MFeatureGroupDto>> dicMFeatureGroup = new Dictionary<int, IList<MFeatureGroupDto>>();
            dicMFeatureGroup = HomeDao.MFeatureGroupDao.GetHomeLayoutDtoList(Convert.ToInt32(sendDic["layout_id"]));

            string featurTitleName = string.Empty;
            // Same title lookup as in callbackAction: the last group with a matching GroupId
            // supplies the label.
            foreach (int key in dicMFeatureGroup.Keys)
            {
                foreach (MFeatureGroupDto mFeatureGroupDto in dicMFeatureGroup[key])
                {
                    if (mFeatureGroupDto.GroupId == Convert.ToInt32(sendDic["group_id"]))
                    {
                        featurTitleName = mFeatureGroupDto.DisplayLabel;
                    }
                }
            }

            GameObject seemorePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), delegate
            {
                // ポップアップ表示対象対象にする
                SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 1);
            });

            // SeeMoreポップアップ表示
            seemorePopup.GetComponent<SeeMorePopup>().ShowSeeMoreFeaturePopup(listMFeatureListDto, featurTitleName, Convert.ToInt32(sendDic["popup_id"]));
        }
        else
        {
            // Any other type shows no popup, so the flag is reset here because no close callback
            // will do it.
            SessionData.Set(SessionDataKey.NO_POPUP_WEBVIW, 1);
        }
    }
}
