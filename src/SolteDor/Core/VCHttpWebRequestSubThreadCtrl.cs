/*
 * Runs one API call as a coroutine and records the outcome for a caller to poll. StartThread
 * stores the request and puts the retry and close callbacks on the shared error info, then steps
 * ApiThread. ApiThread builds the URL, encrypts or copies the POST parameters, runs the VHttp
 * exchange, and sends the status code to CompleteApiThread or VhttpErrorCheck. Both end paths
 * build a new ApiResponseInfo that shares the one errorInfo object, and set connectStatus last, so
 * a caller reading it after the coroutine ends sees a final state. Each instance serves one call:
 * once the status leaves None, StartThread returns at once.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Text.RegularExpressions;

namespace SolteDor.Core
{
	/// <summary>
	/// Api thread ctrl.
	/// 
	/// 別Threadで走るAPI周りの管理
	/// </summary>
	public class VCHttpWebRequestSubThreadCtrl
	{
		private ApiRequestInfo	apiRequestInfo;

		private ApiResponseInfo apiResponseInfo;
		/// <summary>
		/// Created once and attached by reference to whichever response is built, so the OnRetry
		/// and OnClose callbacks set in StartThread travel with the response to the caller.
		/// </summary>
		private ApiErrorInfo errorInfo = new ApiErrorInfo();

		/// <summary>
		/// Matches any text that has a '{' somewhere before a '}', which is used as a rough test
		/// that a body looks like a JSON object.
		/// </summary>
		private Regex regex = new Regex("\\{(.*)\\}");

		/// <summary>
		/// Goes from None to Progress, then to one of Complete, Timeout, WebError or UnknownError.
		/// Only this class writes it.
		/// </summary>
		public VCHttpWebRequest.ConnectStatus connectStatus {
			get;
			private set; }

		public VCHttpWebRequestSubThreadCtrl()
		{
			this.connectStatus = VCHttpWebRequest.ConnectStatus.None;
		}

		public IEnumerator StartThread(ApiRequestInfo apiRequestInfo, System.Action onRetry, System.Action onClose)
		{
			// The status never returns to None after the constructor, so this guard makes every
			// later call on the same instance a no-op.
			if(this.connectStatus != VCHttpWebRequest.ConnectStatus.None)
			{
				Debug.LogError("【SOLTEDOR】VCHttpWebRequest has already connected...");
				yield break;
			}

			this.apiRequestInfo = apiRequestInfo;
			this.errorInfo.OnRetry = onRetry;
			this.errorInfo.OnClose = onClose;

			// Stepping the inner enumerator by hand and yielding null each time lets the caller's
			// coroutine advance it frame by frame. Values the inner enumerator yields are dropped.
			var thread = ApiThread();
			while(thread.MoveNext()) yield return null;
		}

		// --------------------------------------
		// API Thread
		// --------------------------------------
		private IEnumerator ApiThread()
		{
			this.BeginApiThread();

			var enc = Encoding.UTF8;

			VHttp vhttp = null;
			var url	= string.Empty;

			// Non-plain requests put a fixed service host in front of a relative url. Plain
			// requests must carry a full URL. Both append the query string built by
			// GetParameterToString.
			if(!apiRequestInfo.isPlain)
			{
				url = "https://api.service.example" + this.apiRequestInfo.url + apiRequestInfo.GetParameterToString();
			}
			else
			{
				url = this.apiRequestInfo.url + apiRequestInfo.GetParameterToString();
			}

			Debug.Log("【SOLTEDOR】URL : " + url);

			vhttp = new VHttp(url);

			// Set timeout
			vhttp.SetTimeout(8);

			if(this.apiRequestInfo.postDataMap != null)
			{
				Debug.Log("【SOLTEDOR】SendParams : " + this.apiRequestInfo.PostParameterToJson());
                JsonDisplay.DisplayJson(url, this.apiRequestInfo.PostParameterToJson(), Color.cyan);

				var iv = string.Empty;

				// Encrypted mode sends only two fields, param and dlap_uid, and not the separate
				// map entries. The IV returned by Crypt.IV is put in front of the Base64
				// ciphertext inside param.
				if(!apiRequestInfo.isPlain)
				{
					var encParam = string.Empty;

					// AesKey
					if(string.IsNullOrEmpty(apiRequestInfo.aesKey))
					{
						encParam = Crypt.EncryptAESBase64(this.apiRequestInfo.PostParameterToJson(), Crypt.IV(out iv));
					}
					else
					{
						encParam = Crypt.EncryptAESBase64(this.apiRequestInfo.PostParameterToJson(), Crypt.IV(out iv), enc.GetBytes(apiRequestInfo.aesKey));
					}

					// POST
					vhttp.SetParam("param", iv + encParam);
					vhttp.SetParam("dlap_uid", this.apiRequestInfo.uid);
				}
				else
				{
					// Plain mode sends each entry as its own field. Every value must be a string,
					// or the cast throws.
					foreach(KeyValuePair<string,object> param in this.apiRequestInfo.postDataMap)
					{
						vhttp.SetParam(param.Key, (string)param.Value);
					}
				}

			}

			// The exchange is stepped the same way, and code and text are read only after it
			// finishes.
			var exec = vhttp.ExecAPI();
			while(exec.MoveNext()) yield return null;

			var resp = vhttp.text;

			// Only 200 counts as success. Any other code, including other 2xx codes, goes to the
			// error mapping.
			if(vhttp.code == 200)
			{
				Debug.Log("【SOLTEDOR】ResponseParams : " + resp);
                JsonDisplay.DisplayJson(url, resp, Color.white);
				this.CompleteApiThread(resp);
			}
			else
			{
				Debug.Log("【SOLTEDOR】HTTP Response Err : " + vhttp.code);
				this.VhttpErrorCheck(vhttp.code);
			}
		}

		// --------------------------------------
		// API　Begin
		// --------------------------------------
		private void BeginApiThread()
		{
			this.connectStatus = VCHttpWebRequest.ConnectStatus.Progress;
		}

		// --------------------------------------
		// API　Complete
		// --------------------------------------
		private void CompleteApiThread(string response)
		{
			this.apiResponseInfo = new ApiResponseInfo();
			this.apiResponseInfo.url = this.apiRequestInfo != null ? this.apiRequestInfo.url : string.Empty;
			this.apiResponseInfo.errorInfo = this.errorInfo;

			// A non-plain body without braces is logged and not stored, but the status still
			// becomes Complete, so the caller sees Complete with null data.
			if(this.regex.IsMatch(response) == true || true == apiRequestInfo.isPlain)
			{
				this.apiResponseInfo.data = response;
			}
			else
			{
				Debug.LogError("【SOLTEDOR】Response data is regex not match !");
			}

			this.connectStatus = VCHttpWebRequest.ConnectStatus.Complete;
		}

		// --------------------------------------
		/// VHTTPのエラーチェック
		/// プログラム用に当てたエラーコードを返すように
		// --------------------------------------
		private void VhttpErrorCheck(int code)
		{
			// Converts transport codes into program codes. 408 becomes Timeout with code 9900.
			// 1000 to 1003 become Exception with code 9999 and a named exception. Any other code,
			// for example 500, keeps its raw value with ApiError and WebError status.
			switch(code)
			{
				case 408: //タイムアウト
					this.errorInfo.errorStatus = VCHttpWebRequest.ErrorStatus.Timeout;
					this.errorInfo.code	  = 9900;
					
					this.connectStatus = VCHttpWebRequest.ConnectStatus.Timeout;
					break;

				case 1000: //セーブパスエラー
					this.errorInfo.errorStatus = VCHttpWebRequest.ErrorStatus.Exception;
					this.errorInfo.code	  = 9999;
					this.errorInfo.exception = new System.Exception("SAVE_PATH_ERROR");

					this.connectStatus = VCHttpWebRequest.ConnectStatus.UnknownError;
					break;

				case 1001: //セーブI/Oエラー
					this.errorInfo.errorStatus = VCHttpWebRequest.ErrorStatus.Exception;
					this.errorInfo.code	  = 9999;
					this.errorInfo.exception = new System.Exception("SAVE_IO_ERROR");
					
					this.connectStatus = VCHttpWebRequest.ConnectStatus.UnknownError;
					break;

				case 1002: //セーブパスがないエラー
					this.errorInfo.errorStatus = VCHttpWebRequest.ErrorStatus.Exception;
					this.errorInfo.code	  = 9999;
					this.errorInfo.exception = new System.Exception("SAVE_PATH_ERROR");
					
					this.connectStatus = VCHttpWebRequest.ConnectStatus.UnknownError;
					break;

				case 1003://セーブストレージエラー
					this.errorInfo.errorStatus = VCHttpWebRequest.ErrorStatus.Exception;
					this.errorInfo.code	  = 9999;
					this.errorInfo.exception = new System.Exception("SAVE_STORAGE_ERROR");
					
					this.connectStatus = VCHttpWebRequest.ConnectStatus.UnknownError;
					break;

				default :	
					this.errorInfo.errorStatus = VCHttpWebRequest.ErrorStatus.ApiError;
					this.errorInfo.code	= code;
					this.errorInfo.exception	= new WebException();
					
					this.connectStatus = VCHttpWebRequest.ConnectStatus.WebError;
					break;
			}

			// The error path builds a response with no data, only the url and the shared error
			// info.
			this.apiResponseInfo = new ApiResponseInfo();
			this.apiResponseInfo.url	= this.apiRequestInfo != null ? this.apiRequestInfo.url : string.Empty;
			this.apiResponseInfo.errorInfo	= this.errorInfo;
		}

		public ApiResponseInfo GetResponse()
		{
			return this.apiResponseInfo;
		}

		#region Encode

		/// <summary>
		/// Escapes text in chunks of 32000 characters. For length 70000, len is 2, so the chunks
		/// are [0,32000), [32000,64000) and the 6000-character rest. For an exact multiple such as
		/// 64000, the last Substring is empty.
		/// </summary>
		private string EscapeUri(string stringToEscape){
			if (stringToEscape.Length < 32000){
				return System.Uri.EscapeDataString(stringToEscape);
			}
			
			var sb = new System.Text.StringBuilder();
			var len = stringToEscape.Length / 32000;
			for (var n = 0; n <= len; n++){
				if (n < len){
					sb.Append(System.Uri.EscapeDataString(stringToEscape.Substring(32000 * n, 32000)));
				}else{
					sb.Append(System.Uri.EscapeDataString(stringToEscape.Substring(32000 * n)));
				}
			}
			
			return sb.ToString();
		}
		
		#endregion

	}

}
