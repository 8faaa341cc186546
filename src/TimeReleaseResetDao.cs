/*
 * Posts the caller's map to the play-limit reset endpoint and keeps the reply's reset_flag as an
 * int in a static field. ResetResult logs an error when read before a Using call has finished, and
 * it keeps the previous value if the last reply was empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class TimeReleaseResetDao {
	/// <summary>
	/// 読み込み済みかどうか
	/// </summary>
	private static bool isDone = false;

	private static int resetResult;
	public static int ResetResult
	{
		get { 
			init();
			return resetResult; 
		}
	}

	private static void init(){
		if(!isDone){
			UnityEngine.Debug.LogError ("TimeReleaseClearDaoへのアクセスはUsing後!!");
		}
	}

	public static IEnumerator Using(Dictionary<string,object> sendDic){

		// 既に読み込みを行っていたら、実行しない
		isDone = false;
		if(isDone){
			yield break;
		}

		string responseData = string.Empty;
		IEnumerator process = CommonWebRequest.Api ("/api/post_play_limit_reset_api.php", sendDic, delegate(string response) {
			responseData = response;
		});

		while(process.MoveNext()){
			yield return null;
		}

		if(string.IsNullOrEmpty(responseData)){
			yield break;
		}

		IDictionary<string,object> responseDataDic = MiniJson.Deserialize (responseData) as IDictionary<string,object>;
		// reset_flag is read without a key check, so the reply must be a JSON object that contains
		// it.
		resetResult = Convert.ToInt32(responseDataDic["reset_flag"]);

		isDone = true;
	}



}
