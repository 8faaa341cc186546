/*
 * Fetches bundle titles from /api/get_bundle_title_api.php and stores them in a static map from
 * integer id to title text. Using replaces the map before it sends the request, so anyone reading
 * BundleTitleDic during the call sees an empty map. The getter only creates a map when none exists
 * yet. An empty response shows an error popup whose OK button moves to the error scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// get_bundle_title_api通信用Dao
/// </summary>
public class BundleTitleDao {

    #region ===フィールド===
    private static IDictionary<int, string> bundleTitleDic;
    #endregion

    public BundleTitleDao() {
    }

    /// <summary>
    /// バンドルタイトル一覧
    /// </summary>
    public static IDictionary<int, string> BundleTitleDic {
        get {
            init();
            return BundleTitleDao.bundleTitleDic;
        }
    }

    #region === 初期化 ===
    /// <summary>
    /// 初期化
    /// </summary>
    private static void init() {
        if(bundleTitleDic == null) {
            bundleTitleDic = new Dictionary<int, string>();
        }
    }
    #endregion

    #region === API通信 ===
    /// <summary>
    /// 通信用のヘルパー
    /// </summary>
    /// <returns>The using.</returns>
    public static IEnumerator Using() {
        // 初回呼び出し時はリストを初期化
        bundleTitleDic = new Dictionary<int, string>();

        // 回答
        string responseData = string.Empty;

        // 通信コルーチン開始
        IEnumerator process = CommonWebRequest.Api(
            "/api/get_bundle_title_api.php",
            null,
            delegate(string response) {
                responseData = response;
            }
        );
        while (process.MoveNext()) {
            yield return null;
        }

        //通信エラー
        if(string.IsNullOrEmpty(responseData)) {
            Debug.LogError("通信処理のレスポンスデータが取れていないためエラー");
            ShowErrorPopup(Message.DataError);
            yield break;
        }

        // サーバからのレスポンスデータをDictionaryにしておく
        IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        // Only the bundle_title entry is read. Its keys are JSON object keys, which arrive as
        // strings and are converted with Convert.ToInt32; for example, "12" becomes 12.
        foreach(var pair in responseDataDic) {
            if(pair.Key == "bundle_title" && pair.Value != null) {
                IDictionary<string, object> titlelist = pair.Value as Dictionary<string, object>;
                //データをクラス型変数に格納
                foreach(var title in titlelist) {
                    // Dictionary.Add throws ArgumentException when two keys convert to the same
                    // int, for example "7" and "07".
                    bundleTitleDic.Add(Convert.ToInt32(title.Key), (string)title.Value);
                }
            }
        }
    }

    /// <summary>
    /// エラーポップアップを表示
    /// </summary>
    /// <param name="message">メッセージ</param>
    private static void ShowErrorPopup(string message) {
        MessagePopup.Format format = new MessagePopup.Format();

        // OK処理
        format.SetButton(Message.OK, delegate {
            CommonPopupManager.ClosePopup();
            // A new controller is created only to call MoveErrorScene after the popup closes.
            CampaignSceneController controller = new CampaignSceneController();
            controller.MoveErrorScene();
        });
        CommonPopupManager.ShowSmallPopupMessage(message, null, 40, format, false);
    }
    #endregion
}
