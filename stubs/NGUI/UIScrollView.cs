// Stand-in for the NGUI toolkit: UIScrollView, UIDragScrollView, UICenterOnChild, SpringPanel and the bars (UIProgressBar, UIScrollBar, UISlider).
using System.Collections.Generic;
using UnityEngine;

/// <summary>Scrolls the content of its clipped panel by moving the panel and shifting the clip offset against it.</summary>
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
	public enum DragEffect { None, Momentum, MomentumAndSpring }

	public delegate void OnDragNotification ();

	// The game's scroll views are vertical lists; with no scene file to say so, vertical is the default.
	public Movement movement = Movement.Vertical;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public UIProgressBar verticalScrollBar;

	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onStoppedMoving;

	/// <summary>Set by a UICenterOnChild on the content.</summary>
	public UICenterOnChild centerOnChild = null;

	internal bool mMoving = false;

	internal UIPanel panel { get { return NGUITools.FindComponent<UIPanel>(gameObject); } }

	internal bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }
	internal bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

	/// <summary>Min and max corners of the content's widgets, in the panel's space.</summary>
	bool GetBounds (out Vector3 min, out Vector3 max)
	{
		return NGUIMath.CalculateRelativeWidgetBounds(transform, transform, out min, out max);
	}

	/// <summary>Left, bottom, right, top of the visible area, in the panel's space.</summary>
	Vector4 ViewRect (UIPanel p)
	{
		Vector4 c = p.finalClipRegion;
		return new Vector4(c.x - c.z * 0.5f, c.y - c.w * 0.5f, c.x + c.z * 0.5f, c.y + c.w * 0.5f);
	}

	/// <summary>Shows the content at the given share of its scroll range: (0, 0) is its top-left, (1, 1) its bottom-right.</summary>
	internal void SetDragAmount (float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		Vector3 min, max;
		if (p == null || !GetBounds(out min, out max)) return;
		DisableSpring();
		Vector4 view = ViewRect(p);
		float vw = view.z - view.x, vh = view.w - view.y;
		Vector3 move = Vector3.zero;
		if (canMoveHorizontally)
		{
			// Left edge of the view lands between the content's left and (right - view width).
			float left = Mathf.Lerp(min.x, Mathf.Max(min.x, max.x - vw), Mathf.Clamp01(x));
			move.x = view.x - left;
		}
		if (canMoveVertically)
		{
			float top = Mathf.Lerp(max.y, Mathf.Min(max.y, min.y + vh), Mathf.Clamp01(y));
			move.y = view.w - top;
		}
		Shift(p, move);
		if (updateScrollbars) UpdateScrollbars();
	}

	/// <summary>Scrolls back to the start of the content.</summary>
	public void ResetPosition ()
	{
		SetDragAmount(0f, 0f, false);
		SetDragAmount(0f, 0f, true);
	}

	/// <summary>Scrolls to the end (bottom) of the content.</summary>
	public void ResetPositionToBottom ()
	{
		SetDragAmount(0f, 1f, false);
		SetDragAmount(0f, 1f, true);
	}

	void Shift (UIPanel p, Vector3 move)
	{
		if (move.x == 0f && move.y == 0f) return;
		transform.localPosition += move;
		p.clipOffset = new Vector2(p.clipOffset.x - move.x, p.clipOffset.y - move.y);
	}

	/// <summary>Moves the content by the given amount, keeping it clipped to the same screen area.</summary>
	internal void MoveRelative (Vector3 relative)
	{
		UIPanel p = panel;
		if (p == null) { transform.localPosition += relative; return; }
		Shift(p, relative);
		mMoving = true;
		UpdateScrollbars();
	}

	/// <summary>Brings content that was scrolled past an edge back inside the view, at once or by a spring.</summary>
	internal bool RestrictWithinBounds (bool instant)
	{
		UIPanel p = panel;
		Vector3 min, max;
		if (p == null || !GetBounds(out min, out max)) return false;
		Vector4 view = ViewRect(p);
		Vector3 offset = Vector3.zero;
		if (canMoveHorizontally) offset.x = Constrain(min.x, max.x, view.x, view.z);
		if (canMoveVertically) offset.y = -Constrain(-max.y, -min.y, -view.w, -view.y);
		if (offset.sqrMagnitude <= 0.1f) return false;
		if (instant || dragEffect != DragEffect.MomentumAndSpring) MoveRelative(offset);
		else SpringPanel.Begin(gameObject, transform.localPosition + offset, 13f);
		return true;
	}

	// How far content spanning [lo, hi] must move so it fills [vlo, vhi] from its start (or sits at the start when smaller).
	static float Constrain (float lo, float hi, float vlo, float vhi)
	{
		if (hi - lo <= vhi - vlo) return vlo - lo;
		if (lo > vlo) return vlo - lo;
		if (hi < vhi) return vhi - hi;
		return 0f;
	}

	/// <summary>Sets the bars' values and sizes from where the content stands in the view.</summary>
	internal void UpdateScrollbars ()
	{
		UIPanel p = panel;
		Vector3 min, max;
		if (p == null || !GetBounds(out min, out max)) return;
		Vector4 view = ViewRect(p);
		if (verticalScrollBar != null) SetBar(verticalScrollBar, max.y - min.y, view.w - view.y, max.y - view.w);
	}

	static void SetBar (UIProgressBar bar, float content, float view, float scrolled)
	{
		UIScrollBar sb = bar as UIScrollBar;
		if (content <= view || content <= 0f)
		{
			if (sb != null) sb.barSize = 1f;
			bar.Set(0f, false);
			return;
		}
		if (sb != null) sb.barSize = view / content;
		bar.Set(scrolled / (content - view), false);
	}

	/// <summary>Stops a spring that is moving the content.</summary>
	public void DisableSpring ()
	{
		SpringPanel sp = NGUITools.FindComponent<SpringPanel>(gameObject);
		if (sp != null) sp.enabled = false;
	}

	/// <summary>A press on the content (forwarded by UIDragScrollView): on release the content springs back inside.</summary>
	internal void Press (bool pressed)
	{
		if (!pressed && dragEffect == DragEffect.MomentumAndSpring) RestrictWithinBounds(false);
	}

	/// <summary>Moving content that has come to rest reports it once.</summary>
	void LateUpdate ()
	{
		if (!mMoving) return;
		SpringPanel sp = NGUITools.FindComponent<SpringPanel>(gameObject);
		if (sp != null && sp.enabled) return;
		mMoving = false;
		if (onStoppedMoving != null) onStoppedMoving();
	}
}

