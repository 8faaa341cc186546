/*
 * Drives a Unity popup for push-notification preferences: a setting panel with an on/off button
 * group per category and a grid of title logos, plus a guide panel shown while the device-level
 * notification setting is off. Opening runs ShowPopuptask, which loads the master title list,
 * sends an all-off record when the device setting is off, copies the user's notice list and
 * rebuilds the layout in SetLayout. Each tap handler works out the new flag from which child is
 * currently visible. It then either sends that flag through SetPushNoticeData and reruns
 * ShowPopuptask, or stores it in the regist fields and shows the guide panel. Flags follow one
 * convention throughout: 0 means on and 1 means off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

/// <summary>
/// プッシュ通知設定ポップアップクラス
/// </summary>
public class NotificationSettingPopup : MonoBehaviour
{
    //////////////////////////////////////////////////////////////
    /// 変数宣言
    /////////////////////////////////////////////////////////////
    [SerializeField]
    /// <summary>
    /// 設定パネル
    /// </summary>
    Transform settingPanel;

    /// <summary>
    /// Shown in place of settingPanel by ShowNotificationGuidePopup, and hidden again by
    /// OnCloseGuidePanel outside the MyRoom scene, so the two panels are toggled against each
    /// other.
    /// </summary>
    [SerializeField]
    /// <summary>
    /// ガイドパネル
    /// </summary>
    Transform guidePanel;

    /// <summary>
    /// Holds the TitleGrid, the TitleButtonBase template cloned once per title, and the
    /// Button/Label whose text switches between the see-more and close labels.
    /// </summary>
    [SerializeField]
    /// <summary>
    /// タイトルパネル
    /// </summary>
    Transform titlePanel;

    /// <summary>
    /// スクロールパネル
    /// </summary>
    Transform scrollPanel;

    /// <summary>
    /// グリッド
    /// </summary>
    Transform grid;

    /// <summary>
    /// テーブル
    /// </summary>
    Transform table;

    /// <summary>
    /// タイトルパネル
    /// </summary>
    UIWidget titlePanelWidget;

    /// <summary>
    /// 全通知ボタングループ
    /// </summary>
    Transform buttonGroupAll;

    /// <summary>
    /// 全体通知ボタングループ
    /// </summary>
    Transform buttonGroupWhole;

    /// <summary>
    /// タイトル通知ボタングループ
    /// </summary>
    Transform buttonGroupTitle;

    /// <summary>
    /// 定期購読通知ボタングループ
    /// </summary>
    Transform buttonGroupSubscription;

    /// <summary>
    /// 毎日無料通知ボタングループ
    /// </summary>
    Transform buttonGroupDailyFree;

    /// <summary>
    /// お休み明け通知ボタングループ
    /// </summary>
    Transform buttonGroupEndofBreak;

    /// <summary>
    /// 今日の好きセレクト通知ボタングループ
    /// </summary>
    Transform buttonGroupLoveChoice;

    /// <summary>
    /// タイトル一覧リスト
    /// </summary>
    IList<MTitleDto> titleList;

    /// <summary>
    /// 通知内容リスト
    /// </summary>
    IList<UPushNoticeDto> notificationList;

    /// <summary>
    /// リスト初期表示座標
    /// </summary>
    Vector3 panelPosition = new Vector3(0 ,-20 ,0);

    /// <summary>
    /// 設定した通知
    /// </summary>
    int registTitleId;

    /// <summary>
    /// 設定した通知
    /// </summary>
    int registPushFlag;

    /// <summary>
    /// 設定した通知
    /// </summary>
    int registType;

    /// <summary>
    /// 全通知
    /// </summary>
    const int ALL_NOTIFICATION_TYPE = 1;

    /// <summary>
    /// 全体通知
    /// </summary>
    const int WHOLE_NOTIFICATION_TYPE = 2;

    /// <summary>
    /// タイトル通知
    /// </summary>
    const int TITLE_NOTIFICATION_TYPE = 3;

    /// <summary>
    /// 定期購読通知
    /// </summary>
    const int SUBSCRIPTION_NOTIFICATION_TYPE = 4;

    /// <summary>
    /// 毎日無料通知ボタングループ
    /// </summary>
    const int DAILYFREE_NOTIFICATION_TYPE = 5;

    /// <summary>
    /// お休み明け通知ボタングループ
    /// </summary>
    public const int ENDOFBREAK_NOTIFICATION_TYPE = 6;

    /// <summary>
    /// 今日の好きセレクト通知ボタングループ
    /// </summary>
    public const int LOVECHOICE_NOTIFICATION_TYPE = 7;

    /// <summary>
    /// 通知ボタンON
    /// </summary>
    const int BUTTON_ON = 0;

    /// <summary>
    /// 通知ボタンOFF
    /// </summary>
    const int BUTTON_OFF = 1;

    /// <summary>
    /// タイトル表示フラグ
    /// </summary>
    bool displayTitle;

    /// <summary>
    /// タイトル一覧数
    /// </summary>
    int titleCount;
    //////////////////////////////////////////////////////////////
    /// 初期化
    /////////////////////////////////////////////////////////////

    void Awake()
    {
        // Awake resolves every child reference once by fixed hierarchy path from the serialized
        // panels, so renaming a child in the hierarchy leaves the matching field null.
        scrollPanel = settingPanel.Find("ScrollPanel");
        table = scrollPanel.transform.Find("SettingTable");
        grid = titlePanel.Find("TitleGrid");
        // Each category row under SettingTable has a ButtonGroup with ButtonOn and ButtonOff
        // children; DisplayButton shows exactly one of them, and the tap handlers read the visible
        // one back as the current state.
        buttonGroupAll = scrollPanel.Find("SettingTable/AllNotification/ButtonGroup");
        buttonGroupWhole = scrollPanel.Find("SettingTable/WholeNotification/ButtonGroup");
        buttonGroupTitle = scrollPanel.Find("SettingTable/TitleNotification/ButtonGroup");
        buttonGroupSubscription = scrollPanel.Find("SettingTable/SubscriptionNotification/ButtonGroup");
        buttonGroupDailyFree = scrollPanel.Find("SettingTable/DailyFreeNotification/ButtonGroup");
        buttonGroupEndofBreak = scrollPanel.Find("SettingTable/EndofBreakNotification/ButtonGroup");
        buttonGroupLoveChoice = scrollPanel.Find("SettingTable/LoveChoiceNotification/ButtonGroup");
    }

    public void Update()
    {
    }
    //////////////////////////////////////////////////////////////
    /// 通知設定画面表示
    /////////////////////////////////////////////////////////////

    public void ShowNotificationSettingPopup()
    {
        // Runs as a coroutine because the device-off path waits for an API call before the layout
        // is built.
        StartCoroutine(ShowPopuptask());
    }

    public IEnumerator ShowPopuptask()
    {
        // Clears any pending guide choice, so GetRegistParamDic returns null after every reload
        // until a new tap stores one.
        registTitleId = 0;
        registPushFlag = 0;
        registType = 0;

        //　すべてのタイトルを取得するため、gt_mtitleからデータ取得
        titleList = MasterDao.MTitleDao.GetDtoList();
        titlePanelWidget = titlePanel.GetComponent<UIWidget>();
        notificationList = new List<UPushNoticeDto>();

        //　DeviceInfoに通知設定情報が保存されていない場合は、初めてプッシュ通知画面を開いていると判断し、初期値設定
        if (!DeviceInfo.PushNotificationSettings)
        {

            // The device flag is read on each call, so while it stays false every reload sends an
            // all-notification record with flag 1 (off) before the list is read.
            yield return StartCoroutine(SetPushNoticeData(0, ALL_NOTIFICATION_TYPE, BUTTON_OFF));
        }
        // Replaces the empty list with the user's stored notices; SetLayout reads only this field.
        notificationList = UserDao.PushNoticeList;
        yield return StartCoroutine(SetLayout());
    }

    /// <summary>
    /// ポップアップレイアウト作成
    /// </summary>
    /// <returns></returns>
    IEnumerator SetLayout()
    {
        //　タイトル一覧をクリア
        NGUITools.DestroyChildren(this.grid);
        // Cached for SetPositionOfTitle, which derives the expanded row count from it rather than
        // from the grid's child count.
        titleCount = titleList.Count;

        //　通知情報更新
        if (notificationList.Count == 0)
        {
            // With no notice records at all, the SettingTable mask is shown, the same state an
            // all-off record produces, and no button group is updated.
            scrollPanel.Find("SettingTable/Mask").gameObject.SetActive(true);
        }
        else
        {
            bool titleNotificaitonFlag = false;
            foreach (UPushNoticeDto dto in notificationList)
            {
                // Defaults to the all group. The ALL case keeps it, so DisplayButton also sets the
                // all row, and a type matching no case falls through the switch and updates the
                // all row too.
                Transform buttonGroup = this.buttonGroupAll;
                bool onFlag = false;
                // IgnorePushFlag 0 means on, so onFlag is the inverse of the stored ignore flag,
                // and any other value counts as off.
                if (dto.IgnorePushFlag == 0)
                {
                    onFlag = true;
                }
                switch (dto.PushNoticeType)
                {
                    case ALL_NOTIFICATION_TYPE:
                        {
                            // Flag 1 on the all record shows the mask over the table; any other
                            // value hides it.
                            if (dto.IgnorePushFlag == 1)
                            {
                                scrollPanel.Find("SettingTable/Mask").gameObject.SetActive(true);
                            }
                            else
                            {
                                scrollPanel.Find("SettingTable/Mask").gameObject.SetActive(false);
                            }
                        }
                        break;
                    case WHOLE_NOTIFICATION_TYPE:
                        {
                            buttonGroup = this.buttonGroupWhole;
                        }
                        break;
                    case TITLE_NOTIFICATION_TYPE:
                        {
                            buttonGroup = this.buttonGroupTitle;
                            // The flag latches: once any title-type record is on, it stays true
                            // for the rest of the loop. Example: title records ordered off, on,
                            // off draw the title group off, on, on, so on is shown last.
                            if (dto.IgnorePushFlag == 0 || titleNotificaitonFlag)
                            {
                                titleNotificaitonFlag = true;
                            }
                        }
                        break;
                    case SUBSCRIPTION_NOTIFICATION_TYPE:
                        {
                            buttonGroup = this.buttonGroupSubscription;
                        }
                        break;
                    case DAILYFREE_NOTIFICATION_TYPE:
                        {
                            buttonGroup = this.buttonGroupDailyFree;
                        }
                        break;
                    case ENDOFBREAK_NOTIFICATION_TYPE:
                        {
                            buttonGroup = this.buttonGroupEndofBreak;
                        }
                        break;
                    case LOVECHOICE_NOTIFICATION_TYPE:
                        {
                            buttonGroup = this.buttonGroupLoveChoice;
                        }
                        break;
                }
                //　ボタン表示状態更新
                DisplayButton(buttonGroup, dto.PushNoticeType, onFlag, titleNotificaitonFlag);
            }
        }

        //　すべてのタイトルロゴ作成、表示状態更新
        foreach (MTitleDto titleDto in titleList)
        {
            // One clone per master title is added to the grid, and each clone's mask is set from
            // that title's notice record.
            CreateTitleLogo(titleDto);
        }

        // Waits one frame, so the clones created above exist for a frame before the grid and table
        // are repositioned.
        yield return null;
        SetPositionOfTitle();
        table.GetComponent<UITable>().Reposition();
        // Restores the scroll position the tap handlers saved in panelPosition, overriding the
        // reset SetPositionOfTitle applies when collapsed. The clip offset is the negated y minus
        // 20: y = -20 gives offset 0, and y = 80 gives -100.
        scrollPanel.transform.localPosition = panelPosition;
        scrollPanel.GetComponent<UIPanel>().clipOffset = new Vector2(0, -(panelPosition.y + 20));
    }

    /// <summary>
    /// タイトルの表示数制御
    /// </summary>
    void SetPositionOfTitle()
    {
        // Collapsed, the first four children stay active and the panel keeps one row of four.
        // Expanded, every child is active and the row count is the title count divided by four,
        // rounded up.
        int titleNum = 0;
        int rowNum = 1;
        int line = 4;
        foreach (Transform title in grid)
        {
            if (!displayTitle)
            {
                //　最初の4列だけ表示
                if (titleNum >= line)
                {
                    title.gameObject.SetActive(false);
                    titlePanel.Find("Button/Label").GetComponent<UILabel>().text = Message.SeeMoreLabel;
                }
                titleNum++;
                // Repeated for each child while collapsed, resetting the scroll to the top;
                // SetLayout overwrites this afterwards with the saved position.
                scrollPanel.GetComponent<UIPanel>().clipOffset = new Vector2(0, 0);
                scrollPanel.transform.localPosition = new Vector3(0, -20, 0);
            }
            else
            {
                //　全タイトル表示
                title.gameObject.SetActive(true);
                // Example: 10 titles give ceil(10 / 4.0) = 3 rows.
                rowNum = (int)Math.Ceiling(titleCount / (double)line);
                titlePanel.Find("Button/Label").GetComponent<UILabel>().text = Message.CloseLabel;
            }
        }

        // Height is 60 per row plus 30: collapsed it stays at one row, 90, and 10 expanded titles
        // give 210. An empty grid never enters the loop, so rowNum stays 1 even when expanded.
        titlePanelWidget.height = 60 * rowNum + 30;
        GridSort();
    }

    /// <summary>
    /// タイトルロゴを作成、通知情報更新
    /// </summary>
    /// <param name="titleDto"></param>
    void CreateTitleLogo(MTitleDto titleDto)
    {
        //　タイトルシート雛形をコピー
        GameObject titleObjectBase = titlePanel.Find("TitleButtonBase").gameObject;
        // The clone is parented under the grid and named with the title id, and later lookups use
        // that name as a path, as in grid.Find(id + "/TitleMask").
        GameObject titleObject = Instantiate(titleObjectBase, this.grid);
        Transform titleLogoButton = titleObject.transform.Find("Button");
        //　各パラメータ登録
        titleObject.name = titleDto.TitleId.ToString();
        titleObject.transform.localScale = new Vector3(1, 1, 1);
        titleObject.SetActive(true);
        //　タイトルロゴをリクエスト
        LazyLoadTexture lazyLoadItemBag = titleObject.AddComponent<LazyLoadTexture>();
        // The texture arrives through the callback. Until then the Loading child stays visible;
        // when it arrives, the fade-in tween on Texture is enabled.
        lazyLoadItemBag.SetUrl(titleDto.ImgUrl, (Texture2D texture) => {
            //　ローディング用のアイコンを削除
            titleObject.transform.Find("Texture/Loading").gameObject.SetActive(false);
            titleObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
            //　タイトルが徐々に表示されるアニメーション
            titleObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;

        });

        // The NGUI delegate is bound by method name, so OnTabTitleButton must keep that name and
        // parameter order: parameter 0 gets the title id and parameter 1 the clone.
        EventDelegate eventDelegate = new EventDelegate(this, "OnTabTitleButton");
        eventDelegate.parameters[0].value = titleDto.TitleId;
        eventDelegate.parameters[1].value = titleObject;
        UIEventTrigger eventTrigger = titleLogoButton.GetComponent<UIEventTrigger>();
        eventTrigger.onClick.Add(eventDelegate);
        //　表示パラメータ登録
        this.grid.Find(titleDto.TitleId + "/TitleMask").gameObject.SetActive(true);

        //　タイトルの通知情報を取得し、表示更新
        UPushNoticeDto notificationDto = UserDao.GetDtoTitleNotification(titleDto.TitleId);
        // TitleMask is shown by default and hidden only when this title has a record with flag 0,
        // so a visible mask means off and a missing record counts as off.
        if (notificationDto != null && notificationDto.IgnorePushFlag == BUTTON_ON)
        {
            grid.Find(titleDto.TitleId + "/TitleMask").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 通知ボタンの表示状態を変更する
    /// </summary>
    /// <param name="titleObject"></param>
    /// <param name="flag"></param>
    void DisplayButton(Transform buttonGroup,int type,bool flag,bool titleFlag = false)
    {
        // After this call exactly one of ButtonOn and ButtonOff is active, and the tap handlers
        // later read ButtonOn.activeSelf as the current state.
        GameObject buttonOn = buttonGroup.Find("ButtonOn").gameObject;
        GameObject buttonOff = buttonGroup.Find("ButtonOff").gameObject;
        if (flag)
        {
            buttonOn.SetActive(true);
            buttonOff.SetActive(false);
        }
        else
        {
            buttonOn.SetActive(false);
            buttonOff.SetActive(true);
        }
        //　タイトル別通知フラグが一つでもONになっていた場合はタイトル別通知ボタンをONにする
        if(type == TITLE_NOTIFICATION_TYPE && titleFlag)
        {
            buttonOn.SetActive(true);
            buttonOff.SetActive(false);
        }
    }

    /// <summary>
    /// タイトル一覧表示制御
    /// </summary>
    public void SwitchTitleDisplay()
    {
        if (displayTitle)
        {
            displayTitle = false;
        }
        else
        {
            displayTitle = true;
        }
        // The grid is laid out at once, but the table is repositioned a frame later in
        // RepositionTable, after the titlePanel height set above.
        SetPositionOfTitle();
        StartCoroutine(RepositionTable());
    }

    /// <summary>
    /// テーブル位置更新タスク
    /// </summary>
    /// <returns></returns>
    IEnumerator RepositionTable()
    {
        // One frame of delay before UITable repositions its rows.
        yield return null;
        table.GetComponent<UITable>().Reposition();
    }

    /// <summary>
    /// タイトルグリッドを整列する
    /// </summary>
    void GridSort()
    {
        UIGrid studioGrid = this.grid.gameObject.GetComponent<UIGrid>();
        studioGrid.Reposition();
    }

    //////////////////////////////////////////////////////////////
    ///ボタン
    /////////////////////////////////////////////////////////////
    /// <summary>
    /// API送信、レイアウト更新
    /// </summary>
    void SwitchButton(Transform buttonGroup, int type ,int titleId = 0)
    {
        // The requested flag is the opposite of what is shown: if ButtonOn is hidden the request
        // is 0 (on), otherwise 1 (off).
        int buttonStatusFlag = BUTTON_OFF;
        GameObject popupButtonOn = buttonGroup.Find("ButtonOn").gameObject;
        GameObject popupButtonOff = buttonGroup.Find("ButtonOff").gameObject;

        //　popupボタンOffの表示中のボタンを押した場合
        if (!popupButtonOn.activeSelf)
        {
            buttonStatusFlag = BUTTON_ON;
        }
        // Saved so that SetLayout restores this scroll position after the reload.
        this.panelPosition = scrollPanel.transform.localPosition;
        // With device notifications off, an on request is not sent. It is stored in the regist
        // fields for GetRegistParamDic, and the settings guide is shown. An off request only
        // reloads, and that reload sends the all-off record again in ShowPopuptask.
        if (!DeviceInfo.PushNotificationSettings && buttonStatusFlag == BUTTON_ON)
        {
            this.registTitleId = 0;
            this.registPushFlag = buttonStatusFlag;
            this.registType = type;
            ShowNotificationGuidePopup(true);
        }
        else if (!DeviceInfo.PushNotificationSettings && buttonStatusFlag == BUTTON_OFF)
        {
            StartCoroutine(ShowPopuptask());
        }
        else
        {
            // With device notifications on, the request is sent and the popup reloaded. Every
            // caller of SwitchButton leaves titleId at 0.
            StartCoroutine(SetPushNoticeDataandLayout(titleId, type, buttonStatusFlag));
        }
    }
    //　'全通知'ボタンタップ
    public void OnTapAllNotificationButton()
    {
        GameObject popupButtonOn = buttonGroupAll.Find("ButtonOn").gameObject;
        GameObject popupButtonOff = buttonGroupAll.Find("ButtonOff").gameObject;
        this.panelPosition = scrollPanel.transform.localPosition;
        //　popupボタンOnに表示中のボタンを押した場合
        if (popupButtonOn.activeSelf)
        {
            // Tapping while all is on sends nothing; it only shows the attention message, and the
            // off request is left to OnTapAllOffButton.
            ShowNotificationGuidePopup(false);
            return;
        }
        //　端末による通知がオフの場合
        else if (!DeviceInfo.PushNotificationSettings)
        {
            // Flag 0 is BUTTON_ON by value, so the pending request is to turn all notifications on
            // once the device setting allows it.
            this.registType = ALL_NOTIFICATION_TYPE;
            this.registPushFlag = 0;
            this.registTitleId = 0;
            ShowNotificationGuidePopup(true);
        }
        else
        {
            // Unlike the other rows, a tap here can only request on, because an on state is routed
            // to the attention message above.
            StartCoroutine(SetPushNoticeDataandLayout(0, ALL_NOTIFICATION_TYPE, BUTTON_ON));
        }
    }
    //　'全体通知'ボタンタップ
    public void OnTapWholeNotifecationButton()
    {
        SwitchButton(buttonGroupWhole, WHOLE_NOTIFICATION_TYPE);
    }

    //　'タイトル別通知'ボタンタップ
    public void OnTapTitleNotificationButton()
    {
        SwitchButton(buttonGroupTitle, TITLE_NOTIFICATION_TYPE);
    }
    //　'定期購読通知'ボタンタップ
    public void OnTapSubscriptionNotificationButton()
    {
        SwitchButton(buttonGroupSubscription, SUBSCRIPTION_NOTIFICATION_TYPE);
    }
    //　'毎日無料通知'ボタンタップ
    public void OnTapDailyFreeNotificationButton()
    {
        SwitchButton(buttonGroupDailyFree, DAILYFREE_NOTIFICATION_TYPE);
    }
    //　'お休み明け通知'ボタンタップ
    public void OnTapEndofBreakNotificationButton()
    {
        SwitchButton(buttonGroupEndofBreak, ENDOFBREAK_NOTIFICATION_TYPE);
    }
    //　'今日の好きセレクト通知'ボタンタップ
    public void OnTapLoveChoiceNotificationButton()
    {
        SwitchButton(buttonGroupLoveChoice, LOVECHOICE_NOTIFICATION_TYPE);
    }

    //　タイトルロゴボタンタップ
    void OnTabTitleButton(int titleId,GameObject titleObject)
    {
        // The TitleMask doubles as state: visible means off. Tapping a masked title requests 0
        // (on), and tapping an unmasked one requests 1 (off).
        GameObject popupButtonOn = grid.Find(titleId + "/TitleMask").gameObject;
        int buttonStatusFlag = BUTTON_OFF;

        //　マスク表示中のタイトルを押した場合
        if (popupButtonOn.activeSelf)
        {
            buttonStatusFlag = BUTTON_ON;
        }
        // Same device-setting branching as SwitchButton, but the title id is stored and sent. The
        // scroll position is not saved here, so the reload restores whatever panelPosition last
        // held.
        if (!DeviceInfo.PushNotificationSettings && buttonStatusFlag == BUTTON_ON)
        {
            this.registTitleId = titleId;
            this.registPushFlag = buttonStatusFlag;
            this.registType = TITLE_NOTIFICATION_TYPE;
            ShowNotificationGuidePopup(true);
        }
        else if (!DeviceInfo.PushNotificationSettings && buttonStatusFlag == BUTTON_OFF)
        {
            StartCoroutine(ShowPopuptask());
        }
        else
        {
            StartCoroutine(SetPushNoticeDataandLayout(titleId, TITLE_NOTIFICATION_TYPE, buttonStatusFlag));
        }
    }

    /// <summary> CloseButtonTap
    /// </summary>
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// プッシュ通知設定登録API呼び出し後、レイアウト更新
    /// </summary>
    /// <param name="titleId">タイトルID</param>
    /// <param name="type">プッシュ通知タイプ</param>
    /// <param name="pushFlag">プッシュフラグ</param>
    /// <returns></returns>
    public IEnumerator SetPushNoticeDataandLayout(int titleId, int type, int pushFlag)
    {
        //　プッシュ通知登録API
        yield return StartCoroutine(SetPushNoticeData(titleId, type, pushFlag));
        // Started rather than awaited, so this coroutine ends while the reload runs on its own.
        StartCoroutine(ShowPopuptask());
    }

    /// <summary>
    /// プッシュ通知設定登録API呼び出し
    /// </summary>
    /// <param name="titleId">タイトルID</param>
    /// <param name="type">プッシュ通知タイプ</param>
    /// <param name="pushFlag">プッシュフラグ</param>
    /// <returns></returns>
    IEnumerator SetPushNoticeData(int titleId, int type, int pushFlag)
    {
        // All three values are sent as strings, and non-title types send titleId 0.
        var sendDic = new Dictionary<string, object> ();
        sendDic.Add("push_type", type.ToString());
        sendDic.Add("title_id", titleId.ToString());
        sendDic.Add("ignore_push_flag", pushFlag.ToString());

        string responseData = string.Empty;
        // The request enumerator is stepped by hand, one MoveNext per frame, so this coroutine
        // finishes only once it is exhausted; the callback writes into the captured responseData.
        IEnumerator process = CommonWebRequest.Api("/api/push_regist_api.php", sendDic, (string response) => {
            responseData = response;
        }, false, null);
        while (process.MoveNext())
        {
            yield return null;
        }
        if (String.IsNullOrEmpty(responseData))
        {
            yield break;
        }
    }
    //////////////////////////////////////////////////////////////
    ///ガイドパネル
    /////////////////////////////////////////////////////////////

    /// <summary>
    /// 通知情報設定ポップアップのガイド部（設定アプリがタップされた際の操作へのガイド）表示
    /// </summary>
    /// <param name="flag">ガイド確認フラグ</param>
    public void ShowNotificationGuidePopup(bool flag)
    {
        // Swaps the panels and destroys the setting panel's tween before adding a fresh fade-in to
        // the guide panel.
        guidePanel.gameObject.SetActive(true);
        settingPanel.gameObject.SetActive(false);
        Destroy(settingPanel.gameObject.GetComponent<TweenAlpha>());
        PanelTweenAlpha(guidePanel);
        guidePanel.transform.Find("HeaderLabel").GetComponent<UILabel>().text = Message.NotificationSetting;
        Transform attentionMessage = guidePanel.transform.Find("AttentionMessage");
        Transform guideMessage = guidePanel.Find("Message");
        //　初回起動時のアラートのみの場合
        if (!flag)
        {
            attentionMessage.gameObject.SetActive(true);
            guideMessage.gameObject.SetActive(false);
            attentionMessage.GetComponent<UILabel>().text = Message.NotificationAttensionMessage;
            attentionMessage.Find("Buttons/LeftButton/Label").GetComponent<UILabel>().text = Message.Yes;
            attentionMessage.Find("Buttons/RightButton/Label").GetComponent<UILabel>().text = Message.No;
        }
        else
        {
            GameObject iOSExplanation = guideMessage.Find("I_Explanation").gameObject;
            GameObject androidExplanation = guideMessage.Find("A_Explanation").gameObject;
            //　デザインが表示に切り分け用必要だったため、文言系は全て言語スクリプトで対応しています。
            guideMessage.Find("Message").GetComponent<UILabel>().text = Message.NotificationGuideMessage;
            iOSExplanation.transform.Find("GuideMessage").GetComponent<UILabel>().text = Message.IosNotificationGuideMessage;
            androidExplanation.transform.Find("GuideMessage").GetComponent<UILabel>().text = Message.AndroidNotificationGuideMessage;
            guideMessage.gameObject.SetActive(true);
            attentionMessage.gameObject.SetActive(false);
            guideMessage.transform.Find("Buttons/LeftButton/Label").GetComponent<UILabel>().text = Message.SettingLabel;
            guideMessage.transform.Find("Buttons/RightButton/Label").GetComponent<UILabel>().text = Message.LaterLabel;

            // Only the Android explanation is activated, with its image hidden and its message
            // moved to y = 0; this method always hides the iOS one.
            iOSExplanation.SetActive(false);
            androidExplanation.SetActive(true);
            androidExplanation.transform.Find("GuideMessage").localPosition = new Vector2(androidExplanation.transform.Find("GuideMessage").localPosition.x, 0);
            androidExplanation.transform.Find("Image").gameObject.SetActive(false);
            androidExplanation.transform.Find("Note").GetComponent<UILabel>().text = Message.AndroidNotificationNote;

        }
    }

    /// <summary>
    /// ガイド部を閉じます。
    /// </summary>
    public void OnCloseGuidePanel()
    {
        // In the MyRoom scene, closing the guide closes the whole popup; elsewhere the setting
        // panel is shown again with a fresh fade-in and the guide's tween is destroyed.
        if (SceneManager.GetActiveScene().name == SceneName.MyRoomScene.ToString())
        {
            OnCloseButton();
            return;
        }
        else
        {
            settingPanel.gameObject.SetActive(true);
            guidePanel.gameObject.SetActive(false);
            Destroy(guidePanel.gameObject.GetComponent<TweenAlpha>());
            PanelTweenAlpha(settingPanel);
        }
    }

    //　'全通知'ボタンタップ　→　確認アラート
    public void OnTapAllOffButton()
    {
        // The guide is closed first, and the all-off request is started after that close call in
        // either scene.
        OnCloseGuidePanel();
        StartCoroutine(SetPushNoticeDataandLayout(0, ALL_NOTIFICATION_TYPE, BUTTON_OFF));
    }

    //　'設定'ボタンタップ　→　アプリケーション設定
    public void OnTapApplicationSetting()
    {
        // Calls ApplicationSettinsPlugin.OpenApplicationSetting, then closes the guide, leaving
        // the regist fields for GetRegistParamDic to read.
        ApplicationSettinsPlugin.OpenApplicationSetting();
        OnCloseGuidePanel();
    }

    //////////////////////////////////////////////////////////////
    /// プッシュ通知設定関連
    /////////////////////////////////////////////////////////////

    /// <summary>
    /// ガイド表示から設定補する際のパラメータを返す。
    /// </summary>
    /// <returns>
    /// type : プッシュ種別
    /// flag : フラグ
    /// titleId : タイトルID
    /// </returns>
    public IDictionary GetRegistParamDic()
    {
        // registType 0 means no pending choice, and each ShowPopuptask clears it. Otherwise the
        // values are returned under the keys type, flag and titleId; for example, tapping title
        // 12's masked logo with device notifications off gives type 3, flag 0, titleId 12.
        if (registType == 0)
        {
            return null;
        }
        IDictionary param = new Dictionary<string, int>();
        param.Add("type", this.registType);
        param.Add("flag", this.registPushFlag);
        param.Add("titleId", this.registTitleId);
        return param;
    }

    //////////////////////////////////////////////////////////////
    ///パネルの開くアニメーション
    /////////////////////////////////////////////////////////////
    void PanelTweenAlpha(Transform panel)
    {
        // Each call adds a new TweenAlpha that fades from 0 to 1 over 0.3 seconds, once. The
        // callers destroy the tween on the panel being hidden.
        TweenAlpha startAlpha = panel.gameObject.AddComponent<TweenAlpha>();
        startAlpha.gameObject.GetComponent<TweenAlpha>().Play();
        startAlpha.gameObject.GetComponent<TweenAlpha>().from = 0;
        startAlpha.gameObject.GetComponent<TweenAlpha>().to = 1;
        startAlpha.gameObject.GetComponent<TweenAlpha>().style = UITweener.Style.Once;
        startAlpha.gameObject.GetComponent<TweenAlpha>().duration = 0.3f;
    }
}
