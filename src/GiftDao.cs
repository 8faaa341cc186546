/*
 * Fetches the gift box from the stock receive API and caches the gift list and three status
 * counters in static fields. Using clears its done flag first, so each call sends a new request.
 * The response is read key by key with a switch, and keys it does not handle are ignored.
 * GiftBoxPopupList logs an error if read before a finished Using and returns an empty list instead
 * of null.
 */
using System.Collections;
using System.Collections.Generic;

public class GiftDao
{
    //--------------------------------------------------------------------------------------------
    //プロパティ
    //--------------------------------------------------------------------------------------------
    // ギフト一覧
    private static IList<GiftDto> giftBoxPopupList = null;
    /// <summary>
    /// ギフト受取状況(2:未受取の添付あり 1:全て受取済・期限内配布なし 0:全て受取済・期限内配布あり)
    /// </summary>
    private static int giftsAcquiredStatus = 0;
    // ポイント受け取り本数jsonデータ
    private static int acquiredPointsCount = 0;
    // ハート受け取り本数jsonデータ
    private static int acquiredHeartsCount = 0;
    //--------------------------------------------------------------------------------------------
    //ゲッター
    //--------------------------------------------------------------------------------------------
    // ギフト一覧取得
    public static IList<GiftDto> GiftBoxPopupList { get {
        // init logs if no Using has finished and creates an empty list if none exists yet.
        init();
        return giftBoxPopupList; }
    }
    // ギフト受取状況取得
    public static int GiftsAcquiredStatus { get {
        // Returns 0 until a response carries a non-null "gifts_acquired_status"; the point and
        // heart counts behave the same way for their keys.
        return giftsAcquiredStatus;
    }
    }
    // ポイント受け取り本数jsonデータ
    public static int AcquiredPointsCount { get { return acquiredPointsCount; } }
    // ハート受け取り本数jsonデータ
    public static int AcquiredHeartsCount { get { return acquiredHeartsCount; } }
    //--------------------------------------------------------------------------------------------
    //メソッド
    //--------------------------------------------------------------------------------------------
    /// <summary>
    /// 初期化
    /// </summary>
    private static void init()
    {
        //Using完了チェック
        if (!isDone) {
            // Only logs; the getter still returns the current list.
            UnityEngine.Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }

        //未作成なら空リストを作成
        if (null == giftBoxPopupList) {
            //ギフト一覧
            giftBoxPopupList = new List<GiftDto>();
        }
    }

    //--------------------------------------------------------------------------------------------
    //準備処理
    //--------------------------------------------------------------------------------------------
    //完了フラグ
    private static bool isDone = false;

    /// <summary>
    /// ギフト一覧取得
    /// </summary>
    /// <param name="sendDic">送信データ</param>
    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        // Clearing the flag first means the cache is always refreshed, and getters read during the
        // request log the error.
        isDone = false;

        //2回目以降は終了
        if (isDone) {
            // The flag was just cleared, so execution always continues to the request.
            yield break;
        }

        //--------------------------------------------------------------------------------------------
        //リクエスト送信
        //--------------------------------------------------------------------------------------------
        string responseData = string.Empty;
        //送信
        IEnumerator process = CommonWebRequest.Api(
            "/api/stock_receive_api.php",
            sendDic,
            response => { responseData = response; },
            true
        );

        //リクエストが終わるまで待つ
        while (process.MoveNext()) {
            // Steps the request by hand, yielding one frame per step until it completes.
            yield return null;
        }

        //データが空の場合は終了
        if (string.IsNullOrEmpty(responseData)) {
            // An empty response leaves isDone false and keeps the previous list and counters.
            yield break;
        }

        //--------------------------------------------------------------------------------------------
        //レスポンスデータ処理
        //--------------------------------------------------------------------------------------------
        //クラスごとに別れたデータをDictionary型で取り出す
        IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        // Only KeyNotFoundException, such as one from a GiftDto missing a field, is caught; other
        // exceptions end the coroutine before isDone is set.
        try {
            //ギフト一覧
            foreach (KeyValuePair<string, object> dataCache in responseDataDic) {
                // Switching on each key means the order of keys in the JSON does not matter.
                switch (dataCache.Key) {
                    case "gift_box_list":
                        // A JSON null gift list replaces the old list with an empty one, so
                        // earlier gifts disappear.
                        if (null != dataCache.Value) {
                            //キャッシュデータをリスト取得
                            System.Collections.IList rootCache = dataCache.Value as System.Collections.IList;
                            //大枠確保
                            giftBoxPopupList = new List<GiftDto>(rootCache.Count);
                            //ジャンルリスト全回生成
                            foreach (IDictionary<string, object> poolData in rootCache) {
                                // The foreach casts each element to a dictionary; a null element
                                // yields a GiftDto with default fields, while a non-object element
                                // throws InvalidCastException.
                                giftBoxPopupList.Add(new GiftDto(poolData));
                            }
                        } else {
                            // 空データ
                            giftBoxPopupList = new List<GiftDto>();
                        }
                        break;

                    case "gifts_acquired_status":
                        if (null != dataCache.Value) {
                            // A null value keeps the previous status instead of resetting it to 0.
                            giftsAcquiredStatus = System.Convert.ToInt32(dataCache.Value);
                        }
                        break;

                    //ポイント受け取り本数jsonデータ
                    case "acquired_points_count":
                        if(null != dataCache.Value){
                            // Convert.ToInt32 accepts the boxed number from JSON or a numeric
                            // string.
                            acquiredPointsCount = System.Convert.ToInt32(dataCache.Value);
                        }
                        break;

                    //ハート受け取り本数jsonデータ
                    case "acquired_hearts_count":
                        if (null != dataCache.Value) {
                            // Like the other counters, an absent or null value leaves the last
                            // count in place.
                            acquiredHeartsCount = System.Convert.ToInt32(dataCache.Value);
                        }
                        break;

                }
            }
            // Set once every key has been processed without a missing-field error.
            isDone = true;
        } catch (System.Collections.Generic.KeyNotFoundException ex) {
            // The message blames a changed interface because a missing key in GiftDto raises this
            // exception.
            UnityEngine.Debug.LogError("ギフトボックスデータ取得失敗（インターフェースが異なる）");
            UnityEngine.Debug.LogError(ex.StackTrace);
        }

        


        // Also runs after a caught KeyNotFoundException, so the list built up to the failing entry
        // is served as complete.
        isDone = true;
    }
      
}
