namespace SearchTop
{
	/// <summary>
	/// Three tab choices; title is 0, so it is the default.
	/// </summary>
	public enum DefaultTab {
    title,
    search,
    comment,
}
}
