/*
 * Feeds a pattern overlay to the sibling UITexture's shader: a pattern texture with scale, offset,
 * tint and angle, plus a pattern mask with its own scale, offset, angle, threshold and blur. The
 * mask texture itself is not driven here; only its scale and offset are. OnEnable copies the
 * material's current values into the previous-value fields. Update marks the widget changed if any
 * of the ten inspector values differs from them, and UpdateShaderData writes each differing value
 * to the NGUI draw-call material and records it.
 */
using UnityEngine;

// ---------------------------------------------
// Uber Material for Unlit (Pattern Set)
// パターンセット
// ---------------------------------------------

namespace UberUnlit
{
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	public class UberUnlitUIPattern : UberUnlitUIBase
	{
		/*************************************************
		 * shader properties
		 *************************************************/

		// パターンセット用1/4

		private int patternTextureID; 		// _PatternTex
		private int patternColorTintID; 	 // _PatternColorTint
		private int patternAngleID;		   // _PatternAngle

		// パターンセット用2/4

		private int patternMaskAngleID;	   // _PatternMaskAngle

		// アルファマスク用1/2

		private int patternMaskThresholdID;   // _PatternMaskThreshold
		private int patternMaskBlurID;		// _PatternMaskBlur

		/*************************************************
		 * Serialize Fields
		 *************************************************/

		// パターンセット用2/4
		// マスク部共用

		[Header("Pattern Texture")]
		public Texture patternTexture;
		/// <summary>
		/// Scale and offset map to the tiling and offset of _PatternTex and are set through the
		/// property name.
		/// </summary>
		public Vector2 patternScale = new Vector2(1f, 1f);
		public Vector2 patternOffset = new Vector2(0f, 0f);

		[Space]
		public Color patternColorTint = new Color(0.5f, 0.5f, 0.5f, 1f);
		/// <summary>
		/// The Range attribute constrains only the inspector slider; the angle is sent to the
		/// shader unchanged.
		/// </summary>
		[Range(-180, 180)] public float patternAngle;

		// パターンセット用3/4

		[Header("Pattern Mask")]
		public Vector2 maskScale = new Vector2(1f, 1f);
		public Vector2 maskOffset = new Vector2(0f, 0f);
		[Space]
		[Range(-180, 180)] 	   public float patternMaskAngle;

		// アルファマスク用2/2

		[Range(0, 1)] 		   public float patternMaskThreshold;
		/// <summary>
		/// The default blur of 0.010 sits inside the slider range; like the other ranges, it is not
		/// enforced on script writes.
		/// </summary>
		[Range(0.001f, 5f)]	   public float patternMaskBlur = 0.010f;

		/*************************************************
		 * private fields
		 *************************************************/

		private const string MATERIAL_PATTERN = "_PatternTex";
		private const string MATERIAL_MASK = "_PatternMaskTex";

		// パターンセット用1/4

		private Texture prevPatternTexture;
		private Vector2 prevPatternScale;
		private Vector2 prevPatternOffset;
		private Color prevPatternColorTint;
		/// <summary>
		/// Each previous-value field mirrors one inspector field and holds the value last written
		/// to, or read from, the material.
		/// </summary>
		private float prevPatternAngle;

		// パターンセット用2/4 マスク部共用

		private Vector2 prevMaskScale;
		private Vector2 prevMaskOffset;

		// パターンセット用2/4

		private float prevPatternMaskAngle;

		// アルファマスク用2/2

		private float prevPatternMaskThreshold;
		private float prevPatternMaskBlur;


		/*************************************************
		 * Mono functions
		 *************************************************/

		private void Awake()
		{
			// The texture's ID comes from the same name constant used for its scale and offset, so
			// all three stay tied to one property.
			patternTextureID = Shader.PropertyToID(MATERIAL_PATTERN);
			patternColorTintID = Shader.PropertyToID("_PatternColorTint");
			patternAngleID = Shader.PropertyToID("_PatternAngle");

			patternMaskAngleID = Shader.PropertyToID("_PatternMaskAngle");

			patternMaskThresholdID = Shader.PropertyToID("_PatternMaskThreshold");
			patternMaskBlurID = Shader.PropertyToID("_PatternMaskBlur");
		}

		private void OnEnable()
		{
			// 変数初期化(復帰時)
			var mat = GetSharedMaterial();
			if (mat != null)
			{
				// ランタイムで変更されていようと、起動時に代入された値
				// レンダリングは、プロパティなどが変更されて異なるインスタンスを取ってる可能性がある
				prevPatternTexture = mat.GetTexture(patternTextureID);
				prevPatternScale = mat.GetTextureScale(MATERIAL_PATTERN);
				prevPatternOffset = mat.GetTextureOffset(MATERIAL_PATTERN);
				prevPatternColorTint = mat.GetColor(patternColorTintID);
				prevPatternAngle = mat.GetFloat(patternAngleID);

				prevMaskScale = mat.GetTextureScale(MATERIAL_MASK);
				prevMaskOffset = mat.GetTextureOffset(MATERIAL_MASK);
				prevPatternMaskAngle = mat.GetFloat(patternMaskAngleID);

				prevPatternMaskThreshold = mat.GetFloat(patternMaskThresholdID);
				prevPatternMaskBlur = mat.GetFloat(patternMaskBlurID);
			}
		}

		// マテリアルを直接書き換えていると反映しない作りとなっている
		private void Update()
		{
			// Example: SetData on the reveal controller assigns a portrait to patternTexture. The
			// reference now differs from the stored one, so this frame marks the widget changed
			// and UpdateShaderData sets the new texture.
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
			// patternTexture compares as a Unity object, by instance, so assigning the same
			// texture again does not trigger a write.
			return prevPatternTexture != patternTexture
				|| prevPatternScale != patternScale
				|| prevPatternOffset != patternOffset
				|| prevPatternColorTint != patternColorTint
				|| prevPatternAngle != patternAngle
				|| prevMaskScale != maskScale
				|| prevMaskOffset != maskOffset
				|| prevPatternMaskAngle != patternMaskAngle
				|| prevPatternMaskThreshold != patternMaskThreshold
				|| prevPatternMaskBlur != patternMaskBlur;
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
			// Without a draw-call material, nothing is written or recorded, so any difference
			// stays pending and the widget is marked again each frame.
			if (null == mat)
			{
				return;
			}

			// パターンセット用1/4

			if (prevPatternTexture != patternTexture)
			{
				prevPatternTexture = patternTexture;
				// Clearing patternTexture to null also counts as a change and writes null to the
				// material.
				mat.SetTexture(patternTextureID, patternTexture);
			}

			if (prevPatternScale != patternScale)
			{
				prevPatternScale = patternScale;
				mat.SetTextureScale(MATERIAL_PATTERN, patternScale);
			}

			if (prevPatternOffset != patternOffset)
			{
				prevPatternOffset = patternOffset;
				mat.SetTextureOffset(MATERIAL_PATTERN, patternOffset);
			}

			if (prevPatternColorTint != patternColorTint)
			{
				prevPatternColorTint = patternColorTint;
				// The tint goes out as a Vector4 through Color's implicit conversion, keeping
				// alpha in w.
				mat.SetVector(patternColorTintID, patternColorTint);
			}

			if (prevPatternAngle != patternAngle)
			{
				prevPatternAngle = patternAngle;
				mat.SetFloat(patternAngleID, patternAngle);
			}

			// パターンセット用2/4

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

			if (prevPatternMaskAngle != patternMaskAngle)
			{
				prevPatternMaskAngle = patternMaskAngle;
				mat.SetFloat(patternMaskAngleID, patternMaskAngle);
			}

			// アルファマスク用2/2

			if (prevPatternMaskThreshold != patternMaskThreshold)
			{
				prevPatternMaskThreshold = patternMaskThreshold;
				mat.SetFloat(patternMaskThresholdID, patternMaskThreshold);
			}

			if (prevPatternMaskBlur != patternMaskBlur)
			{
				prevPatternMaskBlur = patternMaskBlur;
				mat.SetFloat(patternMaskBlurID, patternMaskBlur);
			}
		}
	}
}
