// Stand-in for the MiniJSON script (MiniJSON.Json, and the MiniJson / Facebook.MiniJSON names callers also use): hands on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	/// <summary>
	/// JSON text to and from Dictionary&lt;string, object&gt;, List&lt;object&gt;, long, double, string, bool and null.
	/// </summary>
	public static class Json
	{
		static readonly JsonDocumentOptions readOptions = new JsonDocumentOptions {
			AllowTrailingCommas = true,
			CommentHandling = JsonCommentHandling.Skip,
			MaxDepth = 256,
		};

		static readonly JsonWriterOptions writeOptions = new JsonWriterOptions {
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
			SkipValidation = true,
		};

		/// <summary>Parses json; null when json is null or not valid JSON.</summary>
		public static object Deserialize(string json)
		{
			if (json == null) {
				return null;
			}
			try {
				using (var doc = JsonDocument.Parse(json, readOptions)) {
					return ToObject(doc.RootElement);
				}
			} catch (JsonException) {
				return null;
			}
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				var dic = new Dictionary<string, object>();
				foreach (var p in e.EnumerateObject()) {
					dic[p.Name] = ToObject(p.Value);
				}
				return dic;
			case JsonValueKind.Array:
				var list = new List<object>();
				foreach (var item in e.EnumerateArray()) {
					list.Add(ToObject(item));
				}
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				long l;
				if (e.TryGetInt64(out l)) {
					return l;
				}
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		/// <summary>Writes obj as JSON: dictionaries as objects, lists as arrays, numbers, strings, bools, null; anything else as its string.</summary>
		public static string Serialize(object obj)
		{
			using (var stream = new MemoryStream()) {
				using (var writer = new Utf8JsonWriter(stream, writeOptions)) {
					Write(writer, obj);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static void Write(Utf8JsonWriter w, object value)
		{
			switch (value) {
			case null:
				w.WriteNullValue();
				break;
			case string s:
				w.WriteStringValue(s);
				break;
			case bool b:
				w.WriteBooleanValue(b);
				break;
			case char c:
				w.WriteStringValue(c.ToString());
				break;
			case IDictionary dic:
				w.WriteStartObject();
				foreach (DictionaryEntry kv in dic) {
					w.WritePropertyName(Convert.ToString(kv.Key, CultureInfo.InvariantCulture));
					Write(w, kv.Value);
				}
				w.WriteEndObject();
				break;
			case IEnumerable list:
				w.WriteStartArray();
				foreach (var item in list) {
					Write(w, item);
				}
				w.WriteEndArray();
				break;
			case float f:
				w.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture), true);
				break;
			case double d:
				w.WriteRawValue(d.ToString("R", CultureInfo.InvariantCulture), true);
				break;
			case decimal m:
				w.WriteNumberValue(m);
				break;
			case sbyte or byte or short or ushort or int or uint or long:
				w.WriteNumberValue(Convert.ToInt64(value));
				break;
			case ulong ul:
				w.WriteNumberValue(ul);
				break;
			default:
				w.WriteStringValue(Convert.ToString(value, CultureInfo.InvariantCulture));
				break;
			}
		}
	}
}

/// <summary>The same parser under the name most DAOs call.</summary>
public static class MiniJson
{
	public static object Deserialize(string json) { return MiniJSON.Json.Deserialize(json); }
	public static string Serialize(object obj) { return MiniJSON.Json.Serialize(obj); }
}

namespace SolteDor
{
	/// <summary>The same parser as SolteDor.MiniJson.</summary>
	public static class MiniJson
	{
		public static object Deserialize(string json) { return MiniJSON.Json.Deserialize(json); }
		public static string Serialize(object obj) { return MiniJSON.Json.Serialize(obj); }
	}
}

namespace ScriptEngine
{
	/// <summary>The same parser as ScriptEngine.MiniJson.</summary>
	public static class MiniJson
	{
		public static object Deserialize(string json) { return MiniJSON.Json.Deserialize(json); }
		public static string Serialize(object obj) { return MiniJSON.Json.Serialize(obj); }
	}
}

namespace Facebook.MiniJSON
{
	/// <summary>The same parser as the Facebook SDK's copy.</summary>
	public static class Json
	{
		public static object Deserialize(string json) { return global::MiniJSON.Json.Deserialize(json); }
		public static string Serialize(object obj) { return global::MiniJSON.Json.Serialize(obj); }
	}
}
