/*
 * Shows the points and hearts a gift gave: ShowGiftGetPopup stores both counts, and SetGiftGetList
 * joins their texts into one label.
 */
using UnityEngine;

public class GiftGetPopup : MonoBehaviour
{
	private int getPointCount;
	private int getHeartCount;

	public GiftGetPopup()
	{
	}

	public void ShowGiftGetPopup(int pointCount, int heartCount)
	{
		((Component)transform.Find("GetLabel")).GetComponent<UILabel>().text = Message.GiftGetMessage;
		getPointCount = pointCount;
		getHeartCount = heartCount;
		SetGiftGetList();
	}

	public void SetGiftGetList()
	{
		string strGetPoint = string.Empty;
		string strGetHeart = string.Empty;

		// A count of zero or less adds nothing; 5 points and 0 hearts show only the point text.
		if (getPointCount > 0)
		{
			strGetPoint = string.Format(Message.GiftGetPointLabel, getPointCount);
		}
		if (getHeartCount > 0)
		{
			strGetHeart = string.Format(Message.GiftGetHeartLabel, getHeartCount);
		}
		((Component)transform.Find("PointLabel")).GetComponent<UILabel>().text = (strGetPoint + strGetHeart);
		((Component)transform.Find("DescriptionBackground/Label")).GetComponent<UILabel>().text = string.Empty;
	}

	public void OnCloseButton()
	{
		CommonPopupManager.ClosePopup();
	}
}
