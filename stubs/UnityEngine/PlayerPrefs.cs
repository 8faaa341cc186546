// Stand-in for the engine's PlayerPrefs: kept in a JSON file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}
		static Store store;
		static readonly object gate = new object();
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static Store S
		{
			get
			{
				if (store == null)
				{
					try { store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : null; }
					catch (Exception e) { Debug.LogWarning("PlayerPrefs: unreadable file: " + e.Message); }
					if (store == null) store = new Store();
				}
				return store;
			}
		}

		static void Remove(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }

		/// <summary>
		/// Each setter and DeleteKey writes the file at once. Unity keeps changes in memory until
		/// Save is called or the application quits.
		/// </summary>
		public static void SetInt(string key, int value) { lock (gate) { Remove(key); S.ints[key] = value; Save(); } }
		public static void SetFloat(string key, float value) { lock (gate) { Remove(key); S.floats[key] = value; Save(); } }
		public static void SetString(string key, string value) { lock (gate) { Remove(key); S.strings[key] = value ?? ""; Save(); } }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { lock (gate) return S.ints.TryGetValue(key, out var v) ? v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { lock (gate) return S.floats.TryGetValue(key, out var v) ? v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { lock (gate) return S.strings.TryGetValue(key, out var v) ? v : defaultValue; }
		public static bool HasKey(string key) { lock (gate) return S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key); }
		public static void DeleteKey(string key) { lock (gate) { Remove(key); Save(); } }
		public static void DeleteAll() { lock (gate) { store = new Store(); Save(); } }
		public static void Save()
		{
			lock (gate)
			{
				var tmp = FilePath + ".tmp";
				File.WriteAllText(tmp, JsonSerializer.Serialize(S));
				File.Move(tmp, FilePath, true);
			}
		}
	}
}
