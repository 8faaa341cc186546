using System.Collections;
using System.Collections.Generic;
using System;

public class MGstoryDto{
    private int gstoryId;
    private int genreId;
    private int storyType;
    private int titleId;
    private int charaId;
    /// <summary>
    /// Strings start empty, so an absent key gives "". A key that is present with a null value
    /// still casts to null.
    /// </summary>
    private string imgUrl = string.Empty;
    private string name = string.Empty;
    private string detail = string.Empty;
    private int dlgroupId;
    private int exchangePoint;
    private int saleBeforeExchangePoint;
    private int freeChapterId;
    private int ratingCount;
    private double ratingAverage;
    private bool newStoryFlag;
    private int allStoryFreeFlag;
    private int playLimitStoryFlag;
    private int noSubscriptionExchangeFlag;
    private int sortNumber;
    private int baseExchangePoint;
    private int number;

    public MGstoryDto(IDictionary<string, object> data){
		// The false branch reads the field itself, which at this point still holds its initializer
		// value.
		gstoryId = data.ContainsKey("gsid")? Convert.ToInt32( data["gsid"]) : gstoryId;
		// MGstoryDao looks this id up in the genre type map to decide visibility.
		genreId = data.ContainsKey("geid")? Convert.ToInt32( data["geid"]) : genreId;
        // Values match the TYPE_ constants in MGstoryDao. Value 5 is the type that MGstoryDao
        // hides unless the story is purchased.
        storyType = data.ContainsKey("st") ? Convert.ToInt32(data["st"]) : storyType;
        titleId = data.ContainsKey("tid") ? Convert.ToInt32(data["tid"]) : titleId;
		charaId = data.ContainsKey("cid") ? Convert.ToInt32(data["cid"]) : charaId;
		imgUrl = data.ContainsKey("img") ? (string)data["img"] : imgUrl;
		name = data.ContainsKey("name") ? (string)data["name"] : name;
		detail	= data.ContainsKey("detail") ? (string)data["detail"] : detail;
	    dlgroupId = data.ContainsKey("dlgrid") ? Convert.ToInt32(data["dlgrid"]) : dlgroupId;
	    exchangePoint = data.ContainsKey("epn") ? Convert.ToInt32(data["epn"]) : exchangePoint;
		saleBeforeExchangePoint	= data.ContainsKey("sbepn") ? Convert.ToInt32(data["sbepn"]) : saleBeforeExchangePoint;
		freeChapterId = data.ContainsKey("fcid") ? Convert.ToInt32(data["fcid"]) : freeChapterId;
		ratingCount = data.ContainsKey("rc") ? Convert.ToInt32(data["rc"]) : ratingCount;
		ratingAverage = data.ContainsKey("ra") ? Convert.ToDouble(data["ra"]) : ratingAverage;
        // Convert.ToBoolean turns 1 into true and "true" into true, but a string "1" throws
        // FormatException.
        newStoryFlag = data.ContainsKey("nflag") ? Convert.ToBoolean(data["nflag"]) : newStoryFlag;
        allStoryFreeFlag = data.ContainsKey("asfflg") ? Convert.ToInt32(data["asfflg"]) : allStoryFreeFlag;
        // Stored as an int; MGstoryDao.PlayLimitStory.ON has the value 1.
        playLimitStoryFlag = data.ContainsKey("plsflg") ? Convert.ToInt32(data["plsflg"]) : playLimitStoryFlag;
        noSubscriptionExchangeFlag = data.ContainsKey("nseflg") ? Convert.ToInt32(data["nseflg"]) : noSubscriptionExchangeFlag;
		sortNumber = data.ContainsKey("sort") ? Convert.ToInt32(data["sort"]) : sortNumber;
		baseExchangePoint = data.ContainsKey("bepn") ? Convert.ToInt32(data["bepn"]) : baseExchangePoint;
		// Each optional key is independent, so a row may carry any subset of these keys.
		number = data.ContainsKey("num") ? Convert.ToInt32(data["num"]) : number;
	}
    public int GstoryId{
		get { return gstoryId; }
	}
    public int GenreId{
		get { return genreId; }
	}
	public int StoryType{
       get { return storyType;}
    }
    public int TitleId{
		get { return titleId; }
	}
	public int CharaId{
		get { return charaId; }
	}
	public string ImgUrl{
		// The path helper receives titleId and gstoryId, so both must have been read from the row
		// for the address to include them.
		get { return MasterDao.SRC_DOMAIN + MasterDao.GetSrcFilePath(MasterDao.KEY.m_gstory, MasterDao.SUB_KEY.thumbnail_file_name, titleId, gstoryId) + MasterDao.SetCacheType(MasterDao.KEY.m_gstory, MasterDao.SUB_KEY.thumbnail_file_name, imgUrl); }
	}
	public string Name{
		get { return name; }
	}
	public string Detail{
       get {return detail;}
    }
    public int DlGroupId
    {
		get { return dlgroupId; }
	}
    public int ExchangePoint
    {
		get { return exchangePoint; }
	}
	public int SaleBeforeExchangePoint{
		get { return saleBeforeExchangePoint; }
	}
    public int FreeChapterId
    {
		get { return freeChapterId; }
	}
    public int RatingCount
    {
		get { return ratingCount; }
	}
    public double RatingAverage
    {
		get { return ratingAverage; }
	}
    public bool NewStoryFlag
    {
        get { return newStoryFlag; }
    }
    public int AllStoryFreeFlag
    {
        get { return allStoryFreeFlag; }
    }
    public int PlayLimitStoryFlag
    {
        get { return playLimitStoryFlag; }
    }
    public int NoSubscriptionExchangeFlag
    {
        get { return noSubscriptionExchangeFlag; }
    }
    public int SortNumber
    {
		get { return sortNumber; }
	}
	public int BaseExchangePoint{
		get { return baseExchangePoint; }
	}
	public int Number{
		get { return number; }
	}
}
