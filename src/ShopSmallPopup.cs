/*
 * Runs the shop popup. Awake caches the UI parts and fills the header from UserDao, then starts
 * ShowTask, which loads shop data, point history and store prices before showing the menu, the
 * tutorial and the close button. Each of the three tabs (subscription, points, hearts) builds its
 * grid the first time ChangeTab selects it, using the item lists that GetShopInfo keeps in fields.
 * Purchases go through VCPurchase.StartPurchase and then CheckPurchaseResult, which refreshes the
 * header and rebuilds the bought kind's grid after a normal result. Every frame, Update finishes
 * the one-time layout of the subscription image and advances countdowns for time-limited items
 * against a clock seeded from server time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// ショップポップアップクラス
/// </summary>
public class ShopSmallPopup : MonoBehaviour {

	/// <summary>
	/// タブ
	/// </summary>
	public enum TAB: int {
		/// <summary>
		/// ShowShopMenu reads the last tab from SessionData under SHOP_POPUP_TAB and falls back to
		/// POINT when nothing is stored.
		/// </summary>
		SUBSCRIBE = 0,
		POINT     = 1,
        HEART     = 2,
	}
    /// <summary>
    /// Post key that carries the displayed store price string into StartPurchase for point and
    /// heart buys; OnTapSubscribeTask writes the same key as a literal.
    /// </summary>
    private const string PARAM_KEY_PF_PRICE = "pf_price";

    /// <summary>タブ名の色(有効)</summary>
    public Color TabLabelEnable;
    
    /// <summary>タブ名の色(無効)</summary>
    public Color TabLabelDisable;

	/// <summary>ポイント追加</summary>
	private const int TYPE_ADD = 0;
	/// <summary>ポイント使用</summary>
	private const int TYPE_USE = 1;

	/// <summary>無料ポイントデータ</summary>
	private const int DATA_FREE_POINT   = 0;
	/// <summary>購入ポイントデータ</summary>
	private const int DATA_PURCHASE     = 1;
	/// <summary>月額コースデータ</summary>
	private const int DATA_MONTHLY      = 2;
	/// <summary>超割学生コースデータ</summary>
	private const int DATA_EXTRA_MONTHLY = 3;

	/// <summary> 今月の課金利用状況 </summary>
	private int  mMonthTotalPayment = 0;
	/// <summary> 月の課金上限額 </summary>
	private int mMonthPaymentLimit = 0;

	private GameObject  mHistoryContainer;

	/// <summary>
	/// The three tab bodies under ShopMenu/Scroll. Awake hides them all, and ChangeTab shows one at
	/// a time with an alpha fade on the container's own TweenAlpha.
	/// </summary>
	private GameObject  mSubscribeContainer;
	private GameObject  mPointContainer;
    private GameObject  mHeartContainer;

	/// <summary>
	/// Tab highlight bar. ChangeTab snaps it to one of the positions below on first show and slides
	/// it with mTabBarTween afterwards.
	/// </summary>
	private Transform   mTabBar;

	/// <summary>
	/// Its duration also sets the fade lengths for container switches in ChangeTab: the full
	/// duration for fading in and half of it for fading out.
	/// </summary>
	private TweenPosition mTabBarTween;

	/// <summary>
	/// Raw item lists from the shop API. Each entry is a dictionary read by keys such as
	/// product_id, name and price. GetShopInfo replaces all three on every fetch, and a missing or
	/// non-list value leaves the field null.
	/// </summary>
	private IList	  mSubscribeItemList = null;
	private IList	  mPointItemList     = null;
    private IList     mHeartItemList     = null;

	/// <summary>
	/// Set once a tab's grid is built, so later ChangeTab calls skip building. UpdatePointGrid and
	/// UpdateHeartGrid clear the flag to force a rebuild from fresh data.
	/// </summary>
	private bool        isCreatedSubscribe = false;
	private bool		isCreatedPoint     = false;
    private bool        isCreatedHeart     = false;

	/// <summary>
	/// Stays 0 until the first tap on the tutorial background, which shows the message and moves it
	/// to 1; any later tap hides the tutorial.
	/// </summary>
	private int tutorialStep = 0;

	/// <summary>
	/// Local positions of the tab bar under each tab label: same y, 150 units apart on x.
	/// </summary>
	private Vector3 mTabTweenPositionSubscribe = new Vector3(-150.0f, -25.0f, 0);
	private Vector3 mTabTweenPositionPoint     = new Vector3(0.0f, -25.0f, 0);
	private Vector3 mTabTweenPositionHeart     = new Vector3(150.0f, -25.0f, 0);

	private UILabel     mSubscribeTabLabel = null;
	private UILabel     mPointTabLabel     = null;
    private UILabel     mHeartTabLabel     = null;

	/// <summary>
	/// Colour tweens on the tab labels. ChangeTab plays the chosen tab forward and the tab being
	/// left in reverse.
	/// </summary>
	private TweenColor  mSubscribeTabTween = null;
	private TweenColor  mPointTabTween     = null;
    private TweenColor  mHeartTabTween     = null;

	/// <summary>
	/// Changes only at the end of ChangeTab, after the fade finishes, so the same-tab test during a
	/// switch compares against the old tab.
	/// </summary>
	private ShopSmallPopup.TAB  mNowTab = ShopSmallPopup.TAB.SUBSCRIBE;

	/// <summary>
	/// Header labels, all written by SetPopupHeaderPoint.
	/// </summary>
	private UILabel mTotalPoint;
	private UILabel mFreePoint;
	private UILabel mCoase;
    private UILabel mHeartPoint;
    private UILabel mFreeStory;
    private UILabel mFreeHeart;

	// 処理中フラグ
	// このフラグがTrueの最中にショップポップアップを閉じることはできない
	private bool isChanging = false;
	// ショップポップアップクローズ処理中フラグ
	private bool isClose = false;

	/// <summary>
	/// Scroll root shared by the three containers; its position and clip offset are zeroed whenever
	/// the shown content changes.
	/// </summary>
	private Transform mScroll;
	private UIPanel mScrollPanel;
	private UIScrollView mScrollView;

	/// <summary>
	/// Age check dialog, shop body and close button; Awake hides them all until ShowTask or the age
	/// check reveals them.
	/// </summary>
	private Transform mAgeVerify;
	private Transform mShopMenu;
	private Transform mCloseButton;

	private TweenAlpha mAgeVerifyTween;
	private TweenAlpha mShopMenuTween;

	// 商品表示切り替えフラグ
	private bool isFirst = true;
	/// <summary>
	/// True only while UpdatePointGrid or UpdateHeartGrid run a rebuild. During that time the
	/// Create methods look for the row templates under this.transform, where the previous build
	/// parked them.
	/// </summary>
	private bool isRedaw = false;
    /// <summary>
    /// Makes sure nowLimitedItemTime is seeded from server time only by the first limited row ever
    /// created. Later rows and rebuilds leave the running clock alone.
    /// </summary>
    private bool insertNowTimeFlag = false;

	// 割引アイコンGameObject
	private GameObject mTabSaleIcon;
	/// <summary>
	/// Sale badge on the heart tab, set by SetHeartSaleIcon in the same way as mTabSaleIcon for
	/// points.
	/// </summary>
	private GameObject mTabHeartSaleIcon;
	// 割引表示用Dictionary
	private Dictionary<string, Dictionary<string, object>> mSaleItemMap = new Dictionary<string, Dictionary<string, object>>();
	// ポイント商品用Dictionary
	private Dictionary<string, GameObject> mPointCreateContainer;
    // ハート商品用Dictionary
    private Dictionary<string, GameObject> mHeartCreateContainer;
    // アプリ内決済ディクショナリ
	private Dictionary<string, object> mProductMap = new Dictionary<string, object>();

	/// <summary>
	/// Maps product_id to whether its countdown still runs. LimitedItemCountDown sets an entry to
	/// false once its end time passes, and nothing here removes entries.
	/// </summary>
	private Dictionary<string, bool> isLimitedItemCount = new Dictionary<string, bool>();
	// 制限アイテムCountDown管理用Dictionary
	private Dictionary<string, Dictionary<string, object>> uLimitedItemList        = new Dictionary<string, Dictionary<string, object>>();
	/// <summary>
	/// Countdown entries per product_id for each tab, each holding a limit_time string and the
	/// label to write. uLimitedItemList points at the shown tab's dictionary (null for
	/// subscription), so only visible countdowns are updated.
	/// </summary>
	private Dictionary<string, Dictionary<string, object>> uLimitedItemPointList   = new Dictionary<string, Dictionary<string, object>>();
    private Dictionary<string, Dictionary<string, object>> uLimitedItemHeartList   = new Dictionary<string, Dictionary<string, object>>();
    /// <summary>
    /// Client-side copy of server time. IsLimitedItemCountDown adds Time.deltaTime to it every
    /// frame, so countdowns follow the server's clock rather than the device's.
    /// </summary>
    private System.DateTime nowLimitedItemTime = new System.DateTime();

	/// <summary>
	/// Where row templates live between builds. The ObejctParent fields remember the container they
	/// came from, and the ChangeParent fields the popup transform where they are parked hidden.
	/// </summary>
	private Transform pointItemObejctParent;
	private Transform heartItemObejctParent;
	private Transform pointItemChangeParent;
	private Transform heartItemChangeParent;

	// 規約URLs
	private string mBeginerHelpUrl = string.Empty;
	/// <summary>
	/// Help and legal page links from the shop API; the matching button handlers open a web view
	/// only when the link is not empty.
	/// </summary>
	private string mSubscribeHelpUrl = string.Empty;
	private string mTorihikiHouUrl = string.Empty;
	private string mKessaiHouUrl = string.Empty;

    //はじめての方へ課金 / 月額料金コースご案内画像
    private string shopPlanInfoImgUrl = string.Empty;

	//フリーアイテム抽選券の有効期限規定日数
	private int invalidMemberStoryTicketNum = 0;
	// 超割学生コース開始年月日
	private string mSubscriptionStartDate = string.Empty;
	// 超割学生コース有効期限
	private string mSubscriptionEndDate = string.Empty;

	/// <summary>
	/// Also filled by GetShopInfo. mHowToSubscribeUrl feeds OnHowToSubscribe.
	/// </summary>
	private string mHowToSubscribeUrl   = string.Empty;
	private string mBonusItemUrl        = string.Empty;
	private bool bonusItemNoteFlag = false;


    /// <summary>
    /// The first download of the plan image in CreateSubscribeContainer sets the loaded flag.
    /// SetSubscribeTexture then resizes the info block and sets the resize flag so that work
    /// happens only once.
    /// </summary>
    private bool isSubscribeTextureLoaded = false;
    private bool isResizeSubscribeTexture = false;

	/// <summary>
	/// Guards CloseAgeVerify so each ShowAgeVerify is answered at most once.
	/// </summary>
	private bool isShowAgeVerify = false;

	/// <summary>
	/// Raised while a point or heart purchase is in progress. It is cleared when the result
	/// callback does not ask for a retry, or at once if the id is not in that list. CheckPurchased
	/// checks it between replayed purchases.
	/// </summary>
	private bool isBuyPointProcess = false;
    private bool isBuyHeartProcess = false;

	// ゲームオブジェクトをセットしてAwakeが呼ばれたら初期化処理(SetActiveを直書きしているとAwakeが呼ばれないから)
	private void Awake() {
		// Find resolves paths inside this popup's prefab. If a child is missing, Find gives null
		// and the next member access throws, so these names must match the prefab.
		mAgeVerify = transform.Find("AgeVerify");
		mShopMenu = transform.Find("ShopMenu");
		mCloseButton = transform.Find("CloseButton");

		// Everything starts hidden; the menu and close button appear only after ShowTask has
		// loaded data.
		mAgeVerify.gameObject.SetActive(false);
		mShopMenu.gameObject.SetActive(false);
		mCloseButton.gameObject.SetActive(false);

		// Scroll, panel and view are cached together because tab switches and refreshes reset all
		// three.
		mScroll = transform.Find("ShopMenu/Scroll");
		mScrollPanel = mScroll.GetComponent<UIPanel>();
		mScrollView = mScroll.GetComponent<UIScrollView>();
		

		// Tab containers start inactive, and their grids are built only when a tab is first
		// selected.
		mSubscribeContainer = transform.Find("ShopMenu/Scroll/SubscribeContainer").gameObject;
		mPointContainer     = transform.Find("ShopMenu/Scroll/PointContainer").gameObject;
        mHeartContainer     = transform.Find("ShopMenu/Scroll/HeartContainer").gameObject;
		mSubscribeContainer.SetActive(false);
		mPointContainer.SetActive(false);
        mHeartContainer.SetActive(false);

		// タブ部品の定義
		mTabBar = transform.Find("ShopMenu/Tab/TabBar");
		// Each tab has a TweenColor and a UILabel on the same object, and the label text comes
		// from Message.
		mTabBarTween = mTabBar.GetComponent<TweenPosition>();
		mSubscribeTabTween = transform.Find("ShopMenu/Tab/SubscribeTab").GetComponent<TweenColor>();
		mSubscribeTabLabel = transform.Find("ShopMenu/Tab/SubscribeTab").GetComponent<UILabel>();
		mSubscribeTabLabel.text = Message.ShopTabSubscrive;
		mPointTabTween = transform.Find("ShopMenu/Tab/PointTab").GetComponent<TweenColor>();
		mPointTabLabel = transform.Find("ShopMenu/Tab/PointTab").GetComponent<UILabel>();
		mPointTabLabel.text = Message.ShopTabPoint;
        mHeartTabTween = transform.Find("ShopMenu/Tab/HeartTab").GetComponent<TweenColor>();
        mHeartTabLabel = transform.Find("ShopMenu/Tab/HeartTab").GetComponent<UILabel>();
        mHeartTabLabel.text = Message.ShopTabHeart;
		// Sale badges are switched on or off by SetSaleIcon and SetHeartSaleIcon after each shop
		// fetch.
		mTabSaleIcon = transform.Find("ShopMenu/Tab/Sale").gameObject;
        mTabHeartSaleIcon = transform.Find("ShopMenu/Tab/HeartSale").gameObject;

		// ヘッダ部品の取得
		mTotalPoint = transform.Find("ShopMenu/PointLabel").GetComponent<UILabel>();
		mFreePoint = transform.Find("ShopMenu/FreePointLabel").GetComponent<UILabel>();
		mCoase = transform.Find("ShopMenu/SubscribeLabel").GetComponent<UILabel>();
        mHeartPoint = transform.Find("ShopMenu/HeartLabel").GetComponent<UILabel>();
        mFreeStory = transform.Find("ShopMenu/FreeStoryLabel").GetComponent<UILabel>();
        mFreeHeart = transform.Find("ShopMenu/FreeHeartLabel").GetComponent<UILabel>();

		// Safe before any shop data arrives, because the subscription refresh inside returns early
		// while no grid exists.
		SetPopupHeaderPoint();

		// 表示タスク処理
		StartCoroutine(ShowTask());
	}

	/// <summary>
	/// SetSubscribeTexture does nothing until the plan image has loaded and the grid exists, then
	/// fixes the layout once. IsLimitedItemCountDown advances the server-seeded clock and refreshes
	/// the visible countdown labels.
	/// </summary>
	public void Update() {
		// 画像処理
		SetSubscribeTexture();

		// 制限アイテム処理
        IsLimitedItemCountDown();
    }

	/// <summary>
	/// ヘッダ部分に所持ポイントを設定
	/// </summary>
	private void SetPopupHeaderPoint() {
		// Totals come straight from UserDao; the heart total is a plain number followed by the
		// heart unit text.
		mTotalPoint.text = string.Format(Message.ShopPt, UserDao.TotalPoint);
        mHeartPoint.text = UserDao.Heart + Message.HeartUnit;
		// An empty FreePointInvalidDate means no free points are about to expire, so only the free
		// total is shown. Otherwise the date and the expiring count are appended.
		if (UserDao.FreePointInvalidDate.Length > 0) {
			mFreePoint.text = string.Format(Message.ShopHeaderFree, UserDao.FreePoint) + Message.ShopHeaderInvalidDate + UserDao.FreePointInvalidDate + " " + string.Format(Message.ShopPt, UserDao.FreePointInvalidCount);
		} else {
			mFreePoint.text = string.Format(Message.ShopHeaderFree, UserDao.FreePoint);
		}
        // Free hearts follow the same rule, but the expiring count is followed by the heart unit
        // rather than formatted with ShopPt.
        if (UserDao.FreeHeartInvalidDate.Length > 0) {
            mFreeHeart.text = string.Format(Message.ShopHeaderHeartFree, UserDao.FreeHeart) + Message.ShopHeaderInvalidDate + UserDao.FreeHeartInvalidDate + " " + UserDao.FreeHeartInvalidCount + Message.HeartUnit;
        } else {
            mFreeHeart.text = string.Format(Message.ShopHeaderHeartFree, UserDao.FreeHeart);
        }
        
		// A positive count of continued months marks an active subscriber. Only then is the member
		// ticket line shown; otherwise it is cleared.
		if (0 < UserDao.SubscriptionContinuedMonths) {
			mCoase.text = Message.ShopHeaderSubscribe;
            mFreeStory.text = string.Format(Message.ShopHeaderSubscribeStory, UserDao.MemberStoryTicket);
		} else {
			mCoase.text = Message.ShopHeaderSubscribeNone;
            mFreeStory.text = string.Empty;
        }

		// The subscription grid is refreshed here too, since purchases and restores that call this
		// method can change membership. The refresh first fetches shop info again.
		UpdateSubscribeContainer();
	}

	/// <summary>
	/// isClose makes sure ClosePopup is called only once, even if the user taps repeatedly or
	/// OnShowHistory closes the shop first.
	/// </summary>
	public void OnCloseButton() {
		if (isClose) return;
		// ショップポップアップを閉じる
		CommonPopupManager.ClosePopup();
		isClose = true;
	}

	/// <summary>
	/// Tab buttons only start ChangeTab. It ignores the tap while another switch is animating or
	/// when the tab is already shown.
	/// </summary>
	public void OnSubscribeButton() {
		StartCoroutine(ChangeTab(TAB.SUBSCRIBE));
	}


	public void OnPointButton() {
		StartCoroutine(ChangeTab(TAB.POINT));
    }

    public void OnHeartButton() {
		StartCoroutine(ChangeTab(TAB.HEART));
    }

    /// <summary>
    /// 月額課金グリッドを作成する
    /// </summary>
    private void CreateSubscribeContainer() {
		// Fills the fixed subscription header from the first entry of mSubscribeItemList; the loop
		// breaks after one pass. The header objects belong to the prefab and are reused, not
		// instantiated.
		if (!isCreatedSubscribe) {
			if (null != mSubscribeItemList) {
				int num = 0;
				foreach (Dictionary<string, object> map in mSubscribeItemList) {
					// The product id chooses the store price shown on the button and is passed to
					// OnTapSubscribe on tap.
					string productId = (string) map["product_id"];

					//表示
					GameObject subscribeBuyButtonObj = mSubscribeContainer.transform.Find("0_Head/BuyButton").gameObject;
					GameObject subscribeInfoObj = mSubscribeContainer.transform.Find("0_Head/SubscribeInfo").gameObject;
					GameObject subscribeContinueInfoObj = mSubscribeContainer.transform.Find("0_Head/SubscribeInfo/Continue").gameObject;
					GameObject subscribeStoryInfoObj = mSubscribeContainer.transform.Find("0_Head/SubscribeInfo/FreeStory").gameObject;
					GameObject subscribeBirthdayInfoObj = mSubscribeContainer.transform.Find("0_Head/SubscribeInfo/Birthday").gameObject;
					GameObject noMemberInfoObj = mSubscribeContainer.transform.Find("1_Info").gameObject;
					GameObject memberInfoObj = mSubscribeContainer.transform.Find("1_MemberInfo").gameObject;

					//購読費ボタンにって料金を表示
					subscribeBuyButtonObj.transform.Find("Label").GetComponent<UILabel>().text = 
						string.Format(Message.ShopCourseAdmission, GetPrice(productId));

					// 購読費ボタンにイベント設定
					EventDelegate e = new EventDelegate(this, "OnTapSubscribe");
					// The delegate's first parameter carries the product id to OnTapSubscribe. The
					// listener is added only in this first build, so refreshes do not stack
					// handlers.
					e.parameters[0].value = productId;
					subscribeBuyButtonObj.GetComponent<UIButton>().onClick.Add(e);

                    // 購読状態の有無
                    if (0 < UserDao.SubscriptionContinuedMonths) {
                        //購入ボタンを非表示
                        subscribeBuyButtonObj.SetActive(false);
                        //加入中コース情報
						subscribeContinueInfoObj.transform.Find("ContinueLabel").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoContinueCapiton;
						subscribeContinueInfoObj.transform.Find("Month").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoContinueMonth, UserDao.SubscriptionContinuedMonths);
                        // The end date needs at least 10 characters, with the year at 0–3, the
                        // month at 5–6 and the day at 8–9; a yyyy-MM-dd value yields yyyy, MM and
                        // dd. Anything shorter or empty fills the three parts with empty strings.
                        if (!string.IsNullOrEmpty(mSubscriptionEndDate) && mSubscriptionEndDate.Length >= 10) {
							subscribeContinueInfoObj.transform.Find("EndDate").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoEndDate, mSubscriptionEndDate.Substring(0, 4), mSubscriptionEndDate.Substring(5, 2), mSubscriptionEndDate.Substring(8, 2));
                        } else {
							subscribeContinueInfoObj.transform.Find("EndDate").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoEndDate, string.Empty, string.Empty, string.Empty);
                        }
                        //フリーアイテム抽選券
						subscribeStoryInfoObj.transform.Find("FreeStoryLabel").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoFreeStoryCaption;
						subscribeStoryInfoObj.transform.Find("StoryNum").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoFreeStory, UserDao.MemberStoryTicket);
                        // With no tickets about to expire, the caution line is hidden and the
                        // ticket count moves to y 0 so it takes the freed space.
                        if (invalidMemberStoryTicketNum > 0) {
							subscribeStoryInfoObj.transform.Find("Caution").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoFreeStoryCautionLabel, invalidMemberStoryTicketNum.ToString());
                        } else {
							// Hiding only deactivates the caution line; a later rebuild with
							// expiring tickets sets its text again but does not turn it back on.
							subscribeStoryInfoObj.transform.Find("Caution").gameObject.SetActive(false);
							Vector3 tempPos = subscribeStoryInfoObj.transform.Find("StoryNum").transform.localPosition;
							subscribeStoryInfoObj.transform.Find("StoryNum").transform.localPosition = new Vector3(tempPos.x, 0, tempPos.z);
                        }
                        //誕生日情報
                        string birthDay = UserDao.BirthDay.ToString();
						subscribeBirthdayInfoObj.transform.Find("BirthdayLabel").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoBirthdayCapiton;
                        // BirthDay is read as a yyyyMMdd integer. Only a non-zero value with
                        // exactly 8 digits is split into year, month and day; anything else shows
                        // the no-birthday message.
                        if (UserDao.BirthDay != 0 && UserDao.BirthDay.ToString().Length == 8) {
							subscribeBirthdayInfoObj.transform.Find("BirthdayInfo").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoBirthday, birthDay.Substring(0, 4), birthDay.Substring(4, 2), birthDay.Substring(6, 2));
                        } else {
							subscribeBirthdayInfoObj.transform.Find("BirthdayInfo").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoNoBirthday;
                        }
                        // 加入時には月額課金の注意とtableのソートがないので表示
                        subscribeInfoObj.SetActive(true);
                        // Members and non-members both see 1_Info (the plan image and notice);
                        // 1_MemberInfo stays hidden in either case.
                        noMemberInfoObj.SetActive(true);
                        memberInfoObj.SetActive(false);
                    } else {
						//ボタン表示
						subscribeBuyButtonObj.SetActive(true);
						subscribeInfoObj.SetActive(false);
                        noMemberInfoObj.SetActive(true);
                        memberInfoObj.SetActive(false);
                    }

					// URLから画像をとってくる
					if (shopPlanInfoImgUrl != string.Empty) {
						// The plan image downloads asynchronously. The callback sets the texture
						// at its pixel size and raises isSubscribeTextureLoaded so Update can
						// resize the block on a later frame.
						StartCoroutine(CommonWebRequest.Texture(shopPlanInfoImgUrl, (Texture2D texture) => {
							noMemberInfoObj.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
							noMemberInfoObj.transform.Find("Texture").GetComponent<UITexture>().MakePixelPerfect();
                            isSubscribeTextureLoaded = true;
						}));
					}

					// The counter is only advanced; the break right after means at most one
					// product is shown.
					num++;
					break;
				}
			}

			// 月額加入の注意文を出力
			mSubscribeContainer.transform.Find("1_Info/Label").GetComponent<UILabel>().text = Message.ShopSubscribeMessage;

			// リスト整列
			mSubscribeContainer.GetComponent<UITable>().Reposition();

			// リストアボタン
			mSubscribeContainer.transform.Find("3_Restore/RestoreButton/Label").GetComponent<UILabel>().text = Message.ShopRestore;
			// サブスクヘルプボタン
			mSubscribeContainer.transform.Find("99_Buttons/ButtonSubscribeHelp/Label").GetComponent<UILabel>().text = Message.ShopButtonSubscribeHelp;
			// 特定商取引法表示
			mSubscribeContainer.transform.Find("99_Buttons/ButtonTorihikiHou/Label").GetComponent<UILabel>().text = Message.ShopButtonTorihikiHou;

			// The help and legal button row is hidden on this tab.
			mSubscribeContainer.transform.Find("99_Buttons").gameObject.SetActive(false);

			// Set even when the item list is null, so an empty header is not rebuilt on later
			// visits; UpdateSubscribeContainer handles refreshes instead.
			isCreatedSubscribe = true;
		}
	}

	/// <summary>
	/// 月額課金部分のGameObjectを今の有効の情報で再作成する
	/// </summary>
	private void UpdateSubscribeContainer() {
		// Refreshes only an existing grid. Before the first build, CreateSubscribeContainer will
		// build from current data anyway.
		if (!isCreatedSubscribe) return;

		// The container stays hidden while the coroutine fetches data, and UpdateSubscribe shows
		// it again at the end.
		mSubscribeContainer.SetActive(false);

		// Runs as its own coroutine, so callers such as SetPopupHeaderPoint return immediately.
		StartCoroutine(UpdateSubscribe());
	}

    /// <summary>
    /// 月額課金グリッドUI更新
    /// </summary>
	private IEnumerator UpdateSubscribe() {
		// Shop info is fetched again so that end dates and expiring-ticket counts are current
		// before the labels are rewritten.
		yield return StartCoroutine(GetShopInfo());

		// Looked up but not used in the code below.
		Transform gridParent = mSubscribeContainer.transform.Find("1_ItemGrid");

		// スクロール位置を戻す
		mScrollView.DisableSpring();
		// The spring is disabled first so an ongoing scroll animation cannot move the view again
		// after the position and clip offset are zeroed.
		mScroll.localPosition = new Vector3(mScroll.localPosition.x, 0, mScroll.localPosition.z);
		mScrollPanel.clipOffset = Vector2.zero;

		// A null list skips the label rewrite but still relayouts and shows the container.
		if (null != mSubscribeItemList) {
			int num = 0;
			// Same first-entry-only pass as CreateSubscribeContainer, but it adds no tap listener
			// and leaves the price label as it was.
			foreach (Dictionary<string, object> map in mSubscribeItemList) {
				//表示
				GameObject subscribeBuyButtonObj = mSubscribeContainer.transform.Find("0_Head/BuyButton").gameObject;
				GameObject subscribeInfoObj = mSubscribeContainer.transform.Find("0_Head/SubscribeInfo").gameObject;
				GameObject subscribeContinueInfoObj = mSubscribeContainer.transform.Find("0_Head/SubscribeInfo/Continue").gameObject;
				GameObject subscribeStoryInfoObj = mSubscribeContainer.transform.Find("0_Head/SubscribeInfo/FreeStory").gameObject;
				GameObject subscribeBirthdayInfoObj = mSubscribeContainer.transform.Find("0_Head/SubscribeInfo/Birthday").gameObject;
				GameObject noMemberInfoObj = mSubscribeContainer.transform.Find("1_Info").gameObject;
				GameObject memberInfoObj = mSubscribeContainer.transform.Find("1_MemberInfo").gameObject;

				// 購読状態の有無で表示/非表示の切り替え
				if (0 < UserDao.SubscriptionContinuedMonths) {
					//加入中コース情報
					subscribeContinueInfoObj.transform.Find("ContinueLabel").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoContinueCapiton;
					subscribeContinueInfoObj.transform.Find("Month").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoContinueMonth, UserDao.SubscriptionContinuedMonths);
					if (!string.IsNullOrEmpty(mSubscriptionEndDate) && mSubscriptionEndDate.Length >= 10) {
						subscribeContinueInfoObj.transform.Find("EndDate").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoEndDate, mSubscriptionEndDate.Substring(0, 4), mSubscriptionEndDate.Substring(5, 2), mSubscriptionEndDate.Substring(8, 2));
					} else {
						subscribeContinueInfoObj.transform.Find("EndDate").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoEndDate, string.Empty, string.Empty, string.Empty);
					}
					//フリーアイテム抽選券
					subscribeStoryInfoObj.transform.Find("FreeStoryLabel").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoFreeStoryCaption;
					subscribeStoryInfoObj.transform.Find("StoryNum").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoFreeStory, UserDao.MemberStoryTicket);
					if (invalidMemberStoryTicketNum > 0) {
						subscribeStoryInfoObj.transform.Find("Caution").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoFreeStoryCautionLabel, invalidMemberStoryTicketNum.ToString());
					} else {
						subscribeStoryInfoObj.transform.Find("Caution").gameObject.SetActive(false);
						Vector3 tempPos = subscribeStoryInfoObj.transform.Find("StoryNum").transform.localPosition;
						subscribeStoryInfoObj.transform.Find("StoryNum").transform.localPosition = new Vector3(tempPos.x, 0, tempPos.z);
					}
					//誕生日情報
					string birthDay = UserDao.BirthDay.ToString();
					subscribeBirthdayInfoObj.transform.Find("BirthdayLabel").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoBirthdayCapiton;
					if (UserDao.BirthDay != 0 && UserDao.BirthDay.ToString().Length == 8) {
						subscribeBirthdayInfoObj.transform.Find("BirthdayInfo").gameObject.GetComponent<UILabel>().text = string.Format(Message.ShopMemberInfoBirthday, birthDay.Substring(0, 4), birthDay.Substring(4, 2), birthDay.Substring(6, 2));
					} else {
						subscribeBirthdayInfoObj.transform.Find("BirthdayInfo").gameObject.GetComponent<UILabel>().text = Message.ShopMemberInfoNoBirthday;
					}

					// 加入時には月額課金の注意とtableのソートがないので表示
					subscribeInfoObj.SetActive(true);
					noMemberInfoObj.SetActive(true);
					memberInfoObj.SetActive(false);

					subscribeBuyButtonObj.SetActive(false);
					// With hideInactive off, the hidden buy button still takes up its slot when
					// the table repositions.
					mSubscribeContainer.GetComponent<UITable>().hideInactive = false;
				} else {
					subscribeInfoObj.SetActive(false);
					noMemberInfoObj.SetActive(true);
					memberInfoObj.SetActive(false);

					subscribeBuyButtonObj.SetActive(true);
				}

				// 案内画像を再設定
                if (shopPlanInfoImgUrl != string.Empty) {
					// Downloads the plan image again. It does not set isSubscribeTextureLoaded, so
					// the one-time resize in SetSubscribeTexture is not repeated.
					StartCoroutine(CommonWebRequest.Texture(shopPlanInfoImgUrl, (Texture2D texture) => {
						noMemberInfoObj.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
						noMemberInfoObj.transform.Find("Texture").GetComponent<UITexture>().MakePixelPerfect();
					}));
				}

				// Only the first product is used, as in the first build.
				break;
			}
		}

		// The button row stays hidden after every refresh as well.
		mSubscribeContainer.transform.Find("99_Buttons").gameObject.SetActive(false);

		// Relayout happens before the container is reactivated, so the rows show up already in
		// place.
		mSubscribeContainer.GetComponent<UITable>().Reposition();

		mSubscribeContainer.SetActive(true);
	}

	/// <summary>
	/// ポイントコンテナ生成処理
	/// </summary>
	private void CreatePointContainer() {
		// Builds point rows in two passes: first limited and login-bonus-sale rows, then ordinary
		// rows. One shared counter numbers every row, and its zero-padded value becomes the object
		// name, e.g. 0, 1, 2 become 000, 001, 002, so names follow creation order across both
		// passes.
		if (!isCreatedPoint) {
			Transform pointContainerTransform = mPointContainer.transform;
			// Fresh dictionaries on each build. UpdatePointGrid destroys the rows recorded in
			// mPointCreateContainer before rebuilding.
			mPointCreateContainer = new Dictionary<string, GameObject>();
			// Cleared here, but CreateLimiteditemContainer sets it back to the point countdown
			// dictionary when limited rows exist.
			uLimitedItemList = new Dictionary<string, Dictionary<string, object>>();

			// On the first build the templates are children of the container. After a build they
			// are parked under this.transform (pointItemChangeParent), so a rebuild with isRedaw
			// looks there.
			var objTransform = isRedaw ? pointItemChangeParent.Find("PointItemBase") : pointContainerTransform.Find("PointItemBase");
			var limitObjTransform = isRedaw ? pointItemChangeParent.Find("LimitedPointItemBase") : pointContainerTransform.Find("LimitedPointItemBase");
            var loginSaleObjTransform = isRedaw ? pointItemChangeParent.Find("LoginBonusSalePointItemBase") : pointContainerTransform.Find("LoginBonusSalePointItemBase");
			GameObject pointItemObj = objTransform.gameObject;
			GameObject limitedPointItemObj = limitObjTransform.gameObject;
            GameObject loginBonusSaleObj = loginSaleObjTransform.gameObject;
			// An inactive base template means an earlier build parked it. All three templates are
			// moved back to the remembered parent and the base is activated, so Instantiate copies
			// an active row.
			if (!pointItemObj.gameObject.activeSelf) {
				pointItemObj.transform.parent = pointItemObejctParent;
				limitedPointItemObj.transform.parent = pointItemObejctParent;
                loginBonusSaleObj.transform.parent = pointItemObejctParent;
				pointItemObj.gameObject.SetActive(true);
			} 

			// A null list produces no rows; only the legal button labels and the layout below are
			// set.
			if (mPointItemList != null) {
				var num = 0;
				foreach (Dictionary<string, object> map in mPointItemList) {
					// The as-cast yields null when the info is not a dictionary, and such an item
					// is not treated as limited in this pass.
					var limitedItemInfo = map["limited_item_info"] as Dictionary<string, object>;

					// 制限時間アイテム用UIを作成
					if (System.Convert.ToBoolean(map["is_limited_item"]) && limitedItemInfo != null && limitedItemInfo.Count != 0) {
						// An item is limited only when its flag is true and its info dictionary is
						// non-null and non-empty.
						CreateLimiteditemContainer("point", map, num);
						num++;
					}

                    // ログインボーナスセールに該当するお買い物の場合
					if (map.ContainsKey("is_login_bonus_sale") && System.Convert.ToBoolean(map["is_login_bonus_sale"])) {
						// is_login_bonus_sale is optional. A missing key counts as false, so the
						// item is built later as an ordinary row.
						CreateLoginBonusSaleContainer("point", map, num, mPointCreateContainer);
						num++;
					}
				}

				// The special-row templates are parked under the popup and hidden, so the table
				// does not lay them out as rows.
				limitedPointItemObj.transform.parent = this.transform;
				limitedPointItemObj.SetActive(false);

                // The login-bonus template is parked the same way; CreateLoginBonusSaleContainer
                // reactivates its copy source when needed.
                loginBonusSaleObj.transform.parent = this.transform;
                loginBonusSaleObj.SetActive(false);

				// 一般商品用UIを作成
				bool isLimitedItem = false;
				// Ordinary rows skip any item whose limited or login-bonus flag is true. The test
				// reads only the flags, not the info dictionary.
				bool isLoginBonusSale = false;
				// Second pass over the same list; only items not handled as special rows get an
				// ordinary row.
				foreach (Dictionary<string, object> map in mPointItemList) {
					isLimitedItem = map.ContainsKey("is_limited_item") ? System.Convert.ToBoolean(map["is_limited_item"]) : false;
                    isLoginBonusSale = map.ContainsKey("is_login_bonus_sale") ? System.Convert.ToBoolean(map["is_login_bonus_sale"]) : false;
					if (isLimitedItem || isLoginBonusSale) continue;

					// The copy is made under the container, so the container's UITable lays it
					// out.
					GameObject createObject = Instantiate(pointItemObj, pointContainerTransform);

					// num carries on from the first pass, so ordinary rows are named after every
					// special row.
					createObject.name = num.ToString().PadLeft(3, '0');

					// 購入ボタンにイベント設定
					EventDelegate dlgt = new EventDelegate(this, "OnTapPoint");
					// The product id goes to OnTapPoint through the delegate parameter when the
					// buy trigger fires.
					dlgt.parameters[0].value = (string)map["product_id"];

					UIEventTrigger eventTrigger = createObject.transform.Find("BuyButton").GetComponent<UIEventTrigger>();

					eventTrigger.onClick.Add(dlgt);

					// Row text is the name formatted with ShopPt, and the button shows the store
					// price from GetPrice.
					createObject.transform.Find("Name").GetComponent<UILabel>().text = string.Format(Message.ShopPt, (string)map["name"]);
					createObject.transform.Find("BuyButton/Label").GetComponent<UILabel>().text = GetPrice((string)map["product_id"]);

					// 無料ポイント関連の表示
					SetFreePointLabel(map, createObject);

					// May raise bonusItemNoteFlag, which SetBonusItemNote reads after the loop.
					SetBonusItemLabel(map, createObject);

					// Dictionary.Add throws on a duplicate key, so a product_id must not repeat
					// within one tab's rows.
					mPointCreateContainer.Add((string)map["product_id"], createObject);

					num++;
				}

				// Decides whether the shared bonus note appears, then resets the flag for the next
				// tab build.
				SetBonusItemNote(pointContainerTransform);
			} 

			// ポイント購入説明文
			pointContainerTransform.Find("Z_Buttons/ButtonTorihikiHou/Label").GetComponent<UILabel>().text = Message.ShopButtonTorihikiHou;
			// The legal button labels are set on every build, including builds with no items.
			pointContainerTransform.Find("Z_Buttons/ButtonKessaiHou/Label").GetComponent<UILabel>().text = Message.ShopButtonKessaiHou; 

			// Records the container as the templates' home and this.transform as their parking
			// place for the next rebuild, then parks and hides the base template.
			pointItemObejctParent = pointItemObj.transform.parent;
			pointItemChangeParent = this.transform;
			pointItemObj.transform.parent = this.transform;
			pointItemObj.SetActive(false);

			// Relayout after all rows exist and the templates have left the container.
			pointContainerTransform.GetComponent<UITable>().Reposition();

			// Later tab visits skip building until UpdatePointGrid clears this flag.
			isCreatedPoint = true;
		}
	}

	/// <summary>
	/// Sets a row's free-point text. When both limit_count and sale_point are positive, it shows
	/// the sale limit and the sum of free and sale points (free_point 10 plus sale_point 20 shows
	/// +30) and turns the Sale badge on.
	/// </summary>
	private void SetFreePointLabel(Dictionary<string, object> map, GameObject createObject) {
		UILabel freeLabel = createObject.transform.Find("FreePoint").GetComponent<UILabel>();
		// Without an active sale, only positive free points are shown (free_point 10 shows +10).
		// Zero clears the text, and the badge is hidden.
		if (System.Convert.ToInt32(map["limit_count"]) > 0 && System.Convert.ToInt32(map["sale_point"]) > 0) {
			if (System.Convert.ToInt32(map["free_point"]) > 0) {
				freeLabel.text = string.Format(Message.ShopSaleLimitCount, System.Convert.ToInt32(map["limit_count"]).ToString()) + Message.ShopFreePoint + string.Format(Message.ShopPlusPoint, (System.Convert.ToInt32(map["free_point"]) + System.Convert.ToInt32(map["sale_point"])).ToString());
			} else {
				freeLabel.text = string.Format(Message.ShopSaleLimitCount, System.Convert.ToInt32(map["limit_count"]).ToString()) + Message.ShopFreePoint + string.Format(Message.ShopPlusPoint, System.Convert.ToInt32(map["sale_point"]).ToString());
			}
			createObject.transform.Find("Sale").gameObject.SetActive(true);
		} else {
			if (System.Convert.ToInt32(map["free_point"]) > 0) {
				freeLabel.text = Message.ShopFreePoint + string.Format(Message.ShopPlusPoint, System.Convert.ToInt32(map["free_point"]).ToString());
			} else {
				freeLabel.text = string.Empty;
			}
			createObject.transform.Find("Sale").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows a row's bonus item only when both limit_count and bonus_item are positive: the number
	/// granted, the purchase limit and an optional icon. Otherwise the bonus block is hidden.
	/// </summary>
	private void SetBonusItemLabel(Dictionary<string, object> map, GameObject createObject) {
		GameObject bonusObj = createObject.transform.Find("BonusItem").gameObject;
		if (System.Convert.ToInt32(map["limit_count"]) > 0 && System.Convert.ToInt32(map["bonus_item"]) > 0) {
			bonusObj.transform.Find("ItemCount").GetComponent<UILabel>().text = string.Format(Message.ShopBonusItemAddNumber, map["bonus_item"].ToString());
			// Depth 11 keeps the count text above the icon, which gets depth 10 once it loads.
			bonusObj.transform.Find("ItemCount").GetComponent<UILabel>().depth = 11;
			bonusObj.transform.Find("Count").GetComponent<UILabel>().text = string.Format(Message.ShopBonusItemCount, map["limit_count"].ToString());
			if (!string.IsNullOrEmpty(map["bonus_item_file_name"].ToString())) {
				// The icon path goes through SetPathUrl; an empty file name skips the download.
				StartCoroutine(CommonWebRequest.Texture(MasterDao.SetPathUrl(map["bonus_item_file_name"].ToString(), MasterDao.KEY.none, MasterDao.SUB_KEY.none), (Texture2D texture) => {
					// Width is fixed at 65 and height keeps the aspect ratio: a 130×260 image
					// gives rate 0.5 and height 130.
					float rate = (float)texture.width / (float)texture.height;
					UITexture bonusTexture = bonusObj.GetComponent<UITexture>();
					bonusTexture.mainTexture = texture;
					bonusTexture.width = 65;
					bonusTexture.height = System.Convert.ToInt32(65f / rate);
					bonusTexture.depth = 10;
				}));
			}
			bonusObj.SetActive(true);
			// Read and reset by SetBonusItemNote after the row loop.
			bonusItemNoteFlag = true;
		} else {
			bonusObj.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the shared _Note row when any row in the pass had a bonus and destroys it otherwise;
	/// after that, later builds find no note and skip this part. The flag is always reset and the
	/// table relaid.
	/// </summary>
	private void SetBonusItemNote(Transform parent) {
		Transform note = parent.transform.Find("_Note");
		if (note != null) {
			note.Find("Label").GetComponent<UILabel>().text = Message.ShopBonusItemNote;
			if (bonusItemNoteFlag) {
				note.gameObject.SetActive(true);
			} else {
				// Destroy removes the note for good, so a later rebuild that has bonuses has no
				// note to show.
				Destroy(note.gameObject);
			}
		}
		// Reset here so the next tab's build starts without the earlier result.
		bonusItemNoteFlag = false;
		parent.GetComponent<UITable>().Reposition();
	}

	// createBase = point or heart
	// ログインボーナスセールのUIを作る
	private void CreateLoginBonusSaleContainer(string createBase, Dictionary<string, object> map, int index, Dictionary<string, GameObject> container)
	{
		// Makes one login-bonus-sale row from the template of the chosen tab: 'point' selects the
		// point template and handler, and any other value selects the heart ones. It wires Buy and
		// Info taps and records the row in the caller's dictionary.
		Transform parent;
		GameObject baseObj;

        // The template is looked up under the container, which is where the caller's reactivation
        // block put it back.
        var parentObj = createBase == "point" ? mPointContainer : mHeartContainer;
        var method = createBase == "point" ? "OnTapPoint" : "OnTapHeart";
        var parentTransform = parentObj.transform;
        var objName = createBase == "point" ? "LoginBonusSalePointItemBase" : "LoginBonusSaleHeartItemBase";
        var baseTransform = parentTransform.Find(objName);
		parent = parentTransform;
		baseObj = baseTransform.gameObject;

		// A template parked inactive is reactivated so the copy starts active; the caller hides it
		// again after the first pass.
		if (!baseObj.gameObject.activeSelf) {
			baseObj.gameObject.SetActive(true);
		}

		// ログインボーナスセール商品用UIを作成
		GameObject createObject = GameObject.Instantiate(baseObj, parent);
		// The index is the caller's shared counter, padded to three digits like the other rows.
		createObject.name = index.ToString().PadLeft(3, '0');

		// 購入ボタン設定
		EventDelegate purchaseEventDelegate = new EventDelegate(this, method);
		// The buy trigger passes the product id to OnTapPoint or OnTapHeart, so a login-bonus buy
		// follows the normal purchase path.
		purchaseEventDelegate.parameters[0].value = (string)map["product_id"];
		UIEventTrigger purchaseEventTrigger = createObject.transform.Find("BuyButton").GetComponent<UIEventTrigger>();
		purchaseEventTrigger.onClick.Add(purchaseEventDelegate);

        // 商品名, 販売価格
        createObject.transform.Find("Name").GetComponent<UILabel>().text = (string)map["name"];
        createObject.transform.Find("BuyButton/Label").GetComponent<UILabel>().text = GetPrice((string)map["product_id"]);

        // 「詳細を見る」で表示するポップアップ
        EventDelegate detailInfoEventDelegate = new EventDelegate(this, "OnTapLoginBonusSetDetail");
        // caption_page becomes the message text of the detail popup; OnTapLoginBonusSetDetail
        // ignores an empty string.
        detailInfoEventDelegate.parameters[0].value = (string)map["caption_page"];
        UIEventTrigger detailInfoEventTrigger =createObject.transform.Find("Info").GetComponent<UIEventTrigger>();
        detailInfoEventTrigger.onClick.Add(detailInfoEventDelegate);

		// Add throws if the product id already has a row in this tab.
		container.Add((string)map["product_id"], createObject);
	}

	//引数として制限アイテムの辞書どしてください
	private void CreateLimiteditemContainer(string createBase, Dictionary<string, object> map, int index) {
		// Builds one countdown row for the point or heart tab. It marks the product as active in
		// isLimitedItemCount and registers the row's end time and label in that tab's countdown
		// dictionary, which then becomes uLimitedItemList.
		GameObject createObject;
		// Marked before the branch, so a createBase other than 'point' or 'heart' only sets this
		// flag.
		isLimitedItemCount[(string)map["product_id"]] = true;
		if (createBase == "point") {
			Transform pointContainerTransform = mPointContainer.transform;
			GameObject limitedPointItemObj = pointContainerTransform.Find("LimitedPointItemBase").gameObject;

			// A template parked inactive by an earlier build is moved back to the remembered
			// parent and activated before copying.
			if (!limitedPointItemObj.gameObject.activeSelf) {
				limitedPointItemObj.transform.parent = pointItemObejctParent;
				limitedPointItemObj.gameObject.SetActive(true);
			}

			// The row goes under the container so the UITable places it with the others.
			createObject = Instantiate(limitedPointItemObj, pointContainerTransform);
			createObject.name = index.ToString().PadLeft(3, '0');

			// 購入ボタンにイベント設定
			EventDelegate dlgt = new EventDelegate(this, "OnTapPoint");
			dlgt.parameters[0].value = (string)map["product_id"];

			UIEventTrigger eventTrigger = createObject.transform.Find("BuyButton").GetComponent<UIEventTrigger>();
			eventTrigger.onClick.Add(dlgt);

			createObject.transform.Find("Name").GetComponent<UILabel>().text = string.Format(Message.ShopPt, (string)map["name"]);
			createObject.transform.Find("BuyButton/Label").GetComponent<UILabel>().text = GetPrice((string)map["product_id"]);

            // (map["limited_item_info"]のなかにlimited_item_time, limited_item_caption, limited_item_image_file_path)
			Dictionary<string, object> limitedItemInfo = map["limited_item_info"] as Dictionary<string, object>;
			createObject.transform.Find ("LimitedCaption").GetComponent<UILabel> ().text = limitedItemInfo["limited_item_caption"].ToString();

			// limit_time stays a string and is parsed again each frame by LimitedItemCountDown.
			Dictionary<string, object> limitedTimeAndLabel = new Dictionary<string, object>();
			limitedTimeAndLabel.Add("limit_time", limitedItemInfo["limited_item_time"].ToString());
			// An empty URL from SetPathUrl skips the image. Otherwise LazyLoadTexture loads it,
			// and the callback turns on the fade-in tween and resets the tint to white.
			string imageUrl = MasterDao.SetPathUrl(limitedItemInfo["limited_item_image_file_name"].ToString(), MasterDao.KEY.none, MasterDao.SUB_KEY.none);
			if (!imageUrl.Equals(string.Empty)) {
				createObject.AddComponent<LazyLoadTexture>().SetUrl(imageUrl, (Texture2D texture) => {
					createObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
					createObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
					createObject.transform.Find("Texture").GetComponent<UITexture>().color = Color.white;
				});
			} 

			createObject.transform.Find("LimitedCaptionLabel").GetComponent<UILabel>().text = Message.ShopBeginnerItemTimeLabel;
            // The starting text uses the server's limited_now_date_time, not the device clock, so
            // it matches the countdown seeded from the same value.
            createObject.transform.Find ("LimitedItemTime").GetComponent<UILabel> ().text = SetEndLimitedItemTime(System.DateTime.Parse(limitedItemInfo["limited_now_date_time"].ToString()), System.DateTime.Parse(limitedItemInfo["limited_item_time"].ToString()));
			// Only the first limited row seeds the shared clock; after that the clock runs on its
			// own.
			if (!insertNowTimeFlag) {
				nowLimitedItemTime = System.DateTime.Parse(limitedItemInfo["limited_now_date_time"].ToString());
				insertNowTimeFlag = true;
			}
			limitedTimeAndLabel.Add("label", createObject.transform.Find ("LimitedItemTime").GetComponent<UILabel>());

			// Assigning by indexer replaces an earlier entry for the same product, unlike the Add
			// into mPointCreateContainer below.
			uLimitedItemPointList[(string)map["product_id"]] = limitedTimeAndLabel;
			// Points the per-frame countdown at the point entries while the point grid is built.
			uLimitedItemList = uLimitedItemPointList;

			// 無料ポイント関連の表示
			SetFreePointLabel(map, createObject);

			// Recorded so UpdatePointGrid can destroy this row on the next rebuild.
			mPointCreateContainer.Add((string)map["product_id"], createObject);

		} else if(createBase == "heart") {
            // The heart branch repeats the point branch with the heart template, OnTapHeart, the
            // heart unit suffix and the heart dictionaries.
            Transform heartContainerTransform = mHeartContainer.transform;
            GameObject limitedHeartItemObj = heartContainerTransform.Find("LimitedHeartItemBase").gameObject;

            if (!limitedHeartItemObj.gameObject.activeSelf) {
                limitedHeartItemObj.transform.parent = heartItemObejctParent;
                limitedHeartItemObj.gameObject.SetActive(true);
            }

            createObject = Instantiate(limitedHeartItemObj, heartContainerTransform);
            createObject.name = index.ToString().PadLeft(3, '0');

            // 購入ボタンにイベント設定
            EventDelegate dlgt = new EventDelegate(this, "OnTapHeart");
            dlgt.parameters[0].value = (string)map["product_id"];

            UIEventTrigger eventTrigger = createObject.transform.Find("BuyButton").GetComponent<UIEventTrigger>();
            eventTrigger.onClick.Add(dlgt);

            // Heart names are shown as the raw name plus the heart unit, not formatted with
            // ShopPt.
            createObject.transform.Find("Name").GetComponent<UILabel>().text = (string)map["name"]+Message.HeartUnit;
            createObject.transform.Find("BuyButton/Label").GetComponent<UILabel>().text = GetPrice((string)map["product_id"]);

            // (map["limited_item_info"]のなかにlimited_item_time, limited_item_caption, limited_item_image_file_path)
            Dictionary<string, object> limitedItemInfo = map["limited_item_info"] as Dictionary<string, object>;
            createObject.transform.Find ("LimitedCaption").GetComponent<UILabel> ().text = limitedItemInfo["limited_item_caption"].ToString();

            Dictionary<string, object> limitedTimeAndLabel = new Dictionary<string, object> ();
            limitedTimeAndLabel.Add ("limit_time", limitedItemInfo["limited_item_time"].ToString());
		    string imageUrl = MasterDao.SetPathUrl(limitedItemInfo["limited_item_image_file_name"].ToString(), MasterDao.KEY.none, MasterDao.SUB_KEY.none);
		    if (!imageUrl.Equals(string.Empty)) {
			    createObject.AddComponent<LazyLoadTexture>().SetUrl(imageUrl, (Texture2D texture) => {
				    createObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
				    createObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
				    createObject.transform.Find("Texture").GetComponent<UITexture>().color = Color.white;
			    });
            }
            createObject.transform.Find("LimitedCaptionLabel").GetComponent<UILabel>().text = Message.ShopBeginnerItemTimeLabel;
            createObject.transform.Find ("LimitedItemTime").GetComponent<UILabel> ().text = SetEndLimitedItemTime(System.DateTime.Parse(limitedItemInfo["limited_now_date_time"].ToString()), System.DateTime.Parse(limitedItemInfo["limited_item_time"].ToString()));
			if (!insertNowTimeFlag) {
				nowLimitedItemTime = System.DateTime.Parse(limitedItemInfo["limited_now_date_time"].ToString());
				insertNowTimeFlag = true;
			}
			limitedTimeAndLabel.Add("label", createObject.transform.Find ("LimitedItemTime").GetComponent<UILabel>());

            // Replaces any earlier heart entry for this product and points the countdown at the
            // heart entries.
            uLimitedItemHeartList[(string)map["product_id"]] = limitedTimeAndLabel;
            uLimitedItemList = uLimitedItemHeartList;

            // 無料ハート関連の表示
            SetFreeHeartLabel(map, createObject);

            mHeartCreateContainer.Add((string)map["product_id"], createObject);
        }
	}

	/// <summary>
	/// Formats the first countdown text. At least one whole day left shows days only (2 days 5
	/// hours shows 2). Less than a day shows hours, minutes and seconds (3 h 4 m 5 s shows 3, 4,
	/// 5).
	/// </summary>
	private string SetEndLimitedItemTime (System.DateTime now, System.DateTime endLimitedItem) {
		string result;
		// A past end time gives a negative span; its parts are formatted as they are, without the
		// Abs used in LimitedItemCountDown.
		System.TimeSpan ts = endLimitedItem - now;
		if (ts.Days > 0) {
			result = string.Format (Message.ShopLimitedItemCountDownDate, ts.Days);
		} else {
			result = string.Format (Message.ShopLimitedItemCountDownHour, ts.Hours, ts.Minutes, ts.Seconds);
		}
		return result;
	}

	/// <summary>
	/// Called after a normal point purchase. It skips if the grid was never built, because the
	/// first visit to the tab builds from fresh data.
	/// </summary>
	private void UpdatePointContainer() {
		if (!isCreatedPoint) return;

		mPointContainer.SetActive(false);

		StartCoroutine(UpdatePointGrid());
	}

    /// <summary>
    /// Same rule for hearts, called after a normal heart purchase.
    /// </summary>
    private void UpdateHeartContainer() {
        if (!isCreatedHeart) return;

        mHeartContainer.SetActive(false);

        StartCoroutine(UpdateHeartGrid());
    }

	/// <summary>
	/// ポイントコンテナのグリッド処理
	/// </summary>
	private IEnumerator UpdatePointGrid() {
		// Waits for fresh shop data before any row is removed, so the rebuild uses the updated
		// lists and sale counts.
		yield return StartCoroutine(GetShopInfo());

		// Each row is detached before Destroy. Destroy only takes effect at the end of the frame,
		// and detaching keeps the doomed rows out of the rebuild's table layout in this same
		// frame.
		foreach(var map in mPointCreateContainer) {
			map.Value.gameObject.transform.parent = null;
			Destroy(map.Value);
		}
		// isRedaw makes CreatePointContainer find the parked templates under this.transform; it is
		// true only for this synchronous call.
		isRedaw = true;
		isCreatedPoint = false;
		CreatePointContainer();
		isRedaw = false;

		// Shown again after the rebuild; UpdatePointContainer hid it.
		mPointContainer.SetActive(true);
	}

    /// <summary>
    /// ハートコンテナのグリッド処理
    /// </summary>
    private IEnumerator UpdateHeartGrid() {
		// The heart rebuild follows the same order as UpdatePointGrid: fetch, detach and destroy,
		// rebuild, show.
		yield return StartCoroutine(GetShopInfo());

		// Detached first for the same reason as the point rows: Destroy is deferred to the end of
		// the frame.
		foreach (var map in mHeartCreateContainer) {
			map.Value.gameObject.transform.parent = null;
			Destroy(map.Value);
		}
		isRedaw = true;
		isCreatedHeart = false;
		CreateHeartContainer();
		isRedaw = false;

		mHeartContainer.SetActive(true);
    }

	// 割引表示用辞書作成
	private void SetSaleItemMap() {
		// Indexes point items by their displayed name, formatted with ShopPt. A later item with
		// the same displayed name replaces an earlier one.
		mSaleItemMap = new Dictionary<string, Dictionary<string, object>>();
		// Uses mPointItemList as GetShopInfo last stored it.
		foreach (Dictionary<string, object> map in mPointItemList) {
			string itemName = string.Format(Message.ShopPt, (string)map["name"]);
			mSaleItemMap[itemName] = map;
		} 
	}

    /// <summary>
    /// ハートコンテナ生成処理
    /// </summary>
    private void CreateHeartContainer() {
		// Heart version of CreatePointContainer: the same two passes, template parking and
		// numbering, using the heart templates, OnTapHeart, SetFreeHeartLabel and the heart
		// parking fields.
		if (!isCreatedHeart) {
			Transform heartContainerTransform = mHeartContainer.transform;
			// New dictionaries each build; UpdateHeartGrid destroys what mHeartCreateContainer
			// recorded.
			mHeartCreateContainer = new Dictionary<string, GameObject>();
			uLimitedItemList = new Dictionary<string, Dictionary<string, object>>();

			// When isRedaw is set, the templates are found under heartItemChangeParent, where the
			// last heart build parked them.
			var objTransform = isRedaw ? heartItemChangeParent.Find("HeartItemBase") : heartContainerTransform.Find("HeartItemBase");
			var limitObjTransform = isRedaw ? heartItemChangeParent.Find("LimitedHeartItemBase") : heartContainerTransform.Find("LimitedHeartItemBase");
			var loginSaleObjTransform = isRedaw ? heartItemChangeParent.Find("LoginBonusSaleHeartItemBase") : heartContainerTransform.Find("LoginBonusSaleHeartItemBase");
			GameObject heartItemObj = objTransform.gameObject;
			GameObject limitedHeartItemObj = limitObjTransform.gameObject;
			GameObject loginBonusSaleObj = loginSaleObjTransform.gameObject;
			// Parked templates are moved back under heartItemObejctParent and the base is
			// activated before copying.
			if (!heartItemObj.gameObject.activeSelf) {
				heartItemObj.transform.parent = heartItemObejctParent;
				limitedHeartItemObj.transform.parent = heartItemObejctParent;
				loginBonusSaleObj.transform.parent = heartItemObejctParent;
				heartItemObj.gameObject.SetActive(true);
			}

			// A null heart list produces no rows; the legal labels and layout are still set.
			if (mHeartItemList != null) {
				var num = 0;
				foreach (Dictionary<string, object> map in mHeartItemList) {
					var limitedItemInfo = map["limited_item_info"] as Dictionary<string, object>;

					// 制限時間アイテム用UIを作成
					if (System.Convert.ToBoolean(map["is_limited_item"]) && limitedItemInfo != null && limitedItemInfo.Count != 0) {
						CreateLimiteditemContainer("heart", map, num);
						num++;
					}

					// ログインボーナスセールに該当するお買い物の場合
					if (map.ContainsKey("is_login_bonus_sale") && System.Convert.ToBoolean(map["is_login_bonus_sale"])) {
						CreateLoginBonusSaleContainer("heart", map, num, mHeartCreateContainer);
						num++;
					}
				}

				limitedHeartItemObj.transform.parent = this.transform;
				limitedHeartItemObj.SetActive(false);

				loginBonusSaleObj.transform.parent = this.transform;
				loginBonusSaleObj.SetActive(false);

				// 一般商品用UIを作成
				bool isLimitedItem = false;
				bool isLoginBonusSale = false;
				// Ordinary heart rows skip items whose limited or login-bonus flag is true, as in
				// the point pass.
				foreach (Dictionary<string, object> map in mHeartItemList) {
					isLimitedItem = map.ContainsKey("is_limited_item") ? System.Convert.ToBoolean(map["is_limited_item"]) : false;
					isLoginBonusSale = map.ContainsKey("is_login_bonus_sale") ? System.Convert.ToBoolean(map["is_login_bonus_sale"]) : false;
					if (isLimitedItem || isLoginBonusSale) continue;

					GameObject createObject = GameObject.Instantiate(heartItemObj, heartContainerTransform);

					createObject.name = num.ToString().PadLeft(3, '0');

					// 購入ボタンにイベント設定
					EventDelegate dlgt = new EventDelegate(this, "OnTapHeart");
					dlgt.parameters[0].value = (string)map["product_id"];

					UIEventTrigger eventTrigger = createObject.transform.Find("BuyButton").GetComponent<UIEventTrigger>();
					eventTrigger.onClick.Add(dlgt);

					// Name plus heart unit, matching the limited heart rows.
					createObject.transform.Find("Name").GetComponent<UILabel>().text = (string)map["name"] + Message.HeartUnit;
					createObject.transform.Find("BuyButton/Label").GetComponent<UILabel>().text = GetPrice((string)map["product_id"]);

					// 無料ハート関連の表示
					SetFreeHeartLabel(map, createObject);

					SetBonusItemLabel(map, createObject);

					mHeartCreateContainer.Add((string)map["product_id"], createObject);

					num++;
				}

				// The bonus flag raised by SetBonusItemLabel in this pass decides the heart tab's
				// note.
				SetBonusItemNote(heartContainerTransform);
			} 

			// ハート購入説明文
			heartContainerTransform.Find("Z_Buttons/ButtonTorihikiHou/Label").GetComponent<UILabel>().text = Message.ShopButtonTorihikiHou;
			heartContainerTransform.Find("Z_Buttons/ButtonKessaiHou/Label").GetComponent<UILabel>().text = Message.ShopButtonKessaiHou; 

			// Remembers the container and parks the base template under the popup for the next
			// rebuild.
			heartItemObejctParent = heartItemObj.transform.parent;
			heartItemChangeParent = this.transform;
			heartItemObj.transform.parent = this.transform;
			heartItemObj.SetActive(false);

			heartContainerTransform.GetComponent<UITable>().Reposition();

			isCreatedHeart = true;
		}
	}

	/// <summary>
	/// Heart version of SetFreePointLabel. With positive limit_count and sale_heart, it shows the
	/// sum (free_heart 5 plus sale_heart 15 shows +20) and the Sale badge. Otherwise it shows only
	/// positive free hearts.
	/// </summary>
	private void SetFreeHeartLabel(Dictionary<string, object> map, GameObject createObject) {
		UILabel freeLabel = createObject.transform.Find("FreeHeart").GetComponent<UILabel>();
		// The prefix text is still Message.ShopFreePoint; only the amount is formatted with
		// ShopPlusHeart.
		if (System.Convert.ToInt32(map["limit_count"]) > 0 && System.Convert.ToInt32(map["sale_heart"]) > 0) {
			if (System.Convert.ToInt32(map["free_heart"]) > 0) {
				freeLabel.text = string.Format(Message.ShopSaleLimitCount, System.Convert.ToInt32(map["limit_count"]).ToString()) + Message.ShopFreePoint + string.Format(Message.ShopPlusHeart, (System.Convert.ToInt32(map["free_heart"]) + System.Convert.ToInt32(map["sale_heart"])).ToString());
			} else {
				freeLabel.text = string.Format(Message.ShopSaleLimitCount, System.Convert.ToInt32(map["limit_count"]).ToString()) + Message.ShopFreePoint + string.Format(Message.ShopPlusHeart, System.Convert.ToInt32(map["sale_heart"]).ToString());
			}
			createObject.transform.Find("Sale").gameObject.SetActive(true);
		} else {
			if (System.Convert.ToInt32(map["free_heart"]) > 0) {
				freeLabel.text = Message.ShopFreePoint + string.Format(Message.ShopPlusHeart, System.Convert.ToInt32(map["free_heart"]).ToString());
			} else {
				freeLabel.text = string.Empty;
			}
			createObject.transform.Find("Sale").gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// 制限アイテムの残り時間を更新するメソッド
	/// </summary>
	private void IsLimitedItemCountDown() {
		// Runs every frame, even when no limited items exist or the subscription tab is shown, so
		// the clock keeps pace while hidden.
		nowLimitedItemTime = nowLimitedItemTime.AddSeconds (Time.deltaTime);
		// uLimitedItemList is null on the subscription tab, and then no labels are updated.
		if (uLimitedItemList != null) {
			// 制限時間が終わってないのを表示させているだけ
            List<string> keyList = new List<string>(isLimitedItemCount.Keys);
		    // The loop runs over a copy of the keys, because LimitedItemCountDown changes values
		    // in isLimitedItemCount, which would break an enumerator over the live dictionary.
		    foreach (string key in keyList) {
				// Only products still active and present in the shown tab's dictionary are
				// updated; adding an empty string leaves the key unchanged.
				if (isLimitedItemCount[key] && uLimitedItemList.ContainsKey("" + key)) {
                    LimitedItemCountDown("" + key, uLimitedItemList["" + key]);
				}
			}
		}
	}

	/// <summary>
	/// 制限時間アイテムがある場合にshopに反映させる処理
	/// </summary>
	private void LimitedItemCountDown(string productId, Dictionary<string, object> limitedItem) {
		// End time is parsed from the stored string each call, and the span is that end time minus
		// the running clock.
		System.DateTime limitDateTime = System.DateTime.Parse(limitedItem["limit_time"].ToString());
		System.TimeSpan ts = limitDateTime - nowLimitedItemTime;
        // 残り時間を表示するラベル
        UILabel putLabel = limitedItem["label"] as UILabel;
		// Once remaining time is negative, the product is switched off and its label keeps its
		// last text.
		if (ts.TotalSeconds >= 0) {
			//残りが24時間以内かどうかの判定をしてそれ以外は
			string putText = string.Empty;
			// At least one whole day left shows days only (1 day 2 hours shows 1). Below that,
			// hours, minutes and seconds are shown.
			if (ts.Days > 0) {
				putText = string.Format(Message.ShopLimitedItemCountDownDate, ts.Days);
			} else {
				// Abs keeps the parts non-negative for display, although the check above already
				// rules out a negative span.
				putText = string.Format(Message.ShopLimitedItemCountDownHour, Mathf.Abs(ts.Hours), Mathf.Abs(ts.Minutes), Mathf.Abs(ts.Seconds));
			}
			putLabel.text = putText;
		} else {
            // Switching the flag off stops further updates for this product until
            // isLimitedItemCount is set true again.
            isLimitedItemCount["" + productId] = false;
		}
	}

	/// <summary>
	/// 表示タスク処理
	/// </summary>
	private IEnumerator ShowTask() {

		// Order matters: shop info fills the item lists, which GetStoreInfo needs for the price
		// lookup, and ShowShopMenu needs both the lists and the prices before it builds rows.
		yield return StartCoroutine(GetShopInfo());

		// Loads point history through PointHistoryDao before the menu is shown.
		yield return StartCoroutine(GetPointList());

		// Store prices must be in mProductMap before GetPrice runs during the first tab build.
		yield return StartCoroutine(GetStoreInfo());

		// The menu is shown directly here; the age check path is used only when ShowAgeVerify is
		// called.
		ShowShopMenu();
		mCloseButton.gameObject.SetActive(true);

		// Called after the menu is shown so the panel depth can be set relative to the scroll
		// panel.
		ShowTutorial(); //チュートリアル
	}

	/// <summary>
	/// With a known birthday the dialog is skipped: the age is computed and the matching age button
	/// handler runs at once. Otherwise the dialog fades in from alpha 0.
	/// </summary>
	private void ShowAgeVerify() {
		isShowAgeVerify = true;

		// 年齢による限度額を入力済み
		if (UserDao.BirthDay != 0 && UserDao.BirthDay.ToString().Length == 8) {
			// Uses the same 8-digit yyyyMMdd reading as the member info labels.
			string birthdayText = UserDao.BirthDay.ToString();
			System.DateTime birthDate = new System.DateTime(int.Parse(birthdayText.Substring(0, 4)), int.Parse(birthdayText.Substring(4, 2)), int.Parse(birthdayText.Substring(6, 2)));
			System.DateTime today = System.DateTime.Today;
			// Age is the year difference minus one when this year's birthday is still ahead: a
			// year difference of 16 with the birthday later this year gives 15.
			int age = today.Year - birthDate.Year;
			if (birthDate > today.AddYears(-age)) age--;

			// Under 16 maps to type 1 (limit 5000), 16 to 19 to type 2 (limit 20000), and 20 or
			// over to type 3 (int.MaxValue).
			if (age < 16) OnAgeType1Button();
			else if (age < 20) OnAgeType2Button();
			else OnAgeType3Button();
			return;
		}

		// The fade-in starts from alpha 0 on the enabled TweenAlpha; CloseAgeVerify plays the same
		// tween in reverse.
		UIWidget widget = mAgeVerify.GetComponent<UIWidget>();
		TweenAlpha tween = mAgeVerify.GetComponent<TweenAlpha>();
		widget.alpha = 0.0f;
		tween.enabled = true;
		mAgeVerify.gameObject.SetActive(true);
	}

	/// <summary>
	/// Fades out the age dialog. Types 1 and 2 wait on a yes/no consent popup showing this month's
	/// total and the limit. Type 3 records the session flag and shows the menu once the fade has
	/// finished.
	/// </summary>
	private IEnumerator CloseAgeVerify(int ageType) {
		// Returns at once unless ShowAgeVerify set the flag, so repeated button taps act only
		// once.
		if (!isShowAgeVerify) yield break;
		isShowAgeVerify = false;

		TweenAlpha tween = mAgeVerify.GetComponent<TweenAlpha>();
		// The fade-out starts at once for every age type.
		tween.PlayReverse();

		// 成人以外は保護者の同意確認メッセージを表示
		if (ageType != 3) {
			// isYes records the choice and isDone ends the wait below.
			bool isYes = false;
			bool isDone = false;

			MessagePopup.Format format = new MessagePopup.Format();
			// Only No sets isDone itself. On Yes, the wait ends through the close callback passed
			// to ShowSmallPopupMessage.
			format.SetButton(Message.Yes, () => {
				isYes = true;
				CommonPopupManager.ClosePopup();
			}, Message.No, () => {
				isDone = true;
				CommonPopupManager.ClosePopup();
			});

			// The message shows mMonthTotalPayment from the shop API plus purchases made in this
			// popup, next to the limit just chosen.
			string message = string.Format(Message.ShopParentConfirm, mMonthTotalPayment, mMonthPaymentLimit);

			CommonPopupManager.ShowSmallPopupMessage(
				message,
				() => { isDone = true; },
				20,
				format);

			// Waits one frame at a time until either path sets isDone.
			while (!isDone) { yield return null; }

			// Yes stores the age-verified flag, hides the dialog and shows the menu. No calls
			// ClosePopup again.
			if (isYes) {
				SessionData.Set(SessionDataKey.AGE_VERIFY_FLAG, true);
				mAgeVerify.gameObject.SetActive(false);
				ShowShopMenu();
			} else CommonPopupManager.ClosePopup();
		} else {
			// Adults skip consent: the flag is stored and the dialog hidden after the reverse
			// fade's duration.
			SessionData.Set(SessionDataKey.AGE_VERIFY_FLAG, true);
			yield return new WaitForSeconds(tween.duration);
			mAgeVerify.gameObject.SetActive(false);

			ShowShopMenu();
		}
		
		// The close button reappears once the age check has finished.
		mCloseButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// Fades the menu in, restores the last tab from the session (POINT if none), places the bar
	/// there and starts ChangeTab. It then checks for purchases left unfinished.
	/// </summary>
	private void ShowShopMenu() {
		UIWidget widget = mShopMenu.GetComponent<UIWidget>();
		TweenAlpha tween = mShopMenu.GetComponent<TweenAlpha>();
		widget.alpha = 0.0f;
		tween.enabled = true;

		mShopMenu.gameObject.SetActive(true);

		// セッションからどのタブを表示するか取り出す
		ShopSmallPopup.TAB tab = SessionData.Get<ShopSmallPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopSmallPopup.TAB.POINT);
		// x ポジションを変更
		if (tab == TAB.POINT) {
			// Places the bar before the first ChangeTab; with isFirst set, ChangeTab snaps it to
			// the same place anyway.
			mTabBar.localPosition = mTabTweenPositionPoint;
		} else if (tab == TAB.SUBSCRIBE) {
			mTabBar.localPosition = mTabTweenPositionSubscribe;
		} else if(tab == TAB.HEART) {
			mTabBar.localPosition = mTabTweenPositionHeart;
		}
		// 取り出したタブをStartCoroutine(ChangeTab(tab));のタブ引数に渡している
		StartCoroutine(ChangeTab(tab));

		// Runs alongside the tab build, so the menu appears before the store check finishes.
		StartCoroutine(CheckPurchased());
	}

	/// <summary>
	/// Asks the store which point and heart products are still owned. If any are, it tells the user
	/// and then replays each through OnTapPoint and OnTapHeart; the handler whose list lacks the id
	/// clears its flag and returns without buying.
	/// </summary>
	private IEnumerator CheckPurchased() {
		// The guard passes if either list exists, and both loops below then iterate their lists.
		if (null != mPointItemList || null != mHeartItemList) {
			List<string> checkList	   = new List<string>();
			List<string> purchasedList = new List<string>();
			foreach (Dictionary<string, object> map in mPointItemList){
				checkList.Add((string)map["product_id"]);
			}
			foreach (Dictionary<string, object> map in mHeartItemList) {
				checkList.Add((string)map["product_id"]);
			}

			// Runs the store check to completion before purchasedList is read below.
			yield return StartCoroutine (VCPurchase.Instance.CheckPurchased (checkList, false, delegate(int pluginResult, Dictionary<string, object> purchased) {
				// -1 is the success code that every plugin callback in this class checks for.
				if (pluginResult == -1) {
                    foreach (string productId in checkList) {
						// purchased is read as mapping each checked id to a bool; the cast expects
						// a value for every id in checkList.
						bool isPurchased = (bool)purchased [productId];
						if (isPurchased) {
						    purchasedList.Add(productId);
						}
					}	
				}
			}));

			bool isDone = false;
			// Nothing is shown when no owned products are pending.
			if (purchasedList.Count > 0) {
				CommonPopupManager.ShowSmallPopupMessage(
					Message.ShopResumePurchase,
					()=>{ isDone = true; },
					20
				);

				// Waits until the notice popup's close callback sets isDone, then starts the
				// replays.
				while (!isDone) { yield return null; }

				// For each id, one frame is yielded while a purchase flag is still set, then the
				// next id starts.
				foreach (string productId in purchasedList) {
					OnTapPoint (productId);
					OnTapHeart (productId);
					if (isBuyPointProcess) {
						yield return null;
					}
					if (isBuyHeartProcess) {
						yield return null;
					}
				}
				// Shown after all replays have started.
				CommonPopupManager.ShowSmallPopupMessage(
					Message.ShopPocessComp
				);
			}
		}
	}

	/// <summary>
	/// Switches the visible tab. A switch in progress or a repeat of the current tab after the
	/// first show is ignored. The chosen grid is built on demand, the bar and containers animate,
	/// and mNowTab is updated at the end.
	/// </summary>
	private IEnumerator ChangeTab(ShopSmallPopup.TAB nextTab) {
		// 表示切り替え処理中
		if (isChanging) yield break;
		// 初回表示中かつ選択タブに変更がない場合(同じ部分を連続でタブ変更したとき等)は処理不要
		if (!isFirst && mNowTab == nextTab) yield break;

		// Tweenを生成してUITableを仕分ける
		isChanging = true;

		// Set by the branch below; nextContainer stays null if the tab value matches no branch.
		GameObject nextContainer = null;
		Vector3 nextTabPosition = Vector3.zero;
		// Choosing a tab also points uLimitedItemList at that tab's countdowns (null for
		// subscription) and builds its grid if not already built.
		if (nextTab == ShopSmallPopup.TAB.POINT) {
			uLimitedItemList    = uLimitedItemPointList;
			nextContainer       = mPointContainer;
			nextTabPosition     = mTabTweenPositionPoint;
			CreatePointContainer();
			mPointTabTween.PlayForward();
		} else if (nextTab == ShopSmallPopup.TAB.SUBSCRIBE) {
			uLimitedItemList    = null;
			nextContainer       = mSubscribeContainer;
			nextTabPosition     = mTabTweenPositionSubscribe;
			CreateSubscribeContainer();
			mSubscribeTabTween.PlayForward();
        } else if (nextTab == ShopSmallPopup.TAB.HEART) { //HEART
            uLimitedItemList    = uLimitedItemHeartList;
            nextContainer       = mHeartContainer;
            nextTabPosition     = mTabTweenPositionHeart;
            CreateHeartContainer();
            mHeartTabTween.PlayForward();
        }
			
		// 最初に表示時の場合は表示切替アニメーション不要
		if (isFirst) {
			// アニメーション無しでタブバーを切替
			mTabBar.localPosition    = nextTabPosition;

			// 新しい上部開示情報を表示
			nextContainer.GetComponent<UIWidget>().alpha = 0;
			// First show: the bar snaps into place and the container fades in over the bar tween's
			// duration; no old container is faded out.
			nextContainer.SetActive(true);
			TweenAlpha visiblTween  = nextContainer.GetComponent<TweenAlpha>();

			visiblTween.from        = 0;
			visiblTween.to          = 1;
			// The fade-in uses the bar tween's duration, so the first show and later switches take
			// the same time to fade in.
			visiblTween.duration    = mTabBarTween.duration;
			visiblTween.ResetToBeginning();
			visiblTween.PlayForward();

			yield return new WaitForSeconds(visiblTween.duration);
		} else {
			// Later switches slide the bar while the old container fades out in half the duration;
			// then the scroll is reset and the new container fades in. A 0.4 s bar tween gives 0.2
			// s out and 0.4 s in.
			mTabBarTween.from       = mTabBar.localPosition;
			mTabBarTween.to         = nextTabPosition;

			// Resetting before PlayForward restarts the slide from the current position even if an
			// earlier tween ended elsewhere.
			mTabBarTween.ResetToBeginning();
			mTabBarTween.PlayForward();

			GameObject nowContainer = null;
			if (mNowTab == ShopSmallPopup.TAB.POINT) {
				nowContainer = mPointContainer;
				mPointTabTween.PlayReverse();
			} else if (mNowTab == ShopSmallPopup.TAB.SUBSCRIBE) {
				nowContainer = mSubscribeContainer;
				mSubscribeTabTween.PlayReverse();
			} else if (mNowTab == ShopSmallPopup.TAB.HEART) {
                nowContainer = mHeartContainer;
                mHeartTabTween.PlayReverse();
            }
				
			// The container being left is chosen from mNowTab, which still holds the previous tab
			// at this point.
			TweenAlpha invisiblTween = nowContainer.GetComponent<TweenAlpha>();

			invisiblTween.from       = 1;
			invisiblTween.to         = 0;
			// Fading out takes half the bar tween's time, so the new content appears while the bar
			// is still moving.
			invisiblTween.duration   = mTabBarTween.duration / 2.0f;
			invisiblTween.ResetToBeginning();
			invisiblTween.PlayForward();

			yield return new WaitForSeconds(invisiblTween.duration);

			// Deactivated only after the fade-out, so it does not vanish mid-animation.
			nowContainer.SetActive(false);


			// ScrollViewもとの座標に戻す
			mScrollView.DisableSpring();
			// Scroll position and clip are zeroed between the two fades, so the new tab opens at
			// its top.
			mScroll.localPosition = new Vector3(mScroll.localPosition.x, 0, mScroll.localPosition.z);
			mScrollPanel.clipOffset = Vector2.zero;

			// Alpha is forced to 0 before activation so the new container does not flash in at
			// full opacity.
			nextContainer.GetComponent<UIWidget>().alpha = 0;
			nextContainer.SetActive(true);
			TweenAlpha visiblTween  = nextContainer.GetComponent<TweenAlpha>();

			visiblTween.from        = 0;
			visiblTween.to          = 1;
			visiblTween.duration    = mTabBarTween.duration;
			visiblTween.ResetToBeginning();
			visiblTween.PlayForward();

			yield return new WaitForSeconds(visiblTween.duration);
		}

		// Set only after the animation, so taps during it are rejected by isChanging and the
		// same-tab check still sees the old tab.
		mNowTab      = nextTab;
		isChanging   = false;
		isFirst      = false;
	}

	/// <summary>
	/// Posts the bonus flag to the shop API and copies the response into the popup's fields. The
	/// request enumerator is stepped by hand, one frame per step; values it yields are not waited
	/// on separately.
	/// </summary>
	private IEnumerator GetShopInfo() {
		string responseData = string.Empty;
		IDictionary<string, object> post = new Dictionary<string, object>();
		// Only this flag is sent; the API returns all three item lists and the page links
		// together.
		post.Add("bonus_set_appli_flag", 1);
		// レスポンスを取得
		IEnumerator process = CommonWebRequest.Api("/api/get_shop_api.php", post, (string response) => {
			responseData = response;
		});
		// Stepping the enumerator by hand runs the request inside this coroutine instead of
		// starting a separate one.
		while (process.MoveNext()) {
			yield return null;
		}
		// Required keys are read with the indexer, so a response without one of them throws and
		// ends this coroutine at that point.
		IDictionary<string, object> responseDataMap = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		mPointItemList = responseDataMap["point_item"] as IList;
		mSubscribeItemList = responseDataMap["subscribe_item"] as IList;
        mHeartItemList = responseDataMap["heart_item"] as IList;
		// Link fields are cast straight to string; an empty value keeps the matching help button
		// inert.
		mBeginerHelpUrl = (string)responseDataMap["beginner_help_url"];
		mSubscribeHelpUrl = (string)responseDataMap["subscribe_help_url"];
		mTorihikiHouUrl = (string)responseDataMap["laws_torihiki_url"];
		mKessaiHouUrl = (string)responseDataMap["laws_kessai_url"];
		mMonthTotalPayment = System.Convert.ToInt32(responseDataMap["month_total_payment"]);

		mHowToSubscribeUrl   = (string)responseDataMap["how_to_subscribe_url"];
		mBonusItemUrl        = (string)responseDataMap["bonus_item_url"];

		// The subscription dates and the expiring-ticket count are optional and keep their
		// previous values when missing from the response.
		if (responseDataMap.ContainsKey("subscription_start_date")) {
			mSubscriptionStartDate = (string)responseDataMap["subscription_start_date"];
		}

		if (responseDataMap.ContainsKey("subscription_end_date")) {
			mSubscriptionEndDate = (string)responseDataMap["subscription_end_date"];
		}

		if (responseDataMap.ContainsKey("invalid_member_ticket")) {
			invalidMemberStoryTicketNum = System.Convert.ToInt32(responseDataMap["invalid_member_ticket"]);
		}


        // The plan image path is turned into a full URL by SetPathUrl; an empty result disables
        // the image download in the subscription build.
        shopPlanInfoImgUrl = MasterDao.SetPathUrl((string)responseDataMap["plan_info_img"], MasterDao.KEY.none, MasterDao.SUB_KEY.none);

		// Sale badges are recomputed from the new lists on every fetch.
		SetSaleIcon();
        SetHeartSaleIcon();
	}

	//ポイント商品の割引情報をチェックして該当する商品があったら割引アイコンを出す
	private void SetSaleIcon() {
		// With the user's sale flag on, the badge ends up shown if any item has both sale points
		// and a sale limit. Non-matching items before the first match turn it off, and an empty
		// list leaves it unchanged.
		if (UserDao.SaleFlag) {
			// Iterates the point list stored by GetShopInfo just before this call.
			foreach(Dictionary<string, object> item in mPointItemList) {
				if(System.Convert.ToInt32(item["sale_point"]) > 0 && System.Convert.ToInt32(item["limit_count"]) > 0) {
					mTabSaleIcon.SetActive(true);
					break;
				}
				mTabSaleIcon.SetActive(false);
			}
		} else {
			mTabSaleIcon.SetActive(false);
		}
	}

    /// <summary>
    /// Heart badge rule, the same as SetSaleIcon but read from sale_heart on the heart list.
    /// </summary>
    private void SetHeartSaleIcon() {
		if (UserDao.SaleFlag) {
			foreach(Dictionary<string, object> item in mHeartItemList) {
				if(System.Convert.ToInt32(item["sale_heart"]) > 0 && System.Convert.ToInt32(item["limit_count"]) > 0) {
					mTabHeartSaleIcon.SetActive(true);
					break;
				}
				mTabHeartSaleIcon.SetActive(false);
			}
		} else {
			mTabHeartSaleIcon.SetActive(false);
		}
    }

	/// <summary>
	/// Point history is loaded with a null argument and must finish before store prices are
	/// requested.
	/// </summary>
	private IEnumerator GetPointList() {
		yield return StartCoroutine(PointHistoryDao.Using(null));
	}

	/// <summary>
	/// Collects every product id from the three lists and asks the store for details in batches of
	/// at most 19: 45 ids become requests of 19, 19 and 7. Successful batches are merged into
	/// mProductMap.
	/// </summary>
	private IEnumerator GetStoreInfo() {

		// ストア種類とITEMリストから該当情報を取得する
		List<string> itemList = new List<string>();
		// A null list adds no ids, so its products later show the no-price text.
		if (null != mPointItemList) {
			foreach (Dictionary<string, object> map in mPointItemList) {
				itemList.Add((string)map["product_id"]);
				Dictionary<string, object> productInfo = new Dictionary<string, object>();
				productInfo = CreatePriceDic(map);
			}
		} 
		if (null != mSubscribeItemList) {
			foreach (Dictionary<string, object> map in mSubscribeItemList) {
				itemList.Add((string)map["product_id"]);
				Dictionary<string, object> productInfo = new Dictionary<string, object>();
				productInfo = CreatePriceDic(map);
			}
		}
        if (null != mHeartItemList) {
            foreach (Dictionary<string, object> map in mHeartItemList) {
                itemList.Add((string)map["product_id"]);
                Dictionary<string, object> productInfo = new Dictionary<string, object>();
                productInfo = CreatePriceDic(map);
            }
        }
		// Each round takes up to 19 ids from the front and removes them, so the loop ends once
		// every id has been requested.
		while (itemList.Count > 0) {
			// 最大19件ずつまとめて商品情報を取得
			IList itemSubList = new List<string> (itemList.GetRange (0, System.Math.Min (19, itemList.Count)));
			itemList.RemoveRange (0, itemSubList.Count);
			// Batches run one after another; each must finish before the next starts.
			yield return StartCoroutine (VCPurchase.Instance.GetProducts (itemSubList, true, delegate(int pluginResult, Dictionary<string, object> products) {
				if (pluginResult == -1) {
					foreach (KeyValuePair<string, object> map in products){
						// The first entry for an id is kept, and a failed batch adds nothing, so
						// its prices show the no-price text.
						if (!mProductMap.ContainsKey (map.Key)) {
							mProductMap.Add (map.Key, map.Value);
						}
					}
				}
			}));
		}
	}

	/// <summary>
	/// Formats the API price as yen with thousands separators: 1200 becomes ¥1,200. Null or empty
	/// input returns null.
	/// </summary>
	private Dictionary<string, object> CreatePriceDic (Dictionary<string,object> map) {
		Dictionary<string, object> productInfo = new Dictionary<string, object>();
		if (map != null && 0 < map.Count) {
			// Convert.ToInt32 accepts the JSON number types, and the '#,0' format inserts the
			// group separators.
			string price = "¥" + System.Convert.ToInt32(map["price"]).ToString("#,0");
			productInfo.Add("price", price);
		} else {
			productInfo = null;
		}

		return productInfo;
	}

	/// <summary>
	/// Public tap handler; the work happens in a coroutine so it can wait for popups and the store.
	/// </summary>
	public void OnTapSubscribe(string productId) {
		StartCoroutine(OnTapSubscribeTask(productId));
	}

	/// <summary>
	/// Looks up the API price, asks current subscribers to confirm, then starts the store purchase
	/// with the displayed price. After a normal or sub-normal result it refreshes user data and
	/// tells the user the outcome.
	/// </summary>
	private IEnumerator OnTapSubscribeTask(string productId) {

		//指定されたproductIdの価格を探す
		int price = 0;
		// Price stays 0 if the id is not in the list; it is used only for the monthly running
		// total.
		foreach (Dictionary<string, object> map in mSubscribeItemList) {
			if (productId.Equals((string)map["product_id"])) {
				price = System.Convert.ToInt32(map["price"]);

				break;
			}
		}

		// 加入中の場合は確認メッセージを表示
		if (0 < UserDao.SubscriptionContinuedMonths) {
			// The confirmation applies only to users who already subscribe.
			bool isDone = false;
			bool isYes = false;
			MessagePopup.Format format = new MessagePopup.Format();
			// Yes sets isYes; the wait ends through isDone, which No sets directly and the popup's
			// close callback also sets.
			format.SetButton(Message.Yes, () => {
				isYes = true;
				CommonPopupManager.ClosePopup();
			}, Message.No, () => {
				isDone = true;
				CommonPopupManager.ClosePopup();
			});

			// 購入ボタンをおこなったproductIdと一致するものを探しnameを取り出す
			string name = string.Empty;
			// This name search has no break, so if ids repeat the last match wins.
			foreach (Dictionary<string, object> map in mSubscribeItemList) {
				if (productId.Equals((string)map["product_id"])) {
					name = (string)map["name"];
				}
			}

			// The confirmation shows the product name and the store price text.
			string message = string.Format(Message.ShopSubscribeConform, name, GetPrice(productId));

			CommonPopupManager.ShowSmallPopupMessage(
					message,
				() => { isDone = true; },
				20,
				format);

            // Waits one frame at a time for the popup to finish.
            while (!isDone) {
				yield return null;
			}

			// Anything but Yes ends the task without buying.
			if (!isYes) {
				yield break;
			}
		}

        // 次のやりとりはネットワークが発生するのでローディングを表示する
		CommonWebRequest.GetLoadingPanel().Visible();

		// 課金データは事前にリクエスト時にOS（Plugin)に渡す
		string priceText = GetPrice(productId);
		
		// Sends the store's displayed price text under the same key as PARAM_KEY_PF_PRICE.
		Dictionary<string, object> post = new Dictionary<string, object>();
		post.Add("pf_price", priceText);

		// 決済モジュールの処理結果
		VCPurchase.PURCHASE_API_RESULT purchaseResult = VCPurchase.PURCHASE_API_RESULT.NONE;
		// StartPurchaseで フロント側では決済モジュールで処理→サーバ送信→ゲーム通貨の処理
		yield return StartCoroutine (VCPurchase.Instance.StartPurchase (productId, true, post, delegate(int pluginResult, VCPurchase.PURCHASE_API_RESULT apiResult, SolteDor.ApiResponseInfo apiResponse) {
			// The loading panel shown before the purchase is hidden when the store callback runs.
			CommonWebRequest.GetLoadingPanel ().Invisibul ();
			// Both kind flags are false, so CheckPurchaseResult refreshes no grid here. A retry
			// restarts the whole task, confirmation included.
			CheckPurchaseResult (productId, pluginResult, apiResult, apiResponse, false, false, delegate(bool retry) {
				if (retry) {
					OnTapSubscribe(productId);
				}
			});
			// The API price is added to this month's total only on a normal result, so later
			// consent popups show the updated figure.
			if (apiResult == VCPurchase.PURCHASE_API_RESULT.NORMAL) {
				mMonthTotalPayment = mMonthTotalPayment + price;
			}
			purchaseResult = apiResult;
		}));

		// After a normal or sub-normal result, user data is refreshed from the user API before any
		// membership message, so the checks below read the updated months.
		if ((VCPurchase.PURCHASE_API_RESULT.NORMAL == purchaseResult) || (VCPurchase.PURCHASE_API_RESULT.SUB_NORMAL == purchaseResult)) {
			IDictionary<string, object> sendDic = new Dictionary<string, object>();

			// Device fields are sent as strings; the push setting becomes '1' or '0'.
			sendDic.Add("country_code",                      DeviceInfo.Country);
            sendDic.Add("language_code",                     DeviceInfo.Language);
            sendDic.Add("device_time",                       DeviceInfo.DeviceTime);
            sendDic.Add("connection_type",                   DeviceInfo.ConnectType);
            sendDic.Add("push_notification_setting_flag",    ((DeviceInfo.PushNotificationSettings)?1:0).ToString());
			yield return StartCoroutine(CommonWebRequest.Api("/api/user_api.php", sendDic));
			// Redraws the header and starts the subscription grid refresh with the new membership
			// state.
			SetPopupHeaderPoint ();

			// No active subscription after the refresh shows the expired message. An active one
			// shows the deprivation message only after a sub-normal result.
			if (0 < UserDao.SubscriptionContinuedMonths) {
				if (VCPurchase.PURCHASE_API_RESULT.SUB_NORMAL == purchaseResult) {
					CommonPopupManager.ShowSmallPopupMessage(Message.ShopSubscribeDeprivation);
				}
			} else {
				CommonPopupManager.ShowSmallPopupMessage(Message.ShopSubscribeExpired);
			}

		}
	}

	/**
	 * 決済モジュールの処理結果に応じて表示を更新し、コールバックを呼ぶメソッド
	 */
	private void CheckPurchaseResult(string productId, int pluginResult, VCPurchase.PURCHASE_API_RESULT apiResult, SolteDor.ApiResponseInfo apiResponse, bool isPoint, bool isHeart, System.Action<bool> callback) {
		// Store cancellation or failure ends here with callback(false), so the caller clears its
		// in-progress flag.
		if(pluginResult != -1) {
			// エラーの場合は何もしない
			callback (false);
			return;
		}

		// Server data from the purchase response is applied to UserDao before the header is
		// redrawn.
		if (VCPurchase.PURCHASE_API_RESULT.NORMAL == apiResult){
			UserDao.CheckCommonUserData(apiResponse.data);
			sendAdResult(productId);
			if (isPoint) {
				SetPopupHeaderPoint ();
				UpdatePointContainer ();
			}
			if (isHeart) {
				SetPopupHeaderPoint ();
				UpdateHeartContainer ();
			}
		} else if (VCPurchase.PURCHASE_API_RESULT.SUB_NORMAL == apiResult) {
			// Sub-normal results also update user data, but the grid is not rebuilt.
			UserDao.CheckCommonUserData(apiResponse.data);
			if (isPoint) {
				SetPopupHeaderPoint ();
				CommonPopupManager.ShowSmallPopupMessage(Message.ShopApiPointSubNormal);
			}
			if (isHeart) {
				SetPopupHeaderPoint ();
				CommonPopupManager.ShowSmallPopupMessage(Message.ShopApiHeartSubNormal);
			}
		} else if (VCPurchase.PURCHASE_API_RESULT.ERROR_CORE == apiResult) {
			// The retry choice comes from the shared error flow, and the caller then buys again or
			// clears its flag.
			CommonWebRequest.CheckErrorInfoAction(apiResponse.errorInfo, delegate(bool retry) {
				callback (retry);
			});
			// Returns here so callback is left to the error flow instead of also being called with
			// false below.
			return;
		} else if (VCPurchase.PURCHASE_API_RESULT.ERROR_RECEIPT == apiResult) {
			// After a receipt error, closing the message loads the top scene.
			CommonPopupManager.ShowSmallPopupMessage(
				Message.ApiErrorUnknown,
				() => StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene))
			);
		}

		// Normal, sub-normal, receipt-error and unmatched results all report no retry.
		callback (false);
		return;
	}

    /// <summary>
    /// ポイントのタップイベント
    /// </summary>
	public void OnTapPoint(string productId) {
		// 決済が終わるまでフラグを立てておく
		isBuyPointProcess = true;
		//指定されたproductIdの価格を探す
		bool isMatchItem = false;
		// The API price is used only for the monthly total; the store's price string is what gets
		// sent.
		int price = 0;
		// Exact match on product_id; the first match ends the search.
		foreach (Dictionary<string, object> map in mPointItemList) {
			if (productId.Equals((string)map["product_id"])) {
				price = System.Convert.ToInt32(map["price"]);
				isMatchItem = true;
				break;
			}
		}
		// An id not in the point list, such as a heart id replayed by CheckPurchased, clears the
		// flag and returns without touching the store.
		if (!isMatchItem) {
			isBuyPointProcess = false;
			return;
		}
		// ネットワーク処理中なのでローディング再生
		CommonWebRequest.GetLoadingPanel().Visible();

		// 課金データは事前にリクエスト時にOS（Plugin)に渡す
		string priceText = GetPrice(productId);
		//リクエスト情報に入れ込んでいる
		Dictionary<string, object> post = new Dictionary<string, object>();
		// Sends the store's displayed price text with the purchase request.
		post.Add(PARAM_KEY_PF_PRICE,                         priceText);

		//StartPurchaseで決済モジュールで処理→サーバ送信→ゲーム通貨の処理
		StartCoroutine(VCPurchase.Instance.StartPurchase(productId, true, post, delegate(int pluginResult, VCPurchase.PURCHASE_API_RESULT apiResult, SolteDor.ApiResponseInfo apiResponse) {
			// Loading is hidden once the store and server finish, whatever the result.
			CommonWebRequest.GetLoadingPanel().Invisibul();
			// Retry calls OnTapPoint again, which keeps isBuyPointProcess raised; only an outcome
			// without retry clears it.
			CheckPurchaseResult(productId, pluginResult, apiResult, apiResponse, true, false, delegate(bool retry) {
				if (retry) {
					OnTapPoint(productId);
				} else {
					isBuyPointProcess = false;
				}
			});
			// The API price is added to the monthly total only on a normal result.
			if (apiResult == VCPurchase.PURCHASE_API_RESULT.NORMAL) {
				mMonthTotalPayment = mMonthTotalPayment + price;
			}
		}));
	}

    /// <summary>
    /// Heart purchase: the same steps as OnTapPoint, using mHeartItemList, isBuyHeartProcess and a
    /// heart refresh in CheckPurchaseResult.
    /// </summary>
    public void OnTapHeart(string productId) {
        // 決済が終わるまでフラグを立てておく
        isBuyHeartProcess = true;
        //指定されたproductIdの価格を探す
        bool isMatchItem = false;
        int price = 0;
        // Exact product_id match in the heart list; the first match ends the search.
        foreach (Dictionary<string, object> map in mHeartItemList) {
            if (productId.Equals((string)map["product_id"])) {
                price = System.Convert.ToInt32(map["price"]);
                isMatchItem = true;
                break;
            }
        }
        // Ids from other lists return without contacting the store and clear the heart flag.
        if (!isMatchItem) {
			isBuyHeartProcess = false;
			return;
		}
        // ネットワーク処理中なのでローディング再生
        CommonWebRequest.GetLoadingPanel().Visible();

        // 課金データは事前にリクエスト時にOS（Plugin)に渡す
        string priceText = GetPrice(productId);
        //リクエスト情報に入れ込んでいる
        Dictionary<string, object> post = new Dictionary<string, object>();
        post.Add(PARAM_KEY_PF_PRICE, priceText);

        //StartPurchaseで決済モジュールで処理→サーバ送信→ゲーム通貨の処理
        StartCoroutine(VCPurchase.Instance.StartPurchase(productId, true, post, delegate(int pluginResult, VCPurchase.PURCHASE_API_RESULT apiResult, SolteDor.ApiResponseInfo apiResponse) {
            CommonWebRequest.GetLoadingPanel().Invisibul();
            // isHeart is true, so a normal result rebuilds the heart grid and a sub-normal one
            // shows the heart notice.
            CheckPurchaseResult (productId, pluginResult, apiResult, apiResponse, false, true, delegate(bool retry) {
                if (retry) {
                	OnTapHeart(productId);
                } else {
                    isBuyHeartProcess = false;
                }
            });
            if (apiResult == VCPurchase.PURCHASE_API_RESULT.NORMAL) {
                mMonthTotalPayment = mMonthTotalPayment + price;
            }
        }));
    }

	/// <summary>
	/// Asks for confirmation first. isYes is set before the popup closes, so the close callback
	/// starts OnRestoreTask only after Yes.
	/// </summary>
	public void OnRestore() {
		bool isYes = false;
		MessagePopup.Format format = new MessagePopup.Format();
		format.SetButton(Message.Yes, () => {
			isYes = true;
			CommonPopupManager.ClosePopup();
		}, Message.No, () => {
			CommonPopupManager.ClosePopup();
		});

		// The restore starts from the close callback, after the confirmation popup has gone.
		CommonPopupManager.ShowSmallPopupMessage( 
			Message.ShopRestoreMessage, 
			() => { if (isYes) StartCoroutine(OnRestoreTask()); },
			20, 
			format); 
	}

	/// <summary>
	/// On Android, asks the store which subscription ids are owned and replays each owned one
	/// through StartPurchase with half a second between them. On iPhone, it runs the store restore.
	/// On other platforms nothing is requested, isRestore stays false and the none message is
	/// shown.
	/// </summary>
	private IEnumerator OnRestoreTask() {
		bool isError = false; 
		bool isRestore = false;

		// Only subscription ids are checked on Android; point and heart products are handled by
		// CheckPurchased.
		if (Application.platform == RuntimePlatform.Android) {
			IList checkList = new List<string> ();
			if (null != mSubscribeItemList) {
				foreach (Dictionary<string, object> map in mSubscribeItemList) {
					checkList.Add (map ["product_id"]);
				}
			}
			Dictionary<string, object> purchasedResult = new Dictionary<string, object>();
			// On failure purchasedResult stays an empty dictionary, so the loop below does
			// nothing.
			yield return StartCoroutine (VCPurchase.Instance.CheckPurchased (checkList, true, delegate(int pluginResult, Dictionary<string, object> purchased) {
				if (pluginResult == -1) {
					purchasedResult = purchased;
				}
			}));

			// The loading panel covers all the replays and is hidden once they are done.
			if (null != purchasedResult){
				CommonWebRequest.GetLoadingPanel().Visible();
				foreach (KeyValuePair<string, object> map in purchasedResult) {
					// Convert.ToInt32 turns true into 1, so a bool true or a numeric 1 both mark
					// an owned product.
					if (System.Convert.ToInt32(map.Value)== 1) {
						// No price post is sent for replays; each one waits for its callback
						// before the pause.
						yield return StartCoroutine (VCPurchase.Instance.StartPurchase (map.Key, true, null, delegate(int pluginResult, VCPurchase.PURCHASE_API_RESULT apiResult, SolteDor.ApiResponseInfo apiResponse) {
							if (pluginResult != -1) {
								isError = true;
							}
							// isRestore becomes true after the first replay with a normal or
							// sub-normal result; later results cannot clear it.
							if (!isRestore && pluginResult == -1) {
								if(apiResult == VCPurchase.PURCHASE_API_RESULT.NORMAL || apiResult == VCPurchase.PURCHASE_API_RESULT.SUB_NORMAL) {
									isRestore = true;
								}
							}
						}));
						// Waits half a second between replays.
						yield return new WaitForSeconds(0.5f);
					}
				}
				CommonWebRequest.GetLoadingPanel().Invisibul();
			}
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			CommonWebRequest.GetLoadingPanel().Visible();

			// The iOS restore reports through the same callback shape; any success marks the
			// restore, and a plugin failure marks an error.
			yield return StartCoroutine (VCPurchase.Instance.StartRestore (null, delegate(int pluginResult, VCPurchase.PURCHASE_API_RESULT apiResult, SolteDor.ApiResponseInfo apiResponse) {       
				if (pluginResult != -1) {
					isError = true;
				}

				if (pluginResult == -1) {
					if (apiResult == VCPurchase.PURCHASE_API_RESULT.NORMAL || apiResult == VCPurchase.PURCHASE_API_RESULT.SUB_NORMAL) {
						isRestore = true;
					}
				}
			}));

			CommonWebRequest.GetLoadingPanel().Invisibul();
		}

		// Any plugin error suppresses every message. On success, continued months before and after
		// refreshing user data show whether the subscription was actually restored.
		if (!isError) {
			if (isRestore) {
				// Read before the user API call, which updates UserDao.
				int before = UserDao.SubscriptionContinuedMonths;
				IDictionary<string, object> sendDic = new Dictionary<string, object>();
				sendDic.Add("country_code",                      DeviceInfo.Country);
                sendDic.Add("language_code",                     DeviceInfo.Language);
                sendDic.Add("device_time",                       DeviceInfo.DeviceTime);
                sendDic.Add("connection_type",                   DeviceInfo.ConnectType);
                sendDic.Add("push_notification_setting_flag",    ((DeviceInfo.PushNotificationSettings) ? 1 : 0).ToString());
				yield return StartCoroutine(CommonWebRequest.Api("/api/user_api.php", sendDic));

				int after = UserDao.SubscriptionContinuedMonths;

				// A change in continued months counts as restored. Either way the header is
				// redrawn when the message closes.
				if (before != after) {
					CommonPopupManager.ShowSmallPopupMessage(
						Message.ShopSubscribeRestoreSuccess,
						() => SetPopupHeaderPoint());
				} else {
					CommonPopupManager.ShowSmallPopupMessage(
						Message.ShopSubscribeRestoreNone,
						() => SetPopupHeaderPoint());
				}
			} else {
				CommonPopupManager.ShowSmallPopupMessage(Message.ShopSubscribeRestoreNone);
			}
		}
	}

	/// <summary>
	/// メニュー：はじめての方へボタンの挙動
	/// </summary>
	public void OnBeginnerHelp() {
		// Each help button opens the shared web view popup only when the shop API supplied a
		// non-empty link.
		if (mBeginerHelpUrl.Length > 0) {
			GameObject webViewPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"));
			webViewPopup.GetComponent<WebViewPopup>().SetUrl(mBeginerHelpUrl);
        }
	}

	/// <summary>
	/// メニュー：月額課金制度の説明ボタンの挙動
	/// </summary>
	public void OnSubscribeHelp() {
		if (mSubscribeHelpUrl.Length > 0) {
			GameObject webViewPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"));
			webViewPopup.GetComponent<WebViewPopup>().SetUrl(mSubscribeHelpUrl);
        }
	}

	/// <summary>
	/// Same pattern for the subscribe guide link from GetShopInfo.
	/// </summary>
	public void OnHowToSubscribe() {
		if (mHowToSubscribeUrl.Length > 0) {
			var popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"));
			popup.GetComponent<WebViewPopup>().SetUrl(mHowToSubscribeUrl);
        }
	}

	/// <summary>
	/// メニュー：特定商取引法表記の挙動
	/// </summary>
	public void OnTorihikiHou() {
		if (mTorihikiHouUrl.Length > 0) {
			GameObject webViewPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"));
			webViewPopup.GetComponent<WebViewPopup>().SetUrl(mTorihikiHouUrl);
        }
	}

	/// <summary>
	/// メニュー：決済方法の説明の挙動
	/// </summary>
	public void OnKessaiHou() {
		if (mKessaiHouUrl.Length > 0) {
			GameObject webViewPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"));
			webViewPopup.GetComponent<WebViewPopup>().SetUrl(mKessaiHouUrl);
        }
	}

	/// <summary>
	/// メニュー：購入履歴ボタンの挙動
	/// </summary>
	public void OnShowHistory() {
		// Closes the shop through the guarded close before the history popup opens.
		OnCloseButton();
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/HistoryPopup"));
	}

	public void OnTapLoginBonusSetDetail (string message) {
		// An empty caption_page opens nothing.
		if (message.Length > 0) {
			MessagePopup.Format format = new MessagePopup.Format();
			format.SetButton(Message.OK, () => {
				CommonPopupManager.ClosePopup();
			});

			// The detail text is shown with a single OK button that closes it.
			CommonPopupManager.ShowSmallPopupMessage(
				message,
				null,
				20,
				format,
				true
			);
		}
	}

	/// <summary>
	/// 保持している商品情報から対象の商品の価格を返す
	/// </summary>
	private string GetPrice(string productId) {
		// Returns the store price string for the id from mProductMap. A missing id gives the
		// no-price text. An entry that is not a dictionary, lacks a price or holds a non-string
		// price throws, and the catch turns that into the exception text.
		if (mProductMap != null && mProductMap.ContainsKey(productId)) {
			try {
				// The as-cast gives null for a non-dictionary entry, and the indexer then throws
				// into the catch below.
				Dictionary<string, object> map = mProductMap [productId] as Dictionary<string, object>;
				return (string)map["price"];
			} catch (System.Exception) {
				return Message.ShopPriceExc;
			}
		} else {
			// 商品情報が取得できていない
			return Message.ShopPriceNo;
		}
	}

	/// <summary>
	/// チュートリアルを設定する
	/// </summary>
	public void ShowTutorial() {
				// Shows the tutorial image on the first shop visit, as reported by
				// GetDtoTutoriaDisplay. The panel is drawn one depth above the scroll panel, and
				// the input mask stays off until the first tap.
				bool isFirstPurchase = UserDao.GetDtoTutoriaDisplay(TutorialType.PurchasePopupFirstTime, 0);//初めてのショップを開いた場合に表示
				GameObject tutorialObject = transform.Find("ShopMenu/TutorialPanel").gameObject;
				// One above the scroll panel keeps the tutorial over the item rows.
				tutorialObject.GetComponent<UIPanel>().depth = transform.Find("ShopMenu/Scroll").GetComponent<UIPanel>().depth + 1;
				transform.Find("ShopMenu/TutorialMask").gameObject.SetActive(false);
				// On later visits the panel stays hidden.
				if (isFirstPurchase) {
					tutorialObject.SetActive(true);
					tutorialObject.transform.Find("TutorialTexture").gameObject.SetActive(true);
					tutorialObject.transform.Find("MessageLabel").gameObject.SetActive(false);
				} else {
					tutorialObject.SetActive(false);
				}
	}

	/// <summary>
	/// チュートリアルをタッチしたときの処理を設定する
	/// </summary>
	public void OntapTutorialBackground() {
		GameObject tutorialObject = transform.Find("ShopMenu/TutorialPanel").gameObject;
		// スクロールより手前に表示する
		tutorialObject.GetComponent<UIPanel>().depth = transform.Find("ShopMenu/Scroll").GetComponent<UIPanel>().depth + 1;

		// The first tap swaps the image for the message, records the tutorial as seen on the
		// server and raises the mask. Any later tap hides both.
		if (tutorialStep == 0) {
			tutorialObject.transform.Find("TutorialTexture").gameObject.SetActive(false);
			tutorialObject.transform.Find("MessageLabel").gameObject.SetActive(true);
			tutorialObject.transform.Find("MessageLabel/Label").GetComponent<UILabel> ().text = Message.TutorialMessage8;
			tutorialStep++;
			// The seen state is saved as soon as the message appears, so closing the shop at this
			// point still counts the tutorial as seen.
			StartCoroutine(TutorialUpdateDao.Using(TutorialType.PurchasePopupFirstTime, true));
			// チュートリアル中は画面操作をさせないようにマスクを表示
			transform.Find("ShopMenu/TutorialMask").gameObject.SetActive(true);
		} else {
			// The second tap removes both the panel and the mask.
			tutorialObject.SetActive(false);
			transform.Find("ShopMenu/TutorialMask").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Sets world x and y and keeps the current z.
	/// </summary>
	private void SetPosition(Transform t, float x, float y) {
		Vector3 position = t.position;
		position.x = x;
		position.y = y;
		t.position = position;
	}

	/// <summary>
    /// 課金画面への初回流入時の年齢選択ポップアップ
	/// </summary>
	public void OnAgeType1Button() {
		// The limit goes to both the session and the field the consent message reads.
		// CloseAgeVerify does nothing unless ShowAgeVerify ran first.
		SessionData.Set(SessionDataKey.MONTH_PAYMENT_LIMIT, 5000);
		mMonthPaymentLimit = 5000;
		StartCoroutine(CloseAgeVerify(1));
	}

	public void OnAgeType2Button() {
		SessionData.Set(SessionDataKey.MONTH_PAYMENT_LIMIT, 20000);
		mMonthPaymentLimit = 20000;
		StartCoroutine(CloseAgeVerify(2));
	}

	public void OnAgeType3Button() {
		// int.MaxValue serves as no limit for age type 3.
		SessionData.Set(SessionDataKey.MONTH_PAYMENT_LIMIT, int.MaxValue);
		mMonthPaymentLimit = int.MaxValue;
		StartCoroutine(CloseAgeVerify(3));
	}

	/// <summary>
	/// Sends tracking events after a normal purchase. It finds which list holds the id and takes
	/// that entry's token and ad_price; if the id appears in several lists, the last list searched
	/// wins.
	/// </summary>
	private void sendAdResult(string productId){
		string token = string.Empty;
		string adPrice = string.Empty;

		// 購入したものがポイントか
		bool isPoint = false;
		// ハートか
		bool isHeart = false;
		// 購読か
		bool isSubScription = false;

		bool isLoginBonusSale = false;

		// ポイントか
		foreach (Dictionary<string, object> map in mPointItemList) {
			// No break: every matching entry overwrites token and ad_price, so the last match in
			// each list wins.
			if (productId.Equals((string)map["product_id"])) {
				token = (string)map["token"];
				adPrice = (string)map["ad_price"];
				isPoint = true;
			}
		}

		// ハートか
		foreach (Dictionary<string, object> map in mHeartItemList) {
			if (productId.Equals((string)map["product_id"])) {
				token = (string)map["token"];
				adPrice = (string)map["ad_price"];
				isHeart = true;
			}
		}

		// 購読か
		foreach (Dictionary<string, object> map in mSubscribeItemList) {
			if (productId.Equals((string)map["product_id"])) {
				token = (string)map["token"];
				adPrice = (string)map["ad_price"];
				isSubScription = true;
			}
		}

		// 初回決済
		if (!SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck("FIRST_PURCHASED_FLAG")) {
			// The first purchase ever is tracked once; a permanent flag stops it from being sent
			// again.
			AdjustSettings.TrackEventFirstPurchase();
			SolteDor.VCPermanentData.SetData("FIRST_PURCHASED_FLAG", "purchased");
		}

		// Point and heart purchases send the token and price only when both are non-empty.
		// Otherwise, a first subscription purchase is tracked once through its own permanent flag.
		if ((isPoint || isHeart || isLoginBonusSale) && token != string.Empty && adPrice != string.Empty) {
				AdjustSettings.AdjustPurchaseSend(token, adPrice);
				AdjustSettings.TrackEventPurchase();
		} else if (isSubScription && !SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck("FIRST_PURCHASED_SUBSCRIBE_FLAG")) {
			AdjustSettings.TrackEventFirstPurchaseSubscribe();
			SolteDor.VCPermanentData.SetData("FIRST_PURCHASED_SUBSCRIBE_FLAG", "purchased");
			AdjustSettings.TrackEventPurchase();
		}
	}

	/// <summary>
    /// 月額コース案内画像のロード完了時にレイアウトを調整する
	/// </summary>
	private void SetSubscribeTexture() {
    	// Runs once, after the plan image has loaded and the grid exists. The 1_Info block becomes
    	// image height plus label height plus 30 (400 + 60 + 30 = 490), and the collider matches
    	// that size at width 460.
    	if (isSubscribeTextureLoaded && isCreatedSubscribe && !isResizeSubscribeTexture) {
        int TextureHeight = mSubscribeContainer.transform.Find("1_Info/Texture").GetComponent<UITexture>().height;
    	int LabelHeight = mSubscribeContainer.transform.Find("1_Info/Label").GetComponent<UILabel>().height;
        // The extra 30 units are added to the combined height for the block's frame.
        int totalHeight = TextureHeight + LabelHeight + 30;
        //　ラベルと画像を内包したコンテナの枠組みのサイズをつくる
        mSubscribeContainer.transform.Find("1_Info").GetComponent<UIWidget>().height = totalHeight;
        // The collider is set to the same size so touches cover the resized block.
        mSubscribeContainer.transform.Find("1_Info").GetComponent<BoxCollider>().size = new Vector3(460, totalHeight, 0);
        // 画像の上にラベルがきすぎだから
        mSubscribeContainer.transform.Find("1_Info/Label").localPosition = new Vector2(0, -(TextureHeight / 2));
	    // The label moves to half the image height below the block's centre (-200 for a 400-high
	    // image), then the table is relaid.
	    mSubscribeContainer.GetComponent<UITable>().Reposition();

        // ページのスクロールを戻さないとコンテナが切れてしまうので
        mScrollView.ResetPosition();
        isResizeSubscribeTexture = true;
        }
    }
}
