/*
 * Sets the body and button labels from Message when the popup wakes, and closes the current popup
 * through CommonPopupManager.
 */
using UnityEngine;

public class ChallengeThanksPopup : MonoBehaviour
{
    void Awake()
    {
        transform.Find("Label").GetComponent<UILabel>().text = Message.ChallengeThanksPopupLabel;
        transform.Find("Button/Label").GetComponent<UILabel>().text = Message.Close;
    }

    public void OnClose()
    {
        CommonPopupManager.ClosePopup ();
    }
}
