/*
 * Wraps HTTP calls, file downloads and texture fetches as Unity coroutine enumerators that the
 * caller steps frame by frame until they end. Api sends the post map plus the stored renew time
 * and passes a successful response to the DAO check methods. On failure it hands the error to
 * CheckErrorInfoAction, whose popup reports back whether to retry. A single loading panel lives in
 * a static field; it is created lazily and shown or hidden around each Api call. Download repeats
 * until it succeeds or the user gives up, and Texture reads from the cache path built by
 * GetSaveFilePath when that file exists, otherwise it downloads.
 */
using System;
using UnityEngine;
using SolteDor;
using SolteDor.Core;
using System.Collections.Generic;
using System.Collections;

public class CommonWebRequest
{
	/// <summary>
	/// Compared with the retry count in CheckErrorInfoAction; once the count reaches 5, the retry
	/// button is replaced by an inquiry button.
	/// </summary>
	private const int RETRY_COUNT_MAX = 5;
	/// <summary>
	/// Shared by every call; CreateLoadingPanel fills it once and DestryLoadingPanel clears it, so
	/// Api with loading true depends on CreateLoadingPanel having run first.
	/// </summary>
	private static LoadingPanel mLoadingPanel = null;
	/// <summary>
	/// Set from last_base_time_u of the latest non-top response and sent back with every Api
	/// request; it stays 0 until such a response arrives.
	/// </summary>
	private static int mLastRenewDataTime;


	/// <summary>
	/// WEB API
	/// </summary>
	public static IEnumerator Api(string apiPath, IDictionary<string, object> postDataMap = null, Action<string> callback = null, bool loading = true, Action errorCallback = null)
	{
		// ローディングパネルを生成する
		if (loading)
		{
			CreateLoadingPanel();
		}

		string responseData = string.Empty;
		int retryCount = 0;

		VCHttpWebRequest webRequest = new VCHttpWebRequest();
		// URLの設定
		webRequest.SetURL(apiPath);

		if (postDataMap == null) {
			postDataMap = new Dictionary<string, object>();
		}
		// Added with Add into the caller's own map, so the map passed in must not already hold
		// this key.
		postDataMap.Add("last_renew_data_time", mLastRenewDataTime);

		// リクエストパラメータの設定
		webRequest.SetRequestParam ((Dictionary<string, object>)postDataMap);

		// 先に終わるフラグ
		bool renewDataFlag = false;
		// Both flags are written inside the response lambda and read only after the request
		// enumerator finishes, so the checks below see their final values.
		bool masterErrorFlag = false;
		var process = webRequest.ConnectStartAsync (response => {
			if (response.result) 
			{
				// 正常終了

				// データの更新チェック
				responseData = response.data;

				// マスターエラーチェック
				masterErrorFlag = MasterDao.CheckCommonMasterData(responseData);

				// A top API response skips config, user and room registration and the renew
				// checks, so it never changes mLastRenewDataTime or renewDataFlag.
				if(apiPath!="/api/top_api.php") {
					// 置換データのチェック
					MasterDao.CheckConfigData(responseData);

					// ユーザーデータの登録
					UserDao.CheckCommonUserData(responseData);

					// ユーザールームの登録
					MyRoomDao.CheckCommonUserData(responseData);

					//新データ更新チェック
					IDictionary<string, object> jsonDictionary = MiniJson.Deserialize (responseData) as Dictionary<string, object>;
					if (jsonDictionary != null && jsonDictionary.ContainsKey ("renew_data_flag")) 
					{
						renewDataFlag = (bool)jsonDictionary ["renew_data_flag"];
					}

					if (jsonDictionary != null && jsonDictionary.ContainsKey ("last_base_time_u")) 
					{
						// Convert.ToInt32 accepts whatever numeric type the JSON parser yields,
						// e.g. a long 12345 becomes the int 12345.
						int last_base_time_u = Convert.ToInt32 (jsonDictionary ["last_base_time_u"]);
						mLastRenewDataTime = last_base_time_u;
					}

				}
				MasterDao.tibiIconNum = 0;
			} 
			else 
			{
				// エラー
				if (errorCallback != null) {
					errorCallback();
				}

				// ローディングパネルを非表示
				if (loading)
				{
					// Hidden so the error popup is not covered; shown again below if the user
					// chooses retry.
					mLoadingPanel.Invisibul ();
				}

				// エラーダイアログを表示する
				CheckErrorInfoAction(response.errorInfo, (bool retry) => {
					if (retry) {
						if (loading)
						{
							mLoadingPanel.Visible(700);
						}
						
						response.errorInfo.OnRetry();
						// retryCount is captured by the lambda, so the next failure passes the
						// raised count to CheckErrorInfoAction; after five retries it receives 5
						// and offers an inquiry instead.
						retryCount++;
					} else {
						webRequest.Close();
					}
				}, retryCount);
			}
		});

		// ローディングパネルを表示する
		if (loading)
		{
			mLoadingPanel.Visible (700);
		}

		// Stepping the request enumerator here, one frame per step, drives the whole request
		// including retries; the caller must in turn step this coroutine.
		while (process.MoveNext ()) 
		{
			yield return null;
		}

		// ローディングパネルを非表示
		if (loading)
		{
			mLoadingPanel.Invisibul ();
		}

		// マスターデータエラーの場合
		if (masterErrorFlag) 
		{
			// Waits until the popup is dismissed, then loads the top scene and pauses one second.
			bool isDone = false;
			CommonPopupManager.ShowSmallPopupMessage(Message.DataFileError, delegate() {
				isDone = true;
			});
			while (isDone == false) 
			{
				yield return null;
			}

			// タイトルへ
			var loadSceneproces = CommonSceneManager.LoadScene (SceneName.TopScene);
			while(loadSceneproces.MoveNext()) {
				yield return null;
			}

			yield return new WaitForSeconds(1.0f);
		}

		// データ更新エラーの場合
		if (renewDataFlag) 
		{
			bool isDone = false;
			CommonPopupManager.ShowSmallPopupMessage(Message.DataUpdate, delegate() {
				isDone = true;
			});
			while (isDone == false) 
			{
				yield return null;
			}

			// タイトルへ
			var loadSceneproces = CommonSceneManager.LoadScene (SceneName.TopScene);
			while(loadSceneproces.MoveNext()) {
				yield return null;
			}

			yield return new WaitForSeconds(1.0f);
			// Ends the coroutine so the callback is not invoked when the data must be renewed.
			yield break;
		}

		// 非同期通信終了通知
		if (callback != null) {
			callback(responseData);
		}
	}

