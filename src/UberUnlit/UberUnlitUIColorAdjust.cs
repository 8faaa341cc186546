/*
 * Applies three color adjustments to the sibling UITexture's shader: an HSV shift, a grayscale
 * tint and an inverse-color intensity. As in the alpha-mask and pattern components, OnEnable seeds
 * previous values from the shared material, and Update marks the widget changed when any inspector
 * value differs. UpdateShaderData then writes only the differing values into the NGUI draw-call
 * material.
 */
using UnityEngine;

// ---------------------------------------------
// Uber Material for Unlit (Color Adjust Set)
// 色補正セット
// ---------------------------------------------

namespace UberUnlit
{
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	public class UberUnlitUIColorAdjust : UberUnlitUIBase
	{
		/*************************************************
		 * shader properties
		 *************************************************/

		// 色補正セット用1/3

		private int HSVShiftID; // _HSVShift

		// 色補正セット用1/3

		private int glayScaleColorTintID; // _GlayScaleColorTint

		/*************************************************
		 * Serialize Fields
		 *************************************************/

		// 色補正セット用2/3

		[Header("HSV Color")]
		public Vector3 HSVShift = new Vector3(0f, 1f, 1f);

		// 色補正セット用3/3

		[Header("GlayScale")]
		public Color glayScaleColorTint = new Color(0.5f, 0.5f, 0.5f, 0f);

		// エフェクト専用1/1
		// invカラーエフェクト

		[Header("Inverse Color")]
		[Range(0, 1)] public float invColorIntensity;

		// エフェクト専用1/3

		private int invColorIntensityID; // _InvColorIntensity


		/*************************************************
		 * private fields
		 *************************************************/

		// 色補正セット用1/3

		private Vector3 prevHSVShift;

		// 色補正セット用1/3

		private Color prevGlayScaleColorTint;

		// エフェクト専用1/1

		private float prevInvColorIntensity;

		/*************************************************
		 * Mono functions
		 *************************************************/

		private void Awake()
		{
			// Resolved in Awake because OnEnable, which runs after it, already reads these
			// properties.
			HSVShiftID = Shader.PropertyToID("_HSVShift");
			glayScaleColorTintID = Shader.PropertyToID("_GlayScaleColorTint");
			invColorIntensityID = Shader.PropertyToID("_InvColorIntensity");
		}

		private void OnEnable()
		{
			// 変数初期化(復帰時)
			var mat = GetSharedMaterial();
			if (mat != null)
			{
				Vector4 HSV = mat.GetVector(HSVShiftID);
				// The shader property is a four-component vector; only x, y and z are kept, so the
				// stored value compares directly with the Vector3 field.
				prevHSVShift = new Vector3(HSV.x, HSV.y, HSV.z);

				// Colors compare component by component, so a tint equal to the material's value
				// is not rewritten.
				prevGlayScaleColorTint = mat.GetColor(glayScaleColorTintID);

				prevInvColorIntensity = mat.GetFloat(invColorIntensityID);
			}
		}

		// マテリアルを直接書き換えていると反映しない作りとなっている
		private void Update()
		{
			if (shaderPropertyIsChanged())
			{
				MarkAsChanged();
			}

			// Called even when nothing changed; it then finds every previous value equal to its
			// field and writes nothing.
			UpdateShaderData(GetRenderingMaterial());
		}

		/// <summary>
		/// UI 用ランタイム・シェーダー値が変更されたかどうか
		/// </summary>
		private bool shaderPropertyIsChanged()
		{
			return prevHSVShift != HSVShift
					|| prevGlayScaleColorTint != glayScaleColorTint
					|| prevInvColorIntensity != invColorIntensity;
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
		/// <param name="mat">マテリアル</param>
		private void UpdateShaderData(Material mat)
		{
			if (null == mat)
			{
				return;
			}

			// 色補正セット用2/3

			if (prevHSVShift != HSVShift)
			{
				prevHSVShift = HSVShift;
				// The fourth component is written as 0, matching how OnEnable drops it.
				mat.SetVector(HSVShiftID, new Vector4(prevHSVShift.x, prevHSVShift.y, prevHSVShift.z, 0));
			}

			// 色補正セット用3/3

			if (prevGlayScaleColorTint != glayScaleColorTint)
			{
				prevGlayScaleColorTint = glayScaleColorTint;
				// The Color converts implicitly to a Vector4 of r, g, b, a, so the default tint
				// goes out as (0.5, 0.5, 0.5, 0).
				mat.SetVector(glayScaleColorTintID, glayScaleColorTint);
			}

			// エフェクト専用1/1

			if (prevInvColorIntensity != invColorIntensity)
			{
				prevInvColorIntensity = invColorIntensity;
				mat.SetFloat(invColorIntensityID, invColorIntensity);
			}
		}
	}
}
