/*
 * Fills a popup's text label from a message and shows one of its button layouts from an optional
 * Format, then runs the chosen action when a button is pressed. SetData must run before the button
 * handlers, since it stores the Format they read. The center, left and right handlers share one
 * flag, so only the first press that does something takes effect. The close button has its own
 * flag and can still close the popup after an action has run.
 */
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Message popup.
/// </summary>
public class MessagePopup : MonoBehaviour
{
	/// <summary>
	/// Set after the first close request, so later taps on the close button are ignored.
	/// </summary>
	private bool isClose;
	public const int DEFAULT_FONT_SIZE = 20;
	/// <summary>
	/// 本文の文字サイズとして渡される、ボタン付き本文の標準サイズ
	/// </summary>
	public const int OK_AREA_HEIGHT = DEFAULT_FONT_SIZE;
	/// <summary>
	/// Shared by the center, left and right handlers; once one of them acts, all three return
	/// early.
	/// </summary>
	private bool isActionDone;
	private Format format;
	
	/// <summary>
	/// Format.
	/// </summary>
	public class Format
	{
		private string buttonLabel1;
		public string ButtonLabel1
		{
			get { return buttonLabel1; }
		}
		
		/// <summary>
		/// Used by the single center button or by the left button; the right button uses the second
		/// action.
		/// </summary>
		private System.Action buttonClick1;
		public System.Action ButtonClick1
		{
			get { return buttonClick1; }
		}
		
		private string buttonLabel2;
		public string ButtonLabel2
		{
			get { return buttonLabel2; }
		}
		
		private System.Action buttonClick2;
		public System.Action ButtonClick2
		{
			get { return buttonClick2; }
		}
		
		/// <summary>
		/// ボタンのアクションを設定する.
		/// </summary>
		/// <param name="label">ボタンのラベル.</param>
		/// <param name="click">ボタンを押したときのアクション.</param>
		public void SetButton(string label, System.Action click)
		{
			// Only logs; the null is still stored, and SetData then falls back to the default
			// center button.
			if(click == null)
				Debug.LogError("ERROR");
			
			buttonLabel1 = label;
			buttonClick1 = click;
			// Clearing the second slot keeps a reused Format from still showing the two-button
			// layout.
			buttonLabel2 = string.Empty;
			buttonClick2 = null;
		}
		
		/// <summary>
		/// ボタンのアクションを設定する.
		/// </summary>
		/// <param name="labelLeft">左のボタンのラベル.</param>
		/// <param name="clickLeft">左のボタンを押したときのアクション.</param>
		/// <param name="labelRight">右のボタンのラベル.</param>
		/// <param name="clickRight">右のボタンを押したときのアクション</param>
		public void SetButton(string labelLeft, System.Action clickLeft, string labelRight, System.Action clickRight)
		{
			if(clickLeft == null || clickRight == null)
				Debug.LogError("ERROR");
			
			buttonLabel1 = labelLeft;
			buttonClick1 = clickLeft;
			buttonLabel2 = labelRight;
			buttonClick2 = clickRight;
		}
	}
	
	/// <summary>
	/// Sets the data.
	/// </summary>
	/// <param name='message'>
	/// Message.
	/// </param>
	/// <param name='fontsize'>
	/// Fontsize.
	/// </param>
	/// <param name='format'>
	/// Format.
	/// </param>
	/// <param name='closeButton'>
	/// If set to <c>true</c> close button.
	/// </param>
	public void SetData (
		string message,
		int fontsize = DEFAULT_FONT_SIZE,
		Format format = null,
		bool closeButton = false,
		bool balloonFlag = false)
	{
		Regex regex;
		// Matches any six letters or digits in square brackets, such as "[a1B2c3]", anywhere in
		// the message.
		regex = new Regex(@"\[[a-zA-Z0-9]{6}\]");
		if(regex.IsMatch (message)) {
			// When there is no match, the label keeps whatever color it already had.
			transform.Find ("Label").GetComponent<UILabel>().color = Color.white;
		}
		transform.Find ("Label").GetComponent<UILabel>().text = message;
		transform.Find ("Label").GetComponent<UILabel>().fontSize = fontsize;
		this.format = format;
		// A Format with only the second action set also takes this branch, so that action is never
		// shown. Buttons are only switched on here, so this relies on the prefab starting with
		// them hidden.
		if (format == null || format.ButtonClick1 == null) {
			transform.Find ("Buttons/CenterButton").gameObject.SetActive (true);
			transform.Find ("Buttons/CenterButton/Label").GetComponent<UILabel>().text = Message.Yes;
		} else if (format.ButtonClick2 != null) {
			transform.Find ("Buttons/LeftButton").gameObject.SetActive (true);
			transform.Find ("Buttons/LeftButton/Label").GetComponent<UILabel>().text = format.ButtonLabel1;
			transform.Find ("Buttons/RightButton").gameObject.SetActive (true);
			transform.Find ("Buttons/RightButton/Label").GetComponent<UILabel>().text = format.ButtonLabel2;
			// The balloon is only shown in the two-button layout.
			if (balloonFlag) {
				transform.Find ("Balloon").gameObject.SetActive (true);
				transform.Find ("Balloon/Label").GetComponent<UILabel>().text = Message.MessageSmallPopupBalloonLabel;
			}
		} else {
			transform.Find ("Buttons/CenterButton").gameObject.SetActive (true);
			transform.Find ("Buttons/CenterButton/Label").GetComponent<UILabel>().text = format.ButtonLabel1;
		}
		
		if (closeButton) {
			transform.Find ("CloseButton").gameObject.SetActive (true);
			transform.Find ("CloseZoneButton").gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Raises the close button event.
	/// </summary>
	public void OnCloseButton ()
	{
		if (isClose) {
			return;
		}
		
		CommonPopupManager.ClosePopup ();
		isClose = true;
	}
	
	/// <summary>
	/// Raises the center button event.
	/// </summary>
	public void OnCenterButton ()
	{
		if (isActionDone) {
			// アクションを複数回実行されないように.
			return;
		}

		if (format != null && format.ButtonClick1 != null) {
			format.ButtonClick1 ();
			isActionDone = true;
		} else {
			// The default center button's only job is to close the popup, and that close still
			// counts as the one action.
			CommonPopupManager.ClosePopup ();
			isActionDone = true;
		}
	}
	
	/// <summary>
	/// Raises the left button event.
	/// </summary>
	public void OnLeftButton ()
	{
		if (isActionDone) {
			// アクションを複数回実行されないように.
			return;
		}

		if (format != null && format.ButtonClick1 != null) {
			format.ButtonClick1 ();
			isActionDone = true;
		} else {
			// isActionDone stays false here, so a later press still tries again.
			Debug.LogError ("アクションが設定されていない");
		}
	}

	/// <summary>
	/// Raises the right button event.
	/// </summary>
	public void OnRightButton ()
	{
		if (isActionDone) {
			// アクションを複数回実行されないように.
			return;
		}

		if (format != null && format.ButtonClick2 != null) {
			format.ButtonClick2 ();
			isActionDone = true;
		} else {
			Debug.LogError ("アクションが設定されていない");
		}
	}
}
