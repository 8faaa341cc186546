/*
 * Each official-link button passes a fixed address to OpenUrl, which asks for confirmation before
 * leaving the app.
 */
using UnityEngine;
// 公式情報ポップアップのクラスです。
public class OfficialLinkPopup : MonoBehaviour
{
    // facebook情報ボタンを押下した時の処理です。
    public void OnFacebookButton()
    {
        OpenUrl("https://facebook.example/officialpage");
    }

    // Instagram情報ボタンを押下した時の処理です。
    public void OnInstagramButton()
    {
        OpenUrl("https://instagram.example/officialpage/");
    }

    // Twitter情報ボタンを押下した時の処理です。
    public void OnTwitterButton()
    {
        OpenUrl("https://twitter.example/officialpage");
    }

    // tumblr情報ボタンを押下した時の処理です。
    public void OnTumblrButton()
    {
        OpenUrl("http://officialblog.example/");
    }

    // 遷移確認処理
    private void OpenUrl(string url)
    {
        // Yes closes the confirmation and then opens the address in the external browser; No only
        // closes it. The lambda captures url, so each button keeps its own address.
        MessagePopup.Format messagePopupFormType = new MessagePopup.Format();
        messagePopupFormType.SetButton(Message.Yes, () =>
        {
            CommonPopupManager.ClosePopup();
            Application.OpenURL(url);
        }, Message.No, () =>
        {
            CommonPopupManager.ClosePopup();
        });

        CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, null, 40, messagePopupFormType);
    }

    // CLOSEボタンを押下した時の処理です。
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
