/*
 * Requests a roulette result and keeps it in static fields: the won item's name, rank, stop
 * position and added points and hearts, the point and heart balances before the play, and the last
 * play date. Using has no done flag and overwrites fields on every call. Sections missing from the
 * reply leave the previous values in place. An empty reply returns without touching any field, and
 * errors are only logged, with no error scene.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using SolteDor;

public class RouletterResultDao {
    private static string name;
    public static string Name {
        get { return name; }
    }
    
    private static int rank;
    public static int Rank {
        get { return rank; }
    }
    
    private static int stopPosition;
    public static int StopPosition {
        get { return stopPosition; }
    }
    /// <summary>
    /// The values from get_item_info keep whatever was last set until a reply that contains that
    /// section arrives.
    /// </summary>
    private static int point = 0;
    public static int Point{
        get{return point;}
    }
    
    private static int heart = 0;
    public static int Heart{
        get{return heart;}
    }
    
    private static int beforePoint = 0;
    public static int BeforePoint{
        get{return beforePoint;}
    }
    
    private static int beforeFreePoint = 0;
    public static int BeforeFreePoint{
        get{return beforeFreePoint;}
    }
    
    private static int beforechargePoint = 0;
    public static int BeforechargePoint{
        get{return beforechargePoint;}
    }
    
    private static int beforeHeart = 0;
    public static int BeforeHeart{
        get{return beforeHeart;}
    }
    
    private static int beforeFreeHeart = 0;
    public static int BeforeFreeHeart{
        get{return beforeFreeHeart;}
    }
    
    private static int beforeChargeHeart = 0;
    public static int BeforeChargeHeart{
        get{return beforeChargeHeart;}
    }
    
    private static string playDate;
    public static string PlayDate{
		get{return playDate;}
	}
    
    public static IEnumerator Using(Dictionary<string,object> sendDic) {
		// サーバーから取得
		string responseData = string.Empty;
		
		IEnumerator process = CommonWebRequest.Api ("/api/get_roulette_result_api.php",
		                                   sendDic,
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
			if (responseDataDic != null) {
				if (responseDataDic.ContainsKey("get_item_info")     && responseDataDic["get_item_info"] != null) {
					IDictionary<string, object> itemResponse = responseDataDic["get_item_info"] as IDictionary<string, object>;

                    // The loop body reads fixed keys and never uses the current pair, so it writes
                    // the same values once per key in the section. A section with five keys
                    // assigns five times, and an empty section assigns nothing.
                    foreach(KeyValuePair<string, object> keyAndValue in itemResponse) {
                        // A missing key throws partway through. Fields already written in this
                        // section stay updated and later ones stay unchanged, and the catch logs
                        // the error.
                        name = (string)itemResponse["name"];
                        rank = Convert.ToInt32(itemResponse["bonus_rank"]);
                        stopPosition = Convert.ToInt32(itemResponse["stop_position"]);
					    point = Convert.ToInt32(itemResponse["add_point"]);
                        heart = Convert.ToInt32(itemResponse["add_heart"]);
                    }
				}
			    if (responseDataDic.ContainsKey("before_status") && responseDataDic["before_status"] != null) {
                    // If before_status is not a dictionary, heartResponse is null and the first
                    // read throws into the catch.
                    IDictionary<string, object> heartResponse = responseDataDic["before_status"] as IDictionary<string, object>;
                    // The balances are a total plus free and charge parts, for both points and
                    // hearts. They are copied as given, with no check that the parts add up.
                    beforePoint = Convert.ToInt32(heartResponse["before_point"]);
                    beforeFreePoint =  Convert.ToInt32(heartResponse["before_free_point"]);
                    beforechargePoint =  Convert.ToInt32(heartResponse["before_charge_point"]);
                    beforeHeart =  Convert.ToInt32(heartResponse["before_heart"]);
                    beforeFreeHeart = Convert.ToInt32(heartResponse["before_free_heart"]);
                    beforeChargeHeart =  Convert.ToInt32(heartResponse["before_charge_heart"]);
                }
                if (responseDataDic.ContainsKey("last_play_date") && responseDataDic["last_play_date"] != null) {
                    // The last play date is kept as the raw string, with no date parsing.
                    playDate = Convert.ToString(responseDataDic["last_play_date"]);
                }
			}
		}
		catch(Exception e) {
	        Debug.LogError("何かしらエラーしてます。");
	        Debug.LogError(e.StackTrace);
		}
    }
}
