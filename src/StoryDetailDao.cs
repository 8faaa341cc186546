/*
 * Loads the detail data for one story from the story_detail_api endpoint and keeps it in static
 * fields that the rest of the program reads through static properties. Using is a coroutine. It
 * resets the main fields, runs the web request to the end, parses the JSON body with MiniJson and
 * turns each section into a DTO or an int flag. The DTO constructors read their values by key from
 * the parsed dictionaries and convert numbers with Convert.ToInt32. Callers are expected to read
 * the properties only after Using has finished; the properties that call init log an error when
 * read earlier and hand out empty lists instead of null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// 物語詳細DAO
/// </summary>
public class StoryDetailDao
{
    /// <summary>アルバム情報リスト</summary>
    private static IList<AlbumInfoDto> albumInfoList;

    /// <summary>チャプター情報リスト</summary>
    private static IList<ChapterInfoDto> chapterInfoList;

    /// <summary>物語情報</summary>
    private static GStoryInfoDto gStoryinfo;

    /// <summary>限定アイテム情報</summary>
    private static SpecialItemInfoDto specialIteminfo;

    /// <summary>コンティニュー情報</summary>
    private static ContinueInfoDto continueInfo;

    /// <summary>ストーリー解放時間情報</summary>
    private static PlayLimitInfoDto playLimitInfoDto;

    /// <summary>セットDLフラグ</summary>
    private static StoryBundleInfoDto storyBundleInfoDto;

    /// <summary>選択肢スクロール分岐ストーリー複数エンドフラグ</summary>
    private static int choiceStoryMultiEndFlag;

    /// <summary>選択肢プレゼント分岐ストーリー所持フラグ</summary>
    private static int choiceStoryPossessionFlag;

    /// <summary>ストーリー読み了検索口コミ一覧</summary>
    private static IList<StoryReviewListDto> reviewList;

    /// <summary>ストーリー読み了検索口コミ件数</summary>
    private static int reviewTotalNumber;

    /// <summary>ベストストーリーランキング取得要素</summary>
    private static int bestStoryRank;

    /// <summary>プレゼント情報</summary>
    private static GiftInfoDto giftInfo;

    /// <summary>クーポン情報一覧</summary>
    private static IList<CouponInfoDto> couponInfoList;

    /// <summary>ラブコレクションクーポン表示フラグ</summary>
    private static int couponLcFlag;

    /// <summary>物語情報</summary>
    public static GStoryInfoDto GStoryinfo
    {
        get
        {
            // Null until a response with a non-null gstory_info has been parsed. Using sets it
            // back to null at the start of each call, so it is null while a request is still
            // running.
            return gStoryinfo;
        }
    }

    /// <summary>限定アイテム情報</summary>
    public static SpecialItemInfoDto SpecialItemInfo
    {
        get
        {
            // Null when the last response had no special_item_info. Using resets it at the start
            // of every call, just as it resets gStoryinfo.
            return specialIteminfo;
        }
    }

    /// <summary>アルバム情報の取得</summary>
    public static IList<AlbumInfoDto> AlbumInfoList
    {
        get
        {
            // Because init runs first, this list is never null. It is empty before Using has run,
            // or when the last response had no album_info.
            init();
            return albumInfoList;
        }
    }

    /// <summary>コンティニュー情報</summary>
    public static ContinueInfoDto ContinueInfo
    {
        get
        {
            // init only logs the warning here and does not create continueInfo, so this returns
            // null when the last response had no continue_info.
            init();
            return continueInfo;
        }
    }

    /// <summary>セットDL情報</summary>
    public static StoryBundleInfoDto StoryBundleInfoDto
    {
        get
        {
            // Unlike most getters in this class, this one does not call init, so reading it early
            // gives no warning. It is null when the last response had no bundle_info.
            return storyBundleInfoDto;
        }
    }

    /// <summary>ストーリー解放時間情報</summary>
    public static PlayLimitInfoDto PlayLimitInfo
    {
        get
        {
            // As with ContinueInfo, init does not create this value, so it can still be null after
            // the call.
            init();
            return playLimitInfoDto;
        }
    }

    /// <summary>チャプター情報の取得</summary>
    public static IList<ChapterInfoDto> ChapterInfoList
    {
        get
        {
            // Never null once init has run; it is empty before the first parse and when
            // chapter_info was absent.
            init();
            return chapterInfoList;
        }
    }

    /// <summary>選択肢スクロール分岐ストーリー複数エンドフラグ</summary>
    public static int ChoiceStoryMultiEndFlag
    {
        get
        {
            // Using sets this on every response that parses to an object. A missing or null key
            // gives 0, so a flag from an earlier story does not carry over.
            return choiceStoryMultiEndFlag;
        }
    }

    /// <summary>選択肢プレゼント分岐ストーリー所持フラグ</summary>
    public static int ChoiceStoryPossessionFlag
    {
        get
        {
            return choiceStoryPossessionFlag;
        }
    }

    /// <summary>ストーリー読み了検索口コミ一覧</summary>
    public static IList<StoryReviewListDto> ReviewList
    {
        get
        {
            // init does not create reviewList, and Using does not reset it. It is null until some
            // response has carried review_list, and after that it keeps the last list received.
            init();
            return reviewList;
        }
    }

    /// <summary>ストーリー読み了検索口コミ件数</summary>
    public static int ReviewTotalNumber
    {
        get
        {
            // Unlike the choice flags, this is not reset when review_total_number is absent, so it
            // keeps the value from an earlier response, or 0 before any.
            return reviewTotalNumber;
        }
    }

    /// <summary>ベストストーリーランキング取得要素</summary>
    public static int BestStoryRank
    {
        get
        {
            // Kept from earlier responses in the same way as ReviewTotalNumber, because Using
            // never clears it.
            return bestStoryRank;
        }
    }

    /// <summary>プレゼント情報</summary>
    public static GiftInfoDto GiftInfo
    {
        get
        {
            // Null until a response carries gift_info as an object, and not cleared between calls.
            return giftInfo;
        }
    }

    /// <summary>クーポン情報一覧</summary>
    public static IList<CouponInfoDto> CouponInfoList
    {
        get
        {
            // Never null after init. Using replaces it with an empty list before each request.
            init();
            return couponInfoList;
        }
    }

    /// <summary>ラブコレクションクーポン表示フラグ</summary>
    public static int CouponLcFlag
    {
        get
        {
            // Set to 0 whenever lc_coupon_flag is missing or null, so it always matches the most
            // recently parsed response.
            return couponLcFlag;
        }
    }

    /// <summary>
    /// 取得完了フラグ
    /// </summary>
    private static bool isDone = false;

    /// <summary>
    /// 初期化処理
    /// </summary>
    private static void init()
    {
        // isDone is true only after Using has parsed a response without an exception. Reading too
        // early just logs an error; it does not wait or block.
        if (!isDone)
        {
            Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }

        // These three lists are the only fields init creates. Every other value a property returns
        // may still be null.
        if (albumInfoList == null)
        {
            albumInfoList = new List<AlbumInfoDto>();
        }

        if (chapterInfoList == null)
        {
            chapterInfoList = new List<ChapterInfoDto>();
        }

        if (couponInfoList == null)
        {
            couponInfoList = new List<CouponInfoDto>();
        }
    }

    /// <summary>
    /// マスター情報の処理
    /// </summary>
    /// <param name="sendDic">送信するPOST値</param>
    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        // Cleared before the request so that readers who call init during the download get the
        // warning, and so that an empty or failed response leaves it false.
        isDone = false;

        if (isDone)
        {
            yield break;
        }

        // リストの初期化
        gStoryinfo = null;
        // Sections are reset before the request so that a response missing a section shows it as
        // empty or null, not filled with data from the previous story. reviewList,
        // reviewTotalNumber, bestStoryRank and giftInfo are not reset here.
        albumInfoList = new List<AlbumInfoDto>();
        chapterInfoList = new List<ChapterInfoDto>();
        specialIteminfo = null;
        continueInfo = null;
        playLimitInfoDto = null;
        storyBundleInfoDto = null;
        couponInfoList = new List<CouponInfoDto>();

        var responseData = string.Empty;
        // The callback stores the body in the captured local. If the callback never runs,
        // responseData stays empty and the check below ends the coroutine.
        var process = CommonWebRequest.Api(
            "/api/story_detail_api.php",
            sendDic,
            (response) => { responseData = response; }
        );
        // The request coroutine is advanced here instead of being handed to Unity, one step per
        // frame, until MoveNext returns false.
        while (process.MoveNext())
        {
            yield return null;
        }

        // An empty body ends the coroutine with isDone still false. The error scene is not shown,
        // and the fields keep the values they were reset to above.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        // A body that is not a JSON object gives null. The null check below then skips all
        // parsing, yet isDone is still set to true.
        var responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        // Any exception while the DTOs are built, such as a missing required key or a failed cast
        // or conversion, jumps to the catch with isDone still false. Sections parsed before the
        // failure keep their new values.
        try
        {
            if (responseDataDic != null)
            {
                // 物語情報
                if (responseDataDic.ContainsKey("gstory_info") && responseDataDic["gstory_info"] != null)
                {
                    // A value that is not an object gives null here. GStoryInfoDto accepts null
                    // and then leaves every field at its default.
                    var gStoryinfos = responseDataDic["gstory_info"] as IDictionary<string, object>;
                    gStoryinfo = new GStoryInfoDto(gStoryinfos);
                }

                // 限定アイテム情報
                if (responseDataDic.ContainsKey("special_item_info") && responseDataDic["special_item_info"] != null)
                {
                    var specialIteminfos = responseDataDic["special_item_info"] as IDictionary<string, object>;
                    // SpecialItemInfoDto also accepts null, but then its DisplayFlag stays 0
                    // instead of 1.
                    specialIteminfo = new SpecialItemInfoDto(specialIteminfos);
                }

                // アルバム情報
                if (responseDataDic.ContainsKey("album_info") && responseDataDic["album_info"] != null)
                {
                    // Albums come as the entries of one JSON object, not as an array, and each
                    // entry's key becomes that album's SortNo. If the value is not an object, the
                    // empty list created above stays in place.
                    var albumInfos = responseDataDic["album_info"] as Dictionary<string, object>;
                    if (albumInfos != null)
                    {
                        albumInfoList = new List<AlbumInfoDto>(albumInfos.Count);
                        foreach (var tmp in albumInfos)
                        {
                            // An entry that is not an object gives null here, and AlbumInfoDto
                            // reads from data without a null check, so that case ends in the
                            // catch.
                            var albumInfo = tmp.Value as IDictionary<string, object>;
                            albumInfoList.Add(new AlbumInfoDto(albumInfo, tmp.Key));
                        }
                    }
                }

                // チャプター情報
                if (responseDataDic.ContainsKey("chapter_info") && responseDataDic["chapter_info"] != null)
                {
                    // Chapters follow the same scheme as albums: each key of the chapter_info
                    // object becomes that ChapterInfoDto's SortNo.
                    var chapterInfos = responseDataDic["chapter_info"] as Dictionary<string, object>;
                    chapterInfoList = new List<ChapterInfoDto>(chapterInfos.Count);
                    foreach (var tmp in chapterInfos)
                    {
                        var chapterInfo = tmp.Value as IDictionary<string, object>;
                        chapterInfoList.Add(new ChapterInfoDto(chapterInfo, tmp.Key));
                    }
                }

                // コンティニュー情報
                if (responseDataDic.ContainsKey("continue_info") && responseDataDic["continue_info"] != null)
                {
                    var continueInfos = responseDataDic["continue_info"] as IDictionary<string, object>;
                    // ContinueInfoDto reads its three keys directly, so a non-object value or a
                    // missing key ends in the catch.
                    continueInfo = new ContinueInfoDto(continueInfos);
                }

                // ストーリー解放時間情報
                if (responseDataDic.ContainsKey("play_limit_info") && responseDataDic["play_limit_info"] != null)
                {
                    var playLimitInfos = responseDataDic["play_limit_info"] as IDictionary<string, object>;
                    // PlayLimitInfoDto reads all ten of its keys directly, so each one must be
                    // present.
                    playLimitInfoDto = new PlayLimitInfoDto(playLimitInfos);
                }

                // 選択肢スクロール分岐ストーリー複数エンドフラグ
                if (responseDataDic.ContainsKey("choice_story_multi_end_flag") &&
                    responseDataDic["choice_story_multi_end_flag"] != null)
                {
                    // Convert.ToInt32 accepts a JSON number or a numeric string. For example, 1
                    // gives 1 and "1" also gives 1.
                    choiceStoryMultiEndFlag = Convert.ToInt32(responseDataDic["choice_story_multi_end_flag"]);
                }
                else
                {
                    // Reset to 0 when the key is absent, so the flag never belongs to the previous
                    // story.
                    choiceStoryMultiEndFlag = 0;
                }

                // 選択肢プレゼント分岐ストーリー所持フラグ
                if (responseDataDic.ContainsKey("choice_story_possession_flag") &&
                    responseDataDic["choice_story_possession_flag"] != null)
                {
                    choiceStoryPossessionFlag = Convert.ToInt32(responseDataDic["choice_story_possession_flag"]);
                }
                else
                {
                    choiceStoryPossessionFlag = 0;
                }

                // セットDL情報
                if (responseDataDic.ContainsKey("bundle_info") && responseDataDic["bundle_info"] != null)
                {
                    var storyBundleInfos = responseDataDic["bundle_info"] as IDictionary<string, object>;
                    // Unlike gift_info, this value is not checked for being an object before the
                    // constructor is called.
                    storyBundleInfoDto = new StoryBundleInfoDto(storyBundleInfos);
                }

                // ストーリー読了検索口コミ一覧
                if (responseDataDic.ContainsKey("review_list") && responseDataDic["review_list"] != null)
                {
                    // Reviews arrive as a JSON array, unlike albums and coupons. The foreach casts
                    // each element to a dictionary, so an element that is not an object throws and
                    // ends in the catch.
                    var reviewLists = responseDataDic["review_list"] as IList;
                    if (reviewLists != null)
                    {
                        // reviewList is replaced only when the key is present. If the key is
                        // absent, the list from the previous response remains.
                        reviewList = new List<StoryReviewListDto>(reviewLists.Count);
                        foreach (IDictionary<string, object> tmp in reviewLists)
                        {
                            reviewList.Add(new StoryReviewListDto(tmp));
                        }
                    }
                }

                // ストーリー読了検索口コミ件数
                if (responseDataDic.ContainsKey("review_total_number") && responseDataDic["review_total_number"] != null)
                {
                    reviewTotalNumber = Convert.ToInt32(responseDataDic["review_total_number"]);
                }

                // ベストストーリーランキング取得要素
                if (responseDataDic.ContainsKey("best_story_rank") && responseDataDic["best_story_rank"] != null)
                {
                    // bestStoryRank changes only when the key is present; otherwise the earlier
                    // value stays.
                    bestStoryRank = Convert.ToInt32(responseDataDic["best_story_rank"]);
                }

                // プレゼント情報
                if (responseDataDic.ContainsKey("gift_info") && responseDataDic["gift_info"] != null)
                {
                    var giftInfos = responseDataDic["gift_info"] as IDictionary<string, object>;
                    if (giftInfos != null)
                    {
                        // giftInfo is replaced only when gift_info is a non-null object; otherwise
                        // the previous GiftInfoDto stays.
                        giftInfo = new GiftInfoDto(giftInfos);
                    }
                }

                // クーポン情報
                if (responseDataDic.ContainsKey("story_coupon_list") && responseDataDic["story_coupon_list"] != null)
                {
                    var couponInfos = responseDataDic["story_coupon_list"] as Dictionary<string, object>;
                    if (couponInfos != null)
                    {
                        // The coupon keys are dropped. Only the values become CouponInfoDto
                        // entries, added in the order the dictionary enumerates them.
                        couponInfoList = new List<CouponInfoDto>(couponInfos.Count);
                        foreach (var tmp in couponInfos)
                        {
                            var couponInfo = tmp.Value as IDictionary<string, object>;
                            couponInfoList.Add(new CouponInfoDto(couponInfo));
                        }
                    }
                }

                // ラブコレクションクーポン表示フラグ
                if (responseDataDic.ContainsKey("lc_coupon_flag") && responseDataDic["lc_coupon_flag"] != null)
                {
                    // Set to 0 when the key is missing, so it never carries over from the previous
                    // response.
                    couponLcFlag = Convert.ToInt32(responseDataDic["lc_coupon_flag"]);
                }
                else
                {
                    couponLcFlag = 0;
                }
            }

            // Reached only when every section above parsed without an exception. This includes the
            // case where responseDataDic was null.
            isDone = true;
        }
        catch (Exception e)
        {
            // Only the stack trace is logged, not the exception message.
            Debug.LogError("何かしらエラーしてます。");
            Debug.LogError(e.StackTrace);
        }

        // isDone can only be false here after an exception, because an empty body has already
        // returned above.
        if (!isDone)
        {
            // エラー画面の取得処理
            var errorProcess = CommonSceneManager.ErrorScene();
            // The error scene coroutine is stepped one frame at a time in the same way. A
            // one-second wait follows, so a caller waiting on Using resumes only after both have
            // finished.
            while (errorProcess.MoveNext())
            {
                yield return null;
            }
            yield return new WaitForSeconds(1);
        }
    }
}

/// <summary>
/// 限定アイテム情報DTOクラス
/// </summary>
public class SpecialItemInfoDto
{
    /// <summary>限定アイテム交換フラグ</summary>
    private int specialItemExchangeFlag;

    /// <summary>ポイント</summary>
    private int point;

    /// <summary>メニュー表示フラグ</summary>
    private int displayFlag;

    /// <summary>交換アイテムID</summary>
    private int exchangeItemId;

    /// <summary>限定アイテム交換フラグ</summary>
    public int SpecialItemExchangeFlag
    {
        get { return specialItemExchangeFlag; }
    }

    /// <summary>ポイント</summary>
    public int Point
    {
        get { return point; }
    }

    /// <summary>メニュー表示フラグ</summary>
    public int DisplayFlag
    {
        get { return displayFlag; }
    }

    /// <summary>交換アイテムID</summary>
    public int ExchangeItemId
    {
        get { return exchangeItemId; }
    }

    /// <summary>限定アイテム情報DTO</summary>
    public SpecialItemInfoDto(IDictionary<string, object> data)
    {
        // With null data, all four fields stay 0. Otherwise the three keys are required and
        // displayFlag is set to 1 without being read from the response, so DisplayFlag is 1
        // exactly when data was non-null.
        if (data != null)
        {
            specialItemExchangeFlag = Convert.ToInt32(data["special_item_exchange_flag"]);
            point = Convert.ToInt32(data["point"]);
            displayFlag = 1;
            exchangeItemId = Convert.ToInt32(data["exchange_item_id"]);
        }
    }
}

/// <summary>
/// コンティニュー対象チャプター情報
/// </summary>
public class ContinueChapterNo
{
    /// <summary>対象章</summary>
    private int chapterno;

    /// <summary>コンティニュー対象チャプター情報</summary>
    public ContinueChapterNo(int no)
    {
        chapterno = no;
    }

    /// <summary>対象章</summary>
    public int Chapterno
    {
        get { return chapterno; }
    }
}

/// <summary>
/// 物語情報DTOクラス
/// </summary>
public class GStoryInfoDto
{
    /// <summary>物語ID</summary>
    private int gstoryId;

    /// <summary>タイトルID</summary>
    private int titleId;

    /// <summary>注意喚起</summary>
    private string caption;

    /// <summary>ランディングページURL</summary>
    private string lpUrl;

    /// <summary>お気に入りフラグ</summary>
    private int favoriteFlag;

    /// <summary>物語名</summary>
    private string gstoryName;

    /// <summary>ポイント</summary>
    private int point;

    /// <summary>キャンペーン前ポイント</summary>
    private int saleBeforePoint;

    /// <summary>物語販売フラグ</summary>
    private int storyExchangeFlag;

    /// <summary>物語交換完了フラグ</summary>
    private int storyExCompFlag;

    /// <summary>物語名</summary>
    private string titleName;

    /// <summary>交換アイテムID</summary>
    private int exchangeItemId;

    /// <summary>進む物語ID</summary>
    private int nextGstoryId;

    /// <summary>戻る物語ID</summary>
    private int backGstoryId;

    /// <summary>お試し扱いフラグ</summary>
    private int trialStoryFlag;

    /// <summary>プロローグ物語ID</summary>
    private int prologuGstoryId;

    /// <summary>再生モード 0：通常、1：鑑賞モード</summary>
    private ScriptEngine.PlaySetting.E_PlayMode playMode;

    /// <summary>限定情報フラグ</summary>
    private int specialInfoFlag;

    /// <summary>解禁済みflag</summary>
    private int rewardEnablePlayFlag;

    /// <summary>物語詳細履歴フラグ</summary>
    private int storyDetailHistoryFlag;

    /// <summary>容量</summary>
    private string fileSize;

    /// <summary>物語ID</summary>
    public int GstoryId
    {
        get { return gstoryId; }
    }

    /// <summary>タイトルID</summary>
    public int TitleId
    {
        get { return titleId; }
    }

    /// <summary>注意喚起</summary>
    public string Caption
    {
        get { return caption; }
    }

    /// <summary>ランディングページURL</summary>
    public string LpUrl
    {
        get { return lpUrl; }
    }

    /// <summary>お気に入りフラグ</summary>
    public int FavoriteFlag
    {
        get { return favoriteFlag; }
    }

    /// <summary>物語名</summary>
    public string GstoryName
    {
        get { return gstoryName; }
    }

    /// <summary>ポイント</summary>
    public int Point
    {
        get { return point; }
    }

    /// <summary>キャンペーン前ポイント</summary>
    public int SaleBeforePoint
    {
        get { return saleBeforePoint; }
    }

    /// <summary>物語販売フラグ</summary>
    public int StoryExchangeFlag
    {
        get { return storyExchangeFlag; }
    }

    /// <summary>物語交換完了フラグ</summary>
    public int StoryExCompFlag
    {
        get { return storyExCompFlag; }
    }

    /// <summary>物語名</summary>
    public string TitleName
    {
        get { return titleName; }
    }

    /// <summary>交換アイテムID</summary>
    public int ExchangeItemId
    {
        get { return exchangeItemId; }
    }

    /// <summary>進む物語ID</summary>
    public int NextGstoryId
    {
        get { return nextGstoryId; }
    }

    /// <summary>戻る物語ID</summary>
    public int BackGstoryId
    {
        get { return backGstoryId; }
    }

    /// <summary>お試し扱いフラグ</summary>
    public int TrialStoryFlag
    {
        get { return trialStoryFlag; }
    }

    /// <summary>プロローグ物語ID</summary>
    public int ProloguGstoryId
    {
        get { return prologuGstoryId; }
    }

    /// <summary>再生モード</summary>
    public ScriptEngine.PlaySetting.E_PlayMode PlayMode
    {
        get { return playMode; }
    }

    /// <summary>限定情報フラグ</summary>
    public int SpecialInfoFlag
    {
        get { return specialInfoFlag; }
    }

    /// <summary>解禁済みflag</summary>
    public int RewardEnablePlayFlag
    {
        get { return rewardEnablePlayFlag; }
    }

    /// <summary>容量</summary>
    public string FileSize
    {
        get { return fileSize; }
    }

    /// <summary>物語詳細履歴フラグ</summary>
    public int StoryDetailHistoryFlag
    {
        get { return storyDetailHistoryFlag; }
    }

    /// <summary>物語情報DTOクラス</summary>
    public GStoryInfoDto(IDictionary<string, object> data)
    {
        // With null data, every field keeps its default: 0, null, or the PlayMode member with
        // value 0. Keys read through the indexer are required; a missing one throws, and Using
        // catches it.
        if (data != null)
        {
            gstoryId = Convert.ToInt32(data["gstory_id"]);
            titleId = Convert.ToInt32(data["title_id"]);
            // A direct cast: a null value gives null, but a value that is not a string, such as a
            // number, throws InvalidCastException.
            caption = (string)data["caption"];
            favoriteFlag = Convert.ToInt32(data["favorite_flag"]);
            gstoryName = (string)data["gstory_name"];
            point = Convert.ToInt32(data["point"]);
            saleBeforePoint = Convert.ToInt32(data["sale_before_point"]);
            storyExchangeFlag = Convert.ToInt32(data["story_exchange_flag"]);
            storyExCompFlag = Convert.ToInt32(data["story_ex_comp_flag"]);
            titleName = (string)data["title_name"];
            exchangeItemId = Convert.ToInt32(data["exchange_item_id"]);
            nextGstoryId = Convert.ToInt32(data["next_gstory_id"]);
            backGstoryId = Convert.ToInt32(data["back_gstory_id"]);
            trialStoryFlag = Convert.ToInt32(data["trial_story_flag"]);
            prologuGstoryId = Convert.ToInt32(data["prologu_gstory_id"]);
            // URLチェック
            if (data.ContainsKey("lp_url") && data["lp_url"] != null)
            {
                // lp_url is optional; when it is absent or null, LpUrl stays null.
                lpUrl = (string)data["lp_url"];
            }

            // Optional in the same way as lp_url; when it is absent or null, the flag stays 0.
            if (data.ContainsKey("story_detail_history_flag") && data["story_detail_history_flag"] != null)
            {
                storyDetailHistoryFlag = Convert.ToInt32(data["story_detail_history_flag"]);
            }

            // Defaults to normal. The lookup key is the enum member name in lower case, so
            // PLAY_MODE is looked up as "play_mode".
            playMode = ScriptEngine.PlaySetting.E_PlayMode.normal;
            string playModekey = SessionDataKey.PLAY_MODE.ToString().ToLower();
            if (data.ContainsKey(playModekey))
            {
                // A null value converts to 0. Enum.ToObject does not check the number against the
                // defined members, so for example 5 is stored as a PlayMode of 5 even if no member
                // has that value.
                int tmpMode = Convert.ToInt32(data[playModekey]);

                // 再生モード
                playMode = (ScriptEngine.PlaySetting.E_PlayMode)Enum.ToObject(typeof(ScriptEngine.PlaySetting.E_PlayMode), tmpMode);
            }

            // 限定情報フラグ
            specialInfoFlag = Convert.ToInt32(data["special_info_flag"]);

            // 解禁済みflag
            rewardEnablePlayFlag = Convert.ToInt32(data["reward_enable_play_flag"]);

            // 容量
            fileSize = (string)data["file_size"];
        }
    }
}

/// <summary>
/// 物語公開時間取得APIレスポンスのDtoクラス
/// </summary>
public class PlayLimitInfoDto
{
    /// <summary>チャプター1話目のエピソードNo</summary>
    private int firstScenarioId;

    /// <summary>次チャプター公開時間</summary>
    private string nextReleaseTime;

    /// <summary>現在時刻</summary>
    private string nowTime;

    /// <summary>次チャプターのエピソードNo</summary>
    private int nextChapterId;

    /// <summary>次話　章のタイトル名</summary>
    private string chapterName;

    /// <summary>次話　次話のエピソードNo</summary>
    private int nextScenarioId;

    /// <summary>次話　章番号</summary>
    private int nowChapterNo;

    /// <summary>総チャプター数</summary>
    private int allChapterNo;

    /// <summary>限定公開時間(分)</summary>
    private int playLimitTime;

    /// <summary>ストーリータイプ  0:通常ストーリー/1:限定　公開タイプ</summary>
    private int nextChapterStoryType;

    /// <summary>チャプター1話目のエピソードNo</summary>
    public int FirstScenarioId
    {
        get { return firstScenarioId; }
    }

    /// <summary>次チャプター公開時間</summary>
    public string NextReleaseTime
    {
        get { return nextReleaseTime; }
    }

    /// <summary>現在時刻</summary>
    public string NowTime
    {
        get { return nowTime; }
    }

    /// <summary>次チャプターのエピソードNo</summary>
    public int NextChapterId
    {
        get { return nextChapterId; }
    }

    /// <summary>次話　章のタイトル名</summary>
    public string ChapterName
    {
        get { return chapterName; }
    }

    /// <summary>次話　次話のエピソードNo</summary>
    public int NextScenarioId
    {
        get { return nextScenarioId; }
    }

    /// <summary>次話　章番号</summary>
    public int NowChapterNo
    {
        get { return nowChapterNo; }
    }

    /// <summary>総チャプター数</summary>
    public int AllChapterNo
    {
        get { return allChapterNo; }
    }

    /// <summary>限定公開時間(分)</summary>
    public int PlayLimitTime
    {
        get { return playLimitTime; }
    }

    /// <summary>ストーリータイプ  0:通常ストーリー/1:限定　公開タイプ</summary>
    public int NextChapterStoryType
    {
        get { return nextChapterStoryType; }
    }

    /// <summary>物語公開時間取得APIレスポンスのDtoクラス</summary>
    public PlayLimitInfoDto(IDictionary<string, object> data)
    {
        // There is no null check, so data must be non-null and all ten keys are required. Both
        // times are kept as the strings that were sent; nothing here parses them.
        firstScenarioId = Convert.ToInt32(data["first_scenario_id"]);
        nextReleaseTime = (string)data["next_release_time"];
        nowTime = (string)data["now_time"];
        nextChapterId = Convert.ToInt32(data["next_chapter_id"]);
        chapterName = (string)data["chapter_name"];
        nextScenarioId = Convert.ToInt32(data["next_scenario_id"]);
        nowChapterNo = Convert.ToInt32(data["now_chapter_no"]);
        allChapterNo = Convert.ToInt32(data["all_chapter_no"]);
        playLimitTime = Convert.ToInt32(data["play_limit_time"]);
        nextChapterStoryType = Convert.ToInt32(data["next_chapter_story_type"]);
    }
}

/// <summary>
/// コンティニュー情報DTOクラス
/// </summary>
public class ContinueInfoDto
{
    /// <summary>コンティニュー対象チャプター番号</summary>
    private int continueChapterNo;

    /// <summary>コンティニュー対象エピソードNo</summary>
    private int continueScenarioId;

    /// <summary>コンティニュー対象エピソードベースNo</summary>
    private int continueChapterId;

    /// <summary>コンティニュー対象チャプター番号</summary>
    public int ContinueChapterNo
    {
        get { return continueChapterNo; }
    }

    /// <summary>コンティニュー対象エピソードNo</summary>
    public int ContinueScenarioId
    {
        get { return continueScenarioId; }
    }

    /// <summary>コンティニュー対象エピソードベースNo</summary>
    public int ContinueChapterId
    {
        get { return continueChapterId; }
    }

    /// <summary>コンティニュー情報DTO</summary>
    public ContinueInfoDto(IDictionary<string, object> data)
    {
        // There is no null check, and all three keys are required. In Using, a failure here ends
        // in the catch with isDone false.
        continueChapterNo = Convert.ToInt32(data["continue_chapter_no"]);
        continueScenarioId = Convert.ToInt32(data["continue_scenario_id"]);
        continueChapterId = Convert.ToInt32(data["continue_chapter_id"]);
    }
}

/// <summary>
/// アルバム情報DTOクラス
/// </summary>
public class AlbumInfoDto
{
    /// <summary>解禁済みフラグ</summary>
    private int releaseFlag;

    /// <summary>アルバムタイプ</summary>
    private int albumType;

    /// <summary>サムネファイル名</summary>
    private string thumbnailFileName;

    /// <summary>ダウンロードファイル名</summary>
    private string downloadFileName;

    /// <summary>シークレットフラグ</summary>
    private int secretFlag;

    /// <summary>並び順キー</summary>
    private string sortNo;

    /// <summary>タッチ反応ボイス情報リスト</summary>
    private IList<TouchVoiceInfoDto> touchVoiceInfoList;

    /// <summary>解禁フラグ</summary>
    public int ReleaseFlag
    {
        get { return releaseFlag; }
    }

    /// <summary>アルバムタイプ</summary>
    public int AlbumType
    {
        get { return albumType; }
    }

    /// <summary>サムネファイル名</summary>
    public string ThumbnailFileName
    {
        // The getter returns the result of MasterDao.SetPathUrl, computed on every read, not the
        // raw name from the response.
        get { return MasterDao.SetPathUrl(thumbnailFileName, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0); }
    }

    /// <summary>ダウンロードファイル名</summary>
    public string DownloadFileName
    {
        get { return MasterDao.SetPathUrl(downloadFileName, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0); }
    }

    /// <summary>シークレットフラグ</summary>
    public int SecretFlag
    {
        get { return secretFlag; }
    }

    /// <summary>並び順キー</summary>
    public string SortNo
    {
        get { return sortNo; }
    }

    /// <summary>タッチ反応ボイス情報</summary>
    public IList<TouchVoiceInfoDto> TouchVoiceInfoList
    {
        get { return touchVoiceInfoList; }
    }

    /// <summary>アルバム情報DTO</summary>
    public AlbumInfoDto(IDictionary<string, object> data, string index)
    {
        // data must be non-null and five keys are required. touch_voice_info is the only optional
        // key.
        releaseFlag = Convert.ToInt32(data["release_flag"]);
        albumType = Convert.ToInt32(data["album_type"]);
        thumbnailFileName = (string)data["thumbnail_file_name"];
        downloadFileName = (string)data["download_file_name"];
        secretFlag = Convert.ToInt32(data["secret_flag"]);
        // index is this album's key in the album_info object. It is stored as a string and not
        // converted.
        sortNo = index;

        // タッチ反応ボイス情報
        if (data.ContainsKey("touch_voice_info"))
        {
            // When the key is absent the list stays null, so callers must handle null. A value
            // that is present but null or not an object (an empty map sent as []) gives an empty list.
            var touchVoiceInfos = data["touch_voice_info"] as Dictionary<string, object> ?? new Dictionary<string, object>();

            touchVoiceInfoList = new List<TouchVoiceInfoDto>(touchVoiceInfos.Count);
            // Each touch voice entry's key is passed to the DTO as its touch position.
            foreach (var tmp in touchVoiceInfos)
            {
                var touchVoiceInfo = tmp.Value as IDictionary<string, object>;
                touchVoiceInfoList.Add(new TouchVoiceInfoDto(touchVoiceInfo, tmp.Key));
            }
        }
    }
}

/// <summary>
/// タッチ反応ボイス情報DTOクラス
/// </summary>
public class TouchVoiceInfoDto
{
    /// <summary>ボイスファイル名</summary>
    private string voiceFileName;

    /// <summary>表示コメント</summary>
    private string displayComment;

    /// <summary>タッチ反応位置</summary>
    private string touchPosition;

    /// <summary>ボイスファイル名</summary>
    public string VoiceFileName
    {
        get { return voiceFileName; }
    }

    /// <summary>表示コメント</summary>
    public string DisplayComment
    {
        get { return displayComment; }
    }

    /// <summary>タッチ反応位置</summary>
    public string TouchPosition
    {
        get { return touchPosition; }
    }

    /// <summary>タッチ反応ボイス情報DTO</summary>
    public TouchVoiceInfoDto(IDictionary<string, object> data, string touchPosition)
    {
        // When a key is missing, the field is assigned its own current value, which is still null
        // at this point, so a missing key leaves null. data must be non-null.
        this.voiceFileName = data.ContainsKey("voice_file_name") ? (string)data["voice_file_name"] : voiceFileName;
        this.displayComment = data.ContainsKey("display_comment") ? (string)data["display_comment"] : displayComment;
        this.touchPosition = touchPosition;
    }
}

/// <summary>
/// チャプター情報DTOクラス
/// </summary>
public class ChapterInfoDto
{
    /// <summary>クリア種別</summary>
    private int chapterClearType;

    /// <summary>チャプター名</summary>
    private string chapterName;

    /// <summary>対象章</summary>
    private int chapterNo;

    /// <summary>表示制御フラグ</summary>
    private int displayFlag;

    /// <summary>再生対象エピソードNo</summary>
    private int scenarioId;

    /// <summary>再生対象エピソードベースNo</summary>
    private int chapterId;

    /// <summary>並び順キー</summary>
    private string sortNo;

    /// <summary>解禁済みflag</summary>
    private int releaseType;

    /// <summary>ポイント</summary>
    private int point;

    /// <summary>交換アイテムID</summary>
    private int exchangeItemId;

    /// <summary>章ストーリー種別</summary>
    private int chapterStoryType;

    /// <summary>クリア種別</summary>
    public int ChapterClearType
    {
        get { return chapterClearType; }
    }

    /// <summary>チャプター名</summary>
    public string ChapterName
    {
        get { return chapterName; }
    }

    /// <summary>対象章</summary>
    public int ChapterNo
    {
        get { return chapterNo; }
    }

    /// <summary>表示制御フラグ</summary>
    public int DisplayFlag
    {
        get { return displayFlag; }
    }

    /// <summary>再生対象エピソードNo</summary>
    public int ScenarioId
    {
        get { return scenarioId; }
    }

    /// <summary>再生対象エピソードベースNo</summary>
    public int ChapterId
    {
        get { return chapterId; }
    }

    /// <summary>並び順キー</summary>
    public string SortNo
    {
        get { return sortNo; }
    }

    /// <summary>解禁済みflag</summary>
    public int ReleaseType
    {
        get { return releaseType; }
    }

    /// <summary>ポイント</summary>
    public int Point
    {
        get { return point; }
    }

    /// <summary>交換アイテムID</summary>
    public int ExchangeItemId
    {
        get { return exchangeItemId; }
    }

    /// <summary>章ストーリー種別</summary>
    public int ChapterStoryType
    {
        get { return chapterStoryType; }
    }

    /// <summary>チャプター情報DTO</summary>
    public ChapterInfoDto(IDictionary<string, object> data, string index)
    {
        // data must be non-null and all ten keys are required. sortNo is set from the chapter's
        // key in chapter_info, not from any value inside data.
        chapterClearType = Convert.ToInt32(data["chapter_clear_type"]);
        chapterName = (string)data["chapter_name"];
        chapterNo = Convert.ToInt32(data["chapter_no"]);
        displayFlag = Convert.ToInt32(data["display_flag"]);
        releaseType = Convert.ToInt32(data["release_type"]);
        scenarioId = Convert.ToInt32(data["scenario_id"]);
        chapterId = Convert.ToInt32(data["chapter_id"]);
        point = Convert.ToInt32(data["point"]);
        exchangeItemId = Convert.ToInt32(data["exchange_item_id"]);
        chapterStoryType = Convert.ToInt32(data["chapter_story_type"]);
        sortNo = index;
    }
}

/// <summary>
/// プレゼント情報用DTOクラス
/// </summary>
public class GiftInfoDto
{
    /// <summary>表示制御フラグ</summary>
    private int displayFlag;

    /// <summary>所持知フラグ</summary>
    private int containsFlag;

    /// <summary>表示制御フラグ</summary>
    public int DisplayFlag
    {
        get { return displayFlag; }
    }

    /// <summary>所持知フラグ</summary>
    public int ContainsFlag
    {
        get { return containsFlag; }
    }

    /// <summary>プレゼント情報用DTO</summary>
    public GiftInfoDto(IDictionary<string, object> data)
    {
        // Both keys are required. Using calls this only with a non-null dictionary.
        displayFlag = Convert.ToInt32(data["display_flag"]);
        containsFlag = Convert.ToInt32(data["contains_flag"]);
    }
}
