/*
 * Notice popup that leads to the gift box. Awake fills its labels, and when the active scene is
 * the clear popup scene it hides the open button and shows a close button instead. Pressing open
 * loads the gift box popup prefab, shows it with a callback that closes the popup, and asks its
 * GiftBoxPopup component to display itself; the close button only closes the popup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GiftAttentionPopup : MonoBehaviour 
{
    void Awake()
    {
        transform.Find("Label").GetComponent<UILabel>().text = Message.GiftAttentionMesage;

        transform.Find("Button/Label").GetComponent<UILabel>().text = Message.GiftButtonLabel;

        //クリア画面から出てきた時用
        if (SceneName.ClearPopupScene.ToString() == SceneManager.GetActiveScene().name)
        {
            transform.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.Close;
            transform.Find("Button").gameObject.SetActive(false);
            transform.Find("CloseButton").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// プレゼント情報をもらうボタン
    /// </summary>
    public void OnOpenGiftButton()
    {
        const string GIFT_PREFAB_PATH = "Prefabs/Popup/GiftBoxPopup";
        GameObject giftBoxPopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>(GIFT_PREFAB_PATH), 
            () => {
            CommonPopupManager.ClosePopup();
            }
        );

        // The loaded prefab must carry a GiftBoxPopup component, because ShowGiftBoxPopup is
        // called on it without a null check.
        GiftBoxPopup popup = giftBoxPopup.GetComponent<GiftBoxPopup>();

        popup.ShowGiftBoxPopup();
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
