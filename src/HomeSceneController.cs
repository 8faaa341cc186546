/*
 * Runs the home screen: it resets and reloads the home data caches, builds the footer icon buttons
 * and the top announce banner, and switches between five tabs that slide a shared container
 * sideways. Awake resets the data caches and stores scene references. Start runs the StartTask
 * coroutine, which awaits the master and home data, reopens popups requested through SessionData
 * flags, reschedules local pushes and shows comeback bonuses one at a time. It then starts a
 * callback chain of login bonus, startup web, favorite, continue-reading and score popups, and
 * finally opens the last selected tab through ChangeTab. Each frame, Update compares the contents
 * panel's y with scrollPositionBefore to slide the announce panel, fade the footer buttons against
 * the top-link button, and count down the time sale limit. Tab prefabs are instantiated only the
 * first time their tab opens, and layout prefabs inside a tab are added through CreateTabLayout.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SolteDor;

public class HomeSceneController : MonoBehaviour {

	/// <summary>
	/// Tab ids. The integer values are shared with OnSelectTab's switch (cases 1 to 5), with the
	/// HOME_SELECT_TAB session value that StartTask restores, and with the tap-log tab id.
	/// Reordering or inserting members changes all three. DEFAULT (0) means no tab has been shown
	/// yet.
	/// </summary>
	public enum TAB{
		DEFAULT,
		SEARCH,
		FREE,
		NEW,
		FEATURE,
		RANKING
	}

	/// <summary>
	/// Category codes from layout data. CreateTabLayout only checks COMMON, adding a "0000_" prefix
	/// to the layout object's name.
	/// </summary>
	public enum E_HomeLayoutCategoryType{
		COMMON = 1,
		FREE = 2,
		NEW = 3,
		FEATURE = 4
	}

	/// <summary>
	/// Layout type codes as they appear in MHomeLayoutDto.HomeLayoutType. HasLayoutType uses
	/// Enum.IsDefined on this enum, so a code with no member here (for example 10) is skipped
	/// entirely. A defined code with no case in CreateTabLayout's switch (such as
	/// rankingLayoutType, 9) creates nothing there.
	/// </summary>
	public enum E_HomeLayoutType{
		titleLayoutType = 1,
		storyLayoutType = 2,
		bannerLayoutType = 3,
		storyWithBackgroundLayoutType = 4,
		titleWithCaptionLayoutType = 5,
		featureStoryLayoutType = 6,
		smallBannerLayoutType = 7,
		bundleLayoutType = 8,
		rankingLayoutType = 9,
		imageAppealLayoutType = 11,
		miniScrollBannerLayoutType = 12,
		dailyFreeLayoutType = 13,
		story2baseLayoutType = 14,
		story2baseWithCaptionLayoutType = 15,
		storyListLayoutType = 16,
		newLayoutType = 17,
		allFreeStory = 18,
		scenarioChoiceStory = 19,
		pastReleaseLayoutType = 20
	}

	public enum E_HomeLayoutActionType{
		none = 0,
		URL = 1,
		STORY_CHAPTER = 2,
		TITLE_DETAIL = 3,
		STORY_DETAIL = 4,
		OPEN_EXTERNAL_BROWSER = 5,
		WEBVIEW_BROWSER = 6,
		POPUP_LIST = 7
	}

	/// <summary>
	/// Cached reference that Singleton() fills on first use.
	/// </summary>
	private static HomeSceneController _Instance;
	/// <summary>
	/// Finds the controller lazily with FindObjectOfType. Unity's overloaded null check treats a
	/// destroyed instance as null, so after a scene reload the next call searches again instead of
	/// returning the dead object. It returns null when no HomeSceneController is active in the
	/// scene.
	/// </summary>
	public static HomeSceneController Singleton() {
		if( _Instance == null ) {
			_Instance = GameObject.FindObjectOfType<HomeSceneController>();
		}
		return _Instance;
	}

	/// <summary>
	/// Linear curve from (0,0) to (1,1), so Evaluate(t) returns t. MoveScrollTop uses it to drive
	/// the ranking tab's small scrollbar at a constant rate.
	/// </summary>
	private AnimationCurve animCurve = AnimationCurve.Linear(0, 0, 1, 1);

	private Transform contentsTable;

	private GameObject flickLayoutTable;

	private Transform mainCamera;
	/// <summary>
	/// Index of the next startup popup for OpenPopup. Each popup's close callback (or each skipped
	/// entry) advances it, and it is never reset while this component lives, so the sequence runs
	/// once per scene load.
	/// </summary>
	private int num = 0;
	private Transform scrollPanel;
	private UIScrollBar scrollBar;
	private UIButton topLinkButton;
	private GameObject topLinkObject;
	/// <summary>
	/// Decided by ShowScrollBar and read by HideScrollBar: true means the final state after fading
	/// is top-link visible and footer buttons hidden.
	/// </summary>
	private bool isShowTopLink = false;
	/// <summary>
	/// Only the very first ShowScrollBar call sees this true, which keeps that call from fading the
	/// footer buttons out even when a downward scroll is flagged.
	/// </summary>
	private bool isFirstHomeAccess = true;
	private UISprite handle;
	private float scrollBarValue = 0;
	private float scrollBarValueBase = 0;
	/// <summary>
	/// Set by BannerReposition on a frame where the contents moved, and cleared by Update once the
	/// contents y equals the previous frame's value. While it is set, Update calls ShowScrollBar
	/// every frame.
	/// </summary>
	private bool isScroll = false;
	/// <summary>
	/// Set from outside this class. While it is true, CheckIsScroll stops, so the footer buttons
	/// are not hidden.
	/// </summary>
	public bool IsScrollKeywordSearch{
		get {return isScrollKeywordSearch;}
		set {isScrollKeywordSearch = value;}
	}
	private bool isScrollKeywordSearch = false;
	/// <summary>
	/// Set when the SpringPanel's target y goes beyond ScrollSpringVerticalLimit, i.e. the list has
	/// bounced at its end. It forces ShowScrollBar and HideScrollBar toward showing the top-link
	/// button. HideScrollBar, ShowButtonGroupAndHideTopLink and an upward tap-drag clear it.
	/// </summary>
	[SerializeField] private bool isBottomSpring = false;
	public bool IsBottomSpring{
		get {return isBottomSpring;}
		set {isBottomSpring = value;}
	}
	/// <summary>
	/// Set when the contents scroll down past contentsPositionBase. Update clears it whenever the
	/// contents stop moving.
	/// </summary>
	[SerializeField] private bool isScrollDown = false;
	public bool IsScrollDown{
		get {return isScrollDown;}
		set {isScrollDown = value;}
	}

	private GameObject buttonGroupObject;
    private GameObject challengeButtonObject;
	private Transform buttonGroupGrid;
	private GameObject tutorialPanel;

	/// <summary>
	/// Underline bar under the tab buttons. ChangeTab tweens it to one of the tabTweenPosition
	/// vectors below, spaced 96 units apart from -192 (search) to 192 (ranking).
	/// </summary>
	private Transform tabBar;
	private TAB nowSelectTab = TAB.DEFAULT;
	private readonly Vector3 tabTweenPositionSearch = new Vector3(-192f, -15f, 0f);
	private readonly Vector3 tabTweenPositionFree = new Vector3(-96f, -15f, 0f);
	private readonly Vector3 tabTweenPositionNew = new Vector3(0f, -15f, 0f);
	private readonly Vector3 tabTweenPositionFeature = new Vector3(96f, -15f, 0f);
	private readonly Vector3 tabTweenPositionRanking = new Vector3(192f, -15f, 0f);
	/// <summary>
	/// Child names looked up under the scroll panel. ChangeTab shows the header tab only on SEARCH
	/// and the title filter only on NEW.
	/// </summary>
	private const string SearchHeaderTabName = "Panel(HeaderTab)";
	private const string NewTitleFilterTabName = "TitleFilter";
	/// <summary>
	/// Set for the whole duration of ChangeTab's slide. Any tab change requested meanwhile is
	/// dropped rather than queued.
	/// </summary>
	private bool isTabChanging;

	/// <summary>
	/// Moves SlideContainer sideways. The five containers sit 480 units apart, and ChangeTab sets
	/// the tween target to the negated container x: opening NEW (x 960) slides the container to x
	/// -960, which brings NewContainer to the view's origin.
	/// </summary>
	private TweenPosition slideTween;
	private readonly Vector3 searchContainerPosition = new Vector3(0, -135f, 0);
	private readonly Vector3 freeContainerPosition = new Vector3(480f, -135f, 0);
	private readonly Vector3 newContainerPosition = new Vector3(960f, -135f, 0);
	private readonly Vector3 featureContainerPosition = new Vector3(1440f, -135f, 0);
	private readonly Vector3 rankingContainerPosition = new Vector3(1920f, -135f, 0);
	/// <summary>
	/// Local positions given to each tab prefab instance under its container after instantiation.
	/// </summary>
	private readonly Vector3 searchPrefabLoadPosition = new Vector3(0, -135f, 0);
	private readonly Vector3 freePrefabLoadPosition = new Vector3(0, 240f, 0);
	private readonly Vector3 newPrefabLoadPosition = new Vector3(0, 190f, 0);
	private readonly Vector3 featurePrefabLoadPosition = new Vector3(0, 240f, 0);
	private readonly Vector3 rankingPrefabLoadPosition = new Vector3(0, 240f, 0);
	private GameObject searchContainer;
	private GameObject freeContainer;
	private GameObject newContainer;
	private GameObject featureContainer;
	private GameObject rankingContainer;
	private GameObject searchTab;
	private GameObject freeTab;
	private GameObject newTab;
	private GameObject featureTab;
	private GameObject rankingTab;
	/// <summary>
	/// Whether each tab's prefab has already been instantiated. ChangeTab instantiates only while
	/// the flag is false, then sets it. Awake clears all five, and ResetHomeTab clears the free,
	/// new and feature flags so those tabs are rebuilt.
	/// </summary>
	private bool isSearchTabDisplay = false;
	private bool isFreeTabDisplay = false;
	private bool isNewTabDisplay = false;
	private bool isFeatureTabDisplay = false;
	private bool isRankingTabDisplay = false;

	private Transform announcePanel;
	private Transform contentsPanel;
	private SpringPanel scrollSpringPanel;
	/// <summary>
	/// Contents panel y seen on the previous check. Update and BannerReposition compare against it
	/// to detect scrolling. ChangeTab and MoveScrollTop overwrite it after moving the panel
	/// themselves, so that jump is not taken as a user scroll.
	/// </summary>
	private float scrollPositionBefore = 0;
	public float ScrollPositionBefore{
		set {scrollPositionBefore = value;}
	}
	/// <summary>
	/// Announce panel's resting y (fully shown) and the y at which it is fully hidden. The hidden y
	/// is base plus the widget height: with a base of 100 and a height of 80, the panel slides
	/// between 100 and 180.
	/// </summary>
	private float announcePosittionBase;
	private float announcePosittionMoveLimit;
	/// <summary>
	/// True between the scroll view's drag start and drag finish events. BannerReposition uses it
	/// to clear isBottomSpring when the user drags back up.
	/// </summary>
	[SerializeField] private bool isOnTap = false;
	public bool IsOnTap{
		get {return isOnTap;}
		set {isOnTap = value;}
	}
	/// <summary>
	/// Contents panel y at Awake, used as the top of the list. ScrollSpringVerticalLimit (212) is
	/// the y beyond which the list counts as overscrolled at its end.
	/// </summary>
	private float contentsPositionBase;
	private const float ScrollSpringVerticalLimit = 212f;
	public float AnnouncePosittionMoveLimit{
		get{return announcePosittionMoveLimit;}
	}

	//フッターリソースバーの背景
	private const int ButtonGroupBgDefaultHeight = 90;
	private const int ButtonGroupBgAddHeight = 75;
	//アイコンボタンのサイズ
	private const int ButtonDefaultWidth = 60;
	private const int ButtonDefaultHeight = 46;
	/// <summary>
	/// Nullable dates for the challenge badge. A null lifted comparison such as
	/// checkedChallengeStartDate &lt; challengeStartDate evaluates to false, which is why
	/// SetFooterBadge and SetButtonIconImage test for null separately.
	/// </summary>
	private DateTime? challengeStartDate = null;
	private DateTime? checkedChallengeStartDate = null;
	//無料ガチャチケット
	private DateTime? freeGachaStartDate = null;
	private DateTime? checkedFreeGachaStartDate = null;

	private UIScrollBar scrollBarSmall;

	//タイムセールタイムリミット
	private DateTime timeLimit;
	private DateTime nowTime;
	private bool isStartSaleFlag = false;

	//レイアウトprefabの格納パス
	private const string LayoutPrefabPath = "Prefabs/Scene/Home/Layout/";

	/// <summary>
	/// Clears and reloads data caches before any scene object is touched. It then caches every
	/// scene object this class uses through fixed hierarchy paths, each of which must exist or the
	/// following member access throws a NullReferenceException.
	/// </summary>
	void Awake() {
		CommonSceneManager.AwakeScene( Message.HomeSceneName, SelectedFooterButtonType.HOME, true );

		// Screen-view event log. The coroutine is started and not awaited.
		StartCoroutine(
			EventLogDao.DoEventLogAPI(
				EventLogDao.ScreenView,
				"HomeScene",
				string.Empty	,
				string.Empty,
				string.Empty
			)
		);


		//ホームシーン情報を取得しリセット
		HomeCommonDao.ReConnect();
		// Home data is reset here and reloaded in StartTask, so every visit to the scene fetches
		// it again.
		HomeDao.Reset();

		//検索ワード一覧を再取得
		SearchTagDao.Reset();
		// The search tag list reloads in the background. Nothing in this class waits for it.
		StartCoroutine( SearchTagDao.Using() );

		//HomeSceneのみのリセット情報
		contentsTable = GameObject.Find( "UIRoot/MainCamera/ScrollPanel/ContentsTable" ).transform;
		// Every child of the contents table starts inactive on this scene's load.
		foreach( Transform child in contentsTable ) { child.gameObject.SetActive( false ); }
		//HomeSceneのみのリセット情報ここまで

		isSearchTabDisplay = false;
		isFreeTabDisplay = false;
		isNewTabDisplay = false;
		isFeatureTabDisplay = false;
		isRankingTabDisplay = false;

		mainCamera = GameObject.Find( "UIRoot/MainCamera" ).transform;
		scrollPanel = mainCamera.Find( "ScrollPanel" );
		UIPanel scrollPanelClass = scrollPanel.GetComponent<UIPanel>();
		// Soft clipping on the scroll panel. MoveScrollTop sets the same mode again when it
		// finishes.
		scrollPanelClass.clipping = UIDrawCall.Clipping.SoftClip;
		scrollBar = mainCamera.Find("ScrollBar").GetComponent<UIScrollBar>();
		scrollBarValueBase = scrollBar.value;
		scrollBarValue = scrollBar.value;
		// The scrollbar handle and the top-link button start hidden. ShowScrollBar and
		// ShowButtonGroupAndHideTopLink turn the top link on later.
		handle =  scrollBar.transform.Find ("ForeGround").GetComponent<UISprite>();
		handle.gameObject.SetActive(false);
		topLinkObject = mainCamera.Find( "TopLinkButton" ).gameObject;
		topLinkButton= mainCamera.Find( "TopLinkButton/TopLinkButtonBase" ).GetComponent<UIButton>();
		topLinkObject.SetActive(false);
		buttonGroupObject = mainCamera.Find( "IconButtonGroup" ).gameObject;
		buttonGroupGrid = buttonGroupObject.transform.Find("Grid");
		tutorialPanel =  mainCamera.Find("HeaderFooterPanel/TutorialPanel").gameObject;

		slideTween= scrollPanel.Find("ContentsPanel/SlideContainer").GetComponent<TweenPosition>();

		searchTab = scrollPanel.Find("Tabs/SearchTab").gameObject;
		freeTab = scrollPanel.Find("Tabs/FreeTab").gameObject;
		newTab = scrollPanel.Find("Tabs/NewTab").gameObject;
		featureTab = scrollPanel.Find("Tabs/FeatureTab").gameObject;
		rankingTab = scrollPanel.Find("Tabs/RankingTab").gameObject;
		tabBar = scrollPanel.Find("Tabs/Bar");

		searchContainer = scrollPanel.Find("ContentsPanel/SlideContainer/SearchContainer").gameObject;
		freeContainer = scrollPanel.Find("ContentsPanel/SlideContainer/FreeContainer").gameObject;
		newContainer = scrollPanel.Find("ContentsPanel/SlideContainer/NewContainer").gameObject;
		featureContainer = scrollPanel.Find("ContentsPanel/SlideContainer/FeatureContainer").gameObject;
		rankingContainer = scrollPanel.Find("ContentsPanel/SlideContainer/RankingContainer").gameObject;

		// The announce panel stays hidden until CreateBannerLayout finds a banner layout. Its base
		// and limit are read here, before any scrolling has moved it, because BannerReposition
		// clamps against both values.
		announcePanel = scrollPanel.transform.Find("Announce");
		announcePanel.gameObject.SetActive (false);
		announcePosittionBase = announcePanel.localPosition.y;
		announcePosittionMoveLimit = announcePosittionBase + announcePanel.GetComponent<UIWidget> ().height;
		contentsPanel = scrollPanel.Find("ContentsPanel");
		scrollSpringPanel = contentsPanel.GetComponent<SpringPanel>();
		contentsPositionBase = contentsPanel.localPosition.y;

		//スクロールスプリング調整のために必要
		contentsPanel.GetComponent<UIScrollView>().onDragStarted += onDragStarted;
		contentsPanel.GetComponent<UIScrollView>().onDragFinished += onDragFinished;

		scrollBarSmall = mainCamera.Find( "ScrollBarSmall" ).GetComponent<UIScrollBar>();
		// Starting at DEFAULT lets ChangeTab's same-tab guard pass for whichever real tab is
		// opened first.
		nowSelectTab = TAB.DEFAULT;
	}

	/// <summary>
	/// Lays out the tab buttons, then allows the daily free footer button before StartTask calls
	/// SetIconButton, which requires DAILY_FREE_ICON_FLAG to be true.
	/// </summary>
	void Start() {
		SetTabPosition();
		SessionData.Set(SessionDataKey.DAILY_FREE_ICON_FLAG, true);
		StartCoroutine(StartTask());
	}

	/// <summary>
	/// The order matters. The stop check compares against last frame's position before
	/// BannerReposition updates scrollPositionBefore, so isScroll and isScrollDown clear on the
	/// first frame without movement.
	/// </summary>
	void Update() {
		//スクロールが止まっていればスクロール状態を解除
		if (contentsPanel.localPosition.y == scrollPositionBefore) {
			isScroll = false;
			isScrollDown = false;
		}
		BannerReposition();
		// Runs every frame while scrolling. Each call also schedules another delayed
		// StartHideScrollBar.
		if (isScroll) {
			ShowScrollBar();
		}
		//タイムセールの期限を進め、期限切れなら再取得
		if (UserDao.TimeSaleGstoryList.Count > 0 && !isStartSaleFlag) {
			nowTime = nowTime + TimeSpan.FromSeconds(Time.deltaTime);
			if ((timeLimit - nowTime).TotalHours < 0) {
				isStartSaleFlag = true;
				ReloadTimeLimit();
			}
		}
	}

	/// <summary>
	/// Subscribed in Awake to the contents scroll view's drag start.
	/// </summary>
	public void onDragStarted() {
		isOnTap = true;
	}

	/// <summary>
	/// Subscribed in Awake to the contents scroll view's drag finish.
	/// </summary>
	public void onDragFinished() {
		isOnTap = false;
	}

	//ホーム表示時の初期処理
	private IEnumerator StartTask() {
		if (MasterDao.isTimeout()) {
			MasterDao.Reset();
		}
		yield return StartCoroutine(MasterDao.Using(true));
		yield return StartCoroutine(HomeCommonDao.Using());
		StartCoroutine(HomeDao.UsingBackUser(() => {
			SetFooterBadge();
		}));
		// Runs only after HomeCommonDao.Using has finished, because it reads HomeDao's layout
		// list.
		SetBannerLayout();
		StartCoroutine(CommonSceneManager.StartScene());
		GameObject.Find("UIRoot/MainCamera/HeaderFooterPanel").GetComponent<CampaignPanel>().CheckCampaignBatch();
		GameObject.Find("UIRoot/MainCamera/HeaderFooterPanel").GetComponent<HeaderFooterPanel>().ShowTutorialInfo();

		//無制限チケット終了時はショップを開く
		if (SessionData.Get(SessionDataKey.FINISH_UNLIMITED_TICKET, 0) == 1) {
			SessionData.Set(SessionDataKey.FINISH_UNLIMITED_TICKET, 0);
			CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"), null);
		}
		ShopPopup shopPopup = FindObjectOfType<ShopPopup>();
		while (shopPopup != null) {
			yield return null;
		}

		// Each of these session flags is reset to 0 before its popup opens, so a popup requested
		// by another scene appears exactly once when home loads.
		if (SessionData.Get(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0) == 1) {
			SessionData.Set(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0);
			ShowPopupStoryDetail(SessionData.Get<int>(SessionDataKey.GSTORY_ID));
		}
		if (SessionData.Get(SessionDataKey.STORY_DETAIL_POPUP_FROM_MOVIE_FLAG, 0) == 1) {
			SessionData.Set(SessionDataKey.STORY_DETAIL_POPUP_FROM_MOVIE_FLAG, 0);
			ShowPopupStoryDetail(SessionData.Get<int>(SessionDataKey.MOVIE_GSTORY_ID));
		}
		if (SessionData.Get(SessionDataKey.WEBVIEW_POPUP_FLAG, 0) == 1) {
			SessionData.Set(SessionDataKey.WEBVIEW_POPUP_FLAG, 0);
			string webViewUrl = SessionData.Get<string>(SessionDataKey.WEBVIEW_URL);
			SessionData.Delete(SessionDataKey.WEBVIEW_URL);
			GameObject webViewPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
			webViewPopup.GetComponent<WebViewPopup>().SetUrl(webViewUrl);
		}
		if (SessionData.Get(SessionDataKey.DAILY_FREE_POPUP_FLAG, 0) == 1) {
			SessionData.Set(SessionDataKey.DAILY_FREE_POPUP_FLAG, 0);
			ShowPopupDailyFree(SessionData.Get<int>(SessionDataKey.DAILY_FREE_ID));
		}

		//定期購読の継続月数が増えていればお知らせ
		if (0 < UserDao.SubscriptionContinuedMonths) {
			string storedMonths = VCPermanentData.GetData("SUBSCRIPTION_MONTH_CHECK");
			if (storedMonths.Length <= 0) {
				VCPermanentData.SetData("SUBSCRIPTION_MONTH_CHECK", UserDao.SubscriptionContinuedMonths.ToString());
			} else {
				int storedMonthCount = int.Parse(storedMonths);
				if (storedMonthCount != UserDao.SubscriptionContinuedMonths) {
					if (storedMonthCount < UserDao.SubscriptionContinuedMonths) {
						CommonPopupManager.ShowSmallPopupMessage(string.Format(Message.VipUpdate, UserDao.SubscriptionContinuedMonths), null, 20);
					}
					VCPermanentData.SetData("SUBSCRIPTION_MONTH_CHECK", UserDao.SubscriptionContinuedMonths.ToString());
				}
			}
		}

		// Both read data loaded above. SetTimeLimit starts the Update countdown only when a time
		// sale exists.
		SetIconButton();
		SetTimeLimit();

		//もっと見るから戻った場合は再度開く
		if (SessionData.Get(SessionDataKey.HOME_SEEMORE_LAYOUT_ID, 0) > 0) {
			int layoutId = SessionData.Get(SessionDataKey.HOME_SEEMORE_LAYOUT_ID, 0);
			SessionData.Set(SessionDataKey.HOME_SEEMORE_LAYOUT_ID, 0);
			if (FeatureTabDao.MHomeLayoutBannerDao != null && FeatureTabDao.MHomeLayoutDao != null) {
				MHomeLayoutDto homeLayoutdto = FeatureTabDao.MHomeLayoutDao.GetDtoListLayout(layoutId);
				IList<MHomeLayoutBannerDto> bannerList = FeatureTabDao.MHomeLayoutBannerDao.GetDtoListLayout(layoutId);
				if (homeLayoutdto != null) {
					yield return ShowPopupSeeMore(homeLayoutdto.HomeLayoutType, layoutId, bannerList, homeLayoutdto.PopupId);
				}
			}
		}

		//カムバックボーナスのローカルプッシュを予約し直す
		if (HomeDao.ComeBackBonusList != null) {
			foreach (ComeBackBonusDto comeBackBonus in HomeDao.ComeBackBonusList) {
				int seriesId = comeBackBonus.ComebackBonusSeriesId;
				LocalPushHelper.CancelLocalPush(1000000 + seriesId);
				LocalPushHelper.CancelLocalPush(10000000 + seriesId);
				if (comeBackBonus.ComebackPushTime != 0) {
					LocalPushHelper.ReserveLocalPush(Message.LocalPushComeBack, comeBackBonus.ComebackPushTime, 1000000 + seriesId);
				}
				if (comeBackBonus.RemindPushTime != 0) {
					LocalPushHelper.ReserveLocalPush(Message.LocalPushRemindComeBack, comeBackBonus.RemindPushTime, 10000000 + seriesId);
				}
			}
		}
		// Each comeback bonus popup must be closed before the login bonus chain starts.
		yield return StartComeBackBonus();
		// Starts the callback chain (login bonus, bonus sets, startup popups, favorite, continue,
		// next free story, score clear). It is not awaited, so the tab below opens while that
		// chain runs.
		CheckLoginBonus();

		// The flag is written as "1" when any notification of action type 1 exists. This method
		// never clears it.
		IList<NotificationDto> newsList = HomeDao.NotificationListActionType(1);
		if (newsList != null && newsList.Count != 0) {
			VCPermanentData.SetData("FOOTER_INFO_NEWS_POPUP_FLAG", "1");
		}
		GameObject.Find("HeaderFooterPanel").GetComponent<HeaderFooterPanel>().SetUnlimitedTicket();
		UnlimitedTicketFinishPopup();
		BonusChancePopup();
		if (UserDao.TimeSaleGstoryList.Count > 0) {
			StartCoroutine(SetSalePopup());
		}

		//前回選択していたタブを開く
		int nextTabValue = SessionData.Get(SessionDataKey.HOME_SELECT_TAB, 0);
		TAB nextTab = (TAB)Enum.ToObject(typeof(TAB), nextTabValue);
		if (nextTab == TAB.DEFAULT) {
			if (UserDao.PlayerType == 2) {
				OnSelectTab((int)TAB.NEW);
			} else {
				OnSelectTab((int)TAB.FREE);
			}
		} else {
			OnSelectTab((int)nextTab);
		}
	}

	//ホーム共通のバナーレイアウトを生成
	public void SetBannerLayout() {
		if (HomeDao.MHomeLayoutDao == null) {
			Debug.LogError("MHomeLayoutList is null");
			return;
		}
		IList<MHomeLayoutDto> dtoList = HomeDao.MHomeLayoutDao.GetDtoList();
		if (dtoList == null) {
			Debug.LogError("MHomeLayoutList is null");
			return;
		}
		int layoutIndex = 0;
		foreach (MHomeLayoutDto homeLayoutDto in dtoList) {
			// Unknown layout type codes are skipped here, as they are in CreateTabLayout.
			if (HasLayoutType(homeLayoutDto.HomeLayoutType)) {
				CreateBannerLayout(layoutIndex, homeLayoutDto);
				layoutIndex++;
			}
		}
	}

	//アナウンスバナーのみホーム上部に表示
	public void CreateBannerLayout(int index, MHomeLayoutDto homeLayoutDto) {
		int layoutId = homeLayoutDto.HomeLayoutId;
		if (homeLayoutDto.HomeLayoutType == (int)E_HomeLayoutType.bannerLayoutType) {
			announcePanel.gameObject.SetActive(true);
			IList<MAnnounceBannerDto> announceBannerList = HomeDao.MAnnounceBannerDao.GetDtoList();
			AnnounceContainer announceContainer = announcePanel.GetComponent<AnnounceContainer>();
			announceContainer.setBanner(layoutId, announceBannerList);
			announceContainer.SetLayoutData(homeLayoutDto);
		}
	}

	//タブ内のレイアウトを生成
	public IEnumerator CreateTabLayout(MHomeLayoutDto homeLayoutDto, UITable attachTable, MHomeLayoutBannerDao homeLayoutBannerDao, MAnnounceBannerDao announceBannerDao, MFeatureGroupDao featureGroupDao, MFeatureListDao featureListDao, MHomeLayoutBannerDao homeScenarioChoiceBannerDao) {
		int layoutId = homeLayoutDto.HomeLayoutId;
		int layoutType = homeLayoutDto.HomeLayoutType;
		string name = homeLayoutDto.Name;
		string displayLabel = homeLayoutDto.DisplayLabel;
		int popupId = homeLayoutDto.PopupId;
		string iconImagePath = homeLayoutDto.IconImagePath;
		string bannerImagePath = homeLayoutDto.BannerImagePath;
		IList<MHomeLayoutBannerDto> homeLayoutBannerList;
		IList<MAnnounceBannerDto> announceBannerList;
		if (!HasLayoutType(layoutType)) {
			yield break;
		}

		//共通カテゴリのレイアウトは先頭に並べる
		string layoutObjectName = homeLayoutDto.SortNumber.ToString("0000");
		if (homeLayoutDto.Category == (int)E_HomeLayoutCategoryType.COMMON) {
			layoutObjectName = "0000_" + layoutObjectName;
		}
		GameObject attachTableObject = attachTable.gameObject;
		GameObject layout;

		switch ((E_HomeLayoutType)layoutType) {
			case E_HomeLayoutType.titleLayoutType:
				if (homeLayoutBannerDao == null) {
					yield break;
				}
				// NGUITools.AddChild instantiates the prefab under the table object. Every case
				// then renames it for ordering, fetches the banners for this layout id, configures
				// the container and gives it the raw layout data.
				layout = NGUITools.AddChild(attachTableObject, Resources.Load<GameObject>(LayoutPrefabPath + "Title"));
				layout.name = layoutObjectName;
				homeLayoutBannerList = homeLayoutBannerDao.GetDtoListLayout(layoutId);
				TitleContainer titleContainer = layout.GetComponent<TitleContainer>();
				titleContainer.SetHomeBanner(layoutId, layoutType, displayLabel, name, popupId, iconImagePath, homeLayoutBannerList);
				titleContainer.SetLayoutData(homeLayoutDto);
				break;

			case E_HomeLayoutType.storyLayoutType:
				if (homeLayoutBannerDao == null) {
					yield break;
				}
				layout = NGUITools.AddChild(attachTableObject, Resources.Load<GameObject>(LayoutPrefabPath + "Story"));
				layout.name = layoutObjectName;
				homeLayoutBannerList = homeLayoutBannerDao.GetDtoListLayout(layoutId);
				StoryContainer storyContainer = layout.GetComponent<StoryContainer>();
				storyContainer.SetHomeBanner(layoutId, layoutType, displayLabel, name, popupId, iconImagePath, homeLayoutBannerList);
				storyContainer.SetLayoutData(homeLayoutDto);
				break;

			case E_HomeLayoutType.bannerLayoutType:
				if (announceBannerDao == null) {
					yield break;
				}
				layout = NGUITools.AddChild(attachTableObject, Resources.Load<GameObject>(LayoutPrefabPath + "Announce"));
				layout.name = layoutObjectName;
				announceBannerList = announceBannerDao.GetDtoListLayout(layoutId);
				AnnounceContainer announceContainer = layout.GetComponent<AnnounceContainer>();
				announceContainer.setBanner(layoutId, announceBannerList);
				announceContainer.SetLayoutData(homeLayoutDto);
				break;

			case E_HomeLayoutType.storyWithBackgroundLayoutType:
				if (homeLayoutBannerDao == null) {
					yield break;
				}
				layout = NGUITools.AddChild(attachTableObject, Resources.Load<GameObject>(LayoutPrefabPath + "BgImageStory"));
				layout.name = layoutObjectName;
				homeLayoutBannerList = homeLayoutBannerDao.GetDtoListLayout(layoutId);
				BgImageStoryContainer bgImageStoryContainer = layout.GetComponent<BgImageStoryContainer>();
				bgImageStoryContainer.SetHomeBanner(layoutId, layoutType, displayLabel, name, homeLayoutDto.ImagePath, popupId, iconImagePath, homeLayoutBannerList);
				bgImageStoryContainer.SetLayoutData(homeLayoutDto);
				break;

			case E_HomeLayoutType.titleWithCaptionLayoutType:
				if (homeLayoutBannerDao == null) {
					yield break;
				}
				layout = NGUITools.AddChild(attachTableObject, Resources.Load<GameObject>(LayoutPrefabPath + "CaptionTitle"));
				layout.name = layoutObjectName;
				homeLayoutBannerList = homeLayoutBannerDao.GetDtoListLayout(layoutId);
				CaptionTitleContainer captionTitleContainer = layout.GetComponent<CaptionTitleContainer>();
				captionTitleContainer.SetLayout(layoutId, displayLabel, homeLayoutDto.ImagePath, iconImagePath, homeLayoutBannerList);
				captionTitleContainer.SetLayoutData(homeLayoutDto);
				break;

			case E_HomeLayoutType.featureStoryLayoutType:
				if (featureGroupDao == null || featureListDao == null) {
					yield break;
				}
				layout = NGUITools.AddChild(attachTableObject, Resources.Load<GameObject>(LayoutPrefabPath + "Feature"));
				layout.name = layoutObjectName;
				// Feature groups are filtered by this layout id, but the feature list passed along
				// is the DAO's full dictionary.
				IDictionary<int, IList<MFeatureGroupDto>> featureGroupList = featureGroupDao.GetHomeLayoutDtoList(layoutId);
				IDictionary<int, IList<MFeatureListDto>> featureList = featureListDao.GetDtoList();
				FeatureContainer featureLayoutContainer = layout.GetComponent<FeatureContainer>();
				featureLayoutContainer.SetFeatureLayout(layoutId, displayLabel, iconImagePath, featureGroupList, featureList);
				featureLayoutContainer.SetLayoutData(homeLayoutDto);
				break;

			case E_HomeLayoutType.smallBannerLayoutType:
				if (announceBannerDao == null) {
					yield break;
				}
				layout = NGUITools.AddChild(attachTableObject, Resources.Load<GameObject>(LayoutPrefabPath + "SmallAnnounce"));
				layout.name = layoutObjectName;
				announceBannerList = announceBannerDao.GetDtoListLayout(layoutId);
				SmallAnnounceContainer smallAnnounceContainer = layout.GetComponent<SmallAnnounceContainer>();
				smallAnnounceContainer.setBanner(layoutId, announceBannerList);
				smallAnnounceContainer.SetLayoutData(homeLayoutDto);
				break;

			case E_HomeLayoutType.bundleLayoutType:
				layout = NGUITools.AddChild(attachTableObject, Resources.Load<GameObject>(LayoutPrefabPath + "Bundle"));
				layout.name = layoutObjectName;
				BundleContainer bundleContainer = layout.GetComponent<BundleContainer>();
				bundleContainer.SetHomeBanner(layoutId, popupId, displayLabel, iconImagePath);
				bundleContainer.SetLayoutData(homeLayoutDto);
				break;

			// This case reads HomeFreeLayoutDao's daily free data right after SetLayoutData, and
			// it checks none of the DAO parameters.
			case E_HomeLayoutType.dailyFreeLayoutType:
				HomeFreeLayoutDao.SetLayoutData(homeLayoutDto);
				NewDailyFreeInfoDto newDailyFreeInfo = HomeFreeLayoutDao.DailyFree.newDailyFreeInfo;
				IList<DailyFreeListDto> dailyFreeList = HomeFreeLayoutDao.DailyFree.dailyFreeList;
				layout = NGUITools.AddChild(attachTableObject, Resources.Load<GameObject>(LayoutPrefabPath + "DailyFree"));
				layout.name = layoutObjectName;
				DailyFreeContainer dailyFreeContainer = layout.GetComponent<DailyFreeContainer>();
				dailyFreeContainer.SetBanner(displayLabel, iconImagePath, newDailyFreeInfo, dailyFreeList);
				dailyFreeContainer.SetLayoutData(homeLayoutDto);
				break;

			case E_HomeLayoutType.imageAppealLayoutType:
				if (announceBannerDao == null || homeLayoutBannerDao == null) {
					yield break;
				}
				layout = NGUITools.AddChild(attachTableObject, Resources.Load<GameObject>(LayoutPrefabPath + "ImageAppeal"));
				layout.name = layoutObjectName;
				announceBannerList = announceBannerDao.GetDtoListLayout(layoutId);
				ImageAppealContainer imageAppealContainer = layout.GetComponent<ImageAppealContainer>();
				imageAppealContainer.SetBanner(displayLabel, iconImagePath, announceBannerList);
				imageAppealContainer.SetLayoutData(homeLayoutDto);
				break;

			case E_HomeLayoutType.miniScrollBannerLayoutType:
				if (announceBannerDao == null) {
					yield break;
				}
				layout = NGUITools.AddChild(attachTableObject, Resources.Load<GameObject>(LayoutPrefabPath + "MiniScrollBanner"));
				layout.name = layoutObjectName;
				announceBannerList = announceBannerDao.GetDtoListLayout(layoutId);
				MiniScrollBannerContainer miniScrollBannerContainer = layout.GetComponent<MiniScrollBannerContainer>();
				miniScrollBannerContainer.setBanner(layoutId, displayLabel, iconImagePath, announceBannerList);
				miniScrollBannerContainer.SetLayoutData(homeLayoutDto);
				break;

			// Both story2base variants share the Story2Base prefab. Layout data is set before
			// SetHomeBanner runs, and this coroutine waits for SetHomeBanner to finish before
			// repositioning the table.
			case E_HomeLayoutType.story2baseLayoutType:
			case E_HomeLayoutType.story2baseWithCaptionLayoutType:
				if (homeLayoutBannerDao == null) {
					yield break;
				}
				layout = NGUITools.AddChild(attachTableObject, Resources.Load<GameObject>(LayoutPrefabPath + "Story2Base"));
				layout.name = layoutObjectName;
				homeLayoutBannerList = homeLayoutBannerDao.GetDtoListLayout(layoutId);
				Story2BaseContainer story2BaseContainer = layout.GetComponent<Story2BaseContainer>();
				story2BaseContainer.SetLayoutData(homeLayoutDto);
				yield return StartCoroutine(story2BaseContainer.SetHomeBanner(layoutId, layoutType, displayLabel, name, popupId, iconImagePath, homeLayoutBannerList));
				break;

			case E_HomeLayoutType.storyListLayoutType:
				if (homeLayoutBannerDao == null) {
					yield break;
				}
				layout = NGUITools.AddChild(attachTableObject, Resources.Load<GameObject>(LayoutPrefabPath + "StoryList"));
				layout.name = layoutObjectName;
				// Scenario choice banners from the separate DAO are kept only when their
				// HomeLayoutId equals this layout's id. A null DAO leaves the list empty.
				IList<MHomeLayoutBannerDto> scenarioChoiceBannerList = new List<MHomeLayoutBannerDto>();
				homeLayoutBannerList = homeLayoutBannerDao.GetDtoListLayout(layoutId);
				//シナリオ選択バナーはこのレイアウトの分だけ抜き出す
				if (homeScenarioChoiceBannerDao != null) {
					foreach (MHomeLayoutBannerDto choiceBanner in homeScenarioChoiceBannerDao.GetDtoList()) {
						if (choiceBanner.HomeLayoutId == layoutId) {
							scenarioChoiceBannerList.Add(choiceBanner);
						}
					}
				}
				StoryListContainer storyListContainer = layout.GetComponent<StoryListContainer>();
				storyListContainer.SetHomeBanner(layoutId, layoutType, displayLabel, name, popupId, iconImagePath, homeLayoutBannerList, scenarioChoiceBannerList);
				storyListContainer.SetLayoutData(homeLayoutDto);
				break;

			case E_HomeLayoutType.newLayoutType:
				layout = NGUITools.AddChild(attachTableObject, Resources.Load<GameObject>(LayoutPrefabPath + "HighlyRecommend"));
				layout.name = layoutObjectName;
				HighlyRecommendContainer highlyRecommendContainer = layout.GetComponent<HighlyRecommendContainer>();
				highlyRecommendContainer.SetHomeBanner(layoutId, layoutType, displayLabel, name, popupId, iconImagePath, homeLayoutDto);
				highlyRecommendContainer.SetLayoutData(homeLayoutDto);
				break;

			case E_HomeLayoutType.allFreeStory:
				// Without the free story banner DAO nothing is created, but the table is still
				// repositioned below.
				if (HomeFreeLayoutDao.MHomeFreeStoryBannerDao != null) {
					layout = NGUITools.AddChild(attachTableObject, Resources.Load<GameObject>(LayoutPrefabPath + "FreeStory"));
					layout.name = layoutObjectName;
					FreeStoryContainer freeStoryContainer = layout.GetComponent<FreeStoryContainer>();
					freeStoryContainer.SetLayoutData(homeLayoutDto);
					yield return StartCoroutine(freeStoryContainer.SetFreeStoryLayout(homeLayoutDto, layoutId, layoutType, displayLabel, name, popupId, bannerImagePath));
				}
				break;

			case E_HomeLayoutType.scenarioChoiceStory:
				layout = NGUITools.AddChild(attachTableObject, Resources.Load<GameObject>(LayoutPrefabPath + "ScenarioChoiceStory"));
				layout.name = layoutObjectName;
				ScenarioChoiceStoryContainer scenarioChoiceStoryContainer = layout.GetComponent<ScenarioChoiceStoryContainer>();
				scenarioChoiceStoryContainer.SetLayoutData(homeLayoutDto);
				yield return StartCoroutine(scenarioChoiceStoryContainer.SetScenarioChoiceStoryLayout(homeLayoutDto, layoutId, layoutType, displayLabel, name, popupId, bannerImagePath));
				break;

			case E_HomeLayoutType.pastReleaseLayoutType:
				layout = NGUITools.AddChild(attachTableObject, Resources.Load<GameObject>(LayoutPrefabPath + "PastReleaseStory"));
				layout.name = layoutObjectName;
				PastReleaseStoryContainer pastReleaseStoryContainer = layout.GetComponent<PastReleaseStoryContainer>();
				pastReleaseStoryContainer.SetLayoutData(homeLayoutDto);
				yield return StartCoroutine(pastReleaseStoryContainer.SetHomeBanner(homeLayoutDto, layoutId, layoutType, displayLabel, name, popupId, bannerImagePath));
				break;

			// rankingLayoutType and any other defined type without a case land here and add
			// nothing.
			default:
				break;
		}

		// Waits one frame so components on the new layout have run Start before the table measures
		// its children.
		yield return null;
		attachTable.Reposition();
	}

	//フッターのアイコン群を初期化
	public void SetIconButton() {
		//初期配置情報をすべて削除
		if( ( ( UIGrid )buttonGroupGrid.GetComponent<UIGrid>() ).GetChildList() != null && ( ( UIGrid )buttonGroupGrid.GetComponent<UIGrid>() ).GetChildList().Count != 0 ) {
			foreach( Transform child in ( ( UIGrid )buttonGroupGrid.GetComponent<UIGrid>() ).GetChildList() ) {
				// Destroy takes effect only at the end of the frame. Detaching the child first
				// takes it out of the grid right away, so the Reposition below does not count it.
				child.gameObject.transform.parent = null;
				Destroy( child.gameObject );
			}
		}
		( ( UIGrid )buttonGroupGrid.GetComponent<UIGrid>() ).Reposition();

		//投票ボタン
		int voteFlg = 0;
		int feverFlg = 0;
		if(HomeDao.MVoteEventDto != null) {
			voteFlg = HomeDao.MVoteEventDto.ActiveStatusId;
			feverFlg = HomeDao.MVoteEventDto.HomeButtonFlag;

			//投票ボタンのアセット作成処理
			if( voteFlg != 0 && feverFlg == 1) {
				GameObject iconButtonPrefab = ( GameObject )Resources.Load("Prefabs/Scene/Home/IconButton");
				GameObject addedIconButton = NGUITools.AddChild(buttonGroupGrid.gameObject, iconButtonPrefab);
				addedIconButton.name ="VoteButton";
				SetButtonIconImage(addedIconButton,HomeDao.MVoteEventDto.ImgUrl,true,false);

				// NGUI's EventDelegate finds the handler by its method name, so renaming
				// TapVoteHomeButton silently breaks the button.
				EventDelegate voteButtonClicked = new EventDelegate(this,"TapVoteHomeButton");
				UIEventTrigger voteButtonEvent = addedIconButton.GetComponent<UIEventTrigger>();
				voteButtonEvent.onClick.Add( voteButtonClicked );

				// nowFeverOdds ends up equal to FeverOdds, so the "Fever" child is shown exactly
				// when FeverOdds is not 1.
				int nowFeverOdds=0;
				if (HomeDao.MVoteEventDto.FeverOdds != 1) {
					nowFeverOdds = HomeDao.MVoteEventDto.FeverOdds;
				} else{
					nowFeverOdds = 1;
				}

				if (nowFeverOdds != 1) {
					addedIconButton.transform.Find ("Fever").gameObject.SetActive (true);
				} else {
					addedIconButton.transform.Find ("Fever").gameObject.SetActive (false);
				}
                addedIconButton.SetActive(true);
			}
		}

		//無料コンテンツのアセット状態調査
		if (HomeDao.MHomeLayoutDao != null) {
			IList<MHomeLayoutDto> dtoList = HomeDao.MHomeLayoutDao.GetDtoList();
			if (dtoList != null&&dtoList.Count!=0) {
				bool freeLayoutIsExists = false;
				foreach (MHomeLayoutDto homeLayoutDtoCheck in dtoList) {
					if (freeLayoutIsExists) {
						break;
					}
					if (homeLayoutDtoCheck.HomeLayoutType == (int)E_HomeLayoutType.dailyFreeLayoutType&&HomeDao.DailyFree.dailyFreeList.Count>0) {
						freeLayoutIsExists = true;
					}
				}
				//無料コンテンツのアセット作成処理
				if (freeLayoutIsExists&&SessionData.Get(SessionDataKey.DAILY_FREE_ICON_FLAG,false)) {
					NewDailyFreeInfoDto newDailyFreeInfo = HomeDao.DailyFree.newDailyFreeInfo;
					if (newDailyFreeInfo != null) {
						GameObject iconButtonPrefab = ( GameObject )Resources.Load("Prefabs/Scene/Home/IconButton");
						GameObject addedIconButton = NGUITools.AddChild(buttonGroupGrid.gameObject, iconButtonPrefab);
						addedIconButton.name ="DailyFreeButton";
						SetButtonIconImage(addedIconButton,HomeDao.DailyfreeButtonImage,false,false);

						EventDelegate eventDelegate1 = new EventDelegate(this,"TapNewDailyFreeButton");

						UIEventTrigger dailyFreeButtonEvent = addedIconButton.GetComponent<UIEventTrigger>();
						dailyFreeButtonEvent.onClick.Add( eventDelegate1 );

						addedIconButton.SetActive(true);
					}
				}
			}
		}

		//タイムセールのアセット状態調査
		if (UserDao.TimeSaleGstoryList.Count>0) {
			GameObject iconButtonPrefab = ( GameObject )Resources.Load("Prefabs/Scene/Home/IconButton");
			GameObject addedIconButton = NGUITools.AddChild(buttonGroupGrid.gameObject, iconButtonPrefab);
			addedIconButton.name ="SaleButton";
			SetButtonIconImage(addedIconButton,HomeDao.TimeSaleButtonImage,false,false);
			EventDelegate eventDelegate1 = new EventDelegate(this,"TapTimeSaleButton");
			UIEventTrigger buttonEvent1 = addedIconButton.GetComponent<UIEventTrigger>();
			buttonEvent1.onClick.Add( eventDelegate1 );

			addedIconButton.SetActive(true);

		}

        RepositionIconGroup();
    }

    //タイムセールボタンタップ時
    public void TapTimeSaleButton() {
       GameObject newPopup = CommonPopupManager.ShowPopup (Resources.Load<GameObject> ("Prefabs/Popup/StoryTimeSalePopup"), null);
		newPopup.GetComponent<StoryTimeSalePopup> ().ShowStoryTimeSale(0);
    }
    //表示期限をセットする
    private void SetTimeLimit() {
        if(UserDao.TimeSaleGstoryList.Count > 0) {
            nowTime = DateTime.Parse(HomeDao.TimeSaleLimitNow);
            timeLimit = DateTime.Parse(HomeDao.TimeSaleLimit);
            isStartSaleFlag = false;
        }

    }
    //表示期限終了時、ホーム情報を再取得する
    private void ReloadTimeLimit() {
        HomeCommonDao.ReConnect();
        StartCoroutine(ReloadHomeDao());
    }

    //ホーム情報を再取得し、タイムセール期限を更新する
    private IEnumerator ReloadHomeDao() {
        HomeCommonDao.ReConnect();
        yield return StartCoroutine(HomeCommonDao.Using());
        if (UserDao.TimeSaleGstoryList.Count > 0) {
            nowTime = DateTime.Parse(HomeDao.TimeSaleLimitNow);
            timeLimit = DateTime.Parse(HomeDao.TimeSaleLimit);
            isStartSaleFlag = false;
        }else{
            buttonGroupGrid.transform.Find("SaleButton").gameObject.SetActive(false);
            RepositionIconGroup();
        }
    }

	//フッターアイコンボタン再配置
	public void RepositionIconGroup(){
		UIGrid buttonGroup = buttonGroupGrid.GetComponent<UIGrid>();
		buttonGroup.Reposition();
	}

	//アイコンボタンにアイコン画像をセット
	private void SetButtonIconImage( GameObject targetObject, string imageUrl, bool isEvent, bool isChallenge ) {
		//アイコン画像を差し替える
		targetObject.AddComponent<LazyLoadTexture>().SetUrl( imageUrl, ( ( Texture2D texture ) => {
			UITexture texture2d = targetObject.transform.Find ("Icon").GetComponent<UITexture>();
			texture2d.width = texture.width;
			texture2d.height = texture.height;
			// Reads HomeDao.MVoteEventDto when the texture arrives, not when the button was made.
			if(isEvent && HomeDao.MVoteEventDto.FeverOdds != 1){
				texture2d.transform.localPosition = new Vector3(0, -8, 0);
			}
			else if( isChallenge && challengeStartDate != null && ( checkedChallengeStartDate == null || checkedChallengeStartDate < challengeStartDate ) ) {
				texture2d.transform.localPosition = new Vector3(0, -8, 0);
			} else {
				texture2d.transform.localPosition = new Vector3(0, 0, 0);
			}
			texture2d.mainTexture = texture;

			targetObject.GetComponent<TweenAlpha>().enabled = true;
		} ) );
	}

	//スクロールに合わせてバナーの再配置処理
	private void BannerReposition() {
		//ローディング直後はバウンドしてしまうので台無しになる。		
		if(scrollSpringPanel.enabled == true){
			// While the SpringPanel is still running after loading, it is switched off once the
			// contents lie between their starting y and the 212 limit. This stops the load-time
			// bounce from pulling the list back.
			if(contentsPanel.localPosition.y > contentsPositionBase){
				if(contentsPanel.localPosition.y < ScrollSpringVerticalLimit){
					scrollSpringPanel.enabled = false;
				}
			}
		}
		if (scrollPositionBefore != contentsPanel.localPosition.y) {
			float scrollDistance = contentsPanel.localPosition.y - scrollPositionBefore;
            float distance;
            if (scrollDistance == 0) {
				return;
			}
			// Updated before the spring check, so a frame consumed by spring motion is not counted
			// again next frame.
			scrollPositionBefore = contentsPanel.localPosition.y;
			distance = announcePanel.localPosition.y + scrollDistance;
			// While the spring animates, the announce panel is not moved and isScroll is not set.
			// A spring target beyond 212 only marks the list as bounced at its end.
			if(scrollSpringPanel.isActiveAndEnabled == true){
				if(scrollSpringPanel.target.y > ScrollSpringVerticalLimit){
					isBottomSpring = true;
				}
				return;
			}
			isScroll = true;

			//下にスクロール中
			if (0 < scrollDistance) {
						if (scrollPositionBefore > contentsPositionBase) {
					isScrollDown = true;
						}
				//アナウンスパネル完全に隠れてる状態なら処理を行わない
				if (announcePosittionMoveLimit <= announcePanel.localPosition.y) {
					return;
				}
				//下スクロール時の処理
				if(announcePosittionMoveLimit < distance){
					distance = announcePosittionMoveLimit;
				}
			}
			//上にスクロール中
			else {
				// When dragging back up, the bottom-spring state is cleared if the user is
				// touching and not scrolling down. isScrollDown is cleared whenever no bottom
				// spring is flagged.
				if(isScrollDown == false && isOnTap == true){
					isBottomSpring = false;
				}
				if(isBottomSpring == false){
					isScrollDown = false;
				}
				//アナウンスパネルが表示されてる状態なら処理を行わない
				if (announcePanel.localPosition.y <= announcePosittionBase) {
					return;
				}
				//コンテンツパネルが一番下に達してたら処理を行わない
				if(contentsPanel.localPosition.y >= ScrollSpringVerticalLimit){
					return;
				}
				//上スクロール時の処理
				if(distance < announcePosittionBase){
					distance = announcePosittionBase;
				}
			}			
			announcePanel.localPosition = new Vector3(announcePanel.localPosition.x, distance, announcePanel.localPosition.z);
		}
	}

	/// <summary>
	/// Tab ids 1 to 5 match the TAB enum values. Any other value, including 0 (DEFAULT), is
	/// ignored.
	/// </summary>
	public void OnSelectTab(int tabId){
		switch(tabId){
			case 1:
                OnSearchTab();
                break;
            case 2:
                OnFreeTab();
                break;
            case 3:
                OnNewTab();
                break;
            case 4:
                OnFeatureTab();
                break;
            case 5:
                OnRankingTab();
                break;
            default:
				break;
		}
	}


	/// <summary>
	/// The five handlers below each start ChangeTab with their own tab. ChangeTab drops the request
	/// if a change is already running or that tab is already open.
	/// </summary>
	public void OnSearchTab()
	{
		StartCoroutine(ChangeTab(TAB.SEARCH));
	}
	
	public void OnFreeTab()
	{
		StartCoroutine(ChangeTab(TAB.FREE));
	}
	
	public void OnNewTab()
	{
		StartCoroutine(ChangeTab(TAB.NEW));
	}
	
	public void OnFeatureTab()
    {
        StartCoroutine(ChangeTab(TAB.FEATURE));
    }

    public void OnRankingTab()
    {
        StartCoroutine(ChangeTab(TAB.RANKING));
    }

    /// <summary>
    /// Switches tabs: it sets up the outgoing tab's slide start and the incoming tab's target,
    /// instantiates the incoming tab's prefab the first time, tweens the underline bar, resets the
    /// scroll, plays the slide and waits for it. nowSelectTab changes only after the slide ends, so
    /// until then the old tab still counts as current and isTabChanging blocks other changes.
    /// </summary>
    private IEnumerator ChangeTab( TAB nextTab)
    {
        if(isTabChanging == true){
			yield break;
		}
		if(nowSelectTab == nextTab){
			yield break;
		}
		isTabChanging = true;
        // Leaving the search tab turns the contents scroll view back on.
        if (nowSelectTab == TAB.SEARCH)
        {
            contentsPanel.GetComponent<UIScrollView>().enabled = true;

        }
        // The search header tab is visible only on SEARCH. The title filter is visible only on
        // NEW, and its FilterPanel is closed when leaving it.
        UnityEngine.Transform headerTabSearch = scrollPanel.Find(SearchHeaderTabName);
		if(headerTabSearch != null){
			if (nextTab == TAB.SEARCH)
			{
				headerTabSearch.gameObject.SetActive (true);
			} else {
				headerTabSearch.gameObject.SetActive (false);
			}
		}

		UnityEngine.Transform titleSearchObject = scrollPanel.Find(NewTitleFilterTabName);
		if(titleSearchObject != null){
			if (nextTab == TAB.NEW)
			{
				titleSearchObject.gameObject.SetActive (true);
			} else {
				titleSearchObject.Find ("FilterPanel").gameObject.SetActive (false);
				titleSearchObject.gameObject.SetActive (false);
			}
		}

		// The ranking tab uses the small scrollbar only when the announce panel is fully hidden.
		// Every other case has no vertical scrollbar attached.
		if (nextTab == TAB.RANKING)
		{
			if (announcePanel.localPosition.y >= announcePosittionMoveLimit) {
				contentsPanel.GetComponent<UIScrollView>().verticalScrollBar = scrollBarSmall.GetComponent<UIScrollBar>();
			}
			else{
				contentsPanel.GetComponent<UIScrollView>().verticalScrollBar = null;
			}
		}
		else {
			contentsPanel.GetComponent<UIScrollView>().verticalScrollBar = null;
		}

		// Returning to an already built search tab while its stored view is the search list
		// switches it back to the title view.
		if (nextTab == TAB.SEARCH && isSearchTabDisplay) {
			SearchTop.DefaultTab searchTopSelectTab = SessionData.Get<SearchTop.DefaultTab> (SessionDataKey.SEARCHTOP_TAB, SearchTop.DefaultTab.title);
			if (searchTopSelectTab == SearchTop.DefaultTab.search) {
				SearchTop.UIController.Singleton ().Tab_SwithToTitle ();
			}
		}
			
		// Outgoing tab: the slide starts from its offset, its tab and icon colour tweens reverse
		// and its container is deactivated.
		if (nowSelectTab == TAB.SEARCH)
		{
			slideTween.from = new Vector3(-searchContainerPosition.x, 0, 0); 
			searchTab.GetComponent<TweenColor>().PlayReverse();
			searchTab.transform.Find("Icon").GetComponent<TweenColor>().PlayReverse();
			searchContainer.SetActive(false);
		}
		else if (nowSelectTab == TAB.FREE)
		{
			slideTween.from = new Vector3(-freeContainerPosition.x, 0, 0); 
			freeTab.GetComponent<TweenColor>().PlayReverse();
			freeTab.transform.Find("Icon").GetComponent<TweenColor>().PlayReverse();
            freeContainer.SetActive(false);
		}
		else if (nowSelectTab == TAB.NEW)
		{
			slideTween.from = new Vector3(-newContainerPosition.x, 0, 0); 
			newTab.GetComponent<TweenColor>().PlayReverse();
			newTab.transform.Find("Icon").GetComponent<TweenColor>().PlayReverse();
            newContainer.SetActive(false);
		}
		else if (nowSelectTab == TAB.FEATURE)
		{
			slideTween.from = new Vector3(-featureContainerPosition.x, 0, 0); 
			featureTab.GetComponent<TweenColor>().PlayReverse();
			featureTab.transform.Find("Icon").GetComponent<TweenColor>().PlayReverse();
			featureContainer.SetActive(false);
		}
		else if (nowSelectTab == TAB.RANKING)
		{
			slideTween.from = new Vector3(-rankingContainerPosition.x, 0, 0); 
			rankingTab.GetComponent<TweenColor>().PlayReverse();
			rankingTab.transform.Find("Icon").GetComponent<TweenColor>().PlayReverse();
			rankingContainer.SetActive(false);
		}

		Vector3 nextTabPosition = Vector3.zero;
		//ここで各タブのprefabを読み込む。各タブは初回表示時のみ生成。
		if (nextTab == TAB.SEARCH)
		{
			nextTabPosition = tabTweenPositionSearch;
			if (!isSearchTabDisplay) {
				// Instantiate keeps the prefab's world transform when the parent is set
				// afterwards, so the local position and scale are reset explicitly after
				// parenting. The same pattern repeats for every tab.
				GameObject searchTabPrefab = ( GameObject )Resources.Load ("Prefabs/Scene/Home/Tab/SearchTab");
				GameObject tabGameObject = (GameObject)UnityEngine.Object.Instantiate (searchTabPrefab);
				tabGameObject.name = "Search";
				tabGameObject.transform.parent = searchContainer.transform;
				tabGameObject.transform.localPosition = searchPrefabLoadPosition;
				tabGameObject.transform.localScale = new Vector3(1, 1, 1);
				isSearchTabDisplay = true;
			}
            scrollPositionBefore = scrollPanel.Find("ContentsPanel").localPosition.y;
			slideTween.to = new Vector3(-searchContainerPosition.x, 0, 0); 
			searchTab.GetComponent<TweenColor>().PlayForward();
			searchTab.transform.Find("Icon").GetComponent<TweenColor>().PlayForward();
			searchContainer.SetActive(true);
		}
		else if (nextTab == TAB.FREE)
		{
			nextTabPosition = tabTweenPositionFree;
			if (!isFreeTabDisplay) {
				GameObject freeTabPrefab = (GameObject)Resources.Load ("Prefabs/Scene/Home/Tab/FreeTab");
				GameObject tabGameObject = (GameObject)UnityEngine.Object.Instantiate (freeTabPrefab);
				tabGameObject.name = "Free";
				tabGameObject.transform.parent = freeContainer.transform;
				tabGameObject.transform.localPosition = freePrefabLoadPosition;
				tabGameObject.transform.localScale = new Vector3(1, 1, 1);
				isFreeTabDisplay = true;
			}
			else {
				freeContainer.SetActive(true);
				FreeTabContainer freeTabContainer = FindObjectOfType<FreeTabContainer>();
				freeTabContainer.RemakeHomeFreeLayout();
			}
            scrollPositionBefore = scrollPanel.Find("ContentsPanel").localPosition.y;
			slideTween.to = new Vector3(-freeContainerPosition.x, 0, 0); 
			freeTab.GetComponent<TweenColor>().PlayForward();
			freeTab.transform.Find("Icon").GetComponent<TweenColor>().PlayForward();
			freeContainer.SetActive(true);
		}
		else if (nextTab == TAB.NEW)
		{
			nextTabPosition = tabTweenPositionNew;
			if (!isNewTabDisplay) {
				GameObject newTabPrefab = (GameObject)Resources.Load ("Prefabs/Scene/Home/Tab/NewTab");
				GameObject tabGameObject = (GameObject)UnityEngine.Object.Instantiate (newTabPrefab);
				tabGameObject.name = "New";
				tabGameObject.transform.parent = newContainer.transform;
				tabGameObject.transform.localPosition = newPrefabLoadPosition;
				tabGameObject.transform.localScale = new Vector3(1, 1, 1);
				isNewTabDisplay = true;
			}
            scrollPositionBefore = scrollPanel.Find("ContentsPanel").localPosition.y;
			slideTween.to = new Vector3(-newContainerPosition.x, 0, 0); 
			newTab.GetComponent<TweenColor>().PlayForward();
			newTab.transform.Find("Icon").GetComponent<TweenColor>().PlayForward();
            newContainer.SetActive(true);
		}
		else if (nextTab == TAB.FEATURE)
		{
			nextTabPosition = tabTweenPositionFeature;
			if (!isFeatureTabDisplay) {
				GameObject featureTabPrefab = (GameObject)Resources.Load ("Prefabs/Scene/Home/Tab/FeatureTab");
				GameObject tabGameObject = (GameObject)UnityEngine.Object.Instantiate (featureTabPrefab);
				tabGameObject.name = "Feature";
				tabGameObject.transform.parent = featureContainer.transform;
				tabGameObject.transform.localPosition = featurePrefabLoadPosition;
				tabGameObject.transform.localScale = new Vector3(1, 1, 1);
				isFeatureTabDisplay = true;
			}
            scrollPositionBefore = scrollPanel.Find("ContentsPanel").localPosition.y;
			slideTween.to = new Vector3(-featureContainerPosition.x, 0, 0); 
			featureTab.GetComponent<TweenColor>().PlayForward();
			featureTab.transform.Find("Icon").GetComponent<TweenColor>().PlayForward();
			featureContainer.SetActive(true);
		}
		else if (nextTab == TAB.RANKING)
		{
			nextTabPosition = tabTweenPositionRanking;
			if (!isRankingTabDisplay) {
				GameObject rankingTabPrefab = (GameObject)Resources.Load ("Prefabs/Scene/Home/Tab/RankingTab");
				GameObject tabGameObject = (GameObject)UnityEngine.Object.Instantiate (rankingTabPrefab);
				tabGameObject.name = "Ranking";
				tabGameObject.transform.parent = rankingContainer.transform;
				tabGameObject.transform.localPosition = rankingPrefabLoadPosition;
				tabGameObject.transform.localScale = new Vector3(1, 1, 1);
				isRankingTabDisplay = true;
			}
			scrollPositionBefore = scrollPanel.Find("ContentsPanel").localPosition.y;
			slideTween.to = new Vector3(-rankingContainerPosition.x, 0, 0); 
			rankingTab.GetComponent<TweenColor>().PlayForward();
			rankingTab.transform.Find("Icon").GetComponent<TweenColor>().PlayForward();
			rankingContainer.SetActive(true);
		}

		// The bar tweens from wherever it currently is, so a change made right after another still
		// starts from the bar's real position.
		tabBar.GetComponent<TweenPosition>().from = tabBar.localPosition;
		tabBar.GetComponent<TweenPosition>().to = nextTabPosition;
        tabBar.GetComponent<TweenPosition>().ResetToBeginning();
        tabBar.GetComponent<TweenPosition>().PlayForward();

        // Drag effects are off while ResetPosition jumps the list to the top, then restored.
        // scrollPositionBefore is synced so BannerReposition does not treat the jump as a scroll.
        contentsPanel.GetComponent<UIScrollView>().dragEffect  = UIScrollView.DragEffect.None;
        contentsPanel.GetComponent<UIScrollView>().ResetPosition();
        scrollPositionBefore = contentsPanel.localPosition.y;
		contentsPanel.GetComponent<UIScrollView>().dragEffect = UIScrollView.DragEffect.MomentumAndSpring;

		// Plays the slide prepared above and waits its full duration before committing the new
		// tab.
		slideTween.ResetToBeginning();
		slideTween.PlayForward();
		yield return new WaitForSeconds(slideTween.duration);
		nowSelectTab = nextTab;
        // Saved so StartTask reopens this tab on the next visit to home.
        SessionData.Set(SessionDataKey.HOME_SELECT_TAB, (int)nextTab);
        isTabChanging = false;
        ShowButtonGroupAndHideTopLink();

        // Tab id later read by CallTapJoy when a banner tap is logged.
        SessionData.Set(SessionDataKey.TAPLOG_HOME_TAB_ID, (int)nextTab);
        StartCoroutine(
            EventLogDao.DoEventLogAPI(
                EventLogDao.ButtonTap,
                SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(),
                string.Empty,
                nextTab.ToString(),
                string.Empty
            )
        );
    }

	/// <summary>
	/// If today's daily free item is not yet confirmed, the daily free popup opens with the effect
	/// flag set. Otherwise a yes/no message appears, and "yes" runs the heart exchange request in
	/// UseExchangeHeartInfo.
	/// </summary>
	public void TapNewDailyFreeButton() {
			if (!HomeDao.DailyFree.newDailyFreeInfo.IsConfirmFlag) {
				SessionData.Set(SessionDataKey.DAILY_FREE_EFFECT_START_FLAG, true);
				var newPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/DailyFreePopup"), null);
				newPopup.GetComponent<DailyFreePopup>().ShowDailyFreePopup(HomeDao.DailyFree.newDailyFreeInfo.DailyFreeId);
			}else{
				MessagePopup.Format popupContent = new MessagePopup.Format();
				popupContent.SetButton(Message.Yes, () => {
					StartCoroutine(UseExchangeHeartInfo(HomeDao.DailyFree.newDailyFreeInfo.DailyFreeId));
				},
				               Message.No, () => {
					CommonPopupManager.ClosePopup();
					return;
				} );
				CommonPopupManager.ShowSmallPopupMessage( Message.NextCharaMessage, () => {
					return;
				} , 20, popupContent);
			}	
	}

	//投票ホームへ遷移
	public void TapVoteHomeButton() {
		SessionData.Delete( SessionDataKey.VOTE_ID );
		SessionData.Delete( SessionDataKey.VOTE_TOP_NAME );

		SessionData.Set( SessionDataKey.VOTE_ID,  HomeDao.MVoteEventDto.MVoteId  );
		SessionData.Set( SessionDataKey.VOTE_TOP_NAME,  HomeDao.MVoteEventDto.VoteName );
		StartCoroutine( CommonSceneManager.LoadScene( SceneName.VoteHomeScene ) );

	}


    //バナータップのログを送信
    public void CallTapJoy(MHomeLayoutDto homeLayoutDto, HomeLayoutBannerItem itemData) {
		Dictionary<string, string> param1 = new Dictionary<string, string>();
		if( itemData != null ) {
			param1 = GetParam1( itemData );
		}

		if(homeLayoutDto != null && itemData._layoutType!= E_HomeLayoutType.rankingLayoutType && param1 != null && param1.ContainsKey("idKey") ) {
			// selectTab is converted before the override below, so the event log still names the
			// real tab. Example: a tap on an announce banner in NEW posts tab id 0 in the tap log
			// and "|tab=NEW|layout=…" in the event log.
			int tabId = SessionData.Get( SessionDataKey.TAPLOG_HOME_TAB_ID, 0 );
			TAB selectTab = ( TAB )Enum.ToObject( typeof( TAB ), tabId );
			if( homeLayoutDto.HomeLayoutType == ( int )E_HomeLayoutType.bannerLayoutType ) {
				//バナーは0をセット
				tabId = 0;
			}
            
            StartCoroutine(
                LogCallDao.DoLogCallPostAPI(
                    string.Format(
                        Message.TapHomeBanner,
                        tabId,
                        homeLayoutDto.HomeLayoutType,
                        homeLayoutDto.HomeLayoutId,
                        homeLayoutDto.Name,
                        param1["idKey"],
                        param1["idValue"],
                        VCPlugin.GetPlatformID()
                    ),
                    LogCallDao.LOG_TYPE.TAPLOG,
                    0f
                )
            );

            // Concatenating the TAB value writes its member name, such as "FREE", not its number.
            string paramStr = "|tab="+selectTab+"|layout="+homeLayoutDto.HomeLayoutId+"|url="+homeLayoutDto.BannerImagePath+"|";
            StartCoroutine(
                EventLogDao.DoEventLogAPI(
                    EventLogDao.BannerTap,
                    SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(),
                    string.Empty,
                    "banner",
                    paramStr
                )
            );

        }

    }

    //各レイアウトに対応して、ログの値を変える
    private Dictionary<string, string> GetParam1( HomeLayoutBannerItem itemData) {
		Dictionary<string, string> output = new Dictionary<string, string>();

		switch( ( E_HomeLayoutType )itemData._layoutType ) {
			case E_HomeLayoutType.titleLayoutType:
			case E_HomeLayoutType.titleWithCaptionLayoutType:
				MHomeLayoutBannerDto homeBannerDto = itemData._homeLayoutBannerDto;
				if( homeBannerDto != null ) {
					int titleId = homeBannerDto.TitleId;
					var mTitleDto = MasterDao.MTitleDao.GetDto( titleId );
					if( mTitleDto != null ) {
						string imgUrl = mTitleDto.IntroImgUrl;
						string fileImgUrl = mTitleDto.ImgUrl;
						string strName = mTitleDto.Name;
						output.Add( "idKey", titleId.ToString() );
						output.Add( "idValue", strName );
					}
				}
				break;

			case E_HomeLayoutType.storyLayoutType:
			case E_HomeLayoutType.storyWithBackgroundLayoutType:
				MHomeLayoutBannerDto sHomeBannerDto = itemData._homeLayoutBannerDto;
				if( sHomeBannerDto != null ) {
					int gstoryId = sHomeBannerDto.GstoryId;
					var mGstoryDto = MasterDao.MGstoryDao.GetDto( gstoryId );
					if( mGstoryDto != null ) {
						string strName = mGstoryDto.Name;
						output.Add( "idKey", gstoryId.ToString() );
						output.Add( "idValue", strName );
					}
				}
				break;

			case E_HomeLayoutType.bannerLayoutType:
			case E_HomeLayoutType.smallBannerLayoutType:
			case E_HomeLayoutType.imageAppealLayoutType:
			case E_HomeLayoutType.miniScrollBannerLayoutType:
				MAnnounceBannerDto announceBannerDto = itemData._announceBannerDto;
				if( announceBannerDto != null ) {
					int homeAnounceId = announceBannerDto.HomeAnounceId;
					string imageUrl = announceBannerDto.ImgUrl;
					// Only the file name without its extension is logged: "img/banner_a.png" gives
					// "banner_a".
					imageUrl = System.IO.Path.GetFileNameWithoutExtension( imageUrl ); //名前が取りたいので拡張子抜き
					output.Add( "idKey", homeAnounceId.ToString() );
					output.Add( "idValue", imageUrl );
				}
				break;

			case E_HomeLayoutType.featureStoryLayoutType:
				MFeatureGroupDto featureGroup = itemData._featureDto;
				if( featureGroup != null ) {
					int featureGroupId = featureGroup.GroupId;
					string imageUrl = featureGroup.ImageFileName;
					imageUrl = System.IO.Path.GetFileNameWithoutExtension( imageUrl ); //名前が取りたいので拡張子抜き
					output.Add( "idKey", featureGroupId.ToString() );
					output.Add( "idValue", imageUrl );
				}
				break;

			case E_HomeLayoutType.bundleLayoutType:
				MBundleDto bundleDto = itemData._bundleDto;
				if( bundleDto != null ) {
					int bundleId = bundleDto.BundleId;
					string bundleName = bundleDto.Name;
					output.Add( "idKey", bundleId.ToString() );
					output.Add( "idValue", bundleName );
				}
				break;

			case E_HomeLayoutType.rankingLayoutType:
				break;

			case E_HomeLayoutType.dailyFreeLayoutType:
				DailyFreeListDto dailyFreeListDto = itemData._dailyFreeDto;
				if( dailyFreeListDto != null ) {
					int dailyFreeId = dailyFreeListDto.DailyFreeId;
					string strName = dailyFreeListDto.Name;
					output.Add( "idKey", dailyFreeId.ToString());
					output.Add( "idValue", strName );
				}
				break;

			default:
				break;
		}

		return output;
	}

	//各ポップアップを制御する部分
	private void OpenPopup(){
		if (HomeDao.MStartupPopupDao == null) {
			OpenContinuePanel(result =>{
				if(result == false){
					OpenNextFreeStoryRecommendPanel(res =>{
						if(res == false){
							OpenScoreClearPanel();
						}
					});
				}
			});
			return;
		}
		IList<MStartupPopupDto> DtoList = HomeDao.MStartupPopupDao.GetDtoList();
		if (DtoList == null) {
			OpenContinuePanel(result =>{
				if(result == false){
					OpenNextFreeStoryRecommendPanel(res =>{
						if(res == false){
							OpenScoreClearPanel();
						}
					});
				}
			});
			return;
		}
		// Reaching the last entry marks the session, so later passes through
		// OpenLoginBonusSetPopup skip this sequence.
		if ( num == DtoList.Count - 1 ) {
			SessionData.Set( SessionDataKey.STARTUPOPUP_FLAG, true );
		}
		if ( num != DtoList.Count ) {
			// A popup never shown before opens immediately, and the current server timestamp is
			// stored under its id.
			if ( !VCPermanentData.HasKeyAndNullOrEmptyCheck( System.String.Format( "STARTUP_POPUP_DATA_{0}", DtoList[ num ].StartupPopupId ) ) ) {
				var newPopup = CommonPopupManager.ShowPopup( Resources.Load<GameObject>( "Prefabs/Popup/WebViewPopup" ), () => {
					num++;
					OpenPopup();
				} );
				newPopup.GetComponent<WebViewPopup>().SetUrl( DtoList[ num ].Url );
				VCPermanentData.SetData( System.String.Format( "STARTUP_POPUP_DATA_{0}", DtoList[ num ].StartupPopupId ), HomeDao.NowTimeStamp.ToString() );
			}else {
				string storedTime = VCPermanentData.GetData( System.String.Format( "STARTUP_POPUP_DATA_{0}", DtoList[ num ].StartupPopupId ) );
				// Hours since the last showing, from two Unix timestamps. Stored 1000000 and now
				// 1036000 are 36000 seconds apart, which is 10 hours. Convert.ToInt32 rounds the
				// double to the nearest integer. With a DisplayInterval of 24 the entry is skipped
				// and the next one is checked.
				DateTime storedDateTime = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc ).AddSeconds( System.Convert.ToInt32( storedTime ) ).ToLocalTime();
				DateTime nowDateTime = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc ).AddSeconds( HomeDao.NowTimeStamp ).ToLocalTime();
				int limitTimeStamp = System.Convert.ToInt32( ( nowDateTime - storedDateTime ).TotalHours );
				if ( limitTimeStamp < DtoList[ num ].DisplayInterval ) {
					num++;
					OpenPopup();
				} else {
					var newPopup = CommonPopupManager.ShowPopup( Resources.Load<GameObject>( "Prefabs/Popup/WebViewPopup" ), () => {
						num++;
						OpenPopup();
					} );
					newPopup.GetComponent<WebViewPopup>().SetUrl( DtoList[ num ].Url );
					VCPermanentData.SetData( System.String.Format( "STARTUP_POPUP_DATA_{0}", DtoList[ num ].StartupPopupId ), HomeDao.NowTimeStamp.ToString() );
				}
			}
		} else {
			// Runs once every startup entry has been shown or skipped.
			OpenFavoriteTitlePopup();
			OpenMyroomTrialEndPopup();

			if (UserDao.GetCouponInfoList != null && UserDao.GetCouponInfoList.Count > 0) {
				OpenCouponGetPopup(0);
			}
			OpenBirthdayCouponPopup(0);
		}
	}

	//フェイバリットポップアップ表示判定
	private void OpenFavoriteTitlePopup(){

		bool popupOpen = false;
		if (HomeDao.IsFavoriteTitlePopUpFlag && SessionData.Get<bool> (SessionDataKey.FAVORITE_TITLE_POPUP_FLAG) == false) {
			if (UserDao.TitleFavoriteList != null) {
				// The favorite list is used as a string-to-object dictionary whose values convert
				// to ints.
				var favoriteDic = UserDao.TitleFavoriteList as Dictionary<string,object>;
				foreach (KeyValuePair<string,object> pair in favoriteDic) {
					if (Convert.ToInt32 (pair.Value) == 1) {
						SessionData.Set (SessionDataKey.FAVORITE_TITLE_POPUP_FLAG, true);
						CommonPopupManager.ShowPopup (Resources.Load<GameObject> ("Prefabs/Popup/FavoriteTitleListPopup"), () => {
							OpenContinuePanel(result =>{
								if(result == false){
									OpenNextFreeStoryRecommendPanel(res =>{
										if(res == false){
											OpenScoreClearPanel();
										}
									});
								}
							});
						});
						popupOpen = true;
						break;
					}
				}
			}
		}
		if (!popupOpen) {
			OpenContinuePanel(result =>{
				if(result == false){
					OpenNextFreeStoryRecommendPanel(res =>{
						if(res == false){
							OpenScoreClearPanel();
						}
					});
				}
			});
		}
	}
	// マイルームお試し期間が終わったときのお知らせポップアップ
	private void OpenMyroomTrialEndPopup(){
		if( HomeDao.TrialEndHomePopupFlag ) {
			if( !VCPermanentData.HasKeyAndNullOrEmptyCheck( "MYROOM_TRIAL_END_HOME_POPUP_FLAG" ) || VCPermanentData.GetData( "MYROOM_TRIAL_END_HOME_POPUP_FLAG" ) != HomeDao.TrialId.ToString() ) {
				CommonPopupManager.ShowPopup( Resources.Load<GameObject>( "Prefabs/Popup/MyRoom/MyRoomStatusMessagePopup" ), null );
			}
		}

	}

	//続きから読むポップアップ表示判定
	private void OpenContinuePanel(Action<bool> callback) {
		if (!SessionData.Get<bool>(SessionDataKey.CONTINUE_PANLE_OPEN_FLAG)) {
			int gstoryId = HomeDao.LatestContinueGstoryId;
			int titleId = HomeDao.LatestContinueTitleId;
			if (gstoryId == 0 || titleId == 0) {
				callback(false);
				return;
			}
			MGstoryDto gstoryDto = MasterDao.MGstoryDao.GetDto (gstoryId);
			if (gstoryDto == null) {
				callback(false);
				return;
			}
			string scenarioName = UserDao.GetContinueScenarioName(titleId);
			if (scenarioName == string.Empty) {
				callback(false);
				return;
			}
			SessionData.Set (SessionDataKey.CONTINUE_PANLE_OPEN_FLAG, true);
			GameObject continueStoryPanel = ((GameObject)UnityEngine.Object.Instantiate (Resources.Load<GameObject> ("Prefabs/Panel/ContinueStoryPanel")));
			continueStoryPanel.name = "ContinueStoryPanel";
			continueStoryPanel.transform.parent = GameObject.Find ("UIRoot/MainCamera").transform;
			continueStoryPanel.transform.localScale = new Vector3 (1, 1, 1);
			continueStoryPanel.GetComponent<ContinueStoryPanel> ().SetData(gstoryId, scenarioName, () => {
				OpenScoreClearPanel();
			});

			callback(true);
		}else {
			callback(false);
		}
	}
	
	//次に読むべきノベルポップアップ表示判定
	private void OpenNextFreeStoryRecommendPanel(Action<bool> callback) {
		if (SessionData.Get<bool>(SessionDataKey.NEXT_FREE_STORY_PANEL_FLAG)) {
			callback(false);
			return;
		}
		if (!VCPermanentData.HasKeyAndNullOrEmptyCheck("NEXT_FREE_STORY_DATA")) {
			callback(false);
			return;
		}

		var nextFreeStoryData = VCPermanentData.GetDataArray("NEXT_FREE_STORY_DATA");
		int titleId = System.Convert.ToInt32(nextFreeStoryData[0]);
		int gstoryId = System.Convert.ToInt32(nextFreeStoryData[1]);
		string scenarioName = nextFreeStoryData[2];
		string title = nextFreeStoryData[3];
		SessionData.Set (SessionDataKey.NEXT_FREE_STORY_PANEL_FLAG, true);
		GameObject nextFreeStoryPanel = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Panel/NextFreeStoryPanel")));
		nextFreeStoryPanel.name = "NextFreeStoryPanel";
		nextFreeStoryPanel.transform.parent = GameObject.Find("UIRoot/MainCamera").transform;
		nextFreeStoryPanel.transform.localScale = new Vector3(1, 1, 1);
		nextFreeStoryPanel.GetComponent<NextFreeStoryPanel>().SetData(titleId, gstoryId, scenarioName, title, () => {
			OpenScoreClearPanel();
		});
		callback(true);
	}


	/// <summary>
	/// Runs action after waitTime seconds of scaled time.
	/// </summary>
	private IEnumerator DelayMethod(float waitTime, Action action) {
		yield return new WaitForSeconds(waitTime);
		action();
	}
	//ログインボーナス表示判定
	public void CheckLoginBonus() {
		if ( !UserDao.GetDtoTutoriaDisplay( TutorialType.FirstLaunchApp, 0 ) ) {
			if ( 0 < HomeDao.LoginBonusList.Count ) {
                StartCoroutine(DelayMethod(0.5f,() => {
                    StartLoginBonus(0);
                }));
            }else{
				OpenLoginBonusSetPopup();
			}
		}
	}
	//ログインボーナス表示ループ
	public void StartLoginBonus(int LoopCount=0) {
		if (LoopCount < HomeDao.LoginBonusList.Count) {
			var newPopup = CommonPopupManager.ShowPopup(
				Resources.Load<GameObject>("Prefabs/Popup/LoginBonusPopup"), () => {
					UserDao.freePoint = HomeDao.BeforeStatusDto.PrevFreePoint;
					UserDao.freeHeart = HomeDao.BeforeStatusDto.PrevFreeHeart;
					LoopCount++;
					StartLoginBonus(LoopCount);
				} );
			newPopup.GetComponent<LoginBonusPopup>().SetData(HomeDao.LoginBonusList[LoopCount]
				, HomeDao.BeforeStatusDto.PrevFreePoint + HomeDao.BeforeStatusDto.PrevChargePoint
				, HomeDao.BeforeStatusDto.PrevFreeHeart + HomeDao.BeforeStatusDto.PrevChargeHeart);
			HomeDao.BeforeStatusDto.PrevFreePoint = HomeDao.BeforeStatusDto.PrevFreePoint + HomeDao.LoginBonusList[LoopCount].GetLoginBonusInfo.AddPoint;
			HomeDao.BeforeStatusDto.PrevFreeHeart = HomeDao.BeforeStatusDto.PrevFreeHeart + HomeDao.LoginBonusList[LoopCount].GetLoginBonusInfo.AddHeart;
		}else{
			OpenLoginBonusSetPopup();
		}
	}

	//ログインボーナスセット表示ポップアップ表示判定
	public void OpenLoginBonusSetPopup(){
		if (HomeDao.LoginBonusSalesList != null && HomeDao.LoginBonusSalesList.Count > 0) {
			StartLoginBonusSet(0);
		}else if(!UserDao.GetDtoTutoriaDisplay(TutorialType.FirstLaunchApp, 0)){
			if ( !SessionData.Get<bool>(SessionDataKey.STARTUPOPUP_FLAG)) {
				OpenPopup();
			}else{
				OpenFavoriteTitlePopup();
				StartCoroutine(DelayMethod(0.5f,() => {
					OpenMyroomTrialEndPopup();
				}));
				OpenBirthdayCouponPopup(0);
			}
		}
	}

	/// <summary>
	/// Shows each bonus set popup in turn through its close callback. After the last one it
	/// continues like OpenLoginBonusSetPopup.
	/// </summary>
	public void StartLoginBonusSet(int loopCount = 0){
		if (loopCount < HomeDao.LoginBonusSalesList.Count) {
			var newPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/LoginBonusSetPopup"), () => {
				loopCount++;
				StartLoginBonusSet(loopCount);
			});
			newPopup.GetComponent<LoginBonusSetPopup>().ShowPopup(HomeDao.LoginBonusSalesList[loopCount]);
		}else if (!UserDao.GetDtoTutoriaDisplay(TutorialType.FirstLaunchApp, 0)) {
			if ( !SessionData.Get<bool>(SessionDataKey.STARTUPOPUP_FLAG)) {
				OpenPopup();
			} else {
				OpenFavoriteTitlePopup();
				StartCoroutine(DelayMethod(0.5f,() => {
					OpenMyroomTrialEndPopup();
				}));
			}
		}
	}

	//カムバックボーナスポップアップ表示処理
	public IEnumerator StartComeBackBonus() {
		var prefab = Resources.Load<GameObject>("Prefabs/Popup/ComeBackBonusPopup");
		foreach (var dto in HomeDao.ComeBackBonusList) {
			bool isClosed = false;
			if(dto.GetLoginCount == 1){
				var newPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ComeBackEffectPopup"), null);
				var comeBackEffectPopup = newPopup.GetComponent<ComeBackEffectPopup>();
				comeBackEffectPopup.onAnimationEnd = () =>
				{
					CommonPopupManager.ClosePopup();
					var newPopup1 = CommonPopupManager.ShowPopup(prefab, () => {
						isClosed = true;
					});
					var newPopupClass = newPopup1.GetComponent<ComeBackBonusPopup>();
					newPopupClass.SetData(dto);
				};
			}else{
				var newPopup=CommonPopupManager.ShowPopup(prefab, () => {
					isClosed = true;
				});
				var newPopupClass=newPopup.GetComponent<ComeBackBonusPopup>();
				newPopupClass.SetData(dto);
			}
			yield return new WaitWhile(() => !isClosed);
		}
	}
	//スクリプト一部購入後対応処理
	public void OpenCouponGetPopup(int loopCount = 0) {
		if(loopCount < UserDao.GetCouponInfoList.Count){
			var newPopup=CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CouponGetPopup"), () => {
				loopCount++;
				OpenCouponGetPopup(loopCount);
			});
			newPopup.GetComponent<CouponGetPopup>().showPopup(UserDao.GetCouponInfoList[loopCount]);
		}else{
			UserDao.ResetGetCouponInfoList();
		}
	}

	//誕生日系クーポン獲得ポップアップ
	public void OpenBirthdayCouponPopup(int loopCount = 0) {
		if (HomeDao.BirthdayCouponList != null && HomeDao.BirthdayCouponList.Count > 0) {
			if(loopCount < HomeDao.BirthdayCouponList.Count){
				var newPopup=CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CouponGetPopup"), () => {
					loopCount++;
					OpenBirthdayCouponPopup(loopCount);
				});
				newPopup.GetComponent<CouponGetPopup>().showBirthdayPopup(HomeDao.BirthdayCouponList[loopCount]);
			}else{
				HomeDao.ResetBirthdayCouponList();
			}
		}
	}

    //ストーリー詳細ポップアップを開く
    public void ShowPopupStoryDetail(int gstoryId){
    	Debug.Log("CLICK.STORYID:"+gstoryId);
		var newPopup = CommonPopupManager.ShowPopup (Resources.Load<GameObject> ("Prefabs/Popup/StoryDetailPopup"), null);
		newPopup.GetComponent<StoryDetailPopup> ().ShowStoryDetailPopup(gstoryId);
	}

    //タイトルシーンへ遷移
    public void ShowPopupTitleDetail(int titleId){
    	Debug.Log("CLICK.TITLEID:"+titleId);
		SessionData.Set( SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);
		StartCoroutine( CommonSceneManager.LoadScene( SceneName.TitleScene ) );
    }


    //もっと見るポップアップを開き、閉じるまで待つ
 	public IEnumerator ShowPopupSeeMore(int layoutType, int layoutId, IList<MHomeLayoutBannerDto> homeLayoutBannerList, int popupId){
 		bool isClosed = false;
		Debug.Log("CLICK.SEEMORE.layoutType:"+layoutType);
		var newPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), () => {
				isClosed = true;
			});
		newPopup.GetComponent<SeeMorePopup>().ShowSeeMorePopup(layoutType, layoutId, homeLayoutBannerList,popupId,string.Empty);
		yield return new WaitWhile(() => !isClosed);
	}

	//無料ボタンを開く
	public void ShowPopupDailyFree(int dailyFreeId){
		var newPopup = CommonPopupManager.ShowPopup (Resources.Load<GameObject> ("Prefabs/Popup/DailyFreePopup"), null);
		newPopup.GetComponent<DailyFreePopup> ().ShowDailyFreePopup(dailyFreeId);
	}

	/// <summary>
	/// True only when type is a member of E_HomeLayoutType: 9 gives true, 10 gives false.
	/// </summary>
	private bool HasLayoutType(int type){
		bool result = false;
		if (Enum.IsDefined(typeof(E_HomeLayoutType), type)) {
			result = true;
		}
		return result;
	}

    /// <summary>
    /// Posts the daily free id and reads "exchange_result" from the JSON response. The request
    /// enumerator is stepped by hand with MoveNext, one frame per step, and any yield instruction
    /// it returns is not waited on. Result 3 closes the dialog and opens the daily free popup with
    /// its effect. Any other result shows a data error, and closing that error loads the top scene.
    /// </summary>
    private IEnumerator UseExchangeHeartInfo(int mdailyFreeId) {
        string responseData = "";
        var post = new Dictionary<string, object>();
        post.Add("daily_free_id", mdailyFreeId);
        IEnumerator process = CommonWebRequest.Api("/api/use_daily_free_heart_exchange_api.php", post, (string response) => {
            responseData = response;
        });
        while (process.MoveNext()) {
            yield return null;
        }
        var responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        int exchangeResult = Convert.ToInt32(responseDataDic["exchange_result"]);
        switch (exchangeResult) {
            case 3://ハート交換可能
				CommonPopupManager.ClosePopup();
				SessionData.Set(SessionDataKey.DAILY_FREE_EFFECT_START_FLAG, true);
				var newPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/DailyFreePopup"), null);
				newPopup.GetComponent<DailyFreePopup>().ShowDailyFreePopup(HomeDao.DailyFree.newDailyFreeInfo.DailyFreeId);
                break;
            default:
                //エラー表示
                CommonPopupManager.ShowSmallPopupMessage(Message.DataError, () => {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
                }, 20);
                break;
        }
    }

	/// <summary>
	/// For a ticket whose use status is 2, shows the time-over message. LimitTimeInterval is padded
	/// to two digits and followed by ":00:00": 5 becomes "05:00:00" and 100 becomes "100:00:00".
	/// "More" opens the shop on the unlimited ticket tab, and "finish" shows a follow-up message.
	/// </summary>
	private void UnlimitedTicketFinishPopup(){
		if (UserDao.UnlimitedTicketInfo != null) {
			if (UserDao.UnlimitedTicketInfo.TicketUseStatus == 2) {
				string timeLimit = UserDao.UnlimitedTicketInfo.LimitTimeInterval.ToString("D2") + ":00:00";
	    		MessagePopup.Format popupContent = new MessagePopup.Format();
				popupContent.SetButton(Message.MoreRead, () => {
					CommonPopupManager.ClosePopup();
					SessionData.Set( SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.UNLIMITED_TICKET );
					CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"), null);
				},Message.Finish, () => {
					CommonPopupManager.ClosePopup();
					UnlimitedTicketFinishMessagePopup();
					return;
				} );
				CommonPopupManager.ShowSmallPopupMessage( string.Format(Message.UnlimitedTicketTimeOverNotScriptMessage, timeLimit, UserDao.UnlimitedTicketInfo.TicketName), null, 20, popupContent);
			}
	    }
	}
	
	private void UnlimitedTicketFinishMessagePopup() {
		MessagePopup.Format popupContent = new MessagePopup.Format();
		popupContent.SetButton( Message.OK, () => {
			CommonPopupManager.ClosePopup();
			return;
		} );
		CommonPopupManager.ShowSmallPopupMessage( Message.UnlimitedTicketFinishMessage, null, 20, popupContent);
	}

	/// <summary>
	/// The pending gacha id is cleared before the popup opens, so the bonus chance popup shows
	/// once.
	/// </summary>
	private void BonusChancePopup() {
		if( HomeDao.BonusPopupDisplayGachaId > 0 ) {
			int gachaId = HomeDao.BonusPopupDisplayGachaId;
			HomeDao.BonusPopupDisplayGachaId = 0;
			GameObject newPopup = CommonPopupManager.ShowPopup( Resources.Load<GameObject>( "Prefabs/Popup/MyRoom/MyRoomBonusChancePopup" ), null );
			newPopup.GetComponent<MyRoomBonusChancePopup>().ShowPopup( gachaId );
		}
	}

	/// <summary>
	/// Shows the score clear panel when score notices exist and the stored flag is missing, empty
	/// or "1". The flag is then written as "1", so only some other value stored under that key
	/// suppresses the panel.
	/// </summary>
	void OpenScoreClearPanel() {
		if ( HomeDao.ScoreNoticeListDto == null ) {
			return;
		}
		//スコアクリアお知らせポップアップは、読み終わった後に一度だけ表示する。
		if ( !VCPermanentData.HasKeyAndNullOrEmptyCheck( "SCORE_CLEAR_NOTICE_FLAG" ) || VCPermanentData.GetData( "SCORE_CLEAR_NOTICE_FLAG" ) == "1" ) {
			VCPermanentData.SetData( "SCORE_CLEAR_NOTICE_FLAG", "1" );
		} else {
			return;
		}

		GameObject panel =  Instantiate( Resources.Load<GameObject>( "Prefabs/Panel/ScoreClearStoryPanel" ) );
		panel.name = "ScoreClearStoryPanel";
		panel.transform.parent = GameObject.Find( "UIRoot/MainCamera" ).transform;
		panel.transform.localScale = new Vector3( 1, 1, 1 );
		panel.GetComponent<ScoreClearStoryPanel>().SetData();
	}

	/// <summary>
	/// Reloads time sale data and awaits it. When the auto-view flag is false, the sale popup opens
	/// once and a parameter request is awaited after it.
	/// </summary>
	private IEnumerator SetSalePopup() {
		TimeSaleDao.Reset();
		yield return StartCoroutine( TimeSaleDao.Using() );
		if ( !TimeSaleDao.TimeSaleData.IsAutoViewFlag ) {
			GameObject storyDetailPopup = CommonPopupManager.ShowPopup( Resources.Load<GameObject>( "Prefabs/Popup/StoryTimeSalePopup" ), null );
			storyDetailPopup.GetComponent<StoryTimeSalePopup>().OneShowTimeSale();
			yield return StartCoroutine( TimeSaleDao.SendParametersRequest() );
		}
	}

	//一番上に戻るボタンを押した時の処理
	public void OnTopLinkButton() {
		StartCoroutine( MoveScrollTop() );
	}

	//スクロールを元に戻す
	private IEnumerator MoveScrollTop() {
        contentsPanel.GetComponent<UIScrollView>().DisableSpring();
        contentsPanel.GetComponent<UIScrollView>().dragEffect  = UIScrollView.DragEffect.None;
        Vector3 panelPosition = new Vector3( contentsPanel.localPosition.x, 0, contentsPanel.localPosition.z );
		UIPanel scrollPanelClass = contentsPanel.GetComponent<UIPanel>();
		scrollPanelClass.clipOffset = Vector2.zero;
		//スクロールでタブが移動したときの移動時間
		float wait = 0;
		SearchTop.DefaultTab searchTopSelectTab = SessionData.Get<SearchTop.DefaultTab>(SessionDataKey.SEARCHTOP_TAB, SearchTop.DefaultTab.title);
		//お知らせバナーを再表示する
		if (announcePanel.localPosition.y != announcePosittionBase)
		{
            //検索タブかつ検索結果の一覧では、アナウンスの表示のみをしなくする
            if (!(nowSelectTab == TAB.SEARCH && searchTopSelectTab == SearchTop.DefaultTab.search))
            {
			TweenPosition tween = announcePanel.GetComponent<TweenPosition>();
			tween.from = announcePanel.localPosition;
			tween.to = new Vector3(announcePanel.localPosition.x, announcePosittionBase, announcePanel.localPosition.z);
			tween.ResetToBeginning();
			tween.PlayForward();
			wait = tween.duration;
            }
		}

        //検索タブかつ検索結果の一覧では、スライドの位置を上部固定にする
        if (nowSelectTab == TAB.SEARCH)
        {
            // On SEARCH the slide is prepared only for the title view. The search and comment
            // views are handled by the SearchTop branches below.
            if (searchTopSelectTab != SearchTop.DefaultTab.search)
            {
		slideTween.from = new Vector3(-searchContainerPosition.x, contentsPanel.localPosition.y, 0); 
		slideTween.to = new Vector3(-searchContainerPosition.x, 0, 0); 
        }
        }
		else if (nowSelectTab == TAB.FREE)
		{
			slideTween.from = new Vector3(-freeContainerPosition.x, contentsPanel.localPosition.y, 0); 
			slideTween.to = new Vector3(-freeContainerPosition.x, 0, 0); 
		}
		else if (nowSelectTab == TAB.NEW)
		{
			slideTween.from = new Vector3(-newContainerPosition.x, contentsPanel.localPosition.y, 0); 
			slideTween.to = new Vector3(-newContainerPosition.x, 0, 0); 
		}
		else if (nowSelectTab == TAB.FEATURE)
		{
			slideTween.from = new Vector3(-featureContainerPosition.x, contentsPanel.localPosition.y, 0); 
			slideTween.to = new Vector3(-featureContainerPosition.x, 0, 0); 
		}
		//大分類ランキング専用タブスクロールバー処理
		if (nowSelectTab == TAB.RANKING) {
			// Lowers the scrollbar value by up to 1 over 0.6 seconds. From 0.7, at 0.3 seconds it
			// reaches 0.7 − 0.5 = 0.2, and NGUI clamps later values at 0.
			float startTime = Time.time;
			float duration = 0.6f;
			float nowScrollBarValue = scrollBarSmall.GetComponent<UIScrollBar> ().value;
			float moveDistance = 1f;
			while (Time.time - startTime < duration) {
				scrollBarSmall.GetComponent<UIScrollBar> ().value = nowScrollBarValue - moveDistance * animCurve.Evaluate ((Time.time - startTime) / duration);
				yield return 0;
			}
        } else if (nowSelectTab == TAB.SEARCH && searchTopSelectTab == SearchTop.DefaultTab.search) {
            //検索タイトルページ処理
            SearchTop.UIController.Singleton().Tab_SwithToSearch();
        } else if (nowSelectTab == TAB.SEARCH && searchTopSelectTab == SearchTop.DefaultTab.comment) {
            //検索コメントページ処理
            SearchTop.UIController.Singleton().Tab_SwithToComment();
		} else {
			// Pins the contents at y 0 every frame for as long as the announce tween runs.
			// scrollPositionBefore follows, so BannerReposition sees no scroll. With a wait of 0
			// the loop exits on its first check.
			contentsPanel.localPosition = panelPosition;
			slideTween.ResetToBeginning();
			slideTween.PlayForward();
			scrollPositionBefore = contentsPanel.localPosition.y;
			float timer = 0;
			while (true) {
				timer += Time.deltaTime;
				if (wait < timer) {
					break;
				}
				contentsPanel.localPosition = panelPosition;
				scrollPanelClass.clipOffset = Vector2.zero;
				scrollPositionBefore = contentsPanel.localPosition.y;
				yield return null;
			}
		}
		UIPanel panel = scrollPanel.GetComponent<UIPanel>();
		panel.clipping = UIDrawCall.Clipping.SoftClip;
		ShowButtonGroupAndHideTopLink ();
		contentsPanel.GetComponent<UIScrollView>().dragEffect = UIScrollView.DragEffect.MomentumAndSpring;
	}

	//スクロールするとボタンを表示、一定時間経つと隠す処理
	public void ShowScrollBar() {

		float alphaScrool = 0.1f;
		topLinkObject.GetComponent<UIPanel>().alpha = 0;
		topLinkObject.SetActive( true );
		buttonGroupObject.SetActive( true );
		if (!isFirstHomeAccess && isScrollDown||isBottomSpring) {
			buttonGroupObject.GetComponent<UIPanel> ().alpha -= alphaScrool;
			topLinkObject.GetComponent<UIPanel>().alpha -= alphaScrool;
			isShowTopLink = true;

		} else {
			buttonGroupObject.GetComponent<UIPanel> ().alpha += alphaScrool;
			isShowTopLink = false;
		}
		Invoke("StartHideScrollBar", 1f);
		isFirstHomeAccess = false;
	}

	public void StartHideScrollBar() {
		StartCoroutine(CheckIsScroll());
	}

	/// <summary>
	/// Waits up to three seconds and gives up if scrolling or keyword-search scrolling resumes.
	/// Otherwise it hides the scroll UI, but not while the tutorial panel is active.
	/// </summary>
	private IEnumerator CheckIsScroll() {
		float startTime = Time.time;
		float duration = 3;
		while (Time.time - startTime < duration) {
			if (isScroll || isScrollKeywordSearch) {
				yield break;
			}
			yield return 0;
		}
		if (!tutorialPanel.activeSelf) {
			StartCoroutine (HideScrollBar ());
		}
	}
	
	/// <summary>
	/// Cross-fades for 0.3 seconds, 0.1 out and 0.05 in per frame. A footer alpha below 1 fades the
	/// footer out and the top link in, and otherwise the reverse. Afterwards both are set to their
	/// final values: the top link if isShowTopLink or isBottomSpring, which also clears the bounce
	/// flag, or else the footer buttons.
	/// </summary>
	private IEnumerator HideScrollBar()
	{
		float startTime = Time.time;
		float duration = 0.3f;
		float alphaBase = 1f;
		float fadeOutAlpha = 0.1f;
		float fadeInAlpha = 0.05f;
		while (Time.time - startTime < duration) {
			if(buttonGroupObject.GetComponent<UIPanel>().alpha < alphaBase){
				topLinkObject.GetComponent<UIPanel>().alpha += fadeInAlpha;
				buttonGroupObject.GetComponent<UIPanel>().alpha -= fadeOutAlpha;
			}else{
				buttonGroupObject.GetComponent<UIPanel>().alpha += fadeInAlpha;
				topLinkObject.GetComponent<UIPanel>().alpha -= fadeOutAlpha;				
			}
			yield return 0;
		}
		handle.gameObject.SetActive(false);
		//トップリンクボタンを表示
		//IconButtonGroupは非表示
		if (isShowTopLink || isBottomSpring) {
			topLinkObject.GetComponent<UIPanel>().alpha = alphaBase;
			buttonGroupObject.GetComponent<UIPanel>().alpha = 0;
			isBottomSpring = false;
			//表示判定をfalseに戻す
		}else{
			topLinkObject.GetComponent<UIPanel>().alpha = 0;
			buttonGroupObject.GetComponent<UIPanel>().alpha = alphaBase;
		}
	}
	
	//スクロールバーを表示させる場合のポップアップ再配置
	public void ShowButtonGroupAndHideTopLink()
	{
		topLinkObject.SetActive(true);
		buttonGroupObject.SetActive(true);
		isScrollDown = false;
		isBottomSpring = false;
		isShowTopLink = false;
		topLinkObject.GetComponent<UIPanel>().alpha = 0f;
		buttonGroupObject.GetComponent<UIPanel>().alpha = 1f;		
	}

	//スクロールバーを隠した場合のポップアップ再配置
	public void HideButtonGroupAndHideTopLink() {
		topLinkObject.SetActive(false);
		buttonGroupObject.SetActive(false);
		isScrollDown = false;
		isBottomSpring = false;
		isShowTopLink = false;
		topLinkObject.GetComponent<UIPanel>().alpha = 0;
		buttonGroupObject.GetComponent<UIPanel>().alpha = 0;		
	}

	/// <summary>
	/// Sets the footer badge session flags. The challenge badge is on when the server's challenge
	/// start date is newer than the stored checked date (or nothing is stored). It is also on when
	/// roulette spins remain and either no roulette popup flag is stored or the flag is "0" with
	/// the stored roulette date on an earlier calendar day than the server's current day. The free
	/// gacha flag follows the same newer-than-checked rule.
	/// </summary>
	private void SetFooterBadge() {
		if (!string.IsNullOrEmpty (HomeDao.ChallengeStartDate)) {
			challengeStartDate = DateTime.Parse (HomeDao.ChallengeStartDate);
		} else {
			challengeStartDate = null;
		}
		if (VCPermanentData.HasKeyAndNullOrEmptyCheck ("CHALLENGE_START_DATE")) {
			checkedChallengeStartDate = DateTime.Parse (VCPermanentData.GetData ("CHALLENGE_START_DATE"));
		} else {
			checkedChallengeStartDate = null;
		}
		bool footerBadgeFlag = false;
		if (UserDao.RouletteRemainingCount > 0) {
			if (VCPermanentData.HasKeyAndNullOrEmptyCheck ("REWARD_ROULETTE_POPUP_FLAG")) {
				if (VCPermanentData.GetData ("REWARD_ROULETTE_POPUP_FLAG") == "0") {
					DateTime nowDateTime = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds (HomeDao.NowTimeStamp).ToLocalTime ();
					DateTime storedDateTime = DateTime.Parse (VCPermanentData.GetData ("REWARD_ROULETTE_DATE"));
					if (nowDateTime.Date > storedDateTime.Date) {
						footerBadgeFlag = true;
					}
				}
			} else {
				footerBadgeFlag = true;
			}
		}
		if ((challengeStartDate != null && (checkedChallengeStartDate == null || (checkedChallengeStartDate != null && checkedChallengeStartDate < challengeStartDate))) || footerBadgeFlag) {
			SessionData.Set (SessionDataKey.FOOTER_CHALLENGE_BADGE_FLAG, true);
		} else {
			SessionData.Set (SessionDataKey.FOOTER_CHALLENGE_BADGE_FLAG, false);
		}
		// A clear count of 0 leaves whatever count the session already holds.
		if (HomeDao.ChallengeClearCount != 0) {
			SessionData.Set (SessionDataKey.FOOTER_CHALLENGE_CLEAR_COUNT, HomeDao.ChallengeClearCount);
		}

		//無料ガチャ新着
		if (!string.IsNullOrEmpty (HomeDao.FreeGachaStartDate)) {
			freeGachaStartDate = DateTime.Parse (HomeDao.FreeGachaStartDate);
		} else {
			freeGachaStartDate = null;
		}
		if (VCPermanentData.HasKeyAndNullOrEmptyCheck ("FREE_GACHA_START_DATE")) {
			checkedFreeGachaStartDate = DateTime.Parse (VCPermanentData.GetData ("FREE_GACHA_START_DATE"));
		} else {
			checkedFreeGachaStartDate = null;
		}
		// Off when the server has no gacha start date or the stored checked date is the same or
		// later; on otherwise.
		if (freeGachaStartDate == null || (checkedFreeGachaStartDate != null && checkedFreeGachaStartDate >= freeGachaStartDate)) {
			SessionData.Set (SessionDataKey.FOOTER_GACHA_FREE_FLAG, false);
		} else {
			SessionData.Set (SessionDataKey.FOOTER_GACHA_FREE_FLAG, true);
		}

		checkCompelMessage();
	}

	//ボタンバッジ表示判定
	public void checkCompelMessage() {
		//自分の誕生日バッジ用id
		int yourBirthdayId = HomeDao.YourBirthdayId;
		int storedYourBirthdayId;
		if (VCPermanentData.HasKeyAndNullOrEmptyCheck ("MYROOM_YOUR_BIRTHDAY_ID")) {
			storedYourBirthdayId = int.Parse (VCPermanentData.GetData ("MYROOM_YOUR_BIRTHDAY_ID"));
		} else {
			storedYourBirthdayId = 0;
		}
		if (yourBirthdayId != 0 && (storedYourBirthdayId == 0 || yourBirthdayId != storedYourBirthdayId)) {
			SessionData.Set (SessionDataKey.FOOTER_YOUR_BIRTHDAY_MESSAGE_FLAG, true);
		} else {
			SessionData.Set (SessionDataKey.FOOTER_YOUR_BIRTHDAY_MESSAGE_FLAG, false);
		}
		//彼の誕生日バッジ用id
		int hisBirthdayId = HomeDao.HisBirthdayId;
		int storedHisBirthdayId;
		if (VCPermanentData.HasKeyAndNullOrEmptyCheck ("MYROOM_HIS_BIRTHDAY_ID")) {
			storedHisBirthdayId = int.Parse (VCPermanentData.GetData ("MYROOM_HIS_BIRTHDAY_ID"));
		} else {
			storedHisBirthdayId = 0;
		}
		if (hisBirthdayId!= 0 && (storedHisBirthdayId == 0 || hisBirthdayId != storedHisBirthdayId)) {
			SessionData.Set (SessionDataKey.FOOTER_HIS_BIRTHDAY_MESSAGE_FLAG, true);
		} else {
			SessionData.Set (SessionDataKey.FOOTER_HIS_BIRTHDAY_MESSAGE_FLAG, false);
		}
	}

	/// <summary>
	/// Rebuilds whichever free, new or feature tab is currently active, checked in that order.
	/// FindObjectOfType only finds active objects. Resetting nowSelectTab to DEFAULT lets
	/// ChangeTab's same-tab guard pass. Search and ranking keep their instances because their flags
	/// are not cleared.
	/// </summary>
	public void ResetHomeTab() {
		FreeTabContainer freeTabContainer = FindObjectOfType<FreeTabContainer>();
		NewTabController newTabController = FindObjectOfType<NewTabController>();
		FeatureTabContainer featureTabContainer = FindObjectOfType<FeatureTabContainer>();
		isFreeTabDisplay =false;
		isNewTabDisplay =false;
		isFeatureTabDisplay =false;
		nowSelectTab = TAB.DEFAULT;
		if (freeTabContainer != null) {
			DestroyTab();
			StartCoroutine(ChangeTab(TAB.FREE));
		}else if(newTabController != null){
			DestroyTab();
			StartCoroutine(ChangeTab(TAB.NEW));
		}else if(featureTabContainer != null){
			DestroyTab();
			StartCoroutine(ChangeTab(TAB.FEATURE));
		}
	}

	/// <summary>
	/// Destroys the instantiated tab prefabs under the free, new and feature containers. The
	/// objects go away at the end of the frame, after ChangeTab has already added their
	/// replacements.
	/// </summary>
	private void DestroyTab(){
		foreach (Transform child in freeContainer.transform) {
			Destroy(child.gameObject);
		}
		foreach (Transform child in newContainer.transform) {
			Destroy(child.gameObject);
		}
		foreach (Transform child in featureContainer.transform) {
			Destroy(child.gameObject);
		}
	}
	//タブを中央寄せにするための場所調整
	private void SetTabPosition(){
		//タブを中央寄せにするための場所調整
		searchTab.transform.localPosition = new Vector2(-180,searchTab.transform.localPosition.y);
		searchTab.transform.Find("Icon").localPosition = new Vector2(-40,searchTab.transform.Find("Icon").localPosition.y);
		freeTab.transform.localPosition = new Vector2(-86,freeTab.transform.localPosition.y);
		freeTab.transform.Find("Icon").localPosition = new Vector2(-31,freeTab.transform.Find("Icon").localPosition.y);
		newTab.transform.localPosition = new Vector2(8,newTab.transform.localPosition.y);
		newTab.transform.Find("Icon").localPosition = new Vector2(-30,newTab.transform.Find("Icon").localPosition.y);
		featureTab.transform.localPosition = new Vector2(106,featureTab.transform.localPosition.y);
		featureTab.transform.Find("Icon").localPosition = new Vector2(-50,featureTab.transform.Find("Icon").localPosition.y);
		rankingTab.transform.localPosition = new Vector2(205,rankingTab.transform.localPosition.y);
		rankingTab.transform.Find("Icon").localPosition = new Vector2(-30,rankingTab.transform.Find("Icon").localPosition.y);
	}
}
