using System.Collections;
using System.Collections.Generic;

/// <summary>
/// GenreDto Access Manager
/// </summary>
public class MGenreDao
{
	/// <summary>
	///  LOTO GenreId
	/// </summary>
	public const int GENRE_ID_LOTO = 9;

    // Genre Dto List
    private IList<MGenreDto> mDtoList = new List<MGenreDto>();

    //--------------------------------------
    // Constructor
    //--------------------------------------
    /// <summary>
    /// R\[g
    /// </summary>
    /// <param name="dataList">Master Data List(IList<IDictionary<string, object>>)</param>
    public MGenreDao(IList dataList)
    {
        // Each row is expected to be an IDictionary<string, object>; any other element type makes
        // the foreach cast throw.
        mDtoList = new List<MGenreDto>(dataList.Count);

        foreach (IDictionary<string, object> dataMap in dataList)
        {
            mDtoList.Add(new MGenreDto(dataMap));
        }
    }
    //--------------------------------------
    // method
    //--------------------------------------
    /// <summary>
    /// e[uf[^XgԂ
    /// </summary>
    /// <returns>e[uf[^XgԂ|</returns>
    public IList<MGenreDto> GetDtoList()
    {
        return mDtoList;
    }
    /// <summary>
    ///  GenreId  Type ̑Ή\ԂB
    /// </summary>
    /// <returns> GenreId  Type ̑Ή \ </returns>
    public IDictionary<int,int> GetGenreTypeMap()
    {
        // Dictionary.Add throws on a repeated key, so two rows with the same GenreId make this
        // method fail instead of keeping one value.
        Dictionary<int, int> dictionaryTemp = new Dictionary<int, int> ();

        foreach (MGenreDto dto in mDtoList)
        {
            
            dictionaryTemp.Add(dto.GenreId, dto.Type);
        }

        return dictionaryTemp;
    }
    /// <summary>
    ///  GenreId  Sort ̑Ή\ԂB
    /// </summary>
    /// <returns> GenreId  Sort ̑Ή \ </returns>
    public IDictionary<int, int> GetGenreSortMap()
    {
        // Same rule as GetGenreTypeMap: GenreId must be unique across rows or Add throws.
        Dictionary<int, int> dictionaryTemp = new Dictionary<int, int>();

        foreach (MGenreDto dto in mDtoList)
        {

            dictionaryTemp.Add(dto.GenreId, dto.Sort);
        }

        return dictionaryTemp;
    }
}
