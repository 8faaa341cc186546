/*
 * Coroutine helpers for UnityEngine.WWW that report the outcome through the last value yielded.
 * That value is a float while loading, an error string on failure, or one of two sentinel objects
 * for success and timeout. WithTimeout times out only when progress has not risen for timeOut
 * seconds. WithTimoutAndTries reruns a fresh WWW until it succeeds or the tries run out. GetResult
 * reads an enumerator's Current to classify it, so it should be called after the enumerator
 * finishes, when Current holds the final outcome.
 */
using UnityEngine;
using System.Collections;

namespace SolteDor
{
    /// <summary>
    /// サーバーに対するリクエストを容易にする拡張メソッド.  
    /// ダウンロード、コンテンツ取得の際などにお使い下さい.
    /// </summary>
    public static class VCWWWRequestExtension
    {
        /// <summary>
        /// C#のIEnumeratorの処理が成功した際のYield return.  
        /// なお、これには専らStartCoroutineを使ってください.
        /// </summary>
        public static readonly object SUCCESS_ID = typeof(VCWWWRequestExtension);
        /// <summary>
        /// C#のIEnumeratorの処理がタイムアウトした際のYield return、 
        /// <para>なお、これには専らStartCoroutineを使ってください.</para>
        /// </summary>
        private static readonly object TIMEOUT_MESSAGE = typeof(TimeoutType);


        /// <summary>
        /// WWW(HTTP) を実行して、前回レスポンスが帰ってからの 
        /// タイムアウト時間を設定します.
        /// <para>なお、これには専らStartCoroutineを使ってください.</para>
        /// </summary>
        /// <param name="www">UnityEngine.WWW　 
        /// <para>静的メソッドの WWW.Get(～) を使った場合、返り値がIEnumeratorになります.
        /// </para>
        /// </param>
        /// <param name="timeOut">タイムアウト時間(秒)</param>
        /// <returns>処理が成功したか失敗したかのリザルト</returns>
        public static IEnumerator WithTimeout(this WWW www, float timeOut )
        {
            // Stall timer: time resets whenever progress rises, so a slow but moving download
            // never times out. With timeOut 5 and progress stuck at 0.4 from t=10, the first check
            // at or after t=15 yields TIMEOUT_MESSAGE.
            float time = Time.time;
            float progress = 0.0f;

            while (!www.isDone)
            {
                if (www.progress > progress)
                {
                    progress = www.progress;
                    time = Time.time;
                }

                if (Time.time - time < timeOut)
                {
                    yield return www.progress;
                }
                else
                {
                    // The sentinel is yielded before the break so it stays as Current for
                    // GetResult.
                    yield return TIMEOUT_MESSAGE;
                    yield break;
                }
            }

            // A non-null error string becomes the final Current, which GetResult maps to Error.
            if (www.error != null)
            {
                yield return www.error;
                yield break;
            }

            yield return SUCCESS_ID;
            yield break;
        }

        /// <summary>
        /// WWW(HTTP) を実行して、前回レスポンスが帰ってからの 
        /// タイムアウト時間を設定します. 
        /// <para>実行が失敗の場合、自動的にリトライが実行されます. 
        /// リトライ回数が指定回実行されて尚かつ失敗した場合、 
        /// 失敗した状態でIEnumeratorから制御が返ります.</para>
        /// </summary>
        /// <param name="wwwGen">
        /// <para>WWWのオブジェクトを生成する無引数、戻り値のデリゲートです.</para>
        /// <para>例. () => WWW.Get( "http://example.com" )</para>
        /// </param>
        /// <param name="timeOut">タイムアウト時間(秒)</param>
        /// <param name="tryNum">リトライ回数</param>
        /// <returns>C#のIEnumeratorの処理が<see cref="VCWWWRequestExtension.WithTimeout"/>へ処理を渡します.</returns>
        public static IEnumerator WithTimoutAndTries(System.Func<WWW> wwwGen, float timeOut, int tryNum )
        {
            // Each try calls wwwGen for a new WWW, so the delegate must build a fresh request
            // every time. A tryNum of 0 or less yields nothing.
            for( int i=0; i < tryNum; i++ )
            {
                IEnumerator req = WithTimeout( wwwGen(), timeOut );
                while( req.MoveNext() )
                    yield return req.Current;

                // Compares by reference with the sentinel. If every try fails, the last value
                // yielded is the final try's error string or timeout sentinel.
                if( req.Current == SUCCESS_ID )
                    break;
            }
            yield break;
        }


        /// <summary>
        /// Yield return で返される "結果" を、 Resultへ変化します.
        /// </summary>
        /// <param name="enumerator">
        /// WithTimeout()や、WithTimeoutAndTries()が返したIEnumeratorを入れて下さい.
        /// </param>
        /// <returns></returns>
        public static Result GetResult( this IEnumerator enumerator )
        {
            // The sentinels are Type objects, distinct from float and string, so each Current
            // matches at most one check. Null or any other type maps to Unknown.
            object obj = enumerator.Current;

            if (obj == SUCCESS_ID)
                return Result.Success;

            if (obj == TIMEOUT_MESSAGE)
                return Result.Timeout;

            // Progress arrives as a boxed float, so it matches here and maps to Loading.
            if (obj is float)
                return Result.Loading;

            if (obj is string)
                return Result.Error;

            return Result.Unknown;
        }

        /// <summary>
        /// 内部使用のタイムアウト情報取得用クラスになります.
        /// </summary>
        private class TimeoutType { }

        /// <summary>
        /// リザルトの状態を表ます. 使用時は<see cref="VCWWWRequestExtension.GetResult"/>で
        /// 返されるenum値を受け取ってして使用してください.
        /// </summary>
        public enum Result
        {
            Success,
            Error,
            Timeout,
            Loading,
            Unknown
        }
    }
}
