/// <summary>
/// Drives the vote office screen, which lists vote characters in two tabs: every character (MULTI)
/// or the characters of one chosen group (GROUP). Awake finds the scene objects and restores the
/// saved sort choices. Start runs StartTask, which fetches data through VoteOfficeDao and then
/// calls SetData to rebuild the grids from the filtered and sorted list. Update, the drag callbacks
/// and the MoreStart state together add more buttons in pages when the list is held at the bottom.
/// Tapping a tab, a sort entry or a group button saves the choice to VCPermanentData and runs
/// StartTask again. Tapping a character asks the server for the vote status and picks a popup from
/// the answer.
/// </summary>
public class VoteOfficeSceneController : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// スクロールの状態
    /// </summary>
    public enum SCROLL_STATUS
    {
        /// <summary>
        /// Paging state read by Update. It moves none → dragStart on drag, then readMore sets
        /// displaying, and readMoreChara sets displayFinish; the next drag start or scroll stop
        /// returns it to none. apiStart, apiComplete and displayStart are never assigned in this
        /// class.
        /// </summary>
        none,
        dragStart,
        apiStart,
        apiComplete,
        displayStart,
        displaying,
        displayFinish
    }

    /// <summary>
    /// タブ
    /// </summary>
    public enum TAB
    {
        /// <summary>
        /// The value also decides the grid, the background sprite and the group id sent to the
        /// server: MULTI always sends 0.
        /// </summary>
        MULTI = 1,
        GROUP = 2
    }

    /// <summary>
    /// ソートの状態
    /// </summary>
    public enum SORT
    {
        /// <summary>
        /// Saved to VCPermanentData as its integer value (RELEASE 0, NEWARRIVAL 1, TITLE 2) and
        /// read back with Enum.ToObject, so reordering these members changes what a stored choice
        /// means.
        /// </summary>
        RELEASE,
        NEWARRIVAL,
        TITLE
    }

    /// <summary>
    /// 投票の状態
    /// </summary>
    public enum STATUS
    {
        NOTVOTE,
        SUCCESS,
        NOTRANKING,
        NOTPOST,
        NOTRANKING_NOTPOST,
    }

    [UnityEngine.SerializeField]
    private UnityEngine.Transform conditionPanel;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject multiPanel;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject groupPanel;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject charaButtonBase;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject groupSortButtonBase;

    private UnityEngine.Transform categoryTable;
    private UnityEngine.Transform scrollPanel;
    private UIScrollView scrollView;
    private UnityEngine.Transform mGrid;
    private UnityEngine.Transform gSortGrid;    //グループソートボタンの親
    private UnityEngine.Transform gCharaGrid;
    private UnityEngine.Transform mSortPullDownPanel;   //ソート(プルダウン)::マルチタブ
    private UnityEngine.Transform gSortPullDownPanel;   //ソート(プルダウン)::グループタブ

    //グループボタンの余白計算(70が下部固定、50はプラスアルファで追加する必要数分)
    private const int GroupButtonBgDefaultHeight = 70;
    /// <summary>
    /// Height of the group button background is 70 plus 50 for each row after the first. For
    /// example, 7 buttons at 3 per row need Ceiling(7/3) = 3 rows, so 70 + 50*2 = 170.
    /// </summary>
    private const int GroupButtonBgAddHeighe = 50;

    /// <summary>
    /// Awake always sets MULTI, so the first StartTask always loads the multi list.
    /// </summary>
    public TAB currentTab;       //現在表示されている表示タブ
    private SORT currentSort;       //現在のソート種別
    /// <summary>
    /// The two tabs keep separate sort choices, each stored under its own key.
    /// </summary>
    private SORT currentSortGroup;  //現在のソート種別(グループ)
    /// <summary>
    /// Zero means no group has been chosen yet; CreateGroupSortButton then takes the id of the
    /// first group it builds.
    /// </summary>
    private int currentGroupSortID; //グループソートID
    /// <summary>
    /// The filtered and sorted list behind the current grid. Paging reads it through charaListIdx,
    /// and it is replaced on every SetCharaList.
    /// </summary>
    private System.Collections.Generic.List<VoteInfoListDto> sortCharaList;

    private string onlyMultiTab = "1810_event_tab_03_en";
    private string multiTabSprite = "vote_tab_03_en";
    private string groupTabSprite = "vote_tab_04_en";

    private UnityEngine.GameObject multiTab;        //マルチタブ
    private UnityEngine.GameObject groupTab;        //グループタブ

    private UIButton topLinkButton;     //上に戻るボタン
    private UIButton backLinkButton;    //一つ前に戻るボタン

    /// <summary>
    /// True when no fade-in is running. CheckIsScroll starts ShowScrollBarButton only while it is
    /// true, so two fades never overlap.
    /// </summary>
    private bool isShowScrollButton = true; //スクロールバーが出ているかのフラグ

    private UIScrollBar scrollBar;
    private UISprite handle; 
    /// <summary>
    /// Scroll bar value seen in the previous frame. Update compares against it to set isScroll.
    /// </summary>
    private float scrollBarValue;
    /// <summary>
    /// Scroll bar value captured in Awake. MoveScrollTop treats it as the top position.
    /// </summary>
    private float scrollBarValueBase;   //トップフラグ用変数

    private bool isScroll = false;

    private UnityEngine.Color colorWhite;
    private UnityEngine.Color colorPink;
    private UnityEngine.Color colorBlue;
    private UnityEngine.Color colorPurple;

    private System.Collections.Generic.List<int> currentTitleList = new System.Collections.Generic.List<int>();
    private System.Collections.Generic.List<int> currentTitleListGroup = new System.Collections.Generic.List<int>();

    private UnityEngine.AnimationCurve animCurve = UnityEngine.AnimationCurve.Linear(0f, 0f, 1f, 1f);

    //スクロール判定用変数
    private SCROLL_STATUS moreStart;
    /// <summary>
    /// Setting none also zeroes _dragvalueCount, so every new drag has to wait the full delay at
    /// the bottom again.
    /// </summary>
    public SCROLL_STATUS MoreStart
    {
        get { return moreStart; }
        set
        {
            if (value == SCROLL_STATUS.none)
            {
                _dragvalueCount = 0;
            }

            moreStart = value;
        }
    }

    /// <summary>
    /// Counted in frames, not seconds: Update adds one per frame while the bar is at the bottom.
    /// </summary>
    private const int ScrollMoreReadDelay = 20;

    private int _dragvalueCount = 0;
    /// <summary>
    /// Busy flag checked by the sort buttons. It is set true when a sort starts and set false again
    /// by SetCharaList, GridSort, SetGroupSortButton, CreateGroupSortButton and readMoreChara.
    /// </summary>
    private bool isRoll = false;

    // 現在表示しているキャラの数
    private int charaListIdx = 0;

    //マルチ表示数
    private const int multiCharaFirstDisplayCount = 200;
    /// <summary>
    /// Page sizes: multi shows 200 first and 200 more per page; group shows 100 first and 200 more.
    /// </summary>
    private const int multiCharaMoreDisplayCount = 200;

    //グループ表示数
    private const int groupCharaFirstDisplayCount = 100;
    private const int groupCharaMoreDisplayCount = 200;

    //ボタン押している状態のindex
    private int index = 0;

    /// <summary>
    /// Vote id from SessionData. Awake compares it with the persisted one to decide whether the
    /// saved sort settings still apply.
    /// </summary>
    private int voteId = 0;

    /// <summary>
    /// Awakeメソッド
    /// </summary>
    private void Awake()
    {
        // ボトムメニュー表示
        CommonSceneManager.AwakeScene(Message.VoteOfficeName,SelectedFooterButtonType.VOTEOFFICE,true);

        // EventLog送信
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ScreenView, "VoteOfficeScene",
            string.Empty, string.Empty, string.Empty));

        // データ初期化処理
        VoteOfficeDao.Reset();

        // Every path used here must exist in the scene hierarchy; Find returning null would throw
        // at .transform.
        categoryTable = UnityEngine.GameObject.Find("UIRoot/MainCamera/ScrollPanel/GroupPanel/ContentsTable").transform;
        scrollPanel = UnityEngine.GameObject.Find("UIRoot/MainCamera/ScrollPanel").transform;
        scrollView = scrollPanel.GetComponent<UIScrollView>();
        mGrid = scrollPanel.Find("MultiPanel/Grid");
        gSortGrid = scrollPanel.Find("GroupPanel/ContentsTable/GroupSort/Grid").transform;
        gCharaGrid = scrollPanel.Find("GroupPanel/ContentsTable/CharaScroll/Grid").transform;
        mSortPullDownPanel = multiPanel.transform.Find("SortPullDownBase").transform;
        gSortPullDownPanel = groupPanel.transform.Find("ContentsTable/SortPullDownBase").transform;

        // 説明ボタンラベル内容設定
        conditionPanel.Find("HowToSendButton/Label").GetComponent<UILabel>().text = Message.VoteInfoLabel;

        multiTab = conditionPanel.Find("Tab/Multi").gameObject;
        groupTab = conditionPanel.Find("Tab/Group").gameObject;
        currentTab = TAB.MULTI;

        voteId = SessionData.Get<int>(SessionDataKey.VOTE_ID, 0);
        // If no vote id is stored, or it differs from the session one, all saved sort and tab
        // choices of this screen and the ranking screen are deleted. The new id is then stored, so
        // choices carry over only within the same vote.
        if (!SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck("VOTE_ID") || voteId != System.Convert.ToInt32(SolteDor.VCPermanentData.GetData("VOTE_ID")))
        {
            SolteDor.VCPermanentData.Delete("VOTEOFFICE_SELECT_MENU_SORT_MULTI");
            SolteDor.VCPermanentData.Delete("VOTEOFFICE_SELECT_MENU_SORT_GROUP");
            SolteDor.VCPermanentData.Delete("VOTEOFFICE_SELECT_GROUP_SORT");
            SolteDor.VCPermanentData.Delete("VOTEOFFICE_POPUP_TITLE_SORT_MULTI");
            SolteDor.VCPermanentData.Delete("VOTEOFFICE_POPUP_TITLE_SORT_GROUP");
            SolteDor.VCPermanentData.Delete("VOTERANKING_SELECT_TAB");
            SolteDor.VCPermanentData.Delete("VOTERANKING_SELECT_GROUP_SORT");
            SolteDor.VCPermanentData.SetData("VOTE_ID", voteId.ToString());
        }

        // A missing or empty saved value falls back to NEWARRIVAL; a non-numeric one would make
        // Convert.ToInt32 throw.
        if (SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck("VOTEOFFICE_SELECT_MENU_SORT_MULTI"))
        {
            currentSort = (SORT)System.Enum.ToObject(typeof(SORT),
                System.Convert.ToInt32(SolteDor.VCPermanentData.GetData("VOTEOFFICE_SELECT_MENU_SORT_MULTI")));
        }
        else
        {
            currentSort = SORT.NEWARRIVAL;
        }

        if (SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck("VOTEOFFICE_SELECT_MENU_SORT_GROUP"))
        {
            currentSortGroup = (SORT)System.Enum.ToObject(typeof(SORT),
                System.Convert.ToInt32(SolteDor.VCPermanentData.GetData("VOTEOFFICE_SELECT_MENU_SORT_GROUP")));
        }
        else
        {
            currentSortGroup = SORT.NEWARRIVAL;
        }

        if (SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck("VOTEOFFICE_SELECT_GROUP_SORT"))
        {
            currentGroupSortID = System.Convert.ToInt32(SolteDor.VCPermanentData.GetData("VOTEOFFICE_SELECT_GROUP_SORT"));
        }
        else
        {
            currentGroupSortID = 0;
        }

        // テキストカラー取得
        UnityEngine.ColorUtility.TryParseHtmlString("#FFFFFF", out colorWhite);
        // The colors are parsed once here. Purple marks the selected group button, blue is the
        // pull-down label color, and pink is not used in this class.
        UnityEngine.ColorUtility.TryParseHtmlString("#E52A90", out colorPink);
        UnityEngine.ColorUtility.TryParseHtmlString("#0E143A", out colorBlue);
        UnityEngine.ColorUtility.TryParseHtmlString("#8346E2", out colorPurple);

        // マルチタブ、グループタブのタップ時アニメーション無効化
        conditionPanel.Find("Tab/Multi/ChangeGroupButton").GetComponent<UIButton>().tweenTarget = null;
        // Clearing tweenTarget stops the tab buttons from playing their press tween.
        conditionPanel.Find("Tab/Group/ChangeMultiButton").GetComponent<UIButton>().tweenTarget = null;

        scrollBar = UnityEngine.GameObject.Find("UIRoot/MainCamera/ScrollBar").GetComponent<UIScrollBar>();
        // Both values start equal, so Update sees no movement on the first frame.
        scrollBarValueBase = scrollBar.value;
        scrollBarValue = scrollBar.value;

        handle = scrollBar.transform.Find("ForeGround").GetComponent<UISprite>();
        // The scroll handle starts transparent and inactive, and ShowScrollBarButton keeps it
        // inactive.
        handle.alpha = 0f;
        handle.gameObject.SetActive(false);

        topLinkButton = UnityEngine.GameObject.Find("UIRoot/MainCamera/TopLinkButton/TopLinkButtonBase").GetComponent<UIButton>();
        topLinkButton.gameObject.SetActive(false);

        backLinkButton = UnityEngine.GameObject.Find("UIRoot/MainCamera/BackLinkButton/BackLinkButtonBase").GetComponent<UIButton>();
        backLinkButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Startメソッド
    /// </summary>
    private void Start()
    {
        // The callbacks are hooked before the first fetch so the paging state machine is active as
        // soon as the list appears.
        scrollView.onDragStarted = OnDragStarted;
        scrollView.onDragFinished = OnDragFinished;
        scrollView.onStoppedMoving = OnStoppedMoving;
        scrollView.ResetPosition();
        // The true argument makes SetData also build the group buttons and lets StartTask signal
        // the scene as ready.
        StartCoroutine(StartTask(true));
    }

    /// <summary>
    /// update
    /// 通信後入るのでOnStoppedMovingまで使わない
    /// </summary>
    private void Update()
    {
        // スクロールバーが動くかどうか
        if (scrollBar.value == scrollBarValue)
        {
            // isScroll tells CheckIsScroll whether the bar moved in this frame.
            isScroll = false;
        }
        else
        {
            isScroll = true;
            scrollBarValue = scrollBar.value;
        }

        // スクロール最下部かつ読み込み開始中だったら読込時間カウント開始
        if (MoreStart == SCROLL_STATUS.dragStart && scrollBar.value >= 0.999f)
        {
            // Counts frames while a drag is in progress and the bar is at or past 0.999, which is
            // treated as the bottom.
            _dragvalueCount++;
        }

        // 読込
        if (MoreStart == SCROLL_STATUS.dragStart && _dragvalueCount > ScrollMoreReadDelay && _dragvalueCount > ScrollMoreReadDelay)
        {
            // Fires on the 21st counted frame. readMore moves the state out of dragStart at once,
            // so it is not called again on later frames.
            readMore();
        }
    }

    /// <summary>
    /// ドラッグした瞬間
    /// </summary>
    private void OnDragStarted()
    {
        // After a page has been shown, the next drag first returns the state to none so that it
        // can start counting again.
        if (MoreStart == SCROLL_STATUS.displayFinish)
        {
            MoreStart = SCROLL_STATUS.none;
        }

        // 待機状態でなければステータスを変更しない
        if (MoreStart != SCROLL_STATUS.none)
        {
            return;
        }

        // ドラッグスタート状態に
        MoreStart = SCROLL_STATUS.dragStart;
    }

    /// <summary>
    /// ドラッグが止まった瞬間
    /// </summary>
    private void OnDragFinished()
    {
    }

    /// <summary>
    /// スクロールが止まった瞬間
    /// </summary>
    private void OnStoppedMoving()
    {
        // Lets a fling that ends after a load reset the state without a new drag.
        if (MoreStart == SCROLL_STATUS.displayFinish)
        {
            MoreStart = SCROLL_STATUS.none;
        }
    }

    /// <summary>
    /// 初回取得・再取得処理
    /// </summary>
    /// <param name="firstFlag"></param>
    /// <returns></returns>
    private System.Collections.IEnumerator StartTask(bool firstFlag = false)
    {
        // groupId mirrors the sent value but is not read afterwards.
        int groupId = 0;
        var sendDic = new System.Collections.Generic.Dictionary<string, object>();
        switch (currentTab)
        {
            case TAB.MULTI:
                sendDic.Add("m_vote_group_id", 0);
                groupId = 0;
                break;
            case TAB.GROUP:
                // On the first load this is 0 when no group was saved; the group id is chosen
                // later, in CreateGroupSortButton.
                sendDic.Add("m_vote_group_id", currentGroupSortID);
                groupId = currentGroupSortID;
                break;
        }

        //取得・再取得
        yield return StartCoroutine(VoteOfficeDao.Using(sendDic));


        //取得したデータを表示
        SetData(firstFlag);

        //起動時のみ実行
        if (firstFlag)
        {
            // The short wait leaves one frame or more for the grids to lay out before StartScene
            // is called.
            yield return new UnityEngine.WaitForSeconds(0.1f);

            //オブジェクトの位置調整終了での表示OKを送る
            StartCoroutine(CommonSceneManager.StartScene());

            yield break;
        }
    }
    /// <summary>
    /// セットデータ
    /// </summary>
    public void SetData(bool firstFlag = false)
    {
        // 選択したソート要素を取得
        if (currentTab == TAB.MULTI)
        {
            // Only the list of the current tab is reloaded from PrefsCustomData; the other tab's
            // filter keeps its last value.
            currentTitleList = PrefsCustomData.Get("VOTEOFFICE_POPUP_TITLE_SORT_MULTI");
        }
        else
        {
            currentTitleListGroup = PrefsCustomData.Get("VOTEOFFICE_POPUP_TITLE_SORT_GROUP");
        }

        // Both character grids are emptied on every call, so switching tabs never leaves buttons
        // from the other list.
        NGUITools.DestroyChildren(mGrid);
        NGUITools.DestroyChildren(gCharaGrid);
        // Group buttons are rebuilt only on the first load. Afterwards OnTapGroupSort recolors
        // them in place.
        if (firstFlag)
        {
            NGUITools.DestroyChildren(gSortGrid);
            SetGroupSortButton();
        }
        // 表示可能数初期化
        resetMoreDisplayCount(currentTab);

        SetSortButtonLayout();
        SetSelectedTabButton();

        switch (currentTab)
        {
            case TAB.MULTI:
                SetCharaList(mGrid, currentTitleList);
                GridReposition(mGrid);
                multiPanel.SetActive(true);
                groupPanel.SetActive(false);
                break;
            case TAB.GROUP:
                // The group button grid is laid out before the character grid so the table height
                // includes it.
                GridReposition(gSortGrid);
                SetCharaList(gCharaGrid, currentTitleListGroup);
                GridReposition(gCharaGrid);

                multiPanel.SetActive(false);
                groupPanel.SetActive(true);
                break;
        }

        // Orders the table's children by their position in the hierarchy, so group buttons,
        // description and characters keep their scene order.
        categoryTable.GetComponent<UITable>().onCustomSort = (a, b) => a.GetSiblingIndex().CompareTo(b.GetSiblingIndex());
        categoryTable.GetComponent<UITable>().Reposition();
        // Scrolls back to the top after every rebuild.
        scrollView.ResetPosition();
    }

    /// <summary>
    /// 投票キャラリスト表示
    /// </summary>
    /// <param name="grid"></param>
    /// <param name="titleList"></param>
    private void SetCharaList(UnityEngine.Transform grid, System.Collections.Generic.List<int> titleList)
    {
        int dispCount = 0;  //表示するキャラ数

        // タブに合わせてキャラトリストの取得方法変更
        System.Collections.Generic.IList<VoteInfoListDto> charaList;
        // Multi takes every character, group takes only those of currentGroupSortID.
        if (currentTab == TAB.MULTI)
        {
            charaList = VoteOfficeDao.VoteInfoListDao.GetCharaDtoList();
            dispCount = multiCharaFirstDisplayCount;
        }
        else
        {
            charaList = VoteOfficeDao.VoteInfoListDao.GetCharaGroupDtoList(currentGroupSortID);
            dispCount = groupCharaFirstDisplayCount;
        }

        // ソートを加味し、並び替え
        createCharaList(charaList, titleList);

        // ソート選択状態に変化
        charaListSort();

        // For example, 130 filtered characters on the multi tab give min(200, 130) = 130 buttons,
        // and charaListIdx ends at 130, so readMore finds nothing left.
        if (dispCount > sortCharaList.Count)
        {
            dispCount = sortCharaList.Count;
        }

        // 投票キャラ一覧描画
        for (int idx = 0; idx < dispCount; idx++)
        {
            CreateCharaButton(sortCharaList[idx], grid);
            // charaListIdx must equal the number of buttons built, because readMoreChara continues
            // from this index.
            charaListIdx++;
        }

        index = 0;
        GridSort();
        isRoll = false;
    }

    /// <summary>
    /// ソートに合わせたキャラリストの生成
    /// </summary>
    /// <param name="charaList"></param>
    /// <param name="titleList"></param>
    private void createCharaList(System.Collections.Generic.IList<VoteInfoListDto> charaList, System.Collections.Generic.List<int> titleList)
    {
        // The list is always a new instance, so the list returned by the DAO is never sorted in
        // place.
        sortCharaList = new System.Collections.Generic.List<VoteInfoListDto>();
        // 絞り込み操作がない場合
        if (titleList == null || titleList.Count == 0)
        {
            // An empty or null filter keeps every character in DAO order.
            sortCharaList = new System.Collections.Generic.List<VoteInfoListDto>(charaList);
            return;
        }

        // 絞り込み結果のリストに含まれるIDで絞り込む
        foreach (VoteInfoListDto dto in charaList)
        {
            // When a filter is active, characters with no title ids are dropped.
            if (dto.VoteTitleIdList == null)
            {
                continue;
            }

            foreach (int titleId in dto.VoteTitleIdList)
            {
                if (titleList.Contains(titleId))
                {
                    // A character matching several selected titles is added once, because of the
                    // break.
                    sortCharaList.Add(dto);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// CharaListのソート
    /// </summary>
    private void charaListSort()
    {
        // Every case sorts by CompareRelese, oldest first. NEWARRIVAL and TITLE then reverse that
        // order, so both show newest first, and among equal dates the higher id comes first.
        switch (currentTab)
        {
            case TAB.MULTI:
                switch (currentSort)
                {
                    //リリース日が早い順
                    case SORT.RELEASE:
                        sortCharaList.Sort(CompareRelese);
                        break;
                    //リリース日が遅い順
                    case SORT.NEWARRIVAL:
                        sortCharaList.Sort(CompareRelese);
                        sortCharaList.Reverse();
                        break;
                    //キャラ名順
                    case SORT.TITLE:
                        sortCharaList.Sort(CompareRelese);
                        sortCharaList.Reverse();
                        break;        //これ以外はreleaseの並び順を利用
                }
                break;
            case TAB.GROUP:
                switch (currentSortGroup)
                {
                    //リリース日が早い順
                    case SORT.RELEASE:
                        sortCharaList.Sort(CompareRelese);
                        break;
                    //リリース日が遅い順
                    case SORT.NEWARRIVAL:
                        sortCharaList.Sort(CompareRelese);
                        sortCharaList.Reverse();
                        break;
                    //キャラ名順
                    case SORT.TITLE:
                        sortCharaList.Sort(CompareRelese);
                        sortCharaList.Reverse();
                        break;        //これ以外はreleaseの並び順を利用
                }
                break;
        }
    }

    /// <summary>
    /// グループボタン用取得
    /// </summary>
    private void SetGroupSortButton()
    {
        // The group buttons are built in the dictionary's enumeration order, and the first group
        // visited becomes the default selection.
        var groupDicts = VoteOfficeDao.MGroupDtoDic;

        var gridNow = gSortGrid.GetComponent<UIGrid>();
        if (gridNow.GetChildList() != null)
        {
            // Grid内の子オブジェクトを削除
            foreach (var obj in gridNow.GetChildList())
            {
                // Destroy is deferred to the end of the frame. The count taken below comes after
                // the new buttons are created.
                UnityEngine.Object.Destroy(obj.gameObject);
            }
        }

        // 投票キャラグループ一覧描画
        foreach (var group in groupDicts)
        {
            CreateGroupSortButton(group.Value);
        }

        // With no groups, nLines is 0 and the height becomes 70 - 50 = 20.
        int nGroupButtonNum = gridNow.GetChildList().Count;
        double nLines = System.Math.Ceiling((double)nGroupButtonNum / gridNow.maxPerLine);
        var tmpObj = scrollPanel.Find("GroupPanel/ContentsTable/GroupSort").transform;
        tmpObj.gameObject.GetComponent<UISprite>().height = GroupButtonBgDefaultHeight + GroupButtonBgAddHeighe * ((int)nLines - 1);
        isRoll = false;
    }

    /// <summary>
    /// グループボタン生成
    /// </summary>
    /// <param name="groupDto"></param>
    private void CreateGroupSortButton(MVoteGroupDto groupDto)
    {
        //最初にASCが返ってくる　現在ID未保存、未選択ならASCの中のIDを入れる
        if (currentGroupSortID == 0)
        {
            // Only the first group visited fills an unset id. Later calls see it as non-zero and
            // leave it.
            currentGroupSortID = groupDto.VoteGroupId;
        }

        var button = UnityEngine.Object.Instantiate(groupSortButtonBase, this.gSortGrid);
        // The button is named after the group id; OnTapGroupSort finds the selected button by
        // comparing this name.
        button.name = groupDto.VoteGroupId.ToString();
        button.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
        button.SetActive(true);

        button.transform.Find("Label").GetComponent<UILabel>().text = groupDto.GroupName;

        // The selected group gets the inverted colors, and its details and description fill the
        // description labels.
        if (currentGroupSortID == groupDto.VoteGroupId)
        {
            button.GetComponent<UISprite>().color = colorPurple;
            button.transform.Find("Label").GetComponent<UILabel>().color = colorWhite;
            groupPanel.transform.Find("ContentsTable/Description/NameLabel").GetComponent<UILabel>().text = groupDto.Details;
            groupPanel.transform.Find("ContentsTable/Description/DescriptionLabel").GetComponent<UILabel>().text = groupDto.Description;
        }
        else
        {
            button.GetComponent<UISprite>().color = colorWhite;
            button.transform.Find("Label").GetComponent<UILabel>().color = colorPurple;
        }

        // ボタンのイベント設定
        var eventDelegate = new EventDelegate(this, "OnTapGroupSort");
        // The delegate is bound by method name, and its first parameter carries the whole group
        // DTO into OnTapGroupSort.
        eventDelegate.parameters[0].value = groupDto;

        var eventTrigger = button.GetComponent<UIEventTrigger>();
        eventTrigger.onClick.Add(eventDelegate);
        isRoll = false;
    }

    /// <summary>
    /// キャラボタン生成
    /// </summary>
    private void CreateCharaButton(VoteInfoListDto charaDto, UnityEngine.Transform grid)
    {
        UnityEngine.GameObject charaObject = UnityEngine.Object.Instantiate(charaButtonBase, grid);
        // Named after the character id; other code that looks up buttons by name relies on this.
        charaObject.name = charaDto.VoteCharaId.ToString();
        charaObject.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);

        // 背景を切り替え
        switch (currentTab)
        {
            case TAB.MULTI:
                charaObject.transform.Find("Background").GetComponent<UISprite>().spriteName = "vote_bg_01";
                break;
            case TAB.GROUP:
                charaObject.transform.Find("Background").GetComponent<UISprite>().spriteName = "vote_bg_02";
                break;
        }

        // 投票キャラ名をプレハブ内のテキストに設定
        charaObject.transform.Find("Name").GetComponent<UILabel>().text = charaDto.CharaName;

        if(charaDto.VoteTitleIdList != null && charaDto.VoteTitleIdList.Count != 0)
        {
            // Only the first title id of the character is shown.
            charaObject.transform.Find("Title").GetComponent<UILabel>().text = VoteOfficeDao.GetTitle(charaDto.VoteTitleIdList[0]).TitleName;
        }
        else
        {
            charaObject.transform.Find("Title").GetComponent<UILabel>().text = string.Empty;
        }

        // 遅延読込
        charaObject.AddComponent<LazyLoadTexture>().SetUrl(charaDto.ImgFileName, (texture) =>
        {
            //サイズ変更
            float imgRatio = (float)texture.width / (float)texture.height;
            // Landscape or square images get a fixed 95x95. Portrait images keep width 80 and
            // scale the height: a 200x400 image has ratio 0.5, so it gets 80x160.
            if (imgRatio >= 1f)
            {
                //横に伸びてる場合は95(固定値)固定
                charaObject.transform.Find("Texture").GetComponent<UITexture>().width = 95;
                charaObject.transform.Find("Texture").GetComponent<UITexture>().height = 95;
            }
            else
            {
                //縦に伸びてる場合は80をベース値にして、横の長さを逆に変換
                charaObject.transform.Find("Texture").GetComponent<UITexture>().width = 80;
                charaObject.transform.Find("Texture").GetComponent<UITexture>().height = System.Convert.ToInt32(80f / imgRatio);
            }

            //読み込んだ画像に変換
            charaObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
        });
        // ボタンのイベント設定
        var eventDelegate = new EventDelegate(this, "OnTapChara");
        eventDelegate.parameters[0].value = charaDto.VoteCharaId;
        if (currentTab == TAB.MULTI)
        {
            // The second parameter becomes the group_id sent by ShowVotePopup, which is 0 on the
            // multi tab.
            eventDelegate.parameters[1].value = 0;
        }
        else
        {
            eventDelegate.parameters[1].value = currentGroupSortID;
        }
        var eventTigger = charaObject.transform.Find("Button").GetComponent<UIEventTrigger>();
        eventTigger.onClick.Add(eventDelegate);
    }

    /// <summary>
    /// プルダウンメニュレイアウト設定
    /// </summary>
    private void SetSortButtonLayout()
    {
        // The labels of both pull-downs are refreshed together, whichever tab is visible.
        var selectedTitle = mSortPullDownPanel.Find("SortPullDown/Label").GetComponent<UILabel>();
        var selectedTitleGroup = gSortPullDownPanel.Find("SortPullDown/Label").GetComponent<UILabel>();

        var menuTitle = mSortPullDownPanel.Find("SortMenuList/TitleSort/Label").GetComponent<UILabel>();
        menuTitle.text = Message.VoteTitleSelectLabel;
        var menuTitleBg = mSortPullDownPanel.Find("SortMenuList/TitleSort/Bg").GetComponent<UISprite>();

        var menuTitleGroup = gSortPullDownPanel.Find("SortMenuList/TitleSort/Label").GetComponent<UILabel>();
        menuTitleGroup.text = Message.VoteTitleSelectLabel;
        var menuTitleBgGroup = gSortPullDownPanel.Find("SortMenuList/TitleSort/Bg").GetComponent<UISprite>();

        var menuRelease = mSortPullDownPanel.Find("SortMenuList/ReleaseSort/Label").GetComponent<UILabel>();
        menuRelease.text = Message.VoteReleaseSelectLabel;
        var menuReleaseBg = mSortPullDownPanel.Find("SortMenuList/ReleaseSort/Bg").GetComponent<UISprite>();

        var menuReleaseGroup = gSortPullDownPanel.Find("SortMenuList/ReleaseSort/Label").GetComponent<UILabel>();
        menuReleaseGroup.text = Message.VoteReleaseSelectLabel;
        var menuReleaseBgGroup = gSortPullDownPanel.Find("SortMenuList/ReleaseSort/Bg").GetComponent<UISprite>();

        var menuNewArrival = mSortPullDownPanel.Find("SortMenuList/NewArrivalSort/Label").GetComponent<UILabel>();
        menuNewArrival.text = Message.VoteNewArrivalSelectLabel;
        var menuNewArrivalBg = mSortPullDownPanel.Find("SortMenuList/NewArrivalSort/Bg").GetComponent<UISprite>();

        var menuNewArrivalGroup = gSortPullDownPanel.Find("SortMenuList/NewArrivalSort/Label").GetComponent<UILabel>();
        menuNewArrivalGroup.text = Message.VoteNewArrivalSelectLabel;
        var menuNewArrivalBgGroup = gSortPullDownPanel.Find("SortMenuList/NewArrivalSort/Bg").GetComponent<UISprite>();

        // The closed pull-down label shows the name of the current sort for each tab.
        switch (currentSort)
        {
            case SORT.TITLE:
                selectedTitle.text = Message.VoteTitleSelectLabel;
                break;
            case SORT.RELEASE:
                selectedTitle.text = Message.VoteReleaseSelectLabel;
                break;
            case SORT.NEWARRIVAL:
                selectedTitle.text = Message.VoteNewArrivalSelectLabel;
                break;
        }

        switch (currentSortGroup)
        {
            case SORT.TITLE:
                selectedTitleGroup.text = Message.VoteTitleSelectLabel;
                break;
            case SORT.RELEASE:
                selectedTitleGroup.text = Message.VoteReleaseSelectLabel;
                break;
            case SORT.NEWARRIVAL:
                selectedTitleGroup.text = Message.VoteNewArrivalSelectLabel;
                break;
        }


        // プルダウンメニュー表示パターンごとにレイアウト設定
        SetPullDownMenuLayout(menuTitle, menuTitleBg, currentSort == SORT.TITLE);
        SetPullDownMenuLayout(menuTitleGroup, menuTitleBgGroup, currentSortGroup == SORT.TITLE);
        SetPullDownMenuLayout(menuRelease, menuReleaseBg, currentSort == SORT.RELEASE);
        SetPullDownMenuLayout(menuReleaseGroup, menuReleaseBgGroup, currentSortGroup == SORT.RELEASE);
        SetPullDownMenuLayout(menuNewArrival, menuNewArrivalBg, currentSort == SORT.NEWARRIVAL);
        SetPullDownMenuLayout(menuNewArrivalGroup, menuNewArrivalBgGroup, currentSortGroup == SORT.NEWARRIVAL);
    }

    /// <summary>
    /// 追加読込処理
    /// </summary>
    private void readMore()
    {
        // Set before the bounds check so that Update stops calling this method right away.
        MoreStart = SCROLL_STATUS.displaying;

        if (charaListIdx >= sortCharaList.Count)
        {
            // Nothing is left to add. displayFinish lets the next drag or scroll stop reset the
            // state to none.
            MoreStart = SCROLL_STATUS.displayFinish;
            return;
        }

        // ローディング中くるくるを出す
        CommonWebRequest.GetLoadingPanel().Visible(700);

        // The new buttons are built half a second later, while the loading indicator is visible.
        Invoke("readMoreChara", 0.5f);
    }

    /// <summary>
    /// 読込
    /// </summary>
    private void readMoreChara()
    {
        int dispCount = 0;
        UnityEngine.Transform tmpGrid;
        MoreStart = SCROLL_STATUS.displaying;

        if (currentTab == TAB.MULTI)
        {
            // For example, 200 already shown with 350 in the list gives min(400, 350) = 350, so
            // 150 new buttons are added.
            dispCount = charaListIdx + multiCharaMoreDisplayCount;
            tmpGrid = mGrid;
        }
        else
        {
            tmpGrid = gCharaGrid;
            dispCount = charaListIdx + groupCharaMoreDisplayCount;
        }

        if (dispCount > sortCharaList.Count)
        {
            dispCount = sortCharaList.Count;
        }

        // 投票キャラ一覧描画
        for (int idx = charaListIdx; idx < dispCount; idx++)
        {
            CreateCharaButton(sortCharaList[idx], tmpGrid);
            charaListIdx++;
        }

        // オブジェクト並べ替え
        GridSort();

        // オブジェクトの整列
        GridReposition(tmpGrid);

        MoreStart = SCROLL_STATUS.displayFinish;
        // Hides the loading indicator that readMore showed.
        CommonWebRequest.GetLoadingPanel().Invisibul();
        isRoll = false;
    }

    /// <summary>
    /// 表示数を初期状態に戻す
    /// </summary>
    /// <param name="tab"></param>
    private void resetMoreDisplayCount(TAB tab = TAB.MULTI)
    {
        // Only the shared counter is reset, whatever tab is passed.
        charaListIdx = 0;
    }

    /// <summary>
    /// プルダウンメニューレイアウト詳細設定
    /// </summary>
    /// <param name="menuLabel"></param>
    /// <param name="selectBg"></param>
    /// <param name="isSelect"></param>
    private void SetPullDownMenuLayout(UILabel menuLabel, UISprite selectBg, bool isSelect)
    {
        // 未選択
        menuLabel.color = colorBlue;
        // 選択肢
        if (isSelect)
        {
            selectBg.enabled = true;
        }
        else
        {
            selectBg.enabled = false;
        }
    }

    /// <summary>
    /// プルダウンメニュー[リリース日が早い順]選択時の一覧の並び順を格納
    /// </summary>
    /// <param name="charaList"></param>
    /// <returns></returns>
    private System.Collections.Generic.Dictionary<int, int> SetReleaseSortIndex(System.Collections.Generic.IList<VoteInfoListDto> charaList)
    {
        // Maps character id to position in oldest-first order. Duplicate ids in the input would
        // make Dictionary.Add throw.
        var sortedReleaseIndex = new System.Collections.Generic.Dictionary<int, int>();
        // 並び替え対象のキャラリストがnULLの場合は処理を抜ける
        if (charaList == null)
        {
            return sortedReleaseIndex;
        }

        // リリース日付を格納
        var releaseDateByCharaId = new System.Collections.Generic.Dictionary<int, string>();
        foreach (var dto in charaList)
        {
            releaseDateByCharaId.Add(dto.VoteCharaId, dto.ReleaseDate);
        }

        // リリース日順でソート
        int idx = 0;
        var LatestCharacterList = SortStringByValue(releaseDateByCharaId);
        foreach (var dict in LatestCharacterList)
        {
            sortedReleaseIndex.Add(dict.Key, idx++);
        }

        return sortedReleaseIndex;
    }

    /// <summary>
    /// プルダウンメニュー[新規実装]選択時の一覧の並び順を格納
    /// </summary>
    /// <param name="charaList"></param>
    /// <returns></returns>
    private System.Collections.Generic.Dictionary<int, int> SetNewArrivalSortIndex(System.Collections.Generic.IList<VoteInfoListDto> charaList)
    {
        var sortedNewArrivalIndex = new System.Collections.Generic.Dictionary<int, int>();
        // 並び替え対象のキャラリストがnULLの場合は処理を抜ける
        if (charaList == null)
        {
            return sortedNewArrivalIndex;
        }

        // リリース日付を格納
        var releaseDateByCharaId = new System.Collections.Generic.Dictionary<int, string>();
        foreach (var dto in charaList)
        {
            releaseDateByCharaId.Add(dto.VoteCharaId, dto.ReleaseDate);
        }

        // リリース日順でソート
        int idx = 0;
        var LatestCharacterList = SortStringByValue(releaseDateByCharaId);
        // ソートしたListを逆順にする
        LatestCharacterList.Reverse();
        foreach (var dict in LatestCharacterList)
        {
            sortedNewArrivalIndex.Add(dict.Key, idx++);
        }

        return sortedNewArrivalIndex;
    }

    /// <summary>
    /// Dictionary型を文字列でソートしList型に格納する関数
    /// </summary>
    /// <param name="dict">ソートするDictionary型の変数</param>
    /// <returns>ソートしたList型</returns>
    private System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string>> SortStringByValue(
        System.Collections.Generic.Dictionary<int, string> dict)
    {
        // Dictionary型をList型に変換
        var sortList = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string>>(dict);

        // List型<Dictionary<int, string>>を、Stringで比較してソート
        sortList.Sort((kvp1, kvp2) => string.Compare(kvp1.Value, kvp2.Value));

        return sortList;
    }

    /// <summary>
    /// 並び順のソート
    /// </summary>
    private void GridSort()
    {
        // 並び順指定をIndexに
        var sortObj = mGrid.gameObject.GetComponent<UIGrid>();
        // Both character grids are switched to custom sorting before GridReposition lays them out.
        sortObj.sorting = UIGrid.Sorting.Custom;

        var sortObjFix = gCharaGrid.gameObject.GetComponent<UIGrid>();
        sortObjFix.sorting = UIGrid.Sorting.Custom;
        isRoll = false;
    }

    /// <summary>
    /// オブジェクト整列
    /// </summary>
    /// <param name="charaGrid"></param>
    private void GridReposition(UnityEngine.Transform charaGrid)
    {
        var grid = charaGrid.gameObject.GetComponent<UIGrid>();
        // Lays out the children again after buttons are added or removed.
        grid.Reposition();
    }

    /// <summary>
    /// タブボタンを正しいスプライトに設定
    /// </summary>
    private void SetSelectedTabButton()
    {
        var currentMultiSprite = multiTab.GetComponent<UISprite>();
        currentMultiSprite.GetComponent<UISprite>().spriteName = multiTabSprite;

        var currentGroupSprite = groupTab.GetComponent<UISprite>();
        currentGroupSprite.GetComponent<UISprite>().spriteName = groupTabSprite;

        // グループテーブル存在チェック
        var groupDicts = VoteOfficeDao.MGroupDtoDic;
        // With no groups, the switch to the group tab is hidden and the multi tab uses the
        // single-tab sprite.
        if (groupDicts.Count == 0)
        {
            multiTab.transform.Find("ChangeGroupButton").gameObject.SetActive(false);
            currentMultiSprite.GetComponent<UISprite>().spriteName = onlyMultiTab;
        }

        // SetTabLayout
        SetTabLayout(currentMultiSprite, currentGroupSprite);
    }

    /// <summary>
    /// タブレイアウト詳細設定
    /// </summary>
    /// <param name="mSprite"></param>
    /// <param name="gSprite"></param>
    private void SetTabLayout(UISprite mSprite, UISprite gSprite)
    {
        // Only the sprite of the current tab stays active.
        switch (currentTab)
        {
            case TAB.MULTI:
                mSprite.gameObject.SetActive(true);
                gSprite.gameObject.SetActive(false);
                break;
            case TAB.GROUP:
                mSprite.gameObject.SetActive(false);
                gSprite.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// マルチボタンタップ時の処理
    /// </summary>
    public void OnMultiTab()
    {
        // Tapping the tab that is already selected does nothing.
        if (currentTab == TAB.MULTI)
        {
            return;
        }

        currentTab = TAB.MULTI;
        // 表示可能数初期化
        resetMoreDisplayCount(currentTab);
        // Any open pull-down is closed before the list is fetched again for the new tab.
        OnTapCloseSortMenuButton();

        StartCoroutine(StartTask(false));
    }

    /// <summary>
    /// グループボタンタップ時の処理
    /// </summary>
    public void OnGroupTab()
    {
        if (currentTab == TAB.GROUP)
        {
            return;
        }

        currentTab = TAB.GROUP;
        // 表示可能数初期化
        resetMoreDisplayCount(currentTab);
        OnTapCloseSortMenuButton();
        StartCoroutine(StartTask(false));
    }

    /// <summary>
    /// 選択種類開閉ボタン
    /// </summary>
    public void OnTapSortMenuButton()
    {
        // マルチタブ用
        if (multiPanel.activeSelf)
        {
            // Opens the sort menu of whichever panel is visible.
            mSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(true);
        }

        // グループタブ用
        if (groupPanel.activeSelf)
        {
            gSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 選択種類開閉ボタン
    /// </summary>
    public void OnTapCloseSortMenuButton()
    {
        // マルチタブ用
        if (mSortPullDownPanel.transform.Find("SortMenuList").gameObject.activeSelf)
        {
            mSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
        }

        // グループタブ用
        if (gSortPullDownPanel.transform.Find("SortMenuList").gameObject.activeSelf)
        {
            gSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// [文字順]を選択した場合の処理
    /// </summary>
    public void OnTapTitleSortButton()
    {
        // 処理中はタップできないように
        if (isRoll)
        {
            return;
        }

        isRoll = true;

        // ポップアップ開く
        CommonPopupManager.ShowPopup(UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/Popup/VoteEvent/VoteTitleSortPopup"));
        // メニューを閉じる
        if (multiPanel.activeSelf)
        {
            mSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
        }
        if (groupPanel.activeSelf)
        {
            gSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
        }

        int tmpSort = 0;

        switch (currentTab)
        {
            case TAB.MULTI:
                // Saves TITLE for the current tab and opens the title filter popup; the list is
                // not rebuilt inside this method.
                currentSort = SORT.TITLE;
                tmpSort = (int)currentSort;
                SolteDor.VCPermanentData.SetData("VOTEOFFICE_SELECT_MENU_SORT_MULTI", tmpSort.ToString());
                break;
            case TAB.GROUP:
                currentSortGroup = SORT.TITLE;
                tmpSort = (int)currentSortGroup;
                SolteDor.VCPermanentData.SetData("VOTEOFFICE_SELECT_MENU_SORT_GROUP", tmpSort.ToString());
                break;
        }

        isRoll = false;
    }


    /// <summary>
    /// [リリース日が早い順]を選択した場合の処理
    /// </summary>
    public void OnTapReleaseSortButton()
    {
        // ソートを変更しないのであれば処理しない
        if (currentSort == SORT.RELEASE && currentTab == TAB.MULTI)
        {
            mSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
            return;
        }
        if (currentSortGroup == SORT.RELEASE && currentTab == TAB.GROUP)
        {
            gSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
            return;
        }
        // 処理中はタップできないように
        if (isRoll)
        {
            return;
        }

        // Held until the rebuild started below resets it in SetCharaList.
        isRoll = true;

        int tmpSort = 0;

        switch (currentTab)
        {
            case TAB.MULTI:
                currentSort = SORT.RELEASE;
                tmpSort = (int)SORT.RELEASE;
                SolteDor.VCPermanentData.SetData("VOTEOFFICE_SELECT_MENU_SORT_MULTI", tmpSort.ToString());
                break;
            case TAB.GROUP:
                currentSortGroup = SORT.RELEASE;
                tmpSort = (int)SORT.RELEASE;
                SolteDor.VCPermanentData.SetData("VOTEOFFICE_SELECT_MENU_SORT_GROUP", tmpSort.ToString());
                break;
        }

        // メニューを閉じる
        if (multiPanel.activeSelf)
        {
            mSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
        }
        if (groupPanel.activeSelf)
        {
            gSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
        }

        // 表示可能数初期化
        resetMoreDisplayCount(currentTab);
        // Updates the labels now, before the asynchronous fetch finishes.
        SetSortButtonLayout();

        // キャラ一覧再作成
        StartCoroutine(StartTask(false));
    }

    /// <summary>
    /// [新規実装順]を選択した場合の処理
    /// </summary>
    public void OnTapNewArrivalSortButton()
    {
        // ソートを変更しないのであれば処理しない
        if (currentSort == SORT.NEWARRIVAL && currentTab == TAB.MULTI)
        {
            mSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
            return;
        }
        if (currentSortGroup == SORT.NEWARRIVAL && currentTab == TAB.GROUP)
        {
            gSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
            return;
        }

        // 処理中はタップできないように
        if (isRoll)
        {
            return;
        }

        isRoll = true;
        int tmpSort = 0;

        switch (currentTab)
        {
            case TAB.MULTI:
                currentSort = SORT.NEWARRIVAL;
                tmpSort = (int)SORT.NEWARRIVAL;
                SolteDor.VCPermanentData.SetData("VOTEOFFICE_SELECT_MENU_SORT_MULTI", tmpSort.ToString());
                break;
            case TAB.GROUP:
                currentSortGroup = SORT.NEWARRIVAL;
                tmpSort = (int)SORT.NEWARRIVAL;
                SolteDor.VCPermanentData.SetData("VOTEOFFICE_SELECT_MENU_SORT_GROUP", tmpSort.ToString());
                break;
        }

        // メニューを閉じる
        if (multiPanel.activeSelf)
        {
            mSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
        }
        if (groupPanel.activeSelf)
        {
            gSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
        }

        // 表示可能数初期化
        resetMoreDisplayCount(currentTab);
        SetSortButtonLayout();

        // キャラ一覧再作成
        StartCoroutine(StartTask(false));
    }

    /// <summary>
    /// 説明ボタンをタップした場合の処理
    /// </summary>
    public void OnHowToButton()
    {
        // ポップアップWebView起動
        var popup = CommonPopupManager.ShowPopup(UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/Popup/WebViewPopup"));
        // Opens the explanation page with the current vote id in the query string.
        popup.GetComponent<WebViewPopup>().SetUrl(string.Format("/webview/vote_event/vote_common.php?vote={0}&tf={1}", VoteOfficeDao.VoteEventDto.MVoteId, "71aHVhcmReaHVscA"));
    }

    /// <summary>
    /// グループソートボタンをタップした場合の処理
    /// </summary>
    /// <param name="group"></param>
    public void OnTapGroupSort(MVoteGroupDto group)
    {
        //選択中のグループをクリックした場合は処理しない
        if (currentGroupSortID == group.VoteGroupId)
        {
            return;
        }
        currentGroupSortID = group.VoteGroupId;
        resetMoreDisplayCount(TAB.GROUP);


        // ボタン切り替え表示
        var tmpGrid = gSortGrid.GetComponent<UIGrid>();
        if (tmpGrid.GetChildList() != null)
        {
            // Grid内のボタンの色を切り替え
            foreach (var obj in tmpGrid.GetChildList())
            {
                // Matches buttons by the name given in CreateGroupSortButton.
                if (obj.gameObject.name == currentGroupSortID.ToString())
                {
                    obj.GetComponent<UISprite>().color = colorPurple;
                    obj.transform.Find("Label").GetComponent<UILabel>().color = colorWhite;
                }
                else
                {
                    obj.GetComponent<UISprite>().color = colorWhite;
                    obj.transform.Find("Label").GetComponent<UILabel>().color = colorPurple;
                }
            }
        }

        groupPanel.transform.Find("ContentsTable/Description/NameLabel").GetComponent<UILabel>().text = group.Details;
        groupPanel.transform.Find("ContentsTable/Description/DescriptionLabel").GetComponent<UILabel>().text = group.Description;

        // Saves the group so it is selected again the next time the screen opens during the same
        // vote.
        SolteDor.VCPermanentData.SetData("VOTEOFFICE_SELECT_GROUP_SORT", group.VoteGroupId.ToString());
        StartCoroutine(StartTask(false));
    }

    /// <summary>
    /// 投票キャラクリック時の処理
    /// </summary>
    /// <param name="charaId"></param>
    public void OnTapChara(int charaId, int groupId)
    {
        StartCoroutine(ShowVotePopup(charaId, groupId));
    }

    /// <summary>
    /// 振り分け後の演出ポップアップ表示
    /// </summary>
    /// <param name="charaId"></param>
    /// <returns></returns>
    private System.Collections.IEnumerator ShowVotePopup(int charaId, int groupId)
    {
        // 投票イベント開催中かどうかチェック
        var sendDic = new System.Collections.Generic.Dictionary<string, object>();
        sendDic.Add("vote_id", VoteOfficeDao.VoteEventDto.MVoteId);
        sendDic.Add("vote_chara_id", charaId);
        // groupId is 0 for characters shown on the multi tab.
        sendDic.Add("group_id", groupId);

        yield return StartCoroutine(VoteSelectNumberDao.Using(sendDic));

        // 非開催メッセージの出力
        MessagePopup.Format format;
        // Only status values 0 to 4 show a popup; any other value shows nothing.
        switch (VoteSelectNumberDao.VoteActiveStatusDto.ActiveStatus)
        {
            case 0:     // 未ログインの場合
                // 非開催メッセージのポップアップ表示
                format = new MessagePopup.Format();
                // Both the OK button and the close callback return to HomeScene.
                format.SetButton(Message.OK, () => { StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene)); });
                CommonPopupManager.ShowSmallPopupMessage(Message.VoteStatusNotVote, () => { StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene)); }, 20, format, false, false, "[0e1438]");
                break;
            case 1:     // 開催中/有効ログインの場合
            case 2:     // 決選中開催中/有効ログインの場合
                //ポップアップ表示演出
                CommonPopupManager.ShowPopup(UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/Popup/VoteEvent/VotePopup"));
                // The popup script is found by type, so it assumes only one VotePopup exists.
                var script = UnityEngine.Object.FindObjectOfType<VotePopup>();
                script.ShowPopup(charaId, VoteOfficeDao.VoteEventDto.MVoteId);
                break;
            case 3:     // 開催中/有効ログイン/未獲得の場合
                // 非開催メッセージのポップアップ表示
                format = new MessagePopup.Format();
                // Statuses 3 and 4 show the same message and return to VoteHomeScene.
                format.SetButton(Message.OK, () => { StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene)); });
                CommonPopupManager.ShowSmallPopupMessage(Message.VoteStatusNotPost, () => { StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene)); }, 20, format, false, false, "[0e1438]");
                break;
            case 4:     // 決選中/開催中/有効ログイン/未獲得の場合
                // 非開催メッセージのポップアップ表示
                format = new MessagePopup.Format();
                format.SetButton(Message.OK, () => { StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene)); });
                CommonPopupManager.ShowSmallPopupMessage(Message.VoteStatusNotPost, () => { StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene)); }, 20, format, false, false, "[0e1438]");
                break;
        }
    }

    /// <summary>
    /// 一つ前に戻るボタンクリック
    /// </summary>
    public void OnBackLinkButton()
    {
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
    }

    /// <summary>
    /// 上に戻るボタンクリック
    /// </summary>
    public void OnTopLinkButton()
    {
        StartCoroutine(MoveScrollTop());
    }

    /// <summary>
    /// 上に戻るボタンクリック時の処理
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator MoveScrollTop()
    {
        //時間制御
        float startTime = UnityEngine.Time.time;
        float duration = 0.5f;

        //距離に使う変数
        float nowScrollBarValue = scrollBar.value;
        // For example, a value of 0.8 with a base of 0 gives a distance of 0.8; halfway through
        // the 0.5 s the linear curve gives 0.5, so the bar is set to 0.4.
        float moveDistance = nowScrollBarValue - scrollBarValueBase;

        //毎フレームごとに変化した値だけスクロールバーを動かす
        while (((UnityEngine.Time.time - startTime) < duration) && (nowScrollBarValue > scrollBarValueBase))
        {
            scrollBar.value = nowScrollBarValue - moveDistance * animCurve.Evaluate((UnityEngine.Time.time - startTime) / duration);

            yield return 0;
        }

        // After the timed loop the bar is always set to 0, even if the loop ended early.
        scrollBar.value = 0f;
    }

    /// <summary>
    /// 動かされた瞬間対象となるオブジェクトなら表示
    /// </summary>
    public void ShowScrollBar()
    {
        //既に表示中なら止める
        topLinkButton.GetComponent<UISprite>().alpha = 0f;
        // Both buttons are hidden and their alpha cleared while the list moves.
        topLinkButton.gameObject.SetActive(false);

        backLinkButton.GetComponent<UISprite>().alpha = 0f;
        backLinkButton.gameObject.SetActive(false);

        // The check starts after 0.1 s so Update has seen the latest bar movement.
        Invoke("StartShowScrollBar", 0.1f);
    }

    /// <summary>
    /// 動かされた瞬間対象となるオブジェクトなら表示
    /// </summary>
    public void StartShowScrollBar()
    {
        StartCoroutine(CheckIsScroll());
    }

    /// <summary>
    /// スクロールバーが表示中かどうか判定
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator CheckIsScroll()
    {
        float startTime = UnityEngine.Time.time;
        float duration = 0.3f;

        while ((UnityEngine.Time.time - startTime) < duration)
        {
            // Any movement within 0.3 s cancels the reveal; the next ShowScrollBar call starts a
            // new check.
            if (isScroll)
            {
                yield break;
            }

            yield return 0;
        }

        //表示されてないかチェック
        if (isShowScrollButton)
        {
            isShowScrollButton = false;
            StartCoroutine(ShowScrollBarButton());
        }
    }

    /// <summary>
    /// スクロールバー表示処理
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator ShowScrollBarButton()
    {
        float startTime = UnityEngine.Time.time;
        float duration = 0.3f;

        float alphaBase = 1f;

        while ((UnityEngine.Time.time - startTime) < duration)
        {
            // The curve value is added on every frame, so alpha grows frame by frame while the
            // buttons are still inactive.
            topLinkButton.GetComponent<UISprite>().alpha += alphaBase * animCurve.Evaluate((UnityEngine.Time.time - startTime) / duration);
            backLinkButton.GetComponent<UISprite>().alpha += alphaBase * animCurve.Evaluate((UnityEngine.Time.time - startTime) / duration);

            yield return 0;
        }

        handle.gameObject.SetActive(false);
        topLinkButton.gameObject.SetActive(true);
        // The buttons become active only when the fade ends, and isShowScrollButton then allows
        // the next reveal.
        backLinkButton.gameObject.SetActive(true);

        isShowScrollButton = true;
    }

    /// <summary>
    /// リリース日が早い順に並ぶように比較する
    /// 日付が同じ場合は、IDが小さい方が上になるように
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    private static int CompareRelese(VoteInfoListDto a, VoteInfoListDto b)
    {
        // The dates are compared as strings first. Equal dates are ordered by ascending id, so ids
        // 5 and 9 with the same date give 5 before 9, and 9 before 5 once reversed.
        if(string.Compare(a.ReleaseDate, b.ReleaseDate) != 0)
        {
            return string.Compare(a.ReleaseDate, b.ReleaseDate);
        }
        if (a.VoteCharaId < b.VoteCharaId)
        {
            return -1;
        }
        if (a.VoteCharaId > b.VoteCharaId)
        {
            return 1;
        }

        return 0;
    }
}
