/*
 * Sends the player's paid story choice to the server and keeps the parsed result in one shared
 * static DTO. Using fills the DTO's request from the story handler, its config and the current
 * sheet, runs the web request a step per frame, then parses the reply into the DTO.
 * _StorySelectPay should be read only after Using has finished with isDone set, or an error is
 * logged.
 */
using System.Collections;
using System.Collections.Generic;
using ScriptEngine;
using SolteDor;

public class StorySelectPayDao {
	private static bool isDone = false;
	private static StorySelectPayDto m_storySelectPay;

	public static StorySelectPayDto _StorySelectPay{
		get {
			init ();
			return m_storySelectPay;
		}
	}

	private static void init(){
		if(!isDone){
			UnityEngine.Debug.LogError ("StorySelectPayDaoへのアクセスはUsing後!!");
		}

		if (m_storySelectPay == null) {
			m_storySelectPay = new StorySelectPayDto ();
		}
	}

    public static IEnumerator Using(int choiced_select_index,int coupon_id) {
        // 既に読み込みを行っていたら、実行しない
		isDone = false;
		if(isDone){
			yield break;
		}

		init();

        // 有料選択肢データ取得
 		StoryHandler h = StoryHandler.Singleton();
        PersonalConfig pc = h.GetConfig() as PersonalConfig;

		// 送信データ作成
        m_storySelectPay.m_Send.scenario_id = pc.MScenarioId.ToString();
        m_storySelectPay.m_Send.gstory_id = pc.GstoryId;
        m_storySelectPay.m_Send.sheet_id = h.Player.CurrentSheetNumber;
        // The choice index is sent one-based, so index 0 goes out as 1 and index 2 as 3.
        m_storySelectPay.m_Send.choiced = choiced_select_index + 1;
        m_storySelectPay.m_Send.coupon_id = coupon_id;

		Dictionary<string,object> sendDic = m_storySelectPay.m_Send.ToDic();

		string responseData = string.Empty;
		IEnumerator process = CommonWebRequest.Api ("/api/story_choice_answer_api.php", sendDic, delegate(string response) {
			responseData = response;
		});

		// The request's enumerator is driven inside this coroutine, one step per frame, so
		// responseData is read only after that enumerator has run out.
		while(process.MoveNext()){
			yield return null;
		}

		// On an empty reply the coroutine ends with isDone still false, so later reads log an
		// error and see the previous response values.
		if(string.IsNullOrEmpty(responseData)){
			yield break;
		}

		Dictionary<string,object> responseDataDic = MiniJson.Deserialize (responseData) as Dictionary<string,object>;
		m_storySelectPay.m_Response.ToObj(responseDataDic);

		isDone = true;
	}
}
