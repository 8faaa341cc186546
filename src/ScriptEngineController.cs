using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ScriptEngine;
using ScriptEngine.Site;

/// <summary>
/// The play scene's controller in normal mode: the engine shows the story line by line with its
/// pictures in its own text box. This controller gives the engine the story parameters, downloads
/// the script when missing, sends the story end to the server and goes on to the clear scene. The
/// story start names the paid choices and the coupons held for them; paid choices go through the
/// choice answer API.
/// </summary>
public class ScriptEngineController : MonoBehaviour, IController
{
    /// <summary>Coupons the coupon list offers for a paid choice.</summary>
    public static IList<LCCouponInfoDto> CouponInfoList = new List<LCCouponInfoDto>();

    /// <summary>
    /// The paid choices from the story start: sheet id -> choice number (from 1) -> "heart" (its
    /// cost) and "consumed_flag".
    /// </summary>
    IDictionary<string, object> _SelectPay = new Dictionary<string, object>();

    static ScriptEngineController _Instance;
    StoryHandler _Handler;

    public static ScriptEngineController Singleton() {
        if (_Instance == null) {
            _Instance = FindObjectOfType<ScriptEngineController>();
        }
        return _Instance;
    }

    void Awake() {
        _Instance = this;
        HierarchyBuilder.MainController = this;
        Config.Instance = new PersonalConfig();
        StoryResource.Instance = new PersonalStoryResource();
    }

