/*
 * Runs in-app product queries, purchases and restores through a per-request PurchasePlugin
 * component and reports each outcome to a caller-supplied callback. Every public coroutine first
 * creates the plugin object in PluginStart, which refuses when one already exists, so only one
 * request runs at a time; its exits after that destroy the object again with PluginEnd. Plugin
 * replies come as a JSON string plus a success flag through a callback that the coroutine polls
 * each frame. For purchases and restores the purchase JSON is then posted to the server API, and
 * its give_status decides whether the plugin finishes the purchase and which PURCHASE_API_RESULT
 * the caller gets.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace SolteDor
{
    public class VCPurchase
    {
        #region 宣言
        /// <summary>
        /// Created lazily by Instance; the constructor is public, so other instances with their own
        /// cache and plugin can also exist.
        /// </summary>
        private static VCPurchase mInstance;    // public static Instance

        /// <summary>
        /// Server give_status values: SUCCESS leads to NORMAL, USED and OTHERS to SUB_NORMAL, and
        /// any other value, ERROR included, to ERROR_RECEIPT in StartPurchase.
        /// </summary>
        private const int PURCHASE_GIVE_STATUS_ERROR = 0;
        private const int PURCHASE_GIVE_STATUS_SUCCESS = 1;
        private const int PURCHASE_GIVE_STATUS_USED = 2;
        private const int PURCHASE_GIVE_STATUS_OTHERS = 3;

        /// <summary>
        /// Outcome of the server step; NONE when the plugin failed before it or, for restores, when
        /// nothing was accepted.
        /// </summary>
        public enum PURCHASE_API_RESULT
        {
            NONE,
            NORMAL,
            SUB_NORMAL,
            ERROR_RECEIPT,
            ERROR_CORE
        }

        /// <summary>
        /// Status int passed to callbacks on success; plugin failures pass the plugin's errorCode
        /// instead.
        /// </summary>
        public const int PLUGIN_STATE_SUCCESS = -1;

        private PurchasePlugin purchasePlugin = null;                                               // プラグインC#スクリプト
        private GameObject purchasePluginObject = null;                                             // プラグインオブジェクト

        /// <summary>
        /// Product id to product dictionary, kept for the life of this instance; ids the plugin did
        /// not return are cached as empty dictionaries.
        /// </summary>
        Dictionary<string, object> cacheProducts = new Dictionary<string, object>();
        #endregion

        #region 初期化
        /// <summary>
        /// 初期化
        /// </summary>
        public VCPurchase()
        {

        }

        /// <summary>
        /// 唯一アクセス可能なインスタンスのゲッター
        /// </summary>
        public static VCPurchase Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new VCPurchase();
                }

                return mInstance;
            }
        }
        #endregion

        #region プラグイン制御
        /// <summary>
        /// プラグイン開始
        /// </summary>
        private bool PluginStart()
        {
            // Works as a one-request lock: false when a plugin object already exists.
            if (null == this.purchasePluginObject)
            {
                // プラグイン用オブジェクトの生成
                this.purchasePluginObject = new GameObject("PurchasePluginObject_" + System.Guid.NewGuid().ToString("N").Substring(0, 10));
                this.purchasePlugin = this.purchasePluginObject.AddComponent<PurchasePlugin>();
                return true;
            }
            return false;
        }

        /// <summary>
        /// プラグイン終了
        /// </summary>
        private void PluginEnd()
        {
            if (null != this.purchasePluginObject)
            {
                // プラグイン用オブジェクトの破棄
                GameObject.Destroy(this.purchasePluginObject);
                // Destroy takes effect later in the frame, but the fields are cleared now, so
                // PluginStart can create a new object straight away.
                this.purchasePluginObject = null;
                this.purchasePlugin = null;
            }
        }
        #endregion

        #region 商品情報取得

        /// <summary>
        /// Returns details for productIds as callback(PLUGIN_STATE_SUCCESS, id to product
        /// dictionary), or callback(errorCode, null) when the plugin fails. With useCache the
        /// plugin is skipped only if every id is cached; otherwise all ids are requested again and
        /// their cache entries replaced. A null callback or a request already in flight ends the
        /// coroutine with no callback.
        /// </summary>
        public IEnumerator GetProducts(IList productIds, bool useCache, Action<int, Dictionary<string, object>> callback)
        {
            if (null == callback)
            {
                Debug.LogError("【SOLTEDOR】callback is null");
                yield break;
            }

            if (!PluginStart())
            {
                Debug.LogError("【SOLTEDOR】double request");
                yield break;
            }

            bool callPlugin = false;

            if (!useCache)
            {
                callPlugin = true;
            }
            else
            {
                // One missing id is enough to refetch the whole list: with ids A and B and only A
                // cached, both are fetched.
                foreach (string id in productIds)
                {
                    if (!this.cacheProducts.ContainsKey(id))
                    {
                        callPlugin = true;
                        break;
                    }
                }
            }

            if (callPlugin)
            {
                bool isFinish = false;
                bool isSuccess = false;
                string responseJson = string.Empty;

                // The plugin reports through this callback; the captured flags are polled below.
                this.purchasePlugin.CallPluginGetProducts(productIds, (callbackString, callbackBool) =>
                {
                    if (callbackBool)
                    {
                        isSuccess = true;
                    }
                    responseJson = callbackString;
                    isFinish = true;
                });

                // 待機
                while (!isFinish)
                {
                    yield return null;
                }

                Dictionary<string, object> responseDic = null;
                responseDic = MiniJson.Deserialize(responseJson) as Dictionary<string, object>;

                if (!isSuccess)
                {
                    //エラー
                    PluginEnd();
                    // On failure the response JSON is expected to carry errorCode.
                    int errorCode = Convert.ToInt32(responseDic["errorCode"]);
                    callback(errorCode, null);
                    yield break;
                }

                Dictionary<string, object> callPluginProducts = responseDic["products"] as Dictionary<string, object>;

                // Remove then Add refreshes each requested id; an id missing from products gets an
                // empty dictionary, so later cached calls do not query it again.
                foreach (string productId in productIds)
                {
                    if (this.cacheProducts.ContainsKey(productId))
                    {
                        this.cacheProducts.Remove(productId);
                    }

                    if (callPluginProducts.ContainsKey(productId))
                    {
                        this.cacheProducts.Add(productId, callPluginProducts[productId] as Dictionary<string, object>);
                    }
                    else
                    {
                        this.cacheProducts.Add(productId, new Dictionary<string, object>());
                    }
                }
            }

            Dictionary<string, object> returnProducts = new Dictionary<string, object>();

            // productIds must be distinct, because a repeated id makes Add throw.
            foreach (string productId in productIds)
            {
                returnProducts.Add(productId, this.cacheProducts[productId] as Dictionary<string, object>);
            }

            // Also reached on a full cache hit, which never called the plugin but did create its
            // object.
            PluginEnd();
            callback(PLUGIN_STATE_SUCCESS, returnProducts);
            yield break;
        }

        /// <summary>
        /// Asks the plugin which of productIds are purchased, passing isRestore through, and
        /// returns its results dictionary with PLUGIN_STATE_SUCCESS, or the plugin's errorCode with
        /// null.
        /// </summary>
        public IEnumerator CheckPurchased(IList productIds, bool isRestore, Action<int, Dictionary<string, object>> callback)
        {
            if (null == callback)
            {
                Debug.LogError("【SOLTEDOR】callback is null");
                yield break;
            }

            if (!PluginStart())
            {
                Debug.LogError("【SOLTEDOR】double request");
                yield break;
            }

            bool isFinish = false;
            bool isSuccess = false;
            string responseJson = string.Empty;

            this.purchasePlugin.CallPluginCheckPurchased(productIds, isRestore, (callbackString, callbackBool) =>
            {
                if (callbackBool)
                {
                    isSuccess = true;
                }
                responseJson = callbackString;
                isFinish = true;
            });

            // 待機
            while (!isFinish)
            {
                yield return null;
            }

            Dictionary<string, object> responseDic = null;
            responseDic = MiniJson.Deserialize(responseJson) as Dictionary<string, object>;

            if (!isSuccess)
            {
                //エラー
                PluginEnd();
                int errorCode = Convert.ToInt32(responseDic["errorCode"]);
                callback(errorCode, null);
                yield break;
            }

            // Passed on as the plugin sent it; null if the value is not a JSON object.
            Dictionary<string, object> checkResult = responseDic["results"] as Dictionary<string, object>;

            PluginEnd();
            callback(PLUGIN_STATE_SUCCESS, checkResult);
            yield break;
        }
        #endregion

        #region 購入開始
        /// <summary>
        /// 購入開始
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="callback"></param>
        public IEnumerator StartPurchase(string productId, bool consumable, Dictionary<string, object> addApiParam, Action<int, PURCHASE_API_RESULT, ApiResponseInfo> callback)
        {
            // Buys productId through the plugin, sends the resulting purchase JSON to the server,
            // and finishes the purchase on the plugin when the server reports it granted, used or
            // other. The callback's int is the plugin errorCode on plugin failure and -1 in every
            // other case; the enum carries the server outcome.
            if (null == callback)
            {
                Debug.LogError("【SOLTEDOR】callback is null");
                yield break;

            }

            if (!PluginStart())
            {
                Debug.LogError("【SOLTEDOR】double request");
                yield break;
            }

            // The stored UID goes to the plugin with the product id; when it is missing, the
            // plugin object is released and no callback is made.
            string uid = VCPermanentData.GetData(VCPermanentData.KEY.UID);
            if (string.IsNullOrEmpty(uid))
            {
                Debug.LogError("【SOLTEDOR】UID Not Found");
                PluginEnd();
                yield break;
            }

            bool isFinish = false;
            bool isSuccess = false;
            string responseJson = string.Empty;

            this.purchasePlugin.CallPluginStartPurchase(productId, uid, (callbackString, callbackBool) =>
            {
                if (callbackBool)
                {
                    isSuccess = true;
                }
                responseJson = callbackString;
                isFinish = true;
            });

            // 待機
            while (!isFinish)
            {
                yield return null;
            }

            Dictionary<string, object> responseDic = null;
            responseDic = MiniJson.Deserialize(responseJson) as Dictionary<string, object>;

            if (!isSuccess)
            {
                //エラー
                PluginEnd();
                int errorCode = Convert.ToInt32(responseDic["errorCode"]);
                callback(errorCode, PURCHASE_API_RESULT.NONE, null);
                yield break;
            }

            // The caller's dictionary is reused and gains a purchase_data entry; it must not
            // already hold that key, or Add throws.
            if (null == addApiParam)
            {
                addApiParam = new Dictionary<string, object>();
            }

            // The plugin's success JSON is the purchase data sent to the server.
            addApiParam.Add("purchase_data", responseJson);

            VCHttpWebRequest webRequest = new VCHttpWebRequest();
            webRequest.SetURL("/purchase_aos_api.php");
            webRequest.SetRequestParam(addApiParam);

            ApiResponseInfo responseInfo = null;
            // ConnectStartAsync is stepped by hand, one MoveNext per frame, instead of through
            // StartCoroutine; what it yields is discarded, and the response callback closes the
            // request.
            IEnumerator process = webRequest.ConnectStartAsync((response) =>
            {
                responseInfo = response;
                webRequest.Close();
            });

            while (process.MoveNext())
            {
                yield return null;
            }

            // The -1 here equals PLUGIN_STATE_SUCCESS, so callers tell a server failure apart only
            // by ERROR_CORE.
            if (null == responseInfo || !responseInfo.result)
            {
                Debug.LogError("【SOLTEDOR】API request error");
                PluginEnd();
                callback(-1, PURCHASE_API_RESULT.ERROR_CORE, responseInfo);
                yield break;
            }

            Dictionary<string, object> tmp = MiniJson.Deserialize(responseInfo.data) as Dictionary<string, object>;

            // give_status and product_id from the response data decide the outcome, and the
            // server's product_id, not the requested one, is the one finished.
            int giveStatus = Convert.ToInt32(tmp["give_status"]);
            string resProductId = (string)tmp["product_id"];

            if (giveStatus == PURCHASE_GIVE_STATUS_SUCCESS)
            {
                // Finishing runs while the plugin object still exists, before PluginEnd destroys
                // it; consumable is passed through.
                this.purchasePlugin.CallPluginFinishPurchase(resProductId, consumable);
                PluginEnd();
                callback(PLUGIN_STATE_SUCCESS, PURCHASE_API_RESULT.NORMAL, responseInfo);
            }
            else if (giveStatus == PURCHASE_GIVE_STATUS_USED || giveStatus == PURCHASE_GIVE_STATUS_OTHERS)
            {
                this.purchasePlugin.CallPluginFinishPurchase(resProductId, consumable);
                PluginEnd();
                callback(PLUGIN_STATE_SUCCESS, PURCHASE_API_RESULT.SUB_NORMAL, responseInfo);
            }
            else
            {
                // ERROR_RECEIPT leaves the purchase unfinished on the plugin.
                PluginEnd();
                callback(PLUGIN_STATE_SUCCESS, PURCHASE_API_RESULT.ERROR_RECEIPT, responseInfo);
            }

            yield break;
        }
        #endregion

        #region リストア開始
        /// <summary>
        /// Collects restorable purchases from the plugin, posts each to the server in turn, and
        /// finishes every one the server reports as granted, used or other. It reports NORMAL if
        /// any was accepted and NONE otherwise, including when nothing could be restored. A server
        /// failure on any item stops the loop with ERROR_CORE, and items finished before it stay
        /// finished.
        /// </summary>
        public IEnumerator StartRestore(Dictionary<string, object> addApiParam, Action<int, PURCHASE_API_RESULT, ApiResponseInfo> callback)
        {
            if (null == callback)
            {
                Debug.LogError("【SOLTEDOR】callback is null");
                yield break;

            }

            if (!PluginStart())
            {
                Debug.LogError("【SOLTEDOR】double request");
                yield break;
            }

            bool isFinish = false;
            bool isSuccess = false;
            string responseJson = string.Empty;
            IList callbackStrings = new List<string>();
            List<string> callbackProductIds = new List<string>();
            // Treated as successful until the plugin reports an error.
            isSuccess = true;

            // The plugin may call back many times: each non-empty string is one purchase JSON, an
            // empty string marks the end, and a false flag carries the error JSON.
            this.purchasePlugin.CallPluginStartRestore((callbackString, callbackBool) =>
            {
                if (!callbackBool)
                {
                    isSuccess = false;
                    isFinish = true;
                    responseJson = callbackString;
                    return;
                }

                if (string.IsNullOrEmpty(callbackString))
                {
                    isFinish = true;
                }
                else
                {
                    Dictionary<string, object> tmpRes = MiniJson.Deserialize(callbackString) as Dictionary<string, object>;
                    string tmpProductId = (string)tmpRes["productId"];
                    // Only the first purchase seen for each productId is kept, so two reports for
                    // one product give one server call.
                    if (!callbackProductIds.Contains(tmpProductId))
                    {
                        callbackProductIds.Add(tmpProductId);
                        callbackStrings.Add(callbackString);
                    }
                }
            });

            while (!isFinish)
            {
                yield return null;
            }

            Dictionary<string, object> responseDic = null;

            if (!isSuccess)
            {
                responseDic = MiniJson.Deserialize(responseJson) as Dictionary<string, object>;
                PluginEnd();
                int errorCode = Convert.ToInt32(responseDic["errorCode"]);
                callback(errorCode, PURCHASE_API_RESULT.NONE, null);
                yield break;
            }

            if (null == addApiParam)
            {
                addApiParam = new Dictionary<string, object>();
            }

            bool isRestore = false;

            foreach (string callbackString in callbackStrings)
            {
                {
                    {
                        // Remove before Add lets the same dictionary carry each purchase in turn,
                        // and also replaces any purchase_data the caller supplied.
                        if (addApiParam.ContainsKey("purchase_data"))
                        {
                            addApiParam.Remove("purchase_data");
                        }

                        addApiParam.Add("purchase_data", callbackString);

                        VCHttpWebRequest webRequest = new VCHttpWebRequest();
                        webRequest.SetURL("/purchase_aos_api.php");
                        webRequest.SetRequestParam(addApiParam);

                        ApiResponseInfo responseInfo = null;
                        IEnumerator process = webRequest.ConnectStartAsync((response) =>
                        {
                            responseInfo = response;
                            webRequest.Close();
                        });

                        while (process.MoveNext())
                        {
                            yield return null;
                        }

                        // Any failed request ends the restore; the callback gets the failing
                        // response and the plugin object is released.
                        if (null == responseInfo || !responseInfo.result)
                        {
                            Debug.LogError("【SOLTEDOR】API request error");
                            PluginEnd();
                            callback(-1, PURCHASE_API_RESULT.ERROR_CORE, responseInfo);
                            yield break;
                        }

                        Dictionary<string, object> tmp = MiniJson.Deserialize(responseInfo.data) as Dictionary<string, object>;

                        int giveStatus = Convert.ToInt32(tmp["give_status"]);
                        string resProductId = (string)tmp["product_id"];

                        // SUCCESS, USED and OTHERS all count as restored and are finished as
                        // non-consumable; any other status is skipped without finishing.
                        if (giveStatus == PURCHASE_GIVE_STATUS_SUCCESS)
                        {
                            this.purchasePlugin.CallPluginFinishPurchase(resProductId, false);
                            isRestore = true;
                        }
                        else if (giveStatus == PURCHASE_GIVE_STATUS_USED || giveStatus == PURCHASE_GIVE_STATUS_OTHERS)
                        {
                            this.purchasePlugin.CallPluginFinishPurchase(resProductId, false);
                            isRestore = true;
                        }
                    }
                }
            }

            PluginEnd();

            // Restore callbacks always receive null for the response.
            if (isRestore)
            {
                callback(PLUGIN_STATE_SUCCESS, PURCHASE_API_RESULT.NORMAL, null);
            }
            else
            {
                callback(PLUGIN_STATE_SUCCESS, PURCHASE_API_RESULT.NONE, null);
            }

            yield break;
        }
        #endregion
    }
}
