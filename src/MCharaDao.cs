/*
 * Builds every MCharaDto from a list of raw row dictionaries and keeps them in three views: the
 * rows in input order, a lookup by chara id, and groups by title id.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
 
public class MCharaDao{
	private IList<MCharaDto> mDtoList = new List<MCharaDto>();
	private IDictionary<int, MCharaDto> mDtoDic = new Dictionary<int, MCharaDto>();
	private IDictionary<int, IList<MCharaDto>> mDtoTitleDic = new Dictionary<int, IList<MCharaDto>>();

	public MCharaDao(IList dataList){
		mDtoList = new List<MCharaDto>(dataList.Count);
		mDtoDic = new Dictionary<int, MCharaDto>();
		mDtoTitleDic = new Dictionary<int, IList<MCharaDto>>();

		foreach (IDictionary<string, object> data in dataList) {
			// The list gets its own MCharaDto instance, separate from the one placed in both
			// dictionaries, so the list holds different objects for the same row.
			mDtoList.Add(new MCharaDto(data));
			MCharaDto dto = new MCharaDto (data);
			// Indexer assignment lets a later row with a repeated chara id replace the earlier one
			// here, while the list keeps both.
			mDtoDic[dto.CharaId] = dto;

			if (!mDtoTitleDic.ContainsKey(dto.TitleId))
			{
				mDtoTitleDic.Add(dto.TitleId, new List<MCharaDto>());

			}
			mDtoTitleDic[dto.TitleId].Add(dto);
		}
	}


	public IList<MCharaDto> GetDtoList()
	{
		return mDtoList;
	}

	public IList<MCharaDto> GetDtoListTitle(int titleId)
	{
		if(mDtoTitleDic.ContainsKey(titleId))
		{
			return mDtoTitleDic[titleId];
		}
		// An unknown title gives null rather than an empty list, so callers must check.
		return null;
	}


	public MCharaDto GetDto(int charaId){
		if(mDtoDic.ContainsKey(charaId)){
			return mDtoDic[charaId];
		}
		return null;
	}
	
}
