/*
 * Sends this device's details to the server's device registration API when a UID is stored.
 * StartUpdate builds the POST body with AddDeviceInfo, keeps the request and the caller's callback
 * in the static _Core, and drives the request coroutine. EndUpDate receives the response, invokes
 * the callback and clears _Core. Because _Core stays set until the response is handled, it guards
 * against a second update in flight, and clearing it also ends the driving loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SolteDor.Core;

namespace SolteDor
{
    public class VCDeviceCheck
    {
        /// <summary>
        /// デバイスチェックAPI実行
        /// </summary>
        public static IEnumerator StartUpdate(System.Action<bool, string, VCHttpWebRequest.ErrorStatus> callback = null)
        {
            // VIDを持っていないならば処理自体を終了させる
            if (string.IsNullOrEmpty(VCPermanentData.GetData(VCPermanentData.KEY.UID)))
            {
                // Without a stored UID the method ends without calling the callback.
                yield break;
            }

            Debug.Log(VCConfig.SOLTEDOR_DEBUG_LOG_HEADER + "VCDeviceCheck Updating DeviceInfo ...");

            // A second call while an update is in flight fails at once with Exception status
            // instead of sending another request.
            if (_Core != null)
            {
                if (callback != null)
                {
                    callback(false, null, VCHttpWebRequest.ErrorStatus.Exception);
                }
                yield break;
            }

            _Core = new Core();

            // 引数作成
            var postData = new Dictionary<string, object>();
            // AddDeviceInfo fills and returns the same dictionary.
            postData = AddDeviceInfo(postData);
            _Core.httpWebRequest.SetURL("/device_registration_api.php");
            _Core.httpWebRequest.SetRequestParam(postData, null);

            if (callback != null)
            {
                _Core.callback = callback;
            }
            // 送信
            IEnumerator _req_proc = _Core.httpWebRequest.ConnectStartAsync(EndUpDate);
            while (_req_proc.MoveNext())
            {
                // EndUpDate nulls _Core once the response is handled, which stops this loop even
                // if the request coroutine has more steps.
                if (_Core == null)
                {
                    break;
                }
                yield return _req_proc.Current;
            }
        }

        static void EndUpDate(ApiResponseInfo response)
        {
            bool _isError = false;
            // In both branches the first callback argument ends up equal to response.result: true
            // when the server reports a true result, false otherwise.
            if (response.result == true)
            {
                Debug.Log("Result:" + response.result + " : 【data】->" + response.data + " 【url】->" + response.url);
                _isError = true;
            }
            else
            {
                Debug.Log("Result:" + response.result + " : 【data】->" + response.data + " 【url】->" + response.url);
                _isError = response.result;
            }

            if (_Core.callback != null)
            {
                _Core.callback(_isError, response.data, response.errorInfo.errorStatus);
            }

            // Clearing _Core after the callback allows the next StartUpdate to proceed.
            _Core.httpWebRequest = null;
            _Core = null;
        }

        /// <summary>
        /// デバイスAPIのパラメーターにデバイス情報を合体させる
        /// </summary>
        public static Dictionary<string, object> AddDeviceInfo(Dictionary<string, object> baseParam = null)
        {
            // Values already stored under the device keys are overwritten.
            if (baseParam == null)
            {
                baseParam = new Dictionary<string, object>();
            }

            baseParam[VCConfig.POST_KEY_DEVICE_NAME] = VCPlugin.GetModel(false);
            baseParam[VCConfig.POST_KEY_CARRIER] = VCPlugin.GetNetworkCarrier(false);
            baseParam[VCConfig.POST_KEY_OS_VERSION] = VCPlugin.GetOSVersion(false);
            baseParam[VCConfig.POST_KEY_TIMEZONE] = VCPlugin.GetTimeZone(false);
            baseParam[VCConfig.POST_KEY_PLATFORM_ID] = VCPlugin.GetPlatformID();

            // プライバシーポリシーの同意状態
            if (VCPermanentData.HasKeyAndNullOrEmptyCheck("POLICY_VERSION") == false)
            {
                // プライバシーポリシーの同意前は空文字を引数で渡す
                baseParam[VCConfig.POST_KEY_DEVICE_UID] = string.Empty;
            }
            else
            {
                // device_uid carries the VID only when the POLICY_VERSION check passes; otherwise
                // an empty string is sent.
                baseParam[VCConfig.POST_KEY_DEVICE_UID] = VCVLinkUtility.GetVID();
            }
            baseParam[VCConfig.POST_KEY_PUSH_TOKEN] = VCPlugin.GetPushToken(false);

            return baseParam;
        }

        // 通信処理の実態
        static Core _Core = null;
        /// <summary>
        /// Holds the state of one in-flight update; its finalizer only drops references.
        /// </summary>
        class Core
        {
            public VCHttpWebRequest httpWebRequest;
            public System.Action<bool, string, VCHttpWebRequest.ErrorStatus> callback;
            public Core()
            {
                httpWebRequest = new VCHttpWebRequest();
            }
            ~Core()
            {
                httpWebRequest = null;
                callback = null;
            }
        }

    }
}
