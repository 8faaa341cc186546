/*
 * Runs a data-transfer login. StartTransfer sends a private code, password and mail address, plus
 * device info, to the transfer API. The request then calls EndTransfer, which replaces the locally
 * stored identity data with the values the server returns. The static _Core holds the in-flight
 * request and the caller's callback, so only one transfer runs at a time. A second call while
 * _Core is set reports failure with ErrorStatus.Exception at once. EndTransfer clears _Core, which
 * both ends the coroutine loop and allows the next transfer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace SolteDor
{
	/// <summary>
	/// データ引き継ぎユーティリティ.
	/// </summary>
	public class VCTransferUtility {

		/// <summary>
		/// データ引き継ぎ ユーザー認証
		/// </summary>
		/// <returns>IEnumerator</returns>
		/// <param name="privateCode">Private code.</param>
		/// <param name="password">Password.</param>
		/// <param name="mail_address">Mail_address.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="postData">POSTパラメータ</param>
		/// <param name="getData">GETパラメータ</param>
		public static IEnumerator StartTransfer(string privateCode, string password, string mail_address
												, Action<bool, string, VCHttpWebRequest.ErrorStatus> callback = null
												, Dictionary<string, object> postData = null
												, Dictionary<string, object> getData = null)
		{
			// A non-null _Core means a transfer is already running, so the new request is rejected
			// rather than queued.
			if( null != _Core ) {
				if( null != callback ) {
					callback(false, null, VCHttpWebRequest.ErrorStatus.Exception);
				}
				yield break;
			}
			_Core = new Core();

			if( null == postData ) {
				postData = new Dictionary<string, object>();
			}
			// Device info is merged first, so the three credential entries set below replace any
			// same-named keys already in postData.
			postData = VCDeviceCheck.AddDeviceInfo(postData);
			postData["private_code"] = privateCode;
			postData["password"] = password;
			postData["mail_address"] = mail_address;

			_Core.httpWebRequest.SetURL("/user_transfer_api.php");
			_Core.httpWebRequest.SetRequestParam(postData, getData);
			if( null != callback ) {
				_Core.callback = callback;
			}
			// Steps the request's enumerator by hand, yielding each value to the caller's
			// coroutine. The null check stops iteration once EndTransfer has cleared _Core.
			for (IEnumerator req = _Core.httpWebRequest.ConnectStartAsync(EndTransfer); req.MoveNext();) {
				if( null == _Core ) {break;}
				yield return req.Current;
			}
		}

		private static void EndTransfer( ApiResponseInfo response )
		{
			bool result = false;
			if( true == response.result ) {
				Debug.Log("Result:" + response.result + " : " +
					"【url】->" + response.url );

				var responseDic = MiniJson.Deserialize(response.data) as Dictionary<string, object>;

				// Success needs status to parse as true and both dlap_uid and install_token to be
				// present. Otherwise result stays false and nothing stored is changed.
				if( responseDic.ContainsKey( "status" ) && true == bool.Parse(responseDic[ "status"].ToString())
					&& true == responseDic.ContainsKey( "dlap_uid" )
					&& true == responseDic.ContainsKey( "install_token" ) ) {

					// 新しいデータが登られている場合は、古いデータを削除
					VCPermanentData.DeleteAll();

					// VCPermanentDataCoreで直接保存する(VCPermanentDataのセッターとverificationを通過した値以外は使用しない)
					SolteDor.Core.VCPermanentDataCore.SetData( VCPermanentData.KEY.UID, responseDic[ "dlap_uid" ].ToString() );
					Debug.Log( "New dlap_uid is [" + responseDic[ "dlap_uid" ].ToString() + "]" );
					SolteDor.Core.VCPermanentDataCore.SetData( VCPermanentData.KEY.INSTALL_TOKEN, responseDic[ "install_token" ].ToString() );
					Debug.Log( "New install_token is set" );

					//新しい秘密鍵の保存
					SolteDor.Core.VCPermanentDataCore.SetData( VCPermanentData.KEY.AES_KEY, responseDic[ "secret_key" ].ToString() );

					result = true;
				}
			} else {
				Debug.Log("Result:" + response.result + " : " +
				"【data】->" + response.data + " " +
				"【url】->" + response.url );

				result = false;
			}

			// The callback runs before _Core is cleared and gets response.data whether or not the
			// checks passed.
			if( null != _Core.callback ) {
				_Core.callback( result, response.data, response.errorInfo.errorStatus );
			}
			_Core.httpWebRequest = null;
			_Core = null;
		}

		#region private members
		/// <summary>
		/// Non-null only while a transfer is in flight.
		/// </summary>
		private static Core _Core;

		private class Core
		{
			public VCHttpWebRequest httpWebRequest;
			public Action<bool, string, VCHttpWebRequest.ErrorStatus> callback;

			public Core()
			{
				httpWebRequest = new VCHttpWebRequest();
			}

			/// <summary>
			/// Finalizer drops both references. On the normal path, EndTransfer has already cleared
			/// httpWebRequest.
			/// </summary>
			~Core()
			{
				httpWebRequest = null;
				callback = null;
			}
		}
		#endregion
	}
}
