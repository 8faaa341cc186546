/*
 * Shows one day of the comeback stamp card and plays its stamp. Init fills the icon, the day and
 * count labels, and the pre-earned stamp. PlayStampAnimation stores a callback that Anim_End
 * invokes, while ShowStampImmediate only turns the stamp sprite on.
 */
using UnityEngine;
using System;

public class ComeBackBonusStampCell : MonoBehaviour
{
    [SerializeField]
    private UILabel dayLabel = null; // 日数のラベル.
    [SerializeField]
    private UILabel countLabel = null; // 数のラベル.
    [SerializeField]
    private UITexture itemIcon = null; // アイテムのアイコン.
    [SerializeField]
    private UISprite stampSprite = null; // 判子スプライト.
    [SerializeField]
    private UISprite storyLabel = null; // ストーリー解禁ラベル.

    /// <summary>
    /// Replaced on each PlayStampAnimation call; Anim_End does nothing while it is null.
    /// </summary>
    private Action onAnimationEnd = null; // アニメーション終了時のコールバック.

    [SerializeField]
    private Animation thisAnimation = null; // このオブジェクトのAnimationコンポーネント.

    // 初期化.
    public void Init(ComeBackBonusItemDto dto, bool stamped)
    {
        // The icon is loaded only when a file name is given; otherwise the texture is left as it
        // is.
        if (!String.IsNullOrEmpty(dto.ImageFileName))
        {
            itemIcon.gameObject.AddComponent<LazyLoadTexture>().SetUrl(
                dto.ImageFileName,
                (Texture2D texture) => { itemIcon.mainTexture = texture; }
            );
        }
        dayLabel.text = string.Format(Message.ComebackBonusDayLabel, dto.GetNumber);
        // The count is shown even when it is zero, as "×0".
        countLabel.text = string.Format("×{0}", dto.AddItemCount);
        stampSprite.gameObject.SetActive(stamped);

        if (dto.StoryFlag == 1)
        {
            storyLabel.gameObject.SetActive(true);
        }
    }

    // 判子アニメーション
    public void PlayStampAnimation(Action onAnimationEnd = null)
    {
        this.onAnimationEnd = onAnimationEnd;
        thisAnimation.Play();
    }

    // 強制的に判子アニメーションを終了させる.
    public void ShowStampImmediate()
    {
        // スタンプのみ.
        stampSprite.gameObject.SetActive(true);
    }

    // アニメーションが終了した時の処理.
    void Anim_End()
    {
        if (onAnimationEnd != null)
        {
            onAnimationEnd();
        }
    }
}
