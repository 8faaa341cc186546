/*
 * Fetches one login bonus result from a caller-given API path and stores the reward details in
 * static fields behind read-only properties. Using steps the request one frame at a time, parses
 * the JSON, and when result is true copies the fields of the item object. next_border and
 * stop_position are copied only when present, so otherwise they keep values from an earlier call.
 * If parsing throws or result is false, the error scene coroutine runs, followed by a one-second
 * wait. An empty response ends the coroutine without changing any data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//VCoDeフレームワークメインインポート
using SolteDor;

/// <summary>
/// DAO：ログインボーナス
/// </summary>
public class LoginBonusDao
{

	// 取得完了したかのフラグ
	private static bool isDone = false;			// データ取得完了かどうか
	private static int itemId;					// 報酬アイテムID
	private static string name;					// 報酬アイテム名
	private static int type;					// アイテム種別
	private static int rank;					// ボーナス順位
	private static int point;					// 貢献ポイント
	private static string cheer;				// エール
	private static int next_border;				// 次報酬ボーダー
	private static int stop_position;			// 止まった位置

	// 報酬アイテムID
	public static int ItemId
	{
		get{ return itemId; }
	}
	// 報酬アイテム名
	public static string Name
	{
		get{ return name; }
	}
	// アイテム種別
	public static int Type
	{
		get{ return type; }
	}
	// ボーナス順位
	public static int Rank
	{
		get{ return rank; }
	}
	// 貢献ポイント
	public static int Point
	{
		get{ return point; }
	}
	// エール
	public static string Cheer
	{
		get{ return cheer; }
	}
	// 次報酬ボーダー
	public static int NextBorder
	{
		get{ return next_border; }
	}
	// 止まった位置
	public static int StopPosition
	{
		get{ return stop_position; }
	}

    /// <summary>
    /// 使用
    /// </summary>
	public static IEnumerator Using (string targetApi)
	{
		// データがあったためダウンロードしない
		isDone = false;
		if(isDone) yield break;

		// サーバからの受信データ
		string responseData = string.Empty;
		
		//--- Webサーバと通信開始 ---//
		IEnumerator process = CommonWebRequest.Api (targetApi, null, (response)=>{
			responseData = response;
		});
		while (process.MoveNext())
		{
			yield return null;
		}
		//--- Webサーバとの通信結果を受け取る ---//

		//【エラー処理】通信処理でエラーが起きていたらリターン
		if(string.IsNullOrEmpty(responseData))
		{
			yield break;
		}

		//受信データの解析
		bool result = false;			// 受信結果
		IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize (responseData) as Dictionary<string, object>;
		//各種データ受け取り
		try
		{
			// A missing key, a non-bool result or a missing item object throws inside this block.
			// The exception is caught below and leaves isDone false.
			result = (bool)responseDataDic["result"];						// 受信結果
			if(result)
			{
				IDictionary<string,object> dataDic		= responseDataDic["item"] as Dictionary<string, object>;

				itemId	= Convert.ToInt32(dataDic["m_login_bonus_item_id"]);	// 報酬アイテムID
				name	= (string)dataDic["name"];								// 報酬アイテム名
				type	= Convert.ToInt32(dataDic["bonus_type"]);				// アイテム種別
				rank	= Convert.ToInt32(dataDic["bonus_rank"]);				// ボーナス順位
				point	= Convert.ToInt32(dataDic["get_point"]);				// 貢献ポイント
				cheer	= (string)dataDic["cheer"];								// エール
				if(dataDic.ContainsKey("next_border"))
				{
					next_border	= Convert.ToInt32(dataDic["next_border"]);		// 次報酬ボーダー
				}
				if(dataDic.ContainsKey("stop_position"))
				{
					stop_position	= Convert.ToInt32(dataDic["stop_position"]);// 止まった位置
				}
			}
			isDone = true;
		}
		catch(Exception ex)
		{
			Debug.LogError("何かしらエラーしてます。");
			Debug.LogError(ex.StackTrace);
		}
		
		//【エラー処理】通信処理でエラーが起きていたらエラー画面へ遷移
		if(!isDone || !result)
		{
			// Reached when parsing threw or the server answered result false. Fields assigned
			// before an exception keep their new values.
			IEnumerator errorScene = CommonSceneManager.ErrorScene();
			while (errorScene.MoveNext())
			{
				yield return null;
			}
			yield return new WaitForSeconds(1);
		}
	}
}