	/// <summary>
	/// WEB API(非同期)
	/// </summary>
	public static IEnumerator AsynchronousAPI(string apiPath, IDictionary<string, object> postDataMap, IDictionary<string, object> getDataMap = null, Action<string> callback = null)
	{
		// Uses no loading panel, no renew time and no error popup; on a failed response
		// responseData stays empty and the callback still receives it.
		VCHttpWebRequest webRequest = new VCHttpWebRequest();
		
		// URLの設定
		webRequest.SetURL(apiPath);
		
		if (postDataMap == null) {
			postDataMap = new Dictionary<string, object>();
		}

		if (getDataMap == null) {
			getDataMap = new Dictionary<string, object>();
		}


		string responseData = string.Empty;

		// リクエストパラメータの設定
		webRequest.SetRequestParam ((Dictionary<string, object>)postDataMap, (Dictionary<string, object>)getDataMap);

		var process = webRequest.ConnectStartAsync(response => {
			if (response.result) 
			{
				// 正常終了
				responseData = response.data;

				// マスターエラーチェック
				MasterDao.CheckCommonMasterData(responseData);

				// 置換データのチェック
				MasterDao.CheckConfigData(responseData);


				// ユーザーデータの登録
				UserDao.CheckCommonUserData(responseData);
			}
		});
		
		while (process.MoveNext ()) 
		{
			yield return null;
		}

		// 非同期通信終了通知
		if (callback != null) {
			callback(responseData);
		}

	}

