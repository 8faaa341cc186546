/*
 * Drives the search top screen's three tabs (title, keyword, comment) and moves the keyword search
 * form and tag tree as the result list scrolls. Awake records the starting positions of the search
 * form, the scroll clip offset and the tag tree, hooks the scroll view's drag and stop events, and
 * opens the title tab. Start sets the header labels and anchors and caches the outer ScrollPanel
 * with its ContentsPanel and Announce children. Each tab switch toggles panels and tab graphics
 * and stores the tab in SessionData; the keyword tabs also reset both scroll layers and freeze the
 * outer one. Update repositions the form and tag tree while a drag is flagged, and ScrollInit
 * returns everything to the recorded positions.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace SearchTop
{
    public class UIController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; otherwise Singleton looks it up in the scene on demand.
        /// </summary>
        private static UIController _Instance;

        // 見出し関連
        #region
        [UnityEngine.SerializeField]
        private GameObject _Panel_Titles;

        [UnityEngine.SerializeField]
        private GameObject _Panel_Search;

        [UnityEngine.SerializeField]
        private GameObject _Panel_SearchForm;

        [UnityEngine.SerializeField]
        private GameObject _Panel_Comment;

        // タブパネル切り替え
        [UnityEngine.SerializeField]
        private GameObject _Tab_HeaderTab;
        [UnityEngine.SerializeField]
        private Tab _Tab_Title;
        [UnityEngine.SerializeField]
        private Tab _Tab_Search;
        [UnityEngine.SerializeField]
        private Tab _Tab_Comment;

        // タグリストコンテナ
        public TagListContainer _TagListContainer;

        // タイトル毎のタグリストコンテナ（タイトル一覧の1行）
        public TitleTagListContainer _TitleTagListContainer;

        /// <summary>
        /// Pairs the highlighted and plain look of one header tab. Switch(true) shows the active
        /// object and hides the inactive one, and Switch(false) does the reverse, so exactly one of
        /// the pair is visible. SetHeader gives both labels the same text.
        /// </summary>
        [Serializable]
        public struct Tab
        {
            public GameObject TabActive;
            public GameObject TabInActive;

            public UILabel LabelActive;
            public UILabel LabelInActive;

            public void Switch(bool active)
            {
                if (active)
                {
                    this.TabActive.SetActive(true);
                    this.TabInActive.SetActive(false);
                }
                else
                {
                    this.TabActive.SetActive(false);
                    this.TabInActive.SetActive(true);
                }
            }
        }
        #endregion

        // 検索フォーム移動
        #region
        [UnityEngine.SerializeField]
        private GameObject _SearchFormPanel;
        #endregion

        //選択された場合のテクスチャの色
        #region
        public Color _activeColor;
        #endregion

        //スクロールビューの中心位置
        #region
        [UnityEngine.SerializeField]
        private UIScrollView _ScrollView; //スクロール画面
        [UnityEngine.SerializeField]
        private UIScrollBar _scrollBar; //スクロールバー
        /// <summary>
        /// Copied from the bar in Awake and again every Update. ShowScrollBar compares against it
        /// to tell whether the bar value grew since the last frame.
        /// </summary>
        [UnityEngine.SerializeField]
        private float _scrollBarValue; //スクロールバー数値

        /// <summary>
        /// These three are captured in Awake and restored by ScrollInit. The tag tree value is also
        /// overwritten by SetSubTabPos. checkPanelPosition restores the form and tag tree values
        /// when the list is near its top.
        /// </summary>
        private Vector2 _IniScrollPanelOffset;
        private Vector3 _IniSearchFormPanelPos;
        private Vector3 _IniSubTabRootPos;
        private readonly Vector3 GRID_POSITION_COMMENT = new Vector3(0, 300f, 0); // タグ表示列のy座標補正

        private float _preScrollY;                         //前回のスクロール位置
        private bool _isAttached;                          
        /// <summary>
        /// Set by onDragStarted and cleared by onStoppedMoving and ScrollInit; checkPanelPosition
        /// does nothing while it is false.
        /// </summary>
        private bool _DragStart;                           //スクロール動作ステータス

        /// <summary>
        /// True from drag start until the finger lifts in onDragFinished, which can come before the
        /// view stops moving; ShowScrollBar reads it.
        /// </summary>
        private bool _isOnTap;

        #endregion

        // トップへと戻るボタン
        #region
        [UnityEngine.SerializeField]
        TweenAlpha _topLinkButtonFadeAnim;

        // タグ一覧
        [UnityEngine.SerializeField]
        private GameObject _SubTabRoot;

        private bool _topLinkButtonDisplaying = true;
        private float _lastScrollTimer = 0f; // 最後にスクロールしてから経過した時間
        private const float SCROLL_TIME_STEP = 1f; // 監視する時間の粒度

        private Coroutine _topLinkButtonFadeOut;
        #endregion

        // リスト
        [UnityEngine.SerializeField]
        GameObject _ContainersTable;

        private UIPanel _Panel_SearchForm_UIPanel;

        private Transform scrollPanel;
        private Transform announcePanel;
        private Transform contentsPanel;

        /// <summary>
        /// Read from HomeSceneController in GetScrollPanel; the Announce panel's y is set to it
        /// whenever a keyword tab opens.
        /// </summary>
        private float announcePositionMoveLimit;

        /// <summary>
        /// Base clip offset and position of ContentsPanel, captured in GetScrollPanel and put back
        /// when a keyword tab opens.
        /// </summary>
        private Vector2 contentsPanelClipOffsetBase;
        private Vector3 contentsPositionBase;

        /// <summary>
        /// The y at which SetSearchForm and SetCommentForm pin ContentsPanel.
        /// </summary>
        private const float ScrollSpringVerticalLimit = 212f;

        // Sigleton インスタンス取得
        public static UIController Singleton()
        {
            // Unity's null check also treats a destroyed instance as null, so a stale reference is
            // replaced by a scene search. The result is null if no controller exists.
            if (null == _Instance)
            {
                _Instance = FindObjectOfType<UIController>();
            }

            return _Instance;
        }

        // Awake : GameObject が生成された。Start() より前に Unity が呼ぶ。
        void Awake()
        {
            // Overwrites any instance Singleton found earlier, so the most recently awoken
            // controller wins.
            _Instance = this;

            // 検索フォームイニシャルポジション取得
            _IniSearchFormPanelPos = _SearchFormPanel.transform.localPosition;

            // スクロールビューポジション取得
            _IniScrollPanelOffset = _ScrollView.GetComponent<UIPanel>().clipOffset;

            // タグツリーの初期座標取得
            _IniSubTabRootPos = _SubTabRoot.transform.localPosition;

            _ScrollView.onStoppedMoving += onStoppedMoving;
            _ScrollView.onDragFinished += onDragFinished;
            _ScrollView.onDragStarted += onDragStarted;

            // OnDisplayed is static, so OnDestroy removes this handler; otherwise the event would
            // keep calling into a destroyed controller. Each displayed result list resets
            // scrolling through ScrollInit.
            SearchTopResultListContainer.OnDisplayed += SearchTopResultListContainer_OnDisplayed;

            // Seeds the baseline that ShowScrollBar compares against.
            this._scrollBarValue = this._scrollBar.value;

            // コメント機能が無効ならコメントタブを非表示
            if (!MasterDao.FunctionDao.isEnableReview())
            {
                // The path is relative to this object, and the tab is hidden only if it is found.
                Transform commentObj = transform.Find("Panel(HeaderTab)/Panel(Tab)/Tab_Comment");
                if (commentObj != null)
                {
                    commentObj.gameObject.SetActive(false);
                }
            }

            // 初期サイトへと遷移
            IniSwitchTab();
        }

        private void OnDestroy()
        {
            SearchTopResultListContainer.OnDisplayed -= SearchTopResultListContainer_OnDisplayed;
        }

        /// <summary>
        /// Runs from Awake, before Start, so the title tab switch may be the first caller of
        /// GetScrollPanel.
        /// </summary>
        private void IniSwitchTab()
        {
            Tab_SwithToTitle();
        }

        private void OnApplicationQuit()
        {
            // Removes the stored tab key so the choice is not kept after quitting.
            SessionData.Delete(SessionDataKey.SEARCHTOP_TAB);
        }

        void Start()
        {
            // GetScrollPanel runs again here even if the title tab already ran it in Awake. It
            // refreshes the cached references and base values.
            SetHeader();
            GetScrollPanel();
        }

        /// <summary>
        /// With fewer than three tag lines, the tag tree is placed 30 below the tag scroll view,
        /// and the result table's y grows by the distance moved. Example: tree at y -79, tag scroll
        /// view at y -100 → tree to -130, distance 51, table y plus 51. The tree's position then
        /// replaces the recorded initial one, so ScrollInit restores it rather than the Awake
        /// value. With three or more lines the distance is 0 and only the record is refreshed.
        /// </summary>
        public void SetSubTabPos()
        {
            Vector3 iniPos = this._SubTabRoot.transform.localPosition;
            if (this._TagListContainer._lineCount < 3)
            {
                Vector3 tagScrollPos = this._TagListContainer._ScrollView.transform.localPosition;

                this._SubTabRoot.transform.localPosition = new Vector3(0, tagScrollPos.y - 30.0f, 0);
            }

            this._IniSubTabRootPos = this._SubTabRoot.transform.localPosition;
            float y = Mathf.Abs(iniPos.y - this._IniSubTabRootPos.y);
            if (y > 0)
            {
                Vector3 containerPos = this._ContainersTable.transform.localPosition;
                this._ContainersTable.transform.localPosition = new Vector3(containerPos.x, containerPos.y + y, 0);
            }
        }

        void SearchTopResultListContainer_OnDisplayed(int list_count)
        {
            ScrollInit(list_count);
        }


        // 毎フレーム更新
        void Update()
        {
            // Tracking only runs once ContentsPanel is cached and while the keyword search form
            // panel is active.
            if (contentsPanel)
            {
                if (this._Panel_SearchForm.activeSelf)
                {
                    checkPanelPosition();
                }
            }

            // バーの値が変更した場合
            if (_scrollBarValue != _scrollBar.value)
            {   
                // Keeps the baseline at this frame's value, so ShowScrollBar only sees changes
                // made after this Update.
                this._scrollBarValue = _scrollBar.value;
            }
        }

        // 検索窓をY軸方向に移動
        void checkPanelPosition()
        {

            // Vector3.Slerp with t of 1 ends at its second argument, so every move below is an
            // instant jump to the target. The list's local y falls into three bands. Below 10, the
            // form and tree return to their recorded positions. At 230 or more, they are fixed at
            // y 420 and y -120. In between, the form follows the scroll while the tree sits at
            // -79. For example, recorded form y 100 and scroll y 50 give form y 150.
            if (this._DragStart)
            {
                // 現在のY座標を格納
                var nowPositionY = this._ScrollView.transform.localPosition.y;

                // スクロール位置が一定分いっていた場合
                if (nowPositionY >= 230.0f || nowPositionY < 10.0f)
                {
                    // 現在のスクロール位置を取得
                    Vector3 current_scroll_postion = this._ScrollView.transform.localPosition;

                    // 現在のタグ位置を取得
                    Vector3 current_subtab_postion = this._SubTabRoot.transform.localPosition;


                    // スクロール値の下限値以下の場合
                    if (this._ScrollView.transform.localPosition.y < 10.0f)
                    {
                        // 検索パネルを現在のスクロール位置に移動させる
                        this._SearchFormPanel.transform.localPosition = Vector3.Slerp(current_scroll_postion, this._IniSearchFormPanelPos, 1f);

                        // タグツリーを現在のスクロール位置に移動させる
                        this._SubTabRoot.transform.localPosition = Vector3.Slerp(current_subtab_postion, this._IniSubTabRootPos, 1f);
                    }
                    // スクロール値の上限値以上の場合
                    else if (this._ScrollView.transform.localPosition.y >= 230.0f)
                    {
                        // 検索パネルを現在のスクロール位置に移動させる
                        this._SearchFormPanel.transform.localPosition = Vector3.Slerp(current_scroll_postion, new Vector3(0.0f, 420.0f, 0.0f), 1f);

                        // タグツリーを現在のスクロール位置に移動させる
                        this._SubTabRoot.transform.localPosition = Vector3.Slerp(current_subtab_postion, new Vector3(0.0f, -120.0f, 0.0f), 1f);
                    }
                }
                // スクロール値がスクロール以内であった場合
                else
                {
                    // 現在の検索パネル座標を取得
                    Vector3 current_search_postion = this._IniSearchFormPanelPos;

                    // 現在のタグツリー座標を取得
                    Vector3 current_subtag_postion = this._SubTabRoot.transform.localPosition;

                    // 移動後の位置
                    Vector3 move_pos = new Vector3(0.0f, current_search_postion.y + this._ScrollView.transform.localPosition.y, 0.0f);

                    // 検索パネルを移動させる
                    this._SearchFormPanel.transform.localPosition = Vector3.Slerp(current_search_postion, move_pos, 1f);

                    // タグツリーを現在のスクロール位置に移動させる
                    this._SubTabRoot.transform.localPosition = Vector3.Slerp(current_subtag_postion, new Vector3(0.0f, -79.0f, 0.0f), 1f);
                }
            }

        }

        // DragStartはOverScrollStartの時には判定取れない
        void onDragStarted()
        {
            this._DragStart = true;
            // Holds the y where this drag began.
            this._preScrollY = this._ScrollView.transform.localPosition.y;

            // スクロールするようになったので, スクロールボタンを押しても無効になるようにする
            HomeSceneController.Singleton().IsScrollKeywordSearch = true;

            // スクロールのタップ中
            this._isOnTap = true;

        }
        /// <summary>
        /// Fires when movement, including momentum, has ended. Clearing the drag flag here leaves
        /// the form and tree where checkPanelPosition last put them.
        /// </summary>
        void onStoppedMoving()
        {
            this._DragStart = false;

            // スクロールを終了した直後は, ボタンを押してしても, 無効にならないようにする
            HomeSceneController.Singleton().IsScrollKeywordSearch = false;
        }

        /// <summary>
        /// The finger has lifted but the view may still be moving, so only the tap flag clears
        /// here.
        /// </summary>
        void onDragFinished()
        {
            this._isOnTap = false;
        }

        // スクロール初期化
        void ScrollInit(int list_count = 0)
        {
            // The drag flag is cleared first so checkPanelPosition stops moving the form until the
            // next drag. Then the list, its clip offset, the form and the tag tree return to the
            // recorded values, and the bar returns to 0.
            this._DragStart = false;
            this._ScrollView.transform.localPosition = Vector3.zero;
            this._ScrollView.GetComponent<UIPanel>().clipOffset = this._IniScrollPanelOffset;
            this._SearchFormPanel.transform.localPosition = this._IniSearchFormPanelPos;
            this._SubTabRoot.transform.localPosition = this._IniSubTabRootPos;

            // スクロールバー座標初期化
            this._scrollBar.value = 0.0f;
        }

        //見出しをセット
        private void SetHeader()
        {
            // Active and inactive labels share the same text, so the caption stays the same when a
            // tab switches.
            _Tab_Title.LabelActive.text     =  "Select by\nTitle";
            _Tab_Title.LabelInActive.text   =  "Select by\nTitle";
            _Tab_Search.LabelActive.text    =  "Select by\nKeyword";
            _Tab_Search.LabelInActive.text  =  "Select by\nKeyword";

            _Tab_Comment.LabelActive.text   =  "Select by\nComment";
            _Tab_Comment.LabelInActive.text =  "Select by\nComment";

            // If this object exists, the header tab panel is stretched horizontally to this
            // controller and vertically to that object at -60. The panel is then moved under that
            // object's parent, out of this controller's hierarchy.
            GameObject mainCamera = GameObject.Find ("MainCamera/ScrollPanel/Tabs");
            if (mainCamera) {
                UIPanel tabs = _Tab_HeaderTab.GetComponent<UIPanel> ();
                tabs.leftAnchor.target = base.transform;
                tabs.leftAnchor.absolute = 0;
                tabs.rightAnchor.target = base.transform;
                tabs.rightAnchor.absolute = 0;
                tabs.topAnchor.target = mainCamera.transform;
                tabs.topAnchor.absolute = -60;
                tabs.bottomAnchor.target = mainCamera.transform;
                tabs.bottomAnchor.absolute = -60;
                // ResetAnchors takes the new targets and UpdateAnchors applies them at once,
                // before the reparenting on the next line.
                tabs.ResetAnchors();
                tabs.UpdateAnchors ();
                tabs.transform.parent = mainCamera.transform.parent.transform;
            }
        }

        // 検索フォームをアクティブにする
        private void SetSearchForm()
        {
            // Needs contentsPanel to be cached already. Keeps its x and z and pins y at
            // ScrollSpringVerticalLimit (212).
            Transform container = contentsPanel.Find("SlideContainer/SearchContainer");
            contentsPanel.localPosition = new Vector3(
                contentsPanel.localPosition.x,
                UIController.ScrollSpringVerticalLimit,
                contentsPanel.localPosition.z);
        }

        // コメントフォームをアクティブにする
        private void SetCommentForm()
        {
            // Makes the same move as SetSearchForm: ContentsPanel y is set to 212.
            Transform container = contentsPanel.Find("SlideContainer/SearchContainer");
            contentsPanel.localPosition = new Vector3(
                contentsPanel.localPosition.x,
                UIController.ScrollSpringVerticalLimit,
                contentsPanel.localPosition.z);
        }

        private void GetScrollPanel()
        {
            // If the path is missing, every cached field stays as it was, and the tab switches
            // call this again on their next run.
            GameObject obj = GameObject.Find("UIRoot/MainCamera/ScrollPanel");
            if (obj)
            {
                scrollPanel = obj.transform;

                var uiPanel = scrollPanel.GetComponent<UIPanel>();
                // SoftClip makes NGUI clip the panel's contents with soft edges.
                uiPanel.clipping = UIDrawCall.Clipping.SoftClip;

                announcePanel = scrollPanel.transform.Find("Announce");
                announcePositionMoveLimit = HomeSceneController.Singleton().AnnouncePosittionMoveLimit;

                contentsPanel = scrollPanel.Find("ContentsPanel");
                // The base values are captured each time this runs, so they reflect
                // ContentsPanel's state at that moment.
                contentsPositionBase = contentsPanel.localPosition;

                contentsPanelClipOffsetBase = contentsPanel.GetComponent<UIPanel>().clipOffset;

            }
        }

        // タイトル一覧：タグを持つタイトル1つにつき1行、タグのタップでそのタグのタイトル検索
        public void LineUpTitleTags()
        {
            // Titles whose tag lookup returns null get no row. Each row is named by its title id,
            // and its TitleLabel child must exist. Reposition lays out all rows once at the end.
            // Convert.ToInt32 throws OverflowException for an id outside int range.
            foreach (MTitleDto title in MasterDao.MTitleDao.GetDtoList())
            {
                IList tagIdList = SearchTagDao.GetTitleTagList(title.TitleId, SearchTagDao.TitleAndTagList);
                if (tagIdList == null) continue;
                TitleTagListContainer row = Instantiate(_TitleTagListContainer, _Panel_Titles.transform);
                row.name = title.TitleId.ToString();
                row.transform.Find("TitleLabel").GetComponent<UILabel>().text = title.Name;
                // タグIDはJSONの数値（long）で届くため、LineUpが読むintにする
                row.LineUp(tagIdList.Cast<object>().Select(Convert.ToInt32).ToList());
            }
            _Panel_Titles.GetComponent<UIGrid>().Reposition();
        }

        // 選択中以外のタグのボタンを初期化
        public void resetSearchTag(string tagName)
        {
            // tagName must name a direct child of the tag list container that has Btn, Btn/Label
            // and Btn/Frame below it. Transform.Find returns null otherwise, and the following
            // lines throw.
            Transform tagGroup = this._TagListContainer.transform.Find(tagName);
            UIButton button = tagGroup.transform.Find("Btn").GetComponent<UIButton>();
            UISprite bg = tagGroup.transform.Find("Btn").GetComponent<UISprite>();
            UILabel label = tagGroup.transform.Find("Btn/Label").GetComponent<UILabel>();
            UISprite frame = tagGroup.transform.Find("Btn/Frame").GetComponent<UISprite>();

            // "#FFFFFF" parses to opaque white for the button and background. "#000000FF" parses
            // to opaque black for the label and frame.
            Color defaultColor = GetColor("#FFFFFF");
            Color defaultColor2 = GetColor("#000000FF");

            button.defaultColor = defaultColor;
            bg.color = defaultColor;
            label.color = defaultColor2;
            frame.color = defaultColor2;
        }

        // カラーコード(#XXXXXX or XXXXXX)をColor構造体にして返す
        private Color GetColor(string colorCode)
        {
            // The Boolean result is discarded and the out value is returned as is.
            ColorUtility.TryParseHtmlString(colorCode, out Color rainbowColor);
            return rainbowColor;
        }

        // タイトル検索タブへ遷移
        public void Tab_SwithToTitle()
        {
            // The outer panels are fetched on demand because this also runs from Awake.
            if (!contentsPanel)
            {
                GetScrollPanel();
            }

            if (contentsPanel)
            {
                // Re-enables outer scrolling, which the keyword tabs turn off.
                contentsPanel.gameObject.GetComponent<UIScrollView>().enabled = true;
            }

            _Panel_Titles.SetActive(true);
            _Panel_Search.SetActive(false);
            _Panel_Comment.SetActive(false);

            _Tab_Title.Switch(true);
            _Tab_Search.Switch(false);
            _Tab_Comment.Switch(false);

            // Every tab except the comment tab hides the Comment child when it is present.
            if (transform.Find("Comment") != null)
            {
                transform.Find("Comment").gameObject.SetActive(false);
            }

            // The stored value is removed again in OnApplicationQuit.
            SessionData.Set(SessionDataKey.SEARCHTOP_TAB, DefaultTab.title);

            // Logs a button tap tagged SearchTitle with the current scene name read from
            // SessionData.
            StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ButtonTap, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "", "SearchTitle", ""));
        }

        // キーワード検索タブへ遷移
        public void Tab_SwithToSearch()
        {
            // Resets the inner scroll first so the form and tag tree start from their recorded
            // positions.
            ScrollInit();

            if (!contentsPanel)
            {
                GetScrollPanel();
            }

            if (contentsPanel)
            {
                // Returns ContentsPanel to the base values from GetScrollPanel and reports the
                // resulting y to HomeSceneController. It then moves Announce to its limit and
                // disables ContentsPanel's scroll view, so only the inner list scrolls.
                contentsPanel.GetComponent<UIScrollView>().ResetPosition();
                contentsPanel.GetComponent<UIPanel>().clipOffset = contentsPanelClipOffsetBase;
                contentsPanel.localPosition = new Vector3(
                    contentsPositionBase.x, 
                    contentsPositionBase.y, 
                    contentsPositionBase.z);

                HomeSceneController.Singleton().ScrollPositionBefore = contentsPanel.localPosition.y;

                announcePanel.localPosition = new Vector3(
                    announcePanel.localPosition.x,
                    announcePositionMoveLimit,
                    announcePanel.localPosition.z);

                contentsPanel.gameObject.GetComponent<UIScrollView>().enabled = false;
            }

            // Runs after the reset above, so ContentsPanel ends at y 212 while HomeSceneController
            // keeps the base y reported before.
            SetSearchForm();

            _Panel_Titles.SetActive(false);
            _Panel_Search.SetActive(true);
            _Panel_Comment.SetActive(false);

            _Tab_Title.Switch(false);
            _Tab_Search.Switch(true);
            _Tab_Comment.Switch(false);

            if (transform.Find("Comment") != null)
            {
                transform.Find("Comment").gameObject.SetActive(false);
            }

            SessionData.Set(SessionDataKey.SEARCHTOP_TAB, DefaultTab.search);

            StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ButtonTap, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "", "SearchWord", ""));
        }
        /// <summary>
        /// Opens the keyword tab the same way as Tab_SwithToSearch. Instead of logging a tap, it
        /// starts the SearchFormUI coroutine that searches titles for tagId.
        /// </summary>
        public void Tab_SwithToSearchTitle(int tagId)
        {
            ScrollInit();

            if (!contentsPanel)
            {
                GetScrollPanel();
            }

            if (contentsPanel)
            {
                contentsPanel.GetComponent<UIScrollView>().ResetPosition();
                contentsPanel.GetComponent<UIPanel>().clipOffset = contentsPanelClipOffsetBase;

                contentsPanel.localPosition = new Vector3(
                    contentsPositionBase.x,
                    contentsPositionBase.y,
                    contentsPositionBase.z);

                HomeSceneController.Singleton().ScrollPositionBefore = contentsPanel.localPosition.y;

                announcePanel.localPosition = new Vector3(
                    announcePanel.localPosition.x,
                    announcePositionMoveLimit,
                    announcePanel.localPosition.z);

                contentsPanel.gameObject.GetComponent<UIScrollView>().enabled = false;
            }

            SetSearchForm();

            _Panel_Titles.SetActive(false);
            _Panel_Search.SetActive(true);
            _Panel_Comment.SetActive(false);

            _Tab_Title.Switch(false);
            _Tab_Search.Switch(true);
            _Tab_Comment.Switch(false);

            if (transform.Find("Comment") != null)
            {
                transform.Find("Comment").gameObject.SetActive(false);
            }

            SessionData.Set(SessionDataKey.SEARCHTOP_TAB, DefaultTab.search);

            StartCoroutine(SearchFormUI.Singleton().SearchTitleTagId(tagId));
        }

        // コメントタブへ遷移
        public void Tab_SwithToComment()
        {
            // The outer ScrollPanel must be found by this point, because ContentsPanel is used
            // directly below.
            ScrollInit();

            if (!contentsPanel)
            {
                GetScrollPanel();
            }

            // コメント一覧を表示する場合は、スクロール有効
            contentsPanel.gameObject.GetComponent<UIScrollView>().enabled = true;

            SetCommentForm();

            _Panel_Titles.SetActive(false);
            _Panel_Search.SetActive(false);
            _Panel_Comment.SetActive(true);
            _Panel_Comment.SetActive(false);

            _Tab_Title.Switch(false);
            _Tab_Search.Switch(false);
            _Tab_Comment.Switch(true);

            // This tab shows the Comment child, placed at GRID_POSITION_COMMENT (y 300); Find must
            // succeed here.
            transform.Find("Comment").gameObject.SetActive(true);
            transform.Find("Comment").localPosition = GRID_POSITION_COMMENT;

            SessionData.Set(SessionDataKey.SEARCHTOP_TAB, DefaultTab.comment);

            StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ButtonTap, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "", "SearchComment", ""));
        }

        /// <summary>
        /// Performs the same full reset as when a result list is displayed.
        /// </summary>
        public void Button_ScrollUp()
        {
            ScrollInit();
        }

        public void ShowScrollBar()
        {
            // A larger bar value here than the one Update copied means the bar grew since the last
            // frame, so IsScrollDown is set. Otherwise, while a finger is on the list and no
            // downward scroll is flagged, IsBottomSpring is cleared. Once IsBottomSpring is false,
            // IsScrollDown is cleared too. The flags stay on HomeSceneController, whose
            // ShowScrollBar runs afterwards.
            if(this._scrollBarValue < this._scrollBar.value)
            {
                HomeSceneController.Singleton().IsScrollDown = true;
            }
            else
            {
                if (!HomeSceneController.Singleton().IsScrollDown)
                {
                    if (this._isOnTap)
                    {
                        HomeSceneController.Singleton().IsBottomSpring = false;
                    }
                }

                if (!HomeSceneController.Singleton().IsBottomSpring)
                {
                    HomeSceneController.Singleton().IsScrollDown = false;
                }
            }

            HomeSceneController.Singleton().ShowScrollBar();
        }
    }

   

}
