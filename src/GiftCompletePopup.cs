/*
 * Closes the current popup through CommonPopupManager when its close button calls OnCloseButton.
 */
using UnityEngine;

public class GiftCompletePopup : MonoBehaviour
{
	public GiftCompletePopup()
	{
	}

	public void OnCloseButton()
	{
		CommonPopupManager.ClosePopup();
	}
}
