/*
 * Locks the screen orientation through Unity's Screen settings and keeps the last requested
 * orientation in a static field, which IsScreenPortrait reads back. That field reports the last
 * call to Set, not the device's actual orientation.
 */
using UnityEngine;

/// <summary>
/// 画面の向きの設定。縦画面（通常画面）と横画面（ストーリー再生・動画）を切り替える
/// </summary>
public class SetResolution {

	public enum Resolution {
		Portrait,
		Landscape,
	}

	/// <summary>
	/// 最後に設定した向き
	/// </summary>
	private static Resolution mResolution = Resolution.Portrait;

	/// <summary>
	/// 画面の向きを固定する
	/// </summary>
	public static void Set(Resolution resolution) {
		mResolution = resolution;
		if (resolution == Resolution.Portrait) {
			Screen.autorotateToLandscapeLeft = false;
			Screen.autorotateToLandscapeRight = false;
			Screen.autorotateToPortrait = true;
			Screen.autorotateToPortraitUpsideDown = false;
			Screen.orientation = ScreenOrientation.Portrait;
		} else {
			Screen.autorotateToPortrait = false;
			Screen.autorotateToPortraitUpsideDown = false;
			Screen.autorotateToLandscapeLeft = true;
			Screen.autorotateToLandscapeRight = true;
			// Landscape starts fixed to LandscapeLeft. ResetFirstLeftOrientation later switches to
			// AutoRotation, which turns only between the two landscape sides enabled just above.
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		}
	}

	/// <summary>
	/// 横画面にする。まず左向きに固定する
	/// </summary>
	public static void SettingFirstLeftOrientation() {
		Set(Resolution.Landscape);
	}

	/// <summary>
	/// 左向きの固定を解き、横向きの中で自動回転させる
	/// </summary>
	public static void ResetFirstLeftOrientation() {
		Set(Resolution.Landscape);
		Screen.orientation = ScreenOrientation.AutoRotation;
	}

	/// <summary>
	/// 縦画面かどうか
	/// </summary>
	public static bool IsScreenPortrait() {
		return mResolution == Resolution.Portrait;
	}
}
