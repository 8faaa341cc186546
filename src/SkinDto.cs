/*
 * Holds one skin record from the skin API and exposes its values as read-only properties. The
 * constructor reads each value from its fixed key, and the image property returns the file name
 * prefixed with MasterDao.SRC_DOMAIN.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
using System;

public class SkinDto
{
    
    /// <summary>
    /// スキンID
    /// </summary>    
    private int skinId;
    
    /// <summary>
    /// 名称
    /// </summary>
    private string name;
    
    /// <summary>
    /// 画像名
    /// </summary>
    private string imgFileName;

    
    /// <summary>
    /// タブ背景色
    /// </summary>
    private string menuColor;

    /// <summary>
    /// 整列番号
    /// </summary>
    private int sortNo;
    
    /// <summary>
    /// Every key must be present and the text values must be strings or null, otherwise the
    /// constructor throws; ids and sort numbers go through Convert, so any numeric JSON type is
    /// accepted.
    /// </summary>
    public SkinDto(IDictionary<string, object> data, string index)
    {
        skinId = Convert.ToInt32(data["m_skin_id"]);
        name = (string)data["name"];
        imgFileName = (string)data["image_file_name"];
        menuColor = (string)data["menu_color"];
        sortNo = Convert.ToInt32(data["sort_number"]);
    }

    public int SkinId
    {
        get
        {
            return skinId;
        }
    }

    public string Name
    {
        get
        {
            return name;
        }
    }

    public string ImgFileName
    {
        get
        {
            // Concatenated on each read: a file name "a.png" comes back as SRC_DOMAIN followed by
            // "a.png".
            return MasterDao.SRC_DOMAIN + imgFileName;
        }
    }

    public string MenuColor
    {
        get
        {
            return menuColor;
        }
    }

    public int SortNo
    {
        get
        {
            return sortNo;
        }
    }

}
