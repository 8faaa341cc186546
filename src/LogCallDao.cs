/*
 * Sends log messages to the server with a time-based throttle, so a call made within the interval
 * after the last sent one is dropped rather than queued.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ログ取得
/// </summary>
public class LogCallDao
{
    public enum LOG_TYPE
    {
        TAPLOG = 1,
        ABTEST = 2,
        NEXT_STORY_RECOMMEND = 3,
    }

    // ログコールの間隔
    private const float LOG_CALL_INTERVAL = 1.0f;

    private static float lastLogCallTime = 0;

    public LogCallDao()
    {
    }

    /// <summary>
    /// ログ送信共通（タンログ取得用）
    /// </summary>
    public static IEnumerator DoLogCallPostAPI(string message, LOG_TYPE type, float interval = LOG_CALL_INTERVAL)
    {
        float currentTime = Time.realtimeSinceStartup;
        // One static timestamp throttles all log types together. For example, with interval 1.0
        // and the last send at 10.0, a call at 10.5 is dropped and a call at 11.2 is sent.
        if (lastLogCallTime == 0 || currentTime - lastLogCallTime > interval)
        {
            lastLogCallTime = currentTime;

            IDictionary<string, object> sendDic = new Dictionary<string, object>();

            sendDic.Add("content", message);
            sendDic.Add("log_type", (int)type);

            IEnumerator process = CommonWebRequest.AsynchronousAPI("/api/log_call_api.php", sendDic, null);
            while (process.MoveNext())
            {
                yield return null;
            }
        }
    }
}
