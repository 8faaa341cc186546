/*
 * Fills a force-update popup's child labels with store-specific update notices and troubleshooting
 * text, then shows only the play-store variant. Awake writes all label texts when the popup is
 * created, before any button press. OnOkButton opens a store page and then loads and shows a fresh
 * copy of the same popup prefab, so pressing OK never leaves the user without the update prompt.
 */
using UnityEngine;

public class UpdateMessagePopup : MonoBehaviour
{
	private const string AppLabel = "A new version of this app is now available.\nPlease go to the app store to update.";

	private const string GglLabel = "A new version of this app is now available.\nPlease go to the play store to update.";

	private const string AmzLabel = "A new version of this app is now available.\nPlease go to the app store to update.";

	private const string AppMessage1 = "[u]※If you are having trouble updating the app※[/u]";

	private const string AppMessage2 = "There's a chance the update\nisn't appearing properly in the app store.\nWe recommend you try the following:";

	private const string AppMessage3 = "Tap on the Update tab,\nthen swipe down to refresh the update page.";

	private const string AppMessage4 = "If that does not fix the problem,\nwe ask that you try accessing\nthe app/update page again in a few hours.\n*Please DO NOT delete the app!";

	private const string GglMessage1 = "[u]※If you are having trouble updating the app※[/u]";

	private const string GglMessage2 = "There's a chance the update \nisn't appearing properly in the play store.";

	private const string GglMessage3 = "If you are experiencing this issue,\nwe ask that you try accessing the app/update page\nagain in a few hours.\n*Please DO NOT delete the app!";

	private const string AmzMessage1 = "[u]※If you are having trouble updating the app※[/u]";

	private const string AmzMessage2 = "There's a chance the update \nisn't appearing properly in the app store.";

	private const string AmzMessage3 = "If you are experiencing this issue,\nwe ask that you try accessing the app/update page\nagain in a few hours.\n*Please DO NOT delete the app!";

	/// <summary>
	/// Unity calls this once when the popup object is instantiated, so every label is filled before
	/// it is first rendered.
	/// </summary>
	public void Awake()
	{
		// Transform.Find returns null for a missing child path, and the chained GetComponent would
		// then throw, so every child name here must exist in the prefab.
		base.transform.Find("AppLabel").GetComponent<UILabel>().text = "A new version of this app is now available.\nPlease go to the app store to update.";
		base.transform.Find("GglLabel").GetComponent<UILabel>().text = "A new version of this app is now available.\nPlease go to the play store to update.";
		base.transform.Find("AmzLabel").GetComponent<UILabel>().text = "A new version of this app is now available.\nPlease go to the app store to update.";
		// Slash-separated paths select a Message_N child under its group object. Transform.Find
		// also reaches inactive children, so groups that stay hidden still get their text.
		base.transform.Find("AppMessage/Message_1").GetComponent<UILabel>().text = "[u]※If you are having trouble updating the app※[/u]";
		base.transform.Find("AppMessage/Message_2").GetComponent<UILabel>().text = "There's a chance the update\nisn't appearing properly in the app store.\nWe recommend you try the following:";
		base.transform.Find("AppMessage/Message_3").GetComponent<UILabel>().text = "Tap on the Update tab,\nthen swipe down to refresh the update page.";
		base.transform.Find("AppMessage/Message_4").GetComponent<UILabel>().text = "If that does not fix the problem,\nwe ask that you try accessing\nthe app/update page again in a few hours.\n*Please DO NOT delete the app!";
		base.transform.Find("GglMessage/Message_1").GetComponent<UILabel>().text = "[u]※If you are having trouble updating the app※[/u]";
		base.transform.Find("GglMessage/Message_2").GetComponent<UILabel>().text = "There's a chance the update \nisn't appearing properly in the play store.";
		base.transform.Find("GglMessage/Message_3").GetComponent<UILabel>().text = "If you are experiencing this issue,\nwe ask that you try accessing the app/update page\nagain in a few hours.\n*Please DO NOT delete the app!";
		base.transform.Find("AmzMessage/Message_1").GetComponent<UILabel>().text = "[u]※If you are having trouble updating the app※[/u]";
		base.transform.Find("AmzMessage/Message_2").GetComponent<UILabel>().text = "There's a chance the update \nisn't appearing properly in the app store.";
		base.transform.Find("AmzMessage/Message_3").GetComponent<UILabel>().text = "If you are experiencing this issue,\nwe ask that you try accessing the app/update page\nagain in a few hours.\n*Please DO NOT delete the app!";
		// Only the play-store label and message group are switched on here; the app-store and
		// other groups keep whatever active state the prefab gives them.
		base.transform.Find("GglLabel").gameObject.SetActive(true);
		base.transform.Find("GglMessage").gameObject.SetActive(true);
	}

	/// <summary>
	/// Handler for the OK button; the store page is opened first, then the popup is shown again.
	/// </summary>
	public void OnOkButton()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.g.hykoi.en");
		// Re-showing the popup keeps the prompt on screen after the user returns from the store
		// without updating.
		RepeatForceUpdateMessage();
	}

	private static void RepeatForceUpdateMessage()
	{
		// Loads the prefab by Resources path each time, so a fresh instance runs Awake and refills
		// its labels; null is passed as the second ShowPopup argument.
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/UpdateMessagePopup"), null);
	}
}
