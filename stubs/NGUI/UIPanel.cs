// Stand-in for the NGUI toolkit: UIPanel (alpha, depth, clip region and offset), UIRoot and UIDrawCall.
using UnityEngine;

/// <summary>A group of widgets drawn together, optionally clipped to a region.</summary>
public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth { get { return mDepth; } set { mDepth = value; } }
	public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }

	/// <summary>Offset of the clip region, moved against the panel's position when it scrolls.</summary>
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

	/// <summary>Centre and size of the clip region before the offset.</summary>
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }

	/// <summary>The clip region with the offset added.</summary>
	internal Vector4 finalClipRegion
	{
		get
		{
			Vector2 size = GetViewSize();
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, size.x, size.y);
		}
	}

	/// <summary>Older name of the clip region: centre with the offset, and size.</summary>
	public Vector4 clipRange
	{
		get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); }
		set { mClipRange = new Vector4(value.x - mClipOffset.x, value.y - mClipOffset.y, value.z, value.w); }
	}

	public float width { get { return GetViewSize().x; } }

	/// <summary>Size of the clip region, or of the screen space the root gives when not clipping.</summary>
	internal Vector2 GetViewSize ()
	{
		if (mClipping != UIDrawCall.Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		if (root != null) return new Vector2(root.activeWidth, root.activeHeight);
		return new Vector2(Screen.width, Screen.height);
	}

	/// <summary>Sets the clip region from its bottom-left corner and size.</summary>
	public void SetRect (float x, float y, float width, float height)
	{
		mClipRange = new Vector4(x + width * 0.5f - mClipOffset.x, y + height * 0.5f - mClipOffset.y, width, height);
	}

	public override void UpdateAnchors ()
	{
		if (!isAnchored || mClipping == UIDrawCall.Clipping.None) return;
		Transform space = transform;
		Vector4 fc = finalClipRegion;
		float left = fc.x - fc.z * 0.5f, right = fc.x + fc.z * 0.5f, bottom = fc.y - fc.w * 0.5f, top = fc.y + fc.w * 0.5f;
		Vector4 r;
		if (GetTargetRect(leftAnchor.target, space, out r)) left = Mathf.Lerp(r.x, r.z, leftAnchor.relative) + leftAnchor.absolute;
		if (GetTargetRect(rightAnchor.target, space, out r)) right = Mathf.Lerp(r.x, r.z, rightAnchor.relative) + rightAnchor.absolute;
		if (GetTargetRect(bottomAnchor.target, space, out r)) bottom = Mathf.Lerp(r.y, r.w, bottomAnchor.relative) + bottomAnchor.absolute;
		if (GetTargetRect(topAnchor.target, space, out r)) top = Mathf.Lerp(r.y, r.w, topAnchor.relative) + topAnchor.absolute;
		SetRect(left, bottom, right - left, top - bottom);
	}

	void Start () { UpdateAnchors(); }
}

/// <summary>The top of the UI: the size of the virtual screen the widgets are laid out in.</summary>
public class UIRoot : MonoBehaviour
{
	public int manualWidth = 1280;
	public int manualHeight = 720;
	public bool fitWidth = false;
	public bool fitHeight = true;

	/// <summary>Virtual height of the screen: the manual height, or the height that fits the manual width.</summary>
	internal int activeHeight
	{
		get
		{
			float sw = Mathf.Max(1, Screen.width), sh = Mathf.Max(1, Screen.height);
			if (fitWidth && (!fitHeight || sw / sh < (float)manualWidth / manualHeight)) return Mathf.RoundToInt(manualWidth * sh / sw);
			return manualHeight;
		}
	}

	internal int activeWidth { get { return Mathf.RoundToInt(activeHeight * Mathf.Max(1, Screen.width) / (float)Mathf.Max(1, Screen.height)); } }
}

/// <summary>A draw call; the stand-in makes none, so it only names the clipping kinds and holds a queue.</summary>
public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4, AlphaClip = 2 }

	public int renderQueue = 3000;
	public Material dynamicMaterial;
}
