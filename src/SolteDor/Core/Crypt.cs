/*
 * Encrypts and decrypts text with AES in CBC mode and PKCS7 padding, passing the ciphertext as
 * Base64. It uses either a given key or the built-in default key. Callers make a random
 * 16-character IV with IV and must pass the same IV bytes to decrypt, so the IV string has to
 * travel with the ciphertext.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace SolteDor.Core
{
	/// <summary>
	/// API通信(param)と永続データのAES暗号. AES-CBC / PKCS7 / Base64.
	/// </summary>
	public static class Crypt
	{
		/// <summary>
		/// AES_KEY未登録時に使う既定キー(32byte = AES-256).
		/// </summary>
		private static readonly byte[] DEFAULT_KEY = Encoding.UTF8.GetBytes("sD7kQ2vN9xLp4RtY8bWm3cFh6JzG1eUa");

		private const string IV_CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
		public const int IV_LENGTH = 16;

		/// <summary>
		/// 16文字のランダムIVを作り、文字列をivに、UTF-8のバイト列を戻り値で返す.
		/// </summary>
		public static byte[] IV(out string iv)
		{
			var chars = new char[IV_LENGTH];
			for (int i = 0; i < IV_LENGTH; i++)
			{
				// Each character is drawn uniformly from the 62 letters and digits, so the IV is
				// printable and its UTF-8 form is exactly 16 bytes, the AES block size.
				chars[i] = IV_CHARS[RandomNumberGenerator.GetInt32(IV_CHARS.Length)];
			}
			iv = new string(chars);
			return Encoding.UTF8.GetBytes(iv);
		}

		public static string EncryptAESBase64(string text, byte[] iv)
		{
			return EncryptAESBase64(text, iv, DEFAULT_KEY);
		}

		public static string EncryptAESBase64(string text, byte[] iv, byte[] key)
		{
			using (var aes = Aes.Create())
			{
				// The key length picks the AES size (16, 24 or 32 bytes), and any other length
				// throws.
				aes.Key = key;
				var plain = Encoding.UTF8.GetBytes(text);
				return Convert.ToBase64String(aes.EncryptCbc(plain, iv, PaddingMode.PKCS7));
			}
		}

		public static string DecryptBase64AES(string base64, byte[] iv)
		{
			return DecryptBase64AES(base64, iv, DEFAULT_KEY);
		}

		public static string DecryptBase64AES(string base64, byte[] iv, byte[] key)
		{
			using (var aes = Aes.Create())
			{
				aes.Key = key;
				// Input that is not Base64 throws FormatException here. A wrong key or IV makes
				// DecryptCbc throw CryptographicException when the padding does not check.
				var cipher = Convert.FromBase64String(base64);
				return Encoding.UTF8.GetString(aes.DecryptCbc(cipher, iv, PaddingMode.PKCS7));
			}
		}
	}
}
