/*
 * Shows a closet popup in which one character's items, grouped into four tabs (dress, comment
 * pack, background, background music), are listed, filtered, selected and then saved.
 * ShowClosetPopup fixes the character id. StartTask fills the labels, binds the click handlers and
 * waits for MyRoomClosetDao to load the item lists. ChangeTab then builds each tab's grid the
 * first time that tab is opened, through CreateClosetTabContainer and CreateClosetItem, and fades
 * it in. Item taps update the per-tab selected ids and notice texts kept in fields. The decide
 * button turns those notices into a confirmation message; on Yes, onDecideButton sends paired type
 * and id lists through MyRoomSettingDao. The open tab and the character id are kept in SessionData
 * across openings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Awake must run before ShowClosetPopup, because every handler and builder relies on the
/// transforms and components Awake caches.
/// </summary>
public class MyRoomClosetPopup : MonoBehaviour
{
    // ポップアップ表示フラグ
    private const int FLAG_ON = 1;
    /// <summary>
    /// Each flag field on ClosetItemDto is compared against these two values. Most checks test for
    /// FLAG_ON, but the OWN filter tests ReleaseFlag == FLAG_OFF.
    /// </summary>
    private const int FLAG_OFF = 0;

    /// <summary>
    /// フィルターボタン区分
    /// </summary>
    public enum FILTER
    {
        /// <summary>
        /// ALL lists every item of a tab. OWN skips items whose ReleaseFlag is off, but those items
        /// still use up an index (see CreateClosetTabContainer).
        /// </summary>
        ALL,
        OWN,
    }

    /// <summary>
    /// 備品タブ区分
    /// </summary>
    public enum TAB
    {
        /// <summary>
        /// DEFAULT means no tab was requested. StartCreateClosetContainer replaces it with the tab
        /// stored in the session, and ChangeTab treats it the same as DRESS_TAB.
        /// </summary>
        DEFAULT = 0, // デフォルト
        DRESS_TAB = 1, // ドレスタブ
        COMMENT_PACK_TAB = 2, // クチコミパックタブ
        BACKGROUND_TAB = 3, // 背景タブ
        BACKGROUNDMUSIC_TAB = 4, // 背景音楽タブ
    }

    /// <summary>
    /// 備品タイプ区分
    /// </summary>
    public const int CLOSET_ITEM_TYPE_DRESS = 1;
    /// <summary>
    /// These values choose which built flag and which DAO counts apply, and they are sent to the
    /// server as setting_type. Each value matches the number of the TAB member for the same kind of
    /// item.
    /// </summary>
    public const int CLOSET_ITEM_TYPE_COMMENT = 2;
    public const int CLOSET_ITEM_TYPE_BG = 3;
    public const int CLOSET_ITEM_TYPE_BGM = 4;

    /// <summary>
    /// Local position given to each cloned grid inside its cloned table.
    /// </summary>
    private readonly Vector3 GRID_POSITION = new Vector3(75f, -90f, 0f);
    private Transform mClosetScroll;
    private UIPanel mClosetScrollPanel;
    private UIScrollView mClosetScrollView;

    private UILabel pointLabel;
    private UILabel heartLabel;
    private UILabel possessionNumberLabel;

    private GameObject mDressTab;
    private GameObject mCommentPackTab;
    private GameObject mBackGroundTab;
    private GameObject mBackGroundMusicTab;
    private UILabel mDressTabLabel;
    private UILabel mCommentPackTabLabel;
    private UILabel mBackGroundTabLabel;
    private UILabel mBackGroundMusicTabLabel;
    private GameObject mDressContainer;
    private GameObject mCommentPackContainer;
    private GameObject mBackGroundContainer;
    private GameObject mBackGroundMusicContainer;
    /// <summary>
    /// Tab currently on screen. ChangeTab updates it only after its animations finish, so during a
    /// transition it still names the old tab that is fading out.
    /// </summary>
    private TAB nowSelectTab = TAB.DRESS_TAB;
    private TweenColor mDressTabTweenColor;
    private TweenColor mCommentPackTabTweenColor;
    private TweenColor mBackGroundTabTweenColor;
    private TweenColor mBackGroundMusicTabTweenColor;

    /// <summary>
    /// Each flag turns true once that tab's grid has been built. A tab that is visited again is not
    /// rebuilt, a filter change clears all four flags, and onDecideButton only sends settings for
    /// tabs whose flag is set.
    /// </summary>
    private bool isCreatedDressTab = false;
    private bool isCreatedCommentPackTab = false;
    private bool isCreatedBackgroundTab = false;
    private bool isCreatedBackGroundMusicTab = false;

    // スイッチ
    private Transform allButtonTransform;
    private Transform ownButtonTransform;
    private UIEventTrigger allButtonEvent;
    private UIEventTrigger ownButtonEvent;
    private FILTER nowFilterButton = FILTER.ALL;
    /// <summary>
    /// Blocks filter taps while a filter-triggered rebuild runs. ChangeTab clears it when it
    /// finishes.
    /// </summary>
    private bool isFilterChanging = false;

    /// <summary>
    /// Target local positions for the tab bar, one per tab from left to right, all with the same y.
    /// </summary>
    private readonly Vector3 tabTweenPositionDress = new Vector3(-162f, -18f, 0f);
    private readonly Vector3 tabTweenPositionCommentPack = new Vector3(-55f, -18f, 0f);
    private readonly Vector3 tabTweenPositionBackGround = new Vector3(55f, -18f, 0f);
    private readonly Vector3 tabTweenPositionBackGroundMusic = new Vector3(162f, -18f, 0f);
    private GameObject mDecideButton;

    private Transform tabBar;
    private TweenPosition tabBarTween;

    // カラーチェンジ関数において使用している変数
    private TAB nowCreateTab = TAB.DEFAULT;
    private bool nowCreating = false;
    private bool isChanging = false;
    /// <summary>
    /// True for the first ChangeTab and again after each filter change. It makes ChangeTab skip the
    /// same-tab check, snap the bar into place and only fade in, without fading out the old tab.
    /// </summary>
    private bool isShowPopupFirst = true;

    /// <summary>
    /// Selected item id per tab, where 0 means none. Comment packs use a list because several can
    /// be selected at once. Items already active on the server seed these values while the grid is
    /// built.
    /// </summary>
    private int nowSelectItemDress = 0;
    private List<int> nowSelectItemCommentPack = new List<int>();
    private int nowSelectItemBgImage = 0;
    private int nowSelectItemBgm = 0;

    /// <summary>
    /// Notice lines shown in the confirmation popup. A single-item notice carries a trailing "\n"
    /// when set. The comment pack list holds one entry per changed pack and gets its newline added
    /// in onComfirmPopup.
    /// </summary>
    private string nowSelectItemDressName = string.Empty;
    private List<string> nowSelectItemCommentPackName = new List<string>();
    private string nowSelectItemBgImageName = string.Empty;
    private string nowSelectItemBgmName = string.Empty;
    /// <summary>
    /// Character whose closet is shown. It is sent as chara_id on both the load request and the
    /// save request.
    /// </summary>
    private int closetCharaId;

    private void Awake()
    {
        // Transform.Find returns null when a path is missing from the prefab, and the chained
        // GetComponent call would then throw. Every child path looked up here must exist.
        mClosetScroll = transform.Find("ScrollPanel");
        mClosetScrollPanel = mClosetScroll.GetComponent<UIPanel>();
        mClosetScrollView = mClosetScroll.GetComponent<UIScrollView>();

        // Header text is fixed once here. The tab texts and point texts are refreshed on each
        // ShowClosetPopup in SetBasicInfomation.
        transform.Find("Header/Label").GetComponent<UILabel>().text = Message.ClosetPopupHeaderLabel;

        pointLabel = transform.Find("PointInfo/PointIcon/PointLabel").gameObject.GetComponent<UILabel>();
        heartLabel = transform.Find("PointInfo/HeartIcon/HeartLabel").gameObject.GetComponent<UILabel>();

        possessionNumberLabel = transform.Find("PossessionNumber").GetComponent<UILabel>();

        mDressTab = transform.Find("TabPanel/DressTab").gameObject;
        mCommentPackTab = transform.Find("TabPanel/CommentPackTab").gameObject;
        mBackGroundTab = transform.Find("TabPanel/BackGroundTab").gameObject;
        mBackGroundMusicTab = transform.Find("TabPanel/BackGroundMusicTab").gameObject;
        mDressTabLabel = mDressTab.GetComponent<UILabel>();
        mCommentPackTabLabel = mCommentPackTab.GetComponent<UILabel>();
        mBackGroundTabLabel = mBackGroundTab.GetComponent<UILabel>();
        mBackGroundMusicTabLabel = mBackGroundMusicTab.GetComponent<UILabel>();

        mDressContainer = transform.Find("ScrollPanel/DressContainer").gameObject;
        mCommentPackContainer = transform.Find("ScrollPanel/CommentPackContainer").gameObject;
        mBackGroundContainer = transform.Find("ScrollPanel/BackGroundContainer").gameObject;
        mBackGroundMusicContainer = transform.Find("ScrollPanel/BackGroundMusicContainer").gameObject;

        mDressTabTweenColor = transform.Find("TabPanel/DressTab").GetComponent<TweenColor>();
        mCommentPackTabTweenColor = transform.Find("TabPanel/CommentPackTab").GetComponent<TweenColor>();
        mBackGroundTabTweenColor = transform.Find("TabPanel/BackGroundTab").GetComponent<TweenColor>();
        mBackGroundMusicTabTweenColor = transform.Find("TabPanel/BackGroundMusicTab").GetComponent<TweenColor>();

        tabBar = transform.Find("TabPanel/TabBar");

        allButtonTransform = transform.Find("FilterButtonPanel/AllButton");
        ownButtonTransform = transform.Find("FilterButtonPanel/OwnButton");
        // The filter buttons' triggers are cached so SetFilterButtonEvent can bind them. Their
        // sprites and label colors are swapped later by SetFilterButton.
        allButtonEvent = allButtonTransform.GetComponent<UIEventTrigger>();
        ownButtonEvent = ownButtonTransform.GetComponent<UIEventTrigger>();

        allButtonTransform.Find("Label").GetComponent<UILabel>().text = Message.ClosetPopupItemAll;
        ownButtonTransform.Find("Label").GetComponent<UILabel>().text = Message.ClosetPopupItemGet;

        mDecideButton = transform.Find("SettingButton/Button").gameObject;
    }

    // Start is called before the first frame update
    private void Start(){}

    // ポップアップ起動
    public void ShowClosetPopup(int charaId = 0, TAB closetTab = TAB.DEFAULT)
    {
        // A charaId of 0 reuses the id stored in the session by an earlier call. A nonzero id is
        // stored there for later calls.
        if (charaId != 0)
        {
            SessionData.Set(SessionDataKey.MYROOM_CLOSET_CHARA_ID, charaId);
            closetCharaId = charaId;
        }
        else
        {
            closetCharaId = SessionData.Get<int>(SessionDataKey.MYROOM_CLOSET_CHARA_ID);
        }

        // DEFAULT is kept here and resolved after the data load, in StartCreateClosetContainer.
        nowSelectTab = closetTab;

        StartCoroutine(StartTask());
    }

    private IEnumerator StartTask()
    {
        // Labels and click handlers are set up before the request. The tab build waits for the
        // request so that the DAO lists are filled when ChangeTab reads them.
        SetBasicInfomation();
        SetBasicAction();

        MyRoomClosetDao.Reset();
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("chara_id", closetCharaId);
        // Yielding on the nested coroutine suspends StartTask until the closet request has
        // finished.
        yield return StartCoroutine(MyRoomClosetDao.Using(sendDic));

        // Not awaited: StartTask ends as soon as the build coroutine has been started.
        StartCoroutine(StartCreateClosetContainer());
    }

    // ポップアップ関連に関する設定
    private void SetBasicInfomation()
    {
        // Values from UserDao are turned into strings and placed into message templates.
        pointLabel.text = string.Format(Message.LoveCharaClosetPopupPointText, UserDao.TotalPoint.ToString());
        heartLabel.text = string.Format(Message.LoveCharaClosetPopupHeartText, UserDao.Heart.ToString());
        mDressTab.transform.GetComponent<UILabel>().text = Message.ClosetPopupDressTab;
        mCommentPackTab.transform.GetComponent<UILabel>().text = Message.ClosetPopupCommentPackTab;
        mBackGroundTab.transform.GetComponent<UILabel>().text = Message.ClosetPopupBackGroundTab;
        mBackGroundMusicTab.transform.GetComponent<UILabel>().text = Message.ClosetPopupBackGroundMusicTab;
        mDecideButton.transform.Find("Label").gameObject.GetComponent<UILabel>().text = Message.ClosetPopupDecideButton;
    }

    // タブ押下時の挙動について定義
    private void SetBasicAction()
    {
        // NGUI's EventDelegate looks up its target method by name, so renaming any of these
        // handlers breaks its binding without a compile error.
        EventDelegate eventDressTab = new EventDelegate(this, "OnDressTab");
        mDressTab.GetComponent<UIEventTrigger>().onClick.Add(eventDressTab);

        EventDelegate eventCommentTab = new EventDelegate(this, "OnCommentPackTab");
        mCommentPackTab.GetComponent<UIEventTrigger>().onClick.Add(eventCommentTab);

        EventDelegate eventBackGroundTab = new EventDelegate(this, "OnBackGroundTab");
        mBackGroundTab.GetComponent<UIEventTrigger>().onClick.Add(eventBackGroundTab);

        EventDelegate eventBackGroundMusicTab = new EventDelegate(this, "OnBackGroundMusicTab");
        mBackGroundMusicTab.GetComponent<UIEventTrigger>().onClick.Add(eventBackGroundMusicTab);

        SetFilterButtonEvent();

        // The decide button opens the confirmation popup first. Saving happens only when Yes is
        // pressed there.
        EventDelegate eventDecideButton = new EventDelegate(this, "onComfirmPopup");
        mDecideButton.GetComponent<UIEventTrigger>().onClick.Add(eventDecideButton);
    }

    private void SetFilterButtonEvent()
    {
        EventDelegate allButtonDelegate = new EventDelegate(this, "OnAllButton");
        allButtonEvent.onClick.Add(allButtonDelegate);
        EventDelegate ownButtonDelegate = new EventDelegate(this, "OnOwnButton");
        ownButtonEvent.onClick.Add(ownButtonDelegate);
    }

    // 備品タブコンテンツ生成
    private IEnumerator StartCreateClosetContainer()
    {
        nowCreating = false;
        // 二重起動防止
        if (nowCreating)
        {
            yield return null;
        }

        // A stored tab is used only when none was passed in, and DRESS_TAB is the fallback when
        // the session has none.
        if (nowSelectTab == TAB.DEFAULT)
        {
            nowSelectTab = SessionData.Get<TAB>(SessionDataKey.MYROOM_CLOSET_SELECT_TAB, TAB.DRESS_TAB); // 選択されていたタブ。デフォルト値はDRESS_TAB
        }

        // The first ChangeTab runs with isShowPopupFirst still true, so the chosen tab is built,
        // the bar snaps to it and the tab fades in.
        StartCoroutine(ChangeTab(nowSelectTab));

        nowCreating = true;
        yield return null;
    }

    // 備品一覧生成
    private void CreateClosetTabContainer(int closetType, IList<ClosetItemDto> mDtoList, GameObject baseContainer)
    {
        // Reads the built flag for the type. An unknown type leaves it false, so that list is
        // built every time.
        bool isContainercCreated = false;
        switch(closetType)
        {
            case CLOSET_ITEM_TYPE_DRESS:
                isContainercCreated = isCreatedDressTab;
                break;
            case CLOSET_ITEM_TYPE_COMMENT:
                isContainercCreated = isCreatedCommentPackTab;
                break;
            case CLOSET_ITEM_TYPE_BG:
                isContainercCreated = isCreatedBackgroundTab;
                break;
            case CLOSET_ITEM_TYPE_BGM:
                isContainercCreated = isCreatedBackGroundMusicTab;
                break;
            default:
                break;
        }

        // Returning here keeps the existing item objects and their selection frames when a tab is
        // revisited.
        if (isContainercCreated)
        {
            return;
        }

        // A Table left from an earlier build, for example before a filter change, is removed
        // before the new one is cloned.
        if (baseContainer.transform.Find("Table") != null)
        {
            Destroy(baseContainer.transform.Find("Table").gameObject);
        }

        Transform tableBase = baseContainer.transform.Find("TableBase");
        tableBase.gameObject.SetActive(true);
        // The clone is named "Table" so that the next rebuild can find it and remove it.
        Transform tableContainer = Instantiate(tableBase, baseContainer.transform);
        tableContainer.name = "Table";

        Transform gridBase = baseContainer.transform.Find("GridBase");
        gridBase.gameObject.SetActive(true);
        // The grid clone goes inside the table clone, with its scale reset to 1 and its position
        // fixed to GRID_POSITION.
        Transform gridContainer = Instantiate(gridBase, tableContainer);
        gridContainer.localScale = new Vector3(1f, 1f, 1f);
        gridContainer.localPosition = GRID_POSITION;
        gridContainer.name = "Grid";

        // The not-acquired text is written on the template once, so every clone inherits it. The
        // template is switched on only while it is cloned, so the clones start active.
        GameObject userClosetItem = baseContainer.transform.Find("ItemBase").gameObject;
        userClosetItem.transform.Find("NoLabel/Label").GetComponent<UILabel>().text = Message.MyRoomClosetPopupNoAcquired;
        userClosetItem.SetActive(true);

        // index counts every DTO, including those the filter skips, so each clone's name is its
        // position in the full DAO list, which OnSelectItem uses to find the DTO. viewCount counts
        // only the items actually shown.
        int index = 0;
        int viewCount = 0;
        foreach (ClosetItemDto mDto in mDtoList)
        {
            // オーナー所持のみ表示
            if (nowFilterButton == FILTER.OWN && mDto.ReleaseFlag == FLAG_OFF) {
                index++;
                continue;
            }

            GameObject createObject = Instantiate(userClosetItem, gridContainer);
            CreateClosetItem(createObject, mDto, index);

            index++;
            viewCount++;
        }
        userClosetItem.SetActive(false);

        // 3でわったときの端数を計算し足りない分を追加生成する
        GameObject dummyClosetItem = this.mClosetScroll.Find("DummySprite").gameObject;
        // Pads the last row to three cells. For 7 shown items, 7 % 3 = 1, so 3 - 1 = 2 dummies are
        // added, making 9 cells. For 9 items nothing is added.
        if (viewCount % 3 > 0)
        {
            for (int i = 0; i < 3 - viewCount % 3; i++)
            {
                GameObject dummyObject = Instantiate(dummyClosetItem, gridContainer);
                dummyObject.SetActive(true);
            }
        }

        // The grid is laid out first so that the table measures the positioned cells.
        gridContainer.GetComponent<UIGrid>().Reposition();
        tableContainer.GetComponent<UITable>().Reposition();

        // Marks the tab as built. onDecideButton also relies on this flag to decide which settings
        // to send.
        switch (closetType)
        {
            case CLOSET_ITEM_TYPE_DRESS:
                isCreatedDressTab = true;
                break;

            case CLOSET_ITEM_TYPE_COMMENT:
                isCreatedCommentPackTab = true;
                break;

            case CLOSET_ITEM_TYPE_BG:
                isCreatedBackgroundTab = true;
                break;

            case CLOSET_ITEM_TYPE_BGM:
                isCreatedBackGroundMusicTab = true;
                break;
        }
    }

    /// <summary>
    /// Fills one cloned cell from a DTO and binds its click, info and image handlers according to
    /// the DTO's flags.
    /// </summary>
    private void CreateClosetItem(GameObject createObject, ClosetItemDto createItemData, int index)
    {
        string imagePath = string.Empty;
        {
            imagePath = createItemData.ImageFilePath;
        }

        // The name is the zero-padded list index, so index 12 becomes "00012". OnSelectItem turns
        // it back into 12 with Convert.ToInt32.
        createObject.name = index.ToString("00000");

        // Only owned items can be selected. An item that is not owned shows the NoLabel overlay
        // and either an exchange price with a tap handler or a grayed "no price" label.
        if (createItemData.ReleaseFlag == FLAG_ON)
        {
            // 取得
            createObject.transform.Find("NoLabel").gameObject.SetActive(false);

            // タップ時
            EventDelegate eventOpenPopup = new EventDelegate(this, "OnSelectItem");
            // parameters[0] is the GameObject argument of OnSelectItem, so the handler receives
            // the cell that was tapped.
            eventOpenPopup.parameters[0].value = createObject;
            createObject.GetComponent<UIEventTrigger>().onClick.Add(eventOpenPopup);
        }
        else
        {
            // 未取得
            createObject.transform.Find("NoLabel").gameObject.SetActive(true);

            if (createItemData.ExchangeFlag == FLAG_ON)
            {
                // 交換ポイント入力
                createObject.transform.Find("NoLabel/Price/Label").gameObject.GetComponent<UILabel>().text =
                    createItemData.Point.ToString();

                // タップ時
                EventDelegate eventOpenPopup = new EventDelegate(this, "OpenExchangePopup");
                // The six values fill OpenExchangePopup's parameters in order: point, exchange
                // item id, name, thumbnail, tab and bundle.
                eventOpenPopup.parameters[0].value = createItemData.Point;
                eventOpenPopup.parameters[1].value = createItemData.ExchangeGetItemId;
                eventOpenPopup.parameters[2].value = createItemData.Name;
                eventOpenPopup.parameters[3].value = imagePath;
                eventOpenPopup.parameters[4].value = nowCreateTab;
                eventOpenPopup.parameters[5].value = createItemData.BundleId;
                createObject.GetComponent<UIEventTrigger>().onClick.Add(eventOpenPopup);
            }
            else
            {
                // 交換不可を設定
                createObject.transform.Find("NoLabel/Price/Label").gameObject.GetComponent<UILabel>().text =
                    Message.ShopPriceNo;
                // A non-exchangeable item gets no tap handler, so tapping it does nothing.
                createObject.transform.Find("NoLabel/Price").gameObject.GetComponent<UISprite>().color = Color.gray;
            }

        }

        if (imagePath != string.Empty)
        {
            // Once the texture arrives, the callback hides the loading indicator, sets the texture
            // at alpha 0 and enables the TweenAlpha to fade it in. With an empty path the loading
            // indicator stays visible.
            createObject.AddComponent<LazyLoadTexture>().SetUrl(imagePath, (Texture2D texture) =>
            {
                // ローディング外して画像を差し替える
                createObject.transform.Find("Loading").gameObject.SetActive(false);
                UITexture itemTexture = createObject.transform.Find("Texture").GetComponent<UITexture>();
                itemTexture.mainTexture = texture;
                itemTexture.alpha = 0;
                createObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
            });
        }

        // NEWバナー表示
        GameObject newIconObject = createObject.transform.Find("NewIcon").gameObject;
        // When the flag is off the NEW icon is destroyed rather than hidden, which is why
        // SwitchSelectIcon checks whether NewIcon still exists.
        if (createItemData.NewFlag == FLAG_ON)
        {
            newIconObject.SetActive(true);
        }
        else
        {
            Destroy(newIconObject);
        }

        // 詳細バナーアイコン表示
        GameObject infoIconObject = createObject.transform.Find("InfoIcon").gameObject;
        if (createItemData.InfoFlag == FLAG_ON)
        {
            // The info tap receives the tab being built and the DTO itself, not the cell.
            EventDelegate eventOpenInfoPopup = new EventDelegate(this, "OnItemInfoIcon");
            eventOpenInfoPopup.parameters[0].value = nowCreateTab;
            eventOpenInfoPopup.parameters[1].value = createItemData;
            infoIconObject.GetComponent<UIEventTrigger>().onClick.Add(eventOpenInfoPopup);

            infoIconObject.SetActive(true);
        }
        else
        {
            infoIconObject.SetActive(false);
        }

        UILabel scoreLabel = createObject.transform.Find("Score/Label").gameObject.GetComponent<UILabel>();
        scoreLabel.text = string.Format(Message.MyRoomClosetPopupScoreNum, createItemData.Score.ToString());
        // The score label is filled first, then the whole Score block is hidden when the score is
        // 0.
        if (createItemData.Score == 0)
        {
            createObject.transform.Find("Score").gameObject.SetActive(false);
        }
        else
        {
            createObject.transform.Find("Score").gameObject.SetActive(true);
        }

        // 名称転記
        createObject.transform.Find("ItemName").gameObject.GetComponent<UILabel>().text = createItemData.Name;

        // 会話再生アイコン
        if (nowCreateTab == TAB.COMMENT_PACK_TAB && createItemData.VoicePackFlag == FLAG_ON)
        {
            // The voice icon is only switched on here, only on the comment pack tab; in every
            // other case its template state is left as it is.
            createObject.transform.Find("VoiceIcon").gameObject.SetActive(true);
        }

        // 初期選択なら枠を反転
        if (createItemData.ActiveFlag == FLAG_ON)
        {
            // Items already active on the server start framed and seed the selection. Pressing
            // decide without any tap therefore resends the current settings. For comment packs
            // each active id is appended, which is why a filter change clears that list before the
            // rebuild.
            SwitchSelectIcon(createObject, true);

            if(newIconObject != null)
            {
                newIconObject.SetActive(false);
            }

            switch (nowCreateTab)
            {
                case TAB.DRESS_TAB:
                    nowSelectItemDress = createItemData.Id;
                    break;
                case TAB.COMMENT_PACK_TAB:
                    nowSelectItemCommentPack.Add(createItemData.Id);
                    break;
                case TAB.BACKGROUND_TAB:
                    nowSelectItemBgImage = createItemData.Id;
                    break;
                case TAB.BACKGROUNDMUSIC_TAB:
                    nowSelectItemBgm = createItemData.Id;
                    break;
            }
        }
    }

    // 詳細アイコンタップ時
    public void OnItemInfoIcon(TAB closetType, ClosetItemDto createItemData)
    {
        // カテゴリIDを取得
        int itemId = createItemData.GetItemId;
        // 背景音楽のみ特殊設定
        bool nonFreeFlag = false;
        // By default the DTO's own release flag is passed on unchanged.
        int releaseFlag = createItemData.ReleaseFlag;
        if (closetType == TAB.BACKGROUNDMUSIC_TAB)
        {
            // For background music, an item that is not owned is still reported as released, with
            // nonFreeFlag set to true instead.
            nonFreeFlag = (createItemData.ReleaseFlag == FLAG_OFF) ? true : false;
            releaseFlag = FLAG_ON;
        }

        // The detail popup prefab is loaded and shown on every tap, then given the item id, the
        // flags and MyRoomDao.Bgm.
        GameObject itemDetailPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaItemDetailPopup"), null);
        itemDetailPopup.GetComponent<GachaItemDetailPopup>().ShowItemDetailPopupTask(itemId, releaseFlag, nonFreeFlag, MyRoomDao.Bgm);
    }

    // 備品コンテンツをタップしたら呼び出される
    public void OnSelectItem(GameObject onItem)
    {
        // The index refers to the full DAO list, because filtered-out items also advance the index
        // when the cells are named.
        int onItemIndex = System.Convert.ToInt32(onItem.name);

        // The DTO is looked up in the list for nowSelectTab, which must be the tab the tapped cell
        // belongs to.
        switch (nowSelectTab)
        {
            case TAB.DRESS_TAB:
                ClosetItemDto clickDressItem = MyRoomClosetDao.DressList[onItemIndex];
                nowSelectItemDress = clickDressItem.Id;
                // The notice is set only when the tapped dress is not already active on the
                // server, so tapping the current dress again clears it.
                nowSelectItemDressName = (clickDressItem.ActiveFlag == FLAG_OFF) ?
                    clickDressItem.Name + "\n" : string.Empty;
                break;
            case TAB.COMMENT_PACK_TAB:
                // A visible Frame means the pack is selected, so the tap removes it; otherwise the
                // tap adds it.
                ClosetItemDto clickCommentItem = MyRoomClosetDao.CommentPackList[onItemIndex];
                // 外す場合
                if (onItem.transform.Find("Frame").gameObject.activeSelf)
                {
                    nowSelectItemCommentPack.Remove(clickCommentItem.Id);
                    // 非会話だった場合は非会話アイテム削除通知を表示するようにする
                    if(clickCommentItem.ActiveFlag == 1)
                    {
                        nowSelectItemCommentPackName.Add(clickCommentItem.Name + Message.MyRoomClosetPopupRemoveItem);
                    }
                    else
                    {
                        nowSelectItemCommentPackName.Remove(clickCommentItem.Name);
                    }
                }
                else
                {
                    nowSelectItemCommentPack.Add(clickCommentItem.Id);
                    // 非会話だった場合は非会話アイテム削除通知を削除するようにする
                    if (clickCommentItem.ActiveFlag == 1)
                    {
                        nowSelectItemCommentPackName.Remove(clickCommentItem.Name + Message.MyRoomClosetPopupRemoveItem);
                    }
                    else
                    {
                        nowSelectItemCommentPackName.Add(clickCommentItem.Name);
                    }
                }
                break;
            case TAB.BACKGROUND_TAB:
                ClosetItemDto clickBgImageItem = MyRoomClosetDao.BgImageList[onItemIndex];
                nowSelectItemBgImage = clickBgImageItem.Id;
                nowSelectItemBgImageName = (clickBgImageItem.ActiveFlag == FLAG_OFF) ?
                    clickBgImageItem.Name + "\n" : string.Empty;
                break;
            case TAB.BACKGROUNDMUSIC_TAB:
                // Unlike dress and background, background music can be deselected, which leaves
                // the id at 0.
                ClosetItemDto clickBgmItem = MyRoomClosetDao.BgmList[onItemIndex];
                // 外す場合
                if (onItem.transform.Find("Frame").gameObject.activeSelf)
                {
                    // Deselecting sets the id to 0, and the notice shows a removal line only when
                    // the track is the one active on the server.
                    nowSelectItemBgm = 0;
                    // 非会話アイテムは外すと元に戻ります。という通知の必要がない
                    nowSelectItemBgmName = (clickBgmItem.ActiveFlag == FLAG_OFF) ? 
                        string.Empty : clickBgmItem.Name + Message.MyRoomClosetPopupRemoveItem + "\n";
                }
                else
                {
                    // Selecting a track other than the one active on the server notices its name;
                    // reselecting the active track clears the notice.
                    nowSelectItemBgm = clickBgmItem.Id;
                    // 非会話アイテムは初期化されますよの通知を表示する
                    nowSelectItemBgmName = (clickBgmItem.ActiveFlag == FLAG_OFF) ? 
                        clickBgmItem.Name + "\n" : string.Empty;
                }
                break;
        }

        // Comment packs are chosen several at a time, so only the tapped cell's frame is toggled.
        // Every other tab keeps one frame across the grid.
        if (nowSelectTab == TAB.COMMENT_PACK_TAB)
        {
            // なぜかコメントパックタブは外した時にエラーが出たので独自処理を噛ませる
            if (onItem.transform.Find("Frame").gameObject.activeSelf)
            {
                SwitchSelectIcon(onItem, false);
            }
            else
            {
                // 選択されていなければ
                SwitchSelectIcon(onItem, true);
            }
        }
        else
        {
            // 全リストのフレーム表示を入れ替え
            Transform userItems = onItem.transform.parent;
            // Walks every cell in the grid and skips any child without a Frame.
            foreach (Transform item in userItems)
            {
                if(item.Find("Frame") == null) {
                    continue;
                }

                if (item.name == onItem.name)
                {
                    // The tapped cell is always framed, except on the background music tab, where
                    // tapping a framed cell unframes it.
                    if (nowSelectTab != TAB.BACKGROUNDMUSIC_TAB) 
                    {
                        // 背景音楽以外は切り替えない
                        SwitchSelectIcon(item.gameObject, true);
                    }
                    else
                    {
                        SwitchSelectIcon(item.gameObject, !item.Find("Frame").gameObject.activeSelf);
                    }
                }
                else
                {
                    // Every other cell is unframed, which keeps a single selection.
                    SwitchSelectIcon(item.gameObject, false);
                }
            }
        }
    }

    // 枠の表示を入れ替える
    private void SwitchSelectIcon(GameObject item, bool selectFlag)
    {
        // The frame and the NEW icon are switched together: a cell's NEW icon shows only while the
        // cell is unselected, and only if the icon was not destroyed when the cell was built.
        Transform itemFrameTransform = item.transform.Find("Frame");
        itemFrameTransform.gameObject.SetActive(selectFlag);

        Transform newIconTransform = item.transform.Find("NewIcon");
        if (newIconTransform != null)
        {
            // NewIconが設定されていれば非表示にする
            newIconTransform.gameObject.SetActive(!selectFlag);
        }
    }

    /// <summary>
    /// クローゼット交換ポップアップを起動
    /// </summary>
    /// <param name="point"></param>
    /// <param name="exchangeGetItemId"></param>
    /// <param name="itemName"></param>
    /// <param name="thumbnail"></param>
    /// <param name="tab"></param>
    /// <param name="bundle"></param>
    public void OpenExchangePopup(int point, int exchangeGetItemId, string itemName, string thumbnail, TAB tab, int bundle)
    {
        // The open flag is set before the exchange popup opens. The popup receives nowSelectTab as
        // its tab.
        SessionData.Set(SessionDataKey.MYROOM_CLOSET_OPEN_FLAG, true); // クローゼットでポップアップを開いた場合のみ更新フラグを立てる
        GameObject myRoomExchangePopupObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomExchangePopup"), null);
        myRoomExchangePopupObject.GetComponent<MyRoomExchangePopup>().ShowMyRoomClosetExchangePopup(point, exchangeGetItemId, itemName, thumbnail, nowSelectTab, bundle);
    }

    // ドレスタブを開く
    public void OnDressTab()
    {
        // The four tab handlers only start ChangeTab; its isChanging and same-tab guards decide
        // whether anything happens.
        StartCoroutine(ChangeTab(TAB.DRESS_TAB));
    }

    // コメントパックタブを開く
    public void OnCommentPackTab()
    {
        StartCoroutine(ChangeTab(TAB.COMMENT_PACK_TAB));
    }

    // 背景タブを開く
    public void OnBackGroundTab()
    {
        StartCoroutine(ChangeTab(TAB.BACKGROUND_TAB));
    }

    // 背景音楽タブを開く
    public void OnBackGroundMusicTab()
    {
        StartCoroutine(ChangeTab(TAB.BACKGROUNDMUSIC_TAB));
    }

    /// <summary>
    /// 各クローゼットタブに遷移する
    /// </summary>
    /// <param name="nextTab"></param>
    /// <returns></returns>
    private IEnumerator ChangeTab(TAB nextTab)
    {
        // 多重起動防止
        if (isChanging)
        {
            // Taps during a running transition are dropped, not queued.
            yield break;
        }

        // 現在開いているタブは開かないように
        if (!isShowPopupFirst && nowSelectTab == nextTab)
        {
            // Re-tapping the open tab does nothing, except during the first show or right after a
            // filter change, when the current tab must be rebuilt.
            yield break;
        }

        // Set before building so that the cells and their delegates get the incoming tab.
        nowCreateTab = nextTab;
        isChanging = true;

        GameObject nextContainer = null;
        UILabel nextLabel = null;
        // These defaults cover DEFAULT, which then takes the dress branch.
        int nextItemType = CLOSET_ITEM_TYPE_DRESS;
        Vector3 nextTabPosition = Vector3.zero;

        if (nextTab == TAB.DRESS_TAB || nextTab == TAB.DEFAULT)
        {
            // 備品データ取得後コンテナ生成
            nextContainer = mDressContainer;
            nextLabel = mDressTabLabel;
            nextTabPosition = tabTweenPositionDress;
            IList<ClosetItemDto> mDtoList = MyRoomClosetDao.DressList;
            CreateClosetTabContainer(CLOSET_ITEM_TYPE_DRESS, mDtoList, mDressContainer);
            // The incoming tab's label is tinted forward here; the outgoing tab's tween is played
            // in reverse further down.
            mDressTabTweenColor.PlayForward(); // ビジュアルがうまく働かなかった為、ラベルの方に対して色変更を行う
            nextItemType = CLOSET_ITEM_TYPE_DRESS;
        } else if (nextTab == TAB.COMMENT_PACK_TAB)
        {
            nextContainer = mCommentPackContainer;
            nextLabel = mCommentPackTabLabel;
            nextTabPosition = tabTweenPositionCommentPack;
            IList<ClosetItemDto> mDtoList = MyRoomClosetDao.CommentPackList;
            CreateClosetTabContainer(CLOSET_ITEM_TYPE_COMMENT, mDtoList, mCommentPackContainer);
            mCommentPackTabTweenColor.PlayForward();
            nextItemType = CLOSET_ITEM_TYPE_COMMENT;
        }
        else if (nextTab == TAB.BACKGROUND_TAB)
        {
            nextContainer = mBackGroundContainer;
            nextLabel = mBackGroundTabLabel;
            nextTabPosition = tabTweenPositionBackGround;
            IList<ClosetItemDto> mDtoList = MyRoomClosetDao.BgImageList;
            CreateClosetTabContainer(CLOSET_ITEM_TYPE_BG, mDtoList, mBackGroundContainer);
            mBackGroundTabTweenColor.PlayForward();
            nextItemType = CLOSET_ITEM_TYPE_BG;
        }
        else if (nextTab == TAB.BACKGROUNDMUSIC_TAB)
        {
            nextContainer = mBackGroundMusicContainer;
            nextLabel = mBackGroundMusicTabLabel;
            nextTabPosition = tabTweenPositionBackGroundMusic;
            IList<ClosetItemDto> mDtoList = MyRoomClosetDao.BgmList;
            CreateClosetTabContainer(CLOSET_ITEM_TYPE_BGM, mDtoList, mBackGroundMusicContainer);
            mBackGroundMusicTabTweenColor.PlayForward();
            nextItemType = CLOSET_ITEM_TYPE_BGM;
        }

        // ポップアップ初回起動時は遷移は行わない
        if (isShowPopupFirst)
        {
            // First show or filter rebuild: the bar snaps into place and only a fade-in runs,
            // since the tab being shown is the same one already open or there is no earlier one.
            tabBar.localPosition = nextTabPosition;
            nextContainer.GetComponent<UIWidget>().alpha = 0;
            nextContainer.SetActive(true);
            TweenAlpha visiblelTween = nextContainer.GetComponent<TweenAlpha>();
            visiblelTween.from = 0;
            visiblelTween.to = 1;
            visiblelTween.ResetToBeginning();
            visiblelTween.PlayForward();

            // The coroutine waits for the fade so that the state below is set only after the tab
            // is fully visible.
            yield return new WaitForSeconds(visiblelTween.duration);
            
        }
        else
        {
            // バーを移動
            tabBar.GetComponent<TweenPosition>().from = tabBar.localPosition;
            // The bar slides from wherever it is now to the new tab's position.
            tabBar.GetComponent<TweenPosition>().to = nextTabPosition;
            tabBar.GetComponent<TweenPosition>().ResetToBeginning();
            tabBar.GetComponent<TweenPosition>().PlayForward();

            GameObject nowContainer = null;

            // nowSelectTab still names the outgoing tab here, since it is updated only at the end.
            if (nowSelectTab == TAB.DRESS_TAB)
            {
                nowContainer = mDressContainer;
                mDressTabTweenColor.PlayReverse(); // ビジュアルがうまく働かなかった為、ラベルの方に対して色変更を行う
            }
            else if (nowSelectTab == TAB.COMMENT_PACK_TAB)
            {
                nowContainer = mCommentPackContainer;
                mCommentPackTabTweenColor.PlayReverse();
            }
            else if (nowSelectTab == TAB.BACKGROUND_TAB)
            {
                nowContainer = mBackGroundContainer;
                mBackGroundTabTweenColor.PlayReverse();
            }
            else if (nowSelectTab == TAB.BACKGROUNDMUSIC_TAB)
            {
                nowContainer = mBackGroundMusicContainer;
                mBackGroundMusicTabTweenColor.PlayReverse();
            }

            // 消えるアニメーション
            TweenAlpha invisiblTween = nowContainer.GetComponent<TweenAlpha>();
            // The old container fades from 1 to 0 and is deactivated only after the wait, so it
            // never vanishes mid-fade.
            invisiblTween.from = 1;
            invisiblTween.to = 0;
            invisiblTween.ResetToBeginning();
            invisiblTween.PlayForward();

            yield return new WaitForSeconds(invisiblTween.duration);
            nowContainer.SetActive(false);

            // スクロールはリセット
            mClosetScrollView.DisableSpring();
            // The scroll is reset to the top before the new container is shown. DisableSpring
            // stops any running spring so it cannot pull the panel back.
            mClosetScroll.localPosition = new Vector3(mClosetScroll.localPosition.x, 0f, mClosetScroll.localPosition.z);
            mClosetScrollPanel.clipOffset = Vector2.zero;

            // The new container starts at alpha 0 so that it does not flash at full opacity before
            // its fade begins.
            nextContainer.GetComponent<UIWidget>().alpha = 0;
            nextContainer.SetActive(true);
            TweenAlpha visiblTween = nextContainer.GetComponent<TweenAlpha>();
            visiblTween.from = 0;
            visiblTween.to = 1;
            visiblTween.ResetToBeginning();
            visiblTween.PlayForward();

            yield return new WaitForSeconds(visiblTween.duration);
        }

        // State is committed only after the animations. Storing the tab in the session lets the
        // next opening return to it. Both re-entry guards are cleared together, and the counter is
        // refreshed for the new tab.
        nowSelectTab = nextTab;
        SessionData.Set(SessionDataKey.MYROOM_CLOSET_SELECT_TAB, nowSelectTab);
        isChanging = false;
        isFilterChanging = false;
        isShowPopupFirst = false;
        setItemCounter(nextItemType);
        yield break;
    }

    /// <summary>
    /// The counts come from the DAO rather than from the grid, so the OWN filter does not change
    /// them. With 5 owned out of 12, the template receives 5 and 12 as its two arguments.
    /// </summary>
    private void setItemCounter(int itemType)
    {
        int allCount = 0;
        int releaseCount = 0;
        switch(itemType)
        {
            case CLOSET_ITEM_TYPE_DRESS:
                allCount = MyRoomClosetDao.DressAllCount;
                releaseCount = MyRoomClosetDao.DressReleaseCount;
                break;

            case CLOSET_ITEM_TYPE_COMMENT:
                allCount = MyRoomClosetDao.CommentPackAllCount;
                releaseCount = MyRoomClosetDao.CommentPackReleaseCount;

                break;

            case CLOSET_ITEM_TYPE_BG:
                allCount = MyRoomClosetDao.BgImageAllCount;
                releaseCount = MyRoomClosetDao.BgImageReleaseCount;

                break;

            case CLOSET_ITEM_TYPE_BGM:
                allCount = MyRoomClosetDao.BgmAllCount;
                releaseCount = MyRoomClosetDao.BgmReleaseCount;
                break;
        }

        possessionNumberLabel.text = string.Format(Message.ClosetPopupItemCounter, releaseCount, allCount);
    }

    // 全表示、所有備品表示切り替えタブボタン
    private void SetFilterButton(FILTER filterButton)
    {
        // Both colors are parsed from HTML color strings by GetColor. Both buttons are reset to
        // the first color, and then the active one's label gets the second.
        Color NOT_FILTERED = GetColor("#CE5296FF");
        Color FILTERED = GetColor("#FFFFFF");
        allButtonTransform.GetComponent<UISprite>().color = NOT_FILTERED;
        ownButtonTransform.GetComponent<UISprite>().color = NOT_FILTERED;

        // The pressed filter gets the "on" sprite and the other gets the "off" sprite. Label color
        // and effect color are swapped together.
        if (filterButton == FILTER.ALL)
        {
            allButtonTransform.GetComponent<UISprite>().spriteName = "tab_rank_on1";
            ownButtonTransform.GetComponent<UISprite>().spriteName = "tab_rank_off2";
            allButtonTransform.Find("Label").GetComponent<UILabel>().color = FILTERED;
            allButtonTransform.Find("Label").GetComponent<UILabel>().effectColor = FILTERED;
            ownButtonTransform.Find("Label").GetComponent<UILabel>().color = NOT_FILTERED;
            ownButtonTransform.Find("Label").GetComponent<UILabel>().effectColor = NOT_FILTERED;
        }
        else if (filterButton == FILTER.OWN)
        {
            allButtonTransform.GetComponent<UISprite>().spriteName = "tab_rank_off1";
            ownButtonTransform.GetComponent<UISprite>().spriteName = "tab_rank_on2";
            allButtonTransform.Find("Label").GetComponent<UILabel>().color = NOT_FILTERED;
            allButtonTransform.Find("Label").GetComponent<UILabel>().effectColor = NOT_FILTERED;
            ownButtonTransform.Find("Label").GetComponent<UILabel>().color = FILTERED;
            ownButtonTransform.Find("Label").GetComponent<UILabel>().effectColor = FILTERED;
        }
    }

    /// <summary>
    /// 全リストボタン押下
    /// </summary>
    public void OnAllButton()
    {
        OnFilterTabContents(FILTER.ALL);
    }
    /// <summary>
    /// 所有備品ボタン押下
    /// </summary>
    public void OnOwnButton()
    {
        OnFilterTabContents(FILTER.OWN);
    }

    /// <summary>
    /// フィルタリングされたコンテンツにタブを変更する
    /// </summary>
    /// <param name="filterType">フィルター区分</param>
    private void OnFilterTabContents(FILTER filterType)
    {
        // Repeat taps on the active filter, and taps during a rebuild that has not finished, are
        // ignored.
        if (nowFilterButton == filterType)
        {
            return;
        }

        // 多重起動防止
        if (isFilterChanging)
        {
            return;
        }
        isFilterChanging = true;

        // スクロールを上にリセット
        mClosetScrollView.DisableSpring();
        // The scroll is reset before the rebuild, as ChangeTab also does when it switches tabs.
        mClosetScroll.localPosition = new Vector3(mClosetScroll.localPosition.x, 0f, mClosetScroll.localPosition.z);
        mClosetScrollPanel.clipOffset = Vector2.zero;

        nowFilterButton = filterType;
        SetFilterButton(filterType);

        // Clearing the built flags forces every tab to be rebuilt under the new filter.
        // isShowPopupFirst makes ChangeTab re-open the current tab without the same-tab early exit
        // and without the slide animation. The notice texts are reset as well. The other selected
        // ids are kept; comment pack ids are cleared, since they are added again when the tab is rebuilt.
        isCreatedDressTab = false;
        isCreatedCommentPackTab = false;
        isCreatedBackgroundTab = false;
        isCreatedBackGroundMusicTab = false;

        isShowPopupFirst = true;

        nowSelectItemDressName = string.Empty;
        nowSelectItemCommentPackName = new List<string>();
        nowSelectItemCommentPack = new List<int>();
        nowSelectItemBgImageName = string.Empty;
        nowSelectItemBgmName = string.Empty;

        // Only the current tab is rebuilt now. Other tabs are rebuilt under the new filter when
        // they are next opened, because their flags were cleared.
        StartCoroutine(ChangeTab(nowSelectTab));
    }

    // 決定ボタンから確認ポップアップを開く
    private void onComfirmPopup()
    {
        // The confirmation text joins the dress notice, each pack notice followed by "\n", then
        // the background and music notices. For a dress notice "A\n" and packs ["B"], the text
        // becomes "A\nB\n", and trimming gives "A\nB".
        string message = string.Empty;
        if(nowSelectItemDressName != string.Empty)
        {
            message += nowSelectItemDressName;
        }
        if (nowSelectItemCommentPackName.Count > 0)
        {
            foreach(var packName in nowSelectItemCommentPackName)
            {
                message += packName + "\n";
            }
        }
        if (nowSelectItemBgImageName != string.Empty)
        {
            message += nowSelectItemBgImageName;
        }
        if (nowSelectItemBgmName != string.Empty)
        {
            message += nowSelectItemBgmName;
        }

        // 最後の"\n"は除去
        message = message.TrimEnd('\n');

        // An empty message means no change from the server state. That popup has no Yes action, so
        // nothing is sent.
        if (message != string.Empty)
        {
            var positiveAction = new MessagePopup.Format();
            // Yes sends the settings first and then closes the small confirmation popup.
            positiveAction.SetButton(Message.Yes, () =>
            {
                onDecideButton();
                CommonPopupManager.ClosePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(string.Format(Message.MyRoomClosetPopupChangeItem, message), null, 20, positiveAction, true, false, "[0e1438]");
        }
        else {
            CommonPopupManager.ShowSmallPopupMessage(Message.MyRoomClosetPopupNoChangeItem, null, 20, null, false, false, "[0e1438]");
        }
    }

    private void onDecideButton()
    {
        // Two parallel lists: the entry at each index of typeList is paired with the entry at the
        // same index of idList.
        List<int> typeList = new List<int>();
        List<int> idList = new List<int>();

        // ドレス
        if (isCreatedDressTab && nowSelectItemDress != 0)
        {
            // A dress is sent only if the tab was built and something is selected. A tab that was
            // never opened sends nothing.
            typeList.Add(CLOSET_ITEM_TYPE_DRESS);
            idList.Add(nowSelectItemDress);
        }

        // コメントパック
        if (isCreatedCommentPackTab)
        {
            if(nowSelectItemCommentPack.Count > 0)
            {
                foreach (var voicePackId in nowSelectItemCommentPack)
                {
                    // One type entry is added per pack. Packs 5 and 9 give types [2, 2] and ids
                    // [5, 9].
                    typeList.Add(CLOSET_ITEM_TYPE_COMMENT);
                    idList.Add(voicePackId);
                }
            } else {
                // 空で作ると空のコメントパックを受け付けず配列がずれてしまうので防止
                typeList.Add(CLOSET_ITEM_TYPE_COMMENT);
                // With no pack selected, the single pair (comment type, 0) is sent in place of an
                // empty set.
                idList.Add(0);
            }
        }

        // バックグラウンド
        if (isCreatedBackgroundTab && nowSelectItemBgImage != 0)
        {
            typeList.Add(CLOSET_ITEM_TYPE_BG);
            idList.Add(nowSelectItemBgImage);
        }

        // バックグラウンドミュージック
        if (isCreatedBackGroundMusicTab)
        {
            // Background music is sent whenever its tab was built, with 0 meaning no track
            // selected.
            typeList.Add(CLOSET_ITEM_TYPE_BGM);
            idList.Add(nowSelectItemBgm);
        }
        
        // Entries are always added in pairs, so the counts match. This check mainly stops an empty
        // request when no tab with a selection was built.
        if(typeList.Count > 0 && idList.Count > 0 && typeList.Count == idList.Count)
        {
            Dictionary<string, object> sendDic = new Dictionary<string, object>();
            sendDic.Add("chara_id", closetCharaId);
            sendDic.Add("setting_type", typeList);
            sendDic.Add("setting_id", idList);

            StartCoroutine(SetTask(sendDic));
        }
        else
        {
            CommonPopupManager.ShowSmallPopupMessage(Message.MyRoomClosetPopupNoChangeItem, null, 20, null, false, false, "[0e1438]");
        }
    }

    private IEnumerator SetTask(Dictionary<string, object> sendDic)
    {
        // 設定変更を行うAPIを叩く
        yield return StartCoroutine(MyRoomSettingDao.Using("/api/myroom_setting_api.php", sendDic));

        // Only a result of 1 closes the popup and loads the room scene. Any other result leaves
        // the popup open with no message.
        int result = MyRoomSettingDao.SettingResult;
        if (result == 1)
        {
            // The session tab and character id are reset before the scene load begins.
            OnCloseButton();
            // マイルームシーンに移動する
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
        }
    }

    private Color GetColor(string colorCode)
    {
        Color color;
        // The success flag of TryParseHtmlString is not checked; the parsed value is returned
        // either way.
        ColorUtility.TryParseHtmlString(colorCode, out color);

        return color;
    }

    /// <summary>
    /// Resets the session so that the next opening starts on the dress tab. A later ShowClosetPopup
    /// with charaId 0 will then read 0 from the session.
    /// </summary>
    public void OnCloseButton()
    {
        // 開いていたタブを初期化
        SessionData.Set(SessionDataKey.MYROOM_CLOSET_SELECT_TAB, TAB.DRESS_TAB);
        SessionData.Set(SessionDataKey.MYROOM_CLOSET_CHARA_ID, 0);
        CommonPopupManager.ClosePopup();
    }
}
