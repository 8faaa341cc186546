using UnityEngine;

// ---------------------------------------------
// Uber Material for Unlit
// ---------------------------------------------

namespace UberUnlit
{
	/// <summary>
	/// Base for the shader-helper components. It finds the UITexture on the same object and returns
	/// its shared and rendering materials.
	/// </summary>
	public class UberUnlitUIBase : MonoBehaviour
	{
		private UITexture uiTexture;

		/// <summary>
		/// UITexture コンポーネントをキャッシュ
		/// </summary>
		private void CacheRenderTarget()
		{
			if (uiTexture != null)
			{
				return;
			}
			uiTexture = GetComponent<UITexture>();
		}

		/// <summary>
		/// アタッチされている UITexture から共有マテリアルを取得
		/// </summary>
		/// <returns>共有マテリアル</returns>
		protected Material GetSharedMaterial()
		{
			// Returns null when there is no UITexture, so callers must check for null.
			CacheRenderTarget();

			return uiTexture != null ?
				uiTexture.material : null;
		}

		/// <summary>
		/// アタッチされている UITexture からレンダリングに使っているマテリアルを取得
		/// </summary>
		/// <returns>レンダリング用マテリアル</returns>
		protected Material GetRenderingMaterial()
		{
			CacheRenderTarget();

			// The dynamic material exists only once NGUI has put the widget into a draw call.
			// Until then this returns null.
			return uiTexture != null && uiTexture.drawCall != null ?
				uiTexture.drawCall.dynamicMaterial : null;
		}

		/// <summary>
		/// UITexture の変更フラグを設定する。
		/// これにより、UITexture はマテリアルの手動再更新を行う
		/// </summary>
		protected void MarkAsChanged()
		{
			CacheRenderTarget();

			if (uiTexture != null)
			{
				uiTexture.MarkAsChanged();
			}
		}

		private void OnDestroy()
		{
		}
	}
}
