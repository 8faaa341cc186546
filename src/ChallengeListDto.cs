/*
 * Wraps one challenge entry from a parsed JSON reply: its ID, name, details, point and heart
 * rewards, start and limit strings, clear counts and an optional transition target. Every value is
 * read in the constructor and exposed through read-only properties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class ChallengeListDto
{
	public TransitionInfoDto transitionInfo{ get; private set; }
	
	/// <summary>
	/// data must be non-null and contain every key read here, including transition_info even when
	/// its value is null, or the indexer throws KeyNotFoundException.
	/// </summary>
	public ChallengeListDto(IDictionary<string, object> data)
	{
		this.ChallengeId = System.Convert.ToInt32(data["m_challenge_id"]);
		this.ChallengeName = (string)data["challenge_name"];
		this.ChallengeDetails = (string)data["challenge_details"];
		this.AddPoint = System.Convert.ToInt32(data["add_point"]);
		this.AddHeart = System.Convert.ToInt32(data["add_heart"]);
		this.StartDate = (string)data["start_date"];
		this.LimitTime = (string)data["limit_time"];
		//2019/05/14
		this.MaxClearCount = System.Convert.ToInt32(data["max_clear_count"]);
		this.NowClearCount = System.Convert.ToInt32(data["now_clear_count"]);
		//遷移先情報取得(情報が存在する場合)
		//V4.13
		if(data["transition_info"] != null){
			// transitionInfo stays null when the reply gives null, so readers must check it before
			// use.
			this.transitionInfo = new TransitionInfoDto(data["transition_info"] as IDictionary<string, object>);
		}
	}

	/// <summary>
	/// チャレンジID
	/// </summary>
	public int ChallengeId {get; private set; }

	/// <summary>
	/// チャレンジ名称
	/// </summary>
	public string ChallengeName {get; private set; }

	/// <summary>
	/// チャレンジ詳細（説明）
	/// </summary>
	public string ChallengeDetails {get; private set; }

	/// <summary>
	/// 加算ポイント
	/// </summary>
	public int AddPoint {get; private set; }

	/// <summary>
	/// 加算ハート
	/// </summary>
	public int AddHeart {get; private set; }

	/// <summary>
	/// 有効期限日
	/// </summary>
	public string StartDate {get; private set; }

	/// <summary>
	/// 〇ヶ月以内達成可能を設定
	/// </summary>
	public string LimitTime {get; private set;}

	/// <summary>
	/// 最大クリア（達成）回数
	/// </summary>
	public int MaxClearCount{get; private set;}

	/// <summary>
	/// 現在のクリア回数
	/// </summary>
	public int NowClearCount{get; private set;}
}
