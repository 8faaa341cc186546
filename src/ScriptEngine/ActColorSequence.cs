/*
 * Lazily created single shared instance of an ActSequence subclass tagged "color_sequence"; Parse
 * hands the dictionary to the base's generic Parse, typed as ActColorSequence.
 */
using System.Collections.Generic;

namespace ScriptEngine
{
	public class ActColorSequence :  ActSequence
	{
		const string CLASS_NAME = "color_sequence";
		static ActColorSequence _Instance;
		public static ActColorSequence Instance {
			get{
				if( _Instance == null) {
					_Instance = new ActColorSequence();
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
			return Parse<ActColorSequence>(d);
		}
	}
}
