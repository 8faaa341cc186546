/*
 * Loads the player's unlimited-ticket usage history from the server into a static list that a
 * static property exposes. A caller must run the Using coroutine to completion before reading
 * UnlimitedTicketHistoryList. Reading it earlier logs an error but still returns a list, which is
 * empty if nothing was loaded. Using clears the list, drives the web request across frames, then
 * parses the JSON response into one UnlimitedTicketHistoryDto per entry.
 */
using UnityEngine;
using System.Collections;
using SolteDor;
using System.Collections.Generic;

public class UnlimitedTicketHistoryDao {
  static bool isDone = false;
  public UnlimitedTicketHistoryDao() {
  }
  private static IList<UnlimitedTicketHistoryDto> unlimitedTicketHistoryList;
  /// <summary>
  ///無制限チケット使用履歴を取得
  /// </summary>
  public static IList<UnlimitedTicketHistoryDto> UnlimitedTicketHistoryList {
    get {
      // init logs an error when Using has not finished and replaces a null list with an empty one,
      // so this getter does not return null.
      init();
      return unlimitedTicketHistoryList;
    }
  }

  /// <summary>
  /// 未初期化コンテンツなら初期化する
  /// </summary>
  private static void init() {

    if (!isDone) {

      Debug.LogError("MasterDaoへのアクセスはUsing後!!");
    }
    if (unlimitedTicketHistoryList == null) {
      unlimitedTicketHistoryList = new List<UnlimitedTicketHistoryDto>();
    }
  }

  public static IEnumerator Using(Dictionary<string, object> sendDic) {
    isDone = false;
    if (isDone) {
      yield break;
    }

    // Cleared first, so an empty or unparsable response leaves an empty list instead of data from
    // a previous call.
    unlimitedTicketHistoryList = new List<UnlimitedTicketHistoryDto>();

    string responseData = string.Empty;

    // サーバーからデータを実際に取ってくる処理
    IEnumerator process = CommonWebRequest.Api("/api/get_unlimited_ticket_history_api.php", sendDic, (string response) => { responseData = response; }, true, null);
    // The request coroutine is stepped by hand, yielding once per step, and the callback above
    // fills responseData when the response arrives.
    while (process.MoveNext()) {
      yield return null;
    }
    if (string.IsNullOrEmpty(responseData)) {
      // On an empty response isDone stays false, so later reads through the property log the
      // error.
      yield break;
    }

    // u_unlimited_ticket_history [ { type, use_date, name, limit_time_interval }]
    IDictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
    if (responseDataDic != null && responseDataDic.ContainsKey("u_unlimited_ticket_history") && responseDataDic["u_unlimited_ticket_history"] != null) {
      IList unlimitedTicketHistoryDic = responseDataDic["u_unlimited_ticket_history"] as IList;
      // Each element must be a dictionary holding type, use_date, name and limit_time_interval, or
      // the loop or the constructor throws.
      unlimitedTicketHistoryList = new List<UnlimitedTicketHistoryDto>(unlimitedTicketHistoryDic.Count);
      foreach (IDictionary<string, object> historyData in unlimitedTicketHistoryDic) {
        unlimitedTicketHistoryList.Add(new UnlimitedTicketHistoryDto(historyData));
      }
    }

    isDone = true;
  }
}

/// <summary>
/// 無制限チケット使用履歴Dtoクラス
/// </summary>
public class UnlimitedTicketHistoryDto {
  private int type;
  private string useDate;
  private string name;
  private int limitTime;

  /// <summary>
  /// Convert.ToInt32 accepts the numeric types a JSON parser yields, such as long, and numeric
  /// strings; a missing key throws KeyNotFoundException.
  /// </summary>
  public UnlimitedTicketHistoryDto(IDictionary<string, object> data) {
    type = System.Convert.ToInt32(data["type"]);
    useDate = (string)data["use_date"];
    name = (string)data["name"];
    limitTime = System.Convert.ToInt32(data["limit_time_interval"]);
  }

  public int Type {
    get { return this.type; }
  }

  public string UseDate {
    get { return this.useDate; }
  }

  public string Name {
    get { return this.name; }
  }

  public int LimitTime {
    get { return this.limitTime; }
  }
}
