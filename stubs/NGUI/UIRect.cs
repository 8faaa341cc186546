// Stand-in for the NGUI toolkit: UIRect and UIWidget, the base of every drawn element (colour, alpha, depth, size, pivot, anchors), and NGUIMath.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Something with a rectangle on screen that can be anchored to other objects.</summary>
public abstract class UIRect : MonoBehaviour
{
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;
		public AnchorPoint () { }
		public AnchorPoint (float relative) { this.relative = relative; }
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	internal bool isAnchored { get { return leftAnchor.target || rightAnchor.target || bottomAnchor.target || topAnchor.target; } }

	/// <summary>Drops cached anchor state: the stand-in keeps none, targets are read when anchors update.</summary>
	public virtual void ResetAnchors () { }

	/// <summary>Moves the anchored sides onto their targets.</summary>
	public virtual void UpdateAnchors () { }

	/// <summary>Left, bottom, right, top of the target of an anchor, in the space of the given transform.</summary>
	internal static bool GetTargetRect (Transform target, Transform space, out Vector4 rect)
	{
		rect = Vector4.zero;
		if (target == null) return false;
		Vector4 local;
		UIWidget w = NGUITools.FindComponent<UIWidget>(target.gameObject);
		UIPanel p = w == null ? NGUITools.FindComponent<UIPanel>(target.gameObject) : null;
		if (w != null) local = w.localCorners;
		else if (p != null) { Vector4 c = p.finalClipRegion; Vector2 s = p.GetViewSize(); local = new Vector4(c.x - s.x * 0.5f, c.y - s.y * 0.5f, c.x + s.x * 0.5f, c.y + s.y * 0.5f); }
		else local = Vector4.zero;
		Vector3 a = NGUIMath.ToSpace(target, space, new Vector3(local.x, local.y, 0f));
		Vector3 b = NGUIMath.ToSpace(target, space, new Vector3(local.z, local.w, 0f));
		rect = new Vector4(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
		return true;
	}
}

/// <summary>A drawn element: holds its colour, depth and size, laid out around its pivot.</summary>
public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public delegate void OnDimensionsChanged ();
	public OnDimensionsChanged onChange;

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	/// <summary>The stand-in draws nothing, so no draw call is ever made.</summary>
	public UIDrawCall drawCall = null;

	public Color color
	{
		get { return mColor; }
		set { if (mColor != value) { mColor = value; MarkAsChanged(); } }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { if (mColor.a != value) { mColor.a = value; MarkAsChanged(); } }
	}

	public int depth { get { return mDepth; } set { mDepth = value; } }

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			// The corners stay where they are: the position moves to the new pivot.
			Vector4 before = localCorners;
			mPivot = value;
			Vector4 after = localCorners;
			Vector3 pos = transform.localPosition;
			Vector3 s = transform.localScale;
			pos.x += (before.x - after.x) * s.x;
			pos.y += (before.w - after.w) * s.y;
			transform.localPosition = pos;
		}
	}

	internal Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

	public virtual int width
	{
		get { return mWidth; }
		set { SetSize(value, mHeight); }
	}

	public virtual int height
	{
		get { return mHeight; }
		set { SetSize(mWidth, value); }
	}

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	/// <summary>Left, bottom, right and top of the widget in its own space.</summary>
	internal Vector4 localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth;
			float y0 = -po.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	public virtual Vector4 drawingDimensions { get { return localCorners; } }

	protected void SetSize (int w, int h)
	{
		w = Mathf.Max(w, 2);
		h = Mathf.Max(h, 2);
		if (w == mWidth && h == mHeight) return;
		mWidth = w;
		mHeight = h;
		MarkAsChanged();
		if (onChange != null) onChange();
	}

	public void SetDimensions (int w, int h) { SetSize(w, h); }

	/// <summary>Places the widget so its bottom-left corner is at (x, y) in its parent's space, at the given size.</summary>
	public void SetRect (float x, float y, float width, float height)
	{
		SetSize(Mathf.FloorToInt(width + 0.5f), Mathf.FloorToInt(height + 0.5f));
		Vector2 po = pivotOffset;
		Vector3 s = transform.localScale;
		Vector3 pos = transform.localPosition;
		pos.x = x + po.x * width * s.x;
		pos.y = y + po.y * height * s.y;
		transform.localPosition = pos;
	}

	/// <summary>Fits a box collider on the same object to the widget.</summary>
	public void ResizeCollider ()
	{
		BoxCollider box = NGUITools.FindComponent<BoxCollider>(gameObject);
		if (box == null) return;
		Vector4 c = localCorners;
		box.center = new Vector3((c.x + c.z) * 0.5f, (c.y + c.w) * 0.5f, box.center.z);
		box.size = new Vector3(c.z - c.x, c.w - c.y, box.size.z);
	}

	public virtual void MarkAsChanged () { }

	public virtual void MakePixelPerfect ()
	{
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		transform.localPosition = pos;
	}

	public override void UpdateAnchors ()
	{
		if (!isAnchored) return;
		Transform parent = transform.parent;
		Vector3 pos = transform.localPosition;
		Vector3 s = transform.localScale;
		Vector4 c = localCorners;
		float left = pos.x + c.x * s.x, right = pos.x + c.z * s.x;
		float bottom = pos.y + c.y * s.y, top = pos.y + c.w * s.y;
		Vector4 r;
		if (GetTargetRect(leftAnchor.target, parent, out r)) left = Mathf.Lerp(r.x, r.z, leftAnchor.relative) + leftAnchor.absolute;
		if (GetTargetRect(rightAnchor.target, parent, out r)) right = Mathf.Lerp(r.x, r.z, rightAnchor.relative) + rightAnchor.absolute;
		if (GetTargetRect(bottomAnchor.target, parent, out r)) bottom = Mathf.Lerp(r.y, r.w, bottomAnchor.relative) + bottomAnchor.absolute;
		if (GetTargetRect(topAnchor.target, parent, out r)) top = Mathf.Lerp(r.y, r.w, topAnchor.relative) + topAnchor.absolute;
		float sx = s.x == 0f ? 1f : s.x, sy = s.y == 0f ? 1f : s.y;
		int w = Mathf.FloorToInt((right - left) / sx + 0.5f);
		int h = Mathf.FloorToInt((top - bottom) / sy + 0.5f);
		SetSize(w, h);
		Vector2 po = pivotOffset;
		pos.x = left + po.x * mWidth * sx;
		pos.y = bottom + po.y * mHeight * sy;
		transform.localPosition = pos;
	}

	protected virtual void Start () { UpdateAnchors(); }
}

