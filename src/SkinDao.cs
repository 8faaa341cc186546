/*
 * Loads the skin list from the skin API as a coroutine and keeps it in a static list. Each entry
 * under the skin object becomes a SkinDto. When parsing does not complete, the coroutine runs the
 * error scene routine and then waits one second. SkinList calls init, which logs an error if the
 * list is read before a completed load but still returns a list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
using System.Linq;
using System;

/// <summary>
/// /api/get_skin_api.phpへのアクセスを行う
/// </summary>
public class SkinDao
{
    private static IList<SkinDto> skinList;

    public static IList<SkinDto> SkinList
    {
        get
        {
            // Never null, because init creates an empty list when none exists.
            init();
            return skinList;
        }
    }

    private static void init()
    {
        if (!isDone)
        {
            Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }

        if (skinList == null)
        {
            skinList = new List<SkinDto>();
        }
    }

    private static bool isDone = false;

    /// <summary>
    /// 通信
    /// </summary>
    public static IEnumerator Using()
    {
        // Every call resets the flag and reloads, so repeated calls request again.
        isDone = false;

        if (isDone) yield break;

        // Replaced at the start, so a failed load leaves an empty list rather than older skins.
        skinList = new List<SkinDto>();

        string responseData = string.Empty;

        IEnumerator process = CommonWebRequest.Api(
            "/api/get_skin_api.php", 
            null,
            (string response) => responseData = response);

        while (process.MoveNext()) yield return null;

        // An empty response ends here with isDone false but without the error scene.
        if (string.IsNullOrEmpty(responseData)) yield break;

        //レスポンスデータ
        IDictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        try
        {
            foreach (var pair in responseDataDic)
            {
                if (pair.Key == "skin" && pair.Value != null)
                {
                    IDictionary<string, object> miniStListPair = pair.Value as IDictionary<string, object>;
                    if (miniStListPair != null)
                    {
                        // Filled in the order the skin dictionary enumerates; each key is passed
                        // to SkinDto as its index.
                        skinList = new List<SkinDto>(miniStListPair.Count);
                        //ここからになる。
                        foreach (var pair2 in miniStListPair)
                        {
                            var skinData = pair2.Value as IDictionary<string, object>;
                            skinList.Add(new SkinDto(skinData, pair2.Key));
                        }
                    }
                }
            }
            
            // Set only when the loop finishes without an exception; a response without a skin key
            // still counts as success with an empty list.
            isDone = true;
        }
        catch (Exception e)
        {
            Debug.LogError("何かしらエラーしてます。");
            Debug.LogError(e.StackTrace);
        }

        // Any exception, including a missing key in one skin entry, leads here to the error scene
        // followed by a one-second wait.
        if (!isDone)
        {
            //エラーシーンへ遷移
            IEnumerator process1 = CommonSceneManager.ErrorScene();

            while (process1.MoveNext()) yield return null;

            yield return new WaitForSeconds(1);
        }
    }
}
