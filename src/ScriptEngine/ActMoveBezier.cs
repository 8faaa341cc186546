/*
 * Lazily created single shared instance of an ActSequence subclass tagged "move_bezier"; Parse
 * hands the dictionary to the base's generic Parse, typed as ActMoveBezier.
 */
using System.Collections.Generic;

namespace ScriptEngine
{
	public class ActMoveBezier :  ActSequence
	{
		const string CLASS_NAME = "move_bezier";
		static ActMoveBezier _Instance;
		public static ActMoveBezier Instance {
			get{
				if( _Instance == null) {
					_Instance = new ActMoveBezier();
				}
				return _Instance;
			}
		}
		protected override string _ClassName{
			get{
				return CLASS_NAME;
			}
		}
		public override Act Parse (Dictionary<string, object> d)
		{
			return Parse<ActMoveBezier>(d);
		}
	}
}