	/// <summary>
	/// ファイルのダウンロード
	/// </summary>
	public static IEnumerator Download(string url, string savePath, Action<bool> callback, bool errPopupFlag = true)
	{
		// Both flags are set by the progress lambda or by popup buttons, which can fire after the
		// download enumerator ends, so the loop below waits on isDone.
		bool isRetry;
		bool isDone;
		bool errCheck = false;

		// Each pass starts a fresh download; passes repeat while the user picks retry in the
		// failure popup.
		do {
			isRetry = false;
			isDone = false;

			IEnumerator process = VCDownloadUtility.StartDownload(url, savePath, (progress) => {
				if (progress.IsEndDownload() == true) {
					if (progress.GetResult() == VCDownloadResult.Success) 
					{	
						if (callback != null) {
							callback(true);
						}
						isDone = true;
						isRetry = false;
					} else {
						if(!errPopupFlag) {
							isDone = true;
							isRetry = false;
							if (callback != null) {
								callback(true);
							}
						}else {
							// Failures other than a timeout are also reported to the server once
							// the download enumerator ends; timeouts only show the popup.
							if(progress.GetResult() != VCDownloadResult.ErrorDownloadTimeout) {
								errCheck = true;
							}

							// The timeout message is shown for every kind of failure.
							string msgText = Message.ApiErrorTimeout;
							MessagePopup.Format buttonFormat = new MessagePopup.Format();
							buttonFormat.SetButton(Message.ApiErrorButtonRetry, delegate() {
								isDone = true;
								isRetry = true;
								CommonPopupManager.ClosePopup();
							}, Message.ApiErrorButtonGiveup, delegate() {
								if (callback != null) {
									callback(false);
								}

								isDone = true;
								isRetry = false;
								CommonPopupManager.ClosePopup();
							});

							CommonPopupManager.ShowSmallPopupMessage (msgText, null, 20, buttonFormat);
						}
					}
				}
			});

			while (process.MoveNext ()) 
			{
				yield return null;
			}

			if(errCheck) {
				errCheck = false;
				IEnumerator process2 = ErrorCallDao.DoErrorCallPostAPI(string.Format(Message.ErrorMaterial, url), ErrorCallDao.ERROR_TYPE.ERROR);
				while (process2.MoveNext ()) 
				{
					yield return null;
				}
			}

			// Holds the coroutine until the success path or a popup button sets isDone.
			while (isDone == false) {
				yield return null;
			}

		} while (isRetry);
	} 

	/// <summary>
	/// テクスチャーの取得
	/// </summary>
	public static IEnumerator Texture(string url, Action<Texture2D> callback, int width = 0, int height = 0)
	{
		// A null savePath means no cache location, so the image is downloaded on every call.
		string savePath = GetSaveFilePath ( url);
		if (savePath == null || FileUtility.IsFile (savePath) == false) 
		{
			// ※通信が走る
			if(!url.Contains("type=")) {
				// typeを用いた画像はOK
				Debug.Log("<color=yellow>Image Get Each Time!! : " + url + "</color>");
			}
			// On a failed download the callback is not invoked at all.
			IEnumerator process = VCDownloadUtility.StartDownloadTexture2D(url, savePath, (progress, backTexture) => {
				if (progress.GetResult() == VCDownloadResult.Success) 
				{
					if (callback != null) {
						if (backTexture != null)	{
							// Repeat wrap mode is set only on downloaded textures, not on those
							// loaded from the cache file.
							backTexture.wrapMode = TextureWrapMode.Repeat;
						}
						callback(backTexture);
					}
				}
			});
			
			while (process.MoveNext ()) 
			{
				yield return null;
			}
		} else {
			if (callback != null) {
				// テクスチャ読み込み
				Texture2D tmpTex = FileUtility.Texture2DFromFile(savePath, width, height);

				// コールバック
				callback(tmpTex);
			}
		}
	}



	public static LoadingPanel GetLoadingPanel()
	{
		// Builds the panel first if none exists, so the returned value is not null.
		CreateLoadingPanel ();
		return mLoadingPanel;
	}

	/// <summary>
	/// ローディングパネルの生成
	/// </summary>
	private static void CreateLoadingPanel()
	{
		if (mLoadingPanel != null) 
		{
			return;
		}

		GameObject pGameObject = new GameObject ("Loading");
		mLoadingPanel = pGameObject.AddComponent<LoadingPanel> ();
	}

