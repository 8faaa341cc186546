/*
 * Stops the heart's wiggle and tweens it from its current local position when chosen, so the move
 * starts where the wiggle left it.
 */
using UnityEngine;

public class HeartChooseController : MonoBehaviour
{
	[SerializeField]
	private WiggleEffect_2 _wiggle;

	[SerializeField]
	private TweenPosition _tweenPosition;

	[SerializeField]
	private GameObject _targetObject;

	public void Choose()
	{
		_wiggle.enabled = false;
		_tweenPosition.from = _targetObject.transform.localPosition;
		_tweenPosition.PlayForward();
	}
}
