/*
 * Covers the screen area outside the UI's design resolution with four textured mask strips. Create
 * returns the existing instance or builds one from a prefab under UIRoot. On Start the masks are
 * sized and placed from the root's fit mode, then textured by the saved skin setting. Top and
 * bottom strips serve fitWidth, and left and right strips serve fitHeight.
 */
using UnityEngine;

/// <summary>
/// 画面の余白にマスクを作成する
/// </summary>
public class WindowMargin : MonoBehaviour {
    private UIRoot uiRoot;
    public UITexture maskTop;
    public UITexture maskLeft;
    public UITexture maskRight;
    public UITexture maskBottom;

    public static WindowMargin Create() {
        WindowMargin windowMargin = FindObjectOfType<WindowMargin>();
        if (windowMargin == null) {
            // Instantiate adds a "(Clone)" suffix, so the name is reset to the prefab's. A scene
            // object named "UIRoot" must exist for the parenting below.
            Object prefab = Resources.Load("Prefabs/WindowMargin");
            GameObject obj = (GameObject)Instantiate(prefab);
            obj.name = prefab.name;
            GameObject uiroot = GameObject.Find("UIRoot");
            windowMargin = obj.GetComponent<WindowMargin>();
            windowMargin.transform.parent = uiroot.transform;
            // Setting the parent keeps the world scale, so the local scale is reset to one in the
            // parent's units.
            windowMargin.transform.localScale = Vector3.one;
        }

        return windowMargin;
    }

    private void Start() {
        ResizeWindowMask();
        SetMaskTexture();
    }

    private void Update() {
    }

    /// <summary>
    /// 余白領域のRectTransformを調整
    /// </summary>
    public void ResizeWindowMask() {
        if (null == uiRoot) {
            uiRoot = NGUITools.FindInParents<UIRoot>(gameObject);
        }
        if (null == uiRoot) {
            return;
        }
        // Any missing mask stops the resize entirely and leaves all masks as they were.
        if ((null == maskLeft) || (null == maskLeft.gameObject)) {
            return;
        }
        if ((null == maskRight) || (null == maskRight.gameObject)) {
            return;
        }
        if ((null == maskTop) || (null == maskTop.gameObject)) {
            return;
        }
        if ((null == maskBottom) || (null == maskBottom.gameObject)) {
            return;
        }
        //uiRoot更新中は見た目の比率がおかしくなるため、マスク部分を非表示にする
        maskLeft.gameObject.SetActive(uiRoot.fitHeight);
        maskRight.gameObject.SetActive(uiRoot.fitHeight);

        maskTop.gameObject.SetActive(uiRoot.fitWidth);
        maskBottom.gameObject.SetActive(uiRoot.fitWidth);

        // 上下が、マスクで隠れる (iPad 4:3 など)
        if (uiRoot.fitWidth) {
            SetHeightMask();
        }

        // 左右が、マスクで隠れる (iPhone 3:2 など)
        if (uiRoot.fitHeight) {
            SetWidthMask();
        }
    }

    /// <summary>
    /// 上下に出来る余白用のマスク作成
    /// </summary>
    private void SetHeightMask() {
        // 表示領域全体で必要になるマスクの量
        var overSize = 2 * Mathf.Ceil(Mathf.Abs((Screen.height * uiRoot.manualWidth / Screen.width - uiRoot.manualHeight) * 0.5f));

        if ((int)overSize % 2 == 1) {
            // 何故か奇数を扱えないので、無理やり丸める
            overSize += 1;
        }

        // マスクの高さ分ずらす距離と、オブジェクトの大きさ
        var moveHalf = uiRoot.manualHeight * 0.5f + overSize * 0.5f;

        // 座標をすでに設定されている位置から取得
        Vector3 localPosTop = maskTop.transform.localPosition;
        Vector3 localPosBottom = maskBottom.transform.localPosition;

        // 位置調整 & 大きさ調整
        this.SetPosition(maskTop, localPosTop.x, moveHalf * -1, localPosTop.z);
        this.SetPosition(maskBottom, localPosBottom.x, moveHalf, localPosBottom.z);

        // Width takes the manual width and height takes the margin thickness, so each mask is a
        // full-width strip over its margin.
        this.SetSize(maskTop, uiRoot.manualWidth, overSize, 1.0f);
        this.SetSize(maskBottom, uiRoot.manualWidth, overSize, 1.0f);
    }

    /// <summary>
    /// 左右に出来る余白用のマスク作成
    /// </summary>
    private void SetWidthMask() {
        // 表示領域全体で必要になるマスクの量
        var overSize = 2 * Mathf.Ceil(Mathf.Abs((Screen.width * uiRoot.manualHeight / Screen.height - uiRoot.manualWidth) * 0.5f));

        if ((int)overSize % 2 == 1) {
            // 何故か奇数を扱えないので、無理やり丸める
            overSize += 1;
        }

        // マスクの幅分ずらす距離と、オブジェクトの大きさ
        var moveHalf = uiRoot.manualWidth * 0.5f + overSize * 0.5f;

        // 座標をすでに設定されている位置から取得
        Vector3 localPosLeft = maskLeft.transform.localPosition;
        Vector3 localPosRight = maskRight.transform.localPosition;

        // 位置調整 & 大きさ調整
        this.SetPosition(maskLeft, moveHalf * -1, localPosLeft.y, localPosLeft.z);
        this.SetPosition(maskRight, moveHalf, localPosRight.y, localPosRight.z);

        this.SetSize(maskLeft, overSize, uiRoot.manualHeight, 1.0f);
        this.SetSize(maskRight, overSize, uiRoot.manualHeight, 1.0f);
    }


    private void SetPosition(UITexture maskObject, float xPosition, float yPosition, float zPosition) {
        // Unity's bool conversion is false for null and destroyed objects, so a missing mask is
        // skipped.
        if (!(bool)maskObject) return;
        maskObject.transform.localPosition = new Vector3(xPosition, yPosition, zPosition);
    }

    private void SetSize(UITexture maskObject, float xScale, float yScale, float zScale) {
        if (!(bool)maskObject) return;

        // Fractions are truncated, and the z argument is not used.
        maskObject.width = (int)xScale;
        maskObject.height = (int)yScale;
    }

    /// <summary>
    /// マスクテクスチャの色変え。
    /// スキーム時は色違いを表示したいので対応
    /// </summary>
    public void SetMaskTexture() {
        // With no saved "skin_bg_name" this loads "Common/header_footer_bg_1". There is no null
        // check here, so all four masks must be assigned.
        var texName = "Common/header_footer_bg_" + PlayerPrefs.GetInt("skin_bg_name", 1);
        maskTop.GetComponent<UITexture>().mainTexture = (Texture)Resources.Load(texName);
        maskLeft.GetComponent<UITexture>().mainTexture = (Texture)Resources.Load(texName);
        maskRight.GetComponent<UITexture>().mainTexture = (Texture)Resources.Load(texName);
        maskBottom.GetComponent<UITexture>().mainTexture = (Texture)Resources.Load(texName);
    }
}
