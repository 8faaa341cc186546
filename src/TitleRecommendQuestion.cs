using UnityEngine;

public class TitleRecommendQuestion : MonoBehaviour {

	/// <summary>
	/// 親ポップアップ
	/// </summary>
	[SerializeField]
	GameObject parentPopup;

	/// <summary>
	/// 次問題
	/// </summary>
	[SerializeField]
	int nextQuestionId;

	/// <summary>
	/// タイトルID
	/// </summary>
	[SerializeField]
	int titleId;

	[SerializeField]
	string titleCaption;

	/// <summary>
	/// プロパティ
	/// </summary>
	/// <value>The next question identifier.</value>
	public int NextQuestionId {
		get {
			return nextQuestionId;
		}
		set {
			nextQuestionId = value;
		}
	}

	/// <summary>
	/// プロパティ
	/// </summary>
	/// <value>The title identifier.</value>
	public int TitleId {
		get {
			return titleId;
		}
		set {
			titleId = value;
		}
	}

	/// <summary>
	/// プロパティ
	/// </summary>
	/// <value>The title caption.</value>
	public string TitleCaption {
		get {
			return titleCaption;
		}
		set {
			titleCaption = value;
		}
	}

	/// <summary>
	/// クリック内容
	/// </summary>
	public void OnTitleRecommendQuestionButton() {
		// A next question takes priority over a title; when both are 0 the tap does nothing.
		if( nextQuestionId != 0 ) {
			// Rebuilds the same popup in place with the next question set.
			parentPopup.GetComponent<TitleRecommendPopup>().TitleRecommendPop(nextQuestionId);
		} else if( TitleId != 0 ) {
			parentPopup.GetComponent<TitleRecommendPopup>().PopupResult(titleId, titleCaption);
		}
	}

}
