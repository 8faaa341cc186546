/*
 * Builds and runs a Unity/NGUI screen that shows vote rankings in two tabs: an overall list, and a
 * per-group list chosen with group buttons. Awake finds the scene objects it needs by path. If the
 * stored vote ID no longer matches the session's, it clears the saved choices; it then restores
 * the saved tab and group. Start hooks the scroll-view callbacks and runs StartTask. StartTask
 * fetches data through VoteRankingMasterDao, leaves the screen through a popup for closed
 * statuses, and otherwise calls SetData to rebuild the grids. More rows arrive in pages: Update
 * watches the MoreStart drag state, and when the bar has sat at its end long enough, readMore
 * appends the next page after a short delay. Tab and group taps save the choice and rerun
 * StartTask. Each row's vote button checks with the server and then opens a vote popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ボート人気投票ランキング画面
/// </summary>
public class VoteRankingSceneController : MonoBehaviour
{
    #region member

    /// <summary>
    /// These references are assigned in the inspector. conditionPanel holds the tabs and the
    /// update-date label. rankingBase and groupSortButtonBase are templates that get cloned for
    /// every row and every group button.
    /// </summary>
    [SerializeField]
    private UnityEngine.Transform conditionPanel = null;
    [SerializeField]
    private GameObject multiPanel = null;
    [SerializeField]
    private GameObject groupPanel = null;
    [SerializeField]
    private GameObject rankingBase = null;
    [SerializeField]
    private GameObject groupSortButtonBase = null;

    /// <summary>
    /// Awake resolves these by hierarchy path. mGrid holds the overall-ranking rows, gSortGrid the
    /// group buttons and gCharaGrid the rows of the selected group.
    /// </summary>
    private UnityEngine.Transform categoryTable;
    private UnityEngine.Transform scrollPanel;
    private UIScrollView scrollView;

    private UnityEngine.Transform mGrid;
    private UnityEngine.Transform gSortGrid;
    private UnityEngine.Transform gCharaGrid;

    // グループボタン背景の初期高さ
    private const int GroupButtonBgDefaultHeight = 70;
    // グループ名が変わるごとに加算する高さ
    private const int GroupButtonBgAddHeight = 50;

    // 選択タブのID
    private int currentTabId;
    // 選択したグループソート
    private int currentGroupId;

    // タブボタン
    private GameObject multiTab;
    private GameObject groupTab;

    private UIButton topLinkButton;
    private UIButton backLinkButton;
    private UIScrollBar scrollBar;
    private UISprite handle;
    /// <summary>
    /// scrollBarValue is the previous frame's bar value, used by Update to detect movement.
    /// scrollVarValueBase is the value read in Awake, which MoveScrollTop treats as the top.
    /// </summary>
    private float scrollBarValue;
    private float scrollVarValueBase;
    // スクロールしているかの状態
    private bool isScroll;

    // 開始
    private SCROLL_STATUS moreStart;
    /// <summary>
    /// Setting none also zeroes the drag frame counter, so each new drag has to wait the full
    /// ScrollMoreReadDelay again before a page loads.
    /// </summary>
    public SCROLL_STATUS MoreStart
    {
        get
        {
            return this.moreStart;
        }
        set
        {
            if (value == SCROLL_STATUS.none)
            {
                _dragvalueCount = 0;
            }
            moreStart = value;
        }
    }

    // スクロールを開始してから次の読み込みに映るまでのディレイ
    private const int ScrollMoreReadDelay = 20;

    // ドラッグ開始してからの時間をカウント
    private int _dragvalueCount = 0;

    // 総数
    private int totalRankingListIdx;
    // 初回表示数
    private const int totalRankingFirstDisplayCount = 100;
    // もっと見るで表示する数
    private const int totalRankingMoreDisplayCount = 100;

    // 総数
    private int groupRankingListIdx;
    // 初回表示数
    private const int groupRankingFirstDisplayCount = 30;
    // もっと見るで表示する数
    private const int groupRankingMoreDisplayCount = 20;

    // カテゴリの順番
    public enum TAB
    {
        /// <summary>
        /// MULTI starts at 1, so these values match the integer currentTabId that is saved under
        /// VOTERANKING_SELECT_TAB; GROUP is therefore 2.
        /// </summary>
        MULTI = 1,       //総合
        GROUP        //グループ
    };

    // 画面状態
    public enum STATUS
    {
        /// <summary>
        /// These are compared as integers with VoteRankingMasterDao.ActiveStatus, so their order
        /// fixes the values 0 to 4.
        /// </summary>
        NOTVOTE,    //投票期間外
        SUCCESS,    //投票中
        NOTRANKING,     //結果発表中
        NOTPOST,          //投稿期間中
        NOTRANKING_NOTPOST  //結果発表中かつ投稿期間中
    };

    /// <summary>
    /// Paging moves from none to dragStart when a drag begins, to displaying while readMore runs,
    /// and to displayFinish once a page is appended or nothing remains; OnDragStarted or
    /// OnStoppedMoving then return it to none.
    /// </summary>
    public enum SCROLL_STATUS
    {
        none = 0,
        dragStart = 1,
        apiStart = 2,
        apiComplete = 3,
        displayStart = 4,
        displaying = 5,
        displayFinish = 6
    }

    /// <summary>
    /// A straight line from (0,0) to (1,1), so animations driven by it advance in step with the
    /// fraction of elapsed time.
    /// </summary>
    AnimationCurve animCurve = AnimationCurve.Linear(0, 0, 1, 1);

    private Color colorWhite;
    private Color colorPink;
    private Color colorBlue;
    private Color colorPurple;
    private Color colorCheryPink;
    private Color colorLavender;

    private bool isRoll;
    private int voteId;

    /// <summary>
    /// Sprite names for the tabs, row backgrounds and vote button. onlyMultiTab replaces the
    /// overall-tab sprite when no groups exist.
    /// </summary>
    private string onlyMultiTab = "1810_event_tab_01_en";
    private string multiTabSprite = "vote_tab_01_en";
    private string groupTabSprite = "vote_tab_02_en";
    private string rankingObject1 = "vote_ranking_bg_01_en";
    private string rankingObject2 = "vote_ranking_bg_02_en";
    private string rankingObject3 = "vote_ranking_bg_03_en";
    private string rankingObject4 = "vote_ranking_bg_04_en";
    private string rankingObject5 = "vote_ranking_bg_05_en";
    private string rankingVoteButton = "vote_ranking_vote_bt_en";

    /// <summary>
    /// Keeps ShowScrollBarButton to one fade-in at a time. It is cleared when a fade starts and set
    /// true again when the fade ends.
    /// </summary>
    private bool isShowScrollButton = true;

    #endregion

    #region FLOW

    /// <summary>
    /// Runs before Start. It registers the scene with the common manager, logs a screen view,
    /// resets the ranking DAO, and caches the objects and saved selections that SetData relies on.
    /// </summary>
    private void Awake()
    {
        CommonSceneManager.AwakeScene(Message.VoteRankingName, SelectedFooterButtonType.VOTEOFFICE, true);

        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ScreenView, "VoteRankingScene"));

        VoteRankingMasterDao.Reset();

        // These are hard-coded hierarchy paths. If an object here is renamed or moved, Find
        // returns null and the following .transform or GetComponent call throws.
        categoryTable = GameObject.Find("UIRoot/MainCamera/ScrollPanel/GroupPanel/ContentsTable").transform;
        scrollPanel = GameObject.Find("UIRoot/MainCamera/ScrollPanel").transform;

        scrollView = scrollPanel.GetComponent<UIScrollView>();

        mGrid = scrollPanel.Find("MultiPanel/Grid");
        gSortGrid = scrollPanel.Find("GroupPanel/ContentsTable/GroupSort/Grid").transform;
        gCharaGrid = scrollPanel.Find("GroupPanel/ContentsTable/CharaScroll/Grid").transform;

        multiTab = conditionPanel.Find("Tab/Multi").gameObject;
        groupTab = conditionPanel.Find("Tab/Group").gameObject;

        // 投票IDが変わっていた場合前回保存した値を初期にする
        voteId = SessionData.Get(SessionDataKey.VOTE_ID, 0);
        // Runs when no vote ID is saved, or when the saved one differs from the session's. It
        // deletes every saved sort, tab and group choice and stores the new ID. For example,
        // stored "12" with session 13 deletes the seven keys and saves "13".
        if (SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck(PrefsDataKey.VOTE_ID) == false ||
            voteId != Convert.ToInt32(SolteDor.VCPermanentData.GetData(PrefsDataKey.VOTE_ID)))
        {
            SolteDor.VCPermanentData.Delete(PrefsDataKey.VOTEOFFICE_SELECT_MENU_SORT_MULTI);
            SolteDor.VCPermanentData.Delete(PrefsDataKey.VOTEOFFICE_SELECT_MENU_SORT_GROUP);
            SolteDor.VCPermanentData.Delete(PrefsDataKey.VOTEOFFICE_SELECT_GROUP_SORT);
            SolteDor.VCPermanentData.Delete(PrefsDataKey.VOTEOFFICE_POPUP_TITLE_SORT_MULTI);
            SolteDor.VCPermanentData.Delete(PrefsDataKey.VOTEOFFICE_POPUP_TITLE_SORT_GROUP);
            SolteDor.VCPermanentData.Delete(PrefsDataKey.VOTERANKING_SELECT_TAB);
            SolteDor.VCPermanentData.Delete(PrefsDataKey.VOTERANKING_SELECT_GROUP_SORT);
            SolteDor.VCPermanentData.SetData(PrefsDataKey.VOTE_ID, voteId.ToString());
        }
        // 選択されたタブ
        if (SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck(PrefsDataKey.VOTERANKING_SELECT_TAB))
        {
            // The saved text is parsed back to the integer tab value. A value other than 1 or 2
            // matches no case in SetData or SetTabLayout, so no list is built.
            currentTabId = Convert.ToInt32(SolteDor.VCPermanentData.GetData(PrefsDataKey.VOTERANKING_SELECT_TAB));
        }
        else
        {
            currentTabId = (int)TAB.MULTI;
        }
        // 選択されたグループID
        if (SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck(PrefsDataKey.VOTERANKING_SELECT_GROUP_SORT))
        {
            currentGroupId = Convert.ToInt32(SolteDor.VCPermanentData.GetData(PrefsDataKey.VOTERANKING_SELECT_GROUP_SORT));
        }
        else
        {
            // 0 means no group has been chosen yet; CreateGroupSortButton then adopts the first
            // group it builds as current.
            currentGroupId = 0;
        }

        // Parses fixed hex strings into the colors used for selected and unselected group buttons
        // and for menu labels.
        ColorUtility.TryParseHtmlString("#FFFFFF", out colorWhite);
        ColorUtility.TryParseHtmlString("#E52A90", out colorPink);
        ColorUtility.TryParseHtmlString("#0E143A", out colorBlue);
        ColorUtility.TryParseHtmlString("#8346E2", out colorPurple);
        ColorUtility.TryParseHtmlString("#FECAEE", out colorCheryPink);
        ColorUtility.TryParseHtmlString("#DAC0FF", out colorLavender);

        // With tweenTarget cleared, these buttons do not tint any sprite on hover or press.
        conditionPanel.Find("Tab/Multi/ChangeGroupButton").GetComponent<UIButton>().tweenTarget = null;
        conditionPanel.Find("Tab/Group/ChangeMultiButton").GetComponent<UIButton>().tweenTarget = null;

        scrollBar = GameObject.Find("UIRoot/MainCamera/ScrollBar").GetComponent<UIScrollBar>();

        // Both start at the bar's initial value: one is the top target for MoveScrollTop, the
        // other the baseline for Update's movement check.
        scrollVarValueBase = scrollBar.value;
        scrollBarValue = scrollBar.value;

        // The scroll bar's foreground handle is hidden from the start, and ShowScrollBarButton
        // hides it again.
        handle = scrollBar.transform.Find("ForeGround").GetComponent<UISprite>();
        handle.alpha = 0f;
        handle.gameObject.SetActive(false);

        // The top-link button starts hidden and the back-link button visible. SetData sees the
        // hidden top button and starts the fade-in that shows both.
        topLinkButton = GameObject.Find("UIRoot/MainCamera/TopLinkButton/TopLinkButtonBase").GetComponent<UIButton>();
        topLinkButton.gameObject.SetActive(false);
        backLinkButton = GameObject.Find("UIRoot/MainCamera/BackLinkButton/BackLinkButtonBase").GetComponent<UIButton>();
        backLinkButton.gameObject.SetActive(true);

    }

    // Use this for initialization
    private void Start()
    {
        // Start runs after Awake, so the cached scroll view exists before its callbacks are
        // assigned and before the first load begins.
        scrollView.onDragStarted = OnDragStarted;
        scrollView.onDragFinished = OnDragFinished;
        scrollView.onStoppedMoving = OnStoppedMoving;

        scrollView.ResetPosition();

        // Passing true makes StartTask build the group buttons and, after a short wait, call
        // CommonSceneManager.StartScene.
        StartCoroutine(StartTask(true));
    }

    // Update is called once per frame
    void Update()
    {
        // Used to scroll to the top
        // スクロールをしているかの判定
        if (scrollBar.value == scrollBarValue)
        {
            // isScroll is true only in frames where the bar value changed since the previous
            // frame. CheckIsScroll reads it to cancel showing the link buttons.
            isScroll = false;
        }
        else
        {
            isScroll = true;
            scrollBarValue = scrollBar.value;
        }

        // Frame enough to drag if it is dragging
        // ドラッグ中なら"もっと見る"を押せるフレーム余程経ったかどうか
        if (MoreStart == SCROLL_STATUS.dragStart && scrollBar.value >= 1f)
        {
            // Frames are counted only while a drag is active and the bar is at 1 or beyond, which
            // is the end of the list here, since MoveScrollTop treats 0 as the top.
            _dragvalueCount++;
        }

        // Once the count passes ScrollMoreReadDelay (on the 21st frame at 20), readMore runs. It
        // moves MoreStart off dragStart at once, so it fires once per drag.
        if (MoreStart == SCROLL_STATUS.dragStart && _dragvalueCount > ScrollMoreReadDelay &&
            _dragvalueCount > ScrollMoreReadDelay)
        {
            readMore();
        }
    }

    #endregion

    #region UI EVENT

    // ドラッグが開始したとき
    private void OnDragStarted()
    {
        // A finished page is reset to none so this drag can start paging. Any other state above
        // none means a page is still loading, and the drag is ignored.
        if (MoreStart == SCROLL_STATUS.displayFinish)
        {
            MoreStart = SCROLL_STATUS.none;
        }

        if ((int)MoreStart > (int)SCROLL_STATUS.none)
        {
            return;
        }

        MoreStart = SCROLL_STATUS.dragStart;
    }

    //ドラッグが完成したとき
    void OnDragFinished()
    {
    }

    //スクロールが止まったとき
    void OnStoppedMoving()
    {
        // This resets a finished page when scrolling stops, so the next drag can trigger paging
        // without first hitting OnDragStarted's reset.
        if (MoreStart == SCROLL_STATUS.displayFinish)
        {
            MoreStart = SCROLL_STATUS.none;
        }
    }
    #endregion


    //API関連処理
    #region TASK

    /// <summary>
    /// 初期化タスク
    /// </summary>
    /// <returns>初期化タスク</returns>
    private IEnumerator StartTask(bool firstFlag = false)
    {
        // Sends the last update date saved in the session; it is the empty string when none has
        // been saved yet.
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        string sessionLatestUpdateDate = SessionData.Get(SessionDataKey.VOTE_RANKING_LATEST_UPDATE_DATE, string.Empty);
        sendDic.Add("latest_update_date", sessionLatestUpdateDate);

        yield return StartCoroutine(VoteRankingMasterDao.Using(sendDic));

        // NOTVOTE sends the user to the home scene, and NOTRANKING or NOTRANKING_NOTPOST to the
        // vote home. In those cases nothing is built; SUCCESS and NOTPOST carry on to build the
        // lists.
        if (VoteRankingMasterDao.ActiveStatus == (int)STATUS.NOTVOTE)
        {
            ShowMessagePopup(Message.VoteStatusNotVote, SceneName.HomeScene);

            yield break;
        }
        else if (VoteRankingMasterDao.ActiveStatus == (int)STATUS.NOTRANKING || VoteRankingMasterDao.ActiveStatus == (int)STATUS.NOTRANKING_NOTPOST)
        {
            ShowMessagePopup(Message.VoteStatusNotRanking, SceneName.VoteHomeScene);

            yield break;
        }

        // 更新日時が未取得なら、更新日
        string latestUpdateDateLabel = Message.VoteRankingUpdateDate;
        DateTime dt;
        // If the DAO's date parses, month/day and hour:minute, separated by two spaces, are put in
        // front of the suffix message. Otherwise only the message follows the label prefix.
        if (DateTime.TryParse(VoteRankingMasterDao.LatestUpdateDate, out dt))
        {
            latestUpdateDateLabel = dt.ToString("MM/dd  HH:mm") + latestUpdateDateLabel;
        }

        conditionPanel.Find("UpdateDateLabel").GetComponent<UILabel>().text = Message.VoteRankingUpdateLabel + latestUpdateDateLabel;
        // 一度取得した日付は保存しておく
        SessionData.Set(SessionDataKey.VOTE_RANKING_LATEST_UPDATE_DATE, VoteRankingMasterDao.LatestUpdateDate);

        SetData(firstFlag);

        // Only the first load waits 0.1 s and then starts the scene; tab and group reloads skip
        // this step.
        if (firstFlag == true)
        {
            yield return new WaitForSeconds(0.1f);
            StartCoroutine(CommonSceneManager.StartScene());
        }
    }
    #endregion

    #region FUNCTION
    /// <summary>
    /// Rebuilds the visible lists from the DAO's cached data after each fetch. Both row grids are
    /// always cleared, but the group buttons are rebuilt only on the first load, because later
    /// group taps recolor the existing buttons instead.
    /// </summary>
    public void SetData(bool firstFlag = false)
    {
        // 現在の表示内容を消去する
        NGUITools.DestroyChildren(mGrid);
        NGUITools.DestroyChildren(gCharaGrid);

        if (firstFlag == true)
        {
            NGUITools.DestroyChildren(gSortGrid);
            SetGroupSortButton();
        }

        SetSelectedTabButton();

        switch (currentTabId)
        {
            case (int)TAB.MULTI:
                SetTotalRankingList();
                // SetTotalRankingList builds rows from index 0 but adds to totalRankingListIdx.
                // The index therefore has to be zero beforehand, as resetMoreDisplayCount ensures
                // on tab changes, for it to equal the number of rows shown.
                GridReposition(mGrid);

                multiPanel.SetActive(true);
                groupPanel.SetActive(false);
                break;
            case (int)TAB.GROUP:
                // On the group tab, the button grid is repositioned before the character rows are
                // built and repositioned.
                GridReposition(gSortGrid);
                SetGroupCharaList();
                GridReposition(gCharaGrid);

                multiPanel.SetActive(false);
                groupPanel.SetActive(true);
                break;
        }

        // Orders the table's sections by sibling index, so Reposition keeps them in hierarchy
        // order.
        categoryTable.GetComponent<UITable>().onCustomSort = (a, b) => a.GetSiblingIndex().CompareTo(b.GetSiblingIndex());
        categoryTable.GetComponent<UITable>().Reposition();
        scrollView.ResetPosition();

        // If either link button is hidden and no fade-in is running, this starts the fade-in that
        // shows both.
        if (isShowScrollButton)
        {
            if (!topLinkButton.gameObject.activeSelf || !backLinkButton.gameObject.activeSelf)
            {
                isShowScrollButton = false;
                StartCoroutine(ShowScrollBarButton());
            }
        }
    }

    /// <summary>
    /// 総合ランキング表示
    /// </summary>
    private void SetTotalRankingList()
    {
        // Shows the first page: at most 100 rows, fewer if the list is shorter. For example, with
        // 250 entries rows 0–99 are built and the index reaches 100.
        IList<VoteCharaRankingDto> totalRankingList = VoteRankingMasterDao.TotalRankingList;
        int count = totalRankingFirstDisplayCount;
        if (count > totalRankingList.Count)
        {
            count = totalRankingList.Count;
        }
        for (int i = 0; i < count; i++)
        {
            CreateRankingBase(totalRankingList[i], mGrid);

            totalRankingListIdx++;
        }
        // GridSort only sets custom sorting on both grids; the callers reposition afterwards.
        GridSort();
        isRoll = false;
    }

    /// <summary>
    /// グループキャラ表示
    /// </summary>
    private void SetGroupCharaList()
    {
        // A group ID missing from the dictionary falls back to an empty list, so no rows are built
        // and no lookup throws.
        IDictionary<int, IList<VoteCharaRankingDto>> groupRankingDic = VoteRankingMasterDao.GroupRankingDic;
        NGUITools.DestroyChildren(gCharaGrid);

        IList<VoteCharaRankingDto> groupRankingList = new List<VoteCharaRankingDto>();
        if (groupRankingDic.ContainsKey(currentGroupId))
        {
            groupRankingList = groupRankingDic[currentGroupId];
        }
        // A group's first page is up to 30 rows; each later page adds up to 20.
        int count = groupRankingFirstDisplayCount;
        if (count > groupRankingList.Count)
        {
            count = groupRankingList.Count;
        }
        for (int i = 0; i < count; i++)
        {
            CreateRankingBase(groupRankingList[i], gCharaGrid);

            groupRankingListIdx++;
        }
        GridSort();
        isRoll = false;
    }

    /// <summary>
    /// グループソートボタンを設定
    /// </summary>
    private void SetGroupSortButton()
    {
        // Existing buttons are destroyed first, then one button is created per group in the
        // dictionary's enumeration order.
        IDictionary<int, VoteRankingGroupDto> groupDtoDic = VoteRankingMasterDao.MVoteGroupDtoDic;

        // グループ別を初期化
        UIGrid sortGrid = gSortGrid.GetComponent<UIGrid>();
        if (sortGrid.GetChildList() != null)
        {
            foreach (UnityEngine.Transform o in sortGrid.GetChildList())
            {
                Destroy(o.gameObject);
            }
        }

        foreach (KeyValuePair<int, VoteRankingGroupDto> dto in groupDtoDic)
        {
            CreateGroupSortButton(dto.Value);
        }

        // カテゴリ数に応じて背景のサイズを調整
        int buttonCount = sortGrid.GetChildList().Count;
        // The background grows 50 for each extra line of buttons. For example, 7 buttons at
        // maxPerLine 3 give ceil(7/3) = 3 lines and a height of 70 + 50*2 = 170. GetChildList can
        // still count the buttons destroyed just above, because Destroy takes effect at the end of
        // the frame.
        double perLineCount = Math.Ceiling((double)buttonCount / (double)sortGrid.maxPerLine);
        UnityEngine.Transform groupSortBg = scrollPanel.Find("GroupPanel/ContentsTable/GroupSort");
        groupSortBg.gameObject.GetComponent<UISprite>().height = GroupButtonBgDefaultHeight + (GroupButtonBgAddHeight * ((int)perLineCount - 1));
        isRoll = false;
    }

    /// <summary>
    /// もっと見る
    /// </summary>
    private void readMore()
    {
        // Marks paging as in progress before anything else. If every row is already shown, it ends
        // at displayFinish without showing the loading panel.
        MoreStart = SCROLL_STATUS.displaying;

        if (currentTabId == (int)TAB.MULTI)
        {
            IList<VoteCharaRankingDto> totalRankingList = VoteRankingMasterDao.TotalRankingList;

            if (totalRankingListIdx >= totalRankingList.Count)
            {
                MoreStart = SCROLL_STATUS.displayFinish;
                return;
            }
            // Shows the loading panel and appends the page 0.5 s later. Invoke finds the method by
            // this string, so the name has to match the method.
            CommonWebRequest.GetLoadingPanel().Visible(700);
            Invoke("readMoreTotalRanking", 0.5f);
        }
        else
        {
            IDictionary<int, IList<VoteCharaRankingDto>> groupRankingDic = VoteRankingMasterDao.GroupRankingDic;
            IList<VoteCharaRankingDto> synthesisList = new List<VoteCharaRankingDto>();
            if (groupRankingDic.ContainsKey(currentGroupId))
            {
                synthesisList = groupRankingDic[currentGroupId];
            }

            if (groupRankingListIdx >= synthesisList.Count)
            {
                MoreStart = SCROLL_STATUS.displayFinish;
                return;
            }
            CommonWebRequest.GetLoadingPanel().Visible(700);
            Invoke("readMoreGroupRanking", 0.5f);
        }
    }

    /// <summary>
    /// もっと見る（総合ランキング）
    /// </summary>
    private void readMoreTotalRanking()
    {
        IList<VoteCharaRankingDto> totalRankingList = VoteRankingMasterDao.TotalRankingList;
        // Appends up to 100 more rows from the current index. For example, index 100 with 250
        // entries builds rows 100–199, and the next call builds 200–249.
        int count = totalRankingListIdx + totalRankingMoreDisplayCount;
        if (count > totalRankingList.Count)
        {
            count = totalRankingList.Count;
        }
        for (int i = totalRankingListIdx; i < count; i++)
        {
            CreateRankingBase(totalRankingList[i], mGrid);

            totalRankingListIdx++;
        }

        GridSort();
        GridReposition(mGrid);

        // Ends paging and hides the loading panel opened by readMore.
        MoreStart = SCROLL_STATUS.displayFinish;
        CommonWebRequest.GetLoadingPanel().Invisibul();
        isRoll = false;
    }

    /// <summary>
    /// もっと見る（選手別ランキング）
    /// </summary>
    private void readMoreGroupRanking()
    {
        IDictionary<int, IList<VoteCharaRankingDto>> groupRankingDic = VoteRankingMasterDao.GroupRankingDic;
        IList<VoteCharaRankingDto> groupRankingList = new List<VoteCharaRankingDto>();
        if (groupRankingDic.ContainsKey(currentGroupId))
        {
            groupRankingList = groupRankingDic[currentGroupId];
        }
        // Same paging as the overall list, but 20 rows at a time from the selected group's list,
        // which is empty if the group is unknown.
        int count = groupRankingListIdx + groupRankingMoreDisplayCount;
        if (count > groupRankingList.Count)
        {
            count = groupRankingList.Count;
        }
        for (int i = groupRankingListIdx; i < count; i++)
        {
            CreateRankingBase(groupRankingList[i], gCharaGrid);

            groupRankingListIdx++;
        }

        GridSort();
        GridReposition(gCharaGrid);

        MoreStart = SCROLL_STATUS.displayFinish;
        CommonWebRequest.GetLoadingPanel().Invisibul();
        isRoll = false;
    }

    /// <summary>
    /// もっと見るで表示する件数を初期化
    /// </summary>
    private void resetMoreDisplayCount(TAB tab)
    {
        // Called before a tab or group change, so the next first page counts from zero.
        switch (tab)
        {
            case TAB.MULTI:
                totalRankingListIdx = 0;
                break;
            case TAB.GROUP:
                groupRankingListIdx = 0;
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// グループ名のボタンを作成
    /// </summary>
    /// <param name="groupDto"></param>
    private void CreateGroupSortButton(VoteRankingGroupDto groupDto)
    {
        // The first group built when none is chosen becomes current, which is how a first visit
        // lands on a group.
        if (currentGroupId == 0)
        {
            currentGroupId = groupDto.VoteGroupId;
        }

        // Cloned under the sort grid and named with the group ID, so OnTapGroup can find the
        // selected button by name.
        GameObject groupSortCategory = GameObject.Instantiate<GameObject>(groupSortButtonBase, gSortGrid);
        groupSortCategory.name = groupDto.VoteGroupId.ToString();
        groupSortCategory.transform.localScale = Vector3.one;
        groupSortCategory.SetActive(true);

        groupSortCategory.transform.Find("Label").GetComponent<UILabel>().text = groupDto.Name;

        // The selected button gets a purple background and a white label and fills the description
        // panel with its group's text; the other buttons get the reverse colors.
        if (currentGroupId == groupDto.VoteGroupId)
        {
            groupSortCategory.GetComponent<UISprite>().color = colorPurple;
            groupSortCategory.transform.Find("Label").GetComponent<UILabel>().color = colorWhite;
            groupPanel.transform.Find("ContentsTable/Description/NameLabel").GetComponent<UILabel>().text = groupDto.Details;
            groupPanel.transform.Find("ContentsTable/Description/DescriptionLabel").GetComponent<UILabel>().text = groupDto.Description;
        }
        else
        {
            groupSortCategory.GetComponent<UISprite>().color = colorWhite;
            groupSortCategory.transform.Find("Label").GetComponent<UILabel>().color = colorPurple;
        }


        // NGUI binds this delegate by method name. Parameter 0 carries this button's group into
        // OnTapGroup.
        EventDelegate sortEventDelegate = new EventDelegate(this, "OnTapGroup");
        sortEventDelegate.parameters[0].value = groupDto;
        UIEventTrigger eventTrigger = groupSortCategory.GetComponent<UIEventTrigger>();
        eventTrigger.onClick.Add(sortEventDelegate);
        isRoll = false;
    }

    /// <summary>
    /// ランキング要素のオブジェクトを生成
    /// </summary>
    private void CreateRankingBase(VoteCharaRankingDto rankingDto, UnityEngine.Transform grid)
    {
        // Each row is cloned from the template and named with its rank number.
        GameObject rankingObject = GameObject.Instantiate<GameObject>(rankingBase, grid);
        rankingObject.name = rankingDto.CurrentRank.ToString();
        rankingObject.transform.localScale = Vector3.one;

        VoteRankingCharaDto charaDto = VoteRankingMasterDao.GetVoteCharaDto(rankingDto.MVoteCharaId);
        VoteRankingGroupDto groupDto = VoteRankingMasterDao.GetVoteGroupDto(rankingDto.MVoteGroupId);
        VoteRankingTitleDto titleDto = VoteRankingMasterDao.GetVoteTitleDto(rankingDto.MVoteTitleId);

        GameObject rankObject = rankingObject.transform.Find("Rank").gameObject;
        // 2024.07.17 一桁ランクをずらす対応の為 開始
        rankObject.GetComponent<UILabel>().text = rankingDto.CurrentRank.ToString();
        // Moves the rank label 0.04 along world x on every row.
        Vector3 rankPos = rankObject.transform.position;
        rankObject.transform.position = new Vector3(rankPos.x + 0.04f, rankPos.y, rankPos.z);
        // 2024.07.17 一桁ランクをずらす対応の為：終わり

        switch (rankingDto.RankType)
        {
            case VoteCharaRankingDto.RANK_TYPE.UP:
                rankingObject.transform.Find("Arrow").GetComponent<UISprite>().spriteName = "vote_ranking_arrow_01";
                break;
            case VoteCharaRankingDto.RANK_TYPE.DOWN:
                rankingObject.transform.Find("Arrow").GetComponent<UISprite>().spriteName = "vote_ranking_arrow_02";
                break;
            case VoteCharaRankingDto.RANK_TYPE.KEEP:
                rankingObject.transform.Find("Arrow").GetComponent<UISprite>().spriteName = "vote_ranking_arrow_03";
                break;
            default:
                rankingObject.transform.Find("Arrow").GetComponent<UISprite>().spriteName = "vote_ranking_arrow_03";
                break;
        }

        // Ranks 1 to 3 get their own backgrounds; other ranks use a background chosen by the
        // current tab.
        if (rankingDto.CurrentRank == 1)
        {
            rankingObject.GetComponent<UISprite>().spriteName = rankingObject1;
        }
        else if (rankingDto.CurrentRank == 2)
        {
            rankingObject.GetComponent<UISprite>().spriteName = rankingObject2;
        }
        else if (rankingDto.CurrentRank == 3)
        {
            rankingObject.GetComponent<UISprite>().spriteName = rankingObject3;
        }
        else
        {
            switch (currentTabId)
            {
                case (int)TAB.MULTI:
                    rankingObject.GetComponent<UISprite>().spriteName = rankingObject4;
                    break;
                case (int)TAB.GROUP:
                    rankingObject.GetComponent<UISprite>().spriteName = rankingObject5;
                    break;
            }
        }

        // Missing character or title data shows empty text instead of throwing.
        rankingObject.transform.Find("Name").GetComponent<UILabel>().text = charaDto != null ? charaDto.Name : string.Empty;
        rankingObject.transform.Find("Title").GetComponent<UILabel>().text = titleDto != null ? titleDto.Name : string.Empty;

        // 画像ロード（画像の縦横比に合わせてサイズを調整する）
        var lazyLoadTexture = rankingObject.AddComponent<LazyLoadTexture>();
        // The image loads only when character data exists. The callback sizes the icon by aspect
        // ratio: square or wide images get 95×95, while a tall 60×90 image (u ≈ 0.667) gets width
        // 80 and height 80/0.667 = 120.
        if (charaDto != null)
        lazyLoadTexture.SetUrl(charaDto.ImgUrl, (Texture2D texture) =>
        {
            float u = 1.0f * texture.width / texture.height;
            if (u >= 1)
            {
                rankingObject.transform.Find("Icon").GetComponent<UITexture>().width = 95;
                rankingObject.transform.Find("Icon").GetComponent<UITexture>().height = 95;
            }
            else
            {
                rankingObject.transform.Find("Icon").GetComponent<UITexture>().width = 80;
                rankingObject.transform.Find("Icon").GetComponent<UITexture>().height = Convert.ToInt32(80 / u);
            }
            rankingObject.transform.Find("Icon").GetComponent<UITexture>().mainTexture = texture;
        });

        // The vote total is formatted with thousands separators, so 12345 becomes "12,345", and
        // placed into the ticket message.
        rankingObject.transform.Find("Votes").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, rankingDto.SummaryTotalCount.ToString("#,0"));
        rankingObject.transform.Find("Button").GetComponent<UISprite>().spriteName = rankingVoteButton;

        EventDelegate voteEventDelegate = new EventDelegate(this, "OnTapHeartSend");
        // If no character data exists, the raw character ID from the ranking entry is used. The
        // overall tab sends group 0, and the group tab sends the selected group.
        voteEventDelegate.parameters[0].value = charaDto != null ? charaDto.VoteCharaId : rankingDto.MVoteCharaId;
        if (currentTabId == (int)TAB.MULTI)
        {
            voteEventDelegate.parameters[1].value = 0;
        }
        else
        {
            voteEventDelegate.parameters[1].value = currentGroupId;
        }
        UIEventTrigger trigger = rankingObject.transform.Find("Button").GetComponent<UIEventTrigger>();
        trigger.onClick.Add(voteEventDelegate);
    }

    /// <summary>
    /// プルダウンメニュー内のレイアウト指定
    /// </summary>
    /// <param name="menuLabel"></param>
    /// <param name="selectBg"></param>
    /// <param name="isSelect"></param>
    private void SetPullDownMenuLayout(UILabel menuLabel, UISprite selectBg, bool isSelect)
    {
        // The label is always blue; isSelect only turns the selection background on or off.
        menuLabel.color = colorBlue;
        if (isSelect)
        {
            selectBg.enabled = true;
        }
        else
        {
            selectBg.enabled = false;
        }
    }

    /// <summary>
    /// Dictionary<int,string>型をソートします
    /// </summary>
    /// <param name="dict">Dictionary<int,string>型の変数</param>
    /// <returns>valueでソートしたKeyValuePair</returns>
    private List<KeyValuePair<int, string>> SortStringByValue(Dictionary<int, string> dict)
    {
        // Copies the pairs and sorts them by value with string.Compare's culture-sensitive
        // ordering; the dictionary itself is not changed.
        List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>(dict);

        // sort
        list.Sort((kvp1, kvp2) => string.Compare(kvp1.Value, kvp2.Value));

        return list;
    }

    private void GridSort()
    {
        // Both row grids switch to custom sorting whichever tab is shown; neither is repositioned
        // here.
        UIGrid sgrid = mGrid.gameObject.GetComponent<UIGrid>();
        sgrid.sorting = UIGrid.Sorting.Custom;

        UIGrid graid = gCharaGrid.gameObject.GetComponent<UIGrid>();
        graid.sorting = UIGrid.Sorting.Custom;
        isRoll = false;
    }

    private void GridReposition(UnityEngine.Transform charaGrid)
    {
        UIGrid graid = charaGrid.gameObject.GetComponent<UIGrid>();
        graid.Reposition();
    }

    /// <summary>
    /// 選択しているタブの色を変更
    /// </summary>
    private void SetSelectedTabButton()
    {
        // Both tabs get their default sprites on every call. With no groups, the overall tab
        // instead shows the single-tab sprite and hides its switch-to-group button.
        UISprite mSprite = multiTab.GetComponent<UISprite>();
        mSprite.spriteName = multiTabSprite;
        UISprite gSprite = groupTab.GetComponent<UISprite>();
        gSprite.spriteName = groupTabSprite;

        IDictionary<int, VoteRankingGroupDto> groupDtoDic = VoteRankingMasterDao.MVoteGroupDtoDic;
        if (groupDtoDic.Count == 0)
        {
            multiTab.transform.Find("ChangeGroupButton").gameObject.SetActive(false);
            mSprite.spriteName = onlyMultiTab;
        }

        SetTabLayout(mSprite, gSprite);
    }

    /// <summary>
    /// 選択状態による、タブの表示切替
    /// </summary>
    /// <param name="mSprite"></param>
    /// <param name="gSprite"></param>
    private void SetTabLayout(UISprite mSprite, UISprite gSprite)
    {
        // Only the current tab's object stays active; the other tab object is hidden, so each tab
        // shows one state.
        switch (currentTabId)
        {
            case (int)TAB.MULTI:
                mSprite.gameObject.SetActive(true);
                gSprite.gameObject.SetActive(false);
                break;
            case (int)TAB.GROUP:
                mSprite.gameObject.SetActive(false);
                gSprite.gameObject.SetActive(true);
                break;
        }
    }

    #endregion


    #region TAP

    /// <summary>
    /// 総合タブの動作
    /// </summary>
    public void OnMultiTab()
    {
        // Tapping the tab already shown does nothing. Otherwise the choice is saved and data is
        // fetched again; reloads do not rebuild the group buttons.
        if (currentTabId == Convert.ToInt32(TAB.MULTI))
        {
            return;
        }

        resetMoreDisplayCount(TAB.MULTI);

        currentTabId = Convert.ToInt32(TAB.MULTI);
        SolteDor.VCPermanentData.SetData(PrefsDataKey.VOTERANKING_SELECT_TAB, currentTabId.ToString());
        StartCoroutine(StartTask(false));
    }

    public void OnGroupTab()
    {
        if (currentTabId == Convert.ToInt32(TAB.GROUP))
        {
            return;
        }

        resetMoreDisplayCount(TAB.GROUP);

        currentTabId = Convert.ToInt32(TAB.GROUP);
        SolteDor.VCPermanentData.SetData(PrefsDataKey.VOTERANKING_SELECT_TAB, currentTabId.ToString());
        StartCoroutine(StartTask(false));
    }

    /// <summary>
    /// グループソートボタンの動作
    /// </summary>
    /// <param name="group">選手別ソートの対象グループ</param>
    public void OnTapGroup(VoteRankingGroupDto group)
    {
        // Tapping the current group does nothing. Otherwise the button named with the new ID turns
        // purple, and any button that was purple is reset, which clears the previous selection.
        if (currentGroupId == group.VoteGroupId)
        {
            return;
        }

        currentGroupId = group.VoteGroupId;
        resetMoreDisplayCount(TAB.GROUP);

        UIGrid groupSortGrid = gSortGrid.GetComponent<UIGrid>();
        if (groupSortGrid.GetChildList() != null)
        {
            foreach (UnityEngine.Transform o in groupSortGrid.GetChildList())
            {
                if (o.gameObject.name == currentGroupId.ToString())
                {
                    o.GetComponent<UISprite>().color = colorPurple;
                    o.Find("Label").GetComponent<UILabel>().color = colorWhite;
                }
                else if (o.GetComponent<UISprite>().color == colorPurple)
                {
                    o.GetComponent<UISprite>().color = colorWhite;
                    o.Find("Label").GetComponent<UILabel>().color = colorPurple;
                }
            }
        }

        groupPanel.transform.Find("ContentsTable/Description/NameLabel").GetComponent<UILabel>().text = group.Details;
        groupPanel.transform.Find("ContentsTable/Description/DescriptionLabel").GetComponent<UILabel>().text = group.Description;

        // The saved group is restored by Awake on the next visit, unless the vote ID has changed
        // by then.
        SolteDor.VCPermanentData.SetData(PrefsDataKey.VOTERANKING_SELECT_GROUP_SORT, group.VoteGroupId.ToString());
        StartCoroutine(StartTask(false));
    }

    /// <summary>
    ///  投票ボタンの動作[タイトル、数選択ポップアップ経由]
    /// </summary>
    /// <param name="charaId">応援するキャラのID</param>
    public void OnTapHeartSend(int charaId, int groupId)
    {
        StartCoroutine(ShowVotePopup(charaId, groupId));
    }

    /// <summary>
    /// 応援数選択ポップアップオープン
    /// </summary>
    /// <param name="charaId">応援するキャラのID</param>
    /// <param name="groupId">応援するグループのID</param>
    /// <returns>投票画面を開くタスク</returns>
    private IEnumerator ShowVotePopup(int charaId, int groupId)
    {
        // Asks VoteSelectNumberDao about this character and group under the current vote before
        // choosing what to show.
        var sendDic = new Dictionary<string, object>();

        sendDic.Add("vote_id", VoteRankingMasterDao.VoteId);
        sendDic.Add("vote_chara_id", charaId);
        sendDic.Add("group_id", groupId);

        yield return StartCoroutine(VoteSelectNumberDao.Using(sendDic));

        // Branches on the ranking DAO's ActiveStatus. NOTVOTE goes home, NOTPOST or
        // NOTRANKING_NOTPOST go to the vote home, and SUCCESS or NOTRANKING open the vote popup.
        switch (VoteRankingMasterDao.ActiveStatus)
        {
            case (int)STATUS.NOTVOTE:
                MessagePopup.Format notVoteFormat = new MessagePopup.Format();
                notVoteFormat.SetButton(Message.OK, () =>
                {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
                });

                CommonPopupManager.ShowSmallPopupMessage(Message.VoteStatusNotVote, () =>
                {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
                }, 20, notVoteFormat, color: "[0e1438]");
                break;

            case (int)STATUS.SUCCESS:
            case (int)STATUS.NOTRANKING:

                // Loads the popup prefab, then looks the instance up in the scene to pass it the
                // character and vote IDs.
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/VoteEvent/VotePopup"), null);

                VotePopup votePopup = FindObjectOfType<VotePopup>();
                votePopup.ShowPopup(charaId, VoteRankingMasterDao.VoteId);
                break;

            case (int)STATUS.NOTPOST:
            case (int)STATUS.NOTRANKING_NOTPOST:
                MessagePopup.Format notPostFormat = new MessagePopup.Format();
                notPostFormat.SetButton(Message.OK, () =>
                {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
                });

                CommonPopupManager.ShowSmallPopupMessage(Message.VoteStatusNotPost, () =>
                {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
                }, 20, notPostFormat, color: "[0e1438]");
                break;
        }
    }

    /// <summary>
    /// ボタンリンク（一つ前の画面に戻る）
    /// </summary>
    public void OnBackLinkButton()
    {
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
    }

    /// <summary>
    /// ボタンリンク（トップに戻る）
    /// </summary>
    public void OnTopLinkButton()
    {
        StartCoroutine(MoveScrollTop());
    }

    /// <summary>
    /// ボタンでトップにスクロールする
    /// </summary>
    /// <returns>トップに移動する処理</returns>
    private IEnumerator MoveScrollTop()
    {
        // Moves the bar from its current value toward the Awake base value over 0.5 s, then sets
        // it to exactly 0. For example, from 0.8 with a base of 0, the value is 0.4 at 0.25 s.
        float startTime = Time.time;
        float duration = 0.5f;
        float nowScrollBarValue = scrollBar.value;
        float moveDistance = nowScrollBarValue - scrollVarValueBase;

        while (Time.time - startTime < duration)
        {
            scrollBar.value = nowScrollBarValue - moveDistance * animCurve.Evaluate((Time.time - startTime) / duration);
            yield return 0;
        }

        scrollBar.value = 0;
    }

    #endregion

    #region 他



    /// <summary>
    /// スクロールバーを表示する
    /// </summary>
    public void ShowScrollBar()
    {
        // Hides both link buttons and makes them fully transparent, then checks 0.1 s later
        // whether they can fade back in.
        topLinkButton.transform.GetComponent<UISprite>().alpha = 0f;
        topLinkButton.gameObject.SetActive(false);
        backLinkButton.transform.GetComponent<UISprite>().alpha = 0f;
        backLinkButton.gameObject.SetActive(false);

        Invoke("StartShowScrollBar", 0.1f);
    }


    /// <summary>
    /// Actionを実行する前に少し待つ
    /// </summary>
    public void StartShowScrollBar()
    {
        StartCoroutine(CheckIsScroll());
    }

    /// <summary>
    /// 一定時間スクロールしていなければボタンを表示する
    /// </summary>
    private IEnumerator CheckIsScroll()
    {
        // Waits 0.3 s. Any scroll movement during that time ends the coroutine, and the buttons
        // stay hidden.
        float startTime = Time.time;
        float duration = 0.3f;
        // 指定した時間の間待つ
        while (Time.time - startTime < duration)
        {
            if (isScroll)
            {
                yield break;
            }
            yield return 0;
        }
        if (isShowScrollButton)
        {
            isShowScrollButton = false;
            StartCoroutine(ShowScrollBarButton());
        }
    }

    /// <summary>
    /// スクロールバーを表示する
    /// </summary>
    private IEnumerator ShowScrollBarButton()
    {
        // Each frame adds the curve's progress to the current alpha instead of setting it, so the
        // buttons become opaque well before 0.3 s has passed.
        float startTime = Time.time;
        float duration = 0.3f;
        float alphaBase = 1f;

        while (Time.time - startTime < duration)
        {
            topLinkButton.GetComponent<UISprite>().alpha = topLinkButton.GetComponent<UISprite>().alpha + (alphaBase * animCurve.Evaluate((Time.time - startTime) / duration));
            backLinkButton.GetComponent<UISprite>().alpha = topLinkButton.GetComponent<UISprite>().alpha + (alphaBase * animCurve.Evaluate((Time.time - startTime) / duration));
            yield return 0;
        }

        // After the fade, the handle is hidden, both buttons are active, and the flag is set so a
        // later fade can run.
        handle.gameObject.SetActive(false);

        topLinkButton.gameObject.SetActive(true);
        backLinkButton.gameObject.SetActive(true);

        isShowScrollButton = true;
    }
    #endregion

    #region コモン

    /// <summary>
    /// The OK button and the popup's own callback both load nextScene.
    /// </summary>
    public void ShowMessagePopup(string message, SceneName nextScene)
    {
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.OK, () =>
        {
            StartCoroutine(CommonSceneManager.LoadScene(nextScene));
        });

        CommonPopupManager.ShowSmallPopupMessage(message, () =>
        {
            StartCoroutine(CommonSceneManager.LoadScene(nextScene));
        }, 20, format, color: "[0e1438]");
    }

    #endregion
}
