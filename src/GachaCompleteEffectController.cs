/*
 * Switches the full illustration between full color and a half-gray tint and plays the completion
 * effect. PlayCompleteAnimation activates the effect object, waits _effectDuration seconds in a
 * coroutine, then calls the callback.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// ガチャイベント全体画像の完成演出（全体絵のカラー/グレー表示と完成エフェクト）
/// </summary>
public class GachaCompleteEffectController : MonoBehaviour
{
	/// <summary>全体画像</summary>
	[SerializeField]
	private UITexture _illustTexture;

	/// <summary>完成エフェクト（ハートパーティクル）</summary>
	[SerializeField]
	private GameObject _completeEffect;

	/// <summary>完成エフェクトの再生時間</summary>
	[SerializeField]
	private float _effectDuration = 3f;

	private static readonly Color ILLUST_COLOR_GRAY = new Color(0.5f, 0.5f, 0.5f, 1f);

	/// <summary>
	/// 全体絵をカラー表示する
	/// </summary>
	public void SetIllustColorFull()
	{
		_illustTexture.color = Color.white;
	}

	/// <summary>
	/// 全体絵をグレー表示する（未完成・完成演出前）
	/// </summary>
	public void SetIllustColorGray()
	{
		_illustTexture.color = ILLUST_COLOR_GRAY;
	}

	/// <summary>
	/// 完成エフェクトを再生し、終了時にコールバックを呼ぶ
	/// </summary>
	public void PlayCompleteAnimation(Action onFinished = null)
	{
		StartCoroutine(PlayCompleteTask(onFinished));
	}

	private IEnumerator PlayCompleteTask(Action onFinished)
	{
		_completeEffect.SetActive(true);
		// WaitForSeconds uses scaled time; if this object is deactivated or destroyed first, the
		// coroutine stops and onFinished is never called.
		yield return new WaitForSeconds(_effectDuration);
		if (onFinished != null)
		{
			onFinished();
		}
	}
}
