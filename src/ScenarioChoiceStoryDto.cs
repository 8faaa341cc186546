/*
 * Reads one response data dictionary into read-only scenario progress values. Every key is
 * optional: a missing key leaves the field at its default, 0 for numbers and null for strings, so
 * callers must not assume the time or chapter name strings are set. Numbers go through
 * Convert.ToInt32, while strings use a direct cast.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// StoryChoiceサーバAPIのレスポンスData
/// </summary>
public class ScenarioChoiceStoryDto
{
    private int firstScenarioId; // 開始シナリオ番号
    private string nowTime; // 現在日時
    private string nextReleaseTime; // 次回開始シナリオ開放日時
    private int nextChapterId; // 次回開始シナリオ：章ID
    private string chapterName; // 章名
    private int nextScenarioId; // 次回開始シナリオ
    private int nowChapterNo; // 進行章番号
    private int allChapterNo; // 全体章数

    /// <summary>
    /// 値の取得
    /// </summary>
    /// <param name="data">サーバAPIのレスポンスData</param>
    public ScenarioChoiceStoryDto(IDictionary<string, object> data)
    {
        // Convert.ToInt32 accepts boxed longs and numeric strings, so a value of 3L gives 3, while
        // a non-numeric string throws FormatException.
        firstScenarioId = data.ContainsKey("first_scenario_id") ? Convert.ToInt32(data["first_scenario_id"]) : firstScenarioId;
        // The string cast throws if the value is a number or any other non-string, but a null
        // value is stored as null. The time is kept as the raw text the response supplied, with no
        // parsing.
        nowTime = data.ContainsKey("now_time") ? (string)data["now_time"] : nowTime;
        nextReleaseTime = data.ContainsKey("next_release_time") ? (string)data["next_release_time"] : nextReleaseTime;
        nextChapterId = data.ContainsKey("next_chapter_id") ? Convert.ToInt32(data["next_chapter_id"]) : nextChapterId;
        chapterName = data.ContainsKey("chapter_name") ? (string)data["chapter_name"] : chapterName;
        nextScenarioId = data.ContainsKey("next_scenario_id") ? Convert.ToInt32(data["next_scenario_id"]) : nextScenarioId;
        nowChapterNo = data.ContainsKey("now_chapter_no") ? Convert.ToInt32(data["now_chapter_no"]) : nowChapterNo;
        allChapterNo = data.ContainsKey("all_chapter_no") ? Convert.ToInt32(data["all_chapter_no"]) : allChapterNo;
    }

    public int FirstScenarioId
    {
        get { return firstScenarioId; }
    }

    public string NowTime
    {
        get { return nowTime; }
    }

    public string NextReleaseTime
    {
        get { return nextReleaseTime; }
    }

    public int NextChapterId
    {
        get { return nextChapterId; }
    }

    public string ChapterName
    {
        get { return chapterName; }
    }

    public int NextScenarioId
    {
        get { return nextScenarioId; }
    }

    public int NowChapterNo
    {
        get { return nowChapterNo; }
    }

    public int AllChapterNo
    {
        get { return allChapterNo; }
    }
}
