namespace SolteDor
{
	/// <summary>
	/// ダウンロード結果
	/// </summary>
	public enum VCDownloadResult
	{
		None,
		Success,
		ErrorDownloadTimeout,	// ダウンロードタイムアウト
		ErrorDownloadConnect,	// 通信エラー
		ErrorStorage,			// 保存失敗(容量・パス)
		ErrorUnknown,			// 未定義エラー
	}
}
