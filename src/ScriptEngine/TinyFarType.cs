/*
 * Two-valued choice between BACK (0) and FRONT (1).
 */
namespace ScriptEngine
{
	public enum TinyFarType {
    BACK,
    FRONT,
}
}
