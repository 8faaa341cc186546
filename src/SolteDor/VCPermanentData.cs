/*
 * Public interface of the persistent store. String keys get CONTENT_DATA_PREFIX in front before
 * reaching VCPermanentDataCore, while enum keys pass through as their names. SetData also saves
 * through PrefsSaveJsonData before the encrypted write, and the array helpers store arrays as
 * comma-joined strings.
 */
using UnityEngine;
using MiniJSON;
using SolteDor.Core;
using System.Text;

namespace SolteDor
{
	/// <summary>
	/// 永続データを管理するクラス
	/// </summary>
	public class VCPermanentData
	{
		public enum KEY
		{
			UID = 0,//ユーザーID
			INSTALL_TOKEN,//インストール時に付与されるUID代替
			PRIVATE_CODE,//4桁暗証コード
			AES_KEY,//AESキー
		}

		/// <summary>
		/// Keeps string keys apart from enum names: the string key "UID" is stored as "VCPDUID",
		/// while KEY.UID is stored as "UID".
		/// </summary>
		private const string CONTENT_DATA_PREFIX	= "VCPD";

		public static void SetIV(string iv)
		{
			VCPermanentDataCore.SetIV(iv);
		}

		public static void SetData(string key, string value)
		{
			PrefsSaveJsonData.Save(key, value, "rsp", true, true);
			VCPermanentDataCore.SetData(CONTENT_DATA_PREFIX+key, value);
		}

		/// <summary>
		/// Array型で値設定.
		/// </summary>
		public static void SetDataArray(string key, string[] array)
		{
			// Joins the items with commas and drops the trailing one, so {"a","b"} is stored as
			// "a,b". An item that contains a comma comes back split into more items.
			var sb = new StringBuilder();
			string sendVal = null;

			foreach (string s in array) 
			{
				sb.Append(s + ",");
			}

			if(null != sb)
			{
				var strValue = sb.ToString();
				sendVal = strValue.Substring(0,strValue.Length-1);

				SetData(key, sendVal);
			}
		}

		public static string GetData(string key)
		{
			return VCPermanentDataCore.GetData(CONTENT_DATA_PREFIX+key);
		}

		/// <summary>
		/// Array型の値取得
		/// </summary>
		public static string[] GetDataArray(string key)
		{
			// Returns null, not an empty array, when the value is missing or empty.
			string resText = GetData(key);
			string[] strArray = null;
			if(resText !=null && resText.Length > 0)
			{
				strArray = resText.Split(new char[] { ',' });
			}
			return strArray;
		}

		public static string GetData(KEY key)
		{
			return VCPermanentDataCore.GetData(key);
		}

		public static bool HasKey(string key)
		{
			return VCPermanentDataCore.HasKey(CONTENT_DATA_PREFIX+key);
		}

		public static bool HasKey(KEY key)
		{
			return VCPermanentDataCore.HasKey(key);
		}

		public static bool HasKeyAndNullOrEmptyCheck(string key)
		{
			return VCPermanentDataCore.HasKeyAndNullOrEmptyCheck(CONTENT_DATA_PREFIX+key);
		}

		public static bool HasKeyAndNullOrEmptyCheck(KEY key)
		{
			return VCPermanentDataCore.HasKeyAndNullOrEmptyCheck(key);
		}

		public static void Delete(string key)
		{
			VCPermanentDataCore.Delete(CONTENT_DATA_PREFIX+key);
		}

		/// <summary>
		/// Also removes string keys saved here, since the core lists them under its managed key.
		/// </summary>
		public static void DeleteAll()
		{
			VCPermanentDataCore.DeleteAll();
		}
	}
}
