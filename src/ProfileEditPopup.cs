/*
 * Runs a Unity (NGUI) popup where the user edits their profile and picks a profile icon. ShowPopup
 * stores the values passed in and fills the form through SetInfo. OnPressOkButton validates the
 * fields, writes them to UserDao and opens a review-confirmation popup that reports the result
 * through the stored callback. A second panel, selectImagePopup, lists acquired and unacquired
 * icons from ProfileImageDao on two tabs with an optional title filter. Selecting an acquired icon
 * changes selectImageFileId, which SetProfileImage and the save callback both read. isRoll,
 * selectTab and the selected-name fields are shared by these paths.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using SolteDor;

public class ProfileEditPopup : MonoBehaviour {

	// テキスト入力で使用できない記号のパターン
	private const string PATTERN_SPECIAL = @"[\\ \u3000\^\.\$\*\?\|\(\)\[\]\{\}\+\-,:;_\&\#\'\""]";

	/// <summary>
	/// The Find paths below are relative to profilePopup or to the birthday node, so they must
	/// match the prefab hierarchy exactly.
	/// </summary>
	private const string LABEL_NICK_NAME						= "NickNameInput/LabelNickName";			//ラベル ニックネーム
	private const string LABEL_INTRODUCTION						= "IntroductionInput/LabelIntroduction";	//ラベル 自己紹介
	private const string LABEL_FIRST_NAME						= "FirstNameInput/LabelFirstName";			//ラベル 名前
	private const string LABEL_LAST_NAME						= "LastNameInput/LabelLastName";			//ラベル 苗字
	/// <summary>
	/// Resolved from profilePopup; the three LABEL_BIRTHDAY_YEAR/MONTH/DAY paths are then resolved
	/// under this node, not under profilePopup.
	/// </summary>
	private const string LABEL_BIRTHDAY							= "BirthdayInput";							//ラベル 誕生日
	private const string LABEL_BIRTHDAY_YEAR					= "YearInput/LabelYear";					//ラベル 誕生日 年
	private const string LABEL_BIRTHDAY_MONTH					= "MonthInput/LabelMonth";					//ラベル 誕生日 月
	private const string LABEL_BIRTHDAY_DAY						= "DayInput/LabelDay";						//ラベル 誕生日 日
	/// <summary>
	/// Shown instead of the editable BirthdayInput when SetInfo takes its read-only birthday
	/// branch; checkBirthDay also treats it as already entered.
	/// </summary>
	private const string LABEL_BIRTHDAY_INFO					= "BirthdayInfo";							//ラベル 誕生日 表示
	private const string LABEL_BIRTHDAY_INFO_YEAR				= "YearInfo/Label";							//ラベル 誕生日 年 表示
	private const string LABEL_BIRTHDAY_INFO_MONTH				= "MonthInfo/Label";						//ラベル 誕生日 月 表示
	private const string LABEL_BIRTHDAY_INFO_DAY				= "DayInfo/Label";							//ラベル 誕生日 日　表示
	private const string BUTTON_OK								= "buttonOk";								//ボタン プロフィールポップアップ OKボタン
	/// <summary>
	/// No code in this class reads this value.
	/// </summary>
	private const string RETURN_METHOD							= "NativeCallBack";							//メソッド　端末で画像選択した際にフロント側にURLを返す時に使う
	/// <summary>
	/// checkBirthDay rejects a date that parses but has a year below this, e.g. "1899/12/31".
	/// </summary>
	private const int MIN_BIRTHDAY_YEAR							= 1900;										//生年月日 最低入力可能年
	private const string CHECK_ON_SPRITE_NAME					= "btn_check_on";							//画像　チェック状態時
	private const string CHECK_OFF_SPRITE_NAME					= "btn_check_off";							//画像　チェックなし状態時

	/// <summary>
	/// Stays 0 until OnPressOkButton sets it to 10, so checkName rejects every name if it is called
	/// before that.
	/// </summary>
	private uint MAX_CHAR_CAPITAL;
	/// <summary>
	/// Set to 30 in OnPressOkButton before checkNickName runs; the input itself allows up to 50
	/// characters.
	/// </summary>
	private uint MAX_NICKNAME_CHAR_CAPITAL;	// ニックネームの最大文字数

	//キー入力が押されているかどうか
	private bool isRoll;

	/// <summary>
	/// Only the out target of DateTime.TryParse in checkBirthDay; the parsed value is not read
	/// afterwards.
	/// </summary>
	private DateTime mBirthDayDate;

	/// <summary>
	/// Assigned in the Inspector; Awake dereferences it at once, so it must be set before the
	/// component wakes.
	/// </summary>
	[SerializeField] public Transform profilePopup;			// プロフィールポップアップ

	private UILabel nickNameTitle;							// ラベル　ニックネーム
	private UILabel firstNameTitle;							// ラベル　名前
	private UILabel lastNameTitle;							// ラベル　苗字
	private UILabel birthdayTitle;							// ラベル　誕生日

	private UILabel nickName;								// ニックネーム
	private UILabel firstName;								// 名前
	private UILabel lastName;								// 苗字
	private UILabel birthdayYear;							// 誕生日 年
	private UILabel birthdayMonth;							// 誕生日 月
	private UILabel birthdayDay;							// 誕生日 日

	private UILabel birthdayInfoYear;						// 誕生日 年 表示
	private UILabel birthdayInfoMonth;						// 誕生日 月 表示
	private UILabel birthdayInfoDay;						// 誕生日 日 表示

	private UIButton buttonOk;								// OKボタン

	private UIInput nickNameInput;							// インプットボックス ニックネーム
	private UIInput introductionInuput;						// インプットボックス 自己紹介
	private UIInput firstNameInput;							// インプットボックス 名前
	private UIInput lastNameInput;							// インプットボックス 苗字
	private UIInput birthdayYearInput;						// インプットボックス 誕生日 年
	private UIInput birthdayMonthInput;						// インプットボックス 誕生日 月
	private UIInput birthdayDayInput;						// インプットボックス 誕生日 日

	private GameObject noNickNameLabel;						// ラベル ニックネーム 入力ヒントラベル
	private GameObject noIntroductionLabel;					// ラベル 自己紹介 入力ヒントラベル
	private GameObject birthday;							// 誕生日ラベル
	private GameObject birthdayInfo;						// 誕生日表示ラベル

	private GameObject defaltProfileImage;					// プロフィール初期画像
	private UITexture profileImageTexture;					// プロフィール画像テクスチャ
	private UISprite checkBox;								// プロフィールチェックボックス

	/// <summary>
	/// Tab buttons, the sort pull-down and the scroll panel pieces below are looked up again by
	/// IconSales each time the icon picker opens; the scroll parts are cached once in Awake.
	/// </summary>
	private GameObject mAcquiredButton;
	private GameObject mUnacquiredButton;
	private UILabel mAcquiredButtonLabel;
	private UILabel mUnacquiredButtonLabel;
	private GameObject IconPullDown;
	private UILabel IconPullDownLabel;
	private Transform mScrollPanel;
	/// <summary>
	/// The same ScrollPanel object as mScrollPanel; its clipOffset is reset to zero together with
	/// the position so the list starts from the top.
	/// </summary>
	private UIPanel mScrollPanel_;
	private UIScrollView mScrollPanelView;

	/// <summary>
	/// Section roots for the two tabs; each holds a template ImageGrid and ImageBase plus the
	/// "Grid" clone the list builders create.
	/// </summary>
	private Transform mAcquired;
	private Transform mUnacquired;

	/// <summary>
	/// Label shown in place of a tab's icons when a title filter matches nothing.
	/// </summary>
	private GameObject notIconList;
	/// <summary>
	/// Grid of the most recently built acquired icon; SelectImage looks up the previously selected
	/// icon under it by name.
	/// </summary>
	private Transform gridImageParent;
	private Transform gridImageUnParent;
	/// <summary>
	/// 1 shows the acquired tab and 2 the unacquired one; SetIcon and SelectImage do nothing for
	/// any other value.
	/// </summary>
	private int selectTab;
	private string selectColor;
	/// <summary>
	/// Null or empty means no filter, so every icon is listed.
	/// </summary>
	private List<int> selectTitleList;				//選択しているタイトル

	private string introductionComment;
	/// <summary>
	/// 1 means the private checkbox is on; any other value is shown as off, and OnTapCheckPrivate
	/// only toggles between 1 and 0.
	/// </summary>
	private int privateFlag;
	/// <summary>
	/// Profile image ID, a key into imageFileDic; it is passed back through the save callback.
	/// </summary>
	private int selectImageFileId;
	/// <summary>
	/// Item ID of the icon last selected on the unacquired tab; SelectImage stores it there.
	/// </summary>
	private int selectUnImageFileId;
	private bool isChanging;

	[SerializeField] public Transform selectImagePopup;				// 画像選択ポップアップ

	private Transform acquiredImageGrid;							// 取得画像表示Grid
	private GameObject acquiredImageBase;							// 取得画像表示ベース
	private Transform unacquiredImageGrid;							// 未取得画像表示Grid
	private GameObject unacquiredImageBase;							// 未取得画像表示ベース

	/// <summary>
	/// ProfileImageDao lists that SetIcon copies in before building each tab.
	/// </summary>
	private IList<AcquiedListDto> acquiredList = new List<AcquiedListDto>();
	private IList<UnAcquiedListDto> unacquiredList = new List<UnAcquiedListDto>();
	/// <summary>
	/// Six-digit object name, such as "000042", of the icon whose Flame frame is currently shown;
	/// empty until an icon is framed.
	/// </summary>
	private string selectAcquiredName = string.Empty;
	private string selectUnacquiredName = string.Empty;

	// ポイントアイコン画像
	private const string ICON_POINT_NAME = "story_detail_icon_point_en";

    /// <summary>
    /// Entered birthday, first as "Y/M/D" for validation, then rebuilt as eight digits when the
    /// editable fields are shown.
    /// </summary>
    private string joinBirthDay = string.Empty;
    /// <summary>
    /// Eight-digit birthday loaded in SetInfo, compared on save to tell whether the birthday
    /// changed.
    /// </summary>
    private string nowBirthday = string.Empty;

	public string IntroductionComment { get { return introductionComment; } }
	public int PrivateFlag { get { return privateFlag; } }
	public int SelectImageFileId { get { return selectImageFileId; } }

	/// <summary>
	/// Sets the localized texts and caches widget references by path. Transform.Find returns null
	/// for a missing child, so a renamed node makes the chained GetComponent call throw here.
	/// </summary>
	void Awake () {
		//ウィジット取得
		//ラベル
		profilePopup.transform.Find("Header/Label").GetComponent<UILabel>().text = Message.ProfileLabel;
		profilePopup.transform.Find("Message").GetComponent<UILabel>().text = Message.DisplayReview;
		profilePopup.transform.Find("MessageNote").GetComponent<UILabel>().text = Message.DisplayReviewAttention;
		profilePopup.transform.Find("AttentionLabel").GetComponent<UILabel>().text = Message.AttentionMessage;
		profilePopup.transform.Find("Image/ImageLabel").GetComponent<UILabel>().text = Message.ProfileImage;
		profilePopup.transform.Find("Image/SelectMessage").GetComponent<UILabel>().text = Message.SelectProfileImage;
		profilePopup.transform.Find("NickNameInput/TitleNickName").GetComponent<UILabel>().text = Message.NickName;
		profilePopup.transform.Find("IntroductionInput/TitleIntroduction").GetComponent<UILabel>().text = Message.Introduction;
		profilePopup.transform.Find("PrivateCheck/PriveteMessage").GetComponent<UILabel>().text = Message.PrivateProfile;
		profilePopup.transform.Find("PrivateCheck/PrivateAttention").GetComponent<UILabel>().text = Message.PrivateProfileAttention;
		profilePopup.transform.Find("FirstNameInput/TitleFirstName").GetComponent<UILabel>().text = Message.FirstName + Message.InTheStoryMessage;
		profilePopup.transform.Find("LastNameInput/TitleLastName").GetComponent<UILabel>().text = Message.LastName+Message.InTheStoryMessage;
		profilePopup.transform.Find("BirthdayInput/TitleBirthday").GetComponent<UILabel>().text = Message.BirthDay;
		profilePopup.transform.Find("BirthdayInput/YearInput/Label").GetComponent<UILabel>().text = Message.BirthDayYear;
		profilePopup.transform.Find("BirthdayInput/MonthInput/Label").GetComponent<UILabel>().text = Message.BirthDayMonth;
		profilePopup.transform.Find("BirthdayInput/DayInput/Label").GetComponent<UILabel>().text = Message.BirthDayDay;
		profilePopup.transform.Find("buttonOk/LabelOk").GetComponent<UILabel>().text = Message.Save;
		profilePopup.transform.Find("AttentionBDLabel").GetComponent<UILabel>().text = Message.BirthDayAttention;
		noNickNameLabel = profilePopup.transform.Find("NickNameInput/NoLabel").gameObject;
		noIntroductionLabel = profilePopup.transform.Find("IntroductionInput/NoLabel").gameObject;
		noNickNameLabel.GetComponent<UILabel>().text = Message.CharactersWitin30;
		noIntroductionLabel.GetComponent<UILabel>().text = Message.CharactersWitin95;
		//テクスチャ
		defaltProfileImage = profilePopup.transform.Find("Image/DefaultImageTexture").gameObject;
		// The downloaded texture goes here; DefaultImageTexture is shown instead when no known
		// image ID is selected.
		profileImageTexture = profilePopup.transform.Find("Image/ImageTexture").GetComponent<UITexture>();
		checkBox = profilePopup.transform.Find("PrivateCheck/CheckBox").GetComponent<UISprite>();
		//インプットボックス
		nickName = profilePopup.transform.Find(LABEL_NICK_NAME).GetComponent<UILabel>();
		// nickName and similar fields are the UILabel on the same node as each UIInput;
		// OnPressOkButton validates these labels' text.
		firstName = profilePopup.transform.Find(LABEL_FIRST_NAME).GetComponent<UILabel>();
		lastName = profilePopup.transform.Find(LABEL_LAST_NAME).GetComponent<UILabel>();
		birthday = profilePopup.transform.Find(LABEL_BIRTHDAY).gameObject;
		birthdayYear = birthday.transform.Find(LABEL_BIRTHDAY_YEAR).GetComponent<UILabel>();
		birthdayMonth = birthday.transform.Find(LABEL_BIRTHDAY_MONTH).GetComponent<UILabel>();
		birthdayDay = birthday.transform.Find(LABEL_BIRTHDAY_DAY).GetComponent<UILabel>();
		//OKボタン
		buttonOk = profilePopup.Find(BUTTON_OK).GetComponent<UIButton>();
		//インプットボックス
		//birthdayInfo系
		birthdayInfo = profilePopup.transform.Find(LABEL_BIRTHDAY_INFO).gameObject;
		birthdayInfoYear = birthdayInfo.transform.Find(LABEL_BIRTHDAY_INFO_YEAR).GetComponent<UILabel>();
		birthdayInfoMonth = birthdayInfo.transform.Find(LABEL_BIRTHDAY_INFO_MONTH).GetComponent<UILabel>();
		birthdayInfoDay = birthdayInfo.transform.Find(LABEL_BIRTHDAY_INFO_DAY).GetComponent<UILabel>();
		//インプットボックス
		nickNameInput = profilePopup.transform.Find(LABEL_NICK_NAME).GetComponent<UIInput>();
		introductionInuput = profilePopup.transform.Find(LABEL_INTRODUCTION).GetComponent<UIInput>();
		firstNameInput = profilePopup.transform.Find(LABEL_FIRST_NAME).GetComponent<UIInput>();
		lastNameInput = profilePopup.transform.Find(LABEL_LAST_NAME).GetComponent<UIInput>();
		birthdayYearInput = birthday.transform.Find(LABEL_BIRTHDAY_YEAR).GetComponent<UIInput>();
		birthdayMonthInput = birthday.transform.Find(LABEL_BIRTHDAY_MONTH).GetComponent<UIInput>();
		birthdayDayInput = birthday.transform.Find(LABEL_BIRTHDAY_DAY).GetComponent<UIInput>();

		// Icon-picker pieces; ShowSelectImagePopup and the tab handlers rely on these references.
		mScrollPanel = selectImagePopup.Find("ScrollPanel");
		mScrollPanel_ = mScrollPanel.GetComponent<UIPanel>();
		mScrollPanelView = mScrollPanel.GetComponent<UIScrollView>();
		mAcquired = mScrollPanel.Find("Acquired");
		mUnacquired = mScrollPanel.Find("UnAcquired");
		acquiredImageGrid = mAcquired.Find("ImageGrid");
		acquiredImageBase = mAcquired.Find("ImageBase").gameObject;
		unacquiredImageGrid = mUnacquired.Find("ImageGrid");
		unacquiredImageBase = mUnacquired.Find("ImageBase").gameObject;
		notIconList = mScrollPanel.Find("NotIconList").gameObject;
	}

	// 情報取得処理＋ポップアップ立ち上げ
	public void ShowPopup(string introductionStr ="", int flag = 0, int imageId = 0, bool selectFlag = false, Action<string, int, int> callback = null) {
		// ポップアップを開く前に渡された値を保持
		introductionComment = introductionStr;
		// These values must be set before SetInfo, which reads introductionComment, privateFlag
		// and selectImageFileId.
		privateFlag = flag;
		selectImageFileId = imageId;
		// Kept until OnPressOkButton's review popup reports a confirmed save.
		_callback = callback;

		SetInfo();

		if(selectFlag){
			// Lets a caller open straight into the icon picker after the form has been filled.
			ShowSelectImagePopup();
		}

	}

	//プロフィール・誕生日変更ポップアップの内容を作成
	public void SetInfo () {
		// If the master data is missing, the previous dictionary stays in place; it starts empty,
		// so SetProfileImage then shows the default image.
		if(MasterDao.MProfileImageDao != null){
			imageFileDic = MasterDao.MProfileImageDao.GetDtoDic();
		}

		//ニックネームをセット
		nickNameInput.value = UserDao.NickName;

		//自己紹介をセット
		introductionInuput.value = introductionComment;

		//名前をセット
		firstNameInput.value = UserDao.FirstName;

		//苗字をセット
		lastNameInput.value = UserDao.LastName;

		//誕生日をセット
		if(UserDao.BirthDay != 0 & UserDao.BirthDay.ToString().Length == 8){
			// Only an eight-digit value reaches here, e.g. 19900512 gives "1990", "05", "12", and
			// nowBirthday becomes "19900512". The single & evaluates both conditions.
			string year = UserDao.BirthDay.ToString().Substring(0,4);
			string month = UserDao.BirthDay.ToString().Substring(4,2);
			string day = UserDao.BirthDay.ToString().Substring(6,2);
			birthdayYear.text = year;
			birthdayMonth.text = month;
			birthdayDay.text = day;
			// Saved so OnPressOkButton can detect a changed birthday.
			nowBirthday = birthdayYear.text + birthdayMonth.text + birthdayDay.text;

			//誕生日登録促進チュートリアル通過チェック
			if(!UserDao.GetDtoTutoriaDisplay(TutorialType.BirthdayRegistration,0)){
                //誕生日ラベル非表示
				birthday.gameObject.SetActive(false);
				//誕生日編集用ラベル呼び出し
				birthdayInfo.transform.Find("TitleBirthday").GetComponent<UILabel>().text = Message.BirthdayInfoTitle;
				// When the tutorial check returns false, the editable year/month/day inputs are
				// hidden and the registered date is shown formatted through the Message templates.
				birthdayInfo.gameObject.SetActive(true);
				//登録済みの誕生日を表示
				birthdayInfoYear.text = string.Format(Message.BirthdayInfoYear,year);
				birthdayInfoMonth.text = string.Format(Message.BirthdayInfoMonth,month);
				birthdayInfoDay.text = string.Format(Message.BirthdayInfoDay,day);
			}
			else{
				birthdayYear.text = year;
				birthdayMonth.text = month;
				birthdayDay.text = day;
			}
		}

		//各種入力欄の最大数、入力文字の種類を指定
		nickNameInput.characterLimit = 50;
		// Limits: nickname 50, introduction 95, each name 10, year 4, month and day 2 characters.
		introductionInuput.characterLimit = 95;
		firstNameInput.characterLimit = 10;
		lastNameInput.characterLimit = 10;
		birthdayYearInput.characterLimit = 4;
		birthdayMonthInput.characterLimit = 2;
		birthdayDayInput.characterLimit = 2;

		// Names use the EmailAddress keyboard and the birthday parts a number pad; checkNameWidth
		// later rejects non-ASCII names.
		nickNameInput.keyboardType = UIInput.KeyboardType.Default;
		introductionInuput.keyboardType = UIInput.KeyboardType.Default;
		firstNameInput.keyboardType = UIInput.KeyboardType.EmailAddress;
		lastNameInput.keyboardType = UIInput.KeyboardType.EmailAddress;
		birthdayYearInput.keyboardType = UIInput.KeyboardType.NumberPad;
		birthdayMonthInput.keyboardType = UIInput.KeyboardType.NumberPad;		
		birthdayDayInput.keyboardType = UIInput.KeyboardType.NumberPad;

		//非公開フラグ
		if(privateFlag == 1){
			// Any value other than 1 shows the unchecked sprite.
			checkBox.spriteName = CHECK_ON_SPRITE_NAME;
		}else{
			checkBox.spriteName = CHECK_OFF_SPRITE_NAME;
		}

		//プロフィール画像をセット
		SetProfileImage();

        //規約クリック（初回のみ）
		if(!VCPermanentData.HasKeyAndNullOrEmptyCheck("PROFILE_FIRST_FLAG")){
			// The policy popup opens only while the PROFILE_FIRST_FLAG key is absent or empty;
			// storing "1" afterwards keeps it from opening on later visits.
			OnTapPolicyButton();
			VCPermanentData.SetData("PROFILE_FIRST_FLAG","1");
		}

		//新通知バッジ表示
		if(HomeDao.ProfileImageBadgeFlag == 1){
			// HomeDao.ProfileImageBadgeFlag equal to 1 shows the NEW badge on the image; any other
			// value hides it.
			profilePopup.transform.Find("Image/NewBadge").gameObject.SetActive(true);
		}else{
			profilePopup.transform.Find("Image/NewBadge").gameObject.SetActive(false);
		}
	}

    // 画像をセット
	private IDictionary<int,string> imageFileDic = new Dictionary<int, string>();
	/// <summary>
	/// File name for the current selectImageFileId, or empty when the ID is not in imageFileDic.
	/// </summary>
	private string imageFileName;
	private void SetProfileImage(){
		// Looks up the selected ID. On a hit the texture downloads asynchronously and the default
		// image hides at once, so the previous texture stays visible until the download finishes.
		if(imageFileDic != null && imageFileDic.ContainsKey(selectImageFileId)){
			imageFileName = imageFileDic[selectImageFileId];
			StartCoroutine(CommonWebRequest.Texture(imageFileName, (texture) => {
				profileImageTexture.mainTexture = texture;
			}));
			defaltProfileImage.gameObject.SetActive(false);
		}else{
			// Unknown IDs, including the default 0 when it is not a key, fall back to the default
			// image.
			imageFileName = string.Empty;
			defaltProfileImage.gameObject.SetActive(true);
		}
	}

	void Update()
	{
		// Calls rollControl every frame.
		rollControl();
	}

	//連打対策
	void rollControl()
	{ 
		// Returns in both cases, so this frame hook changes no state.
		if(isRoll == false)
		{
			return;
		}
	}

	//プロフィール変更ボタン
	public void OnPressOkButton()
	{
		// The slash form is what checkBirthDay parses, e.g. year "1990", month "5", day "12" gives
		// "1990/5/12".
		joinBirthDay = birthdayYear.text + "/" + birthdayMonth.text + "/" + birthdayDay.text;

		// isRoll is set before any popup appears and is cleared only by a popup close callback, so
		// repeated taps during validation or review are ignored.
		if(isRoll)
		{
			return;
		}

		isRoll = true;

		// Taken from the input now so the save callback reports the edited text.
		introductionComment = introductionInuput.value;

		// 名前は10文字
		// ニックネームは30文字

		MAX_CHAR_CAPITAL = 10;
		// Both limits must be in place before the check methods run below.
		MAX_NICKNAME_CHAR_CAPITAL = 30;

		//不適正な名前なら。
		if(!checkNickName(nickName.text)){
			// Checks run in order: nickname, last name, first name, birthday, then ASCII width.
			// Only the first failure is reported, and closing its popup clears isRoll.
			CommonPopupManager.ShowSmallPopupMessage(Message.NickNameInputError,
			() => {
				isRoll = false;
			},20);
		}
		else if(!checkName(lastName.text)){
			CommonPopupManager.ShowSmallPopupMessage(Message.NameInputError,
			() => {
				isRoll = false;
			},20);
		}
		else if(!checkName(firstName.text)){
			CommonPopupManager.ShowSmallPopupMessage(Message.FirstNameInputError,
			() => {
				isRoll = false;
			},20);
		}
		else if(!checkBirthDay(joinBirthDay)){
			CommonPopupManager.ShowSmallPopupMessage(Message.BirthDayInputError,
			() => {
				isRoll = false;
			},20);		
		}
		//不正な名前なら
		else if(!(checkNameWidth(nickName.text) & checkNameWidth(lastName.text) & checkNameWidth(firstName.text))){
			CommonPopupManager.ShowSmallPopupMessage(Message.NameWidthError,
			() => {
				isRoll = false;
			},20);
		}
		else
		{
			// Disabled until the review popup's close callback enables it again.
			buttonOk.isEnabled = false;
			UserDao.nickName = nickName.text;
			UserDao.lastName = lastName.text;
			UserDao.firstName = firstName.text;

            //誕生日欄が表示されている場合は誕生日変更を適用する
			if(birthday.activeInHierarchy){
                // Zero-pads each part, e.g. "1990","5","12" becomes "19900512" and is stored as
                // the integer 19900512. Without the editable section, joinBirthDay keeps the slash
                // form.
                joinBirthDay = string.Format("{0:D4}", int.Parse(birthdayYear.text)) + string.Format("{0:D2}", int.Parse(birthdayMonth.text)) + string.Format("{0:D2}", int.Parse(birthdayDay.text));
				UserDao.birthDay = int.Parse(joinBirthDay);
            }

			// The close callback restores isRoll and the button and closes the top popup, whether
			// or not the save was confirmed.
			GameObject showPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryReview/StoryReviewCheckPopup"), () => {
				isRoll = false;
				buttonOk.isEnabled = true;
				CommonPopupManager.ClosePopup();
			});
			showPopup.GetComponent<StoryReviewCheckPopup>().ShowPopup(StoryReviewCheckPopup.CHECK_TYPE.PROFILE_CHECK,
				(flag) => {
					// Only a confirmed review hands the edited values to the caller.
					if(flag){
						if(_callback != null){
							_callback.Invoke(introductionComment, privateFlag, selectImageFileId); 
						}

						// Updates the birthday tutorial only when the PROFILE_BIRTHDAY_FLAG key is
						// unset and the birthday text differs from the one loaded in SetInfo.
						if(!VCPermanentData.HasKeyAndNullOrEmptyCheck("PROFILE_BIRTHDAY_FLAG") && joinBirthDay != nowBirthday){
							VCPermanentData.SetData(string.Format("PROFILE_BIRTHDAY_FLAG",joinBirthDay), true.ToString());
							StartCoroutine(TutorialUpdateDao.Using(TutorialType.BirthdayRegistration,true, 0));
						}
					}
				}
			);
		}
	}

	// 名前が空白、空文字、特殊文字に該当していないかを正規表現で確認
	public bool checkName(string name){

		// Rejects an empty name, a name longer than MAX_CHAR_CAPITAL, or any character from
		// PATTERN_SPECIAL: backslash, ASCII and ideographic spaces, and the punctuation listed
		// there, such as period, hyphen, underscore, comma, colon, ampersand, hash and quotes.
		if(name.Length == 0 || name.Length > MAX_CHAR_CAPITAL){			
			Debug.Log("文字の長さが不正です : " + name);
			return false;		
		}
		if(Regex.IsMatch(name, PATTERN_SPECIAL)){			
			Debug.Log("不正です : " + name);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Same rules as checkName, but uses the nickname length limit.
	/// </summary>
	public bool checkNickName(string name){

		if(name.Length == 0 || name.Length > MAX_NICKNAME_CHAR_CAPITAL){			
			Debug.Log("文字の長さが不正です ニックネーム : " + name);
			return false;		
		}
		if(Regex.IsMatch(name, PATTERN_SPECIAL)){			
			Debug.Log("不正です ニックネーム : " + name);
			return false;
		}
		return true;
	}

	//名前が全角か全角文字が含まれているか
	public bool checkNameWidth(string name){

		// UTF-8 byte count equals character count only when every character is ASCII: "Taro" is 4
		// characters and 4 bytes and passes, while a 2-character kanji name is 6 bytes and fails.
		if(name.Length != System.Text.Encoding.GetEncoding("utf-8").GetByteCount(name)){
			
			Debug.Log("不適正な名前「全角の名前」です(翻訳版) : " + name);
			return false;		
		}

		Debug.Log("適正な名前です「半角かどうかチェック」(翻訳版)　: " + name);
		return true;

	}

	//誕生日周り
	private bool checkBirthDay(string text)
	{
		// Splits on '/' to get the year part; s[0] is read only after TryParse succeeds.
		string[] s = text.Split('/');

		// TryParse uses the current culture, e.g. "1990/5/12" parses and the year 1990 passes the
		// MIN_BIRTHDAY_YEAR check.
		if(DateTime.TryParse(text, out mBirthDayDate)) {
			if(int.Parse(s[0]) >= MIN_BIRTHDAY_YEAR) {
				
				Debug.Log("日付に変換できます : " + text);
				return true;
			}
			else {
				Debug.Log("ありえない年です : " + s[0]);
				return false;
			}
		}
		else {
			
			// An unparsable text still passes while the read-only birthday display is active,
			// because the stored birthday is not edited then.
			if (birthdayInfo.activeInHierarchy == true){
                Debug.Log("誕生日はすでに入力済みです");
				return true;
			}

			Debug.Log("日付に変換できません : " + text);
			return false;
		}
	}

	// 規約ポップアップ表示
	public void OnTapPolicyButton()
	{
		// Opens the shared review popup in policy mode with no callbacks.
		GameObject showPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryReview/StoryReviewCheckPopup"), null);
		showPopup.GetComponent<StoryReviewCheckPopup>().ShowPopup(StoryReviewCheckPopup.CHECK_TYPE.PROFILE_POLICY, null);
	}
	// 非公開設定の切り替え
	public void OnTapCheckPrivate()
	{
		// Toggles between 1 and 0 and keeps the checkbox sprite in step; the value reaches the
		// caller only through the save callback.
		if(privateFlag == 1){
			checkBox.spriteName = CHECK_OFF_SPRITE_NAME;
			privateFlag = 0;
		}else{
			checkBox.spriteName = CHECK_ON_SPRITE_NAME;
			privateFlag = 1;
		}
	}

	//画像選択ボタン
	public void OnTapImage()
	{
		ShowSelectImagePopup();
	}
	//ニックネーム入力欄
	public void OnChangeNickname()
	{
		// The hint label shows only while the field is empty.
		if( nickNameInput.value.Length > 0){
			noNickNameLabel.gameObject.SetActive(false);
        }else{
			noNickNameLabel.gameObject.SetActive(true);
		}
	}
	//自己紹介入力欄
	public void OnChangeIntroduction()
	{
		if( introductionInuput.value.Length > 0){
			noIntroductionLabel.gameObject.SetActive(false);
        }else{
			noIntroductionLabel.gameObject.SetActive(true);
		}
	}

	public void OnCloseButton()
	{
		// Closes the top popup through the shared manager; the save callback is not invoked.
		CommonPopupManager.ClosePopup();
	}

	/// <summary>
	/// Swaps the profile form for the icon picker and fades the picker in from 0 to 1 over 0.3
	/// seconds.
	/// </summary>
	public void ShowSelectImagePopup()
	{
		profilePopup.gameObject.SetActive(false);
		selectImagePopup.gameObject.SetActive(true);

		var selectPopupTween = selectImagePopup.gameObject.GetComponent<TweenAlpha>();
		selectPopupTween.style = UITweener.Style.Once;
		selectPopupTween.from = 0.0f;
		selectPopupTween.to = 1.0f;
		selectPopupTween.duration = 0.3f;
		selectPopupTween.ResetToBeginning();
		selectPopupTween.PlayForward();

        // Rebinds labels and tab handlers, and must run before the coroutine below builds the
        // list.
        IconSales();

		// Opening always starts on the acquired tab, but the tab sprites are restyled only by the
		// tab handlers.
		selectTab = 1;

		// The list fills after the data loads, so the grid can be empty briefly.
		StartCoroutine(IconSaleInfo());
	}

	/// <summary>
	/// Looks up the tab buttons and pull-down each time the picker opens and localizes their
	/// labels.
	/// </summary>
	private void IconSales(){

        // プロフィール画像選択
        selectImagePopup.Find("Header/Label").GetComponent<UILabel>().text = Message.IconSetHeader;
		mAcquiredButton = selectImagePopup.transform.Find("SelectTab/AcquiredButton").gameObject;
		mUnacquiredButton = selectImagePopup.transform.Find("SelectTab/UnAcquiredButton").gameObject;
		mAcquiredButtonLabel = mAcquiredButton.transform.Find("Label").GetComponent<UILabel>();
		mUnacquiredButtonLabel = mUnacquiredButton.transform.Find("Label").GetComponent<UILabel>();
		mAcquiredButtonLabel.text = Message.IconGetButton;
		mUnacquiredButtonLabel.text = Message.IconNotGetButton;

		// Both tab buttons get references to both buttons, so each handler can restyle the two
		// tabs together. A handler already in the list is not added again.
		EventDelegate action4 = new EventDelegate(this, "OnAcquiredButton");
		action4.parameters[0].value = mAcquiredButton;
		action4.parameters[1].value = mUnacquiredButton;
		EventDelegate.Add(mAcquiredButton.GetComponent<UIEventTrigger>().onClick, action4);

		EventDelegate action5 = new EventDelegate(this, "OnUnAcquiredButton");
		action5.parameters[0].value = mAcquiredButton;
		action5.parameters[1].value = mUnacquiredButton;
		EventDelegate.Add(mUnacquiredButton.GetComponent<UIEventTrigger>().onClick, action5);

		IconPullDown = selectImagePopup.transform.Find("SortPullDown").gameObject;
		IconPullDownLabel = IconPullDown.transform.Find("Label").GetComponent<UILabel>();
		IconPullDownLabel.text = Message.IconTitleSort;
		// Opens the title filter on tap; SortTitleIcon or onCloseTitleList closes it.
		EventDelegate action6 = new EventDelegate(this, "OnTapPullDown");
		EventDelegate.Add(IconPullDown.GetComponent<UIEventTrigger>().onClick, action6);

		// HomeDao.ProfileImageBallonFlag equal to 1 shows the badge on the unacquired tab; this
		// code never hides it again.
		if(HomeDao.ProfileImageBallonFlag == 1){
			mUnacquiredButton.transform.Find("Badge").gameObject.SetActive(true);
		}

		selectImagePopup.Find("ButtonSelect/Label").GetComponent<UILabel>().text = Message.IconSetButton;
	}

	/// <summary>
	/// Starts the delayed tab switch so the list can rebuild while hidden.
	/// </summary>
	public void OnAcquiredButton(GameObject acquiredButton, GameObject unacquiredButton) {
		StartCoroutine(OnAcquiredDelay(acquiredButton, unacquiredButton));
	}
	public IEnumerator OnAcquiredDelay(GameObject acquiredButton, GameObject unacquiredButton) {
		// Hides the list with alpha 0 while it is rebuilt, then shows it again 0.2 seconds later.
		mScrollPanel.GetComponent<UIPanel>().alpha = 0;
		selectTab = 1;
		mAcquired.gameObject.SetActive(true);
		mUnacquired.gameObject.SetActive(false);
		selectImagePopup.transform.Find("ButtonSelect").gameObject.SetActive(true);
		// Stops any scroll spring, then resets position y to 60 and the clip offset so the new
		// list starts at the top.
		mScrollPanelView.DisableSpring();
		mScrollPanel.localPosition = new Vector3(mScrollPanel.localPosition.x, 60, mScrollPanel.localPosition.z);
		mScrollPanel_.clipOffset = Vector2.zero;
		SetIcon();
		// The tab sprites and label colors change only after this wait.
		yield return new WaitForSeconds(0.2f);
		mScrollPanel.GetComponent<UIPanel>().alpha = 1;
		selectColor = "#CE5296FF";
		var AcquiredSprite = acquiredButton.GetComponent<UISprite>();
		var UnacquiredSprite = unacquiredButton.GetComponent<UISprite>();
		var AcquiredLabel = acquiredButton.transform.Find("Label").GetComponent<UILabel>();
		var UnacquiredLabel = unacquiredButton.transform.Find("Label").GetComponent<UILabel>();
		AcquiredSprite.spriteName = "tab_rank_on1";
		AcquiredSprite.color = PortalConfig.COLOR_PINK;
		AcquiredLabel.color = Color.white;
		UnacquiredSprite.spriteName = "tab_rank_off2";
		UnacquiredSprite.color = PortalConfig.COLOR_PINK;
		UnacquiredLabel.color = PortalConfig.COLOR_PINK;
	}
	/// <summary>
	/// Works like OnAcquiredButton but switches to tab 2.
	/// </summary>
	public void OnUnAcquiredButton(GameObject acquiredButton, GameObject unacquiredButton) {
		StartCoroutine(OnUnAcquiredDelay(acquiredButton, unacquiredButton));
	}
	public IEnumerator OnUnAcquiredDelay(GameObject acquiredButton, GameObject unacquiredButton) {
		mScrollPanel.GetComponent<UIPanel>().alpha = 0;
		selectTab = 2;
		mAcquired.gameObject.SetActive(false);
		mUnacquired.gameObject.SetActive(true);
		// The set-image button is hidden on this tab, so an unacquired icon cannot be applied from
		// here.
		selectImagePopup.transform.Find("ButtonSelect").gameObject.SetActive(false);
		mScrollPanelView.DisableSpring();
		mScrollPanel.localPosition = new Vector3(mScrollPanel.localPosition.x, 60, mScrollPanel.localPosition.z);
		mScrollPanel_.clipOffset = Vector2.zero;
		SetIcon();
		yield return new WaitForSeconds(0.2f);
		mScrollPanel.GetComponent<UIPanel>().alpha = 1;
		selectColor = "#CE5296FF";
		var AcquiredSprite = acquiredButton.GetComponent<UISprite>();
		var UnacquiredSprite = unacquiredButton.GetComponent<UISprite>();
		var AcquiredLabel = acquiredButton.transform.Find("Label").GetComponent<UILabel>();
		var UnacquiredLabel = unacquiredButton.transform.Find("Label").GetComponent<UILabel>();
		AcquiredSprite.spriteName = "tab_rank_off1";
		AcquiredSprite.color = PortalConfig.COLOR_PINK;
		AcquiredLabel.color = PortalConfig.COLOR_PINK;
		UnacquiredSprite.spriteName = "tab_rank_on2";
		UnacquiredSprite.color = PortalConfig.COLOR_PINK;
		UnacquiredLabel.color = Color.white;
	}

	public void OnTapPullDown() {
		// Hides the list and close buttons while the filter overlay is open.
		mScrollPanel.GetComponent<UIPanel>().alpha = 0;
        selectImagePopup.transform.Find("TitleFilter").gameObject.SetActive(true);
		selectImagePopup.transform.Find("Mask").gameObject.SetActive(true);
		selectImagePopup.transform.Find("ExitButton").gameObject.SetActive(false);
		selectImagePopup.transform.Find("CloseZoneButton").gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears and reloads the icon data, waits 0.3 seconds for the tab to appear, then builds the
    /// current tab.
    /// </summary>
    private IEnumerator IconSaleInfo(){
		ProfileImageDao.Reset();
		yield return StartCoroutine(ProfileImageDao.Using(null, null));
		yield return new WaitForSeconds(0.3f); //とりあえずタブの表示を待つ秒数
		SetIcon();
	}

	/// <summary>
	/// Rebuilds only the tab named by selectTab, after first hiding the "not found" label.
	/// </summary>
	public void SetIcon() {
		notIconList.SetActive(false);
		if(selectTab == 1){
			acquiredList = ProfileImageDao.AcquiredList;
			SetAcquiredList();
		}
		if (selectTab == 2){
			unacquiredList = ProfileImageDao.UnacquiredList;
			SetUnacquiredList();
		}
	}

	/// <summary>
	/// Removes the previous "Grid" clone, copies the ImageGrid template as a new "Grid", and fills
	/// it from acquiredList. The ImageBase template is switched on while it is copied and off
	/// afterwards.
	/// </summary>
	private void SetAcquiredList() {
		if (mAcquired.gameObject.activeSelf == false)
		{
			mAcquired.gameObject.SetActive(true);
		}
		if (mAcquired.transform.Find("Grid") != null)
		{
			Destroy(mAcquired.transform.Find("Grid").gameObject);
		}
		acquiredImageBase.gameObject.SetActive(true);
		Transform acquiredGridParent = (Transform)Instantiate(acquiredImageGrid , mAcquired);
		acquiredGridParent.name = "Grid";

		var selectListFlag = false;

		// With a filter, an icon is created once for each filter entry equal to its TitleId, so a
		// repeated ID creates duplicates.
		if(selectTitleList != null && selectTitleList.Count > 0){

			for (int i = 0; i < acquiredList.Count; i++) {
				AcquiedListDto dto = acquiredList[i];
				foreach (var selectTitleId in selectTitleList)
				{
					if(selectTitleId == dto.TitleId){
						CreateAcquiredImage(i, dto, acquiredGridParent);
						selectListFlag = true;
					}
				}
			}
			// If nothing matches, the section hides and the "not found" message shows.
			if(!selectListFlag){
				mAcquired.gameObject.SetActive(false);
				notIconList.GetComponent<UILabel>().text = Message.NotFoundIcon;
				notIconList.SetActive(true);
			}

		}else{
			for (int i = 0; i < acquiredList.Count; i++) {
				AcquiedListDto dto = acquiredList[i];
				CreateAcquiredImage(i, dto, acquiredGridParent);
			}
		}
		acquiredImageBase.gameObject.SetActive(false);
		//Grid整列
		mAcquired.transform.Find("ImageGrid").GetComponent<UIGrid>().Reposition();
	}

	/// <summary>
	/// Same steps as SetAcquiredList but for unacquiredList under mUnacquired.
	/// </summary>
	public void SetUnacquiredList() {
		if (mUnacquired.gameObject.activeSelf == false)
		{
			mUnacquired.gameObject.SetActive(true);
		}
		if (mUnacquired.transform.Find("Grid") != null)
		{
			Destroy(mUnacquired.transform.Find("Grid").gameObject);
		}
		unacquiredImageBase.gameObject.SetActive(true);
		Transform unacquiredGridParent = (Transform)Instantiate(unacquiredImageGrid , mUnacquired);
		unacquiredGridParent.name = "Grid";

		var selectListFlag = false;

		if(selectTitleList != null && selectTitleList.Count > 0){

			for (int i = 0; i < unacquiredList.Count; i++) {
				UnAcquiedListDto dto = unacquiredList[i];
				foreach (var selectTitleId in selectTitleList)
				{
					if(selectTitleId == dto.TitleId){
						CreateUnacquiredImage(i, dto, unacquiredGridParent);
						selectListFlag = true;
					}
				}
			}
			if(!selectListFlag){
				mUnacquired.gameObject.SetActive(false);
				notIconList.GetComponent<UILabel>().text = Message.NotFoundIcon;
				notIconList.SetActive(true);
			}

		}else{
			for (int i = 0; i < unacquiredList.Count; i++) {
				UnAcquiedListDto dto = unacquiredList[i];
				CreateUnacquiredImage(i, dto, unacquiredGridParent);
			}
		}

		unacquiredImageBase.gameObject.SetActive(false);
		//Grid整列
		mUnacquired.transform.Find("ImageGrid").GetComponent<UIGrid>().Reposition();
	}

	//取得済み画像生成
	private void CreateAcquiredImage(int index, AcquiedListDto dto, Transform gridParent) {

		//再度スクロールするとUIGridがDisableになっていることがあるのでONにする
		gridParent.GetComponent<UIGrid>().enabled = true;

		//指定したPrefabからオブジェクト生成
		//GridのTransformを親枠に入れる(後にDestroyされるため)
		GameObject createObject = Instantiate(acquiredImageBase, gridParent) as GameObject;
		//オブジェクトの名前にIDを入れて他から区別できるようにしておく
		createObject.name = dto.MGetItemId.ToString("D6");

		//テクスチャ設置
		string url = dto.ImageUrl;
		// Textures load asynchronously into each clone; the closure captures this clone only.
		StartCoroutine(CommonWebRequest.Texture(url, (texture) => {
			createObject.transform.Find("ImageTexture").GetComponent<UITexture>().mainTexture = texture;
		}));

		// Ends as the grid of the last icon created, which SelectImage searches by name.
		gridImageParent = gridParent;

		//画像選択
		EventDelegate action = new EventDelegate(this, "SelectImage");
		// Passes the clone, its profile image ID and its item ID to SelectImage.
		action.parameters[0].value = createObject;
		action.parameters[1].value = dto.MProfileImageId;
		action.parameters[2].value = dto.MGetItemId;
		UIButton button = createObject.transform.Find("ImageTexture").GetComponent<UIButton>();
		button.onClick.Add(action);

		//画像詳細表示
		EventDelegate action2 = new EventDelegate(this, "OnTapInfoButton");
		action2.parameters[0].value = dto.Name;
		action2.parameters[1].value = dto.Caption;
		action2.parameters[2].value = dto.ImageUrl;
		UIEventTrigger infoButton = createObject.transform.Find("InfoIcon").GetComponent<UIEventTrigger>();
		infoButton.onClick.Add(action2);

		// Frames the icon matching the current selection and records its name, e.g. item 42
		// becomes "000042", so SelectImage can remove the frame later.
		if (dto.MProfileImageId == selectImageFileId)
		{
			createObject.transform.Find("Flame").gameObject.SetActive(true);
			selectAcquiredName = createObject.name;
		}else{
			createObject.transform.Find("Flame").gameObject.SetActive(false);
		}

		//NEWバッジ
		if(dto.NewFlag == 1){
			// The NEW badge shows only when NewFlag is 1.
			createObject.transform.Find("Badge").gameObject.SetActive(true);
        }else{
			createObject.transform.Find("Badge").gameObject.SetActive(false);
        }

		createObject.SetActive(true);
    }

	//未取得画像生成
	private void CreateUnacquiredImage(int index, UnAcquiedListDto dto, Transform gridParent) {

		//再度スクロールするとUIGridがDisableになっていることがあるのでONにする
		gridParent.GetComponent<UIGrid>().enabled = true;

		//指定したPrefabからオブジェクト生成
		//GridのTransformを親枠に入れる(後にDestroyされるため)
		GameObject createObject = Instantiate(unacquiredImageBase, gridParent) as GameObject;
		//オブジェクトの名前にIDを入れて他から区別できるようにしておく
		createObject.name = dto.MGetItemId.ToString("D6");

		//テクスチャ設置
		string url = dto.ImageUrl;
		// Same construction as the acquired icon, with price handling added.
		StartCoroutine(CommonWebRequest.Texture(url, (texture) => {
			createObject.transform.Find("ImageTexture").GetComponent<UITexture>().mainTexture = texture;
		}));

		gridImageUnParent = gridParent;

		//画像選択
		EventDelegate action = new EventDelegate(this, "SelectImage");
		action.parameters[0].value = createObject;
		// No profile image ID is passed here, so SelectImage on this tab stores only the item ID.
		action.parameters[1].value = 0;
		action.parameters[2].value = dto.MGetItemId;
		UIButton button = createObject.transform.Find("ImageTexture").GetComponent<UIButton>();
		button.onClick.Add(action);

		//画像詳細表示
		EventDelegate action2 = new EventDelegate(this, "OnTapInfoButton");
		action2.parameters[0].value = dto.Name;
		action2.parameters[1].value = dto.Caption;
		action2.parameters[2].value = dto.ImageUrl;
		UIEventTrigger infoButton = createObject.transform.Find("InfoIcon").GetComponent<UIEventTrigger>();
		infoButton.onClick.Add(action2);

		// A nonzero Point shows the price and opens the exchange popup on tap; zero shows the
		// NotPrice label. The two branches exclude each other.
		if (dto.Point != 0)
		{
			createObject.transform.Find("Price").gameObject.SetActive(true);
			createObject.transform.Find("NotPrice").gameObject.SetActive(false);

			UILabel price = createObject.transform.Find("Price/Label").GetComponent<UILabel>();
			price.text = dto.Point.ToString();
			createObject.transform.Find("Price/Icon").GetComponent<UISprite>().spriteName = ICON_POINT_NAME;
		
			EventDelegate action3 = new EventDelegate(this, "OnTapExchangeIcon");
			action3.parameters[0].value = dto.Name;
			action3.parameters[1].value = dto.Point;
			action3.parameters[2].value = dto.MExchangeGetItemId;
			action3.parameters[3].value = dto.ImageUrl;
			UIEventTrigger popupButton = createObject.transform.Find("Price").GetComponent<UIEventTrigger>();
			popupButton.onClick.Add(action3);

		}
		if (dto.Point == 0)
		{
			createObject.transform.Find("Price").gameObject.SetActive(false);
			createObject.transform.Find("NotPrice").gameObject.SetActive(true);

			UILabel price = createObject.transform.Find("NotPrice/Label").GetComponent<UILabel>();
			price.text = Message.IconNotPricelabel;
			createObject.transform.Find("NotPrice/Icon").GetComponent<UISprite>().spriteName = ICON_POINT_NAME;
		}

		// Restores the frame on a rebuild when this icon's six-digit name matches the last
		// unacquired selection.
		if (createObject.name == selectUnacquiredName)
		{
			createObject.transform.Find("Flame").gameObject.SetActive(true);
			selectUnacquiredName = createObject.name;
		}else{
			createObject.transform.Find("Flame").gameObject.SetActive(false);
		}

		//NEWバッジ
		if(dto.NewFlag == 1){
			// The NEW badge shows only when NewFlag is 1.
			createObject.transform.Find("Badge").gameObject.SetActive(true);
        }else{
			createObject.transform.Find("Badge").gameObject.SetActive(false);
        }

		createObject.SetActive(true);
    }
  
	/// <summary>
	/// Moves the Flame frame from the previously selected icon, found by name under the last grid,
	/// to obj on the current tab. Only tab 1 changes selectImageFileId.
	/// </summary>
	private void SelectImage(GameObject obj, int imageId, int itemId) {
		switch (selectTab)
		{
			case 1:
				// An empty name or an icon missing from a rebuilt grid skips the frame removal
				// below.
				var acquiredName = gridImageParent.transform.Find(selectAcquiredName);
				//前の取得済み選択画像から選択を外す
				if (selectAcquiredName != string.Empty)
				{
					if (acquiredName != null)
					{
						gridImageParent.transform.Find(selectAcquiredName + "/Flame").gameObject.SetActive(false);
					}
				}
				//今選択した取得済み画像に選択枠を付ける
				obj.transform.Find("Flame").gameObject.SetActive(true);
				// Stored so the next selection can find and unframe this icon.
				selectAcquiredName = obj.name;
				//変数に今選択した取得済み画像のIDを格納
				selectImageFileId = imageId;
				break;
			case 2:
				var unacquiredName = gridImageUnParent.transform.Find(selectUnacquiredName);
				//前の未取得済み選択画像から選択を外す
				if (selectUnacquiredName != string.Empty)
				{
					if(unacquiredName != null)
					{
						gridImageUnParent.transform.Find(selectUnacquiredName + "/Flame").gameObject.SetActive(false);
					}
				}
				//今選択した未取得済み画像に選択枠を付ける
				obj.transform.Find("Flame").gameObject.SetActive(true);
				// Kept separately from the acquired selection, so each tab remembers its own
				// frame.
				selectUnacquiredName = obj.name;
				//変数に今選択した未取得済み画像のIDを格納
				selectUnImageFileId = itemId;
				break;
		}
	}

	public void OnTapInfoButton (string name, string caption, string imageUrl)
	{
		// Opens the detail popup with the icon's name, caption and image URL.
		GameObject showPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/IconItemDetailPopup"), null);

		showPopup.GetComponent<IconItemDetailPopup>().ShowDetailPopup(name, caption, imageUrl);
	}
	public void OnTapExchangeIcon (string name, int point, int itemId, string imageUrl)
	{
		// Opens the exchange popup with the name, point cost, exchange item ID and image URL bound
		// in CreateUnacquiredImage.
		GameObject showPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/IconItemExchangePopup"), null);

		showPopup.GetComponent<IconItemExchangePopup>().ShowProfileIconExchangePopup(name, point, itemId, imageUrl);
	}

	/// <summary>
	/// Applies a filter chosen in TitleFilter: closes the overlay, resets the scroll to the top,
	/// rebuilds the current tab, then shows the list again.
	/// </summary>
	public void SortTitleIcon(List<int> titleList)
	{
		selectImagePopup.transform.Find("TitleFilter").gameObject.SetActive(false);
		selectImagePopup.transform.Find("Mask").gameObject.SetActive(false);
		mScrollPanelView.DisableSpring();
		mScrollPanel.localPosition = new Vector3(mScrollPanel.localPosition.x, 60, mScrollPanel.localPosition.z);
		mScrollPanel_.clipOffset = Vector2.zero;
        SetTitleSortIcon(titleList);
		mScrollPanel.GetComponent<UIPanel>().alpha = 1;

	}

	public void SetTitleSortIcon(List<int> titleList)
	{
		// An empty or null list clears the filter, and the next rebuild lists every icon.
		selectTitleList = titleList;
		SetIcon();
	}

	public void onCloseTitleList()
	{
		// Closes the filter without changing selectTitleList, and shows the list hidden by
		// OnTapPullDown.
		selectImagePopup.transform.Find("TitleFilter").gameObject.SetActive(false);
		selectImagePopup.transform.Find("Mask").gameObject.SetActive(false);
		mScrollPanel.GetComponent<UIPanel>().alpha = 1;
	}

	//プロフィール画像を決定
	public void OnTapSetImage()
	{
		// Refreshes the preview from selectImageFileId before fading out; only an acquired-tab
		// selection changes that ID.
		SetProfileImage();
		StartCoroutine(CloseSelectImagePopup());
	}

	private IEnumerator CloseSelectImagePopup()
	{
		// Mirrors the fade-in: alpha 1 to 0 over 0.3 seconds, then the panels swap after the wait.
		var selectPopupTween = selectImagePopup.gameObject.GetComponent<TweenAlpha>();
		selectPopupTween.style = UITweener.Style.Once;
		selectPopupTween.from = 1.0f;
		selectPopupTween.to = 0.0f;
		selectPopupTween.duration = 0.3f;
		selectPopupTween.ResetToBeginning();
		selectPopupTween.PlayForward();
		yield return new WaitForSeconds(0.3f);
		selectImagePopup.gameObject.SetActive(false);
		profilePopup.gameObject.SetActive(true);
	}


	// 16進数からUnityColorに変換するメソッド
	private Color GetColor (string colorCode) {
		// Parses an HTML colour code such as "#CE5296FF" with Unity's ColorUtility; the parse
		// result flag is not checked.
		Color co;
		ColorUtility.TryParseHtmlString(colorCode, out co);
		return co;
	}


#region コールバック
	// 画像選択画面を閉じた時の処理
	public void OnCloseIconList()
	{
		// Swaps back without a fade and without refreshing the preview, but any ID that
		// SelectImage stored in selectImageFileId stays set.
		selectImagePopup.gameObject.SetActive(false);
		profilePopup.gameObject.SetActive(true);
	}

	// 保存確定時のコールバック
	private Action<string, int, int>	_callback;
#endregion
}
