/// <summary>
/// ストーリー種別（m_gstory の st）.
/// </summary>
public static class StoryType
{
	// キャラクター紹介（プロローグ）
	public const int CHARACTER = MGstoryDao.TYPE_PROLOGUE;
	// 通常
	public const int NORMAL = MGstoryDao.TYPE_MAIN;
	// 完結後
	public const int OVER = MGstoryDao.TYPE_COMPLETE;
	// ポイント交換
	public const int POINT = MGstoryDao.TYPE_CAPITALIZATION;
}
