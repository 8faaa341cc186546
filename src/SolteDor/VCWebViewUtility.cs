/*
 * Creates WebViewObject instances and sets their margins so the web view sits centred on the
 * screen. VCSetViewSize first fits a box of the given aspect ratio, 9:16 by default, inside the
 * screen. It then scales that box by viewHeight/854 and viewWidth/480 and turns the leftover space
 * into equal side margins, plus top and bottom margins shifted by alignTop. VCSetMargines instead
 * applies fixed fractions of the screen height and of a width derived from that height.
 */
using UnityEngine;
using System;

namespace SolteDor
{
	/// <summary>
	/// WebView生成
	/// </summary>
	public static class VCWebViewUtility
	{
		/// <summary>
		/// WebViewを生成する
		/// </summary>
		/// <returns>The object.</returns>
		/// <param name="callback">JSからのコールバック先</param>
		public static WebViewObject CreateObject(Action<string> callback = null)
		{
			// Time.time in the name separates objects created at different times, but two created
			// in the same frame share a name.
			var go = new GameObject("VCWebViewObject_" + Time.time);
			var webViewObject = go.AddComponent<WebViewObject>();
			// Init gets only the JS callback. Size is set afterwards with VCSetViewSize or
			// VCSetMargines.
			webViewObject.Init(callback: callback);
			return webViewObject;
		}

		// 引数の比率とサイズに合わせてサイズを設定する この関数が主にWebView表示サイズ作成を担う
		/// <summary>
		/// WebViewのサイズと位置を調整する.
		/// </summary>
		/// <param name="obj">WebViewの生成オブジェクト</param>
		/// <param name="aspectRatio_W">横の比率</param>
		/// <param name="aspectRatio_H">縦の比率</param>
		/// <param name="viewHeight">ビューの高さ</param>
		/// <param name="viewWidth">ビューの幅</param>
		/// <param name="alignTop">上寄せ位置  上に下がるほど+の値=上になります。- ビューのBottomになります</param>
		public static void VCSetViewSize(this WebViewObject obj, int aspectRatio_W = 9, int aspectRatio_H = 16, float viewHeight = 634f, float viewWidth = 400f, float alignTop = 0)
		{
			float height = Screen.height;
			float width = Screen.width;

			// 入力された比率に対しての画面スケールを算出
			float liquidRatio_H = aspectRatio_H;
			float liquidRatio_V = aspectRatio_W;

			float tmpLarge = 0;
			float tmpShort = 0;

			float tmpHToV = 0;
			float tmpHToH = 0;

			// スクリーンの方向
			bool isVartical = false;
			// A square screen, with width equal to height, takes the landscape branch.
			if (width < height)
			{
				// 縦の場合
				// 横、縦の比率を調査
				tmpHToH = width / height;
				tmpHToV = liquidRatio_V / liquidRatio_H;

				tmpLarge = height;
				tmpShort = width;
				isVartical = true;
			}
			else
			{
				// 横の場合
				// 横、縦の比率を調査
				tmpHToH = height / width;
				tmpHToV = liquidRatio_H / liquidRatio_V;

				tmpLarge = width;
				tmpShort = height;
			}

			// 画面サイズからそれぞれのリキッド比率に合わせてサイズを割り出す
			float liquidSizeWidth = 0;
			float liquidSizeHeight = 0;
			float liquidShortSize = 0;
			float liquidLargeSize = 0;
			// Fits the ratio box to whichever screen side limits it. On a 9:16 portrait of
			// 1080x1920 both ratios are 0.5625, so the box is 1080 wide and 1080/9*16 = 1920 tall.
			// On 1536x2048, 0.75 > 0.5625, so the height is kept and the width becomes 2048/16*9 =
			// 1152. In portrait, liquidShortSize ends up holding the box height and
			// liquidLargeSize its width.
			if (isVartical)
			{
				// 縦の場合の辺固定
				if (tmpHToH <= tmpHToV)
				{
					// Width固定
					liquidSizeHeight = (tmpShort / liquidRatio_V * liquidRatio_H);
					liquidShortSize = liquidSizeHeight;
					liquidLargeSize = tmpShort;
				}
				else
				{
					// Height固定
					liquidSizeWidth = (tmpLarge / liquidRatio_H * liquidRatio_V);
					liquidShortSize = tmpLarge;
					liquidLargeSize = liquidSizeWidth;
				}
			}
			else
			{
				// 横の場合の辺固定
				if (tmpHToH <= tmpHToV)
				{
					// Width固定
					liquidSizeHeight = (tmpShort / liquidRatio_H * liquidRatio_V);
					liquidShortSize = tmpShort;
					liquidLargeSize = liquidSizeHeight;
				}
				else
				{
					// Height固定
					liquidSizeWidth = (tmpLarge / liquidRatio_V * liquidRatio_H);
					liquidShortSize = liquidSizeWidth;
					liquidLargeSize = tmpLarge;
				}
			}

			// ビューサイズからリキッド画面に合わせて
			float viewDefaultHeight = viewHeight / 854f ;
			float viewDefaultWidth = viewWidth / 480f ;
			float liquidReSizeShort = liquidShortSize * viewDefaultHeight;
			float liquidReSizeLarge = liquidLargeSize * viewDefaultWidth;

			// まずリキッド画面からスペースとる
			float liquidSpaceShort = (height - liquidReSizeShort) / 2;
			float liquidSpaceLarge = (width - liquidReSizeLarge) / 2;

			// Marginをアサイン
			float tmpMargineWidth = liquidSpaceLarge;
			float targetTop = 0;
			float targetBottom = 0;

			// alignTop uses the same 854 scale as the height. On 1080x1920, alignTop 50 gives
			// 50/854*1920 ≈ 112.4, moving the margins to top ≈ 134.9 and bottom ≈ 359.7, so
			// positive values raise the view.
			float alignTopcalc = (alignTop / 854f) * liquidShortSize;
			targetTop = liquidSpaceShort - alignTopcalc;
			targetBottom = liquidSpaceShort + alignTopcalc;

			// The int casts truncate, so positive fractional margins round down, e.g. 247.3
			// becomes 247.
			obj.SetMargins((int)tmpMargineWidth, (int)targetTop, (int)tmpMargineWidth, (int)targetBottom);
		}

