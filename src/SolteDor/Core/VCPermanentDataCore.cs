/*
 * Stores string values encrypted in PlayerPrefs, with a static cache of decrypted values in front.
 * Setters skip values equal to the current one, then encrypt with Crypt using the UTF-8 bytes of
 * IV, write to PlayerPrefs and update the cache. Getters return the cached value first; otherwise
 * they decrypt from PlayerPrefs and cache the result. New string keys are also added to a JSON
 * list kept under CONTENT_MANAGED_KEY, which Delete and DeleteAll use to find them. Enum keys are
 * not added to that list, and DeleteAll removes them by walking the enum.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MiniJSON;
using UnityEngine;

namespace SolteDor.Core
{

	/// <summary>
	/// 永続データを管理するクラス
	/// </summary>
	public class VCPermanentDataCore
	{
		/// <summary>
		/// Holds plaintext values keyed by the same name used in PlayerPrefs. It is process-wide
		/// and lives until DeleteAll replaces it.
		/// </summary>
		private static Dictionary<string, string>	cacheDic = new Dictionary<string, string>();

		private const string CONTENT_MANAGED_KEY	= "VCPDCMK";
		private static List<string> keyList = new List<string>();
		/// <summary>
		/// SetIV changes only later encrypt and decrypt calls. Values already in the cache are
		/// returned as they are.
		/// </summary>
		private static string IV = "YOUR_AES_IV_HERE";

		public static void SetIV(string iv)
		{
			IV = iv;
		}

		/// <summary>
		/// VCPermanentDataにenumを登録.
		/// </summary>
		public static void SetData(VCPermanentData.KEY key, string value)
		{
			//同値の上書きをスルーする
			if(GetData(key) == value)
			{
				return;
			}

			// The equality check above reads through GetData, so it may decrypt and cache the
			// stored value first. A missing key compares as an empty string, so setting an empty
			// value on a missing key writes nothing.
			var keyStr = key.ToString();
			var encryptVal = Crypt.EncryptAESBase64(value, Encoding.UTF8.GetBytes(IV));

			PlayerPrefs.SetString(keyStr + "", encryptVal);

			cacheDic[keyStr] = value;
		}

		/// <summary>
		///  VCPermanentDataにkeyを登録.
		/// </summary>
		public static void SetData(string keyStr, string value)
		{
			// Null values are refused with a log and never stored, so lookups can rely on an empty
			// string meaning absent.
			if(value == null)
			{
				Debug.LogError("VCPermanentDataにnullは登録できません!!!! KEY=" + keyStr);
				return;
			}

			//同値の上書きをスルーする
			if(GetData(keyStr) == value)
			{
				return;
			}

			// Only string keys seen for the first time are added to the managed list. HasKey also
			// looks at the cache, so a key that is already cached is not added twice.
			if(!HasKey(keyStr))
			{
				// キャッシュデータ取得
				var contentText = PlayerPrefs.GetString(CONTENT_MANAGED_KEY, string.Empty);
				IList cacheKeyList = new List<string>();

				// キャッシュデータあり？
				if (0 < contentText.Length)
				{
					// 配列取得
					cacheKeyList = MiniJson.Deserialize(contentText) as IList;
				}

				// key配列追加
				cacheKeyList.Add(keyStr);

				// Json化
				var setContentText = MiniJSON.Json.Serialize(cacheKeyList);

				// キャッシュデータに登録
				PlayerPrefs.SetString(CONTENT_MANAGED_KEY, setContentText);
			}

			var encryptVal = Crypt.EncryptAESBase64(value, Encoding.UTF8.GetBytes(IV));

			PlayerPrefs.SetString(keyStr + "", encryptVal);

			cacheDic[keyStr] = value;
		}

		public static string GetData(VCPermanentData.KEY key)
		{
			var keyStr = key.ToString();

			// After the first read, a value comes from the cache, so PlayerPrefs is decrypted at
			// most once per key until the cache is reset.
			if(cacheDic.ContainsKey(keyStr))
			{
				return cacheDic[keyStr];
			}

			if(HasKey(key))
			{
				cacheDic[keyStr] = Crypt.DecryptBase64AES(PlayerPrefs.GetString(keyStr + ""), Encoding.UTF8.GetBytes(IV));
				return cacheDic[keyStr];
			}
			// A missing key gives an empty string, never null.
			return string.Empty;
		}

		public static string GetData(string keyStr)
		{
			if(cacheDic.ContainsKey(keyStr))
			{
				return cacheDic[keyStr];
			}
			
			if(HasKey(keyStr))
			{
				cacheDic[keyStr] = Crypt.DecryptBase64AES(PlayerPrefs.GetString(keyStr + ""), Encoding.UTF8.GetBytes(IV));
				return cacheDic[keyStr];
			}
			return string.Empty;
		}

		public static bool HasKey(VCPermanentData.KEY key)
		{
			var keyStr = key.ToString();

			if(cacheDic.ContainsKey(keyStr))
			{
				return true;
			}

			return PlayerPrefs.HasKey(keyStr + "");
		}

		public static bool HasKey(string keyStr)
		{
			if(cacheDic.ContainsKey(keyStr))
			{
				return true;
			}
			
			return PlayerPrefs.HasKey(keyStr + "");
		}

		/// <summary>
		/// True only when the key exists and its decrypted value is not empty.
		/// </summary>
		public static bool HasKeyAndNullOrEmptyCheck(VCPermanentData.KEY key)
		{
			if(HasKey(key))
			{
				return !string.IsNullOrEmpty(GetData(key));
			}

			return false;
		}

		public static bool HasKeyAndNullOrEmptyCheck(string keyStr)
		{
			if(HasKey(keyStr))
			{
				return !string.IsNullOrEmpty(GetData(keyStr));
			}
			
			return false;
		}

		public static void Delete(string keyStr)
		{
			// Removes the stored value, the cache entry and the list entry. The list is rewritten
			// only if it held the key.
			PlayerPrefs.DeleteKey(keyStr + "");

			if(cacheDic.ContainsKey(keyStr))
				cacheDic.Remove(keyStr);

			// キャッシュデータ取得
			var contentText = PlayerPrefs.GetString(CONTENT_MANAGED_KEY, string.Empty);

			// キャッシュデータあるか？
			if (0 < contentText.Length)
			{
				// 配列取得
				var keyList = MiniJson.Deserialize(contentText) as IList;

				// Key含まれるか
				if (keyList.Contains(keyStr))
				{
					// 削除
					keyList.Remove(keyStr);

					// Json化
					var	setContentText = MiniJSON.Json.Serialize(keyList);

					// キャッシュデータに登録
					PlayerPrefs.SetString(CONTENT_MANAGED_KEY, setContentText);
				}
			}
		}

		public static void DeleteAll()
		{
			// Enum keys are removed by name first, then every key in the managed list, then the
			// list itself.
			foreach (VCPermanentData.KEY key in System.Enum.GetValues(typeof(VCPermanentData.KEY)))
			{
				var keyStr = key.ToString();
				PlayerPrefs.DeleteKey(keyStr + "");
			}

			// キャッシュデータ取得
			var contentText = PlayerPrefs.GetString(CONTENT_MANAGED_KEY, string.Empty);

			// キャッシュデータあるか？
			if (0 < contentText.Length)
			{
				// 配列取得
				var keyList = MiniJson.Deserialize(contentText) as IList;

				foreach (string key in keyList)
				{
					PlayerPrefs.DeleteKey(key + "");
				}

				PlayerPrefs.DeleteKey(CONTENT_MANAGED_KEY);
			}

			// The cache is replaced last, so later reads go back to PlayerPrefs and find nothing.
			cacheDic = new Dictionary<string, string>();
		}
	}
}
