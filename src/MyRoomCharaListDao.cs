/*
 * Loads the My Room character list from one API call and keeps it in static fields shared by every
 * caller. The Using coroutine must finish before CharaList is read; otherwise init only logs an
 * error and hands back an empty list. After a completed call, Using returns at once until Reset
 * clears the flag, so Reset followed by Using is the way to refetch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
using UnityEngine;

public class MyRoomCharaListDao
{
    #region Static Methods

    /// <summary>
    /// Set only at the end of Using and cleared only by Reset. Both the repeat check in Using and
    /// the warning in init read it.
    /// </summary>
    private static bool isDone = false;

    #endregion

    #region Static Fields
    private static IList<MyRoomCharaDto> charaList;
    private static Int32 myroomKeyCount;

    #endregion

    #region Constructors

    public MyRoomCharaListDao()
    {
    }

    #endregion

    #region Static Properties
    /// <summary>
    /// Never returns null: init supplies an empty list before any load. The same list instance
    /// stays until a successful load replaces it.
    /// </summary>
    public static IList<MyRoomCharaDto> CharaList
    {
        get
        {
            init();
            return charaList;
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

    /// <summary>
    /// Only logs when Using has not completed; it never blocks the read or starts a load.
    /// </summary>
    private static void init()
    {
        if (!isDone)
        {
            Debug.LogError("DaoへのアクセスはUsing後!!");
        }

        if (charaList == null)
        {
            charaList = new List<MyRoomCharaDto>();
        }
    }
    
    //API
    public static IEnumerator Using()
    {
        //取得済みの場合は返す
        if (MyRoomCharaListDao.isDone)
        {
            yield break;
        }
        
        string responseData = string.Empty;
        // This request sends no payload; the lambda captures the reply text for use after the
        // loop.
        IEnumerator process = CommonWebRequest.Api ("/api/myroom_chara_list_api.php", null, (response) =>
        {
            responseData = response;
        }, true);
        
        // Drives the request one step per frame. Whatever the inner enumerator yields is dropped
        // and replaced by null.
        while (process.MoveNext()) {
            yield return null;
        }
        
        //カラの場合は終わり
        if (string.IsNullOrEmpty(responseData))
        {
            // An empty reply leaves isDone false, so the next Using call requests again.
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
                if(responseDataDic.ContainsKey("chara_list") && responseDataDic["chara_list"] != null)
                {
                    // A value that is not a list leaves the previous list in place.
                    IList charaListApi = responseDataDic["chara_list"] as IList;
                    if (charaListApi != null)
                    {
                        charaList = new List<MyRoomCharaDto>(charaListApi.Count);

                        // Each element is cast to Dictionary. Any other element type throws
                        // InvalidCastException, which the catch below does not handle.
                        foreach (Dictionary<string, object> data in charaListApi)
                        {
                            charaList.Add(new MyRoomCharaDto(data));
                        }
                    }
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
        // Runs after a caught KeyNotFoundException too, so a failed parse still counts as done.
        // The list then keeps the entries added before the bad one.
        isDone = true;
    }

    /// <summary>
    /// Only the flag is cleared; the list and key count keep their values until the next load
    /// overwrites them.
    /// </summary>
    public static void Reset()
    {
        isDone = false;
    }
    #endregion Static Methods
}
