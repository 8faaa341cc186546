/*
 * Caches my-room state parsed from web API JSON in static fields and exposes it through read-only
 * static properties. CheckCommonUserData deserializes a response, walks its myroom_data object and
 * overwrites only the values whose keys are present, so data from several responses accumulates.
 * Lists and the entrance popup block are rebuilt whenever their key appears. The three DTO classes
 * each wrap one JSON object: a character image, a time-windowed comment or a banner. CommentList
 * keeps the comments whose HH:mm window contains the current local time and caches that result for
 * the current minute; CheckCommonUserData clears that cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

/**
 * @class MyRoomDao
 * @brief マイルームのデータを保持する静的クラス
 */
public class MyRoomDao
{
    //! マイルームステータス
    public const int MYROOM_STATUS_PLAYING = 0;	    // マイルーム利用中
    /// <summary>
    /// CheckCommonUserData copies myroom_status into myRoomStatus as a raw integer without
    /// comparing it with these constants, so values outside 0 to 5 pass through unchanged.
    /// </summary>
    public const int MYROOM_STATUS_MEMBER = 1;	    // マイルーム利用中（課金ユーザー）
    public const int MYROOM_STATUS_NO_MEMBER = 2;	// マイルーム利用中（無課金ユーザー）
    public const int MYROOM_STATUS_TRIAL_END = 3;	// マイルーム終了（お試し）
    public const int MYROOM_STATUS_WITIN_A_MONTH = 4;	// マイルーム終了（課金ユーザー）
    public const int MYROOM_STATUS_OVER_A_MONTH = 5;	// マイルーム終了（無課金ユーザー）

    //! マイルーム入室時ポップアップのpopupStatus
    public const int MYROOM_POPUP_TRIAL_END = 1;    // お試し終了報告
    /// <summary>
    /// entrancePopupStatus is reset to 0 whenever an entrance_popup block arrives. So 0, which
    /// matches none of these constants, means that block held no popup_status.
    /// </summary>
    public const int MYROOM_POPUP_DATA_ERASE = 2;   // データ消去報告
    public const int MYROOM_POPUP_RE_ENROLLMENT = 3;// 購入終了報告
    public const int MYROOM_POPUP_TRIAL_FIRST = 4;  // 初回入室

    //! タイトルID
    static private int titleId;
    //! キャラID
    static private int charaId;
    //! 着替え衣装ID
    static private int dressId;
    //! キャラレベル
    static private int level;
    //! キャラレベル最大値
    static private int levelMax;
    //! 今日のスコア
    static private int scoreNow;
    //! 最大スコア
    static private int scoreMax;
    //! 制限時間
    static private string limitTime;
    //! スコアブレイク
    static private int untilBreak;
    //! スコアブレイク最大値
    static private int untilBreakMax;
    //! 背景画像
    static private string bgFileName;
    //! BGM
    static private string bgm;
    //! マイルーム名
    static private string roomName;
    //！ お知らせ表示フラグ
    static private int        noticeFlag;
    //! リリースカテゴリのリスト
    static private IList<string> releaseCategoryList;
    //! リリースシナリオのID
    static private int releaseGstoryId;
    //! キャラ一覧へのNEWアイコン
    static private int memoryNewFlag;
    //! 衣装一覧へのNEWアイコン
    static private int closetNewFlag;
    //! マイルーム初回訪問フラグ
    static private int firstFlag;
    //! キャラに対応したストーリーのID
    static private int gstoryId;
    //! キャラ画像リスト
    static private IList<CharaImageListDto> charaImageList;
    //! コメントリスト
    static private IList<CommentListDto> commentList;
    //! バナーリスト
    static private IList<BannerListDto> bannerList;
    //! マイルームステータス
    static private int myRoomStatus;
    //! マイルーム入室時ポップアップが表示された日付
    static private string entrancePopupDate;
    //! マイルーム入室時ポップアップのステータス
    static private int entrancePopupStatus;
    //! 終了したマイルーム名
    static private string entrancePopupTrialName;
    //! ストーリーへのNEWアイコン
    static private int storyNewFlag;
    //! 強制メッセージフラグ
    static private bool compelMessageFlag;
    //! 強制メッセージID
    static private int compelMessageId;
    //! 強制メッセージタイトル
    static private string compelMessagePopupTitle;
    //! 強制メッセージ本文
    static private string compelMessagePopupSentence;
    //! 強制メッセージの回想フラグ
    static private int compelMessageMemoryFlag;
    //! 無料ガシャ実施フラグ
    static private bool freeGachaFlag;
    //! 無料ガシャ開始日時
    static private string freeGachaStartDate;
    //! 週1回のガシャプレイ済みフラグ
    static private int gachaPlayedFlag;
    //! 周囲のメッセージ状態
    static private int othersCompelMessageFlag;
    //! リワードガチャ残り回数
    static private int rewardRemainingCount;
    //! お知らせ表示フラグ
    static private int myroomNoticeFlag;
    //! お試しID
    static private int myroomTrialId;
    //! 現在表示すべきコメント
    static private IList<CommentListDto> nowCommentList; 

