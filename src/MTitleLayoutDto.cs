/*
 * Holds one title layout entry: its id, kind, name, button image and file. The File getter builds
 * a different path for each kind: some get the raw name, movies get the source path, and the rest
 * also get a cache-typed name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dao(マスターデータ)
/// </summary>
public class MTitleLayoutDto
{
    /// <summary>
    /// Values match the numeric type column that the constructor converts.
    /// </summary>
    public enum TYPE
    {
        TITLE_WEBVIEW = 1, //トップページ  
        TITLE_MOVIE = 2, //動画  
        PROLOGUE = 3, //プロローグ  
        TITLE_DETAIL = 4, //作品ページ  
        TITLE_CREDIT = 5, //クレジット  
    }

    private int titleId;
    private TYPE type;
    private string name;
    private string imgUrl;
    private string file;

    public int TitleId { get { return this.titleId; } }
    public TYPE Type { get { return this.type; } }
    public string Name { get { return this.name; } }
    public string ImgUrl { get { return MasterDao.SetPathUrl(imgUrl, MasterDao.KEY.m_title_layout, MasterDao.SUB_KEY.button_image_file_name, this.titleId, 0, 0); } }
    public string File
    {
        get
        {
            // For these three kinds File returns the stored name exactly as loaded.
            if (TYPE.PROLOGUE == this.type || TYPE.TITLE_WEBVIEW == this.type || TYPE.TITLE_CREDIT == this.type)
            {
				// rely on TitleWebViewDisplay to set cache appropriately
                return this.file;
            }
            // Movies get the title's source path with the raw name and no cache typing.
            if (TYPE.TITLE_MOVIE == this.type)
			{
				//動画
                return MasterDao.GetSrcFilePath(MasterDao.KEY.m_title_layout, MasterDao.SUB_KEY.file_data, this.titleId, 0) + this.file;
			}
            // TITLE_DETAIL, and any undefined type code, gets the source path plus the cache-typed
            // name.
            return MasterDao.GetSrcFilePath(MasterDao.KEY.m_title_layout, MasterDao.SUB_KEY.file_data, this.titleId, 0) + MasterDao.SetCacheType(MasterDao.KEY.m_title_layout, MasterDao.SUB_KEY.file_data, this.file);   
        }
    }

    public MTitleLayoutDto(IDictionary<string, System.Object> data)
    {
        titleId = Convert.ToInt32(data["tid"]);
        // Enum.ToObject lets an undefined code through, and File then takes its last branch.
        type = (TYPE)Enum.ToObject(typeof(TYPE), data["type"]);
        name = (string)data["name"];
        imgUrl = (string)data["img"];
        file = (string)data["file"];
    }
}
