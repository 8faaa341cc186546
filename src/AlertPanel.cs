/*
 * Shows an alert panel with a fade-in and runs a caller's action when it is closed. OnAlertPanel
 * stores the callback, finds the child objects by name, fills both labels from Message, binds the
 * close button's click to OnTapCloseButton, and fades in and activates the panel. OnTapCloseButton
 * hides this panel and the loading panel. Only when a callback exists does it clear the button's
 * click list and invoke the callback. OnAlertPanel must run first, because it is what sets the
 * fields that OnTapCloseButton reads.
 */
using UnityEngine;

public class AlertPanel : MonoBehaviour
{
	Transform mLabel;
	Transform mCloseButton;
	Transform mCloseLabel;
	GameObject alertpanel;

	System.Action _callback;

	void Awake()
	{
	}

	void start()
	{
	}

	void Update()
	{
	}

	public void OnAlertPanel(System.Action callback)
	{
		_callback = callback;
		alertpanel = transform.Find ("AlertPanel").gameObject;
		mLabel = alertpanel.transform.Find ("Label");
		mCloseButton = alertpanel.transform.Find ("CloseButton");
		mCloseLabel = mCloseButton.transform.Find ("Label");

		mLabel.GetComponent<UILabel>().text = Message.AlertMessage;
		mCloseLabel.GetComponent<UILabel>().text = Message.Close;

		// EventDelegate binds by method name string, so renaming OnTapCloseButton silently breaks
		// the click.
		EventDelegate mCloseButtonDelegate = new EventDelegate (this, "OnTapCloseButton");

		UIEventTrigger mCloseButtonTrigger = mCloseButton.GetComponent<UIEventTrigger>();
		mCloseButtonTrigger.onClick.Add(mCloseButtonDelegate);

		SetTweenVisible (alertpanel.gameObject);
		alertpanel.SetActive (true);
	}

	public void OnTapCloseButton()
	{
		alertpanel.SetActive (false);
		CommonWebRequest.GetLoadingPanel().Invisibul();
		if(_callback!=null)
		{
			UIEventTrigger mCloseButtonTrigger = mCloseButton.GetComponent<UIEventTrigger>();
			// Clearing before the callback means the next OnAlertPanel call starts from an empty
			// click list.
			mCloseButtonTrigger.onClick.Clear();
			_callback();
		}
	}

	void SetTweenVisible(GameObject gameObject)
	{
		// Fades alpha from 0 to 1 over 0.5 seconds, played once from the beginning.
		TweenAlpha tweenAlpha = gameObject.AddComponent<TweenAlpha> ();
		tweenAlpha.style = UITweener.Style.Once;
		tweenAlpha.from = 0f;
		tweenAlpha.to = 1f;
		tweenAlpha.duration = 0.5f;
		tweenAlpha.ResetToBeginning ();
		tweenAlpha.PlayForward ();
	}
}
