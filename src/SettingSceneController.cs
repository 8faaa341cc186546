/*
 * Sets up the settings screen and handles its buttons. Awake registers the scene with the shared
 * scene manager, finds the scroll panel and its button grid by hierarchy path, fills each button
 * label from Message, and shows the decoded stored UID and the app version. Start then runs the
 * shared scene-start coroutine. Some handlers open a web view or policy popup with a server path.
 * Others first ask for Yes/No confirmation in a small popup, then clear cached files or open an
 * inquiry page in the external browser.
 */
using UnityEngine;
using System.Collections;
using System;

public class SettingSceneController : MonoBehaviour {
    /// <summary>
    /// Static and reassigned in each Awake, so readers get the objects of the most recently
    /// awakened settings scene.
    /// </summary>
    public static GameObject scrollPanel;
    public static GameObject mHeightGridButton;

    // ハートポイントラベル
    private UILabel mHeartPointLabel;

    void Awake() {
        CommonSceneManager.AwakeScene(
            Message.SettingSceneName,
            SelectedFooterButtonType.SETTING
        );

        // GameObject.Find returns null when the path is absent, and the .gameObject access would
        // then throw, so the scene must keep this exact hierarchy.
        scrollPanel = GameObject.Find("UIRoot/MainCamera/ScrollPanel").gameObject;
        mHeightGridButton = scrollPanel.transform.Find("Botton/HeightGrid").gameObject;

        // Transform.Find matches child paths by exact name, so each path here must match the
        // scene's child names as written.
        mHeightGridButton.transform.Find("HowToPlay/Label").GetComponent<UILabel>().text = Message.HowToPlay;
        mHeightGridButton.transform.Find("Question/Label").GetComponent<UILabel>().text = Message.Question;
        mHeightGridButton.transform.Find("Inquiry/Label").GetComponent<UILabel>().text = Message.Inquiry;
        mHeightGridButton.transform.Find("Policy/Label").GetComponent<UILabel>().text = Message.Policy;
        mHeightGridButton.transform.Find("CacheClear/Label").GetComponent<UILabel>().text = Message.CacheClear;
        mHeightGridButton.transform.Find("PrivacyPolicy/Label").GetComponent<UILabel>().text = Message.PlivacyPolicy;
        mHeightGridButton.transform.Find("SupportId/Label").GetComponent<UILabel>().text = Message.SupportId;
        mHeightGridButton.transform.Find("AppliVersion/Label").GetComponent<UILabel>().text = Message.AppVersion;
        mHeightGridButton.transform.Find("TransferData/Label").GetComponent<UILabel>().text = Message.Transfer;
        mHeightGridButton.transform.Find("VolumeSettings/Label").GetComponent<UILabel>().text = Message.VolumeSettings;
        mHeightGridButton.transform.Find("PushNotifications/Label").GetComponent<UILabel>().text = Message.Notificationsetting;

        // The UID is read from permanent data and passed through EncryptUtility.Decode, so the
        // label shows the decoded form.
        mHeightGridButton.transform.Find("SupportId/Id").GetComponent<UILabel>().text = EncryptUtility.Decode(
            SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.UID)
        );
        mHeightGridButton.transform.Find("AppliVersion/Version").GetComponent<UILabel>().text = SolteDor.VCPlugin.GetAppliVersion(false);
    }

    // Use this for initialization
    void Start() {
        StartCoroutine(CommonSceneManager.StartScene());
    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// The path is relative and is handed to SetUrl unchanged; the question handler below differs
    /// only in this path.
    /// </summary>
    public void OnHowToPlayButton() {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
        popup.GetComponent<WebViewPopup>().SetUrl("/webview/howtoplay.php");
    }

    public void OnQuestionButton() {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
        popup.GetComponent<WebViewPopup>().SetUrl("/webview/question_topics.php");
    }

    public void OnCacheClearButton() {
        MessagePopup.Format mPopup = new MessagePopup.Format();
        // SetButton takes label and callback pairs. Both callbacks close the popup, and only Yes
        // starts the clearing coroutine.
        mPopup.SetButton(Message.Yes, () =>
        {
            CommonPopupManager.ClosePopup();
            StartCoroutine(CacheClearComp());
        }, Message.No, () =>
        {
            CommonPopupManager.ClosePopup();
        });
        CommonPopupManager.ShowSmallPopupMessage(
            Message.CacheClearMessage,
            () => { }, 40, mPopup
        );
    }

    /// <summary>
    /// Deletes the cached directories, waits half a second of scaled game time, then reports
    /// completion. With Time.timeScale at zero the wait never ends.
    /// </summary>
    IEnumerator CacheClearComp() {
        FileUtility.AllDeleteDirectory();
        yield return new WaitForSeconds(0.5f);
        CommonPopupManager.ShowSmallPopupMessage(
            @Message.CacheClearEnd,
            null
        );
    }

    public void OnInquiryButton() {
        MessagePopup.Format mPopup = new MessagePopup.Format();
        mPopup.SetButton(Message.Yes, () =>
        {
            CommonPopupManager.ClosePopup();
            // The UID goes into the query string as stored, without the Decode step used for the
            // on-screen label.
            string url = string.Format(
                "https://support.example/ggl/view_inquire.php?d={0}",
                SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.UID)
            );
            // Application.OpenURL hands the URL to the platform, which normally opens it in the
            // external browser.
            Application.OpenURL(url);
        }, Message.No, () =>
        {
            CommonPopupManager.ClosePopup();
        });
        CommonPopupManager.ShowSmallPopupMessage(
            Message.ExternalBrowserMessage,
            null, 40, mPopup
        );
    }

    public void OnPolicyButton() {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/PolicyDisagreePopup"), null);
        // Passes a server path and a title to the shared policy popup; the privacy-policy handler
        // differs only in these two arguments.
        popup.GetComponent<PolicyDisagreePopup>().ShowPopup(
            "/api/get_policy_api.php",
            Message.TitlePolicyAgree
        );
    }

    public void OnPrivacyPolicyButton() {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/PolicyDisagreePopup"), null);
        popup.GetComponent<PolicyDisagreePopup>().ShowPopup(
            "/api/get_privacy_policy_api.php",
            Message.TitlePrivacyPolicyAgree
        );
    }    

    public void OnTransferData() {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/TransferSelectionPopup"), null);
    }

    public void OnVolumeSettingsButton() {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/VolumeSettingsPopup"), null);
    }

    public void OnPushNotificationsButton() {
        // Leaves the game for the platform's app settings, where notification permission is
        // changed.
        ApplicationSettinsPlugin.OpenApplicationSetting();
    }
}
