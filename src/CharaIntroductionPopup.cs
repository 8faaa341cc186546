/*
 * Shows one or two images fetched from URLs and lets the user flip between them with a Y-axis
 * rotation tween. SetUrl starts CreateImgTask, which loads the first image and, only if that
 * succeeds and a second URL remains, loads the second. Rotation is enabled only after both loads
 * succeed. OnAction then sets the tween's target, and Update reorders the two images' draw depth
 * from the current angle.
 */
using System.Collections;
using UnityEngine;

public class CharaIntroductionPopup : MonoBehaviour
{

    private const int frontDepth = 2;

    private const int backDepth = 1;

    /// <summary>
    /// Makes OnCloseButton close the popup only once, even if the button is pressed repeatedly.
    /// </summary>
    bool isClose = false;
  
    Transform mImgContainer;

    TweenRotation mImgContainerTween;

    UITexture mImg1;
    UITexture mImg2;

    /// <summary>
    /// Becomes true only when both textures have loaded; until then OnAction does nothing and
    /// Update leaves the depths alone.
    /// </summary>
    bool isRotationEnable = false;
    /// <summary>
    /// Chooses the next flip's target: 180° when true, back to 0° when false.
    /// </summary>
    bool isRotationFront = true;

    public void Awake()
    {
        this.mImgContainer = this.transform.Find("ImgContainer");

        this.mImgContainerTween = this.mImgContainer.GetComponent<TweenRotation>();
        this.mImgContainerTween.duration = 0.75f;

        this.mImg1 = this.mImgContainer.Find("Img1").GetComponent<UITexture>();
        this.mImg2 = this.mImgContainer.Find("Img2").GetComponent<UITexture>();
    }

    /// <summary>
    /// An empty url2 makes CreateImgTask stop after the first image, so the popup never rotates.
    /// </summary>
    public void SetUrl(string url1, string url2)
    {

        //イララストが判別できないため空にして進める
        url2 = (url2.Contains("UNKNOWN")) ? string.Empty : url2;

        StartCoroutine(CreateImgTask(url1, url2));
    }

    /// <summary>
    /// 画像作成タスク
    /// </summary>

    private IEnumerator CreateImgTask(string url1, string url2)
    {
        bool isSuccess = false;

        yield return StartCoroutine(CommonWebRequest.Texture(url1, (Texture2D texture) =>
        {
            if (texture != null)
            {
                this.mImgContainer.Find("Loading").gameObject.SetActive(false);

                this.mImg1.mainTexture = texture;

                // Scales to width 392 and keeps the aspect ratio, e.g. 784x1000 gives ratio 2, so
                // 392x500.
                if (texture.width != 392)
                {
                    float scaleRatio = texture.width / 392f;
                    this.mImg1.width = 392;
                    this.mImg1.height = (int)(texture.height / scaleRatio);
                }
                else
                {
                    this.mImg1.width = texture.width;
                    this.mImg1.height = texture.height;
                }

                this.mImg1.alpha = 0.0f;
                this.mImgContainer.Find("Img1").GetComponent<TweenAlpha>().enabled = true;

                isSuccess = true;
            }
        }, 0, 0));

        // A failed first load, or no second URL, ends the task here with rotation still disabled.
        if (isSuccess == false || url2.Length <= 0) yield break;

        isSuccess = false;

        yield return StartCoroutine(CommonWebRequest.Texture(url2, (Texture2D texture) =>
        {
            if (texture != null)
            {
                UITexture img = this.mImgContainer.Find("Img2").GetComponent<UITexture>();

                img.mainTexture = texture;

                if (texture.width != 392)
                {
                    float scaleRatio = texture.width / 392f;
                    img.width = 392;
                    img.height = (int)(texture.height / scaleRatio);
                }
                else
                {
                    img.width = texture.width;
                    img.height = texture.height;
                }

                img.alpha = 0.0f;
                this.mImgContainer.Find("Img2").GetComponent<TweenAlpha>().enabled = true;

                isSuccess = true;
            }
        }, 0, 0));

        if (isSuccess == false) yield break;

        this.isRotationEnable = true;
    }

    public void OnCloseButton()
    {
        if (isClose == false)
        {
            isClose = true;
            CommonPopupManager.ClosePopup();
        }
    }

    public void OnAction()
    {
        if (this.isRotationEnable == false) return;

        // Starting from the current angle lets a press during a running flip continue smoothly
        // instead of jumping.
        this.mImgContainerTween.from = this.mImgContainer.transform.localRotation.eulerAngles;

        if (isRotationFront)
        {
            this.mImgContainerTween.to = new Vector3(0f, 180f, 0f);

            isRotationFront = false;
        }
        else
        {
            this.mImgContainerTween.to = Vector3.zero;

            isRotationFront = true;
        }

        // The tween is reset so it replays from the new from value toward the new target.
        this.mImgContainerTween.ResetToBeginning();
        this.mImgContainerTween.PlayForward();
    }

    void Update()
    {
        if (isRotationEnable)
        {
            float yValue = this.mImgContainer.localRotation.eulerAngles.y;

            // eulerAngles.y lies in [0,360). Near 0° Img1 is drawn in front. Between 90° and 270°
            // Img2 is, e.g. at 120° Img2 gets depth 2.
            if ((0f <= yValue && yValue <= 90f) || 270f <= yValue)
            {
                this.mImg1.depth = frontDepth;
                this.mImg2.depth = backDepth;
            }
            else
            {
                this.mImg1.depth = backDepth;
                this.mImg2.depth = frontDepth;
            }
        }
    }
}
