/*
 * Sends error log messages to the server and drops calls that come too soon after the last one
 * sent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// Errorログに関するまとめ
/// </summary>
public class ErrorCallDao
{
    /// <summary>
    /// Error call間隔
    /// </summary>
    const float ERROR_CALL_INTERVAL = 5;

    /// <summary>
    /// 最後にエラーを呼び出した時間
    /// </summary>
    private static float lastErrorCallTime = 0;

    /// <summary>
    /// エラーメッセージ
    /// </summary>
    public static string errorMessage = string.Empty;

    public enum ERROR_TYPE
    {
        ERROR = 1,
        INFO = 2,
        WARN = 3,
        SHOW_ERROR = 4,
    }

    /// <summary>
    /// エラーログ記録API呼び出し
    /// </summary>
    /// <param name="message"></param>
    /// <param name="type"></param>
    public static IEnumerator DoErrorCallPostAPI(string message, ERROR_TYPE type, float interval = ERROR_CALL_INTERVAL)
    {
        // 連打防止用の待ち処理
        float currentTime = Time.realtimeSinceStartup;
        // The first call always sends; later calls send only when more than interval seconds of
        // real time have passed, e.g. with interval 5 and a send at 10.0, a call at 14.0 is
        // dropped and one at 15.5 is sent. Dropped messages are not queued.
        if (lastErrorCallTime == 0 || (currentTime - lastErrorCallTime > interval))
        {
            lastErrorCallTime = currentTime;

            // ログをAPIで送るよー
            IDictionary<string, object> sendDic = new Dictionary<string, object>();
            sendDic.Add("content", message);
            sendDic.Add("error_type", (int)type);

            IEnumerator process = CommonWebRequest.AsynchronousAPI("/api/error_call_api.php", sendDic);
            while (process.MoveNext())
            {
                yield return null;
            }
        }
    }
}
