/*
 * Runs a settings popup with two notice toggles. Each toggle is a ButtonOn/ButtonOff pair, and
 * exactly one of the pair is active. The score-clear toggle is kept only in local storage under
 * SCORE_CLEAR_NOTICE_FLAG. The end-of-break toggle is sent to the server as an ignore flag,
 * through a coroutine that wraps a web request. Awake must run before SetLayout, which copies the
 * stored state onto the buttons; the tap handlers then flip the active button and save the new
 * value.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using SolteDor;

public class MyRoomNoticePopup : MonoBehaviour
{
    /// <summary>
    /// These section roots and their ButtonGroup children are looked up once in Awake, and every
    /// later method dereferences them without a null check.
    /// </summary>
    private Transform scoreClearNotice;
    private Transform endofBreakNotice;
    private Transform scoreClearNoticeButton;
    private Transform endofBreakNoticeButton;
    private const int FLAG_ON = 1;
    private const int FLAG_OFF = 0;
    [HideInInspector] public bool isTap = false;
    /// <summary>
    /// Holds the last ignore flag chosen on the end-of-break toggle. It stays 0 until a tap sends a
    /// request, and GetRegistParamDic reads it back.
    /// </summary>
    private int registPushFlag = 0;
    /// <summary>
    /// Kept across calls: it is only replaced when a later call passes a non-null callback, so one
    /// registered callback also fires for later requests that pass none.
    /// </summary>
    private System.Action _callbackSetData;

    private void Awake()
    {
        // The section roots are looked up before their ButtonGroup children because the child
        // lookups go through them. The label texts are set here, once per instance.
        this.scoreClearNotice = transform.Find("ScoreClearNotice");
        this.endofBreakNotice = transform.Find("EndofBreakNotice");
        this.scoreClearNoticeButton = scoreClearNotice.Find("ButtonGroup");
        this.endofBreakNoticeButton = endofBreakNotice.Find("ButtonGroup");
        this.transform.Find("ContentsHeader/Label").gameObject.GetComponent<UILabel>().text =  Message.MyRoomNoticeLabel;
        this.scoreClearNotice.Find("LabelTitle/Label").GetComponent<UILabel>().text = Message.MyRoomNoticeScoreClear;
        this.scoreClearNotice.Find("Explanation").GetComponent<UILabel>().text = Message.MyRoomNoticeScoreClearExplanation;
        this.endofBreakNotice.Find("LabelTitle/Label").GetComponent<UILabel>().text = Message.MyRoomNoticeEndBreak;
        this.endofBreakNotice.Find("Explanation").GetComponent<UILabel>().text = Message.MyRoomNoticeEndBreakExplanation;
    }

    public void SetLayout(bool buttonNonActionFlag = false)
    {
        // Writes "1" whenever the check fails, so a first run shows the score-clear toggle as on.
        if (!VCPermanentData.HasKeyAndNullOrEmptyCheck("SCORE_CLEAR_NOTICE_FLAG"))
        {
            VCPermanentData.SetData("SCORE_CLEAR_NOTICE_FLAG", FLAG_ON.ToString());
        }
        // Only the exact string "1" counts as on. Any other stored text, such as "0", shows the
        // off button.
        bool isScoreClearNotice = VCPermanentData.GetData("SCORE_CLEAR_NOTICE_FLAG") == FLAG_ON.ToString() ? true : false;
        this.scoreClearNoticeButton.Find("ButtonOn").gameObject.SetActive(isScoreClearNotice);
        this.scoreClearNoticeButton.Find("ButtonOff").gameObject.SetActive(!isScoreClearNotice);

        // If the saved push flag is on but the device does not allow push notifications, the
        // server is sent ignore flag 1 and the toggle is shown as off. The display changes at
        // once, without waiting for the request.
        bool isEndOfBreakNotice = UserDao.pushFlag((int)PushNotificationType.COMP_BREAK);
        if (isEndOfBreakNotice && !DeviceInfo.PushNotificationSettings)
        {
            StartCoroutine(StartSetPushNoticeData((int)PushNotificationType.COMP_BREAK, FLAG_ON));
            isEndOfBreakNotice = false;
        }
        this.endofBreakNoticeButton.Find("ButtonOn").gameObject.SetActive(isEndOfBreakNotice);
        this.endofBreakNoticeButton.Find("ButtonOff").gameObject.SetActive(!isEndOfBreakNotice);

        // The optional ButtonNo is shown only when the caller passes true; it defaults to hidden.
        this.endofBreakNotice.Find("ButtonNo").gameObject.SetActive(buttonNonActionFlag);
    }

    public void OnTapScoreClearNoticeChangeButton()
    {
        GameObject btnOn = scoreClearNoticeButton.Find("ButtonOn").gameObject;
        GameObject btnOff = scoreClearNoticeButton.Find("ButtonOff").gameObject;
        // The on button's active state is the source of truth for the current value, so the
        // buttons must have been set by SetLayout first.
        bool isScoreClearNotice = btnOn.activeSelf;

        // Stores the opposite of what is shown: on becomes "0" and off becomes "1".
        int data = FLAG_ON;
        if (isScoreClearNotice) data = FLAG_OFF;
        VCPermanentData.SetData("SCORE_CLEAR_NOTICE_FLAG", data.ToString());

        btnOn.SetActive(!isScoreClearNotice);
        btnOff.SetActive(isScoreClearNotice);
    }

    public void OnTapEndofBreakNoticeChangeButton()
    {
        GameObject btnOn = endofBreakNoticeButton.Find("ButtonOn").gameObject;
        GameObject btnOff = endofBreakNoticeButton.Find("ButtonOff").gameObject;
        // The value sent is an ignore flag. While the toggle shows on, 1 is sent (stop notifying);
        // while it shows off, 0 is sent.
        bool isEndofBreakNotice = btnOn.activeSelf;
        int data = FLAG_OFF;
        if (isEndofBreakNotice) data = FLAG_ON;

        registPushFlag = isEndofBreakNotice ? FLAG_ON : FLAG_OFF;
        // Turning notifications back on while device settings block them sends nothing and leaves
        // the buttons unchanged. A guide popup opens instead.
        if (data == FLAG_OFF && !DeviceInfo.PushNotificationSettings)
        {
            GameObject pop = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/NotificationSettingPopup"), null);
            pop.GetComponent<NotificationSettingPopup>().ShowNotificationGuidePopup(true);
        }
        else
        {
            // The buttons flip immediately and do not wait for the request to finish.
            // registPushFlag ends up equal to the value sent.
            StartCoroutine(StartSetPushNoticeData((int)PushNotificationType.COMP_BREAK, data));
            registPushFlag = data;
            btnOn.SetActive(!isEndofBreakNotice);
            btnOff.SetActive(isEndofBreakNotice);
        }
    }

    /// <summary>
    /// Lets callers wait for the registration and optionally be notified when a response arrives.
    /// </summary>
    public System.Collections.IEnumerator StartSetPushNoticeData(int type, int pushFlag, System.Action callback = null)
    {
        if (callback != null)
        {
            _callbackSetData = callback;
        }
        yield return StartCoroutine(SetPushNoticeData(type, pushFlag));
    }

    private System.Collections.IEnumerator SetPushNoticeData(int type, int pushFlag)
    {
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("push_type", type.ToString());
        sendDic.Add("title_id", "0");
        sendDic.Add("ignore_push_flag", pushFlag.ToString());

        string responseData = string.Empty;
        // The endpoint is called with push_type, a fixed title_id of "0", and the ignore flag. The
        // response lambda saves the text and invokes any stored callback.
        var process = CommonWebRequest.Api("/api/push_regist_api.php", sendDic, (string response) =>
        {
            responseData = response;
            if (_callbackSetData != null)
            {
                _callbackSetData();
            }
        });
        // Drives the request enumerator by hand, one step per frame, so this coroutine ends only
        // after the request's own enumerator is exhausted.
        while (process.MoveNext())
        {
            yield return null;
        }
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }
    }

    public IDictionary GetRegistParamDic()
    {
        // A Dictionary<string, int> is returned through the non-generic IDictionary, so Add boxes
        // the ints. The result uses the same type, flag and title id as the registration request.
        IDictionary dic = new Dictionary<string, int>();
        dic.Add("type", (int)PushNotificationType.COMP_BREAK);
        dic.Add("flag", registPushFlag);
        dic.Add("titleId", 0);

        return dic;
    }

    public void OnHelpButton()
    {
        // Opens a web view popup and hands it a relative help path.
        GameObject pop = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
        pop.GetComponent<WebViewPopup>().SetUrl("/webview/help_info.php?tf=91cnlxX25vcGljZV90cXRvdnlhbA");
    }

    public void OnCloseButton()
    {
        // Closes the popup through the shared popup manager.
        CommonPopupManager.ClosePopup();
    }
}
