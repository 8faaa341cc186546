/*
 * Runs a horizontally looping carousel of announcement banners with a row of indicator dots, built
 * by setBanner from the banner entries matching one home layout id. Update moves the banner grid
 * with the pointer while a banner is held, auto-advances it on a timer otherwise, and wraps
 * banners from one end of the loop to the other so the strip never runs out. OnPressBanner and
 * OnReleaseBanner must come in pairs: the press detaches the parent scroll view and the release
 * gives it back and snaps to the nearest banner through the shared position tween. Taps dispatch
 * on the banner's action type to scenes, popups or URLs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class SmallAnnounceContainer : IHomeBanner
{
    /// <summary>
    /// Width of one banner cell in grid units; the arithmetic below uses the literal 480, so both
    /// must change together.
    /// </summary>
    private const float BANNER_CELL = 480f;

    /// <summary>
    /// Seconds between automatic advances; Update compares against the literal 5.5.
    /// </summary>
    private const float BANNER_SCROLL_INTERVAL = 5.5f;

    private GameObject mBannerBase;

    private GameObject mDotBase;

    private Transform mBannerGrid;

    private Transform mDotGrid;

    private TweenPosition mBannerTween;

    /// <summary>
    /// Cell index the grid was last sent to; it is unbounded and may be negative, and only its
    /// value modulo mBannerDotNum picks a dot.
    /// </summary>
    private int mNowIndex;

    /// <summary>
    /// Number of distinct banners for this layout, which is also the number of dots; the two-banner
    /// copies are not counted.
    /// </summary>
    private int mBannerDotNum;

    private float mBannerTweenTimer;

    private List<GameObject> mBannerList;

    private UIScrollView mParentScrollView;

    /// <summary>
    /// True from a press until the first 10 units of movement show whether the gesture is
    /// horizontal (carousel) or vertical (parent scroll view).
    /// </summary>
    private bool mIsCheckScroll;

    private float mTotalX;

    private float mTotalY;

    private bool mIsDrag;

    private float mBeforeX;

    private float mBeforeY;

    /// <summary>
    /// Converts screen pixels to UI units; set in setBanner to 854 divided by the screen height.
    /// </summary>
    private float mScreenRate = 1f;

    /// <summary>
    /// Grid x from the previous frame; the far-offset recentring only runs when the grid did not
    /// move between frames, so it never jumps during a drag or tween.
    /// </summary>
    private float mPrevGridPosX;

    private void Start()
    {
    }

    private void Update()
    {
        // mBeforeX is refreshed every frame, pressed or not, so this delta is always the pointer
        // movement since the last frame, and RepositionBanner relies on that.
        float num = (Input.mousePosition.x - mBeforeX) * mScreenRate;
        mBeforeX = Input.mousePosition.x;
        mTotalX += num;
        if (mIsCheckScroll)
        {
            float num2 = (Input.mousePosition.y - mBeforeY) * mScreenRate;
            mBeforeY = Input.mousePosition.y;
            mTotalY += num2;
            // Whichever axis first reaches 10 units wins: horizontal keeps the drag, vertical
            // releases the banner so the parent scroll view takes over. Until then the method
            // returns and the grid does not follow the pointer.
            if (10f <= Mathf.Abs(mTotalX))
            {
                mIsCheckScroll = false;
            }
            else
            {
                if (!(10f <= Mathf.Abs(mTotalY)))
                {
                    return;
                }
                OnReleaseBanner();
                return;
            }
        }
        // One banner or none cannot scroll.
        if (1 >= mBannerDotNum)
        {
            return;
        }
        if (mIsDrag)
        {
            mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x + num, mBannerGrid.localPosition.y, mBannerGrid.localPosition.z);
        }
        else
        {
            mBannerTweenTimer += Time.deltaTime;
            if (5.5f < mBannerTweenTimer)
            {
                mBannerTweenTimer = 0f;
                ShowNextBanner();
            }
        }
        float x = mBannerGrid.localPosition.x;

        // Past 240000 units (500 cells) the grid is shifted back by that amount, and mNowIndex
        // moves by the banner count times 500, a whole number of dot cycles, so the lit dot is
        // unchanged.
        if (mPrevGridPosX == x)
        {
            if (x > 240000f)
            {
                mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x - 240000f, 0f, 0f);
                mNowIndex += mBannerList.Count * 500;
            }
            else if (x < -240000f)
            {
                mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x + 240000f, 0f, 0f);
                mNowIndex -= mBannerList.Count * 500;
            }
        }

        mPrevGridPosX = x;

        // Full loop width; each banner is kept within half of it of the viewport centre. Example
        // with 3 banners: loop 1440, half 720, and a banner whose screen x reaches 960 is moved to
        // -480.
        float num3 = 480f * (float)mBannerList.Count;
        foreach (GameObject mBanner in mBannerList)
        {
            float num4 = mBanner.transform.localPosition.x + x;
            if (num4 > 0.5f * num3)
            {
                mBanner.transform.localPosition = new Vector3(mBanner.transform.localPosition.x - num3, 0f, 0f);
            }
            else if (num4 < -0.5f * num3)
            {
                mBanner.transform.localPosition = new Vector3(mBanner.transform.localPosition.x + num3, 0f, 0f);
            }
        }
    }

    private void ShowFirstBanner()
    {
        // Nothing to light when no banners were created.
        if (0 >= mBannerDotNum)
        {
            return;
        }
        // mNowIndex is 0 after setup, so this lights dot 0.
        TweenColor dotGridTween = GetDotGridTween(mNowIndex);
        dotGridTween.ResetToBeginning();
        dotGridTween.PlayForward();
    }

    private void ShowNextBanner()
    {
        if (0 >= mBannerDotNum)
        {
            return;
        }
        // Targets the cell after the one the grid currently covers. Example: x = -700 gives
        // floor(1.458) + 1 = 2, so the tween goes to -960.
        int index = (int)Mathf.Floor(-1f * mBannerGrid.localPosition.x / 480f) + 1;
        PlayBannerMoveAnimation(index, 0.5f);
    }

    private void RepositionBanner()
    {
        if (0 >= mBannerDotNum)
        {
            return;
        }
        // Snap bias: normally round down unless within 0.1 cell of the next banner. If the pointer
        // moved left in the last frame, round up unless within 0.1 of the previous one. Example: x
        // = -600 (1.25 cells) snaps to cell 1 with 0.1 but to cell 2 with 0.9.
        float num = 0.1f;
        float x = Input.mousePosition.x;
        if (mBeforeX > x)
        {
            num = 0.9f;
        }
        int nextIndex = (int)Mathf.Floor(num - mBannerGrid.localPosition.x / 480f);
        PlayBannerMoveAnimation(nextIndex, 0.2f);
    }

    private void PlayBannerMoveAnimation(int nextIndex, float animDuration)
    {
        // Cell n sits at grid x = -480 * n, so moving to a higher index slides the strip left.
        int num = nextIndex * -480;
        mBannerTween.duration = animDuration;
        mBannerTween.from = mBannerGrid.localPosition;
        mBannerTween.to = new Vector3(num, mBannerGrid.localPosition.y, mBannerGrid.localPosition.z);
        mBannerTween.ResetToBeginning();
        mBannerTween.PlayForward();
        TweenColor dotGridTween = GetDotGridTween(mNowIndex);
        TweenColor dotGridTween2 = GetDotGridTween(nextIndex);
        // Dots fade only when the index changes modulo the dot count, such as a snap back to the
        // same banner.
        if (dotGridTween != dotGridTween2)
        {

            dotGridTween.PlayReverse();
            dotGridTween2.ResetToBeginning();
            dotGridTween2.PlayForward();
        }
        // Updated after the dot swap so the reverse fade above uses the old index.
        mNowIndex = nextIndex;
    }

    private TweenColor GetDotGridTween(int index)
    {
        // Indices can be negative after dragging right, hence the floor-based modulo.
        int dotIndex = UnsignedMod(index, mBannerDotNum);
        return mDotGrid.Find(dotIndex.ToString()).GetComponent<TweenColor>();
    }

    private int UnsignedMod(int value, int divisor)
    {
        // Uses floor rather than C#'s %, so the result has the divisor's sign. Example: value -1,
        // divisor 3 gives -1 - (-1 * 3) = 2.
        return value - (int)Mathf.Floor((float)value / (float)divisor) * divisor;
    }

    /// <summary>
    /// Clones the banner template into the grid and names it by index. When createDotFlag is set it
    /// also adds a dot whose name GetDotGridTween later finds.
    /// </summary>
    private GameObject CreateBanner(int index, MAnnounceBannerDto bannerDto, bool createDotFlag)
    {
        GameObject bunnerObject = Object.Instantiate(mBannerBase, mBannerGrid);
        bunnerObject.name = index.ToString();
        // The delegate is bound by method name, and its two parameters fill OnTapBanner's
        // action_type and action_data when the banner is clicked.
        EventDelegate eventDelegate = new EventDelegate(this, "OnTapBanner");
        eventDelegate.parameters[0].value = bannerDto.ActionType;
        eventDelegate.parameters[1].value = bannerDto.ActionData;
        UIEventTrigger component = bunnerObject.GetComponent<UIEventTrigger>();
        component.onClick.Add(eventDelegate);
        EventDelegate item = new EventDelegate(this, "OnPressBanner");
        component.onPress.Add(item);
        EventDelegate item2 = new EventDelegate(this, "OnReleaseBanner");
        component.onRelease.Add(item2);
        if (createDotFlag)
        {
            GameObject gameObject = Object.Instantiate(mDotBase, mDotGrid);
            gameObject.name = index.ToString();
        }
        // The image loads asynchronously: until the callback runs the clone shows its Loading
        // child, then the texture is set and its alpha tween enabled.
        StartCoroutine(CommonWebRequest.Texture(bannerDto.ImgUrl, delegate (Texture2D texture)
        {
            bunnerObject.transform.Find("Loading").gameObject.SetActive(false);
            bunnerObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
            bunnerObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        }));
        bunnerObject.AddComponent<HomeLayoutBannerItem>().Init(bannerDto, this, HomeSceneController.E_HomeLayoutType.smallBannerLayoutType);
        return bunnerObject;
    }

    public void OnTapBanner(int action_type, string action_data)
    {
        // Identifies the tapped banner through the event trigger currently firing, not through a
        // stored reference.
        HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());
        switch (action_type)
        {
            // Type 1 treats action_data as a scene name; unknown names, GachaEventListScene and
            // null do nothing.
            case 1:
                if (action_data == null)
                {
                    break;
                }
                switch (action_data)
                {
                    case "HomeScene":
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
                        break;
                    case "MyPageScene":
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyPageScene));
                        break;
                    case "BookshelfScene":
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.BookshelfScene));
                        break;
                    case "TitleListScene":
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
                        break;
                    case "VoteHomeScene":
                        // The vote scenes read their vote id and name from session data, so stale
                        // values are deleted and replaced with the current vote event first.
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
                        break;
                }
                break;
            case 2:
                // Types 2 to 4 expect a numeric id; int.Parse throws on null or non-numeric data.
                SessionData.Set(SessionDataKey.STORY_CHAPTER_ID, int.Parse(action_data));
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
                break;
            case 3:
                SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, int.Parse(action_data));
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
                break;
            case 4:
                {
                    GameObject gameObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"));
                    gameObject.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(int.Parse(action_data));
                    break;
                }
            case 5:
                {
                    MessagePopup.Format callback = new MessagePopup.Format();
                    // The external URL opens only after the user confirms in the popup; either
                    // button closes it.
                    callback.SetButton(Message.Yes, delegate
                    {
                        CommonPopupManager.ClosePopup();
                        Application.OpenURL(action_data);
                    }, Message.No, delegate
                    {
                        CommonPopupManager.ClosePopup();
                    });
                    CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, null, 20, callback);
                    break;
                }
            case 6:
                {
                    GameObject gameObject2 = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"));
                    gameObject2.GetComponent<WebViewPopup>().SetUrl(action_data);
                    break;
                }
            case 7:
                break;
            case 8:
                break;
        }
    }

    public void OnPressBanner()
    {
        mIsDrag = true;
        mIsCheckScroll = true;
        mTotalX = 0f;
        mTotalY = 0f;
        mBeforeX = Input.mousePosition.x;
        mBeforeY = Input.mousePosition.y;
        // Stops any running slide so the drag starts from where the grid is now.
        mBannerTween.enabled = false;
        UIDragScrollView component = GetComponent<UIDragScrollView>();
        mParentScrollView = component.scrollView;
        // Detaching the parent scroll view from this object and every banner keeps a horizontal
        // drag from also scrolling the page; mParentScrollView holds it for OnReleaseBanner.
        component.scrollView = null;
        foreach (GameObject banner in mBannerList)
        {
            UIDragScrollView component2 = banner.GetComponent<UIDragScrollView>();
            if (component2 != null)
            {
                component2.scrollView = null;
            }
        }
    }

    public void OnReleaseBanner()
    {
        mIsDrag = false;
        mIsCheckScroll = false;
        // Restarts the auto-advance countdown so the next automatic slide waits a full interval
        // after release.
        mBannerTweenTimer = 0f;
        RepositionBanner();
        UIDragScrollView component = GetComponent<UIDragScrollView>();
        component.scrollView = mParentScrollView;
        foreach (GameObject banner in mBannerList)
        {
            UIDragScrollView component2 = banner.GetComponent<UIDragScrollView>();
            if (component2 != null)
            {
                component2.scrollView = mParentScrollView;
            }
        }
    }

    public void setBanner(int home_layout_id, IList<MAnnounceBannerDto> bannerList)
    {
        // Pointer deltas in pixels are scaled to UI units by 854 over the screen height.
        mScreenRate = 854f / (float)Screen.height;
        mBannerGrid = base.transform.Find("BannerGrid");
        mBannerTween = mBannerGrid.GetComponent<TweenPosition>();
        mBannerBase = mBannerGrid.Find("BannerBase").gameObject;
        mDotGrid = base.transform.Find("DotGrid");
        mDotBase = mDotGrid.Find("DotBase").gameObject;
        IList<MAnnounceBannerDto> bannerList2 = bannerList;
        // Child lookups happen before this check, so the template objects are found even when the
        // list is null.
        if (bannerList2 == null)
        {
            Debug.LogError("MAdBannerList is null");
            return;
        }
        // Holds the full list count only as the loop bound; it is replaced below by the number of
        // matching entries.
        mBannerDotNum = bannerList2.Count;
        if (mBannerDotNum == 0)
        {
            return;
        }
        mBannerList = new List<GameObject>();
        int num = 0;
        for (int i = 0; i < mBannerDotNum; i++)
        {
            if (bannerList2[i].HomeLayoutId == home_layout_id)
            {
                mBannerList.Add(CreateBanner(num, bannerList2[i], true));
                num++;
            }
        }
        mBannerDotNum = num;
        num = 0;
        // With exactly two banners, copies without dots are added so the four-item loop has a
        // banner on both sides during a slide.
        if (mBannerDotNum == 2)
        {
            for (int j = 0; j < bannerList2.Count; j++)
            {
                if (bannerList2[j].HomeLayoutId == home_layout_id)
                {
                    mBannerList.Add(CreateBanner(num + 2, bannerList2[j], false));
                }
            }
        }
        // Templates are moved out of the grids and hidden so they are not shown or looped with the
        // clones.
        mBannerBase.transform.parent = base.transform;
        mDotBase.transform.parent = base.transform;
        mBannerBase.SetActive(value: false);
        mDotBase.SetActive(value: false);
        ShowFirstBanner();

        // Both horizontal edges are anchored to the centre of the enclosing UITable, and
        // ResetAnchors and UpdateAnchors apply this at once instead of on a later frame.
        UIWidget uiWidget = transform.GetComponent<UIWidget>();
        uiWidget.leftAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
        uiWidget.leftAnchor.relative = 0.5f;
        uiWidget.leftAnchor.absolute = 0;
        uiWidget.rightAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
        uiWidget.rightAnchor.relative = 0.5f;
        uiWidget.rightAnchor.absolute = 0;
        uiWidget.ResetAnchors();
        uiWidget.UpdateAnchors();
    }
}
