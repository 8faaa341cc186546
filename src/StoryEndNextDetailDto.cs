/*
 * Holds the details an API returns for the story that follows a finished story, such as titles,
 * point costs, exchange flags, time-sale data and coupons. Set copies each known key of the
 * decoded response into a private field and leaves a field unchanged when its key is absent, so
 * calling Set again with a partial dictionary merges into earlier values. Read-only properties
 * expose the fields. The coupon list is created lazily so that CouponInfoList never returns null,
 * and Set replaces it only when the response carries a coupon dictionary.
 */
using System.Collections.Generic;

public class StoryEndNextDetailDto
{
    // ストーリー名
    private string titleName;

    // ストーリーのサブタイトル
    private string gstoryName;

    //名キャプション
    private string caption;

    // サムネファイル名
    private string thumnailFileName;

    // ストーリー先読み交換フラグ 0:交換対象 1:交換対象外
    private int storyExchangeFlag;

    // title_id
    private int titleId;

    // ストーリー購入時のptの値
    private int point;

    // 一つ前のgstoryで必要だったポイント値
    private int beforePoint;

    // 次のgstoryに必要なポイント値
    private int nextStoryPoint;

    // 交換対象のitem_id
    private int exchangeItemId;

    // ストーリー読了モーダル出力フラグ 0:対象 1:対象外
    private int chapterExchangeFlag;

    // 購入時のptの値
    private int chapterPoint;

    // 交換対象のitem_id
    private int chapterExchangeItemId;

    // gstoryのリリース日付の前後一時間以内にデータが存在するかのチェック  { 0: データなし（そのまま公開）　1: データあり（30秒後に公開） }
    private int releaseFlag;

    // chapter_noの値 
    private string chapterNo;

    private int scriptId;

    private int scenarioId;

    private int gstoryId;

    //月額で「全シナリオ」 スクリプトかどうかのチェック
    private int memberFreeFlag;

    // 過去にまったく購入したことがないかどうか{0:一度も購入がない}
    private int noSubscriptionExchangeFlag;

    //ブロンズチャレンジボタン出すか出さないかのフラグ  {0:報酬なし、それぞれのurl飛ばないボタン　1:報酬あり}
    private int rewardFlag;

    //クーポン情報
    private IList<CouponCheckDto> couponInfoList;

    //先頭ストーリー交換フラグ
    private int firstExchangeStoryFlag;

    //先頭ストーリー保有PT
    private int beginnerItemSaleFlag;

    //先頭ストーリー購入フラグ
    private int chapterRewardFlag;

    // 表示フラグ
    private bool timeSaleFlag;

    // 終了時刻
    private string timeSaleLimit;

    // 現在時刻
    private string timeSaleLimitNow;

    // 期間限定セール値引き前の値
    private int saleBeforePoint;

    public string TitleName { get { return titleName; } }

    public int TitleId { get { return titleId; } }

    public string GstoryName { get { return gstoryName; } }

    public string Caption { get { return caption; } }

    public string ThumnailFileName { get { return thumnailFileName; } }

    public int StoryExchangeFlag { get { return storyExchangeFlag; } }

    public int Point { get { return point; } }

    public int BeforePoint { get { return beforePoint; } }

    public int NextStoryPoint { get { return nextStoryPoint; } }

    public int ExchangeItemId { get { return exchangeItemId; } }

    public int ChapterExchangeFlag { get { return chapterExchangeFlag; } }

    public int ChapterPoint { get { return chapterPoint; } }

    public int ChapterExchangeItemId { get { return chapterExchangeItemId; } }

    public int ReleaseFlag { get { return releaseFlag; } }

    public string ChapterNo { get { return chapterNo; } }

    public int ScriptId { get { return scriptId; } }

    public int ScenarioId { get { return scenarioId; } }

    public int GstoryId { get { return gstoryId; } }

    public int MemberFreeFlag { get { return memberFreeFlag; } }