    //! コメントチェック時間
    static private string checkTime;

    //getter
    static public int TitleId { get { return titleId; } }
    /// <summary>
    /// Every property here returns a static field last written by CheckCommonUserData. A field
    /// whose key has never arrived keeps its default of 0, false or null.
    /// </summary>
    static public int CharaId { get { return charaId; } }
    static public int DressId { get { return dressId; } }
    static public int Level { get { return level; } }
    static public int LevelMax { get { return levelMax; } }
    static public int ScoreNow { get { return scoreNow; } }
    static public int ScoreMax { get { return scoreMax; } }
    static public string LimitTime { get { return limitTime; } }
    static public int UntilBreak { get { return untilBreak; } }
    static public int UntilBreakMax { get { return untilBreakMax; } }
    /// <summary>
    /// The stored name stays as received. Each read passes it through MasterDao.SetPathUrl with no
    /// key, no sub key and zero arguments, so the path is rebuilt on every access rather than
    /// stored.
    /// </summary>
    static public string BgFileName { get { return MasterDao.SetPathUrl(bgFileName, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0); } }
    static public string Bgm { get { return bgm; } }
    static public string RoomName { get { return roomName; } }
    /// <summary>
    /// NoticeFlag comes from chara_info.notice_flag, whereas MyRoomNoticeFlag comes from
    /// entrance_popup.notice_flag. The two are stored separately and reset under different rules.
    /// </summary>
    static public int NoticeFlag { get { return noticeFlag; } }
    /// <summary>
    /// Replaced by a new list each time release_category_list is present in chara_info. A null or
    /// non-list value there leaves it empty rather than keeping the old entries.
    /// </summary>
    static public IList<string> ReleaseCategoryList { get { return releaseCategoryList; } }
    static public int ReleaseGstoryId { get { return releaseGstoryId; } }
    static public int MemoryNewFlag { get { return memoryNewFlag; } }
    static public int ClosetNewFlag { get { return closetNewFlag; } }
    static public int FirstFlag { get { return firstFlag; } }
    /// <summary>
    /// Filled from chara_info.first_gstory_id, not from a key named gstory_id.
    /// </summary>
    static public int GstoryId { get { return gstoryId; } }
    static public IList<CharaImageListDto> CharaImageList { get { return charaImageList; } }
    /// <summary>
    /// Filters commentList down to the entries whose display window contains the current local time
    /// and caches the filtered list for the current minute. Times are compared as zero-padded HH:mm
    /// strings, so string order matches clock order.
    /// </summary>
    static public IList<CommentListDto> CommentList
    {
        get
        {
            // キャッシュにある情報で計算を行う
            DateTime now = DateTime.Now;
            // D2 padding keeps hours and minutes two digits wide: 9:05 becomes "09:05". That fixed
            // width is what lets the string comparisons below follow time order.
            string nowTime = String.Format("{0:D2}:{1:D2}", now.Hour, now.Minute);
            // checkTime starts as null and is set to String.Empty by every update. Neither equals
            // a formatted time, so the first read after either case always recomputes. Within the
            // same minute the previous list instance is returned as is.
            if (nowTime == checkTime)
            {
                // 同じ分のうちはキャッシュを返す
                return nowCommentList;
            }

            // 以下、キャッシュを使用しての計算
            nowCommentList = new List<CommentListDto>();
            // A fresh list is built on each recomputation, so a caller still holding the previous
            // minute's list keeps its old contents.
            checkTime = nowTime;
            foreach (CommentListDto dto in commentList)
            {
                // Only the first five characters are used, so StartTime and EndTime must be at
                // least that long and begin with HH:mm. Any seconds part is ignored: "09:30:59"
                // compares as "09:30".
                string startTime = dto.StartTime.Substring(0, 5);
                string endTime = dto.EndTime.Substring(0, 5);
                // Same-day window with both ends inclusive. With start 09:00 and end 17:00, a
                // comment shows from 09:00 through 17:00 and is dropped at 17:01.
                if (startTime.CompareTo(endTime) < 0)
                {
                    if ((startTime.CompareTo(nowTime) <= 0) && (endTime.CompareTo(nowTime) >= 0))
                    {
                        nowCommentList.Add(dto);
                    }
                }
                else if (startTime.CompareTo(endTime) > 0)
                {
                    // Window that wraps past midnight, such as start 22:00 and end 02:00. At 23:30
                    // the comment passes because 22:00 < 23:30, and at 01:00 it passes because
                    // 02:00 > 01:00; at 12:00 it fails both tests. Here both ends are exclusive,
                    // so exactly 22:00 or 02:00 is left out.
                    if ((endTime.CompareTo(nowTime) > 0) || (startTime.CompareTo(nowTime) < 0))
                    {
                        nowCommentList.Add(dto);
                    }
                }
                else
                {
                    // Equal start and end times put no limit on the comment, so it is shown at
                    // every minute of the day.
                    nowCommentList.Add(dto);
                }
            }
            return nowCommentList;
        }
    }

