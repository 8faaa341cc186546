/*
 * Confirmation popup for moving the account to a different Facebook login. Awake caches the child
 * objects and fills the notice with the first and last name stored in SessionData. SetFbProfile
 * writes the new name and loads the picture into those cached objects, so it must run after Awake.
 * The OK button calls VCTransferUtility.StartTransfer with the Facebook info from
 * FacebookTransferHelper. On success it saves the DLAP UID and reloads the top scene; on failure
 * it only shows a message.
 */
using UnityEngine;
using SolteDor;
using System.Collections.Generic;

public class TransferFbConfirmPopup : MonoBehaviour 
{
	#region Private Field

	private GameObject fbProfileTexture;
	private GameObject noticeLabel;
	private GameObject playerNameLabel;

	#endregion

	#region Unity Event Method
	void Awake()
	{
		fbProfileTexture = transform.Find("FbTexture").gameObject;
		noticeLabel = transform.Find("LabelNotice").gameObject;
		playerNameLabel= transform.Find("LabelPlayerName").gameObject;

		string fbName1 = SessionData.Get<string>(SessionDataKey.FACEBOOK_FIRST_NAME );
		string fbName2 = SessionData.Get<string>(SessionDataKey.FACEBOOK_LAST_NAME);
		// e.g. first "A" and last "B" give "A B"; a null part becomes empty in the concatenation,
		// leaving only the space.
		string fbName = fbName1 + " " + fbName2;

		noticeLabel.GetComponent<UILabel>().text = string.Format(Message.TransferFbConfirmNoticeMessage,fbName);
	}
	#endregion

	#region Public Method
	
	///<summary>切り替え後のFacebook情報を画像のセットと共に表示する</summary>
	public void SetFbProfile(string new_first_name ,string new_last_name)
	{
		// The [FF0000] prefix is an NGUI color tag, so the new name renders in red.
		playerNameLabel.GetComponent<UILabel>().text = "[FF0000]"+new_first_name+" "+new_last_name;
		string url = SessionData.Get<string>(SessionDataKey.FACEBOOK_PICTURE );

		// The picture URL comes from SessionData rather than from the parameters, and each call
		// adds another LazyLoadTexture component.
		fbProfileTexture.AddComponent<LazyLoadTexture>().SetUrl(url,(texture) => {

			//ローディング表示を非表示にする
			fbProfileTexture.transform.Find("Loading").gameObject.SetActive(false);
			fbProfileTexture.GetComponent<UITexture>().mainTexture = texture;
			fbProfileTexture.GetComponent<UITexture>().height = 45;
			fbProfileTexture.GetComponent<UITexture>().width = 45;
			// Alpha starts at 0 so the enabled TweenAlpha can fade the picture in.
			fbProfileTexture.GetComponent<UITexture>().alpha = 0;
			fbProfileTexture.GetComponent<TweenAlpha>().enabled = true;
		});
	}

	public void OnOkButton()
	{
		callTransferAPI ();
	}
	#endregion
	#region Private Method

	///<summary>IDトランスファー実行</summary>
	private void callTransferAPI()
	{

		var requestParams = new Dictionary<string, object> ();
		requestParams = FacebookTransferHelper.AddFacebookInfo (requestParams);

		// Only requestParams is passed to the transfer; the other arguments are null.
		StartCoroutine (VCTransferUtility.StartTransfer (null, null, null, (status, message, errorStatus) => {
			if (status)
			{
				CommonPopupManager.ShowSmallPopupMessage(Message.TransferCompleteMessage,() =>
				{
					// DLAP UIDを保存する
					KeyChainHelper.SaveDlapUid();
					//データをリロードするためにシーンを再度ロード
					StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
				}, 20,null,false, false, "[0e1438]");
			}
			else
			{
				CommonPopupManager.ShowSmallPopupMessage(Message.TransferFailedMessage, () =>
				{
					//指定ID切替え画面はそのままで
				}, 20,null,false, false, "[0e1438]");
			}
		}, requestParams, null));
	}

	#endregion
}
