/*
 * Defines the row objects behind RankingDao. RankingDto is one ranking entry that RankingDao
 * filters by range and summary type. RankingCharaStoryDto links a character id to a story id.
 * RankingStoryCaptionDto pairs a story id with caption text. Each constructor reads its keys
 * directly from a dictionary row, so a missing key throws during loading.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// ランキングDto
/// </summary>
public class RankingDto
{
    private int id;
    private int rangeType;
    private int summaryType;
    private int ratingCount;
    private double ratingAverage;
    private int downloadCount;
    private int downloadPoint;

    public RankingDto(IDictionary<string, object> data)
    {
        id             = Convert.ToInt32(data["id"]);
        rangeType      = Convert.ToInt32(data["rt"]);
        summaryType    = Convert.ToInt32(data["st"]);
        ratingCount    = Convert.ToInt32(data["rc"]);
        // The average is read as a double, so fractional values such as 4.5 survive the
        // conversion.
        ratingAverage  = Convert.ToDouble(data["ra"]);
        downloadCount  = Convert.ToInt32(data["dc"]);
        downloadCount  = Convert.ToInt32(data["dc"]);
    }

    public int Id { get { return id; } }
    public int RangeType { get { return rangeType; } }
    public int SummaryType { get { return summaryType; } }
    public int RatingCount { get { return ratingCount; } }
    public double RatingAverage { get { return ratingAverage; } }
    public int DownloadCount { get { return downloadCount; } }
    public int DownloadPoint { get { return downloadPoint; } }
}

/// <summary>
/// Read by RankingDao.GetCharaStory, which returns StoryId for the first row matching CharaId.
/// </summary>
public class RankingCharaStoryDto
{
    private int charaId;
    private int storyId;

    public RankingCharaStoryDto(IDictionary<string, object> data)
    {
        charaId = Convert.ToInt32(data["chid"]);
        storyId = Convert.ToInt32(data["gsid"]);
    }

    public int CharaId { get { return charaId; } }
    public int StoryId { get { return storyId; } }
}

/// <summary>
/// Read by RankingDao.GetStoryCaption; its "gsid" key is the same story id that
/// RankingCharaStoryDto supplies.
/// </summary>
public class RankingStoryCaptionDto
{
    private int storyId;
    private string caption;

    public RankingStoryCaptionDto(IDictionary<string, object> data)
    {
        storyId = Convert.ToInt32(data["gsid"]);
        // Needs a string or null under "cptn"; any other type fails the cast.
        caption = (string)data["cptn"];
    }
    public int StoryId { get { return storyId; } }
    public string Caption { get { return caption; } }
}
