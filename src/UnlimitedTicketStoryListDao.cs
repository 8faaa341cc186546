/*
 * Fetches the current unlimited ticket's state and a list of story chapter IDs from the server,
 * storing them in static fields read through two static properties. Using must run first: it
 * clears both values, steps the web request across frames and parses the JSON. It sets isDone only
 * when parsing ends without an exception. When parsing throws, it logs the stack trace, runs the
 * error-scene coroutine and then waits one second. Reads before a successful Using log an error.
 */
using UnityEngine;
using System.Collections;
using SolteDor;
using System.Collections.Generic;

public class UnlimitedTicketStoryListDao {
  static bool isDone = false;
  public UnlimitedTicketStoryListDao() {
  }
  private static UnlimitedTicketInfoStoryDto unlimitedTicketInfo;
  /// <summary>
  ///無制限チケット情報を取得
  /// </summary>
  public static UnlimitedTicketInfoStoryDto UnlimitedTicketInfo {
    get {
      // init only ensures gstoryIdList is non-null, so this can still return null when the
      // response had no unlimited_ticket_info; callers must check it.
      init();
      return unlimitedTicketInfo;
    }
  }

  private static IList<int> gstoryIdList;
  /// <summary>
  ///ストーリーの章IDリストを取得
  /// </summary>
  public static IList<int> GstoryIdList {
    get {
      init();
      return gstoryIdList;
    }
  }


  /// <summary>
  /// 未初期化コンテンツなら初期化する
  /// </summary>
  private static void init() {

    if (!isDone) {
      Debug.LogError("MasterDaoへのアクセスはUsing後!!");
    }
    if (gstoryIdList == null) {
      gstoryIdList = new List<int>();
    }
  }

  public static IEnumerator Using(Dictionary<string, object> sendDic) {
    isDone = false;
    if (isDone) {
      yield break;
    }

    // 初期化
    unlimitedTicketInfo = null;
    // Reset before the request so stale values from an earlier call never survive a failed or
    // partial response.
    gstoryIdList = new List<int>();

    string responseData = string.Empty;

    // サーバーからデータを実際に取ってくる処理
    IEnumerator process = CommonWebRequest.Api("/api/get_unlimited_ticket_story_list_api.php", sendDic, (string response) => { responseData = response; }, true, null);
    while (process.MoveNext()) {
      yield return null;
    }
    if (string.IsNullOrEmpty(responseData)) {
      // An empty response returns before the error-scene branch below, so no error scene is shown
      // and isDone stays false.
      yield break;
    }


    // jsonパース
    IDictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
    try {
      if (responseDataDic != null) {
        // 無制限ティケット情報
        if (responseDataDic.ContainsKey("unlimited_ticket_info") && responseDataDic["unlimited_ticket_info"] != null) {
          // The as cast gives null when the value is not an object, and the constructor then
          // throws, which the catch below handles.
          IDictionary<string, object> unlicList = responseDataDic["unlimited_ticket_info"] as IDictionary<string, object>;
          unlimitedTicketInfo = new UnlimitedTicketInfoStoryDto(unlicList);
        }
        // ストーリーの章IDリスト取得
        if (responseDataDic.ContainsKey("m_gstory_id_list") && responseDataDic["m_gstory_id_list"] != null) {
          IList gscList = responseDataDic["m_gstory_id_list"] as IList;
          gstoryIdList = new List<int>(gscList.Count);
          foreach (object gstoryId in gscList) {
					  int newGstoryId = System.Convert.ToInt32(gstoryId);
            // Duplicates are dropped while first-seen order is kept, e.g. [3, 5, 3] becomes [3,
            // 5]; Contains scans the list, so the cost grows with the square of its length.
            if(!gstoryIdList.Contains(newGstoryId)) {
              gstoryIdList.Add(newGstoryId);
            }
            
          }
        }
      }
      // Reached without an exception even when the response was not a JSON object, leaving null
      // info and an empty ID list.
      isDone = true;
    }
    catch (System.Exception ex) {
      Debug.LogError("何かしらエラーしてます。");
      Debug.LogError(ex.StackTrace);
    }
    // Only the exception path reaches here with isDone false, since an empty response has already
    // returned.
    if (!isDone) {
      IEnumerator process2 = CommonSceneManager.ErrorScene();
      while (process2.MoveNext()) {
        yield return null;
      }
      yield return new WaitForSeconds(1f);
    }
  }
}

/// <summary>
/// 無制限チケット情報Dtoクラス
/// </summary>
public class UnlimitedTicketInfoStoryDto {
  private int unlimitedTicketId;
  private int ticketUseStatus;
  private string limitTime;
  private string nowTime;
  private int limitTimeInterval;
  private string ticketName;

  /// <summary>
  /// A missing key throws KeyNotFoundException, and a non-string value such as a number in a string
  /// field throws InvalidCastException; inside Using both lead to the error scene.
  /// </summary>
  public UnlimitedTicketInfoStoryDto(IDictionary<string, object> data) {
    unlimitedTicketId = System.Convert.ToInt32(data["m_unlimited_ticket_id"]);
    ticketUseStatus = System.Convert.ToInt32(data["ticket_use_status"]);
    limitTime = (string)data["limit_time"];
    nowTime = (string)data["now_time"];
    limitTimeInterval = System.Convert.ToInt32(data["limit_time_interval"]);
    ticketName = (string)data["ticket_name"];
  }

  public int UnlimitedTicketId {
    get { return this.unlimitedTicketId; }
  }
  public int TicketUseStatus {
    get { return this.ticketUseStatus; }
  }
  public string LimitTime {
    get { return this.limitTime; }
  }
  public string NowTime {
    get { return this.nowTime; }
  }
  public int LimitTimeInterval {
    get { return this.limitTimeInterval; }
  }
  public string TicketName {
    get { return this.ticketName; }
  }
}
