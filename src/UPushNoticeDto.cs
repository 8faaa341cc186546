/* プッシュ通知用のDTOクラス                                         */

using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// プッシュ通知設定リストDTO
/// プッシュ通知設定リストに使用するDTOクラス
/// </summary>
public class UPushNoticeDto
{
    #region プロパティ
    /// <summary>
    /// プッシュ通知タイプ	 
	/// 1=アップデート・メンテナンス」
	/// 2=週間ボーナス」
	/// 3=LiVE攻略
	/// 4=リアタロ」
	/// 6=ツクタロ」
	/// 7=プレゼント関連」
	/// 8<<リクエスト関連
	/// 全てのプッシュ通知タイプを受け取るためにはすべて同じ突合表を作る。
    /// </summary>
    public int PushNoticeType
	{
		get { return pushNoticeType; }
	}
	private int pushNoticeType;		// プッシュ通知タイプ	 1<<制限紹介文言		2<<ライブバイブ獲得		3<<応募者全員サービス	4<<スマホ演出		5<<ソシャゲ演出		6<<隅っこ演出	7<<アイテム関連	8<<リクエスト関連

	/// <summary>
    /// プッシュ通知のタイトル
    /// 値は titleViewer.txt参照
    /// </summary>
    public int TitleId
	{
		get { return titleId; }
	}
	private int titleId;				

	/// <summary>
	///　このお知らせでOSからのプッシュ通知を抑制するか
	/// </summary>
    public int IgnorePushFlag
	{
		get { return ignorePushFlag; }
		// This is the only writable member, so the client can change the suppression flag after it
		// has been loaded.
		set { ignorePushFlag = value; }
	}
	private int ignorePushFlag;		// このお知らせでOSからのプッシュ通知を抑制するか 0<<抑制しない、1<<抑制する
	#endregion

	#region メソッド
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public UPushNoticeDto()
	{
		
	}

	/// <summary>
    /// 代入
    /// </summary>
    public void Set(IDictionary<string, object> data)
    {
		// A null dictionary leaves every field at its previous value, which is 0 on a new
		// instance.
		if (data != null){
	        // Any missing key throws before the fields after it are assigned. Fields assigned
	        // earlier in this call keep their new values.
	        this.pushNoticeType = System.Convert.ToInt32(data["m_push_notice_type_id"]);
	        this.titleId = System.Convert.ToInt32(data["title_id"]);
			this.ignorePushFlag = System.Convert.ToInt32(data["ignore_push_flag"]);
		}
	}
	
	#endregion
}
