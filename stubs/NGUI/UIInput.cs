// Stand-in for the NGUI toolkit: UIInput (a text field: value, limit, change and submit delegates) and UIPopupList (a choice list).
using System.Collections.Generic;
using UnityEngine;

/// <summary>A text field. Its value shows on its label (or the default text when empty).</summary>
public class UIInput : MonoBehaviour
{
	public enum Validation { None, Integer, Float, Alphanumeric, Username, Name, Filename }
	public enum KeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

	/// <summary>The field whose delegates are running.</summary>
	public static UIInput current;

	public UILabel label;
	public KeyboardType keyboardType = KeyboardType.Default;
	public Validation validation = Validation.None;
	public int characterLimit = 0;
	public Color activeTextColor = Color.white;
	public Color caretColor = new Color(1f, 1f, 1f, 0.8f);
	public Color selectionColor = new Color(1f, 223f / 255f, 141f / 255f, 0.5f);
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mValue = "";
	string mDefaultText = null;

	/// <summary>Older name of value.</summary>
	public string text { get { return value; } set { this.value = value; } }

	/// <summary>The field's text, cut to the character limit; onChange runs when it changes.</summary>
	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";
			if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
			if (mValue == value) return;
			if (label == null) label = GetComponent<UILabel>();
			if (mDefaultText == null && label != null) mDefaultText = label.text;
			mValue = value;
			UpdateLabel();
			UIInput prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}

	void UpdateLabel ()
	{
		if (label == null) return;
		label.text = string.IsNullOrEmpty(mValue) ? (mDefaultText ?? "") : mValue;
	}

	/// <summary>Runs the submit delegates, as the keyboard's return key does (the host's `type` command ends with it).</summary>
	public void Submit ()
	{
		UIInput prev = current;
		current = this;
		try { EventDelegate.Execute(onSubmit); }
		finally { current = prev; }
	}
}

/// <summary>A list of choices; the chosen one is its value, and onChange runs when it changes.</summary>
public class UIPopupList : MonoBehaviour
{
	/// <summary>The list whose onChange delegates are running.</summary>
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<object> itemData = new List<object>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public bool keepValue = false;

	[SerializeField] string mSelectedItem;

	public string value
	{
		get { return mSelectedItem; }
		set { Set(value, true); }
	}

	/// <summary>The data added with the chosen item.</summary>
	public object data
	{
		get
		{
			int index = items.IndexOf(mSelectedItem);
			return index >= 0 && index < itemData.Count ? itemData[index] : null;
		}
	}

	/// <summary>Chooses the item; onChange runs when the choice changed (the callers name the flag "off").</summary>
	public void Set (string value, bool off = true)
	{
		if (mSelectedItem == value) return;
		mSelectedItem = value;
		if (!off) return;
		UIPopupList prev = current;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = prev; }
	}

	public void AddItem (string text) { AddItem(text, null); }

	public void AddItem (string text, object data)
	{
		items.Add(text);
		itemData.Add(data);
	}

	/// <summary>Removes every item; the current choice stays.</summary>
	public void Clear ()
	{
		items.Clear();
		itemData.Clear();
	}
}
