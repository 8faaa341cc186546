/*
 * Loads memory-screen data from /api/myroom_memory_api.php once and keeps it in static fields
 * until Reset is called. Using is a coroutine: it returns at once when isDone is set; otherwise it
 * steps the web request frame by frame, parses the JSON and overwrites the counts and lists whose
 * keys are present. The list properties call init first, so they return an empty list rather than
 * null before any data arrives. MemoryStoryDto, MemoryAlbumDto and MemoryMessageDto each copy one
 * JSON object, leaving 0 or null for missing keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/** 
 * @class MyRoomMemoryDao
 * @brief マイルーム思い出アクセス静的クラス
 */
public class MyRoomMemoryDao
{
    // キャラ名
    static private string charaName;
    // キャラストーリー報酬解放数
    static private int rewardStoryReleaseCount;
    // キャラストーリー報酬総数
    static private int rewardStoryAllCount;
    // キャラストーリーイベント解放数
    static private int eventStoryReleaseCount;
    // キャラストーリーイベント総数
    static private int eventStoryAllCount;
    // アルバム解放数
    static private int albumReleaseCount;
    // アルバム総数
    static private int albumAllCount;
    // 未再生メッセージフラグ
    static private int unplayedMessageFlag;
    // ストーリー報酬リスト
    static private IList<MemoryStoryDto> rewardStoryList;
    // ストーリーイベントリスト
    static private IList<MemoryStoryDto> eventStoryList;
    // アルバムリスト
    static private IList<MemoryAlbumDto> albumList;
    // 強制メッセージリスト
    static private IList<MemoryMessageDto> messageList;
    // データ取得済みフラグ
    static public bool isDone = false;

    static public string CharaName { get { return charaName; } }
    static public int RewardStoryReleaseCount { get { return rewardStoryReleaseCount; } }
    static public int RewardStoryAllCount { get { return rewardStoryAllCount; } }
    static public int EventStoryReleaseCount { get { return eventStoryReleaseCount; } }
    static public int EventStoryAllCount { get { return eventStoryAllCount; } }
    static public int AlbumReleaseCount { get { return albumReleaseCount; } }
    static public int AlbumAllCount { get { return albumAllCount; } }
    /// <summary>
    /// init runs on every list read, so these properties return a list even before Using has
    /// succeeded. The count and name properties have no such guard and read 0 or null until then.
    /// </summary>
    static public IList<MemoryStoryDto> RewardStoryList { get { init(); return rewardStoryList; } }
    static public IList<MemoryStoryDto> EventStoryList { get { init(); return eventStoryList; } }
    static public IList<MemoryAlbumDto> AlbumList { get { init(); return albumList; } }
    static public int UnplayedMessageFlag { get { return unplayedMessageFlag; } }
    static public IList<MemoryMessageDto> MessageList { get { init(); return messageList; } }


    /*
     * 概要　リストの初期化（最初のアクセス前にしておく必要あり）
     * 引数　なし
     */
    static private void init()
    {
        // Only null lists are replaced, so lists already filled by Using are kept.
        if (rewardStoryList == null)
        {
            rewardStoryList = new List<MemoryStoryDto>();
        }
        if (eventStoryList == null)
        {
            eventStoryList = new List<MemoryStoryDto>();
        }
        if (albumList == null)
        {
            albumList = new List<MemoryAlbumDto>();
        }
        if (messageList == null)
        {
            messageList = new List<MemoryMessageDto>();
        }
    }