	/// <summary>
	/// ローディングパネルの破棄
	/// </summary>
	public static void DestryLoadingPanel()
	{
		if (mLoadingPanel == null) 
		{
			return;
		}
		// Destroys the whole GameObject; clearing the field lets the next CreateLoadingPanel build
		// a new one.
		GameObject.Destroy (mLoadingPanel.gameObject);
		mLoadingPanel = null;
	}


	/// <summary>
	/// エラー時の処理
	/// </summary>
	/// <param name="errorInfo">Error info.</param>
	/// <param name="doneCallback">Done callback.</param>
	/// <param name="retryCount">Retry count.</param>
	public static void CheckErrorInfoAction( ApiErrorInfo errorInfo, Action<bool> doneCallback, int retryCount = 0 )
	{
		// Set by the button delegates and read in the popup close callback at the end.
		bool isRetry = false;
		bool isInquiry = false;
		string messageText = string.Empty;
		MessagePopup.Format buttonFormat = new MessagePopup.Format();

		switch (errorInfo.errorStatus) 
		{
		// No error: reports false at once, without any popup.
		case VCHttpWebRequest.ErrorStatus.None:

			if (doneCallback != null) {
				doneCallback (false);
			}
			return;

		case VCHttpWebRequest.ErrorStatus.Timeout:

			if( retryCount < RETRY_COUNT_MAX)
			{
				messageText = Message.ApiErrorTimeout;
				buttonFormat.SetButton(Message.ApiErrorButtonRetry, delegate() {
					isRetry = true;
					CommonPopupManager.ClosePopup();
				}, Message.ApiErrorButtonGiveup, delegate() {
					CommonSceneManager.LoadSceneSync(SceneName.TopScene);
				});
			}
			else
			{
				messageText = Message.ApiErrorInquiry;
				buttonFormat.SetButton(Message.ApiErrorButtonInquiry, delegate() {
					isInquiry = true;
					CommonPopupManager.ClosePopup();
				}, Message.ApiErrorButtonGiveup, delegate() {
					CommonSceneManager.LoadSceneSync(SceneName.TopScene);
				});
			}

			break;

		case VCHttpWebRequest.ErrorStatus.Transferred:

			messageText = Message.ApiErrorTransferred;
			buttonFormat.SetButton(Message.ApiErrorButtonReset, delegate() {
				VCUserRegisterUtility.UserDelete();
				PlayerPrefs.DeleteAll();

				ShortCutStoryHelper.RemoveStory();
				
				FileUtility.DeleteDirectory(VCPlugin.GetPersistentDataPath() + "/Data");
				
				CommonSceneManager.LoadSceneSync(SceneName.TopScene);
			}, Message.ApiErrorButtonQuit, delegate() {
				Application.Quit();
			});

			break;

		// Marks the session for restore with type 1 and switches to the user restore scene; no
		// buttons are set for this case.
		case VCHttpWebRequest.ErrorStatus.AccountDeleted:
			SessionData.Set<int>(SessionDataKey.RESTORE_TYPE, 1);
			CommonSceneManager.LoadSceneSync(SceneName.UserRestoreScene);
			break;

		case VCHttpWebRequest.ErrorStatus.Maintenance:

			messageText = errorInfo.message;
			buttonFormat.SetButton(Message.OK, delegate() {
				// OK here reports retry true, so Api calls OnRetry; MaintenanceParts below sends
				// the user to the top scene instead.
				isRetry = true;
				CommonPopupManager.ClosePopup();
			});
			break;

		case VCHttpWebRequest.ErrorStatus.MaintenanceParts:

			messageText = errorInfo.message;
			buttonFormat.SetButton(Message.OK, delegate() {
				CommonSceneManager.LoadSceneSync(SceneName.TopScene);
			});
			break;

		case VCHttpWebRequest.ErrorStatus.ForceUpdate:

			// Uses its own prefab popup and is excluded from the small popup below, so
			// doneCallback is never called for this status.
			CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/UpdateMessagePopup"), null);
			break;

		case VCHttpWebRequest.ErrorStatus.ApiError:
			if (!string.IsNullOrEmpty(errorInfo.message)) {
				messageText = errorInfo.message;
			} else {
				messageText = string.Format (Message.ApiErrorApiErrorCode, errorInfo.code);
			}

			if( retryCount < RETRY_COUNT_MAX)
			{
				buttonFormat.SetButton(Message.ApiErrorButtonRetry, delegate() {
					isRetry = true;
					CommonPopupManager.ClosePopup();
				}, Message.ApiErrorButtonGiveup, delegate() {
					CommonSceneManager.LoadSceneSync(SceneName.TopScene);
				});
			}
			else
			{
				// Past the limit, the server message is replaced by the inquiry message.
				messageText = Message.ApiErrorInquiry;
				buttonFormat.SetButton(Message.ApiErrorButtonInquiry, delegate() {
					isInquiry = true;
					CommonPopupManager.ClosePopup();
				}, Message.ApiErrorButtonGiveup, delegate() {
					CommonSceneManager.LoadSceneSync(SceneName.TopScene);
				});
			}

			break;

		case VCHttpWebRequest.ErrorStatus.Exception:
			if (!string.IsNullOrEmpty(errorInfo.message)) {
				messageText = errorInfo.message;
			} else {
				// A code of 0 or below, e.g. -1, falls through to the unknown-error message.
				if (0 < errorInfo.code) {
					messageText = string.Format (Message.ApiErrorApiErrorCode, errorInfo.code);
				} else {
					messageText = Message.ApiErrorUnknown;
				}
			}

			buttonFormat.SetButton(Message.OK, delegate() {
				CommonSceneManager.LoadSceneSync(SceneName.TopScene);
			});
			break;

		default:

			messageText = Message.ApiErrorUnknown;
			buttonFormat.SetButton(Message.OK, delegate() {
				CommonSceneManager.LoadSceneSync(SceneName.TopScene);
			});
			break;

		}

		if (errorInfo.errorStatus != VCHttpWebRequest.ErrorStatus.ForceUpdate) {
			// On close, an inquiry opens the support page with the stored UID appended and quits
			// the app; otherwise doneCallback gets isRetry, which stays false unless a retry or OK
			// button set it.
			CommonPopupManager.ShowSmallPopupMessage (messageText, delegate() {
				if (isInquiry) {
					CommonPopupManager.ClosePopup();
					string url = "https://support.example/ggl/view_inquire.php?d=" + VCPermanentData.GetData (VCPermanentData.KEY.UID);
					Application.OpenURL (url);
					Application.Quit ();
				} else {
					if (doneCallback != null) {
						doneCallback (isRetry);
					}
				}
			}, 20, buttonFormat);
		}
	}


