/*
 * Keeps three separately loaded lists: ranking rows, character-to-story links and story captions.
 * Each setter replaces its list wholesale from raw rows. Queries then scan those lists linearly.
 * Ranking queries filter by a range constant and a summary constant. Link and caption lookups
 * return the first match, or a fallback of 0 or null. No setter depends on another, but a query
 * made before its setter sees an empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ランキング表示データアクセスオブジェクト
/// </summary>
public class RankingDao
{
    /// <summary>
    /// These are matched against RankingDto.RangeType and compared with the row's "rt" value.
    /// </summary>
    public const int RANGE_WEEK  = 1;
    public const int RANGE_MONTH = 2;
    /// <summary>
    /// These are matched against RankingDto.SummaryType and compared with the row's "st" value.
    /// </summary>
    public const int SUMMARY_TITLE = 1;
    public const int SUMMARY_CHARA = 2;
    public const int SUMMARY_STORY = 3;
    /// <summary>
    /// Starting empty lets queries run before any setter and return empty results, 0 or null.
    /// </summary>
    private IList<RankingDto> mRankingList       = new List<RankingDto>();
    private IList<RankingCharaStoryDto> mCharaStory      = new List<RankingCharaStoryDto>();
    private IList<RankingStoryCaptionDto> mStoryCaption  = new List<RankingStoryCaptionDto>();

    public RankingDao()
    {

    }
    public void SetRankingList(IList dataList)
    {
        // A null dataList throws here on Count. Each call discards the previous rows rather than
        // appending.
        mRankingList = new List<RankingDto>(dataList.Count);
        foreach (IDictionary<string, object> data in dataList)
        {
            mRankingList.Add(new RankingDto(data));
        }
    }

    public void SetCahraStory(IList dataList)
    {
        mCharaStory = new List<RankingCharaStoryDto>(dataList.Count);
        foreach (IDictionary<string, object> data in dataList)
        {
            mCharaStory.Add(new RankingCharaStoryDto(data));
        }
    }

    public void SetStoryCaption(IList dataList)
    {
        mStoryCaption = new List<RankingStoryCaptionDto>(dataList.Count);
        foreach (IDictionary<string, object> data in dataList)
        {
            mStoryCaption.Add(new RankingStoryCaptionDto(data));
        }

    }

    /// <summary>
    /// ランキング表示データを取得する
    /// </summary>
    /// <param name="rangeType"></param>
    /// <param name="summaryType"></param>
    /// <returns></returns>
    public IList<RankingDto> GetDtoList(int rangeType, int summaryType)
    {
        // Returns a fresh list in source order, so callers may change it freely; e.g. RANGE_WEEK
        // with SUMMARY_CHARA keeps only rows whose "rt" is 1 and whose "st" is 2.
        IList<RankingDto> list = new List<RankingDto>();
        foreach (RankingDto dto in mRankingList)
        {
            if (dto.RangeType == rangeType && dto.SummaryType == summaryType)
            {
                list.Add(dto);
            }
        }
        return list;
    }

    public IList<RankingDto> GetDtoListTypeTitle(int rangeType)
    {
        return GetDtoList(rangeType, SUMMARY_TITLE);
    }
    public IList<RankingDto> GetDtoListTypeChara(int rangeType)
    {
        return GetDtoList(rangeType, SUMMARY_CHARA);
    }
    public IList<RankingDto> GetDtoListTypeStory(int rangeType)
    {
        return GetDtoList(rangeType, SUMMARY_STORY);
    }

    public int GetCharaStory(int charaId)
    {
        // With several entries for one character, the first in load order wins; 0 means no match.
        foreach (RankingCharaStoryDto dto in mCharaStory)
        {
            if (dto.CharaId == charaId)
            {
                return dto.StoryId;
            }
        }
        return 0;
    }

    public string GetStoryCaption(int storyId)
    {
        // Returns null when no caption row has this story id.
        foreach (RankingStoryCaptionDto dto in mStoryCaption)
        {
            if (dto.StoryId == storyId)
            {
                return dto.Caption;
            }
        }
        return null;
    }

}
