/*
 * Plays a level-up effect by activating its GameObject; OnAnimationFinished runs the stored
 * callback, if any, and leaves the object active.
 */
using System;
using UnityEngine;

public class MyRoomLevelUpEffectController : MonoBehaviour
{
	private Action _onFinished;

	/// <summary>
	/// レベルアップ演出を再生する
	/// </summary>
	public void PlayLevelUpEffect(Action onFinished = null)
	{
		_onFinished = onFinished;
		this.gameObject.SetActive(true);
	}

	// アニメーション終了時
	private void OnAnimationFinished()
	{
		if (_onFinished != null)
		{
			_onFinished();
		}
	}
}
