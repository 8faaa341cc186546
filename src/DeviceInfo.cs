/*
 * Reads device values as static properties on each access. Only Idfv keeps state, in PlayerPrefs,
 * and GetDeviceSaveMaterialSize walks the file system for a byte total.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using UnityEngine;

/// <summary>
/// 端末情報（APIへ送る国・言語・時刻・通信種別・通知設定・端末ID、保存容量）
/// </summary>
public class DeviceInfo {

	/// <summary>
	/// 端末IDの保存キー
	/// </summary>
	private const string IDFV_KEY = "DEVICE_IDFV";

	/// <summary>
	/// 国コード（例 "US"）
	/// </summary>
	public static string Country {
		get {
			// If RegionInfo.CurrentRegion throws ArgumentException, the country becomes an empty
			// string.
			try {
				return RegionInfo.CurrentRegion.TwoLetterISORegionName;
			} catch (ArgumentException) {
				return string.Empty;
			}
		}
	}

	/// <summary>
	/// 言語コード（例 "en"）
	/// </summary>
	public static string Language {
		get { return CultureInfo.CurrentCulture.TwoLetterISOLanguageName; }
	}

	/// <summary>
	/// 端末の現在時刻
	/// </summary>
	public static string DeviceTime {
		// Local time with no zone; the invariant culture keeps digits and separators the same on
		// every locale.
		get { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
	}

	/// <summary>
	/// 通信種別（"wifi"：接続あり、"none"：接続なし）
	/// </summary>
	public static string ConnectType {
		get { return NetworkInterface.GetIsNetworkAvailable() ? "wifi" : "none"; }
	}

	/// <summary>
	/// 端末の通知設定が有効か
	/// </summary>
	public static bool PushNotificationSettings {
		get { return true; }
	}

	/// <summary>
	/// 端末ID。初回に作って以後同じ値を返す
	/// </summary>
	public static string Idfv {
		get {
			string idfv = PlayerPrefs.GetString(IDFV_KEY, string.Empty);
			if (string.IsNullOrEmpty(idfv)) {
				// An upper-case GUID string, saved at once so later reads and launches return it
				// until PlayerPrefs are cleared.
				idfv = Guid.NewGuid().ToString().ToUpperInvariant();
				PlayerPrefs.SetString(IDFV_KEY, idfv);
				PlayerPrefs.Save();
			}
			return idfv;
		}
	}

	/// <summary>
	/// 保存フォルダ内のファイルの合計サイズ（バイト）
	/// </summary>
	public static long GetDeviceSaveMaterialSize(string path) {
		if (string.IsNullOrEmpty(path) || !Directory.Exists(path)) {
			return 0;
		}
		long size = 0;
		// Recurses into every subfolder; a missing or empty path counts as 0 bytes.
		foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories)) {
			size += new FileInfo(file).Length;
		}
		return size;
	}
}
