/*
 * Runs a three-panel account restore screen that moves from Announce to Confirm to Result. Awake
 * copies the restore type from session data, plus the private code and password for a transfer
 * restore, then deletes those entries so they live only in this controller. The Restore button
 * asks the server for the stored names, writes them into both the Confirm and Result panels, and
 * fades to Confirm. Yes calls the restore API. On success a terminal restore fades straight to
 * Result, while a transfer restore runs the transfer step first. The API coroutines write shared
 * fields that their callers read only after the yield returns, so the result is always read after
 * the request finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class UserRestoreSceneController : MonoBehaviour
{
	public GameObject AnnouncePanel;
	public GameObject ConfirmPanel;
	public GameObject ResultPanel;
	/// <summary>
	/// Sent as "restore_type". Only the transfer value adds the private code and password to each
	/// request and runs the transfer step after a successful restore.
	/// </summary>
	public const int RESTORE_TYPE_TERMINAL = 1;
	public const int RESTORE_TYPE_TRANSFER = 2;
	/// <summary>
	/// Guards ChangePanel so that only one fade runs at a time.
	/// </summary>
	private bool isChanging;
	/// <summary>
	/// Set only after an info response has been parsed, so later Restore presses reuse the cached
	/// names without sending another request.
	/// </summary>
	private bool isGetUserRestoreApiDone;
	private string nickName;
	private string lastName;
	private string firstName;
	/// <summary>
	/// Written by CallUserRestoreApi and compared with FLAG_ON. It starts at zero, so a restore
	/// call that returns no data leads to the failure popup.
	/// </summary>
	private int restoreResult;
	private int restoreType;
	private string privateCode;
	private string password;
	private const int FLAG_ON = 1;
	private const int FLAG_OFF = 0;

	private void Awake()
	{
		// Each entry is deleted right after it is read, so the values survive only in these
		// fields.
		restoreType = SessionData.Get<int>(SessionDataKey.RESTORE_TYPE);
		SessionData.Delete(SessionDataKey.RESTORE_TYPE);

		if (restoreType == RESTORE_TYPE_TRANSFER) {
			privateCode = SessionData.Get<string>(SessionDataKey.PRIVATE_CODE);
			password = SessionData.Get<string>(SessionDataKey.PASSWORD);
			SessionData.Delete(SessionDataKey.PRIVATE_CODE);
			SessionData.Delete(SessionDataKey.PASSWORD);
		}

		CommonSceneManager.AwakeScene();
		StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ScreenView, "UserRestoreScene", string.Empty, string.Empty, string.Empty));
	}

    void Start()
    {
		SetLabel();
        StartCoroutine(CommonSceneManager.StartScene());
    }

    public void OnRestoreButton()
    {
        StartCoroutine(StartRestoreButtonTask());
    }
    
    public void OnResetButton()
    {
        // A terminal reset wipes the local user, all PlayerPrefs, the stored story shortcut and
        // the persistent Data folder, then loads the top scene synchronously. A transfer reset
        // only returns to the top scene and deletes nothing.
        if (restoreType == RESTORE_TYPE_TERMINAL) {
			VCUserRegisterUtility.UserDelete();
			PlayerPrefs.DeleteAll();
			ShortCutStoryHelper.RemoveStory();
			FileUtility.DeleteDirectory(VCPlugin.GetPersistentDataPath() + "/Data");
			CommonSceneManager.LoadSceneSync(SceneName.TopScene);
		} else {
			StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
		}
    }

    public void OnYesButton()
    {
        StartCoroutine(StartYesButtonTask());
    }

    public void OnNoButton()
    {
        StartCoroutine(ChangePanel(ConfirmPanel, AnnouncePanel));
    }

    public void OnTopButton()
    {
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
    }

    private void SetLabel()
    {
        // Each path must match a child in the panel hierarchy. The name labels get header text
        // here and are overwritten with real values once the info call returns.
        AnnouncePanel.transform.Find("Header").GetComponent<UILabel>().text = Message.UserRestoreAnnounceHeader;
        AnnouncePanel.transform.Find("Message1").GetComponent<UILabel>().text = Message.UserRestoreAnnounceMessage1;
        AnnouncePanel.transform.Find("Message2").GetComponent<UILabel>().text = Message.UserRestoreAnnounceMessage2;
        AnnouncePanel.transform.Find("RestoreButton/Label").GetComponent<UILabel>().text = Message.UserRestoreAnnounceRestoreButton;
        AnnouncePanel.transform.Find("ResetButton/Label").GetComponent<UILabel>().text = Message.UserRestoreAnnounceResetButton;

        ConfirmPanel.transform.Find("Message").GetComponent<UILabel>().text = Message.UserRestoreConfirmMessage;
        ConfirmPanel.transform.Find("AttentionLabel").GetComponent<UILabel>().text = Message.UserRestoreConfirmAttention;
        ConfirmPanel.transform.Find("NickName/Label").GetComponent<UILabel>().text = Message.UserRestoreHeaderNickName;
        ConfirmPanel.transform.Find("LastName/Label").GetComponent<UILabel>().text = Message.UserRestoreHeaderLastName;
        ConfirmPanel.transform.Find("FirstName/Label").GetComponent<UILabel>().text = Message.UserRestoreHeaderFirstName;
        ConfirmPanel.transform.Find("NoButton/Label").GetComponent<UILabel>().text = Message.UserRestoreConfirmNoButton;
        ConfirmPanel.transform.Find("YesButton/Label").GetComponent<UILabel>().text = Message.UserRestoreConfirmYesButton;

        ResultPanel.transform.Find("Message1").GetComponent<UILabel>().text = Message.UserRestoreResultMessage1;
        ResultPanel.transform.Find("NickName/Label").GetComponent<UILabel>().text = Message.UserRestoreHeaderNickName;
        ResultPanel.transform.Find("LastName/Label").GetComponent<UILabel>().text = Message.UserRestoreHeaderLastName;
        ResultPanel.transform.Find("FirstName/Label").GetComponent<UILabel>().text = Message.UserRestoreHeaderFirstName;
        ResultPanel.transform.Find("Message2").GetComponent<UILabel>().text = Message.UserRestoreResultMessage2;
        ResultPanel.transform.Find("TopButton/Label").GetComponent<UILabel>().text = Message.UserRestoreResultTopButton;
    }

    //復元の確認
    private IEnumerator StartRestoreButtonTask()
    {
        //復元の確認
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        // The same request shape is built again for the restore call in StartYesButtonTask.
        sendDic.Add("restore_type", restoreType);
        if (restoreType == RESTORE_TYPE_TRANSFER) {
            sendDic.Add("private_code", privateCode);
            sendDic.Add("password", password);
        }
		// Execution continues whether or not the call produced data. With no data the name fields
		// keep their earlier values, which are null on the first run.
		yield return StartCoroutine(CallGetUserRestoreInfoApi(sendDic));
        ConfirmPanel.transform.Find("NickName/Label").GetComponent<UILabel>().text = nickName;
        ConfirmPanel.transform.Find("LastName/Label").GetComponent<UILabel>().text = lastName;
        ConfirmPanel.transform.Find("FirstName/Label").GetComponent<UILabel>().text = firstName;
        ResultPanel.transform.Find("NickName/Label").GetComponent<UILabel>().text = nickName;
        ResultPanel.transform.Find("LastName/Label").GetComponent<UILabel>().text = lastName;
        ResultPanel.transform.Find("FirstName/Label").GetComponent<UILabel>().text = firstName;
        StartCoroutine(ChangePanel(AnnouncePanel, ConfirmPanel));
    }

    private IEnumerator StartYesButtonTask()
    {

        //復元の開始
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("restore_type", restoreType);
        if (restoreType == RESTORE_TYPE_TRANSFER) {
            sendDic.Add("private_code", privateCode);
            sendDic.Add("password", password);
        }
		// Waits until restoreResult has been written by the response, if one arrived.
		yield return StartCoroutine(CallUserRestoreApi(sendDic));
        //復元の成否判定
        if (restoreResult == FLAG_ON) {
            if (restoreType == RESTORE_TYPE_TERMINAL) {
                StartCoroutine(ChangePanel(ConfirmPanel, ResultPanel));
            } else if (restoreType == RESTORE_TYPE_TRANSFER) {
                // The mail argument is empty. For a transfer restore the Result panel is shown
                // only from the transfer success popup.
                callTransferAPI(privateCode, password, string.Empty);
            }
            //復元成功
        } else {
            //復元失敗＝利用不可
            CommonPopupManager.ShowSmallPopupMessage(Message.AccountRestoreFailed, () => {
				// Closes the popup, opens an external inquiry page with the stored UID as its
				// query value, then quits the app.
				CommonPopupManager.ClosePopup();
				string url = string.Format("https://support.example/ggl/view_inquire.php?d={0}", VCPermanentData.GetData(VCPermanentData.KEY.UID));
				Application.OpenURL (url);
				Application.Quit ();
			}, 20, null, false, false, "[0e1438]");
        }

    }


    /// <summary>
    /// Fades the current panel out over 0.25 seconds, deactivates it, then fades the next panel in
    /// over 0.25 seconds. The waits match the tween durations. Both panels need a TweenAlpha, and
    /// the next panel also needs a UIWidget.
    /// </summary>
    private IEnumerator ChangePanel(GameObject nowPanel, GameObject nextPanel)
    {
        // A request that arrives during a fade is dropped, not queued. For example, pressing No
        // mid-fade does nothing.
        if (isChanging) {
            yield break;
        }
        isChanging = true;

        TweenAlpha invisiblTween = nowPanel.GetComponent<TweenAlpha>();
        invisiblTween.from = 1.0f;
        invisiblTween.to = 0.0f;
        invisiblTween.duration = 0.25f;
        invisiblTween.ResetToBeginning();
        invisiblTween.PlayForward();
        yield return new WaitForSeconds(0.25f);
        nowPanel.SetActive(false);

        // Alpha is zeroed before activation so the panel does not appear at full opacity before
        // its tween starts.
        nextPanel.GetComponent<UIWidget>().alpha = 0.0f;
        nextPanel.SetActive(true);
        TweenAlpha visibleTween = nextPanel.GetComponent<TweenAlpha>();
        visibleTween.from = 0.0f;
        visibleTween.to = 1.0f;
        visibleTween.duration = 0.25f;
        visibleTween.ResetToBeginning();
        visibleTween.PlayForward();
        yield return new WaitForSeconds(0.25f);

        isChanging = false;
    }

	/// <summary>
	/// Steps the request enumerator by hand, one frame per MoveNext, so any values it yields are
	/// not waited on. The response arrives through the callback.
	/// </summary>
	public IEnumerator CallGetUserRestoreInfoApi(Dictionary<string, object> sendDic = null) {
		if (isGetUserRestoreApiDone) {
			yield break;
		}
		string responseData = string.Empty;
		IEnumerator process = CommonWebRequest.Api ("/api/get_user_restore_info_api.php", sendDic, (response) => {
			responseData = response;},
			true, null);
		while (process.MoveNext()) {
			yield return null;
		}
		if (string.IsNullOrEmpty(responseData)) {
			yield break;
		}
		// Only the nickname, last_name and first_name keys are read, and each value is cast to
		// string. Absent keys leave their fields unchanged.
		IDictionary<string, object> responseDataDic = MiniJson.Deserialize (responseData) as Dictionary<string, object>;
		try {
			foreach(KeyValuePair<string, object> pair in responseDataDic) {
				if (pair.Key == "nickname") {
					nickName = (string)pair.Value;
				} else if (pair.Key == "last_name") {
					lastName = (string)pair.Value;
				} else if (pair.Key == "first_name") {
					firstName = (string)pair.Value;
				}
			}
			// Reached only after the whole loop finishes, so a failed cast leaves the info call
			// repeatable.
			isGetUserRestoreApiDone = true;
		} catch (KeyNotFoundException e) {
			Debug.LogError ("データ取得失敗（インターフェースが異なる）");
			Debug.LogError (e.StackTrace);
		}
	}

	/// <summary>
	/// Uses the same manual stepping as the info call but has no done flag, so each Yes press sends
	/// a new request.
	/// </summary>
	public IEnumerator CallUserRestoreApi(Dictionary<string, object> sendDic = null) {
		string responseData = string.Empty;
		IEnumerator process = CommonWebRequest.Api ("/api/user_restore_api.php", sendDic, (response) => {
			responseData = response;},
			true, null);
		while (process.MoveNext()) {
			yield return null;
		}
		if (string.IsNullOrEmpty(responseData)) {
			yield break;
		}
		IDictionary<string, object> responseDataDic = MiniJson.Deserialize (responseData) as Dictionary<string, object>;
		try {
			foreach(KeyValuePair<string, object> pair in responseDataDic) {
				if (pair.Key == "restore_result") {
					// Convert.ToInt32 accepts any convertible numeric value, so the numeric type
					// that MiniJson produces does not matter.
					restoreResult = Convert.ToInt32 (pair.Value);
				}
			}
		} catch (KeyNotFoundException e) {
			Debug.LogError ("データ取得失敗（インターフェースが異なる）");
			Debug.LogError (e.StackTrace);
		}
	}

#region transfer
	/// <summary>
	/// Only the status argument is used. On success, closing the popup saves the UID to the
	/// keychain, removes the story shortcut and Data folder, and fades Confirm to Result. On
	/// failure, closing the popup returns to the top scene.
	/// </summary>
	private void callTransferAPI(string privateCode, string password, string mail)
	{
		StartCoroutine(VCTransferUtility.StartTransfer(privateCode, password, mail, (status, b, c) => {
			if (status) { //認証成功
				CommonPopupManager.ShowSmallPopupMessage(Message.TransferCompleteMessage, () => {
					KeyChainHelper.SaveDlapUid();
					ShortCutStoryHelper.RemoveStory();
					FileUtility.DeleteDirectory(VCPlugin.GetPersistentDataPath() + "/Data");
					StartCoroutine(ChangePanel(ConfirmPanel, ResultPanel));
				}, 20, null, false, false, "[0e1438]");
			} else { //認証失敗
				CommonPopupManager.ShowSmallPopupMessage(Message.TransferFailedMessage, () => {
					StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
				}, 20, null, false, false, "[0e1438]");
			}
		}));
	}
#endregion

}
