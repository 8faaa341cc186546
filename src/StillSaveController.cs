using UnityEngine;
using System;
using SolteDor;

/// <summary>
/// スチル画像を保存するクラス
/// </summary>
public class StillSaveController : MonoBehaviour {
	private bool IsFinish = false;
	public string StillUrl{get;set;}

	/// <summary>
	/// 各プラットフォームごとの保存先のコールバックで返された
	/// 処理の成否を引数にして、完了する
	/// </summary>
	public Action<bool> Callback {get;set;}

	/// <summary>
	/// 初期化処理
	/// </summary>
	private void Start() {
	}


	/// <summary>
	/// 保存ボタンが押された時の処理
	/// </summary>
	public void OnSaveButton() {
		try {
			Finish(true);
		} catch (Exception ex) {
			Debug.LogException(ex);
			Finish(false);
		}
	}

	/// <summary>
	/// プラットフォームコールバック用の依存関係処理
	/// </summary>
	public bool IsDestroy() {
		// This returns true once Finish has run, on both success and failure.
		return IsFinish;
	}

	/// <summary>
	/// オブジェクトの保存処理を終了する
	/// </summary>
	private void Finish(bool result) {
		Debug.Log("==unity==PluginCallback3:" + result);
		// The flag is set before the callback, so a callback that queries IsDestroy already sees
		// true.
		IsFinish = true;
		if (Callback != null) {
			Callback(result);
		}
	}
}
