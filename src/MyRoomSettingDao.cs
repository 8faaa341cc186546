/*
 * Sends a my-room change to a caller-given URL and keeps the integer setting_result from the
 * reply. Using must finish before SettingResult is read; otherwise init logs an error and the
 * property still returns the previous or default value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/** 
 * @class MyRoomSettingDao
 * @brief マイルーム変更アクセス静的クラス
 */
public class MyRoomSettingDao
{
    //! 変更結果
    static private int settingResult;
    //! 変更結果取得済みフラグ
    static private bool isDone = false;

    static public int SettingResult { get { init(); return settingResult; } }

    /*
     * 概要　初期化確認
     * 引数　なし
     */
    static private void init()
    {
        if (!isDone)
        {
            Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }
    }

    /*
     * 概要　マイルーム変更を送信し結果を取得
     * 引数　url, sendDic
     */
    static public IEnumerator Using(string url, Dictionary<string, object> sendDic)
    {
        string responseData = string.Empty;
        IEnumerator process = CommonWebRequest.Api(
				url,
                sendDic,
                response =>
                {
                    responseData = response;
                });

        while (process.MoveNext())
        {
            yield return null;
        }

        // An empty reply leaves settingResult and isDone unchanged.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        // setting_result is read by indexer, so a reply without it throws KeyNotFoundException
        // before isDone is set.
        settingResult = Convert.ToInt32(responseDataDic["setting_result"]);

        isDone = true;
    }
}
