/*
 * Runs the story rating API as a coroutine and stores the response's rating_status in a static
 * field that RatingStatus exposes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 作品評価APIユーティリティクラス
/// </summary>
public class StoryRatingRegistDao
{
    /// <summary>
    /// 評価状態
    /// </summary>
    public static int RatingStatus { get { return ratingStatus; }}
    private static int ratingStatus = 0; // 0以上 or -1

    /// <summary>
    /// 作品評価API
    /// </summary>
    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        string responseData = string.Empty;

        var process = CommonWebRequest.Api("/api/story_rating_regist_api.php", sendDic, (response) => {
            responseData = response;
        }, true, null);

        // Steps the request's enumerator one frame per step, so responseData is read only after
        // the callback has run.
        while (process.MoveNext())
        {
            yield return null;
        }

        // リクエストが失敗したとき
        if (string.IsNullOrEmpty(responseData))
        {
            // An empty response keeps ratingStatus at its previous value.
            yield break;
        }

        // デコード
        var responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        // 評価状態
        ratingStatus = Convert.ToInt32(responseDataDic["rating_status"]);
    }
}
