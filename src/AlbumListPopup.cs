/*
 * Shows one title's album entries as a scrollable grid of buttons, with a Main and a Special tab,
 * a character filter pulldown and an All/Owned pulldown. SetAlbumList reads the saved tab, filter
 * and sort from SessionData and fills both pulldowns. It then starts SetPopupAlbum, which waits
 * for AlbumDao to load the title's albums before hooking the pulldown events and building the grid
 * through SelectTab. Each filter, sort and tab change is written back to SessionData, and the grid
 * builders read those saved values, so SessionData must be updated before the grid is rebuilt.
 * Tapping a button opens an image preview, plays a movie, or closes the popup to show a locked
 * story.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class AlbumListPopup : MonoBehaviour
{
	[SerializeField]
	private Transform scrollPanel;
	[SerializeField]
	private Transform conditionPanel;
	/// <summary>
	/// Only the movie value changes behaviour here, where it is compared with the integer
	/// AlbumDto.AlbumType.
	/// </summary>
	public enum ALBUMTYPE{
		ALBUM_TYPE_STILL = 1,
		ALBUM_TYPE_MOVIE = 2,
		ALBUM_TYPE_VOICE = 3,
		ALBUM_TYPE_LIVE2D = 4,
	};

	public enum SORT{
		ALL = 0,
		POSSEESION = 1,
	};
	/// <summary>
	/// The order must match the SORT values, because the saved sort is used as an index into this
	/// array and pulldown positions are cast back to SORT.
	/// </summary>
	private readonly string[] sortNameSet = {
		Message.AllPullDown,
		Message.AlbumOwned
	};

	private const float SPRING_POWER = 10f;
	private const int MAIN_TITLE_TAB = 1;
	private const int SPECIAL_TITLE_TAB = 2;
	private int currentTabId;
	private UnityEngine.Color labelColorWhite;
	private UnityEngine.Color labelColorPink;
    private List<TouchVoiceListData> touchVoiceList;
    private SORT currentSort;
    private Transform PosseesionPullDownBase;
    private UIPopupList sortPosseesionName;
	/// <summary>
	/// Holds the sort pulldown's items in the same order as the pulldown, so IndexOf turns a chosen
	/// label back into a SORT value.
	/// </summary>
	private List<string> sortNameList;
	private int currentFilter;
	private Transform sortPullDownBase;
	private UIPopupList sortCharaName;
	/// <summary>
	/// Mirrors the character pulldown's items, with "All" at index 0, so a chosen name maps back to
	/// the filter index stored in SessionData.
	/// </summary>
	private List<string> charaNameFilterList;
	private Transform albumGrid;
	private int albumTitleId = 0;
    private IList<MCharaDto> mMcharaDtoList;
    private Color titleBgColor;
    private Color titleChColor;
    private List<AlbumListDto> mainAlbumList;
    private List<AlbumListDto> subAlbumList;
    /// <summary>
    /// Holds the download file names of released, non-movie entries in grid order, handed to the
    /// preview popup; it is rebuilt on every SelectTab.
    /// </summary>
    private List<string> albumPreviewFilterList;
	/// <summary>
	/// Records the scroll panel's position when the popup opens, and GridSort springs back to it
	/// unless a saved scroll offset is being restored.
	/// </summary>
	private Vector3 localPanelPositon;
	/// <summary>
	/// Blocks a second tab tap while a tab switch is running; SelectTab clears it once the grid is
	/// rebuilt.
	/// </summary>
	private bool isRoll;

	public void SetAlbumList(int tab,int titleId)
	{
        SessionData.Set<bool>(SessionDataKey.ALBUM_OPEN_POPUP_FLAG, false);//アルバムポップアップボタンOFF
		SessionData.Set(SessionDataKey.ALBUM_SELECT_TITLE_ID, titleId);
		SessionData.Set<bool>(SessionDataKey.ALBUM_OPEN_SORT_FLAG, false);//ソートポップアップボタンOFF
		albumTitleId = titleId;
		// Falls back to the Main tab when no tab has been saved.
		currentTabId = SessionData.Get<int>(SessionDataKey.ALBUM_SELECT_TAB, MAIN_TITLE_TAB);
		conditionPanel.Find("MainButton/Label").GetComponent<UILabel>().text = Message.AlbumMainButton;
		conditionPanel.Find("SpecialButton/Label").GetComponent<UILabel>().text = Message.AlbumSpecialButton;
		conditionPanel.Find("MainButton").GetComponent<UIButton>().tweenTarget = null;
		conditionPanel.Find("SpecialButton").GetComponent<UIButton>().tweenTarget = null;
		ColorUtility.TryParseHtmlString("#FFFFFF", out labelColorWhite);
		ColorUtility.TryParseHtmlString("#CE5296", out labelColorPink);
        sortCharaName = null;
        sortPosseesionName = null;
		isRoll = false;
		// Must be captured before anything scrolls, since GridSort treats it as the resting
		// position.
		localPanelPositon = new Vector3(scrollPanel.transform.localPosition.x, scrollPanel.transform.localPosition.y, scrollPanel.transform.localPosition.z);
		charaNameFilterList = new List<string>();
		sortNameList = new List<string>();
        albumPreviewFilterList = new List<string>();
        touchVoiceList = new List<TouchVoiceListData>();
        currentSort = SessionData.Get(SessionDataKey.ALBUM_SELECT_SORT, SORT.ALL);
        currentFilter = SessionData.Get(SessionDataKey.ALBUM_SELECT_FILTER_ID, 0);
        albumGrid = scrollPanel.Find("AlbumGrid");
        sortPullDownBase = transform.Find("SortPullDownBase/SortPullDown");
        PosseesionPullDownBase = transform.Find("SortPullDownBase/PosseesionPullDown");
        // Depends on albumTitleId, currentFilter, currentSort and both pulldown transforms being
        // set above.
        SetPopupList();
        transform.Find("TitleLabel").GetComponent<UILabel>().text = MasterDao.MTitleDao.GetDto(titleId).Name;
        titleBgColor = MasterDao.MTitleDao.GetDto(albumTitleId).BgColor1;
        titleChColor = MasterDao.MTitleDao.GetDto(albumTitleId).TextColor1;

        // After the detail popup has been shown, AlbumDao is reset before SetPopupAlbum reloads
        // it, and the flag is cleared so the reset happens only once.
        if (SessionData.Get<bool>(SessionDataKey.ALBUM_DETAIL_POPUP_FLAG))
        {
            AlbumDao.Reset();
            SessionData.Set<bool>(SessionDataKey.ALBUM_DETAIL_POPUP_FLAG, false);
        }
		// Album data arrives asynchronously, so event hooks and grid building wait inside this
		// coroutine.
		StartCoroutine(SetPopupAlbum(titleId));
	}
		
	private void SetEventDelegate()
	{
		// These hooks are added only after the initial Set calls in SetPopupList, which keeps the
		// startup selection from triggering a rebuild.
		EventDelegate.Add(sortPullDownBase.GetComponent<UIPopupList>().onChange, OnChangePullDown);
        EventDelegate.Add(PosseesionPullDownBase.GetComponent<UIPopupList>().onChange, OnChangeSortPullDown);
	}

	private void SetPopupList()
	{
		sortCharaName = sortPullDownBase.GetComponent<UIPopupList>();
		sortCharaName.Clear();
		charaNameFilterList.Clear();
		mMcharaDtoList = MasterDao.MCharaDao.GetDtoListTitle(albumTitleId);
        if (mMcharaDtoList == null || mMcharaDtoList.Count <= 0)
        {
            // On a missing or empty character list this starts the error scene, but the method
            // itself carries on.
            StartCoroutine(CommonSceneManager.ErrorScene());                         
        }
        string name = "";
        sortCharaName.AddItem(Message.AllPullDown);
        charaNameFilterList.Add(Message.AllPullDown);
        foreach (var c in mMcharaDtoList)
        {
            // Lists a character only if the title saved above has at least one story for that
            // character.
            if(MasterDao.MGstoryDao.GetDtoListTitleChara(SessionData.Get<int>(SessionDataKey.ALBUM_SELECT_TITLE_ID),c.CharaId).Count != 0)
            {
                sortCharaName.AddItem(c.Name);
                charaNameFilterList.Add(c.Name);
            }
        }

		// For example, a saved filter of 2 selects the second listed character, because index 0 is
		// "All".
		name = charaNameFilterList[currentFilter];
		sortCharaName.Set(name, off: true);

        sortPosseesionName = PosseesionPullDownBase.GetComponent<UIPopupList>();
        sortPosseesionName.Clear();
        sortNameList.Clear();

        foreach(string i in sortNameSet)
        {
			sortPosseesionName.AddItem(i);
            sortNameList.Add(i);
		}
		// For example, SORT.POSSEESION (1) selects Message.AlbumOwned.
		name = sortNameList[(int)currentSort];
		sortPosseesionName.Set(name, off: true);
	}
    public void OnTapStory(int storyId ,int ID = 0) {
		SessionData.Set<int>(SessionDataKey.ALBUM_SELECT_GSTORY_ID, storyId);
		SessionData.Set<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, true);//ストーリー詳細ポップアップボタンON
		SessionData.Set<bool>(SessionDataKey.ALBUM_OPEN_POPUP_FLAG, true);//アルバムポップアップボタンON
        SessionData.Set<bool>(SessionDataKey.ALBUM_OPEN_SORT_FLAG, false);//ソートポップアップボタンOFF
        // Saves the vertical scroll offset as an int, and the restore flag makes GridSort spring
        // back to it when the list is rebuilt.
        SessionData.Set<int>(SessionDataKey.ALBUM_SCROLL_VERTICAL_POSITION, (int)scrollPanel.transform.localPosition.y);
        SessionData.Set<bool>(SessionDataKey.ALBUM_SCROLL_POSITION_FLAG, true);
        AlbumDao.Reset();
		CommonPopupManager.ClosePopup ();
	}

	public void OnChangePullDown()
	{
		// Ignores empty selections and any change made while the sort-open flag is set.
		if (UIPopupList.current.value == string.Empty || SessionData.Get<bool>(SessionDataKey.ALBUM_OPEN_SORT_FLAG))
		{
			return;
		}
		currentFilter = charaNameFilterList.IndexOf (UIPopupList.current.value);
		// If the name is not found, the filter falls back to 0 ("All").
		currentFilter = (currentFilter != -1) ? currentFilter : 0;
		// SetMainAlbum reads the filter from SessionData, so it must be saved before SelectTab
		// runs.
		SessionData.Set(SessionDataKey.ALBUM_SELECT_FILTER_ID, currentFilter);
		NGUITools.DestroyChildren (albumGrid);
		SelectTab ();
		GridSort ();
	}

	public void OnChangeSortPullDown()
	{
        if (UIPopupList.current.value == string.Empty || SessionData.Get<bool>(SessionDataKey.ALBUM_OPEN_SORT_FLAG))
		{
			return;
		}
		currentSort = (SORT)sortNameList.IndexOf (UIPopupList.current.value);
		// An unknown label gives -1, which falls back to ALL.
		currentSort = (currentSort != (SORT)(-1)) ? (SORT)currentSort : 0;
		// SelectCreateAlbum reads the sort from SessionData rather than from currentSort, so it is
		// saved before the rebuild.
		SessionData.Set (SessionDataKey.ALBUM_SELECT_SORT, currentSort);
		NGUITools.DestroyChildren (albumGrid);
		switch (currentSort) {
		case SORT.ALL:
			SelectTab ();
			break;
		case SORT.POSSEESION:
			SelectTab ();
			break;
		}
		GridSort ();
	}
		
	private void SelectTab()
	{
		SessionData.Set<int> (SessionDataKey.ALBUM_SELECT_TAB, currentTabId);
		NGUITools.DestroyChildren(albumGrid);
        // The preview and touch-voice lists are refilled by CreateAlbumPreviewList for each
        // rebuilt entry.
        albumPreviewFilterList.Clear();
        touchVoiceList.Clear();
		var mainTabSprite = conditionPanel.Find("MainButton").GetComponent<UISprite>();
		var mainTabLabel = conditionPanel.Find("MainButton/Label").GetComponent<UILabel>();
		var subTabSprite = conditionPanel.Find("SpecialButton").GetComponent<UISprite>();
		var subTabLabel = conditionPanel.Find("SpecialButton/Label").GetComponent<UILabel>();

		SetTabLayout(mainTabSprite, mainTabLabel, currentTabId == MAIN_TITLE_TAB);
		SetTabLayout(subTabSprite, subTabLabel, currentTabId == SPECIAL_TITLE_TAB);

		switch (currentTabId)
		{
		case MAIN_TITLE_TAB:
			SetMainAlbum();
			break;
		case SPECIAL_TITLE_TAB:
			SetSpecialAlbum();
			break;
		}
		isRoll = false;
        GridSort();
        // Clears the restore flag, so later filter or sort changes scroll back to the start
        // position instead of the saved offset.
        SessionData.Set<bool>(SessionDataKey.ALBUM_SCROLL_POSITION_FLAG, false);
    }

	private void GridSort()
	{
		UIGrid gridComponent = albumGrid.gameObject.GetComponent<UIGrid> ();
		// Reposition lays out the buttons already parented to the grid; each creation coroutine
		// instantiates its button before its first yield.
		gridComponent.Reposition ();
        if (SessionData.Get<bool>(SessionDataKey.ALBUM_SCROLL_POSITION_FLAG))
        {
            // For example, a saved offset of -480 springs the panel to (startX, -480, startZ).
            Vector3 localPosition = new Vector3(localPanelPositon.x, SessionData.Get<int>(SessionDataKey.ALBUM_SCROLL_VERTICAL_POSITION), localPanelPositon.z);
            SpringPanel.Begin(scrollPanel.gameObject, localPosition, SPRING_POWER);
        }
        else
        {
            SpringPanel.Begin(scrollPanel.gameObject, localPanelPositon, SPRING_POWER);
        }
	}
	
	public void OnCloseButton()
	{
		SessionData.Set<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, false);//ストーリー詳細ポップアップボタンOFF
        SessionData.Set<bool>(SessionDataKey.ALBUM_OPEN_POPUP_FLAG, false);//アルバムポップアップボタンOFF
        SessionData.Set<int>(SessionDataKey.ALBUM_SELECT_FILTER_ID, 0);
        SessionData.Set(SessionDataKey.ALBUM_SELECT_SORT, SORT.ALL);
        // Resets tab, filter and sort to their defaults (1 is MAIN_TITLE_TAB), so the next opening
        // starts fresh.
        SessionData.Set(SessionDataKey.ALBUM_SELECT_TAB, 1);
        AlbumDao.Reset();
        CommonPopupManager.ClosePopup();
	}

	public void OnTapMainTitleTab()
	{
		// Tapping the active tab, or tapping during a switch, does nothing.
		if (currentTabId == MAIN_TITLE_TAB)
		{
			return;
		}
		if (isRoll)
		{
			return;
		}
		isRoll = true;
		// Resets the scroll view before the tab changes, so the new list starts from the top.
		scrollPanel.GetComponent<UIScrollView>().ResetPosition();
		currentTabId = MAIN_TITLE_TAB;
		SelectTab();
	}

	public void OnTapSpecialTitleTab()
	{
		if (currentTabId == SPECIAL_TITLE_TAB)
		{
			return;
		}
		if (isRoll)
		{
			return;
		}
		isRoll = true;
		scrollPanel.GetComponent<UIScrollView>().ResetPosition();
		currentTabId = SPECIAL_TITLE_TAB;
		SelectTab();
	}

	private void SetTabLayout(UISprite tabSprite, UILabel tabLabel, bool isSelect)
	{
		// The selected tab gets a pink background with a white label, and the other tab gets the
		// reverse.
		if (isSelect)
		{
			tabSprite.color = labelColorPink;
			tabLabel.color = labelColorWhite;
		}
		else
		{
			tabSprite.color = labelColorWhite;
			tabLabel.color = labelColorPink;
		}
	}

	private void SetMainAlbum()
	{
		sortPullDownBase.gameObject.SetActive(true);
		int filterId = SessionData.Get<int>(SessionDataKey.ALBUM_SELECT_FILTER_ID);
		// Pulldown index 0 is "All", so filter n reads mainAlbumList[n - 1]; for example, filter 1
		// reads the first album group.
		if (filterId > 0) {
			foreach (var item in mainAlbumList [filterId - 1].AlbumList) {
				SelectCreateAlbum (item);
			}
		} else {
			foreach (var albumListDto in mainAlbumList) {
				foreach (var item in albumListDto.AlbumList) {
					SelectCreateAlbum (item);
				}
			}
		}
		GridSort();
	}

	private void SetSpecialAlbum()
	{
		// The Special tab hides the character pulldown and lists every sub-album entry whatever
		// the saved filter.
		sortPullDownBase.gameObject.SetActive(false);
		foreach(var albumListDto in subAlbumList)
		{
			foreach(var item in albumListDto.AlbumList)
			{
				SelectCreateAlbum(item);
			}
		}
		GridSort();
	}

    public void SelectCreateAlbum(AlbumDto dto) {
        // Preview data is recorded for each entry first, even under the Owned sort, where
        // unreleased entries get no button.
        CreateAlbumPreviewList(dto);
        switch (SessionData.Get<SORT>(SessionDataKey.ALBUM_SELECT_SORT)) {
            case SORT.ALL:
                StartCoroutine(CreateAlbum(dto));
                break;
            case SORT.POSSEESION:
                StartCoroutine(CreateAlbumPosseesion(dto));
                break;
        }
	}

    public IEnumerator CreateAlbum(AlbumDto dto) {
        GameObject albumButtonBase = scrollPanel.Find("AlbumButtonBase").gameObject;
        // Clones the template button into the grid and names it after the album id.
        GameObject albumObject = UnityEngine.Object.Instantiate(albumButtonBase, albumGrid);
        albumObject.name = Convert.ToString(dto.AlbumId);
        albumObject.transform.localScale = new Vector3(1, 1, 1);
        albumObject.SetActive(true);
        var label = albumObject.transform.Find("Label").GetComponent<UILabel>();
        label.color = titleChColor;
        var gradationSprite = albumObject.transform.Find("GradationSprite");
        gradationSprite.GetComponent<UISprite>().color = titleBgColor;
        if (dto.ReleaseFlag)
        {
            // Waits for the thumbnail download before adding the click handler, so a released
            // button cannot be tapped until then.
            yield return StartCoroutine(CommonWebRequest.Texture(dto.ThumbnailFileName, delegate (Texture2D texture)
            {
                albumObject.transform.Find("Texture/Loading").gameObject.SetActive(false);
                albumObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
                albumObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
                
            }));
            if (dto.AlbumType == (int)ALBUMTYPE.ALBUM_TYPE_MOVIE)
            {
                // EventDelegate binds by method name and fills parameters in declared order: file
                // name first, then story id.
                var onClick = new EventDelegate(this, "OnTapThumbnailMovie");
                onClick.parameters[0].value = dto.DownloadFileName;
                onClick.parameters[1].value = dto.GstoryId;
                albumObject.transform.Find("Button").GetComponent<UIEventTrigger>().onClick.Add(onClick);
            }
            else
            {
                var onClick = new EventDelegate(this, "OnTapThumbnail");
                onClick.parameters[0].value = dto.DownloadFileName;
                albumObject.transform.Find("Button").GetComponent<UIEventTrigger>().onClick.Add(onClick);
            }
        }
        else
        {
            // A locked entry shows a bundled placeholder image, and tapping it opens its story
            // through OnTapStory.
            EventDelegate onClick = new EventDelegate(this, "OnTapStory");
            onClick.parameters[0].value = dto.GstoryId;
            albumObject.transform.Find("Button").GetComponent<UIEventTrigger>().onClick.Add(onClick);
            albumObject.transform.Find("Texture/Loading").gameObject.SetActive(false);
            albumObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = (Texture)Resources.Load("Common/storypop_btn_album");
            albumObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        }
    }
    public IEnumerator CreateAlbumPosseesion(AlbumDto dto) {
        // Under the Owned sort, unreleased entries create no button at all.
        if (dto.ReleaseFlag)
        {
            GameObject albumButtonBase = scrollPanel.Find("AlbumButtonBase").gameObject;
            GameObject albumObject = UnityEngine.Object.Instantiate(albumButtonBase, albumGrid);
            albumObject.name = Convert.ToString(dto.AlbumId);
            albumObject.transform.localScale = new Vector3(1, 1, 1);
            albumObject.SetActive(true);
            var label = albumObject.transform.Find("Label").GetComponent<UILabel>();
            label.color = titleChColor;
            var gradationSprite = albumObject.transform.Find("GradationSprite");
            gradationSprite.GetComponent<UISprite>().color = titleBgColor;
            yield return StartCoroutine(CommonWebRequest.Texture(dto.ThumbnailFileName, delegate (Texture2D texture)
            {
                albumObject.transform.Find("Texture/Loading").gameObject.SetActive(false);
                albumObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
                albumObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
            }));
            if (dto.AlbumType == (int)ALBUMTYPE.ALBUM_TYPE_MOVIE)
            {
                var onClick = new EventDelegate(this, "OnTapThumbnailMovie");
                onClick.parameters[0].value = dto.DownloadFileName;
                onClick.parameters[1].value = dto.GstoryId;
                albumObject.transform.Find("Button").GetComponent<UIEventTrigger>().onClick.Add(onClick);
            }
            else
            {
                var onClick = new EventDelegate(this, "OnTapThumbnail");
                onClick.parameters[0].value = dto.DownloadFileName;
                albumObject.transform.Find("Button").GetComponent<UIEventTrigger>().onClick.Add(onClick);
            }
        }
    }
    private IEnumerator SetPopupAlbum (int titleId) {
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("title_id", titleId);
        // Both album lists must be loaded before SetAlbumList reads them, and SelectTab then
        // builds from those lists.
        yield return StartCoroutine(AlbumDao.Using(sendDic));
        SetAlbumList();
        SetEventDelegate();
        SelectTab();
	}

    private void SetAlbumList() {
        mainAlbumList = AlbumDao.GetMainAlbumList();
        subAlbumList = AlbumDao.GetSubAlbumList();
    }

	public void OnTapThumbnail(string downloadFileName)
	{
		// The callback passed to ShowPopup reactivates this popup's GameObject.
		GameObject commonPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/AlbumPreviewPopup"), delegate ()
        {
            gameObject.SetActive(true);
        });
        // Passes every released still file name, so the preview can page through the whole
        // filtered list.
        commonPopup.GetComponent<AlbumPreviewPopup>().SetThumnailTexture(downloadFileName, albumPreviewFilterList);
        if (touchVoiceList.Count > 0)
        {
            commonPopup.GetComponent<AlbumPreviewPopup>().SetTouchVoiceBaseData(touchVoiceList);
        }
	}

	public void OnTapThumbnailMovie (string downloadFileName, int gstory) {
		string path = downloadFileName;
		// An empty file name opens nothing.
		if (path != string.Empty)
		{
            // Saves the current scene, or AlbumListScene if none is saved, as the movie's return
            // scene, along with the story id.
            SessionData.Set<SceneName>(SessionDataKey.MOVIE_RETURN_SCENE, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.AlbumListScene));
            SessionData.Set<int>(SessionDataKey.STORY_DETAIL_POPUP_FROM_MOVIE_FLAG, 1);
            SessionData.Set<int>(SessionDataKey.MOVIE_GSTORY_ID, gstory);
            GameObject commonPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Panel/DownloadMoviePanel"), delegate ()
            {
                gameObject.SetActive(true);
            });
            commonPopup.GetComponent<DownloadMoviePanel>().LocalMoviePlay(path, SessionData.Get<int>(SessionDataKey.ALBUM_SELECT_TITLE_ID).ToString());
        }
	}

    /// <summary>
    /// This runs on the main thread when the popup object is destroyed. The close
    /// and story paths reset AlbumDao themselves.
    /// </summary>
    private void OnDestroy() {
        AlbumDao.Reset();
    }

    public void CreateAlbumPreviewList( AlbumDto dto) {
        // Only released, non-movie entries are added; a touch-voice record is added only when
        // voice info exists, so this list can be shorter than the preview list.
        if (dto.AlbumType != (int)ALBUMTYPE.ALBUM_TYPE_MOVIE
        && dto.ReleaseFlag == true) {
            albumPreviewFilterList.Add(dto.DownloadFileName);
            if (dto.TouchVoiceInfoList != null)
            {
                TouchVoiceListData touchVoiceData = new TouchVoiceListData();
                touchVoiceData.Set(dto.DownloadFileName, dto.TouchVoiceInfoList);
                touchVoiceList.Add(touchVoiceData);
            }
        }
    }
}
