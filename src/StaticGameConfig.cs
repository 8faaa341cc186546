/// <summary>
/// ゲーム共通の固定値
/// </summary>
public static class StaticGameConfig {

	/// <summary>
	/// UnlimitedTicketInfoDto.TicketUseStatus の値: 2 は期限切れ（読了）のチケット
	/// </summary>
	public static class UNLIMITED_TICKET_KIND {
		public const int EXPIRED = 2;
	}
}