    public int RewardFlag { get { return rewardFlag; } }

    /// <summary>
    /// The getter calls init first, so callers get an empty list when Set has not run yet or the
    /// response had no usable story_coupon_list, and they need no null check.
    /// </summary>
    public IList<CouponCheckDto> CouponInfoList {
        get {
            init();
            return couponInfoList;
        }
    }

    /// <summary>
    /// Creates the list only when it is still null, so a list filled by Set is kept, and calling
    /// this any number of times is harmless.
    /// </summary>
    public void init()
    {
        if (couponInfoList == null)
        {
            couponInfoList = new List<CouponCheckDto>();
        }
    }

    public int NoSubscriptionExchangeFlag
    {
        get
        {
            return noSubscriptionExchangeFlag;
        }
    }

    public int FirstExchangeStoryFlag {
        get {
            return firstExchangeStoryFlag;
        }
    }

    public int BeginnerItemSaleFlag {
        get {
            return beginnerItemSaleFlag;
        }
    }

    public int ChapterRewardFlag {
        get {
            return chapterRewardFlag;
        }
    }

    public bool TimeSaleFlag {
        get {
            return timeSaleFlag;
        }
    }

    public string TimeSaleLimit {
        get {
            return timeSaleLimit;
        }
    }

    public string TimeSaleLimitNow {
        get {
            return timeSaleLimitNow;
        }
    }

    public int SaleBeforePont {
        get {
            return saleBeforePoint;
        }
    }

