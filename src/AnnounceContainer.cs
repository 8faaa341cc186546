/*
 * Runs a looping, auto-advancing carousel of announcement banners with page dots, and routes
 * banner taps to scene loads, popups or links by action type. setBanner must run first: it finds
 * the grids and templates, creates one banner and dot per entry for the given layout, and lights
 * the first dot. After that, Update moves the grid by hand while a drag is active, or advances one
 * cell every 5.5 seconds through a TweenPosition. It also recycles banners from one edge to the
 * other so the strip never ends. OnPressBanner and OnReleaseBanner switch between banner dragging
 * and the parent scroll view's dragging, and keep the parent view in a field while it is detached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using SolteDor;

public class AnnounceContainer : IHomeBanner{
	// ===== HOMEバナーの幅(ゲームを起動中は固定値) =====
	private const float BANNER_CELL = 420f;
	
	// ===== ホームバナーの表示間隔(5.5秒間) =====
	private const float BANNER_SCROLL_INTERVAL = 5.5f;
	
	// ===== バナーのベースオブジェクト =====
	private GameObject mBannerBase;
	
	// ===== ドットのベースオブジェクト =====
	private GameObject mDotBase;
	
	// ===== バナーの親オブジェクト =====
	private Transform mBannerGrid;

	// ===== ドットの親オブジェクト =====
	private Transform mDotGrid;
	
	// ===== バナー移動用TweenPostion =====
	private TweenPosition mBannerTween;
	
	// ===== 現在のバナーIndex =====
	private int mNowIndex = 0;
	
	// ===== バナー数(ドット数) =====
	private int mBannerDotNum = 0;
	
	// ===== HOMEバナーTween切り替えタイマー =====
	private float mBannerTweenTimer;
	
	// ===== バナー管理用リスト =====
	private List<GameObject> mBannerList;
	
	// ===== 親オブジェクトのUIScrollView =====
	private UIScrollView mParentScrollView;
	
	// ===== スクロール判定をチェック中 =====
	private bool mIsCheckScroll = false;
		
	// ===== 累計移動量 =====
	private float mTotalX;
	
	// ===== 累計移動量(Y) =====
	private float mTotalY;
	
	// ===== バナーのドラッグ判定 =====
	private bool mIsDrag;
	
	// ===== 前回のマウス位置 =====
	private float mBeforeX;
	
	// ===== 前回のマウス位置(Y) =====
	private float mBeforeY;

	// ===== 前回のイベントグリッド位置 =====
	private float mPrevGridPosX = 0;

	// ===== スクリーンレート =====
	private float mScreenRate = 1f;

	void Start(){
	}

	void Update () {

		// ===== 移動量を計算(X) =====
		float moveX = (Input.mousePosition.x - mBeforeX) * mScreenRate;
		mBeforeX = Input.mousePosition.x;
		mTotalX += moveX;
				
		// A new press stays undecided until 10 units of movement pile up on one axis. Horizontal
		// movement keeps the drag on the banners. Vertical movement releases it to the parent
		// scroll. While the press is undecided, the method returns early and the grid does not
		// move.
		if(mIsCheckScroll == true){
			// ===== 移動量を計算(Y) =====
			float moveY = (Input.mousePosition.y - mBeforeY) * mScreenRate;
			mBeforeY = Input.mousePosition.y;
			mTotalY += moveY;
			if(Mathf.Abs(mTotalX) >= 10){
				mIsCheckScroll = false;
			}else{
				if(Mathf.Abs(mTotalY) >= 10){
					// ===== スクロールの動作だと見なす =====
					OnReleaseBanner();
				}
				return;
			}
		}

		// A single banner never scrolls, auto-advances or wraps.
		if(mBannerDotNum > 1) {
			if(mIsDrag){
				mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x + moveX,mBannerGrid.localPosition.y,mBannerGrid.localPosition.z);
			}else {
				mBannerTweenTimer += Time.deltaTime;
				if(mBannerTweenTimer > BANNER_SCROLL_INTERVAL){
					mBannerTweenTimer = 0;
					ShowNextBanner();
				}
			}

			float rightBannerGridPosX = mBannerGrid.localPosition.x;
			// The grid is shifted back only when it did not move since the previous frame, so a
			// running tween or drag is not disturbed. 210000 is 500 cells of 420. mNowIndex
			// changes by a multiple of the list count, so the dot UnsignedMod picks stays the same
			// whenever that count is a multiple of mBannerDotNum.
			if (mPrevGridPosX == rightBannerGridPosX) {
				if (rightBannerGridPosX > 210000) {
					mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x - 210000, 0f, 0f);
					mNowIndex += mBannerList.Count * 500;
				}
				else if (rightBannerGridPosX < -210000) {
					mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x + 210000, 0f, 0f);
					mNowIndex -= mBannerList.Count * 500;
				}
			}

			mPrevGridPosX = rightBannerGridPosX;

			// Any banner more than half the strip's width from the view centre is moved one full
			// width to the other side. For example, with 3 banners the width is 1260, so a banner
			// at 840 with the grid at 0 goes past 630 and moves to -420.
			float width = BANNER_CELL * mBannerList.Count;
			foreach(GameObject bunnerItem in mBannerList) {
				float itemPosx = bunnerItem.transform.localPosition.x + rightBannerGridPosX;
				if (itemPosx > 0.5f * width) {
					bunnerItem.transform.localPosition = new Vector3(bunnerItem.transform.localPosition.x - width, 0f, 0f);
				}
				else if (itemPosx < -0.5f * width) {
					bunnerItem.transform.localPosition = new Vector3(bunnerItem.transform.localPosition.x + width, 0f, 0f);
				}
			}
		}
	}

	/** HOMEバナー最初のTween */
	private void ShowFirstBanner(){
		if(mBannerDotNum <= 0){
			return;
		}
		// Only the dot for the starting index fades in; the grid itself does not move.
		TweenColor tweenColor = GetDotGridTween(mNowIndex);
		tweenColor.ResetToBeginning();
		tweenColor.PlayForward();
	}
	
	/** HOMEバナー移動処理 */
	private void ShowNextBanner(){
		if (mBannerDotNum <= 0) {
			return;
		}

		// The cell currently shown, plus one. A grid at -900 gives floor(2.14)+1 = 3, so the tween
		// goes to -1260.
		int barnerIndex = (int)Mathf.Floor(-1f * mBannerGrid.localPosition.x / BANNER_CELL) + 1;
		PlayBannerMoveAnimation(barnerIndex,0.5f);
	}
	
	/** HOMEバナーをレポジション */
	private void RepositionBanner(){
		if (mBannerDotNum <= 0) {
			return;
		}
		
		// ===== 移動量から現在のバナーを判定 =====
		float centerRate = 0.1f;
		float nowMousePos = Input.mousePosition.x;
		if(mBeforeX > nowMousePos){
			centerRate = 0.9f;
		}
		int barnerIndex =  (int)Mathf.Floor(centerRate - (mBannerGrid.localPosition.x / BANNER_CELL));
		PlayBannerMoveAnimation(barnerIndex,0.2f);
	}

	private void PlayBannerMoveAnimation(int nextIndex, float animDuration) {
		// Cell n sits at x = -420·n, so a higher index moves the grid further left.
		int cellWidth =  nextIndex * -(int)BANNER_CELL;

		mBannerTween.duration = animDuration;
		mBannerTween.from = mBannerGrid.localPosition;
		mBannerTween.to = new Vector3(cellWidth,mBannerGrid.localPosition.y,mBannerGrid.localPosition.z);
		
		// ==== TweenPositionからトータルスクロール位置をセット =====
		mBannerTween.ResetToBeginning();
		mBannerTween.PlayForward();
		
		// ===== ドットを切り替え =====
		TweenColor tweenColor = GetDotGridTween(mNowIndex);
		TweenColor nextTweenColor = GetDotGridTween(nextIndex);
		if(tweenColor != nextTweenColor){
			tweenColor.PlayReverse();
			nextTweenColor.ResetToBeginning();
			nextTweenColor.PlayForward();
		}

		mNowIndex = nextIndex;
	}
	
	/** ドットをアニメーションさせるTweenColorを取得 */
	private TweenColor GetDotGridTween(int index){
		// Dots are found by name, and CreateBanner names each dot after its index, so the index is
		// first folded into 0..mBannerDotNum-1.
		int dotIndex = UnsignedMod(index, mBannerDotNum);
		return mDotGrid.Find(dotIndex.ToString()).GetComponent<TweenColor>();
	}

	/** 負の値対応の剰余 */
	private int UnsignedMod(int a, int b) {
		// Floor division keeps the result non-negative for a negative a. For example, a = -1 and b
		// = 3 gives floor(-0.33) = -1, so -1 + 3 = 2.
		return a - (int)Mathf.Floor((float)a / (float)b) * b;
	}
	
	/** バナーを生成 */
	private GameObject CreateBanner(int index, MAnnounceBannerDto bannerDto, bool createDotFlag){		
		GameObject bunnerObject = GameObject.Instantiate(mBannerBase, mBannerGrid);
		// The banner object's name is set to its index.
		bunnerObject.name = index.ToString();
		
		//ボタンアクションクリック処理の委任
		EventDelegate delegateItem = new EventDelegate(this, "OnTapBanner");
		// The parameters are filled by position, so their order must match OnTapBanner's
		// signature: action type, action data, A/B test id, image name.
		delegateItem.parameters[0].value = bannerDto.ActionType;
		delegateItem.parameters[1].value = bannerDto.ActionData;
		delegateItem.parameters[2].value = bannerDto.AbtestId;
		delegateItem.parameters[3].value = bannerDto.ImgFileNameForCount;
		UIEventTrigger trigger = bunnerObject.GetComponent<UIEventTrigger>();
		trigger.onClick.Add(delegateItem);

		//ドラッグ中処理の委任
		EventDelegate delegatePress = new EventDelegate(this, "OnPressBanner");
		trigger.onPress.Add(delegatePress);
		
		//ドラッグ終了処理の委任
		EventDelegate delegateRelease = new EventDelegate(this, "OnReleaseBanner");
		trigger.onRelease.Add(delegateRelease);
		
		//背景のドットを生成
		if(createDotFlag){
			// Only a real banner gets a dot. The extra banners built for the two-banner case pass
			// false, so the dot count stays equal to the number of real banners.
			GameObject dotObject = GameObject.Instantiate(mDotBase, mDotGrid);
			dotObject.name = index.ToString();
		}
		
		//バナーURLをもとに画像を取得&表示する
		StartCoroutine(CommonWebRequest.Texture(bannerDto.ImgUrl, (Texture2D texture) => {
			// ===== ローディング非表示 =====
			bunnerObject.transform.Find("Loading").gameObject.SetActive(false);
			// ===== テクスチャーを登録 =====
			bunnerObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
			// ===== アニメーション表示 =====
			bunnerObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
		}));

		var item = bunnerObject.AddComponent<HomeLayoutBannerItem>();
		item.Init(bannerDto, this, HomeSceneController.E_HomeLayoutType.bannerLayoutType);

		return bunnerObject;
	}

	/** バナークリック時 */
	public void OnTapBanner(int action_type, string action_data, int abtest_id, string img_name){
		// UIEventTrigger.current identifies the banner that was clicked, and its
		// HomeLayoutBannerItem is passed along.
		HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());

		// An A/B test id of 0 means the tap is not logged.
		if (abtest_id != 0) {
			SendTabBannerInfo(abtest_id,img_name);
		}
		switch(action_type) {
			case 1:
				// For type 1, action_data names a scene. "TitleListScene" opens SearchTop, and a
				// name not listed here does nothing.
				if (null == action_data)
					break;
				switch(action_data) {
					case "HomeScene":
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
						break;
					case "MyPageScene":
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyPageScene));
						break;
					case "BookshelfScene":
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.BookshelfScene));
						break;
					case "TitleListScene":
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
						break;
					case "VoteHomeScene":
						//投票トップ用のパラメタを消去
						SessionData.Delete(SessionDataKey.VOTE_ID);
						SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
						//投票トップ用のパラメタをセット
						SessionData.Set<int>(SessionDataKey.VOTE_ID, (int)HomeDao.MVoteEventDto.MVoteId);
						SessionData.Set<string>(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
						break;
					case "VoteOfficeScene":
						//投票事務局用のパラメタを消去
						SessionData.Delete(SessionDataKey.VOTE_ID);
						SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
						//投票事務局用のパラメタをセット
						SessionData.Set<int>(SessionDataKey.VOTE_ID, (int)HomeDao.MVoteEventDto.MVoteId);
						SessionData.Set<string>(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteOfficeScene));
						break;
					case "VoteRankingScene":
						//投票ランキング用のパラメタを消去
						SessionData.Delete(SessionDataKey.VOTE_ID);
						SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
						//投票ランキング用のパラメタをセット
						SessionData.Set<int>(SessionDataKey.VOTE_ID, (int)HomeDao.MVoteEventDto.MVoteId);
						SessionData.Set<string>(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteRankingScene));
						break;
					case "MyRoomScene":
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
						break;
					case "GachaEventListScene":
						SessionData.Set<GachaEventListSceneController.TAB>(SessionDataKey.GACHA_EVENT_LIST_SCENE_DISPLAY_TAB, GachaEventListSceneController.TAB.ACTIVE);
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventListScene));
						break;
				}
				break;
			case 2:
				//章ID
				SessionData.Set<int>(SessionDataKey.STORY_CHAPTER_ID, Int32.Parse(action_data));
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
				break;
			case 3:
				//作品ID
				SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, Int32.Parse(action_data));
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
				break;
			case 4:
				GameObject storyDetailPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
				storyDetailPopup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(Int32.Parse(action_data));
				break;
			case 5:
				//外部ブラウザ
				MessagePopup.Format btnFormat = new MessagePopup.Format();
				// The URL is opened only after the user picks Yes in the confirmation popup.
				btnFormat.SetButton(Message.Yes,() => {
					CommonPopupManager.ClosePopup();
					Application.OpenURL(action_data);
				},Message.No,() => {
					CommonPopupManager.ClosePopup();
				});
				CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, null, 20, btnFormat,false,false);
				break;
			case 6:
				//WebView
				GameObject webView = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
				webView.GetComponent<WebViewPopup>().SetUrl(action_data);
				break;
			case 7:
				//キャンペーン一覧ポップアップ
				GameObject campaignListPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CampaignListPopup"), (() => {

				}));
				campaignListPopup.GetComponent<CampaignListPopup>().ShowCampaignListPopup ();

				// The stored campaign timestamp is overwritten only when the latest one compares
				// greater, that is, when CompareTo returns 1.
				if (HomeDao.CampaignLatestDate != null && HomeDao.CampaignLatestDate.CompareTo (VCPermanentData.GetData ("NEW_DISPLAY_CAMPAIGN"))== 1)
				{
					//端末に保管されているキャンペーンの最終時刻を更新する
					VCPermanentData.SetData("NEW_DISPLAY_CAMPAIGN", HomeDao.CampaignLatestDate);
				}
				break;
			case 8:
				SessionData.Set<int>(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, Int32.Parse(action_data));
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
				break;
		}
	}

	/** see more UI表示 */
	public IEnumerator StartSeemoreInfoTask(Dictionary<string, object> sendDic, int type)
	{
		//もっと見るAPI問い合わせ
		yield return StartCoroutine(SeemoreInfoDao.Using(sendDic));

		// The popup is built only after the API coroutine above has finished. Type 1 reads the
		// layout's type, popup id and banners for layout_id; type 2 does nothing.
		switch (type) {
			case 1:
				IList<MHomeLayoutBannerDto> MHomeList = new List<MHomeLayoutBannerDto> ();
				int homeLayoutType = HomeDao.MHomeLayoutDao.GetDtoListLayout (Convert.ToInt32 (sendDic ["layout_id"])).HomeLayoutType;
				int popupId = HomeDao.MHomeLayoutDao.GetDtoListLayout (Convert.ToInt32 (sendDic ["layout_id"])).PopupId;
				MHomeList = HomeDao.MHomeLayoutBannerDao.GetDtoListLayout (Convert.ToInt32 (sendDic ["layout_id"]));
				GameObject seeMorePopup = CommonPopupManager.ShowPopup (Resources.Load<GameObject> ("Prefabs/Popup/SeeMorePopup"), null);
				seeMorePopup.GetComponent<SeeMorePopup> ().ShowSeeMorePopup (homeLayoutType, Convert.ToInt32 (sendDic ["layout_id"]), MHomeList, popupId);
				break;
			case 2:
				break;
		}

	}

	/** バナードラッグ時の処理 */
	public void OnPressBanner(){
		// mIsCheckScroll starts the 10-unit direction test in Update, and both totals and
		// baselines are reset for this press.
		mIsDrag = true;
		mIsCheckScroll = true;
		mTotalX = 0;
		mTotalY = 0;
		mBeforeX = Input.mousePosition.x;
		mBeforeY = Input.mousePosition.y;
		
		// The tween is disabled so it does not pull the grid while the user drags it.
		mBannerTween.enabled = false;
		
		// ===== 親のスクロールをOFFにする =====
		UIDragScrollView scrollHeader = GetComponent<UIDragScrollView>();
		// The parent scroll view is kept here, then removed from the header and from every banner,
		// so a drag moves only the banners. OnReleaseBanner puts it back.
		mParentScrollView = scrollHeader.scrollView;
		scrollHeader.scrollView = null;
		
		// ===== 親のスクロールを無効にする =====
		foreach(GameObject parentObject in mBannerList){
			UIDragScrollView scrollBanner = parentObject.GetComponent<UIDragScrollView>();
			if(scrollBanner != null){
				scrollBanner.scrollView = null;
			}
		}
	}
	
	/** HOMEバナードラッグ終了時の処理 */
	public void OnReleaseBanner(){
		mIsDrag = false;
		mIsCheckScroll = false;
		// Resetting the timer gives the user a full 5.5 seconds before the next auto-advance.
		mBannerTweenTimer = 0;

		// ===== HOMEバナーをレポジション =====
		RepositionBanner();

		// ===== 親のスクロールを再度有効にする =====
		UIDragScrollView scrollHeader = GetComponent<UIDragScrollView>();
		scrollHeader.scrollView = mParentScrollView;
		foreach(GameObject parentObject in mBannerList){
			UIDragScrollView scrollBanner = parentObject.GetComponent<UIDragScrollView>();
			if(scrollBanner != null){
				scrollBanner.scrollView = mParentScrollView;
			}
		}
	}
	
	/** レイアウトで利用するバナー画像の情報を設定 */
	public void setBanner(int home_layout_id, IList<MAnnounceBannerDto> bannerList){
		try {
			// Height : Widthの比率は保ったままなので、Heightから割り出せる。
			mScreenRate = 854f / Screen.height;
			
			mBannerGrid = transform.Find("BannerGrid");
			mBannerTween = mBannerGrid.GetComponent<TweenPosition>();
			mBannerBase = mBannerGrid.Find("BannerBase").gameObject;
			
			mDotGrid = transform.Find("DotGrid");
			mDotBase = mDotGrid.Find("DotBase").gameObject;
			
			IList<MAnnounceBannerDto> AnnounceBannerDtoList = bannerList;
			if(AnnounceBannerDtoList == null){
				Debug.LogError("MAdBannerList is null");
				return;
			}
			// This first count covers every entry, including those for other layouts. It is
			// replaced by this layout's banner count (the dots, not the ghosts) further down.
			mBannerDotNum = AnnounceBannerDtoList.Count;
			if(mBannerDotNum == 0){
				return;
			}
			
			//最初にバナーを生成
			mBannerList = new List<GameObject>();
			int index = 0;
			for(int i = 0;i < mBannerDotNum;i++){
				// Only entries for this layout become banners, and index counts them so banners
				// and dots are numbered 0, 1, 2 in order.
				if(AnnounceBannerDtoList[i].HomeLayoutId == home_layout_id){
					mBannerList.Add(CreateBanner(index, AnnounceBannerDtoList[i], true));
					index++;
				}
			}
			
			//バナースクロール時のゴースト用にバナーを2つ生成
			int dotNum = index;
			index = 0;
			// With exactly two banners, copies without dots are added so the recycling loop in
			// Update has more cells to move around.
			if(dotNum == 2){
				for(int i = 0;i < mBannerDotNum;i++){
					if(AnnounceBannerDtoList[i].HomeLayoutId == home_layout_id) {
						mBannerList.Add(CreateBanner(index+2, AnnounceBannerDtoList[i], false));
					}
				}
			}

			//セーフエリア対応
			var uiWidget = transform.GetComponent<UIWidget>();
			// The widget's left and right edges are pinned to the Background widget's edges, with
			// no offset.
			uiWidget.leftAnchor.target = GameObject.Find("UIRoot/MainCamera/BackgroundPanel/Background").GetComponent<UIWidget>().transform;
			uiWidget.leftAnchor.relative = 0f;
			uiWidget.leftAnchor.absolute = 0;
			uiWidget.rightAnchor.target = GameObject.Find("UIRoot/MainCamera/BackgroundPanel/Background").GetComponent<UIWidget>().transform;
			uiWidget.rightAnchor.relative = 1f;
			uiWidget.rightAnchor.absolute = 0;
			uiWidget.ResetAnchors();
			uiWidget.UpdateAnchors();

			mBannerDotNum = dotNum;
			// The templates are moved out of the grids and hidden, so they are not shown as
			// banners or dots.
			mBannerBase.transform.parent = transform;
			mDotBase.transform.parent = transform;
			mBannerBase.SetActive(false);
			mDotBase.SetActive(false);
			ShowFirstBanner();
		}catch{
		}
	}

	//ユーザー動きの数値化（AB）
	private void SendTabBannerInfo (int abtest_id, string img_name) {
		string background = string.Empty;
		// Users with an odd UID are logged as "another" and all others as "normal".
		if (IsOddDlapUid ()) {
			// UIDが奇数
			background = string.Format(Message.TapABtestHomeAnnounceBanner, "another", abtest_id, img_name);
		} else {
			background = string.Format(Message.TapABtestHomeAnnounceBanner, "normal", abtest_id, img_name);
		}
		StartCoroutine (LogCallDao.DoLogCallPostAPI (background, LogCallDao.LOG_TYPE.ABTEST));
	}

	//UID奇数数判定(normal or another)
	private bool IsOddDlapUid()
	{	
		bool isOddUid = false;

		//UIDは暗号化されている可能性があるので、暗号を解除してから判定
		int uid = Convert.ToInt32(EncryptUtility.Decode(VCPermanentData.GetData(VCPermanentData.KEY.UID)));

		if ((uid % 2) != 0)
		{
			//uidが奇数
			isOddUid = true;
		}

		return isOddUid;
	}
}
