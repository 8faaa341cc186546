/*
 * Runs a bulk download of every script file in one story section and shows its progress.
 * StartStoryDownload starts the Using coroutine, which asks the server for the script list and
 * then downloads each script in turn to persistent storage. After each successful file it updates
 * the bar and labels. When the last one finishes, CompPopup records the completion and shows a
 * message. OnTapCancel sets a flag that the loop checks before each file, and a failed file sends
 * the user back to the stored scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulkStoryDownloadPanel : MonoBehaviour
{
    [SerializeField]
    private UITexture progressBar;

    [SerializeField]
    private UILabel progressInfo;

    [SerializeField]
    private UILabel countInfo;

    [SerializeField]
    private UIPanel DownloadPanel;

    /// <summary>
    /// Kept as floats so the progress division below gives a fraction rather than an integer
    /// quotient.
    /// </summary>
    private float downloadedCount;
    private float downloadRequestCount;

    /// <summary>
    /// Checked only between files, so a download already running still completes after cancel.
    /// </summary>
    private bool isCancell = false;

    private void Awake()
    {
        // The panel stays hidden until the script list response arrives.
        DownloadPanel.enabled = false;
        progressBar.fillAmount = 0;
        progressInfo.text = Message.InitPercent;
        countInfo.text = string.Empty;
    }

    /// <summary>
    /// ストーリー編一括ダウンロード開始
    /// </summary>
    /// <param name="gstoryId"></param>
    /// <param name="titleId"></param>
    public void StartStoryDownload(int gstoryId, int titleId)
    {
        // The section ID is sent to the API under the key gstory_id.
        var val = new Dictionary<string, object>();
        val.Add("gstory_id", gstoryId); //小説編のID

        StartCoroutine(Using(val, gstoryId, titleId));
    }

    /// <summary>
    /// The API enumerator is moved forward one step per frame here rather than being run through
    /// StartCoroutine.
    /// </summary>
    public IEnumerator Using(Dictionary<string, object> sendDic, int gtoryId, int titleId)
    {
        var scriptList = new Dictionary<string, object>();
        var responseData = string.Empty;

        var process = CommonWebRequest.Api("/api/get_script_list_api.php", sendDic, (response) =>
        {
            // This callback only fills locals; if the response has no script_list entry, the list
            // stays empty.
            DownloadPanel.enabled = true;
            responseData = response;

            var resultDic = ScriptEngine.MiniJson.Deserialize(response) as Dictionary<string, object>;

            if (resultDic.ContainsKey("script_list") && resultDic["script_list"] != null)
            {
                scriptList = resultDic["script_list"] as Dictionary<string, object>;
            }

            return;
        }, true, null);
        while (process.MoveNext()) yield return null;

        // An empty response means there is nothing to download, so the popup is closed and the
        // coroutine ends.
        if (string.IsNullOrEmpty(responseData))
        {
            CommonPopupManager.ClosePopup();
            yield break;
        }

        var dlCount = 0;
        var failed = false;
        // With an empty list the loop never runs and the completion popup is never shown.
        foreach (var scriptId in scriptList.Values)
        {
            if (isCancell)
            {
                CommonPopupManager.ClosePopup();
                break;
            }

            var titleDto = MasterDao.MTitleDao.GetDto(titleId);

            var ScriptId = scriptId.ToString();

            // Each script is fetched by its ID from the title's domain folder and saved under
            // Story/titleId/sectionId/.
            var dlUrl = string.Format("{0}contents/{1}/gstory/{2}/scripts/{3}.bytes", MasterDao.SRC_DOMAIN, titleDto.DomainName, gtoryId, ScriptId);
            var savePath = string.Format("{0}/Story/{1}/{2}/{3}.bytes", SolteDor.VCPlugin.GetPersistentDataPath(), titleId, gtoryId, ScriptId);

            yield return StartCoroutine(CommonWebRequest.Download(dlUrl, savePath, (result) =>
            {
                if (!result)
                {
                    failed = true;
                    // On failure the stored scene is reloaded, falling back to HomeScene, and the
                    // loop stops after this file.
                    StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
                }
                else
                {
                    dlCount++;
                    this.downloadedCount = dlCount;
                    this.downloadRequestCount = scriptList.Count;

                    // For example, 3 of 12 done gives a fill of 0.25, a percent label of 25 with
                    // no decimals, and a count of "3/12".
                    this.progressBar.fillAmount = downloadedCount / downloadRequestCount;
                    this.progressInfo.text = this.progressBar.fillAmount.ToString("P0");
                    this.countInfo.text = downloadedCount + "/" + downloadRequestCount;

                    // The completion popup starts only after the final file succeeds.
                    if (dlCount == scriptList.Count)
                    {
                        StartCoroutine(CompPopup(gtoryId));
                    }
                }
            }, true));

            if (failed)
            {
                yield break;
            }
        }
    }

    public IEnumerator CompPopup(int gtoryId)
    {
        // A short pause lets the last progress update show before the popup.
        yield return new WaitForSeconds(0.5f);

        //ダウンロード完了
        PrefsCustomData.Set("BULK_DOWNLOAD_DATA", gtoryId, 0);

        CommonPopupManager.ShowSmallPopupMessage(Message.BulkDownloadComp, () =>
        {
            CommonPopupManager.ClosePopup();
        }, 20, null, false, false, "[0e1438]");

    }

    /// <summary>
    /// キャンセルボタン押したとき
    /// </summary>
    public void OnTapCancel()
    {
        // Repeated taps change nothing once cancel is set.
        if (isCancell)
        {
            return;
        }

        isCancell = true;
    }

}
