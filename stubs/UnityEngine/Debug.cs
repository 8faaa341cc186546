// Stand-in for the engine's Debug: every log line goes to stderr and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		/// <summary>
		/// Always true here, unlike Unity, where a player that is not a development build gives
		/// false.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		internal static void Write(LogType type, string message, string stack)
		{
			string prefix = type == LogType.Log ? "" : type + ": ";
			Console.Error.WriteLine(prefix + message + (string.IsNullOrEmpty(stack) ? "" : "\n" + stack));
			Application.RaiseLog(message, stack ?? "", type);
		}
		static string Str(object o) { return o == null ? "Null" : o.ToString(); }

		public static void Log(object message) { Write(LogType.Log, Str(message), null); }
		public static void LogWarning(object message) { Write(LogType.Warning, Str(message), null); }
		public static void LogError(object message) { Write(LogType.Error, Str(message), null); }
		public static void LogException(Exception exception) { LogException(exception, null); }
		public static void LogException(Exception exception, Object context)
		{
			var lines = (exception.StackTrace ?? "").Split('\n');
			string top = string.Join("\n", lines, 0, Math.Min(4, lines.Length)).TrimEnd();
			Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, top);
		}
	}
}
