/*
 * Lazily created single shared instance of an ActSequence subclass tagged "move_sequence"; Parse
 * hands the dictionary to the base's generic Parse, typed as ActMoveSequence.
 */
using System.Collections.Generic;

namespace ScriptEngine
{
	public class ActMoveSequence :  ActSequence
	{
		const string CLASS_NAME = "move_sequence";
		static ActMoveSequence _Instance;
		public static ActMoveSequence Instance {
			get{
				if( _Instance == null) {
					_Instance = new ActMoveSequence();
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
			return Parse<ActMoveSequence>(d);
		}
	}
}
