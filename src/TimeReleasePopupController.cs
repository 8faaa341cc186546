/*
 * Drives the unlocking of the next time-released chapter. ShowPopup reads the chapter id from
 * session, and TimeReleaseStoryInfoDao fetches its status. The result opens the story scene, a
 * countdown confirmation, a points-shortage popup, or an error that returns to the previous scene.
 * The server responses are held in the static TimeReleaseStoryInfoDao and TimeReleaseRequestDao
 * DTOs, and later popup callbacks read them there without fetching again. The session skip flag,
 * set from the skip popup, decides whether the shortage popup appears at once and whether a
 * finished release goes straight to the story.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TimeReleasePopupController : MonoBehaviour
{
    public enum SkipPopupStatus
    {
        NONE = 0,
        SKIP = 1,
        LATER = 2
    }

    public delegate void TimeReleasePopupAction();
    public TimeReleasePopupController.TimeReleasePopupAction OnExchangeButton;

    public const int FLAG_ON = 1;
    public const int FLAG_OFF = 0;

    private int scoreDiplayId;

    private TimeReleaseCountDown _CountDownController;

    #region Instance manage
    //-------インスタンス管理

    private static TimeReleasePopupController _Instance = null;

    private bool _Inited = false;

    private bool _isReFreshWhenResume;

    /// <summary>
    /// Set by RequestRelease. ShowPopup returns at once while it is true, so each path that calls
    /// ShowPopup again clears it first.
    /// </summary>
    private bool isRequestRelease = false;

    public bool IsRequestRelease
    {
        get { return isRequestRelease; }
        set { isRequestRelease = value; }
    }

    /// <summary>
    /// TimeReleasePopupControllerのインスタンスを返す。<br />
    /// 無ければ作ってから返す。
    /// </summary>
    public static TimeReleasePopupController Singleton()
    {
        // Lookup order is the cached static, then any instance already in the scene, then a new
        // GameObject. _Instance is only assigned here, so an instance placed in the scene is
        // picked up on the first call.
        if (_Instance == null) //インスタンスが無い <- FindObjectOfType
        {
            _Instance = GameObject.FindObjectOfType<TimeReleasePopupController>();
        }

        if (_Instance == null) 
        {
            _Instance = Make();
        }

        return _Instance;
    }

    private static TimeReleasePopupController Make() //GameObjectにコントローラーを登録する
    {
        var obj = new GameObject("TimeReleasePopupController");
        var ctrl = obj.AddComponent<TimeReleasePopupController>();
        return ctrl;
    }

    #endregion

    #region Option 設定を行う。ただし、

    /// <summary>
    /// オプションを変更する。インスタンス取得後に毎回呼び出す。
    /// </summary>
    /// <param name="reFreshWhenResume">停止から復帰したとき、再更新を行う</param>
    public void SetOption(bool reFreshWhenResume)
    {

        this._isReFreshWhenResume = reFreshWhenResume;
    }
    #endregion


    #region unity message
    //------unity message 

    void Start()
    {

        this.isRequestRelease = false;
        this._Inited = true; //初期化済み
        
    }

    void OnApplicationPause(bool pause)
    {


    }
    #endregion


    #region task 送信・返信・エラー

    public void ShowPopup()
    {
        if (this.isRequestRelease)
        {
            return;
        }

        //現在のsessionから取得
        var chapter_id = SessionData.Get<int>(SessionDataKey.NEXT_CHAPTER_ID, 0);
        // NEXT_CHAPTER_ID defaults to 0 when absent. The current popup is closed before the
        // request, so the result popup replaces it.
        CommonPopupManager.ClosePopup();

        StartCoroutine(RequestTimeReleaseInfo(chapter_id));
    }

    /// <summary>
    /// 時限解放リクエストの開始処理
    /// </summary>
    private IEnumerator RequestTimeReleaseInfo(int chapter_id)
    {
        var next_chapter_id = chapter_id;

        // Waits for the fetch, then reads the response from the static DTO the DAO fills.
        // CheckTimeRelease and the popup builders read the same DTO later.
        yield return StartCoroutine(TimeReleaseStoryInfoDao.Using(next_chapter_id));
        var r = TimeReleaseStoryInfoDao._Dto.m_Response;

        //解放
        switch (r.check_result)
        {
            case TimeReleaseStoryInfoDto.Response.Status.relased:
                //そのままストーリー表示
                this.GotoStoryPlay(r.next_scenario_id);
                break;
            case TimeReleaseStoryInfoDto.Response.Status.error:
                //エラー
                this.ShowError();
                break;
            // Both states share one path. With the session skip flag at SKIP, the shortage popup
            // is shown directly, even for can_release; with NONE or LATER, the countdown
            // confirmation is shown.
            case TimeReleaseStoryInfoDto.Response.Status.lack_of_pt:
            case TimeReleaseStoryInfoDto.Response.Status.can_release:
                // Sesseion に保存されているか確認
                if (SessionData.Get<TimeReleasePopupController.SkipPopupStatus>(SessionDataKey.SELECT_PAY_EXCHANGE_POPUP_SKIP_FLAG, TimeReleasePopupController.SkipPopupStatus.NONE) == SkipPopupStatus.SKIP)
                {
                    // Pt足りない場合のポップアップ表示
                    this.ShowLackOfPt();
                }
                else
                {
                    //解放ポップアップ
                    this.ShowTimeRelase();
                }

                break;
            default:
                this.ShowError();
                break;
        }
    }

    /// <summary>
    /// 解除ポップアップを表示する
    /// </summary>
    private void ShowTimeRelase()
    {
        // Reads the info response cached by RequestTimeReleaseInfo. A local push for the release
        // time is booked before the popup is shown.
        var r = TimeReleaseStoryInfoDao._Dto.m_Response;

        //ローカルプッシュ予約セット
        this.SetLoveChoiceNotification(r.release_time, r.m_gstory_id);

        // release_time fills argument {0} and chapter_name fills {1}. The countdown below uses the
        // same format and argument order, so it can rewrite {0} each second.
        var msg = string.Format(Message.TimeRelease_Confirm_Popup, r.release_time, r.chapter_name);
        var decide_label = Message.ReadNext;

        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(decide_label, delegate ()
        {
            this.CheckTimeRelease();
        }, Message.Back, delegate ()
        {
            CommonPopupManager.ClosePopup();
            GotoBackScene();
        });

        var popup = CommonPopupManager.ShowSmallPopupMessage(msg, null, MessagePopup.OK_AREA_HEIGHT, format, false, false, "[0e1438]");

        var label_trans = popup.transform.Find("Label");
        if (label_trans != null)
        {
            var l = label_trans.GetComponent<UILabel>();

            // One TimeReleaseCountDown is added to this object on first use and reused afterwards,
            // being reset before each new start. If the popup has no Label child, no countdown
            // runs.
            if (_CountDownController == null)
            {
                _CountDownController = this.gameObject.AddComponent<TimeReleaseCountDown>();
            }

            _CountDownController.Reset();
            // Index 0 means release_time is parsed as a remaining TimeSpan, so 00:10:00 counts
            // down from ten minutes in the popup text.
            _CountDownController.StartCountDown(l, Message.TimeRelease_Confirm_Popup, new string[] { r.release_time, r.chapter_name }, 0);
        }
    }

    /// <summary>
    /// 時限解除の確認と解除ポップアップを行う
    /// </summary>
    private void CheckTimeRelease()
    {
        // Uses the status cached when the popup opened; it is not fetched again when the confirm
        // button is tapped.
        var r = TimeReleaseStoryInfoDao._Dto.m_Response;

        //解放
        switch (r.check_result)
        {
            case TimeReleaseStoryInfoDto.Response.Status.relased:
                //そのままストーリー表示
                this.GotoStoryPlay(r.next_scenario_id);
                break;
            case TimeReleaseStoryInfoDto.Response.Status.can_release:
                //さらに確認ポップアップを出してから解除
                this.ShowLastConfirmPtExchange();
                break;
            case TimeReleaseStoryInfoDto.Response.Status.lack_of_pt:
                //Ptを覚醒石で交換できるか表示
                this.ShowLackOfPt();
                break;
            default:
                this.ShowError();
                break;
        }
    }

    /// <summary>
    /// 解除する前に、ポイント解除する確認ダイアログ。
    /// 1000ptで解除を承諾しますか？などというメッセージのみのダイアログ
    /// ポイントを消費して解除しますよ確認
    /// </summary>
    private void ShowLastConfirmPtExchange()
    {
        // Cleared before handing over, so that the callback's ShowPopup call is not ignored.
        this.isRequestRelease = false;

        TimeLimitReleaseConfirm.ShowExPTConfirmConsent(delegate
        {
            this.ShowPopup();
        },
        "RequestRelease", // デバッグ用の情報 (Route)
        this);
    }

    /// <summary>
    /// ローカルプッシュを予約にセットする。
    /// </summary>
    /// <param name="releaseTime">開放時刻</param>
    /// <param name="gstoryId">ストーリーID</param>
    private void SetLoveChoiceNotification(string releaseTime, int gstoryId)
    {
        // Any push booked earlier for this story is cancelled first, even when the user has this
        // notification type off. The push id is 100000 plus the story id, for example 100042 for
        // story 42.
        LocalPushHelper.CancelLocalPush(100000 + gstoryId);

        // プッシュ通知利用するか
        if (UserDao.pushFlag(NotificationSettingPopup.LOVECHOICE_NOTIFICATION_TYPE))
        {
            //ローカルプッシュ予約
            string storyName = MasterDao.MGstoryDao.GetDto(gstoryId).Name;
            // Only the hour and minute of release_time are used, with the seconds forced to 59,
            // and the total becomes the delay in seconds. For example, 01:30:00 gives 1 h 30 min
            // 59 s, which is 5459 seconds.
            var date = DateTime.Parse(releaseTime);
            var timeSpan = new System.TimeSpan(date.Hour, date.Minute, 59);
            LocalPushHelper.ReserveLocalPush(string.Format(Message.LocalPushLoveChoice, storyName), (int)timeSpan.TotalSeconds, 100000 + gstoryId);
        }
    }

    /// <summary>
    /// 汎用エラーを表示し、トッページに戻る
    /// </summary>
    private void ShowError()
    {
        // Closes the current popup first. The only button closes the error and goes to the stored
        // back scene.
        CommonPopupManager.ClosePopup();
        var msg = Message.ApiErrorUnknown;
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.Back, delegate ()
        {
            CommonPopupManager.ClosePopup();
            GotoBackScene();
        });
        CommonPopupManager.ShowSmallPopupMessage(msg,null, MessagePopup.OK_AREA_HEIGHT, format, false, false, "[0e1438]");
    }

    private void ShowShopDialog()
    {
        CommonPopupManager.ClosePopup();
        // The shop opens on its point tab, and closing it calls OnCloseShopDialog, which clears
        // isRequestRelease and fetches the release status again through ShowPopup.
        SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.POINT);
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopSmallPopup"), OnCloseShopDialog);
    }
    // SmallダイアログShow用
    public void OnCloseShopDialog()
    {
        this.isRequestRelease = false;
        this.ShowPopup();
    }

    /// <summary>
    /// ポイント不足を表示
    /// </summary>
    private void ShowLackOfPt()
    {
        // スキップフラグがONだったらPopupを消さない
        if (SessionData.Get<TimeReleasePopupController.SkipPopupStatus>(SessionDataKey.SELECT_PAY_EXCHANGE_POPUP_SKIP_FLAG, TimeReleasePopupController.SkipPopupStatus.NONE) != SkipPopupStatus.SKIP)
        {
            // With SKIP set, the popup beneath is left open and this one stacks on it; otherwise
            // this one replaces the current popup.
            CommonPopupManager.ClosePopup();
        }
        
        var r = TimeReleaseStoryInfoDao._Dto.m_Response;
        // {0} is the points the release costs, taken from the cached info response, and {1} is the
        // user's current total.
        var msg = string.Format(Message.TimeRelease_LackPt, r.exchange_point, UserDao.TotalPoint);

        MessagePopup.Format format = new MessagePopup.Format();
        // The skip flag is deleted before the shop opens. When the shop closes and ShowPopup runs
        // again, the flow therefore takes the non-skip path to the countdown confirmation.
        format.SetButton(Message.Shop, delegate
        {
            // スキップフラグクリア
            SessionData.Delete(SessionDataKey.SELECT_PAY_EXCHANGE_POPUP_SKIP_FLAG);

            this.ShowShopDialog();
        }, Message.Close, delegate
        {
            // With SKIP still set, closing goes to the back scene; otherwise the status is fetched
            // again through ShowPopup.
            CommonPopupManager.ClosePopup();

            // スキップフラグがONだったらゲームスタートに戻る
            if (SessionData.Get<TimeReleasePopupController.SkipPopupStatus>(SessionDataKey.SELECT_PAY_EXCHANGE_POPUP_SKIP_FLAG, TimeReleasePopupController.SkipPopupStatus.NONE) == SkipPopupStatus.SKIP)
            {
                GotoBackScene();
            }
            else
            {
                this.isRequestRelease = false;
                this.ShowPopup();
            }
        });

        CommonPopupManager.ShowSmallPopupMessage(msg, null, MessagePopup.OK_AREA_HEIGHT, format, false, false, "[0e1438]");
    }

    /// <summary>
    /// 解除が終了したポップアップを表示する
    /// </summary>
    public void ShowExchanged()
    {
        // Reads the release request response, not the info response, to get the scenario to play.
        var r = TimeReleaseRequestDao._Dto.m_Response;
        var msg = string.Format(Message.TimeReleased_ByExPt, UserDao.TotalPoint);

        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.ReadNext, delegate ()
        {
            CommonPopupManager.ClosePopup();
            this.GotoStoryPlay(r.scenario_id);
        });

        CommonPopupManager.ShowSmallPopupMessage(msg, null, MessagePopup.OK_AREA_HEIGHT, format, false, false, "[0e1438]");
    }
    public void ShowSkipExchanged(string onSkipExchanged, MonoBehaviour target)
    {
        TimeReleaseRequestDto.Response res = TimeReleaseRequestDao._Dto.m_Response;
        TimeReleaseStoryInfoDto.Response info  = TimeReleaseStoryInfoDao._Dto.m_Response;
        //ポップアップ表示
        var popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SkipExchangePopup"), () => { });

        // テキスト変更
        var labels = popup.GetComponentsInChildren<UILabel>();

        // Texts are matched by child label name; labels with other names keep their prefab text.
        foreach (var label in labels)
        {
            switch (label.name)
            {
                case "PopupTitleLabel":
                    label.color = Color.white;
                    label.text = string.Format(Message.SelectPay_Skip_Popup);
                    break;
                case "MessageLabel":
                    label.color = Color.white;
                    label.text = string.Format(Message.SelectPay_Skip_Message, info.exchange_point);
                    break;
                case "CoutioinLabel":
                    label.color = Color.white;
                    label.text = string.Format(Message.SelectPay_Skip_Coution);
                    break;
            }
        }

        Transform SkipButton = popup.transform.Find("SkipExchangeContainer/SkipExchangeButton");
        if (SkipButton != null)
        {
            // ボタンのラベル
            SkipButton.Find("Label").GetComponent<UILabel>().text = Message.Yes;

            // タップイベント
            var btn = SkipButton.gameObject.GetComponent<UIButton>();
            // Clearing removes handlers set in the prefab, so only the delegate added here runs on
            // tap.
            btn.onClick.Clear();
            var skipDelegate = new EventDelegate()
            {
                target = target,
                methodName = onSkipExchanged
            };
            // EventDelegate finds onSkipExchanged on target by name, and its parameters array
            // follows that method's parameters. The method must therefore take the scenario id
            // first and a SkipPopupStatus second, as onSkipExPopupButton does.
            skipDelegate.parameters[0].value = res.scenario_id;
            skipDelegate.parameters[1].value = TimeReleasePopupController.SkipPopupStatus.SKIP;
            btn.onClick.Add(skipDelegate);
        }

        Transform LaterButton = popup.transform.Find("SkipExchangeContainer/CloseButton");
        if (LaterButton != null)
        {
            // ボタンのラベル
            LaterButton.Find("Label").GetComponent<UILabel>().text = Message.SelectPay_Skip_Later;

            // タップイベント
            var btn = LaterButton.gameObject.GetComponent<UIButton>();
            btn.onClick.Clear();
            var laterDelegate = new EventDelegate()
            {
                target = target,
                methodName = onSkipExchanged
            };
            // Same wiring as the skip button, except that it passes LATER.
            laterDelegate.parameters[0].value = res.scenario_id;
            laterDelegate.parameters[1].value = TimeReleasePopupController.SkipPopupStatus.LATER;
            btn.onClick.Add(laterDelegate);
        }
    }

    /// <summary>
    /// Stores the chosen status in session, where RequestTimeReleaseInfo, ShowLackOfPt and
    /// RequestTimeReleaseStory read it on later visits. Then closes the skip popup and loads the
    /// script for scenario_id.
    /// </summary>
    public void onSkipExPopupButton(int scenario_id, SkipPopupStatus status)
    {
        SessionData.Set<TimeReleasePopupController.SkipPopupStatus>(SessionDataKey.SELECT_PAY_EXCHANGE_POPUP_SKIP_FLAG, status);

        CommonPopupManager.ClosePopup();
        
        var sendDic = new Dictionary<string, object>();

        sendDic.Add("scenario_id", scenario_id);
        // 再生する
        StartCoroutine(GetScriptTask(sendDic));
    }

    public IEnumerator GetScriptTask(Dictionary<string, object> sendDic)
    {
        //スコア表示準備
        List<int> score_list = new List<int>();
        string responseData = string.Empty;
        var process = CommonWebRequest.Api("/api/get_script_api.php", sendDic, (response) =>
        {
            responseData = response;
        }, true);
        // The request enumerator is stepped by hand, one MoveNext per frame, and its callback
        // copies the response body into responseData.
        while (process.MoveNext())
        {
            yield return null;
        }

        // An empty or missing response ends the task without touching session or changing scene.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        // Scenario session values are cleared before the new ones are set. Each key is read with
        // the dictionary indexer, so a missing key throws KeyNotFoundException.
        SessionData.ScenarioSessionDataClear();

        var responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        SessionData.Set<int>(SessionDataKey.GSTORY_ID, System.Convert.ToInt32(responseDataDic["gstory_id"]));
        SessionData.Set<int>(SessionDataKey.TITLE_ID,  System.Convert.ToInt32(responseDataDic["title_id"])); 
        SessionData.Set<int>(SessionDataKey.SCRIPT_ID,  System.Convert.ToInt32(responseDataDic["script_id"]));
        SessionData.Set<int>(SessionDataKey.SCENARIO_ID,  System.Convert.ToInt32(responseDataDic["scenario_id"]));

        // A null score is stored as int.MinValue. branch_score has no null check, so a null there
        // becomes 0 through Convert.ToInt32.
        SessionData.Set<int>(SessionDataKey.SCORE, responseDataDic["score"] == null ? int.MinValue : System.Convert.ToInt32(responseDataDic["score"]));
        SessionData.Set<int>(SessionDataKey.BRANCH_SCORE, System.Convert.ToInt32(responseDataDic["branch_score"]));


        // Duplicates are dropped while keeping the first-seen order, so [10, 20, 10] becomes [10,
        // 20].
        var tmpList = responseDataDic["score_base_list"] as System.Collections.IList;
        if (tmpList != null)
        {
            foreach (var i in tmpList)
            {
                int score = System.Convert.ToInt32(i);
                if (score_list.Contains(score) == false) score_list.Add(score);
            }
        }
        // A null list value stores null, while a non-null value that is not a list stores an empty
        // list.
        SessionData.Set<List<int>>(SessionDataKey.SCORE_BASE_LIST, responseDataDic["score_base_list"] == null ? null : score_list);

        // The display type is kept in a field of this controller before the play scene loads.
        scoreDiplayId = System.Convert.ToInt32(responseDataDic["score_display_type"]);

        StartCoroutine(CommonSceneManager.LoadScene(SceneName.PlayScene));
        yield break;
    }

    /// <summary>
    /// 解除リクエストを実行する
    /// </summary>
    private void RequestRelease()
    {
        // Set before the request, so any ShowPopup call made meanwhile returns at once.
        this.isRequestRelease = true;

        CommonPopupManager.ClosePopup();
        StartCoroutine(RequestTimeReleaseStory());
    }

    /// <summary>
    /// 解除リクエストを実行
    /// </summary>
    private IEnumerator RequestTimeReleaseStory()
    {
        //オブジェクトを破棄しても、通信は終了する --> 最後に重要なのでPauseはしない
        yield return StartCoroutine(TimeReleaseRequestDao.Using(TimeReleaseStoryInfoDao._Dto.m_Response.next_chapter_id));

        //Server -> Client変数へ代入
        var r = TimeReleaseRequestDao._Dto.m_Response;

        //解放結果
        switch (r.exchange_result)
        {
            // exchange_result is compared with the info DTO's status enum, and released and
            // can_release are both handled as success. LATER, chosen earlier in the skip popup,
            // goes straight to the story. Any other flag shows the skip popup, whose buttons call
            // onSkipExPopupButton on this controller.
            case TimeReleaseStoryInfoDto.Response.Status.relased:
            case TimeReleaseStoryInfoDto.Response.Status.can_release:
                // スキップフラグがLaterならそのままタイムリリース
                if (SessionData.Get<TimeReleasePopupController.SkipPopupStatus>(SessionDataKey.SELECT_PAY_EXCHANGE_POPUP_SKIP_FLAG, TimeReleasePopupController.SkipPopupStatus.NONE) == SkipPopupStatus.LATER)
                {
                    this.GotoStoryPlay(r.scenario_id);
                }
                else
                {
                    this.ShowSkipExchanged("onSkipExPopupButton", this);
                }
                break;
            case TimeReleaseStoryInfoDto.Response.Status.lack_of_pt:
                //Ptを覚醒石で交換できるか表示
                this.ShowLackOfPt();
                break;
            default:
                this.ShowError();
                break;
        }
    }
    #endregion

    #region ストーリー再生 画面遷移


    /// <summary>
    /// ストーリー再生画面に遷移する
    /// </summary>
    private void GotoStoryPlay(int scenario_id)
    {
        //GameStartの戻り先はHome Back
        SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, scenario_id);
        // The NEXT_ story and chapter ids are copied into the STORY_ keys, next to the scenario
        // id, before the story scene loads.
        SessionData.Set<int>(SessionDataKey.STORY_GSTORY_ID, SessionData.Get<int>(SessionDataKey.NEXT_GSTORY_ID));
        SessionData.Set<int>(SessionDataKey.STORY_CHAPTER_ID, SessionData.Get<int>(SessionDataKey.NEXT_CHAPTER_ID));
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    /// <summary>
    /// 戻り先に遷移する
    /// </summary>
    private void GotoBackScene()
    {
        // Goes to the scene stored under SCENE_NAME, or to HomeScene when none is stored.
        StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
    }
    #endregion
}
