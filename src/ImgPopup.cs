/*
 * Pages through image URLs one at a time. SetTextures clamps the start index, and the previous and
 * next buttons move it within the list. ShowTexture updates the buttons and page label and
 * requests the image, dropping replies that arrive after the page changed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 画像ポップアップ（作品詳細画像を1枚ずつ表示し、左右で切り替える）.
/// </summary>
public class ImgPopup : MonoBehaviour
{
	// 表示テクスチャ
	[SerializeField]
	private UITexture mTexture;
	// ページ表示ラベル
	[SerializeField]
	private UILabel mPageLabel;
	// 前へボタン
	[SerializeField]
	private GameObject mPrevButton;
	// 次へボタン
	[SerializeField]
	private GameObject mNextButton;

	// 画像URLリスト
	private IList<string> mUrlList = new List<string>();
	// 表示中のインデックス
	private int mIndex;

	/// <summary>
	/// 画像URLリストと最初に表示するインデックスを設定する.
	/// </summary>
	public void SetTextures(IList<string> urlList, int index)
	{
		mUrlList = urlList;
		// With 5 URLs, 7 becomes 4 and -1 becomes 0; an empty list gives 0, and ShowTexture then
		// shows no page and loads nothing.
		mIndex = Mathf.Clamp(index, 0, Mathf.Max(0, urlList.Count - 1));
		ShowTexture();
	}

	public void OnPrevButton()
	{
		if (0 < mIndex) {
			mIndex--;
			ShowTexture();
		}
	}

	public void OnNextButton()
	{
		if (mIndex < mUrlList.Count - 1) {
			mIndex++;
			ShowTexture();
		}
	}

	public void OnCloseButton()
	{
		CommonPopupManager.ClosePopup();
	}

	private void ShowTexture()
	{
		mPrevButton.SetActive(0 < mIndex);
		mNextButton.SetActive(mIndex < mUrlList.Count - 1);
		mPageLabel.text = mUrlList.Count == 0 ? string.Empty : string.Format("{0}/{1}", mIndex + 1, mUrlList.Count);
		if (mUrlList.Count == 0) {
			return;
		}
		int index = mIndex;
		StartCoroutine(CommonWebRequest.Texture(mUrlList[index], (Texture2D texture) => {
			// 切り替え後に届いた古い画像は表示しない
			if (index == mIndex) {
				mTexture.mainTexture = texture;
			}
		}));
	}
}
