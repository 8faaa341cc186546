/*
 * Downloads the tutorial introduction image list with caller-supplied request parameters and
 * caches it in a static list. TutorialInfoList returns it, logging an error if read before Using
 * has finished.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class TutorialIntroDao
{
	private static bool isDone = false;	//ダウンロード終了フラグ
	
	private static IList<TutorialInfoListDto> tutorialInfoList;

	public TutorialIntroDao()
	{
	}

	//================================================================
	// 取扱作品紹介チュートリアル情報
	//================================================================
	public static IList<TutorialInfoListDto> TutorialInfoList {
		get {
			init();
			return tutorialInfoList;
		}
	}
	
	private static void init()
	{
		if (!isDone) {
			Debug.LogError("MasterDaoへのアクセスはUsing後!!");
		}
		if (tutorialInfoList == null) {
			tutorialInfoList = new List<TutorialInfoListDto>();
		}
	}
	
	//================================================================
	// APIダウンロードをしてクラスに格納
	//================================================================
	public static IEnumerator Using ( Dictionary<string, object> sendDic )
	{
		// Every call fetches again; the flag and list are cleared first, so reads during the
		// download see an empty list and log an error.
		isDone=false;
		tutorialInfoList = new List<TutorialInfoListDto>();
		string responseData = string.Empty;
		IEnumerator process = CommonWebRequest.Api ("/api/get_tutorial_introduction_api.php", sendDic, (string response) => {
			responseData = response;
		}, true);
		while (process.MoveNext ()) {
			yield return null;
		}
		
		// On an empty response the list stays empty and isDone stays false.
		if (string.IsNullOrEmpty (responseData)) 
		{
			yield break;
		}
		
		var responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		
		if(responseDataDic != null)
		{
			if (responseDataDic.ContainsKey("tutorial_info_list") && responseDataDic["tutorial_info_list"] != null)
			{
				var list = responseDataDic["tutorial_info_list"] as IList;
				
				tutorialInfoList = new List<TutorialInfoListDto>(list.Count);
                    
				foreach (IDictionary<string, object> stepData in list)
				{
					tutorialInfoList.Add(new TutorialInfoListDto(stepData));
				}
			}
		}
		// Reached even when tutorial_info_list is absent, leaving an empty list marked as done.
		isDone = true;
	}
}

public class TutorialInfoListDto
{
	// 画像URL
	public string ImgUrl {get;private set;}
	
	public TutorialInfoListDto(IDictionary<string, object> data)
	{
		// The file name is appended directly to MasterDao.SRC_DOMAIN; a missing item_file_name key
		// throws KeyNotFoundException.
		ImgUrl = MasterDao.SRC_DOMAIN + (string)data["item_file_name"];
	}
}
