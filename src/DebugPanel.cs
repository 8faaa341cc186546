/*
 * A draggable debug overlay that persists across scene loads and lets a tester view device,
 * session and stored preference values, jump to any scene, reset local data, call server-side
 * debug actions and schedule test local notifications. Public OnTap handlers, wired from UI
 * buttons, choose which sub-panel is active and set DebugType. While isDebugOpen is true, Update
 * rebuilds the label text every frame from that type. Dragging works through OnMouseDown and
 * OnMouseUp, which set isDrag, and a small state machine in Update that captures a cursor offset
 * when a drag begins and moves the panel each frame. Server actions run as coroutines on this
 * object, and the subscription switches start a scene load without waiting for the request to
 * finish.
 */
using Firebase.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SolteDor;

/// <summary>デバッグパネル</summary>
public class DebugPanel : MonoBehaviour {
    /// <summary>サーバーに対してデバッグ接続を行う際の種別</summary>
    private enum DebugConnectType : int {
        /// <summary>
        /// SetDebugTask sends the integer value as debug_type, so renumbering these members changes
        /// the request sent to the server.
        /// </summary>
        ADD_POINT = 1,
        ADD_HEART = 2,
        SWITCH_SUBSCRIPTION = 3,
        SWITCH_NOT_SUBSCRIPTION = 4,
    }

    /// <summary>デバッグパネルをOpenした際の種別</summary> 
    private enum DebugOpenType : int {
        /// <summary>
        /// Update's display switch uses the literals 1, 2 and 3 for the same three views rather
        /// than this enum.
        /// </summary>
        DEVIVEINFO = 1,
        SESSION = 2,
        PREFS = 3,
    }

    /// <summary>ローカルPUSH通知の検証用の秒数</summary>
    private enum LocalPushTestTime : int {
        /// <summary>
        /// Values are seconds, passed as the delay to LocalPushHelper.ReserveLocalPush; One is 60
        /// seconds, or one minute.
        /// </summary>
        One = 60,
        Three = 180,
        Five = 300
    }

    /// <summary>
    /// Root of the open panel. TapDebugButton toggles it and looks up its AddItem and
    /// SwitchUserInfo children by name.
    /// </summary>
    [SerializeField]
    private GameObject background;

    /// <summary>
    /// Holds deviceInfo and is shown for DebugType 1, 2 and 3.
    /// </summary>
    [SerializeField]
    private GameObject LabelPanel;

    [SerializeField]
    private GameObject LocalPanel;

    [SerializeField]
    private GameObject ScenePanel;

    [SerializeField]
    private GameObject AddItemPanel;

    [SerializeField]
    private GameObject SwitchPanel;

    /// <summary>
    /// Template cloned by CreateSceneButton. Each clone must have a SceneLabel child with a UILabel
    /// and a UIEventTrigger component, because both are fetched directly from it.
    /// </summary>
    [SerializeField]
    private GameObject SceneButtonBase;

    /// <summary>
    /// Update rewrites this label every frame while the panel is open.
    /// </summary>
    [SerializeField]
    private UILabel deviceInfo;

    /// <summary>
    /// On each tap, TapDebugButton resets the first UIScrollView found on this object or its
    /// children.
    /// </summary>
    [SerializeField]
    private UIScrollView ScrollView;

    /// <summary>
    /// Static, so it outlives this component. TapDebugButton replaces it with an empty list when
    /// the panel closes outside PlayScene and PlaySceneChatMode.
    /// </summary>
    public static List<string> storyList = new List<string>();

    /// <summary>
    /// OnMouseDown sets it and OnMouseUp clears it. Update reads it to decide the next drag step.
    /// </summary>
    private bool isDrag = false;

    /// <summary>
    /// Becomes true after the first CreateScene, so later scene-change taps reuse the buttons
    /// already built.
    /// </summary>
    private bool isSceneTap = false;

    /// <summary>
    /// Vertical offset that CreateScene accumulates, growing by 50 per button.
    /// </summary>
    private int heightsixe = 0;

