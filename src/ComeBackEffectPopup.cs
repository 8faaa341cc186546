/*
 * Sets the title sprite on wake and starts the Animator through PlayEffect's trigger. When
 * Anim_End runs, it passes the end of the animation on to the callback assigned to onAnimationEnd,
 * if one is set.
 */
using UnityEngine;
using System;

public class ComeBackEffectPopup : MonoBehaviour
{
    // Animator.
    [SerializeField]
    private Animator animator = null;

    private const string TITLE_TEXT_NAME = "text_comeback_en"; // タイトル画像.

    void Awake()
    {
        transform.Find("AnimRoot/Title_Text").GetComponent<UISprite>().spriteName = TITLE_TEXT_NAME;
    }

    // アニメーション終了時のコールバック.
    public Action onAnimationEnd { private get; set; }

    public void PlayEffect()
    {
        this.animator.SetTrigger("StartTrigger");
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
