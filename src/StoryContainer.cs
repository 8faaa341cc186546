/*
 * Builds one home-screen row of story banners and lets the user scroll that row sideways inside a
 * vertically scrolling parent. SetHomeBanner picks the banner data, either from the passed list or
 * from saved recommendation ids. It then clones the banner prefab once per valid story through
 * CreateBanner3 and wires the header, the "See More" label and the anchors. When there are more
 * than three banners, OnPressBanner starts a drag and Update moves the grid horizontally, or hands
 * the gesture back to the parent if the finger moves vertically first. OnReleaseBanner snaps the
 * grid to a cell through PlayBannerMoveAnimation and restores the parent scroll view.
 */
using System.Collections.Generic;
using UnityEngine;

// 今回対象外のタグ上部のあのバナー一列横スクロールのやつ

public class StoryContainer : IHomeBanner
{
    [SerializeField]
    private GameObject mStoryBannerBase;    //Prefabが設定される

    /// <summary>
    /// True while horizontal moves from Update should be applied to bGrid; OnPressBanner sets it
    /// false when the row has three or fewer banners.
    /// </summary>
    bool mIsDrag = false;       // スクロールバーハンドル.
    /// <summary>
    /// True between the press and the moment Update decides whether the gesture is horizontal or
    /// vertical.
    /// </summary>
    bool mIsCheckScroll = false;

    float mBeforeX = 0.0f;       // 前回のマウスの座標.
    float mBeforeY = 0.0f;       // 前回のマウスの座標.
    
    /// <summary>
    /// Accumulated scaled movement since the press, compared with the 10-unit direction threshold
    /// in Update.
    /// </summary>
    float mTotalX = 0.0f;        // 初回地点からの移動量を判定する用
    float mTotalY = 0.0f;        // 初回地点からの移動量を判定する用

    /// <summary>
    /// Screen pixels are multiplied by this to get UI units. For example, on a 1708-pixel-tall
    /// screen the rate is 0.5, so a 20-pixel move counts as 10.
    /// </summary>
    float mScreenRate = 1.0f;    //解像度から出した比率
    
    UIScrollView mParentScrollView;

    /// <summary>
    /// Non-null only between OnPressBanner and the end of a drag; Update does nothing while it is
    /// null.
    /// </summary>
    GameObject currentScrollObj;
    Transform bGrid;

    /// <summary>
    /// Right and left limits of the grid's local x. mStartX is the resting position and mEndX the
    /// most negative position allowed.
    /// </summary>
    float mStartX;
    float mEndX;

    TweenPosition mBannerTween;

    /// <summary>
    /// The snap step used in OnReleaseBanner is this value minus 8, that is 152 units.
    /// </summary>
    const float BANNER_CELL = 160f;
    const float BANNER_SCROLL_INTERVAL = 5.5f;

    float tapStartX; // スクロール開始地点

    /// <summary>
    /// Banners beyond this count are not created, though the full list is still passed to the See
    /// More popup.
    /// </summary>
    private const int MaxDisplayCount = 6;   //マスタに入っている数が多いため、強制的に上限を設ける

    /// <summary>
    /// Awake
    /// </summary>
    void Awake()
    {
        //解像度の比率を算出する
        mScreenRate = 854f / Screen.height;
        // Default parent scroll view; OnPressBanner replaces it with the one the pressed panel
        // points to.
        mParentScrollView = GameObject.Find("UIRoot/MainCamera/ScrollPanel").GetComponent<UIScrollView>();
    }

