/*
 * Fetches all home-screen tab data in one request and sends each section to the DAO for that tab.
 * The request carries the install type, the player type and, when one is saved, the stored
 * recommendation list. The response's "home", "new", "free" and "feature" sections go to their
 * parsers, and the update timestamp is stored. isDone blocks repeat requests until ReConnect
 * clears it.
 */
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class HomeCommonDao
{
    //完了フラグ
    static bool isDone = false;

    // ホームページ以外のタブ情報も全部取得する前提
    public static IEnumerator Using() {

        //2回目以降は終了
        if (isDone) {
            // After one completed load, later calls do nothing until ReConnect.
            yield break;
        }

        // リクエストデータ作成
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        // Both values are read from UserDao when the request is built, so they must already be
        // set.
        sendDic.Add("user_install_type", UserDao.UserInstallType);
        sendDic.Add("player_type", UserDao.PlayerType);

        // This empty list is replaced by the stored value on the next line.
        List<int> gstoryList = new List<int>();
        // バナー表示
        gstoryList = PrefsCustomData.Get("RECCOMEND_DATA");
        // A null or empty stored list leaves "reccomend_list" out of the request entirely.
        if (gstoryList == null || gstoryList.Count == 0) {
            // なにもしない
        }else {
            // バナーリストのデータがあれば送信
            sendDic.Add("reccomend_list", gstoryList);
        }

        // Filled by the callback once the request completes.
        string responseData = string.Empty;
        //送信
        IEnumerator process = CommonWebRequest.Api(
            "/api/home_common_api.php",
            sendDic,
            response => { responseData = response; },
            true
        );

        //リクエストが終わるまで待つ
        while (process.MoveNext()) {
            // Steps the request by hand, one frame per step.
            yield return null;
        }

        //データが空の場合は終了
        if (string.IsNullOrEmpty(responseData)) {
            // An empty response skips setting isDone, so the next Using sends the request again.
            yield break;
        }

        //--------------------------------------------------------------------------------------------
        //レスポンスデータ処理
        //--------------------------------------------------------------------------------------------
        //クラスごとに別れたデータをDictionary型で取り出す
        IDictionary<string, object> responseDataDic = new Dictionary<string, object>();
        // Replaces the empty dictionary created above; a JSON result that is not an object makes
        // this null, and then no section is parsed.
        responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        // Only KeyNotFoundException is caught, so other exceptions from the tab parsers end the
        // coroutine before isDone is set.
        try {
            if (null != responseDataDic) {

                //ホーム
                if (responseDataDic.ContainsKey("home")) {
                    // The "as" cast hands null to the parser when the section is not an object.
                    HomeDao.homeDataDao(responseDataDic["home"] as IDictionary<string, object>);
                }

                //新着タブ
                if (responseDataDic.ContainsKey("new")) {
                    NewTabDao.homeNewDataDao(responseDataDic["new"] as IDictionary<string, object>);
                }

                //フリースペースタブ
                if (responseDataDic.ContainsKey("free")) {
                    HomeFreeLayoutDao.homeFreeDataDao(responseDataDic["free"] as IDictionary<string, object>);
                }
                
                // 特集/おすすめ
                if (responseDataDic.ContainsKey("feature")) {
                    // FeatureTabDao treats a null section as nothing to parse.
                    FeatureTabDao.homeFeatureDataDao(responseDataDic["feature"] as IDictionary<string, object>);
                }

                // 各画面のJson更新日時
                if( responseDataDic.ContainsKey("check_home_datetime") ) {
                    // The timestamp is saved as a string under "CHECK_HOME_DATETIME"; a non-string
                    // value throws InvalidCastException, which is not caught here.
                    VCPermanentData.SetData("CHECK_HOME_DATETIME", (string)responseDataDic["check_home_datetime"]);
                }
            }
        } catch (System.Collections.Generic.KeyNotFoundException ex) {

            // Sections handled before the missing key keep their new data.
            UnityEngine.Debug.LogError("ホーム画面データ取得失敗（インターフェースが異なる）");
            UnityEngine.Debug.LogError(ex.StackTrace);
        }

        // Also set after a caught exception, so a partly parsed load is not requested again until
        // ReConnect.
        isDone = true;
    }

    // 再取得できるよう完了フラグを戻す
    public static void ReConnect() {
        // Clears only the flag; the tab DAOs keep their data until the next Using overwrites it.
        isDone = false;
    }

}
