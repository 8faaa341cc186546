/*
 * Lets a plain Renderer sort among NGUI widgets. A nearly invisible 1x1 UITexture added to the
 * same GameObject takes the chosen depth, and NGUI assigns it a draw call. LateUpdate then copies
 * that draw call's render queue onto every material of the Renderer.
 */
using UnityEngine;

public class UIDepthObject : MonoBehaviour
{
	private Renderer _renderer;
	public Renderer thisRenderer
	{
		get
		{
			if (_renderer == null)
			{
				_renderer = GetComponent<Renderer>();
			}
			return _renderer;
		}
	}

	private UITexture _dummyTexture;
	public UITexture dummyTexture
	{
		get
		{
			if (_dummyTexture == null)
			{
				CreateDummyTexture();
			}
			return _dummyTexture;
		}
	}

	/// <summary>
	/// Starts at 0, so the first LateUpdate with a nonzero queue applies it; after that, materials
	/// are rewritten only when the queue changes.
	/// </summary>
	private int prevRenderQueue;

	[SerializeField] private int _depth;
	public int depth
	{
		get { return _depth; }
		set
		{
			_depth = value;

			// Going through the dummyTexture getter creates the widget on first use, so the new
			// depth still reaches it.
			if (dummyTexture != null)
			{
				dummyTexture.depth = value;
			}
		}
	}

	/// <summary>
	/// A single static transparent Alpha8 pixel is shared by all instances and is created only by
	/// the first dummy widget.
	/// </summary>
	private static Texture2D sharedDummyTex2D = null;

	/*************************************************
	 * private functions
	 *************************************************/

	private void CreateDummyTexture()
	{
		if (_dummyTexture != null)
		{
			return;
		}

		_dummyTexture = gameObject.AddComponent<UITexture>();
		_dummyTexture.depth = depth;

		//透明で描画する 1ピクセルテクスチャ作成
		if (sharedDummyTex2D == null)
		{
			sharedDummyTex2D = new Texture2D(1, 1, TextureFormat.Alpha8, false);
			sharedDummyTex2D.SetPixel(0, 0, new Color(0f, 0f, 0f, 0f));
		}

		_dummyTexture.mainTexture = sharedDummyTex2D;
		_dummyTexture.width = 1;
		_dummyTexture.height = 1;
		_dummyTexture.alpha = 0.002f; //¥0.001以下で描画されてしまう(α値がshader側弾き)
	}

	/*************************************************
	 * Mono functions
	 *************************************************/

	private void Awake()
	{
		CreateDummyTexture();
	}

	private void LateUpdate()
	{
		if (dummyTexture == null || dummyTexture.drawCall == null || thisRenderer == null)
		{
			return;
		}

		int renderQueue = dummyTexture.drawCall.renderQueue;
		if (prevRenderQueue != renderQueue)
		{
			var mats = thisRenderer.materials;
			foreach (var mat in mats)
			{
				if (mat != null)
				{
					mat.renderQueue = renderQueue;
				}
			}
			prevRenderQueue = renderQueue;
		}
	}
}
