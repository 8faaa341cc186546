/* 総選挙サービス用のDTOクラス                                           */

using System.Collections.Generic;

/// <summary>
/// 総選挙チュートリアル　チュートリアルリストDTO
/// 総選挙IDごとにチュートリアルのIDを返す
/// </summary>
public class UVoteTutorialDto
{
	#region プロパティ

	/// <summary>
	/// 総選挙ID
	/// </summary>
	public int VoteId {
		get { return voteId; }
	}
	private int voteId;

	/// <summary>
	/// チュートリアルタイプID
	/// </summary>
	public int TutorialId {
		get { return tutorialId; }
	}
	private int tutorialId;

	#endregion


	#region メソッド

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public UVoteTutorialDto() {
	}

	/// <summary>
	/// 代入する
	/// </summary>
	public void Set(IDictionary<string, object> data)
	{
		// Both keys are required. A missing key throws KeyNotFoundException and leaves the object
		// only partly set.
		this.voteId = System.Convert.ToInt32(data["m_vote_id"]);
		// The server key is tutorial_type, but the value is stored as the tutorial id.
		this.tutorialId = System.Convert.ToInt32(data["tutorial_type"]);
	}

	#endregion
}
