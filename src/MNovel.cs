/*
 * Builds novel rows from dictionaries and answers whether a given scenario playback ID belongs to
 * a novel. MNovelDto reads three optional integer keys, and isNovel scans the rows that MNovelDao
 * built.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// MNovelDaoクラス
/// </summary>
public class MNovelDao
{
    private IList<MNovelDto> mDtoList = new List<MNovelDto>();

    public MNovelDao(IList dataList)
    {
        // dataList must not be null, because its Count is read directly.
        mDtoList = new List<MNovelDto>(dataList.Count);
        foreach (IDictionary<string, object> dataDict in dataList)
        {
            mDtoList.Add(new MNovelDto(dataDict));
        }
    }

    public IList<MNovelDto> GetDtoList()
    {
        return this.mDtoList;
    }

    /// <summary>
    /// Returns true as soon as any row's NovelGstoryId equals the argument; an empty list gives
    /// false.
    /// </summary>
    public bool isNovel(int gstoryId)
    {
        foreach (MNovelDto mNovelDto in this.mDtoList)
        {
            if (mNovelDto.NovelGstoryId == gstoryId)
            {
                return true;
            }
        }
        return false;
    }
}


/// <summary>
/// MNovelDto
/// </summary>
public class MNovelDto
{
    private int novelId; // ノベルID
    private int novelGstoryId; // シナリオ再生ID（ノベル）
    private int scriptGstoryId; // シナリオ再生ID（シナリオ）

    public MNovelDto(IDictionary<string, object> data)
    {
        // A missing key keeps the field default of 0. A present value goes through
        // Convert.ToInt32, so a boxed long or a numeric string such as "12" is accepted.
        novelId = data.ContainsKey("nid") ? Convert.ToInt32(data["nid"]) : novelId;
        novelGstoryId = data.ContainsKey("ngsid") ? Convert.ToInt32(data["ngsid"]) : novelGstoryId;
        scriptGstoryId = data.ContainsKey("sgsid") ? Convert.ToInt32(data["sgsid"]) : scriptGstoryId;
    }

    public int NovelId
    {
        get { return novelId; }
    }
    public int NovelGstoryId
    {
        get { return novelGstoryId; }
    }
    public int ScriptGstoryId
    {
        get { return scriptGstoryId; }
    }
}
