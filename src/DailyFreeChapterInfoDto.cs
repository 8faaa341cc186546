using System.Collections;
using System.Collections.Generic;
using SolteDor;

/// <summary>
/// チャプター情報.
/// </summary>
public class DailyFreeChapterInfoDto
{

    /// <summary>
    /// 表示設定
    /// </summary>
    int displayFlag;

    /// <summary>
    /// チャプターのID.
    /// </summary>
    int chapterId;

    /// <summary>
    /// シナリオのID.
    /// </summary>
    int scenarioId;

    /// <summary>
    /// チャプターの名前.
    /// </summary>
    string chapterName;

    /// <summary>
    /// クリア状態.
    /// </summary>
    int chapterClearType = 0;

    /// <summary>
    /// ソートの番号.
    /// </summary>
    string sortNo;

    /// <summary>
    /// 続きからプレイ.
    /// </summary>
    bool isContinueFlag;

    /// <summary>
    /// チャプター情報のコンストラクタ.
    /// </summary>
    /// <param name="data">チャプターデータ.</param>
    /// <param name="index">並びの番号.</param>
    public DailyFreeChapterInfoDto(IDictionary<string, object> data, string index)
    {
        // Every key is required; a missing one throws KeyNotFoundException and sends DailyFreeDao
        // to its error scene.
        displayFlag         = System.Convert.ToInt32(data["display_flag"]);
        chapterId           = System.Convert.ToInt32(data["chapter_id"]);
        scenarioId          = System.Convert.ToInt32(data["scenario_id"]);
        chapterClearType    = System.Convert.ToInt32(data["chapter_clear_type"]);
        chapterName         = (string)data["chapter_name"];
        // A direct cast, so is_continue_flag must arrive as a JSON boolean; a 0 or 1 number makes
        // the cast throw.
        isContinueFlag      = (bool)data["is_continue_flag"];
        // The sort number is the chapter dictionary's key and stays a string, so "10" sorts before
        // "2" if compared as text.
        sortNo              = index;
    }

    /// <summary>
    /// 表示設定
    /// </summary>
    public int DisplayFlag
    {
        get { return displayFlag; }
    }

    /// <summary>
    /// チャプターのID.
    /// </summary>
    public int ChapterId
    {
        get { return chapterId; }
    }

    /// <summary>
    /// シナリオのID.
    /// </summary>
    public int ScenarioId
    {
        get { return scenarioId; }
    }

    /// <summary>
    /// クリアの状態属性列挙.
    /// </summary>
    public int ChapterClearType
    {
        get { return chapterClearType; }
    }

    /// <summary>
    /// チャプターの名前.
    /// </summary>
    public string ChapterName
    {
        get { return chapterName; }
    }

    /// <summary>
    /// 並びの番号.
    /// </summary>
    public string SortNo
    {
        get { return sortNo; }
    }

    /// <summary>
    /// 続きからプレイするかどうか.
    /// </summary>
    public bool IsContinueFlag
    {
        get { return isContinueFlag; }
    }
}
