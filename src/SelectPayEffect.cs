/*
 * Drives a pay-selection effect. Show activates the root and shows either the base view (when
 * consumed) or the heart view with its count, plus a coupon balloon in the heart case.
 * PlayChoceAnimation plays the assigned Animation on its own.
 */
using UnityEngine;

public class SelectPayEffect : MonoBehaviour
{
	[SerializeField]
	private GameObject rootContainer;

	[SerializeField]
	private UILabel heartLabel;


	[SerializeField]
	private GameObject heartContainer;

	[SerializeField]
	private GameObject baseContainer;

	[SerializeField]
	private GameObject couponBalloon;

	[SerializeField]
	private Animation animation;

	public void Show(bool consumed, int consumeHeart, bool coupon)
	{
		this.rootContainer.SetActive(true);
		this.baseContainer.SetActive(consumed);
		this.heartContainer.SetActive(!consumed);
		this.heartLabel.text = consumeHeart.ToString();
		// The balloon is only switched on here, and only in the heart view when a coupon applies.
		if (!consumed && coupon)
		{
			this.couponBalloon.SetActive(true);
			// Finds the child by the name "Label", so renaming it makes Find return null and this
			// line throw.
			this.couponBalloon.transform.Find("Label").gameObject.GetComponent<UILabel>().text = Message.CouponBalloonLabel;
		}
	}

	public void PlayChoceAnimation()
	{
		this.animation.Play();
	}
}