    /*
     * 概要　思い出データを取得
     * 引数　なし
     */
    static public IEnumerator Using()
    {
        // isDone acts as a load-once cache: after one completed load, later calls finish without a
        // request until Reset clears the flag.
        if (isDone)
        {
            yield break;
        }

        string responseData = string.Empty;
        // The callback is the only path by which the body reaches this method. If it never runs,
        // responseData stays empty.
        IEnumerator process = CommonWebRequest.Api(
                    "/api/myroom_memory_api.php",
                    null,
                    response =>
                    {
                        responseData = response;
                    });

        // The request enumerator is advanced by hand, one step per frame. Whatever it yields is
        // dropped and replaced by null, so the loop simply polls until MoveNext returns false.
        while (process.MoveNext())
        {
            yield return null;
        }

        // An empty body ends the coroutine without setting isDone. The next Using call then sends
        // the request again, and earlier data stays as it was.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        // A non-object body gives null here and the block below is skipped. isDone is still set,
        // so such a response counts as loaded.
        IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        try
        {
            if (responseDataDic != null)
            {
                if (responseDataDic.ContainsKey("chara_name") && responseDataDic["chara_name"] != null)
                    charaName = (String)responseDataDic["chara_name"];
                if (responseDataDic.ContainsKey("reward_story_release_count") && responseDataDic["reward_story_release_count"] != null)
                    rewardStoryReleaseCount = Convert.ToInt32(responseDataDic["reward_story_release_count"]);
                if (responseDataDic.ContainsKey("reward_story_all_count") && responseDataDic["reward_story_all_count"] != null)
                    rewardStoryAllCount = Convert.ToInt32(responseDataDic["reward_story_all_count"]);
                if (responseDataDic.ContainsKey("event_story_release_count") && responseDataDic["event_story_release_count"] != null)
                    eventStoryReleaseCount = Convert.ToInt32(responseDataDic["event_story_release_count"]);
                if (responseDataDic.ContainsKey("event_story_all_count") && responseDataDic["event_story_all_count"] != null)
                    eventStoryAllCount = Convert.ToInt32(responseDataDic["event_story_all_count"]);
                if (responseDataDic.ContainsKey("album_release_count") && responseDataDic["album_release_count"] != null)
                    albumReleaseCount = Convert.ToInt32(responseDataDic["album_release_count"]);
                if (responseDataDic.ContainsKey("album_all_count") && responseDataDic["album_all_count"] != null)
                    albumAllCount = Convert.ToInt32(responseDataDic["album_all_count"]);
                // Each list is replaced only when its key holds a list, and is then rebuilt from
                // scratch with capacity equal to the element count. Otherwise the previous list,
                // or the empty one from init, stays. Every element must be a string-keyed
                // dictionary, or the foreach cast throws InvalidCastException, which the catch
                // below does not handle.
                if (responseDataDic.ContainsKey("reward_story_list") && responseDataDic["reward_story_list"] != null)
                {
                    IList list = responseDataDic["reward_story_list"] as IList;
                    if (list != null)
                    {
                        rewardStoryList = new List<MemoryStoryDto>(list.Count);
                        foreach (IDictionary<string, object> dic in list)
                        {
                            rewardStoryList.Add(new MemoryStoryDto(dic));
                        }
                    }
                }
                if (responseDataDic.ContainsKey("event_story_list") && responseDataDic["event_story_list"] != null)
                {
                    IList list = responseDataDic["event_story_list"] as IList;
                    if (list != null)
                    {
                        eventStoryList = new List<MemoryStoryDto>(list.Count);
                        foreach (IDictionary<string, object> dic in list)
                        {
                            eventStoryList.Add(new MemoryStoryDto(dic));
                        }
                    }
                }
                if (responseDataDic.ContainsKey("album_list") && responseDataDic["album_list"] != null)
                {
                    IList list = responseDataDic["album_list"] as IList;
                    if (list != null)
                    {
                        albumList = new List<MemoryAlbumDto>(list.Count);
                        foreach (IDictionary<string, object> dic in list)
                        {
                            albumList.Add(new MemoryAlbumDto(dic));
                        }
                    }
                }
                if (responseDataDic.ContainsKey("unplayed_message_flag") && responseDataDic["unplayed_message_flag"] != null)
                    unplayedMessageFlag = Convert.ToInt32(responseDataDic["unplayed_message_flag"]);
                if (responseDataDic.ContainsKey("compel_message_list") && responseDataDic["compel_message_list"] != null)
                {
                    IList list = responseDataDic["compel_message_list"] as IList;
                    if (list != null)
                    {
                        messageList = new List<MemoryMessageDto>(list.Count);
                        foreach (IDictionary<string, object> dic in list)
                        {
                            messageList.Add(new MemoryMessageDto(dic));
                        }
                    }
                }
            }

            isDone = true;
        }
        catch (KeyNotFoundException e)
        {
            Debug.LogError("データ取得失敗（インターフェースが異なる）");
            Debug.LogError(e.StackTrace);
        }
        // Reached after the try block completes or after the KeyNotFoundException handler logs. A
        // load that failed that way still counts as done and is not retried until Reset; other
        // exception types leave the coroutine before this line.
        isDone = true;
    }

    /*
     * 概要　リセットを行う
     * 引数　なし
     */
    public static void Reset()
    {
        // Only the flag is cleared. The loaded values remain readable and are overwritten key by
        // key on the next Using.
        isDone = false;
    }
}

/**
 * @class MemoryStoryDto
 * @brief ストーリー情報格納クラス
 */
public class MemoryStoryDto
{
    private int gstoryId;
    private int getItemId;
    private string gachaSeriesTitle;
    private string details;
    private int newFlag;
    private int releaseFlag;
    private int sortNumber;

