/*
 * Runs one story playback session in chat or comic mode on top of the script engine. Awake
 * installs the site-specific config singletons. The engine then calls OnEngineAwake, which seeds
 * permanent memory with session parameters, and OnEngineStart, which plugs this controller's
 * callbacks into the handler's Engine2Site delegates. After that the engine drives control: before
 * a script loads, its file may be fetched; after it loads, the story-start API is called and score
 * dialogs are shown; at script end, the story-end response decides between moving to the next
 * script and finishing; finishing leads to a scene change. State that spans these steps lives in
 * SessionData keys and a few private flags, and COMIC_STORY_FLAG is re-read at each step to choose
 * the comic or chat UI controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using SolteDor;
using static SolteDor.VCDownloadUtility;
using ScriptEngine;
using ScriptEngine.Site;

public class ScriptEngineChatController : MonoBehaviour, IController {
    /// <summary>
    /// Keeps DownloadCurrentStory to one script download at a time: it is set when a download
    /// starts and cleared in that download's callback, whether the download succeeded or failed.
    /// </summary>
    public bool isTry = false;
    /// <summary>
    /// State is PREPARING from Awake and becomes READY at the end of OnEngineStart's wiring;
    /// IsReady reports only that last state.
    /// </summary>
    public enum ControllState { NONE, PREPARING, READY }
    public ControllState State { get; private set; }
    public bool IsReady { get { return State == ControllState.READY; } }

    /// <summary>
    /// Fixes the story display to a 450x800 base rectangle, horizontal orientation, scaled to fit
    /// the width.
    /// </summary>
    public class PersonalDisplayConfig : DisplayConfig {
        public override OrientationType Orientation { get { return OrientationType.HORIZONTAL; } }
        public override Config.DisplayFitCode DisplayFit { get { return Config.DisplayFitCode.WIDTH; } }
        public override Rect BasicSize { get { return new Rect(0, 0, 450, 800); } }
    }
    /// <summary>
    /// Places the text box at a fixed offset and sets fixed auto-advance waits for the low, normal
    /// and high speeds plus the back wait.
    /// </summary>
    public class PersonalTextBoxConfig : TextBoxConfig {
        public override Color TextColor { get { return PortalConfig.STORY_TEXT_COLOR; } }
        public override Vector3 Position { get { return new Vector3(-200f, 125f, 0f); } }
        public override float WaitAutoLow { get { return 100.0f; } }
        public override float WaitAutoNormal { get { return 30.0f; } }
        public override float WaitAutoHigh { get { return 10.0f; } }
        public override float WaitBack { get { return 10.0f; } }
    }
    public class PersonalSelectorConfig : SelectorConfig {
        public override Color TextColor { get { return PortalConfig.SELECTOR_TEXT_COLOR; } }
        public override SelectorStyleType Style { get { return SelectorStyleType.DEFAULT; } }
    }
    public class PersonaHistoryConfig : HistoryConfig {
        public override Color TextColor { get { return PortalConfig.HISTORY_TEXT_COLOR; } }
    }
    public class PersonaErrorConfig : ErrorConfig {
        public override Color TextColor { get { return PortalConfig.ERROR_TEXT_COLOR; } }
    }
    public class PersonalSystemConfig : SystemConfig {
        public override ScriptEngine.Site.Language Language { get { return base.Language; } }
    }

    private StoryHandler _Handler;
    private bool _PlayEndDialopFlag=false;

    private PersonalStoryResource _StoryResource;

    /// <summary>
    /// Set by WebviewClose and cleared by AfterScriptLoad when the next play is not a free play.
    /// </summary>
    private bool startFromFree;
    /// <summary>
    /// Stays false until the first script has loaded; FinishDialogShow checks it so the finish
    /// dialog cannot appear before playback has begun.
    /// </summary>
    private bool playbackStarted;
    /// <summary>
    /// Set only by onClickReturnButton; GoingToOtherScene then skips its dialogs, clear counting
    /// and routing, and goes straight to the clear popup scene.
    /// </summary>
    private bool _returnFlag;
    private static ScriptEngineChatController _Instance;

    /// <summary>
    /// Looks up the scene instance on first use and caches it. If none is found, it returns null
    /// and searches again on the next call.
    /// </summary>
    public static ScriptEngineChatController Singleton() {
        if (_Instance == null) {
            _Instance = FindObjectOfType<ScriptEngineChatController>();
        }
        return _Instance;
    }

    /// <summary>
    /// Recorded by OnReceiveFinish. OnGotoAnotherScene treats the enum's default value as meaning
    /// no finish destination was received, and then runs the normal clear flow.
    /// </summary>
    private ScriptEngine.FinishDestination _FinishDestination;

    /// <summary>
    /// Undoes session state set up for chat reading: it clears the novel-mode download session and
    /// the chat flag and resets the dialog offset to -60. The main chat object is released only
    /// when not in comic mode.
    /// </summary>
    void OnDestroy() {
        StoryDownloadController.ClearNovelModeSession();
        SessionData.Delete(SessionDataKey.CHAT_STORY_FLAG);
        ChatDialog._Y = -60.0f;
        if (SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG)) {

        } else {
            ChatController.mainChatObject = null;
        }
    }

    /* 初期化処理 */
    private void Awake() {
        // The config and resource singletons must be in place here, before the engine's awake and
        // start callbacks read them.
        State = ControllState.PREPARING;
        HierarchyBuilder.MainController = this;
        Config.Instance = new PersonalConfig();
        DisplayConfig.Instance = new PersonalDisplayConfig();
        TextBoxConfig.Instance = new PersonalTextBoxConfig();
        SelectorConfig.Instance = new PersonalSelectorConfig();
        HistoryConfig.Instance = new PersonaHistoryConfig();
        ErrorConfig.Instance = new PersonaErrorConfig();
        SystemConfig.Instance = new PersonalSystemConfig();
        _StoryResource = new PersonalStoryResource();
        // The same resource object is also kept privately, so OnEngineStart can attach
        // OnCheckedNextStory and the script-load path can clear its caches and status.
        StoryResource.Instance = _StoryResource;
        startFromFree = false;
        playbackStarted = false;
        DlcVersionListData.Reset();
    }
    
    public void OnEngineAwake() {
        InitializeParams();
    }
    
    /// <summary>
    /// Runs once the engine is up. It routes the engine callbacks to this controller, forces the
    /// saved play setting into novel mode whatever was stored, marks the controller READY, and then
    /// lets the active UI controller attach its own story delegates.
    /// </summary>
    public void OnEngineStart(Config config) {
        _Handler = StoryHandler.Singleton();
        _Handler.Engine2Site.OnBeforeLoadScript = OnBeforeLoadScript;
        _Handler.Engine2Site.OnAfterLoadScript = OnAfterScriptLoad;
        _Handler.Engine2Site.OnDispatchFinishSetting = OnReceiveFinish;
        _Handler.Engine2Site.OnGotoAnotherScene = OnGotoAnotherScene;
        _Handler.Engine2Site.OnPressAnywhere = OnPressAnywhere;
        _Handler.Engine2Site.OnPlayMovie = _Handler.PlayMovieDefault;
        _StoryResource.OnCheckedNextStory = OnCheckedNextStory;
        PlaySetting ps = PlaySetting.Load();
        ps.PlayMode = PlaySetting.E_PlayMode.novel;
        _Handler.OnReceivePlaySetting(ps);
        State = ControllState.READY;
        if (SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG)) {
            ComicController.Singleton().SetStoryDelegates();
        } else {
            ChatController.Singleton().SetStoryDelegates();
        }
    }

    /// <summary>
    /// Stores the parameters the script engine reads under the "Story" key of permanent memory.
    /// Missing session values fall back to defaults: gstory type 1, branch_score 9 and score
    /// int.MinValue. For title 5 and gstory 12, temp_dir becomes "&lt;persistent
    /// path&gt;/Story/5/12/". The recommend and popup counters start at 0.
    /// </summary>
    private void InitializeParams() {
        string scriptId = SessionData.Get<int>(SessionDataKey.SCRIPT_ID).ToString();
        Dictionary<string, object> val = new Dictionary<string, object>();
        val.Add(Config.Instance.DLAP_UID_PARAM, VCPermanentData.GetData(VCPermanentData.KEY.UID));
        val.Add("first_name", UserDao.FirstName);
        val.Add("last_name", UserDao.LastName);
        val.Add("temp_dir", string.Format("{0}/Story/{1}/{2}/", VCPlugin.GetPersistentDataPath(), SessionData.Get<int>(SessionDataKey.TITLE_ID), SessionData.Get<int>(SessionDataKey.GSTORY_ID)));
        val.Add("temp_audio_dir", string.Format("{0}{1}/", VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT, SessionData.Get<int>(SessionDataKey.TITLE_ID)));
        val.Add("bgm_flag", 1);
        val.Add(Config.Instance.GSTORY_TYPE_PARAM, SessionData.Get<int>(SessionDataKey.GSTORY_ID, 1));
        val.Add("scenario_id", scriptId);
        val.Add("branch_score", SessionData.Get<int>(SessionDataKey.BRANCH_SCORE, 9));
        val.Add("score", SessionData.Get<int>(SessionDataKey.SCORE, int.MinValue));
        val.Add("title_id", SessionData.Get<int>(SessionDataKey.TITLE_ID));
        val.Add("domain", "https://story.example");
        val.Add("recommend_count", 0);
        val.Add("rating_popup_flag", 0);
        val.Add("next_popup_flag", 0);
        val.Add("gstory_popup_flag", 0);
        val.Add("m_scenario_id", SessionData.Get<int>(SessionDataKey.SCENARIO_ID));
        val.Add("language", "English");
        PermanentMemory.Singleton().Set("Story", val);
    }

    /// <summary>
    /// Fetches the script file only when this gstory type is not recorded as bulk-downloaded. The
    /// coroutine is not awaited, so the script load continues while the download runs; the 10 ms
    /// sleep blocks the calling thread.
    /// </summary>
    void OnBeforeLoadScript(Config config) {
        if (!PrefsCustomData.IsCheckData("BULK_DOWNLOAD_DATA", System.Convert.ToInt32(config.GstoryTypeId))) {
            StartCoroutine(DownloadCurrentStory(config.GstoryTypeId, config.GotoScenarioId, config.DlapUid));
        }
        System.Threading.Thread.Sleep(10);
    }

    /// <summary>
    /// Downloads the title's and gstory's content groups, skipping group id 0. It repeats
    /// ConnectStartAsync until a progress report shows any result other than Downloading. It then
    /// marks the current title's folder as just accessed, so it counts as recently used, and sweeps
    /// every folder under the content root whose last-access date has passed the keep-days limit.
    /// </summary>
    public IEnumerator DownloadMaterials() {
        bool isDlFinish = false;
        MTitleDto titleDto = MasterDao.MTitleDao.GetDto(SessionData.Get<int>(SessionDataKey.TITLE_ID));
        MGstoryDto gstoryDto = MasterDao.MGstoryDao.GetDto(SessionData.Get<int>(SessionDataKey.GSTORY_ID));
        List<int> DownloadGroupList = new List<int>();
        if (titleDto.DlGroupId != 0)
        {
            DownloadGroupList.Add(titleDto.DlGroupId);
        }
        if (gstoryDto.DlGroupId != 0)
        {
            DownloadGroupList.Add(gstoryDto.DlGroupId);
        }
        VCDownloadApiHandler dlcHandler = new VCDownloadApiHandler(DownloadGroupList);

        while (!isDlFinish) {
            yield return StartCoroutine(dlcHandler.ConnectStartAsync(delegate(VCDownloadApiHandler.ProgressInfo info) {
                if (info.result != VCDownloadApiHandler.Result.Downloading) {
                    isDlFinish = true;
                }
            }));
        }
        if (isDlFinish) {
            if(Directory.Exists(VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/"))
            {
                Directory.SetLastAccessTime(VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/", DateTime.Now);
            }
          
            // Each folder is expected to be named by a numeric title id. Its last path segment is
            // converted to int: ".../123" adds group 123 and then the non-zero DlGroupId of every
            // gstory listed under title 123.
            string[] folders = Directory.GetDirectories(VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT);
            List<int> DeleteGroupList = new List<int>();
            bool deleteFrag = false;
            foreach (string dir in folders)
            {
                // The last-access date is passed as a yyyyMMdd string, together with the master
                // keep-days value, to decide whether the folder has expired.
                if (FileUtility.IsDeleteCheck(Directory.GetLastAccessTime(dir).ToString("yyyyMMdd"), MasterDao.MCacheStoryResourceKeepDays))
                {
                    deleteFrag = true;
                    string[] dirList = dir.Split('/');
                    if (dirList.Length > 0)
                    {
                        DeleteGroupList.Add(System.Convert.ToInt32(dirList[dirList.Length - 1]));
                        var gstoryList = MasterDao.MGstoryDao.GetDtoListTitle(System.Convert.ToInt32(dirList[dirList.Length - 1]));
                        foreach (var gstory in gstoryList)
                        {
                            if (gstory.DlGroupId != 0)
                            {
                                DeleteGroupList.Add(gstory.DlGroupId);
                            }
                        }
                    }
                }
            }

            // The delete request is sent only when at least one folder has expired, and the whole
            // list goes in one request.
            if (deleteFrag)
            {
                VCDownloadApiHandler deleteHandler = new VCDownloadApiHandler(DeleteGroupList);
                yield return StartCoroutine(deleteHandler.DeleteStartAsync());
            }
        }
    }

    /// <summary>
    /// Builds the script URL from the source domain, the title's domain name, the gstory type and
    /// the script id. The file is saved as &lt;persistent&gt;/Story/&lt;title&gt;/&lt;session
    /// gstory&gt;/&lt;script&gt;.bytes. The coroutine yields once and does not wait for the
    /// download to finish.
    /// </summary>
    public IEnumerator DownloadCurrentStory(string GstoryTypeId, string ScriptId, string uid) {
        MTitleDto titleDto = MasterDao.MTitleDao.GetDto(SessionData.Get<int>(SessionDataKey.TITLE_ID));
        string dlUrl = string.Format("{0}contents/{1}/gstory/{2}/scripts/{3}.bytes",
        MasterDao.SRC_DOMAIN, titleDto.DomainName, GstoryTypeId, ScriptId);
        string savePath = string.Format("{0}/Story/{1}/{2}/{3}.bytes", VCPlugin.GetPersistentDataPath(),
        SessionData.Get<int>(SessionDataKey.TITLE_ID), SessionData.Get<int>(SessionDataKey.GSTORY_ID), ScriptId);

        // When a download is already in flight, this call does nothing. A failed download leaves
        // the story by loading the scene stored in SCENE_NAME, or HomeScene if none is stored.
        if (!isTry) {
            isTry = true;
            StartCoroutine(CommonWebRequest.Download(dlUrl, savePath,
                                                   delegate(bool result) { 
                        
                if (!result) {
                    StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
                }
                isTry = false;
            }, true));
        }
        yield return null;
    }

    /// <summary>
    /// Runs after each script load. It starts the material download in chat mode only, and marks
    /// playback as started. It drops any pending next-free-story marker and clears story caches for
    /// gstory types that are not bulk-downloaded. It then runs the story-start API call and the
    /// post-load dialogs as two coroutines in parallel.
    /// </summary>
    void OnAfterScriptLoad(Config config) {
        PersonalConfig pc = config as PersonalConfig;
        Debug.Log("OnAfterScriptLoad(): " + pc);
        if (!SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG)) {
            StartCoroutine(DownloadMaterials());
        }
        playbackStarted = true;

        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("NEXT_FREE_STORY_DATA")) {
            VCPermanentData.Delete("NEXT_FREE_STORY_DATA");
        }

        if (!PrefsCustomData.IsCheckData("BULK_DOWNLOAD_DATA", System.Convert.ToInt32(config.GstoryTypeId))) {
            _StoryResource.DeleteCaches();
        }

        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("scenario_id", pc.MScenarioId);
        StartCoroutine(StoryStart(sendDic, config));
        StartCoroutine(AfterScriptLoad(config as PersonalConfig));
    }
    
    /// <summary>
    /// Advances the API enumerator by hand, one MoveNext per frame. Anything it yields is therefore
    /// not awaited as a Unity yield instruction; it is only polled once per frame until it
    /// finishes.
    /// </summary>
    public IEnumerator StoryStart(Dictionary<string, object> sendDic, Config config) {
        IEnumerator process = CommonWebRequest.Api("/api/story_start_api.php", sendDic, delegate(string response) {
            Dictionary<string, object> res = MiniJson.Deserialize(response) as Dictionary<string, object>;
            // Shortcut story data is updated only when the response carries both the contents name
            // and the story name.
            if (res.ContainsKey("contents_name") && res.ContainsKey("story_name")) {
                ShortCutStoryHelper.SetStory(res);
            }
            // Prefetches every listed following script into the folder of the response's
            // gstory_id, so the next script can load from local storage. The download results are
            // ignored.
            if (res.ContainsKey("following_next_script_id") && res["following_next_script_id"] != null) {
                MTitleDto titleDto = MasterDao.MTitleDao.GetDto(SessionData.Get<int>(SessionDataKey.TITLE_ID));
                Dictionary<string, object> IdList = res["following_next_script_id"] as Dictionary<string, object>;
                foreach (object scriptId in IdList.Values) {
                    string dlUrl = string.Format("{0}contents/{1}/gstory/{2}/scripts/{3}.bytes",
                                                MasterDao.SRC_DOMAIN, titleDto.DomainName, res["gstory_id"], scriptId.ToString());
                    string savePath = string.Format("{0}/Story/{1}/{2}/{3}.bytes", VCPlugin.GetPersistentDataPath(),
                                                    SessionData.Get<int>(SessionDataKey.TITLE_ID), res["gstory_id"], scriptId.ToString());

                    StartCoroutine(CommonWebRequest.Download(dlUrl, savePath,
                                                             delegate(bool result) {
                        
                    }, true));
                    }
            }
            // Runs for every response, including responses with no following scripts.
            StoryDownloadController.Parse2Session(res);
        }, true);

        while (process.MoveNext()) {
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Swaps in a fresh TextProgress and turns off chat scrolling while the result dialogs are
    /// open, then restores the original progress object and scrolling. The secret dialog is always
    /// shown; the love dialog is skipped only when the next play is a free play.
    /// </summary>
    IEnumerator AfterScriptLoad(PersonalConfig config) {
        TextProgress orginTextProgress = _Handler.Progress;
        _Handler.OnReceiveTextProgress(new TextProgress());
        ChatDialog.Singleton().DisableScroll();

        NSecretDialog.Singleton().Show(config.ClearDialogNumber, config.SecretDialogNumber);
        while (NSecretDialog.Singleton().IsShowing()) {
            yield return 0;
        }

        // Both FALSE and any other non-TRUE Tribool value count as not free, so the love dialog is
        // shown for them.
        if (config.IsNextFreePlay != Config.Tribool.TRUE) {
            if (startFromFree) {
                startFromFree = false;
            }
            NLoveDialog.Singleton().Show(config.Score, config.BranchScore);
            while (NLoveDialog.Singleton().IsShowing()) {
                yield return 0;
            }
        }
        _Handler.OnReceiveTextProgress(orginTextProgress);
        ChatDialog.Singleton().EnableScroll();
    }

    /// <summary>
    /// Merges incoming next-story data into the handler's live config. If a next script id is
    /// present, the live config is retargeted to the next gstory type, script and scenario, and the
    /// resource status is reset for that script. Otherwise the handler is finished when the config
    /// says so. Both the story resource and StoryEnd call this method.
    /// </summary>
    void OnCheckedNextStory(Config config) {
        Log.Singleton().Info = "OnCheckedNextStory(): " + config.ToString();
        Config srcConfig = _Handler.GetConfig();
        srcConfig.Merge(config);
        PersonalConfig pc = srcConfig as PersonalConfig;
        if (pc == null) {
            Debug.LogError("INVALID config: " + pc);
            return;
        }
        if (!string.IsNullOrEmpty(pc.NextScriptId)) {
            srcConfig.GstoryTypeId = pc.NextGstoryTypeId;
            srcConfig.GotoScenarioId = pc.NextScriptId;
            // NextScenarioId is stored as a string and converted to int; a value such as "42"
            // becomes 42.
            pc.MScenarioId = Convert.ToInt32(pc.NextScenarioId);
            _StoryResource.ClearCurrentStatus(pc.NextScriptId);
            Log.Singleton().Info = "GOTO: " + srcConfig.GstoryTypeId + "." + srcConfig.GotoScenarioId + "." + pc.MScenarioId;
        } else if (pc.IsGoingToFinish()) {
            _Handler.Finish();
        } else {
            Debug.LogError("NO HANDLING");
        }
    }
    
    /// <summary>
    /// Any tap on the story hides the chat menu straight away and returns false to the engine.
    /// </summary>
    private bool OnPressAnywhere() {
        ChatMenuDialog.Singleton().HideSoon();
        return false;
    }

    /// <summary>
    /// Builds the story-end request. choice_answer is included only when the player made at least
    /// one choice. The reward flag is always sent as 1. The coroutine waits until StoryEnd
    /// completes.
    /// </summary>
    public IEnumerator OnEndScript(Config config) {
        PersonalConfig pc = config as PersonalConfig;
        Dictionary<string,object> sendDic = new Dictionary<string,object>();
        Dictionary<string,object> choice = new Dictionary<string,object>();
        choice = _Handler.PlayerChoiced;
        if(choice != null && choice.Count>0 ) {
            sendDic.Add("choice_answer",choice);
        }
        sendDic.Add("gstory_id", config.GstoryTypeId);
        sendDic.Add("scenario_id", pc.MScenarioId);
        sendDic.Add("title_id", SessionData.Get<int>(SessionDataKey.TITLE_ID));
        sendDic.Add("reward_chapter_appli_flag", 1);
        yield return StartCoroutine(StoryEnd(sendDic, config));
    }

    /// <summary>
    /// The response callback stores the new SCENARIO_ID from next_scenario_id, parses the response
    /// into the config, and then decides the next step through OnCheckedNextStory. The restart flag
    /// is cleared even when no response arrives, but the dialog reset and UI clear happen only
    /// after a non-empty response.
    /// </summary>
    private IEnumerator StoryEnd(Dictionary<string, object> sendDic, Config config) {
        string resData = string.Empty;
        IEnumerator process = CommonWebRequest.Api("/api/story_end_api.php", sendDic, delegate (string response) {
            resData = response;
            Dictionary<string, object> res = null;
            res = MiniJson.Deserialize(resData) as Dictionary<string, object>;
            SessionData.Set<int>(SessionDataKey.SCENARIO_ID, Convert.ToInt32(res["next_scenario_id"]));
            config.Parse(res);
            OnCheckedNextStory(config);
        }, true);

        while (process.MoveNext()) {
            yield return null;
        }
        SessionData.Set<bool>(SessionDataKey.CHAT_STORY_RESTART_FLAG, false);
        if (string.IsNullOrEmpty(resData)) {
            yield break;
        }
        ChatDialog._Y = -60.0f;
        ChatDialog.isSpace = false;

        if (SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG)) {
            ComicController.Singleton().ClearDialog();
        } else {
            ChatController.Singleton().ClearDialog();
        }
        yield return null;
	}

   /// <summary>
   /// Resets the popup dialog type to 0 and saves the destination for OnGotoAnotherScene. It then
   /// asks the active UI controller to read the next chapter.
   /// </summary>
   private void OnReceiveFinish(FinishSetting finish) {
        PersonalConfig config = _Handler.GetConfig() as PersonalConfig;
        config.IsPopupDialogType = 0;
        _FinishDestination = finish.Destination;
        if (SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG)) {
            ComicController.Singleton().ReadNextChapter();
        } else {
            ChatController.Singleton().ReadNextChapter();
        }
    }
    
    /// <summary>
    /// Clears the play-end dialog flag and marks the next start as coming from free play;
    /// AfterScriptLoad reads and clears that mark.
    /// </summary>
    public void WebviewClose() {
        _PlayEndDialopFlag = false;
        startFromFree = true;
    }
    
    public void FinishDialogShow() {
        if(playbackStarted){
            NFinishDialog.Singleton().Show();
        }
    }

    /// <summary>
    /// With no stored destination, it runs the clear flow. STORY_SELECT and any destination not
    /// listed reset the tutorial flag and load the stored scene, or HomeScene. EXTRA_SELECT,
    /// SELECT, ITEM_VIEW and COMPLETE_PANEL start no scene change here.
    /// </summary>
    private void OnGotoAnotherScene(Config config) {
        if (_FinishDestination == default(FinishDestination)) {
            StartCoroutine(GoingToOtherScene(config as PersonalConfig));
        } else {
            switch (_FinishDestination) {
                case FinishDestination.STORY_SELECT:
                    if (SessionData.Get<bool>(SessionDataKey.TUTORIAL_START_FLAG, false)) {
                        SessionData.Set<bool>(SessionDataKey.TUTORIAL_START_FLAG, false);
                    }
                    StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
                    return;
                case FinishDestination.EXTRA_SELECT:
                    break;
                case FinishDestination.SELECT:
                    break;
                case FinishDestination.ITEM_VIEW:
                    break;
                case FinishDestination.COMPLETE_PANEL:
                    break;
                default:
                    if (SessionData.Get<bool>(SessionDataKey.TUTORIAL_START_FLAG, false)) {
                        SessionData.Set<bool>(SessionDataKey.TUTORIAL_START_FLAG, false);
                    }
                    StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
                    return;
            }
        }
    }

    /// <summary>
    /// The clear flow. Unless the return button was used, it shows the love dialog only when free
    /// play has ended, then the secret dialog. It closes the masking transition and waits 0.3 s,
    /// counts the clear, and sets up routing for the title scene. It always finishes by loading
    /// ClearPopupScene.
    /// </summary>
    public IEnumerator GoingToOtherScene(PersonalConfig config) {
        // 戻るボタンから戻っていない場合
        if (!_returnFlag) {

            MGstoryDto Gstorydto = MasterDao.MGstoryDao.GetDto(config.GstoryId);
            MGstoryDto NextGstorydto = null;
            if (!string.IsNullOrEmpty(config.NextGstoryTypeId)) {
                NextGstorydto = MasterDao.MGstoryDao.GetDto(Convert.ToInt32(config.NextGstoryTypeId));
            }

            if (config.IsFreePlayEnd == Config.Tribool.TRUE) {
                NLoveDialog.Singleton().Show(config.Score, config.BranchScore);
                while (NLoveDialog.Singleton().IsShowing()) {
                    yield return 0;
                }
            }

            NSecretDialog.Singleton().Show(config.ClearDialogNumber, config.SecretDialogNumber);
            while (NSecretDialog.Singleton().IsShowing()) {
                yield return 0;
            }

            MaskingTransitionPlayer.Singleton().Close();
            yield return new WaitForSeconds(0.3f);

            // ストーリークリア数をPermanentData へ記録
            if (VCPermanentData.HasKeyAndNullOrEmptyCheck("STORY_CLEAR_COUNT")) {
                // The stored count is text: "4" becomes "5". A missing or empty value starts the
                // count at "1".
                int value = int.Parse(VCPermanentData.GetData("STORY_CLEAR_COUNT")) + 1;
                VCPermanentData.SetData("STORY_CLEAR_COUNT", value.ToString());
            } else {
                VCPermanentData.SetData("STORY_CLEAR_COUNT", "1");
            }

            // The first clear after the tutorial ends the tutorial. It clears the tutorial and
            // popup flags, reports the tutorial end, and routes to the current title's story tab
            // in the title scene.
            if (SessionData.Get<bool>(SessionDataKey.TUTORIAL_START_FLAG, false)) {
                SessionData.Set<bool>(SessionDataKey.TUTORIAL_START_FLAG, false);
                SessionData.Set<int>(SessionDataKey.WEBVIEW_POPUP_FLAG, 0);
                AdjustSettings.TrackEventTutorialEnd(SessionData.Get<int>(SessionDataKey.TITLE_ID));
                SessionData.Set<SceneName>(SessionDataKey.SCENE_NAME, SceneName.TitleScene);
                SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, SessionData.Get<int>(SessionDataKey.TITLE_ID));
                SessionData.Set<int>(SessionDataKey.TITLE_SCENE_SELECT_TAB_FROM_WEBVIEW, (int)TitleContent.TabKind.STORY);
                bool isTutorial = UserDao.GetDtoTutoriaDisplay(TutorialType.TitleSceneFirstTime, SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1));
                if (isTutorial) {
                    yield return StartCoroutine(TutorialUpdateDao.Using(TutorialType.TitleSceneFirstTime, true, SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1)));
                }
            } else {
                var genreTypeMap = MasterDao.MGenreDao.GetGenreTypeMap();
                int genreType = genreTypeMap[Gstorydto.GenreId];
                // Routes to the title scene only for story type 1, and then only when the genre's
                // type is not 3 or the genre id is 7. For example, story type 1 whose genre has
                // type 3 routes only if its GenreId is 7.
                if ((Gstorydto.StoryType == 1 && genreType != 3)
                   || (Gstorydto.StoryType == 1 && Gstorydto.GenreId == 7)) {
                    SessionData.Set<SceneName>(SessionDataKey.SCENE_NAME, SceneName.TitleScene);
                    SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, SessionData.Get<int>(SessionDataKey.TITLE_ID));
                    SessionData.Set<int>(SessionDataKey.TITLE_SCENE_SELECT_TAB_FROM_WEBVIEW, (int)TitleContent.TabKind.STORY);
                    SessionData.Set<int>(SessionDataKey.WEBVIEW_POPUP_FLAG, 0);
                    // Preselects the character of the next gstory, but only when the config names
                    // a next gstory type.
                    if (NextGstorydto != null) {
                        SessionData.Set<int>(SessionDataKey.TITLE_SCENE_SELECT_CHARA, NextGstorydto.CharaId);
                    }
                }

                // Marks the title-scene first-time tutorial as used when it is still due, waiting
                // for that update before the scene change.
                bool isTutorial = UserDao.GetDtoTutoriaDisplay(TutorialType.TitleSceneFirstTime, SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1));
                if (isTutorial) {
                    yield return StartCoroutine(TutorialUpdateDao.Using(TutorialType.TitleSceneFirstTime, true, SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1)));
                }
            }
        }
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.ClearPopupScene));
    }
    
    /// <summary>
    /// Re-enables the graphics root of whichever mode is active and sets _returnFlag so the clear
    /// flow is skipped. It resets the dialog offset and spacing, then finishes the handler, which
    /// leads on to the scene change.
    /// </summary>
    public void onClickReturnButton() {
        if (SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG)) {
            ComicController.enableGraphicsRoot();
        } else if (SessionData.Get<bool>(SessionDataKey.CHAT_STORY_FLAG)) {
            ChatController.enableGraphicsRoot();
        }
        _returnFlag = true;
        ChatDialog._Y = -60.0f;
        ChatDialog.isSpace = false;
        _Handler.Finish();
    }
}
