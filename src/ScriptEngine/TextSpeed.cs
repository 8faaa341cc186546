namespace ScriptEngine
{
	/// <summary>
	/// Three manual and three auto text speeds, plus SKIP and AUTO_BACK.
	/// </summary>
	public enum TextSpeed {
    MANUAL_LOW,
    MANUAL_NORMAL,
    MANUAL_HIGH,
    AUTO_LOW,
    AUTO_NORMAL,
    AUTO_HIGH,
    SKIP,
    AUTO_BACK,
}
}
