/*
 * Holds one row of the recommended review list from the review search API; SearchCommentDao.Using
 * builds one per element. It carries the review and story fields of LatestReviewListDto without
 * the edit date, plus a review get type.
 */
using System.Collections.Generic;
using System;
public class RecommendReviewListDto {
	int     	storyReviewId;
	int     	gstoryId;
	string  	reviewTitle;
	string  	reviewComment;
	int 		likeCount;
	int			ratingNumber;
	string 		storyTitle;
	string		storyIconUrl;
	int			reviewGetType;
	
	public RecommendReviewListDto(IDictionary<string, object> data) {
		// A null dictionary leaves every field at its default. A missing key throws from the
		// indexer, and a non-string value in a string field throws on the cast. Numeric fields use
		// Convert.ToInt32, so a null value becomes 0.
		if (data != null) {
			this.storyReviewId = Convert.ToInt32 (data["u_story_review_id"]);
			this.gstoryId      = Convert.ToInt32 (data["m_gstory_id"]);
			this.reviewTitle   = (string) data["review_title"];
			this.reviewComment = (string) data["review_comment"];
			this.likeCount     = Convert.ToInt32 (data["like_count"]);
			this.ratingNumber  = Convert.ToInt32 (data["rating_number"]);
			this.storyTitle    = (string) data["story_title"];
			this.storyIconUrl  = (string) data["story_icon_url"];
			// The review get type is stored as an integer with no range check.
			this.reviewGetType = Convert.ToInt32 (data["review_get_type"]);
		}
	}
	
	public int StoryReviewId {
		get{ return storyReviewId; }
	}
	
	public int GstoryId {
		get{ return gstoryId; }
	}
	
	public string ReviewTitle {
		get{ return reviewTitle; }
	}
	
	public string ReviewComment {
		get{ return reviewComment; }
	}
	public int LikeCount {
		get{ return likeCount; }
	}
	
	public int RatingNumber {
		get{ return ratingNumber; }
	}
	
	public string StoryTitle {
		get{ return storyTitle; }
	}
	
	public string StoryIconUrl {
		get{ return storyIconUrl; }
	}
	
	public int ReviewGetType {
		get{ return reviewGetType; }
	}
}
