/*
 * Shows a slide-up panel listing reader reviews for one story. Reviews are fetched a page at a
 * time and sorted by newest or by most liked. OnTapReviewList pushes the story id and runs
 * StartTask, which asks StoryReviewListDao for the page. SetLayout then fills the header, builds
 * one cloned row per review through CreateReview and SetButtonEvent, and draws a five-slot pager.
 * Tab, pager and popup-return handlers all go through Restart, which clears the rows with
 * DestroyList and reruns StartTask; isRoll blocks further tab or pager taps until that run
 * finishes. Dragging down from the header moves the panel, and releasing it either slides it back
 * open or closes it.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Spo感想一覧
/// </summary>
public class StoryReviewPanel : MonoBehaviour
{
    //オブジェクト格納
    private GameObject storyReviewPanel;
    /// <summary>
    /// Child transforms below are looked up once in Awake by fixed hierarchy paths; renaming a
    /// child in the prefab makes the matching Find return null.
    /// </summary>
    private Transform header;
    private Transform scrollPanel;
    private Transform tab;
    private Transform newTab;
    private Transform likeTab;       //投稿順・お気に入り順タブ
    /// <summary>
    /// Parent of every review row clone and of the fixed Z_ReviewEdit, Z_Pager and NoDataLabel
    /// children, which DestroyList keeps.
    /// </summary>
    private UITable reviewTable;     //感想テーブル
    /// <summary>
    /// Template row: CreateReview clones it for every review and never shows it directly.
    /// </summary>
    private GameObject reviewBase;   //感想リストのベース
    private Transform reviewEdit;    //新規・編集用ベース
    private Transform pager;         //ページャー
    private Transform pageTable;     //ページャーテーブル
    private Transform pageGrid;      //ページャーグリッド
    private Transform pageStart;     //前ページへ戻るページ指定
    private Transform pagePrev;      //前ページへ戻る5毎
    private Transform pageEnd;       //次ページへ進むページ指定
    private Transform pageNext;      //次ページへ進む5毎
    private Transform noDataLabel;   //データ無し表示用

    private int gstoryId;                //読み取ったストーリーを判断するID
    /// <summary>
    /// Used as a stack: OnTapReviewList pushes, ReviewListClose pops the top, and OnTapProfile
    /// reads the top back to restore gstoryId after its popup closes.
    /// </summary>
    private List<int> gstoryIdList = new List<int>();    //詳細ページを開けた時に
    /// <summary>
    /// Set by OnTapReviewList so the next StartTask plays the slide-in tween; cleared there, so
    /// Restart-driven reloads do not animate.
    /// </summary>
    private bool firstFlag;                              //Panelを最初に開けた判断用
    /// <summary>
    /// One-based page sent to the server and used by CreatePager; reset to 1 on tab change and on
    /// close.
    /// </summary>
    private int nowPage;                                 //現在のページ番号
    /// <summary>
    /// Set when returning from the user page popup so StartTask snaps the panel back to the origin.
    /// </summary>
    private bool backFlag;                               //ユーザー詳細から戻ってきたことを判断するため
    /// <summary>
    /// Busy flag set by tab and pager taps and cleared at the end of StartTask; while it is true,
    /// OnTapNewTab, OnTapLikeTab and OnTapPager ignore taps.
    /// </summary>
    private bool isRoll;                                 //画面遷移時の処理フラグ

    private Vector2 _tapStartPosition;                   //タップ開始位置
    private Vector2 _tapNowPosition;                     //現在のタップ位置
    private bool isDrag;                                 //ドラッグ中フラグ

    /// <summary>
    /// Multiplier from screen pixels to panel units, computed in Awake as 854 divided by the screen
    /// height.
    /// </summary>
    private float mScreenRate = 1;                       // スマホ画面を引きで見てるときの現在比率

    public enum MAIN_TAB
    {
        NEW,
        LIKE
    }
    /// <summary>
    /// Holds a MAIN_TAB value cast to int (NEW is 0, LIKE is 1); it is sent as sort_type and drives
    /// the tab colouring.
    /// </summary>
    private int NOW_TAB;                                   //現在開いているタブ

    private const int FLAG_OFF = 0;
    private const int FLAG_ON = 1;
    private const int PAGE_DEFAULT = 1;                    //カウントスタートページ
    /// <summary>
    /// Number of page buttons in one pager group; CreatePager groups pages 1-5, 6-10 and so on.
    /// </summary>
    private const int PAGER_COUNT = 5;                     //ページャー最大数
    /// <summary>
    /// Line limit applied to each review comment until its Next button is tapped.
    /// </summary>
    private const int DEFAULT_COMMENT_LINE = 13;           //デフォルトのコメント表示数（高さ482）
    /// <summary>
    /// Comment label height above which CreateReview shows the Next button.
    /// </summary>
    private const int DEFAULT_COMMENT_SIZE = 482;          //デフォルトのコメント表示サイズ(高さ482)

    private Color colorPink;
    private Color colorGray;
    private Color colorWhite;
    private Color colorLightGray;

    /// <summary>
    /// 初期化
    /// </summary>
    private void Awake()
    {
        // The panel starts hidden; ReviewListOpen activates it when a list is first opened.
        storyReviewPanel = transform.Find("StoryReviewPanel").gameObject;
        storyReviewPanel.SetActive(false);
        header = storyReviewPanel.transform.Find("Header");
        scrollPanel = storyReviewPanel.transform.Find("ScrollPanel");

        tab = storyReviewPanel.transform.Find("Tab");
        newTab = tab.Find("NewTab");
        likeTab = tab.Find("LikeTab");

        reviewTable = scrollPanel.Find("ReviewTable").GetComponent<UITable>();
        reviewBase = scrollPanel.Find("ReviewBase").gameObject;
        reviewEdit = reviewTable.transform.Find("Z_ReviewEdit");

        pager = reviewTable.transform.Find("Z_Pager");
        pageTable = pager.transform.Find("PageTable");
        pageGrid = pageTable.Find("PageGrid");
        pageStart = pageTable.Find("PageBack/Start");
        pagePrev = pageTable.Find("PageBack/Prev");
        pageEnd = pageTable.Find("PageGo/End");
        pageNext = pageTable.Find("PageGo/Next");

        noDataLabel = reviewTable.transform.Find("NoDataLabel");

        //イベント
        UIButton closeButton = storyReviewPanel.transform.Find("Header/CloseButton").GetComponent<UIButton>();
        // EventDelegate finds the handler by its method name string, so renaming
        // OnTapCloseReviewList or OnPressHeader requires updating these strings.
        EventDelegate closeReviewDelegate = new EventDelegate(this, "OnTapCloseReviewList");
        closeButton.onClick.Add(closeReviewDelegate);

        UIEventTrigger trigger = header.GetComponent<UIEventTrigger>();
        EventDelegate pressDelegate = new EventDelegate(this, "OnPressHeader");
        trigger.onPress.Add(pressDelegate);

        // Defaults: page 1 of the like-ordered tab. These values hold until a tab or pager tap
        // changes them.
        nowPage = PAGE_DEFAULT;
        NOW_TAB = (int)MAIN_TAB.LIKE;

        this.colorPink = PortalConfig.COLOR_PINK;
        this.colorGray = PortalConfig.COLOR_GRAY;
        this.colorWhite = PortalConfig.COLOR_WHITE;
        // Light gray (211/255, about 0.83 per channel), used by SetGoBackPage for pager arrows
        // that cannot be used.
        this.colorLightGray = new Color(211.0f / 255.0f, 211.0f / 255.0f, 211.0f / 255.0f);

        // Tab buttons are wired only once here, unlike the review and pager buttons, which are
        // rewired on every layout.
        SetChangeTabEvent();

        // 画面の高さに対する比率
        mScreenRate = 854f / Screen.height;

        // レイヤーの変更
        this.storyReviewPanel.layer = LayerMask.NameToLayer("Popup");
        // Both the panel and its scroll area are moved to the Popup layer.
        this.scrollPanel.gameObject.layer = LayerMask.NameToLayer("Popup");
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    private void Update()
    {
        // isDrag is set by pressing the header and cleared when the touch ends, so dragClosePanel
        // polls touch input every frame only during a drag.
        if (isDrag)
        {
            dragClosePanel();
        }
    }

    /// <summary>
    /// 一覧を開く場合
    /// </summary>
    /// <param name="id"></param>
    public void OnTapReviewList(int id)
    {
        // Each open pushes a new entry onto the id stack; ReviewListClose pops one, so opens and
        // closes must stay paired.
        gstoryId = id;
        gstoryIdList.Add(gstoryId);
        firstFlag = true;
        StartCoroutine(StartTask());
    }

    /// <summary>
    /// 一覧を閉じる場合
    /// </summary>
    public void OnTapCloseReviewList()
    {
        // The close tween also clears rows, resets the page and pops the id stack once it
        // finishes.
        StartCoroutine(ReviewListClose());
    }

    /// <summary>
    /// 表示に必要な情報取得と表示用Objを作成
    /// </summary>
    /// <returns></returns>
    private IEnumerator StartTask()
    {
        //前に表示したデータを保持しないように
        StoryReviewListDao.Reset();

        //UI関係の設定
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        // Request keys: story id, sort order (NOW_TAB as 0 or 1) and the one-based page.
        sendDic.Add("m_gstory_id", gstoryId);
        sendDic.Add("sort_type", NOW_TAB);
        sendDic.Add("page", nowPage);
        // Waits for the DAO request. The callback handed to it sets the panel alpha to 0, and the
        // next line sets it back to 1 after the wait.
        yield return StartCoroutine(StoryReviewListDao.Using(sendDic, () => { storyReviewPanel.GetComponent<UIPanel>().alpha = 0; }));
        storyReviewPanel.GetComponent<UIPanel>().alpha = 1;

        // Only the first load after OnTapReviewList slides the panel in; reloads from Restart keep
        // its current position.
        if (firstFlag)//初回起動のみ
        {
            StartCoroutine(ReviewListOpen());
            firstFlag = false;
        }

        //ユーザー詳細に行ってみてから戻ってきた場合は表示場所を指定
        if (backFlag)
        {
            // The user page flow hides the panel, which may have been moved by a drag, so it is
            // placed back at the origin.
            storyReviewPanel.transform.localPosition = Vector3.zero;
            backFlag = false;
        }

        SetLayout();

        yield return new WaitForSeconds(0.1f);
        reviewTable.Reposition();
        scrollPanel.GetComponent<UIScrollView>().ResetPosition();
        scrollPanel.GetComponent<UIPanel>().alpha = 1;
        // Clearing isRoll here re-enables tab and pager taps only after the new page is fully
        // built.
        isRoll = false;
    }

    /// <summary>
    /// Layout情報で表示
    /// </summary>
    private void SetLayout()
    {
        // Master data for the story. When it is missing, the panel is hidden and an error popup is
        // shown, and the method goes on to the remaining steps.
        MGstoryDto mStoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);

        if (mStoryDto == null)
        {
            storyReviewPanel.SetActive(false);
            MessagePopup.Format format = new MessagePopup.Format();
            format.SetButton(Message.OK, () => { CommonPopupManager.ClosePopup(); });
            CommonPopupManager.ShowSmallPopupMessage(Message.DataFileFailed, null, 20, format, false, false, "[0e1438]");
        }
        else
        {
            //ヘッダーデータ入力
            header.Find("StoryLabel").GetComponent<UILabel>().text = mStoryDto.Name;
            // Title name comes from a second master lookup keyed by the story's TitleId.
            header.Find("TitleLabel").GetComponent<UILabel>().text = MasterDao.MTitleDao.GetDto(mStoryDto.TitleId).Name;
            //画像取得
            StartCoroutine(CommonWebRequest.Texture(mStoryDto.ImgUrl, (Texture2D texture) =>
            {
                header.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
            }));
        }

        // Recolours the tabs for the current NOW_TAB on every load.
        SetChangeTab(NOW_TAB);

        // Both stay 0 when the user has no own review; a clearFlag of 0 greys out the write
        // button.
        int reportStatus = 0;
        int clearFlag = 0;

        //自分の感想があれば
        var ownReview = StoryReviewListDao.OwnReviewDic;
        if (ownReview != null)
        {
            // Values in the own-review dictionary are converted with Convert.ToInt32, so numeric
            // strings or boxed numbers are both accepted.
            reportStatus = Convert.ToInt32(ownReview["report_status"]);
            clearFlag = Convert.ToInt32(ownReview["story_clear_flag"]);
        }

        //感想を書くボタン
        EventDelegate reviewEditDelegate = new EventDelegate(this, "OnTapReview");
        // The delegate passes the story id to OnTapReview through its first parameter.
        reviewEditDelegate.parameters[0].value = gstoryId;

        Transform reviewEditButton = header.transform.Find("ReviewButton");
        UIEventTrigger reviewButtonTrigger = reviewEditButton.GetComponent<UIEventTrigger>();
        // SetLayout runs on every reload, so existing click handlers are cleared first to avoid
        // stacking one extra handler per reload.
        reviewButtonTrigger.onClick.Clear();

        Transform reviewEditButton2 = reviewEdit.transform.Find("ReviewButton");
        reviewEditButton2.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewWrite;
        UIEventTrigger reviewEditButtonTrigger2 = reviewEditButton2.GetComponent<UIEventTrigger>();
        reviewEditButtonTrigger2.onClick.Clear();
        //２＝判定が出た場合はボタンを着色
        if (reportStatus == 2 || clearFlag == 0)
        {
            header.transform.Find("ReviewButton").GetComponent<UISprite>().color = colorGray;
            reviewEdit.transform.Find("ReviewButton").GetComponent<UISprite>().color = colorGray;
        }
        else
        {
            reviewButtonTrigger.onClick.Add(reviewEditDelegate);
            reviewEditButtonTrigger2.onClick.Add(reviewEditDelegate);
            header.transform.Find("ReviewButton").GetComponent<UISprite>().color = colorPink;
            reviewEdit.transform.Find("ReviewButton").GetComponent<UISprite>().color = colorPink;
        }
        header.transform.Find("Note").GetComponent<UILabel>().text = Message.StoryReviewLisNoteTop;
        reviewEdit.transform.Find("Note").GetComponent<UILabel>().text = Message.StoryReviewListNoteBottom;

        //リスト表示
        IList<StoryReviewListDto> reviewList = new List<StoryReviewListDto>();
        // The DAO list was reset at the start of StartTask, so this holds only the page just
        // fetched.
        reviewList = StoryReviewListDao.ReviewList;
        //感想がない場合の表示
        if (reviewList.Count <= 0)
        {
            noDataLabel.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewListNoReview;
            noDataLabel.gameObject.SetActive(true);
            pager.gameObject.SetActive(false);
            // With no reviews the pager is hidden and the method returns early; StartTask still
            // repositions the table afterwards.
            return;
        }
        noDataLabel.gameObject.SetActive(false);
        var index = 0;
        foreach (var review in reviewList)
        {
            // index becomes the row's object name, so the rows follow the order in which the
            // server returned them.
            CreateReview(index, review);
            index++;
        }
        pager.gameObject.SetActive(true);
        // MaxPage comes from the same response as ReviewList.
        CreatePager(StoryReviewListDao.MaxPage);
        // Message.NowPage is formatted with the current page and the page total.
        pager.Find("NowPage").GetComponent<UILabel>().text = string.Format(Message.NowPage, nowPage.ToString(), StoryReviewListDao.MaxPage.ToString());

        reviewTable.Reposition();
    }

    /// <summary>
    /// 投稿・編集画面を開く
    /// </summary>
    /// <param name="gstoryId">gstory_id</param>
    private void OnTapReview(int gstoryId)
    {
        //一旦非表示に
        storyReviewPanel.SetActive(false);
        // The panel is hidden while the edit popup is up; closing the popup shows the panel again
        // and reloads it so a new or edited review appears.
        GameObject obj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryReview/StoryReviewEditPopup"),
        () =>
        {
            storyReviewPanel.SetActive(true);
            Restart();
        });

        obj.GetComponent<StoryReviewEditPopup>().ShowPopup(gstoryId);
    }

    /// <summary>
    /// レビューリストの作成
    /// </summary>
    /// <param name="index"></param>
    /// <param name="dto"></param>
    private void CreateReview(int index, StoryReviewListDto dto)
    {
        if (dto == null)
        {
            return;
        }
        GameObject obj = Instantiate(reviewBase, reviewTable.transform);
        // Zero-padded names such as 003 and 012 keep numeric order when compared as text.
        obj.name = index.ToString("D3");
        Transform info = obj.transform.Find("Info");
        Transform review = obj.transform.Find("Review");
        Transform buttons = obj.transform.Find("Buttons");
        Transform attntion = obj.transform.Find("Attention");
        GameObject reviewComment = review.Find("ReviewComment").gameObject;
        GameObject pickUp = review.transform.Find("PickUpBatch").gameObject;

        attntion.gameObject.SetActive(false);
        pickUp.SetActive(false);

        //Info入力
        info.Find("Name").GetComponent<UILabel>().text = dto.Nickname;
        // Shows the like label followed by the count.
        info.Find("LikeCount").GetComponent<UILabel>().text = string.Format(Message.Like + " {0}", Convert.ToString(dto.LikeCount));
        info.Find("Date").GetComponent<UILabel>().text = dto.EditDate;

        //一文字3Px単位で移動させる
        int aiteNumber = 1;
        // The icon shifts left by 8 units per digit count of the like count, as Log10 rounded
        // down. Examples: 0 likes keeps aiteNumber 1 (shift 8), since Log10(0) is negative
        // infinity; 5 gives 0 (no shift); 12 gives 1 (shift 8); 150 gives 2 (shift 16).
        if (dto.LikeCount > 0)//ここで0だとInfinityエラーのため
        {
            aiteNumber = (int)Mathf.Log10(dto.LikeCount);
        }

        // The offset is applied to the position copied from reviewBase, so each clone is shifted
        // only once.
        info.Find("LikeIcon").transform.localPosition = new Vector3(info.Find("LikeIcon").transform.localPosition.x - (8 * aiteNumber), info.Find("LikeIcon").transform.localPosition.y, info.Find("LikeIcon").transform.localPosition.z);

        // An empty string means no profile image; it also stays empty when the profile image DAO
        // is null.
        var profileImage = "";
        if (MasterDao.MProfileImageDao != null)
        {
            profileImage = MasterDao.MProfileImageDao.GetProfileImage(dto.ImageId);
        }
        //プロフィール画像がある場合はAPIよりもらってくる
        if (profileImage != "")
        {
            // The icon is shown only once the texture callback runs, while NoImage is hidden at
            // once, so the slot is blank until the download completes.
            StartCoroutine(CommonWebRequest.Texture(profileImage, (Texture2D texture) =>
            {
                info.Find("Icon").gameObject.SetActive(true);
                info.Find("Icon").GetComponent<UITexture>().mainTexture = texture;
            }));
            info.Find("NoImage").gameObject.SetActive(false);
        }
        else
        {
            info.Find("NoImage").gameObject.SetActive(true);
        }

        //星評価
        SetReviewPanel(info, dto.RatingNumber);

        //コメント
        info.Find("ReviewTitle").GetComponent<UILabel>().text = dto.ReviewTitle;
        reviewComment.GetComponent<UILabel>().text = dto.Comment;

        //文字数が上限を超えた場合は次へパネルを表示
        float size = reviewComment.GetComponent<UIWidget>().localSize.y;
        reviewComment.GetComponent<UILabel>().maxLineCount = DEFAULT_COMMENT_LINE;
        if (size > DEFAULT_COMMENT_SIZE)
        {
            buttons.Find("Next").GetComponent<UILabel>().text = Message.StoryReviewReadNext;
            buttons.Find("Next").gameObject.SetActive(true);
        }

        //ネタバレもしくは判定が出ていたらTextで表示
        if (dto.SpoilFlag == 1 || dto.ReportStatus == 2)
        {
            attntion.gameObject.SetActive(true);
            if (dto.ReportStatus == 2)
            {
                GameObject judge = attntion.Find("Judge").gameObject;
                judge.SetActive(true);
                judge.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewJudgeMessage;
            }
            else
            {
                GameObject spoil = attntion.Find("Spoil").gameObject;
                spoil.SetActive(true);
                spoil.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewSpoilMessage;

            }
            info.Find("ReviewTitle").gameObject.SetActive(false);
            review.gameObject.SetActive(false);
            buttons.gameObject.SetActive(false);
        }

        //ボタン機能の実装
        GameObject like = buttons.transform.Find("Like").gameObject;
        like.transform.Find("Label").GetComponent<UILabel>().text = Message.Like;
        ChangeLike(like, dto.LikeFlag);
        GameObject report = buttons.transform.Find("Report").gameObject;
        report.GetComponent<UILabel>().text = Message.StoryReviewReport;
        // The collider is re-enabled explicitly, then disabled again below if this user already
        // reported the review, which blocks a second report tap.
        report.GetComponent<BoxCollider>().enabled = true;
        //報告している場合
        if (dto.ReportFlag == 1)
        {
            report.GetComponent<UILabel>().text = Message.StoryReviewReported;
            report.GetComponent<BoxCollider>().enabled = false;
        }
        if (dto.PickUpFlag == 1)
        {
            pickUp.SetActive(true);
        }

        // Handlers capture this row object and its dto, so later like toggles update the same dto
        // instance.
        SetButtonEvent(obj, dto);

        // Rows' own tables are repositioned after visibility changes so hidden parts take no
        // space.
        obj.GetComponent<UITable>().Reposition();
        obj.SetActive(true);
    }

    /// <summary>
    /// Rviewの各種ボタンのイベント
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="dto"></param>
    private void SetButtonEvent(GameObject obj, StoryReviewListDto dto)
    {
        //プロフィールアイコンのイベント
        if(dto.ProfilePrivateFlag == 0)
        {
            EventDelegate profileDelegate = new EventDelegate(this, "OnTapProfile");
            // The popup receives the review id, not a user id.
            profileDelegate.parameters[0].value = dto.ReviewId;

            UIButton Iconbutton = obj.transform.Find("Info/Icon").GetComponent<UIButton>();
            UIButton Namebutton = obj.transform.Find("Info/Name").GetComponent<UIButton>();

            Iconbutton.onClick.Add(profileDelegate);
            Namebutton.onClick.Add(profileDelegate);
        }

        //[Button] Next
        UIButton nextButton = obj.transform.Find("Buttons/Next").GetComponent<UIButton>();
        EventDelegate nextDelegate = new EventDelegate(this, "OnTapNext");
        // Next and Like handlers take the row GameObject so they can edit that row in place.
        nextDelegate.parameters[0].value = obj;
        nextButton.onClick.Add(nextDelegate);

        //[Button] Report
        UIButton reportButton = obj.transform.Find("Buttons/Report").GetComponent<UIButton>();
        EventDelegate reportDelegate = new EventDelegate(this, "OnTapReport");
        reportDelegate.parameters[0].value = dto.ReviewId;
        // The report popup receives the nickname and comment to show alongside the id.
        reportDelegate.parameters[1].value = dto.Nickname;
        reportDelegate.parameters[2].value = dto.Comment;
        reportButton.onClick.Add(reportDelegate);

        //[Tab]Like
        UIEventTrigger likeTrigger = obj.transform.Find("Buttons/Like").GetComponent<UIEventTrigger>();
        // Like uses a UIEventTrigger rather than a UIButton, matching the Like object's
        // components.
        EventDelegate likeDelegate = new EventDelegate(this, "OnTapLike");
        likeDelegate.parameters[0].value = obj;
        likeDelegate.parameters[1].value = dto;
        likeTrigger.onClick.Add(likeDelegate);

        //[Button] Spoil
        UIButton spoilButton = obj.transform.Find("Attention/Spoil").GetComponent<UIButton>();
        EventDelegate spoilDelegate = new EventDelegate(this, "OnTapSpoil");
        spoilDelegate.parameters[0].value = obj;
        spoilDelegate.parameters[1].value = dto;
        spoilButton.onClick.Add(spoilDelegate);
    }

    /// <summary>
    /// プロフィール画像推下
    /// </summary>
    /// <param name="reviewId"></param>
    private void OnTapProfile(int reviewId)
    {
        //一旦非表示に
        DestroyList();
        // Rows are destroyed before the user page popup opens, so the return path must rebuild
        // them through Restart.
        storyReviewPanel.SetActive(false);

        // Captures the stack depth at tap time; on return, the entry at that depth restores
        // gstoryId even if another id was set meanwhile.
        int listNo = gstoryIdList.Count;

        GameObject obj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryReview/StoryReviewUserPagePopup"),
        () =>
        {
            storyReviewPanel.SetActive(true);
            //戻るを押すと、senario_idが何故かList内で増えてしまうので戻す
            if (gstoryId != gstoryIdList[listNo - 1])
            {
                gstoryId = gstoryIdList[listNo - 1];
            }
            // backFlag makes the next StartTask snap the panel to the origin.
            backFlag = true;
            Restart();
        });

        obj.GetComponent<StoryReviewUserPagePopup>().ShowPopup(reviewId);
    }

    /// <summary>
    /// ネタバレ情報を表示する
    /// </summary>
    /// <param name="obj"></param>
    private void OnTapSpoil(GameObject obj, StoryReviewListDto dto)
    {
        // Reveals the content hidden for spoiler or report status 2, then relayouts the row and
        // then the table, in that order.
        obj.transform.Find("Attention").gameObject.SetActive(false);
        obj.transform.Find("Info/ReviewTitle").gameObject.SetActive(true);
        obj.transform.Find("Review").gameObject.SetActive(true);
        obj.transform.Find("Buttons").gameObject.SetActive(true);
        obj.GetComponent<UITable>().Reposition();
        reviewTable.Reposition();

    }

    /// <summary>
    /// Nextボタンで文字のサイズを無制限にする
    /// </summary>
    private void OnTapNext(GameObject obj)
    {
        // A maxLineCount of 0 removes the line limit so the whole comment shows. The Next button
        // is hidden since it has no further use.
        obj.transform.Find("Review/ReviewComment").GetComponent<UILabel>().maxLineCount = 0;
        obj.transform.Find("Buttons/Next").gameObject.SetActive(false);
        obj.GetComponent<UITable>().Reposition();
        reviewTable.Reposition();
    }

    /// <summary>
    /// Reportボタンを押下
    /// </summary>
    private void OnTapReport(int reviewId, string name, string comment)
    {
        //一旦非表示に
        storyReviewPanel.SetActive(false);
        // Same hide, popup, reshow and reload pattern as OnTapReview, so the reported label
        // appears after reload.
        GameObject obj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryReview/StoryReviewReportPopup"),
        () =>
        {
            storyReviewPanel.SetActive(true);
            Restart();
        });

        obj.GetComponent<StoryReviewReportPopup>().ShowPopup(reviewId, name, comment);
    }

    /// <summary>
    /// Likeがクリックされた時
    /// </summary>
    /// <param name="obj"></param>
    private void OnTapLike(GameObject obj, StoryReviewListDto dto)
    {
        // The dto and the row are changed only after the server call returns data. The flag and
        // count are toggled locally, without reloading the page. Example: a flag of 1 with 10
        // likes becomes 0 with 9.
        StartCoroutine(SetLikeTask(dto.ReviewId, () =>
        {
            if (dto.LikeFlag == FLAG_ON)
            {
                dto.LikeFlag = FLAG_OFF;
                dto.LikeCount--;
            }
            else
            {
                dto.LikeFlag = FLAG_ON;
                dto.LikeCount++;
            }

            GameObject like = obj.transform.Find("Buttons/Like").gameObject;
            var likeCount = obj.transform.Find("Info/LikeCount");
            likeCount.GetComponent<UILabel>().text = string.Format(Message.Like + " {0}", Convert.ToString(dto.LikeCount));

            ChangeLike(like, dto.LikeFlag);
        }));
    }

    /// <summary>
    /// Likeが押された時の通信
    /// </summary>
    /// <returns></returns>
    private IEnumerator SetLikeTask(int reviewId, Action callback)
    {
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        // The server call takes only the review id, and the local toggle is decided from the
        // current LikeFlag.
        sendDic.Add("u_story_review_id", reviewId);

        //レスポンスに指定されたメソッドの返り値を保持する
        string responseData = string.Empty;

        // The callback handed to the API call sets the panel alpha to 0; the alpha is set back to
        // 1 further down only when a response came back.
        var process = CommonWebRequest.Api("/api/review_like_api.php", sendDic, (string response) =>
        {
            responseData = response;
        },
        false,
        () => { storyReviewPanel.GetComponent<UIPanel>().alpha = 0; });

        // Steps the request enumerator by hand, yielding one frame per step; it does not use
        // StartCoroutine.
        while (process.MoveNext())
        {
            yield return null;
        }

        // An empty or missing response ends the task without running the callback, so the
        // displayed like state is left unchanged.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }
        storyReviewPanel.GetComponent<UIPanel>().alpha = 1;
        callback();
    }

    /// <summary>
    /// Likeボタンの表示を変える
    /// </summary>
    /// <param name="like"></param>
    /// <param name="flag"></param>
    private void ChangeLike(GameObject like, int flag)
    {
        UILabel label = like.transform.Find("Label").GetComponent<UILabel>();
        UISprite icon = like.transform.Find("Icon").GetComponent<UISprite>();

        // FLAG_ON paints the background, label and icon pink; any other value paints them gray.
        if (flag == FLAG_ON)
        {
            like.GetComponent<UISprite>().color = colorPink;
            label.color = colorPink;
            icon.color = colorPink;
        }
        else
        {
            like.GetComponent<UISprite>().color = colorGray;
            label.color = colorGray;
            icon.color = colorGray;
        }
    }

    /// <summary>
    /// タブのイベント設定
    /// </summary>
    private void SetChangeTabEvent()
    {
        //ボタンイベント
        UIButton changeButtonRank = newTab.GetComponent<UIButton>();
        // Bound once from Awake through handler names as strings.
        EventDelegate newDataDelegate = new EventDelegate(this, "OnTapNewTab");
        changeButtonRank.onClick.Add(newDataDelegate);
        UIButton changeButtonGet = likeTab.GetComponent<UIButton>();
        EventDelegate likeDataDelegate = new EventDelegate(this, "OnTapLikeTab");
        changeButtonGet.onClick.Add(likeDataDelegate);
    }

    /// <summary>
    /// 新着タブを押下
    /// </summary>
    public void OnTapNewTab()
    {
        // Ignored while a reload is in progress. A tab switch always returns to page 1 before
        // reloading.
        if (isRoll) return;
        isRoll = true;
        NOW_TAB = (int)MAIN_TAB.NEW;
        nowPage = 1;
        Restart();
    }

    /// <summary>
    /// Likeタブを押下
    /// </summary>
    public void OnTapLikeTab()
    {
        if (isRoll) return;
        isRoll = true;
        NOW_TAB = (int)MAIN_TAB.LIKE;
        nowPage = 1;
        Restart();
    }

    /// <summary>
    /// タブ切替えで開いてるタイプを変える
    /// </summary>
    /// <param name="changeTab"></param>
    private void SetChangeTab(int changeTab)
    {
        // The selected tab gets a pink fill with white text and its collider disabled, so tapping
        // it again does nothing. The other tab is white with pink text and stays tappable. Values
        // other than NEW or LIKE change only the labels.
        UISprite newTabColor = newTab.Find("TabColor").GetComponent<UISprite>();
        UISprite likeTabColor = likeTab.Find("TabColor").GetComponent<UISprite>();
        UILabel newLabel = newTab.Find("Label").GetComponent<UILabel>();
        UILabel likeLabel = likeTab.Find("Label").GetComponent<UILabel>();
        newLabel.text = Message.NewArrival;
        likeLabel.text = Message.LikeOrder;

        if (changeTab == (int)MAIN_TAB.NEW)
        {
            newLabel.color = colorWhite;
            newLabel.effectColor = colorWhite;
            newTabColor.color = colorPink;
            likeLabel.color = colorPink;
            likeLabel.effectColor = colorPink;
            likeTabColor.color = colorWhite;
            newTab.GetComponent<BoxCollider>().enabled = false;
            likeTab.GetComponent<BoxCollider>().enabled = true;
        }
        else if (changeTab == (int)MAIN_TAB.LIKE)
        {
            likeLabel.color = colorWhite;
            likeLabel.effectColor = colorWhite;
            likeTabColor.color = colorPink;
            newLabel.color = colorPink;
            newLabel.effectColor = colorPink;
            newTabColor.color = colorWhite;
            likeTab.GetComponent<BoxCollider>().enabled = false;
            newTab.GetComponent<BoxCollider>().enabled = true;
        }
    }

    /// <summary>
    /// [Button]ページャーの生成
    /// </summary>
    /// <param name="maxPage">最大ページ</param>
    private void CreatePager(int maxPage)
    {
        // StartPage is the first page of the group containing nowPage. Example: nowPage 7 gives 5
        // * (6 / 5) + 1 = 6; nowPage 5 stays at 1.
        int StartPage = PAGE_DEFAULT;//表示用の開始ページ数
        if (nowPage > PAGER_COUNT)
        {
            StartPage = (PAGER_COUNT * ((nowPage - 1) / PAGER_COUNT)) + 1; //5ページ以上の場合は計算してもらう
        }

        int endPage;
        // endPage is the first page of the last group. Example: maxPage 10 gives 10 - 4 = 6;
        // maxPage 12 gives 12 - (2 - 1) = 11.
        if (maxPage % PAGER_COUNT == 0)//5で割り切れる場合は4を引いて最終グループの先頭ページとする
        {
            endPage = (maxPage - (PAGER_COUNT - 1));
        }
        else//割り切れない場合は計算して数値を決める
        {
            endPage = maxPage - ((maxPage % PAGER_COUNT) - 1);
        }

        // Back and forward controls are enabled by group. With 5 or fewer pages neither is
        // enabled. Pages 1-5 can only go forward. From endPage onward only back is enabled; in
        // between, both are. Example: maxPage 12, nowPage 11 or 12 gives back only.
        if(maxPage <= 5)//全体ページ数が5以下
        {
            SetGoBackPage(false, false);
        }
        else if (nowPage <= 5)//1～5ページの場合（次のページのみ行ける）
        {
            SetGoBackPage(false, true);
        }
        else if (endPage <= nowPage)//最大値ページの場合（前のページのみ行ける）
        {
            SetGoBackPage(true, false);
        }
        else//それ以外（前も次も行ける）
        {
            SetGoBackPage(true, true);
        }

        int no = StartPage;

        // Walks the grid's page buttons, labelling up to five with StartPage onward. Buttons past
        // maxPage are hidden, and any children after the fifth labelled one are left as they are.
        foreach (Transform pageParts in pageGrid)
        {
            //5ページ以上の場合の内部ループブレイク
            if (no > StartPage + PAGER_COUNT - PAGE_DEFAULT)
            {
                break;
            }
            //最大ページ数を超えないためのブレイク
            if (no > maxPage)
            {
                pageParts.gameObject.SetActive(false);
                continue;
            }
            pageParts.Find("Label").GetComponent<UILabel>().text = no.ToString();
            pageParts.gameObject.SetActive(true);
            SetPagerEvent(pageParts, no);

            no += PAGE_DEFAULT;
        }
        //ページ戻り
        SetPagerEvent(pageStart, PAGE_DEFAULT);
        SetPagerEvent(pagePrev, StartPage - PAGE_DEFAULT);

        //ページ進め
        SetPagerEvent(pageNext, StartPage + PAGER_COUNT);
        SetPagerEvent(pageEnd, maxPage);
        pageGrid.GetComponent<UIGrid>().Reposition();
        pageTable.GetComponent<UITable>().Reposition();
    }

    /// <summary>
    /// ページャーの戻る、進む処理ができるかのフラグ
    /// </summary>
    private void SetGoBackPage(bool backFlag, bool goFlag)
    {
        Color backColor = colorLightGray;
        Color goColor = colorLightGray;
        // Pink marks a usable direction. Each collider is switched together with its colour, so
        // gray arrows ignore taps.
        if (backFlag) { backColor = colorPink; }
        if (goFlag) { goColor = colorPink; }

        pageStart.GetComponent<UISprite>().color = backColor;
        pagePrev.GetComponent<UISprite>().color = backColor;
        pageNext.GetComponent<UISprite>().color = goColor;
        pageEnd.GetComponent<UISprite>().color = goColor;
        pageStart.GetComponent<BoxCollider>().enabled = backFlag;
        pagePrev.GetComponent<BoxCollider>().enabled = backFlag;
        pageNext.GetComponent<BoxCollider>().enabled = goFlag;
        pageEnd.GetComponent<BoxCollider>().enabled = goFlag;
    }

    /// <summary>
    /// 各ページャーのイベント実装
    /// </summary>
    /// <param name="obj">イベントを乗せるオブジェクト</param>
    /// <param name="index">ページ数</param>
    private void SetPagerEvent(Transform obj, int index)
    {
        UIEventTrigger thisTrigger = obj.GetComponent<UIEventTrigger>();
        // Cleared before adding because CreatePager reruns on every load, which would otherwise
        // stack page handlers.
        thisTrigger.onClick.Clear();

        EventDelegate thisDelegate = new EventDelegate(this, "OnTapPager");
        thisDelegate.parameters[0].value = index;
        thisTrigger.onClick.Add(thisDelegate);
    }

    /// <summary>
    /// ページャーのボタンが押された場合
    /// </summary>
    /// <param name="index"></param>
    private void OnTapPager(int index)
    {
        // Tapping the current page or tapping during a reload does nothing. Otherwise the page is
        // set and the list reloads.
        if (isRoll) return;

        if (index == nowPage)
        {
            return;
        }
        isRoll = true;

        nowPage = index;

        Restart();
    }

    /// <summary>
    /// 星評価Panelの表示実装
    /// </summary>
    private void SetReviewPanel(Transform info, float score)
    {
        // Expects five star children named Review1 to Review5, each with a Filled sprite.
        Transform reviewPanel = info.Find("ReviewPanel");
        var reviw1 = reviewPanel.Find("Review1/Filled").GetComponent<UISprite>();
        var reviw2 = reviewPanel.Find("Review2/Filled").GetComponent<UISprite>();
        var reviw3 = reviewPanel.Find("Review3/Filled").GetComponent<UISprite>();
        var reviw4 = reviewPanel.Find("Review4/Filled").GetComponent<UISprite>();
        var reviw5 = reviewPanel.Find("Review5/Filled").GetComponent<UISprite>();

        SetFillAmount(reviw1, score, 0);
        SetFillAmount(reviw2, score, 1);
        SetFillAmount(reviw3, score, 2);
        SetFillAmount(reviw4, score, 3);
        SetFillAmount(reviw5, score, 4);
    }

    /// <summary>
    /// アイコンのFillAmountをコントロールする
    /// </summary>
    /// <param name="sprite"></param>
    /// <param name="score"></param>
    /// <param name="review"></param>
    private void SetFillAmount(UISprite sprite, float score, int review)
    {
        float size = 0;

        // Star index i (0 to 4) is fully filled when the score is above i, otherwise empty.
        // Example: a score of 3.5 fills four stars, 3.0 fills three and 0 fills none.
        size = score > review ? 1 : 0;

        sprite.fillAmount = size;
    }

    /// <summary>
    /// レビュー一覧を開く
    /// </summary>
    /// <returns></returns>
    private IEnumerator ReviewListOpen(float positionY = -854.0f)
    {

        storyReviewPanel.SetActive(true);

        // A fresh TweenPosition slides the panel from positionY to the origin over 0.3 s. The
        // default -854 starts off-screen; a drag release passes the current y.
        TweenPosition reviewTween = storyReviewPanel.AddComponent<TweenPosition>();
        reviewTween.from = new Vector3(0.0f, positionY, 0.0f);
        reviewTween.to = new Vector3(0.0f, 0.0f, 0.0f);
        reviewTween.duration = 0.3f;

        // Waits slightly longer than the tween, then removes it so the next open or close can add
        // its own tween without conflict.
        yield return new WaitForSeconds(0.35f);
        DestroyObject(reviewTween);



    }

    /// <summary>
    /// レビュー一覧を閉じる
    /// </summary>
    /// <returns></returns>
    private IEnumerator ReviewListClose(float positionY = 0.0f)
    {
        TweenPosition campaignTween = storyReviewPanel.AddComponent<TweenPosition>();
        campaignTween.from = new Vector3(0.0f, positionY, 0.0f);
        // Slides down to -854, the same off-screen offset used for opening.
        campaignTween.to = new Vector3(0.0f, -854.0f, 0.0f);
        campaignTween.duration = 0.3f;

        yield return new WaitForSeconds(0.35f);
        DestroyObject(campaignTween);

        // After the slide, rows are cleared, the page returns to 1 and the top story id is popped.
        // NOW_TAB is kept for the next open.
        DestroyList();
        nowPage = PAGE_DEFAULT;
        int listNo = gstoryIdList.Count;
        if (listNo > 0)
        {
            gstoryIdList.RemoveAt(listNo - 1);
        }
        storyReviewPanel.SetActive(false);

    }

    /// <summary>
    /// 一覧をタブの切り替えで初期化して再作成
    /// </summary>
    private void Restart()
    {
        // Restart runs with firstFlag false, so it reloads in place without the slide-in tween.
        // Spring motion on the scroll view is stopped before the rows are rebuilt.
        DestroyList();
        scrollPanel.GetComponent<UIScrollView>().DisableSpring();
        StartCoroutine(StartTask());
    }

    /// <summary>
    /// 一覧の削除
    /// </summary>
    private void DestroyList()
    {
        // Hides the scroll area and returns its clip offset and position to the top. StartTask
        // sets the alpha back to 1 after relayout.
        scrollPanel.GetComponent<UIPanel>().alpha = 0;
        scrollPanel.GetComponent<UIPanel>().clipOffset = Vector2.zero;
        scrollPanel.localPosition = new Vector3(scrollPanel.localPosition.x, 0, scrollPanel.localPosition.z); //スクロール位置をTopに戻す
        // Destroys every row clone but keeps the three fixed children. Each row is detached first
        // because Destroy takes effect only at the end of the frame, and detaching removes it from
        // the table's children at once.
        foreach (var thisTran in reviewTable.GetChildList())
        {
            if (thisTran.gameObject == reviewEdit.gameObject)
            {
                continue;
            }
            if (thisTran.gameObject == pager.gameObject)
            {
                continue;
            }
            if (thisTran.gameObject == noDataLabel.gameObject)
            {
                continue;
            }
            thisTran.transform.parent = null;
            Destroy(thisTran.gameObject);
        }
    }

    /// <summary>
    /// ドラッグ処理開始
    /// </summary>
    public void OnPressHeader()
    {
        // Pressing the header starts the drag; Update then calls dragClosePanel each frame until
        // the touch ends.
        isDrag = true;
    } 

    /// <summary>
    /// 画面ドラッグで感想一覧を閉じる
    /// </summary>
    private void dragClosePanel()
    {
        // Does nothing without an active touch. The start point is taken from the first touch when
        // it begins.
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                _tapStartPosition = Input.GetTouch(0).position;
            }

            // スマホ画面を引きで見てる場合との辻褄合わせ
            _tapNowPosition = Input.mousePosition;

            // 移動先の座標(x軸固定, y軸は移動)
            float moveY = (_tapNowPosition.y - _tapStartPosition.y) * mScreenRate;

            // Only downward movement (negative y) moves the panel; upward drags leave it where it
            // is.
            if (moveY < 0)
            {
                this.storyReviewPanel.transform.localPosition = new Vector3(0, moveY, 0);
            }

            // スワイプ終了
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                // On release, a panel at -100 or higher slides back open from where it is;
                // anything lower closes. Example: -60 reopens and -150 closes.
                if (storyReviewPanel.transform.localPosition.y >= -100)
                {
                    StartCoroutine(ReviewListOpen(storyReviewPanel.transform.localPosition.y));
                }
                else
                {
                    StartCoroutine(ReviewListClose(storyReviewPanel.transform.localPosition.y));

                }

                _tapStartPosition = Vector2.zero; // タップ開始位置をリセット
                isDrag = false;
            }
        }
    }
}
