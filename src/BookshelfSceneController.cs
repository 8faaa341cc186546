/*
 * Drives the bookshelf scene. It picks a tab (purchased titles, favorite stories, reading stories,
 * bookmarked titles or new stories), loads shelf data through BookshelfDao, and fills one of two
 * NGUI grids with buttons cloned from templates under the scroll panel. Awake restores the tab and
 * sort from SessionData or permanent storage, then StartTask loads the data, builds the sort
 * indexes and calls SelectTab, which clears both grids and hands off to the tab's list builder.
 * Tab handlers, the sort pull-down and popup close callbacks all lead back into SelectTab,
 * GridSort or StartTask. SessionData carries scroll position, see-more state and popup reopen
 * flags across scene changes and popups, while isRoll and isSceneLoadingFlag block re-entry until
 * a list finishes building.
 */
using System;
using SolteDor;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BookshelfSceneController : MonoBehaviour
{
    /// <summary>
    /// Sort order shared by the purchase and favorite tabs. Its integer value is stored under
    /// BOOKSHELF_SELECT_TITLE_SORT and cast back in Awake and OpenStoryDetailPopup, so the order of
    /// the members matters.
    /// </summary>
    public enum SORT {
        RELEASE,
        GET_DATE
    }

    /// <summary>
    /// Root under which Awake finds the title grid, story grid, button templates and no-image
    /// texture by child name. The child names must match those Find strings.
    /// </summary>
    [SerializeField]
    private Transform scrollPanel = null;

    /// <summary>
    /// Panel holding the tab buttons, sort pull-down, menu and help button, all looked up by path
    /// in Awake and SetButtonLayout.
    /// </summary>
    [SerializeField]
    private Transform conditionPanel = null;

    /// <summary>
    /// Tab ids compared against currentTabId. They are written to SessionData and permanent
    /// storage, so changing a value changes how a saved selection is read back. They are static but
    /// not readonly or const, so any code can reassign them.
    /// </summary>
    public static int PURCHASE_TAB = 1;
    public static int FAVORITE_TAB = 2;
    public static int READING_TAB = 4;
    public static int BOOKMARK_TITLE_TAB = 5;
    public static int NEW_STORY_TAB = 6;

    /// <summary>
    /// Zero means no tab has been restored yet; Awake falls back to stored or default values when
    /// it reads 0 or less.
    /// </summary>
    private int currentTabId = 0;
    private SORT currentSort = SORT.RELEASE;
    private Transform grid = null; //Grid
    private Transform sortPullDownBase = null; //ソートプルダウン
    /// <summary>
    /// Besides favorites, createStoryGrid also fills this grid for the reading and new-story tabs,
    /// while the title grid serves the purchase and bookmark tabs.
    /// </summary>
    private Transform storygrid = null; //お気に入りタブのGrid
    private Transform tabScrollPanel = null;
    private Transform sortPullDown;
    private Transform menuHeader;
    private Transform menuPanel;
    private Transform helpButton;
    private Transform textureFavoriteNoImage;
    /// <summary>
    /// pReleaseSortIndex and pPurchaseSortIndex map a title id to the sibling index GridSort gives
    /// that title's button in the purchase tab. StartTask rebuilds both after each data load.
    /// </summary>
    private Dictionary<int, int> pReleaseSortIndex = null;
    private Dictionary<int, int> pPurchaseSortIndex = null;
    private Dictionary<int, int> cReleaseSortIndex = null;
    private Dictionary<int, int> cNewArrivalSortIndex = null;
    private Dictionary<int, int> bReleaseSortIndex = null;
    private Dictionary<int, int> bNewArrivalSortIndex = null;
    private IList<int> idList = null;
    private const int FREE_STORY_ID = 2; //ストーリーの購入ID
    private Color labelColorWhite;
    private Color labelColorPink;
    private const int FLAG_ON = 1; //フラグ立っている
    private const int FLAG_OFF = 0; //フラグ折れている
    /// <summary>
    /// Each tab handler sets this before SelectTab, and only the list builders clear it when they
    /// finish. A second tab tap while a list is still building is therefore ignored, including
    /// while SetTitleList waits for popups to close.
    /// </summary>
    private bool isRoll = false; // タブ切り替え時の処理タブ連続切り替えによる不具合防止フラグ
    /// <summary>
    /// Makes OnChangePullDown ignore change events, such as the one raised when SetPopupList
    /// preselects a value. Awake and the tab handlers raise it, and it is cleared together with
    /// isRoll.
    /// </summary>
    private bool isSceneLoadingFlag = false; //シーン読み込み中フラグ

    /// <summary>
    /// Holds the more band cloned by createStoryGrid. The list is cleared on every build, so it
    /// only holds the band from the latest build, which SeeMoreStory destroys as element 0.
    /// </summary>
    private List<GameObject> list_storygrid = new List<GameObject>();
    /// <summary>
    /// Sent as common_master_check_flag by StartTask. It is 1 on the first load in this scene
    /// instance and FLAG_OFF for reloads triggered when a popup closes.
    /// </summary>
    private int commonMasterCheckFlag = 1;
    private const int displayLimitCount = 30;    // 30件まで表示して、それ以降は表示しないようにする。

    private const float scrollPanelLocalPositionY = 21f;    // ブックシェルフシーンのスクロールを一番上に戻した時に、底部が隠れている問題。内部的にy座標が21になると発見した。エディタで調整しても反映されない。
    /// <summary>
    /// Default clip offset paired with the position above. ScrollSessionReset writes both back, and
    /// StartTask uses both as fallbacks when it restores scrolling.
    /// </summary>
    private const float scrollPanelClipOffsetY = 0f;

    private const string TUTORIAL_BOOKSHELF_PREFAB_PATH = "Prefabs/Panel/Tutorial/BookshelfTutorial";
    private const string TUTORIAL_BOOKSHELF_PREFAB_NAME = "BookshelfTutorial";
    private const string BOOKSHELF_ICON_POINT_SELECTED_NAME = "bookshelf_icon_point_selected_en";
    private const string BOOKSHELF_ICON_POINT_UNSELECTED_NAME = "bookshelf_icon_point_unselected_en";
    private const string BOOKSHELF_ICON_CART_NAME = "bookshelf_cart_unselected";
    private const string BOOKSHELF_TAB_SELECTED_NAME = "bookshelf_tab_selected";
    private const string BOOKSHELF_TAB_UNSELECTED_NAME = "bookshelf_tab_unselected";

    //==========================================
    // Private Method
    //==========================================
    void Awake() {
        // Raised before anything can change the pull-down, so OnChangePullDown does nothing until
        // the first list has been built.
        isSceneLoadingFlag = true;
        CommonSceneManager.AwakeScene(Message.BookshelfSceneName, SelectedFooterButtonType.BOOKSHELF, true);

        // 画面表示のログ送信
        StartCoroutine (EventLogDao.DoEventLogAPI(EventLogDao.ScreenView, "BookshelfScene" , string.Empty, string.Empty, string.Empty));

        // セッション保存されている場合と、端末に保存されている場合があるため、ゲームが終了していて、アプリを再起動した場合はセッションに値がない。
        currentTabId = SessionData.Get<int>(SessionDataKey.BOOKSHELF_SELECT_TAB);

        // ID=0は値が無い。アプリを再起動した場合に設定される。
        if (currentTabId <= 0)
        {
            // SelectTab writes the tab id as a string under this key each time a tab is built,
            // which is why it is converted back to an int. After a restart the last tab therefore
            // returns, and with nothing saved the reading tab is the default.
            if (VCPermanentData.HasKeyAndNullOrEmptyCheck("BOOKSHELF_SELECT_TAB"))
            {
                currentTabId = System.Convert.ToInt32(VCPermanentData.GetData("BOOKSHELF_SELECT_TAB"));
            }
            else
            {
                currentTabId = READING_TAB;
            }
        }
        // Lookups by child name. A renamed object leaves the field null, and later calls on it
        // throw.
        grid = scrollPanel.Find("TitleGrid");
        sortPullDownBase = conditionPanel.Find("SortPullDownBase/SortPullDown");
        storygrid = scrollPanel.Find("StoryGrid");
        sortPullDown = conditionPanel.Find("SortPullDownBase");
        menuHeader = conditionPanel.Find("MenuHeader");
        menuPanel = conditionPanel.Find("MenuPanel");
        helpButton = conditionPanel.Find("HelpButton");
        textureFavoriteNoImage = scrollPanel.Find("TextureFavoriteNoImage");
        // Label colors used by the tab and menu layout methods: white marks the selected item and
        // pink the others.
        ColorUtility.TryParseHtmlString("#FFFFFF", out labelColorWhite);
        ColorUtility.TryParseHtmlString("#CE5296", out labelColorPink);

        conditionPanel.Find("TitleListTab").GetComponent<UIButton>().tweenTarget = null;
        conditionPanel.Find("NewStoryTab").GetComponent<UIButton>().tweenTarget = null;

        // A missing value reads as 0, which is SORT.RELEASE.
        currentSort = (SORT)Enum.ToObject(typeof(SORT), SessionData.Get<int>(SessionDataKey.BOOKSHELF_SELECT_TITLE_SORT, 0));

        // One-shot flag: it is cleared before the shop popup opens, so the popup shows once for
        // each time the flag is raised.
        if (SessionData.Get<int>(SessionDataKey.FINISH_UNLIMITED_TICKET, 0) == FLAG_ON) {
            SessionData.Set<int>(SessionDataKey.FINISH_UNLIMITED_TICKET, 0);
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"), null);
        }

        // Reopens the story detail popup on return. The story id is copied from GSTORY_ID into
        // BOOKSHELF_SELECT_STORY_ID, which OpenStoryDetailPopup reads, and the tab is re-read from
        // session, overriding the permanent-storage fallback above.
        if (SessionData.Get<int>(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0) == FLAG_ON) {
            currentTabId = SessionData.Get<int>(SessionDataKey.BOOKSHELF_SELECT_TAB);
            SessionData.Set<int>(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0);
            SessionData.Set<int>(SessionDataKey.BOOKSHELF_SELECT_STORY_ID, SessionData.Get<int>(SessionDataKey.GSTORY_ID));
            OpenStoryDetailPopup();
        }

        // プルダウンの値が変わった時
        EventDelegate.Add(sortPullDownBase.GetComponent<UIPopupList>().onChange, OnChangePullDown);

        // ストーリー詳細シーンから遷移してきた場合は復帰用の値を更新しない。
        if (SessionData.Get<int>(SessionDataKey.BOOKSHELF_SCROLL_RECOVERY_FLAG, 0) != FLAG_ON) {
            // A scene entry with the recovery flag set, as OnTapStory and OnReadStory leave it,
            // keeps the saved scroll position and see-more flags. Any other arrival starts from
            // the defaults.
            ScrollSessionReset();
        }

        // ブックシェルフシーンが表示される度にストアデータを初期化
        BookshelfPurchasedDao.CleartStockData();

        // Runs before StartTask, so the tutorial overlay is up while data loads. StartTask later
        // also opens the help page when the same tutorial flag is set.
        ShowTutorialBookshelf();

        //コルーチンで呼ぶ
        StartCoroutine(StartTask());
    }

    /// <summary>
    /// Rebuilds the sort pull-down for the current tab. Purchase and favorite tabs get two labels
    /// and preselect the one matching currentSort, and the other tabs hide the pull-down. For the
    /// hidden tabs defaultSortValue stays empty, which OnChangePullDown ignores.
    /// </summary>
    private void SetPopupList() {
        UIPopupList pullDown = sortPullDownBase.GetComponent<UIPopupList>();
        pullDown.Clear();
        // The wrapper is re-enabled first because building a reading, bookmark or new-story tab
        // may have hidden it.
        sortPullDown.gameObject.SetActive(true);
        sortPullDownBase.GetComponent<UIPopupList>().gameObject.SetActive(true);
        string defaultSortValue = string.Empty;
        if (currentTabId == PURCHASE_TAB) {
            pullDown.AddItem(Message.ReleaseSelectLabel);
            pullDown.AddItem(Message.PurchasedSelectLabel);
            if (currentSort == SORT.RELEASE) {
                defaultSortValue = Message.ReleaseSelectLabel;
            } else {
                defaultSortValue = Message.PurchasedSelectLabel;
            }
        } else if (currentTabId == FAVORITE_TAB) {
            pullDown.AddItem(Message.ReleaseSelectLabel);
            pullDown.AddItem(Message.RegSelectLabel);
            if (currentSort == SORT.RELEASE) {
                defaultSortValue = Message.ReleaseSelectLabel;
            } else {
                defaultSortValue = Message.RegSelectLabel;
            }
        } else if (currentTabId == READING_TAB) {
            sortPullDown.gameObject.SetActive(false);
        } else if ((currentTabId == BOOKMARK_TITLE_TAB) || (currentTabId == NEW_STORY_TAB)) {
            sortPullDown.gameObject.SetActive(false);
        }
        // Preselects the label for currentSort. A change event this raises is dropped by
        // OnChangePullDown while isSceneLoadingFlag is up.
        pullDown.Set(defaultSortValue);
    }

    /// <summary>
    /// Central rebuild for currentTabId. It saves the choice to session and permanent storage,
    /// destroys the children of both grids, refreshes the tabs, header, pull-down and menu, then
    /// calls the tab's list builder. If a story tab's see-more flag is still on from before a scene
    /// change, SeeMoreStory appends the rest of the list right away.
    /// </summary>
    private void SelectTab() {
        int seeMoreFlag = 0;
        SessionData.Set<int>(SessionDataKey.BOOKSHELF_SELECT_TAB, currentTabId);
        VCPermanentData.SetData("BOOKSHELF_SELECT_TAB", currentTabId.ToString());
        NGUITools.DestroyChildren(grid);
        NGUITools.DestroyChildren(storygrid);
        SetButtonLayout();
        SetHeader();
        SetPopupList();
        // Closing the menu also rewinds its fade-in tween for the next time it opens.
        OnTapMenuCancel();
        if (currentTabId == PURCHASE_TAB) {
            // The purchase list runs as a coroutine because it may wait for popups to close;
            // isRoll stays raised until it ends.
            StartCoroutine(SetTitleList());
        } else if (currentTabId == FAVORITE_TAB) {
            SetFavoriteList();
            // Only these three tabs read a see-more flag. Purchase and bookmark lists build every
            // title, so seeMoreFlag stays 0 for them.
            seeMoreFlag = SessionData.Get<int>(SessionDataKey.BOOKSHELF_SEE_MORE_FAVORITE, 0);
        } else if (currentTabId == READING_TAB) {
            SetReadingList();
            seeMoreFlag = SessionData.Get<int>(SessionDataKey.BOOKSHELF_SEE_MORE_READING, 0);
        } else if (currentTabId == BOOKMARK_TITLE_TAB) {
            SetBookmarkTitleList();
        } else if (currentTabId == NEW_STORY_TAB) {
            SetNewStoryList();
            seeMoreFlag = SessionData.Get<int>(SessionDataKey.BOOKSHELF_SEE_MORE_NEW_STORY, 0);
        }
        // もっと読むをタップして、ストーリー詳細シーンに遷移して戻ってきた時にケアする
        if (seeMoreFlag == FLAG_ON) {
            SeeMoreStory(seeMoreFlag);
        }
    }
    // 各ボタンのレイアウト設定
    private void SetButtonLayout() {
        // Looks up every tab and menu part by path on each call. The bookmark and new-story tabs
        // share one menu entry, and only they show the two sub-tabs and the help button.
        UISprite titleListTabSprite = conditionPanel.Find("TitleListTab").GetComponent<UISprite>();
        UILabel titleListTabLable = conditionPanel.Find("TitleListTab/Label").GetComponent<UILabel>();
        UISprite newStoryTabSprite = conditionPanel.Find("NewStoryTab").GetComponent<UISprite>();
        UILabel newStoryTabLable = conditionPanel.Find("NewStoryTab/Label").GetComponent<UILabel>();
        UISprite menuTitleListIcon = menuPanel.Find("MenuListPopup/Bookmark/Icon").GetComponent<UISprite>();
        UILabel menuTitleListLabel = menuPanel.Find("MenuListPopup/Bookmark/Label").GetComponent<UILabel>();
        UISprite menuTitleListBg = menuPanel.Find("MenuListPopup/Bookmark/Bg").GetComponent<UISprite>();
        UISprite menuReadingIcon = menuPanel.Find("MenuListPopup/Reading/Icon").GetComponent<UISprite>();
        UILabel menuReadingLabel = menuPanel.Find("MenuListPopup/Reading/Label").GetComponent<UILabel>();
        UISprite menuReadingBg = menuPanel.Find("MenuListPopup/Reading/Bg").GetComponent<UISprite>();
        UISprite menuPurchaseIcon = menuPanel.Find("MenuListPopup/Purchase/Icon").GetComponent<UISprite>();
        UILabel menuPurchaseLabel = menuPanel.Find("MenuListPopup/Purchase/Label").GetComponent<UILabel>();
        UISprite menuPurchaseBg = menuPanel.Find("MenuListPopup/Purchase/Bg").GetComponent<UISprite>();
        UISprite menuFavoriteIcon = menuPanel.Find("MenuListPopup/Favorite/Icon").GetComponent<UISprite>();
        UILabel menuFavoriteLabel = menuPanel.Find("MenuListPopup/Favorite/Label").GetComponent<UILabel>();
        UISprite menuFavoriteBg = menuPanel.Find("MenuListPopup/Favorite/Bg").GetComponent<UISprite>();

        // タブレイアウト調整
        SetTabLayout(titleListTabSprite, titleListTabLable, currentTabId == BOOKMARK_TITLE_TAB);
        SetTabLayout(newStoryTabSprite, newStoryTabLable, currentTabId == NEW_STORY_TAB);

        // メニューレイアウト調整
        SetMenuLayout(menuTitleListLabel, menuTitleListBg, currentTabId == BOOKMARK_TITLE_TAB || currentTabId == NEW_STORY_TAB);
        SetMenuLayout(menuReadingLabel, menuReadingBg, currentTabId == READING_TAB);
        SetMenuLayout(menuPurchaseLabel, menuPurchaseBg, currentTabId == PURCHASE_TAB);
        SetMenuLayout(menuFavoriteLabel, menuFavoriteBg, currentTabId == FAVORITE_TAB);

        // For the bookmark/new-story pair, the shared menu icon is tinted white, and the no-image
        // texture shows when there are no bookmarks. The point and cart icons change sprite rather
        // than color when their own tab is selected.
        if (currentTabId == BOOKMARK_TITLE_TAB || currentTabId == NEW_STORY_TAB) {
            conditionPanel.Find("TitleListTab").gameObject.SetActive(true);
            conditionPanel.Find("NewStoryTab").gameObject.SetActive(true);
            menuTitleListIcon.color = labelColorWhite;
            menuReadingIcon.color = labelColorPink;
            menuPurchaseIcon.spriteName = BOOKSHELF_ICON_POINT_UNSELECTED_NAME;
            menuFavoriteIcon.spriteName = BOOKSHELF_ICON_CART_NAME;
            helpButton.gameObject.SetActive(true);

            // ブックマークがない場合は画像を表示
            if (BookshelfDao.BookmarkTitleDic.Count == 0) {
                textureFavoriteNoImage.gameObject.SetActive(true);
            } else {
                textureFavoriteNoImage.gameObject.SetActive(false);
            }
        } else if (currentTabId == READING_TAB) {
            conditionPanel.Find("TitleListTab").gameObject.SetActive(false);
            conditionPanel.Find("NewStoryTab").gameObject.SetActive(false);
            menuTitleListIcon.color = labelColorPink;
            menuReadingIcon.color = labelColorWhite;
            menuPurchaseIcon.spriteName = BOOKSHELF_ICON_POINT_UNSELECTED_NAME;
            menuFavoriteIcon.spriteName = BOOKSHELF_ICON_CART_NAME;
            helpButton.gameObject.SetActive(false);
            textureFavoriteNoImage.gameObject.SetActive(false);
        } else if (currentTabId == PURCHASE_TAB) {
            conditionPanel.Find("TitleListTab").gameObject.SetActive(false);
            conditionPanel.Find("NewStoryTab").gameObject.SetActive(false);
            menuTitleListIcon.color = labelColorPink;
            menuReadingIcon.color = labelColorPink;
            menuPurchaseIcon.spriteName = BOOKSHELF_ICON_POINT_SELECTED_NAME;
            menuFavoriteIcon.spriteName = BOOKSHELF_ICON_CART_NAME;
            helpButton.gameObject.SetActive(false);
            textureFavoriteNoImage.gameObject.SetActive(false);
        } else if (currentTabId == FAVORITE_TAB) {
            conditionPanel.Find("TitleListTab").gameObject.SetActive(false);
            conditionPanel.Find("NewStoryTab").gameObject.SetActive(false);
            menuTitleListIcon.color = labelColorPink;
            menuReadingIcon.color = labelColorPink;
            menuPurchaseIcon.spriteName = BOOKSHELF_ICON_POINT_UNSELECTED_NAME;
            menuFavoriteIcon.spriteName = "bookshelf_cart_selected";
            helpButton.gameObject.SetActive(false);
            textureFavoriteNoImage.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// A selected tab gets the selected sprite at height 46 with a white label; an unselected one
    /// gets height 37 with a pink label.
    /// </summary>
    private void SetTabLayout(UISprite tabSprite, UILabel tabLabel, bool isSelect) {
        if (isSelect) {
            tabSprite.spriteName = BOOKSHELF_TAB_SELECTED_NAME;
            tabSprite.height = 46;
            tabLabel.color = labelColorWhite;
        } else {
            tabSprite.spriteName = BOOKSHELF_TAB_UNSELECTED_NAME;
            tabSprite.height = 37;
            tabLabel.color = labelColorPink;
        }
    }
    /// <summary>
    /// Selection is shown by enabling the entry's background sprite and whitening its label. Icons
    /// are handled separately in SetButtonLayout, because some swap sprites instead of colors.
    /// </summary>
    private void SetMenuLayout(UILabel menuLabel, UISprite selectBg, bool isSelect) {
        if (isSelect) {
            menuLabel.color = labelColorWhite;
            selectBg.enabled = true;
        } else {
            menuLabel.color = labelColorPink;
            selectBg.enabled = false;
        }
    }
    /// <summary>
    /// One header child is active for each known tab, and bookmark and new-story share the Bookmark
    /// header. An unknown tab id leaves all four hidden.
    /// </summary>
    private void SetHeader() {
        menuHeader.Find("Bookmark").gameObject.SetActive(currentTabId == BOOKMARK_TITLE_TAB || currentTabId == NEW_STORY_TAB);
        menuHeader.Find("Reading").gameObject.SetActive(currentTabId == READING_TAB);
        menuHeader.Find("Purchase").gameObject.SetActive(currentTabId == PURCHASE_TAB);
        menuHeader.Find("Favorite").gameObject.SetActive(currentTabId == FAVORITE_TAB);
    }
    /**
     * 購読した作品の取得
     */
    private IEnumerator SetTitleList() {
        // Builds one title button per purchased title id, skipping ids with no master record.
        // GridSort then orders the buttons by the current sort.
        IDictionary<int, string> purchaseTitleDic = BookshelfDao.PurchaseTitleDic;
        foreach(KeyValuePair<int, string> pair in purchaseTitleDic) {
            // 作品のボタンオブジェクトをつくる処理
            CreateTitleButton(MasterDao.MTitleDao.GetDto(pair.Key));
		}
        // GridSort depends on each button being named by its TitleId, as CreateTitleButton does.
        GridSort();

        // ブックシェルフから作品を開いていたらフラグがたっている
        if (SessionData.Get<bool>(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG)) {
            // メッセージポップアップ、ショップポップアップが閉じるまで待つ
            MessagePopup popup = FindObjectOfType<MessagePopup>();
            // FindObjectOfType runs once, so this loop relies on Unity's overloaded null check
            // becoming true once that popup object is destroyed. The shop popup is awaited the
            // same way afterwards.
            while (popup != null) {
                yield return null;
            }
            ShopPopup shop = FindObjectOfType<ShopPopup>();
            while (shop != null) {
                yield return null;
            }
            // Passing isTap false reopens the title popup without resetting the story sort, offset
            // and scroll-bar values it saved, so it returns as it was left.
            OnTapTitle(SessionData.Get<int>(SessionDataKey.BOOKSHELF_SELECT_TITLE_ID), false);
        } else if (SessionData.Get<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG)) {
            // Story-detail reopen is checked only when the title popup flag is not set.
            OpenStoryDetailPopup();
        }

        // Cleared last, after any waiting, so tab taps and sort changes stay blocked until the
        // popups have closed.
        isRoll = false;
        isSceneLoadingFlag = false;
    }

    /**
	 * お気に入りストーリーの取得
	 */
	private void SetFavoriteList(int seeMoreFlag = 0) {
		// Copies ids from one of two BookshelfDao dictionaries, chosen by currentSort, and the
		// grid follows that dictionary's enumeration order. No sort index is applied here, so a
		// sort change takes effect by rebuilding the grid, which GridSort does.
		IList<int> favoriteIdList = new List<int>();
		if (currentSort == SORT.RELEASE) {
			IDictionary<int, string> favoriteStoryReleaseDateDic = BookshelfDao.FavoriteStoryReleaseDateDic;		
			foreach (KeyValuePair<int, string> kvp in favoriteStoryReleaseDateDic) {
				favoriteIdList.Add(kvp.Key);
			}		
		} else if (currentSort == SORT.GET_DATE) {
			IDictionary<int, string> favoriteStoryGetDateDic = BookshelfDao.FavoriteStoryGetDateDic;
			foreach (KeyValuePair<int, string> kvp in favoriteStoryGetDateDic) {
				favoriteIdList.Add(kvp.Key);
			}
		}
		createStoryGrid(favoriteIdList, seeMoreFlag);
	}

	/**
	 * 読んでいるストーリーの取得
	 */
	private void SetReadingList(int seeMoreFlag = 0) {
		// Passes every reading id through; createStoryGrid then drops NORMAL stories for this tab.
		IList<int> readingIdList = new List<int>();
		IDictionary<int, string> readingStoryDic = BookshelfDao.ReadingStoryDic;
		foreach (KeyValuePair<int, string> kvp in readingStoryDic) {
			readingIdList.Add(kvp.Key);
		}
		createStoryGrid(readingIdList, seeMoreFlag);
	}

	/**
     * ブックマークした作品の取得
     */
    private void SetBookmarkTitleList() {
        // Like the purchase list but synchronous and without a sort index. Custom sorting plus
        // Reposition keeps the buttons in child order, which is the bookmark dictionary's
        // enumeration order.
        IDictionary<int, string> bookmarkTitleDic = BookshelfDao.BookmarkTitleDic;
        foreach(KeyValuePair<int, string> pair in bookmarkTitleDic) {
            // 作品のボタンオブジェクトをつくる処理
            CreateTitleButton(MasterDao.MTitleDao.GetDto(pair.Key));
		}
        UIGrid g = grid.gameObject.GetComponent<UIGrid>();
        g.sorting = UIGrid.Sorting.Custom;
        g.Reposition();

        // Clears the re-entry flags raised by the tab handlers.
        isRoll = false;
        isSceneLoadingFlag = false;
    }

    /**
	 * 新着作品の取得
	 */
	private void SetNewStoryList(int seeMoreFlag = 0) {
		// Same shape as SetReadingList, without the story-type filter.
		IList<int> newStoryIdList = new List<int>();
		IDictionary<int, string> newStoryDic = BookshelfDao.NewStoryDic;
		foreach (KeyValuePair<int, string> kvp in newStoryDic) {
			newStoryIdList.Add(kvp.Key);
		}
		createStoryGrid(newStoryIdList, seeMoreFlag);
	}

	/**
	 * ストーリーGridの生成（新着、お気に入り、読んでいる）
	 */
	private void createStoryGrid(IList<int> storyIdList, int seeMoreFlag) {
		// Builds story buttons in two passes around displayLimitCount. With seeMoreFlag 0 it
		// creates the first 30 listed stories; with any other value it creates only those from
		// index 30 on, appended to what the grid already holds. displayedCount counts stories that
		// passed the filters, not raw ids. Example: 45 reading ids, 5 of them NORMAL, give indices
		// 0 to 29 in the first pass and 30 to 39, named 0030 to 0039, in the see-more pass.
		list_storygrid.Clear();
		int displayedCount = 0;
		foreach (int storyId in storyIdList) {
			MGstoryDto dto = MasterDao.MGstoryDao.GetDto(storyId);
			// Stories missing from master are skipped without using up an index.
			if (dto == null) {
				continue;
			}
			// 読んでいるは「試し読み」以外のストーリーは非表示にする
			if (currentTabId == READING_TAB && dto != null && dto.StoryType == (int)MGstoryDao.StoryType.NORMAL) {
				continue;
			}
            if (seeMoreFlag == 0) {
                if (displayedCount < displayLimitCount) {
				    CreateStoryButton(dto, displayedCount);
                }
			} else {
                if (displayLimitCount <= displayedCount) {
                    CreateStoryButton(dto, displayedCount);
                }
            }
			displayedCount = displayedCount + 1;
		}
		// A copy of the MoreStory template is made on every build, including the see-more pass,
		// and recorded so SeeMoreStory can destroy it. It is wired to SeeMoreStory only below.
		GameObject moreStoryBand = scrollPanel.Find("MoreStory").gameObject;
		GameObject moreStoryBandButton = Instantiate(moreStoryBand, storygrid);
		GameObject moreStoryBandButtonLabel = moreStoryBandButton.transform.Find("Label").gameObject;
		moreStoryBandButtonLabel.GetComponent<UILabel>().text = Message.MoreReadLabel;
		// 生成したもっとみるボタンを削除するためにリストに追加
		list_storygrid.Add(moreStoryBandButton);
		// 30件以上はもっと読むボタンを追加
		if (seeMoreFlag == 0 && displayLimitCount < storyIdList.Count) {
			// Reached on the first pass when the unfiltered id list has more than 30 entries; the
			// count checked is taken before filtering.
			moreStoryBandButton.SetActive(true);
			// NGUI's EventDelegate binds SeeMoreStory by method name, so renaming that method
			// leaves the button with no target. Parameter 0 is given 1, the see-more value.
			EventDelegate moreReadingButtonEvent = new EventDelegate(this, "SeeMoreStory");
			moreReadingButtonEvent.parameters[0].value = 1; // もっと読むトリガー
			UIEventTrigger moreReadingButtonEventIventTrigger = moreStoryBandButtonLabel.GetComponent<UIEventTrigger>();
			moreReadingButtonEventIventTrigger.onClick.Add(moreReadingButtonEvent);
			moreStoryBandButtonLabel.SetActive(true);
		}
		// 初期化
		storygrid.GetComponent<UIGrid>().Reposition();
		isRoll = false;
		isSceneLoadingFlag = false;
	}

    /**
	 * ストーリーGrid生成時にlimit+offsetではなく全件をとるためのメソッド。
	 * idを取り直してセットしているのでパフォーマンスに影響する可能性がありそうだったら直す。
	 */
	private void SeeMoreStory(int seeMoreFlag) {
        // もっと読むトリガー削除
		Destroy(list_storygrid[0]);
		// Destroys the current band and records the tab's see-more flag, so a return from another
		// scene reopens the full list. It then rebuilds with seeMoreFlag, which appends stories
		// from index 30 on to the existing grid instead of clearing it. On other tabs the band is
		// only removed.
		if (currentTabId == READING_TAB) {
            SessionData.Set<int>(SessionDataKey.BOOKSHELF_SEE_MORE_READING, FLAG_ON);
			SetReadingList(seeMoreFlag);
		} else if (currentTabId == NEW_STORY_TAB) {
            SessionData.Set<int>(SessionDataKey.BOOKSHELF_SEE_MORE_NEW_STORY, FLAG_ON);
			SetNewStoryList(seeMoreFlag);
		} else if (currentTabId == FAVORITE_TAB) {
            SessionData.Set<int>(SessionDataKey.BOOKSHELF_SEE_MORE_FAVORITE, FLAG_ON);
			SetFavoriteList(seeMoreFlag);
		}
	}

    /**
     * マスターのM_titleからレコードを1件取得し、作品を生成する処理
     */
    private void CreateTitleButton(MTitleDto titleDto) {
        // Titles missing from master get no button, so GridSort finds nothing for them.
        if (titleDto == null) {
            return;
        }
        // Clones the TitleButtonBase template into the title grid. The clone is named by its
        // TitleId, which GridSort parses back with Convert.ToInt32, so the name must stay numeric.
        GameObject tb = scrollPanel.Find("TitleButtonBase").gameObject;

        // 作品ボタンブロックを生成し代入
        GameObject titleObject = GameObject.Instantiate(tb, grid);
        titleObject.name = titleDto.TitleId.ToString();

        // 生成したオブジェクトをアクティブにする
        titleObject.transform.localScale = new Vector3(1, 1, 1);
        titleObject.SetActive(true);

        // タイトル設定
        titleObject.transform.Find("TitleText").GetComponent<UILabel>().text = titleDto.Name;

        // グラデーション画像設定
        var GradationSprite = titleObject.transform.Find("GradationSprite");
        GradationSprite.GetComponent<UISprite>().color = titleDto.BgColor1;

        // タイトル画像設定
        var titleEventObj = new EventDelegate(this, "OnTapTitle");
        // OnTapTitle is bound by name with the title id and isTap true, marking a real tap that
        // resets the popup's saved state.
        titleEventObj.parameters[0].value = titleDto.TitleId;
        titleEventObj.parameters[1].value = true;
        UIEventTrigger titleEvent = titleObject.transform.Find("Button").GetComponent<UIEventTrigger>();
        titleEvent.onClick.Add(titleEventObj);

        // Two lazy loads per button. ImgUrl fills the inner Texture, while IntroImgUrl fills
        // TitleTexture itself, hides its Loading child and starts the fade-in tween.
        titleObject.AddComponent<LazyLoadTexture>().SetUrl(titleDto.ImgUrl, (texture) => {
            titleObject.transform.Find("TitleTexture/Texture").GetComponent<UITexture>().mainTexture = texture;
        });
        titleObject.AddComponent<LazyLoadTexture>().SetUrl(titleDto.IntroImgUrl, (texture) => {
            titleObject.transform.Find("TitleTexture/Loading").gameObject.SetActive(false);
            titleObject.transform.Find("TitleTexture").GetComponent<UITexture>().mainTexture = texture;
            titleObject.transform.Find("TitleTexture").GetComponent<TweenAlpha>().enabled = true;
        });
    }

    private void CreateStoryButton(MGstoryDto dto, int index) {
        // A story whose title is missing from master gets no button, though createStoryGrid still
        // counts its index.
        MTitleDto titleDto = MasterDao.MTitleDao.GetDto(dto.TitleId);
        if (titleDto == null) {
            return;
        }
        GameObject sb = scrollPanel.Find("StoryButtonBase").gameObject;

        // ストーリーボタンブロックを生成し代入
        GameObject storyObject = GameObject.Instantiate(sb, storygrid);
        // The zero-padded index is both the object name and the key OnExchangeStory passes to
        // storygrid.Find to locate this row later; index 7 becomes 0007.
        storyObject.name = index.ToString("0000");

        // 生成したオブジェクトをアクティブにする
        storyObject.transform.localScale = new Vector3(1, 1, 1);

        // サブタイトル設定
        UILabel nameLabel = storyObject.transform.Find("Name").GetComponent<UILabel>();
        nameLabel.text = dto.Name;
        storyObject.transform.Find("NewBand").gameObject.SetActive(dto.NewStoryFlag);

        // キャプション設定
        string caption = BookshelfDao.GetStoryCaption(dto.GstoryId);
        UILabel captionLabel = storyObject.transform.Find("CaptionLabel").GetComponent<UILabel>();
        captionLabel.text = caption;
        Color grayColor;
        // Caption text and its outline are both set to the same opaque gray.
        ColorUtility.TryParseHtmlString("#9B9B9BFF", out grayColor);
        Color outlineGrayColor;
        ColorUtility.TryParseHtmlString("#9B9B9BFF", out outlineGrayColor);
        captionLabel.color = grayColor;
        captionLabel.effectColor = outlineGrayColor;

        // 作品情報を格納
        string titleName = titleDto.Name;
        Color bgColor = titleDto.BgColor1;
        Color textColor = titleDto.TextColor1;

        // タイトル名
        UILabel titleLabel = storyObject.transform.Find("TitleLabel").GetComponent<UILabel>();
        titleLabel.text = titleName;
        titleLabel.color = textColor;
        // タイトル名の背景色
        GameObject shadow = storyObject.transform.Find("Shadow").gameObject;
        UISprite highlighted = shadow.GetComponent<UISprite>();
        // The Shadow sprite carries the title's background color behind the title label.
        highlighted.color = bgColor;

        // イベント発行クラス
        EventDelegate storyButtonEvent = new EventDelegate(this, "OnTapStory");
        // OnTapStory is bound by name with the story id.
        storyButtonEvent.parameters[0].value = dto.GstoryId;

        UIEventTrigger storyButtonEventIventTrigger = storyObject.GetComponent<UIEventTrigger>();

        storyButtonEventIventTrigger.onClick.Add(storyButtonEvent);

        // ストーリー詳細の表示
        if (!String.IsNullOrEmpty(dto.Detail)) {
            // The detail label is filled and shown only when the story has detail text; otherwise
            // it stays as in the template.
            GameObject detailLabel = storyObject.transform.Find("Detail").gameObject;
            UILabel detailUILabel = detailLabel.GetComponent<UILabel>();
            detailUILabel.text = dto.Detail;
            detailLabel.SetActive(true);
        }

        // 評価文言の表示
        if (dto.StoryType == (int)MGstoryDao.StoryType.POINT || dto.StoryType == (int)MGstoryDao.StoryType.NORMAL || dto.StoryType == (int)MGstoryDao.StoryType.PURCHASED_TICKET) {
            // Point, normal and purchased-ticket stories hide both rating widgets.
            storyObject.transform.Find("Rating").gameObject.SetActive(false);
            storyObject.transform.Find("RatingCount").gameObject.SetActive(false);
        } else {
            UIProgressBar rating = storyObject.transform.Find("Rating").GetComponent<UIProgressBar>();
            // Divides by 5 to map the average onto the bar's 0 to 1 range, so an average of 4
            // becomes 0.8. The float cast keeps the division in floating point.
            rating.value = (float)dto.RatingAverage / 5;
            UILabel ratingCount = storyObject.transform.Find("RatingCount").GetComponent<UILabel>();
            ratingCount.text = "(" + dto.RatingCount.ToString() + ")";
        }

        // 読むボタンの表示
        if (dto.StoryType == (int)MGstoryDao.StoryType.POINT || dto.PlayLimitStoryFlag == (int)MGstoryDao.PlayLimitStory.ON) {
            // ポイントの読むボタンは表示しない、期間限定ストーリーの読むボタンは表示しない
        } else {
            // Reached for stories that are neither point type nor play-limited. On the reading tab
            // with a saved continue scenario, there is a single read-more button carrying that
            // scenario id and no exchange button. Otherwise the read button appears for purchased
            // stories or those with a free chapter, and the exchange button appears for
            // unpurchased stories that cost points.
            GameObject readButton = storyObject.transform.Find("ReadButton").gameObject;
            UILabel readButtonLabel = readButton.transform.Find("Label").GetComponent<UILabel>();
            GameObject exchangeButton = storyObject.transform.Find("ExchangeButton").gameObject;
            UILabel exchangeButtonLabel = exchangeButton.transform.Find("Label").GetComponent<UILabel>();
            bool isStoryPurchase = UserDao.isGstoryPurchase(dto.GstoryId);
            int continueScenarioId = UserDao.GetGstoryContinueScenario(dto.GstoryId);
            if ((currentTabId == READING_TAB) && 0 < continueScenarioId) {
                // 読んでいるタブで続きがある場合は、続きから読むボタン
                readButtonLabel.text = Message.ReadMore;
                readButton.SetActive(true);
                EventDelegate readButtonEvent = new EventDelegate(this, "OnReadStory");
                readButtonEvent.parameters[0].value = dto.GstoryId;
                readButtonEvent.parameters[1].value = continueScenarioId;
                readButton.GetComponent<UIEventTrigger>().onClick.Add(readButtonEvent);
                exchangeButton.SetActive(false);
            } else {
                // 無料
                if (isStoryPurchase || dto.FreeChapterId != 0) {
                    // Label choice: a purchased story or one costing no points reads plainly,
                    // all-free flags 1 and 2 share one label, and anything else is a trial.
                    // Example: not purchased, FreeChapterId 3, ExchangePoint 100 and
                    // AllStoryFreeFlag 0 give the trial label plus a 100-point exchange button.
                    if (isStoryPurchase || dto.ExchangePoint <= 0) {
                        readButtonLabel.text = Message.Read;
                    } else if (dto.AllStoryFreeFlag == 1) {
                        readButtonLabel.text = Message.AllFreeRead;
                    } else if (dto.AllStoryFreeFlag == 2) {
                        readButtonLabel.text = Message.AllFreeRead;
                    } else {
                        readButtonLabel.text = Message.TrialRead;
                    }
                    readButton.SetActive(true);
                    EventDelegate readButtonEvent = new EventDelegate(this, "OnReadStory");
                    readButtonEvent.parameters[0].value = dto.GstoryId;
                    readButton.GetComponent<UIEventTrigger>().onClick.Add(readButtonEvent);
                }
                // ポイント引き換え
                if (!isStoryPurchase && 0 < dto.ExchangePoint) {
                    // The point cost is formatted into the message template. The row's name is
                    // passed so the popup callback can find this row again.
                    exchangeButtonLabel.text = String.Format(Message.ExchangePointText, dto.ExchangePoint.ToString());
                    EventDelegate exchangeButtonEvent = new EventDelegate(this, "OnExchangeStory");
                    exchangeButtonEvent.parameters[0].value = dto.GstoryId;
					exchangeButtonEvent.parameters[1].value = storyObject.name;
                    exchangeButton.GetComponent<UIEventTrigger>().onClick.Add(exchangeButtonEvent);
                    exchangeButton.SetActive(true);
                }
            }

        }

        // ストーリーの画像をダウンロードし代入
        storyObject.AddComponent<LazyLoadTexture>().SetUrl(dto.ImgUrl, (texture) => {
            storyObject.transform.Find("Loading").gameObject.SetActive(false);
            var icon = storyObject.transform.Find("Icon").GetComponent<UITexture>();
            icon.mainTexture = texture;
            icon.alpha = 0;
            storyObject.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;
        });

        // 生成したオブジェクトをアクティブにする
        storyObject.SetActive(true);
    }

    /**
         * 作品をタップ時
         */
    void OnTapTitle(int titleId, bool isTap) {

        // ソート状態をリセット
        if (isTap) {
            // A real tap (isTap true) clears the popup's saved story sort, paging offset and
            // scroll-bar value. The restore path from SetTitleList passes false to keep them.
            SessionData.Set<int>(SessionDataKey.BOOKSHELF_SELECT_STORY_SORT, 0);
            SessionData.Delete(SessionDataKey.BOOKSHELF_LIMIT_OFFSET);
            SessionData.Delete(SessionDataKey.BOOKSHELF_POPUP_SCROLL_BAR_VALUE);
        }

        // The reopen flag is cleared on every call; SetTitleList reads it to decide whether to
        // reopen a title popup.
        SessionData.Set<bool>(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, false);

        // 選択した作品IDをSESSIONに格納
        SessionData.Set<int>(SessionDataKey.BOOKSHELF_SELECT_TITLE_ID, titleId);

        // ブックマークの場合、作品詳細画面へ
        if (currentTabId == BOOKMARK_TITLE_TAB) {
            // The bookmark tab leaves the scene for the title screen instead of opening a popup.
            // Tabs other than bookmark and purchase do nothing further.
            SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
            return;
        }

        // ポップアップ表示
        if (currentTabId == PURCHASE_TAB) {
            StartCoroutine(OpenBookshelfPopup(titleId));
        }
    }

    /**
     * ストーリータップ時 
     */
    public void OnTapStory(int storyId) {
        // Saves the scroll position and raises the recovery flag before opening the popup. Closing
        // the popup reruns StartTask, which rebuilds the list with fresh purchase state, restores
        // that position and clears the flag.
        SessionData.Set<int>(SessionDataKey.BOOKSHELF_SELECT_STORY_SORT, 0);
        SessionData.Set<bool>(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, false);
        SessionData.Set<int>(SessionDataKey.BOOKSHELF_SCROLL_RECOVERY_FLAG, FLAG_ON);
        SessionData.Set<float>(SessionDataKey.BOOKSHELF_SCROLL_LOCAL_POSITION_Y, scrollPanel.localPosition.y);
        SessionData.Set<float>(SessionDataKey.BOOKSHELF_SCROLL_CLIP_OFFSET_Y, scrollPanel.GetComponent<UIPanel>().clipOffset.y);
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), () => {
            // ポップアップで購入状態が変わっている場合があるので、再取得して「試し読み」「無料」などの文言を更新する。
            StartCoroutine(StartTask());
        });
        // ShowPopup returns the instance, so the story id is passed in after creation.
        popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(storyId);
    }

    /**
     * ブックシェルフポップアップ表示
     */
    IEnumerator OpenBookshelfPopup(int titleId) {
        // The loading panel shown here is hidden only in the popup's close callback.
        CommonWebRequest.GetLoadingPanel().Visible(500);
        StoryDetailPopup storyPopup = FindObjectOfType<StoryDetailPopup>();
        if (storyPopup != null) {
            // Unity's destroyed-object null check ends this wait once the story detail popup is
            // gone.
            while (storyPopup != null) {
                yield return null;
            }
        }

        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/BookshelfPopup"), () => {
            CommonWebRequest.GetLoadingPanel().Invisibul();
            // A request to show story detail, raised while the bookshelf popup was open, is acted
            // on after it closes.
            if (SessionData.Get<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG)) {
                OpenStoryDetailPopup();
            }
        });
        popup.GetComponent<BookshelfPopup>().ShowPopup(titleId);
    }
    /**
     * ストーリー詳細ポップアップ表示
     */
    private void OpenStoryDetailPopup() {
        // The flag is cleared before showing, so if it is raised again during this popup, the
        // close callback chains another detail popup instead of rebuilding. Otherwise the tab and
        // sort are re-read from session before StartTask reloads the shelf.
        SessionData.Set<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, false);
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), () => {
            if (SessionData.Get<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG)) {
                OpenStoryDetailPopup();
            } else {
                currentTabId = SessionData.Get<int>(SessionDataKey.BOOKSHELF_SELECT_TAB);
                currentSort = (SORT)Enum.ToObject(typeof(SORT), SessionData.Get<int>(SessionDataKey.BOOKSHELF_SELECT_TITLE_SORT, 0));
                StartCoroutine(StartTask());
            }
        });
        // The story id comes from BOOKSHELF_SELECT_STORY_ID, which Awake fills from GSTORY_ID on
        // the reopen path; it is 0 when nothing is stored.
        popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopupFromBookshelf(SessionData.Get<int>(SessionDataKey.BOOKSHELF_SELECT_STORY_ID, 0));
    }

    /**
     * 「読む」ボタンタップ時
     */
    public void OnReadStory(int gstoryId, int continueScenarioId = 0) {
		// storyType falls back to 0 when the story is missing from master. The continue and
		// special-story session values are set before the scene load, together with the scroll
		// recovery data that Awake and StartTask use on return.
		MGstoryDto mGstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
		int storyType = (mGstoryDto != null) ? mGstoryDto.StoryType : 0;
		int chapterStoryType = UserDao.GetGstoryContinueChapterStoryType(gstoryId);
		StoryHelper.SetContinueSession(gstoryId, continueScenarioId);
		StoryHelper.SetSpecialStorySession(storyType, chapterStoryType);

        SessionData.Set<int>(SessionDataKey.BOOKSHELF_SCROLL_RECOVERY_FLAG, FLAG_ON);
        SessionData.Set<float>(SessionDataKey.BOOKSHELF_SCROLL_LOCAL_POSITION_Y, scrollPanel.localPosition.y);
        SessionData.Set<float>(SessionDataKey.BOOKSHELF_SCROLL_CLIP_OFFSET_Y, scrollPanel.GetComponent<UIPanel>().clipOffset.y);

		StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
	}

    /**
	 * ポイント引き換えをタップ時
	 */
	public void OnExchangeStory(int gstoryId, string index) {
		// After the exchange popup closes, the row is updated in place only if the story is now
		// purchased. The row is found by its zero-padded name, the exchange button is hidden, and
		// the read button is shown with the plain read label. EventDelegate.Set replaces any
		// onClick handler already on that button, so one bound in CreateStoryButton is not kept
		// alongside the new one.
		GameObject exchangePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangePopup"), () => {
			if(UserDao.isGstoryPurchase(gstoryId)) {
				string storyStr = string.Empty; //文字列型に変換
				storyStr = index;
				GameObject story = storygrid.Find(storyStr).gameObject;
				story.transform.Find("ExchangeButton").gameObject.SetActive(false);
				story.transform.Find("ReadButton").gameObject.SetActive(true);
				story.transform.Find("ReadButton/Label").GetComponent<UILabel>().text = Message.Read;
				EventDelegate readButtonEvent = new EventDelegate(this, "OnReadStory");
				readButtonEvent.parameters[0].value = gstoryId;
				EventDelegate.Set(story.transform.Find("ReadButton").GetComponent<UIEventTrigger>().onClick, readButtonEvent);
			}
		});
		exchangePopup.GetComponent<GstoryExchangePopup>().SetData(gstoryId);
    }

    /**
     * ソート状態を初期化
     */
    private void InitPullDown() {
        // Called by the purchase and favorite tab handlers; the other tabs keep currentSort.
        currentSort = SORT.RELEASE;
        SessionData.Set<int>(SessionDataKey.BOOKSHELF_SELECT_TITLE_SORT, (int)currentSort);
        SessionData.Set<int>(SessionDataKey.BOOKSHELF_SELECT_STORY_SORT, 0);
    }

    /**
     * 購入した作品一覧をクリック
     */
    public void OnTapPurchasedTab() {

        // Ignores taps on the active tab and taps while a previous build is still running.
        // Otherwise it scrolls to the top, clears the saved scroll and see-more state, resets the
        // sort to release and rebuilds. The other tab handlers follow the same order, with the
        // sort reset only for the favorite tab.
        if (currentTabId == PURCHASE_TAB) {
            return;
        }
        if (isRoll) {
            return;
        }
        // Raised before SelectTab; the list builder clears both when it finishes.
        isRoll = true;
        isSceneLoadingFlag = true;
        scrollPanel.GetComponent<UIScrollView>().ResetPosition();
        ScrollSessionReset();
        InitPullDown();

        currentTabId = PURCHASE_TAB;
        SelectTab();
    }
    /**
     * お気に入り作品一覧をクリック
     */
    public void OnTapFavoriteTab() {

        // Same guards and order as the purchase tab, including the sort reset.
        if (currentTabId == FAVORITE_TAB) {
            return;
        }
        if (isRoll) {
            return;
        }
        isRoll = true;
        isSceneLoadingFlag = true;
        scrollPanel.GetComponent<UIScrollView>().ResetPosition();
        ScrollSessionReset();
        InitPullDown();

        currentTabId = FAVORITE_TAB;
        SelectTab();
    }
    /**
     * 読んでいるストーリーをクリック
     */
    public void OnTapReadingTab() {

        // The reading tab keeps currentSort; its pull-down is hidden anyway.
        if (currentTabId == READING_TAB) {
            return;
        }
        if (isRoll) {
            return;
        }
        isRoll = true;
        isSceneLoadingFlag = true;
        scrollPanel.GetComponent<UIScrollView>().ResetPosition();
        ScrollSessionReset();

        currentTabId = READING_TAB;
        SelectTab();
    }

    /**
     * ブックマークした作品一覧をクリック
     */
    public void OnTapBookmarkTitleTab() {

        // The bookmark tab skips the sort reset and builds from the title grid.
        if (currentTabId == BOOKMARK_TITLE_TAB) {
            return;
        }
        if (isRoll) {
            return;
        }
        isRoll = true;
        isSceneLoadingFlag = true;
        scrollPanel.GetComponent<UIScrollView>().ResetPosition();
        ScrollSessionReset();

        currentTabId = BOOKMARK_TITLE_TAB;
        SelectTab();
    }
    /**
     * 新着ストーリーをクリック
     */
    public void OnTapNewStoryTab() {

        // Same guards as the other tab handlers; the sort is left unchanged.
        if (currentTabId == NEW_STORY_TAB) {
            return;
        }
        if (isRoll) {
            return;
        }
        isRoll = true;
        isSceneLoadingFlag = true;
        scrollPanel.GetComponent<UIScrollView>().ResetPosition();
        ScrollSessionReset();

        currentTabId = NEW_STORY_TAB;
        SelectTab();
    }
    /**
     * ソートプルダウンを変更したとき
     */
    public void OnChangePullDown() {
        // Ignores events during tab builds and empty values, such as the one SetPopupList sets for
        // tabs without a pull-down. Any label other than the release label means GET_DATE, so both
        // the purchased and registered labels map there.
        if (isSceneLoadingFlag) {
            return;
        }
        if (UIPopupList.current.value == string.Empty) {
            return;
        }
        // The visible label text is copied by hand from the popup's current value.
        sortPullDownBase.Find("Label").GetComponent<UILabel>().text = UIPopupList.current.value;

        if (UIPopupList.current.value == Message.ReleaseSelectLabel) {
            currentSort = SORT.RELEASE;
        } else {
            currentSort = SORT.GET_DATE;
        }
        SessionData.Set<int>(SessionDataKey.BOOKSHELF_SELECT_TITLE_SORT, (int)currentSort);
        // Scroll state is reset, then GridSort reorders the purchase grid or rebuilds the favorite
        // grid. A re-sorted favorite list starts again from its first 30 stories.
        ScrollSessionReset();
        scrollPanel.GetComponent<UIScrollView>().ResetPosition();
        GridSort();
    }
    /**
     * 絞り込みメニュー開く
     */
    public void OnTapMenuButton () {
        menuPanel.gameObject.SetActive(true);
    }
    /**
     * 絞り込みメニュー閉じる
     */
    public void OnTapMenuCancel() {
        // SelectTab calls this too, so every tab change closes the menu.
        menuPanel.gameObject.SetActive(false);
        //毎回ポップアップを開いたときにアニメーションさせる
        TweenAlpha ta = menuPanel.Find("MenuListPopup").GetComponent<TweenAlpha>();
		ta.from = 0.0f; //アニメーション開始時の不透明度を0にする
		ta.to = 1.0f; //アニメーション終了時の不透明度を1にする
		ta.duration = 0.2f; //表示にかかる時間
		ta.ResetToBeginning(); //ポップアップが呼ばれた時にアニメーションを実行し直すために必要
		ta.PlayForward(); //アニメーションを順方向で再生
    }
    /**
     * ヘルプ表示
     */
    public void OnBookshelfHelp () {
        // Nothing opens when the help URL is empty. The help button itself is shown only for the
        // bookmark/new-story pair, but StartTask also calls this on the first visit.
        if (BookshelfDao.FavoriteHelpUrl.Length <= 0) {
            return;
        }
        GameObject webViewPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
        webViewPopup.GetComponent<WebViewPopup>().SetUrl(BookshelfDao.FavoriteHelpUrl);
    }

    // ブックシェルフシーンチュートリアル表示判定
    public void ShowTutorialBookshelf() {
		// When the first-visit flag is set, loads the tutorial prefab, parents it under
		// UIRoot/MainCamera and wires its background tap to OnTutorialBookshelfClose by name.
		bool isDisplay = (bool)UserDao.GetDtoTutoriaDisplay (TutorialType.BookshelfSceneFirstTime);

		if (isDisplay) {
			GameObject prefab = (GameObject)Resources.Load(TUTORIAL_BOOKSHELF_PREFAB_PATH);
			GameObject tutorialPrefab = Instantiate(prefab) as GameObject;
			tutorialPrefab.name = TUTORIAL_BOOKSHELF_PREFAB_NAME;
			// Assigning transform.parent keeps the world scale, so the local scale is forced back
			// to one below.
			tutorialPrefab.transform.parent = GameObject.Find("UIRoot/MainCamera").transform;

			// 表示設定
			tutorialPrefab.transform.Find ("TutorialMask").gameObject.SetActive(true);
			tutorialPrefab.transform.Find ("CaptionSprite").gameObject.SetActive(true);

			// スケールリセット
			Vector3 scale = tutorialPrefab.transform.localScale;
			scale = new Vector3(1.0f, 1.0f, 1.0f);
			tutorialPrefab.transform.localScale = scale;

			// 閉じるボタンタップ時の処理
			EventDelegate tutorialButtonEvent = new EventDelegate(this, "OnTutorialBookshelfClose");
			UIEventTrigger tutorialButtonEventIventTrigger =  tutorialPrefab.transform.Find ("BackGround").GetComponent<UIEventTrigger>();
			tutorialButtonEventIventTrigger.onClick.Add(tutorialButtonEvent);

			// 文言
            UILabel message = tutorialPrefab.transform.Find ("CaptionSprite/Label").GetComponent<UILabel> ();
			message.text = Message.TutorialMessage24;
		}
	}

	// チュートリアル終了
	public void OnTutorialBookshelfClose() {
		// Finds the overlay by the name ShowTutorialBookshelf gave it, so the two must stay in
		// step, then reports the tutorial as used.
		Destroy(GameObject.Find("UIRoot/MainCamera").transform.Find(TUTORIAL_BOOKSHELF_PREFAB_NAME).gameObject);
		StartCoroutine(TutorialUpdateDao.Using (TutorialType.BookshelfSceneFirstTime));
    }

    /// <summary>
    /// Returns null when titleId has no entry, since TryGetValue leaves the out value at its
    /// default.
    /// </summary>
    private IList<BookshelfDto> GetStoryList(IDictionary<int, IList<BookshelfDto>> dic , int titleId) { 
        IList<BookshelfDto> list;
        dic.TryGetValue(titleId, out list);
        return list;
    }

    //コルーチンを使って作品一覧の取得や作品画像リストの取得が終わったら、他の処理をする
    private IEnumerator StartTask() {
        // Fetches shelf data and waits for it before anything reads BookshelfDao. The order
        // matters: the sort indexes need the fresh dictionaries, LoadImgUrl may switch
        // NEW_STORY_TAB to BOOKMARK_TITLE_TAB before SelectTab builds, and the scroll restore
        // comes after the grid exists. Popup close callbacks repeat this whole sequence on the
        // same controller.
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("common_master_check_flag", commonMasterCheckFlag);
        yield return StartCoroutine(BookshelfDao.Using(sendDic));
        // Later reloads in this scene instance send the off value.
        commonMasterCheckFlag = FLAG_OFF;

        pReleaseSortIndex = new Dictionary<int, int>();
        cReleaseSortIndex = new Dictionary<int, int>();

        // pReleaseSortIndex ranks purchased titles by master release date, latest string first;
        // SetPurchaseSortIndex ranks them by the dictionary's own stored value.
        pReleaseSortIndex = SetReleaseSortIndex(BookshelfDao.PurchaseTitleDic);

        SetPurchaseSortIndex();

        LoadImgUrl();

        SelectTab();

        // Restores the saved scroll position, falling back to 21 and 0, then clears the flag so
        // the restore happens once.
        if (SessionData.Get<int>(SessionDataKey.BOOKSHELF_SCROLL_RECOVERY_FLAG, 0) == 1) {
            float localPositionY = SessionData.Get<float>(SessionDataKey.BOOKSHELF_SCROLL_LOCAL_POSITION_Y, scrollPanelLocalPositionY);
            float clipOffsetY = SessionData.Get<float>(SessionDataKey.BOOKSHELF_SCROLL_CLIP_OFFSET_Y, scrollPanelClipOffsetY);
            scrollPanel.localPosition = new Vector3(0, localPositionY, 0);
            scrollPanel.GetComponent<UIPanel>().clipOffset = new Vector2(0, clipOffsetY);
            SessionData.Set<int>(SessionDataKey.BOOKSHELF_SCROLL_RECOVERY_FLAG, FLAG_OFF);
        }

        //ローディングを閉じる
        StartCoroutine(CommonSceneManager.StartScene());
        //チュートリアル：初回ブックシェルフ画面表示時（generalflg_name==BookshelfSceneFirstTime）
        bool isTutorial = (bool)UserDao.GetDtoTutoriaDisplay (TutorialType.BookshelfSceneFirstTime);
        // On the first visit, the help page opens alongside the tutorial overlay shown in Awake.
        if (isTutorial){
            OnBookshelfHelp();
        }
    }

    // 画像の取得
    private void LoadImgUrl() {

        // With no bookmarks the new-story tab cannot stay selected: it falls back to the bookmark
        // tab, the no-image picture is loaded from the master domain and shown, and the
        // NewStoryTab UIButton is disabled.
        if (BookshelfDao.BookmarkTitleDic.Count == 0 && currentTabId == NEW_STORY_TAB) {
            currentTabId = BOOKMARK_TITLE_TAB;
        }

        // ブックマークなしは早めに判定したいのでここに用意
        if (BookshelfDao.BookmarkTitleDic.Count == 0) {
            textureFavoriteNoImage.gameObject.AddComponent<LazyLoadTexture>().SetUrl(MasterDao.SRC_DOMAIN + BookshelfDao.FavoriteNoImageFileName, (texture) => {
                textureFavoriteNoImage.GetComponent<UITexture>().mainTexture = texture;
                textureFavoriteNoImage.GetComponent<TweenAlpha>().enabled = true;
            });
            textureFavoriteNoImage.gameObject.SetActive(true);
            conditionPanel.Find("NewStoryTab").GetComponent<UIButton>().enabled = false; 
        }
    }
    // 並び替え処理
    private void GridSort() {

        // Moves each title button, found by its numeric name, to the sibling index in the chosen
        // map, and Reposition lays them out in that child order. Example: pPurchaseSortIndex
        // {12:0, 7:1} puts title 12 first and title 7 second. The favorite tab is instead rebuilt
        // from its sorted dictionary.
        UIGrid g = grid.gameObject.GetComponent<UIGrid>();
        g.sorting = UIGrid.Sorting.Custom;

        Dictionary<int, int> sortDic = null;
        if (currentTabId == PURCHASE_TAB) {
            if (currentSort == SORT.RELEASE) {
                sortDic = pReleaseSortIndex;
            } else if (currentSort == SORT.GET_DATE) {
                sortDic = pPurchaseSortIndex;
            }
        } else if (currentTabId == FAVORITE_TAB) {
            // SetFavoriteList runs with seeMoreFlag 0, so a re-sort shows only the first 30
            // stories again.
            NGUITools.DestroyChildren(storygrid);
            SetFavoriteList();
        } else if (currentTabId == BOOKMARK_TITLE_TAB) {
        }

        if (sortDic != null) {
            foreach (KeyValuePair<int, int> pair in sortDic) {
                foreach (Transform tb in g.GetChildList()) {
                    // Every child name must parse as an int, or Convert.ToInt32 throws. The break
                    // stops at the first matching button.
                    if (Convert.ToInt32(tb.name) == pair.Key) {
                        tb.SetSiblingIndex(pair.Value);
                        break;
                    }
                }
            }
            g.Reposition();
        }
    }

    /// <summary>
    /// Ranks titles by ReleaseDate, descending. Ids without a master record are dropped; the rest
    /// are sorted ascending with string.Compare, reversed and numbered from 0. Example: release
    /// strings B, C and A for titles 1, 2 and 3 give 2→0, 1→1, 3→2. The comparison is on raw
    /// strings, so dates must be in a format that sorts correctly as text.
    /// </summary>
    private Dictionary<int, int> SetReleaseSortIndex(IDictionary<int, string> dic) {
        Dictionary<int, int> dic2 = new Dictionary<int, int>();

        IList<MTitleDto> dicDto = new List<MTitleDto>();
        foreach(KeyValuePair<int, string> pair in dic) {
            MTitleDto dto = MasterDao.MTitleDao.GetDto(pair.Key);
            if (dto != null) { 
                dicDto.Add(dto); 
            }
        }
        if (dicDto != null) {
            Dictionary<int, string> dic3 = new Dictionary<int, string>();
            foreach (MTitleDto pair in dicDto) {
                dic3.Add(pair.TitleId, pair.ReleaseDate);
            }

            int i = 0;
            List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
            list = sortStringByValue(dic3);
            list.Reverse();
            foreach (KeyValuePair<int, string> p in list) {
                dic2.Add(p.Key, i++);
            }
        }

        return dic2;
    }

    /// <summary>
    /// The list is cast to List&lt;BookshelfDto&gt; and sorted in place, so the caller's list is
    /// reordered, and any other IList implementation throws InvalidCastException. It uses the same
    /// descending numbering as SetReleaseSortIndex, keyed by StoryId, and a repeated StoryId throws
    /// in Add.
    /// </summary>
    private Dictionary<int, int> SetReleaseSortIndexStory(IList<BookshelfDto> list) {
        Dictionary<int, int> dic2 = new Dictionary<int, int>();

        List<BookshelfDto> dicDto = (List<BookshelfDto>)list;
        dicDto.Sort((a, b) => string.Compare(a.StoryReleaseDate, b.StoryReleaseDate));
        dicDto.Reverse();
        int i = 0;
        foreach (BookshelfDto dto in dicDto) {
            dic2.Add(dto.StoryId, i++);
        }
        return dic2;
    }

    /// <summary>
    /// Ranks purchased titles by the dictionary's string values in descending order, the same way
    /// SetReleaseSortIndex does. The as-cast gives null if PurchaseTitleDic is not a
    /// Dictionary&lt;int, string&gt;, and copying null into a new List throws.
    /// </summary>
    private void SetPurchaseSortIndex() {
        Dictionary<int, string> dic3 = new Dictionary<int, string>();
        this.pPurchaseSortIndex = new Dictionary<int, int>();
        dic3 = BookshelfDao.PurchaseTitleDic as Dictionary<int, string>;

        int i = 0;
        List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
        list = sortStringByValue(dic3);
        list.Reverse();
        foreach (KeyValuePair<int, string> p in list) {
            this.pPurchaseSortIndex.Add(p.Key, i++);
        }
    }

    /// <summary>
    /// Returns a new list of the pairs sorted ascending by value with string.Compare, leaving the
    /// dictionary unchanged; callers reverse it for descending order. List.Sort is not stable, so
    /// pairs with equal values can come out in either order.
    /// </summary>
    private List<KeyValuePair<int, string>> sortStringByValue(Dictionary<int, string> dict) {
        List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>(dict);
        list.Sort((kvp1, kvp2) => string.Compare(kvp1.Value, kvp2.Value));
        return list;
    }

    void OnDestroy (){
    }
    /**
            * スクロール位置の保持について利用する各値をクリアする
            */
    private void ScrollSessionReset() {
        // Restores the default scroll position and clears the recovery flag and all three see-more
        // flags. The next Awake or StartTask then starts from the top with truncated story lists.
        SessionData.Set<int>(SessionDataKey.BOOKSHELF_SCROLL_RECOVERY_FLAG, FLAG_OFF);
        SessionData.Set<float>(SessionDataKey.BOOKSHELF_SCROLL_LOCAL_POSITION_Y, scrollPanelLocalPositionY);
        SessionData.Set<float>(SessionDataKey.BOOKSHELF_SCROLL_CLIP_OFFSET_Y, scrollPanelClipOffsetY);
        SessionData.Set<int>(SessionDataKey.BOOKSHELF_SEE_MORE_READING, FLAG_OFF);
        SessionData.Set<int>(SessionDataKey.BOOKSHELF_SEE_MORE_NEW_STORY, FLAG_OFF);
        SessionData.Set<int>(SessionDataKey.BOOKSHELF_SEE_MORE_FAVORITE, FLAG_OFF);
    }
}
