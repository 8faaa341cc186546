/*
 * Wraps one bookshelf entry read from a deserialized JSON object as a read-only story id with its
 * get date and release date strings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BookshelfDto
{
	// ------------------------------------------
	// フィールド
	// ------------------------------------------
	
	// ストーリーID
    private int storyId;
    
	// 入手日時
    private string getDate;
    
	// 発売日時
    private string storyReleaseDate;



	// ------------------------------------------
	// コンストラクタ
	// ------------------------------------------
	
	// コンストラクタ
    public BookshelfDto (IDictionary<string, object> data) {
    	// A null dictionary leaves the id at 0 and both dates null. Otherwise all three keys must
    	// be present and both dates must be strings or null, or the read throws.
    	if (data != null)
		{
			storyId               = System.Convert.ToInt32(data["story_id"]);
	        getDate               = (string) data["get_date"];
	        storyReleaseDate      = (string) data["story_release_date"];
		}
    }
    
    
    
	// ------------------------------------------
	// プロパティ
	// ------------------------------------------
	
	// ストーリーＩＤ
	public int StoryId
	{
		get { return this.storyId; }
	}

	// 入手日時
	public string GetDate
	{
		get { return this.getDate; }
	}

	// ストーリーリリース日時
	public string StoryReleaseDate
	{
		get { return this.storyReleaseDate; }
	}
	
}
