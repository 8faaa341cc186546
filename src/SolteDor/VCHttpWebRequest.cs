/*
 * Front end for API calls. It collects request parameters, adds common fields, runs one
 * VCHttpWebRequestSubThreadCtrl per attempt and passes each result to a callback. OnRetry and
 * Close are given to the sub-controller and reach the caller through the response's errorInfo.
 * After the callback, ConnectStartAsync waits until one of them is called: OnRetry repeats the
 * attempt with a new controller and a higher retry_count, and Close ends the loop. A successful
 * body is unwrapped from its data, result and error envelope, and a true result closes the loop by
 * itself. PlainConnectStartAsync sends one request to a full URL without envelope handling or
 * retry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SolteDor.Core;

namespace SolteDor
{
	public class VCHttpWebRequest
	{
		private VCHttpWebRequestSubThreadCtrl ctrl;
		private ApiRequestInfo apiRequestInfo;
		private ApiResponseInfo apiResponseInfo;

		/// <summary>
		/// These flags are set only by OnRetry and Close, and ConnectStartAsync clears both before
		/// each attempt.
		/// </summary>
		private bool IsRetry;
		private bool IsFinish;

		private Regex regex = new Regex("\\{(.*)\\}");

		public enum ConnectStatus
		{
			None,
			Progress,
			Timeout,
			Complete,
			WebError,
			UnknownError
		};
		/// <summary>
		/// Reports None before the first attempt and after Initialize, because no controller exists
		/// then.
		/// </summary>
		public ConnectStatus connectStatus
		{
			get {
				if (this.ctrl != null) return this.ctrl.connectStatus;
				return ConnectStatus.None;
			}
		}

		public enum ErrorStatus
		{
			None,
			Timeout,
			Transferred,
			AccountDeleted,
			Maintenance,
			MaintenanceParts,
			ForceUpdate,
			ApiError,
			Exception
		};

		public VCHttpWebRequest()
		{
			this.Initialize();
		}

		// デストラクタ
		~VCHttpWebRequest() { Debug.Log("【SOLTEDOR】VCHttpWebRequest Instanse Close"); Close(); ctrl = null; }

		/// <summary>
		/// Replaces the request info, which drops any URL and parameters set earlier.
		/// </summary>
		public void Initialize()
		{
			this.apiRequestInfo		= new ApiRequestInfo();
			this.IsRetry			= false;
			this.IsFinish			= false;
			this.ctrl				= null;
		}

		/// <summary>
		/// The maps are kept by reference, so the common fields added at connect time change the
		/// caller's own dictionaries when they are not null.
		/// </summary>
		public void SetRequestParam(Dictionary<string,object> postDataMap, Dictionary<string,object> getDataMap = null)
		{
			this.apiRequestInfo.postDataMap	= postDataMap;
			this.apiRequestInfo.getDataMap	= getDataMap;
		}

		public void SetURL(string url)
		{
			this.apiRequestInfo.url	= url;
		}

		public IEnumerator ConnectStartAsync(System.Action<ApiResponseInfo> callback)
		{
			// Common fields, uid and aesKey are read at connect time, not when parameters are set,
			// so they reflect the stored data at that moment.
			this.apiRequestInfo.postDataMap = AddCommonPostParam(this.apiRequestInfo.postDataMap);
			this.apiRequestInfo.getDataMap  = AddCommonGetParam (this.apiRequestInfo.getDataMap);
			this.apiRequestInfo.uid			= VCPermanentData.GetData(VCPermanentData.KEY.UID);
			this.apiRequestInfo.aesKey		= VCPermanentData.GetData(VCPermanentData.KEY.AES_KEY);

			int retryCount = 0;

			do
			{
				this.ctrl				= new VCHttpWebRequestSubThreadCtrl();
				this.apiResponseInfo	= null;
				
				this.IsRetry			= false;
				this.IsFinish			= false;
				// Close is passed as onClose, so either callback ends the wait below.
				var thread = ctrl.StartThread(this.apiRequestInfo, this.OnRetry, this.Close);
				while(thread.MoveNext()) yield return thread.Current;

				switch(this.ctrl.connectStatus)
				{
					case ConnectStatus.WebError:
					case ConnectStatus.UnknownError:
						Error();
						break;
					case ConnectStatus.Timeout:
						Timeout();
						break;
					case ConnectStatus.Complete:
						ConnectComplete();
						break;
				}

				if(this.ctrl.GetResponse() != null)
				{
					this.apiResponseInfo = this.ctrl.GetResponse();
					// Envelope parsing runs only when the body passed the brace check. Error
					// responses carry no data and skip it.
					if(!string.IsNullOrEmpty(this.apiResponseInfo.data))
					{
						ReceptCommonPostParam(ref this.apiResponseInfo);
					}

					if(this.apiResponseInfo.errorInfo != null)
					{
						// Attempts are numbered from 0: the first attempt records 0, and the
						// attempt after one retry records 1.
						this.apiResponseInfo.errorInfo.retryCount = retryCount;
					}
				}

				// Unless the envelope reported success, the caller must trigger OnRetry or Close
				// through errorInfo; otherwise this coroutine keeps yielding.
				if (callback != null) callback(this.apiResponseInfo);

				while(!this.IsFinish) yield return null;

				if(this.IsRetry)
				{
					retryCount++;
					// For example, after the second retry the next request sends retry_count 2.
					this.apiRequestInfo.postDataMap = UpdateRetryCount(this.apiRequestInfo.postDataMap, retryCount);
				}
					

			}while( this.IsRetry );
		}

		// ----------------------------------------------
		// 共通unity「情報」作成処理
		// ----------------------------------------------
		private Dictionary<string, object> AddCommonPostParam( Dictionary<string, object> postDataMap )
		{
			// The common fields below overwrite any caller entries with the same names.
			if(postDataMap == null)
			{
				postDataMap = new Dictionary<string, object>();
			}

			postDataMap["dlap_uid"]			= VCPermanentData.GetData(VCPermanentData.KEY.UID);
			postDataMap["install_token"]	= VCPermanentData.GetData(VCPermanentData.KEY.INSTALL_TOKEN);
			postDataMap["appli_version"]	= VCPlugin.GetAppliVersion();
			postDataMap["platform_id"]		= VCPlugin.GetPlatformID().ToString();
			// Every new ConnectStartAsync call starts at 0. Only UpdateRetryCount raises it,
			// between attempts.
			postDataMap["retry_count"]		= 0;
			postDataMap["plain_flag"]		= true;
			postDataMap["integrate_flag"]	= true;

			// Both vid fields are sent empty unless a non-empty POLICY_VERSION is stored under
			// VCPermanentData's prefixed string key.
			if(!VCPermanentData.HasKeyAndNullOrEmptyCheck("POLICY_VERSION"))
			{
				postDataMap["vid"]		= string.Empty; 
				postDataMap["old_vid"]	= string.Empty;
			}
			else
			{
				postDataMap["vid"]		= VCPlugin.GetVdaqVID();
				postDataMap["old_vid"]	= VCPlugin.GetOldVID();
			}

			return postDataMap;
		}

		private Dictionary<string, object> AddCommonGetParam( Dictionary<string, object> getDataMap )
		{
			if(getDataMap == null)
			{
				getDataMap = new Dictionary<string, object>();
			}

			getDataMap["uid"]	= VCPermanentData.GetData(VCPermanentData.KEY.UID);
			// pfid is stored as the raw platform value, while the POST field platform_id uses its
			// ToString form.
			getDataMap["pfid"]	= VCPlugin.GetPlatformID();

            return getDataMap;
		}

		private Dictionary<string, object> UpdateRetryCount( Dictionary<string, object> postDataMap, int count )
		{
			if(postDataMap == null)
			{
				postDataMap = new Dictionary<string, object>();
			}

			postDataMap["retry_count"] = count;

			return postDataMap;
		}
		
		private void ReceptCommonPostParam(ref ApiResponseInfo apiResponseInfo)
		{
			string data = apiResponseInfo.data;

			// Starts as false, so a body without a result field counts as a failure.
			apiResponseInfo.result = false;

			// Skipped when the controller recorded an Exception status, which leaves result false.
			if(apiResponseInfo.errorInfo.errorStatus != ErrorStatus.Exception)
			{
				Dictionary<string, object> responseInfo = new Dictionary<string, object>();

                if (data != null)
                {
                    if (this.regex.IsMatch(data))
                    {
                        responseInfo = MiniJson.Deserialize(data) as Dictionary<string, object> ?? new Dictionary<string, object>();
                    }
                    else
                    {
                        Debug.LogError("【SOLTEDOR】PostParam_type is not json matching !!");
                    }
                }
				

				if(responseInfo.ContainsKey("data"))
				{
					// Replaces data with the serialized inner value. For
					// {"result":true,"data":{"a":1}}, data becomes {"a":1}. Without a data key,
					// the whole body stays.
					apiResponseInfo.data = MiniJson.Serialize(responseInfo["data"]);
				}

				if(responseInfo.ContainsKey("result"))
				{
					// The value is parsed from its text form, so a JSON true or the string "true"
					// parse, and any other text throws FormatException.
					apiResponseInfo.result = bool.Parse(responseInfo["result"].ToString());
				}


				// On failure the status is ApiError, refined by error_status when the envelope has
				// one.
				if(apiResponseInfo.result == false)
				{
					apiResponseInfo.errorInfo.errorStatus = ErrorStatus.ApiError;

					if(responseInfo.ContainsKey("error"))
					{
						Dictionary<string, object> errorInfo = responseInfo["error"] as Dictionary<string, object>;

						if(errorInfo.ContainsKey("error_status"))
						{
							apiResponseInfo.errorInfo.code = int.Parse(errorInfo["error_status"].ToString());
							apiResponseInfo.errorInfo.errorStatus = ErrorStatusByCode(apiResponseInfo.errorInfo.code);
						}

						if(errorInfo.ContainsKey("error_message"))
						{
							apiResponseInfo.errorInfo.message = errorInfo["error_message"].ToString();
						}
					}
				}
				else
				{
					// A successful envelope ends the retry loop without the caller doing anything.
					this.Close();
				}
			}
		}

		/// <summary>
		/// Reads the code from the current response's errorInfo, which the only call site has just
		/// set to the same value. A code that is not defined in ERROR_CODE, or that is defined but
		/// not listed below, maps to ApiError.
		/// </summary>
		private ErrorStatus ErrorStatusByCode(int errorCode)
		{
			if(System.Enum.IsDefined(typeof(VCConfig.ERROR_CODE), apiResponseInfo.errorInfo.code))
			{
				switch ((VCConfig.ERROR_CODE)apiResponseInfo.errorInfo.code) 
				{
					case VCConfig.ERROR_CODE.ForceUpdate :
						return ErrorStatus.ForceUpdate;
						
					case VCConfig.ERROR_CODE.Maintenance :
						return ErrorStatus.Maintenance;

					case VCConfig.ERROR_CODE.MaintenanceParts :
						return ErrorStatus.MaintenanceParts;
						
					case VCConfig.ERROR_CODE.Transferred :
						return ErrorStatus.Transferred;
						
					case VCConfig.ERROR_CODE.AccountDeleted :
						return ErrorStatus.AccountDeleted;
						
					default:
						return ErrorStatus.ApiError;
				}
			}
			
			return ErrorStatus.ApiError;
		}

		private void OnRetry() 
		{
			this.IsRetry = true;
			this.IsFinish = true;
		}

		private void ConnectComplete()
		{
			Debug.Log("【SOLTEDOR】API ConnectComplete!!!!!");
		}
		private void Timeout()
		{
			Debug.Log("【SOLTEDOR】API Timeout!!!!!");
		}

		private void Error()
		{
			Debug.Log("【SOLTEDOR】API Error!!!!!");
		}

		/// <summary>
		/// Ends the wait in ConnectStartAsync without a retry. The finalizer also calls it.
		/// </summary>
		public void Close()
		{
			this.IsRetry = false;
			this.IsFinish = true;
		}

		#region 平打ち用API（publicメソッドを追加しているので下設定）

		/// <summary>
		/// 平打ち用API.
		/// api_url全体を「SetURL()」で設定しておく
		/// </summary>
		public IEnumerator PlainConnectStartAsync(System.Action<ApiResponseInfo> callback)
		{
			// With isPlain, the controller uses the URL as given, sends postDataMap entries as
			// plain string fields and keeps the body without the brace check.
			this.apiRequestInfo.isPlain = true;

			this.ctrl				= new VCHttpWebRequestSubThreadCtrl();
			this.apiResponseInfo	= null;

			var thread = ctrl.StartThread(this.apiRequestInfo, this.OnRetry, this.Close);
			while(thread.MoveNext()) yield return thread.Current;

			if(this.ctrl.GetResponse() != null)
			{
				this.apiResponseInfo = this.ctrl.GetResponse();
			}

			// Here the response is taken before the status switch. On Complete, CompleteApiThread
			// has always created it, so result can be set directly.
			switch(this.ctrl.connectStatus)
			{
				case ConnectStatus.WebError:
				case ConnectStatus.UnknownError:
					Error();
					break;
				case ConnectStatus.Timeout:
					Timeout();
					break;
				case ConnectStatus.Complete:
					ConnectComplete();

					apiResponseInfo.result = true;
						
					break;
			}

			if (callback != null) callback(this.apiResponseInfo);


			// Clears the flag and calls Close so the same instance can later make non-plain
			// requests.
			this.apiRequestInfo.isPlain = false;
			Close();
		}

		#endregion
		
	}
}
