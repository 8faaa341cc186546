/*
 * Holds one feature group row for a home layout. Integers are converted with Convert.ToInt32, and
 * the label and image name are cast to string. The two colors are parsed from HTML color strings
 * with Unity's ColorUtility. The ImageFileName property builds an address on each read by joining
 * MasterDao.SRC_DOMAIN with the result of MasterDao.SetCacheType for the stored name.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
public class MFeatureGroupDto{
    private int homeLayoutId;
	private int groupId;
    private int lineNumber;
    private int featureType;
    private string displayLabel;
    private string imageFileName;
	private Color backgroundColor;
	private Color characterColor;
	private int sortNumber;
	private int popupId;
	
	public MFeatureGroupDto(IDictionary<string, object> data){
        homeLayoutId = Convert.ToInt32(data["hlid"]);
        groupId = Convert.ToInt32(data["grid"]);
        lineNumber = Convert.ToInt32(data["line"]);
        featureType = Convert.ToInt32(data["type"]);
        displayLabel = (string)data["label"];
        imageFileName = (string)data["img"];
		// Text such as "#FF8800" or "red" is accepted. The boolean result of TryParseHtmlString is
		// not read, so parsing never throws here.
		ColorUtility.TryParseHtmlString(((string)data["bg_col"]), out this.backgroundColor);
		ColorUtility.TryParseHtmlString(((string)data["ch_col"]), out this.characterColor);
        sortNumber = Convert.ToInt32(data["sort"]);
		popupId = Convert.ToInt32(data["mpid"]);
	}

    public int HomeLayoutId
    {
        get { return homeLayoutId; }
    }
    public int GroupId
    {
        get { return groupId; }
    }
    public int LineNumber
    {
        get { return lineNumber; }
    }
    public int FeatureType
    {
        get { return featureType; }
    }
    public string DisplayLabel
    {
        get { return displayLabel; }
    }
    public string ImageFileName
    {
        // Only an exactly empty name short-circuits to an empty string. A null name is not equal
        // to string.Empty and still goes through the concatenation.
        get { return imageFileName == string.Empty? string.Empty : MasterDao.SRC_DOMAIN + 
                MasterDao.SetCacheType(MasterDao.KEY.m_home_feature_layout_group, MasterDao.SUB_KEY.image_file_name, imageFileName); }
    }
    public Color BackgroundColor
    {
		get { return this.backgroundColor; }
	}
    public Color CharacterColor
    {
		get { return this.characterColor; }
	}
    public int SortNumber
    {
        get { return sortNumber; }
    }
	public int PopupId{
		get{return popupId;}
	}
}
