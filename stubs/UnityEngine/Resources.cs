// Stand-in for the engine's Resources: no asset files exist, so a path gives a blank prefab (built on demand) or a blank asset of the asked type.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, GuessType(path)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		/// <summary>
		/// Any non-empty path yields a cached blank object, unlike Unity, which returns null where
		/// no asset exists.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path)) return null;
			var type = systemTypeInstance == null || systemTypeInstance == typeof(Object) ? GuessType(path) : systemTypeInstance;
			if (type == typeof(Texture)) type = typeof(Texture2D);
			string key = type.FullName + ":" + path;
			if (cache.TryGetValue(key, out var o) && !Object.IsNull(o)) return o;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(GameObject))
			{
				var go = new GameObject(name) { autoBuild = true, isAsset = true };
				EngineHost.AddPrefabComponents(go, name);
				o = go;
			}
			else if (typeof(Component).IsAssignableFrom(type) && EngineHost.CanAutoAdd(type))
				o = new GameObject(name) { autoBuild = true, isAsset = true }.AddComponent(type);
			else
			{
				try { o = (Object)Activator.CreateInstance(type, true); }
				catch (Exception e) { Debug.LogError("Resources.Load: no blank " + type.Name + " for '" + path + "': " + e.Message); return null; }
				o.name = name;
			}
			cache[key] = o;
			return o;
		}

		// An untyped load: prefab folders give prefabs, the rest are images.
		static Type GuessType(string path) { return path.StartsWith("Prefabs/") || path.StartsWith("Font/") ? typeof(GameObject) : typeof(Texture2D); }

		/// <summary>
		/// Always empty here, unlike Unity, which returns every asset in the folder.
		/// </summary>
		public static Object[] LoadAll(string path) { return new Object[0]; }
		public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { isDone = true };
		}
	}
}
