/*
 * Fetches the coupon list from the server and caches it, along with an exchange item id, in static
 * fields. A caller runs Using as a coroutine with the request data. Using steps through the web
 * request, deserializes the JSON, and turns each entry of "coupon_list" into a GetCouponListDto.
 * isDone makes later Using calls return at once until Reset is called. Reading GetCouponList
 * before Using has finished logs an error, and the getter returns an empty list instead of null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// クーポンデータ取得
public class GetCouponListDao : MonoBehaviour {
    //--------------------------------------------------------------------------------------------
    //プロパティ
    //--------------------------------------------------------------------------------------------
    // クーポン一覧
    private static IList<GetCouponListDto> getCouponList = null;
    // クーポン交換ナス取得用ID
    private static int mExchangeGetItemId;
    //--------------------------------------------------------------------------------------------
    //ゲッター
    //--------------------------------------------------------------------------------------------
    // クーポン一覧
    public static IList<GetCouponListDto> GetCouponList { get {
        // init logs if Using has not finished and replaces a null list with an empty one, so
        // callers never get null.
        init();
        // Hands out the cached list itself, so anything a caller adds or removes changes the
        // cache.
        return getCouponList; }
    }
    //クーポン交換ナス取得用ID
    public static int MExchangeGetItemId { get { return mExchangeGetItemId; } }

    //--------------------------------------------------------------------------------------------
    //メソッド
    //--------------------------------------------------------------------------------------------
    /// <summary>
    /// 初期化
    /// </summary>
    private static void init() {
        //Using完了チェック
        if (!isDone) {
            // Only logs the error; whatever list is currently cached is still returned.
            Debug.LogError("DaoへのアクセスはUsing後!!");
        }

        //未作成なら空リストを作成
        if (null == getCouponList) {
            // クーポン一覧
            getCouponList = new List<GetCouponListDto>();
        }
    }

    //--------------------------------------------------------------------------------------------
    //準備処理
    //--------------------------------------------------------------------------------------------
    //完了フラグ
    static bool isDone = false;

    /// <summary>
    /// リスト初期化
    /// </summary>
    /// <returns>The using.</returns>
    /// <param name="sendDic">送信データ</param>
    public static IEnumerator Using(Dictionary<string, object> sendDic) {
        //2回目以降は終了
        if (isDone) {
            // Once loaded, the cached data is reused without a request until Reset clears the
            // flag.
            yield break;
        }

        //--初期化
        getCouponList = new List<GetCouponListDto>();

        //--------------------------------------------------------------------------------------------
        //リクエスト送信
        //--------------------------------------------------------------------------------------------
        string responseData = string.Empty;
        //送信
        IEnumerator process = CommonWebRequest.Api(
            "/api/get_coupon_list_api.php",
            sendDic,
            response => { responseData = response; },
            true
        );

        //リクエストが終わるまで待つ
        while (process.MoveNext()) {
            // Steps the request enumerator by hand and yields one frame per step, so this
            // coroutine waits without nesting the request in StartCoroutine.
            yield return null;
        }

        //データが空の場合は終了
        if (string.IsNullOrEmpty(responseData)) {
            // An empty response returns without setting isDone, so the next Using sends the
            // request again; the list stays the empty one created above.
            yield break;
        }

        //--------------------------------------------------------------------------------------------
        //レスポンスデータ処理
        //--------------------------------------------------------------------------------------------
        //クラスごとに別れたデータをDictionary型で取り出す
        IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        // Every exception is caught, including a NullReferenceException from a DTO built from a
        // null entry.
        try {
            // If deserialization did not produce a dictionary, nothing is read, but isDone is
            // still set.
            if (null != responseDataDic) {
                //クーポン一覧
                if (responseDataDic.ContainsKey("coupon_list")
                 && null != responseDataDic["coupon_list"]) {
                    // "coupon_list" is expected as a JSON object keyed per coupon; an array here
                    // casts to null and leaves the list empty.
                    IDictionary<string, object> couponList = responseDataDic["coupon_list"] as Dictionary<string, object>;
                    // The list is rebuilt only when the object is present, presized to its entry
                    // count.
                    if (null != couponList) {
                        // クーポンリスト作成
                        getCouponList = new List<GetCouponListDto>(couponList.Count);

                        //配列回数分追加する
                        foreach (KeyValuePair<string, object> result in couponList) {
                            // A non-object entry becomes null here, and the DTO constructor then
                            // throws when it indexes it; the list keeps the coupons added before
                            // that entry.
                            IDictionary<string, object> resultData = result.Value as IDictionary<string, object>;

                            // 別クラスで宣言した配列にデータを追加
                            getCouponList.Add(new GetCouponListDto(resultData, result.Key));
                        }
                    }
                }
                //クーポン交換ナス用ID
                if (responseDataDic.ContainsKey("m_exchange_get_item_id")
                 && null != responseDataDic["m_exchange_get_item_id"]) {
                    // Convert.ToInt32 accepts a boxed number or numeric string; an absent key
                    // keeps the id from the previous load.
                    mExchangeGetItemId =System.Convert.ToInt32(responseDataDic["m_exchange_get_item_id"]);
                }
            }
            // Marks success only when parsing finished without an exception.
            isDone = true;
        } catch (Exception ex) {
            //何かしらエラーしてる場合

            Debug.LogError("何かしらエラーしてます。");
            // The error is logged and the coroutine goes on to finish normally.
            Debug.LogError(ex.StackTrace);
        }

        // Also runs after a caught exception, so a partial or empty list is served as loaded until
        // Reset.
        isDone = true;
    }

    /// <summary>
    /// Clears only the flag; the old list and id stay readable until the next Using replaces them.
    /// </summary>
    public static void Reset(){
        isDone = false;
    }
}
