/*
 * Locates the Android folder for saved still images and asks the media scanner to index saved
 * files. LocalDir takes the external storage root from android.os.Environment, appends two fixed
 * folder names, creates the folder if missing, and caches the path in a static field shared by all
 * instances. MediaScan passes one file path, typed image/png, to MediaScannerConnection.scanFile
 * with the application context.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// スチルで利用するリソースのアクセスメソッドを含んだクラス
/// </summary>
public class ResourceStill {
	string _Name;
	private static string _LocalDir;

	protected string Name {get{return _Name;}}


	/// <summary>
	/// キャッシュディレクトリのパスを返す
	/// </summary>
	public string LocalDir {
		get {
			// Because the cache is static, the JNI lookup and directory creation run only on the
			// first access from any instance.
			if (_LocalDir != null)
				return _LocalDir;
			_LocalDir = new StillDirectory().Name;
			return _LocalDir;
		}
	}

	public void MediaScan(string fileName) {
		new ScanImage().ExeScan(fileName);
	}

	/// <summary>
	/// スチルディレクトリクラス
	/// </summary>
	private class StillDirectory {
		private const string CompanyFolder = "nordgame";
		private const string PortalFolder = "Love 365";

		/// <summary>
		/// スチルディレクトリーのパスを返す
		/// </summary>
		/// <value>The name.</value>
		public string Name {
			get {
				var results = string.Empty;
				AndroidJavaClass env = new AndroidJavaClass("android.os.Environment");
				var externalDirObj = env.CallStatic<AndroidJavaObject>("getExternalStorageDirectory");
				AndroidJavaObject file = new AndroidJavaObject("java.io.File", externalDirObj, string.Empty);
				var ss1 = file.Call<string>("getPath");

				// With a root of /storage/emulated/0, the result is /storage/emulated/0 followed
				// by the two constant folder names.
				var path = ss1 + "/" + CompanyFolder + "/" + PortalFolder;
				if (!Directory.Exists(path)) {
					Directory.CreateDirectory(path);
				}
				results = path;

				env.Dispose();
				externalDirObj.Dispose();
				file.Dispose();

				return results;
			}
		}
	}

	/// <summary>
	/// 画像に対してMediaScanを実行するクラス
	/// </summary>
	private class ScanImage {
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ScanImage() {
		}

		/// <summary>
		/// Media Scan の実行
		/// </summary>
		public void ExeScan(string fileName) {
			// ネイティブプラグインを呼び出す
			using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity")) {
					using (AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext")) {
						using (AndroidJavaClass connectionClass = new AndroidJavaClass("android.media.MediaScannerConnection")) {
							// The null final argument registers no completion listener, so the
							// scan's outcome is never reported back.
							connectionClass.CallStatic("scanFile", context, new string[] { fileName }, new string[] { "image/png" }, null);
						}
					}
				}
			}
		}
	}
}
