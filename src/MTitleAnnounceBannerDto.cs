/*
 * Holds one announce banner row for a title: its image, the action to run on tap with its data
 * string, a tutorial value and the owning title id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dao(マスターデータ)      
/// </summary>
public class MTitleAnnounceBannerDto
{
    /// <summary>
    /// Numeric values match the type column that the constructor converts.
    /// </summary>
    public enum ACTION_TYPE
    {
        NONE = 0, // なし
        SCENE = 1, // シーン
        STORY_PLAY = 2, // ストーリー再生
        TITLE_PAGE = 3, // 作品ページの表示
        GSTORY_POPUP = 4, // 連続ストーリーLV購入ポップアップ
    	WEB_BROWSER = 5, // WEBブラウザ
        WEB_VIEW = 6, // WEBView(アプリ内)
    	CAMPAIGN_PAGE = 7 // キャンペーンページ
    }

    private string imgUrl; // バナー画像
    private ACTION_TYPE actionType; // アクションタイプ
    private string actionData; // アクションデータ
    private int tutorialId; // チュートリアルの対象となるかの判定
    private int titleId; // タイトルID

    public string ImgUrl
    {
        // Resolved on every read under the announce-banner key, with the title id as the first id.
        get { return MasterDao.SetPathUrl(imgUrl, MasterDao.KEY.m_title_announce_banner, MasterDao.SUB_KEY.image_file_name, this.titleId, 0, 0); }
    }

    public ACTION_TYPE ActionType { get { return this.actionType; } }

    public string ActionData { get { return this.actionData; } }

    public int TutorialId { get { return this.tutorialId; } }

    public int TitleId { get { return titleId; } }

    public MTitleAnnounceBannerDto(IDictionary<string, System.Object> data)
    {
        imgUrl = (string)data["img"];
        // Enum.ToObject accepts any integral value, so an undefined type code becomes an unnamed
        // ACTION_TYPE value instead of failing.
        actionType = (ACTION_TYPE)Enum.ToObject(typeof(ACTION_TYPE), data["type"]);
        actionData = (string)data["data"];
        tutorialId = Convert.ToInt32(data["tflg"]);
        titleId = Convert.ToInt32(data["tid"]);
    }
}
