/*
 * Holds one character row read from a string-keyed dictionary. Ids and the secret flag are
 * converted with Convert.ToInt32. Name and image names are cast directly to string, so a
 * non-string value throws InvalidCastException and a null value stays null. The image properties
 * do not return stored text; on each read they pass the raw name through MasterDao.SetPathUrl
 * under the m_chara key, and the title id is passed as well.
 */
using System.Collections;
using System.Collections.Generic;
using System;

public class MCharaDto{
	private int charaId;
	private int titleId;
	private string name;
	private string imgUrl;
	private string introductionImgUrl1;
	private string introductionImgUrl2;
	private int secretFlag;

	public MCharaDto(IDictionary<string, object> data)
    {
        charaId = Convert.ToInt32(data["cid"]);
        titleId = Convert.ToInt32(data["tid"]);
        // Every key read in this constructor is required; a missing one throws
        // KeyNotFoundException.
        name = (string)data["name"];
        imgUrl = (string)data["img"];
        introductionImgUrl1 = (string)data["intro_img1"];
        introductionImgUrl2 = (string)data["intro_img2"];
        secretFlag = Convert.ToInt32(data["secret"]);
	}

    public int CharaId
    {
        get { return charaId; }
    }
    public int TitleId
    {
        get { return titleId; }
    }
    public string Name
    {
        get { return name; }
    }
    public string ImgUrl
    {
        get { return MasterDao.SetPathUrl(imgUrl, MasterDao.KEY.m_chara, MasterDao.SUB_KEY.chara_image_file_name, titleId); }
    }
    public string IntroductionImgUrl1
    {
        // Both introduction images use the same sub key and differ only in the stored file name.
        get { return MasterDao.SetPathUrl(introductionImgUrl1, MasterDao.KEY.m_chara, MasterDao.SUB_KEY.chara_introduction_image_file_name, titleId); }
    }
    public string IntroductionImgUrl2
    {
        get { return MasterDao.SetPathUrl(introductionImgUrl2, MasterDao.KEY.m_chara, MasterDao.SUB_KEY.chara_introduction_image_file_name, titleId); }
    }
    public int SecretFlag
    {
		get { return secretFlag; }
	}
}
