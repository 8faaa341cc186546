/*
 * Stores ordered lists of integer ids as comma-separated text under a caller-given VCPermanentData
 * key. Set moves an id to the end, Remove drops it, Get parses the list and IsCheckData tests
 * membership through Get. Any exception while reading or writing deletes the whole key, so
 * malformed text resets that list to empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class PrefsCustomData {
	/// <summary>
	/// PrefsCustomData never reads this cap itself; ReccomendData.Set uses it, and Set here caps
	/// only through its saveMaxcount argument.
	/// </summary>
	public const int ReccomendDisplayCount = 25;

	/// <summary>
	/// PRefs情報取得
	/// </summary>
	public static List<int> Get(string prefskey) {
		List<int> list = new List<int>();
		try {
			var data = VCPermanentData.GetData(prefskey);
			if(data == string.Empty) return list;

			string[] split = data.Split(',');
			foreach(string s in split) {
				// A piece that isn't a number throws, so the catch erases the key and the ids
				// parsed before it are still returned.
				list.Add(int.Parse(s));
			}
		} catch(System.Exception) {
			VCPermanentData.Delete(prefskey);
		}

		return list;
	}

	/// <summary>
	/// PRefs情報をセットする
	/// </summary>
	public static void Set(string key, int id, int saveMaxcount = 0) {		
		try {
			var data = VCPermanentData.GetData(key);
			if(data == string.Empty) {
				VCPermanentData.SetData(key, id.ToString());
			} else {
				string[] split = data.Split(',');
				IList<string> list = new List<string>(split);
				
				// 重複していたら消す
				if(list.Contains(id.ToString())) {
					list.Remove(id.ToString());
				}
				
				// 制限を超えていたら古い順から消す
				if(saveMaxcount != 0 && list.Count >= saveMaxcount) {
					list.RemoveAt(0);
				}
				
				list.Add(id.ToString());
				SavePrefsCsvFormat(key, list);
			}
		} catch(System.Exception) {
			VCPermanentData.Delete(key);
		}
	}

	/// <summary>
	/// PRefs情報を削除する
	/// </summary>
	public static void Remove(string key, int id) {
		try {
			var data = VCPermanentData.GetData(key);
			if(data == string.Empty) return;
			
			string[] split = data.Split(',');
			IList<string> list = new List<string>(split);

			if(list.Contains(id.ToString())) {
				list.Remove(id.ToString());
				SavePrefsCsvFormat(key, list);
			}
		} catch(System.Exception) {
			VCPermanentData.Delete(key);
		}
	}

	public static bool IsCheckData(string prefskey, int id) {
		List<int> list = new List<int>();
		
		// Get deletes a malformed key as a side effect, so this check then returns false.
		list = PrefsCustomData.Get(prefskey);
		foreach(int i in list) {
			if(i == id) return true;
		}
		
		return false;
	}

	private static void SavePrefsCsvFormat(string key, IList<string> list) {
		string csvText = string.Empty;
		string spacer = string.Empty;
		foreach(string text in list) {
			// The comma is added only once text exists, so ["3","8"] becomes "3,8" and an empty
			// list stores an empty string.
			spacer = csvText == string.Empty ? string.Empty : ",";
			csvText = csvText + spacer + text;
		}
		VCPermanentData.SetData(key, csvText);
	}
}
