using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// get_campaign_api通信時のキャンペーンXデータに該当するクラス
/// </summary>
public class CampaignDto {
	// campaign_list
	private int campaignId;				//キャンペーンID
	private int titleId;				//タイトルID
	private string name;				//キャンペーン名称
	private int enableFlag;				//現在開催中判定フラグ
	private int releaseFlag;			//履歴表示可能フラグ
	private int lotoFlag;				//ロト表示可能フラグ

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CampaignDto(IDictionary<string, object> data) {
		// 引数の値が正しい場合のみ動作する
		if(data != null) {
			// With null data every field stays 0 or null, so the dto falls into none of
			// CampaignDao's derived lists. A missing key throws KeyNotFoundException, which
			// CampaignDao.Using catches.
			campaignId = Convert.ToInt32(data["campaign_id"]);
			titleId = Convert.ToInt32(data["title_id"]);
			// The cast requires a string, and a JSON null gives a null name.
			name = (string)data["name"];
			enableFlag = Convert.ToInt32(data["enable_flag"]);
			releaseFlag = Convert.ToInt32(data["release_flag"]);
            lotoFlag = Convert.ToInt32(data["loto_flag"]);
		}
	}

	/// <summary>
	/// キャンペーンID
	/// </summary>
	public int CampaignId {
		get {
			return this.campaignId;
		}
	}
	/// <summary>
	/// タイトルID
	/// </summary>
	public int TitleId {
		get {
			return this.titleId;
		}
	}
	/// <summary>
	/// キャンペーン名称
	/// </summary>
	public string Name {
		get {
			return this.name;
		}
	}
	/// <summary>
	/// 現在開催中判定フラグ
	/// </summary>
	public int EnableFlag {
		get {
			return this.enableFlag;
		}
	}
	/// <summary>
	/// 履歴表示可能フラグ
	/// </summary>
	public int ReleaseFlag {
		get {
			return this.releaseFlag;
		}
	}
	/// <summary>
	/// ロト用表示可否フラグ
	/// </summary>
	public int LotoFlag {
		get {
			return this.lotoFlag;
		}
	}
}
