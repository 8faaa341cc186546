/*
 * Runs a popup for reporting another user's review. It shows the reviewer's name and comment, lets
 * the user pick one of four reasons and type details, then asks for confirmation. Awake sets the
 * fixed texts, binds each checkbox click to OnTapCheckBox with its own reason, and caches the
 * widgets; ShowPopup then supplies the review id, name and comment. While the confirmation popup
 * is open, isRoll blocks further taps. The confirmation's result sets isCompleted, which decides
 * whether this popup closes as well.
 */
using UnityEngine;

public class StoryReviewReportPopup : MonoBehaviour
{
	/// <summary>
	/// Numbering starts at 1, so the values match the integers 1 to 4 that OnTapCheckBox stores in
	/// reportType.
	/// </summary>
	public enum REPORT_TYPE
	{
		SLANDER = 1,

		OBSCENE,

		PARSONAL,

		OTHER
	}

	private UILabel reviewUserNameLabel;

	private UILabel reviewCommentLabel;

	private UIInput reportCommentInput;

	private UISprite checkBox1;

	private UISprite checkBox2;

	private UISprite checkBox3;

	private UISprite checkBox4;

	private int reviewId;

	/// <summary>
	/// Stays 0 until a reason checkbox is tapped, then holds 1 to 4.
	/// </summary>
	private int reportType;

	private string reportComment;

	private string reviewUserName;

	private string reviewComment;

	private const string PATTERN_SPECIAL = "[\\\\ \\\u3000\\^\\.\\$\\*\\?\\|\\(\\)\\[\\]\\{\\}\\+\\-,:;_\\&\\#\\'\\\"]";

	private const string CHECK_ON_SPRITE_NAME = "btn_check_on";

	private const string CHECK_OFF_SPRITE_NAME = "btn_check_off";

	/// <summary>
	/// Set while the report confirmation is open, and for the span of a checkbox tap. Taps on the
	/// checkboxes and on OK are ignored while it is set.
	/// </summary>
	private bool isRoll;

	private bool isCompleted;

	public int ReviewId
	{
		get
		{
			return this.reviewId;
		}
	}

	public int ReportType
	{
		get
		{
            return this.reportType;
		}
	}

	public string ReportComment
	{
		get
		{
			return this.reportComment;
		}
	}

	public string ReviewUserName
	{
		get
		{
			return this.reviewUserName;
		}
	}

	public string ReviewComment
	{
		get
		{
			return this.reviewComment;
		}
	}

	/// <summary>
	/// Texts are assigned once here. Each path must exist in the prefab, since a missing child
	/// makes the chained GetComponent throw.
	/// </summary>
	private void Awake()
	{
        base.transform.Find("Header/Label").GetComponent<UILabel>().text = Message.StoryReviewReportHeaderTitle;
		
        base.transform.Find("Message").GetComponent<UILabel>().text = Message.StoryReviewReportUpperLabel;
		
        base.transform.Find("MessageUnder").GetComponent<UILabel>().text = Message.StoryReviewReportUnderLabel;
		
        base.transform.Find("ReviewBlock/ReviewUserName/Title").GetComponent<UILabel>().text = Message.StoryReviewReportReviewUserTitle;
		
        base.transform.Find("ReviewBlock/ReviewComment/Title").GetComponent<UILabel>().text = Message.StoryReviewReportReviewCommentTitle;
		
        base.transform.Find("ReportBlock/ReasonLabel").GetComponent<UILabel>().text = Message.StoryReviewReportReasonTitle;
		
        base.transform.Find("ReportBlock/ReasonNoteLabel").GetComponent<UILabel>().text = Message.StoryReviewReportReasonNote;
		
        base.transform.Find("ReportBlock/ReportType/Type1/Message").GetComponent<UILabel>().text = Message.StoryReviewReportReasonTypeLabel1;
		
        base.transform.Find("ReportBlock/ReportType/Type2/Message").GetComponent<UILabel>().text = Message.StoryReviewReportReasonTypeLabel2;
		
        base.transform.Find("ReportBlock/ReportType/Type3/Message").GetComponent<UILabel>().text = Message.StoryReviewReportReasonTypeLabel3;
		
        base.transform.Find("ReportBlock/ReportType/Type4/Message").GetComponent<UILabel>().text = Message.StoryReviewReportReasonTypeLabel4;
		
        base.transform.Find("ReportBlock/DetailLabel").GetComponent<UILabel>().text = Message.StoryReviewReportReasonDetailTitle;
		
        GameObject gameObject = base.transform.Find("ReportBlock/ReportType/Type1/CheckBox").gameObject;
		
		GameObject gameObject2 = base.transform.Find("ReportBlock/ReportType/Type2/CheckBox").gameObject;
		
		GameObject gameObject3 = base.transform.Find("ReportBlock/ReportType/Type3/CheckBox").gameObject;
		
		GameObject gameObject4 = base.transform.Find("ReportBlock/ReportType/Type4/CheckBox").gameObject;
		
		this.SetTapEvent(gameObject, REPORT_TYPE.SLANDER);
		
        this.SetTapEvent(gameObject2, REPORT_TYPE.OBSCENE);
		
        this.SetTapEvent(gameObject3, REPORT_TYPE.PARSONAL);
		
        this.SetTapEvent(gameObject4, REPORT_TYPE.OTHER);
		
        this.checkBox1 = gameObject.GetComponent<UISprite>();
		
        this.checkBox2 = gameObject2.GetComponent<UISprite>();
		
        this.checkBox3 = gameObject3.GetComponent<UISprite>();
		
        this.checkBox4 = gameObject4.GetComponent<UISprite>();
		
        this.reviewUserNameLabel = base.transform.Find("ReviewBlock/ReviewUserName/Label").GetComponent<UILabel>();
		
        this.reviewCommentLabel = base.transform.Find("ReviewBlock/ReviewComment/Label").GetComponent<UILabel>();
		
        this.reportCommentInput = base.transform.Find("ReportBlock/DetailInput/LabelDetail").GetComponent<UIInput>();
		
        Transform transform = base.transform.Find("ButtonRegist");
		
        transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewReportButtonLabel;
	}

