/*
 * Fills the popup's title, message and button labels from Message text on start, and handles its
 * close and inquiry buttons; the inquiry button first asks for confirmation in a small Yes/No
 * popup.
 */
using UnityEngine;

public class AttentionPopup : MonoBehaviour {
  //--------------------------------------------------
  void Start() {
    transform.Find("TitleLabel").GetComponent<UILabel>().text =
        Message.AttentionTitle;
    transform.Find("MessageLabel").GetComponent<UILabel>().text =
        Message.AttentionPlistMessage;
    transform.Find("Button/Label").GetComponent<UILabel>().text =
        Message.AttentionButton;
  }

  public void OnInquiryButton() {
    MessagePopup.Format format = new MessagePopup.Format();

    format.SetButton(
        Message.Yes,
        () => {
          CommonPopupManager.ClosePopup();
          // The stored UID goes into the inquiry page's query string, then the browser is opened
          // and the app quits.
          string url = string.Format(
              "https://support.example/ggl/view_inquire.php?d={0}",
              SolteDor.VCPermanentData.GetData(
                  SolteDor.VCPermanentData.KEY.UID));
          Application.OpenURL(url);
          Application.Quit();
        },
        Message.No,
        () => {
          CommonPopupManager.ClosePopup();
        });

    CommonPopupManager.ShowSmallPopupMessage(
        Message.ExternalBrowserMessage, null, 20, format, false, false,
        "[0e1438]");
  }
  public void OnCloseButton() {
    CommonPopupManager.ClosePopup();
  }
}
