/*
 * Shows a paged carousel of tutorial banners inside a popup. ShowPopup stores the type and runs a
 * coroutine that fetches banner info through TutorialIntroDao, then SetBanner builds one banner
 * and one indicator dot per entry and highlights the first dot. While a banner is pressed, Update
 * moves the banner grid with the horizontal pointer movement and the parent scroll view is
 * detached; on release the grid snaps to a whole page with a TweenPosition. Pages are 500 units
 * wide, so page i sits at local x = -500·i. Skip, Title and the empty-list case all go through
 * NextStep, which may store the BGM check flag and closes the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// チュートリアルイントロパネルクラス
/// </summary>
public class TutorialIntroPanel : MonoBehaviour
{
    /// <summary>区分</summary>
    public enum TutorialIntroType
    {
        START = 0,
        /// <summary>
        /// MYROOM has the value 1, the same number popupType is compared with in CreateBanner and
        /// NextStep.
        /// </summary>
        MYROOM,
        MYROOMEVENT,
    }

    // 定数
    //================================================================================

    // デフォルトのバナーセルサイズ
    private const float BANNER_CELL = 500f;

    // フィールド変数
    //================================================================================

    // バナー(Prefab)
    [SerializeField]
    private GameObject mBannerBase;

    // ドット(Prefab)
    [SerializeField]
    private GameObject mDotBase;

    // バーナーグリッド
    [SerializeField]
    private Transform mBannerGrid;

    // ドットグリッド
    [SerializeField]
    private Transform mDotGrid;

    // バナーアニメーション
    private TweenPosition mBannerTween;

    // 現在のインデックス
    private int mNowIndex = 0;

    // バナーの枚数
    private int mBannerDotNum = 0;

    // タイマー
    private float mBannerTweenTimer = 0f;

    // バナーリスト
    private List<GameObject> mBannerList;


    // ScrollViewスクロール許可フラグ
    private UIScrollView mParentScrollView;
    // ScrollViewスクロール制御フラグ
    private bool mIsCheckScroll;
    // X合計値
    private float mTotalX;
    // Y合計値
    private float mTotalY;
    // ドラッグ制御フラグ
    private bool mIsDrag;
    // 解像度補正値
    private float mScreenRate = 1f;
    // Before X
    private float mBeforeX;
    // Befre Y
    private float mBeforeY;

    /// <summary>
    /// Set by SetBanner when the fetched list is null or empty; ShowStoryPopupTask then closes the
    /// popup.
    /// </summary>
    private bool isError;

    /// <summary>
    /// Value given to ShowPopup; it is sent as tutorial_type, and 1 turns on the BGM check button
    /// handling.
    /// </summary>
    private int popupType;
    /// <summary>
    /// Toggled by the check button on the banners and starts false, matching the btn_check_off
    /// sprite each banner gets.
    /// </summary>
    private bool IsCheckBgm = false;

    // ゲーム開始
    //================================================================================
    private void Start()
    {

    }

    // フレーム更新
    //================================================================================
    private void Update()
    {
        // X軸距離を算出
        float currentPositionX = (Input.mousePosition.x - mBeforeX) * mScreenRate;
        // The delta is scaled by mScreenRate (854 / screen height, set in SetBanner): on a
        // 1708-pixel-high screen a 100-pixel move shifts the grid 50 units.
        mBeforeX = Input.mousePosition.x;

        // 距離加算
        mTotalX += currentPositionX;

        //スクロールポジションの更新
        if (1 < mBannerDotNum)
        {
            // mIsDrag is true only between OnPressBanner and OnReleaseBanner.
            if (mIsDrag)
            {
                // The grid x is kept within [-(n-1)·500, 0]; for 3 banners that is [-1000, 0], so
                // a drag never shows space past the first or last page.
                if (mBannerGrid.localPosition.x + currentPositionX >= 0f)
                {
                    mBannerGrid.localPosition = new Vector3(0f, mBannerGrid.localPosition.y, mBannerGrid.localPosition.z);
                }
                else if (mBannerGrid.localPosition.x + currentPositionX <= -((mBannerDotNum - 1) * BANNER_CELL))
                {
                    mBannerGrid.localPosition = new Vector3(-((mBannerDotNum - 1) * BANNER_CELL), mBannerGrid.localPosition.y, mBannerGrid.localPosition.z);
                }
                else
                {
                    mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x + currentPositionX, mBannerGrid.localPosition.y, mBannerGrid.localPosition.z);

                }
            }
        }
    }

    /// <summary>
    /// ストーリ表示ポップアップ
    /// </summary>
    public void ShowPopup(int type = 0)
    {
        // popupType must be set before the coroutine starts, since the request and CreateBanner
        // read it.
        popupType = type;
        StartCoroutine(ShowStoryPopupTask());
    }

    private IEnumerator ShowStoryPopupTask()
    {
        var sendDic = new Dictionary<string, object>();
        sendDic.Add("tutorial_type", popupType);

        // Waits for the request coroutine to finish before TutorialInfoList is read.
        yield return StartCoroutine(TutorialIntroDao.Using(sendDic));

        SetBanner(TutorialIntroDao.TutorialInfoList);

        // isError is set inside SetBanner, so this check must come after it; with no banners the
        // popup closes at once.
        if(isError)
        {
            NextStep();
        }
    }

    // 最初のBannerを表示
    //================================================================================
    private void ShowFirstBanner()
    {
        // GetDotGridTween needs a positive banner count for UnsignedMod.
        if (mBannerDotNum <= 0)
        {
            return;
        }

        // mNowIndex is 0 unless a move has already happened, so this lights the first dot.
        TweenColor tweenColor = GetDotGridTween(mNowIndex);
        tweenColor.ResetToBeginning();
        tweenColor.PlayForward();
    }

    // 次のバナーを表示
    //================================================================================
    private void ShowNextBanner()
    {
        if (mBannerDotNum <= 0)
        {
            return;
        }

        // 現在のパネルインデックスを取得
        int nowIndex = Mathf.FloorToInt(-1f * mBannerGrid.localPosition.x / BANNER_CELL);
        // The page index comes from the grid position: x = -500 gives floor(1) = 1, so the target
        // is page 2.
        int nextIndex = nowIndex + 1;

        PlayBannerMoveAnimation(nextIndex, 0.3f);
    }

    // バナーの位置を再配置
    //================================================================================
    private void RepositionBanner()
    {
        // バナーがない場合は再配置不要
        if (mBannerDotNum <= 0)
        {
            return;
        }

        // ドラッグの移動量から移動方向を判定
        float dragCenter = 0.1f;
        float dragCurrentPosition = Input.mousePosition.x;

        // Direction is found by comparing the x last stored by Update with the current pointer x;
        // a pointer left of mBeforeX picks 0.9.
        if (mBeforeX > dragCurrentPosition)
        {
            dragCenter = 0.9f;
        }

        // 現在のパネルインデックスを取得
        int nowIndex = Mathf.FloorToInt(dragCenter - mBannerGrid.localPosition.x / BANNER_CELL); 

        // At x = -600 (1.2 pages), 0.1 gives floor(1.3) = 1 and the grid snaps back, while 0.9
        // gives floor(2.1) = 2 and it advances; so a leftward drag moves on after 10% of a page,
        // otherwise 90% is needed. The clamp in Update keeps the result within 0 to n-1.
        PlayBannerMoveAnimation(nowIndex, 0.2f);
    }

    // バナーの移動アニメーションを再生
    //================================================================================
    private void PlayBannerMoveAnimation(int nextIndex, float animDuration)
    {
        // Page 2 gives a target x of -1000.
        int banNum = nextIndex * -(int)BANNER_CELL;

        // バナーを移動
        mBannerTween.duration = animDuration;
        // Starting from the current position lets a snap begin wherever the drag left the grid.
        mBannerTween.from = mBannerGrid.localPosition;
        mBannerTween.to = new Vector3(banNum, mBannerGrid.localPosition.y, mBannerGrid.localPosition.z);
        mBannerTween.ResetToBeginning();
        mBannerTween.PlayForward();

        // ドットの色を変更
        TweenColor toColor = GetDotGridTween(mNowIndex);
        // toColor is the dot of the page being left and is reversed; fromColor is the dot of the
        // target page and is played forward.
        TweenColor fromColor = GetDotGridTween(nextIndex);
        // Both lookups give the same component when the page is unchanged, as in a snap back, or
        // wraps to the same dot; the dot then keeps its highlight.
        if (toColor != fromColor)
        {
            toColor.PlayReverse();
            fromColor.ResetToBeginning();
            fromColor.PlayForward();
        }

        // Updated last because the lookups above need the old value.
        mNowIndex = nextIndex;
    }

    // ドットの要素を取得
    //================================================================================
    private TweenColor GetDotGridTween(int index)
    {
        // ドット名を取得
        int dotIndex = UnsignedMod(index, mBannerDotNum);

        // 該当ドットのTweenColorを返す
        return mDotGrid.Find(dotIndex.ToString()).GetComponent<TweenColor>();
    }

    /// <summary>
    /// 剰余演算
    /// </summary>
    /// <param name="a">被除数</param>
    /// <param name="b">除数</param>
    /// <returns>剰余</returns>
    //================================================================================
    private int UnsignedMod(int a, int b)
    {
        // Floored remainder, in [0, b) for positive b: UnsignedMod(-1, 3) = -1 - (-1)·3 = 2 and
        // UnsignedMod(3, 3) = 0, whereas C#'s -1 % 3 gives -1.
        return a - (int)Mathf.Floor((float)a / b) * b;      // ,注:除数には必ず正の値を渡す
    }

    // バナーを作成
    //================================================================================
    private GameObject CreateBanner(int index, string imgUrl, bool createDotFlag)
    {
        var bunnerObject = (GameObject)Instantiate(mBannerBase, mBannerGrid);      // バナーを複製

        // The name is the page index.
        bunnerObject.name = index.ToString();
        bunnerObject.transform.parent = mBannerGrid.transform;

        // UIEventTriggerに、ドラッグ時にスクロールのオンオフを制御する処理を追加する
        UIEventTrigger trigger = bunnerObject.GetComponent<UIEventTrigger>();

        // Press時のイベント登録
        var pressedEventDelegate = new EventDelegate(this, "OnPressBanner");
        // EventDelegate binds by method name, so these strings must match the public
        // OnPressBanner, OnReleaseBanner and OnBgmCheckButton.
        trigger.onPress.Add(pressedEventDelegate);

        // Release時のイベント登録
        var releaseEventDelegate = new EventDelegate(this, "OnReleaseBanner");
        trigger.onRelease.Add(releaseEventDelegate);

        // ボタン押下イベントを登録
        var BgmCheckButtonDelegate = new EventDelegate(this, "OnBgmCheckButton");
        bunnerObject.transform.Find ("ButtonBgmCheck").gameObject.GetComponent<UISprite> ().spriteName = "btn_check_off";
        // The button itself is passed as the first parameter so OnBgmCheckButton can swap that
        // button's sprite.
        BgmCheckButtonDelegate.parameters [0].value = bunnerObject.transform.Find ("ButtonBgmCheck").gameObject;
        bunnerObject.transform.Find ("ButtonBgmCheck").gameObject.GetComponent<UIEventTrigger>().onClick.Add(BgmCheckButtonDelegate);

        // mBannerDotNum must already hold the total here; only the last page (index n-1) gets the
        // Title button in place of Skip and Next.
        if(mBannerDotNum == index + 1)
        {
            // Skip非表示
            bunnerObject.transform.Find("LabelSkip").gameObject.SetActive(false);

            // Next非表示
            bunnerObject.transform.Find("LabelNext").gameObject.SetActive(false);

            // SkipかTitleで変更
            bunnerObject.transform.Find("ButtonTitle").gameObject.SetActive(true);

            // BGMチェックボタン初期表示(非表示にしない)
            if (popupType == 1) {
                // BGMチェックボタン表示
                bunnerObject.transform.Find ("ButtonBgmCheck").gameObject.SetActive (true);
            }
        }
        else
        {
            bunnerObject.transform.Find("LabelSkip").gameObject.SetActive(true);
            bunnerObject.transform.Find("LabelNext").gameObject.SetActive(true);
            bunnerObject.transform.Find("ButtonTitle").gameObject.SetActive(false);

            // BGMチェックボタン初期表示(非表示にしない)
            if (popupType == 1) {
                // BGMチェックボタン非表示
                bunnerObject.transform.Find ("ButtonBgmCheck").gameObject.SetActive (false);
            }
        }

        // Bannerのドットを作成
        if (createDotFlag)
        {
            var dot = (GameObject)Instantiate(mDotBase, mDotGrid);
            // Dots are named by index, the name GetDotGridTween looks up with Find.
            dot.name = index.ToString();
        }

        // 画像が取得できたらテクスチャを作成
        StartCoroutine(CommonWebRequest.Texture(imgUrl, texture => {
            // Runs when the download completes: hides the loading indicator, sets the texture and
            // fades it in by enabling its TweenAlpha.
            bunnerObject.transform.Find ("Loading").gameObject.SetActive (false);
            bunnerObject.transform.Find ("Texture").GetComponent<UITexture>().mainTexture = texture;

            // データを表示
            bunnerObject.transform.Find ("Texture").GetComponent<TweenAlpha>().enabled = true;

        }, 0, 0));

        return bunnerObject;
    }

    /// <summary>
    /// バナーの押下時イベント
    /// </summary>
    //================================================================================
    public void OnPressBanner()
    {
        mIsDrag = true;
        mIsCheckScroll = true;

        // Totals and the last position restart at the press point so drag deltas are measured from
        // there.
        mTotalX = 0;
        mTotalY = 0;
        mBeforeX = Input.mousePosition.x;
        mBeforeY = Input.mousePosition.y;


        // Stopping the snap tween keeps it from moving the grid during the manual drag.
        mBannerTween.enabled = false;
        // Detaching the scroll view from the panel and every banner stops the parent list from
        // scrolling while banners are dragged; the view is kept in mParentScrollView for
        // OnReleaseBanner.
        UIDragScrollView scroll = transform.Find("TutprialIntro").GetComponent<UIDragScrollView>();
        this.mParentScrollView = scroll.scrollView;
        scroll.scrollView = null;
        foreach (var banner in mBannerList)
        {
            UIDragScrollView cScroll = banner.GetComponent<UIDragScrollView>();
            if(cScroll != null)
            {
                cScroll.scrollView = null;
            }
        }
    }

    /// <summary>
    /// バナーのリリース時イベント
    /// </summary>
    //================================================================================
    public void OnReleaseBanner()
    {
        mIsDrag = false;
        mIsCheckScroll = false;
        mBannerTweenTimer = 0;
        // RepositionBanner reads mBeforeX as left by the last Update to pick the snap direction.
        RepositionBanner();
        UIDragScrollView scroll = transform.Find("TutprialIntro").GetComponent<UIDragScrollView>();
        scroll.scrollView = this.mParentScrollView;
        foreach (var banner in mBannerList)
        {
            UIDragScrollView cScroll = banner.GetComponent<UIDragScrollView>();
            if (cScroll != null)
            {
                cScroll.scrollView = this.mParentScrollView;
            }
        }
    }

    /// <summary>
    /// バナーのセット
    /// </summary>
    /// <param name="bannerList">バナー情報List</param>
    public void SetBanner(IList<TutorialInfoListDto> bannerList)
    {
        // 解像度補正値取得
        mScreenRate = 854f / Screen.height;

        // アタッチされたコンポーネントを取得
        mBannerTween = mBannerGrid.GetComponent<TweenPosition>();

        // バナーリストがNULLでないことを確認（ガード処理）
        if (bannerList == null || bannerList.Count == 0)
        {
            // An empty list is handled like null; mScreenRate and mBannerTween are already set
            // before this return.
            Debug.LogError("BannerList is null");
            isError = true;
            return;
        }
        // Must be set before CreateBanner, which checks it to find the last page.
        mBannerDotNum = bannerList.Count;

        // バナーとドットの作成
        mBannerList = new List<GameObject>();
        int index = 0;

        for (int i = 0; i < mBannerDotNum; i++)
        {
            mBannerList.Add(CreateBanner(index, bannerList[i].ImgUrl, true));
            index++;
        }

        // リストを再配置(depthプロパティを適切に設定後しないとドラッグできなくなる)
        mBannerBase.transform.parent = this.transform;
        mDotBase.transform.parent = this.transform;
        // The templates are parented to this panel and hidden before the grids are laid out.
        mBannerBase.SetActive(false);
        mDotBase.SetActive(false);
        mBannerGrid.GetComponent<UIGrid>().Reposition();
        mDotGrid.GetComponent<UIGrid>().Reposition();

        // 最初のバナー表示
        ShowFirstBanner();
    }


    public void OnBgmCheckButton(GameObject bgmCheck){
        // Each click flips the flag and swaps the sprite of the clicked button.
        if (IsCheckBgm) {
            IsCheckBgm = false;
            bgmCheck.GetComponent<UISprite> ().spriteName = "btn_check_off";

        } else {
            IsCheckBgm = true;
            bgmCheck.GetComponent<UISprite> ().spriteName = "btn_check_on";
        }
    }

    private void NextStep(){
        // 妖精音声ON/OFF(1:BGMチェックボタン押下)
        if (popupType == 1 && IsCheckBgm) {
            // Only a checked box with popupType 1 is written; an unchecked box writes nothing.
            SessionData.Set (SessionDataKey.MYROOM_TUTORIAL_BGM_CHECK_FLAG, IsCheckBgm);
        }

        CommonPopupManager.ClosePopup ();
    }

    /// <summary>
    /// Skipボタン処理を行います
    /// </summary>
    public void OnSkipButton(){
        NextStep();
    }

    /// <summary>
    /// Nextボタン処理を行います
    /// </summary>
    public void OnNextButton()
    {
        // Next advances one page from where the grid sits, not from mNowIndex.
        ShowNextBanner();
    }

    /// <summary>
    /// Title戻るボタン処理を行います
    /// </summary>
    public void OnStartTitleButton()
    {
        NextStep();
    }
}
