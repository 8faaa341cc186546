/*
 * Holds one featured-story entry read from a key/value row, where each key is optional, and
 * exposes its values read-only, building the character image URL on demand from a shared domain
 * prefix.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 目玉ストーリーを保持するDto
/// </summary>
public class HighlyRecommendInfoDto
{

    private int gstoryId;
    private string storyReleaseDate;
    private string charaImageFileName;
    private string charaComment;

    public HighlyRecommendInfoDto(IDictionary<string, object> data)
    {
        if (data != null)
        {
            // A missing key keeps the field's default, so an absent "gsid" leaves GstoryId at 0
            // and absent string keys leave null.
            gstoryId = data.ContainsKey("gsid") ? Convert.ToInt32(data["gsid"]) : gstoryId;
            storyReleaseDate = data.ContainsKey("rd") ? (string)data["rd"] : storyReleaseDate;
            charaImageFileName = data.ContainsKey("chara_image_file_name") ? (string)data["chara_image_file_name"] : charaImageFileName;
            charaComment = data.ContainsKey("chara_comment") ? (string)data["chara_comment"] : charaComment;
        }
    }

    public int GstoryId { get { return gstoryId; } }
    public string StoryReleaseDate { get { return storyReleaseDate; } }
    public string CharaImageFileName { get { return charaImageFileName; } }
    /// <summary>
    /// Built on each read; if the file name is null, string concatenation treats it as empty and
    /// only MasterDao.SRC_DOMAIN is returned.
    /// </summary>
    public string CharaImageUrl { get { return MasterDao.SRC_DOMAIN + charaImageFileName; } }
    public string Comment { get { return charaComment; } }
}
