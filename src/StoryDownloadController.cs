/*
 * Runs the story loading scene, from fetching scenario data to starting playback. Start sets up
 * the progress bar from the comic and chat flags and launches StartTask. StartTask posts the
 * session's story ids to the script API and stores the reply in SessionData. It then sets
 * orientation from the play mode and starts the common scene. Comic and chat stories download
 * their content groups and purge expired title folders before the script file is fetched; other
 * stories fetch the script file directly. The script package's XML is scanned for audio, image and
 * meter files missing on disk, these are downloaded one at a time, and then the play scene is
 * entered. GetScriptTask sets _playMode and scoreDiplayId, and LoadXml reads them later.
 */
using UnityEngine;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Text;
using ScriptEngine;
using SolteDor;
using static SolteDor.VCDownloadUtility;
using UnityEngine.SceneManagement;

/// <summary>
/// あらすじダウンロード制御（読み込みからスクリプト描画開始まで）
/// </summary>
public class StoryDownloadController : MonoBehaviour {

	/// <summary>
	/// Filled to 0 in Awake, then set to the downloaded/requested ratio while content groups
	/// download.
	/// </summary>
	[SerializeField]
	private UITexture progressBar = null;

    /// <summary>
    /// Hidden in Start and shown only after CommonSceneManager.StartScene has finished; in novel
    /// mode one of its "Chat2DSprite" or "2D Sprite" children is enabled.
    /// </summary>
    [SerializeField] private GameObject background;
    [SerializeField] private GameObject loadingImage;

    /// <summary>
    /// Set only by GetScriptTask through Parse2Session. It chooses portrait or reset orientation,
    /// which background child is shown, and whether LoadXml queues background_img.png. It stays
    /// normal if the API reply is empty.
    /// </summary>
    private PlaySetting.E_PlayMode _playMode = PlaySetting.E_PlayMode.normal;
    /// <summary>
    /// Keys of otherThanBitesDic, compared with the score_display_type value from the API: 1 picks
    /// the circle meter images, 2 picks the rod meter images.
    /// </summary>
    private const int SCORE_DISPLAY_FLAG_CIRCLE = 1;
    private const int SCORE_DISPLAY_FLAG_ROD = 2;
    /// <summary>
    /// Ends the polling loop in DownloadMaterials; set only from the progress callback, and only
    /// while the comic or chat flag is on.
    /// </summary>
    private bool isDlFinish = false;
    /// <summary>
    /// Set when the script file download fails; it keeps DownloadScript from entering the play
    /// scene after the failure has already sent the player to another scene.
    /// </summary>
    private bool isStoryDlError = false;

    /// <summary>
    /// Path segment placed between the DLC URL root and the title id when building per-file
    /// material URLs.
    /// </summary>
    private const string ADVANCE_DL_DIR = "common/1.0.0/";
	
	/// <summary>
	/// Becomes true only at the end of LoadXml, after every queued material has downloaded, so
	/// OnTapBackground ignores taps while loading.
	/// </summary>
	private bool isTap = false;
 
    /// <summary>
    /// Filled in Start and indexed by scoreDiplayId in LoadXml to list the meter images a score
    /// display type needs.
    /// </summary>
    private Dictionary<int, List<string>> otherThanBitesDic = new Dictionary<int, List<string>>();
    private List<string> loveMeterMaterialList = new List<string>() { "object_needle.png", "object_display.png", "bg_pop_top.png", "bg_pop_bottom.png" };
    private List<string> loveMeterRodMaterialList = new List<string> { "rod_object_needle.png", "rod_object_bg.png", "rod_object_n.png", "rod_object_h.png", "rod_object_sh.png", "rod_object_label_n.png", "rod_object_label_h.png", "rod_object_label_sh.png" };

    private float progressValue = 0f;
    /// <summary>
    /// Kept as floats so the fill amount divides without integer truncation: callback counts 2 of 5
    /// give (2 + 1) / 5 = 0.6.
    /// </summary>
    private float downloadedCount = 0;
    private float downloadRequestCount = 0;
    private GameObject progressBarObject = null;
    private UILabel progressLabel = null;
    private string progress = string.Empty;

    public MTitleDto titleDto;
    public MGstoryDto gstoryDto;

    /// <summary>
    /// Shared by DownloadScript and DownloadScriptMaterial, each of which overwrites it.
    /// DownloadScript hands it to TryLoad before any material download replaces it.
    /// </summary>
    private string savePath;