    /// <summary>
    /// Each key is optional. When a key is absent, the field is assigned its own current value,
    /// which in a constructor is still the default 0 or null. A key present with a null value gives
    /// 0 for the integers through Convert.ToInt32 and null for the strings.
    /// </summary>
    public MemoryStoryDto(IDictionary<string, object> data)
    {
        gstoryId = data.ContainsKey("m_gstory_id") ? Convert.ToInt32(data["m_gstory_id"]) : gstoryId;
        getItemId = data.ContainsKey("m_get_item_id") ? Convert.ToInt32(data["m_get_item_id"]) : getItemId;
        gachaSeriesTitle = data.ContainsKey("gacha_series_title") ? (String)data["gacha_series_title"] : gachaSeriesTitle;
        details = data.ContainsKey("details") ? (String)data["details"] : details;
        newFlag = data.ContainsKey("new_flag") ? Convert.ToInt32(data["new_flag"]) : newFlag;
        releaseFlag = data.ContainsKey("release_flag") ? Convert.ToInt32(data["release_flag"]) : releaseFlag;
        sortNumber = data.ContainsKey("sort_number") ? Convert.ToInt32(data["sort_number"]) : sortNumber;
    }
    public int GstoryId { get { return gstoryId; } }
    public int GetItemId { get { return getItemId; } }
    public string GachaSeriesTitle { get { return gachaSeriesTitle; } }
    public string Details { get { return details; } }
    public int NewFlag { get { return newFlag; } }
    public int ReleaseFlag { get { return releaseFlag; } }
    public int SortNumber { get { return sortNumber; } }
}


/**
 * @class MemoryAlbumDto
 * @brief アルバム情報格納クラス
 */
public class MemoryAlbumDto
{
    private int albumType;
    private string thumbnailFileName;
    private string downloadFileName;
    private string name;
    private int newFlag;
    private int releaseFlag;
    private int sortNumber;

    public MemoryAlbumDto(IDictionary<string, object> data)
    {
        albumType = data.ContainsKey("album_type") ? Convert.ToInt32(data["album_type"]) : albumType;
        thumbnailFileName = data.ContainsKey("thumbnail_file_name") ? (String)data["thumbnail_file_name"] : thumbnailFileName;
        downloadFileName = data.ContainsKey("download_file_name") ? (String)data["download_file_name"] : downloadFileName;
        name = data.ContainsKey("name") ? (String)data["name"] : name;
        newFlag = data.ContainsKey("new_flag") ? Convert.ToInt32(data["new_flag"]) : newFlag;
        releaseFlag = data.ContainsKey("release_flag") ? Convert.ToInt32(data["release_flag"]) : releaseFlag;
        sortNumber = data.ContainsKey("sort_number") ? Convert.ToInt32(data["sort_number"]) : sortNumber;
    }
    public int AlbumType { get { return albumType; } }
    /// <summary>
    /// Both file names are kept raw and mapped through MasterDao.SetPathUrl on each read.
    /// </summary>
    public string ThumbnailFileName { get { return MasterDao.SetPathUrl(thumbnailFileName, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0); } }
    public string DownloadFileName { get { return MasterDao.SetPathUrl(downloadFileName, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0); } }
    public string Name { get { return name; } }
    public int NewFlag { get { return newFlag; } }
    public int ReleaseFlag { get { return releaseFlag; } }
    public int SortNumber { get { return sortNumber; } }
}


/**
 * @class MemoryMessageDto
 * @brief 強制メッセージリスト
 */
public class MemoryMessageDto
{
    private int gstoryId;
    private string caption;
    private string startDate;
    private int unpalyedFlag;
    private int sortNumber;
    public MemoryMessageDto(IDictionary<string, object> data)
    {
        gstoryId = data.ContainsKey("m_gstory_id") ? Convert.ToInt32(data["m_gstory_id"]) : gstoryId;
        // The memory_title key feeds Caption, and unplayed_flag feeds UnplayedFlag through the
        // unpalyedFlag field.
        caption = data.ContainsKey("memory_title") ? (String)data["memory_title"] : caption;
        startDate = data.ContainsKey("start_date") ? (String)data["start_date"] : startDate;
        unpalyedFlag = data.ContainsKey("unplayed_flag") ? Convert.ToInt32(data["unplayed_flag"]) : unpalyedFlag;
        sortNumber = data.ContainsKey("sort_number") ? Convert.ToInt32(data["sort_number"]) : sortNumber;
    }
    public int GstoryId { get { return gstoryId; } }
    public string Caption { get { return caption; } }
    public string StartDate { get { return startDate; } }
    public int UnplayedFlag { get { return unpalyedFlag; } }
    public int SortNumber { get { return sortNumber; } }
}
