/*
 * Shows a policy text popup whose text comes from a web endpoint and is split into chunks of ten
 * lines, each shown in its own clone of a template label. ShowPopup sets the title and starts
 * ShowTask, which waits for GetPolicyVersion to fill mPolicyText before splitting and laying out
 * labels. The button handlers close the popup, and agreeing also stores the current policy
 * version.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using SolteDor;

public class PolicyPopup : MonoBehaviour
{
    private GameObject go;
    private Transform panel;
    private UILabel policyText;
    private string mPolicyText = string.Empty;
    private List<string> PolicyTextList = new List<string>();

    /// <summary>
    /// Starts with only the plain "Button" visible and the agree and not-agree buttons hidden.
    /// </summary>
    private void Awake ()
    {
        //1. 백단에서 텍스트를 가져온다.
        //2. 리스트 10줄씩
        //3. 갯수만큼 인스턴스
        this.transform.Find("Button").gameObject.SetActive(true);
        this.transform.Find("ButtonNotAgree").gameObject.SetActive(false);
        this.transform.Find("ButtonAgree").gameObject.SetActive(false);
    }

    public void ShowPopup (string url, string toptext)
    {
        this.transform.Find("TopLabel").GetComponent<UILabel>().text = toptext;
        StartCoroutine(this.ShowTask(url));
    }

    private IEnumerator ShowTask (string url)
    {
        Vector3 aboveLabelPosition = new Vector3();
        int aboveLabelHeight = 0;
        StringBuilder stringBuilder = new StringBuilder();
        int i = 0;
        int j = 0;

        yield return StartCoroutine(this.GetPolicyVersion(url));

        // Each group of ten lines becomes one chunk, and the last Add keeps the leftover lines, so
        // 25 lines give chunks of 10, 10 and 5.
        string[] privacyPolicyTextArray = this.mPolicyText.Split('\n');
        foreach (string s in privacyPolicyTextArray) {
            stringBuilder.Append(s).AppendLine();
            i += 1;
            if (i % 10 == 0) {
                this.PolicyTextList.Add(stringBuilder.ToString());
                stringBuilder = new StringBuilder();
            }            
        }
        this.PolicyTextList.Add(stringBuilder.ToString());

        this.go = this.transform.Find("Panel/LabelPolicyText").gameObject;
        this.panel = this.transform.Find("Panel");

        foreach (string listText in this.PolicyTextList) {
            GameObject newGo = Instantiate(this.go, this.panel);
            UILabel newLabel = newGo.GetComponent<UILabel>();
            newLabel.text = listText;
            // Height is the top minus the bottom of the label's drawn area.
            int sameLabelHeight = (int)(newLabel.drawingDimensions.w - newLabel.drawingDimensions.y);
            // The first clone keeps the template's position, and each later one sits half the
            // previous label's height below it, so a label at y=0 that is 200 high puts the next
            // at y=-100.
            if (j > 0)
            {
                int reducedHeight = aboveLabelHeight / 2;

                newLabel.transform.localPosition = new Vector3(0, aboveLabelPosition.y - reducedHeight);
            }

            aboveLabelHeight = sameLabelHeight;
            aboveLabelPosition = newLabel.transform.localPosition;
            j += 1;
        }
    }

    public void OnCloseButton ()
    {
        CommonPopupManager.ClosePopup();
    }

    public void OnAgreeButton ()
    {
        // Agreeing saves the master policy version under "POLICY_VERSION".
        VCPermanentData.SetData("POLICY_VERSION", MasterDao.MPolicyVersion);
        CommonPopupManager.ClosePopup();
    }

    public void OnNotAgreeButton ()
    {
        Action action = delegate () { };
        CommonPopupManager.ClosePopup();
        CommonPopupManager.ShowSmallPopupMessage(Message.PolicyNotAgree, action);        
    }

    private IEnumerator GetPolicyVersion (string url)
    {
        string responseData = string.Empty;
        IDictionary<string, object> post = new Dictionary<string, object>();

        IEnumerator process = CommonWebRequest.Api(url, post, delegate (string response) {
            responseData = response;
        });
        // Steps the request one frame at a time until it ends, so the callback has set
        // responseData before it is parsed.
        while (process.MoveNext()) {
            yield return null;
        }


        IDictionary<string, object> responseDataMap = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
       
        // The two privacy policy endpoints return their text under "privacy_policy_text", and any
        // other url is read from "policy_text".
        if (url == "/api/get_privacy_policy_api.php" || url == "/api/get_initial_privacy_policy_api.php") {
            this.mPolicyText = (string)responseDataMap["privacy_policy_text"];
        } else {
            this.mPolicyText = (string)responseDataMap["policy_text"];
        }
       
    }
}
