/*
 * Keeps a static map from campaign title IDs to title strings, filled from a server API by the
 * Using coroutine. Using replaces the map, posts the loto_flag parameter, steps the web request
 * one frame at a time, then parses the JSON and copies each entry of the campaign_title object
 * into the map with its key converted to int. An empty response shows an error popup whose OK
 * button closes it and moves to the error scene. The CampaignTitleDic getter creates an empty map
 * if none exists yet, so it does not return null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// キャンペーンタイトルマスタ　DAO
/// </summary>
public class CampaignTitleDao
{
    // シングルトン
    private static IDictionary<int,string> campaignTitleDic;

    /// <summary>
    /// キャンペーンタイトルマスタ　
    /// </summary>
    public static IDictionary<int,string> CampaignTitleDic
    {
        get
        {
            init();
            return campaignTitleDic;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    static void init()
    {
        if (campaignTitleDic == null)
        {
            //ここできるのはおかしい
            campaignTitleDic = new Dictionary<int,string>();
        }
    }
    
    /// <summary>
    /// 使用
    /// </summary>
    public static IEnumerator Using(bool lotoFlag)
    {
        // A new map replaces the old one rather than clearing it, so anyone still holding the
        // previous reference keeps its old contents.
        campaignTitleDic = new Dictionary<int,string>();		// リストの初期化

        // サーバへのリクエスト送信パラメータ
        Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add ("loto_flag", lotoFlag);
		// Api取得処理
        // サーバからの受信データ
        string responseData = string.Empty;
        //--- Webサーバと通信開始 ---//
        IEnumerator process = CommonWebRequest.Api("/api/get_campaign_title_api.php", param, (response)=>{
            responseData = response;
        });
        // The request enumerator is stepped by hand, yielding null after each step, so the
        // caller's coroutine waits a frame per step; responseData is set only when the callback
        // runs inside one of these steps.
        while (process.MoveNext())
        {
            yield return null;
        }
        //--- Webサーバとの通信結果を受け取る ---//
		//【エラー処理】通信処理でエラーが起きていたらポップアップ表示してリターン
        if (String.IsNullOrEmpty(responseData))
        {
			Debug.LogError("通信処理のレスポンスデータが取れていないためエラー");
			ShowErrorPopup(Message.DataError);
			yield break;
		}
		//受信データの解析
        IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        //List取得、campaignTitleDicに代入
        foreach(KeyValuePair<string, object> dp01 in responseDataDic)
        {
            if (dp01.Key == "campaign_title")
            {
                if (dp01.Value != null)
                {
                    IDictionary<string, object> obj = dp01.Value as Dictionary<string, object>;
                    foreach (KeyValuePair<string, object> dp02 in obj)
                    {
                        // Keys arrive as strings, so "12" becomes 12; two keys that convert to the
                        // same number, such as "12" and "012", make Add throw.
                        campaignTitleDic.Add(Convert.ToInt32(dp02.Key), (string)dp02.Value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// エラーポップアップ
    /// </summary>
    /// <param name="message"></param>
    static void ShowErrorPopup(string message)
    {
        MessagePopup.Format format = new MessagePopup.Format ();
        format.SetButton (Message.OK, () => {
            CommonPopupManager.ClosePopup ();
            // エラー画面の生成
            var missionSceneController = new CampaignSceneController ();
            missionSceneController.MoveErrorScene ();
        }
        );
        CommonPopupManager.ShowSmallPopupMessage (message, null, 40, format);
    }

}
