/*
 * Shows a bundle's details in a popup. ShowBundleDetailPopup starts a coroutine that fetches the
 * bundle through the static BundleDetailDao, then fills the information panel (name, thumbnail,
 * caption and a purchase button whose label and state depend on the exchange type and point
 * values) and builds a grid of story buttons and closet item buttons from the fetched item list.
 * Awake must run before any display call, because it caches the child transforms that every later
 * method uses. Taps are bound through NGUI EventDelegates by method name to OnTapStory,
 * OnItemInfoIcon, OpenExchangePopup and OnBundlePointButton. Three of these close this popup
 * before opening another one through CommonPopupManager, and after a bundle point exchange
 * Redisplay opens a fresh copy for the stored bundle id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バンドル詳細ポップアップ.
/// </summary>
public class BundleDetailPopup : MonoBehaviour
{
    /// <summary>
    /// バンドルタイプ:販売.
    /// </summary>
    public enum bundleType
    {
        SALE,

        NORMAL
    }

    /// <summary>
    /// ストーリータブ.
    /// </summary>
    private Transform storyTab;

    /// <summary>
    /// ストーリーグリッド.
    /// </summary>
    private Transform storyGrid;

    /// <summary>
    /// スクロールパネル.
    /// </summary>
    [SerializeField]
    private Transform scrollPanel;

    /// <summary>
    /// 情報パネル.
    /// </summary>
    private Transform informationPanel;

    /// <summary>
    /// 購入済みフラグ.
    /// </summary>
    private bool isPurchased;

    /// <summary>
    /// フラグ(ON)
    /// </summary>
    private const int FLAG_ON = 1;

    /// <summary>
    /// フラグ(OFF)
    /// </summary>
    private const int FLAG_OFF = 0;

    /// <summary>
    /// 情報.
    /// </summary>
    private int exchangeItemId;

    /// <summary>
    /// フラグ.
    /// </summary>
    private bool bundleExchangeFlag;

    /// <summary>
    /// バンドルID.
    /// </summary>
    private int bundle;

    /// <summary>
    /// バンドルポイントアイコン.
    /// </summary>
    private const string ICON_POINT_NAME = "story_detail_icon_point_en";

    /// <summary>
    /// ロック帯スプライト.
    /// </summary>
    private const string PURCHASED_BAND_NAME = "purchased_band_en";

    /// <summary>
    /// 合計バンドルストーリーポイントラベル.
    /// </summary>
    private string sumBundleStoryPointLabel;

    /// <summary>
    /// マスタータイトルレコード.
    /// </summary>
    private MTitleDto mTitleDto;

    /// <summary>
    /// マスターバンドルレコード.
    /// </summary>
    private MBundleDto mBundleDto;

    /// <summary>
    /// ロール中かどうか.
    /// </summary>
    private bool isRoll;

    /// <summary>
    /// Awake.
    /// </summary>
    private void Awake()
    {
        // scrollPanel is the only serialized reference, so it must be assigned in the inspector;
        // Transform.Find returns null for a missing child, and later methods dereference these
        // cached panels without checks.
        this.informationPanel = this.scrollPanel.Find("InformationPanel");
        this.storyTab = this.scrollPanel.Find("StoryTab");
        // StoryGrid is found under StoryTab, so this lookup must come after the StoryTab lookup on
        // the previous line.
        this.storyGrid = this.storyTab.Find("StoryGrid");
    }

    /// <summary>
    /// ポップアップを表示する.
    /// </summary>
    /// <param name="bundleId">バンドルID.</param>
    public void ShowBundleDetailPopup(int bundleId)
    {
        this.isRoll = false;
        // The id is kept in a field because later handlers reuse it: OpenExchangePopup passes it
        // on, and the OnBundlePointButton close callback redisplays it.
        this.bundle = bundleId;

        // The popup content is filled only after the coroutine's fetch finishes, not when this
        // method returns.
        StartCoroutine(ShowBundlePopupTask(this.bundle));
    }

    /// <summary>
    /// ポップアップ表示のタスク.
    /// </summary>
    /// <param name="bundleId">バンドルID.</param>
    /// <returns>The enumerator.</returns>
    private IEnumerator ShowBundlePopupTask(int bundleId)
    {
        // Both panels stay hidden while the fetch runs, so content from an earlier display is not
        // shown during loading.
        this.transform.Find("PopupPanel").gameObject.SetActive(false);
        this.transform.Find("PopupBackGround").gameObject.SetActive(false);

        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("m_bundle_id", bundleId);

        // Waits for the nested fetch coroutine; its results are then read through
        // BundleDetailDao's static properties rather than a return value.
        yield return StartCoroutine(BundleDetailDao.Using(param));

        // The panels are shown again before the success check, so they are active in the failure
        // branch as well.
        this.transform.Find("PopupPanel").gameObject.SetActive(true);
        this.transform.Find("PopupBackGround").gameObject.SetActive(true);

        // A ResultStatus of 0, or no bundle info after a failed fetch, is the failure case here;
        // any other value fills the panel and list from the freshly loaded BundleDetailDao data.
        if (BundleDetailDao.BundleItemInfo != null && BundleDetailDao.BundleItemInfo.ResultStatus != 0)
        {
            // The information panel is filled before the item list; both read the same freshly
            // loaded static DAO data.
            SetInformationPanel(this.bundle);
            SetBundleItemList(this.bundle);
        }
        else
        {
            // On failure this popup is closed and replaced by a limit message.
            this.OnErrorButton();
        }
    }

    /// <summary>
    /// エラーボタンを押されたとき.
    /// </summary>
    public void OnErrorButton()
    {
        // The OK button's callback closes the message popup once it is dismissed.
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(
            Message.OK,
            () =>
            {
                CommonPopupManager.ClosePopup();
            });

        // This first ClosePopup runs before the message exists; the second runs later from the OK
        // callback.
        CommonPopupManager.ClosePopup();
        CommonPopupManager.ShowSmallPopupMessage(Message.BundleLimitMessage, null, 20, format, false, false, "[0e1438]");
    }

    /// <summary>
    /// 情報パネルをセットする.
    /// </summary>
    /// <param name="bundleId">バンドルID.</param>
    private void SetInformationPanel(int bundleId)
    {
        // A missing master DAO and a missing record are handled the same way: the method returns
        // early and leaves the panel as it was, while SetBundleItemList still runs afterwards.
        this.mBundleDto = MasterDao.MBundleDao == null ? null : MasterDao.MBundleDao.GetDto(bundleId);

        if (this.mBundleDto == null)
        {
            return;
        }

        // バンドル名
        UILabel bundleName = this.informationPanel.Find("BundleLabel")
                                     .GetComponent<UILabel>();
        bundleName.text = this.mBundleDto.Name;

        // ストーリー一覧ラベル
        UILabel storyListLabel = this.informationPanel.Find("StoryListLabel")
                                                .GetComponent<UILabel>();
        storyListLabel.text = Message.StoryList;

        // 購入時の注意ラベル
        UILabel setWarningLabel = this.informationPanel.Find("SetWarningLabel")
                                                .GetComponent<UILabel>();
        setWarningLabel.text = Message.BundleWarningLabel2;

        // サムネイル
        StartCoroutine(
            CommonWebRequest.Texture(
                this.mBundleDto.ImgUrl,
                (Texture2D texture) =>
                {
                    // The texture is assigned when the download completes, which can be after the
                    // rest of the panel has been set up.
                    this.informationPanel.Find("ThumbnailTexture")
                        .GetComponent<UITexture>()
                        .mainTexture = texture;
                },
                width: 0,
                height: 0));

        // キャプション
        UILabel caption = this.informationPanel.Find("CaptionLabel")
                                      .GetComponent<UILabel>();
        // The caption gets the same bracketed prefix that is passed to the error message popup.
        caption.text = "[0e1438]" + this.mBundleDto.Caption;

        // 注意ボタン
        Transform button = this.informationPanel.Find("Button2");
        // The click list is cleared before the handler is added further down, so repeated displays
        // do not stack several OnBundlePointButton delegates.
        button.GetComponent<UIEventTrigger>().onClick.Clear();
        // The trigger and the button are re-enabled on every display; the blocked states below
        // turn off only the collider.
        button.GetComponent<UIEventTrigger>().enabled = true;
        button.gameObject.SetActive(true);

        // ラベル
        UILabel buttonLabel = button.Find("Label")
                                    .GetComponent<UILabel>();

        BoxCollider buttonCollider = button.gameObject.GetComponent<BoxCollider>();

        // 二重線を引くラベル
        UILabel textCrossLabel = button.Find("Label/textCrossLabel")
                                       .GetComponent<UILabel>();
        // The strike-through label is hidden by default and shown only in the sale branch.
        textCrossLabel.gameObject.SetActive(false);

        // ボタンの上に被せるマスク
        GameObject maskImage = this.informationPanel.transform.Find("Mask").gameObject;

        // 注意書きラベル
        UILabel cannotPurchaseLabel = this.informationPanel.transform.Find("Note").GetComponent<UILabel>();
        // The purchase note is hidden by default; only the sale branch can show it again.
        cannotPurchaseLabel.gameObject.SetActive(false);

        // コインマーク
        UISprite coinSprite = button.Find("MarkSprite").GetComponent<UISprite>();

        // セール用オブジェクト
        Transform saleObject = button.Find("SaleObject");

        // セールラベル
        UILabel saleLabel = saleObject.Find("DiscountLabel").GetComponent<UILabel>();
        // The sale badge is hidden by default and shown only when a sale applies.
        saleObject.gameObject.SetActive(false);

        // Type 1 (purchased) and type 2 (out of period) block the button and bind no click
        // handler. Every other type falls into the point-based branch below, which always binds
        // OnBundlePointButton.
        if (BundleDetailDao.BundleItemInfo.BundleExchangetype == 1)
        {
            // 購入済みの場合
            buttonLabel.text = Message.PurchaseTabLabel;
            maskImage.gameObject.SetActive(true);
            // With the collider off, NGUI cannot register a tap, so the button cannot be pressed
            // even though its trigger is enabled.
            buttonCollider.enabled = false;
        }
        else if (BundleDetailDao.BundleItemInfo.BundleExchangetype == 2)
        {
            // 期間外　購入不可のバンドル
            buttonLabel.text = Message.BundleExchangeNotReplaced;
            maskImage.gameObject.SetActive(true);
            // This uses the same blocking pattern as the purchased case, with a different label.
            buttonCollider.enabled = false;
        }
        else
        {
            // 全アイテム獲得済み
            if (BundleDetailDao.BundleItemInfo.BundleBeforePoint <= 0)
            {
                // A before-point value of 0 or less is treated as everything already owned. The
                // handler is still bound further down, but the disabled collider keeps it from
                // firing.
                buttonLabel.text = Message.BundleExchangeComp;
                maskImage.gameObject.SetActive(true);
                buttonCollider.enabled = false;
            }

            // セール期間外
            else if (BundleDetailDao.BundleItemInfo.BundleAfterPoint <= 0)
            {
                // A positive before-point with an after-point of 0 or less is shown as not
                // exchangeable and blocked the same way.
                buttonLabel.text = Message.BundleExchangeNotReplaced;
                maskImage.gameObject.SetActive(true);
                buttonCollider.enabled = false;
            }

            // セールなし
            else if (BundleDetailDao.BundleItemInfo.DefaultAfterPoint == BundleDetailDao.BundleItemInfo.DefaultBeforePoint)
            {
                // When both default prices are equal, there is no sale, and the label shows only
                // the bundle after-point price.
                buttonLabel.text = string.Format(Message.PurchaseStory, BundleDetailDao.BundleItemInfo.BundleAfterPoint);
                saleObject.gameObject.SetActive(false);
            }
            else
            {
                // セールあり
                textCrossLabel.text = Message.TextCrossLabel;
                // The strike-through overlay sits on the button label to mark the old price in the
                // sale layout.
                textCrossLabel.gameObject.SetActive(true);

                // The first part is the before-point price followed by a suffix, for example
                // PurchaseStory formatted with 500 plus BeforePurchasePoint. It is kept in a field
                // and then prefixed to the after-point price on the next line.
                this.sumBundleStoryPointLabel = string.Format(Message.PurchaseStory, BundleDetailDao.BundleItemInfo.BundleBeforePoint) + Message.BeforePurchasePoint;
                // For example, with a before-point of 500 and an after-point of 400, the label
                // reads the 500 string, the suffix, then the 400 string.
                buttonLabel.text = this.sumBundleStoryPointLabel + string.Format(Message.PurchaseStory, BundleDetailDao.BundleItemInfo.BundleAfterPoint);

                // 購入時の注意
                cannotPurchaseLabel.text = Message.CanNotPurchaseMessage;

                // The discount badge shows BundleDiffPoint as supplied by the DAO; it is not
                // computed here.
                saleLabel.text = string.Format(Message.BundleSaleLabel, BundleDetailDao.BundleItemInfo.BundleDiffPoint);
                saleObject.gameObject.SetActive(true);

                // The note text is always set in the sale branch but shown only when the default
                // after-price exceeds the bundle after-price. For example, 600 against 400 shows
                // it, while equal values keep it hidden.
                if (BundleDetailDao.BundleItemInfo.DefaultAfterPoint > BundleDetailDao.BundleItemInfo.BundleAfterPoint)
                {
                    // セール規定文言表示
                    cannotPurchaseLabel.gameObject.SetActive(true);
                }
            }

            // コインマークにコインスプライトをセットする
            coinSprite.spriteName = BundleDetailPopup.ICON_POINT_NAME;

            // ボタンイベントのセット
            EventDelegate eventDelegate = new EventDelegate(this, "OnBundlePointButton");
            // NGUI's EventDelegate resolves the target method by its name string, so renaming
            // OnBundlePointButton breaks this binding without a compile error. parameters[0] maps
            // to its exchangeItemId argument.
            eventDelegate.parameters[0].value = BundleDetailDao.BundleItemInfo.BundleExchangeItemId;

            UIEventTrigger triggerButton = button.GetComponent<UIEventTrigger>();
            // The handler is added to the list cleared earlier, so exactly one delegate is bound
            // per display in this branch.
            triggerButton.onClick.Add(eventDelegate);
        }
    }

    /// <summary>
    /// バンドルアイテムリストをセットする.
    /// </summary>
    /// <param name="bundleId">バンドルID.</param>
    private void SetBundleItemList(int bundleId)
    {
        // Buttons from any earlier display are removed before the new list is built.
        NGUITools.DestroyChildren(this.storyGrid);

        // With no list, the method returns before the layout, tab height and warning position are
        // adjusted.
        if (BundleDetailDao.BundleItemList == null)
        {
            return;
        }

        // i counts only the entries that reach a Create call. Skipped items do not advance it, so
        // object names and the one- and two-item layout cases follow the created entries.
        int i = 0;
        foreach (BundleItemDto createItemData in BundleDetailDao.BundleItemList)
        {
            // For a story, the item id is first mapped to a story id through GetItemGstoryDic and
            // then looked up in the story master; a miss at either step skips the item.
            if (createItemData.GetItemCategoryType == BundleDetailDao.GET_ITEM_TYPE_GSTORY)
            {
                // ストーリー
                if (BundleDetailDao.GetItemGstoryDic.ContainsKey(createItemData.GetItemId) == false)
                {
                    continue;
                }

                MGstoryDto mGstoryDto = MasterDao.MGstoryDao.GetDto(BundleDetailDao.GetItemGstoryDic[createItemData.GetItemId]);
                if (mGstoryDto == null)
                {
                    continue;
                }

                // ストーリー作成
                this.CreateStoryButton(mGstoryDto, i);
            }
            else
            {
                // それ以外（マイルームクローゼット）
                ClosetItemDto mRoomItemDto = null;
                // DEFAULT is only a placeholder; every branch that reaches CreateClosetItem
                // replaces it with its category's tab.
                MyRoomClosetPopup.TAB tab = MyRoomClosetPopup.TAB.DEFAULT;
                // Each non-story category has its own dictionary and closet tab: BGM, dress,
                // comment pack and background image. An item whose id is missing from its
                // dictionary is skipped.
                if (createItemData.GetItemCategoryType == BundleDetailDao.GET_ITEM_TYPE_BGM)
                {
                    if (BundleDetailDao.BgmDic.ContainsKey(createItemData.GetItemId) == false)
                    {
                        continue;
                    }

                    // BGM
                    mRoomItemDto = BundleDetailDao.BgmDic[createItemData.GetItemId];
                    tab = MyRoomClosetPopup.TAB.BACKGROUNDMUSIC_TAB;
                }
                else if (createItemData.GetItemCategoryType == BundleDetailDao.GET_ITEM_TYPE_ROOM_DRESS)
                {
                    if (BundleDetailDao.DressDic.ContainsKey(createItemData.GetItemId) == false)
                    {
                        continue;
                    }

                    // 総合あいさつ
                    mRoomItemDto = BundleDetailDao.DressDic[createItemData.GetItemId];
                    tab = MyRoomClosetPopup.TAB.DRESS_TAB;
                }
                else if (createItemData.GetItemCategoryType == BundleDetailDao.GET_ITEM_TYPE_ROOM_COMMENT)
                {
                    if (BundleDetailDao.CommentPackDic.ContainsKey(createItemData.GetItemId) == false)
                    {
                        continue;
                    }

                    // あいさつ
                    mRoomItemDto = BundleDetailDao.CommentPackDic[createItemData.GetItemId];
                    tab = MyRoomClosetPopup.TAB.COMMENT_PACK_TAB;
                }
                else if (createItemData.GetItemCategoryType == BundleDetailDao.GET_ITEM_TYPE_ROOM_BG_IMAGE)
                {
                    if (BundleDetailDao.BgImageDic.ContainsKey(createItemData.GetItemId) == false)
                    {
                        continue;
                    }

                    // 背景
                    mRoomItemDto = BundleDetailDao.BgImageDic[createItemData.GetItemId];
                    tab = MyRoomClosetPopup.TAB.BACKGROUND_TAB;
                }
                else
                {
                    // Categories that are neither a story nor one of the four closet types produce
                    // no button.
                    continue;
                }

                // A dictionary entry can hold null; such an item is skipped without advancing i.
                if (mRoomItemDto == null)
                {
                    continue;
                }

                // クローゼットアイテム作成
                this.CreateClosetItem(mRoomItemDto, i, createItemData.GetItemCategoryType, tab);
            }

            i++;
        }

        // The layout below adjusts only the grid's own transform and pivot; for three or more
        // items the prefab settings apply unchanged.
        UIGrid grid = this.storyGrid.GetComponent<UIGrid>();

        // 配置調整(中央に配置させるため)
        if (i == 1)
        {
            Vector3 newLocalPosition = grid.gameObject.transform.localPosition;
            // A single item is moved to a local x of -140, with no pivot change.
            newLocalPosition.x = -140f;
            grid.gameObject.transform.localPosition = newLocalPosition;
        }
        else if (i == 2)
        {
            // Two items use a right pivot instead of a position shift.
            grid.pivot = UIWidget.Pivot.Right;
        }

        // Reposition must run after the pivot change above, so the new pivot takes effect in the
        // layout.
        grid.Reposition();

        // 背景タブ サイズ調整
        int storyCount = grid.GetChildList().Count;
        // The number of rows is the child count divided by maxPerLine, rounded up. For example, 5
        // children with 3 per line give ceil(1.67) = 2 rows.
        double gridLine = System.Math.Ceiling((double)storyCount / grid.maxPerLine);

        UISprite tabBg = this.storyTab.Find("TabBackground").GetComponent<UISprite>();
        tabBg.height = 230;

        int tabBgMargin = 10;
        // The height is cell height times rows, truncated to int and then padded by the margin.
        // For example, a cell height of 200 and 2 rows give 400, and the tab becomes 410.
        float gridHeight = (float)(grid.cellHeight * gridLine);
        int intGridHeight = (int)gridHeight;
        tabBg.height = tabBgMargin + intGridHeight;

        // 注意書き位置調整
        Transform warningPanel = this.scrollPanel.Find("WarningPanel");

        UILabel warningLabel = warningPanel.Find("WarningLabel")
                                           .GetComponent<UILabel>();
        // The warning text is set on every display, even when no grid child exists to position it
        // against.
        warningLabel.text = Message.BundleWarningLabel;
        // The warning panel is placed 0.25 world units below the last grid child; when the grid
        // has no child, the panel stays where it is. Only its world y changes.
        if (storyCount > 0)
        {
            // The position is set in world space through SetPosition, keeping the panel's own
            // world x.
            this.SetPosition(warningPanel, warningPanel.position.x, grid.GetChild(storyCount - 1).position.y - 0.25f);
        }

        // ポジション再設定
        this.scrollPanel.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// ストーリーボタンを作成する.
    /// </summary>
    /// <param name="storyDto">作成するストーリーデータ.</param>
    /// <param name="index">インデックス.</param>
    private void CreateStoryButton(MGstoryDto storyDto, int index)
    {
        // ストーリーボタンを生成
        GameObject itemButtonBase = this.storyTab.Find("ItemButtonBase/StoryObject").gameObject;
        // The clone is parented directly under the grid, so Reposition and GetChildList in
        // SetBundleItemList include it.
        GameObject storyObject = Instantiate(itemButtonBase, this.storyGrid);

        // The title record is stored in a field and overwritten by each story button created.
        mTitleDto = MasterDao.MTitleDao.GetDto(storyDto.TitleId);

        if (mTitleDto == null)
        {
            return;
        }

        // Names are zero-padded to five digits, so the alphabetical order of names matches index
        // order; for example, 00010 sorts after 00009.
        storyObject.name = index.ToString("00000");
        // The scale is reset to 1 after parenting, so the button does not inherit a different
        // scale from the template.
        storyObject.transform.localScale = new Vector3(1f, 1f, 1f);
        storyObject.SetActive(true);

        // ストーリー名ラベル
        UILabel storyNameLabel = storyObject.transform.Find("Label")
                                                    .GetComponent<UILabel>();
        storyNameLabel.text = storyDto.Name;
        // The label color comes from the story's title record, not from the story itself.
        storyNameLabel.color = mTitleDto.TextColor1;

        // ボタンイベントを追加
        EventDelegate eventDelegate = new EventDelegate(this, "OnTapStory");
        // The story id becomes the storyId argument of OnTapStory, which is bound by its method
        // name.
        eventDelegate.parameters[0].value = storyDto.GstoryId;

        UIEventTrigger triggerButton = storyObject.transform.Find("Button")
                                                  .GetComponent<UIEventTrigger>();
        triggerButton.onClick.Add(eventDelegate);

        // 遅延ロードでストーリーボタン背景をセット
        storyObject.AddComponent<LazyLoadTexture>().SetUrl(
            storyDto.ImgUrl,
            (Texture2D texture) =>
            {
                // Once the image arrives, the loading indicator is hidden, the texture is assigned
                // and the fade-in tween is started.
                storyObject.transform.Find("Texture/Loading")
                                     .gameObject.SetActive(false);
                storyObject.transform.Find("Texture")
                                     .GetComponent<UITexture>().mainTexture = texture;
                storyObject.transform.Find("Texture")
                                     .GetComponent<TweenAlpha>().enabled = true;
            });

        // 遅延ロードでストーリーボタン上のタイトルロゴをセット
        storyObject.AddComponent<LazyLoadTexture>().SetUrl(
            mTitleDto.ImgUrl,
            (Texture2D texture) =>
            {
                // A second LazyLoadTexture on the same object loads the title logo independently
                // of the background image.
                storyObject.transform.Find("TitleLogo")
                                     .GetComponent<UITexture>().mainTexture = texture;
            });

        // For stories the user already owns, the band sprite is set, the band is moved 0.5 local
        // units down and it is shown.
        if (UserDao.isGstoryPurchase(storyDto.GstoryId))
        {
            // 取得済みの場合
            storyObject.transform.Find("PurchasedBand").GetComponent<UISprite>().spriteName = PURCHASED_BAND_NAME;
            storyObject.transform.Find("PurchasedBand").transform.localPosition = new Vector2(
                storyObject.transform.Find("PurchasedBand").transform.localPosition.x,
                storyObject.transform.Find("PurchasedBand").transform.localPosition.y - 0.5f);
            storyObject.transform.Find("PurchasedBand").gameObject.SetActive(true);
        }

        // ポジション再設定
        this.scrollPanel.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// クローゼットアイテムを作成する.
    /// </summary>
    /// <param name="createItemData">作成するアイテムデータ.</param>
    /// <param name="index">Index.</param>
    /// <param name="getItemCategoryType">アイテムカテゴリータイプ.</param>
    /// <param name="tab">タブ.</param>
    private void CreateClosetItem(ClosetItemDto createItemData, int index, int getItemCategoryType, MyRoomClosetPopup.TAB tab)
    {
        // Closet items use a separate template, parented to the same grid as the story buttons.
        GameObject itemButtonBase = this.storyTab.Find("ItemButtonBase/ClosetObject").gameObject;
        GameObject closetObject = Instantiate(itemButtonBase, this.storyGrid);
        closetObject.SetActive(true);

        // The thumbnail path is read once, because it is used both for the exchange binding and
        // for the lazy load.
        string thumbnail = createItemData.ImageFilePath;

        closetObject.name = index.ToString("00000");

        // Only a ReleaseFlag of 1 counts as acquired; any other value takes the not-acquired
        // branch.
        if (createItemData.ReleaseFlag == FLAG_ON)
        {
            // 取得済みの場合
            closetObject.transform.Find("NoLabel")
                                  .gameObject.SetActive(false);

            // アイテム情報アイコンボタンイベントを追加（Hitに登録する）
            EventDelegate eventInfoIcon = new EventDelegate(this, "OnItemInfoIcon");
            eventInfoIcon.parameters[0].value = createItemData;
            eventInfoIcon.parameters[1].value = getItemCategoryType;
            // For an acquired item, a tap on the whole object opens the item info popup.
            closetObject.GetComponent<UIEventTrigger>().onClick.Add(eventInfoIcon);

            // 取得済みバンド
            closetObject.transform.Find("PurchasedBand").GetComponent<UISprite>().spriteName = PURCHASED_BAND_NAME;
            // The band is shifted 0.5 local units down, the same offset used for owned stories.
            closetObject.transform.Find("PurchasedBand").transform.localPosition = new Vector2(
                closetObject.transform.Find("PurchasedBand").transform.localPosition.x,
                closetObject.transform.Find("PurchasedBand").transform.localPosition.y - 0.5f);
            closetObject.transform.Find("PurchasedBand").gameObject.SetActive(true);
        }
        else
        {
            // NoLabel is the price area shown for items that are not yet acquired.
            closetObject.transform.Find("NoLabel")
                                  .gameObject.SetActive(true);

            // 交換可能
            if (createItemData.ExchangeFlag == FLAG_ON)
            {
                // The price shows the item's Point value; a tap opens the exchange popup.
                closetObject.transform.Find("NoLabel/Price/Label").gameObject.GetComponent<UILabel>().text = createItemData.Point.ToString();

                // 押下時にポップアップを作る
                EventDelegate eventHit = new EventDelegate(this, "OpenExchangePopup");
                // These five parameters map by position to OpenExchangePopup's point,
                // exchangeGetItemId, itemName, thumbnail and tab arguments.
                eventHit.parameters[0].value = createItemData.Point;
                eventHit.parameters[1].value = createItemData.ExchangeGetItemId;
                eventHit.parameters[2].value = createItemData.Name;
                eventHit.parameters[3].value = thumbnail;
                eventHit.parameters[4].value = tab;
                closetObject.GetComponent<UIEventTrigger>().onClick.Add(eventHit);
            }
            else
            {
                // Items that cannot be exchanged show a no-price text, a grayed price sprite and
                // no tap handler.
                closetObject.transform.Find("NoLabel/Price/Label").gameObject.GetComponent<UILabel>().text = Message.ShopPriceNo;
                closetObject.transform.Find("NoLabel/Price").gameObject.GetComponent<UISprite>().color = Color.gray;
            }
        }

        // サムネイル遅延ロード
        if (thumbnail != string.Empty)
        {
            // An empty path skips the lazy load, so no texture is assigned for that item.
            closetObject.AddComponent<LazyLoadTexture>().SetUrl(
                thumbnail,
                (Texture2D texture) =>
                {
                    closetObject.transform.Find("Loading")
                                          .gameObject.SetActive(false);
                    UITexture uiTexture = closetObject.transform.Find("Texture")
                                                        .GetComponent<UITexture>();
                    uiTexture.mainTexture = texture;

                    // BGM タブならサイズを136x136に調整
                    if (tab == MyRoomClosetPopup.TAB.BACKGROUNDMUSIC_TAB)
                    {
                        // BGM thumbnails are resized to 136x136; other tabs keep the template's
                        // texture size.
                        uiTexture.width = 136;
                        uiTexture.height = 136;
                    }

                    // Alpha starts at 0, so the fade tween enabled next runs from fully
                    // transparent.
                    uiTexture.alpha = 0.0f;
                    closetObject.transform.Find("Texture")
                                          .GetComponent<TweenAlpha>().enabled = true;
                });
        }

        GameObject infoIcon = closetObject.transform.Find("InfoIcon")
                                                  .gameObject;

        // The info icon gets its own OnItemInfoIcon binding, independent of the acquired state; an
        // acquired item with InfoFlag set can therefore open the same popup in two ways.
        if (createItemData.InfoFlag == FLAG_ON)
        {
            // アイテム情報アイコンボタンイベントを追加（Hitに登録する）
            EventDelegate eventInfoIcon = new EventDelegate(this, "OnItemInfoIcon");
            eventInfoIcon.parameters[0].value = createItemData;
            eventInfoIcon.parameters[1].value = getItemCategoryType;
            infoIcon.GetComponent<UIEventTrigger>().onClick.Add(eventInfoIcon);

            infoIcon.SetActive(true);
        }
        else
        {
            infoIcon.SetActive(false);
        }

        UILabel totalScore = closetObject.transform.Find("Score/Label")
                                                  .gameObject.GetComponent<UILabel>();
        // The score text is always set, but the score object is shown only when the score is
        // nonzero.
        totalScore.text = string.Format(Message.MyRoomClosetPopupScoreNum, createItemData.Score.ToString());
        if (createItemData.Score == 0)
        {
            closetObject.transform.Find("Score").gameObject.SetActive(false);
        }
        else
        {
            closetObject.transform.Find("Score").gameObject.SetActive(true);
        }

        closetObject.transform.Find("ItemName")
                              .gameObject.GetComponent<UILabel>().text = createItemData.Name;
        // The voice icon is turned on only for comment-pack items whose VoicePackFlag is 1.
        if (tab == MyRoomClosetPopup.TAB.COMMENT_PACK_TAB && createItemData.VoicePackFlag == FLAG_ON)
        {
            closetObject.transform.Find("VoiceIcon").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// ストーリーボタンを押されたとき.
    /// </summary>
    /// <param name="storyId">ストーリーID.</param>
    public void OnTapStory(int storyId)
    {
        // This popup is closed before the story detail popup opens; the detail popup's close
        // callback is empty, so nothing comes back here.
        this.OnCloseButton();

        GameObject popup = CommonPopupManager.ShowPopup(
                               Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"),
                               () =>
                               {
                               });
        popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(storyId);
    }

    /// <summary>
    /// アイテム情報アイコン.
    /// </summary>
    /// <param name="createItemData">アイテムのデータ.</param>
    /// <param name="getItemCategoryType">アイテムカテゴリータイプ.</param>
    public void OnItemInfoIcon(ClosetItemDto createItemData, int getItemCategoryType)
    {
        int itemId = createItemData.GetItemId;
        // These defaults are used for every category except BGM.
        bool isVoicePack = false;
        int releaseFlg = createItemData.ReleaseFlag;

        // BGM タブ
        if (getItemCategoryType == BundleDetailDao.GET_ITEM_TYPE_BGM)
        {
            // For BGM, a ReleaseFlag of 0 sets isVoicePack to true and the release flag passed on
            // is forced to 1. For example, ReleaseFlag 0 becomes (1, true) and ReleaseFlag 1
            // becomes (1, false).
            isVoicePack = createItemData.ReleaseFlag == 0 ? true : false;
            releaseFlg = 1;
        }

        GameObject prefab = Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaItemDetailPopup");
        GameObject popup = CommonPopupManager.ShowPopup(
                               prefab,
                               () =>
                               {
                               });
        // The item info popup opens on top without closing this popup, so closing it returns the
        // user to the bundle detail.
        popup.GetComponent<GachaItemDetailPopup>().ShowItemDetailPopupTask(itemId, releaseFlg, isVoicePack, string.Empty);
    }

    /// <summary>
    /// 交換画面を開く.
    /// </summary>
    /// <param name="point">表示ポイント.</param>
    /// <param name="exchangeGetItemId">交換コストアイテムID.</param>
    /// <param name="itemName">アイテム名.</param>
    /// <param name="thumbnail">サムネイル画像.</param>
    /// <param name="tab">リストタブ.</param>
    public void OpenExchangePopup(int point, int exchangeGetItemId, string itemName, string thumbnail, MyRoomClosetPopup.TAB tab)
    {
        this.OnCloseButton();

        GameObject popup = CommonPopupManager.ShowPopup(
                               Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomExchangePopup"),
                               () =>
                               {
                               });
        // The current bundle id is passed to the exchange popup along with the item data bound at
        // creation.
        popup.GetComponent<MyRoomExchangePopup>().ShowMyRoomClosetExchangePopup(point, exchangeGetItemId, itemName, thumbnail, tab, this.bundle);
    }

    /// <summary>
    /// ポイント購入したとき.
    /// </summary>
    /// <param name="exchangeItemId">アイテムID.</param>
    public void OnBundlePointButton(int exchangeItemId)
    {
        // This popup closes first; the exchange popup's close callback then reopens a new bundle
        // popup.
        this.OnCloseButton();

        GameObject popup = CommonPopupManager.ShowPopup(
                               Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"),
                               () =>
                               {
                                   // The callback uses the stored bundle id, so the reopened popup
                                   // fetches and shows the updated state of the same bundle.
                                   this.Redisplay(this.bundle);
                               });
        // The price passed on is the bundle after-point from the last fetch held in the static
        // DAO.
        popup.GetComponent<ExchangePopup>().ShowPopupExchangeItem(exchangeItemId, BundleDetailDao.BundleItemInfo.BundleAfterPoint);
    }

    /// <summary>
    /// ロールボタンが押されたとき.
    /// </summary>
    private void rollControl()
    {
        if (this.isRoll == false)
        {
            return;
        }
    }

    /// <summary>
    /// ポップアップを再表示をする.
    /// </summary>
    /// <param name="bundleId">バンドルID.</param>
    private void Redisplay(int bundleId)
    {
        // A new instance is loaded from Resources; it runs its own Awake and then fetches the
        // bundle again through ShowBundleDetailPopup.
        GameObject popup = CommonPopupManager.ShowPopup(
                               Resources.Load<GameObject>("Prefabs/Popup/BundleDetailPopup"),
                               () =>
                               {
                               });
        popup.GetComponent<BundleDetailPopup>().ShowBundleDetailPopup(bundleId);
    }

    /// <summary>
    /// BundleDetailPopupを閉じる.
    /// </summary>
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// SetPosition関数.
    /// </summary>
    /// <param name="t">移動するTransform.</param>
    /// <param name="x">移動するX座標.</param>
    /// <param name="y">移動するY座標.</param>
    private void SetPosition(Transform t, float x, float y)
    {
        // Transform.position returns a Vector3 copy, so the copy is changed and assigned back; z
        // is kept and x and y are replaced in world space.
        var v = t.position;
        v.x = x;
        v.y = y;
        t.position = v;
    }
}
