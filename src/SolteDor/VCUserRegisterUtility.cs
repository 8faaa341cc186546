/*
 * Registers a new user with the server. StartRegister posts device info to the registration API
 * and, on a valid reply, stores the returned uid, install token and secret key through
 * VCPermanentDataCore. IsRegistered counts the user as registered only when all three stored
 * values are non-empty, and StartRegister ends without calling back when that holds. The static
 * isProcessing flag blocks overlapping registrations until the response handler runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace SolteDor
{
	/// <summary>
	/// ユーザー登録ユーティリティ.
	/// </summary>
	public class VCUserRegisterUtility {

		/// <summary>
		/// ユーザー登録処理 開始
		/// </summary>
		/// <returns>The register.</returns>
		/// <param name="callback">登録完了後のコールバック</param>
		/// <param name="postData">POSTパラメータ</param>
		/// <param name="getData">GETパラメータ</param>
		public static IEnumerator StartRegister(Action<bool, string, ApiErrorInfo> callback, Dictionary<string, object> postData = null, Dictionary<string, object> getData = null)
		{
			// A null callback is logged and nothing is sent, since the result would have nowhere
			// to go.
			if( null == callback ) {
				Debug.LogError("【SOLTEDOR】USER REGISTRATION ERROR!!!");
				yield break;
			}
			// If the user is already registered, the coroutine ends quietly and the callback is
			// not invoked.
			if( true == IsRegistered() ) {
				yield break;
			}
			if( true == isProcessing ) {
				Debug.LogError("【SOLTEDOR】USER REGISTRATION PROCESSING!!!");
				yield break;
			}
			isProcessing = true;

			if( null == postData ) {
				postData = new Dictionary<string, object>();
			}
			postData = VCDeviceCheck.AddDeviceInfo(postData);

			VCHttpWebRequest webRequest = new VCHttpWebRequest();
			webRequest.SetURL("/user_registration_api.php");
			webRequest.SetRequestParam(postData, getData);

			for(IEnumerator process = webRequest.ConnectStartAsync( (ApiResponseInfo response) =>
			{
				// Cleared first in the handler, so a later StartRegister can run whether or not
				// this reply succeeded.
				isProcessing = false;
				bool result = false;
				if( true == response.result ) {
					var responseDic = MiniJson.Deserialize( response.data ) as Dictionary<string, object>;
					string uid = responseDic[ "dlap_uid" ].ToString();
					string install_token = responseDic[ "install_token" ].ToString();
					string secret_key = responseDic[ "secret_key" ].ToString();
					// If any of the three fields is empty, nothing is stored and result stays
					// false, so IsRegistered remains false.
					if( true == string.IsNullOrEmpty( uid ) || true == string.IsNullOrEmpty( install_token ) || true == string.IsNullOrEmpty( secret_key ) ) {
						Debug.LogError("【SOLTEDOR】USER REGISTRATION RESPONSE ERROR!!!");
					} else {
						// VCPermanentDataCoreで直接保存する(VCPermanentDataのセッターとverificationを通過した値以外は使用しない)
						Core.VCPermanentDataCore.SetData( VCPermanentData.KEY.UID, uid );
						Core.VCPermanentDataCore.SetData( VCPermanentData.KEY.INSTALL_TOKEN, install_token );
						Core.VCPermanentDataCore.SetData( VCPermanentData.KEY.AES_KEY, secret_key );
						result = true;
					}
				}
				// Called for every reply, success or failure, with the raw data and error info.
				callback(result, response.data, response.errorInfo);
			}); process.MoveNext(); )
				yield return process.Current;
		}

		/// <summary>
		/// ユーザー登録を確認する
		/// </summary>
		/// <returns>true=>登録確認済み  false=>登録無し</returns>
		public static bool IsRegistered()
		{
			string uid			= VCPermanentData.GetData(VCPermanentData.KEY.UID);
			string install_token= VCPermanentData.GetData(VCPermanentData.KEY.INSTALL_TOKEN);
			string aesKey		= VCPermanentData.GetData(VCPermanentData.KEY.AES_KEY);

			// All three values must be present. For example, a stored uid and token without an AES
			// key still counts as unregistered.
			if( true == string.IsNullOrEmpty(uid) || true == string.IsNullOrEmpty(install_token) || true == string.IsNullOrEmpty(aesKey) ) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// ユーザー登録を削除する
		/// </summary>
		public static void UserDelete()
		{
			// Clears the whole permanent store, which includes the three keys IsRegistered checks.
			VCPermanentData.DeleteAll();
		}

		// 登録中フラグ
		private static bool isProcessing = false;
	}
}
