/*
 * Sends a gift-receive request to /api/stock_receive_api.php and keeps the outcome in one static
 * result object that every caller shares. Using must run as a coroutine until it finishes before
 * AcquiredAllGiftsResult is read. The isDone flag tracks this, and any read made while it is false
 * forces the status to 0. An empty or unparsable response also sets status 0 and marks the call as
 * done.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// stock_receive_api通信用Dao
/// </summary>
public class AcquireAllGiftsDao {
	// 通信完了済みかどうか
	private static bool isDone = false;
	// 通信結果
	private static AcquiredAllGiftsDto acquiredAllGiftsResult;
	// STATUS_ERROR: 0
	private static int STATUS_ERROR = 0;

	public AcquireAllGiftsDao() {
	}

	public static AcquiredAllGiftsDto AcquiredAllGiftsResult {
		get {
			// init runs on every read, so a read made before completion overwrites the status with
			// STATUS_ERROR even when other fields were already set.
			init();
			return AcquireAllGiftsDao.acquiredAllGiftsResult;
		}
	}

	// 初期化
	private static void init() {
		// 通信結果を初期化
		if (AcquireAllGiftsDao.acquiredAllGiftsResult == null) {
			acquiredAllGiftsResult = new AcquiredAllGiftsDto();
		}

		// まだ通信中でデータをget使用とした場合はエラーを決め打ちで返す
		if (!isDone) {
			Debug.LogError("通信終了前に通信結果を取得しようとしたためエラー");
			acquiredAllGiftsResult.SetAcquiredAllGiftsDto("gifts_acquired_status", (object)STATUS_ERROR);
		}
	}

	/// <summary>
	/// 通信用のヘルパー
	/// </summary>
	/// <returns>The using.</returns>
	/// <param name="sendDictinary">送信パラメータ</param>
	public static IEnumerator Using(Dictionary<string, object> sendDictinary) {
		// Cleared first so that reads made while the request is running take the error path in
		// init.
		isDone = false;

		// 通信結果
		AcquireAllGiftsDao.acquiredAllGiftsResult = new AcquiredAllGiftsDto();

		//  通信が進み、ここに結果が代入される事を期待する
		string responseData = string.Empty;

		// 通信コルーチン開始
		IEnumerator process = CommonWebRequest.Api(
			"/api/stock_receive_api.php",
			sendDictinary,
			delegate(string response) {
				responseData = response;
			}
		);
		// Steps the request coroutine by hand, one frame per step, so responseData is only filled
		// by the time MoveNext returns false.
		while (process.MoveNext()) {
			yield return null;
		}
		
		// データが取れなかった場合はエラー
		if (string.IsNullOrEmpty(responseData)) {
			Debug.LogError ("通信処理のレスポンスデータが取れていないためエラー");
			isDone = true;
			acquiredAllGiftsResult.SetAcquiredAllGiftsDto("gifts_acquired_status", (object)STATUS_ERROR);
			yield break;
		}

		// サーバからのレスポンスデータをDictionaryにしておく
		IDictionary<string, object> responseDataDictionary = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		if (responseDataDictionary == null) {
			Debug.LogError("通信処理の受信パラメータのパース結果がnullなためエラー");
			isDone = true;
			acquiredAllGiftsResult.SetAcquiredAllGiftsDto("gifts_acquired_status", (object)STATUS_ERROR);
			yield break;
		}
		
		// 取得
		foreach(var pair in responseDataDictionary) {
			// 未受け取りのギフトリストは現状利用しないため、ギフト受け取りに問題があってもテーブルデータをナルセットしない
			if (pair.Key != "gift_box_list" && pair.Value != null) {
				acquiredAllGiftsResult.SetAcquiredAllGiftsDto(pair.Key, pair.Value);
			}
		}

		// Set here only on success; the two error exits set it themselves before yield break.
		isDone = true;
	}
}