    static public IList<BannerListDto> BannerList { get { return bannerList; } }
    static public int MyRoomStatus { get { return myRoomStatus; } }
    static public string EntrancePopupDate { get { return entrancePopupDate; } }
    static public int EntrancePopupStatus { get { return entrancePopupStatus; } }
    static public string EntrancePopupTrialName { get { return entrancePopupTrialName; } }
    static public int StoryNewFlag { get { return storyNewFlag; } }
    static public bool CompelMessageFlag { get { return compelMessageFlag; } }
    static public int CompelMessageId { get { return compelMessageId; } }
    static public string CompelMessagePopupTitle { get { return compelMessagePopupTitle; } }
    static public string CompelMessagePopupSentence { get { return compelMessagePopupSentence; } }
    static public int CompelMessageMemoryFlag { get { return compelMessageMemoryFlag; } }
    static public bool FreeGachaFlag { get { return freeGachaFlag; } }
    static public string FreeGachaStartDate { get { return freeGachaStartDate; } }
    static public int GachaPlayedFlag { get { return gachaPlayedFlag; } }
    static public int RewardRemainingCount { get { return rewardRemainingCount; } }
    static public int OthersCompelMessageFlag { get { return othersCompelMessageFlag; } }
    static public int MyRoomNoticeFlag { get { return myroomNoticeFlag; } }
    static public int MyRoomTrialId { get { return myroomTrialId; } }

