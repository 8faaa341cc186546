using System;

namespace SolteDor
{
	/// <summary>
	/// APIのエラー情報が入ったクラス
	/// </summary>
	public class ApiErrorInfo
	{
		public VCHttpWebRequest.ErrorStatus	errorStatus;	// エラーの種類
		public int							retryCount;		// 現在のリトライ回数
		public int							code;			// エラーコード
		public string						message;		// メッセージ
		public Action						OnRetry;		// リトライ時に呼び出されるデリゲート
		public Action						OnClose;		// エラー画面が閉じられた時に呼ばれるデリゲート
		public Exception					exception;		// 例外
	
		/// <summary>
		/// OnRetry, OnClose and exception stay null here, so check them before invoking or reading.
		/// </summary>
		public ApiErrorInfo()
		{
			// 初期化
			retryCount	= 0;
			code		= 0;
			message		= string.Empty;
			errorStatus	= VCHttpWebRequest.ErrorStatus.None;
		}
	}

	/// <summary>
	/// APIのレスポンスが入ったクラス
	/// </summary>
	public class ApiResponseInfo
	{
		public bool				result;		// 実行結果
		public string			url;		// リクエストURL
		public string			data;		// 受信データ
		public ApiErrorInfo		errorInfo;  // エラー情報

		public ApiResponseInfo()
		{
			// 初期化
			url 	= string.Empty;
			data	= string.Empty;
			result	= false;

			// errorInfo is never null after construction, and result starts false until a caller
			// sets it.
			errorInfo = new ApiErrorInfo();
		}
	}
}
