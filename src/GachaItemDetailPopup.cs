/*
 * Fills an item detail popup from item data and wires its single GoButton to an action that
 * depends on the item type: play a story, open an illustration or room background download, play a
 * BGM track, or open the closet. Data arrives either directly through ShowItemDetailPopup or
 * through ShowItemDetailPopupTask, which stores its arguments in fields, waits for
 * ItemDetailDao.Using and then calls ShowItemDetailPopup with fixed defaults. Items not yet
 * obtained get a mask and a disabled button. For BGM, a previous track can be restarted through
 * PlaySetBgm and LocalBgmPlay, which play a cached file or download it first with DownloadBgm.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class GachaItemDetailPopup : MonoBehaviour
{
	private const int FLAG_ON = 1;
	private const int FLAG_OFF = 0;
	private const int STORY_THUMBNAIL_SIZE = 132;
	private int mGetItemId;
	/// <summary>
	/// Obtained state from the caller; StartTask counts only FLAG_ON (1) as obtained.
	/// </summary>
	private int releaseFlag;
	/// <summary>
	/// Read by ShowItemDetailPopup to choose the trial label for BGM items; only
	/// ShowItemDetailPopupTask sets it.
	/// </summary>
	private bool bgmTrialFlag;
	private string beforeBgmFile;
	private bool squareFlag;
	private bool isClose;
	/// <summary>
	/// Set by the DownloadBgm callback when a download reports failure, which then skips playback.
	/// </summary>
	private bool isDlError;
	/// <summary>
	/// Shared play options; both play paths set isLoop before playing.
	/// </summary>
	private VCSoundUtility.BGMOption option = default(VCSoundUtility.BGMOption);



	public GachaItemDetailPopup()
	{
	}

	public void ShowItemDetailPopupTask(int closetMGetItemId, int closetReleaseFlag, bool closetBgmTrialFlag = false, string callbackBgmFile = "")
	{
		mGetItemId = closetMGetItemId;
		releaseFlag = closetReleaseFlag;
		bgmTrialFlag = closetBgmTrialFlag;
		beforeBgmFile = callbackBgmFile;
		StartCoroutine(StartTask());
	}

	private IEnumerator StartTask()
	{
		// Waits for ItemDetailDao to load the item before its properties are read.
		yield return StartCoroutine(ItemDetailDao.Using(mGetItemId));
		int itemType = ItemDetailDao.ItemType;
		string itemName = ItemDetailDao.ItemName;
		string itemDetails = ItemDetailDao.ItemDetails;
		string imgUrl = ItemDetailDao.GetItemImageUrl;
		bool getFlag = releaseFlag == FLAG_ON;
		string downloadFileUrl = ItemDetailDao.GetDownloadFileUrl;
		int gstoryId = ItemDetailDao.MGstoryId;
		// Fixed values for this path: rate 1 shows no rare frame. With the closet button off,
		// closet items (types 16 and 17) get a hidden GoButton, so charaId and the membership
		// flags have no effect here.
		bool isDisplayClosetButton = false;
		int rate = 1;
		int charaId = 0;
		bool isMyroomMember = true;
		bool isCharaRelease = false;
		ShowItemDetailPopup(itemType, getFlag, itemName, itemDetails, imgUrl, gstoryId, downloadFileUrl, rate, charaId, isMyroomMember, isCharaRelease, isDisplayClosetButton, beforeBgmFile);
	}

	public void ShowItemDetailPopup(int itemType, bool getFlag, string itemName, string itemDetails, string imgUrl, int gstoryId, string downloadFileName, int rate, int charaId, bool isMember, bool isCharaRelease, bool isDisplayClosetButton = false, string beforeBgmFile = "")
	{
		((Component)transform.Find("ItemName")).GetComponent<UILabel>().text = itemName;
		// Without an image URL the loading indicator is hidden at once; with one, LazyLoadTexture
		// calls back with the texture, which then replaces the loading indicator and shows the
		// frame.
		if (!string.IsNullOrEmpty(imgUrl))
		{
			((Component)transform.Find("ItemIcon")).gameObject.AddComponent<LazyLoadTexture>().SetUrl(imgUrl, delegate(Texture2D texture)
			{
				((Component)transform.Find("ItemIcon/Loading")).gameObject.SetActive(false);
				((Component)transform.Find("ItemIcon")).GetComponent<UITexture>().mainTexture = (texture);
				int num = texture.width;
				int num2 = texture.height;
				// Landscape images are cropped to a centred square. For 400x300, the UV width is
				// 300/400 = 0.75, and the offset of (400-300)/2 = 50 pixels gives x = 0.125; the
				// widget is then set to 132x132. Square or portrait images keep the full UV rect
				// and size.
				if (num > num2)
				{
					float width = (float)num2 / (float)num;
					int num3 = (num - num2) / 2;
					float x = (float)num3 / (float)num;
					((Component)transform.Find("ItemIcon")).GetComponent<UITexture>().uvRect = new UnityEngine.Rect(x, 0f, width, 1f);
					((Component)transform.Find("ItemIcon")).GetComponent<UITexture>().width = (STORY_THUMBNAIL_SIZE);
					((Component)transform.Find("ItemIcon")).GetComponent<UITexture>().height = (STORY_THUMBNAIL_SIZE);
					squareFlag = true;
				}
				((Component)transform.Find("ItemIcon/FrameAndBg")).gameObject.SetActive(true);
			});
		}
		else
		{
			((Component)transform.Find("ItemIcon/Loading")).gameObject.SetActive(false);
		}
		// rate 2 shows the rare frame and rate 3 the super rare frame; other values show neither.
		if (rate == 2)
		{
			((Component)transform.Find("ItemIcon/RareFrame")).gameObject.SetActive(true);
		}
		else if (rate == 3)
		{
			((Component)transform.Find("ItemIcon/SuperRareFrame")).gameObject.SetActive(true);
		}
		((Component)transform.Find("ItemDetail")).GetComponent<UILabel>().text = itemDetails;
		// Each branch binds its target method by name, and NGUI fills that method's arguments from
		// parameters by index, so the values must follow the target's parameter order. Item types
		// not listed here get no click handler.
		if (itemType == 1)
		{
			EventDelegate eventDelegate2 = new EventDelegate(this, "OnStoryButton");
			eventDelegate2.parameters[0].value = gstoryId;
			((Component)transform.Find("GoButton")).GetComponent<UIEventTrigger>().onClick.Add(eventDelegate2);
			((Component)transform.Find("GoButton/Label")).GetComponent<UILabel>().text = Message.GachaItemDetailStory;
		}
		else if (itemType == 2)
		{
			EventDelegate eventDelegate3 = new EventDelegate(this, "OnIllustButton");
			eventDelegate3.parameters[0].value = downloadFileName;
			((Component)transform.Find("GoButton")).GetComponent<UIEventTrigger>().onClick.Add(eventDelegate3);
			((Component)transform.Find("GoButton/Label")).GetComponent<UILabel>().text = Message.GachaItemDetailIllust;
		}
		else if (itemType == 8)
		{
			EventDelegate eventDelegate6 = new EventDelegate(this, "OnBgmButton");
			eventDelegate6.parameters[0].value = downloadFileName;
			eventDelegate6.parameters[1].value = beforeBgmFile;
			((Component)transform.Find("GoButton")).GetComponent<UIEventTrigger>().onClick.Add(eventDelegate6);
			((Component)transform.Find("GoButton/Label")).GetComponent<UILabel>().text = bgmTrialFlag ? Message.GachaItemDetailBgmTrial : Message.GachaItemDetailBgm;
		}
		else if (itemType == 18)
		{
			EventDelegate eventDelegate7 = new EventDelegate(this, "OnMyroomBgButton");
			eventDelegate7.parameters[0].value = downloadFileName;
			((Component)transform.Find("GoButton")).GetComponent<UIEventTrigger>().onClick.Add(eventDelegate7);
			((Component)transform.Find("GoButton/Label")).GetComponent<UILabel>().text = Message.GachaItemDetailBackground;
		}
		else if (itemType == 16 || itemType == 17)
		{
			// The closet action is offered only when the caller asks for it; otherwise the button
			// is hidden.
			if (isDisplayClosetButton)
			{
				EventDelegate eventDelegate8 = new EventDelegate(this, "OnOpenClosetButton");
				eventDelegate8.parameters[0].value = charaId;
				eventDelegate8.parameters[1].value = itemType;
				eventDelegate8.parameters[2].value = isMember;
				eventDelegate8.parameters[3].value = isCharaRelease;
				((Component)transform.Find("GoButton")).GetComponent<UIEventTrigger>().onClick.Add(eventDelegate8);
				((Component)transform.Find("GoButton/Label")).GetComponent<UILabel>().text = Message.GachaItemDetailCloset;
			}
			else
			{
				((Component)transform.Find("GoButton")).gameObject.SetActive(false);
			}
		}
		// Runs after the type branch, so for items not obtained, the masked icon and the grayed
		// button with a disabled collider override whatever handler was added.
		if (!getFlag)
		{
			((Component)transform.Find("ItemIcon/Mask")).gameObject.SetActive(true);
			((Component)transform.Find("GoButton")).GetComponent<UISprite>().color = UnityEngine.Color.gray;
			((Collider)((Component)transform.Find("GoButton")).GetComponent<BoxCollider>()).enabled = false;
		}
		else
		{
			((Component)transform.Find("ItemIcon/Mask")).gameObject.SetActive(false);
		}
	}

	public void OnOpenClosetButton(int charaId, int itemType, bool isMember, bool isCharaRelease)
	{
		// Membership is checked before character release, so a non-member sees the subscription
		// notice even when the character is also not released.
		if (!isMember)
		{
			GameObject gameObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaItemDetailNoticePopup"), null);
			gameObject.GetComponent<GachaItemDetailNoticePopup>().ShowPopup(GachaItemDetailNoticePopup.NOTICE_TYPE_NOMEMBER, 0);
		}
		else if (!isCharaRelease)
		{
			GameObject gameObject2 = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaItemDetailNoticePopup"), null);
			gameObject2.GetComponent<GachaItemDetailNoticePopup>().ShowPopup(GachaItemDetailNoticePopup.NOTICE_TYPE_NORELEASE, charaId);
		}
		else
		{
			// DEFAULT stays only for item types other than 16 and 17, and ShowItemDetailPopup
			// binds this method for those two types alone.
			MyRoomClosetPopup.TAB cLOSET_POPUP_TAB = MyRoomClosetPopup.TAB.DEFAULT;
			if (itemType == 16)
			{
				cLOSET_POPUP_TAB = MyRoomClosetPopup.TAB.DRESS_TAB;
			}
			else if (itemType == 17)
			{
				cLOSET_POPUP_TAB = MyRoomClosetPopup.TAB.COMMENT_PACK_TAB;
			}
			GameObject gameObject3 = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomClosetPopup"), null);
			gameObject3.GetComponent<MyRoomClosetPopup>().ShowClosetPopup(charaId, cLOSET_POPUP_TAB);
		}
	}

	public void OnBgmButton(string downloadFileName, string callbackBgmFile)
	{
		// Splits the file name at '?' and uses the first piece as the local track name.
		List<string> list = StringUtility.StringToList(downloadFileName, "?");
		// The callback given to the BGM popup restarts callbackBgmFile through PlaySetBgm when one
		// was supplied.
		GameObject gameObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/BgmPlayPopup"), delegate
		{
			if (!string.IsNullOrEmpty(callbackBgmFile))
			{
				this.PlaySetBgm(callbackBgmFile);
			}
		});
		gameObject.GetComponent<BgmPlayPopup>().LocalBgmPlay(list[0], BgmPlayPopup.DIRECTORY_TYPE.MYROOM);
	}

	public void OnIllustButton(string downloadFileName)
	{
		GameObject gameObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/AlbumDownloadPopup"), null);
		// Illustrations and room backgrounds share AlbumDownloadPopup and differ only in this
		// flag: true here, false in OnMyroomBgButton.
		gameObject.GetComponent<AlbumDownloadPopup>().SetThumnailTexture(downloadFileName, true);
	}

	public void OnMyroomBgButton(string downloadFileName)
	{
		GameObject gameObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/AlbumDownloadPopup"), null);
		gameObject.GetComponent<AlbumDownloadPopup>().SetThumnailTexture(downloadFileName, false);
	}

	public void OnStoryButton(int gstoryId)
	{
		// Closes this popup and stores the replay flag and story id in session data before
		// StoryScene is loaded.
		CommonPopupManager.ClosePopup();
		SessionData.Set(SessionDataKey.GACHA_ITEM_DETAIL_STORY_PLAY_FLAG, FLAG_ON);
		SessionData.Set(SessionDataKey.STORY_GSTORY_ID, gstoryId);
		// Novel stories set the novel play mode before loading StoryScene.
		if (MasterDao.MNovelDao != null && MasterDao.MNovelDao.isNovel(gstoryId))
		{
			SessionData.Set(SessionDataKey.PLAY_MODE, ScriptEngine.PlaySetting.E_PlayMode.novel);
			base.StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
		}
		else
		{
			base.StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
		}
	}

	public void OnCloseButton()
	{
		// isClose makes ClosePopup run at most once per popup.
		if (this.isClose)
		{
			return;
		}
		CommonPopupManager.ClosePopup();
		this.isClose = true;
	}

	private void PlaySetBgm(string bgmurl)
	{
		if (string.IsNullOrEmpty(bgmurl)) return;
		LocalBgmPlay(bgmurl);
	}

	public void LocalBgmPlay(string bgmurl)
	{
		List<string> bgmNameList = StringUtility.StringToList(bgmurl, "?");
		// The cache path is built from enum names: track a.mp3 gives MyRoom/a.mp3 under
		// <persistent data>/Audio/BGM/. The relative bgmPath is what VCSoundUtility.Play receives.
		string bgmPath = FileUtility.CACHE_TYPE.MyRoom + "/" + bgmNameList[0];
		string fullPath = string.Format("{0}/{1}/{2}/{3}", VCPlugin.GetPersistentDataPath(), "Audio", VCSoundUtility.SoundType.BGM, bgmPath);
		if (System.IO.File.Exists(fullPath))
		{
			option.isLoop = true;
			VCSoundUtility.Play(bgmPath, VCSoundUtility.SoundType.BGM, option);
		}
		else
		{
			// When the file isn't cached, the download starts only if MasterDao can build a URL
			// for the name; otherwise nothing plays.
			var url = MasterDao.SetPathUrl(bgmNameList[0], MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
			if (string.IsNullOrEmpty(url))
			{
				return;
			}
			StartCoroutine(DownloadBgm(bgmNameList[0], fullPath));
		}
	}

	public IEnumerator DownloadBgm(string bgmurl, string fullPath)
	{
		// Builds the URL and relative path again from the bare track name, matching what
		// LocalBgmPlay computed.
		var url = MasterDao.SetPathUrl(bgmurl, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
		string bgmPath = FileUtility.CACHE_TYPE.MyRoom + "/" + bgmurl;
		var process = CommonWebRequest.Download(url, fullPath, (result) =>
		{
			if (!result)
			{
				isDlError = true;
			}
		}, true);
		// Steps the download enumerator by hand, one MoveNext per frame, until it finishes.
		while (process.MoveNext())
		{
			yield return null;
		}

		// Waits half a second after the download, then checks isDlError and plays the cached file
		// with looping on.
		yield return new WaitForSeconds(0.5f);

		if (!isDlError)
		{
			option.isLoop = true;
			VCSoundUtility.Play(bgmPath, VCSoundUtility.SoundType.BGM, option);
		}
	}

}
