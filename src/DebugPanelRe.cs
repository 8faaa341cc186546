/*
 * A draggable debug panel that survives scene loads and builds its button menus at runtime by
 * cloning a hidden button template, then binding each clone's click to a handler named by a
 * string. TapDebugButton toggles the panel. When it opens, it first posts to the debug API, whose
 * response refreshes the debug flag, the server times and the gacha list held in shared fields;
 * then it fills the header labels and rebuilds the main menu. Menu handlers receive the panel they
 * were clicked from and either replace it with a submenu through CreateMenu or run an action such
 * as a server debug request, a reset, a local push or a gacha play. While the panel is open,
 * Update rewrites the info label every frame from the view chosen in DebugType, and mouse drag
 * state moves the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// デバッグパネルクラス.
/// </summary>
public class DebugPanelRe : MonoBehaviour
{
    #region 変数宣言 serializefield
    /// <summary>
    /// バックグラウンド画像.
    /// </summary>
    [SerializeField]
    private GameObject backGround;

    /// <summary>
    /// 親ボタンの有無
    /// </summary>
    [SerializeField]
    private GameObject menuButton;

    /// <summary>
    /// 基本情報ラベル
    /// </summary>
    [SerializeField]
    private GameObject baseInfo;

    /// <summary>
    /// 基本情報ラベル
    /// </summary>
    [SerializeField]
    private UILabel labelInfo;
    #endregion

    #region 変数宣言 ステータス系
    /// <summary>
    /// STEP列挙型.
    /// </summary>
    private enum STEP
    {
        /// <summary>
        /// NONE in stepNext means no transition is pending; Update keeps applying queued steps
        /// until it reads NONE.
        /// </summary>
        NONE = -1,
        IDLE = 0,
        DRAGGING = 1,
    }
    /// <summary>
    /// Values are sent as the "debug_type" field to the debug API. DebugOpenTask sends 0, which has
    /// no member here. GACHA is sent both to list gachas and, together with a "gacha_id", to
    /// release one.
    /// </summary>
    private enum DebugConnectType
    {
        ADD_POINT = 1,
        ADD_HEART = 2,
        SWITCH_SUBSCRIPTION,
        SWITCH_NOT_SUBSCRIPTION,
        GACHA,
    }
    /// <summary>
    /// Numeric values match what the info handlers store in DebugType (1 device, 2 session, 3
    /// prefs, 4 gacha result), which Update switches on. Any other value, such as the 0 set by menu
    /// handlers, clears the label.
    /// </summary>
    private enum DebugOpenType
    {
        DEVIVEINFO = 1,
        SESSION,
        PREFS,
        GACHARESULT,
    }
    /// <summary> READY OR PLAYING?. </summary>
    private STEP step = STEP.NONE;

    /// <summary> STEP. </summary>
    private STEP stepNext = STEP.NONE;

    /// <summary>
    /// Set by OnMouseDown and cleared by OnMouseUp; Update turns changes of this flag into STEP
    /// transitions.
    /// </summary>
    bool isDrag = false;//ドラッグ中
    /// <summary>
    /// Screen-space position of the panel captured when a drag starts; only its z depth is reused
    /// while dragging.
    /// </summary>
    Vector3 screenPoint = new Vector3();//ドラッグ用
    /// <summary>
    /// World-space gap between the panel position and the pointer at drag start, added back each
    /// frame so the panel keeps its grip point instead of jumping to the pointer.
    /// </summary>
    Vector3 offset = new Vector3();//ドラッグ用    

    /// <summary>
    /// ローカルプッシュのテスト時間
    /// </summary>
    private enum LocalPushTestTime
    {
        /// <summary>
        /// Delay values passed to LocalPushHelper.ReserveLocalPush by the 1-, 3- and 5-minute menu
        /// entries; the 10 entry passes its delay as a literal.
        /// </summary>
        One = 60,
        Three = 180,
        Five = 300
    }

    /// <summary>
    /// デバッグボタン一覧.
    /// </summary>
    private enum DebugButtonType
    {
        /// <summary>
        /// Names are used as the object names of menu panels, which lets CreateMenu find and
        /// destroy them, and values are the buttonPanelType cases. RESET through PREFS (1 to 11)
        /// equal the keys of debugButtonListDic.
        /// </summary>
        MENULIST = 0,//もどる
        RESET,//リセット
        ADDITEM,//つよつの
        SWITCH,//しょうかん
        GACHAFULLOPEN,//ガチャ全開放
        GACHAAUTOPLAY,//ガチャ自動プレイ
        GACHAAUTOPLAYRESULT,//ガチャ自動プレイ
        LOCALPUSH,//ローカルPY
        TOP,//TOP
        DEVIVEINFO,//端末情報
        SESSION,//SESSION
        PREFS//PrefsData
    };

    /// <summary>
    /// ボタンとその下層を表示し切り替える
    /// </summary>
    /// <param name="objectNam"></param>
    /// <param name="buttonPanelType"></param>
    /// <param name="childItemListDic"></param>
    /// <param name="childButtonActionList"></param>
    private void CreateMenu(string objectNam, int buttonPanelType = (int)DebugButtonType.MENULIST, IDictionary<int, string> childItemListDic = null, List<string> childButtonActionList = null)
    {
        // Removes any previously built menu panel. Only children of the background named after a
        // DebugButtonType member are destroyed, so the ButtonScrollPanel template and other
        // children survive.
        foreach (DebugButtonType type in Enum.GetValues(typeof(DebugButtonType)))
        {
            if (backGround.transform.Find(type.ToString()) != null)
            {
                GameObject panel2 = backGround.transform.Find(type.ToString()).gameObject;
                Destroy(panel2);
            }
        }

        // The back button is shown for every panel except the main menu.
        menuButton.SetActive(false);
        if (objectNam != DebugButtonType.MENULIST.ToString())
        {
            menuButton.SetActive(true);
        }

        ///// ボタン配置のY座標
        heightsixe = 0;
        ///// ボタン配置X番目
        int count = 0;

        // Clones the template panel under the background and names it objectNam, which the cleanup
        // loop above relies on when the next menu is built. Buttons start at heightsixe 0 and move
        // down 50 per button.
        GameObject panel = backGround.transform.Find("ButtonScrollPanel").gameObject;
        GameObject panel1 = (GameObject)GameObject.Instantiate(panel, backGround.transform);
        panel1.name = objectNam;
        panel1.transform.localPosition = new Vector3(86f, -12, 0);
        panel1.SetActive(true);
        // Switch matches by value, so MENULIST (0) still reaches its own case although default is
        // written before it; the RESET, ADDITEM, SWITCH and LOCALPUSH submenus fall to default.
        // The info and result panels get no buttons, only the back button and the label text
        // Update writes.
        switch (buttonPanelType)
        {
            case (int)DebugButtonType.GACHAFULLOPEN:
                // Builds one button per entry of the static gachaListDic filled by SetDebugTask.
                // Every button calls the same action, childButtonActionList[0], with its own gacha
                // id. GachaListTask passes GACHAFULLOPEN for both the release list and the
                // auto-play list.
                foreach (KeyValuePair<int, string> line in gachaListDic)
                {
                    CreateGachaButton(line.Key, line.Value, heightsixe, panel1.transform, childButtonActionList[0]);
                    heightsixe += 50;
                    count += 1;
                }
                break;
            case (int)DebugButtonType.GACHAAUTOPLAY:
                foreach (KeyValuePair<int, string> line in gachaListDic)
                {
                    CreateGachaButton(line.Key, line.Value, heightsixe, panel1.transform, childButtonActionList[0]);
                    heightsixe += 50;
                    count += 1;
                }
                break;
            case (int)DebugButtonType.GACHAAUTOPLAYRESULT:
                break;
            case (int)DebugButtonType.DEVIVEINFO:
                break;
            case (int)DebugButtonType.SESSION:
                break;
            case (int)DebugButtonType.PREFS:
                break;
            default:
                // Requires a non-null childItemDic whose keys run from 1 upward, since key k picks
                // the action at index k - 1; for example, key 3 of the reset menu maps to
                // OnTapPrefsRest.
                foreach (KeyValuePair<int, string> line in childItemListDic)
                {
                    CreateMenuButton(count, childButtonActionList[line.Key - 1], line.Value, heightsixe, panel1.transform);
                    heightsixe += 50;
                    count += 1;
                }
                break;
            case (int)DebugButtonType.MENULIST:
                // Main menu: key k of debugButtonListDic pairs its title with
                // DebugButtonActionList[k - 1]; for example, key 8 maps to OnTapSceneTop.
                foreach (KeyValuePair<int, string> line in debugButtonListDic)
                {
                    CreateMenuButton(count, DebugButtonActionList[line.Key - 1], line.Value, heightsixe, panel1.transform);
                    heightsixe += 50;
                    count += 1;
                }
                break;
        }
    }
    /// <summary>
    /// Clones the hidden ButtonBase template into the given panel and names it by index padded to
    /// three digits (3 becomes "003"). It places the button at y = 170 - height, so the first
    /// button sits at 170, the second at 120, and so on.
    /// </summary>
    private void CreateMenuButton(int index, string tapAction, string title, int height, Transform parentObj)
    {
        GameObject panel = backGround.transform.Find("ButtonScrollPanel/ButtonBase").gameObject;
        GameObject buttonobj = (GameObject)GameObject.Instantiate(panel, parentObj);
        buttonobj.name = index.ToString("000");
        UILabel buttonLabel = buttonobj.transform.Find("Label").GetComponent<UILabel>();
        buttonLabel.text = title;
        buttonobj.transform.localPosition = new Vector3(-86f, 170 - height, 0);
        buttonobj.SetActive(true);
        // NGUI's EventDelegate resolves tapAction by name on this component. Its first parameter
        // is bound to the containing panel, which is why handlers take a Transform and destroy
        // obj.gameObject to remove the current menu.
        EventDelegate onClick = new EventDelegate(this, tapAction);
        onClick.parameters[0].value = parentObj;
        UIEventTrigger trigger = buttonobj.GetComponent<UIEventTrigger>();
        trigger.onClick.Add(onClick);
    }

    /// <summary>
    /// Same layout as CreateMenuButton, but the object name comes from the gacha id and the bound
    /// first parameter is the id itself, so the target action must take an int as its first
    /// parameter.
    /// </summary>
    private void CreateGachaButton(int id, string title, int height, Transform parentObj, string tapAction)
    {
        GameObject panel = backGround.transform.Find("ButtonScrollPanel/ButtonBase").gameObject;
        GameObject buttonobj = (GameObject)GameObject.Instantiate(panel, parentObj);
        buttonobj.name = id.ToString("000");
        UILabel buttonLabel = buttonobj.transform.Find("Label").GetComponent<UILabel>();
        buttonLabel.text = title;
        buttonobj.transform.localPosition = new Vector3(-86f, 170 - height, 0);
        buttonobj.SetActive(true);
        EventDelegate onClick = new EventDelegate(this, tapAction);
        onClick.parameters[0].value = id;
        UIEventTrigger trigger = buttonobj.GetComponent<UIEventTrigger>();
        trigger.onClick.Add(onClick);
    }

    /// <summary>
    /// シーンボタンに必要なスクロールサイズ計算用
    /// </summary>
    private void CreateScene()
    {
        // Computes only the total height scene buttons would need: 50 per SceneName value,
        // skipping SceneConnectScene. With five values that gives 4 × 50 = 200.
        heightsixe = 0;
        foreach (SceneName value in Enum.GetValues(typeof(SceneName)))
        {
            if (value == SceneName.SceneConnectScene)
            {
                continue;
            }
            heightsixe += 50;
        }
    }
    /// <summary>
    /// シーンボタンの作成
    /// </summary>
    /// <param name="sceneName"></param>
    /// <param name="height"></param>
    private void CreateSceneButton(SceneName sceneName, int height)
    {
    }




    /// <summary>
    /// デバッグボタン一覧.
    /// </summary>
    private Dictionary<int, string> debugButtonListDic = new Dictionary<int, string>()
    {
        {1,"リセット" },
        {2,"付与" },
        {3,"切り替え" },
        {4,"ガチャアイテム勝手に全開放" },
        {5,"ガチャアイテム自動プレイ" },
        {6,"ガチャ自動プレイ結果" },
        {7,"ローカルPush" },
        {8,"TOPへ" },
        {9,"端末情報" },
        {10,"SESSION情報" },
        {11,"PrefsData情報" }
    };

    /// <summary>
    /// デバッグボタン一覧.
    /// </summary>
    private List<string> DebugButtonActionList = new List<string>()
    {
        "OnTapResetList",
        "OnTapAddItem",
        "OnTapSwitch",
        "OnTapGachaOpen",
        "OnTapGachaAuto",
        "OnTapGachaResult",
        "OnTapLocalPush",
        "OnTapSceneTop",
        "OnTapDeviceinfo",
        "OnTapSession",
        "OnTapPrefs"
    };

    /// <summary>
    /// Running Y offset in 50-unit steps, reset to 0 by CreateMenu and CreateScene.
    /// </summary>
    private int heightsixe;
    /// <summary>
    /// Header labels, looked up under baseInfo each time the panel opens.
    /// </summary>
    private UILabel baseLabel;
    private UILabel baseLabel2;
    private UILabel baseLabel3;
    private UILabel baseLabel4;
    /// <summary>
    /// Cached in Start; reset to its top position whenever a text view opens or the panel opens.
    /// </summary>
    private UIScrollView labelScrollView;

    /// <summary>
    /// Server times copied from the "real_datetime" and "now_datetime" response fields;
    /// SetDebugButton compares them to choose the header wording.
    /// </summary>
    private string nowTime;
    private string debugNowTime;
    /// <summary>
    /// Copied from the "is_debug" response field. checkEnvAndDebug returns it to gate the add,
    /// switch, gacha and gacha result menus.
    /// </summary>
    private bool isDebug;

    /// <summary>
    /// Submenu titles and action names built by a handler and handed to CreateMenu; keys must be
    /// 1-based and aligned with the list indexes.
    /// </summary>
    private IDictionary<int, string> childItemDic;
    private List<string> childItemButtonActionList;

    /// <summary>
    /// Static map from gacha id to title. It is emptied at the start of every SetDebugTask call and
    /// refilled only when the response has "gacha_list".
    /// </summary>
    private static IDictionary<int, string> gachaListDic;
    #endregion

    #region プロパティ
    /// <summary>
    /// ガチャに使用
    /// </summary>
    private static int gachaSereiseId;
    /// <summary>
    /// These static accessors expose the series, type, play count and debug flag that
    /// OnGachaPlayExecute stores before a play, so other code can read them without a reference to
    /// this panel.
    /// </summary>
    public static int GachaSereiseId
    {
        get { return gachaSereiseId; }
        set { gachaSereiseId = value; }
    }
    /// <summary>
    /// ガチャのタイプ.
    /// </summary>
    private static int gachaType;
    public static int GachaType
    {
        get { return gachaType; }
        set { gachaType = value; }
    }
    /// <summary>
    /// プレイ回数
    /// </summary>
    private static int gachaPlayNumber;
    public static int GachaPlayNumber
    {
        get { return gachaPlayNumber; }
        set { gachaPlayNumber = value; }
    }
    /// <summary>
    /// デバッグ表示用ガチャプレイかどうか
    /// </summary>
    private static bool isDebugGachaPlay;
    public static bool IsDebugGachaPlay
    {
        get { return isDebugGachaPlay; }
        set { isDebugGachaPlay = value; }
    }

    private static String gachaResult = string.Empty;
    public static String GachaResult
    {
        get { return gachaResult; }
        set { gachaResult = value; }
    }
    #endregion

    #region Unory標準メソッド

    /// <summary>
    /// Awake.
    /// </summary>
    private void Awake()
    {
        // Keeps the panel alive across scene loads, so it still exists after handlers that load
        // scenes have run.
        DontDestroyOnLoad(this);
        // Scales x and y by the same constant and leaves z at 1.
        var test = 0.0025f;
        transform.localScale = new Vector3(test, test, 1);
    }
    /// <summary>
    /// True while the background is visible; TapDebugButton uses it to choose between opening (with
    /// a server refresh) and closing.
    /// </summary>
    bool isDebugOpen = false;
    /// <summary>
    /// Selects the text view Update writes into labelInfo, using DebugOpenType values.
    /// </summary>
    int DebugType;

    /// <summary>
    /// 初期実行
    /// </summary>
    private void Start()
    {
        // The panel starts hidden; the main menu is built now so a menu panel exists under the
        // background before the first open.
        backGround.SetActive(false);
        labelScrollView = backGround.transform.Find("LabelScrollPanel").GetComponent<UIScrollView>();
        CreateMenu(DebugButtonType.MENULIST.ToString());
    }

    /// <summary>
    /// 変更実行.
    /// </summary>
    private void Update()
    {
        // Queues a transition when the drag flag no longer matches the current step.
        switch (step)
        {
            case STEP.IDLE:
                if (isDrag == true)
                {
                    stepNext = STEP.DRAGGING;
                }
                break;
            case STEP.DRAGGING:
                if (isDrag == false)
                {
                    stepNext = STEP.IDLE;
                }
                break;
        }

        // Applies queued transitions. Entering DRAGGING records the drag start once; entering IDLE
        // only logs.
        while (this.stepNext != STEP.NONE)
        {
            this.step = this.stepNext;
            this.stepNext = STEP.NONE;

            switch (this.step)
            {
                case STEP.DRAGGING:
                    Debug.Log("start drag" + name);
                    beginDragging();
                    break;
                case STEP.IDLE:
                    Debug.Log("end drag" + name);
                    break;
            }
        }
        // Every frame spent in DRAGGING moves the panel to follow the pointer.
        switch (this.step)
        {
            case STEP.DRAGGING:
                doDragging();
                break;
        }

        if (isDebugOpen)
        {
            // The list is rebuilt every frame while the panel is open, so the shown values track
            // live session, prefs and device data.
            List<string> keyAndValue = new List<string>();
            switch (DebugType)
            {
                case (int)DebugOpenType.DEVIVEINFO:
                    keyAndValue.Add("UID : " + EncryptUtility.Decode(VCPermanentData.GetData(VCPermanentData.KEY.UID)) + "\n");
                    keyAndValue.Add("F-name : " + UserDao.FirstName + "\n");
                    keyAndValue.Add("L-name : " + UserDao.LastName + "\n");
                    keyAndValue.Add("Point : " + UserDao.TotalPoint + "\n");
                    keyAndValue.Add("AppliVer. : " + VCPlugin.GetAppliVersion() + "\n");
                    keyAndValue.Add("Model : " + VCPlugin.GetModel() + "\n");
                    keyAndValue.Add("OSVersion : " + VCPlugin.GetOSVersion() + "\n");
                    keyAndValue.Add("Carrier : " + VCPlugin.GetNetworkCarrier() + "\n");
                    keyAndValue.Add("PlatformID : " + VCPlugin.GetPlatformID() + "\n");
                    keyAndValue.Add("SaveFileSize : " + DeviceInfo.GetDeviceSaveMaterialSize(VCPlugin.GetPersistentDataPath()) + "\n");
                    keyAndValue.Add("Time : " + DeviceInfo.DeviceTime + "\n");
                    keyAndValue.Add("ConnectType : " + DeviceInfo.ConnectType + "\n");
                    keyAndValue.Add("DataPath : " + VCPlugin.GetPersistentDataPath() + "\n");
                    keyAndValue.Add("PushToken : " + VCPlugin.GetPushToken() + "\n");
                    keyAndValue.Add("TimeZone : " + VCPlugin.GetTimeZone() + "\n");
                    keyAndValue.Add("Country : " + DeviceInfo.Country + "\n");
                    keyAndValue.Add("Language : " + DeviceInfo.Language + "\n");
                    keyAndValue.Add("Push : " + DeviceInfo.PushNotificationSettings + "\n");
                    keyAndValue.Add("VdaqVID : " + VCPlugin.GetVdaqVID() + "\n");
                    keyAndValue.Add("OldVID : " + VCPlugin.GetOldVID() + "\n");
                    break;
                case (int)DebugOpenType.SESSION:
                    keyAndValue.Add("TITLE_ID : " + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "\n");
                    keyAndValue.Add("SCRIPT_ID : " + SessionData.Get<int>(SessionDataKey.SCRIPT_ID) + "\n");
                    keyAndValue.Add("SCORE : " + SessionData.Get<int>(SessionDataKey.SCORE) + "\n");
                    keyAndValue.Add("BRANCH_SCORE : " + SessionData.Get<int>(SessionDataKey.BRANCH_SCORE) + "\n");
                    keyAndValue.Add("GSTORY_ID : " + SessionData.Get<int>(SessionDataKey.GSTORY_ID) + "\n");
                    keyAndValue.Add("CHAPTER_ID : " + SessionData.Get<int>(SessionDataKey.CHAPTER_ID) + "\n");
                    keyAndValue.Add("TITLE_SCENE_TITLE_ID : " + SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID) + "\n");
                    keyAndValue.Add("SHOP_POPUP_TAB : " + SessionData.Get<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB) + "\n");
                    keyAndValue.Add("RECOMMEND_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.RECOMMEND_POPUP_FLAG) + "\n");
                    keyAndValue.Add("REVIEW_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.REVIEW_POPUP_FLAG) + "\n");
                    keyAndValue.Add("RECOMMEND_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.RECOMMEND_POPUP_FLAG) + "\n");
                    keyAndValue.Add("NEXT_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.NEXT_POPUP_FLAG) + "\n");
                    keyAndValue.Add("GSTORY_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.GSTORY_POPUP_FLAG) + "\n");
                    keyAndValue.Add("RETURN_SCENE_NAME : " + SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString() + "\n");
                    keyAndValue.Add("NEXT_SCENE_NAME : " + SessionData.Get<SceneName>(SessionDataKey.NEXT_SCENE_NAME).ToString() + "\n");
                    keyAndValue.Add("MOVIE_URL : " + SessionData.Get<string>(SessionDataKey.MOVIE_URL) + "\n");
                    keyAndValue.Add("MOVIE_RETURN_SCENE : " + SessionData.Get<SceneName>(SessionDataKey.MOVIE_RETURN_SCENE).ToString() + "\n");
                    keyAndValue.Add("FOOTER_CHALLENGE_BADGE_FLAG : " + SessionData.Get<bool>(SessionDataKey.FOOTER_CHALLENGE_BADGE_FLAG) + "\n");
                    keyAndValue.Add("FOOTER_CHALLENGE_CLEAR_COUNT : " + SessionData.Get<int>(SessionDataKey.FOOTER_CHALLENGE_CLEAR_COUNT) + "\n");
                    keyAndValue.Add("FOOTER_GACHA_FREE_FLAG : " + SessionData.Get<bool>(SessionDataKey.FOOTER_GACHA_FREE_FLAG) + "\n");
                    break;
                case (int)DebugOpenType.PREFS:
                    keyAndValue.Add("UID : " + EncryptUtility.Decode(VCPermanentData.GetData(VCPermanentData.KEY.UID)) + "\n");
                    keyAndValue.Add("INSTALL_TOKEN : " + VCPermanentData.GetData(VCPermanentData.KEY.INSTALL_TOKEN) + "\n");
                    keyAndValue.Add("PRIVATE_CODE : " + VCPermanentData.GetData(VCPermanentData.KEY.PRIVATE_CODE) + "\n");
                    keyAndValue.Add("AES_KEY : " + VCPermanentData.GetData(VCPermanentData.KEY.AES_KEY) + "\n");
                    keyAndValue.Add("BOOKSHELF_SELECT_TAB : " + VCPermanentData.GetData("BOOKSHELF_SELECT_TAB") + "\n");
                    keyAndValue.Add("POLICY_VERSION : " + VCPermanentData.GetData("POLICY_VERSION") + "\n");
                    keyAndValue.Add("BIRTHDAY_CAUTION_POPUP_FLAG : " + VCPermanentData.GetData("BIRTHDAY_CAUTION_POPUP_FLAG") + "\n");
                    keyAndValue.Add("RECCOMEND_DATA : " + VCPermanentData.GetData("RECCOMEND_DATA") + "\n");
                    keyAndValue.Add("RECCOMEND_NOT_BUY_DATA : " + VCPermanentData.GetData("RECCOMEND_NOT_BUY_DATA") + "\n");
                    keyAndValue.Add("TITLE_SEARCH_WORD : " + VCPermanentData.GetData("TITLE_SEARCH_WORD") + "\n");
                    keyAndValue.Add("STORY_CLEAR_COUNT : " + VCPermanentData.GetData("STORY_CLEAR_COUNT") + "\n");
                    keyAndValue.Add("NEW_DISPLAY_NEWS : " + VCPermanentData.GetData("NEW_DISPLAY_NEWS") + "\n");
                    keyAndValue.Add("NEW_DISPLAY_ENQUETE : " + VCPermanentData.GetData("NEW_DISPLAY_ENQUETE") + "\n");
                    keyAndValue.Add("BULK_DOWNLOAD_DATA : " + VCPermanentData.GetData("BULK_DOWNLOAD_DATA") + "\n");
                    keyAndValue.Add("SUBSCRIPTION_MONTH_CHECK : " + VCPermanentData.GetData("SUBSCRIPTION_MONTH_CHECK") + "\n");
                    keyAndValue.Add("FIRST_PURCHASED_FLAG : " + VCPermanentData.GetData("FIRST_PURCHASED_FLAG") + "\n");
                    keyAndValue.Add("FIRST_PURCHASED_SUBSCRIBE_FLAG : " + VCPermanentData.GetData("FIRST_PURCHASED_SUBSCRIBE_FLAG") + "\n");
                    keyAndValue.Add("BOOKSHELF_SELECT_TAB : " + VCPermanentData.GetData("BOOKSHELF_SELECT_TAB") + "\n");

                    // Adds one STARTUP_POPUP_DATA_<id> prefs entry per startup popup, only when
                    // the master DAO and its list are loaded. With ids 3 and 7, the keys read are
                    // STARTUP_POPUP_DATA_3 and STARTUP_POPUP_DATA_7.
                    if (HomeDao.MStartupPopupDao != null)
                    {
                        IList<MStartupPopupDto> popups = HomeDao.MStartupPopupDao.GetDtoList();
                        if (popups != null)
                        {
                            foreach (MStartupPopupDto dto in popups)
                            {
                                keyAndValue.Add(string.Format("STARTUP_POPUP_DATA_{0}", dto.StartupPopupId) + " : " + VCPermanentData.GetData(string.Format("STARTUP_POPUP_DATA_{0}", dto.StartupPopupId)) + "\n");
                            }
                        }
                    }
                    keyAndValue.Add("CHALLENGE_START_DATE : " + VCPermanentData.GetData("CHALLENGE_START_DATE") + "\n");
                    keyAndValue.Add("FREE_GACHA_START_DATE : " + VCPermanentData.GetData("FREE_GACHA_START_DATE") + "\n");
                    keyAndValue.Add("PREFS_SAVE_JSON_FILE_REMAKE_FLAG : " + VCPermanentData.GetData("PREFS_SAVE_JSON_FILE_REMAKE_FLAG") + "\n");
                    break;
                case (int)DebugOpenType.GACHARESULT:
                    keyAndValue.Add(SessionData.Get<String>(SessionDataKey.DEBUG_GCHA_RESULT) + "\n");
                    break;
                default:
                    // Unknown views, including the 0 set by menus, yield an empty list, so the
                    // label is cleared below.
                    keyAndValue = new List<string>();
                    break;
            }
            // Each entry already ends in a newline and another is appended here, leaving a blank
            // line between entries.
            labelInfo.text = string.Empty;
            foreach (string line in keyAndValue)
            {
                labelInfo.text += line;
                labelInfo.text += "\n";
            }
        }
    }

    private void beginDragging()
    {
        // Captures the panel's screen depth so the pointer can be projected back to the same
        // distance from the camera.
        screenPoint = Camera.main.WorldToScreenPoint(transform.position);//オブジェクトのスクリーン座標を取得
        float x = Input.mousePosition.x;
        float y = Input.mousePosition.y;
        // Offset = panel position minus the pointer's world point. For example, a panel at (1,0,5)
        // clicked at world (0.5,0,5) gives an offset of (0.5,0,0).
        offset = transform.position - Camera.main.ScreenToWorldPoint(new Vector3(x, y, screenPoint.z));//オブジェクトの中心とクリックした位置の差を取得
    }   

    private void doDragging()
    {
        float x = Input.mousePosition.x;
        float y = Input.mousePosition.y;
        //マウス位置座標をスクリーン座標に変換し、変数に格納
        var mousePosi = new Vector3(x, y, screenPoint.z);

        //マウス位置座標をスクリーン座標からワールド座標に変換し、
        //さらにオフセット分の位置を足してオブジェクトの移動先を決定
        var targetPosi = Camera.main.ScreenToWorldPoint(mousePosi) + offset;
        // Uses Camera.main, so a main-tagged camera must exist in the active scene while dragging.
        this.transform.position = targetPosi;
    }

    /// <summary>
    /// Unity calls these for presses on this object's collider. They only set the flag; Update
    /// performs the transition.
    /// </summary>
    public void OnMouseDown()
    {
        isDrag = true;
    }
    public void OnMouseUp()
    {
        isDrag = false;
    }
    #endregion


    #region ボタン押下時アクション
    private void OnTapResetList(Transform obj)
    {
        // obj is the current menu panel bound in CreateMenuButton; destroying it removes the old
        // buttons before the submenu is built.
        Destroy(obj.gameObject);
        // Setting 0 makes Update clear the info label while the submenu is shown.
        DebugType = 0;
        childItemDic = new Dictionary<int, string>()
        {
            {1,"ALLリセット" },//リセット
            {2,"端末内素材リセット" },//PrefsData情報
            {3,"UIDリセット" }//PrefsData情報
        };
        childItemButtonActionList = new List<string>()
        {
            "OnTapAllRest",
            "OnTapFileRest",
            "OnTapPrefsRest"
        };
        CreateMenu(DebugButtonType.RESET.ToString(), (int)DebugButtonType.RESET, childItemDic, childItemButtonActionList);
    }

    public void OnTapAddItem(Transform obj)
    {
        // Available only when the last debug API response reported "is_debug"; otherwise a popup
        // explains the restriction and the current menu stays.
        if (checkEnvAndDebug())
        {
            Destroy(obj.gameObject);
            DebugType = 0;
            childItemDic = new Dictionary<int, string>()
            {
                {1,"500ポイント付与" },
                {2,"500ハート付与" }
            };
            childItemButtonActionList = new List<string>()
            {
                "OnTapAddPoint",
                "OnTapAddHeart",
            };
            CreateMenu(DebugButtonType.ADDITEM.ToString(), (int)DebugButtonType.ADDITEM, childItemDic, childItemButtonActionList);
        }
        else
        {
            debugUserPopUp();
        }
    }

    public void OnTapSwitch(Transform obj)
    {
        if (checkEnvAndDebug())
        {
            Destroy(obj.gameObject);
            DebugType = 0;
            childItemDic = new Dictionary<int, string>();
            childItemButtonActionList = new List<string>();
            // Each entry offers the opposite of the current state. A positive
            // SubscriptionContinuedMonths offers leaving and otherwise joining; PlayerType 2
            // offers switching to type 1, and any other type offers type 2.
            if (0 < UserDao.SubscriptionContinuedMonths)
            {
                childItemDic.Add(1, "月額非会員になる");
                childItemButtonActionList.Add("OnTapSwitchNotSubscription");
            }
            else
            {
                childItemDic.Add(1, "月額会員になる");
                childItemButtonActionList.Add("OnTapSwitchSubscription");
            }
            if (UserDao.PlayerType == 2)
            {
                childItemDic.Add(2, "脈ありこになる");
                childItemButtonActionList.Add("OnTapSwitchNotVolko");
            }
            else
            {
                childItemDic.Add(2, "ぼるこになる");
                childItemButtonActionList.Add("OnTapSwitchVolko");
            }
            CreateMenu(DebugButtonType.SWITCH.ToString(), (int)DebugButtonType.SWITCH, childItemDic, childItemButtonActionList);
        }
        else
        {
            debugUserPopUp();
        }
    }

    public void OnTapGachaOpen(Transform obj)
    {
        if (checkEnvAndDebug())
        {
            Destroy(obj.gameObject);
            DebugType = 0;
            // The gacha list comes from the server, so the submenu is built only after
            // GachaListTask's request completes; nameof keeps the action string in step with the
            // method name.
            StartCoroutine(GachaListTask(nameof(OnTapGachaRelease)));
        }
        else
        {
            debugUserPopUp();
        }
    }

    public void OnTapGachaAuto(Transform obj)
    {
        if (checkEnvAndDebug())
        {
            Destroy(obj.gameObject);
            DebugType = 0;
            StartCoroutine(GachaListTask(nameof(OnTapGachaAutoPlay)));
        }
        else
        {
            debugUserPopUp();
        }
    }

    public void OnTapGachaResult(Transform obj)
    {
        if (checkEnvAndDebug())
        {
            // Shows the stored auto-play result: while DebugType is GACHARESULT, Update reads
            // DEBUG_GCHA_RESULT from SessionData.
            labelScrollView.ResetPosition();
            Destroy(obj.gameObject);
            DebugType = (int)DebugOpenType.GACHARESULT;
            CreateMenu(DebugButtonType.GACHAAUTOPLAYRESULT.ToString(), (int)DebugButtonType.GACHAAUTOPLAYRESULT);
        }
        else
        {
            debugUserPopUp();
        }
    }

    /// <summary>
    /// Unlike the add, switch and gacha menus, this one is not gated by checkEnvAndDebug.
    /// </summary>
    public void OnTapLocalPush(Transform obj)
    {
        Destroy(obj.gameObject);
        DebugType = 0;
        childItemDic = new Dictionary<int, string>()
            {
                {1,"10秒後飛ぶ" },
                {2,"1分後飛ぶ" },
                {3,"3分後飛ぶ" },
                {4,"5分後飛ぶ" },
                {5,"キャンセル" }
            };

        childItemButtonActionList = new List<string>()
            {
                "OnTapLocalPushZyuu",
                "OnTapLocalPushOne",
                "OnTapLocalPushThree",
                "OnTapLocalPushFive",
                "OnTapCancelLocalPush"
            };
        CreateMenu(DebugButtonType.LOCALPUSH.ToString(), (int)DebugButtonType.LOCALPUSH, childItemDic, childItemButtonActionList);
    }

    public void OnTapDeviceinfo(Transform obj)
    {
        labelScrollView.ResetPosition();
        Destroy(obj.gameObject);
        // The values 1, 2 and 3 set by these info handlers equal DebugOpenType DEVIVEINFO, SESSION
        // and PREFS.
        DebugType = 1;
        CreateMenu(DebugButtonType.DEVIVEINFO.ToString(), (int)DebugButtonType.DEVIVEINFO);
    }


    public void OnTapSession(Transform obj)
    {
        labelScrollView.ResetPosition();
        Destroy(obj.gameObject);
        DebugType = 2;
        CreateMenu(DebugButtonType.SESSION.ToString(), (int)DebugButtonType.SESSION);
    }


    public void OnTapPrefs(Transform obj)
    {
        labelScrollView.ResetPosition();
        Destroy(obj.gameObject);
        DebugType = 3;
        CreateMenu(DebugButtonType.PREFS.ToString(), (int)DebugButtonType.PREFS);
    }

    /// <summary>
    /// Closes the open panel through TapDebugButton, which makes no request because isDebugOpen is
    /// true, then loads the top scene. obj defaults to null so other handlers can call it directly.
    /// </summary>
    public void OnTapSceneTop(Transform obj = null)
    {
        TapDebugButton();
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
    }
    /// <summary>
    /// Toggle entry point. When closed, DebugOpenTask refreshes state from the server and then
    /// SetDebugButton opens the panel; when open, SetDebugButton closes it at once.
    /// </summary>
    public void TapDebugButton()
    {
        StartCoroutine(DebugOpenTask());
    }
    public void SetDebugButton()
    {
        labelScrollView.ResetPosition();
        if (!isDebugOpen)
        {
            // Header labels are filled once per open from local prefs, UserDao and the values of
            // the last server refresh.
            baseLabel = baseInfo.transform.Find("BaseInfoLabel").GetComponent<UILabel>();
            baseLabel2 = baseInfo.transform.Find("BaseInfoLabelMonth").GetComponent<UILabel>();
            baseLabel3 = baseInfo.transform.Find("BaseInfoLabelUserPlayType").GetComponent<UILabel>();
            baseLabel4 = baseInfo.transform.Find("BaseInfoLabelDebugUser").GetComponent<UILabel>();
            baseLabel.text = "UID : " + EncryptUtility.Decode(VCPermanentData.GetData(VCPermanentData.KEY.UID)) +
                "    AppliVer : " + VCPlugin.GetAppliVersion();
            baseLabel2.text = "「月額非会員」";
            if (0 < UserDao.SubscriptionContinuedMonths)
            {
                baseLabel2.text = "「月額会員」";
            }
            baseLabel3.text = "「脈ありこ」";
            if (UserDao.PlayerType == 2)
            {
                baseLabel3.text = "「ぼるこ」";
            }
            string debugDay = string.Empty;
            if (isDebug)
            {
                debugDay = "(デバッグ)";
            }
            baseLabel4.text = (debugDay) + "今を生きています\n⇨" + debugNowTime;
            // Compares the server's now_datetime with its real_datetime; when they differ the
            // header uses the alternative wording, and a prefix is added when isDebug is set.
            if (debugNowTime != nowTime)
            {
                baseLabel4.text = (debugDay) + "未来を生きています\n⇨" + debugNowTime;
            }
            // Every open starts from the main menu, whatever menu was showing when the panel
            // closed.
            OnTapMenuButton();
            backGround.SetActive(true);
            isDebugOpen = true;
        }
        else
        {
            backGround.SetActive(false);
            isDebugOpen = false;
        }
    }

    /// <summary>
    /// ボタンを消去し一番上の画面を表示する
    /// </summary>
    public void OnTapMenuButton()
    {
        // Resets the view to 0 so Update clears the info label, then rebuilds the main menu, which
        // destroys whichever panel is showing.
        DebugType = 0;
        CreateMenu(DebugButtonType.MENULIST.ToString());
    }
    /// <summary>
    /// ユーザー情報をすべて削除しアプリを終了する
    /// </summary>
    public void OnTapAllRest(Transform obj)
    {
        // Full wipe: all PlayerPrefs, the files removed by FileUtility.AllDeleteDirectory, the
        // Data folder under the persistent path and stored story shortcuts, then quit.
        // Application.Quit is ignored in the Unity editor.
        PlayerPrefs.DeleteAll();
        FileUtility.AllDeleteDirectory();
        FileUtility.DeleteDirectory(VCPlugin.GetPersistentDataPath() + "/Data");
        ShortCutStoryHelper.RemoveStory();
        Application.Quit();
    }
    public void OnTapPrefsRest(Transform obj)
    {
        // Clears PlayerPrefs, story shortcuts and the Data folder, but skips AllDeleteDirectory.
        PlayerPrefs.DeleteAll();
        ShortCutStoryHelper.RemoveStory();
        FileUtility.DeleteDirectory(VCPlugin.GetPersistentDataPath() + "/Data");
        Application.Quit();
    }
    public void OnTapFileRest(Transform obj)
    {

        // Removes files only; PlayerPrefs are kept.
        FileUtility.AllDeleteDirectory();
        FileUtility.DeleteDirectory(VCPlugin.GetPersistentDataPath() + "/Data");
        Application.Quit();
    }

    /// <summary>
    /// ポイント付与
    /// </summary>
    public void OnTapAddPoint(Transform obj)
    {
        // Fires the server request without waiting; nothing on screen changes here, and
        // SetDebugTask empties gachaListDic as a side effect.
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("debug_type", (int)DebugConnectType.ADD_POINT);
        StartCoroutine(SetDebugTask(sendDic));
    }
    /// <summary>
    /// ハート付与
    /// </summary>
    public void OnTapAddHeart(Transform obj)
    {
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("debug_type", (int)DebugConnectType.ADD_HEART);
        StartCoroutine(SetDebugTask(sendDic));
    }

    /// <summary>
    /// ぼるこ切り替え
    /// </summary>
    public void OnTapSwitchVolko(Transform obj)
    {
        // Changes the player type only on the client through UserDao.playerType, then closes the
        // panel and reloads the home scene so screens read the new value.
        UserDao.playerType = 2;
        TapDebugButton();
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
    }
    /// <summary>
    /// #ありこ切り替え
    /// </summary>
    public void OnTapSwitchNotVolko(Transform obj)
    {
        UserDao.playerType = 1;
        TapDebugButton();
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
    }
    /// <summary>
    /// 月額会員切り替え
    /// </summary>

    public void OnTapSwitchSubscription(Transform obj)
    {
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("debug_type", (int)DebugConnectType.SWITCH_SUBSCRIPTION);
        // The scene load through OnTapSceneTop starts in the same frame as the request coroutine,
        // not after the request completes.
        StartCoroutine(SetDebugTask(sendDic));
        OnTapSceneTop();
    }

    /// <summary>
    /// 月額会員切り替え
    /// </summary>
    public void OnTapSwitchNotSubscription(Transform obj)
    {
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("debug_type", (int)DebugConnectType.SWITCH_NOT_SUBSCRIPTION);
        StartCoroutine(SetDebugTask(sendDic));
        OnTapSceneTop();
    }


    public void OnTapSceneChange()
    {
    }

    /// <summary>
    /// ローカルPush
    /// </summary>
    public void OnTapLocalPushZyuu(Transform obj)
    {
        // Reserves a push with delay 10 under id 99. Across the push handlers the ids are 99, 96,
        // 97, 98 and 95, and OnTapCancelLocalPush cancels exactly these.
        LocalPushHelper.ReserveLocalPush(UserDao.FirstName + "さんへ\u300010秒ご：ローカルPUSHテストὉ6 Ὁ5 ✨", 10, 99);
    }
    public void OnTapLocalPushOne(Transform obj)
    {
        LocalPushHelper.ReserveLocalPush(Message.LocalPushFiveDaysLeft, (int)LocalPushTestTime.One, 96);
    }
    public void OnTapLocalPushThree(Transform obj)
    {
        LocalPushHelper.ReserveLocalPush(Message.LocalPushTenDaysLeft, (int)LocalPushTestTime.Three, 97);
    }
    public void OnTapLocalPushFive(Transform obj)
    {
        // Reserves two messages with the same delay under different ids, 98 and 95.
        LocalPushHelper.ReserveLocalPush(Message.LocalPushFifteenDaysLeft, (int)LocalPushTestTime.Five, 98);
        LocalPushHelper.ReserveLocalPush(Message.LocalPushTwentyDaysLeft, (int)LocalPushTestTime.Five, 95);
    }
    public void OnTapCancelLocalPush(Transform obj)
    {
        LocalPushHelper.CancelLocalPush(99);
        LocalPushHelper.CancelLocalPush(98);
        LocalPushHelper.CancelLocalPush(97);
        LocalPushHelper.CancelLocalPush(96);
        LocalPushHelper.CancelLocalPush(95);
    }
    /// <summary>
    /// Loads the given scene without closing the panel, which persists through DontDestroyOnLoad.
    /// </summary>
    public void OnTapSceneButton(SceneName scene)
    {
        StartCoroutine(CommonSceneManager.LoadScene(scene));
    }

    /// <summary>
    /// ガチャを全開放ペロリンの術
    /// </summary>
    public void OnTapGachaRelease(int gachaId)
    {
        // Sends GACHA with a "gacha_id", whereas GachaListTask sends GACHA without one to fetch
        // the list. The id arrives through the parameter CreateGachaButton binds.
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("debug_type", (int)DebugConnectType.GACHA);
        sendDic.Add("gacha_id", gachaId);
        StartCoroutine(SetDebugTask(sendDic));
    }



    public void OnTapGachaAutoPlay(int gachaId, int gachaType, int gachaPlayNumber)
    {
        // Asks for confirmation before playing. OK closes the popup and calls OnGachaPlayExecute
        // with the same three values; No only closes it.
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.OK, () =>
        {
            CommonPopupManager.ClosePopup();
            OnGachaPlayExecute(gachaId, gachaType, gachaPlayNumber);
        },
        Message.No, () =>
        {
            CommonPopupManager.ClosePopup();
        });
        CommonPopupManager.ShowSmallPopupMessage("VIP入会してますか？\n対象のガチャは開放されてますか？\nハートはいっぱい所持してますか？",
            null, 18, format, false, false, "[0e1438]");
    }
    /// <summary>
    /// ガチャをプレイ
    /// </summary>
    /// <param name="SendGachaSeriesId"></param>
    /// <param name="SendGachaType"></param>
    /// <param name="SendGachaPlayNumber"></param>
    public void OnGachaPlayExecute(int SendGachaSeriesId, int SendGachaType, int SendGachaPlayNumber)
    {
        // Clears the previous play state before a new play.
        GachaPlayDao.Reset();
        // A change of series discards the stored debug result so results from different series are
        // not mixed; playing the same series again keeps it.
        if (GachaSereiseId != SendGachaSeriesId)
        {
            SessionData.Delete(SessionDataKey.DEBUG_GCHA_RESULT);
        }
        GachaSereiseId = SendGachaSeriesId;
        GachaType = SendGachaType;
        GachaPlayNumber = SendGachaPlayNumber;
        // Marks the next play as a debug play for code that reads IsDebugGachaPlay.
        IsDebugGachaPlay = true;
        StartCoroutine(StartPostGachaPlay(SendGachaSeriesId, SendGachaType, SendGachaPlayNumber));
    }
    #endregion
    #region プライベート変数
    /// <summary>
    /// Single-button popup shown when a gated handler runs while isDebug is false.
    /// </summary>
    private void debugUserPopUp()
    {
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.OK, () =>
        {
            CommonPopupManager.ClosePopup();
        });
        CommonPopupManager.ShowSmallPopupMessage("本番はデバッグユーザー\nでないと使えません。",
            null, 18, format, false, false, "[0e1438]");
    }
    /// <summary>
    /// Returns the cached isDebug, which stays false until a debug API response sets it.
    /// </summary>
    private bool checkEnvAndDebug()
    {
        if (isDebug)
        {
            return true;
        }
        return false;
    }

    private IEnumerator SetDebugTask(Dictionary<string, object> sendDic)
    {
        // Every call empties the shared gacha list first, whatever the request type; the list is
        // refilled only if the response carries "gacha_list".
        gachaListDic = new Dictionary<int, string>();
        string responseData = string.Empty;
        // The callback stores the raw response, and the enumerator is stepped by hand, one
        // MoveNext per frame, until it ends.
        IEnumerator process = CommonWebRequest.Api("/api/debug_button_api.php", sendDic, (string response) =>
        {
            responseData = response;
        });
        while (process.MoveNext())
        {
            yield return null;
        }
        // A response that is not a JSON object gives null and leaves every field unchanged.
        IDictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        try
        {
            if (responseDataDic != null)
            {
                if (responseDataDic.ContainsKey("gacha_list") && responseDataDic["gacha_list"] != null)
                {
                    // "gacha_list" maps id strings to objects, and only each object's "title" is
                    // kept; {"12":{"title":"A"}} gives gachaListDic[12] = "A". Only
                    // KeyNotFoundException is caught, so a non-numeric id or a value of another
                    // type throws out of the coroutine.
                    IDictionary<string, object> gachaList = responseDataDic["gacha_list"] as IDictionary<string, object>;
                    foreach (KeyValuePair<string, object> pair in gachaList)
                    {
                        IDictionary<string, object> gachaDataDic = pair.Value as IDictionary<string, object>;
                        foreach (KeyValuePair<string, object> pair2 in gachaDataDic)
                        {

                            if (pair2.Key == "title")
                            {
                                gachaListDic.Add(Convert.ToInt32(pair.Key), (string)pair2.Value);
                            }
                        }
                    }
                }
                // Each field is optional and is overwritten only when present and non-null;
                // otherwise the earlier value persists.
                if (responseDataDic.ContainsKey("now_datetime") && responseDataDic["now_datetime"] != null)
                {
                    debugNowTime = (string)responseDataDic["now_datetime"];
                }
                if (responseDataDic.ContainsKey("real_datetime") && responseDataDic["real_datetime"] != null)
                {
                    nowTime = (string)responseDataDic["real_datetime"];
                }
                if (responseDataDic.ContainsKey("is_debug") && responseDataDic["is_debug"] != null)
                {
                    isDebug = (bool)responseDataDic["is_debug"];

                }
            }
        }
        catch (KeyNotFoundException e)
        {
            Debug.LogError("データ取得失敗（インターフェースが異なる）");
            Debug.LogError(e.StackTrace);
        }
    }
    private IEnumerator DebugOpenTask()
    {
        // Only opening refreshes state; debug_type 0 is sent to read is_debug, the times and any
        // gacha list.
        if (!isDebugOpen)
        {
            Dictionary<string, object> sendDic = new Dictionary<string, object>();
            sendDic.Add("debug_type", 0);
            yield return StartCoroutine(SetDebugTask(sendDic));
        }
        SetDebugButton();
    }
    private IEnumerator GachaListTask(string tapAction)
    {
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("debug_type", (int)DebugConnectType.GACHA);
        // Waits for the list before building buttons, because CreateMenu's GACHAFULLOPEN case
        // reads gachaListDic. A single action name is passed because every gacha button calls the
        // same handler.
        yield return StartCoroutine(SetDebugTask(sendDic));
        childItemButtonActionList = new List<string>()
            {
                tapAction
            };
        CreateMenu(DebugButtonType.GACHAFULLOPEN.ToString(), (int)DebugButtonType.GACHAFULLOPEN, null, childItemButtonActionList);
    }

    /// <summary>
    /// ガチャプレイを実行
    /// </summary>
    private IEnumerator StartPostGachaPlay(int SendGachaSeriesId, int SendGachaType, int SendGachaPlayNumber)
    {
        // The trailing two zeros are passed as they stand to GachaPlayDao.Using. PlayStatus 0
        // leads to the result scene; any other status leads to an error popup.
        yield return StartCoroutine(GachaPlayDao.Using(SendGachaSeriesId, SendGachaType, SendGachaPlayNumber, 0, 0));
        if (GachaPlayDao.PlayStatus == 0)
        {
            gachaPlaySuccess();
        }
        else
        {
            gachaPlayFailure(GachaPlayDao.PlayStatus);
        }
    }
    /// <summary>
    /// ガチャ結果画面へ
    /// </summary>
    private void gachaPlaySuccess()
    {
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventResultScene));
    }

    /// <summary>
    /// プレイ結果がエラーの場合
    /// </summary>
    /// <param name="playStatus"></param>
    private void gachaPlayFailure(int playStatus)
    {
        // Statuses 1, 2 and 3 select specific messages, while 4 and any other value keep the
        // default. The OK button loads nextScene, which is always the top scene here.
        string title = Message.GachaPlayExchangeImpossible;
        SceneName nextScene = SceneName.TopScene;
        switch (playStatus)
        {
            case 1:
                title = Message.GachaPlayExchangeLackHeart;
                break;
            case 2:
                title = Message.GachaPlayExchangeEventOver;
                break;
            case 3:
                title = Message.GachaPlayExchangeAlreadyComplete;
                break;
            case 4:
                title = Message.GachaPlayExchangeImpossible;
                break;
            default:
                break;
        }
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.OK, () =>
        {
            StartCoroutine(CommonSceneManager.LoadScene(nextScene));
        });
        CommonPopupManager.ShowSmallPopupMessage(title,
            null, 20, format, false, false, "[0e1438]");
    }
    #endregion
}