    /*
     * 概要　WEBAPIの応答LIST取得
     * 引数　apiResponseData
     */
    static public void CheckCommonUserData(String apiResponseData)
    {
        //次回アクセス時に必ず再計算を行うためにダミーの文字をセットする
        checkTime = String.Empty;

        // If the result is not a Dictionary the as-cast gives null and nothing below runs. The
        // cache reset above has still happened, so the next CommentList read recomputes.
        Dictionary<string, object> dic = SolteDor.MiniJson.Deserialize(apiResponseData) as Dictionary<string, object>;

        // 初期化はここではしない。通信されていないAPIを使用した無理やりな初期化をされても意味がわからないものになる。
        if (dic != null && dic.ContainsKey("myroom_data"))
        {
            // myroom_data部取得
            IDictionary<string, object> myroom_data = dic["myroom_data"] as Dictionary<string, object>;
            // A missing or non-object myroom_data leaves every field as it was, so such a response
            // keeps the earlier state in place.
            if (myroom_data == null)
            {
                // ない場合は更新しない
                return;
            }

            // chara_info部取得
            if (myroom_data.ContainsKey("chara_info") && myroom_data["chara_info"] != null)
            {
                // Each key below is copied only when present and non-null, so a partial chara_info
                // updates just those values and keeps the rest from earlier responses. Integers go
                // through Convert.ToInt32 and strings through a direct cast, so a value of another
                // type throws instead of being skipped.
                IDictionary<string, object> chara_info = myroom_data["chara_info"] as Dictionary<string, object>;

                if (chara_info.ContainsKey("m_title_id") && chara_info["m_title_id"] != null)
                    titleId = Convert.ToInt32(chara_info["m_title_id"]);
                if (chara_info.ContainsKey("m_chara_id") && chara_info["m_chara_id"] != null)
                    charaId = Convert.ToInt32(chara_info["m_chara_id"]);
                if (chara_info.ContainsKey("m_myroom_chara_dress_id") && chara_info["m_myroom_chara_dress_id"] != null)
                    dressId = Convert.ToInt32(chara_info["m_myroom_chara_dress_id"]);
                if (chara_info.ContainsKey("level") && chara_info["level"] != null)
                    level = Convert.ToInt32(chara_info["level"]);
                if (chara_info.ContainsKey("level_max") && chara_info["level_max"] != null)
                    levelMax = Convert.ToInt32(chara_info["level_max"]);
                if (chara_info.ContainsKey("score_now") && chara_info["score_now"] != null)
                    scoreNow = Convert.ToInt32(chara_info["score_now"]);
                if (chara_info.ContainsKey("score_max") && chara_info["score_max"] != null)
                    scoreMax = Convert.ToInt32(chara_info["score_max"]);
                if (chara_info.ContainsKey("limit_time") && chara_info["limit_time"] != null)
                    limitTime = (String)chara_info["limit_time"];
                if (chara_info.ContainsKey("until_the_break") && chara_info["until_the_break"] != null)
                    untilBreak = Convert.ToInt32(chara_info["until_the_break"]);
                if (chara_info.ContainsKey("until_the_break_max") && chara_info["until_the_break_max"] != null)
                    untilBreakMax = Convert.ToInt32(chara_info["until_the_break_max"]);
                if (chara_info.ContainsKey("bg_file_name") && chara_info["bg_file_name"] != null)
                    bgFileName = (String)chara_info["bg_file_name"];
                if (chara_info.ContainsKey("bgm") && chara_info["bgm"] != null)
                    bgm = (String)chara_info["bgm"];
                if (chara_info.ContainsKey("room_name") && chara_info["room_name"] != null)
                    roomName = (String)chara_info["room_name"];
                if (chara_info.ContainsKey("notice_flag") && chara_info["notice_flag"] != null)
                    noticeFlag = Convert.ToInt32(chara_info["notice_flag"]);
                // Unlike the scalar keys, the mere presence of release_category_list replaces the
                // list. A null or non-list value leaves an empty list, while an absent key keeps
                // the previous one. Every element must be a string or the foreach cast throws.
                if (chara_info.ContainsKey("release_category_list"))
                {
                    releaseCategoryList = new List<string>();
                    if (chara_info["release_category_list"] != null)
                    {
                        // リリースリストは常に再取得とする
                        IList releaseList = chara_info["release_category_list"] as IList;
                        if (releaseList != null)
                        {
                            foreach (string releaseCategory in releaseList)
                            {
                                releaseCategoryList.Add(releaseCategory);
                            }
                        }
                    }
                }
                if (chara_info.ContainsKey("release_gstory_id") && chara_info["release_gstory_id"] != null)
                    releaseGstoryId = Convert.ToInt32(chara_info["release_gstory_id"]);
                if (chara_info.ContainsKey("memory_new_flag") && chara_info["memory_new_flag"] != null)
                    memoryNewFlag = Convert.ToInt32(chara_info["memory_new_flag"]);
                if (chara_info.ContainsKey("closet_new_flag") && chara_info["closet_new_flag"] != null)
                    closetNewFlag = Convert.ToInt32(chara_info["closet_new_flag"]);
                if (chara_info.ContainsKey("first_flag") && chara_info["first_flag"] != null)
                    firstFlag = Convert.ToInt32(chara_info["first_flag"]);
                if (chara_info.ContainsKey("first_gstory_id") && chara_info["first_gstory_id"] != null)
                    gstoryId = Convert.ToInt32(chara_info["first_gstory_id"]);
                if (chara_info.ContainsKey("story_new_flag") && chara_info["story_new_flag"] != null)
                    storyNewFlag = Convert.ToInt32(chara_info["story_new_flag"]);
                // Convert.ToBoolean turns a nonzero number into true and accepts bools and the
                // strings "True" or "False". Any other string throws FormatException.
                if (chara_info.ContainsKey("compel_message_flag") && chara_info["compel_message_flag"] != null)
                    compelMessageFlag = Convert.ToBoolean(chara_info["compel_message_flag"]);
                if (chara_info.ContainsKey("compel_message_id") && chara_info["compel_message_id"] != null)
                    compelMessageId = Convert.ToInt32(chara_info["compel_message_id"]);
                if (chara_info.ContainsKey("compel_message_popup_title") && chara_info["compel_message_popup_title"] != null)
                    compelMessagePopupTitle = (String)chara_info["compel_message_popup_title"];
                if (chara_info.ContainsKey("compel_message_popup_sentence") && chara_info["compel_message_popup_sentence"] != null)
                    compelMessagePopupSentence = (String)chara_info["compel_message_popup_sentence"];
                if (chara_info.ContainsKey("compel_message_memory_flag") && chara_info["compel_message_memory_flag"] != null)
                    compelMessageMemoryFlag = Convert.ToInt32(chara_info["compel_message_memory_flag"]);
                if (chara_info.ContainsKey("reward_remaining_count") && chara_info["reward_remaining_count"] != null)
                    rewardRemainingCount = Convert.ToInt32(chara_info["reward_remaining_count"]);
            }

            // chara_image_list部取得（キャラ画像リスト）
            if (myroom_data.ContainsKey("chara_image_list") && myroom_data["chara_image_list"] != null)
            {
                // キャラ画像リストは常に再取得とする
                IList charaImgList = myroom_data["chara_image_list"] as IList;
                // The image, comment and banner lists are each rebuilt from scratch when their key
                // is present, so old entries do not survive a response that carries the list. A
                // response without the key keeps the old list. Each element must be a string-keyed
                // dictionary for the foreach cast to succeed.
                charaImageList = new List<CharaImageListDto>(charaImgList.Count);
                if (charaImgList != null)
                {
                    foreach (IDictionary<string, object> imgData in charaImgList)
                    {
                        charaImageList.Add(new CharaImageListDto(imgData));
                    }
                }
            }

            // comment_list部取得（コメントリスト）
            if (myroom_data.ContainsKey("comment_list") && myroom_data["comment_list"] != null)
            {
                // コメントリストは常に再取得とする
                IList commentListForApi = myroom_data["comment_list"] as IList;
                // Rebuilding commentList does not by itself refresh nowCommentList. The empty
                // checkTime set at the start of this method is what forces CommentList to filter
                // again on the next read.
                commentList = new List<CommentListDto>(commentListForApi.Count);
                if (commentListForApi != null)
                {
                    foreach (IDictionary<string, object> commentData in commentListForApi)
                    {
                        commentList.Add(new CommentListDto(commentData));
                    }
                }
            }

            // banner_list部取得（バナー情報リスト）
            if (myroom_data.ContainsKey("banner_list") && myroom_data["banner_list"] != null)
            {
                // バナー情報リストは常に再取得とする
                IList bannerListFromAPI = myroom_data["banner_list"] as IList;
                bannerList = new List<BannerListDto>(bannerListFromAPI.Count);
                if (bannerListFromAPI != null)
                {
                    foreach (IDictionary<string, object> bannerData in bannerListFromAPI)
                    {
                        bannerList.Add(new BannerListDto(bannerData));
                    }
                }
            }

            // myroom_status部取得
            if (myroom_data.ContainsKey("myroom_status") && myroom_data["myroom_status"] != null)
            {
                myRoomStatus = Convert.ToInt32(myroom_data["myroom_status"]);
            }

            // entrance_popup部取得
            if (myroom_data.ContainsKey("entrance_popup") && myroom_data["entrance_popup"] != null)
            {
                //初期化
                entrancePopupDate = String.Empty;
                entrancePopupStatus = 0;
                entrancePopupTrialName = String.Empty;
                myroomNoticeFlag = 0;
                myroomTrialId = 0;

                // The five popup values were cleared just above, so any subkey missing from this
                // block ends up empty or 0 instead of keeping an older value, unlike the
                // chara_info fields. A block that is not an object leaves all five cleared.
                Dictionary<string, object> entrance_popup = myroom_data["entrance_popup"] as Dictionary<string, object>;
                if (entrance_popup != null)
                {
                    if (entrance_popup.ContainsKey("date") && entrance_popup["date"] != null)
                        entrancePopupDate = (String)entrance_popup["date"];
                    if (entrance_popup.ContainsKey("popup_status") && entrance_popup["popup_status"] != null)
                        entrancePopupStatus = Convert.ToInt32(entrance_popup["popup_status"]);
                    if (entrance_popup.ContainsKey("trial_name") && entrance_popup["trial_name"] != null)
                        entrancePopupTrialName = (String)entrance_popup["trial_name"];
                    if (entrance_popup.ContainsKey("notice_flag") && entrance_popup["notice_flag"] != null)
                        myroomNoticeFlag = Convert.ToInt32(entrance_popup["notice_flag"]);
                    if (entrance_popup.ContainsKey("trial_id") && entrance_popup["trial_id"] != null)
                        myroomTrialId = Convert.ToInt32(entrance_popup["trial_id"]);
                }
            }

            // free_gacha_flag部取得
            if (myroom_data.ContainsKey("free_gacha_flag") && myroom_data["free_gacha_flag"] != null)
            {
                // The free gacha, gacha played and others' message keys sit directly under
                // myroom_data rather than under chara_info. They follow the same rule: an absent
                // key keeps the previous value.
                freeGachaFlag = Convert.ToBoolean(myroom_data["free_gacha_flag"]);
            }

            // free_gacha_start_date部取得
            if (myroom_data.ContainsKey("free_gacha_start_date") && myroom_data["free_gacha_start_date"] != null)
            {
                freeGachaStartDate = (String)myroom_data["free_gacha_start_date"];
            }

            // gacha_played_flag部取得
            if (myroom_data.ContainsKey("gacha_played_flag") && myroom_data["gacha_played_flag"] != null)
            {
                gachaPlayedFlag = Convert.ToInt32(myroom_data["gacha_played_flag"]);
            }

            // others_compel_message_flag部取得
            if (myroom_data.ContainsKey("others_compel_message_flag") && myroom_data["others_compel_message_flag"] != null)
            {
                othersCompelMessageFlag = Convert.ToInt32(myroom_data["others_compel_message_flag"]);
            }
        }
    }

}

