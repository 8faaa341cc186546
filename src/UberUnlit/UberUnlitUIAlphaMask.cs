/*
 * Pushes inspector values for the alpha mask texture's scale and offset, the mask threshold and
 * the mask blur onto the NGUI draw-call material of the sibling UITexture. OnEnable seeds the
 * previous-value fields from the shared material. Update marks the widget changed whenever any
 * field differs, and UpdateShaderData then writes only the differing values to the rendering
 * material and records them.
 */
using UnityEngine;

// ---------------------------------------------
// Uber Material for Unlit (Alpha Mask Set)
// ---------------------------------------------

namespace UberUnlit
{
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	public class UberUnlitUIAlphaMask : UberUnlitUIBase
	{
		[Space]
		[Range(0, 1)] public float alphaMaskThreshold;

		/*************************************************
		 * shader properties
		 *************************************************/

		// アルファマスク用1/2

		private int alphaMaskThresholdID; // _AlphaMaskThreshold

		/*************************************************
		 * Serialize Fields
		 *************************************************/

		// アルファマスク用2/2

		[Header("Pattern Mask")]
		public Vector2 maskScale = new Vector2(1f, 1f);
		public Vector2 maskOffset = new Vector2(0f, 0f);
		/// <summary>
		/// The Range attribute limits only the inspector slider; values written from script are not
		/// clamped.
		/// </summary>
		[Range(0.001f, 5f)] public float alphaMaskBlur = 0.010f;

		// アルファマスク用1/1

		/*************************************************
		 * private fields
		 *************************************************/

		private const string MATERIAL_MASK = "_AlphaMaskTex";

		// アルファマスク用1/2

		private Vector2 prevMaskScale;
		private Vector2 prevMaskOffset;

		private float prevAlphaMaskThreshold;
		private float prevAlphaMaskBlur;

		private int alphaMaskBlurID; // _AlphaMaskBlur

		/*************************************************
		 * Mono functions
		 *************************************************/

		private void Awake()
		{
			// Awake runs before OnEnable, so these IDs are ready when OnEnable reads the shared
			// material.
			alphaMaskThresholdID = Shader.PropertyToID("_AlphaMaskThreshold");
			alphaMaskBlurID = Shader.PropertyToID("_AlphaMaskBlur");
		}

		private void OnEnable()
		{
			var mat = GetSharedMaterial();
			if (mat != null)
			{
				prevMaskScale = mat.GetTextureScale(MATERIAL_MASK);
				prevMaskOffset = mat.GetTextureOffset(MATERIAL_MASK);

				prevAlphaMaskThreshold = mat.GetFloat(alphaMaskThresholdID);
				prevAlphaMaskBlur = mat.GetFloat(alphaMaskBlurID);
			}
		}

		private void Update()
		{
			// Example: the shared material has blur 0.01 and the inspector says 0.5. OnEnable
			// stores 0.01, so this check is true; the widget is marked changed, and
			// UpdateShaderData writes 0.5 and stores it, so later frames skip both steps.
			if (shaderPropertyIsChanged())
			{
				MarkAsChanged();
			}

			UpdateShaderData(GetRenderingMaterial());
		}

		/// <summary>
		/// UI 用ランタイム・シェーダー値が変更されたかどうか
		/// </summary>
		private bool shaderPropertyIsChanged()
		{
			return prevMaskScale != maskScale
				|| prevMaskOffset != maskOffset
				|| prevAlphaMaskThreshold != alphaMaskThreshold
				|| prevAlphaMaskBlur != alphaMaskBlur;
		}

		/// <summary>
		/// UI 用ランタイム・シェーダー値を設定
		/// マテリアル自体に限っては、起動時と同じ値が入ってるとは限らない。
		/// 共有マテリアル上は、起動時の値であるが、
		/// レンダリング用のダイナミック・ランタイム・マテリアルの値は、
		/// NGUI のシーン以下のヒエラルキーが動的に変更した場合、
		/// 起動時と同じ値が入ってるとは限らない。
		/// ダイナミック・ランタイム・マテリアルは、NGUIマテリアル更新時に
		/// 同じ値を返してくるが、毎回新規インスタンスが生成されています。
		/// </summary>
		/// <param name="mat">Mat.</param>
		private void UpdateShaderData(Material mat)
		{
			// With no draw call yet, the previous values stay untouched, so the change stays
			// pending and MarkAsChanged repeats every frame until a rendering material appears.
			if (null == mat)
			{
				return;
			}

			if (prevMaskScale != maskScale)
			{
				prevMaskScale = maskScale;
				mat.SetTextureScale(MATERIAL_MASK, maskScale);
			}

			if (prevMaskOffset != maskOffset)
			{
				prevMaskOffset = maskOffset;
				mat.SetTextureOffset(MATERIAL_MASK, maskOffset);
			}

			if (prevAlphaMaskThreshold != alphaMaskThreshold)
			{
				prevAlphaMaskThreshold = alphaMaskThreshold;
				mat.SetFloat(alphaMaskThresholdID, alphaMaskThreshold);
			}

			if (prevAlphaMaskBlur != alphaMaskBlur)
			{
				prevAlphaMaskBlur = alphaMaskBlur;
				mat.SetFloat(alphaMaskBlurID, alphaMaskBlur);
			}
		}
	}
}
