/*
 * Turns parsed JSON album data into read-only objects: AlbumListDto wraps a list of AlbumDto, each
 * built from one dictionary. AlbumDto reads fixed keys in its constructor and adds
 * MasterDao.SRC_DOMAIN in front of file names when they are read.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public class AlbumListDto
{
	private IList<AlbumDto> albumListDto = new List<AlbumDto>();

	public AlbumListDto(IList dataList = null)
	{
		// A null list leaves the album list empty; each element must be a string-keyed dictionary,
		// or the cast in the foreach throws.
		if (dataList != null)
		{
			foreach (IDictionary<string, object> data in dataList)
			{
				albumListDto.Add(new AlbumDto(data));
			}
		}
	}

	public IList<AlbumDto> AlbumList
	{
		get {
			return albumListDto;
		}
	}

	public void CopyAlbum(IList<AlbumDto> album){
		// Takes a shallow copy, so later changes to the passed list do not show here.
		albumListDto = new List<AlbumDto> (album);
	}
}

public class AlbumDto
{
	private int albumId;
	private int gstoryId;
	private bool releaseFlag;
	private int albumType;
	private string thumbnailFileName;
	private string downloadFileName;
	private int secretFlag;
	//ボイスデータをここに追加
	private IList<TouchVoiceInfoDto> touchVoiceInfoList;

	public AlbumDto(IDictionary<string, object> data)
	{
		// Each of these keys is required; a missing one throws, and no AlbumDto is built.
		albumId = Convert.ToInt32(data["m_album_id"]);
		gstoryId = Convert.ToInt32(data["m_gstory_id"]);
		releaseFlag = Convert.ToBoolean(data["release_flag"]);
		albumType = Convert.ToInt32(data["album_type"]);
		thumbnailFileName = (string)data["thumbnail_file_name"];
		downloadFileName = (string)data["download_file_name"];
		secretFlag = Convert.ToInt32(data ["secret_flag"]);
		// Without this key touchVoiceInfoList stays null, while a value that is not a dictionary
		// gives an empty list. Each entry's key is passed to TouchVoiceInfoDto along with its
		// value.
		if (data.ContainsKey ("touch_voice_info")) {
			var touchVoiceInfoDic = data ["touch_voice_info"] as Dictionary<string, object> ?? new Dictionary<string, object> ();

			touchVoiceInfoList = new List<TouchVoiceInfoDto> (touchVoiceInfoDic.Count);
			foreach (KeyValuePair<string, object> dic in touchVoiceInfoDic) {
				var childTouchVoiceInfo = dic.Value as IDictionary<string, object>;
				touchVoiceInfoList.Add (new TouchVoiceInfoDto(childTouchVoiceInfo, dic.Key));
			}
		}
	}

	public int AlbumId
	{
		get {
			return albumId;
		}
	}

	public int GstoryId
	{
		get {
			return gstoryId;
		}
	}

	public bool ReleaseFlag
	{
		get {
			return releaseFlag;
		}
	}

	public int AlbumType
	{
		get {
			return albumType;
		}
	}

	public string ThumbnailFileName
	{
		get {
			return MasterDao.SRC_DOMAIN + thumbnailFileName;
		}
	}

	public string DownloadFileName
	{
		get {
			return MasterDao.SRC_DOMAIN + downloadFileName;
		}
	}

	public int SecretFlag
	{
		get {
			return secretFlag;
		}
	}

	public IList<TouchVoiceInfoDto> TouchVoiceInfoList{
		get{
			return touchVoiceInfoList;
		}
	}
}
