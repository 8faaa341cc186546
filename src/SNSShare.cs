/*
 * Shares a formatted story message with a fixed link through SocialConnector, 0.3 seconds after
 * the request, as a coroutine on this component.
 */
using UnityEngine;
using System.Collections;
using SocialConnector;


public class SNSShare : MonoBehaviour
{
    public SNSShare() { }

    public void ShareSNS(string GstoryName)
    {
        StartCoroutine(ShareScreenShot(GstoryName));
    }

    private IEnumerator ShareScreenShot(string GstoryNameShare)
    {
        string tweetText = string.Format(Message.ShareMessage, GstoryNameShare);
        string URL = "http://share.example/app_sns";

        // Waits briefly before opening the platform share sheet.
        yield return new WaitForSeconds(0.3f);
        SocialConnector.SocialConnector.Share(tweetText, URL);
    }
}
