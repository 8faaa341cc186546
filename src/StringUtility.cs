/*
 * Small string helpers: splitting by a separator or into fixed-size pieces, turning a server date
 * into US form, reading and writing URL query strings, and testing for digits with an optional
 * minus. Each helper handles null or empty input itself instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// 文字列の汎用処理
/// </summary>
public class StringUtility {

	/// <summary>
	/// 区切り文字で分割してリストにする（"a.mp3?v=2"を"?"で分けると["a.mp3", "v=2"]）
	/// </summary>
	public static List<string> StringToList(string text, string separator) {
		if (string.IsNullOrEmpty(text)) {
			// Null or empty text gives a list with one empty item rather than an empty list.
			return new List<string>() { string.Empty };
		}
		return new List<string>(text.Split(new string[] { separator }, StringSplitOptions.None));
	}

	/// <summary>
	/// サーバの日時（yyyy-MM-dd HH:mm:ss）を米国式（MM/dd/yyyy HH:mm）にする。読めない値はそのまま返す
	/// </summary>
	public static string GetFormattedAmericanStyleDate(string date) {
		DateTime dateTime;
		// Any date the invariant culture can read is accepted, not only the server form. The
		// output drops the seconds.
		if (string.IsNullOrEmpty(date) || !DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime)) {
			return date;
		}
		return dateTime.ToString("MM/dd/yyyy HH:mm", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// クエリ文字列（先頭の"?"は有っても無くてもよい）を辞書にする。値はURLデコードする
	/// </summary>
	public static Dictionary<string, string> ParseQueryString(string queryString) {
		Dictionary<string, string> dic = new Dictionary<string, string>();
		if (string.IsNullOrEmpty(queryString)) {
			return dic;
		}
		// Only leading question marks are trimmed, and empty pieces from "&&" are skipped. For
		// "a=1&b&a=x+y" the result is {a:"x y", b:""}: a pair without = gets an empty value, and a
		// repeated key keeps its last value.
		foreach (string pair in queryString.TrimStart('?').Split('&')) {
			if (pair.Length == 0) {
				continue;
			}
			int index = pair.IndexOf('=');
			string key = Uri.UnescapeDataString(index < 0 ? pair : pair.Substring(0, index));
			// A plus sign becomes a space only in values; keys keep it.
			string value = index < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(index + 1).Replace('+', ' '));
			dic[key] = value;
		}
		return dic;
	}

	/// <summary>
	/// 辞書を"?"から始まるクエリ文字列にする。値はURLエンコードする
	/// </summary>
	public static string ToQueryString(Dictionary<string, string> param) {
		if (param == null || param.Count == 0) {
			return string.Empty;
		}
		StringBuilder builder = new StringBuilder();
		foreach (KeyValuePair<string, string> pair in param) {
			builder.Append(builder.Length == 0 ? "?" : "&");
			builder.Append(Uri.EscapeDataString(pair.Key));
			builder.Append("=");
			// A null value is written as "k=". EscapeDataString writes a space as %20 rather than
			// +, which ParseQueryString reads back the same way.
			builder.Append(Uri.EscapeDataString(pair.Value ?? string.Empty));
		}
		return builder.ToString();
	}

	/// <summary>
	/// 数字だけでできているかどうか
	/// </summary>
	public static bool IsNumeric(string text) {
		// One leading minus is allowed, so "-12" passes, but "+", spaces and a decimal point fail.
		// No length limit applies, so a passing string may still overflow int.
		return !string.IsNullOrEmpty(text) && Regex.IsMatch(text, @"^-?[0-9]+$");
	}

	/// <summary>
	/// count文字ずつに区切る（最後は残りの文字数）
	/// </summary>
	public static List<string> SubstringAtCount(string text, int count) {
		List<string> list = new List<string>();
		if (string.IsNullOrEmpty(text) || count <= 0) {
			// With empty text or a count of zero or less, the result is one item holding the text,
			// or an empty string for null.
			list.Add(text ?? string.Empty);
			return list;
		}
		// With count 3, "abcdefg" gives "abc", "def", "g". Math.Min keeps the last Substring
		// inside the string.
		for (int i = 0; i < text.Length; i += count) {
			list.Add(text.Substring(i, Math.Min(count, text.Length - i)));
		}
		return list;
	}
}
