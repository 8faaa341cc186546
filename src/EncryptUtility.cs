/*
 * Converts text to Base64 of its UTF-8 bytes and back; a null input is treated as an empty string
 * in both directions.
 */
using System;
using System.Text;

/// <summary>
/// 保存データやWebViewのパラメータを符号化する（UTF-8のBase64）
/// </summary>
public class EncryptUtility {

	public static string Encode(string text) {
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
	}

	/// <summary>
	/// 符号化されていない文字列はFormatExceptionになる
	/// </summary>
	public static string Decode(string text) {
		return Encoding.UTF8.GetString(Convert.FromBase64String(text ?? string.Empty));
	}
}
