/*
 * Requests a coffee check from a URL the caller supplies and keeps the reply as one CoffeeCheckDto
 * in a static field. Unlike the other My Room loaders, Using has no repeat guard, so every call
 * makes a new request and replaces the stored result when it succeeds. The flag it sets only
 * silences the log in CoffeeCheckData's getter. Nothing here clears it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
using UnityEngine;

public class MyRoomCoffeeCheckDao
{
    #region Static Methods

    /// <summary>
    /// Set after the first successful Using and never cleared in this class.
    /// </summary>
    private static bool isDone = false;

    #endregion

    #region Static Fields

    #endregion

    #region Constructors

    public MyRoomCoffeeCheckDao()
    {
    }

    #endregion

    #region Static Properties
    #endregion

    #region Static Methods

    #endregion
    #region Classes
    /// <summary>
    /// Built from the whole reply object, not from a list entry.
    /// </summary>
    public class CoffeeCheckDto
    {
        #region Static Methods
        #endregion Static Methods
        #region Static Fields

        #endregion Static Fields

        #region Instance Fields
        // 入手時のアイテムのID
        private Int32 getItemId;
        // 移行前のアイテムのID
        private Int32 exchangeGetItemId;
        // 移行フラグ
        private Int32 exchangeFlag;
        // 所持pt
        private Int32 point;
        // コーヒー所持数
        private Int32 coffeeCount;
        // マイルーム滞在時間
        private String limitTime;
        // 購入可能フラグ
        private Int32 usableFlag;
        #endregion Instance Fields

        #region Constructors

        /// <summary>
        /// There is no null check here, so a null dictionary throws NullReferenceException on the
        /// first read. A missing key throws KeyNotFoundException.
        /// </summary>
        public CoffeeCheckDto(IDictionary<string, object> data)
        {
            getItemId = Convert.ToInt32(data["m_get_item_id"]);
            exchangeGetItemId = Convert.ToInt32(data["m_exchange_get_item_id"]);
            exchangeFlag = Convert.ToInt32(data["exchange_flag"]);
            point = Convert.ToInt32(data["point"]);
            coffeeCount = Convert.ToInt32(data["coffee_count"]);
            // The stay time is kept as the server's text and not parsed into a time.
            limitTime = (String)data["limit_time"];
            usableFlag = Convert.ToInt32(data["usable_flag"]);
        }
        #endregion

        #region Instance Properties
        // 入手時のアイテムのID
        public Int32 GetItemId
        {
            get
            {
                return getItemId;
            }
        }
        // 移行前のアイテムのID
        public Int32 ExchangeGetItemId
        {
            get
            {
                return exchangeGetItemId;
            }
        }
        // 移行フラグ
        public Int32 ExchangeFlag
        {
            get
            {
                return exchangeFlag;
            }
        }
        // 所持pt
        public Int32 Point
        {
            get
            {
                return point;
            }
        }
        // コーヒー所持数
        public Int32 CoffeeCount
        {
            get
            {
                return coffeeCount;
            }
        }
        // マイルーム滞在時間
        public String LimitTime
        {
            get
            {
                return limitTime;
            }
        }
        // 購入可能フラグ
        public Int32 UsableFlag
        {
            get
            {
                return usableFlag;
            }
        }
        #endregion Instance Properties
    }
    #endregion Classes
    
    /// <summary>
    /// Null until a Using call parses a reply, then replaced by each later successful call.
    /// </summary>
    private static CoffeeCheckDto coffeeCheckData;

    /// <summary>
    /// Before any successful load this logs an error and still returns null.
    /// </summary>
    public static CoffeeCheckDto CoffeeCheckData
    {
        get
        {
            init();
            return coffeeCheckData;
        }
    }

    /// <summary>
    /// Only writes to the log and creates nothing, so callers must handle a null result themselves.
    /// </summary>
    private static void init()
    {
        if (!isDone)
        {
            Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }
    }
    
    //API
    public static IEnumerator Using(string url, Dictionary<string, object> sendDic)
    {
        // The URL comes from the caller, so the same loader can serve any endpoint whose reply has
        // these seven keys.
        string responseData = string.Empty;
        IEnumerator process = CommonWebRequest.Api (url, sendDic, (response) =>
        {
            responseData = response;
        }, true);
        
        while (process.MoveNext()) {
            // Each inner step becomes one null yield, so the request advances once per frame.
            yield return null;
        }
        
        //カラの場合は終わり
        if (string.IsNullOrEmpty(responseData))
        {
            // An empty reply keeps the previous CoffeeCheckData and leaves isDone unchanged.
            yield break;
        }
        
        //デシリアライズ
        Dictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;;

        //Apiデータからマスタを生成
        coffeeCheckData = new CoffeeCheckDto (responseDataDic);
        // Reached only if construction succeeded. There is no try/catch, so a missing key or a
        // non-object reply escapes the coroutine and keeps the earlier data and flag.
        isDone = true;
    }
}
