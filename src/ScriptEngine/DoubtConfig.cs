/*
 * Declares DoubtConfig as a subclass of Config with only an empty constructor.
 */
namespace ScriptEngine
{
	public class DoubtConfig : Config
	{
		public DoubtConfig ()
		{
		}
	}
}
