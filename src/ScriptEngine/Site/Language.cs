/*
 * Two languages, JAPANESE and ENGLISH; JAPANESE is 0, so it is the default.
 */
namespace ScriptEngine.Site
{
	public enum Language {
    JAPANESE,
    ENGLISH,
}
}
