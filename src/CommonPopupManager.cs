/*
 * Shows and closes popups through one PopupPanel held in a static field. ShowPopup creates the
 * panel on first use and stacks a copy of the prefab on it. ClosePopup closes the top popup, and
 * DestryPopupPanel destroys the panel object and clears the field. ShowSmallPopupMessage builds
 * its popup from a Resources prefab through the same ShowPopup path.
 */
using System;
using UnityEngine;

/// <summary>
/// ポップアップの表示・クローズ。シーンに1つのPopupPanel（PopupCamera上、ポップアップを積み重ねる）を作って渡す
/// </summary>
public class CommonPopupManager
{
	/// <summary>
	/// 小さいメッセージポップアップのプレハブ
	/// </summary>
	private const string MESSAGE_POPUP_PATH = "Prefabs/Popup/MessagePopup";

	private static PopupPanel mPopupPanel = null;

	/// <summary>
	/// プレハブを複製してポップアップとして表示する。callbackはそのポップアップが閉じられた時に呼ばれる
	/// </summary>
	public static GameObject ShowPopup(GameObject prefab, Action callback = null)
	{
		return GetPopupPanel().Show(prefab, callback);
	}

	/// <summary>
	/// 一番上のポップアップを閉じる
	/// </summary>
	public static void ClosePopup()
	{
		// Unlike ShowPopup, closing never creates a panel; when none is alive it only logs an
		// error.
		if (mPopupPanel == null)
		{
			Debug.LogError("Not found PopupPanel");
			return;
		}
		mPopupPanel.Close();
	}

	/// <summary>
	/// メッセージとボタンだけの小さいポップアップを表示する。
	/// andChoiseは閉じるボタン、andColorRuleは吹き出しの表示（MessagePopup.SetDataの順）。
	/// colorは[rrggbb]形式の文字色で、changeWordがtrueの時にメッセージに付ける
	/// </summary>
	public static GameObject ShowSmallPopupMessage(
		string message,
		Action callback = null,
		int fontSize = MessagePopup.DEFAULT_FONT_SIZE,
		MessagePopup.Format format = null,
		bool andChoise = false,
		bool andColorRule = false,
		string color = "",
		bool changeWord = true)
	{
		if (changeWord && !string.IsNullOrEmpty(color))
		{
			// This wraps the message in NGUI color markup, for example color "[ff0000]" and
			// message "OK" give "[ff0000]OK[-]".
			message = color + message + "[-]";
		}
		// The prefab is loaded from Resources again on every call.
		GameObject popup = ShowPopup(Resources.Load<GameObject>(MESSAGE_POPUP_PATH), callback);
		popup.GetComponent<MessagePopup>().SetData(message, fontSize, format, andChoise, andColorRule);
		return popup;
	}

	/// <summary>
	/// PopupPanelの破棄（PopupPanel.OnDestroyから呼ばれる）
	/// </summary>
	public static void DestryPopupPanel()
	{
		if (mPopupPanel == null)
		{
			mPopupPanel = null;
			return;
		}
		GameObject.Destroy(mPopupPanel.gameObject);
		mPopupPanel = null;
	}

	/// <summary>
	/// PopupPanelの生成
	/// </summary>
	private static PopupPanel GetPopupPanel()
	{
		// Unityの == null は破棄済みのコンポーネントでもtrueになるので、シーン遷移で消えたパネルは作り直す
		if (mPopupPanel == null)
		{
			GameObject pGameObject = new GameObject("PopupPanel");
			mPopupPanel = pGameObject.AddComponent<PopupPanel>();
		}
		return mPopupPanel;
	}
}
