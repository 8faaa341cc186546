/*
 * Prepares and launches a chat or comic story. StartTask posts the chosen story ids from
 * SessionData to the script API, stores the returned ids, score and play mode, and then starts the
 * scene. DownloadMaterials fetches the story's resource group with a progress bar and prunes stale
 * resource folders. It then hands off to DownloadScript, which caches the script file and opens
 * the name-input popup, a restart prompt or the play scene. Each later step reads session values
 * written by GetScriptTask, so that call has to finish first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
using static SolteDor.VCDownloadUtility;
using System.IO;

public class ChatStoryDownloadController : MonoBehaviour {

	[SerializeField]
	private UITexture progressBar;
	[SerializeField]
	private GameObject background;
	private UILabel progressLabel;
	private string progress;
	/// <summary>
	/// Set by the download progress callback once the handler reports a result other than
	/// Downloading; DownloadMaterials keeps looping until then.
	/// </summary>
	private bool isDlFinish = false;
	private bool isStoryDlError = false;
	/// <summary>
	/// Gate for OnTapBackground; it stays false until DownloadScript computes it after the script
	/// file is in place.
	/// </summary>
	private bool isTap = false;
	private float downloadedCount = 0;
	private float downloadRequestCount = 0;
	public MTitleDto titleDto;
	public MGstoryDto gstoryDto;
	public UIRoot root;

	#region PlaySetting
	ScriptEngine.PlaySetting.E_PlayMode _playMode = ScriptEngine.PlaySetting.E_PlayMode.normal;
	#endregion


	void Awake ()
	{
		progressBar.fillAmount = 0;
		progressLabel = GameObject.Find( "ProgressLabel" ).GetComponent<UILabel>();
		progressLabel.text = string.Empty;
		CommonSceneManager.AwakeScene();
	}

	void Start () 
	{
		background.SetActive(false);
		StartCoroutine(StartTask());
	}
	
	void Update () {
	
	}

	IEnumerator StartTask()
	{
		Dictionary<string,object> sendDic = new Dictionary<string, object>();
		sendDic.Add( "scenario_id",SessionData.Get<int>(SessionDataKey.STORY_SCENARIO_ID));
		sendDic.Add( "gstory_id",SessionData.Get<int>(SessionDataKey.STORY_GSTORY_ID));
		sendDic.Add ("title_id", SessionData.Get<int>(SessionDataKey.STORY_TITLE_ID));
		sendDic.Add ("chapter_id", SessionData.Get<int>(SessionDataKey.STORY_CHAPTER_ID));
		// Must finish before DownloadMaterials, which reads the TITLE_ID and GSTORY_ID this call
		// writes.
		yield return StartCoroutine (GetScriptTask (sendDic));
		yield return StartCoroutine(CommonSceneManager.StartScene());
		background.SetActive(true);
		yield return StartCoroutine (DownloadMaterials ());
	}

	public IEnumerator GetScriptTask(Dictionary<string,object> sendDic)
	{
		string responseData = string.Empty;
		// The request is stepped by hand with MoveNext, one frame per step, so anything the inner
		// iterator yields is discarded rather than waited on by Unity.
		System.Collections.IEnumerator process = CommonWebRequest.Api ("/api/get_script_api.php", sendDic, (string response) => {
			responseData = response;
		});
		while(process.MoveNext()) yield return null;
		// An empty response stops here with session data untouched; StartTask still goes on to the
		// downloads with whatever ids were already stored.
		if(string.IsNullOrEmpty(responseData)) yield break;
		SessionData.ScenarioSessionDataClear();
		IDictionary<string,object> responseDataDic = MiniJson.Deserialize (responseData) as Dictionary<string,object>;
		SessionData.Set<int>(SessionDataKey.GSTORY_ID, System.Convert.ToInt32 (responseDataDic[ "gstory_id" ]));
		SessionData.Set<int>(SessionDataKey.TITLE_ID, System.Convert.ToInt32( responseDataDic[ "title_id" ] ));
		SessionData.Set<int>(SessionDataKey.SCRIPT_ID, System.Convert.ToInt32( responseDataDic[ "script_id" ]));
		SessionData.Set<int>(SessionDataKey.SCENARIO_ID, System.Convert.ToInt32( responseDataDic[ "scenario_id" ]));
		SessionData.Set<int>(SessionDataKey.SCORE, responseDataDic[ "score" ] == null ? int.MinValue : System.Convert.ToInt32(responseDataDic[ "score" ]));
		SessionData.Set<int>(SessionDataKey.BRANCH_SCORE, System.Convert.ToInt32( responseDataDic[ "branch_score" ]));
		_playMode = ChatStoryDownloadController.Parse2Session (responseDataDic);
	}

	/// <summary>
	/// Response keys are the lower-cased SessionDataKey names, e.g. CHAPTER_NO is looked up as
	/// chapter_no. Missing keys fall back to -1, an empty title name and normal mode, so every one
	/// of these three values is written either way.
	/// </summary>
	public static ScriptEngine.PlaySetting.E_PlayMode Parse2Session(IDictionary<string,object> responseDataDic)
	{
		var key = SessionDataKey.CHAPTER_NO.ToString().ToLower();
		if(responseDataDic.ContainsKey(key))
			SessionData.Set<int>(SessionDataKey.CHAPTER_NO, System.Convert.ToInt32(responseDataDic[key]));
		else
			SessionData.Set<int>(SessionDataKey.CHAPTER_NO, -1);

		var keyTitleName = SessionDataKey.TITLE_NAME.ToString().ToLower();
		if( responseDataDic.ContainsKey(keyTitleName) )
			SessionData.Set<string>( SessionDataKey.TITLE_NAME,System.Convert.ToString( responseDataDic[keyTitleName] ) );
		else
			SessionData.Set<string>(SessionDataKey.TITLE_NAME, string.Empty );

		var playmode = ScriptEngine.PlaySetting.E_PlayMode.normal;
		var keyPlayModeName = SessionDataKey.PLAY_MODE.ToString().ToLower();
		if( responseDataDic.ContainsKey(keyPlayModeName) ){
			int retInt = 1;
			// When the text is not an integer, TryParse sets retInt to 0, so the mode becomes enum
			// value 0; a number such as 7 passes through Enum.ToObject even if no member has that
			// value.
			int.TryParse(System.Convert.ToString(responseDataDic[keyPlayModeName]),out retInt);
			playmode = (ScriptEngine.PlaySetting.E_PlayMode)System.Enum.ToObject(typeof(ScriptEngine.PlaySetting.E_PlayMode),retInt);
			SessionData.Set<ScriptEngine.PlaySetting.E_PlayMode>( SessionDataKey.PLAY_MODE,playmode );
		}else
			SessionData.Set<ScriptEngine.PlaySetting.E_PlayMode>( SessionDataKey.PLAY_MODE, ScriptEngine.PlaySetting.E_PlayMode.normal );
		return playmode;
	}

	public static void ClearNovelModeSession()
	{
		SessionData.Delete( SessionDataKey.PLAY_MODE );
	}

	public IEnumerator DownloadMaterials()
	{
		titleDto = MasterDao.MTitleDao.GetDto (SessionData.Get<int> (SessionDataKey.TITLE_ID));
		gstoryDto = MasterDao.MGstoryDao.GetDto (SessionData.Get<int> (SessionDataKey.GSTORY_ID));

		//各イベントストーリーに紐付いているDLC_GROUP_DATAのIDをリストに追加
		List<int> DownloadGroupList = new List<int> ();
		// A group id of 0 means the story has no resource group, and the handler then gets an
		// empty list.
		if (gstoryDto.DlGroupId != 0)
		{
			DownloadGroupList.Add(gstoryDto.DlGroupId);
		}

		//DLCフォルダ確認部分も含めて、一任のハンドラに渡す
		VCDownloadApiHandler dlcHandler = new VCDownloadApiHandler (DownloadGroupList);
		// ConnectStartAsync is started again on each pass until the callback has set isDlFinish.
		while (!isDlFinish) {
			yield return StartCoroutine(dlcHandler.ConnectStartAsync(delegate(VCDownloadApiHandler.ProgressInfo info)
			                                                         {
				// The handler's count is offset by one before display: with 2 of 4 done the bar
				// shows 3/4 = 0.75 and the label reads 75/100%.
				downloadedCount = info.downloadedCount + 1;
				downloadRequestCount = info.downloadRequestCount;
				progressBar.fillAmount = downloadedCount/downloadRequestCount;
				if(info.downloadRequestCount > 0){
					progress = Mathf.FloorToInt((info.downloadedCount + 1) * 100 / info.downloadRequestCount).ToString();
				}else{
					progress = "100";
				}
				progressLabel.text = string.Format("{0}/100%", progress);
				if( info.result != VCDownloadApiHandler.Result.Downloading ){
					isDlFinish = true;
				}
			}));
		}

		if (isDlFinish) 
		{
			//最終アクセス日を書き換えて、直近で使ったタイトルデータは残るようにする
			if (Directory.Exists (VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int> (SessionDataKey.TITLE_ID) + "/"))
			{
				// Done before the scan below, so the current title's folder is judged by today's
				// date.
				Directory.SetLastAccessTime (VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int> (SessionDataKey.TITLE_ID) + "/", System.DateTime.Now);
			}

			//各DLCディレクトリに対して最終アクセス日に応じて削除対象のグループリストにアイテムを追加していく
			string[] folders = Directory.GetDirectories (VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT);
			List<int> DeleteGroupList = new List<int> ();
			bool deleteFrag = false;
			foreach (var folder in folders) 
			{
				// The folder's last access date is passed as a yyyyMMdd string together with the
				// keep-days setting, and FileUtility.IsDeleteCheck decides whether it is stale.
				if (FileUtility.IsDeleteCheck (Directory.GetLastAccessTime(folder).ToString ("yyyyMMdd"), MasterDao.MCacheStoryResourceKeepDays))
				{
					deleteFrag = true;
					//DLCディレクトリパスを分解し、その末尾がグループ番号
					var splitFolder = folder.Split ('/');
					if (splitFolder.Length > 0) 
					{
						// Convert.ToInt32 throws FormatException if the folder name is not
						// numeric. The same number is also looked up as a title id below, so one
						// stale folder can add its own id plus every group of that title;
						// duplicates are kept.
						DeleteGroupList.Add (System.Convert.ToInt32 (splitFolder [splitFolder.Length - 1]));
						//タイトルディレクトリの場合、そのタイトルが持つ他のグループ番号を取得し、削除リストに追加します
						var gstoryDtoList = MasterDao.MGstoryDao.GetDtoListTitle (System.Convert.ToInt32 (splitFolder [splitFolder.Length - 1]));
						foreach(var gstoryListDto in gstoryDtoList)
						{
							//リストに追加
							if (gstoryListDto.DlGroupId != 0)
							{
								DeleteGroupList.Add (gstoryListDto.DlGroupId);
							}
						}
					}
				}
			}

			//削除リストが空で無ければ
			if (deleteFrag) 
			{
				VCDownloadApiHandler deleteHandler = new VCDownloadApiHandler (DeleteGroupList);
				yield return StartCoroutine (deleteHandler.DeleteStartAsync ());
			}
			//リソースのDLが終わったらスクリプトのDLへ
			StartCoroutine (DownloadScript ());
		}
	}
	
	public IEnumerator DownloadScript()
	{
		MTitleDto titleDto = MasterDao.MTitleDao.GetDto (SessionData.Get<int> (SessionDataKey.TITLE_ID));
		int ScriptId = SessionData.Get<int> (SessionDataKey.SCRIPT_ID);
		int GstoryId = SessionData.Get<int> (SessionDataKey.GSTORY_ID);
		// With GstoryId 5 and ScriptId 9 the file is contents/{domain}/gstory/5/scripts/9.bytes on
		// the source domain, saved as Story/{title}/5/9.bytes under persistent data; an existing
		// file skips the download.
		string dlUrl = string.Format ("{0}contents/{1}/gstory/{2}/scripts/{3}.bytes", MasterDao.SRC_DOMAIN, titleDto.DomainName,GstoryId,ScriptId);
		string savePath = string.Format ("{0}/Story/{1}/{2}/{3}.bytes", VCPlugin.GetPersistentDataPath (), SessionData.Get<int>( SessionDataKey.TITLE_ID ), GstoryId, ScriptId);
		if (!FileUtility.IsFile (savePath)) {
			System.Collections.IEnumerator process = CommonWebRequest.Download (dlUrl, savePath, (bool result) =>{
				// On failure the error flag suppresses the routing below, and the scene stored
				// under SCENE_NAME is loaded, or HomeScene if none is stored.
				if(!result)
				{
					isStoryDlError = true;
					StartCoroutine(CommonSceneManager.LoadScene (SessionData.Get<SceneName> (SessionDataKey.SCENE_NAME,SceneName.HomeScene)));
				}
			});
			while(process.MoveNext()) yield return null;
		}
		// This enables OnTapBackground only when the reader would be loaded directly below.
		isTap = !isStoryDlError && UserDao.FirstName != string.Empty
			&& VCPermanentData.GetData ("CHAT_STORY_SCENARIO_ID") != SessionData.Get<int>(SessionDataKey.SCENARIO_ID).ToString ();

		yield return new WaitForSeconds (0.5f);
		if(!isStoryDlError)
		{
			int tempscenarioId = 0;
			if (VCPermanentData.GetData ("CHAT_STORY_SCENARIO_ID") != string.Empty) {
				tempscenarioId = int.Parse (VCPermanentData.GetData ("CHAT_STORY_SCENARIO_ID"));
			}
			if(UserDao.FirstName == string.Empty | UserDao.FirstName == string.Empty)
			{
				CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/NameInputPopup"),null);
			}
			else if(tempscenarioId == SessionData.Get<int>(SessionDataKey.SCENARIO_ID))
			{
				// Same scenario as the stored one, so the player is asked whether to restart. Yes
				// and No only set CHAT_STORY_RESTART_FLAG, and the callback given to the popup
				// loads the chat-mode scene regardless of COMIC_STORY_FLAG.
				var format = new MessagePopup.Format();
				format.SetButton(Message.Yes, () => {
					CommonPopupManager.ClosePopup();
					SessionData.Set<bool>(SessionDataKey.CHAT_STORY_RESTART_FLAG,true);
				}, Message.No, () => {
					CommonPopupManager.ClosePopup();
					SessionData.Set<bool>(SessionDataKey.CHAT_STORY_RESTART_FLAG,false);
				});
				CommonPopupManager.ShowSmallPopupMessage(Message.ChatStoryRestart, () => {
					StartCoroutine(CommonSceneManager.LoadScene(SceneName.PlaySceneChatMode));
				}, 40, format, false);
			}
			else
			{
				// A different scenario starts fresh, and COMIC_STORY_FLAG then picks the comic or
				// chat play scene.
				SessionData.Set<bool>(SessionDataKey.CHAT_STORY_RESTART_FLAG,false);
				if(SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG))
				{
					StartCoroutine(CommonSceneManager.LoadScene(SceneName.PlaySceneComicMode));
				}
				else
				{
					StartCoroutine(CommonSceneManager.LoadScene(SceneName.PlaySceneChatMode));
				}
			}
		}
	}

	/// <summary>
	/// Lets a tap on the background skip the half-second wait in DownloadScript and load the same
	/// play scene that its final branch would; it does nothing while isTap is false.
	/// </summary>
	public void OnTapBackground()
	{
		if(isTap)
		{
			if(SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG))
			{
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.PlaySceneComicMode));
			}
			else
			{
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.PlaySceneChatMode));
			}
		}
	}

	/// <summary>
	/// Without a first name, the UIRoot's manual width and height are swapped, e.g. 720 by 1280
	/// becomes 1280 by 720. The root is set to fit height and the background is rotated -90 degrees
	/// about z. Otherwise SetResolution.ResetFirstLeftOrientation is called.
	/// </summary>
	public void SettingLayout()
	{
		if (UserDao.FirstName == string.Empty | UserDao.FirstName == string.Empty) {
			root = GameObject.Find ("UIRoot").GetComponent<UIRoot> ();
			int tempManualHeight = root.manualHeight;
			int tempManualWidth = root.manualWidth;
			root.manualWidth = tempManualHeight;
			root.manualHeight = tempManualWidth;
			root.fitWidth = false;
			root.fitHeight = true;
			float zRotation = -90f;
			background.transform.eulerAngles = new Vector3 (0, 0, zRotation);
		} else {
			SetResolution.ResetFirstLeftOrientation ();

		}
	}
}
