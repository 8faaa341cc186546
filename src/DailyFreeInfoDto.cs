using System.Collections;
using System.Collections.Generic;
using SolteDor;

/// <summary>
/// Fields use indexers without ContainsKey, so every key must be present or the constructor throws
/// KeyNotFoundException.
/// </summary>
public class DailyFreeInfoDto
{
    /// <summary>
    /// キャラ画像.
    /// </summary>
    string charaImg;

    /// <summary>
    /// キャラの説明.
    /// </summary>
    string charaDetail;

    /// <summary>
    /// キャラコメント.
    /// </summary>
    string charaComment;

    /// <summary>
    /// 無料配布キャラを変更する次の時間.
    /// </summary>
    string nextReleaseTime;

    /// <summary>
    /// 現在の時間.
    /// </summary>
    string nowTime;

    /// <summary>
    /// メインストーリーのパートの次のGストーリーをもとめる
    /// </summary>
    int mainPartGstoryId;

    /// <summary>
    /// 無料配布キャラID
    /// </summary>
    int dailyFreeCharaId;

    /// <summary>
    /// キャラID
    /// </summary>
    int charaId;


    /// <summary>
    /// 無料配布キャラの情報.
    /// </summary>
    /// <param name="data">キャラ情報.</param>
    public DailyFreeInfoDto(IDictionary<string, object> data)
    {
        // A null dictionary gives an object with null strings and zero IDs instead of an
        // exception.
        if (data != null)
        {
            charaImg                = (string)data["chara_image"];
            charaDetail             = (string)data["chara_detail"];
            charaComment            = (string)data["chara_comment"];
            // Both times are kept as the server's raw strings; nothing here parses them.
            nextReleaseTime         = (string)data["next_release_time"];
            nowTime                 = (string)data["now_time"];
            mainPartGstoryId        = System.Convert.ToInt32(data["main_part_gstory_id"]);
            dailyFreeCharaId        = System.Convert.ToInt32(data["m_daily_free_chara_id"]);
            charaId                 = System.Convert.ToInt32(data["m_chara_id"]);
        }
    }

    /// <summary>
    /// キャラ画像
    /// </summary>
    public string CharaImg
    {
        // Returns a full path built from the stored file name, not the raw chara_image value.
        get { return MasterDao.SetPathUrl(charaImg, MasterDao.KEY.m_daily_free_chara, MasterDao.SUB_KEY.image_file_name, 0, 0, 0); }
    }

    /// <summary>
    /// キャラの設定
    /// </summary>
    public string CharaDetail
    {
        get { return charaDetail; }
    }

    /// <summary>
    /// キャラコメント
    /// </summary>
    public string CharaComment
    {
        get { return charaComment; }
    }

    /// <summary>
    /// 無料配布キャラを変更する次の時間.
    /// </summary>
    public string NextReleaseTime{
        get { return nextReleaseTime; }
    }

    /// <summary>
    /// 現在の時間.
    /// </summary>
    public string NowTime
    {
        get { return nowTime; }
    }

    /// <summary>
    /// メインストーリーのパートの次のGストーリーをもとめる
    /// </summary>
    public int MainPartGstoryId{
        get { return mainPartGstoryId;}
    }

    /// <summary>
    /// 無料配布キャラID
    /// </summary>
    public int DailyFreeCharaId{
        get { return dailyFreeCharaId; }
    }

    /// <summary>
    /// キャラID
    /// </summary>
    public int CharaId{
        get { return charaId; }
    }
}
