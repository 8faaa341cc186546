/*
 * Shows a popup with four history lists (subscription, point, heart and unlimited ticket) as tabs
 * over one shared scroll area. Its header shows balances and a live countdown for an unlimited
 * ticket in use. Awake looks up scene objects by path, fills the header and starts ShowTask.
 * ShowTask wires the tab clicks, loads each history through its DAO coroutine, requests store
 * products, then opens the tab saved in SessionData. Every tab switch runs through ChangeTab,
 * which reloads that tab's data, rebuilds its grid from a hidden template, slides the tab bar and
 * cross-fades the containers. Update advances the countdown every frame from the times captured in
 * SetUnlimitedTicket, and the shop tab swaps the history views for the shop scroll and tab bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SolteDor;

/// <summary>
/// ポイント履歴ポップアップ.
/// </summary>
public class HistoryPopup : MonoBehaviour {
	/// <summary>
	/// TYPE_ADD and TYPE_USE are compared with history.Type in the point and heart builders; a row
	/// whose Type matches neither keeps the amount text of the cloned template.
	/// </summary>
	private const int TYPE_ADD = 0; // 入卿
	private const int TYPE_USE = 1; // 出金
	/// <summary>
	/// Only a Data value equal to DATA_FREE_POINT makes an add row show the free amount alone;
	/// every other Data value on an add row shows charge plus free.
	/// </summary>
	private const int DATA_FREE_POINT = 0; // 無料
	private const int DATA_PURCHASE = 1; // 購入
	private const int DATA_MONTHLY = 2; // 月額
	private const int DATA_EXTRA_MONTHLY = 3; // 追加月額

	
	/// <summary>
	/// Each container holds a GridBase template and, once built, a cloned child named "Grid"; Awake
	/// hides all four and ChangeTab shows one at a time.
	/// </summary>
	private GameObject mHistoryContainer; // ポイント履歴コンテナ
	private GameObject mSubscribeHistoryContainer; // サブスク履歴コンテナ
	private GameObject mHeartHistoryContainer; // ハート履歴コンテナ
	private GameObject mUnlimitedTicketHistoryContainer; // 無制限チケット履歴コンテナ
	
	/// <summary>
	/// The TabBar's TweenPosition is reused by ChangeTab for the slide, and its duration also sets
	/// the length of the container fades.
	/// </summary>
	private Transform mTabBar; // タブバー
	private Transform mHistoryTabBar; // 履歴タブ
	private TweenPosition mTabBarTween; // タブのトゥイーン
	/// <summary>
	/// GetStoreInfo reads product_id from each entry of mPointItemList and mHeartItemList; while a
	/// list is null it contributes no ids.
	/// </summary>
	private IList mSubscribeItemList; // サブスク取得アイテムリスト
	private IList mPointItemList; // ポイントバリエーションリスト
	private IList mHeartItemList; // ハートバリエーションリスト
	private IList mUnlimitedTicketList; // 無制限チケットリスト
	/// <summary>
	/// These flags make each Create method build its grid once; ChangeTab clears the flag right
	/// before calling it, so every visit to a tab rebuilds from freshly loaded data.
	/// </summary>
	private bool isCreatedSubscribeHistory; // サブスク履歴を作成したか
	private bool isCreatedHistory; // 履歴を作成したか
	private bool isCreatedHeartHistory; // ハート履歴を作成したか
	private bool isCreatedUnlimitedTicketHistory; // 無制限チケット履歴を作成したか
	//サブスク追加分
	private UILabel mSubscribeHistoryTabLabel; // サブスク履歴タブラベル
	private UILabel mHistoryTabLabel; // 履歴タブラベル
	private UILabel mHeartHistoryTabLabel; // ハートタブラベル
	private UILabel mUnlimitedTicketHistoryTabLabel; // 無制限チケット履歴タブラベル

	/// <summary>
	/// Each TweenColor plays forward when its tab becomes current and in reverse when ChangeTab
	/// leaves that tab.
	/// </summary>
	private TweenColor mSubscribeHistoryTabTween; // 履歴タブのトゥイーン
	private TweenColor mHistoryTabTween; // 履歴タブのトゥイーン
	private TweenColor mHeartHistoryTabTween; // ハートタブのトゥイーン
	private TweenColor mUnlimitedTicketHistoryTabTween; // 無制限チケット履歴タブのトゥイーン
	
	/// <summary>
	/// SetTabEvent attaches click delegates to these triggers, naming the On...HistoryButton
	/// methods as strings.
	/// </summary>
	private UIEventTrigger mSubscribeTabEvent; //サブスクタブ
	private UIEventTrigger mPointTabEvent; // ポイント履歴タブ
	private UIEventTrigger mHeartTabEvent; // ハートタブ
	private UIEventTrigger mUnlimitedTicketTabEvent; // 無制限チケット履歴タブ
	
	/// <summary>
	/// SetPopupHeaderPoint fills these labels once; mUnlimitedTicket and mRemainingTime are then
	/// rewritten every frame by UnlimitedTicketCountDown.
	/// </summary>
	private UILabel mTotalPoint; // 総ポイント
	private UILabel mFreePoint; // フリーポイント
	private UILabel mCoase; // サブスク
	private UILabel mHeartPoint; // ハート残機
	private UILabel mFreeStory; // 無料ストーリー
	private UILabel mFreeHeart; // 無料ハート
	private UILabel mUnlimitedTicket; // 無制限チケット購入のタペ文言
	private UILabel mRemainingTime;	// 無制限チケットの残り時間
	
	/// <summary>表示中タブ</summary>
	private TAB mNowTab;
	/// <summary>切替中か</summary>
	private bool isChanging;
	/// <summary>閉じようとしているか</summary>
	private bool isClose;
	
	//スクロール
	private Transform mScroll; // スクロールするオブジェクト
	/// <summary>
	/// ChangeTab resets this panel's clip offset and the scroll's y position so a newly shown list
	/// starts at the top.
	/// </summary>
	private UIPanel mScrollPanel; // スクロールエリアのパネル
	private UIScrollView mScrollView; // スクロールビュー
    
    //chanege shop histroy tab
    private Transform mShopMenu; // ショップメニュー
	/// <summary>
	/// Awake activates the close button; OnCloseButton is the handler that closes the popup.
	/// </summary>
	private Transform mCloseButton; // 閉じるボタン
	private TweenAlpha mShopMenuTween; // ショップメニュー内のトゥイーン

	/// <summary>
	/// Rows with index 9 or higher start inactive. For example, 12 entries show indexes 0 to 8 and
	/// hide 9 to 11, and the More button appears because 12 &gt; 9.
	/// </summary>
	private const int DISPLAY_LIMIT_COUNT = 9;	// タブあたりの表示件数数

	// タブバーの位置
	private Vector3 mTabTweenPositionSubscribeHistory = new Vector3(-164f, -25f, 0f);
	/// <summary>
	/// Local positions the TabBar moves to; the x values order the tabs left to right as
	/// subscription, point, heart and unlimited ticket.
	/// </summary>
	private Vector3 mTabTweenPositionHistory = new Vector3(-60f, -25f, 0f);
	private Vector3 mTabTweenPositionHeartHistory = new Vector3(60f, -25f, 0f);
	private Vector3 mTabTweenPositionUnlimitedTicketHistory = new Vector3(164f, -25f, 0f);

    // 購入データ(プライス取得に使用)
    private Dictionary<string, object> mProductMap = new Dictionary<string, object>();
	
	//無制限チケット残り時間
	private DateTime limitTime;
	/// <summary>
	/// SetUnlimitedTicket parses limitTime and nowTime, and each frame nowTime advances by
	/// Time.deltaTime, so the starting time is carried forward locally without asking again.
	/// </summary>
	private DateTime nowTime;
	private TimeSpan diffTime;
	/// <summary>
	/// isFirst stays true until the first ChangeTab completes. That lets the first call run even
	/// when mNowTab already equals the requested tab (its default is SUBSCRIBE_HISTORY), and it
	/// selects the fade-in-only path.
	/// </summary>
	private bool isFirst = true;
	private string uLimitTime = string.Empty;
	private string uNowTime = string.Empty;
	/// <summary>
	/// Header Tab object whose ShopTab and HistoryTab children are restyled by SetChangeTab and
	/// wired by SetChangeTabEvent.
	/// </summary>
	private Transform changeShopHistoryTab;
	private Transform mShopScroll; // ショップのスクロール
	private Transform mShopTabBar; // ショップタブ
	
	private string mBeginerHelpUrl = string.Empty; // はじめてガイドのURL
	
	/// <summary>
	/// Matched against history.Type in CreateUnlimitedTicketHistoryContainer; both cases fill the
	/// same three labels, and any other Type leaves the cloned row with the template text.
	/// </summary>
	private enum UnlimitedTicketType{
		Purchase = 1, //購入
		Free = 2	  //無料配布
	}
	
	/// <summary>
	/// 初期アニメーション開始前の初期化.
	/// </summary>
	private void Awake() {
		// ショップメニューと閉じるボタン
	    mShopMenu = transform.Find("ShopMenu");
	    // Transform.Find takes slash-separated paths relative to this object and returns null when
	    // nothing matches, so every path here must match the prefab hierarchy or the next member
	    // access throws.
	    mCloseButton = transform.Find("CloseButton");
	    mCloseButton.gameObject.SetActive(true);
	    
		// スクロールエリア
		mScroll = transform.Find("ShopMenu/HistoryScroll");
		// The history scroll is switched on here and switched off again by OnShopButton when the
		// shop view is shown.
		mScroll.gameObject.SetActive(true);
		mScrollPanel = mScroll.GetComponent<UIPanel>();
		mScrollView = mScroll.GetComponent<UIScrollView>();
	    
		// 履歴コンテナ
        mSubscribeHistoryContainer = transform.Find("ShopMenu/HistoryScroll/SubscribeHistoryContainer").gameObject;
		mHistoryContainer = transform.Find("ShopMenu/HistoryScroll/PointHistoryContainer").gameObject;
		mHeartHistoryContainer = transform.Find("ShopMenu/HistoryScroll/HeartHistoryContainer").gameObject;
		mUnlimitedTicketHistoryContainer = transform.Find("ShopMenu/HistoryScroll/UnlimitedTicketHistoryContainer").gameObject;
		Debug.LogError("" + mSubscribeHistoryContainer.transform.position +"__his"+ mHistoryContainer.transform.position.y.ToString() +"hear"+ mHeartHistoryContainer.transform.position.y.ToString() + "lim" + mUnlimitedTicketHistoryContainer.transform.position.y.ToString());

		// All containers start hidden so that ChangeTab's fade-in always begins from an inactive,
		// transparent container.
		mSubscribeHistoryContainer.SetActive(false);
		mHistoryContainer.SetActive(false);
		mHeartHistoryContainer.SetActive(false);
		mUnlimitedTicketHistoryContainer.SetActive(false);

        // 履歴タブ
        mHistoryTabBar = transform.Find("ShopMenu/TabPanel/HistoryTab");
        // The history tab row is made visible here; OnShopButton hides it when switching to the
        // shop view.
        mHistoryTabBar.gameObject.SetActive(true);
		mTabBar = transform.Find("ShopMenu/TabPanel/HistoryTab/TabBar");
		mTabBarTween = mTabBar.GetComponent<TweenPosition>();
		mSubscribeHistoryTabTween = transform.Find("ShopMenu/TabPanel/HistoryTab/SubscribeHistoryTab").GetComponent<TweenColor>();
		mSubscribeHistoryTabLabel = transform.Find("ShopMenu/TabPanel/HistoryTab/SubscribeHistoryTab").GetComponent<UILabel>();
		// Tab captions come from Message, so only the label objects themselves need to exist in
		// the prefab.
		mSubscribeHistoryTabLabel.text = Message.ShopTabSubscribeHistory;
		mSubscribeTabEvent = transform.Find("ShopMenu/TabPanel/HistoryTab/SubscribeHistoryTab").GetComponent<UIEventTrigger>();
		
		mHistoryTabTween = transform.Find("ShopMenu/TabPanel/HistoryTab/PointHistoryTab").GetComponent<TweenColor>();
		mHistoryTabLabel = transform.Find("ShopMenu/TabPanel/HistoryTab/PointHistoryTab").GetComponent<UILabel>();
		mHistoryTabLabel.text = Message.ShopTabHistory;
		mPointTabEvent = transform.Find("ShopMenu/TabPanel/HistoryTab/PointHistoryTab").GetComponent<UIEventTrigger>();
		
		mHeartHistoryTabTween = transform.Find("ShopMenu/TabPanel/HistoryTab/HeartHistoryTab").GetComponent<TweenColor>();
		mHeartHistoryTabLabel = transform.Find("ShopMenu/TabPanel/HistoryTab/HeartHistoryTab").GetComponent<UILabel>();
		mHeartHistoryTabLabel.text = Message.ShopTabHeartHistory;
		mHeartTabEvent = transform.Find("ShopMenu/TabPanel/HistoryTab/HeartHistoryTab").GetComponent<UIEventTrigger>();
		
		mUnlimitedTicketHistoryTabTween = transform.Find("ShopMenu/TabPanel/HistoryTab/UnlimitedTicketHistoryTab").GetComponent<TweenColor>();
		mUnlimitedTicketHistoryTabLabel = transform.Find("ShopMenu/TabPanel/HistoryTab/UnlimitedTicketHistoryTab").GetComponent<UILabel>();
		mUnlimitedTicketHistoryTabLabel.text = Message.ShopTabUnlimitedTicketHistory;
		mUnlimitedTicketTabEvent = transform.Find("ShopMenu/TabPanel/HistoryTab/UnlimitedTicketHistoryTab").GetComponent<UIEventTrigger>();
		
        // The header tabs found here are used later by SetChangeTab and SetChangeTabEvent, after
        // ShowTask has started.
        changeShopHistoryTab = transform.Find("ShopMenu/Header/Tab").transform;
		
		// ポップアップヘッダー
		mTotalPoint = transform.Find("ShopMenu/PointLabel").GetComponent<UILabel>();
		mFreePoint = transform.Find("ShopMenu/FreePointLabel").GetComponent<UILabel>();
		mCoase = transform.Find("ShopMenu/SubscribeLabel").GetComponent<UILabel>();
		mHeartPoint = transform.Find("ShopMenu/HeartLabel").GetComponent<UILabel>();
		mFreeStory = transform.Find("ShopMenu/FreeStoryLabel").GetComponent<UILabel>();
		mFreeHeart = transform.Find("ShopMenu/FreeHeartLabel").GetComponent<UILabel>();
		mUnlimitedTicket = transform.Find("ShopMenu/UnlimitedTicketLabel").GetComponent<UILabel>();
		mRemainingTime = transform.Find("ShopMenu/RemainingTime").GetComponent<UILabel>();
		// SetPopupHeaderPoint first writes the no-ticket text, then SetUnlimitedTicket either
		// keeps it or captures the times that the per-frame countdown turns into a live display.
		SetPopupHeaderPoint();
		SetUnlimitedTicket();

		// 表示
		StartCoroutine(ShowTask());
	}
	
	/// <summary>
	/// ポップアップのヘッダーでポイント等を表示
	/// </summary>
	private void SetPopupHeaderPoint() {
		// ShopPt is a format template filled with the total point count; the heart line simply
		// appends the unit text.
		mTotalPoint.text = string.Format(Message.ShopPt, UserDao.TotalPoint);
		mHeartPoint.text = UserDao.Heart + Message.HeartUnit;
		
		// When an expiry date is present, the free point text gains the expiry prefix, the date
		// and the count that expires; otherwise it shows the free amount alone.
		if(UserDao.FreePointInvalidDate.Length > 0) {
			mFreePoint.text = string.Format(Message.ShopHeaderFree, UserDao.FreePoint) + Message.ShopHeaderInvalidDate + UserDao.FreePointInvalidDate +" "+ string.Format(Message.ShopPt, UserDao.FreePointInvalidCount);
		}
		else {
			mFreePoint.text = string.Format(Message.ShopHeaderFree, UserDao.FreePoint);
		}
		mUnlimitedTicket.text = Message.ShopHeaderNoUnlimitedTicket;
		
		// Same rule as the free points: the expiring heart count and unit are appended only when
		// an expiry date exists.
		if(UserDao.FreeHeartInvalidDate.Length > 0) {
			mFreeHeart.text = string.Format(Message.ShopHeaderHeartFree, UserDao.FreeHeart) + Message.ShopHeaderInvalidDate + UserDao.FreeHeartInvalidDate +" "+ UserDao.FreeHeartInvalidCount + Message.HeartUnit;
		}
		else {
			mFreeHeart.text = string.Format(Message.ShopHeaderHeartFree, UserDao.FreeHeart);
		}
		
		// Subscription status depends on the continued-month count alone. Any positive count shows
		// the subscribed text and the member story ticket count; zero or less clears the story
		// line.
		if(0 < UserDao.SubscriptionContinuedMonths) {
			
			mCoase.text = Message.ShopHeaderSubscribe;
			mFreeStory.text = string.Format(Message.ShopHeaderSubscribeStory, UserDao.MemberStoryTicket);
		}
		else {
			mCoase.text = Message.ShopHeaderSubscribeNone;
			mFreeStory.text = string.Empty;
		}
	}
	
	/// <summary>
	/// 無制限チケットの時間を減らす
	/// </summary>
	public void Update() {
		UnlimitedTicketCountDown();
	}
	
	/// <summary>
	/// 無制限チケットの時間を減らす
	/// </summary>
	private void UnlimitedTicketCountDown() {
		// Advances the local clock by this frame's duration, then measures the time left. For
		// example, a limit of 12:00:00 and a now of 11:58:30 give 1 minute 30 seconds, formatted
		// from Hours 0, Minutes 1, Seconds 30; Hours excludes whole days.
		nowTime = nowTime.AddSeconds(Time.deltaTime);
		diffTime = limitTime - nowTime;

		// A difference of exactly zero still counts as active. When no ticket is in use both times
		// keep their default value, so the advanced now is later than the limit and the no-ticket
		// branch runs.
		if (0 <= diffTime.TotalSeconds) {
			mUnlimitedTicket.text = Message.ShopHeaderUnlimitedTicket;
			mRemainingTime.text = string.Format(Message.ShopHeaderUnlimitedTicketTime,Mathf.Abs(diffTime.Hours),Mathf.Abs(diffTime.Minutes),Mathf.Abs(diffTime.Seconds));
		}
		else {
			mUnlimitedTicket.text = Message.ShopHeaderNoUnlimitedTicket;
			mRemainingTime.text = string.Empty;
		}
	}
	
	/// <summary>
	/// 無制限チケットの情報をセットする
	/// </summary>
	private void SetUnlimitedTicket() {
		if(UserDao.UnlimitedTicketInfo != null ) {
			// A use status of 1 is treated as the ticket being in use; only then are the limit and
			// now times captured for the countdown.
			if(UserDao.UnlimitedTicketInfo.TicketUseStatus == 1) { //使用状態
				uLimitTime = UserDao.UnlimitedTicketInfo.LimitTime;
				// Now is taken from the HeaderFooterPanel's value when that object exists in the
				// scene, otherwise from the ticket info sent with the data.
				if(null != GameObject.Find("HeaderFooterPanel")){ 
					uNowTime = GameObject.Find("HeaderFooterPanel").GetComponent<HeaderFooterPanel>()._nowTimeDelta.ToString();
				}else {
					uNowTime = UserDao.UnlimitedTicketInfo.NowTime;
				}
				// DateTime.Parse reads both strings with the current culture and throws
				// FormatException on text it cannot read.
				limitTime = DateTime.Parse(uLimitTime);
				nowTime = DateTime.Parse(uNowTime);
			}else {
				mUnlimitedTicket.text = Message.ShopHeaderNoUnlimitedTicket;
				mRemainingTime.text = string.Empty;
			}
		}else {
			// With no ticket info both labels get the no-ticket text, and the next Update replaces
			// them through the countdown's negative branch.
			mUnlimitedTicket.text = Message.ShopHeaderNoUnlimitedTicket;
			mRemainingTime.text = Message.ShopHeaderNoUnlimitedTicket;
		}
	}
	
	/// <summary>
	/// 閉じるボタンのOnClickからコールされる.
	/// </summary>
	public void OnCloseButton() {
		// The isClose flag makes repeated taps call ClosePopup only once.
		if(isClose) {
			return;
		}
		CommonPopupManager.ClosePopup();
		isClose = true;
	}
	
	/// <summary>
	/// 履歴タブのOnClickからコールされる.
	/// </summary>
	public void OnHistoryButton() {
		// トゥイーンしたら履歴タブの取得
		StartCoroutine(ChangeTab(TAB.HISTORY));
	}
	
	/// <summary>
	/// 「もっと見る」ボタンのOnClickからコールされる.
	/// </summary>
	public void OnMoreButton() {
		// 既存のグリッドを全て表示
		var gridObj = mHistoryContainer.transform.Find("Grid");
		// The More and Label objects are children of this grid, while ItemBase was moved out when
		// the grid was built.
		var grid = gridObj.GetComponent<UIGrid>();
		var moreButton = gridObj.Find("More/MoreButton").gameObject;
		var label = gridObj.Find("Label").gameObject;
		// hideInactive is turned off so GetChildList also returns the hidden rows, then restored
		// so Reposition lays out only active children.
		grid.hideInactive = false;
		foreach(Transform child in grid.GetChildList()) {
			child.gameObject.SetActive(true);
		}
		grid.hideInactive = true;
		// 「もっと見る」ボタンと取得履歴なしラベルを非表示
		moreButton.SetActive(false);
		label.SetActive(false);
		// Grid&Panelを再構築してスクロール
		gridObj.GetComponent<UIGrid>().Reposition();
	}

	/// <summary>
	/// ハート履歴タブのOnClickからコールされる.
	/// </summary>
	public void OnHeartHistoryButton() {
		// トゥイーンしたらハート履歴タブの取得
		StartCoroutine(ChangeTab(TAB.HEART_HISTORY));
	}
	
	/// <summary>
	/// 「もっと見る」ボタンのOnClickからコールされる.
	/// </summary>
	public void OnHeartMoreButton() {
		// 既存のグリッドを全て表示
		var gridObj = mHeartHistoryContainer.transform.Find("Grid");
		// Same steps as OnMoreButton, applied to the heart grid.
		var grid = gridObj.GetComponent<UIGrid>();
		var moreButton = gridObj.Find("More/MoreButton").gameObject;
		var label = gridObj.Find("Label").gameObject;
		grid.hideInactive = false;
		foreach(Transform child in grid.GetChildList()) {
			child.gameObject.SetActive(true);
		}
		grid.hideInactive = true;
		// 「もっと見る」ボタンと取得履歴なしラベルを非表示
		moreButton.SetActive(false);
		label.SetActive(false);
		// Grid&Panelを再構築してスクロール
		gridObj.GetComponent<UIGrid>().Reposition();
	}
	
	/// <summary>
	/// 無制限チケット履歴タブのOnClickからコールされる.
	/// </summary>
	public void OnUnlimitedTicketHistoryButton() {
		// トゥイーンしたら無制限チケット履歴タブの取得
		StartCoroutine(ChangeTab(TAB.UNLIMITED_HISTORY));
	}
	
	/// <summary>
	/// 「もっと見る」ボタンのOnClickからコールされる.
	/// </summary>
	public void OnUnlimitedTicketMoreButton() {
		// 既存のグリッドを全て表示
		var gridObj = mUnlimitedTicketHistoryContainer.transform.Find("Grid");
		// Same steps as OnMoreButton, applied to the unlimited ticket grid.
		var grid = gridObj.GetComponent<UIGrid>();
		var moreButton = gridObj.Find("More/MoreButton").gameObject;
		var label = gridObj.Find("Label").gameObject;
		grid.hideInactive = false;
		foreach(Transform child in grid.GetChildList()) {
			child.gameObject.SetActive(true);
		}
		grid.hideInactive = true;
		// 「もっと見る」ボタンと取得履歴なしラベルを非表示
		moreButton.SetActive(false);
		label.SetActive(false);
		// Grid&Panelを再構築してスクロール
		gridObj.GetComponent<UIGrid>().Reposition();
	}
	
	/// <summary>
	/// サブスク履歴タブのOnClickからコールされる.
	/// </summary>
	public void OnSubscribeHistoryButton() {
		// トゥイーンしたらサブスク履歴取得
		StartCoroutine(ChangeTab(TAB.SUBSCRIBE_HISTORY));
	}

	/// <summary>
	/// 「もっと見る」ボタンのOnClickからコールされる.
	/// </summary>
	public void OnSubscribeMoreButton() {
		// 既存のグリッドを全て表示
		var gridObj = mSubscribeHistoryContainer.transform.Find("Grid");
		// Same steps as OnMoreButton, applied to the subscription grid.
		var grid = gridObj.GetComponent<UIGrid>();
		var moreButton = gridObj.Find("More/MoreButton").gameObject;
		var label = gridObj.Find("Label").gameObject;
		grid.hideInactive = false;
		foreach(Transform child in grid.GetChildList()) {
			child.gameObject.SetActive(true);
		}
		grid.hideInactive = true;
		// 「もっと見る」ボタンと取得履歴なしラベルを非表示
		moreButton.SetActive(false);
		label.SetActive(false);
		// Grid&Panelを再構築してスクロール
		gridObj.GetComponent<UIGrid>().Reposition();
	}

	/// <summary>
	/// 引数のタブに置いた履歴コンテナを生成する.
	/// </summary>
	private void CreateHistoryContainer() {
		if (!isCreatedHistory) {
			// Removes a grid from an earlier build so each visit starts from a fresh clone of
			// GridBase.
			if (null != mHistoryContainer.transform.Find("Grid")) {
				Destroy(mHistoryContainer.transform.Find("Grid").gameObject);
			}

			// グリッドを複製
			var baseTransform = mHistoryContainer.transform.Find("GridBase");
			// The template is activated just for Instantiate so the clone starts active, then
			// hidden again so it never shows itself.
			baseTransform.gameObject.SetActive(true);
			var gridTransform = GameObject.Instantiate(baseTransform);
			// Assigning parent keeps the world transform, so scale and local position are set
			// explicitly afterward.
			gridTransform.parent = mHistoryContainer.transform;
			baseTransform.gameObject.SetActive(false);
			gridTransform.localScale = new Vector3(1f, 1f, 1f);
			gridTransform.localPosition = new Vector3(230f, -20f, 0f);
			gridTransform.name = "Grid";

			// 履歴項目を複製
			var itemBase = gridTransform.Find("ItemBase").gameObject;
			var moreButton = gridTransform.Find("More/MoreButton").gameObject;
			var emptyLabel = gridTransform.Find("Label");
			// i numbers the rows so their names and the display limit follow list order.
			var i = 0;
			foreach(var history in PointHistoryDao.PointHistoryList) {
				var item = GameObject.Instantiate(itemBase, gridTransform) as GameObject;
				// 名前と日付
				item.name = i.ToString("00000");
				item.transform.Find("DateLabel").GetComponent<UILabel>().text = history.Date;
				var reason = history.Name;
				item.transform.Find("ReasonLabel").GetComponent<UILabel>().text = reason;
				// 入金か出金か
				if(history.Type == TYPE_ADD) { // 入金
					if(history.Data == DATA_FREE_POINT) { // フリーポイントの場合
						// フリーポイントを表示
						item.transform.Find("PointLabel").GetComponent<UILabel>().text = string.Format(Message.ShopPlusPoint, history.FreePoint.ToString());	
					}
					else { // 有償ポイント,月額,追加有料ポイント
						// 有償ポイントと有料ポイントを表示
						item.transform.Find("PointLabel").GetComponent<UILabel>().text = string.Format(Message.ShopPlusPoint, (history.ChargePoint + history.FreePoint).ToString());	
					}
				}
				else if(history.Type == TYPE_USE) { // 出金(ポイント使用、ガチャ)
					// ポイントを表示
					item.transform.Find("PointLabel").GetComponent<UILabel>().text = string.Format(Message.ShopMinusPoint, (history.ChargePoint + history.FreePoint).ToString());	
				}
				// パネルを越えた場合は非表示
				if(i >= DISPLAY_LIMIT_COUNT) {
					item.SetActive(false);
				}
				i++;
			}

			// ITEMBASEを退避
			itemBase.transform.parent = transform;
			itemBase.SetActive(false);
			
			// グリッドを再構築
            gridTransform.GetComponent<UIGrid>().Reposition();

			// もっと見るボタンの制御
			// 取得履歴がなければ「取得履歴はありません」を表示してもっと見るボタンは非表示
			if(PointHistoryDao.PointHistoryList.Count > 0) {
				emptyLabel.gameObject.SetActive(false);
			}
			else {
				emptyLabel.GetComponent<UILabel>().text = Message.NoHistory;
				emptyLabel.gameObject.SetActive(true);
			}
			if(PointHistoryDao.PointHistoryList.Count <= DISPLAY_LIMIT_COUNT) {
				moreButton.SetActive(false);
			}
			else {
				moreButton.SetActive(true);
			}
			// Marks the grid as built; ChangeTab clears this flag again before each rebuild.
			isCreatedHistory = true;
		}
	}

	/// <summary>
	/// 引数のタブに置いたハート履歴コンテナを生成する.
	/// </summary>
	private void CreateHeartHistoryContainer() {
		if (!isCreatedHeartHistory) {
			// Heart rows follow the same build steps as the point grid, with a HeartLabel instead
			// of a PointLabel.
			if(null != mHeartHistoryContainer.transform.Find("Grid")) {
				Destroy(mHeartHistoryContainer.transform.Find("Grid").gameObject);
			}

			// グリッドを複製
			var baseTransform = mHeartHistoryContainer.transform.Find("GridBase");
			baseTransform.gameObject.SetActive(true);
			var gridTransform = GameObject.Instantiate(baseTransform);
			gridTransform.parent = mHeartHistoryContainer.transform;
			baseTransform.gameObject.SetActive(false);
			gridTransform.localScale = new Vector3(1f, 1f, 1f);
			gridTransform.localPosition = new Vector3(230f, -20f, 0f);
			gridTransform.name = "Grid";

			// 履歴項目を複製
			var itemBase = gridTransform.Find("ItemBase").gameObject;
			var moreButton = gridTransform.Find("More/MoreButton").gameObject;
			var emptyLabel = gridTransform.Find("Label");
			var i = 0;
			foreach(var history in HeartHistoryDao.HeartHistoryList) {
				var item = GameObject.Instantiate(itemBase, gridTransform) as GameObject;
				// 名前と日付
				item.name = i.ToString("00000");
				item.transform.Find("DateLabel").GetComponent<UILabel>().text = history.Date;
				var reason = history.Name;
				item.transform.Find("ReasonLabel").GetComponent<UILabel>().text = reason;
				// 入金か出金か
				if(history.Type == TYPE_ADD) { // 入金
					// ハートを表示
					item.transform.Find("HeartLabel").GetComponent<UILabel>().text = string.Format(Message.ShopPlusHeart, (history.ChargeHeart + history.FreeHeart).ToString());	
				}
				else if(history.Type == TYPE_USE) { // 出金(ポイント使用、ガチャ)
					// ハートを表示
					item.transform.Find("HeartLabel").GetComponent<UILabel>().text = string.Format(Message.ShopMinusHeart, (history.ChargeHeart + history.FreeHeart).ToString());	
				}
				// パネルを越えた場合は非表示
				if(i >= DISPLAY_LIMIT_COUNT) {
					item.SetActive(false);
				}
				i++;
			}

			// ITEMBASEを退避
			itemBase.transform.parent = transform;
			itemBase.SetActive(false);
			
			// グリッドを再構築
			gridTransform.GetComponent<UIGrid>().Reposition();

			// もっと見るボタンの制御
			// 取得履歴がなければ「取得履歴はありません」を表示してもっと見るボタンは非表示
			if(HeartHistoryDao.HeartHistoryList.Count > 0) {
				emptyLabel.gameObject.SetActive(false);
			}
			else {
				emptyLabel.GetComponent<UILabel>().text = Message.NoHistory;
				emptyLabel.gameObject.SetActive(true);
			}
			if(HeartHistoryDao.HeartHistoryList.Count <= DISPLAY_LIMIT_COUNT) {
				moreButton.SetActive(false);
			}
			else {
				moreButton.SetActive(true);
			}
			isCreatedHeartHistory = true;
		}
	}
	
	/// <summary>
	/// 引数のタブに置いた無制限チケット履歴コンテナを生成する.
	/// </summary>
	private void CreateUnlimitedTicketHistoryContainer() {
		if (!isCreatedUnlimitedTicketHistory) {
			if(null != mUnlimitedTicketHistoryContainer.transform.Find("Grid")) {
				Destroy(mUnlimitedTicketHistoryContainer.transform.Find("Grid").gameObject);
			}
			
			// グリッドを複製
			var baseTransform = mUnlimitedTicketHistoryContainer.transform.Find("GridBase");
			baseTransform.gameObject.SetActive(true);
			var gridTransform = GameObject.Instantiate(baseTransform);
			gridTransform.parent = mUnlimitedTicketHistoryContainer.transform;
			baseTransform.gameObject.SetActive(false);
			gridTransform.localScale = new Vector3(1f, 1f, 1f);
			gridTransform.localPosition = new Vector3(230f, -20f, 0f);
			gridTransform.name = "Grid";
			
			// 履歴項目を複製
			var itemBase = gridTransform.Find("ItemBase").gameObject;
			var moreButton = gridTransform.Find("More/MoreButton").gameObject;
			var emptyLabel = gridTransform.Find("Label");
			var i = 0;
			foreach(var history in UnlimitedTicketHistoryDao.UnlimitedTicketHistoryList) {
				var item = GameObject.Instantiate(itemBase, gridTransform) as GameObject;
				// 名前と日付
				item.name = i.ToString("00000");
				// Purchase and free rows fill the same three labels from UseDate, Name and
				// LimitTime.
				switch (history.Type)
				{
				case (int)UnlimitedTicketType.Purchase: //購入
					item.transform.Find("DateLabel").GetComponent<UILabel>().text = history.UseDate;
					item.transform.Find("NameLabel").GetComponent<UILabel>().text = history.Name;
					// D2 pads the value to two digits and ":00" is appended, so 5 becomes "05:00".
					item.transform.Find("TimeLabel").GetComponent<UILabel>().text = string.Format("{0:D2}:00", history.LimitTime);
					break;
				case (int)UnlimitedTicketType.Free:	//無料配布
					item.transform.Find("DateLabel").GetComponent<UILabel>().text = history.UseDate;
					item.transform.Find("NameLabel").GetComponent<UILabel>().text = history.Name;
					item.transform.Find("TimeLabel").GetComponent<UILabel>().text = string.Format("{0:D2}:00", history.LimitTime);
					break;
				}
				
				// パネルを越えた場合は非表示
				if(i >= DISPLAY_LIMIT_COUNT) {
					item.SetActive(false);
				}
				i++;
			}
			
			// ITEMBASEを退避
			itemBase.transform.parent = transform;
			itemBase.SetActive(false);
			
			// グリッドを再構築
			gridTransform.GetComponent<UIGrid>().Reposition();
			
			// もっと見るボタンの制御
			// 取得履歴がなければ「取得履歴はありません」を表示してもっと見るボタンは非表示
			if(UnlimitedTicketHistoryDao.UnlimitedTicketHistoryList.Count > 0) {
				emptyLabel.gameObject.SetActive(false);
			}
			else {
				emptyLabel.GetComponent<UILabel>().text = Message.NoHistory;
				emptyLabel.gameObject.SetActive(true);
			}
			if(UnlimitedTicketHistoryDao.UnlimitedTicketHistoryList.Count <= DISPLAY_LIMIT_COUNT) {
				moreButton.SetActive(false);
			}
			else {
				moreButton.SetActive(true);
			}
			isCreatedUnlimitedTicketHistory = true;
		}
	}
	
	/// <summary>
	/// 引数のタブに置いたサブスク履歴コンテナを生成する.
	/// </summary>
	private void CreateSubscribeHistoryContainer() {
		if (!isCreatedSubscribeHistory) {
			// Subscription rows follow the same build steps as the other grids.
			if (null != mSubscribeHistoryContainer.transform.Find("Grid")) {
					Destroy(mSubscribeHistoryContainer.transform.Find("Grid").gameObject);
			}

			// グリッドを複製
			var baseTransform = mSubscribeHistoryContainer.transform.Find("GridBase");
			baseTransform.gameObject.SetActive(true);
			var gridTransform = GameObject.Instantiate(baseTransform);
			gridTransform.parent = mSubscribeHistoryContainer.transform;
			baseTransform.gameObject.SetActive(false);
			gridTransform.localScale = new Vector3(1f, 1f, 1f);
			gridTransform.localPosition = new Vector3(230f, -20f, 0f);
			gridTransform.name = "Grid";

			// 履歴項目を複製
			var itemBase = gridTransform.Find("ItemBase").gameObject;
			var moreButton = gridTransform.Find("More/MoreButton").gameObject;
			var emptyLabel = gridTransform.Find("Label");
			var i = 0;
			foreach(var history in SubscribeHistoryDao.SubscribeHistoryList) {
				var item = GameObject.Instantiate(itemBase, gridTransform) as GameObject;
				// 名前と日付
				item.name = i.ToString("00000");
				item.transform.Find("DateLabel").GetComponent<UILabel>().text = history.Date;
				// The reason label shows the plan name and the amount label shows the entry's
				// Name.
				var reason = history.PlanName;
				item.transform.Find("ReasonLabel").GetComponent<UILabel>().text = reason;
				
				// 購入プラン
				item.transform.Find("PointLabel").GetComponent<UILabel>().text = history.Name;
				
				// パネルを越えた場合は非表示
				if(i >= DISPLAY_LIMIT_COUNT) {
					item.SetActive(false);
				}
				i++;
			}

			// ITEMBASEを退避
			itemBase.transform.parent = transform;
			itemBase.SetActive(false);
			
			// グリッドを再構築
			gridTransform.GetComponent<UIGrid>().Reposition();

			// もっと見るボタンの制御
			// 取得履歴がなければ「取得履歴はありません」を表示してもっと見るボタンは非表示
			if(SubscribeHistoryDao.SubscribeHistoryList.Count > 0) {
				emptyLabel.gameObject.SetActive(false);
			}
			else {
				emptyLabel.GetComponent<UILabel>().text = Message.NoHistory;
				emptyLabel.gameObject.SetActive(true);
			}
			if(SubscribeHistoryDao.SubscribeHistoryList.Count <= DISPLAY_LIMIT_COUNT) {
				moreButton.SetActive(false);
			}
			else {
				moreButton.SetActive(true);
			}
			isCreatedSubscribeHistory = true;
		}
	}
	
	/// <summary>
	/// タブのイベント設定.
	/// </summary>
	private void SetTabEvent() {
		// 購入履歴
		EventDelegate pointDelegate = new EventDelegate(this, "OnHistoryButton");
		// EventDelegate finds the method by its string name. ShowTask calls SetTabEvent once; each
		// further call would add another delegate to every tab.
		mPointTabEvent.onClick.Add (pointDelegate);
		
		// ハート履歴
		EventDelegate heartDelegate = new EventDelegate(this, "OnHeartHistoryButton");
		mHeartTabEvent.onClick.Add (heartDelegate);
		
		// サブスク履歴
		EventDelegate subscribeDelegate = new EventDelegate(this, "OnSubscribeHistoryButton");
		mSubscribeTabEvent.onClick.Add (subscribeDelegate);
		
		// 無制限チケット履歴
		EventDelegate unlimitedTicketDelegate = new EventDelegate(this, "OnUnlimitedTicketHistoryButton");
		mUnlimitedTicketTabEvent.onClick.Add (unlimitedTicketDelegate);
	}

	private void SetChangeTab(MAIN_TAB changeTab)
	{
		// Restyles both header tabs for the chosen main tab: the chosen one gets the "on" sprite
		// and white text, the other gets the "off" sprite and tinted text.
		var shopTabContainer = changeShopHistoryTab.Find("ShopTab");
		var historyTabContainer = changeShopHistoryTab.Find("HistoryTab");
		
		var shopTabLabel = shopTabContainer.Find("Label");
		shopTabLabel.GetComponent<UILabel>().text = "ショップ";
		var historyTabLabel = historyTabContainer.Find("Label");
		historyTabLabel.GetComponent<UILabel>().text = "履歴";
		
		// Both tab backgrounds take the same tint, so only the sprite name and the text and icon
		// colors mark which tab is selected.
		Color mCurrentPinkColor = GetColor("#CE5296FF");
		Color mWhite = GetColor("#FFFFFF");
		shopTabContainer.GetComponent<UISprite>().color = mCurrentPinkColor;
		historyTabContainer.GetComponent<UISprite>().color = mCurrentPinkColor;
		
		if(changeTab == MAIN_TAB.SHOP)
		{
			shopTabContainer.GetComponent<UISprite>().spriteName ="tab_rank_on1";
			historyTabContainer.GetComponent<UISprite>().spriteName ="tab_rank_off2";
			
			shopTabLabel.GetComponent<UILabel>().color = mWhite;
			shopTabLabel.GetComponent<UILabel>().effectColor = mWhite;
			historyTabLabel.GetComponent<UILabel>().color = mCurrentPinkColor;
			historyTabLabel.GetComponent<UILabel>().effectColor = mCurrentPinkColor;
			
			var shopIcon = shopTabContainer.Find("Icon");
			shopIcon.GetComponent<UISprite>().color = mWhite;
			var historyIcon = historyTabContainer.Find("Icon");
			historyIcon.GetComponent<UISprite>().spriteName = "ic_history_off";	
		}
		else if(changeTab == MAIN_TAB.HISTORY)
		{
			shopTabContainer.GetComponent<UISprite>().spriteName ="tab_rank_off1";
			historyTabContainer.GetComponent<UISprite>().spriteName ="tab_rank_on2";
			
			shopTabLabel.GetComponent<UILabel>().color = mCurrentPinkColor;
			shopTabLabel.GetComponent<UILabel>().effectColor = mCurrentPinkColor;
			historyTabLabel.GetComponent<UILabel>().color = mWhite;
			historyTabLabel.GetComponent<UILabel>().effectColor = mWhite;
			
			var shopIcon = shopTabContainer.Find("Icon");
			shopIcon.GetComponent<UISprite>().color =  mCurrentPinkColor;
			var historyIcon = historyTabContainer.Find("Icon");
			// In history mode the history icon is swapped to a different sprite, and the shop icon
			// is only tinted.
			historyIcon.GetComponent<UISprite>().spriteName = "info_icon_history";	
		}
	}
	
	/// <summary>
	/// Converts an HTML-style color string into a Color with ColorUtility.TryParseHtmlString.
	/// </summary>
	private UnityEngine.Color GetColor (string colorCode)
	{
	    Color col;
	    ColorUtility.TryParseHtmlString(colorCode, out col);
	    return col;
	}
	
	/// <summary>
	/// Only ShopTab gets a click delegate here, and it calls OnShopButton.
	/// </summary>
	private void SetChangeTabEvent()
	{
		/*ショップ*/
		UIEventTrigger shopTab = changeShopHistoryTab.Find("ShopTab").GetComponent<UIEventTrigger>();
		EventDelegate shopDelegate = new EventDelegate(this, "OnShopButton");
		shopTab.onClick.Add (shopDelegate);
	}
	
	/// <summary>
	/// 表示処理.
	/// </summary>
	/// <returns>The task.</returns>
	private IEnumerator ShowTask() {
		// タブのイベント設定
		SetTabEvent();
		// The loads below run one after another; each yield waits for the previous coroutine to
		// finish.
		SetChangeTabEvent();

		yield return StartCoroutine(GetPointList());
		yield return StartCoroutine(GetHeartList());
		yield return StartCoroutine(GetUnlimitedTicketList());
		yield return StartCoroutine(GetSubscribeList());
		// Store products are requested after all four histories have loaded.
		yield return StartCoroutine(GetStoreInfo());
		// The menu opens only after every load has finished.
		ShowHistoryMenu();
	}
	
	/// <summary>
	/// 履歴ポップアップ表示
	/// </summary>
	private void ShowHistoryMenu() {	
		// ショップメニュー
		var menuWidget = mShopMenu.GetComponent<UIWidget>();
		var menuTween = mShopMenu.GetComponent<TweenAlpha>();
		menuWidget.alpha = 0f;
		menuTween.enabled = true;	
		mShopMenu.gameObject.SetActive(true);	
		
		// The saved tab defaults to HISTORY when no value is stored under HISTORY_POPUP_TAB.
		var tab = SessionData.Get<TAB>(SessionDataKey.HISTORY_POPUP_TAB, TAB.HISTORY);
		if (tab == TAB.HISTORY)
		{
			// The bar is placed directly on the saved tab, because the first ChangeTab fades in
			// the container without sliding the bar.
			mTabBar.localPosition = mTabTweenPositionHistory;	
		}
		else if (tab == TAB.HEART_HISTORY) {
			mTabBar.localPosition = mTabTweenPositionHeartHistory;	
		}
		else if (tab == TAB.UNLIMITED_HISTORY) {
			mTabBar.localPosition = mTabTweenPositionUnlimitedTicketHistory;	
		}
		else if (tab == TAB.SUBSCRIBE_HISTORY) {
			mTabBar.localPosition = mTabTweenPositionSubscribeHistory;	
		}
		StartCoroutine(ChangeTab(tab));	
	}

	/// <summary>
	/// タブを切り替える.
	/// </summary>
	private IEnumerator ChangeTab(TAB nextTab) {
		// 切替中なら何もしない
		if(isChanging) {
			yield break;
		}
		// 初回表示でなければ自タブの場合何もしない
		if(!isFirst && mNowTab == nextTab) {
			yield break;
		}
	
		// Set before the first yield, so a second tap during the data load is ignored.
		isChanging = true;
		
		// 次に表示するタブのデータを用意する
		GameObject nextContainer = null;
		Vector3 nextTabPosition = Vector3.zero;
		
		if(nextTab == TAB.HISTORY) {
			nextContainer = mHistoryContainer;
			nextTabPosition = mTabTweenPositionHistory;

			// Every switch reloads that tab's history from the server before the grid is rebuilt.
			yield return StartCoroutine(GetPointList());
			// Clearing the flag forces the Create method to rebuild instead of keeping the old
			// grid.
			isCreatedHistory = false;
			CreateHistoryContainer();
			mHistoryTabTween.PlayForward();
		}
		else if(nextTab == TAB.HEART_HISTORY) {
			nextContainer = mHeartHistoryContainer;
			nextTabPosition = mTabTweenPositionHeartHistory;

			yield return StartCoroutine(GetHeartList());
			isCreatedHeartHistory = false;
			CreateHeartHistoryContainer();
			mHeartHistoryTabTween.PlayForward();
		}
		else if(nextTab == TAB.UNLIMITED_HISTORY) {
			nextContainer = mUnlimitedTicketHistoryContainer;
			nextTabPosition = mTabTweenPositionUnlimitedTicketHistory;
			
			yield return StartCoroutine(GetUnlimitedTicketList());
			isCreatedUnlimitedTicketHistory = false;
			CreateUnlimitedTicketHistoryContainer();
			mUnlimitedTicketHistoryTabTween.PlayForward();
		}
		else if(nextTab == TAB.SUBSCRIBE_HISTORY) {
			nextContainer = mSubscribeHistoryContainer;
			nextTabPosition = mTabTweenPositionSubscribeHistory;

			yield return StartCoroutine(GetSubscribeList());
			isCreatedSubscribeHistory = false;
			CreateSubscribeHistoryContainer();
			mSubscribeHistoryTabTween.PlayForward();
		}

		// The first show only fades in the chosen container over the tab bar tween's duration.
		if(isFirst) { // 初回ならタブトゥイーンして次のタブを表示
			mTabBar.localPosition = nextTabPosition;
			nextContainer.GetComponent<UIWidget>().alpha = 0f;
			nextContainer.SetActive(true);
			var visiblTween = nextContainer.GetComponent<TweenAlpha>();
			visiblTween.from = 0f;
			visiblTween.to = 1f;
			visiblTween.duration = mTabBarTween.duration;
			visiblTween.ResetToBeginning();
			visiblTween.PlayForward(); // インスタンスは各々存在
			yield return new WaitForSeconds(visiblTween.duration);
		}
		else { // 初回以外ならタブとコンテナの切替
			// タブトゥイーンしてから表示物切替
			mTabBarTween.from = mTabBar.localPosition;
			mTabBarTween.to = nextTabPosition;
			mTabBarTween.ResetToBeginning();
			mTabBarTween.PlayForward();
			// 現在のコンテナ
			GameObject nowContainer = null;
			if(mNowTab == TAB.HISTORY) {
				nowContainer = mHistoryContainer;
				mHistoryTabTween.PlayReverse();
			}
			else if(mNowTab == TAB.HEART_HISTORY) {
				nowContainer = mHeartHistoryContainer;
				mHeartHistoryTabTween.PlayReverse();
			}
			else if(mNowTab == TAB.UNLIMITED_HISTORY) {
				nowContainer = mUnlimitedTicketHistoryContainer;
				mUnlimitedTicketHistoryTabTween.PlayReverse();
			}
			else if(mNowTab == TAB.SUBSCRIBE_HISTORY) {
				nowContainer = mSubscribeHistoryContainer;
				mSubscribeHistoryTabTween.PlayReverse();
			}
			
			// 非表示トゥイーン
			var invisiblTween = nowContainer.GetComponent<TweenAlpha>();
			invisiblTween.from = 1f;
			invisiblTween.to = 0f;
			// Fade-out takes half the bar duration and fade-in the full duration. For example, 0.4
			// s gives a 0.2 s fade-out followed by a 0.4 s fade-in, 0.6 s in total.
			invisiblTween.duration = mTabBarTween.duration / 2f;
			invisiblTween.ResetToBeginning();
			invisiblTween.PlayForward(); // インスタンスは各々存在
			yield return new WaitForSeconds(invisiblTween.duration);
			
			// 今表示中のものを隠す
			nowContainer.SetActive(false);
			
			// スクロールエリアの位置も元に戻す
			// スプリングの効いたスクロールを止める
			mScrollView.DisableSpring();
			mScroll.localPosition = new Vector3(mScroll.localPosition.x, 0f, mScroll.localPosition.z);
			mScrollPanel.clipOffset = Vector2.zero;
			
			// 次に表示するコンテナをトゥイーン付きで表示
			nextContainer.GetComponent<UIWidget>().alpha = 0f;
			nextContainer.SetActive(true);
			var visiblTween = nextContainer.GetComponent<TweenAlpha>();
			visiblTween.from = 0f;
			visiblTween.to = 1f;
			visiblTween.duration = mTabBarTween.duration;
			visiblTween.ResetToBeginning();
			visiblTween.PlayForward(); // インスタンスは各々存在
			yield return new WaitForSeconds(visiblTween.duration);
		}
	
		// 切替のヘッダー処理
		mNowTab = nextTab;

		isChanging = false;
		isFirst = false;
	}
	
	/// <summary>
	/// 履歴を取得する.
	/// </summary>
	private IEnumerator GetPointList() {
		// Each Get...List method waits on the DAO's Using coroutine; the static lists read by the
		// Create methods come from it.
		yield return StartCoroutine(PointHistoryDao.Using(null));
	}

	/// <summary>
	/// ハート履歴を取得する.
	/// </summary>
	private IEnumerator GetHeartList() {
		yield return StartCoroutine(HeartHistoryDao.Using(null));
	}
	
	/// <summary>
	/// 無制限チケット履歴を取得する.
	/// </summary>
	private IEnumerator GetUnlimitedTicketList() {
		yield return StartCoroutine(UnlimitedTicketHistoryDao.Using(null));
	}
	
	/// <summary>
	/// サブスク履歴を取得する.
	/// </summary>
	private IEnumerator GetSubscribeList() {
		yield return StartCoroutine(SubscribeHistoryDao.Using(null));
	}

	/// <summary>
	/// ストアの商品情報を取得する.
	/// </summary>
	/// <returns>The store info.</returns>
	private IEnumerator GetStoreInfo() {
		// Collects product_id values from the point and heart item lists; each element is cast to
		// a dictionary, so an element of another type throws.
		IList itemList = new List<string>();
		if(mPointItemList != null) {
			foreach(Dictionary<string, object> itemMap in mPointItemList) {
				itemList.Add(itemMap["product_id"]);
			}
		}
		if(mHeartItemList != null) {
			foreach(Dictionary<string, object> itemMap in mHeartItemList) {
				itemList.Add(itemMap["product_id"]);
			}
		}
		                 
		yield return StartCoroutine(
			VCPurchase.Instance.GetProducts(
				itemList,
				true,
				(int pluginResult, Dictionary<string, object> products) => {
					// mProductMap is replaced only when the plugin result is -1; any other result
					// leaves the previous map, which starts empty.
					if(pluginResult == -1) {
						mProductMap = products;
					}
				}
			)
		);
	}
	
	/// <summary>
	/// はじめてガイドへ
	/// </summary>
	public void OnBeginnerHelp() {
		if(mBeginerHelpUrl.Length <= 0) {
			// Web表示不能
			return;
		}
		// Loads the web view popup prefab from Resources, shows it through CommonPopupManager and
		// hands it the guide URL.
		var view = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
		var webView = view.GetComponent<WebViewPopup>();
		webView.SetUrl(mBeginerHelpUrl);
	}
	
	/// <summary>
	/// ショップタブのOnClickからコールされる.
	/// </summary>
	public void OnShopButton() {
		// Saves POINT as the shop tab in SessionData under SHOP_POPUP_TAB before switching to the
		// shop view.
		SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.POINT);
		
		// History views are hidden before the shop views are looked up and shown, and the header
		// tabs are restyled in between.
		mScroll.gameObject.SetActive (false);
		mHistoryTabBar.gameObject.SetActive(false);
		
		SetChangeTab(MAIN_TAB.SHOP);
		
		this.mShopScroll = transform.Find("ShopMenu/ShopScroll");
		this.mShopTabBar = transform.Find("ShopMenu/TabPanel/ShopTab");
		
		this.mShopScroll.gameObject.SetActive (true);
		this.mShopTabBar.gameObject.SetActive (true);
	}
	
	/// <summary>
	/// Returns the stored price for a product. An unknown id gives ShopPriceNo. An entry that is
	/// not a dictionary, has no "price" key, or holds a non-string price throws inside the try and
	/// gives ShopPriceExc.
	/// </summary>
	private string GetPrice(string productId) {
		if(mProductMap != null && mProductMap.ContainsKey(productId)) {
			try {
				var productMap = mProductMap[productId] as Dictionary<string, object>;
				return (string)productMap["price"];
			}
			catch(Exception) {
				return Message.ShopPriceExc;
			}
		}
		return Message.ShopPriceNo;
	}

	//切り替えるタブ
	public enum MAIN_TAB {
		SHOP, //ショップ
		HISTORY //履歴
	}
	/// <summary>
	/// SUBSCRIBE_HISTORY, the first member, is mNowTab's value before any switch; TAB values are
	/// stored in SessionData under HISTORY_POPUP_TAB.
	/// </summary>
	public enum TAB {
		SUBSCRIBE_HISTORY, // サブスク
		HISTORY, // ポイント履歴
		HEART_HISTORY, // ハートタブ
		UNLIMITED_HISTORY, // 無制限チケット履歴
	}
}
