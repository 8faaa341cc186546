namespace ScriptEngine
{
/// <summary>
/// The engine's log: a message set to Info or Error is written to the engine log at once.
/// </summary>
public class Log
{
    static Log _Instance;

    public static Log Singleton() {
        if (_Instance == null) {
            _Instance = new Log();
        }
        return _Instance;
    }

    public string Info {
        set { UnityEngine.Debug.Log("[ScriptEngine] " + value); }
    }

    public string Error {
        set { UnityEngine.Debug.LogError("[ScriptEngine] " + value); }
    }
}
}
