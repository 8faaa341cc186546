/*
 * Holds one title master row: names, two image names resolved to URLs when read, four background
 * and four text colors, release date, domain, download group and the free/paid flag. Colors are
 * parsed once from HTML color strings in the constructor, and the raw text color strings are also
 * kept for bracketed output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dao(マスターデータ)
/// </summary>
public class MTitleDto
{
    private int titleId;
    private string name; 
    private string kana; 
    private string imgUrl; 
    private string introImgUrl;
    private string caption; 
    private Color bgColor1; 
    private Color bgColor2;
    private Color bgColor3;
    private Color bgColor4;
    private Color textColor1;
    private Color textColor2;
    private Color textColor3;
    private Color textColor4;
    private string textColor1Str;
    private string textColor2Str;
    private string textColor3Str;
    private string textColor4Str;
    private string releaseDate;
    private string domainName;
    private int dlgroupId;
    private int commonFlag;

    public int TitleId{ get { return titleId; } }
    public string Name { get { return name; } }
    public string Kana { get { return kana; } }

    /// <summary>
    /// タイトル一覧用の画像
    /// </summary>
    public string IntroImgUrl
    {
        // Resolved per read under the title key with the title id; IntroImgUrl and ImgUrl differ
        // only in sub-key and source field.
        get { return MasterDao.SetPathUrl(introImgUrl, MasterDao.KEY.m_title, MasterDao.SUB_KEY.introduction_file_name, titleId, 0, 0); }
    }
    /// <summary>
    /// タイトル一覧用の画像
    /// </summary>
    public string ImgUrl
    {
        get { return MasterDao.SetPathUrl(imgUrl, MasterDao.KEY.m_title, MasterDao.SUB_KEY.thumbnail_file_name, titleId, 0, 0); }
    }
    
    public string Caption { get { return caption; } }
    public Color BgColor1 { get { return bgColor1; } }
    public Color BgColor2 { get { return bgColor2; } }
    public Color BgColor3 { get { return bgColor3; } }
    public Color BgColor4 { get { return bgColor4; } }
    public Color TextColor1 { get { return textColor1; } }
    public Color TextColor2 { get { return textColor2; } }
    public Color TextColor3 { get { return textColor3; } }
    public Color TextColor4 { get { return textColor4; } }
    /// <summary>
    /// Removes every '#' and wraps the rest in brackets: "#FF8800" becomes "[FF8800]". A null
    /// stored string makes this getter throw.
    /// </summary>
    public string TextColor1Str { get { return "[" + textColor1Str.Replace("#", string.Empty) + "]"; } }
    public string TextColor2Str { get { return "[" + textColor2Str.Replace("#", string.Empty) + "]"; } }
    public string TextColor3Str { get { return "[" + textColor3Str.Replace("#", string.Empty) + "]"; } }
    public string TextColor4Str { get { return "[" + textColor4Str.Replace("#", string.Empty) + "]"; } }
    public string ReleaseDate { get { return releaseDate; } }
    public string DomainName { get { return domainName; } }
    public int DlGroupId { get { return dlgroupId; } }

    /// <returns>0=無料、1=有料</returns>
    public int CommonFlag { get { return commonFlag; } }

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    /// <param name="data">Data.</param>
    public MTitleDto(IDictionary<string, System.Object> data)
    {
		titleId = Convert.ToInt32(data["tid"]);
		name = (string)data["name"];
		kana = (string)data["kana"];

		imgUrl = (string)data["img"];
        introImgUrl = (string)data["intro"];

		caption = (string)data["cptn"];
        
        // The bool result is discarded, so an unparsable color string is not reported.
        ColorUtility.TryParseHtmlString((string)data["bg_color1"], out bgColor1);
        ColorUtility.TryParseHtmlString((string)data["bg_color2"], out bgColor2);
        ColorUtility.TryParseHtmlString((string)data["bg_color3"], out bgColor3);
        ColorUtility.TryParseHtmlString((string)data["bg_color4"], out bgColor4);
        
        ColorUtility.TryParseHtmlString((string)data["text_color1"], out textColor1);
        ColorUtility.TryParseHtmlString((string)data["text_color2"], out textColor2);
        ColorUtility.TryParseHtmlString((string)data["text_color3"], out textColor3);
        ColorUtility.TryParseHtmlString((string)data["text_color4"], out textColor4);

        // The same text_color values are kept as raw strings for the TextColorNStr properties.
        textColor1Str = (string)data["text_color1"];
        textColor2Str = (string)data["text_color2"];
        textColor3Str = (string)data["text_color3"];
        textColor4Str = (string)data["text_color4"];

        releaseDate = (string)data["release_date"];
        domainName = (string)data["domain"];
        // Like the other integer fields, accepts any numeric type or numeric string.
        dlgroupId = Convert.ToInt32(data["dlgrid"]);

	    commonFlag = Convert.ToInt32(data["common_flag"]);
    }
}
