/*
 * Requests the home captions and hands the "caption_list" dictionary to
 * HomeDao.SetGstoryCaptionList. It keeps no cache or done flag, so each run of Using sends a new
 * request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//ホームランダム応援トロフィーDAO
public class HomeCaptionDao {
    /// <summary>
    /// Uses AsynchronousAPI with null as its third argument and has no early exit, so callers
    /// control how often it runs.
    /// </summary>
    public static IEnumerator Using(Dictionary<string, object> sendDic) {
        //--------------------------------------------------------------------------------------------
        //リクエスト送信
        //--------------------------------------------------------------------------------------------
        string responseData = string.Empty;
        //送信
        IEnumerator process = CommonWebRequest.AsynchronousAPI(
            "/api/home_caption_api.php",
            sendDic,
            null,
            response => { responseData = response; }
        );

        //リクエストが終わるまで待つ
        while (process.MoveNext()) {
            // Steps the request by hand, one frame per step.
            yield return null;
        }

        //--------------------------------------------------------------------------------------------
        //レスポンスデータ処理
        //--------------------------------------------------------------------------------------------
        //クラスごとに別れたデータをDictionary型で取り出す
        IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        // Any exception is logged, and the coroutine then ends normally without retrying.
        try {
            // If the response does not deserialize into a dictionary, HomeDao is left unchanged.
            if (null != responseDataDic) {
                if (responseDataDic.ContainsKey("caption_list") && null != responseDataDic["caption_list"]) {
                    // When "caption_list" is an array rather than an object, the cast gives null
                    // and the check below skips the update.
                    Dictionary<string, object> gStoryList = responseDataDic["caption_list"] as Dictionary<string, object>;
                    if (gStoryList != null) {
                        // FeatureTabDao uses the same setter, so the most recent of the two calls
                        // decides the captions.
                        HomeDao.SetGstoryCaptionList(gStoryList);
                    }
                }
            }
        } catch (Exception ex) {
            Debug.LogError("何かしらエラーしてます。");
            Debug.LogError(ex.StackTrace);
        }
    }
}