		/// <summary>
		/// マージンとして等倍で設定する。画像の比率と考えず固定値なので、比率が変わると表示が変わるので注意する:テスト用
		/// </summary>
		/// <param name="obj">Object.</param>
		/// <param name="aspectRatio_W">Aspect Ratio_W.</param>
		/// <param name="aspectRatio_H">Aspect Ratio_H.</param>
		/// <param name="topMargin">Top Margin.</param>
		/// <param name="bottomMargin">Bottom Margin.</param>
		/// <param name="widthMargin">Width Margin.</param>
		[Obsolete("マージン設定ではなく、VCSetViewSizeにて表示サイズ設定をお勧めします.")]
		public static void VCSetMargines(this WebViewObject obj, int aspectRatio_W = 9, int aspectRatio_H = 16, float topMargin = 0.122f, float bottomMargin = 0.121f, float widthMargin = 0.0765f)
		{
			// Screen.height and aspectRatio_H are both int, so the division truncates before the
			// multiply. For 1920 this gives 1920/16*9 = 1080, making the margins top 234, bottom
			// 232 and sides 82 on a 1080-wide screen.
			float height = Screen.height;
			float width = Screen.height / aspectRatio_H * aspectRatio_W;
			float offsetWidth = (Screen.width - width) / 2;
			float calcTopMargin = height * topMargin;
			float calcBottomMargin = height * bottomMargin;
			float calcWidthMargin = width * widthMargin + offsetWidth;
			obj.SetMargins((int)calcWidthMargin, (int)calcTopMargin, (int)calcWidthMargin, (int)calcBottomMargin);
		}
	}
}
