/*
 * Downloads URLs one after another as Unity coroutines, optionally saving each one to a file. The
 * cache variants reuse a file in the temporary cache keyed by hashes of the URL. The static Start*
 * methods build a request and then drain ConnectStartAsync, which turns each item into a
 * VCDownloaderWWW and registers it in the static RequestList shared by all requests. It then runs
 * each item's Access coroutine, reports to the caller, disposes the WWW and unregisters the
 * downloader. Before starting, a request waits while any registered download has the same save
 * path.
 */
using System.IO;
using System.Text;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

namespace SolteDor.Core
{
    /// <summary>
    /// ダウンロードリクエスト
    /// </summary>
    public class VCDownloadRequest
    {
        /// <summary>
        /// 現在のダウンロード数
        /// </summary>
        public int DownloadedCount { get; protected set; }

        /// <summary>
        /// リクエスト数
        /// </summary>
        public int RequestCount
        {
            get
            {
                if (reqList == null)
                {
                    return 0;
                }

                return reqList.Count;
            }
        }

        /// <summary>
        /// ダウンロード中かどうか
        /// </summary>
        public bool IsConnect { get; protected set; }

        /// <summary>
        /// 全部のダウンロードが完了しているかどうか
        /// </summary>
        public bool IsAllCompleted
        {
            get
            {
                if (reqList == null)
                {
                    return true;
                }

                // True once every queued item has succeeded. A failed item stops the run before
                // the count advances, so this stays false after any failure.
                return reqList.Count == DownloadedCount;
            }
        }

        /// <summary>
        /// タイムアウト
        /// </summary>
        public float timeout { get; protected set; }

        /// <summary>
        /// 現在ダウンロード中のダウンロードリスト
        /// ※static
        /// </summary>
        protected static List<VCDownloadData> RequestList = new List<VCDownloadData>();

        /// <summary>
        /// ダウンロードリクエスト
        /// </summary>
        /// <param name="timeout">1件ごとのダウンロードタイムアウト</param>
        protected VCDownloadRequest(float timeout)
        {
            // The list is created here so that object initializers, as in CommonStartDownload, can
            // add items to it directly.
            reqList = new List<RequestItem>();
            this.DownloadedCount = 0;
            this.IsConnect = false;

            this.timeout = timeout;
        }

        // ダウンロードするリクエスト リスト
        protected List<RequestItem> reqList;

        // ダウンロード リスト
        private List<VCDownloaderWWW> downloaderList;

        protected bool IsNotMemBytes = false;

        /// <summary>
        /// A queued download before it becomes a VCDownloaderWWW. A null or empty savePath means
        /// the bytes are kept in memory only.
        /// </summary>
        protected class RequestItem
        {
            public string url;
            public string savePath;
            public Dictionary<string, string> urlParam;
            public RequestItem(string url, string save_path, Dictionary<string, string> url_param)
            {
                this.url = url;
                this.savePath = save_path;
                this.urlParam = url_param;
            }
        }

        /// <summary>
        /// If the request is collected while downloaders are still registered, this removes them
        /// from the shared list so other requests are not left waiting on their save paths.
        /// </summary>
        ~VCDownloadRequest()
        {
            if (downloaderList != null && 0 < downloaderList.Count)
            {
                for (int cnt = 0; cnt < downloaderList.Count; cnt++)
                {
                    RequestList.Remove(downloaderList[cnt]);
                }
                downloaderList.Clear();
            }
        }

