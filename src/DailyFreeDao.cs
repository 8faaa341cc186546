/*
 * Loads today's free-distribution character, its linked story, its chapters and a check result
 * from the server and keeps them in static fields. Using must run as a coroutine before the
 * chapter list is read. It posts the given data, parses the JSON reply into DailyFreeInfoDto,
 * DailyFreeGStoryInfoDto and one DailyFreeChapterInfoDto per chapter, and sets isDone. If parsing
 * throws, it switches to the error scene and waits a second.
 */
using System.Collections;
using System.Collections.Generic;
using SolteDor;
using UnityEngine;
using ScriptEngine;

public class DailyFreeDao
{
    /// <summary>
    /// 初期化済みフラグのキャシュ
    /// </summary>
    static bool isDone = false;

    /// <summary>
    /// チャプター情報
    /// </summary>
    static IList<DailyFreeChapterInfoDto> chapterInfoList;

    /// <summary>
    /// 本日の無料配布キャラ
    /// </summary>
    static DailyFreeInfoDto dailyFreeInfo;

    /// <summary>
    /// 無料配布キャラに紐づくストーリー
    /// </summary>
    static DailyFreeGStoryInfoDto gStoryinfo;

    /// <summary>
    /// チェックの結果
    /// </summary>
    static int checkResult;

    /// <summary>
    /// 本日の無料配布キャラ
    /// </summary>
    public static DailyFreeInfoDto DailyFreeInfo
    {
        get { return dailyFreeInfo; }
    }

    /// <summary>
    /// 無料配布キャラに紐づくストーリー
    /// </summary>
    public static DailyFreeGStoryInfoDto GStoryinfo
    {
        get { return gStoryinfo; }
    }

    /// <summary>
    /// チャプター情報
    /// </summary>
    public static IList<DailyFreeChapterInfoDto> ChapterInfoList
    {
        get
        {
            init();
            return chapterInfoList;
        }
    }

    /// <summary>
    /// チェックの結果
    /// </summary>
    public static int CheckResult
    {
        get { return checkResult; }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    static void init()
    {
        // Reading ChapterInfoList before a successful Using only logs an error; the getter still
        // returns a list, which is empty if nothing was loaded.
        if (!isDone)
        {
            Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }

        if (chapterInfoList == null)
        {
            chapterInfoList = new List<DailyFreeChapterInfoDto>();
        }
    }

    /// <summary>
    /// 無料配布情報取得APIを呼び出す.
    /// </summary>
    /// <param name="sendDic">送信データ.</param>
    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        // 初期化
        isDone = false;
        if (isDone)
        {
            yield break;
        }
        //準備
        gStoryinfo = null;
        // Only the story and chapters are reset; dailyFreeInfo and checkResult keep their previous
        // values when the next reply lacks those keys.
        chapterInfoList = new List<DailyFreeChapterInfoDto>();

        string responseData = string.Empty;
        {
            string api = "/api/get_daily_free_detail_api.php";
            var doWWW = CommonWebRequest.Api(api, sendDic, (response) =>
            {
                responseData = response;
            });
            while (doWWW.MoveNext()) { yield return null; }
        }

        // An empty body ends here without the error scene, leaving isDone false and the chapter
        // list empty.
        if (string.IsNullOrEmpty(responseData))
        {
            
            yield break;
        }


        // responseをparseして値を取得.
        IDictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        // The DTO constructors index required keys directly, so a missing key throws
        // KeyNotFoundException, which lands in the catch below and leads to the error scene.
        try
        {
            if (responseDataDic != null)
            {
                // 配布キャラの基本情報.
                if (responseDataDic.ContainsKey("daily_free_info") && responseDataDic["daily_free_info"] != null)
                {
                    dailyFreeInfo = new DailyFreeInfoDto(responseDataDic["daily_free_info"] as IDictionary<string, object>);
                }
                // ストーリー情報.
                if (responseDataDic.ContainsKey("gstory_info") && responseDataDic["gstory_info"] != null)
                {
                    gStoryinfo = new DailyFreeGStoryInfoDto(responseDataDic["gstory_info"] as IDictionary<string, object>);
                }
                // チャプター情報.
                if (responseDataDic.ContainsKey("chapter_info") && responseDataDic["chapter_info"] != null)
                {
                    IDictionary<string, object> data = responseDataDic["chapter_info"] as Dictionary<string, object>;
                    // chapter_info is an object keyed by sort number, not an array; each key
                    // string becomes that chapter's SortNo, and the list follows the dictionary's
                    // enumeration order.
                    chapterInfoList = new List<DailyFreeChapterInfoDto>(data.Count);
                    foreach (KeyValuePair<string, object> value in data)
                    {
                        IDictionary<string, object> chapter = value.Value as IDictionary<string, object>;
                        chapterInfoList.Add(new DailyFreeChapterInfoDto(chapter, value.Key));
                    }
                }
                // チェック結果.
                if (responseDataDic.ContainsKey("check_result") && responseDataDic["check_result"] != null)
                {
                    checkResult = System.Convert.ToInt32(responseDataDic["check_result"]);
                }
            }

            // フラグ変更
            isDone = true;
        }
        catch (System.Exception tex)
        {
            Debug.LogError("何かしらエラーしてます。");
            Debug.LogError(tex.StackTrace);
        }

        // エラー行う場合
        if (!isDone)
        {
            // The error scene coroutine is stepped frame by frame here, so the caller of Using
            // resumes only after it and the one-second wait.
            IEnumerator process = CommonSceneManager.ErrorScene();
            while (process.MoveNext())
            {
                yield return null;
            }

            // 待ち
            yield return new WaitForSeconds(1f);
        }
    }
}
