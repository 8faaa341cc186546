/*
 * Builds the album scene's list of title buttons. Awake sets up the scene, the loading overlay and
 * the sort pull-down, then either restores state on return from a story detail or movie view or
 * resets the album filter and tab. StartTask waits for AlbumTitleDao.Using and then fills the
 * pull-down, and the pull-down's change handler rebuilds the title buttons in the chosen order.
 * Tapping a title opens the album list popup, which can lead to the story detail popup and back
 * again. SessionData carries the sort, title and story ids and the popup flags between these
 * steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlbumListSceneController : MonoBehaviour
{
    public enum SORT
    {
        NEWEST,
        OLDEST
    }

    [SerializeField]
    Transform scrollPanel = null;
    [SerializeField]
    Transform SortPullDownBase = null;

    /// <summary>
    /// Static, so a new panel is built only when the field holds none; Unity's == null also counts
    /// a destroyed object as null, so a panel lost with its scene is replaced.
    /// </summary>
    private static LoadingPanel LoadingPanel = null;

    private Transform titleGrid = null;
    private Transform SortPullDown = null;
    /// <summary>
    /// The position of each label is its sort id: index 0 casts to SORT.NEWEST and index 1 to
    /// SORT.OLDEST in OnChangePullDown.
    /// </summary>
    private string[] sortNameSet = { Message.NewStorySortLabel, Message.ReleaseSortLabel};
    private List<string> sortNameList = null;
    private int currentSortId;
    private UIPopupList sortNamePullDown = null;

    private void Awake()
    {
        CommonSceneManager.AwakeScene(Message.AlbumSceneName, SelectedFooterButtonType.NONE, true);

        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ScreenView, "AlbumListScene", string.Empty, string.Empty, string.Empty));

        if (LoadingPanel == null)
        {
            var loading = new GameObject("Loading");
            LoadingPanel = loading.AddComponent<LoadingPanel>();
        }

        SortPullDown = SortPullDownBase.transform.Find("SortPullDown");
        SortPullDownBase.transform.Find("AlbumIcon/TitleLabel").GetComponent<UILabel>().text = Message.AlbumTitleLabel;

        EventDelegate.Add(SortPullDown.GetComponent<UIPopupList>().onChange, OnChangePullDown);

        SessionData.Set<bool>(SessionDataKey.ALBUM_CONTROLL_STORY_PLAY_FLAG, false);
        SessionData.Set<bool>(SessionDataKey.ALBUM_OPEN_POPUP_FLAG, false);

        titleGrid = scrollPanel.Find("TitleGrid");
        sortNameList = new List<string>();

        // Returning from a story detail: the story id is copied into ALBUM_SELECT_GSTORY_ID, which
        // OpenStoryDetailPopup reads.
        if (SessionData.Get<int>(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0) == 1)
        {
            currentSortId = SessionData.Get<int>(SessionDataKey.ALBUM_TITLE_SELECT_SORT_ID);

            SessionData.Set<int>(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0);
            SessionData.Set<int>(SessionDataKey.ALBUM_SELECT_GSTORY_ID, SessionData.Get<int>(SessionDataKey.GSTORY_ID));
            SessionData.Set<bool>(SessionDataKey.ALBUM_DETAIL_POPUP_FLAG, true);

            OpenStoryDetailPopup();
        }
        else if (SessionData.Get<int>(SessionDataKey.STORY_DETAIL_POPUP_FROM_MOVIE_FLAG, 0) == 1)
        {
            currentSortId = SessionData.Get<int>(SessionDataKey.ALBUM_TITLE_SELECT_SORT_ID);

            SessionData.Set<int>(SessionDataKey.STORY_DETAIL_POPUP_FROM_MOVIE_FLAG, 0);
            SessionData.Set<int>(SessionDataKey.ALBUM_SELECT_GSTORY_ID, SessionData.Get<int>(SessionDataKey.MOVIE_GSTORY_ID));
            SessionData.Set<bool>(SessionDataKey.ALBUM_DETAIL_POPUP_FLAG, true);

            OpenStoryDetailPopup();
        }
        else
        {
            SessionData.Set<int>(SessionDataKey.ALBUM_SELECT_FILTER_ID, 0);
            SessionData.Set<int>(SessionDataKey.ALBUM_SELECT_TAB, 1);
        }

        // The sort id is read again after all three branches, with 0 (NEWEST) used when none was
        // stored.
        currentSortId = SessionData.Get<int>(SessionDataKey.ALBUM_TITLE_SELECT_SORT_ID, 0);
        StartCoroutine(StartTask());
    }

    public void OnChangePullDown()
    {
        // An empty selection, such as the one left by Clear in SetTitleList, leaves the current
        // list in place.
        if (UIPopupList.current.value == string.Empty)
        {
            return;
        }
        // A label missing from sortNameList gives -1, which is clamped to 0. For example,
        // ReleaseSortLabel gives 1, which becomes OLDEST.
        currentSortId = sortNameList.IndexOf(UIPopupList.current.value);
        currentSortId = (currentSortId < 0) ? 0 : currentSortId;
        SessionData.Set<int>(SessionDataKey.ALBUM_TITLE_SELECT_SORT_ID, currentSortId);
        // Old buttons are removed first so that a rebuild never shows a title twice.
        NGUITools.DestroyChildren(titleGrid);

        var currentSort = (SORT)currentSortId;
        List<int> SortedTitleIdList = null;
        switch (currentSort)
        {
            case SORT.NEWEST:
                SortedTitleIdList = AlbumTitleDto.TitleIdList;
                break;
            case SORT.OLDEST:
                SortedTitleIdList = AlbumTitleDto.GetReverseTitleIdList();
                break;
            // An id with no matching case falls back to NEWEST and also resets the stored sort id.
            default:
                SessionData.Set<int>(SessionDataKey.ALBUM_TITLE_SELECT_SORT_ID, 0);
                SortedTitleIdList = AlbumTitleDto.TitleIdList;
                break;
        }

        // Titles with no MTitle entry are skipped inside CreateTitleButton, so the grid may have
        // fewer buttons than ids.
        foreach (var id in SortedTitleIdList)
        {
            CreateTitleButton(
                MasterDao.MTitleDao.GetDto(id),
                MasterDao.MTitleIntroductionLabelDao.GetDto(id)
            );
        }

        UIGrid grid = titleGrid.GetComponent<UIGrid>();
        grid.Reposition();
    }

    private IEnumerator StartTask()
    {
        // The title data must be loaded before the list is built, because OnChangePullDown orders
        // the buttons from AlbumTitleDto.
        yield return StartCoroutine(AlbumTitleDao.Using());

        StartCoroutine(CommonSceneManager.StartScene());
        SetTitleList();
    }

    private void SetTitleList()
    {
        // The buttons themselves are created only in OnChangePullDown; here the pull-down is
        // refilled and set to the stored sort.
        sortNamePullDown = SortPullDown.GetComponent<UIPopupList>();
        sortNamePullDown.Clear();
        sortNameList.Clear();
        string value = string.Empty;
        foreach (var sortName in sortNameSet)
        {
            sortNamePullDown.AddItem(sortName);
            sortNameList.Add(sortName);
        }
        // currentSortId must be 0 or 1 at this point; any other stored value would make the list
        // index throw.
        value = sortNameList[currentSortId];
        sortNamePullDown.Set(value, true);

        UIGrid grid = titleGrid.GetComponent<UIGrid>();        
        grid.Reposition();

        // Set by the story detail close handler, this flag reopens the album popup for the title
        // stored in ALBUM_SELECT_TITLE_ID.
        if (SessionData.Get<bool>(SessionDataKey.ALBUM_OPEN_POPUP_FLAG))
        {
            OnTapTitle(SessionData.Get<int>(SessionDataKey.ALBUM_SELECT_TITLE_ID));
        }
        else if (SessionData.Get<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG))
        {
            OpenStoryDetailPopup();
        }
    }
    private void OpenStoryDetailPopup()
    {
        // The flag is cleared before showing, so the close handler can tell whether it was set
        // again while the popup was open.
        SessionData.Set<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, false);
        var popup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"),
            () =>
            {
                //閲覧終了時
                if (!SessionData.Get<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG) && !SessionData.Get<bool>(SessionDataKey.ALBUM_CONTROLL_STORY_PLAY_FLAG))
                {
                    // When no other popup or story play is pending, the scene restarts StartTask
                    // with ALBUM_OPEN_POPUP_FLAG set, which brings back the album popup for the
                    // last title.
                    currentSortId = SessionData.Get<int>(SessionDataKey.ALBUM_TITLE_SELECT_SORT_ID);

                    SessionData.Set<bool>(SessionDataKey.ALBUM_OPEN_POPUP_FLAG, true);

                    StartCoroutine(StartTask());
                }
            }
        );

        popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(SessionData.Get<int>(SessionDataKey.ALBUM_SELECT_GSTORY_ID, 0));
    }

    /// <summary>
    /// Clones the TitleButtonBase template into the grid and fills it from the title and label
    /// rows. A null title adds nothing.
    /// </summary>
    private void CreateTitleButton(MTitleDto titleDto, MTitleIntroductionLabelDto titleLabelDto)
    {
        if (titleDto == null)
        {
            return;
        }
        var titleButtonBase = scrollPanel.Find("TitleButtonBase").gameObject;
        var titleObject = Instantiate(titleButtonBase, titleGrid);
        // Each clone is named after its title id.
        titleObject.name = titleDto.TitleId.ToString();
        titleObject.transform.localScale = new Vector3(1, 1, 1);

        titleObject.SetActive(true);
        titleObject.transform.Find("TitleText").GetComponent<UILabel>().text = titleDto.Name;
        titleObject.transform.Find("GradationSprite").GetComponent<UISprite>().color = titleDto.BgColor1;

        var introductionSprite = titleObject.transform.Find("TitleTexture/IntroductionSprite");
        // The introduction badge is shown only for titles that have a label row.
        if (titleLabelDto != null)
        {
            introductionSprite.gameObject.SetActive(true);
            introductionSprite.GetComponent<UISprite>().color = titleLabelDto.BgColor;
            introductionSprite.Find("Label").GetComponent<UILabel>().text = titleLabelDto.Label;
            introductionSprite.Find("Label").GetComponent<UILabel>().color = titleLabelDto.TextColor;
        }
        else
        {
            introductionSprite.gameObject.SetActive(false);
        }

        // The delegate binds OnTapTitle by name and fixes its first argument to this title's id,
        // so each button opens its own title.
        EventDelegate eventDelegate = new EventDelegate(this, "OnTapTitle");
        eventDelegate.parameters[0].value = titleDto.TitleId;
        var eventTrigger = titleObject.transform.Find("Button").GetComponent<UIEventTrigger>();
        eventTrigger.onClick.Add(eventDelegate);

        // Two loaders run per button: the first sets the inner title texture, and the second sets
        // the intro image, hides the Loading indicator and starts the alpha tween.
        var lazyLoader1 = titleObject.AddComponent<LazyLoadTexture>();
        lazyLoader1.SetUrl(titleDto.ImgUrl, (Texture2D texture) =>
        {
            titleObject.transform.Find("TitleTexture/Texture").GetComponent<UITexture>().mainTexture = texture;
        });

        var lazyLoader2 = titleObject.AddComponent<LazyLoadTexture>();
        lazyLoader2.SetUrl(titleDto.IntroImgUrl, (Texture2D texture) =>
        {
            titleObject.transform.Find("TitleTexture/Loading").gameObject.SetActive(false);
            titleObject.transform.Find("TitleTexture").GetComponent<UITexture>().mainTexture = texture;
            titleObject.transform.Find("TitleTexture").GetComponent<TweenAlpha>().enabled = true;
        });
    }

    private void OpenAlbumListPopup(int titleId)
    {
        LoadingPanel.Visible(700);
        // The loading overlay is drawn at panel depth 500 while the album popup is shown, and it
        // is hidden again in the popup's close callback.
        LoadingPanel.gameObject.GetComponent<UIPanel>().depth = 500;

        var popup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/AlbumListPopup"),
            () =>
            {
                //閲覧終了時
                LoadingPanel.Invisibul();
                // Closing the album popup with the story detail flag set hands over to the story
                // detail popup.
                if (SessionData.Get<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG))
                {
                    OpenStoryDetailPopup();
                }
            }
        );
        // The popup receives the current sort id as well as the tapped title id.
        popup.GetComponent<AlbumListPopup>().SetAlbumList(
            currentSortId,
            titleId
        );
    }

    private void OnTapTitle(int titleId)
    {
        // The title id is stored so that SetTitleList can reopen this title's popup when the list
        // is built again.
        SessionData.Set<int>(SessionDataKey.ALBUM_SELECT_TITLE_ID, titleId);

        OpenAlbumListPopup(titleId);
    }
    /// <summary>
    /// Clears the title data that StartTask loaded through AlbumTitleDao.Using.
    /// </summary>
    private void OnDestroy()
    {
        // Runs on the main thread when the scene unloads, so the reset is tied to leaving the
        // scene.
        AlbumTitleDao.Reset();
    }
}
