using System;
using System.Collections.Generic;

/// <summary>
/// DTO：タイトルカテゴリ
/// </summary>
public class MTitleCategoryDto
{
    // タイトルカテゴリID
    private int categoryId;

    // カテゴリ名
    private string name;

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

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="data">データ</param>
    public MTitleCategoryDto(IDictionary<string, object> data)
    {
        // Both "tcid" and "name" are required. A missing key throws KeyNotFoundException, and a
        // non-string name throws InvalidCastException.
        categoryId = Convert.ToInt32(data["tcid"]);
        name = (string)data["name"];
    }
}
