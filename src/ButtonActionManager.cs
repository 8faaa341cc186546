/*
 * Shrinks the transform to 95% while a press is held and restores it on release or on disable;
 * isPressed pairs each shrink with one restore.
 */
using UnityEngine;

/// <summary>
/// ボタンの押下演出。押している間だけ少し縮める。無効（enabled = false）にすると演出しない
/// </summary>
public class ButtonActionManager : MonoBehaviour {

	/// <summary>
	/// 押下中の縮小率
	/// </summary>
	private const float PRESS_SCALE = 0.95f;

	private Vector3 defaultScale;
	private bool isPressed = false;

	void Awake() {
		defaultScale = transform.localScale;
	}

	void OnPress(bool isDown) {
		if (!enabled) {
			return;
		}
		if (isDown && !isPressed) {
			// This is re-read on each press, so a scale set elsewhere since Awake becomes the
			// restore target.
			defaultScale = transform.localScale;
			transform.localScale = defaultScale * PRESS_SCALE;
		} else if (!isDown && isPressed) {
			transform.localScale = defaultScale;
		}
		isPressed = isDown;
	}

	void OnDisable() {
		if (isPressed) {
			transform.localScale = defaultScale;
			isPressed = false;
		}
	}
}
