/*
 * Popup that asks whether to continue reading the story: Awake sets its three labels, and each
 * button stores the answer under the continue_reading PlayerPrefs key (1 for yes, 0 for no) before
 * closing the popup.
 */
using UnityEngine;

/// <summary>
/// ストーリーの続きを読むポップアップ用
/// </summary>
public class ContinueReadingPopup : MonoBehaviour
{
    /// <summary>
    /// ストーリー続きを読むポップアップ用
    /// </summary>
    void Awake()
    {
        transform.Find("Label").GetComponent<UILabel>().text = Message.ContinueReadingMessage;
        transform.Find("Buttons/On/Label").GetComponent<UILabel>().text = Message.Yes;
        transform.Find("Buttons/Off/Label").GetComponent<UILabel>().text = Message.No;
    }

    /// <summary>
    /// ストーリーの続きを読むポップアップ、はいボタン押下時の処理
    /// </summary>
    public void OnButton()
    {
        PlayerPrefs.SetInt("continue_reading", 1);
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// ストーリーの続きを読むポップアップ、いいえボタン押下時の処理
    /// </summary>
    public void OffButton()
    {
        PlayerPrefs.SetInt("continue_reading", 0);
        CommonPopupManager.ClosePopup();
    }
}
