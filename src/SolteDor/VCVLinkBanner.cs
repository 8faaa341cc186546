/*
 * Wraps one banner entry from an API response dictionary. The constructor keeps the whole
 * dictionary for GetData and pulls out the image path and the link URL. GetTexture downloads the
 * image through VCDownloadUtility and hands the caller the texture, or null when the download did
 * not succeed. Click opens the link through VLinkPlugin together with the stored UID.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace SolteDor
{
	/// <summary>
	/// V-Linkバナークラス.
	/// </summary>
	public class VCVLinkBanner
	{
		/// <summary>
		/// テクスチャのURL
		/// </summary>
		/// <value>テクスチャのURL.</value>
		public string textureUrl { get { return imgPath; } }

		/// <summary>
		/// テクスチャを取得
		/// </summary>
		/// <returns>The texture.</returns>
		/// <param name="callback">コールバック Texture2Dの引数で返す</param>
		public IEnumerator GetTexture(Action<Texture2D> callback)
		{
			if( null == callback ) {
				Debug.LogError("【SOLTEDOR】Action is null");
				yield break;
			}

			// Set only by the download callback on a Success result. It stays null otherwise, so
			// callback(null) signals failure.
			Texture2D	texture = null;
			for( IEnumerator process = VCDownloadUtility.StartDownloadTexture2D( imgPath, null, (Core.VCDownloadRequest.ProgressInfo progress, Texture2D tex)=>{
				if( VCDownloadResult.Success == progress.GetResult() ) {
					texture = tex;
				}
			}); process.MoveNext() ;) {
				// Yields null each frame instead of passing on the inner enumerator's values.
				yield return null;
			}

			if( null == texture) {
				callback(null);
				yield break;
			}
			callback(texture);
		}

		public object GetData( string key )
		{
			if( null == bannerData ) {
				Debug.LogError("【SOLTEDOR】bannerData is null");
				return null;
			}

			// A missing key returns null rather than throwing, so callers cannot tell it apart
			// from a stored null.
			if( false == bannerData.ContainsKey(key) ) {
				return null;
			}

			return bannerData[key];
		}

		/// <summary>
		/// クリック処理.
		/// ブラウザを起動し、バナーリンクを開く.
		/// </summary>
		public void Click()
		{
			if( true == string.IsNullOrEmpty(loadUrl) ) {
				Debug.LogError("【SOLTEDOR】URL Not Found");
			}

			// Nothing is opened without a stored UID.
			string uid = VCPermanentData.GetData( VCPermanentData.KEY.UID );
			if( true == string.IsNullOrEmpty(uid) ) {
				Debug.LogError("【SOLTEDOR】UID Not Found");
				return;
			}

			VLinkPlugin.OpenStoreLink(loadUrl, 25.ToString(), 182.ToString(), uid);
		}

		#region コンストラクタ

		/// <summary>
		/// VCVLinkBanner constructor
		/// </summary>
		/// <param name="apiResponseData">API レスポンスデータ Dictionry形式</param>
		public VCVLinkBanner( Dictionary<string, object> apiResponseData )
		{
			bannerData = apiResponseData;

			// The (string) cast throws if the value exists but is not a string. On an early
			// return, imgPath and loadUrl stay empty while bannerData is still kept for GetData.
			if( false == bannerData.ContainsKey( "lead_img_path" ) || true == string.IsNullOrEmpty( (string)bannerData[ "lead_img_path" ] ) ) {
				Debug.LogError("【SOLTEDOR】lead_img_path Not Found");
				return;
			}

			if( false == bannerData.ContainsKey( "lead_url" ) || true == string.IsNullOrEmpty( (string)bannerData[ "lead_url" ] ) ) {
				Debug.LogError("【SOLTEDOR】lead_url Not Found");
				return;
			}

			imgPath			= bannerData[ "lead_img_path" ].ToString();
			loadUrl			= bannerData[ "lead_url" ].ToString();
		}

		#endregion
		#region private members
		// メンバ変数
		private				Dictionary<string, object> bannerData;		// 取得したバナーデータ
		/// <summary>
		/// Both URLs remain empty unless the constructor finds non-empty values for both keys.
		/// </summary>
		private				string						imgPath = string.Empty;		// テクスチャURL
		private				string						loadUrl = string.Empty;		// バナーリンク先URL
		#endregion
	}
}
