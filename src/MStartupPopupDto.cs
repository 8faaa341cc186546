/*
 * Holds one startup popup row, its id, URL and display interval in minutes, read from the stpid,
 * url and di keys of a master data dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dao(マスターデータ) スタートアップポップアップ
/// </summary>
public class MStartupPopupDto
{
    private int startupPopupId; // スタートアップポップアップマスタのID
    private int displayInterval; // 表示間隔(分)

    private string url;


    public int StartupPopupId { get { return startupPopupId; } }
    public string Url { get { return url; } }
    public int DisplayInterval { get { return displayInterval; } }

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public MStartupPopupDto(IDictionary<string, System.Object> data)
    {
        // A missing key throws KeyNotFoundException, and a non-string url value makes the cast
        // throw.
        startupPopupId = Convert.ToInt32(data["stpid"]);
        url = (string)data["url"];
        displayInterval = Convert.ToInt32(data["di"]);
    }
}
