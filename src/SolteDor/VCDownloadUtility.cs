/*
 * Provides static shortcuts that forward downloads to VCDownloadRequest, plus a handler that keeps
 * locally saved downloadable files in step with a list returned by a web API.
 * VCDownloadApiHandler.ConnectStartAsync runs two stages in order. ProcessConnectApi loads the
 * local version list, asks the API for the current list, deletes stale files and queues the files
 * that need fetching. ProcessDownload then fetches the queued files one by one through
 * VCDownloadRequestDownloadOnly and rewrites the local list file. DeleteStartAsync removes saved
 * files by download group and rewrites the same file. The handlers share the list file at
 * SOLTEDOR_DOWNLOAD_LIST_PATH and the in-memory cache DlcVersionListData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace SolteDor {
	using Core;
	public static class VCDownloadUtility {
		/// <summary>
		/// Each of these six methods only returns the enumerator built by the matching
		/// VCDownloadRequest method, so the caller still has to run that enumerator, for example as
		/// a coroutine.
		/// </summary>
		public static IEnumerator StartDownload(string url, string save_path, Action<VCDownloadRequest.ProgressInfo> onProgress = null) {
			return VCDownloadRequest.StartDownload(url, save_path, onProgress);
		}

		public static IEnumerator StartDownloadTexture2D(string url, string save_path, Action<VCDownloadRequest.ProgressInfo, Texture2D> onProgress = null) {
			return VCDownloadRequest.StartDownloadTexture2D(url, save_path, onProgress);
		}

		public static IEnumerator StartDownloadAudioClip(string url, string save_path, Action<VCDownloadRequest.ProgressInfo, AudioClip> onProgress = null) {
			return VCDownloadRequest.StartDownloadAudioClip(url, save_path, onProgress);
		}

		public static IEnumerator StartDownloadOrCache(string url, Action<VCDownloadRequest.ProgressInfo> onProgress = null) {
			return VCDownloadRequest.StartDownloadOrCache(url, onProgress);
		}

		public static IEnumerator StartDownloadOrCacheTexture2D(string url, Action<VCDownloadRequest.ProgressInfo, Texture2D> onProgress = null) {
			return VCDownloadRequest.StartDownloadOrCacheTexture2D(url, onProgress);
		}

		public static IEnumerator StartDownloadOrCacheAudioClip(string url, Action<VCDownloadRequest.ProgressInfo, AudioClip> onProgress = null) {
			return VCDownloadRequest.StartDownloadOrCacheAudioClip(url, onProgress);
		}

		/// <summary>
		/// The single file that holds the saved version list; ProcessConnectApi and
		/// DeleteStartAsync read it, and ProcessDownload and DeleteStartAsync delete it and write
		/// it again.
		/// </summary>
		private static readonly string SOLTEDOR_DOWNLOAD_LIST_PATH = VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + "vc_dlc_version_list.dat";

		#region Download API
		//ダウンロード処理を簡易化したクラス
		public class VCDownloadApiHandler {
			/// <summary>
			/// The stage reached is kept on the instance, so calling ConnectStartAsync again after
			/// a failure resumes at the stage that failed instead of starting over.
			/// </summary>
			public enum ProcessStatus {
				None,
				ConnectApi,
				Download,
				Complete,
			}
			/// <summary>
			/// Each entry is a string dictionary with the four keys below; MiniJson writes the
			/// whole list as a JSON array of objects, which is the shape the regex check expects
			/// when the file is read back.
			/// </summary>
			public class DlcVersionList : List<Dictionary<string, string>> {
				public static readonly string itemKeyFilePath = "file_path";
				public static readonly string itemKeyFileDir = "file_dir";
				public static readonly string itemKeyHash = "hash";
				public static readonly string itemKeyDownloadGroup = "download_group";

				public DlcVersionList() : base() {

				}

				/// <summary>
				/// Updates the entry in place when one with the same file_path exists, otherwise
				/// appends a new one, so file_path stays unique; it always returns true.
				/// </summary>
				public bool AddItem(string file_path, string file_dir, string hash, int download_group) {
					// Every entry comes from this method and carries all four keys, so indexing
					// file_path inside the lookup finds a value.
					Dictionary<string, string> item = Find((a) => a[itemKeyFilePath] == file_path);
					if(item == null) {
						item = new Dictionary<string, string>();
						Add(item);
					}

					item[itemKeyFilePath] = file_path;
					item[itemKeyFileDir] = file_dir;
					item[itemKeyHash] = hash;
					// The group is stored as a decimal string and turned back into a number with
					// int.Parse when entries are read or filtered.
					item[itemKeyDownloadGroup] = download_group.ToString();

					return true;
				}

				public string JsonSerialize() {
					string json = MiniJson.Serialize(this);
					return json;
				}
			}
			
			public enum Result {
				None,
				Downloading,
				Success,
				ErrorDownloadTimeout,       //ダウンロード処理タイムアウトエラー
				ErrorDownloadConnect,       //ダウンロード通信エラー
				ErrorDownloadStorage,       //ダウンロードストレージ切り詰めエラー
				ErrorDownloadUnknown,       //ダウンロード未定義エラー
				ErrorApiTimeout,            //API処理タイムアウトエラー
				ErrorApiMaintenance,        //Apiメンテナンスエラー
				ErrorApiMaintenanceParts,   //Apiメンテナンスパーツ毎エラー
				ErrorApiForceUpdate,        //Api強制バージョンアップエラー
				ErrorApiTransferred,        //Apiアカウント引き継ぎエラー
				ErrorApiAccountDeleted,     //Apiアカウント削除エラー
				ErrorApiUnknown,            //API未定義エラー
			}
			/// <summary>
			/// ConnectStartAsync passes the same instance to its callback every time, updating its
			/// fields in place; downloadRequestCount is filled from an int.
			/// </summary>
			public class ProgressInfo {
				public Result result;
				public float downloadFileProgress;
				public int downloadedCount;
				public float downloadRequestCount;
			}

			//API
			private static readonly string API_REQUEST_KEY_DOWNLOAD_GROUP_LIST = "download_group_list";
			private static readonly string API_RESPONSE_KEY_STATUS = "status";
			private static readonly string API_RESPONSE_KEY_DLC_LIST = "dlc_list";
			private static readonly string API_RESPONSE_KEY_IS_FORCE_CALC_HASH = "is_force_calc_hash";
			private static readonly string API_RESPONSE_KEY_FILE_PATH = "file_path";
			private static readonly string API_RESPONSE_KEY_FILE_DIR = "file_dir";
			private static readonly string API_RESPONSE_KEY_HASH = "hash";
			private static readonly string API_RESPONSE_KEY_DOWNLOAD_GROUP = "download_group";

			/// <summary>
			/// A null or empty group list means every group: the API request, the stale-file check
			/// and DeleteStartAsync all treat it that way.
			/// </summary>
			private List<int> groupList = null;
			private float timeout = 0.0f;
			/// <summary>
			/// Built by ProcessConnectApi and run by ProcessDownload; it stays null when nothing
			/// needs downloading.
			/// </summary>
			private VCDownloadRequestDownloadOnly request = null;

			/// <summary>
			/// Often the same object as DlcVersionListData.LocalDlcVersionList, so adding or
			/// removing entries here also changes the shared cache.
			/// </summary>
			private DlcVersionList dlcVersionList = null;

			public ProcessStatus processStatus { get; private set; }

			public VCDownloadApiHandler(List<int> group_list) {
				processStatus = ProcessStatus.None;
				groupList = group_list;
				timeout = 10.0f;
			}

			/// <summary>
			/// onAction is called without a null check: with progress updates during the download,
			/// and once more with the final result.
			/// </summary>
			public IEnumerator ConnectStartAsync(Action<ProgressInfo> onAction) {
				//ダウンロード進捗手動計算用変数
				ProgressInfo progress_info = new ProgressInfo();
				progress_info.result = Result.Downloading;

				///////////////////////////////////////////////////////
				//DLCリストダウンロード
				///////////////////////////////////////////////////////

				if (processStatus == ProcessStatus.None) {
					processStatus = ProcessStatus.ConnectApi;
				}

				// Waits one frame between stages, and again below.
				yield return null;

				if (processStatus == ProcessStatus.ConnectApi) {
					Result res = Result.None;
					IEnumerator proc = ProcessConnectApi((a) => { res = a; });
					// Runs the nested enumerator by hand, one frame per step, and ignores its
					// Current values.
					while (proc.MoveNext()) {
						yield return null;
					}

					// On failure processStatus stays ConnectApi, so the next call asks the API
					// again.
					if (res == Result.Success) {
						processStatus = ProcessStatus.Download;
					} else {
						progress_info.result = res;
						onAction(progress_info);
						yield break;
					}
				}

				yield return null;

				if (processStatus == ProcessStatus.Download) {
					Result res = Result.None;
					IEnumerator proc = ProcessDownload((progress, downloaded_count, request_count) => {
						progress_info.downloadFileProgress = progress;
						progress_info.downloadedCount = downloaded_count;
						progress_info.downloadRequestCount = request_count;
						onAction(progress_info);
					}, (a) => { res = a; });

					while (proc.MoveNext()) yield return null;

					// On failure processStatus stays Download, so the next call skips the API and
					// reruns ProcessDownload on the same request. That request starts again from
					// its DownloadedCount.
					if (res == Result.Success) {
						processStatus = ProcessStatus.Complete;
					} else {
						progress_info.result = res;
						onAction(progress_info);
						yield break;
					}
				}

				// After Complete, later calls skip both stages and report Success after two
				// frames.
				progress_info.result = Result.Success;
				onAction(progress_info);
			}

			/// <summary>
			/// Loads the version list the same way ProcessConnectApi does, then deletes the saved
			/// files of the listed groups and writes the reduced list back. If no list file was
			/// read, the list is empty and nothing is deleted.
			/// </summary>
			public IEnumerator DeleteStartAsync() {
				if (DlcVersionListData.LocalDlcVersionList != null && DlcVersionListData.LocalDlcVersionList.Count > 0) {
					dlcVersionList = DlcVersionListData.LocalDlcVersionList;
				} else {
					dlcVersionList = new DlcVersionList();

					//ローカルのリストデータをパース
					byte[] local_list_data = null;
					// Passes on every value ReadAsync yields and keeps the last one as the file
					// contents.
					foreach (byte[] o in VCLocalFileAccess.ReadAsync(SOLTEDOR_DOWNLOAD_LIST_PATH)) { local_list_data = o; yield return o; }

					if (local_list_data != null) {
						bool is_clear_local_cache = false;
						string local_json_str = Encoding.UTF8.GetString(local_list_data);
						//ローカルのキャッシュデータをパースしてみて形式がおかしかったらクリアリクエスト

						Regex regex = new Regex("\\[(\\{.*\\})\\]");
						if (!regex.IsMatch(local_json_str)) {
							is_clear_local_cache = true;
						} else {
							IList local_list = MiniJson.Deserialize(local_json_str) as IList;
							if (local_list != null && local_list.Count > 0) {
								foreach (System.Collections.IDictionary dlc_item in local_list) {
									//key足りなかったらクリアリクエスト
									if (dlc_item.Contains(DlcVersionList.itemKeyFilePath) == false ||
										dlc_item.Contains(DlcVersionList.itemKeyFileDir) == false ||
										dlc_item.Contains(DlcVersionList.itemKeyHash) == false ||
										dlc_item.Contains(DlcVersionList.itemKeyDownloadGroup) == false) {
										is_clear_local_cache = true;
										break;
									}

									//value中身からだった,今アップしてるdlcはそんなことないと思うけど
									//一応
									if (dlc_item[DlcVersionList.itemKeyFilePath] == null ||
										dlc_item[DlcVersionList.itemKeyFileDir] == null ||
										dlc_item[DlcVersionList.itemKeyHash] == null ||
										dlc_item[DlcVersionList.itemKeyDownloadGroup] == null) {
										is_clear_local_cache = true;
										break;
									}

									// The group was saved as a string, so it is converted back
									// with ToString and int.Parse.
									dlcVersionList.AddItem(
										dlc_item[DlcVersionList.itemKeyFilePath].ToString(),
										dlc_item[DlcVersionList.itemKeyFileDir].ToString(),
										dlc_item[DlcVersionList.itemKeyHash].ToString(),
										int.Parse(dlc_item[DlcVersionList.itemKeyDownloadGroup].ToString())
										);
								}
							}
						}

						//クリアのリクエストがあったら削除
						if (is_clear_local_cache) {
							dlcVersionList.Clear();
							VCLocalFileAccess.Delete(SOLTEDOR_DOWNLOAD_LIST_PATH);

							//キャッシュデータクリア
							DlcVersionListData.Reset();
							// A malformed list leaves nothing to match, so no files are deleted;
							// only the list file and the cache are cleared.
							yield break;
						}
					}
				}


				//削除するものフィルタリング
				List<IDictionary> delete_list = new List<IDictionary>();
				for (int i = 0; i < dlcVersionList.Count; i++) {
					//groupList自体がnullかEmpty⇒全DLC削除
					//groupListに該当したら追加

					if (groupList == null || groupList.Count <= 0) {
						delete_list.Add(dlcVersionList[i]);
					} else {
						// Example: with groupList [2], an entry whose download_group is "2" is
						// selected and one with "3" is kept.
						int dlcGroup = int.Parse(dlcVersionList[i][DlcVersionList.itemKeyDownloadGroup]);
						if (groupList.Contains(dlcGroup)) {
							delete_list.Add(dlcVersionList[i]);
						}
					}
				}

				//削除処理
				if (delete_list.Count > 0) {
					foreach (IDictionary dlc in delete_list) {
						// The response key and DlcVersionList.itemKeyFilePath are the same string,
						// "file_path", so list entries can be read with the response key.
						string path = dlc[API_RESPONSE_KEY_FILE_PATH].ToString();
						string dlc_save_path = (VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + path);
						if (System.IO.File.Exists(dlc_save_path)) {
							VCLocalFileAccess.Delete(dlc_save_path);
						}
						// delete_list holds the same dictionary objects as dlcVersionList, so this
						// lookup finds the entry for the path and removes it.
						Dictionary<string, string> find_dlc = dlcVersionList.Find((a) => a[DlcVersionList.itemKeyFilePath] == path);
						if (find_dlc != null) {
							dlcVersionList.Remove(find_dlc);
						}
					}
					yield return null;

					// The old list file is deleted before the new one is written. This happens
					// only when something was deleted, so otherwise the file is left as it was.
					VCLocalFileAccess.Delete(SOLTEDOR_DOWNLOAD_LIST_PATH);

					//アプリローカルデータにDLCリストを書き込む
					string write_dlc_json = dlcVersionList.JsonSerialize();
					byte[] write_dlc_json_data = System.Text.Encoding.UTF8.GetBytes(write_dlc_json);
					IEnumerator write_async_proc = VCLocalFileAccess.WriteAsync(SOLTEDOR_DOWNLOAD_LIST_PATH, write_dlc_json_data);
					while (write_async_proc.MoveNext()) {
						yield return write_async_proc.Current;
					}

					//DLCリストの書き込みが終わったのでキャッシュデータ更新
					DlcVersionListData.LocalDlcVersionList = dlcVersionList;
				}

				yield break;
			}


			/// <summary>
			/// Reads the local list, posts the group list to /download_api.php and compares the
			/// response with local files. It deletes files the server no longer lists, fills the
			/// request field, and then reports the outcome through result. Unlike DeleteStartAsync,
			/// a malformed local list here only empties the list and processing continues.
			/// </summary>
			private IEnumerator ProcessConnectApi(Action<Result> result) {
				///////////////////////////////////////////////////////////
				//初期化
				///////////////////////////////////////////////////////////

				Result res = Result.None;
				IList dlc_list = null;
				List<IDictionary> delete_list = new List<IDictionary>();

				///////////////////////////////////////////////////////////
				//ローカルキャッシュとの比較
				///////////////////////////////////////////////////////////

				if(DlcVersionListData.LocalDlcVersionList != null && DlcVersionListData.LocalDlcVersionList.Count > 0) {
					dlcVersionList = DlcVersionListData.LocalDlcVersionList;
				}else {
					dlcVersionList = new DlcVersionList();

					//ローカルのリストデータをパース
					byte[] local_list_data = null;
					foreach(byte[] o in VCLocalFileAccess.ReadAsync(SOLTEDOR_DOWNLOAD_LIST_PATH)) { local_list_data = o; yield return o; }

					if (local_list_data != null) {
						bool is_clear_local_cache = false;
						string local_json_str = Encoding.UTF8.GetString(local_list_data);
						//ローカルのキャッシュデータをパースしてみて形式がおかしかったらクリアリクエスト

						Regex regex = new Regex("\\[(\\{.*\\})\\]");
						if (!regex.IsMatch(local_json_str)) {
							is_clear_local_cache = true;
						} else {
							IList local_list = MiniJson.Deserialize(local_json_str) as IList;
							if (local_list != null && local_list.Count > 0) {
								foreach (System.Collections.IDictionary dlc_item in local_list) {
									//key足りなかったらクリアリクエスト
									if (dlc_item.Contains(DlcVersionList.itemKeyFilePath) == false ||
										dlc_item.Contains(DlcVersionList.itemKeyFileDir) == false ||
										dlc_item.Contains(DlcVersionList.itemKeyHash) == false ||
										dlc_item.Contains(DlcVersionList.itemKeyDownloadGroup) == false) {
										is_clear_local_cache = true;
										break;
									}

									//value中身からだった,今アップしてるdlcはそんなことないと思うけど
                                    //一応
									if (dlc_item[DlcVersionList.itemKeyFilePath] == null ||
										dlc_item[DlcVersionList.itemKeyFileDir] == null ||
										dlc_item[DlcVersionList.itemKeyHash] == null ||
										dlc_item[DlcVersionList.itemKeyDownloadGroup] == null) {
										is_clear_local_cache = true;
										break;
									}

									dlcVersionList.AddItem(
										dlc_item[DlcVersionList.itemKeyFilePath].ToString(),
										dlc_item[DlcVersionList.itemKeyFileDir].ToString(),
										dlc_item[DlcVersionList.itemKeyHash].ToString(),
										int.Parse(dlc_item[DlcVersionList.itemKeyDownloadGroup].ToString())
										);
								}
							}
						}

						//クリアのリクエストがあったら削除
						if (is_clear_local_cache) {
							dlcVersionList.Clear();
							VCLocalFileAccess.Delete(SOLTEDOR_DOWNLOAD_LIST_PATH);

							//キャッシュデータクリア
							DlcVersionListData.Reset();
						}

						//キャッシュデータ更新
						DlcVersionListData.LocalDlcVersionList = dlcVersionList;
					}
				}


				Dictionary<string, object> postData = new Dictionary<string, object>();
				// groupList is sent unchanged, which may be null or empty.
				postData[API_REQUEST_KEY_DOWNLOAD_GROUP_LIST] = groupList;

				//groupListが空ならすべてダウンロード
				bool isAllDownload = true;
				if (groupList != null && groupList.Count > 0) {
					isAllDownload = false;
				}

				///////////////////////////////////////////////////////////
				//DLC Listリクエスト
				///////////////////////////////////////////////////////////

				VCHttpWebRequest webRequest = new VCHttpWebRequest();
				webRequest.SetURL("/download_api.php");
				webRequest.SetRequestParam(postData, null);

				// Runs when the web request finishes and writes its outcome into res, dlc_list and
				// delete_list, which the steps after the request loop then read.
				Action<ApiResponseInfo> endWebAPICallback = (response) => {
					if (response.result) {
						Dictionary<string, object> deserializedRecvData = null;
						deserializedRecvData = MiniJson.Deserialize(response.data) as Dictionary<string, object>;

						// A false status in the response is reported as ErrorApiUnknown.
						bool status = bool.Parse(deserializedRecvData[API_RESPONSE_KEY_STATUS].ToString());
						
						if (status) {
							bool is_force_calc_hash = false;
							is_force_calc_hash = bool.Parse(deserializedRecvData[API_RESPONSE_KEY_IS_FORCE_CALC_HASH].ToString());
							if (deserializedRecvData.ContainsKey(API_RESPONSE_KEY_DLC_LIST)) {
								dlc_list = deserializedRecvData[API_RESPONSE_KEY_DLC_LIST] as IList;
								if (dlc_list != null) {
									//新しく差し替わったDLC消す
									if(dlcVersionList != null && isAllDownload) {
										for(int i = 0; i < dlcVersionList.Count; i++) {
											bool p_flg = false;
											for(int j = dlc_list.Count - 1; j >= 0; j--) {
												IDictionary new_dlc = dlc_list[j] as IDictionary;
												if(dlcVersionList[i][DlcVersionList.itemKeyFilePath] == new_dlc[API_RESPONSE_KEY_FILE_PATH].ToString()) {
													p_flg = true;
													break;
												}
											}
											if (!p_flg) {
												delete_list.Add(dlcVersionList[i]);
											}
										}
									}

									//強制ハッシュ化 && DLCリストファイルのローカルキャッシュがあるか
									DlcVersionList check_dlc_list = dlcVersionList;
									if(!is_force_calc_hash || dlcVersionList.Count == 0) {
										check_dlc_list = null;
									}

									// Walks backwards so removing element i does not shift
									// elements not yet visited.
									for (int i = dlc_list.Count - 1; i >= 0; i--) {
										IDictionary dlc = dlc_list[i] as IDictionary;

										string filePath = dlc[API_RESPONSE_KEY_FILE_PATH].ToString();
										string fileDir = dlc[API_RESPONSE_KEY_FILE_DIR].ToString();
										string hash = dlc[API_RESPONSE_KEY_HASH].ToString();
										string dl_group = dlc[API_RESPONSE_KEY_DOWNLOAD_GROUP].ToString();

										//ハッシュ値からダウンロードするか判定処理を呼ぶ
										if (!this.IsNeedDownload(check_dlc_list, filePath, hash)){
											//DLC配列からDLCを削除
											dlc_list.Remove(dlc_list[i]);
										}

										//DLCリストファイルのローカルキャッシュ
										dlcVersionList.AddItem(
											filePath,
											fileDir,
											hash,
											int.Parse(dl_group)
											);
									}
								}
							}

							// Success is also reported when the response has no dlc_list.
							res = Result.Success;

							//リクエスト来たらハッシュチェックのキャッシュ切る
							DlcVersionListData.IsFirstHashCheck = true;
						} else {
							res = Result.ErrorApiUnknown;
							webRequest = null;
						}
					} else {
						// Maps each HTTP-layer error status to the matching Result; any other
						// status becomes ErrorApiUnknown.
						switch (response.errorInfo.errorStatus) {
							case VCHttpWebRequest.ErrorStatus.Timeout:
								res = Result.ErrorApiTimeout;
								break;
							case VCHttpWebRequest.ErrorStatus.ForceUpdate:
								res = Result.ErrorApiForceUpdate;
								break;
							case VCHttpWebRequest.ErrorStatus.Maintenance:
								res = Result.ErrorApiMaintenance;
								break;
							case VCHttpWebRequest.ErrorStatus.MaintenanceParts:
								res = Result.ErrorApiMaintenanceParts;
								break;
							case VCHttpWebRequest.ErrorStatus.Transferred:
								res = Result.ErrorApiTransferred;
								break;
							case VCHttpWebRequest.ErrorStatus.AccountDeleted:
								res = Result.ErrorApiAccountDeleted;
								break;
							default:
								res = Result.ErrorApiUnknown;
								break;
						}

						webRequest = null;
					}
				};

				{
					IEnumerator proc = webRequest.ConnectStartAsync(endWebAPICallback);
					while (proc.MoveNext()) {
						// An error set by the callback is passed to result and stops the method
						// before the next frame is yielded.
						if (res != Result.None && res != Result.Downloading && res != Result.Success) {
							result(res);
							yield break;
						}
						yield return proc.Current;
					}
				}

				///////////////////////////////////////////////////////////
				//######ここから処理続いてます
				///////////////////////////////////////////////////////////

				//削除処理
				if (delete_list.Count > 0) {
					//削除対象のDLCを削除
					foreach (IDictionary dlc in delete_list) {
						string path = dlc[API_RESPONSE_KEY_FILE_PATH].ToString();
						string dlc_save_path = (VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + path);
						if (System.IO.File.Exists(dlc_save_path)) {
							VCLocalFileAccess.Delete(dlc_save_path);
						}
						Dictionary<string, string> find_dlc = dlcVersionList.Find((a) => a[DlcVersionList.itemKeyFilePath] == path);
						if(find_dlc != null) {
							dlcVersionList.Remove(find_dlc);
						}
					}
					yield return null;
				}


				// リクエスト準備
				if (dlc_list != null && dlc_list.Count > 0) {
					request = new VCDownloadRequestDownloadOnly(timeout);

					foreach (IDictionary dlc in dlc_list) {
						string path = dlc[API_RESPONSE_KEY_FILE_PATH].ToString();
						string dir = dlc[API_RESPONSE_KEY_FILE_DIR].ToString();
						string hash = dlc[API_RESPONSE_KEY_HASH].ToString();

						// The remote URL includes file_dir, but the save path uses only file_path,
						// so two entries with the same file_path and different directories share
						// one local file.
						string url = VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_URL_ROOT + dir + path;
						string savePath = VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + path;

						// Adds the server's hash to the request as URL parameter "v".
						request.Add(url, savePath, new Dictionary<string, string>() { { "v", hash } });
					}
				}

				result(Result.Success);

				yield break;
			}

			/// <summary>
			/// res starts as Success and only error results from the finished download items
			/// replace it. The list file is written only when the request is null or fully
			/// completed, so a failed batch leaves the new hashes unsaved.
			/// </summary>
			private IEnumerator ProcessDownload(Action<float, int, int> onProgress, Action<Result> result) {
				Result res = Result.Success;

				if (request != null) {
					IEnumerator proc = request.ConnectStartAsyncHttpWebRequest(
						(progress, downloadedCount, requestCount) => { if (onProgress != null) { onProgress(progress, downloadedCount, requestCount); } },
						(download_data) => {
							switch (download_data.Result) {
								case VCDownloadResult.ErrorDownloadConnect:
									res = Result.ErrorDownloadConnect;
									break;
								case VCDownloadResult.ErrorDownloadTimeout:
									res = Result.ErrorDownloadTimeout;
									break;
								case VCDownloadResult.ErrorStorage:
									res = Result.ErrorDownloadStorage;
									break;
								case VCDownloadResult.ErrorUnknown:
									res = Result.ErrorDownloadUnknown;
									break;
							}
						});

					while (proc.MoveNext()) yield return proc.Current;
				}

				// When the batch stops early, the error is returned without touching the list
				// file, which keeps the earlier hashes for the next run.
				if (request != null && !request.IsAllCompleted) {
					result(res);
					yield break;
				}


				///////////////////////////////////////////////////////////
				//ダウンロード完了したのでキャッシュファイルを書き込んどく
				///////////////////////////////////////////////////////////
				VCLocalFileAccess.Delete(SOLTEDOR_DOWNLOAD_LIST_PATH);

				//アプリローカルデータにDLCリストを書き込む
				string write_dlc_json = dlcVersionList.JsonSerialize();
				byte[] write_dlc_json_data = System.Text.Encoding.UTF8.GetBytes(write_dlc_json);
				IEnumerator write_async_proc = VCLocalFileAccess.WriteAsync(SOLTEDOR_DOWNLOAD_LIST_PATH, write_dlc_json_data);
				while (write_async_proc.MoveNext()) {
					yield return write_async_proc.Current;
				}

				//DLCリストの書き込みが終わったのでキャッシュデータ更新
				DlcVersionListData.LocalDlcVersionList = dlcVersionList;

				//リスト保存時のエラー
				VCLocalFileAccess.Result write_result = VCLocalFileAccess.GetWriteResult(write_async_proc);
				// A full storage becomes ErrorDownloadStorage; any other failed write becomes
				// ErrorDownloadUnknown.
				if (write_result == VCLocalFileAccess.Result.ErrorStorageNoSpace) {
					res = Result.ErrorDownloadStorage;
				} else if (write_result != VCLocalFileAccess.Result.Success) {
					res = Result.ErrorDownloadUnknown;
				}

				result(res);
			}

			///////////////////////////////////
			///ダウンロード処理判定
			///ディスクに存在するか
			///ハッシュ比較
			///true⇒ダウンロード
			///false⇒スキップ
			///////////////////////////////////
			private bool IsNeedDownload(DlcVersionList list, string file_path, string check_file_hash)
			{
				// An empty path never triggers a download.
				if (string.IsNullOrEmpty(file_path)) return false;

				//save pathがディスクに存在するかをチェック
				string save_path = VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + file_path;
				// A missing file is always downloaded, before any cache or hash check.
				if (!File.Exists(save_path))
				{
					//ディスク上に存在しない⇒ダウンロードする
					return true;
				}

				//強制チェック：バージョンアップ後の初回ダウンロードチェックかどうか
				//ハッシュチェックキャッシュがある場合は問い合わせ処理のみ走らせてDLファイルのハッシュチェックCPU処理をスキップする
				//スマホ版未対応初回起動時の数MB~数十MBのダウンロード回避用
				if (DlcVersionListData.IsFirstHashCheck == true) {
					// Once IsFirstHashCheck is true, files already on disk are kept without
					// hashing.
					return false;
				}

				// Android版で起動時にファイル破損エラーになる件対応指摘により追加処理
				if (string.IsNullOrEmpty(check_file_hash)) {
					// A missing server hash cannot be compared, so the file is fetched again.
					return true;
				}

				//ハッシュ値比較
				//リスト強制ハッシュ計算時
				if (list == null) {
					// The digest is turned into hex with the dashes removed and compared ignoring
					// case; for example, bytes 0A FF give "0A-FF", which becomes "0AFF".
					MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
					using (FileStream fs = new FileStream(save_path, FileMode.Open, FileAccess.Read)) {
						byte[] hashBytes = md5.ComputeHash(fs);
						string hash = BitConverter.ToString(hashBytes).Replace("-", String.Empty);
						if (!hash.Equals(check_file_hash, StringComparison.OrdinalIgnoreCase)) {
							//ハッシュ値が一致しない（ファイルが破損している or ファイルが古い）場合はダウンロードする
							return true;
						}
					}
				} else {
					//キャッシュリストからハッシュ値を取得してハッシュ比較
					Dictionary<string, string> findItem = list.Find((item) => item[DlcVersionList.itemKeyFilePath] == file_path);
					// A file with no entry in the cached list is kept without a download.
					if (findItem != null) {
						//ハッシュ値が一致しない（ファイルが破損している or ファイルが古い）場合はダウンロードする
						if (!findItem[DlcVersionList.itemKeyHash].Equals(check_file_hash, StringComparison.OrdinalIgnoreCase)) {
							return true;
						}
					}
				}

				return false;
			}
		}
		#endregion

		#region Old DownloadApi
		/// <summary>
		/// ダウンロード専用リクエストです。サーバーパース以外ならこれを使ってください
		/// </summary>
		class VCDownloadRequestDownloadOnly : VCDownloadRequest {
			/// <summary>
			/// This flag is passed to Access as not_mem_data; when it is true, a 200 response
			/// copies vhttp.data into bytes.
			/// </summary>
			public VCDownloadRequestDownloadOnly(float timeout) : base(timeout) {
				IsNotMemBytes = true;
			}

			public bool Add(string url, string save_path, Dictionary<string, string> url_param) {
				// Requests cannot be added while a batch is running; the call logs an error and
				// returns false.
				if (IsConnect) {
					Debug.LogError("ダウンロード中なのでリクエスト追加できません");
					return false;
				}

				reqList.Add(new RequestItem(url, save_path, url_param));
				return true;
			}

			/// <summary>
			/// One download item: it remembers its URL, save path, timeout and parameters, and
			/// Access sets Result once the transfer has finished.
			/// </summary>
			protected class DownloaderHttpWebRequest : VCDownloadData {
				public DownloaderHttpWebRequest(string url, string save_path, float timeout, Dictionary<string, string> url_param) : base() {
					Result = VCDownloadResult.None;
					this.Url = url;
					this.SavePath = save_path;
					this.Timeout = timeout;
					this.UrlParam = url_param;
				}

				/// <summary>
				/// HttpWebRequestを通信
				/// </summary>
				/// <param name="progress"></param>
				/// <returns></returns>
				public IEnumerator Access(Action<float> progress, bool not_mem_data)
				{
					// A second call while the item is already downloading returns at once.
					if (IsDownloading) yield break;
					IsDownloading = true;
					Result = VCDownloadResult.None;
					string requestUrl = GetUrl();
					VHttp vhttp = new VHttp(requestUrl);
					// The timeout is truncated to whole units; the default of 10.0f becomes 10.
					vhttp.SetTimeout((int)Timeout);

					{
						IEnumerator proc = vhttp.ExecDownload(SavePath);
						// Reports progress after each step of the transfer, and once more after it
						// ends, so the final value is always sent.
						while (proc.MoveNext()){
							yield return null;
							progress(vhttp.progress);
						}
					}

					progress(vhttp.progress);

                    // 200 counts as success, 408 as a timeout, 1000 to 1003 as storage errors, and
                    // any other code as a connection error.
                    switch (vhttp.code)
					{
						case 200:
							if (not_mem_data) bytes = vhttp.data;
							Result = VCDownloadResult.Success;
							break;

						case 408://ダウンロードタイムアウト
							Result = VCDownloadResult.ErrorDownloadTimeout;
							break;

						case 1000:
						case 1001:
						case 1002:
						case 1003:
							Result = VCDownloadResult.ErrorStorage;
							break;

						default:
							Result = VCDownloadResult.ErrorDownloadConnect;
							break;
					}

					IsDownloading = false;
					yield break;
				}
			}

			/// <summary>
			/// 状態遷移しながらリクエストします
			/// </summary>
			public IEnumerator ConnectStartAsyncHttpWebRequest(Action<float, int, int> onProgress, Action<VCDownloadData> onOneRequestEnd) {
				// A batch that is already running is not restarted; the call logs an error and
				// ends.
				if (IsConnect) {
					Debug.LogError("ダウンロード中です");
					yield break;
				}


				List<DownloaderHttpWebRequest> httpWebRequestList = new List<DownloaderHttpWebRequest>();
				for (int reqCnt = DownloadedCount; reqCnt < reqList.Count; reqCnt++) {
					RequestItem reqItem = reqList[reqCnt];
					if (string.IsNullOrEmpty(reqItem.savePath)) continue;

					// Waits frame by frame while RequestList still holds an entry with the same
					// save path, so this batch does not start on a path another entry is using.
					// Items with an empty save path skip this wait but still get a request below.
					while (RequestList.Find((find) => find.SavePath == reqItem.savePath) != null) {
						yield return null;
					}
				}

				//リクエスト生成
				for (int i = DownloadedCount; i < reqList.Count; i++) {
					RequestItem req = reqList[i];

					DownloaderHttpWebRequest webReq = new DownloaderHttpWebRequest(req.url, req.savePath, timeout, req.urlParam);
					httpWebRequestList.Add(webReq);
					RequestList.Add(webReq);
				}

				// With nothing to fetch, IsConnect is never set and the method logs an error and
				// returns.
				if (httpWebRequestList.Count == 0) {
					Debug.LogError("ダウンロードリクエストがありません。");
					yield break;
				}

				IsConnect = true;

				//非同期HttpWebRequest開始
				yield return null;
				for (int i = 0; i < httpWebRequestList.Count; i++) {
					// The progress callback receives the current item's progress, DownloadedCount
					// and the total; for example, halfway through the third of five items it gets
					// (0.5, 2, 5).
					IEnumerator access = httpWebRequestList[i].Access((progress) => {
						if (onProgress != null) {
							onProgress(progress, DownloadedCount, reqList.Count);
						}
					}, IsNotMemBytes);
					while (access.MoveNext()) {
						yield return null;
					}

					if (onOneRequestEnd != null) {
						onOneRequestEnd(httpWebRequestList[i]);
					}

					// Items run one after another, and the first failure stops the batch, leaving
					// DownloadedCount at the failed item for the next run.
					if (httpWebRequestList[i].Result == VCDownloadResult.Success) {
						DownloadedCount++;
					} else {
						break;
					}
				}

				//リクエストリストから削除
				for (int i = 0; i < httpWebRequestList.Count; i++) {
					RequestList.Remove(httpWebRequestList[i]);
				}

				httpWebRequestList.Clear();
				IsConnect = false;
			}
		}
		#endregion
	}
}
