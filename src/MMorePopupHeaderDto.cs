/*
 * Holds one popup header row, its popup id, image name and label text, read from the mpid, img and
 * text keys, and resolves the image name to a URL when it is read.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// Dao(マスターデータ)
/// </summary>
public class MMorePopupHeaderDto
{
    private int popupId;
    private string imgUrl;
    private string label;

    public int PopupId { get { return popupId; } }
    public string ImgUrl
    {
        get
        {
            // Only a non-empty name goes through SetPathUrl under the popup header key with all
            // ids 0; an empty name yields an empty string.
            if (0 < imgUrl.Length)
            {
                return MasterDao.SetPathUrl(imgUrl, MasterDao.KEY.m_more_popup_header, MasterDao.SUB_KEY.image_file_name, 0, 0, 0);
            }
            return string.Empty;
        }
    }
    public string Label { get { return label; } }

    public MMorePopupHeaderDto(IDictionary<string, object> data)
    {
        popupId = Convert.ToInt32(data["mpid"]);
        imgUrl = (string)data["img"];
        label = (string)data["text"];
    }
}
