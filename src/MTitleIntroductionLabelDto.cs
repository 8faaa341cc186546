/*
 * Holds one introduction label for a title: its text plus background and text colors parsed from
 * HTML color strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dao(マスターデータ)
/// </summary>
public class MTitleIntroductionLabelDto
{
    private int titleId;
    private string label;
    private Color bgColor;
    private Color textColor;

    public int TitleId{ get { return titleId; } }
    public string Label{ get { return label; } }
    public Color BgColor { get { return bgColor; } }
    public Color TextColor { get { return textColor; } }

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public MTitleIntroductionLabelDto(IDictionary<string, System.Object> data)
    {
        titleId = Convert.ToInt32(data["tid"]);
        label = (string)data["label"];
        // Parse success is not checked, so a bad color string is not reported.
        ColorUtility.TryParseHtmlString((string)data["bg_color"], out bgColor);
        ColorUtility.TryParseHtmlString((string)data["text_color"], out textColor);
    }
}
