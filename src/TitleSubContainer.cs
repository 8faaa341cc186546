/*
 * Builds and runs a scrollable list of the current title's line-genre stories. Rows can be
 * filtered by purchase tab, by selected tags and by a name or tag search, and sorted by release
 * order in either direction. Start styles the widgets from the title's colours and starts
 * ShowGstory. On this first call ShowGstory has nothing to fade out, so it reaches no yield and
 * runs to the end at once. Its calls to CreateStory fill the tag dictionary before CreateTag reads
 * it. Every row is keyed by its position in mMGstoryDtoList, and all later handlers use that index
 * to reach the row's DTO, its GameObject and its tag IDs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using SolteDor;
using System.Collections;

public class TitleSubContainer : MonoBehaviour
{
    /** マスタDTO */
    private MTitleDto mMTitleDto;
    /// <summary>
    /// Stories of the current title with genre LINE, in the order the DAO returns them; a row's
    /// index is its position in this list.
    /// </summary>
    private IList<MGstoryDto> mMGstoryDtoList;
    /// <summary>
    /// Tag ID to that tag's Sort value, added by CreateStory for every tag seen on any story;
    /// CreateTag orders tag buttons by the value. ShowGstory never clears it, and ContainsKey keeps
    /// each tag ID to one entry.
    /// </summary>
    private IDictionary<int, int> mGstorysTagIdList = new Dictionary<int, int>();
    /// <summary>
    /// Tag IDs currently toggled on by OnTapTag; a story must carry all of them to stay visible.
    /// </summary>
    private IList<int> mOnTagIdList = new List<int>();
    /// <summary>
    /// Tag ID to the tag button built for it by CreateTag, used by OnTapTag to recolour the button.
    /// </summary>
    private IDictionary<int, GameObject> mTagObjectList = new Dictionary<int, GameObject>();
    /// <summary>
    /// Row GameObjects of the current build, keyed by list index; only stories that passed the tab
    /// filter have an entry.
    /// </summary>
    private IDictionary<int, GameObject> mGstoryObjectList = new Dictionary<int, GameObject>();
    /// <summary>
    /// List index to the distinct tag IDs of that story, filled alongside mGstoryObjectList so both
    /// hold the same keys.
    /// </summary>
    private IDictionary<int, IList<int>> mGstoryTagList = new Dictionary<int, IList<int>>();
    /** その他 */
    private Transform mStoryGrid;
    /// <summary>
    /// Hidden template row cloned by CreateStory.
    /// </summary>
    private GameObject mStoryBase;
    private UIGrid mStoryGridClass;
    private TweenAlpha mStoryGridTween;
    private UIInput mSearchInput;
    private UILabel mNotFoundStoryLabel;
    /// <summary>
    /// Also sets the three-digit row names: ascending rows are named by their index, descending
    /// ones by 999 minus it.
    /// </summary>
    private bool isSortAscending = true; // true:昇順 false:降順
    /// <summary>
    /// Part of the key under which the sort choice is stored, so this container's setting stays
    /// apart from others that use another tab value.
    /// </summary>
    private string Tab = "SUB";
    private TweenRotation mSortArrowTween;
    private UILabel mAllStoryLabel;
    private UILabel mNotPurchaseStoryLabel;
    private UILabel mPurchaseStoryLabel;
    /// <summary>
    /// Starts as ALL, the enum's default value, until a tab handler changes it.
    /// </summary>
    private TAB nowSelectTab;
    public enum TAB
    {
        ALL,
        NOT_PURCHASE,
        PURCHASE
    }

    /** チュートリアル */
    private const string TUTORIAL_PREFAB_NAME = "TitleSpinOffTutorial";

    private void Start()
    {

        // The stored sort choice is the label text itself, under a key built from the session
        // title ID and Tab. A stored NewStorySortLabel turns on descending order. When no value is
        // stored, the release label is saved, so the first visit is ascending.
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck(string.Format("TITLE_SORT_FLAG_{0}_TAB_{1}", SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID), Tab)))
        {
            if (VCPermanentData.GetData(string.Format("TITLE_SORT_FLAG_{0}_TAB_{1}", SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID), Tab)) == Message.NewStorySortLabel)
            {
                isSortAscending = false;
            }
        }
        else
        {
            VCPermanentData.SetData(string.Format("TITLE_SORT_FLAG_{0}_TAB_{1}", SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID), Tab), Message.ReleaseSortLabel);
        }
		// A missing title ID falls back to 1 with error logs. The sort key above has already been
		// built from the raw session value, before this fallback.
		int titleId = SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 0);
		if (titleId == 0)
		{
			Debug.LogError("SessionDataKey.TITLE_SCENE_TITLE_IDにID設定して遷移して下さい");
			titleId = 1;
			Debug.LogError("今はとりあえずID1として動かします");
		}

        // These lookups use fixed child paths, so renaming a child in the prefab makes Find return
        // null and these lines throw.
        mStoryGrid = transform.Find("StoryGrid");
        mStoryBase = mStoryGrid.Find("StoryBase").gameObject;
        mStoryGridTween = mStoryGrid.GetComponent<TweenAlpha>();
        mStoryGridClass = mStoryGrid.GetComponent<UIGrid>();
        mSearchInput = transform.Find("SearchContainer/Input").GetComponent<UIInput>();
        mSortArrowTween = transform.Find("StoryHeader/SelectBox/Arrow").GetComponent<TweenRotation>();

        // The template is moved out of the grid and deactivated, so Reposition leaves it out and
        // it stays a clean source for clones.
        mStoryBase.transform.parent = transform;
        mStoryBase.SetActive(false);

		mMTitleDto = MasterDao.MTitleDao.GetDto(titleId);
		mMGstoryDtoList = MasterDao.MGstoryDao.GetDtoListTitleGenre(titleId, GenreType.LINE);
		// With no title or no stories, Start stops here: no styling, no rows, no tags and no
		// tutorial.
		if (mMTitleDto == null || mMGstoryDtoList == null || mMGstoryDtoList.Count <= 0)
		{
            Debug.LogError("GSTORY IS EMPTY");
			return;
        }

        transform.Find("SearchContainer/Icon").GetComponent<UISprite>().color = mMTitleDto.TextColor1;
        (transform.Find("SearchContainer/Label").GetComponent<UILabel>()).text = Message.StorySearch;
        transform.Find("SearchContainer/Label").GetComponent<UILabel>().color = mMTitleDto.TextColor1;
        transform.Find("SearchContainer/Input").GetComponent<UISprite>().color = mMTitleDto.BgColor3;
        transform.Find("SearchContainer/Input/Icon").GetComponent<UISprite>().color = mMTitleDto.TextColor1;
        transform.Find("SearchContainer/Input/Frame").GetComponent<UISprite>().color = mMTitleDto.TextColor1;
        UILabel mInputLabel = transform.Find("SearchContainer/Input/Label").GetComponent<UILabel>();
        mInputLabel.text = Message.SearchByName;
        mInputLabel.color = mMTitleDto.TextColor1;
        mInputLabel.alpha = 0.5f;
        UIInput mInput = transform.Find("SearchContainer/Input").GetComponent<UIInput>();
        mInput.activeTextColor = mMTitleDto.TextColor1;
        mInput.caretColor = mMTitleDto.BgColor1;
        // caretColor and selectionColor take the title's BgColor1 at half opacity.
        mInput.caretColor.a = 0.5f;
        mInput.selectionColor = mMTitleDto.BgColor1;
        mInput.selectionColor.a = 0.5f;

        mAllStoryLabel = transform.Find("StoryRefine/All/Label").GetComponent<UILabel>();
        mNotPurchaseStoryLabel = transform.Find("StoryRefine/NotPurchase/Label").GetComponent<UILabel>();
        mPurchaseStoryLabel = transform.Find("StoryRefine/Purchase/Label").GetComponent<UILabel>();
        mAllStoryLabel.color = mMTitleDto.BgColor4;
        mNotPurchaseStoryLabel.color = mMTitleDto.TextColor1;
        mPurchaseStoryLabel.color = mMTitleDto.TextColor1;
        mAllStoryLabel.text = Message.AllStoryButton;
        mNotPurchaseStoryLabel.text = Message.NotPurchaseStoryButton;
        mPurchaseStoryLabel.text = Message.PurchaseStoryButton;
        transform.Find("StoryRefine/All").GetComponent<UISprite>().color = mMTitleDto.BgColor3;
        transform.Find("StoryRefine/NotPurchase").GetComponent<UISprite>().color = mMTitleDto.BgColor3;
        transform.Find("StoryRefine/Purchase").GetComponent<UISprite>().color = mMTitleDto.BgColor3;
        transform.Find("StoryRefine/All/Line").GetComponent<UISprite>().color = mMTitleDto.BgColor4;
        transform.Find("StoryRefine/NotPurchase/Line").GetComponent<UISprite>().color = mMTitleDto.BgColor4;
        transform.Find("StoryRefine/Purchase/Line").GetComponent<UISprite>().color = mMTitleDto.BgColor4;
        // At start only the All tab's underline is switched on, which matches the ALL default of
        // nowSelectTab.
        transform.Find("StoryRefine/All/Line").gameObject.SetActive(true);

        transform.Find("StoryHeader/SelectBox").GetComponent<UISprite>().color = mMTitleDto.BgColor3;
        transform.Find("StoryHeader/SelectBox/Arrow").GetComponent<UISprite>().color = mMTitleDto.TextColor1;
        transform.Find("StoryHeader/SelectBox/Frame").GetComponent<UISprite>().color = mMTitleDto.TextColor1;
        UILabel mSortLabel = transform.Find("StoryHeader/SelectBox/Label").GetComponent<UILabel>();
        // The sort label shows the mode restored above; OnSortButton later toggles by comparing
        // against this text.
        if (isSortAscending)
        {
            mSortLabel.text = Message.ReleaseSortLabel;
        }
        else
        {
            mSortLabel.text = Message.NewStorySortLabel;
        }
        mSortLabel.color = mMTitleDto.TextColor1;

        // The "not found" message is the UILabel on the StoryGrid object itself, not on a child.
        mNotFoundStoryLabel = transform.Find("StoryGrid").GetComponent<UILabel>();
        mNotFoundStoryLabel.text = string.Empty;
        mNotFoundStoryLabel.color = mMTitleDto.TextColor1;

        // Must come before CreateTag: on this first run the coroutine builds every row at once,
        // and only then is mGstorysTagIdList filled.
        StartCoroutine(ShowGstory());

        CreateTag();

        ShowSpinOffTutorial();
    }

    /** タグを作成する。 */
    private void CreateTag()
    {
        // Lays out one button per collected tag, left to right, ordered by Sort, with a 25-unit
        // gap, and wraps to a new row when the next label would pass the container width. For
        // example, with a width of 600 and labels 200 wide, the tags sit at x 0 and 225. The third
        // would end at 450 + 200 = 650 > 600, so it goes to x 0, one label height plus 25 lower,
        // and the widget grows by the same amount.
        Transform mGrid = transform.Find("TagContainer/TagTable");
        GameObject mBase = mGrid.Find("TagBase").gameObject;
        int mWidgetWidth = mGrid.GetComponent<UIWidget>().width;
        UIWidget mWidget = mGrid.GetComponent<UIWidget>();
        int mWidth = 0;
        int mHeight = 0;
        // Orders by the tag's Sort value, not by tag ID.
        var mSortData = from x in mGstorysTagIdList orderby x.Value select x;
        foreach (var tagId in mSortData)
        {
            GameObject mObject = Object.Instantiate(mBase, mGrid) as GameObject;
            mObject.name = tagId.Key.ToString();

            GameObject mInputObject = mObject.transform.Find("Background").gameObject;
            // The delegate passes the tag ID to OnTapTag by method name, so renaming OnTapTag or
            // changing its parameter breaks the binding.
            EventDelegate mEventDelegate = new EventDelegate(this, "OnTapTag");
            mEventDelegate.parameters[0].value = tagId.Key;
            UIEventTrigger mUIEventTrigger = mInputObject.GetComponent<UIEventTrigger>();
            mUIEventTrigger.onClick.Add(mEventDelegate);

            UILabel mLabel = mObject.GetComponent<UILabel>();
            mLabel.text = MasterDao.MTagDao.GetDto(tagId.Key).Name;
            mLabel.color = mMTitleDto.TextColor1;

            mInputObject.GetComponent<UISprite>().color = mMTitleDto.BgColor3;
            mObject.transform.Find("Frame").GetComponent<UISprite>().color = mMTitleDto.TextColor1;

            // The check uses the label width only, so the trailing 25-unit gap may pass the edge
            // on the last tag of a row.
            if (mWidgetWidth < mWidth + mLabel.width)
            {
                mWidth = 0;
                mHeight -= mLabel.height + 25;
                mWidget.height += mLabel.height + 25;
            }
            mObject.transform.localPosition = new Vector3(mWidth, mHeight, 0);

            mWidth += mLabel.width + 25;

            mTagObjectList.Add(tagId.Key, mObject);
        }

        // The template is destroyed once all clones exist, so CreateTag can run only once per
        // container.
        Object.Destroy(mBase);
    }

    /// <summary>
    /// Rebuilds all rows for the current tab and sort order. If rows already exist, they fade out,
    /// are scheduled for destruction after the fade plus 0.1 s, and the coroutine waits that long
    /// before building. On the first call there is no yield, so the whole body runs within
    /// StartCoroutine.
    /// </summary>
    private System.Collections.IEnumerator ShowGstory()
    {
        CommonWebRequest.GetLoadingPanel().Visible(700);

        if (0 < mGstoryObjectList.Count)
        {
            foreach (var mIndex in mGstoryObjectList)
            {
                // Objects are only scheduled for destruction here; the dictionaries are cleared
                // below, after the wait.
                Object.Destroy(mIndex.Value, mStoryGridTween.duration + 0.1f);
            }

            mStoryGridTween.from = 1;
            mStoryGridTween.to = 0;
            mStoryGridTween.ResetToBeginning();
            mStoryGridTween.PlayForward();

            yield return new WaitForSeconds(mStoryGridTween.duration + 0.1f);
        }

        mGstoryTagList.Clear();
        mGstoryObjectList.Clear();

        // Advances for every DTO, including ones the tab skips, so keys always equal list
        // positions and stay usable with mMGstoryDtoList[index].
        int mIndex2 = 0;
        bool existFlag = false; //タブによって存在しない場合の処理
        foreach (MGstoryDto dto in mMGstoryDtoList)
        {
            bool isPurchase = UserDao.isGstoryPurchase(dto.GstoryId);
            // NOT_PURCHASE builds only unpurchased stories, PURCHASE only purchased ones, and ALL
            // builds every story.
            if (nowSelectTab == TAB.NOT_PURCHASE)
            {
                if (!isPurchase)
                {
                    CreateStory(mIndex2, dto);
                    if (!existFlag) { existFlag = true; }
                }
            }
            else if (nowSelectTab == TAB.PURCHASE)
            {
                if (isPurchase)
                {
                    CreateStory(mIndex2, dto);
                    if (!existFlag) { existFlag = true; }
                }
            }
            else
            {
                CreateStory(mIndex2, dto);
                if (!existFlag) { existFlag = true; }
            }
            mIndex2 += 1;
        }
        // SearchTagStory below sets this label again from its own filter result.
        if (!existFlag)
        {
            mNotFoundStoryLabel.text = Message.NotExistStory;
        }
        else
        {
            mNotFoundStoryLabel.text = string.Empty;
        }
        // The first layout snaps into place without animation; SearchTagStory then runs with
        // animation off as well.
        mStoryGridClass.animateSmoothly = false;
        mStoryGridClass.Reposition();

        // Reapplies the selected tags and search text to the rows just built, so filters survive
        // tab and sort changes.
        SearchTagStory(false);

        CommonWebRequest.GetLoadingPanel().Invisibul();

        // The rows fade in from 0 to 1 after the loading panel is hidden.
        mStoryGridTween.from = 0;
        mStoryGridTween.to = 1;
        mStoryGridTween.ResetToBeginning();
        mStoryGridTween.PlayForward();
    }

    /// <summary>
    /// Clones one row for the DTO at index, colours and fills it, and wires its tap, drag, read and
    /// exchange handlers. It then records the story's tags in mGstoryTagList and mGstorysTagIdList.
    /// Adding the same index twice in one build would throw, because Dictionary.Add rejects a
    /// duplicate key.
    /// </summary>
    private void CreateStory(int index, MGstoryDto dto)
    {
        GameObject mCreateObject = Object.Instantiate(mStoryBase, mStoryGrid) as GameObject;
        if (isSortAscending)
        {
            // For example, index 7 becomes "007" in ascending order and "992" in descending order;
            // UpdateGstoryPurchaseState rebuilds the same name to find the row.
            mCreateObject.name = index.ToString("000");
        }
        else
        {
            mCreateObject.name = (999 - index).ToString("000");
        }

        // Rows alternate between BgColor2 and BgColor1 by list index, not by visible position, so
        // filtered lists can show two neighbours with the same colour.
        if (index % 2 == 0)
        {
            mCreateObject.GetComponent<UISprite>().color = mMTitleDto.BgColor2;
        }
        else
        {
            mCreateObject.GetComponent<UISprite>().color = mMTitleDto.BgColor1;
        }

        UILabel mLabel = mCreateObject.transform.Find("Name").GetComponent<UILabel>();
        mLabel.text = dto.Name;
        mLabel.color = mMTitleDto.TextColor1;

        mCreateObject.transform.Find("Arrow").GetComponent<UISprite>().color = mMTitleDto.TextColor2;

        // OVER and CHARACTER stories hide the rating; others show it as a 0..1 bar: an average of
        // 3.5 gives 3.5 / 5 = 0.7.
        if (dto.StoryType == StoryType.OVER || dto.StoryType == StoryType.CHARACTER)
        {
            mCreateObject.transform.Find("Rating").gameObject.SetActive(false);
            mCreateObject.transform.Find("RatingCount").gameObject.SetActive(false);
        }
        else
        {
            UIProgressBar mRating = mCreateObject.transform.Find("Rating").GetComponent<UIProgressBar>();
            mRating.value = (float)dto.RatingAverage / 5;
            mRating.foregroundWidget.color = mMTitleDto.TextColor1;
            mRating.backgroundWidget.color = mMTitleDto.TextColor1;

            UILabel mRatingCount = mCreateObject.transform.Find("RatingCount").GetComponent<UILabel>();
            mRatingCount.text = "(" + dto.RatingCount.ToString() + ")";
            mRatingCount.color = mMTitleDto.TextColor1;
        }

        // The Detail ribbon starts hidden in the template and is shown only when the story has
        // detail text.
        if (!string.IsNullOrEmpty(dto.Detail))
        {
            GameObject mDetail = mCreateObject.transform.Find("Detail").gameObject;
            UILabel mDetailLabel = mDetail.GetComponent<UILabel>();
            mDetailLabel.text = dto.Detail;
            mDetailLabel.color = mMTitleDto.TextColor2;
            mDetail.transform.Find("Ribbon").GetComponent<UISprite>().color = mMTitleDto.BgColor4;
            mDetail.SetActive(true);
        }

        // Character stories and stories with PlayLimitStoryFlag 1 get neither the Read nor the
        // Exchange button; both stay as the template left them.
        if (dto.StoryType == StoryType.CHARACTER || dto.PlayLimitStoryFlag == 1)
        {
            // キャラクター紹介の場合は下部のボタン出さない
            // お試し読み制限ストーリーの場合は下部のボタン出さない
        }else{
            // 割引中心かチェック
            bool saleFlag = false;
            // The sale flag is set by a stored pre-sale price or by a time sale reported by
            // UserDao, and it is passed to OnExchangeStory.
            if (dto.SaleBeforeExchangePoint > 0 || UserDao.isGstoryTimeSale(dto.GstoryId))
            {
                saleFlag = true;
            }

            // Readボタンの設定
            GameObject mReadButton = mCreateObject.transform.Find("ReadButton").gameObject;
            // Both buttons are wired before it is known whether they will be shown; the checks
            // below decide whether to activate each one.
            UILabel mReadButtonLabel = mReadButton.transform.Find("Label").GetComponent<UILabel>();
            mReadButtonLabel.color = mMTitleDto.TextColor1;
            mReadButton.transform.Find("Frame").GetComponent<UISprite>().color = mMTitleDto.TextColor1;
            mReadButton.GetComponent<UISprite>().color = mMTitleDto.BgColor3;
            EventDelegate mReadDelegate = new EventDelegate(this, "OnReadStory");
            mReadDelegate.parameters[0].value = index;
            mReadButton.GetComponent<UIEventTrigger>().onClick.Add(mReadDelegate);

            // Exchangeボタンの設定
            GameObject mExchangeButton = mCreateObject.transform.Find("ExchangeButton").gameObject;
            UILabel mExchangeButtonLabel = mExchangeButton.transform.Find("Label").GetComponent<UILabel>();
            mExchangeButtonLabel.color = mMTitleDto.TextColor1;
            mExchangeButton.transform.Find("Frame").GetComponent<UISprite>().color = mMTitleDto.TextColor1;
            mExchangeButton.GetComponent<UISprite>().color = mMTitleDto.BgColor3;
            // Parameter order must match OnExchangeStory(index, storyId, saleFlag), since
            // EventDelegate fills the parameters by position.
            EventDelegate mExchangeDelegate = new EventDelegate(this, "OnExchangeStory");
            mExchangeDelegate.parameters[0].value = index;
            mExchangeDelegate.parameters[1].value = dto.GstoryId;
            mExchangeDelegate.parameters[2].value = saleFlag;
            mExchangeButton.GetComponent<UIEventTrigger>().onClick.Add(mExchangeDelegate);


            bool isPurchase = UserDao.isGstoryPurchase(dto.GstoryId);
            // Read appears for purchased stories or ones with a free chapter. Its label is Read
            // when purchased or priced at 0 or less. Otherwise it is AllFreeRead for
            // AllStoryFreeFlag 1 or 2, and TrialRead for any other flag.
            if (isPurchase || dto.FreeChapterId != 0)
            {
                if (isPurchase || dto.ExchangePoint <= 0)
                {
                    //購入済みの場合と　無料のものは完全閲覧ストーリー返る
                    mReadButtonLabel.text = Message.Read;
                }
                else if (dto.AllStoryFreeFlag == 1){
                    mReadButtonLabel.text = Message.AllFreeRead;
                    //完全閲覧ストーリー
                }
                else if (dto.AllStoryFreeFlag == 2){
                    mReadButtonLabel.text = Message.AllFreeRead;
                }
                else{
                    mReadButtonLabel.text = Message.TrialRead;
                    //一部読み
                }
                mReadButton.SetActive(true);
                // Readボタン表示
            }

            // Exchange appears only for unpurchased stories with a positive price.
            if (!isPurchase && 0 < dto.ExchangePoint)
            {
                mExchangeButtonLabel.text = string.Format(Message.ExchangePointText, dto.ExchangePoint.ToString());
                mExchangeButton.SetActive(true);

                // 割引の場合はラベルを違うものに切り替え
                if(dto.SaleBeforeExchangePoint > 0)
                {
                    Transform mSaleObject = mExchangeButton.transform.Find("SaleObject");
                    UILabel mBeforePointLabel = mSaleObject.Find("BeforePointLabel").GetComponent<UILabel>();
                    UILabel mAfterPointLabel = mSaleObject.Find("AfterPointLabel").GetComponent<UILabel>();
                    UILabel mDiscountLabel = mSaleObject.Find("DiscountLabel").GetComponent<UILabel>();

                    // For example, a pre-sale price of 300 and a price of 200 give 100. The sale
                    // panel with struck-through old price replaces the plain label only when this
                    // difference is positive.
                    double mDiscountPoint = dto.SaleBeforeExchangePoint - dto.ExchangePoint;
                    mBeforePointLabel.text = string.Format(Message.ExchangePointText, dto.SaleBeforeExchangePoint);
                    mAfterPointLabel.text = string.Format(Message.SaleAfterPoint, dto.ExchangePoint);
                    mDiscountLabel.text = string.Format(Message.SaleDiscountPoint, mDiscountPoint);

                    mBeforePointLabel.color = mMTitleDto.TextColor1;
                    mAfterPointLabel.color = mMTitleDto.TextColor1;
                    mSaleObject.Find("LineSprite").GetComponent<UISprite>().color = mMTitleDto.TextColor1;

                    if (mDiscountPoint > 0)
                    {
                        mExchangeButton.transform.Find("Label").gameObject.SetActive(false);
                        mSaleObject.gameObject.SetActive(true);
                    }
                }
            }

        }

        // A tap on the row opens the detail popup; drag start and end go to the scene's
        // TitleSceneController, which must exist as an object named Controller.
        EventDelegate mEventDelegate = new EventDelegate(this, "OnTapStory");
        mEventDelegate.parameters[0].value = index;
        UIEventTrigger mUIEventTrigger = mCreateObject.GetComponent<UIEventTrigger>();
        mUIEventTrigger.onClick.Add(mEventDelegate);
        TitleSceneController controller = GameObject.Find("Controller").gameObject.GetComponent<TitleSceneController>();
        EventDelegate mDragEventDelegateStart = new EventDelegate(controller, "OnDragStart");
        mUIEventTrigger.onDragStart.Add(mDragEventDelegateStart);
        EventDelegate mDragEventDelegateEnd = new EventDelegate(controller, "FricChangeTab");
        mUIEventTrigger.onDragEnd.Add(mDragEventDelegateEnd);
        // The icon loads lazily. When the texture arrives, the loading marker is hidden, the
        // texture is set at alpha 0, and the Icon's TweenAlpha is enabled.
        mCreateObject.AddComponent<LazyLoadTexture>().SetUrl(dto.ImgUrl, (Texture2D texture) =>
        {
            mCreateObject.transform.Find("Loading").gameObject.SetActive(false);
            UITexture mTextuer = mCreateObject.transform.Find("Icon").GetComponent<UITexture>();
            mTextuer.mainTexture = texture;
            mTextuer.alpha = 0;
            mCreateObject.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;
        });

        mCreateObject.transform.Find("NewBand").gameObject.SetActive(dto.NewStoryFlag);

        mCreateObject.SetActive(true);

        // タグIDリストを作成
        IList<RGstoryTagDto> mDtoList = MasterDao.RGstoryTagDao.GetDtoListGstory(dto.GstoryId);
        // Collects this story's distinct tag IDs; a repeated tag relation is added only once.
        IList<int> mTagIdList = new List<int>(mDtoList.Count);
        foreach (var mDto in mDtoList)
        {
            if (!mGstorysTagIdList.ContainsKey(mDto.TagId))
            {
                // Each new tag's Sort value is read from the master data the first time any story
                // uses that tag.
                mGstorysTagIdList.Add(mDto.TagId, MasterDao.MTagDao.GetDto(mDto.TagId).Sort);
            }
            if (!mTagIdList.Contains(mDto.TagId))
            {
                mTagIdList.Add(mDto.TagId);
            }
        }

        // Both maps use the same index key, which SearchTagStory relies on when it reads them side
        // by side.
        mGstoryTagList.Add(index, mTagIdList);
        mGstoryObjectList.Add(index, mCreateObject);
    }

    public void OnTapStory(int index)        //ストーリー開ながら一つのものを読む時
    {
        // The index is the list position bound when the row was built.
        MGstoryDto mDto = mMGstoryDtoList[index];

        //作品詳細ポップアップ
        GameObject storyDetailPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"),
            () => StartCoroutine(ShowGstory()));

        // When the detail popup closes, the whole list is rebuilt, which picks up any purchase
        // made inside it.
        storyDetailPopup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(mDto.GstoryId);

    }

    /// <summary>
    /// クーポンの有無をチェック
    /// </summary>
    public void OnExchangeStory(int index, int storyId, bool saleFlag)
    {
        // Runs the coupon lookup as a coroutine, because the request must finish before the popup
        // can be chosen.
        StartCoroutine(CouponCheck(index, storyId, saleFlag));
    }

    /// <summary>
    /// ストーリークーポンの存在
    /// </summary>
    public IEnumerator CouponCheck(int index, int storyId, bool saleFlag)
    {
        // The DAO is reset before each request, so its coupon list and item ID reflect only this
        // story.
        GetCouponListDao.Reset();

        var dicdic = new Dictionary<string, object>()
        {
            { "m_gstory_id", storyId },
        };

        yield return StartCoroutine(GetCouponListDao.Using(dicdic));
        IList<GetCouponListDto> getCouponList = GetCouponListDao.GetCouponList;
        if (getCouponList.Count != 0)
        {
            // 取得できるクーポンがある場合
            int mExchangeGetItemId = GetCouponListDao.MExchangeGetItemId;
            // The coupon type is passed to the popup as the fixed value 4.
            int couponType = 4;

            // When either popup closes, only this row's buttons are refreshed; the list is not
            // rebuilt.
            GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangeCouponPopup"),
                () => UpdateGstoryPurchaseState(index));

            popup.GetComponent<GstoryExchangeCouponPopup>().SetLayout(mExchangeGetItemId, storyId, couponType, index, saleFlag);
        }
        else
        {
            // With no coupon available, the normal exchange popup opens instead.
            SetPurchaseButton(index);
        }
    }

    /// <summary>
    /// 購入ボタン
    /// </summary>
    public void SetPurchaseButton(int index)
    {
        // 購入ボタン
        MGstoryDto mGstoryDto = mMGstoryDtoList[index];

        // Opens the plain exchange popup for the story at index; closing it refreshes only that
        // row.
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangePopup"),
            () => UpdateGstoryPurchaseState(index));
        popup.GetComponent<GstoryExchangePopup>().SetData(mGstoryDto.GstoryId);
    }

    /// <summary>
    /// Re-evaluates the Read and Exchange buttons of one row after an exchange popup closes. It
    /// finds the row by the same name scheme CreateStory used, so isSortAscending must still match
    /// the value the row was built with. Unlike CreateStory, it also hides the Exchange button once
    /// the story is purchased.
    /// </summary>
    private void UpdateGstoryPurchaseState(int index)
	{
		MGstoryDto dto = mMGstoryDtoList[index];

        // ストーリータイプが　キャラ紹介とおためし読みNG
        if (dto.StoryType == StoryType.CHARACTER || dto.PlayLimitStoryFlag == 1)
        {
            // These story types never had buttons, so there is nothing to refresh.
            return;
        }

		string objName = string.Empty;
		if (isSortAscending)
		{
			objName = index.ToString("000");
		}
		else
		{
			objName = (999 - index).ToString("000");
		}

		// The lookup is among mStoryGrid's direct children only; a row currently moved out by
		// SearchTagStory is not found there.
		GameObject mCreateObject = mStoryGrid.Find(objName).gameObject;

		// 読むボタン
		GameObject mReadButton = mCreateObject.transform.Find("ReadButton").gameObject;
        UILabel mReadButtonLabel = mReadButton.transform.Find("Label").GetComponent<UILabel>();

		// 購入ボタン
		GameObject mExchangeButton = mCreateObject.transform.Find("ExchangeButton").gameObject;
		UILabel mExchangeButtonLabel = mExchangeButton.transform.Find("Label").GetComponent<UILabel>();
        
		bool isPurchase = UserDao.isGstoryPurchase(dto.GstoryId);
        // Same label rules as in CreateStory: Read when purchased or priced at 0 or less,
        // otherwise AllFreeRead or TrialRead by AllStoryFreeFlag.
        if (isPurchase || dto.FreeChapterId != 0)
		{
            if (isPurchase || dto.ExchangePoint <= 0)
            {
                //購入済みの場合と　無料のものは完全閲覧ストーリー返る
                mReadButtonLabel.text = Message.Read;
            }
            else if(dto.AllStoryFreeFlag == 1){
                mReadButtonLabel.text = Message.AllFreeRead;
                //完全閲覧ストーリー
            }
            else if (dto.AllStoryFreeFlag == 2)
            {
                mReadButtonLabel.text = Message.AllFreeRead;
            }
            else{
                mReadButtonLabel.text = Message.TrialRead;
                //一部読み
            }
            mReadButton.SetActive(true);
            // Readボタン表示
		}

		if (!isPurchase && 0 < dto.ExchangePoint)
		{
			mExchangeButtonLabel.text = string.Format(Message.ExchangePointText, dto.ExchangePoint.ToString());
			mExchangeButton.SetActive(true);
		}
		else
		{
			mExchangeButton.SetActive(false);
		}
	}

    public void OnReadStory(int index)        //読むボタン
    {
        // Continues the story from the user's saved scenario, then loads the story scene.
        MGstoryDto mDto = mMGstoryDtoList[index];

        // Both resume values are read per story from UserDao and stored in session by StoryHelper
        // before the scene change.
        int scenarioId = UserDao.GetGstoryContinueScenario(mDto.GstoryId);
        int chapterStoryType = UserDao.GetGstoryContinueChapterStoryType(mDto.GstoryId);

        StoryHelper.SetContinueSession(mDto.GstoryId, scenarioId);
        StoryHelper.SetSpecialStorySession(mDto.StoryType, chapterStoryType);
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    /// <summary>
    /// タグをタップされた時。
    /// </summary>
    /// <param name="tagId">タグID</param>
    public void OnTapTag(int tagId)
    {
        // Toggles the tag on or off and swaps its text and background colours to mark the state.
        // The indexer throws for a tag ID that CreateTag never built.
        GameObject mTagObject = mTagObjectList[tagId];
        if (mOnTagIdList.Contains(tagId))
        {
            mOnTagIdList.Remove(tagId);
            mTagObject.GetComponent<UILabel>().color = mMTitleDto.TextColor1;
            mTagObject.transform.Find("Background").GetComponent<UISprite>().color = mMTitleDto.BgColor3;
        }
        else
        {
            mOnTagIdList.Add(tagId);
            mTagObject.GetComponent<UILabel>().color = mMTitleDto.BgColor3;
            mTagObject.transform.Find("Background").GetComponent<UISprite>().color = mMTitleDto.TextColor1;
        }

        // Filters run with animation on, so rows slide into their new places.
        SearchTagStory(true);
    }

    public void OnTextSearch()
    {
        // Called for search input; it re-filters the existing rows without rebuilding them.
        SearchTagStory(true);
    }

    public void OnSortButton()
    {
        // The next state is chosen from the label text, and the new label is stored under the same
        // key Start reads.
        UILabel mSortLabel = transform.Find("StoryHeader/SelectBox/Label").GetComponent<UILabel>();
        if (mSortLabel.text == Message.ReleaseSortLabel)
        {
            mSortLabel.text = Message.NewStorySortLabel;
            VCPermanentData.SetData(string.Format("TITLE_SORT_FLAG_{0}_TAB_{1}", SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID), Tab), Message.NewStorySortLabel);
        }
        else
        {
            mSortLabel.text = Message.ReleaseSortLabel;
            VCPermanentData.SetData(string.Format("TITLE_SORT_FLAG_{0}_TAB_{1}", SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID), Tab), Message.ReleaseSortLabel);
        }

        // The arrow tween plays forward when switching to ascending and in reverse when switching
        // to descending.
        if (isSortAscending)
        {
            mSortArrowTween.PlayReverse();
            isSortAscending = false;
        }
        else
        {
            mSortArrowTween.PlayForward();
            isSortAscending = true;
        }

        // Rows must be rebuilt because their names, which set their order, depend on
        // isSortAscending.
        StartCoroutine(ShowGstory());
    }

    /// <summary>
    /// Shows or hides existing rows from the selected tags and the search text. Rows that pass are
    /// parented under mStoryGrid and activated. Rows that fail are shifted 854 units down, parented
    /// under this container and deactivated, which takes them out of the grid's layout. It then
    /// sets the not-found label and repositions the grid.
    /// </summary>
    private void SearchTagStory(bool animateSmoothly)
    {
        bool isExistStory = false;

        string inputKey = mSearchInput.value;
        if (0 < inputKey.Length)
        {
            // Full-width spaces become ASCII spaces, and story names get the same change before
            // matching, so either kind of space matches. Tag names are compared without this
            // change.
            inputKey = inputKey.Replace("　", " ");
        }

        // With no tag selected, only the rows that exist are checked; an empty search shows them
        // all.
        if (mOnTagIdList.Count <= 0)
        {
            foreach (int mIndex in mGstoryObjectList.Keys)
            {
                GameObject mObject = mGstoryObjectList[mIndex];

                if (0 < inputKey.Length)
                {
                    bool findFlag = false;
                    MGstoryDto mGstoryDto = mMGstoryDtoList[mIndex];
                    // Matching is a substring search with IndexOf(string), which is
                    // culture-sensitive and case-sensitive. A story also matches when any of its
                    // tag names contains the text.
                    if (0 <= mGstoryDto.Name.Replace("　", " ").IndexOf(inputKey))
                    {
                        findFlag = true;
                    }
                    else
                    {
                        IList<RGstoryTagDto> mTagDto = MasterDao.RGstoryTagDao.GetDtoListGstory(mGstoryDto.GstoryId);
                        foreach (var mD in mTagDto)
                        {
                            if (0 <= MasterDao.MTagDao.GetDto(mD.TagId).Name.IndexOf(inputKey))
                            {
                                findFlag = true;
                                break;
                            }
                        }
                    }

                    if (findFlag)
                    {
                        mObject.transform.parent = mStoryGrid;
                        mObject.SetActive(true);
                        isExistStory = true;
                    }
                    else
                    {
                        mObject.transform.localPosition = new Vector3(mObject.transform.localPosition.x, mObject.transform.localPosition.y - 854, mObject.transform.localPosition.z);
                        mObject.transform.parent = transform;
                        mObject.SetActive(false);
                    }
                }
                else
                {
                    mObject.transform.parent = mStoryGrid;
                    mObject.SetActive(true);
                    isExistStory = true;
                }
            }
        }
        else
        {
            // With tags selected, the loop walks the whole list and skips stories by tab with the
            // same rules as ShowGstory, so each index it looks up has a built row.
            int mIndex = 0;
            foreach (MGstoryDto mGstoryDto in mMGstoryDtoList)
            {
                bool isPurchase = UserDao.isGstoryPurchase(mGstoryDto.GstoryId);
                if (nowSelectTab == TAB.NOT_PURCHASE && isPurchase){
                    mIndex += 1;
                    continue;
                }
                if (nowSelectTab == TAB.PURCHASE && !isPurchase){
                    mIndex += 1;
                    continue;
                }

                bool mTagFindFlag = true;
                IList<int> mTagIdList = mGstoryTagList[mIndex];
                // AND match: a single selected tag missing from the story hides it. For example,
                // with tags 3 and 5 on, a story tagged only 3 is hidden.
                foreach (var mTagId in mOnTagIdList)
                {
                    if (!mTagIdList.Contains(mTagId))
                    {
                        mTagFindFlag = false;
                        break;
                    }
                }

                GameObject mObject = mGstoryObjectList[mIndex];
                if (mTagFindFlag)
                {
                    if (0 < inputKey.Length)
                    {
                        bool findFlag = false;
                        if (0 <= mGstoryDto.Name.Replace("　", " ").IndexOf(inputKey))
                        {
                            findFlag = true;
                        }
                        else
                        {
                            IList<RGstoryTagDto> mTagDto = MasterDao.RGstoryTagDao.GetDtoListGstory(mGstoryDto.GstoryId);
                            foreach (var mD in mTagDto)
                            {
                                if (0 <= MasterDao.MTagDao.GetDto(mD.TagId).Name.IndexOf(inputKey))
                                {
                                    findFlag = true;
                                    break;
                                }
                            }
                        }

                        if (findFlag)
                        {
                            mObject.transform.parent = mStoryGrid;
                            mObject.SetActive(true);
                            isExistStory = true;
                        }
                        else
                        {
                            mObject.transform.localPosition = new Vector3(mObject.transform.localPosition.x, mObject.transform.localPosition.y - 854, mObject.transform.localPosition.z);
                            mObject.transform.parent = transform;
                            mObject.SetActive(false);
                        }
                    }
                    else
                    {
                        mObject.transform.parent = mStoryGrid;
                        mObject.SetActive(true);
                        isExistStory = true;
                    }
                }
                else
                {
                    mObject.transform.localPosition = new Vector3(mObject.transform.localPosition.x, mObject.transform.localPosition.y - 854, mObject.transform.localPosition.z);
                    mObject.transform.parent = transform;
                    mObject.SetActive(false);
                }

                mIndex += 1;
            }
        }

        // The label shows NotExistStory when no row is visible after filtering.
        if (isExistStory)
        {
            mNotFoundStoryLabel.text = string.Empty;
        }
        else
        {
            mNotFoundStoryLabel.text = Message.NotExistStory;
        }

        mStoryGridClass.animateSmoothly = animateSmoothly;
        mStoryGridClass.Reposition();
    }

    private void ShowSpinOffTutorial()
    {
        // The tutorial appears only when UserDao reports that the spin-off tutorial should be
        // displayed.
        bool isSpinOffTutorial = UserDao.GetDtoTutoriaDisplay(TutorialType.TitleSceneSpinOff, 0);
        if (isSpinOffTutorial)
        {
            // The mask over the tag area stays on until OnTutorialSpinOffClose.
            transform.Find("TagContainer/TutorialMask").gameObject.SetActive(true); 

            var Prefab = (GameObject)Resources.Load("Prefabs/Panel/Tutorial/" + TUTORIAL_PREFAB_NAME);
            var mTutorialObject = Instantiate(Prefab) as GameObject;
            mTutorialObject.name = TUTORIAL_PREFAB_NAME;
            // Setting Transform.parent keeps the world scale, so the local scale is reset to 1
            // afterwards to match the camera's space.
            mTutorialObject.transform.parent = GameObject.Find("UIRoot/MainCamera").transform;
            Vector3 localScale = mTutorialObject.transform.localScale;
            localScale = new Vector3(1f, 1f, 1f);
            mTutorialObject.transform.localScale = localScale;

            // Tapping the tutorial background closes it.
            EventDelegate eventDelegate = new EventDelegate(this, "OnTutorialSpinOffClose");
            UIEventTrigger eventTrigger = mTutorialObject.transform.Find("BackGround").GetComponent<UIEventTrigger>();
            eventTrigger.onClick.Add(eventDelegate);

            // チュートリアルの内容を切り替える
            mTutorialObject.transform.Find("CaptionSprite/Label").GetComponent<UILabel>().text = Message.TutorialMessage7;

            // The tutorial state is sent through TutorialUpdateDao as soon as the tutorial is
            // shown, not when it closes.
            StartCoroutine(TutorialUpdateDao.Using(TutorialType.TitleSceneSpinOff, true));

        }
    }

    public void OnTutorialSpinOffClose()
    {
        // Finds the tutorial by its fixed name under UIRoot/MainCamera, which ShowSpinOffTutorial
        // set, and destroys it.
        transform.Find("TagContainer/TutorialMask").gameObject.SetActive(false);
        // チュートリアルを非表示にする
        Destroy(GameObject.Find("UIRoot/MainCamera").transform.Find(TUTORIAL_PREFAB_NAME).gameObject);
    }

    public void OnTapAllStory()
    {
        // The tab is set before the rebuild starts, because ShowGstory reads nowSelectTab when it
        // builds the rows.
        nowSelectTab = TAB.ALL;

        //リセットかけてストーリー全表示する処理
        StartCoroutine(ShowGstory());

        mAllStoryLabel.color = mMTitleDto.BgColor4;
        mNotPurchaseStoryLabel.color = mMTitleDto.TextColor1;
        mPurchaseStoryLabel.color = mMTitleDto.TextColor1;
        transform.Find("StoryRefine/All/Line").gameObject.SetActive(true);
        transform.Find("StoryRefine/NotPurchase/Line").gameObject.SetActive(false);
        transform.Find("StoryRefine/Purchase/Line").gameObject.SetActive(false);
    }

    public void OnTapNotPurchaseStory()
    {
        // Shows only unpurchased stories and moves the highlight colour and underline to this tab.
        nowSelectTab = TAB.NOT_PURCHASE;

        StartCoroutine(ShowGstory());
        mAllStoryLabel.color = mMTitleDto.TextColor1;
        mNotPurchaseStoryLabel.color = mMTitleDto.BgColor4;
        mPurchaseStoryLabel.color = mMTitleDto.TextColor1;
        transform.Find("StoryRefine/All/Line").gameObject.SetActive(false);
        transform.Find("StoryRefine/NotPurchase/Line").gameObject.SetActive(true);
        transform.Find("StoryRefine/Purchase/Line").gameObject.SetActive(false);
    }

    public void OnTapPurchaseStory()
    {
        // Shows only purchased stories; the tab highlight follows the same pattern as the other
        // two handlers.
        nowSelectTab = TAB.PURCHASE;

        StartCoroutine(ShowGstory());
        mAllStoryLabel.color = mMTitleDto.TextColor1;
        mNotPurchaseStoryLabel.color = mMTitleDto.TextColor1;
        mPurchaseStoryLabel.color = mMTitleDto.BgColor4;
        transform.Find("StoryRefine/All/Line").gameObject.SetActive(false);
        transform.Find("StoryRefine/NotPurchase/Line").gameObject.SetActive(false);
        transform.Find("StoryRefine/Purchase/Line").gameObject.SetActive(true);
    }
}
