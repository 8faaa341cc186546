/*
 * Shows a title's purchased stories as a scrolling grid of buttons that is filled 36 rows at a
 * time from BookshelfPurchasedDao. ShowPopup reads the saved sort, offset and scroll value from
 * SessionData, then either rebuilds the earlier pages or fetches the first page. Each fetch runs
 * BookshelfPurchasedDao.Using, reads PurchaseStoryList and passes it to SetStoryList, which clones
 * one button per story and repositions the grid. Scrolling is driven by MoreStart: a drag sets
 * dragStart, Update counts frames with the bar at the end, and readMore then fetches the next
 * page. Tapping a story saves the offset and bar value so the next ShowPopup can restore the view.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// 本棚ポップアップ
/// </summary>
public class BookshelfPopup : MonoBehaviour
{
    /// <summary>
    /// スクロールステータス
    /// </summary>

    public enum SCROLL_STATUS
    {
        /// <summary>
        /// MoreStart cycles none, dragStart, displaying, displayFinish and back to none; a page is
        /// fetched only from dragStart.
        /// </summary>
        none,
        dragStart,
        apiStart,
        apiComplete,
        displayStart,
        displaying,
        displayFinish
    }

    /// <summary>
    /// ソートタイプ
    /// </summary>
    public enum SORT
    {
        /// <summary>
        /// Cast to int, these are sent as sort_type and stored under BOOKSHELF_SELECT_STORY_SORT,
        /// so RELEASE is 0 and GET_DATE is 1.
        /// </summary>
        RELEASE,
        GET_DATE
    }


    /// <summary>
    /// スクロールパネル
    /// </summary> 
    [SerializeField]
    private Transform scrollPanel;

    /// <summary>
    /// スクロールビュー
    /// </summary>
    private UIScrollView scrollView;

    /// <summary>
    /// スクロールバー
    /// </summary>
    private UIScrollBar scrollBar;

    /// <summary>
    /// グリッドオブジェクト
    /// </summary>
    private Transform grid;

    /// <summary>
    /// ソートプルダウンベース
    /// </summary>
    private Transform sortPullDownBase;

    /// <summary>
    /// タイトル背景カラー
    /// </summary>
    private Color titleBgColor;

    /// <summary>
    /// タイトル文字カラー
    /// </summary>
    private Color titleChColor;


    /// <summary>
    /// 購入ストーリーリスト
    /// </summary>
    private IList<BookshelfDto> storyList;

    /// <summary>
    /// ソート種別
    /// </summary>
    private SORT currentSort = SORT.RELEASE;

    /// <summary>
    /// 選択中タイトルID
    /// </summary>
    private int selectedTitleId;

    /// <summary>
    ///シーン遷移スイッチ
    /// </summary>
    private bool isSceneLoadingFlag = false;
    /// <summary>
    /// Makes the first Update run once, clearing isSceneLoadingFlag so pulldown changes made during
    /// ShowPopup are ignored.
    /// </summary>
    private bool isUpdateFrameCall = false;

    /// <summary>
    /// スクロール読み込みステータス
    /// </summary>
    private SCROLL_STATUS moreStart = SCROLL_STATUS.none;
    /// <summary>
    /// Setting none also zeroes the drag frame counter, so each new drag must again wait more than
    /// ScrollMoreReadDelay frames at the bottom.
    /// </summary>
    public SCROLL_STATUS MoreStart
    {
        get { return this.moreStart; }
        set
        {
            if (value == SCROLL_STATUS.none)
            {
                this._dragvalueCount = 0;
            }

            this.moreStart = value;
        }
    }

    /// <summary>
    /// スクロール開始したら、ドラッグチェックフレーム数でAPI呼びだす。苦肉の策です。
    /// </summary>
    private const int ScrollMoreReadDelay = 20;

    /// <summary>
    /// ドラッグチェック用カウンター
    /// </summary>
    private int _dragvalueCount = 0;

    /// <summary>
    /// 限度
    /// </summary>
    int limitOffset = 0;
    /// <summary>
    /// Set once a fetch returns null or no rows; readMore then stops fetching until a sort change
    /// clears it.
    /// </summary>
    bool _isOver = false;

    /// <summary>
    /// Lets Update apply the restored scroll value once the restored list is in place.
    /// </summary>
    bool isSetStatusOk = false;
    bool isSetScrollValue = false;

    /// <summary>
    /// Update applies this only when it is above 0, so a saved value of 0 is never reapplied.
    /// </summary>
    float previousScrollValue = 0;

    /// <summary>
    /// The early return for an unknown title happens after the loading flag and the open flag are
    /// set, so no handlers are bound and nothing loads.
    /// </summary>
    public void ShowPopup(int titleId)
    {

        isSceneLoadingFlag = true;

        // 一回目の読み込みです。
        SessionData.Set<bool>(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, false);
        // If the title lookup fails, the popup is left empty.
        var mtitleDto = MasterDao.MTitleDao.GetDto(titleId);
        if (mtitleDto == null)
        {
            return;
        }

        // The saved sort is read before SetPopupList so the pulldown shows the matching label; a
        // missing key gives 0, which is RELEASE.
        this.currentSort = (SORT)Enum.ToObject(typeof(SORT), SessionData.Get<int>(SessionDataKey.BOOKSHELF_SELECT_STORY_SORT, 0));
        this.selectedTitleId = titleId;
        grid = this.scrollPanel.Find("StoryGrid");
        this.sortPullDownBase = transform.Find("SortPullDownBase/SortPullDown");
        EventDelegate.Add(this.sortPullDownBase.GetComponent<UIPopupList>().onChange, OnChangePullDown);
        // This can fire OnChangePullDown, which returns at once because isSceneLoadingFlag is
        // already true.
        this.SetPopupList();

        // タイトル情報
        transform.Find("TitleLabel").GetComponent<UILabel>().text = mtitleDto.Name;
        this.titleBgColor = mtitleDto.BgColor1;
        this.titleChColor = mtitleDto.TextColor1;
        scrollView = this.scrollPanel.GetComponent<UIScrollView>();
        scrollBar = transform.Find("ScrollBar").GetComponent<UIScrollBar>();
        // These callbacks drive the MoreStart state used by Update and readMore.
        scrollView.onDragStarted = OnDragStarted;
        scrollView.onDragFinished = OnDragFinished;
        scrollView.onStoppedMoving = OnStoppedMoving;
        scrollView.ResetPosition();

        // セッションデータの初期化
        var tmpLimit = SessionData.Get<int>(SessionDataKey.BOOKSHELF_LIMIT_OFFSET);
        var tmpValue = SessionData.Get<float>(SessionDataKey.BOOKSHELF_POPUP_SCROLL_BAR_VALUE);
        // The offset is kept only when above 0, so StartRedisplayTask rebuilds at least one page
        // from offset 0.
        if (tmpLimit > 0)
        {
            this.limitOffset = tmpLimit;
        }
        // Either a saved offset or a saved scroll value triggers a restore; for example, offset 0
        // with value 0.4 still goes to Redisplay.
        if (tmpLimit > 0 || tmpValue > 0)
        {

            this.Redisplay(tmpLimit, tmpValue);
        }
        else
        {
            // 初期読込み処理
            StartCoroutine(this.StartTask());
        }
    }
    /// <summary>
    /// Rebuilds the list after returning from a story, using the DAO's stock data when it has rows
    /// and refetching every page otherwise.
    /// </summary>
    private void Redisplay(int previousLimitOffset, float previousScrollBarValue)
    {
        // Both keys are deleted first, so the saved state is used only once and a later ShowPopup
        // without a new tap starts fresh.
        SessionData.Delete(SessionDataKey.BOOKSHELF_LIMIT_OFFSET);
        SessionData.Delete(SessionDataKey.BOOKSHELF_POPUP_SCROLL_BAR_VALUE);

        // 在庫のデータを再取得するよ
        var tmpStockStoryDto = BookshelfPurchasedDao.GetPreviousStockData(this.selectedTitleId, (int)this.currentSort, previousLimitOffset);
        // With stock data, the list and scroll value are restored at once without any request.
        if (tmpStockStoryDto != null && tmpStockStoryDto.Count > 0)
        {
            // 在庫更新があったら表示する
            this.SetStoryList(tmpStockStoryDto, this.selectedTitleId);
            this.scrollBar.value = previousScrollBarValue;
            this.scrollView.ResetPosition();
            this.previousScrollValue = previousScrollBarValue;
            this.isSetStatusOk = true;
        }
        else
        {
            // Without stock data, every page up to the saved offset is fetched again.
            base.StartCoroutine(this.StartRedisplayTask(previousScrollBarValue));
        }


    }

    private IEnumerator StartRedisplayTask(float barValue)
    {
        // Page count is offset / 36 + 1; for a saved offset of 72 this fetches three pages, at
        // offsets 0, 36 and 72.
        int tmpLoopCount = this.limitOffset / 36;
        tmpLoopCount += 1;
        for (int i = 0; i < tmpLoopCount; i++)
        {
            //API送り値
            int offset = 36 * i;
            Dictionary<string, object> sendDic = new Dictionary<string, object>();
            sendDic.Add("m_title_id", selectedTitleId);
            sendDic.Add("offset", offset);
            sendDic.Add("row_count", 36);
            sendDic.Add("sort_type", (int)this.currentSort);

            // Each request waits for the previous one, so pages are appended in order.
            yield return base.StartCoroutine(BookshelfPurchasedDao.Using(sendDic));

            var reviewedSearchResult = BookshelfPurchasedDao.PurchaseStoryList;
            if (reviewedSearchResult != null && reviewedSearchResult.Count > 0)
            {
                //リストセット
                SetStoryList(reviewedSearchResult, this.selectedTitleId);
            }
            else
            {
                // An empty page does not stop the loop; later pages are still requested.
                _isOver = true;
            }

        }

        // The bar value is set only after all pages are added, because the content length sets
        // where a value lands.
        this.scrollBar.value = barValue;
        this.scrollView.ResetPosition();
        this.previousScrollValue = barValue;
        this.isSetStatusOk = true;
    }

    /// <summary>
    /// Fetches the first page at the current limitOffset when there is no saved state to restore.
    /// </summary>
    private IEnumerator StartTask()
    {
        //API送り値
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("m_title_id", this.selectedTitleId);
        // limitOffset is still 0 here, since this path is taken only when no saved offset above 0
        // exists.
        sendDic.Add("offset", this.limitOffset);
        sendDic.Add("row_count", 36);
        sendDic.Add("sort_type", (int)this.currentSort);

        yield return this.StartCoroutine(BookshelfPurchasedDao.Using(sendDic));

        // データ取得できているか
        var list = BookshelfPurchasedDao.PurchaseStoryList;

        // コルーチンで送ったのでAPIからのレスポンスが返ってくるまで待ってる！
        if (list != null && list.Count > 0)
        {
            this.SetStoryList(list, this.selectedTitleId);
        }
        else
        {
            // No rows means there is nothing further to load, so later drags finish without a
            // request.
            _isOver = true;
        }

    }

    /// <summary>
    /// ストーリーリスト設定
    /// </summary>
    /// <param name="list"></param>
    /// <param name="titleId"></param>
    public void SetStoryList(IList<BookshelfDto> list, int titleId)
    {
        // Only the latest page is kept in storyList; the buttons from earlier pages stay in the
        // grid.
        this.storyList = list;

        // ストーリー分
        foreach (var item in this.storyList)
        {
            // Stories missing from the master data are skipped by CreateStoryButton.
            this.CreateStoryButton(MasterDao.MGstoryDao.GetDto(item.StoryId));
        }

        // Repositions after every page so the new buttons are laid out beside the existing ones.
        this.GridSort();
    }

    /// <summary>
    /// ストーリーボタン生成
    /// </summary>
    /// <param name="storyDto"></param>
    private void CreateStoryButton(MGstoryDto storyDto)
    {
        // A missing master entry adds no button.
        if (storyDto == null)
        {
            return;
        }

        // オブジェクト生成
        var baseObject = scrollPanel.Find("StoryButtonBase").gameObject;
        // Clones the hidden StoryButtonBase template into the grid; the clone is activated below.
        var storyObject = GameObject.Instantiate(baseObject, this.grid) as GameObject;
        bool newStoryFlag = storyDto.NewStoryFlag;
        // Each button is named by its story ID.
        storyObject.name = storyDto.GstoryId.ToString();
        storyObject.transform.localScale = new Vector3(1, 1, 1);
        storyObject.SetActive(true);

        // コメントラベル
        UILabel storyLabel = storyObject.transform.Find("Label").GetComponent<UILabel>();
        storyLabel.text = storyDto.Name;
        storyLabel.color = titleChColor;

        // グラデーション
        Transform gradation = storyObject.transform.Find("GradationSprite");
        gradation.GetComponent<UISprite>().color = titleBgColor;

        // 帯
        var bandObject = storyObject.transform.Find("NewBand").gameObject;
        bandObject.SetActive(newStoryFlag);

        // ボタン（ボタンのクリック時にポップアップを開く）
        var eventDelegate = new EventDelegate(this, "OnTapStory");
        // The story ID is bound as the argument of OnTapStory, so each button reports its own
        // story.
        eventDelegate.parameters[0].value = storyDto.GstoryId;
        UIEventTrigger eventTrigger = storyObject.transform.Find("Button").GetComponent<UIEventTrigger>();
        eventTrigger.onClick.Add(eventDelegate);

        // 画像
        var lazyLoadTexture = storyObject.AddComponent<LazyLoadTexture>();
        // The image loads in the background; when it arrives, the loading marker is hidden and the
        // texture fades in.
        lazyLoadTexture.SetUrl(storyDto.ImgUrl, (texture) =>
            {
                storyObject.transform.Find("Texture/Loading").gameObject.SetActive(false);
                storyObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
                storyObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
            }
        );
    }

    /// <summary>
    /// ストーリーボタン（以下のタップ動作）
    /// </summary>
    /// <param name="storyId">ストーリーID</param>
    public void OnTapStory(int storyId)
    {
        // These session values let the reopened popup show the story detail and return to this
        // list.
        SessionData.Set<int>(SessionDataKey.BOOKSHELF_SELECT_STORY_ID, storyId);
        SessionData.Set<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, true);
        SessionData.Set<bool>(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, true);
        // Offset and bar value are what ShowPopup reads to choose Redisplay over StartTask.
        SessionData.Set<int>(SessionDataKey.BOOKSHELF_LIMIT_OFFSET, this.limitOffset);
        SessionData.Set<float>(SessionDataKey.BOOKSHELF_POPUP_SCROLL_BAR_VALUE, scrollBar.value);
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// ソートプルダウンリストの表示初期化
    /// </summary>
    private void SetPopupList()
    {
        var popupList = this.sortPullDownBase.GetComponent<UIPopupList>();
        popupList.Clear();
        string tmpLabel = string.Empty;

        popupList.AddItem(Message.ReleaseSelectLabel);
        popupList.AddItem(Message.PurchasedSelectLabel);
        // The label is chosen from the current sort so the pulldown matches the order of the list.
        if (this.currentSort == SORT.RELEASE)
        {
            tmpLabel = Message.ReleaseSelectLabel;
        }
        else
        {
            tmpLabel = Message.PurchasedSelectLabel;
        }
        // The true argument asks the popup list to report the change, which OnChangePullDown
        // ignores during setup.
        popupList.Set(tmpLabel, true);
    }

    /// <summary>
    /// プルダウン変更時コール
    /// </summary>
    public void OnChangePullDown()
    {
        // Ignores changes raised before the first Update, such as the one from SetPopupList.
        if (this.isSceneLoadingFlag)
        {
            return;
        }
        // An empty value is ignored, leaving the list unchanged.
        if (UIPopupList.current.value == string.Empty)
        {
            return;
        }
        if (UIPopupList.current.value == Message.ReleaseSelectLabel)
        {
            this.currentSort = SORT.RELEASE;
        }
        else
        {
            this.currentSort = SORT.GET_DATE;
        }

        // The new sort is saved so a later ShowPopup opens with it.
        SessionData.Set<int>(SessionDataKey.BOOKSHELF_SELECT_STORY_SORT, (int)this.currentSort);
        // Old buttons are removed and _isOver is cleared, because the new order starts from the
        // first page again.
        NGUITools.DestroyChildren(grid);
        this._isOver = false;

        StartCoroutine(StartChangeSort());
    }

    private IEnumerator StartChangeSort()
    {
        //API送り値
        limitOffset = 0;
        // limitOffset was reset to 0 above, so this request fetches the first page in the new
        // order.
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("m_title_id", this.selectedTitleId);
        sendDic.Add("offset", this.limitOffset);
        sendDic.Add("row_count", 36);
        sendDic.Add("sort_type", (int)this.currentSort);
        yield return this.StartCoroutine(BookshelfPurchasedDao.Using(sendDic));


        // データ取得できているか
        var list = BookshelfPurchasedDao.PurchaseStoryList;

        // コルーチンで送ったのでAPIからのレスポンスが返ってくるまで待ってる！
        if (list != null && list.Count > 0)
        {
            this.SetStoryList(list, this.selectedTitleId);
        }
        else
        {
            _isOver = true;
        }

        //Scroll Reset
        scrollView.ResetPosition();
    }

    /// <summary>
    /// グリッドソート処理
    /// </summary>
    private void GridSort()
    {
        // Custom sorting is set before Reposition so the grid lays out the buttons it holds, old
        // and new.
        UIGrid gridScript = this.grid.gameObject.GetComponent<UIGrid>();
        gridScript.sorting = UIGrid.Sorting.Custom;
        gridScript.Reposition();
    }


    /// <summary>
    /// Per frame, this restores the saved scroll value once and starts readMore after a drag has
    /// held the bar at the end long enough.
    /// </summary>
    private void Update()
    {

        // Runs only on the first frame; afterwards pulldown changes are handled.
        if (!isUpdateFrameCall)
        {
            isSceneLoadingFlag = false;
            isUpdateFrameCall = true;
        }
        // Reapplies the saved bar value one frame after the restored list is set.
        if (this.isSetStatusOk && !this.isSetScrollValue && this.previousScrollValue > 0)
        {
            scrollBar.value = this.previousScrollValue;
            this.isSetScrollValue = true;
        }

        // Counts only frames where the bar is at its end (1.0) during a drag.
        if (this.MoreStart == SCROLL_STATUS.dragStart)
        {
            if (this.scrollBar.value >= 1.0f)
            {
                _dragvalueCount++;
            }
        }

        //ドラッグ始まって、更新出し切ったら、次の更新を呼ぶように
        if (this.MoreStart == SCROLL_STATUS.dragStart)
        {
            // After more than 20 such frames a fetch starts; readMore sets displaying before its
            // first yield, so no second fetch starts next frame.
            if (_dragvalueCount > ScrollMoreReadDelay)
                StartCoroutine(readMore());
        }

    }


    /// <summary>
    /// API取得
    /// </summary>
    private IEnumerator readMore()
    {
        // When no more data is left, the state ends at once without a request.
        if (_isOver)
        {
            MoreStart = SCROLL_STATUS.displayFinish;
            yield break;
        }


        // Leaving dragStart here stops Update from counting frames or starting readMore again.
        this.MoreStart = SCROLL_STATUS.displaying;
        // Moves the offset to the next page; for example, 0 becomes 36 on the first scroll load.
        this.limitOffset += 36;


        //API送り値
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("m_title_id", this.selectedTitleId);
        sendDic.Add("offset", this.limitOffset);
        sendDic.Add("row_count", 36);
        sendDic.Add("sort_type", (int)this.currentSort);
        yield return this.StartCoroutine(BookshelfPurchasedDao.Using(sendDic));


        // データ取得できているか
        var list = BookshelfPurchasedDao.PurchaseStoryList;

        // コルーチンで送ったのでAPIからのレスポンスが返ってくるまで待ってる！
        if (list != null && list.Count > 0)
        {
            this.SetStoryList(list, this.selectedTitleId);
        }
        else
        {
            _isOver = true;
        }

        // displayFinish returns to none when the next drag starts or scrolling stops.
        this.MoreStart = SCROLL_STATUS.displayFinish;


    }

    #region スクロールビュー用の処理
    /// <summary>
    /// スクロール開始時のコール
    /// </summary>
    private void OnDragStarted()
    {
        // A finished load resets to none so this drag can begin another.
        if (this.MoreStart == SCROLL_STATUS.displayFinish)
        {
            this.MoreStart = SCROLL_STATUS.none;
        }

        // A drag during a fetch is ignored, so only one page loads at a time.
        if (this.MoreStart != SCROLL_STATUS.none) return;

        this.MoreStart = SCROLL_STATUS.dragStart;
    }

    /// <summary>
    /// スクロール終了時にコール
    /// </summary>
    private void OnDragFinished()
    {

    }

    /// <summary>
    /// スクロールが移動し終わったら
    /// </summary>
    void OnStoppedMoving()
    {

        // Once a page is shown and scrolling stops, MoreStart resets, which also zeroes the frame
        // counter.
        if (this.MoreStart == SCROLL_STATUS.displayFinish)
        {
            this.MoreStart = SCROLL_STATUS.none;
        }

    }
    #endregion

    /// <summary>
    /// Clears both open flags and the DAO's stock data; unlike OnTapStory it saves no offset or
    /// scroll value.
    /// </summary>
    public void OnCloseButton()
    {
        SessionData.Set<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, false);
        SessionData.Set<bool>(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, false);
        BookshelfPurchasedDao.CleartStockData();
        CommonPopupManager.ClosePopup();
    }
}
