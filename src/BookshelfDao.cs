/*
 * Holds the user's bookshelf data from one web API call in static dictionaries keyed by story id,
 * each mapping to a string from the response, plus two strings for the empty-save-folder image and
 * help URL. Using clears every field, runs the request as a coroutine and fills the dictionaries
 * section by section from the JSON reply. The dictionary properties go through init, so they
 * return empty dictionaries rather than null before Using has run. Because the fields are static,
 * every caller shares the same data, and the next Using call replaces it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BookshelfDao
{
	// ------------------------------------------
	// フィールド
	// ------------------------------------------

	// 購入した本
	private static IDictionary<int, string> purchaseTitleDic;

	// 保存した本
	private static IDictionary<int, string> favoriteStoryReleaseDateDic;
	/// <summary>
	/// Together with the field above, this holds a second string per saved story, keyed by the same
	/// story id.
	/// </summary>
	private static IDictionary<int, string> favoriteStoryGetDateDic;

	// 空色文庫
	private static IDictionary<int, string> campaignTitleDic;

	// 「続きを読む」
	private static IDictionary<int, string> readingStoryDic;

	// 「読みかけ確認」
	private static IDictionary<int, string> bookmarkTitleDic;

	// 新刊情報取得
	private static IDictionary<int, string> newStoryDic;

	// 保存フォルダが空の時に表示する画像
	private static string favoriteNoImageFileName;
	
	// 保存フォルダのヘルプURL
	private static string favoriteHelpUrl;

	// 本のキャプション
	private static IDictionary<int, string> captionList;






	// ------------------------------------------
	// プロパティ
	// ------------------------------------------
	
	// 購入した本タイトル
	public static IDictionary<int, string> PurchaseTitleDic
	{
		// init only creates dictionaries that are still null, so this getter never discards data
		// loaded by Using.
		get { init(); return purchaseTitleDic; }
	}

	// 保存した本リリース日
	public static IDictionary<int, string> FavoriteStoryReleaseDateDic
	{
		get { init(); return favoriteStoryReleaseDateDic; }
	}

	// 保存した本追加日
	public static IDictionary<int, string> FavoriteStoryGetDateDic
	{
		get { init(); return favoriteStoryGetDateDic; }
	}

	// 空色文庫
	public static IDictionary<int, string> CampaignTitleDic
	{
		get { init(); return campaignTitleDic; }
	}

	// 「続きを読む」
	public static IDictionary<int, string> ReadingStoryDic
	{
		get { init(); return readingStoryDic; }
	}
	
	// 「読みかけ確認」
	public static IDictionary<int, string> BookmarkTitleDic
	{
		get { init(); return bookmarkTitleDic; }
	}

	// 新刊情報取得
	public static IDictionary<int, string> NewStoryDic
	{
		get{ init(); return newStoryDic; }
	}
	
	// 本のキャプション
	public static IDictionary<int, string> CaptionList
	{
		get{ init(); return captionList; }
	}

	// 本のキャプション取得
	public static string GetStoryCaption(int storyId)
	{
		// Reads the field directly without calling init, so captionList must already exist,
		// created by Using or by any dictionary getter. A story id with no caption gives null.
		if(captionList.ContainsKey(storyId)){
			return captionList[storyId];
		}
		else{
			return null;
		}
	}

	// 保存フォルダが空の時に表示する画像
	public static string FavoriteNoImageFileName
	{
		// Null until Using has run once. After that it is string.Empty unless the response
		// supplied a value.
		get { return favoriteNoImageFileName; }
	}

	// 保存フォルダのヘルプURL
	public static string FavoriteHelpUrl
	{
		get { return favoriteHelpUrl; }
	}

	// 各Dictionaryを初期化
	private static void init()
	{
		// Each field is created independently, and any field that already holds a dictionary is
		// left as it is.
		if (purchaseTitleDic == null)
		{
			purchaseTitleDic = new Dictionary<int, string>();
		}
				
		if (favoriteStoryReleaseDateDic == null)
		{
			favoriteStoryReleaseDateDic = new Dictionary<int, string>();
		}

		if (favoriteStoryGetDateDic == null)
		{
			favoriteStoryGetDateDic = new Dictionary<int, string>();
		}

		if (campaignTitleDic == null)
		{
			campaignTitleDic = new Dictionary<int, string>();
		}

		if (readingStoryDic == null)
		{
			readingStoryDic = new Dictionary<int, string>();
		}

		if (bookmarkTitleDic == null)
		{
			bookmarkTitleDic = new Dictionary<int, string>();
		}
		
		if (newStoryDic == null)
		{
			newStoryDic = new Dictionary<int, string>();
		}
		
		if (captionList == null)
		{
			captionList = new Dictionary<int, string>();
		}

	}




	// ------------------------------------------
	// メソッド
	// ------------------------------------------
	
	// 本棚から本情報を取得する
	public static IEnumerator Using(Dictionary<string, object> sendDic)
	{
		// シーンがまたがって、本人以外からの通信が走るまえに、変数は初期化しておく
		purchaseTitleDic = new Dictionary<int, string>();
		// Resetting before the request means readers see empty collections rather than the
		// previous data while the reply is pending. An empty reply leaves everything empty.
		favoriteStoryReleaseDateDic = new Dictionary<int, string>();
		favoriteStoryGetDateDic = new Dictionary<int, string>();
		campaignTitleDic = new Dictionary<int, string>();
		readingStoryDic = new Dictionary<int, string>();
		bookmarkTitleDic = new Dictionary<int, string>();
		newStoryDic = new Dictionary<int, string>();
		favoriteNoImageFileName = string.Empty;
		favoriteHelpUrl = string.Empty;
		captionList = new Dictionary<int, string>();

		//---ここからWebAPIとの通信-----------------------------
		string responseData = string.Empty;
		// The callback captures the raw text, and the loop below steps the request one frame at a
		// time so parsing starts only after it completes.
		IEnumerator process = CommonWebRequest.Api("/api/bookshelf_api.php", sendDic, (string response)=>{
			//データをセットしておく
			responseData = response;
		}, true, null);
		while (process.MoveNext()) {
			yield return null;
		}
		//---ここまで-------------------------------------------
		
		if (string.IsNullOrEmpty(responseData)) yield break;

		// 受け取ったパラメータをデシリアライズ
		IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

		if (responseDataDic != null)
		{
			// Each section is a JSON object whose keys are story ids as strings. A missing or null
			// section leaves its dictionary empty.
			if (responseDataDic.ContainsKey("bookshelf_purchase") && responseDataDic["bookshelf_purchase"] != null)
			{
				IDictionary<string, object> purchaseDic = responseDataDic["bookshelf_purchase"] as Dictionary<string, object>;
				foreach (KeyValuePair<string, object> pair in purchaseDic)
				{
					// Convert.ToInt32 turns "12" into 12. Two keys that convert to the same int,
					// such as "7" and "07", make Add throw.
					purchaseTitleDic.Add(Convert.ToInt32(pair.Key), (string)pair.Value);
				}
			}

			if (responseDataDic.ContainsKey("bookshelf_favorite_release_date") && responseDataDic["bookshelf_favorite_release_date"] != null)
			{
				IDictionary<string, object> favoriteReleaseDateDic = responseDataDic["bookshelf_favorite_release_date"] as Dictionary<string, object>;
				foreach (KeyValuePair<string, object> pair in favoriteReleaseDateDic)
				{
					favoriteStoryReleaseDateDic.Add(Convert.ToInt32(pair.Key), (string)pair.Value);
				}
			}
			
			if (responseDataDic.ContainsKey("bookshelf_favorite_get_date") && responseDataDic["bookshelf_favorite_get_date"] != null)
			{
				IDictionary<string, object> favoriteGetDateDic = responseDataDic["bookshelf_favorite_get_date"] as Dictionary<string, object>;
				foreach (KeyValuePair<string, object> pair in favoriteGetDateDic)
				{
					favoriteStoryGetDateDic.Add(Convert.ToInt32(pair.Key), (string)pair.Value);
				}
			}

			if (responseDataDic.ContainsKey("bookshelf_campaign") && responseDataDic["bookshelf_campaign"] != null)
			{
				IDictionary<string, object> campaignDic = responseDataDic["bookshelf_campaign"] as Dictionary<string, object>;
				foreach (KeyValuePair<string, object> pair in campaignDic)
				{
					campaignTitleDic.Add(Convert.ToInt32(pair.Key), (string)pair.Value);
				}
			}
			
			if (responseDataDic.ContainsKey("bookshelf_reading") && responseDataDic["bookshelf_reading"] != null)
			{
				IDictionary<string, object> readingDic = responseDataDic["bookshelf_reading"] as Dictionary<string, object>;
				foreach (KeyValuePair<string, object> pair in readingDic)
				{
					readingStoryDic.Add(Convert.ToInt32(pair.Key), (string)pair.Value);
				}
			}
			
			if (responseDataDic.ContainsKey("bookshelf_bookmark") && responseDataDic["bookshelf_bookmark"] != null)
			{
				IDictionary<string, object> bookmarkDic = responseDataDic["bookshelf_bookmark"] as Dictionary<string, object>;
				foreach (KeyValuePair<string, object> pair in bookmarkDic)
				{
					bookmarkTitleDic.Add(Convert.ToInt32(pair.Key), (string)pair.Value);
				}
			}
			
			if (responseDataDic.ContainsKey("bookshelf_new_story") && responseDataDic["bookshelf_new_story"] != null)
			{
				// This local shadows the static field of the same name, which is why the loop
				// below qualifies the field with the class name.
				IDictionary<string, object> newStoryDic = responseDataDic["bookshelf_new_story"] as Dictionary<string, object>;
				foreach (KeyValuePair<string, object> pair in newStoryDic)
				{
					BookshelfDao.newStoryDic.Add(Convert.ToInt32(pair.Key), (string)pair.Value);
				}
			}

			if (responseDataDic.ContainsKey("favorite_no_image_file_name") && responseDataDic["favorite_no_image_file_name"] != null)
			{
				// Convert.ToString accepts any JSON scalar, so a number here becomes its text
				// form.
				BookshelfDao.favoriteNoImageFileName = Convert.ToString(responseDataDic["favorite_no_image_file_name"]);
			}

			if (responseDataDic.ContainsKey("favorite_help_url") && responseDataDic["favorite_help_url"] != null)
			{
				BookshelfDao.favoriteHelpUrl = Convert.ToString(responseDataDic["favorite_help_url"]);
			}
			
			// Captions are keyed by the same int story id that GetStoryCaption looks up.
			if (responseDataDic.ContainsKey("bookshelf_caption_list") && responseDataDic["bookshelf_caption_list"] != null)
			{
				IDictionary<string, object> captionDic = responseDataDic["bookshelf_caption_list"] as Dictionary<string, object>;
				foreach (KeyValuePair<string, object> pair in captionDic)
				{
					BookshelfDao.captionList.Add(Convert.ToInt32(pair.Key), (string)pair.Value);
				}
			}
		}
				
	}
}
