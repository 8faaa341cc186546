/*
 * Popup whose buttons either open the mail transfer popup, which closes a popup when done, or
 * simply close it.
 */
using UnityEngine;

public class TransferFbCompletePopup : MonoBehaviour 
{
	#region Public Method
	public void OnMailTransferButton()
	{
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/TransferPopup"),
			() =>
			{
				CommonPopupManager.ClosePopup();
			});
	}

	public void OnCloseButton()
	{
		CommonPopupManager.ClosePopup();
	}
	#endregion
}
