/*
 * Caches My Page data from one API call in static fields. Using runs the request as a coroutine,
 * copies each present non-null field, builds the shared campaign list if it is still null, and
 * sets isDone; Reset clears isDone so the next Using fetches again. The date and count getters
 * call init, which only logs when they are read before Using has finished. The link image getters
 * prepend MasterDao.SRC_DOMAIN, so config data must be loaded first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class MyPageDao 
{
	/// <summary>
	/// Stays false when the response is empty, so a later Using retries the request.
	/// </summary>
	private static bool isDone = false;

	private static string mEnquateDate;
	private static string mNewsTopicsDate;
	private static int mEnquateCount;
	private static string mSubscriptionEndDate;
	
	//リンク
	private static string mLineLinkImg;
	private static string mSiteLinkImg;
	private static string mTwitterLinkImg;
	private static string mLineLinkUrl;
	private static string mSiteLinkUrl;
	private static string mTwitterLinkUrl;
	
	public static string EnquateDate
	{
		get
		{
			init();
			return mEnquateDate;
		}
	} 
	
	public static string NewsTopicsDate
	{
		get
		{
			init();
			return mNewsTopicsDate;
		}
	} 
	
	public static int EnquateCount
	{
		get
		{
			init();
			return mEnquateCount;
		}
	} 
	
	public static string SubscriptionEndDate
	{
		get
		{
			init();
			return mSubscriptionEndDate;
		}
	} 
	
	public static string LineLinkImg
	{
		get
		{
			return MasterDao.SRC_DOMAIN + mLineLinkImg;
		}
	} 
	
	public static string SiteLinkImg
	{
		get
		{
			return MasterDao.SRC_DOMAIN + mSiteLinkImg;
		}
	} 
	
	public static string TwitterLinkImg
	{
		get
		{
			return MasterDao.SRC_DOMAIN + mTwitterLinkImg;
		}
	} 
	
	public static string LineLinkUrl
	{
		get
		{
			return mLineLinkUrl;
		}
	} 
	
	public static string SiteLinkUrl
	{
		get
		{
			return mSiteLinkUrl;
		}
	} 
	
	public static string TwitterLinkUrl
	{
		get
		{
			return mTwitterLinkUrl;
		}
	} 
	
	/// <summary>
	/// Only logs an error; the getter still returns the current, possibly default, value.
	/// </summary>
	private static void init()
	{
		if(!isDone)
		{
			Debug.LogError("MyPageDaoへのアクセスはUsing後!!");
		}
	}

	public static IEnumerator Using()
	{
		if(isDone)
		{
			yield break;
		}
		string	responseData = string.Empty;
		var process = CommonWebRequest.Api("/api/get_mypage_api.php", null, response => responseData = response, true);
		while (process.MoveNext())
		{
			yield return null;
		}
		// An empty response leaves every field and isDone unchanged.
		if(string.IsNullOrEmpty(responseData))
		{
			yield break;
		}
		
		var responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		
		if(responseDataDic != null)
		{
			//マスター取得
			if(responseDataDic.ContainsKey("enquate_date") && responseDataDic["enquate_date"] != null)
			{
				mEnquateDate = (string)responseDataDic["enquate_date"];
			}
			if(responseDataDic.ContainsKey("news_topics_date") && responseDataDic["news_topics_date"] != null)
			{
				mNewsTopicsDate = (string)responseDataDic["news_topics_date"];
			}
			if(responseDataDic.ContainsKey("enquate_count") && responseDataDic["enquate_count"] != null)
			{
				mEnquateCount = System.Convert.ToInt32(responseDataDic["enquate_count"]);
			}
			if(responseDataDic.ContainsKey("subscription_end_date") && responseDataDic["subscription_end_date"] != null)
			{
				mSubscriptionEndDate = (string)responseDataDic["subscription_end_date"];
			}
			if(responseDataDic.ContainsKey("campaign_list") && responseDataDic["campaign_list"] != null)
			{
				IDictionary<string, object> data = responseDataDic["campaign_list"] as Dictionary<string, object>;
				IList<int> keyList = new List<int>();
				
				// Shared with MasterDao.Using; whichever call runs first fills the dictionary, and
				// later ones leave it as it is.
				if(CampaignTitleListDao.campaignDataDic == null)
				{
					CampaignTitleListDao.campaignDataDic = new Dictionary<int, IList<CampaignTitleListDto>>();
					
					foreach(var elem in data)
					{
						keyList.Add(int.Parse(elem.Key));
						var innerList = elem.Value as IList;
						var dtoList = new List<CampaignTitleListDto>(innerList.Count);
						foreach(IDictionary<string, object> elem2 in innerList)
						{
							dtoList.Add(new CampaignTitleListDto(elem2));
						}
						CampaignTitleListDao.campaignDataDic.Add(int.Parse(elem.Key),dtoList);
					}
				}
			}
			// link_list must contain all six keys; a missing one throws KeyNotFoundException out
			// of the coroutine.
			if(responseDataDic.ContainsKey("link_list") && responseDataDic["link_list"] != null)
			{
				IDictionary<string, object> data = responseDataDic["link_list"] as Dictionary<string, object>;
				mLineLinkImg = (string)data["line_link_image"];
				mSiteLinkImg = (string)data["site_link_image"];
				mTwitterLinkImg = (string)data["twitter_link_image"];
				mLineLinkUrl = (string)data["line_link_url"];
				mSiteLinkUrl = (string)data["site_link_url"];
				mTwitterLinkUrl = (string)data["twitter_link_url"];
			}
		}
		// Set even when the body did not parse into a dictionary, so no retry happens in that
		// case.
		isDone = true;
	}

	public static void Reset()
	{
		isDone = false;
	}
}
