// Stand-in for the web-view plug-in's WebViewObject: no page is drawn; loads and visibility are printed, and CallFromJS plays a message sent by the page.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> onJS;
	Action<string> onLoaded;
	Action<string> onStarted;
	string url;

	public void Init(Action<string> callback = null, bool transparent = false, string ua = "", Action<string> err = null, Action<string> ld = null, Action<string> started = null, bool enableWKWebView = false)
	{
		onJS = callback;
		onLoaded = ld;
		onStarted = started;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		Console.WriteLine("[webview] margins " + left + "," + top + "," + right + "," + bottom);
	}

	public void SetVisibility(bool v)
	{
		Console.WriteLine("[webview] " + (v ? "shown" : "hidden") + (url != null ? " " + url : ""));
	}

	public void LoadURL(string url)
	{
		this.url = url;
		Console.WriteLine("[webview] load " + url);
		if (onStarted != null) {
			onStarted(url);
		}
		if (onLoaded != null) {
			onLoaded(url);
		}
	}

	/// <summary>A message from the page's script, as the page would send it.</summary>
	public void CallFromJS(string message)
	{
		if (onJS != null) {
			onJS(message);
		}
	}
}
