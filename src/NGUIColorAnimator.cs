/*
 * Copies ColorTint onto the assigned NGUI widget every frame, so an animated tint reaches the
 * widget.
 */
using UnityEngine;

public class NGUIColorAnimator : MonoBehaviour {

	public Color ColorTint;

	public UIWidget NGUIWidgets;

	void Update () {
		NGUIWidgets.color = ColorTint;
	}
}
