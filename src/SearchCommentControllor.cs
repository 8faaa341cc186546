/*
 * Builds two lists of story review banners, a newest list and a liked-order list, inside an NGUI
 * scroll view, and lets the user switch between them with two tabs. Awake looks up the scroll view
 * and bar, and Start hooks the drag callbacks, then SetHomeBanner wires the tabs and fills both
 * grids from the lists held by SearchCommentDao. A tab switch hides the panel, refetches through
 * SearchCommentDao, clears both grids, waits briefly and rebuilds them. Each banner is a prefab
 * clone showing an icon, a star rating and a comment capped at four lines, with a read-more button
 * that expands it and pushes later banners down. Tapping an icon opens a story detail popup and
 * posts a search-history record.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SearchCommentControllor : MonoBehaviour
{
    /// <summary>
    /// mScrollPanel's UIPanel alpha is set to 0 while a tab change rebuilds the grids.
    /// mNewBannerBase and mRecommendBannerBase are the prefabs cloned for each banner.
    /// mReviewBannerTable is repositioned after every fill.
    /// </summary>
    [SerializeField]
    private Transform mTab;
    [SerializeField]
    private Transform mScrollPanel;
    [SerializeField]
    private GameObject mNewBannerBase;
    [SerializeField]
    private GameObject mRecommendBannerBase;
    [SerializeField]
    private UITable mReviewBannerTable;

    private GameObject newTab;
    private GameObject recommendTab;
    /// <summary>
    /// Tab 1 shows the newest grid and tab 2 the liked-order grid. SetHomeBanner starts it at 2,
    /// and a tab handler does nothing when its own tab is already selected.
    /// </summary>
    private int selectTab;
    /// <summary>
    /// HTML colour string parsed by GetColor. The selected tab's sprite and the other tab's label
    /// are drawn in this colour.
    /// </summary>
    private string selectColor;
    private Color colorPink;
    private Color colorGray;
    private Color colorWhite;
    private Color colorLightGray;
    /// <summary>
    /// Both grids are found under layoutTable in SetHomeBanner, so it must run before any list is
    /// built or cleared.
    /// </summary>
    private Transform mNewGrid;
    private Transform mRecommendGrid;
    private Transform scrollPanel;
    private UIScrollView scrollView;
    private GameObject layoutTable;

    /// <summary>
    /// SetComment replaces both lists with the lists held by SearchCommentDao, so these starting
    /// empty lists only matter if a fill runs before SetComment.
    /// </summary>
    private IList<LatestReviewListDto> latestList = new List<LatestReviewListDto>();
    private IList<RecommendReviewListDto> recommendList = new List<RecommendReviewListDto>();

    private int displayLimitCount = 100;
    private bool isOnChangeFirst = true;
    private bool isChangingTab = false;
    private SORT selectSort = SORT.COUNT;
    /// <summary>
    /// Line cap applied to each banner's comment label until its read-more button is tapped.
    /// </summary>
    private const int DEFAULT_COMMENT_LINE = 4;
    /// <summary>
    /// Comment height above which a banner gets a read-more button. The extra height beyond it is
    /// the distance later banners shift when the comment expands.
    /// </summary>
    private const int DEFAULT_COMMENT_SIZE = 72;
    private UIScrollBar scrollBar;
    private float scrollBarValue;
    private float scrollVarValueBase;

    /// <summary>
    /// Stages of a drag and load cycle kept in MoreStart. This class itself sets only none,
    /// dragStart and displayFinish.
    /// </summary>
    public enum SCROLL_STATUS {
        none,
        dragStart,
        apiStart,
        apiComplete,
        displayStart,
        displaying,
        displayFinish,
    }
    private SCROLL_STATUS moreStart;
    /// <summary>
    /// Setting none also zeroes _dragvalueCount, so every return to idle starts the drag count
    /// afresh.
    /// </summary>
    public SCROLL_STATUS MoreStart
    {
        set
        {
            if (value == SCROLL_STATUS.none)
            {
                _dragvalueCount = 0;
            }
            moreStart = value;
        }
        get
        {
            return moreStart;
        }
    }

    private const int ScrollMoreReadDelay = 20;
    private int _dragvalueCount;
    /// <summary>
    /// Running positions of the next banner in each grid. They name each clone (index + 1) and are
    /// passed on so OnTapNextButton can find which grid children lie below an expanded banner. Each
    /// fill adds one per entry, and resetMoreDisplayCount zeroes both before a rebuild.
    /// </summary>
    private int newListIdx;
    private int recommendListIdx;
    private bool displayAnnounce;

    private float announceBannerMoveLimit;

    private enum SORT
    {
        AVERAGE = 1,
        COUNT = 2,
    }

    void Start()
    {
        // scrollView is assigned in Awake, which Unity runs before Start, so it is ready here.
        scrollView.onDragStarted = OnDragStarted;
        scrollView.onDragFinished = OnDragFinished;
        scrollView.onStoppedMoving = OnStoppedMoving;
        scrollView.ResetPosition();
        // Builds the tabs and both banner grids once the scroll view is reset.
        SetHomeBanner();
    }

    void Awake()
    {
        // These absolute scene paths must exist at Awake, or Find returns null and the later
        // member access throws.
        scrollPanel = GameObject.Find("UIRoot/MainCamera/ScrollPanel/ContentsPanel").transform;
        scrollView = scrollPanel.GetComponent<UIScrollView>();
        scrollBar = GameObject.Find("UIRoot/MainCamera/ScrollBarSmall").GetComponent<UIScrollBar>();

        // Both fields record the scroll bar's starting value.
        scrollVarValueBase = scrollBar.value;
        scrollBarValue = scrollBar.value;
        announceBannerMoveLimit = HomeSceneController.Singleton().AnnouncePosittionMoveLimit;
    }

    void Update()
    {
    }

    void OnDisable()
    {
        // Hiding the comment tab stops a tab change part-way, so the taps are let through again.
        isChangingTab = false;
    }

    void OnDragStarted() 
    {
        // Tells the home scene a touch is in progress. OnDragFinished clears it.
        HomeSceneController.Singleton().IsOnTap = true;

        // A finished display is first turned back to none, so a new drag can start a fresh cycle.
        // Any other state other than none means a cycle is still running, and that state is left
        // as it is.
        if (MoreStart == SCROLL_STATUS.displayFinish)
        {
            MoreStart = SCROLL_STATUS.none;
        }
        if (MoreStart != SCROLL_STATUS.none)
        {
            return;
        }
        MoreStart = SCROLL_STATUS.dragStart;
    }

    void OnDragFinished() 
    {
        HomeSceneController.Singleton().IsOnTap = false;
    }

    void OnStoppedMoving() 
    {
        // When scrolling comes to rest after a finished display, the state returns to idle, so the
        // next drag can begin a new cycle.
        if (MoreStart == SCROLL_STATUS.displayFinish)
        {
            MoreStart = SCROLL_STATUS.none;
        }
    }

    public void SetHomeBanner()
    {
        // The tab row, both grids and the banner panel are all looked up under this child, so it
        // must exist before anything else runs.
        layoutTable = transform.Find("ReviewBannerTable").gameObject;

        mNewGrid = layoutTable.transform.Find("BannerPanel/BannerGridPanel/NewGrid");
        mRecommendGrid = layoutTable.transform.Find("BannerPanel/BannerGridPanel/RecommendGrid");
        selectTab = 2;
        selectColor = "#CE5296FF";

        // SetButtonEvent must run before the tab colouring below, because it is what assigns
        // newTab and recommendTab.
        SetButtonEvent();
        SetComment();

        /// tabの初期化
        newTab.transform.GetComponent<UISprite>().spriteName = "tab_rank_on1";
        newTab.transform.GetComponent<UISprite>().color = PortalConfig.COLOR_WHITE;
        newTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor(selectColor);
        newTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor(selectColor);

        // Selected-tab styling for the recommend tab, matching selectTab = 2: a coloured sprite
        // with white text. The newest tab gets the reverse, a white sprite with coloured text.
        recommendTab.transform.GetComponent<UISprite>().spriteName = "tab_rank_on2";
        recommendTab.transform.GetComponent<UISprite>().color = GetColor(selectColor);
        recommendTab.transform.Find("Label").GetComponent<UILabel>().color = Color.white;
        recommendTab.transform.Find("Label").GetComponent<UILabel>().effectColor = Color.white;
        // Re-lays out the table after the tab and grid contents have changed.
        layoutTable.transform.GetComponent<UITable>().Reposition();
    }

    public void SetButtonEvent()
    {
        // The tab labels take their text from Message.
        Transform tabTransform = layoutTable.transform.Find("Tab");

        newTab = tabTransform.Find("NewTab").gameObject;
        recommendTab = tabTransform.Find("RecommendTab").gameObject;

        newTab.transform.Find("Label").GetComponent<UILabel>().text = Message.NewArrival;
        recommendTab.transform.Find("Label").GetComponent<UILabel>().text = Message.LikeOrder;

        // NGUI resolves these handlers by method name, so renaming OnNewTab or OnRecommendTab
        // requires changing these strings as well.
        EventDelegate newTabOnclick = new EventDelegate(this, "OnNewTab");
        EventDelegate recommendOnclick = new EventDelegate(this, "OnRecommendTab");
        UIEventTrigger newTabOntap = newTab.transform.GetComponent<UIEventTrigger>();
        UIEventTrigger recommendOntap = recommendTab.transform.GetComponent<UIEventTrigger>();

        newTabOntap.onClick.Add(newTabOnclick);
        recommendOntap.onClick.Add(recommendOnclick);
    }

    public void SetComment()
    {
        // Both grids are always rebuilt, whichever tab is selected. The inactive grid is simply
        // hidden.
        latestList = SearchCommentDao.LatestReviewList;
        recommendList = SearchCommentDao.RecommendReviewList;

        SetNewList();
        SetRecommendlist();
        // StartGrid must follow both fills. The template banner stays inside each grid while
        // clones are being made, and is taken out only afterwards.
        StartGrid();
        mReviewBannerTable.Reposition();
    }

    private void SetNewList()
    {
        // Each DTO becomes one banner, in list order. An empty list adds nothing, but the grid is
        // still repositioned and the loading panel hidden.
        for (int i = 0; i < latestList.Count; i++)
        {
            LatestReviewListDto latestReviewListDto = this.latestList[i];
            CreateBannerNew(newListIdx, latestReviewListDto);
            newListIdx++;
        }

        mNewGrid.GetComponent<UIGrid>().Reposition();
        // Marks the display cycle finished, so the next drag or stop resets it to none.
        MoreStart = SCROLL_STATUS.displayFinish;
        CommonWebRequest.GetLoadingPanel().Invisibul();
    }

    private void SetRecommendlist()
    {
        for (int i = 0; i < recommendList.Count; i++)
        {
            RecommendReviewListDto recommendReviewListDto = recommendList[i];
            CreateBannerRecommend(recommendListIdx, recommendReviewListDto);
            recommendListIdx++;
        }
        mRecommendGrid.GetComponent<UIGrid>().Reposition();
        MoreStart = SCROLL_STATUS.displayFinish;
        CommonWebRequest.GetLoadingPanel().Invisibul();
    }

    private void StartGrid()
    {
        // Each grid holds one template child named BannerBase. If it is missing, gameObject on the
        // null Find result throws.
        GameObject newBanner = mNewGrid.Find("BannerBase").gameObject;
        GameObject recommendBanner = mRecommendGrid.Find("BannerBase").gameObject;

        // The template is moved under this object, deactivated and renamed. This keeps it out of
        // the grid's layout and the read-more index walk, and lets ClearGrid find it by its new
        // name.
        newBanner.transform.parent = transform;
        recommendBanner.transform.parent = transform;

        newBanner.SetActive(false);
        recommendBanner.SetActive(false);

        newBanner.name = "BannerBaseNew";
        recommendBanner.name = "BannerBaseRecommend";

        mNewGrid.GetComponent<UIGrid>().Reposition();
        mRecommendGrid.GetComponent<UIGrid>().Reposition();
    }

    private void ClearGrid()
    {
        // Destroy only removes the objects at the end of the frame. The wait in the tab coroutines
        // lets them disappear before new banners are added.
        DestroyGridChildren(mNewGrid);
        DestroyGridChildren(mRecommendGrid);

        // The templates are put back as BannerBase, so the next StartGrid can find them again.
        // This needs StartGrid to have run since the last ClearGrid.
        GameObject newBanner = transform.Find("BannerBaseNew").gameObject;
        GameObject recommendBanner = transform.Find("BannerBaseRecommend").gameObject;

        newBanner.transform.parent = mNewGrid.transform;
        recommendBanner.transform.parent = mRecommendGrid.transform;

        newBanner.name = "BannerBase";
        recommendBanner.name = "BannerBase";
    }
    private void DestroyGridChildren(Transform grid)
    {
        // Iterates over the grid's direct children only. The template is not among them, because
        // it sits under this object at this point.
        foreach (Transform child in grid)
        {
            Destroy(child.gameObject);
        }
    }

    private void resetMoreDisplayCount(int selecttab)
    {
        // Both known tabs zero both running indices, so rebuilt banners are named and indexed from
        // 1 again.
        switch (selectTab)
        {
            case 1:
                newListIdx = 0;
                recommendListIdx = 0;
                break;
            case 2:
                newListIdx = 0;
                recommendListIdx = 0;
                break;
            default:
                break;
        }
    }

    private void OnNewTab()
    {
        StartCoroutine(OnNewTabDelay());
    }

    private IEnumerator OnNewTabDelay()
    {
        // The isChangingTab flag blocks a second tap while a switch is running, and the selectTab
        // check ignores a tap on the tab already shown.
        if (selectTab != 1 && !isChangingTab)
        {
            isChangingTab = true;
            selectTab = 1;
            // The panel is made invisible while the grids are destroyed and rebuilt, then restored
            // once SetComment has finished.
            mScrollPanel.GetComponent<UIPanel>().alpha =0;
            mNewGrid.gameObject.SetActive(true);
            mRecommendGrid.gameObject.SetActive(false);
            // The indices must be zeroed before SetComment, or the new banners would carry on
            // numbering from the old ones.
            resetMoreDisplayCount(selectTab);
            SearchCommentDao.Reset();
            // Waits for SearchCommentDao to refetch both lists before the old banners are cleared.
            yield return StartCoroutine(SearchCommentDao.Using(null, null));
            ClearGrid();
            // Gives the deferred Destroy calls time to complete, so old and new banners do not
            // overlap in the grid.
            yield return new WaitForSeconds(0.2f); // 0.2wait
            SetComment();
            mScrollPanel.GetComponent<UIPanel>().alpha = 1;
            // The flag is cleared before the restyling below. That restyling runs in the same
            // frame, so no tap can slip in between.
            isChangingTab = false;

            selectColor = "#CE5296FF"; //pink
            colorWhite = PortalConfig.COLOR_WHITE;

            // The newest tab becomes the selected one: a coloured sprite and TabColor with white
            // text. The recommend tab gets a white sprite and TabColor with coloured text.
            UISprite newTabSprite = newTab.transform.Find("TabColor").GetComponent<UISprite>();
            UISprite recommendTabSprite = recommendTab.transform.Find("TabColor").GetComponent<UISprite>();

            newTab.transform.GetComponent<UISprite>().spriteName = "tab_rank_on1";
            newTab.transform.GetComponent<UISprite>().color = GetColor(selectColor);
            newTab.transform.Find("Label").GetComponent<UILabel>().color = Color.white;
            newTab.transform.Find("Label").GetComponent<UILabel>().effectColor = Color.white;
            newTabSprite.color = GetColor(selectColor);

            recommendTab.transform.GetComponent<UISprite>().spriteName = "tab_rank_on2";
            recommendTab.transform.GetComponent<UISprite>().color = colorWhite;
            recommendTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor(selectColor);
            recommendTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor(selectColor);
            recommendTabSprite.color = colorWhite;
        }
    }

    private void OnRecommendTab()
    {
        StartCoroutine(OnRecommendTabDelay());
    }

    private IEnumerator OnRecommendTabDelay()
    {
        if (selectTab != 2 && !isChangingTab)
        {
            // Mirrors OnNewTabDelay with the grids and tab styling swapped.
            isChangingTab = true;
            selectTab = 2;
            mScrollPanel.GetComponent<UIPanel>().alpha = 0;
            mNewGrid.gameObject.SetActive(false);
            mRecommendGrid.gameObject.SetActive(true);
            resetMoreDisplayCount(selectTab);
            SearchCommentDao.Reset();
            yield return StartCoroutine(SearchCommentDao.Using(null, null));
            ClearGrid();
            yield return new WaitForSeconds(0.2f); // 0.2wait
            SetComment();
            mScrollPanel.GetComponent<UIPanel>().alpha = 1;
            isChangingTab = false;

            selectColor = "#CE5296FF"; //pink
            colorWhite = PortalConfig.COLOR_WHITE;
            
            UISprite newTabSprite = newTab.transform.Find("TabColor").GetComponent<UISprite>();
            UISprite recommendTabSprite = recommendTab.transform.Find("TabColor").GetComponent<UISprite>();

            newTab.transform.GetComponent<UISprite>().spriteName = "tab_rank_on1";
            newTab.transform.GetComponent<UISprite>().color =colorWhite;
            newTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor(selectColor);
            newTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor(selectColor);
            newTabSprite.color = colorWhite;

            recommendTab.transform.GetComponent<UISprite>().spriteName = "tab_rank_on2";
            recommendTab.transform.GetComponent<UISprite>().color = GetColor(selectColor);
            recommendTab.transform.Find("Label").GetComponent<UILabel>().color =Color.white;
            recommendTab.transform.Find("Label").GetComponent<UILabel>().effectColor = Color.white;
            recommendTabSprite.color =GetColor(selectColor);
        }
    }
    private void CreateBannerNew(int index, LatestReviewListDto latestReviewListDto)
    {
        // Ensures the banner panel is visible once any banner exists.
        layoutTable.transform.Find("BannerPanel").gameObject.SetActive(true);
        GameObject createObject = Instantiate(mNewBannerBase, mNewGrid);
        GameObject reviewCommentLabel = createObject.transform.Find("ReviewComment").gameObject;
        // Banners are named from 1 while indices count from 0: index 0 gives "1".
        createObject.name = (index + 1).ToString();

        string headerImageUrl = latestReviewListDto.StoryIconUrl;
        // The icon is fetched lazily. When the texture arrives, the Loading child is hidden and
        // the texture shown.
        createObject.AddComponent<LazyLoadTexture>().SetUrl(headerImageUrl, (Texture2D texture) =>
        {
            createObject.transform.Find("Loading").gameObject.SetActive(false);
            createObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;

        });

        int storyId = latestReviewListDto.GstoryId;
        int reviewId = latestReviewListDto.StoryReviewId;
        // Type 1 is sent with the icon tap's history record and, through SetEvenNextButton, makes
        // OnTapNextButton walk the newest grid.
        int reviewType = 1; // Newは１

        SetEventStoryImage(createObject, storyId, reviewId, reviewType);

        GameObject storyTitle = createObject.transform.Find("StoryTitle").gameObject;
        storyTitle.GetComponent<UILabel>().text = latestReviewListDto.StoryTitle;

        GameObject userName = createObject.transform.Find("Date").gameObject;
        userName.GetComponent<UILabel>().text = latestReviewListDto.EditDate;

        GameObject likeCount = createObject.transform.Find("LikeCount").gameObject;
        likeCount.GetComponent<UILabel>().text = string.Format(Message.Like + " {0}", Convert.ToString(latestReviewListDto.LikeCount));
        // Shifts the like icon 8 units left per extra digit. A count of 1234 gives Log10 ≈ 3.09,
        // so a shift of 24, while 5 gives 0. A count of 0 or less is skipped, because Log10 of 0
        // is negative infinity.
        int marginCount = 0;
        if (latestReviewListDto.LikeCount > 0)
        {
            marginCount = (int)Mathf.Log10(latestReviewListDto.LikeCount);
        }
        GameObject likeIcon = createObject.transform.Find("LikeIcon").gameObject;
        likeIcon.transform.localPosition = new Vector3(likeIcon.transform.localPosition.x - (8 * marginCount), likeIcon.transform.localPosition.y, likeIcon.transform.localPosition.z);

        // Fills the five star sprites from the rating.
        SetReviewPanel(createObject, latestReviewListDto.RatingNumber);

        string reviewTitle = latestReviewListDto.ReviewTitle;
        UILabel reviewTitleUILabel = createObject.transform.Find("ReviewTitle").GetComponent<UILabel>();
        reviewTitleUILabel.text = reviewTitle;

        string reviewComment = latestReviewListDto.ReviewComment;
        UILabel reviewCommentUILabel = createObject.transform.Find("ReviewComment").GetComponent<UILabel>();
        reviewCommentUILabel.text = reviewComment;

        // The comment height is read before the line cap is set. That height decides whether a
        // read-more button is needed, and it is passed on as the expanded height.
        float hight = reviewCommentLabel.GetComponent<UIWidget>().localSize.y;
        reviewCommentLabel.GetComponent<UILabel>().maxLineCount = DEFAULT_COMMENT_LINE;

        // A comment taller than 72 units gets the read-more button. Shorter comments leave the
        // button in whatever state the prefab has it.
        if (hight > DEFAULT_COMMENT_SIZE)
        {
            GameObject nextButton = createObject.transform.Find("NextButton").gameObject;
            nextButton.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewReadNext;
            nextButton.SetActive(true);
            SetEvenNextButton(nextButton, createObject, reviewType, hight, index);
        }
        createObject.SetActive(true);
    }

    private void CreateBannerRecommend(int index, RecommendReviewListDto recommendReviewListDto)
    {
        layoutTable.transform.Find("BannerPanel").gameObject.SetActive(true);
        GameObject createObject = Instantiate(mRecommendBannerBase, mRecommendGrid);
        GameObject reviewCommentLabel = createObject.transform.Find("ReviewComment").gameObject;
        createObject.name = (index + 1).ToString();

        string headerImageUrl = recommendReviewListDto.StoryIconUrl;

        createObject.AddComponent<LazyLoadTexture>().SetUrl(headerImageUrl, (Texture2D texture) =>
        {
            createObject.transform.Find("Loading").gameObject.SetActive(false);
            createObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;

        });

        int storyId = recommendReviewListDto.GstoryId;
        int reviewId = recommendReviewListDto.StoryReviewId;
        // The icon tap sends the DTO's own review type to the history API.
        int reviewType = recommendReviewListDto.ReviewGetType;

        SetEventStoryImage(createObject, storyId, reviewId, reviewType);

        GameObject storyTitle = createObject.transform.Find("StoryTitle").gameObject;
        storyTitle.GetComponent<UILabel>().text = recommendReviewListDto.StoryTitle;

        GameObject likeCount = createObject.transform.Find("LikeCount").gameObject;
        likeCount.GetComponent<UILabel>().text = string.Format(Message.Like + " {0}", Convert.ToString(recommendReviewListDto.LikeCount));
        int marginCount = 0;
        if (recommendReviewListDto.LikeCount > 0)
        {
            marginCount = (int)Mathf.Log10(recommendReviewListDto.LikeCount);
        }
        GameObject likeIcon = createObject.transform.Find("LikeIcon").gameObject;
        likeIcon.transform.localPosition = new Vector3(likeIcon.transform.localPosition.x - (8 * marginCount), likeIcon.transform.localPosition.y, likeIcon.transform.localPosition.z);

        SetReviewPanel(createObject, recommendReviewListDto.RatingNumber);

        string reviewTitle =recommendReviewListDto.ReviewTitle;
        UILabel reviewTitleUILabel = createObject.transform.Find("ReviewTitle").GetComponent<UILabel>();
        reviewTitleUILabel.text = reviewTitle;

        string reviewComment = recommendReviewListDto.ReviewComment;
        UILabel reviewCommentUILabel = createObject.transform.Find("ReviewComment").GetComponent<UILabel>();
        reviewCommentUILabel.text = reviewComment;

        var hight = reviewCommentLabel.GetComponent<UIWidget>().localSize.y;
        reviewCommentLabel.GetComponent<UILabel>().maxLineCount = DEFAULT_COMMENT_LINE;

        if (hight > DEFAULT_COMMENT_SIZE)
        {
            GameObject nextButton = createObject.transform.Find("NextButton").gameObject;
            nextButton.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewReadNext;
            nextButton.SetActive(true);
            // The read-more button is bound with type 2, so OnTapNextButton walks the liked-order
            // grid.
            SetEvenNextButton(nextButton, createObject, 2, hight, index);
        }
        createObject.SetActive(true);
    }

    public void SetEvenNextButton(GameObject nextButton, GameObject createObject, int reviewType, float hight, int index)
    {
        // The five parameter values must stay in the same order and types as OnTapNextButton's
        // arguments, because NGUI binds them by position to the method named here.
        EventDelegate nextButtonTapEvent = new EventDelegate(this, "OnTapNextButton");
        nextButtonTapEvent.parameters[0].value = nextButton;
        nextButtonTapEvent.parameters[1].value = createObject;
        nextButtonTapEvent.parameters[2].value = reviewType;
        nextButtonTapEvent.parameters[3].value = hight;
        nextButtonTapEvent.parameters[4].value = index;

        UIEventTrigger nextButtonTrigger = nextButton.transform.GetComponent<UIEventTrigger>();
        nextButtonTrigger.onClick.Add(nextButtonTapEvent);
    }

    /// <summary>
    /// Expands one banner's comment in place. The banner's own Line and Date children, and every
    /// grid child after it, move down by the height beyond 72.
    /// </summary>
    private void OnTapNextButton(GameObject nextButton, GameObject createObject, int reviewType, float height, int index)
    {
        // A maxLineCount of 0 removes NGUI's line limit, so the full comment shows. The button is
        // hidden, so each banner expands only once.
        createObject.transform.Find("ReviewComment").GetComponent<UILabel>().maxLineCount = 0;
        createObject.transform.Find("NextButton").gameObject.SetActive(false);

        Vector3 createObjectLine = createObject.transform.Find("Line").localPosition;
        Vector3 createObjectDate = createObject.transform.Find("Date").localPosition;

        // For a captured height of 120 this gives 48. Later banners then move 48 units down, since
        // y decreases downward.
        float buttonPosition = height - DEFAULT_COMMENT_SIZE;

        int childCount = 0;
        if (reviewType == 1)
        {
            UIGrid newGrid = mNewGrid.gameObject.GetComponent<UIGrid>();

            foreach (Transform child in newGrid.GetChildList())
            {
                Vector3 position = child.localPosition;

                // Children after the expanded banner's index are moved. This relies on the grid's
                // child list order matching the order in which the banners were created.
                if (childCount > index)
                {
                    position.y = position.y - buttonPosition;
                    child.localPosition = position;
                }
                // The collider is resized to the expanded label, then given a fixed x centre and
                // width. It keeps the new y values from the resize.
                if (childCount == index)
                {
                    createObjectLine.y = createObjectLine.y - buttonPosition;
                    createObject.transform.Find("Line").localPosition = createObjectLine;

                    createObjectDate.y = createObjectDate.y - buttonPosition;
                    createObject.transform.Find("Date").localPosition = createObjectDate;

                    //事件判定
                    createObject.transform.Find("ReviewComment").GetComponent<UIWidget>().ResizeCollider();
                    // Sets the collider's x centre and width to fixed values, keeping the y centre
                    // and height produced by the resize.
                    BoxCollider boxCollider = createObject.transform.Find("ReviewComment").GetComponent<BoxCollider>();
                    boxCollider.center = new Vector3(60f, boxCollider.center.y, 0f);
                    boxCollider.size = new Vector3(480f, boxCollider.size.y, 0f);
                }
                childCount++;
            }
        }

        if (reviewType == 2)
        {
            UIGrid recommendGrid = mRecommendGrid.gameObject.GetComponent<UIGrid>();
            // Same walk over the liked-order grid. Here only the Line child of the expanded banner
            // moves.
            foreach (Transform child in recommendGrid.GetChildList())
            {
                Vector3 position = child.localPosition;
                if (childCount > index)
                {
                    position.y = position.y - buttonPosition;
                    child.localPosition = position;
                }
                if (childCount == index)
                {
                    createObjectLine.y = createObjectLine.y - buttonPosition;
                    createObject.transform.Find("Line").localPosition = createObjectLine;

                    //事件判定
                    createObject.transform.Find("ReviewComment").GetComponent<UIWidget>().ResizeCollider();
                    BoxCollider boxCollider = createObject.transform.Find("ReviewComment").GetComponent<BoxCollider>();
                    boxCollider.center = new Vector3(60f, boxCollider.center.y, 0f);
                    boxCollider.size = new Vector3(480f, boxCollider.size.y, 0f);

                }
                childCount++;
            }
        }
    }

    private void SetEventStoryImage(GameObject createObject, int storyId, int reviewId, int revieType)
    {
        // The three values bind by position to ShowPopupStoryDetail's arguments.
        EventDelegate nextButtonTapEvent = new EventDelegate(this, "ShowPopupStoryDetail");
        nextButtonTapEvent.parameters[0].value = storyId;
        nextButtonTapEvent.parameters[1].value = reviewId;
        nextButtonTapEvent.parameters[2].value = revieType;

        UIEventTrigger nextButtonTrigger = createObject.transform.Find("Texture").GetComponent<UIEventTrigger>();
        nextButtonTrigger.onClick.Add(nextButtonTapEvent);
    }

    private void ShowPopupStoryDetail(int storyId, int reviewId, int revieType)
    {
        // Opens the detail popup at once. The history post then runs as a separate coroutine and
        // does not hold up the popup.
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
        popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(storyId);
        StartCoroutine(ShowTask(storyId, reviewId,revieType));
    }

    public IEnumerator ShowTask(int storyId, int reviewId, int revieType)
    {
        // The keys are the field names the history API receives for the story, the review and its
        // type.
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("m_gstory_id",storyId);
        sendDic.Add("u_story_review_id",reviewId);
        sendDic.Add("review_get_type",revieType);

        // Sends the request through CommonWebRequest.Api. Nothing is done with the result here.
        yield return StartCoroutine(CommonWebRequest.Api("/api/add_review_search_history_api.php", sendDic, null, true, null));
    }

    private void SetReviewPanel(GameObject createObject, float score)
    {
        Transform panelTransform = createObject.transform.Find("ReviewPanel");

        // Each of the five stars gets a 0-based position, compared against the score in
        // SetFillAmount.
        SetFillAmount(panelTransform.Find("Review1/Filled").GetComponent<UISprite>(), score, 0);
        SetFillAmount(panelTransform.Find("Review2/Filled").GetComponent<UISprite>(), score, 1);
        SetFillAmount(panelTransform.Find("Review3/Filled").GetComponent<UISprite>(), score, 2);
        SetFillAmount(panelTransform.Find("Review4/Filled").GetComponent<UISprite>(), score, 3);
        SetFillAmount(panelTransform.Find("Review5/Filled").GetComponent<UISprite>(), score, 4);
    }

    private void SetFillAmount(UISprite sprite, float score, int review)
    {
        float fillAmount = 0;
        // Stars are whole, never partial. A score of 3.5 fills positions 0 to 3 (four stars, since
        // 3.5 > 3), while 3.0 fills only 0 to 2, because 3 > 3 is false.
        fillAmount = score > review ? 1 : 0;
        sprite.fillAmount = fillAmount;
    }

    private Color GetColor(string colorCode)
    {
        Color color;
        // The parse result is ignored, so the returned colour is whatever TryParseHtmlString
        // writes to its out argument.
        ColorUtility.TryParseHtmlString(colorCode, out color);
        return color;
    }
}
