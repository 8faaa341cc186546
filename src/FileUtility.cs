/*
 * Manages cache folders under the persistent data path, one folder per CACHE_TYPE name, plus small
 * file and texture helpers. The Check methods prune these folders in different ways. Weekly and
 * my-room folders go by last access time through DeleteOldDirectories and IsDeleteCheck. Daily
 * folders go by their date name. The whole cache is removed when its byte total passes a limit.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using SolteDor;

/// <summary>
/// ファイル・キャッシュディレクトリの汎用処理
/// </summary>
public class FileUtility {

	/// <summary>
	/// キャッシュ種別。値はURLのキャッシュ種別パラメータ（MasterDao.MCacheTypeParamName）で送られる
	/// </summary>
	public enum CACHE_TYPE {
		None = 0,
		Persistent = 1,	// 削除しない
		Weekly = 2,		// 保持日数を過ぎたら削除
		Daily = 3,		// 日付フォルダ（yyyyMMdd）ごとに保存し、日が変われば削除
		MyRoom = 4,		// マイルーム素材
	}

	/// <summary>
	/// キャッシュのルートディレクトリ
	/// </summary>
	private static string CacheRootPath {
		get { return VCPlugin.GetPersistentDataPath() + "/Cache"; }
	}

	/// <summary>
	/// キャッシュ種別のディレクトリ。キャッシュしない種別は空文字
	/// </summary>
	public static string GetCacheDirPath(int type, string subDir) {
		// For example, type 2 with subDir "a" gives the cache root plus "/Weekly/a", because the
		// enum name becomes the folder. Undefined values such as 9, and None, give an empty
		// string, which the delete helpers treat as nothing to do.
		if (!Enum.IsDefined(typeof(CACHE_TYPE), type) || (CACHE_TYPE)type == CACHE_TYPE.None) {
			return string.Empty;
		}
		string path = CacheRootPath + "/" + (CACHE_TYPE)type;
		if (!string.IsNullOrEmpty(subDir)) {
			path += "/" + subDir;
		}
		return path;
	}

	public static bool IsFile(string path) {
		return !string.IsNullOrEmpty(path) && File.Exists(path);
	}

	/// <summary>
	/// 画像ファイルからテクスチャを作る。width/heightが0ならファイルの大きさのまま。読めなければnull
	/// </summary>
	public static Texture2D Texture2DFromFile(string path, int width = 0, int height = 0) {
		if (!IsFile(path)) {
			return null;
		}
		byte[] bytes = File.ReadAllBytes(path);
		// LoadImage resizes the texture to the decoded image, so this starting size is replaced
		// once the file loads.
		Texture2D texture = new Texture2D(width > 0 ? width : 2, height > 0 ? height : 2);
		if (!texture.LoadImage(bytes)) {
			return null;
		}
		return texture;
	}

	public static void DeleteDirectory(string path) {
		if (!string.IsNullOrEmpty(path) && Directory.Exists(path)) {
			Directory.Delete(path, true);
		}
	}

	/// <summary>
	/// キャッシュを全て削除する
	/// </summary>
	public static void AllDeleteDirectory() {
		DeleteDirectory(CacheRootPath);
	}

	/// <summary>
	/// 日付（yyyyMMdd）から保持日数を過ぎていれば削除対象とする
	/// </summary>
	public static bool IsDeleteCheck(string date, int keepDays) {
		DateTime dateTime;
		if (!DateTime.TryParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime)) {
			return false;
		}
		// With keepDays 7, a date 8 days ago plus 7 is yesterday, which is before today, so it is
		// deleted. A date exactly 7 days ago lands on today and is kept. Unparsable text never
		// counts as due.
		return dateTime.AddDays(keepDays) < DateTime.Today;
	}

	/// <summary>
	/// 週単位キャッシュのうち、最後に使ってから保持日数を過ぎたディレクトリを削除する
	/// </summary>
	public static void CheckWeeklyDirectory(int keepDays) {
		DeleteOldDirectories(GetCacheDirPath((int)CACHE_TYPE.Weekly, string.Empty), keepDays, null);
	}

	/// <summary>
	/// 日毎キャッシュのうち、今日以外の日付フォルダを削除する
	/// </summary>
	public static void CheckDailyDirectory() {
		string path = GetCacheDirPath((int)CACHE_TYPE.Daily, string.Empty);
		if (!Directory.Exists(path)) {
			return;
		}
		// Same yyyyMMdd form as the folder names; every other folder, dated or not, is deleted.
		string today = DateTime.Now.ToString("yyyyMMdd");
		foreach (string dir in Directory.GetDirectories(path)) {
			if (Path.GetFileName(dir) != today) {
				DeleteDirectory(dir);
			}
		}
	}

	/// <summary>
	/// キャッシュの合計が上限（MB）を超えたらキャッシュを削除する
	/// </summary>
	public static void CheckSizeDirectory(long limitMegaByte) {
		if (limitMegaByte <= 0) {
			return;
		}
		// The limit is in megabytes, for example 100 becomes 104,857,600 bytes.
		if (DeviceInfo.GetDeviceSaveMaterialSize(CacheRootPath) > limitMegaByte * 1024 * 1024) {
			AllDeleteDirectory();
		}
	}

	/// <summary>
	/// マイルーム素材のうち、表示中のキャラ（domainName/charaId）以外で保持日数を過ぎたものを削除する
	/// </summary>
	public static void CheckMyroomDirectory(int keepDays, string domainName, int charaId) {
		string root = GetCacheDirPath((int)CACHE_TYPE.MyRoom, string.Empty);
		// This full path is matched as a prefix in DeleteOldDirectories, so neither it nor its
		// domain folder is deleted. Both the domain folders and the folders inside them are
		// checked.
		string current = Path.GetFullPath(root + "/" + domainName + "/" + charaId);
		DeleteOldDirectories(root, keepDays, current);
		if (Directory.Exists(root)) {
			foreach (string dir in Directory.GetDirectories(root)) {
				DeleteOldDirectories(dir, keepDays, current);
			}
		}
	}

	private static void DeleteOldDirectories(string path, int keepDays, string keepPath) {
		if (string.IsNullOrEmpty(path) || !Directory.Exists(path)) {
			return;
		}
		foreach (string dir in Directory.GetDirectories(path)) {
			if (keepPath != null && keepPath.StartsWith(Path.GetFullPath(dir))) {
				continue;
			}
			if (IsDeleteCheck(Directory.GetLastAccessTime(dir).ToString("yyyyMMdd"), keepDays)) {
				DeleteDirectory(dir);
			}
		}
	}
}
