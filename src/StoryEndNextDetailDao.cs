/*
 * Fetches the combined story-end and next-detail response from story_end_next_detail_api and keeps
 * it as one StoryEndNextDetailDto. A static property exposes it and should be read after the Using
 * coroutine has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// 物語詳細・エンドチャット総合問合API　リクエストDAO
/// </summary>
public class StoryEndNextDetailDao
{
    /// <summary>
    /// 取得完了フラグ
    /// </summary>
    private static bool isDone = false;

    /// <summary>MasterInfo取得データ</summary>
    private static StoryEndNextDetailDto storyEndNextDetailData;

    /// <summary>MasterInfo取得データ</summary>
    public static StoryEndNextDetailDto StoryEndNextDetailData
    {
        get
        {
            init();
            return storyEndNextDetailData;
        }
    }

    /// <summary>
    /// コンストラクタ
    /// StoryEndNextDetailDao
    /// </summary>
    public StoryEndNextDetailDao()
    {
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    private static void init()
    {
        // Reading before Using completes only logs an error, and init then supplies an empty Dto
        // instead of null.
        if (!isDone)
        {
            Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }

        if (storyEndNextDetailData == null)
        {
            storyEndNextDetailData = new StoryEndNextDetailDto();
        }
    }

    /// <summary>
    /// マスター情報の処理
    /// </summary>
    /// <param name="sendDic">送信するPOST値</param>
    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        isDone = false;

        if (isDone)
        {
            yield break;
        }

        var responseData = string.Empty;
        var process = CommonWebRequest.Api("/api/story_end_next_detail_api.php", sendDic, (response) => { responseData = response; });
        while (process.MoveNext())
        {
            yield return null;
        }

        // An empty body returns with isDone false and keeps the previously stored Dto.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        var responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        // Results go into a fresh Dto that is published only after the loop. Each top-level entry
        // whose value is an object is passed to Set, in enumeration order.
        StoryEndNextDetailDto addDic = new StoryEndNextDetailDto();
        foreach (var data in responseDataDic)
        {
            if (data.Value != null)
            {
                // Values that are not JSON objects are skipped.
                var dic = data.Value as IDictionary<string, object>;
                if (dic != null)
                {
                    addDic.Set(dic);
                }
            }
        }

        storyEndNextDetailData = addDic;

        isDone = true;
    }
}
