/*
 * Drives a tap-advanced reveal animation for a character. SetData fills the portrait textures, the
 * heart pattern and the labels. Each OnTapScreen call moves a small state machine forward by
 * firing an Animator trigger: APPEAR, then OPEN or straight to FINISH, then EXIT, where further
 * taps do nothing.
 */
using System;
using UnityEngine;

public class MeetHimEffectController : MonoBehaviour
{
	public Action OnFinishAnimation { private get; set; }

	[Header("Chara Texture")]
	[SerializeField] private UITexture charaTextureMain;
	[SerializeField] private UITexture charaTextureDropShadow;
	[SerializeField] private UberUnlit.UberUnlitUIPattern heartPattern;

	[Header("Label")]
	[SerializeField] private UILabel charaNameLabel;
	[SerializeField] private UILabel storyNameLabel;

	[Header("Others")]
	[SerializeField] private Animator animator;

	private enum AnimState
	{
		APPEAR,
		OPEN,
		FINISH,
		EXIT,
	}

	/// <summary>
	/// Starts at APPEAR, the enum's first value, because that is the field's default.
	/// </summary>
	private AnimState state;

	/// <summary>
	/// Once true, a tap during APPEAR skips OPEN and jumps to FINISH.
	/// </summary>
	private bool appearToFinish;

	/// <summary>
	/// 描画/文字データ設定
	/// </summary>
	/// <param name="charaTexture">立ち絵</param>
	/// <param name="charaName">キャラクター名</param>
	/// <param name="storyName">タイトル</param>
	public void SetData(Texture2D charaTexture, string charaName, string storyName)
	{
		charaTextureMain.mainTexture = charaTexture;
		charaTextureDropShadow.mainTexture = charaTexture;
		// The pattern component's Update sees the new reference and pushes the portrait into the
		// shader's pattern texture.
		heartPattern.patternTexture = charaTexture;

		charaNameLabel.text = charaName;
		storyNameLabel.text = storyName;
	}

	/// <summary>
	/// 画面タップ時の挙動を登録
	/// </summary>
	public void OnTapScreen()
	{
		//タップで状態を進める
		switch (state)
		{
			case AnimState.APPEAR:
				if (appearToFinish)
				{
					GotoFinishState();
				}
				else
				{
					GotoOpenState();
				}
				break;
			case AnimState.OPEN:
				GotoFinishState();
				break;
			case AnimState.FINISH:
				GotoExitState();
				break;
			case AnimState.EXIT:
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// 途中状態なしに FINISH へ移行させる状態を付与(点滅終了時)
	/// </summary>
	private void EnableAppearToFinish()
	{
		appearToFinish = true;
	}

	//高速表示状態へ
	private void GotoOpenState()
	{
		animator.SetTrigger("OpenTrigger");
		state = AnimState.OPEN;
	}

	//完全表示状態へ
	private void GotoFinishState()
	{
		animator.SetTrigger("FinishTrigger");
		state = AnimState.FINISH;
	}

	//終了時
	private void GotoExitState()
	{
		animator.SetTrigger("ExitTrigger");
		state = AnimState.EXIT;

		// The callback runs right after the exit trigger is set, so it fires before the exit
		// animation has played out.
		if (OnFinishAnimation != null)
		{
			OnFinishAnimation();
		}
	}

	private void Exit()
	{
		this.gameObject.SetActive(false);
	}
}
