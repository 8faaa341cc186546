/*
 * Holds a time-sale entry that pairs a story ID with sale points. It is filled by Set from a
 * server dictionary or through the setters. CheckGstoryId tells callers whether the entry belongs
 * to a given story ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// タイムセールDTO
/// </summary>
public class UTimeSaleDto {

    #region プロパティ

    // G-STORYID
    public int GStoryId{
        get { return gstoryId; }
        set { gstoryId = value; }
    }
    private int gstoryId;

    // SALEポイント
    public int SalePoint{
        get{ return salePoint; }
        set{ salePoint = value; }
    }
    private int salePoint;

    #endregion

    #region メソッド

    public bool CheckGstoryId(int Id)
    {
        if(gstoryId == Id){
            return true;
        }
        return false;
    }

    public void Set(IDictionary<string, object> data)
    {
        gstoryId = System.Convert.ToInt32(data["gstory_id"]);
        salePoint = System.Convert.ToInt32(data["sale_epn"]);
    }

    #endregion
    
}