	void Awake () {

		progressBar.fillAmount = 0;
		
		// ProgressBar
		progressBarObject = GameObject.Find("ProgressBar");

        // The label is looked up only in the StorySceneNovel scene; elsewhere progressLabel stays
        // null and DownloadMaterials skips the percentage text.
        if(SceneManager.GetActiveScene().name == SceneName.StorySceneNovel.ToString() && progressBarObject != null) {

            Transform childTrans = progressBarObject.transform.Find("ProgressLabel");

            if(childTrans != null) {

                progressLabel = childTrans.GetComponent<UILabel>();
                progressLabel.text = string.Empty;
            }
        }

        if (loadingImage != null)
        {
            // Shrinks the loading image to 80% and moves it to a fixed local position.
            loadingImage.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            loadingImage.transform.localPosition = new Vector2(390, -200);
        }


        CommonSceneManager.AwakeScene();
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ScreenView, "StoryScene"));
    }

	void Start() {

        // Kept hidden until StartTask has finished the common scene start.
        background.SetActive(false);

        SetResolution.SettingFirstLeftOrientation();

        // Start runs once per component, so these Add calls cannot hit a duplicate key.
        otherThanBitesDic.Add(SCORE_DISPLAY_FLAG_CIRCLE, loveMeterMaterialList);
        otherThanBitesDic.Add(SCORE_DISPLAY_FLAG_ROD, loveMeterRodMaterialList);

        // The bar is shown only for comic and chat stories, the two modes that go through
        // DownloadMaterials and report download progress.
        if (SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG)) {

            progressBarObject.SetActive(true);

        } else if (SessionData.Get<bool>(SessionDataKey.CHAT_STORY_FLAG)) {

            progressBarObject.SetActive(true);

        } else {
            progressBarObject.SetActive(false);
        }

        // All loading work runs in this coroutine chain; Start returns immediately.
        StartCoroutine(StartTask());
	}

    void Update() {
    }

    IEnumerator StartTask() {

        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        // Reads the requested ids from the STORY_* keys. The reply is written back under separate
        // keys such as GSTORY_ID and TITLE_ID, which the later download steps read.
        sendDic.Add("scenario_id", SessionData.Get<int>(SessionDataKey.STORY_SCENARIO_ID));
        sendDic.Add("gstory_id", SessionData.Get<int>(SessionDataKey.STORY_GSTORY_ID));
        sendDic.Add("title_id", SessionData.Get<int>(SessionDataKey.STORY_TITLE_ID));
        sendDic.Add("chapter_id", SessionData.Get<int>(SessionDataKey.STORY_CHAPTER_ID));

        // Waits for the API call so that _playMode and scoreDiplayId are set before orientation
        // and downloads depend on them.
        yield return StartCoroutine(GetScriptTask(sendDic));

        // Novel mode switches to portrait; every other mode undoes the left orientation set in
        // Start.
        switch(_playMode) {
        
            case PlaySetting.E_PlayMode.novel:
                SetResolution.Set(SetResolution.Resolution.Portrait); 
                break;

            default:
                SetResolution.ResetFirstLeftOrientation();
                break;
        }

        yield return StartCoroutine(CommonSceneManager.StartScene());

        background.SetActive(true);

        // The chat flag picks which background sprite is visible in novel mode; the other sprite
        // is turned off so only one shows.
        if (_playMode == PlaySetting.E_PlayMode.novel) {

            if (SessionData.Get<bool>(SessionDataKey.CHAT_STORY_FLAG)) {

                background.transform.Find("Chat2DSprite").gameObject.SetActive(true);
                background.transform.Find("2D Sprite").gameObject.SetActive(false);

            } else {

                background.transform.Find("Chat2DSprite").gameObject.SetActive(false);
                background.transform.Find("2D Sprite").gameObject.SetActive(true);
            }
        }

        // Comic and chat stories download their content groups first, and DownloadMaterials then
        // starts DownloadScript itself; all other stories go straight to the script file.
        if (SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG)) {

            yield return StartCoroutine(DownloadMaterials());

        } else if (SessionData.Get<bool>(SessionDataKey.CHAT_STORY_FLAG)) {

            yield return StartCoroutine(DownloadMaterials());

        } else {

            yield return StartCoroutine(DownloadScript());
        }
    }

    /// <summary>
    /// シナリオ情報を取得する
    /// </summary>
    /// <returns></returns>
    public IEnumerator GetScriptTask(Dictionary<string, object> sendDic) {

        List<int> score_list = new List<int>();
        string responseData = string.Empty;
        // CommonWebRequest.Api returns an iterator; the callback captures the raw JSON text into
        // responseData.
        IEnumerator process = CommonWebRequest.Api("/api/get_script_api.php", sendDic, (response) => {
            responseData = response;
        }, true, null);

        // Steps the request iterator by hand, one step per frame. Anything the inner iterator
        // yields is discarded rather than awaited by Unity.
        while (process.MoveNext()) {
            yield return null;
        }

        // A null or empty reply ends here, before SessionData is cleared, so _playMode stays
        // normal and scoreDiplayId stays 0.
        if(string.IsNullOrEmpty(responseData)) yield break;

        // Clears earlier scenario values before the new reply is stored.
        SessionData.ScenarioSessionDataClear();

        IDictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        SessionData.Set<int>(SessionDataKey.GSTORY_ID, Convert.ToInt32(responseDataDic["gstory_id"]));
        SessionData.Set<int>(SessionDataKey.TITLE_ID, Convert.ToInt32(responseDataDic["title_id"]));
        SessionData.Set<int>(SessionDataKey.SCRIPT_ID, Convert.ToInt32(responseDataDic["script_id"]));
        SessionData.Set<int>(SessionDataKey.SCENARIO_ID, Convert.ToInt32(responseDataDic["scenario_id"]));

        // A null score is stored as int.MinValue so that a missing score differs from a score of
        // 0.
        int score = (responseDataDic["score"] == null ? int.MinValue : Convert.ToInt32(responseDataDic["score"]));
        SessionData.Set<int>(SessionDataKey.SCORE, score);

        SessionData.Set<int>(SessionDataKey.BRANCH_SCORE, Convert.ToInt32(responseDataDic["branch_score"]));

        // Copies the base scores without duplicates, keeping first-seen order: [10, 20, 10]
        // becomes [10, 20].
        IList tmpList = responseDataDic["score_base_list"] as IList;
        if (tmpList != null) {
            foreach (object tmp in tmpList) {
                int val = Convert.ToInt32(tmp);
                if (!score_list.Contains(val)) {
                    score_list.Add(val);
                }
            }
        }

        // A null list value is stored as null; otherwise the deduplicated list is stored, which is
        // empty when the value is not a list.
        SessionData.Set<List<int>>(SessionDataKey.SCORE_BASE_LIST, responseDataDic["score_base_list"] == null ?
            null : score_list);

        scoreDiplayId = Convert.ToInt32(responseDataDic["score_display_type"]);
        _playMode = Parse2Session(responseDataDic);
    }

    /// <summary>
    /// レスポンス文字列データをsessionデータに登録
    /// </summary>
    /// <param name="responseDataDic"></param>
    public static PlaySetting.E_PlayMode Parse2Session(IDictionary<string, object> responseDataDic) {
        string cap_chapter_no = SessionDataKey.CHAPTER_NO.ToString().ToLower();
        if (responseDataDic.ContainsKey(cap_chapter_no)) {
            SessionData.Set<int>(SessionDataKey.CHAPTER_NO, Convert.ToInt32(responseDataDic[cap_chapter_no]));
        } else {
            SessionData.Set<int>(SessionDataKey.CHAPTER_NO, -1);
        }

        string cap_tilte_name = SessionDataKey.TITLE_NAME.ToString().ToLower();
        if (responseDataDic.ContainsKey(cap_tilte_name)) {
            SessionData.Set<string>(SessionDataKey.TITLE_NAME, Convert.ToString(responseDataDic[cap_tilte_name]));
        } else {
            SessionData.Set<string>(SessionDataKey.TITLE_NAME, string.Empty);
        }

        PlaySetting.E_PlayMode _play_mode = PlaySetting.E_PlayMode.normal;
        string play_mode_str = SessionDataKey.PLAY_MODE.ToString().ToLower();
        if (responseDataDic.ContainsKey(play_mode_str)) {
            // int.TryParse writes 0 into mode when the text does not parse, so unparsable text
            // becomes enum value 0.
            int mode = 1;
            int.TryParse(Convert.ToString(responseDataDic[play_mode_str]), out mode);

            // Enum.ToObject does not check that the number is a declared member, so 7 yields
            // (E_PlayMode)7.
            _play_mode = (PlaySetting.E_PlayMode)Enum.ToObject(typeof(PlaySetting.E_PlayMode), mode);

            SessionData.Set<ScriptEngine.PlaySetting.E_PlayMode>(SessionDataKey.PLAY_MODE, _play_mode);

        } else {
            SessionData.Set<ScriptEngine.PlaySetting.E_PlayMode>(SessionDataKey.PLAY_MODE, ScriptEngine.PlaySetting.E_PlayMode.normal);
        }

        // Chat and comic stories always return novel. The PLAY_MODE session value set above still
        // holds the mode the server sent.
        if (SessionData.Get<bool>(SessionDataKey.CHAT_STORY_FLAG)) {

            _play_mode = PlaySetting.E_PlayMode.novel;

        } else if (SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG)) {

            _play_mode = PlaySetting.E_PlayMode.novel;

        }

        return _play_mode;
    }

    /// <summary>
    /// Deletes only the PLAY_MODE entry that Parse2Session writes.
    /// </summary>
    public static void ClearNovelModeSession()
    {
        SessionData.Delete(SessionDataKey.PLAY_MODE);
    }

    /// <summary>
    /// リソースをダウンロードする
    /// </summary>
    /// <returns></returns>
    public IEnumerator DownloadMaterials() {

        // Master records are looked up with the ids GetScriptTask stored, and are kept in the
        // public fields.
        titleDto = MasterDao.MTitleDao.GetDto(SessionData.Get<int>(SessionDataKey.TITLE_ID));
        gstoryDto = MasterDao.MGstoryDao.GetDto(SessionData.Get<int>(SessionDataKey.GSTORY_ID));

        List<int> DownloadGroupList = new List<int>();

        // A DlGroupId of 0 means no group, so the handler may receive zero, one or two groups.
        if (titleDto.DlGroupId != 0) {
            DownloadGroupList.Add(titleDto.DlGroupId);
        }

        if (gstoryDto.DlGroupId != 0) {
            DownloadGroupList.Add(gstoryDto.DlGroupId);
        }

        VCDownloadApiHandler dlcHandler = new VCDownloadApiHandler(DownloadGroupList);

        // ダウンロード存在確認
        while (!isDlFinish) {
            yield return StartCoroutine(dlcHandler.ConnectStartAsync((info) =>{

                // With info.downloadedCount 4 and downloadRequestCount 10, the fill becomes 0.5
                // and the label reads "50/100%"; a request count of 0 shows "100".
                downloadedCount = info.downloadedCount + 1;
                downloadRequestCount = info.downloadRequestCount;

                if (SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG) || SessionData.Get<bool>(SessionDataKey.CHAT_STORY_FLAG)) {

                    progressBar.fillAmount = downloadedCount / downloadRequestCount;

                    if (progressLabel != null) {
                        if(info.downloadRequestCount > 0) {
						    progress =  Mathf.FloorToInt(((info.downloadedCount + 1) * 100) / info.downloadRequestCount).ToString();
                        } else {
                            progress =  "100";
                        }
					    progressLabel.text = string.Format("{0}/100%", progress);
				    }

                    if (info.result != VCDownloadApiHandler.Result.Downloading) {
                        isDlFinish = true;
                    }
                }
            }));
        }

        // The loop above exits only after isDlFinish is set, so this block always runs once the
        // loop ends.
        if (isDlFinish) {

            // download 後の最終アクセス日時の更新
            // タイトルの最終アクセス日時を現在に更新する
            if (Directory.Exists(VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/")) {

                Directory.SetLastAccessTime(VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/", System.DateTime.Now);
            }

            // Every folder under the DLC save root is checked by its last access date, formatted
            // as yyyyMMdd, against MasterDao.MCacheStoryResourceKeepDays.
            string[] folders = Directory.GetDirectories(VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT);

            List<int> DeleteGroupList = new List<int>();
            bool deleteFrag = false;

            foreach (var folder in folders) {

                if (FileUtility.IsDeleteCheck(Directory.GetLastAccessTime(folder).ToString("yyyyMMdd"), MasterDao.MCacheStoryResourceKeepDays) == true) {

                    deleteFrag = true;
                    // The last path segment is taken as the title id; Convert.ToInt32 throws if a
                    // folder name is not numeric.
                    string[] path = folder.Split('/');

                    if (path.Length > 0) {

                        DeleteGroupList.Add(Convert.ToInt32(path[path.Length - 1]));

                        // 過去話に登録されているMasterDLC_IDも削除
                        var lastMGstoryDtoList = MasterDao.MGstoryDao.GetDtoListTitle(Convert.ToInt32(path[path.Length - 1]));
                        foreach (var info in lastMGstoryDtoList) {
                            if (info.DlGroupId != 0) {
                                DeleteGroupList.Add(info.DlGroupId);
                            }
                        }
                    }
                }
            }

            // The delete handler runs only when at least one folder passed the expiry check.
            if (deleteFrag) {

                VCDownloadApiHandler deleteHandler = new VCDownloadApiHandler(DeleteGroupList);
                yield return StartCoroutine(deleteHandler.DeleteStartAsync());
            }

            // Started without yield, so DownloadMaterials, and StartTask's wait on it, finish
            // while the script download continues on its own.
            StartCoroutine(DownloadScript());
        }
    }

    /// <summary>
    /// スクリプトファイルをダウンロードする
    /// </summary>
    /// <returns></returns>
    public IEnumerator DownloadScript() {

        // These locals hide the public titleDto and gstoryDto fields, which are left unchanged
        // here.
        MTitleDto titleDto = MasterDao.MTitleDao.GetDto(SessionData.Get<int>(SessionDataKey.TITLE_ID));
        MGstoryDto gstoryDto = MasterDao.MGstoryDao.GetDto(SessionData.Get<int>(SessionDataKey.GSTORY_ID));

        int ScriptId = SessionData.Get<int>(SessionDataKey.SCRIPT_ID);

        int GstoryId = SessionData.Get<int>(SessionDataKey.GSTORY_ID);

        // For example, domain "abc", gstory 12 and script 34 give
        // "{SRC_DOMAIN}contents/abc/gstory/12/scripts/34.bytes".
        string dlUrl = string.Format("{0}contents/{1}/gstory/{2}/scripts/{3}.bytes", MasterDao.SRC_DOMAIN,
           titleDto.DomainName, GstoryId, ScriptId);

        // Cache path is {persistent data}/Story/{title}/{gstory}/{script}.bytes; an existing file
        // skips the download, so a script is fetched only once.
        savePath = string.Format("{0}/Story/{1}/{2}/{3}.bytes", VCPlugin.GetPersistentDataPath(),
            SessionData.Get<int>(SessionDataKey.TITLE_ID), GstoryId, ScriptId);

        if (!FileUtility.IsFile(savePath)) {

            // On failure the chat flag is cleared and the scene saved under SCENE_NAME is loaded,
            // with HomeScene as default. isStoryDlError then stops the play-scene step below.
            IEnumerator process = CommonWebRequest.Download(dlUrl, savePath, (result) => {
                if (!result) {
                    isStoryDlError = true;

                    if (SessionData.Get<bool>(SessionDataKey.CHAT_STORY_FLAG, false)) {
                        SessionData.Set<bool>(SessionDataKey.CHAT_STORY_FLAG, false);
                    }

                    StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));

                    return;
                }
            }, true);

            while (process.MoveNext()) {
                yield return null;
            }
        }

        // xml読み込み
        yield return StartCoroutine(TryLoad(savePath));

        yield return new WaitForSeconds(0.5f);

        if (isStoryDlError == false)
        {
            //ストーリー再生
            if (UserDao.FirstName == string.Empty || UserDao.FirstName == string.Empty)
            {
                GameObject load = Resources.Load<GameObject>("Prefabs/Popup/NameInputPopup");
                CommonPopupManager.ShowPopup(load, null);
            }
            else
            {
                if (SessionData.Get<bool>(SessionDataKey.CHAT_STORY_FLAG))
                {
                    // Chat stories can resume. CHAT_STORY_SCENARIO_ID in permanent data holds a
                    // scenario id, and int.Parse throws if it is not numeric. A match with the
                    // current scenario asks the player whether to restart.
                    int resumeScneId = 0;
                    if (VCPermanentData.GetData("CHAT_STORY_SCENARIO_ID") != string.Empty)
                    {
                        resumeScneId = int.Parse(VCPermanentData.GetData("CHAT_STORY_SCENARIO_ID"));
                        if (resumeScneId == SessionData.Get<int>(SessionDataKey.SCENARIO_ID))
                        {
                            MessagePopup.Format format = new MessagePopup.Format();
                            format.SetButton(Message.Yes, () =>
                            {
                                CommonPopupManager.ClosePopup();
                                SessionData.Set<bool>(SessionDataKey.CHAT_STORY_RESTART_FLAG, true);
                            },
                            Message.No, () =>
                            {
                                CommonPopupManager.ClosePopup();
                                SessionData.Set<bool>(SessionDataKey.CHAT_STORY_RESTART_FLAG, false);
                            });

                            // The play scene is entered from the callback given to
                            // ShowSmallPopupMessage rather than directly, after the Yes/No
                            // handlers above have set CHAT_STORY_RESTART_FLAG.
                            CommonPopupManager.ShowSmallPopupMessage(Message.ChatStoryRestart, () =>
                            {
                                CommonSceneManager.GotoPlayScene(this);
                            }, 20, format, false, false, "[0e1438]");
                        }
                        else
                        {
                            // A different stored scenario never restarts; the flag is set false
                            // before the play scene is entered.
                            SessionData.Set<bool>(SessionDataKey.CHAT_STORY_RESTART_FLAG, false);
                            CommonSceneManager.GotoPlayScene(this);
                        }
                    }
                    else
                    {
                        CommonSceneManager.GotoPlayScene(this);
                    }
                }
                else
                {
                    CommonSceneManager.GotoPlayScene(this);
                }
            }
        }
    }

    /// <summary>
    /// Downloads one material into the title's DLC folder from the matching common-directory URL,
    /// and sets savePath to that file.
    /// </summary>
    public IEnumerator DownloadScriptMaterial(string fileName) {
		
		string dlUrl = VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_URL_ROOT + ADVANCE_DL_DIR + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/" + fileName;
		savePath = VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/" + fileName;
		
        // A file already on disk is not downloaded again.
        if (FileUtility.IsFile(savePath))
			yield break;
		
		IEnumerator process = CommonWebRequest.Download(dlUrl, savePath, (result) => { 
			if (result == false) {
			} else {
				Debug.LogError("OK=== : " + dlUrl);
			}
		}, false);

        while (process.MoveNext()) {
            yield return null;
        }
    }

    /// <summary>
    /// Manual start by tap. It works only after LoadXml has finished, never for chat stories, and
    /// only when a first name is set.
    /// </summary>
    public void OnTapBackground() {

        if (isTap) {
            if (!SessionData.Get<bool>(SessionDataKey.CHAT_STORY_FLAG)) {
                if (UserDao.FirstName != string.Empty && UserDao.FirstName != string.Empty) {
                    CommonSceneManager.GotoPlayScene(this);
                }
            }
        }
    }

    /// <summary>
    /// Opens the cached script package, checks its header, and passes the content of its first
    /// entry to LoadXml. The finally block closes the file stream once the iterator completes or
    /// throws.
    /// </summary>
    public IEnumerator TryLoad(string path) {

        FileStream stream = null;
        PackageReader reader = null;
        try {

            //　ファイルストリームと命令一行読み込みを準備
            stream = new FileStream(path, FileMode.Open);
            reader = new PackageReader(stream);

            // ヘッダの読み込みとチェック
            reader.CheckHeader();

            string name;
            string content;
            //　データを順次読み込む
            if (!reader.Take(out name, out content)) {
                yield return null;
            }

            // XML読み込み
            yield return StartCoroutine(LoadXml(content));
        }
        finally {
            // ストリーム片付け
            if (stream != null) stream.Close();
        }
        yield return null;
    }

	// xml読み込み
	public IEnumerator LoadXml(string context) 	{
	
        using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(context))) {

            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(stream);
            yield return StartCoroutine(LoadXml(document));
        }
	}

	/// <summary>
	/// Walks every scenario and text node, building a Sheet and labelled ArticleBlocks. It collects
	/// material names not yet present in the title's DLC folder, without duplicates, downloads them
	/// one after another, and then allows taps.
	/// </summary>
	public IEnumerator LoadXml(XmlDocument document) {

        IList<string> materialList = new List<string>(); 

        // SelectNodes upper-cases the XPath, so this matches SCENARIO elements; XPath names are
        // case-sensitive.
        List<XmlNode> scenarioList = SelectNodes(document, "//scenario");
        foreach (XmlNode scenario in scenarioList) { // シナリオ数Loop

            // シートデータ作成とグルーピングの起始点
            ScriptEngine.Sheet startSheet = GenerateStartSheet(scenario);

            List<XmlNode> textList = SelectNodes(scenario, "texts/text");
            foreach (XmlNode text in textList) {  // テキスト数Loop

                // アーティクルの起始点となるブロック作成
                ScriptEngine.ArticleBlock block = GenerateBlockStart(startSheet, text);

                // 音素材番号の抽出と登録
                string materialName = GetMaterialName(block, text);

                // At most one sound or movie name is taken per text, from GetMaterialName's
                // priority order.
                if (!string.IsNullOrEmpty(materialName)) {

                    // 保存先に該当のファイルが存在しなければ、ダウンロード有する。
                    if (!File.Exists(string.Format("{0}{1}/", VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT, SessionData.Get<int>(SessionDataKey.TITLE_ID)) + "/" + materialName)) {

                        if (!materialList.Contains(materialName))
                            materialList.Add(materialName);
                    }
                }

                // アドベンチャーの取得
                if (SessionData.Get<bool>(SessionDataKey.CHAT_STORY_FLAG, false)) {

                    // キャラクター画像
                    materialName = GetMaterialCharaImgName(block, text);
                    if (!string.IsNullOrEmpty(materialName)) {

                        // 保存先に該当のファイルが存在しなければ、ダウンロード有する。
                        if (!File.Exists(string.Format("{0}{1}/", VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT, SessionData.Get<int>(SessionDataKey.TITLE_ID)) + "/" + materialName)) {

                            if (!materialList.Contains(materialName))
                                materialList.Add(materialName);
                        }
                    }

                    // スタンプ
                    materialName = GetMaterialStampImgName(block, text);
                    if (!string.IsNullOrEmpty(materialName)) {

                        // 保存先に該当のファイルが存在しなければ、ダウンロード有する。
                        if (!File.Exists(string.Format("{0}{1}/", VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT, SessionData.Get<int>(SessionDataKey.TITLE_ID)) + "/" + materialName)) {

                            if (!materialList.Contains(materialName))
                                materialList.Add(materialName);
                        }
                    }
                }
            }
        }

        // 背景の通常ダウンロード
        if(_playMode == PlaySetting.E_PlayMode.novel) {

            string materialName = "background_img.png";

            // 保存先に該当のファイルが存在しなければ、ダウンロード有する。
            if (!File.Exists(string.Format("{0}{1}/", VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT, SessionData.Get<int>(SessionDataKey.TITLE_ID)) + "/" + materialName)) {

                if (!materialList.Contains(materialName))
                    materialList.Add(materialName);
            }
        }

        // アドベンチャー背景の通常ダウンロード
        if (SessionData.Get<bool>(SessionDataKey.CHAT_STORY_FLAG)) {

            string materialName = string.Format("chatfiction_background_{0}.png", SessionData.Get<int>(SessionDataKey.GSTORY_ID));

            // 保存先に該当のファイルが存在しなければ、ダウンロード有する。
            if (!File.Exists(string.Format("{0}{1}/", VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT, SessionData.Get<int>(SessionDataKey.TITLE_ID)) + "/" + materialName)) {

                if (!materialList.Contains(materialName))
                    materialList.Add(materialName);
            }
        }

        // A display type of 0 needs no meter images. Any value other than 1 or 2 makes the
        // dictionary indexer throw KeyNotFoundException.
        if(scoreDiplayId != 0) {
            List<string> values = otherThanBitesDic[scoreDiplayId];
            foreach(string value in values) {

                if (!File.Exists(string.Format("{0}{1}/", VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT, SessionData.Get<int>(SessionDataKey.TITLE_ID)) + "/" + value)) {

                    if (!materialList.Contains(value))
                        materialList.Add(value);
                }
            }
        }

        // 音素材、イメージ素材をダウンロードする
        foreach (string materialName in materialList) {

            if (!string.IsNullOrEmpty(materialName)) {
                yield return StartCoroutine(DownloadScriptMaterial(materialName));
            }
        }

        // Set only after all downloads are done, enabling OnTapBackground.
        isTap = true;
    }

    /// <summary>
    /// Score display type from the API reply; it stays 0 when the reply was empty or GetScriptTask
    /// has not run.
    /// </summary>
    private int scoreDiplayId;

    /// <summary>
    /// 台本：シートナンバーからラベル文字を作成
    /// </summary>
    /// <param name="s"></param>
    /// <param name="number"></param>
    /// <returns></returns>
    string PrintLabel(Sheet s, int number) {
        return "s" + s.Number + ".t" + number;
    }

    /// <summary>
    /// 台本読込：Xml あらすじ文章データからアーティクルシート情報を生成
    /// </summary>
    /// <param name="node"></param>
    /// <returns></returns>
    Sheet GenerateStartSheet(XmlNode node) {
        return new Sheet {
            Number = ParseInt(node, "scenario_id"),
            NextNumber = ParseInt(node, "next_no")
        };
    }

    /// <summary>
    /// 台本読込：テキストブロックを生成
    /// </summary>
    ArticleBlock GenerateBlockStart(Sheet sheet, XmlNode node) {

        int text_no = ParseInt(node, "text_no");
        ScriptEngine.ArticleBlock block = new ArticleBlock {
            Label = PrintLabel(sheet, text_no)
        };
        sheet.UnitsAdd(block);
        return block;
    }

    /// <summary>
    /// 台本読込：テキストブロックから、音素材名を検索する
    /// </summary>
    /// <param name="node"></param>
    string GetMaterialName(ScriptEngine.ArticleBlock block, XmlNode node) {

        // ボイス
        string materialName = ParseString(node, "text_VOICE");
        if (materialName != null) {
            return materialName;
        }

        // SE
        materialName = ParseString(node, "text_SE");
        if (materialName != null) {
            return materialName;
        }

        // TEXT_EFFECT_13 BGM鳴る位置
        materialName = ParseString(node, "TEXT_EFFECT_13");
        if (materialName != null) {
            return materialName;
        }

        // 動画ファイル
        materialName = ParseString(node, "text_movie");
        if (materialName != null) {
            return materialName;
        }

        return null;
    }

    /// <summary>
    /// キャラクター画像をダウンロードする
    /// </summary>
    /// <param name="block">Block.</param>
    /// <param name="node">Node.</param>
    string GetMaterialCharaImgName(ScriptEngine.ArticleBlock block, XmlNode node) {

        string materialName = ParseString(node, "TEXT_CHARIMGL");
        if (materialName != null) {
            return materialName;
        }

        return null;
    }

    /// <summary>
    /// スタンプ画像をダウンロードする
    /// </summary>
    /// <param name="block">Block.</param>
    /// <param name="node">Node.</param>
    string GetMaterialStampImgName(ScriptEngine.ArticleBlock block, XmlNode node) {

        string materialName = ParseString(node, "TEXT_ACCESSORY_2");
        if (materialName != null) {
            return materialName;
        }

        return null;
    }

    /// <summary>
    /// 台本読込：Xml の配下KEYを検索
    /// </summary>
    /// <returns>KEYリスト</returns>
    /// <param name="node">XmlNode データ</param>
    /// <param name="KEY">Xpath</param>
    List<XmlNode> SelectNodes(XmlNode node, string xpath) {
        List<XmlNode> list = new List<XmlNode>();

        try {
            xpath = xpath.ToUpper();
            foreach (XmlNode n in node.SelectNodes(xpath)) {
                list.Add(n);
            }
        }
        catch (Exception ex) {
            Log.Singleton().Error = "Adapter.SelectNodes(): " + ex.Message;
        }

        return list;
    }

    /// <summary>
    /// 台本読込：Xml の配下KEYを検索し、Integer に変換して返します
    /// </summary>
    /// <returns>入力値</returns>
    /// <param name="node">XmlNode データ</param>
    /// <param name="KEY">Xpath</param>
    int ParseInt(XmlNode node, string xpath) {
        try {
            xpath = xpath.ToUpper();
            XmlNodeList list = node.SelectNodes(xpath);
            if (list.Count == 0) return 0;
            return int.Parse(list[0].InnerText);
        }
        catch {
            return 0;
        }
    }

    /// <summary>
    /// 台本読込：Xml の配下KEYを検索し、Floatに変換して返します
    /// </summary>
    /// <returns>入力値</returns>
    /// <param name="node">XmlNode データ</param>
    /// <param name="KEY">Xpath</param>
    /// <param name="initialized">初期値</param>
    private float ParseFloat(XmlNode node, string xpath, float initialized = 0.0f) {
        try {
            xpath = xpath.ToUpper();
            XmlNodeList list = node.SelectNodes(xpath);
            if (list.Count == 0) return initialized;
            return float.Parse(list[0].InnerText);
        }
        catch {
            return 0.0f;
        }
    }

    /// <summary>
    /// 台本読込：Xml の配下KEYを検索し、Stringにして返します
    /// </summary>
    /// <returns>入力値</returns>
    /// <param name="node">XmlNode データ</param>
    /// <param name="KEY">Xpath</param>
    string ParseString(XmlNode node, string xpath) {
        try {
            xpath = xpath.ToUpper();
            XmlNodeList list = node.SelectNodes(xpath);
            if (list.Count == 0) return null;
            return list[0].InnerText;
        }
        catch {
            return null;
        }
    }

    /// <summary>
    /// 台本読込：Xml の配下KEYを検索し、Stringにして返します
    /// </summary>
    /// <returns>入力値</returns>
    /// <param name="node">XmlNode データ</param>
    /// <param name="KEY">Xpath</param>
    List<string> ParseStrings(XmlNode node, string xpath) {
        List<string> list = new List<string>();

        try {
            xpath = xpath.ToUpper();
            foreach (XmlNode n in node.SelectNodes(xpath)) {
                list.Add(n.InnerText);
            }
            return list;
        }
        catch {
            return list;
        }
    }

    /// <summary>
    /// 台本読込：Xml の配下KEYを検索し、型ことの Enumerationに変換して返します
    /// </summary>
    /// <returns>入力値</returns>
    /// <param name="node">XmlNode データ</param>
    /// <param name="KEY">Xpath</param>
    T ParseEnum<T>(XmlNode node, string xpath) {
        try {
            string str = ParseString(node, xpath);
            if (!string.IsNullOrEmpty(str)) {
                foreach (T enumValue in Enum.GetValues(typeof(T))) {
                    if(enumValue.ToString() == str) {
                        return enumValue;
                    }
                }
            }
        }
        catch {

        }
        return default(T);
    }
}
