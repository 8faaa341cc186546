/*
 * Fetches a coupon's detail from the server and caches, in static fields, the stories and gacha
 * series it can be used on. Using must run as a coroutine first. It clears the story lists and
 * title set, calls the coupon detail API, and parses the JSON into main and sub story lists, a set
 * of title IDs and the gacha series list. GetDtoList, GetDtoMainList and GetDtoSubList then filter
 * the cached stories by title and drop stories the user already bought. All state is static, so
 * one fetch is shared by every caller until the next Using.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// クーポンDao.
/// </summary>
public class CouponDetailDao : MonoBehaviour
{
    /// <summary>
    /// クーポンタイプ
    /// </summary>
    public enum COUPON_TYPE
    {
        /// <summary>
        /// クーポンストーリー
        /// </summary>
        STORY = 1,
        /// <summary>
        /// Loveチョイスクーポン
        /// </summary>
        LOVECHOICE = 2,
        /// <summary>
        /// ガチャチケットクーポン
        /// </summary>
        GACHA = 3
    }

    /// <summary>
    /// クーポン指定タイプ
    /// </summary>
    public enum SPECIFIED_TYPE
    {
        /// <summary>
        /// すべて
        /// </summary>
        ALL = 0,
        /// <summary>
        /// メインすべて
        /// </summary>
        ALL_MAIN = 1,
        /// <summary>
        /// サブすべて
        /// </summary>
        ALL_SUB = 2,
        /// <summary>
        /// タイトル
        /// </summary>
        TITLE = 3,
        /// <summary>
        /// メインタイトル
        /// </summary>
        TITLE_MAIN = 4,
        /// <summary>
        /// サブタイトル
        /// </summary>
        TITLE_SUB = 5,
        /// <summary>
        /// Gストーリー
        /// </summary>
        GSTORY = 6
    }

    /// <summary>
    /// クーポンジャンルタイプ
    /// </summary>
    public enum GENRE_TYPE
    {
        /// <summary>
        /// メイン
        /// </summary>
        MAIN = 1,
        /// <summary>
        /// サブ
        /// </summary>
        SUB = 2
    }

    /// <summary>
    /// 購入済みフラグ
    /// </summary>
    public static bool PurchasedFlag
    {
        // Reflects only the most recent GetDtoMainList or GetDtoSubList call, since each resets it
        // to false before scanning; read it after the list call for the genre being shown.
        get { return purchasedFlag; }
    }

    /// <summary>
    /// 取得完了フラグ
    /// </summary>
    static bool isDone = false;

    /// <summary>
    /// 購入済みフラグ
    /// </summary>
    static bool purchasedFlag = false;

    /// <summary>
    /// メインクーポンリスト
    /// </summary>
    private static IList<CouponDetailDto> mDtoMainList = new List<CouponDetailDto>();

    /// <summary>
    /// サブクーポン
    /// </summary>
    private static IList<CouponDetailDto> mDtoSubList = new List<CouponDetailDto>();

    /// <summary>
    /// クーポンタイトルディクショナリ
    /// </summary>
    private static HashSet<int> couponTitleDic = new HashSet<int>();

    /// <summary>
    /// クーポンタイトル
    /// </summary>
    public static HashSet<int> CouponTitleDic
    {
        get
        {
            // init only replaces null collections, so this never returns null, though the set
            // stays empty until Using has parsed a story list.
            init();
            return couponTitleDic;
        }
    }

    /// <summary>
    /// ガチャDTOリスト
    /// </summary>
    static IList<ApplicableGachaSeriesDto> mGachaDtoList = new List<ApplicableGachaSeriesDto>();

    /// <summary>
    /// ガチャDTOリストのゲッター
    /// </summary>
    public static IList<ApplicableGachaSeriesDto> getMGachaDtoList
    {
        get
        {
            init();
            return mGachaDtoList;
        }
    }

    /// <summary>
    /// ストーリーリスト設定
    /// </summary>
    /// <param name="dataList">ストーリーリスト情報.</param>
    static void setStoryList(IList dataList)
    {
        // Each element must be a dictionary; otherwise the cast in foreach throws
        // InvalidCastException, which Using does not catch.
        foreach (IDictionary<string, object> data in dataList)
        {
            CouponDetailDto dto = new CouponDetailDto(data);
            // A story whose genre_type is neither 1 nor 2, including a missing key that leaves 0,
            // goes into neither list, yet its title still enters the title set below.
            if (dto.GenreType == (int)GENRE_TYPE.MAIN)
            {
                mDtoMainList.Add(new CouponDetailDto(data));
            }
            else if (dto.GenreType == (int)GENRE_TYPE.SUB)
            {
                mDtoSubList.Add(new CouponDetailDto(data));
            }

            // Title 0 means the key was absent, so it is kept out of the set; the HashSet drops
            // repeats, e.g. three stories of title 12 add 12 once.
            if (dto.TitleId != 0)
            {
                couponTitleDic.Add(dto.TitleId);
            }
        }
    }

    /// <summary>
    /// ジャンルタイプによって取得するリストを取り出す.
    /// </summary>
    /// <param name="genreType">ジャンルタイプ.</param>
    /// <param name="titleId">タイトルId.</param>
    /// <param name="sort">ソートの有無.</param>
    /// <returns>DTOリスト.</returns>
    public static IList<CouponDetailDto> GetDtoList(int genreType, int titleId = 0, bool sort = true)
    {
        List<CouponDetailDto> dtoList = new List<CouponDetailDto>();
        // Any genreType other than MAIN or SUB returns the empty list made above and leaves
        // PurchasedFlag untouched.
        if (genreType == (int)GENRE_TYPE.MAIN)
        {
            dtoList = GetDtoMainList(titleId, sort);
        }
        else if (genreType == (int)GENRE_TYPE.SUB)
        {
            dtoList = GetDtoSubList(titleId, sort);
        }
        return dtoList;
    }

    /// <summary>
    /// メインのDTOを取得する.
    /// </summary>
    /// <param name="titleId">タイトルID.</param>
    /// <param name="sort">ソートの有無.</param>
    /// <returns>DTOリスト.</returns>
    public static List<CouponDetailDto> GetDtoMainList(int titleId = 0, bool sort = true)
    {
        List<CouponDetailDto> dtoList = new List<CouponDetailDto>();
        purchasedFlag = false;
        foreach (CouponDetailDto dto in mDtoMainList)
        {
            // 購入済みのストーリーかどうかを判別
            if (UserDao.isGstoryPurchase(dto.GstoryId))
            {
                // The purchase check runs before the title filter, so a bought story of another
                // title also sets the flag; e.g. with titleId 7, a bought story of title 9 is
                // skipped yet PurchasedFlag becomes true.
                purchasedFlag = true;
                continue;
            }

            // titleId 0 means no title filter, so every unbought story is returned.
            if (titleId != 0 && dto.TitleId != titleId)
            {
                continue;
            }
            dtoList.Add(dto);
        }

        if (!sort)
        {
            // The list keeps server order and sort false only reverses it, e.g. A, B, C comes back
            // as C, B, A; no comparison sort happens either way.
            dtoList.Reverse();
        }

        return dtoList;
    }

    /// <summary>
    /// サブのDTOを取得する.
    /// </summary>
    /// <param name="titleId">タイトルID.</param>
    /// <param name="sort">ソートの有無.</param>
    /// <returns>DTOリスト.</returns>
    public static List<CouponDetailDto> GetDtoSubList(int titleId = 0, bool sort = true)
    {
        List<CouponDetailDto> dtoList = new List<CouponDetailDto>();
        // Same rules as GetDtoMainList over the sub list; both write the same PurchasedFlag, so
        // calling one overwrites the other's result.
        purchasedFlag = false;
        foreach (CouponDetailDto dto in mDtoSubList)
        {
            // 購入済みのストーリーかどうかを判別
            if (UserDao.isGstoryPurchase(dto.GstoryId))
            {
                purchasedFlag = true;
                continue;
            }

            if (titleId != 0 && dto.TitleId != titleId)
            {
                continue;
            }

            dtoList.Add(dto);
        }

        if (!sort)
        {
            dtoList.Reverse();
        }

        return dtoList;
    }

    /// <summary>
    /// 初期化処理.
    /// </summary>
    static void init()
    {
        // Only null fields are replaced and existing contents are kept, so init is cheap to call
        // from every getter.
        if (mDtoMainList == null)
        {
            mDtoMainList = new List<CouponDetailDto>();
        }

        if (mDtoSubList == null)
        {
            mDtoSubList = new List<CouponDetailDto>();
        }

        if (couponTitleDic == null)
        {
            couponTitleDic = new HashSet<int>();
        }

        if (mGachaDtoList == null)
        {
            mGachaDtoList = new List<ApplicableGachaSeriesDto>();
        }
    }

    /// <summary>
    /// クーポン詳細取得APIを呼び出す.
    /// </summary>
    /// <param name="getItemId">既に増えたアイテムのid.</param>
    /// <returns>リターン.</returns>
    public static IEnumerator Using(int getItemId)
    {
        // 初期化
        isDone = false;
        if (isDone)
        {
            yield break;
        }

        // レスポンスデータ取得
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("m_get_item_id", getItemId);
        // Story lists and the title set are emptied before the request, so a failed or empty
        // response leaves them empty rather than stale; the gacha list is not cleared here.
        mDtoMainList = new List<CouponDetailDto>();
        mDtoSubList = new List<CouponDetailDto>();
        couponTitleDic = new HashSet<int>();
        string responseData = string.Empty;
        {
            string api = "/api/get_coupon_detail_api.php";
            // The callback stores the raw body in responseData; the request enumerator is stepped
            // one frame at a time, so Using continues only after it completes.
            var doWWW = CommonWebRequest.Api(api, sendDic, (response) =>
            {
                responseData = response;
            });
            while (doWWW.MoveNext()) { yield return null; }
        }

        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        // responseをparseしてマッピング
        IDictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        try
        {
            if (responseDataDic != null)
            {
                // クーポンで使用するストーリーリスト
                string storyListKey = "applicable_gstory_list";
                if (responseDataDic.ContainsKey(storyListKey) && responseDataDic[storyListKey] != null)
                {
                    setStoryList(responseDataDic[storyListKey] as IList);
                }

                // クーポンで使用するガチャシリーズリスト
                string gashaListKey = "applicable_gacha_series_list";
                if (responseDataDic.ContainsKey(gashaListKey) && responseDataDic[gashaListKey] != null)
                {
                    IList gachaList = responseDataDic[gashaListKey] as IList;
                    if (gachaList != null)
                    {
                        // Sized to the incoming count; when the key is absent or null the previous
                        // series list stays in place.
                        mGachaDtoList = new List<ApplicableGachaSeriesDto>(gachaList.Count);
                        // 取得データをパース
                        foreach (IDictionary<string, object> data in gachaList)
                        {
                            mGachaDtoList.Add(new ApplicableGachaSeriesDto(data));
                        }
                    }
                }
            }
            // Reached only when parsing ends without a KeyNotFoundException; other exception types
            // are not caught and leave the coroutine.
            isDone = true;
        }
        catch (KeyNotFoundException e)
        {
            Debug.LogError("キャンペーンデータ取得失敗（インターフェースが異なる）");
            Debug.LogError(e.StackTrace);
        }
    }

}
