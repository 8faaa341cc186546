/*
 * Shows a bar-style gauge dialog whose needle slides to a score position. Start caches the rod
 * textures, loads every image from a per-title folder and hides the panel. Show checks its inputs
 * and that all images loaded, takes the scale maximum from branch, fills the threshold bars once,
 * and starts the Showing coroutine. Showing first eases the panel up to its shown height, then
 * moves the needle over about one second. Needle motion is relative: it starts from wherever the
 * needle sits and travels the pixel difference between the previous and new score, clamped to the
 * needle's x range.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

    internal class NLoveRodDialog : MonoBehaviour
{
    /// <summary>表示座標: HIDE.</summary>
    private const float HIDDEN_POSITION = -360f;

    /// <summary>表示座標: SHOWN.</summary>
    private const float SHOWN_POSITION = 170f;
    /// <summary>唯一のインスタンス</summary>
    private static NLoveRodDialog _Instance;

    /// <summary>
    /// Needle offset in rod pixels from the previous Show; it becomes the start of the next move's
    /// difference.
    /// </summary>
    private float _LovePositionFrom = 0f;

    /// <summary>
    /// Needle offset in rod pixels for the latest score, as returned by AdaptMovePotision.
    /// </summary>
    private float _LovePositionTo = 0f;

    /// <summary>
    /// Score that maps to a full rod width; Show overwrites it with branch before any bar or needle
    /// math runs.
    /// </summary>
    private float _Max = 25f;

    /// <summary>針が移動するための進捗。0.0〜1.0.</summary>
    private float _Step;
    /// <summary>針の移動時間.</summary>
    private const float STEP_MAX = 1.0f;

    /// <summary>
    /// Clamp bounds for the needle x position; Start also parks the needle at the minimum.
    /// </summary>
    private float NeedleXPosiMin = -260f;
    private float NeedleXPosiMan = 260f;

    /// <summary>
    /// Set after the first SetLoveObject, so bars and labels are laid out only once; later Shows
    /// with a different list keep the first layout and do not shift the labels again.
    /// </summary>
    private bool _SetFlag = false;

    /// <summary>
    /// True only when the latest Show changed the score; while false the needle does not travel
    /// during Showing.
    /// </summary>
    private bool _ScoreDiffFlag = false;

    private GameObject NguiObject = null;
    private UITexture RodTextureN = null;
    private UITexture RodTextureH = null;
    private UITexture RodTextureSH = null;

    private float _Min = 0f;

    /// <summary>
    /// Needle x captured at the start of each Show; the animation adds its offset to this value.
    /// </summary>
    private float BaseNeedleXPosi = 0f;
    /// <summary>
    /// Score from the previous Show, starting at 0, so a first Show with score 0 leaves the needle
    /// still.
    /// </summary>
    private int BaseScore = 0;

    /// <summary>アナログ棒針.</summary>
    public UITexture NeedleObject;

    public GameObject RodObjectN;

    public GameObject RodObjectH;

    public GameObject RodObjectSH;

    public UITexture LabelObjectN;

    public UITexture LabelObjectH;

    public UITexture LabelObjectSH;

    public UITexture FrontObject;

    /// <summary>Gets the singleton.</summary>
    /// <returns>The singleton.</returns>
    public static NLoveRodDialog Singleton()
    {
        // Looks up the scene instance on first use and caches it; Start calls this so later
        // callers get the cached one.
        if (_Instance == null)
        {
            _Instance = FindObjectOfType(typeof(NLoveRodDialog)) as NLoveRodDialog;
        }
        return _Instance;
    }

    private float _DialogPosition
    {
        get
        {
            return NguiObject.transform.localPosition.y;
        }
        set
        {
            Vector3 newPosition = NguiObject.transform.localPosition;
            newPosition.y = value;
            NguiObject.transform.localPosition = newPosition;
        }
    }

    private float _NeedlePotision
    {
        get
        {
            return NeedleObject.transform.localPosition.x;
        }
        set
        {
            Vector3 newPosition = NeedleObject.transform.localPosition;
            newPosition.x = value;
            NeedleObject.transform.localPosition = newPosition;
        }
    }

    /// <param name="scoreBaseList">スコア配列</param>
    private void SetLoveObject(List<int> scoreBaseList)
    {
        if (_SetFlag == true)
        {
            return;
        }

        // The first bar is always on; the other two turn on only when _SetPosition accepts their
        // threshold.
        RodObjectN.SetActive(true);
        RodObjectH.SetActive(false);
        RodObjectSH.SetActive(false);

        if (scoreBaseList.Count >= 1)
        {
            // Each threshold fills the bar below it and places the next tier: entry 0 sizes the N
            // bar and moves the H label, entry 1 sizes the H bar and moves the SH label. Entries
            // past the second are ignored.
            _SetPosition(scoreBaseList[0], RodTextureN, LabelObjectH, RodObjectH);
        }
        if (scoreBaseList.Count >= 2)
        {
            _SetPosition(scoreBaseList[1], RodTextureH, LabelObjectSH, RodObjectSH);
        }

        _SetFlag = true;
    }

    /// <param name="baseScore">ベーススコア</param>
    /// <param name="RodTexture">テクスチャ</param>
    /// <param name="LabelObject">ラベル位置</param>
    /// <param name="RodObject">ロッド本体</param>
    private void _SetPosition(int baseScore, UITexture RodTexture, UITexture LabelObject, GameObject RodObject)
    {
        // A zero threshold, or one at or above the maximum, leaves the bar unfilled and the next
        // rod hidden.
        if (baseScore == 0)
        {
            return;
        }
        if (baseScore >= _Max)
        {
            return;
        }

        // With baseScore 10, _Max 25 and a 520-wide texture, fillAmount is 0.4 and the label moves
        // 208 units right of its current spot.
        float amount = (float)baseScore / _Max;
        RodTexture.fillAmount = amount;

        float fillNum = RodTexture.width * amount;
        Vector3 labelPosi = LabelObject.transform.localPosition;
        labelPosi.x = labelPosi.x + fillNum;
        LabelObject.transform.localPosition = labelPosi;
        RodObject.SetActive(true);
    }

    /// <summary>表示されている</summary>
    /// <returns>表示中は<c>true</c>。非表示は<c>false</c>.</returns>
    public bool IsShowing()
    {
        return NguiObject.activeSelf;
    }
    /// <summary>Start this instance.</summary>
    private void Start()
    {
        // The dialog moves and toggles its own GameObject, so NguiObject must be set before Hide
        // or either position property is used.
        NguiObject = this.gameObject;
        Singleton();

        RodTextureN = RodObjectN.transform.GetComponent<UITexture>();
        RodTextureH = RodObjectH.transform.GetComponent<UITexture>();
        RodTextureSH = RodObjectSH.transform.GetComponent<UITexture>();

        // Images come from a folder named after the session's title id; Show refuses to open until
        // every one of these textures is non-null.
        string path = SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/";
        NeedleObject.mainTexture = FileUtility.Texture2DFromFile(path + "rod_object_needle.png");
        RodTextureN.mainTexture = FileUtility.Texture2DFromFile(path + "rod_object_n.png");
        RodTextureH.mainTexture = FileUtility.Texture2DFromFile(path + "rod_object_h.png");
        RodTextureSH.mainTexture = FileUtility.Texture2DFromFile(path + "rod_object_sh.png");

        LabelObjectN.mainTexture = FileUtility.Texture2DFromFile(path + "rod_object_label_n.png");
        LabelObjectH.mainTexture = FileUtility.Texture2DFromFile(path + "rod_object_label_h.png");
        LabelObjectSH.mainTexture = FileUtility.Texture2DFromFile(path + "rod_object_label_sh.png");

        FrontObject.mainTexture = FileUtility.Texture2DFromFile(path + "rod_object_bg.png");

        // Hide also parks the panel at the hidden height, so the first Show slides it in from
        // below.
        Hide();
        _NeedlePotision = NeedleXPosiMin;
    }

    /// <summary>Show the specified score and scoreBaseList.</summary>
    /// <param name="score">スコア.</param>
    /// <param name="branch">表示する範囲</param>
    /// <param name="scoreBaseList">スコアベースリスト</param>
    public void Show(int score, int branch, List<int> scoreBaseList)
    {
        // int.MinValue values and a null or empty list mean there is nothing to show.
        if ((score == int.MinValue) || (branch == int.MinValue) || (scoreBaseList == null) || (scoreBaseList.Count == 0))
            return;

        //表示はあとで用意してもらえるので画像が読み込めた時に実行させます
        if ((FrontObject.mainTexture == null) || (NeedleObject.mainTexture == null) ||
            (RodTextureN.mainTexture == null) || (RodTextureH.mainTexture == null) || (RodTextureSH.mainTexture == null) ||
            (LabelObjectN.mainTexture == null) || (LabelObjectH.mainTexture == null) || (LabelObjectSH.mainTexture == null))
        {
            return;
        }

        _Max = branch;

        SetLoveObject(scoreBaseList);

        float scorePotision = AdaptMovePotision(score);
        NguiObject.SetActive(true);
        // The old target becomes the new start, so the needle travels only the change between
        // scores.
        _LovePositionFrom = _LovePositionTo;
        _LovePositionTo = scorePotision;
        BaseNeedleXPosi = _NeedlePotision;
        // Resetting _Step restarts the needle animation that Showing reads.
        _Step = 0;

        _ScoreDiffFlag = false;
        if (BaseScore != score)
        {
            BaseScore = score;
            _ScoreDiffFlag = true;
        }

        StartCoroutine(Showing());
    }

    /// <param name="value">スコアの値.</param>
    private float AdaptMovePotision(float value)
    {
        // Maps a score to rod pixels: score 5 with _Max 25 on a 520-wide N rod gives 104.
        float theta = value / _Max;
        //動く範囲
        float amount = RodTextureN.width * theta;
        return amount;
    }

    /// <summary>HIDE this instance.</summary>
    public void Hide()
    {
        NguiObject.SetActive(false);
        _DialogPosition = HIDDEN_POSITION;
    }

    /// <summary>Raises the press event.</summary>
    /// <param name="isDown">Is down.</param>
    public void OnPress(bool isDown)
    {
        // Only the press-down half of the press event closes the dialog.
        if (isDown == false)
            return;
        Hide();
    }

    private IEnumerator Showing()
    {
        // 位置
        while (true)
        {
            // Eases the panel toward the shown height by a quarter of the remaining gap each
            // frame: from -360 the first step moves 132.5 to -227.5; once within one unit it snaps
            // and stops.
            float dp = SHOWN_POSITION - _DialogPosition;
            if (Mathf.Abs(dp) < 1f)
            {
                _DialogPosition = SHOWN_POSITION;
                break;
            }
            _DialogPosition += dp / (4f);
            yield return 0;
        }

        float allPosition = 0;
        //次のフレームへ回す
        while (_Step < 1f)
        {
            // Progress advances by frame time and is capped at 1, so with STEP_MAX 1 the needle
            // move lasts about one second.
            _Step += Time.deltaTime;
            if (_Step > 1f)
                _Step = 1f;
            float	theta		= _Step / STEP_MAX;

            if (_ScoreDiffFlag == true)
            {
                // The offset grows linearly from 0 to the full difference; with no score change it
                // stays 0 and the needle holds its base position.
                allPosition = (_LovePositionTo - _LovePositionFrom) * theta;
            }

            // Keeps the needle inside the -260 to 260 range.
            if (BaseNeedleXPosi + allPosition >= NeedleXPosiMan)
            {
                _NeedlePotision = NeedleXPosiMan;
            }
            else if (BaseNeedleXPosi + allPosition <= NeedleXPosiMin)
            {
                _NeedlePotision = NeedleXPosiMin;
            }
            else
            {
                _NeedlePotision = BaseNeedleXPosi + allPosition;
            }

            yield return 0;
        }
    }
}