        /// <summary>
        /// Runs the queued items from DownloadedCount onward. onProgress receives each item's
        /// progress, and onOneRequestEnd receives each finished downloader before its WWW is
        /// disposed. It yields only null, so each step is one frame; the caller must keep calling
        /// MoveNext until it ends.
        /// </summary>
        private IEnumerator ConnectStartAsync(System.Action<float> onProgress, System.Action<VCDownloaderWWW> onOneRequestEnd)
        {
            // A start while this instance is already transferring is refused with a log and no
            // callbacks.
            if (this.IsConnect == true)
            {
                Debug.LogError("ダウンロード中です");
                yield break;
            }

            this.downloaderList = new List<VCDownloaderWWW>();

            // セーブパスが同じ場合はダウンロード完了までまつ
            for (int req_cnt = this.DownloadedCount; req_cnt < reqList.Count; req_cnt++)
            {
                RequestItem item = reqList[req_cnt];

                // メモリのみに保存する場合は待たない
                if (string.IsNullOrEmpty(item.savePath))
                {
                    continue;
                }

                // Polls once per frame until no registered downloader from any request has this
                // save path. This request's own downloaders are not registered yet, so it waits
                // only on downloads already running.
                while (RequestList.Find((find) => find.SavePath == item.savePath) != null)
                {
                    yield return null;
                }
            }

            // リクエストリストに追加
            for (int req_cnt = this.DownloadedCount; req_cnt < reqList.Count; req_cnt++)
            {
                RequestItem item = reqList[req_cnt];

                // Each downloader gets this request's shared timeout and the item's own URL
                // parameters.
                VCDownloaderWWW downloader = new VCDownloaderWWW(item.url, item.savePath, this.timeout, item.urlParam);
                downloaderList.Add(downloader);
                // Registered before any transfer starts, so other requests with the same save path
                // wait from this point.
                RequestList.Add((VCDownloadData)downloader);
            }

            // Reached when the queue is empty or every item has already succeeded. Nothing was
            // registered, so returning here leaves the shared list unchanged.
            if (this.downloaderList.Count == 0)
            {
                Debug.LogError("ダウンロードリクエストがありません。");
                yield break;
            }

            // 通信
            this.IsConnect = true;
            for (int req_cnt = 0; req_cnt < downloaderList.Count; req_cnt++)
            {
                // Drives the downloader's coroutine by hand and yields null per step. Values it
                // yields, such as progress floats, reach the caller only through onProgress.
                IEnumerator proc = downloaderList[req_cnt].Access(onProgress);
                while (proc.MoveNext())
                {
                    yield return null;
                }

                if (onOneRequestEnd != null)
                {
                    // Called while the WWW is still alive, so the callback can read its texture,
                    // audio or error.
                    onOneRequestEnd(downloaderList[req_cnt]);
                }

                yield return null;

                // WWW開放
                this.downloaderList[req_cnt].WWWDispose();

                // エラー判定
                if (downloaderList[req_cnt].Result != VCDownloadResult.Success)
                {
                    // On the first failure the loop stops. Later downloaders are not run, but they
                    // are still unregistered below.
                    break;
                }

                this.DownloadedCount = req_cnt + 1;
            }

            // リクエストリストから削除
            for (int cnt = 0; cnt < downloaderList.Count; cnt++)
            {
                // Every downloader created in this run is unregistered, including any skipped
                // after a failure.
                RequestList.Remove(downloaderList[cnt]);
            }

            this.downloaderList.Clear();
            // Cleared last so the flag covers the whole run, including cleanup.
            this.IsConnect = false;
        }

        // 進捗状況の受け取りデータ
        public class ProgressInfo
        {
            /// <summary>
            /// One ProgressInfo instance is reused for every callback of a download. progress holds
            /// the latest fraction, and downloadData is set once the item has finished.
            /// </summary>
            public float progress;
            public VCDownloadData downloadData;

            public bool IsEndDownload()
            {
                // Finished means the end callback has set downloadData, whether the download
                // succeeded or not; check GetResult for the outcome.
                if (this.downloadData == null)
                {
                    return false;
                }

                return true;
            }

            public VCDownloadResult GetResult()
            {
                if (this.downloadData == null)
                {
                    // None until the download has finished.
                    return VCDownloadResult.None;
                }

                return this.downloadData.Result;
            }
        }

        /// <summary>
        /// 通常ダウンロード開始
        /// </summary>
        public static IEnumerator StartDownload(string url, string save_path, System.Action<ProgressInfo> onProgress)
        {
            // ダウンロード情報組み立て
            VCDownloadRequest req = CommonStartDownload(url, save_path);

            // 進捗情報初期化
            ProgressInfo info = new ProgressInfo();

            // 通信開始
            IEnumerator proc = req.ConnectStartAsync(
                (progress) =>
                {
                    // Every progress step and the final end event go to the same onProgress
                    // callback, which must be non-null. The caller recognises the end event
                    // through IsEndDownload.
                    info.progress = progress;

                    // 呼び出し元のアクション
                    onProgress(info);
                },
                (downloader) =>
                {
                    // downloadData is set before the last call so the caller sees the finished
                    // state and its result.
                    info.downloadData = downloader;

                    // 呼び出し元のアクション
                    onProgress(info);
                }
            );
            while (proc.MoveNext())
            {
                // Forwards each step, so Unity resumes the caller once per frame until the
                // download ends.
                yield return proc.Current;
            }
        }

