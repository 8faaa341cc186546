/*
 * Runs one HTTP request through an Android Java plugin and exposes it as a Unity coroutine, with
 * an option to save the response to a file. The caller sets timeout, headers and POST parameters,
 * then iterates ExecAPI or ExecDownload. Both drive ExecThread, which sends headers and parameters
 * as JSON, polls the plugin once per frame until it reports a nonzero state, then copies the
 * response bytes into data. A download can then create the target directory, check free space and
 * write the bytes on a worker thread. Save failures overwrite the same status field with the
 * 1000-range codes. Each instance runs once, and isDone marks the end of a run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using MiniJSON;

public class VHttp
{
	/// <summary>
	/// 200 and 408 arrive from the plugin's state, while codes from 1000 up are set here when
	/// saving fails and replace the HTTP status.
	/// </summary>
	public const int VHTTP_CODE_SUCCESS				=  200;
	public const int VHTTP_CODE_TIMEOUT				=  408;
	public const int VHTTP_CODE_SAVE_PATH_ERROR		= 1000;
	public const int VHTTP_CODE_SAVE_IO_ERROR		= 1001;
	public const int VHTTP_CODE_SAVE_ACCESS_ERROR	= 1002;
	public const int VHTTP_CODE_SAVE_STORAGE_ERROR	= 1003;

	/// <summary>
	/// Caches the decoded text; an empty value means it has not been decoded yet.
	/// </summary>
	private string mText = string.Empty;
	private string mUrl = string.Empty;
	private bool mIsDone;
	/// <summary>
	/// Zero means the request is still running, and ExecThread's polling loop keeps going while it
	/// stays zero.
	/// </summary>
	private int mStatusCode;
	private float mProgress;
	/// <summary>
	/// Seconds, passed unchanged to the plugin when the request is issued.
	/// </summary>
	private int mTimeout = 8;
	private byte[] mData;
	private Dictionary<string, string> mHeaderDic;
	private Dictionary<string, string> mParamDic;
	private bool isExec;

	public VHttp(string url)
	{
		mUrl = url;
	}

	/// <summary>タスク完了</summary>
	public bool isDone {
		get {
			return mIsDone;
		}
	}

	/// <summary>ステータスコード</summary>
	public int code {
		get {
			return mStatusCode;
		}
	}

	/// <summary>進捗</summary>
	public float progress {
		get {
			return mProgress;
		}
	}

	/// <summary>データのバイナリ配列</summary>
	public byte[] data {
		get {
			return mData;
		}
	}

	/// <summary>データサイズ</summary>
	public int dataLength {
		get {
			if (mData != null) {
				return mData.Length;
			}
			return 0;
		}
	}

	/// <summary>データをTextに変換すしたもの</summary>
	public string text {
		get {
			// Decodes once and caches the result. On ArgumentException a fixed message is cached
			// instead of throwing.
			if (mText.Length == 0 && mData != null) {
				try {
					mText = System.Text.Encoding.UTF8.GetString(mData);
				} catch (System.ArgumentException) {
					mText = "Encoding Exception";
				}
			}
			return mText;
		}
	}

	/// <summary>タイムアウト設定（8秒がデフォルト）</summary>
	public void SetTimeout(int second)
	{
		// Only takes effect if called before ExecAPI or ExecDownload, since ExecThread reads it
		// when it sends the request.
		mTimeout = second;
	}

	/// <summary>ヘッダー設定</summary>
	public void SetHeader(string key, string value)
	{
		if (mHeaderDic == null) {
			mHeaderDic = new Dictionary<string, string>();;
		}
		// Dictionary.Add throws on a duplicate key, so each header name can be set only once; the
		// same holds for SetParam.
		mHeaderDic.Add(key, value);
	}

	/// <summary>リクエストにパラメーター設定（POST）。</summary>
	public void SetParam(string key, string value)
	{
		if (mParamDic == null) {
			mParamDic = new Dictionary<string, string>();;
		}
		mParamDic.Add(key, value);
	}

	/*############################################################################*/
	/*	プライベートメソッド                                                        */
	/*############################################################################*/

	private bool exec()
	{
		// A second run on the same instance logs an error and ends the coroutine without touching
		// isDone.
		if (isExec) {
			Debug.LogError("[VHttp]1インスタンスで2回実行は不可");
			return false;
		}
		isExec = true;
		return true;
	}

	/*############################################################################*/
	/*	GET/POST                                                                   */
	/*############################################################################*/

	/// <summary>レスポンスは、data(byte[]) か text(string) で取得</summary>
	public IEnumerator ExecAPI()
	{
		if (!exec()) {
			yield break;
		}

		// Steps the inner iterator by hand and yields one frame per step, so the caller's single
		// coroutine waits through the whole request.
		IEnumerator request = ExecThread();
		while (request.MoveNext()) {
			yield return null;
		}

		mIsDone = true;
	}

	/*############################################################################*/
	/*	Download                                                                   */
	/*############################################################################*/

	/// <summary>指定したURLからダウンロード</summary>
	public IEnumerator ExecDownload()
	{
		// An empty path skips the save branch, so the result is held only in data.
		IEnumerator download = ExecDownload(string.Empty);
		while (download.MoveNext()) {
			yield return null;
		}
	}

	/// <summary>指定したURLからダウンロードし、指定したパスで保存。</summary>
	public IEnumerator ExecDownload(string savePath)
	{
		if (!exec()) {
			yield break;
		}

		//---- status取得 ----
		IEnumerator request = ExecThread();
		while (request.MoveNext()) {
			yield return null;
		}

		//---- save-check ----
		if (!string.IsNullOrEmpty(savePath) && mStatusCode == VHTTP_CODE_SUCCESS) {
			//--- ディレクトリ存在確認 & check ----
			string directory = CreateDirectory(savePath);
			// CreateDirectory reports failure only through mStatusCode, so a change from 200 here
			// means the directory step failed.
			if (mStatusCode != VHTTP_CODE_SUCCESS) {

				mIsDone = true;
				yield break;
			}
			//---- check容量 ----
			long freeSize = GetFreeSpace(directory);
			// Needs strictly more free bytes than the payload; with 1000 bytes free and 1000 bytes
			// of data, this reports a storage error.
			if (freeSize <= mData.Length) {
				mStatusCode = VHTTP_CODE_SAVE_STORAGE_ERROR;
				mIsDone = true;
				yield break;
			}
			// 保存処理はメインスレッドではなく別スレッドで（IOは重いので）
			Thread saveFileThread = new Thread(SaveFileThread);
			// The path is passed as an object because the thread entry takes one parameter.
			saveFileThread.Start(savePath);
			// Checks the thread once per frame instead of joining, so the main thread is not
			// blocked while the file is written.
			while (saveFileThread.IsAlive) {
				yield return null;
			}
		}

		mIsDone = true;
	}

	/// <summary>ディレクトリが無ければ作って、ディレクトリ名を返す。失敗なら空文字が返る</summary>
	private string CreateDirectory(string savePath)
	{
		if (string.IsNullOrEmpty(savePath)) {
			mStatusCode = VHTTP_CODE_SAVE_PATH_ERROR;
			return string.Empty;
		}
		string directory = string.Empty;
		try {
			// For "a/b/c.bin" this gives "a/b".
			directory = Path.GetDirectoryName(savePath);
			if (!Directory.Exists(directory)) {
				Directory.CreateDirectory(directory);
			}
		} catch (System.ArgumentException) {
			mStatusCode = VHTTP_CODE_SAVE_PATH_ERROR;
		} catch (IOException) {
			mStatusCode = VHTTP_CODE_SAVE_IO_ERROR;
		} catch (System.UnauthorizedAccessException) {
			mStatusCode = VHTTP_CODE_SAVE_ACCESS_ERROR;
		} catch (System.NotSupportedException) {
			mStatusCode = VHTTP_CODE_SAVE_PATH_ERROR;
		}
		return directory;
	}

	/// <summary>保存処理スレッド</summary>
	private void SaveFileThread(object savePath)
	{
		// Runs on the worker thread; its status writes are read by the coroutine after the thread
		// ends.
		if (string.IsNullOrEmpty((string)savePath) || mData == null) {
			mStatusCode = VHTTP_CODE_SAVE_PATH_ERROR;
			return;
		}

		string path = (string)savePath;
		try {
			// Failures here set mStatusCode without throwing, so the write is still attempted.
			CreateDirectory(path);
			File.WriteAllBytes(path, mData);
		} catch (System.ArgumentException) {
			mStatusCode = VHTTP_CODE_SAVE_PATH_ERROR;
		} catch (IOException) {
			mStatusCode = VHTTP_CODE_SAVE_IO_ERROR;
		} catch (System.UnauthorizedAccessException) {
			mStatusCode = VHTTP_CODE_SAVE_ACCESS_ERROR;
		} catch (System.NotSupportedException) {
			mStatusCode = VHTTP_CODE_SAVE_PATH_ERROR;
		}
	}

	/*############################################################################*/
	/*	Android Plugin 通信                                                        */
	/*############################################################################*/

	/// <summary>Android Plugin 通信処理</summary>
	private IEnumerator ExecThread()
	{
		// The using block disposes the Java object only when iteration reaches the end, which is
		// why callers run MoveNext to completion.
		using (AndroidJavaObject classInfo = new AndroidJavaObject("com.voltage.VHttpPlugin")) {
			string jsonHeader = string.Empty;
			if (mHeaderDic != null) {
				jsonHeader = Json.Serialize(mHeaderDic);
			}
			string jsonParam = string.Empty;
			if (mParamDic != null) {
				jsonParam = Json.Serialize(mParamDic);
			}
			//---- 処理発行 ----
			classInfo.Call("vhttpRequest", mUrl, mTimeout, jsonHeader, jsonParam);
			//---- get-progress-loop ----
			while (mStatusCode == 0) {
				yield return null;
				mStatusCode = classInfo.Call<int>("vhttpGetState");
				mProgress = classInfo.Call<float>("vhttpGetProgress");
			}
			//---- get-response ----
			mData = classInfo.Call<byte[]>("vhttpGetResponse");
		}
	}

	/// <summary>指定されたパスのディスクの容量(byte)を返す</summary>
	private long GetFreeSpace(string path)
	{
		using (AndroidJavaObject fileInfo = new AndroidJavaObject("java.io.File", path)) {
			// Java's getFreeSpace returns the bytes unallocated on the path's partition, and 0 if
			// the path does not name one.
			return fileInfo.Call<long>("getFreeSpace");
		}
	}
}
