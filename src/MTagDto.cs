/*
 * Holds one tag row, its id, name and sort order, read from the tag, name and sort keys, and adds
 * a hash prefix to the name when it is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using IntentionMap = System.Collections.Generic.Dictionary<string, System.Object>;

/// <summary>
/// Dao(マスターデータ)
/// </summary>
public class MTagDto
{
    private int tagId;
    private string name;
    private int sort;

    public int TagId{ get { return tagId; } }
    /// <summary>
    /// The prefix is added on every read and never stored: a stored "news" reads back as "#news".
    /// </summary>
    public string Name { get { return "#"+name; } }
    public int Sort { get { return sort; } }

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public MTagDto(IDictionary<string, object> data)
    {
        tagId = Convert.ToInt32(data["tag"]);
        name = (string)data["name"];
        sort = Convert.ToInt32(data["sort"]);
    }
}
