/*
 * Drives a two-step gift flow for the current story: a panel where the user types a recipient's
 * support ID, then a confirmation panel showing the recipient, the story, the coin cost and an
 * expiry date before sending. Awake caches the labels and the two panel roots, and ShowPopup fills
 * the input panel. OnTapConfirm checks the ID and starts GetInfo, which waits for GetGiftUserInfo
 * to load the recipient's data from the server before ShowConfirmPopup shows it. OnTapSendButton
 * sends the user to the shop when coins fall short, and otherwise calls SendGift. The recipient
 * data sits in static fields, so every instance shares it and it outlives any single popup.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using SolteDor;

public class GiftPopup : MonoBehaviour
{
	private Transform gift;
	private Transform confirm;
	private UILabel mTopLabel;
	private UILabel mMessageLabel;
	private UILabel supportId;
	private UIInput supportIdInput;
	/// <summary>
	/// These fields are static, so all GiftPopup instances share them. GetGiftUserInfo writes them,
	/// and ShowConfirmPopup, OnTapSendButton and SendGift read them.
	/// </summary>
	private static string receiveUserId = string.Empty;
	private static string receiveUserLastName = string.Empty;
	private static string receiveUserFirstName = string.Empty;
	private static string receiveUserNickName = string.Empty;
	private static int receiveUserBirthDay = 0;
	private static int exchangePoint = 0;
	private static string expiredDate = string.Empty;
	/// <summary>
	/// Set from the server's check_result field. ShowConfirmPopup shows the confirmation panel only
	/// when it is true, and shows an error message otherwise.
	/// </summary>
	private static bool checkResult = false;
	/// <summary>
	/// When true, ShowConfirmPopup also shows the UseCoins/Exception label.
	/// </summary>
	private static bool checkSale = false;
	void Awake()
	{
		// Awake must run before ShowPopup or ShowConfirmPopup, because both use these cached
		// references.
		mTopLabel = transform.Find ("TopLabel").GetComponent<UILabel> ();
		mMessageLabel = transform.Find ("MessageLabel").GetComponent<UILabel> ();
		gift = transform.Find ("Gift");
		confirm = transform.Find ("Confirm");
	}
	public void ShowPopup()
	{
		mTopLabel.text = Message.TopLabelGift;
		mMessageLabel.text = Message.MessageLabelGift;
		transform.Find ("Gift/SupportIdInput/TitleSupportId").GetComponent<UILabel> ().text = Message.TitleSupportId;
		transform.Find ("Gift/Button/Label").GetComponent<UILabel> ().text = Message.ConfirmButtonLabel;
		transform.Find ("Gift/Notice/SubjectLabel").GetComponent<UILabel> ().text = Message.NoticeSubjectLabel;
		transform.Find ("Gift/Notice/DetailLabel").GetComponent<UILabel> ().text = Message.NoticeDetailLabel;

		// Both references come from the same LabelSupportId object. OnTapConfirm reads the typed
		// ID from this label's text.
		supportId = transform.Find ("Gift/SupportIdInput/LabelSupportId").GetComponent<UILabel> ();
		supportIdInput = transform.Find ("Gift/SupportIdInput/LabelSupportId").GetComponent<UIInput> ();

		// Clears any recipient ID left in the shared static field by an earlier use.
		receiveUserId = string.Empty;

		gift.gameObject.SetActive (true);
	}
	public void ShowConfirmPopup()
	{
		// checkResult is only as current as the last GetGiftUserInfo call. Before any request it
		// is false, so the error message shows.
		if (checkResult) {
			mTopLabel.text = Message.TopLabelConfirm;
			mMessageLabel.text = Message.MessageLabelConfirm;
			confirm.Find ("FProfile/Subject").GetComponent<UILabel> ().text = Message.FProfileSubjectLabel;
            confirm.Find ("FProfile/Detail").GetComponent<UILabel>().text = string.Format(Message.FProfileDetailLabel, receiveUserNickName, receiveUserFirstName, receiveUserLastName);
			confirm.Find ("GiftStory/Subject").GetComponent<UILabel> ().text = Message.GiftStorySubjectLabel;
            confirm.Find("GiftStory/Detail").GetComponent<UILabel>().text = string.Format(Message.GiftStoryDetailLabel, StoryDetailDao.GStoryinfo.TitleName, StoryDetailDao.GStoryinfo.GstoryName);
			confirm.Find ("UseCoins/Subject").GetComponent<UILabel> ().text = Message.UseCoinsSubjectLabel;
            // The first placeholder is the gift's coin cost and the second is the user's current
            // total, for example a cost of 120 with 300 owned.
            confirm.Find("UseCoins/Detail").GetComponent<UILabel>().text = string.Format(Message.UseCoinsDetailLabel, exchangePoint, UserDao.TotalPoint);
            confirm.Find("UseCoins/Exception").GetComponent<UILabel>().text = string.Format(Message.UseCoinsSaleDetailLabel, new object[0]);
			confirm.Find ("ExpiredDate/Subject").GetComponent<UILabel> ().text = Message.ExpiredDateSubjectLabel;
			confirm.Find ("ExpiredDate/Detail").GetComponent<UILabel> ().text = expiredDate;
			confirm.Find ("Button/Label").GetComponent<UILabel> ().text = Message.SendButtonLabel;
			if(checkSale){
				confirm.Find ("UseCoins/Exception").gameObject.SetActive(true);
			}

			gift.gameObject.SetActive (false);
			confirm.gameObject.SetActive (true);
		}
		else {
			CommonPopupManager.ShowSmallPopupMessage (Message.SupportIdErrorMessage);
		}
	}

	public void OnTapConfirm ()
	{
		// There are three outcomes. Empty input shows a not-entered message, a well-formed ID
		// starts a lookup, and anything else shows an invalid-ID message.
		string supportIdString = supportId.text;
		if (string.IsNullOrEmpty (supportIdString)) {
			CommonPopupManager.ShowSmallPopupMessage (Message.SupportIdNotInputMessage);
		} else if(Regex.Match(supportIdString,"^[0-9][a-zA-Z0-9]+$").Success){
			// The typed ID and the stored user ID both go through EncryptUtility.Decode before
			// they are compared, so the user cannot send a gift to their own ID.
			if (EncryptUtility.Decode(supportIdString) == EncryptUtility.Decode(VCPermanentData.GetData(VCPermanentData.KEY.UID))) {
				CommonPopupManager.ShowSmallPopupMessage (Message.OwnSupportIdErrorMessage);
			} else {
				receiveUserId = supportIdString;
				StartCoroutine (GetInfo ());
			}
		}else{
			CommonPopupManager.ShowSmallPopupMessage (Message.SupportIdErrorMessage);
		}
	}

	public void OnTapSendButton()
	{
		// Compares the cost loaded by GetGiftUserInfo with the current balance. For example, 50
		// owned against a cost of 120 shows the shortage prompt, while 120 owned against a cost of
		// 120 sends the gift.
		if (UserDao.TotalPoint < exchangePoint) {
			MessagePopup.Format message = new MessagePopup.Format ();
			message.SetButton (Message.Yes, () => {
                // When the shop popup closes, the popup is closed and ShowConfirmPopup runs again,
                // so the coin detail shows the updated total.
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"), () => {
					CommonPopupManager.ClosePopup();
					ShowConfirmPopup();
				});
			}, Message.Close, () => {
				CommonPopupManager.ClosePopup ();
			});
			CommonPopupManager.ShowSmallPopupMessage (Message.ExchangeShort, null, 20, message);
		} else {
			SendGift ();
		}
	}

	IEnumerator GetInfo ()
	{
		// Waiting on the nested coroutine makes sure the static fields are filled before
		// ShowConfirmPopup reads them.
		yield return StartCoroutine (GetGiftUserInfo ());
		ShowConfirmPopup ();
	}

	IEnumerator GetGiftUserInfo ()
	{
		string responseData = string.Empty;
		IDictionary<string, object> post = new Dictionary<string, object> ();
		post.Add ("receive_user_id", receiveUserId);
		post.Add ("exchange_item_id", StoryDetailDao.GStoryinfo.ExchangeItemId);
		var process = CommonWebRequest.Api ("/api/get_gift_user_info.php", post, (response) => {
			responseData = response;
		});
		// Steps the request enumerator by hand, one step per frame, until it finishes. The
		// callback stores the response body in responseData.
		while (process.MoveNext ()) {
			yield return null;
		}
		// Each key is read by direct index and cast. A missing key or a value of another type
		// throws and ends the coroutine before ShowConfirmPopup runs.
		IDictionary<string, object> responseDataMap = SolteDor.MiniJson.Deserialize (responseData) as Dictionary<string, object>;
		receiveUserLastName = (string)responseDataMap ["last_name"];
		receiveUserFirstName = (string)responseDataMap ["first_name"];
		receiveUserNickName = (string)responseDataMap ["nickname"];
		// Convert.ToInt32 accepts whatever boxed numeric type the parser returns, whereas an (int)
		// unboxing cast would need an exact int.
		receiveUserBirthDay = Convert.ToInt32(responseDataMap ["birthday"]);
		exchangePoint = Convert.ToInt32 (responseDataMap ["exchange_point"]);
		expiredDate = (string)responseDataMap ["expired_date"];
		checkResult = (bool)responseDataMap ["check_result"];
		checkSale = (bool)responseDataMap ["attention_flag"];
	}

	public void SendGift()
	{
		IDictionary<string, object> post = new Dictionary<string, object> ();
		post.Add ("receive_user_id", receiveUserId);
		post.Add ("m_exchange_item_id", StoryDetailDao.GStoryinfo.ExchangeItemId);

		// Sends the same recipient and item as the lookup, with the item under the
		// m_exchange_item_id key. Both results close a popup before showing the next message.
		StartCoroutine (CommonWebRequest.Api ("/api/post_gift_api.php", post, (response) => {
			IDictionary<string, object> responseDataMap = SolteDor.MiniJson.Deserialize (response) as Dictionary<string, object>;
			// A true exchange_result opens the completion popup. A false one shows a possession
			// error.
			if ((bool)responseDataMap ["exchange_result"]) {
				CommonPopupManager.ClosePopup ();
				ShowGiftCompletePopup ();
			} else {
				CommonPopupManager.ClosePopup ();
				CommonPopupManager.ShowSmallPopupMessage (Message.PossessionErrorMessage);
			}
		}));
	}

	public void ShowGiftCompletePopup()
	{
		CommonPopupManager.ShowPopup (Resources.Load<GameObject> ("Prefabs/Popup/GiftCompletePopup"));
	}

	public void OnCloseButton()
	{
		CommonPopupManager.ClosePopup ();
	}

	public void OnGiftHelp()
	{
		// Opens the web view popup and points it at the gift help page path.
		GameObject hogehoge = CommonPopupManager.ShowPopup (Resources.Load<GameObject> ("Prefabs/Popup/WebViewPopup"));
		hogehoge.GetComponent<WebViewPopup> ().SetUrl ("/webview/gift_help.php");
	}
}
