/*
 * Turns the comeback bonus API response dictionary into one ComeBackBonusDto holding the series
 * settings and a list of ComeBackBonusItemDto rewards. The constructor reads the bonus_info object
 * into scalar fields and maps each element of the item_info array to its own item DTO, which
 * parses its own keys. Both types are read-only after construction.
 * ComeBackBonusItemDto.ImageFileName is the only property that computes its value, resolving the
 * stored file name through MasterDao.SetPathUrl on every read.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// カムバックボーナス取得APIのDTO
/// </summary>
public class ComeBackBonusDto
{
    /// <summary>
    /// カムバックボーナスシリーズID
    /// </summary>
    private int comebackBonusSeriesId;

    /// <summary>
    /// 開始日時
    /// </summary>
    private string startDate;

    /// <summary>
    /// 終了日時
    /// </summary>
    private string endDate;

    /// <summary>
    /// ログイン報酬％日目
    /// </summary>
    private int getLoginCount;

    /// <summary>
    /// 通知時間
    /// </summary>
    private int comebackPushTime;

    /// <summary>
    /// リマインド時間
    /// </summary>
    private int remindPushTime;

    /// <summary>
    /// itemの情報Dto
    /// </summary>
    private IList<ComeBackBonusItemDto> comebackBonusItemList;

    /// <summary>
    /// Initializes a new instance of the ComeBackBonusDto class.
    /// </summary>
    /// <param name="data">カムバックボーナス取得APIのレスポンスデータ</param>
    public ComeBackBonusDto (IDictionary<string, object> data)
    {
        // The two top-level sections are read with the indexer. Each bonus_info field below is
        // guarded by ContainsKey and a null check, so an absent or null inner field keeps its
        // default of 0 or null.
        if (data ["bonus_info"] != null)
        {
            // The as cast yields null when bonus_info is not a Dictionary<string, object>, and the
            // check after it then skips all six fields.
            IDictionary<string, object> bonusInfo = data ["bonus_info"] as Dictionary<string, object>;
            if (bonusInfo != null)
            {
                if (bonusInfo.ContainsKey ("comeback_bonus_series_id") && bonusInfo ["comeback_bonus_series_id"] != null)
                {
                    this.comebackBonusSeriesId = Convert.ToInt32 (bonusInfo ["comeback_bonus_series_id"]);
                }

                if (bonusInfo.ContainsKey ("start_date") && bonusInfo ["start_date"] != null)
                {
                    this.startDate = (string)bonusInfo ["start_date"];
                }

                if (bonusInfo.ContainsKey ("end_date") && bonusInfo ["end_date"] != null)
                {
                    this.endDate = (string)bonusInfo ["end_date"];
                }

                if (bonusInfo.ContainsKey ("get_login_count") && bonusInfo ["get_login_count"] != null)
                {
                    this.getLoginCount = Convert.ToInt32 (bonusInfo ["get_login_count"]);
                }

                if (bonusInfo.ContainsKey ("comeback_push_time") && bonusInfo ["comeback_push_time"] != null)
                {
                    this.comebackPushTime = Convert.ToInt32 (bonusInfo ["comeback_push_time"]);
                }

                if (bonusInfo.ContainsKey ("remind_push_time") && bonusInfo ["remind_push_time"] != null)
                {
                    this.remindPushTime = Convert.ToInt32 (bonusInfo ["remind_push_time"]);
                }
            }
        }

        // When item_info is null, comebackBonusItemList stays null rather than empty, so
        // ComebackBonusItemList callers must allow for null.
        if (data ["item_info"] != null)
        {
            IList itemInfoList = data ["item_info"] as IList;
            // Capacity is set to the element count so the list is filled without growing.
            this.comebackBonusItemList = new List<ComeBackBonusItemDto> (itemInfoList.Count);
            // The foreach casts each element to IDictionary<string, object>; an element of any
            // other type throws InvalidCastException and aborts construction.
            foreach (IDictionary<string, object> itemObj in itemInfoList)
            {
                this.comebackBonusItemList.Add (new ComeBackBonusItemDto (itemObj));
            }
        }
    }

    /// <summary>
    /// ComebackBonusSeriesId
    /// </summary>
    public int ComebackBonusSeriesId
    {
        get 
        { 
            return this.comebackBonusSeriesId; 
        }
    }

    /// <summary>
    /// Startdate
    /// </summary>
    public string Startdate
    {
        get 
        { 
            return this.startDate; 
        }
    }

    /// <summary>
    /// EndDate
    /// </summary>
    public string EndDate 
    { 
        get 
        { 
            return this.endDate; 
        } 
    }

    /// <summary>
    /// GetLoginCount
    /// </summary>
    public int GetLoginCount
    {
        get
        {
            return this.getLoginCount;
        }
    }

    /// <summary>
    /// ComebackPushTime
    /// </summary>
    public int ComebackPushTime 
    { 
        get 
        { 
            return this.comebackPushTime; 
        } 
    }

    /// <summary>
    /// RemindPushTime
    /// </summary>
    public int RemindPushTime
    {
        get 
        { 
            return this.remindPushTime; 
        } 
    }

    /// <summary>
    /// 通常報酬
    /// </summary>
    public IList<ComeBackBonusItemDto> ComebackBonusItemList
    {
        // Null when the response had no item_info value; otherwise one entry per array element, in
        // array order.
        get { return this.comebackBonusItemList; }
    }
}

/// <summary>
/// カムバックボーナスitemDto
/// </summary>
public class ComeBackBonusItemDto
{
    private int getNumber;

    private int addPoint;

    private int addHeart;

    private int bonusType;

    private int mGetItemId;

    private int addItemCount;

    private string imageFileName;

    private string name;

    private int storyFlag;

    /// <summary>
    /// Initializes a new instance of the ComeBackBonusItemDto class.
    /// </summary>
    /// <param name="data">カムバックボーナス取得APIのレスポンスデータ</param>
    public ComeBackBonusItemDto (IDictionary<string, object> data)
    {
        // Each line assigns the field to itself when the key is absent, which keeps the default of
        // 0 or null. A key that is present with a null value also gives 0, because Convert.ToInt32
        // returns 0 for null. For example, {"get_number": 3} sets getNumber to 3 and leaves the
        // other eight fields at their defaults.
        this.getNumber = data.ContainsKey ("get_number") ? Convert.ToInt32 (data ["get_number"]) : this.getNumber;
        this.addPoint = data.ContainsKey ("add_point") ? Convert.ToInt32 (data ["add_point"]) : this.addPoint;
        this.addHeart = data.ContainsKey ("add_heart") ? Convert.ToInt32 (data ["add_heart"]) : this.addHeart;
        this.bonusType = data.ContainsKey ("bonus_type") ? Convert.ToInt32 (data ["bonus_type"]) : this.bonusType;
        this.mGetItemId = data.ContainsKey ("m_get_item_id") ? Convert.ToInt32 (data ["m_get_item_id"]) : this.mGetItemId;
        this.addItemCount = data.ContainsKey ("add_item_count") ? Convert.ToInt32 (data ["add_item_count"]) : this.addItemCount;        
        this.imageFileName = data.ContainsKey ("image_file_name") ? (string)data ["image_file_name"] : this.imageFileName;
        // The name comes from the item_name key, not name.
        this.name = data.ContainsKey ("item_name") ? (string)data ["item_name"] : this.name;
        this.storyFlag = data.ContainsKey ("story_flag") ? Convert.ToInt32 (data ["story_flag"]) : this.storyFlag;
    }

    /// <summary>
    /// GetNumber
    /// </summary>
    public int GetNumber
    {
        get 
        { 
            return this.getNumber; 
        }
    }

    /// <summary>
    /// AddPoint
    /// </summary>
    public int AddPoint
    {
        get 
        { 
            return this.addPoint; 
        }
    }

    /// <summary>
    /// AddHeart
    /// </summary>
    public int AddHeart
    {
        get 
        { 
            return this.addHeart; 
        }
    }

    /// <summary>
    /// BonusType
    /// </summary>
    public int BonusType
    {
        get 
        { 
            return this.bonusType; 
        }
    }

    /// <summary>
    /// MGetItemId
    /// </summary>
    public int MGetItemId
    {
        get 
        {
            return this.mGetItemId; 
        }
    }

    /// <summary>
    /// AddItemCount
    /// </summary>
    public int AddItemCount
    {
        get 
        { 
            return this.addItemCount; 
        }
    }
    
    /// <summary>
    /// 画像のパス
    /// </summary>
    public string ImageFileName
    {
        get
        {
            // The raw file name is never returned; each read passes it to MasterDao.SetPathUrl
            // with KEY.none, SUB_KEY.none and zeros for the three numeric arguments and returns
            // that result, so the value is recomputed on every access.
            return MasterDao.SetPathUrl(this.imageFileName, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
        }
    }

    /// <summary>
    /// Name
    /// </summary>
    public string Name 
    { 
        get 
        { 
            return this.name; 
        } 
    }

    /// <summary>
    /// StoryFlag
    /// </summary>
    public int StoryFlag
    {
        get
        {
            return this.storyFlag;
        }
    }
}