    private void Update()
    {
        if(currentScrollObj == null) return;

        // The delta is computed and mBeforeX updated every frame, even while direction is
        // undecided, so mTotalX keeps growing from the press point.
        float moveX = (Input.mousePosition.x - this.mBeforeX) * this.mScreenRate;     //X座標の移動量
        mBeforeX = Input.mousePosition.x;
        mTotalX += moveX;

        // Direction lock: whichever axis first reaches 10 units wins. X is checked first, so a
        // move of 12 in X and 15 in Y in the same frame counts as horizontal. A move of 4 in X and
        // 12 in Y ends the banner drag and leaves the gesture to the parent.
        if (mIsCheckScroll)
        {
            float moveY = (Input.mousePosition.y - this.mBeforeY) * this.mScreenRate;     //Y座標の移動量
            mBeforeY = Input.mousePosition.y;
            mTotalY += moveY;

            // 上下に動いてたらクロススクロールさせる
            if (UnityEngine.Mathf.Abs(mTotalX) >= 10f)
            {
                mIsCheckScroll = false;
            }
            else if(UnityEngine.Mathf.Abs(mTotalY) >= 10f)
            {
                mIsDrag = false;
                mIsCheckScroll = false;
                // Releasing here snaps the row and gives the drag back to the parent scroll view,
                // which then handles the vertical gesture.
                OnReleaseBanner(currentScrollObj);
                return;
            }
            else
            {
                return;
            }
        }

        if (mIsDrag == true)
        {
            // The parent is disabled so vertical scrolling does not move together with the
            // horizontal drag.
            mParentScrollView.enabled = false;
            // The move is applied only while the current x lies within [mEndX, mStartX]; the new
            // position itself is not clamped.
            if(bGrid.localPosition.x >= mEndX && bGrid.localPosition.x <= mStartX)
            {
                bGrid.localPosition
                    = new Vector3(bGrid.localPosition.x + moveX, bGrid.localPosition.y, bGrid.localPosition.z);
            }
        }
    }

