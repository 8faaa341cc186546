/*
 * Drives a popup in which the user edits their own review of a story: a star rating, a title, a
 * comment, and spoiler, share and private toggles. ShowPopup stores the story id and calls
 * SetLayout. SetLayout reads the cached own-review dictionary, looks up the story master data,
 * starts coroutines that load the story and profile images, and fills in the inputs. Tap handlers
 * and input-change callbacks update the fields, which callers read through the properties. Each
 * change re-runs ChangeEditButton, so submitting is possible only while the title and comment are
 * non-empty and the rating is non-zero. Awake must run before ShowPopup, because every child
 * reference is cached there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class StoryReviewEditPopup : MonoBehaviour {
    // 各フラグ
    private const int FLAG_OFF = 0;
    /// <summary>
    /// Flags are stored as ints. A toggle handler turns ON into OFF and any other value into ON, so
    /// a stray value such as 2 becomes ON on the first tap.
    /// </summary>
    private const int FLAG_ON = 1;

    // 文字数制限サイズ
    private const int TITLE_LIMIT = 30;
    /// <summary>
    /// These limits are applied to the title and comment UIInput components in SetLayout.
    /// </summary>
    private const int COMMENT_LIMIT = 1000;

    // コメント欄初期サイズ
    private const float DEFAULT_COMMENT_SIZE = 158;

    // 評価
    public enum rating {
        /// <summary>
        /// Values 0 to 4 serve as thresholds in SetFillAmount, where star k is compared against
        /// RATING(k-1). SetReviewPanel never passes RATING5.
        /// </summary>
        RATING0,
        RATING1,
        RATING2,
        RATING3,
        RATING4,
        RATING5
    };

    // ブロック
    private Transform storyBlock;
    private Transform reviewPanel;
    private Transform reviewBlock;
    private Transform profile;

    // ラベル
    private UILabel headerLabel;
    private UILabel ratingNumLabel;
    private UILabel titleLabel;
    private UILabel noTitleLabel;
    private UIInput titleInput;
    private UILabel commentLabel;
    private UILabel noCommentLabel;
    private UIInput commentInput;
    private UILabel wordCount;

    private Transform editButton;
    private Transform commentScrollPanel;
    private BoxCollider commentCollider;
    /// <summary>
    /// scrollPanelBottomY is the panel Y set by the last resize. scrollPanelSizeY is the last
    /// comment label height handled, and it starts at 0.
    /// </summary>
    private float scrollPanelBottomY;
    private float scrollPanelSizeY;
    private Vector3 scrollPanelInitalPosition;
    /// <summary>
    /// True while the edit button shows its enabled style, so the enable branch of ChangeEditButton
    /// restyles the button only once per transition.
    /// </summary>
    private bool isEdited;
    /// <summary>
    /// Set by the result callback of the check popup and read when that popup closes, to decide
    /// whether this popup closes too.
    /// </summary>
    private bool isCompleted;
    private string profileEditSprite = "icon_profile_en";

    // ボタン
    private Transform iconButtons;
    private UISprite spoilSprite;
    private UISprite shareSprite;
    private UISprite privateSprite;

    // データ
    private int gstoryId;
    private string nickname = string.Empty;
    private int imageId;
    /// <summary>
    /// Defaults to 5 and stays 5 when no review data exists.
    /// </summary>
    private int ratingNumber = 5;
    private string reviewTitle = string.Empty;
    private string reviewComment = string.Empty;
    private int spoilFlag;
    private int privateFlag;
    private int shareFlag;
    private int profilePrivateFlag;
    private string introduction = string.Empty;

    private Color colorPink;
    private Color colorGray;
    private Color colorRed;

    public int GstoryId {
        get { return this.gstoryId; }
    }

    public string Nickname {
        get { return this.nickname; }
    }

    public int RatingNumber {
        get { return this.ratingNumber; }
    }

    public string ReviewTitle {
        get { return this.reviewTitle; }
    }

    public string ReviewComment {
        get { return this.reviewComment; }
    }

    public int SpoilFlag {
        get { return this.spoilFlag; }
    }

    public int PrivateFlag {
        get { return this.privateFlag; }
    }

    /// <summary>
    /// Caches child references by hierarchy path. A missing path gives a null Transform, and the
    /// GetComponent call on it then throws. The scroll panel's starting position is recorded as the
    /// baseline for all comment scroll adjustments.
    /// </summary>
    private void Awake() {
        storyBlock = this.transform.Find("StoryBlock");
        reviewPanel = this.transform.Find("RatingNumberBlock/ReviewPanel");
        reviewBlock = this.transform.Find("ReviewBlock");

        this.headerLabel = this.transform.Find("ContentHeader/Label").GetComponent<UILabel>();
        this.editButton = this.transform.Find("ContentHeader/EditButton");
        this.ratingNumLabel = this.transform.Find("RatingNumberBlock/Label").GetComponent<UILabel>();

        this.profile = this.reviewBlock.Find("Profile");

        this.titleLabel = this.reviewBlock.Find("ReviewTitle/Label").GetComponent<UILabel>();
        this.noTitleLabel = this.reviewBlock.Find("ReviewTitle/NoLabel").GetComponent<UILabel>();
        this.titleInput = this.titleLabel.GetComponent<UIInput>();

        this.commentScrollPanel = this.reviewBlock.Find("ReviewComment/ScrollPanel");
        this.commentLabel = this.commentScrollPanel.Find("Comment").GetComponent<UILabel>();
        this.noCommentLabel = this.commentScrollPanel.Find("NoComment").GetComponent<UILabel>();
        this.commentCollider = this.commentLabel.GetComponent<BoxCollider>();
        this.commentInput = this.commentLabel.GetComponent<UIInput>();
        this.wordCount = this.reviewBlock.Find("ReviewComment/WordCount").GetComponent<UILabel>();

        this.iconButtons = this.reviewBlock.Find("IconButtons");
        this.spoilSprite = this.iconButtons.Find("SpoilButton").GetComponent<UISprite>();
        this.shareSprite = this.iconButtons.Find("ShareButton").GetComponent<UISprite>();
        this.privateSprite = this.iconButtons.Find("PrivateButton").GetComponent<UISprite>();

        this.colorPink = PortalConfig.COLOR_PINK;
        this.colorGray = PortalConfig.COLOR_BLUE_GRAY;
        this.colorRed = PortalConfig.COLOR_PINK_RED;

        this.scrollPanelInitalPosition = this.commentScrollPanel.localPosition;
    }

    /// <summary>
    /// Entry point after the popup is instantiated. The id selects the story master record that
    /// SetLayout looks up.
    /// </summary>
    public void ShowPopup(int id) {
        gstoryId = id;
        this.SetLayout();
    }

    public void OnClose() {
        CommonPopupManager.ClosePopup();
    }

    // ================================
    // 各描画系
    // ================================

    private void SetLayout() {
        this.headerLabel.text = Message.StoryReviewEditHeaderLabel;
        this.ratingNumLabel.text = Message.StoryReviewCheckStarLabel;

        this.editButton.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewEditCommentButton;

        // When the dictionary is null, every field keeps its initial value: rating 5, empty
        // strings and flags 0.
        IDictionary<string, object> dic = StoryReviewListDao.OwnReviewDic;

        if (dic != null) {
            nickname = Convert.ToString(dic["nickname"]);
            // Convert.ToInt16 throws an OverflowException for values outside the 16-bit range.
            imageId = Convert.ToInt16(dic["image_id"]);

            ratingNumber = Convert.ToInt32(dic["rating_number"]);
            // A stored rating of 0 is shown as 5 stars, so the rating is never 0 after loading.
            if (ratingNumber == 0) {
                ratingNumber = 5;
            }

            reviewTitle = Convert.ToString(dic["review_title"]);
            reviewComment = Convert.ToString(dic["comment"]);
            introduction = Convert.ToString(dic["introduction"]);

            spoilFlag = Convert.ToInt32(dic["spoil_flag"]);
            privateFlag = Convert.ToInt32(dic["private_flag"]);
            profilePrivateFlag = Convert.ToInt32(dic["profile_private_flag"]);
        }

        // クレスト読み込み
        MGstoryDto gstoryData = MasterDao.MGstoryDao.GetDto(this.gstoryId);
        // With no story record, a small message popup with an OK button is shown. The story labels
        // and texture stay unfilled, but the rest of the layout still runs.
        if (gstoryData == null) {
            // ダイアログ表示
            MessagePopup.Format messagePopupFormat = new MessagePopup.Format();
            messagePopupFormat.SetButton(Message.OK, () => {
                CommonPopupManager.ClosePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(Message.DataFileFailed, () => {
                CommonPopupManager.ClosePopup();
            }, 20, messagePopupFormat, false, false, "[0e1438]");
        } else {
            // クレスト表示
            this.storyBlock.Find("StoryLabel").GetComponent<UILabel>().text = gstoryData.Name;
            // The title name comes from a second master lookup keyed by the story's TitleId.
            this.storyBlock.Find("TitleLabel").GetComponent<UILabel>().text = MasterDao.MTitleDao.GetDto(gstoryData.TitleId).Name;

            // クレスト画像の設定
            StartCoroutine(
                CommonWebRequest.Texture(gstoryData.ImgUrl, (Texture2D texture2d) => {
                    // Runs when the download finishes, which can be after SetLayout has returned.
                    this.storyBlock.Find("Texture").GetComponent<UITexture>().mainTexture = texture2d;
                })
            );
        }

        // レビュー画像の表示
        this.SetReviewPanel();

        // プロフィール画像の設定
        string profileImgUrl = string.Empty;
        // Dao初期化前なら処理を迂回する
        if ((MasterDao.MProfileImageDao != null) && (imageId != 0)) {
            // An image id of 0 skips the lookup, leaving the URL empty and the NoImage placeholder
            // untouched.
            profileImgUrl = MasterDao.MProfileImageDao.GetProfileImage(imageId);
        }
        // The placeholder is hidden as soon as a URL exists, before the texture has arrived.
        if (profileImgUrl != string.Empty) {
            this.profile.Find("Texture/NoImage").gameObject.SetActive(false);
            StartCoroutine(
                CommonWebRequest.Texture(profileImgUrl, (Texture2D texture2d) => {
                    this.profile.Find("Texture").GetComponent<UITexture>().mainTexture = texture2d;
                })
            );
        }

        // ニックネーム設定
        if (nickname == string.Empty) {
            // A fallback text is displayed when the review has no nickname, and it is also stored
            // in the field returned by Nickname.
            nickname = Message.StoryReviewNickname;
        }
        profile.Find("Name").GetComponent<UILabel>().text = nickname;

        // 感想の描画
        titleInput.value = reviewTitle;
        commentInput.value = reviewComment;

        titleInput.characterLimit = TITLE_LIMIT;
        commentInput.characterLimit = COMMENT_LIMIT;

        noTitleLabel.text = Message.StoryReviewEditInitialTitle;
        noCommentLabel.text = Message.StoryReviewEditInitialComment;
        // Placeholders are switched on here only for empty values. OnChangeTitle and
        // OnChangeComment switch them on or off after that.
        if (reviewTitle == string.Empty) {
            this.noTitleLabel.gameObject.SetActive(true);
        }
        if (reviewComment == string.Empty) {
            this.noCommentLabel.gameObject.SetActive(true);
        }

        // 投稿ボタン活性チェック
        ChangeEditButton();

        // アイコンボタンの色を変更
        ChangeButtonColor(this.spoilSprite, spoilFlag);
        // Passing true makes the private button use red, not pink, as its on color.
        ChangeButtonColor(this.privateSprite, privateFlag, true);

        // アイコンボタンの文言を変更
        this.spoilSprite.transform.Find("Label").GetComponent<UILabel>().text = Message.Spoil;
        this.shareSprite.transform.Find("Label").GetComponent<UILabel>().text = Message.Share;
        this.privateSprite.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewPrivate;

        profile.transform.Find("ProfileEdit").GetComponent<UISprite>().spriteName = profileEditSprite;
    }


    /// <summary>
    /// Opens the check popup in REVIEW_CHECK mode. Its result callback stores the outcome in
    /// isCompleted, and its close callback closes this popup only when isCompleted is true, so the
    /// result must be reported before the check popup closes.
    /// </summary>
    public void OnTapEdit() {
        var popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryReview/StoryReviewCheckPopup"), () => {
            if (this.isCompleted) {
                this.OnClose();
            }
        });
        popup.GetComponent<StoryReviewCheckPopup>().ShowPopup(StoryReviewCheckPopup.CHECK_TYPE.REVIEW_CHECK,
                                                              (bool flag) => { isCompleted = flag; });
    }

    /// <summary>
    /// Opens the profile editor with the current introduction, privacy flag and image id. The
    /// update callback stores the new values and shows the user's nickname from UserDao, not the
    /// review's nickname. It then reloads the profile image, or shows the NoImage placeholder again
    /// when the id is 0 or no URL is found.
    /// </summary>
    public void OnTapProfile() {
        bool isEntry = false;
        var validationPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ProfileEditPopup"), null);
        validationPopup.GetComponent<ProfileEditPopup>().ShowPopup(introduction, profilePrivateFlag, imageId, isEntry,
                                                                   (updateIntroduction, updateProfilePrivateFlag, updateImageId) => {
                                                                       introduction = updateIntroduction;
                                                                       profilePrivateFlag = updateProfilePrivateFlag;
                                                                       imageId = updateImageId;
                                                                       profile.Find("Name").GetComponent<UILabel>().text = UserDao.NickName;

                                                                       string profileImgUrl = string.Empty;
                                                                       if (imageId != 0) {
                                                                           profileImgUrl = MasterDao.MProfileImageDao.GetProfileImage(imageId);
                                                                       }
                                                                       if (profileImgUrl != string.Empty) {
                                                                           this.profile.Find("Texture/NoImage").gameObject.SetActive(false);
                                                                           StartCoroutine(
                                                                               CommonWebRequest.Texture(profileImgUrl, (Texture2D texture2d) => {
                                                                                   this.profile.Find("Texture").GetComponent<UITexture>().mainTexture = texture2d;
                                                                               })
                                                                           );
                                                                       } else {
                                                                           this.profile.Find("Texture/NoImage").gameObject.SetActive(true);
                                                                       }
                                                                   });
    }

    // -------------------
    // ネタバレボタン
    // -------------------
    public void OnTapSpoilButton() {
        // Flips the spoiler flag and recolors its button. The new value is exposed through
        // SpoilFlag.
        spoilFlag = (spoilFlag == FLAG_ON) ? FLAG_OFF : FLAG_ON;
        ChangeButtonColor(this.spoilSprite, spoilFlag);
    }

    // -------------------
    // 誰でもボタン
    // -------------------
    public void OnTapShareButton() {
        shareFlag = (shareFlag == FLAG_ON) ? FLAG_OFF : FLAG_ON;
        ChangeButtonColor(this.shareSprite, shareFlag);
    }

    // -------------------
    // 非公開ボタン
    // -------------------
    public void OnTapPrivateButton() {
        privateFlag = (privateFlag == FLAG_ON) ? FLAG_OFF : FLAG_ON;
        ChangeButtonColor(this.privateSprite, privateFlag, true);
    }

    // ボタン色設定
    private void ChangeButtonColor(UISprite sprite, int flag, bool privateButtonFlag = false) {
        var onColor = colorPink;
        var offColor = colorGray;

        if (privateButtonFlag) {
            onColor = colorRed;
        }

        if (flag == FLAG_ON) {
            sprite.color = onColor;
        } else {
            sprite.color = offColor;
        }
    }

    /// <summary>
    /// Shows the review policy in the same check popup, with no result or close callback.
    /// </summary>
    public void OnTapHelpButton() {
        var popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryReview/StoryReviewCheckPopup"), null);
        popup.GetComponent<StoryReviewCheckPopup>().ShowPopup(StoryReviewCheckPopup.CHECK_TYPE.REVIEW_POLICY, null);
    }

    /// <summary>
    /// Input-change callback for the title. It toggles the placeholder, copies the text into
    /// reviewTitle and rechecks the edit button.
    /// </summary>
    public void OnChangeTitle() {
        if (titleInput.value.Length > 0) {
            this.noTitleLabel.gameObject.SetActive(false);
        } else {
            this.noTitleLabel.gameObject.SetActive(true);
        }
        this.reviewTitle = this.titleInput.value;

        ChangeEditButton();
    }

    /// <summary>
    /// Input-change callback for the comment. Besides the title-style updates, it refreshes the
    /// character count and resizes the collider and the scroll panel to fit the label's new height.
    /// </summary>
    public void OnChangeComment() {
        if (commentInput.value.Length > 0) {
            this.noCommentLabel.gameObject.SetActive(false);
        } else {
            this.noCommentLabel.gameObject.SetActive(true);
        }

        this.reviewComment = this.commentInput.value;
        this.wordCount.text = string.Format(Message.StoryReviewEditCommentChar, commentInput.value.Length);

        ChangeEditButton();

        // This is the label height after the new text has been laid out, and it drives the resize
        // below.
        float currentSize = commentLabel.GetComponent<UIWidget>().localSize.y;

        // 文章が変わっていないとき
        if (currentSize == scrollPanelSizeY) {
            // Height is unchanged since the last handled pass, so the layout is left as it is.
            return;
        }

        UIPanel panel = commentScrollPanel.GetComponent<UIPanel>();

        // For a short comment, the collider keeps the default height, centered at -79 (half of 158
        // below the top). The panel returns to its initial position with no clip offset.
        if (currentSize < DEFAULT_COMMENT_SIZE) {
            commentCollider.center = new Vector3(0, -79, 0);
            commentCollider.size = new Vector3(commentCollider.size.x, DEFAULT_COMMENT_SIZE, commentCollider.size.z);

            commentScrollPanel.localPosition = scrollPanelInitalPosition;
            panel.clipOffset = Vector2.zero;
            scrollPanelBottomY = scrollPanelInitalPosition.y;
        } else {
            // For a taller comment, the collider spans the label from its top down, centered at
            // half the height.
            commentCollider.center = new Vector3(0, -currentSize / 2, 0);
            commentCollider.size = new Vector3(commentCollider.size.x, currentSize, commentCollider.size.z);

            // Y座標がcommentScroll下限値より下なら再調整を行わない
            if (commentScrollPanel.localPosition.y < scrollPanelBottomY) {
                // The panel is already below the last computed bottom, so it is left alone.
                // scrollPanelSizeY is not updated here, so the next change re-evaluates the
                // layout.
                return;
            }

            // Example: a label height of 258 gives an amount of 100. The panel moves up 100 while
            // the clip offset moves -100, so the clip window stays in place and the content shifts
            // up to show its last lines.
            float amount = currentSize - DEFAULT_COMMENT_SIZE;
            commentScrollPanel.localPosition = new Vector3(scrollPanelInitalPosition.x, scrollPanelInitalPosition.y + amount , 0);
            panel.clipOffset = new Vector2(0, -amount);
            scrollPanelBottomY = scrollPanelInitalPosition.y + amount;

        }
        this.scrollPanelSizeY = currentSize;
    }

    /// <summary>
    /// Called after every rating, title or comment change. The button is disabled and grayed when
    /// the comment or title is empty or the rating is 0. Otherwise it gets the white and pink
    /// enabled style once, and the note is hidden.
    /// </summary>
    private void ChangeEditButton() {
        // メッセージを書き換え
        var writeNote = this.reviewBlock.Find("Note").gameObject;
        writeNote.GetComponent<UILabel>().text = Message.StoryReviewEditNote;

        Vector3 linkedPosition = writeNote.transform.Find("Link").position;
        // Resets the link's world X to -0.05 on every call and keeps its Y and Z.
        writeNote.transform.Find("Link").position = new Vector3(-0.05f, linkedPosition.y, linkedPosition.z);

        // 何かの項目が未入力のままならボタン化しない、色をグレーに戻す
        if (commentInput.value.Length == 0 ||
            titleInput.value.Length == 0 ||
            ratingNumber == 0) {
            this.editButton.GetComponent<UISprite>().color = colorGray;
            this.editButton.Find("Label").GetComponent<UILabel>().color = PortalConfig.COLOR_WHITE;
            this.editButton.GetComponent<BoxCollider>().enabled = false;
            writeNote.SetActive(true);
            // Clearing the flag lets the enable branch restyle the button the next time all fields
            // are filled.
            isEdited = false;
        } else {
            if (!isEdited) {
                this.editButton.GetComponent<UISprite>().color = PortalConfig.COLOR_WHITE;
                this.editButton.Find("Label").GetComponent<UILabel>().color = colorPink;
                this.editButton.GetComponent<BoxCollider>().enabled = true;
                writeNote.SetActive(false);
                isEdited = true;
            }
        }
    }

    /// <summary>
    /// The first star always sets the rating to 1, so a rating never drops below 1 through these
    /// handlers.
    /// </summary>
    public void OnTapReviewButton1() {
        ratingNumber = 1;
        this.SetReviewPanel();
    }

    public void OnTapReviewButton2() {
        // Tapping the star that equals the current rating lowers the rating by one, and tapping
        // any other star sets it. Example: with rating 3, tapping star 3 gives 2 and tapping star
        // 4 gives 4.
        ratingNumber = ratingNumber == 2 ? 1 : 2;
        this.SetReviewPanel();
    }

    public void OnTapReviewButton3() {
        ratingNumber = ratingNumber == 3 ? 2 : 3;
        this.SetReviewPanel();
    }

    public void OnTapReviewButton4() {
        ratingNumber = ratingNumber == 4 ? 3 : 4;
        this.SetReviewPanel();
    }

    public void OnTapReviewButton5() {
        ratingNumber = ratingNumber == 5 ? 4 : 5;
        this.SetReviewPanel();
    }

    /// <summary>
    /// Star k is filled when the rating exceeds k-1, so a rating of 3 fills stars 1 to 3 and leaves
    /// 4 and 5 empty. The button state is rechecked because the rating is one of its conditions.
    /// </summary>
    private void SetReviewPanel() {
        SetFillAmount(reviewPanel.Find("Review1/Filled").GetComponent<UISprite>(), rating.RATING0);
        SetFillAmount(reviewPanel.Find("Review2/Filled").GetComponent<UISprite>(), rating.RATING1);
        SetFillAmount(reviewPanel.Find("Review3/Filled").GetComponent<UISprite>(), rating.RATING2);
        SetFillAmount(reviewPanel.Find("Review4/Filled").GetComponent<UISprite>(), rating.RATING3);
        SetFillAmount(reviewPanel.Find("Review5/Filled").GetComponent<UISprite>(), rating.RATING4);

        ChangeEditButton();
    }

    private void SetFillAmount(UISprite sprite, rating review) {
        float fillAmount = 0f;
        // The sprite is fully filled (1) or empty (0), with no partial stars.
        fillAmount = this.ratingNumber > (int)review ? 1 : 0;
        sprite.fillAmount = fillAmount;
    }

    /// <summary>
    /// Asks for confirmation before leaving the app. Yes closes the dialog and opens an inquiry
    /// page in the external browser, with the stored UID as a query parameter, and No only closes
    /// the dialog.
    /// </summary>
    public void OnInquiryButton() {
        MessagePopup.Format messagePopupFormat = new MessagePopup.Format();
        messagePopupFormat.SetButton(Message.Yes, () => {
            CommonPopupManager.ClosePopup();
            string url = string.Format("https://support.example/ggl/view_inquire.php?d={0}",
                                       VCPermanentData.GetData(VCPermanentData.KEY.UID));

            Application.OpenURL(url);
        }, Message.No, () => {
            CommonPopupManager.ClosePopup();
        });
        CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, null, 20, messagePopupFormat, false, false, "[0e1438]");
    }
}
