/*
 * Declares the rotation_sequence kind of ActSequence with one lazily built shared instance;
 * parsing goes through the base generic Parse.
 */
using System.Collections.Generic;

namespace ScriptEngine
{
	public class ActRotationSequence : ActSequence
	{
		private const string CLASS_NAME = "rotation_sequence";

		private static ActRotationSequence _Instance;

		public ActRotationSequence() { }

		public static ActRotationSequence Instance
		{
			get
			{
				// Created on first read, then reused by every later call.
				if (_Instance == null)
				{
					_Instance = new ActRotationSequence();
				}
				return _Instance;
			}
		}

		protected override string _ClassName
		{
			get
			{
				return CLASS_NAME;
			}
		}

		public override Act Parse(Dictionary<string, object> d)
		{
			return Parse<ActRotationSequence>(d);
		}
	}
}
