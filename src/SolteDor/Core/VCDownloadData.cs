/*
 * Base data for one download: source URL, optional save path, per-item timeout in seconds, an
 * in-progress flag, the result and the fetched bytes. Only subclasses set these.
 */
using System.Collections.Generic;

namespace SolteDor.Core
{
    /// <summary>
    /// ダウンロードデータ
    /// ※ダウンロード中はリストで取得できる
    /// </summary>
    public abstract class VCDownloadData
    {
        /// <summary>
        /// ダウンロードURL
        /// </summary>
        public string Url { get; protected set; }

        /// <summary>
        /// 保存先
        /// </summary>
        public string SavePath { get; protected set; }

        /// <summary>
        /// タイムアウト秒数
        /// </summary>
        public float Timeout { get; protected set; }

        /// <summary>
        /// ダウンロード中かどうか
        /// </summary>
        public bool IsDownloading { get; protected set; }

        /// <summary>
        /// ダウンロード結果
        /// </summary>
        public VCDownloadResult Result { get; protected set; }

        /// <summary>
        /// URLパラメータ
        /// </summary>
        public Dictionary<string, string> UrlParam;

        protected VCDownloadData(){}

        /// <summary>
        /// URLをパラメータの付いた状態で取得
        /// </summary>
        public string GetUrl()
        {
            string url = this.Url;
            if (UrlParam != null && 0 < UrlParam.Count)
            {
                foreach (var param in UrlParam)
                {
                    url += url.Contains("?") ? "&" : "?";
                    url += param.Key + "=" + param.Value;
                }
            }
            return url;
        }

        // ファイルをダウンロードしたバイナリ
        public byte[] bytes { get; protected set; }
    }
}
