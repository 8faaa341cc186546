/*
 * Fetches a chapter's play-limit release info into one static DTO: whether it can be released, its
 * cost, its release time, and what follows it. Using sets the chapter id, runs the request frame
 * by frame and parses the reply. _Dto logs an error if it is read before that completes.
 */
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class TimeReleaseStoryInfoDao {
	/// <summary>
	/// 読み込み済みかどうか
	/// </summary>
	private static bool isDone = false;

	private static TimeReleaseStoryInfoDto m_Dto;
	public static TimeReleaseStoryInfoDto _Dto{
		get {
			init ();
			return m_Dto;
		}
	}

	private static void init(){
		if(!isDone){
			UnityEngine.Debug.LogError ("TimeRelaseStoryInfoDaoへのアクセスはUsing後!!");
		}

		if (m_Dto == null) {
			m_Dto = new TimeReleaseStoryInfoDto ();
		}
	}

	public static IEnumerator Using(int chapter_id){

		// 既に読み込みを行っていたら、実行しない
		isDone = false;
		if(isDone){
			yield break;
		}

		init();

		m_Dto.m_Send.chapter_id = chapter_id;

		Dictionary<string,object> sendDic = m_Dto.m_Send.ToDic();

		string responseData = string.Empty;
		IEnumerator process = CommonWebRequest.Api ("/api/get_play_limit_release_api.php", sendDic, delegate(string response) {
			responseData = response;
		});

		while(process.MoveNext()){
			yield return null;
		}

		// On an empty reply the DTO keeps its last parsed values and isDone stays false.
		if(string.IsNullOrEmpty(responseData)){
			yield break;
		}

		Dictionary<string,object> responseDataDic = MiniJson.Deserialize (responseData) as Dictionary<string,object>;
		m_Dto.m_Response.ToObj(responseDataDic);

		isDone = true;
	}



}
