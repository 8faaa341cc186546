/*
 * Builds a home-screen strip of tappable image banners and handles taps on them. SetBanner is the
 * entry point: it fills or hides the header, finds the grid and its template banner, then calls
 * CreateBanner once per DTO, in list order. CreateBanner clones the template into the grid, starts
 * the image download and wires the click to OnTapBanner with that DTO's action type, action data
 * and layout id. OnTapBanner reports the tap, then picks by action type between loading a scene,
 * opening a popup, confirming an external browser, a web view or a "see more" list. SetBanner must
 * run before CreateBanner, because it assigns the template and grid fields that CreateBanner
 * clones into.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// ホーム写真訴求枠
/// </summary>
public class ImageAppealContainer : IHomeBanner
{

  /// <summary>
  /// Template banner found inside the grid; each banner is a clone of it, and after cloning it is
  /// moved out of the grid and deactivated.
  /// </summary>
  private GameObject mBannerBase;
  private Transform mBannerGrid;
  private TweenPosition mBannerTween;
  private List<GameObject> mBannerList;

  /// <summary>
  /// Set only when a header label is shown; otherwise it keeps its default of 0.
  /// </summary>
  private float contentHeaderHeight;

  void Start()
  {
  }

  void Update()
  {
  }

  /// <summary>
  /// バナー生成
  /// </summary>
  /// <param name="index">ボタンのインデックス</param>
  /// <param name="bannerDto">バナー画像Url詰め込んだもの</param>
  private GameObject CreateBanner(int index, MAnnounceBannerDto bannerDto)
  {
    GameObject banner = Instantiate(mBannerBase, mBannerGrid) as GameObject;
    // Clones are named by their position in the list, so the first is "0", the second "1", and so
    // on.
    banner.name = index.ToString();

    GameObject textureObject = banner.transform.Find("Texture").gameObject;

    //  タップイベント設定
    EventDelegate tapDelegate = new EventDelegate (this, "OnTapBanner");
    // The three parameter slots follow the order of OnTapBanner's arguments: action type, action
    // data, layout id.
    tapDelegate.parameters [0].value = bannerDto.ActionType;
    tapDelegate.parameters [1].value = bannerDto.ActionData;
    tapDelegate.parameters [2].value = bannerDto.HomeLayoutId;

    UIEventTrigger tapEvent = textureObject.GetComponent<UIEventTrigger> ();
    tapEvent.onClick.Add (tapDelegate);

    //  テクスチャ設定
    StartCoroutine(CommonWebRequest.Texture(
       bannerDto.ImgUrl,
      (Texture2D texture) => {
        // Runs when the download finishes: the Loading placeholder is hidden and the downloaded
        // texture shown.
        textureObject.transform.Find("Loading").gameObject.SetActive(false);
        textureObject.GetComponent<UITexture>().mainTexture = (Texture)texture;
      }
    ));
    //  ホーム画面で使用するEventTriggerを付与する
    HomeLayoutBannerItem homeLayoutBannerItem = textureObject.AddComponent<HomeLayoutBannerItem> ();
    // OnTapBanner reads this component back from the clicked object, so it must sit on the same
    // object as the UIEventTrigger.
    homeLayoutBannerItem.Init<MAnnounceBannerDto>(
      bannerDto,
      this,
      HomeSceneController.E_HomeLayoutType.imageAppealLayoutType);

    return banner;
  }

  /// <summary>
  /// バナータップ時
  /// </summary>
  public void OnTapBanner(int action_type, string action_data, int homeLayoutId)
  {
    // UIEventTrigger.current is the trigger being clicked, so this finds the HomeLayoutBannerItem
    // that CreateBanner added to that banner.
    HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());
    switch (action_type)
    {
      case (int)HomeSceneController.E_HomeLayoutActionType.URL:
      {
        // Here action_data is a scene key. "TitleListScene" opens SearchTop, while
        // "GachaEventListScene" and any unlisted key do nothing.
        switch (action_data)
        {
          case "HomeScene":
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene)); break;
          case "MyPageScene":
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyPageScene)); break;
          case "BookshelfScene":
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.BookshelfScene)); break;
          case "TitleListScene":
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop)); break;
          case "VoteHomeScene":
            // Each vote scene first clears and then stores the current vote event's id and name in
            // the session before loading.
            SessionData.Delete(SessionDataKey.VOTE_ID);
            SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
            SessionData.Set<int>(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
            SessionData.Set<string>(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
            break;
          case "VoteOfficeScene":
            SessionData.Delete(SessionDataKey.VOTE_ID);
            SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
            SessionData.Set<int>(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
            SessionData.Set<string>(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteOfficeScene));
            break;
          case "VoteRankingScene":
            SessionData.Delete(SessionDataKey.VOTE_ID);
            SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
            SessionData.Set<int>(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
            SessionData.Set<string>(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteRankingScene));
            break;
          case "MyRoomScene":
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene)); break;
          case "GachaEventListScene":
            break;
        }
      }
      break;

      case (int)HomeSceneController.E_HomeLayoutActionType.STORY_CHAPTER:
      {
        // int.Parse throws if action_data is not an integer string, and the same holds for the
        // next two cases.
        SessionData.Set<int>(SessionDataKey.STORY_CHAPTER_ID, int.Parse(action_data));
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
      }
      break;

      case (int)HomeSceneController.E_HomeLayoutActionType.TITLE_DETAIL:
      {
        // 作品詳細にTitleIDを送り、遷移する
        SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, int.Parse(action_data));
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
      }
      break;

      case (int)HomeSceneController.E_HomeLayoutActionType.STORY_DETAIL:
      {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
        popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(int.Parse(action_data));
      }
      break;

      case (int)HomeSceneController.E_HomeLayoutActionType.OPEN_EXTERNAL_BROWSER:
      {
        // Yes closes the dialog and opens action_data as a URL; No only closes it.
        MessagePopup.Format item = new MessagePopup.Format();
        item.SetButton(
                      Message.Yes,
                      new Action(() => {
          CommonPopupManager.ClosePopup();
          Application.OpenURL(action_data);
        }),
                      Message.No,
                      new Action(() => { CommonPopupManager.ClosePopup(); })
                      );
        CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, null, 20, item);
      }
      break;

      case (int)HomeSceneController.E_HomeLayoutActionType.WEBVIEW_BROWSER:
      {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
        popup.GetComponent<WebViewPopup>().SetUrl(action_data);
      }
      break;

      case (int)HomeSceneController.E_HomeLayoutActionType.POPUP_LIST:
      {
        // DBから指定のパーツ情報とバナー情報を取ってくる
        IList<MHomeLayoutBannerDto> BannerList = new List<MHomeLayoutBannerDto>();
        // Here action_data is a layout id. The layout row is read twice, for its type and popup
        // id, and its banners go to the popup together with the tapped banner's layout id.
        int GenreId = HomeDao.MHomeLayoutDao.GetDtoListLayout(System.Convert.ToInt32(action_data)).HomeLayoutType;
        int popupId = HomeDao.MHomeLayoutDao.GetDtoListLayout(System.Convert.ToInt32(action_data)).PopupId;
        BannerList = HomeDao.MHomeLayoutBannerDao.GetDtoListLayout(System.Convert.ToInt32(action_data));
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), null);
        popup.GetComponent<SeeMorePopup>().ShowSeeMorePopup(GenreId, homeLayoutId, BannerList, popupId);
      }
      break;

      // 何もしない
      case (int)HomeSceneController.E_HomeLayoutActionType.none:
        break;
    }
  }

  /// <summary>
  /// バナー設定
  /// Displaylabel:挿絵
  /// </summary>
  public void SetBanner(string displayLabel, string IconImageUrl, IList<MAnnounceBannerDto> bannerList)
  {
    GameObject contentHeader = transform.Find("ContentHeader").gameObject;

    // A null label is not equal to string.Empty, so it also takes this branch.
    if (displayLabel != string.Empty)
    {
      contentHeader.transform.Find("Label").GetComponent<UILabel>().text = displayLabel;
      contentHeaderHeight = contentHeader.GetComponent<UIWidget>().localSize.y;
    }
    else
    {
      contentHeader.SetActive(false);
    }

    if (IconImageUrl != string.Empty)
    {
      // A UITexture is added to the Icon object and its UISprite disabled, so the lazily loaded
      // image shows in its place.
      contentHeader.transform.Find("Icon").gameObject.AddComponent<UITexture>();
      contentHeader.transform.Find("Icon").gameObject.AddComponent<LazyLoadTexture>().SetUrl(IconImageUrl, (Texture2D Icon) =>
        {
          contentHeader.transform.Find("Icon").GetComponent<UITexture>().mainTexture = Icon;
        });
      contentHeader.transform.Find("Icon").GetComponent<UITexture>().width = 22; //アイコンサイズを22*22に指定
      contentHeader.transform.Find("Icon").GetComponent<UITexture>().height = 22;
      contentHeader.transform.Find("Icon").GetComponent<UISprite>().enabled = false;
    }

    // These lookups run before the list checks, so the fields are assigned even if no banners get
    // created.
    mBannerGrid = this.transform.Find("BannerTable/BannerGrid");
    mBannerTween = mBannerGrid.GetComponent<TweenPosition>();
    mBannerBase = mBannerGrid.Find("BannerBase").gameObject;

    //イベント指定
    IList<MAnnounceBannerDto> dailyFreeList = bannerList;
    // A null list logs an error and an empty list returns silently; either way mBannerList stays
    // unset and no anchors or layout are applied.
    if (dailyFreeList == null)
    {
      Debug.LogError("dailyFreeList is null");
      return;
    }
    int count = dailyFreeList.Count;
    if (count == 0)
    {
      return;
    }

    mBannerList = new List<GameObject>();
    // j always equals i, so banner names match list indices.
    int j = 0;
    for (int i = 0; i < count; i++)
    {
      mBannerList.Add(CreateBanner(j, dailyFreeList[i]));
      j++;
    }

    count = mBannerList.Count;

    // Moving the template out of the grid before Reposition keeps it from being laid out as a
    // banner cell.
    mBannerBase.transform.parent = this.transform;
    mBannerBase.SetActive(false);

    UIWidget uiWidget = this.transform.GetComponent<UIWidget>();
    // Both edges anchor to the horizontal centre of the nearest parent UITable with no offset;
    // ResetAnchors and UpdateAnchors apply the new targets at once.
    uiWidget.leftAnchor.target = this.gameObject.GetComponentInParent<UITable>().transform;
    uiWidget.leftAnchor.relative = 0.5f;
    uiWidget.leftAnchor.absolute = 0;
    uiWidget.rightAnchor.target = this.gameObject.GetComponentInParent<UITable>().transform;
    uiWidget.rightAnchor.relative = 0.5f;
    uiWidget.rightAnchor.absolute = 0;
    uiWidget.ResetAnchors();
    uiWidget.UpdateAnchors();

    // Lays out the cloned banners now that the template has left the grid.
    mBannerGrid.GetComponent<UIGrid>().Reposition();
  }
}
