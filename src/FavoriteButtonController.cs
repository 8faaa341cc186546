/*
 * Shows a favorite button's on or off state, either by playing the matching animation clip or,
 * without animation, by swapping which of the two state objects is active.
 */
using UnityEngine;

public class FavoriteButtonController : MonoBehaviour
{
	[SerializeField]private Animation Anim; //ボタンアニメーション
	[SerializeField]private GameObject FavoriteButton_OFF;
	[SerializeField]private GameObject FavoriteButton_ON;

	//Tween
	[SerializeField]private TweenScale Tween_OFF;
	[SerializeField]private TweenScale Tween_ON;

	//--ボタンのアニメーション--
	public void SetFavoriteOn(bool animationFlag)
	{
		if (animationFlag) {
			Anim.Play ("FavoriteButton_ON");
		} else {
			// Only one of the two objects stays active, so the button never shows both states at
			// once.
			FavoriteButton_OFF.SetActive (false);
			FavoriteButton_ON.SetActive (true);
		}
	}


	public void SetFavoriteOff(bool animationFlag)
	{
		if (animationFlag) {
			Anim.Play ("FavoriteButton_OFF");
		} else {
			FavoriteButton_OFF.SetActive (true);
			FavoriteButton_ON.SetActive (false);
		}
	}



	/// <summary>
	/// Enabling the component lets the ON scale tween run.
	/// </summary>
	public void TweenActivator_ON()
	{
		Tween_ON.enabled = true;
	}

	public void TweenActivator_OFF()
	{
		Tween_OFF.enabled = true;
	}

}
