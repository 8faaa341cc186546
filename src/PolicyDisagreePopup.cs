/*
 * Shows a policy text fetched from a server endpoint and lets the user either close it or withdraw
 * consent entirely. ShowPopup sets the title and starts ShowTask, which waits for GetPolicyVersion
 * to fill mPolicyText. ShowTask then splits the text into chunks of ten lines and stacks one
 * cloned label per chunk inside the panel. Withdrawing, once confirmed, logs out of Facebook,
 * deletes the stored user data and files, and loads the top scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SolteDor;

public class PolicyDisagreePopup : MonoBehaviour {

	private GameObject go;
	private Transform panel;
	/// <summary>
	/// Written only by GetPolicyVersion, and read by ShowTask after that coroutine has finished.
	/// </summary>
	private string mPolicyText = string.Empty;
	/// <summary>
	/// Holds one entry per label that ShowTask clones.
	/// </summary>
	private List<string> PolicyTextList = new List<string>();

	/// <summary>
	/// Only the Close and Disagree buttons are shown, so the agree and not-agree handlers below
	/// serve buttons that start hidden here.
	/// </summary>
	void Awake() {
		
		this.transform.Find("ButtonClose").gameObject.SetActive(true);
		this.transform.Find("ButtonDisagree").gameObject.SetActive(true);
		this.transform.Find("ButtonNotAgree").gameObject.SetActive(false);
		this.transform.Find("ButtonAgree").gameObject.SetActive(false);
		this.transform.Find("ButtonClose/Label").GetComponent<UILabel>().text = Message.Close;
		this.transform.Find("Label").GetComponent<UILabel>().text = Message.DisagreeLabel;
		this.transform.Find("CautionLabel").GetComponent<UILabel>().text = Message.DisagreeCautionLavel;
		this.transform.Find("ButtonDisagree/Label").GetComponent<UILabel>().text = Message.Disagree;
		
	}

	public void ShowPopup(string url, string toptext) {

		this.transform.Find("TopLabel").GetComponent<UILabel>().text = toptext;
		// The coroutine runs on this component, so it ends if the popup's GameObject is destroyed.
		StartCoroutine(ShowTask(url));

	}

	private IEnumerator ShowTask(string url) {

		Vector3 aboveLabelPosition = Vector3.zero;
		var sb = new StringBuilder();
		int i = 0;
		int j = 0;
		int aboveLabelHeight = 0;

		// The split below must wait for the request to finish, because mPolicyText is empty until
		// then.
		yield return StartCoroutine(GetPolicyVersion(url));

		// テキストを改行区切りで区切る
		var privacyPolicyTextArray = mPolicyText.Split('\n');
		foreach(var s in privacyPolicyTextArray){
			sb.Append(s).AppendLine();
			i++;

			// Every tenth line closes a chunk. For example, 25 lines give chunks of 10, 10 and 5
			// lines.
			if(i % 10 == 0) {
				PolicyTextList.Add(sb.ToString());
				sb = new StringBuilder();
			}
		}

		// This final add always runs, so 20 lines give a third, empty chunk, and an empty text
		// still gives one chunk holding a single newline.
		PolicyTextList.Add(sb.ToString());

		// The original label serves as a template for the clones.
		go = this.transform.Find("Panel/LabelPolicyText").gameObject; // ラベルの取得
		panel = this.transform.Find("Panel"); // 生成場所
		foreach(var s in PolicyTextList){
			// ラベルを生成
			var copy  = Instantiate(go, panel);
			var label = copy.GetComponent<UILabel>();
			// テキスト貼り付け
			label.text = s;

			// ラベルの高さ
			int labelHeight = (int)(label.drawingDimensions.w - label.drawingDimensions.y);

			// Each clone after the first is placed half the previous label's height below it. For
			// example, a previous label at y 0 with height 301 puts the next one at y -150,
			// because of integer division.
			if (j > 0) {
				int basePoint = aboveLabelHeight / 2;
				// 表示場所調整
				copy.transform.localPosition = new Vector3(0, aboveLabelPosition.y - basePoint);
			}
			aboveLabelHeight = labelHeight;
			// These values carry the current label's height and position into the next iteration.
			aboveLabelPosition = copy.transform.localPosition;
			j++;
		}
	}

	/// <summary>
	/// 閉じるボタン
	/// </summary>
	public void OnCloseButton() {
		CommonPopupManager.ClosePopup();
	}

	/// <summary>
	/// 同意しないボタン
	/// </summary>
	public void OnDisagreeBotton() {

		var format = new MessagePopup.Format();
		// Confirming runs the deletions in order: logout, account delete, PlayerPrefs, files, then
		// story and ticket resets. Only after all of them is the scene changed.
		format.SetButton(Message.Yes, delegate {

			// Facebookからログアウト
			var fbTransferHelper = new FacebookTransferHelper();
			fbTransferHelper.FbLogout();

			// ユーザーデータを削除
			VCUserRegisterUtility.UserDelete();
			PlayerPrefs.DeleteAll();
			FileUtility.AllDeleteDirectory();
			FileUtility.DeleteDirectory(VCPlugin.GetPersistentDataPath() + "/Data");

			ShortCutStoryHelper.RemoveStory();
			UserDao.ResetUnlimitedTicketInfo();

			// タイトル遷移
			StartCoroutine(CommonSceneManager.LoadScene (SceneName.TopScene));
		} ,Message.No, delegate {
			// ただ閉じる
			CommonPopupManager.ClosePopup();
		});

		// The confirmation's buttons come from format, and its own callback is left empty.
		CommonPopupManager.ShowSmallPopupMessage(Message.DisagreeCautionMessage, delegate { }, 20, format, true, false, "[0e1438]");

	}

	/// <summary>
	/// 利用規約に同意
	/// </summary>
	public void OnAgreeButton() {

		// ポリシー更新バージョンを保存
		VCPermanentData.SetData("POLICY_VERSION", MasterDao.MPolicyVersion);

		CommonPopupManager.ClosePopup();
	}

	/// <summary>
	/// 利用規約に不同意
	/// </summary>
	public void OnNotAgreeButton() {
		
		// The popup is closed before the message is shown, so the message is not stacked over this
		// popup.
		CommonPopupManager.ClosePopup();
		CommonPopupManager.ShowSmallPopupMessage(Message.PolicyNotAgree, delegate { }, 20, null, false, false, "[0e1438]");
	}

	/// <summary>
	/// Apiアクセス
	/// </summary>
	/// <param name="url">Api URL.</param>
	private IEnumerator GetPolicyVersion(string url) {

		string response = string.Empty;

		var post = new Dictionary<string, object> {
		};

		// The callback copies the response text into the local variable, which is read only after
		// the task below finishes.
		var task = CommonWebRequest.Api(url, post, delegate(string s) {
			response = s;
		}, true, null);

		// The request enumerator is stepped by hand, yielding one frame per step until it reports
		// that it is done.
		while (task.MoveNext()) {
			yield return null;
		}

		var responseDataMap = MiniJson.Deserialize (response) as Dictionary<string, object>;

		// プライバシーポリシーは別のキーで取る
		if (url == "/api/get_privacy_policy_api.php" || url == "/api/get_initial_privacy_policy_api.php") {
			// The key is chosen by an exact match on the URL string, so these literals must match
			// the endpoints passed to ShowPopup.
			mPolicyText = (string)responseDataMap["privacy_policy_text"];
		} else {
			mPolicyText = (string)responseDataMap["policy_text"];
		}
	}
}
