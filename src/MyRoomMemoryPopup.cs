/*
 * Builds and runs a character's memory list popup with four tabbed lists (REWARD, SECRET, ALBUM,
 * MESSAGE) and an ALL/OWN filter. Awake caches scene-graph references and hides every container.
 * Start runs a coroutine that waits for MyRoomMemoryDao.Using, fills the character header, opens
 * the REWARD tab and then hooks up tab and filter clicks. ChangeTab is the single path for
 * switching tabs: it builds a tab's grid through a Create*Container method when needed, then
 * cross-fades the containers and slides the tab bar, guarded by isChanging. A filter change clears
 * the build flags of the three filterable tabs and reruns ChangeTab on the current tab through the
 * first-show path, so that list is rebuilt. Row buttons lead to story scene loads, detail popups,
 * and image or movie viewers through NGUI EventDelegates bound by method name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// マイルーム：思い出リストポップアップ
/// </summary>
public class MyRoomMemoryPopup : MonoBehaviour
{
    #region フィールド
    /// <summary>
    /// Row filter for the three filterable lists: ALL shows every entry, OWN skips entries whose
    /// ReleaseFlag is FLAG_OFF (0). The message list ignores it.
    /// </summary>
    public enum FILTER : int
    {
        ALL,
        OWN
    };
    /// <summary>
    /// Tab identities; ChangeTab maps each one to its container, its tab-bar position and its tab
    /// TweenColor. REWARD is the first value, so nowSelectTab holds REWARD before any switch.
    /// </summary>
    public enum TAB : int
    {
        REWARD,
        SECRET,
        ALBUM,
        MESSAGE
    }

    /// <summary>
    /// Header widgets filled once by SetCharaInfo; possessionNumberLabel shows a released/total
    /// count per tab and is hidden on the message tab.
    /// </summary>
    private GameObject charaIconObject;
    private UILabel charaNameLabel;
    private UILabel possessionNumberLabel;

    /// <summary>
    /// Adjusted event-story counts computed when the event grid is built and reused when the tab is
    /// reopened without a rebuild, since they exclude the entries that build skips.
    /// </summary>
    private int eventStoryReleaseCount;
    private int eventStoryAllCount;
    /// <summary>
    /// Sent as play_message_type in MessageStartStory's log request; it is only ever assigned
    /// COMPEL_MESSAGE_ACTION_TYPE_MEMORY_PLAY.
    /// </summary>
    private int action_type;
    /// <summary>
    /// One container per tab under ScrollPanel; each holds a hidden GridBase template and, once
    /// built, a cloned child named Grid. ChangeTab needs a UIWidget and a TweenAlpha on each
    /// container for its fades.
    /// </summary>
    private GameObject rewardStoryContainer;
    private GameObject eventStoryContainer;
    private GameObject albumContainer;
    private GameObject messageContainer;
    /// <summary>
    /// Assigned only when SetUnplayedMessageNewIcon finds unplayed messages, so it stays null
    /// otherwise.
    /// </summary>
    private GameObject unplayedMessageNewIcon;
    private UILabel rewardStoryTabLabel;
    private UILabel eventStoryTabLabel;
    private UILabel albumTabLabel;
    private UILabel messageTabLabel;
    private TweenColor rewardStoryTabTweenColor;
    private TweenColor eventStoryTabTweenColor;
    private TweenColor albumTabTweenColor;
    private TweenColor messageTweenColor;
    private UIEventTrigger rewardStoryTabEvent;
    private UIEventTrigger eventStoryTabEvent;
    private UIEventTrigger albumTabEvent;
    private UIEventTrigger messageTabEvent;
    private Transform allButtonTransform;
    private Transform ownButtonTransform;
    private UIEventTrigger allButtonEvent;
    private UIEventTrigger ownButtonEvent;
    /// <summary>
    /// Current filter; changed only through OnFilterTabContents, which also restyles the buttons.
    /// </summary>
    private FILTER nowFilterButton = FILTER.ALL;
    /// <summary>
    /// Blocks a second filter click until the ChangeTab started by the first one finishes and
    /// clears it.
    /// </summary>
    private bool isFilterChanging = false;
    /// <summary>
    /// Set once a tab's grid is built, so returning to that tab only refreshes the count label.
    /// OnFilterTabContents clears the first three to force a rebuild with the new filter.
    /// </summary>
    private bool isCreatedRewardStory = false;
    private bool isCreatedEventStory = false;
    private bool isCreatedAlbum = false;
    private bool isCreatedMessage = false;

    /// <summary>
    /// Y position the scroll panel is put back to whenever the shown list is replaced, paired with
    /// a zero clip offset so the new list appears from its starting scroll position.
    /// </summary>
    private const float SCROLL_POSITION_Y = -148f;
    //アルバム種別　1:静止画,2:動画,3:ボイス,4:Live2D
    private const int ALBUM_TYPE_STILL = 1;
    /// <summary>
    /// Only STILL and MOVIE get a tap handler in CreateAlbumContainer; released entries of the
    /// other types show a thumbnail with no click action.
    /// </summary>
    private const int ALBUM_TYPE_MOVIE = 2;
    private const int ALBUM_TYPE_VOICE = 3;
    private const int ALBUM_TYPE_LIVE2D = 4;
    /// <summary>
    /// Values of the DTO flag fields (ReleaseFlag, NewFlag); some checks below compare against the
    /// literals 0 and 1 instead.
    /// </summary>
    private const int FLAG_ON = 1;
    private const int FLAG_OFF = 0;

    //コンテナのポジションと移動量
    private readonly Vector3 GRID_POSITION_REWARD_STORY = new Vector3(230, -50, 0);
    /// <summary>
    /// Local position given to each freshly cloned Grid; the reward, event and message grids share
    /// one position, and the album grid uses its own.
    /// </summary>
    private readonly Vector3 GRID_POSITION_EVENT_STORY = new Vector3(230, -50, 0);
    private readonly Vector3 GRID_POSITION_ALBUM = new Vector3(75, -98, 0);
    private readonly Vector3 GRID_POSITION_MESSAGE = new Vector3(230, -50, 0);

    /// <summary>
    /// Local positions of the tab bar under each tab; the first show snaps the bar to one, and
    /// later switches tween it between them.
    /// </summary>
    private readonly Vector3 TAB_TWEEN_POSITION_REWARD_STORY = new Vector3(-170, -24, 0);
    private readonly Vector3 TAB_TWEEN_POSITION_EVENT_STORY = new Vector3(-55, -24, 0);
    private readonly Vector3 TAB_TWEEN_POSITION_ALBUM = new Vector3(55, -24, 0);
    private readonly Vector3 TAB_TWEEN_POSITION_MESSAGE = new Vector3(170, -24, 0);

    private Transform tabBar;
    private TweenPosition tabBarTween;
    /// <summary>
    /// Tab whose container is showing; it is updated only at the end of ChangeTab, after the fades.
    /// </summary>
    private TAB nowSelectTab;
    /// <summary>
    /// Held for the whole run of ChangeTab, so a tab click during a transition is dropped rather
    /// than queued.
    /// </summary>
    private bool isChanging = false;
    /// <summary>
    /// True until the first ChangeTab finishes, and set again by a filter change. While it is true,
    /// ChangeTab skips the same-tab check and uses the fade-in-only path.
    /// </summary>
    private bool isShowPopupFirst = true;

    /// <summary>
    /// Scroll references used to reset the scroll position whenever the shown list is replaced.
    /// </summary>
    private Transform scrollTransform;
    private UIPanel scrollPanel;
    private UIScrollView scrollView;


    //Post通信情報
    private const int COMPEL_MESSAGE_ACTION_TYPE_MEMORY_PLAY = 2;//思い出再生
    #endregion

    #region Unityイベント
    // Use this for initialization
    void Awake()
    {
        //スクロール用情報
        scrollTransform = transform.Find("ScrollPanel");
        // ScrollPanel is forced active, since all four containers live under it and ChangeTab only
        // activates the containers themselves.
        scrollTransform.gameObject.SetActive(true);
        scrollPanel = scrollTransform.GetComponent<UIPanel>();
        scrollView = scrollTransform.GetComponent<UIScrollView>();

        //ヘッダー
        transform.Find("Header/Label").GetComponent<UILabel>().text = Message.RoomMemoryPopupHeaderLabel;

        //キャラ関連
        charaIconObject = transform.Find("CharaInfo/CharaIcon").gameObject;
        charaNameLabel = transform.Find("CharaInfo/CharaName").GetComponent<UILabel>();
        possessionNumberLabel = transform.Find("PossessionNumber").GetComponent<UILabel>();

        //コンテナ情報
        rewardStoryContainer = transform.Find("ScrollPanel/RewardStoryContainer").gameObject;
        eventStoryContainer = transform.Find("ScrollPanel/EventStoryContainer").gameObject;
        albumContainer = transform.Find("ScrollPanel/AlbumContainer").gameObject;
        messageContainer = transform.Find("ScrollPanel/MessageContainer").gameObject;
        // All containers start hidden; ChangeTab activates only the selected tab's container, at
        // alpha 0, and fades it in.
        rewardStoryContainer.SetActive(false);
        eventStoryContainer.SetActive(false);
        albumContainer.SetActive(false);
        messageContainer.SetActive(false);

        //タブ情報
        tabBar = transform.Find("TabPanel/TabBar");
        // The tab bar's TweenPosition duration drives every tab switch, because ChangeTab sets all
        // its fade durations from it.
        tabBarTween = tabBar.GetComponent<TweenPosition>();

        rewardStoryTabTweenColor = transform.Find("TabPanel/RewardStoryTab").GetComponent<TweenColor>();
        rewardStoryTabLabel = transform.Find("TabPanel/RewardStoryTab").GetComponent<UILabel>();
        rewardStoryTabLabel.text = Message.RoomMemoryPopupRewardStoryTab;
        rewardStoryTabEvent = transform.Find("TabPanel/RewardStoryTab").GetComponent<UIEventTrigger>();

        eventStoryTabTweenColor = transform.Find("TabPanel/EventStoryTab").GetComponent<TweenColor>();
        eventStoryTabLabel = transform.Find("TabPanel/EventStoryTab").GetComponent<UILabel>();
        eventStoryTabLabel.text = Message.RoomMemoryPopupEventStoryTab;
        eventStoryTabEvent = transform.Find("TabPanel/EventStoryTab").GetComponent<UIEventTrigger>();

        albumTabTweenColor = transform.Find("TabPanel/AlbumTab").GetComponent<TweenColor>();
        albumTabLabel = transform.Find("TabPanel/AlbumTab").GetComponent<UILabel>();
        albumTabLabel.text = Message.RoomMemoryPopupAlbumTab;
        albumTabEvent = transform.Find("TabPanel/AlbumTab").GetComponent<UIEventTrigger>();

        messageTweenColor = transform.Find("TabPanel/MessageTab").GetComponent<TweenColor>();
        messageTabLabel = transform.Find("TabPanel/MessageTab").GetComponent<UILabel>();
        messageTabLabel.text = Message.RoomMemoryPopupMeaageTab;
        messageTabEvent = transform.Find("TabPanel/MessageTab").GetComponent<UIEventTrigger>();

        //フィルターボタン
        allButtonTransform = transform.Find("FilterButtonPanel/AllButton");
        ownButtonTransform = transform.Find("FilterButtonPanel/OwnButton");
        allButtonEvent = allButtonTransform.GetComponent<UIEventTrigger>();
        ownButtonEvent = ownButtonTransform.GetComponent<UIEventTrigger>();
        allButtonTransform.Find("Label").GetComponent<UILabel>().text = Message.RoomMemoryPopupAll;
        ownButtonTransform.Find("Label").GetComponent<UILabel>().text = Message.RoomMemoryPopupOwn;

        // Called last in Awake; Start then waits on MyRoomMemoryDao.Using before anything reads
        // the DAO's lists or counts.
        MyRoomMemoryDao.Reset();
    }

    // Use this for initialization
    void Start()
    {
        // StartTask yields on MyRoomMemoryDao.Using first, so the character info, the opening
        // REWARD tab, the click handlers and the unplayed-message badge are all set only after it
        // finishes. The opening ChangeTab is started, not awaited, and tab clicks are hooked right
        // after it, so an early click hits the isChanging guard and is dropped.
        StartCoroutine(StartTask());
    }

    // Update is called once per frame
    void Update()
    {
    }
    #endregion

    #region メソッド
    /// <summary>
    /// Startタスク
    /// </summary>
    /// <returns></returns>
    private IEnumerator StartTask()
    {
        //データベースアクセス
        yield return StartCoroutine(MyRoomMemoryDao.Using());

        //キャラ情報をセットする
        SetCharaInfo();

        //理想郷タブでスタートする
        StartCoroutine(ChangeTab(TAB.REWARD));

        //タブのイベントを登録
        SetTabEvent();

        //フィルターボタンのイベントを登録
        SetFilterButtonEvent();

        //管理画面で入力された再生が必須なメッセージで　最優先で再生すべきメッセージがあるかチェック＆アイコンのセット
        SetUnplayedMessageNewIcon();
    }

    /// <summary>
    /// Fills the header: the icon is fetched asynchronously from the character master's ImgUrl and
    /// assigned when the download callback runs, while the name is set at once from
    /// MyRoomMemoryDao.CharaName.
    /// </summary>
    private void SetCharaInfo()
    {
        //キャラアイコンをセット
        MCharaDto dto = MasterDao.MCharaDao.GetDto(MyRoomDao.CharaId);
        String url = dto.ImgUrl;
        // The callback runs only when the download completes, so the icon may appear after the
        // name.
        StartCoroutine(CommonWebRequest.Texture(url,
            (Texture2D texture) =>
            {
                charaIconObject.GetComponent<UITexture>().mainTexture = texture;
            }
        ));

        //キャラ名をセット
        charaNameLabel.text = MyRoomMemoryDao.CharaName;
    }

    /// <summary>
    /// タブのイベント登録を行う
    /// </summary>
    private void SetTabEvent()
    {
        // NGUI EventDelegate resolves its target by a method name string, so renaming
        // OnRewardStoryTab or the other handlers breaks these bindings without a compile error.
        // Each handler only starts ChangeTab with its TAB value.
        EventDelegate ReqNaviRewardStoryDelegate = new EventDelegate(this, "OnRewardStoryTab");
        rewardStoryTabEvent.onClick.Add(ReqNaviRewardStoryDelegate);

        EventDelegate ReqNaviEventStoryDelegate = new EventDelegate(this, "OnEventStoryTab");
        eventStoryTabEvent.onClick.Add(ReqNaviEventStoryDelegate);

        EventDelegate ReqNaviAlbumDelegate = new EventDelegate(this, "OnAlbumTab");
        albumTabEvent.onClick.Add(ReqNaviAlbumDelegate);

        EventDelegate ReqNaviMessageDelegate = new EventDelegate(this, "OnMessageTab");
        messageTabEvent.onClick.Add(ReqNaviMessageDelegate);
    }

    /// <summary>
    /// フィルターボタンのイベント登録を行う
    /// </summary>
    private void SetFilterButtonEvent()
    {
        // Bound by name to OnAllButton and OnOwnButton, which both lead to OnFilterTabContents.
        EventDelegate ReqAllDelegate = new EventDelegate(this, "OnAllButton");
        allButtonEvent.onClick.Add(ReqAllDelegate);

        EventDelegate ReqOwnDelegate = new EventDelegate(this, "OnOwnButton");
        ownButtonEvent.onClick.Add(ReqOwnDelegate);
    }

    //Post通信の結果　再生が必要なメッセージ読み込んで来た時に　ニューアイコンを出す
    public void SetUnplayedMessageNewIcon()
    {
        //メッセージの未再生が１以上あり
        if (MyRoomMemoryDao.UnplayedMessageFlag == 1)
        {
            // メッセージタブ
            GameObject targetTab = transform.Find("TabPanel/MessageTab").gameObject;
            // The badge under MessageTab is only switched on here, and only when
            // UnplayedMessageFlag is exactly 1; nothing in this class switches it off.
            unplayedMessageNewIcon = targetTab.transform.Find("NewIcon").gameObject;
            unplayedMessageNewIcon.SetActive(true);
        }
    }

    /// <summary>
    /// 理想郷タブ が押された場合
    /// </summary>
    public void OnRewardStoryTab()
    {
        // Every tab click goes through ChangeTab, which drops the request while a switch is
        // running or when the tab is already showing.
        StartCoroutine(ChangeTab(TAB.REWARD));
    }

    /// <summary>
    /// 裏話タブ が押された場合
    /// </summary>
    public void OnEventStoryTab()
    {
        StartCoroutine(ChangeTab(TAB.SECRET));
    }

    /// <summary>
    /// アルバムタブ が押された場合
    /// </summary>
    public void OnAlbumTab()
    {
        StartCoroutine(ChangeTab(TAB.ALBUM));
    }

    /// <summary>
    /// メッセージタブ が押された場合
    /// </summary>
    public void OnMessageTab()
    {
        StartCoroutine(ChangeTab(TAB.MESSAGE));
    }

    /// <summary>
    /// タブ押下時にコンテンツを作成し、入れ替える
    /// </summary>
    /// <param name="nextTab">次に表示するタブ</param>
    /// <returns></returns>
    private IEnumerator ChangeTab(TAB nextTab)
    {
        // Dropped, not queued: a click during a running transition is lost.
        if(isChanging == true)
        {
            yield break;
        }
        // Reselecting the showing tab is ignored, except on the first show or after a filter
        // change. In those cases isShowPopupFirst lets the current tab be rebuilt and faded in
        // again.
        if((isShowPopupFirst == false) && (nowSelectTab == nextTab))
        {
            yield break;
        }
        // Both isChanging and isFilterChanging stay set while the waits below run, and they are
        // cleared only on the method's final lines.
        isChanging = true;

        GameObject nextContainer = null;
        Vector3 nextTabPosition = Vector3.zero;

        // Each branch picks the target container and bar position, builds the grid if its flag is
        // unset, and plays the tab's color tween forward to mark it selected.
        if (nextTab == TAB.REWARD)
        {
            nextContainer = rewardStoryContainer;
            nextTabPosition = TAB_TWEEN_POSITION_REWARD_STORY;
            CreateRewardStoryContainer();
            rewardStoryTabTweenColor.PlayForward();
        }
        else if (nextTab == TAB.SECRET)
        {
            nextContainer = eventStoryContainer;
            nextTabPosition = TAB_TWEEN_POSITION_EVENT_STORY;
            CreateEventStoryContainer();
            eventStoryTabTweenColor.PlayForward();
        }
        else if (nextTab == TAB.ALBUM)
        {
            nextContainer = albumContainer;
            nextTabPosition = TAB_TWEEN_POSITION_ALBUM;
            CreateAlbumContainer();
            albumTabTweenColor.PlayForward();
        }
        else if (nextTab == TAB.MESSAGE)
        {
            nextContainer = messageContainer;
            nextTabPosition = TAB_TWEEN_POSITION_MESSAGE;
            CreateMessageContainer();
            messageTweenColor.PlayForward();
        }

        // First show or filter change: no outgoing container is faded, the bar jumps without
        // tweening, and only the target fades from 0 to 1 over the tab bar tween's duration.
        if (isShowPopupFirst == true)
        {
            tabBar.localPosition = nextTabPosition;

            // Alpha is zeroed before activation so the container starts invisible when the tween
            // begins.
            nextContainer.GetComponent<UIWidget>().alpha = 0f;
            nextContainer.SetActive(true);
            TweenAlpha visiblelTween = nextContainer.GetComponent<TweenAlpha>();
            visiblelTween.from = 0f;
            visiblelTween.to = 1f;
            // The fade length is tied to the bar tween's duration even though the bar does not
            // move on this path.
            visiblelTween.duration = tabBarTween.duration;
            visiblelTween.ResetToBeginning();
            visiblelTween.PlayForward();

            // The method does not finish, and the guards stay set, until the fade-in time has
            // passed.
            yield return new WaitForSeconds(visiblelTween.duration);
        }
        else
        {
            //タブを移動
            tabBarTween.from = tabBar.localPosition;
            tabBarTween.to = nextTabPosition;
            tabBarTween.ResetToBeginning();
            tabBarTween.PlayForward();

            //「今のコンテナ」を非表示に
            GameObject nowContainer = null;
            // The outgoing tab is deselected by reversing its color tween, and its container is
            // chosen for fading out.
            if (nowSelectTab == TAB.REWARD)
            {
                nowContainer = rewardStoryContainer;
                rewardStoryTabTweenColor.PlayReverse();
            }
            else if (nowSelectTab == TAB.SECRET)
            {
                nowContainer = eventStoryContainer;
                eventStoryTabTweenColor.PlayReverse();
            }
            else if (nowSelectTab == TAB.ALBUM)
            {
                nowContainer = albumContainer;
                albumTabTweenColor.PlayReverse();
            }
            else if (nowSelectTab == TAB.MESSAGE)
            {
                nowContainer = messageContainer;
                messageTweenColor.PlayReverse();
            }

            TweenAlpha invisiblTween = nowContainer.GetComponent<TweenAlpha>();
            invisiblTween.from = 1f;
            invisiblTween.to = 0f;
            // The fade-out takes half the bar's time and the fade-in then takes the full time.
            // With a 0.4 s bar tween, the switch lasts 0.2 s + 0.4 s = 0.6 s, while the bar itself
            // finishes at 0.4 s.
            invisiblTween.duration = tabBarTween.duration / 2f;
            invisiblTween.ResetToBeginning();
            invisiblTween.PlayForward();


            //コンテナの表示が遮断されたら切り替える
            yield return new WaitForSeconds(invisiblTween.duration);

            //タブ移動が終わったらコンテナを非表示に
            nowContainer.SetActive(false);

            // The scroll reset happens while neither container is visible, so the jump back to
            // SCROLL_POSITION_Y with a zero clip offset is not seen. DisableSpring stops a running
            // spring from moving the panel afterwards.
            scrollView.DisableSpring();
            scrollTransform.localPosition = new Vector3(scrollTransform.localPosition.x, SCROLL_POSITION_Y, scrollTransform.localPosition.z);
            scrollPanel.clipOffset = Vector2.zero;


            //次のコンテナを表示
            nextContainer.GetComponent<UIWidget>().alpha = 0f;
            nextContainer.SetActive(true);
            TweenAlpha visiblTween = nextContainer.GetComponent<TweenAlpha>();
            visiblTween.from = 0f;
            visiblTween.to = 1f;
            visiblTween.duration = tabBarTween.duration;
            visiblTween.ResetToBeginning();
            visiblTween.PlayForward();


            //コンテナが表示されきったらアニメーション終了
            yield return new WaitForSeconds(visiblTween.duration);
        }

        // State is committed only after the fades. Clearing isFilterChanging here is what
        // re-enables the filter buttons after OnFilterTabContents.
        nowSelectTab = nextTab;
        isChanging = false;
        isFilterChanging = false;
        isShowPopupFirst = false;
    }

    /// <summary>
    /// 理想郷のContainerを作成する
    /// </summary>
    private void CreateRewardStoryContainer()
    {
        // The count label is shown for the three counted tabs; CreateMessageContainer hides it.
        possessionNumberLabel.gameObject.SetActive(true);

        //すでに作成済みなら作らない
        if (isCreatedRewardStory == true)
        {
            // Already built for the current filter, so only the label is refreshed from the DAO as
            // released/total; for example, 3 released of 8 gives 3/8.
            possessionNumberLabel.text = MyRoomMemoryDao.RewardStoryReleaseCount + "/" + MyRoomMemoryDao.RewardStoryAllCount;
            return;
        }

        //一度前回のものがあれば削除しておく
        if (rewardStoryContainer.transform.Find("Grid") != null)
        {
            // Destroy is deferred to the end of the frame, so the old Grid still exists beside the
            // new one for that frame. The new clone is used by reference, not looked up by name.
            Destroy(rewardStoryContainer.transform.Find("Grid").gameObject);
        }

        // GridBase is activated only while cloning, so the clone comes out active; it is then
        // hidden again so the template itself never shows.
        Transform prefabGrid = rewardStoryContainer.transform.Find("GridBase");
        prefabGrid.gameObject.SetActive(true);
        Transform grid = Instantiate(prefabGrid, rewardStoryContainer.transform);
        prefabGrid.gameObject.SetActive(false);
        grid.localScale = new Vector3(1, 1, 1);
        grid.localPosition = GRID_POSITION_REWARD_STORY;
        grid.name = "Grid";
        GameObject itemBase = grid.Find("ItemBase").gameObject;
        // Set on the template before rows are cloned, so every row inherits the button text.
        itemBase.transform.Find("ReadButton/Label").GetComponent<UILabel>().text = Message.RoomMemoryPopupReadItem;

        IList<MemoryStoryDto> memoryStoryList = MyRoomMemoryDao.RewardStoryList;
        bool hasItem = false;
        foreach (MemoryStoryDto memoryStoryDto in memoryStoryList)
        {
            // The OWN filter drops locked entries (ReleaseFlag FLAG_OFF); ALL keeps them and shows
            // them with the locked layout below.
            if (nowFilterButton == FILTER.OWN)
            {
                if (memoryStoryDto.ReleaseFlag == FLAG_OFF) { continue; }
            }

            // A missing story or title master returns from the whole method, not just this row, so
            // none of the steps after the loop run.
            MGstoryDto masterStory = MasterDao.MGstoryDao.GetDto(memoryStoryDto.GstoryId);
            if(masterStory == null)
            {
                return;
            }

            MTitleDto masterTitle = MasterDao.MTitleDao.GetDto(masterStory.TitleId);
            if(masterTitle == null)
            {
                return;
            }

            int titleId = masterStory.TitleId;
            string Icon = masterStory.ImgUrl;
            string titleUrl = masterTitle.ImgUrl;
            string title = masterStory.Name;

            // Rows are cloned under the new grid from ItemBase, which already carries the
            // read-button label set above.
            GameObject createObject = Instantiate(itemBase, grid);
            // The zero-padded sort number becomes the object name, so 42 becomes 00042 and names
            // sort in the same order as the numbers.
            createObject.name = memoryStoryDto.SortNumber.ToString("00000");

            //理想郷
            //ストーリーアイコン
            createObject.AddComponent<LazyLoadTexture>().SetUrl(Icon,
                (Texture2D texture) =>
                {
                    // Runs when LazyLoadTexture delivers the icon: the loading indicator is hidden
                    // and the icon's TweenAlpha is enabled to fade it in. createObject is declared
                    // inside the loop, so each callback updates its own row.
                    createObject.transform.Find("Loading").gameObject.SetActive(false);
                    createObject.transform.Find("Icon").GetComponent<UITexture>().mainTexture = texture;
                    createObject.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;
                }
            );

            //NEW表示
            bool isNewBand = (memoryStoryDto.NewFlag == FLAG_ON) ? true : false;
            // The NEW band shows only when NewFlag equals FLAG_ON; any other value hides it.
            createObject.transform.Find("NewBand").gameObject.SetActive(isNewBand);

            //作品タイトルロゴ
            createObject.AddComponent<LazyLoadTexture>().SetUrl(titleUrl,
                (Texture2D texture) =>
                {
                    createObject.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
                }
            );

            //詳細
            createObject.transform.Find("Story").GetComponent<UILabel>().text = title;
            createObject.transform.Find("Details").GetComponent<UILabel>().text = memoryStoryDto.Details;

            //再生ボタン
            if (memoryStoryDto.ReleaseFlag == FLAG_ON)
            {
                // Only released stories get a working read button; tapping it passes the bound
                // GstoryId to StartStory.
                EventDelegate ReqStartStoryDelegate = new EventDelegate(this, "StartStory");
                ReqStartStoryDelegate.parameters[0].value = memoryStoryDto.GstoryId;
                UIEventTrigger startStorytriggerEvent = createObject.transform.Find("ReadButton").GetComponent<UIEventTrigger>();
                startStorytriggerEvent.onClick.Add(ReqStartStoryDelegate);

                createObject.transform.Find("ReadButton").gameObject.SetActive(true);
                createObject.transform.Find("NoLabel").gameObject.SetActive(false);
                createObject.transform.Find("Details").gameObject.SetActive(true);
            }
            else
            {
                // Locked layout: NoLabel carries the fixed locked text, and its child Label shows
                // the Details text in place of the Details widget.
                createObject.transform.Find("NoLabel").GetComponent<UILabel>().text = Message.RoomMemoryPopupNoStoryLabel;
                createObject.transform.Find("NoLabel/Label").GetComponent<UILabel>().text = memoryStoryDto.Details;
                createObject.transform.Find("ReadButton").gameObject.SetActive(false);
                createObject.transform.Find("NoLabel").gameObject.SetActive(true);
                createObject.transform.Find("Details").gameObject.SetActive(false);

            }

            //アイコンタップ
            EventDelegate ackStoryThumbnailDelegate = new EventDelegate(this, "OnStoryThumbnail");
            // Every row, locked or not, opens the detail popup with its whole DTO when the icon is
            // tapped.
            ackStoryThumbnailDelegate.parameters[0].value = memoryStoryDto;
            UIEventTrigger ackStoryThumbnailTriggerEvent = createObject.transform.Find("Icon").GetComponent<UIEventTrigger>();
            ackStoryThumbnailTriggerEvent.onClick.Add(ackStoryThumbnailDelegate);

            // hasItem records whether any row was added, which the OWN empty check below needs.
            if (hasItem == false)
            {
                hasItem = true;
            }

            createObject.SetActive(true);
        }

        //--------------------------------------
        //アイテム数が０のときはなしラベルを出す
        GameObject noneLabel = rewardStoryContainer.transform.Find("EmptyLabel").gameObject;
        noneLabel.SetActive(false);
        // With ALL, the empty text (MyRoomCharaStoryAddLater) shows only when the DAO list itself
        // is empty.
        if (memoryStoryList.Count <= 0 && nowFilterButton == FILTER.ALL)
        {
            noneLabel.SetActive(true);
            noneLabel.GetComponent<UILabel>().text = Message.MyRoomCharaStoryAddLater;
        }

        // With OWN, the empty text (MyRoomCharaNoneItem) shows when every entry was filtered out,
        // for example a list of 5 with none released.
        if (nowFilterButton == FILTER.OWN && hasItem == false)
        {
            noneLabel.gameObject.SetActive(true);
            noneLabel.GetComponent<UILabel>().text = Message.MyRoomCharaNoneItem;
        }

        //--------------------------------------
        //Prefab非表示
        itemBase.SetActive(false);
        //--------------------------------------

        //グリッド再配置
        grid.GetComponent<UIGrid>().Reposition();

        // 持っている数
        possessionNumberLabel.text = MyRoomMemoryDao.RewardStoryReleaseCount + "/" + MyRoomMemoryDao.RewardStoryAllCount;

        // Reached only when the loop finished; the flag makes the next visit to this tab skip the
        // rebuild.
        isCreatedRewardStory = true;
    }

    /// <summary>
    /// 裏話のContainerを作成する
    /// </summary>
    private void CreateEventStoryContainer()
    {
        // The event build mirrors the reward build, but it filters by story genre and derives its
        // own counts.
        possessionNumberLabel.gameObject.SetActive(true);

        //すでに作成済みなら作らない
        if (isCreatedEventStory == true)
        {
            // Reopening reuses the counts cached from the last build rather than the DAO's raw
            // totals.
            possessionNumberLabel.text = eventStoryReleaseCount + @"/" + eventStoryAllCount;
            return;
        }

        //一度前回のものがあれば削除しておく
        if (eventStoryContainer.transform.Find("Grid") != null)
        {
            Destroy(eventStoryContainer.transform.Find("Grid").gameObject);
        }

        Transform prefabGrid = eventStoryContainer.transform.Find("GridBase");
        prefabGrid.gameObject.SetActive(true);
        Transform grid = Instantiate(prefabGrid, eventStoryContainer.transform);
        prefabGrid.gameObject.SetActive(false);
        grid.localScale = new Vector3(1, 1, 1);
        grid.localPosition = GRID_POSITION_EVENT_STORY;
        grid.name = "Grid";
        GameObject itemBase = grid.Find("ItemBase").gameObject;
        itemBase.transform.Find("ReadButton/Label").GetComponent<UILabel>().text = Message.RoomMemoryPopupReadItem;

        // cnt and releaseCount tally the entries skipped by the genre check (all of them, and the
        // released ones) so they can be removed from the totals below. isAppend records whether
        // any row was added.
        bool isAppend = false;
        int cnt = 0;
        int releaseCount = 0;
        IList<MemoryStoryDto> memoryStoryList = MyRoomMemoryDao.EventStoryList;
        foreach (MemoryStoryDto memoryStoryDto in memoryStoryList)
        {
            // The genre check runs before the filter check, so the skip tallies are the same under
            // ALL and OWN.
            MGstoryDto masterStory = MasterDao.MGstoryDao.GetDto(memoryStoryDto.GstoryId);

            //裏話のみを表示
            if (masterStory == null || masterStory.GenreId != 9) {
                // Entries with no story master, or with a GenreId other than 9, are counted and
                // skipped, never shown as rows.
                cnt++;
                if (memoryStoryDto.ReleaseFlag == FLAG_ON) {
                    releaseCount++;
                }
                continue;
            }

            // The OWN filter then drops locked entries among those that pass the genre check.
            if (nowFilterButton == FILTER.OWN) {
                if (memoryStoryDto.ReleaseFlag == FLAG_OFF) { continue; }
            }

            MTitleDto masterTitle = MasterDao.MTitleDao.GetDto(masterStory.TitleId);
            if (masterTitle == null)
            {
                return;
            }

            int titleId = masterStory.TitleId;
            string Icon = masterStory.ImgUrl;
            string titleUrl = masterTitle.ImgUrl;
            string title = masterStory.Name;

            GameObject createObject = Instantiate(itemBase, grid);
            createObject.name = memoryStoryDto.SortNumber.ToString("00000");

            //裏話
            //ストーリーアイコン
            createObject.AddComponent<LazyLoadTexture>().SetUrl(Icon,
                (Texture2D texture) =>
                {
                    createObject.transform.Find("Loading").gameObject.SetActive(false);
                    createObject.transform.Find("Icon").GetComponent<UITexture>().mainTexture = texture;
                    createObject.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;
                }
            );

            //NEW表示
            bool isNewBand = (memoryStoryDto.NewFlag == FLAG_ON) ? true : false;
            createObject.transform.Find("NewBand").gameObject.SetActive(isNewBand);

            //作品タイトルロゴ
            createObject.AddComponent<LazyLoadTexture>().SetUrl(titleUrl,
                (Texture2D texture) =>
                {
                    createObject.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
                }
            );

            //詳細
            createObject.transform.Find("Story").GetComponent<UILabel>().text = title;
            // Event rows show GachaSeriesTitle in Details, where reward rows show the Details
            // text.
            createObject.transform.Find("Details").GetComponent<UILabel>().text = memoryStoryDto.GachaSeriesTitle;

            //再生ボタン
            if (memoryStoryDto.ReleaseFlag == FLAG_ON)
            {
                // Locked rows only swap the read button for NoLabel. Unlike reward rows, NoLabel's
                // text is not set here, and Details stays as the template left it.
                EventDelegate ReqMessageStartStoryDelegate = new EventDelegate(this, "StartStory");
                ReqMessageStartStoryDelegate.parameters[0].value = memoryStoryDto.GstoryId;
                UIEventTrigger startMessageStorytriggerEvent = createObject.transform.Find("ReadButton").GetComponent<UIEventTrigger>();
                startMessageStorytriggerEvent.onClick.Add(ReqMessageStartStoryDelegate);

                createObject.transform.Find("ReadButton").gameObject.SetActive(true);
                createObject.transform.Find("NoLabel").gameObject.SetActive(false);
            }
            else
            {
                createObject.transform.Find("ReadButton").gameObject.SetActive(false);
                createObject.transform.Find("NoLabel").gameObject.SetActive(true);
            }

            //アイコンタップ
            EventDelegate ackStoryThumbnailDelegate = new EventDelegate(this, "OnStoryThumbnail");
            ackStoryThumbnailDelegate.parameters[0].value = memoryStoryDto;
            UIEventTrigger ackStoryThumbnailTriggerEvent = createObject.transform.Find("Icon").GetComponent<UIEventTrigger>();
            ackStoryThumbnailTriggerEvent.onClick.Add(ackStoryThumbnailDelegate);

            if (isAppend== false)
            {
                isAppend = true;
            }
            createObject.SetActive(true);
        }

        GameObject noneLabel = eventStoryContainer.transform.Find("EmptyLabel").gameObject;
        noneLabel.SetActive(false);
        // Only OWN with no rows shows the empty text; an event list with nothing to show under ALL
        // leaves the label hidden.
        if (nowFilterButton == FILTER.OWN && isAppend == false)
        {
            noneLabel.gameObject.SetActive(true);
            noneLabel.GetComponent<UILabel>().text = Message.MyRoomCharaNoneItem;
        }

        //--------------------------------------
        //Prefab非表示
        itemBase.SetActive(false);
        //--------------------------------------

        //グリッド再配置
        grid.GetComponent<UIGrid>().Reposition();

        // 持っている数
        this.eventStoryReleaseCount = MyRoomMemoryDao.EventStoryReleaseCount - releaseCount;
        // Both totals exclude the skipped entries. With DAO counts of 6 released of 10 and 3
        // skipped, one of them released, the label reads 5/7.
        eventStoryAllCount = MyRoomMemoryDao.EventStoryAllCount - cnt;
        possessionNumberLabel.text = eventStoryReleaseCount + @"/" + eventStoryAllCount;

        isCreatedEventStory = true;
    }

    /// <summary>
    /// アルバムのContainerを作成する
    /// </summary>
    private void CreateAlbumContainer()
    {
        // The album tab shows a thumbnail grid padded to full rows of three.
        possessionNumberLabel.gameObject.SetActive(true);

        //すでに作成済みなら作らない
        if (isCreatedAlbum == true)
        {
            possessionNumberLabel.text = MyRoomMemoryDao.AlbumReleaseCount + "/" + MyRoomMemoryDao.AlbumAllCount;
            return;
        }

        //一度前回のものがあれば削除しておく
        if (albumContainer.transform.Find("Grid") != null)
        {
            Destroy(albumContainer.transform.Find("Grid").gameObject);
        }

        Transform prefabGrid = albumContainer.transform.Find("GridBase");
        prefabGrid.gameObject.SetActive(true);
        Transform grid = Instantiate(prefabGrid, albumContainer.transform);
        prefabGrid.gameObject.SetActive(false);
        grid.localScale = new Vector3(1, 1, 1);
        grid.localPosition = GRID_POSITION_ALBUM;
        grid.name = "Grid";
        GameObject itemBase = grid.Find("ItemBase").gameObject;

        // cnt counts every row added, including locked rows under ALL; it drives the empty check
        // and the padding below.
        int cnt = 0;
        IList<MemoryAlbumDto> memoryAlbumList = MyRoomMemoryDao.AlbumList;
        foreach (MemoryAlbumDto memoryAlbumDto in memoryAlbumList)
        {
            if (nowFilterButton == FILTER.OWN) //未開放は飛ばす
            {
                if (memoryAlbumDto.ReleaseFlag == 0) { continue; }
            }

            GameObject createObject = Instantiate(itemBase, grid);
            createObject.name = memoryAlbumDto.SortNumber.ToString("00000");

            // Locked entries still get a row and a name under ALL, but no thumbnail download and
            // no tap handler.
            if (memoryAlbumDto.ReleaseFlag == 0) //未開放はNoImage
            {
                createObject.transform.Find("Icon").gameObject.SetActive(false);
                createObject.transform.Find("NoImage").gameObject.SetActive(true);
            }
            else
            {
                //サムネイル
                StartCoroutine(CommonWebRequest.Texture(memoryAlbumDto.ThumbnailFileName,
                (Texture2D texture) =>
                {
                    // The thumbnail download starts right away through CommonWebRequest.Texture,
                    // unlike the lazy loading used for story icons; the two trailing zeros are
                    // passed through as given.
                    createObject.transform.Find("Icon").GetComponent<UITexture>().mainTexture = texture;
                }, 0, 0));

                // The real icon replaces the NoImage placeholder as soon as the row is made,
                // before the texture arrives.
                createObject.transform.Find("Icon").gameObject.SetActive(true);
                createObject.transform.Find("NoImage").gameObject.SetActive(false);

                //アイコンタップ
                if (memoryAlbumDto.AlbumType == ALBUM_TYPE_STILL) //静止画
                {
                    // The tap handler sits on the row object itself, not on Icon. Still images
                    // open AlbumDownloadPopup with the DownloadFileName.
                    EventDelegate ackTapThumbnailDelegate = new EventDelegate(this, "OnTapThumbnail");
                    ackTapThumbnailDelegate.parameters[0].value = memoryAlbumDto.DownloadFileName;
                    UIEventTrigger ackTapThumbnailTriggerEvent = createObject.GetComponent<UIEventTrigger>();
                    ackTapThumbnailTriggerEvent.onClick.Add(ackTapThumbnailDelegate);
                }
                else if (memoryAlbumDto.AlbumType == ALBUM_TYPE_MOVIE) //動画
                {
                    EventDelegate ackTapThumbnailMovieDelegate = new EventDelegate(this, "OnTapThumbnailMovie");
                    ackTapThumbnailMovieDelegate.parameters[0].value = memoryAlbumDto.DownloadFileName;
                    UIEventTrigger ackTapThumbnailMovieTriggerEvent = createObject.GetComponent<UIEventTrigger>();
                    ackTapThumbnailMovieTriggerEvent.onClick.Add(ackTapThumbnailMovieDelegate);
                }
            }

            //NEW表示
            bool isNewBand = (memoryAlbumDto.NewFlag == FLAG_ON) ? true : false;
            createObject.transform.Find("NewBand").gameObject.SetActive(isNewBand);

            //アイコン下説明文
            createObject.transform.Find("Label").GetComponent<UILabel>().text = memoryAlbumDto.Name;

            createObject.SetActive(true);

            cnt++;

        }

        //--------------------------------------
        //ボタンが押せないときの飾りを表示
        //DummyButton
        GameObject nonSparkleObject = albumContainer.transform.Find("DummySprite").gameObject;
        // DummySprite is the filler cell cloned to pad the last row.
        GameObject noneLabel = albumContainer.transform.Find("EmptyLabel").gameObject;
        noneLabel.SetActive(false);
        if (nowFilterButton == FILTER.OWN && cnt == 0)
        {
            noneLabel.gameObject.SetActive(true);
            noneLabel.GetComponent<UILabel>().text = Message.MyRoomCharaNoneItem;
        }
        // Pads the grid to a multiple of three: cnt 7 gives 7 % 3 = 1, so 3 - 1 = 2 dummies and 9
        // cells, while cnt 6 adds none.
        if (cnt % 3 != 0)
        {
            for (int i = 0; i < (3 - cnt % 3); i++)
            {
                GameObject dummyObject = Instantiate(nonSparkleObject, grid);
                dummyObject.SetActive(true);
            }
        }
        //--------------------------------------

        //--------------------------------------
        //Prefab非表示
        itemBase.SetActive(false);
        //--------------------------------------

        //グリッド再配置
        grid.GetComponent<UIGrid>().Reposition();

       // 持っている数
        possessionNumberLabel.text = MyRoomMemoryDao.AlbumReleaseCount + "/" + MyRoomMemoryDao.AlbumAllCount;

        // As in the other builders, the flag is set last, and a filter change clears it.
        isCreatedAlbum = true;
    }

    /// <summary>
    /// メッセージのContainerを作成する
    /// </summary>
    private void CreateMessageContainer()
    {
        //一度前回のものがあれば削除しておく
        if (messageContainer.transform.Find("Grid") != null)
        {
            // The message grid has no build-flag check, so it is destroyed and rebuilt on every
            // visit to the tab and always reflects the current UnplayedFlag values.
            Destroy(messageContainer.transform.Find("Grid").gameObject);
        }

        // Messages have no released/total count, so the shared count label is hidden.
        possessionNumberLabel.gameObject.SetActive(false);

        Transform prefabGrid = messageContainer.transform.Find("GridBase");
        prefabGrid.gameObject.SetActive(true);
        Transform grid = Instantiate(prefabGrid, messageContainer.transform);
        prefabGrid.gameObject.SetActive(false);
        grid.localScale = new Vector3(1, 1, 1);
        grid.localPosition = GRID_POSITION_MESSAGE;
        grid.name = "Grid";
        GameObject itemBase = grid.Find("ItemBase").gameObject;

        int cnt = 0;
        IList<MemoryMessageDto> messageList = MyRoomMemoryDao.MessageList;
        // The filter is not applied here; every message gets a row with a date, a caption and a
        // read button.
        foreach (MemoryMessageDto messageDto in messageList)
        {
            GameObject createObject = Instantiate(itemBase, grid);
            createObject.name = messageDto.SortNumber.ToString("00000");

            //NEW表示
            if (messageDto.UnplayedFlag == 1) //未再生
            {
                // Only rows with UnplayedFlag 1 switch their band on; other rows keep the
                // template's state.
                createObject.transform.Find("NewBand").gameObject.SetActive(true);
            }

            //DateLabel
            Transform dateLabel = createObject.transform.Find("DateLabel");
            dateLabel.GetComponent<UILabel>().text = messageDto.StartDate;

            //TitleLabel
            Transform titleLabel = createObject.transform.Find("TitleLabel");
            titleLabel.GetComponent<UILabel>().text = messageDto.Caption;

            //再生ボタン
            EventDelegate ackMessageStartStoryDelegate = new EventDelegate(this, "MessageStartStory");
            // Tapping plays the message's GstoryId through MessageStartStory, which also posts a
            // play log.
            ackMessageStartStoryDelegate.parameters[0].value = messageDto.GstoryId;
            UIEventTrigger ackMessageStartStoryTriggerEvent = createObject.transform.Find("ReadButton").GetComponent<UIEventTrigger>();
            ackMessageStartStoryTriggerEvent.onClick.Add(ackMessageStartStoryDelegate);
            createObject.transform.Find("ReadButton/Label").GetComponent<UILabel>().text = Message.RoomMemoryPopupReadItem;

            createObject.transform.Find("ReadButton").gameObject.SetActive(true);
        }

        //--------------------------------------
        //Prefab非表示
        itemBase.SetActive(false);
        //--------------------------------------

        isCreatedMessage = true;
    }

    //メモリー詳細表示
    public void OnStoryThumbnail(MemoryStoryDto dto)
    {
        // The detail popup prefab is loaded from Resources on each tap and given the entry's item
        // id and release flag, so locked entries open it too.
        GameObject ackGachaItemDetailPopup = Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaItemDetailPopup");
        GameObject createPopup = CommonPopupManager.ShowPopup(ackGachaItemDetailPopup, null);
        // memoryIconをタップしたとき
        createPopup.GetComponent<GachaItemDetailPopup>().ShowItemDetailPopupTask(dto.GetItemId, dto.ReleaseFlag, false, string.Empty);
    }

    /// <summary>
    /// 静止画選択時処理
    /// </summary>
    public void OnTapThumbnail(string downloadFileName)
    {
        // The prefab is loaded from Resources on each tap; the popup is given downloadFileName to
        // load and show the still image.
        GameObject ackAlbumDownloadPopup = Resources.Load<GameObject>("Prefabs/Popup/AlbumDownloadPopup");
        GameObject createPopup = CommonPopupManager.ShowPopup(ackAlbumDownloadPopup, null);
        //静止画を読み込んで表示
        createPopup.GetComponent<AlbumDownloadPopup>().SetThumnailTexture(downloadFileName, true);
    }

    /// <summary>
    /// 動画選択時処理
    /// </summary>
    public void OnTapThumbnailMovie(string downloadFileName)
    {
        // ダウンロード済み動画ファイル名
        string movieFilePath = downloadFileName;

        // An empty file name does nothing. Otherwise the current SCENE_NAME from SessionData, with
        // HomeScene as the fallback, is saved as MOVIE_RETURN_SCENE before the movie panel plays
        // the local file with the "room" argument.
        if (movieFilePath != string.Empty)
        {
            // 動画再生画面に戻ってくるシーンの設定
            SessionData.Set<SceneName>(SessionDataKey.MOVIE_RETURN_SCENE, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME,SceneName.HomeScene));
            // 動画ダウンロードパネル 
            GameObject prefab = Resources.Load<GameObject>("Prefabs/Panel/DownloadMoviePanel");
            // 動画ダウンロードパネル生成
            GameObject createPopup = CommonPopupManager.ShowPopup(prefab, null);
            // ローカル動画再生
            createPopup.GetComponent<DownloadMoviePanel>().LocalMoviePlay(movieFilePath, "room");
        }
    }

    //下部管理（表示・非表示）
    public void OnAllButton()
    {
        // Both filter buttons share OnFilterTabContents.
        OnFilterTabContents(FILTER.ALL);
    }

    //下部管理（表示・非表示）
    public void OnOwnButton()
    {
        OnFilterTabContents(FILTER.OWN);
    }

    //下部管理（表示・非表示）
    private void OnFilterTabContents(FILTER filterType)
    {
        // Clicking the filter that is already active does nothing.
        if (nowFilterButton == filterType)
        {
            return;
        }
        // Ignored while a previous filter change is still running its ChangeTab.
        if (isFilterChanging == true)
        {
            return;
        }
        isFilterChanging = true;

        // The scroll is reset here because ChangeTab's first-show path does not reset it.
        scrollView.DisableSpring();
        scrollTransform.localPosition = new Vector3(scrollTransform.localPosition.x, SCROLL_POSITION_Y, scrollTransform.localPosition.z);
        scrollPanel.clipOffset = Vector2.zero;

        nowFilterButton = filterType;
        SetFilterButton(filterType);

        // The message grid is rebuilt on every visit anyway, so only the three filterable flags
        // are cleared; the tabs not showing rebuild on their next visit.
        isCreatedRewardStory = false;
        isCreatedEventStory = false;
        isCreatedAlbum = false;

        // Reuses the first-show path so ChangeTab accepts the same tab and fades the rebuilt list
        // in without sliding the tab bar.
        isShowPopupFirst = true;

        //新しいコンテナを作成する
        StartCoroutine(ChangeTab(nowSelectTab));
    }

    // フィルター選択ボタンの色を設定する
    private void SetFilterButton(FILTER filterButton)
    {
        // Both colors come from HTML codes through GetColor; the first code includes alpha, and
        // the second leaves alpha at 1.
        Color colorFFFFFFFF = GetColor(@"#CE5296FF");
        Color colorFFFFFF = GetColor(@"#FFFFFF");

        // Both button sprites get the same tint, so only the sprite names and label colors mark
        // the selected button.
        allButtonTransform.GetComponent<UISprite>().color = colorFFFFFFFF;
        ownButtonTransform.GetComponent<UISprite>().color = colorFFFFFFFF;

        // The selected button gets its on sprite and a white label; the other gets its off sprite
        // and a label in the tint color.
        if (filterButton == FILTER.ALL)
        {
            allButtonTransform.GetComponent<UISprite>().spriteName = @"tab_rank_on1";
            ownButtonTransform.GetComponent<UISprite>().spriteName = @"tab_rank_off2";
            allButtonTransform.Find("Label").GetComponent<UILabel>().color = colorFFFFFF;
            allButtonTransform.Find("Label").GetComponent<UILabel>().effectColor = colorFFFFFF;
            ownButtonTransform.Find("Label").GetComponent<UILabel>().color = colorFFFFFFFF;
            ownButtonTransform.Find("Label").GetComponent<UILabel>().effectColor = colorFFFFFFFF;
        }
        else if (filterButton == FILTER.OWN)
        {
            allButtonTransform.GetComponent<UISprite>().spriteName = @"tab_rank_off1";
            ownButtonTransform.GetComponent<UISprite>().spriteName = @"tab_rank_on2";
            allButtonTransform.Find("Label").GetComponent<UILabel>().color = colorFFFFFFFF;
            allButtonTransform.Find("Label").GetComponent<UILabel>().effectColor = colorFFFFFFFF;
            ownButtonTransform.Find("Label").GetComponent<UILabel>().color = colorFFFFFF;
            ownButtonTransform.Find("Label").GetComponent<UILabel>().effectColor = colorFFFFFF;
        }
    }

    /// <summary>
    /// Bound by name from the reward and event read buttons. It closes the popup, stores the story
    /// id in SessionData for the story scene and starts loading that scene.
    /// </summary>
    private void StartStory(int gstoryId)
    {
        CommonPopupManager.ClosePopup();
        SessionData.Set<int>(SessionDataKey.STORY_GSTORY_ID, gstoryId);
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    /// <summary>
    /// Makes the same scene change as StartStory, then posts a play log with the story id and play
    /// type to the API; the request starts after the load has begun.
    /// </summary>
    private void MessageStartStory(int gstoryId)
    {
        CommonPopupManager.ClosePopup();

        SessionData.Set<int>(SessionDataKey.STORY_GSTORY_ID, gstoryId);
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));

        //ユーザー行動ログ
        action_type = COMPEL_MESSAGE_ACTION_TYPE_MEMORY_PLAY;

        IDictionary<string, object> requestParams = new Dictionary<string, object>();
        requestParams.Add("m_gstory_id", gstoryId);
        requestParams.Add("play_message_type", action_type);
        StartCoroutine(CommonWebRequest.Api("/api/post_compel_message_api.php", requestParams));
    }

    /// <summary>
    /// Public, with no binding in this class; it closes the popup through CommonPopupManager.
    /// </summary>
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// HEX(html)カラーコードをColorに変換するメソッド
    /// </summary>
    /// <param name="colorCode">カラーコード</param>
    /// <returns>Color</returns>
    private Color GetColor(string colorCode)
    {
        Color color;
        // Parses #RRGGBB or #RRGGBBAA; the boolean result is not checked, and the out value is
        // returned as it is.
        ColorUtility.TryParseHtmlString(colorCode, out color);

        return color;
    }
    #endregion
}