        /// <summary>
        /// 通常ダウンロード開始
        /// </summary>
        public static IEnumerator StartDownloadTexture2D(string url, string save_path, System.Action<ProgressInfo, Texture2D> onProgress)
        {
            // ダウンロード情報組み立て
            VCDownloadRequest req = CommonStartDownload(url, save_path);

            // 進捗情報初期化
            ProgressInfo info = new ProgressInfo();

            // 通信開始
            IEnumerator proc = req.ConnectStartAsync(
                (progress) =>
                {
                    // Progress calls carry a null texture; only a successful end call carries one.
                    info.progress = progress;

                    // 呼び出し元のアクション
                    onProgress(info, null);
                },
                (downloader) =>
                {
                    info.downloadData = downloader;

                    // 失敗判定
                    if (string.IsNullOrEmpty(downloader.www.error) == false)
                    {
                        // Only a WWW error gives a null texture here. If the transfer worked but
                        // saving to the file failed, the texture is still passed, and only
                        // GetResult shows the failure.
                        onProgress(info, null);
                    }
                    else
                    {
                        // 呼び出し元のアクション
                        onProgress(info, downloader.www.texture);
                    }
                }
            );
            while (proc.MoveNext())
            {
                yield return proc.Current;
            }
        }

        /// <summary>
        /// 通常ダウンロード開始
        /// </summary>
        public static IEnumerator StartDownloadAudioClip(string url, string save_path, System.Action<ProgressInfo, AudioClip> onProgress)
        {
            // ダウンロード情報組み立て
            VCDownloadRequest req = CommonStartDownload(url, save_path);

            // 進捗情報初期化
            ProgressInfo info = new ProgressInfo();

            // 通信開始
            IEnumerator proc = req.ConnectStartAsync(
                (progress) =>
                {
                    // Same pattern as the texture variant, with the AudioClip taken from the WWW
                    // when it has no error.
                    info.progress = progress;

                    // 呼び出し元のアクション
                    onProgress(info, null);
                },
                (downloader) =>
                {
                    info.downloadData = downloader;

                    // 失敗判定
                    if (string.IsNullOrEmpty(downloader.www.error) == false)
                    {
                        onProgress(info, null);
                    }
                    else
                    {
                        // 呼び出し元のアクション
                        onProgress(info, downloader.www.GetAudioClip());
                    }
                }
            );
            while (proc.MoveNext())
            {
                yield return proc.Current;
            }
        }

        static VCDownloadRequest CommonStartDownload(string url, string save_path)
        {
            // One item with a 10-second timeout and no URL parameters. A null or empty save_path
            // keeps the data in memory only and skips the wait on other downloads.
            VCDownloadRequest req = new VCDownloadRequest(10)
            {
                reqList = { new VCDownloadRequest.RequestItem(url, save_path, null) }
            };

            return req;
        }

        /// <summary>
        /// キャッシュも含めたダウンロード開始
        /// </summary>
        public static IEnumerator StartDownloadOrCache(string url, System.Action<ProgressInfo> onProgress)
        {
            // ダウンロード情報組み立て
            VCDownloadRequest req = CommonStartDownloadOrCache(url);

            // 進捗情報初期化
            ProgressInfo info = new ProgressInfo();

            // 通信開始
            IEnumerator proc = req.ConnectStartAsync(
                (progress) =>
                {
                    // The callback shape matches StartDownload. Only the request setup differs,
                    // and it may read from the local cache instead of the network.
                    info.progress = progress;

                    // 呼び出し元のアクション
                    onProgress(info);
                },
                (downloader) =>
                {
                    info.downloadData = downloader;

                    // 呼び出し元のアクション
                    onProgress(info);
                }
            );
            while (proc.MoveNext())
            {
                yield return proc.Current;
            }
        }

