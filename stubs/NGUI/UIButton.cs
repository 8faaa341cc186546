// Stand-in for the NGUI toolkit: UIButton, UIEventTrigger and UICamera's tap delivery (press, release and click messages).
using System.Collections.Generic;
using UnityEngine;

/// <summary>A clickable widget: runs its onClick delegates and tints its target by state.</summary>
public class UIButton : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	/// <summary>The button whose onClick delegates are running.</summary>
	public static UIButton current;

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] string mNormalSprite;
	Color mDefaultColor = Color.white;
	bool mColorKnown = false;
	bool mInitDone = false;
	bool mEnabledNoCollider = true;
	State mState = State.Normal;

	void Init ()
	{
		if (mInitDone) return;
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
	}

	void Awake () { Init(); }

	public Color defaultColor
	{
		get { Init(); return mDefaultColor; }
		set { Init(); mDefaultColor = value; mColorKnown = true; if (mState == State.Normal) Apply(); }
	}

	/// <summary>The sprite shown in the normal state; until set, the target sprite's own.</summary>
	public string normalSprite
	{
		get
		{
			Init();
			UISprite sp = tweenTarget != null ? NGUITools.FindComponent<UISprite>(tweenTarget) : null;
			return mNormalSprite ?? (sp != null ? sp.spriteName : null);
		}
		set { Init(); mNormalSprite = value; if (mState == State.Normal) Apply(); }
	}

	/// <summary>Clickable: enabled, and its collider (when it has one) enabled.</summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = NGUITools.FindComponent<Collider>(gameObject);
			return col != null ? col.enabled : mEnabledNoCollider;
		}
		set
		{
			if (isEnabled == value) return;
			Collider col = NGUITools.FindComponent<Collider>(gameObject);
			if (col != null) col.enabled = value;
			else mEnabledNoCollider = value;
			SetState(value ? State.Normal : State.Disabled);
		}
	}

	void SetState (State state)
	{
		Init();
		mState = state;
		Apply();
	}

	void Apply ()
	{
		if (tweenTarget == null) return;
		UIWidget w = NGUITools.FindComponent<UIWidget>(tweenTarget);
		// The normal colour is the widget's own until the button's first change of it.
		if (w != null && !mColorKnown) { mDefaultColor = w.color; mColorKnown = true; }
		if (w != null)
		{
			switch (mState)
			{
				case State.Hover: w.color = hover; break;
				case State.Pressed: w.color = pressed; break;
				case State.Disabled: w.color = disabledColor; break;
				default: w.color = mDefaultColor; break;
			}
		}
		UISprite sp = NGUITools.FindComponent<UISprite>(tweenTarget);
		if (sp != null && mState == State.Normal && !string.IsNullOrEmpty(mNormalSprite)) sp.spriteName = mNormalSprite;
	}

	void OnEnable () { Init(); SetState(isEnabled ? State.Normal : State.Disabled); }

	void OnPress (bool isPressed)
	{
		if (!isEnabled) return;
		SetState(isPressed ? State.Pressed : State.Normal);
	}

	void OnClick ()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}

/// <summary>Runs delegate lists for the touch events its object receives.</summary>
public class UIEventTrigger : MonoBehaviour
{
	/// <summary>The trigger whose delegates are running.</summary>
	public static UIEventTrigger current;

	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onDragStart = new List<EventDelegate>();
	public List<EventDelegate> onDragEnd = new List<EventDelegate>();

	/// <summary>Takes events unless its collider (when it has one) is switched off.</summary>
	bool isColliderEnabled
	{
		get
		{
			Collider col = NGUITools.FindComponent<Collider>(gameObject);
			return col == null || col.enabled;
		}
	}

	void Run (List<EventDelegate> list)
	{
		if (current != null || !isColliderEnabled) return;
		current = this;
		try { EventDelegate.Execute(list); }
		finally { current = null; }
	}

	void OnPress (bool pressed) { Run(pressed ? onPress : onRelease); }
	void OnClick () { Run(onClick); }
	void OnDragStart () { Run(onDragStart); }
	void OnDragEnd () { Run(onDragEnd); }
}

/// <summary>Delivers touches to UI objects. The stand-in has no screen: the host taps an object by its path.</summary>
public class UICamera : MonoBehaviour
{
	/// <summary>The object under the touch.</summary>
	public static GameObject hoveredObject;

	/// <summary>A tap on the object as a touch delivers it: press, release, then click.</summary>
	public static void Tap (GameObject go)
	{
		if (go == null) return;
		hoveredObject = go;
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		if (go != null && go.activeInHierarchy) go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}