/// <summary>Passes presses on its object to the scroll view it belongs to.</summary>
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void Start ()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	void OnPress (bool pressed)
	{
		if (scrollView != null && enabled && gameObject.activeInHierarchy) scrollView.Press(pressed);
	}
}

/// <summary>Springs a panel's content to a target position; the clip offset follows so the view stays put.</summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished ();

	/// <summary>The spring that is running its onFinished.</summary>
	public static SpringPanel current;

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	bool mChecked = false;

	/// <summary>One added on demand (for a scene file's) starts stopped; SpringPanel.Begin starts it.</summary>
	void OnEnable ()
	{
		if (mChecked) return;
		mChecked = true;
		if (NGUITools.AddedOnDemand()) enabled = false;
	}

	void Update () { AdvanceTowardsPosition(); }

	void AdvanceTowardsPosition ()
	{
		UIPanel p = NGUITools.FindComponent<UIPanel>(gameObject);
		UIScrollView sv = NGUITools.FindComponent<UIScrollView>(gameObject);
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, NGUIMath.SpringLerp(strength, Time.deltaTime));
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) after = target;
		Vector3 move = after - before;
		transform.localPosition = after;
		if (p != null) p.clipOffset = new Vector2(p.clipOffset.x - move.x, p.clipOffset.y - move.y);
		if (sv != null) { sv.mMoving = true; sv.UpdateScrollbars(); }
		if (done)
		{
			enabled = false;
			if (onFinished != null)
			{
				current = this;
				try { onFinished(); }
				finally { current = null; }
			}
		}
	}

	/// <summary>Starts (or redirects) the spring on the object towards the position.</summary>
	public static SpringPanel Begin (GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = NGUITools.FindComponent<SpringPanel>(go);
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.mChecked = true;
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}