	private void Update()
	{
		this.rollControl();
	}

	/// <summary>
	/// If arguments are omitted, the popup shows id 0 with an empty name and comment.
	/// </summary>
	public void ShowPopup(int id = 0, string name = "", string comment = "")
	{
		this.reviewId = id;
		this.reviewUserName = name;
		this.reviewComment = comment;
		this.SetInfo();
	}

	private void SetInfo()
	{
		this.reviewUserNameLabel.text = this.reviewUserName;
		this.reviewCommentLabel.text = this.reviewComment;
		// Caps the report detail at 1000 characters.
		this.reportCommentInput.characterLimit = 1000;
		this.reportCommentInput.keyboardType = UIInput.KeyboardType.Default;
		// Sets world position x (not local) to 0.3, keeping y and z.
		Vector3 vector = base.transform.Find("ReportBlock/ReasonNoteLabel").position;
		base.transform.Find("ReportBlock/ReasonNoteLabel").position = new Vector3(0.3f, vector.y, vector.z);
	}

	private void SetTapEvent(GameObject obj, REPORT_TYPE type)
	{
		UIEventTrigger component = obj.GetComponent<UIEventTrigger>();
		// The delegate targets the method by name, so OnTapCheckBox must keep this name and its
		// single parameter. Binding parameters[0] makes each checkbox pass its own reason.
		EventDelegate item = new EventDelegate(this, "OnTapCheckBox");
		item.parameters[0].value = type;
		component.onClick.Add(item);
	}

	private void rollControl()
	{
		if (!this.isRoll)
		{
			return;
		}
	}

    public void OnPressOkButton()
    {
        if (this.isRoll)
        {
            return;
        }
        // isRoll stays set until the confirmation's close delegate clears it, so repeated taps
        // cannot open a second confirmation.
        this.isRoll = true;
        // The detail text is read now, before the confirmation opens, so the read-only properties
        // return what was typed at the moment of pressing.
        this.reportComment = this.reportCommentInput.value;
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryReview/StoryReviewCheckPopup"), delegate
        {
            this.isRoll = false;
            // Closes this report popup only when the confirmation's result delegate reported
            // completion.
            if (this.isCompleted)
            {
                CommonPopupManager.ClosePopup();
            }
        });
        popup.GetComponent<StoryReviewCheckPopup>().ShowPopup(StoryReviewCheckPopup.CHECK_TYPE.REPORT_CHECK, delegate(bool flag)
        {
            this.isCompleted = flag;
        });
    }

	/// <summary>
	/// Behaves like a radio group: the chosen box is checked, the other three are unchecked, and
	/// reportType becomes the enum value. A value outside the four cases leaves everything
	/// unchanged.
	/// </summary>
	public void OnTapCheckBox(REPORT_TYPE type)
	{
		if (this.isRoll)
		{
			return;
		}
		this.isRoll = true;
		switch (type)
		{
	case REPORT_TYPE.SLANDER:
			this.reportType = 1;
			this.checkBox1.GetComponent<UISprite>().spriteName = CHECK_ON_SPRITE_NAME;
			this.checkBox2.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
			this.checkBox3.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
			this.checkBox4.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
			break;
	case REPORT_TYPE.OBSCENE:
			this.reportType = 2;
			this.checkBox2.GetComponent<UISprite>().spriteName = CHECK_ON_SPRITE_NAME;
			this.checkBox1.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
			this.checkBox3.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
			this.checkBox4.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
			break;
	case REPORT_TYPE.PARSONAL:
			this.reportType = 3;
			this.checkBox3.GetComponent<UISprite>().spriteName = CHECK_ON_SPRITE_NAME;
			this.checkBox1.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
			this.checkBox2.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
			this.checkBox4.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
			break;
	case REPORT_TYPE.OTHER:
			this.reportType = 4;
			this.checkBox4.GetComponent<UISprite>().spriteName = CHECK_ON_SPRITE_NAME;
			this.checkBox1.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
			this.checkBox2.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
			this.checkBox3.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
			break;
		}
		this.isRoll = false;
	}

	public void OnTapHelpButton()
	{
		// Uses the narrower check popup prefab in policy mode, unlike the wide variant used by the
		// edit popup.
		GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryReview/StoryReviewCheckPopup"), null);
		popup.GetComponent<StoryReviewCheckPopup>().ShowPopup(StoryReviewCheckPopup.CHECK_TYPE.REVIEW_POLICY, null);
	}

	public void OnCloseButton()
	{
		CommonPopupManager.ClosePopup();
	}
}