    /// <summary>
    /// HomeSceneControllerにより親ノードからインスタンスが作られた際に呼ばれるメソッド
    /// CSVからDBが起動された構造体(MHomeLayoutリスト)を受け取り、そのデータに基づいて
    /// HomeSceneのLayoutをCSV先導で構築する
    /// </summary>
    /// <param name="bannerList">バナー構造体リスト</param>
    public void SetHomeBanner(int layoutId, int layoutType, string displayLabel, string name, int popupId, 
        string IconImageUrl, IList<MHomeLayoutBannerDto> bannerList)
    {

        // The table holds both the banner panel and the template BannerBase that gets cloned.
        var layoutTable = this.transform.Find("StoryBannerTable").gameObject;

        //タイトルラベルを設定する
        if (displayLabel != string.Empty)
        {
            this.transform.Find("ContentHeader/Label").GetComponent<UILabel>().text = displayLabel;
        }
        else
        {
            this.transform.Find("ContentHeader").gameObject.SetActive(false);
        }

        //アイコン設定
        if(IconImageUrl != string.Empty)
        {
            this.transform.Find("ContentHeader/Icon").gameObject.AddComponent<UITexture>();
            this.transform.Find("ContentHeader/Icon").gameObject.AddComponent<LazyLoadTexture>().SetUrl(
            IconImageUrl, (Texture2D Icon) =>
            {
                this.transform.Find("ContentHeader/Icon").GetComponent<UITexture>().mainTexture = Icon;
            });
            this.transform.Find("ContentHeader/Icon").GetComponent<UITexture>().width = 22;
            this.transform.Find("ContentHeader/Icon").GetComponent<UITexture>().height = 22;
            this.transform.Find("ContentHeader/Icon").GetComponent<UISprite>().enabled = false;
        }

        // おすすめの場合商品の元データが取れない
        // 代入してItem毎に元データを取得する処理
        // おすすめではgstoryIDが配列で入る 後はベース構成と同じ
        IList<MHomeLayoutBannerDto> homeLayoutBannerList = new List<MHomeLayoutBannerDto>();

        // For the "Recommend" row, bannerList is ignored and DTOs are built from story ids saved
        // in prefs, with every other field set to 0.
        if (name == "Recommend")
        {
            var homeLayoutBannerRef = new List<int>();
            homeLayoutBannerRef = PrefsCustomData.Get("RECCOMEND_DATA");
            // With no saved ids, the prefab reference and the banner panel are destroyed, and an
            // empty list is used so the later code still runs.
            if (homeLayoutBannerRef == null || homeLayoutBannerRef.Count == 0)
            {
                Destroy(mStoryBannerBase);
                Destroy(layoutTable.transform.Find("BannerPanel").gameObject);
                if (homeLayoutBannerRef == null)
                {
                    homeLayoutBannerRef = new List<int>();
                }
            }
            // The saved list is reversed in place before the DTOs are built, so banners appear in
            // the reverse of the stored order.
            homeLayoutBannerRef.Reverse();
            foreach (var id in homeLayoutBannerRef)
            {
                var dict = new Dictionary<string, System.Object>();
                dict.Add("hlid", 0);
                dict.Add("tid", 0);
                dict.Add("gsid", id);
                dict.Add("sort", 0);

                homeLayoutBannerList.Add(new MHomeLayoutBannerDto(dict));
            }
        }
        else
        {
            homeLayoutBannerList = bannerList;
        }

        // Reached when the caller passes a null bannerList outside the Recommend case.
        if (homeLayoutBannerList == null)
        {
            Debug.LogError("homeLayoutBannerList is null");
            return;
        }

        //masterデータからバナーを生成する
        int bannerIndex = 0;

        int showCount = 3;
        bool isCenter = false;

        // Centering uses the count of the whole list, before stories missing from the master data
        // are skipped.
        if (homeLayoutBannerList.Count <= showCount)
        {
            //　バナー数が少ないときは中央に寄せる
            isCenter = true;
        }

        foreach (var homeLayoutBanner in homeLayoutBannerList)
        {
            // A banner is skipped if its story or that story's title is missing from the master
            // data; only created banners count toward MaxDisplayCount.
            if (MasterDao.MGstoryDao.GetDto(homeLayoutBanner.GstoryId) == null)
            {
                continue;
            }

            if(MasterDao.MTitleDao.GetDto(MasterDao.MGstoryDao.GetDto(homeLayoutBanner.GstoryId).TitleId) == null)
            {
                continue;
            }

            if(bannerIndex >= MaxDisplayCount)
            {
                break;
            }

            CreateBanner3(bannerIndex, homeLayoutBanner, layoutTable, isCenter);
            bannerIndex++;
        }

        //不要になったPrefabを削除
        var destroyBanner = layoutTable.transform.Find("BannerPanel/BannerGridPanel/BannerGrid/BannerBase").gameObject;
        // The template is moved out of the grid and hidden, so it neither shows as a banner nor
        // counts as a grid child in OnPressBanner.
        destroyBanner.transform.parent = this.transform;
        destroyBanner.SetActive(false);

        // With no banners created, the See More wiring and anchoring below are skipped.
        if(bannerIndex <= 0)
        {
            return;
        }

        //「See More」へ遷移する
        GameObject labelObject = this.transform.Find("MoreStory/Label").gameObject;

        // EventDelegate binds by method name, so the four parameter slots must match the order of
        // ShowPopupSeeMore's signature.
        var tap = new EventDelegate(this, "ShowPopupSeeMore");
        tap.parameters[0].value = layoutType;
        tap.parameters[1].value = layoutId;
        tap.parameters[2].value = homeLayoutBannerList;
        tap.parameters[3].value = popupId;

        UIEventTrigger labelEventTrigger = labelObject.GetComponent<UIEventTrigger>();
        labelEventTrigger.onClick.Add(tap);

        // The label is wired whenever at least one banner exists, but it is shown only when the
        // list has more than three entries.
        if (homeLayoutBannerList.Count > showCount)
        {
            this.transform.Find("MoreStory").gameObject.SetActive(true);
        }

        var widget = this.transform.GetComponent<UIWidget>();

        // Both edges are anchored to the horizontal center of the parent UITable with no offset.
        widget.leftAnchor.target = this.gameObject.GetComponentInParent<UITable>().transform;
        widget.leftAnchor.relative = 0.5f;
        widget.leftAnchor.absolute = 0;

        widget.rightAnchor.target = this.gameObject.GetComponentInParent<UITable>().transform;
        widget.rightAnchor.relative = 0.5f;
        widget.rightAnchor.absolute = 0;

        widget.ResetAnchors();
        widget.UpdateAnchors();
    }

