/*
 * Fetches title recommendation data for an optional question id through CommonWebRequest.Api and
 * keeps the parsed result in static fields shared across all instances. Using runs the request as
 * a coroutine and builds a TitleRecommendInfoDao from title_recommend_info. It then marks itself
 * done, so repeated calls skip the request until Reset. TitleRecommendInfoDao holds the display
 * message and turns each entry of question_list into a QuestionListDto, whose next question id a
 * caller can pass to a later Using.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// タイトルレコメンド起動API用クラス
/// </summary>
public class TitleRecommendDao
{
	private static bool isDone = false;	//ダウンロード終了フラグ
	private static int questionId;
	
	//レコメンド情報
	public static TitleRecommendInfoDao titleRecommendInfoDao;

	/// <summary>
	/// 初期コンストラクタ
	/// </summary>
	public TitleRecommendDao()
	{
	}
	
	/// <summary>
	/// 質問ID変数
	/// </summary>
	public int QuestionId
	{
		// Returns the static value, so every instance reports the id passed to the most recent
		// Using that ran past the done check.
		get {return questionId;}
	}
	
	/// <summary>
	/// Using
	/// </summary>
	/// <returns></returns>
	public static IEnumerator Using (int questionId = 0)
	{
		//新規インスタンスを作成しても、既に作成したインスタンスのダウンロード終了フラグを見れるように
		if (isDone) {
			// A call with a different questionId is also skipped here, so Reset must come first to
			// load another question.
			yield break;
		}
		
		TitleRecommendDao.questionId = questionId;
		// 送信データ作成
		Dictionary<string, object> sendDic = new Dictionary<string, object>();

		// Zero leaves the id out of the request.
		if(questionId != 0)
		{
			sendDic.Add ("m_title_recommend_question_id", questionId);
		}
		
		//レコメンド情報取得
		string responseData = string.Empty;
		IEnumerator process = CommonWebRequest.Api ("/api/get_title_recommend_api.php",sendDic, (string response) => {
			responseData = response;
		}, true);
		while (process.MoveNext ()) {
			yield return null;
		}
		
		if (string.IsNullOrEmpty (responseData)) 
		{
			yield break;
		}
		
		var responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		try 
		{
			if(responseDataDic !=null && responseDataDic.ContainsKey("title_recommend_info") && responseDataDic["title_recommend_info"] != null) 
			{
				// If title_recommend_info is missing, the previous info object is kept, yet isDone
				// is still set.
				titleRecommendInfoDao = new TitleRecommendInfoDao(responseDataDic["title_recommend_info"] as IDictionary<string, object>) ;
			}
			isDone = true;
		}
		catch(KeyNotFoundException ex)
		{
			// A key missing from a question entry throws from QuestionListDto; it is logged and
			// isDone stays false, so the next Using retries. Other exceptions are not caught here.
			Debug.LogError(ex.StackTrace);
		}
	}
		
	/// <summary>
	/// レコメンド情報をリフレッシュしたいときに呼ぶメソッド
	/// </summary>
	public static void Reset()
	{
		isDone = false;
	}
	
	/// <summary>
	/// レコメンド起動情報
	/// </summary>
	public static TitleRecommendInfoDao TitleRecommendInfoDao
	{
		get {return titleRecommendInfoDao;}
	}
}

/// <summary>
/// TitleRecommendInfo用Dao
/// </summary>
public class TitleRecommendInfoDao
{
	// 定型文
	private string displayMessage;
	// 質問情報リスト
	private IList<QuestionListDto> mQuestionList;
	
	/// <summary>
	/// TitleRecommendInfo用クラス
	/// </summary>
	/// <param name="data">Data.</param>
	public TitleRecommendInfoDao(IDictionary<string, object> data)
	{
		if(data != null)
		{
			if (data.ContainsKey("display_message") && data["display_message"] != null)
			{
				displayMessage = Convert.ToString(data["display_message"]);
			}

			if (data.ContainsKey("question_list") && data["question_list"] != null)
			{
				var questionList = data["question_list"] as IList;
				
				mQuestionList = new List<QuestionListDto>(questionList.Count);
                    
				// The foreach casts each element to IDictionary, so a non-dictionary entry throws
				// InvalidCastException.
				foreach (IDictionary<string, object> stepData in questionList)
				{
					mQuestionList.Add(new QuestionListDto(stepData));
				}
			}
		}
	}
	
	//==================
	// 定型文
	//==================
	public string DisplayMessage
	{
		get {return displayMessage;}
	}
	
	//==================
	// 質問情報リスト
	//==================
	public IList<QuestionListDto> QuestionList
	{
		get {return mQuestionList;}
	}
	
	/// <summary>
	///  質問情報リスト用内部DTO
	/// </summary>
	public class QuestionListDto
	{
		private string answerImageName;
		private int nextQuestionId;
		private int titleId;
		private string titleCaption;
		
		//初期化
		public QuestionListDto(IDictionary<string, object> data)
		{
			//回答選択後に表示する画像名
			this.answerImageName = Convert.ToString(data["answer_image_name"]);
			//回答選択後の遷移先質問ID
			this.nextQuestionId = Convert.ToInt32(data["next_m_title_recommend_question_id"]);
			//おすすめ作品のタイトルID
			this.titleId = Convert.ToInt32(data["title_id"]);
			//おすすめの理由を説明したコメント
			this.titleCaption = Convert.ToString(data["title_caption"]);
		}
		
		public string AnswerImageName
		{
			get {return answerImageName;}
		}
		
		public int NextQuestionId
		{
			get {return nextQuestionId;}
		}
		
		public int TitleId
		{
			get {return titleId;}
		}
		
		public string TitleCaption
		{
			get {return titleCaption;}
		}
	}
}
