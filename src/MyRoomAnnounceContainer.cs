/*
 * Runs a horizontally swiping, endlessly wrapping banner carousel with a row of page dots.
 * setBanner locates the child objects, builds one banner and one dot per list entry, and lights
 * the first dot. Each frame, Update either holds still while a new touch is judged horizontal or
 * vertical, follows the finger, or auto-advances through PlayBannerMoveAnimation. It also moves
 * banners that drift past half the strip width to the other side. OnPressBanner and
 * OnReleaseBanner bracket a drag: press detaches the parent scroll view and stops the tween, and
 * release restores both and snaps to a cell.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyRoomAnnounceContainer : MonoBehaviour
{
    /// <summary>
    /// Width of one banner slot in UI units; a banner index n sits at grid x = -n * 215.
    /// </summary>
    private const float BANNER_CELL = 215f;
    /// <summary>
    /// Seconds the carousel stays idle before auto-advancing; the timer restarts on every release.
    /// </summary>
    private const float BANNER_SCROLL_INTERVAL = 5.5f;

    private GameObject mBannerBase;
    private GameObject mDotBase;
    private Transform mBannerGrid;
    private Transform mDotGrid;
    private TweenPosition mBannerTween;
    private Transform mViewPanel;

    /// <summary>
    /// Unwrapped banner index: it can go negative or grow past the banner count, and only
    /// GetDotGridTween reduces it modulo the dot count.
    /// </summary>
    private int mNowIndex;
    /// <summary>
    /// Number of entries passed to setBanner, which is also the number of dots; the extra banner
    /// copies made for two entries add no dots.
    /// </summary>
    private int mBannerDotNum;
    private float mBannerTweenTimer;
    /// <summary>
    /// Scale from screen pixels to UI units, 854 / Screen.height; for example, on a 1708-pixel-high
    /// screen a 20-pixel move counts as 10 units.
    /// </summary>
    private float mScreenRate = 1f;
    private List<GameObject> mBannerList;
    private UIScrollView mParentScrollView;

    // 誤スクロール防止用の処理
    private bool mIsCheckScroll;
    /// <summary>
    /// Movement summed since the last press; OnPressBanner zeroes both totals.
    /// </summary>
    private float mTotalX;
    private float mTotalY;

    /// <summary>
    /// True from OnPressBanner until OnReleaseBanner; while set, the finger drives the grid and the
    /// auto-advance timer does not run.
    /// </summary>
    private bool mIsDrag;
    private float mBeforeX;
    private float mBeforeY;
    /// <summary>
    /// Grid x from the previous frame, used to detect that the grid has stopped moving.
    /// </summary>
    private float mPrevGridPosX;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // mBeforeX is refreshed every frame, even when not dragging, so deltaX is always movement
        // since the last frame.
        float deltaX = (Input.mousePosition.x - mBeforeX) * mScreenRate;
        mBeforeX = Input.mousePosition.x;
        mTotalX += deltaX;

        // While a touch is still undecided, nothing moves until about 10 units of travel pick a
        // direction.
        if (mIsCheckScroll)
        {
            // 縦スクロール、横スクロール判断

            // 縦方向の計算
            float deltaY = (Input.mousePosition.y - mBeforeY) * mScreenRate;
            mBeforeY = Input.mousePosition.y;
            mTotalY += deltaY;

            // X is tested first, so if both axes pass 10 in the same frame the gesture counts as
            // horizontal; movement before the decision is not applied to the grid, only this
            // frame's deltaX below.
            if (Mathf.Abs(mTotalX) >= 10f)
            {
                // 横スクロール
                mIsCheckScroll = false;
            }
            else if (Mathf.Abs(mTotalY) >= 10f)
            {
                // 縦スクロール
                OnReleaseBanner();
                // A vertical gesture is treated as a release, which snaps the banner and restores
                // the parent scroll view links.
                return;
            }
            else
            {
                // Below the 10-unit threshold on both axes, the rest of the frame is skipped.
                return;
            }
        }

        // With one banner there is nothing to scroll, wrap or auto-advance.
        if (mBannerDotNum > 1)
        {
            if (mIsDrag)
            {
                // Only x follows the finger; the grid moves one-to-one with the scaled pointer
                // movement.
                mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x + deltaX, mBannerGrid.localPosition.y, mBannerGrid.localPosition.z);
            }
            else
            {
                // 待機時間経過でバナー遷移処理
                mBannerTweenTimer += Time.deltaTime;
                if (mBannerTweenTimer > BANNER_SCROLL_INTERVAL)
                {
                    mBannerTweenTimer = 0f;
                    ShowNextBanner();
                }
            }

            // The jump below runs only when the grid x is exactly equal to last frame's, that is,
            // when no tween or drag is moving it, so it never cuts into an animation.
            float nowGridPosX = mBannerGrid.localPosition.x;
            // 107500 equals 500 cells of 215; the grid is shifted back by that amount and
            // mNowIndex changes by a multiple of the banner count, so the lit dot stays the same.
            if (mPrevGridPosX == nowGridPosX)
            {
                // テレポート処理
                if (nowGridPosX > 107500f)
                {
                    mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x - 107500f, 0f, 0f);
                    mNowIndex += (mBannerList.Count * 500);
                }
                else if (nowGridPosX < -107500f)
                {
                    mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x + 107500f, 0f, 0f);
                    mNowIndex -= (mBannerList.Count * 500);
                }
            }
            // Record this frame's x for the next frame's stillness test.
            mPrevGridPosX = nowGridPosX;

            // Full strip width; for example, with 3 banners it is 645, so any banner more than
            // 322.5 from the view centre is moved one width to the far side.
            float width = BANNER_CELL * mBannerList.Count;

            foreach (GameObject o in mBannerList)
            {
                float offset_x = o.transform.localPosition.x + nowGridPosX;
                // Offset is the banner's position as seen in the view; each banner moves by at
                // most one width per frame.
                if (offset_x > (0.5f * width))
                {
                    o.transform.localPosition = new Vector3(o.transform.localPosition.x - width, 0f, 0f);
                }
                else if (offset_x < (-0.5f * width))
                {
                    o.transform.localPosition = new Vector3(o.transform.localPosition.x + width, 0f, 0f);
                }
            }
        }
    }

    // バナー最初の1枚の表示
    private void ShowFirstBanner()
    {
        // Guard for an empty or unset list, since GetDotGridTween divides by the dot count.
        if (mBannerDotNum <= 0)
            return;
        // Lights the dot for the starting index, which is 0 on first setup.
        TweenColor t = GetDotGridTween(mNowIndex);
        t.ResetToBeginning();
        t.PlayForward();
    }

    // 次バナー表示
    private void ShowNextBanner()
    {
        if (mBannerDotNum <= 0)
            return;
        // Floor of the current cell plus one; for example, grid x -500 gives floor(2.33) + 1 = 3,
        // a target of -645.
        int nextIndex = (int)(Mathf.Floor(-1f * mBannerGrid.localPosition.x / BANNER_CELL)) + 1;
        PlayBannerMoveAnimation(nextIndex, 0.5f);
    }

    // バナーの位置補正
    private void RepositionBanner()
    {
        if (mBannerDotNum <= 0)
            return;

        // RepositionBanner compares the pointer against mBeforeX, which Update refreshes each
        // frame, so only the last frame's direction decides the snap; when called from Update's
        // vertical branch the two are equal and 0.1 is used.
        float newPositionX = Input.mousePosition.x;

        // 左スライドなら0.9、それ以外なら0.1
        float newIndex = 0.1f;
        if (mBeforeX > newPositionX)
        {
            newIndex = 0.9f;
        }

        // Example at grid x -250 (1.16 cells): a leftward slide gives floor(2.06) = 2 and snaps to
        // -430, while otherwise floor(1.26) = 1 snaps back to -215.
        int nextIndex = (int)(Mathf.Floor(newIndex - mBannerGrid.localPosition.x / BANNER_CELL));

        PlayBannerMoveAnimation(nextIndex, 0.2f);
    }

    // バナーのスライドモーション
    private void PlayBannerMoveAnimation(int nextIndex, float animDuration)
    {
        // Same spacing as BANNER_CELL; the target keeps the grid's current y and z.
        int nextPosX = nextIndex * -215;

        mBannerTween.duration = animDuration;
        mBannerTween.from = mBannerGrid.localPosition;
        mBannerTween.to = new Vector3(nextPosX, mBannerGrid.localPosition.y, mBannerGrid.localPosition.z);
        mBannerTween.ResetToBeginning();
        mBannerTween.PlayForward();

        // Dots are compared by component, so a move between indices that map to the same dot, such
        // as 0 and 2 with two dots, leaves the dot unchanged.
        TweenColor befor = GetDotGridTween(mNowIndex);
        TweenColor next = GetDotGridTween(nextIndex);
        if (befor != next)
        {
            befor.PlayReverse();
            next.ResetToBeginning();
            next.PlayForward();
        }

        // The new index is stored unwrapped, so later moves compare against it.
        mNowIndex = nextIndex;
    }

    // UIグリッドの現在位置色を塗る Tweenを取得
    private TweenColor GetDotGridTween(int index)
    {
        // Dots are named "0" to count - 1 in CreateBanner; the index is reduced into that range
        // before the name lookup.
        int indedx = UnsignedMod(index, mBannerDotNum);
        return mDotGrid.Find(indedx.ToString()).GetComponent<TweenColor>();
    }

    // 負数でも変わらないMod
    private int UnsignedMod(int a, int b)
    {
        // Floor-based remainder; for example, a = -1 and b = 3 gives floor(-0.33) = -1, so -1 + 3
        // = 2.
        return a - (int)(Mathf.Floor((float)a / (float)b)) * b;
    }

    // バナーオブジェクト生成
    private GameObject CreateBanner(int index, BannerListDto bannerDto, bool createDotFlag)
    {
        // Copies of the template are placed under the grid and named by their index.
        GameObject bunnerObject = Instantiate(mBannerBase, mBannerGrid);
        bunnerObject.name = index.ToString();

        // NGUI EventDelegate binds the method by name, so the tap parameters are set on its two
        // parameters, which carry the entry's Type and Data.
        EventDelegate onTapHandler = new EventDelegate(this, "OnTapBanner");
        onTapHandler.parameters[0].value = bannerDto.Type;
        onTapHandler.parameters[1].value = bannerDto.Data;

        UIEventTrigger trigger = bunnerObject.GetComponent<UIEventTrigger>();
        trigger.onClick.Add(onTapHandler);

        EventDelegate onPreasHanler = new EventDelegate(this, "OnPressBanner");
        trigger.onPress.Add(onPreasHanler);

        EventDelegate onReleaseHandler = new EventDelegate(this, "OnReleaseBanner");
        trigger.onRelease.Add(onReleaseHandler);


        // Dots are made only for the original entries, so extra copies share the dots of the
        // banners they duplicate.
        if (createDotFlag)
        {
            GameObject dotObject = Instantiate(mDotBase, mDotGrid);
            dotObject.name = index.ToString();
        }

        // The image loads in a coroutine; on arrival the loading marker is hidden, the texture is
        // set and its alpha tween is switched on.
        StartCoroutine(CommonWebRequest.Texture(bannerDto.ImgUrl, (Texture2D texture) =>
        {
            bunnerObject.transform.Find("Loading").gameObject.SetActive(false);
            bunnerObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
            bunnerObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        }));
        return bunnerObject;

    }

    // バナーがタップされた時の処理
    public void OnTapBanner(int action_type, string action_data)
    {
        // Type 7 and any unlisted type do nothing; types 2, 3, 4 and 8 parse the data as an int,
        // and int.Parse throws on text that is not a number.
        switch (action_type)
        {
        case 1: // アプリ内画面遷移
        {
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
                // This key opens the SearchTop scene.
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
                break;
            case "VoteHomeScene":
                // Each vote scene reads its vote id and name from session data, so stale values
                // are deleted and replaced with the current event from HomeDao before loading.
                SessionData.Delete(SessionDataKey.VOTE_ID);
                SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
                SessionData.Set<int>(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                SessionData.Set<string>(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
                break;
            case "VoteOfficeScene":
                SessionData.Delete(SessionDataKey.VOTE_ID);
                SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
                SessionData.Set<int>(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                SessionData.Set<string>(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteOfficeScene));
                break;
            case "VoteRankingScene":
                SessionData.Delete(SessionDataKey.VOTE_ID);
                SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
                SessionData.Set<int>(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                SessionData.Set<string>(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteRankingScene));
                break;
            case "MyRoomScene":
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
                break;
            case "GachaEventListScene":
                SessionData.Set<GachaEventListSceneController.TAB>(SessionDataKey.GACHA_EVENT_LIST_SCENE_DISPLAY_TAB, GachaEventListSceneController.TAB.ACTIVE);
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventListScene));
                break;
            }
            break;
        }
        case 2: // ストーリーへジャンプ
        {
            SessionData.Set<int>(SessionDataKey.STORY_CHAPTER_ID, int.Parse(action_data));
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
            break;
        }
        case 3: // シリーズへジャンプ
        {
            SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, int.Parse(action_data));
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
            break;
        }
        case 4: // ストーリー詳細ポップアップ
        {
            GameObject popup = CommonPopupManager.ShowPopup((GameObject)Resources.Load("Prefabs/Popup/StoryDetailPopup"), null);
            popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(int.Parse(action_data));
            break;
        }
        case 5: // 外部ブラウザ
        {
            // Asks for confirmation first; Yes closes the popup and then opens the URL, and No
            // only closes it.
            MessagePopup.Format format = new MessagePopup.Format();
            format.SetButton(Message.Yes, () =>
            {
                CommonPopupManager.ClosePopup();
                Application.OpenURL(action_data);
            }, Message.No, () =>
            {
                CommonPopupManager.ClosePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, null, 20, format, false, false, "[0e1438]");
            break;
        }
        case 6: // インアプリWebView
        {
            GameObject popup = CommonPopupManager.ShowPopup((GameObject)Resources.Load("Prefabs/Popup/WebViewPopup"), null);
            popup.GetComponent<WebViewPopup>().SetUrl(action_data);
            break;
        }
        case 7: // アプリ内処理
        {
            break;
        }
        case 8: // ガチャページ
        {
            SessionData.Set<int>(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, int.Parse(action_data));
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
            break;
        }
        }
    }

    // バナーが押された時の処理
    public void OnPressBanner()
    {
        // Starts the direction check with zeroed totals from the press position.
        mIsDrag = true;
        mIsCheckScroll = true;
        mTotalX = 0;
        mTotalY = 0;
        mBeforeX = Input.mousePosition.x;
        mBeforeY = Input.mousePosition.y;
        // Stops the slide tween so it no longer moves the grid while the finger controls it.
        mBannerTween.enabled = false;

        // Unlinks this object and every banner from the parent scroll view for the drag; the link
        // is kept in mParentScrollView for OnReleaseBanner. A UIDragScrollView on this object is
        // required.
        UIDragScrollView dragScrollView = GetComponent<UIDragScrollView>();
        mParentScrollView = dragScrollView.scrollView;
        dragScrollView.scrollView = null;
        foreach (GameObject o in mBannerList)
        {
            UIDragScrollView childrenDragScrollView = o.GetComponent<UIDragScrollView>();

            if (childrenDragScrollView != null)
            {
                childrenDragScrollView.scrollView = null;
            }
        }
    }

    // バナーから指が離れた時の処理
    public void OnReleaseBanner()
    {
        mIsDrag = false;
        mIsCheckScroll = false;
        // Restarts the idle timer, so the next auto-advance comes 5.5 seconds after release.
        mBannerTweenTimer = 0f;
        RepositionBanner();

        // Reattaches the scroll view saved in OnPressBanner.
        UIDragScrollView dragScrollView = GetComponent<UIDragScrollView>();
        dragScrollView.scrollView = mParentScrollView;
        foreach (GameObject o in mBannerList)
        {
            UIDragScrollView childrenDragScrollView = o.GetComponent<UIDragScrollView>();

            if (childrenDragScrollView != null)
            {
                childrenDragScrollView.scrollView = mParentScrollView;
            }
        }
    }


    // バナーのセット
    public void setBanner(IList<BannerListDto> bannerList)
    {
        // スクリーンレート取得
        mScreenRate = 854f / Screen.height;

        // The child lookups run before the null and empty checks, so they always happen.
        mViewPanel = transform.Find("ViewPanel");
        mBannerGrid = mViewPanel.transform.Find("BannerGrid");
        mBannerTween = mBannerGrid.GetComponent<TweenPosition>();
        mBannerBase = mBannerGrid.Find("BannerBase").gameObject;

        mDotGrid = mViewPanel.transform.Find("DotGrid");
        mDotBase = mDotGrid.Find("DotBase").gameObject;

        IList<BannerListDto> dto = bannerList;

        // A null list leaves the dot count as it was; an empty list sets it to 0, so the guarded
        // methods and Update's carousel block do nothing.
        if (dto == null)
            return;

        mBannerDotNum = dto.Count;

        if (mBannerDotNum == 0)
            return;

        mBannerList = new List<GameObject>();

        int i = 0;
        // バナーの数だけ作成
        for (int j = 0; j < mBannerDotNum; j++)
        {
            // Banners and dots are numbered 0 to count - 1 here; with two entries, copies numbered
            // 2 and 3 follow, making a strip 860 wide.
            mBannerList.Add(CreateBanner(i, dto[j], true));
            ++i;
        }

        i = 0;
        // 2バナーの時だけ特殊動作のため追加で2枚作製
        if (mBannerDotNum == 2)
        {
            for (int j = 0; j < mBannerDotNum; j++)
            {
                mBannerList.Add(CreateBanner(i + 2, dto[j], false));
                ++i;
            }
        }

        // Moves the templates out of BannerGrid and DotGrid and hides them, so only the numbered
        // copies remain in the grids.
        mBannerBase.transform.parent = mViewPanel.transform;
        mDotBase.transform.parent = mViewPanel.transform;
        mBannerBase.SetActive(false);
        mDotBase.SetActive(false);
        // Lights dot 0 once everything is built.
        ShowFirstBanner();
    }
}
