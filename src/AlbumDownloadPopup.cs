/*
 * Shows a thumbnail loaded from a URL and, when the save button is pressed, downloads that image
 * into a local still directory, then shows a small success or failure message. SetThumnailTexture
 * must run first, because it stores the URL that saving reads and resets the busy flag. The flag
 * is set when a save starts and is cleared only in MessagePopup, so only one save runs at a time.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// アルバム画像保存POPUPクラス
/// </summary>
public class AlbumDownloadPopup : MonoBehaviour
{
	
	/// <summary> メーカーフォルダへの保存 </summary>
	private const string VoltageFolder = "voltage";

	/// <summary> Love365フォルダへの保存 </summary>
	private const string PortalFolder = "Love 365";
	
	/// <summary>
	/// 保存処理
	/// </summary>
	private bool isRoll = false;

	/// <summary>
	/// 画像URL
	/// </summary>
	private string downloadUrl = string.Empty;

	private StillSaveController controller;
	private void Start()
	{
		controller = gameObject.AddComponent<StillSaveController>();
		transform.Find("PopupBackGround/SaveButton/Label").GetComponent<UILabel>().text = Message.SaveAlbumImage;
	}

	/// <summary>
	/// 画像保存
	/// </summary>
	public void OnSaveButton()
	{
		// Ignores presses while a save is running, until the download callback reaches
		// MessagePopup.
		if(isRoll) return;
		isRoll = true;
		
		DownloadResource();
	}

	/// <summary>
	/// サムネイル画像設定
	/// </summary>
	public void SetThumnailTexture(string textureUrl, bool isButton = true)
	{
		// Passing false hides the save button, which leaves a view-only popup.
		if(!isButton) transform.Find("PopupBackGround/SaveButton").gameObject.SetActive(false);
		isRoll = false;
		downloadUrl = textureUrl;
		Transform thumbnailObj = this.transform.Find("PopupBackGround/ThumbnailTexture");
		UITexture storyTexture = thumbnailObj.GetComponent<UITexture>();
		StartCoroutine(CommonWebRequest.Texture(textureUrl,
			(Texture2D texture) =>
			{
				storyTexture.mainTexture = texture;
			}));
	}
	

	/// <summary>
	/// 画像保存
	/// </summary>
	private void DownloadResource()
	{
		// The saved file is named after the last path segment of the URL.
		string fileName = Path.GetFileName(downloadUrl)??"";
		string filePath = new ResourceStill().LocalDir+"/"+fileName;
		StartCoroutine(
			CommonWebRequest.Download(
				url: downloadUrl,
				savePath: filePath,
				callback: (bool info) =>
				{
					if (info)
					{
						// A successful download is passed to MediaScan before the success message
						// is shown.
						new ResourceStill().MediaScan(filePath);
						MessagePopup(true);
					}
					else
					{
						MessagePopup(false);
					}
				}
			)
		);
	    Debug.Log("=====save path:"+ filePath);
	    Debug.Log("=====save downloadUrl:"+ downloadUrl);
	    Debug.Log("=====save filename:"+ fileName);
	}

	private void StillSave()
	{
		controller.StillUrl = downloadUrl;
		// Sends the controller's result to the same message popup, which also clears the busy
		// flag.
		controller.Callback = (bool result) =>
		{
			if (result)
			{
				MessagePopup(true);
			}
			else
			{
			    MessagePopup(false);
			}
		};
		controller.OnSaveButton();
	}
	
	/// <summary>
	///   閉じる
	/// </summary>
	public void OnCloseButton()
	{
		CommonPopupManager.ClosePopup();
	}
	
	/// <summary>
	/// 簡易メッセージポップアップ
	/// </summary>
	private void MessagePopup(bool isSuccess)
	{
		if (isSuccess)
		{
		  CommonPopupManager.ShowSmallPopupMessage(Message.SavedMessage, null, 20, null, false, false, "[0e1438]");
		}
		else
		{
		  CommonPopupManager.ShowSmallPopupMessage(Message.SaveFailedMessage, null, 20, null, false, false, "[0e1438]");
		}
	    // Clearing the flag here allows saving again after either outcome.
	    isRoll = false;
	}

}
