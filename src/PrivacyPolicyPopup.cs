/*
 * Shows the privacy policy read-only: Awake sets the title and starts ShowTask, which downloads
 * the policy text, splits it into ten-line chunks and stacks one cloned label per chunk in the
 * panel, the same layout PrivacyPolicyDisagreePopup uses. The close button only closes the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
// プライバシーポリシーポップアップクラス
public class PrivacyPolicyPopup : MonoBehaviour
{
    private string mPolicyText = string.Empty; // プラポリの文字
    private List<string> PolicyTextList = new List<string>();
    private GameObject go;
    private Transform panel;

    private void Awake()
    {
        transform.Find("TopLabel").GetComponent<UILabel>().text = Message.PrivacyPolicyTitle;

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

        // Ten lines per chunk: 23 lines give 10, 10 and 3; the Add after the loop always appends
        // the remainder, which is empty when the count is a multiple of ten.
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

        go = transform.Find("Panel/LabelPolicyText").gameObject;
        panel = transform.Find("Panel");

        foreach (string policy in PolicyTextList)
        {
            GameObject cloneObject = Instantiate(go, panel);
            UILabel cloneLabel = cloneObject.GetComponent<UILabel>();
            cloneLabel.text = policy;
            int height = (int)(cloneLabel.drawingDimensions.w - cloneLabel.drawingDimensions.y);
            // Later clones sit half the previous label's drawn height below it: previous y 0 and
            // height 400 place the next at y -200. The first clone keeps the template's position.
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
    /// 「BACK」ボタン押下時の処理
    /// 画面非表示
    /// </summary>
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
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
        // The enumerator is stepped once per frame until it ends, with the callback storing the
        // response.
        while (process.MoveNext()) { yield return null; }

        IDictionary<string, object> responseDataMap = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        mPolicyText = (string)responseDataMap["privacy_policy_text"];
    }
}
