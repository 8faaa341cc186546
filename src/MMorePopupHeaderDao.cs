/*
 * Holds popup header rows built from a list of key/value dictionaries and looks them up by popup
 * ID. The constructor fills the list. SetDtoList then merges extra rows, adding only those whose
 * popup ID is not yet present.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// MMorePopupHeaderDaoクラス
/// </summary>
public class MMorePopupHeaderDao
{
    private IList<MMorePopupHeaderDto> mDtoList = new List<MMorePopupHeaderDto>();

    public MMorePopupHeaderDao(IList dataList)
    {
        // A null or empty input keeps the field's initial empty list, so later lookups still work
        // instead of failing on null.
        if (dataList == null || dataList.Count == 0)
        {
            return;
        }

        mDtoList = new List<MMorePopupHeaderDto>(dataList.Count);
        // Each element must be an IDictionary<string, object>; any other element type makes the
        // foreach cast throw.
        foreach (IDictionary<string, object> dataDict in dataList)
        {
            mDtoList.Add(new MMorePopupHeaderDto(dataDict));
        }
    }

    /// <summary>
    /// ポップアップIDからポップアップヘッダー設定を取得
    /// </summary>
    /// <param name="popupId">ポップアップID</param>
    /// <returns>ポップアップヘッダー設定</returns>
    public MMorePopupHeaderDto GetDtoListLayout(int popupId)
    {
        // Linear scan that returns the first row with a matching ID, or null when none matches.
        foreach (MMorePopupHeaderDto dto in mDtoList)
        {
            if (dto.PopupId == popupId)
            {
                return dto;
            }
        }
        return null;
    }

    /// <summary>
    /// mDtoListに値をセットする
    /// </summary>
    /// <param name="setDtoList"></param>
    public void SetDtoList(IList<MMorePopupHeaderDto> setDtoList)
    {
        if (setDtoList != null)
        {
            foreach (MMorePopupHeaderDto dto in setDtoList)
            {
                //　データが存在しない場合
                if (GetDtoListLayout(dto.PopupId) == null)
                {
                    mDtoList.Add(dto);
                }
            }
        }
    }

    public IList<MMorePopupHeaderDto> GetDtoList()
    {
        // Returns the internal list itself, so caller changes affect later lookups.
        return mDtoList;
    }
}
