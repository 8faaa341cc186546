using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ログイン報酬増量中取得APIのDTO
/// </summary>
public class LoginBonusSalesDto
{
    /// <summary>
    /// 開始時間
    /// </summary>
    private string startDate;

    /// <summary>
    /// 終了時間
    /// </summary>
    private string endDate;

    /// <summary>
    /// ログイン報酬増量の総数
    /// </summary>
    private int countDownTotalBonus;

    /// <summary>
    /// ログイン報酬増量の受取り数
    /// </summary>
    private int countDownCompleteBonus;

    /// <summary>
    /// itemのデータDto
    /// </summary>
    private IList<LoginBonusSetItemlDto> loginBonusSetItemList;

    /// <summary>
    /// Initializes a new instance of the LoginBonusSalesDto class.
    /// </summary>
    /// <param name="data">ログイン報酬増量取得APIのレスポンスデータ</param>
    public LoginBonusSalesDto (IDictionary<string, object> data)
    {
        // The dates and counters are optional and fall back to null or 0, but "item_list" below is
        // required.
        this.startDate = data.ContainsKey ("start_date") ? (string)data ["start_date"] : this.startDate;
        this.endDate = data.ContainsKey ("end_date") ? (string)data ["end_date"] : this.endDate;
        this.countDownTotalBonus = data.ContainsKey ("count_down_total_bonus") ? Convert.ToInt32 (data ["count_down_total_bonus"]) : this.countDownTotalBonus;
        this.countDownCompleteBonus = data.ContainsKey ("count_down_complete_bonus") ? Convert.ToInt32 (data ["count_down_complete_bonus"]) : this.countDownCompleteBonus;

        // A missing "item_list" key throws KeyNotFoundException. A null or non-list value makes
        // the `as` cast yield null, so the Count call throws NullReferenceException.
        IList itemInfoList = data ["item_list"] as IList;
        this.loginBonusSetItemList = new List<LoginBonusSetItemlDto> (itemInfoList.Count);
        foreach (IDictionary<string, object> itemObj in itemInfoList)
        {
            this.loginBonusSetItemList.Add (new LoginBonusSetItemlDto (itemObj));
        }
    }

    /// <summary>
    /// StartDate
    /// </summary>
    public string StartDate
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
    /// CountDownTotalBonus
    /// </summary>
    public int CountDownTotalBonus
    {
        get
        {
            return this.countDownTotalBonus;
        }
    }

    /// <summary>
    /// CountDownCompleteBonus
    /// </summary>
    public int CountDownCompleteBonus
    {
        get
        {
            return this.countDownCompleteBonus;
        }
    }

    /// <summary>
    /// LoginBonusSetItemList
    /// </summary>
    public IList<LoginBonusSetItemlDto> LoginBonusSetItemList
    {
        get 
        { 
            return this.loginBonusSetItemList; 
        }
    }
}

/// <summary>
/// ログイン報酬増量中取得APIのitemDto
/// </summary>
public class LoginBonusSetItemlDto
{
    /// <summary>
    /// itemの種類
    /// </summary>
    private int itemType;

    /// <summary>
    /// 変化する条件
    /// </summary>
    private int loginCount;

    /// <summary>
    /// ポイントを獲得
    /// </summary>
    private int addPoint;

    /// <summary>
    /// 体力を獲得
    /// </summary>
    private int addHeart;

    /// <summary>
    /// Initializes a new instance of the LoginBonusSetItemlDto class.
    /// </summary>
    /// <param name="data">ログイン報酬増量取得APIのレスポンスデータ</param>
    public LoginBonusSetItemlDto (IDictionary<string, object> data)
    {
        // Absent keys leave the value at 0, so an item without "login_count" reads as count 0.
        this.itemType = data.ContainsKey ("item_type") ? Convert.ToInt32 (data ["item_type"]) : this.itemType;
        this.loginCount = data.ContainsKey ("login_count") ? Convert.ToInt32 (data ["login_count"]) : this.loginCount;
        this.addPoint = data.ContainsKey ("add_point") ? Convert.ToInt32 (data ["add_point"]) : this.addPoint;
        this.addHeart = data.ContainsKey ("add_heart") ? Convert.ToInt32 (data ["add_heart"]) : this.addHeart;
    }

    /// <summary>
    /// ItemType
    /// </summary>
    public int ItemType
    {
        get 
        { 
            return this.itemType; 
        }
    }

    /// <summary>
    /// LoginCount
    /// </summary>
    public int LoginCount
    {
        get 
        { 
            return this.loginCount; 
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
}
