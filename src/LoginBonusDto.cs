/*
 * Parses the login bonus response into a map from integer key to LoginBonusTypeDto, plus one
 * GetLoginBonusInfoDto built from the get_login_bonus_info object. BeforeStatusDto separately
 * holds four previous point and heart counts read from its own dictionary. Its public setters let
 * those counts change after construction.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// ログイン報酬DTO
/// </summary>
public class LoginBonusDto
{
    /// <summary>
    ///  コンストラクタ
    /// </summary>
    /// <param name="data">DTO</param>
    public LoginBonusDto(IDictionary<string, object> data)
    {
        // The dictionary is created before parsing so the property is never null once construction
        // succeeds.
        this.LoginBonusList = new Dictionary<int, LoginBonusTypeDto>();
        
        var loginBonusList = data ["login_bonus_list"] as Dictionary<string, object>;
        // JSON object keys are strings, so each is parsed with int.Parse; for example "3": 2
        // becomes LoginBonusList[3] with BonusType 2. A non-numeric key throws FormatException.
        // Keys such as "3" and "03" parse to the same number, making Add throw ArgumentException.
        foreach (var pair in loginBonusList)
        {            
            this.LoginBonusList.Add(int.Parse(pair.Key), new LoginBonusTypeDto(Convert.ToInt32(pair.Value)));
        }
        
        this.GetLoginBonusInfo = new GetLoginBonusInfoDto(data ["get_login_bonus_info"] as Dictionary<string, object>);
    }
    
    public IDictionary<int, LoginBonusTypeDto> LoginBonusList{get; private set;}
    
    public GetLoginBonusInfoDto GetLoginBonusInfo{get; private set;}
}

/// <summary>
/// 前回の所持数
/// </summary>
public class BeforeStatusDto
{
    private int prevFreePoint;
    
    private int prevChargePoint;
    
    private int prevFreeHeart;
    
    private int prevChargeHeart;
    
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="data">DTO</param>
    public BeforeStatusDto(IDictionary<string, object> data)
    {
        prevFreePoint = Convert.ToInt32(data["before_free_point"]);
        prevChargePoint = Convert.ToInt32(data["before_charge_point"]);
        // The last two values go through the public setters and the first two set the fields
        // directly; both store the same converted number.
        PrevFreeHeart = Convert.ToInt32(data["before_free_heart"]);
        PrevChargeHeart = Convert.ToInt32(data["before_charge_heart"]);

    }
    
    
    public int PrevFreePoint{
        get{
            return this.prevFreePoint;
        }
        set{
            this.prevFreePoint = value;   
        }
    }
    
    public int PrevChargePoint{
        get{
            return this.prevChargePoint;
        }
        set{
            this.prevChargePoint = value;  
        }
    }
    
    public int PrevFreeHeart{
        get{
            return this.prevFreeHeart;
        }
        set{
            this.prevFreeHeart = value;
        }
    }
    
    public int PrevChargeHeart{
        get{
            return this.prevChargeHeart;
        }
        set{
            this.prevChargeHeart = value;
        }
    }

}

/// <summary>
/// ログイン報酬一覧DTO
/// </summary>
public class LoginBonusTypeDto
{
    /// <summary>
    ///  コンストラクタ
    /// </summary>
    /// <param name="data">DTO</param>
    public LoginBonusTypeDto(int data)
    {
        this.BonusType = data;
    }
    public int BonusType{get; private set;}
}

/// <summary>
/// ログイン報酬取得DTO
/// </summary>
public class GetLoginBonusInfoDto
{
    /// <summary>
    ///  コンストラクタ
    /// </summary>
    /// <param name="data">DTO</param>
    public GetLoginBonusInfoDto(IDictionary<string, object> data)
    {
        
        // Every key is read with the indexer; Convert.ToInt32 turns a null value into 0, and the
        // string casts leave null as null.
        this.GetLoginCount = Convert.ToInt32(data["get_login_count"]);
        this.BonusType = Convert.ToInt32(data["bonus_type"]);
        this.DisplayType = Convert.ToInt32(data["display_type"]);
        this.AddPoint = Convert.ToInt32(data["add_point"]);
        this.AddHeart = Convert.ToInt32(data["add_heart"]);
        this.ItemName = (string)data["item_name"];
        this.ImageFileName = (string)data["image_file_name"];
    }
    public int GetLoginCount{get; private set;}
    public int BonusType{get; private set;}
    public int DisplayType{get; private set;}
    public int AddPoint{get; private set;}
    public int AddHeart{get; private set;}
    public string ItemName{get; private set;}
    public string ImageFileName{get; private set;}
}
