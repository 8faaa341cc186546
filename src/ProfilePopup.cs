/*
 * Shows a profile form for nickname, first name, last name and birthday, validates the entries,
 * and posts them to the server. Start fills the inputs from UserDao and sets their limits.
 * OnPressOkButton runs the checks in a fixed order and shows the first error in a popup. If every
 * check passes, it starts the Using coroutine, which writes the sent values back to UserDao only
 * when the server returns a non-empty response. The isRoll flag is set on press and cleared by
 * each popup callback or a failed request, so only one submission runs at a time.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine; 
using System.Text;

public class ProfilePopup : MonoBehaviour {
	/// ラベル
	private UILabel nickNameTitle;
	private UILabel firstNameTitle;
	private UILabel lastNameTitle;
	private UILabel birthdayTitle;

	private UILabel nickName;
	private UILabel firstName;
	private UILabel lastName;
	private UILabel birthdayYear;
	private UILabel birthdayMonth;
	private UILabel birthdayDay;
	
	/// 登録ボタン
	private UIButton buttonOk;
	
	/// 入力箇所のUIInput
	private UIInput nickNameInput;
	private UIInput firstNameInput;
	private UIInput lastNameInput;
	private UIInput birthdayYearInput;
	private UIInput birthdayMonthInput;
	private UIInput birthdayDayInput;

	private GameObject birthday;

	/// 特定の文字だけ、禁止
	private const string PATTERN_SPECIAL = "[\\\\ \\　\\^\\.\\$\\*\\?\\|\\(\\)\\[\\]\\{\\}\\+\\-,:;_\\&\\#\\'\\\"]";

	private const string LABEL_NICK_NAME = "NickNameInput/LabelNickName";
	private const string LABEL_FIRST_NAME = "FirstNameInput/LabelFirstName";
	private const string LABEL_LAST_NAME = "LastNameInput/LabelLastName";
	private const string LABEL_BIRTHDAY = "BirthdayInput";
	private const string LABEL_BIRTHDAY_YEAR = "YearInput/LabelYear";
	private const string LABEL_BIRTHDAY_MONTH = "MonthInput/LabelMonth";
	private const string LABEL_BIRTHDAY_DAY = "DayInput/LabelDay";

	/// ボタンオブジェクト名
	private const string BUTTON_OK = "buttonOk";

	/// 返却メソッド名
	private const string RETURN_METHOD = "NativeCallBack";

	/// 最大文字列数 
	private uint MAX_CHAR_CAPITAL;

	/// 誕生日の最小年
	private const int MIN_BIRTHDAY_YEAR = 1900;

	/// 処理管理パラメータ
	private bool isNameRegistSuccess = true;
	/// <summary>
	/// True from the moment OK is pressed until an error popup is dismissed, the request returns
	/// empty, or the completion popup's callback runs; while it is true, further presses return
	/// early.
	/// </summary>
	private bool isRoll = false;
	private int timeRoll = 0;

	/// 誕生日の変換用変数
	private DateTime mBirthDayDate ;

	/// <summary>
	/// Holds the "Y/M/D" text used for validation, then is overwritten with the zero-padded
	/// "YYYYMMDD" text that is sent.
	/// </summary>
	private string joinBirthDay = string.Empty;

	void Start () {
		transform.Find("Label").GetComponent<UILabel>().text = Message.ProfileLabel;
		transform.Find("AttentionLabel").GetComponent<UILabel>().text = Message.AttentionMessage;
		transform.Find("NickNameInput/TitleNickName").GetComponent<UILabel>().text = Message.NickName;
		transform.Find("FirstNameInput/TitleFirstName").GetComponent<UILabel>().text = Message.FirstName;
		transform.Find("LastNameInput/TitleLastName").GetComponent<UILabel>().text = Message.LastName;
		transform.Find("BirthdayInput/TitleBirthday").GetComponent<UILabel>().text = Message.BirthDay;
		transform.Find("BirthdayInput/YearInput/Label").GetComponent<UILabel>().text = Message.BirthDayYear;
		transform.Find("BirthdayInput/MonthInput/Label").GetComponent<UILabel>().text = Message.BirthDayMonth;
		transform.Find("BirthdayInput/DayInput/Label").GetComponent<UILabel>().text = Message.BirthDayDay;
		transform.Find("buttonOk/LabelOk").GetComponent<UILabel>().text = Message.Registration;

		//ニックネーム・名・名字・生年月日探し
		nickName = transform.Find(LABEL_NICK_NAME).GetComponent<UILabel>();
		// The same child objects carry both a UILabel and a UIInput; validation later reads the
		// label text, not the input value.
		firstName = transform.Find(LABEL_FIRST_NAME).GetComponent<UILabel>();
		lastName = transform.Find(LABEL_LAST_NAME).GetComponent<UILabel>();
		birthday = transform.Find(LABEL_BIRTHDAY).gameObject;
		birthdayYear = birthday.transform.Find(LABEL_BIRTHDAY_YEAR).GetComponent<UILabel>();
		birthdayMonth = birthday.transform.Find(LABEL_BIRTHDAY_MONTH).GetComponent<UILabel>();
		birthdayDay = birthday.transform.Find(LABEL_BIRTHDAY_DAY).GetComponent<UILabel>();
		// ボタンの検索
		buttonOk = GameObject.Find(BUTTON_OK).GetComponent<UIButton>();

		//インプットの検索
		nickNameInput = transform.Find(LABEL_NICK_NAME).GetComponent<UIInput>();
		firstNameInput = transform.Find(LABEL_FIRST_NAME).GetComponent<UIInput>();
		lastNameInput = transform.Find(LABEL_LAST_NAME).GetComponent<UIInput>();
		birthdayYearInput = birthday.transform.Find(LABEL_BIRTHDAY_YEAR).GetComponent<UIInput>();
		birthdayMonthInput = birthday.transform.Find(LABEL_BIRTHDAY_MONTH).GetComponent<UIInput>();
		birthdayDayInput = birthday.transform.Find(LABEL_BIRTHDAY_DAY).GetComponent<UIInput>();

		//ラベルへ保存された情報を入力
		nickNameInput.value = UserDao.NickName; //NickName
		firstNameInput.value = UserDao.FirstName; //FirstName
		lastNameInput.value = UserDao.LastName; //LastName
		
		//誕生日が登録済み(8桁)なら置き換え
		if (!(UserDao.BirthDay == 0) & (UserDao.BirthDay.ToString().Length == 8)) {
			// A stored birthday of 19850412 splits into "1985", "04" and "12". Any value that is
			// not eight digits leaves the birthday labels untouched.
			string year = UserDao.BirthDay.ToString().Substring(0, 4);
			string month = UserDao.BirthDay.ToString().Substring(4, 2);
			string day = UserDao.BirthDay.ToString().Substring(6, 2);
			birthdayYear.text = year;
			birthdayMonth.text = month;
			birthdayDay.text = day;
		}
		
		//最大文字数をセット
		nickNameInput.characterLimit = 10;
		// The name limit of 10 matches the MAX_CHAR_CAPITAL set before validation. The 4 and 2
		// digit limits match the D4/D2 padding used when sending.
		firstNameInput.characterLimit = 10;
		lastNameInput.characterLimit = 10;
		birthdayYearInput.characterLimit = 4;
		birthdayMonthInput.characterLimit = 2;
		birthdayDayInput.characterLimit = 2;

		// キーボードのタイプをセット
		nickNameInput.keyboardType = UIInput.KeyboardType.Default; // 文字入力
		firstNameInput.keyboardType = UIInput.KeyboardType.EmailAddress; // 文字入力
		lastNameInput.keyboardType = UIInput.KeyboardType.EmailAddress; // 文字入力
		birthdayYearInput.keyboardType = UIInput.KeyboardType.NumberPad;
		birthdayMonthInput.keyboardType = UIInput.KeyboardType.NumberPad;
		birthdayDayInput.keyboardType = UIInput.KeyboardType.NumberPad;
	}

	void Update () {
		rollControl();
	}
	private void rollControl(){
		if(!isRoll) {return;}
	}

	//入力値の取得処理、入力OK
	public void OnPressOkButton() {
		// Built before the re-entry guard. For example, labels 1985, 4 and 2 give "1985/4/2",
		// which checkBirthDay splits and parses.
		joinBirthDay = birthdayYear.text + "/" + birthdayMonth.text + "/" + birthdayDay.text;
		// Ignores presses while a check popup or request from an earlier press is still pending.
		if(isRoll){return;}
		isRoll = true;
		isNameRegistSuccess = true;
		// Must be set before checkName runs, because that method rejects any name longer than this
		// value. The checks below go nickname, last name, first name, birthday, then width, and
		// only the first failure is shown.
		MAX_CHAR_CAPITAL = 10;
		
		//未記入と入力制限のチェック処理
		if(false == checkName(nickName.text)) {
			CommonPopupManager.ShowSmallPopupMessage(Message.NickNameInputError, () => {
				isRoll = false;
			}, 20, null, false, false, "[0e1438]");
		}else if(false == checkName(lastName.text)) {
			CommonPopupManager.ShowSmallPopupMessage(Message.NameInputError, () => {
				isRoll = false;
			}, 20, null, false, false, "[0e1438]");
		}else if(false == checkName(firstName.text)) {
			CommonPopupManager.ShowSmallPopupMessage(Message.FirstNameInputError, () => {
				isRoll = false;
			}, 20, null, false, false, "[0e1438]");
		}else if(false == checkBirthDay(joinBirthDay)) {
			CommonPopupManager.ShowSmallPopupMessage(Message.BirthDayInputError, () => {
				isRoll = false;
			}, 20, null, false, false, "[0e1438]");
		}else if(!(checkNameWidth(nickName.text) & checkNameWidth(lastName.text) & checkNameWidth(firstName.text))){
			// The single & evaluates all three width checks, so each name is logged. Any name with
			// a non-ASCII character rejects the whole form.
			CommonPopupManager.ShowSmallPopupMessage(Message.NameWidthError, () => {
				isRoll = false;
			}, 20, null, false, false, "[0e1438]");
		}else{
			// The button stays disabled until the request fails or the completion popup's callback re-enables it.
			buttonOk.isEnabled = false;
			
			//10より小さい値を判定
			//YYYYMMDDの表記で登録動作 
			//　ココからサーバーへPOST
			joinBirthDay = string.Format("{0:D4}", int.Parse(birthdayYear.text) ) + 
			               string.Format("{0:D2}", int.Parse(birthdayMonth.text) ) +
			               string.Format("{0:D2}", int.Parse(birthdayDay.text) );

			// The birthday is rebuilt with padding. For example, "1985", "4" and "2" become
			// "19850402" and are sent as the int 19850402.
			Dictionary<string, object> sendDic = new Dictionary<string, object>();
			sendDic.Add("nickname",nickName.text);
			sendDic.Add("first_name",firstName.text);
			sendDic.Add("last_name",lastName.text);
			// Stored as an int, so Using reads it back with an (int) cast.
			sendDic.Add("birthday",int.Parse(joinBirthDay));
			
			// The request runs as a coroutine. The profile is stored and the completion popup
			// opens only after the server responds.
			StartCoroutine(Using(sendDic));
		}
	}


	/// <summary>
	/// 名前（姓、名）のチェック処理
	/// 顔文字は登録不可
	/// 記号は登録不可
	/// </summary>
	/// <returns><c>true</c>, if name was checked, <c>false</c> otherwise.</returns>
	/// <param name="name">Name.</param>
	public bool checkName(string name){
		// Empty names fail. While MAX_CHAR_CAPITAL is still 0, every non-empty name fails too.
		if (0 == name.Length || name.Length > MAX_CHAR_CAPITAL) {
			Debug.Log("文字の長さが不正です : " + name);
			return false;
		}
		
		// A single match anywhere fails the name. The set includes ASCII space, the full-width
		// space, backslash, quotes and common punctuation.
		if (Regex.IsMatch(name, PATTERN_SPECIAL)) {
			Debug.Log("不正です : " + name);
			return false;
		}
		return true;
	}
	/// <summary>
	/// 名前チェック / 全角入力時
	/// 全角で入力されているかを判定.
	/// </summary>
	/// <returns><c>true</c>, if name width was checked, <c>false</c> otherwise.</returns>
	/// <param name="name">Name.</param>
	public bool checkNameWidth(string name){
		// Passes only when each char encodes to one UTF-8 byte, that is, pure ASCII. "Taro" has 4
		// chars and 4 bytes and passes; "太郎" has 2 chars and 6 bytes and fails.
		if (name.Length != Encoding.GetEncoding("utf-8").GetByteCount(name)) {
			Debug.Log ("不適正な名前「全角の名前」です(翻訳版) : " + name);
			return false;
		}
		Debug.Log ("適正な名前です「半角かどうかチェック」(翻訳版)　: " + name);
		return true;
	}

	/// <summary>
	/// 生年月日チェック処理
	/// </summary>
	/// <returns><c>true</c>, if day was checked, <c>false</c> otherwise.</returns>
	/// <param name="text">Text.</param>
	private bool checkBirthDay(string text) {

		// Kept so the year part can be compared separately after the whole text has parsed.
		string[] birthday = text.Split('/');
		// DateTime.TryParse follows the current culture, so whether the "Y/M/D" form is accepted
		// depends on the device settings. Impossible dates such as 2001/2/30 fail here.
		if (DateTime.TryParse(text, out mBirthDayDate)) {

			// "1985/4/2" passes, while a parsable "1850/1/1" fails on the minimum year.
			if (int.Parse(birthday[0]) >= MIN_BIRTHDAY_YEAR) {
				Debug.Log("日付に変換できます : " + text);
				return true;
			}
			Debug.Log("ありえない年です : " + birthday[0]);
			return false;
		}
		Debug.Log("日付に変換できません : " + text);
		return false;
	}
	
	/// <summary>
	/// プロフィール登録処理
	/// </summary>
	/// <param name="sendDic">Send dic.</param>
	public IEnumerator Using(Dictionary<string, object> sendDic) {
		string responseData = string.Empty;
		// The callback is the only way the response reaches this method. It stays empty if the
		// callback never runs.
		var process = CommonWebRequest.Api("/api/post_profile_api.php",
		                            sendDic, (string response) => {
			responseData = response;
		}, true, null);
		// Steps the request's enumerator by hand, waiting one frame per step, so this coroutine
		// resumes only after the request has finished.
		while (process.MoveNext()) {
			yield return null;
		}
		
		// A null or empty response counts as failure: the form is unlocked and nothing is stored.
		if (string.IsNullOrEmpty(responseData)) {
			isRoll = false;
			buttonOk.isEnabled = true;
			yield break;
		}
		// Stores the exact values that were sent, taken from sendDic rather than re-read from the
		// labels.
		UserDao.nickName = (string)sendDic["nickname"];
		UserDao.lastName = (string)sendDic["last_name"];
		UserDao.firstName = (string)sendDic["first_name"];
		UserDao.birthDay = (int)sendDic["birthday"];//確認用
		CommonPopupManager.ShowSmallPopupMessage(Message.NamePostComp, () => {
			isRoll = false;
			buttonOk.isEnabled = true;
		}, 20, null, false, false, "[0e1438]");
	}

	//ポップアップを閉じる
	public void OnCloseButton() {
		// Delegates closing to the shared popup manager. Any pending request coroutine is not
		// stopped here.
		CommonPopupManager.ClosePopup();
	}

}