        /// <summary>
        /// キャッシュも含めたダウンロード開始
        /// </summary>
        public static IEnumerator StartDownloadOrCacheTexture2D(string url, System.Action<ProgressInfo, Texture2D> onProgress)
        {
            // ダウンロード情報組み立て
            VCDownloadRequest req = CommonStartDownloadOrCache(url);

            // 進捗情報初期化
            ProgressInfo info = new ProgressInfo();

            // 通信開始
            IEnumerator proc = req.ConnectStartAsync(
                (progress) =>
                {
                    info.progress = progress;

                    // 呼び出し元のアクション
                    onProgress(info, null);
                },
                (downloader) =>
                {
                    info.downloadData = downloader;

                    // 失敗判定
                    if (string.IsNullOrEmpty(downloader.www.error) == false)
                    {
                        onProgress(info, null);
                    }
                    else
                    {
                        // 呼び出し元のアクション
                        onProgress(info, downloader.www.texture);
                    }
                }
            );
            while (proc.MoveNext())
            {
                yield return proc.Current;
            }
        }

        /// <summary>
        /// キャッシュも含めたダウンロード開始
        /// </summary>
        public static IEnumerator StartDownloadOrCacheAudioClip(string url, System.Action<ProgressInfo, AudioClip> onProgress)
        {
            // ダウンロード情報組み立て
            VCDownloadRequest req = CommonStartDownloadOrCache(url);

            // 進捗情報初期化
            ProgressInfo info = new ProgressInfo();

            // 通信開始
            IEnumerator proc = req.ConnectStartAsync(
                (progress) =>
                {
                    // Same as StartDownloadAudioClip, except the source may be the cached file.
                    info.progress = progress;

                    // 呼び出し元のアクション
                    onProgress(info, null);
                },
                (downloader) =>
                {
                    info.downloadData = downloader;

                    // 失敗判定
                    if (string.IsNullOrEmpty(downloader.www.error) == false)
                    {
                        onProgress(info, null);
                    }
                    else
                    {
                        // 呼び出し元のアクション
                        onProgress(info, downloader.www.GetAudioClip());
                    }
                }
            );
            while (proc.MoveNext())
            {
                yield return proc.Current;
            }
        }

        static VCDownloadRequest CommonStartDownloadOrCache(string url)
        {
            // クエリパラメータを除いたURLを取得
            int separatorIndex = url.LastIndexOf("?");
            string queryParam = "";
            string urlWithoutQueryParam = url;
            if (separatorIndex > 0)
            {
                queryParam = url.Substring(separatorIndex + 1);
                urlWithoutQueryParam = url.Substring(0, separatorIndex);
            }

            string urlSha = "";
            {
                var sha1 = new SHA1CryptoServiceProvider();
                byte[] sha1ByteArray = Encoding.UTF8.GetBytes(urlWithoutQueryParam);
                sha1ByteArray = sha1.ComputeHash(sha1ByteArray);
                // Uppercase hex of the SHA-1 of the base URL, 40 characters once the dashes are
                // removed. It prefixes every cache file of that URL.
                urlSha = System.BitConverter.ToString(sha1ByteArray).Replace("-", "");
            }

            // Without a query nothing is cached: cachePath stays null, and the item is downloaded
            // every time and kept in memory only.
            string cachePath = null;

            // キャッシュファイルを調べる
            if (string.IsNullOrEmpty(queryParam) == true)
            {
                // クエリパラメータが無い場合はキャッシュチェックしない
                cachePath = null;
            }
            else
            {
                // クエリパラメータ
                string queryParamSha = "";
                {
                    var md5 = new MD5CryptoServiceProvider();
                    byte[] md5ByteArray = Encoding.UTF8.GetBytes(queryParam);
                    md5ByteArray = md5.ComputeHash(md5ByteArray);
                    // queryParamSha holds the 32-character uppercase hex MD5 of the query, so each
                    // query value gets its own file.
                    queryParamSha = System.BitConverter.ToString(md5ByteArray).Replace("-", "");
                }
                // The file name is <url sha1>_<query md5>, so all versions of one base URL share a
                // prefix.
                cachePath = Application.temporaryCachePath + "/" + urlSha + "_" + queryParamSha;

                // 違うキャッシュファイルは消す
                if (File.Exists(cachePath) == false)
                {
                    // When the current version is not cached, every file with this URL's prefix
                    // belongs to another query and is deleted before downloading.
                    string[] cacheFileSet = Directory.GetFiles(Application.temporaryCachePath, urlSha + "_*");
                    foreach (string cacheFile in cacheFileSet)
                    {
                        File.Delete(cacheFile);
                    }
                }
            }

            // Same 10-second per-item timeout as the plain download.
            VCDownloadRequest req = new VCDownloadRequest(10);
            {
                if (string.IsNullOrEmpty(cachePath) == false && File.Exists(cachePath) == true)
                {
                    // ローカルから取得する
                    req.reqList.Add(new RequestItem("file://" + cachePath, null, null));
                }
                else
                {
                    // サーバから取得する
                    req.reqList.Add(new RequestItem(urlWithoutQueryParam, cachePath, null));
                }
            }

            return req;
        }

