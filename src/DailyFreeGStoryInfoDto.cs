using System.Collections;
using System.Collections.Generic;
using SolteDor;
using ScriptEngine;

/// <summary>
/// ストーリー情報.
/// </summary>
public class DailyFreeGStoryInfoDto
{
    /// <summary>
    /// GストーリーのID.
    /// </summary>
    int gstoryId;

    /// <summary>
    /// タイトルのID.
    /// </summary>
    int titleId;

    /// <summary>
    /// タイトルの名前.
    /// </summary>
    string titleName;

    /// <summary>
    /// Gストーリーの名前.
    /// </summary>
    string gstoryName;

    /// <summary>
    /// キャプション.
    /// </summary>
    string caption;
    /// <summary>
    /// 再生タイプ
    /// </summary>
    PlaySetting.E_PlayMode playMode;

    /// <summary>
    /// DailyFreeGStoryInfoDtoのコンストラクタ.
    /// </summary>
    /// <param name="data">ストーリー情報.</param>
    public DailyFreeGStoryInfoDto(IDictionary<string, object> data)
    {
        // A null dictionary leaves every field at its default, with playMode as the enum's zero
        // value.
        if (data != null)
        {
            gstoryId = System.Convert.ToInt32(data["gstory_id"]);
            titleId = System.Convert.ToInt32(data["title_id"]);
            titleName = (string)data["title_name"];
            gstoryName = (string)data["gstory_name"];
            caption = (string)data["caption"];
            // Normal is the default whenever the optional play mode key is absent.
            playMode = PlaySetting.E_PlayMode.normal;
            // The key is the lowercase form of the session key's enum name, so renaming that enum
            // member changes the JSON key read here.
            string playModeKey = SessionDataKey.PLAY_MODE.ToString().ToLower();
            if (data.ContainsKey(playModeKey))
            {
                int playMode_int = System.Convert.ToInt32(data[playModeKey]);
                // Enum.ToObject accepts any integer, so an unknown server value gives an undefined
                // PlayMode instead of an error.
                playMode = (PlaySetting.E_PlayMode)System.Enum.ToObject(typeof(PlaySetting.E_PlayMode), playMode_int);
            }
        }
    }

    /// <summary>
    /// GストーリーのID.
    /// </summary>
    public int GstoryId{
        get { return gstoryId; }
    }

    /// <summary>
    /// タイトルのID.
    /// </summary>
    public int TitleId{
        get { return titleId; }
    }

    /// <summary>
    /// タイトルの名前.
    /// </summary>
    public string TitleName
    {
        get { return titleName; }
    }

    /// <summary>
    /// Gストーリーの名前.
    /// </summary>
    public string GstoryName
    {
        get { return gstoryName; }
    }

    /// <summary>
    /// キャプション.
    /// </summary>
    public string Caption
    {
        get { return caption; }
    }

    /// <summary>
    /// 再生モード
    /// </summary>
    public PlaySetting.E_PlayMode PlayMode
    {
        get { return playMode; }
    }
}
