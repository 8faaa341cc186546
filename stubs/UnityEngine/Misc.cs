// Stand-in for the engine's device services (Handheld, SystemInfo) and the immediate-mode GUI (no-ops: nothing is drawn).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Handheld
	{
		public static bool use32BitDisplayBuffer { get; set; } = true;
		/// <summary>
		/// Does nothing, unlike Unity, which vibrates the device on a handheld.
		/// </summary>
		public static void Vibrate() { }
		// 動画は再生できないので名前を出すだけ
		public static bool PlayFullScreenMovie(string path) => PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
		public static bool PlayFullScreenMovie(string path, Color bgColor) => PlayFullScreenMovie(path, bgColor, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) => PlayFullScreenMovie(path, bgColor, controlMode, FullScreenMovieScalingMode.AspectFit);
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Console.WriteLine("PlayFullScreenMovie " + path);
			return true;
		}
		public static void SetActivityIndicatorStyle(int style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}

	public static class SystemInfo
	{
		public const string unsupportedIdentifier = "n/a";
		static string id;
		// GAME_DATA_DIR ごとに決まった値
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (id != null) return id;
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Application.persistentDataPath;
				using (var md5 = MD5.Create())
				{
					var h = md5.ComputeHash(Encoding.UTF8.GetBytes(Path.GetFullPath(dir ?? ".")));
					var sb = new StringBuilder();
					foreach (byte b in h) sb.Append(b.ToString("x2"));
					return id = sb.ToString();
				}
			}
		}
		/// <summary>
		/// These return fixed values, unlike Unity, which reports the running device. Only
		/// processorCount reads the host.
		/// </summary>
		public static string deviceModel => "StandIn Phone";
		public static string deviceName => "StandIn";
		public static DeviceType deviceType => DeviceType.Handheld;
		public static string operatingSystem => "Android OS 10 / API-29";
		public static OperatingSystemFamily operatingSystemFamily => OperatingSystemFamily.Other;
		public static int systemMemorySize => 4096;
		public static int graphicsMemorySize => 1024;
		public static string graphicsDeviceName => "StandIn GPU";
		public static int graphicsShaderLevel => 50;
		public static int processorCount => Environment.ProcessorCount;
		public static string processorType => "ARM64";
		public static int maxTextureSize => 8192;
		public static bool supportsVibration => true;
		public static bool supportsGyroscope => false;
		public static bool supportsAccelerometer => true;
		public static bool supportsImageEffects => true;
		public static bool supportsRenderTextures => true;
		public static float batteryLevel => 1f;
		/// <summary>
		/// Gives true for every format, unlike Unity, which gives false for formats the device
		/// cannot use.
		/// </summary>
		public static bool SupportsTextureFormat(TextureFormat f) => true;
	}
	public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
		public Texture2D background { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			if (other == null) return;
			fontSize = other.fontSize; alignment = other.alignment; fontStyle = other.fontStyle; wordWrap = other.wordWrap; richText = other.richText;
			font = other.font; normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background }; name = other.name;
		}
		public static GUIStyle none => new GUIStyle();
		public string name { get; set; } = "";
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
		public FontStyle fontStyle { get; set; }
		public bool wordWrap { get; set; }
		public bool richText { get; set; } = true;
		public Font font { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public class GUIContent
	{
		public string text { get; set; } = "";
		public Texture image { get; set; }
		public string tooltip { get; set; } = "";
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
		public static GUIContent none => new GUIContent();
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static int depth { get; set; }
		public static bool enabled { get; set; } = true;
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		/// <summary>
		/// Always gives false, unlike Unity, which gives true on the frame the button is clicked.
		/// </summary>
		public static bool Button(Rect position, string text) => false;
		public static bool Button(Rect position, string text, GUIStyle style) => false;
		public static void DrawTexture(Rect position, Texture image) { }
	}
}
