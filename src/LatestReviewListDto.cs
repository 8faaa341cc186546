/*
 * Holds one row of the latest review list returned by the review search API, with nine read-only
 * properties. SearchCommentDao.Using builds one for each element of that list.
 */
using System.Collections.Generic;
using System;
public class LatestReviewListDto {
	int     	storyReviewId;
	int     	gstoryId;
	string  	reviewTitle;
	string  	reviewComment;
	string  	editDate;
	int 		likeCount;
	int			ratingNumber;
	string 		storyTitle;
	string		storyIconUrl;
	
	public LatestReviewListDto(IDictionary<string, object> data) {
		// With a null dictionary every field keeps its default. Numeric fields go through
		// Convert.ToInt32, so a null value gives 0 and a numeric string is parsed. String fields
		// are cast directly, and a non-string value throws InvalidCastException.
		if (data != null) {
			this.storyReviewId = Convert.ToInt32 (data["u_story_review_id"]);
			this.gstoryId      = Convert.ToInt32 (data["m_gstory_id"]);
			this.reviewTitle   = (string) data["review_title"];
			this.reviewComment = (string) data["review_comment"];
			// The edit date is kept as the raw string; no date parsing happens here.
			this.editDate      = (string) data["edit_date"];
			this.likeCount     = Convert.ToInt32 (data["like_count"]);
			this.ratingNumber  = Convert.ToInt32 (data["rating_number"]);
			this.storyTitle    = (string) data["story_title"];
			this.storyIconUrl  = (string) data["story_icon_url"];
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
	public string EditDate {
		get{ return editDate; }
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
}