/// <summary>Small geometry helpers the widgets share.</summary>
internal static class NGUIMath
{
	internal static Vector2 GetPivotOffset (UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		return v;
	}

	/// <summary>Moves a point from the space of one transform into the space of another (no rotation).</summary>
	internal static Vector3 ToSpace (Transform from, Transform to, Vector3 p)
	{
		for (Transform t = from; t != null && t != to; t = t.parent)
		{
			Vector3 s = t.localScale;
			p = new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) + t.localPosition;
		}
		if (to == null || IsChildOf(from, to)) return p;
		// "to" is not above "from": p is now in world space; bring it down into "to".
		List<Transform> chain = new List<Transform>();
		for (Transform t = to; t != null; t = t.parent) chain.Add(t);
		for (int i = chain.Count - 1; i >= 0; --i)
		{
			Transform t = chain[i];
			Vector3 s = t.localScale;
			p -= t.localPosition;
			p = new Vector3(s.x != 0f ? p.x / s.x : 0f, s.y != 0f ? p.y / s.y : 0f, s.z != 0f ? p.z / s.z : 0f);
		}
		return p;
	}

	static bool IsChildOf (Transform t, Transform parent)
	{
		for (; t != null; t = t.parent) if (t == parent) return true;
		return false;
	}

	/// <summary>Min and max corners of every active widget under content, in the space of relativeTo.</summary>
	internal static bool CalculateRelativeWidgetBounds (Transform relativeTo, Transform content, out Vector3 min, out Vector3 max)
	{
		min = Vector3.zero;
		max = Vector3.zero;
		bool any = false;
		if (content == null) return false;
		UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>(false);
		if (widgets == null) return false;
		foreach (UIWidget w in widgets)
		{
			if (w == null || !w.enabled) continue;
			Vector4 c = w.localCorners;
			Vector3 a = ToSpace(w.transform, relativeTo, new Vector3(c.x, c.y, 0f));
			Vector3 b = ToSpace(w.transform, relativeTo, new Vector3(c.z, c.w, 0f));
			Vector3 lo = new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), 0f);
			Vector3 hi = new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), 0f);
			if (!any) { min = lo; max = hi; any = true; }
			else
			{
				min = new Vector3(Mathf.Min(min.x, lo.x), Mathf.Min(min.y, lo.y), 0f);
				max = new Vector3(Mathf.Max(max.x, hi.x), Mathf.Max(max.y, hi.y), 0f);
			}
		}
		return any;
	}

	/// <summary>Share of the way to move this frame for a spring of the given strength.</summary>
	internal static float SpringLerp (float strength, float deltaTime)
	{
		return 1f - Mathf.Exp(-strength * deltaTime);
	}
}
