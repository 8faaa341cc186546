/*
 * Posts user-action events such as taps, screen views and story starts to an event log API;
 * callers pick an action name from the constants and pass screen, popup, button and extra values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;
using ScriptEngine;

/// <summary>
/// イベントログ送信DAO.
/// </summary>
public class EventLogDao : MonoBehaviour
{
    /// <summary>
    /// 管理ログ
    /// </summary>
    public static readonly string ButtonTap = "button_tap";          // ボタンタップ.
    public static readonly string BannerTap = "banner_tap";          //　バナータップ.
    public static readonly string ScreenView = "screen_view";         // スクリーンビュー.
    public static readonly string PopupView = "popup_view";          // ポップアップビュー
    public static readonly string StoryPlay = "story_play";          // ストーリー開始.
    public static readonly string Search = "search";             // 検索.

    public static readonly string SCREEN = "screen";      // スクリーン用.

    /// <summary>
    /// ウェブリクエストを開く
    /// </summary>
    /// <param name="action">アクション.</param>
    /// <param name="screen">スクリーン.</param>
    /// <param name="popup">ポップアップ.</param>
    /// <param name="button">ボタン.</param>
    /// <param name="value">値</param>
    /// <returns></returns>
    public static IEnumerator DoEventLogAPI(string action, string screen, string popup = "", string button = "", string value = "")
    {
        // All five fields are always sent; unused ones go out as empty strings, and value travels
        // under the key params.
        IDictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("action", action);
        sendDic.Add("screen", screen);
        sendDic.Add("popup", popup);
        sendDic.Add("button", button);
        sendDic.Add("params", value);

        // The request is stepped one frame at a time, so a caller that yields this coroutine waits
        // for the send to finish.
        IEnumerator process = CommonWebRequest.AsynchronousAPI("/api/event_log_api.php", sendDic);
        while (process.MoveNext())
        {
            yield return null;
        }
    }
}
