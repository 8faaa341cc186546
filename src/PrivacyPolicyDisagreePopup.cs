/*
 * Shows the privacy policy text with a button to refuse it. Awake sets the fixed labels and starts
 * ShowTask, which downloads the policy text, splits it into chunks of ten lines and stacks one
 * cloned label per chunk in the panel. Refusing asks for confirmation; confirming logs out of
 * Facebook, deletes the user and all saved preferences, and returns to the top scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

// プライバシーポリシー拒否ポップアップクラス
public class PrivacyPolicyDisagreePopup : MonoBehaviour
{
    private string mPolicyText = string.Empty; // プラポリの文字
    private List<string> PolicyTextList = new List<string>();
    private GameObject go;
    private Transform panel;

    private void Awake()
    {
        transform.Find("TopLabel").GetComponent<UILabel>().text = Message.PrivacyPolicyTitle;
        transform.Find("ButtonClose/Label").GetComponent<UILabel>().text = Message.Close;
        transform.Find("Label").GetComponent<UILabel>().text = Message.DisagreeLabel;
        transform.Find("CautionLabel").GetComponent<UILabel>().text = Message.DisagreeCautionLavel;
        transform.Find("ButtonDisagree/Label").GetComponent<UILabel>().text = Message.Disagree;

        StartCoroutine(ShowTask());
    }

    private IEnumerator ShowTask()
    {
        Vector3 aboveLabelPosition = Vector3.zero;
        StringBuilder sb = new StringBuilder();
        int i = 0;
        int j = 0;
        int aboveLabelHeight = 0;

        yield return StartCoroutine(this.GetPrivacyPolicyVersion());

        // Lines are grouped ten per chunk. Example: 23 lines give chunks of 10, 10 and 3; with
        // exactly 20 lines the Add after the loop still appends an empty chunk, which also gets a
        // label.
        string[] privacyPolicyTextArray = mPolicyText.Split('\n');

        foreach (string privacyPolicyText in privacyPolicyTextArray)
        {
            sb.Append(privacyPolicyText).AppendLine();
            i++;
            if (i % 10 == 0)
            {
                PolicyTextList.Add(sb.ToString());
                sb = new StringBuilder();
            }
        }
        PolicyTextList.Add(sb.ToString());

        // The template label stays in place; every chunk gets its own clone under Panel.
        go = transform.Find("Panel/LabelPolicyText").gameObject;
        panel = transform.Find("Panel");

        foreach (string policy in PolicyTextList)
        {
            GameObject cloneObject = Instantiate(go, panel);
            UILabel cloneLabel = cloneObject.GetComponent<UILabel>();
            cloneLabel.text = policy;
            // The drawn height, w minus y of drawingDimensions, is read after the text is set.
            int height = (int)(cloneLabel.drawingDimensions.w - cloneLabel.drawingDimensions.y);
            // The first clone keeps the template's position; each later one sits half the previous
            // label's height below the previous label's y, with x set to 0. Example: previous at y
            // 0 with height 400 puts the next at y -200.
            if (j > 0)
            {
                int diff = aboveLabelHeight / 2;
                cloneLabel.transform.localPosition =
                    new Vector3(0.0f, aboveLabelPosition.y - diff);
            }
            aboveLabelHeight = height;
            aboveLabelPosition = cloneLabel.transform.localPosition;
            ++j;
        }
    }

    /// <summary>
    /// 「CLOSE」ボタンを押下した時の処理です。
    /// </summary>
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// 「拒否する」ボタンを押下した時の処理です。
    /// </summary>
    public void OnDisagreeBotton()
    {
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(
            Message.Yes, () =>
            {
                // facebookログアウト
                new FacebookTransferHelper().FbLogout();

                // ユーザー情報削除
                SolteDor.VCUserRegisterUtility.UserDelete();

                // Preferences are wiped after the Facebook logout and user deletion, then the
                // stored shortcut story is removed before the top scene loads.
                PlayerPrefs.DeleteAll();
                ShortCutStoryHelper.RemoveStory();

                StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
            }, Message.No, () =>
            {
                CommonPopupManager.ClosePopup();
            });
        CommonPopupManager.ShowSmallPopupMessage(Message.DisagreeCautionMessage, () =>
        {
        },
        40, format, true);
    }

    /*
     プラポリの文字を取得するapi
     送付先:get_privacy_policy_api.php
    */
    private IEnumerator GetPrivacyPolicyVersion()
    {
        string responseData = string.Empty;

        IDictionary<string, object> post = new Dictionary<string, object>();
        IEnumerator process = CommonWebRequest.Api("/api/get_privacy_policy_api.php", post, response => responseData = response);
        // Steps the request by hand once per frame until it ends; the callback fills responseData.
        while (process.MoveNext()) { yield return null; }

        IDictionary<string, object> responseDataMap = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        // Only the privacy_policy_text value is kept; ShowTask splits it after this coroutine
        // completes.
        mPolicyText = (string)responseDataMap["privacy_policy_text"];
    }
}
