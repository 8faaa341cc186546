/*
 * Hosts the script engine's site side for novel-mode story playback in Unity. Awake installs the
 * site config classes nested below and a story resource into the engine's static slots. The engine
 * then calls OnEngineAwake, which passes story parameters built from session data, and
 * OnEngineStart, where this class registers its callbacks and hands over a play setting forced to
 * novel mode. Around each script, the class downloads the script and materials, calls the story
 * start and end APIs, and shows the secret and love dialogs. The story-end answer is merged into
 * the current config to jump to the next script or finish. At finish, a scene transition is chosen
 * from the stored destination, and session flags are written for the clear popup scene.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using ScriptEngine;

/// <summary>
/// The engine reaches this instance through HierarchyBuilder.MainController, which Awake sets to
/// it.
/// </summary>
public class ScriptEngineNovelController : MonoBehaviour, global::ScriptEngine.Site.IController
{
  // ScriptEngine
  public enum ControllState {
    /// <summary>
    /// State starts at NONE, the enum's zero value. Awake moves it to PREPARING, and the end of
    /// OnEngineStart moves it to READY.
    /// </summary>
    NONE, PREPARING, READY
  }
  public ControllState State { get; private set; }
  /// <summary>
  /// True only once OnEngineStart has registered every handler callback and passed the play
  /// setting.
  /// </summary>
  public bool IsReady { get { return State == ControllState.READY; } }

  /// <summary>
  /// Keeps DownloadCurrentStory to one script download at a time. It is set before the download
  /// starts and cleared in the download callback, whether the download succeeded or failed.
  /// </summary>
  public bool isTry = false;

  static private ScriptEngineNovelController _Instance;
  /// <summary>
  /// Looks up the scene's instance with FindObjectOfType on first use and caches it. It returns
  /// null when none exists. Unity's overloaded null check makes it search again once the cached
  /// object has been destroyed.
  /// </summary>
  public static ScriptEngineNovelController Singleton() {
    if (_Instance == null) {
      _Instance = FindObjectOfType<ScriptEngineNovelController>();
    }
    return _Instance;
  }

  private StoryHandler _Handler;
  private bool _PlayEndDialopFlag = false;
  private PersonalStoryResource _StoryResource;

  /// <summary>
  /// Written by OnReceiveFinish and read by OnGotoAnotherScene to decide between the next chapter
  /// and a scene load.
  /// </summary>
  private FinishDestination _FinishDestination;

  /// <summary>
  /// Set by WebviewClose and cleared again in AfterScriptLoad when the loaded script is not a next
  /// free play.
  /// </summary>
  private bool startFromFree = false;
  /// <summary>
  /// Becomes true in OnAfterScriptLoad. Until then, FinishDialogShow does nothing.
  /// </summary>
  private bool playbackStarted = false;

  #region ScriptEngine implements
  private void OnDestroy() {
    StoryDownloadController.ClearNovelModeSession();
  }

  /// <summary>
  /// Replaces every engine config singleton with the site classes nested below. It keeps its own
  /// typed reference to the story resource so OnEngineStart can attach OnCheckedNextStory to it.
  /// </summary>
  private void Awake() {
    State = ControllState.PREPARING;
    global::ScriptEngine.HierarchyBuilder.MainController = this;
    global::ScriptEngine.Config.Instance = new PersonalConfig();
    global::ScriptEngine.Site.DisplayConfig.Instance = new PersonalDisplayConfig();
    global::ScriptEngine.Site.TextBoxConfig.Instance = new PersonalTextBoxConfig();
    global::ScriptEngine.Site.SelectorConfig.Instance = new PersonalSelectorConfig();
    global::ScriptEngine.Site.HistoryConfig.Instance = new PersonaHistoryConfig();
    global::ScriptEngine.Site.ErrorConfig.Instance = new PersonaErrorConfig();
    global::ScriptEngine.Site.SystemConfig.Instance = new PersonalSystemConfig();
    _StoryResource = new PersonalStoryResource();
    global::ScriptEngine.StoryResource.Instance = _StoryResource;
    startFromFree = false;
    playbackStarted = false;

    DlcVersionListData.Reset();
  }

  /// <summary>
  /// Called by the engine; it only refreshes the story parameters in the engine's permanent memory.
  /// </summary>
  public void OnEngineAwake() {
    InitializeParams();
  }

  /// <summary>
  /// Hooks each engine-to-site callback to a handler in this class, except movie playback, which
  /// goes back to the handler's default. The loaded play setting has its mode overwritten to novel
  /// before the handler receives it. READY is set before the story delegates are installed.
  /// </summary>
  public void OnEngineStart(global::ScriptEngine.Config config) {
    _Handler = global::ScriptEngine.StoryHandler.Singleton();
    _Handler.Engine2Site.OnBeforeLoadScript = OnBeforeLoadScript;
    _Handler.Engine2Site.OnAfterLoadScript = OnAfterScriptLoad;
    _Handler.Engine2Site.OnDispatchFinishSetting = OnReceiveFinish;
    _Handler.Engine2Site.OnGotoAnotherScene = OnGotoAnotherScene;
    _Handler.Engine2Site.OnPressAnywhere = OnPressAnywhere;
    _Handler.Engine2Site.OnPlayMovie = _Handler.PlayMovieDefault;

    _StoryResource.OnCheckedNextStory = OnCheckedNextStory;

    // 再生設定読込: アプリケーションの状態に依存する
    PlaySetting setting = PlaySetting.Load();
    setting.PlayMode = PlaySetting.E_PlayMode.novel;
    _Handler.OnReceivePlaySetting(setting);

    State = ControllState.READY;

    //再生準備
    NovelController.Singleton().SetStoryDelegates();
  }
  #endregion

  //小説再生する際に必要な情報を、onEngineAwakeで渡しておくが、
  //店舗が指定したゲーム再生画面の為engineAwake時には必要な情報を持ってないので、
  //別なところでデータを受け渡す
  /**
   * 必要なのは
   * 　・主人公プロフィール
   * 　・コンテンツ名(タイトル名)
   * */
  public void InitializeParams() {
    // The script id is read as an int from the session and sent to the engine as a string under
    // scenario_id.
    string storyId = SessionData.Get<int>(SessionDataKey.SCRIPT_ID).ToString();

    // Mixes keys named by the engine config (uid and gstory type) with literal keys. The whole
    // dictionary is rebuilt on every call.
    Dictionary<string, object> params_ = new Dictionary<string, object>();
    params_.Add(global::ScriptEngine.Config.Instance.DLAP_UID_PARAM, SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.UID));
    params_.Add("first_name", UserDao.FirstName);
    params_.Add("last_name", UserDao.LastName);

    // For title 12 and gstory 34 this gives "<persistent path>/Story/12/34/". DownloadCurrentStory
    // and StoryStart save script files under the same layout.
    params_.Add("temp_dir", string.Format("{0}/Story/{1}/{2}/"
      , SolteDor.VCPlugin.GetPersistentDataPath()
      , SessionData.Get<int>(SessionDataKey.TITLE_ID)
      , SessionData.Get<int>(SessionDataKey.GSTORY_ID))
      );

    // Title folder under the DLC save root. DownloadMaterials refreshes this folder's access time.
    params_.Add("temp_audio_dir", string.Format("{0}{1}/", SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT, SessionData.Get<int>(SessionDataKey.TITLE_ID)));
    params_.Add("bgm_flag", 1);
    // Passes 1, 9 and int.MinValue as the fallbacks for gstory type, branch score and score.
    params_.Add(global::ScriptEngine.Config.Instance.GSTORY_TYPE_PARAM, SessionData.Get<int>(SessionDataKey.GSTORY_ID, 1));
    params_.Add("scenario_id", storyId);
    params_.Add("branch_score", SessionData.Get<int>(SessionDataKey.BRANCH_SCORE, 9));
    params_.Add("score", SessionData.Get<int>(SessionDataKey.SCORE, int.MinValue));
    params_.Add("title_id", SessionData.Get<int>(SessionDataKey.TITLE_ID));
    params_.Add("domain", "https://story.example");
    params_.Add("recommend_count", 0);
    params_.Add("rating_popup_flag", 0);
    params_.Add("next_popup_flag", 0);
    params_.Add("gstory_popup_flag", 0);
    params_.Add("m_scenario_id", SessionData.Get<int>(SessionDataKey.SCENARIO_ID));
    params_.Add("language","English");

    // Stores the parameters under "Story", replacing whatever the previous call stored.
    global::ScriptEngine.PermanentMemory.Singleton().Set("Story", params_);
  }


  #region handler
  /// <summary>
  /// Starts a background download of the current script unless its gstory type is marked in the
  /// bulk-download prefs; it does not wait for it. Convert.ToInt32 throws when GstoryTypeId is not
  /// numeric. The 10 ms sleep blocks the calling thread.
  /// </summary>
  private void OnBeforeLoadScript(global::ScriptEngine.Config config) {

    if (!PrefsCustomData.IsCheckData("BULK_DOWNLOAD_DATA",
                                     System.Convert.ToInt32(config.GstoryTypeId))) {
      StartCoroutine(DownloadCurrentStory(config.GstoryTypeId, config.GotoScenarioId, config.DlapUid));
    }

    System.Threading.Thread.Sleep(10);
  }

  /// <summary>
  /// Gathers the non-zero download group ids of the current title and gstory, then repeats
  /// ConnectStartAsync until a callback reports a result other than Downloading. It then touches
  /// the current title's DLC folder and scans every folder under the DLC root. Folders whose last
  /// access date IsDeleteCheck judges older than the keep days are queued for deletion, along with
  /// the group ids of that title's gstories.
  /// </summary>
  public IEnumerator DownloadMaterials() {
    bool isDlFinish = false;

    MTitleDto titleDto = MasterDao.MTitleDao.GetDto(SessionData.Get<int>(SessionDataKey.TITLE_ID));
    MGstoryDto gstoryDto = MasterDao.MGstoryDao.GetDto(SessionData.Get<int>(SessionDataKey.GSTORY_ID));

    List<Int32> DownloadGroupList = new List<Int32>();

    if (titleDto.DlGroupId != 0) {
      DownloadGroupList.Add(titleDto.DlGroupId);
    }

    if (gstoryDto.DlGroupId != 0) {
      DownloadGroupList.Add(gstoryDto.DlGroupId);
    }

    SolteDor.VCDownloadUtility.VCDownloadApiHandler dlcHandler = new SolteDor.VCDownloadUtility.VCDownloadApiHandler(DownloadGroupList);
    // When a pass ends with no callback reporting a result other than Downloading, the handler
    // connects again.
    while (!isDlFinish) {
      yield return StartCoroutine(dlcHandler.ConnectStartAsync((info) => {
        if (info.result != SolteDor.VCDownloadUtility.VCDownloadApiHandler.Result.Downloading) {
          isDlFinish = true;
          Debug.LogError("y---------- Download Comp");
        }
      }));
    }

    if (isDlFinish) {

      // The current title's folder gets a fresh access time before the scan, so the scan below
      // cannot judge it stale.
      if (System.IO.Directory.Exists(SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/")) {
        System.IO.Directory.SetLastAccessTime(SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/", System.DateTime.Now);
      }

      string[] folders = System.IO.Directory.GetDirectories(SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT);
      List<Int32> DeleteGroupList = new List<Int32>();

      bool deleteFrag = false;
      foreach (string folder in folders) {
        // The last access date is passed as a "yyyyMMdd" string together with the keep-days count.
        if (FileUtility.IsDeleteCheck(System.IO.Directory.GetLastAccessTime(folder).ToString("yyyyMMdd"), MasterDao.MCacheStoryResourceKeepDays)) {

          deleteFrag = true;

          // Splits on '/' only and takes the last segment as a title id. For ".../dlc/12" that is
          // 12. A non-numeric folder name makes Convert.ToInt32 throw.
          var arry = folder.Split('/');
          if (arry.Length > 0) {
            DeleteGroupList.Add(Convert.ToInt32(arry[arry.Length - 1]));
            IList<MGstoryDto> dtos = MasterDao.MGstoryDao.GetDtoListTitle(Convert.ToInt32(arry[arry.Length - 1]));
            foreach (MGstoryDto dto in dtos) {
              if (dto.DlGroupId != 0) {
                DeleteGroupList.Add(dto.DlGroupId);
              }
            }
          }
        }
      }

      if (deleteFrag) {
        SolteDor.VCDownloadUtility.VCDownloadApiHandler deleteHandler = new SolteDor.VCDownloadUtility.VCDownloadApiHandler(DeleteGroupList);
        yield return StartCoroutine(deleteHandler.DeleteStartAsync());
      }
    }

  }

  /// <summary>
  /// Builds the URL from the source domain, the title's domain name, the gstory type id and the
  /// script id. For domain "abc", type "3" and script "105" the path part is
  /// "contents/abc/gstory/3/scripts/105.bytes". The URL uses the config's gstory type, while the
  /// save path uses the session's GSTORY_ID. The method returns after one frame without waiting for
  /// the download.
  /// </summary>
  public IEnumerator DownloadCurrentStory(string GstoryTypeId, string ScriptId, string uid) {
    MTitleDto titleDto = MasterDao.MTitleDao.GetDto(SessionData.Get<int>(SessionDataKey.TITLE_ID));

    string dlUrl = "";

    dlUrl = string.Format("{0}contents/{1}/gstory/{2}/scripts/{3}.bytes", MasterDao.SRC_DOMAIN, titleDto.DomainName, GstoryTypeId, ScriptId);

    string savePath = "";

    savePath = string.Format("{0}/Story/{1}/{2}/{3}.bytes"
      , SolteDor.VCPlugin.GetPersistentDataPath()
      , SessionData.Get<int>(SessionDataKey.TITLE_ID)
      , SessionData.Get<int>(SessionDataKey.GSTORY_ID)
      , ScriptId);

    // A call made while an earlier download is still running does nothing. If a download fails,
    // the scene stored in the session is loaded, with the home scene as the fallback.
    if (!isTry) {
      isTry = true;
      StartCoroutine(CommonWebRequest.Download(dlUrl, savePath, (result) => {
        if (!result) {
          StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
        }
        isTry = false;
      }, true));
    }
    yield return null;
  }




  /// <summary>
  /// Starts the material download, marks playback as started, drops the next-free-story preview
  /// data and clears story caches unless bulk data exists. It then starts StoryStart and
  /// AfterScriptLoad side by side, and neither is awaited. When the config is not a PersonalConfig,
  /// reading MScenarioId throws.
  /// </summary>
  private void OnAfterScriptLoad(global::ScriptEngine.Config config) {
    PersonalConfig config_ = config as PersonalConfig;
    Debug.Log("OnAfterScriptLoad(): " + config_);

    StartCoroutine(DownloadMaterials());

    // NOTE: ゲーム進行の障害になるわけではないので、止めない
    playbackStarted = true;

    //次章のプレビューデータ(goto_scenario_id ~ magazine_icon_filename)の削除を行う
    if (SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck("NEXT_FREE_STORY_DATA")) {
      SolteDor.VCPermanentData.Delete("NEXT_FREE_STORY_DATA");
    }


    // StoryResouce関連のファイルを削除する ※新規ファイルを保存した後にラップアップスキャンすると
    // 保護キーの空文字列削除のタイミングで削除されて古いファイルがのこる。その為 スクリプトロード時に削除するように修正

    if (!PrefsCustomData.IsCheckData("BULK_DOWNLOAD_DATA",
                                     Convert.ToInt32(config.GstoryTypeId))) {
      _StoryResource.DeleteCaches();
    }

    // The start API request carries only the scenario id taken from the config.
    Dictionary<string, object> sendDic = new Dictionary<string, object>();
    sendDic.Add("scenario_id", config_.MScenarioId);


    #region キャラの情報を取得するためにScriptStartAPIを叩かなくてはならなくなったので

    StartCoroutine(StoryStart(sendDic, config));

    #endregion

    StartCoroutine(AfterScriptLoad(config as PersonalConfig));
  }

  /// <summary>
  /// Steps the request enumerator by hand, one frame per step, so anything it yields is used only
  /// as a frame wait. In the response callback, story names go to ShortCutStoryHelper only when
  /// both name keys exist. Each listed following script is prefetched with its result ignored, and
  /// the whole response is then parsed into the session.
  /// </summary>
  public IEnumerator StoryStart(Dictionary<string, object> sendDic, Config config) {
    var process = CommonWebRequest.Api("/api/story_start_api.php", sendDic, (response) => {
      var resp = MiniJson.Deserialize(response) as Dictionary<string, object>;

      if (resp.ContainsKey("contents_name") && resp.ContainsKey("story_name")) {
        ShortCutStoryHelper.SetStory(resp);
      }

      if (resp.ContainsKey("following_next_script_id") && resp["following_next_script_id"] != null) {
        MTitleDto titleDto = MasterDao.MTitleDao.GetDto(SessionData.Get<int>(SessionDataKey.TITLE_ID));
        // Only the values of the following-script map are used as script ids; the keys are
        // ignored. Those files are saved under the response's gstory_id.
        Dictionary<string, object> following_next_script_id = resp["following_next_script_id"] as Dictionary<string, object>;
        foreach (object script_id in following_next_script_id.Values) {
          string dlUrl = string.Format("{0}contents/{1}/gstory/{2}/scripts/{3}.bytes", MasterDao.SRC_DOMAIN, titleDto.DomainName, resp["gstory_id"], script_id.ToString());
          string savePath = string.Format("{0}/Story/{1}/{2}/{3}.bytes"
                                          , SolteDor.VCPlugin.GetPersistentDataPath()
                                          , SessionData.Get<int>(SessionDataKey.TITLE_ID)
                                          , resp["gstory_id"]
                                          , script_id.ToString()
                                          );
          StartCoroutine(CommonWebRequest.Download(dlUrl, savePath, (result) => { }, true));
        }
      }

      StoryDownloadController.Parse2Session(resp);
    }, true, null);
    while (process.MoveNext()) {
      yield return null;
    }
    yield return null;
  }

  /// <summary>
  /// Swaps a fresh TextProgress into the handler and disables the menu and scrolling while the
  /// dialogs are up. The saved progress, menu and scrolling are restored only after both dialogs
  /// have closed.
  /// </summary>
  private IEnumerator AfterScriptLoad(PersonalConfig config) {
    global::ScriptEngine.TextProgress progress = _Handler.Progress;
    _Handler.OnReceiveTextProgress(new global::ScriptEngine.TextProgress());
    NovelMenuDialog.Singleton().DiActive();

    NovelDialog.Singleton().DisableScroll();

    //シークレット判定
    NSecretDialog.Singleton().Show(config.ClearDialogNumber, config.SecretDialogNumber);
    while (NSecretDialog.Singleton().IsShowing()) {
      yield return 0;
    }

    // Anything other than TRUE, including an undecided value, shows the love dialog.
    if (config.IsNextFreePlay != Config.Tribool.TRUE) {
      if (startFromFree) {
        startFromFree = false;
      }
      //tutorial以外のシナリオであったときに好感度を表示する
      NLoveDialog.Singleton().Show(config.Score, config.BranchScore);
      while (NLoveDialog.Singleton().IsShowing()) {
        yield return 0;
      }
    }



    _Handler.OnReceiveTextProgress(progress);
    NovelMenuDialog.Singleton().Active();

    NovelDialog.Singleton().EnableScroll();
  }

  /// <summary>
  /// Merges the incoming config into the handler's current one. If the merged config is not a
  /// PersonalConfig, it logs and stops. A next script id redirects playback by rewriting the gstory
  /// type, script and scenario id and resetting the resource status for that script. Otherwise it
  /// finishes if the config says so, and in the remaining case it only logs.
  /// </summary>
  private void OnCheckedNextStory(Config config) {
    Log.Singleton().Info = "OnCheckedNextStory(): " + config.ToString();
    Config currentConfig = _Handler.GetConfig();
    currentConfig.Merge(config);
    PersonalConfig mergedConfig = currentConfig as PersonalConfig;
    if (mergedConfig == null) {
      Debug.LogError("INVALID config: " + mergedConfig);
      return;
    }
    if (!string.IsNullOrEmpty(mergedConfig.NextScriptId)) {
      // NOTE: 途中読込では有り得ないパターンだが、念の為
      currentConfig.GstoryTypeId = mergedConfig.NextGstoryTypeId;
      currentConfig.GotoScenarioId = mergedConfig.NextScriptId;
      // Convert.ToInt32 turns a null NextScenarioId into 0 and throws on non-numeric text.
      mergedConfig.MScenarioId = Convert.ToInt32(mergedConfig.NextScenarioId);

      _StoryResource.ClearCurrentStatus(mergedConfig.NextScriptId);
      Log.Singleton().Info = "GOTO: " + currentConfig.GstoryTypeId + "." + currentConfig.GotoScenarioId + "." + mergedConfig.MScenarioId;
    } else if (mergedConfig.IsGoingToFinish()) {
      _Handler.Finish();
    } else {
      //NOTE: ここで止めないこと
      Debug.LogError("NO HANDLING");
    }
  }

  /// <summary>
  /// Hides the menu and returns false in every case.
  /// </summary>
  private bool OnPressAnywhere() {
    NovelMenuDialog.Singleton().HideSoon();
    return false;
  }

  /// <summary>
  /// The player's choices are sent only when at least one exists. The reward flag is always 1. A
  /// config that is not a PersonalConfig makes reading MScenarioId throw.
  /// </summary>
  public IEnumerator OnEndScript(Config config) {
    PersonalConfig pc = config as PersonalConfig;
    Dictionary<string, object> sendDic = new Dictionary<string, object>();
    Dictionary<string, object> choice = new Dictionary<string, object>();
    choice = _Handler.PlayerChoiced;

    if (choice != null && choice.Count > 0) {
      sendDic.Add("choice_answer", choice);
    }
    sendDic.Add("gstory_id", config.GstoryTypeId);
    sendDic.Add("scenario_id", pc.MScenarioId);
    sendDic.Add("title_id", SessionData.Get<int>(SessionDataKey.TITLE_ID));

    sendDic.Add("reward_chapter_appli_flag", 1);

    yield return StartCoroutine(StoryEnd(sendDic, config));
  }
  /// <summary>
  /// The response is parsed into the same config object, which is then passed to
  /// OnCheckedNextStory, so the next-script or finish decision comes from the end API. If the
  /// callback never runs, resData stays empty and the coroutine ends early.
  /// </summary>
  IEnumerator StoryEnd(Dictionary<string, object> sendDic, Config config) {
    var resData = string.Empty;
    var process = CommonWebRequest.Api("/api/story_end_api.php", sendDic, (response) => {
      resData = response;
      Dictionary<string, object> resp = null;
      resp = MiniJson.Deserialize(resData) as Dictionary<string, object>;
      config.Parse(resp);
      OnCheckedNextStory(config);
    }, true, null);

    while (process.MoveNext()) {
      yield return null;
    }
    if (string.IsNullOrEmpty(resData)) {
      yield break;
    }
    yield return null;
  }

  /// <summary>
  /// Resets the popup type on the current config and records where the finish leads before
  /// NovelController reads the next chapter.
  /// </summary>
  private void OnReceiveFinish(FinishSetting finish) {
    PersonalConfig config = _Handler.GetConfig() as PersonalConfig;
    config.IsPopupDialogType = 0;
    _FinishDestination = finish.Destination;

    NovelController.Singleton().ReadNextChapter();
  }

  /// <summary>
  /// Re-arms startFromFree, which AfterScriptLoad clears on the next non-free script.
  /// </summary>
  public void WebviewClose() {
    _PlayEndDialopFlag = false;
    startFromFree = true;
  }

  /*
  * ダイアログは表示できるが、必要な時(→次の章で終了ダイアログが表示された時)に表示したいので、
  * */
  public void FinishDialogShow() {
    if (playbackStarted) {
      NFinishDialog.Singleton().Show();
    }
  }

  /// <summary>
  /// NEXT hands the config to NovelController to continue with the next chapter. STORY_SELECT and
  /// any unlisted destination clear the tutorial flag and load the session's scene, with the home
  /// scene as the fallback. The four listed selection and panel destinations do nothing here.
  /// </summary>
  private void OnGotoAnotherScene(Config config) {
    if (_FinishDestination != FinishDestination.NEXT) {
      switch (_FinishDestination) {
        case FinishDestination.STORY_SELECT:
          if (SessionData.Get<bool>(SessionDataKey.TUTORIAL_START_FLAG, false)) {
            SessionData.Set<bool>(SessionDataKey.TUTORIAL_START_FLAG, false);
          }
          StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
          break;
        case FinishDestination.EXTRA_SELECT:
        case FinishDestination.SELECT:
        case FinishDestination.ITEM_VIEW:
        case FinishDestination.COMPLETE_PANEL:
          break;
        default:
          if (SessionData.Get<bool>(SessionDataKey.TUTORIAL_START_FLAG, false)) {
            SessionData.Set<bool>(SessionDataKey.TUTORIAL_START_FLAG, false);
          }
          StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
          break;
      }
      return;
    }

    NovelController.Singleton().UrgeReadNextChapter(config as PersonalConfig);
  }

  /// <summary>
  /// Shows the love dialog only for a finished free play, then the secret dialog, waiting for each.
  /// It then closes the masking transition, waits 0.3 seconds and writes the popup flags. Next come
  /// the session settings for the tutorial or normal route, and finally the clear popup scene is
  /// loaded without being awaited.
  /// </summary>
  public IEnumerator GoingToOtherScene(PersonalConfig config) {
    MGstoryDto Gstorydto = MasterDao.MGstoryDao.GetDto(config.GstoryId);
    MGstoryDto NextGstorydto = null;
    if (!string.IsNullOrEmpty(config.NextGstoryTypeId)) {
      NextGstorydto = MasterDao.MGstoryDao.GetDto(Convert.ToInt32(config.NextGstoryTypeId));
    }

    #region 恋愛度
    if (config.IsFreePlayEnd == Config.Tribool.TRUE) {
      NLoveDialog.Singleton().Show(config.Score, config.BranchScore);
      while (NLoveDialog.Singleton().IsShowing()) {
        yield return 0;
      }
    }
    #endregion

    #region シークレット実績判定
    NSecretDialog.Singleton().Show(config.ClearDialogNumber, config.SecretDialogNumber);
    while (NSecretDialog.Singleton().IsShowing()) {
      yield return 0;
    }
    #endregion

    MaskingTransitionPlayer.Singleton().Close();

    yield return new WaitForSeconds(0.3f);

    SetClearPopupFlags(config);

    //■■チュートリアル判定■■
    if (SessionData.Get<bool>(SessionDataKey.TUTORIAL_START_FLAG, false)) {
      // On the tutorial route, the webview popup flag is reset and the next scene is set to the
      // title scene on tab 2 for the current title.
      SessionData.Set<bool>(SessionDataKey.TUTORIAL_START_FLAG, false);
      SessionData.Set<int>(SessionDataKey.WEBVIEW_POPUP_FLAG, 0);

      AdjustSettings.TrackEventTutorialEnd(SessionData.Get<int>(SessionDataKey.TITLE_ID));
      SessionData.Set<SceneName>(SessionDataKey.SCENE_NAME, SceneName.TitleScene);
      SessionData.Set<Int32>(SessionDataKey.TITLE_SCENE_TITLE_ID, SessionData.Get<Int32>(SessionDataKey.TITLE_ID));
      SessionData.Set<int>(SessionDataKey.TITLE_SCENE_SELECT_TAB_FROM_WEBVIEW, 2);

      // When the title scene's first-time tutorial is still to be shown, its tutorial state is
      // updated and awaited before leaving.
      var isTutorial = UserDao.GetDtoTutoriaDisplay(TutorialType.TitleSceneFirstTime, SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1));

      if (isTutorial == true) {
        yield return StartCoroutine(TutorialUpdateDao.Using(TutorialType.TitleSceneFirstTime, true,
                                    SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1)));
      }
    }
    else {
      var genreTypeMap = MasterDao.MGenreDao.GetGenreTypeMap();
      // Throws KeyNotFoundException if the gstory's genre id is missing from the map.
      int genreType = genreTypeMap[Gstorydto.GenreId];

      //フリープレイ
      if (Gstorydto.StoryType == 1
          && genreType != 3
          || Gstorydto.StoryType == 1
          && Gstorydto.GenreId == 7) {
        SessionData.Set<SceneName>(SessionDataKey.SCENE_NAME, SceneName.TitleScene);
        SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, SessionData.Get<int>(SessionDataKey.TITLE_ID));
        SessionData.Set<int>(SessionDataKey.TITLE_SCENE_SELECT_TAB_FROM_WEBVIEW, 2);
        SessionData.Set<int>(SessionDataKey.WEBVIEW_POPUP_FLAG, 0);

        // Preselects the next gstory's character only when a next gstory type was given.
        if (NextGstorydto != null) {
          SessionData.Set<int>(SessionDataKey.TITLE_SCENE_SELECT_CHARA, NextGstorydto.CharaId);
        }
      }

      var isTutorial = UserDao.GetDtoTutoriaDisplay(TutorialType.TitleSceneFirstTime, SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1));

      if (isTutorial == true) {
        yield return StartCoroutine(TutorialUpdateDao.Using(TutorialType.TitleSceneFirstTime, true,
                                    SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1)));
      }
    }

    //暗転して遷移する
    StartCoroutine(CommonSceneManager.LoadScene(SceneName.ClearPopupScene));
  }

  /// <summary>
  /// Sets the clear scene's popup flags from the story-end answer (normal mode sets them the same way).
  /// </summary>
  public static void SetClearPopupFlags(PersonalConfig config) {
    //■■レビュー促進済みかどうか■■
    #region 「遷移済みかどうかを」判定
    if (config.RatingPopup == 1) {
      //レビュー誘導ダイアログを表示する
      SessionData.Set<int>(SessionDataKey.REVIEW_GSTORY_ID, config.GstoryId);
      SessionData.Set<int>(SessionDataKey.REVIEW_POPUP_FLAG, 1);
    }
    #endregion

    //■■feed次話演出future配信済みかどうか■■
    if (config.NextPopup == 1) {
      //次話配信ダイアログを表示する。
      SessionData.Set<int>(SessionDataKey.SCENARIO_ID, int.Parse(config.NextScenarioId));
      // int.Parse above throws on a null or non-numeric NextScenarioId. Convert.ToInt32 here turns
      // a null NextGstoryTypeId into 0.
      SessionData.Set<int>(SessionDataKey.RECOMMEND_GSTORY_ID, config.GstoryId);
      SessionData.Set<int>(SessionDataKey.NEXT_GSTORY_ID, Convert.ToInt32(config.NextGstoryTypeId));
      SessionData.Set<int>(SessionDataKey.NEXT_POPUP_FLAG, 1);
    }

    //■■章紹介feed配信済みかどうか■■
    #region gstory_popup_flagを見て判定
    if (config.GstoryPopup == 1) {
      // If the play-limit check below also matches, it writes the same NEXT_CHAPTER_ID value,
      // because it requires equality with config.NextChapterId.
      SessionData.Set<int>(SessionDataKey.NEXT_CHAPTER_ID, config.NextChapterId);
      SessionData.Set<int>(SessionDataKey.CHAPTER_ID, config.ChapterId);
      SessionData.Set<int>(SessionDataKey.GSTORY_POPUP_FLAG, 1);
    }
    #endregion

    //■■次話が時間解放待ちかどうか■■
    PlayLimitInfoDto playLimit = StoryDetailDao.PlayLimitInfo;
    // Requires stored limit info with a non-zero next chapter equal to the config's. A limit of 8
    // with config 8 sets the flag; a config of 9 does not.
    if (playLimit != null && playLimit.NextChapterId != 0 && playLimit.NextChapterId == config.NextChapterId) {
      SessionData.Set<int>(SessionDataKey.NEXT_CHAPTER_ID, playLimit.NextChapterId);
      SessionData.Set<int>(SessionDataKey.PLAY_LIMIT_POPUP_FLAG, 1);
    }

    //■■レコメンド誘導済みかどうか■■
    if (config.RecommendCount != 0) {
      //レコメンド誘導対象話数を消化回数を保存しておき、ゲームクリア時にintで演算して

      #region プレイ終了時は「FLAG」を使用
      if (SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck("STORY_CLEAR_COUNT")) {
        // The clear counter is kept as a string and incremented on each counted clear. With "2"
        // stored and RecommendCount 3 it becomes "3", and 3 >= 3 shows the recommend popup only
        // when NextPopup is 0.
        int count = int.Parse(SolteDor.VCPermanentData.GetData("STORY_CLEAR_COUNT")) + 1;
        SolteDor.VCPermanentData.SetData("STORY_CLEAR_COUNT", count.ToString());

        if (int.Parse(SolteDor.VCPermanentData.GetData("STORY_CLEAR_COUNT")) >= config.RecommendCount
            && config.NextPopup == 0) {
          //推薦開始話数を超えていて、次話popupが表示されない場合、レコメンドを表示する
          SessionData.Set<int>(SessionDataKey.RECOMMEND_GSTORY_ID, config.GstoryId);
          SessionData.Set<int>(SessionDataKey.RECOMMEND_POPUP_FLAG, 1);
        }
      }
      #endregion
      #region Webviewを閉じる時に演算する場合
      else {
        // When the counter check fails, the counter starts at "1" and the recommend check is
        // skipped, so that clear never shows the recommend popup, even when RecommendCount is 1.
        SolteDor.VCPermanentData.SetData("STORY_CLEAR_COUNT", 1.ToString());
      }
      #endregion
    }
  }
  #endregion

  #region ScriptEngine.Site
  /// <summary>
  /// Fixed horizontal orientation, width fit and a 450 by 800 basic rect.
  /// </summary>
  public class PersonalDisplayConfig : global::ScriptEngine.Site.DisplayConfig {
    public override OrientationType Orientation {
      get {
        return OrientationType.HORIZONTAL;
      }
    }

    public override Config.DisplayFitCode DisplayFit {
      get {
        return Config.DisplayFitCode.WIDTH;
      }
    }

    public override Rect BasicSize {
      get {
        return new Rect(0, 0, 450, 800);
      }
    }
  }

  /// <summary>
  /// Fixed text box position, text colour and auto-advance and back wait values.
  /// </summary>
  public class PersonalTextBoxConfig : global::ScriptEngine.Site.TextBoxConfig {

    public override Color TextColor {
      get {
        return PortalConfig.STORY_TEXT_COLOR;
      }
    }

    public override Vector3 Position {
      get {
        return new Vector3(-200f, 125f, 0);
      }
    }

    public override float WaitAutoLow {
      get {
        return 100f;
      }
    }

    public override float WaitAutoNormal {
      get {
        return 30f;
      }
    }

    public override float WaitAutoHigh {
      get {
        return 10f;
      }
    }

    public override float WaitBack {
      get {
        return 10f;
      }
    }
  }

  /// <summary>
  /// Selector text colour from PortalConfig with the default style.
  /// </summary>
  public class PersonalSelectorConfig : global::ScriptEngine.Site.SelectorConfig {
    public override Color TextColor {
      get {
        return PortalConfig.SELECTOR_TEXT_COLOR;
      }
    }

    public override SelectorStyleType Style {
      get {
        return SelectorStyleType.DEFAULT;
      }
    }
  }

  /// <summary>
  /// History text colour from PortalConfig.
  /// </summary>
  public class PersonaHistoryConfig : global::ScriptEngine.Site.HistoryConfig {
    public override Color TextColor {
      get {
        return PortalConfig.HISTORY_TEXT_COLOR;
      }
    }
  }

  /// <summary>
  /// Error text colour from PortalConfig.
  /// </summary>
  public class PersonaErrorConfig : global::ScriptEngine.Site.ErrorConfig {
    public override Color TextColor {
      get {
        return PortalConfig.ERROR_TEXT_COLOR;
      }
    }
  }

  /// <summary>
  /// Returns the base class's language unchanged; the literal "English" in InitializeParams is set
  /// separately.
  /// </summary>
  public class PersonalSystemConfig : global::ScriptEngine.Site.SystemConfig {
    public override global::ScriptEngine.Site.Language Language {
      get {
        return base.Language;
      }
    }
  }
  #endregion
}
