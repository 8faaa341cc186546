/*
 * Reads one popup entry from a parsed dictionary. The id and action type must be present and
 * numeric, while a missing get_time becomes an empty string.
 */
using System.Collections.Generic;

/// <summary>
/// お知らせポップアップ一覧の1件（home の notification_popup_list）.
/// </summary>
public class NotificationDto
{
	private int popupId;
	private int actionType;
	private string getTime;

	public NotificationDto(IDictionary<string, object> data)
	{
		popupId = System.Convert.ToInt32(data["m_notification_popup_id"]);
		actionType = System.Convert.ToInt32(data["action_type"]);
		getTime = data.ContainsKey("get_time") ? System.Convert.ToString(data["get_time"]) : string.Empty;
	}

	public int PopupId{ get { return popupId; } }
	public int ActionType{ get { return actionType; } }
	public string GetTime{ get { return getTime; } }
}
