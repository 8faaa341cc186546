/*
 * Shows a popup with a thumbnail and a grid of touch buttons, each of which plays a voice line
 * with a caption. SetTouchVoiceInfoDto wires each button's click to OnTouchVoiceButton with that
 * entry's file name and comment. A click runs DownloadVoice, which fetches the file from
 * MasterDao.SRC_DOMAIN into the persistent-data Audio folder only when it is not already there.
 * LoadClip then reads the file and PlayAudio plays it. Playback goes through one static
 * AudioSource on a GameObject kept across scene loads, so a new voice replaces the current one,
 * and closing the popup destroys it.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
using SolteDor.Core;

public class TouchVoicePopup : MonoBehaviour
{
	#region Const Define

	private const string RESOURCE_DIR = "TouchVoice";

	#endregion

	#region Field
	private bool isRoll = false;

	private string downloadUrl = string.Empty;

	private const float DEFAULT_VOLUME = 0.5f;
	/// <summary>
	/// PlayerPrefs key read on every play; when it is unset the volume falls back to 0.5.
	/// </summary>
	private const string voiceVolumeKey = "voice_volume";

	/// <summary>
	/// Shared by every instance: created on the first successful play when none exists, reused
	/// while it lives, and destroyed by VoiceEnd.
	/// </summary>
	public static GameObject voiceObj;
	public static AudioSource audioSource;

	#endregion

	#region Unity Event Method
	void Start()
	{
	}
	
	#endregion

	#region Touch Button Event Method
	public void OnCloseButton()
	{
		//ここでExecVoice中ならVoice再生を止める
		if (voiceObj != null)
		{
			// A wait of 0 destroys the player right away, which stops the voice before the popup
			// closes.
			VoiceEnd(voiceObj, 0.0f);
	}

		CommonPopupManager.ClosePopup();
	}

	#endregion

	#region Other Method

	/**
	 * プレートのテクスチャ取得(WWWで取得の為コルーチン)
	 */
	public void SetThumnailTexture(string textureUrl)
	{
		isRoll = false;
		downloadUrl = textureUrl;

		Transform thumbnailTextureTransform = transform.Find("PopupBackGround/ThumbnailTexture");
		UITexture storyTexture = thumbnailTextureTransform.GetComponent<UITexture>();

		// The texture arrives asynchronously, and the lambda captures storyTexture so it is
		// assigned when the request completes.
		StartCoroutine(CommonWebRequest.Texture(textureUrl, (Texture2D texture) =>
		{
			// UITextureのmainTextureを格納
			storyTexture.mainTexture = texture;
		}, 0, 0));
	}

	public void SetTouchVoiceInfoDto(IList<TouchVoiceInfoDto> touchVoiceInfoList)
	{
		foreach (TouchVoiceInfoDto touchVoiceInfoDto in touchVoiceInfoList)
		{
			// EventDelegate binds by method name, so OnTouchVoiceButton must stay public with its
			// two string parameters in this order; parameters[0] and [1] fill them.
			EventDelegate eventDelegate = new EventDelegate(this, "OnTouchVoiceButton");
			eventDelegate.parameters[0].value = touchVoiceInfoDto.VoiceFileName;
			eventDelegate.parameters[1].value = touchVoiceInfoDto.DisplayComment;

			//TouchPositionの場所に子のUIEventTriggerが存在する前提のランダムタッチ
			GameObject obj = transform.Find(string.Format("PopupBackGround/TouchVoiceGrid/TouchVoiceButton{0}", touchVoiceInfoDto.TouchPosition)).gameObject;
			UIEventTrigger uiEvent = obj.GetComponent<UIEventTrigger>();
			// Adds without clearing, so each call stacks another delegate on the same button.
			uiEvent.onClick.Add(eventDelegate);
		}
	}

	/*
	* ボタン押下でPlay
	*/
	public void OnTouchVoiceButton(string voiceFileName, string displayComment)
	{
		StartCoroutine(DownloadVoice(voiceFileName, (AudioClip AudioClip) =>
		{
			PlayAudio(AudioClip, displayComment);
		}));
	}

	 public void PlayAudio(AudioClip audioClip, string displayComment)
	{
		if (audioClip != null)
		{
			// When LoadAudioData returns false, the clip data could not be loaded, and nothing is
			// shown or played.
			bool isDecom = audioClip.LoadAudioData();
			if (isDecom)
			{
				//デバッグ文言表示
				transform.Find("PopupBackGround/TouchVoiceCommentBg").gameObject.SetActive(true);
				transform.Find("PopupBackGround/TouchVoiceCommentBg/Label").gameObject.GetComponent<UILabel>().text = displayComment;

				//コメント表示の上書き(既存のものあれば上書き処理)
				if (voiceObj != null)
				{
					// A voice object already exists, so the pending hide is cancelled to keep the
					// caption up; the Invoke below restarts the timer for the new clip.
					CancelInvoke("CommentBgDisable");
				}
				else
				{
					voiceObj = new GameObject(RESOURCE_DIR);
					audioSource = (AudioSource)voiceObj.AddComponent<AudioSource>();
					// Kept across scene loads so it can outlive this popup until VoiceEnd destroys
					// it.
					DontDestroyOnLoad(voiceObj);
				}
				audioSource.volume = PlayerPrefs.GetFloat(voiceVolumeKey, DEFAULT_VOLUME);
				
				audioSource.clip = audioClip;
				audioSource.Play();
				
				// Hides the caption once the clip's length in seconds has passed, e.g. a
				// 2.5-second clip hides it 2.5 seconds after Play.
				Invoke("CommentBgDisable", audioClip.length);
			}
		}
	}

	public void VoiceEnd(GameObject voiceObj, float waitTime)
	{
		//デバッグ文言で使用したCommentを非表示
		Invoke("CommentBgDisable", waitTime);

		Destroy(voiceObj, waitTime);
	}

	private void CommentBgDisable()
	{
		transform.Find("PopupBackGround/TouchVoiceCommentBg").gameObject.SetActive(false);
	}

	/// <summary>
	/// ボイスのダウンロード（ローカルに無かったらダウンロード）
	/// </summary>
	/// <param name="voiceFileName">ボイスファイル名</param>
	/// <param name="callback">ダウンロード完了時に呼ばれるコールバック</param>
	public IEnumerator DownloadVoice(string voiceFileName, Action<AudioClip> callback)
	{
		string savePath = string.Format("{0}/{1}/{2}/{3}", VCPlugin.GetPersistentDataPath(), "Audio", RESOURCE_DIR, voiceFileName);
		if (!File.Exists(savePath))
		{
			// ボイスのURLを作成
			string url = MasterDao.SRC_DOMAIN + voiceFileName;
			IEnumerator process = Download(url, savePath, (bool result) =>
			{
			});
			
			// Steps the download by hand, one step per frame, so LoadClip below starts only after
			// it ends; the result is not checked, so if the file is still missing, LoadClip finds
			// nothing.
			while (process.MoveNext())
			{
				yield return null;
			}
		}
		
		StartCoroutine(LoadClip(voiceFileName, (AudioClip AudioClip) =>
		{
			callback.Invoke(AudioClip);
		}));
	}

	public IEnumerator LoadClip(string voiceFileName, Action<AudioClip> callback)
	{
		string path = string.Format("{0}/{1}/{2}/{3}", VCPlugin.GetPersistentDataPath(), "Audio", RESOURCE_DIR, voiceFileName);
			
		// With no file the callback is never invoked, so PlayAudio does not run and nothing plays.
		if (!File.Exists(path))
		{
			yield return null;
		}
		else
		{
			using (WWW www = new WWW("file:" + path))
			{
				yield return www;
				// The file: URL lets WWW read the local file, and the clip is returned in its
				// compressed form.
				callback(www.GetAudioClipCompressed());
			}
		}
	}

	/// <summary>
	/// Drives VCDownloadUtility.StartDownload to completion, one step per frame, and reports
	/// success or failure through the optional callback once progress reports the end.
	/// </summary>
	public static IEnumerator Download(string url, string savePath, Action<bool> callback)
	{
		// ダウンロード中フラグをON
		bool isDone = false;
		isDone = false;

		// ダウンロードを開始
		IEnumerator process = VCDownloadUtility.StartDownload(url, savePath,
			(VCDownloadRequest.ProgressInfo progress) =>
		{
			if (progress.IsEndDownload())
			{
				if (progress.GetResult() == VCDownloadResult.Success)
				{
					if (callback != null)
					{
						callback(true);
					}
					isDone = true;
				}
				else
				{
					if (callback != null)
					{
						callback(false);
					}
					isDone = false;
				}
			}
		});
		
		while (process.MoveNext())
		{
			yield return null;
		}
	}
	#endregion
}