    /// <summary>
    /// True while the panel is open; it gates the per-frame text rebuild in Update.
    /// </summary>
    private bool isDebugOpen = false;

    /// <summary>
    /// Selects the text Update builds: 1 for device info, 2 for session data, 3 for stored
    /// preferences. Any other value leaves deviceInfo empty.
    /// </summary>
    private int DebugType = 0;

    /// <summary>
    /// Drag state. NONE means no transition is pending.
    /// </summary>
    private enum STEP {
        NONE = -1,
        IDLE = 0,
        DRAGGING,
    }

    private STEP step = STEP.IDLE;
    /// <summary>
    /// Holds a requested transition; the loop in Update consumes it and resets it to NONE.
    /// </summary>
    private STEP stepNext = STEP.NONE;
    /// <summary>
    /// screenPoint keeps the panel's depth in screen space so cursor points convert back onto the
    /// same plane. offset is the gap between the panel and the cursor when the drag began.
    /// </summary>
    private Vector3 screenPoint;
    private Vector3 offset;

    /// <summary>アウェイクです</summary>
    private void Awake() {
        // Keeps the panel across scene loads, so coroutines started here keep running after the
        // scenes they load replace the current one.
        DontDestroyOnLoad(this);
        // Applies a uniform x and y scale of 0.0025 while keeping z at 1.
        float scalePanel = 0.0025f;
        transform.localScale = new Vector3(scalePanel, scalePanel, 1);
    }

    /// <summary>スタートです</summary>
    private void Start() {
        // Every part starts hidden until TapDebugButton opens the panel.
        background.SetActive(false);
        LabelPanel.SetActive(false);
        ScenePanel.SetActive(false);
        LocalPanel.SetActive(false);
        AddItemPanel.SetActive(false);
        SwitchPanel.SetActive(false);
    }

