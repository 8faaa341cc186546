/*
 * Fetches a bonus free-play count and heart number from the server and caches them in static
 * fields for any caller to read. Using runs as a coroutine and sets isDone after a non-empty
 * response, so later calls return at once until Reset clears the flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
using System;

public class MyRoomBonusChanceDao : MonoBehaviour
{
    private static int bonusFreePlayCount;
    public static int BonusFreePlayCount { get { return bonusFreePlayCount; } }

    private static int bonusHeartNumber;
    public static int BonusHeartNumber { get { return bonusHeartNumber; } }


    public static IEnumerator Using(int mGachaSeriesId)
    {
        if (isDone)
        {
            yield break;
        }

        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("m_gacha_series_id", mGachaSeriesId);
        string responseData = string.Empty;
        IEnumerator process = CommonWebRequest.Api("/api/myroom_bonus_chance_api.php", sendDic, (response) =>
        {
            responseData = response;
        }, true, null);
        // Steps the request coroutine by hand, yielding one frame per step, so responseData is
        // read only after the callback has run.
        while (process.MoveNext())
        {
            yield return null;
        }

        // An empty response leaves isDone false, so the next call sends the request again.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }
        else
        {
            IDictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

            try
            {
                // 正常データが存在していた場合
                if (responseDataDic != null)
                {
                    // An absent or null key keeps the previously cached value, which starts at 0.
                    if (responseDataDic.ContainsKey("bonus_free_play_count") && responseDataDic["bonus_free_play_count"] !=null)
                    {
                        MyRoomBonusChanceDao.bonusFreePlayCount = System.Convert.ToInt32(responseDataDic["bonus_free_play_count"]);
                    }
                    if (responseDataDic.ContainsKey("bonus_heart_number") && responseDataDic["bonus_heart_number"] != null)
                    {
                        MyRoomBonusChanceDao.bonusHeartNumber = System.Convert.ToInt32(responseDataDic["bonus_heart_number"]);
                    }
                }
                isDone = true;
            }
            // インターフェースが異なっているエラー
            catch (KeyNotFoundException e)
            {
                Debug.LogError("データ取得失敗（インターフェースが異なる）");
                Debug.LogError(e.StackTrace);
            }

        }
        // Also reached after a caught KeyNotFoundException, so a response that fails that way is
        // not requested again.
        isDone = true;
    }

    public static void Reset(){
		isDone = false;
	}

    public static bool isDone = false;
}
