/*
 * Holds values across scene changes in a static dictionary keyed by SessionDataKey. Set wraps each
 * value in a SessionDataObject of its static type, and Get unwraps by casting to that same generic
 * type, so reading back needs the exact type used when storing. A type mismatch is logged and the
 * default (or the given defaultValue) is returned instead of throwing. Delete and DeleteAll remove
 * entries, and ScenarioSessionDataClear resets the scenario-related keys together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// シーン遷移で保持すべき値をセットするクラス
/// </summary>
public class SessionData {

	/// <summary>
	/// 保持データ群。キーに対して型はObject型
	/// </summary>
	static private IDictionary<SessionDataKey, object> dataMap = new Dictionary<SessionDataKey, object>();

	/// <summary>
	/// 保持対象のデータ保持クラス
	/// </summary>
	/// <typeparam name='T'>保持対象のデータ型</typeparam>
	private class SessionDataObject<T> {
		/// <summary>
		/// 保持している値
		/// </summary>
		private T data;

		/// <summary>
		/// データ初期化
		/// </summary>
		public SessionDataObject(T data) {
			// The value is fixed at construction; there is no setter, so changing it means Set
			// replacing the wrapper.
			this.data = data;
		}

		/// <summary>
		/// データ取得
		/// </summary>
		/// <value><remarks>属性なし（読み書き）とReadOnly（読み取り専用）を使い分けることで、getterのみと限定できる</remarks>.</value>
		public T Data {
			get {
				return this.data;
			}
		}
	}

	//* public

	/// <summary>
	/// 引数のデータをデータ群へ格納（上書き）
	/// </summary>
	/// <param name='key'>格納キー</param>
	/// <param name='data'>格納する型</param>
	/// <typeparam name='T'>引数の格納する型と同じ</typeparam>
	public static void Set<T> (SessionDataKey key, T data) {
		// Overwriting builds a new wrapper, so a key may change type between calls.
		SessionDataObject<T> obj = new SessionDataObject<T> (data);
		if (dataMap.ContainsKey (key)) {
			dataMap [key] = obj;
		} else {
			dataMap.Add (key, obj);
		}
	}

	/// <summary>
	/// キーから値を取得する（キーがない場合と型が異なる場合は、返り値のNullによるが、nullの場合）
	/// </summary>
	/// <param name='key'>対象キー</param>
	/// <typeparam name='T'>指定キーで格納されていた型</typeparam>
	public static T Get<T> (SessionDataKey key) {
		if (dataMap.ContainsKey (key)) {
			try {
				// The cast needs the exact generic type: after Set<int>(key, 5), Get<float>(key)
				// throws InvalidCastException, logs the error and returns 0f.
				return ((SessionDataObject<T>)dataMap [key]).Data;
			} catch (System.InvalidCastException) {
				Debug.LogError ("【SessionData】保持データと要求データの型が異なります：" + key.ToString ());
			}
		}
		// A missing key and a type mismatch both end here, so a default result can't tell those
		// cases from a stored default value.
		return default(T);
	}
	
	/// <summary>
	/// キーから値を取得する（キーがない場合と型が異なる場合は、defaultValueによるdefaultの場合）
	/// </summary>
	/// <param name='key'>対象キー</param>
	/// <typeparam name='T'>指定キーで格納されていた型</typeparam>
	public static T Get<T> (SessionDataKey key, T defaultValue) {
		if (dataMap.ContainsKey (key)) {
			try {
				return ((SessionDataObject<T>)dataMap [key]).Data;
			} catch (System.InvalidCastException) {
				Debug.LogError ("【SessionData】保持データと要求データの型が異なります：" + key.ToString ());
			}
		}
		// Unlike the other overload, a missing key or a type mismatch gives the caller's value
		// rather than default(T).
		return defaultValue;
	}

	/// <summary>
	/// キー情報に対する格納データを削除する（データ群から削除する）
	/// </summary>
	/// <param name='key'>対象キー</param>
	public static void Delete(SessionDataKey key) {
		// Deleting a key that isn't present does nothing.
		if (dataMap.ContainsKey (key)) {
			dataMap.Remove(key);
		}
	}

	/// <summary>
	/// すべての格納データを削除する（データ群をクリアしてすべて削除する）
	/// </summary>
	public static void DeleteAll() {
		dataMap.Clear();
	}

	// シナリオ系のセッション情報をクリア
	public static void ScenarioSessionDataClear() {
		SessionData.Delete(SessionDataKey.SCRIPT_ID);
		SessionData.Delete(SessionDataKey.STORY_TITLE_ID);
		SessionData.Delete(SessionDataKey.STORY_GSTORY_ID);
		SessionData.Delete(SessionDataKey.STORY_SCENARIO_ID);
		SessionData.Delete(SessionDataKey.STORY_CHAPTER_ID);
		SessionData.Delete(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID);
		SessionData.Delete(SessionDataKey.SCORE_BASE_LIST);//読みもの
		// These keys are stored with explicit values rather than deleted, so Get<int> returns
		// them, for example int.MinValue for SCORE, instead of falling back to 0 or a caller's
		// default.
		SessionData.Set<int>(SessionDataKey.NEXT_CHAPTER_ID, 0);
		SessionData.Set<int>(SessionDataKey.CHAPTER_ID, 0);
		SessionData.Set<int>(SessionDataKey.SCORE, int.MinValue);
		SessionData.Set<int>(SessionDataKey.BRANCH_SCORE, 9);
	}
}
