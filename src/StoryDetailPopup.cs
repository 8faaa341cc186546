/*
 * Drives the story detail popup. Once a story is chosen, it waits for the detail request through
 * StoryDetailDao. It then fills an information panel of action buttons, a grid of chapter buttons,
 * an album thumbnail grid and a review list, all tinted with the title colors from
 * MasterDao.MTitleDao. The same instance is reused to move to the previous, next or prologue
 * story: a tap sets isRoll, RedisplayAnimation fades the panel out, the fade's finish callback
 * PopupPanelFinish calls Redisplay, and Redisplay reruns ShowStoryPopupTask, which rebuilds every
 * section and fades back in. Taps are bound with NGUI EventDelegates that name a method of this
 * class and fill its parameters by position. Session flags record whether the popup came from the
 * bookshelf or a campaign, so closing and redisplaying keep that context.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// ストーリー詳細のポップアップを表示するクラス
/// </summary>
public class StoryDetailPopup : MonoBehaviour {

	// Transform参照用オブジェクト
	private Transform storyTab;
	/// <summary>
	/// These transforms are looked up by child name once in Awake. The tab setup methods keep them
	/// and rebuild only their children on each show, so renaming a child in the prefab breaks the
	/// lookup at startup.
	/// </summary>
	private Transform albumTab;
	private Transform reviewTab;
	private Transform storyGrid;
	private Transform albumGrid;
	private Transform reviewTable;
	private Transform informationPanel;

	// コンポーネント
	[SerializeField] private Transform scrollPanel = null;
	/// <summary>
	/// Both serialized panels carry a TweenAlpha that RedisplayAnimation drives together. Only
	/// popupPanel's tween has the PopupPanelFinish callback, so the panel fade alone decides when
	/// the next story is loaded.
	/// </summary>
	[SerializeField] private Transform popupPanel = null;
	[SerializeField] private Transform popupBackGround = null;

	// プレハブ
	private GameObject episodeButtonBase;
	/// <summary>
	/// Template objects placed inside the tabs. Clones are parented to the grids or the table, and
	/// the SetStoryTab and SetAlbumTab methods hide the templates afterwards so they take no space
	/// in the layout.
	/// </summary>
	private GameObject albumButtonBase;
	private GameObject balanceObjectBase;
	private GameObject endSetPanelBase;
	private GameObject reviewBase;
	private GameObject SNSBase;
	/// <summary>
	/// Captured in Awake before any change. SetInformationPanel offsets the "Chapter" icon from
	/// these originals rather than from its current values, so repeated redisplays do not add up
	/// the shift.
	/// </summary>
	private Vector3 loveChoiceIconDefaultPosition;
	private int loveChoiceIconDefaultWidth;

	/// <summary>
	/// Assigned in SetInformationPanel, not in Awake. SetReview, ChangeBestStoryIcon and the
	/// best-story tap handlers therefore depend on SetInformationPanel having run for the current
	/// story.
	/// </summary>
	private Transform buttonBestStory;
	private Transform bestStoryPanel;
	private const int FAVORITE_ON = 1;											// お気に入りフラグ：オン
	private const int FAVORITE_OFF = 0;											// お気に入りフラグ：オフ
	private const int FLAG_ON = 1;												// フラグ：オン
	private const int FLAG_OFF = 0;												// フラグ：オフ
	private const string BEST_RANK_ICON_NAME = "rank_icon_0";                   // ベストランクアイコン
	/// <summary>
	/// Default y positions for the information buttons. They are written back at the start of every
	/// SetInformationPanel run, which undoes any earlier play-limit offset before a new one is
	/// added.
	/// </summary>
	private const float BUTTON1_DEFAULT_Y = 100.3f;                             // ボタン１のデフォルト時y
	private const float BUTTON2_DEFAULT_Y = 47.1f;                              // ボタン２のデフォルト時y
	private const float BUTTON3_DEFAULT_Y = -5.4f;                              // ボタン３のデフォルト時y
	private const float BUTTON5_DEFAULT_Y = -5.4f;                              // ベストストーリーボタンのデフォルト時y
	/// <summary>
	/// Offsets added to a button's current y, not absolute positions. They are applied at most once
	/// per run because the defaults above are restored first.
	/// </summary>
	private const float BUTTON1_LOVECHOICE_DISPLAY_Y = 8.5f;                    // ボタン１のラブチョイスアイコン時y
	private const float BUTTON2_LOVECHOICE_DISPLAY_Y = 7.0f;                    // ボタン２のラブチョイスアイコン時y
	private const float BUTTON3_LOVECHOICE_DISPLAY_Y = -3.0f;                   // ボタン３のラブチョイスアイコン時y
	private const float BUTTON5_LOVECHOICE_DISPLAY_Y = -3.0f;                   // ベストストーリーボタンのラブチョイスアイコン時y

	// 画面表示用パラメータ
	private int gstory;															// 選択したストーリー
	private int favorite;														// お気に入り
	/// <summary>
	/// Step counters for the two multi-step tutorials. They only grow and are not reset, so every
	/// tap after the first takes the closing branch of its handler.
	/// </summary>
	private int tutorialCnt;                                                    // チュートリアル用カウント数
	private int playLimitTutorialCnt;                                           // 時間制限で250ptが解放されたときのチュートリアル用カウント数

	// チャプタータイプ
	private const int CHAPTER_TYPE_FREE = 1;									// 1: 無料
	private const int CHAPTER_CLEAR_TYPE_NOT_CLEARED = 0;						// 0: 未クリア
	private const int CHAPTER_CLEAR_TYPE_CLEAR = 1;								// 1: クリア
	private const int CHAPTER_CLEAR_TYPE_ALBUM_CLEAR = 2;						// 2: アルバム取得済みクリア
	/// <summary>
	/// Copied from the fetched story in SetInformationPanel. OnTapTitleButton passes it to the
	/// title scene, and the movie handler passes it to the movie panel.
	/// </summary>
	private int titleId;                                                        // 画面表示用タイトルID
	/// <summary>
	/// Cleared at the start of SetStoryTab and set by CreateEpisodeButton on the first qualifying
	/// chapter, so only one chapter's start event is added to Button1 per rebuild.
	/// </summary>
	private bool hasSetFreeChapter;												// 無料チャプターセットしたかどうか

	// アルバムタイプ
	private const int ALBUM_TYPE_STILL = 1;										// 1: 静止画
	private const int ALBUM_TYPE_MOVIE = 2;										// 2: 動画
	private const int ALBUM_TYPE_VOICE = 3;										// 3: ボイス音のみ
	private const int ALBUM_TYPE_LIVE2D = 4;									// 4: Live2d再生

	// エピソードのリリースタイプ
	private const int CHAPTER_RELEASE_TYPE_NO = 0;                              // 0 : チャプターを未解放
	private const int CHAPTER_RELEASE_TYPE_FREE = 1;                            // 1 : チャプターが無料
	private const int CHAPTER_RELEASE_TYPE_EXCHANGE = 2;                        // 2 : チャプターが要交換
	private const int CHAPTER_RELEASE_TYPE_ALREADY_EXCHANGE = 3;                // 3 : チャプターは既に交換済み
	private const int CHAPTER_RELEASE_TYPE_REWARD = 4;                          // 4 : チャプターが広告リワード再生
	/// <summary>
	/// Public, and compared against both mGstoryDto.StoryType and a chapter's ReleaseType. Value 5
	/// therefore means a reward-unlocked kind at the story level and at the chapter level.
	/// </summary>
	public const int CHAPTER_RELEASE_TYPE_REWARD_CHAPTER = 5;				    // 5 : チャプターが広告リワード解放

	// ベストストーリーランク
	private int bestStoryRank;                                                  // 端末ユーザーが設定するランク
	private const int BEST_RANK_UNSELECTED = 0;                                 // 未選択はパネル表示用として便宜的に与える値
	private const int BEST_RANK_1 = 1;                                          // ランク1はサーバーへ送信する値
	private const int BEST_RANK_2 = 2;                                          // ランク2はサーバーへ送信する値
	private const int BEST_RANK_3 = 3;                                          // ランク3はサーバーへ送信する値

    // タイムゲート解放ストーリーのデフォルトデート
    private const string DEFAULT_DATE = "0000-00-00 00:00:00";                  // デフォルト日時

    // ダウンロード処理用パラメータ
    private MTitleDto mTitleDto;
	/// <summary>
	/// isBookshelf and isCampaign are set only by the three public show methods. Redisplay and
	/// OnCloseButton check isBookshelf first, so isBookshelf wins when both are true.
	/// </summary>
	private bool isBookshelf;													// 本棚からストーリー詳細を開いたフラグ
	private bool isCampaign;													// キャンペーンからストーリー詳細を開いたフラグ
	/// <summary>
	/// Guard against double taps while a story switch is running. It is set by the previous, next
	/// and prologue handlers and cleared in Redisplay.
	/// </summary>
	private bool isRoll;														// 画面切替の制御を行うフラグ
	/// <summary>
	/// Target story for the pending fade-out. It is meaningful only while isErase is true and is
	/// consumed by PopupPanelFinish.
	/// </summary>
	private int moveGstoryId;													// 移動先ストーリーID
	private bool isErase;														// 現在のストーリーの終了を行うフラグ

	// ラブチョイスバンドのパラメータ
	private bool purchaseBundleFlag;                                            // バンドとして購入しているかどうかのフラグ
	private string bundleProductName;                                           // バンド購入時の製品名
	private string nowBundleType;                                               // バンドの種別

	// レビューリスト用パラメータ
	private const int REVIEW_DISPLAY_NUMBER = 2;								// レビュー表示数
	private const int REVIEW_DEFAULT_LINE = 5;                                  // レビュー表示最大行数
	/// <summary>
	/// Comment heights above this count as long, and such a review adds REVIEW_DEFAULT_SIZE / 2 to
	/// the tab size. Integer division makes that 78. Heights at or below REVIEW_MIN_SIZE add a flat
	/// 20.
	/// </summary>
	private const int REVIEW_DEFAULT_SIZE = 156;								// レビュー表示の最大サイズ(コメント文の先頭)
	private const int REVIEW_MIN_SIZE = 40;										// レビュー表示の最小サイズ(コメント文の先頭)
	/// <summary>
	/// Local position the review table is reset to after repositioning in SetReivewTab, so the list
	/// always starts at the same offset inside the review tab.
	/// </summary>
	private readonly Vector3 REVIEW_LIST_POSITION = new Vector3(0f, -44f, 0f);	// レビュー表示の位置
	/// <summary>
	/// Story id handed to StoryReviewPanel when the review button is tapped. It is set in
	/// SetInformationPanel from the fetched story.
	/// </summary>
	private int displayReviewId;												// 表示しているレビューのストーリーID

	// 共通パラメータ
	private const string ICON_POINT_NAME = "story_detail_icon_point_en";
    /// <summary>
    /// Running height total for the review tab background. It is zeroed in SetReivewTab, increased
    /// by each CreateReview call and by the see-more entry, then padded by 50 before being applied.
    /// </summary>
    private float reviewTabSize;												// レビュータブの総サイズ

	/// <summary>
	/// 起動時処理
	/// </summary>
	void Awake () {

		// Component生成
		informationPanel = scrollPanel.Find ("InformationPanel");
		// Awake resolves every named child once and reads the bundle purchase left in the session.
		// Before that it binds PopupPanelFinish to the end of popupPanel's alpha tween, which is
		// how a fade-out leads to the next story being loaded.
		storyTab = scrollPanel.Find ("StoryTab");
		albumTab = scrollPanel.Find ("AlbumTab");
		reviewTab = scrollPanel.Find ("ReviewTab");
		storyGrid = storyTab.Find ("StoryGrid");
		albumGrid = albumTab.Find ("ThumbnailGrid");
		reviewTable = reviewTab.Find ("ReviewTable");

		// Prefab生成
		episodeButtonBase = storyTab.Find ("EpisodeButtonBase").gameObject;
		albumButtonBase = albumTab.Find ("ThumbnailButtonBase").gameObject;
		balanceObjectBase = storyTab.Find ("BalanceObjectBase").gameObject;
		endSetPanelBase = storyTab.Find ("EndSetPanel").gameObject;
		reviewBase = reviewTab.Find ("ReviewBase").gameObject;
		SNSBase = scrollPanel.Find ("SNSPanel").gameObject;
		// Keeps the Chapter icon's original position and width so later shifts and widenings can
		// be computed from fixed values.
		Transform loveChoiceIcon = informationPanel.Find ("Chapter");
		loveChoiceIconDefaultPosition = loveChoiceIcon.localPosition;
		loveChoiceIconDefaultWidth = loveChoiceIcon.GetComponent<UISprite> ().width;

		// コールバック設定
		EventDelegate.Set(popupPanel.gameObject.GetComponent<TweenAlpha> ().onFinished,
			new EventDelegate.Callback(PopupPanelFinish));

		// ラブチョイスバンド購入後か
		if (SessionData.Get<List<string>> (SessionDataKey.BUNDLE_PRODUCT_NANE) != null) {
			// The session list holds the bundle type at index 0 and the product name at index 1.
			// The entry is deleted right after reading, so only the first popup opened after a
			// purchase sees it.
			List<string> bundleInformation = SessionData.Get<List<string>> (SessionDataKey.BUNDLE_PRODUCT_NANE);
			purchaseBundleFlag        = true;
			nowBundleType             = bundleInformation[0];
			bundleProductName         = bundleInformation[1];
			SessionData.Delete (SessionDataKey.BUNDLE_PRODUCT_NANE);
		}
	}

	/// <summary>
	/// チュートリアル開始処理
	/// </summary>
	public void ShowTutorial() {

		// 時間解放ストーリーの途中か
		//   DEFAULT_DATE:  0000-00-00 00:00:00 （デフォルトの初期値）
		if (StoryDetailDao.PlayLimitInfo == null) {

			// 通常のストーリー詳細チュートリアルを開始
			ShowTutorialStoryDetail ();
		} else {

			// 時間解放ストーリー未完了
			if (StoryDetailDao.PlayLimitInfo.NextReleaseTime == DEFAULT_DATE ||
				StoryDetailDao.PlayLimitInfo.NextChapterId == 0) {

				// チュートリアルを開始
				ShowTutorialPlayLimit();

			// 時間解放ストーリー完了後
			} else {

				// チュートリアルを開始
				ShowTutorialPlayLimitAfter();
			}
		}
	}

	/// <summary>
	/// ストーリー詳細のチュートリアル開始処理
	/// </summary>
	private void ShowTutorialStoryDetail() {

		// チュートリアル表示のデータ取得
		bool tutorialFlag = UserDao.GetDtoTutoriaDisplay (
			TutorialType.StoryDetailPopupFirstTime, StoryDetailPopup.FLAG_OFF);

		// First-time tutorial. It runs when ShowTutorial finds no play-limit info. When the
		// tutorial flag allows display, it raises the mask and panel, shows the first message, and
		// immediately records the tutorial as seen, so it does not reappear even if the player
		// leaves before the second step.
		GameObject tutorialPanelObj = transform.Find("TutorialPanel").gameObject;

		// パネルタップ時に縮小エフェクトを消す
		tutorialPanelObj.transform.Find ("Background").GetComponent<UIButton> ().tweenTarget = null;

		// チュートリアル表示可？
		if (tutorialFlag) {

			// マスク、パネルレイヤーを上げる
			transform.Find ("TutorialMask").gameObject.SetActive (true);
			tutorialPanelObj.SetActive (true);

			// チュートリアル表示
			tutorialPanelObj.transform.Find ("MessageLabel1").gameObject.SetActive (true);
			tutorialPanelObj.transform.Find ("MessageLabel2").gameObject.SetActive (false);
			tutorialPanelObj.transform.Find ("MessageLabel1/Label").GetComponent<UILabel>().text = 
				Message.TutorialMessage1;

			// チュートリアル表示しない設定
			StartCoroutine (TutorialUpdateDao.Using (
				TutorialType.StoryDetailPopupFirstTime, true, FLAG_OFF));

		} else {

			// チュートリアル非表示
			tutorialPanelObj.SetActive (false);
			transform.Find ("TutorialMask").gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// 時間制限の途中のチュートリアル開始処理
	/// </summary>
	private void ShowTutorialPlayLimit() {

		// チュートリアル表示のデータ取得
		bool tutorialFlag = UserDao.GetDtoTutoriaDisplay (
			TutorialType.StoryDetailPopupPlayLimitFirstTime, StoryDetailPopup.FLAG_OFF);

		// Used when play-limit info exists but no chapter has been scheduled yet, meaning the
		// release time equals DEFAULT_DATE or the next chapter id is 0. Unlike the other
		// tutorials, it is recorded as seen only on the second background tap in
		// OntapPlayLimitTutorialBackground.
		GameObject playLimitTutorialPanelObj = transform.Find ("PlayLimitTutorialPanel").gameObject;

		// パネルタップ時に縮小エフェクトを消す
		playLimitTutorialPanelObj.transform.Find ("Background").GetComponent<UIButton> ().tweenTarget = null;

		// チュートリアル表示可？
		if (tutorialFlag) {

			// マスク、パネルレイヤーを上げる
			transform.Find ("PlayLimitTutorialMask1").gameObject.SetActive (true);
			playLimitTutorialPanelObj.SetActive (true);

			// チュートリアル表示
			playLimitTutorialPanelObj.transform.Find ("MessageLabel1").gameObject.SetActive (true);
			playLimitTutorialPanelObj.transform.Find ("MessageLabel2").gameObject.SetActive (false);
			playLimitTutorialPanelObj.transform.Find ("MessageLabel1/Label").GetComponent<UILabel>().text = 
				Message.PlayLimitTutorialMessage1;

		} else {

			// チュートリアル非表示
			playLimitTutorialPanelObj.SetActive (false);
			transform.Find ("PlayLimitTutorialMask1").gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// 時間制限の解放後チュートリアル開始処理
	/// </summary>
	private void ShowTutorialPlayLimitAfter() {

		// チュートリアル表示のデータ取得
		bool tutorialFlag = UserDao.GetDtoTutoriaDisplay (
			TutorialType.StoryDetailPopupPlayLimitReadAfter, StoryDetailPopup.FLAG_OFF);

		// Shown when play-limit info already has a real release time and a next chapter. It is
		// single-step: it is marked as seen here, and one tap on its background closes it.
		GameObject playLimitTutorialPanelObj = transform.Find ("PlayLimitAfterTutorialPanel").gameObject;

		// パネルタップ時に縮小エフェクトを消す
		playLimitTutorialPanelObj.transform.Find ("Background").GetComponent<UIButton> ().tweenTarget = null;

		// チュートリアル表示可？
		if (tutorialFlag) {

			// マスク、パネルレイヤーを上げる
			transform.Find ("PlayLimitTutorialMask3").gameObject.SetActive (true);
			playLimitTutorialPanelObj.SetActive (true);

			// チュートリアル表示
			playLimitTutorialPanelObj.transform.Find ("MessageLabel3").gameObject.SetActive (true);
			playLimitTutorialPanelObj.transform.Find ("MessageLabel3/Label").GetComponent<UILabel>().text = 
				Message.PlayLimitTutorialMessage3;

			// チュートリアル表示しない設定
			StartCoroutine (TutorialUpdateDao.Using (
				TutorialType.StoryDetailPopupPlayLimitReadAfter, true, FLAG_OFF));

		} else {

			// チュートリアル非表示
			playLimitTutorialPanelObj.SetActive (false);
			transform.Find ("PlayLimitTutorialMask3").gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// ストーリー詳細のポップアップを表示
	/// </summary>
	public void ShowStoryDetailPopup(int gstoryId) {

		// Plain entry point, for example from home. It clears both origin flags and isRoll, then
		// starts the asynchronous build.
		isBookshelf = false;
		isCampaign = false;
		isRoll = false;
		StartCoroutine(ShowStoryPopupTask(gstoryId));
	}

	/// <summary>
	/// Bookshelf entry point. isCampaign is not touched, but every reader checks isBookshelf first,
	/// so a leftover campaign flag has no effect while this is set.
	/// </summary>
	public void ShowStoryDetailPopupFromBookshelf(int gstoryId)
	{
		isBookshelf = true;
		isRoll = false;
		StartCoroutine(ShowStoryPopupTask(gstoryId));
	}

	/// <summary>
	/// Campaign entry point. Redisplay later stores the shown story id under the campaign key.
	/// </summary>
	public void ShowStoryDetailPopupFromCampaign(int gstoryId)
	{
		isBookshelf = false;
		isCampaign = true;
		isRoll = false;
		StartCoroutine(ShowStoryPopupTask(gstoryId));
	}

	/// <summary>
	/// ストーリー詳細のポップアップを表示のタスク
	/// </summary>
	/// <param name="storyId">表示するストーリーのGストーリーID</param>
	private IEnumerator ShowStoryPopupTask(int storyId) {

		// タップログを送信
		sendTapLogOfTapStoryDetailFromHome (storyId);
		// The event log payload is pipe-delimited; story 123 gives "|story=123|".
		string event_get = "|story=" + storyId + "|";
		StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.PopupView, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "StoryDetailPopup", "", event_get));

		// 詳細取得するまで画面は表示しない
		Transform popupPanelObj = transform.Find ("PopupPanel");
		// Both halves are hidden until the detail request completes, so the previous story's
		// contents or empty widgets never show during the wait.
		Transform popupBgObj = transform.Find ("PopupBackGround");
		popupPanelObj.gameObject.SetActive (false);
		popupBgObj.gameObject.SetActive (false);

		// リクエスト用のパラメータをセット
		Dictionary<string, object> sendDic = new Dictionary<string, object> ();
		// Request body for the detail API. The story id is sent together with a fixed
		// reward_chapter_appli_flag of 1.
		sendDic.Add ("gstory_id", storyId);
		sendDic.Add ("reward_chapter_appli_flag", 1);

		// With an active ticket, the list of stories covered by the ticket is fetched and awaited
		// first. SetInformationPanel and CreateEpisodeButton later test
		// UnlimitedTicketStoryListDao.GstoryIdList for this story.
		if (UserDao.UnlimitedTicketInfo != null)
		{
			// 参考書付きストーリー一覧を取得する
			Dictionary<string, object> sendIdDic = new Dictionary<string, object>();
			sendIdDic.Add ("m_unlimited_ticket_id", UserDao.UnlimitedTicketInfo.UnlimitedTicketId);
			yield return StartCoroutine (UnlimitedTicketStoryListDao.Using (sendIdDic));
		}

		// 参考書付きストーリーを表示中に読了したかどうか
		if (UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == 2)
		{
			// Ticket status 2 is the case that UnlimitedTicketFinishPopup reports as finished. The
			// footer is told to refresh its ticket display before that popup opens.
			GameObject footerManagerObj = GameObject.Find ("HeaderFooterPanel");
			HeaderFooterPanel footerManager = footerManagerObj.GetComponent<HeaderFooterPanel> ();
			footerManager.SetUnlimitedTicket ();
		}

		//  参考書付きストーリーの読了状況を表示するメッセージポップアップ
		UnlimitedTicketFinishPopup(storyId);

		MessagePopup messagepopup = FindObjectOfType<MessagePopup>();
		while(messagepopup != null){
			yield return null;
		}

		// ストーリー取得
		yield return StartCoroutine(StoryDetailDao.Using (sendDic));

		// 詳細取得が終わり次第，画面表示
		popupPanelObj.gameObject.SetActive (true);
		// Shown again only after StoryDetailDao holds the new story, because every Set method
		// below reads from it.
		popupBgObj.gameObject.SetActive (true);

		// 推薦コメントがあったら「まだ見たことがない」ビットにしておく.
		PrefsCustomData.Set ("RECCOMEND_DATA", storyId, 25);
		// Both preference marks are set for this story with the same argument, 25. The second mark
		// is removed again just below when the story is free or already bought.
		PrefsCustomData.Set ("RECCOMEND_NOT_BUY_DATA", storyId, 25);

		// ストーリーが無料もしくはまだ未購入の場合「まだ購入したことがない」ビットにしないように．
		if ((StoryDetailDao.GStoryinfo.StoryExchangeFlag == 0) || (StoryDetailDao.GStoryinfo.StoryExCompFlag == 1)) {
			// StoryExchangeFlag 0 is treated as free and StoryExCompFlag 1 as already exchanged.
			// In either case the "not bought" mark is dropped.
			PrefsCustomData.Remove ("RECCOMEND_NOT_BUY_DATA", storyId);
		}

		// 参照用パラメータを初期化
		gstory = storyId;
		// favorite is kept locally because FavoriteTask sends it and then replaces it with the
		// server's answer.
		favorite = StoryDetailDao.GStoryinfo.FavoriteFlag;

		// ランディングページが設定されているかどうか
		if (StoryDetailDao.GStoryinfo.LpUrl != null && StoryDetailDao.GStoryinfo.StoryDetailHistoryFlag == 1) {
			// A landing page with StoryDetailHistoryFlag 1 opens in a web view right away, on top
			// of this popup. The LandingPageButton shown later reopens it on demand.
			GameObject popup = CommonPopupManager.ShowPopup (
				Resources.Load<GameObject> ("Prefabs/Popup/WebViewPopup"));
			popup.GetComponent<WebViewPopup> ().SetUrl (StoryDetailDao.GStoryinfo.LpUrl);
		}

		// 次/前のストーリーボタン設定
		scrollPanel.Find ("PreviousPanel").gameObject.SetActive (StoryDetailDao.GStoryinfo.BackGstoryId != 0);
		// Visibility of the previous and next panels must be set here, before SetStoryTab, which
		// reads activeSelf to choose positions and ribbon animations.
		scrollPanel.Find ("NextPanel").gameObject.SetActive (StoryDetailDao.GStoryinfo.NextGstoryId != 0);

		// それぞれの領域の設定
		SetInformationPanel();
		// Order matters. SetInformationPanel loads mTitleDto and the best-story transforms that
		// the others use. SetStoryTab must run after it so CreateEpisodeButton can add the first
		// chapter's start event to the Button1 prepared there. SetReview hides review parts before
		// the review coroutine would fill them.
		SetStoryTab ();
		SetAlbumTab ();
		SetReview ();
		// The review list is built in a coroutine because it waits briefly before measuring. It is
		// started only when reviews are enabled, and the method does not wait for it to finish.
		if (MasterDao.FunctionDao.isEnableReview ()) {
			StartCoroutine (SetReivewTab ());
		}

		// ポータルページのカラーコードを設定

		// 最下段のタイトルページに戻るボタン
		SetShadowButtonColor (scrollPanel.Find("TitlePanel/TitleButton"), mTitleDto.BgColor4, mTitleDto.BgColor4,
			mTitleDto.TextColor2);
		// mTitleDto is reused from SetInformationPanel here, so these color calls depend on that
		// method having found the title.
		scrollPanel.Find ("TitlePanel/TitleButton/Label").GetComponent<UILabel> ().text = Message.ReturnTitleTopLabel;

		// 前/次へ戻る／進むボタン
		scrollPanel.Find ("PreviousPanel/PreviousStoryButton").GetComponent<UISprite> ().color = mTitleDto.BgColor1;
		// The remaining steps fade the panel in with RedisplayAnimation(false), which leaves
		// isErase false so PopupPanelFinish does nothing. Then ShowTutorial picks one of the three
		// tutorials from the play-limit info.
		scrollPanel.Find ("NextPanel/NextStoryButton").GetComponent<UISprite> ().color = mTitleDto.BgColor1;

		// ストーリーパネル切替アニメーション
		RedisplayAnimation (false);

		// チュートリアル開始
		ShowTutorial ();
	}

	/// <summary>
	/// INFORMATIONパネルの設定
	/// </summary>
	private void SetInformationPanel() {

		// ポータルページとしての背景テクスチャと背景色
		titleId = StoryDetailDao.GStoryinfo.TitleId;

		// MTitleMasterを取得
		mTitleDto = MasterDao.MTitleDao.GetDto (titleId);
		// Without a title row, the method stops here and leaves the information panel as the
		// previous story set it.
		if (mTitleDto == null) {
			return;
		}

		// マスタ情報取得
		MGstoryDto mGstoryDto = MasterDao.MGstoryDao.GetDto (StoryDetailDao.GStoryinfo.GstoryId);
		// The story master row is also required. Its StoryType, flags, rating and image drive the
		// choices below.
		if (mGstoryDto == null) {
			return;
		}

		// ポータルのテクスチャ画像設定
		string bgUrl = mTitleDto.ImgUrl;

		// ポータルページとしての背景色
		informationPanel.GetComponent<UISprite> ().color = mTitleDto.BgColor1;

        // ストーリー名表示
        UILabel storyNameLabel = informationPanel.Find ("StoryLabel").GetComponent<UILabel> ();
		// The name label gets the title's first text color. The caption below instead gets a color
		// prefix string, TextColor1Str, placed before its text.
		storyNameLabel.text = StoryDetailDao.GStoryinfo.GstoryName;
		storyNameLabel.color = mTitleDto.TextColor1;

        //Image
        StartCoroutine(CommonWebRequest.Texture(mGstoryDto.ImgUrl,
			(Texture2D texture) => {
			// The thumbnail arrives asynchronously. The callback assigns it whenever the download
			// finishes, possibly after the rest of the panel is already visible.
			informationPanel.Find ("ThumbnailTexture").GetComponent<UITexture> ().mainTexture = texture;
		}));

		// NEWマーク
		bool newMarkFlag = mGstoryDto.NewStoryFlag;
		informationPanel.transform.Find ("NewBand").gameObject.SetActive (newMarkFlag);

		// キャプション
		UILabel captionLabel = informationPanel.Find ("CaptionLabel").GetComponent<UILabel>();
		// The prefix string is placed directly before the caption text so the label renders in the
		// title color.
		captionLabel.text = mTitleDto.TextColor1Str + StoryDetailDao.GStoryinfo.Caption;

		// 序章設定のパネルを消す
		scrollPanel.Find ("FirstProloguePanel").gameObject.SetActive (false);

		// 「ポータルについて」ボタン
		Transform buttonInformation = informationPanel.Find ("Button0");

		// 「ポータルについて」ボタンの色変更
		SetShadowButtonColor (buttonInformation, mTitleDto.BgColor3, mTitleDto.BgColor2,
			mTitleDto.TextColor1);

		// 「ポータルについて」ボタンの文言変更
		UILabel button0Label = buttonInformation.Find ("Label").GetComponent<UILabel> ();
		button0Label.color = mTitleDto.TextColor1;
		button0Label.text = Message.TitleGuide;

		// ボタン1
		Transform button1 = informationPanel.Find ("Button1");
		// Each of the three buttons is reset to its default y, has its click list cleared and is
		// re-enabled. Redisplay reuses the same objects, and without the clear each redisplay
		// would add another start or exchange handler to the same tap.
		button1.localPosition = new Vector3 (button1.localPosition.x, BUTTON1_DEFAULT_Y, button1.localPosition.z);
		button1.GetComponent<UIEventTrigger> ().onClick.Clear ();
		button1.GetComponent<UIEventTrigger> ().enabled = true;
		SetShadowButtonColor (button1, mTitleDto.BgColor3, mTitleDto.BgColor2, mTitleDto.TextColor1);

		// ボタン2
		Transform button2 = informationPanel.Find ("Button2");
		button2.localPosition = new Vector3 (button2.localPosition.x, BUTTON2_DEFAULT_Y, button2.localPosition.z);
		button2.GetComponent<UIEventTrigger> ().onClick.Clear ();
		button2.GetComponent<UIEventTrigger> ().enabled = true;
		// The remaining-time label is hidden by default. Only the play-limit branch for a
		// scheduled next chapter shows it again.
		button2.Find ("Remaining").gameObject.SetActive (false);
		SetShadowButtonColor (button2, mTitleDto.BgColor3, mTitleDto.BgColor2, mTitleDto.TextColor1);

		// ボタン3
		Transform button3 = informationPanel.Find ("Button3");
		button3.localPosition = new Vector3 (button3.localPosition.x, BUTTON3_DEFAULT_Y, button3.localPosition.z);
		button3.GetComponent<UIEventTrigger> ().onClick.Clear ();
		button3.GetComponent<UIEventTrigger> ().enabled = true;
		SetShadowButtonColor (button3, mTitleDto.BgColor3, mTitleDto.BgColor2, mTitleDto.TextColor1);
		// The capacity label is hidden by default and shown only when the button becomes the bulk
		// download button.
		button3.Find ("Capacity").gameObject.SetActive (false);

		// ボタンBest　ラブチョイス用ボタン
		bestStoryPanel = informationPanel.Find ("BestStoryPanel");
		// The best-story button is reset to its default y like the others. Its click handler is
		// not cleared, so it is presumably bound in the prefab to OnTapBestStory.
		buttonBestStory = informationPanel.Find ("ButtonBestStory");
		buttonBestStory.localPosition = new Vector3 (buttonBestStory.localPosition.x, BUTTON5_DEFAULT_Y,
			buttonBestStory.localPosition.z);
		SetShadowButtonColor (buttonBestStory, mTitleDto.BgColor3, mTitleDto.BgColor2, mTitleDto.TextColor1);

		// ボタンの標準表示
		button1.gameObject.SetActive(true);
		// All three are shown first, and the branches below hide the ones that do not apply to
		// this story.
		button2.gameObject.SetActive(true);
		button3.gameObject.SetActive (true);

		// 解説ボタン
		storyTab.Find("DescriptionButton").gameObject.SetActive(false);

		// Landing page button label and underline take the title's first text color. The button is
		// shown only when the story has an LpUrl.
		Transform buttonLandingPage = informationPanel.Find ("LandingPageButton");
		UILabel buttonLandingPageLabel = buttonLandingPage.Find ("Label").GetComponent<UILabel> ();
        UISprite buttonLandingPageLine = buttonLandingPage.Find ("SubLabel").GetComponent<UISprite> ();
		buttonLandingPageLabel.text = Message.LandindPage;
		buttonLandingPageLabel.color = mTitleDto.TextColor1;
		buttonLandingPageLine.color = mTitleDto.TextColor1;

		// ランディングページボタン
		if (StoryDetailDao.GStoryinfo.LpUrl != null) {
			buttonLandingPage.gameObject.SetActive (true);
		} else {
			buttonLandingPage.gameObject.SetActive (false);
		}

        // 序章設定のパネルを表示制御する
        if(StoryDetailDao.PlayLimitInfo != null)
        {
            scrollPanel.Find("FirstProloguePanel").gameObject.SetActive(false);
        }
        else
        {
            if (StoryDetailDao.GStoryinfo.ProloguGstoryId != 0)
            {
                scrollPanel.Find("FirstProloguePanel").gameObject.SetActive(false);
            }
            else
            {
                scrollPanel.Find("FirstProloguePanel").gameObject.SetActive(false);
            }
        }

        // Button1 label and icon colors are set once here. Branches below may recolor them, for
        // example the unlimited-ticket branch and the play-limit case where Button1 takes
        // Button2's place.
        UILabel button1Label = button1.Find ("Label").GetComponent<UILabel>();
		button1Label.color = mTitleDto.TextColor1;
		button1.Find ("MarkSprite").GetComponent<UISprite> ().color = mTitleDto.TextColor4;

		// ストーリー閲覧ボタン処理
		if (StoryDetailDao.PlayLimitInfo != null) {

			// ボタン１
			button1Label.text = Message.ReadFirst;

			// Play-limit stories always label Button1 as read-first. If no chapter is scheduled
			// yet, it starts the first scenario directly. Otherwise it asks first through
			// StartPlayLimitFirstStory, because replaying from the start resets the time release.
			if (StoryDetailDao.PlayLimitInfo.NextReleaseTime == DEFAULT_DATE ||
				StoryDetailDao.PlayLimitInfo.NextChapterId == 0) {

				SetStoryEvent (button1.gameObject, StoryDetailDao.PlayLimitInfo.FirstScenarioId, 
					StoryDetailDao.PlayLimitInfo.NextChapterStoryType);
			} else {
				
				SetPlayLimitFirstStoryEvent (button1.gameObject, StoryDetailDao.PlayLimitInfo.FirstScenarioId);
			}

		} else if (StoryDetailDao.GStoryinfo.StoryExchangeFlag == FLAG_ON && StoryDetailDao.GStoryinfo.TrialStoryFlag == FLAG_ON && 
			StoryDetailDao.GStoryinfo.StoryExCompFlag == FLAG_OFF) {

			//ラブチョイスボーダのバンド制御
			if (StoryDetailDao.StoryBundleInfoDto != null && StoryDetailDao.StoryBundleInfoDto.BundleId != 0) {
				// Trial story not yet exchanged. A bundle takes priority over everything else:
				// Button1 opens the bundle detail, passing BundleId as the EventDelegate's first
				// parameter.
				button1Label.text = Message.StoryBundle;
				button1.Find ("MarkSprite").GetComponent<UISprite> ().spriteName = ICON_POINT_NAME;
				EventDelegate bundleInfo = new EventDelegate (this, "OnTapBundleInfo");
				bundleInfo.parameters[0].value = StoryDetailDao.StoryBundleInfoDto.BundleId;
				UIEventTrigger bundleEvent = button1.gameObject.GetComponent<UIEventTrigger> ();
				bundleEvent.onClick.Add (bundleInfo);
				//ラブチョイスバンドボーダのバルーン制御
				GameObject balloonObject = button1.Find ("BalloonObject").gameObject;
				balloonObject.SetActive (false);
				// The balloon is hidden first and shown only when the bundle has a caption, so a
				// story without one does not keep the previous story's balloon.
				if(!string.IsNullOrEmpty(StoryDetailDao.StoryBundleInfoDto.BundlStoryPopupCaption)){
					balloonObject.SetActive (true);
					UILabel balloonObjectLabel = balloonObject.transform.Find ("BalloonLabel").GetComponent<UILabel>();
					balloonObjectLabel.text = StoryDetailDao.StoryBundleInfoDto.BundlStoryPopupCaption;
				}
            }
            else if (UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == 1 && UnlimitedTicketStoryListDao.GstoryIdList.Contains(StoryDetailDao.GStoryinfo.GstoryId))
            {
                // With an active ticket (status 1) covering this story, Button1 gets the unlimited
                // label, a clock icon and the dark button colors. Its start event is added later
                // by CreateEpisodeButton's ticket branch.
                button1Label.text = Message.ReadUnlimited;
                button1.Find("MarkSprite").GetComponent<UISprite>().spriteName = "story_detail_icon_clock";
                button1.Find("MarkSprite").GetComponent<UISprite>().color = mTitleDto.TextColor2;
                SetShadowButtonColor(button1, mTitleDto.BgColor4, mTitleDto.BgColor2, mTitleDto.TextColor2);
            }
            else if (mGstoryDto.AllStoryFreeFlag == 1)
            {
                // AllStoryFreeFlag values 1 and 2 both use the all-free label. For these and the
                // trial case, no handler is bound here; CreateEpisodeButton binds the first
                // released chapter to Button1.
                button1Label.text = Message.ReadAllFree;
			} else if (mGstoryDto.AllStoryFreeFlag == 2) {
				button1Label.text = Message.ReadAllFree;
			} else {

				// Plain trial. Only the label and book icon change here, and the start event comes
				// from CreateEpisodeButton.
				button1Label.text = Message.ReadTrial;
				button1.Find ("MarkSprite").GetComponent<UISprite> ().spriteName = "story_detail_icon_book";
			}

		} else {

			// ボタン１
			button1.gameObject.SetActive(false);

			//ラブチョイスバンド制御
			if (StoryDetailDao.StoryBundleInfoDto != null && StoryDetailDao.StoryBundleInfoDto.BundleId != 0) {
				// Outside the trial case, Button1 stays hidden unless a bundle exists, in which
				// case it is reactivated as the bundle button.
				button1Label.text = Message.StoryBundle;
				button1.Find ("MarkSprite").GetComponent<UISprite> ().spriteName = ICON_POINT_NAME;
				EventDelegate bundleInfo = new EventDelegate (this, "OnTapBundleInfo");
				bundleInfo.parameters[0].value = StoryDetailDao.StoryBundleInfoDto.BundleId;
				UIEventTrigger bundleEvent = button1.gameObject.GetComponent<UIEventTrigger> ();
				bundleEvent.onClick.Add (bundleInfo);
				button1.gameObject.SetActive (true);
				//ラブチョイスバンドボーダのバルーン制御
				GameObject balloonObject = button1.Find ("BalloonObject").gameObject;
				balloonObject.SetActive (false);
				if(!string.IsNullOrEmpty(StoryDetailDao.StoryBundleInfoDto.BundlStoryPopupCaption)){
					balloonObject.SetActive (true);
					UILabel balloonObjectLabel = balloonObject.transform.Find ("BalloonLabel").GetComponent<UILabel>();
					balloonObjectLabel.text = StoryDetailDao.StoryBundleInfoDto.BundlStoryPopupCaption;
				}

			}

			//ポータルの特別制御
			if (StoryDetailDao.SpecialItemInfo != null) {

				// A special item adds an end-set button inside the story tab. It is reset like the
				// information buttons, and its label is formatted with the item's point cost. Its
				// exchange handler is bound on the clone created in SetStoryTab.
				Transform endSetButton = storyTab.Find ("EndSetPanel/EndSetButton");
				endSetButton.GetComponent<UIEventTrigger> ().onClick.Clear ();
				endSetButton.GetComponent<UIEventTrigger> ().enabled = true;
				SetShadowButtonColor (endSetButton, mTitleDto.BgColor3, mTitleDto.BgColor2, mTitleDto.TextColor1);
				endSetButton.gameObject.SetActive (true);

				UILabel endSetLabel = endSetButton.Find ("Label").GetComponent<UILabel> ();
                endSetLabel.color = mTitleDto.TextColor1;
                endSetButton.Find("MarkSprite").GetComponent<UISprite>().color = mTitleDto.TextColor4;
                endSetButton.GetComponent<UIEventTrigger>().enabled = true;
                // The same point icon used for bundles and purchases marks this as a point cost.
                endSetLabel.text = string.Format (Message.EndSetPoint, StoryDetailDao.SpecialItemInfo.Point);
				endSetButton.Find ("MarkSprite").GetComponent<UISprite> ().spriteName = ICON_POINT_NAME;
			}
		}

		//ラブチョイス　カスタムアイコン／　ギフトクーポンバルーン
		Transform loveChoiceFreeIcon = informationPanel.Find ("LoveChoiceFreeIcon");
		// Both love-choice extras are hidden first, and at most one of the following branches
		// shows something.
		Transform loveChoiceCouponBalloon = informationPanel.Find ("LoveChoiceCouponBalloon");
		loveChoiceFreeIcon.gameObject.SetActive (false);
		loveChoiceCouponBalloon.gameObject.SetActive (false);

		//ラブチョイスカスタムアイコンが設定されていた場合はミニキャラクター設定バルーンが表示
		if(StoryDetailDao.ChoiceStoryPossessionFlag == FLAG_ON){
			// Possession takes priority over the coupon balloon. The icon is moved 30 left of its
			// saved x and widened by 60 over its saved width, which keeps it centred on the same
			// point. For example, a saved x of 100 and width 120 give x 70 and width 180.
			Transform loveChoiceCustumIcon = informationPanel.Find ("Chapter");
			UISprite loveChoiceBackGround = loveChoiceCustumIcon.GetComponent<UISprite> ();
			UILabel loveChoiceLabel = loveChoiceCustumIcon.Find ("Label").GetComponent<UILabel>();
			loveChoiceBackGround.color = mTitleDto.TextColor1;
			loveChoiceLabel.text = mTitleDto.TextColor1Str + Message.ChoicePossession;
			loveChoiceCustumIcon.localPosition = new Vector2 (loveChoiceIconDefaultPosition.x - 30, loveChoiceIconDefaultPosition.y);
			loveChoiceBackGround.width = loveChoiceIconDefaultWidth + 60;
			informationPanel.Find ("Chapter").gameObject.SetActive (true);
		} else if (StoryDetailDao.CouponLcFlag == FLAG_ON) {      //ラブチョイスギフトクーポン付きストーリー制御
			// The coupon balloon appears only when the possession flag is off.
			loveChoiceCouponBalloon.Find ("Label").GetComponent<UILabel> ().text = Message.LoveChoiceCoupon;
			loveChoiceCouponBalloon.gameObject.SetActive (true);
		}
            
        //解説ボタン制御
        if (StoryDetailDao.GStoryinfo.SpecialInfoFlag == FLAG_ON ||
			(mGstoryDto.StoryType == CHAPTER_RELEASE_TYPE_REWARD_CHAPTER &&
			StoryDetailDao.ChoiceStoryMultiEndFlag == FLAG_ON) || 
			StoryDetailDao.PlayLimitInfo != null) {
			
			// The description button appears for special-info stories, for multi-end stories of
			// type 5, and for every play-limit story. Its label and tint are set here, and its
			// text depends on play-limit.
			storyTab.Find ("DescriptionButton").gameObject.SetActive(true);

			storyTab.Find ("DescriptionButton/Label").GetComponent<UILabel> ().color = mTitleDto.TextColor2;
			storyTab.Find ("DescriptionButton").GetComponent<UISprite> ().color = mTitleDto.TextColor2;
			storyTab.Find ("DescriptionButton/Background").GetComponent<UISprite> ().color = mTitleDto.BgColor2;

			if (StoryDetailDao.PlayLimitInfo != null) {

				storyTab.Find ("DescriptionButton/Label").GetComponent<UILabel> ().text = Message.LoveChoiceEndHelpLabel;

				// ラブチョイス割引対象時はシリーズ１話目のみ
				if (StoryDetailDao.PlayLimitInfo.PlayLimitTime == 0) {
					// A play-limit story with PlayLimitTime 0 shows the discount icon at a fixed
					// 125×52, and Button1 is raised by BUTTON1_LOVECHOICE_DISPLAY_Y to make room.
					UILabel loveChoiceDiscountLabel = loveChoiceFreeIcon.Find("DiscountLabel").GetComponent<UILabel>();
					loveChoiceDiscountLabel.text = string.Format(Message.LoveChoiceDiscount);
					loveChoiceFreeIcon.GetComponent<UISprite>().width = 125;
					loveChoiceFreeIcon.GetComponent<UISprite>().height = 52;
					loveChoiceFreeIcon.gameObject.SetActive(true);
					SetLocalPosition (button1, button1.localPosition.x, button1.localPosition.y + BUTTON1_LOVECHOICE_DISPLAY_Y);
				}
			} else {
				// Non-play-limit stories get the general end help label.
				storyTab.Find ("DescriptionButton/Label").GetComponent<UILabel> ().text = Message.EndHelpLabel;
			}
		}

		// ボタン2 設定
		UILabel button2Label = button2.Find ("Label").GetComponent<UILabel>();
		// Button2 defaults to the dark BgColor4 fill with white text and icon. Only the ticket
		// branch below switches it to the light scheme.
		button2.GetComponent<UISprite> ().color = mTitleDto.BgColor4;
		button2Label.color = Color.white;
		button2.Find ("MarkSprite").GetComponent<UISprite> ().color = Color.white;

		// Sale and coupon extras are hidden and the plain label shown, so leftovers from a
		// previously displayed story are cleared.
		button2.Find ("Label").gameObject.SetActive (true);
		button2.Find ("SaleObject").gameObject.SetActive (false);
		button2.Find ("CouponBalloon").gameObject.SetActive (false);

        // ラブストーリーボタン表示制御
        if(UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == 1 && UnlimitedTicketStoryListDao.GstoryIdList.Contains(StoryDetailDao.GStoryinfo.GstoryId))
        {
            // Ticket-covered stories draw Button2 with the same light scheme as Button1 and
            // Button3.
            button2.Find("MarkSprite").GetComponent<UISprite>().color = mTitleDto.TextColor4;
            button2Label.color = mTitleDto.TextColor1;
            SetShadowButtonColor(button2, mTitleDto.BgColor3, mTitleDto.BgColor2, mTitleDto.TextColor1);
        }

        // ボタン２
        if (StoryDetailDao.PlayLimitInfo != null) {

			// ボタン２
			button2Label.text = string.Format (Message.ReadChapter, 
				StoryDetailDao.PlayLimitInfo.ChapterName);

			// Play-limit without a scheduled next chapter: Button2 is hidden and Button1 moves
			// into its slot with the dark scheme, so the one remaining action sits where Button2
			// would be.
			if (StoryDetailDao.PlayLimitInfo.NextReleaseTime == DEFAULT_DATE ||
				StoryDetailDao.PlayLimitInfo.NextChapterId == 0) {

				button2.gameObject.SetActive (false);
				// x and y are copied from Button2 after Button2 was reset to its default, so
				// Button1 lands at BUTTON2_DEFAULT_Y.
				SetLocalPosition (button1, button2.localPosition.x, button2.localPosition.y);
				button1.GetComponent<UISprite> ().color = mTitleDto.BgColor4;
				button1Label.color = Color.white;
				button1.Find ("MarkSprite").GetComponent<UISprite> ().color =
					Color.white;
			} else {

				// A chapter is scheduled. The icon's localization component is disabled so it does
				// not replace the book sprite assigned next.
				Transform button2Remaining = button2.Find ("Remaining");
				button2.Find ("MarkSprite").GetComponent<UILocalize> ().enabled = false;
				button2.Find ("MarkSprite").GetComponent<UISprite> ().spriteName = "story_detail_icon_book";

				Debug.LogError(button2.Find ("MarkSprite").GetComponent<UISprite> ().spriteName);


				// Both times come from the server as text. The comparison uses the server's now
				// time, not the device clock.
				DateTime releaseDate = DateTime.Parse (StoryDetailDao.PlayLimitInfo.NextReleaseTime);
				DateTime nowDate = DateTime.Parse (StoryDetailDao.PlayLimitInfo.NowTime);

				// 次エピソード解放時間よりサーバー時間が大きい場合
				if (releaseDate <= nowDate) {

					// Once the release time has passed, Button2 starts the next scenario, and the
					// remaining label shows the release message in the title color.
					button2Remaining.gameObject.GetComponent<UILabel> ().text = string.Format (Message.StoryRelease,
						mTitleDto.TextColor1Str);
					SetStoryEvent (button2.gameObject, StoryDetailDao.PlayLimitInfo.NextScenarioId, 
						StoryDetailDao.PlayLimitInfo.NextChapterStoryType);
				} else {

					// サーバー時間との差分から残り時間を表示し、カウントダウンを開始する
					TimeSpan dur = releaseDate - nowDate;
					// The label is built as total hours, then minutes, then seconds, each two
					// digits. For example, 1 day 2 h 3 min 4 s left gives 2 + 24 = 26, so
					// "26:03:04". More than 99 hours gives three digits in the first field.
					int days = dur.Hours + (dur.Days * 24);
					int hours = dur.Minutes;
					int minutes = dur.Seconds;
					string restTime = string.Format("{0:D2}", days) + ":" + string.Format("{0:D2}", hours) + ":" +
						string.Format("{0:D2}", minutes);

					button2Remaining.gameObject.GetComponent<UILabel> ().text = string.Format (Message.StoryRemaining,
						mTitleDto.TextColor1Str, restTime);

					// A countdown component is added to this popup and drives the remaining label
					// from the same format and arguments, using 1 as its last argument.
					TimeReleaseCountDown countDown = this.gameObject.AddComponent<TimeReleaseCountDown> ();
					countDown.StartCountDown (button2Remaining.gameObject.GetComponent<UILabel> (), 
						Message.StoryRemaining, new string[]{mTitleDto.TextColor1Str, restTime}, 1);

					// While the chapter is locked, Button2's trigger is given to
					// TimeLimitReleaseConfirm instead of a start event.
					TimeLimitReleaseConfirm.Singleton ().SetCallTrigger (button2.GetComponent<UIEventTrigger> (), 0);
				}

				// In both scheduled cases, Button2 is lifted by BUTTON2_LOVECHOICE_DISPLAY_Y and
				// its remaining label is shown in BgColor4.
				SetLocalPosition (button2, button2.localPosition.x, button2.localPosition.y + BUTTON2_LOVECHOICE_DISPLAY_Y);
				button2Remaining.GetComponent<UILabel> ().color = mTitleDto.BgColor4;
				button2Remaining.gameObject.SetActive (true);
			}

		} else if (StoryDetailDao.GStoryinfo.StoryExCompFlag == FLAG_ON) {
			// Already exchanged: Button2 becomes the continue button with a book icon.
			button2Label.text = Message.ReadMore;
			button2.Find ("MarkSprite").GetComponent<UILocalize> ().enabled = false;
			button2.Find ("MarkSprite").GetComponent<UISprite> ().spriteName = "story_detail_icon_book";

			// 続きから遊ぶのがない場合は無効化
			if (StoryDetailDao.ContinueInfo.ContinueScenarioId == 0) {
				// A continue scenario id of 0 means there is nothing to resume. The trigger is
				// disabled and the button greyed rather than hidden, so the layout keeps its slot.
				button2.GetComponent<UIEventTrigger> ().enabled = false;
				button2.GetComponent<UISprite> ().color = Color.gray;
			} else {
				// 続きから遊ぶの＋ストーリータイプを取得
				int chapterStoryType = UserDao.GetGstoryContinueChapterStoryType (StoryDetailDao.GStoryinfo.GstoryId);

				// The chapter story type comes from UserDao for the continue point, so the story
				// scene receives the same special-story session as a chapter tap.
				SetStoryEvent (button2.gameObject, StoryDetailDao.ContinueInfo.ContinueScenarioId, chapterStoryType);
			}

		} else if (StoryDetailDao.GStoryinfo.StoryExchangeFlag == FLAG_ON) {
			// Exchangeable and not yet exchanged: the label shows the point cost, and the tap
			// opens StoryExchangePopup with the story and item ids in that parameter order.
			button2Label.text = string.Format (Message.PurchaseStory, StoryDetailDao.GStoryinfo.Point);
			button2.Find ("MarkSprite").GetComponent<UISprite> ().spriteName = ICON_POINT_NAME;
			SetExchangeStoryEvent (button2.gameObject, StoryDetailDao.GStoryinfo.GstoryId,
				StoryDetailDao.GStoryinfo.ExchangeItemId);

            // セール中かどうか
            if (StoryDetailDao.GStoryinfo.SaleBeforePoint > 0) {
                // A positive SaleBeforePoint marks a sale. The before, after and discount labels
                // are filled whether or not the discount turns out to be positive.
                Transform button2SaleObject = button2.Find ("SaleObject");
                UILabel button2SaleBeforeLabel = button2SaleObject.Find ("BeforePointLabel").GetComponent<UILabel> ();
                UILabel button2SaleAfterLabel = button2SaleObject.Find ("AfterPointLabel").GetComponent<UILabel> ();
                UILabel button2SaleDiscountLabel = button2SaleObject.Find ("DiscountLabel").GetComponent<UILabel> ();

                // Discount shown to the player, for example 500 before and 300 now gives 200.
                double spendPoint = StoryDetailDao.GStoryinfo.SaleBeforePoint - StoryDetailDao.GStoryinfo.Point;

                button2SaleBeforeLabel.text = string.Format (Message.PurchaseStory, StoryDetailDao.GStoryinfo.SaleBeforePoint);
                button2SaleAfterLabel.text = string.Format (Message.SaleAfterPoint, StoryDetailDao.GStoryinfo.Point);
                button2SaleDiscountLabel.text = string.Format (Message.SaleDiscountPoint, spendPoint);
                // Only a real discount swaps the plain label for the sale object. If the sale
                // price is not lower, the plain label stays.
                if(spendPoint > 0)
                {
                    button2.Find("Label").gameObject.SetActive(false);
                    button2SaleObject.gameObject.SetActive(true);
                }
            }
            // ギフトクーポン所持していた場合 ※ただし、割引は優先的に見せる
            if (StoryDetailDao.CouponInfoList.Count > 0)
            {
                // Any coupon shows the coupon balloon. Coupons also switch the tap target in
                // StoryExchangePopup.
                button2.Find("CouponBalloon/Label").GetComponent<UILabel>().text = Message.CouponStoryBalloon;
                button2.Find("CouponBalloon").gameObject.SetActive(true);
            }

            // それぞれの表示制御
            if (StoryDetailDao.GStoryinfo.SaleBeforePoint > 0 && StoryDetailDao.CouponInfoList.Count > 0)
            {
                // With both a sale and a coupon, the before and after prices and strike line are
                // hidden and the plain label returns. The sale object's fade is enabled at once
                // and the coupon balloon's fade starts 2.5 seconds later, so the two take turns.
                button2.Find("SaleObject/BeforePointLabel").gameObject.SetActive(false);
                button2.Find("SaleObject/AfterPointLabel").gameObject.SetActive(false);
                button2.Find("SaleObject/LineSprite").gameObject.SetActive(false);
                button2.Find("Label").gameObject.SetActive(true);
                button2.Find("SaleObject").GetComponent<TweenAlpha>().enabled = true;
                StartCoroutine(DelayBalloonAnimation(2.5f, () => {
                    button2.Find("CouponBalloon").GetComponent<TweenAlpha>().enabled = true;
                }));
            }

		} else {
			// Free and not exchangeable, and not play-limit: Button2 has no action and is hidden.
			button2.gameObject.SetActive (false);

		}

		// ボタン3 処理
		UILabel button3Label = button3.Find ("Label").GetComponent<UILabel>();
		// Button3 follows Button1's light color scheme.
		button3Label.color = mTitleDto.TextColor1;
		button3.Find ("MarkSprite").GetComponent<UISprite> ().color = mTitleDto.TextColor4;

		// ボタン3 設定
		if (StoryDetailDao.ChapterInfoList.Count != 0 && StoryDetailDao.GStoryinfo.StoryExCompFlag == FLAG_ON) {

			// 一括ダウンロード済みかどうか
			if(!PrefsCustomData.IsCheckData ("BULK_DOWNLOAD_DATA", StoryDetailDao.GStoryinfo.GstoryId))
			{
				// The label depends on whether the bulk download mark for this story is already
				// stored in preferences.
				button3Label.text = Message.StoryDownload;
			}
			else
			{
				button3Label.text = Message.ReStoryDownload;
			}

			button3.Find ("MarkSprite").GetComponent<UISprite> ().spriteName = "story_detail_icon_download";

			// Bulk download is offered only when the story is exchanged and has chapters. The file
			// size is shown, prefixed with the title color string.
			EventDelegate bulk = new EventDelegate (this, "OnTapBulkEvent");

			UIEventTrigger bulkdownload = button3.GetComponent<UIEventTrigger> ();
			bulkdownload.onClick.Add (bulk);

			button3.Find("Capacity").GetComponent<UILabel>().text = mTitleDto.TextColor1Str + StoryDetailDao.GStoryinfo.FileSize;
			button3.transform.Find ("Capacity").gameObject.SetActive (true);

		} else if (StoryDetailDao.GStoryinfo.StoryExCompFlag == FLAG_OFF) {

			// Not exchanged: Button3 toggles the favorite. The label and pin sprite reflect the
			// flag fetched with the story, and FavoriteTask updates them after each tap.
			if (favorite == FAVORITE_ON) {
				button3Label.text = Message.RemoveFromCart;
				button3.Find ("MarkSprite").GetComponent<UISprite> ().spriteName = "story_detail_icon_pin_2";
			} else {
				button3Label.text = Message.AddToCart;
				button3.Find ("MarkSprite").GetComponent<UISprite> ().spriteName = "story_detail_icon_pin_1";
			}

			EventDelegate inter = new EventDelegate (this, "OnFavoriteEvent");
			UIEventTrigger intereset = button3.GetComponent<UIEventTrigger> ();
			intereset.onClick.Add (inter);

		} else {

			// Exchanged but without chapters: no download to offer, so Button3 is hidden.
			button3.gameObject.SetActive (false);

		}

		// 時間制限ボタン位置調整
		if (StoryDetailDao.PlayLimitInfo != null && StoryDetailDao.PlayLimitInfo.NextReleaseTime != DEFAULT_DATE &&
			StoryDetailDao.PlayLimitInfo.NextChapterId != 0) {

			// Same condition as the scheduled play-limit case. Button3 and the best-story button
			// shift down by 3, matching the lift applied to Button2 there.
			SetLocalPosition (button3, button3.localPosition.x, button3.localPosition.y + BUTTON3_LOVECHOICE_DISPLAY_Y);
			SetLocalPosition (buttonBestStory, buttonBestStory.localPosition.x, 
				buttonBestStory.localPosition.y + BUTTON5_LOVECHOICE_DISPLAY_Y);
		}

		// レビュー更新ボタン設定
		if (mGstoryDto.StoryType == CHAPTER_RELEASE_TYPE_ALREADY_EXCHANGE || 
			mGstoryDto.StoryType == CHAPTER_RELEASE_TYPE_FREE || 
			mGstoryDto.StoryType == CHAPTER_RELEASE_TYPE_REWARD_CHAPTER) {
			// Story types 3, 1 and 5 hide the rating panel. Other types show the rating count and
			// the average as five partially filled stars.
			informationPanel.transform.Find ("ReviewPanel").gameObject.SetActive (false);
		} else {

			informationPanel.transform.Find ("ReviewPanel").gameObject.SetActive (true);

			// ※評価数：テキスト制御と位置制御改修
			informationPanel.transform.Find ("ReviewPanel/Label").GetComponent<UILabel> ().text = string.Format (
				Message.ReviewCount, mGstoryDto.RatingCount.ToString());

			// SetReviewPanel finds a Label under this ReviewPanel and so uses TextColor1 for the
			// stars.
			SetReviewPanel (informationPanel, (float)mGstoryDto.RatingAverage);
		}

		// The review button label shows the review total regardless of story type. The button
		// itself may be hidden further down.
		UILabel button4Label = informationPanel.Find ("ReviewButton/Label").GetComponent<UILabel> ();
		button4Label.text = string.Format (Message.CheckReview, StoryDetailDao.ReviewTotalNumber.ToString ());
		button4Label.color = mTitleDto.TextColor1;
		informationPanel.Find ("ReviewButton").GetComponent<UISprite> ().color = mTitleDto.TextColor1;
		informationPanel.Find ("ReviewButton/Icon").GetComponent<UISprite> ().color = mTitleDto.TextColor4;

		// ポータルのシナリオカラー
		informationPanel.Find ("LineSprite").GetComponent<UISprite> ().color = mTitleDto.TextColor1;
		informationPanel.Find ("StorySprite").GetComponent<UISprite> ().color = mTitleDto.TextColor1;

		// ベストストーリーボタン
		UILabel buttonBestStoryLabel = buttonBestStory.Find ("Label").GetComponent<UILabel> ();
		buttonBestStoryLabel.color = mTitleDto.TextColor1;
		buttonBestStoryLabel.text = Message.BestStory;

		// ベストストーリーパネルを設定
		bestStoryRank = StoryDetailDao.BestStoryRank;
		// The rank loaded with the story becomes the local rank before the icon is refreshed.
		// SelectBest later changes it.
		bestStoryPanel.Find("BestListPopup/Unselected/Label").GetComponent<UILabel> ().text = Message.StoryReviewUserPageNoSet;
		ChangeBestStoryIcon ();

		// SNSパネル
		SNSBase.SetActive (true);
		// The share button is always shown with white icon and outline on the title's dark color.
		SetShadowButtonColor (SNSBase.transform.Find ("ShareButton"), mTitleDto.BgColor4,
			mTitleDto.BgColor2, Color.white);
		SNSBase.transform.Find ("ShareButton/MarkSprite").GetComponent<UISprite> ().color = Color.white;
		SNSBase.transform.Find ("ShareButton/Label").GetComponent<UILabel> ().effectColor = Color.white;
		if (StoryDetailDao.GiftInfo.DisplayFlag == FLAG_ON) {
			// When gifting is available, the gift button takes part of the row and the share
			// button is shrunk to its small layout. Otherwise the share button is enlarged to fill
			// the row.
			SNSBase.transform.Find ("GiftButton").gameObject.SetActive (true);
			SetShadowButtonColor (SNSBase.transform.Find ("GiftButton"), mTitleDto.BgColor4,
				mTitleDto.BgColor2, Color.white);
			SNSBase.transform.Find ("GiftButton/MarkSprite").GetComponent<UISprite> ().color = Color.white;
			SNSBase.transform.Find ("GiftButton/Label").GetComponent<UILabel> ().effectColor = Color.white;
			SetOriginalShereButton ();
		} else {
			SNSBase.transform.Find ("GiftButton").gameObject.SetActive (false);
			SetShereButton ();
		}

		// 表示中のレビュー
		displayReviewId = StoryDetailDao.GStoryinfo.GstoryId;

		// レビューボタン
		GameObject reviewButton = informationPanel.Find ("ReviewButton").gameObject;

		// 表示対象から除外を行う処理
		if (mGstoryDto.StoryType != CHAPTER_RELEASE_TYPE_FREE &&
			mGstoryDto.StoryType != CHAPTER_RELEASE_TYPE_ALREADY_EXCHANGE) {
			
			// ストーリー詳細レビュー画面遷移あり
			reviewButton.SetActive (true);
			// The review button is hidden for story types 1 and 3 only. Type 5, which hides the
			// rating panel, still gets the button. The click list is cleared before adding
			// OnTapReview so redisplays do not stack handlers.
			EventDelegate reviewOpenMethod = new EventDelegate (this, "OnTapReview");
			UIEventTrigger reviewTrigger = reviewButton.GetComponent<UIEventTrigger> ();
			reviewTrigger.onClick.Clear ();
			reviewTrigger.onClick.Add (reviewOpenMethod);
		} else {

			// Hidden for free and already-exchanged types.
			reviewButton.SetActive (false);
		}
	}

	/// <summary>
	/// ストーリー詳細レビュー画面遷移
	/// </summary>
	private void OnTapReview() {

		// The review list lives on a component of the header/footer object found by full path, and
		// it receives the story id saved in SetInformationPanel.
		StoryReviewPanel storyReviewPanel = GameObject.Find ("UIRoot/MainCamera/HeaderFooterPanel").gameObject.GetComponent<StoryReviewPanel> ();
		storyReviewPanel.OnTapReviewList (displayReviewId);

		string serializeString = "|story=" + gstory + "|";
		StartCoroutine (EventLogDao.DoEventLogAPI (EventLogDao.ButtonTap, SessionData.Get<SceneName> (SessionDataKey.SCENE_NAME).ToString (),
			"StoryDetailPopup", "RecommendCommentButton", serializeString));
	}

	/// <summary>
	/// 序章を開始する
	/// </summary>
	public void OnTapPrologButton() {

		// Ignored while a story switch is in progress. Otherwise it fades out toward the prologue
		// story id, and PopupPanelFinish loads it when the fade ends.
		if (isRoll) {
			return;
		}
		isRoll = true;

		RedisplayAnimation (true, StoryDetailDao.GStoryinfo.ProloguGstoryId);
	}

	/// <summary>
	/// ストーリー開始イベントを設定
	/// </summary>
	/// <param name="obj">Object.</param>
	/// <param name="scenarioId">Scenario identifier.</param>
	private void SetStoryEvent(GameObject obj, int scenarioId, int chapterStoryType) { 
		// NGUI resolves "StartStory" by name and fills its parameters by index: 0 is scenarioId
		// and 1 is chapterStoryType. Renaming or reordering StartStory's parameters breaks this
		// without a compile error. The delegate is added, not set, so callers clear onClick first
		// where needed.
		EventDelegate story = new EventDelegate (this, "StartStory");
		story.parameters[0].value = scenarioId;
		story.parameters[1].value = chapterStoryType;
		UIEventTrigger storyEvent = obj.GetComponent<UIEventTrigger> ();
		storyEvent.onClick.Add (story);
	}

	/// <summary>
	/// 時間解放の序章ストーリー開始イベントを設定
	/// </summary>
	private void SetPlayLimitFirstStoryEvent(GameObject obj, int scenarioId) { 
		// Binds the confirmation path for replaying a play-limit story from the start, with the
		// scenario as the only parameter.
		EventDelegate story = new EventDelegate (this, "StartPlayLimitFirstStory");
		story.parameters[0].value = scenarioId;
		UIEventTrigger storyEvent = obj.GetComponent<UIEventTrigger> ();
		storyEvent.onClick.Add (story);
	}

	/// <summary>
	/// アイテム交換イベントを設定
	/// </summary>
	/// <param name="obj">Object.</param>
	/// <param name="id">Item identifier.</param>
	private void SetExchangeEvent(GameObject obj, int id) { 
		// Binds ExchangePopup with the item id. It is used for exchangeable chapters and for the
		// special-item end-set button.
		EventDelegate exchange = new EventDelegate (this, "ExchangePopup");
		exchange.parameters[0].value = id;
		UIEventTrigger exchangeEvent = obj.GetComponent<UIEventTrigger> ();
		exchangeEvent.onClick.Add (exchange);
	}

	/// <summary>
	/// Binds StoryExchangePopup; parameter 0 is the story id and parameter 1 the exchange item id.
	/// </summary>
	private void SetExchangeStoryEvent(GameObject obj, int gstoryId, int itemId){
		EventDelegate exchange = new EventDelegate (this, "StoryExchangePopup");
		exchange.parameters [0].value = gstoryId;
		exchange.parameters [1].value = itemId;
		UIEventTrigger exchangeEvent = obj.GetComponent<UIEventTrigger> ();
		exchangeEvent.onClick.Add (exchange);
	}

	/// <summary>
	/// Binds RewardPlayConfirmPopup with four positional parameters in the same order as its
	/// signature.
	/// </summary>
	private void SetRewardPlayEvent(GameObject obj, int rewardEnablePlayFlag, int exchangeId, int scenarioId, 
		int chapterRewardFlag){
		
		EventDelegate reward = new EventDelegate (this, "RewardPlayConfirmPopup");
		reward.parameters [0].value = rewardEnablePlayFlag;
		reward.parameters [1].value = exchangeId;
		reward.parameters [2].value = scenarioId;
		reward.parameters [3].value = chapterRewardFlag;
		UIEventTrigger rewardEvent = obj.GetComponent<UIEventTrigger> ();
		rewardEvent.onClick.Add (reward);
	}

	/// <summary>
	/// Chapter reward flag 1 maps to exchange type 3, and anything else to 2. The popup's close
	/// callback redisplays the current story so an unlocked chapter is reflected.
	/// </summary>
	private void RewardPlayConfirmPopup(int rewardEnablePlayFlag, int exchangeId, int scenarioId, int chapterRewardFlag){
		int exchangeType;
		if (chapterRewardFlag == 1) {
			exchangeType = 3;
		} else {
			exchangeType = 2;
		}
		GameObject popup = CommonPopupManager.ShowPopup (
			Resources.Load<GameObject> ("Prefabs/Popup/RewardPopup"),
			new Action (() => {
				Redisplay (gstory);
			}));
		popup.GetComponent<RewardStoryPopup> ().ShowPopupRewardReleaseItemTypeStory (rewardEnablePlayFlag, 
			exchangeType, 0, exchangeId, scenarioId, StoryDetailDao.GStoryinfo.PlayMode);
	}

	/// <summary>
	/// ラブチョイスバンド確認ポップアップ
	/// </summary>
	private void BundleRemindPopup(){
		// Yes only closes the reminder. No closes the reminder and then this detail popup through
		// OnCloseButton.
		MessagePopup.Format button = new MessagePopup.Format ();
		button.SetButton(Message.Yes, () => {
			CommonPopupManager.ClosePopup();
		}, Message.No, () => {
			CommonPopupManager.ClosePopup ();
			OnCloseButton();
		});
		// nowBundleType is compared with the enum names, so only NORMAL and SALE produce a
		// message. Any other stored type shows nothing.
		if (nowBundleType == BundleDetailPopup.bundleType.NORMAL.ToString ()) {
			CommonPopupManager.ShowSmallPopupMessage (
				string.Format (Message.BundleRemindMessage, bundleProductName), null, 20, button, false, false, "[0e1438]");
		} else if(nowBundleType == BundleDetailPopup.bundleType.SALE.ToString ()){
			CommonPopupManager.ShowSmallPopupMessage (
				string.Format(Message.SaleBundleRemindMessage, bundleProductName), null, 20, button, false, false, "[0e1438]");
		}
	}

	/// <summary>
	/// アイテム交換ポップアップを表示
	/// </summary>
	private void ExchangePopup(int id) {
		// Opens the item exchange, and its close callback rebuilds this popup for the current
		// story.
		GameObject popup = CommonPopupManager.ShowPopup (
			Resources.Load<GameObject> ("Prefabs/Popup/ExchangePopup"),
			new Action (() => {
				Redisplay (gstory);
			}));
		popup.GetComponent<ExchangePopup> ().ShowPopupExchangeItem (id);

		// ラブチョイスバンド購入時確認ポップアップ表示
		if (purchaseBundleFlag) {
			// With a bundle purchased this session, every bundle linked to this story is checked.
			// BundleRemindPopup runs once for each linked bundle whose master name equals the
			// purchased product name.
			IList<MBundleGetItemDto> mBundleGetItems = MasterDao.MBundleGetItemDao == null ? null : MasterDao.MBundleGetItemDao.GetDtoBundleList (gstory);
			if (mBundleGetItems != null) {
				for (int i = 0; i < mBundleGetItems.Count; i++) {
					string mBundleProductName = MasterDao.MBundleDao.GetDto (mBundleGetItems [i].BundleId).Name;
					if (bundleProductName == mBundleProductName) {
						BundleRemindPopup ();
					}
				}
			}
		}

	}

	/// <summary>
	/// ストーリー交換ポップアップを表示する
	/// </summary>
	/// <param name="itemId">Item identifier.</param>
	private void StoryExchangePopup(int gstoryId, int itemId){

		//ギフトポップアップのクーポン設定
		int couponFlag = 0;
		// Coupons decide which popup opens. The coupon popup receives the item id, the story, a
		// coupon flag of 0, a 0, and whether a sale price applies.
		if (StoryDetailDao.CouponInfoList.Count != 0) {
			bool waribikiFlag = false;
			// 割引対象チェック
			if (StoryDetailDao.GStoryinfo.SaleBeforePoint > 0) {
				waribikiFlag = true;
			}

			GameObject popup = CommonPopupManager.ShowPopup(
					Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangeCouponPopup"),
					new Action(() =>
				{
					Redisplay(gstory);
				}));
			popup.GetComponent<GstoryExchangeCouponPopup>().SetLayout(itemId, gstory, couponFlag, 0, waribikiFlag);
		} else {

			// 有料ストーリーを解放するポップアップを表示
			GameObject popup = CommonPopupManager.ShowPopup (
				Resources.Load<GameObject> ("Prefabs/Popup/GstoryExchangePopup"),
				new Action (() => {
					Redisplay (gstory);
				}));
			// Without coupons, the plain exchange popup receives only the story id passed by the
			// event.
			popup.GetComponent<GstoryExchangePopup> ().SetData (gstoryId);
		}

		// ラブチョイスバンド購入時確認ポップアップ表示
		if (purchaseBundleFlag) {
			// The same bundle reminder check as in ExchangePopup is repeated after the story
			// exchange popup opens.
			IList<MBundleGetItemDto> mBundleGetItems = MasterDao.MBundleGetItemDao == null ? null : MasterDao.MBundleGetItemDao.GetDtoBundleList (gstory);
			if (mBundleGetItems != null) {
				for (int i = 0; i < mBundleGetItems.Count; i++) {
					string mBundleProductName = MasterDao.MBundleDao.GetDto (mBundleGetItems [i].BundleId).Name;
					if (bundleProductName == mBundleProductName) {
						BundleRemindPopup ();
					}
				}
			}
		}

	}

    /// <summary>
    /// 参考書付きストーリーの読了状況を表示するメッセージポップアップ
    /// </summary>
    /// <param name="storyId"></param>
    private void UnlimitedTicketFinishPopup(int storyId)
    {
        // Ticket status 2 closes the current popup, and also the ticket popup when one exists. It
        // then opens a fresh StoryDetailPopup for the same story and puts the time-over message on
        // top of it.
        if (UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == 2)
        {
            // 前のポップアップを閉じる
            CommonPopupManager.ClosePopup();

            UnlimitedTicketPopup ticketPopup = FindObjectOfType<UnlimitedTicketPopup>();
            if (ticketPopup != null)
            {
                CommonPopupManager.ClosePopup();
            }

            // ストーリー詳細ポップアップを開き直す
            GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"));
            // The new instance starts its own ShowStoryPopupTask. This instance carries on only to
            // show the message.
            popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(storyId);

            // 制限時間は時間数で持っているので00:00:00形式に整形する
            string limit = string.Format("{0:D2}:00:00", UserDao.UnlimitedTicketInfo.LimitTimeInterval);
            // The limit is held as whole hours and printed with fixed zero minutes and seconds; 5
            // gives "05:00:00".
            string message = string.Format(Message.UnlimitedTicketTimeOverNotScriptMessage, limit, UserDao.UnlimitedTicketInfo.TicketName);

            MessagePopup.Format button = new MessagePopup.Format();
            // "Read more" closes the message and opens the shop on the unlimited-ticket tab
            // through the session key. "Finish" closes it and shows the closing notice.
            button.SetButton(Message.MoreRead, () => 
            {
                CommonPopupManager.ClosePopup();
                SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.UNLIMITED_TICKET);
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"));
            }, Message.Finish, () => 
            {
                CommonPopupManager.ClosePopup();
                UnlimitedTicketFinishMessagePopup ();
            });

            CommonPopupManager.ShowSmallPopupMessage(message, null, 20, button, false, false, "[0e1438]");
        }
    }

    /// <summary>
    /// Single OK button that only closes the notice.
    /// </summary>
    private void UnlimitedTicketFinishMessagePopup () {
        
        MessagePopup.Format button = new MessagePopup.Format();
        button.SetButton(Message.OK, () =>
        {
            CommonPopupManager.ClosePopup();
        });
        CommonPopupManager.ShowSmallPopupMessage(Message.UnlimitedTicketFinishMessage, null,
            20, button, false, false, "[0e1438]");
    }

    /// <summary>
    /// Opens the story's landing page in a web view. The button is shown only when LpUrl is set.
    /// </summary>
    public void OnTapLandingPage() {
		GameObject popup = CommonPopupManager.ShowPopup (
			Resources.Load <GameObject>("Prefabs/Popup/WebViewPopup"));
		popup.GetComponent<WebViewPopup> ().SetUrl (StoryDetailDao.GStoryinfo.LpUrl);
	}

	/// <summary>
	/// Opens the title guide page in a web view, passing the title id as a query parameter of a
	/// relative page path.
	/// </summary>
	public void OnTapTitleGuide() {

		GameObject popup = CommonPopupManager.ShowPopup (
			Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"));
		popup.GetComponent<WebViewPopup> ().SetUrl (string.Format ("/webview/common_title.php?tf=52cGl1bGVfZ3VoZGU&tid={0}",
			StoryDetailDao.GStoryinfo.TitleId.ToString()));
	}

	/// <summary>
	/// The title id must be stored in the session before the scene load so the title scene knows
	/// which title to show. Bookshelf flags are cleared so the title scene does not run the
	/// bookshelf return transition.
	/// </summary>
	public void OnTapTitleButton() {

		//　グローバル変数持ち越し処理
		SessionData.Set<int> (SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);

		// 本棚フラグをfalse(読んだストーリーを最新化させるため)
		InitBookshelfFlag();

		// ポップアップを閉じる
		CommonPopupManager.ClosePopup ();

		// The popup is closed before the scene load starts.
		StartCoroutine (CommonSceneManager.LoadScene(SceneName.TitleScene));
	}

	/// <summary>
	/// アルバムを設定
	/// </summary>
	private void SetAlbumTab() {

		// オブジェクトを削除する
		NGUITools.DestroyChildren (albumGrid);

		// 表示個数のカウント
		int albumCnt = StoryDetailDao.AlbumInfoList.Count;

		// 表示個数が0の場合オブジェクトを非表示にする
		if (albumCnt == 0) {
			// With no album entries, the whole tab is hidden and the layout code below is skipped.
			albumTab.gameObject.SetActive (false);
		} else {

			// アルバムチャプターが存在する場合は初めに表示する
			albumTab.gameObject.SetActive (true);

			// アルバム設定用のオブジェクトを生成
			foreach (AlbumInfoDto albumInfoDto in StoryDetailDao.AlbumInfoList) {
				// One thumbnail per entry. Locked entries get a lock texture and no handler.
				CreateAlbumButton (albumInfoDto);
			}

			// アイコンとラインの色設定
			albumTab.Find ("AlbumSprite").GetComponent<UISprite> ().color = mTitleDto.TextColor4;
			albumTab.Find ("AlbumLineSprite").GetComponent<UISprite> ().color = mTitleDto.TextColor1;

			// プレハブを非表示
			albumButtonBase.SetActive (false);

			// グリッドをリポジション
			UIGrid grid = albumGrid.GetComponent<UIGrid> ();
			// Reposition runs after the template is hidden, so only the clones are laid out.
			grid.Reposition ();

			// タブ名を描画
			albumTab.Find ("ThumbnailLabel").GetComponent<UILabel> ().text = Message.AlbumTabLabel;
			albumTab.Find ("ThumbnailLabel").GetComponent<UILabel> ().color = mTitleDto.TextColor1;

			// グリッド移動用にスペースを調整
			int gridChildCnt = grid.GetChildList ().Count;
			// The last child's local y is zero or negative. Its magnitude is added to the base
			// height, so for example a last row at -240 gives 160 + 240 = 400, or 430 with the
			// multi-end base.
			float y = grid.GetChild (gridChildCnt - 1).localPosition.y;
			UISprite tabBackground = albumTab.Find ("TabBackground").GetComponent<UISprite> ();

			// セットできているかどうか
			if (StoryDetailDao.ChoiceStoryMultiEndFlag == FLAG_ON) {
				// Multi-end stories use a taller base of 190, moved up 20, presumably to leave
				// room for extra content at the top of the tab.
				tabBackground.height = 190;
				tabBackground.transform.localPosition = new Vector3 (0, 20, 0);
			} else {
				tabBackground.height = 160;
				tabBackground.transform.localPosition = new Vector3 (0, 0, 0);
			}

			// サイズ調整
			tabBackground.height += (int)(y * -1);

			// When no review tab will follow, the title panel is placed 0.25 world units below the
			// last thumbnail on every widget change, and the scroll view is reset to the new
			// extent.
			if (StoryDetailDao.ReviewTotalNumber == 0 || !MasterDao.FunctionDao.isEnableReview ()) {
				// 以下で調整をしていない場合はタイトルに戻るをアルバム最下部へ位置調整させる。
				albumTab.GetComponent<UIWidget> ().onChange = () => {
					Transform titleTransform = scrollPanel.Find ("TitlePanel");
					SetPosition (titleTransform, titleTransform.position.x,
						grid.GetChild (gridChildCnt - 1).position.y - 0.25f);
					scrollPanel.GetComponent<UIScrollView> ().ResetPosition ();
				};
			}

			// 背景描画
			tabBackground.color = mTitleDto.BgColor1;
		}	
	}

	/// <summary>
	/// アルバムボタンを生成
	/// </summary>
	/// <param name="albumInfoDto">Album info dto.</param>
	private void CreateAlbumButton (AlbumInfoDto albumInfoDto) {

		// プレハブを生成する
		GameObject obj = Instantiate (albumButtonBase, albumTab) as GameObject;
		// The clone is instantiated under the album tab and then moved under the grid, so it
		// starts from the template's local setup before the grid positions it.
		Transform objTransform = obj.transform;

		// 親を登録する
		objTransform.parent = albumGrid;

		// 並び順を名前に設定
		int sortNo = int.Parse (albumInfoDto.SortNo);
		// int.Parse throws on a non-numeric SortNo. Zero-padding makes name order match number
		// order below 100, for example "07" before "12".
		obj.name = sortNo.ToString ("00");

		// サイズを補正する
		objTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		// オブジェクトの表示
		obj.SetActive(true);

		UITexture thumbnailTexture = objTransform.GetComponent<UITexture> ();

		// 未解放のアルバムはロック画像を表示
		if (albumInfoDto.ReleaseFlag == 0) {
			// ReleaseFlag 0 shows the bundled lock image and adds no click handler, so a locked
			// thumbnail does nothing when tapped.
			thumbnailTexture.mainTexture = Resources.Load ("Common/storypop_btn_album") as Texture2D;
		} else {

			// Released thumbnails download their image asynchronously, and the click target
			// depends on the album type.
			StartCoroutine (CommonWebRequest.Texture (albumInfoDto.ThumbnailFileName,  
				(Texture2D texture) => {
					thumbnailTexture.mainTexture = texture;
				}));

			// 動画の場合
			if (albumInfoDto.AlbumType == ALBUM_TYPE_MOVIE) {
                
				// Movies are dispatched by AlbumType. This check comes before the touch-voice
				// check, so a movie with a voice list still plays as a movie.
				EventDelegate movie = new EventDelegate (this, "OnTapThumbnailMovie");
				movie.parameters [0].value = albumInfoDto.DownloadFileName;

				UIEventTrigger albumEvent = obj.GetComponent<UIEventTrigger> ();
				albumEvent.onClick.Add (movie);

			// タッチボイスの場合
			} else if (isTouchVoiceAlbum(albumInfoDto)) {
				// Any entry with a non-null TouchVoiceInfoList counts as touch voice. The list is
				// passed as the second parameter.
				EventDelegate tv = new EventDelegate (this, "OnTapThumbnailTouchVoice");
				tv.parameters [0].value = albumInfoDto.DownloadFileName;
				tv.parameters [1].value = albumInfoDto.TouchVoiceInfoList;

				UIEventTrigger tvAlbumEvent = obj.GetComponent<UIEventTrigger> ();
				tvAlbumEvent.onClick.Add (tv);

			// 動画・タッチボイス以外の場合
			} else {
				// Stills, voice-only and Live2D entries all open the album download popup with the
				// download file name.
				EventDelegate pictureVoice = new EventDelegate (this, "OnTapThumbnail");
				pictureVoice.parameters [0].value = albumInfoDto.DownloadFileName;

				UIEventTrigger albumEvent = obj.GetComponent<UIEventTrigger> ();
				albumEvent.onClick.Add (pictureVoice);
			}
		}
	}

	/// <summary>
	/// ストーリーの一覧を設定
	/// </summary>
	private void SetStoryTab() {

		// 基本オブジェクト
		Transform nextPanel = scrollPanel.Find ("NextPanel");
		// The grid is emptied and the tab, previous and next panels and their buttons are put back
		// at their base positions before any conditional adjustment, so each redisplay starts from
		// the same layout.
		Transform previousPanel = scrollPanel.Find ("PreviousPanel");

		// オブジェクトを削除する
		NGUITools.DestroyChildren (storyGrid);

		// サムネイル部分の高さ位置調整
		SetLocalPosition (storyTab, 0, -550.4f);
		// Base positions used when the prologue panel or a previous or next panel is present. The
		// adjustments below move the tab up to -503 otherwise.
		SetLocalPosition (nextPanel, 180, -504);
		SetLocalPosition (previousPanel, -180, -504);

		// ボタン部分の調整
		SetLocalPosition (nextPanel.Find("NextStoryButton"), 0, 0);
		SetLocalPosition (previousPanel.Find ("PreviousStoryButton"), 0, 0);

		// もどる／すすむボタンのリボンのアニメーション
		TweenPosition nextTweenPosition = nextPanel.Find ("NextStoryButton").GetComponent<TweenPosition>();
		TweenPosition backTweenPosition = previousPanel.Find ("PreviousStoryButton").GetComponent<TweenPosition>();

		// The ribbon tween runs only on a visible panel. ResetToBeginning after Play restarts it
		// from the start on each redisplay.
		if (nextPanel.gameObject.activeSelf) {
			nextTweenPosition.enabled = true;
			nextTweenPosition.Play (true);
			nextTweenPosition.ResetToBeginning ();

		} else {
			nextTweenPosition.enabled = false;
		}

		if (previousPanel.gameObject.activeSelf) {
			backTweenPosition.enabled = true;
			backTweenPosition.Play (true);
			backTweenPosition.ResetToBeginning ();

		} else {
			backTweenPosition.enabled = false;
		}

		// ストーリーのチャプター一覧を設定
		int chapterCnt = StoryDetailDao.ChapterInfoList.Count;

		// 序章・もどる・すすむが無い場合の縦位置調整
		if (!scrollPanel.Find ("FirstProloguePanel").gameObject.activeSelf && !nextPanel.gameObject.activeSelf &&
			!previousPanel.gameObject.activeSelf ) {

			// With no prologue, previous or next panel, the tab and the SNS row move up to -503
			// and -474.
			SetLocalPosition (storyTab, 0, -503);
			SetLocalPosition (SNSBase.transform, SNSBase.transform.localPosition.x, -474);
		}

		// 特例制御
		if ( !scrollPanel.Find ("FirstProloguePanel").gameObject.activeSelf) {

			// もどる／すすむボタンの位置調整
			if (nextPanel.gameObject.activeSelf || previousPanel.gameObject.activeSelf) {

				// If at least one of previous or next is visible and there is no prologue, the tab
				// moves up as well and the visible row is aligned to -474 with the SNS row.
				SetLocalPosition (storyTab, 0, -503);
				SetLocalPosition (nextPanel, nextPanel.localPosition.x, -474);
				SetLocalPosition (previousPanel, previousPanel.localPosition.x, -474);
				SetLocalPosition (SNSBase.transform, SNSBase.transform.localPosition.x, -474);
			}
		}

		// 背景色描画設定
		storyTab.Find ("TabBackground").GetComponent<UISprite>().color = mTitleDto.BgColor1;
		// Reset before the chapter loop so CreateEpisodeButton binds Button1 to the first
		// qualifying chapter of this rebuild.
		hasSetFreeChapter = false;

		// ストーリー設定用のオブジェクトを生成
		foreach (ChapterInfoDto chapterInfo in StoryDetailDao.ChapterInfoList) {
			// Chapters with DisplayFlag 0 are skipped inside CreateEpisodeButton, so the grid may
			// hold fewer buttons than the list has entries.
			CreateEpisodeButton(chapterInfo);
		}

		// 細かい点いろいろ
		int childCount;
		// childCount counts only the episode buttons at this point, before any filler is added.
		UIGrid grid = storyGrid.GetComponent<UIGrid>();

		// ３列目おかしくなるのバランス調整オブジェクトの処理
		childCount = grid.GetChildList ().Count;

		// 特別制御以外の制御

		// こちらの制御かどうか
		if (StoryDetailDao.GStoryinfo.StoryExchangeFlag == FLAG_ON &&
			StoryDetailDao.GStoryinfo.TrialStoryFlag == FLAG_ON &&
			StoryDetailDao.GStoryinfo.StoryExCompFlag == FLAG_OFF ||
			StoryDetailDao.PlayLimitInfo != null) {

		} else if (StoryDetailDao.SpecialItemInfo != null) {
			
			// 特別ポータルでの制御

			// 残りをバランスオブジェクトをセット
			int restObjCnt = ((childCount % 2) != 0) ? ((childCount + 4) % 4) : ((childCount + 2) % 4);
			// Filler count for the special-item layout: an odd count needs childCount % 4 fillers
			// and an even count needs (childCount + 2) % 4. For example 5 gives 1, 3 gives 3, 4
			// gives 2 and 6 gives 0. Trial and play-limit stories take the empty branch above and
			// get no fillers.
			if (restObjCnt != 0) {
				for (int i = 0; i < restObjCnt; i++) {
					CreateBalanceObject ();
				}
			}

			GameObject endSetObject = Instantiate (endSetPanelBase, storyTab) as GameObject;
			Transform endSetTransform = endSetObject.transform;

			// The end-set clone is named "999" and the fillers "998", so in name order they come
			// after the two-digit episode names and the end-set button comes last.
			Transform endSetButton = endSetTransform.Find ("EndSetButton");

			// 生成
			endSetObject.name = "999";

			// 親を登録する
			endSetTransform.parent = storyGrid;

			// オブジェクトの表示
			endSetTransform.gameObject.SetActive (true);

			// イベント設定
			SetExchangeEvent (endSetButton.gameObject, StoryDetailDao.SpecialItemInfo.ExchangeItemId);
		}

		//ぷれはぶの表示を消す
		balanceObjectBase.SetActive (false);
		// The templates sit under the story tab, not the grid, and are hidden so only clones show.
		endSetPanelBase.SetActive (false);
		episodeButtonBase.SetActive (false);

		// グリッドのサイズ取得
		grid = storyGrid.GetComponent<UIGrid>();
		// Repositioned after fillers and end-set are added. childCount now includes them.
		grid.Reposition();
		childCount = grid.GetChildList ().Count;

		// 縦に何行存在するか確認
		double lineCnt = Math.Ceiling((double)childCount / (double) grid.maxPerLine);

		// 背景画像のサイズ（標準でレビュー部分の説明行の高さ合わせてある）
		UISprite storyTabBg = storyTab.Find ("TabBackground").GetComponent<UISprite> ();
		// 71 is the base height when the description button is shown. It doubles as the margin
		// below.
		storyTabBg.height = 71;

		// 表示位置調整
		int margin;
		if (storyTab.Find ("DescriptionButton").gameObject.activeSelf) {
			// With the description button, the grid starts lower at -81 and the background keeps
			// the 71 margin. Without it, the grid starts at -33 and the margin is 10.
			margin = storyTabBg.height;

			// 表示制御（解説ボタンがあるときのみ）
			SetLocalPosition (storyGrid, -150, -81);
		} else {
			margin = 10;
			SetLocalPosition (storyGrid, -150, -33);
		}

		// グリッド位置調整
		float gridY = grid.cellHeight * (float)lineCnt;
		// Height is the margin plus one cell height per row, with rows rounded up. For example, 7
		// children at 2 per line make 4 rows, and a cell height of 90 gives 71 + 360 = 431.
		int sizeY = (int)gridY;
		storyTabBg.height = margin + sizeY;

		// アルバムとレビュー無し時の制御
		if (StoryDetailDao.AlbumInfoList.Count == 0 && 
			StoryDetailDao.ReviewTotalNumber == 0) {

			// ページ最下部のタイトルページに戻るの表示位置調整
			Transform titleTransform = scrollPanel.Find ("TitlePanel");
			// With no album and no reviews, the title panel goes 0.2 world units below the last
			// grid child, or below the tab itself when the grid is empty.
			if (childCount > 0) {
				SetPosition (titleTransform, titleTransform.position.x, grid.GetChild (childCount - 1).position.y - 0.2f);
			} else {
				SetPosition (titleTransform, titleTransform.position.x, storyTab.position.y - 0.2f);
			}
			scrollPanel.GetComponent<UIScrollView> ().ResetPosition ();
		}
	}

	/// <summary>
	/// エピソード情報を設定
	/// </summary>
	/// <param name="chapterInfo">Chapter info.</param>
	private void CreateEpisodeButton(ChapterInfoDto chapterInfo) {

		// 表示フラグが0の場合はオブジェクトを生成しない
		string costType = string.Empty;
		// Chapters with display flag 0 get no button.
		if (chapterInfo.DisplayFlag == 0) {
			return;
		}

		// プレハブを生成する
		GameObject obj = Instantiate (episodeButtonBase, storyTab) as GameObject;
		// Instantiated under the story tab and then moved under the grid, the same way as the
		// album clones.
		Transform objTransform = obj.transform;

		// 親を登録する
		objTransform.parent = storyGrid;

		UISprite objUISprite = objTransform.GetComponent<UISprite> ();
		UISprite bgUISprite = objTransform.Find ("Background").GetComponent<UISprite> ();
		UILabel labelUILabel = objTransform.Find ("Label").GetComponent<UILabel> ();
		UISprite iconTextureUITexture = objTransform.Find ("IconTexture").GetComponent<UISprite> ();
		UISprite continueTextureUITexture = objTransform.Find ("ContinueTexture").GetComponent<UISprite> ();
		// The child looked up as "Backgrounf" must keep that exact name in the prefab.
		UISprite continueBgTextureUITexture = objTransform.Find ("ContinueTexture/Backgrounf").GetComponent<UISprite> ();

		// 並び順を名前に設定
		int sortNo = int.Parse (chapterInfo.SortNo);
		// Two-digit name from the sort number, so the grid can order chapters by name.
		obj.name = sortNo.ToString ("00");

		// サイズを補正する
		objTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		// オブジェクトの表示
		obj.SetActive(true);
 
		// 時間解放の考慮
		if (StoryDetailDao.PlayLimitInfo != null) {
			
			// 初期値
			objUISprite.color = mTitleDto.TextColor1;
			// Play-limit chapters start with the unlocked colors and the free label. Only chapter
			// 1 and the current chapter can be tapped.
			bgUISprite.color = mTitleDto.BgColor3;
			labelUILabel.color = mTitleDto.TextColor1;
			costType = Message.FreeChapter;


			// FLAG_ON is used here as the chapter number 1. The first chapter is always active,
			// and the current chapter is active once released.
			if (chapterInfo.ChapterNo == StoryDetailDao.PlayLimitInfo.NowChapterNo || chapterInfo.ChapterNo == FLAG_ON) {

				// DEFAULT_DATE becomes DateTime.MaxValue, so an unscheduled next release never
				// counts as reached.
				DateTime releaseDate = StoryDetailDao.PlayLimitInfo.NextReleaseTime == DEFAULT_DATE ?
					DateTime.MaxValue : DateTime.Parse (StoryDetailDao.PlayLimitInfo.NextReleaseTime);
				DateTime nowDate = DateTime.Parse (StoryDetailDao.PlayLimitInfo.NowTime);

				// 次エピソード解放時間よりサーバー時間が大きい場合
				if (chapterInfo.ChapterNo == FLAG_ON || 
					(chapterInfo.ChapterNo == StoryDetailDao.PlayLimitInfo.NowChapterNo && releaseDate <= nowDate)) {
					// Chapter 1 starts directly when nothing is scheduled yet. Once something is
					// scheduled, replaying it goes through the confirmation that resets the time
					// release.
					if (chapterInfo.ChapterNo == FLAG_ON) {
						if (StoryDetailDao.PlayLimitInfo.NextReleaseTime == DEFAULT_DATE ||
							StoryDetailDao.PlayLimitInfo.NextChapterId == 0) {

							SetStoryEvent (obj, StoryDetailDao.PlayLimitInfo.FirstScenarioId, 
								StoryDetailDao.PlayLimitInfo.NextChapterStoryType);
						} else {
							
							SetPlayLimitFirstStoryEvent (obj, StoryDetailDao.PlayLimitInfo.FirstScenarioId);
						}
					} else {
						// The released current chapter starts the next scenario from the
						// play-limit info, not this chapter's own scenario id.
						SetStoryEvent (obj, StoryDetailDao.PlayLimitInfo.NextScenarioId,
							StoryDetailDao.PlayLimitInfo.NextChapterStoryType);
					}

				} else {

					// A current chapter that is not yet released shows its point cost in the dark
					// scheme, and the tap goes to TimeLimitReleaseConfirm.
					costType = string.Format (Message.PointChapter, chapterInfo.Point.ToString ());
					objUISprite.color = mTitleDto.TextColor2;
					bgUISprite.color = mTitleDto.BgColor4;
					labelUILabel.color = mTitleDto.TextColor2;

					TimeLimitReleaseConfirm.Singleton ().SetCallTrigger (obj.GetComponent<UIEventTrigger> (), 0);
				}

				// currentマーク表示制御
				if (chapterInfo.ChapterId == StoryDetailDao.ContinueInfo.ContinueChapterId) {
					// The current marker is shown only on the continue chapter, and only for the
					// two active kinds of play-limit chapters.
					objTransform.Find ("ContinueTexture").gameObject.SetActive (true);
					continueTextureUITexture.color = mTitleDto.BgColor4;
					continueBgTextureUITexture.color = mTitleDto.TextColor2;
				} else {
					objTransform.Find ("ContinueTexture").gameObject.SetActive (false);
				}

			} else {

				// 非活性状態
				objTransform.Find ("ContinueTexture").gameObject.SetActive (false);
				// Every other play-limit chapter is greyed with no handler.
				objTransform.Find ("IconTexture").gameObject.SetActive (false);
				objUISprite.color = Color.white;
				bgUISprite.color = Color.gray;
				labelUILabel.color = Color.white;

			}

			// 全クリアマークか，アルバムクリアマーク
			if (chapterInfo.ChapterClearType == CHAPTER_CLEAR_TYPE_NOT_CLEARED) {
				// Clear marks apply to all play-limit chapters. They can reactivate IconTexture
				// even on a greyed chapter. Type 1 uses the light text color and type 2 the dark
				// fill.
				objTransform.Find ("IconTexture").gameObject.SetActive (false);
			} else {
				objTransform.Find ("IconTexture").gameObject.SetActive (true);
				if (chapterInfo.ChapterClearType == CHAPTER_CLEAR_TYPE_CLEAR) {
					iconTextureUITexture.color = mTitleDto.TextColor1;
				} else if(chapterInfo.ChapterClearType == CHAPTER_CLEAR_TYPE_ALBUM_CLEAR) {
					iconTextureUITexture.color = mTitleDto.BgColor4;
				}
			}

		}
        else if(UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == 1 && UnlimitedTicketStoryListDao.GstoryIdList.Contains(StoryDetailDao.GStoryinfo.GstoryId))
        {
            // Ticket-covered stories show every displayed chapter as free and playable, with the
            // same clear and current markers as released chapters.
            objUISprite.color = mTitleDto.TextColor1;
            bgUISprite.color = mTitleDto.BgColor3;
            labelUILabel.color = mTitleDto.TextColor1;
            costType = Message.FreeChapter;

            // 全クリアマークか，アルバムクリアマーク
            if (chapterInfo.ChapterClearType == CHAPTER_CLEAR_TYPE_NOT_CLEARED)
            {
                objTransform.Find("IconTexture").gameObject.SetActive(false);
            }
            else
            {
                objTransform.Find("IconTexture").gameObject.SetActive(true);
                if (chapterInfo.ChapterClearType == CHAPTER_CLEAR_TYPE_CLEAR)
                {
                    iconTextureUITexture.color = mTitleDto.TextColor1;
                }
                else if (chapterInfo.ChapterClearType == CHAPTER_CLEAR_TYPE_ALBUM_CLEAR)
                {
                    iconTextureUITexture.color = mTitleDto.BgColor4;
                }
            }

            // currentマーク表示制御
            if (chapterInfo.ChapterId == StoryDetailDao.ContinueInfo.ContinueChapterId)
            {
                objTransform.Find("ContinueTexture").gameObject.SetActive(true);
                continueTextureUITexture.color = mTitleDto.BgColor4;
                continueBgTextureUITexture.color = mTitleDto.TextColor2;
            }
            else
            {
                objTransform.Find("ContinueTexture").gameObject.SetActive(false);
            }
            
            // ストーリー開始イベント
            EventDelegate story = new EventDelegate(this, "StartStory");
            // StartStory's two positional parameters: scenario id, then chapter story type.
            story.parameters[0].value = chapterInfo.ScenarioId;
            story.parameters[1].value = chapterInfo.ChapterStoryType;
            UIEventTrigger storyEvent = obj.GetComponent<UIEventTrigger>();
            storyEvent.onClick.Add(story);

            // 無料チャプターを1話目に設定
            if (!hasSetFreeChapter)
            {
                // The first displayed chapter also becomes Button1's start target, matching the
                // ticket label set in SetInformationPanel.
                hasSetFreeChapter = true;
                Transform button1 = informationPanel.Find("Button1");
                SetStoryEvent(button1.gameObject, chapterInfo.ScenarioId, chapterInfo.ChapterStoryType);
            }
        }
        else {

			// Release type 0 is locked: grey, no markers and no handler.
			if (chapterInfo.ReleaseType == CHAPTER_RELEASE_TYPE_NO) {

				// ストーリー情報を設定（ロックチャプター: 白・灰）
				objUISprite.color = Color.white;
				bgUISprite.color = Color.gray;
				labelUILabel.color = Color.white;

				// currentマーク表示制御
				objTransform.Find ("ContinueTexture").gameObject.SetActive (false);

				// 全クリアマーク表示制御
				objTransform.Find ("IconTexture").gameObject.SetActive (false);

			} else {

				// The color and label come from the release type. Type 2 alone uses the dark
				// point-cost scheme, and types 4 and 5 share the reward label.
				if (chapterInfo.ReleaseType == CHAPTER_RELEASE_TYPE_FREE) {

					// 無料の場合(アンロックチャプター: 白・黒)
					objUISprite.color = mTitleDto.TextColor1;
					bgUISprite.color = mTitleDto.BgColor3;
					labelUILabel.color = mTitleDto.TextColor1;
					costType = Message.FreeChapter;

				} else if (chapterInfo.ReleaseType == CHAPTER_RELEASE_TYPE_EXCHANGE) {

					// 交換が必要なチャプター（ポイント表示）
					costType = string.Format (Message.PointChapter, chapterInfo.Point.ToString ());
					// The exchange cost is shown inside the chapter label as the formatted point
					// string.
					objUISprite.color = mTitleDto.TextColor2;
					bgUISprite.color = mTitleDto.BgColor4;
					labelUILabel.color = mTitleDto.TextColor2;

				}  else if (chapterInfo.ReleaseType == CHAPTER_RELEASE_TYPE_ALREADY_EXCHANGE) {

					// 既に交換済み（白・黒）
					objUISprite.color = mTitleDto.TextColor1;
					bgUISprite.color = mTitleDto.BgColor3;
					labelUILabel.color = mTitleDto.TextColor1;
					// Already exchanged chapters show the purchased label in the light scheme.
					costType = Message.PurchaseChapter;

				} else if (chapterInfo.ReleaseType == CHAPTER_RELEASE_TYPE_REWARD || chapterInfo.ReleaseType == CHAPTER_RELEASE_TYPE_REWARD_CHAPTER) {

					// 広告リワード（白・黒）
					objUISprite.color = mTitleDto.TextColor1;
					// Reward chapters use the light scheme; their tap goes through the reward
					// confirmation.
					bgUISprite.color = mTitleDto.BgColor3;
					labelUILabel.color = mTitleDto.TextColor1;
					costType = Message.RewardChapter;
				}

				// 全クリアマークか，アルバムクリアマーク
				if (chapterInfo.ChapterClearType == CHAPTER_CLEAR_TYPE_NOT_CLEARED) {
					objTransform.Find ("IconTexture").gameObject.SetActive (false);
				} else {
					objTransform.Find ("IconTexture").gameObject.SetActive (true);
					if (chapterInfo.ChapterClearType == CHAPTER_CLEAR_TYPE_CLEAR) {
						iconTextureUITexture.color = mTitleDto.TextColor1;
					} else if(chapterInfo.ChapterClearType == CHAPTER_CLEAR_TYPE_ALBUM_CLEAR) {
						iconTextureUITexture.color = mTitleDto.BgColor4;
					}
				}

				// currentマーク表示制御
				if (chapterInfo.ChapterId == StoryDetailDao.ContinueInfo.ContinueChapterId) {
					// Only the chapter matching the continue info gets the current marker, drawn
					// in the dark scheme.
					objTransform.Find ("ContinueTexture").gameObject.SetActive (true);
					continueTextureUITexture.color = mTitleDto.BgColor4;
					continueBgTextureUITexture.color = mTitleDto.TextColor2;
				} else {
					objTransform.Find ("ContinueTexture").gameObject.SetActive (false);
				}

				// 画面遷移欄設定
				switch (chapterInfo.ReleaseType) {

				// Free and already exchanged chapters start the story at once.
				case CHAPTER_RELEASE_TYPE_FREE: 
				case CHAPTER_RELEASE_TYPE_ALREADY_EXCHANGE:

					// ストーリー開始イベント
					EventDelegate story = new EventDelegate(this, "StartStory");
					story.parameters[0].value = chapterInfo.ScenarioId;
					story.parameters[1].value = chapterInfo.ChapterStoryType;
					UIEventTrigger storyEvent = obj.GetComponent<UIEventTrigger>();
					storyEvent.onClick.Add(story);
					break;

				// Exchangeable chapters open the item exchange for their exchange item.
				case CHAPTER_RELEASE_TYPE_EXCHANGE: 

					// アイテム交換イベント
					SetExchangeEvent(obj, chapterInfo.ExchangeItemId);
					break;

				// Reward chapters pass rewardEnablePlayFlag 1 when the story allows reward play or
				// the chapter is type 5. The chapter reward flag is 1 only for type 5, which
				// RewardPlayConfirmPopup turns into exchange type 3.
				case CHAPTER_RELEASE_TYPE_REWARD:
				case CHAPTER_RELEASE_TYPE_REWARD_CHAPTER:

					int rewardEnablePlayFlag = 0;

                    if (StoryDetailDao.GStoryinfo.RewardEnablePlayFlag == 1 || chapterInfo.ReleaseType == CHAPTER_RELEASE_TYPE_REWARD_CHAPTER) {
						rewardEnablePlayFlag = FLAG_ON;
					}

                    int chapterRewardFlag = chapterInfo.ReleaseType == CHAPTER_RELEASE_TYPE_REWARD_CHAPTER ? 1 : 0;
					SetRewardPlayEvent (obj, rewardEnablePlayFlag, chapterInfo.ExchangeItemId, chapterInfo.ScenarioId, chapterRewardFlag);
					break;

				default:
					break;
				}

				// 無料チャプターを1話目に設定
				if (!hasSetFreeChapter) {
					// This marks the first chapter whose release type is not 0, whatever the
					// release type. A bundle leaves Button1 as the bundle button. Only the
					// trial-not-exchanged case adds this chapter's start event to Button1.
					hasSetFreeChapter = true;

					Transform button1 = informationPanel.Find ("Button1");
					if (StoryDetailDao.StoryBundleInfoDto != null && StoryDetailDao.StoryBundleInfoDto.BundleId != 0) {
						
					} else if (StoryDetailDao.GStoryinfo.StoryExchangeFlag == FLAG_ON && 
						StoryDetailDao.GStoryinfo.TrialStoryFlag == FLAG_ON && 
						StoryDetailDao.GStoryinfo.StoryExCompFlag == FLAG_OFF) {
						
						SetStoryEvent(button1.gameObject, chapterInfo.ScenarioId, chapterInfo.ChapterStoryType);
					}
				}
			}
		}
	
		// ラベル名を描画
		if (costType == string.Empty) {
			// An empty costType means no suffix. Otherwise the cost goes on a second line in
			// parentheses, for example "Chapter 1\n(Free)".
			labelUILabel.text = chapterInfo.ChapterName;
		} else {
			labelUILabel.text = chapterInfo.ChapterName + "\n(" + costType + ")";
		}
	}

	/// <summary>
	/// Creates one empty grid cell in the tab background color so the special-item layout fills its
	/// row before the end-set panel. Its "998" name sorts after the episode buttons.
	/// </summary>
	private void CreateBalanceObject() {
		
		// プレハブを生成
		GameObject obj = Instantiate (balanceObjectBase, storyTab) as GameObject;
		Transform objTransform = obj.transform;

		UISprite iconTextureUITexture = objTransform.GetComponent<UISprite> ();

		// 親を登録する
		objTransform.parent = storyGrid;

		// 生成
		obj.name = "998";

		// サイズを補正する
		objTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		// 背景色の設定
		iconTextureUITexture.color = mTitleDto.BgColor1;

		// オブジェクトの表示
		obj.SetActive(true);
	}

	/// <summary>
	/// Opens the special-item explanation page in a web view, with the story id as the query
	/// parameter.
	/// </summary>
	public void OnTapDescriptionButton() {
		
		GameObject popup = CommonPopupManager.ShowPopup (
			Resources.Load <GameObject>("Prefabs/Popup/WebViewPopup"));
		popup.GetComponent <WebViewPopup> ().SetUrl ("/webview/special_item.php?" +"g=" + StoryDetailDao.GStoryinfo.GstoryId.ToString ());
	}

	/// <summary>
	/// レビューリストの設定
	/// </summary>
	IEnumerator SetReivewTab() {

		// 最初に、レビューの表示を消す
		Transform reviewSeeMore = reviewTable.Find("ReviewSeeMore");
		// The see-more entry is the one child kept, because it is reused and only reshown below.
		foreach (Transform child in reviewTable.GetComponent<UITable>().GetChildList()) {

			// もっと見るボタンは削除しない
			if(child.gameObject ==reviewSeeMore.gameObject) {
				continue;
			}

			// 子オブジェクトを削除
			child.transform.parent = null;
			// The parent is cleared just above because Destroy takes effect at the end of the
			// frame. Detached children are no longer listed by the table, so the rebuild does not
			// lay out dying entries.
			Destroy(child.gameObject);
		}

		// レビューのサイズを初期化
		reviewTabSize = 0;

		// レイアウトを変更するのでウィジェットを取得
		UIWidget layout = reviewTab.transform.GetComponent<UIWidget>();

		// レビュー一覧を取得
		IList<StoryReviewListDto> reviewList = new List<StoryReviewListDto>();
		// The tab is hidden when the fetched list is empty, even if ReviewTotalNumber is not zero.
		reviewList = StoryDetailDao.ReviewList;

		// レビュー最大数が０の場合はオブジェクトを非表示にする
		if (reviewList.Count == 0) {
			reviewTab.gameObject.SetActive (false);
		}
		else {
			reviewTab.gameObject.SetActive (true);

			// アルバムの有無で登録と背景サイズを決める
			int albumCnt = StoryDetailDao.AlbumInfoList.Count;
			if (albumCnt == 0) {
				// The tab's top anchor follows the story tab background when there is no album,
				// otherwise the album background, 18 units below it. ResetAnchors and
				// UpdateAnchors apply the new target right away.
				layout.topAnchor.target = storyTab.Find("TabBackground");
			} else {
				layout.topAnchor.target = albumTab.Find("TabBackground");
			}
			layout.topAnchor.relative = 0.0f;										// ウィジットの調整
			layout.topAnchor.absolute = -18;										// ウィジットの調整
			layout.ResetAnchors ();													// ウィジットの調整
			layout.UpdateAnchors ();												// ウィジットのアンカーを再取得

			// 背景サイズを取得
			UISprite background = reviewTab.Find ("TabBackground").GetComponent<UISprite> ();
			background.color = mTitleDto.BgColor1;

			// レビュー数を表示
			UILabel label = reviewTab.Find ("ReviewLabel").GetComponent<UILabel>();
			// The header shows the total count from the server, which can exceed the number of
			// entries built here.
			label.text = string.Format(Message.ReviewNumber, StoryDetailDao.ReviewTotalNumber);
			label.color = mTitleDto.TextColor1;
			reviewTab.Find ("ReviewSprite").GetComponent<UISprite> ().color = mTitleDto.TextColor4;
			reviewTab.Find ("ReviewLineSprite").GetComponent<UISprite> ().color = mTitleDto.TextColor1;


            // レビュー要素を作る
            var reviewIndex = 0;
			// Each entry gets a running index that becomes its "D3" name (0 → "000", 12 → "012"),
			// so the table orders entries as received.
			foreach (StoryReviewListDto reviewListDto in reviewList) {
				CreateReview (reviewIndex, reviewListDto);
                reviewIndex += 1;
			}

			// +2件以上の場合は、もっと見るボタンを作成して、リストに足す。
			if(StoryDetailDao.ReviewTotalNumber > REVIEW_DISPLAY_NUMBER) {

				// Label
				UILabel moreLabel = reviewSeeMore.Find("Label").GetComponent<UILabel>();
				// See-more appears only when the total exceeds REVIEW_DISPLAY_NUMBER, and its
				// height is added to the tab size.
				moreLabel.text = Message.ReviewSeeMoreLabel;

				reviewSeeMore.gameObject.SetActive(true);
				moreLabel.color = mTitleDto.TextColor1;
				reviewSeeMore.Find("Line").GetComponent<UISprite>().color = mTitleDto.TextColor1;

				// もっと見る ボタンのサイズを足す
				reviewTabSize += reviewSeeMore.GetComponent<UIWidget>().localSize.y;
			}

			// 背景高さとスクロールパネルの位置を調整する。
			yield return new WaitForSeconds (0.1f);
			// After a 0.1 s wait, the table is repositioned and moved back to REVIEW_LIST_POSITION
			// before the final size is applied.
			reviewTable.GetComponent<UITable> ().Reposition();
			reviewTable.transform.localPosition = REVIEW_LIST_POSITION;

			// テーブル位置を調整したので背景位置もあわせる
			reviewTabSize += 50.0f;
			// 50 units of padding are added before the accumulated height is truncated to int for
			// the background.
			background.height = (int)reviewTabSize;

			// スクロールバー位置を変更
			Transform titleTransform = scrollPanel.Find("TitlePanel");
			Vector3 size = new Vector3 (0, reviewTabSize, 0);
			// The title panel goes below the review tab by the tab height, converted to world
			// units through this popup's transform, plus 0.1. The scroll view is then reset.
			SetPosition (titleTransform, titleTransform.position.x,
				reviewTab.position.y - transform.TransformPoint(size).y - 0.1f);
			scrollPanel.GetComponent<UIScrollView> ().ResetPosition();
		}
	}

	/// <summary>
	/// レビュー要素を作る
	/// </summary>
	/// <param name="dto">Dto.</param>
	private void CreateReview (int index, StoryReviewListDto dto) {

		// データがない場合は終了
		if (dto == null) {
			// A null entry is skipped and adds nothing to reviewTabSize. The caller's index still
			// advances, so names can have gaps.
			return;
		}

		// プレハブを生成
		GameObject reviewComment = Instantiate (reviewBase, reviewTable) as GameObject;

		// ソートのために通し番号を付ける
		reviewComment.name = index.ToString ("D3");

		// レビュー左領域
		Transform info = reviewComment.transform.Find ("Info");

		// レビュー右領域
		Transform review = reviewComment.transform.Find ("Review");

		// ボタン領域
		Transform buttons = reviewComment.transform.Find("Buttons");

		// ネタバレ・不適切レビュー表示切り替え
		Transform attention = reviewComment.transform.Find("Attention");
		// The attention block starts hidden and is shown only for flagged reviews.
		GameObject reviewCommentLabel = review.Find ("ReviewComment").gameObject;
		attention.gameObject.SetActive (false);

		// レビュー領域の初期値として、レビュー情報のサイズを追加
		reviewTabSize += info.GetComponent<UIWidget>().localSize.y;

		// ユーザー情報を取得
		UILabel nameLabel = info.Find("Name").GetComponent<UILabel>();
		// The info area's height is counted first. The branches below add the height of the part
		// that is actually visible.
		UILabel countLabel = info.Find("LikeCount").GetComponent<UILabel>();
		UILabel dateLabel = info.Find("Date").GetComponent<UILabel>();
		nameLabel.text = dto.Nickname;
		countLabel.text = string.Format(Message.Like + " {0}", Convert.ToString(dto.LikeCount));
		dateLabel.text = dto.EditDate;
		nameLabel.color = mTitleDto.TextColor1;
		countLabel.color = mTitleDto.TextColor1;
		dateLabel.color = mTitleDto.TextColor1;

		// ユーザーアイコン
		string iconImgUrl = string.Empty;
		if (MasterDao.MProfileImageDao != null) {
			// Without the profile image table, or with an empty URL, the placeholder is shown. The
			// downloaded icon replaces it only when the download completes.
			iconImgUrl = MasterDao.MProfileImageDao.GetProfileImage(dto.ImageId);
		}

		if (iconImgUrl != string.Empty) {
			StartCoroutine(CommonWebRequest.Texture (iconImgUrl, 
				(Texture2D texture) => {
					info.Find("Icon").gameObject.SetActive(true);
					info.Find ("Icon").GetComponent<UITexture> ().mainTexture = texture;
				}));
			// With a URL, the placeholder is hidden immediately and the icon appears when its
			// texture arrives.
			info.Find("NoImage").gameObject.SetActive(false);

		} else {
			info.Find("NoImage").gameObject.SetActive(true);
		}

		// 評価領域
		SetReviewPanel (info, dto.RatingNumber);

		// レビュー情報を取得
		UILabel reviewTitle = info.Find("ReviewTitle").GetComponent<UILabel>();
		// Title and comment take the full text. The comment height is read next, before the
		// five-line limit is set.
		UILabel reviewComments = reviewCommentLabel.GetComponent<UILabel>();
		reviewTitle.text = dto.ReviewTitle;
		reviewComments.text = dto.Comment;
		reviewTitle.color = mTitleDto.TextColor1;
		reviewComments.color = mTitleDto.TextColor1;

		// コメント文の高さを見る
		float commentsHeight = reviewCommentLabel.GetComponent<UIWidget> ().localSize.y;

		// 続きを見るボタンを表示するかどうか
		reviewCommentLabel.GetComponent<UILabel> ().maxLineCount = REVIEW_DEFAULT_LINE;
		// Comments taller than REVIEW_DEFAULT_SIZE show the read-next button.
		if (commentsHeight > REVIEW_DEFAULT_SIZE) {
			buttons.gameObject.SetActive (true); 
			buttons.Find("Next").GetComponent<UILabel>().color = mTitleDto.TextColor1;
			buttons.Find("Next").GetComponent<UILabel>().text = Message.StoryReviewReadNext;
		}

		// ネタバレレビューか，不適切なレビュー
		if (dto.SpoilFlag == FLAG_ON || dto.ReportStatus == 2) {

			// 表示フラグ
			attention.gameObject.SetActive(true);

			// ネタバレ・不適切レビュー
			if (dto.ReportStatus == 2) {
				
				// 不適切
				GameObject obj = attention.Find ("Judge").gameObject;
				// Report status 2 takes precedence over the spoiler flag. Either one hides the
				// title, the comment and the buttons, and only the attention block's height is
				// counted.
				obj.SetActive (true);
				UILabel objLabel = obj.transform.Find ("Label").GetComponent<UILabel>();
				objLabel.text = Message.StoryReviewJudgeMessage; 
				objLabel.color = mTitleDto.TextColor1;
				obj.GetComponent<UISprite>().color = mTitleDto.TextColor1;
				obj.transform.Find ("Icon").GetComponent<UISprite> ().color = mTitleDto.TextColor1;

			} else {

				// ネタバレ
				GameObject obj = attention.Find ("Spoil").gameObject;
				obj.SetActive (true);
				UILabel objLabel = obj.transform.Find ("Label").GetComponent<UILabel>();
				objLabel.text = Message.StoryReviewSpoilMessage; 
				objLabel.color = mTitleDto.TextColor1;
				obj.GetComponent<UISprite>().color = mTitleDto.TextColor1;
				obj.transform.Find ("Icon").GetComponent<UISprite> ().color = mTitleDto.TextColor1;
			}

			// Hiding these keeps a flagged review's text out of view until the player opens it
			// elsewhere.
			info.Find("ReviewTitle").gameObject.SetActive(false);
			review.gameObject.SetActive(false);
			buttons.gameObject.SetActive(false);

			// サイズ計算
			reviewTabSize += attention.GetComponent<UIWidget>().localSize.y;

		} else if (commentsHeight > REVIEW_DEFAULT_SIZE) {
			// A long comment counts as 78, which is half of 156, plus the button height. A comment
			// of 40 or less counts as 20, and anything in between as half its height, for example
			// 100 counts as 50.
			reviewTabSize += (REVIEW_DEFAULT_SIZE / 2) + buttons.GetComponent<UIWidget>().localSize.y;
		} else if (commentsHeight <= REVIEW_MIN_SIZE) {
			reviewTabSize += 20;
		} else {
			reviewTabSize += (commentsHeight / 2);
		}

		// テーブルをリポジションする
		reviewComment.GetComponent<UITable> ().Reposition();
        
        // オブジェクトの表示
        reviewComment.SetActive(true);
    }

	// ポップアップの画面サイズが元に戻った後の処理（※アニメーションで使用する場合）
	public void PopupPanelFinish () {

		// Runs at the end of the panel's alpha tween. Only a fade-out started with erase true
		// loads another story, and isErase is cleared first so the following fade-in does not
		// trigger it again.
		if (isErase) {
			isErase = false;
			Redisplay (moveGstoryId);
		}
	}

	/// <summary>
	/// 画面遷移前に現在のストーリーを削除する処理
	/// </summary>
	/// <param name="erase">Erase.</param>
	private void RedisplayAnimation(bool erase, int gstoryId = 0) {

		// 必ずストーリー移動前に実行する
		isErase = erase;
		// Must be called before any story switch. A fade-out stores the target here, and
		// PopupPanelFinish reads it once the tween ends.
		moveGstoryId = gstoryId;

		// テンポラリアニメーションの開始
		popupPanel.gameObject.GetComponent<TweenAlpha>().enabled = true;
		// Erase fades from 1 to 0, otherwise from 0 to 1, over 0.35 s after a 0.05 s delay.
		// ResetToBeginning restarts the tween even if it was already running.
		popupPanel.gameObject.GetComponent<TweenAlpha>().from = isErase ? 1.0f : 0.0f;
		popupPanel.gameObject.GetComponent<TweenAlpha>().to = isErase ? 0.0f : 1.0f;
		popupPanel.gameObject.GetComponent<TweenAlpha>().duration = 0.35f;
		popupPanel.gameObject.GetComponent<TweenAlpha>().delay = 0.05f;
		popupPanel.gameObject.GetComponent<TweenAlpha>().ResetToBeginning ();

		// バックグラウンドアニメーションの開始
		popupBackGround.gameObject.GetComponent<TweenAlpha>().enabled = true;
		// The background gets the identical fade so both halves disappear and reappear together.
		popupBackGround.gameObject.GetComponent<TweenAlpha>().from = isErase ? 1.0f : 0.0f;
		popupBackGround.gameObject.GetComponent<TweenAlpha>().to = isErase ? 0.0f : 1.0f;
		popupBackGround.gameObject.GetComponent<TweenAlpha>().duration = 0.35f;
		popupBackGround.gameObject.GetComponent<TweenAlpha>().delay = 0.05f;
		popupBackGround.gameObject.GetComponent<TweenAlpha>().ResetToBeginning ();
	}

	/// <summary>
	/// 前のストーリー画面へ
	/// </summary>
	public void OnTapPreviousStory() {

		// 画面遷移中はタッチを行わない
		if (isRoll) {
			return;
		}
		// Set before starting the fade so further taps are ignored until Redisplay clears it.
		isRoll = true;

		// ストーリー移動
		RedisplayAnimation (true, StoryDetailDao.GStoryinfo.BackGstoryId);
	}

	/// <summary>
	/// 次のストーリー画面へ
	/// </summary>
	public void OnTapNextStory() {

		// 画面遷移中はタッチを行わない
		if (isRoll) {
			return;
		}
		// Same guard as the previous-story tap; the next story id is the fade-out target.
		isRoll = true;

		// ストーリー移動
		RedisplayAnimation (true, StoryDetailDao.GStoryinfo.NextGstoryId);
	}

	/// <summary>
	/// ラブチョイスバンド詳細ポップアップへ遷移
	/// </summary>
	private void OnTapBundleInfo(int bundleId){
		// This popup closes first, through OnCloseButton, so the origin flags are restored, and
		// then the bundle detail opens with an empty close callback.
		OnCloseButton ();
		GameObject popup = CommonPopupManager.ShowPopup (
			Resources.Load<GameObject>("Prefabs/Popup/BundleDetailPopup"),
			new Action(() => {}));

		popup.GetComponent<BundleDetailPopup> ().ShowBundleDetailPopup (bundleId);
	}

	/// <summary>
	/// ストーリー解放開始
	/// </summary>
	private void StartStory(int scenarioId, int chapterStoryType) {

		// タップログの送信
		sendTapLogOfTapBuyRouteStartStory (scenarioId);

		// ストーリー情報初期化
		InitBookshelfFlag ();

		// ポップアップを閉じる
		CommonPopupManager.ClosePopup ();

		// The scenario id and the detail-popup flag go into the session after this popup closes,
		// and the story scene reads them.
		SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
		SessionData.Set<int> (SessionDataKey.STORY_DETAIL_POPUP_FLAG, 1);

		// 章限定ストーリー判定
		MGstoryDto mGstoryDto = MasterDao.MGstoryDao.GetDto (StoryDetailDao.GStoryinfo.GstoryId);
		// A missing story master row counts as type 0 for the special-story session.
		int gStoryType = mGstoryDto != null ? mGstoryDto.StoryType : 0;
		StoryHelper.SetSpecialStorySession (gStoryType, chapterStoryType);

		// ストーリー再生時のplayModeをセッションに保持
		SessionData.Set<ScriptEngine.PlaySetting.E_PlayMode>(SessionDataKey.PLAY_MODE, StoryDetailDao.GStoryinfo.PlayMode);

		// ストーリーをつくる
		StartCoroutine (CommonSceneManager.LoadScene (SceneName.StoryScene));
	}

	/// <summary>
	/// 時間解放の序章ストーリー開始
	/// </summary>
	private void StartPlayLimitFirstStory(int scenarioId) {

		// Asks for confirmation first. Yes clears bookshelf flags, closes the popup, requests a
		// time-release reset for this story, stores the scenario and play mode, and loads the
		// story scene. No only closes the message.
		MessagePopup.Format button = new MessagePopup.Format ();
		button.SetButton(Message.Yes, () => {

			// ストーリー情報初期化
			InitBookshelfFlag ();

			// ポップアップを閉じる
			CommonPopupManager.ClosePopup ();

			// 時間解放初期化
			Dictionary<string, object> sendDic = new Dictionary<string, object> ();
			// The reset targets the story currently displayed, not the scenario passed in.
			sendDic.Add ("gstory_id", gstory);
			StartCoroutine (TimeReleaseResetDao.Using (sendDic));

			SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
			SessionData.Set<int> (SessionDataKey.STORY_DETAIL_POPUP_FLAG, 1);

			// ストーリー再生時のplayModeをセッションに保持
			SessionData.Set<ScriptEngine.PlaySetting.E_PlayMode>(SessionDataKey.PLAY_MODE, StoryDetailDao.GStoryinfo.PlayMode);

			// ストーリーをつくる
			StartCoroutine (CommonSceneManager.LoadScene (SceneName.StoryScene));

		}, Message.No, () => {
			CommonPopupManager.ClosePopup ();
		});
		CommonPopupManager.ShowSmallPopupMessage (Message.FirstRemind, null,
			20, button, false, false, "[0e1438]");

	}

	/// <summary>
	/// 一括ダウンロードイベント
	/// </summary>
	private void OnTapBulkEvent() {

		// Opens the bulk download panel. Closing it rebuilds this popup so Button3's label can
		// switch to re-download.
		GameObject popup = CommonPopupManager.ShowPopup (
			Resources.Load<GameObject> ("Prefabs/Panel/BulkStoryDownloadPanel"),
			new Action (() => {
				Redisplay (StoryDetailDao.GStoryinfo.GstoryId); 
			}));
		popup.GetComponent<BulkStoryDownloadPanel> ().StartStoryDownload (
			StoryDetailDao.GStoryinfo.GstoryId, StoryDetailDao.GStoryinfo.TitleId);

	}

	/// <summary>
	/// 表示を閉じる処理
	/// </summary>
	public void OnCloseButton() {

		// Closing after a bookshelf visit marks the bookshelf as open again so it reappears. A
		// campaign visit only clears the detail flag. Other visits clear both flags.
		if (isBookshelf) {
			SessionData.Set<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, false);               // 詳細ポップアップを開いているかどうかのフラグ
			SessionData.Set<bool>(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, true);                   // 本棚ポップアップを開いているかどうかのフラグ
		}
		else if (isCampaign)
		{
			SessionData.Set<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, false);
		}
		else {
			InitBookshelfFlag ();
		}

		//　タップログ情報を削除する
		clearTapLogOfBuyRoute();

		// The popup closes last, after the session flags are written.
		CommonPopupManager.ClosePopup ();
	}

	/// <summary>
	/// お気に入りボタンのイベント呼び出し
	/// </summary>
	public void OnFavoriteEvent() {
		// Wrapper so a UI event can start the coroutine.
		StartCoroutine(FavoriteTask());
	}

	/// <summary>
	/// お気に入りのタスク
	/// </summary>
	/// <returns>The task.</returns>
	private IEnumerator FavoriteTask() {
		
		// お気に入りAPIのリクエスト用パラメータをセット
		Dictionary<string, object> sendDic = new Dictionary<string, object> ();
		// The current flag is sent as text. The server's reply, read back from FavoriteUpdateDao,
		// replaces the local flag, which keeps repeated taps in step with the server.
		sendDic.Add ("favorite_flag", favorite.ToString());
		sendDic.Add ("gstory_id", gstory.ToString());

		// API通信開始
		yield return StartCoroutine (FavoriteUpdateDao.Using("/api/story_favorite_api.php", sendDic));

		// お気に入りボタン文言，記号の変更
		favorite = FavoriteUpdateDao.FavoriteFlag;

		// The label and pin are updated by path, because Button3 is not kept as a field.
		if (favorite == FAVORITE_ON) {
			informationPanel.Find ("Button3/Label").GetComponent<UILabel> ().text = Message.RemoveFromCart;
			informationPanel.Find ("Button3/MarkSprite").GetComponent<UISprite> ().spriteName = "story_detail_icon_pin_2";
		} else {
			informationPanel.Find ("Button3/Label").GetComponent<UILabel> ().text = Message.AddToCart;
			informationPanel.Find ("Button3/MarkSprite").GetComponent<UISprite> ().spriteName = "story_detail_icon_pin_1";
		}
	}

	/// <summary>
	/// サムネイルが動画の場合
	/// </summary>
	public void OnTapThumbnailMovie(string downloadFileName) {

		// ダウンロードパス
		string moviePath = downloadFileName;

		// ダウンロードパスが空の場合は再生しない
		if (moviePath != string.Empty) {
		
			// MovieScene再生終了時の遷移先シーンの確保（戻った時に戻るところを決めておいて、セッションデータに格納しなおす）
			SessionData.Set<SceneName> (SessionDataKey.MOVIE_RETURN_SCENE, SessionData.Get<SceneName> (SessionDataKey.SCENE_NAME, SceneName.HomeScene));
            
			// 本棚フラグを初期化する
			InitBookshelfFlag ();

			// ストーリー詳細ポップアップを開いているかどうかのフラグをたてる
			SessionData.Set<int>(SessionDataKey.STORY_DETAIL_POPUP_FROM_MOVIE_FLAG, FLAG_ON);

			// MovieSceneに(Story)詳細ポップアップのgstory_idをつたえる
			SessionData.Set<int>(SessionDataKey.MOVIE_GSTORY_ID, gstory);

			// ローカル動画再生
			GameObject popup = CommonPopupManager.ShowPopup(
				Resources.Load<GameObject>("Prefabs/Panel/DownloadMoviePanel"));
			// Before playing, the current scene is saved as the return scene (HomeScene if none is
			// stored), the bookshelf flags are cleared, the movie origin flag is set and the story
			// id is stored so the detail popup can be reopened afterwards. An empty file name
			// skips all of this.
			popup.GetComponent<DownloadMoviePanel>().LocalMoviePlay(moviePath, titleId.ToString());

		}
	}

	/// <summary>
	/// サムネイルが動画，タッチボイス以外の場合
	/// </summary>
	public void OnTapThumbnail(string downloadFileName) {
    
		// アルバムダウンロードポップアップ表示
		GameObject popup = CommonPopupManager.ShowPopup(
			Resources.Load<GameObject>("Prefabs/Popup/AlbumDownloadPopup"));
		// Opens the album download popup for the file, passing true as the second argument.
		popup.GetComponent<AlbumDownloadPopup>().SetThumnailTexture(downloadFileName, true);
	}

	/// <summary>
	/// サムネイルがタッチボイスの場合
	/// </summary>
	public void OnTapThumbnailTouchVoice(string downloadFileName, IList<TouchVoiceInfoDto> touchVoiceInfoList) {
    
		GameObject popup = CommonPopupManager.ShowPopup(
			Resources.Load<GameObject>("Prefabs/Popup/TouchVoicePopup"));
		popup.GetComponent<TouchVoicePopup>().SetThumnailTexture(downloadFileName);
		// The voice list is passed only when present. isTouchVoiceAlbum already required it for
		// entries bound to this handler.
		if (touchVoiceInfoList != null) {
			popup.GetComponent<TouchVoicePopup> ().SetTouchVoiceInfoDto (touchVoiceInfoList);
		}
	}

	/// <summary>
	/// 初回チュートリアル背景がタップされた時の処理
	/// </summary>
	public void OntapTutorialBackground() {

		// First tap: the first message is swapped for the second, the full mask for the chapter
		// mask, and the mask and message are moved onto the first chapter button. Any later tap
		// closes the panel and the chapter mask.
		GameObject tutorialPanelObj = transform.Find("TutorialPanel").gameObject;

		// フローの判定
		if (tutorialCnt == 0) {

			// メッセージ２へ
			tutorialPanelObj.transform.Find ("MessageLabel1").gameObject.SetActive (false);
			Transform label = tutorialPanelObj.transform.Find ("MessageLabel2");
			label.gameObject.SetActive (true);
			label.Find("Label").GetComponent<UILabel>().text = Message.TutorialMessage2;

			// マスク、パネルレイヤーを下げる／上げる
			transform.Find ("TutorialMask").gameObject.SetActive (false);
			transform.Find ("TutorialChapterMask").gameObject.SetActive (true);

			// チュートリアルステップ2：エピソードボタンを暗転解除
			UIGrid grid = storyGrid.GetComponent<UIGrid> ();
			// With no chapter buttons, the second message is shown but the mask and label stay
			// where they are and the fade is not started.
			if (grid.GetChildList ().Count > 0) {

				// 位置の移動
				SetPosition (transform.Find ("TutorialChapterMask"),
					grid.GetChild (0).position.x, grid.GetChild (0).position.y);
				// The label sits 0.2 world units above the first chapter button.
				SetPosition (label, label.position.x, grid.GetChild (0).position.y + 0.2f);

				// フェードインアニメーション
				TutorialTween anime = label.GetComponent<TutorialTween>();
				anime.Reposition ();
                anime.enabled = true;
			}

		} else {
			tutorialPanelObj.SetActive (false);
			transform.Find ("TutorialChapterMask").gameObject.SetActive (false);
		}
		// The counter is incremented after the branch runs, so the first tap sees 0.
		tutorialCnt++;
	}

	/// <summary>
	/// 時間制限のチュートリアル背景がタップされた時の処理
	/// </summary>
	public void OntapPlayLimitTutorialBackground() {

		GameObject playLimitTutorialPanelObj = transform.Find("PlayLimitTutorialPanel").gameObject;

		// フローの判定
		if (playLimitTutorialCnt == 0) {

			// ステップ１のエフェクト消してステップ２
			transform.Find ("PlayLimitTutorialMask1").gameObject.SetActive (false);
			// First tap moves from mask 1 to mask 2 and shows the second message with its fade.
			transform.Find ("PlayLimitTutorialMask2").gameObject.SetActive (true);

			// メッセージ２へ
			playLimitTutorialPanelObj.transform.Find ("MessageLabel1").gameObject.SetActive (false);
			playLimitTutorialPanelObj.transform.Find ("MessageLabel2").gameObject.SetActive (true);

			playLimitTutorialPanelObj.transform.Find ("MessageLabel2").Find("Label").GetComponent<UILabel>().text = 
				Message.PlayLimitTutorialMessage2;

			// フェードインアニメーション
			TutorialTween anime = playLimitTutorialPanelObj.transform.Find ("MessageLabel2").GetComponent<TutorialTween> ();
			anime.Reposition ();
			anime.enabled = true;

		} else {
			// The second tap closes the panel and only then records the tutorial as seen.
			playLimitTutorialPanelObj.SetActive (false);
			transform.Find ("PlayLimitTutorialMask2").gameObject.SetActive (false);

			// チュートリアル表示しない設定
			StartCoroutine (TutorialUpdateDao.Using (
				TutorialType.StoryDetailPopupPlayLimitFirstTime, true, FLAG_OFF));
		}
		playLimitTutorialCnt++;
	}

	/// <summary>
	/// 時間制限の解放後のチュートリアル背景がタップされた時の処理
	/// </summary>
	public void OntapPlayLimitAfterTutorialBackground() {

		// チュートリアルパネルとマスクを非表示にする
		GameObject playLimitAfterTutorialPanelObj = transform.Find ("PlayLimitAfterTutorialPanel").gameObject;
		// The after-release tutorial has one step, and it was already recorded as seen when it
		// opened.
		playLimitAfterTutorialPanelObj.SetActive (false);
		transform.Find ("PlayLimitTutorialMask3").gameObject.SetActive (false);
	}

	/// <summary>
	/// 「お気に入りに登録／登録解除」ボタンにON／OFFの表示をセットする
	/// </summary>
	/// <param name="favoriteFlag">お気に入りフラグ</param>
	/// <param name="playAnimationFlag">エフェクトを表示するかどうか</param>
	private void SetFavoriteImage(int favoriteFlag, bool playAnimationFlag) {
		// Uses the first FavoriteButtonController found among the children. Flags other than 0 and
		// 1 change nothing.
		FavoriteButtonController component = GetComponentInChildren<FavoriteButtonController>();
		switch (favoriteFlag) {
		case FAVORITE_ON:
			component.SetFavoriteOn(playAnimationFlag);
			break;
		case FAVORITE_OFF:
			component.SetFavoriteOff(playAnimationFlag);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// 画面再描画
	/// </summary>
	/// <param name="gstoryId">Gstory identifier.</param>
	public void Redisplay(int gstoryId) {

		// Clears the transition guard, stores the origin-specific session values, and rebuilds for
		// the given story. The bookshelf and campaign paths mark the detail popup as open so that
		// context survives.
		isRoll = false;
		if (isBookshelf) {

			// もう一度本棚ポップアップを開いているかどうかのフラグをたてる
			SessionData.Set<int>(SessionDataKey.BOOKSHELF_SELECT_STORY_ID, gstoryId);
			// The bookshelf records the story now displayed, so returning to it selects that
			// story.
			SessionData.Set<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, true);
			StartCoroutine(ShowStoryPopupTask(gstoryId));
		}
		else if (isCampaign)
		{
			// もう一度開いているかどうかのフラグをたてる
			SessionData.Set<bool>(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, false);
			// The campaign path also clears the bookshelf-open flag before recording the selected
			// story.
			SessionData.Set<int>(SessionDataKey.CAMPAIGN_SELECT_STORY_ID, gstoryId);
			SessionData.Set<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, true);
			StartCoroutine(ShowStoryPopupTask(gstoryId));
		}
		else {
			// Other origins clear both flags.
			InitBookshelfFlag ();
			StartCoroutine(ShowStoryPopupTask(gstoryId));
		}
	}

	/// <summary>
	/// local座標の位置調整
	/// </summary>
	/// <param name="t">T.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	private void SetLocalPosition(Transform t, float x, float y) {
		// Only x and y change; z keeps its current value.
		Vector3 pos = t.localPosition;
		pos.x = x;
		pos.y = y;
		t.localPosition = pos;
	}

	/// <summary>
	/// position座標の位置調整
	/// </summary>
	/// <param name="t">T.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	private void SetPosition(Transform t, float x, float y) {
		// World-space version; z is kept.
		Vector3 pos = t.position;
		pos.x = x;
		pos.y = y;
		t.position = pos;
	}

	/// <summary>
	/// レビュー状態の変更
	/// </summary>
	/// <param name="target">対象のオブジェクト</param>
	/// <param name="score">表示するスコア</param>
	private void SetReviewPanel(Transform target, float score) {

		// オブジェクト取得
		Transform buttonTransform = target.Find ("ReviewPanel");

		// テキスト制御
		Color reviewColor = mTitleDto.TextColor4;
		// Panels that have a Label child, such as the information panel's, use TextColor1 for the
		// text and stars. Panels without one, as in review entries, use TextColor4.
		if (buttonTransform.Find ("Label") != null) {
			reviewColor = mTitleDto.TextColor1;
			buttonTransform.Find ("Label").GetComponent<UILabel> ().color = reviewColor;
		}

		SetReviewColor (buttonTransform.Find ("Review1"), reviewColor);
		SetReviewColor (buttonTransform.Find ("Review2"), reviewColor);
		SetReviewColor (buttonTransform.Find ("Review3"), reviewColor);
		SetReviewColor (buttonTransform.Find ("Review4"), reviewColor);
		SetReviewColor (buttonTransform.Find ("Review5"), reviewColor);

		// Each of the five stars gets its own fill from the same score.
		SetFillAmount (buttonTransform.Find ("Review1/Filled").GetComponent<UISprite>(), score, 1);
		SetFillAmount (buttonTransform.Find ("Review2/Filled").GetComponent<UISprite>(), score, 2);
		SetFillAmount (buttonTransform.Find ("Review3/Filled").GetComponent<UISprite>(), score, 3);
		SetFillAmount (buttonTransform.Find ("Review4/Filled").GetComponent<UISprite>(), score, 4);
		SetFillAmount (buttonTransform.Find ("Review5/Filled").GetComponent<UISprite>(), score, 5);
	}

	/// <summary>
	/// レビューの色をセットする
	/// </summary>
	/// <param name="review">評価箇所</param>
	/// <param name="setColor">カラーコード</param>
	private void SetReviewColor(Transform review, Color setColor) {
		// Both the star outline and its fill sprite get the same color.
		review.GetComponent<UISprite> ().color = setColor;
		review.Find("Filled").GetComponent<UISprite> ().color = setColor;
	}

	/// <summary>
	/// レビューの表示領域を変更する
	/// </summary>
	/// <param name="sprite">対象スプライト</param>
	/// <param name="score">スコア</param>
	/// <param name="review">対象となる★の数</param>
	private void SetFillAmount(UISprite sprite, float score, int review) {

		// スコアと★数を見比べて、0-1を返す。
		float fill = 0;
		// スコアが対象数以上の場合
		if (score >= review) {
			// Stars numbered at or below the score are full. The star just above takes the
			// fractional part, and the rest are empty. For 3.5, stars 1–3 are full, star 4 gets
			// 0.5 and star 5 gets 0. A whole score such as 4.0 gives star 5 a fill of 4 % 1 = 0.
			fill = 1.0f;
		// スコアが対象数の一つ前から対象数の間にある場合
		} else if (score >= (review -1) & score <= review) {
			fill = score % 1;
		} else if (score <= review) {
			fill = 0;
		}

		// スプライトを変更する
		sprite.fillAmount = fill;
	}

	/// <summary>
	/// shadow付きボタンの色変更
	/// </summary>
	/// <param name="button">ボタンオブジェクト</param>
	/// <param name="bgColor">ボタン色</param>
	/// <param name="shColor">影の色</param>
	/// <param name="cpColor">文字色</param>
	private void SetShadowButtonColor(Transform button, Color bgColor, Color shColor, Color cpColor) {
		// Sets fill, shadow and label colors. The shadow's alpha is set after its color because
		// assigning a Color also overwrites alpha.
		button.GetComponent<UISprite>().color = bgColor;
		button.Find("Shadow").GetComponent<UISprite>().color = shColor;
		button.Find("Shadow").GetComponent<UISprite>().alpha = 0.75f;
		button.Find("Label").GetComponent<UILabel>().color = cpColor;
	}

	/// <summary>
	/// 本棚から飛んできたかどうかのフラグを初期化する処理（タイトル画面でトランジションアニメーションを行う用）
	/// </summary>
	private void InitBookshelfFlag() {
		// Clears both origin flags in the session so the next scene does not treat this as a
		// return from the detail or bookshelf popup.
		SessionData.Set<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, false);               // 詳細ポップアップを開いているかどうかのフラグ
		SessionData.Set<bool>(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, false);                 // 本棚ポップアップを開いているかどうかのフラグ
	}

	/// <summary>
	/// 画面切替中かどうかの確認
	/// </summary>
	private void rollControl() {
		if (!isRoll) {
			return;
		}
	}

	/// <summary>
	/// ベストストーリーボタン　クリック時
	/// </summary>
	public void OnTapBestStory() {

		// Opens the rank panel and highlights the entry for the current rank with a fixed color,
		// both on its background and as the button's default color, so the highlight survives
		// hover states.
		bestStoryPanel.gameObject.SetActive (true);
		Transform target = ChangeBestStoryPanelRank ();
		target.Find ("Bg").GetComponent<UISprite> ().color = new Color (0.80784316f, 0.32156864f, 0.5882353f, 0.47843137f);
		target.GetComponent<UIButton> ().defaultColor = new Color (0.80784316f, 0.32156864f, 0.5882353f, 0.47843137f);

	}

	/// <summary>
	/// ベストストーリーパネル　未選択ボタンクリック
	/// </summary>
	public void SelectBestUnselected() {
		// The four select handlers differ only in the rank constant they pass. 0 means unselected.
		SelectBest (BEST_RANK_UNSELECTED);
	}

	/// <summary>
	/// ベストストーリーパネル　One!ボタンクリック
	/// </summary>
	public void SelectBest1() {
		SelectBest (BEST_RANK_1);
	}

	/// <summary>
	/// ベストストーリーパネル　Two!ボタンクリック
	/// </summary>
	public void SelectBest2() {
		SelectBest (BEST_RANK_2);
	}

	/// <summary>
	/// ベストストーリーパネル　Three!ボタンクリック
	/// </summary>
	public void SelectBest3() {
		SelectBest (BEST_RANK_3);
	}

	/// <summary>
	/// ベストストーリー
	/// </summary>
	private void SelectBest(int bestType) {
		// The old highlight is found and cleared before bestStoryRank changes. Reversing these
		// steps would clear the new entry instead and leave the old one highlighted.
		Transform target = ChangeBestStoryPanelRank ();
		target.Find ("Bg").GetComponent<UISprite> ().color = PortalConfig.COLOR_WHITE;
		target.GetComponent<UIButton> ().defaultColor = PortalConfig.COLOR_WHITE;
		// The icon is updated locally and the rank is sent to the server without waiting for the
		// reply, then the panel closes.
		bestStoryRank = bestType;
		ChangeBestStoryIcon ();
		StartCoroutine (SetBestStoryTask ());

		OnTapBestStoryCancel ();

	}

	/// <summary>
	/// パネル表示が違うので調整
	/// </summary>
	/// <returns>変更すべき場所</returns>
	private Transform ChangeBestStoryPanelRank() {

		// ボタンの色を変更する
		Transform target = bestStoryPanel.Find (
			               "BestListPopup/Unselected");
		// Ranks 1–3 map to their entries. 0 and any other value fall back to the unselected entry.
		switch (bestStoryRank) {
			case BEST_RANK_1:
				target = bestStoryPanel.Find ("BestListPopup/Best1");
				break;
			case BEST_RANK_2:
				target = bestStoryPanel.Find ("BestListPopup/Best2");
				break;
			case BEST_RANK_3:
				target = bestStoryPanel.Find ("BestListPopup/Best3");
				break;
		}

		return target;
	}

	/// <summary>
	/// ベストストーリーの画像変更
	/// </summary>
	private void ChangeBestStoryIcon() {

		// オブジェクト取得
		UISprite markSprite = buttonBestStory.Find ("MarkSprite").GetComponent<UISprite>();
		UISprite defaultSprite = buttonBestStory.Find ("DefaultSprite").GetComponent<UISprite>();

		// 順位が変更されている場合はランク表示とする
		if (bestStoryRank != BEST_RANK_UNSELECTED) {

			// The icon name is the rank appended to BEST_RANK_ICON_NAME; rank 2 gives
			// "rank_icon_02".
			string spriteName = BEST_RANK_ICON_NAME + bestStoryRank.ToString();
			markSprite.spriteName = spriteName;
			markSprite.gameObject.SetActive(true);
			defaultSprite.gameObject.SetActive(false);

		} else {

			// 順位未選択の場合はデフォルト表示
			defaultSprite.color = mTitleDto.TextColor1;
			defaultSprite.gameObject.SetActive(true);
			markSprite.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// ベストストーリーパネル破棄
	/// </summary>
	public void OnTapBestStoryCancel() {

		// 破棄する
		bestStoryPanel.gameObject.SetActive( false );

		// アニメーションの向きは、from →　to とする
		TweenAlpha tweenAlpha = bestStoryPanel.Find( "BestListPopup" ).GetComponent< TweenAlpha >();
		// Hiding the panel also rewinds the list's fade from 0 to 1 over 0.2 s, so the next time
		// the panel opens it fades in.
		tweenAlpha.from = 0;
		tweenAlpha.to = 1;
		tweenAlpha.duration = 0.2f;
		tweenAlpha.ResetToBeginning();
		tweenAlpha.PlayForward();
	}

	/// <summary>
	/// ベストストーリー登録 API通信
	/// </summary>
	private IEnumerator SetBestStoryTask() {

		// リクエスト用のパラメータをセット
		Dictionary<string, object> sendDic = new Dictionary<string, object> ();
		// Sends the story id and the local rank, where 0 means unselected.
		sendDic.Add ("gstory_id", StoryDetailDao.GStoryinfo.GstoryId);
		sendDic.Add ("rank", bestStoryRank);

		string responseData = string.Empty;
		IEnumerator process = CommonWebRequest.Api (
			"/api/best_story_regist_api.php", sendDic, (string response) => {
				responseData = response;
			});
		// The request enumerator is advanced by hand, one step per frame, until it finishes. The
		// callback sets responseData.
		while (process.MoveNext()) {
			yield return null;
		}
		// An empty response ends the task. A response with content is not examined further.
		if (string.IsNullOrEmpty (responseData)) {

			// 通信または、レスポンスが無かったら終了
			yield break;
		}
	}

	/// <summary>
	/// 指定した時間が経過後に指定したアクションを実行する
	/// </summary>
	/// <param name="wailtTime"></param>
	/// <param name="action"></param>
	/// <returns></returns>
	private IEnumerator DelayBalloonAnimation(float wailtTime, Action action) {
		// Waits the given seconds and then runs the action once. A missing action throws at that
		// point.
		yield return new WaitForSeconds(wailtTime);
		action();
	}

	/// <summary>
	/// ストーリー詳細シェアボタンタップ時
	/// </summary>
	public void OnTapShereButton() {
		// Shares the story name through the SNSShare component on the share button.
		SNSShare sns = scrollPanel.Find ("SNSPanel/ShareButton").GetComponent<SNSShare>();
		sns.ShareSNS (StoryDetailDao.GStoryinfo.GstoryName);
	}

	/// <summary>
	/// ストーリー詳細ギフトボタンタップ時
	/// </summary>
	public void OnTapGiftButton() {

		// Asks for confirmation with the story name. Yes clears bookshelf flags, closes this popup
		// and opens the gift popup.
		string popUpMessage = string.Format (Message.GiftRemind, 
			StoryDetailDao.GStoryinfo.GstoryName);

		MessagePopup.Format button = new MessagePopup.Format ();
		button.SetButton(Message.Yes, () => {

			// ストーリー情報初期化
			InitBookshelfFlag ();

			// ポップアップを閉じる
			CommonPopupManager.ClosePopup ();

			// ギフトポップアップを開く
			GameObject popup = CommonPopupManager.ShowPopup (
				Resources.Load<GameObject> ("Prefabs/Popup/GiftPopup"));
			popup.GetComponent<GiftPopup>().ShowPopup();

		}, Message.No, () => {
			CommonPopupManager.ClosePopup ();
		});
		CommonPopupManager.ShowSmallPopupMessage (popUpMessage, null,
			20, button, false, false, "[0e1438]");
	}

	/// <summary>
	/// クリーンアップ時のタップログを削除
	/// </summary>
	private void OnDestroy() {

		//　タップログ情報を削除する
		clearTapLogOfBuyRoute();
	}

	/// <summary>
	/// アルバムの中身がTouchVoiceInfoListかどうか判定
	/// </summary>
	private bool isTouchVoiceAlbum(AlbumInfoDto dto) {
		// A non-null touch voice list makes the entry touch voice, even if the list is empty.
		if (dto.TouchVoiceInfoList != null) {
			return true;
		} else {
			return false;
		}
	}

    /// <summary>
    /// ストーリー詳細表示時のタップログ
    /// </summary>
    private void sendTapLogOfTapStoryDetailFromHome(int storyId)
    {

    }


	/// <summary>
	/// チャプター開始イベント時
	/// </summary>
	private void sendTapLogOfTapBuyRouteStartStory(int scenarioId) {
	}

	/// <summary>
	/// タップログを削除する処理
	/// </summary>
	private void clearTapLogOfBuyRoute() {
	}

    /// <summary>
    /// レビュー表示対応
    /// </summary>
    private void SetReview() {
		
		// レビューが無効の場合は非表示
		if (!MasterDao.FunctionDao.isEnableReview()) {
			
			// レビュー表示を削除
			Transform reviewButton = informationPanel.Find ("ReviewButton");
			// With reviews disabled, the review button, best-story button and review tab are
			// hidden. The review coroutine is not started in that case.
			if (reviewButton != null) {
				reviewButton.gameObject.SetActive (false);
			}

			// ベストストーリーボタンを削除する
			buttonBestStory.gameObject.SetActive (false);
			// buttonBestStory comes from SetInformationPanel, which must run first.
			reviewTab.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// ストーリー詳細シェアボタンを元のサイズに戻す
	/// </summary>
	private void SetOriginalShereButton() {

		// 各種要素を取得
		Transform shareButton = SNSBase.transform.Find ("ShareButton");

		// 位置変更
		Vector3 sharePos = shareButton.transform.localPosition;
		// Small layout used when the gift button shares the row: x -55, width 82, font 22, icon at
		// -22. The shadow width matches the button width.
		sharePos.x = -55.0f;
		shareButton.transform.localPosition = sharePos;

		// サイズ調整
		shareButton.GetComponent<UISprite> ().width = 82;
		shareButton.Find ("Label").GetComponent<UILabel> ().fontSize = 22;
		shareButton.Find ("Label").GetComponent<UILabel> ().width = 110;

		// 位置変更
		Vector3 labelPos = shareButton.Find ("MarkSprite").transform.localPosition;
		labelPos.x = -22.0f;
		shareButton.Find ("MarkSprite").transform.localPosition = labelPos;

		// 影の大きさ変更
		shareButton.Find ("Shadow").GetComponent<UISprite> ().width = 82;
	}

	/// <summary>
	/// ストーリー詳細シェアボタンをラージサイズにする
	/// </summary>
	private void SetShereButton() {
		Transform shareButton = SNSBase.transform.Find ("ShareButton");

		// 位置変更
		Vector3 sharePos = shareButton.transform.localPosition;
		// Large layout for a share button alone in the row: x -5, width 175, font 32, icon at -61,
		// and a matching shadow width.
		sharePos.x = -5.0f;	
		shareButton.transform.localPosition = sharePos;

		// サイズ調整
		shareButton.GetComponent<UISprite> ().width = 175;
		shareButton.Find ("Label").GetComponent<UILabel> ().fontSize = 32;
		shareButton.Find ("Label").GetComponent<UILabel> ().width = 256;

		// 位置調整
		Vector3 labelPos = shareButton.Find ("MarkSprite").transform.localPosition;
		labelPos.x = -61.0f;
		shareButton.Find ("MarkSprite").transform.localPosition = labelPos;

		// 影の大きさ変更
		shareButton.Find ("Shadow").GetComponent<UISprite> ().width = 175;
	}
}
