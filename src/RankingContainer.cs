/*
 * Builds and runs a home-screen ranking panel with three lists (titles, stories and characters)
 * for a weekly or monthly range. Each list is shown as a grid of banners cloned from serialized
 * prefabs. Start hooks the scroll callbacks and calls SetHomeBanner, which caches the tab objects,
 * loads and sorts the lists through SetRanking and shows the first 25 rows of each. The range tabs
 * and the sort pull-down clear the grids, wait 0.3 s and rebuild, and reloadRequestCount makes
 * sure only the latest request reloads. Update watches the scroll position and scroll bar; when
 * the user holds a drag at the end of the list, readMore appends 25 more rows to the visible grid,
 * up to 100 per list. The per-list index fields are shared by the first build and the read-more
 * path, so they must be reset before every rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RankingContainer : IHomeBanner
{
    /// <summary>
    /// Prefabs cloned by the CreateBanner methods, one clone per ranking row, into the title, story
    /// and character grids.
    /// </summary>
    [SerializeField]
    GameObject mTitleBannerBase;
    [SerializeField]
    GameObject mStoryBannerBase;
    [SerializeField]
    GameObject mCharaBannerBase;
    /// <summary>
    /// Each grid holds one child per banner row. Between a ClearGrid and the next StartGrid it also
    /// holds a template child named "BannerBase". sortPullDown carries the UIPopupList that picks
    /// the sort order.
    /// </summary>
    Transform contentsTable,mTitleGrid,mStoryGrid,mCharaGrid,sortPullDown;
    Transform scrollPanel;
    UIScrollView scrollView;
    GameObject layoutTable;
    /// <summary>
    /// Filled by SetButtonEvent. SetHomeBanner and the tab handlers restyle these objects, so
    /// SetButtonEvent must run before any of them.
    /// </summary>
    GameObject weekTab,monthTab,titleTab,storyTab,charaTab;
    string headerLabel;
    /// <summary>
    /// selectRangeTab is 1 for weekly and 2 for monthly, and is passed to the DAO. selectSummaryTab
    /// is 1 for title, 2 for character and 3 for story, and picks which grid readMore extends.
    /// </summary>
    int selectRangeTab,selectSummaryTab;
    /// <summary>
    /// HTML color string for the current range. GetColor parses it for the active tab styling.
    /// </summary>
    string selectColor;
    UIScrollBar scrollBar;
    float scrollBarValue,scrollVarValueBase;
    /// <summary>
    /// Cap on rows per list that readMore can reach. The first batch of 25 stays below it.
    /// </summary>
    int displayLimitCount = 100;
    IList<RankingDto> titleList = new List<RankingDto>();
    IList<RankingDto> charaList = new List<RankingDto>();
    IList<RankingDto> storyList = new List<RankingDto>();
    /// <summary>
    /// Makes OnChangePullDownDelay ignore the first non-empty change notification from the sort
    /// pull-down.
    /// </summary>
    bool isOnChangeFirst = true;
    SORT selectSort = SORT.COUNT;
    /// <summary>
    /// Number of Update frames the user must hold the list at its end during a drag before readMore
    /// fires. The check is strict (greater than), so the 21st counted frame triggers it.
    /// </summary>
    const int ScrollMoreReadDelay = 20;
    /// <summary>
    /// Frame counter compared with ScrollMoreReadDelay. It is reset only through the MoreStart
    /// setter, when the state returns to none.
    /// </summary>
    int _dragvalueCount = 0;
    /// <summary>
    /// Number of title list positions used so far, skipped entries included. It is both the
    /// zero-based rank of the next row and the start of the next read-more batch. The story and
    /// character indices below work the same way.
    /// </summary>
    int titleRankingListIdx;
    const int titleRankingFirstDisplayCount = 25;
    const int titleRankingMoreDisplayCount = 25;
    int storyRankingListIdx;
    const int storyRankingFirstDisplayCount = 25;
    const int storyRankingMoreDisplayCount = 25;
    int charaRankingListIdx;
    const int charaRankingFirstDisplayCount = 25;
    const int charaRankingMoreDisplayCount = 25;
    SCROLL_STATUS moreStart = SCROLL_STATUS.none;
    /// <summary>
    /// True while the scroll panel is at or past announceBannerMoveLimit. Update attaches the
    /// scroll bar and allows read-more only in this state.
    /// </summary>
    bool displayAnnounce;
    float announceBannerMoveLimit;
    /// <summary>
    /// Guards ClearGrid so repeated clears before a rebuild do nothing. StartGrid sets it back to
    /// false.
    /// </summary>
    bool isGridCleared;
    /// <summary>
    /// Token for the delayed reloads. Each handler takes the incremented value and, after its wait,
    /// reloads only if no later handler has incremented it since.
    /// </summary>
    int reloadRequestCount;


    /// <summary>
    /// The read-more cycle in this class runs none, then dragStart when a drag begins, then
    /// displaying while a batch is scheduled, then displayFinish when the batch is done or nothing
    /// is left, and back to none on the next drag or stop.
    /// </summary>
    public SCROLL_STATUS MoreStart
    {
        get
        {
            return moreStart;
        }
        set
        {
            // Returning to none also clears the frame counter, so the next hold at the end of the
            // list counts from zero.
            if (value == SCROLL_STATUS.none)
            {
                _dragvalueCount = 0;
            }
            moreStart = value;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Awake has already found scrollView, so the drag and stop callbacks that drive the
        // read-more state can be hooked here.
        scrollView.onDragStarted = this.OnDragStarted;
        scrollView.onDragFinished = this.OnDragFinished;
        scrollView.onStoppedMoving = this.OnStoppedMoving;
        scrollView.ResetPosition();

        // Builds the whole panel once at startup.
        SetHomeBanner();
    }

	void Awake()
	{
        // Absolute scene paths. If an object is missing, GameObject.Find returns null and the
        // member access that follows throws a NullReferenceException.
        scrollPanel = GameObject.Find("UIRoot/MainCamera/ScrollPanel/ContentsPanel").transform;
        scrollView = scrollPanel.GetComponent<UIScrollView>();
        scrollBar = GameObject.Find("UIRoot/MainCamera/ScrollBarSmall").GetComponent<UIScrollBar>();
        scrollVarValueBase = scrollBar.value;
        scrollBarValue = scrollBar.value;
        // The scroll panel y threshold that Update compares against to decide whether
        // displayAnnounce is set.
        announceBannerMoveLimit = HomeSceneController.Singleton().AnnouncePosittionMoveLimit;

        // Each icon is moved to x = -80 only when it exists, and keeps its y.
        Transform t = transform.Find("StoryBannerTable/Tab/Tab2/WeeklyTab/Icon");
        if (t != null)
        {
            t.localPosition = new Vector2(-80, t.localPosition.y);
        }
        Transform t2 = transform.Find("StoryBannerTable/Tab/Tab2/MonthlyTab/Icon");
        if (t2 != null)
        {
            t2.localPosition = new Vector2(-80, t2.localPosition.y);
        }
	}

	// Update is called once per frame
	void Update()
    {
        // The scroll bar is attached or detached only when displayAnnounce changes, not on every
        // frame.
        if(scrollPanel.localPosition.y >= announceBannerMoveLimit)
        {
            if(displayAnnounce == false)
            {
                scrollView.verticalScrollBar = scrollBar.GetComponent<UIScrollBar>();
            }
            displayAnnounce = true;
        }
        else
        {
            if(displayAnnounce)
            {
                scrollView.verticalScrollBar = null;
            }
            displayAnnounce = false;
        }

        //最スクロール時のread更新
        if (MoreStart == SCROLL_STATUS.dragStart && scrollBar.value >= 1 && displayAnnounce)
        {
            // Frames count only while dragging with the bar at its end (value of 1 or more).
            // Frames away from the end do not reset the count.
            this._dragvalueCount++;
        }
        // Once more than ScrollMoreReadDelay frames are counted, readMore moves MoreStart away
        // from dragStart, so it fires once per drag.
        if (MoreStart == SCROLL_STATUS.dragStart && this._dragvalueCount > ScrollMoreReadDelay && this._dragvalueCount > ScrollMoreReadDelay)
        {
            readMore();
        }
    }

    private void OnDragStarted()
    {
        // Flag shared with HomeSceneController. It is true from drag start until drag finish.
        HomeSceneController.Singleton().IsOnTap = true;
        // A finished batch is cleared first, so a new drag can arm the next read-more. While a
        // batch is displaying, the drag leaves the state unchanged.
        if (this.MoreStart == SCROLL_STATUS.displayFinish)
        {
            this.MoreStart = SCROLL_STATUS.none;
        }
        if (this.MoreStart != SCROLL_STATUS.none)
        {
            return;
        }
        this.MoreStart = SCROLL_STATUS.dragStart;
    }

    private void OnDragFinished()
    {
        HomeSceneController.Singleton().IsOnTap = false;
    }

    private void OnStoppedMoving()
    {
        // Stopping after a finished batch also re-arms the cycle for the next drag.
        if (this.MoreStart == SCROLL_STATUS.displayFinish)
        {
            this.MoreStart = SCROLL_STATUS.none;
        }
    }

    /// <summary>
    /// Order matters here. The grids and pull-down are found first, the range and summary tab are
    /// set before SetRanking and OnStoryTab read them, and SetButtonEvent fills the tab fields
    /// before they are styled.
    /// </summary>
    public  void SetHomeBanner()
    {
        layoutTable = transform.Find("StoryBannerTable").gameObject;
        mTitleGrid = layoutTable.transform.Find("BannerPanel/BannerGridPanel/TitleGrid");
        mStoryGrid = layoutTable.transform.Find("BannerPanel/BannerGridPanel/BannerGrid");
        mCharaGrid = layoutTable.transform.Find("BannerPanel/BannerGridPanel/CharaGrid");
        sortPullDown = layoutTable.transform.Find("Sort/SortPullDown");
        SetPopupList();
        // The handler is added after SetPopupList has filled and selected the list. The first
        // notification it receives is skipped by isOnChangeFirst.
        EventDelegate.Add(sortPullDown.GetComponent<UIPopupList>().onChange, OnChangePullDown);


        //表示時に切り替わるようにしてます
        selectRangeTab = 1;
        selectColor = "#CE5296FF";
        selectSummaryTab = 3;
        SetButtonEvent();
        // Loads the weekly lists and creates the first rows of all three grids. The three indices
        // are still 0 here, so ranks start at 1.
        SetRanking();
        weekTab.transform.GetComponent<UISprite>().spriteName  = "tab_rank_on1";
        weekTab.transform.GetComponent<UISprite>().color = GetColor(selectColor);
        weekTab.transform.Find("Label").GetComponent<UILabel>().color = Color.white;
        weekTab.transform.Find("Label").GetComponent<UILabel>().effectColor = Color.white;
        monthTab.transform.GetComponent<UISprite>().spriteName = "tab_rank_off2";
        monthTab.transform.GetComponent<UISprite>().color = GetColor(selectColor);
        monthTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor(selectColor);
        monthTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor(selectColor);
        // Shows the story grid and hides the other two. This also sends the "RankingStory" tap log
        // at startup.
        OnStoryTab();

        //Homeが遅く、起動時にボタンがズレるので調整
        layoutTable.transform.GetComponent<UITable>().Reposition();
    }
    /// <summary>
    /// EventDelegate binds by method name, so each handler string must match the method name
    /// exactly. Each tab needs a UIEventTrigger and a Label child.
    /// </summary>
    void SetButtonEvent()
    {
        // These paths must match the scene hierarchy exactly as spelled.
        Transform tab = layoutTable.transform.Find("Tab");
        weekTab = tab.Find("Tab2/WeeklyTab").gameObject;
        monthTab = tab.Find("Tab2/MonthlyTab").gameObject;
        titleTab = tab.Find("Tab3/TitleTab").gameObject;
        storyTab = tab.Find("Tab3/StorytTab").gameObject;
        charaTab = tab.Find("Tab3/CharaTab").gameObject;
        weekTab.transform.Find("Label").GetComponent<UILabel>().text = Message.RankingWeekTab;
        monthTab.transform.Find("Label").GetComponent<UILabel>().text = Message.RankingMonthTab;
        titleTab.transform.Find("Label").GetComponent<UILabel>().text = Message.RankingTitleTab;
        storyTab.transform.Find("Label").GetComponent<UILabel>().text = Message.RankingStoryTab;
        charaTab.transform.Find("Label").GetComponent<UILabel>().text = Message.RankingCharaTab;

        EventDelegate weekTabEvent = new EventDelegate(this, "OnWeekTab");
        EventDelegate monthTabEvent = new EventDelegate(this, "OnMonthTab");

        EventDelegate titleTabEvent = new EventDelegate(this, "OnTitleTab");
        EventDelegate storyTabEvent = new EventDelegate(this, "OnStoryTab");
        EventDelegate charaTabEvent = new EventDelegate(this, "OnCharaTab");
        UIEventTrigger weektabEventTrigger = weekTab.transform.GetComponent<UIEventTrigger>();
        UIEventTrigger monthtabEventTrigger = monthTab.transform.GetComponent<UIEventTrigger>();

        UIEventTrigger titletabEventTrigger = titleTab.transform.GetComponent<UIEventTrigger>();
        UIEventTrigger storytabEventTrigger = storyTab.transform.GetComponent<UIEventTrigger>();
        UIEventTrigger charatabEventTrigger = charaTab.transform.GetComponent<UIEventTrigger>();
        weektabEventTrigger.onClick.Add(weekTabEvent);
        monthtabEventTrigger.onClick.Add(monthTabEvent);

        titletabEventTrigger.onClick.Add(titleTabEvent);
        storytabEventTrigger.onClick.Add(storyTabEvent);
        charatabEventTrigger.onClick.Add(charaTabEvent);
    }
    /// <summary>
    /// Fetches the three lists for the current range, sorts them by selectSort, adds up to 25
    /// banners to each grid, then lets StartGrid move the templates out and reposition. Rows are
    /// numbered from the current index fields, so callers reset them before calling.
    /// </summary>
    void SetRanking()
    {
        titleList = RankingTabDao.RankingDao.GetDtoListTypeTitle(this.selectRangeTab);
        charaList = RankingTabDao.RankingDao.GetDtoListTypeChara(this.selectRangeTab);
        storyList = RankingTabDao.RankingDao.GetDtoListTypeStory(this.selectRangeTab);

        // Sorting must happen before any banner is created, because a row's rank is its list
        // position.
        SortList();
        SetRankingTitle();
        SetRankingStory();
        SetRankingChara();
        StartGrid();
    }

    /// <summary>
    /// Shows the first batch of min(25, count) entries; for example, 12 entries give 12 calls and
    /// leave the index at 12. The list is read from position 0 while rows are numbered from the
    /// index, and the two match only when the index starts at 0. The index advances even when
    /// CreateBannerTitle skips an entry.
    /// </summary>
    void SetRankingTitle()
    {
        int displayLimit = titleRankingFirstDisplayCount;
        if (displayLimit > titleList.Count)
        {
            displayLimit = titleList.Count;
        }

        for (int i = 0; i< displayLimit; i++)
        {
            RankingDto rankingDto = titleList[i];
            CreateBannerTitle(this.titleRankingListIdx, rankingDto);
            this.titleRankingListIdx++;
        }
    }
    /// <summary>
    /// Same first-batch rule for the story list. An entry that CreateBannerStory skips still uses
    /// up its rank number, so the visible ranks can have a gap.
    /// </summary>
    void SetRankingStory()
    {
        int displayLimit = storyRankingFirstDisplayCount;
        if (displayLimit > storyList.Count)
        {
            displayLimit = storyList.Count;
        }

        for (int i = 0; i < displayLimit; i++)
        {
            RankingDto rankingDto = storyList[i];
            CreateBannerStory(this.storyRankingListIdx, rankingDto);
            this.storyRankingListIdx++;
        }
    }
    /// <summary>
    /// Same first-batch rule for the character list, with the same effect for skipped entries.
    /// </summary>
    void SetRankingChara()
    {
        int displayLimit = charaRankingFirstDisplayCount;

        if (displayLimit > charaList.Count)
        {
            displayLimit = charaList.Count;
        }

        for (int i = 0; i< displayLimit; i++)
        {
            RankingDto rankingDto = charaList[i];
            CreateBannerChara(this.charaRankingListIdx, rankingDto);
            this.charaRankingListIdx++;
        }
    }

    /// <summary>
    /// Each grid holds a child named "BannerBase" at this point. It is moved under this container,
    /// hidden and renamed, so Reposition lays out only ranking rows and DestroyGridChildren cannot
    /// reach it. If the child is absent, .gameObject throws, so every StartGrid after the first
    /// needs a ClearGrid before it.
    /// </summary>
    void StartGrid()
    {
        GameObject bannerTitle = mTitleGrid.transform.Find("BannerBase").gameObject;
        GameObject bannerStory = mStoryGrid.transform.Find("BannerBase").gameObject;
        GameObject bannerChara = mCharaGrid.transform.Find("BannerBase").gameObject;
        isGridCleared = false;
        bannerTitle.transform.parent = this.transform;
        bannerStory.transform.parent = this.transform;
        bannerChara.transform.parent = this.transform;
        bannerTitle.SetActive(false);
        bannerStory.SetActive(false);
        bannerChara.SetActive(false);
        bannerTitle.name = "BannerBaseTitle";
        bannerStory.name = "BannerBaseStory";
        bannerChara.name = "BannerBaseChara";
        // Repositioning happens after the templates are moved out, so they take no slot in the
        // layout.
        mTitleGrid.GetComponent<UIGrid>().Reposition();
        mStoryGrid.GetComponent<UIGrid>().Reposition();
        mCharaGrid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Reverses StartGrid. It destroys every banner row, then returns the three templates to their
    /// grids under the name StartGrid looks for. Rows are destroyed first, so the templates
    /// attached afterwards are not destroyed.
    /// </summary>
    void ClearGrid()
    {
        // A second clear before the rebuild would find no "BannerBaseTitle" under this container,
        // so it returns here instead.
        if (isGridCleared)
        {
            return;
        }
        isGridCleared = true;
        DestroyGridChildren(mTitleGrid);
        DestroyGridChildren(mStoryGrid);
        DestroyGridChildren(mCharaGrid);
        GameObject bannerTitle = this.transform.Find("BannerBaseTitle").gameObject;
        GameObject bannerStory = this.transform.Find("BannerBaseStory").gameObject;
        GameObject bannerChara = this.transform.Find("BannerBaseChara").gameObject;
        bannerTitle.transform.parent = this.mTitleGrid.transform;
        bannerStory.transform.parent = this.mStoryGrid.transform;
        bannerChara.transform.parent = this.mCharaGrid.transform;
        bannerTitle.name = "BannerBase";
        bannerStory.name = "BannerBase";
        bannerChara.name = "BannerBase";
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so the destroyed rows stay as grid
    /// children until then.
    /// </summary>
    void DestroyGridChildren(Transform grid)
    {
        foreach(Transform t in grid)
        {
            Destroy(t.gameObject);
        }
    }

    /// <summary>
    /// Sets the state to displaying at once, so Update stops calling this. Then, for the visible
    /// tab, it either finishes immediately (index has reached the list length or displayLimitCount)
    /// or shows the loading panel and schedules the matching batch 0.5 s later.
    /// </summary>
    void readMore()
    {
        this.MoreStart = SCROLL_STATUS.displaying;
        if (this.selectSummaryTab == 1)
        {
            if(this.titleRankingListIdx >= this.titleList.Count || this.titleRankingListIdx >= displayLimitCount)
            {
                this.MoreStart = SCROLL_STATUS.displayFinish;
                return;
            }
            CommonWebRequest.GetLoadingPanel().Visible(700);
            // Invoke looks the method up by its name string, so renaming readMoreTitleRanking
            // breaks this call. The same holds for the story and character calls below.
            Invoke("readMoreTitleRanking", 0.5f);
        }
        else if (this.selectSummaryTab == 3)
        {
            if (this.storyRankingListIdx >= this.storyList.Count || this.storyRankingListIdx >= displayLimitCount)
            {
                this.MoreStart = SCROLL_STATUS.displayFinish;
                return;
            }
            CommonWebRequest.GetLoadingPanel().Visible(700);
            Invoke("readMoreStoryRanking", 0.5f);
        }
        else if (this.selectSummaryTab == 2)
        {
            if (this.charaRankingListIdx >= this.charaList.Count || this.charaRankingListIdx >= displayLimitCount)
            {
                this.MoreStart = SCROLL_STATUS.displayFinish;
                return;
            }
            CommonWebRequest.GetLoadingPanel().Visible(700);
            Invoke("readMoreCharaRanking", 0.5f);
        }
    }

    /// <summary>
    /// Appends entries from the index up to min(index + 25, count, 100). With 60 entries and index
    /// 25 it adds positions 25 to 49; the next batch stops at 60, and the following readMore
    /// finishes at once. With 300 entries the third extra batch stops at 100.
    /// </summary>
    void readMoreTitleRanking()
    {
        int displayLimit = this.titleRankingListIdx + titleRankingMoreDisplayCount;
        if (displayLimit > this.titleList.Count)
        {
            displayLimit = this.titleList.Count;
        }
        if (displayLimit > this.displayLimitCount)
        {
            displayLimit = this.displayLimitCount;
        }
        for (int i = titleRankingListIdx; i < displayLimit; i++)
        {
            RankingDto rankingDto = titleList[i];
            CreateBannerTitle(this.titleRankingListIdx, rankingDto);
            this.titleRankingListIdx++;
        }
        // The grid is repositioned to lay out the new rows. Then the batch is marked done and the
        // loading panel shown by readMore is hidden.
        this.mTitleGrid.GetComponent<UIGrid>().Reposition();
        this.MoreStart = SCROLL_STATUS.displayFinish;
        CommonWebRequest.GetLoadingPanel().Invisibul();
    }

    /// <summary>
    /// Same range rule as the title batch, applied to the story list and grid.
    /// </summary>
    void readMoreStoryRanking()
    {
        int displayLimit = this.storyRankingListIdx + storyRankingMoreDisplayCount;
        if(displayLimit > this.storyList.Count)
        {
            displayLimit = this.storyList.Count;
        }
        if (displayLimit > this.displayLimitCount)
        {
            displayLimit = this.displayLimitCount;
        }
        for (int i = storyRankingListIdx; i < displayLimit; i++)
        {
            RankingDto rankingDto = storyList[i];
            CreateBannerStory(this.storyRankingListIdx, rankingDto);
            this.storyRankingListIdx ++;
        }
        this.mStoryGrid.GetComponent<UIGrid>().Reposition();
        this.MoreStart = SCROLL_STATUS.displayFinish;
        CommonWebRequest.GetLoadingPanel().Invisibul();
    }

    /// <summary>
    /// Same range rule as the title batch, applied to the character list and grid.
    /// </summary>
    void readMoreCharaRanking()
    {
        int displayLimit = this.charaRankingListIdx + charaRankingMoreDisplayCount;
        if(displayLimit > this.charaList.Count)
        {
            displayLimit = this.charaList.Count;
        }
        if (displayLimit > this.displayLimitCount)
        {
            displayLimit = this.displayLimitCount;
        }
        for (int i = charaRankingListIdx; i < displayLimit; i++)
        {
            RankingDto rankingDto = charaList[i];
            CreateBannerChara(this.charaRankingListIdx, rankingDto);
            this.charaRankingListIdx ++;
        }
        this.mCharaGrid.GetComponent<UIGrid>().Reposition();
        this.MoreStart = SCROLL_STATUS.displayFinish;
        CommonWebRequest.GetLoadingPanel().Invisibul();
    }

    //今週・今月を切り替えた時
    void resetMoreDisplayCount(int selectRangeTab)
    {
        // Values 1 and 2 both reset all three indices to 0, so the next SetRanking numbers from
        // rank 1. Any other value leaves the indices unchanged.
        switch (selectRangeTab)
        {
            case 1:
                this.titleRankingListIdx = 0;
                this.storyRankingListIdx = 0;
                this.charaRankingListIdx = 0;
                break;
            case 2:
                this.titleRankingListIdx = 0;
                this.storyRankingListIdx = 0;
                this.charaRankingListIdx = 0;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Runs as a coroutine so the reload can wait before rebuilding.
    /// </summary>
    void OnWeekTab()
    {
        StartCoroutine(OnWeekTabDelay());
    }

    IEnumerator OnWeekTabDelay()
    {
        // Tapping the tab that is already selected does nothing, and sends no log.
        if (selectRangeTab != 1)
        {
            // The new range is stored before the wait, so a second tap during the wait is ignored
            // and SetRanking later reads range 1.
            selectRangeTab = 1;
            resetMoreDisplayCount(selectRangeTab);
            // Takes a token, then clears the grids at once. After 0.3 s only the newest request
            // reloads; for example, week then month within 0.3 s makes the week coroutine skip
            // SetRanking. The tab styling after the wait runs for every request.
            int request = ++reloadRequestCount;
            ClearGrid();
            yield return new WaitForSeconds(0.3f);
            if (request == reloadRequestCount) SetRanking();
            selectColor = "#CE5296FF";
            weekTab.transform.GetComponent<UISprite>().spriteName = "tab_rank_on1";
            weekTab.transform.GetComponent<UISprite>().color = GetColor(selectColor);
            weekTab.transform.Find("Label").GetComponent<UILabel>().color = Color.white;
            weekTab.transform.Find("Label").GetComponent<UILabel>().effectColor = Color.white;
            monthTab.transform.GetComponent<UISprite>().spriteName = "tab_rank_off2";
            monthTab.transform.GetComponent<UISprite>().color = GetColor(selectColor);
            monthTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor(selectColor);
            monthTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor(selectColor);
            int listCount = 0;
            // The selected summary tab's label and line are recolored with the new range color.
            switch (selectSummaryTab)
            {
                case 1:
                    this.titleTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor(selectColor);
                    this.titleTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor(selectColor);
                    this.titleTab.transform.Find("Line").GetComponent<UISprite>().color = GetColor(selectColor);
                    listCount = this.titleList.Count;
                    break;
                case 3:
                    this.storyTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor(selectColor);
                    this.storyTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor(selectColor);
                    this.storyTab.transform.Find("Line").GetComponent<UISprite>().color = GetColor(selectColor);
                    listCount = this.storyList.Count;
                    break;
                case 2:
                    this.charaTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor(selectColor);
                    this.charaTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor(selectColor);
                    this.charaTab.transform.Find("Line").GetComponent<UISprite>().color = GetColor(selectColor);
                    listCount = this.charaList.Count;
                    break;
                default:
                    break;
            }
            StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ButtonTap, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), string.Empty, "RankingWeek", string.Empty));
        }
    }

    void OnMonthTab()
    {
        StartCoroutine(OnMonthTabDelay());
    }

    /// <summary>
    /// Same flow as the weekly handler, for range 2 with its own color and sprites.
    /// </summary>
    IEnumerator OnMonthTabDelay()
    {
        if (selectRangeTab != 2)
        {
            selectRangeTab = 2;
            resetMoreDisplayCount(selectRangeTab);
            int request = ++reloadRequestCount;
            ClearGrid();
            yield return new WaitForSeconds(0.3f);
            if (request == reloadRequestCount) SetRanking();
            // Monthly range color, used for both range tabs and the active summary tab.
            selectColor = "#8D6DBFFF";
            weekTab.transform.GetComponent<UISprite>().spriteName = "tab_rank_off1";
            weekTab.transform.GetComponent<UISprite>().color = GetColor(selectColor);
            weekTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor(selectColor);
            weekTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor(selectColor);
            monthTab.transform.GetComponent<UISprite>().spriteName = "tab_rank_on2";
            monthTab.transform.GetComponent<UISprite>().color = GetColor(selectColor);
            monthTab.transform.Find("Label").GetComponent<UILabel>().color = Color.white;
            monthTab.transform.Find("Label").GetComponent<UILabel>().effectColor = Color.white;
            int listCount = 0;
            switch (selectSummaryTab)
            {
                case 1:
                    this.titleTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor(selectColor);
                    this.titleTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor(selectColor);
                    this.titleTab.transform.Find("Line").GetComponent<UISprite>().color = GetColor(selectColor);
                    listCount = this.titleList.Count;
                    break;
                case 3:
                    this.storyTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor(selectColor);
                    this.storyTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor(selectColor);
                    this.storyTab.transform.Find("Line").GetComponent<UISprite>().color = GetColor(selectColor);
                    listCount = this.storyList.Count;
                    break;
                case 2:
                    this.charaTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor(selectColor);
                    this.charaTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor(selectColor);
                    this.charaTab.transform.Find("Line").GetComponent<UISprite>().color = GetColor(selectColor);
                    listCount = this.charaList.Count;
                    break;
                default:
                    break;
            }
            StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ButtonTap, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), string.Empty, "RankingMonth", string.Empty));
        }
    }

    /// <summary>
    /// Shows only the title grid and sets selectSummaryTab to 1, so readMore extends this grid. The
    /// title tab is highlighted in the range color and the other two are grayed. Nothing is
    /// reloaded, because the grid already holds its rows.
    /// </summary>
    void OnTitleTab()
    {
        selectSummaryTab = 1;
        this.mStoryGrid.gameObject.SetActive(false);
        this.mCharaGrid.gameObject.SetActive(false);
        this.mTitleGrid.gameObject.SetActive(true);
        this.titleTab.transform.Find("Line").GetComponent<UISprite>().color = GetColor(selectColor);
        this.titleTab.transform.Find("Line").gameObject.SetActive(true);
        this.storyTab.transform.Find("Line").gameObject.SetActive(false);
        this.charaTab.transform.Find("Line").gameObject.SetActive(false);
        this.titleTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor(selectColor);
        this.titleTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor(selectColor);
        this.storyTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#9B9B9BFF");
        this.storyTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#9B9B9BFF");
        this.charaTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#9B9B9BFF");
        this.charaTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#9B9B9BFF");
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ButtonTap, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), string.Empty, "RankingTitle", string.Empty));
    }

    /// <summary>
    /// Shows only the story grid and sets selectSummaryTab to 3, with the same highlighting rule as
    /// the title tab.
    /// </summary>
    void OnStoryTab()
    {
        selectSummaryTab = 3;
        this.mTitleGrid.gameObject.SetActive(false);
        this.mCharaGrid.gameObject.SetActive(false);
        this.mStoryGrid.gameObject.SetActive(true);
        this.storyTab.transform.Find("Line").GetComponent<UISprite>().color = GetColor(selectColor);
        this.titleTab.transform.Find("Line").gameObject.SetActive(false);
        this.storyTab.transform.Find("Line").gameObject.SetActive(true);
        this.charaTab.transform.Find("Line").gameObject.SetActive(false);
        this.titleTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#9B9B9BFF");
        this.titleTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#9B9B9BFF");
        this.storyTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor(selectColor);
        this.storyTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor(selectColor);
        this.charaTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#9B9B9BFF");
        this.charaTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#9B9B9BFF");
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ButtonTap, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), string.Empty, "RankingStory", string.Empty));
    }

    /// <summary>
    /// Shows only the character grid and sets selectSummaryTab to 2, with the same highlighting
    /// rule as the title tab.
    /// </summary>
    void OnCharaTab()
    {
        selectSummaryTab = 2;
        this.mTitleGrid.gameObject.SetActive(false);
        this.mStoryGrid.gameObject.SetActive(false);
        this.mCharaGrid.gameObject.SetActive(true);
        this.charaTab.transform.Find("Line").GetComponent<UISprite>().color = GetColor(selectColor);
        this.titleTab.transform.Find("Line").gameObject.SetActive(false);
        this.storyTab.transform.Find("Line").gameObject.SetActive(false);
        this.charaTab.transform.Find("Line").gameObject.SetActive(true);
        this.titleTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#9B9B9BFF");
        this.titleTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#9B9B9BFF");
        this.storyTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#9B9B9BFF");
        this.storyTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#9B9B9BFF");
        this.charaTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor(selectColor);
        this.charaTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor(selectColor);
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ButtonTap, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), string.Empty, "RankingChara", string.Empty));
    }

    /// <summary>
    /// Builds one title row. It skips the entry when the title master row is missing; otherwise it
    /// clones the title prefab into the grid and fills rank, name, caption, rating, click handler
    /// and a lazily loaded image. Example: index 0 gives a row named and labelled "1", tinted as
    /// first place.
    /// </summary>
    void CreateBannerTitle(int index, RankingDto rankingDto)
    {
        int titleId = rankingDto.Id;
        var titleDto = MasterDao.MTitleDao.GetDto(titleId);
        if (titleDto == null)
        {
            return;
        }
        // The banner panel is made visible once there is at least one row to show.
        layoutTable.transform.Find("BannerPanel").gameObject.SetActive(true);
        GameObject createObject = (GameObject)Instantiate(mTitleBannerBase, mTitleGrid);
        createObject.name = (index + 1).ToString();
        GameObject Rank = createObject.transform.Find("Rank").gameObject;
        createObject.transform.Find("Label").GetComponent<UILabel>().text = createObject.name;
        // The rank number is parsed back from the name, which is index + 1.
        SetRankNumber(int.Parse(createObject.name), Rank);

        string titleName = titleDto.Name;
        UILabel titleLabel = createObject.transform.Find("Title").GetComponent<UILabel>();
        titleLabel.text = titleName;
        string caption = titleDto.Caption;
        UILabel captionLabel = createObject.transform.Find("CaptionLabel").GetComponent<UILabel>();
        captionLabel.text = caption;

        double average = rankingDto.RatingAverage;
        int num = rankingDto.RatingCount;
        UIProgressBar progress = createObject.transform.Find("Rating").GetComponent<UIProgressBar>();
        // Progress is average over 5; for example, 4.0 gives 0.8.
        progress.value = (float)average / 5.0f;
        // Background is moved from under Rating to the row root. The Find("Background") lookup a
        // few lines below depends on this move happening first.
        createObject.transform.Find("Rating/Background").parent = createObject.transform;
        UILabel numLabel = createObject.transform.Find("Num").GetComponent<UILabel>();
        numLabel.text = string.Format(Message.ReviewCount, num.ToString());
        Color grayColor = GetColor("#0E143AFF");
        createObject.transform.Find("Rating").GetComponent<UISprite>().color = grayColor;
        createObject.transform.Find("Background").GetComponent<UISprite>().color = grayColor;
        numLabel.color = grayColor;

        EventDelegate titleBannerEvent = new EventDelegate(this, "ShowTitleScene");
        // The delegate's first parameter carries the title id, which ShowTitleScene(int) receives
        // on click.
        titleBannerEvent.parameters[0].value = titleId;
        UIEventTrigger titletabEventTrigger = createObject.GetComponent<UIEventTrigger>();
        titletabEventTrigger.onClick.Add(titleBannerEvent);

        string imgUrl = titleDto.IntroImgUrl;
        LazyLoadTexture lazyLoadBanner = createObject.AddComponent<LazyLoadTexture>();
        // When the download completes, the callback hides the loading marker and shows the
        // texture.
        lazyLoadBanner.SetUrl(imgUrl, (texture) =>
        {
            createObject.transform.Find("Loading").gameObject.SetActive(false);
            createObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
        });

        // Adds the item component that the click handlers later read from the tapped row.
        HomeLayoutBannerItem homeLayoutBanner = createObject.AddComponent<HomeLayoutBannerItem>();
        homeLayoutBanner.Init<RankingDto>(rankingDto, this, HomeSceneController.E_HomeLayoutType.rankingLayoutType);
        createObject.SetActive(true);
    }

    /// <summary>
    /// Skips the entry when the story master row is missing, its StoryType is 5, or its title is
    /// missing. Otherwise it builds a row like the title row, with the story name, the title name
    /// in the RankingTitleText format, a caption from the ranking DAO and a new-story band.
    /// </summary>
    void CreateBannerStory(int index, RankingDto rankingDto)
    {
        int storyId = (int)rankingDto.Id;
        var gstoryDto = MasterDao.MGstoryDao.GetDto(storyId);
        if (gstoryDto == null || gstoryDto.StoryType == 5)
        {
            return;
        }
        int titleId = gstoryDto.TitleId;
        var titleDto = MasterDao.MTitleDao.GetDto(titleId);
        if (titleDto == null)
        {
            return;
        }
        layoutTable.transform.Find("BannerPanel").gameObject.SetActive(true);
        GameObject createObject = (GameObject)Instantiate(mStoryBannerBase, mStoryGrid);
        createObject.name = (index + 1).ToString();
        GameObject Rank = createObject.transform.Find("Rank").gameObject;
        createObject.transform.Find("Label").GetComponent<UILabel>().text = createObject.name;
        SetRankNumber(int.Parse(createObject.name), Rank);

        string storyName = gstoryDto.Name;
        UILabel story = createObject.transform.Find("Story").GetComponent<UILabel>();
        story.text = storyName;
        string titleName = titleDto.Name;

        UILabel titleNameLabel = createObject.transform.Find("TitleName").GetComponent<UILabel>();
        titleNameLabel.text = string.Format(Message.RankingTitleText, titleName);

        string caption = RankingTabDao.RankingDao.GetStoryCaption(storyId);
        UILabel captionLabel = createObject.transform.Find("CaptionLabel").GetComponent<UILabel>();
        captionLabel.text = caption;
        bool newFlag = gstoryDto.NewStoryFlag;
        // The band is shown only when the story's NewStoryFlag is set.
        createObject.transform.Find("NewBand").gameObject.SetActive(newFlag);


        double average = rankingDto.RatingAverage;
        int num = rankingDto.RatingCount;
        UIProgressBar progress = createObject.transform.Find("Rating").GetComponent<UIProgressBar>();
        progress.value = (float)average / 5.0f;
        createObject.transform.Find("Rating/Background").parent = createObject.transform;
        UILabel numLabel = createObject.transform.Find("Num").GetComponent<UILabel>();
        numLabel.text = string.Format(Message.ReviewCount, num.ToString());
        Color grayColor = GetColor("#0E143AFF");
        createObject.transform.Find("Rating").GetComponent<UISprite>().color = grayColor;
        createObject.transform.Find("Background").GetComponent<UISprite>().color = grayColor;
        numLabel.color = grayColor;

        EventDelegate storyBannerEvent = new EventDelegate(this, "ShowPopupStoryDetail");
        // Clicking opens the story detail popup for this story id.
        storyBannerEvent.parameters[0].value = storyId;
        UIEventTrigger storytabEventTrigger = createObject.GetComponent<UIEventTrigger>();
        storytabEventTrigger.onClick.Add(storyBannerEvent);

        // Two loaders run here. The story image fills Texture and hides the loading marker; the
        // title image fills the logo inside it.
        string breadImage = gstoryDto.ImgUrl;
        LazyLoadTexture lazyLoadStory = createObject.AddComponent<LazyLoadTexture>();
        lazyLoadStory.SetUrl(breadImage, (texture) =>
        {
            createObject.transform.Find("Loading").gameObject.SetActive(false);
            createObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
        });
        string imgUrl = titleDto.ImgUrl;
        LazyLoadTexture lazyLoadTitle = createObject.AddComponent<LazyLoadTexture>();
        lazyLoadTitle.SetUrl(imgUrl, (texture) =>
        {
            createObject.transform.Find("Texture/TitleLogo").GetComponent<UITexture>().mainTexture = texture;
        });
        HomeLayoutBannerItem homeLayoutBanner = createObject.AddComponent<HomeLayoutBannerItem>();
        homeLayoutBanner.Init<RankingDto>(rankingDto, this, HomeSceneController.E_HomeLayoutType.rankingLayoutType);
        createObject.SetActive(true);
    }

    /// <summary>
    /// Maps the character to a story through GetCharaStory. The entry is skipped if the character,
    /// that story (or a story with StoryType 5), or the character's own title is missing. The row
    /// shows the character and title names, while its caption, images and click target come from
    /// the linked story.
    /// </summary>
    void CreateBannerChara(int index, RankingDto rankingDto)
    {
        var charaId = rankingDto.Id;
        var mcharaDto = MasterDao.MCharaDao.GetDto(charaId);
        if (mcharaDto == null)
        {
            return;
        }
        var titleId = mcharaDto.TitleId;
        var gstoryId = RankingTabDao.RankingDao.GetCharaStory(charaId);
        var gstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
        if (gstoryDto == null || gstoryDto.StoryType == 5)
        {
            return;
        }
        var titleDto = MasterDao.MTitleDao.GetDto(titleId);
        if (titleDto == null)
        {
            return;
        }
        layoutTable.transform.Find("BannerPanel").gameObject.SetActive(true);
        GameObject createObject = (GameObject)Instantiate(mCharaBannerBase, mCharaGrid);
        createObject.name = (index + 1).ToString();
        GameObject Rank = createObject.transform.Find("Rank").gameObject;
        createObject.transform.Find("Label").GetComponent<UILabel>().text = createObject.name;
        SetRankNumber(int.Parse(createObject.name), Rank);
        string charaName = mcharaDto.Name;
        UILabel chara = createObject.transform.Find("Chara").GetComponent<UILabel>();
        chara.text = charaName;
        string titleName = titleDto.Name;
        UILabel titleLabel = createObject.transform.Find("Title").GetComponent<UILabel>();
        titleLabel.text = string.Format(Message.RankingTitleText, titleName);
        string caption = RankingTabDao.RankingDao.GetStoryCaption(gstoryId);
        UILabel captionLabel = createObject.transform.Find("CaptionLabel").GetComponent<UILabel>();
        captionLabel.text = caption;

        double average = rankingDto.RatingAverage;
        int num = rankingDto.RatingCount;
        UIProgressBar progress = createObject.transform.Find("Rating").GetComponent<UIProgressBar>();
        progress.value = (float)average / 5.0f;
        createObject.transform.Find("Rating/Background").parent = createObject.transform;
        UILabel numLabel = createObject.transform.Find("Num").GetComponent<UILabel>();
        numLabel.text = string.Format(Message.ReviewCount, num.ToString());
        Color grayColor = GetColor("#0E143AFF");
        createObject.transform.Find("Rating").GetComponent<UISprite>().color = grayColor;
        createObject.transform.Find("Background").GetComponent<UISprite>().color = grayColor;
        numLabel.color = grayColor;

        EventDelegate charaBannerEvent = new EventDelegate(this, "ShowPopupStoryDetail");
        // Clicking a character row opens the story detail popup for the linked story id.
        charaBannerEvent.parameters[0].value = gstoryId;
        UIEventTrigger charatabEventTrigger = createObject.GetComponent<UIEventTrigger>();
        charatabEventTrigger.onClick.Add(charaBannerEvent);

        string gstoryImage = gstoryDto.ImgUrl;
        LazyLoadTexture lazyLoadStory = createObject.AddComponent<LazyLoadTexture>();
        lazyLoadStory.SetUrl(gstoryImage, (texture) =>
        {
            createObject.transform.Find("Loading").gameObject.SetActive(false);
            createObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
        });
        string titleImage = titleDto.ImgUrl;
        LazyLoadTexture lazyLoadTitle = createObject.AddComponent<LazyLoadTexture>();
        lazyLoadTitle.SetUrl(titleImage, (texture) =>
        {
            createObject.transform.Find("Texture/TitleLogo").GetComponent<UITexture>().mainTexture = texture;
        });
        HomeLayoutBannerItem homeLayoutBanner = createObject.AddComponent<HomeLayoutBannerItem>();
        homeLayoutBanner.Init<RankingDto>(rankingDto, this, HomeSceneController.E_HomeLayoutType.rankingLayoutType);
        createObject.SetActive(true);
    }

    /// <summary>
    /// Called by a banner's event trigger, so UIEventTrigger.current is the tapped row. Its
    /// HomeLayoutBannerItem is passed with _homeLayoutDto to CallTapJoy. The title id is then
    /// stored under TITLE_SCENE_TITLE_ID before TitleScene loads.
    /// </summary>
    public void ShowTitleScene(int titleId)
    {
        Debug.Log("CLICK.TITLE:" + titleId.ToString());
        HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());

        SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
    }

    /// <summary>
    /// Also reads UIEventTrigger.current, which is set during a trigger's click. It loads the popup
    /// prefab from Resources, shows it and opens the detail view for the story id.
    /// </summary>
    public void ShowPopupStoryDetail(int gstoryId)
    {
        Debug.Log("CLICK.STORYID:" + gstoryId.ToString());
        HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
        popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gstoryId);
    }

    /// <summary>
    /// Only ranks 1 to 3 get a tint. All other rows keep the prefab's sprite color.
    /// </summary>
    void SetRankNumber(int number, GameObject Rank)
    {
        if (number == 1)
        {
            Rank.GetComponent<UISprite>().color = GetColor("#BCAF75FF");
        }
        else if (number == 2)
        {
            Rank.GetComponent<UISprite>().color = GetColor("#9B9B9BFF");
        }
        else if (number == 3)
        {
            Rank.GetComponent<UISprite>().color = GetColor("#CE5296FF");
        }
    }

    /// <summary>
    /// Parses an HTML-style color string with ColorUtility.TryParseHtmlString and returns the
    /// parsed color.
    /// </summary>
    Color GetColor(string colorCode)
    {
        Color outputColor;
        bool isSucceededConvert = ColorUtility.TryParseHtmlString(colorCode, out outputColor);
        return outputColor;
    }

    /// <summary>
    /// Fills the pull-down with the two sort labels and selects the count label, which matches the
    /// default selectSort.
    /// </summary>
    void SetPopupList()
    {
        UIPopupList sortList = sortPullDown.GetComponent<UIPopupList>();
        sortList.Clear();
        sortList.AddItem(Message.RankingSortAverage);
        sortList.AddItem(Message.RankingSortCount);
        sortList.Set(Message.RankingSortCount, true);
    }

    public void OnChangePullDown()
    {
        StartCoroutine(OnChangePullDownDelay());
    }

    /// <summary>
    /// Ignores empty values and the first notification. Otherwise it resets the indices, shows the
    /// chosen label and picks the sort; any text other than the average label means count. It then
    /// reloads through the same token-and-wait path as the range tabs.
    /// </summary>
    IEnumerator OnChangePullDownDelay()
    {
        if (UIPopupList.current.value == string.Empty)
        {
            yield break;
        }
        if (this.isOnChangeFirst)
        {
            this.isOnChangeFirst = false;
            yield break;
        }
        resetMoreDisplayCount(selectRangeTab);
        sortPullDown.Find("Label").GetComponent<UILabel>().text = UIPopupList.current.value;
        if (UIPopupList.current.value == Message.RankingSortAverage)
        {
            selectSort = SORT.AVERAGE;
        }
        else
        {
            selectSort = SORT.COUNT;
        }
        int request = ++reloadRequestCount;
        ClearGrid();
        yield return new WaitForSeconds(0.3f);
        if (request == reloadRequestCount) SetRanking();
    }

    /// <summary>
    /// Sorts the three lists in place, descending, with the comparer chosen by selectSort. The DAO
    /// lists must be List&lt;RankingDto&gt; instances, because the as-cast gives null for any other
    /// IList.
    /// </summary>
    void SortList()
    {
        List<RankingDto> titleList = this.titleList as List<RankingDto>;
        List<RankingDto> storyList = this.storyList as List<RankingDto>;
        List<RankingDto> charaList = this.charaList as List<RankingDto>;
        switch (selectSort)
        {
            case SORT.AVERAGE:
                titleList.Sort(CompareAverage);
                storyList.Sort(CompareAverage);
                charaList.Sort(CompareAverage);
                break;
            case SORT.COUNT:
                titleList.Sort(CompareCount);
                storyList.Sort(CompareCount);
                charaList.Sort(CompareCount);
                break;
            default:
                titleList.Sort(CompareAverage);
                storyList.Sort(CompareAverage);
                charaList.Sort(CompareAverage);
                break;
        }
        this.titleList = titleList;
        this.storyList = storyList;
        this.charaList = charaList;
    }

    /// <summary>
    /// Orders by rating count descending, with ties broken by average descending. Example: (count
    /// 10, average 3.5) against (10, 4.2) puts the 4.2 entry first. List.Sort is unstable, so
    /// entries equal on both keys can appear in any order.
    /// </summary>
    static int CompareCount(RankingDto a, RankingDto b)
    {
        if (a.RatingCount < b.RatingCount) return 1;
        if (a.RatingCount > b.RatingCount) return -1;
        if (a.RatingAverage < b.RatingAverage) return 1;
        if (a.RatingAverage > b.RatingAverage) return -1;
        return 0;
    }
    /// <summary>
    /// Orders by average descending first, then by count descending. Example: (average 4.5, count
    /// 3) comes before (4.5, 1) and after (4.8, 0).
    /// </summary>
    static int CompareAverage(RankingDto a, RankingDto b)
    {
        if (a.RatingAverage < b.RatingAverage) return 1;
        if (a.RatingAverage > b.RatingAverage) return -1;
        if (a.RatingCount < b.RatingCount) return 1;
        if (a.RatingCount > b.RatingCount) return -1;
        return 0;
    }

    /// <summary>
    /// Read-more states held in moreStart. The cycle in this class uses none, dragStart, displaying
    /// and displayFinish.
    /// </summary>
    public enum SCROLL_STATUS
    {
        none,
        dragStart,
        apiStart,
        apiComplete,
        displayStart,
        displaying,
        displayFinish,
    }

    /// <summary>
    /// Sort order used by SortList. COUNT is the default and matches the pull-down's first
    /// selection.
    /// </summary>
    enum SORT
    {
        AVERAGE = 1,
        COUNT = 2
    }
}
