/*
 * Three selection states for a selector, with NONE as the zero default.
 */
namespace ScriptEngine.Selector
{
	public enum E_SLECTOR_STAT {
    NONE,
    SELECTED,
    NOT_SELECTED,
}
}