/**
 * @class CharaImageListDto
 * @brief キャラ画像情報格納クラス
 */
public class CharaImageListDto
{
    //! 顔状態種別
    private int faceType;
    //! イメージURL
    private string img;

    /// <summary>
    /// Reads face_type and img by indexer, so a missing key throws KeyNotFoundException out of
    /// CheckCommonUserData, which does not catch it. A null face_type converts to 0.
    /// </summary>
    public CharaImageListDto(IDictionary<string, object> data)
    {
        faceType = Convert.ToInt32(data["face_type"]);
        img = (string)data["img"];
    }
    public int FaceType { get { return faceType; } }
    /// <summary>
    /// As with BgFileName, the raw value is kept and mapped through MasterDao.SetPathUrl on every
    /// read.
    /// </summary>
    public string Img { get { return MasterDao.SetPathUrl(img, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0); } }
}

/**
 * @class CommentListDto
 * @brief コメント情報格納クラス
 */
public class CommentListDto
{
    //! コメントID
    private int commentId;
    //! 顔状態種別
    private int faceType;
    //! コメント
    private string comment;
    //! ボイスファイル
    private string voiceFile;
    //! 表示開始時間
    private string startTime;
    //! 表示終了時間
    private string endTime;

    /// <summary>
    /// All six keys are required. StartTime and EndTime keep their full text here and are trimmed
    /// to HH:mm only when CommentList filters.
    /// </summary>
    public CommentListDto(IDictionary<string, object> data)
    {
        commentId = Convert.ToInt32(data["comment_id"]);
        faceType = Convert.ToInt32(data["face_type"]);
        comment = (string)data["comment"];
        voiceFile = (string)data["voice_file"];
        startTime = (string)data["start_time"];
        endTime = (string)data["end_time"];
    }
    public int CommentId { get { return commentId; } }
    public int FaceType { get { return faceType; } }
    public string Comment { get { return comment; } }
    public string VoiceFile { get { return voiceFile; } }
    public string StartTime { get { return startTime; } }
    public string EndTime { get { return endTime; } }
}

/**
 * @class BannerListDto
 * @brief バナー情報格納クラス
 */
public class BannerListDto
{
    //! バナーID
    private int bannerId;
    //! バナーイメージURL
    private string imgUrl;
    //! バナー種別
    private int type;
    //! 付加データ
    private string data;

    /// <summary>
    /// All four keys are required and read by indexer, as in the other DTOs of this file. img is
    /// stored raw and converted on each ImgUrl read.
    /// </summary>
    public BannerListDto(IDictionary<string, object> data)
    {
        bannerId = Convert.ToInt32(data["banner_id"]);
        imgUrl = (string)data["img"];
        type = Convert.ToInt32(data["type"]);
        // this.data is needed because the constructor parameter is also named data and would
        // otherwise hide the field.
        this.data = (string)data["data"];
    }

    public string ImgUrl { get { return MasterDao.SetPathUrl(imgUrl, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0); } }
    public int BannerId { get { return bannerId; } }
    public int Type { get { return type; } }
    public string Data { get { return data; } }
}
