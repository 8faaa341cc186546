/*
 * Declares the scale_sequence kind of ActSequence: one lazily built shared instance, its class
 * name, and parsing through the base generic Parse.
 */
using System.Collections.Generic;

namespace ScriptEngine
{
    public class ActScaleSequence : ActSequence
    {
        private const string CLASS_NAME = "scale_sequence";

        private static ActScaleSequence _Instance;

        public ActScaleSequence() { }

        public static ActScaleSequence Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ActScaleSequence();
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
            // The type argument tells the base Parse to work with this subclass; d is passed
            // unchanged.
            return Parse<ActScaleSequence>(d);
        }
    }
}
