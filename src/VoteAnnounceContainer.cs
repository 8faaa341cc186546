/*
 * Shows a sliding carousel of vote announcement banners with a row of indicator dots. setBanner
 * must run first: it finds the grids, clones one banner and one dot per entry, and with exactly
 * two entries clones the banners again so four can wrap around. Each frame, Update either drags
 * the grid with the pointer after OnPressBanner, or advances it one cell every 5.5 seconds. A
 * mostly vertical move hands the drag back to the parent scroll view. Banners that drift more than
 * half a strip from the grid origin jump by a full strip, which makes the sliding endless, and the
 * unbounded cell index is folded onto the dots with a positive modulo.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VoteAnnounceContainer : IHomeBanner
{
	/// <summary>
	/// Cell width in grid units. PlayBannerMoveAnimation uses the literal -420, so the two values
	/// must match.
	/// </summary>
	private const float BANNER_CELL = 420f;
	private const float BANNER_SCROLL_INTERVAL = 5.5f;
	private GameObject mBannerBase;
	private GameObject mDotBase;
	private Transform mBannerGrid;
	private Transform mDotGrid;
	private TweenPosition mBannerTween;
	/// <summary>
	/// Unbounded cell index, possibly negative. The grid's target x is this index times -420.
	/// </summary>
	private int mNowIndex;
	/// <summary>
	/// Starts as the entry count and is then replaced by the banner count, so it is 4 when there
	/// are two entries. It is the modulus for dot lookups.
	/// </summary>
	private int mBannerDotNum;
	/// <summary>
	/// Converts screen pixels to UI units. For example, a 1708-pixel-high screen gives 854/1708 =
	/// 0.5, so 100 pixels of pointer motion moves the grid 50.
	/// </summary>
	private float mScreenRate = 1.0f;
	private float mBannerTweenTimer;
	private List<GameObject> mBannerList;
	private UIScrollView mParentScrollView;
	private bool mIsCheckScroll;
	private float mTotalX;
	private float mTotalY;
	private bool mIsDrag;
	private float mBeforeX;
	private float mBeforeY;
	/// <summary>
	/// Grid x from the previous frame. An unchanged value means the grid is at rest and not
	/// mid-tween.
	/// </summary>
	private float mPrevGridPosX;
	// ２個の時は特別に無限スライドさせる
	private bool twoBanner;

	void Start () {

	}

	void Update () {
		// mBeforeX is refreshed every frame, even without a press, so RepositionBanner can read
		// the direction of the last frame's motion.
		float moveValueX = (Input.mousePosition.x - mBeforeX) * mScreenRate;
		mBeforeX = Input.mousePosition.x;
		mTotalX += moveValueX;

		// Until 10 horizontal units build up, the grid does not move. If 10 vertical units build
		// up first, the drag is released to the parent.
		if (mIsCheckScroll) {
			float moveValueY = (Input.mousePosition.y - mBeforeY) * mScreenRate;
			mBeforeY = Input.mousePosition.y;
			mTotalY += moveValueY;

			if (10f <= Mathf.Abs(mTotalX)) {
				mIsCheckScroll = false;
			} else {
				if (10f <= Mathf.Abs(mTotalY)) {
					OnReleaseBanner();
				}
				return;
			}
		}

		// A single banner never moves or auto-advances.
		if (1 < mBannerDotNum) {
			if (mIsDrag) {
				mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x + moveValueX, mBannerGrid.localPosition.y, mBannerGrid.localPosition.z);
			}
			else {
				// The timer advances only while not dragging, and release resets it.
				mBannerTweenTimer += Time.deltaTime;
				if (BANNER_SCROLL_INTERVAL < mBannerTweenTimer) {
					mBannerTweenTimer = 0f;
					ShowNextBanner();
				}
			}

			// バナーの無限スライド
			float nowPositionX = mBannerGrid.localPosition.x;
			// Once the grid has stopped beyond ±210000, which is 500 cells of 420, it is shifted
			// back by 210000 to keep the position value bounded.
			if (mPrevGridPosX == nowPositionX) {
				if (210000 < nowPositionX) {
					mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x - 210000, 0, 0);
					mNowIndex += (mBannerList.Count * 500);
				} else if(nowPositionX < -210000) {
					mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x + 210000, 0, 0);
					mNowIndex -= (mBannerList.Count * 500);
				}
			}

			mPrevGridPosX = nowPositionX;

			// With three banners the strip is 1260 wide. A banner whose x plus the grid x exceeds
			// 630 moves back 1260, so one at 840 with the grid at 0 moves to -420.
			float chgValue = BANNER_CELL * mBannerList.Count;
			foreach(var banner in mBannerList)
			{
				float newValue = banner.transform.localPosition.x + nowPositionX;
				if (0.5f * chgValue < newValue) {
					banner.transform.localPosition = new Vector3(banner.transform.localPosition.x - chgValue, 0, 0);
				} else if (newValue < -0.5f * chgValue) {
					banner.transform.localPosition = new Vector3(banner.transform.localPosition.x + chgValue, 0, 0);
				}

			}
		}
	}

	#region==============================バナー制御==============================
	private void ShowFirstBanner()
	{
		if (mBannerDotNum <= 0){
			return;
		}

		// Highlights the dot for mNowIndex, which is zero on first setup.
		TweenColor dotGridTween = GetDotGridTween(mNowIndex);
		dotGridTween.ResetToBeginning();
		dotGridTween.PlayForward();
	}

	private void ShowNextBanner() {
		if (mBannerDotNum <= 0){
			return;
		}

		// The grid at -500 gives floor(1.19) + 1 = 2, so the grid tweens to -840.
		int nextIndex = (int)Mathf.Floor(-1f * mBannerGrid.localPosition.x / BANNER_CELL) + 1;
		PlayBannerMoveAnimation(nextIndex, 0.5f);
	}

	private void RepositionBanner()
	{
		if (mBannerDotNum <= 0){
			return;
		}

		// The grid at -500 gives -x/420 = 1.19. With the default rate, floor(1.29) = 1 snaps back
		// to -420. If the pointer moved left in the last frame, the rate is 0.9 and floor(2.09) =
		// 2 advances to -840, so a small left flick is enough to advance.
		float rate = 0.1f;
		float nowMouseX = Input.mousePosition.x;
		if (mBeforeX > nowMouseX) {
			rate = 0.9f;
		}

		int nextIndex = (int)Mathf.Floor(rate - mBannerGrid.localPosition.x / BANNER_CELL);
		PlayBannerMoveAnimation(nextIndex, 0.2f);
	}

	private void PlayBannerMoveAnimation(int nextIndex, float animDuration)
	{
		int value = nextIndex * -420;
		mBannerTween.duration = animDuration;
		mBannerTween.from = mBannerGrid.localPosition;
		mBannerTween.to = new Vector3(value, mBannerGrid.localPosition.y, mBannerGrid.localPosition.z);
		mBannerTween.ResetToBeginning();
		mBannerTween.PlayForward();

		// When two indices map to the same dot, such as 0 and 2 in the two-entry case, no dot
		// tween runs.
		TweenColor nowDotTween = GetDotGridTween(mNowIndex);
		TweenColor nextDotTween = GetDotGridTween(nextIndex);
		if (nowDotTween != nextDotTween)
		{
			nowDotTween.PlayReverse();
			nextDotTween.ResetToBeginning();
			nextDotTween.PlayForward();
		}
		mNowIndex = nextIndex;
	}

	private TweenColor GetDotGridTween(int index)
	{
		// With two entries the modulus is 4 but only dots 0 and 1 exist. Index -3 maps to 1 and
		// index 6 maps to 2, which becomes dot 0.
		int dotGridIndex = UnsignedMod(index, mBannerDotNum);
		if (twoBanner && 2 <= dotGridIndex) {
			// 2個のときは左右に2個あるので-2する
			dotGridIndex -= 2;
		}

		return mDotGrid.Find(dotGridIndex.ToString()).GetComponent<TweenColor>();
	}

	// 正の剰余演算をするメソッド
	private int UnsignedMod(int a, int b)
	{
		// For a = -1 and b = 3, floor(-0.33) = -1, so the result is -1 + 3 = 2. Callers ensure b
		// is above zero.
		return a - (int)Mathf.Floor((float)a / (float)b) * b;
	}

	/// <summary>
	/// Banner and dot share the index as their name, which lets GetDotGridTween find the dot by
	/// name. The texture loads asynchronously; when it arrives, the Loading child is hidden and the
	/// fade-in tween is enabled.
	/// </summary>
	private GameObject CreateBanner(int index, MVoteAnnounceBannerDto bannerDto, bool createDotFlag) {
		GameObject bunnerObject = Instantiate(mBannerBase, mBannerGrid);
		bunnerObject.name = index.ToString();

		// EventDelegate resolves these methods by name, so OnTapBanner, OnPressBanner and
		// OnReleaseBanner must stay public with matching parameters.
		EventDelegate tapEvent = new EventDelegate(this, "OnTapBanner");
		tapEvent.parameters[0].value = bannerDto.ActionType;
		tapEvent.parameters[1].value = bannerDto.ActionData;
		UIEventTrigger bannerEventTrigger = bunnerObject.GetComponent<UIEventTrigger>();
		bannerEventTrigger.onClick.Add(tapEvent);

		EventDelegate pressEvent = new EventDelegate(this, "OnPressBanner");
		bannerEventTrigger.onPress.Add(pressEvent);

		EventDelegate releaseEvent = new EventDelegate(this, "OnReleaseBanner");
		bannerEventTrigger.onRelease.Add(releaseEvent);

		if (createDotFlag){
			GameObject dotObject = Instantiate(mDotBase, mDotGrid);
			dotObject.name = index.ToString();
		}

		StartCoroutine(CommonWebRequest.Texture(bannerDto.ImgUrl, (Texture2D texture) =>
		{
			bunnerObject.transform.Find("Loading").gameObject.SetActive(false);
			bunnerObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
			bunnerObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
		}));

		return bunnerObject;
	}

	public void OnTapBanner(int action_type, string action_data)
	{
		// Types 2 to 4 parse action_data with int.Parse, which throws on non-numeric text. Type
		// values not listed are ignored.
		switch (action_type) {
			case 1:
				if (action_data != null) {
					switch (action_data) {
						case "HomeScene":
							StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
							break;
						case "MyPageScene":
							StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyPageScene));
							break;
						case "BookshelfScene":
							StartCoroutine(CommonSceneManager.LoadScene(SceneName.BookshelfScene));
							break;
						case "SearchTop":
							StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
							break;
						// 全体投票状況画面
						case "VoteHomeScene":
							StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
							break;
						// 本日のお勧め作品
						case "VoteOfficeScene":
							StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteOfficeScene));
							break;
						// 連続投票ランキング
						case "VoteRankingScene":
							StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteRankingScene));
							break;
						default:
							break;
					}
				}
				break;
			case 2:
				SessionData.Set<int>(SessionDataKey.STORY_CHAPTER_ID, int.Parse(action_data));
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
				break;
			case 3:
				SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, int.Parse(action_data));
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
				break;
			case 4:
				// Requires an object named Controller that carries a VoteHomeSceneController.
				VoteHomeSceneController voteHomeController = GameObject.Find("Controller").GetComponent<VoteHomeSceneController>();
				voteHomeController.ShowPopupStoryDetail(int.Parse(action_data));
				break;
			case 5:
				// The flag is set to 0 while the popup is shown and back to 1 by the popup's close
				// callback.
				SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);
				MessagePopup.Format format = new MessagePopup.Format();
				format.SetButton(Message.Yes, () => {
					CommonPopupManager.ClosePopup();
					Application.OpenURL(action_data);
				},
					Message.No, () => {
						CommonPopupManager.ClosePopup();
					}
				);
				CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, () => {
					SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
				}, 20, format, false, false, "[0e1438]");
				break;
			case 6:
				SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);
				GameObject obj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), () => {
					SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
				});
				obj.GetComponent<WebViewPopup>().SetUrl(action_data);
				break;
		}
	}

	public void OnPressBanner()
	{
		// Disabling the tween stops an auto-advance in progress so the drag owns the grid
		// position.
		mIsDrag = true;
		mIsCheckScroll = true;
		mTotalX = 0f;
		mTotalY = 0f;
		mBeforeX = Input.mousePosition.x;
		mBeforeY = Input.mousePosition.y;
		mBannerTween.enabled = false;

		// Stores the parent scroll view so release can restore it, and detaches this container and
		// every banner from it while dragging.
		UIDragScrollView myDragScrollView = GetComponent<UIDragScrollView>();
		mParentScrollView = myDragScrollView.scrollView;
		myDragScrollView.scrollView = null;

		// 親のドラッグを無効にするが、親のドラッグタップでバナーがタップしたことにならないようにする
		foreach(var banner in mBannerList)
		{
			UIDragScrollView dragScrollView = banner.GetComponent<UIDragScrollView>();
			if (dragScrollView != null) {
				dragScrollView.scrollView = null;
			}
		}
	}

	public void OnReleaseBanner()
	{
		// Also called from Update when a press turns out to be vertical. It snaps the grid to a
		// cell and reattaches the parent scroll view.
		mIsDrag = false;
		mIsCheckScroll = false;
		mBannerTweenTimer = 0f;
		RepositionBanner();

		UIDragScrollView myDragScrollView = GetComponent<UIDragScrollView>();
		myDragScrollView.scrollView = mParentScrollView;

		// 親のドラッグを有効にする
		foreach (var banner in mBannerList)
		{
			UIDragScrollView dragScrollView = banner.GetComponent<UIDragScrollView>();
			if (dragScrollView != null) {
				dragScrollView.scrollView = mParentScrollView;
			}
		}
	}
	#endregion

	public void setBanner()
	{
		mScreenRate = 854f / Screen.height;
		mBannerGrid = transform.Find("BannerGrid");
		mBannerTween = mBannerGrid.GetComponent<TweenPosition>();
		mBannerBase = mBannerGrid.Find("BannerBase").gameObject;
		mDotGrid = transform.Find("DotGrid");
		mDotBase = mDotGrid.Find("DotBase").gameObject;
		IList<MVoteAnnounceBannerDto> bannerList = VoteHomeDao.mVoteAnnounceBannerList;
		// With no list, or an empty one, mBannerDotNum stays zero, so Update and the banner
		// controls do nothing.
		if (bannerList == null) {
			Debug.LogError ("MAdBannerList is null");
			return;
		}

		mBannerDotNum = bannerList.Count;
		// バナーが存在しない場合は終了
		if (mBannerDotNum == 0) {
			return;
		}

		mBannerList = new List<GameObject>();
		int index = 0;
		for (int i = 0; i < mBannerDotNum; i++) {
			mBannerList.Add(CreateBanner(index, bannerList[i], true));
			++index;
		}
		// ２個の時は無限スライドさせる
		if (mBannerDotNum == 2) {
			twoBanner = true;
			// The clones get no dots and are named 2 and 3.
			for (int i = 0; i < mBannerDotNum; i++) {
				mBannerList.Add(CreateBanner(index, bannerList[i], false));
				++index;
			}
		}

		mBannerDotNum = mBannerList.Count;

		// The templates are moved out of the grids and hidden so they are neither laid out nor
		// found as banners or dots.
		mBannerBase.transform.parent = transform;
		mDotBase.transform.parent = transform;
		mBannerBase.SetActive(false);
		mDotBase.SetActive(false);

		ShowFirstBanner();
	}
}
