/*
 * Runs a horizontally looping banner carousel with one indicator dot per banner. setBanner builds
 * the banners and dots from the announcement list. After that, Update either moves the grid with
 * the pointer or, every 5.5 seconds, tweens it one 150-unit cell onward. A cell index maps to a
 * grid position as x = -index × 150 and to a dot by floored modulo, so the index can grow without
 * limit while banners are recycled to the other end of the strip. Press and release events from
 * each banner switch between dragging and auto-scrolling, and a tap acts on the banner's action
 * type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiniScrollBannerContainer : IHomeBanner
{
	private const float BANNER_CELL = 150.0f;			// バナーサイズ
	private const float BANNER_SCROLL_INTERVAL = 5.5f;	// バナーのスクロール間隔

	/// <summary>
	/// Set to 854 / Screen.height in setBanner, so pointer pixels become UI units; on a
	/// 1708-pixel-high screen one pixel moves the grid 0.5 units.
	/// </summary>
	private float mScreenRate = 1.0f;	// スクリーンの画面サイズの解像度比率

	// バナー、ドット
	private GameObject mBannerBase;
	private GameObject mDotBase;
	/// <summary>
	/// Parent of the banner objects; its local x is the scroll position, and the target for cell
	/// index n is -n × 150.
	/// </summary>
	private Transform mBannerGrid;
	private Transform mDotGrid;

	private TweenPosition mBannerTween;

	/// <summary>
	/// Logical cell index, not bounded to the banner count and possibly negative; it is only turned
	/// into a dot through UnsignedMod.
	/// </summary>
	private int mNowIndex = 0;
	/// <summary>
	/// Holds the length of the incoming list until setBanner replaces it with the number of banner
	/// objects, clones included.
	/// </summary>
	private int mBannerDotNum;

	/// <summary>
	/// Seconds since the last auto-advance or release; reset so each one waits the full interval.
	/// </summary>
	private float mBannerTweenTimer = 0;
	private List<GameObject> mBannerList;

	// 親のScrollView
	private UIScrollView mParentScrollView;

	// タッチ座標チェック系
	private bool mIsCheckScroll;
	/// <summary>
	/// Pointer travel since the press, used to decide whether a gesture is horizontal or vertical.
	/// </summary>
	private float mTotalX;
	private float mTotalY;

	// ドラッグ中かなのか
	private bool mIsDrag;

	// タッチ座標
	private float mBeforeX;
	private float mBeforeY;

	/// <summary>
	/// Grid x from the previous frame; an equal value means the grid did not move this frame.
	/// </summary>
	private float mPrevGridPosX;

	private int category_type;
	int CATEGORY_FEATURE = 4;

	void Start()
	{
	}

	/// <summary>
	/// ドラッグまたは自動スクロールで更新
	/// </summary>
	private void Update()
	{
		// mBeforeX is refreshed every frame, pressed or not, so this is always the movement since
		// the last frame.
		float scrollX = (Input.mousePosition.x - this.mBeforeX) * this.mScreenRate;
		this.mBeforeX = Input.mousePosition.x;
		this.mTotalX += scrollX;

		// While deciding the gesture direction, the grid is not moved. Motion from earlier frames
		// is dropped, and only the frame that crosses the threshold is applied.
		if (this.mIsCheckScroll)
		{
			float scrollY = (Input.mousePosition.y - this.mBeforeY) * this.mScreenRate;
			this.mBeforeY = Input.mousePosition.y;
			this.mTotalY += scrollY;

			// 座標を超えたら
			if (Mathf.Abs(this.mTotalX) >= 10.0f)
			{
				// ドラッグチェックを止める
				this.mIsCheckScroll = false;
			}
			else if (Mathf.Abs(this.mTotalY) >= 10.0f)
			{
				// ドラッグを止める
				OnReleaseBanner();
				return;
			}
			else
			{
				return;
			}
		}

		// With three or fewer banners there is no dragging, auto-scroll or recycling; a list of
		// exactly three reaches six through the clones in setBanner.
		if (this.mBannerDotNum <= 3)
		{
			return;
		}

		// バナーのスライダーの位置を指定
		if (this.mIsDrag)
		{
			this.mBannerGrid.localPosition = new Vector3(this.mBannerGrid.localPosition.x + scrollX, this.mBannerGrid.localPosition.y, this.mBannerGrid.localPosition.z);

		}
		else
		{
			this.mBannerTweenTimer += Time.deltaTime;

			// n秒ごとにスクロール
			if (this.mBannerTweenTimer > BANNER_SCROLL_INTERVAL)
			{
				this.mBannerTweenTimer = 0;
				// ShowNextBanner restarts the position tween, which eases the grid toward the next
				// cell over 0.5 seconds.
				ShowNextBanner();
			}
		}

		float gridPosX = this.mBannerGrid.localPosition.x;

		// スクロールが止まっていたら
		if (this.mPrevGridPosX == gridPosX)
		{
			// バグ姑息対策、ここに再配置しているので13.5時間くらいに1回現象おきてた
			// ただし再配置するとドラッグスクロール感おかしくなるので発生したときだけ
			if (gridPosX > 75000.0f) {
				// 75000 is 500 cells of 150. The index moves by a multiple of the banner count, so
				// the dot picked by modulo stays the same while the grid jumps back.
				this.mBannerGrid.localPosition = new Vector3(this.mBannerGrid.localPosition.x - 75000.0f, 0, 0);
				this.mNowIndex += this.mBannerList.Count * 500;
			} else if (gridPosX < -75000.0f) {
				this.mBannerGrid.localPosition = new Vector3(this.mBannerGrid.localPosition.x + 75000.0f, 0, 0);
				this.mNowIndex -= this.mBannerList.Count * 500;
			}
		}
		this.mPrevGridPosX = gridPosX;
		// Width of the whole strip; a banner is moved by this amount to keep the loop closed.
		float cellNum = MiniScrollBannerContainer.BANNER_CELL * this.mBannerList.Count;

		foreach (GameObject banner in this.mBannerList) {
			float bannerPosX = banner.transform.localPosition.x + gridPosX;
			// Example with four banners (strip 600): a banner at local 0 with grid x -400 sits at
			// -400, below -300, so it moves to local 600 and shows at 200.
			if (bannerPosX > cellNum * 0.5f) {
				banner.transform.localPosition = new Vector3(banner.transform.localPosition.x - cellNum, 0, 0);
			} else if (bannerPosX < cellNum * (-0.5f)) {
				banner.transform.localPosition = new Vector3(banner.transform.localPosition.x + cellNum, 0, 0);
			}
		}
	}

	/// <summary>
	/// バナーの色の初期化
	/// </summary>
	private void ShowFirstBanner()
	{
		if (this.mBannerDotNum <= 0)
		{
			return;
		}

		// mNowIndex is 0 after setBanner, so the dot named "0" is lit.
		var colorTween = GetDotGridTween(this.mNowIndex);
		colorTween.ResetToBeginning();
		colorTween.PlayForward();
	}

	/// <summary>
	/// 次のバナーアニメーション
	/// </summary>
	private void ShowNextBanner()
	{
		if (this.mBannerDotNum <= 0)
		{
			return;
		}

		// Example: grid x -310 gives floor(2.07) + 1 = 3, so the grid tweens to -450 even when it
		// is between cells.
		int nextIndex = (int)Mathf.Floor((-1.0f) * this.mBannerGrid.localPosition.x / MiniScrollBannerContainer.BANNER_CELL) + 1;
		PlayBannerMoveAnimation(nextIndex, 0.5f);
	}

	/// <summary>
	/// 元の位置にバナーを戻す
	/// </summary>
	private void RepositionBanner()
	{
		if (this.mBannerDotNum <= 0)
		{
			return;
		}

		float checkValue = 0.1f;
		float currentX = Input.mousePosition.x;
		// mBeforeX still holds the pointer x from the last Update, so this is true when the
		// pointer last moved left, which pushes the snap toward the next cell.
		if (this.mBeforeX > currentX) {
			checkValue = 0.9f;
		}

		// Example at grid x -200 (1.33 cells): moving left gives floor(2.23) = 2, target -300;
		// otherwise floor(1.43) = 1, target -150. Within 0.1 cell of a boundary, the snap goes
		// past it either way.
		int nextIndex = (int)Mathf.Floor(checkValue - this.mBannerGrid.localPosition.x / MiniScrollBannerContainer.BANNER_CELL);
		PlayBannerMoveAnimation(nextIndex, 0.2f);
	}

	/// <summary>
	/// バナーのアニメーションを再生する
	/// </summary>
	/// <param name="nextIndex">次に表示するバナーのindex</param>
	/// <param name="animDuration">バナーの移動時間</param>
	private void PlayBannerMoveAnimation(int nextIndex, float animDuration)
	{
		// BANNER_CELL is cast to int here, so every target is a whole multiple of 150.
		int pos = nextIndex * -1 * (int)MiniScrollBannerContainer.BANNER_CELL;
		this.mBannerTween.duration = animDuration;
		this.mBannerTween.from = this.mBannerGrid.localPosition;
		this.mBannerTween.to = new Vector3(pos, this.mBannerGrid.localPosition.y, this.mBannerGrid.localPosition.z);

		this.mBannerTween.ResetToBeginning();
		this.mBannerTween.PlayForward();

		var oldDotTween = GetDotGridTween(this.mNowIndex);
		var nextDotTween = GetDotGridTween(nextIndex);
		// Two indexes that map to the same dot, such as 1 and 4 with three dots, skip the dot
		// animation so the lit dot does not fade out.
		if (oldDotTween != nextDotTween)
		{
			oldDotTween.PlayReverse();

			nextDotTween.ResetToBeginning();
			nextDotTween.PlayForward();
		}

		this.mNowIndex = nextIndex;
	}

	// Dot
	private TweenColor GetDotGridTween(int index)
	{
		// The dots are the banners without their clones (3 dots for 6 banners).
		int baseIndex = this.UnsignedMod(index, this.mDotGrid.childCount);
		// Dots are found by name, which works because CreateBanner names each dot with its index.
		return this.mDotGrid.Find(baseIndex.ToString()).GetComponent<TweenColor>();
	}

	/// <summary>
	/// 「モジュロ演算」を行う
	/// </summary>
	/// <param name="dividend">被除数</param>
	/// <param name="divisor">除数</param>
	/// <returns></returns>
	private int UnsignedMod(int dividend, int divisor)
	{
		// Floored modulo, so negative indexes wrap to a dot, e.g. -1 mod 4 = 3. The divisor must
		// be above zero: the mBannerDotNum <= 0 guards in the callers keep, as each banner brings a dot.
		return dividend - (int)Mathf.Floor((float)dividend / (float)divisor) * divisor;
	}

	/// <summary>
	/// バナー生成
	/// </summary>
	/// <param name="index">インデックス</param>
	/// <param name="createDotFlag">ドットを生成するか</param>
	/// <returns></returns>
	private GameObject CreateBanner(int index, MAnnounceBannerDto bannerDto, bool createDotFlag)
	{
		// バナー生成
		GameObject bunnerObject = Object.Instantiate(this.mBannerBase, this.mBannerGrid);
		// Only the dot names are used for lookup; banner names are not read in this file.
		bunnerObject.name = index.ToString();

		// タッチのイベント処理
		EventDelegate onClickEvent = new EventDelegate(this, "OnTapBanner");
		// The parameter slots follow the order of OnTapBanner's parameters, action type first and
		// action data second.
		onClickEvent.parameters[0].value = bannerDto.ActionType;
		onClickEvent.parameters[1].value = bannerDto.ActionData;
		UIEventTrigger uiEventTrigger = bunnerObject.GetComponent<UIEventTrigger>();
		uiEventTrigger.onClick.Add(onClickEvent);

		EventDelegate onPressEvent = new EventDelegate(this, "OnPressBanner");
		uiEventTrigger.onPress.Add(onPressEvent);

		EventDelegate onReleaseEvent = new EventDelegate(this, "OnReleaseBanner");
		uiEventTrigger.onRelease.Add(onReleaseEvent);

		// ドット生成
		if (createDotFlag)
		{
			// Clones are made without a dot, so the dot grid keeps one child per distinct banner.
			GameObject dotObject = Object.Instantiate(this.mDotBase, this.mDotGrid);
			dotObject.name = index.ToString();
		}

		// 画像のロード
		StartCoroutine(CommonWebRequest.Texture(bannerDto.ImgUrl, (Texture2D texture) =>
		{
			// ロード画像 非表示
			bunnerObject.transform.Find("Loading").gameObject.SetActive(false);
			// テクスチャーを表示
			bunnerObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
			// Enabling the alpha tween fades the image in once it has loaded.
			bunnerObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
		}));

		// HomeLayoutBannerItem
		HomeLayoutBannerItem item = bunnerObject.AddComponent<HomeLayoutBannerItem>();
		item.Init(bannerDto, this, HomeSceneController.E_HomeLayoutType.miniScrollBannerLayoutType);

		return bunnerObject;
	}

	#region Event
	/// <summary>
	/// バナータップ時の処理
	/// </summary>
	/// <param name="banner">バナータイプ</param>
	public void OnTapBanner(int action_type, string action_data)
	{
		// UIEventTrigger.current is the banner that received this click, so the report refers to
		// the tapped banner's item.
		HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());

		switch (action_type)
		{
			case 1:		// 遷移
			// A scene name not listed below does nothing.
			if (action_data != null)
			{
				switch (action_data)
				{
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
						// This key opens the search top scene.
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
						break;
					case "VoteHomeScene":
						// The old vote values are deleted before the current vote event's id and
						// name are stored for the next scene.
						SessionData.Delete(SessionDataKey.VOTE_ID);
						SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
						SessionData.Set<int>(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
						SessionData.Set<string>(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
						break;
					case "VoteOfficeScene":
						SessionData.Delete(SessionDataKey.VOTE_ID);
						SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
						SessionData.Set<int>(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
						SessionData.Set<string>(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteOfficeScene));
						break;
					case "VoteRankingScene":
						SessionData.Delete(SessionDataKey.VOTE_ID);
						SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
						SessionData.Set<int>(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
						SessionData.Set<string>(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteRankingScene));
						break;
					case "MyRoomScene":
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
						break;
					case "GachaEventListScene":
						// ガチャ詳細(GachaDetailInfo.GetButtonDetail)で対応
						break;
				}
			}
			break;

			case 2:		// ストーリー
				// For action types 2, 3 and 4, the action data must be a number; int.Parse throws
				// on other text.
				SessionData.Set<int>(SessionDataKey.STORY_CHAPTER_ID, int.Parse(action_data));
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
				break;

			case 3:		// シーンにタイトルIDをセットして、タイトルシーンへ
				SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, int.Parse(action_data));
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
				break;

			case 4:		// stoly detail popup
				GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
				popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(int.Parse(action_data));
				break;

			case 5:		// 外部ブラウザ
				MessagePopup.Format format = new MessagePopup.Format();
				// The link opens only after the user confirms; either button closes the popup.
				format.SetButton(Message.Yes, () =>
					{
						CommonPopupManager.ClosePopup();
						Application.OpenURL(action_data);
					}, Message.No, () =>
					{
						CommonPopupManager.ClosePopup();
					}
				);
				CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, null, 20, format, changeWord: false);

				break;

			case 6:		// サイト内ブラウザ
				GameObject webViewObj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
				webViewObj.GetComponent<WebViewPopup>().SetUrl(action_data);
				break;
			case 7:
				IList<MHomeLayoutBannerDto> BannerList = new List<MHomeLayoutBannerDto>();
				// The layout entry for the id in the action data supplies the popup's layout type
				// and popup id, and the banners of that layout are listed in it.
				int HomeType = HomeDao.MHomeLayoutDao.GetDtoListLayout(System.Convert.ToInt32(action_data)).HomeLayoutType;
                int popup_id = HomeDao.MHomeLayoutDao.GetDtoListLayout(System.Convert.ToInt32(action_data)).PopupId;
				BannerList = HomeDao.MHomeLayoutBannerDao.GetDtoListLayout(System.Convert.ToInt32(action_data));
				GameObject seeMorePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), null);
				seeMorePopup.GetComponent<SeeMorePopup>().ShowSeeMorePopup(HomeType, System.Convert.ToInt32(action_data), BannerList, popup_id, string.Empty);
				break;
		}
	}

	/// <summary>
	/// Starts a drag: it stops any snap or auto tween and sets the pointer baselines to the current
	/// position, so the first frame's delta is zero.
	/// </summary>
	public void OnPressBanner()
	{
		// バナーの移動を止める
		this.mIsDrag = true;
		this.mIsCheckScroll = true;
		this.mTotalX = 0;
		this.mTotalY = 0;
		this.mBeforeX = Input.mousePosition.x;
		this.mBeforeY = Input.mousePosition.y;
		this.mBannerTween.enabled = false;

		var dragScrollView = GetComponent<UIDragScrollView>();
		// The parent scroll view is kept here and detached from this object and every banner, so
		// dragging the carousel does not also scroll the parent.
		this.mParentScrollView = dragScrollView.scrollView;
		dragScrollView.scrollView = null;

		foreach (GameObject banner in this.mBannerList)
		{
			var dragScrollView2 = banner.GetComponent<UIDragScrollView>();
			if (dragScrollView2 != null)
			{
				dragScrollView2.scrollView = null;
			}
		}
	}

	/// <summary>
	/// バナーリリース
	/// </summary>
	public void OnReleaseBanner()
	{
		this.mIsDrag = false;
		this.mIsCheckScroll = false;
		// Resetting the timer delays the next auto-advance by a full 5.5 seconds after the snap.
		this.mBannerTweenTimer = 0;
		RepositionBanner();

		// 引っかかってたドラッグのスクロールを戻す
		var dragScrollView = GetComponent<UIDragScrollView>();
		// Restores the scroll view saved by OnPressBanner. Update may already have done this on a
		// vertical gesture, and doing it again sets the same value.
		dragScrollView.scrollView = this.mParentScrollView;

		foreach (GameObject banner in this.mBannerList)
		{
			var dragScrollView2 = banner.GetComponent<UIDragScrollView>();
			if (dragScrollView2 != null)
			{
				dragScrollView2.scrollView = this.mParentScrollView;
			}
		}
	}
	#endregion Event

	/// <summary>
	/// Builds the carousel once: it resolves the child objects, creates banners and dots, sets up
	/// the header and anchors, and lights the first dot. Update reads mBannerList and the grid
	/// references, which are only assigned here.
	/// </summary>
	public void setBanner(int home_layout_id, string displayLabel, string IconImageUrl, IList<MAnnounceBannerDto> bannerList)
	{
		// 画面サイズ解像度比率
		this.mScreenRate = 854.0f / (float)Screen.height;

		// An empty label hides the whole header.
		if (displayLabel != string.Empty) {
			transform.Find("ContentHeader/Label").GetComponent<UILabel>().text = displayLabel;
		} else {
			transform.Find("ContentHeader").gameObject.SetActive(false);
		}

		if (IconImageUrl != string.Empty) {
			// Only URLs containing .png or .jpg replace the icon sprite with a loaded 22×22
			// texture.
			if (IconImageUrl.Contains(".png") || IconImageUrl.Contains(".jpg")) {
				transform.Find("ContentHeader/Icon").gameObject.AddComponent<UITexture>();
				transform.Find("ContentHeader/Icon").gameObject.AddComponent<LazyLoadTexture>().SetUrl(IconImageUrl, (Texture2D Icon) =>
				{
					transform.Find("ContentHeader/Icon").GetComponent<UITexture>().mainTexture = Icon;
				});
				transform.Find("ContentHeader/Icon").GetComponent<UITexture>().width = 22;
				transform.Find("ContentHeader/Icon").GetComponent<UITexture>().height = 22;
				transform.Find("ContentHeader/Icon").GetComponent<UISprite>().enabled = false;
			}
		}

		IList<MAnnounceBannerDto> mAdBannerList = bannerList;

		this.mScreenRate = 854.0f / (float)Screen.height;

		this.mBannerGrid = this.transform.Find("BannerGrid");
		this.mBannerTween = this.mBannerGrid.GetComponent<TweenPosition>();
		this.mBannerBase = this.mBannerGrid.Find("BannerBase").gameObject;
		this.mDotGrid = this.transform.Find("DotGrid");
		this.mDotBase = this.mDotGrid.Find("DotBase").gameObject;

		if (mAdBannerList == null)
		{
			Debug.LogError("MAdBannerList is null");
			return;
		}

		// Counts every entry in the list before filtering by layout id.
		this.mBannerDotNum = mAdBannerList.Count;

		if (this.mBannerDotNum == 0)
		{
			// バナーとドットがなかったら
			return;
		}

		// グリッドにバナー追加
		this.mBannerList = new List<GameObject>();

		// home_layout_idが一緒のバナーのみを格納する
		int count = 0;
		// Only entries for this layout become banners, named 0, 1, 2 and so on, each with a dot of
		// the same name.
		for (int i = 0; i < this.mBannerDotNum; i++) {
			if (mAdBannerList[i].HomeLayoutId == home_layout_id) {
				this.mBannerList.Add(this.CreateBanner(count, mAdBannerList[i], true));
				count++;
			}
		}

		count = 0;
		// Tests the size of the unfiltered list. When it is three, the matching entries are added
		// again without dots, so there are enough banners for the looping path in Update.
		if (this.mBannerDotNum == 3) {
			for (int i = 0; i < this.mBannerDotNum; i++) {
				if (mAdBannerList[i].HomeLayoutId == home_layout_id) {
					this.mBannerList.Add(this.CreateBanner(count + 2, mAdBannerList[i], false));
				}
			}
		}
		// From here on, this counts banner objects, clones included, which Update compares with 3.
		this.mBannerDotNum = this.mBannerList.Count;

		// Moving the templates out of the grids keeps them out of the recycling loop and out of
		// mDotGrid.childCount, which is the divisor for picking a dot.
		this.mBannerBase.transform.parent = this.transform;
		this.mDotBase.transform.parent = this.transform;
		this.mBannerBase.SetActive(false);
		this.mDotBase.SetActive(false);

		UIWidget mUIWidget = this.transform.GetComponent<UIWidget>();
		// Both edges are anchored to the centre of the parent table with no offset.
		mUIWidget.leftAnchor.target = base.gameObject.GetComponentInParent<UITable>().transform;
		mUIWidget.leftAnchor.relative = 0.5f;
		mUIWidget.leftAnchor.absolute = 0;
		mUIWidget.rightAnchor.target = base.gameObject.GetComponentInParent<UITable>().transform;
		mUIWidget.rightAnchor.relative = 0.5f;
		mUIWidget.rightAnchor.absolute = 0;
		mUIWidget.ResetAnchors();
		mUIWidget.UpdateAnchors();

		// バナーの初期化
		this.ShowFirstBanner();
	}
}
