/*
 * A Unity component base class that holds one public integer field.
 */
namespace ScriptEngine.Selector
{
	public class Selectorbase : UnityEngine.MonoBehaviour
	{
		public int _Number;
	}
}
