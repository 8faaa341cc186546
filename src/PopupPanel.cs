/*
 * Shows prefab popups as a stack over a dimmed and blurred background. Each popup is faded out
 * when another is pushed on top, and faded back in when the one above it closes. panelList and
 * callbackList are parallel stacks: index i holds a popup and the callback Close runs for it. A
 * guard panel at depth 700 with a full-screen collider is switched on while a popup fades out. It
 * is switched off after the next fade-in, or after ReleaseGuard. Show and Close share the stacks,
 * the screen tween and the guard.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using UnityStandardAssets.ImageEffects;

public class PopupPanel : MonoBehaviour
{
    /// <summary>
    /// Target alpha for the black dimming screen when at least one popup is open.
    /// </summary>
    const float SCREEN_ALPHA = 0.7f;

    UITexture mScreenTexture = null;
    TweenAlpha mTweenAlpha = null;
    GameObject mGuardObject = null;

    public bool CountFlag = false;

    bool isVisible = false;

    IList<GameObject> panelList = new List<GameObject>();
    IList<Action> callbackList = new List<Action>();
    /// <summary>
    /// Stack size limit. Popups at index sheetNum - 1 or beyond are added invisible, and the alert
    /// is raised from this count.
    /// </summary>
    int sheetNum = 20;

    BlurOptimized blur;

    void Awake()
    {
        // カメラ設定
        if( null == GameObject.Find("PopupCamera") )
        {
            // The first PopupPanel creates the PopupCamera, and later panels reuse the one found
            // by name.
            GameObject popupCamera = Instantiate(Resources.Load("Prefabs/Popup/PopupCamera") as GameObject) as GameObject;
            popupCamera.name = "PopupCamera";
        }

        name = "PopupPanel";
        gameObject.layer = LayerMask.NameToLayer("Popup");

        // 親をカメラに設定(カメラの移動にパネルを追従させる)
        if (null != Camera.main)
        {
            transform.parent = Camera.main.transform;
            // The blur is reused or added on the main camera but left disabled here. Show and
            // VisibulScreen turn it on when the first popup opens.
            blur = Camera.main.gameObject.GetComponent<BlurOptimized>();
            if (blur == null)
            {
                blur = Camera.main.gameObject.AddComponent<BlurOptimized>();
                blur.blurShader = Shader.Find("Hidden/FastBlurEx");
            }
            
            blur.downsample = 1;
            blur.blurSize = 2.0f;
            blur.blurIterations = 1;


            blur.enabled = false;
        }
        else
        {
            transform.parent = FindObjectOfType<UIRoot>().transform;
        }
        // 初期座標はローカルで0
        transform.localPosition = Vector3.zero;

        // 初期サイズは1(変更不可)
        transform.localScale = new Vector3(1, 1, 1);

        // Panel設定
        UIPanel panel = gameObject.AddComponent<UIPanel>();
        panel.depth = 600;

        // Screen生成
        GameObject screen = new GameObject("Screen");
        screen.transform.parent = transform;
        screen.transform.localPosition = Vector3.zero;
        screen.transform.localScale = new Vector3(1, 1, 1);
        Texture tex = Resources.Load("Common/common_plain_slice") as Texture;
        mScreenTexture = screen.AddComponent<UITexture>();
        mScreenTexture.depth = -100;
        mScreenTexture.width = 1500;
        mScreenTexture.height = 1500;
        mScreenTexture.mainTexture = tex;
        mScreenTexture.color = Color.black;
        mScreenTexture.alpha = 0.0f;
        // The screen starts fully transparent. VisibulScreen and InvisibulScreen tween its alpha
        // from whatever value it has at that moment.
        mScreenTexture.shader = Shader.Find("Custom/NGUIBlur");
        mTweenAlpha = screen.AddComponent<TweenAlpha>();
        mTweenAlpha.style = UITweener.Style.Once;

        // Guard生成
        BoxCollider col = screen.AddComponent<BoxCollider>();
        // The collider on the screen takes touches aimed at widgets behind the popups while the
        // screen exists.
        col.size = new Vector3(1500, 1500);

        // Guard生成
        mGuardObject = new GameObject("PopupGuardPanel");
        mGuardObject.transform.parent = transform;
        mGuardObject.transform.localPosition = Vector3.zero;
        mGuardObject.transform.localScale = new Vector3(1, 1, 1);
        UIPanel guardPanel = mGuardObject.AddComponent<UIPanel>();
        // Depth 700 puts the guard above this panel's depth of 600, so its collider takes input
        // over the popups themselves during transitions.
        guardPanel.depth = 700;

        // Widget生成
        GameObject widget = new GameObject("Widget");
        widget.transform.parent = mGuardObject.transform;
        widget.transform.localPosition = Vector3.zero;
        widget.transform.localScale = new Vector3(1, 1, 1);
        widget.AddComponent<UIWidget>();

        // Guard生成
        col = widget.AddComponent<BoxCollider>();
        col.size = new Vector3(1500, 1500);

        // Popupレイヤー変更
        mGuardObject.layer = LayerMask.NameToLayer("Popup");

        Transform ts = GetComponentInChildren<Transform>(true);
        ChangeLayersRecursively( ts, "Popup" );
    }
    
	void Update()
	{

    }

    /// <summary>
    /// Pushes a new instance of panel and returns it. callback runs when Close pops it.
    /// </summary>
    public GameObject Show(GameObject panel, Action callback)
    {
        float delay = 0.0f;
        float time = 0.3f;

        // 最初の一枚
        if (panelList.Count <= 0)
        {
            // The first popup fades the screen in with no delay, while the new popup fades in at
            // the same time.
            VisibulScreen( delay, time );
            if (blur != null)
            {
                blur.enabled = true;
            }
        }
        // 枚数制限以上
        else if (panelList.Count >= sheetNum - 1)
        {
            // At 19 or more open popups with sheetNum 20, the current top still fades out.
            // CountFlag lets only one alert exist at a time, and the alert's callback pops the top
            // popup.
            InvisibulPanel(panelList[panelList.Count - 1], delay, time);
            delay = time;

            if (CountFlag == false)
            {
                CountFlag = true;
                GameObject.Find("UIRoot/MainCamera/HeaderFooterPanel").AddComponent<AlertPanel>().OnAlertPanel(delegate () 
                {
                    
                    CountFlag = false;
                    Close();
                });
            }
        }
        // 二枚目以降
        else 
        {
            InvisibulPanel(panelList[panelList.Count - 1], delay, time);
            // The new popup waits until the previous top has faded out.
            delay = time;
        }

        GameObject instance = Instantiate(panel, transform) as GameObject;
        instance.layer = LayerMask.NameToLayer("Popup");

        UIWidget widget = instance.GetComponent<UIWidget>();
        if (null == widget)
        {
            Debug.LogError("ポップアップにはUIWidgetを付けて下さい");
            // Without a UIWidget the instance is returned without being pushed, so Close never
            // sees it and its callback is dropped.
            return instance;
        }

        instance.transform.localPosition = Vector3.zero;
        instance.transform.localScale = new Vector3(1, 1, 1);

        // Popupレイヤー変更
        Transform ts = instance.GetComponentInChildren<Transform>(true);
        ChangeLayersRecursively(ts, "Popup");

        instance.AddComponent<TweenAlpha>();

        panelList.Add(instance);
        callbackList.Add(callback);

        // Example: with 19 popups open, the new one makes 20, which is not below 20. It is pushed
        // at alpha 0, and only the guard is released after the fade-out time.
        if (panelList.Count < sheetNum)
        {
            StartCoroutine(VisibulPanel(instance, delay, time));
        }
        else
        {
            //枚数制限以上の場合は、表示しない
            instance.GetComponent<UIWidget>().alpha = 0.0f;

            TweenAlpha alpha = instance.GetComponent<TweenAlpha>();
            alpha.from = 0.0f;
            alpha.to = 0.0f;

            StartCoroutine(ReleaseGuard(delay + time));
        }

        return instance;
    }

    public void Close()
    {
        if (panelList.Count <= 0)
        {
            Debug.LogError("Not found Popup");
            return;
        }

        float delay = 0.0f;
        float time = 0.2f;

        int last = panelList.Count - 1;
        InvisibulPanel(panelList[last], delay, time);
        // Destruction waits 1 second past the 0.2 s fade, so the tween can finish on a live
        // object.
        Destroy(panelList[last], delay + time + 1.0f);
        panelList.RemoveAt(last);

        Action callback = callbackList[last];
        callbackList.RemoveAt(last);

        if (callback != null)
        {
            // The callback runs after the popup is popped, so a Show inside it pushes onto the
            // remaining stack.
            callback();
        }

		delay = time;
        if (panelList.Count <= 0)
        {
            StartCoroutine(InvisibulScreen(delay, time));

            // Fresh lists are created whenever the stack empties.
            panelList = new List<GameObject>();
            callbackList = new List<Action>();
        }
        else if (panelList[panelList.Count - 1] != null)
        {
            StartCoroutine(VisibulPanel(panelList[panelList.Count - 1], delay, time));
        }
        else
        {
            StartCoroutine(InvisibulScreen(delay, time));

            panelList = new List<GameObject>();
            callbackList = new List<Action>();
        }
    }

    void VisibulScreen(float delay, float time)
    {
        mTweenAlpha.from = mScreenTexture.alpha;
        mTweenAlpha.to = SCREEN_ALPHA;
        mTweenAlpha.delay = delay;
        mTweenAlpha.duration = time;
        mTweenAlpha.ResetToBeginning();
        mTweenAlpha.PlayForward();

        if (blur != null)
        {
            blur.enabled = true;
        }
        isVisible = true;
    }

    /// <summary>
    /// The blur goes off at once, and the guard is released only after delay plus time, when the
    /// fade has ended.
    /// </summary>
    IEnumerator InvisibulScreen(float delay, float time)
    {
        mTweenAlpha.from = mScreenTexture.alpha;
        mTweenAlpha.to = 0.0f;
        mTweenAlpha.delay = delay;
        mTweenAlpha.duration = time;
        mTweenAlpha.ResetToBeginning();
        mTweenAlpha.PlayForward();

        if (blur != null)
        {
            blur.enabled = false;
        }
        isVisible = false;
        yield return new WaitForSeconds(delay + time);

        mGuardObject.SetActive(false);
    }

    IEnumerator VisibulPanel(GameObject panel, float delay, float time)
    {
        TweenAlpha tween = panel.GetComponent<TweenAlpha>();
        tween.ResetToBeginning();

        // アルファ値を初期化
        panel.GetComponent<UIWidget>().alpha = 0.0f;

        tween.delay = delay;
        tween.from = 0.0f;
        tween.to = 1.0f;
        tween.duration = time;

        tween.PlayForward();

        yield return new WaitForSeconds(delay + time);

        mGuardObject.SetActive(false);
    }

    void InvisibulPanel(GameObject panel, float delay, float time)
    {
        mGuardObject.SetActive(true);

        UIWidget widget = panel.GetComponent<UIWidget>();
        // The current alpha is read before ResetToBeginning, which can apply the tween's old start
        // value. It is then restored, so the fade starts from what is on screen.
        float alpha = widget.alpha;
        TweenAlpha tween = panel.GetComponent<TweenAlpha>();
        tween.ResetToBeginning();

        // アルファ値を更新
        widget.alpha = alpha;

        tween.delay = delay;
        tween.from = alpha;
        tween.to = 0.0f;
        tween.duration = time;

        tween.PlayForward();
    }

    IEnumerator ReleaseGuard(float wait)
    {
        yield return new WaitForSeconds(wait);

        mGuardObject.SetActive(false);
    }

    void ChangeLayersRecursively(Transform t, string name)
    {
        foreach (Transform n in t)
        {
            n.gameObject.layer = LayerMask.NameToLayer(name);
            ChangeLayersRecursively(n, name);
        }
    }

    void OnDestroy()
    {
        CommonPopupManager.DestryPopupPanel();
    }
}
