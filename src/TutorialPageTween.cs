/*
 * Makes an object pulse between 0.8 and 1.2 scale in x and y, ping-ponging each half second. Stop
 * freezes the tween and restores scale one.
 */
using UnityEngine;

public class TutorialPageTween : TweenScale
{
	void Awake()
	{
		base.enabled = true;

		Vector3 baseScale = Vector3.one;

		from = new Vector3(baseScale.x - 0.2f, baseScale.y - 0.2f, baseScale.z);
		to = new Vector3(baseScale.x + 0.2f, baseScale.y + 0.2f, baseScale.z);

		style = Style.PingPong;
		animationCurve = AnimationCurve.EaseInOut (0.0f, 0.0f, 1.0f, 1.0f);
		duration = 0.5f;
	}

	public void Stop() {
		base.enabled = false;
		transform.localScale = Vector3.one;
	}
}
