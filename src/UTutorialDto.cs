using System.Collections.Generic;

/// <summary>
/// チュートリアル表示状態DTO（u_tutorialの1件）
/// </summary>
public class UTutorialDto
{
	/// <summary>
	/// タイトルID（タイトルに依らないものは0）
	/// </summary>
	public int TitleId { get; set; }

	/// <summary>
	/// チュートリアルID（TutorialTypeの値）
	/// </summary>
	public int TutorialId { get; set; }

	/// <summary>
	/// 表示済みフラグ（0:未表示）
	/// </summary>
	public int DisplayFlag { get; set; }

	public UTutorialDto() {
	}

	/// <summary>
	/// 代入する
	/// </summary>
	public void Set(IDictionary<string, object> data)
	{
		this.TitleId = data.ContainsKey("title_id") ? System.Convert.ToInt32(data["title_id"]) : 0;
		this.TutorialId = System.Convert.ToInt32(data["tutorial_id"]);
		this.DisplayFlag = data.ContainsKey("display_flag") ? System.Convert.ToInt32(data["display_flag"]) : 0;
	}
}
