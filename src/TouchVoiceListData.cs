using System.Collections.Generic;

/// <summary>
/// タッチ音声リストデータ
/// </summary>
public class TouchVoiceListData
{
	/// <summary>ダウンロードURL</summary>
	private string downloadUrl;

	/// <summary>音声情報リスト</summary>
	private IList<TouchVoiceInfoDto> voiceList;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public TouchVoiceListData()
	{
		// Until Set is called, DownloadUrl is empty and VoiceList is null.
		this.downloadUrl = string.Empty;
		this.voiceList = null;
	}

	/// <summary>
	/// ダウンロードURLを取得します
	/// </summary>
	/// <value>ダウンロードURL</value>
	public string DownloadUrl
	{
		get
		{
			return this.downloadUrl;
		}
	}

	/// <summary>
	/// 音声リストを取得します
	/// </summary>
	/// <value>音声リスト</value>
	public IList<TouchVoiceInfoDto> VoiceList
	{
		get
		{
			return this.voiceList;
		}
	}

	/// <summary>
	/// デストラクタ
	/// </summary>
	~TouchVoiceListData()
	{
		this.downloadUrl = string.Empty;
		this.voiceList = null;
	}

	/// <summary>
	/// タッチ音声データをセットします
	/// </summary>
	/// <param name="url">URL</param>
	/// <param name="list">リスト</param>
	public void Set(string url, IList<TouchVoiceInfoDto> list)
	{
		this.downloadUrl = url;
		// Copies the list so later changes to the caller's list do not affect this holder; a null
		// list throws here.
		this.voiceList = new List<TouchVoiceInfoDto>(list);
	}
}
