// Stand-in for the NGUI toolkit: EventDelegate, a call to a method (by delegate, or by target and method name with parameters) kept in lists.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>A call to run later: a plain callback, or a method found by name on a target with its arguments.</summary>
[Serializable]
public class EventDelegate
{
	/// <summary>One argument of the method, set by the caller before the call runs.</summary>
	[Serializable]
	public class Parameter
	{
		public object value;
		internal Type expectedType = typeof(void);
	}

	public delegate void Callback ();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	[SerializeField] Parameter[] mParameters;

	Callback mCachedCallback;
	MethodInfo mMethod;
	bool mResolved = false;

	public EventDelegate () { }
	public EventDelegate (Callback call) { Set(call); }
	public EventDelegate (MonoBehaviour target, string methodName) { Set(target, methodName); }

	public MonoBehaviour target
	{
		get { return mTarget; }
		set { mTarget = value; ClearCache(); }
	}

	public string methodName
	{
		get { return mMethodName; }
		set { mMethodName = value; ClearCache(); }
	}

	/// <summary>The method's arguments, one per parameter of the method found on the target.</summary>
	public Parameter[] parameters
	{
		get
		{
			Resolve();
			return mParameters;
		}
	}

	void ClearCache ()
	{
		mCachedCallback = null;
		mMethod = null;
		mParameters = null;
		mResolved = false;
	}

	void Clear ()
	{
		mTarget = null;
		mMethodName = null;
		ClearCache();
	}

	/// <summary>Holds the callback; one that belongs to a component also keeps its target and method name.</summary>
	void Set (Callback call)
	{
		Clear();
		if (call == null) return;
		mTarget = call.Target as MonoBehaviour;
		mMethodName = mTarget != null ? call.Method.Name : null;
		mCachedCallback = call;
	}

	void Set (MonoBehaviour target, string methodName)
	{
		Clear();
		mTarget = target;
		mMethodName = methodName;
	}

	void Resolve ()
	{
		if (mResolved) return;
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return;
		mResolved = true;
		for (Type t = mTarget.GetType(); t != null && mMethod == null; t = t.BaseType)
		{
			foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (mi.Name == mMethodName) { mMethod = mi; break; }
			}
		}
		if (mMethod == null)
		{
			Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
			return;
		}
		ParameterInfo[] info = mMethod.GetParameters();
		if (mParameters == null || mParameters.Length != info.Length)
		{
			Parameter[] ps = new Parameter[info.Length];
			for (int i = 0; i < ps.Length; ++i) ps[i] = (mParameters != null && i < mParameters.Length && mParameters[i] != null) ? mParameters[i] : new Parameter();
			mParameters = ps;
		}
		for (int i = 0; i < info.Length; ++i) mParameters[i].expectedType = info[i].ParameterType;
		// A method without arguments is run through a plain callback.
		if (info.Length == 0 && mMethod.ReturnType == typeof(void) && !mMethod.IsStatic)
			mCachedCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, mMethod);
	}

	static object Convert (object val, Type to)
	{
		if (to == typeof(void) || to == null) return val;
		if (val == null) return to.IsValueType ? Activator.CreateInstance(to) : null;
		if (to.IsInstanceOfType(val)) return val;
		Type target = Nullable.GetUnderlyingType(to) ?? to;
		if (target.IsEnum) return Enum.ToObject(target, val is string ? Enum.Parse(target, (string)val) : val);
		if (val is IConvertible && typeof(IConvertible).IsAssignableFrom(target)) return System.Convert.ChangeType(val, target);
		return val;
	}

	/// <summary>Runs the call. False when there is nothing valid to run.</summary>
	public bool Execute ()
	{
		if (mCachedCallback != null && (mTarget == null || string.IsNullOrEmpty(mMethodName) || mCachedCallback.Target == (object)mTarget))
		{
			if (mTarget == null && mCachedCallback.Target is MonoBehaviour) return false;
			mCachedCallback();
			return true;
		}
		Resolve();
		if (mCachedCallback != null) { mCachedCallback(); return true; }
		if (mMethod == null || mTarget == null) return false;
		object[] args = new object[mParameters.Length];
		for (int i = 0; i < args.Length; ++i) args[i] = Convert(mParameters[i].value, mParameters[i].expectedType);
		object ret = mMethod.Invoke(mMethod.IsStatic ? null : mTarget, args);
		// A coroutine method starts on its target, as the engine runs it.
		System.Collections.IEnumerator routine = ret as System.Collections.IEnumerator;
		if (routine != null) mTarget.StartCoroutine(routine);
		return true;
	}

	/// <summary>Runs each delegate of the list once, in order (a delegate may change the list while it runs).</summary>
	public static void Execute (List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; ++i)
		{
			EventDelegate del = list[i];
			if (del != null) del.Execute();
		}
	}

	/// <summary>Replaces the list's contents with the callback.</summary>
	public static EventDelegate Set (List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Set (List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		list.Add(del);
	}

	/// <summary>Adds the callback unless the list already holds it.</summary>
	public static EventDelegate Add (List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list) if (d != null && d.mCachedCallback != null && d.mCachedCallback.Equals(callback)) return d;
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	/// <summary>Adds the delegate unless the list already holds one for the same target and method (as NGUI compares them).</summary>
	public static void Add (List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null || ev == null || list.Contains(ev)) return;
		if (ev.mTarget != null) foreach (EventDelegate d in list) if (d != null && d.mTarget == ev.mTarget && d.mMethodName == ev.mMethodName) return;
		list.Add(ev);
	}
}