    /// <summary>
    /// バナー3
    /// スクロールあり、夢、主人、名前、タイトルロゴ、シャドーぼかし、左上のタイトル名、new
    /// </summary>
    /// <param name="homeLayoutBannerDto">バナー1つ</param>
    /// <param name="layoutTable">バナー3</param>
    void CreateBanner3(int index, MHomeLayoutBannerDto homeLayoutBannerDto, GameObject layoutTable, bool isCenter)
    {
        // タイトル情報、画像などは現状storyidに紐づいてるので使えない
        // 一度gstroyデータを引っ張ってくる
        int gstoryId = homeLayoutBannerDto.GstoryId;
        // The story record is looked up again here; SetHomeBanner has already skipped stories
        // whose story or title record is missing.
        int titleId = MasterDao.MGstoryDao.GetDto(gstoryId).TitleId;

        // gstroyデータから引ってきた画像urlやタイトル名などを入れる
        string bannerImgUrl = MasterDao.MGstoryDao.GetDto(gstoryId).ImgUrl;
        string titleLogoImgUrl = MasterDao.MTitleDao.GetDto(titleId).ImgUrl;
        string storyName = MasterDao.MGstoryDao.GetDto(gstoryId).Name;
        Color bgColor = MasterDao.MTitleDao.GetDto(titleId).BgColor1;
        Color nameColor = GetColor("#0E143AFF");
        bool underline = MasterDao.MGstoryDao.GetDto(gstoryId).NewStoryFlag;                // 下線必要ならtrue

        var storyBanner3Table = layoutTable.transform.Find("BannerPanel").gameObject;
        storyBanner3Table.SetActive(true);

        var bannerGrid = layoutTable.transform.Find("BannerPanel/BannerGridPanel/BannerGrid");

        // 数が少なかったら中央寄せ,UIGridをCenterに変更
        if (isCenter)
        {
            // When centered, the grid is reset to the origin with a Center pivot, and
            // press/release scrolling is not wired below.
            bannerGrid.localPosition = Vector3.zero;
            bannerGrid.GetComponent<UIGrid>().pivot = UIWidget.Pivot.Center;
        }

        // 元データをもとにバナーに設定する値に置き換えて生成
        GameObject bunnerObject3 = Instantiate(mStoryBannerBase, bannerGrid);
        // Clones are named by their one-based position as two digits: index 0 becomes "01".
        bunnerObject3.name = (index + 1).ToString("00");

        var storyNameLabel = bunnerObject3.transform.Find("Story").GetComponent<UILabel>();
        storyNameLabel.text = storyName;
        storyNameLabel.color = nameColor;
        storyNameLabel.effectColor = nameColor;

        // The "new" band is shown only when the story's NewStoryFlag is set.
        bunnerObject3.transform.Find("NewBand").gameObject.SetActive(underline);
        
        // タッピング検出からショートシップ情報を検出
        var tap = new EventDelegate(this, "ShowPopupStoryDetail");
        // The story id is bound now, so each banner's click opens its own story.
        tap.parameters[0].value = gstoryId;
        UIEventTrigger bannerEventTrigger = bunnerObject3.GetComponent<UIEventTrigger>();
        bannerEventTrigger.onClick.Add(tap);

        if (!isCenter)
        {
            //Scroll用のイベント設定
            var pressTap = new EventDelegate(this, "OnPressBanner");
            // Press and release receive the BannerGridPanel object, whose BannerGrid child is the
            // transform that gets dragged.
            pressTap.parameters[0].value = layoutTable.transform.Find("BannerPanel/BannerGridPanel").gameObject;
            bannerEventTrigger.onPress.Add(pressTap);
            var releaseTap = new EventDelegate(this, "OnReleaseBanner");
            releaseTap.parameters[0].value = layoutTable.transform.Find("BannerPanel/BannerGridPanel").gameObject;
            bannerEventTrigger.onRelease.Add(releaseTap);
        }

        //バナー画像の取得
        bunnerObject3.AddComponent<LazyLoadTexture>().SetUrl(bannerImgUrl, (Texture2D texture) =>
        {
            // The loading indicator is hidden and the fade-in tween started only after the image
            // has arrived.
            bunnerObject3.transform.Find("Loading").gameObject.SetActive(false);
            bunnerObject3.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;

            var bannerTween = bunnerObject3.transform.Find("Texture").GetComponent<TweenAlpha>();
            bannerTween.enabled = true;
        });

        //タイトルロゴの取得
        bunnerObject3.AddComponent<LazyLoadTexture>().SetUrl(titleLogoImgUrl, (Texture2D texture) =>
        {
            bunnerObject3.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
        });

        var shadow = bunnerObject3.transform.Find("Shadow").gameObject;
        shadow.GetComponent<UISprite>().color = bgColor;

        // HomeLayoutBannerItem is attached to every banner; ShowPopupStoryDetail reads it back
        // from the clicked object.
        var script =bunnerObject3.AddComponent<HomeLayoutBannerItem>();
        script.Init(homeLayoutBannerDto, this, HomeSceneController.E_HomeLayoutType.storyLayoutType);
    }

