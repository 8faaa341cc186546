using System;
using System.Collections.Generic;

/// <summary>
/// DTO：タイトル詳細カテゴリ
/// </summary>
public class MTitleSubCategoryDto
{
    // タイトル詳細カテゴリID
    private int subCategoryId;
    // カテゴリID
    private int categoryId;
    // カテゴリ名
    private string name;

    // ソート番号
    private int sortNumber;

    /// <summary>
    /// Gets the sub category identifier.
    /// </summary>
    /// <value>The sub category identifier.</value>
    public int SubCategoryId
    {
        get{ return subCategoryId; }
    }

    /// <summary>
    /// Gets the category identifier.
    /// </summary>
    /// <value>The category identifier.</value>
    public int CategoryId
    {
        get{ return categoryId; }
    }
    
    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name
    {
        get{ return name; }
    }

    ///<summary>
    /// Gets the SortNumber.
    /// </summary>
    /// <value>The sort number.</value>
    public int SortNumber
    {
        get{ return sortNumber; }
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="data">データ</param>
    public MTitleSubCategoryDto(IDictionary<string, object> data)
    {
        // All four keys are required, and a missing one throws KeyNotFoundException. "tscid" fills
        // SubCategoryId and "tcid" fills CategoryId.
        subCategoryId = Convert.ToInt32(data["tscid"]);
        categoryId = Convert.ToInt32(data["tcid"]);
        name = (string)data["name"];
        sortNumber = Convert.ToInt32(data["sort"]);
    }
}