	/// <summary>
	/// 保存パスを取得する
	/// </summary>
	/// <returns>The save file path.</returns>
	/// <param name="url">URL.</param>
	private static string GetSaveFilePath( string url )
	{
		// Returns null when no cache-type parameter name is set, when the cache directory is
		// empty, or when the URL lacks the parameter.
		string cacheTypeParamName = MasterDao.MCacheTypeParamName;
		if (cacheTypeParamName == null || cacheTypeParamName == string.Empty) {
			return null;
		}

		Uri uri = new Uri (url);
		string path = uri.AbsolutePath;
		string queryString = uri.Query;
		Dictionary<string,string> dic = StringUtility.ParseQueryString (queryString);

		string AssetBundleDir = null;
		if(dic != null && dic.ContainsKey(cacheTypeParamName))
		{
			// For example, with parameter name t and query ?t=2, the type is 2 and the result is
			// the type-2 cache directory plus the URL path, such as /img/a.png; a non-numeric
			// value makes Convert.ToInt32 throw FormatException.
			int type = Convert.ToInt32 (dic [cacheTypeParamName]);
			AssetBundleDir = FileUtility.GetCacheDirPath (type,"");
			if (AssetBundleDir == string.Empty) {
				return null;
			}
			if (type == 3) {
				// Type 3 adds a folder named for today's date, so a file cached on an earlier day
				// is not found and is downloaded again.
				AssetBundleDir = AssetBundleDir + "/" + System.DateTime.Now.ToString("yyyyMMdd");
			}
			AssetBundleDir = AssetBundleDir + path;
		} 

		return AssetBundleDir;
	}
}