    /// <summary>
    /// APIチェック結果をセットする
    /// </summary>
    /// <param name="data"></param>
    public void Set(IDictionary<string, object> data)
    {
        // String keys use a direct cast, so a null value stores null and a value of any other type
        // throws InvalidCastException. Numeric keys go through Convert.ToInt32, which accepts any
        // IConvertible number, and null gives 0. A double rounds half to even (12.5 becomes 12,
        // 13.5 becomes 14), and a long outside the int range throws OverflowException. A failure
        // on one key leaves the fields assigned before it already updated.
        this.titleName = data.ContainsKey("title_name") ? (string)data["title_name"] : this.titleName;
        this.gstoryName = data.ContainsKey("gstory_name") ? (string)data["gstory_name"] : this.gstoryName;
        this.titleId = data.ContainsKey("title_id") ? System.Convert.ToInt32(data["title_id"]) : this.titleId;
        this.caption = data.ContainsKey("caption") ? (string)data["caption"] : this.caption;
        this.thumnailFileName = data.ContainsKey("thumnail_file_name") ? (string)data["thumnail_file_name"] : this.thumnailFileName;
        this.storyExchangeFlag = data.ContainsKey("story_exchange_flag") ? System.Convert.ToInt32(data["story_exchange_flag"]) : this.storyExchangeFlag;
        this.point = data.ContainsKey("point") ? System.Convert.ToInt32(data["point"]) : this.point;
        this.beforePoint = data.ContainsKey("before_point") ? System.Convert.ToInt32(data["before_point"]) : this.beforePoint;
        // The response key name differs from the field name; nextStoryPoint is filled from
        // next_gstory_exchange_point_number.
        this.nextStoryPoint = data.ContainsKey("next_gstory_exchange_point_number") ? System.Convert.ToInt32(data["next_gstory_exchange_point_number"]) : this.nextStoryPoint;
        this.exchangeItemId = data.ContainsKey("exchange_item_id") ? System.Convert.ToInt32(data["exchange_item_id"]) : this.exchangeItemId;
        this.chapterExchangeFlag = data.ContainsKey("chapter_exchange_flag") ? System.Convert.ToInt32(data["chapter_exchange_flag"]) : this.chapterExchangeFlag;
        this.chapterPoint = data.ContainsKey("chapter_point") ? System.Convert.ToInt32(data["chapter_point"]) : this.chapterPoint;
        this.chapterExchangeItemId = data.ContainsKey("chapter_exchange_item_id") ? System.Convert.ToInt32(data["chapter_exchange_item_id"]) : this.chapterExchangeItemId;
        this.releaseFlag = data.ContainsKey("release_flag") ? System.Convert.ToInt32(data["release_flag"]) : this.releaseFlag;
        this.chapterNo = data.ContainsKey("chapter_no") ? (string)data["chapter_no"] : this.chapterNo;
        this.scriptId = data.ContainsKey("script_id") ? System.Convert.ToInt32(data["script_id"]) : this.scriptId;
        this.scenarioId = data.ContainsKey("scenario_id") ? System.Convert.ToInt32(data["scenario_id"]) : this.scenarioId;
        this.gstoryId = data.ContainsKey("gstory_id") ? System.Convert.ToInt32(data["gstory_id"]) : this.gstoryId;
        this.memberFreeFlag = data.ContainsKey("member_free_flag") ? System.Convert.ToInt32(data["member_free_flag"]) : this.memberFreeFlag;
        this.noSubscriptionExchangeFlag = data.ContainsKey("no_subscription_exchange_flag") ? System.Convert.ToInt32(data["no_subscription_exchange_flag"]) : this.noSubscriptionExchangeFlag;
        this.rewardFlag = data.ContainsKey("reward_flag") ? System.Convert.ToInt32(data["reward_flag"]) : this.rewardFlag;
        this.firstExchangeStoryFlag = data.ContainsKey("first_exchange_story_flag") ? System.Convert.ToInt32(data["first_exchange_story_flag"]) : this.firstExchangeStoryFlag;
        this.beginnerItemSaleFlag = data.ContainsKey("beginner_item_sale_flag") ? System.Convert.ToInt32(data["beginner_item_sale_flag"]) : this.beginnerItemSaleFlag;
        this.chapterRewardFlag = data.ContainsKey("chapter_reward_flag") ? System.Convert.ToInt32(data["chapter_reward_flag"]) : this.chapterRewardFlag;
        // Convert.ToBoolean turns any nonzero number into true. A string converts only if it is
        // "True" or "False" in any case, so "1" throws FormatException.
        this.timeSaleFlag = data.ContainsKey("time_sale_flag") ? System.Convert.ToBoolean(data["time_sale_flag"]) : this.TimeSaleFlag; 
        // Both sale times are stored as the raw strings from the response; nothing here parses or
        // compares them.
        this.timeSaleLimit = data.ContainsKey("sale_time_limit") ? (string)data["sale_time_limit"] : this.timeSaleLimit;
        this.timeSaleLimitNow = data.ContainsKey("sale_time_limit_now") ? (string)data["sale_time_limit_now"] : this.timeSaleLimitNow;
        this.saleBeforePoint = data.ContainsKey("sale_before_point") ? System.Convert.ToInt32(data["sale_before_point"]) : this.saleBeforePoint;

        // クーポン情報
        if (data.ContainsKey("story_coupon_list"))
        {
            // Only a Dictionary<string, object> is accepted here. For any other type, the as cast
            // yields null and the existing coupon list is kept unchanged.
            var coupons = data["story_coupon_list"] as Dictionary<string, object>;
            if (coupons != null)
            {
                // A fresh list replaces the previous one rather than adding to it, sized to the
                // coupon count. For example, a response with three coupons leaves exactly three
                // entries, even if an earlier Set produced five.
                this.couponInfoList = new List<CouponCheckDto>(coupons.Count);
                // The outer keys are ignored; each value becomes one CouponCheckDto, added in the
                // order the dictionary enumerates its entries.
                foreach (KeyValuePair<string, object> coupon in coupons)
                {
                    // A value that is not a dictionary gives dic as null, and that null is passed
                    // on to the CouponCheckDto constructor.
                    var dic = coupon.Value as IDictionary<string, object>;
                    this.couponInfoList.Add(new CouponCheckDto(dic));
                }
            }
        }
    }
}
