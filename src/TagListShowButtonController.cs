/*
 * Plays named clips on the button's Animation when it is pressed or released. Neutral plays its
 * clip only while the tag panel is recorded as closed.
 */
using UnityEngine;

public class TagListShowButtonController : MonoBehaviour {

	[SerializeField] Animation Anim;

	bool isTagPanelOpen = false;

	///////////////////////////////////////////////////////////////////////////////////

	// ボタンを押されたとき
	public void Pressed(){
		Anim.Play("TagListShowButton_Pressed");
	}

	// ボタンを離されたとき
	public void Released(){
		Anim.Play("TagListShowButton_Released");
	}

	///////////////////////////////////////////////////////////////////////////////////

	void Neutral(){
		if(isTagPanelOpen == false)
			Anim.Play("TagListShowButton_Neutral");
	}

	/// <summary>
	/// True marks the panel open, which stops Neutral from playing its clip.
	/// </summary>
	public void SetPanelStatus(bool status){
		isTagPanelOpen = status;
	}
}
