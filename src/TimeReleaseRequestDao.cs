/*
 * Asks the server to release the play limit of a chapter and keeps the reply in one static DTO.
 * Using puts the chapter id into the DTO's request, runs the request a step per frame, and parses
 * the reply into the DTO's Response. _Dto logs an error if it is read before that has completed.
 */
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class TimeReleaseRequestDao {
	/// <summary>
	/// 読み込み済みかどうか
	/// </summary>
	private static bool isDone = false;


	private static TimeReleaseRequestDto m_Dto;
	public static TimeReleaseRequestDto _Dto{
		get {
			init ();
			return m_Dto;
		}
	}

	private static void init(){
		if(!isDone){
			UnityEngine.Debug.LogError ("TimeReleaseRequestDaoへのアクセスはUsing後!!");
		}

		if (m_Dto == null) {
			m_Dto = new TimeReleaseRequestDto ();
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
		IEnumerator process = CommonWebRequest.Api ("/api/post_play_limit_release_api.php", sendDic, delegate(string response) {
			responseData = response;
		});

		while(process.MoveNext()){
			yield return null;
		}

		// An empty reply ends the coroutine without touching the response or setting isDone.
		if(string.IsNullOrEmpty(responseData)){
			yield break;
		}

		Dictionary<string,object> responseDataDic = MiniJson.Deserialize (responseData) as Dictionary<string,object>;
		m_Dto.m_Response.ToObj(responseDataDic);

		isDone = true;
	}
}
