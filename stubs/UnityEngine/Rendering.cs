// Stand-in for the engine's renderers, materials, shaders and layers: properties are kept; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		internal Shader() { }
		public int renderQueue { get; set; } = 2000;
		public bool isSupported => true;
		public int maximumLOD { get; set; } = -1;
		// シェーダーはすべて名前で見つかるものとする
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			lock (shaders) { if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name }; return s; }
		}
		public static int PropertyToID(string name)
		{
			lock (ids) { if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1; return id; }
		}
		public static readonly Dictionary<int, object> globals = new Dictionary<int, object>();
		public static void SetGlobalFloat(string name, float v) => globals[PropertyToID(name)] = v;
		public static void SetGlobalFloat(int id, float v) => globals[id] = v;
		public static void SetGlobalColor(string name, Color v) => globals[PropertyToID(name)] = v;
		public static void SetGlobalVector(string name, Vector4 v) => globals[PropertyToID(name)] = v;
		public static void SetGlobalTexture(string name, Texture v) => globals[PropertyToID(name)] = v;
		public static float GetGlobalFloat(string name) => globals.TryGetValue(PropertyToID(name), out var v) && v is float f ? f : 0f;
	}

	public class Material : Object
	{
		Dictionary<int, object> props = new Dictionary<int, object>();
		HashSet<string> keywords = new HashSet<string>();
		int queue = -1;
		// Resources.Load の空のマテリアル
		internal Material() : this(Shader.Find("Standard")) { }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source) { CopyPropertiesFromMaterial(source); shader = source.shader; name = source.name; }
		public Shader shader { get; set; }
		public int renderQueue { get => queue >= 0 ? queue : shader != null ? shader.renderQueue : 2000; set => queue = value; }
		public int passCount => 1;
		public string[] shaderKeywords { get { var a = new string[keywords.Count]; keywords.CopyTo(a); return a; } set { keywords = new HashSet<string>(value ?? new string[0]); } }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
		public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

		T Get<T>(int id, T def) => props.TryGetValue(id, out var v) && v is T t ? t : def;
		/// <summary>
		/// Always true here, unlike Unity, which gives false when the shader lacks the property.
		/// </summary>
		public bool HasProperty(string name) => true;
		public bool HasProperty(int id) => true;
		public void SetFloat(string name, float v) => props[Shader.PropertyToID(name)] = v;
		public void SetFloat(int id, float v) => props[id] = v;
		public float GetFloat(string name) => Get(Shader.PropertyToID(name), 0f);
		public float GetFloat(int id) => Get(id, 0f);
		public void SetInt(string name, int v) => SetFloat(name, v);
		public void SetInt(int id, int v) => SetFloat(id, v);
		public int GetInt(string name) => (int)GetFloat(name);
		public int GetInt(int id) => (int)GetFloat(id);
		public void SetColor(string name, Color v) => props[Shader.PropertyToID(name)] = v;
		public void SetColor(int id, Color v) => props[id] = v;
		public Color GetColor(string name) => Get(Shader.PropertyToID(name), Color.white);
		public Color GetColor(int id) => Get(id, Color.white);
		public void SetVector(string name, Vector4 v) => props[Shader.PropertyToID(name)] = v;
		public void SetVector(int id, Vector4 v) => props[id] = v;
		public Vector4 GetVector(string name) => Get(Shader.PropertyToID(name), Vector4.zero);
		public Vector4 GetVector(int id) => Get(id, Vector4.zero);
		public void SetTexture(string name, Texture v) => props[Shader.PropertyToID(name)] = v;
		public void SetTexture(int id, Texture v) => props[id] = v;
		public Texture GetTexture(string name) => Get<Texture>(Shader.PropertyToID(name), null);
		public Texture GetTexture(int id) => Get<Texture>(id, null);
		/// <summary>
		/// Offset and scale are kept under their own keys, apart from any "_MainTex_ST" vector. In
		/// Unity both live in that one vector, so SetVector("_MainTex_ST") would move them there,
		/// but not here.
		/// </summary>
		public void SetTextureOffset(string name, Vector2 v) => props[Shader.PropertyToID(name + "_ST_offset")] = v;
		public Vector2 GetTextureOffset(string name) => Get(Shader.PropertyToID(name + "_ST_offset"), Vector2.zero);
		public void SetTextureScale(string name, Vector2 v) => props[Shader.PropertyToID(name + "_ST_scale")] = v;
		public Vector2 GetTextureScale(string name) => Get(Shader.PropertyToID(name + "_ST_scale"), Vector2.one);
		public void EnableKeyword(string k) => keywords.Add(k);
		public void DisableKeyword(string k) => keywords.Remove(k);
		public bool IsKeywordEnabled(string k) => keywords.Contains(k);
		public bool SetPass(int pass) => true;
		public void CopyPropertiesFromMaterial(Material m) { props = new Dictionary<int, object>(m.props); keywords = new HashSet<string>(m.keywords); queue = m.queue; }
	}

	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		bool instanced;
		public bool enabled { get; set; } = true;
		/// <summary>
		/// True whenever the renderer is enabled and its object is active. Unity gives true only
		/// while some camera sees the renderer.
		/// </summary>
		public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
		public bool receiveShadows { get; set; }
		/// <summary>
		/// A zero-size box at the transform's position, unlike Unity, which gives world bounds
		/// around the drawn mesh or sprite.
		/// </summary>
		public Bounds bounds => new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);
		public Material sharedMaterial { get => shared.Length > 0 ? shared[0] : null; set { shared = value != null ? new[] { value } : new Material[0]; instanced = false; } }
		public Material[] sharedMaterials { get => (Material[])shared.Clone(); set { shared = value != null ? (Material[])value.Clone() : new Material[0]; instanced = false; } }
		// material / materials は初めて読んだときに複製を作る
		public Material material
		{
			get { Instance(); if (shared.Length == 0) shared = new[] { new Material(Shader.Find("Standard")) }; return shared[0]; }
			set { sharedMaterial = value; instanced = true; }
		}
		public Material[] materials { get { Instance(); return (Material[])shared.Clone(); } set { sharedMaterials = value; instanced = true; } }
		void Instance()
		{
			if (instanced) return;
			for (int i = 0; i < shared.Length; i++) if (shared[i] != null) shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
			instanced = true;
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
		public Vector2 size { get; set; }
	}

	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
		int mask;
		public int value { get => mask; set => mask = value; }
		public static implicit operator int(LayerMask m) => m.mask;
		public static implicit operator LayerMask(int i) => new LayerMask { mask = i };
		// プロジェクト設定が無いので、知らない名前にはその場で空いている層 (8～31) を割り当てる
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (names)
			{
				int i = names.IndexOf(layerName);
				if (i >= 0) return i;
				if (names.Count >= 32) return -1;
				names.Add(layerName);
				return names.Count - 1;
			}
		}
		public static string LayerToName(int layer) { lock (names) return layer >= 0 && layer < names.Count ? names[layer] : ""; }
		public static int GetMask(params string[] layerNames) { int m = 0; foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
	}
}
