/// <summary>
/// プッシュ通知区分（UPushNoticeDto.PushNoticeType / push_regist_api の push_type）
/// </summary>
public enum PushNotificationType
{
    COMP_BREAK = NotificationSettingPopup.ENDOFBREAK_NOTIFICATION_TYPE, // ブレイク終了
}
