/*
 * Replaces UnityEngine.Debug with a class of the same name whose logging and line-drawing methods
 * have empty bodies, so any call that resolves here prints or draws nothing; only isDebugBuild
 * still forwards to Unity's real value.
 */
using UnityEngine;

/// <summary>
/// ログ出力を無効化するためのDebugクラス
/// </summary>
class Debug
{
    public static void Log(object message) { }
    public static void Log(object message, object context) { }

    public static void LogError(object message) { }
    public static void LogError(object message, object context) { }

    public static void LogWarning(object message) { }
    public static void LogWarning(object message, object context) { }

    public static void LogException(object message) { }
    public static void LogException(object message, object context) { }

    public static void DrawLine(Vector3 p1, Vector3 p2, Color color) { }

    public static bool isDebugBuild
    {
        get { return UnityEngine.Debug.isDebugBuild; }
    }
}