    /// <summary>毎時処理を行います</summary>
    private void Update() {
        //　状態判定.
        switch (step) {
            case STEP.IDLE:
                // ドラッグ開始判定
                if (isDrag) {
                    // Only a transition is requested here; the loop below applies it.
                    stepNext = STEP.DRAGGING;
                }
                break;

            // ドラッグ中はドラッグ終了判定.
            case STEP.DRAGGING:
                // ドラッグ終了判定.
                if (!isDrag) {
                    stepNext = STEP.IDLE;
                }
                break;
        }

        // Applies pending transitions. Entering DRAGGING calls beginDragging once, so the offset
        // is captured before the first doDragging in the same frame.
        while (stepNext != STEP.NONE) {
            step = stepNext;
            stepNext = STEP.NONE;

            switch (step) {
                case STEP.DRAGGING:
                    Debug.Log("start drag" + this.name);
                    beginDragging();
                    break;

                case STEP.IDLE:
                    Debug.Log("end drag" + this.name);
                    break;
            }
        }

        // Runs every frame while dragging, including the frame in which the drag began.
        switch (step) {
            case STEP.DRAGGING:
                doDragging();
                break;
        }

        // The text is rebuilt from live values every frame, so the label follows changes without a
        // refresh tap.
        if (isDebugOpen) {
            var text = new List<string>();
            switch (DebugType) {
                case 1:
                    // UID is stored encoded and is shown decoded through EncryptUtility.Decode;
                    // the preference view below shows it the same way.
                    text.Add("UID : " + EncryptUtility.Decode(VCPermanentData.GetData(VCPermanentData.KEY.UID)) + "\n");
                    text.Add("F-name : " + UserDao.FirstName + "\n");
                    text.Add("L-name : " + UserDao.LastName + "\n");
                    text.Add("Point : " + UserDao.TotalPoint + "\n");
                    text.Add("AppliVer. : " + VCPlugin.GetAppliVersion(false) + "\n");
                    text.Add("Model : " + VCPlugin.GetModel(false) + "\n");
                    text.Add("OSVersion : " + VCPlugin.GetOSVersion(false) + "\n");
                    text.Add("Carrier : " + VCPlugin.GetNetworkCarrier(false) + "\n");
                    text.Add("PlatformID : " + VCPlugin.GetPlatformID() + "\n");
                    text.Add("SaveFileSize : " + DeviceInfo.GetDeviceSaveMaterialSize(VCPlugin.GetPersistentDataPath()) + "\n");
                    text.Add("Time : " + DeviceInfo.DeviceTime + "\n");
                    text.Add("ConnectType : " + DeviceInfo.ConnectType + "\n");
                    text.Add("DataPath : " + VCPlugin.GetPersistentDataPath() + "\n");
                    text.Add("PushToken : " + VCPlugin.GetPushToken(false) + "\n");
                    text.Add("TimeZone : " + VCPlugin.GetTimeZone(false) + "\n");
                    text.Add("Country : " + DeviceInfo.Country + "\n");
                    text.Add("Language : " + DeviceInfo.Language + "\n");
                    text.Add("Push : " + DeviceInfo.PushNotificationSettings + "\n");
                    text.Add("VdaqVID : " + VCPlugin.GetVdaqVID(false) + "\n");
                    text.Add("OldVID : " + VCPlugin.GetOldVID(false) + "\n");
                    break;
                case 2:
                    // Values come from SessionData through a typed Get, and enum values are shown
                    // by name.
                    text.Add("TITLE_ID : " + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "\n");
                    text.Add("SCRIPT_ID : " + SessionData.Get<int>(SessionDataKey.SCRIPT_ID) + "\n");
                    text.Add("SCORE : " + SessionData.Get<int>(SessionDataKey.SCORE) + "\n");
                    text.Add("BRANCH_SCORE : " + SessionData.Get<int>(SessionDataKey.BRANCH_SCORE) + "\n");
                    text.Add("GSTORY_ID : " + SessionData.Get<int>(SessionDataKey.GSTORY_ID) + "\n");
                    text.Add("CHAPTER_ID : " + SessionData.Get<int>(SessionDataKey.CHAPTER_ID) + "\n");
                    text.Add("TITLE_SCENE_TITLE_ID : " + SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID) + "\n");
                    text.Add("SHOP_POPUP_TAB : " + SessionData.Get<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB) + "\n");
                    text.Add("RECOMMEND_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.RECOMMEND_POPUP_FLAG) + "\n");
                    text.Add("REVIEW_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.REVIEW_POPUP_FLAG) + "\n");
                    text.Add("RECOMMEND_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.RECOMMEND_POPUP_FLAG) + "\n");
                    text.Add("NEXT_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.NEXT_POPUP_FLAG) + "\n");
                    text.Add("GSTORY_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.GSTORY_POPUP_FLAG) + "\n");
                    text.Add("RETURN_SCENE_NAME : " + SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString() + "\n");
                    text.Add("NEXT_SCENE_NAME : " + SessionData.Get<SceneName>(SessionDataKey.NEXT_SCENE_NAME).ToString() + "\n");
                    text.Add("MOVIE_URL : " + SessionData.Get<string>(SessionDataKey.MOVIE_URL) + "\n");
                    text.Add("MOVIE_RETURN_SCENE : " + SessionData.Get<SceneName>(SessionDataKey.MOVIE_RETURN_SCENE).ToString() + "\n");
                    break;
                case 3:
                    // Apart from UID, every stored value here is shown exactly as
                    // VCPermanentData.GetData returns it, without decoding.
                    text.Add("UID : " + EncryptUtility.Decode(VCPermanentData.GetData(VCPermanentData.KEY.UID)) + "\n");
                    text.Add("INSTALL_TOKEN : " + VCPermanentData.GetData(VCPermanentData.KEY.INSTALL_TOKEN) + "\n");
                    text.Add("PRIVATE_CODE : " + VCPermanentData.GetData(VCPermanentData.KEY.PRIVATE_CODE) + "\n");
                    text.Add("AES_KEY : " + VCPermanentData.GetData(VCPermanentData.KEY.AES_KEY) + "\n");
                    text.Add("BOOKSHELF_SELECT_TAB : " + VCPermanentData.GetData("BOOKSHELF_SELECT_TAB") + "\n");
                    text.Add("POLICY_VERSION : " + VCPermanentData.GetData("POLICY_VERSION") + "\n");
                    text.Add("BIRTHDAY_CAUTION_POPUP_FLAG : " + VCPermanentData.GetData("BIRTHDAY_CAUTION_POPUP_FLAG") + "\n");
                    text.Add("RECCOMEND_DATA : " + VCPermanentData.GetData("RECCOMEND_DATA") + "\n");
                    text.Add("RECCOMEND_NOT_BUY_DATA : " + VCPermanentData.GetData("RECCOMEND_NOT_BUY_DATA") + "\n");
                    text.Add("TITLE_SEARCH_WORD : " + VCPermanentData.GetData("TITLE_SEARCH_WORD") + "\n");
                    text.Add("STORY_CLEAR_COUNT : " + VCPermanentData.GetData("STORY_CLEAR_COUNT") + "\n");
                    text.Add("NEW_DISPLAY_NEWS : " + VCPermanentData.GetData("NEW_DISPLAY_NEWS") + "\n");
                    text.Add("NEW_DISPLAY_ENQUETE : " + VCPermanentData.GetData("NEW_DISPLAY_ENQUETE") + "\n");
                    text.Add("BULK_DOWNLOAD_DATA : " + VCPermanentData.GetData("BULK_DOWNLOAD_DATA") + "\n");
                    text.Add("SUBSCRIPTION_MONTH_CHECK : " + VCPermanentData.GetData("SUBSCRIPTION_MONTH_CHECK") + "\n");
                    text.Add("FIRST_PURCHASED_FLAG : " + VCPermanentData.GetData("FIRST_PURCHASED_FLAG") + "\n");
                    text.Add("FIRST_PURCHASED_SUBSCRIBE_FLAG : " + VCPermanentData.GetData("FIRST_PURCHASED_SUBSCRIBE_FLAG") + "\n");
                    text.Add("BOOKSHELF_SELECT_TAB : " + VCPermanentData.GetData("BOOKSHELF_SELECT_TAB") + "\n");
                    // ホームダオとスタートアップ生成されている場合
                    if (HomeDao.MStartupPopupDao != null) {
                        var dtos = HomeDao.MStartupPopupDao.GetDtoList();
                        if (dtos != null) {
                            foreach (var item in dtos) {
                                // このゲームに存在しているスタートアップポップアップIdを回す
                                text.Add(string.Format("STARTUP_POPUP_DATA_{0}",item.StartupPopupId) + " : " + VCPermanentData.GetData(string.Format("STARTUP_POPUP_DATA_{0}",item.StartupPopupId)) + "\n");
                            }
                        }
                    }

                    // JSONファイルをプレファレンスから生成するか
                    text.Add("PREFS_SAVE_JSON_FILE_REMAKE_FLAG : " + VCPermanentData.GetData("PREFS_SAVE_JSON_FILE_REMAKE_FLAG") + "\n");
                    break;

                default:
                    break;
            }

            // Each entry already ends in a newline and another is appended, so entries are
            // separated by a blank line; for example, "Point : 5\n" becomes "Point : 5\n\n".
            deviceInfo.text = string.Empty;
            foreach (var st in text) {
                deviceInfo.text += st;
                deviceInfo.text += "\n";
            }
        }
    }

    private void beginDragging() {
        // Captures the panel's screen depth so the cursor, which has only x and y, can be
        // converted back to world space at that depth.
        screenPoint = Camera.main.WorldToScreenPoint(transform.position);

        float mousePositionX = Input.mousePosition.x;
        float mousePositionY = Input.mousePosition.y;
        // Example: with the panel at world x 2 and the cursor at world x 1.5, offset x is 0.5, so
        // doDragging keeps the panel 0.5 to the right of the cursor instead of snapping it onto
        // the cursor.
        offset = transform.position - Camera.main.ScreenToWorldPoint(new Vector3(mousePositionX, mousePositionY, screenPoint.z));
    }

    private void doDragging() {
        float mousePositionX = Input.mousePosition.x;
        float mousePositionY = Input.mousePosition.y;
        Vector3 cursorPoint = new Vector3(mousePositionX, mousePositionY, screenPoint.z);

        // Camera.main is read every frame; both drag methods need a camera tagged MainCamera.
        Vector3 cursorPosition = Camera.main.ScreenToWorldPoint(cursorPoint) + offset;
        transform.position = cursorPosition;
    }


    /// <summary>デバッグパネルのドラッグを開始します</summary>
    public void OnMouseDown() {
        // Unity calls OnMouseDown and OnMouseUp for a collider on this object; Update turns the
        // flag into a state change.
        isDrag = true;
    }

    /// <summary>デバッグパネルのドラッグを終了します</summary>
    public void OnMouseUp() {
        isDrag = false;
    }

    /// <summary>シーンボタンの作成を行います</summary>
    private void CreateScene() {
        // Restarts the layout from the top. OnTapSceneChange runs this only once because
        // isSceneTap blocks repeats.
        heightsixe = 0;
        var sceneNames = Enum.GetValues(typeof(SceneName));
        foreach (SceneName sceneName in sceneNames) {
            // SceneConnectScene gets no button.
            if (sceneName == SceneName.SceneConnectScene) {
                continue;
            }
            // Example: the first button sits at y 188, the second at 138 and the third at 88 in
            // ScenePanel's local space.
            this.CreateSceneButton(sceneName, heightsixe);
            heightsixe += 50;
        }
        isSceneTap = true;
    }

    /// <summary>シーンボタンを作成します</summary>
    /// <param name="sceneName">完成したボタンに代入する文字指定</param>
    /// <param name="height">ボタンを並び替えるための数値指定</param>
    private void CreateSceneButton(SceneName sceneName, int height) {
        // The clone is parented to ScenePanel, so it shows and hides with that panel.
        var sceneButton = Instantiate(SceneButtonBase, ScenePanel.transform);
        sceneButton.name = "SceneButton_" + sceneName.ToString();
        sceneButton.transform.Find("SceneLabel").GetComponent<UILabel>().text = sceneName.ToString();
        sceneButton.transform.localPosition = new Vector3(-86f, 188 - height, 0f);
        sceneButton.SetActive(true);
        // EventDelegate binds by method name, so renaming OnTapSceneButton breaks these buttons.
        // parameters[0] is that method's scene argument.
        EventDelegate ev = new EventDelegate(this, "OnTapSceneButton");
        ev.parameters[0].value = sceneName;
        UIEventTrigger et = sceneButton.GetComponent<UIEventTrigger>();
        et.onClick.Add(ev);
    }

    /// <summary>指定されたシーンに遷移します</summary>
    /// <param name="scene">suffixがSceneNameの列挙型</param>
    public void OnTapSceneButton(SceneName scene) {
        // The load runs as a coroutine on this persistent object.
        StartCoroutine(CommonSceneManager.LoadScene(scene));
    }

    /// <summary>デバックボタン押下時</summary>
    public void TapDebugButton() {
        // The scroll position is reset on both open and close.
        ScrollView.GetComponentInChildren<UIScrollView>().ResetPosition();
        // Opening always starts in the device info view with the other sub-panels hidden.
        if (!isDebugOpen) {
            background.SetActive(true);
            ScenePanel.SetActive(false);
            LocalPanel.SetActive(false);
            AddItemPanel.SetActive(false);
            SwitchPanel.SetActive(false);
            isDebugOpen = true;
            LabelPanel.SetActive(true);
            DebugType = 1;

            // Addアイテム、切替えユーザーのボタンが押せないようにする処理
            background.transform.Find("AddItem").GetComponent<UISprite>().color = Color.gray;
            // These children are found by name under background, so renaming them in the scene
            // makes Find fail here.
            background.transform.Find("AddItem").GetComponent<BoxCollider>().enabled = false;
            background.transform.Find("SwitchUserInfo").GetComponent<UISprite>().color = Color.gray;
            background.transform.Find("SwitchUserInfo").GetComponent<BoxCollider>().enabled = false;
        } else {
            // The story list is kept when closing inside PlayScene or PlaySceneChatMode and
            // emptied anywhere else. The check compares scene name strings.
            if (SceneManager.GetActiveScene().name != SceneName.PlayScene.ToString() && SceneManager.GetActiveScene().name != SceneName.PlaySceneChatMode.ToString()) {
                storyList = new List<string>();
            }
            // Closing hides background and clears isDebugOpen, which stops the text rebuild. The
            // sub-panel states are set again on the next open.
            background.SetActive(false);
            isDebugOpen = false;
        }
    }

    /// <summary>端末情報の表示</summary>
    public void OnTapDeviceinfo() {
        // Same sub-panel switch as OnTapSession and OnTapPrefs; only DebugType differs.
        LabelPanel.SetActive(true);
        ScenePanel.SetActive(false);
        LocalPanel.SetActive(false);
        AddItemPanel.SetActive(false);
        SwitchPanel.SetActive(false);
        DebugType = 1;
    }

    /// <summary>
    /// 全リセットを行います
    /// プレファレンス、ファイル、アプリのリセットを行います
    /// </summary>
    public void OnTapAllRest() {
        // Clears all PlayerPrefs, the directories FileUtility removes and the Data folder under
        // the persistent path, then quits. Application.Quit has no effect in the Unity editor.
        PlayerPrefs.DeleteAll();
        FileUtility.AllDeleteDirectory();
        FileUtility.DeleteDirectory(VCPlugin.GetPersistentDataPath() + "/Data");
        ShortCutStoryHelper.RemoveStory();
        Application.Quit();
    }

    /// <summary>
    /// プレファレンスのリセットを行います
    /// アプリのリセットまで行います
    /// </summary>
    public void OnTapPrefsRest() {
        // Files on disk are kept; only PlayerPrefs and the shortcut story are removed before
        // quitting.
        PlayerPrefs.DeleteAll();
        ShortCutStoryHelper.RemoveStory();
        Application.Quit();
    }

    /// <summary>
    /// ファイルのリセットを行います
    /// アプリのリセットまで行います
    /// </summary>
    public void OnTapFileRest() {
        // PlayerPrefs and the shortcut story are left in place.
        FileUtility.AllDeleteDirectory();
        FileUtility.DeleteDirectory(VCPlugin.GetPersistentDataPath() + "/Data");
        Application.Quit();
    }

    /// <summary>セッション情報の表示</summary>
    public void OnTapSession() {
        LabelPanel.SetActive(true);
        ScenePanel.SetActive(false);
        LocalPanel.SetActive(false);
        AddItemPanel.SetActive(false);
        SwitchPanel.SetActive(false);
        DebugType = 2;
    }

    /// <summary>プレファレンス情報の表示</summary>
    public void OnTapPrefs() {
        LabelPanel.SetActive(true);
        ScenePanel.SetActive(false);
        LocalPanel.SetActive(false);
        AddItemPanel.SetActive(false);
        SwitchPanel.SetActive(false);
        DebugType = 3;
    }

    /// <summary>追加ボタン押下時</summary>
    public void OnTapAddItem() {
        LabelPanel.SetActive(false);
        ScenePanel.SetActive(false);
        LocalPanel.SetActive(false);
        AddItemPanel.SetActive(true);
        SwitchPanel.SetActive(false);
    }

    /// <summary>切替え押下時</summary>
    public void OnTapSwitch() {
        LabelPanel.SetActive(false);
        ScenePanel.SetActive(false);
        LocalPanel.SetActive(false);
        AddItemPanel.SetActive(false);
        SwitchPanel.SetActive(true);
        // Player type 2 disables the SwitchVolko button, which would set type 2, and enables
        // SwitchNotVolko. Any other value does the reverse.
        if (UserDao.PlayerType == 2) {
            SwitchPanel.transform.Find("SwitchVolkoLabel").GetComponent<UILabel>().text = "<ボル子切替え>\n【いま】ボル子";
            SwitchPanel.transform.Find("SwitchVolko").GetComponent<UISprite>().color = Color.gray;
            SwitchPanel.transform.Find("SwitchVolko").GetComponent<BoxCollider>().enabled = false;

            SwitchPanel.transform.Find("SwitchNotVolko").GetComponent<UISprite>().color = Color.black;
            SwitchPanel.transform.Find("SwitchNotVolko").GetComponent<BoxCollider>().enabled = true;
        } else {
            SwitchPanel.transform.Find("SwitchVolkoLabel").GetComponent<UILabel>().text = "<ボル子切替え>\n【いま】脈あり子";
            SwitchPanel.transform.Find("SwitchNotVolko").GetComponent<UISprite>().color = Color.gray;
            SwitchPanel.transform.Find("SwitchNotVolko").GetComponent<BoxCollider>().enabled = false;

            SwitchPanel.transform.Find("SwitchVolko").GetComponent<UISprite>().color = Color.black;
            SwitchPanel.transform.Find("SwitchVolko").GetComponent<BoxCollider>().enabled = true;
        }

        // Any positive SubscriptionContinuedMonths counts as subscribed. Zero or less shows the
        // other state and enables only SwitchSubscription.
        if (UserDao.SubscriptionContinuedMonths > 0) {
            SwitchPanel.transform.Find("SwitchSubscriptionLabel").GetComponent<UILabel>().text = "<月額切替え>\n【いま】月額会員";
            SwitchPanel.transform.Find("SwitchSubscription").GetComponent<UISprite>().color = Color.gray;
            SwitchPanel.transform.Find("SwitchSubscription").GetComponent<BoxCollider>().enabled = false;
            SwitchPanel.transform.Find("SwitchNotSubscription").GetComponent<UISprite>().color = Color.black;
            SwitchPanel.transform.Find("SwitchNotSubscription").GetComponent<BoxCollider>().enabled = true;
        } else {
            SwitchPanel.transform.Find("SwitchSubscriptionLabel").GetComponent<UILabel>().text = "<月額切替え>\n【いま】非月額会員";
            SwitchPanel.transform.Find("SwitchNotSubscription").GetComponent<UISprite>().color = Color.gray;
            SwitchPanel.transform.Find("SwitchNotSubscription").GetComponent<BoxCollider>().enabled = false;
            SwitchPanel.transform.Find("SwitchSubscription").GetComponent<UISprite>().color = Color.black;
            SwitchPanel.transform.Find("SwitchSubscription").GetComponent<BoxCollider>().enabled = true;
        }
    }

    /// <summary>
    /// Posts debug_type to the test debug endpoint and steps through the returned enumerator by
    /// hand, yielding one frame per step until it ends.
    /// </summary>
    private IEnumerator SetDebugTask(int debugType) {
        var sendDic = new Dictionary<string, object>();
        sendDic.Add("debug_type", debugType);

        var responseData = string.Empty;
        var process = CommonWebRequest.Api(
                                            "/test/debug_button_api.php", sendDic,
                                            (string response) => {
                                                responseData = response;
                                            },
                                            true,
                                            null
                                        );
        // Stepping the inner enumerator inside this coroutine keeps the request on this persistent
        // object, so it continues across scene loads.
        while (process.MoveNext()) { yield return null; }
    }

    /// <summary>[サーバー]ポイント付与をデバックを行います</summary>
    public void OnTapAddPoint() {
        // The tap returns at once, and the request runs over later frames.
        StartCoroutine(SetDebugTask((int)DebugConnectType.ADD_POINT));
    }

    /// <summary>[サーバー]ハート付与をデバックを行います</summary>
    public void OnTapAddHeart() {
        StartCoroutine(SetDebugTask((int)DebugConnectType.ADD_HEART));
    }

    /// <summary>ボル子に切り替えます</summary>
    public void OnTapSwitchVolko() {
        // Sets the player type locally with no server call, then loads HomeScene and toggles the
        // panel.
        UserDao.playerType = 2;
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
        // TapDebugButton toggles, so calling it while the panel is open closes it.
        this.TapDebugButton();
    }

    /// <summary>脈あり子に切り替えます</summary>
    public void OnTapSwitchNotVolko() {
        UserDao.playerType = 1;
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
        this.TapDebugButton();
    }

    /// <summary>
    /// [サーバー]月額会員に切り替えます
    /// タイトル画面に遷移させます
    /// デバックパネルを消去します
    /// </summary>
    public void OnTapSwitchSubscription() {
        // The request, the TopScene load and the close all start in the same frame. The scene load
        // does not wait for the server response.
        StartCoroutine(SetDebugTask((int)DebugConnectType.SWITCH_SUBSCRIPTION));
        OnTapSceneTop();
        this.TapDebugButton();
    }

    /// <summary>
    /// [サーバー]非月額会員に切り替えます
    /// タイトル画面に遷移させます
    /// デバックパネルを消去します
    /// </summary>
    public void OnTapSwitchNotSubscription() {
        StartCoroutine(SetDebugTask((int)DebugConnectType.SWITCH_NOT_SUBSCRIPTION));
        OnTapSceneTop();
        this.TapDebugButton();
    }

    /// <summary>タイトル画面に遷移します</summary>
    public void OnTapSceneTop() {
        // Both subscription switches also call this.
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
    }

    /// <summary>シーン切替押下時</summary>
    public void OnTapSceneChange() {
        // Buttons are built on the first tap only.
        if (!isSceneTap) {
            this.CreateScene();
        }
        LabelPanel.SetActive(false);
        LocalPanel.SetActive(false);
        ScenePanel.SetActive(true);
        AddItemPanel.SetActive(false);
        SwitchPanel.SetActive(false);
    }

    /// <summary>ローカルPUSH押下時</summary>
    public void OnTapLocalPush() {
        // Reserves a test notification 10 seconds ahead with id 99, one of the ids
        // OnTapCancelLocalPush cancels, then shows LocalPanel.
        LocalPushHelper.ReserveLocalPush(UserDao.FirstName + "さんへ\u300010秒ご：ローカルPUSHテストὉ6 Ὁ5 ✨", 10, 99);
    
        LabelPanel.SetActive(false);
        LocalPanel.SetActive(true);
        ScenePanel.SetActive(false);
        AddItemPanel.SetActive(false);
        SwitchPanel.SetActive(false);
    }

    /// <summary>ローカルPUSHをキャンセルします</summary>
    public void OnTapCancelLocalPush() {
        // Cancels every id the test handlers here reserve: 99 from OnTapLocalPush and 95 to 98
        // from the timed tests.
        LocalPushHelper.CancelLocalPush(99);
        LocalPushHelper.CancelLocalPush(98);
        LocalPushHelper.CancelLocalPush(97);
        LocalPushHelper.CancelLocalPush(96);
        LocalPushHelper.CancelLocalPush(95);
    }
    
    /// <summary>ローカルPUSH:1（Test1分）を表示します</summary>
    public void OnTapLocalPushOne() {
        // Uses id 96 with a delay of 60 seconds.
        LocalPushHelper.ReserveLocalPush(Message.LocalPushFiveDaysLeft, (int)LocalPushTestTime.One, 96);
    }

    /// <summary>ローカルPUSH:3（Test3分）を表示します</summary>
    public void OnTapLocalPushThree() {
        // Uses id 97 with a delay of 180 seconds.
        LocalPushHelper.ReserveLocalPush(Message.LocalPushTenDaysLeft, (int)LocalPushTestTime.Three, 97);
    }

    /// <summary>ローカルPUSH:5（Test5分）を表示します</summary>
    public void OnTapLocalPushFive() {
        // Both notifications share the 300-second delay but use ids 98 and 95, so both are
        // scheduled and both can be cancelled.
        LocalPushHelper.ReserveLocalPush(Message.LocalPushFifteenDaysLeft, (int)LocalPushTestTime.Five, 98);
        LocalPushHelper.ReserveLocalPush(Message.LocalPushTwentyDaysLeft, (int)LocalPushTestTime.Five, 95);
    }
}
