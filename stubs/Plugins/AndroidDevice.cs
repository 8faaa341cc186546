// Stand-in for the Android classes the game reaches through AndroidJavaObject/AndroidJavaClass (UnityPlayer's activity, java.io.File, Environment, MediaScannerConnection, SystemProperties), answering for this host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace AndroidStandIns
{
	/// <summary>Identifiers a device keeps once made (push token, device ids): generated on first use, kept in device_ids.json under the data folder.</summary>
	static class DeviceIds
	{
		static readonly object gate = new object();

		public static string Get(string key)
		{
			lock (gate) {
				string path = Path.Combine(Application.persistentDataPath, "device_ids.json");
				var ids = File.Exists(path) ? MiniJSON.Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object> : null;
				if (ids == null) {
					ids = new Dictionary<string, object>();
				}
				if (!ids.ContainsKey(key)) {
					ids[key] = Guid.NewGuid().ToString("N");
					Directory.CreateDirectory(Application.persistentDataPath);
					File.WriteAllText(path, MiniJSON.Json.Serialize(ids));
				}
				return ids[key].ToString();
			}
		}
	}

	[JavaStandIn("com.unity3d.player.UnityPlayer")]
	public class UnityPlayer
	{
		public static AndroidJavaObject currentActivity {
			get { return new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity"); }
		}

		/// <summary>How a Java plug-in answers the game: a message to the named object.</summary>
		public static void UnitySendMessage(string objectName, string methodName, string message)
		{
			var go = GameObject.Find(objectName);
			if (go == null) {
				Debug.LogWarning("UnitySendMessage: no object " + objectName);
				return;
			}
			go.SendMessage(methodName, message);
		}
	}

	[JavaStandIn("com.unity3d.player.UnityPlayerActivity")]
	public class Activity
	{
		public AndroidJavaObject getFilesDir()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			return new AndroidJavaObject("java.io.File", Application.persistentDataPath);
		}

		public AndroidJavaObject getApplicationContext()
		{
			return new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
		}
	}

	[JavaStandIn("java.io.File")]
	public class JavaFile
	{
		readonly string path;

		public JavaFile(string pathname)
		{
			path = pathname;
		}

		public JavaFile(object parent, string child)
		{
			string dir = parent is JavaFile f ? f.path : parent is AndroidJavaObject o ? o.Call<string>("getPath") : parent as string;
			path = string.IsNullOrEmpty(child) ? dir : Path.Combine(dir, child);
		}

		public string getPath() { return path; }

		public string getAbsolutePath() { return Path.GetFullPath(path); }

		/// <summary>Free bytes on the volume holding the path; 0 when the path does not exist, as Java answers.</summary>
		public long getFreeSpace()
		{
			string full = Path.GetFullPath(path);
			if (!Directory.Exists(full) && !File.Exists(full)) {
				return 0;
			}
			var drive = DriveInfo.GetDrives()
				.Where(d => d.IsReady && full.StartsWith(d.RootDirectory.FullName, StringComparison.Ordinal))
				.OrderByDescending(d => d.RootDirectory.FullName.Length)
				.FirstOrDefault();
			return drive == null ? 0 : drive.AvailableFreeSpace;
		}
	}

	[JavaStandIn("android.os.Environment")]
	public class AndroidEnvironment
	{
		/// <summary>The shared storage root: "sdcard" under the data folder.</summary>
		public static AndroidJavaObject getExternalStorageDirectory()
		{
			string dir = Path.Combine(Application.persistentDataPath, "sdcard");
			Directory.CreateDirectory(dir);
			return new AndroidJavaObject("java.io.File", dir);
		}
	}

	[JavaStandIn("android.media.MediaScannerConnection")]
	public class MediaScannerConnection
	{
		public static void scanFile(object context, string[] paths, string[] mimeTypes, object callback)
		{
			Console.WriteLine("[device] media scan " + string.Join(", ", paths ?? new string[0]));
		}
	}

	[JavaStandIn("android.os.SystemProperties")]
	public class SystemProperties
	{
		/// <summary>The build properties of this host; def for any other key.</summary>
		public static string get(string key, string def)
		{
			switch (key) {
			case "ro.product.model":
				return Environment.MachineName;
			case "ro.build.version.release":
				return Environment.OSVersion.Version.ToString();
			default:
				return def;
			}
		}
	}
}
