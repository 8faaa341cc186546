using System.Collections;
using System.Collections.Generic;
using SolteDor;
using System;
using UnityEngine;

/// <summary>
/// One review row from the story review list. Every key below must exist in the row or the
/// constructor throws; a null row leaves all defaults.
/// </summary>
public class StoryReviewListDto {

	#region [private :Variable ]
	// イメージID
	private int imageId = 0;
	// ニックネーム
	private string nickname = string.Empty;
	// レビューID
	private int reviewId = 0;
	// 「いいね！」しているか
	private int likeFlag = 0;
	// 「不適切報告」しているか
	private int reportFlag = 0;
	// 「いいね！」数
	private int likeCount = 0;
	// ネタバレが含まれているか
	private int spoilFlag = 0;
	// レビューの報告状態
	private int reportStatus = 0;
	// 物語の評価
	private int ratingNumber = 0;
	// 編集日時
	private string editDate = string.Empty;
	// レビューの題名
	private string reviewTitle = string.Empty;
	// コメント
	private string comment = string.Empty;
	// プライバシー設定(0:公開設定, 1:限定公開設定)
	private int profilePrivateFlag = 0;
	// ライターピックアップを選出されているか(0:通常, 1:ピックアップ)
	private int pickUpFlag = 0;
	#endregion

	#region [public :MethodName - Super]
	public StoryReviewListDto (IDictionary<string, object> data) {
		if(data != null) {
				// イメージID m_profile_image_id
			imageId = Convert.ToInt32(data["image_id"]);
				// ニックネーム nickname
			nickname = (string)data["nickname"];
				// レビューID u_review_id
			reviewId = Convert.ToInt32(data["u_review_id"]);
				// 「いいね！」しているか
			likeFlag = Convert.ToInt32(data["like_flag"]);
				// 「不適切報告」しているか
			reportFlag = Convert.ToInt32(data["report_flag"]);
				// 「いいね！」数 total_like_count
			likeCount = Convert.ToInt32(data["total_like_count"]);
				// ネタバレが含まれているか
			spoilFlag = Convert.ToInt32(data["spoil_flag"]);
				// レビューの報告状態
			reportStatus = Convert.ToInt32(data["report_status"]);
				// 物語の評価 rating_number
			ratingNumber = Convert.ToInt32(data["rating_number"]);
				// 編集日時 edit_date
			editDate = (string)data["edit_date"];
				// レビューの題名 review_title
			reviewTitle = (string)data["review_title"];
				// コメント comment
			comment = (string)data["comment"];
				// プライバシー設定(0:公開設定, 1:限定公開設定)
			profilePrivateFlag = Convert.ToInt32(data["profile_private_flag"]);
				// ライターピックアップを選出されているか(0:通常, 1:ピックアップ)
			pickUpFlag = Convert.ToInt32(data["pickup_flag"]);
		}
	}

	/// <summary>
	/// イメージID
	/// </summary>
	public int ImageId {
		get { return imageId; }
	}

	/// <summary>
	/// ニックネーム
	/// </summary>
	public string Nickname {
		get { return nickname; }
	}

	/// <summary>
	/// レビューID
	/// </summary>
	public int ReviewId {
		get { return reviewId; }
	}

	/// <summary>
	/// 「いいね！」しているか
	/// </summary>
	public int LikeFlag {
		get { return likeFlag; }
		// Writable so the screen can update the like state locally without reloading.
		set { likeFlag = value; }
	}

	/// <summary>
	///  「不適切報告」しているか
	/// </summary>
	public int ReportFlag {
		get { return reportFlag; }
	}

	/// <summary>
	/// 「いいね！」数
	/// </summary>
	public int LikeCount {
		get { return likeCount; }
		// Negative values are ignored, so a local decrement from zero stays at zero.
		set { if(0 <= value) likeCount = value; }
	}

	/// <summary>
	/// ネタバレが含まれているか
	/// </summary>
	public int SpoilFlag {
		get { return spoilFlag; }
	}

	/// <summary>
	/// レビューの報告状態
	/// </summary>
	public int ReportStatus {
		get { return reportStatus; }
	}

	/// <summary>
	/// 物語の評価
	/// </summary>
	public int RatingNumber {
		get { return ratingNumber; }
	}

	/// <summary>
	/// 編集日時
	/// </summary>
	public string EditDate {
		get { return editDate; }
	}

	/// <summary>
	/// レビューの題名
	/// </summary>
	public string ReviewTitle {
		get { return reviewTitle; }
	}

	/// <summary>
	/// コメント
	/// </summary>
	public string Comment {
		get { return comment; }
	}

	/// <summary>
	///  プライバシー設定(0:公開設定, 1:限定公開設定)
	/// </summary>
	public int ProfilePrivateFlag {
		get { return profilePrivateFlag; }
	}

	/// <summary>
	/// ライターピックアップを選出されているか(0:通常, 1:ピックアップ)
	/// </summary>
	public int PickUpFlag {
		get { return pickUpFlag; }
	}
	#endregion
}
