/*
 * Builds the gacha event list screen with two tabs, active events and back-number events, and
 * fills each tab from GachaEventListDao the first time it is shown. Awake caches scene objects and
 * picks the opening tab from SessionData. Start runs StartTask, which requests the list for
 * getTabDataType, clones a hidden template row for each DTO into that tab's grid, and then starts
 * the scene. Tab clicks go through ChangeTab, which fades the old grid out, resets the scroll
 * view, and then either reruns StartTask for a tab not yet fetched or fades in the grid already
 * built. Tapping a banner stores the gacha id and the current tab in SessionData before loading
 * the event top scene, so Awake can reopen that tab. The scene's BGM is played from a local cache,
 * or downloaded first if it is not cached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class GachaEventListSceneController : MonoBehaviour
{
	/// <summary>
	/// Cast to int and sent as get_list_type, so ACTIVE sends 0 and BACK_NUMBER sends 1.
	/// </summary>
	public enum TAB
	{
		ACTIVE,
		BACK_NUMBER
	}

	[Header("Header"), SerializeField]
	private GameObject BackSceneButton;

	[SerializeField]
	private GameObject DisplayChangeTab;

	[Header("BaseGrid"), SerializeField]
	private Transform ActiveGridParent;

	[SerializeField]
	private Transform BackNumberGridParent;

	/// <summary>
	/// Compared against ReleasePointDisplayFlag and ExchangeFlag on back-number DTOs.
	/// </summary>
	private const int FLAG_ON = 1;
	private const int FLAG_OFF = 0;

	/// <summary>
	/// Tab whose data StartTask requests next; set in Awake and again by ChangeTab before a fetch.
	/// </summary>
	private TAB getTabDataType;

	/// <summary>
	/// Tab whose grid is currently shown; set by CreateEventList, or by ChangeTab when it reuses a
	/// built grid, and saved to SessionData when a banner is tapped.
	/// </summary>
	private TAB nowDisplayTab;

	/// <summary>
	/// True while ChangeTab runs. It blocks overlapping switches and stops StartTask from
	/// restarting the scene during a switch.
	/// </summary>
	private bool isChanging;

	/// <summary>
	/// Per-tab record of whether the list was already fetched and built, so each tab's grid is
	/// created at most once.
	/// </summary>
	private Dictionary<TAB, bool> isGetTabData = new Dictionary<TAB, bool>();

	private Transform activeTab;

	private Transform backNumberTab;

	private Transform mGachaListScrollPanel;

	/// <summary>
	/// Captured in Awake together with scrollViewClipOffset; ChangeTab restores both so a newly
	/// shown tab starts at the top.
	/// </summary>
	private float scrollViewLocalPositionY;

	private Vector2 scrollViewClipOffset;

	private Color COLOR_PINK;
	private Color COLOR_WHITE;

	private Transform controllPanel;
	/// <summary>
	/// Template rows that CreateEventList clones once per DTO.
	/// </summary>
	private GameObject activeEventBaseObject;
	private GameObject backNumberEventBaseObject;

	void Awake()
	{
		CommonSceneManager.AwakeScene(Message.GachaEventListSceneName, SelectedFooterButtonType.MYROOM);

		StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ScreenView, "GachaEventListScene"));

		controllPanel = GameObject.Find("UIRoot/MainCamera/ControllPanel").transform;

		activeTab = DisplayChangeTab.transform.Find("Active");
		backNumberTab = DisplayChangeTab.transform.Find("BackNumber");

		activeEventBaseObject = controllPanel.Find("Panel/ActiveEventBase").gameObject;
		backNumberEventBaseObject = controllPanel.Find("Panel/BackNumberEventBase").gameObject;

		// A stored BACK_NUMBER (written by ShowEventDetail) opens that tab and then clears the
		// key. Any other value, or no value, opens ACTIVE.
		if (SessionData.Get<TAB>(SessionDataKey.GACHA_EVENT_LIST_SCENE_DISPLAY_TAB, TAB.ACTIVE).Equals(TAB.BACK_NUMBER))
		{
			getTabDataType = TAB.BACK_NUMBER;

			SessionData.Delete(SessionDataKey.GACHA_EVENT_LIST_SCENE_DISPLAY_TAB);
		}
		else
		{
			getTabDataType = TAB.ACTIVE;
		}

		// Both keys must exist before ChangeTab indexes the dictionary.
		isGetTabData.Add(TAB.ACTIVE, false);
		isGetTabData.Add(TAB.BACK_NUMBER, false);

		COLOR_PINK = GetColor("#CE5296FF");
		COLOR_WHITE = GetColor("#FFFFFF");

		mGachaListScrollPanel = GameObject.Find("UIRoot/MainCamera/ControllPanel/Panel").transform;

		scrollViewLocalPositionY = mGachaListScrollPanel.localPosition.y;

		scrollViewClipOffset = mGachaListScrollPanel.GetComponent<UIPanel>().clipOffset;

		// Needs activeTab, backNumberTab and both colours already set, because it labels the tabs
		// and calls changeTabColor.
		SetBasicObject();
	}

	private void SetBasicObject()
	{
		BackSceneButton.transform.Find("Label").GetComponent<UILabel>().text = Message.GachaEventListBackButton;
		// NGUI resolves the handler by method name, so OnBackButton and OnChangeDisplayTab must
		// stay public under these names.
		EventDelegate backSceneEvent = new EventDelegate(this, "OnBackButton");
		BackSceneButton.transform.GetComponent<UIEventTrigger>().onClick.Add(backSceneEvent);

		activeTab.Find("Label").GetComponent<UILabel>().text = Message.GachaEventListTabActive;
		EventDelegate changeTabActiveEvent = new EventDelegate(this, "OnChangeDisplayTab");
		// parameters[0] is the TAB argument of OnChangeDisplayTab; each tab button passes its own
		// value.
		changeTabActiveEvent.parameters[0].value = TAB.ACTIVE;
		activeTab.GetComponent<UIEventTrigger>().onClick.Add(changeTabActiveEvent);

		backNumberTab.Find("Label").GetComponent<UILabel>().text = Message.GachaEventListTabBackNumber;
		EventDelegate changeTabBackNumberEvent = new EventDelegate(this, "OnChangeDisplayTab");
		changeTabBackNumberEvent.parameters[0].value = TAB.BACK_NUMBER;
		backNumberTab.GetComponent<UIEventTrigger>().onClick.Add(changeTabBackNumberEvent);

		changeTabColor(getTabDataType);

		// BGM
		if (!string.IsNullOrEmpty (MyRoomDao.Bgm))
		{
			PlaySetBgm(MyRoomDao.Bgm);
		}
	}

	/// <summary>
	/// The selected tab gets a white label, the selected sprite and height 46; the other gets a
	/// pink label, the unselected sprite and height 37.
	/// </summary>
	private void changeTabColor(TAB selectTab = TAB.ACTIVE)
	{
		if (selectTab.Equals (TAB.ACTIVE)) {
			activeTab.Find("Label").GetComponent<UILabel> ().color = COLOR_WHITE;
			backNumberTab.Find("Label").GetComponent<UILabel> ().color = COLOR_PINK;
			activeTab.GetComponent<UISprite> ().spriteName = "gacha_event_tab_selected";
			backNumberTab.GetComponent<UISprite> ().spriteName = "gacha_event_tab_unselected";
			activeTab.GetComponent<UISprite> ().height = 46;
			backNumberTab.GetComponent<UISprite> ().height = 37;
		} else if (selectTab.Equals (TAB.BACK_NUMBER)) {
			activeTab.Find("Label").GetComponent<UILabel> ().color = COLOR_PINK;
			backNumberTab.Find("Label").GetComponent<UILabel> ().color = COLOR_WHITE;
			activeTab.GetComponent<UISprite> ().spriteName = "gacha_event_tab_unselected";
			backNumberTab.GetComponent<UISprite> ().spriteName = "gacha_event_tab_selected";
			activeTab.GetComponent<UISprite> ().height = 37;
			backNumberTab.GetComponent<UISprite> ().height = 46;
		}
	}

	void Start()
	{
		StartCoroutine(StartTask());
	}

	/// <summary>
	/// Runs for the first tab from Start and for each unfetched tab from ChangeTab. The DAO request
	/// must finish before CreateEventList reads GachaEventListDao.getMDtoList.
	/// </summary>
	private IEnumerator StartTask()
	{
		var sendDic = new Dictionary<string, object>();
		sendDic.Add("get_list_type", (int)getTabDataType);

		yield return StartCoroutine(GachaEventListDao.Using(sendDic));

		// Marked before building, so a later switch back to this tab reuses its grid instead of
		// fetching again.
		isGetTabData[getTabDataType] = true;

		yield return CreateEventList(getTabDataType);

		// These two calls also run each time ChangeTab fetches a new tab, not only on the first
		// load.
		ShowTutorial();

		HideFreeBadge();

		// During a tab switch the scene is already started, so StartScene only runs on the first
		// load.
		if (!isChanging)
		{
			StartCoroutine(CommonSceneManager.StartScene());
		}
	}

	private void ShowTutorial()
	{
		bool displayFlag = UserDao.GetDtoTutoriaDisplay(TutorialType.MyRoomGachaFirstTime);

		if (displayFlag)
		{
			// The close callback records the tutorial as seen through TutorialUpdateDao.
			GameObject tutorialPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Panel/Tutorial/TutorialIntroPanel"), () =>
			{
				StartCoroutine(TutorialUpdateDao.Using(TutorialType.MyRoomGachaFirstTime, true));
			});

			tutorialPopup.GetComponent<TutorialIntroPanel>().ShowPopup(2);
		}
	}

	/// <summary>
	/// Picks the grid and template for the tab, then clones one row per DTO. It waits 0.3 seconds
	/// before UIGrid.Reposition lays out the rows, then shows the grid.
	/// </summary>
	private IEnumerator CreateEventList(TAB createTab)
	{
		var index = 0;

		IList<GachaEventListDto> gachaDtoList = new List<GachaEventListDto>();

		gachaDtoList = GachaEventListDao.getMDtoList;

		Transform GridParent;
		GameObject cloneObject;

		if (createTab.Equals(TAB.ACTIVE))
		{
			GridParent = ActiveGridParent;
			cloneObject = activeEventBaseObject;
		}
		else if (createTab.Equals(TAB.BACK_NUMBER))
		{
			GridParent = BackNumberGridParent;
			cloneObject = backNumberEventBaseObject;
		}
		else
		{
			GridParent = ActiveGridParent;
			cloneObject = activeEventBaseObject;
		}

		// An empty ACTIVE list shows the Empty label; an empty BACK_NUMBER list just leaves the
		// grid empty.
		if (createTab.Equals(TAB.ACTIVE) && gachaDtoList.Count == 0)
		{
			GridParent.Find("Empty/EmptyLabel").GetComponent<UILabel>().text = Message.GachaEventListEmptyLabel;
			GridParent.Find("Empty").gameObject.SetActive(true);
		}

		// The template is enabled only while cloning, so every clone starts active, and it is
		// hidden again afterwards so it never appears in the list.
		cloneObject.SetActive(true);

		foreach (GachaEventListDto gachaDto in gachaDtoList)
		{
			var createObject = Instantiate(cloneObject, GridParent) as GameObject;

			CreateEventContainer(createObject, gachaDto, index, createTab);
			
			index ++;
		}

		cloneObject.SetActive(false);

		nowDisplayTab = createTab;

		yield return new WaitForSeconds(0.3f);
		GridParent.GetComponent<UIGrid> ().Reposition ();

		GridParent.gameObject.SetActive(true);
	}

	private void CreateEventContainer(GameObject createObject, GachaEventListDto gachaDto, int index, TAB createTab)
	{
		// Zero-padded index: 7 becomes "007" and 12 becomes "012".
		createObject.name = index.ToString().PadLeft(3, '0');
		// The banner texture loads lazily; its callback hides the Loading child and assigns the
		// texture.
		createObject.transform.Find("EventTexture").gameObject.AddComponent<LazyLoadTexture>().SetUrl(gachaDto.BannerImagePath, (texture)=>{
			createObject.transform.Find("EventTexture/Loading").gameObject.SetActive(false);
			createObject.transform.Find("EventTexture").GetComponent<UITexture>().mainTexture = texture;
		});

		createObject.transform.Find("CaptionBg/CaptionLabel").gameObject.GetComponent<UILabel>().text = gachaDto.Detail;

		if (createTab.Equals(TAB.ACTIVE))
		{
			var endDate = System.DateTime.Parse(gachaDto.EndDate);

			// Fills the end-time label with the parsed month, day, hour and minute.
			createObject.transform.Find("EndDateBg/EndDateLabel").GetComponent<UILabel>().text = string.Format(Message.GachaEventListEndDate, endDate.Month, endDate.Day, endDate.Hour, endDate.Minute);

			createObject.transform.Find("NewIcon").gameObject.SetActive(false);
			// NEW is shown unless HasKeyAndNullOrEmptyCheck reports the per-gacha key
			// GACHA_EVENT_LIST_ACTIVE_NEW_{MGachaId}.
			if (!VCPermanentData.HasKeyAndNullOrEmptyCheck(string.Format("GACHA_EVENT_LIST_ACTIVE_NEW_{0}", gachaDto.MGachaId)))
			{
				createObject.transform.Find("NewIcon").gameObject.SetActive(true);
			}

			createObject.transform.Find("FreeIcon").gameObject.SetActive(false);

			// GachaFree
			System.DateTime? FreeGachaStartDate = null;
			System.DateTime? DeviceFreeGachaStartDate = null;

			if (!string.IsNullOrEmpty(gachaDto.FreeGachaStartDate))
			{
				FreeGachaStartDate = System.DateTime.Parse(gachaDto.FreeGachaStartDate);
			}
			else
			{
				FreeGachaStartDate = null;
			}

			if (VCPermanentData.HasKeyAndNullOrEmptyCheck(string.Format("GACHA_EVENT_LIST_FREE_GACHA_START_DATE_{0}", gachaDto.MGachaId)))
			{
				DeviceFreeGachaStartDate = System.DateTime.Parse(VCPermanentData.GetData(string.Format("GACHA_EVENT_LIST_FREE_GACHA_START_DATE_{0}", gachaDto.MGachaId)));
			}
			else
			{
				DeviceFreeGachaStartDate = null;
			}

			// FREE is shown when the server gives a free start time and the device has none stored
			// for this gacha, or has stored an earlier one. A stored time equal to or later than
			// the server's hides it. FREE replaces NEW.
			if (FreeGachaStartDate != null)
			{
				if (DeviceFreeGachaStartDate == null || ((DeviceFreeGachaStartDate != null && FreeGachaStartDate != null) && DeviceFreeGachaStartDate < FreeGachaStartDate))
				{
					createObject.transform.Find("FreeIcon").gameObject.SetActive(true);

					if (createObject.transform.Find("NewIcon").gameObject.activeSelf)
					{
						createObject.transform.Find("NewIcon").gameObject.SetActive(false);
					}
				}
				else
				{
					createObject.transform.Find("FreeIcon").gameObject.SetActive(false);
				}
			}
			else
			{
				createObject.transform.Find("FreeIcon").gameObject.SetActive(false);
			}
		}
		else if (createTab.Equals(TAB.BACK_NUMBER))
		{
			// A back-number row shows ReleaseIcon only when ReleasePointDisplayFlag is 1.
			// ExchangeFlag 1 shows the release point. Otherwise it shows the end message, hides
			// the icon, greys the background, sets its width to 200 and moves the label to x 102.
			if (gachaDto.ReleasePointDisplayFlag == FLAG_ON)
			{
				createObject.transform.Find("ReleaseIcon").gameObject.SetActive(true);

				if (gachaDto.ExchangeFlag == FLAG_ON)
				{
					createObject.transform.Find("ReleaseIcon/ReleasePoint").GetComponent<UILabel>().text = string.Format(Message.GachaEventListReleasePoint, gachaDto.ReleasePoint.ToString());
				}
				else
				{
					createObject.transform.Find("ReleaseIcon/ReleasePoint").GetComponent<UILabel>().text = Message.GachaEventListGachaEnd;
					createObject.transform.Find("ReleaseIcon/ReleasePoint").localPosition = new Vector3(102, 0, 0);
					createObject.transform.Find("ReleaseIcon/Icon").gameObject.SetActive(false);
					createObject.transform.Find("ReleaseIcon/BackGround").GetComponent<UISprite>().color = Color.gray;
					createObject.transform.Find("ReleaseIcon/BackGround").GetComponent<UISprite>().width = 200;
				}
			}
			else
			{
				createObject.transform.Find("ReleaseIcon").gameObject.SetActive(false);
			}
		}

		EventDelegate tapEvent = new EventDelegate(this, "OnEventBanner");
		// Each banner passes its own MGachaId to OnEventBanner, which must stay public and take an
		// int.
		tapEvent.parameters[0].value = gachaDto.MGachaId;
		createObject.transform.Find("Button").GetComponent<UIEventTrigger>().onClick.Add(tapEvent);
	}

	public void OnEventBanner(int mGachaId)
	{
		ShowEventDetail(mGachaId);
	}

	private void ShowEventDetail(int mGachaId)
	{
		// Old values are deleted before the new gacha id and the current tab are stored for the
		// next scene and for the return to this one.
		SessionData.Delete(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID);
		SessionData.Delete(SessionDataKey.GACHA_EVENT_LIST_SCENE_DISPLAY_TAB);

		SessionData.Set<int>(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, mGachaId);
		SessionData.Set<TAB>(SessionDataKey.GACHA_EVENT_LIST_SCENE_DISPLAY_TAB, nowDisplayTab);

		StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
	}

	public void OnChangeDisplayTab(TAB nextTab)
	{
		StartCoroutine(ChangeTab(nextTab));
	}

	/// <summary>
	/// Ignored while another switch is running, or when the requested tab is already shown.
	/// </summary>
	private IEnumerator ChangeTab(TAB nextTab)
	{
		if (isChanging)
		{
			yield break;
		}

		if (nextTab.Equals(nowDisplayTab))
		{
			yield break;
		}

		isChanging = true;

		Transform nowTabObject;
		Transform nextTabObject;

		if (nextTab.Equals(TAB.ACTIVE))
		{
			nowTabObject = BackNumberGridParent.transform;
			nextTabObject = ActiveGridParent.transform;
		}
		else if (nextTab.Equals(TAB.BACK_NUMBER))
		{
			nowTabObject = ActiveGridParent.transform;
			nextTabObject = BackNumberGridParent.transform;
		}
		else
		{
			nowTabObject = BackNumberGridParent.transform;
			nextTabObject = ActiveGridParent.transform;
		}

		// Both grid parents need TweenAlpha and UIWidget components. The old grid is hidden only
		// after its fade-out duration has passed.
		var invisibleTween = nowTabObject.GetComponent<TweenAlpha>() as TweenAlpha;
		invisibleTween.from = 1;
		invisibleTween.to = 0;
		invisibleTween.ResetToBeginning();
		invisibleTween.PlayForward();

		yield return new WaitForSeconds(invisibleTween.duration);

		nowTabObject.gameObject.SetActive(false);
		changeTabColor(nextTab);

		// Reset Position
		mGachaListScrollPanel.GetComponent<UIScrollView>().DisableSpring();
		mGachaListScrollPanel.localPosition = new Vector3(mGachaListScrollPanel.localPosition.x, scrollViewLocalPositionY, mGachaListScrollPanel.localPosition.z);
		mGachaListScrollPanel.GetComponent<UIPanel>().clipOffset = scrollViewClipOffset;

		// For an unfetched tab, StartTask builds and activates the grid, and CreateEventList sets
		// nowDisplayTab. Alpha 0 first keeps it invisible until the fade-in. A tab that was
		// already built is reactivated and faded in, then recorded as shown.
		if (!isGetTabData[nextTab])
		{
			nextTabObject.GetComponent<UIWidget>().alpha = 0;

			getTabDataType = nextTab;

			yield return StartCoroutine(StartTask());

			var visibleTween = nextTabObject.GetComponent<TweenAlpha>() as TweenAlpha;
			visibleTween.from = 0;
			visibleTween.to = 1;
			visibleTween.ResetToBeginning();
			visibleTween.PlayForward();

			yield return new WaitForSeconds(visibleTween.duration);
		}
		else
		{
			nextTabObject.GetComponent<UIWidget>().alpha = 0;
			nextTabObject.gameObject.SetActive(true);

			var visibleTween = nextTabObject.GetComponent<TweenAlpha>() as TweenAlpha;
			visibleTween.from = 0;
			visibleTween.to = 1;
			visibleTween.ResetToBeginning();
			visibleTween.PlayForward();

			yield return new WaitForSeconds(visibleTween.duration);

			nowDisplayTab = nextTab;
		}

		isChanging = false;
	}

	public void OnBackButton()
	{
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
	}

	/// <summary>
	/// Parses an HTML colour string, used for the tab label colours.
	/// </summary>
	private Color GetColor(string colorCode)
	{
		Color loadColor;

		ColorUtility.TryParseHtmlString(colorCode, out loadColor);

		return loadColor;
	}

	/// <summary>
	/// Stores HomeDao's free gacha start time under FREE_GACHA_START_DATE and clears the footer's
	/// free flag in SessionData. It runs on every StartTask.
	/// </summary>
	private void HideFreeBadge()
	{
		System.DateTime? FreeGachaStartDate = null;

		if (!string.IsNullOrEmpty(HomeDao.FreeGachaStartDate))
		{
			FreeGachaStartDate = System.DateTime.Parse(HomeDao.FreeGachaStartDate);
		}

		// MenuのFree表示をしないための日付登録
		VCPermanentData.SetData("FREE_GACHA_START_DATE", FreeGachaStartDate.ToString());
		SessionData.Set(SessionDataKey.FOOTER_GACHA_FREE_FLAG, false);
	}

	// BGM
	private void PlaySetBgm(string bgmurl)
	{
		if (string.IsNullOrEmpty(bgmurl))
		{
			return;
		}
		LocalBgmPlay(bgmurl);
	}

	private bool isDlError;

	VCSoundUtility.BGMOption option = new VCSoundUtility.BGMOption();

	public void LocalBgmPlay(string bgmurl)
	{
		// Drops any query after "?", so "a/b.ogg?v=2" becomes "a/b.ogg", cached under persistent
		// path/Audio/BGM/MyRoom/a/b.ogg because the enums print their names.
		List<string> _bgmurl = StringUtility.StringToList(bgmurl, "?");
		string bgmPath = FileUtility.CACHE_TYPE.MyRoom + "/" + _bgmurl[0];
		string fullPath = string.Format("{0}/{1}/{2}/{3}", VCPlugin.GetPersistentDataPath(), "Audio", VCSoundUtility.SoundType.BGM, bgmPath);

		// A cached file plays looping at once. Otherwise the URL from MasterDao.SetPathUrl is
		// downloaded, and nothing plays if that URL is empty.
		if (System.IO.File.Exists(fullPath))
		{
			option.isLoop = true;
			VCSoundUtility.Play(bgmPath, VCSoundUtility.SoundType.BGM, option);
		}
		else
		{
			string url = MasterDao.SetPathUrl(_bgmurl[0]);

			if (string.IsNullOrEmpty(url))
			{
				return;
			}

			StartCoroutine(DownloadBgm(_bgmurl[0], fullPath));
		}
	}

	/// <summary>
	/// Writes the file to fullPath, waits 0.5 seconds, then plays it looping unless the download
	/// callback reported failure through isDlError.
	/// </summary>
	public IEnumerator DownloadBgm(string bgmurl, string fullPath)
	{
		// BGM取得
		string url = MasterDao.SetPathUrl(bgmurl);
		string bgmPath = FileUtility.CACHE_TYPE.MyRoom + "/" + bgmurl;

		var process = CommonWebRequest.Download(url, fullPath, (result) =>
		{
			if (!result)
			{
				isDlError = true;
			}
		}, true);

		// Steps the download enumerator by hand once per frame; its yielded values are discarded
		// rather than waited on.
		while (process.MoveNext())
		{
			yield return null;
		}

		yield return new WaitForSeconds(0.5f);

		if (!isDlError)
		{
			option.isLoop = true;
			VCSoundUtility.Play(bgmPath, VCSoundUtility.SoundType.BGM, option);
		}

		yield break;
	}
}
