/*
 * Holds one entry of a cleared-challenge list, copying seven fields of a parsed JSON dictionary
 * into read-only properties in its constructor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class ClearChallengeListDto
{
	/// <summary>
	/// data must be non-null and hold every key, or construction throws; the text and clear_date
	/// fields must be strings or null for the direct casts to succeed.
	/// </summary>
	public ClearChallengeListDto(IDictionary<string, object> data)
	{
		this.MChallengeId = System.Convert.ToInt32(data["m_challenge_id"]);
		this.ChallengeName = (string)data["challenge_name"];
		this.ChallengeDetails = (string)data["challenge_details"];
		this.AddPoint = System.Convert.ToInt32(data["add_point"]);
		this.AddHeart = System.Convert.ToInt32(data["add_heart"]);
		this.ChallengeStatus = System.Convert.ToInt32(data["challenge_status"]);
		this.ClearDate = (string)data["clear_date"];
	}
	
	/// <summary>
	/// チャレンジID
	/// </summary>
	public int MChallengeId {get; private set; }
	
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
	/// 判定1：無効-未達成 2：無効-達成 3：有効-達成
	/// </summary>
	public int ChallengeStatus {get; private set; }
	
	/// <summary>
	/// 無効日
	/// </summary>
	public string ClearDate {get; private set; }
}
