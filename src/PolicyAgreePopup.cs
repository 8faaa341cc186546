/*
 * Runs a consent dialog with two checkboxes, one for the terms of use and one for the privacy
 * policy, and an agree button that only accepts taps once both are ticked. Awake fills in the
 * labels and shows both boxes as off. The toggle handlers flip the two flags and their sprites,
 * and Update reads those flags every frame to restyle the agree button. Agreeing stores the
 * current policy version and closes the popup.
 */
using UnityEngine;
using SolteDor;

public class PolicyAgreePopup : MonoBehaviour {

	/// <summary>
	/// 利用規約にチェックをしたかどうか
	/// </summary>
	private bool IsCheckPolicy;

	/// <summary>
	/// プライバシーポリシーにチェックをしたかどうか
	/// </summary>
	private bool IsCheckPrivacyPolicy;

	/// <summary>
	/// Both flags start false, so Awake sets every visual to match that state rather than reading
	/// the flags.
	/// </summary>
	void Awake() {
		this.transform.Find("TopLabel").GetComponent<UILabel>().text = Message.TitlePolicy;
		this.transform.Find("ExplainText").GetComponent<UILabel>().text = Message.PolicyAgreePopupText;
		this.transform.Find("ButtonPolicy/Label").GetComponent<UILabel>().text = Message.LabelPolicyAgree;
		this.transform.Find("ButtonPrivacyPolicy/Label").GetComponent<UILabel>().text = Message.LabelPrivacyPolicyAgree;

		// 利用規約とプライバシーポリシーのチェックボックスをOFF表示
		this.transform.Find("ButtonPolicyCheck").GetComponent<UISprite>().spriteName = "btn_check_off";
		this.transform.Find("ButtonPrivacyPolicyCheck").GetComponent<UISprite>().spriteName = "btn_check_off";

		// 同意ボタンを無効表示にする
		this.transform.Find("ButtonAgree").GetComponent<UIButton>().isEnabled = false;
		// This gray look lasts only until the first Update, which then takes over the button's
		// appearance.
		this.transform.Find("ButtonAgree").GetComponent<UISprite>().color = Color.gray;
	}

	/// <summary>
	/// The button state is worked out again each frame from the two flags alone, so the toggle
	/// handlers never touch the agree button themselves.
	/// </summary>
	void Update() {
		// 利用規約とプライバシーポリシーをチェックした時の処理
		if (IsCheckPolicy && IsCheckPrivacyPolicy) {
			transform.Find("ButtonAgree").GetComponent<UIButton>().isEnabled = false;
			transform.Find("ButtonAgree").GetComponent<UISprite>().color = GetColor("#CE5296FF");
			// The BoxCollider is enabled only in this branch, so taps reach the agree button only
			// while both boxes are checked.
			transform.Find("ButtonAgree").GetComponent<BoxCollider>().enabled = true;
		} else {
			transform.Find("ButtonAgree").GetComponent<UIButton>().isEnabled = true;
			transform.Find("ButtonAgree").GetComponent<UISprite>().color = Color.gray;
			transform.Find("ButtonAgree").GetComponent<BoxCollider>().enabled = false;
		}
	}

	/// <summary>
	/// 利用規約チェックONOFF切り替え
	/// </summary>
	public void OnPolicyCheckButton() {

		// Each tap inverts the flag and swaps the sprite to match, keeping the flag and the icon
		// in step.
		if (IsCheckPolicy) {
			IsCheckPolicy = false;
			transform.Find("ButtonPolicyCheck").GetComponent<UISprite>().spriteName = "btn_check_off";
		} else {
			IsCheckPolicy = true;
			transform.Find("ButtonPolicyCheck").GetComponent<UISprite>().spriteName = "btn_check_on";
		}
	}

	/// <summary>
	/// プライバシーポリシーチェックONOFF切り替え
	/// </summary>
	public void OnPrivacyPolicyCheckButton() {
		if (IsCheckPrivacyPolicy) {
			IsCheckPrivacyPolicy = false;
			transform.Find("ButtonPrivacyPolicyCheck").GetComponent<UISprite>().spriteName = "btn_check_off";
		} else {
			IsCheckPrivacyPolicy = true;
			transform.Find("ButtonPrivacyPolicyCheck").GetComponent<UISprite>().spriteName = "btn_check_on";
		}
	}

	/// <summary>
	/// 利用規約ボタン
	/// </summary>
	public void OnPolicyButton() {

		string url = "/api/get_policy_api.php";

		// userdataが無かったら初回のOpenに取れるAPIを指定
		if (!VCPermanentData.HasKeyAndNullOrEmptyCheck(VCPermanentData.KEY.UID)) {
			// The initial endpoint is chosen whenever the stored UID check fails, and the regular
			// endpoint otherwise.
			url = "/api/get_initial_policy_api.php";
		}
		
		// The returned GameObject is the shown popup instance, and its PolicyPopup component
		// receives the endpoint and the title.
		GameObject	go = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/PolicyPopup"), null);
		go.GetComponent<PolicyPopup>().ShowPopup(url, Message.TitlePolicyAgree);
	}

	/// <summary>
	/// プライバシーポリシーボタン
	/// </summary>
	public void OnPrivacyPolicyButton() {
		string url = "/api/get_privacy_policy_api.php";
		
		// userdataが無かったら初回のOpenに取れるAPIを指定
		if (!VCPermanentData.HasKeyAndNullOrEmptyCheck(VCPermanentData.KEY.UID)) {
			url = "/api/get_initial_privacy_policy_api.php";
		}
		
		GameObject	go = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/PolicyPopup"), null);
		go.GetComponent<PolicyPopup>().ShowPopup(url, Message.TitlePrivacyPolicyAgree);
	}

	/// <summary>
	/// 利用規約に同意
	/// </summary>
	public void OnAgreeButton() {

		// ポリシー更新バージョンを保存
		VCPermanentData.SetData("POLICY_VERSION", MasterDao.MPolicyVersion);

		// The version is saved before closing, so the stored value is already set when the next
		// popup takes over.
		CommonPopupManager.ClosePopup();
	}

	/// <summary>
	/// 利用規約に不同意
	/// </summary>
	public void OnNotAgreeButton() {
		var format = new MessagePopup.Format();
		// The empty delegate means dismissing this message has no further effect, and the consent
		// popup stays open behind it.
		CommonPopupManager.ShowSmallPopupMessage(Message.PolicyNotAgree, delegate { }, 20, format, false, false, "[0e1438]");
	}

	/// <summary>
	/// カラーコード文字列から色を取得する
	/// </summary>
	/// <returns>カラー.</returns>
	/// <param name="colorCode">Color code.</param>
	private Color GetColor(string colorCode) {
		Color color;
		// The success flag is ignored, so colorCode must be a valid HTML color, such as the
		// #RRGGBBAA form passed in Update.
		ColorUtility.TryParseHtmlString(colorCode, out color);
		return color;
	}
}