    public void OnEngineAwake() {
        int titleId = SessionData.Get<int>(SessionDataKey.TITLE_ID);
        int gstoryId = SessionData.Get<int>(SessionDataKey.GSTORY_ID);
        var p = new Dictionary<string, object>();
        p.Add(Config.Instance.DLAP_UID_PARAM, SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.UID));
        p.Add("first_name", UserDao.FirstName);
        p.Add("last_name", UserDao.LastName);
        p.Add("temp_dir", string.Format("{0}/Story/{1}/{2}/", SolteDor.VCPlugin.GetPersistentDataPath(), titleId, gstoryId));
        p.Add("temp_audio_dir", string.Format("{0}{1}/", SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT, titleId));
        p.Add(Config.Instance.GSTORY_TYPE_PARAM, gstoryId);
        p.Add("scenario_id", SessionData.Get<int>(SessionDataKey.SCRIPT_ID).ToString());
        p.Add("branch_score", SessionData.Get<int>(SessionDataKey.BRANCH_SCORE, 9));
        p.Add("score", SessionData.Get<int>(SessionDataKey.SCORE, int.MinValue));
        p.Add("title_id", titleId);
        p.Add("m_scenario_id", SessionData.Get<int>(SessionDataKey.SCENARIO_ID));
        PermanentMemory.Singleton().Set("Story", p);
    }

    public void OnEngineStart(Config config) {
        _Handler = StoryHandler.Singleton();
        _Handler.Engine2Site.OnBeforeLoadScript = OnBeforeLoadScript;
        _Handler.Engine2Site.OnAfterLoadScript = c => StartCoroutine(StoryStart(c as PersonalConfig));
        _Handler.Engine2Site.OnEndScript = c => StartCoroutine(StoryEnd(c as PersonalConfig));
        _Handler.Engine2Site.OnGotoAnotherScene = c => GoingToOtherScene(c as PersonalConfig);
        _Handler.Engine2Site.OnPlayMovie = _Handler.PlayMovieDefault;
        PlaySetting setting = PlaySetting.Load();
        setting.PlayMode = PlaySetting.E_PlayMode.normal;
        _Handler.OnReceivePlaySetting(setting);
    }

    /// <summary>
    /// A script not yet on disk is downloaded to the story folder the engine reads from; on
    /// failure the saved scene (HomeScene by default) opens again.
    /// </summary>
    void OnBeforeLoadScript(Config config) {
        string savePath = config.TempDir + config.GotoScenarioId + ".bytes";
        if (FileUtility.IsFile(savePath)) {
            return;
        }
        MTitleDto titleDto = MasterDao.MTitleDao.GetDto(SessionData.Get<int>(SessionDataKey.TITLE_ID));
        string dlUrl = string.Format("{0}contents/{1}/gstory/{2}/scripts/{3}.bytes", MasterDao.SRC_DOMAIN, titleDto.DomainName, config.GstoryTypeId, config.GotoScenarioId);
        StartCoroutine(CommonWebRequest.Download(dlUrl, savePath, (result) => {
            if (!result) {
                StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
            }
        }, true));
    }

    /// <summary>
    /// Sends the choices made; the answer goes into the config, then the story finishes.
    /// </summary>
    IEnumerator StoryEnd(PersonalConfig config) {
        var sendDic = new Dictionary<string, object>();
        if (_Handler.PlayerChoiced.Count > 0) {
            sendDic.Add("choice_answer", _Handler.PlayerChoiced);
        }
        sendDic.Add("gstory_id", config.GstoryTypeId);
        sendDic.Add("scenario_id", config.MScenarioId);
        sendDic.Add("title_id", SessionData.Get<int>(SessionDataKey.TITLE_ID));
        IEnumerator process = CommonWebRequest.Api("/api/story_end_api.php", sendDic, (response) => {
            config.Parse(MiniJson.Deserialize(response) as Dictionary<string, object>);
        }, true, null);
        while (process.MoveNext()) {
            yield return null;
        }
        _Handler.Finish();
    }

    /// <summary>
    /// Sets the clear scene's popups from the story-end answer, as the novel mode does, then goes
    /// to the clear scene.
    /// </summary>
    void GoingToOtherScene(PersonalConfig config) {
        ScriptEngineNovelController.SetClearPopupFlags(config);
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.ClearPopupScene));
    }

    /// <summary>
    /// The story start answers the paid choices (select_pay_list) and the coupons held for them
    /// (lc_coupon_list).
    /// </summary>
    IEnumerator StoryStart(PersonalConfig config) {
        var sendDic = new Dictionary<string, object>();
        sendDic.Add("scenario_id", config.MScenarioId);
        IEnumerator process = CommonWebRequest.Api("/api/story_start_api.php", sendDic, (response) => {
            var res = MiniJson.Deserialize(response) as Dictionary<string, object>;
            _SelectPay = res.ContainsKey("select_pay_list") ? res["select_pay_list"] as IDictionary<string, object> : new Dictionary<string, object>();
            CouponInfoList = new List<LCCouponInfoDto>();
            if (res.ContainsKey("lc_coupon_list")) {
                foreach (var kv in res["lc_coupon_list"] as IDictionary<string, object>) {
                    CouponInfoList.Add(new LCCouponInfoDto(kv.Value as IDictionary<string, object>, kv.Key));
                }
            }
        }, true, null);
        while (process.MoveNext()) {
            yield return null;
        }
    }

    /// <summary>
    /// The waiting selector's choice at index when it is paid, else null.
    /// </summary>
    public IDictionary<string, object> GetPayChoice(int index) {
        object choices, choice = null;
        if (_SelectPay.TryGetValue(_Handler.Player.CurrentSheetNumber.ToString(), out choices)) {
            (choices as IDictionary<string, object>).TryGetValue((index + 1).ToString(), out choice);
        }
        return choice as IDictionary<string, object>;
    }

    /// <summary>
    /// A tap on a paid choice: with coupons held the coupon list opens (it answers through
    /// UsingchoiceAnswerApi), else the server is asked at once.
    /// </summary>
    public void SelectPay(int index, int heart) {
        HierarchyBuilder.HideSelector();
        if (CouponInfoList.Count > 0) {
            SessionData.Set<int>(SessionDataKey.SELECT_PAY_CHOICED_INDEX, index);
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>(PortalConfig.POPUP_COUPON_LC_LIST)).GetComponent<CouponLCListPopup>().SetLayout(heart);
        } else {
            StartCoroutine(UsingchoiceAnswerApi(index, 0));
        }
    }

    /// <summary>
    /// A paid choice: the server is told (with the coupon used). Success takes the choice,
    /// LackOfPoint opens the heart popup (the shop, or back to the selector), Error shows the
    /// selector again.
    /// </summary>
    public IEnumerator UsingchoiceAnswerApi(int index, int couponId) {
        yield return StartCoroutine(StorySelectPayDao.Using(index, couponId));
        StorySelectPayDto.Response.Status result = StorySelectPayDao._StorySelectPay.m_Response.pay_result;
        if (result == StorySelectPayDto.Response.Status.Success) {
            _Handler.Select(index);
        } else if (result == StorySelectPayDto.Response.Status.LackOfPoint) {
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/HeartPromotionPopup"));
        } else {
            ReDisplaySelector();
        }
    }

    /// <summary>
    /// Shows the waiting selector again, after a popup over it closed.
    /// </summary>
    public void ReDisplaySelector() {
        ArticleSelector selector = _Handler.Player.CurrentSelector;
        if (selector != null) {
            HierarchyBuilder.ShowSelector(selector, _Handler.Select);
        }
    }

    /// <summary>
    /// The play scene's shop is the small one (no header here); closed, the selector shows again.
    /// </summary>
    public void Button_ShowShopDialog() {
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>(PortalConfig.POPUP_SHOP_SMALL), ReDisplaySelector);
    }

    public void WebviewClose() {
        ReDisplaySelector();
    }
}