    /// <summary>
    /// ショートストーリー詳細ポップアップを表示する
    /// </summary>
    public void ShowPopupStoryDetail(int gstoryId)
    {
        //タップジョイ対応
        Debug.Log("CLICK.STORYID:" + gstoryId);
        // UIEventTrigger.current is read here, so this method expects to be called from a
        // trigger's click event.
        HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());

        //ショートストーリー詳細ポップアップを表示する
        var resource = Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup");
        var popup = CommonPopupManager.ShowPopup(resource, null);

        //ディテールを開く処理に変更
        popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gstoryId);
    }

    /// <summary>
    /// SeeMorePopup
    /// </summary>
    public void ShowPopupSeeMore(int layoutType, int layoutId, IList<MHomeLayoutBannerDto> homeLayoutBannerList, int popupId)
    {
        // The list passed in is the full one, including entries beyond MaxDisplayCount and stories
        // skipped for missing master data.
        Debug.Log("CLICK.SEEMORE.layoutType:" + layoutType);

        var resource = Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup");
        var popup = CommonPopupManager.ShowPopup(resource, null);

        // SeeMorePopupで次のページを受けとるとき見える順番とかを受け渡すのがめんどくさかったので
        // 初回生成時にBannerItem毎に検索できるようにしてそれで次ページを見えるようにした
        popup.GetComponent<SeeMorePopup>().ShowSeeMorePopup(layoutType, layoutId, homeLayoutBannerList, popupId, string.Empty);
    }

    /// <summary>
    /// Starts tracking for Update by setting currentScrollObj and resetting totals and the previous
    /// mouse position to the press point.
    /// </summary>
    public void OnPressBanner(GameObject dragScrollObj)
    {
        var dragScroll = dragScrollObj.transform.Find("BannerGrid");

        currentScrollObj = dragScrollObj;

        bGrid = currentScrollObj.transform.Find("BannerGrid");
        mBannerTween = bGrid.GetComponent<TweenPosition>();

        mIsDrag = true;
        mIsCheckScroll = true;
        mTotalX = 0f;
        mTotalY = 0f;
        mBeforeX = Input.mousePosition.x;
        mBeforeY = Input.mousePosition.y;

        tapStartX = Input.mousePosition.x;

        // The panel's scroll view target is saved and cleared, and each banner is pointed at the
        // saved parent instead.
        mParentScrollView = dragScrollObj.GetComponent<UIDragScrollView>().scrollView;
        dragScrollObj.GetComponent<UIDragScrollView>().scrollView = null;

        foreach (Transform banner in dragScroll)
        {
            var item = banner.GetComponent<UIDragScrollView>();
            item.scrollView = this.mParentScrollView;
        }

        // mStartX is the resting x of the first cell.
        var monitorOffset = 166.5f;
        mStartX = -monitorOffset;

        if(dragScroll.childCount > 3)
        {
            // For example, with 6 banners and a cellWidth of 152, mEndX = -(6-2)*152 = -608.
            mEndX = (dragScroll.childCount - 2) * dragScroll.GetComponent<UIGrid>().cellWidth * -1;
        }
        else
        {
            mEndX = mStartX;
        }

        // With three or fewer banners the limits coincide and dragging stays off, but Update still
        // runs the vertical check.
        if(dragScroll.childCount <= 3)
        {
            mIsDrag = false;
        }
    }

    public void OnReleaseBanner(GameObject dragScrollObj)
    {
        if(dragScrollObj == null)
        {
            return;
        }

        currentScrollObj = dragScrollObj;

        bGrid = currentScrollObj.transform.Find("BannerGrid");
        // The current cell index is the number of whole 152-unit steps moved left. For example, x
        // = -400 gives floor(2.63) = 2.
        var pos = Mathf.FloorToInt(bGrid.localPosition.x / -(BANNER_CELL - 8));
        var toPositionX = 0.0f;

        // Comparing raw mouse x with the press point picks the snap direction. In the x = -400
        // example, ending right of the start gives -166 - 152*1 = -318; otherwise the target is
        // -166 - 152*2 = -470.
        if(tapStartX < Input.mousePosition.x)
        {
            toPositionX =  -166 + ((BANNER_CELL-8) * (pos-1) * -1);
        }
        else
        {
           toPositionX = -166 + ((BANNER_CELL - 8) * pos * -1);
        }

        // The target is clamped into [mEndX, mStartX].
        if (toPositionX < mEndX)
        {
            toPositionX = this.mEndX;
        }
        else if (toPositionX > mStartX)
        {
            toPositionX = this.mStartX;
        }

        var dragScroll = dragScrollObj.transform.Find("BannerGrid");
        // Each banner, and the panel below, is pointed back at the saved parent scroll view, which
        // is re-enabled.
        foreach (Transform banner in dragScroll)
        {
            var item = banner.GetComponent<UIDragScrollView>();
            item.scrollView = this.mParentScrollView;
            item.scrollView.enabled = true;
        }
        dragScrollObj.GetComponent<UIDragScrollView>().scrollView = this.mParentScrollView;
        // The tap distance is in raw pixels, not scaled by mScreenRate; moves of 10 pixels or less
        // do not animate.
        var disX = Mathf.Abs(tapStartX - Input.mousePosition.x);

        if (disX > 10)
        {
            PlayBannerMoveAnimation(toPositionX, 0.2f);
        }
        else
        {
            mParentScrollView.enabled = true;
        }
        mIsDrag = false;
        mIsCheckScroll = false;
    }

    // 横ドラッグスクロールのアニメーション設定
    void PlayBannerMoveAnimation(float toPositionX, float animDuration)
    {
        // mBannerTween is the grid's TweenPosition, fetched in OnPressBanner, so this runs only
        // after a press.
        mBannerTween.duration = animDuration;
        mBannerTween.from = bGrid.localPosition;
        mBannerTween.to = new Vector3(toPositionX, bGrid.localPosition.y, bGrid.localPosition.z);
        mBannerTween.ResetToBeginning();
        mBannerTween.PlayForward();

        // Clearing these stops Update from moving the grid while the tween runs.
        currentScrollObj = null;
        bGrid = null;
    }

    Color GetColor(string colorCode)
    {
        var rgba = new Color();
        // The success result of the parse is not checked; the method returns whatever value was
        // written to rgba.
        ColorUtility.TryParseHtmlString(colorCode, out rgba);
        return rgba;
    }
}
