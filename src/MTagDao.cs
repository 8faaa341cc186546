/*
 * Holds tag rows built from dictionaries in input order and finds a tag by its ID.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// MTagDaoクラス
/// </summary>
public class MTagDao
{
    private IList<MTagDto> mDtoList = new List<MTagDto>();

    public MTagDao(IList dataList)
    {
        mDtoList = new List<MTagDto>(dataList.Count);
        foreach (IDictionary<string, object> dataDict in dataList)
        {
            mDtoList.Add(new MTagDto(dataDict));
        }
    }

    /// <summary>
    ///タグ情報の一覧を取得する
    /// </summary>
    /// <returns>タグdtoリスト</returns>
    public IList<MTagDto> GetDtoList()
    {
        return this.mDtoList;
    }

    /// <summary>
    /// タグ情報を取得する（タグIDからdto返す）
    /// </summary>
    /// <param name="tagId">対象のタグID</param>
    /// <returns>タグdto</returns>
    public MTagDto GetDto(int tagId)
    {
        // Linear scan returning the first row whose TagId matches. With duplicate IDs, later rows
        // are never found here, and null means no match.
        foreach (MTagDto dto in mDtoList)
        {
            if (dto.TagId == tagId)
                return dto;
        }
        return null;
    }
}
