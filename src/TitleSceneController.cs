/*
 * Runs a title's top screen with three horizontally sliding tabs (top, main story, spin-off)
 * inside one scroll panel. Awake hides the content, finds the panels and wires tab clicks and
 * drags, and Start's StartTask then calls the title API, colours the UI from the title master
 * record and picks the first tab from session flags. Every tab switch goes through OnTab, which
 * starts the ChangeTab coroutine; isChanging keeps two switches from overlapping. Update keeps the
 * announce bar following vertical scrolling. A separate path shows and fades the scroll-to-top
 * button after drags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// タイトル　コントローラ
/// </summary>
public class TitleSceneController : MonoBehaviour
{
	Transform controllPanel;
	Transform announcePanel;
	Transform scrollPanel;
	UIScrollView scrollView;
	SpringPanel scrollSpringPanel;
	TweenPosition slideTween;

	/// <summary>
	/// Local y of the announce panel at rest; the lower bound for Update and the target that
	/// ChangeTab and MoveScrollTop tween back to.
	/// </summary>
	float announePosittionBase;

	/// <summary>
	/// Scroll panel y seen last frame. Update compares against it to get the scroll delta, and the
	/// tab and scroll-top coroutines overwrite it so their forced resets do not count as user
	/// scrolling.
	/// </summary>
	float scrollPositionBefore;

	/// <summary>
	/// Upper bound for the announce panel's y: the base plus the widget's height. For example, a
	/// base of 200 and a height of 80 gives a limit of 280.
	/// </summary>
	float announePosittionMoveLimit;

	GameObject topContainer;
	GameObject mainContainer;
	GameObject subContainer;
	//[2013/12/09 ADD-SELECT-START] お気に入りシリーズランキングのタブ作る
	GameObject favoriteButton;
	GameObject favoriteFrame;
	//[2013/12/09 ADD-SELECT-END] お気に入りシリーズランキングのタブ作る

	Transform tabs;

	/// <summary>
	/// The numeric values are also stored in session data: DEFAULT is 0, TOP 1, MAIN 2, SUB 3.
	/// StartTask maps the stored 1, 2 and 3 back to these tabs.
	/// </summary>
	public enum tab
	{
		DEFAULT,
		TOP,
		MAIN,
		SUB
	}
	tab nowTab;

	/// <summary>
	/// Targets for the highlight bar under the tab labels, 160 units apart, one per tab.
	/// </summary>
	Vector3 tabTweenPositionTop = new Vector3(-160, -26, 0);
	Vector3 tabTweenPositionMain = new Vector3( 0, -26, 0);
	Vector3 tabTweenPositionSub = new Vector3(160, -26, 0);
	/// <summary>
	/// Each container sits 480 units to the right of the previous one. ChangeTab slides the parent
	/// container to minus this x, so the chosen container lands at x 0.
	/// </summary>
	Vector3 containerPositionTop = new Vector3(0, 79, 0);
	Vector3 containerPositionMain = new Vector3(480, 79, 0);
	Vector3 containerPositionSub = new Vector3(960, 79, 0);

	TweenPosition tabTween;
	TweenColor topTabTween;
	TweenColor mainTabTween;
	TweenColor subTabTween;

	/// <summary>
	/// Pointer position at drag start. FricChangeTab reads it to measure the swipe.
	/// </summary>
	float mBeforeX = 0;
	float mBeforeY = 0;
	float mTotalX = 0;
	float mTotalY = 0;
	/// <summary>
	/// Cleared in StartTask when the title has no spin-off stories, so a swipe cannot reach SUB.
	/// </summary>
	bool subTabValid = true;
	/// <summary>
	/// Counts steps of the favorite tutorial. ShowTutorialTitle sets it to 1, and each click in
	/// OnTutorialTitleFavorite moves it forward.
	/// </summary>
	int tutorialFavoriteCnt = 0;
	const string TUTORIAL_PREFAB_NAME = "TitleSelectCharaTutorial"; //他人の牙追加チュートリアルプレハブ名

	const string TUTORIAL_FAVORITE_PREFAB_NAME = "TitleFavoriteTutorial"; //お気に入りシリーズ追加チュートリアルプレハブ名

	/// <summary>
	/// Linear 0 to 1 curve used by HideScrollBar to fade the button.
	/// </summary>
	AnimationCurve animCurve = AnimationCurve.Linear(0, 0, 1, 1);

	UIButton topLinkButton;
	/// <summary>
	/// True from drag start to drag end. CheckIsScroll stops its pending hide when it sees this
	/// set.
	/// </summary>
	bool isScroll;

	/// <summary>
	/// Set while a ChangeTab animation runs. Requests that arrive meanwhile are dropped, not
	/// queued.
	/// </summary>
	bool isChanging = false;
	void Awake()
	{
		// シーンイニシャライズ
		CommonSceneManager.AwakeScene(string.Empty, SelectedFooterButtonType.NONE, true);
		// Title id for the screen-view log. It stays 0 when the session has none. For example, id
		// 5 gives an action string of "|title=5|".
		int title= 0;
		if (SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID) != 0){
			title =SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID) ;
		}

		string actionjson = "|title="+title+"|";

		// ＤＢ解析ログ生成
		StartCoroutine(EventLogDao.DoEventLogAPI(
				EventLogDao.ScreenView, "TitleScene",
				string.Empty, string.Empty, actionjson));

		// Every child of the control panel is switched off here, and StartTask switches them back
		// on after Awake has finished setting up.
		controllPanel = GameObject.Find("UIRoot/MainCamera/ControllPanel").transform;

		//非表示にしといて、コンテンツはStartTaskで表示するようにする
		foreach (Transform t in controllPanel)
		{
			t.gameObject.SetActive(false);
		}

		announcePanel = controllPanel.Find("Announce");
		scrollPanel = controllPanel.Find("ScrollPanel");
		scrollView = scrollPanel.GetComponent<UIScrollView>();
		scrollSpringPanel = scrollPanel.GetComponent<SpringPanel>();
		slideTween = controllPanel.Find ("ScrollPanel/SlideContainer").GetComponent<TweenPosition>();

		// The base and limit are read before any scrolling, so they reflect the layout as
		// authored.
		announePosittionBase = announcePanel.localPosition.y;
		announePosittionMoveLimit = announePosittionBase + announcePanel.GetComponent<UIWidget>().height;

		topContainer = scrollPanel.Find("SlideContainer/TopContainer").gameObject;
		mainContainer = scrollPanel.Find("SlideContainer/MainContainer").gameObject;
		subContainer = scrollPanel.Find("SlideContainer/SubContainer").gameObject;
		// All three containers start hidden. ChangeTab activates only the one being shown.
		topContainer.SetActive(false);
		mainContainer.SetActive(false);
		subContainer.SetActive(false);
		topContainer.transform.localPosition = containerPositionTop;
		mainContainer.transform.localPosition = containerPositionMain;
		subContainer.transform.localPosition = containerPositionSub;

		// DEFAULT means no tab is shown yet. ChangeTab skips the "leave current tab" step for it.
		nowTab = tab.DEFAULT;

		tabs = controllPanel.Find("Tabs");

		// Each click delegate carries its tab as the single parameter that OnTab receives.
		EventDelegate trigger;
		trigger = new EventDelegate(this,"OnTab");
		trigger.parameters[0].value = tab.TOP;
		tabs.Find("TopTab").GetComponent<UIEventTrigger>().onClick.Add(trigger);

		trigger = new EventDelegate(this,"OnTab");
		trigger.parameters[0].value = tab.MAIN;
		tabs.Find("MainTab").GetComponent<UIEventTrigger>().onClick.Add(trigger);

		trigger = new EventDelegate(this,"OnTab");
		trigger.parameters[0].value = tab.SUB;
		tabs.Find("SubTab").GetComponent<UIEventTrigger>().onClick.Add(trigger);

		// Dragging a tab label, a container or the background ends in FricChangeTab, which turns a
		// mostly horizontal swipe into a tab change.
		tabs.Find("TopTab").GetComponent<UIEventTrigger>().onDragStart.Add(new EventDelegate(this, "OnDragStart"));
		tabs.Find("TopTab").GetComponent<UIEventTrigger>().onDragEnd.Add(new EventDelegate(this, "FricChangeTab"));
		tabs.Find("MainTab").GetComponent<UIEventTrigger>().onDragStart.Add(new EventDelegate(this, "OnDragStart"));
		tabs.Find("MainTab").GetComponent<UIEventTrigger>().onDragEnd.Add(new EventDelegate(this, "FricChangeTab"));
		tabs.Find("SubTab").GetComponent<UIEventTrigger>().onDragStart.Add(new EventDelegate(this, "OnDragStart"));
		tabs.Find("SubTab").GetComponent<UIEventTrigger>().onDragEnd.Add(new EventDelegate(this, "FricChangeTab"));

		topContainer.transform.GetComponent<UIEventTrigger>().onDragStart.Add(new EventDelegate(this, "OnDragStart"));
		topContainer.transform.GetComponent<UIEventTrigger>().onDragEnd.Add(new EventDelegate(this, "FricChangeTab"));
		mainContainer.transform.GetComponent<UIEventTrigger>().onDragStart.Add(new EventDelegate(this, "OnDragStart"));
		mainContainer.transform.GetComponent<UIEventTrigger>().onDragEnd.Add(new EventDelegate(this, "FricChangeTab"));
		subContainer.transform.GetComponent<UIEventTrigger>().onDragStart.Add(new EventDelegate(this, "OnDragStart"));
		subContainer.transform.GetComponent<UIEventTrigger>().onDragEnd.Add(new EventDelegate(this, "FricChangeTab"));

		(GameObject.Find("UIRoot/MainCamera/BackgroundPanel/Background").transform).GetComponent<UIEventTrigger>().onDragStart.Add(new EventDelegate(this, "OnDragStart"));
		(GameObject.Find("UIRoot/MainCamera/BackgroundPanel/Background").transform).GetComponent<UIEventTrigger>().onDragEnd.Add(new EventDelegate(this, "FricChangeTab"));

		tabTween = tabs.Find("Bar").GetComponent<TweenPosition>();
		topTabTween = tabs.Find("TopTab").GetComponent<TweenColor>();
		mainTabTween = tabs.Find("MainTab").GetComponent<TweenColor>();
		subTabTween = tabs.Find("SubTab").GetComponent<TweenColor>();

		//スクロールビューのはみ出ていた部分を表示する
		UIPanel panel = GameObject.Find("UIRoot/MainCamera/ControllPanel").GetComponent<UIPanel>();
		panel.clipping = UIDrawCall.Clipping.SoftClip;

		ShowTutorialLp();

		topLinkButton = GameObject.Find("UIRoot/MainCamera/ControllPanel/TopLinkButton/TopLinkButtonBase").GetComponent<UIButton>();
		topLinkButton.gameObject.SetActive(false);
		favoriteButton = GameObject.Find("UIRoot/MainCamera/ControllPanel/Tabs/FavoriteButton").gameObject;
		favoriteFrame = GameObject.Find("UIRoot/MainCamera/ControllPanel/Tabs/Frame").GetComponent<UISprite>().gameObject;

		// nowTab was set to DEFAULT just above, so the favorite button and its frame start
		// visible. ChangeTab updates them on each switch.
		if (nowTab == tab.DEFAULT || nowTab == tab.TOP) {
			favoriteButton.gameObject.SetActive (true);
			favoriteFrame.gameObject.SetActive (true);

		} else {
			favoriteButton.gameObject.SetActive (false);
			favoriteFrame.gameObject.SetActive (false);

		}
	}

	public void OnTab(tab nextTab)
	{
		StartCoroutine (ChangeTab (nextTab));
	}

	/// <summary>
	/// Slides from the current tab to nextTab. It hides the old container, resets the scroll to the
	/// top, returns the announce bar to its base, then plays the bar, colour and slide tweens
	/// together. The scroll position is pinned until the longest tween ends. Control is restored
	/// only after that.
	/// </summary>
	IEnumerator ChangeTab(tab nextTab)
	{
		//[2013/12/09 ADD-SELECT-START] お気に入りシリーズランキングのタブ作る

		if (nextTab == tab.DEFAULT || nextTab == tab.TOP) {
			favoriteButton.gameObject.SetActive (true);
			favoriteFrame.gameObject.SetActive (true);

		} else {
			favoriteButton.gameObject.SetActive (false);
			favoriteFrame.gameObject.SetActive (false);

		}

		//[2013/12/09 ADD-SELECT-END] お気に入りシリーズランキングのタブ作る
		SessionData.Set<int>(SessionDataKey.TITLE_SCENE_SELECT_TAB, (int)nextTab);

		if (nowTab == nextTab)
		{
			yield break;
		}

		if (isChanging)
		{
			yield break;
		}

		isChanging = true;

		if (nextTab == tab.DEFAULT)
		{
			Debug.LogError("ERROR");
			yield break;
		}

		// When leaving a real tab, the tweens start from its bar position and slide offset.
		// Reversing its colour tween fades its label back to the normal text colour.
		if (nowTab != tab.DEFAULT)
		{
			GameObject nowContainer = null;
			if (nowTab == tab.TOP)
			{
				nowContainer = topContainer;
				tabTween.from = tabTweenPositionTop;
				// The starting y of 0 matches the scroll reset done below.
				slideTween.from = new Vector3(-containerPositionTop.x, 0, 0);
				topTabTween.PlayReverse();
			}
			else if (nowTab == tab.MAIN)
			{
				nowContainer = mainContainer;
				tabTween.from = tabTweenPositionMain;
				slideTween.from = new Vector3(-containerPositionMain.x, 0, 0);
				mainTabTween.PlayReverse();
			}
			else if (nowTab == tab.SUB)
			{
				nowContainer = subContainer;
				tabTween.from = tabTweenPositionSub;
				slideTween.from = new Vector3(-containerPositionSub.x, 0, 0);
				subTabTween.PlayReverse();
			}
			nowContainer.SetActive(false);
		}

		// Spring and drag effects are switched off so the scroll view cannot pull the panel while
		// it is forced back to y 0.
		scrollView.DisableSpring();
		scrollView.dragEffect = UIScrollView.DragEffect.None;

		// Keeps the panel's x and z but moves it to y 0. With clipOffset cleared, this shows the
		// top of the content.
		Vector3 panelPosition = new Vector3(scrollPanel.localPosition.x, 0, scrollPanel.localPosition.z);
		UIPanel scrollPanelClass = scrollPanel.GetComponent<UIPanel>();
		scrollPanel.localPosition = panelPosition;
		scrollPanelClass.clipOffset = Vector2.zero;
		scrollPositionBefore = scrollPanel.localPosition.y;

		float wait = 0;

		// The announce bar is tweened back only if scrolling has moved it. Its duration becomes
		// the minimum wait.
		if (announcePanel.localPosition.y != announePosittionBase)
		{
			TweenPosition tween = announcePanel.GetComponent<TweenPosition>();
			tween.from = announcePanel.localPosition;
			tween.to = new Vector3(announcePanel.localPosition.x, announePosittionBase, announcePanel.localPosition.z);
			tween.ResetToBeginning();
			tween.PlayForward();
			wait = tween.duration;
		}

		GameObject nextContainer = null;
		if (nextTab == tab.TOP)
		{
			nextContainer = topContainer;
			tabTween.to = tabTweenPositionTop;
			// The target y is the panel's y, which was just set to 0. For MAIN, the target is
			// (-480, 0, 0), which brings MainContainer to the view's origin.
			slideTween.to = new Vector3(-containerPositionTop.x, scrollPanel.localPosition.y, 0);
			topTabTween.PlayForward();
			// Entering the top tab may open the favorite-series tutorial overlay.
			ShowTutorialTitle ();
		}
		else if (nextTab == tab.MAIN)
		{
			nextContainer = mainContainer;
			tabTween.to = tabTweenPositionMain;
			slideTween.to = new Vector3(-containerPositionMain.x, scrollPanel.localPosition.y, 0);
			mainTabTween.PlayForward();
		}
		else if (nextTab == tab.SUB)
		{
			nextContainer = subContainer;
			tabTween.to = tabTweenPositionSub;
			slideTween.to = new Vector3(-containerPositionSub.x, scrollPanel.localPosition.y, 0);
			subTabTween.PlayForward();
		}

		// The bar and slide tweens are restarted from their from values so each switch animates
		// fully.
		nextContainer.SetActive(true);
		tabTween.ResetToBeginning();
		tabTween.PlayForward();
		slideTween.ResetToBeginning();
		slideTween.PlayForward();

		// The wait is the longer of the announce and slide tweens. For example, durations of 0.2
		// and 0.3 give a 0.3-second wait.
		if (wait < slideTween.duration)
		{
			wait = slideTween.duration;
		}
		float timer = 0;
		while (true)
		{
			timer += Time.deltaTime;
			if (wait < timer)
			{
				break;
			}
			// The panel is re-pinned every frame of the wait, and scrollPositionBefore is kept in
			// sync, so that Update does not move the announce bar during the slide.
			scrollPanel.localPosition = panelPosition;
			scrollPanelClass.clipOffset = Vector2.zero;
			scrollPositionBefore = scrollPanel.localPosition.y;
			yield return null;
		}

		// Dragging is restored only after the wait. nowTab and isChanging are then updated last,
		// so a request during the animation still compares against the old tab.
		scrollView.dragEffect = UIScrollView.DragEffect.MomentumAndSpring;

		nowTab = nextTab;

		isChanging = false;
	}

	void Start()
	{
		StartCoroutine(StartTask());
	}

	/// <summary>
	/// Shows the content, gets the title id, calls the title API, then styles the screen from the
	/// title's master record. Session flags then decide which tab to open and whether to show a
	/// story-detail or web-view popup. Finally, it disables the spin-off tab when the title has no
	/// such stories.
	/// </summary>
	IEnumerator StartTask()
	{
		// 表示
		foreach (Transform t in controllPanel)
		{
			t.gameObject.SetActive(true);
		}

		// When returning to a story-detail popup, the screen switches to the title id stored for
		// that story, which defaults to 1.
		if (SessionData.Get<int>(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0) == 1)
		{
			SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, SessionData.Get<int>(SessionDataKey.TITLE_ID, 1));
		}
		int titleId = SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1);
		var sendDic = new Dictionary<string, object>
		{
			{ "title_id", titleId },
		};

		// The coroutine waits for the request to finish before reading master data for the title.
		yield return StartCoroutine(CommonWebRequest.Api("/api/title_top_api.php", sendDic, null, loading:true));

		MTitleDto titleDto = MasterDao.MTitleDao.GetDto(titleId);
		// An unknown title id sends the user to the error scene and stops here. The UI stays
		// unstyled.
		if (titleDto == null)
		{
			// エラー
			StartCoroutine(CommonSceneManager.ErrorScene());
			yield break;
		}

		CommonSceneManager.AwakeScene(titleDto.Name, SelectedFooterButtonType.NONE);

		UISprite background = GameObject.Find("UIRoot/MainCamera/BackgroundPanel/Background").GetComponent<UISprite>();
		background.color = titleDto.BgColor1;
		announcePanel.GetComponent<UISprite>().color = titleDto.BgColor3;
		tabs.Find("Background").GetComponent<UISprite>().color = titleDto.BgColor3;

		// Each tab label uses the title's third text colour. The colour tweens go from that colour
		// to the fourth one, so the selected tab's label takes the bar's colour.
		UILabel topTab = tabs.Find("TopTab").GetComponent<UILabel>();
		topTab.color = titleDto.TextColor3;
		topTab.text = Message.Top;

		UILabel mainTab = tabs.Find("MainTab").GetComponent<UILabel>();
		mainTab.color = titleDto.TextColor3;
		mainTab.text = Message.MainStory;

		UILabel subTab = tabs.Find("SubTab").GetComponent<UILabel>();
		subTab.color = titleDto.TextColor3;
		subTab.text = Message.SpinOffStory;

		topTabTween.from = titleDto.TextColor3;
		mainTabTween.from = titleDto.TextColor3;
		subTabTween.from = titleDto.TextColor3;
		tabs.Find("Bar").GetComponent<UISprite>().color = titleDto.TextColor4;
		topTabTween.to = titleDto.TextColor4;
		mainTabTween.to = titleDto.TextColor4;
		subTabTween.to = titleDto.TextColor4;

        StartCoroutine(CommonSceneManager.StartScene());

        // Genre 2 holds the spin-off stories and genre 1 the main stories. Both lists feed getTab,
        // and the genre 2 list also decides whether the spin-off tab is usable.
        IList<MGstoryDto> MGstoryDtoList = MasterDao.MGstoryDao.GetDtoListTitleGenre(titleId, 2);
        IList<MGstoryDto> MGstoryMainDtoList = MasterDao.MGstoryDao.GetDtoListTitleGenre(titleId, 1);

        // This one-shot flag is cleared before the shop popup opens, so the popup appears only
        // once.
        if (SessionData.Get<int>(SessionDataKey.FINISH_UNLIMITED_TICKET, 0) == 1)
        {
            SessionData.Set<int>(SessionDataKey.FINISH_UNLIMITED_TICKET, 0);
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"), null);
        }

        ShopPopup shopPopup = UnityEngine.Object.FindObjectOfType<ShopPopup>();

        while (shopPopup != null)
        {
            yield return null;
        }

        // The branches run in priority order: story detail, then detail after a clear movie, then
        // web view, then a plain entry. Each one clears its own flag so a later visit does not
        // repeat it.
        if (SessionData.Get<int>(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0) == 1)
        {

            SessionData.Set<int>(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0);

            int gstoryId = SessionData.Get<int>(SessionDataKey.GSTORY_ID);
            Debug.Log("CLICK.STORYID:" + SessionData.Get<int>(SessionDataKey.GSTORY_ID));
            GameObject openPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
            StoryDetailPopup storyDetailPopup = openPopup.GetComponent<StoryDetailPopup>();
            storyDetailPopup.ShowStoryDetailPopup(gstoryId);

            //getタブの処理
            int tab = getTab(gstoryId, MGstoryMainDtoList, MGstoryDtoList);

            //idタブ遷移の初期化
            SessionData.Delete(SessionDataKey.TITLE_SCENE_SELECT_TAB);


            // Numbers from getTab: 1 for top, 2 for main, 3 for spin-off. For main, the story's
            // character id is stored first so the main tab can select that character.
            if (tab == 1)
            {

                OnTab(TitleSceneController.tab.TOP);
            }
            //メインタブの時キャラIDを取得
            if (tab == 2)
            {
                int charaId = getGstoryCharaId(titleId, gstoryId);
                SessionData.Set<int>(SessionDataKey.TITLE_SCENE_SELECT_CHARA, charaId);
                OnTab(TitleSceneController.tab.MAIN);
            }
            if (tab == 3)
            {
                OnTab(TitleSceneController.tab.SUB);
            }

        }
        else if (SessionData.Get<int>(SessionDataKey.STORY_DETAIL_POPUP_FROM_MOVIE_FLAG, 0) == 1)
        {
            //クリア動画から遷移した時
            SessionData.Set<int>(SessionDataKey.STORY_DETAIL_POPUP_FROM_MOVIE_FLAG, 0);

            int gstoryId = SessionData.Get<int>(SessionDataKey.MOVIE_GSTORY_ID);

            GameObject openPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
            StoryDetailPopup storyDetailPopup = openPopup.GetComponent<StoryDetailPopup>();
            storyDetailPopup.ShowStoryDetailPopup(gstoryId);

            //タブの処理
            int tab = SessionData.Get<int>(SessionDataKey.TITLE_SCENE_SELECT_TAB);

            //idタブ遷移の初期化
            SessionData.Delete(SessionDataKey.TITLE_SCENE_SELECT_TAB);

            if (tab == 1)
            {
                OnTab(TitleSceneController.tab.TOP);
            }
            if (tab == 2)
            {
                int charaId = getGstoryCharaId(titleId, gstoryId);
                SessionData.Set<int>(SessionDataKey.TITLE_SCENE_SELECT_CHARA, charaId);
                OnTab(TitleSceneController.tab.MAIN);
            }
            if (tab == 3)
            {
                OnTab(TitleSceneController.tab.SUB);
            }

        }
        else if (SessionData.Get<int>(SessionDataKey.WEBVIEW_POPUP_FLAG, 0) == 1)
        {
            //シリーズ名クリックから遷移した場合
            SessionData.Set<int>(SessionDataKey.WEBVIEW_POPUP_FLAG, 0);

            string Url = SessionData.Get<string>(SessionDataKey.WEBVIEW_URL);
            SessionData.Delete(SessionDataKey.WEBVIEW_URL);

            GameObject openPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
            WebViewPopup WebviewPopup = openPopup.GetComponent<WebViewPopup>();
            WebviewPopup.SetUrl(Url);

            // A web view opened from the series name always lands on the top tab.
            OnTab(TitleSceneController.tab.TOP);

        }
        else
        {
            //その他から遷移した場合
            int tab = SessionData.Get<int>(SessionDataKey.TITLE_SCENE_SELECT_TAB_FROM_WEBVIEW);
            // The stored tab is used once. After it is reset to 0, later entries fall through to
            // the top tab.
            SessionData.Set<int>(SessionDataKey.TITLE_SCENE_SELECT_TAB_FROM_WEBVIEW, 0);
            // 表示タブ設定
            if (tab == 1)
            {
                OnTab(TitleSceneController.tab.TOP);
            }
            else if (tab == 2)
            {

                OnTab(TitleSceneController.tab.MAIN);
            }
            else if (tab == 3)
            {
                OnTab(TitleSceneController.tab.SUB);
            }
            else
            {
                OnTab(TitleSceneController.tab.TOP);
            }
        }


        // With no genre 2 stories, the spin-off label is greyed out and its collider is disabled,
        // so it cannot be tapped. subTabValid blocks the swipe route.
        if (MGstoryDtoList == null || MGstoryDtoList.Count <= 0)
        {
            subTab.color = Color.gray;
            subTab.GetComponent<BoxCollider>().enabled = false;
            subTabValid = false;
        }
    }

    /// <summary>
    /// Classifies a story id. A match in the main list gives 2, and a match in the sub list gives
    /// 3, which wins if the id is in both. No match gives 1, the top tab.
    /// </summary>
    int getTab(int gstory, IList<MGstoryDto> mainList, IList<MGstoryDto> subList)
    {
        int tab = 0;
        foreach (MGstoryDto dto in mainList)
        {
            if (dto.GstoryId == gstory)
            {
                tab = 2;
                break;
            }
        }
        foreach (MGstoryDto dto in subList)
        {
            if (dto.GstoryId == gstory)
            {
                tab = 3;
                break;
            }
        }
        if (tab == 0)
        {
            tab = 1;
        }
        return tab;
    }

    //ここから追加
    int getGstoryCharaId(int titleId, int gstoryId)
    {
        // Returns 0 when the story is not among the title's stories.
        int charaId = 0;

        IList<MGstoryDto> MGstoryDtoList = MasterDao.MGstoryDao.GetDtoListTitle(titleId);

        foreach (MGstoryDto dto in MGstoryDtoList)
        {
            if (dto.GstoryId == gstoryId)
            {
                charaId = dto.CharaId;
                break;
            }
        }

        return charaId;

    }
    //ここまで追加

    void Update()
    {
    // Moves the announce bar by the same amount the scroll panel moved, clamped between its base
    // and its limit, so it slides away as the content scrolls up. For example, with a limit of 280
    // and the bar at 270, a 30-unit upward scroll gives 300, which is clamped to 280.
    if (scrollPositionBefore != scrollPanel.localPosition.y)
        {
            float diff = scrollPanel.localPosition.y - scrollPositionBefore;
            if (diff == 0)
            {
                return;
            }
            scrollPositionBefore = scrollPanel.localPosition.y;

            // While the spring panel is animating, only scrollPositionBefore is updated and the
            // bar stays put.
            if (scrollSpringPanel.isActiveAndEnabled)
            {
                return;
            }

            if (0 < diff)
            {
                if (announePosittionMoveLimit <= announcePanel.localPosition.y)
                {
                    return;
                }

                float tempY = announcePanel.localPosition.y + diff;
                if (announePosittionMoveLimit < tempY)
                {
                    tempY = announePosittionMoveLimit;
                }

                announcePanel.localPosition = new Vector3(announcePanel.localPosition.x, tempY, announcePanel.localPosition.z);
            }
            else
            {
                if (announcePanel.localPosition.y <= announePosittionBase)
                {
                    return;
                }

                float tempY = announcePanel.localPosition.y + diff;
                if (tempY < announePosittionBase)
                {
                    tempY = announePosittionBase;
                }

                announcePanel.localPosition = new Vector3(announcePanel.localPosition.x, tempY, announcePanel.localPosition.z);
            }
        }
    }

    /// <summary>
    /// If the title's first-visit tutorial is still due, this opens a web-view popup for each
    /// web-view banner whose tutorial id is 1. It then marks the tutorial as used for that title.
    /// </summary>
    void ShowTutorialLp() {
        //はじめて開いた場合にチュートリアルを表示する.
        bool isFirst = UserDao.GetDtoTutoriaDisplay(TutorialType.TitleSceneFirstTime,
            SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1));

        if (isFirst) {
            int titleId = SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1);
            var titleBannerList = MasterDao.MTitleAnnounceBannerDao.GetDtoListTitle(SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1));
            foreach (MTitleAnnounceBannerDto bannerDto in titleBannerList) {
                if (bannerDto.ActionType == MTitleAnnounceBannerDto.ACTION_TYPE.WEB_VIEW &&
                    bannerDto.TutorialId == 1) {
                    GameObject openPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"),
                        null);
                    WebViewPopup WebviewPopup = openPopup.GetComponent<WebViewPopup>();
                    WebviewPopup.SetUrl(bannerDto.ActionData);
                }
            }
            StartCoroutine(TutorialUpdateDao.Using (TutorialType.TitleSceneFirstTime,
                true, SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID,
                1)));
        }

    }

    public void OnTutorialSelectCharaClose () {
        // Expects the character tutorial object by name under the main camera. It is destroyed
        // before the tutorial is recorded as done.
        GameObject target = GameObject.Find ("UIRoot/MainCamera").transform.Find (TUTORIAL_PREFAB_NAME).gameObject;
        Destroy (target);
        StartCoroutine (TutorialUpdateDao.Using (TutorialType.TitleSceneSelectChara, true, 0));
    }

    /// <summary>
    /// If the favorite-series tutorial is due, this builds its overlay under the main camera. It
    /// starts at step one, with the first mask and caption shown and the second caption hidden. The
    /// counter is moved forward so the first background click goes to step two.
    /// </summary>
    public void ShowTutorialTitle () {
        bool isDisplay = UserDao.GetDtoTutoriaDisplay (TutorialType.TitleSceneRegistTitle, 0);

        if (isDisplay) {
            GameObject prefab = (GameObject)Resources.Load ("Prefabs/Panel/Tutorial/" + TUTORIAL_FAVORITE_PREFAB_NAME);
            GameObject t = GameObject.Instantiate (prefab);
            t.name = TUTORIAL_FAVORITE_PREFAB_NAME;
            t.transform.parent = GameObject.Find ("UIRoot/MainCamera").transform;
            t.transform.Find ("TutorialMask1").gameObject.SetActive (true);
            t.transform.Find ("CaptionSprite1").gameObject.SetActive (true);
            // Setting transform.parent keeps the world scale and so can change the local scale.
            // The local scale is therefore reset to 1 afterwards.
            Vector3 moji2 = t.transform.localScale; 
            moji2 = new Vector3 (1, 1, 1); 
            t.transform.localScale = moji2; 
            EventDelegate trigger;
            trigger = new EventDelegate(this,"OnTutorialTitleFavorite");
            UIEventTrigger eventTrigger = t.transform.Find("BackGround").GetComponent<UIEventTrigger>();
            eventTrigger.onClick.Add(trigger);
            t.transform.Find ("CaptionSprite1/Label").GetComponent<UILabel> ().text = Message.TutorialMessage22;
            t.transform.Find ("CaptionSprite2/Label").GetComponent<UILabel> ().text = Message.TutorialMessage23;
            t.transform.Find ("CaptionSprite2").gameObject.SetActive (false);
            tutorialFavoriteCnt++;
        }
    }

    /// <summary>
    /// With the counter at 1, a click moves to the second mask and caption. Any other value removes
    /// the overlay and records the tutorial as done. The counter is moved forward either way.
    /// </summary>
    public void OnTutorialTitleFavorite () {

        GameObject t = GameObject.Find ("UIRoot/MainCamera/TitleFavoriteTutorial").gameObject;
        switch (tutorialFavoriteCnt) {
            case 1:
            t.transform.Find ("TutorialMask1").gameObject.SetActive (false);
            t.transform.Find ("TutorialMask2").gameObject.SetActive (true);
            t.transform.Find ("CaptionSprite1").gameObject.SetActive (false);
            t.transform.Find ("CaptionSprite2").gameObject.SetActive (true);
            break;
            default:
            GameObject target = GameObject.Find ("UIRoot/MainCamera").transform.Find (TUTORIAL_FAVORITE_PREFAB_NAME).gameObject;
            Destroy (target);
            StartCoroutine (TutorialUpdateDao.Using (TutorialType.TitleSceneRegistTitle, true, 0));
            break;
        }
        tutorialFavoriteCnt++;
    }

    /// <summary>
    /// Records where a drag began and shows the scroll-to-top button.
    /// </summary>
    public void OnDragStart(){
        mBeforeX = Input.mousePosition.x;
        mBeforeY = Input.mousePosition.y;
        isScroll = true;
        ShowScrollButton ();
    }

    /// <summary>
    /// Treats the drag as a swipe only if the pointer moved horizontally and no more than 50 pixels
    /// vertically. For example, a start x of 300 and an end x of 200 give 100, which is at least
    /// 70, so the next tab to the right is opened. An end x of 400 gives -100, so the tab to the
    /// left is opened. Smaller moves are ignored.
    /// </summary>
    public void FricChangeTab(){
        mTotalY = Mathf.Abs (Input.mousePosition.y - mBeforeY);
        if (mBeforeX != Input.mousePosition.x && mTotalY <= 50f) {
            mTotalX = mBeforeX-Input.mousePosition.x;
            if (mTotalX >= 70) {
                //右側にスワイプした
                if (nowTab == tab.TOP) {
                    OnTab (tab.MAIN);
                } else if (nowTab == tab.MAIN && subTabValid) {
                    OnTab (tab.SUB);
                }
            } else if (mTotalX <= -70) {
                //左側にスワイプした
                if (nowTab == tab.MAIN) {
                    OnTab (tab.TOP);
                } else if (nowTab == tab.SUB) {
                    OnTab (tab.MAIN);
                }
            }
        }
        isScroll = false;
        // After the drag, the button's hide check is scheduled again.
        Invoke ("StartHideScrollButton", 1f);
    }

    public void OnTopLinkButton (){
        StartCoroutine (MoveScrollTop ());
    }

    /// <summary>
    /// Scrolls the current tab back to its top. It pins the panel at y 0 and tweens the slide
    /// container from the current y to 0. The pinning lasts only as long as the announce bar's
    /// return tween, and ends on the next frame if the bar is already at its base.
    /// </summary>
    IEnumerator MoveScrollTop()
    {
        scrollView.DisableSpring();
        scrollView.dragEffect = UIScrollView.DragEffect.None;

        Vector3 panelPosition = new Vector3(scrollPanel.localPosition.x, 0, scrollPanel.localPosition.z);
        UIPanel scrollPanelClass = scrollPanel.GetComponent<UIPanel>();
        scrollPanelClass.clipOffset = Vector2.zero;

        float wait = 0;

        if (announcePanel.localPosition.y != announePosittionBase)
        {
            TweenPosition tween = announcePanel.GetComponent<TweenPosition>();
            tween.from = announcePanel.localPosition;
            tween.to = new Vector3(announcePanel.localPosition.x, announePosittionBase, announcePanel.localPosition.z);
            tween.ResetToBeginning();
            tween.PlayForward();
            wait = tween.duration;
        }

        if (nowTab == tab.TOP)
        {
            slideTween.from = new Vector3(-containerPositionTop.x, scrollPanel.localPosition.y, 0);
            slideTween.to = new Vector3(-containerPositionTop.x, 0, 0);
        }
        else if (nowTab == tab.MAIN)
        {
            slideTween.from = new Vector3(-containerPositionMain.x, scrollPanel.localPosition.y, 0);
            slideTween.to = new Vector3(-containerPositionMain.x, 0, 0);
        }
        else if (nowTab == tab.SUB)
        {
            slideTween.from = new Vector3(-containerPositionSub.x, scrollPanel.localPosition.y, 0);
            slideTween.to = new Vector3(-containerPositionSub.x, 0, 0);
        }

        scrollPanel.localPosition = panelPosition;

        slideTween.ResetToBeginning();
        slideTween.PlayForward();
        scrollPositionBefore = scrollPanel.localPosition.y;

        float timer = 0;
        while (true)
        {
            timer += Time.deltaTime;
            if (wait < timer)
            {
                break;
            }
            scrollPanel.localPosition = panelPosition;
            scrollPanelClass.clipOffset = Vector2.zero;
            scrollPositionBefore = scrollPanel.localPosition.y;
            yield return null;
        }

        UIPanel panel = GameObject.Find("UIRoot/MainCamera/ControllPanel").GetComponent<UIPanel>();
        panel.clipping = UIDrawCall.Clipping.SoftClip;
        scrollView.dragEffect = UIScrollView.DragEffect.MomentumAndSpring;
    }

	/// <summary>
	/// Makes the button fully opaque and visible, then schedules a hide check one second later.
	/// </summary>
	public void ShowScrollButton(){
		topLinkButton.GetComponent<UISprite> ().alpha = 1f;
		topLinkButton.gameObject.SetActive(true);
		Invoke ("StartHideScrollButton", 1f);
	}

	public void StartHideScrollButton(){
		StartCoroutine(CheckIsScroll());
	}

	/// <summary>
	/// Waits three seconds. If a new drag starts in that time, it stops and leaves the button
	/// showing. Otherwise it fades the button out.
	/// </summary>
	IEnumerator CheckIsScroll(){
		float startTime = Time.time;
		float duration = 3f;

		while(Time.time - startTime < duration){
			if (isScroll) {
				yield break;
			}
			yield return 0;
		}
		StartCoroutine (HideScrollBar ());
	}

	IEnumerator HideScrollBar(){

		float startTime = Time.time;
		float duration = 0.3f;
		float alphaBase = 1f;

		while(Time.time - startTime < duration){
			// Alpha falls linearly from 1 to 0 over 0.3 seconds. For example, at 0.15 seconds it
			// is 1 - 0.5 = 0.5. The button is then deactivated.
			topLinkButton.GetComponent<UISprite>().alpha = alphaBase - alphaBase * animCurve.Evaluate((Time.time - startTime)/duration);
			yield return 0;
		}
		topLinkButton.gameObject.SetActive(false);
	}
}