        private class VCDownloaderWWW : VCDownloadData
        {
            /// <summary>
            /// The WWW for the current transfer, created inside Access and released by WWWDispose.
            /// </summary>
            public WWW www;

            public VCDownloaderWWW(string url, string save_path, float timeout, Dictionary<string, string> url_param)
            {
                this.www = null;
                // Result starts as None and is set only when Access finishes.
                this.Result = VCDownloadResult.None;

                // ダウンロード情報
                this.Url = url;
                this.SavePath = save_path;
                this.Timeout = timeout;
                this.UrlParam = url_param;
            }

            // 通信開始
            public IEnumerator Access(System.Action<float> progress)
            {
                // A repeated call is ignored. IsDownloading is not cleared when Access ends, so
                // each downloader runs at most once.
                if (this.IsDownloading == true)
                {
                    yield break;
                }
                this.IsDownloading = true;

                // 通信開始
                IEnumerator wwwProc = VCWWWRequestExtension.WithTimoutAndTries(() => { return www = new WWW(GetUrl()); }, this.Timeout, 1);
                // The factory builds the WWW from GetUrl, so URL parameters are applied, and keeps
                // it in www for later reads. Timeout is passed to the helper.
                while (wwwProc.MoveNext())
                {
                    // プログレスの受け取り
                    object current = wwwProc.Current;
                    // Only float values yielded by the helper are treated as progress, but every
                    // value is passed on to the caller.
                    if (current != null && current.GetType() == typeof(float))
                    {
                        progress((float)current);
                    }
                    yield return current;
                }

                // エラー判定
                if (wwwProc.GetResult() == VCWWWRequestExtension.Result.Success)
                {
                    // Progress is forced to 1 on success even if the helper never yielded it.
                    progress(1);

                    // bytes保存
                    this.bytes = www.bytes;

                    // 保存先があれば保存
                    if (SavePath != null)
                    {
                        // With a save path, the bytes are written before Result is set, so Success
                        // means both downloaded and stored. A full storage maps to ErrorStorage,
                        // and any other write failure maps to ErrorUnknown.
                        IEnumerator localProc = VCLocalFileAccess.WriteAsync(SavePath, this.bytes);
                        while (localProc.MoveNext())
                        {
                            yield return localProc.Current;
                        }

                        VCLocalFileAccess.Result localAccessResult = localProc.GetWriteResult();
                        if (localAccessResult == VCLocalFileAccess.Result.Success)
                        {
                            this.Result = VCDownloadResult.Success;
                        }
                        else if (localAccessResult == VCLocalFileAccess.Result.ErrorStorageNoSpace)
                        {
                            this.Result = VCDownloadResult.ErrorStorage;
                        }
                        else
                        {
                            this.Result = VCDownloadResult.ErrorUnknown;
                        }
                    }
                    else
                    {
                        // Memory-only downloads succeed as soon as the bytes are read.
                        this.Result = VCDownloadResult.Success;
                    }
                }
                else if (wwwProc.GetResult() == VCWWWRequestExtension.Result.Timeout)
                {
                    // A timeout gets its own result; any other transfer failure becomes
                    // ErrorDownloadConnect.
                    this.Result = VCDownloadResult.ErrorDownloadTimeout;
                }
                else
                {
                    this.Result = VCDownloadResult.ErrorDownloadConnect;
                }
            }

            public void WWWDispose()
            {
                // A second call does nothing, because www is nulled after disposal.
                if (this.www != null)
                {
                    this.www.Dispose();
                    this.www = null;
                }
            }
        }
    }
}
