using UnityEngine;

/// <summary>
/// 通信内容のJSONを色付きでログに出すデバッグ表示.
/// </summary>
public static class JsonDisplay
{
	public static void DisplayJson(string url, string json, Color color)
	{
		// For example, color (1, 0.5, 0) gives "FF7F00"; the URL is logged in that rich-text
		// color, with the JSON on the next line.
		string hex = string.Format("{0:X2}{1:X2}{2:X2}", (int)(Mathf.Clamp01(color.r) * 255), (int)(Mathf.Clamp01(color.g) * 255), (int)(Mathf.Clamp01(color.b) * 255));
		Debug.Log("<color=#" + hex + ">" + url + "</color>\n" + json);
	}
}
