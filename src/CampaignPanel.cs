/*
 * Runs the header's campaign panel, which has a receive-item tab listing campaign titles and a
 * gift tab listing claimable gifts. Tapping the header button slides the panel in, and then
 * StartTask loads title history through CampaignTitleListDao. StartTask sets the "new" flags by
 * comparing date strings with values saved in VCPermanentData, restores the tab saved in
 * SessionData, and builds that tab's rows. The gift tab asks GiftDao for the list or claims gifts
 * by sending u_stock_id, shows the result popup and rebuilds the rows. Update re-checks the header
 * badge and coupon balloon every frame, and isRoll blocks reopening until the close slide ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.SceneManagement;
using SolteDor;

/// <summary>
/// キャンペーンパネルクラス
/// </summary>
public class CampaignPanel : MonoBehaviour {

    /// <summary>
    /// 受取アイテム一覧選択状態
    /// </summary>
    public static int RECEIVE_ITEM_TAB = 1;

    /// <summary>
    /// プレゼントタブ選択状態
    /// </summary>
    public static int GIFT_TAB = 2;

    /// <summary>
    /// 一括プレゼント獲得時のタイプ
    /// </summary>
    private const int GIFT_GET_TYPE_ALL = 1;
    /// <summary>
    /// 一つだけプレゼント獲得時のタイプ
    /// </summary>
    private const int GIFT_GET_TYPE_BY_ONE = 2;

    /// <summary>
    /// キャンペーンオープンボタン
    /// </summary>
    private UIButton campaignOpenButton;

    /// <summary>
    /// キャンペーンクローズボタン
    /// </summary>
    private UIButton campaignCloseButton;

    /// <summary>
    /// キャンペーンパネルオープンフラグ
    /// </summary>
    private bool campaignPanelFlag;

    /// <summary>
    /// キャンペーンパネル
    /// </summary>
    private GameObject campaignPanel;

    /// <summary>
    /// キャンペーンバッチ
    /// </summary>
    private GameObject campaignBatch;

    /// <summary>
    /// クーポンバルーン
    /// </summary>
    private GameObject couponNewBalloon;

    /// <summary>
    /// グリッド
    /// </summary>
    private Transform grid;

    /// <summary>
    /// プレゼントのグリッド
    /// </summary>
    private Transform giftgrid;

    /// <summary>
    /// データなし用ラベル
    /// </summary>
    private Transform noDataLabel;

    /// <summary>
    /// キャンペーン一覧
    /// </summary>
    private IDictionary<int, string> campaignList;

    /// <summary>
    /// 受取アイテムタブバッチ
    /// </summary>
    private GameObject recieveItemBatch;

    /// <summary>
    /// プレゼントタブバッチ
    /// </summary>
    private GameObject giftItemBatch;

    /// <summary>
    /// クーポンバッチ
    /// </summary>
    private GameObject couponBatch;

    /// <summary>
    /// キャンペーン受取アイテム最新作品フラグ
    /// </summary>
    private bool campaignRecieveItemLatestFlag = false;

    /// <summary>
    /// プレゼント最新アイテムフラグ
    /// </summary>
    private bool giftItemLatestFlag = false;

    /// <summary>
    /// ミッション表示フラグ
    /// </summary>
    public static bool missionFlag = false;

    /// <summary>
    /// キャンペーン受取アイテム最新更新日付
    /// </summary>
    private string recieveItemDate;
    // Animationが動いてるかどうか
    private bool isRoll = false;
    /// <summary>
    /// ラベルの白文字カラー
    /// </summary>
    private Color labelColorWhite;
    /// <summary>
    /// ラベルのピンク文字カラー
    /// </summary>
    private Color labelColorPink;
    /// <summary>
    /// 現在選択しているタブのID
    /// </summary>
    private int currentTabId;

    // アクションレスポンスリザルトステータス
    private enum ReturnStatus
    {
        /// <summary>
        /// These values are cast to int and matched against GiftDao.GiftsAcquiredStatus, so the
        /// comparison relies on declaration order (ERROR is 0, EXCEED_TIME_LIMIT is 4). ERROR
        /// suppresses the result popup, and LIST_DISPLAY has no case in ShowAcquiredMessagePopup,
        /// so it shows nothing.
        /// </summary>
        ERROR,
        LIST_DISPLAY,
        ACQUIRED_SUCCESS,
        NOT_ACQUIRED_AMOUNT_LIMIT,
        NOT_ACQUIRED_EXCEED_TIME_LIMIT,
    }

    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {
        //キャンペーンパネル
        campaignPanel = transform.Find("CampaignPanel").gameObject;
        // The panel starts hidden. OntapCampaignButton activates it and CampaignClose deactivates
        // it after the slide-out.
        campaignPanel.SetActive(false);

        //キャンペーンボタンバッチ
        campaignBatch = transform.Find("Header/CampaignButton/BatchSprite").gameObject;

        //クーポンバルーン
        couponNewBalloon = transform.Find("Header/CampaignButton/CouponNewBalloon").gameObject;
        // The balloon text is set once here. Only the balloon's visibility changes later, through
        // CheckCampaignBatch and the open and close handlers.
        couponNewBalloon.transform.Find("Label").GetComponent<UILabel>().text = Message.CouponNewBalloon;

        // Badge and balloon stay hidden until the per-frame CheckCampaignBatch decides they should
        // show.
        campaignBatch.SetActive(false);
        couponNewBalloon.SetActive(false);

        //キャンペーンパネル名ラベル
        campaignPanel.transform.Find("Header/NameLabel").GetComponent<UILabel>().text = Message.CampaignBoxName;

        //キャンペーンオープンボタン
        campaignOpenButton = transform.Find("Header/CampaignButton").GetComponent<UIButton>();
        // EventDelegate binds by method-name string, so renaming the target method breaks the
        // binding without a compile error. The same holds for every delegate wired below.
        EventDelegate campaignOpenEventDelegate = new EventDelegate(this, "OntapCampaignButton");
        campaignOpenButton.onClick.Add(campaignOpenEventDelegate);

        //キャンペーンクローズボタン
        campaignCloseButton = campaignPanel.transform.Find("Header/CampaignButton").GetComponent<UIButton>();
        // This close button has the same relative path as the open button but sits under the
        // panel's own Header, so it is a different object.
        EventDelegate campaignCloseButtonEventDelegate = new EventDelegate(this, "OntapCloseCampaignButton");
        campaignCloseButton.onClick.Add(campaignCloseButtonEventDelegate);

        //タブクリックイベント
        EventDelegate secondTabButtonEvent = new EventDelegate(this, "OnTapReceiveItemTab");
        // The receive tab and gift tab call their handlers, which return early when the tapped tab
        // is already current.
        campaignPanel.transform.Find("ReceiveItemTab").GetComponent<UIEventTrigger>().onClick.Add(secondTabButtonEvent);

        EventDelegate thirdTabButtonEvent = new EventDelegate(this, "OnTapGiftTab");
        campaignPanel.transform.Find("GiftTab").GetComponent<UIEventTrigger>().onClick.Add(thirdTabButtonEvent);
        //詳細ボタンのイベント
        EventDelegate campaignInfoEventDelegate = new EventDelegate(this, "OpenCampaignListPopup");
        // Tapping the campaign entry opens the campaign list popup. That also marks the newest
        // campaign and the footer badge date as seen.
        campaignPanel.transform.Find("ScrollPanel/TitleTable/Campaign").GetComponent<UIEventTrigger>().onClick.Add(campaignInfoEventDelegate);

        //一括獲得ボタンのイベント
        EventDelegate giftGetAllEventDelegate = new EventDelegate(this, "OnTapGiftGet");
        // Parameter 0 maps to OnTapGiftGet's getType. No stock id is set here because the all-type
        // replaces it with the joined list of every listed gift.
        giftGetAllEventDelegate.parameters[0].value = GIFT_GET_TYPE_ALL;
        campaignPanel.transform.Find("GiftGetAllPanel/Button").GetComponent<UIEventTrigger>().onClick.Add(giftGetAllEventDelegate);

        //クーポンボタンイベント
        campaignPanel.transform.Find("CouponButton").GetComponent<UIEventTrigger>().onClick.Add(new EventDelegate(this, "OnTapCouponButton"));

        // ラベルの文字色を宣言
        ColorUtility.TryParseHtmlString("#FFFFFF", out labelColorWhite);
        // The parse results are not checked. SetButtonLayout uses white for the selected tab's
        // label and pink for the unselected one.
        ColorUtility.TryParseHtmlString("#CE5296", out labelColorPink);

        // grid holds the title rows and giftgrid holds the gift rows. Both are emptied on every
        // tab switch and after the close slide, and only the active tab refills its own grid.
        grid = campaignPanel.transform.Find("ScrollPanel/TitleTable/TitleGrid");
        giftgrid = campaignPanel.transform.Find("ScrollPanel/GiftGrid");
        noDataLabel = campaignPanel.transform.Find("NoDataLabel");
        // These tab and coupon badges are separate from the header badge campaignBatch. SelectTab
        // and CheckCouponBatch set them.
        recieveItemBatch = campaignPanel.transform.Find("ReceiveItemTab/BatchSprite").gameObject;
        giftItemBatch = campaignPanel.transform.Find("GiftTab/BatchSprite").gameObject;
        couponBatch = campaignPanel.transform.Find("CouponButton/BatchSprite").gameObject;

        // Outside the connect scene, AfterPlayback may restore the panel from session flags left
        // by the previous scene.
        if (SceneManager.GetActiveScene().name != SceneName.SceneConnectScene.ToString()) {
            AfterPlayback();
        }
    }

    /// <summary>
    /// OnUpdate処理
    /// </summary>
    private void Update()
    {
        //キャンペーンバッチチェック
        CheckCampaignBatch();
    }

    /// <summary>
    /// 映像終了後処理
    /// </summary>
    private void AfterPlayback() {

        //キャンペーンポップアップが開かれていたら表示する
        if (SessionData.Get<bool>(SessionDataKey.CAMPAIGNPOPUP_OPEN_FLAG)) {
            // CAMPAIGNPOPUP_OPEN_FLAG is still true only if the panel was open when the scene was
            // left. The lists are reloaded before any of the requested popups is reopened.
            StartCoroutine(StartTask());

            //ストーリー詳細ポップアップ要求フラグ(ストーリーリストからの遷移)チェック
            if (SessionData.Get<int>(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0) == 1) {
                // The flag is cleared first so the story popup reopens only once. The story id is
                // copied into CAMPAIGN_SELECT_STORY_ID, which OpenStoryDetailPopup reads.
                SessionData.Set<int>(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0);
                SessionData.Set<int>(SessionDataKey.CAMPAIGN_SELECT_STORY_ID, SessionData.Get<int>(SessionDataKey.GSTORY_ID));
                OntapCampaignButton();
                OpenStoryDetailPopup();
            }
            else if (SessionData.Get<int>(SessionDataKey.STORY_DETAIL_POPUP_FROM_MOVIE_FLAG, 0) == 1) {
                // This branch is the same as the story-list branch, but it takes the story id from
                // MOVIE_GSTORY_ID after a movie.
                SessionData.Set<int>(SessionDataKey.STORY_DETAIL_POPUP_FROM_MOVIE_FLAG, 0);
                SessionData.Set<int>(SessionDataKey.CAMPAIGN_SELECT_STORY_ID, SessionData.Get<int>(SessionDataKey.MOVIE_GSTORY_ID));
                OntapCampaignButton();
                OpenStoryDetailPopup();
            }
            //Webビューポップアップ要求フラグチェック
            else if (SessionData.Get<int>(SessionDataKey.WEBVIEW_POPUP_FLAG, 0) == 1) {
                OntapCampaignButton();

                // The mode saved in the session is passed explicitly, so a missing value yields 0
                // rather than OpenReceiveItemListPopup's default of 2.
                int selectDisplayMode = SessionData.Get<int>(SessionDataKey.CAMPAIGNPOPUP_SELECT_DISPLAY_MODE, 0);
                int selectTitleId = SessionData.Get<int>(SessionDataKey.CAMPAIGN_SELECT_TITLE_ID, 0);
                OpenReceiveItemListPopup(selectTitleId, selectDisplayMode);

                // The webview flag and URL are cleared after being read, so a later scene load
                // does not reopen the webview. The webview popup then opens above the receive-item
                // popup.
                SessionData.Set<int>(SessionDataKey.WEBVIEW_POPUP_FLAG, 0);
                string url = SessionData.Get<string>(SessionDataKey.WEBVIEW_URL);
                SessionData.Delete(SessionDataKey.WEBVIEW_URL);
                GameObject popupObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
                popupObject.GetComponent<WebViewPopup>().SetUrl(url);
            }
        }
    }

    /// <summary>
    /// 選択状態の変更
    /// </summary>
    private void SelectTab()
    {
        // The tab is saved to the session so that StartTask restores it the next time the panel
        // opens.
        SessionData.Set<int>(SessionDataKey.CAMPAIGN_SELECT_TAB, currentTabId);

        noDataLabel.gameObject.SetActive(false);
        // Both grids are cleared whichever tab is chosen, and only the chosen tab is rebuilt
        // below.
        NGUITools.DestroyChildren(grid);
        NGUITools.DestroyChildren(giftgrid);

        //短形スプライトの切り替え
        SetButtonLayout();

        //バッチ初期化
        recieveItemBatch.SetActive(false);
        // Both tab badges are hidden first and then re-shown only where a latest flag is still
        // set.
        giftItemBatch.gameObject.SetActive(false);

        if (campaignRecieveItemLatestFlag)
        {
            recieveItemBatch.SetActive(true);
            if (currentTabId == RECEIVE_ITEM_TAB)
            {
                // Showing the receive tab while it has new items saves the newest title date as
                // seen. The badge stays visible until the flag is cleared on leaving the tab or
                // closing the panel.
                VCPermanentData.SetData("CAMPAIGN_RECIEVE_ITEM_LATEST_DATE", recieveItemDate);
            }
        }
        if (giftItemLatestFlag)
        {
            giftItemBatch.SetActive(true);
            if (currentTabId == GIFT_TAB)
            {
                // The gift tab does the same with the newest gift stock date from
                // CampaignTitleListDao.
                VCPermanentData.SetData("GIFT_ITEM_LATEST_DATE", CampaignTitleListDao.UstockLatestDate);
            }
        }
        if (currentTabId == RECEIVE_ITEM_TAB)
        {
            // The receive tab is built from campaignList in memory, so it needs no request.
            SetReceiveItemList();
        }
        else if (currentTabId == GIFT_TAB)
        {
            // The gift tab always requests from the server, here with the default empty stock id.
            StartCoroutine(GetGiftBoxPopupList());
        }
    }

    /// <summary>
    /// 選択ボタン切り替え処理
    /// </summary>
    private void SetButtonLayout()
    {
        //ボタン取得
        UISprite receiveItemTab = campaignPanel.transform.Find("ReceiveItemTab").GetComponent<UISprite>();
        UILabel receiveItemLabel = campaignPanel.transform.Find("ReceiveItemTab/Label").GetComponent<UILabel>();
        UISprite giftTab = campaignPanel.transform.Find("GiftTab").GetComponent<UISprite>();
        UILabel giftLabel = campaignPanel.transform.Find("GiftTab/Label").GetComponent<UILabel>();

        //現在選択しているタブの処理
        if (currentTabId == RECEIVE_ITEM_TAB)
        {
            // The selected tab is drawn 52 high with a white label and the unselected tab 42 high
            // with a pink label. The bulk-claim panel is hidden on this tab.
            receiveItemLabel.color = labelColorWhite;
            giftLabel.color = labelColorPink;
            receiveItemTab.spriteName = "bookshelf_tab_selected";
            receiveItemTab.height = 52;
            giftTab.spriteName = "bookshelf_tab_unselected";
            giftTab.height = 42;
            campaignPanel.transform.Find("ScrollPanel/TitleTable/Campaign").gameObject.SetActive(true);
            campaignPanel.transform.Find("GiftGetAllPanel").gameObject.SetActive(false);
        }
        else if (currentTabId == GIFT_TAB)
        {
            receiveItemLabel.color = labelColorPink;
            giftLabel.color = labelColorWhite;
            receiveItemTab.spriteName = "bookshelf_tab_unselected";
            receiveItemTab.height = 42;
            giftTab.spriteName = "bookshelf_tab_selected";
            giftTab.height = 52;
            // The campaign entry exists only on the receive tab. On the gift tab, GiftGetAllPanel
            // visibility is left to SetGiftList.
            campaignPanel.transform.Find("ScrollPanel/TitleTable/Campaign").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 受取タブタップ処理
    /// </summary>
    public void OnTapReceiveItemTab()
    {
        // Tapping the current tab again does nothing, so its rows are not cleared and reloaded.
        if (this.currentTabId == RECEIVE_ITEM_TAB)
            return;

        if (giftItemLatestFlag)
        {
            // Leaving the gift tab clears its flag, so SelectTab hides the gift badge. Its seen
            // date was already saved when that tab was shown.
            giftItemLatestFlag = false;
        }

        currentTabId = RECEIVE_ITEM_TAB;
        this.SelectTab();
    }

    /// <summary>
    /// プレゼントタブタップ処理
    /// </summary>
    public void OnTapGiftTab()
    {
        if (this.currentTabId == GIFT_TAB)
            return;

        if (campaignRecieveItemLatestFlag)
        {
            // Leaving the receive tab clears its flag in the same way, so the receive badge hides.
            campaignRecieveItemLatestFlag = false;
        }

        this.currentTabId = GIFT_TAB;
        SelectTab();
    }


    /// <summary>
    /// キャンペーンボタンをタップした際の処理
    /// </summary>
    public void OntapCampaignButton()
    {
        // ★Animation中は処理しないよ
        if (isRoll) return;
        // isRoll is set on every accepted tap, and only CampaignClose clears it. While the panel
        // is open, further taps on the open button are ignored until the close slide finishes.
        isRoll = true;

        //webview一時非表示を解除
        SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);

        if (!campaignPanelFlag)
        {
            // campaignPanelFlag records that the panel is open, and the close handler checks it.
            campaignPanelFlag = true;
            campaignPanel.SetActive(true);
            StartCoroutine(CampaignOpen());

            // The open state is kept in the session so that AfterPlayback can reopen the panel
            // after a scene reload. Opening hides the header badge and coupon balloon, and
            // CheckCampaignBatch can show them again.
            SessionData.Set<bool>(SessionDataKey.CAMPAIGNPOPUP_OPEN_FLAG, true);
            campaignBatch.SetActive(false);
            couponNewBalloon.SetActive(false);
        }
    }

    /// <summary>
    /// クローズボタンをタップした際の処理
    /// </summary>
    public void OntapCloseCampaignButton()
    {
        // A close tap while the panel is not open is ignored.
        if (campaignPanelFlag)
        {
            campaignPanelFlag = false;
            // The slide-out runs as a coroutine, but CampaignReset clears the title list data at
            // once.
            StartCoroutine(CampaignClose());
            CampaignReset();

            SessionData.Set<bool>(SessionDataKey.CAMPAIGNPOPUP_OPEN_FLAG, false);

            // Only the current tab's badge and flag are cleared on close.
            if (currentTabId == RECEIVE_ITEM_TAB)
            {
                recieveItemBatch.SetActive(false);
                if (campaignRecieveItemLatestFlag)
                {
                    campaignRecieveItemLatestFlag = false;
                }
            }
            else if (currentTabId == GIFT_TAB)
            {
                giftItemBatch.SetActive(false);
                if (giftItemLatestFlag)
                {
                    giftItemLatestFlag = false;
                }
            }

            couponNewBalloon.SetActive(false);

            //ミッションが出てる場合は立ち上げる
            if (missionFlag)
            {
                // missionFlag is static, so other code can request the mission popup. The popup is
                // deferred until this panel closes, and the flag is cleared after showing it.
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ChallengePopup"), null);
                missionFlag = false;
            }

            //Webビュー一時非表示をセット
            SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
        }
    }

    /// <summary>
    /// 開くアニメーション
    /// </summary>
    /// <returns>IEnumerator</returns>
    private IEnumerator CampaignOpen()
    {
        // A new TweenPosition is added for each slide and destroyed afterwards. The panel rises
        // from 854 units below its resting position.
        TweenPosition campaignTween = campaignPanel.AddComponent<TweenPosition>();
        //Y座標の開始位置。
        campaignTween.from = new Vector3(0, -854, 0);
        //Y座標の終了位置。
        campaignTween.to  = new Vector3(0, 0, 0);
        //アニメーションにかかる時間。数値が大きいほどゆっくり動く。
        campaignTween.duration = 0.3f;

        // The wait is slightly longer than the 0.3 s tween, so the tween has finished before it is
        // destroyed.
        yield return new WaitForSeconds(0.35f);

        DestroyObject(campaignTween);
        // The lists load only after the slide-in, so rows are built with the panel in place.
        StartCoroutine(StartTask());
    }

    /// <summary>
    /// 閉じるアニメーション
    /// </summary>
    /// <returns>IEnumerator</returns>
    private IEnumerator CampaignClose()
    {

        // This is the reverse of CampaignOpen: the panel slides from its resting position to 854
        // units below.
        TweenPosition campaignTween = campaignPanel.AddComponent<TweenPosition>();
        //Y座標の開始位置。
        campaignTween.from = new Vector3(0, 0, 0);
        //Y座標の終了位置。
        campaignTween.to = new Vector3(0, -854, 0);
        //アニメーションにかかる時間。数値が大きいほどゆっくり動く。
        campaignTween.duration = 0.3f;

        yield return new WaitForSeconds(0.35f);

        // isRoll is cleared only here, after the slide-out, which makes the open button usable
        // again.
        DestroyObject(campaignTween);
        // ★Animation再生できるようにしてあげるよ
        this.isRoll = false;
        NGUITools.DestroyChildren(grid);
        NGUITools.DestroyChildren(giftgrid);
        // The grids are cleared before the panel is deactivated, so the next open starts empty.
        campaignPanel.SetActive(false);
    }

    /// <summary>
    /// キャンペーンタイトルタップ処理
    /// </summary>
    /// <returns>IEnumerator</returns>
    private IEnumerator StartTask()
    {
        // キャンペーンタイトル一覧取得
        yield return StartCoroutine(CampaignTitleListDao.Using());

        //キャンペーン一覧を日付順にソートしてDictionaryに格納する
        campaignList = new Dictionary<int, string>();
        // The pairs are copied as (title id, latest date string) so they can be sorted without
        // changing the Dao's own list.
        List<KeyValuePair<int, string>> historyTitleList = new List<KeyValuePair<int, string>>(CampaignTitleListDao.GetHistoryTitleList());
        //更新日でソートして、一番新しいものを抽出
        historyTitleList.Sort((a, b) => { return string.Compare(a.Value, b.Value); });
        historyTitleList.Reverse();
        if (historyTitleList.Count > 0)
        {
            foreach (KeyValuePair<int, string> list in historyTitleList)
            {
                // campaignList is rebuilt on each run. Add throws if the history contains the same
                // title id twice.
                campaignList.Add(list.Key, list.Value);
            }
            // The newest title date becomes the value SelectTab saves as seen and the value
            // CheckLatestDate compares.
            this.recieveItemDate = historyTitleList[0].Value;

            if (VCPermanentData.HasKeyAndNullOrEmptyCheck("CAMPAIGN_RECIEVE_ITEM_LATEST_DATE"))
            {
                if (historyTitleList[0].Value.CompareTo(VCPermanentData.GetData("CAMPAIGN_RECIEVE_ITEM_LATEST_DATE")) == 1)
                {
                    campaignRecieveItemLatestFlag = true;
                }
            }
            else
            {
                if (historyTitleList[0].Value.CompareTo(DateTime.MinValue.ToString()) == 1)
                {
                    campaignRecieveItemLatestFlag = true;
                }
            }
        }

        // A null gift date leaves the gift flag untouched. With no saved seen date, any non-null
        // gift date sets the flag.
        if (CampaignTitleListDao.UstockLatestDate != null)
        {
            if (VCPermanentData.HasKeyAndNullOrEmptyCheck("GIFT_ITEM_LATEST_DATE"))
            {
                if (CampaignTitleListDao.UstockLatestDate.CompareTo(VCPermanentData.GetData("GIFT_ITEM_LATEST_DATE")) == 1)
                {
                    giftItemLatestFlag = true;
                }
            }
            else
            {
                giftItemLatestFlag = true;
            }
        }

        CheckCouponBatch();

        // The saved tab is restored, and a missing or zero value falls back to the receive tab.
        currentTabId = SessionData.Get<int>(SessionDataKey.CAMPAIGN_SELECT_TAB);
        if (currentTabId <= 0)
        {
            currentTabId = RECEIVE_ITEM_TAB;
        }

        // The present box seen date is raised before SelectTab, so the header badge check in
        // Update stops firing for dates shown here.
        CheckLatestDate();

        SelectTab();

        //クーポンボタン設定
        SetCoupon();

        // The shared scene start routine runs after the panel content is built.
        StartCoroutine(CommonSceneManager.StartScene());
    }

    /// <summary>
    /// プレゼント一覧を取得する
    /// </summary>
    /// <param name="stockId">ストックID</param>
    /// <returns>IEnumerator</returns>
    private IEnumerator GetGiftBoxPopupList(string stockId = "") {
        // 送信用パラメータ
        Dictionary<string, object> sendParam = new Dictionary<string, object>();
        // An empty u_stock_id only fetches the list. One id claims one gift, and a comma-joined
        // list from FormSendUStockIdList claims every listed gift.
        sendParam.Add("u_stock_id", stockId);

        yield return StartCoroutine(GiftDao.Using(sendParam));

        // The result popup appears only for a non-zero status, meaning any value other than ERROR.
        if (GiftDao.GiftsAcquiredStatus != (int)ReturnStatus.ERROR)
        {
            ShowAcquiredMessagePopup(GiftDao.GiftsAcquiredStatus);
        }
        // The grid is cleared and rebuilt from GiftDao's list after every request, including claims.
        NGUITools.DestroyChildren(giftgrid);
        SetGiftList();
    }

    /// <summary>
    /// キャンペーン受取アイテム一覧設定
    /// </summary>
    private void SetReceiveItemList()
    {
        if (campaignList.Count > 0)
        {
            foreach (KeyValuePair<int, string> campaign in campaignList)
            {
                // Titles with no master entry give a null DTO, and CreateTitleButton skips them.
                CreateTitleButton(MasterDao.MTitleDao.GetDto(campaign.Key), campaign.Value);
            }
            campaignPanel.transform.Find("ScrollPanel/TitleTable/TitleGridDummy").gameObject.SetActive(false);
        }
        else
        {
            noDataLabel.GetComponent<UILabel>().text = Message.ReceiveItemNoDataLabel;
            noDataLabel.gameObject.SetActive(true);
            // The dummy grid and the no-data label stand in for the empty list.
            campaignPanel.transform.Find("ScrollPanel/TitleTable/TitleGridDummy").gameObject.SetActive(true);
        }

        // The grid is repositioned first so the enclosing table lays it out at its new size. The
        // scroll view is then reset to the top.
        UIGrid grid1 = grid.gameObject.GetComponent<UIGrid>();
        grid1.Reposition();
        campaignPanel.transform.Find("ScrollPanel/TitleTable").gameObject.GetComponent<UITable>().Reposition();
        campaignPanel.transform.Find("ScrollPanel").gameObject.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// プレゼント一覧設定
    /// </summary>
    private void SetGiftList()
    {
        IList<GiftDto> giftBoxPopupList = GiftDao.GiftBoxPopupList;
        if (giftBoxPopupList.Count > 0)
        {
            foreach (GiftDto gift in giftBoxPopupList)
            {
                CreateGiftButton(gift);
            }
            // Two or more gifts show the bulk-claim panel, and seven or more also add a dummy row
            // copy under giftgrid. For example, 1 gift shows neither, 3 gifts show the panel only,
            // and 7 gifts show both.
            if (giftBoxPopupList.Count >= 2)
            {
                campaignPanel.transform.Find("GiftGetAllPanel").gameObject.SetActive(true);
                if (giftBoxPopupList.Count >= 7)
                {
                    GameObject giftButtonBaseDummy = campaignPanel.transform.Find("ScrollPanel/GiftButtonBaseDummy").gameObject;
                    GameObject giftButtonDummy = Instantiate(giftButtonBaseDummy, giftgrid);
                    giftButtonDummy.SetActive(true);
                }
            }
            else
            {
                campaignPanel.transform.Find("GiftGetAllPanel").gameObject.SetActive(false);
            }
        }
        else
        {
            // With no gifts, the shared no-data label shows gift text and the bulk-claim panel is
            // hidden.
            noDataLabel.GetComponent<UILabel>().text = Message.GiftNoDataLabel;
            noDataLabel.gameObject.SetActive(true);
            campaignPanel.transform.Find("GiftGetAllPanel").gameObject.SetActive(false);
        }
        // giftgrid is repositioned after all rows, including the dummy, have been added.
        UIGrid grid2 = giftgrid.gameObject.GetComponent<UIGrid>();
        grid2.Reposition();
        campaignPanel.transform.Find("ScrollPanel").gameObject.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// タイトルボタン作成
    /// </summary>
    /// <param name="titleDto">タイトル情報を格納したDTOオブジェクト</param>
    /// <param name="latestGetDate">最新受取日</param>
    private void CreateTitleButton(MTitleDto titleDto, string latestGetDate)
    {
        // A null DTO adds no row.
        if (titleDto == null)
        {
            return;
        }
        GameObject titleButtonBase = campaignPanel.transform.Find("ScrollPanel/TitleButtonBase").gameObject;

        // The hidden template row is cloned under grid and named by title id.
        GameObject titleObject = Instantiate(titleButtonBase, grid);
        titleObject.name = titleDto.TitleId.ToString();
        titleObject.transform.localScale = new Vector3(1, 1, 1);

        titleObject.SetActive(true);

        //新着バッチ
        GameObject batch = titleObject.transform.Find("TitleTexture/BatchSprite").gameObject;
        batch.SetActive(false);

        // Each title has its own seen-date key. The row badge shows when this title's latest date
        // compares exactly 1 against it, and with no key it compares against the DateTime.MinValue
        // string.
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck(string.Format("CAMPAIGN_RECIEVE_ITME_TITLE_LATEST_DATE_{0}", titleDto.TitleId)))
        {
            if (Convert.ToInt32(latestGetDate.CompareTo(VCPermanentData.GetData(string.Format("CAMPAIGN_RECIEVE_ITME_TITLE_LATEST_DATE_{0}", titleDto.TitleId)))) ==
                1)
            {
                batch.SetActive(true);
            }
        }
        else
        {
            if (latestGetDate.CompareTo(DateTime.MinValue.ToString()) == 1)
            {
                batch.SetActive(true);
            }
        }

        //ボタンタップイベント
        EventDelegate epd = new EventDelegate(this, "OnTapTitle");
        // The parameters map in order to OnTapTitle's titleId, isTap and titleObject. isTap is
        // true, so tapping a title resets the saved story sort.
        epd.parameters[0].value = titleDto.TitleId;
        epd.parameters[1].value = true;
        epd.parameters[2].value = titleObject;
        UIEventTrigger trigger = titleObject.transform.Find("Button").GetComponent<UIEventTrigger>();
        trigger.onClick.Add(epd);

        // Two loaders are attached. This one fills the inner Texture child.
        titleObject.AddComponent<LazyLoadTexture>().SetUrl(titleDto.ImgUrl, texture =>
        {
            titleObject.transform.Find("TitleTexture/Texture").GetComponent<UITexture>().mainTexture = texture;
        });
        // This loader sets the intro image on TitleTexture itself, hides the Loading child and
        // starts its fade-in.
        titleObject.AddComponent<LazyLoadTexture>().SetUrl(titleDto.IntroImgUrl, texture =>
        {
            titleObject.transform.Find("TitleTexture/Loading").gameObject.SetActive(false);

            titleObject.transform.Find("TitleTexture").GetComponent<UITexture>().mainTexture = texture;
            titleObject.transform.Find("TitleTexture").GetComponent<TweenAlpha>().enabled = true;
        });
    }

    /// <summary>
    /// プレゼントボタン作成処理
    /// </summary>
    /// <param name="giftDto">プレゼントオブジェクト</param>
    private void CreateGiftButton(GiftDto giftDto)
    {
        GameObject giftButtonBase = campaignPanel.transform.Find("ScrollPanel/GiftButtonBase").gameObject;

        GameObject giftObject = Instantiate(giftButtonBase, giftgrid);
        // Each row is named by its stock id.
        giftObject.name = giftDto.UStockId.ToString();

        giftObject.SetActive(true);

        //テキストセット
        giftObject.transform.Find("GiftLabel").GetComponent<UILabel>().text = giftDto.SendInfo;
        giftObject.transform.Find("PointLabel").GetComponent<UILabel>().text = ((giftDto.ItemName));
        // The receive end date is formatted and inserted into the limit label template.
        giftObject.transform.Find("LimitLabel").GetComponent<UILabel>().text = string.Format(Message.GiftGetLimitLabel, StringUtility.GetFormattedAmericanStyleDate(giftDto.ReceiveEndDate));

        //獲得ボタンのイベント
        EventDelegate giftGetEventDelegate = new EventDelegate(this, "OnTapGiftGet");
        // The parameters map to OnTapGiftGet's getType and stockId, so this button claims only
        // this gift.
        giftGetEventDelegate.parameters[0].value = GIFT_GET_TYPE_BY_ONE;
        giftGetEventDelegate.parameters[1].value = giftDto.UStockId.ToString();
        giftObject.transform.Find("GetButton").GetComponent<UIEventTrigger>().onClick.Add(giftGetEventDelegate);

        //アイコン画像をセット
        giftObject.AddComponent<LazyLoadTexture>().SetUrl(giftDto.IconFilePath, texture =>
        {
            giftObject.transform.Find("TitleTexture").GetComponent<UITexture>().mainTexture = texture;
            giftObject.transform.Find("TitleTexture").GetComponent<TweenAlpha>().enabled = true;
        });
    }

    #region イベント

    /// <summary>
    /// タイトルタップ処理
    /// </summary>
    /// <param name="titleId">タイトルID</param>
    /// <param name="isTap">タップしたかどうか（初期表示ならfalse）</param>
    /// <param name="titleObject">タイトルボタンのオブジェクト</param>
    private void OnTapTitle(int titleId, bool isTap, GameObject titleObject)
    {
        // With isTap true, the saved story sort is reset before the popup opens.
        if (isTap)
        {
            //ソート順を初期化
            SessionData.Set<int>(SessionDataKey.CAMPAIGN_SELECT_STORY_SORT, 0);
        }

        // The title id is saved so that AfterPlayback can reopen this title's popup after a
        // webview.
        SessionData.Set<int>(SessionDataKey.CAMPAIGN_SELECT_TITLE_ID, titleId);
        this.OpenReceiveItemListPopup(titleId);

        //タイトル最終更新日を保管する
        if (campaignList.ContainsKey(titleId))
        {
            // The title is marked seen with its date from campaignList, so CreateTitleButton hides
            // its badge on the next build.
            VCPermanentData.SetData(string.Format("CAMPAIGN_RECIEVE_ITME_TITLE_LATEST_DATE_{0}", titleId), campaignList[titleId]);
        }

        //新着バッチ消去
        titleObject.transform.Find("TitleTexture/BatchSprite").gameObject.SetActive(false);
    }

    /// <summary>
    /// プレゼントの獲得処理
    /// </summary>
    /// <param name="getType">獲得タイプ</param>
    /// <param name="stockId">ストックID</param>
    private void OnTapGiftGet(int getType, string stockId = "")
    {
        if (getType == GIFT_GET_TYPE_ALL)
        {
            // すべて取得の場合
            stockId = FormSendUStockIdList();
        }
        // Every claim goes through the same request as listing, so the rows are rebuilt from the
        // response.
        StartCoroutine(GetGiftBoxPopupList(stockId));
    }

    #endregion

    #region 画面遷移

    /// <summary>
    /// プレゼント獲得ポップアップを開く処理
    /// </summary>
    /// <param name="resultStatus">リザルトステータス</param>
    private void ShowAcquiredMessagePopup(int resultStatus)
    {
        switch (resultStatus)
        {
            case (int)ReturnStatus.ACQUIRED_SUCCESS:
                // The acquired point and heart counts from GiftDao are shown, then the rows are
                // cleared.
                GameObject giftGetPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GiftGetPopup"), null);
                giftGetPopup.GetComponent<GiftGetPopup>().ShowGiftGetPopup(GiftDao.AcquiredPointsCount, GiftDao.AcquiredHeartsCount);
                NGUITools.DestroyChildren(giftgrid);
                break;

            case (int)ReturnStatus.NOT_ACQUIRED_AMOUNT_LIMIT:
                // At the amount limit, the rows are rebuilt from the list the server sends back.
                CommonPopupManager.ShowSmallPopupMessage(Message.NotAcquiredAmountLimitMessage, null, 20, null, false, false, "[0e1438]");
                break;

            case (int)ReturnStatus.NOT_ACQUIRED_EXCEED_TIME_LIMIT:
                // Claims past the time limit show a message and clear the rows, which the caller
                // then rebuilds.
                CommonPopupManager.ShowSmallPopupMessage(Message.NotAcquiredExceedTimeLimitMessage, () => { }, 20, null, false, false, "[0e1438]");
                NGUITools.DestroyChildren(giftgrid);
                break;
        }
    }

    /// <summary>
    /// キャンペーン受取アイテムリストポップアップを開く処理
    /// </summary>
    /// <param name="titleId">タイトルID</param>
    /// <param name="mode">表示モード 1:獲得一覧 2:ストーリー一覧(デフォルト)</param>
    private void OpenReceiveItemListPopup(int titleId, int mode = 2)
    {
        // The receive-item popup opens in mode 2 unless AfterPlayback passes a saved mode.
        GameObject campaignListPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CampaignPopup"), () => { });
        campaignListPopup.GetComponent<CampaignPopup>().ShowCampaignPopup(titleId, mode);
    }

    /// <summary>
    /// キャンペーンリストポップアップを開く処理
    /// </summary>
    /// <param name="titleId">タイトルID</param>
    private void OpenCampaignListPopup(int titleId, int mode = 1)
    {
        GameObject campaignListPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CampaignListPopup"), () => { });
        campaignListPopup.GetComponent<CampaignListPopup>().ShowCampaignListPopup();

        //キャンペーンポップアップを開いた際に最新キャンペーンの一覧表示を既読にする
        if (HomeDao.CampaignLatestDate != null
            && HomeDao.CampaignLatestDate.CompareTo(VCPermanentData.GetData("NEW_DISPLAY_CAMPAIGN")) == 1)
        {
            VCPermanentData.SetData("NEW_DISPLAY_CAMPAIGN", HomeDao.CampaignLatestDate);
        }
        // フッターのバッチ処理
        string footerInfoBadgeDate = DateTime.MinValue.ToString();
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("FOOTER_INFO_BADGE_DATE"))
        {
            footerInfoBadgeDate = VCPermanentData.GetData("FOOTER_INFO_BADGE_DATE");
        }
        if (HomeDao.CampaignLatestDate != null
            && HomeDao.CampaignLatestDate.CompareTo(footerInfoBadgeDate) == 1)
        {
            VCPermanentData.SetData("FOOTER_INFO_BADGE_DATE", HomeDao.CampaignLatestDate);
        }
    }

    /// <summary>
    /// ストーリー詳細ポップアップの表示
    /// </summary>
    private void OpenStoryDetailPopup()
    {
        // The flag is cleared before opening, and the story popup sets it when the language
        // changes. On close, the popup either reopens itself or reruns StartTask so the lists
        // reflect the change.
        SessionData.Set<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, false);
        GameObject storyDetailPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), () => {
            //ストーリー詳細ポップアップで言語が変更された場合
            if (SessionData.Get<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG)) {
                OpenStoryDetailPopup();
            }
            else {
                StartCoroutine(StartTask());
            }
        });
        // The story id comes from the session, where AfterPlayback stored it, and defaults to 0.
        storyDetailPopup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopupFromCampaign(SessionData.Get<int>(SessionDataKey.CAMPAIGN_SELECT_STORY_ID, 0));
    }

    #endregion

    /// <summary>
    /// プレゼントストックIDのリストを作成する
    /// </summary>
    /// <returns>IDのリスト</returns>
    private string FormSendUStockIdList()
    {
        string idList = string.Empty;
        foreach (GiftDto gift in GiftDao.GiftBoxPopupList)
        {
            // Each stock id is followed by a comma. For example, ids 5 and 9 give "5,9," and then
            // "5,9" after trimming.
            idList = idList + gift.UStockId.ToString() + ",";
        }
        if (idList.EndsWith(","))
        {
            // Trim removes commas from both ends. An empty gift list returns an empty string,
            // which requests only the list.
            idList = idList.Trim(',');
        }
        return idList;
    }

    /// <summary>
    /// キャンペーンバッチチェック処理
    /// </summary>
    public void CheckCampaignBatch()
    {
        // The header badge needs the present date to be newer than both tabs' seen dates and newer
        // than PRESENT_BOX_LATEST_DATE. This method only shows the badge, and opening the panel
        // hides it.
        if (UserDao.PresentLatestDate.CompareTo(VCPermanentData.GetData("CAMPAIGN_RECIEVE_ITEM_LATEST_DATE")) == 1
            && UserDao.PresentLatestDate.CompareTo(VCPermanentData.GetData("GIFT_ITEM_LATEST_DATE")) == 1)
        {
            //表示したデータか確認する
            if (VCPermanentData.HasKeyAndNullOrEmptyCheck("PRESENT_BOX_LATEST_DATE"))
            {
                if (UserDao.PresentLatestDate.CompareTo(VCPermanentData.GetData("PRESENT_BOX_LATEST_DATE")) == 1)
                {
                    campaignBatch.SetActive(true);
                }
            }
            else
            {
                if (UserDao.PresentLatestDate.CompareTo(DateTime.MinValue.ToString()) == 1)
                {
                    campaignBatch.SetActive(true);
                }
            }
        }
        //中フッター無制限情報が無い場合
        if (!this.transform.Find("Header/UnlimitedTicketLabel").gameObject.activeInHierarchy && UserDao.CouponLatestDate != null && UserDao.CouponLatestDate != string.Empty)
        {
            //表示したデータか確認
            if (VCPermanentData.HasKeyAndNullOrEmptyCheck("COUPON_LATEST_GET_DATE"))
            {
                if (UserDao.CouponLatestDate.CompareTo(VCPermanentData.GetData("COUPON_LATEST_GET_DATE")) == 1)
                {
                    couponNewBalloon.SetActive(true);
                }
            }
            else
            {
                //クーポンバルーンを表示
                couponNewBalloon.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 更新日付チェック
    /// 「受け取り品一覧」「プレゼント一覧」のどちらの表示よりも、
    /// 「プレゼントBOX」を開いた記録のほうが新しい場合は開いた記録を更新する
    /// </summary>
    public void CheckLatestDate()
    {
        if (CampaignTitleListDao.UstockLatestDate != null || recieveItemDate != null)
        {
            int comparedCampaignListDate = 0;
            // When exactly one date is null, the other one is chosen. For example, a receive date
            // with a null gift date gives 1, which picks the receive date.
            if (CampaignTitleListDao.UstockLatestDate == null || recieveItemDate == null)
            {
                comparedCampaignListDate = recieveItemDate == null ? -1 : 1;
            }
            else
            {
                // When both dates exist, the later string wins, and a tie picks the receive date.
                comparedCampaignListDate = recieveItemDate.CompareTo(CampaignTitleListDao.UstockLatestDate);
            }
            string campaignLatestDate = (comparedCampaignListDate >= 0) ? recieveItemDate : CampaignTitleListDao.UstockLatestDate;

            // The result is the newest of the present date and the campaign dates.
            string latestDate = (UserDao.PresentLatestDate.CompareTo(campaignLatestDate) >= 0) ? UserDao.PresentLatestDate : campaignLatestDate;

            if (VCPermanentData.HasKeyAndNullOrEmptyCheck("PRESENT_BOX_LATEST_DATE"))
            {
                // The saved value only ever moves forward, so after this the header badge check
                // fails for the same present date.
                if (latestDate.CompareTo(VCPermanentData.GetData("PRESENT_BOX_LATEST_DATE")) == 1)
                {
                    VCPermanentData.SetData("PRESENT_BOX_LATEST_DATE", latestDate);
                }
            }
            else
            {
                if (latestDate.CompareTo(DateTime.MinValue.ToString()) == 1)
                {
                    VCPermanentData.SetData("PRESENT_BOX_LATEST_DATE", latestDate);
                }
            }
        }
    }

    /// <summary>
    /// キャンペーンポップアップ情報をリセットする
    /// </summary>
    private void CampaignReset()
    {
        // Only the title list data is cleared. The flags and campaignList keep their values until
        // the next StartTask.
        CampaignTitleListDao.Reset();
    }

    /// <summary>
    /// クーポンボタンタップ時の処理
    /// </summary>
    private void OnTapCouponButton()
    {
        // The close callback re-checks the coupon badge after the coupon list may have marked
        // coupons as seen.
        GameObject couponListPopup =
                                  CommonPopupManager.ShowPopup(
                                      Resources.Load<GameObject>("Prefabs/Popup/CouponListPopup"),
                                      () =>
                                      {
                                          //クーポン更新バッチチェック
                                          CheckCouponBatch();
                                      }
                                  );
        couponListPopup.GetComponent<CouponListPopup>().ShowCouponListPopup();
    }

    /// <summary>
    /// クーポン更新バッチチェック処理
    /// </summary>
    private void CheckCouponBatch()
    {
        // This only shows the badge. It shows when no seen date is saved or the coupon date
        // compares exactly 1 against it.
        if (UserDao.CouponLatestDate != null)
        {
            //表示したデータか確認
            if (VCPermanentData.HasKeyAndNullOrEmptyCheck("COUPON_LATEST_GET_DATE"))
            {
                if (UserDao.CouponLatestDate != null && UserDao.CouponLatestDate.CompareTo(VCPermanentData.GetData("COUPON_LATEST_GET_DATE")) == 1)
                {
                    // クーポンバッチを表示
                    couponBatch.SetActive(true);
                }
            }
            else
            {
                // クーポンバッチを表示
                couponBatch.SetActive(true);
            }
        }

    }
    
    /// <summary>
    /// クーポンボタンを表示するか設定
    /// </summary>
    private void SetCoupon()
    {
        // With coupons disabled, the button is hidden and the scroll area is moved and re-clipped
        // to fill the space.
        if(MasterDao.FunctionDao.isEnableCoupon() == false)
        {
            campaignPanel.transform.Find("CouponButton").gameObject.SetActive(false);
            // Subtracting y from itself sets y to 0 and keeps x. The two-argument Vector3 also
            // sets z to 0.
            campaignPanel.transform.Find("ScrollPanel").localPosition = new Vector3(campaignPanel.transform.Find("ScrollPanel").localPosition.x, campaignPanel.transform.Find("ScrollPanel").localPosition.y - campaignPanel.transform.Find("ScrollPanel").localPosition.y);

            UIPanel panel = campaignPanel.transform.Find("ScrollPanel").GetComponent<UIPanel>();

            // The clip region is given as centre (0, -160) with a size of 480 by 710.
            panel.baseClipRegion = new Vector4(0, -160, 480, 710);
        } else {
            campaignPanel.transform.Find("CouponButton").gameObject.SetActive(true);
            // With coupons enabled, the button is shown and its label text comes from Message.
            campaignPanel.transform.Find("CouponButton/Label").GetComponent<UILabel>().text = Message.CampaignCouponButton;
        }
    }
}
