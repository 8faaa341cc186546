/*
 * Saves a UISprite's width and height in Awake and hides it, then on the first Update reapplies
 * that size, shows the sprite and turns off UILocalize.
 */
using UnityEngine;

public class ResizeLocalizeSprite : MonoBehaviour {
	
	private bool isResizeDone = false;
	
	private int spriteWidth;
	private int spriteHeight;
	private UISprite mySprite;
	private UILocalize localize;
	
	// Use this for initialization
	void Awake () {
		localize = this.GetComponent<UILocalize>();
		mySprite = this.GetComponent<UISprite>();
		if (mySprite != null) {
			spriteWidth = mySprite.width;
			spriteHeight = mySprite.height;
			mySprite.enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		// Size確認のためAwakeで強制的にDisableにしてUpdate時にResizeする担保
		if(isResizeDone == false && mySprite != null) {
			mySprite.width = spriteWidth;
			mySprite.height = spriteHeight;
			// Setting the flag makes the resize run once; later Update calls do nothing.
			isResizeDone = true;
			mySprite.enabled = true;
			if (localize != null) {
				localize.enabled = false;
			}
		}
	}
}
