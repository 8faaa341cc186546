// Stand-in for the NGUI toolkit: NGUITools (child creation and removal, look-ups), Localization and UILocalize.
using UnityEngine;

/// <summary>Helpers for making, finding and removing UI objects.</summary>
public static class NGUITools
{
	/// <summary>A component already on the object, or null: never adds one.</summary>
	internal static T FindComponent<T> (GameObject go) where T : class
	{
		if (go == null) return null;
		T[] comps = go.GetComponents<T>();
		return comps != null && comps.Length > 0 ? comps[0] : null;
	}

	/// <summary>True while the engine stand-in adds a component on demand (GetComponent of a missing one, or a field
	/// fill), that is, one that stands for a component the missing scene file held.</summary>
	internal static bool AddedOnDemand ()
	{
		bool inAdd = false;
		foreach (System.Diagnostics.StackFrame f in new System.Diagnostics.StackTrace().GetFrames())
		{
			System.Reflection.MethodBase m = f.GetMethod();
			if (m == null || m.DeclaringType == null) continue;
			bool isAdd = m.DeclaringType == typeof(GameObject) && m.Name == "AddComponent";
			if (isAdd) { inAdd = true; continue; }
			// The first caller of the innermost AddComponent decides.
			if (inAdd) return (m.DeclaringType == typeof(GameObject) && m.Name == "GetComponent") || (m.DeclaringType.Name == "EngineHost" && m.Name == "AutoFill");
		}
		return false;
	}

	/// <summary>A copy of the prefab under the parent, with its local position, rotation and scale reset.</summary>
	public static GameObject AddChild (GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go == null) return null;
		Attach(parent, go);
		return go;
	}

	static void Attach (GameObject parent, GameObject go)
	{
		if (parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	/// <summary>Removes every child: each is taken off the parent at once and destroyed.</summary>
	public static void DestroyChildren (Transform t)
	{
		if (t == null) return;
		while (t.childCount > 0)
		{
			Transform child = t.GetChild(t.childCount - 1);
			child.parent = null;
			Object.Destroy(child.gameObject);
		}
	}

	/// <summary>Random integer between min and max, both included.</summary>
	public static int RandomRange (int min, int max)
	{
		if (min == max) return min;
		return Random.Range(min, max + 1);
	}

	/// <summary>The first component of type T on the object or above it.</summary>
	public static T FindInParents<T> (GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = FindComponent<T>(t.gameObject);
			if (comp != null) return comp;
		}
		return null;
	}
}

/// <summary>Localised strings. No table is loaded here, so a key stands for itself.</summary>
public static class Localization
{
	static string mLanguage = "Japanese";

	public static string language
	{
		get { return mLanguage; }
		set
		{
			if (mLanguage == value) return;
			mLanguage = value;
			foreach (UILocalize loc in Object.FindObjectsOfType<UILocalize>()) loc.SendMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>The string for the key: the key itself, as no table is loaded.</summary>
	internal static string Get (string key) { return key; }
}

/// <summary>Puts the localised string of its key on the label (or the sprite name on the sprite) of its object.</summary>
public class UILocalize : MonoBehaviour
{
	public string key;

	public string value
	{
		set
		{
			if (string.IsNullOrEmpty(value)) return;
			UILabel lbl = NGUITools.FindComponent<UILabel>(gameObject);
			if (lbl != null) { lbl.text = value; return; }
			UISprite sp = NGUITools.FindComponent<UISprite>(gameObject);
			if (sp != null) sp.spriteName = value;
		}
	}

	void OnEnable () { if (mStarted) OnLocalize(); }

	bool mStarted = false;

	void Start ()
	{
		mStarted = true;
		OnLocalize();
	}

	void OnLocalize ()
	{
		if (string.IsNullOrEmpty(key))
		{
			UILabel lbl = NGUITools.FindComponent<UILabel>(gameObject);
			if (lbl != null) key = lbl.text;
		}
		if (!string.IsNullOrEmpty(key)) value = Localization.Get(key);
	}
}
