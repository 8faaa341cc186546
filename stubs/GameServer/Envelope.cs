// Stand-in for the game server's side of the client's API envelope: the AES `param` field in, result/data/error out.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class Envelope
	{
		/// <summary>The client's default key (SolteDor.Core.Crypt), used before a user has its own key.</summary>
		static readonly byte[] DefaultKey = Encoding.UTF8.GetBytes("sD7kQ2vN9xLp4RtY8bWm3cFh6JzG1eUa");
		static readonly byte[] ServerSecret = Encoding.UTF8.GetBytes("game-server-stand-in");
		const int IvLength = 16;

		/// <summary>The secret_key handed to a user at registration: derived from the uid, so it holds across restarts.</summary>
		public static string UserKey(string uid)
		{
			return Convert.ToHexString(HMACSHA256.HashData(ServerSecret, Encoding.UTF8.GetBytes(uid))).Substring(0, 32).ToLowerInvariant();
		}

		/// <summary>param = 16 IV characters + Base64 AES-CBC text of the JSON parameters. Null when no key opens it.</summary>
		public static Dictionary<string, string> Open(string param, string uid)
		{
			if (param == null || param.Length <= IvLength) return null;
			byte[] iv = Encoding.UTF8.GetBytes(param.Substring(0, IvLength));
			byte[] cipher;
			try {
				cipher = Convert.FromBase64String(param.Substring(IvLength));
			} catch (FormatException) {
				return null;
			}
			var keys = new List<byte[]>();
			if (!string.IsNullOrEmpty(uid)) keys.Add(Encoding.UTF8.GetBytes(UserKey(uid)));
			keys.Add(DefaultKey);
			foreach (var key in keys) {
				try {
					using (var aes = Aes.Create()) {
						aes.Key = key;
						string json = Encoding.UTF8.GetString(aes.DecryptCbc(cipher, iv, PaddingMode.PKCS7));
						var map = new Dictionary<string, string>();
						foreach (var p in JsonNode.Parse(json).AsObject()) map[p.Key] = Text(p.Value);
						return map;
					}
				} catch (CryptographicException) {
				} catch (JsonException) {
				}
			}
			return null;
		}

		/// <summary>A string value as it stands, anything else as its JSON text.</summary>
		public static string Text(JsonNode node)
		{
			if (node == null) return string.Empty;
			if (node is JsonValue v && v.TryGetValue(out string s)) return s;
			return node.ToJsonString(Relaxed);
		}

		static readonly JsonSerializerOptions Relaxed = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static byte[] Ok(JsonNode data)
		{
			var reply = new JsonObject { ["result"] = true, ["data"] = data, ["error"] = null };
			return Encoding.UTF8.GetBytes(reply.ToJsonString());
		}

		public static byte[] Error(int code, string message)
		{
			var reply = new JsonObject {
				["result"] = false,
				["error"] = new JsonObject { ["error_status"] = code, ["error_message"] = message },
			};
			return Encoding.UTF8.GetBytes(reply.ToJsonString());
		}
	}
}
