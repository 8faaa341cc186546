/*
 * Runs a two-tab popup for moving game data between devices: one tab takes over an account with a
 * mail address and password, the other registers those credentials for this device. Start fetches
 * the current registration in a coroutine that fills the private fields and copies the saved
 * address into the register tab. Checkbox taps only flip two integer flags, and Update repaints
 * the checkbox sprites from them every frame. Registration runs a server duplicate-address check
 * first when the transfer flag is 1, then posts. A successful takeover deletes local save data and
 * loads the title scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using SolteDor;
using System;
using System.Text;
using System.Text.RegularExpressions;
//機種引き継ぎポップアップClass
public class TransferPopup : MonoBehaviour
{
	//***** フィールド *****

	// スクロールビューに画像がある場合、画像の位置調整がうまくいかない場合の対応として
	// チェックボックスの画像名を変更する為、定数をこのクラス内で用意する。
	private const string BUTTON_BOX_NAME = "btn_box";
	/// <summary>
	/// Both names are sprite names that switchCheckBox assigns to the two checkbox UISprites: the
	/// check sprite when a flag is non-zero and the box sprite when it is zero.
	/// </summary>
	private const string BUTTON_CHECK_NAME = "btn_check";

	//***** プロパティ(InspectorにはPrefab側から参照されるため Serializableを利用しています) *****

	// 引き継ぎタブ-IDテキストフィールド
	[SerializeField]
	private GameObject transfer_input_id;
	// 引き継ぎタブ-パスワードテキストフィールド
	[SerializeField]
	private GameObject transfer_input_password;
	// 登録タブ-IDテキストフィールド
	[SerializeField]
	private GameObject register_input_id;
	// 登録タブ-パスワードテキストフィールド
	[SerializeField]
	private GameObject register_input_password;
	// 登録タブ-パスワード確認テキストフィールド
	[SerializeField]
	private GameObject register_input_password_confirm;
	// 引き継ぎタブ
	[SerializeField]
	private GameObject transfer;
	[SerializeField]
	// 登録タブ
	private GameObject register;
	// 引き継ぎタブボタン
	[SerializeField]
	private GameObject tab_transfer;
	// 登録タブボタン
	[SerializeField]
	private GameObject tab_register;
	/// <summary>
	/// Reset to its start position at the end of every OnChangeButton call, whichever tab ends up
	/// shown.
	/// </summary>
	[SerializeField]
	private UIScrollView scroll_view;

	/// <summary>
	/// Its sprite mirrors mag_reg_flag; Awake activates it and switchCheckBox repaints it every
	/// frame.
	/// </summary>
	[SerializeField]
	private UISprite check_box_newsletter;

	/// <summary>
	/// Its sprite mirrors transfer_check_flag, repainted the same way as the newsletter checkbox.
	/// </summary>
	[SerializeField]
	private UISprite check_box_transfer;

	// プライベートコード格納用
	private string private_code;

	// メールアドレス格納用
	private string mail_address;

	// メールニュースレター受信状態
	private int mag_reg_flag;

	// パスワード格納用
	private string input_password_label;

	// 確認パスワード格納用
	private string input_confirm_label;

	// 登録状態
	private bool is_registered;

	// プライベートコードが正しいかのチェック
	private bool is_valid_private_code;

	// パスワードが正しいかのチェック
	private bool is_valid_password;

	// メールアドレスが重複していないかのチェック
	private bool is_valid_mail_address;

	// 初期化時は引き継ぐ
	private int transfer_check_flag = 1;

	// リテラル
	private const string PATTERN_SPECIAL = "[\\\\ \\\u3000\\^\\$\\*\\|\\(\\)\\[\\]\\{\\}\\+\\,:;\\&\\#\\'\\\"]"; 										// 半角全角スペース、BackSlash、記号パターン
	/// <summary>
	/// Shown in both register password labels while transfer_check_flag is 0; the texts they held
	/// are kept in input_password_label and input_confirm_label so they can be restored.
	/// </summary>
	private const string PASSWORD_CANNNOT_BE_ENTERED = "Password cannot be entered."; 															// パスワード入力不可テキスト
	/// <summary>
	/// Applied when OnCheckTransfer re-enables the password labels, replacing the grey set when
	/// they were disabled.
	/// </summary>
	private readonly Color DEFAULT_TEXT_COLOR = new Color( 0.05490196f, 0.078431375f, 0.22745098f, 1.0f ); 	// デフォルトテキスト色('0e1438')

	//***** システムメソッドオーバーライド *****

	// 各変数初期化
	void Awake ()
	{
		// The UIInput sits on the child named "Label" of each serialized field object, and every
		// method here reaches the input the same way.
		GameObject input_register_id	= register_input_id.transform.Find( "Label" ).gameObject;			// 登録タブ-メールアドレスフィールド
		input_register_id.GetComponent< UIInput >().validation				= UIInput.Validation.None;
		input_register_id.GetComponent< UIInput >().keyboardType			= UIInput.KeyboardType.EmailAddress;
		// A characterLimit of 0 removes the length cap, so only checkMail limits what an address
		// may contain.
		input_register_id.GetComponent< UIInput >().characterLimit			= 0;																// 入力制限なし

		// The same settings are used on the transfer tab, where the mail address serves as the
		// account ID.
		GameObject input_transfer_id	= transfer_input_id.transform.Find( "Label" ).gameObject;			// 引き継ぎタブ-メールアドレスフィールド
		input_transfer_id.  GetComponent< UIInput >().validation			= UIInput.Validation.None;
		input_transfer_id.  GetComponent< UIInput >().keyboardType			= UIInput.KeyboardType.EmailAddress;
		input_transfer_id.  GetComponent< UIInput >().characterLimit		= 0;																// 入力制限なし

		check_box_newsletter.gameObject.SetActive( true );
		check_box_transfer.gameObject.SetActive ( true);

		register.transform.Find("TransferInfo/Message_privacy_policy").gameObject.SetActive( true );
		// The register button and caution block are set to fixed local positions now that the
		// privacy-policy message is active.
		register.transform.Find("TransferInfo/Button_register").localPosition = new Vector3( 0, -390, 0 );
		register.transform.Find("Caution").localPosition = new Vector3( 0, -400, 0 );
	}

	// 初期化
	void Start ()
	{
		// 初期値をAPIから取得
		StartCoroutine( checkUserTransferStatus() );

		// メッセージXMLを参照し、文言を設定
		register.transform.Find( "Caution/Message" ).GetComponent<UILabel>().text =  Message.TransferRegisterCausion;
	}

	/// <summary>
	/// Polling every frame keeps the checkbox sprites in step with the flags, whichever method
	/// changes them.
	/// </summary>
	void Update(){
		switchCheckBox();
	}

	/// <summary>
	/// Called after the status request. When is_registered is true it puts the stored mail_address
	/// into the register tab's ID input; otherwise the field is left as it is.
	/// </summary>
	public void showRegistered() {

		// 引き継ぎ登録が完了している場合は、登録情報を反映する
		if ( is_registered != false ) {
			GameObject register_id = register_input_id.transform.Find( "Label" ).gameObject;
			register_id.GetComponent<UIInput>().value = mail_address;
		}

	}

	//***** イベント *****
	// 機種引き継ぎポップアップを閉じる
	public void OnCloseButton()
	{

		//ポップアップ閉じる
		CommonPopupManager.ClosePopup();
	}

	// タブ切り替え
	public void OnChangeButton()
	{

		// 引き継ぎタブ
		if ( transfer.activeSelf == true )
		{

			// 引継ぎタブを非アクティブ
			transfer.SetActive( false );
			// 引き継ぎタブボタンを非アクティブ
			tab_transfer.SetActive( false );

			// 登録タブをアクティブ
			register.SetActive( true );
			// 登録タブボタンをアクティブ
			tab_register.SetActive( true );

		}
		// 登録タブ
		else if ( register.activeSelf == true )
		{

			// 登録タブを非アクティブ
			register.SetActive( false );
			// 登録タブボタンを非アクティブ
			tab_register.SetActive( false );

			// 引き継ぎタブをアクティブ
			transfer.SetActive( true );
			// 引き継ぎタブボタンをアクティブ
			tab_transfer.SetActive( true );

		}

		//スクロールビューをリセット
		scroll_view.ResetPosition();

	}

	// パスワードバリデーションチェック
	// @param password	パスワード文字列
	// @return 			文字列長さ&使用文字列チェック
	private bool isValidPassword( string password )
	{

		// 文字数記号チェック
		if ( password.Length > 24 || password.Length < 6 || !Regex.Match( password, @"^[a-zA-Z0-9]+$" ).Success )
		{
			// 文字列長6-24以内、英数のみチェック/パスワードの入力規制
			return false;
		} 

		// For example, "abc12" fails on its length of 5, "abc-123" fails the letters-and-digits
		// pattern, and "abc123" passes.
		return true;

	}

	// メールアドレスバリデーションチェック
	// @param mail			メールアドレス文字列
	// @return 				文字列長さ&記号チェック
	public bool checkMail( string mail )
	{

		if ( mail.Length == 0 || mail.Length != System.Text.Encoding.GetEncoding( "utf-8" ).GetByteCount( mail ) )
		{
			// 文字列を使用しているときに、記号や特殊文字が含まれている場合にエラー
			return false;
		}

		// 特殊文字、記号チェック
		if ( Regex.IsMatch( mail, PATTERN_SPECIAL ) )
		{
			// Rejects half- and full-width spaces, the backslash and the symbols listed in
			// PATTERN_SPECIAL; only characters are checked, not whether the text has the form of a
			// mail address.
			return false;
		}

		return true;
		
	}

	//***** コルーチン *****
	// 初期値取得用API呼出
	public IEnumerator checkUserTransferStatus ()
	{

		// Stays empty if the callback never supplies a response; the check below treats that as
		// failure and leaves every field untouched.
		string responseData = string.Empty;

		IEnumerator process = CommonWebRequest.Api( "/api/get_user_transfer_status_api.php", null, ( response ) => { responseData = response; } );
		// The request enumerator is stepped by hand, one MoveNext per frame, so this coroutine
		// finishes only after the request does.
		while ( process.MoveNext() )
		{
			yield return null;
		}

		// 成功時のJSON値格納
		if ( string.IsNullOrEmpty( responseData ) != true )
		{

			// Each key is read only when present; an absent key keeps the field's current value,
			// so a partial response updates only what it contains.
			IDictionary< string, object > responseDataDic = MiniJson.Deserialize( responseData ) as IDictionary< string, object >;

			// 各入力値を格納
			private_code = responseDataDic.ContainsKey( "private_code" ) ? responseDataDic["private_code"] as string : private_code;
			// APIより登録状態を取得
			is_registered = responseDataDic.ContainsKey( "is_registered" ) ? (bool)responseDataDic["is_registered"] : is_registered;
			// APIよりメールアドレスを取得
			mail_address = responseDataDic.ContainsKey( "mail_address" ) ? responseDataDic["mail_address"] as string : mail_address;
			// APIよりメールニュースレター受信可否を取得
			mag_reg_flag = responseDataDic.ContainsKey( "mag_reg_flag" ) ? Convert.ToInt32( responseDataDic["mag_reg_flag"] ) : mag_reg_flag;

			//入力欄に反映させる
			showRegistered();

			yield return null;

		}

		yield break;

	}

	// 引き継ぎ実行
	public void OnSubmitButton ()
	{

		// The tap is logged in its own coroutine without waiting, before the inputs are read.
		StartCoroutine( LogCallDao.DoLogCallPostAPI( string.Format( Message.TapTransfer,"Submit" ), LogCallDao.LOG_TYPE.TAPLOG, 1.0f) );
		//テキストフィールドを取り出す
		GameObject input_id = transfer_input_id.transform.Find( "Label" ).gameObject;
		// The confirm callbacks capture these UIInput objects, so the values sent are the ones in
		// the fields when Yes is tapped, not when Submit was.
		UIInput input_ID = input_id.GetComponent<UIInput>();
		GameObject input_password = transfer_input_password.transform.Find ( "Label" ).gameObject;
		UIInput input_Password = input_password.GetComponent<UIInput>();

		// 取得したテキストフィールドが空以外のとき
		if ( input_ID.value != null
		  && input_ID.value != string.Empty
		  && input_Password.value != null
		  && input_Password.value != string.Empty )
		{

			// Only the ID is formatted into the confirmation text.
			string confirmMessage = string.Format( Message.TransferConfirmMessage, input_ID.value );
			// 入力されたID、PASSで確認ポップアップを表示
			MessagePopup.Format param = new MessagePopup.Format();
			// OKかCancelを選択し、OKの場合、
			param.SetButton( Message.Yes, delegate () {
				//「OK」
				CommonPopupManager.ClosePopup();

				// The private code is passed empty here; the mail address and password go to the
				// transfer.
				callTransferAPI( string.Empty, input_Password.value, input_ID.value );

			}, Message.No, delegate () {
				//「Cencel」
				//ポップアップ閉じる
				CommonPopupManager.ClosePopup();
			} );

			CommonPopupManager.ShowSmallPopupMessage ( confirmMessage, null, 20, param, false, false, "[0e1438]" );

		} 
		else 
		{
			// テキスト未入力メッセージを表示

			CommonPopupManager.ShowSmallPopupMessage ( Message.TransferInfoNotInputMessage, delegate () {

			}, 20, null, false, false, "[0e1438]" );

		}

	}

	/// <summary>
	/// Starts the transfer coroutine. The callback's status flag picks the success or failure
	/// popup; message and errorStatus are not read.
	/// </summary>
	private void callTransferAPI( string privateCode, string password, string mail ){
		StartCoroutine( SolteDor.VCTransferUtility.StartTransfer( privateCode, password, mail, ( status, message, errorStatus ) =>{
			if( status ){
				// 引き継ぎ処理に成功した場合
				CommonPopupManager.ShowSmallPopupMessage ( Message.TransferCompleteMessage, delegate () {
					
					// These steps run only when the user dismisses the success popup: the uid is
					// saved, the story shortcut is removed, the local Data folder is deleted and
					// the title scene is loaded.
					KeyChainHelper.SaveDlapUid();
					ShortCutStoryHelper.RemoveStory();

					//セーブデータは削除
					FileUtility.DeleteDirectory(VCPlugin.GetPersistentDataPath() + "/Data");
					
					//タイトルへ遷移
					StartCoroutine( CommonSceneManager.LoadScene( SceneName.TopScene ) );
					
				}, 20, null, false, false, "[0e1438]" );
			}
			else{
				// On failure only a message is shown and no local data is touched.
				CommonPopupManager.ShowSmallPopupMessage ( Message.TransferFailedMessage, delegate () {

				}, 20, null, false, false, "[0e1438]" );	
			}
		}, null, null ) );	
	}

	// 引き継ぎ情報登録実行
	public void OnRegisterButton ()
	{

		// Same pattern as OnSubmitButton: log the tap, then read the three register-tab inputs.
		StartCoroutine( LogCallDao.DoLogCallPostAPI( string.Format( Message.TapTransfer,"Register" ), LogCallDao.LOG_TYPE.TAPLOG, 1.0f) );
		//テキストフィールドを取り出す
		GameObject input_id = register_input_id.transform.Find( "Label" ).gameObject;
		UIInput input_ID = input_id.GetComponent<UIInput>();
		GameObject input_password = register_input_password.transform.Find ( "Label" ).gameObject;
		UIInput input_Password = input_password.GetComponent<UIInput>();
		GameObject input_password_confirm = register_input_password_confirm.transform.Find ( "Label" ).gameObject;
		UIInput input_Password_Confirm = input_password_confirm.GetComponent<UIInput>();

		// 取得したテキストフィールドのバリデーションをチェック
		bool isOK = false;

		// The address is always required. With transfer_check_flag 1, both password fields must
		// also be non-empty and equal and pass isValidPassword; with 0, the address alone passes.
		if( ( input_ID.value != string.Empty ) && checkMail( input_ID.value ) ){

			if( transfer_check_flag == 1 ){

				if( input_Password.value != string.Empty 
					&& input_Password_Confirm.value != string.Empty 
					&& input_Password.value == input_Password_Confirm.value
					&& isValidPassword( input_Password.value ) ){
					
					isOK = true;
					
				}
			}else{
				isOK = true;
			}
		}

		if( isOK != false )
		{

			// The typed password is formatted into the confirmation text together with the
			// address.
			string confirmMessage = string.Format( Message.RegisterConfirmMessage, input_ID.value, input_Password.value );
			// 入力されたバリデーションチェック完了で確認ポップアップを表示
			MessagePopup.Format param = new MessagePopup.Format();
			// OKかCancelを選択し、OKの場合、
			param.SetButton( Message.Yes, delegate () {
				//「OK」
				CommonPopupManager.ClosePopup();

				// Registration runs as a coroutine after the confirmation closes, and the captured
				// inputs are read at that moment.
				StartCoroutine( registTransferInfo( string.Empty, input_Password.value, input_ID.value ) );

			}, Message.No, delegate () {
				//「Cencel」
				//ポップアップ閉じる
				CommonPopupManager.ClosePopup();
			} );

			CommonPopupManager.ShowSmallPopupMessage ( confirmMessage, null, 20, param, false, false, "[0e1438]" );

		}
		else
		{
			// 入力内容エラーメッセージを表示して再入力要求

			CommonPopupManager.ShowSmallPopupMessage ( Message.TransferInfoErrorMessage, delegate () {

			}, 20, null, false, false, "[0e1438]" );

		}

	}

	// 引き継ぎ情報登録用API呼出
	public IEnumerator registTransferInfo ( string privateCode, string password, string mailAddress )
	{

		// 入力値読込
		Dictionary< string, object > sendParam = new Dictionary< string, object >();
		// Parameters are built before any check, and both flags are sent as their int values.
		sendParam.Add( "private_code", privateCode );
		sendParam.Add( "password", password );
		sendParam.Add( "mail_address", mailAddress );
		sendParam.Add( "mag_reg_flag", mag_reg_flag );
		sendParam.Add( "transfer_check_flag", transfer_check_flag );

		//バリデートチェック実施

		//フラグが引継時のみ
		if( transfer_check_flag == 1 ){

			// Waits for the server check so that is_valid_mail_address is current before the test
			// below. With flag 0 no check runs, and the test ignores the old value because it also
			// requires flag 1.
			yield return StartCoroutine( checkUserTransferInfo( string.Empty, password, mailAddress ) );
		}
		
		//メールアドレス重複チェック
		if( transfer_check_flag == 1 && is_valid_mail_address == false ){

			// If the check request returned nothing, is_valid_mail_address keeps its previous
			// value, which starts false, so this duplicate message also appears then and nothing
			// is posted.
			CommonPopupManager.ShowSmallPopupMessage ( Message.TransferMailAddressDuplicateMessage, delegate () {

			}, 20, null, false, false, "[0e1438]" );

			yield break;

		}

		string responseData = string.Empty;

		// Uses the same manual MoveNext stepping as the status request.
		IEnumerator process = CommonWebRequest.Api( "/api/user_transfer_info_register_api.php", sendParam, ( response ) => { responseData = response; } );
		while ( process.MoveNext() )
		{
			yield return null;
		}

		// 失敗時は終了
		if ( string.IsNullOrEmpty( responseData ) )
		{

			// An empty response ends the coroutine with no message and no change to the stored
			// registration.
			yield break;

		}

		// 登録情報を更新
		private_code = privateCode;
		// private_code becomes the value passed in, which the caller here passes as an empty
		// string.
		mail_address = mailAddress;
		// With is_registered set, a later showRegistered call fills the ID field with this
		// address.
		is_registered = true;

		// 完了メッセージを表示
		string registTransferMessage = Message.RegisterTransferIdCompleteMessage;
		
		CommonPopupManager.ShowSmallPopupMessage ( registTransferMessage, delegate () {

		}, 20, null, false, false, "[0e1438]" );

		yield return null;

	}

	//バリデーションチェック用
	public IEnumerator checkUserTransferInfo ( string privateCode, string password, string mailAddress )
	{

		// 入力値読込
		Dictionary< string, object > sendParam = new Dictionary< string, object >();
		sendParam.Add( "private_code", privateCode );
		sendParam.Add( "password", password );
		sendParam.Add( "mail_address", mailAddress );

		string responseData = string.Empty;

		IEnumerator process = CommonWebRequest.Api( "/api/check_user_transfer_info_api.php", sendParam, ( response ) => { responseData = response; } );
		while ( process.MoveNext() )
		{
			yield return null;
		}

		// 成功時の処理
		if ( string.IsNullOrEmpty( responseData ) != true )
		{

			IDictionary< string, object > responseDataDic = MiniJson.Deserialize( responseData ) as IDictionary< string, object >;


			// Results land in fields instead of being returned, so callers must yield on this
			// coroutine before reading them; registTransferInfo reads only is_valid_mail_address.
			is_valid_private_code = responseDataDic.ContainsKey( "is_valid_private_code" ) ? (bool)responseDataDic["is_valid_private_code"] : is_valid_private_code;

			is_valid_password = responseDataDic.ContainsKey( "is_valid_password" ) ? (bool)responseDataDic["is_valid_password"] : is_valid_password;

			is_valid_mail_address = responseDataDic.ContainsKey( "is_valid_mail_address" ) ? (bool)responseDataDic["is_valid_mail_address"] : is_valid_mail_address;



			yield return null;

		}
	}

	// ニュースレター受信のチェック更新
	public void OnCheckMagReg(){
		
		//toggle checkbox's value
		if( mag_reg_flag != 0 ){
			// Only the flag changes here. switchCheckBox repaints the sprite on the next Update,
			// and registTransferInfo sends the value as mag_reg_flag.
			mag_reg_flag = 0;
		}else{
			mag_reg_flag = 1;
		}
	}

	//チェックボックスタップ時のイベント
	public void OnCheckTransfer()
	{
		
		//キャラ引き継ぎ可否のフラグ切り替え
		if( transfer_check_flag != 0 ){

			// With flag 0, OnRegisterButton skips the password rules and registTransferInfo skips
			// the server duplicate check.
			transfer_check_flag = 0;

			GameObject register_password = register_input_password.transform.Find ( "Label" ).gameObject;
			// The current label text is saved before it is overwritten. Because the flag starts at
			// 1, the first tap always takes this branch, so the restore branch always has saved
			// text.
			input_password_label = register_password.GetComponent<UILabel>().text;
			register_password.GetComponent<UILabel>().text = PASSWORD_CANNNOT_BE_ENTERED;
			register_password.GetComponent<UILabel>().color = Color.gray;
			// Disabling both the UIInput and the BoxCollider stops the field from taking taps or
			// typing while it shows the placeholder.
			register_password.GetComponent<UIInput>().enabled = false;
			register_password.GetComponent<BoxCollider>().enabled = false;

			GameObject register_password_confirm = register_input_password_confirm.transform.Find ( "Label" ).gameObject;
			input_confirm_label = register_password_confirm.GetComponent<UILabel>().text;
			register_password_confirm.GetComponent<UILabel>().text = PASSWORD_CANNNOT_BE_ENTERED;
			register_password_confirm.GetComponent<UILabel>().color = Color.gray;
			register_password_confirm.GetComponent<UIInput>().enabled = false;
			register_password_confirm.GetComponent<BoxCollider>().enabled = false;

		}else{
			
			transfer_check_flag = 1;

			GameObject register_password = register_input_password.transform.Find ( "Label" ).gameObject;
			// Restores the text saved on the previous toggle and the default colour, then
			// re-enables input.
			register_password.GetComponent<UILabel>().text = input_password_label;
			register_password.GetComponent<UILabel>().color = DEFAULT_TEXT_COLOR;
			register_password.GetComponent<UIInput>().enabled = true;
			register_password.GetComponent<BoxCollider>().enabled = true;

			GameObject register_password_confirm = register_input_password_confirm.transform.Find ( "Label" ).gameObject;
			register_password_confirm.GetComponent<UILabel>().text = input_confirm_label;
			register_password_confirm.GetComponent<UILabel>().color = DEFAULT_TEXT_COLOR;
			register_password_confirm.GetComponent<UIInput>().enabled = true;
			register_password_confirm.GetComponent<BoxCollider>().enabled = true;

		}
	
	}

	//チェックボックス切り替え
	private void switchCheckBox(){

		// Any non-zero value shows the check sprite and zero shows the empty box.
		if( mag_reg_flag != 0 ){

			check_box_newsletter.spriteName = BUTTON_CHECK_NAME;

		}else{

			check_box_newsletter.spriteName = BUTTON_BOX_NAME;

		}
		
		if( transfer_check_flag != 0 ){

			check_box_transfer.spriteName = BUTTON_CHECK_NAME;

		}else{

			check_box_transfer.spriteName = BUTTON_BOX_NAME;

		}

		return;

	}

}
