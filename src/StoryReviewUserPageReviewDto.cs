using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
using System;

/// <summary>
/// One review on a profile page, used for both the review list and the liked list. Missing keys
/// keep the defaults, but a key present with a null value still reaches Convert or the cast.
/// </summary>
public class StoryReviewUserPageReviewDto {

	#region [private :Variable ]

	// レビューID
	private int uStoryReviewId = 0;
	// 書籍ID
	private int mGstoryId = 0;
	// 評価値
	private int ratingNumber = 0;
	// いいね！数
	private int likeCount = 0;
	// レビュータイトル
	private string reviewTitle = string.Empty;
	// 本文
	private string comment = string.Empty;
	// レビュー更新日
	private string editDate = string.Empty;
	// 「いいね！」しているか
	private int likeFlag = 0;
	// ネタバレが含まれているか
	private int spoilFlag = 0;
	// プライバシー設定(0:公開設定, 1:限定公開設定)
	private int privateFlag = 0;
	// レビューの報告状態
	private int reportStatus = 0;
	// ニックネーム
	private string nickname = string.Empty;

	#endregion
	public StoryReviewUserPageReviewDto(IDictionary<string, object> data) {
		// レビューID u_story_review_id
		uStoryReviewId = data.ContainsKey("u_story_review_id") ? System.Convert.ToInt32(data["u_story_review_id"]) : uStoryReviewId;
		// 書籍ID m_gstory_id
		mGstoryId = data.ContainsKey("m_gstory_id") ? System.Convert.ToInt32(data["m_gstory_id"]) : mGstoryId;
		// 評価値 rating_number
		ratingNumber = data.ContainsKey("rating_number") ? System.Convert.ToInt32(data["rating_number"]) : ratingNumber;
		// いいね！数 like_count
		likeCount = data.ContainsKey("like_count") ? System.Convert.ToInt32(data["like_count"]) : likeCount;
		// レビュータイトル review_title
		reviewTitle = data.ContainsKey("review_title") ? (string)data["review_title"] : reviewTitle;
		// 本文 comment
		comment = data.ContainsKey("comment") ? (string)data["comment"] : comment;
		// レビュー更新日 edit_date
		editDate = data.ContainsKey("edit_date") ? (string)data["edit_date"] : editDate;
		// 「いいね！」しているか like_flag
		likeFlag = data.ContainsKey("like_flag") ? System.Convert.ToInt32(data["like_flag"]) : likeFlag;
		// ネタバレが含まれているか spoil_flag
		spoilFlag = data.ContainsKey("spoil_flag") ? System.Convert.ToInt32(data["spoil_flag"]) : spoilFlag;
		// プライバシー設定(0:公開設定, 1:限定公開設定)private_flag
		privateFlag = data.ContainsKey("private_flag") ? System.Convert.ToInt32(data["private_flag"]) : privateFlag;
		// レビューの報告状態report_status
		reportStatus = data.ContainsKey("report_status") ? System.Convert.ToInt32(data["report_status"]) : reportStatus;
		// ニックネームnickname
		nickname = data.ContainsKey("nickname") ? (string)data["nickname"] : nickname;
	}

	/// <summary>
	/// レビューID
	/// </summary>
	public int UStoryReviewId {
		get { return uStoryReviewId; }
	}

	/// <summary>
	/// 書籍ID
	/// </summary>
	public int MGstoryId {
		get { return mGstoryId; }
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
	public int LikeCount {
		get { return likeCount; }
		// Negative values are ignored, so a local decrement from zero stays at zero.
		set { if(0 <= value) likeCount = value; }
	}

	/// <summary>
	///  レビュータイトル
	/// </summary>
	public string ReviewTitle {
		get { return reviewTitle; }
	}

	/// <summary>
	/// 	本文
	/// </summary>
	public string Comment {
		get { return comment; }
	}

	/// <summary>
	/// レビュー更新日
	/// </summary>
	public string EditDate {
		get { return editDate; }
	}

	/// <summary>
	/// 「いいね！」しているか
	/// </summary>
	public int LikeFlag {
		get { return likeFlag; }
		// Writable so a like can be toggled locally without reloading the profile.
		set { likeFlag = value; }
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

	/// <summary>
	/// ニックネームnickname
	/// </summary>
	public string Nickname {
		get { return nickname; }
	}
}
