using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// m_transition_voiceテーブルから取得したデータを格納
/// </summary>
public class MTransitionVoiceDao {
	private IList<MTransitionVoiceDto> mDtoList = new List<MTransitionVoiceDto>();

	/// <summary>
	/// Every element must be a string-keyed dictionary, or the foreach cast throws.
	/// </summary>
	public MTransitionVoiceDao(IList dataList) {
		mDtoList = new List<MTransitionVoiceDto>(dataList.Count);
		foreach (IDictionary<string, object> data in dataList) {
			mDtoList.Add(new MTransitionVoiceDto(data));
		}
	}

	/// <summary>
	/// Returns the first match, or null when no record has that id.
	/// </summary>
	public MTransitionVoiceDto GetDto(int voiceId) {
		foreach (var data in mDtoList) {
			if (data.VoiceId == voiceId) {
				return data;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the stored list itself, not a copy.
	/// </summary>
	public IList<MTransitionVoiceDto> GetDtoList() {
		return mDtoList;
	}
}

/// <summary>
/// m_transition_voiceテーブルの各データ
/// </summary>
public class MTransitionVoiceDto {
	/// <summary>
	/// Gets the voice identifier.
	/// </summary>
	public int VoiceId { get { return voiceId; } }
	private int voiceId;
	
	/// <summary>
	/// 演出音声ファイル名
	/// </summary>
	public string VoiceFile { get { return voiceFile; } }
	private string voiceFile;

	/// <summary>
	/// Gets the image file.
	/// </summary>
	public string ImageFile { get { return imageFile; } }
	private string imageFile;

	/// <summary>
	/// Gets the type of the play.
	/// </summary>
	public int PlayType { get { return type; } }
	private int type;
	
	/// <summary>
	/// Gets the chara identifier.
	/// </summary>
	public int CharaId { get { return charaId; } }
	private int charaId;
	
	/// <summary>
	/// Gets the count.
	/// </summary>
	public int Count { get { return count; } }
	private int count;

	public MTransitionVoiceDto(IDictionary<string, object> data) {
		// Keys are case-sensitive ("voiceid", "voiceFile", "charaId"). A missing key throws
		// KeyNotFoundException, which TransitionVoicePlayer.Using catches.
		voiceId = Convert.ToInt32(data["voiceid"]);
		voiceFile = (string)data["voiceFile"];
		if (data.ContainsKey ("imageFile")) {
			// imageFile is optional, so ImageFile stays null when the key is absent.
			imageFile = (string)data ["imageFile"];
		}
		type = Convert.ToInt32(data["type"]);
		charaId = Convert.ToInt32(data["charaId"]);
		count = Convert.ToInt32(data["count"]);
		// A count of 0 is stored as -1, which every limit check reads as unlimited. E.g. count 2
		// allows two plays, and count 0 allows any number.
		if (count == 0) {
			count = -1;
		}
	}
}
