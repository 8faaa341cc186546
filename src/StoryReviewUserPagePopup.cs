/*
 * Builds a user page popup showing a user's story reviews and their top three stories. When the
 * server reports the page as the viewer's own, it adds a like tab whose review items carry the
 * poster's nickname. ShowPopup binds child objects by path and starts StartTask, which sends the
 * current tab, sort orders, page and one-shot flags to StoryReviewUserPageDao.Using, then runs
 * SetPage, SetUserInfo, CreateContainer, SetSortPulldownList and SetChangeTab in that order, each
 * reading what the DAO filled. Pager taps, sort changes and the close of the profile edit popup
 * all call Restart, which tears down the selected review or like list, resets the DAO and reruns
 * StartTask. The page number per tab, the selected tab, both sort orders and the flags
 * isFirstDisplay, userInfoGetFlag and isReturnEditPopup carry over between reloads, and StartTask
 * clears those flags after a page is built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoryReviewUserPagePopup : MonoBehaviour
{
    /// <summary>
    /// FLAG_ON and FLAG_OFF are the integer 1 and 0 compared against server-side flags such as
    /// PrivateFlag, SpoilFlag and LikeFlag, and sent as request flags; FLAG_ON + 1 also serves as
    /// the call-count threshold in the two pulldown handlers.
    /// </summary>
    const int FLAG_ON = 1; // 展開フラグ
    const int FLAG_OFF = 0;

    /// <summary>
    /// PAGE_DEFAULT is the page a tab starts on.
    /// </summary>
    const int PAGE_DEFAULT = 1; // 初期ページ番号
    /// <summary>
    /// PAGER_COUNT is both the number of numbered pager buttons shown at once and the block size
    /// CreatePager pages by, so with 5 the pages run in blocks 1-5, 6-10, 11-15 and so on.
    /// </summary>
    const int PAGER_COUNT = 5; // ページャーの表示数

    /// <summary>
    /// Used by CreateReview: the comment label's height, read before the line limit is applied, is
    /// compared against DEFAULT_COMMENT_SIZE to decide whether "Next" shows, and the label is then
    /// clamped to DEFAULT_COMMENT_LINE lines.
    /// </summary>
    const int DEFAULT_COMMENT_LINE = 4;
    const int DEFAULT_COMMENT_SIZE = 76;
    /// <summary>
    /// The same pair for best story items, which allow more lines (6) and a larger height threshold
    /// (114) before "Next" appears.
    /// </summary>
    const int DEFAULT_BEST_STORY_COMMENT_LINE = 6;
    const int DEFAULT_BEST_STORY_COMMENT_SIZE = 114;

    /// <summary>
    /// Parsed into colorGray, which marks a like button that is off and the placeholder text of a
    /// best story with neither title nor comment.
    /// </summary>
    const string COLOR_GRAY = "#9B9B9BFF";

    #region オブジェクト定義
    /// <summary>
    /// Every object field in this region is looked up by child path in ShowPopup or SetPage, so the
    /// methods that touch them depend on ShowPopup having run first.
    /// </summary>
    private GameObject editButton; // 編集ボタンオブジェクト
    private GameObject iconObject; // アイコンオブジェクト
    private GameObject noImageObject; // 初期画像オブジェクト
    private UILabel headerLabel; // ヘッダのラベル
    private UILabel nameLabel; // ニックネームラベル
    private UILabel totalLikeCountLabel; // いいね合計数
    private GameObject reviewCountObject; // レビューの総数
    private GameObject privateProfileObject; // プロフィール情報
    private UILabel playerNameLabel; // ストーリータイトル
    private UILabel birthdayLabel; // 誕生日
    private GameObject readStoryCountObject; // 読んだことがあるストーリー数
    private GameObject readTitleCountObject; // 読んだことがあるタイトル数
    private GameObject introductionObject; // 自己紹介文
    private GameObject iconNewBadge; // アイコンのNewバッヂ
    private GameObject selectIcon; // アイコン選択オブジェクト
    private UILabel selectIconLabel; // アイコン選択ラベル
    /// <summary>
    /// Set to true in OnTapIconButton and handed to ProfileEditPopup.ShowPopup; no other method in
    /// this class assigns it.
    /// </summary>
    private bool selectIconFlag; // プロフィール編集ポップアップからアイコン選択モードでの起動
    private GameObject sortPullDownObject; // ソート選択オブジェクト
    private GameObject likeSortPullDownObject; // いいねをしてくれたユーザのソート選択オブジェクト
    private GameObject tabObject; // タブオブジェクト
    private UILabel reviewTabCountLabel; // レビュータブカウントラベル
    /// <summary>
    /// scrollPanelRoot holds the inactive Base templates (ReviewBase, ReviewNoSet, BestStoryBase,
    /// BestStoryNoSet) as well as both scroll panels; scrollPanel is whichever of ScrollOthers or
    /// ScrollSelf SetPage picks.
    /// </summary>
    private UnityEngine.Transform scrollPanelRoot; // スクロールパネルのルート
    private GameObject scrollPanel; // スクロールパネルオブジェクト
    /// <summary>
    /// These arrays are indexed by (int)TAB, so their length of 3 matches REVIEW, BEST_STORY and
    /// LIKE; SetPage fills the REVIEW slot on every page and the LIKE slot only on the own page,
    /// while BEST_STORY has no pager.
    /// </summary>
    private Transform[] pager = new Transform[3]; // ページャー
    private Transform[] pageTable = new Transform[3]; // ページテーブル
    private Transform[] pageGrid = new Transform[3]; // ページグリッド
    private Transform[] pageStart = new Transform[3]; // ページバックスタート
    private Transform[] pagePrev = new Transform[3]; // ページバック前
    private Transform[] pageEnd = new Transform[3]; // ページゴーエンド
    private Transform[] pageNext = new Transform[3]; // ページゴー次
    /// <summary>
    /// Shows "current/max" for the tab's list, e.g. "2/9" on page 2 of 9.
    /// </summary>
    private UILabel[] NowPageLabel = new UILabel[3]; // ページ
    private Transform reviewContainer; // レビューコンテナ
    private Transform bestStoryContainer; // ベストストーリーコンテナ
    private Transform likeContainer; // いいねコンテナ
    #endregion

    #region 変数
    /// <summary>
    /// Sent as u_story_review_id; ShowPopupProfile opens with FLAG_OFF, i.e. 0, as this id.
    /// </summary>
    private int storyReviewId; // 編集対象のストーリーID
    /// <summary>
    /// Sent as profile_flag; only ShowPopupProfile sets it to FLAG_ON.
    /// </summary>
    private int profileFlag; // プロフィールからの表示を選択
    /// <summary>
    /// Current page per tab, indexed by (int)TAB; 0 means not yet set, which SetPage checks for the
    /// like tab.
    /// </summary>
    private int[] nowPage = new int[3]; // 現在のページ番号 
    /// <summary>
    /// Sent as user_info_get_flag; it starts ON, StartTask clears it after the first successful
    /// build, and both profile edit close callbacks raise it again before Restart.
    /// </summary>
    private int userInfoGetFlag = FLAG_ON; // ユーザ情報取得フラグ（自分を編集時に更新したいため使用）
    private int sortType; // ソート種別
    /// <summary>
    /// Set by OnTapPager before a reload and cleared by StartTask after the page is rebuilt, so
    /// further pager taps during a reload return at once.
    /// </summary>
    private bool isRoll; // 中断フラグ
    /// <summary>
    /// Blocks a second story detail popup; the popup's close callback clears it.
    /// </summary>
    private bool isStoryDetailOpen; // ストーリー詳細展開フラグ
    private int bestStoryGetFlag = FLAG_ON; // ベストストーリーフラグ（自分を編集時に更新したいため使用）
    /// <summary>
    /// Each pulldown handler counts its calls and ignores the first one, proceeding only once the
    /// count reaches FLAG_ON + 1, i.e. 2.
    /// </summary>
    private int onChangePullDownCallCount; // ソート押下後の最初の呼出では動かさないようにするためにコール数を取得
    private int onChangeLikePullDownCallCount; // ソート押下後の最初の呼出では動かさないようにするためにコール数を取得
    /// <summary>
    /// Read by CreateContainer and sent as first_display_flag; StartTask sets it false after the
    /// first successful build, so later reloads rebuild only the selected tab's list.
    /// </summary>
    private bool isFirstDisplay = true; // 初回表示
    /// <summary>
    /// Raised by the profile edit close callbacks and sent as return_edit_popup_flag for one
    /// request; StartTask clears it afterwards.
    /// </summary>
    private bool isReturnEditPopup; // プロフィール編集ポップアップからの戻りフラグ
    #endregion

    #region カラー
    private Color colorPink; // ピンク色
    private Color colorGray; // グレー色
    private Color colorWhite; // 白色
    #endregion

    #region 列挙子
    /// <summary>
    /// Compared against StoryReviewUserPageDao.PageType; SetPage treats any value other than OTHERS
    /// as SELF.
    /// </summary>
    public enum PAGE_TYPE
    {
        OTHERS = 1, // 他人のページ
        SELF = 2, // 自分のページ
    }

    /// <summary>
    /// Tab values double as indices into the per-tab arrays and as the tab_id request value.
    /// </summary>
    public enum TAB
    {
        REVIEW = 0, // レビュータブ
        BEST_STORY = 1, // ベストストーリータブ
        LIKE = 2, // いいねをしたユーザタブ
    }

    /// <summary>
    /// Sent as sort_type; PRIVATE is offered in the pulldown only on the own page.
    /// </summary>
    public enum SORT_TYPE
    {
        EDIT_NEW = 0, // 新着順
        EDIT_OLD = 1, // 旧着順
        LIKE = 2, // いいね数順
        PRIVATE = 3, // 鍵無し順
    }

    /// <summary>
    /// Sent as like_sort_type and chosen by the like pulldown.
    /// </summary>
    public enum LIKE_SORT_TYPE
    {
        LIKE_NEW = 0, // 新着順
        LIKE_OLD = 1, // 旧着順
    }
    #endregion

    #region 選択情報
    /// <summary>
    /// Defaults to REVIEW (0), so the first display opens on the review tab.
    /// </summary>
    private TAB nowSelectTab; // 現在選択中のタブ
    private SORT_TYPE nowSortType; // 現在選択中のソート種別
    private PAGE_TYPE nowPageType = PAGE_TYPE.OTHERS; // 現在選択中のページ
    private LIKE_SORT_TYPE nowLikeSortType; // 現在選択中のいいねユーザのソート種別
    /// <summary>
    /// Sprite name used by CreateBestStoryContainer for the placeholder shown when the own page has
    /// no best stories.
    /// </summary>
    private string noBestStorySprite = "best_story_info_en"; // 最高にハマったストーリー初期スプライト
    #endregion

    /// <summary>
    /// 更新処理
    /// </summary>
    private void Update()
    {
    }

    #region ポップアップ制御
    /// <summary>
    /// ポップアップを表示
    /// </summary>
    public void ShowPopupProfile()
    {
        // Marks the request as coming from the profile and opens the popup with review id 0.
        this.profileFlag = FLAG_ON;
        this.ShowPopup(FLAG_OFF);
    }

    /// <summary>
    /// ポップアップを表示
    /// </summary>
    /// <param name="reviewId">レビューID</param>
    public void ShowPopup(int reviewId)
    {
        // オブジェクトの割り当て
        this.editButton = this.transform.Find("EditButton").gameObject;
        // ShowPopup must run before any other member, since it binds the shared objects, builds
        // colors, wires the icon taps, resets the DAO and stores the id before starting the load.
        this.headerLabel = this.transform.Find("ContentHeader/Label").GetComponent<UILabel>();
        this.iconObject = this.transform.Find("UserInfo/Icon").gameObject;
        this.noImageObject = this.transform.Find("UserInfo/NoImage").gameObject;
        this.nameLabel = this.transform.Find("UserInfo/Name").GetComponent<UILabel>();
        this.totalLikeCountLabel = this.transform.Find("UserInfo/LikeCount").GetComponent<UILabel>();
        this.reviewCountObject = this.transform.Find("UserInfo/ReviewCount").gameObject;
        this.privateProfileObject = this.transform.Find("UserInfo/PrivateProfile").gameObject;
        this.playerNameLabel = this.transform.Find("UserInfo/PrivateProfile/PlayerName/Label").GetComponent<UILabel>();
        this.birthdayLabel = this.transform.Find("UserInfo/PrivateProfile/Birthday/Label").GetComponent<UILabel>();
        this.readStoryCountObject = this.transform.Find("UserInfo/ReadStory").gameObject;
        this.readTitleCountObject = this.transform.Find("UserInfo/ReadTitle").gameObject;
        this.introductionObject = this.transform.Find("UserInfo/Introduction").gameObject;
        this.iconNewBadge = this.transform.Find("UserInfo/New").gameObject;
        this.selectIcon = this.transform.Find("UserInfo/LabelButton").gameObject;
        this.selectIconLabel = this.selectIcon.transform.Find("Label").GetComponent<UILabel>();
        // Only the currently selected tab's page is reset; on a fresh instance that tab is REVIEW,
        // so nowPage[0] becomes 1 and the other slots stay 0 until SetPage or a pager tap fills
        // them.
        this.nowPage[(int)this.nowSelectTab] = PAGE_DEFAULT;
        this.sortPullDownObject = this.transform.Find("SortPullDown").gameObject;
        this.likeSortPullDownObject = this.transform.Find("LikeSortPullDown").gameObject;
        this.scrollPanelRoot = this.transform.Find("ScrollPanel");

        // カラー設定
        this.colorPink = this.GetColor("#CE5296FF");
        // Colors come from GetColor, which returns whatever ColorUtility.TryParseHtmlString writes
        // for the code.
        this.colorGray = this.GetColor(COLOR_GRAY);
        this.colorWhite = this.GetColor("#FFFFFF");

        // 文言の設定
        this.selectIconLabel.text = Message.SelectIconButton;

        // アイコン選択イベントの入力
        var profileImageButtonClick = new EventDelegate(this, "OnTapIconButton");
        // One EventDelegate is added to three triggers, so tapping the icon, the no-image
        // placeholder or the label button all run OnTapIconButton.
        this.iconObject.GetComponent<UIEventTrigger>().onClick.Add(profileImageButtonClick);
        this.noImageObject.GetComponent<UIEventTrigger>().onClick.Add(profileImageButtonClick);
        this.selectIcon.GetComponent<UIEventTrigger>().onClick.Add(profileImageButtonClick);

        // The DAO's static data is cleared before StartTask fills it again.
        StoryReviewUserPageDao.Reset();
        // Stored because StartTask reads it when building the request, both now and on every
        // Restart.
        this.storyReviewId = reviewId;

        // Loading runs as a coroutine, so ShowPopup returns before any data has arrived.
        StartCoroutine(this.StartTask());
    }

    /// <summary>
    /// 開始処理
    /// </summary>
    /// <returns>コルーチン</returns>
    private IEnumerator StartTask()
    {
        // The request carries the whole view state: tab, both sort orders, the selected tab's page
        // and the three one-shot flags.
        var sendDic = new Dictionary<string, object>();
        sendDic.Add("u_story_review_id", this.storyReviewId);                           // ストーリーレビューID
        sendDic.Add("tab_id", (int)this.nowSelectTab);                                  // タブID
        sendDic.Add("sort_type", (int)this.nowSortType);                                // ソート種別
        sendDic.Add("like_sort_type", (int)this.nowLikeSortType);                       // いいねしてくれたユーザのソート種別
        // Only the selected tab's page is sent; other tabs keep their page numbers locally.
        sendDic.Add("page", this.nowPage[(int)this.nowSelectTab]);                      // ページ
        sendDic.Add("user_info_get_flag", this.userInfoGetFlag);                        // ユーザ情報取得フラグ
        // The bool flags are sent as FLAG_ON/FLAG_OFF integers rather than as bools.
        sendDic.Add("first_display_flag", isFirstDisplay ? FLAG_ON : FLAG_OFF);         // 最初の表示フラグ
        sendDic.Add("return_edit_popup_flag", this.isReturnEditPopup ? FLAG_ON : FLAG_OFF);   // プロフィール編集ポップアップからの戻りフラグ
        sendDic.Add("profile_flag", this.profileFlag);                                  // プロフィールページからの表示フラグ

        // Waits for the DAO request to finish; every step below reads the static properties it
        // filled.
        yield return StartCoroutine(StoryReviewUserPageDao.Using(sendDic));

        // 鍵付き他ユーザページの場合はエラーダイアログを表示
        if (StoryReviewUserPageDao.PageType == (int)PAGE_TYPE.OTHERS && StoryReviewUserPageDao.PrivateFlag == FLAG_ON)
        {
            // Another user's page with PrivateFlag set shows a message and stops without building
            // anything.
            CommonPopupManager.ShowSmallPopupMessage(
                Message.StoryReviewUserPagePrivate,
                () => 
                {
                    // 呼出元画面に戻る
                    CommonPopupManager.ClosePopup();
                    // ClosePopup is called twice in a row from the message's callback, closing two
                    // stacked popups rather than one.
                    CommonPopupManager.ClosePopup();
                },
                20,
                null,
                false,
                false,
                "[0e1438]");
            // Leaving here skips the flag updates below, so isRoll, isFirstDisplay and the other
            // flags keep their values.
            yield break;
        }

        // ページ情報を設定する
        this.SetPage();

        // ユーザー情報をポップアップに反映させる
        this.SetUserInfo();

        // コンテナを生成する
        this.CreateContainer();

        // ソート設定プルダウンのリストを設定する
        this.SetSortPulldownList();

        // タブ切り替えの文言設定
        this.SetChangeTab();

        // isRoll is cleared only after the page is rebuilt, which is what lets OnTapPager ignore
        // taps while a reload is running.
        this.isRoll = false;

        // フラグ更新
        this.userInfoGetFlag = FLAG_OFF;
        // These flags are cleared after CreateContainer has read isFirstDisplay; moving them
        // earlier would stop the best story and non-selected lists from ever being built.
        this.isFirstDisplay = false;
        this.isReturnEditPopup = false;
    }
    #endregion

    #region 内部処理
    /// <summary>
    /// ページ情報を設定する
    /// </summary>
    private void SetPage()
    {
        // The layout is chosen from the server's PageType; the OTHERS branch hides owner-only
        // parts, the else branch shows them.
        if (StoryReviewUserPageDao.PageType == (int)PAGE_TYPE.OTHERS)
        {
            this.nowPageType = PAGE_TYPE.OTHERS;
            // Another user's page uses the TabOthers and ScrollOthers children.
            this.tabObject = this.transform.Find("Tab/TabOthers").gameObject;
            this.scrollPanel = this.transform.Find("ScrollPanel/ScrollOthers").gameObject;

            // プロフィール関連オブジェクトを非アクティブに
            this.privateProfileObject.SetActive(false);
            this.reviewCountObject.SetActive(false);
            this.editButton.SetActive(false);
            this.selectIcon.gameObject.SetActive(false);
            // Disabling both icon colliders keeps taps on another user's icon from opening the
            // profile editor.
            this.iconObject.GetComponent<BoxCollider>().enabled = false;
            this.noImageObject.GetComponent<BoxCollider>().enabled = false;

            // 位置調整
            this.iconNewBadge.gameObject.SetActive(false);
            // Each of these three moves overwrites only y and keeps x and z from the object's
            // current position.
            this.readStoryCountObject.transform.localPosition = new Vector3 (
                this.readStoryCountObject.transform.localPosition.x,
                246, // 処理変更による位置修正
                this.readStoryCountObject.transform.localPosition.z);
            this.readTitleCountObject.transform.localPosition = new Vector3 (
                this.readTitleCountObject.transform.localPosition.x,
                246, // 処理変更による位置修正
                this.readTitleCountObject.transform.localPosition.z);
            this.introductionObject.transform.localPosition = new Vector3 (
                this.introductionObject.transform.localPosition.x,
                210, // 処理変更による位置修正
                this.introductionObject.transform.localPosition.z);

            // Only the review and best story containers are bound on this page, so likeContainer
            // and the LIKE pager slots stay unset; every use of them below sits behind a SELF or
            // LIKE check.
            this.reviewContainer = this.scrollPanel.transform.Find("ReviewContainer");
            this.bestStoryContainer = this.scrollPanel.transform.Find("BestStoryContainer");
        }
        else
        {
            // Own page: TabSelf, ScrollSelf and the like container are used.
            this.nowPageType = PAGE_TYPE.SELF;

            // いいねページ数情報を設定する
            if (this.nowPage[(int)TAB.LIKE] == 0) // 0=未定義，2回目以後は、進んでいるページのデータを取るため初期化しない
            {
                // The like page is initialised only while it is still 0, so after a Restart the
                // like page the user moved to is kept.
                this.nowPage[(int)TAB.LIKE] = PAGE_DEFAULT;
            }
            this.tabObject = this.transform.Find("Tab/TabSelf").gameObject;
            this.scrollPanel = this.transform.Find("ScrollPanel/ScrollSelf").gameObject;

            // likeContainer is bound here and again further down in this branch to the same child.
            likeContainer = this.scrollPanel.transform.Find("LikeContainer");

            // プロフィール文言の設定
            this.privateProfileObject.transform.Find("Note").GetComponent<UILabel>().text = Message.StoryReviewUserPagePrivateLabel;
            // The private profile block gets its note, player name and birthday captions from
            // Message.
            this.privateProfileObject.transform.Find("PlayerName").GetComponent<UILabel>().text = Message.StoryReviewUserPageStoryName;
            this.privateProfileObject.transform.Find("Birthday").GetComponent<UILabel>().text = Message.BirthDay;

            // プロフィール関連オブジェクトをアクティブに
            this.privateProfileObject.SetActive(true);
            // The review count line is shown only on the own page; SetUserInfo fills its text.
            this.reviewCountObject.SetActive(true);

            // 編集ボタンはアクティブにする
            this.editButton.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewUserPageEditButton;
            // The edit button's label is set before it is made visible.
            this.editButton.SetActive(true);

            // 位置調整
            this.sortPullDownObject.transform.localPosition = new Vector3 (
                this.sortPullDownObject.transform.localPosition.x,
                84, // 処理変更による位置修正
                this.sortPullDownObject.transform.localPosition.z);
            // Both pulldowns get their own-page y position, keeping their x and z.
            this.likeSortPullDownObject.transform.localPosition = new Vector3 (
                this.likeSortPullDownObject.transform.localPosition.x,
                84, // 処理変更による位置修正
                this.likeSortPullDownObject.transform.localPosition.z);

            this.reviewContainer = this.scrollPanel.transform.Find("ReviewContainer");
            this.bestStoryContainer = this.scrollPanel.transform.Find("BestStoryContainer");
            this.likeContainer = this.scrollPanel.transform.Find("LikeContainer");

            // いいねページャーの設定
            this.pager[(int)TAB.LIKE] = this.likeContainer.Find("Z_Pager");
            // The like pager parts are found under Z_Pager inside the like container, which is why
            // DestroyLikeList skips that child when clearing the list.
            this.pageTable[(int)TAB.LIKE] = this.pager[(int)TAB.LIKE].transform.Find("PageTable");
            this.pageGrid[(int)TAB.LIKE] = this.pageTable[(int)TAB.LIKE].Find("PageGrid");
            this.pageStart[(int)TAB.LIKE] = this.pageTable[(int)TAB.LIKE].Find("PageBack/Start");
            this.pagePrev[(int)TAB.LIKE] = this.pageTable[(int)TAB.LIKE].Find("PageBack/Prev");
            this.pageEnd[(int)TAB.LIKE] = this.pageTable[(int)TAB.LIKE].Find("PageGo/End");
            this.pageNext[(int)TAB.LIKE] = this.pageTable[(int)TAB.LIKE].Find("PageGo/Next");
            // The like tab's "current/max" label.
            this.NowPageLabel[(int)TAB.LIKE] = this.pager[(int)TAB.LIKE].transform.Find("NowPage").GetComponent<UILabel>();

            // The New badge on the icon appears only when HomeDao reports FLAG_ON; the OTHERS
            // branch hides it.
            if (HomeDao.ProfileImageBadgeFlag == FLAG_ON)
            {
                this.iconNewBadge.gameObject.SetActive(true);
            }
        }

        // The review tab count label is taken from whichever tab object SetPage picked.
        this.reviewTabCountLabel = this.tabObject.transform.Find("ReviewTab/Count").GetComponent<UILabel>();

        // レビューページャーの設定
        this.pager[(int)TAB.REVIEW] = this.reviewContainer.Find("Z_Pager");
        // The review pager is bound the same way for both page types, from the review container's
        // Z_Pager child.
        this.pageTable[(int)TAB.REVIEW] = this.pager[(int)TAB.REVIEW].transform.Find("PageTable");
        this.pageGrid[(int)TAB.REVIEW] = this.pageTable[(int)TAB.REVIEW].Find("PageGrid");
        this.pageStart[(int)TAB.REVIEW] = this.pageTable[(int)TAB.REVIEW].Find("PageBack/Start");
        this.pagePrev[(int)TAB.REVIEW] = this.pageTable[(int)TAB.REVIEW].Find("PageBack/Prev");
        this.pageEnd[(int)TAB.REVIEW] = this.pageTable[(int)TAB.REVIEW].Find("PageGo/End");
        this.pageNext[(int)TAB.REVIEW] = this.pageTable[(int)TAB.REVIEW].Find("PageGo/Next");
        // The review tab's "current/max" label.
        this.NowPageLabel[(int)TAB.REVIEW] = this.pager[(int)TAB.REVIEW].transform.Find("NowPage").GetComponent<UILabel>();

        // タブページ設定
        this.tabObject.SetActive(true);
        // The tab bar and scroll panel are activated here; which container shows is decided later
        // by SetChangeTab.
        this.scrollPanel.SetActive(true);
        // ※ベストストーリーコンテナの生成処理で表示設定するため、タブコンテナの表示設定は不要
    }
    /// <summary>
    /// ソート設定プルダウンのリストを設定する
    /// </summary>
    private void SetSortPulldownList()
    {
        // レビュー一覧ソートの設定
        var pullDownList = this.sortPullDownObject.transform.Find("PopupList").GetComponent<UIPopupList>();
        // The list is rebuilt from scratch on every StartTask, so items never accumulate across
        // reloads.
        pullDownList.Clear();

        string nowSortName = string.Empty;

        // The first three entries are added on every page.
        pullDownList.AddItem(Message.StoryReviewUserPagePulldownReviewNew);
        pullDownList.AddItem(Message.StoryReviewUserPagePulldownReviewOld);
        pullDownList.AddItem(Message.StoryReviewUserPagePulldownLikeLarge);
        // The PRIVATE sort entry is offered only on the own page.
        if (this.nowPageType == PAGE_TYPE.SELF)
        {
            pullDownList.AddItem(Message.StoryReviewUserPagePulldownPrivate);
        }

        // The current sort type is mapped back to its label so the pulldown shows the active
        // choice; an unmatched value leaves nowSortName empty.
        switch(this.nowSortType)
        {
            case SORT_TYPE.EDIT_NEW:
                nowSortName = Message.StoryReviewUserPagePulldownReviewNew;
                break;

            case SORT_TYPE.EDIT_OLD:
                nowSortName = Message.StoryReviewUserPagePulldownReviewOld;
                break;

            case SORT_TYPE.LIKE:
                nowSortName = Message.StoryReviewUserPagePulldownLikeLarge;
                break;

            case SORT_TYPE.PRIVATE:
                nowSortName = Message.StoryReviewUserPagePulldownPrivate;
                break;

            default:
                break;
        }
        // Passing true lets this selection notify the pulldown's listeners; OnChangePullDown's
        // call counter and empty-value check are what absorb these calls.
        pullDownList.Set(nowSortName, true);

        // いいねしてくれたユーザソートの設定
        var likePullDownList = this.likeSortPullDownObject.transform.Find("PopupList").GetComponent<UIPopupList>();
        // The like sort pulldown is rebuilt on every page type, although it is only shown on the
        // own page's like tab.
        likePullDownList.Clear();

        string nowLikeSortName = string.Empty;

        // Only two like sort choices exist, newest and oldest.
        likePullDownList.AddItem(Message.StoryReviewUserPagePulldownLikeNew);
        likePullDownList.AddItem(Message.StoryReviewUserPagePulldownLikeOld);

        // The current like sort is mapped to its label in the same way; an unmatched value leaves
        // nowLikeSortName empty.
        switch(this.nowLikeSortType)
        {
            case LIKE_SORT_TYPE.LIKE_NEW:
                nowLikeSortName = Message.StoryReviewUserPagePulldownLikeNew;
                break;

            case LIKE_SORT_TYPE.LIKE_OLD:
                nowLikeSortName = Message.StoryReviewUserPagePulldownLikeOld;
                break;

            default:
                break;
        }
        // As above, true lets OnChangeLikePullDown receive this selection.
        likePullDownList.Set(nowLikeSortName, true);
    }
    /// <summary>
    /// ユーザー情報をセット
    /// </summary>
    private void SetUserInfo()
    {
        // ユーザーのアイコン情報を取得する
        if (string.IsNullOrEmpty(StoryReviewUserPageDao.ImageFileName) == false && StoryReviewUserPageDao.ImageFileName != "UNKNOWN")
        {
            // The icon is shown only for a non-empty file name other than "UNKNOWN"; its texture
            // is fetched asynchronously and assigned when the callback runs.
            this.iconObject.SetActive(true);
            this.noImageObject.SetActive(false);
            StartCoroutine(
                CommonWebRequest.Texture(
                    StoryReviewUserPageDao.ImageFileName,
                    (texture) =>
                    {
                        // The texture lands on the icon whenever the request completes, which can
                        // be after the rest of the page is built.
                        this.iconObject.GetComponent<UITexture>().mainTexture = texture;
                    },
                    0,
                    0
                )
            );
        }
        else
        {
            // With no usable file name the placeholder image is shown instead.
            this.iconObject.SetActive(false);
            this.noImageObject.SetActive(true);
        }

        // ヘッダーとニックネームの文字設定
        this.headerLabel.text = StoryReviewUserPageDao.Nickname;
        // Header and name both start as the nickname; on the own page the header is replaced with
        // the profile caption further down.
        this.nameLabel.text = StoryReviewUserPageDao.Nickname;

        // 総いいね数
        this.totalLikeCountLabel.text = string.Format(Message.StoryReviewUserPageTotalLike, Convert.ToString(StoryReviewUserPageDao.TotalLikeCount));

        // 読んだことがあるストーリー数・読んだことがあるタイトル数
        this.readStoryCountObject.GetComponent<UILabel>().text = Message.StoryReviewUserPageReadStoryLabel;
        // "#,0" groups thousands, e.g. 12345 becomes "12,345" and 0 stays "0".
        this.readStoryCountObject.transform.Find("Count").GetComponent<UILabel>().text = StoryReviewUserPageDao.ReadStoryCount.ToString("#,0");
        this.readTitleCountObject.GetComponent<UILabel>().text = Message.StoryReviewUserPageReadTitleLabel;
        this.readTitleCountObject.transform.Find("Count").GetComponent<UILabel>().text = StoryReviewUserPageDao.ReadTitleCount.ToString("#,0");

        // 自己紹介文
        if (string.IsNullOrEmpty(StoryReviewUserPageDao.Introduction) == false)
        {
            // All three newline forms become spaces; "\r\n" is replaced first so that "a\r\nb"
            // yields "a b" and not "a  b".
            this.introductionObject.GetComponent<UILabel>().text = StoryReviewUserPageDao.Introduction.Replace("\r\n", " ").Replace("\n", " ").Replace("\r", " ");
        }
        else
        {
            // A null or empty introduction clears the label, so no text is left over from an
            // earlier load.
            this.introductionObject.GetComponent<UILabel>().text = string.Empty;
        }

        // レビュータブのカウント
        this.reviewTabCountLabel.text = string.Format(Message.StoryReviewUserPageReviewTab, Convert.ToString(StoryReviewUserPageDao.ReviewCount));

        // Everything in this block applies only to the own page.
        if (this.nowPageType == PAGE_TYPE.SELF)
        {
            // ヘッダー
            this.headerLabel.text = Message.StoryReviewUserPageProfile;

            // プライベート情報
            this.playerNameLabel.text = StoryReviewUserPageDao.Name; // 画面側で指定幅に合わせて表示を切り替える
            // The profile box width is picked by name length: up to 6 characters gives 220, 7 or 8
            // gives 245, 9 or more gives 270, e.g. a 7-character name gets 245.
            if (StoryReviewUserPageDao.Name.Length <= 6)
            {
                this.privateProfileObject.GetComponent<UISprite>().width = 220;
                this.privateProfileObject.transform.Find("Background").GetComponent<UISprite>().width = 220;
            }
            else if (StoryReviewUserPageDao.Name.Length <= 8)
            {
                this.privateProfileObject.GetComponent<UISprite>().width = 245;
                this.privateProfileObject.transform.Find("Background").GetComponent<UISprite>().width = 245;
            }
            else
            {
                this.privateProfileObject.GetComponent<UISprite>().width = 270;
                this.privateProfileObject.transform.Find("Background").GetComponent<UISprite>().width = 270;
            }
            // The birthday number is turned into a string; only an 8-character value is formatted,
            // using characters 4-5 and 6-7, e.g. "12345678" passes "56" and "78" to the format.
            var birthday = Convert.ToString(StoryReviewUserPageDao.Birthday);
            if (birthday.Length == 8)
            {
                this.birthdayLabel.text = string.Format(Message.StoryReviewUserPageBirthDay, birthday.Substring (4, 2), birthday.Substring (6, 2));
            }
            else
            {
                // Any other length shows the not-set text.
                this.birthdayLabel.text = Message.StoryReviewUserPageNoSet;
            }

            // The same ReviewCount used for the tab count is shown in the profile area.
            this.reviewCountObject.GetComponent<UILabel>().text = string.Format(Message.StoryReviewUserPageReview, Convert.ToString(StoryReviewUserPageDao.ReviewCount));

        }
    }

    /// <summary>
    /// コンテナを生成する
    /// </summary>
    private void CreateContainer()
    {
        // レビュータブは初期表示or末選択時に作成する
        if (isFirstDisplay || nowSelectTab == TAB.REVIEW)
        {
            // Reviews are built on first display or when the review tab is the one being reloaded.
            CreateReviewContainer();
        }
        // ベストストーリータブは初期表示時のみ作成する
        if (isFirstDisplay)
        {
            // Best stories are built once; Restart never destroys them, so later reloads reuse the
            // same items.
            CreateBestStoryContainer();
        }
        // いいねタブはプロフィール画面のみ作成
        if (this.nowPageType == PAGE_TYPE.SELF)
        {
            // いいねタブは初期表示or末選択時に作成する
            if (isFirstDisplay || nowSelectTab == TAB.LIKE)
            {
                // The like list exists only on the own page and is built on first display or when
                // the like tab is the one being reloaded.
                CreateLikeContainer();
            }
        }
    }

    /// <summary>
    /// レビューコンテナを生成する
    /// </summary>
    private void CreateReviewContainer()
    {
        // The panel is hidden through alpha; FixTable, started at the end of this method, is what
        // sets it back to 1.
        this.scrollPanel.GetComponent<UIPanel>().alpha = 0f; // Zオーダーで表示だと先出がちらつくのでアルファ値で制御する

        // The template stays inactive; each clone is activated on its own once it is filled in.
        var itemBase = this.scrollPanelRoot.transform.Find("Base/ReviewBase").gameObject;
        itemBase.SetActive(false);
        // A non-empty list gets one item per DTO plus a visible pager; an empty list gets a single
        // placeholder and no pager.
        if (StoryReviewUserPageDao.ReviewList.Count >= 1)
        {
            var i = 0;
            foreach (var reviewDto in StoryReviewUserPageDao.ReviewList)
            {
                // The counter starts at 1, so the first item is named "00001" and none clashes
                // with the "00000" placeholder name.
                i++;
                this.CreateReview(TAB.REVIEW, itemBase, i, reviewDto);
            }

            this.pager[(int)TAB.REVIEW].gameObject.SetActive(true);
            // The pager is built from the DAO's page count for reviews.
            this.CreatePager(StoryReviewUserPageDao.ReviewListMaxPage, TAB.REVIEW);
            // Shows e.g. "2/9" on page 2 of 9.
            this.NowPageLabel[(int)TAB.REVIEW].text = string.Format("{0}/{1}", this.nowPage[(int)TAB.REVIEW].ToString(), StoryReviewUserPageDao.ReviewListMaxPage);
        }
        else
        {
            // レビューが0件の場合、1件目から0が表示されるバグがあったので「00000」という名前の1件目対策を実施
            var noSetItemBase = this.scrollPanelRoot.transform.Find("Base/ReviewNoSet").gameObject;
            // The placeholder is cloned into the review container itself, next to the pager.
            var item = UnityEngine.Object.Instantiate(noSetItemBase, this.reviewContainer) as GameObject;
            // Named "00000" so it takes the first position among the zero-padded item names.
            item.name = "00000";
            item.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewUserPageReviewNoSet;
            item.SetActive(true);

            // With no reviews the pager is hidden, so its buttons can't be tapped.
            this.pager[(int)TAB.REVIEW].gameObject.SetActive(false);
        }

        // An immediate reposition, followed by a second one a few frames later in FixTable.
        this.reviewContainer.GetComponent<UITable>().repositionNow = true;
        this.reviewContainer.GetComponent<UITable>().Reposition();
        // FixTable also resets the scroll position and restores the panel alpha that was zeroed
        // above.
        StartCoroutine(FixTable(this.reviewContainer.GetComponent<UITable>()));
    }

    // テーブルをリサイズするため少しラグを起こして最終リサイズ(NGUIは生成直後だとサイズがおかしくなるため)
    private IEnumerator FixTable(UITable uiTable)
    {
        // A missing table ends the coroutine before the alpha is restored.
        if (uiTable == null)
        {
            yield break;
        }

        // Two end-of-frame waits give NGUI time to settle the new widgets' sizes before the final
        // layout.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        // Repositioning again after the wait uses the settled sizes.
        uiTable.repositionNow = true;
        uiTable.Reposition();
        // The scroll view goes back to the top of the new content.
        this.scrollPanel.GetComponent<UIScrollView>().ResetPosition();
        // This is the only place in the class that restores alpha to 1, so every path that zeroes
        // it relies on a FixTable run afterwards.
        this.scrollPanel.GetComponent<UIPanel>().alpha = 1f;
    }

    /// <summary>
    /// レビューアイテムの生成
    /// </summary>
    /// <param name="itemBase">生成ベース</param>
    /// <param name="index">インデックス</param>
    /// <param name="dto">レビュー情報</param>
    private void CreateReview(TAB tab, GameObject itemBase, int index, StoryReviewUserPageReviewDto dto)
    {
        // The target container is picked by tab; any tab other than REVIEW goes to likeContainer.
        Transform containerObject;
        if (tab == TAB.REVIEW)
        {
            containerObject = this.reviewContainer;
        }
        else // (tab == TAB.LIKE)
        {
            containerObject = this.likeContainer;
        }
        // Each clone is parented straight under the container's table.
        var createObject = UnityEngine.Object.Instantiate(itemBase, containerObject) as GameObject;
        // Five-digit names, e.g. index 7 becomes "00007".
        createObject.name = index.ToString("D5");

        // ストーリー情報の取得
        MGstoryDto storyDto = MasterDao.MGstoryDao.GetDto(dto.MGstoryId);
        // If the story master is missing, the method returns before activation, so the clone stays
        // inactive in the container with no events attached.
        if (storyDto == null)
        {
            return;
        }

        // タイトル情報の取得
        MTitleDto titleDto = MasterDao.MTitleDao.GetDto(storyDto.TitleId);
        // The same early return happens when the title master is missing.
        if (titleDto == null)
        {
            return;
        }

        // アイコン画像の取得
        StartCoroutine(
            CommonWebRequest.Texture(
                storyDto.ImgUrl,
                (texture) =>
                {
                    // The story image is assigned to this item's icon whenever the download
                    // completes.
                    createObject.transform.Find("Info/Icon").GetComponent<UITexture>().mainTexture = texture;
                },
                0,
                0
            )
        );

        // 評価の項目
        this.SetReviewPanel(
            createObject.transform.Find("Info"),
            dto.RatingNumber);

        // いいね文言とカウント
        createObject.transform.Find("Info/LikeLabel").GetComponent<UILabel>().text = Message.Like; // いいね文言
        // The rating above uses whole stars (SetReviewPanel's default mode), e.g. a RatingNumber
        // of 3 fills stars 1 to 3; the like count written here is the same label OnTapLike later
        // updates.
        createObject.transform.Find("Info/LikeCount").GetComponent<UILabel>().text = Convert.ToString(dto.LikeCount); // いいねカウント

        // ストーリー名とタイトル名
        createObject.transform.Find("Info/Story").GetComponent<UILabel>().text = storyDto.Name;
        // Story and title names come from the master DTOs, not from the review DTO.
        createObject.transform.Find("Info/Title").GetComponent<UILabel>().text = titleDto.Name;

        // レビューのタイトルと本文
        createObject.transform.Find("Info/ReviewTitle").GetComponent<UILabel>().text = dto.ReviewTitle;
        // The comment object is kept in a variable because later branches hide or reveal it.
        var reviewComment = createObject.transform.Find("Info/ReviewComment").gameObject;
        reviewComment.GetComponent<UILabel>().text = dto.Comment;

        // 本文は最大行数と最大サイズ分以上の場合「更に読む」を表示する
        reviewComment.GetComponent<UIWidget>().ResizeCollider();
        // ResizeCollider fits the box to the text, and then only x center (75) and width (450) are
        // overwritten, keeping the fitted y center and height.
        var reviewCommentCenter = createObject.transform.Find("Info/ReviewComment").GetComponent<BoxCollider>().center;
        var size = createObject.transform.Find("Info/ReviewComment").GetComponent<BoxCollider>().size;
        createObject.transform.Find("Info/ReviewComment").GetComponent<BoxCollider>().center = new Vector3 (75, reviewCommentCenter.y, 0);
        createObject.transform.Find("Info/ReviewComment").GetComponent<BoxCollider>().size = new Vector3 (450, size.y, 0);
        // The height is read before maxLineCount is applied, so it reflects the text as laid out
        // by the template's settings.
        var commentSize = reviewComment.GetComponent<UIWidget>().localSize.y;
        // The comment is then clamped to 4 lines.
        reviewComment.GetComponent<UILabel>().maxLineCount = DEFAULT_COMMENT_LINE;
        // "Next" is shown when the height is greater than 76, e.g. 80 shows it and 76 hides it.
        if (commentSize > DEFAULT_COMMENT_SIZE)
        {
            createObject.transform.Find("Next").gameObject.SetActive(true);
        }
        else
        {
            createObject.transform.Find("Next").gameObject.SetActive(false);
        }

        // ネタバレ文言
        createObject.transform.Find("Info/SpoilMark/Label").GetComponent<UILabel>().text = Message.Spoil;
        // The mark labels and the "Next" caption are set on every item, even where the marks end
        // up hidden.
        createObject.transform.Find("Info/JudgeMark/Label").GetComponent<UILabel>().text = Message.StoryReviewUserPageJudgeMark;
        createObject.transform.Find("Info/PrivateMark/Label").GetComponent<UILabel>().text = Message.Spoil;
        // "Next/Button" supplies both this caption and the UIButton that SetReviewButtonEvent
        // wires to OnTapNext.
        createObject.transform.Find("Next/Button").GetComponent<UILabel>().text = Message.StoryReviewReadNext;

        // 審査落ち
        if (dto.ReportStatus == 3)
        {
            // ReportStatus 3 replaces the review with the reject message moved to y -30, and hides
            // rating, likes, title, comment, the like button, "Next" and both marks.
            var rejectObject = createObject.transform.Find("Info/Reject").gameObject;
            rejectObject.SetActive(true);
            rejectObject.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewUserPageRejectMessage;
            // Only y is moved; x and z are kept.
            rejectObject.transform.localPosition = new Vector3(rejectObject.transform.localPosition.x, -30, rejectObject.transform.localPosition.z);
            createObject.transform.Find("Info/ReviewPanel").gameObject.SetActive(false);
            createObject.transform.Find("Info/LikeLabel").gameObject.SetActive(false);
            createObject.transform.Find("Info/LikeCount").gameObject.SetActive(false);
            createObject.transform.Find("Info/ReviewTitle").gameObject.SetActive(false);
            reviewComment.gameObject.SetActive(false);
            createObject.transform.Find("ButtonPanel/LikeButton").gameObject.SetActive(false);
            createObject.transform.Find("Next").gameObject.SetActive(false);
            createObject.transform.Find("Info/SpoilMark").gameObject.SetActive(false);
            createObject.transform.Find("Info/JudgeMark").gameObject.SetActive(false);
        }
        else
        {
            // 自分のストーリーレビュー一覧詳細の場合は非公開マークを表示する
            if (tab == TAB.REVIEW &&
                this.nowPageType == PAGE_TYPE.SELF && dto.PrivateFlag == FLAG_ON)
            {
                // The private mark appears only on the own review tab for a private review; the
                // spoil and judge marks are then moved down to y -160.
                createObject.transform.Find("Info/PrivateMark").gameObject.SetActive(true);
                createObject.transform.Find("Info/SpoilMark").transform.localPosition = new Vector3(createObject.transform.Find("Info/SpoilMark").transform.localPosition.x, -160, createObject.transform.Find("Info/SpoilMark").transform.localPosition.z);
                createObject.transform.Find("Info/JudgeMark").transform.localPosition = new Vector3(createObject.transform.Find("Info/JudgeMark").transform.localPosition.x, -160, createObject.transform.Find("Info/JudgeMark").transform.localPosition.z);
            }
            else
            {
                // In every other case the private mark is hidden.
                createObject.transform.Find("Info/PrivateMark").gameObject.SetActive(false);
            }

            // ネタばれ表示・ジャッジ対応中状態
            if (dto.SpoilFlag == FLAG_ON || dto.ReportStatus == 2)
            {
                // On another user's page or on the own like tab, a spoiler or ReportStatus 2
                // covers the content with the Judge or Spoil panel, and Judge wins when both
                // apply; the title, comment, like button, "Next" and marks are hidden.
                if (this.nowPageType == PAGE_TYPE.OTHERS || // 他ユーザページはネタバレ処理のみで対応中の場合はネタバレテキストを表示する
                    (this.nowPageType == PAGE_TYPE.SELF && tab == TAB.LIKE)) // ジャッジ通知一覧はネタバレ処理のみで対応中の場合はネタバレテキストを表示する
                {
                    if (dto.ReportStatus == 2)
                    {
                        var judgeObject = createObject.transform.Find("Info/Judge").gameObject;
                        judgeObject.SetActive(true);
                        judgeObject.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewUserPageJudgeMessage;
                    }
                    else
                    {
                        var spoilObject = createObject.transform.Find("Info/Spoil").gameObject;
                        spoilObject.SetActive(true);
                        spoilObject.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewUserPageSpoilMessage;
                    }

                    createObject.transform.Find("Info/ReviewTitle").gameObject.SetActive(false);
                    reviewComment.gameObject.SetActive(false);
                    createObject.transform.Find("ButtonPanel/LikeButton").gameObject.SetActive(false);
                    createObject.transform.Find("Next").gameObject.SetActive(false);
                    createObject.transform.Find("Info/SpoilMark").gameObject.SetActive(false);
                    createObject.transform.Find("Info/JudgeMark").gameObject.SetActive(false);
                }
                else
                {
                    // 自分のページ一覧はネタバレ処理中でもネタバレマークを表示する
                    if (dto.SpoilFlag == FLAG_ON)
                    {
                        // On the own review tab the content stays visible and only marks are
                        // shown: SpoilMark for a spoiler and JudgeMark for ReportStatus 2.
                        createObject.transform.Find("Info/SpoilMark").gameObject.SetActive(true);
                    }

                    // JudgeMark is shown whenever the status is 2, with or without a spoiler.
                    if (dto.ReportStatus == 2)
                    {
                        createObject.transform.Find("Info/JudgeMark").gameObject.SetActive(true);

                        if (dto.SpoilFlag == FLAG_OFF)
                        {
                            // Without a spoiler, JudgeMark's x is set to -196 and its y and z are
                            // kept; with a spoiler it stays where the template put it.
                            createObject.transform.Find("Info/JudgeMark").transform.localPosition = new Vector3(-196, createObject.transform.Find("Info/JudgeMark").transform.localPosition.y, createObject.transform.Find("Info/JudgeMark").transform.localPosition.z);
                        }
                    }
                }
            }
        }

        // レビュー本文の下の情報
        createObject.transform.Find("ButtonPanel/ReviewDate").GetComponent<UILabel>().text = dto.EditDate;
        // The edit date and like button are filled even for rejected items, whose like button
        // stays hidden.
        var likeObject = createObject.transform.Find("ButtonPanel/LikeButton").gameObject;
        likeObject.GetComponent<UILabel>().text = Message.Like;
        // The button's color reflects the DTO's LikeFlag: pink for FLAG_ON, gray otherwise.
        ChangeLike(likeObject, dto.LikeFlag);

        // いいねタブの場合は投稿者ニックネームの設定
        if (this.nowPageType == PAGE_TYPE.SELF && tab == TAB.LIKE)
        {
            // The poster caption and nickname appear only on the own page's like tab.
            createObject.transform.Find("Info/Sender").GetComponent<UILabel>().text = Message.StoryReviewUserPagePoster;
            createObject.transform.Find("Info/Sender/Name").GetComponent<UILabel>().text = dto.Nickname;
            createObject.transform.Find("Info/Sender").gameObject.SetActive(true);
        }
        else
        {
            // Everywhere else the sender block is hidden.
            createObject.transform.Find("Info/Sender").gameObject.SetActive(false);
        }

        // 自分のページ一覧の場合はいいねボタンを非表示にする
        if (this.nowPageType == PAGE_TYPE.SELF)
        {
            // The own review tab hides the like button even where the earlier branches showed it.
            if (tab == TAB.REVIEW)
            {
                createObject.transform.Find("ButtonPanel/LikeButton").gameObject.SetActive(false);
            }
            // Both own-page tabs drop the button panel's top and bottom borders.
            createObject.transform.Find("ButtonPanel/BorderTop").gameObject.SetActive(false);
            createObject.transform.Find("ButtonPanel/BorderBottom").gameObject.SetActive(false);
        }

        // The clone is activated only after everything is filled, so the early returns above leave
        // it inactive.
        createObject.SetActive(true);

        // Each item has its own table, repositioned after the children's visibility is settled.
        createObject.GetComponent<UITable>().repositionNow = true;
        createObject.GetComponent<UITable>().Reposition();

        // The tap handlers are attached last, after all content is set.
        this.SetReviewButtonEvent(createObject, dto);
    }

    /// <summary>
    /// レビューボタンのイベントを指定する
    /// </summary>
    /// <param name="obj">オブジェクト</param>
    /// <param name="dto">DTO</param>
    private void SetReviewButtonEvent(GameObject obj, StoryReviewUserPageReviewDto dto)
    {
        // Each handler is an NGUI EventDelegate that names a method of this class and binds its
        // parameters now: the story id here, the item object for Next and Spoil, and the item plus
        // DTO for Like.
        var storyBtn = obj.transform.Find("Info/Icon").GetComponent<UIEventTrigger>();
        var onTapStoryIcon = new EventDelegate(this, "OnTapStoryIcon");
        onTapStoryIcon.parameters[0].value = dto.MGstoryId;
        storyBtn.onClick.Add(onTapStoryIcon);

        // OnTapNext receives the item object so it can expand that item's comment.
        var nextBtn = obj.transform.Find("Next/Button").GetComponent<UIButton>();
        var onTapNext = new EventDelegate(this, "OnTapNext");
        onTapNext.parameters[0].value = obj;
        nextBtn.onClick.Add(onTapNext);

        // OnTapLike gets the DTO itself, so its like flag and count are updated in place.
        var likeBtn = obj.transform.Find("ButtonPanel/LikeButton").GetComponent<UIEventTrigger>();
        var onTapLike = new EventDelegate(this, "OnTapLike");
        onTapLike.parameters[0].value = obj;
        onTapLike.parameters[1].value = dto;
        likeBtn.onClick.Add(onTapLike);

        // The spoil cover's button is wired on every item, whether or not the cover is shown.
        var spoilBtn = obj.transform.Find("Info/Spoil").GetComponent<UIButton>();
        var onTapSpoil = new EventDelegate(this, "OnTapSpoil");
        onTapSpoil.parameters[0].value = obj;
        spoilBtn.onClick.Add(onTapSpoil);
    }

    /// <summary>
    /// ベストストーリーコンテナを生成する
    /// </summary>
    private void CreateBestStoryContainer()
    {
        // The best story template is deactivated just like the review one before cloning.
        var itemBase = this.scrollPanelRoot.transform.Find("Base/BestStoryBase").gameObject;
        itemBase.SetActive(false);
        // Another user's page always gets three rank slots; the own page gets them only when the
        // list has entries, and otherwise a single placeholder.
        if (this.nowPageType == PAGE_TYPE.OTHERS ||
            StoryReviewUserPageDao.BestStoryList.Count >= 1) // 自分のマイページは未設定背景を表示する
        {
            // Ranks 1 to 3 are created by slot number; a slot with no DTO shows the not-set view.
            for (var i = 1; i <= 3; ++i)
            {
                this.CreateBestStory(itemBase, i);
            }
        }
        else
        {
            // The own page's empty case uses a dedicated placeholder with all three ranks marked
            // as not set.
            var noSetItemBase = this.scrollPanelRoot.transform.Find("Base/BestStoryNoSet").gameObject;
            var item = UnityEngine.Object.Instantiate(noSetItemBase, this.bestStoryContainer) as GameObject;
            item.name = "00000";
            // The placeholder's texture uses the sprite named in noBestStorySprite.
            item.transform.Find("Texture").GetComponent<UISprite>().spriteName = noBestStorySprite;
            item.transform.Find("1st/Label").GetComponent<UILabel>().text = Message.StoryReviewUserPageNoSet;
            item.transform.Find("2nd/Label").GetComponent<UILabel>().text = Message.StoryReviewUserPageNoSet;
            item.transform.Find("3rd/Label").GetComponent<UILabel>().text = Message.StoryReviewUserPageNoSet;
            item.SetActive(true);
        }

        // The best story container uses the same reposition-then-FixTable sequence as the review
        // container.
        this.bestStoryContainer.GetComponent<UITable>().repositionNow = true;
        this.bestStoryContainer.GetComponent<UITable>().Reposition();
        StartCoroutine(FixTable(this.bestStoryContainer.GetComponent<UITable>()));
    }

    /// <summary>
    /// ベストストーリーアイテム生成
    /// </summary>
    /// <param name="itemBase">生成ベース</param>
    /// <param name="rank">順位</param>
    private void CreateBestStory(GameObject itemBase, int rank)
    {
        // Named by rank in three digits, e.g. rank 2 becomes "002".
        var createObject = UnityEngine.Object.Instantiate(itemBase, this.bestStoryContainer) as GameObject;
        createObject.name = rank.ToString("D3");

        // GetBestStoryDto returns the DTO for the rank or null.
        var dto = StoryReviewUserPageDao.GetBestStoryDto(rank);
        if (dto != null)
        {
            // NoSet is hidden first; when a master lookup fails, SetNoSetBestStoryObject turns it
            // back on.
            createObject.transform.Find("NoSet").gameObject.SetActive(false);

            // ストーリー情報の取得
            MGstoryDto storyDto = MasterDao.MGstoryDao.GetDto(dto.MGstoryId);
            if (storyDto == null)
            {
                // ストーリーマスタが無ければランク情報とランク分の未設定を表示して終了
                this.SetNoSetBestStoryObject (createObject, rank);
                // With no story master the slot shows the not-set view, is activated and returns
                // without any tap handlers.
                createObject.SetActive(true);
                return;
            }

            // タイトル情報の取得
            MTitleDto titleDto = MasterDao.MTitleDao.GetDto(storyDto.TitleId);
            if (titleDto == null)
            {
                // タイトルマスが無ければランク情報とランク分の未設定を表示して終了
                this.SetNoSetBestStoryObject (createObject, rank);
                // The same happens when the title master is missing.
                createObject.SetActive(true);                
                return;
            }

            // ランクスプライトの設定
            if (dto.Rank == 1)
            {
                // The badge follows the DTO's Rank, not the slot number; any other value keeps the
                // template's sprite.
                createObject.transform.Find("Info/Badge").GetComponent<UISprite>().spriteName = "rank_icon_01";
            }
            else if (dto.Rank == 2)
            {
                createObject.transform.Find("Info/Badge").GetComponent<UISprite>().spriteName = "rank_icon_02";
            }
            else if (dto.Rank == 3)
            {
                createObject.transform.Find("Info/Badge").GetComponent<UISprite>().spriteName = "rank_icon_03";
            }

            // アイコン画像の取得
            StartCoroutine(
                CommonWebRequest.Texture(
                    storyDto.ImgUrl,
                    (texture) =>
                    {
                        // The icon is assigned when the download completes.
                        createObject.transform.Find("Info/Icon").GetComponent<UITexture>().mainTexture = texture;
                    },
                    0,
                    0
                )
            );

            // 評価の項目
            this.SetReviewPanel(
                createObject.transform.Find("Info"),
                (float)storyDto.RatingAverage, true);

            // レビュー件数
            createObject.transform.Find("Info/ReviewCount").GetComponent<UILabel>().text = string.Format("({0})", Convert.ToString(storyDto.RatingCount));

            // ストーリー名とタイトル名
            createObject.transform.Find("Info/Story").GetComponent<UILabel>().text = storyDto.Name;
            // The rating above uses fractional fill from the story's RatingAverage, e.g. 3.4 fills
            // stars 1 to 3 fully, star 4 at 0.4 and star 5 at 0.
            createObject.transform.Find("Info/Title").GetComponent<UILabel>().text = titleDto.Name;

            // レビューのタイトルと本文
            createObject.transform.Find("Info/ReviewTitle").GetComponent<UILabel>().text = dto.ReviewTitle;
            // The comment text set here is assigned again on the same label just below.
            createObject.transform.Find("Info/ReviewComment").GetComponent<UILabel>().text = dto.Comment;

            // 本文は最大行数と最大サイズ分以上の場合「更に読む」を表示する
            var reviewComment = createObject.transform.Find("Info/ReviewComment").gameObject;
            reviewComment.GetComponent<UILabel>().text = dto.Comment;
            // The collider is fitted and then widened to 450 around x 75, keeping its fitted y
            // center and height, as in CreateReview.
            reviewComment.GetComponent<UIWidget>().ResizeCollider();
            var reviewCommentCenter = createObject.transform.Find("Info/ReviewComment").GetComponent<BoxCollider>().center;
            var size = createObject.transform.Find("Info/ReviewComment").GetComponent<BoxCollider>().size;
            createObject.transform.Find("Info/ReviewComment").GetComponent<BoxCollider>().center = new Vector3 (75, reviewCommentCenter.y, 0);
            createObject.transform.Find("Info/ReviewComment").GetComponent<BoxCollider>().size = new Vector3 (450, size.y, 0);
            // The height is read before the 6-line clamp.
            var commentSize = reviewComment.GetComponent<UIWidget>().localSize.y;
            reviewComment.GetComponent<UILabel>().maxLineCount = DEFAULT_BEST_STORY_COMMENT_LINE;
            // "Next" shows when the height is greater than 114.
            if (commentSize > DEFAULT_BEST_STORY_COMMENT_SIZE)
            {
                createObject.transform.Find("Next").gameObject.SetActive(true);
            }
            else
            {
                createObject.transform.Find("Next").gameObject.SetActive(false);
            }

            // レビュータイトルとコメントが無ければ未登録対応の文言を表示する
            if (string.IsNullOrEmpty(dto.ReviewTitle) && string.IsNullOrEmpty(dto.Comment))
            {
                // With neither title nor comment, the comment label shows a centered gray
                // placeholder; this runs after the "Next" decision above.
                createObject.transform.Find("Info/ReviewComment").GetComponent<UILabel>().text = Message.StoryReviewUserPageBestNoReview;
                createObject.transform.Find("Info/ReviewComment").GetComponent<UILabel>().alignment = NGUIText.Alignment.Center; // 左下がりになっているので中央にする
                createObject.transform.Find("Info/ReviewComment").GetComponent<UILabel>().color = this.colorGray; // 灰色文字にする
            }

            // ネタバレ文言
            createObject.transform.Find("Info/SpoilMark/Label").GetComponent<UILabel>().text = Message.Spoil;
            // The mark labels and "Next" caption are set here as in CreateReview.
            createObject.transform.Find("Info/JudgeMark/Label").GetComponent<UILabel>().text = Message.StoryReviewUserPageJudgeMark;
            createObject.transform.Find("Info/PrivateMark/Label").GetComponent<UILabel>().text = Message.Spoil;
            createObject.transform.Find("Next/Button").GetComponent<UILabel>().text = Message.StoryReviewReadNext;

            // 自分のマイページの場合は非公開マークを表示する
            if (this.nowPageType == PAGE_TYPE.SELF && dto.PrivateFlag == FLAG_ON)
            {
                // The private mark appears only on the own page, and the spoil and judge marks are
                // moved down to y -220.
                createObject.transform.Find("Info/PrivateMark").gameObject.SetActive(true);

                // ネタバレマークとジャッジ対応中マークの位置を最高にハマったストーリーの時より下げる
                createObject.transform.Find("Info/SpoilMark").transform.localPosition = new Vector3(createObject.transform.Find("Info/SpoilMark").transform.localPosition.x, -220, createObject.transform.Find("Info/SpoilMark").transform.localPosition.z);
                createObject.transform.Find("Info/JudgeMark").transform.localPosition = new Vector3(createObject.transform.Find("Info/JudgeMark").transform.localPosition.x, -220, createObject.transform.Find("Info/JudgeMark").transform.localPosition.z);
            }
            else
            {
                createObject.transform.Find("Info/PrivateMark").gameObject.SetActive(false);
            }

            // ネタばれ表示・ジャッジ対応中状態
            if (dto.SpoilFlag == FLAG_ON || dto.ReportStatus == 2)
            {
                // Only another user's page covers the content with the Judge or Spoil panel, with
                // Judge winning when both apply; best story items have no like button to hide.
                if (this.nowPageType == PAGE_TYPE.OTHERS) // 他ユーザページはネタバレ処理のみで対応中の場合はネタバレテキストを表示する
                {
                    if (dto.ReportStatus == 2)
                    {
                        var judgeObject = createObject.transform.Find("Info/Judge").gameObject;
                        judgeObject.SetActive(true);
                        judgeObject.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewUserPageJudgeMessage;
                    }
                    else
                    {
                        var spoilObject = createObject.transform.Find("Info/Spoil").gameObject;
                        spoilObject.SetActive(true);
                        spoilObject.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewUserPageSpoilMessage;
                    }
                    createObject.transform.Find("Info/ReviewTitle").gameObject.SetActive(false);
                    reviewComment.gameObject.SetActive(false);
                    createObject.transform.Find("Next").gameObject.SetActive(false);
                    createObject.transform.Find("Info/SpoilMark").gameObject.SetActive(false);
                    createObject.transform.Find("Info/JudgeMark").gameObject.SetActive(false);
                }
                else
                {
                    // 自分のページのB1はネタバレ処理中でもネタバレマークを表示する
                    if (dto.SpoilFlag == FLAG_ON)
                    {
                        // On the own page the content stays visible and only the marks appear.
                        createObject.transform.Find("Info/SpoilMark").gameObject.SetActive(true);
                    }

                    if (dto.ReportStatus == 2)
                    {
                        createObject.transform.Find("Info/JudgeMark").gameObject.SetActive(true);

                        if (dto.SpoilFlag == FLAG_OFF)
                        {
                            // Without a spoiler JudgeMark is moved to x -196, keeping its y and z.
                            createObject.transform.Find("Info/JudgeMark").transform.localPosition = new Vector3(-196, createObject.transform.Find("Info/JudgeMark").transform.localPosition.y, createObject.transform.Find("Info/JudgeMark").transform.localPosition.z);
                        }
                    }
                }
            }

            // Handlers are attached only to slots that have a DTO with both masters present.
            this.SetBestStoryButtonEvent(createObject, dto);
        }
        else
        {
            // A slot with no DTO gets the not-set view for its rank.
            SetNoSetBestStoryObject(createObject, rank);
        }

        // Every path that reaches here activates the slot; the two early returns above activate it
        // themselves.
        createObject.SetActive(true);

        createObject.GetComponent<UITable>().repositionNow = true;
        createObject.GetComponent<UITable>().Reposition();
    }

    /// <summary>
    /// 未設定ベストストーリーオブジェクトの設定
    /// </summary>
    /// <param name="createObject">未設定ベストストーリーオブジェクト</param>
    /// <param name="rank">ランク</param>
    private void SetNoSetBestStoryObject(GameObject createObject, int rank)
    {
        // Hides Info, Next and Border, shows the NoSet block and picks its badge from the slot
        // rank 1 to 3.
        createObject.transform.Find("NoSet/Label").GetComponent<UILabel>().text = Message.StoryReviewUserPageNoSet;
        createObject.transform.Find("NoSet").gameObject.SetActive(true);
        createObject.transform.Find("Info").gameObject.SetActive(false);
        createObject.transform.Find("Next").gameObject.SetActive(false);
        createObject.transform.Find("Border").gameObject.SetActive(false);
        // A rank outside 1 to 3 keeps the template's badge.
        if (rank == 1)
        {
            createObject.transform.Find("NoSet/Badge").GetComponent<UISprite>().spriteName = "rank_icon_01";
        }
        else if (rank == 2)
        {
            createObject.transform.Find("NoSet/Badge").GetComponent<UISprite>().spriteName = "rank_icon_02";
        }
        else if (rank == 3)
        {
            createObject.transform.Find("NoSet/Badge").GetComponent<UISprite>().spriteName = "rank_icon_03";
        }
    }

    /// <summary>
    /// ベストストーリーボタンのイベントを指定する
    /// </summary>
    /// <param name="obj">オブジェクト</param>
    /// <param name="dto">DTO</param>
    private void SetBestStoryButtonEvent(GameObject obj, StoryReviewUserPageBestStoryDto dto)
    {
        // The same wiring as SetReviewButtonEvent without the like button, since best story items
        // have no like action.
        var storyBtn = obj.transform.Find("Info/Icon").GetComponent<UIEventTrigger>();
        var onTapStoryIcon = new EventDelegate(this, "OnTapStoryIcon");
        onTapStoryIcon.parameters[0].value = dto.MGstoryId;
        storyBtn.onClick.Add(onTapStoryIcon);

        var nextBtn = obj.transform.Find("Next/Button").GetComponent<UIButton>();
        var onTapNext = new EventDelegate(this, "OnTapNext");
        onTapNext.parameters[0].value = obj;
        nextBtn.onClick.Add(onTapNext);

        // The spoil cover reveal is wired whether or not the cover is currently shown.
        var spoilBtn = obj.transform.Find("Info/Spoil").GetComponent<UIButton>();
        var onTapSpoil = new EventDelegate(this, "OnTapSpoil");
        onTapSpoil.parameters[0].value = obj;
        spoilBtn.onClick.Add(onTapSpoil);
    }

    /// <summary>
    /// いいねを自分がしてくれたユーザーコンテナを生成する
    /// </summary>
    private void CreateLikeContainer()
    {
        // Follows the same sequence as CreateReviewContainer: hide the panel, clone items, build
        // or hide the pager, then reposition and start FixTable.
        this.scrollPanel.GetComponent<UIPanel>().alpha = 0f; // Zオーダーで表示だと先出がちらつくのでアルファ値で制御する

        // Like items use the review template and are filled by CreateReview with TAB.LIKE.
        var itemBase = this.scrollPanelRoot.transform.Find("Base/ReviewBase").gameObject;
        itemBase.SetActive(false);
        // The list comes from the DAO's LikeList, and its pager from LikeListMaxPage.
        if (StoryReviewUserPageDao.LikeList.Count >= 1)
        {
            var i = 0;
            foreach (var reviewDto in StoryReviewUserPageDao.LikeList)
            {
                // Numbering starts at 1, so names run "00001", "00002" and so on.
                ++i;
                this.CreateReview(TAB.LIKE, itemBase, i, reviewDto);
            }

            // The like pager is shown only when there are entries.
            this.pager[(int)TAB.LIKE].gameObject.SetActive(true);
            this.CreatePager(StoryReviewUserPageDao.LikeListMaxPage, TAB.LIKE);
            this.NowPageLabel[(int)TAB.LIKE].text = string.Format("{0}/{1}", this.nowPage[(int)TAB.LIKE].ToString(), StoryReviewUserPageDao.LikeListMaxPage);
        }
        else
        {
            // レビューが0件の場合、1件目から0が表示されるバグがあったので「00000」という名前の1件目対策を実施
            var noSetItemBase = this.scrollPanelRoot.transform.Find("Base/ReviewNoSet").gameObject;
            // The placeholder goes into the like container and is named "00000" like the review
            // one.
            var item = UnityEngine.Object.Instantiate(noSetItemBase, this.likeContainer) as GameObject;
            item.name = "00000";
            item.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewUserPageLikeNoSet;
            item.SetActive(true);

            this.pager[(int)TAB.LIKE].gameObject.SetActive(false);
        }
    
        // FixTable afterwards restores the alpha that was zeroed at the top of this method.
        this.likeContainer.GetComponent<UITable>().repositionNow = true;
        this.likeContainer.GetComponent<UITable>().Reposition();
        StartCoroutine(FixTable(this.likeContainer.GetComponent<UITable>()));
    }

    /// <summary>
    /// 評価の塗りつぶしを設定する
    /// </summary>
    /// <param name="info">情報の親オブジェクト</param>
    /// <param name="score">点数</param>
    private void SetReviewPanel(Transform info, float score, bool isFillDecimal = false)
    {
        // Five stars named Review1 to Review5 are filled; the starting value of pointer selects
        // the threshold scheme SetFillAmount uses.
        var reviewPanel = info.Find("ReviewPanel");
        var pointer = 0; // 小数点フラグOFFは1起点にしたいので0で初期化
        // Whole-star mode compares each star against 0 to 4, fractional mode against 1 to 5.
        if (isFillDecimal)
        {
            pointer = 1; // 小数点がONなら1起点が不要なので補正
        }
        
        // Each call passes the current pointer and then increments it, so the stars receive
        // consecutive thresholds.
        this.SetFillAmount(reviewPanel.Find("Review1/Filled").GetComponent<UISprite>(), score, pointer++, isFillDecimal);
        this.SetFillAmount(reviewPanel.Find("Review2/Filled").GetComponent<UISprite>(), score, pointer++, isFillDecimal);
        this.SetFillAmount(reviewPanel.Find("Review3/Filled").GetComponent<UISprite>(), score, pointer++, isFillDecimal);
        this.SetFillAmount(reviewPanel.Find("Review4/Filled").GetComponent<UISprite>(), score, pointer++, isFillDecimal);
        this.SetFillAmount(reviewPanel.Find("Review5/Filled").GetComponent<UISprite>(), score, pointer++, isFillDecimal);
    }

    /// <summary>
    /// 塗りつぶし率を変更
    /// </summary>
    /// <param name="sprite">UIのスプライト</param>
    /// <param name="score">スコア</param>
    /// <param name="review">リストの賞</param>
    /// <param name="isFillDecimal">小数点在りフラグ</param>
    private void SetFillAmount(UISprite sprite, float score, int review, bool isFillDecimal = false)
    {
        // The result is written to the sprite's fillAmount, where 1 is a full star and 0 an empty
        // one.
        float fillAmount = 0f;
        if (!isFillDecimal) // 少数点が無い場合は小数を無視する計算をする
        {
            // Whole-star mode: a star is full when score is greater than its threshold, e.g. score
            // 3 with thresholds 0 to 4 gives 1,1,1,0,0.
            fillAmount = (score > review) ? 1.0f : 0.0f;
        }
        else // 少数点がある場合
        {
            // 1.0で判定してるので小数を1にしないと真っ赤になる
            if (score >= review)
                fillAmount = 1.0f;
            // 小数点が同じ値の場合は%計算
            else if (score >= review - 1 & score <= review)
                fillAmount = score % 1;
            // 0点は0.0f
            else if (score <= review)
                fillAmount = 0.0f;
        }
        // In fractional mode, 3.4 against thresholds 1 to 5 gives 1,1,1,0.4,0: full while score
        // reaches the threshold, score % 1 within one below it, and 0 further below.
        sprite.fillAmount = fillAmount;
    }

    /// <summary>
    /// カラー取得
    /// </summary>
    /// <param name="colorCode">カラーコード</param>
    private Color GetColor(string colorCode)
    {
        // Whatever TryParseHtmlString writes is returned; its success result isn't checked.
        Color color;
        ColorUtility.TryParseHtmlString(colorCode, out color);
        return color;
    }

    /// <summary>
    /// いいね情報の設定
    /// </summary>
    /// <param name="obj">オブジェクト</param>
    /// <param name="reviewId">レビューID</param>
    /// <param name="callback">コールバック</param>
    /// <returns>シーケンス</returns>
    private IEnumerator SetLikeTask(GameObject obj, int reviewId, Action callback)
    {
        // Sends the review id to the like API and then invokes the callback, which toggles the
        // local like state.
        var sendDic = new Dictionary<string, object>();
        sendDic.Add("u_story_review_id", reviewId);
        var responseData = string.Empty;

        // The last lambda passed to Api hides the like button; the button is shown again after the
        // request loop ends.
        IEnumerator process = CommonWebRequest.Api(
            "/api/review_like_api.php", 
            sendDic, 
            (response) =>
            {
                responseData = response;
            },
            false,
            () =>
            {
                // The button is found under the item that was passed in, so only that item's
                // button is hidden.
                obj.transform.Find("ButtonPanel/LikeButton").gameObject.SetActive(false);
            });

        // The request enumerator is advanced once per frame until it finishes.
        while (process.MoveNext())
        {
            yield return null;
        }

        // ロード中だけ非表示にする
        obj.transform.Find("ButtonPanel/LikeButton").gameObject.SetActive(true);

        // The callback runs after the button is shown again.
        callback.Invoke();
    }

    /// <summary>
    /// いいね変更
    /// </summary>
    /// <param name="like">いいねオブジェクト</param>
    /// <param name="flag">いいねフラグ</param>
    private void ChangeLike(GameObject like, int flag)
    {
        // The label and its Icon child both take the same color.
        var label = like.GetComponent<UILabel>();
        var sprite = like.transform.Find("Icon").GetComponent<UISprite>();
        // FLAG_ON gives pink, and any other value gives gray.
        if (flag == FLAG_ON)
        {
            label.color = this.colorPink;
            sprite.color = this.colorPink;
        }
        else
        {
            label.color = this.colorGray;
            sprite.color = this.colorGray;
        }
    }

    /// <summary>
    /// タブの切り替え設定処理
    /// </summary>
    private void SetChangeTab()
    {
        // 表示位置が安定しないため一旦フリックを殺す
        this.scrollPanel.GetComponent<UIScrollView>().enabled = false;
        // The scroll view is disabled, its spring stopped and dragging turned off while positions
        // change; the end of this method restores both drag and enabled.
        scrollPanel.GetComponent<UIScrollView>().DisableSpring();
        scrollPanel.GetComponent<UIScrollView>().dragEffect = UIScrollView.DragEffect.None;
        // Hidden until the FixTable started in the matching branch sets alpha back to 1.
        this.scrollPanel.GetComponent<UIPanel>().alpha = 0f; // 表示切替時にちらつき対策

        // Another user's page has two tabs; a LIKE selection matches no branch here.
        if (this.nowPageType == PAGE_TYPE.OTHERS)
        {
            var reviewTab = this.tabObject.transform.Find("ReviewTab");
            var bestStoryTab = this.tabObject.transform.Find("BestStoryTab");
            if (nowSelectTab == TAB.REVIEW)
            {
                // The active tab uses the "waku_on" sprite with white icon and text, and inactive
                // tabs use "waku_off" with pink.
                reviewTab.GetComponent<UISprite>().spriteName = "waku_on";
                reviewTab.Find("Icon").GetComponent<UISprite>().color = this.colorWhite;
                reviewTab.Find("Label").GetComponent<UILabel>().color = this.colorWhite;
                reviewTab.Find("Label").GetComponent<UILabel>().effectColor = this.colorWhite;
                reviewTab.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewUserPageTabComment;
                reviewTab.Find("Count").GetComponent<UILabel>().color = this.colorWhite;
                reviewTab.Find("Count").GetComponent<UILabel>().effectColor = this.colorWhite;

                // The best story tab's Star child takes the opposite color of its icon.
                bestStoryTab.GetComponent<UISprite>().spriteName = "waku_off";
                bestStoryTab.Find("Icon").GetComponent<UISprite>().color = this.colorPink;
                bestStoryTab.Find("Icon/Star").GetComponent<UISprite>().color = this.colorWhite;
                bestStoryTab.Find("Label").GetComponent<UILabel>().color = this.colorPink;
                bestStoryTab.Find("Label").GetComponent<UILabel>().effectColor = this.colorPink;
                bestStoryTab.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewUserPageTabBestStory;

                // The sort pulldown is shown only with the review list.
                this.sortPullDownObject.SetActive(true);
                this.likeSortPullDownObject.SetActive(false);

                // スクロールバー位置調整
                this.scrollPanel.transform.localPosition = new Vector3(scrollPanel.transform.localPosition.x, 105, scrollPanel.transform.localPosition.z);
                // In every branch clipOffset.y is the negative of the panel's y (105 and -105
                // here), so the clip region stays put on screen while the panel moves; the clip
                // center and height differ per tab.
                this.scrollPanel.GetComponent<UIPanel>().clipRange = new Vector4(scrollPanel.GetComponent<UIPanel>().clipRange.x, -129, scrollPanel.GetComponent<UIPanel>().clipRange.z, 476);
                this.scrollPanel.GetComponent<UIPanel>().clipOffset = new Vector2(scrollPanel.GetComponent<UIPanel>().clipOffset.x, -105);
                // ResetPosition moves the scroll view back to the start of its content after the
                // clip change.
                this.scrollPanel.GetComponent<UIScrollView>().ResetPosition();

                // コンテナの表示対象を切り替える
                this.reviewContainer.gameObject.SetActive(true);
                this.bestStoryContainer.gameObject.SetActive(false);

                // FixTable lays the shown container out again and restores alpha.
                StartCoroutine(FixTable(this.reviewContainer.GetComponent<UITable>()));
            }
            else if (nowSelectTab == TAB.BEST_STORY)
            {
                // Best story tab on another user's page: review tab inactive, best story tab
                // active.
                reviewTab.GetComponent<UISprite>().spriteName = "waku_off";
                reviewTab.Find("Icon").GetComponent<UISprite>().color = this.colorPink;
                reviewTab.Find("Label").GetComponent<UILabel>().color = this.colorPink;
                reviewTab.Find("Label").GetComponent<UILabel>().effectColor = this.colorPink;
                reviewTab.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewUserPageTabComment;
                reviewTab.Find("Count").GetComponent<UILabel>().color = this.colorPink;
                reviewTab.Find("Count").GetComponent<UILabel>().effectColor = this.colorPink;

                // The best story tab takes the active sprite and white colors here.
                bestStoryTab.GetComponent<UISprite>().spriteName = "waku_on";
                bestStoryTab.Find("Icon").GetComponent<UISprite>().color = this.colorWhite;
                bestStoryTab.Find("Icon/Star").GetComponent<UISprite>().color = this.colorPink;
                bestStoryTab.Find("Label").GetComponent<UILabel>().color = this.colorWhite;
                bestStoryTab.Find("Label").GetComponent<UILabel>().effectColor = this.colorWhite;
                bestStoryTab.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewUserPageTabBestStory;

                // スクロールバー位置調整
                this.sortPullDownObject.SetActive(false);
                // Neither pulldown is used with best stories.
                this.likeSortPullDownObject.SetActive(false);
                // Panel y 140 with clip offset -140.
                this.scrollPanel.transform.localPosition = new Vector3(scrollPanel.transform.localPosition.x, 140, scrollPanel.transform.localPosition.z);
                this.scrollPanel.GetComponent<UIPanel>().clipRange = new Vector4(scrollPanel.GetComponent<UIPanel>().clipRange.x, -109, scrollPanel.GetComponent<UIPanel>().clipRange.z, 516);
                this.scrollPanel.GetComponent<UIPanel>().clipOffset = new Vector2(scrollPanel.GetComponent<UIPanel>().clipOffset.x, -140);
                this.scrollPanel.GetComponent<UIScrollView>().ResetPosition();

                // コンテナの表示対象を切り替える
                this.reviewContainer.gameObject.SetActive(false);
                // Only the best story container is active.
                this.bestStoryContainer.gameObject.SetActive(true);

                StartCoroutine(FixTable(this.bestStoryContainer.GetComponent<UITable>()));
            }
        }
        else if (this.nowPageType == PAGE_TYPE.SELF)
        {
            // The own page adds a third tab for likes.
            var reviewTab = this.tabObject.transform.Find("ReviewTab");
            var bestStoryTab = this.tabObject.transform.Find("BestStoryTab");
            var likeTab = this.tabObject.transform.Find("LikeTab");
            if (nowSelectTab == TAB.REVIEW)
            {
                // Review tab active on the own page; the best story and like tabs are set
                // inactive.
                reviewTab.GetComponent<UISprite>().spriteName = "waku_on";
                reviewTab.Find("Icon").GetComponent<UISprite>().color = this.colorWhite;
                reviewTab.Find("Label").GetComponent<UILabel>().color = this.colorWhite;
                reviewTab.Find("Label").GetComponent<UILabel>().effectColor = this.colorWhite;
                reviewTab.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewUserPageTabComment;
                reviewTab.Find("Count").GetComponent<UILabel>().color = this.colorWhite;
                reviewTab.Find("Count").GetComponent<UILabel>().effectColor = this.colorWhite;

                bestStoryTab.GetComponent<UISprite>().spriteName = "waku_off";
                bestStoryTab.Find("Icon").GetComponent<UISprite>().color = this.colorPink;
                bestStoryTab.Find("Icon/Star").GetComponent<UISprite>().color = this.colorWhite;
                bestStoryTab.Find("Label").GetComponent<UILabel>().color = this.colorPink;
                bestStoryTab.Find("Label").GetComponent<UILabel>().effectColor = this.colorPink;
                bestStoryTab.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewUserPageTabBestStory;

                // The like tab gets its caption only in this branch.
                likeTab.GetComponent<UISprite>().spriteName = "waku_off";
                likeTab.Find("Label").GetComponent<UILabel>().color = this.colorPink;
                likeTab.Find("Label").GetComponent<UILabel>().effectColor = this.colorPink;
                likeTab.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewUserPageTabNiceList;
                likeTab.Find("Icon").GetComponent<UISprite>().color = this.colorPink;

                // The review sort pulldown is shown and the like sort pulldown hidden.
                this.sortPullDownObject.SetActive(true);
                this.likeSortPullDownObject.SetActive(false);

                // スクロールバー位置調整
                this.scrollPanel.transform.localPosition = new Vector3(scrollPanel.transform.localPosition.x, 65, scrollPanel.transform.localPosition.z);
                // Panel y 65, clip offset -65, with clip height 436.
                this.scrollPanel.GetComponent<UIPanel>().clipRange = new Vector4(scrollPanel.GetComponent<UIPanel>().clipRange.x, -149, scrollPanel.GetComponent<UIPanel>().clipRange.z, 436);
                this.scrollPanel.GetComponent<UIPanel>().clipOffset = new Vector2(scrollPanel.GetComponent<UIPanel>().clipOffset.x, -65);
                this.scrollPanel.GetComponent<UIScrollView>().ResetPosition();

                // コンテナの表示対象を切り替える
                this.reviewContainer.gameObject.SetActive(true);
                // Only the review container stays active.
                this.bestStoryContainer.gameObject.SetActive(false);
                this.likeContainer.gameObject.SetActive(false);

                StartCoroutine(FixTable(this.reviewContainer.GetComponent<UITable>()));
            }
            else if (nowSelectTab == TAB.BEST_STORY)
            {
                // Best story tab on the own page; the tab labels' text isn't reassigned in this
                // branch, only their colors.
                reviewTab.GetComponent<UISprite>().spriteName = "waku_off";
                reviewTab.Find("Icon").GetComponent<UISprite>().color = this.colorPink;
                reviewTab.Find("Label").GetComponent<UILabel>().color = this.colorPink;
                reviewTab.Find("Label").GetComponent<UILabel>().effectColor = this.colorPink;
                reviewTab.Find("Count").GetComponent<UILabel>().color = this.colorPink;
                reviewTab.Find("Count").GetComponent<UILabel>().effectColor = this.colorPink;

                bestStoryTab.GetComponent<UISprite>().spriteName = "waku_on";
                bestStoryTab.Find("Icon").GetComponent<UISprite>().color = this.colorWhite;
                bestStoryTab.Find("Icon/Star").GetComponent<UISprite>().color = this.colorPink;
                bestStoryTab.Find("Label").GetComponent<UILabel>().color = this.colorWhite;
                bestStoryTab.Find("Label").GetComponent<UILabel>().effectColor = this.colorWhite;

                // The like tab takes the inactive look.
                likeTab.GetComponent<UISprite>().spriteName = "waku_off";
                likeTab.Find("Label").GetComponent<UILabel>().color = this.colorPink;
                likeTab.Find("Label").GetComponent<UILabel>().effectColor = this.colorPink;
                likeTab.Find("Icon").GetComponent<UISprite>().color = this.colorPink;

                // Both pulldowns are hidden.
                this.sortPullDownObject.SetActive(false);
                this.likeSortPullDownObject.SetActive(false);

                // スクロールバー位置調整
                this.scrollPanel.transform.localPosition = new Vector3(scrollPanel.transform.localPosition.x, 83, scrollPanel.transform.localPosition.z);
                // Panel y 83, clip offset -83, with clip height 474.
                this.scrollPanel.GetComponent<UIPanel>().clipRange = new Vector4(scrollPanel.GetComponent<UIPanel>().clipRange.x, -129, scrollPanel.GetComponent<UIPanel>().clipRange.z, 474);
                this.scrollPanel.GetComponent<UIPanel>().clipOffset = new Vector2(scrollPanel.GetComponent<UIPanel>().clipOffset.x, -83);
                this.scrollPanel.GetComponent<UIScrollView>().ResetPosition();

                // コンテナの表示対象を切り替える
                this.reviewContainer.gameObject.SetActive(false);
                // Only the best story container is active.
                this.bestStoryContainer.gameObject.SetActive(true);
                this.likeContainer.gameObject.SetActive(false);

                StartCoroutine(FixTable(this.bestStoryContainer.GetComponent<UITable>()));
            }
            else if (nowSelectTab == TAB.LIKE)
            {
                // Like tab on the own page; the review and best story tabs go inactive.
                reviewTab.GetComponent<UISprite>().spriteName = "waku_off";
                reviewTab.Find("Icon").GetComponent<UISprite>().color = this.colorPink;
                reviewTab.Find("Label").GetComponent<UILabel>().color = this.colorPink;
                reviewTab.Find("Label").GetComponent<UILabel>().effectColor = this.colorPink;
                reviewTab.Find("Count").GetComponent<UILabel>().color = this.colorPink;
                reviewTab.Find("Count").GetComponent<UILabel>().effectColor = this.colorPink;

                bestStoryTab.GetComponent<UISprite>().spriteName = "waku_off";
                bestStoryTab.Find("Icon").GetComponent<UISprite>().color = this.colorPink;
                bestStoryTab.Find("Icon/Star").GetComponent<UISprite>().color = this.colorWhite;
                bestStoryTab.Find("Label").GetComponent<UILabel>().color = this.colorPink;
                bestStoryTab.Find("Label").GetComponent<UILabel>().effectColor = this.colorPink;

                // The like tab takes the active sprite and white colors.
                likeTab.GetComponent<UISprite>().spriteName = "waku_on";
                likeTab.Find("Label").GetComponent<UILabel>().color = this.colorWhite;
                likeTab.Find("Label").GetComponent<UILabel>().effectColor = this.colorWhite;
                likeTab.Find("Icon").GetComponent<UISprite>().color = this.colorWhite;

                this.sortPullDownObject.SetActive(false);
                // Only the like sort pulldown is visible on this tab.
                this.likeSortPullDownObject.SetActive(true);

                // スクロールバー位置調整
                this.scrollPanel.transform.localPosition = new Vector3(scrollPanel.transform.localPosition.x, 65, scrollPanel.transform.localPosition.z);
                // The like tab shares the review tab's panel position and clip values.
                this.scrollPanel.GetComponent<UIPanel>().clipRange = new Vector4(scrollPanel.GetComponent<UIPanel>().clipRange.x, -149, scrollPanel.GetComponent<UIPanel>().clipRange.z, 436);
                this.scrollPanel.GetComponent<UIPanel>().clipOffset = new Vector2(scrollPanel.GetComponent<UIPanel>().clipOffset.x, -65);
                this.scrollPanel.GetComponent<UIScrollView>().ResetPosition();

                // コンテナの表示対象を切り替える
                this.reviewContainer.gameObject.SetActive(false);
                // Only the like container is active.
                this.bestStoryContainer.gameObject.SetActive(false);
                this.likeContainer.gameObject.SetActive(true);

                // The like container gets the same FixTable pass as the others.
                StartCoroutine(FixTable(this.likeContainer.GetComponent<UITable>()));
            }
        }

        // リスナを受け付ける
        this.scrollPanel.GetComponent<UIScrollView>().dragEffect = UIScrollView.DragEffect.MomentumAndSpring;
        // Dragging returns with momentum and spring, and the scroll view is enabled again.
        this.scrollPanel.GetComponent<UIScrollView>().enabled = true;
    }

    /// <summary>
    /// ページャー生成
    /// </summary>
    /// <param name="maxPage">最大ページ数</param>
    /// <param name="tmpSelectTab">タブの種類</param>
    private void CreatePager(int maxPage, TAB tmpSelectTab)
    {
        // Builds the numbered buttons for the block containing the current page and points the
        // start, prev, next and end buttons at their targets.
        var startPage = 1; // ページ表示開始値

        // 最大スクロール数よりスクロールしている場合は開始値を指定区間ごとに補正
        if (this.nowPage[(int)tmpSelectTab] > PAGER_COUNT)
        {
            // The block start is the first page of the block holding the current page, e.g. page
            // 7: 5 * ((7 - 1) / 5) + 1 = 6, and page 11 gives 11.
            startPage = PAGER_COUNT * ((this.nowPage[(int)tmpSelectTab] - 1) / PAGER_COUNT) + 1; // ページャー開始番号の設定
        }

        // ページャー戻る・進むの色設定
        var maxStartPage = 0; // 最大ページが指定区間の時の開始値
        // maxStartPage is the first page of the last block, e.g. maxPage 12: 12 - (12 % 5 - 1) =
        // 11, and maxPage 10: 10 - 4 = 6.
        if (maxPage % PAGER_COUNT == 0) // 最大ページを最大スクロール数の余剰で判定
        {
            maxStartPage = maxPage - (PAGER_COUNT - 1);
        }
        else
        {
            // The remainder case, e.g. maxPage 7 gives 7 - (2 - 1) = 6.
            maxStartPage = maxPage - (maxPage % PAGER_COUNT - 1);
        }

        // With maxPage 12, page 3 enables forward only, page 11 back only and page 7 both; with 5
        // or fewer pages both directions are off.
        if (maxPage <= PAGER_COUNT) // 最大ページが指定数以下→戻る、進むは動かないのでグレー
        {
            this.SetGoBackPage(false , false, tmpSelectTab);
        }
        else if (this.nowPage[(int)tmpSelectTab] <= PAGER_COUNT) // 最大ページが指定数より多く、指定数より前であれば進むのみ
        {
            // The current page is in the first block, so only forward is enabled.
            this.SetGoBackPage(false , true, tmpSelectTab);
        }
        else if (this.nowPage[(int)tmpSelectTab] >= maxStartPage) // 現在ページが開始値より後なら戻るのみ
        {
            // The current page is in the last block, so only back is enabled.
            this.SetGoBackPage(true , false, tmpSelectTab);
        }
        else // 現在ページが開始値より前なら開始値以下に進むか、開始値と最大ページの間なら戻るのみ
        {
            // The current page sits in a middle block, so both directions are enabled.
            this.SetGoBackPage(true , true, tmpSelectTab);
        }
        
        // The counter holds the page number of the next grid child, starting at the block start.
        var overCutPage = startPage; // ページング外カウント用変数
        // Grid children are labelled in transform order from the block start; once maxPage is
        // passed the counter stops advancing, so every remaining child is hidden, e.g. start 11
        // and max 12 labels 11 and 12 and hides the rest.
        foreach (Transform pageObject in this.pageGrid[(int)tmpSelectTab])
        {
            // Stops after five numbered pages, e.g. start 6 stops once the counter passes 10.
            if (overCutPage > startPage + PAGER_COUNT -1) // ページャーは指定数までしか作らない
            {
                break;
            }

            // 最大ページ以下かつ指定数内のみ作成する
            if (overCutPage > maxPage)
            {
                // Pages beyond maxPage are hidden and the counter isn't advanced.
                pageObject.gameObject.SetActive(false);
                continue;
            }

            // Each visible button shows its page number and gets its own handler.
            pageObject.Find("Label").GetComponent<UILabel>().text = overCutPage.ToString();
            pageObject.gameObject.SetActive(true);
            this.SetPagerEvent(pageObject, overCutPage);
            overCutPage++;
        }

        // Start jumps to page 1.
        this.SetPagerEvent(this.pageStart[(int)tmpSelectTab], 1);
        // Prev goes to the last page of the previous block, e.g. 10 when the block starts at 11;
        // in the first block this is 0, but its collider is disabled there.
        this.SetPagerEvent(this.pagePrev[(int)tmpSelectTab], startPage -1);
        // Next goes to the first page of the following block, e.g. 16 from the block starting at
        // 11.
        this.SetPagerEvent(this.pageNext[(int)tmpSelectTab], startPage + PAGER_COUNT); // ページャー表示数分進める
        // End jumps to the last page.
        this.SetPagerEvent(this.pageEnd[(int)tmpSelectTab], maxPage);

        // ページャセット
        this.pageGrid[(int)tmpSelectTab].GetComponent<UIGrid>().Reposition();
        // The grid is repositioned first, then the enclosing table, so the table uses the grid's
        // new size.
        this.pageTable[(int)tmpSelectTab].GetComponent<UITable>().Reposition();
    }

    /// <summary>
    /// ページャーの戻る進むの色とコライダー判定を設定する
    /// </summary>
    /// <param name="backFlag">戻るフラグ</param>
    /// <param name="goFlag">進むフラグ</param>
    /// <param name="tmpSelectTab">使用タブ情報</param>
    private void SetGoBackPage(bool backFlag , bool goFlag, TAB tmpSelectTab)
        {
        // Both colors start as the parsed disabled color and become pink for enabled directions.
        var backPageColor = this.GetColor("#D3D3D3");
        var goPageColor = this.GetColor("#D3D3D3");

        if (backFlag)
        {
            backPageColor = this.colorPink;
        }

        if (goFlag)
        {
            goPageColor =  this.colorPink;
        }

        // Start and Prev share the back color, and Next and End the forward color.
        this.pageStart[(int)tmpSelectTab].GetComponent<UISprite>().color = backPageColor;
        this.pagePrev[(int)tmpSelectTab].GetComponent<UISprite>().color = backPageColor;
        this.pageNext[(int)tmpSelectTab].GetComponent<UISprite>().color = goPageColor;
        this.pageEnd[(int)tmpSelectTab].GetComponent<UISprite>().color = goPageColor;
        
        // The colliders follow the flags, so disabled buttons can't be tapped at all.
        this.pageStart[(int)tmpSelectTab].GetComponent<BoxCollider>().enabled = backFlag;
        this.pagePrev[(int)tmpSelectTab].GetComponent<BoxCollider>().enabled = backFlag;
        this.pageNext[(int)tmpSelectTab].GetComponent<BoxCollider>().enabled = goFlag;
        this.pageEnd[(int)tmpSelectTab].GetComponent<BoxCollider>().enabled = goFlag;
    }

    /// <summary>
    /// ページャイベント設定
    /// </summary>
    /// <param name="obj">ページャーイベントを張るオブジェクト</param>
    /// <param name="index">遷移先</param>
    private void SetPagerEvent(Transform obj, int index)
    {
        // 一旦すべて削除
        var click = obj.GetComponent<UIEventTrigger>();
        // Clearing first leaves exactly one handler per button even though CreatePager rewires
        // them on every reload.
        click.onClick.Clear();

        // ページャー設定
        var onTapPager = new EventDelegate(this, "OnTapPager");
        // The target page is bound as OnTapPager's single parameter.
        onTapPager.parameters[0].value = index;
        click.onClick.Add(onTapPager);
    }

    /// <summary>
    /// ページャー押下時
    /// </summary>
    /// <param name="index">選択ページ</param>
    private void OnTapPager(int index)
        {
        // Ignores taps while a reload started by an earlier tap is still running.
        if (isRoll) { return; } // 押下中は中断

        // Tapping the page already shown does nothing.
        if (index == nowPage[(int)nowSelectTab]) { return; } // ページ選択中は動かさない

        // isRoll is set before the reload and cleared by StartTask once the page is rebuilt.
        isRoll = true;

        // 現在のページ数を更新
        this.nowPage[(int)nowSelectTab] = index;
        // The new page number is stored before Restart, so the request asks for it.
        this.Restart();
        }

    /// <summary>
    /// 再開処理
    /// </summary>
    private void Restart()
    {
        // Only the review and like lists are destroyed; best story items are built once and kept.
        if (this.nowSelectTab == TAB.REVIEW)
        {
            // この時点で生成されているレビューリストを削除する
            this.DestroyReviewList();
        }
        // The like list is cleared only when the like tab is selected.
        if (this.nowSelectTab == TAB.LIKE)
        {
            // この時点で生成されているいいねリストを削除する
            this.DestroyLikeList();
        }        

        // The spring is stopped and the scroll position reset before the old content is replaced.
        this.scrollPanel.GetComponent<UIScrollView>().DisableSpring();
        this.scrollPanel.GetComponent<UIScrollView>().ResetPosition();
        // The DAO is reset before StartTask requests fresh data.
        StoryReviewUserPageDao.Reset();
        StartCoroutine(this.StartTask());
    }

    /// <summary>
    /// レビューリストを削除する
    /// </summary>
    private void DestroyReviewList()
        {
        // The container is activated during the sweep and deactivated afterwards; SetChangeTab
        // reactivates whichever container is selected.
        this.scrollPanel.GetComponent<UIPanel>().alpha = 0f; // Zオーダーで表示だと先出がちらつくのでアルファ値で制御する
        // The same container is deactivated again at the end of this method.
        this.reviewContainer.gameObject.SetActive(true);
        var table = this.reviewContainer.GetComponent<UITable>();

        // スクロールバー位置調整
        this.scrollPanel.transform.localPosition = new Vector3(scrollPanel.transform.localPosition.x, 0, scrollPanel.transform.localPosition.z);
        // Panel y and clip offset go to 0 here; SetChangeTab later sets the per-tab values again.
        this.scrollPanel.GetComponent<UIPanel>().clipOffset = Vector2.zero;
        this.scrollPanel.GetComponent<UIScrollView>().ResetPosition();

        // The pager is a child of the container, so it is skipped and reused by the rebuilt list.
        foreach (Transform tran in table.GetChildList())
        {
            // ページャは削除しない
            if (tran.gameObject == this.pager[(int)TAB.REVIEW].gameObject) { continue; }

            // Unity destroys objects only at the end of the frame, so each item is unparented
            // first to drop it from the table before the rebuild repositions it.
            tran.transform.parent = null;
            Destroy(tran.gameObject);
        }
        // The container stays inactive until SetChangeTab shows the selected one.
        this.reviewContainer.gameObject.SetActive(false);
    }

    /// <summary>
    /// いいねリストを削除する
    /// </summary>
    private void DestroyLikeList()
    {
        // Same sequence as DestroyReviewList, applied to the like container and its pager.
        this.scrollPanel.GetComponent<UIPanel>().alpha = 0f; // Zオーダーで表示だと先出がちらつくのでアルファ値で制御する
        this.likeContainer.gameObject.SetActive(true);
        var table = this.likeContainer.GetComponent<UITable>();

        // スクロールバー位置調整
        this.scrollPanel.transform.localPosition = new Vector3(scrollPanel.transform.localPosition.x, 0, scrollPanel.transform.localPosition.z);
        this.scrollPanel.GetComponent<UIPanel>().clipOffset = Vector2.zero;
        this.scrollPanel.GetComponent<UIScrollView>().ResetPosition();

        foreach (Transform tran in table.GetChildList())
        {
            // ページャは削除しない
            if (tran.gameObject == this.pager[(int)TAB.LIKE].gameObject) { continue; }

            tran.transform.parent = null;
            // Each item is unparented before Destroy, as in DestroyReviewList.
            Destroy(tran.gameObject);
        }
        // SetChangeTab shows the container again after the reload.
        this.likeContainer.gameObject.SetActive(false);
    }

    /// <summary>
    /// レビューボタン押下
    /// </summary>
    public void OnTapReviewTab()
    {
        // Switching tabs only changes which container is shown and how it is laid out; no request
        // is made.
        if (nowSelectTab == TAB.REVIEW) { return; }
        nowSelectTab = TAB.REVIEW;
        this.SetChangeTab();
    }

    /// <summary>
    /// 最高にハマったストーリーボタン押下
    /// </summary>
    public void OnTapBestStoryTab()
    {
        // Best story tab tap: same guard and layout switch, with no request.
        if (nowSelectTab == TAB.BEST_STORY) { return; }
        nowSelectTab = TAB.BEST_STORY;
        this.SetChangeTab();
    }

    /// <summary>
    /// いいねしてくれたユーザーボタン押下
    /// </summary>
    public void OnTapLikeTab()
    {
        // Like tab tap: same guard and layout switch, with no request.
        if (nowSelectTab == TAB.LIKE) { return; }
        nowSelectTab = TAB.LIKE;
        SetChangeTab();
    }

    /// <summary>
    /// アイコン整備押下
    /// </summary>
    /// <param name="mGstoryId">マスターストーリーID</param>
    public void OnTapStoryIcon(int mGstoryId)
    {
        // ストーリー詳細表示ポップアップ起動中は押下不可
        if (isStoryDetailOpen) { return; }
        // The flag is set before opening the popup and cleared only by the popup's close callback.
        isStoryDetailOpen = true;
        // The story detail prefab is loaded from Resources and opened through CommonPopupManager.
        var obj = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"),
            () =>
            {
                isStoryDetailOpen = false;
            });
        // The popup is filled with the story id bound when the item was built.
        obj.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(mGstoryId);
    }

    /// <summary>
    /// もっと読むボタン押下
    /// </summary>
    /// <param name="obj">オブジェクト</param>
    private void OnTapNext(GameObject obj)
    {
        // A maxLineCount of 0 lifts the line limit, so the full comment shows.
        obj.transform.Find("Info/ReviewComment").GetComponent<UILabel>().maxLineCount = 0; // フル行表示

        // The "Next" button is hidden once the comment is expanded.
        obj.transform.Find("Next").gameObject.SetActive(false); // 「もっと読む」ボタンを非表示
        // ResizeCollider runs before the branches below read the collider's new center and size.
        obj.transform.Find("Info/ReviewComment").GetComponent<UIWidget>().ResizeCollider();

        // Every branch refits the collider to x center 75 and width 450 and repositions the item,
        // then the container of the selected tab.
        if (nowSelectTab == TAB.REVIEW)
        {
            // コライダーの再計算をする
            var reviewCommentCenter = obj.transform.Find("Info/ReviewComment").GetComponent<BoxCollider>().center;
            var size = obj.transform.Find("Info/ReviewComment").GetComponent<BoxCollider>().size;
            obj.transform.Find("Info/ReviewComment").GetComponent<BoxCollider>().center = new Vector3(75, reviewCommentCenter.y, 0);
            obj.transform.Find("Info/ReviewComment").GetComponent<BoxCollider>().size = new Vector3(450, size.y, 0);

            // レビュー一覧再計算
            obj.GetComponent<UITable>().Reposition();
            this.reviewContainer.GetComponent<UITable>().Reposition();
        }
        else if (nowSelectTab == TAB.BEST_STORY)
        {
            // コライダーの再計算をする
            var reviewCommentCenter = obj.transform.Find("Info/ReviewComment").GetComponent<BoxCollider>().center;
            var size = obj.transform.Find("Info/ReviewComment").GetComponent<BoxCollider>().size;
            obj.transform.Find("Info/ReviewComment").GetComponent<BoxCollider>().center = new Vector3(75, reviewCommentCenter.y, 0);
            obj.transform.Find("Info/ReviewComment").GetComponent<BoxCollider>().size = new Vector3(450, size.y, 0);

            // レビュー一覧再計算
            obj.GetComponent<UITable>().Reposition();
            this.bestStoryContainer.GetComponent<UITable>().Reposition();
        }
        else
        {
            // コライダーの再計算をする
            var reviewCommentCenter = obj.transform.Find("Info/ReviewComment").GetComponent<BoxCollider>().center;
            var size = obj.transform.Find("Info/ReviewComment").GetComponent<BoxCollider>().size;
            obj.transform.Find("Info/ReviewComment").GetComponent<BoxCollider>().center = new Vector3(75, reviewCommentCenter.y, 0);
            obj.transform.Find("Info/ReviewComment").GetComponent<BoxCollider>().size = new Vector3(450, size.y, 0);

            // レビュー一覧再計算
            obj.GetComponent<UITable>().Reposition();
            this.likeContainer.GetComponent<UITable>().Reposition();
        }
    }

    /// <summary>
    /// いいね押下
    /// </summary>
    /// <param name="obj">オブジェクト</param>
    /// <param name="dto">レビュー情報</param>
    private void OnTapLike(GameObject obj, StoryReviewUserPageReviewDto dto)
    {
        // The like state is toggled only after SetLikeTask's request finishes, e.g. flag 1 with
        // count 5 becomes flag 0 with count 4.
        StartCoroutine(this.SetLikeTask(obj, dto.UStoryReviewId, () =>
        {
            // いいね数加算・減算
            if (dto.LikeFlag == FLAG_ON)
            {
                // Unliking: the flag goes off and the count drops by one.
                dto.LikeFlag = FLAG_OFF;
                dto.LikeCount--;
            }
            else
            {
                dto.LikeFlag = FLAG_ON;
                dto.LikeCount++;
            }

            var likeObject = obj.transform.Find("ButtonPanel/LikeButton").gameObject;
            // The item's count label and button color are refreshed from the DTO that was just
            // changed.
            obj.transform.Find("Info/LikeCount").GetComponent<UILabel>().text = Convert.ToString(dto.LikeCount);
            ChangeLike(likeObject, dto.LikeFlag);
        }));
    }

    /// <summary>
    /// ネタバレボタン押下
    /// </summary>
    /// <param name="obj">オブジェクト</param>
    private void OnTapSpoil(GameObject obj)
    {
        // The cover is removed and the title, comment and "Next" are shown; the like button comes
        // back except on the best story tab.
        obj.transform.Find("Info/Spoil").gameObject.SetActive(false);
        obj.transform.Find("Info/ReviewTitle").gameObject.SetActive(true);
        obj.transform.Find("Info/ReviewComment").gameObject.SetActive(true);
        // "Next" becomes visible here without the height check CreateReview uses.
        obj.transform.Find("Next").gameObject.SetActive(true);
        // The like button is restored on the review and like tabs.
        if (nowSelectTab != TAB.BEST_STORY)
        {
            obj.transform.Find("ButtonPanel/LikeButton").gameObject.SetActive(true);
        }

        // 強制的にレイアウト更新
        obj.GetComponent<UITable>().Reposition();
        // The item is repositioned and then the selected tab's container, so the revealed content
        // pushes later items down.
        if (nowSelectTab == TAB.REVIEW)
        {
            this.reviewContainer.GetComponent<UITable>().Reposition();
        }
        else if (nowSelectTab == TAB.BEST_STORY)
        {
            this.bestStoryContainer.GetComponent<UITable>().Reposition();
        }
        else
        {
            this.likeContainer.GetComponent<UITable>().Reposition();
        }
    }

    /// <summary>
    /// ソートプルダウン変更時
    /// </summary>
    public void OnChangePullDown()
    {
        // インスペクター上でのソートデフォルト値設定時の起動回避
        onChangePullDownCallCount++;
        // The first call (count 1) returns; from the second call on, the selection is handled.
        if (onChangePullDownCallCount < FLAG_ON + 1)
        {
            return; // リスポーン回避処理
        }

        // 再定義時に２度呼び出されるため空デフォルト値も回避する
        if (UIPopupList.current.value == string.Empty)
        {
            // An empty selection is ignored.
            return;
        }

        // 選択値の情報をDBに設定し、データをリロードする
        if (UIPopupList.current.value == Message.StoryReviewUserPagePulldownReviewNew)
        {
            // The value is compared against the same Message labels the list was filled with; an
            // unmatched value keeps the previous sort.
            nowSortType = SORT_TYPE.EDIT_NEW;
        }
        else if (UIPopupList.current.value == Message.StoryReviewUserPagePulldownReviewOld)
        {
            nowSortType = SORT_TYPE.EDIT_OLD;
        }
        else if (UIPopupList.current.value == Message.StoryReviewUserPagePulldownLikeLarge)
        {
            nowSortType = SORT_TYPE.LIKE;
        }
        else if (UIPopupList.current.value == Message.StoryReviewUserPagePulldownPrivate)
        {
            nowSortType = SORT_TYPE.PRIVATE;
        }

        // A new sort starts again from review page 1 before reloading.
        this.nowPage[(int)TAB.REVIEW] = 1; // リスポーン時はページ情報を最初にリセットする
        this.Restart();
    }

    /// <summary>
    /// いいねをしてくれたユーザプルダウン変更時
    /// </summary>
    public void OnChangeLikePullDown()
    {
        // インスペクター上でのソートデフォルト値設定時の起動回避
        onChangeLikePullDownCallCount++;
        // Same call-count guard as OnChangePullDown, using its own counter.
        if (onChangeLikePullDownCallCount < FLAG_ON + 1)
        {
            return; // リスポーン回避処理
        }

        // 再定義時に２度呼び出されるため空デフォルト値も回避する
        if (UIPopupList.current.value == string.Empty)
        {
            return;
        }

        // 選択値の情報をDBに設定し、データをリロードする
        if (UIPopupList.current.value == Message.StoryReviewUserPagePulldownLikeNew)
        {
            this.nowLikeSortType = LIKE_SORT_TYPE.LIKE_NEW;
        }
        else if (UIPopupList.current.value == Message.StoryReviewUserPagePulldownLikeOld)
        {
            this.nowLikeSortType = LIKE_SORT_TYPE.LIKE_OLD;
        }

        // A new like sort starts from like page 1 before reloading.
        this.nowPage[(int)TAB.LIKE] = 1; // リスポーン時はページ情報を最初にリセットする
        Restart();
    }

    /// <summary>
    /// プロフィール編集ボタン押下
    /// </summary>
    /// <param name="Flag">切り替えフラグ</param>
    public void OnProfileEditButton(bool Flag = false)
    {
        // Opens the profile editor with the DAO's current introduction, privacy flag and image id;
        // its close callback raises the reload flags and calls Restart.
        var obj = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/ProfileEditPopup"),
            () =>
            {
                // Raising this makes the next request ask for user info again.
                userInfoGetFlag = FLAG_ON; // ユーザ情報再読み込みフラグ上げる
                isReturnEditPopup = true; // プロフィール編集ポップアップからの戻りを通知（アイコンの初期位置に戻る挙動を回避するために使用）
                this.Restart();
            });
        // Flag is passed straight through; it defaults to false.
        obj.GetComponent<ProfileEditPopup>().ShowPopup(
            StoryReviewUserPageDao.Introduction,
            StoryReviewUserPageDao.PrivateFlag,
            StoryReviewUserPageDao.MProfileImageId,
            Flag,
            null);
    }

    /// <summary>
    /// アイコン編集ボタン押下
    /// </summary>
    public void OnTapIconButton()
    {
        // プロフィール編集ポップアップをアイコン選択モードで起動する
        selectIconFlag = true;

        // Opens the same editor as OnProfileEditButton, but passes selectIconFlag, which is true
        // here.
        var obj = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/ProfileEditPopup"),
            () =>
            {
                userInfoGetFlag = FLAG_ON; // ユーザ情報再読み込みフラグ上げる
                isReturnEditPopup = true; // プロフィール編集ポップアップからの戻りを通知（アイコンの初期位置に戻る挙動を回避するために使用）
                this.Restart();
            });
        // Same reload-on-close behavior as OnProfileEditButton.
        obj.GetComponent<ProfileEditPopup>().ShowPopup(
            StoryReviewUserPageDao.Introduction,
            StoryReviewUserPageDao.PrivateFlag,
            StoryReviewUserPageDao.MProfileImageId,
            selectIconFlag,
            null);
    }

    /// <summary>
    /// 閉じるボタン押下
    /// </summary>
    public void OnCloseButton()
        {
        // メッセージウィンドウが重なるため先にプルダウンリストを閉じる
        this.sortPullDownObject.SetActive(false); 
        // The pulldown and the scroll root are deactivated before the popup is closed.
        this.scrollPanelRoot.gameObject.SetActive(false); 

        // This closes through CommonPopupManager.
        CommonPopupManager.ClosePopup();
    }
    #endregion
}
