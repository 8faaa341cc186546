/*
 * Keeps every MGstoryDto in one dictionary keyed by gstory id. The dictionary lives behind a
 * lazily created shared instance and is filled by setList. Each query hides stories of
 * TYPE_CAPITALIZATION that UserDao.isGstoryPurchase reports as not bought. The list queries also
 * look up each story's genre type in MasterDao.MGenreDao.GetGenreTypeMap, skip genres that are
 * missing or of invisible type, and return the result ordered by SortNumber. The genre master must
 * therefore be loaded before the list queries are called.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class MGstoryDao{
	public const int GENRE_MAIN		= 1;
	public const int GENRE_SUB		= 2;
	private const int GENRE_INVISIBLE	= 3;

	public const int TYPE_PROLOGUE		= 1;
	public const int TYPE_MAIN			= 2;
	public const int TYPE_COMPLETE		= 3;
	public const int TYPE_CHAT			= 4;
	public const int TYPE_CAPITALIZATION= 5;
	public const int TYPE_COMIC         = 6;

	public const int ALL_FREE_STORY_TYPE_NORMAL     = 1;
	public const int ALL_FREE_STORY_TYPE_REWARD     = 2;

	/// <summary>
	/// POINT and PURCHASED_TICKET share the value 5, so they cannot be told apart once cast to an
	/// int.
	/// </summary>
	public enum StoryType { NORMAL = TYPE_MAIN, POINT = TYPE_CAPITALIZATION, PURCHASED_TICKET = TYPE_CAPITALIZATION }
	public enum PlayLimitStory { ON = 1 }
	private static MGstoryDao _Instance = null;

	private IDictionary<int, MGstoryDto> mDtoDic = new Dictionary<int, MGstoryDto>();

	public MGstoryDao(){}

	/// <summary>
	/// Created on first call. The public constructor still allows separate instances with their own
	/// empty dictionary.
	/// </summary>
	public static MGstoryDao Singleton(){
		if (_Instance == null)
		{
			_Instance = new MGstoryDao ();
		}
		return _Instance;
	}

	/// <summary>
	/// The dictionary is not cleared first. Repeated calls add entries, and a repeated gstory id
	/// replaces the earlier entry.
	/// </summary>
	public void setList(Dictionary<string, object> dataList){
		foreach (KeyValuePair<string, object >pair in dataList) {
			MGstoryDto dto = new MGstoryDto(pair.Value as Dictionary<string, object>);
			mDtoDic[dto.GstoryId] = dto;
		}
	}

	public MGstoryDto GetDto(int gstoryId){
		if (mDtoDic.ContainsKey(gstoryId)) {
			// An unbought story of type 5 gives the same null as an unknown id.
			if (mDtoDic [gstoryId].StoryType == TYPE_CAPITALIZATION && !UserDao.isGstoryPurchase (gstoryId)) {
				return null;
			}
			return mDtoDic [gstoryId];
		}
		return null;
	}

	public IList<MGstoryDto> GetDtoListTitle(int titleId){
		IDictionary<int, int> genreMap = MasterDao.MGenreDao.GetGenreTypeMap();
		IList<MGstoryDto> allList = new List<MGstoryDto>(mDtoDic.Values);
		IList<MGstoryDto> list = new List<MGstoryDto>();
		foreach (MGstoryDto dto in allList ) {
            // A genre id absent from the map is skipped the same way as one of invisible type 3.
            if(!genreMap.ContainsKey(dto.GenreId) || genreMap[dto.GenreId] == GENRE_INVISIBLE)
            {
                continue;
			}
			if (dto.StoryType == TYPE_CAPITALIZATION && !UserDao.isGstoryPurchase (dto.GstoryId)) {
				continue;
			}
			if(dto.TitleId == titleId)
			{
				list.Add(dto);
			}
		}
		return dtoListSort(list);
	}

	public IList<MGstoryDto> GetDtoListTitleChara(int titleId, int charaId)
	{
		IDictionary<int, int> genreMap = MasterDao.MGenreDao.GetGenreTypeMap();
		IList<MGstoryDto> list = new List<MGstoryDto>();
		IList<MGstoryDto> allList = new List<MGstoryDto>( mDtoDic.Values );

		if(allList != null){
			foreach (MGstoryDto dto in allList ) {
				if(dto.TitleId != titleId || dto.CharaId != charaId){
					continue;
				}
				// Unlike the other queries, only genre type 1 passes here, so sub-genre stories of
				// the character are left out.
				if(!genreMap.ContainsKey(dto.GenreId) || genreMap[dto.GenreId] != GENRE_MAIN){
					continue;
				}
				if (dto.StoryType == TYPE_CAPITALIZATION && !UserDao.isGstoryPurchase (dto.GstoryId)) {
					continue;
				}
				list.Add(dto);
			}
		}
		return dtoListSort(list);
	}
	
	public IList<MGstoryDto> GetDtoListTitleGenre(int titleId, int genreType){
		IDictionary<int, int> genreMap = MasterDao.MGenreDao.GetGenreTypeMap();
		IList<MGstoryDto> list = new List<MGstoryDto>();
		// This list has already passed the genre and purchase filters. Here it is narrowed to one
		// genre type; for example, genreType 2 keeps only sub-genre stories.
		IList<MGstoryDto> allList = GetDtoListTitle(titleId);
		if(allList != null){
			foreach (MGstoryDto dto in allList ) {
				if(!genreMap.ContainsKey(dto.GenreId) || genreMap[dto.GenreId] == GENRE_INVISIBLE){
					continue;
				}
				if (dto.StoryType == TYPE_CAPITALIZATION && !UserDao.isGstoryPurchase (dto.GstoryId)) {
					continue;
				}
				if(genreMap[dto.GenreId] == genreType){
					list.Add(dto);
				}
			}
		}
		return dtoListSort(list);
	}

    private IList<MGstoryDto> dtoListSort(IList<MGstoryDto> dtoList)
    {
        // orderby is a stable sort. Stories with equal SortNumber keep the order in which the
        // dictionary enumerated them.
        var sortList = from dto in dtoList orderby dto.SortNumber select dto;
        return sortList.ToList();
    }
}