/// <summary>Keeps the child of its scroll view that is nearest the view's centre, centred.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback (GameObject centeredObject);

	public float springStrength = 8f;
	public OnCenterCallback onCenter;

	GameObject mCenteredObject;
	UIScrollView mScrollView;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void Start () { Recenter(); }

	UIScrollView scrollView
	{
		get
		{
			if (mScrollView == null)
			{
				mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
				if (mScrollView != null) mScrollView.centerOnChild = this;
			}
			return mScrollView;
		}
	}

	/// <summary>Centres the active child nearest the view's centre.</summary>
	void Recenter ()
	{
		UIScrollView sv = scrollView;
		UIPanel p = sv != null ? sv.panel : null;
		if (p == null) return;
		Vector4 c = p.finalClipRegion;
		Transform best = null;
		float bestDist = float.MaxValue;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			Vector3 pos = NGUIMath.ToSpace(t, p.transform, Vector3.zero);
			float d = (new Vector2(pos.x, pos.y) - new Vector2(c.x, c.y)).sqrMagnitude;
			if (d < bestDist) { bestDist = d; best = t; }
		}
		CenterOn(best);
	}

	/// <summary>Springs the scroll view so the target sits at the centre of the view.</summary>
	public void CenterOn (Transform target)
	{
		UIScrollView sv = scrollView;
		UIPanel p = sv != null ? sv.panel : null;
		if (p == null || target == null) return;
		mCenteredObject = target.gameObject;
		Vector4 c = p.finalClipRegion;
		Vector3 pos = NGUIMath.ToSpace(target, p.transform, Vector3.zero);
		Vector3 offset = new Vector3(c.x - pos.x, c.y - pos.y, 0f);
		if (!sv.canMoveHorizontally) offset.x = 0f;
		if (!sv.canMoveVertically) offset.y = 0f;
		SpringPanel.Begin(p.gameObject, p.transform.localPosition + offset, springStrength);
		if (onCenter != null) onCenter(mCenteredObject);
	}
}

/// <summary>A bar showing a value from 0 to 1; a filled foreground sprite shows it.</summary>
public class UIProgressBar : MonoBehaviour
{
	/// <summary>The bar whose onChange delegates are running.</summary>
	public static UIProgressBar current;

	// the bar's sprites; unset, its children "Foreground"/"Background" (a bar built on demand builds them)
	[SerializeField] UIWidget mFG, mBG;
	public UIWidget foregroundWidget { get { return mFG ?? (mFG = transform.Find("Foreground")?.GetComponent<UISprite>()); } set { mFG = value; } }
	public UIWidget backgroundWidget { get { return mBG ?? (mBG = transform.Find("Background")?.GetComponent<UISprite>()); } set { mBG = value; } }
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { Set(value, true); }
	}

	/// <summary>Sets the value; with notify, onChange runs when it changed.</summary>
	public void Set (float val, bool notify = true)
	{
		val = Mathf.Clamp01(val);
		if (mValue == val) return;
		mValue = val;
		ForceUpdate();
		if (notify)
		{
			UIProgressBar prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}

	/// <summary>Shows the value on the foreground: a filled sprite's fill follows it.</summary>
	void ForceUpdate ()
	{
		UIBasicSprite sp = foregroundWidget as UIBasicSprite;
		if (sp != null && sp.type == UIBasicSprite.Type.Filled) sp.fillAmount = value;
	}
}

/// <summary>A scroll bar: the value is where the thumb stands, barSize how much of the content the view shows.</summary>
public class UIScrollBar : UISlider
{
	[SerializeField] protected float mSize = 1f;

	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp01(value); }
	}
}

/// <summary>A bar whose value the player can drag.</summary>
public class UISlider : UIProgressBar { }
