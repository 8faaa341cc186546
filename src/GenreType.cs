/// <summary>
/// ジャンル種別（m_genre の type）.
/// </summary>
public static class GenreType
{
	// 番外編（サブタブに並ぶストーリー）
	public const int LINE = MGstoryDao.GENRE_SUB;
}
