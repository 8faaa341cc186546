/*
 * Shows a popup of up to three recommended stories. Show resets a stored clear count and starts a
 * coroutine. The coroutine reads a story id from session data and, if that story exists in master
 * data, posts its title and character ids to the recommend API. The JSON reply fills an id list
 * and a caption dictionary. With no ids the popup closes. Otherwise each story gets a clone of a
 * template button with lazily loaded images, and a tap opens a detail popup with that story's
 * caption.
 */
using SolteDor;

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RecommendPopupContainer : MonoBehaviour {

	/// <summary>
	/// Template button that is cloned once per shown story and hidden afterwards.
	/// </summary>
	private Transform thumbnailButtonBase;

	/// <summary>
	/// Filled only by Using from gstory_list, so it stays null when no request is sent or the
	/// response is empty.
	/// </summary>
	private IList<int> recommendGstoryList;

	/// <summary>
	/// Caption per story id; filled with Add, so a repeated id would throw.
	/// </summary>
	private IDictionary <int, string> recommendGstoryDic = new Dictionary <int, string>();
	
	private MTitleDto mTitleDto;
	private MGstoryDto mGstoryDto;

	private IList<int> freeGstoryList;
	
	public void Show()
	{
		// 志望の物語を登録したら、apiを投げるためゼロにする
		VCPermanentData.SetData ("STORY_CLEAR_COUNT", "0");

		gameObject.SetActive(true);
		StartCoroutine(StartTask());
	}

	// 1つもクリアしてからRecommendPopupを読んでるため、freeStoryリストは任意のもの。if文で回避すること。

	private IEnumerator StartTask()
	{
		freeGstoryList = new List<int>();

		
		// Defaults to 0 when the key is absent, and GetDto then decides whether any request is
		// sent.
		int gId = SessionData.Get<int>(SessionDataKey.RECOMMEND_GSTORY_ID,0);
		MGstoryDto dto = MasterDao.MGstoryDao.GetDto(gId);

		if (dto != null) 
		{
			int titleId = dto.TitleId;
			int charaId = dto.CharaId;
			var sendDic = new Dictionary<string, object>();
			sendDic.Add("title_id",titleId);
			sendDic.Add("chara_id",charaId);
			// Waits for the request so the list is set before the check below.
			yield return StartCoroutine(Using("/api/get_recommend_api.php" , sendDic));

		}


		// Covers both a missing master story, which sends no request, and an empty reply.
		if (recommendGstoryList == null || recommendGstoryList.Count == 0) 
		{
		gameObject.transform.gameObject.SetActive (false);
		CommonPopupManager.ClosePopup(); 
		yield break;
		}

		ShowPopup(recommendGstoryList);

	}




	private void ShowPopup(IList<int> list)
	{
		thumbnailButtonBase = transform.Find("Table/ThumbnailButtonBase");
		transform.Find("Message").GetComponent<UILabel>().text = Message.RecommendPopupMessage;
		CreateThumbnail(list);
	}

	private void CreateThumbnail(IList<int> list)
	{
		var maxGridCount = 3;

		var grid = transform.Find("Table").GetComponent<UIGrid>();
		int count = 0;
		foreach (int gstory in list) 
		{
			// Skipped ids do not increment count, so for ids [5, 9, 7, 8] with 9 missing, stories
			// 5, 7 and 8 are shown.
			if (maxGridCount <= count)
			{
				break;
			}
			
			// dbからgstoryを呼ぶ
			mGstoryDto = MasterDao.MGstoryDao.GetDto(gstory);
			if(mGstoryDto == null)
			{
				continue;
			}
			
			
			// mtitle名を取る
			mTitleDto = MasterDao.MTitleDao.GetDto(mGstoryDto.TitleId);
			if(mTitleDto == null)
			{
				continue;
			}
			
			//thumbnailButtonBaseの複製
			GameObject landscape = Instantiate(thumbnailButtonBase.gameObject) as GameObject;
			Transform button = landscape.transform;
			// The clone is parented beside the template so the UIGrid lays it out, and its scale
			// is reset to 1.
			button.parent = thumbnailButtonBase.parent;
			button.localScale = new Vector3(1f, 1f, 1f);
			
			
			//thumbnail画像 ＋ title画像 + STORY名 + frontSPの複製
			
			button.Find("ThumbnailTexture").gameObject.AddComponent<LazyLoadTexture>().SetUrl(mGstoryDto.ImgUrl, 
					                                                                          (texture) => {
				button.Find("ThumbnailTexture/Loading").gameObject.SetActive(false);
				button.Find("ThumbnailTexture").GetComponent<UITexture>().mainTexture = texture;
			}); 
			button.Find("TitleTexture").gameObject.AddComponent<LazyLoadTexture>().SetUrl(mTitleDto.ImgUrl, 
			                                                                          (texture) => {
				button.Find("TitleTexture").GetComponent<UITexture>().mainTexture = texture;
			});  
			button.Find("StoryLabel").GetComponent<UILabel>().text = mGstoryDto.Name;
			button.Find("StoryLabel").GetComponent<UILabel>().color = GetColor("#0E143AFF");

			if (freeGstoryList != null && !(freeGstoryList.Count == 0)) {
				
				Debug.Log (gstory.ToString());

				foreach (int gstoryId in freeGstoryList) {
					if ( gstory == gstoryId ){
					//背景
					button.Find("FreeSprite").gameObject.SetActive(true);
					
					//FREEテキスト
					button.Find("FreeSprite/Label").GetComponent<UILabel>().text = Message.AllFreeLabel;
					
					//色
					button.Find("FreeSprite").GetComponent<UISprite>().color = mTitleDto.BgColor4;
					button.Find("FreeSprite/Label").GetComponent<UILabel>().color = mTitleDto.TextColor2;
				}}
			}
			
			//ボタン設置をリセット
			button.gameObject.name = gstory.ToString();   
			// The method is bound by name, and parameter 0 carries this clone's story id into
			// OnTapThumbnail.
			EventDelegate eventDelegate = new EventDelegate(this, "OnTapThumbnail");
			eventDelegate.parameters[0].value = gstory;
			var eventTrigger = button.GetComponent<UIEventTrigger>();
			eventTrigger.onClick.Add(eventDelegate);
			
			count ++;
		}
		// Clones were copied while the template was active, so they stay visible; only the
		// template is hidden before the grid repositions.
		thumbnailButtonBase.gameObject.SetActive(false);
		grid.Reposition();
	}


	private void OnTapThumbnail(int gstory)
	{
		string recommendCaption = string.Empty;

		// A story without a caption falls back to an empty string.
		if (recommendGstoryDic.ContainsKey (gstory)) 
		{
			recommendCaption = recommendGstoryDic [gstory];
		}

		var recommendDeltilPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ReccomendDetailPopup"),null);
		recommendDeltilPopup.GetComponent<ReccomendDetailPopup> ().Show (gstory, recommendCaption);

	}

		public IEnumerator Using(string url, Dictionary<string, object> sendDic)
		{
			string responseData = string.Empty;
			// Steps the Api enumerator once per frame until it ends; the callback stores the
			// response text.
			IEnumerator process = CommonWebRequest.Api(url,sendDic, (response)=>{
				responseData =response;
			});
			while (process.MoveNext())
			{
				yield return null;
			}

			// Returning here leaves recommendGstoryList null, which makes StartTask close the
			// popup.
			if (string.IsNullOrEmpty(responseData) == true)
			{
				yield break;
			}

			var responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

			var list = responseDataDic["gstory_list"] as IList;

			var detailList = responseDataDic["reccomend_gstory_caption_list"] as Dictionary<string, object>;

			recommendGstoryList = new List<int>();

			foreach (var elem in list) {
				// Convert.ToInt32 accepts each element whether it was parsed as a number or a
				// digit string.
				recommendGstoryList.Add(System.Convert.ToInt32(elem));
			}
			// The caption map is optional, and its string keys are converted to int story ids.
			if (detailList != null) 
			{
				foreach (var elem in detailList) {
					recommendGstoryDic .Add (System.Convert.ToInt32(elem.Key), (string)elem.Value);
				}
			}
		}



	// colerに関するメソッド
	Color GetColor(string colorCode)
	{
		Color colorT;
		// The return value of TryParseHtmlString is not checked, so colorT is returned whether or
		// not parsing succeeded.
		ColorUtility.TryParseHtmlString(colorCode, out colorT);
		return colorT;
	}
	
}
