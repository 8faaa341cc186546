/*
 * Runs a confirmation popup that sends a review, a profile edit or a report on a review to a
 * server check, shows the result, and on confirmation posts the registration. ShowPopup stores the
 * check type and callback, copies the entered values from whichever edit or report popup is found
 * in the scene, then starts checkTask. checkTask posts those values to the check API and stores
 * result_code and review_policy. Show then fills in and activates the one sub-screen that matches
 * the check type, enabling the register button only for the all-right code. OnRegistButton runs
 * the matching registration coroutine, whose completion message calls the callback with true and
 * closes the popup, so ShowPopup must run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ストーリー評価チェック画面
/// </summary>
public class StoryReviewCheckPopup : MonoBehaviour {

	//-----------------------------------
	// 定数
	//-----------------------------------
	/** 全チェックOK */
	private const int RESULT_CODE_ALL_RIGHT = 1;
	/** 入力エラー */
	private const int RESULT_CODE_EMPTY = 2;
	/** NGワード */
	private const int RESULT_CODE_NG_WORD = 3;
	/** 個人情報 */
	private const int RESULT_CODE_PARSONAL_INFO = 4;
	/** エラー */
	private const int RESULT_CODE_ERROR = 9;
	
	
	/// <summary>
	/// Each member's numeric value is posted as check_type, so renumbering changes the request. The
	/// two policy members only fetch policy text, use the policy screen and have no registration
	/// step.
	/// </summary>
	public enum CHECK_TYPE {
		REVIEW_CHECK = 1,
		REVIEW_POLICY = 2,
		PROFILE_CHECK = 3,
		PROFILE_POLICY = 4,
		REPORT_CHECK = 5,
	}


	/// <summary>
	/// Set by ShowPopup and read later by checkTask, Show and OnRegistButton, so all of them act on
	/// the type from the most recent ShowPopup call.
	/// </summary>
	private CHECK_TYPE checkType;
	
	
	//-----------------------------------
	// インスタンス変数
	//-----------------------------------
	/** コールバック */
	private System.Action<bool> callback;
	/** 大作ID */
	private int gstoryId;
	/** ストーリー評価（星の数） */
	private int ratingNumber;
	/** レビュータイトル */
	private string reviewTitle = string.Empty;
	/** レビューコメント */
	private string reviewComment = string.Empty;
	/** ネタバレフラグ（0:なし 1:あり） */
	private int spoilFlag;
	/** プライベートフラグ（0:表示する 1:表示しない） */
	private int privateFlag;
	/** 自己紹介文コメント */
	private string introductionComment = string.Empty;
	/** ニックネーム */
	private string nickName = string.Empty;
	/** 名 */
	private string firstName = string.Empty;
	/** 姓 */
	private string lastName = string.Empty;
	/** 誕生日（未入力開始の可能性があるからこの形式) */
	private string birthday = string.Empty;
	/** トップ画像ファイルID */
	private int selectImageFileId;
	/** ユーザー感想文ID */
	private int reviewId;
	/** 通報タイプ */
	private int reportType;
	/** 通報コメント */
	private string reportComment = string.Empty;
	/** レビューをしているユーザー名 */
	private string reportReviewUserName = string.Empty;
	/** レビューコメント */
	private string reportReviewComment = string.Empty;
	/** プロフィール情報プライベートフラグ（0:表示する 1:表示しない） */
	private int profilePrivateFlag;
	/** ポリシー文章 */
	private string policyText = string.Empty;
	/** チェック結果 */
	private int resultCode;
	
	
	//-----------------------------------
	// 変数
	//-----------------------------------
	/** ヘッダータイトル */
	private UILabel headerLabel;
	/** レビューチェック画面 */
	private Transform reviewObject;
	/** プロフィールチェック画面 */
	private Transform profileObject;
	/** レポートチェック画面 */
	private Transform reportObject;
	/** 規約表示画面 */
	private Transform policyObject;
	/** ピンク */
	private Color colorPink;
	/** グレー */
	private Color colorGray;
	/** 赤 */
	private Color colorRed;
	
	
	// Use this for initialization
	void Awake() {
		// The header, ReviewCheck and Policy are dereferenced without a null check, so the popup
		// prefab must contain these children.
		headerLabel = transform.Find("ContentHeader/Label").GetComponent<UILabel>();
		
		reviewObject = transform.Find("ReviewCheck").transform;
		policyObject = transform.Find("Policy").transform;
		// Every sub-screen starts hidden and one is activated only after the check response
		// arrives. Nothing is shown while the request runs, or at all if it comes back empty.
		reviewObject.gameObject.SetActive(false);
		policyObject.gameObject.SetActive(false);
		
		// ProfileCheck and ReportCheck are optional children. When one is absent its field stays
		// null, and ShowProfileCheck or ShowReportCheck dereference that field without a check.
		if(transform.Find("ProfileCheck") != null) {
			profileObject = transform.Find("ProfileCheck").transform;
			profileObject.gameObject.SetActive(false);
		}
		
		if(transform.Find("ReportCheck") != null) {
			reportObject = transform.Find("ReportCheck").transform;
			reportObject.gameObject.SetActive(false);
		}
		
		// Colors are cached once. Pink marks an enabled register button and the spoiler tag, gray
		// a disabled button, and red the private tag and private note.
		colorPink = PortalConfig.COLOR_PINK;
		colorGray = PortalConfig.COLOR_BLUE_GRAY;
		colorRed = PortalConfig.COLOR_PINK_RED;
	}
	
	void Start() {}
	
	void Update() {}
	
	
	/// <summary>
	/// ポップアップ表示
	/// </summary>
	/// <param name="pCheckType">チェック種別</param>
	/// <param name="pCallback">コールバック</param>
	public void ShowPopup(CHECK_TYPE pCheckType, System.Action<bool> pCallback = null) {
		
		// The type is stored before the branch below and before checkTask, because both read the
		// field and not the parameter.
		checkType = pCheckType;
		callback = pCallback;
		
		// The policy types copy no input, so their check request carries only check_type.
		if(checkType == CHECK_TYPE.REVIEW_CHECK) {
			SetReviewParam();
			
		} else if(checkType == CHECK_TYPE.PROFILE_CHECK) {
			SetProfileParam();
			
		} else if(checkType == CHECK_TYPE.REPORT_CHECK) {
			SetReportParam();
		}
		
		// The check runs as a coroutine, so ShowPopup returns before any sub-screen is visible.
		StartCoroutine(checkTask());
	}
	
	/// <summary>
	/// 登録が押された時
	/// </summary>
	public void OnRegistButton() {
		
		// Dispatches on the type saved by ShowPopup. For the two policy types no branch matches
		// and the button does nothing.
		if(checkType == CHECK_TYPE.REVIEW_CHECK) {
			StartCoroutine(registReviewTask());
			
		} else if(checkType == CHECK_TYPE.PROFILE_CHECK) {
			StartCoroutine(registProfileTask());
			
		} else if(checkType == CHECK_TYPE.REPORT_CHECK) {
			StartCoroutine(registReportTask());
		}
	}
	
	/// <summary>
	/// キャンセルが押された時
	/// </summary>
	public void OnCloseButton() {
		// Closing here does not invoke the callback, so the caller only hears back after a
		// successful registration.
		CommonPopupManager.ClosePopup();
	}
	
	/// <summary>
	/// 入力事項取得 - レビュー
	/// </summary>
	private void SetReviewParam() {
		
		// 大作ID
		// ストーリー評価（星の数）
		// レビュータイトル
		// レビューコメント
		// spoilフラグ
		// privateフラグ
		
		StoryReviewEditPopup popup1 = FindObjectOfType<StoryReviewEditPopup>();
		// The standard edit popup is preferred; the wide variant is searched only when no standard
		// one exists. If neither is found, the fields keep their earlier values or defaults.
		if(popup1 != null) {
			gstoryId = popup1.GstoryId;
			ratingNumber = popup1.RatingNumber;
			reviewTitle = popup1.ReviewTitle;
			reviewComment = popup1.ReviewComment;
			spoilFlag = popup1.SpoilFlag;
			privateFlag = popup1.PrivateFlag;
			
		} else {
			StoryReviewEditWidePopup popup2 = FindObjectOfType<StoryReviewEditWidePopup>();
			if(popup2 != null) {
				gstoryId = popup2.GstoryId;
				ratingNumber = popup2.RatingNumber;
				reviewTitle = popup2.ReviewTitle;
				reviewComment = popup2.ReviewComment;
				spoilFlag = popup2.SpoilFlag;
				privateFlag = popup2.PrivateFlag;
			}
		}
	}
	
	/// <summary>
	/// 入力事項取得 - プロフィール
	/// </summary>
	private void SetProfileParam() {
		
		// ニックネーム
		// 誕生日の計算（Y/m/d形式で設定する）とチェック
		// トップ画像ファイルID
		// 自己紹介文
		// private_flag（1:表示しない 0:表示する）
		
		ProfileEditPopup popup = FindObjectOfType<ProfileEditPopup>();
		// The names come from UserDao, while the image, introduction and private flag come from
		// the edit popup. All of them are read only when that popup is found.
		if(popup != null) {
			nickName = UserDao.NickName;
			lastName = UserDao.LastName;
			firstName = UserDao.FirstName;
			selectImageFileId = popup.SelectImageFileId;
			introductionComment = popup.IntroductionComment;
			profilePrivateFlag = popup.PrivateFlag;
			
			// The birthday number is split into decimal digits 4-2-2 for display, so 12345678
			// gives "1234/56/78". Any other digit count leaves birthday unchanged, which is empty
			// by default.
			string d = UserDao.BirthDay.ToString();
			if(d.Length == 8) {
				birthday = string.Format("{0}/{1}/{2}", d.Substring(0, 4), d.Substring(4, 2), d.Substring(6, 2));
			}
		}
	}
	
	/// <summary>
	/// 入力事項取得 - 通報
	/// </summary>
	private void SetReportParam() {
		
		// u_story_review_id
		// report_type
		// report_reason
		// review_user_name
		// review_comment
		
		StoryReviewReportPopup popup = FindObjectOfType<StoryReviewReportPopup>();
		// The reported review's user name and comment are copied only for display on the report
		// screen. registReportTask posts just the id, the type and the report comment.
		if(popup != null) {
			reviewId = popup.ReviewId;
			reportType = popup.ReportType;
			reportComment = popup.ReportComment;
			reportReviewUserName = popup.ReviewUserName;
			reportReviewComment = popup.ReviewComment;
		}
	}
	
	
	//==============================================================================
	// コルーチン
	//==============================================================================
	
	/// <summary>
	/// チェック処理
	/// </summary>
	/// <returns>The task.</returns>
	private IEnumerator checkTask() {
		
		string responseData = string.Empty;
		
		IDictionary<string, object> post = new Dictionary<string, object>();
		// Every request carries the type. Each branch adds only the fields checked for that type,
		// so report comments, profile names and flags are not sent to the check.
		post["check_type"] = (int)checkType;
		
		if(checkType == CHECK_TYPE.REVIEW_CHECK) {
			post["rating_number"] = ratingNumber;
			post["review_title"] = reviewTitle;
			post["review_comment"] = reviewComment;
			
		} else if(checkType == CHECK_TYPE.PROFILE_CHECK) {
			post["nickname"] = nickName;
			post["introduction"] = introductionComment;
			
		} else if(checkType == CHECK_TYPE.REPORT_CHECK) {
			post["u_story_review_id"] = reviewId;
			post["report_type"] = reportType;
		}
		
		// The request enumerator is stepped by hand, one MoveNext per frame. The delegate stores
		// the response text in the local so it can be read after the loop.
		IEnumerator process = CommonWebRequest.Api("/api/review_check_api.php", post, delegate(string response) {
			responseData = response;
		});
		while(process.MoveNext()) {
			yield return null;
		}
		
		// A null or empty response ends the task without calling Show, which leaves every
		// sub-screen hidden and the callback uncalled.
		if(string.IsNullOrEmpty(responseData)) {
			yield break;
		}
		
		// Convert.ToInt32 accepts whatever boxed numeric type the parser produced. review_policy
		// is read for every check type, not only the policy types.
		IDictionary<string, object> responseDataMap = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		
		resultCode = System.Convert.ToInt32(responseDataMap["result_code"]);
		policyText = (string)responseDataMap["review_policy"];

		Show();
	}
	
	/// <summary>
	/// レビュー登録
	/// </summary>
	/// <returns>The review task.</returns>
	private IEnumerator registReviewTask() {
		
		string responseData = string.Empty;
		
		IDictionary<string, object> post = new Dictionary<string, object>();
		// Sends the full review, including the story id and both flags that the check request left
		// out.
		post["m_gstory_id"] = gstoryId;
		post["rating_number"] = ratingNumber;
		post["review_title"] = reviewTitle;
		post["review_comment"] = reviewComment;
		post["spoil_flag"] = spoilFlag;
		post["private_flag"] = privateFlag;
		
		IEnumerator process = CommonWebRequest.Api("/api/review_regist_api.php", post, delegate(string response) {
			responseData = response;
		});
		while(process.MoveNext()) {
			yield return null;
		}
		
		// On an empty response no message appears and the popup stays open, so the register button
		// can be pressed again.
		if(string.IsNullOrEmpty(responseData)) {
			yield break;
		}
		
		// Both the callback, which receives true, and ClosePopup run inside the delegate given to
		// the completion message. The callback runs first.
		CommonPopupManager.ShowSmallPopupMessage(Message.StoryReviewCheckCompleteMessage, delegate() {
			if(callback != null) {
				callback(true);
			}
			CommonPopupManager.ClosePopup();
		});
	}
	
	/// <summary>
	/// プロフィール登録
	/// </summary>
	private IEnumerator registProfileTask() {
		
		string responseData = string.Empty;
		
		IDictionary<string, object> post = new Dictionary<string, object>();
		post["profile_image_id"] = selectImageFileId;
		post["nickname"] = nickName;
		post["introduction"] = introductionComment;
		post["first_name"] = firstName;
		post["last_name"] = lastName;
		// The unformatted UserDao value is posted here. The formatted birthday field is only used
		// for display.
		post["birthday"] = UserDao.BirthDay;
		post["private_flag"] = profilePrivateFlag;
		
		IEnumerator process = CommonWebRequest.Api("/api/profile_edit_api.php", post, delegate(string response) {
			responseData = response;
		});
		while(process.MoveNext()) {
			yield return null;
		}
		
		if(string.IsNullOrEmpty(responseData)) {
			yield break;
		}
		
		// Same completion flow as the review task, with the same shared message text and callback
		// order.
		CommonPopupManager.ShowSmallPopupMessage(Message.StoryReviewCheckCompleteMessage, delegate() {
			if(callback != null) {
				callback(true);
			}
			CommonPopupManager.ClosePopup();
		});
	}
	
	/// <summary>
	/// 通報登録
	/// </summary>
	/// <returns>The review task.</returns>
	private IEnumerator registReportTask() {
		
		string responseData = string.Empty;
		
		IDictionary<string, object> post = new Dictionary<string, object>();
		// Only the id, type and free-text comment are registered. The user name and review comment
		// copied in SetReportParam are display-only.
		post["u_story_review_id"] = reviewId;
		post["report_type"] = reportType;
		post["report_comment"] = reportComment;
		
		IEnumerator process = CommonWebRequest.Api("/api/review_report_api.php", post, delegate(string response) {
			responseData = response;
		});
		while(process.MoveNext()) {
			yield return null;
		}
		
		if(string.IsNullOrEmpty(responseData)) {
			yield break;
		}
		
		CommonPopupManager.ShowSmallPopupMessage(Message.StoryReviewCheckCompleteMessage, delegate() {
			if(callback != null) {
				callback(true);
			}
			CommonPopupManager.ClosePopup();
		});
	}
	
	
	//==============================================================================
	// 表示
	//==============================================================================
	
	/// <summary>
	/// 表示
	/// </summary>
	private void Show() {
		
		// Chooses the sub-screen from checkType. Each Show method activates one child, so only
		// that screen becomes visible.
		switch(checkType) {
			case CHECK_TYPE.REVIEW_CHECK:
				ShowReviewCheck();
				break;
			case CHECK_TYPE.PROFILE_CHECK:
				ShowProfileCheck();
				break;
			case CHECK_TYPE.REVIEW_POLICY:
			case CHECK_TYPE.PROFILE_POLICY:
				ShowPolicy();
				break;
			case CHECK_TYPE.REPORT_CHECK:
				ShowReportCheck();
				break;
		}
	}
	
	/// <summary>
	/// 表示 - レビューチェック画面
	/// </summary>
	private void ShowReviewCheck() {
		// 入力結果
		headerLabel.text = Message.StoryReviewCheckHeadTitleReviewCheck;
		// Every label is refilled from Message on each call, so the text does not depend on what
		// the prefab holds.
		reviewObject.Find("ConfirmLabel").GetComponent<UILabel>().text = Message.StoryReviewCheckConfirmMessage;
		
		string storyName = string.Empty;
		string titleName = string.Empty;
		
		// Story and title names fall back to empty strings when the master lookups return null, so
		// the screen is still shown.
		MGstoryDto gstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
		if(gstoryDto != null) {
			storyName = gstoryDto.Name;
		
			MTitleDto titleDto = MasterDao.MTitleDao.GetDto(gstoryDto.TitleId);
			if(titleDto != null) {
				titleName = titleDto.Name;
			}
		}
		
		// 作品名
		Transform info = reviewObject.Find("ScrollPanel/StoryInfo");
		info.Find("StoryLabel").GetComponent<UILabel>().text = storyName;
		info.Find("TitleLabel").GetComponent<UILabel>().text = titleName;
		
		// 星の数
		SetReviewPanel(info, ratingNumber);
		// SetReviewPanel has already filled the five star sprites under StoryInfo from
		// ratingNumber before this caption is set.
		info.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewCheckStarLabel;
		
		// レビュータイトル
		reviewObject.Find("ScrollPanel/ReviewTitle").GetComponent<UILabel>().text = reviewTitle;
		
		// レビューコメント
		reviewObject.Find("ScrollPanel/ReviewText").GetComponent<UILabel>().text = reviewComment;
		
		// ネタバレ
		GameObject spoil = reviewObject.Find("ScrollPanel/Spoil").gameObject;
		spoil.GetComponent<UISprite>().color = colorPink;
		spoil.transform.Find("Label").GetComponent<UILabel>().text = Message.Spoil;
		// The spoiler tag is shown only when the flag is 1; any other value hides it.
		if(spoilFlag == 1) {
			spoil.SetActive(true);
		} else {
			spoil.SetActive(false);
		}
		
		// プライベート
		GameObject privateObject = reviewObject.Find("ScrollPanel/Private").gameObject;
		privateObject.GetComponent<UISprite>().color = colorRed;
		privateObject.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewPrivate;
		// The private tag follows the same rule: visible for 1, hidden otherwise.
		if(privateFlag == 1) {
			privateObject.SetActive(true);
		} else {
			privateObject.SetActive(false);
		}

		// 注意文言とボタン
		UILabel noteLabel = reviewObject.Find("NoteLabel").GetComponent<UILabel>();
		GameObject registButton = reviewObject.Find("ButtonRegist").gameObject;
		GameObject cancelButton = reviewObject.Find("ButtonCancel").gameObject;
		
		// The note color is reset to navy before the result branch because the all-right branch
		// may turn it red, and these objects are reused across calls.
		noteLabel.color = PortalConfig.COLOR_NAVY;
		registButton.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewCheckReviewButtonLabel;
		cancelButton.transform.Find("Label").GetComponent<UILabel>().text = Message.Cancel;
		
		// Only the all-right code enables the BoxCollider that lets the register button take
		// clicks. The empty, NG-word and personal-info codes disable it and gray it out. Any other
		// code, such as the error value, matches no branch and leaves the note and button as they
		// were.
		if(resultCode == RESULT_CODE_ALL_RIGHT) {
			noteLabel.text = string.Empty;
			// For an accepted review marked private, the note warns in red; otherwise it stays
			// blank.
			if(privateFlag == 1) {
				noteLabel.text = Message.StoryReviewCheckPrivateLabel;
				noteLabel.color = colorRed;
			}
			registButton.GetComponent<BoxCollider>().enabled = true;
			registButton.GetComponent<UISprite>().color = colorPink;
			
		} else if(resultCode == RESULT_CODE_EMPTY) {
			noteLabel.text = Message.StoryReviewCheckEmptyMessage;
			registButton.GetComponent<BoxCollider>().enabled = false;
			registButton.GetComponent<UISprite>().color = colorGray;
			
		} else if(resultCode == RESULT_CODE_NG_WORD) {
			noteLabel.text = Message.StoryReviewCheckNgWordMessage;
			registButton.GetComponent<BoxCollider>().enabled = false;
			registButton.GetComponent<UISprite>().color = colorGray;
			
		} else if(resultCode == RESULT_CODE_PARSONAL_INFO) {
			noteLabel.text = Message.StoryReviewCheckPersonalInfoMessage;
			registButton.GetComponent<BoxCollider>().enabled = false;
			registButton.GetComponent<UISprite>().color = colorGray;
		}
		
		// 表示
		reviewObject.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// 表示 - プロフィールチェック画面
	/// </summary>
	private void ShowProfileCheck() {
		// 入力結果
		Transform scroll = profileObject.Find("ScrollPanel");
		
		headerLabel.text = Message.StoryReviewCheckHeadTitleProfileCheck;
		profileObject.Find("ConfirmLabel").GetComponent<UILabel>().text = Message.StoryReviewCheckProfileConfirmMessage;
		
		Transform profileBlock = scroll.Find("ProfileBlock");
		
		// トップ画像
		UITexture iconTexture = profileBlock.Find("ImageTexture").GetComponent<UITexture>();
		
		string imageUrl = string.Empty;
		// The image URL lookup is skipped when the profile image table is not loaded. An empty URL
		// then skips the download and leaves the texture as it was.
		if(MasterDao.MProfileImageDao != null) {
			imageUrl = MasterDao.MProfileImageDao.GetProfileImage(selectImageFileId);
		}
		
		// The texture downloads in its own coroutine and is assigned when it arrives, possibly
		// after the screen is already active.
		if(imageUrl != string.Empty) {
			StartCoroutine(CommonWebRequest.Texture(imageUrl, delegate(Texture2D texture) {
				iconTexture.mainTexture = texture;
			}));
		}
		
		// ニックネーム
		profileBlock.Find("NickNameTitleLabel").GetComponent<UILabel>().text = Message.NickName;
		profileBlock.Find("NickNameLabel").GetComponent<UILabel>().text = nickName;
		profileBlock.Find("NameTitleLabel").GetComponent<UILabel>().text = Message.LastName;
		// Shows the family name first, then the given name, separated by one space.
		profileBlock.Find("NameLabel").GetComponent<UILabel>().text = string.Format("{0} {1}", lastName, firstName);
		profileBlock.Find("BirthdayTitleLabel").GetComponent<UILabel>().text = Message.BirthDay;
		profileBlock.Find("BirthdayLabel").GetComponent<UILabel>().text = birthday;
		
		// 自己紹介文
		scroll.Find("IntroductionTitleLabel").GetComponent<UILabel>().text = Message.Introduction;
		scroll.Find("Introduction").GetComponent<UILabel>().text = introductionComment;
		
		// 注意文言とボタン
		UILabel noteLabel = profileObject.Find("NoteLabel").GetComponent<UILabel>();
		GameObject registButton = profileObject.Find("ButtonRegist").gameObject;
		GameObject cancelButton = profileObject.Find("ButtonCancel").gameObject;
		
		noteLabel.color = PortalConfig.COLOR_NAVY;
		registButton.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewCheckProfileSaveButtonLabel;
		cancelButton.transform.Find("Label").GetComponent<UILabel>().text = Message.Cancel;
		
		// Unlike the review screen, an accepted profile shows an all-right message. A private flag
		// of 1 replaces it with the red private note.
		if(resultCode == RESULT_CODE_ALL_RIGHT) {
			noteLabel.text = Message.StoryReviewCheckProfileAllRightMessage;
			if(profilePrivateFlag == 1) {
				noteLabel.text = Message.StoryReviewCheckProfilePrivateLabel;
				noteLabel.color = colorRed;
			}
			registButton.GetComponent<BoxCollider>().enabled = true;
			registButton.GetComponent<UISprite>().color = colorPink;
			
		} else if(resultCode == RESULT_CODE_EMPTY) {
			noteLabel.text = Message.StoryReviewCheckProfileEmptyMessage;
			registButton.GetComponent<BoxCollider>().enabled = false;
			registButton.GetComponent<UISprite>().color = colorGray;
			
		} else if(resultCode == RESULT_CODE_NG_WORD) {
			noteLabel.text = Message.StoryReviewCheckProfileNgWordMessage;
			registButton.GetComponent<BoxCollider>().enabled = false;
			registButton.GetComponent<UISprite>().color = colorGray;
			
		} else if(resultCode == RESULT_CODE_PARSONAL_INFO) {
			noteLabel.text = Message.StoryReviewCheckProfilePersonalInfoMessage;
			registButton.GetComponent<BoxCollider>().enabled = false;
			registButton.GetComponent<UISprite>().color = colorGray;
		}
		
		// 表示
		profileObject.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// 表示 - レポートチェック画面
	/// </summary>
	private void ShowReportCheck() {
		// 入力結果
		Transform scroll = reportObject.Find("ScrollPanel");
		
		headerLabel.text = Message.StoryReviewCheckHeadTitleReportCheck;
		reportObject.Find("ConfirmLabel").GetComponent<UILabel>().text = Message.StoryReviewCheckReportConfirmMessage;
		
		// ユーザー名
		scroll.Find("UserNameTitle").GetComponent<UILabel>().text = Message.StoryReviewCheckReportUserNameLabel;
		scroll.Find("UserNameLabel").GetComponent<UILabel>().text = reportReviewUserName;
		
		// レビューコメント
		scroll.Find("ReviewCommentTitle").GetComponent<UILabel>().text = Message.StoryReviewCheckReportUserReviewLabel;
		scroll.Find("ReviewCommentLabel").GetComponent<UILabel>().text = reportReviewComment;

		// 通報タイプ
		string reportText = string.Empty;
		
		// The stored int is cast to the report popup's enum. A value that matches none of the four
		// cases leaves the type label empty.
		switch((StoryReviewReportPopup.REPORT_TYPE)reportType) {
			case StoryReviewReportPopup.REPORT_TYPE.SLANDER:
				reportText = Message.StoryReviewReportReasonTypeLabel1;
				break;
			case StoryReviewReportPopup.REPORT_TYPE.OBSCENE:
				reportText = Message.StoryReviewReportReasonTypeLabel2;
				break;
			case StoryReviewReportPopup.REPORT_TYPE.PARSONAL:
				reportText = Message.StoryReviewReportReasonTypeLabel3;
				break;
			case StoryReviewReportPopup.REPORT_TYPE.OTHER:
				reportText = Message.StoryReviewReportReasonTypeLabel4;
				break;
		}
		
		scroll.Find("ReportTypeTitle").GetComponent<UILabel>().text = Message.StoryReviewCheckReportTypeLabel;
		scroll.Find("ReportTypeLabel").GetComponent<UILabel>().text = reportText;
		
		// 通報理由
		scroll.Find("ReportCommentTitle").GetComponent<UILabel>().text = Message.StoryReviewCheckReportComment;
		scroll.Find("ReportComment").GetComponent<UILabel>().text = reportComment;
		
		// 注意文言とボタン
		UILabel noteLabel = reportObject.Find("NoteLabel").GetComponent<UILabel>();
		GameObject registButton = reportObject.Find("ButtonRegist").gameObject;
		GameObject cancelButton = reportObject.Find("ButtonCancel").gameObject;
		
		registButton.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewCheckReportButtonLabel;
		cancelButton.transform.Find("Label").GetComponent<UILabel>().text = Message.Cancel;
		
		// Only the all-right and empty codes are handled for reports; any other code leaves the
		// note and button untouched. The note color is never set on this screen.
		if(resultCode == RESULT_CODE_ALL_RIGHT) {
			noteLabel.text = Message.StoryReviewCheckReportAllRightMessage;
			registButton.GetComponent<BoxCollider>().enabled = true;
			registButton.GetComponent<UISprite>().color = colorPink;
			
		} else if(resultCode == RESULT_CODE_EMPTY) {
			noteLabel.text = Message.StoryReviewCheckReportEmptyMessage;
			registButton.GetComponent<BoxCollider>().enabled = false;
			registButton.GetComponent<UISprite>().color = colorGray;
		}
		
		// 表示
		reportObject.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// 表示 - 規約表示情報
	/// </summary>
	private void ShowPolicy() {
		// 言語設定
		if(checkType == CHECK_TYPE.REVIEW_POLICY) {
			headerLabel.text = Message.StoryReviewCheckHeadTitleReviewPolicy;
		} else {
			headerLabel.text = Message.StoryReviewCheckHeadTitleProfilePolicy;
		}
		// policyText holds the review_policy text from the check response.
		policyObject.Find("ScrollPanel/TextLabel").GetComponent<UILabel>().text = policyText;
		policyObject.Find("ButtonClose/Label").GetComponent<UILabel>().text = Message.Close;
		
		// 表示
		policyObject.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// 評価表示処理
	/// </summary>
	/// <param name="info">ストーリー情報</param>
	/// <param name="score">ストーリー評価</param>
	private void SetReviewPanel(Transform info, float score) {
		// Each of the five star sprites is filled against its own position, from 1 to 5.
		Transform reviewPanel = info.Find("ReviewPanel");
		
		// score is ratingNumber widened to float, so with whole-number ratings each star ends up
		// either full or empty.
		SetFillAmount(reviewPanel.Find("Review1/Filled").GetComponent<UISprite>(), score, 1);
		SetFillAmount(reviewPanel.Find("Review2/Filled").GetComponent<UISprite>(), score, 2);
		SetFillAmount(reviewPanel.Find("Review3/Filled").GetComponent<UISprite>(), score, 3);
		SetFillAmount(reviewPanel.Find("Review4/Filled").GetComponent<UISprite>(), score, 4);
		SetFillAmount(reviewPanel.Find("Review5/Filled").GetComponent<UISprite>(), score, 5);
	}
	
	/// <summary>
	/// 塗りつぶし領域設定
	/// </summary>
	/// <param name="sprite">スプライト</param>
	/// <param name="score">スコア</param>
	/// <param name="review">レビュー(1～5)</param>
	private void SetFillAmount(UISprite sprite, float score, int review) {
		
		float amount = 0f;
		
		// A star is full once the score reaches its position; a score of 3 fills stars 1 to 3.
		if(score >= review) {
			amount = 1.0f;
		} else if(score >= (review - 1) && score <= review) {
			amount = score % 1;
		} else if(score <= review) {
			amount = 0f;
		}
		
		// fillAmount runs from 0 (empty) to 1 (full) on the filled sprite.
		sprite.fillAmount = amount;
	}
}
