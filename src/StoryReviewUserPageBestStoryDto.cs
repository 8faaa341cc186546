using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
using System;

/// <summary>
/// One entry in a profile's best-story ranking. Missing keys keep their defaults.
/// </summary>
public class StoryReviewUserPageBestStoryDto {
	#region [private :Variable ]
	// 書籍ID
	private int mGstoryId = 0;
	// ランク
	private int rank = 0;
	// 評価値
	private int ratingNumber = 0;
	// いいね！数
	private int reviewCount = 0;
	// レビュータイトル
	private string reviewTitle = string.Empty;
	// 本文
	private string comment = string.Empty;
	// ネタバレが含まれているか
	private int spoilFlag = 0;
	// プライバシー設定(0:公開設定, 1:限定公開設定)
	private int privateFlag = 0;
	// レビューの報告状態
	private int reportStatus = 0;
	#endregion
	/// <summary>
	/// Rating and review count are never read from the row, so they always stay 0.
	/// </summary>
	public StoryReviewUserPageBestStoryDto(IDictionary<string, object> data) {
		// 書籍ID m_gstory_id
		mGstoryId = data.ContainsKey("m_gstory_id") ? System.Convert.ToInt32(data["m_gstory_id"]) : mGstoryId;
		// ランクrank
		rank = data.ContainsKey("rank") ? System.Convert.ToInt32(data["rank"]) : rank;
		// レビュータイトル review_title
		reviewTitle = data.ContainsKey("review_title") ? (string)data["review_title"] : reviewTitle;
		// 本文 comment
		comment = data.ContainsKey("comment") ? (string)data["comment"] : comment;
		// ネタバレが含まれているか spoil_flag
		spoilFlag = data.ContainsKey("spoil_flag") ? System.Convert.ToInt32(data["spoil_flag"]) : spoilFlag;
		// プライバシー設定(0:公開設定, 1:限定公開設定)private_flag
		privateFlag = data.ContainsKey("private_flag") ? System.Convert.ToInt32(data["private_flag"]) : privateFlag;
		// レビューの報告状態report_status
		reportStatus = data.ContainsKey("report_status") ? System.Convert.ToInt32(data["report_status"]) : reportStatus;
	}

	/// <summary>
	/// 書籍ID
	/// </summary>
	public int MGstoryId {
		get { return mGstoryId; }
	}

	/// <summary>
	/// ランク
	/// </summary>
	public int Rank {
		get { return rank; }
	}

	/// <summary>
	/// 評価値
	/// </summary>
	public int RatingNumber {
		get { return ratingNumber; }
	}

	/// <summary>
	/// いいね！数
	/// </summary>
	public int ReviewCount {
		get { return reviewCount; }
	}

	/// <summary>
	///  レビュータイトル
	/// </summary>
	public string ReviewTitle {
		get { return reviewTitle; }
	}

	/// <summary>
	/// 本文
	/// </summary>
	public string Comment {
		get { return comment; }
	}

	/// <summary>
	/// ネタバレが含まれているか
	/// </summary>
	public int SpoilFlag {
		get { return spoilFlag; }
	}

	/// <summary>
	/// プライバシー設定(0:公開設定, 1:限定公開設定)
	/// </summary>
	public int PrivateFlag {
		get { return privateFlag; }
	}

	/// <summary>
	/// レビューの報告状態
	/// </summary>
	public int ReportStatus {
		get { return reportStatus; }
	}
}
