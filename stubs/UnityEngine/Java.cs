// Stand-in for the engine's Java bridge: a Java class name maps to a C# class marked [JavaStandIn("a.b.C")] (in Plugins or any loaded assembly).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Maps a Java class name to the C# type tagged with JavaStandInAttribute for that name. The
	/// name-to-type table is built once, on first lookup: it first tries to load an assembly named
	/// Plugins, then scans every loaded assembly. Constructors, calls and field reads then go
	/// through reflection, picking the first public member whose parameters accept the arguments,
	/// after unwrapping AndroidJavaObject values or converting them with Convert.ChangeType.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class JavaStandInAttribute : Attribute
	{
		public string ClassName { get; }
		public JavaStandInAttribute(string className) { ClassName = className; }
	}

	public class AndroidJavaObject : IDisposable
	{
		static Dictionary<string, Type> classes;
		internal readonly string className;
		internal readonly Type type;
		internal readonly object instance;

		public AndroidJavaObject(string className, params object[] args) : this(className, false)
		{
			if (type == null) return;
			try { instance = Construct(type, args ?? new object[0]); }
			catch (Exception e) { EngineHost.LogException(e); }
		}
		internal AndroidJavaObject(string className, bool classOnly)
		{
			this.className = className;
			type = FindClass(className);
			if (type == null) Debug.LogWarning("Java class not found: " + className);
		}
		internal AndroidJavaObject(object instance)
		{
			this.instance = instance;
			type = instance.GetType();
			className = type.GetCustomAttributes(typeof(JavaStandInAttribute), false).Cast<JavaStandInAttribute>().FirstOrDefault()?.ClassName ?? type.FullName;
		}

		static Type FindClass(string name)
		{
			if (classes == null)
			{
				try { Assembly.Load("Plugins"); } catch { }
				classes = new Dictionary<string, Type>();
				foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
					foreach (var t in types)
						foreach (JavaStandInAttribute a in t.GetCustomAttributes(typeof(JavaStandInAttribute), false)) classes[a.ClassName] = t;
				}
			}
			return name != null && classes.TryGetValue(name, out var found) ? found : null;
		}

		static object[] Args(ParameterInfo[] ps, object[] args)
		{
			if (ps.Length != args.Length) return null;
			var r = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				var pt = ps[i].ParameterType;
				object a = args[i];
				if (a is AndroidJavaObject j && !pt.IsInstanceOfType(a)) a = j.instance;
				if (a == null) { if (pt.IsValueType) return null; r[i] = null; continue; }
				if (pt.IsInstanceOfType(a)) { r[i] = a; continue; }
				try { r[i] = Convert.ChangeType(a, pt); } catch { return null; }
			}
			return r;
		}

		static object Construct(Type t, object[] args)
		{
			foreach (var c in t.GetConstructors())
			{
				var a = Args(c.GetParameters(), args);
				if (a != null) return c.Invoke(a);
			}
			throw new MissingMethodException(t.FullName + " has no constructor for " + args.Length + " argument(s)");
		}

		object Invoke(string method, object[] args, bool isStatic)
		{
			if (type == null) return null;
			args = args ?? new object[0];
			var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			foreach (var m in type.GetMethods(flags).Where(m => m.Name == method))
			{
				var a = Args(m.GetParameters(), args);
				if (a == null) continue;
				try { return m.Invoke(isStatic ? null : instance, a); }
				catch (Exception e) { EngineHost.LogException(e); return null; }
			}
			Debug.LogWarning("Java method not found: " + className + "." + method + " (" + args.Length + " argument(s))");
			return null;
		}

		object GetMember(string name, bool isStatic)
		{
			if (type == null) return null;
			var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			var p = type.GetProperty(name, flags);
			if (p != null) return p.GetValue(isStatic ? null : instance);
			var f = type.GetField(name, flags);
			if (f != null) return f.GetValue(isStatic ? null : instance);
			Debug.LogWarning("Java field not found: " + className + "." + name);
			return null;
		}

		void SetMember(string name, object value, bool isStatic)
		{
			if (type == null) return;
			var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			var p = type.GetProperty(name, flags);
			if (p != null) { p.SetValue(isStatic ? null : instance, value); return; }
			var f = type.GetField(name, flags);
			if (f != null) { f.SetValue(isStatic ? null : instance, value); return; }
			Debug.LogWarning("Java field not found: " + className + "." + name);
		}

		static T As<T>(object r)
		{
			if (r == null) return default(T);
			if (r is T t) return t;
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(r);
			try { return (T)Convert.ChangeType(r, typeof(T)); } catch { return default(T); }
		}

		public void Call(string methodName, params object[] args) { Invoke(methodName, args, false); }
		public T Call<T>(string methodName, params object[] args) { return As<T>(Invoke(methodName, args, false)); }
		public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args, true); }
		public T CallStatic<T>(string methodName, params object[] args) { return As<T>(Invoke(methodName, args, true)); }
		public T Get<T>(string fieldName) { return As<T>(GetMember(fieldName, false)); }
		public T GetStatic<T>(string fieldName) { return As<T>(GetMember(fieldName, true)); }
		/// <summary>
		/// Releases nothing, whereas the engine's Dispose frees the underlying Java reference.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}
}
