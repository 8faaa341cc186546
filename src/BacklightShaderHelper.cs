/*
 * Keeps a UITexture's tint color and its shader's _Intensity in step with the inspector: color
 * goes straight to the widget, while intensity is written to the NGUI draw-call material only when
 * it differs from the last applied value.
 */
using UberUnlit;
using UnityEngine;

[ExecuteInEditMode]
 [RequireComponent(typeof(UITexture))]
public class BacklightShaderHelper : UberUnlitUIBase
{
	[Range(0f, 10f)] public float intensity;

	private int intensityID;

	public Color colorTint = Color.white;

	/// <summary>
	/// Seeded from the shared material in OnEnable, so an inspector intensity that matches the
	/// material causes no write.
	/// </summary>
	private float prevIntensity;
	private Color prevColorTint;

	private UITexture _texture;
	private UITexture texture
	{
		get
		{
			if (_texture == null)
			{
				_texture = GetComponent<UITexture>();
			}
			return _texture;
		}
	}

	private void Awake()
	{
		intensityID = Shader.PropertyToID("_Intensity");
	}

	private void OnEnable()
	{
		var mat = GetSharedMaterial();
		if (mat != null)
		{
			prevIntensity = mat.GetFloat(intensityID);
			prevColorTint = texture.color;
		}
	}

	private void Update()
	{
		if (propertyIsChanged())
		{
			texture.color = colorTint;
			prevColorTint = colorTint;
			MarkAsChanged();
		}

		UpdateShaderData(GetRenderingMaterial());
	}

	private bool propertyIsChanged()
	{
		return prevIntensity != intensity || prevColorTint != colorTint;
	}

	private void UpdateShaderData(Material mat)
	{
		if (mat == null)
		{
			return;
		}

		if (prevIntensity != intensity)
		{
			prevIntensity = intensity;
			mat.SetFloat(intensityID, intensity);
		}
	}
}
