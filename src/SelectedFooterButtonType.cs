/// <summary>
/// フッターで選択中（押せない状態）にするボタンの種別
/// </summary>
public enum SelectedFooterButtonType {
	/// <summary>
	/// NONE is 0, the default for any field of this type.
	/// </summary>
	NONE,
	HOME,
	TITLE_LIST,
	CHALLENGE,
	BOOKSHELF,
	MYROOM,
	MYPAGE,
	BUNDLE,
	SETTING,
	VOTEOFFICE,
}
