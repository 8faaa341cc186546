/*
 * Builds a column of daily-free banners, each with a page dot, from a list of DTOs. SetBanner
 * finds the banner and dot templates inside BannerGrid and DotGrid, then clones one banner and one
 * dot per entry through CreateBanner. Each banner loads its main image and a confirm image by
 * coroutine. Tapping either the banner or its confirm child runs OnTapBanner, which opens
 * DailyFreePopup for that entry. SetBanner then hides the templates, moves Margin according to the
 * banner count, and lights the first dot. The dot lookups in ShowFirstBanner and GetDotGridTween
 * depend on mDotGrid and mBannerDotNum, so SetBanner must run before them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DailyFreeContainer : IHomeBanner
{
    //バナー1つあたりのサイズ
    private const float BANNER_CELL = 455.0f;

    //バナー自動スクロール間隔
    private const float BANNER_SCROLL_INTERVAL = 5.5f;

    //オブジェクトリスト
    private GameObject mBannerBase;
    private GameObject mDotBase;

    private Transform mBannerGrid;
    private Transform mDotGrid;

    //バナーサイズ調整
    private TweenPosition mBannerTween;

    //表示開始バナー
    private int mNowIndex = 0;

    //バナーの数
    private int mBannerDotNum = 0;

    //タイマー
    private float mBannerTweenTimer = 0;

    //画像リスト
    private List<GameObject> mBannerList;

    //親のスクロールビュー
    private UIScrollView mParentScrollView;

    //スクロールビューのチェック
    private bool mIsCheckScroll;

    private float mTotalX = 0;
    private float mTotalY = 0;

    //ドラッグ中フラグ
    private bool mIsDrag = false;

    private float mBeforeX;
    private float mBeforeY;

    //1つの要素のx位置
    private float mPrevGridPosX;

    //スクリーンサイズのレート
    private float mScreenRate = 1.0f; 

    private void Start()
    {
    }

    /// <summary>
    /// Plays the color tween of the dot for mNowIndex from its start, which lights the first page
    /// dot.
    /// </summary>
    private void ShowFirstBanner()
    {
        // With no banners there are no dots, and this return also keeps UnsignedMod from dividing
        // by zero.
        if (mBannerDotNum <= 0)
        {
            return ;
        }

        TweenColor prevGridColor = GetDotGridTween(mNowIndex);
        prevGridColor.ResetToBeginning();
        prevGridColor.PlayForward();
    }

    //mDotGridのTweenColorを返す
    private TweenColor GetDotGridTween(int index)
    {
        // Wraps the index into the range 0 to mBannerDotNum-1 and finds the dot by the name
        // CreateBanner gave it, so each dot must keep its index as its name.
        int indexNum = UnsignedMod(index, mBannerDotNum);
        return mDotGrid.Find(indexNum + "").GetComponent<TweenColor>();
    }

    //剰余
    private int UnsignedMod ( int a , int b )
    {
        // Floored modulo, which stays non-negative for a positive b even when a is negative: a=-1,
        // b=3 gives -1 - floor(-0.33)*3 = -1 + 3 = 2, and a=7, b=3 gives 7 - 2*3 = 1.
        return ( a - ( int ) Mathf.Floor ( a / ( float ) b ) * b ) ;
    }

    private void Update()
    {
    }

    //バナーのあるボタンを作成
    private GameObject CreateBanner(
        int index,
        DailyFreeListDto bannerDto,
        NewDailyFreeInfoDto newBannerDto,
        bool createDotFlag )
    {
        //バナーを作成
        GameObject bunnerObject = GameObject.Instantiate<GameObject>(mBannerBase, mBannerGrid);
        bunnerObject.name = index.ToString();

        //タップ EventDelegateを作りたい量だけ作る
        EventDelegate onTapBanner = new EventDelegate(this, "OnTapBanner");
        onTapBanner.parameters[0].value = bannerDto;
        UIEventTrigger uiEventTrigger = bunnerObject.GetComponent<UIEventTrigger>();
        uiEventTrigger.onClick.Add(onTapBanner);

        EventDelegate onTapBanner1 = new EventDelegate(this, "OnTapBanner");
        onTapBanner1.parameters[0].value = bannerDto;
        // The confirm image under the banner opens the same popup as the banner itself.
        UIEventTrigger uiEventTrigger1 = bunnerObject.transform.Find("TextureConfirm").GetComponent<UIEventTrigger>();
        uiEventTrigger1.onClick.Add(onTapBanner1);

        //ページの点を作成
        if (createDotFlag)
        {
            GameObject dot = GameObject.Instantiate<GameObject>(mDotBase, mDotGrid);
            dot.name = index.ToString();
        }

        //バナーの内容を設定
        StartCoroutine(
            CommonWebRequest.Texture(
                bannerDto.ImgUrl,
                ( Texture2D texture ) =>
                {
                    // When the banner image arrives, the loading indicator is hidden and enabling
                    // TweenAlpha starts the fade-in.
                    bunnerObject.transform.Find("Loading").gameObject.SetActive(false);
                    bunnerObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
                    bunnerObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
                },
                0,
                0
                ));

        // The confirm image URL depends on the DTO's character-update flag. It loads separately
        // from the banner image, so the two callbacks can finish in either order.
        var imageUrl = HomeFreeLayoutDao.GetDailyFreeMeetImage(bannerDto.IsCharaUpdateFlag);
        StartCoroutine(
            CommonWebRequest.Texture(
                imageUrl,
                ( Texture2D texture ) =>
                {
                    bunnerObject.transform.Find("TextureConfirm").GetComponent<UITexture>().width = texture.width;
                    bunnerObject.transform.Find("TextureConfirm").GetComponent<UITexture>().height = texture.height;
                    // Sizes the confirm widget to its image and places it below the banner
                    // texture. A 60-pixel-high image under a 300-pixel-high texture lands at y =
                    // -30 - 150 = -180, and integer division drops any half pixel.
                    bunnerObject.transform.Find("TextureConfirm").localPosition = new Vector3(0, -(texture.height / 2) - bunnerObject.transform.Find("Texture").GetComponent<UITexture>().height/2, 0);
                    bunnerObject.transform.Find("TextureConfirm").GetComponent<UITexture>().mainTexture = texture;
                    bunnerObject.transform.Find("TextureConfirm").GetComponent<TweenAlpha>().enabled = true;
                },
                0,
                0
                ));

        // The banner and its confirm child both get a HomeLayoutBannerItem, because OnTapBanner
        // reads that component from whichever object raised the click.
        bunnerObject.AddComponent<HomeLayoutBannerItem>().Init<DailyFreeListDto>(bannerDto, this, HomeSceneController.E_HomeLayoutType.dailyFreeLayoutType);
        bunnerObject.transform.Find("TextureConfirm").gameObject.AddComponent<HomeLayoutBannerItem>().Init<DailyFreeListDto>(bannerDto, this, HomeSceneController.E_HomeLayoutType.dailyFreeLayoutType);

        return bunnerObject;
    }

    //バナーをタッチ
    public void OnTapBanner(DailyFreeListDto bannerDto)
    {
        // Reports the tap with the clicked object's item component, stores the DTO's first-time
        // flag in session data, then opens the daily free popup for the DTO's id.
        HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto,UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());
        SessionData.Set<bool>(SessionDataKey.DAILY_FREE_EFFECT_START_FLAG, HomeDao.IsFirstFrag[bannerDto.DailyFreeId]);
        var popup = CommonPopupManager.ShowPopup(Resources.Load <GameObject>("Prefabs/Popup/DailyFreePopup"),null );
        popup.GetComponent<DailyFreePopup>().ShowDailyFreePopup(bannerDto.DailyFreeId); 
    }

    //バナーをセットする
    public void SetBanner(
        string displayLabel,
        string IconImageUrl,
        NewDailyFreeInfoDto newDailyFreeDto,
        IList<DailyFreeListDto> dailyFreeListDto)
    {
        // The rate is 854 divided by the screen height, for example 0.5 at 1708 pixels high.
        mScreenRate = 854.0f / Screen.height;
        // The templates are children of the grids, so these lookups must happen before the
        // templates are moved out below.
        mBannerGrid = this.transform.Find("BannerGrid");
        mBannerTween = mBannerGrid.GetComponent<TweenPosition>();
        mBannerBase = mBannerGrid.Find("BannerBase").gameObject;
        mDotGrid = this.transform.Find("DotGrid");
        mDotBase = mDotGrid.Find("DotBase").gameObject;

        //バナー一覧が空だった場合はログだけ警告しておく
        NewDailyFreeInfoDto tempNewDailyFreeDto = newDailyFreeDto;
        IList<DailyFreeListDto> tempDailyFreeListDto = dailyFreeListDto;
        // A null list logs an error and returns with nothing built. An empty list returns silently
        // just after.
        if (tempDailyFreeListDto == null)
        {
            Debug.LogError("dailyFreeList is null");
            return;
        }

        mBannerDotNum = tempDailyFreeListDto.Count;
        if ( mBannerDotNum == 0 )
        {
            return ;
        }

        //バナー一覧生成
        mBannerList = new List<GameObject>();
        int tempIndex = 0;

        // Creates one banner and one dot per entry, numbered from 0 in list order.
        for (int i = 0; i < mBannerDotNum; i++)
        {
            //ドット及びバナーオブジェクトの生成
            mBannerList.Add(CreateBanner(tempIndex, dailyFreeListDto[i],newDailyFreeDto,true));
            tempIndex++;
        }

        mBannerDotNum = mBannerList.Count;

        // An empty label hides the whole header, icon included.
        if (displayLabel != string.Empty)
        {
            this.transform.Find("ContentHeader/Label").GetComponent<UILabel>().text = displayLabel;
        }
        else
        {
            this.transform.Find("ContentHeader").gameObject.SetActive(false);
        }

        //アイコン生成
        if (IconImageUrl != string.Empty)
        {
            // UITexture is added before LazyLoadTexture so the load callback can find it. The icon
            // is drawn at 22x22, and the header's sprite is switched off.
            this.transform.Find("ContentHeader/Icon").gameObject.AddComponent<UITexture>();
            this.transform.Find("ContentHeader/Icon").gameObject.AddComponent<LazyLoadTexture>().SetUrl(
                IconImageUrl,
                ( Texture2D Icon ) =>
                {
                    this.transform.Find("ContentHeader/Icon").GetComponent<UITexture>().mainTexture = Icon;
                }
                );
            this.transform.Find("ContentHeader/Icon").GetComponent<UITexture>().width = 22;
            this.transform.Find("ContentHeader/Icon").GetComponent<UITexture>().height = 22;
            this.transform.Find("ContentHeader/Icon").GetComponent<UISprite>().enabled = false;
        }

        // The templates leave the grids before they are hidden, so the grids then hold only the
        // clones.
        mBannerBase.transform.parent = this.transform;
        mDotBase.transform.parent = this.transform;

        //バナーと点を非表示にする
        mBannerBase.SetActive(false);
        mDotBase.SetActive(false);

        if (tempDailyFreeListDto.Count > 1)
        {
            Transform Margin = gameObject.transform.Find("Margin");
            // Margin drops 206 per extra banner below an offset of 166. For example, three banners
            // give y = -166 - 206*2 = -578.
            Margin.localPosition = new Vector3(0, -166 - 206 * (tempDailyFreeListDto.Count - 1), 0);
        }

       ShowFirstBanner();
   }

    public void OnHelpButton()
    {
        // Does nothing when no help URL is set; otherwise opens that URL in a WebViewPopup.
        if(HomeFreeLayoutDao.DailyFreeHelpUrl.Length <= 0){
            return;
        }

        var popup = CommonPopupManager.ShowPopup(Resources.Load <GameObject>("Prefabs/Popup/WebViewPopup"),null );
        popup.GetComponent<WebViewPopup>().SetUrl(HomeFreeLayoutDao.DailyFreeHelpUrl);
    }
}
