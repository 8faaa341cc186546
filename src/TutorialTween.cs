/*
 * Makes an object bob 10 units down from its local position and back, ping-ponging each half
 * second. Reposition rebases the motion on wherever the object now sits.
 */
using UnityEngine;

public class TutorialTween : TweenPosition
{
	void Awake()
	{
		Vector3 baseScale = transform.localPosition;

		from = transform.localPosition;
		to = new Vector3(baseScale.x, baseScale.y - 10.0f, baseScale.z);

		style = Style.PingPong;
		animationCurve = AnimationCurve.EaseInOut (0.0f, 0.0f, 1.0f, 1.0f);
		duration = 0.5f;
	}

	/// <summary>
	/// 今の位置に再配置する.
	/// </summary>
	public void Reposition() {
		Vector3 baseScale = transform.localPosition;
		
		from = transform.localPosition;
		to = new Vector3(baseScale.x, baseScale.y - 10.0f, baseScale.z);
	}
}
