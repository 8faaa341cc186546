/*
 * Drives the shop popup, which has two main views. The shop view has subscription, point, heart
 * and unlimited-ticket product tabs, and the history view has four matching history tabs. Awake
 * caches child objects by fixed paths, picks the starting view from SessionData, and starts
 * ShowTask. ShowTask first loads the shop API and store prices, then the history DAOs, and only
 * then reveals a menu. Containers are built lazily by the Create* methods behind isCreated* flags.
 * Purchases go through VCPurchase.StartPurchase into CheckPurchaseResult, which refreshes the
 * header and rebuilds the affected container. Update advances server-seeded clocks each frame for
 * the countdown labels.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using SolteDor;
using System.Linq;

/// <summary>
/// Every child reference is fetched through transform.Find with a hard-coded hierarchy path. Moving
/// or renaming a child in the prefab therefore surfaces as a null reference at the first call that
/// uses that path.
/// </summary>
public class ShopPopup : MonoBehaviour
{
	/// <summary>
	/// 購入リクエスト用「価格」データキー。
	/// </summary>
	private const string PARAM_KEY_PF_PRICE = "pf_price";

	public Color TabLabelEnable;
	public Color TabLabelDisable;

	/// <summary>
	/// Matched against UnlimitedTicketHistoryDto.Type when the history rows are built. Both cases
	/// fill the same three labels, so any other type value leaves a cloned row showing the
	/// template's text.
	/// </summary>
	private enum UnlimitedTicketType
	{
		Purchase = 1,	// 課金
		Free = 2,	// 無料
	}

	private const int TYPE_ADD = 0;
	private const int TYPE_USE = 1;

	/// <summary>
	/// Compared with PointHistoryDto.Data in CreateHistoryContainer. DATA_FREE_POINT makes an add
	/// row show only the free points; every other value shows charge plus free.
	/// </summary>
	private const int DATA_FREE_POINT = 0;
	private const int DATA_PURCHASE = 1;
	private const int DATA_MONTHLY = 2;
	private const int DATA_EXTRA_MONTHLY = 3;

	/// <summary>
	/// This value is what SessionData stores under SHOP_POPUP_TAB. Values 0 to 3 are shop tabs and
	/// 4 to 7 are history tabs. Awake opens the history view only for HISTORY. ShowShopMenu and
	/// ShowHistoryMenu each map any value outside their own range to POINT or HISTORY.
	/// </summary>
	public enum TAB {
		SUBSCRIBE			= 0,
		POINT				= 1,
		HEART				= 2,
		UNLIMITED_TICKET	= 3,
		SUBSCRIBE_HISTORY	= 4,
		HISTORY				= 5,
		HEART_HISTORY		= 6,
		UNLIMITED_HISTORY	= 7,
	};
	/// <summary>
	/// SetChangeTab mirrors this into NOW_TAB as 0 for the shop and 1 for history, because the
	/// startup coroutines read NOW_TAB rather than this enum.
	/// </summary>
	public enum MAIN_TAB {
		SHOP			= 0,
		HISTORY			= 1,
	};

	/// <summary>
	/// mMonthTotalPayment starts from the shop API's month_total_payment and grows by the integer
	/// price of each purchase that returns NORMAL. mMonthPaymentLimit is set only by the age
	/// buttons. Both are used only to format the parent-confirmation message.
	/// </summary>
	private int mMonthTotalPayment;
	private int mMonthPaymentLimit;
	/// <summary>
	/// These are local positions the shop tab bar jumps or tweens to. Only x differs, so the bar
	/// slides horizontally under the selected tab label.
	/// </summary>
	private Vector3 mTabTweenPositionSubscribe = new Vector3( -164f, -25, 0 );
	private Vector3 mTabTweenPositionPoint = new Vector3( -60f, -25, 0 );
	private Vector3 mTabTweenPositionHeart = new Vector3( 60f, -25, 0 );
	private Vector3 mTabTweenPositionUnlimitedTicket = new Vector3( 170f, -25, 0 );

	private GameObject mSubscribeContainer;
	private GameObject mPointContainer;
	private GameObject mHeartContainer;
	private GameObject mUnlimitedTicketContainer;
	private Transform mShopTabBar;
	private Transform mShopTab;
	private TweenPosition mShopTabBarTween;

	//計算機対応＆ログ用
	private System.Collections.IList mSubscribeItemList;
	/// <summary>
	/// Each list is a MiniJson list whose elements are read as Dictionary&lt;string, object&gt;.
	/// GetShopInfo replaces all four on every call, so rows built earlier keep the product ids they
	/// were created with.
	/// </summary>
	private System.Collections.IList mPointItemList;
	private System.Collections.IList mHeartItemList;
	private System.Collections.IList mUnlimitedTicketItemList;

	//GetProductの情報を格納する変数。
	private Dictionary<string, object> mProductMap = new Dictionary<string, object>();

	/// <summary>
	/// While true, ChangeTab shows the first container without the slide and fade-out. This also
	/// stops the default mNowShopTab (SUBSCRIBE) from looking like the current tab on the first
	/// switch.
	/// </summary>
	private bool isShopFirst = true;

	/// <summary>
	/// Each flag is set by its Create* method so a container is populated once. The Update*Grid
	/// coroutines clear it to force a rebuild, and the Update* entry points return early until it
	/// is set.
	/// </summary>
	private bool isCreatedSubscribe = false;
	private bool isCreatedPoint = false;
	private bool isCreatedHeart = false;
	private bool isCreatedUnlimitedTicket = false;

	/// <summary>
	/// tutorialStep is advanced by OnTapUnlimitedTicketTutorialBackground.
	/// unlimitedTicketTutorialStep is advanced by OntapTutorialBackground. Each starts at 0 and
	/// selects the first-tap branch of its handler.
	/// </summary>
	private int tutorialStep = 0;
	private int unlimitedTicketTutorialStep = 0;

	//タブバー
	private UILabel mSubscribeTabLabel;
	/// <summary>
	/// Label, TweenColor and UIEventTrigger for each shop tab come from the same child object. The
	/// tween colors the selected tab and the trigger carries the click handler added by
	/// SetTabEvent.
	/// </summary>
	private UILabel mPointTabLabel;
	private UILabel mHeartTabLabel;
	private UILabel mUnlimitedTicketTabLabel;

	private TweenColor mSubscribeTabTween;
	private TweenColor mPointTabTween;
	private TweenColor mHeartTabTween;
	private TweenColor mUnlimitedTicketTabTween;

	private UIEventTrigger mSubscribeTabEvent;
	private UIEventTrigger mPointTabEvent;
	private UIEventTrigger mHeartTabEvent;
	private UIEventTrigger mUnlimitedTicketTabEvent;

	//ヘッダー
	private UILabel mTotalPoint;     //合計ゴールド
	private UILabel mFreePoint;      //無料ゴールド
	private UILabel mCoase;          //コース情報
	private UILabel mHeartPoint;     //ハート
	private UILabel mFreeStory;      //会員チケット数
	private UILabel mFreeHeart;      //無料ハート
	private UILabel mUnlimitedTicket;//歳盤チケット
	private UILabel mRemainingTime;
	private UILabel mInvalidLabel;
	private UILabel mSubscriptionEndDateLabel;

	/// <summary>
	/// Holds the enum default (SUBSCRIBE) until the first ChangeTab finishes. Because of that,
	/// isShopFirst, not this value, decides whether a fade-out is needed.
	/// </summary>
	private ShopPopup.TAB mNowShopTab;
	/// <summary>
	/// Shared by ChangeTab and ChangeHistoryTab. A shop switch and a history switch therefore
	/// cannot animate at the same time, and a click during an animation is dropped rather than
	/// queued.
	/// </summary>
	private bool isChanging;

	/// <summary>
	/// Set on the first close so repeated taps during the close do not call ClosePopup again for
	/// another popup.
	/// </summary>
	private bool isClose;
	private Transform mShopScroll;
	private UIPanel mShopScrollPanel;
	private UIScrollView mShopScrollView;
	private Transform mAgeVerify;
	private Transform mShopMenu;
	private Transform mCloseButton;
	private TweenAlpha mAgeVerifyTween;
	private TweenAlpha mShopMenuTween;

	/// <summary>
	/// The tab-level sale badges are recalculated by SetSaleIcon and SetHeartSaleIcon after every
	/// shop API fetch.
	/// </summary>
	private GameObject mTabSaleIcon; // ゴールドタブのセールアイコン
	private GameObject mTabHeartSaleIcon; // ハートタブのセールアイコン

	/// <summary>
	/// Each dictionary maps product_id to the row object built for it. Dictionary.Add throws on a
	/// repeated product_id within one build. UpdatePointGrid and UpdateHeartGrid destroy every
	/// value before the dictionary is recreated.
	/// </summary>
	private Dictionary<string, GameObject> mPointCreateContainer;
	private Dictionary<string, GameObject> mHeartCreateContainer;

	/// <summary>
	/// Records where the row templates lived inside the container before being parked. Create* puts
	/// an inactive template back under this parent and activates it so the copies start active.
	/// </summary>
	private Transform pointItemObejctParent;
	private Transform heartItemObejctParent;

	/// <summary>
	/// Set to the popup root once a container has been built. When isRedaw is true, the templates
	/// are looked up here, because CreatePointContainer and CreateHeartContainer move them out of
	/// the container.
	/// </summary>
	private Transform pointItemChangeParent;
	private Transform heartItemChangeParent;
	
	/// <summary>
	/// Set to true only for the duration of a rebuild inside UpdatePointGrid or UpdateHeartGrid.
	/// The next Create* call then finds its templates under the popup root instead of inside the
	/// container.
	/// </summary>
	private bool isRedaw = false;
	/// <summary>
	/// Ensures nowLimitedItemTime is seeded from the server time of the first limited item built,
	/// and not reset by later items or rebuilds.
	/// </summary>
	private bool insertNowTimeFlag;

	/// <summary>
	/// Filled by SetSaleItemMap, keyed by the ShopPt-formatted product name. A later item with the
	/// same formatted name replaces an earlier one.
	/// </summary>
	private Dictionary<string, Dictionary<string, object>> mSaleItemMap = new Dictionary<string, Dictionary<string, object>>();

	/// <summary>
	/// Maps product_id to whether that limited item's countdown is still running.
	/// LimitedItemCountDown flips an entry to false once its time has passed, and it is never set
	/// back to true except by rebuilding that row.
	/// </summary>
	private Dictionary<string, bool> isLimitedItemCount = new Dictionary<string, bool>();
	/// <summary>
	/// Points at either the point or the heart list, chosen by ChangeTab, or is null on the
	/// subscription and ticket tabs. This means only the visible product type counts down.
	/// </summary>
	private Dictionary<string, Dictionary<string, object>> uLimitedItemList = new Dictionary<string, Dictionary<string, object>>();
	/// <summary>
	/// Each entry maps product_id to a small dictionary. Its "limit_time" key holds the raw
	/// end-time string and its "label" key holds the UILabel that LimitedItemCountDown rewrites
	/// every frame.
	/// </summary>
	private Dictionary<string, Dictionary<string, object>> uLimitedItemPointList = new Dictionary<string, Dictionary<string, object>>();
	private Dictionary<string, Dictionary<string, object>> uLimitedItemHeartList = new Dictionary<string, Dictionary<string, object>>();
	/// <summary>
	/// Server-supplied clock for limited items. It is advanced by Time.deltaTime each frame, so
	/// countdowns follow the server's notion of now rather than the device clock.
	/// </summary>
	private DateTime nowLimitedItemTime = new DateTime();
	private string mBeginerHelpUrl = string.Empty;
	private string mSubscribeHelpUrl = string.Empty;
	private string mTorihikiHouUrl = string.Empty;
	private string mKessaiHouUrl = string.Empty;
	private string mUnlimitedTicketHelpUrl = string.Empty;
	private string mUnlimitedTicketNoItemName = string.Empty;
	private string uUnlimitedTicketTime = string.Empty;
	private string uNowTime = string.Empty;
	private string mSubscriptionStartDate = string.Empty;
	private string mSubscriptionEndDate = string.Empty;
	private string mPointHelpUrl = string.Empty;
	private string mHeartHelpUrl = string.Empty;
	private string mHowToSubscribeUrl = string.Empty;
	private string shopPlanInfoImgUrl;
	private Transform changeShopHistoryTab;
	/// <summary>
	/// Read from invalid_member_ticket when the key is present. A value above zero shows the member
	/// ticket caution line; zero hides it and recenters the ticket count.
	/// </summary>
	private int invalidMemberStoryTicketNum;
	private string mBonusItemUrl = string.Empty;
	/// <summary>
	/// Both start as default DateTime values. Once Update has added a frame's deltaTime to nowTime,
	/// limitTime minus nowTime is negative, so the header shows the no-ticket text until
	/// SetUnlimitedTicket seeds real times.
	/// </summary>
	private DateTime limitTime = new DateTime ();
	private DateTime nowTime = new DateTime ();
	private TimeSpan diffTime = new TimeSpan ();

	//背景
	private Transform mHistoryScroll;
	/// <summary>
	/// The history view has its own scroll panel and tab bar, and the shop/history header tab swaps
	/// which set is active.
	/// </summary>
	private UIPanel mHistoryScrollPanel;
	private UIScrollView mHistoryScrollView;
	
	//ヘッダー
	private TweenAlpha mHistoryMenuTween;

	//コンテナ
	private GameObject mPointHistoryContainer;
	/// <summary>
	/// History containers are rebuilt on every switch to their tab (see ChangeHistoryTab), unlike
	/// the shop containers.
	/// </summary>
	private GameObject mSubscribeHistoryContainer;
	private GameObject mHeartHistoryContainer;
	private GameObject mUnlimitedTicketHistoryContainer;

	//タブバー
	private Transform mHistoryTabBar;
	/// <summary>
	/// History tab bar positions and tab tweens mirror the shop set; the same TweenPosition is
	/// retargeted on each switch.
	/// </summary>
	private Transform mHistoryTab;
	private TweenPosition mHistoryTabBarTween;

	/// <summary>
	/// ChangeHistoryTab clears each of these flags immediately before calling its builder. In
	/// practice they only stop a second build within the same switch.
	/// </summary>
	private bool isCreatedSubscribeHistory = false;
	private bool isCreatedHistory = false;
	private bool isCreatedHeartHistory = false;
	private bool isCreatedUnlimitedTicketHistory = false;

	//タブバー
	private UILabel mSubscribeHistoryTabLabel;
	/// <summary>
	/// Label, tween and trigger for each history tab share one child, as on the shop tab bar.
	/// </summary>
	private UILabel mHistoryTabLabel;
	private UILabel mHeartHistoryTabLabel;
	private UILabel mUnlimitedTicketHistoryTabLabel;
	
	/// <summary>
	/// PlayForward marks a history tab as selected and PlayReverse deselects it, paired inside
	/// ChangeHistoryTab.
	/// </summary>
	private TweenColor mSubscribeHistoryTabTween;
	private TweenColor mHistoryTabTween;
	private TweenColor mHeartHistoryTabTween;
	private TweenColor mUnlimitedTicketHistoryTabTween;

	/// <summary>
	/// SetHistoryTabEvent wires these to the On*HistoryButton handlers once during ShowHistoryTask.
	/// </summary>
	private UIEventTrigger mSubscribeHistoryTabEvent;
	private UIEventTrigger mPointHistoryTabEvent;
	private UIEventTrigger mHeartHistoryTabEvent;
	private UIEventTrigger mUnlimitedTicketHistoryTabEvent;

	//タブバーの移動先
	private Vector3 mTabTweenPositionSubscribeHistory = new Vector3( -164f, -25, 0 );
	/// <summary>
	/// The unlimited-ticket history position is 164 while the shop ticket tab uses 170, so the two
	/// bars do not share one table.
	/// </summary>
	private Vector3 mTabTweenPositionHistory = new Vector3( -60f, -25, 0 );
	private Vector3  mTabTweenPositionHeartHistory  = new Vector3( 60f, -25, 0 );
	private Vector3  mTabTweenPositionUnlimitedTicketHistory  = new Vector3( 164f, -25, 0 );

	/// <summary>
	/// Starts at the enum default (SUBSCRIBE). That equals SUBSCRIBE_HISTORY's tab only by name, so
	/// the isHistoryFirst path keeps it from being used as the tab to fade out.
	/// </summary>
	private ShopPopup.TAB mNowHistoryTab;
	
	//履歴関連
	private const int DISPLAY_LIMIT_COUNT = 9;
	/// <summary>
	/// While true, ChangeHistoryTab skips the fade-out of a previous container and jumps the bar
	/// into place.
	/// </summary>
	private bool isHistoryFirst = true;

	/// <summary>
	/// These ensure ShowShopMenu or ShowHistoryMenu runs at most once from the OnShopTab or
	/// OnHistoryTab handlers, so repeated header-tab taps only toggle visibility.
	/// </summary>
	private bool firstShopDisplay;
	/// <summary>
	/// Set by OnHistoryTab before its first ShowHistoryMenu call.
	/// </summary>
	private bool firstHisotryDisplay;
	/// <summary>
	/// 0 means the shop view and 1 means history. ShowShopTask and ShowHistoryTask read it after
	/// their data loads to decide which menu to reveal and where to show the close button.
	/// </summary>
	private int NOW_TAB;
	/// <summary>
	/// Set by SetBonusItemLabel whenever a row shows a bonus item. SetBonusItemNote reads and
	/// resets it after each container's last item.
	/// </summary>
	private bool bonusItemNoteFlag;
	/// <summary>
	/// isSubscribeTextureLoaded is set by the plan image callback in CreateSubscribeContainer.
	/// isResizeSubscribeTexture makes the resize in SetSubscribeTexture run only once per popup.
	/// </summary>
	private bool isSubscribeTextureLoaded;
	private bool isResizeSubscribeTexture;
	/// <summary>
	/// Guards CloseAgeVerify so the three age buttons cannot close the panel twice.
	/// </summary>
	private bool isShowAgeVerify;
	/// <summary>
	/// Each flag is raised at the start of its OnTap* handler. It is cleared on an unknown product
	/// id or a non-retry result. CheckPurchased yields one frame while a flag is up.
	/// </summary>
	private bool isBuyPointProcess;
	private bool isBuyHeartProcess;
	private bool isBuyUnlimitedTicketProcess;

	/// <summary>
	/// Static, so any value set here would be shared by every ShopPopup instance.
	/// </summary>
	private static System.Action OnAddPointFinish;
	private static System.Action OnAddHeartFinish;
	private static System.Action OnAddUnlimitedTicketFinish;

	/// <summary>
	/// Runs before any data exists. The age panel, shop menu and close button are hidden so nothing
	/// appears until ShowShopTask or ShowHistoryTask has loaded its data.
	/// </summary>
	void Awake()
	{
		// These three are looked up first because Awake immediately disables them. Every later
		// reveal goes through ShowShopMenu, ShowHistoryMenu or ShowAgeVerify.
		mAgeVerify = transform.Find("AgeVerify");
		mShopMenu = transform.Find( "ShopMenu" );
		mCloseButton = transform.Find("CloseButton");
		mAgeVerify.gameObject.SetActive( false );
		mShopMenu.gameObject.SetActive( false );
		mCloseButton.gameObject.SetActive( false );

		mShopScroll = transform.Find("ShopMenu/ShopScroll");
		mShopScroll.gameObject.SetActive (true);
		mShopScrollPanel = mShopScroll.GetComponent<UIPanel> ();
		mShopScrollView = mShopScroll.GetComponent<UIScrollView> ();
		mSubscribeContainer = transform.Find( "ShopMenu/ShopScroll/SubscribeContainer" ).gameObject;
		mPointContainer = transform.Find( "ShopMenu/ShopScroll/PointContainer" ).gameObject;
		mHeartContainer = transform.Find( "ShopMenu/ShopScroll/HeartContainer" ).gameObject;
		mUnlimitedTicketContainer = transform.Find( "ShopMenu/ShopScroll/TicketContainer" ).gameObject;
		mSubscribeContainer.SetActive( false );
		mPointContainer.SetActive( false );
		mHeartContainer.SetActive( false );
		mUnlimitedTicketContainer.SetActive( false );

		mShopTab = transform.Find( "ShopMenu/TabPanel/ShopTab" );
		mShopTab.gameObject.SetActive( true );
		mShopTabBar = transform.Find( "ShopMenu/TabPanel/ShopTab/TabBar" );
		mShopTabBarTween = mShopTabBar.GetComponent<TweenPosition>();

		mSubscribeTabTween = transform.Find("ShopMenu/TabPanel/ShopTab/SubscribeTab").GetComponent<TweenColor>();
		mSubscribeTabLabel = transform.Find("ShopMenu/TabPanel/ShopTab/SubscribeTab").GetComponent<UILabel>();
		mSubscribeTabLabel.text = Message.ShopTabSubscrive;
		mSubscribeTabEvent = transform.Find("ShopMenu/TabPanel/ShopTab/SubscribeTab").GetComponent<UIEventTrigger>();

		mPointTabTween = transform.Find("ShopMenu/TabPanel/ShopTab/PointTab").GetComponent<TweenColor>();
		mPointTabLabel = transform.Find("ShopMenu/TabPanel/ShopTab/PointTab").GetComponent<UILabel>();
		mPointTabLabel.text = Message.ShopTabPoint;
		mPointTabEvent = transform.Find("ShopMenu/TabPanel/ShopTab/PointTab").GetComponent<UIEventTrigger>();

		mHeartTabTween = transform.Find("ShopMenu/TabPanel/ShopTab/HeartTab").GetComponent<TweenColor>();
		mHeartTabLabel = transform.Find("ShopMenu/TabPanel/ShopTab/HeartTab").GetComponent<UILabel>();
		mHeartTabLabel.text = Message.ShopTabHeart;
		mHeartTabEvent = transform.Find("ShopMenu/TabPanel/ShopTab/HeartTab").GetComponent<UIEventTrigger>();

		mUnlimitedTicketTabTween = transform.Find("ShopMenu/TabPanel/ShopTab/UnlimitedTicketTab").GetComponent<TweenColor>();
		mUnlimitedTicketTabLabel = transform.Find("ShopMenu/TabPanel/ShopTab/UnlimitedTicketTab").GetComponent<UILabel>();
		mUnlimitedTicketTabLabel.text = Message.ShopTabUnlimitedTicket;
		mUnlimitedTicketTabEvent = transform.Find("ShopMenu/TabPanel/ShopTab/UnlimitedTicketTab").GetComponent<UIEventTrigger>();

		changeShopHistoryTab = transform.Find ("ShopMenu/Header/Tab").transform;
		mTabSaleIcon = transform.Find( "ShopMenu/TabPanel/ShopTab/Sale" ).gameObject;
		mTabHeartSaleIcon = transform.Find( "ShopMenu/TabPanel/ShopTab/HeartSale" ).gameObject;

		mTotalPoint = transform.Find("ShopMenu/PointLabel").GetComponent<UILabel>();
		mFreePoint = transform.Find("ShopMenu/FreePointLabel").GetComponent<UILabel>();
		mCoase = transform.Find("ShopMenu/SubscribeLabel").GetComponent<UILabel>();
		mHeartPoint = transform.Find("ShopMenu/HeartLabel").GetComponent<UILabel>();
		mFreeStory = transform.Find("ShopMenu/FreeStoryLabel").GetComponent<UILabel>();
		mFreeHeart = transform.Find("ShopMenu/FreeHeartLabel").GetComponent<UILabel>();
		mUnlimitedTicket = transform.Find("ShopMenu/UnlimitedTicketLabel").GetComponent<UILabel>();
		mRemainingTime = transform.Find("ShopMenu/RemainingTime").GetComponent<UILabel>();
		mUnlimitedTicket.text = Message.ShopHeaderNoUnlimitedTicket;
		mInvalidLabel = transform.Find("ShopMenu/InvalidLabel").GetComponent<UILabel>();
		mSubscriptionEndDateLabel = transform.Find("ShopMenu/EndDetailLabel").GetComponent<UILabel>();

		//履歴データ
		mHistoryScroll = transform.Find("ShopMenu/HistoryScroll");
		mHistoryScroll.gameObject.SetActive (true);
		mHistoryScrollPanel = mHistoryScroll.GetComponent<UIPanel> ();
		mHistoryScrollView = mHistoryScroll.GetComponent<UIScrollView> ();
		mSubscribeHistoryContainer = transform.Find("ShopMenu/HistoryScroll/SubscribeHistoryContainer").gameObject;
		mPointHistoryContainer = transform.Find("ShopMenu/HistoryScroll/PointHistoryContainer").gameObject;
		mHeartHistoryContainer = transform.Find("ShopMenu/HistoryScroll/HeartHistoryContainer").gameObject;
		mUnlimitedTicketHistoryContainer = transform.Find("ShopMenu/HistoryScroll/UnlimitedTicketHistoryContainer").gameObject;
		mSubscribeHistoryContainer.SetActive(false);
		mPointHistoryContainer.SetActive(false);
		mHeartHistoryContainer.SetActive(false);
		mUnlimitedTicketHistoryContainer.SetActive(false);

		//タブバー
		mHistoryTab = transform.Find("ShopMenu/TabPanel/HistoryTab");
		mHistoryTab.gameObject.SetActive(true);
		mHistoryTabBar = transform.Find("ShopMenu/TabPanel/HistoryTab/TabBar");
		mHistoryTabBarTween = mHistoryTabBar.GetComponent<TweenPosition>();

		mSubscribeHistoryTabTween = transform.Find("ShopMenu/TabPanel/HistoryTab/SubscribeHistoryTab").GetComponent<TweenColor>();
		mSubscribeHistoryTabLabel = transform.Find("ShopMenu/TabPanel/HistoryTab/SubscribeHistoryTab").GetComponent<UILabel>();
		mSubscribeHistoryTabLabel.text = Message.ShopTabSubscribeHistory;
		mSubscribeHistoryTabEvent = transform.Find("ShopMenu/TabPanel/HistoryTab/SubscribeHistoryTab").GetComponent<UIEventTrigger>();

		mHistoryTabTween = transform.Find("ShopMenu/TabPanel/HistoryTab/PointHistoryTab").GetComponent<TweenColor>();
		mHistoryTabLabel = transform.Find("ShopMenu/TabPanel/HistoryTab/PointHistoryTab").GetComponent<UILabel>();
		mHistoryTabLabel.text = Message.ShopTabHistory;
		mPointHistoryTabEvent = transform.Find("ShopMenu/TabPanel/HistoryTab/PointHistoryTab").GetComponent<UIEventTrigger>();

		mHeartHistoryTabTween = transform.Find("ShopMenu/TabPanel/HistoryTab/HeartHistoryTab").GetComponent<TweenColor>();
		mHeartHistoryTabLabel = transform.Find("ShopMenu/TabPanel/HistoryTab/HeartHistoryTab").GetComponent<UILabel>();
		mHeartHistoryTabLabel.text = Message.ShopTabHeartHistory;
		mHeartHistoryTabEvent = transform.Find("ShopMenu/TabPanel/HistoryTab/HeartHistoryTab").GetComponent<UIEventTrigger>();

		mUnlimitedTicketHistoryTabTween = transform.Find("ShopMenu/TabPanel/HistoryTab/UnlimitedTicketHistoryTab").GetComponent<TweenColor>();
		mUnlimitedTicketHistoryTabLabel = transform.Find("ShopMenu/TabPanel/HistoryTab/UnlimitedTicketHistoryTab").GetComponent<UILabel>();
		mUnlimitedTicketHistoryTabLabel.text = Message.ShopTabUnlimitedTicketHistory;
		mUnlimitedTicketHistoryTabEvent = transform.Find("ShopMenu/TabPanel/HistoryTab/UnlimitedTicketHistoryTab").GetComponent<UIEventTrigger>();

		// 歳盤チケット有効無効のセット
        SetUnlimitedTicket();

		// Defaults to POINT when nothing was stored. Only HISTORY opens the history view; every
		// other stored value, including HEART_HISTORY and the other history tabs, opens the shop.
		ShopPopup.TAB nextTab = SessionData.Get<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.POINT);

		//-----初期画面
		StartCoroutine(ShowTask());

		//どちらの画面から来たか？
		if (nextTab != ShopPopup.TAB.HISTORY)
		{
			// ShowShopTask and ShowHistoryTask read NOW_TAB only after their awaited data loads,
			// by which time this branch has set it. SetChangeTab assigns the same value again.
			this.NOW_TAB = 0;
			SetChangeTab (MAIN_TAB.SHOP);
			mHistoryScroll.gameObject.SetActive(false);
			mHistoryTab.gameObject.SetActive(false);
			mShopScroll.gameObject.SetActive(true);
			mShopTab.gameObject.SetActive(true);
		}
		else if (nextTab == ShopPopup.TAB.HISTORY)
		{
			// Hiding the shop scroll and tab here keeps the shop objects invisible while
			// ShowShopTask still builds the shop behind the history view.
			this.NOW_TAB = 1;
			SetChangeTab (MAIN_TAB.HISTORY);
			mShopScroll.gameObject.SetActive(false);
			mShopTab.gameObject.SetActive(false);
			mHistoryScroll.gameObject.SetActive(true);
			mHistoryTab.gameObject.SetActive(true);
		}

		// Cleared while the popup is open and set back to 1 in OnCloseButton. Other code reading
		// NO_POPUP_WEBVIW sees the popup's open state.
		SessionData.Set<int> (SessionDataKey.NO_POPUP_WEBVIW, 0);

		// Logs the popup view with the current scene name from SessionData. The coroutine runs
		// independently of ShowTask.
		StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.PopupView,
		                                         SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), 
		                                         typeof(ShopPopup).ToString()));
	}
	
	/// <summary>
	/// The history loads start only after the whole shop setup finishes, so on slow networks the
	/// history view appears later than the shop.
	/// </summary>
	IEnumerator ShowTask()
	{
		// ShowShopTask must run first because it builds the header and the header tab events that
		// both views share.
		yield return StartCoroutine( ShowShopTask() );
		yield return StartCoroutine( ShowHistoryTask() );

	}
	
	/// <summary>
	/// Three per-frame jobs: a one-shot resize of the subscription info block, the header ticket
	/// countdown, and the limited-item countdowns on the visible tab.
	/// </summary>
	public void Update()
	{
		// サブスクライブテクスチャのサイズ出し
		SetSubscribeTexture();
		// Both countdowns advance their own server-seeded clocks by Time.deltaTime, so a paused or
		// backgrounded app falls behind real time until the clocks are reseeded.
		UnlimitedTicketCountDown();
		IsLimitedItemCountDown();
	}

	/// <summary>
	/// ポップアップヘッダー所持ポイント表示設定
	/// </summary>
	private void SetPopupHeaderPoint()
	{
		//もちポ
		mTotalPoint.text = string.Format(Message.ShopPt, UserDao.TotalPoint);
		// Rebuilds every header label from UserDao. It runs after the initial load, after each
		// purchase result and after a restore, and finishes by asking the subscription container
		// to refetch shop data so member details update too.
		mHeartPoint.text = UserDao.Heart + Message.HeartUnit;

		// The invalid-date label is hidden here, while the free story and end-date labels are
		// pinned to fixed y positions in the header layout.
		if (mInvalidLabel != null)
		{
			mInvalidLabel.gameObject.SetActive(false);
		}
		mFreeStory.transform.localPosition = new Vector2(6, 228);
		mSubscriptionEndDateLabel.transform.localPosition = new Vector2(mSubscriptionEndDateLabel.transform.localPosition.x, 212);

		//無料ポイント有効期限
		if (UserDao.FreePointInvalidDate.Length > 0)
		{
			// When an expiry date exists, the free-point line is the free amount, then the expiry
			// caption, the date text as given, a space and the expiring amount formatted with
			// ShopPt.
			mFreePoint.text = string.Format(Message.ShopHeaderFree, UserDao.FreePoint)
				+ Message.ShopHeaderInvalidDate
				+ UserDao.FreePointInvalidDate
					+ " "+ string.Format(Message.ShopPt, UserDao.FreePointInvalidCount);
		}
		else
		{
			// An empty FreePointInvalidDate means nothing is expiring, so only the free amount is
			// shown.
			mFreePoint.text = string.Format(Message.ShopHeaderFree, UserDao.FreePoint);
		}

		//無料ハート有効期限
		if (UserDao.FreeHeartInvalidDate.Length > 0)
		{
			// Same layout for hearts, except the expiring count is followed by HeartUnit instead
			// of going through a format string.
			mFreeHeart.text = string.Format(Message.ShopHeaderHeartFree, UserDao.FreeHeart)
				+ Message.ShopHeaderInvalidDate
				+ UserDao.FreeHeartInvalidDate
					+ " "+ UserDao.FreeHeartInvalidCount + Message.HeartUnit;
		}
		else
		{
			mFreeHeart.text = string.Format(Message.ShopHeaderHeartFree, UserDao.FreeHeart);
		}

		// SubscriptionContinuedMonths above zero is the member test used throughout this class;
		// zero or less shows the non-member course text and blanks the ticket count.
		if (0 < UserDao.SubscriptionContinuedMonths) {
			//支援
			mCoase.text = Message.ShopHeaderSubscribe;
			//会員チケット数
			mFreeStory.text = string.Format (Message.ShopHeaderSubscribeStory, UserDao.MemberStoryTicket);
		} else {
			//非支援
			mCoase.text = Message.ShopHeaderSubscribeNone;
			mFreeStory.text = string.Empty;
		}

		//疑似限界予告チケット
		if (UserDao.UnlimitedTicketInfo != null)
		{
			// SetUnlimitedTicket then either reseeds the countdown clocks (status 1) or overwrites
			// these labels with the no-ticket text.
			mUnlimitedTicket.text = Message.ShopHeaderUnlimitedTicket;
			SetUnlimitedTicket();
		}

		// A value from the shop API that does not parse as a date leaves the previous label text
		// unchanged rather than clearing it.
		if (!string.IsNullOrEmpty(mSubscriptionEndDate))
		{
			DateTime subscriptionEndDate;
			if(DateTime.TryParse(mSubscriptionEndDate, out subscriptionEndDate))
			{
				mSubscriptionEndDateLabel.text = string.Format(Message.ShopSubscribeEndDate, subscriptionEndDate.ToString("yy/MM/dd"));
			}
		}
		else
		{
			// An empty end date from the shop API clears the label.
			mSubscriptionEndDateLabel.text = string.Empty;
		}

		// HeaderFooterPanel is found by object name on every call, so the popup assumes that panel
		// exists in the active scene.
		GameObject.Find("HeaderFooterPanel").GetComponent<HeaderFooterPanel>().SetUnlimitedTicket();

		// 会員の特典周りが反映されるように、契約タブ開ける前にいじっといた方がよさそう
        UpdateSubscribeContainer();
	}

	/// <summary>
	/// Closing marks NO_POPUP_WEBVIW as 1, then lets the footer panel show its own ticket tutorial.
	/// </summary>
	public void OnCloseButton()
	{
		if (isClose) {
			return;
		}

		SessionData.Set<int> (SessionDataKey.NO_POPUP_WEBVIW, 1);

		CommonPopupManager.ClosePopup();
		isClose = true;

		GameObject.Find("HeaderFooterPanel").GetComponent<HeaderFooterPanel>().ShowUnlitedTicketTutorial();

	}

	public void OnSubscribeButton()
	{
		StartCoroutine(ChangeTab(TAB.SUBSCRIBE));
	}

	public void OnPointButton()
	{
		StartCoroutine(ChangeTab(TAB.POINT));
	}

	public void OnHeartButton()
	{
		StartCoroutine(ChangeTab(TAB.HEART));
	}

	/// <summary>
	/// ChangeTab runs synchronously up to its first yield, so the ticket container is built before
	/// the tutorial check. The tutorial opens only when the shop tutorial is not showing and at
	/// least one ticket product exists.
	/// </summary>
	public void OnUnlimitedTicketButton()
	{
		GameObject mShopTutorialPanel = transform.Find("ShopMenu/TutorialPanel").gameObject;
		StartCoroutine(ChangeTab(TAB.UNLIMITED_TICKET));
		// The check reads the item list, not whether ChangeTab actually switched, so the tutorial
		// can appear even while another tab animation blocks the switch.
		if(mShopTutorialPanel.activeSelf == false && mUnlimitedTicketItemList != null && mUnlimitedTicketItemList.Count != 0)
		{
			ShowUnlimitedTicketTutorial();
		}
	}

	/// <summary>
	/// 契約画面作成
	/// </summary>
	private void CreateSubscribeContainer()
	{
		// Built once per popup. The loop handles only the first subscription item, because the
		// single head block in the prefab has room for one product. Member and non-member layouts
		// are mutually exclusive toggles of SubscribeInfo, 1_Info and 1_MemberInfo.
		if (!isCreatedSubscribe)
		{
			if (mSubscribeItemList != null)
			{
				//商品項目
				int i = 0;
				foreach (Dictionary<string, object> map in mSubscribeItemList)
				{
					string productId = (string)map["product_id"];
					GameObject buyButton = mSubscribeContainer.transform.Find("0_Head/BuyButton").gameObject;
					GameObject subscribeContainer = mSubscribeContainer.transform.Find("0_Head/SubscribeInfo").gameObject;
					GameObject subscribeContinue = mSubscribeContainer.transform.Find("0_Head/SubscribeInfo/Continue").gameObject;
					GameObject subscribeFreeStory = mSubscribeContainer.transform.Find("0_Head/SubscribeInfo/FreeStory").gameObject;
					GameObject subscribeBirthday = mSubscribeContainer.transform.Find("0_Head/SubscribeInfo/Birthday").gameObject;
                    GameObject noMemberInfo = mSubscribeContainer.transform.Find("1_Info").gameObject;
					GameObject subscribeMemberInfo = mSubscribeContainer.transform.Find("1_MemberInfo").gameObject;
     
					//購入テキスト
					buyButton.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.ShopCourseAdmission, GetPrice(productId));
					// EventDelegate binds by method name, so OnTapSubscribe must stay a public
					// method with one string parameter. parameters[0] carries the product id into
					// that call.
					EventDelegate tap = new EventDelegate(this, "OnTapSubscribe");
					tap.parameters[0].value = productId;
					buyButton.GetComponent<UIButton>().onClick.Add(tap);

					//購入有効状況
					if (0 < UserDao.SubscriptionContinuedMonths) {
						// Members cannot buy again from here, so the buy button is hidden and the
						// membership details take its place.
						buyButton.SetActive(false);
						//継続した月割当
						subscribeContinue.transform.Find("ContinueLabel").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoContinueCapiton;
						subscribeContinue.transform.Find("Month").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoContinueMonth, UserDao.SubscriptionContinuedMonths);

						// Slices the end date at fixed offsets (year at 0 for 4 characters, month
						// at 5, day at 8), so a value shaped like yyyy-MM-dd is required. Anything
						// shorter than 10 characters shows the format with empty parts.
						if (!string.IsNullOrEmpty(mSubscriptionEndDate) && mSubscriptionEndDate.Length >= 10)
						{
							subscribeContinue.transform.Find("EndDate").gameObject.GetComponent<UILabel>().text = 
								string.Format(Message.ShopMemberInfoEndDate, 
								              mSubscriptionEndDate.Substring(0, 4), 
								              mSubscriptionEndDate.Substring(5, 2), 
								              mSubscriptionEndDate.Substring(8, 2));
						}
						else
						{
							subscribeContinue.transform.Find("EndDate").gameObject.GetComponent<UILabel>().text = 
								string.Format(Message.ShopMemberInfoEndDate, 
								              string.Empty, 
								              string.Empty, 
								              string.Empty);
						}
						
						//会員チケット設定
						subscribeFreeStory.transform.Find("FreeStoryLabel").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoFreeStoryCaption;
						subscribeFreeStory.transform.Find("StoryNum").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoFreeStory, UserDao.MemberStoryTicket);
						// With expiring member tickets the caution text shows the count. Otherwise
						// the caution is hidden and StoryNum moves to y 0 to sit centered in its
						// block.
						if (invalidMemberStoryTicketNum > 0) {
							subscribeFreeStory.transform.Find("Caution").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoFreeStoryCautionLabel, invalidMemberStoryTicketNum.ToString());
						} else {
							subscribeFreeStory.transform.Find("Caution").gameObject.SetActive(false);
							var tmpVector = subscribeFreeStory.transform.Find("StoryNum").transform.localPosition;
							subscribeFreeStory.transform.Find("StoryNum").transform.localPosition = new Vector3(tmpVector.x, 0, tmpVector.z);
						}

						//登録生年月日
						string birthDay = UserDao.BirthDay.ToString ();
						subscribeBirthday.transform.Find("BirthdayLabel").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoBirthdayCapiton;
						// BirthDay is an integer read as yyyyMMdd. Only an 8-digit value is split
						// 4/2/2 into year, month and day; zero or any other length shows the
						// no-birthday text.
						if (UserDao.BirthDay != 0) 
						{
							if (UserDao.BirthDay.ToString().Length == 8)
							{
								subscribeBirthday.transform.Find("BirthdayInfo").gameObject.GetComponent<UILabel>().text = 
									string.Format(Message.ShopMemberInfoBirthday,
									              birthDay.Substring(0, 4),
									              birthDay.Substring(4, 2),
									              birthDay.Substring(6, 2));
							}
							else
							{
								subscribeBirthday.transform.Find("BirthdayInfo").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoNoBirthday;
							}
						}
						else
						{
							subscribeBirthday.transform.Find("BirthdayInfo").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoNoBirthday;
						}

						// Member layout: details on, plan image block off, member info block with
						// the how-to button on.
						subscribeContainer.SetActive(true);
						noMemberInfo.SetActive(false);
                        subscribeMemberInfo.SetActive(true);

						subscribeMemberInfo.transform.Find("X_HowToButton/Label").GetComponent<UILabel>().text = Message.ShopHowToSubscrive;
						EventDelegate how = new EventDelegate(this, "OnHowToSubscribe");
						subscribeMemberInfo.transform.Find("X_HowToButton").GetComponent<UIButton>().onClick.Add(how);
					}
					else
					{
						// Non-member layout: buy button and plan image block on, member details
						// off.
						buyButton.SetActive(true);
						subscribeContainer.SetActive(false);
						noMemberInfo.SetActive(true);
                        subscribeMemberInfo.SetActive(false);

						// The plan image loads asynchronously. Its callback sets
						// isSubscribeTextureLoaded, which lets Update resize 1_Info once the
						// image's pixel-perfect height is known.
						if (shopPlanInfoImgUrl != string.Empty)
						{
							StartCoroutine(CommonWebRequest.Texture(shopPlanInfoImgUrl, (Texture2D texture) => 
							                                        {
								noMemberInfo.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
								noMemberInfo.transform.Find("Texture").GetComponent<UITexture>().MakePixelPerfect();
								isSubscribeTextureLoaded = true;
							}));
						}
					}
					i++;
					// The break ends the loop after the first subscription item.
					break;
				}
			}

			//注釈
			mSubscribeContainer.transform.Find("1_Info/Label").GetComponent<UILabel>().text = Message.ShopSubscribeMessage;
			// The table is repositioned before the texture arrives; SetSubscribeTexture
			// repositions again after the resize.
			mSubscribeContainer.GetComponent<UITable>().Reposition();

			//リストア
			mSubscribeContainer.transform.Find("3_Restore/RestoreButton/Label").GetComponent<UILabel>().text = Message.ShopRestore;

			//説明ボタン
			mSubscribeContainer.transform.Find("99_Buttons/ButtonSubscribeHelp/Label").GetComponent<UILabel>().text = Message.ShopButtonSubscribeHelp;	

			//取引法ボタン
			mSubscribeContainer.transform.Find("99_Buttons/ButtonTorihikiHou/Label").GetComponent<UILabel>().text = Message.ShopButtonTorihikiHou;
			// With the legal-law button hidden, the help button is moved to x 0 to center it on
			// its own.
			mSubscribeContainer.transform.Find("99_Buttons/ButtonSubscribeHelp").localPosition = new Vector2(0, mSubscribeContainer.transform.Find("99_Buttons/ButtonSubscribeHelp").localPosition.y);
			mSubscribeContainer.transform.Find("99_Buttons/ButtonTorihikiHou").gameObject.SetActive(false);

			isCreatedSubscribe = true;
		}
	}

	/// <summary>
	/// 契約画面更新
	/// </summary>
	private void UpdateSubscribeContainer()
	{
		// Does nothing until CreateSubscribeContainer has built the layout, so early header
		// refreshes do not start extra shop API calls.
		if (!isCreatedSubscribe)
		{
			return;
		}

		// Hidden during the refetch so the stale member state is not visible; UpdateSubscribe
		// shows it again when done.
		mSubscribeContainer.SetActive (false);

		StartCoroutine (UpdateSubscribe());
	}

	private IEnumerator UpdateSubscribe()
	{
		// GetShopInfo replaces every item list, the help URLs and the subscription dates, and
		// recalculates the sale icons. The refresh therefore touches more than this tab.
		yield return StartCoroutine (GetShopInfo ());

		// Stops any scroll spring and zeroes the scroll y and clip offset, returning the list to
		// its top.
		mShopScrollView.DisableSpring();
		mShopScroll.localPosition = new Vector3 (mShopScroll.localPosition.x, 0f, mShopScroll.localPosition.z);
		mShopScrollPanel.clipOffset = Vector2.zero;
		// Same member/non-member branch as CreateSubscribeContainer, rerun against the freshly
		// fetched data and still limited to the first item.
		if (mSubscribeItemList != null)
		{
			//商品項目
			foreach (Dictionary<string, object> map in mSubscribeItemList)
			{
				GameObject buyButton = mSubscribeContainer.transform.Find("0_Head/BuyButton").gameObject;
				GameObject subscribeContainer = mSubscribeContainer.transform.Find("0_Head/SubscribeInfo").gameObject;
				GameObject subscribeContinue = mSubscribeContainer.transform.Find("0_Head/SubscribeInfo/Continue").gameObject;
				GameObject subscribeFreeStory = mSubscribeContainer.transform.Find("0_Head/SubscribeInfo/FreeStory").gameObject;
				GameObject subscribeBirthday = mSubscribeContainer.transform.Find("0_Head/SubscribeInfo/Birthday").gameObject;
                GameObject noMemberInfo = mSubscribeContainer.transform.Find("1_Info").gameObject;
				GameObject subscribeMemberInfo = mSubscribeContainer.transform.Find("1_MemberInfo").gameObject;

				//購入有効状況
				if (0 < UserDao.SubscriptionContinuedMonths) {
					buyButton.SetActive(false);
					//継続した月割当
					subscribeContinue.transform.Find("ContinueLabel").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoContinueCapiton;
					subscribeContinue.transform.Find("Month").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoContinueMonth, UserDao.SubscriptionContinuedMonths);

					if (!string.IsNullOrEmpty(mSubscriptionEndDate) && mSubscriptionEndDate.Length >= 10)
					{
						subscribeContinue.transform.Find("EndDate").gameObject.GetComponent<UILabel>().text = 
							string.Format(Message.ShopMemberInfoEndDate, 
							              mSubscriptionEndDate.Substring(0, 4), 
							              mSubscriptionEndDate.Substring(5, 2), 
							              mSubscriptionEndDate.Substring(8, 2));
					}
					else
					{
						subscribeContinue.transform.Find("EndDate").gameObject.GetComponent<UILabel>().text = 
							string.Format(Message.ShopMemberInfoEndDate, 
							              string.Empty, 
							              string.Empty, 
							              string.Empty);
					}
					
					//会員チケット設定
					subscribeFreeStory.transform.Find("FreeStoryLabel").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoFreeStoryCaption;
					subscribeFreeStory.transform.Find("StoryNum").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoFreeStory, UserDao.MemberStoryTicket);
					if (invalidMemberStoryTicketNum > 0) {
						subscribeFreeStory.transform.Find("Caution").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoFreeStoryCautionLabel, invalidMemberStoryTicketNum.ToString());
					} else {
						subscribeFreeStory.transform.Find("Caution").gameObject.SetActive(false);
						var tmpVector = subscribeFreeStory.transform.Find("StoryNum").transform.localPosition;
						subscribeFreeStory.transform.Find("StoryNum").transform.localPosition = new Vector3(tmpVector.x, 0, tmpVector.z);
					}
					
					//登録生年月日
					string birthDay = UserDao.BirthDay.ToString ();
					subscribeBirthday.transform.Find("BirthdayLabel").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoBirthdayCapiton;
					if (UserDao.BirthDay != 0) 
					{
						if (UserDao.BirthDay.ToString().Length == 8)
						{
							subscribeBirthday.transform.Find("BirthdayInfo").gameObject.GetComponent<UILabel>().text = 
								string.Format(Message.ShopMemberInfoBirthday,
								              birthDay.Substring(0, 4),
								              birthDay.Substring(4, 2),
								              birthDay.Substring(6, 2));
						}
						else
						{
							subscribeBirthday.transform.Find("BirthdayInfo").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoNoBirthday;
						}
					}
					else
					{
						subscribeBirthday.transform.Find("BirthdayInfo").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoNoBirthday;
					}

					subscribeContainer.SetActive(true);
					noMemberInfo.SetActive(false);
                    subscribeMemberInfo.SetActive(true);

					subscribeMemberInfo.transform.Find("X_HowToButton/Label").GetComponent<UILabel>().text = Message.ShopHowToSubscrive;
					EventDelegate how = new EventDelegate(this, "OnHowToSubscribe");
					subscribeMemberInfo.transform.Find("X_HowToButton").GetComponent<UIButton>().onClick.Add(how);
				}
				else
				{
					buyButton.SetActive(true);
					subscribeContainer.SetActive(false);
					noMemberInfo.SetActive(true);
                    subscribeMemberInfo.SetActive(false);

					if (shopPlanInfoImgUrl != string.Empty)
					{
						StartCoroutine(CommonWebRequest.Texture(shopPlanInfoImgUrl, (Texture2D texture) => 
						                                        {
							noMemberInfo.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
							noMemberInfo.transform.Find("Texture").GetComponent<UITexture>().MakePixelPerfect();
						}));
					}
				}
				break;
			}
		}

		// Reactivated before Reposition so the table measures active children.
		mSubscribeContainer.SetActive (true);
		mSubscribeContainer.GetComponent<UITable>().Reposition();
	}

	/// <summary>
	/// ポイント画面作成
	/// </summary>
	private void CreatePointContainer()
	{
		// Rows are built in two passes, and each row name is the running index padded to three
		// digits. For a list of A limited, B plain, C login-bonus and D plain, the first pass
		// names A 000 and C 001, and the second names B 002 and D 003. Special rows therefore
		// always come first.
		if (!isCreatedPoint)
		{
			// mPointCreateContainer is recreated on every build, so it only ever holds rows from
			// the current build.
			Transform pointContainerTransform = mPointContainer.transform;
			mPointCreateContainer = new Dictionary<string, GameObject>();
			GameObject pointItemBase;
			GameObject pointLimitedItemBase;
			GameObject pointSaleLoginBaseSale;
			//初期表示と画面更新時で違う親を取得する。
			if (isRedaw)
			{
				// During a rebuild the templates are not inside the container any more; the
				// previous build parked them under the popup root.
				pointItemBase = pointItemChangeParent.Find("PointItemBase").gameObject;
				pointLimitedItemBase = pointItemChangeParent.Find("LimitedPointItemBase").gameObject;
				pointSaleLoginBaseSale = pointItemChangeParent.Find("LoginBonusSalePointItemBase").gameObject;
			}
			else
			{
				// On the first build the templates are still children of the point container as
				// laid out in the prefab.
				pointItemBase = pointContainerTransform.Find("PointItemBase").gameObject;
				pointLimitedItemBase = pointContainerTransform.Find("LimitedPointItemBase").gameObject;
				pointSaleLoginBaseSale = pointContainerTransform.Find("LoginBonusSalePointItemBase").gameObject;
			}

			//非アクティブ時にセットしているpはTransformの子から消えてしまい、Transform=nullとなるので乗せ換える。
			//こうしないと画面更新時にゴールドやダイヤが作成できなくなり、さらに多重で作成されてしまう
			if (!pointItemBase.gameObject.activeSelf)
			{
				// The activeSelf check detects a template parked by a previous build. Only
				// pointItemBase is activated here; the limited and login-bonus templates are
				// activated inside their own creators.
				pointItemBase.transform.parent = pointItemObejctParent;
				pointLimitedItemBase.transform.parent = pointItemObejctParent;
				pointSaleLoginBaseSale.transform.parent = pointItemObejctParent;
				pointItemBase.gameObject.SetActive(true);
			}

			//商品項目
			if (mPointItemList != null)
			{
				// i numbers the rows across both passes; only rows actually created advance it.
				int i = 0;
				foreach (Dictionary<string, object> map in mPointItemList)
				{
					// is_limited_item and limited_item_info are read with the indexer, so every
					// point item must carry both keys. The as-cast turns a non-dictionary value
					// into null, which skips the limited row.
					Dictionary<string, object> limitedMap = map["limited_item_info"] as Dictionary<string, object>;
					if ((Convert.ToBoolean(map["is_limited_item"]))
						&& limitedMap != null && limitedMap.Count != 0)
					{
						// A limited row is made only when the flag is true and the info dictionary
						// has at least one entry.
						CreateLimiteditemContainer ("point", map, i);
						i++;
					}

					// is_login_bonus_sale is optional here and treated as false when absent.
					if (map.ContainsKey("is_login_bonus_sale") 
						&& Convert.ToBoolean(map["is_login_bonus_sale"]))
                    {
						CreateLoginBonusSaleContainer ("point", map, i, mPointCreateContainer);
						i++;
                    }
				}

                //ゴールド＆ハート→割引きキャンペーン実施中の修正
                pointLimitedItemBase.transform.parent = this.transform;
                // After the special rows exist, their templates are parked under the popup root
                // and hidden. This keeps them out of the table layout and lets the isRedaw path
                // find them on the next rebuild.
                pointLimitedItemBase.SetActive(false);

                pointSaleLoginBaseSale.transform.parent = this.transform;
                pointSaleLoginBaseSale.SetActive(false);

                // Second pass: only items that are neither limited nor login-bonus sale get the
                // plain template.
                bool isLimitedItem = false;
                bool isLoginBonusSaleItem = false;
                int si = 0;

				foreach (Dictionary<string, object> map in mPointItemList)
                {
                    // These keys are optional in this pass. A missing key counts as false, which
                    // sends the item to the plain row.
                    isLimitedItem = map.ContainsKey("is_limited_item") ? Convert.ToBoolean(map["is_limited_item"]) : false;
                    isLoginBonusSaleItem = map.ContainsKey("is_login_bonus_sale") ? Convert.ToBoolean(map["is_login_bonus_sale"]) : false;

                    if (isLimitedItem == false && isLoginBonusSaleItem == false)
					{
						// Instantiate with a parent places the copy directly inside the container
						// table.
						GameObject buyPoint = Instantiate(pointItemBase, pointContainerTransform) as GameObject;
						buyPoint.name = i.ToString().PadLeft(3, '0');

						// The plain buy button goes through the same OnTapPoint handler as the
						// special rows, keyed by product_id.
						EventDelegate tap = new EventDelegate(this, "OnTapPoint");
						tap.parameters[0].value = (string)map["product_id"];
						UIEventTrigger buyButton = buyPoint.transform.Find("BuyButton").GetComponent<UIEventTrigger>();
						buyButton.onClick.Add(tap);
						buyPoint.transform.Find("Name").GetComponent<UILabel>().text = string.Format(Message.ShopPt, (string)map["name"]);
						buyPoint.transform.Find("BuyButton/Label").GetComponent<UILabel>().text = GetPrice((string)map["product_id"]);

						SetFreePointLabel(map, buyPoint);
						SetBonusItemLabel(map, buyPoint);

						// Dictionary.Add throws if the same product_id was already registered in
						// this build, including by the first pass.
						mPointCreateContainer.Add((string)map["product_id"], buyPoint);

						i++;
					}

					// si counts every item, not just plain ones, so the bonus note is applied once
					// after the last item whatever its type. An empty list never reaches
					// SetBonusItemNote.
					si++;
					if (si == mPointItemList.Count)
					{
						//最後にボーナスセット付与の注釈を付ける
						SetBonusItemNote(pointContainerTransform);
					}
				}
			}

			//法律関連ボタン
			pointContainerTransform.Find("Z_Buttons/ButtonTorihikiHou/Label").GetComponent<UILabel>().text = Message.ShopButtonTorihikiHou;
			// The legal-law buttons get their labels but stay hidden on this tab.
			pointContainerTransform.Find("Z_Buttons/ButtonKessaiHou/Label").GetComponent<UILabel>().text = Message.ShopButtonKessaiHou;
			pointContainerTransform.Find("Z_Buttons/ButtonTorihikiHou").gameObject.SetActive(false);
			pointContainerTransform.Find("Z_Buttons/ButtonKessaiHou").gameObject.SetActive(false);

			//どこみての注釈
			pointContainerTransform.Find("X_HowToButton/Label").GetComponent<UILabel>().text = Message.ShopHowToPoint;
			// The how-to button is wired each time the container is built; rebuilds add another
			// OnPointHelp delegate to the same button.
			EventDelegate pointTap = new EventDelegate(this, "OnPointHelp");
			UIButton howToButton = pointContainerTransform.Find("X_HowToButton/Button").gameObject.GetComponent<UIButton>();
			howToButton.onClick.Add(pointTap);

			// Records the template's current parent (the container on the first build) before
			// parking it, so later builds can put it back there.
			pointItemObejctParent = pointItemBase.transform.parent;
			pointItemChangeParent = this.transform;
			pointItemBase.transform.parent = this.transform;
			pointItemBase.SetActive(false);
			// Reposition lays out the new rows and the fixed Z_Buttons and X_HowToButton children
			// in the UITable.
			mPointContainer.GetComponent<UITable>().Reposition();

			// Set last so a rebuild only counts as done after every row and button is in place.
			isCreatedPoint = true;
		}
	}

	// 限定アイテム作成
	private void CreateLimiteditemContainer(string createBase, Dictionary<string, object> map, int index)
	{
		// Builds one limited-time row for the point or heart tab and registers it for the
		// countdown. The map's limited_item_info must carry caption, end time, image file name and
		// server now time. DateTime.Parse throws on either time string if it is malformed. Any
		// createBase other than "point" or "heart" builds nothing.
		GameObject createObject;
		// Marks the product's countdown as running before the row exists; LimitedItemCountDown
		// later flips it to false on expiry.
		isLimitedItemCount[(string)map["product_id"]] = true;
		Transform createParent;
		GameObject createBaseObject;
		string imageUrl;
		Dictionary<string, object> uLImitedPointListMap = new Dictionary<string, object>();
		Dictionary<string, object> uLimitedItemInfoMap = new Dictionary<string, object>();
		if (createBase == "point")
		{
			// Point branch: the template is found directly under the container here, whatever
			// isRedaw says, because CreatePointContainer reparents it back before calling this.
			createParent = mPointContainer.transform;
			createBaseObject = createParent.Find("LimitedPointItemBase").gameObject;
			// An inactive template means it was parked earlier; it is reparented and activated so
			// the copy is active.
			if (!createBaseObject.gameObject.activeSelf)
			{
				createBaseObject.transform.parent = pointItemObejctParent;
				createBaseObject.gameObject.SetActive(true);
			}
			// The copy takes the index passed by the caller as its three-digit name, so it sorts
			// with the other special rows.
			createObject = Instantiate(createBaseObject, createParent) as GameObject;
			createObject.name = index.ToString().PadLeft(3, '0');
			
			EventDelegate tap = new EventDelegate(this, "OnTapPoint");
			tap.parameters[0].value = (string)map["product_id"];
			UIEventTrigger buyButton = createObject.transform.Find("BuyButton").GetComponent<UIEventTrigger>();
			buyButton.onClick.Add(tap);
			createObject.transform.Find("Name").GetComponent<UILabel>().text = string.Format(Message.ShopPt, (string)map["name"]);
			createObject.transform.Find("BuyButton/Label").GetComponent<UILabel>().text = GetPrice((string)map["product_id"]);
			uLimitedItemInfoMap = map["limited_item_info"] as Dictionary<string, object>;
			createObject.transform.Find("LimitedCaption").GetComponent<UILabel>().text = uLimitedItemInfoMap["limited_item_caption"].ToString();
			uLImitedPointListMap.Add("limit_time", uLimitedItemInfoMap["limited_item_time"].ToString());
			// The point image path is resolved through MasterDao.SetPathUrl. An empty result skips
			// the load and leaves the template's texture.
			imageUrl = MasterDao.SetPathUrl(uLimitedItemInfoMap["limited_item_image_file_name"].ToString(), MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
			if (imageUrl != string.Empty)
			{
				// LazyLoadTexture delivers the texture later. The callback fades it in through the
				// Texture child's TweenAlpha and resets the color to white.
				createObject.AddComponent<LazyLoadTexture>().SetUrl(imageUrl,(Texture2D texture) => 
				                                                    {
					createObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
					createObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
					createObject.transform.Find("Texture").GetComponent<UITexture>().color = Color.white;
				});
			}
			createObject.transform.Find("LimitedCaptionLabel").GetComponent<UILabel>().text = Message.ShopBeginnerItemTimeLabel;
			// The initial label is computed from the item's own server now time; the per-frame
			// countdown then switches to the shared nowLimitedItemTime.
			createObject.transform.Find("LimitedItemTime").GetComponent<UILabel>().text = SetEndLimitedItemTime(DateTime.Parse(uLimitedItemInfoMap["limited_now_date_time"].ToString()), DateTime.Parse(uLimitedItemInfoMap["limited_item_time"].ToString()));
			// Only the first limited row of the popup seeds the shared clock; later rows reuse it
			// even if their server now time differs.
			if (!insertNowTimeFlag)
			{
				nowLimitedItemTime = DateTime.Parse(uLimitedItemInfoMap["limited_now_date_time"].ToString());
				insertNowTimeFlag = true;
			}
			// The label reference is stored so the countdown can rewrite it without looking the
			// row up again each frame.
			uLImitedPointListMap.Add("label", createObject.transform.Find("LimitedItemTime").GetComponent<UILabel>());
			// uLimitedItemList ends up pointing at the point list, so the countdown follows the
			// type that was built most recently until ChangeTab reassigns it.
			uLimitedItemList = new Dictionary<string, Dictionary<string, object>>();
			uLimitedItemPointList[(string)map["product_id"]] = uLImitedPointListMap;
			uLimitedItemList = uLimitedItemPointList;
			
			// Limited point rows get the free/sale line but never the bonus item badge.
			SetFreePointLabel(map, createObject);
			mPointCreateContainer.Add((string)map["product_id"], createObject);
		}
		else if (createBase == "heart")
		{
			// Heart branch: same steps with the heart container, OnTapHeart, HeartUnit suffix and
			// the heart registration list.
			createParent = mHeartContainer.transform;
			createBaseObject = createParent.Find("LimitedHeartItemBase").gameObject;
			if (!createBaseObject.gameObject.activeSelf)
			{
				createBaseObject.transform.parent = pointItemObejctParent;
				createBaseObject.gameObject.SetActive(true);
			}
			createObject = Instantiate(createBaseObject, createParent) as GameObject;
			createObject.name = index.ToString().PadLeft(3, '0');

			EventDelegate tap = new EventDelegate(this, "OnTapHeart");
			tap.parameters[0].value = (string)map["product_id"];
			UIEventTrigger buyButton = createObject.transform.Find("BuyButton").GetComponent<UIEventTrigger>();
			buyButton.onClick.Add(tap);
			createObject.transform.Find("Name").GetComponent<UILabel>().text = (string)map["name"] + Message.HeartUnit;
			createObject.transform.Find("BuyButton/Label").GetComponent<UILabel>().text = GetPrice((string)map["product_id"]);
			uLimitedItemInfoMap = map["limited_item_info"] as Dictionary<string, object>;
			createObject.transform.Find("LimitedCaption").GetComponent<UILabel>().text = uLimitedItemInfoMap["limited_item_caption"].ToString();
			uLImitedPointListMap.Add("limit_time", uLimitedItemInfoMap["limited_item_time"].ToString());
			// The heart image URL is SRC_DOMAIN joined with the file name, not resolved through
			// SetPathUrl as on the point branch.
			imageUrl = MasterDao.SRC_DOMAIN + uLimitedItemInfoMap["limited_item_image_file_name"].ToString();
			if (imageUrl != string.Empty)
			{
				createObject.AddComponent<LazyLoadTexture>().SetUrl(imageUrl,(Texture2D texture) => 
				                                                    {
					createObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
					createObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
					createObject.transform.Find("Texture").GetComponent<UITexture>().color = Color.white;
				});
			}
			createObject.transform.Find("LimitedCaptionLabel").GetComponent<UILabel>().text = Message.ShopBeginnerItemTimeLabel;
			createObject.transform.Find("LimitedItemTime").GetComponent<UILabel>().text = SetEndLimitedItemTime(DateTime.Parse(uLimitedItemInfoMap["limited_now_date_time"].ToString()), DateTime.Parse(uLimitedItemInfoMap["limited_item_time"].ToString()));
			uLImitedPointListMap.Add("label", createObject.transform.Find("LimitedItemTime").GetComponent<UILabel>());
			uLimitedItemList = new Dictionary<string, Dictionary<string, object>>();
			uLimitedItemHeartList[(string)map["product_id"]] = uLImitedPointListMap;
			uLimitedItemList = uLimitedItemHeartList;
			
			// Same one-time seeding of the shared clock as in the point branch.
			if (!insertNowTimeFlag)
			{
				nowLimitedItemTime = DateTime.Parse(uLimitedItemInfoMap["limited_now_date_time"].ToString());
				insertNowTimeFlag = true;
			}
			
			SetFreeHeartLabel(map, createObject);
			// Added to mHeartCreateContainer, so UpdateHeartGrid destroys it on the next rebuild.
			mHeartCreateContainer.Add((string)map["product_id"], createObject);
		}
	}
	
	// 限定アイテムの表示時間を作成
	private string SetEndLimitedItemTime(DateTime now, DateTime endLimitedItem)
	{
		// Chooses the label format from the remaining span.
		string countText;
		// With more than a day left only the day count is shown; for example 2 days 5 hours shows
		// 2.
		TimeSpan countEndTime = endLimitedItem - now;
		if (countEndTime.Days > 0)
		{
			countText = string.Format(Message.ShopLimitedItemCountDownDate, countEndTime.Days);
		}
		else
		{
			// Under a day, hours, minutes and seconds are formatted as-is. For example 5 h 4 m 3 s
			// gives 5, 4, 3. A past end time gives negative components here, because Mathf.Abs is
			// applied only in LimitedItemCountDown.
			countText = string.Format(Message.ShopLimitedItemCountDownHour, countEndTime.Hours, countEndTime.Minutes, countEndTime.Seconds);
		}
		return countText;
	}
	
	//ポイント無料分の表示
	private void SetFreePointLabel(Dictionary<string, object> map, GameObject createObject)
	{
		// Fills the FreePoint line and the Sale badge. limit_count, sale_point and free_point are
		// read with the indexer, so each point item must carry all three.
		UILabel freePointLabel = createObject.transform.Find("FreePoint").GetComponent<UILabel>();
		// A sale applies only when both limit_count and sale_point are positive. For example,
		// limit_count 3, free_point 10 and sale_point 20 give the limit-count text, the free
		// caption and +30, with the Sale badge on.
		if (0 < Convert.ToInt32(map["limit_count"]) && 0 < Convert.ToInt32(map["sale_point"]))
		{
			// Free and sale points are added into one plus figure; with free_point 0 only the sale
			// amount is shown.
			if (0 < Convert.ToInt32(map["free_point"]))
			{
				freePointLabel.text = string.Format(Message.ShopSaleLimitCount, Convert.ToInt32(map["limit_count"]).ToString()) + Message.ShopFreePoint + string.Format(Message.ShopPlusPoint ,(Convert.ToInt32(map["free_point"]) + Convert.ToInt32(map["sale_point"])).ToString());
			}
			else
			{
				freePointLabel.text = string.Format(Message.ShopSaleLimitCount, Convert.ToInt32(map["limit_count"]).ToString()) + Message.ShopFreePoint + string.Format(Message.ShopPlusPoint ,(Convert.ToInt32(map["sale_point"])).ToString());
			}
			createObject.transform.Find("Sale").gameObject.SetActive(true);
		}
		else
		{
			// Outside a sale, free_point above zero shows just the free caption and amount.
			// Otherwise the line is blank and the badge hidden.
			if (0 < Convert.ToInt32(map["free_point"]))
			{
				freePointLabel.text = Message.ShopFreePoint + string.Format(Message.ShopPlusPoint, Convert.ToInt32(map["free_point"]).ToString());
			}
			else
			{
				freePointLabel.text = string.Empty;
			}
			createObject.transform.Find("Sale").gameObject.SetActive(false);
		}
	}

	// セットアイテムの表示
	private void SetBonusItemLabel(Dictionary<string, object> map, GameObject createObject)
	{
		// Shows a bonus item badge only while a limited-count offer exists. limit_count,
		// bonus_item and bonus_item_file_name must all be present in the map.
		GameObject bonusObj = createObject.transform.Find("BonusItem").gameObject;

		// お得情報がある商品の場合の処理
		if (0 < Convert.ToInt32(map["limit_count"]) && 0 < Convert.ToInt32(map["bonus_item"]))
		{
			// お得情報の個数
			UILabel itemCountLabel = bonusObj.transform.Find("ItemCount").GetComponent<UILabel>();
			// The count label is drawn at depth 11 so it stays above the bonus image, which is set
			// to depth 10 when it loads.
			itemCountLabel.text = string.Format(Message.ShopBonusItemAddNumber, map["bonus_item"].ToString());
			itemCountLabel.depth = 11;

			// 特別価格個数
			bonusObj.transform.Find("Count").GetComponent<UILabel>().text = string.Format(Message.ShopBonusItemCount, map["limit_count"].ToString());

			// 画像
			if (!string.IsNullOrEmpty(map["bonus_item_file_name"].ToString()))
			{
				// The image loads asynchronously; an empty file name skips the load but the badge
				// is still shown.
				StartCoroutine(CommonWebRequest.Texture(MasterDao.SetPathUrl(map["bonus_item_file_name"].ToString(), MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0), (Texture2D texture) => 
				                                        {
					// The width is fixed at 65 and the height keeps the texture's aspect ratio. A
					// 130×260 texture gives ratio 0.5 and height 65 / 0.5 = 130.
					float ratio = (float)texture.width / (float)texture.height;
					UITexture bonusTexture = bonusObj.GetComponent<UITexture>();
					bonusTexture.mainTexture = texture;
					bonusTexture.width = 65;
					bonusTexture.height = Convert.ToInt32((float)bonusTexture.width / ratio);
					bonusTexture.depth = 10;
				}));
			}

			// 注釈表示
			bonusObj.SetActive(true);
			// Tells SetBonusItemNote that at least one row in this container needs the footnote.
			bonusItemNoteFlag = true;
		}
		else
		{
			bonusObj.SetActive(false);
		}
	}

	// 商品パネル最後にお得情報の注釈を表示する
	private void SetBonusItemNote(Transform parent)
	{
		// Runs once per container after its last item. The _Note child is either activated or
		// destroyed, and the flag is reset so the next container starts clean.
		Transform bonusCaption = parent.transform.Find("_Note");
		// Once destroyed, later rebuilds find no _Note and skip this block, so the note cannot
		// come back in the same popup.
		if (bonusCaption != null)
		{
			bonusCaption.Find("Label").GetComponent<UILabel>().text = Message.ShopBonusItemNote;
			if (bonusItemNoteFlag)
			{
				bonusCaption.gameObject.SetActive(true);
			}
			else
			{
				// Destroy removes the note permanently for this popup instance.
				Destroy(bonusCaption.gameObject);
			}
		}
		bonusItemNoteFlag = false;
	}

	// ログボのセール商品
	private void CreateLoginBonusSaleContainer(string createBase, Dictionary<string, object> map, int index, Dictionary<string, GameObject> container)
	{
		// Builds one login-bonus sale row. Only "point" selects the point container, handler and
		// template; any other value selects the heart ones. The row is registered in the container
		// dictionary that the caller passes in.
		GameObject createBaseItem;
		Transform createParent = (createBase == "point") ? mPointContainer.transform : mHeartContainer.transform;
		string tapReq = (createBase == "point") ? "OnTapPoint" : "OnTapHeart";
		string target = (createBase == "point") ? "LoginBonusSalePointItemBase" : "LoginBonusSaleHeartItemBase";

		createBaseItem = createParent.Find(target).gameObject;
		// Unlike the other creators, the template is activated in place without being reparented
		// first.
		if (!createBaseItem.gameObject.activeSelf)
		{
			createBaseItem.gameObject.SetActive(true);
		}

		// The name uses the caller's running index, so the row sorts with the limited rows built
		// in the same pass.
		GameObject buyPoint = Instantiate(createBaseItem, createParent) as GameObject;
		buyPoint.name = index.ToString().PadLeft(3, '0');
		EventDelegate tap = new EventDelegate(this, tapReq);
		tap.parameters[0].value = (string)map["product_id"];
		UIEventTrigger buyButton = buyPoint.transform.Find("BuyButton").GetComponent<UIEventTrigger>();
		buyButton.onClick.Add(tap);
		buyPoint.transform.Find("Name").GetComponent<UILabel>().text = (string)map["name"];
		buyPoint.transform.Find("BuyButton/Label").GetComponent<UILabel>().text = GetPrice((string)map["product_id"]);

		// The info button opens webview_page through OnTapLoginBonusSetDetail, which ignores an
		// empty string. The webview_page key must exist in the map.
		EventDelegate detailTap = new EventDelegate(this, "OnTapLoginBonusSetDetail");
		detailTap.parameters[0].value = (string)map["webview_page"];
		UIEventTrigger infoButton = buyPoint.transform.Find("Info").GetComponent<UIEventTrigger>();
		infoButton.onClick.Add(detailTap);
		buyPoint.transform.Find("Info/Label").GetComponent<UILabel>().text = Message.ShopLoginBonusSetDetial;

		// Dictionary.Add throws if this product_id is already registered in this build.
		container.Add((string)map["product_id"], buyPoint);
	}

	/// <summary>
	/// ポイント画面更新
	/// </summary>
	private void UpdatePointContainer()
	{
		// Does nothing until the point container exists; otherwise it hides the container and
		// starts the refetch and rebuild.
		if (!isCreatedPoint)
		{
			return;
		}

		// Stays hidden until UpdatePointGrid has rebuilt the rows.
		mPointContainer.SetActive (false);

		StartCoroutine (UpdatePointGrid());
	}

	/// <summary>
	/// ハートの更新
	/// </summary>
	private void UpdateHeartContainer()
	{
		// Same pattern for hearts.
		if (!isCreatedHeart)
		{
			return;
		}

		mHeartContainer.SetActive (false);

		StartCoroutine (UpdateHeartGrid());
	}

	/// <summary>
	/// ポイント画面のコンテナを更新する
	/// </summary>
	/// <returns></returns>
	private IEnumerator UpdatePointGrid()
	{
		// Refetches the shop API and store data. GetStoreInfo only adds product ids it has not
		// seen, so prices cached from the first fetch are kept.
		yield return StartCoroutine (GetShopInfo());
		yield return StartCoroutine (GetStoreInfo ());

		// Each row is detached before Destroy because Destroy takes effect at the end of the
		// frame. Detaching keeps the old rows out of the table that CreatePointContainer
		// repositions in this same frame.
		foreach (KeyValuePair<string, GameObject> productKey in mPointCreateContainer)
		{
			productKey.Value.gameObject.transform.parent = null;
			Destroy(productKey.Value);
		}
		//作り直すために作成したポイントアイテムのフラグを降ろす
		isRedaw = true;
		// Clearing the flag lets CreatePointContainer run again, and isRedaw makes it look for the
		// parked templates under the popup root.
		isCreatedPoint = false;
		// The rebuild runs synchronously within this frame, before the flag is lowered again.
		CreatePointContainer ();
		//ポイント画面の更新が終わったのでその他のタブで更新をかけないようフラグを降ろす
		isRedaw = false;
		mPointContainer.SetActive (true);
		
		yield break;
	}
	//ハート画面のコンテナを更新する
	private IEnumerator UpdateHeartGrid()
	{
		// Heart counterpart of UpdatePointGrid with the same refetch, detach, destroy and rebuild
		// order.
		yield return StartCoroutine (GetShopInfo());
		yield return StartCoroutine (GetStoreInfo ());
		
		// Detached before Destroy for the same end-of-frame reason as in UpdatePointGrid.
		foreach (KeyValuePair<string, GameObject> productKey in mHeartCreateContainer)
		{
			productKey.Value.gameObject.transform.parent = null;
			Destroy(productKey.Value);
		}
		//作り直すために作成したハートアイテムのフラグを降ろす
		isRedaw = true;
		isCreatedHeart = false;
		CreateHeartContainer ();
		//ハート画面の更新が終わったのでその他のタブで更新をかけないようフラグを降ろす
		isRedaw = false;
		mHeartContainer.SetActive (true);
	}

	// ゴールドと日数でセール情報を作る
	private void SetSaleItemMap()
	{
		// Rebuilds the sale map from scratch, keyed by the ShopPt-formatted product name.
		mSaleItemMap = new Dictionary<string, Dictionary<string, object>>();
		// mPointItemList must be non-null here; a foreach over a null list throws.
		foreach (Dictionary<string, object> map in mPointItemList)
		{
			string saleKey = string.Format(Message.ShopPt, (string)map["name"]);
			mSaleItemMap[saleKey] = map;
		}
	}

	/// <summary>
	/// ハート画面作成
	/// </summary>
	private void CreateHeartContainer()
	{
		// Heart counterpart of CreatePointContainer. It uses the same two passes and three-digit
		// names, with HeartUnit on names, SetFreeHeartLabel for the free line, and the how-to icon
		// shifted to x -76.
		if (!isCreatedHeart)
		{
			// mHeartCreateContainer is recreated on every build, so it only ever holds rows from
			// the current build.
			Transform mHeartContainerTransform = mHeartContainer.transform;
			mHeartCreateContainer = new Dictionary<string, GameObject>();
			GameObject heartItemBase;
			GameObject heartLimitedItemBase;
			GameObject heartSaleLoginBaseSale;
			//初期表示と画面更新時で違う親を取得する。
			if (isRedaw)
			{
				// During a heart rebuild the templates are found under the popup root, where the
				// previous build parked them.
				heartItemBase = heartItemChangeParent.Find("HeartItemBase").gameObject;
				heartLimitedItemBase = heartItemChangeParent.Find("LimitedHeartItemBase").gameObject;
				heartSaleLoginBaseSale = heartItemChangeParent.Find("LoginBonusSaleHeartItemBase").gameObject;
			}
			else
			{
				heartItemBase = mHeartContainerTransform.Find("HeartItemBase").gameObject;
				heartLimitedItemBase = mHeartContainerTransform.Find("LimitedHeartItemBase").gameObject;
				heartSaleLoginBaseSale = mHeartContainerTransform.Find("LoginBonusSaleHeartItemBase").gameObject;
			}

			//非アクティブ時にセットしているpはTransformの子から消えてしまい、Transform=nullとなるので乗せ換える。
			//こうしないと画面更新時にゴールドやダイヤが作成できなくなり、さらに多重で作成されてしまう
			if (!heartItemBase.gameObject.activeSelf)
			{
				// Same reparent-and-activate step as for points; only heartItemBase is activated
				// here.
				heartItemBase.transform.parent = heartItemObejctParent;
				heartLimitedItemBase.transform.parent = heartItemObejctParent;
				heartSaleLoginBaseSale.transform.parent = heartItemObejctParent;
				heartItemBase.gameObject.SetActive(true);
			}

			//商品項目
			if (mHeartItemList != null)
			{
				// i numbers the heart rows across both passes.
				int i = 0;
				foreach (Dictionary<string, object> map in mHeartItemList)
				{
					// is_limited_item and limited_item_info must exist on every heart item,
					// because the first pass reads them with the indexer.
					Dictionary<string, object> limitedMap = map["limited_item_info"] as Dictionary<string, object>;
					if (Convert.ToBoolean(map["is_limited_item"])
						&& limitedMap != null && limitedMap.Count != 0)
					{
						CreateLimiteditemContainer ("heart", map, i);
						i++;
					}

					if (map.ContainsKey("is_login_bonus_sale")
						&& Convert.ToBoolean(map["is_login_bonus_sale"]))
					{
						CreateLoginBonusSaleContainer ("heart", map, i, mHeartCreateContainer);
						i++;
					}
				}

                //ゴールド＆ハート→割引きキャンペーン実施中の修正
                heartLimitedItemBase.transform.parent = this.transform;
                // Special-row templates are parked under the root and hidden before the plain rows
                // are cloned.
                heartLimitedItemBase.SetActive(false);

                heartSaleLoginBaseSale.transform.parent = this.transform;
                heartSaleLoginBaseSale.SetActive(false);

                bool isLimitedItem = false;
                bool isLoginBonusSaleItem = false;
                int si = 0;

				foreach (Dictionary<string, object> map in mHeartItemList)
                {
                    isLimitedItem = map.ContainsKey("is_limited_item") ? Convert.ToBoolean(map["is_limited_item"]) : false;
                    isLoginBonusSaleItem = map.ContainsKey("is_login_bonus_sale") ? Convert.ToBoolean(map["is_login_bonus_sale"]) : false;

                    // Items that are neither limited nor login-bonus sale get the plain heart row.
                    if (isLimitedItem == false && isLoginBonusSaleItem == false)
					{
						GameObject buyHeart = Instantiate(heartItemBase, mHeartContainerTransform) as GameObject;
						buyHeart.name = i.ToString().PadLeft(3, '0');

						EventDelegate tap = new EventDelegate(this, "OnTapHeart");
						tap.parameters[0].value = (string)map["product_id"];
						UIEventTrigger buyButton = buyHeart.transform.Find("BuyButton").GetComponent<UIEventTrigger>();
						buyButton.onClick.Add(tap);
						// Heart names are the raw name plus HeartUnit, without the ShopPt
						// formatting used for points.
						buyHeart.transform.Find("Name").GetComponent<UILabel>().text = (string)map["name"] + Message.HeartUnit;
						buyHeart.transform.Find("BuyButton/Label").GetComponent<UILabel>().text = GetPrice((string)map["product_id"]);

						SetFreeHeartLabel(map, buyHeart);
						SetBonusItemLabel(map, buyHeart);
						mHeartCreateContainer.Add((string)map["product_id"], buyHeart);

						i++;
					}

					// The bonus note is handled after the last heart item, exactly as for points.
					si++;
					if (si == mHeartItemList.Count)
					{
						//最後にボーナスセット付与の注釈を付ける
						SetBonusItemNote(mHeartContainerTransform);
					}
				}
			}

			//法律関連ボタン
			mHeartContainerTransform.Find("Z_Buttons/ButtonTorihikiHou/Label").GetComponent<UILabel>().text = Message.ShopButtonTorihikiHou;
			mHeartContainerTransform.Find("Z_Buttons/ButtonKessaiHou/Label").GetComponent<UILabel>().text = Message.ShopButtonKessaiHou;
			mHeartContainerTransform.Find("Z_Buttons/ButtonTorihikiHou").gameObject.SetActive(false);
			mHeartContainerTransform.Find("Z_Buttons/ButtonKessaiHou").gameObject.SetActive(false);
			//アイコン間隔広げ対応
			mHeartContainerTransform.Find("X_HowToButton/Icon").localPosition = new Vector2(-76, mHeartContainerTransform.Find("X_HowToButton/Icon").localPosition.y);

			//どこみての注釈
			mHeartContainerTransform.Find("X_HowToButton/Label").GetComponent<UILabel>().text = Message.ShopHowToHeart;
			// The heart how-to button opens OnHeartHelp; rebuilds add another delegate to the same
			// button.
			EventDelegate heartTap = new EventDelegate(this, "OnHeartHelp");
			UIButton howToButton = mHeartContainerTransform.Find("X_HowToButton/Button").gameObject.GetComponent<UIButton>();
			howToButton.onClick.Add(heartTap);

			// Records the template's parent before parking it under the root, for the next
			// rebuild.
			heartItemObejctParent = heartItemBase.transform.parent;
			heartItemChangeParent = this.transform;
			heartItemBase.transform.parent = this.transform;
			heartItemBase.SetActive(false);
			mHeartContainer.GetComponent<UITable>().Reposition();

			// Marks the heart container as built once everything is in place.
			isCreatedHeart = true;
		}
	}
	
	//ハートの無料分の表示
	private void SetFreeHeartLabel(Dictionary<string, object> map, GameObject createObject)
	{
		// Heart version of SetFreePointLabel. A sale needs positive limit_count and sale_heart.
		// The plus figure is free_heart + sale_heart, for example 5 + 15 gives +20. Outside a sale
		// only free_heart is shown, or nothing when it is 0.
		UILabel freeHeartLabel = createObject.transform.Find("FreeHeart").GetComponent<UILabel>();
		if (0 < Convert.ToInt32(map["limit_count"]) && 0 < Convert.ToInt32(map["sale_heart"]))
		{
			if (0 < Convert.ToInt32(map["free_heart"]))
			{
				// The free caption reuses ShopFreePoint; only the amount format differs from
				// points.
				freeHeartLabel.text = string.Format(Message.ShopSaleLimitCount, Convert.ToInt32(map["limit_count"]).ToString()) + Message.ShopFreePoint + string.Format(Message.ShopPlusHeart ,(Convert.ToInt32(map["free_heart"]) + Convert.ToInt32(map["sale_heart"])).ToString());
			}
			else
			{
				freeHeartLabel.text = string.Format(Message.ShopSaleLimitCount, Convert.ToInt32(map["limit_count"]).ToString()) + Message.ShopFreePoint + string.Format(Message.ShopPlusHeart, Convert.ToInt32(map["sale_heart"]).ToString());
			}
			createObject.transform.Find("Sale").gameObject.SetActive(true);
		}
		else
		{
			if (0 < Convert.ToInt32(map["free_heart"]))
			{
				freeHeartLabel.text = Message.ShopFreePoint + string.Format(Message.ShopPlusHeart, Convert.ToInt32(map["free_heart"]).ToString());
			}
			else
			{
				freeHeartLabel.text = string.Empty;
			}
			createObject.transform.Find("Sale").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 歳盤権画面作成
	/// </summary>
	private void CreateUnlimitedTicketContainer()
	{
		// Built once per popup from ItemBase. A product whose ticket_buy_flag is false keeps its
		// row but gets a tinted, non-clickable buy button. An empty list shows the DefalutNoTicket
		// placeholder when the API supplied a no-item name.
		if (!isCreatedUnlimitedTicket)
		{
			// Z_Buttons is hidden while rows are added and shown again at the end, so the table
			// lays it out after the tickets.
			Transform mShopTicketContainerTransform = mUnlimitedTicketContainer.transform;
			GameObject buyTicket = mShopTicketContainerTransform.Find("ItemBase").gameObject;
			GameObject unlimitedTicketTutorialPanel = transform.Find("ShopMenu/TutorialPanel").gameObject;
			mShopTicketContainerTransform.Find("Z_Buttons").gameObject.SetActive(false);

			// Rows are built only when the list has at least one entry.
			if (mUnlimitedTicketItemList != null && mUnlimitedTicketItemList.Count != 0)
			{
				int i = 0;
				// ticket_buy_flag is cast directly to bool, so the API must send a real boolean
				// for each ticket.
				foreach (Dictionary<string, object> map in mUnlimitedTicketItemList)
				{
					//複製
					GameObject newTicket = Instantiate (buyTicket, mShopTicketContainerTransform) as GameObject;
					// Rows get three-digit names; UpdateUnlimiteTicket later finds rows by whether
					// their name parses as an integer.
					newTicket.name = i.ToString ().PadLeft (3, '0');
					Transform pointBuyButton = newTicket.transform.Find("BuyButton");
					BoxCollider pointBuyCollider = pointBuyButton.gameObject.GetComponent<BoxCollider>();
					GameObject freeMask = newTicket.transform.Find ("Mask").gameObject;
					//イベントにタップと遷移先追加
					if ((bool)map["ticket_buy_flag"])
					{
						//遷移先指定
						EventDelegate tap = new EventDelegate(this, "OnTapUnlimitedTicket");
						// Buyable tickets route through OnTapUnlimitedTicket and hide the Mask
						// overlay.
						tap.parameters[0].value = (string)map["product_id"];
						UIEventTrigger buyButton = pointBuyButton.GetComponent<UIEventTrigger>();
						buyButton.onClick.Add(tap);
						freeMask.gameObject.SetActive(false);
					}
					else
					{
						//購入不可の設定
						Color lColor = new Color();
						// If the fixed color string does not parse, the button keeps its color but
						// the collider is still disabled below.
						if (ColorUtility.TryParseHtmlString("#878787B5", out lColor))
						{
							pointBuyButton.GetComponent<UISprite>().color = lColor;
						}
						// With the collider off the button cannot receive taps, which is what
						// actually blocks the purchase.
						pointBuyCollider.enabled = false;
					}

					// A name longer than 10 characters switches to the overflow format, with
					// limit_time as the second argument in both formats.
					string limitTime = (string)map["name"];
					if (limitTime.Length > 10)
					{
						newTicket.transform.Find("Name").GetComponent<UILabel> ().text = string.Format (Message.ShopUnlimitedTicketOverFlow, limitTime, map["limit_time"]);
					}
					else
					{
						newTicket.transform.Find("Name").GetComponent<UILabel> ().text = string.Format (Message.ShopUnlimitedTicket, limitTime, map["limit_time"]);
					}

					// The price comes from the store cache, falling back to the ShopPriceNo or
					// ShopPriceExc text.
					newTicket.transform.Find("BuyButton/Label").GetComponent<UILabel>().text = GetPrice((string)map["product_id"]);
					newTicket.transform.Find("info/Label").GetComponent<UILabel>().text = Message.ShopUnlimitedTicketInfo;
					// The info button opens unlimited_info_url through OnTapInfo.
					EventDelegate info = new EventDelegate(this, "OnTapInfo");
					info.parameters[0].value = (string)map["unlimited_info_url"];
					UIEventTrigger infoButton = newTicket.transform.Find("info").GetComponent<UIEventTrigger>();
					infoButton.onClick.Add(info);
					// Destroy is deferred to the end of the frame, so later passes of this loop
					// still find the placeholder and destroy it again.
					Destroy(mShopTicketContainerTransform.transform.Find("DefalutNoTicket").gameObject);
					i++;
				}
			}
			else if (!string.IsNullOrEmpty(mUnlimitedTicketNoItemName))
			{
				// With no products but a no-item name, the placeholder stays visible.
				mShopTicketContainerTransform.transform.Find("DefalutNoTicket").gameObject.SetActive(true);
			}
			else
			{
				// Neither products nor a no-item name: nothing is shown and an error is logged.
				Debug.LogError("No Image Path.");
			}
			
			// The footer buttons are re-enabled after the rows so they sit below them, and the
			// legal-law buttons are then hidden.
			mShopTicketContainerTransform.Find("Z_Buttons").gameObject.SetActive(true);
			mShopTicketContainerTransform.Find("X_HowToButton").gameObject.SetActive(true);
			mShopTicketContainerTransform.transform.Find("Z_Buttons/ButtonTorihikiHou/Label").GetComponent<UILabel>().text = Message.ShopButtonTorihikiHou;
			mShopTicketContainerTransform.transform.Find("Z_Buttons/ButtonKessaiHou/Label").GetComponent<UILabel>().text = Message.ShopButtonKessaiHou;
			mShopTicketContainerTransform.transform.Find("Z_Buttons/ButtonTorihikiHou").gameObject.SetActive(false);
			mShopTicketContainerTransform.transform.Find("Z_Buttons/ButtonKessaiHou").gameObject.SetActive(false);


			//どこみての注釈
			mShopTicketContainerTransform.transform.Find("X_HowToButton/Label").GetComponent<UILabel>().text = Message.ShopHowToUnlimitedTicket;
			
			// The template is parked under the popup root and hidden so it is not laid out as a
			// ticket.
			buyTicket.transform.parent = this.transform;
			buyTicket.SetActive(false);
			
			// Reposition runs while the container may still be inactive; ChangeTab activates it
			// afterwards.
			mUnlimitedTicketContainer.GetComponent<UITable>().Reposition();
			isCreatedUnlimitedTicket = true;
		}
	}

	/// <summary>
	/// 歳盤権画面更新
	/// </summary>
	private void UpdateUnlimiteTicketContainer()
	{
		// Does nothing until the ticket container exists; otherwise it hides the container and
		// starts the refresh.
		if (!isCreatedUnlimitedTicket)
		{
			return;
		}

		// Stays hidden until UpdateUnlimiteTicket has updated the rows.
		mUnlimitedTicketContainer.SetActive (false);

		StartCoroutine (UpdateUnlimiteTicket());
	}

	private IEnumerator UpdateUnlimiteTicket()
	{
		// After a ticket purchase the shop data is refetched, but the rows are not rebuilt.
		yield return StartCoroutine (GetShopInfo());

		// Every child whose name parses as an integer is a cloned ticket row. Each one gets the
		// tinted color and a disabled collider, so no ticket can be bought again until the popup
		// is reopened.
		foreach (Transform ticketChiled in mUnlimitedTicketContainer.transform)
		{
			int items;
			// Non-numeric children such as Z_Buttons and X_HowToButton fail the parse and are left
			// alone.
			bool isItems = int.TryParse (ticketChiled.gameObject.name, out items);
			if (isItems)
			{
				UISprite buyButtonSprite = ticketChiled.Find("BuyButton").GetComponent<UISprite>();
				BoxCollider buyButtonCollider = ticketChiled.Find("BuyButton").GetComponent<BoxCollider>();
				Color lColor = new Color();
				if (ColorUtility.TryParseHtmlString("#878787B5", out lColor))
				{
					buyButtonSprite.color = lColor;
				}
				buyButtonCollider.enabled = false;
			}
		}
		// Reactivated once the rows are updated.
		mUnlimitedTicketContainer.SetActive (true);
	}

	/// <summary>
	/// 限定アイテムの表示時間
	/// </summary>
	private void IsLimitedItemCountDown()
	{
		// The shared limited-item clock advances every frame, even on tabs where uLimitedItemList
		// is null.
		nowLimitedItemTime = nowLimitedItemTime.AddSeconds(Time.deltaTime);
		if (uLimitedItemList != null)
		{
			// The keys are copied first because LimitedItemCountDown writes into
			// isLimitedItemCount, and writing to a Dictionary while enumerating it invalidates the
			// enumerator.
			List <string> keys = new List<string>(isLimitedItemCount.Keys);
			foreach (string productId in keys)
			{
				// Only products still running and present in the currently selected type's list
				// are updated; the other type's labels freeze until its tab is shown.
				if (isLimitedItemCount[productId] && uLimitedItemList.ContainsKey(productId.ToString()))
				{
					LimitedItemCountDown(productId.ToString(), uLimitedItemList[productId.ToString()]);
				}
			}
		}
	}
	
	//限定アイテムのカウントを表示する。
	private void LimitedItemCountDown(string productId, Dictionary<string, object> limitedItem)
	{
		// limit_time is parsed again every frame from the stored string.
		DateTime limitedTime = DateTime.Parse(limitedItem["limit_time"].ToString());
		// The remaining time is the end time minus the shared clock; for example 2 h 0 m 5 s left
		// shows 2, 0, 5 in the hour format.
		TimeSpan limitedItemTimes = limitedTime - nowLimitedItemTime;
		UILabel limitedItemLabel = limitedItem["label"] as UILabel;
		// A span of zero still counts as running, so the label reads all zeros for one more frame
		// before expiry is recorded.
		if (limitedItemTimes.TotalSeconds >= 0)
		{
			string limitedItemText = string.Empty;
			if(limitedItemTimes.Days > 0)
			{
				limitedItemText = string.Format(Message.ShopLimitedItemCountDownDate, limitedItemTimes.Days);
			}
			else
			{
				limitedItemText = string.Format(Message.ShopLimitedItemCountDownHour, Mathf.Abs(limitedItemTimes.Hours), Mathf.Abs(limitedItemTimes.Minutes), Mathf.Abs(limitedItemTimes.Seconds));
			}
			limitedItemLabel.text = limitedItemText;
		}
		else
		{
			// Once past, the product is flagged as stopped and the label is set once to 00:00:00;
			// later frames skip it.
			isLimitedItemCount[productId.ToString()] = false;
			limitedItemLabel.text = "00:00:00";
		}
	}

	/// <summary>
	/// 歳盤券時間カウントダウン
	/// </summary>
	private void UnlimitedTicketCountDown()
	{
		// The header ticket clock advances independently of the limited-item clock.
		nowTime = nowTime.AddSeconds(Time.deltaTime);
		
		diffTime = limitTime - nowTime;
		
		// A non-negative difference means the ticket is still active. Hours, Minutes and Seconds
		// are the components below one day, so the Days part of the span is not shown.
		if(diffTime.TotalSeconds >= 0)
		{
			mUnlimitedTicket.text = Message.ShopHeaderUnlimitedTicket;
			// Mathf.Abs on each component only matters when the span is negative, which this
			// branch excludes.
			mRemainingTime.text = string.Format(Message.ShopHeaderUnlimitedTicketTime, Mathf.Abs(diffTime.Hours), Mathf.Abs(diffTime.Minutes), Mathf.Abs(diffTime.Seconds));
		}
		else
		{
			// Expired or never seeded: the no-ticket text is shown and the remaining time is
			// blank, every frame.
			mUnlimitedTicket.text = Message.ShopHeaderNoUnlimitedTicket;
			mRemainingTime.text = string.Empty;
		}
	}

	/// <summary>
	/// 歳盤時間の設定
	/// </summary>
	private void SetUnlimitedTicket()
	{
		// Seeds the header countdown from UserDao when TicketUseStatus is 1. Any other status, or
		// no ticket info, writes the no-ticket text but leaves limitTime and nowTime as they were.
		if(UserDao.UnlimitedTicketInfo != null)
		{
			if(UserDao.UnlimitedTicketInfo.TicketUseStatus == 1)
			{
				// LimitTime and NowTime are server strings; DateTime.Parse throws if either is
				// malformed.
				uUnlimitedTicketTime = UserDao.UnlimitedTicketInfo.LimitTime;
				uNowTime = UserDao.UnlimitedTicketInfo.NowTime;
				
				// Seeding nowTime from the server keeps the countdown independent of the device
				// clock.
				limitTime = DateTime.Parse(uUnlimitedTicketTime);
				nowTime = DateTime.Parse(uNowTime);
			}
			else
			{
				// Update's countdown rewrites these labels every frame anyway, based on the stored
				// times.
				mUnlimitedTicket.text = Message.ShopHeaderNoUnlimitedTicket;
				mRemainingTime.text = string.Empty;
			}
		}
		else
		{
			mUnlimitedTicket.text = Message.ShopHeaderNoUnlimitedTicket;
			mRemainingTime.text = string.Empty;
		}
	}

	/// <summary>
	/// タブをクリックしたときの処理
	/// </summary>
	private void SetTabEvent()
	{
		// Called once from ShowShopTask. A second call would add a second delegate to each tab and
		// fire every handler twice.
		EventDelegate point = new EventDelegate(this, "OnPointButton");
		mPointTabEvent.onClick.Add(point);
		
		EventDelegate heart = new EventDelegate(this, "OnHeartButton");
		mHeartTabEvent.onClick.Add(heart);
		
		EventDelegate subscribe = new EventDelegate(this, "OnSubscribeButton");
		mSubscribeTabEvent.onClick.Add(subscribe);
		
		EventDelegate unlimitedTicket = new EventDelegate(this, "OnUnlimitedTicketButton");
		mUnlimitedTicketTabEvent.onClick.Add(unlimitedTicket);
	}

	/// <summary>
	/// Returns whatever TryParseHtmlString leaves in color; a failed parse is not reported.
	/// </summary>
	private Color GetColor(string colorCode)
	{
		Color color;
		ColorUtility.TryParseHtmlString(colorCode, out color);
		return color;
	}

	/// <summary>
	/// 履歴切り替えボタンの色と文字を変更
	/// </summary>
	private void SetChangeTab(MAIN_TAB changeTab)
	{
		// Restyles the shop/history header tabs. Both keep the same background color and swap
		// on/off sprites, and the label colors invert, so the selected tab's text uses the plain
		// color while the other uses the background color. NOW_TAB is updated to match.
		Transform tChangeTab01 = changeShopHistoryTab.Find("ShopTab");
		Transform tChangeTab02 = changeShopHistoryTab.Find("HistoryTab");
		
		tChangeTab01.Find("Label").GetComponent<UILabel>().text = Message.ShopHeaderTabShop;
		tChangeTab02.Find("Label").GetComponent<UILabel>().text = Message.ShopHeaderTabHistory;
		
		// Used both as the tab background and as the unselected text color.
		Color bg = GetColor ("#CE5296FF");
		Color unSelectLabel = GetColor ("#FFFFFF");
		
		//背景色を先に設定
		tChangeTab01.GetComponent<UISprite>().color = bg;
		tChangeTab02.GetComponent<UISprite>().color = bg;
		
		//背景をオンオフで決める
		if (changeTab == MAIN_TAB.SHOP)
		{
			// Shop selected: the shop tab gets the on sprite and plain text, and the history tab
			// the off sprite and history-off icon.
			tChangeTab01.GetComponent<UISprite>().spriteName = "tab_rank_on1";
			tChangeTab02.GetComponent<UISprite>().spriteName = "tab_rank_off2";
			
			tChangeTab01.Find("Label").GetComponent<UILabel>().color = unSelectLabel;
			tChangeTab01.Find("Label").GetComponent<UILabel>().effectColor = unSelectLabel;
			tChangeTab02.Find("Label").GetComponent<UILabel>().color = bg;
			tChangeTab02.Find("Label").GetComponent<UILabel>().effectColor = bg;
			
			tChangeTab01.Find("Icon").GetComponent<UISprite>().color = unSelectLabel;
			tChangeTab02.Find("Icon").GetComponent<UISprite>().spriteName = "ic_history_off";
			NOW_TAB = 0;
		}
		else if (changeTab == MAIN_TAB.HISTORY)
		{
			// History selected: the sprites and colors are mirrored.
			tChangeTab01.GetComponent<UISprite>().spriteName = "tab_rank_off1";
			tChangeTab02.GetComponent<UISprite>().spriteName = "tab_rank_on2";
			
			tChangeTab01.Find("Label").GetComponent<UILabel>().color = bg;
			tChangeTab01.Find("Label").GetComponent<UILabel>().effectColor = bg;
			tChangeTab02.Find("Label").GetComponent<UILabel>().color = unSelectLabel;
			tChangeTab02.Find("Label").GetComponent<UILabel>().effectColor = unSelectLabel;
			
			tChangeTab01.Find("Icon").GetComponent<UISprite>().color = bg;
			tChangeTab02.Find("Icon").GetComponent<UISprite>().spriteName = "info_icon_history";
			NOW_TAB = 1;
		}
	}
	
	/// <summary>
	/// 履歴切り替えタグのイベント設定
	/// </summary>
	private void SetChangeToHistoryTabEvent()
	{
		// Wired once from ShowShopTask; the shop tab's handler is wired from ShowHistoryTask.
		UIEventTrigger changeTab = changeShopHistoryTab.Find("HistoryTab").GetComponent<UIEventTrigger>();
		EventDelegate tab = new EventDelegate(this, "OnHistoryTab");
		changeTab.onClick.Add(tab);
	}

	//Shopタブの制御
	private IEnumerator ShowShopTask()
	{
		//情報更新
		yield return StartCoroutine(GetShopInfo());
		// Store data is fetched after the shop API because its product ids come from the lists
		// GetShopInfo filled. Header setup, the finish popup and the menu reveal all need both
		// loads done.
		yield return StartCoroutine(GetStoreInfo());

		//履歴切り替えタグの処理
		SetChangeToHistoryTabEvent();

		//ヘッダの作成
		SetPopupHeaderPoint();

		//歳盤チケット時間取得
		SetUnlimitedTicket();

		//歳盤終了メッセージ
		UnlimitedTicketFinishPopup();

		//-----初期表示画面セットアップ
		if (NOW_TAB == 0)
		{
			// ShowShopMenu reveals the menu and starts the first ChangeTab and the
			// pending-purchase check; the close button appears at the same time.
			ShowShopMenu();
			mCloseButton.gameObject.SetActive(true);
		}
		else if (NOW_TAB == 1)
		{
			// In the history view the shop tab and scroll stay hidden; ShowHistoryTask reveals the
			// history menu later.
			mShopTab.gameObject.SetActive(false);
			mShopScroll.gameObject.SetActive(false);
		}

		//----- タブの設定
		SetTabEvent();

		// ショップチュートリアル表示
		GameObject unlimitedTicketTutorialPanel = transform.Find("ShopMenu/UnlimitedTicketTutorialPanel").gameObject;
		// The shop tutorial is skipped while the ticket tutorial panel is up, so the two never
		// overlap.
		if (unlimitedTicketTutorialPanel.activeSelf == false)
		{
			ShowTutorial();
		}
	}

	private void ShowAgeVerify()
	{
		// Reads the stored birthday first. With a usable 8-digit value it picks the age band and
		// closes at once; otherwise it shows the age panel and hides both close controls until a
		// band is chosen.
		isShowAgeVerify = true;
        
		if (UserDao.BirthDay != 0) 
		{
			if (UserDao.BirthDay.ToString().Length == 8)
			{
				string birthDay = UserDao.BirthDay.ToString();
				// Parses year, month and day from the 8 digits. A month or day outside the
				// calendar makes the DateTime constructor throw.
				DateTime birthDate = new DateTime(int.Parse(birthDay.Substring(0, 4)), int.Parse(birthDay.Substring(4, 2)), int.Parse(birthDay.Substring(6, 2)));
				DateTime today = DateTime.Today;

				// Year difference minus one if this year's birthday has not come yet. A year
				// difference of 16 with the birthday still ahead gives 15.
				int age = today.Year - birthDate.Year;
				
				age -= birthDate > today.AddYears(-age) ? 1 : 0;
				
				// Under 16 selects band 1, 16 to 19 selects band 2, and 20 or over selects band 3.
				if(age < 16)
				{
					OnAgeType1Button();
				}
				else if(16 <= age && age < 20)
				{
					OnAgeType2Button();
				}
				else
				{
					OnAgeType3Button();
				}
				return;
			}
		}

		// The panel fades in from alpha 0 through its TweenAlpha; it is activated after the tween
		// is enabled so it starts at 0.
		UIWidget widget = mAgeVerify.GetComponent<UIWidget>();
		TweenAlpha tween = mAgeVerify.GetComponent<TweenAlpha>();

		widget.alpha = 0f;
		tween.enabled = true;
		mAgeVerify.gameObject.SetActive(true);
		// The close button and the close zone are hidden so the panel can only be left by choosing
		// an age band.
		mCloseButton.gameObject.SetActive(false);
		transform.Find("CloseZoneButton").gameObject.SetActive(false);
	}

	private IEnumerator CloseAgeVerify(int ageType)
	{
		// Ignored unless the panel was opened by ShowAgeVerify, so each open is closed once.
		if (!isShowAgeVerify) {
			yield break;
		}
		isShowAgeVerify = false;
		TweenAlpha tween = mAgeVerify.GetComponent<TweenAlpha>();
		// Fades the panel out. Bands 1 and 2 then ask for confirmation while it fades; band 3
		// waits for the fade to finish.
		tween.PlayReverse();
		
		if(ageType != 3)
		{
			// isYes is set only by the Yes button and isDone only by No or the message's callback.
			// Yes therefore leaves the loop running until that callback fires.
			bool isYes = false;
			bool isDone = false;
			MessagePopup.Format format = new MessagePopup.Format();
			format.SetButton(Message.Yes, () => 
			                 {
				isYes = true;
				CommonPopupManager.ClosePopup();
			}, Message.No, () => 
			                 {
				isDone = true;
				CommonPopupManager.ClosePopup();
			});
			
			// The confirmation shows this month's total payment against the band's limit, e.g.
			// 1200 against 5000 for band 1.
			string message = string.Format(Message.ShopParentConfirm, mMonthTotalPayment, mMonthPaymentLimit);
			
			CommonPopupManager.ShowSmallPopupMessage(message, () => 
			                                         {
				isDone = true;
			}, format: format);
			
			// Polls once per frame until the message is dismissed.
			while (!isDone)
			{
				yield return null;
			}
			
			// Only Yes records AGE_VERIFY_FLAG and reveals the shop; No just closes the popup on
			// top.
			if(isYes)
			{
				SessionData.Set<bool> (SessionDataKey.AGE_VERIFY_FLAG, true);
				mAgeVerify.gameObject.SetActive(false);
				
				ShowShopMenu();
			}
			else
			{
				CommonPopupManager.ClosePopup();
			}
		}
		else
		{
			// Band 3 records the flag without asking and waits the tween's duration so the fade
			// finishes before the panel is deactivated.
			SessionData.Set<bool> (SessionDataKey.AGE_VERIFY_FLAG, true);
			yield return new WaitForSeconds(tween.duration);
			mAgeVerify.gameObject.SetActive(false);
			
			ShowShopMenu();
		}
		
		// The close controls come back on every path, including after No.
		mCloseButton.gameObject.SetActive(true);
		transform.Find("CloseZoneButton").gameObject.SetActive(true);
	}

	private void ShowShopMenu()
	{
		// Reveals the shop menu. The starting tab comes from SHOP_POPUP_TAB, and any history value
		// falls back to POINT. It then starts the tab switch and the pending-purchase check as two
		// parallel coroutines.
		TweenAlpha tween = mShopMenu.GetComponent<TweenAlpha>();

		tween.enabled = true;
		mShopMenu.gameObject.SetActive(true);

		// POINT is also the default when nothing was stored.
		ShopPopup.TAB nextTab = SessionData.Get<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.POINT);
		if (nextTab == ShopPopup.TAB.POINT)
		{
			mShopTabBar.localPosition = mTabTweenPositionPoint;
		}
		else if (nextTab == ShopPopup.TAB.SUBSCRIBE)
		{
			mShopTabBar.localPosition = mTabTweenPositionSubscribe;
		}
		else if (nextTab == ShopPopup.TAB.HEART)
		{
			mShopTabBar.localPosition = mTabTweenPositionHeart;
		}
		else if (nextTab == ShopPopup.TAB.UNLIMITED_TICKET)
		{
			mShopTabBar.localPosition = mTabTweenPositionUnlimitedTicket;
		}
		else
		{
			// History values are normalized to POINT so ChangeTab only ever receives a shop tab.
			nextTab = ShopPopup.TAB.POINT;
			mShopTabBar.localPosition = mTabTweenPositionPoint;
		}
		// The bar is already placed above; because isShopFirst is still true, ChangeTab keeps it
		// there and only fades the container in.
		StartCoroutine(ChangeTab(nextTab));
		// Runs alongside the tab switch, so the restore message can appear while the first
		// container fades in.
		StartCoroutine(CheckPurchased());
	}

	//再購入確認
	private IEnumerator CheckPurchased()
	{
		// Looks for purchases the store reports as already bought but not yet processed. Each one
		// is pushed through the purchase handlers again. The three lists are enumerated in turn,
		// so each must be non-null once this block is entered.
		if (mPointItemList != null || mHeartItemList != null || mUnlimitedTicketItemList != null)
		{
			// checkList holds every point, heart and ticket product id, in that order.
			List<string> checkList = new List<string>();
			List<string> purchasedList = new List<string>();
			
			foreach (Dictionary<string, object> map in mPointItemList)
			{
				checkList.Add((string)map["product_id"]);
			}
			foreach (Dictionary<string, object> map in mHeartItemList)
			{
				checkList.Add((string)map["product_id"]);
			}
			foreach (Dictionary<string, object> map in mUnlimitedTicketItemList)
			{
				checkList.Add((string)map["product_id"]);
			}
			
			// A plugin result of -1 is the success code used throughout this class. The purchased
			// dictionary must hold a bool for every checked id, since each value is cast directly.
			yield return StartCoroutine(VCPurchase.Instance.CheckPurchased(checkList, false, (int pluginResult, Dictionary<string, object> purchased) => 
			                                                               {
				if (pluginResult == -1)
				{
					foreach(string productId in checkList)
					{
						bool isPurchased = (bool)purchased[productId];
						if (isPurchased)
						{
							purchasedList.Add(productId);
						}
					}
				}
			}));
			
			// isDone is set by the message's callback; the loop below polls each frame until then.
			bool isDone = false;
			if (0 < purchasedList.Count)
			{
				CommonPopupManager.ShowSmallPopupMessage(Message.ShopResumePurchase, () => {
					isDone = true;
				});
				
				while (!isDone)
				{
					yield return null;
				}
				
				// Every id goes to all three handlers. Each handler returns immediately when the
				// id is not in its own list, so only the matching one starts a purchase.
				foreach (string productId in purchasedList)
				{
					OnTapPoint(productId);
					OnTapHeart(productId);
					OnTapUnlimitedTicket(productId);
					
					// Each set flag only waits a single frame; it does not wait for that purchase
					// to finish.
					if (isBuyPointProcess)
					{
						yield return null;
					}
					if (isBuyHeartProcess)
					{
						yield return null;
					}
					if (isBuyUnlimitedTicketProcess)
					{
						yield return null;
					}
					
				}
				// Shown right after the loop, so it can appear before the purchases started above
				// have completed.
				CommonPopupManager.ShowSmallPopupMessage(Message.ShopPocessComp, () => {});
			}
		}
	}

	/// <summary>
	/// タブ切り替え
	/// </summary>
	/// <param name="nextTab">Next tab.</param>
	private IEnumerator ChangeTab(ShopPopup.TAB nextTab)
	{
		// Switches shop tabs. The first call jumps the bar and fades the new container in over the
		// bar tween's duration. Later calls slide the bar, fade the old container out in half that
		// duration, reset the scroll and fade the new one in. With a 0.4 s duration a switch takes
		// 0.2 + 0.4 = 0.6 s, during which other switches are dropped.
		if (isChanging)
		{
			yield break;
		}
		
		// Reselecting the current tab does nothing, except on the first call where mNowShopTab is
		// only the default.
		if (!isShopFirst && mNowShopTab == nextTab)
		{
			yield break;
		}
		
		// Raised before any container is built, so clicks during construction and animation are
		// ignored until the end.
		isChanging = true;
		
		// Only the four shop tabs are handled. Any other value leaves nextContainer null, which
		// fails below, so callers pass shop tabs only.
		GameObject nextContainer = null;
		Vector3 nextTabPosition = Vector3.zero;

		// Each branch also sets uLimitedItemList, giving the point or heart list to the countdown
		// or null for tabs without limited rows. It then builds the container if needed and plays
		// the tab's color tween forward.
		if (nextTab == ShopPopup.TAB.POINT)
		{
			// ポイント
            uLimitedItemList = uLimitedItemPointList;
			// CreatePointContainer returns at once if the container was already built.
			nextContainer = mPointContainer;
			nextTabPosition = mTabTweenPositionPoint;
			CreatePointContainer();
			mPointTabTween.PlayForward();
		}
		else if (nextTab == ShopPopup.TAB.SUBSCRIBE)
		{
			// 契約アイテム
            uLimitedItemList = null;
			// CreateSubscribeContainer is also a one-time build.
			nextContainer = mSubscribeContainer;
			nextTabPosition = mTabTweenPositionSubscribe;
			CreateSubscribeContainer();
			mSubscribeTabTween.PlayForward();
		}
		else if (nextTab == ShopPopup.TAB.HEART)
		{
			// ハートアイテム
           uLimitedItemList = uLimitedItemHeartList;
			// CreateHeartContainer is a one-time build unless UpdateHeartGrid cleared its flag.
			nextContainer = mHeartContainer;
			nextTabPosition = mTabTweenPositionHeart;
			CreateHeartContainer();
			mHeartTabTween.PlayForward();
		}
		else if (nextTab == ShopPopup.TAB.UNLIMITED_TICKET)
		{
			// 限界ZEROアイテム
           uLimitedItemList = null;
			// CreateUnlimitedTicketContainer is a one-time build.
			nextContainer = mUnlimitedTicketContainer;
			nextTabPosition = mTabTweenPositionUnlimitedTicket;
			CreateUnlimitedTicketContainer();
			mUnlimitedTicketTabTween.PlayForward();
		}
		
		// First display: no previous container to hide and no slide.
		if (isShopFirst)
		{
			// The bar jumps straight to the target instead of tweening.
			mShopTabBar.localPosition = nextTabPosition;
			nextContainer.GetComponent<UIWidget>().alpha = 0f;
			nextContainer.SetActive(true);
			TweenAlpha visiblTween = nextContainer.GetComponent<TweenAlpha>();
			visiblTween.from = 0f;
			visiblTween.to = 1f;
			// The fade uses the bar tween's duration so first display and later switches feel the
			// same length.
			visiblTween.duration = mShopTabBarTween.duration;
			visiblTween.ResetToBeginning();
			visiblTween.PlayForward();
			yield return new WaitForSeconds(visiblTween.duration);
		}
		else
		{
			// The slide runs from wherever the bar currently is, so a bar caught mid-animation
			// still ends on the right tab.
			mShopTabBarTween.from = mShopTabBar.localPosition;
			mShopTabBarTween.to = nextTabPosition;
			
			mShopTabBarTween.ResetToBeginning();
			mShopTabBarTween.PlayForward();
			
			// Finds the outgoing container from mNowShopTab and plays its tab color tween in
			// reverse.
			GameObject nowContainer = null;
			if (mNowShopTab == ShopPopup.TAB.POINT)
			{
				nowContainer = mPointContainer;
				mPointTabTween.PlayReverse();
			}
			else if (mNowShopTab == ShopPopup.TAB.SUBSCRIBE)
			{
				nowContainer = mSubscribeContainer;
				mSubscribeTabTween.PlayReverse();
			}
			else if (mNowShopTab == ShopPopup.TAB.HEART)
			{
				nowContainer = mHeartContainer;
				mHeartTabTween.PlayReverse();
			}
			else if (mNowShopTab == ShopPopup.TAB.UNLIMITED_TICKET)
			{
				nowContainer = mUnlimitedTicketContainer;
				mUnlimitedTicketTabTween.PlayReverse();
			}
			// mNowShopTab always holds one of the four shop tabs after the first switch, so
			// nowContainer is set here.
			TweenAlpha invisiblTween = nowContainer.GetComponent<TweenAlpha>();
			invisiblTween.from = 1f;
			invisiblTween.to = 0f;
			// The fade-out takes half the slide time, so the old content is gone before the slide
			// ends.
			invisiblTween.duration = mShopTabBarTween.duration / 2;
			invisiblTween.ResetToBeginning();
			invisiblTween.PlayForward();
			yield return new WaitForSeconds(invisiblTween.duration);
			
			nowContainer.SetActive(false);

			// Scroll position and clip offset go back to the top before the new container shows,
			// so it never opens mid-list.
			mShopScrollView.DisableSpring();
			mShopScroll.localPosition = new Vector3 (mShopScroll.localPosition.x, 0f, mShopScroll.localPosition.z);
			mShopScrollPanel.clipOffset = Vector2.zero;

			// Alpha is zeroed before activation so the container does not flash at full opacity.
			nextContainer.GetComponent<UIWidget>().alpha = 0f;
			nextContainer.SetActive(true);
			TweenAlpha visiblTween = nextContainer.GetComponent<TweenAlpha>();
			visiblTween.from = 0f;
			visiblTween.to = 1f;
			visiblTween.duration = mShopTabBarTween.duration;
			visiblTween.ResetToBeginning();
			visiblTween.PlayForward();
			yield return new WaitForSeconds(visiblTween.duration);
		}
		
		
		// The tab is recorded only after the animation, so a reselect during the switch is dropped
		// by isChanging rather than by the same-tab check.
		mNowShopTab = nextTab;
		
		isChanging = false;
		// Cleared last, so the next call uses the slide path.
		isShopFirst = false;
	}

	/// <summary>
	/// 計算機対応「ショップデータ取得」
	/// </summary>
	/// <remarks>
	/// サービスサーバへショップデータ取得を要求する。
	/// </remarks>
	private IEnumerator GetShopInfo()
	{
		// Fetches the shop catalogue and URLs. It replaces all four item lists and many fields,
		// then recalculates the two sale badges.
		string responseData = string.Empty;
		IDictionary<string, object> post = new Dictionary<string, object>();
		// Always sends 1 for the bonus item flag.
		post.Add("bonus_set_appli_flag", 1);	// ボーナスアイテムフラグ
		// The response callback only stores the text; parsing waits until the request enumerator
		// has finished.
		IEnumerator process = CommonWebRequest.Api("/api/get_shop_api.php", post, (string response) => {
			responseData = response;
		});
		
		// The request enumerator is advanced by hand, one step per frame, until MoveNext returns
		// false.
		while (process.MoveNext())
		{
			yield return null;
		}
		
		// The response must be a JSON object. Every key read with the indexer below must be
		// present, or a KeyNotFoundException stops the coroutine.
		IDictionary<string, object> responseDataMap = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		
		// The as-casts give null for a missing-list value rather than throwing; builders check for
		// null before using a list.
		mPointItemList = responseDataMap["point_item"] as System.Collections.IList;
		mSubscribeItemList = responseDataMap["subscribe_item"] as System.Collections.IList;
		mHeartItemList = responseDataMap["heart_item"] as System.Collections.IList;
		mUnlimitedTicketItemList = responseDataMap["unlimited_ticket_item"] as System.Collections.IList;
		// Used by CreateUnlimitedTicketContainer to decide whether to show the no-ticket
		// placeholder.
		mUnlimitedTicketNoItemName = (string)responseDataMap["unlimited_ticket_no_item"];
		
		
		mBeginerHelpUrl = (string)responseDataMap["beginner_help_url"];
		mSubscribeHelpUrl = (string)responseDataMap["subscribe_help_url"];
		mTorihikiHouUrl = (string)responseDataMap["laws_torihiki_url"];
		mKessaiHouUrl = (string)responseDataMap["laws_kessai_url"];
		mPointHelpUrl = (string)responseDataMap["point_help_url"];
		mHeartHelpUrl = (string)responseDataMap["heart_help_url"];
		mHowToSubscribeUrl = (string)responseDataMap["how_to_subscribe_url"];
		mBonusItemUrl = (string)responseDataMap["bonus_item_url"];
		mUnlimitedTicketHelpUrl = (string)responseDataMap["unlimited_ticket_help"];
		// Starting point for the total that purchases add to during this popup.
		mMonthTotalPayment = Convert.ToInt32(responseDataMap["month_total_payment"]);

		// These three keys are optional. When absent, the previous values are kept rather than
		// cleared.
		if (responseDataMap.ContainsKey("subscription_start_date"))
		{
			mSubscriptionStartDate = (string)responseDataMap["subscription_start_date"];
		}
		if (responseDataMap.ContainsKey("subscription_end_date"))
		{
			mSubscriptionEndDate = (string)responseDataMap["subscription_end_date"];
		}
		// The invalid member ticket count is optional and keeps its old value when missing.
		if (responseDataMap.ContainsKey("invalid_member_ticket")) {
			invalidMemberStoryTicketNum = Convert.ToInt32(responseDataMap["invalid_member_ticket"]);
		}

		// plan_info_img is resolved through MasterDao.SetPathUrl; CreateSubscribeContainer skips
		// the load when the result is empty.
		shopPlanInfoImgUrl = MasterDao.SetPathUrl((string)responseDataMap["plan_info_img"], MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
		
		// Both badges depend on the freshly loaded lists, so they are recalculated after every
		// fetch.
		SetSaleIcon ();
		SetHeartSaleIcon ();
	}

	///<summary>
	/// ゴールド折り畳み時のアイコン表示非表示
	/// </summary>
	private void SetSaleIcon()
	{
		// The badge is on only when UserDao.SaleFlag is set and at least one point item has
		// positive sale_point and limit_count. With SaleFlag set and an empty list, the loop body
		// never runs and the badge keeps its previous state.
		if (UserDao.SaleFlag)
		{
			// The first qualifying item shows the badge and ends the loop; each item before it
			// hides the badge again.
			foreach (Dictionary<string, object> map in mPointItemList)
			{
				if (Convert.ToInt32 (map ["sale_point"]) > 0 && Convert.ToInt32 (map ["limit_count"]) > 0) { 
					mTabSaleIcon.SetActive (true);
					break;
				} else {
					mTabSaleIcon.SetActive (false);
				}
			}
		}
		else
		{
			// Without SaleFlag the badge is always hidden.
			mTabSaleIcon.SetActive(false);
		}
	}

	///<summary>
	///  ハート折り畳み時のアイコン表示非表示
	/// </summary>
	private void SetHeartSaleIcon()
	{
		// Heart version of SetSaleIcon, using sale_heart and limit_count, with the same empty-list
		// behaviour.
		if (UserDao.SaleFlag)
		{
			foreach (Dictionary<string, object> map in mHeartItemList)
			{
				if (Convert.ToInt32 (map ["sale_heart"]) > 0 && Convert.ToInt32 (map ["limit_count"]) > 0) { 
					mTabHeartSaleIcon.SetActive (true);
					break;
				} else {
					mTabHeartSaleIcon.SetActive (false);
				}
			}
		}
		else
		{
			mTabHeartSaleIcon.SetActive(false);
		}
	}

	// ポイント情報取得
	private IEnumerator GetPointList()
	{
		// Loads point history into PointHistoryDao.PointHistoryList, which CreateHistoryContainer
		// reads.
		yield return StartCoroutine(PointHistoryDao.Using(null));
	}

	/// <summary>
	/// 計算機対応「storeデータ取得」
	/// </summary>
	/// <remarks>
	/// ストアから商品データを取得する。
	/// </remarks>
	private IEnumerator GetStoreInfo()
	{
		// 商品のリスト
		List<string> itemList = new List<string>();
		// Collects product ids from point, subscription, heart and ticket items in that order;
		// null lists are skipped.
		if (mPointItemList != null)
		{
			foreach (Dictionary<string, object> map in mPointItemList)
			{
				itemList.Add((string)map["product_id"]);
				Dictionary<string, object> priceMap = new Dictionary<string, object>();
				priceMap = CreatePriceDic(map);
			}
		}
		
		if (mSubscribeItemList != null)
		{
			foreach (Dictionary<string, object> map in mSubscribeItemList)
			{
				itemList.Add((string)map["product_id"]);
				Dictionary<string, object> priceMap = new Dictionary<string, object>();
				priceMap = CreatePriceDic(map);
			}
		}
		
		if (mHeartItemList != null)
		{
			foreach (Dictionary<string, object> map in mHeartItemList)
			{
				itemList.Add((string)map["product_id"]);
				Dictionary<string, object> priceMap = new Dictionary<string, object>();
				priceMap = CreatePriceDic(map);
			}
		}
		if (mUnlimitedTicketItemList != null)
		{
			foreach (Dictionary<string, object> map in mUnlimitedTicketItemList)
			{
				itemList.Add((string)map["product_id"]);
				Dictionary<string, object> priceMap = new Dictionary<string, object>();
				priceMap = CreatePriceDic(map);
			}
		}
		
		// Ids are requested in batches of at most 19. For example 45 ids go out as 19, 19 and 7.
		while (itemList.Count > 0)
		{
			// The batch is copied into a new list before RemoveRange so the request does not see
			// the list shrink.
			IList itemSubList = new List<string>(itemList.GetRange(0, Math.Min(19, itemList.Count)));
			itemList.RemoveRange(0, itemSubList.Count);
			
			yield return StartCoroutine(VCPurchase.Instance.GetProducts(itemSubList, true, 
			                                                            (int pluginResult, Dictionary<string, object> products) => 
			                                                            {
				// Only successful batches are stored; a failed batch leaves those ids out and
				// GetPrice shows ShopPriceNo for them.
				if (pluginResult == -1)
				{
					foreach (KeyValuePair<string, object> kv in products)
					{
						//GetProductを格納する
						if (!mProductMap.ContainsKey(kv.Key))
						{
							// An id that is already cached keeps its first store data for the
							// popup's lifetime.
							mProductMap.Add(kv.Key, kv.Value);
						}
					}
				}
			}));
		}
	}

	/// <summary>
	/// 価格情報のDictionaryを作成する
	/// </summary>
	/// <returns>Dictionary.</returns>
	/// <param name="map">Map.</param>
	private Dictionary<string, object> CreatePriceDic(Dictionary<string, object> map)
	{
		//価格情報のDictionaryを作成する
		Dictionary<string, object> priceMap = new Dictionary<string, object>();
		// Returns {"price": "¥" + price with group separators}. For example 1200 becomes ¥1,200
		// under a comma separator, because "#,0" follows the current culture. A null or empty map
		// returns null.
		if (map != null && map.Count != 0)
		{
			// price is read with the indexer and converted with Convert.ToInt32, so the key must
			// exist and hold a number.
			string beforePrice = string.Format("¥{0}" ,Convert.ToInt32(map["price"]).ToString("#,0"));
			priceMap.Add("price", beforePrice);
		}
		else
		{
			// The caller receives null, not an empty dictionary.
			priceMap = null;
		}
		
		return priceMap;
	}

	//----- 計算機処理
	/// <summary>
	/// 課金して支援する（支援フラグ、有効期限セット）
	/// </summary>
	/// <param name="productId">Product id.</param>
	public void OnTapSubscribe(string productId)
	{
		// The coroutine does the work so the button click returns at once.
		StartCoroutine(OnTapSubscribeTask(productId));
	}
	
	/// <summary>
	/// 契約処理。
	/// </summary>
	/// <param name="productId">商品ID。</param>
	private IEnumerator OnTapSubscribeTask(string productId)
	{
		//課金ストアから取得した情報の取得
		int price = 0;
		// The integer price is looked up first so a NORMAL result can be added to the monthly
		// total.
		foreach (Dictionary<string, object> map in mSubscribeItemList)
		{
			if (productId.Equals((string)map["product_id"]))
			{
				price = Convert.ToInt32(map["price"]);
				break;
			}
		}
		
		// Members are asked to confirm, because buying again while subscribed is allowed but
		// flagged. Non-members go straight to the purchase.
		if (0 < UserDao.SubscriptionContinuedMonths)
		{
			//注意メッセージ表示
			bool isDone = false;
			// isYes is set only by the Yes button, and isDone by No or the message's callback. Yes
			// therefore waits until the callback ends the loop.
			bool isYes = false;
			MessagePopup.Format format = new MessagePopup.Format();
			format.SetButton(Message.Yes, () => 
			                 {
				isYes = true;
				CommonPopupManager.ClosePopup();
			}, Message.No, () => 
			                 {
				isDone = true;
				CommonPopupManager.ClosePopup();
			});
			// The name comes from the last subscription item matching the id, used only in the
			// confirmation text.
			string subscribeName = string.Empty;
			//課金ストアから取得した情報の取得
			foreach (Dictionary<string, object> map in mSubscribeItemList)
			{
				if (productId.Equals((string)map["product_id"]))
				{
					subscribeName = (string)map["name"];
				}
			}
			string message = string.Format(Message.ShopSubscribeConform, subscribeName, GetPrice(productId));
			
			CommonPopupManager.ShowSmallPopupMessage(message, () => {
				isDone = true;
			}, format: format);
			
			while (!isDone)
			{
				yield return null;
			}
			// Anything but Yes cancels before the store is contacted.
			if (!isYes)
			{
				yield break;
			}
		}
		
		// The loading panel stays up until the purchase callback hides it.
		CommonWebRequest.GetLoadingPanel().Visible(700);
		string priceText = GetPrice(productId);
		var priceData = new Dictionary<string, object>();
		priceData.Add(PARAM_KEY_PF_PRICE, priceText);

		// Copied out of the callback so the result can be checked after the purchase coroutine
		// ends.
		VCPurchase.PURCHASE_API_RESULT result = VCPurchase.PURCHASE_API_RESULT.NONE;
		yield return StartCoroutine(VCPurchase.Instance.StartPurchase(productId, true, priceData, (int pluginResult, VCPurchase.PURCHASE_API_RESULT apiResult, ApiResponseInfo apiResponse) => 
		                                                              {
			// All three type flags are passed as false, so a NORMAL result only updates user data
			// and sends tracking. The subscription refresh happens after the purchase coroutine
			// ends.
			CommonWebRequest.GetLoadingPanel().Invisibul();
			//購入完了と失敗のメッセージ
			CheckPurchaseResult(productId, pluginResult, apiResult, apiResponse, false, false, false, (bool retry) => 
			       {
				// A retry restarts the whole flow, including the member confirmation.
				if (retry)
				{
					OnTapSubscribe(productId);
				}
			});

			// Only a NORMAL result counts toward the monthly total.
			if (apiResult == VCPurchase.PURCHASE_API_RESULT.NORMAL)
			{
				mMonthTotalPayment += price;
			}
			result = apiResult;
		}));
		
		// Both NORMAL and SUB_NORMAL refresh user data from the server and redraw the header,
		// which also refreshes the subscription tab.
		if (result == VCPurchase.PURCHASE_API_RESULT.NORMAL || result == VCPurchase.PURCHASE_API_RESULT.SUB_NORMAL)
		{
			//User-API最新情報更新
			IDictionary<string, object> sendDic = new Dictionary<string, object>();
			
			// Device info is sent with the user API call; its response is expected to update
			// UserDao.
			sendDic["country_code"] = DeviceInfo.Country;
			sendDic["language_code"] = DeviceInfo.Language;
			sendDic["device_time"] = DeviceInfo.DeviceTime;
			sendDic["connection_type"] = DeviceInfo.ConnectType;
			sendDic["push_notification_setting_flag"] = (DeviceInfo.PushNotificationSettings ? 1 : 0).ToString();
			yield return StartCoroutine(CommonWebRequest.Api("/api/user_api.php", sendDic, null));
			// Redrawn after the user API so the header reflects the new membership.
			SetPopupHeaderPoint();

			//会員特典画面へ（通常購入成功の場合）
			if (0 < UserDao.SubscriptionContinuedMonths)
			{
				// After refresh the member test decides the message. SUB_NORMAL shows its notice;
				// NORMAL with a pending bonus gacha goes to the gacha scene.
				if (result == VCPurchase.PURCHASE_API_RESULT.SUB_NORMAL)
				{
					CommonPopupManager.ShowSmallPopupMessage(Message.ShopSubscribeDeprivation, () => {});
				}
				else if (UserDao.BonusPlayGachaSeriesId > 0)
				{
					// ボーナスガチャ入場設定した後、ガチャ画面遷移
					SessionData.Set<int> (SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, UserDao.BonusPlayGachaSeriesId);
					// The id is stored in SessionData and cleared here, so the redirect happens
					// once.
					UserDao.BonusPlayGachaSeriesId = 0;
					StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
				}
			}
			else
			{
				// Still not a member after the refresh: shows the expired message.
				CommonPopupManager.ShowSmallPopupMessage(Message.ShopSubscribeExpired, () => {});
			}
		}
	}

	/// <summary>
	/// 課金結果（ポイント、歳盤チケット、支援（会員特典へ））
	/// </summary>
	/// <param name="productId">Product id.</param>
	/// <param name="pluginResult">Plugin result.</param>
	/// <param name="apiResult">API result.</param>
	/// <param name="apiResponse">API response.</param>
	/// <param name="isPoint">If set to <c>true</c> is point.</param>
	/// <param name="isUnlimitedTicket">If set to <c>true</c> is unlimited ticket.</param>
	private void CheckPurchaseResult(string productId, int pluginResult, VCPurchase.PURCHASE_API_RESULT apiResult, ApiResponseInfo apiResponse, bool isPoint, bool isHeart, bool isUnlimitedTicket, System.Action<bool> callback)
	{
		// Interprets a purchase result for every product type. The callback is called exactly once
		// per path, with true only when CheckErrorInfoAction asks for a retry. Plugin failures
		// skip all UI updates.
		if (pluginResult != -1)
		{
			callback (false);
			return;
		}

		// NORMAL applies the server user data, sends tracking, redraws the header and rebuilds the
		// matching container.
		if (apiResult == VCPurchase.PURCHASE_API_RESULT.NORMAL)
		{
			UserDao.CheckCommonUserData (apiResponse.data);

            // Tracking runs for every NORMAL result, including subscriptions.
            sendAdResult(productId);

			// The isPoint, isHeart and isUnlimitedTicket flags tell which container to refresh;
			// more than one may be set.
			if (isPoint)
			{
                SetPopupHeaderPoint();
				UpdatePointContainer();
			}
			if (isHeart)
			{
				SetPopupHeaderPoint();
				UpdateHeartContainer();
			}
			if (isUnlimitedTicket)
			{
				UpdateUnlimiteTicketContainer();
                SetPopupHeaderPoint();
			}
		}
		else if (apiResult == VCPurchase.PURCHASE_API_RESULT.SUB_NORMAL)
		{
			// SUB_NORMAL applies user data and shows a type-specific notice, but does not rebuild
			// any container.
			UserDao.CheckCommonUserData (apiResponse.data);
			if (isPoint)
			{
                SetPopupHeaderPoint();
				CommonPopupManager.ShowSmallPopupMessage(Message.ShopApiPointSubNormal, () => {});
				
			}
			if (isHeart)
			{
				SetPopupHeaderPoint();
				CommonPopupManager.ShowSmallPopupMessage(Message.ShopApiHeartSubNormal, () => {});
				
			}
			if (isUnlimitedTicket)
			{
				SetPopupHeaderPoint();
				CommonPopupManager.ShowSmallPopupMessage(Message.ShopApiUnlimitedTicketSubNormal, () => {});
			}
		}
		else if (apiResult == VCPurchase.PURCHASE_API_RESULT.ERROR_CORE)
		{
			// Error handling is delegated, and its retry decision is passed straight to the
			// callback.
			CommonWebRequest.CheckErrorInfoAction(apiResponse.errorInfo, (bool retry) => {
				callback (retry);
			});
			// Returns here so the final callback(false) is not also called.
			return ;
		}
		else if (apiResult == VCPurchase.PURCHASE_API_RESULT.ERROR_RECEIPT)
		{
			// A receipt error sends the player to TopScene once the message is dismissed.
			CommonPopupManager.ShowSmallPopupMessage (Message.ApiErrorUnknown, () => 
			                                          {
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
			});
		}
		// Reached by NORMAL, SUB_NORMAL, ERROR_RECEIPT and any other result.
		callback (false);
	}
	
	/// <summary>
	/// ポイント課金処理
	/// </summary>
	/// <param name="productId">Product id.</param>
	public void OnTapPoint(string productId)
	{
		//ガードフラグを立てる
		isBuyPointProcess = true;
		
		//商品IDが表示している商品に合致しているかチェック
		bool chkProductId = false;
		// The id must be one of the current point items; CheckPurchased relies on this to send
		// every id to all three handlers. The integer price is kept for the monthly total.
		int price = 0;
		foreach (Dictionary<string, object> map in mPointItemList)
		{
			if (productId.Equals((string)map["product_id"]))
			{
				price = Convert.ToInt32(map["price"]);
				chkProductId = true;
				break;
			}
		}
		
		// An unknown id lowers the guard flag and starts nothing.
		if (!chkProductId)
		{
			isBuyPointProcess = false;
			return;
		}
		
		// The loading panel is hidden again in the purchase callback.
		CommonWebRequest.GetLoadingPanel().Visible(700);
		string priceText = GetPrice(productId);
		var priceData = new Dictionary<string, object>();
		priceData.Add(PARAM_KEY_PF_PRICE, priceText);

		// Runs as an independent coroutine, so OnTapPoint returns before the purchase completes.
		StartCoroutine(VCPurchase.Instance.StartPurchase(productId, true, priceData, (int pluginResult, VCPurchase.PURCHASE_API_RESULT apiResult, ApiResponseInfo apiResponse) => {
			CommonWebRequest.GetLoadingPanel().Invisibul();

			// Flags select the point refresh path in CheckPurchaseResult.
			CheckPurchaseResult(productId, pluginResult, apiResult, apiResponse, true, false, false, (bool retry) => 
			                    {
				// A retry calls OnTapPoint again, which keeps isBuyPointProcess raised; anything
				// else lowers it.
				if (retry)
				{
					OnTapPoint(productId);
				}
				else
				{
					isBuyPointProcess = false;
				}
			});
			// Added after CheckPurchaseResult has already queued the container rebuild.
			if (apiResult == VCPurchase.PURCHASE_API_RESULT.NORMAL)
			{
				mMonthTotalPayment += price;
			}
		}));
	}

	/// <summary>
	/// Heart counterpart of OnTapPoint, with its own guard flag, lookup in mHeartItemList and heart
	/// refresh path.
	/// </summary>
	public void OnTapHeart (string productId)
	{
		//ガードフラグを立てる
		isBuyHeartProcess = true;

		//商品IDが表示している商品に合致しているかチェック
		bool chkProductId = false;
		int price = 0;
		// The id must be a current heart item; CheckPurchased relies on this to send every id to
		// all three handlers.
		foreach (Dictionary<string, object> map in mHeartItemList)
		{
			if (productId.Equals((string)map["product_id"]))
			{
				price = Convert.ToInt32(map["price"]);
				chkProductId = true;
				break;
			}
		}

		if (!chkProductId)
		{
			isBuyHeartProcess = false;
			return;
		}

		CommonWebRequest.GetLoadingPanel().Visible(700);
		string priceText = GetPrice(productId);
		var priceData = new Dictionary<string, object>();
		priceData.Add(PARAM_KEY_PF_PRICE, priceText);

		// Independent coroutine; OnTapHeart returns before the purchase completes.
		StartCoroutine(VCPurchase.Instance.StartPurchase(productId, true, priceData, (int pluginResult, VCPurchase.PURCHASE_API_RESULT apiResult, ApiResponseInfo apiResponse) => {
			CommonWebRequest.GetLoadingPanel().Invisibul();
			
			CheckPurchaseResult(productId, pluginResult, apiResult, apiResponse, false, true, false, (bool retry) => 
			                    {
				if (retry)
				{
					OnTapHeart(productId);
				}
				else
				{
					isBuyHeartProcess = false;
				}
			});
			if (apiResult == VCPurchase.PURCHASE_API_RESULT.NORMAL)
			{
				mMonthTotalPayment += price;
			}
		}));
	}
	/// <summary>
	/// 歳盤券課金処理
	/// </summary>
	public void OnTapUnlimitedTicket(string productId)
	{
		//ガードフラグを立てる
		isBuyUnlimitedTicketProcess = true;
		
		//商品IDが表示している商品に合致しているかチェック
		bool chkProductId = false;
		// Ticket counterpart of OnTapPoint; an unknown id lowers isBuyUnlimitedTicketProcess and
		// returns.
		int price = 0;
		foreach (Dictionary<string, object> map in mUnlimitedTicketItemList)
		{
			if (productId.Equals((string)map["product_id"]))
			{
				price = Convert.ToInt32(map["price"]);
				chkProductId = true;
				break;
			}
		}
		
		if (!chkProductId)
		{
			isBuyUnlimitedTicketProcess = false;
			return;
		}
		
		CommonWebRequest.GetLoadingPanel().Visible(700);
		string priceText = GetPrice(productId);
		var priceData = new Dictionary<string, object>();
		priceData.Add(PARAM_KEY_PF_PRICE, priceText);

		// A NORMAL result disables every ticket row through UpdateUnlimiteTicketContainer.
		StartCoroutine(VCPurchase.Instance.StartPurchase(productId, true, priceData, (int pluginResult, VCPurchase.PURCHASE_API_RESULT apiResult, ApiResponseInfo apiResponse) => {
			CommonWebRequest.GetLoadingPanel().Invisibul();
			CheckPurchaseResult(productId, pluginResult, apiResult, apiResponse, false, false, true, (bool retry) => 
			                    {
				if (retry)
				{
					OnTapUnlimitedTicket(productId);
				}
				else
				{
					isBuyUnlimitedTicketProcess = false;
				}
			});
			if (apiResult == VCPurchase.PURCHASE_API_RESULT.NORMAL)
			{
				mMonthTotalPayment += price;
			}
		}));
	}

	/// <summary>
	/// 購入履歴を復元する。
	/// </summary>
	public void OnRestore()
	{
		// OnRestoreTask starts from the message's callback only when the Yes button has already
		// set isYes.
		bool isYes = false;
		MessagePopup.Format format = new MessagePopup.Format();
		format.SetButton(Message.Yes, () => 
		                 {
			isYes = true;
			CommonPopupManager.ClosePopup();
		}, Message.No, () => 
		                 {
			CommonPopupManager.ClosePopup();
		});
		CommonPopupManager.ShowSmallPopupMessage(Message.ShopRestoreMessage, () => 
		                                         {
			if (isYes)
			{
				StartCoroutine(OnRestoreTask());
			}
		}, format: format);
	}
	
	private IEnumerator OnRestoreTask()
	{
		//ローカル変数
		bool isError = false;
		// isError records any failed plugin call; isRestore records at least one NORMAL or
		// SUB_NORMAL reply. Platforms other than Android and iOS skip both paths and end with the
		// nothing-restored message.
		bool isRestore = false;
		
		//----Android
		if (Application.platform == RuntimePlatform.Android)
		{
			//-----サブスクリプションの購入状況を確認する
			IList checkList = new List<string>();
			
			// Android checks only subscription product ids.
			if (mSubscribeItemList != null)
			{
				foreach (Dictionary<string, object> map in mSubscribeItemList)
				{
					// The id object is added as-is, unlike the string casts used elsewhere.
					checkList.Add(map["product_id"]);
				}
			}
			
			// Starts as an empty dictionary, so a failed check still reaches the loop below with
			// nothing to resend.
			Dictionary<string, object> purchasedResult = new Dictionary<string, object>();
			// The second argument is true here, whereas CheckPurchased passes false; results are
			// treated as numbers, not bools.
			yield return StartCoroutine(VCPurchase.Instance.CheckPurchased(checkList, true, (int pluginResult, Dictionary<string, object> purchased) => 
			                                                               {
				if (pluginResult == -1)
				{
					purchasedResult = purchased;
				}
			}));
			
			//購入済みの商品を再送信する
			if (purchasedResult != null)
			{
				CommonWebRequest.GetLoadingPanel().Visible(700);
				foreach (KeyValuePair<string, object> map in purchasedResult)
				{
					// A value of 1 marks a purchased product, which is resent to the server
					// through StartPurchase with no price data.
					if (Convert.ToInt32(map.Value) == 1)
					{
						//サーバーでの購入者情報更新
						yield return StartCoroutine(VCPurchase.Instance.StartPurchase(map.Key, true, null, (int pluginResult, VCPurchase.PURCHASE_API_RESULT apiResult, ApiResponseInfo apiResponse) => 
						                                                              {
														   
							if (pluginResult != -1)
							{
								isError = true;
							}
							
							// Only the first successful resend sets isRestore; later results are
							// still checked for errors.
							if (!isRestore && pluginResult == -1)
							{
								if (apiResult == VCPurchase.PURCHASE_API_RESULT.NORMAL
								    || apiResult == VCPurchase.PURCHASE_API_RESULT.SUB_NORMAL)
								{
									isRestore = true;
								}
							}
						}));
						// Waits half a second between resends.
						yield return new WaitForSeconds(0.5f);
					}
				}
				CommonWebRequest.GetLoadingPanel().Invisibul();
			}
			
			//----iOS
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// iOS uses the store's restore call for all products in one request.
			CommonWebRequest.GetLoadingPanel().Visible(700);
			yield return StartCoroutine(VCPurchase.Instance.StartRestore(null, (int pluginResult, VCPurchase.PURCHASE_API_RESULT apiResult, ApiResponseInfo apiResponse) => {
				if (pluginResult != -1)
				{
					isError = true;
				}
				
				if (pluginResult == -1)
				{
					if (apiResult == VCPurchase.PURCHASE_API_RESULT.NORMAL
					    || apiResult == VCPurchase.PURCHASE_API_RESULT.SUB_NORMAL)
					{
						isRestore = true;
					}
				}
			}));
			CommonWebRequest.GetLoadingPanel().Invisibul();
		}
		
		//-----結果表示
		if (!isError)
		{
			// Any plugin error ends with no message. Success with a restore refreshes user data;
			// comparing membership months before and after picks the success or nothing-changed
			// message.
			if (isRestore)
			{
				//User-API最新情報更新
				int before = UserDao.SubscriptionContinuedMonths;
				// The same device fields are sent as after a subscription purchase.
				IDictionary<string, object> sendDic = new Dictionary<string, object>();
				sendDic["country_code"] = DeviceInfo.Country;
				sendDic["language_code"] = DeviceInfo.Language;
				sendDic["device_time"] = DeviceInfo.DeviceTime;
				sendDic["connection_type"] = DeviceInfo.ConnectType;
				sendDic["push_notification_setting_flag"] = (DeviceInfo.PushNotificationSettings ? 1 : 0).ToString();

				yield return StartCoroutine(CommonWebRequest.Api("/api/user_api.php", sendDic, null));
				
				// A changed month count means the restore altered the subscription.
				int after = UserDao.SubscriptionContinuedMonths;
				// The header is redrawn inside the message callback, after the player dismisses
				// it.
				if (before != after)
				{
					CommonPopupManager.ShowSmallPopupMessage(Message.ShopSubscribeRestoreSuccess, () => {
						SetPopupHeaderPoint();
					});
				}
				else
				{
					CommonPopupManager.ShowSmallPopupMessage(Message.ShopSubscribeRestoreNone, () => {
						SetPopupHeaderPoint();
					});
				}
			}
			else
			{
				// No NORMAL or SUB_NORMAL reply and no error: nothing to restore.
				CommonPopupManager.ShowSmallPopupMessage(Message.ShopSubscribeRestoreNone, () => {});
			}
		}
	}
	
	//-----各項目の説明
	//初心者ガイド
	public void OnBeginnerHelp()
	{
		// Each help handler ignores an empty URL from the shop API and otherwise opens the URL in
		// a WebViewPopup loaded from Resources.
		if (mBeginerHelpUrl.Length <= 0) {
			return;
		}
		GameObject popup = CommonPopupManager.ShowPopup(Resources.Load ("Prefabs/Popup/WebViewPopup") as GameObject, null);
		popup.GetComponent<WebViewPopup>().SetUrl(mBeginerHelpUrl);
	}
	
	//支援者管理ルール説明ページ
	public void OnSubscribeHelp()
	{
		// Subscription rules page from subscribe_help_url.
		if (mSubscribeHelpUrl.Length <= 0) {
			return;
		}
		GameObject popup = CommonPopupManager.ShowPopup(Resources.Load ("Prefabs/Popup/WebViewPopup") as GameObject, null);
		popup.GetComponent<WebViewPopup>().SetUrl(mSubscribeHelpUrl);
	}
	
	//支援者の契約方法ページ
	public void OnHowToSubscribe()
	{
		// Wired to the member info how-to button.
		if (mHowToSubscribeUrl.Length <= 0) {
			return;
		}
		GameObject popup = CommonPopupManager.ShowPopup(Resources.Load ("Prefabs/Popup/WebViewPopup") as GameObject, null);
		popup.GetComponent<WebViewPopup>().SetUrl(mHowToSubscribeUrl);
	}
	
	//ポイントなどの使い方ページ
	public void OnPointHelp()
	{
		// Wired to the point tab's how-to button in CreatePointContainer.
		if (mPointHelpUrl.Length <= 0) {
			return;
		}
		GameObject popup = CommonPopupManager.ShowPopup(Resources.Load ("Prefabs/Popup/WebViewPopup") as GameObject, null);
		popup.GetComponent<WebViewPopup>().SetUrl(mPointHelpUrl);
	}
	
	// ハートなどの使い方ページ
	public void OnHeartHelp()
	{
		// Wired to the heart tab's how-to button in CreateHeartContainer.
		if (mHeartHelpUrl.Length <= 0) {
			return;
		}
		GameObject popup = CommonPopupManager.ShowPopup(Resources.Load ("Prefabs/Popup/WebViewPopup") as GameObject, null);
		popup.GetComponent<WebViewPopup>().SetUrl(mHeartHelpUrl);
	}
	
	//特定商取引法ページ
	public void OnTorihikiHou()
	{
		// The legal-law buttons are hidden by every Create* method, so this needs another caller.
		if (mTorihikiHouUrl.Length <= 0) {
			return;
		}
		GameObject popup = CommonPopupManager.ShowPopup(Resources.Load ("Prefabs/Popup/WebViewPopup") as GameObject, null);
		popup.GetComponent<WebViewPopup>().SetUrl(mTorihikiHouUrl);
	}
	
	//資金決済法ページ
	public void OnKessaiHou()
	{
		if (mKessaiHouUrl.Length <= 0) {
			return;
		}
		GameObject popup = CommonPopupManager.ShowPopup(Resources.Load ("Prefabs/Popup/WebViewPopup") as GameObject, null);
		popup.GetComponent<WebViewPopup>().SetUrl(mKessaiHouUrl);
	}
	
	public void OnPolicyButton()
	{
		// The policy popup loads its text from the given API path.
		GameObject popup = CommonPopupManager.ShowPopup(Resources.Load ("Prefabs/Popup/PolicyPopup") as GameObject, null);
		popup.GetComponent<PolicyPopup>().ShowPopup("/api/get_policy_api.php", Message.TitlePolicyAgree);
	}
	
	public void OnPrivacyPolicyButton()
	{
		GameObject popup = CommonPopupManager.ShowPopup(Resources.Load ("Prefabs/Popup/PolicyPopup") as GameObject, null);
		popup.GetComponent<PolicyPopup>().ShowPopup("/api/get_privacy_policy_api.php", Message.TitlePrivacyPolicyAgree);
	}

	public void OnTapBonusItem()
	{
		// Opens bonus_item_url, with the same empty guard as the other help pages.
		if (mBonusItemUrl.Length <= 0) {
			return;
		}
		GameObject popup = CommonPopupManager.ShowPopup(Resources.Load ("Prefabs/Popup/WebViewPopup") as GameObject, null);
		popup.GetComponent<WebViewPopup>().SetUrl(mBonusItemUrl);
		
	}

	public void OnHistoryTab()
	{
		// Switches the header tabs to history. The history menu is revealed once, then only the
		// shop and history objects are toggled.
		SetChangeTab(MAIN_TAB.HISTORY);

		if (!firstHisotryDisplay)
		{
			firstHisotryDisplay = true;
			ShowHistoryMenu();
		}
		mShopScroll.gameObject.SetActive(false);
		mShopTab.gameObject.SetActive(false);
		mHistoryScroll.gameObject.SetActive(true);
		mHistoryTab.gameObject.SetActive(true);
	}

	public void OnTapInfo(string url)
	{
		// URL comes from unlimited_info_url on each ticket row.
		if (url.Length <= 0) {
			return;
		}
		GameObject popup = CommonPopupManager.ShowPopup(Resources.Load ("Prefabs/Popup/WebViewPopup") as GameObject, null);
		popup.GetComponent<WebViewPopup>().SetUrl(url);
	}
	
	public void OnHowToUnlimitedTicket()
	{
		// Opens without checking for an empty URL, unlike the other help handlers.
		GameObject popup = CommonPopupManager.ShowPopup(Resources.Load ("Prefabs/Popup/WebViewPopup") as GameObject, null);
		popup.GetComponent<WebViewPopup>().SetUrl(mUnlimitedTicketHelpUrl);
	}
	
	public void OnShopDetailButton()
	{
		CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/ShopDetailPopup") as GameObject, null);
	}

	public void OnTapLoginBonusSetDetail(string url)
	{
		// URL comes from webview_page on login-bonus sale rows.
		if (url.Length <= 0) {
			return;
		}
		GameObject popup = CommonPopupManager.ShowPopup(Resources.Load ("Prefabs/Popup/WebViewPopup") as GameObject, null);
		popup.GetComponent<WebViewPopup>().SetUrl(url);
	}

	private void UnlimitedTicketFinishPopup()
	{
		// 使用後24時以降か
		if (UserDao.UnlimitedTicketInfo != null)
		{
			// Status 2 shows the ticket-finished message, after closing whatever popup is
			// currently on top.
			if(UserDao.UnlimitedTicketInfo.TicketUseStatus == 2)
			{
				CommonPopupManager.ClosePopup();
				// The interval is formatted as hours with two digits: 5 gives 05:00:00 and 24
				// gives 24:00:00.
				string mUnlimitedTicketMessage = String.Format("{0:D2}:00:00", UserDao.UnlimitedTicketInfo.LimitTimeInterval);
				string resultMessage = string.Format(Message.UnlimitedTicketTimeOverNotScriptMessage, mUnlimitedTicketMessage, UserDao.UnlimitedTicketInfo.TicketName);
				
				MessagePopup.Format format = new MessagePopup.Format();
				format.SetButton(Message.MoreRead, () => 
				                 {
					// More-read closes the message, stores the ticket tab, and opens a new
					// ShopPopup, which reads that tab in its own Awake.
					CommonPopupManager.ClosePopup();
					SessionData.Set<ShopPopup.TAB> (SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.UNLIMITED_TICKET);
					CommonPopupManager.ShowPopup(Resources.Load("Prefabs/Popup/ShopPopup") as GameObject, null);
				}, Message.Finish, () => 
				                 {
					// Finish closes the message and shows a second, OK-only message.
					CommonPopupManager.ClosePopup();
					UnlimitedTicketFinishMessagePopup();
				});
				CommonPopupManager.ShowSmallPopupMessage(resultMessage, () => {}, format: format);
			}
		}
	}

	private void UnlimitedTicketFinishMessagePopup()
	{
		MessagePopup.Format format = new MessagePopup.Format();
		format.SetButton(Message.OK, () => 
		                 {
			CommonPopupManager.ClosePopup();
		});
		CommonPopupManager.ShowSmallPopupMessage(Message.UnlimitedTicketFinishMessage, () => {}, format: format);
	}

	/// <summary>
	/// 価格を取得
	/// </summary>
	/// <returns>The price.</returns>
	/// <param name="productId">Product id.</param>
	private string GetPrice(string productId)
	{
		//mProductMapから情報を取得し、priceを渡して画面を作成する
		if (mProductMap != null && mProductMap.ContainsKey(productId))
		{
			// A cached entry that is not a dictionary, lacks price, or has a non-string price is
			// caught and shown as ShopPriceExc.
			try
			{
				Dictionary<string, object> map = mProductMap[productId] as Dictionary<string, object>;
				// The store's localized price string is returned as-is.
				return (string)map["price"];
			}
			catch (System.Exception)
			{
				//API情報の取得に失敗
				return Message.ShopPriceExc;
			}

		}
		//利用できるグッズの取得に失敗
		return Message.ShopPriceNo;
	}

	/// <summary>
	/// ショップチュートリアル表示判定
	/// </summary>
	public void ShowTutorial()
	{
		// When GetDtoTutoriaDisplay returns true for the first-purchase tutorial, the panel opens
		// on its texture step. OntapTutorialBackground then advances it.
		bool NumberOfTutorialsDisplayed = UserDao.GetDtoTutoriaDisplay(TutorialType.PurchasePopupFirstTime, 0);
		GameObject mShopTutorialPanel = transform.Find("ShopMenu/TutorialPanel").gameObject;
		// The mask starts hidden and is shown by the first background tap.
		transform.Find("ShopMenu/TutorialMask").gameObject.SetActive(false);

		if(NumberOfTutorialsDisplayed)
		{
			mShopTutorialPanel.SetActive(true);
			mShopTutorialPanel.transform.Find("TutorialTexture").gameObject.SetActive(true);
			mShopTutorialPanel.transform.Find("MessageLabel").gameObject.SetActive(false);
		}
		else
		{
			mShopTutorialPanel.SetActive(false);
		}
	}

	/// <summary>
	/// 歳盤チュートリアル表示判定
	/// </summary>
	public void ShowUnlimitedTicketTutorial()
	{
		// When GetDtoTutoriaDisplay returns true for the ticket tutorial, the panel and full mask
		// open with the first message.
		bool NumberOfTutorialsDisplayed = UserDao.GetDtoTutoriaDisplay(TutorialType.UnlimitedTicketFirstTime, 0);
		GameObject mUnlimitedTicketTutorialPanel = transform.Find("ShopMenu/UnlimitedTicketTutorialPanel").gameObject;

		if(NumberOfTutorialsDisplayed)
		{
			mUnlimitedTicketTutorialPanel.SetActive(true);
			transform.Find("ShopMenu/UnlimitedTicketTutorialMask").gameObject.SetActive(true);
			transform.Find("ShopMenu/UnlimitedTicketTutorialMask/AllMask").gameObject.SetActive(true);
			transform.Find("ShopMenu/UnlimitedTicketTutorialMask/FieldMask").gameObject.SetActive(false);
			// Sets the ShopScroll panel depth to 610, changing its NGUI draw order against the
			// tutorial mask panels.
			transform.Find("ShopMenu/ShopScroll").GetComponent<UIPanel>().depth = 610;
			mUnlimitedTicketTutorialPanel.transform.Find("AboutMessageLabel").gameObject.SetActive(true);
			mUnlimitedTicketTutorialPanel.transform.Find("AboutMessageLabel/Label").GetComponent<UILabel>().text = Message.TutorialMessage17;
		}
		else
		{
			mUnlimitedTicketTutorialPanel.SetActive(false);
		}
	}

	// ショップチュートリアル背景をタップ
	public void OntapTutorialBackground()
	{
		// Two taps: the first replaces the texture with a message, records the tutorial as seen,
		// and shows the mask; the second hides both. The step counter is
		// unlimitedTicketTutorialStep.
		GameObject mShopTutorialPanel = transform.Find("ShopMenu/TutorialPanel").gameObject;
		if(unlimitedTicketTutorialStep == 0)
		{
			mShopTutorialPanel.transform.Find("TutorialTexture").gameObject.SetActive(false);
			mShopTutorialPanel.transform.Find("MessageLabel").gameObject.SetActive(true);
			mShopTutorialPanel.transform.Find("MessageLabel/Label").GetComponent<UILabel>().text = Message.TutorialMessage8;
			unlimitedTicketTutorialStep++;
			// Recorded on the first tap, so closing the popup after one tap still marks the
			// tutorial as shown.
			StartCoroutine(TutorialUpdateDao.Using(TutorialType.PurchasePopupFirstTime, true, 0));
			transform.Find("ShopMenu/TutorialMask").gameObject.SetActive(true);
		}
		else
		{
			// Every tap after the first closes the tutorial.
			mShopTutorialPanel.SetActive(false);
			transform.Find("ShopMenu/TutorialMask").gameObject.SetActive(false);
		}
	}
	
	public void OnTapUnlimitedTicketTutorialBackground()
	{
		// Every tap switches the full mask to the field mask. The first tap shows the details
		// message and records the tutorial; later taps close it. The step counter is tutorialStep.
		GameObject mUnlimitedTicketTutorialPanel = transform.Find("ShopMenu/UnlimitedTicketTutorialPanel").gameObject;
		
		transform.Find("ShopMenu/UnlimitedTicketTutorialMask/AllMask").gameObject.SetActive(false);
		transform.Find("ShopMenu/UnlimitedTicketTutorialMask/FieldMask").gameObject.SetActive(true);

		if(tutorialStep == 0)
		{
			mUnlimitedTicketTutorialPanel.transform.Find("AboutMessageLabel").gameObject.SetActive(false);
			mUnlimitedTicketTutorialPanel.transform.Find("DetailsMessageLabel").gameObject.SetActive(true);
			mUnlimitedTicketTutorialPanel.transform.Find("DetailsMessageLabel/Label").GetComponent<UILabel>().text = Message.TutorialMessage18;
			tutorialStep++;
			// Recorded on the first tap, as in the shop tutorial.
			StartCoroutine(TutorialUpdateDao.Using(TutorialType.UnlimitedTicketFirstTime, true, 0));
		}
		else
		{
			mUnlimitedTicketTutorialPanel.SetActive(false);
			transform.Find("ShopMenu/UnlimitedTicketTutorialMask").gameObject.SetActive(false);
		}
	}

	private void SetPosition(Transform t, float x, float y)
	{
		// Sets world x and y and keeps the current world z.
		Vector3 p = t.position;
		p.x = x;
		p.y = y;
		t.position = p;
	}
	
	/// <summary>
	/// 年代制限説明 - 16歳未満ボタンタップ
	/// </summary>
	public void OnAgeType1Button()
	{
		// Band 1 stores 5000 as the monthly limit in SessionData and here, then starts the close
		// flow with the confirmation.
		SessionData.Set<int> (SessionDataKey.MONTH_PAYMENT_LIMIT, 5000);
		mMonthPaymentLimit = 5000;
		StartCoroutine(CloseAgeVerify(1));
	}
	
	/// <summary>
	/// 年代制限説明 - 16〜19歳ボタンボタンタップ
	/// </summary>
	public void OnAgeType2Button()
	{
		// Band 2 stores 20000 and asks for the same confirmation.
		SessionData.Set<int> (SessionDataKey.MONTH_PAYMENT_LIMIT, 20000);
		mMonthPaymentLimit = 20000;
		StartCoroutine(CloseAgeVerify(2));
	}
	
	/// <summary>
	/// 年代制限説明 - 20歳以上ボタンタップ
	/// </summary>
	public void OnAgeType3Button()
	{
		// Band 3 stores int.MaxValue and closes without confirmation.
		SessionData.Set<int> (SessionDataKey.MONTH_PAYMENT_LIMIT, int.MaxValue);
		mMonthPaymentLimit = int.MaxValue;
		StartCoroutine(CloseAgeVerify(3));
	}

    /// <summary>
    /// 広告結果送信リクエスト
    /// </summary>
    /// <param name="productId">Product identifier.</param>
	private void sendAdResult(string productId)
	{
		// Sends tracking for a completed purchase. It scans all four lists, and the last match
		// wins for token and ad_price. Each list is enumerated, so all four must be non-null.
		string token = string.Empty;
		string price = string.Empty;
		bool isBuyPointFlag = false;
		bool isSubscribeFlag = false;
		bool isBuyHeartFlag = false;
		bool isUnLimitedTicket = false;

		// token and ad_price are cast to string, so matching items must carry both keys.
		foreach (Dictionary<string, object> map in mPointItemList)
		{
			if (productId.Equals((string)map["product_id"]))
			{
				token = (string) map["token"];
				price = (string)map["ad_price"];
				isBuyPointFlag = true;
			}
		}

		foreach (Dictionary<string, object> map in mSubscribeItemList)
		{
			if (productId.Equals((string)map["product_id"]))
			{
				token = (string) map["token"];
				price = (string)map["ad_price"];
				isSubscribeFlag = true;
			}
		}

		foreach (Dictionary<string, object> map in mHeartItemList)
		{
			if (productId.Equals((string)map["product_id"]))
			{
				token = (string) map["token"];
				price = (string)map["ad_price"];
				isBuyHeartFlag = true;
			}
		}

		foreach (Dictionary<string, object> map in mUnlimitedTicketItemList)
		{
			if (productId.Equals((string)map["product_id"]))
			{
				token = (string) map["token"];
				price = (string)map["ad_price"];
				isUnLimitedTicket = true;
			}
		}

        // The first-purchase event goes out whenever HasKeyAndNullOrEmptyCheck returns false for
        // this key, and the key is then saved so later purchases skip it.
        if (!VCPermanentData.HasKeyAndNullOrEmptyCheck("FIRST_PURCHASED_FLAG"))
        {
            AdjustSettings.TrackEventFirstPurchase();
            VCPermanentData.SetData("FIRST_PURCHASED_FLAG", "purchased");
        }

		// Point, heart and ticket purchases send the amount and a purchase event only when both
		// token and price are non-empty, then return.
		if (isBuyPointFlag || isBuyHeartFlag || isUnLimitedTicket)
		{
			if (token != string.Empty && price != string.Empty)
			{
				AdjustSettings.AdjustPurchaseSend(token, price);

				AdjustSettings.TrackEventPurchase();
				return;
			}
		}

		// Subscriptions send the first-subscription event and a purchase event only while that key
		// check still returns false; later subscriptions send nothing here.
		if (isSubscribeFlag)
		{
			if (!VCPermanentData.HasKeyAndNullOrEmptyCheck("FIRST_PURCHASED_SUBSCRIBE_FLAG"))
			{
				AdjustSettings.TrackEventFirstPurchaseSubscribe();
				VCPermanentData.SetData("FIRST_PURCHASED_SUBSCRIBE_FLAG", "purchased");

				AdjustSettings.TrackEventPurchase();
			}
		}

	}

	public void OnHistoryButton()
	{
		// Each history tab handler starts ChangeHistoryTab, which refetches and rebuilds that tab.
		StartCoroutine(ChangeHistoryTab(TAB.HISTORY));
	}

	public void OnMoreButton()
	{
		// Reveals rows hidden beyond the display limit. hideInactive is turned off so GetChildList
		// returns the hidden rows too, every child is activated, and it is turned back on before
		// the grid is repositioned.
		Transform containerGrid = mPointHistoryContainer.transform.Find("Grid");
		UIGrid mHistoryGrid = containerGrid.GetComponent<UIGrid>();
		GameObject more = containerGrid.Find("More/MoreButton").gameObject;
		GameObject label = containerGrid.Find("Label").gameObject;
		mHistoryGrid.hideInactive = false;
		foreach (Transform child in mHistoryGrid.GetChildList())
		{
			child.gameObject.SetActive(true);
		}
		mHistoryGrid.hideInactive = true;
		// The More button and empty label are hidden once everything is shown; a tab switch
		// rebuilds the grid with the limit again.
		more.SetActive(false);
		label.SetActive(false);
		containerGrid.GetComponent<UIGrid>().Reposition();
	}

	public void OnHeartHistoryButton()
	{
		StartCoroutine(ChangeHistoryTab(TAB.HEART_HISTORY));
	}

	public void OnHeartMoreButton()
	{
		// Same expansion for the heart history grid.
		Transform containerGrid = mHeartHistoryContainer.transform.Find("Grid");
		UIGrid mHistoryGrid = containerGrid.GetComponent<UIGrid>();
		GameObject more = containerGrid.Find("More/MoreButton").gameObject;
		GameObject label = containerGrid.Find("Label").gameObject;
		mHistoryGrid.hideInactive = false;
		foreach (Transform child in mHistoryGrid.GetChildList())
		{
			child.gameObject.SetActive(true);
		}
		mHistoryGrid.hideInactive = true;
		more.SetActive(false);
		label.SetActive(false);
		containerGrid.GetComponent<UIGrid>().Reposition();
	}
	public void OnUnlimitedTicketHistoryButton()
	{
		StartCoroutine(ChangeHistoryTab(TAB.UNLIMITED_HISTORY));
	}

	public void OnUnlimitedTicketMoreButton()
	{
		// Same expansion for the ticket history grid.
		Transform containerGrid = mUnlimitedTicketHistoryContainer.transform.Find("Grid");
		UIGrid mHistoryGrid = containerGrid.GetComponent<UIGrid>();
		GameObject more = containerGrid.Find("More/MoreButton").gameObject;
		GameObject label = containerGrid.Find("Label").gameObject;
		mHistoryGrid.hideInactive = false;
		foreach (Transform child in mHistoryGrid.GetChildList())
		{
			child.gameObject.SetActive(true);
		}
		mHistoryGrid.hideInactive = true;
		more.SetActive(false);
		label.SetActive(false);
		containerGrid.GetComponent<UIGrid>().Reposition();
	}

	public void OnSubscribeHistoryButton()
	{
		StartCoroutine(ChangeHistoryTab(TAB.SUBSCRIBE_HISTORY));
	}

	public void OnSubscribeMoreButton()
	{
		// Same expansion for the subscription history grid.
		Transform containerGrid = mSubscribeHistoryContainer.transform.Find("Grid");
		UIGrid mHistoryGrid = containerGrid.GetComponent<UIGrid>();
		GameObject more = containerGrid.Find("More/MoreButton").gameObject;
		GameObject label = containerGrid.Find("Label").gameObject;
		mHistoryGrid.hideInactive = false;
		foreach (Transform child in mHistoryGrid.GetChildList())
		{
			child.gameObject.SetActive(true);
		}
		mHistoryGrid.hideInactive = true;
		more.SetActive(false);
		label.SetActive(false);
		containerGrid.GetComponent<UIGrid>().Reposition();
	}


	/// <summary>
	/// 課金履歴画面作成
	/// </summary>
	private void CreateHistoryContainer()
	{
		// Rebuilds the point history grid from PointHistoryDao.PointHistoryList. The old Grid is
		// destroyed and GridBase is cloned. Rows get five-digit names, e.g. 12 becomes 00012. Rows
		// from index 9 on start hidden, so 12 entries show 9 rows and the More button.
		if (!isCreatedHistory)
		{
			if (mPointHistoryContainer.transform.Find("Grid") != null)
			{
				// Destroy is deferred to the end of the frame, so the old Grid still exists
				// alongside the new one until then.
				Destroy(mPointHistoryContainer.transform.Find("Grid").gameObject);
			}
			Transform gridBase = mPointHistoryContainer.transform.Find("GridBase");
			gridBase.gameObject.SetActive(true);
			// Cloned without a parent and then reparented, so scale and local position are reset
			// explicitly below.
			Transform grid = Instantiate(gridBase) as Transform;
			grid.parent = mPointHistoryContainer.transform;
			gridBase.gameObject.SetActive(false);
			grid.localScale = new Vector3(1f, 1f, 1f);
			grid.localPosition = new Vector3(230f, -20f, 0f);
			grid.name = "Grid";
			// itemBase is the row template inside the fresh clone.
			GameObject itemBase = grid.Find("ItemBase").gameObject;
			GameObject more = grid.Find("More/MoreButton").gameObject;
			Transform labelTransform = grid.Find("Label");
			int i = 0;
			
			foreach(PointHistoryDto dto in PointHistoryDao.PointHistoryList)
			{
				GameObject newHistory = Instantiate(itemBase, grid) as GameObject;
				newHistory.name = i.ToString("00000");
				newHistory.transform.Find("DateLabel").GetComponent<UILabel>().text = dto.Date;
				string reason = dto.Name;
				newHistory.transform.Find("ReasonLabel").GetComponent<UILabel>().text = reason;
				// Type 0 adds points: a free-point record shows only FreePoint, any other record
				// shows ChargePoint + FreePoint, e.g. 100 + 20 gives +120.
				if (dto.Type == 0)
				{
					if (dto.Data == DATA_FREE_POINT)
					{
						newHistory.transform.Find("PointLabel").GetComponent<UILabel>().text = string.Format(Message.ShopPlusPoint, dto.FreePoint.ToString());
					}
					else
					{
						newHistory.transform.Find("PointLabel").GetComponent<UILabel>().text = string.Format(Message.ShopPlusPoint, (dto.ChargePoint + dto.FreePoint).ToString());
					}
				}
				else if (dto.Type == 1)
				{
					// Type 1 spends points and shows the combined amount with the minus format;
					// other types keep the template text.
					newHistory.transform.Find("PointLabel").GetComponent<UILabel>().text = string.Format(Message.ShopMinusPoint, (dto.ChargePoint + dto.FreePoint).ToString());
				}
				
				// Indexes 0 to 8 stay visible; the rest wait for OnMoreButton.
				if (DISPLAY_LIMIT_COUNT <= i)
				{
					newHistory.SetActive(false);
				}
				i++;
			}
			
			// The template is moved under the popup root and hidden so it is not laid out as a
			// row.
			itemBase.transform.parent = transform;
			itemBase.SetActive(false);
			grid.GetComponent<UIGrid>().Reposition();
			
			float labelCenter = 0f;
			// The empty-history label shows only when the list has no entries.
			if (0 < PointHistoryDao.PointHistoryList.Count)
			{
				labelTransform.gameObject.SetActive(false);
			}
			else
			{
				labelTransform.GetComponent<UILabel>().text = Message.NoHistory;
				labelTransform.gameObject.SetActive(true);
				labelCenter = labelTransform.position.y;
			}
			
			// With 9 or fewer entries every row is visible and More is hidden; 10 or more shows
			// More.
			if (PointHistoryDao.PointHistoryList.Count <= DISPLAY_LIMIT_COUNT)
			{
				more.SetActive(false);
				labelCenter = grid.GetChild(0).position.y;
			}
			else
			{
				more.SetActive(true);
				labelCenter = more.transform.position.y;
			}

			// Set so a second call in the same switch does nothing; ChangeHistoryTab clears it
			// before each build.
			isCreatedHistory = true;
		}
	}

	/// <summary>
	/// ハート利用史画面作成
	/// </summary>
	private void CreateHeartHistoryContainer()
	{
		// Heart version of CreateHistoryContainer: type 0 shows ChargeHeart + FreeHeart with the
		// plus format, type 1 with the minus format, and the same 9-row limit.
		if (!isCreatedHeartHistory)
		{
			if (mHeartHistoryContainer.transform.Find("Grid") != null)
			{
				Destroy(mHeartHistoryContainer.transform.Find("Grid").gameObject);
			}
			Transform gridBase = mHeartHistoryContainer.transform.Find("GridBase");
			gridBase.gameObject.SetActive(true);
			Transform grid = Instantiate(gridBase) as Transform;
			grid.parent = mHeartHistoryContainer.transform;
			gridBase.gameObject.SetActive(false);
			grid.localScale = new Vector3(1f, 1f, 1f);
			grid.localPosition = new Vector3(230f, -20f, 0f);
			grid.name = "Grid";
			GameObject itemBase = grid.Find("ItemBase").gameObject;
			GameObject more = grid.Find("More/MoreButton").gameObject;
			Transform labelTransform = grid.Find("Label");
			int i = 0;
			
			foreach(HeartHistoryDto dto in HeartHistoryDao.HeartHistoryList)
			{
				GameObject newHistory = Instantiate(itemBase, grid) as GameObject;
				newHistory.name = i.ToString("00000");
				newHistory.transform.Find("DateLabel").GetComponent<UILabel>().text = dto.Date;
				string reason = dto.Name;
				newHistory.transform.Find("ReasonLabel").GetComponent<UILabel>().text = reason;
				// Unlike points, there is no separate free-only case for added hearts.
				if (dto.Type == 0)
				{
					newHistory.transform.Find("HeartLabel").GetComponent<UILabel>().text = string.Format(Message.ShopPlusHeart, (dto.ChargeHeart + dto.FreeHeart).ToString());
				}
				else if (dto.Type == 1)
				{
					newHistory.transform.Find("HeartLabel").GetComponent<UILabel>().text = string.Format(Message.ShopMinusHeart, (dto.ChargeHeart + dto.FreeHeart).ToString());
				}
				
				if (DISPLAY_LIMIT_COUNT <= i)
				{
					newHistory.SetActive(false);
				}
				i++;
			}
			
			itemBase.transform.parent = transform;
			itemBase.SetActive(false);
			grid.GetComponent<UIGrid>().Reposition();
			
			float labelCenter = 0f;
			if (0 < HeartHistoryDao.HeartHistoryList.Count)
			{
				labelTransform.gameObject.SetActive(false);
			}
			else
			{
				labelTransform.GetComponent<UILabel>().text = Message.NoHistory;
				labelTransform.gameObject.SetActive(true);
				labelCenter = labelTransform.position.y;
			}
			
			// 10 or more heart entries show the More button.
			if (HeartHistoryDao.HeartHistoryList.Count <= DISPLAY_LIMIT_COUNT)
			{
				more.SetActive(false);
				labelCenter = grid.GetChild(0).position.y;
			}
			else
			{
				more.SetActive(true);
				labelCenter = more.transform.position.y;
			}

			isCreatedHeartHistory = true;
		}
	}
	/// <summary>
	/// 歳盤チケット履歴画面作成
	/// </summary>
	private void CreateUnlimitedTicketHistoryContainer()
	{
		// Ticket history version, built from UnlimitedTicketHistoryDao.UnlimitedTicketHistoryList
		// with the same clone, name and limit steps.
		if (!isCreatedUnlimitedTicketHistory)
		{
			if (mUnlimitedTicketHistoryContainer.transform.Find("Grid") != null)
			{
				Destroy(mUnlimitedTicketHistoryContainer.transform.Find("Grid").gameObject);
			}
			Transform gridBase = mUnlimitedTicketHistoryContainer.transform.Find("GridBase");
			gridBase.gameObject.SetActive(true);
			Transform grid = Instantiate(gridBase) as Transform;
			grid.parent = mUnlimitedTicketHistoryContainer.transform;
			gridBase.gameObject.SetActive(false);
			grid.localScale = new Vector3(1f, 1f, 1f);
			grid.localPosition = new Vector3(230f, -20f, 0f);
			grid.name = "Grid";
			GameObject itemBase = grid.Find("ItemBase").gameObject;
			GameObject more = grid.Find("More/MoreButton").gameObject;
			Transform labelTransform = grid.Find("Label");
			int i = 0;
			
			foreach(UnlimitedTicketHistoryDto dto in UnlimitedTicketHistoryDao.UnlimitedTicketHistoryList)
			{
				GameObject newHistory = Instantiate(itemBase, grid) as GameObject;
				newHistory.name = i.ToString("00000");
				// Purchase and Free types fill the date, name and time labels the same way.
				switch (dto.Type)
				{
				case (int)UnlimitedTicketType.Purchase:
					newHistory.transform.Find("DateLabel").GetComponent<UILabel>().text = dto.UseDate;
					newHistory.transform.Find("NameLabel").GetComponent<UILabel>().text = dto.Name;
					// LimitTime is shown as two-digit hours plus :00, e.g. 3 gives 03:00.
					newHistory.transform.Find("TimeLabel").GetComponent<UILabel>().text = string.Format("{0:D2}:00", dto.LimitTime);
					break;
				case (int)UnlimitedTicketType.Free:
					newHistory.transform.Find("DateLabel").GetComponent<UILabel>().text = dto.UseDate;
					newHistory.transform.Find("NameLabel").GetComponent<UILabel>().text = dto.Name;
					newHistory.transform.Find("TimeLabel").GetComponent<UILabel>().text = string.Format("{0:D2}:00", dto.LimitTime);
					break;
				}
				
				if (DISPLAY_LIMIT_COUNT <= i)
				{
					newHistory.SetActive(false);
				}
				i++;
			}
			
			itemBase.transform.parent = transform;
			itemBase.SetActive(false);
			grid.GetComponent<UIGrid>().Reposition();
			
			float labelCenter = 0f;
			if (0 < UnlimitedTicketHistoryDao.UnlimitedTicketHistoryList.Count)
			{
				labelTransform.gameObject.SetActive(false);
			}
			else
			{
				labelTransform.GetComponent<UILabel>().text = Message.NoHistory;
				labelTransform.gameObject.SetActive(true);
				labelCenter = labelTransform.position.y;
			}
			
			if (UnlimitedTicketHistoryDao.UnlimitedTicketHistoryList.Count <= DISPLAY_LIMIT_COUNT)
			{
				more.SetActive(false);
				labelCenter = grid.GetChild(0).position.y;
			}
			else
			{
				more.SetActive(true);
				labelCenter = more.transform.position.y;
			}
			isCreatedUnlimitedTicketHistory = true;
		}
	}
	/// <summary>
	/// 契約履歴画面作成
	/// </summary>
	private void CreateSubscribeHistoryContainer()
	{
		// Subscription history version, built from SubscribeHistoryDao.SubscribeHistoryList.
		if (!isCreatedSubscribeHistory)
		{
			if (mSubscribeHistoryContainer.transform.Find("Grid") != null)
			{
				Destroy(mSubscribeHistoryContainer.transform.Find("Grid").gameObject);
			}
			Transform gridBase = mSubscribeHistoryContainer.transform.Find("GridBase");
			gridBase.gameObject.SetActive(true);
			Transform grid = Instantiate(gridBase) as Transform;
			grid.parent = mSubscribeHistoryContainer.transform;
			gridBase.gameObject.SetActive(false);
			grid.localScale = new Vector3(1f, 1f, 1f);
			grid.localPosition = new Vector3(230f, -20f, 0f);
			grid.name = "Grid";
			GameObject itemBase = grid.Find("ItemBase").gameObject;
			GameObject more = grid.Find("More/MoreButton").gameObject;
			Transform labelTransform = grid.Find("Label");
			int i = 0;
			
			foreach(SubscribeHistoryDto dto in SubscribeHistoryDao.SubscribeHistoryList)
			{
				GameObject newHistory = Instantiate(itemBase, grid) as GameObject;
				newHistory.name = i.ToString("00000");
				newHistory.transform.Find("DateLabel").GetComponent<UILabel>().text = dto.Date;
				// ReasonLabel shows the plan name and PointLabel shows the record's Name, reusing
				// the point row layout.
				string reason = dto.PlanName;
				newHistory.transform.Find("ReasonLabel").GetComponent<UILabel>().text = reason;
				newHistory.transform.Find("PointLabel").GetComponent<UILabel>().text = dto.Name;
				if (DISPLAY_LIMIT_COUNT <= i)
				{
					newHistory.SetActive(false);
				}
				i++;
			}
			
			itemBase.transform.parent = transform;
			itemBase.SetActive(false);
			grid.GetComponent<UIGrid>().Reposition();
			
			float labelCenter = 0f;
			if (0 < SubscribeHistoryDao.SubscribeHistoryList.Count)
			{
				labelTransform.gameObject.SetActive(false);
			}
			else
			{
				labelTransform.GetComponent<UILabel>().text = Message.NoHistory;
				labelTransform.gameObject.SetActive(true);
				labelCenter = labelTransform.position.y;
			}
			
			if (SubscribeHistoryDao.SubscribeHistoryList.Count <= DISPLAY_LIMIT_COUNT)
			{
				more.SetActive(false);
				labelCenter = grid.GetChild(0).position.y;
			}
			else
			{
				more.SetActive(true);
				labelCenter = more.transform.position.y;
			}
			isCreatedSubscribeHistory = true;
		}
	}

	/// <summary>
	/// 履歴タブをクリックした時
	/// </summary>
	private void SetHistoryTabEvent()
	{
		// Called once from ShowHistoryTask; a second call would double every handler.
		EventDelegate point = new EventDelegate(this, "OnHistoryButton");
		mPointHistoryTabEvent.onClick.Add(point);
		EventDelegate heart = new EventDelegate(this, "OnHeartHistoryButton");
		mHeartHistoryTabEvent.onClick.Add(heart);
		EventDelegate subscribe = new EventDelegate(this, "OnSubscribeHistoryButton");
		mSubscribeHistoryTabEvent.onClick.Add(subscribe);
		EventDelegate unlimitedTicket = new EventDelegate(this, "OnUnlimitedTicketHistoryButton");
		mUnlimitedTicketHistoryTabEvent.onClick.Add(unlimitedTicket);
	}

	/// <summary>
	/// ショップタブ切り替えの選択時のイベント
	/// </summary>
	private void SetChangeToShopTabEvent()
	{
		// Wired once; the matching history handler is wired from ShowShopTask.
		UIEventTrigger changeTab = changeShopHistoryTab.Find("ShopTab").GetComponent<UIEventTrigger>();
		EventDelegate tab = new EventDelegate(this, "OnShopTab");
		changeTab.onClick.Add(tab);
	}
	
	//---履歴タブの処理
	private IEnumerator ShowHistoryTask()
	{
		//履歴情報セットアップ
		SetHistoryTabEvent();

		//ショップ切り替えタブの処理
		SetChangeToShopTabEvent();

		//情報更新
		yield return StartCoroutine(GetPointList());
		// All four history lists load one after another, before the history menu can be revealed.
		yield return StartCoroutine(GetHeartList());
		yield return StartCoroutine(GetUnlimitedTicketList());
		yield return StartCoroutine(GetSubscribeList());

		//-----履歴初期の表示画面
		if (NOW_TAB == 0)
		{
			//何もしない　オフになってる
		}
		else if (NOW_TAB == 1)
		{
			// In the history view the close button appears only after the history data has loaded.
			mCloseButton.gameObject.SetActive(true);
			ShowHistoryMenu();
		}
	}
	
	private void ShowHistoryMenu()
	{
		//データ
		UIWidget shopWidget = mShopMenu.GetComponent<UIWidget>();
		// Reveals the menu. The starting history tab comes from SHOP_POPUP_TAB, and any shop value
		// falls back to HISTORY.
		TweenAlpha tween = mShopMenu.GetComponent<TweenAlpha>();
		
		tween.enabled = true;
		mShopMenu.gameObject.SetActive(true);
		
		// HISTORY is the default when nothing was stored.
		TAB nextTab = SessionData.Get<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.HISTORY);
		if (nextTab == TAB.HISTORY)
		{
			mHistoryTabBar.localPosition = mTabTweenPositionHistory;
		}
		else if (nextTab == TAB.HEART_HISTORY)
		{
			mHistoryTabBar.localPosition = mTabTweenPositionHeartHistory;
		}
		else if (nextTab == TAB.UNLIMITED_HISTORY)
		{
			mHistoryTabBar.localPosition = mTabTweenPositionUnlimitedTicketHistory;
		}
		else if (nextTab == TAB.SUBSCRIBE_HISTORY)
		{
			mHistoryTabBar.localPosition = mTabTweenPositionSubscribeHistory;
		}
		else
		{
			// Shop tab values are normalized so ChangeHistoryTab only receives history tabs.
			nextTab = TAB.HISTORY;
			mHistoryTabBar.localPosition = mTabTweenPositionHistory;
		}
		// The bar is already placed; because isHistoryFirst is still true, ChangeHistoryTab keeps
		// it there and fades the container in.
		StartCoroutine(ChangeHistoryTab(nextTab));
	}
	
	/// <summary>
	/// 履歴タブ切り替え
	/// </summary>
	/// <param name="nextTab">Next tab.</param>
	private IEnumerator ChangeHistoryTab(TAB nextTab)
	{
		// Same switch animation as ChangeTab, except the DAO data is refetched and the container
		// rebuilt on every switch. That fetch happens while isChanging is held, so tab taps are
		// ignored during it.
		if (isChanging)
		{
			yield break;
		}
		
		// Reselecting the current tab does nothing, except on the first call where mNowHistoryTab
		// is only the enum default.
		if (!isHistoryFirst && mNowHistoryTab == nextTab)
		{
			yield break;
		}
		
		// Shared with ChangeTab, so a shop switch and a history switch cannot overlap.
		isChanging = true;
		
		GameObject nextContainer = null;
		Vector3 nextTabPosition = Vector3.zero;
		// Only the four history tabs are handled; any other value leaves nextContainer null and
		// fails below.
		if (nextTab == TAB.HISTORY)
		{
			// ポイント
			nextContainer = mPointHistoryContainer;
			nextTabPosition = mTabTweenPositionHistory;
			// The fresh list is awaited before the grid is rebuilt.
			yield return StartCoroutine(GetPointList());
			// The flag is cleared so CreateHistoryContainer rebuilds with the new data.
			isCreatedHistory = false;
			CreateHistoryContainer();
			mHistoryTabTween.PlayForward();
		}
		else if (nextTab == TAB.HEART_HISTORY)
		{
			// ハート利用アイテム
			nextContainer = mHeartHistoryContainer;
			nextTabPosition = mTabTweenPositionHeartHistory;
			yield return StartCoroutine(GetHeartList());
			isCreatedHeartHistory = false;
			CreateHeartHistoryContainer();
			mHeartHistoryTabTween.PlayForward();
		}
		else if (nextTab == TAB.UNLIMITED_HISTORY)
		{
			// 限界ZEROアイテム
			nextContainer = mUnlimitedTicketHistoryContainer;
			nextTabPosition = mTabTweenPositionUnlimitedTicketHistory;
			yield return StartCoroutine(GetUnlimitedTicketList());
			isCreatedUnlimitedTicketHistory = false;
			CreateUnlimitedTicketHistoryContainer();
			mUnlimitedTicketHistoryTabTween.PlayForward();
		}
		else if (nextTab == TAB.SUBSCRIBE_HISTORY)
		{
			// 契約アイテム
			nextContainer = mSubscribeHistoryContainer;
			nextTabPosition = mTabTweenPositionSubscribeHistory;
			yield return StartCoroutine(GetSubscribeList());
			isCreatedSubscribeHistory = false;
			CreateSubscribeHistoryContainer();
			mSubscribeHistoryTabTween.PlayForward();
		}
		
		// First display: the bar jumps and the container fades in over the bar tween's duration.
		if (isHistoryFirst)
		{
			mHistoryTabBar.localPosition = nextTabPosition;
			nextContainer.GetComponent<UIWidget>().alpha = 0f;
			nextContainer.SetActive(true);
			TweenAlpha visiblTween = nextContainer.GetComponent<TweenAlpha>();
			visiblTween.from = 0f;
			visiblTween.to = 1f;
			visiblTween.duration = mHistoryTabBarTween.duration;
			visiblTween.ResetToBeginning();
			visiblTween.PlayForward();
			yield return new WaitForSeconds(visiblTween.duration);
		}
		else
		{
			// Later switches slide the bar from its current position, fade the old container out
			// in half the duration, reset the scroll, and fade the new one in.
			mHistoryTabBarTween.from = mHistoryTabBar.localPosition;
			mHistoryTabBarTween.to = nextTabPosition;
			
			mHistoryTabBarTween.ResetToBeginning();
			mHistoryTabBarTween.PlayForward();
			
			// mNowHistoryTab is one of the four history tabs after the first switch, so
			// nowContainer is set.
			GameObject nowContainer = null;
			if (mNowHistoryTab == TAB.HISTORY)
			{
				//まず消すのは前回のオブジェクトから
				nowContainer = mPointHistoryContainer;
				mHistoryTabTween.PlayReverse();
			}
			else if (mNowHistoryTab == TAB.HEART_HISTORY)
			{
				nowContainer = mHeartHistoryContainer;
				mHeartHistoryTabTween.PlayReverse();
			}
			else if (mNowHistoryTab == TAB.UNLIMITED_HISTORY)
			{
				nowContainer = mUnlimitedTicketHistoryContainer;
				mUnlimitedTicketHistoryTabTween.PlayReverse();
			}
			else if (mNowHistoryTab == TAB.SUBSCRIBE_HISTORY)
			{
				nowContainer = mSubscribeHistoryContainer;
				mSubscribeHistoryTabTween.PlayReverse();
			}
			// Half-duration fade-out; with a 0.4 s tween that is 0.2 s before the new container
			// appears.
			TweenAlpha invisiblTween = nowContainer.GetComponent<TweenAlpha>();
			invisiblTween.from = 1f;
			invisiblTween.to = 0f;
			invisiblTween.duration = mHistoryTabBarTween.duration / 2;
			invisiblTween.ResetToBeginning();
			invisiblTween.PlayForward();
			yield return new WaitForSeconds(invisiblTween.duration);
			
			nowContainer.SetActive(false);

			// The history scroll goes back to the top before the new container shows.
			mHistoryScrollView.DisableSpring();
			mHistoryScroll.localPosition = new Vector3 (mHistoryScroll.localPosition.x, 0f, mHistoryScroll.localPosition.z);
			mHistoryScrollPanel.clipOffset = Vector2.zero;

			nextContainer.GetComponent<UIWidget>().alpha = 0f;
			nextContainer.SetActive(true);
			TweenAlpha visiblTween = nextContainer.GetComponent<TweenAlpha>();
			visiblTween.from = 0f;
			visiblTween.to = 1f;
			visiblTween.duration = mHistoryTabBarTween.duration;
			visiblTween.ResetToBeginning();
			visiblTween.PlayForward();
			yield return new WaitForSeconds(visiblTween.duration);
		}
		
		
		// Recorded only after the animation completes.
		mNowHistoryTab = nextTab;
		
		isChanging = false;
		isHistoryFirst = false;
	}

	// ハート情報取得
	private IEnumerator GetHeartList()
	{
		// Loads heart history into HeartHistoryDao.HeartHistoryList.
		yield return StartCoroutine(HeartHistoryDao.Using(null));
	}

	// 限界ゼロチケット情報取得
	private IEnumerator GetUnlimitedTicketList()
	{
		// Loads ticket history into UnlimitedTicketHistoryDao.UnlimitedTicketHistoryList.
		yield return StartCoroutine(UnlimitedTicketHistoryDao.Using(null));
	}
	// 契約情報取得
	private IEnumerator GetSubscribeList()
	{
		// Loads subscription history into SubscribeHistoryDao.SubscribeHistoryList.
		yield return StartCoroutine(SubscribeHistoryDao.Using(null));
	}

	public void OnShopTab()
	{
		// Stores POINT first, so the first ShowShopMenu reached from the history view opens on the
		// point tab.
		SessionData.Set<ShopPopup.TAB> (SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.POINT);
		SetChangeTab(MAIN_TAB.SHOP);

		// The shop menu is revealed once from here; later taps only toggle the shop and history
		// objects.
		if (!firstShopDisplay)
		{
			firstShopDisplay = true;
			ShowShopMenu();
		}
		mHistoryScroll.gameObject.SetActive(false);
		mHistoryTab.gameObject.SetActive(false);
		mShopScroll.gameObject.SetActive(true);
		mShopTab.gameObject.SetActive(true);
	}

	/// <summary>
	/// 有効期限無期限を設置
	/// </summary>
	private void SetInvalidLabel()
	{
		// Builds the expiry notice from the free point and free heart expiry dates. Each part is
		// used only if its date string is non-empty and parses. The earliest date wins, and equal
		// dates produce the combined message.
		bool isPoint = false;
		bool isHeart = false;
		DateTime pointDateTime = DateTime.MinValue;
		DateTime heartDateTime = DateTime.MinValue;
		string pointDateTimeText = string.Empty;
		string heartDateTimeText = string.Empty;
		string pointText = string.Empty;
		string heartText = string.Empty;
		// Dates are shown as month/day without padding.
		const string dateFormat = "M/d";
		
		// The bracketed hex prefixes are NGUI inline color tags applied to each part of the text.
		if (!string.IsNullOrEmpty(UserDao.FreePointInvalidDate) && DateTime.TryParse(UserDao.FreePointInvalidDate, out pointDateTime))
		{
			isPoint = true;
			pointDateTimeText = pointDateTime.ToString(dateFormat);
			// The expiring point amount is formatted with ShopPt, following the color tag.
			pointText = string.Format("[bcaf75]" + Message.ShopPt, UserDao.FreePointInvalidCount);
		}
		
		if (!string.IsNullOrEmpty(UserDao.FreeHeartInvalidDate) && DateTime.TryParse(UserDao.FreeHeartInvalidDate, out heartDateTime))
		{
			isHeart = true;
			heartDateTimeText = heartDateTime.ToString(dateFormat);
			heartText = "[ce5396]" + Message.HeartSymbol + UserDao.FreeHeartInvalidCount + Message.HeartUnit;
		}
		
		// Both dates present: equal dates use the double message, otherwise only the earlier item
		// is mentioned.
		if (isPoint && isHeart)
		{
			if (pointDateTime == heartDateTime)
			{
				mInvalidLabel.text = "[0e1438]" + string.Format(Message.ShopInvalidDouble, pointDateTimeText, pointText + "[0e1438]", heartText + "[0e1438]");
			}
			else if (pointDateTime < heartDateTime)
			{
				// Point expires first, so only the point amount is shown.
				mInvalidLabel.text = "[0e1438]" + string.Format(Message.ShopInvalid, pointDateTimeText, pointText + "[0e1438]");
			}
			else
			{
				mInvalidLabel.text = "[0e1438]" + string.Format(Message.ShopInvalid, heartDateTimeText, heartText + "[0e1438]");
			}
		}
		else if (isPoint && !isHeart)
		{
			mInvalidLabel.text = "[0e1438]" + string.Format(Message.ShopInvalid, pointDateTimeText, pointText + "[0e1438]");
		}
		else if (!isPoint && isHeart)
		{
			mInvalidLabel.text = "[0e1438]" + string.Format(Message.ShopInvalid ,heartDateTimeText, heartText + "[0e1438]");
		}
		else if (!isPoint && !isHeart)
		{
			// Neither date usable: the label is cleared.
			mInvalidLabel.text = string.Empty;
		}
	}

	/// <summary>
	///  サブスクライブテクスチャのサイズ出し
	/// </summary>
	private void SetSubscribeTexture()
	{
		// Runs once, after the plan image has loaded and the subscription container exists. For
		// example, a texture height of 200 and a label height of 60 give 200 + 60 + 30 = 290 for
		// the block and its 460-wide collider.
		if (isSubscribeTextureLoaded && isCreatedSubscribe && !isResizeSubscribeTexture)
		{
			int textureHeight = mSubscribeContainer.transform.Find("1_Info/Texture").GetComponent<UITexture>().height;
			int labelHHeight = mSubscribeContainer.transform.Find("1_Info/Label").GetComponent<UILabel>().height;
			int infoHeight = textureHeight + labelHHeight + 30;
			mSubscribeContainer.transform.Find("1_Info").GetComponent<UIWidget>().height = infoHeight;
			mSubscribeContainer.transform.Find("1_Info").GetComponent<BoxCollider>().size = new Vector3 (460f, infoHeight);
			
			// The label moves down by half the texture height, e.g. to y -100 for a 200-high
			// texture.
			mSubscribeContainer.transform.Find("1_Info/Label").localPosition = new Vector2(0, -(textureHeight/2));
			mSubscribeContainer.GetComponent<UITable>().Reposition();
			// Set so later frames skip the resize.
			isResizeSubscribeTexture = true;
		}
	}

	// 歳盤パスの表示を変更する
	private void OnDestroy()
	{
		// If the active scene is VoteHomeScene when the popup is destroyed,
		// VoteHomeDao.UpdateTicketFlag is raised for that scene.
		if (SceneManager.GetActiveScene().name == SceneName.VoteHomeScene.ToString ())
		{
			VoteHomeDao.UpdateTicketFlag = true;
		}
	}
}
