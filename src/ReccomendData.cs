/*
 * Keeps a recently used list of ids as comma-separated text under the fixed key RECCOMEND_DATA,
 * using the same parse, move-to-end and cap logic as PrefsCustomData but with the cap always
 * applied. Set places the newest id last and trims from the front, Remove drops one id, and Get
 * parses the stored text. Any exception while reading or writing deletes the key, so a corrupt
 * list resets to empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class ReccomendData {

	/// <summary>
	/// Reccomend情報取得
	/// </summary>
	public static List<int> Get() {
		List<int> list = new List<int>();
		try {
			string data = VCPermanentData.GetData("RECCOMEND_DATA");
			if(data == string.Empty) return list;
			
			string[] split = data.Split(',');
			foreach(string s in split) {
				// A piece that isn't a number throws, and the catch deletes the stored list; the
				// ids already parsed are still returned.
				list.Add(int.Parse(s));
			}
		} catch(System.Exception) {
			VCPermanentData.Delete("RECCOMEND_DATA");
		}
		
		return list;
	}
	
	/// <summary>
	/// Reccomend情報をセットする
	/// </summary>
	public static void Set(int gstoryId) {
		int reccomendDisplayCount = PrefsCustomData.ReccomendDisplayCount;
		try {
			string data = VCPermanentData.GetData("RECCOMEND_DATA");
			if(data == string.Empty) {
				VCPermanentData.SetData("RECCOMEND_DATA", gstoryId.ToString());
			} else {
				string[] split = data.Split(',');
				IList<string> list = new List<string>(split);
				
				// 重複していたら消す
				if(list.Contains(gstoryId.ToString())) {
					list.Remove(gstoryId.ToString());
				}
				
				// 制限を超えていたら古い順から消す
				if(list.Count >= reccomendDisplayCount) {
					list.RemoveAt(0);
				}
				
				list.Add(gstoryId.ToString());
				SavePrefsCsvFormat(list);
			}
		} catch(System.Exception) {
			VCPermanentData.Delete("RECCOMEND_DATA");
		}
	}
	
	/// <summary>
	/// Reccomend情報を削除する
	/// </summary>
	public static void Remove(int gstoryId) {
		try {
			var data = VCPermanentData.GetData("RECCOMEND_DATA");
			if(data == string.Empty) return;
			
			string[] split = data.Split(',');
			IList<string> list = new List<string>(split);
			
			// Nothing is written back when the id is absent.
			if(list.Contains(gstoryId.ToString())) {
				list.Remove(gstoryId.ToString());
				SavePrefsCsvFormat(list);
			}
		} catch(System.Exception) {
			VCPermanentData.Delete("RECCOMEND_DATA");
		}
	}
	
	private static void SavePrefsCsvFormat(IList<string> list) {
		string csvText = string.Empty;
		string spacer = string.Empty;
		foreach(string text in list) {
			// The comma is skipped before the first piece, so ["3","8"] is saved as "3,8".
			spacer = csvText == string.Empty ? string.Empty : ",";
			csvText = csvText + spacer + text;
		}
		VCPermanentData.SetData("RECCOMEND_DATA", csvText);
	}
}
