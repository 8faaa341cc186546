/*
 * Runs a portrait novel-reading screen that hosts a web view. Awake fixes the portrait resolution
 * and window margins, and Strart finds the web view, input popup, camera and mask objects by name.
 * Update hides the mask once after a short delay. ReadMoreOpen and SendWebviewClose switch the
 * camera on and off, and closing also notifies the input popup, the script engine controller and
 * the story handler.
 */
using ScriptEngine;
using UnityEngine;

public class PlayNovelController : MonoBehaviour {

    // === 定数 ===
    private const string TYPE_STORY_POPUP_NAME = "TypeStoryPopup";
    private const string CAMERA_NAME = "Camera";
    private const string MASK_NAME = "Mask";

    // === 変数 ===
    /// <summary>文字入力窓</summary>
    private GameObject TypeStoryPopup;
    private GameObject Camera;

    private GameObject BgStoryPopup;
    private GameObject UniWebView;

    private GameObject MaskObject;
    private bool MaskFlag;
    private int MaskDispTime;

	private void Awake() {
        SetResolution.Set(SetResolution.Resolution.Portrait);
        WindowMargin.Create();
    }

    /// <summary>
    /// Only the web view object, its children and its grandchildren move to the UI layer. Deeper
    /// descendants keep their own layer, and the camera stays inactive until ReadMoreOpen.
    /// </summary>
    private void Strart() {
        UniWebView = GameObject.Find("UniWebViewController");
        UniWebView.layer = LayerMask.NameToLayer("UI");
        foreach (Transform child in UniWebView.transform) {
            child.gameObject.layer = LayerMask.NameToLayer("UI");
            foreach (Transform child2 in child.transform) {
                child2.gameObject.layer = LayerMask.NameToLayer("UI");
            }
        }
        TypeStoryPopup = GameObject.Find(TYPE_STORY_POPUP_NAME);
        Camera = GameObject.Find(CAMERA_NAME);
        MaskObject = GameObject.Find(MASK_NAME);
        Camera.SetActive(false);
    }

    private void Update() {
        // MaskDispTime counts Update calls from zero, so the mask is hidden on the 60th frame.
        // MaskFlag then stops both the counting and any further lookups. The mask is found again
        // by name here, so a cached reference is not needed.
        if (MaskFlag == false) {
            MaskDispTime += 1;
            if (MaskDispTime >= 60) {
                MaskFlag = true;
                MaskObject = GameObject.Find(MASK_NAME);
                if (MaskObject != null) {
                    MaskObject.SetActive(false);
                }
            }
        }
    }

    protected void ReadMoreOpen() {
        Camera.SetActive(true);
    }

    protected void SendWebviewClose() {
        // The input popup is closed first. Then both web view owners are told to close, and only
        // then is the camera switched off.
        TypeStoryPopup.SendMessage("CloseStoryPopup");
        gameObject.GetComponent<ScriptEngineController>().WebviewClose();
        ScriptEngine.StoryHandler.Singleton().WebviewClose();
        Camera.SetActive(false);
    }

    //--------------------------------------------------
    // ポイント購入画面へ
    //-------------------------------------------------
    public void PointsBuyScreenTransition() {
    }
}
