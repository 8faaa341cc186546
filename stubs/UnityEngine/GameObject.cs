// Stand-in for the engine's GameObject: components, activation, messages, Find (scene objects may be built on demand).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal Transform tr;
		internal readonly List<Component> comps = new List<Component>();
		internal bool activeFlag = true;
		internal bool autoBuild;      // built on demand: fields filled, Find builds children, GetComponent adds
		internal int autoDepth;       // nesting of auto-filled fields
		internal bool floating;       // made for a field; a Find(path) of its name may still move it
		internal List<string> absent; // names of children its prefab does not hold: Find builds none of them
		internal bool isAsset;        // a Resources prefab template: never awake, never found
		internal bool instantiated;   // the root of a copy made by Instantiate: its Finds adopt no field child from outside it
		internal bool dontDestroy;
		string goTag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			tr = new Transform();
			tr.go = this;
			comps.Add(tr);
			EngineHost.Register(this);
			if (components != null) foreach (var t in components) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return tr; } }
		/// <summary>
		/// Any string is stored as the tag here, where Unity reports an error for a tag not defined
		/// in its tag list. CompareTag and FindGameObjectWithTag below likewise just compare
		/// strings, while Unity's FindGameObjectWithTag throws for an undefined tag.
		/// </summary>
		public string tag { get { return goTag; } set { goTag = value; } }
		/// <summary>
		/// Any int is kept here, where Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool CompareTag(string t) { return goTag == t; }
		public bool activeSelf { get { return activeFlag; } }
		public bool activeInHierarchy
		{
			get
			{
				for (var t = tr; t != null; t = t.parentTr)
				{
					if (!t.go.activeFlag || t.go.destroyed) return false;
					if (t.parentTr == null && t.go.isAsset) return false;
				}
				return true;
			}
		}
		internal bool IsAssetPart { get { return tr.root.go.isAsset; } }

		public void SetActive(bool value)
		{
			if (activeFlag == value) return;
			bool was = activeInHierarchy;
			activeFlag = value;
			if (was != activeInHierarchy) EngineHost.ActivationChanged(this, !was);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == null || type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("AddComponent: '" + type + "' is not a component type that can be added");
				return null;
			}
			if (type == typeof(Transform)) return tr;
			foreach (var req in EngineHost.RequiredComponents(type))
				if (GetComponent(req) == null) AddComponent(req);
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (Exception e) { EngineHost.LogException(e); return null; }
			c.go = this;
			comps.Add(c);
			if (autoBuild) EngineHost.AutoFill(c);
			if (activeInHierarchy) EngineHost.Wake(c);
			return c;
		}

		static bool Matches(Component c, Type t) { return !c.destroyed && t.IsInstanceOfType(c); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (var c in comps) if (Matches(c, type)) return c;
			// Unity's GetComponent never adds anything and gives null when no component matches.
			// Here, an object built on demand instead adds the missing component when the host
			// allows that type.
			if (autoBuild && EngineHost.CanAutoAdd(type)) return AddComponent(type);
			return null;
		}
		public T[] GetComponents<T>() { return comps.Where(c => Matches(c, typeof(T))).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return comps.Where(c => Matches(c, type)).ToArray(); }

		internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var child in tr.children.ToArray())
				foreach (var g in child.go.SelfAndDescendants(includeInactive)) yield return g;
		}
		IEnumerable<Component> InChildren(Type t, bool includeInactive)
		{
			return SelfAndDescendants(includeInactive).SelectMany(g => g.comps.ToArray()).Where(c => Matches(c, t));
		}
		IEnumerable<Component> InParents(Type t, bool includeInactive)
		{
			for (var p = tr; p != null; p = p.parentTr)
				if (includeInactive || p.go.activeInHierarchy)
					foreach (var c in p.go.comps.ToArray()) if (Matches(c, t)) yield return c;
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive) { return InChildren(type, includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return InChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type) { return InChildren(type, false).ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return InChildren(type, includeInactive).ToArray(); }
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type) { return InParents(type, false).FirstOrDefault(); }
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return InParents(typeof(T), includeInactive).Cast<T>().ToArray(); }

		// ---- messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!EngineHost.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- find ----
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			// a child built on demand carries its field's name (progressBar), which the scene object's name (ProgressBar) may differ from in case
			if (slash < 0) return EngineHost.LiveObjects().FirstOrDefault(g => g.name == path && g.activeInHierarchy)
				?? EngineHost.LiveObjects().FirstOrDefault(g => g.autoBuild && g.activeInHierarchy && string.Equals(g.name, path, StringComparison.OrdinalIgnoreCase));
			string first = path.Substring(0, slash), rest = path.Substring(slash + 1);
			var starts = EngineHost.LiveObjects().Where(g => g.name == first && g.activeInHierarchy)
				.OrderBy(g => g.tr.parentTr == null ? 0 : 1).ToList();
			foreach (var s in starts)
			{
				var t = s.tr.Find(rest);
				if (t != null && t.go.activeInHierarchy) return t.go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return EngineHost.LiveObjects().FirstOrDefault(g => g.goTag == tag && g.activeInHierarchy); }
	}
}
