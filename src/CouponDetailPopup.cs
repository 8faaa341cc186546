/*
 * Shows the detail popup for one coupon and, for story coupons, a filterable list of stories with
 * scroll-triggered extra loading. ShowCouponDetailPopup stores the id, type and mode and starts
 * SetLayout, which picks the backgrounds and then either builds gacha banners or goes through
 * GetCouponDetail and SetStoryLayout to build title logos, tabs and the story container. Title
 * clicks and tab switches share the static isRoll lock and the selectTitle and selectStoryTab
 * fields, and each reloads the list through CouponStoryContainer. Update, OnDragStarted,
 * OnStoppedMoving and readMore move MoreStart through none, dragStart, displaying and
 * displayFinish, so that only one extra load runs per drag.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CouponDetailPopup : MonoBehaviour
{

    /// <summary>
    /// Parent of TitleGrid and of the TitleButtonBase template that is cloned once per title; its
    /// UIWidget height is resized when the logo list expands or collapses.
    /// </summary>
    [SerializeField]
    private Transform titlePanel;
    private Transform grid;
    private Transform commonObj;
    private Transform storyContainer;
    /// <summary>
    /// Number of logo rows counted in the panel height; 1 when collapsed, ceil(titleCount /
    /// displayTitleCount) when expanded.
    /// </summary>
    private int rowNumber = 1;
    /// <summary>
    /// How many title logos stay visible while the list is collapsed; more titles than this also
    /// shows the expand button.
    /// </summary>
    private int displayTitleCount = 4;
    private int logoHeight = 60;
    private int buttonHeight = 30;
    private UIWidget titlePanelWidget;
    /// <summary>
    /// Title ids that apply to the coupon, read from CouponDetailDao after it has loaded.
    /// </summary>
    private HashSet<int> titleList;
    /// <summary>
    /// True while every title logo is shown (expanded); false while only the first
    /// displayTitleCount are shown.
    /// </summary>
    private bool displayTitleFlag = false;
    /// <summary>
    /// True while the story list is filtered to one title, selectTitle.
    /// </summary>
    private bool refineTitleFlag = false;
    private int getItemId;
    private int couponType;
    /// <summary>
    /// Title id used as the filter; 0 means no title filter.
    /// </summary>
    private int selectTitle;
    private int titleCount;
    private int popupMode;
    private Transform tabs;
    private GameObject mainTab;
    private GameObject subTab;
    private int selectStoryTab;
    private Transform scrollPanel;
    private UIScrollView scrollView;
    private UIScrollBar scrollBar;

    private const int CouponTypeMain = 1;
    private const int CouponTypeExpansion = 2;
    private const int CouponTypeGacha = 3;
    /// <summary>
    /// An end date in this year means the coupon has no end date, so only the start date is shown.
    /// </summary>
    private const int CouponLimitlessYear = 9999;
    private const int StoryTabMain = 1;
    private const int StoryTabSub = 2;

    public SCROLL_STATUS MoreStart
    {
        get
        {
            return moreStart;
        }
        set
        {
            // Going back to none also resets the frame counter, so the next drag must again hold
            // the bar at the bottom for the full delay.
            if (value == SCROLL_STATUS.none) _dragvalueCount = 0;
            moreStart = value;
        }
    }
    SCROLL_STATUS moreStart = SCROLL_STATUS.none;

    /// <summary>
    /// Frames counted during one drag with the scroll bar at the bottom; Update starts a load once
    /// it passes ScrollMoreReadDelay.
    /// </summary>
    int _dragvalueCount = 0;
    const int ScrollMoreReadDelay = 20;
    //重複読み込み禁止フラグ
    bool isReadMore = false;

    /// <summary>
    /// Static, so it is shared by every instance; tab and title handlers set it before a reload and
    /// ignore clicks until it is cleared again.
    /// </summary>
    public static bool isRoll = false;

    /// <summary>
    /// ストーリー読み込み中のロックを解除する
    /// </summary>
    public static void ResetIsRoll()
    {
        isRoll = false;
    }

    public enum POPUP_MODE
    {
        NORMAL = 1,
        USE = 2,
    }

    public enum SCROLL_STATUS
    {
        none = 0,
        dragStart = 1,
        displaying = 2,
        displayFinish = 3
    };

    void Awake()
    {
        scrollPanel = transform.Find("ScrollPanel");
        scrollView = scrollPanel.GetComponent<UIScrollView>();
        scrollBar = transform.Find("ScrollBar").gameObject.GetComponent<UIScrollBar>();
        commonObj = scrollPanel.transform.Find("CommonObject");
        grid = titlePanel.Find("TitleGrid");

        // BgStory and CommonObject start hidden; SetLayout turns them on again for the mode it
        // shows.
        transform.Find("BgStory").gameObject.SetActive(false);
        scrollPanel.transform.Find("CommonObject").gameObject.SetActive(false);
    }

    private void Start()
    {
        scrollView.onDragStarted = OnDragStarted;
        scrollView.onStoppedMoving = OnStoppedMoving;

        scrollView.ResetPosition();
    }

    private void Update()
    {
        // Gacha coupons show banners, not a story list, so they never load more.
        if (couponType != CouponTypeGacha)
        {
            //ドラッグスタートしたのち、最下部に到達したら追加読み込みを実行
            if (MoreStart == SCROLL_STATUS.dragStart && scrollBar.value >= 1)
            {
                _dragvalueCount++;
            }
            if (MoreStart == SCROLL_STATUS.dragStart && _dragvalueCount > ScrollMoreReadDelay)
            {
                // readMore sets MoreStart to displaying, so this stops starting coroutines on
                // later frames; isReadMore also guards against a second run.
                StartCoroutine(readMore());
            }
        }
    }

    /// <summary>
    /// ポップアップの表示
    /// </summary>
    public void ShowCouponDetailPopup(int id, int type, int mode)
    {
        getItemId = id;
        couponType = type;
        popupMode = mode;

        StartCoroutine(SetLayout());
    }

    /// <summary>
    /// クーポン種別によってレイアウトを変化させ表示
    /// </summary>
    /// <returns></returns>
    IEnumerator SetLayout()
    {
        // In non-NORMAL modes the campaign title list is loaded first, because GetDto below reads
        // coupon data from it.
        if (popupMode != (int)POPUP_MODE.NORMAL)
        {
            yield return StartCoroutine(CampaignTitleListDao.Using());
        }
        else
        {
            transform.Find("BgStory").gameObject.SetActive(true);
            scrollPanel.transform.Find("CommonObject").gameObject.SetActive(true);
        }

        Vector3 pos = commonObj.localPosition;
        GameObject targetLabel = commonObj.transform.Find("TargetLabel").gameObject;
        GameObject bgStory = transform.Find("BgStory").gameObject;
        GameObject bgGacha = transform.Find("BgGacha").gameObject;
        GameObject bgSmall = transform.Find("BgSmall").gameObject;

        if (popupMode == (int)POPUP_MODE.NORMAL)
        {
            switch (couponType)
            {
                case CouponTypeMain:
                case CouponTypeExpansion:
                    bgStory.SetActive(true);
                    bgGacha.SetActive(false);
                    bgSmall.SetActive(false);

                    targetLabel.SetActive(true);
                    targetLabel.GetComponent<UILabel>().text = Message.CouponTargetStory;
                    // Waits only for the detail to load; GetCouponDetail starts the story layout
                    // without waiting for it, so the coupon fields below can be filled before the
                    // story list is ready.
                    yield return StartCoroutine(GetCouponDetail());
                    break;
                case CouponTypeGacha:
                    bgStory.SetActive(false);
                    bgGacha.SetActive(true);
                    bgSmall.SetActive(false);

                    targetLabel.SetActive(true);
                    targetLabel.GetComponent<UILabel>().text = Message.CouponTargetGacha;
                    yield return StartCoroutine(CouponDetailDao.Using(getItemId));
                    SetGachaContainer();
                    break;
            }
        }
        // USE mode has no target label, so the coupon block is moved down and the close buttons
        // are hidden.
        if (popupMode == (int)POPUP_MODE.USE)
        {
            bgStory.SetActive(false);
            bgGacha.SetActive(false);
            bgSmall.SetActive(true);

            targetLabel.SetActive(false);

            pos.y -= 200; //CommonObjectをTargetLabel分だけ下にずらす
            commonObj.localPosition = pos;

            transform.Find("CloseButton").gameObject.SetActive(false);
            transform.Find("CloseZoneButton").gameObject.SetActive(false);
            scrollPanel.transform.Find("CommonObject").gameObject.SetActive(true);
        }

        CouponListDto dto = CampaignTitleListDao.GetDto(getItemId);
        Transform img = commonObj.transform.Find("Texture");
        img.gameObject.AddComponent<LazyLoadTexture>().SetUrl(dto.ImageUrl, (Texture2D texture) =>
        {
            img.Find("Loading").gameObject.SetActive(false);
            img.GetComponent<UITexture>().mainTexture = texture;
            img.GetComponent<TweenAlpha>().enabled = true;
        });
        commonObj.transform.Find("Name").GetComponent<UILabel>().text = dto.Name;
        commonObj.transform.Find("Count/Count").gameObject.SetActive(true);
        commonObj.transform.Find("Count/Number").GetComponent<UILabel>().text = dto.Count.ToString();
        commonObj.transform.Find("Caption").gameObject.SetActive(true);
        commonObj.transform.Find("Caption/Label").GetComponent<UILabel>().text = dto.Caption;
        // Both dates must be strings DateTime.Parse accepts; anything else throws and the fields
        // below are not filled.
        DateTime startDateTime = DateTime.Parse(dto.StartDate);
        DateTime endDateTime = DateTime.Parse(dto.EndDate);
        UILabel useLimit = commonObj.transform.Find("UseLimit").GetComponent<UILabel>();
        // An expired coupon shows only the expired text, whatever its dates.
        if (dto.ExpiredFlag)
        {
            useLimit.text = Message.CouponUseLimitOut;
        }
        else if (endDateTime.Year == CouponLimitlessYear)
        {
            // Open-ended coupon: only the start year, month and day are formatted in.
            useLimit.text = string.Format(Message.CouponUseLimitless, startDateTime.Year, startDateTime.Month, startDateTime.Day);
        }
        else
        {
            // Limited coupon: start and end dates, each as year, month and day, fill six
            // placeholders.
            useLimit.text = string.Format(Message.CouponUseLimit, startDateTime.Year, startDateTime.Month, startDateTime.Day, endDateTime.Year, endDateTime.Month, endDateTime.Day);
        }
    }

    /// <summary>
    /// クーポン詳細情報を取得
    /// </summary>
    /// <returns></returns>
    IEnumerator GetCouponDetail()
    {
        yield return StartCoroutine(CouponDetailDao.Using(getItemId));
        // The story layout reads titleList, so it must be set before SetStoryLayout starts.
        titleList = CouponDetailDao.CouponTitleDic;
        titlePanelWidget = titlePanel.GetComponent<UIWidget>();

        // Started without waiting, so GetCouponDetail finishes before the story layout is built.
        StartCoroutine(SetStoryLayout());
    }

    /// <summary>
    /// ストーリー画面のレイアウト
    /// </summary>
    /// <returns></returns>
    IEnumerator SetStoryLayout()
    {
        scrollPanel.Find("TitlePanel").gameObject.SetActive(true);
        // Removes logos from an earlier build so titles are not added twice.
        NGUITools.DestroyChildren(grid);

        // Set before the logos are created, because CreateTitleLogo checks for the single-title
        // case.
        titleCount = titleList.Count;
        // Example: with 4 or fewer titles the expand button is hidden because every logo fits
        // without expanding.
        if (titleCount <= displayTitleCount)
        {
            scrollPanel.Find("TitlePanel/Button").gameObject.SetActive(false);
        }

        foreach (int titleId in titleList)
        {
            CreateTitleLogo(titleId);
        }

        // Waits one frame before positioning so the new logos are in place under the grid when
        // SetPositionOfTitle walks and repositions it.
        yield return null;
        SetPositionOfTitle();

        tabs = scrollPanel.transform.Find("Tabs");
        tabs.gameObject.SetActive(true);
        mainTab = tabs.Find("MainTab").gameObject;
        subTab = tabs.Find("SubTab").gameObject;
        mainTab.transform.Find("Label").GetComponent<UILabel>().text = Message.MainStory;
        subTab.transform.Find("Label").GetComponent<UILabel>().text = Message.SpinOffStory;

        // The main tab is selected first; SwitchMainTab returns early until the sub tab has been
        // chosen.
        selectStoryTab = StoryTabMain;
        CreateStoryList();
    }

    private void CreateTitleLogo(int titleId)
    {
        GameObject baseObject = titlePanel.Find("TitleButtonBase").gameObject;
        GameObject titleObject = Instantiate(baseObject, grid) as GameObject;
        Transform titleButton = titleObject.transform.Find("Button");
        // The clone is named after its title id so OnTabTitleButton can find it by
        // grid.Find(titleId + "/TitleMask") and by name comparison.
        titleObject.name = titleId.ToString();
        titleObject.transform.localScale = new Vector3(1, 1, 1);
        titleObject.SetActive(true);
        MTitleDto dto = MasterDao.MTitleDao.GetDto(titleId);
        titleObject.AddComponent<LazyLoadTexture>().SetUrl(dto.ImgUrl, (Texture2D texture) =>
        {
            titleObject.transform.Find("Texture/Loading").gameObject.SetActive(false);
            titleObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
            titleObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        });

        // With only one title there is nothing to filter, so the mask and the button are both
        // hidden.
        if (titleCount == 1)
        {
            titleObject.transform.Find("TitleMask").gameObject.SetActive(false);
            titleButton.gameObject.SetActive(false);
        }
        else
        {
            titleObject.transform.Find("TitleMask").gameObject.SetActive(true);
            // NGUI calls OnTabTitleButton by name; the two parameters are filled in the order of
            // that method's arguments: the title id, then the logo object.
            EventDelegate on_title_button = new EventDelegate(this, "OnTabTitleButton");
            on_title_button.parameters[0].value = titleId;
            on_title_button.parameters[1].value = titleObject;
            UIEventTrigger TitleButtonTrigger = titleButton.GetComponent<UIEventTrigger>();
            TitleButtonTrigger.onClick.Add(on_title_button);
        }
    }

    private void SetPositionOfTitle()
    {
        int count = 0;
        foreach (Transform child in grid)
        {
            // Collapsed: logos after the first displayTitleCount are hidden and the button offers
            // to show more.
            if (displayTitleFlag == false)
            {
                if (count >= displayTitleCount)
                {
                    child.gameObject.SetActive(false);
                    // rowNumber is set to 1 only when a logo is hidden, so with 4 or fewer titles
                    // it keeps its last value.
                    rowNumber = 1;
                    titlePanel.Find("Button/Label").GetComponent<UILabel>().text = Message.SeeMoreLabel;
                }
                count++;
                scrollPanel.GetComponent<UIPanel>().clipOffset = new Vector2(0, 5);
                scrollPanel.transform.localPosition = new Vector3(0, -15, 0);
            }
            else
            {
                child.gameObject.SetActive(true);
                // Example: 10 titles with 4 per row gives ceil(10 / 4) = 3 rows.
                rowNumber = (int)Math.Ceiling((double)titleCount / (double)displayTitleCount);
                titlePanel.Find("Button/Label").GetComponent<UILabel>().text = Message.CloseLabel;
            }
        }
        // Example: 3 rows give 60 * 3 + 30 = 210; collapsed with 1 row gives 60 + 30 = 90.
        titlePanelWidget.height = logoHeight * rowNumber + buttonHeight;

        GridSort();
    }

    private void GridSort()
    {
        UIGrid uiGrid = grid.gameObject.GetComponent<UIGrid>();
        uiGrid.Reposition();
    }

    /// <summary>
    /// Toggles between the collapsed and expanded title list; also called from OnTabTitleButton to
    /// collapse the list after a title is chosen.
    /// </summary>
    public void SwitchTitleDisplay()
    {
        if (displayTitleFlag)
        {
            // The coroutine gets the value before the toggle; its first part runs now, before
            // SetPositionOfTitle changes rowNumber.
            StartCoroutine(TitlePanelReposition(displayTitleFlag));
            displayTitleFlag = false;
        }
        else
        {
            StartCoroutine(TitlePanelReposition(displayTitleFlag));
            displayTitleFlag = true;
        }
        SetPositionOfTitle();
    }

    /// <summary>
    /// Moves the tabs and the story container by the change in panel height; flag is the state
    /// before the toggle.
    /// </summary>
    private IEnumerator TitlePanelReposition(bool flag)
    {
        tabs = scrollPanel.transform.Find("Tabs");
        storyContainer = scrollPanel.transform.Find("StoryContainer");
        Vector3 tabPos = tabs.localPosition;
        Vector3 storyPos = storyContainer.localPosition;

        if (flag)
        {
            // Collapsing: rowNumber still holds the expanded row count, so both move up by rows *
            // 60 - 30, e.g. 3 * 60 - 30 = 150.
            tabPos.y += rowNumber * logoHeight - buttonHeight;
            storyPos.y += rowNumber * logoHeight - buttonHeight;
        }
        else
        {
            // Expanding: waits a frame so SetPositionOfTitle has set rowNumber to the expanded row
            // count before the offset is taken.
            yield return null;
            tabPos.y -= rowNumber * logoHeight - buttonHeight;
            storyPos.y -= rowNumber * logoHeight - buttonHeight;
        }
        tabs.localPosition = tabPos;
        storyContainer.localPosition = storyPos;
        yield return null;

    }

    /// <summary>
    /// Filters the story list by title: one tap selects a title, tapping it again clears the
    /// filter, and tapping another moves the filter to it.
    /// </summary>
    private void OnTabTitleButton(int titleId, GameObject titleObject)
    {
        // Ignores taps while a previous reload still holds the lock.
        if (isRoll) return;

        isRoll = true;
        CouponStoryContainer.Singleton().resetMoreDisplayCount();
 
        if (refineTitleFlag)
        {
            if (selectTitle == titleId)
            {
                // Same title tapped again: its mask comes back and the list reloads with title 0,
                // which is no filter.
                grid.Find(titleId + "/" + "TitleMask").gameObject.SetActive(true);
                refineTitleFlag = false;
                StartCoroutine(ReCreateStoryList(selectStoryTab, 0));
                selectTitle = 0;
            }
            else
            {
                // Another title chosen: only that logo loses its mask, and the rest are masked.
                foreach (Transform child in grid)
                {
                    if (child.name == titleId.ToString())
                    {
                        child.Find("TitleMask").gameObject.SetActive(false);
                    }
                    else
                    {
                        child.Find("TitleMask").gameObject.SetActive(true);
                    }
                }
                // Collapses the expanded title list after a title is chosen.
                if (displayTitleFlag) SwitchTitleDisplay();

                StartCoroutine(ReCreateStoryList(selectStoryTab, titleId));
                selectTitle = titleId;
            }
        }
        else
        {
            grid.Find(titleId + "/" + "TitleMask").gameObject.SetActive(false);
            refineTitleFlag = true;
            if (displayTitleFlag) SwitchTitleDisplay();

            StartCoroutine(ReCreateStoryList(selectStoryTab, titleId));
            selectTitle = titleId;
        }
    }

    /// <summary>
    /// スクロールの移動が開始されたら
    /// </summary>
    void OnDragStarted()
    {
        // A finished load is reset to none, so a new drag can start the next load.
        if (MoreStart == SCROLL_STATUS.displayFinish)
        {
            MoreStart = SCROLL_STATUS.none;
        }
        // Drags during a running load (displaying) leave the state unchanged.
        if (MoreStart != SCROLL_STATUS.none)
        {
            return;
        }

        MoreStart = SCROLL_STATUS.dragStart;
    }

    /// <summary>
    /// スクロールの移動が終了したら
    /// </summary>
    void OnStoppedMoving()
    {
        // Stopping after a finished load re-arms the state, so the next drag can load again.
        if (MoreStart == SCROLL_STATUS.displayFinish)
        {
            MoreStart = SCROLL_STATUS.none;
        }
    }

    /// <summary>
    /// 追加読み込みの処理
    /// </summary>
    IEnumerator readMore()
    {
        // A second start while one load runs ends here at once.
        if (isReadMore)
        {
            yield break;
        }

        isReadMore = true;
        MoreStart = SCROLL_STATUS.displaying;
        yield return CouponStoryContainer.Singleton().ReadMore();
        //読み込み終了したら
        MoreStart = SCROLL_STATUS.displayFinish;
        isReadMore = false;
    }

    private void CreateStoryList()
    {
        scrollPanel.Find("StoryContainer").gameObject.SetActive(true);
        scrollPanel.Find("StoryContainer").gameObject.GetComponent<CouponStoryContainer>().SetStoryContainer();
    }

    private IEnumerator ReCreateStoryList(int genreId, int titleId = 0)
    {
        // genreId is StoryTabMain or StoryTabSub; titleId 0 loads every title.
        yield return StartCoroutine(CouponStoryContainer.Singleton().ShowGstoryTask(genreId, titleId));
    }

    public void SwitchMainTab()
    {
        // Re-tapping the active tab does nothing; a running reload also blocks the switch.
        if (selectStoryTab == StoryTabMain) return;
        if (isRoll) return;
        isRoll = true;
        CouponStoryContainer.Singleton().resetMoreDisplayCount();
        // The active tab gets the colored fill with a white label, and the other tab gets the
        // reverse.
        mainTab.GetComponent<UISprite>().color = GetColor("#CE5296FF");
        subTab.GetComponent<UISprite>().color = GetColor("#FFFFFF");
        mainTab.transform.Find("Label").gameObject.GetComponent<UILabel>().color = GetColor("#FFFFFF");
        subTab.transform.Find("Label").gameObject.GetComponent<UILabel>().color = GetColor("#CE5296FF");
        selectStoryTab = StoryTabMain;
        // The current title filter is kept when switching tabs.
        StartCoroutine(ReCreateStoryList(selectStoryTab, selectTitle));
    }

    public void SwitchSubTab()
    {
        if (selectStoryTab == StoryTabSub) return;
        if (isRoll) return;
        isRoll = true;
        CouponStoryContainer.Singleton().resetMoreDisplayCount();
        mainTab.GetComponent<UISprite>().color = GetColor("#FFFFFF");
        subTab.GetComponent<UISprite>().color = GetColor("#CE5296FF");
        mainTab.transform.Find("Label").gameObject.GetComponent<UILabel>().color = GetColor("#CE5296FF");
        subTab.transform.Find("Label").gameObject.GetComponent<UILabel>().color = GetColor("#FFFFFF");
        selectStoryTab = StoryTabSub;
        StartCoroutine(ReCreateStoryList(selectStoryTab, selectTitle));
    }

    private void SetGachaContainer()
    {
        IList<ApplicableGachaSeriesDto> list = CouponDetailDao.getMGachaDtoList;

        int count = 0;
        foreach (ApplicableGachaSeriesDto dto in list)
        {
            // Counted from 1, so the first banner is named 0001.
            count++;
            CreateGachaBanner(dto, count);
        }
        // Repositions once after every banner has been added, then shows the container.
        scrollPanel.Find("GachaContainer/GachaGrid").GetComponent<UIGrid>().Reposition();
        scrollPanel.Find("GachaContainer").gameObject.SetActive(true);
    }

    private void CreateGachaBanner(ApplicableGachaSeriesDto dto, int index)
    {
        GameObject originalObject = scrollPanel.Find("GachaContainer/BannerBase").gameObject;
        Transform grid = scrollPanel.Find("GachaContainer/GachaGrid");
        GameObject banner = Instantiate(originalObject, grid) as GameObject;
        // Name is the 1-based index padded to four digits, e.g. 12 becomes 0012.
        banner.name = index.ToString("0000");
        banner.transform.localScale = new Vector3(1, 1, 1);
        banner.transform.Find("Texture").gameObject.AddComponent<LazyLoadTexture>().SetUrl(dto.BannerImagePath, (Texture2D texture) =>
        {
            banner.transform.Find("Loading").gameObject.SetActive(false);
            banner.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
        });

        // NGUI calls OnClickGachaBanner by name with the series id as its one parameter.
        EventDelegate onGachaBanner = new EventDelegate(this, "OnClickGachaBanner");
        onGachaBanner.parameters[0].value = dto.GachaSeriesId;
        banner.GetComponent<UIEventTrigger>().onClick.Add(onGachaBanner);

        banner.SetActive(true);
    }

    /// <summary>
    /// バナー押下時に呼ばれる
    /// ガチャIdをセッションに記憶したうえでシーン遷移
    /// </summary>
    /// <param name="mGachaSeriesId">ガチャId</param>
    public void OnClickGachaBanner(int mGachaSeriesId)
    {
        // The old gacha id is removed before the new one is stored, and the campaign popup flag is
        // set to false before the scene change.
        SessionData.Delete(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID);
        SessionData.Set(SessionDataKey.CAMPAIGNPOPUP_OPEN_FLAG, false);
        SessionData.Set(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, mGachaSeriesId);


        // The popup is closed before the gacha scene loads.
        CommonPopupManager.ClosePopup();
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
    }

    /// <summary>
    /// Parses an HTML color string such as #FFFFFF into a Unity Color through
    /// ColorUtility.TryParseHtmlString.
    /// </summary>
    private Color GetColor(string colorCode)
    {
        Color color;
        ColorUtility.TryParseHtmlString(colorCode, out color);
        return color;
    }

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
