/*
 * Loads ranking screen data from the server once and caches it in a static RankingDao until Reset
 * is called. Using posts an empty request, steps the web request one frame at a time, parses the
 * JSON, and fills a fresh RankingDao from the optional sub-lists under the ranking key.
 */
using SolteDor;

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ランキング画面DAO
/// </summary>
public class RankingTabDao
{

    private static RankingDao rankingDao;

    /// <summary>
    /// ランキング画面Dao
    /// </summary>
    public static RankingDao RankingDao
    {
        get
        {
            return rankingDao;

        }
    }

    private static bool isDone = false;
    /// <summary>
    /// ランキング画面生成
    /// </summary>
    public static IEnumerator Using()
    {
        if (isDone)
        {
            yield break;
        }

        Dictionary<string, object> sendDic = new Dictionary<string, object>();

        string responseData = string.Empty;

        // ランキング表示データ取得
        IEnumerator process = CommonWebRequest.Api("/api/home_ranking_api.php", sendDic, (string response) =>
        {
            responseData = response;
        });
        while (process.MoveNext())
        {
            yield return null;
        }

        // An empty reply ends the coroutine without setting isDone and without replacing the old
        // RankingDao, so the next call retries.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        IDictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        // The new RankingDao replaces the old one before parsing, so a parse failure still leaves
        // an empty or partly filled instance in place.
        rankingDao = new RankingDao();

        try
        {
            // The indexer throws if ranking is missing, and a reply that is not a JSON object
            // makes responseDataDic null. Both cases end up in the catch below, which takes any
            // Exception.
            IDictionary<string, object> dataDic = responseDataDic["ranking"] as Dictionary<string, object>;
            if (dataDic != null)
            {
                //ランキングリスト
                if (dataDic.ContainsKey("ranking_list") && dataDic["ranking_list"] != null)
                {
                    rankingDao.SetRankingList(dataDic["ranking_list"] as IList);
                }
                //ランキングデフォルトキャラ物語リスト
                if (dataDic.ContainsKey("ranking_chara_story") && dataDic["ranking_chara_story"] != null)
                {
                    rankingDao.SetCahraStory(dataDic["ranking_chara_story"] as IList);
                }
                // ランキングキャプションリスト
                if (dataDic.ContainsKey("ranking_story_caption") && dataDic["ranking_story_caption"] != null)
                {
                    rankingDao.SetStoryCaption(dataDic["ranking_story_caption"] as IList);
                }


            }
        }
        catch (Exception e)
        {
            Debug.LogError("ランキングデータ取得失敗");
            Debug.LogError(e.StackTrace);

        }

        // This is set even after a caught failure, so a failed load is not retried until Reset is
        // called.
        isDone = true;
    }


    /// <summary>
    /// ランキング表示フラグリセット
    /// </summary>
    public static void Reset()
    {
        isDone = false;
    }
}
