/*
 * Fetches the current roulette from the roulette API: its id, reward flag, wheel type, fever flag,
 * help URL and item list, each kept in a static field behind a getter. Using clears isDone and
 * requests again on every call. Reading ItemList before a successful Using logs an error but still
 * returns a list. When a non-empty reply cannot be read, the error scene is shown.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class RouletteDao {
	
	/// <summary>
	/// The list starts empty, and init recreates it if it is null.
	/// </summary>
	private static IList<RouletteDto> itemList = new List<RouletteDto>();
	
	public static IList<RouletteDto> ItemList {
		get{
			init();
			return itemList;
		}
	}
	
	private static int rouletteId;
	public static int RouletteId {
		get{
			return rouletteId;
		}
	}
	
	private static int rewardEnableFlag;
	public static int RewardEnableFlag {
		get{
			return rewardEnableFlag;
		}
	}
	
	private static int rouletteWheelType;
	public static int RouletteWheelType {
		get{
			return rouletteWheelType;
		}
	}
	
	private static int feverFlag;
	public static int FeverFlag {
		get{
			return feverFlag;
		}
	}
	
	private static string helpUrl;
	public static string HelpUrl {
		get{
			return helpUrl;
		}
	}

	static void init() {
		// This only logs an error; the read still goes ahead.
		if (!isDone)
			Debug.LogError("MasterDaoへのアクセスはUsing後!!");
		
		if (itemList == null) {
			itemList = new List<RouletteDto>();
		}
	}

    static bool isDone = false;
    static public IEnumerator Using() {
		// The flag is cleared first, so a failed request leaves init reporting the data as not
		// loaded.
		isDone = false;
		
		// サーバーから取得
		string responseData = string.Empty;
		IEnumerator process = CommonWebRequest.Api ("/api/get_roulette_api.php",
			                                   null,
			                                   delegate(string response) { responseData = response; });
		while (process.MoveNext ())
			yield return null;
		
		
		// responseがない場合、処理を戻す
		if (string.IsNullOrEmpty (responseData))
			yield break;
		
		
		// JSON解析（Deserialize）してIDictionary型に挿入
		IDictionary<string, object> responseDataDic = MiniJson.Deserialize (responseData) as IDictionary<string, object>;
		
		
		// データストア
		try {
			// A reply that is not a JSON object makes responseDataDic null. The foreach then
			// throws, and the general catch leads to the error scene.
			foreach(KeyValuePair<string, object> keyAndValue in responseDataDic) {
				// A key with a null value keeps its previous value, so fields from an earlier call
				// can persist.
				if (keyAndValue.Key == "m_roulette_id" && keyAndValue.Value != null) {
                    rouletteId = Convert.ToInt32(keyAndValue.Value);
				}
				if (keyAndValue.Key == "reward_enable_flag" && keyAndValue.Value != null) {
                    rewardEnableFlag = Convert.ToInt32(keyAndValue.Value);
				}
				if (keyAndValue.Key == "roulette_wheel_type" && keyAndValue.Value != null) {
                    rouletteWheelType = Convert.ToInt32(keyAndValue.Value);
				}
				if (keyAndValue.Key == "fever_flag" && keyAndValue.Value != null) {
                    feverFlag = Convert.ToInt32(keyAndValue.Value);
				}
				if (keyAndValue.Key == "help_url" && keyAndValue.Value != null) {
                    helpUrl = Convert.ToString(keyAndValue.Value);
				}
				// A null item_list resets to an empty list. An absent key keeps the previous list.
				if (keyAndValue.Key == "item_list") {
                    if (keyAndValue.Value != null) {
                        IList items = keyAndValue.Value as IList;
                        // If the value is not a list, items is null and Count throws into the
                        // catch below.
                        itemList = new List<RouletteDto>(items.Count);
                        foreach(IDictionary<string, object> itemDic in items){
                            itemList.Add( new RouletteDto( itemDic ) );
                        }
                    }
                    else {
                        itemList = new List<RouletteDto>();
                    }
				}
			}
			// This is reached only when the whole loop finishes without throwing.
			isDone = true;
		}
		catch(Exception e) {
			Debug.LogError( "何かしらエラーしてます。" );
			Debug.LogError( e.StackTrace );
		}
		
		
		// isDone falseならネットワークなどのエラー
		if (isDone == false) {
			IEnumerator errorProcess = CommonSceneManager.ErrorScene();
			while (errorProcess.MoveNext ())
				yield return null;
			yield return new WaitForSeconds (1);
		}
    }

    static public void Reset() {
		isDone = false;
	}
}
