/*
 * Sends a key-use request to the character release API and keeps the returned use result and key
 * count in static fields. Using stops early while isDone is set, so each new request must be
 * preceded by Reset. Reset also zeroes UseResult, so a reply that omits "use_result" reads as 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
using UnityEngine;

/// <summary>
/// Static result of the key-use request; the key count keeps its previous contents when the reply
/// omits it, while Reset clears the result.
/// </summary>
public class MyRoomCharaReleaseDao
{
    #region Static Fields
    /// <summary>
    /// Public and writable, so code outside this class can also set or clear the repeat guard
    /// without going through Reset.
    /// </summary>
    public static bool isDone = false;
    private static Int32 useResult;
    private static Int32 myroomKeyCount;

    #endregion

    #region Constructors

    public MyRoomCharaReleaseDao()
    {
    }

    #endregion

    #region Static Properties
    public static Int32 UseResult
    {
        get
        {
            return useResult;
        }
    }

    public static Int32 MyroomKeyCount
    {
        get
        {
            return myroomKeyCount;
        }
    }

    #endregion

    #region Static Methods

    //API
    public static IEnumerator Using(Dictionary<string, object> sendDic = null)
    {
        //取得済みの場合は返す
        if (MyRoomCharaReleaseDao.isDone)
        {
            yield break;
        }
        
        string responseData = string.Empty;
        // Forwards the caller's payload, which stays null when Using is called with no argument.
        IEnumerator process = CommonWebRequest.Api ("/api/myroom_chara_release_api.php", sendDic, (response) =>
        {
            responseData = response;
        }, true);
        
        while (process.MoveNext()) {
            yield return null;
        }
        
        //カラの場合は終わり
        if (string.IsNullOrEmpty(responseData))
        {
            // On an empty reply isDone stays false, so UseResult keeps what Reset left and
            // MyroomKeyCount the previous request's value.
            yield break;
        }
        
        //デシリアライズ
        Dictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;;

        //Apiデータからマスタを生成
        try
        {
            if (responseDataDic != null)
            {
                //差分データがない場合に略式データが入ってくるのでそれ以外の場合のみ読み込む
                if(responseDataDic.ContainsKey("use_result") && responseDataDic["use_result"] != null)
                {
                    // Only replaced when the key is present and non-null. Example: Reset, then a
                    // reply {"myroom_key_count":2} gives UseResult 0 and MyroomKeyCount 2.
                    useResult = Convert.ToInt32(responseDataDic["use_result"]);
                }
                
                if(responseDataDic.ContainsKey("myroom_key_count") && responseDataDic["myroom_key_count"] != null)
                {
                    myroomKeyCount = Convert.ToInt32(responseDataDic["myroom_key_count"]);
                }
            }
            isDone = true;
        }
        catch(KeyNotFoundException e)
        {
            Debug.LogError("データ取得失敗（インターフェースが異なる）");
            Debug.LogError(e.StackTrace);
        }
        // Marks done even after a caught KeyNotFoundException, so a later Using is skipped until
        // Reset.
        isDone = true;
    }

    /// <summary>
    /// Zeroing useResult keeps an older result from being read as the answer to the next request.
    /// </summary>
    public static void Reset()
    {
        isDone = false;
        useResult = 0;
    }
    #endregion Static Methods
}
