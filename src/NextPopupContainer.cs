/*
 * Shows a confirm popup with localized text; confirming opens the story scene for the current
 * scenario.
 */
using UnityEngine;

public class NextPopupContainer : MonoBehaviour {

	public void Show()
	{
		gameObject.SetActive(true);
		transform.Find("Message").GetComponent<UILabel>().text = Message.NextpPopupMessage;
		transform.Find("OkButton/Label").GetComponent<UILabel>().text = Message.Yes;
	}

	public void OnOkButton()
	{
		// Copies SCENARIO_ID into STORY_SCENARIO_ID before the scene load begins.
		SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, SessionData.Get<int>(SessionDataKey.SCENARIO_ID));
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
	}
}
