/*
 * Runs a popup where the user writes a review for one story: a star rating, a title, a comment,
 * and spoiler and private toggles. Awake caches widgets from fixed child paths. ShowPopup stores
 * the story id, starting rating and callback, then SetLayout fills the story block from master
 * data and clears the review text. The star, title and comment handlers update the stored fields
 * and re-run ChangeEditButton, which enables submitting only when rating, title and comment are
 * all set. Submitting opens a confirmation popup, and its result decides whether the callback
 * receives true and this popup closes.
 */
using UnityEngine;
using System;


public class StoryReviewEditWidePopup : MonoBehaviour
{
    private Transform storyBlock;

    private Transform reviewPanel;

    private Transform reviewBlock;

    private UILabel headerLabel;

    private Transform editButton;

    private UILabel ratingNumLabel;

    private Transform commentScrollPanel;

    private UILabel titleLabel;

    private UILabel noTitleLabel;

    private UIInput titleInput;

    private UILabel commentLabel;

    private UILabel noCommentLabel;

    private UIInput commentInput;

    private UILabel wordCount;

    private BoxCollider commentCollider;

    /// <summary>
    /// Local position of the comment scroll panel, captured in Awake. Resizing moves the panel
    /// relative to this base and restores it when the comment shrinks below the default height.
    /// </summary>
    private Vector3 scrollPanelInitalPosition;

    private Transform iconButtons;

    private UISprite spoilSprite;

    private UISprite privateSprite;

    private int gstoryId;

    private int ratingNumber;

    /// <summary>
    /// Holds FLAG_OFF or FLAG_ON. The tap handlers toggle it and ChangeButtonColor reads it.
    /// </summary>
    private int spoilFlag;

    private int privateFlag;

    /// <summary>
    /// Cached from PortalConfig in Awake: pink for an active spoiler button, red for an active
    /// private button, gray for inactive buttons and for the disabled submit button.
    /// </summary>
    private Color colorPink;

    private Color colorGray;

    private Color colorRed;

    private const int FLAG_OFF = 0;

    private const int FLAG_ON = 1;

    /// <summary>
    /// Applied as characterLimit on the title and comment inputs in SetLayout.
    /// </summary>
    private const int TITLE_LIMIT = 30;

    private const int COMMENT_LIMIT = 1000;

    /// <summary>
    /// Minimum height of the comment label and its collider; the fixed collider center of -79 used
    /// for short text is half of this 158.
    /// </summary>
    private const float DEFAULT_COMMENT_SIZE = 158f;

    /// <summary>
    /// Panel y set at the last grow. If the panel sits below it, OnChangeComment resizes the
    /// collider but leaves the panel where it is.
    /// </summary>
    private float scrollPanelBottomY;

    /// <summary>
    /// Comment label height at the last full layout pass; an unchanged height makes OnChangeComment
    /// return early.
    /// </summary>
    private float scrollPanelSizeY;

    /// <summary>
    /// True while the submit button shows its enabled style, so the enabled styling is applied only
    /// on the transition from disabled.
    /// </summary>
    private bool isEdited;

    /// <summary>
    /// Set by the confirmation popup's result delegate and read by that popup's close delegate.
    /// </summary>
    private bool isCompleted;

    private string nickname = string.Empty;

    private string reviewTitle = string.Empty;

    private string reviewComment = string.Empty;

    private Action<bool> callback;

    public int GstoryId
    {
        get
        {
            return this.gstoryId;
        }
    }

    public string Nickname
    {
        get
        {
            return this.nickname;
        }
    }

    public int RatingNumber
    {
        get
        {
            return this.ratingNumber;
        }
    }

    public string ReviewTitle
    {
        get
        {
            return this.reviewTitle;
        }
    }

    public string ReviewComment
    {
        get
        {
            return this.reviewComment;
        }
    }

    public int SpoilFlag
    {
        get
        {
            return this.spoilFlag;
        }
    }

    public int PrivateFlag
    {
        get
        {
            return this.privateFlag;
        }
    }

    /// <summary>
    /// Every path looked up here must exist in the prefab, since Find returns null and the chained
    /// GetComponent then throws. The scroll panel position is captured here, before any comment
    /// resize can move it.
    /// </summary>
    private void Awake()
    {
        this.storyBlock = base.transform.Find("StoryBlock");
        this.reviewPanel = base.transform.Find("RatingNumberBlock/ReviewPanel");
        this.reviewBlock = base.transform.Find("ReviewBlock");
        this.headerLabel = base.transform.Find("ContentHeader/Label").GetComponent<UILabel>();
        this.editButton = base.transform.Find("ContentHeader/EditButton");
        this.ratingNumLabel = base.transform.Find("RatingNumberBlock/Label").GetComponent<UILabel>();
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
        this.privateSprite = this.iconButtons.Find("PrivateButton").GetComponent<UISprite>();
        this.colorPink = PortalConfig.COLOR_PINK;
        this.colorGray = PortalConfig.COLOR_BLUE_GRAY;
        this.colorRed = PortalConfig.COLOR_PINK_RED;
        this.scrollPanelInitalPosition = this.commentScrollPanel.localPosition;
    }

