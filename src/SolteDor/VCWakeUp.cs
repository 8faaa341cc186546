/*
 * Startup sequence run as one coroutine. It starts the VgPlugin check, the push token and the
 * purchase plugin, then registers the user if needed. After that it starts V-Link when
 * POLICY_VERSION is stored, refreshes device info, and finally sends the advertising ID if there
 * is one. Steps run strictly in order, each inner coroutine stepped to completion with its values
 * yielded through. The caller's callback only reports the registration result and is invoked only
 * through StartRegister.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace SolteDor
{
	/// <summary>
	/// WAKEUPユーティリティ.  
	/// </summary>
	public class VCWakeUp
	{
		/// <summary>
		/// WAKEUP処理　V-Tapからコール
		/// </summary>
		public static IEnumerator StartTask( Action<bool, string, ApiErrorInfo> userRegistrationApiResult )
		{
			// A null callback stops the sequence before any startup step runs.
			if( null == userRegistrationApiResult )
			{
				Debug.LogError("【SOLTEDOR】WAKEUP ERROR!!!");
				yield break;
			}


			// V-Guard起動 v1.2.5 2017.2.2
			VgPlugin.CheckFraudInfo(VCAppConfig.VGUARD_DOWNLOAD_URL, "https://report.example/ps_en/bin/errorreport.php","YOUR_SIGNING_CERT_FINGERPRINT");

			// プッシュトークン送信
			VCPlugin.SetPushToken();

			// デバッグ用のメモリ解放情報
			CreateDebugMemoryInfo();

			// IOS Receipt 送信
			PurchasePlugin.CallPluginInitPurchase( true ); 

			// ユーザー登録チェック
			var installFlag = false;
			// installFlag records that registration was attempted in this run, not that it
			// succeeded.
			if (!VCUserRegisterUtility.IsRegistered())
			{
				Debug.Log("【SOLTEDOR】[VCWakeUp]User Registering...");
				
				// ユーザー登録未完了なら先に登録
				installFlag = true;
				for (IEnumerator req = VCUserRegisterUtility.StartRegister((bool result, string data, ApiErrorInfo errorInfo) => {
					userRegistrationApiResult(result, data, errorInfo);
				});
				req.MoveNext();)
				{
					yield return req.Current;
				}
				
				Debug.Log("【SOLTEDOR】[VCWakeUp]User Register Finish !");
			}

			// VLink起動
			if (VCPermanentData.HasKeyAndNullOrEmptyCheck("POLICY_VERSION"))
			{
				// Placed after registration so the UID that Start needs is normally stored by now.
				// Start logs and returns if it is not.
				VCVLinkUtility.Start();
			}

			if (installFlag == true)
			{
				// インストールが完了した直後はあす広の未計測を防ぐために少し待つ
				yield return new WaitForSeconds(2f);
			}

			// 端末情報を更新
			Debug.Log("【SOLTEDOR】[VCWakeUp]DeviceInfo Updating...");
			for (IEnumerator req = VCDeviceCheck.StartUpdate();
				 req.MoveNext();)
			{
				yield return req.Current;
			}
			Debug.Log("【SOLTEDOR】[VCWakeUp]DeviceInfo Update Finish !");

			// Vdaq 3.2.0 advertising IDの修正
			string adId = VCVLinkUtility.GetAdID();

			// Vdaq 3.2.0 advertising IDを送信(あす広でもらったやつ)
			if (!string.IsNullOrEmpty(adId))
			{
				// Skipped when GetAdID returned an empty string.
				for (IEnumerator req = AdIdRegister(adId);
					req.MoveNext();)
				{
					yield return req.Current;
				}
			}

			Debug.Log("【SOLTEDOR】[VCWakeUp]WakeUp Finish !");
		}

		/// <summary>
		/// あす広計測のためのadId読み込み
		/// </summary>
		/// <param name="adId"></param> ADID
		/// <returns></returns>
		private static IEnumerator AdIdRegister( string adId )
		{
			// Dictionary作成
			Dictionary<string, object> sendDic = new Dictionary<string, object>();
			sendDic.Add("ad_id", adId);

			// POLICY_VERSIONが無い場合は書き込まない
			if (!VCPermanentData.HasKeyAndNullOrEmptyCheck("POLICY_VERSION"))
			{
				// Without POLICY_VERSION, device_uid is still sent but empty, so the VID is shared
				// only once that key is stored.
				sendDic.Add("device_uid", string.Empty);
			}
			else
			{
				sendDic.Add("device_uid", VCVLinkUtility.GetVID());
			}

			// メッセージ送信
			VCHttpWebRequest httpWebRequest = new VCHttpWebRequest();
			httpWebRequest.SetURL( "/ad_registration_api.php" );
			httpWebRequest.SetRequestParam( sendDic, null );
			for (IEnumerator req = httpWebRequest.ConnectStartAsync(resp =>
			{
				// Drops the local reference once the response arrives. The response content is not
				// examined.
				httpWebRequest = null;
			});
			req.MoveNext();)
			{
				yield return req.Current;
			}
		}

		/// <summary>
		/// Empty body, so the call in StartTask has no effect.
		/// </summary>
		private static void CreateDebugMemoryInfo()
		{
		}
	}
}
