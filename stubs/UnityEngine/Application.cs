// Stand-in for the engine's Application: data folders under GAME_DATA_DIR, an Android phone that is online.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		static string root;
		internal static string DataRoot
		{
			get
			{
				if (root == null)
				{
					string d = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
					root = Path.GetFullPath(string.IsNullOrEmpty(d) ? "gamedata" : d);
					Directory.CreateDirectory(root);
				}
				return root;
			}
		}
		static string Sub(string name) { var p = Path.Combine(DataRoot, name); Directory.CreateDirectory(p); return p; }

		public static string persistentDataPath { get { return DataRoot; } }
		public static string temporaryCachePath { get { return Sub("cache"); } }
		/// <summary>
		/// Fixed here; Unity returns the project's version string.
		/// </summary>
		public static string version { get { return "1.0.0"; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		/// <summary>
		/// Only prints; Unity opens the address in the browser or the app that handles it.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
		public static void Quit() { Console.WriteLine("Quit"); }

		internal static void RaiseLog(string message, string stack, LogType type)
		{
			var h = logMessageReceived;
			if (h == null || inLog) return;
			inLog = true;
			try { h(message, stack, type); }
			catch (Exception e) { Console.Error.WriteLine("Exception in a log handler: " + e.GetType().FullName + ": " + e.Message); }
			finally { inLog = false; }
		}
		[ThreadStatic] static bool inLog;
	}
}
