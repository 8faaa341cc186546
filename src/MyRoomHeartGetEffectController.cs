/*
 * Plays a heart-gain effect by activating its GameObject; OnFinished runs the stored callback, if
 * any, and then deactivates the object again.
 */
using System;
using UnityEngine;

public class MyRoomHeartGetEffectController : MonoBehaviour
{
	private Action _onFinished;

	/// <summary>
	/// 獲得ハート演出を再生する
	/// </summary>
	public void PlayHeartGetEffect(Action onFinished = null)
	{
		_onFinished = onFinished;
		this.gameObject.SetActive(true);
	}

	// ハート演出終了時
	private void OnFinished()
	{
		if (_onFinished != null)
		{
			_onFinished();
		}
		this.gameObject.SetActive(false);
	}
}
