// Stand-in for the NGUI toolkit: UIBasicSprite, UISprite with UIAtlas, and UITexture (they keep their art: sprite name, texture, fill).
using UnityEngine;

/// <summary>Shared parts of sprites and textures: how the image fills the widget.</summary>
public abstract class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }

	[SerializeField] protected Type mType = Type.Simple;
	[SerializeField] protected float mFillAmount = 1f;

	public virtual Type type { get { return mType; } set { if (mType != value) { mType = value; MarkAsChanged(); } } }

	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mFillAmount != val) { mFillAmount = val; MarkAsChanged(); }
		}
	}
}

/// <summary>A set of named sprites; the stand-in draws nothing, so a sprite keeps only its atlas and name.</summary>
public class UIAtlas : MonoBehaviour { }

/// <summary>A widget drawing one named sprite of an atlas.</summary>
public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas { get { return mAtlas; } set { if (mAtlas != value) { mAtlas = value; MarkAsChanged(); } } }

	public string spriteName
	{
		get { return mSpriteName; }
		set { if (mSpriteName != value) { mSpriteName = value; MarkAsChanged(); } }
	}
}

/// <summary>A widget drawing one texture.</summary>
public class UITexture : UIBasicSprite
{
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMat;
	[SerializeField] Shader mShader;

	public Texture mainTexture
	{
		get { return mTexture != null ? mTexture : (mMat != null ? mMat.mainTexture : null); }
		set { if (mTexture != value) { mTexture = value; MarkAsChanged(); } }
	}

	public Material material
	{
		get { return mMat; }
		set { if (mMat != value) { mMat = value; MarkAsChanged(); } }
	}

	public Shader shader
	{
		get { return mMat != null ? mMat.shader : mShader; }
		set { if (mMat == null) mShader = value; else mMat.shader = value; MarkAsChanged(); }
	}

	public Rect uvRect { get { return mRect; } set { if (mRect != value) { mRect = value; MarkAsChanged(); } } }

	/// <summary>Sizes the widget to its texture's pixels.</summary>
	public override void MakePixelPerfect ()
	{
		Texture tex = mainTexture;
		if (tex != null && (mType == Type.Simple || mType == Type.Filled) && tex.width > 0 && tex.height > 0)
			SetSize(Mathf.RoundToInt(tex.width * mRect.width), Mathf.RoundToInt(tex.height * mRect.height));
		base.MakePixelPerfect();
	}
}
