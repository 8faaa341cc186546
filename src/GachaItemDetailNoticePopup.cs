/*
 * Shows a notice in a popup when a closet item can't be opened, in one of two forms chosen by
 * ShowPopup. Notice type 1 fills the header, message and button label with subscription text and
 * wires the open button to OnShopButton. Any other type names the character and wires the button
 * to OnCharaListPopup. OnShopButton stores the subscribe tab in session data before showing the
 * shop popup, and OnCloseButton closes the popup once.
 */
using UnityEngine;

public class GachaItemDetailNoticePopup : MonoBehaviour
{
	public const int NOTICE_TYPE_NOMEMBER = 1;
	public const int NOTICE_TYPE_NORELEASE = 2;
	private bool isClose;

	public GachaItemDetailNoticePopup()
	{
	}

	public void ShowPopup(int noticeType, int charaId = 0)
	{
		if (noticeType == GachaItemDetailNoticePopup.NOTICE_TYPE_NOMEMBER)
		{
			((Component)base.transform.Find("Header")).GetComponent<UILabel>().text = Message.GachaItemDetailNoticeNoMemberHeader;
			((Component)base.transform.Find("Message")).GetComponent<UILabel>().text = Message.GachaItemDetailNoticeNoMemberMessage;
			EventDelegate eventDelegate1 = new EventDelegate(this, "OnShopButton");
			((Component)base.transform.Find("OpenButton")).GetComponent<UIEventTrigger>().onClick.Add(eventDelegate1);
			((Component)base.transform.Find("OpenButton/Label")).GetComponent<UILabel>().text = Message.MyRoomStatusMessageMonthlyAccessPass;
		}
		else
		{
			// Falls back to an empty name when charaId has no master row or its name is empty, so
			// string.Format still gets an argument; the default charaId of 0 goes through the same
			// lookup.
			string str = string.Empty;
			MCharaDto dto = MasterDao.MCharaDao.GetDto(charaId);
			if (dto != null && !string.IsNullOrEmpty(dto.Name))
			{
				str = dto.Name;
			}
			((Component)base.transform.Find("Header")).GetComponent<UILabel>().text = string.Format(Message.GachaItemDetailNoticeHeader, str);
			((Component)base.transform.Find("Message")).GetComponent<UILabel>().text = Message.GachaItemDetailNoticeMessage;
			EventDelegate eventDelegate2 = new EventDelegate(this, "OnCharaListPopup");
			((Component)base.transform.Find("OpenButton")).GetComponent<UIEventTrigger>().onClick.Add(eventDelegate2);
			((Component)base.transform.Find("OpenButton/Label")).GetComponent<UILabel>().text = Message.MyRoomCharaListPopupHeaderLabel;
		}
	}

	public void OnShopButton()
	{
		SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.SUBSCRIBE);
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"), delegate()
		{
			// The callback moves to the gacha event item list scene only when UserDao reports at
			// least one continued subscription month.
			if (0 < UserDao.SubscriptionContinuedMonths)
			{
				base.StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventItemListScene));
			}
		});
	}

	public void OnCharaListPopup()
	{
		GameObject gameObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCharaListPopup"), null);
		gameObject.GetComponent<MyRoomCharaListPopup>().ShowMyRoomCharaListPopup(MyRoomDao.MyRoomStatus);
	}

	public void OnCloseButton()
	{
		// isClose makes repeated taps call ClosePopup only once.
		if (this.isClose)
		{
			return;
		}
		CommonPopupManager.ClosePopup();
		this.isClose = true;
	}
}