    /// <summary>
    /// Call this after Awake. A rating of 0 leaves all stars empty and keeps submit disabled until
    /// a star is tapped.
    /// </summary>
    public void ShowPopup(int id, int rating, Action<bool> pCallback = null)
    {
        this.gstoryId = id;
        this.ratingNumber = rating;
        this.callback = pCallback;
        this.SetLayout();
    }

    public void OnClose()
    {
        CommonPopupManager.ClosePopup();
    }

    private void SetLayout()
    {
        this.headerLabel.text = Message.StoryReviewEditHeaderLabel;
        this.ratingNumLabel.text = Message.StoryReviewCheckStarLabel;
        this.editButton.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewEditCommentButton;
        // Clearing the stored strings makes the checks below show both the no-title and no-comment
        // placeholders.
        this.reviewComment = string.Empty;
        this.reviewTitle = string.Empty;
        MGstoryDto dto = MasterDao.MGstoryDao.GetDto(this.gstoryId);
        // With no master entry, an error message is shown but the rest of the layout still runs.
        if (dto == null)
        {
            MessagePopup.Format pFormat = new MessagePopup.Format();
            pFormat.SetButton(Message.OK, delegate
            {
                CommonPopupManager.ClosePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(Message.DataFileFailed, delegate
            {
                CommonPopupManager.ClosePopup();
            }, 20, pFormat, false, false, "[0e1438]");
        }
        else
        {
            this.storyBlock.Find("StoryLabel").GetComponent<UILabel>().text = dto.Name;
            this.storyBlock.Find("TitleLabel").GetComponent<UILabel>().text = MasterDao.MTitleDao.GetDto(dto.TitleId).Name;
            // The image is fetched by a coroutine and assigned in its delegate, so it appears
            // after the rest of the layout is done.
            base.StartCoroutine(CommonWebRequest.Texture(dto.ImgUrl, delegate(Texture2D texture)
            {
                this.storyBlock.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
            }, 0, 0));
        }
        // Draws the stars from the rating passed to ShowPopup, which also runs ChangeEditButton.
        this.SetReviewPanel();
        this.titleInput.characterLimit = TITLE_LIMIT;
        this.commentInput.characterLimit = COMMENT_LIMIT;
        this.noTitleLabel.text = Message.StoryReviewEditInitialTitle;
        this.noCommentLabel.text = Message.StoryReviewEditInitialComment;
        if (this.reviewTitle == string.Empty)
        {
            this.noTitleLabel.gameObject.SetActive(true);
        }
        if (this.reviewComment == string.Empty)
        {
            this.noCommentLabel.gameObject.SetActive(true);
        }
        this.ChangeEditButton();
        // The last argument selects the active color: false gives pink for spoiler, true gives red
        // for private.
        this.ChangeButtonColor(this.spoilSprite, this.spoilFlag, false);
        this.ChangeButtonColor(this.privateSprite, this.privateFlag, true);
        this.spoilSprite.transform.Find("Label").GetComponent<UILabel>().text = Message.Spoil;
        this.privateSprite.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewPrivate;
    }

    public void OnTapEdit()
    {
        // The close delegate reads isCompleted, so it depends on the check popup's result delegate
        // below having already set it by the time the popup closes.
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryReview/StoryReviewCheckWidePopup"), delegate
        {
            if (this.isCompleted){
	            if (this.callback != null)
	            {
	                this.callback(true);
	            }
                    this.OnClose();
            }
        });
        popup.GetComponent<StoryReviewCheckPopup>().ShowPopup(StoryReviewCheckPopup.CHECK_TYPE.REVIEW_CHECK, delegate(bool flag)
        {
            this.isCompleted = flag;
        });
    }

    public void OnTapSpoilButton()
    {
        // Toggles the flag: FLAG_ON becomes FLAG_OFF, and any other value becomes FLAG_ON.
        this.spoilFlag = ((this.spoilFlag != FLAG_ON) ? FLAG_ON : FLAG_OFF);
        this.ChangeButtonColor(this.spoilSprite, this.spoilFlag, false);
    }

    public void OnTapPrivateButton()
    {
        this.privateFlag = ((this.privateFlag != FLAG_ON) ? FLAG_ON : FLAG_OFF);
        this.ChangeButtonColor(this.privateSprite, this.privateFlag, true);
    }

    /// <summary>
    /// The active color is pink, or red when privateButtonFlag is true. Any flag other than FLAG_ON
    /// gives gray.
    /// </summary>
    private void ChangeButtonColor(UISprite sprite, int flag, bool privateButtonFlag = false)
    {
        Color gray = this.colorPink;
        Color gray2 = this.colorGray;
        if (privateButtonFlag)
        {
            gray = this.colorRed;
        }
        if (flag == FLAG_ON)
        {
            sprite.color = gray;
        }
        else
        {
            sprite.color = gray2;
        }
    }

    public void OnTapHelpButton()
    {
        // Reuses the check popup prefab in policy mode, with no close or result delegates.
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryReview/StoryReviewCheckWidePopup"), null);
        popup.GetComponent<StoryReviewCheckPopup>().ShowPopup(StoryReviewCheckPopup.CHECK_TYPE.REVIEW_POLICY, null);
    }

    public void OnChangeTitle()
    {
        // The placeholder is visible only while the input is empty. The stored title then feeds
        // the submit check.
        if (this.titleInput.value.Length > 0)
        {
            this.noTitleLabel.gameObject.SetActive(false);
        }
        else
        {
            this.noTitleLabel.gameObject.SetActive(true);
        }
        this.reviewTitle = this.titleInput.value;
        this.ChangeEditButton();
    }

    public void OnChangeComment()
    {
        if (this.commentInput.value.Length > 0)
        {
            this.noCommentLabel.gameObject.SetActive(false);
        }
        else
        {
            this.noCommentLabel.gameObject.SetActive(true);
        }
        this.reviewComment = this.commentInput.value;
        // Shows the current length, which the input's characterLimit caps at COMMENT_LIMIT.
        this.wordCount.text = string.Format(Message.StoryReviewEditCommentChar, this.commentInput.value.Length);
        this.ChangeEditButton();
        // Layout follows the label's height. For example, a height of 200 gives a collider 200
        // tall centered at -100, raises the panel by 42 (200 − 158), sets the clip offset to −42
        // and records initial y + 42 as the bottom.
        float y = this.commentLabel.GetComponent<UIWidget>().localSize.y;
        if (y == this.scrollPanelSizeY)
        {
            return;
        }
        UIPanel component = this.commentScrollPanel.GetComponent<UIPanel>();
        // For short text, the collider goes back to the default 158 height and the panel and its
        // clipping return to their starting state.
        if (y < DEFAULT_COMMENT_SIZE)
        {
            this.commentCollider.center = new Vector3(0f, -79f, 0f);
            this.commentCollider.size = new Vector3(this.commentCollider.size.x, DEFAULT_COMMENT_SIZE, this.commentCollider.size.z);
            this.commentScrollPanel.localPosition = this.scrollPanelInitalPosition;
            component.clipOffset = Vector2.zero;
        }
        else
        {
            this.commentCollider.center = new Vector3(0f, -y / 2f, 0f);
            this.commentCollider.size = new Vector3(this.commentCollider.size.x, y, this.commentCollider.size.z);
            // This return skips updating scrollPanelSizeY, so the next change with the same height
            // runs through this branch again.
            if (this.commentScrollPanel.localPosition.y < this.scrollPanelBottomY)
            {
                return;
            }
            float num = y - DEFAULT_COMMENT_SIZE;
            this.commentScrollPanel.localPosition = new Vector3(this.scrollPanelInitalPosition.x, this.scrollPanelInitalPosition.y + num, 0f);
            component.clipOffset = new Vector2(0f, -num);
            this.scrollPanelBottomY = this.scrollPanelInitalPosition.y + num;
        }
        this.scrollPanelSizeY = y;
    }

    private void ChangeEditButton()
    {
        // On every call the note text is set and its Link child is moved to local x 865, keeping y
        // and z.
        GameObject gameObject = this.reviewBlock.Find("Note").gameObject;
        gameObject.GetComponent<UILabel>().text = Message.StoryReviewEditNote;
        Transform transform = gameObject.transform.Find("Link").GetComponent<Transform>();
        Vector3 localPosition = transform.localPosition;
        transform.localPosition = new Vector3(865f, localPosition.y, localPosition.z);
        // Submit is disabled when the comment is empty, the title is empty or the rating is 0. The
        // note is shown and isEdited is cleared, so the enabled style is reapplied once input
        // becomes complete again.
        if (this.commentInput.value.Length == 0 || this.titleInput.value.Length == 0 || this.ratingNumber == 0)
        {
            this.editButton.GetComponent<UISprite>().color = this.colorGray;
            this.editButton.Find("Label").GetComponent<UILabel>().color = PortalConfig.COLOR_WHITE;
            this.editButton.GetComponent<BoxCollider>().enabled = false;
            gameObject.SetActive(true);
            this.isEdited = false;
        }
        else if (!this.isEdited)
        {
            this.editButton.GetComponent<UISprite>().color = PortalConfig.COLOR_WHITE;
            this.editButton.Find("Label").GetComponent<UILabel>().color = this.colorPink;
            this.editButton.GetComponent<BoxCollider>().enabled = true;
            gameObject.SetActive(false);
            this.isEdited = true;
        }
    }

    public void OnTapReviewButton1()
    {
        // Tapping the first star always sets rating 1, so it cannot be lowered to 0 from here.
        this.ratingNumber = (int)rating.RATING1;
        this.SetReviewPanel();
    }

    public void OnTapReviewButton2()
    {
        // Tapping star n sets rating n, or n−1 if the rating is already n. For example, rating 3:
        // tapping star 3 gives 2, tapping star 4 gives 4.
        this.ratingNumber = ((this.ratingNumber != (int)rating.RATING2) ? (int)rating.RATING2 : (int)rating.RATING1);
        this.SetReviewPanel();
    }

    public void OnTapReviewButton3()
    {
        this.ratingNumber = ((this.ratingNumber != (int)rating.RATING3) ? (int)rating.RATING3 : (int)rating.RATING2);
        this.SetReviewPanel();
    }

    public void OnTapReviewButton4()
    {
        this.ratingNumber = ((this.ratingNumber != (int)rating.RATING4) ? (int)rating.RATING4 : (int)rating.RATING3);
        this.SetReviewPanel();
    }

    public void OnTapReviewButton5()
    {
        this.ratingNumber = ((this.ratingNumber != (int)rating.RATING5) ? (int)rating.RATING5 : (int)rating.RATING4);
        this.SetReviewPanel();
    }

    /// <summary>
    /// Star k is filled when ratingNumber exceeds k−1, so a rating of 3 fills stars 1 to 3.
    /// ChangeEditButton runs afterwards because a rating of 0 disables submitting.
    /// </summary>
    private void SetReviewPanel()
    {
        this.SetFillAmount(this.reviewPanel.Find("Review1/Filled").GetComponent<UISprite>(), rating.RATING0);
        this.SetFillAmount(this.reviewPanel.Find("Review2/Filled").GetComponent<UISprite>(), rating.RATING1);
        this.SetFillAmount(this.reviewPanel.Find("Review3/Filled").GetComponent<UISprite>(), rating.RATING2);
        this.SetFillAmount(this.reviewPanel.Find("Review4/Filled").GetComponent<UISprite>(), rating.RATING3);
        this.SetFillAmount(this.reviewPanel.Find("Review5/Filled").GetComponent<UISprite>(), rating.RATING4);
        this.ChangeEditButton();
    }

    /// <summary>
    /// Each star is fully filled or empty; the fill amount is never fractional.
    /// </summary>
    private void SetFillAmount(UISprite sprite, rating review)
    {
        float num = 0f;
	    num = ((this.ratingNumber <= (int)review) ? 0f : 1f);
        sprite.fillAmount = num;
    }

    /// <summary>
    /// Asks for confirmation first. Yes closes the message and opens the inquiry page in the
    /// external browser, with the UID from permanent data as the query value. No only closes the
    /// message.
    /// </summary>
    public void OnInquiryButton()
    {
        MessagePopup.Format messageFormat = new MessagePopup.Format();
        messageFormat.SetButton(Message.Yes, delegate
        {
            CommonPopupManager.ClosePopup();
            string urlBase = string.Format("https://support.example/ggl/view_inquire.php?d={0}", SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.UID));
            Application.OpenURL(urlBase);
        }, Message.No, delegate
        {
            CommonPopupManager.ClosePopup();
        });
        CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, null, 20, messageFormat, false, false, "[0e1438]");
    }

    /// <summary>
    /// Values 0 to 5 equal star counts. Each value is also used as the fill threshold for the next
    /// star, so RATING0 gates the first star.
    /// </summary>
    public enum rating
    {
        RATING0,


        RATING1,


        RATING2,


        RATING3,


        RATING4,


        RATING5
    }
}
