// Stand-in for the engine's player loop: frames, messages, coroutines, Invoke, destroys, scenes, objects built on demand.
#pragma warning disable SYSLIB0050 // Unity's serialized-field rules read the same flags
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class EngineHost
	{
		public const float FrameTime = 1f / 30f;
		public const int AutoFillDepth = 3;

		public static long FrameCount;
		public static Dictionary<string, Type> SceneControllers = new Dictionary<string, Type>();
		// A prefab carries the game's component of its own name (Prefabs/Popup/PolicyPopup -> PolicyPopup); the Player
		// names here the prefabs whose components are named otherwise, as its scene table does: "A+B+child/path:C", and
		// a part may end in "(field=value,field.sub=value)", values the prefab file held (enums, numbers, strings;
		// "@" the prefab's root, "@a/b" an object of it, "@a|@b" an array of them, "@a/b.Method" in a list of
		// EventDelegates: a call to Method of that object's component). A part "-child/path" is an object the prefab holds
		// hidden ("-" alone: its root); "!child/path" a name the prefab does not hold there (Find builds none until the code places one);
		// "~child/path" another prefab that it referenced (a template out of it).
		public static Dictionary<string, string> PrefabComponents = new Dictionary<string, string>();

		internal static Type PrefabComponent(string prefabName)
		{
			string typeName = PrefabComponents.TryGetValue(prefabName, out var n) ? n.Split('+')[0] : prefabName;
			return GameType(typeName.Split('(')[0]);
		}

		// The prefab's components, each put on its object (children built on demand) with its field values.
		internal static void AddPrefabComponents(GameObject go, string prefabName)
		{
			if (!PrefabComponents.TryGetValue(prefabName, out var spec)) { var t = PrefabComponent(prefabName); if (t != null) go.AddComponent(t); return; }
			Func<string, GameObject> find = path => go.transform.Find(path).gameObject;
			foreach (var part in spec.Split('+'))
			{
				if (HeldApart(go, part, find)) continue;
				// Unity restores a prefab's components and values from its asset, while here each
				// part of the spec rebuilds one. For "Panel/Row:UILabel(text=Hi)", paren is 17 and
				// the last ':' before it is at 9, so the type is "UILabel", the host is
				// Find("Panel/Row"), and SetPath sets text to "Hi". Searching for the colon only
				// up to the paren keeps a ':' inside a value from being taken as the path's end.
				int paren = part.IndexOf('('), colon = part.LastIndexOf(':', paren < 0 ? part.Length - 1 : paren);
				var t = GameType(part.Substring(colon + 1, (paren < 0 ? part.Length : paren) - colon - 1));
				var host = colon < 0 ? go : find(part.Substring(0, colon));
				if (t == null) continue;
				host.autoDepth = 0;   // an object the table names is filled as a prefab's root is
				var c = host.GetComponent(t) ?? host.AddComponent(t);
				if (paren < 0) continue;
				foreach (var set in part.Substring(paren + 1).TrimEnd(')').Split(','))
				{
					int eq = set.IndexOf('=');
					string v = set.Substring(eq + 1);
					if (v.StartsWith("@"))
					{
						// a reference the prefab held: "@" its root, "@a/b" one of its objects
						var f = c.GetType().GetField(set.Substring(0, eq), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
						if (IsList(f.FieldType))
						{
							// the delegates the prefab wired: "@a/b.Method", each a call to that object's component that has Method
							var list = (IList)f.GetValue(c);
							foreach (var d in v.Split('|'))
							{
								int dot = d.LastIndexOf('.');
								var o = dot > 1 ? go.transform.Find(d.Substring(1, dot - 1)).gameObject : go;
								string method = d.Substring(dot + 1);
								var mb = o.comps.OfType<MonoBehaviour>().First(x => x.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null);
								list.Add(Activator.CreateInstance(f.FieldType.GetGenericArguments()[0], mb, method));
							}
							continue;
						}
						if (f.FieldType.IsArray)
						{
							// an array the prefab held: "@a|@b"
							var refs = v.Split('|');
							var et = f.FieldType.GetElementType();
							var arr = Array.CreateInstance(et, refs.Length);
							for (int i = 0; i < refs.Length; i++)
							{
								var o = refs[i].Length > 1 ? go.transform.Find(refs[i].Substring(1)).gameObject : go;
								arr.SetValue(et == typeof(GameObject) ? o : (object)o.GetComponent(et), i);
							}
							f.SetValue(c, arr);
							continue;
						}
						var target = v.Length > 1 ? go.transform.Find(v.Substring(1)).gameObject : go;
						// the child the field was filled with stands nowhere in the prefab: it goes
						var cur = f.GetValue(c);
						var filled = cur as GameObject ?? (cur as Component)?.gameObject;
						if (filled != null && filled.floating && filled != target) Object.DestroyImmediate(filled);
						f.SetValue(c, f.FieldType == typeof(GameObject) ? target : (object)target.GetComponent(f.FieldType));
						continue;
					}
					SetPath(c, set.Substring(0, eq).Split('.'), 0, v);
				}
			}
		}

		// A part "-path" (held hidden), "!path" (a name not held there) or "~path" (a prefab the file referenced: a template
		// out of the scene) of a prefab's or scene's table entry, its objects found by find; false for any other part.
		internal static bool HeldApart(GameObject go, string part, Func<string, GameObject> find)
		{
			if (part.StartsWith("-")) { find(part.Substring(1)).SetActive(false); return true; }
			if (part.StartsWith("~")) { var t = find(part.Substring(1)); t.isAsset = true; t.transform.SetParent(null); return true; }
			if (!part.StartsWith("!")) return false;
			int cut = part.LastIndexOf('/');
			var on = cut < 0 ? go : find(part.Substring(1, cut - 1));
			(on.absent ??= new List<string>()).Add(part.Substring(cut + 1).TrimStart('!'));
			return true;
		}

		internal static object SetPath(object o, string[] names, int i, string value)
		{
			var f = o.GetType().GetField(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			object v = i + 1 < names.Length ? SetPath(f.GetValue(o), names, i + 1, value)
				: f.FieldType.IsEnum ? Enum.Parse(f.FieldType, value, true) : Convert.ChangeType(value, f.FieldType, System.Globalization.CultureInfo.InvariantCulture);
			f.SetValue(o, v);
			return o;
		}

		static readonly Dictionary<string, Type> gameTypes = new Dictionary<string, Type>();
		static Type GameType(string typeName)
		{
			if (gameTypes.TryGetValue(typeName, out var t)) return t;
			// the game's components first, then the toolkit's (a prefab's UIInput wired to its label, ...)
			foreach (var asmName in new[] { "Game", "NGUI" })
			{
				System.Reflection.Assembly asm;
				try { asm = System.Reflection.Assembly.Load(asmName); } catch { continue; }
				t = asm.GetTypes().FirstOrDefault(x => (x.FullName == typeName || x.Name == typeName) && typeof(MonoBehaviour).IsAssignableFrom(x) && CanAutoAdd(x));
				if (t != null) break;
			}
			return gameTypes[typeName] = t;
		}
		public static event Action<string, GameObject> SceneBuilt;
		public static int HttpInFlight;

		static readonly List<GameObject> all = new List<GameObject>();
		static List<Component> awake = new List<Component>();
		static readonly List<Component> pendingStart = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static string pendingScene;
		internal static string activeSceneName = "";
		internal static bool inFrame;
		static GameObject sceneUiRoot, sceneController;

		class InvokeEntry { public MonoBehaviour owner; public string method; public float time; }

		// ---- registry ----
		internal static void Register(GameObject g) { all.Add(g); }
		internal static List<GameObject> LiveObjects() { return all.Where(g => !g.destroyed && !g.IsAssetPart).ToList(); }
		public static IEnumerable<GameObject> Roots() { return LiveObjects().Where(g => g.transform.parent == null); }
		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			foreach (var g in LiveObjects())
			{
				if (!includeInactive && !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) { yield return g; continue; }
				foreach (var c in g.comps.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		// ---- messages ----
		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
		static bool IsEngineBase(Type t) { return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object); }

		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			var key = (type, name, argc);
			if (methodCache.TryGetValue(key, out var found)) return found;
			for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc && !m.ContainsGenericParameters);
				if (found != null) break;
			}
			methodCache[key] = found;
			return found;
		}

		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (Exception e) { LogException(e); return null; }
		}

		// Runs a message (Awake, Start, OnEnable...) if the component has it; an IEnumerator result starts as a coroutine.
		internal static void CallMessage(Component c, string name)
		{
			if (c is Transform || c.destroyed) return;
			var m = FindMethod(c.GetType(), name, 0);
			if (m == null) return;
			var r = Call(c, m, null);
			if (r is IEnumerator e && c is MonoBehaviour mb && !c.destroyed) StartCoroutine(mb, e, name);
		}

		internal static bool Send(GameObject g, string name, object value)
		{
			bool any = false;
			foreach (var c in g.comps.ToArray())
			{
				if (c is Transform || c.destroyed) continue;
				MethodInfo m = value != null ? (FindMethod(c.GetType(), name, 1) ?? FindMethod(c.GetType(), name, 0)) : (FindMethod(c.GetType(), name, 0) ?? FindMethod(c.GetType(), name, 1));
				if (m == null) continue;
				any = true;
				var ps = m.GetParameters();
				object[] args = null;
				if (ps.Length == 1) args = new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
				var r = Call(c, m, args);
				if (r is IEnumerator e && c is MonoBehaviour mb && !c.destroyed) StartCoroutine(mb, e, name);
			}
			return any;
		}

		// An exception that a frame method throws again and again is printed 3 times, then at each power of ten.
		static readonly Dictionary<string, int> seenExceptions = new Dictionary<string, int>();
		/// <summary>
		/// Unlike Unity, which logs every exception a message throws, repeats with the same type,
		/// message and stack are throttled. Counts 1 to 3 are logged in full, then only counts 10,
		/// 100, 1000 and so on print a count line. For n = 20, Log10 gives 1 and 10^1 = 10, not 20,
		/// so nothing prints. Reflection wraps the thrown exception in TargetInvocationException,
		/// so it is unwrapped first to key and log the one the method threw.
		/// </summary>
		public static void LogException(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			string key = e.GetType().FullName + e.Message + e.StackTrace;
			int n;
			lock (seenExceptions) { seenExceptions.TryGetValue(key, out n); seenExceptions[key] = ++n; }
			if (n <= 3) Debug.LogException(e);
			else if (n % 10 == 0 && (int)Math.Pow(10, (int)Math.Log10(n)) == n) Debug.LogError("(the exception above happened " + n + " times)");
		}

		// ---- life cycle ----
		internal static void Wake(Component c)
		{
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			awake.Add(c);
			CallMessage(c, "Awake");
			if (c.destroyed) return;
			pendingStart.Add(c);
			if (c.go.activeInHierarchy && c is Behaviour b && b.enabledFlag) CallMessage(c, "OnEnable");
		}

		internal static void ActivationChanged(GameObject g, bool nowActive)
		{
			if (nowActive)
			{
				if (!g.activeInHierarchy) return;
				foreach (var c in g.comps.ToArray())
				{
					if (c.destroyed || !g.activeInHierarchy) continue;
					if (!c.awoken) Wake(c);
					else if (c is Behaviour b && b.enabledFlag) CallMessage(c, "OnEnable");
				}
				foreach (var ch in g.tr.children.ToArray()) if (ch.go.activeFlag) ActivationChanged(ch.go, true);
			}
			else
			{
				foreach (var c in g.comps.ToArray())
				{
					if (c.destroyed || !c.awoken) continue;
					if (c is Behaviour b && b.enabledFlag) CallMessage(c, "OnDisable");
					if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
				}
				foreach (var ch in g.tr.children.ToArray()) if (ch.go.activeFlag) ActivationChanged(ch.go, false);
			}
		}

		// ---- objects built on demand ----
		static readonly HashSet<string> standInAssemblies = new HashSet<string> { "UnityEngine", "NGUI", "Plugins" };
		static bool IsStandIn(Type t) { return standInAssemblies.Contains(t.Assembly.GetName().Name); }

		internal static bool CanAutoAdd(Type t)
		{
			return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters
				&& t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);
		}

		static bool HasAttribute(MemberInfo m, string name)
		{
			return m.GetCustomAttributes(true).Any(a => a.GetType().Name == name || a.GetType().Name == name + "Attribute");
		}

		// Fields the engine would keep in a scene file: public or [SerializeField], not static/readonly/[NonSerialized].
		static IEnumerable<FieldInfo> SerializedFields(Type type, bool standInsToo)
		{
			for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
			{
				bool standIn = IsStandIn(t);
				if (standIn && !standInsToo) continue;
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (standIn || f.IsPublic || HasAttribute(f, "SerializeField")) yield return f;
				}
			}
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		/// <summary>
		/// Unity leaves an unassigned reference field null. Here each null GameObject, Transform or
		/// addable component field of the game's own types is instead filled with a child of the
		/// owner named after the field. A [Serializable] game struct gets the same treatment under
		/// a holder child, and null strings, one-dimensional arrays and lists get empty values.
		/// Each built child sits one depth below its owner, so filling stops at objects of depth
		/// AutoFillDepth (3) or more: a depth-0 root yields depths 1, 2 and 3 at most.
		/// </summary>
		internal static void AutoFill(Component c)
		{
			var g = c.go;
			if (g.autoDepth >= AutoFillDepth || c is Transform) return;
			foreach (var f in SerializedFields(c.GetType(), false))
			{
				var ft = f.FieldType;
				object cur;
				try { cur = f.GetValue(c); } catch { continue; }
				if (typeof(Object).IsAssignableFrom(ft))
				{
					if (cur is Object o && !Object.IsNull(o)) continue;
					if (ft == typeof(GameObject)) f.SetValue(c, ChildFor(g, f.Name));
					else if (ft == typeof(Transform)) f.SetValue(c, ChildFor(g, f.Name).transform);
					else if (CanAutoAdd(ft)) { var comp = ChildFor(g, f.Name).GetComponent(ft); if (!c.destroyed) f.SetValue(c, comp); }
				}
				else if (IsOwnSerializable(ft))
				{
					// a [Serializable] struct/class of the game's: its object fields are children of a child named after the field
					var holder = ChildFor(g, f.Name);
					holder.autoDepth = g.autoDepth;
					object v = cur ?? Activator.CreateInstance(ft);
					foreach (var sf in SerializedFields(ft, false))
					{
						var st = sf.FieldType;
						if (sf.GetValue(v) is Object so && !Object.IsNull(so)) continue;
						if (st == typeof(GameObject)) sf.SetValue(v, ChildFor(holder, sf.Name));
						else if (st == typeof(Transform)) sf.SetValue(v, ChildFor(holder, sf.Name).transform);
						else if (typeof(Component).IsAssignableFrom(st) && CanAutoAdd(st)) sf.SetValue(v, ChildFor(holder, sf.Name).GetComponent(st));
					}
					f.SetValue(c, v);
				}
				else if (cur == null)
				{
					if (ft == typeof(string)) f.SetValue(c, "");
					else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (IsList(ft)) f.SetValue(c, Activator.CreateInstance(ft));
				}
			}
		}

		/// <summary>
		/// An undestroyed child of the owner with that name is reused. Otherwise one is built and
		/// marked floating, since Unity would hold it wherever the scene file put it; AdoptFloating
		/// later moves it under the object a Find names, and AddPrefabComponents destroys a
		/// floating child that a prefab reference replaces.
		/// </summary>
		static GameObject ChildFor(GameObject g, string name)
		{
			foreach (var ch in g.tr.children) if (!ch.go.destroyed && ch.go.name == name) return ch.go;
			var made = BuildChild(g, name, g.autoDepth + 1);
			made.floating = true;
			return made;
		}

		// A field's child stands where the scene file had it, which only a later Find(path) tells: Find adopts a
		// field child of that name from the same root (or, under the scene's UIRoot, from its "Controller").
		internal static GameObject AdoptFloating(GameObject parent, string name)
		{
			var root = parent.tr.root.go;
			var places = ReferenceEquals(root, sceneUiRoot) && !Object.IsNull(sceneController) ? new[] { root, sceneController } : new[] { root };
			foreach (var place in places)
				foreach (var g in place.SelfAndDescendants(true))
				{
					// A candidate is skipped when the parent lies inside it, because reparenting
					// would make a loop. It is also skipped when it sits in another copy: a
					// floating "Label" built under one popup clone is never adopted by a Find
					// inside a different clone, while two objects that are both outside any clone
					// match.
					if (!g.floating || g.name != name || parent.tr.IsChildOf(g.tr) || !ReferenceEquals(CopyRoot(g), CopyRoot(parent))) continue;
					g.floating = false;
					g.tr.SetParent(parent.tr, false);
					return g;
				}
			return null;
		}

		// A copy (a popup, a row) holds its own objects: a field child stands inside the same copy as the Find, or both in the scene.
		static GameObject CopyRoot(GameObject g)
		{
			for (var t = g.tr; t != null; t = t.parentTr) if (t.go.instantiated) return t.go;
			return null;
		}

		internal static GameObject BuildChild(GameObject parent, string name, int depth)
		{
			var ch = new GameObject(name) { autoBuild = true, autoDepth = depth };
			ch.layer = parent.layer;
			ch.tr.parentTr = parent.tr;
			parent.tr.children.Add(ch.tr);
			return ch;
		}

		static readonly Dictionary<Type, Type[]> requiredCache = new Dictionary<Type, Type[]>();
		internal static Type[] RequiredComponents(Type type)
		{
			if (requiredCache.TryGetValue(type, out var r)) return r;
			var list = new List<Type>();
			foreach (var a in type.GetCustomAttributes(true).Where(a => a.GetType().Name.StartsWith("RequireComponent")))
			{
				foreach (var f in a.GetType().GetFields()) if (f.FieldType == typeof(Type) && f.GetValue(a) is Type t) list.Add(t);
				foreach (var p in a.GetType().GetProperties()) if (p.PropertyType == typeof(Type) && p.GetValue(a) is Type t && !list.Contains(t)) list.Add(t);
			}
			return requiredCache[type] = list.Where(t => t != type && CanAutoAdd(t)).Distinct().ToArray();
		}

		// ---- Instantiate ----
		internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				var copy = original.CloneRaw();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone = CopyGo(srcGo, null, map);
			clone.isAsset = true;   // dormant until its fields are copied
			clone.name = srcGo.name + "(Clone)";
			clone.instantiated = true;
			CopyFields(map);
			if (pos.HasValue) { clone.tr.position = pos.Value; clone.tr.rotation = rot.Value; }
			if (!Object.IsNull(parent) && !parent.go.IsAssetPart)
			{
				clone.tr.SetParent(parent, worldStays);
				clone.isAsset = false;
			}
			else
			{
				if (!Object.IsNull(parent)) clone.tr.SetParent(parent, worldStays);
				clone.isAsset = false;
				if (clone.activeInHierarchy) ActivationChanged(clone, true);
			}
			if (original is GameObject) return clone;
			return map.TryGetValue(original, out var c) ? c : null;
		}

		static GameObject CopyGo(GameObject s, Transform parentCopy, Dictionary<Object, Object> map)
		{
			var g = new GameObject(s.name) { autoBuild = s.autoBuild, absent = s.absent, autoDepth = s.autoDepth, layer = s.layer, tag = s.tag };
			g.activeFlag = s.activeFlag;
			map[s] = g;
			map[s.tr] = g.tr;
			g.tr.localPosition = s.tr.localPosition;
			g.tr.localRotation = s.tr.localRotation;
			g.tr.localScale = s.tr.localScale;
			if (parentCopy != null) { g.tr.parentTr = parentCopy; parentCopy.children.Add(g.tr); }
			foreach (var sc in s.comps)
			{
				if (sc is Transform || sc.destroyed) continue;
				Component c;
				try { c = (Component)Activator.CreateInstance(sc.GetType(), true); }
				catch (Exception e) { LogException(e); continue; }
				c.go = g;
				if (sc is Behaviour sb) ((Behaviour)c).enabledFlag = sb.enabledFlag;
				g.comps.Add(c);
				map[sc] = c;
			}
			foreach (var ch in s.tr.children.ToArray()) if (!ch.go.destroyed) CopyGo(ch.go, g.tr, map);
			return g;
		}

		static void CopyFields(Dictionary<Object, Object> map)
		{
			foreach (var kv in map.ToList())
			{
				if (!(kv.Key is Component src) || src is Transform) continue;
				foreach (var f in SerializedFields(src.GetType(), true))
				{
					var ft = f.FieldType;
					if (IsStandIn(f.DeclaringType) ? (ft.IsGenericType && !IsList(ft) && !ft.IsValueType) : !IsCopyable(ft)) continue;
					try { f.SetValue(kv.Value, CopyValue(f.GetValue(src), map)); }
					catch (Exception e) { LogException(e); }
				}
			}
		}

		static bool IsOwnSerializable(Type t)
		{
			return !t.IsPrimitive && !t.IsEnum && !t.IsArray && !t.IsGenericType && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
				&& (t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly.GetName().Name == "Game";
		}

		static bool IsCopyable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return IsCopyable(t.GetElementType());
			if (IsList(t)) return IsCopyable(t.GetGenericArguments()[0]);
			return !t.IsInterface && !t.IsGenericType && (t.Attributes & TypeAttributes.Serializable) != 0;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (v is Array arr && arr.Rank == 1)
			{
				var copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
				return copy;
			}
			if (v != null && IsOwnSerializable(v.GetType()))
			{
				var copy = v.GetType().IsValueType ? v : Activator.CreateInstance(v.GetType(), true);
				foreach (var f in SerializedFields(v.GetType(), false)) f.SetValue(copy, CopyValue(f.GetValue(v), map));
				return copy;
			}
			if (v != null && IsStandIn(v.GetType()) && !v.GetType().IsValueType && IsCopyable(v.GetType()) && !IsList(v.GetType()))
			{
				// a toolkit's object (an EventDelegate) that refers into the copy is copied with its serialized fields, the
				// references remapped to the copy's own objects, as the engine's Instantiate does; any other stays shared
				var fields = v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Where(f => (f.IsPublic || HasAttribute(f, "SerializeField")) && !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0).ToList();
				if (!fields.Any(f => f.GetValue(v) is Object o && map.ContainsKey(o))) return v;
				var copy = Activator.CreateInstance(v.GetType(), true);
				foreach (var f in fields) f.SetValue(copy, CopyValue(f.GetValue(v), map));
				return copy;
			}
			if (v != null && IsList(v.GetType()))
			{
				var list = (IList)Activator.CreateInstance(v.GetType());
				foreach (var e in (IList)v) list.Add(CopyValue(e, map));
				return list;
			}
			return v;
		}

		// ---- destroy ----
		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pendingDestroy.Add(new KeyValuePair<Object, float>(obj, delay > 0f ? Time.time + delay : float.MinValue));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject g)
			{
				bool active = g.activeInHierarchy;
				g.tr.parentTr?.children.Remove(g.tr);
				g.tr.parentTr = null;
				DestroyTree(g, active);
			}
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not permitted.");
			else if (obj is Component c)
			{
				bool active = c.go != null && c.go.activeInHierarchy;
				c.go?.comps.Remove(c);
				EndComponent(c, active);
			}
			else obj.destroyed = true;
		}

		static void DestroyTree(GameObject g, bool active)
		{
			foreach (var ch in g.tr.children.ToArray()) DestroyTree(ch.go, active && ch.go.activeFlag);
			foreach (var c in g.comps.ToArray()) EndComponent(c, active);
			g.destroyed = true;
		}

		static void EndComponent(Component c, bool active)
		{
			if (c.destroyed) return;
			if (c.awoken && active && c is Behaviour b && b.enabledFlag) CallMessage(c, "OnDisable");
			if (c.awoken) CallMessage(c, "OnDestroy");
			c.destroyed = true;
			if (c is MonoBehaviour mb) { StopCoroutines(mb, co => true); CancelInvoke(mb, null); }
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
		{
			if (routine == null) { Debug.LogError("Coroutine couldn't be started: the routine is null"); return null; }
			if (mb.destroyed || !mb.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = mb, methodName = name };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
		{
			foreach (var co in coroutines.ToArray())
				if (!co.done && ReferenceEquals(co.owner, mb) && which(co)) co.done = true;
		}

		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				if (co.owner.destroyed) { co.done = true; return; }
				var e = co.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { LogException(ex); co.done = true; return; }
				if (co.done) return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) co.done = true;
					continue;
				}
				object y = e.Current;
				co.waitFor = y;
				co.readyFrame = FrameCount + 1;
				switch (y)
				{
					case WaitForSeconds w: co.waitUntil = Time.time + w.seconds; return;
					case Coroutine c: if (c.done) continue; return;
					case AsyncOperation op: if (op.isDone) continue; return;
					case IEnumerator inner: co.stack.Push(inner); continue;
					default: return;
				}
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			switch (co.waitFor)
			{
				case WaitForEndOfFrame _: return endOfFrame;
				case WaitForSeconds _: return !endOfFrame && Time.time >= co.waitUntil - 1e-5f && FrameCount >= co.readyFrame;
				case Coroutine c: return !endOfFrame && c.done;
				case AsyncOperation op: return !endOfFrame && op.isDone;
				// Null, WaitForFixedUpdate and any other yielded value resume in the next frame's
				// update step, whereas Unity resumes WaitForFixedUpdate after its next physics
				// step, which this frame loop lacks.
				default: return !endOfFrame && FrameCount >= co.readyFrame;
			}
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (var co in coroutines.ToArray())
				if (!co.done && Ready(co, endOfFrame)) Step(co);
			coroutines.RemoveAll(c => c.done);
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour mb, string method, float time)
		{
			invokes.Add(new InvokeEntry { owner = mb, method = method, time = Time.time + time });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			invokes.RemoveAll(i => ReferenceEquals(i.owner, mb) && (method == null || i.method == method));
		}
		static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (!invokes.Contains(i)) continue;
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (Time.time + 1e-5f < i.time) continue;
				invokes.Remove(i);
				var m = FindMethod(i.owner.GetType(), i.method, 0);
				if (m == null) { Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called."); continue; }
				var r = Call(i.owner, m, null);
				if (r is IEnumerator e && !i.owner.destroyed && i.owner.go.activeInHierarchy) StartCoroutine(i.owner, e, i.method);
			}
		}

		// ---- frames ----
		static void RunStarts()
		{
			// A Start that wakes new components queues their Start for the next round of the same
			// frame, for at most 10 rounds. A component still on an inactive object, or disabled,
			// is queued again for a later frame, as Unity defers Start until the component is
			// first enabled.
			for (int round = 0; round < 10 && pendingStart.Count > 0; round++)
			{
				var batch = pendingStart.ToArray();
				pendingStart.Clear();
				int started = 0;
				foreach (var c in batch)
				{
					if (c.destroyed || c.started) continue;
					if (!c.go.activeInHierarchy || (c is Behaviour b && !b.enabledFlag)) { pendingStart.Add(c); continue; }
					c.started = true;
					started++;
					CallMessage(c, "Start");
				}
				if (started == 0) break;
			}
		}

		static void CallOnAll(string message, Func<Component, bool> only = null)
		{
			foreach (var c in awake.ToArray())
			{
				if (c.destroyed || !c.started) continue;
				if (c is Behaviour b && !b.enabledFlag) continue;
				if (!c.go.activeInHierarchy) continue;
				if (FindMethod(c.GetType(), message, 0) != null && (only == null || only(c))) CallMessage(c, message);
			}
		}

		public static void RunFrame()
		{
			if (inFrame) return;
			inFrame = true;
			try
			{
				FrameCount++;
				Time.Advance();
				RunStarts();
				// Unlike Unity, the frame has no physics step, so FixedUpdate is never called;
				// Update runs once per frame for each started, enabled component on an active
				// object.
				CallOnAll("Update");
				RunInvokes();
				StepCoroutines(false);
				CallOnAll("LateUpdate");
				// the camera renders every active object that has an enabled renderer
				CallOnAll("OnWillRenderObject", c => c.go.GetComponents<Renderer>().Any(r => r.enabled));
				StepCoroutines(true);
				ProcessDestroys();
				if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadSceneNow(s); }
				awake.RemoveAll(c => c.destroyed);
				all.RemoveAll(g => g.destroyed);
			}
			finally { inFrame = false; }
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }

		static void ProcessDestroys()
		{
			var due = pendingDestroy.Where(p => p.Value <= Time.time).ToList();
			pendingDestroy.RemoveAll(p => p.Value <= Time.time);
			foreach (var p in due) if (!Object.IsNull(p.Key)) DestroyNow(p.Key);
		}

		// ---- scenes ----
		internal static void RequestScene(string name) { pendingScene = name; }

		// Destroys every object not kept by DontDestroyOnLoad and builds the scene: "UIRoot" (with "MainCamera") and a
		// "Controller" object (the name the game's code finds it by) carrying the scene's controller.
		public static void LoadSceneNow(string name)
		{
			foreach (var old in Roots().Where(r => !r.dontDestroy).ToList()) DestroyNow(old);
			pendingDestroy.RemoveAll(p => Object.IsNull(p.Key));
			activeSceneName = name;
			Time.levelLoadTime = Time.time;
			// Unity would load the objects saved in the scene file. Here the scene holds only this
			// UIRoot with its camera holder and the Controller, plus whatever the SceneBuilt
			// handlers add under the Controller.
			var uiRoot = sceneUiRoot = new GameObject("UIRoot") { autoBuild = true };
			var cam = BuildChild(uiRoot, "MainCamera", 0);
			cam.tag = "MainCamera";
			var camType = typeof(GameObject).Assembly.GetType("UnityEngine.Camera");
			if (camType != null && CanAutoAdd(camType)) cam.AddComponent(camType);
			var root = sceneController = new GameObject("Controller") { autoBuild = true };
			root.activeFlag = false;
			if (SceneControllers.TryGetValue(name, out var ctl) && ctl != null) root.AddComponent(ctl);
			else Debug.LogError("Scene '" + name + "': no controller class is known for it");
			try { SceneBuilt?.Invoke(name, root); } catch (Exception e) { LogException(e); }
			root.SetActive(true);
		}
	}
}
