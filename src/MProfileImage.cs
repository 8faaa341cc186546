/*
 * Maps profile image IDs to image paths and returns an empty string for unknown IDs. The
 * constructor turns each dictionary into an MProfileImageDto and stores the path from its Img
 * getter under its ID.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// MProfileImageDaoクラス
/// </summary>
public class MProfileImageDao
{
    private IDictionary<int, string> mDtoDic = new Dictionary<int, string>();

    public MProfileImageDao(IList dataList)
    {
        foreach (IDictionary<string, object> dataDict in dataList)
        {
            // Elements must be Dictionary<string, object> instances: the as cast gives null for
            // other IDictionary types, and the Dto constructor then fails on the indexer.
            var dto = new MProfileImageDto(dataDict as Dictionary<string, object>);
            // Stores the path that MasterDao.SetPathUrl builds at load time, not the raw file
            // name; a repeated ID overwrites the earlier entry.
            mDtoDic[dto.ProfileImageId] = dto.Img;
        }
    }

    public IDictionary<int, string> GetDtoDic()
    {
        return mDtoDic != null ? this.mDtoDic : null;
    }

    /// <summary>
    /// IDからPathをゲットする
    /// </summary>
    /// <param name="id">ProfileId</param>
    /// <returns>画像のPath</returns>
    public string GetProfileImage(int id)
    {
        return mDtoDic != null && mDtoDic.ContainsKey(id) ? mDtoDic[id] : string.Empty;
    }
}

/// <summary>
/// MProfileImageDtoクラス
/// </summary>
public class MProfileImageDto
{
    private int profileImageId;
    private string img;

    public MProfileImageDto(IDictionary<string, object> data)
    {
        // Both keys are required: a missing key throws, and a non-string file name makes the cast
        // throw.
        profileImageId = System.Convert.ToInt32(data["m_profile_image_id"]);
        img = (string)data["image_file_name"];
    }

    public int ProfileImageId
    {
        get { return profileImageId; }
    }

    public string Img
    {
        get
        {
            // The path is rebuilt from the stored file name on every read, with the key arguments
            // set to none and the numbers to zero.
            string path = MasterDao.SetPathUrl(img, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
            return path;
        }
    }
}
