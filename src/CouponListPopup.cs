/*
 * Lists the player's coupons in a scroll view. It loads them through CampaignTitleListDao, sorts
 * them on the device, and adds rows in pages of ten. SetCouponData fetches, sorts and builds the
 * first page. A scroll state machine, driven by drag callbacks and Update, then appends the next
 * page when the scroll bar is held at the bottom. couponListIdx counts the rows built so far and
 * is reset whenever the grid is cleared for a reload, either after a sort change or when a detail
 * popup closes. A stored time decides which rows show a NEW badge.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using SolteDor;

//クーポン一覧ポップアップクラス
public class CouponListPopup : MonoBehaviour {
    private IList<CouponListDto> couponList;
    // 検索に使用するグリッド
    private Transform grid;
    // ソート用のプルダウンメニュー
    private Transform sortPullDownBase;
     // 選択中のソートの番号
    private SORT selectSort = SORT.GET_DATE;

    /// <summary>
    /// スクロールパネル
    /// </summary>
    [SerializeField]
    private Transform scrollPanel;

    // スクロールトリガー
    private UIScrollView scrollView;
    // スクロールバー
    private UIScrollBar scrollBar;

    // スクロール状態
    private SCROLL_STATUS moreStart = SCROLL_STATUS.none;
    /// <summary>
    /// Setting the state to none also clears the frame counter, so each new wait at the bottom
    /// starts from zero.
    /// </summary>
    public SCROLL_STATUS MoreStart
    {
        get { return moreStart; }
        set
        {
            if (value == SCROLL_STATUS.none)
            {
                _dragvalueCount = 0;
            }
            moreStart = value;
        }
    }

    // どれくらいの時間で追加表示するか
    private const int ScrollMoreReadDelay = 20;

    // スクロールタイマー
    private int _dragvalueCount = 0;

    // 初期起動時のonChange呼び出しを制御するflag
    // PullDownのonChangeイベンとトリガー削除のタイミングの関係から
    // 初期表示時にonChangeイベントが走ってしまうfwのため、無視するように
    // gameobj非表示タイミングで初期化(今後使う可能性あるため。)
    // クーポン一覧自動生成の改造に伴いタイミングが非表示以降になる可能性があるため
    // 念のために起動時のみ、動かす仕様に変更
    private bool isOnChangeFirst = true;

    // クーポン一覧のインデックスNo
    private int couponListIdx = 0;
    // クーポン一覧の初期表示量
    private const int couponListFirstDisplayCount = 10;
    // クーポン一覧の追加表示量
    private const int couponListMoreDisplayCount = 10;


    void Awake()
    {
        grid = scrollPanel.transform.Find("CouponGrid");
        scrollView = scrollPanel.GetComponent<UIScrollView>();
        scrollBar = transform.Find("ScrollBar").gameObject.GetComponent<UIScrollBar>();
    }

    void Start()
    {
        scrollView.onDragStarted = OnDragStarted;
        scrollView.onStoppedMoving = OnStoppedMoving;

        scrollView.ResetPosition();
    }

	void Update()
    {
        // This counts frames, not seconds, spent at the bottom during a drag. The count is not
        // cleared when the bar leaves the bottom, only when the state returns to none.
        if (MoreStart == SCROLL_STATUS.dragStart && scrollBar.value >= 1.0f)
        {
            _dragvalueCount += 1;
        }
        // タイマー起動
        if (MoreStart == SCROLL_STATUS.dragStart && _dragvalueCount > ScrollMoreReadDelay)
        {
            // With ScrollMoreReadDelay at 20, the 21st counted frame lands here. readMore moves
            // the state to displaying, so this block stops firing.
            readMore();
        }
    }
    
    // プルダウンメニューの表示
    public void ShowCouponListPopup()
    {
        StartCoroutine(SetCouponData());
        sortPullDownBase = transform.Find("Sort/SortPullDown");
        SetSortPopupList();
        EventDelegate.Add(sortPullDownBase.GetComponent<UIPopupList>().onChange, OnChangePullDown);
    }

    // クーポン一覧情報取得
    IEnumerator SetCouponData()
    {
        //クーポン情報を取得するAPI
        yield return StartCoroutine(CampaignTitleListDao.Using());

        this.couponList = new List<CouponListDto>();
        // The empty list built on the line above is replaced at once by the DAO's list, and
        // SortList then reorders that list object in place before the first page is built.
        this.couponList = CampaignTitleListDao.CouponDataDic;
        SortList();
        yield return StartCoroutine(SetCouponList());
        StartGrid();
        scrollView.ResetPosition();

    }

    // クーポンリストを表示
    public IEnumerator SetCouponList()
    {
        // Builds at most couponListFirstDisplayCount rows: 3 coupons give 3 rows, while 25 give 10
        // and leave the rest to readMoreCouponList. couponListIdx continues from its current
        // value, so callers reset it before reloading.
        if (couponList.Count > 0)
        {
            int endCouponListIndex = couponListFirstDisplayCount;
            if (endCouponListIndex > couponList.Count)
            {
                endCouponListIndex = couponList.Count;
            }

            for (int index = 0; index < endCouponListIndex; index++)
            {
                CouponListDto couponData = couponList[index];
                CreateCouponList(couponListIdx, couponData);
                couponListIdx++;
            }
        }
        // クーポンが取れなかった場合
        else
        {
            //「クーポンはありません」を表示
            Transform NoCouponLabel = transform.Find("NoCouponLabel");
            NoCouponLabel.GetComponent<UILabel>().text = Message.CouponNoDataLabel;
            NoCouponLabel.gameObject.SetActive(true);
            sortPullDownBase.gameObject.SetActive(false);
        }
        yield return null;
    }
  
    // クーポンリストを作成
    private void CreateCouponList(int index, CouponListDto couponData)
    {
        // A null entry builds no row, but the callers still advance couponListIdx, so row names
        // then skip a number.
        if (couponData == null)
        {
            return;
        }

        GameObject couponBase =
            scrollPanel.transform.Find("CouponBase").gameObject;
        GameObject couponObject = GameObject.Instantiate(couponBase, grid) as GameObject;
        couponObject.name = (index + 1).ToString();
        couponObject.transform.localScale = new Vector3(1, 1, 1);
        couponObject.SetActive(true);

        EventDelegate couponCheckProc = new EventDelegate(this, "OnTapCoupon");
        // Parameters 0 to 2 map to OnTapCoupon's couponGetItemId, type and mode, which is found by
        // the method name given above; list rows always pass NORMAL mode.
        couponCheckProc.parameters[0].value = couponData.CouponGetItemId;
        couponCheckProc.parameters[1].value = couponData.CouponType;
        couponCheckProc.parameters[2].value = Convert.ToInt32(CouponDetailPopup.POPUP_MODE.NORMAL);
        UIEventTrigger eveCouponCheckProc = couponObject.transform.Find("Coupon/Button").gameObject.GetComponent<UIEventTrigger>();
        eveCouponCheckProc.onClick.Add(couponCheckProc);

        couponObject.AddComponent<LazyLoadTexture>().SetUrl(couponData.ImageUrl, (texture) =>
        {
            couponObject.transform.Find("Coupon/Texture/Loading").gameObject.SetActive(false);
            couponObject.transform.Find("Coupon/Texture").GetComponent<UITexture>().mainTexture = texture;
            couponObject.transform.Find("Coupon/Texture").GetComponent<TweenAlpha>().enabled = true;
        });

        couponObject.transform.Find("Coupon/Name").GetComponent<UILabel>().text = couponData.Name;
        couponObject.transform.Find("Coupon/Count/Number").GetComponent<UILabel>().text = couponData.Count.ToString();

        DateTime startDate = DateTime.Parse(couponData.StartDate);
        DateTime endDate = DateTime.Parse(couponData.EndDate);
        UILabel limit = couponObject.transform.Find("Coupon/UseLimit").GetComponent<UILabel>();

        // An expired coupon shows only the expired text, whatever its dates. Otherwise an end year
        // of 9999 means no end date, and only the start date is formatted.
        if (couponData.ExpiredFlag) {
            limit.text = Message.CouponUseLimitOut;
        } else {
            if (endDate.Year == 9999) {
                limit.text = string.Format(Message.CouponUseLimitless,
                                           startDate.Year, startDate.Month, startDate.Day);
            } else {
                limit.text = string.Format(Message.CouponUseLimit,
                                           startDate.Year, startDate.Month, startDate.Day,
                                           endDate.Year, endDate.Month, endDate.Day);
            }
        }
        // 最新のクーポンを取得した日時を見て「NEW」アイコンを表示するか判断
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("COUPON_LATEST_GET_DATE"))
        {
            // The stored value is text written by SetNewFlagDate as yyyy-MM-dd HH:mm:ss, and this
            // is a string comparison. GetDate must use the same layout for the result to follow
            // time order. A coupon granted after the stored time gets the NEW badge.
            if (couponData.GetDate.CompareTo(VCPermanentData.GetData("COUPON_LATEST_GET_DATE")) == 1)
            {
                couponObject.transform.Find("Coupon/New").gameObject.SetActive(true);
            }
        }
        else
        {
            // When the check on the stored key fails, every row shows NEW.
            couponObject.transform.Find("Coupon/New").gameObject.SetActive(true);
        }

        // 使用期限切れしているもの
        if (couponData.ExpiredFlag)
        {
            // Expired rows get the Mask overlay on top of the expired text.
            couponObject.transform.Find("Coupon/Mask").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The close callback calls CampaignTitleListDao.Reset, empties the grid, resets the row
    /// counter and reloads from the first page. The NEW cutoff moves to the current time as soon as
    /// any coupon is opened.
    /// </summary>
    public void OnTapCoupon(int couponGetItemId = 0, int type = 0, int mode = 0) {
        GameObject InformationPopup = CommonPopupManager.ShowPopup(
        	Resources.Load<GameObject>("Prefabs/Popup/CouponDetailPopup"),
        	() => {
                CampaignTitleListDao.Reset();
                ClearGrid();
                resetMoreDisplayCount();
                StartCoroutine(SetCouponData());
            }
        );
        CouponDetailPopup infoPopup = InformationPopup.GetComponent<CouponDetailPopup>();
        infoPopup.ShowCouponDetailPopup(couponGetItemId, type, mode);
        SetNewFlagDate();
    }

    // クーポングリッドを整列させる
    private void StartGrid()
    {
        UIGrid gridScript = grid.gameObject.GetComponent<UIGrid>();
        gridScript.Reposition();
    }
    
    // クーポングリッドを初期化
    private void ClearGrid()
    {
    	DestroyGridChildren(grid);
	}
        
    // クーポングリッドの子供を全削除
	private void DestroyGridChildren(Transform grid) {
        // childCountを溜め込んでおくAPIがないのでForEach文を使って削除
        foreach (Transform child in grid) {
            // Destroy takes effect at the end of the frame, so the children stay under grid until
            // then while this loop walks them.
            Destroy(child.gameObject);
        }
    }    

    // NEWクーポン表示時間を更新
    private void SetNewFlagDate()
    {
        // 現在時刻を取得
        DateTime now = DateTime.Now;
        // The fixed-width, zero-padded layout is what lets the string comparison in
        // CreateCouponList order these values by time.
        string date = now.ToString("yyyy-MM-dd HH:mm:ss");
        SolteDor.VCPermanentData.SetData("COUPON_LATEST_GET_DATE", date); 
    }

    // ソート用プルダウン
    private void SetSortPopupList()
    {
        // ソート用プルダウン表示要素
        UIPopupList popupList = sortPullDownBase.GetComponent<UIPopupList>();
        popupList.Clear();
        popupList.AddItem(Message.CouponGetDateSelectLabel);
        popupList.AddItem(Message.CouponNearOfEndSelectLabel);
        // The grant-date entry is selected first to match the initial SORT.GET_DATE.
        popupList.Set(Message.CouponGetDateSelectLabel, true);
    }

    // リストの並び変え
    public void OnChangePullDown()
    {
        // An empty value is ignored, and isOnChangeFirst swallows only the first non-empty call.
        // Later changes reset the row counter, set the label, pick the sort from the chosen text
        // (any text other than the grant-date label means END_DATE), and reload through
        // SetCouponData, which fetches from the DAO again.
        if (UIPopupList.current.value == string.Empty)
        {
            return;
        }

        if (isOnChangeFirst)
        {
            isOnChangeFirst = false;
            return;
        }

        resetMoreDisplayCount();

        // ラベルを変更
        sortPullDownBase.Find("Label").GetComponent<UILabel>().text = UIPopupList.current.value;
        // 端末内でデータをソートして並び変え
        if (UIPopupList.current.value == Message.CouponGetDateSelectLabel)
        {
            selectSort = SORT.GET_DATE;
        }
        else
        {
            selectSort = SORT.END_DATE;
        }

        ClearGrid();
        StartCoroutine(SetCouponData());
    }

    // ソート種別
    private enum SORT
    {
        GET_DATE, //<! クーポン付与日順    
        END_DATE, //<! クーポン利用期限切れが近い順
    }

    // リストのソートを作る
    private void SortList()
    {
        List<CouponListDto> cl = this.couponList as List<CouponListDto>;

        switch (selectSort)
        {
            case SORT.GET_DATE:
                cl.Sort(CompareGetDate);
                break;
            case SORT.END_DATE:
                cl.Sort(CompareEndDate);
                break;
            default:
                cl.Sort(CompareGetDate);
                break;
        }
        this.couponList = cl;
    }

    // 付与日付のソート
    private static int CompareGetDate(CouponListDto a, CouponListDto b)
    {
        // Valid coupons sort before expired ones, and within the same status later grant dates
        // come first. For two valid coupons where a was granted earlier, the result is 1, placing
        // a after b. An expired a against a valid b returns 1 whatever the dates. Equal dates with
        // equal status return 0.
        DateTime ad = DateTime.Parse(a.GetDate);
        DateTime bd = DateTime.Parse(b.GetDate);

        bool ae = a.ExpiredFlag;
        bool be = b.ExpiredFlag;

        // aの付与日時が古い aもbも期限切れ|aもbも有効
        if ((ad < bd && ae && be) || (ad < bd && !ae && !be))
        {
            return 1;
        }
        // aの付与日時が新しい aもbも期限切れ|aもbも有効
        else if ((ad > bd && ae && be) || (ad > bd && !ae && !be))
        {
            return -1;
        }
        // aが期限切れでbが有効
        else if ((ae && !be))
        {
            return 1;
        }
        // aが有効でbが期限切れ
        else if ((!ae && be))
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    // 利用期限のソート
    private static int CompareEndDate(CouponListDto a, CouponListDto b)
    {
        // Works like CompareGetDate but on EndDate: within the same status the earlier end date
        // comes first, and valid coupons still sort before expired ones. A no-limit end year of
        // 9999 therefore sorts last within its group.
        DateTime ad = DateTime.Parse(a.EndDate);
        DateTime bd = DateTime.Parse(b.EndDate);

        bool ae = a.ExpiredFlag;
        bool be = b.ExpiredFlag;

        // bの方が期限切れまで間近 aもbも期限切れ|aもbも有効
        if ((ad > bd && ae && be) || (ad > bd && !ae && !be))
        {
            return 1;
        }
        // aの方が期限切れまで間近 aもbも期限切れ|aもbも有効
        else if ((ad < bd && ae && be) || (ad < bd && !ae && !be))
        {
            return -1;
        }
        // aが期限切れでbが有効なら
        else if (ae && !be)
        {
            return 1;
        }
        // aが有効でbが期限切れなら
        else if (!ae && be)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    #region ScrollView

    // ドラッグ開始
    private void OnDragStarted()
    {
        // 次のもの表示し終わったらボタンが押せるようになっていく
        // timerを再開
        if (MoreStart == SCROLL_STATUS.displayFinish)
        {
            // A drag after a finished page first returns the state to none, which clears the
            // counter, and then starts a new wait; a drag while a page is displaying is ignored.
            MoreStart = SCROLL_STATUS.none;
        }

        if (MoreStart != SCROLL_STATUS.none)
        {
            return;
        }
        MoreStart = SCROLL_STATUS.dragStart;
    }

    // 一度ドラッグを離してから行なう追加表示
    private void OnStoppedMoving()
    {
        // When scrolling stops after a page was added, the state returns to none so the next drag
        // can load again.
        if (MoreStart == SCROLL_STATUS.displayFinish)
        {
            MoreStart = SCROLL_STATUS.none;
        }
    }

    // スクロールで次を表す
    private void readMore()
    {
        // Setting displaying first keeps Update from calling this method again while the page is
        // pending.
        MoreStart = SCROLL_STATUS.displaying;

        //リストの最後に到達していたら何もしない
        if (couponListIdx >= couponList.Count)
        {
            // At the end of the list the state goes straight to displayFinish, without showing the
            // loading panel.
            MoreStart = SCROLL_STATUS.displayFinish;
            return;
        }

        CommonWebRequest.GetLoadingPanel().Visible(700);
        // The rows are built half a second later through Invoke, which finds the method by name;
        // the loading panel shows until readMoreCouponList hides it.
        Invoke("readMoreCouponList", 0.5f);
    }

    private void readMoreCouponList()
    {
        // Appends up to couponListMoreDisplayCount rows starting at couponListIdx. With 25 coupons
        // and 10 already built, indexes 10 to 19 are added. The next call adds 20 to 24, and the
        // one after that stops at the end check in readMore.
        int endCouponListIndex = couponListIdx + couponListMoreDisplayCount;
        if (endCouponListIndex > couponList.Count)
        {
            endCouponListIndex = couponList.Count;
        }

        for (int index = couponListIdx; index < endCouponListIndex; index++)
        {
            CouponListDto couponData = couponList[index];
            CreateCouponList(couponListIdx, couponData);
            couponListIdx++;
        }

        StartGrid();
        MoreStart = SCROLL_STATUS.displayFinish;

        CommonWebRequest.GetLoadingPanel().Invisibul();
    }

    private void resetMoreDisplayCount()
    {
        couponListIdx = 0;
    }

    // 状態管理
    public enum SCROLL_STATUS
    {
        none = 0,       //!< 何もなし
        dragStart,      //!< ドラッグ開始
        displaying,     //!< 追加表示中
        displayFinish   //!< 追加表示完了
    }

    #endregion ScrollView
    

    #region Event
    /// <summary>
    /// 「閉じる」ボタンタップ処理
    /// </summary>
    public void OnCloseButton()
    {
        // The NEW cutoff is also updated on close, so the coupons listed now lose the badge the
        // next time the list opens.
        SetNewFlagDate();
        CommonPopupManager.ClosePopup();
    }
    #endregion Event
}
