/*
 * Lists search results for one category, title, story or character, set on the prefab. When the
 * scene controller finishes a search, the container for the current category rebuilds its grid
 * from the first page in SearchResultDao._Stocker, while the others clear themselves. Scrolling
 * down or See more fetches further pages of ten with the container's own _Send and appends them.
 * For stories, a recommendation banner list takes the place of the empty label when SearchTagDao
 * has recommended ids. Search errors, category mismatches and finished rebuilds report the row
 * count through the static OnDisplayed event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SearchTop
{
    public class SearchTopResultListContainer : MonoBehaviour
    {
        private const string PREFAB_PATH = "Prefabs/Scene/SearchTop/SearchResultListPopup";

        [SerializeField]
        private UISprite _Background;
        [SerializeField]
        private UIGrid _Grid;
        [SerializeField]
        private UIScrollView _ScrollView;
        [SerializeField]
        private GameObject _SeeMoreButton;
        [SerializeField]
        private SearchResultDto.Category _category;
        [SerializeField]
        private UILabel _HeaderLabel;
        [SerializeField]
        private GameObject _ItemPrefab;
        [SerializeField]
        private GameObject _EmptyLabel;

        /// <summary>
        /// Holds the running LineUp so that a newer search or a category switch can stop it before
        /// it adds rows.
        /// </summary>
        private Coroutine _LineUpRoutine;
        
        /// <summary>
        /// Counts the rows created since the last Clear; each Create*Item adds one, and the count
        /// drives the See more check and OnDisplayed.
        /// </summary>
        internal int _ListCount = 0;

        public delegate void EventHandler(int list_count);

        /// <summary>
        /// Static, so one handler hears every container; each container passes its own _ListCount.
        /// </summary>
        public static event EventHandler OnDisplayed;

        GameObject recommendObject;
        GameObject recommendEmptyLabel;
        GameObject recommendGrid;
        GameObject recommendBase;

        /// <summary>
        /// Set once a page request returns no rows, after which ReadMore stops requesting until the
        /// next matching search resets it.
        /// </summary>
        private bool _isOver = false;
        /// <summary>
        /// This container's paging request, refreshed from the controller's request on each
        /// matching search; ReadMore moves its limit_min on by one page per call.
        /// </summary>
        private SearchResultDto.Send _Send;

        /// <summary>
        /// Tracks the paging state; setting it to none also zeroes _dragvalueCount.
        /// </summary>
        private APISTAT _moreStat
        {
            get {
                return m_moreStart;
            }
            set {
                if (value == APISTAT.none)
                {
                    _dragvalueCount = 0;
                }

                m_moreStart = value;
            }
        }
        private APISTAT m_moreStart;

        private int _dragvalueCount;

        private void Awake()
        {
            MainScrollObserver.Singleton().OnScrollDown += SearchTopResultListContainer_OnScrollDown;

            SearchTopSceneController.Singleton().OnSearchComplete += SearchTopResultListContainer_OnSearchComplete;
            SearchTopSceneController.Singleton().OnSearchError += SearchTopResultListContainer_OnSearchError;

            // Recommendations are built only for the story container, and only when SearchTagDao
            // already holds ids at Awake. Otherwise recommendObject stays null and every recommend
            // branch below is skipped.
            if (_category == SearchResultDto.Category.gstory && SearchTagDao.RecommendGstoryIdList.Count > 0){
                recommendObject = transform.Find("Recommend").gameObject;
                recommendObject.transform.Find("recommendEmptyLabel").GetComponent<UILabel>().text = "No matching stories found.";
                recommendObject.transform.Find("ContentHeader/Label").GetComponent<UILabel>().text = "[000000]Recommendations based on recent reads[-]";
                SetBanner(SearchTagDao.RecommendGstoryIdList);
            }
        }

        private void SearchTopResultListContainer_OnSearchError()
        {
            // An error shows the empty state and reports 0, because Clear resets _ListCount.
            Clear();
            if (OnDisplayed != null)
            {
                OnDisplayed(_ListCount);
            }
        }

        private void Start()
        {
            // Header and empty-label texts are set from _category once. Clear then shows the empty
            // or recommend state before any search, without raising OnDisplayed.
            SetHeaderStr();
            SetEmptyStr();

            Clear();
        }

        private void SearchTopResultListContainer_OnSearchComplete()
        {
            // Only the container for the category chosen in SearchFormUI lists results. The others
            // stop any pending LineUp, empty themselves and report 0.
            if (_category != SearchFormUI.Singleton()._CurrentCategory)
            {
                if (_LineUpRoutine != null)
                {
                    StopCoroutine(_LineUpRoutine);
                }

                Clear();
                if (OnDisplayed != null)
                {
                    OnDisplayed(_ListCount);
                }
                return;
            }

            if (_Send == null)
            {
                _Send = new SearchResultDto.Send();
            }

            var send = SearchTopSceneController._Send;
            // Send.Copy fills _Send from the controller's request. ReadMore later pages with
            // _Send, so it has to be refreshed on every matching search.
            SearchResultDto.Send.Copy(ref _Send, send);
            // A new search may have further pages, so the end-of-results flag is reset.
            _isOver = false;

            if (_LineUpRoutine != null)
            {
                StopCoroutine(_LineUpRoutine);
            }
            _LineUpRoutine = StartCoroutine(LineUp());
        }

        private void SetHeaderStr()
        {
            switch (_category)
            {
                case SearchResultDto.Category.title:
                    _HeaderLabel.text = "Title";
                    break;
                case SearchResultDto.Category.gstory:
                    _HeaderLabel.text = "Story";
                    break;
                case SearchResultDto.Category.chara:
                    _HeaderLabel.text = "Character";
                    break;
                default:
                    break;
            }
        }

        private void SetEmptyStr()
        {
            switch (_category)
            {
                case SearchResultDto.Category.title:
                    _EmptyLabel.GetComponent<UILabel>().text = "No matching titles found.";
                    break;
                case SearchResultDto.Category.gstory:
                    _EmptyLabel.GetComponent<UILabel>().text = "No matching stories found.";
                    break;
                case SearchResultDto.Category.chara:
                    _EmptyLabel.GetComponent<UILabel>().text = "No matching characters found.";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the grid from the first page of results. Clear destroys the old rows, but Unity
        /// applies Destroy only at the end of the frame. The routine therefore waits one frame
        /// before adding rows, then rechecks the category, which may have changed meanwhile.
        /// </summary>
        private IEnumerator LineUp()
        {
            Clear();

            yield return null;

            if (_category != SearchFormUI.Singleton()._CurrentCategory)
            {
                yield break;
            }

            int list_count = 0;

            switch (_category)
            {
                case SearchResultDto.Category.title:
                    list_count = SetTitlList();
                    break;
                case SearchResultDto.Category.gstory:
                    list_count = SetGStoryList();
                    break;
                case SearchResultDto.Category.chara:
                    list_count = SetCharaList();
                    break;
            }

            // With no rows, whichever of the empty label or the recommendations Clear showed stays
            // visible.
            if (list_count > 0)
            {
                _EmptyLabel.SetActive(false);
                if (_category == SearchResultDto.Category.gstory && recommendObject != null) {
                    recommendObject.SetActive(false);
                }
            }
            // See more appears only when the first page reached SearchResultDao._LIMIT_MAX_DEFAULT
            // rows.
            if (list_count >= SearchResultDao._LIMIT_MAX_DEFAULT) AddSeeMoreButton();
            _Grid.Reposition();

            yield return null;

            if (OnDisplayed != null)
            {
                OnDisplayed(_ListCount);
            }
        }

        /// <summary>
        /// Resets the list to zero rows and hides See more. It then shows the recommend banners,
        /// for the story container when recommendations exist, or the empty label otherwise. Only
        /// objects that carry a SearchTopResultItem under _Grid are destroyed.
        /// </summary>
        private void Clear()
        {
            _ListCount = 0;
            RemoveSeeMoreButton();
            if (_category == SearchResultDto.Category.gstory && recommendObject != null) {
                if (SearchTagDao.RecommendGstoryIdList.Count > 0) {
                    recommendObject.SetActive(true);
                    _EmptyLabel.SetActive(false);
                } else {
                    recommendObject.SetActive(false);
                    _EmptyLabel.SetActive(true);
                }
            } else {
                _EmptyLabel.SetActive(true);
            }

            var items = _Grid.GetComponentsInChildren<SearchTopResultItem>();

            if (items != null && items.Length > 0)
            {
                foreach (var item in items)
                {
                    Destroy(item.gameObject);
                }
            }

            _Grid.Reposition();
        }

        private void AddSeeMoreButton()
        {
            // Parenting under the grid lets Reposition lay the button out with the rows. Assigning
            // transform.parent keeps the world scale, so the local scale is reset to one.
            _SeeMoreButton.transform.parent = _Grid.transform;
            _SeeMoreButton.transform.localScale = Vector3.one;
            _SeeMoreButton.SetActive(true);
        }

        private void RemoveSeeMoreButton()
        {
            // Moved back under this object, so the grid no longer lays it out and Clear's search
            // of the grid's children does not reach it.
            _SeeMoreButton.transform.parent = gameObject.transform;
            _SeeMoreButton.SetActive(false);
        }

        /// <summary>
        /// Reads the first page for the current search with the controller's shared _Send and
        /// returns how many rows were added, or 0 for a null or empty list. The story and character
        /// versions below work the same way.
        /// </summary>
        private int SetTitlList()
        {
            var list = SearchResultDao._Stocker.GetTitleListRange(SearchTopSceneController._Send);

            if (list == null || list.Count == 0)
            {
                return 0;
            }

            foreach (var item in list)
            {
                CreateTitleItem(item);
            }

            return list.Count;
        }

        private int SetGStoryList()
        {
            var list = SearchResultDao._Stocker.GetGStoryListRange(SearchTopSceneController._Send);

            if (list == null || list.Count == 0)
            {
                return 0;
            }

            foreach (var item in list)
            {
                CreateGstoryItem(item);
            }

            return list.Count;
        }

        private int SetCharaList()
        {
            var list = SearchResultDao._Stocker.GetCharaListRange(SearchTopSceneController._Send);

            if (list == null || list.Count == 0)
            {
                return 0;
            }

            foreach (var item in list)
            {
                CreateCharaItem(item);
            }

            return list.Count;
        }

        /// <summary>
        /// Called from the See more button; unlike the scroll path, it does not check the current
        /// category.
        /// </summary>
        public void Button_SeeMore()
        {
            StartCoroutine(ReadMore());
        }

        /// <summary>
        /// Scroll-down paging goes only to the container of the currently chosen category.
        /// </summary>
        private void SearchTopResultListContainer_OnScrollDown()
        {
            if (_category != SearchFormUI.Singleton()._CurrentCategory)
            {
                return;
            }

            StartCoroutine(ReadMore());
        }

        /// <summary>
        /// Fetches and appends the next page. It returns at once while recommendations are showing,
        /// after the last page, or before any search has filled _Send. Each call moves limit_min on
        /// by 10 and keeps limit_max at 10. The first search asks from 0, so later pages start at
        /// 10, 20 and so on.
        /// </summary>
        private IEnumerator ReadMore()
        {

            if (recommendObject != null && recommendObject.activeSelf) {
                yield break;
            }

            if (_isOver)
            {
                _moreStat = APISTAT.displayFinish;
                yield break;
            }

            if (_Send == null)
            {
                yield break;
            }

            _moreStat = APISTAT.apiStart;

            _Send.category = _category;
            _Send.limit_min += 10;
            _Send.limit_max = 10;

            // Waits for the request to finish; AddList then reads the page from _Stocker with the
            // same _Send.
            yield return StartCoroutine(SearchResultDao.Using(_Send, this));

            _moreStat = APISTAT.apiComplete;

            MoreDisplay();
            // The See more button goes after the new page, and stays only while the pages come full
            RemoveSeeMoreButton();
            // Example: after the second page limit_min is 10, so the button returns only when at
            // least 10 + _LIMIT_MAX_DEFAULT rows exist.
            if (_ListCount >= _Send.limit_min + SearchResultDao._LIMIT_MAX_DEFAULT) AddSeeMoreButton();
            _Grid.Reposition();

            _moreStat = APISTAT.displayFinish;
            // Called only once the new rows are in place and _moreStat is displayFinish.
            MainScrollObserver.Singleton().CallBackedScrollDown();
        }

        private void MoreDisplay()
        {
            _moreStat = APISTAT.displaying;

            AddList();

            _moreStat = APISTAT.displayFinish;
        }

        /// <summary>
        /// Appends the page at _Send's current offset, choosing the list by this container's
        /// category.
        /// </summary>
        private void AddList()
        {
            switch (_category)
            {
                case SearchResultDto.Category.title:
                    AddTitleList();
                    break;
                case SearchResultDto.Category.gstory:
                    AddGstoryList();
                    break;
                case SearchResultDto.Category.chara:
                    AddCharaList();
                    break;
                default:
                    break;
            }

            _Grid.Reposition();
        }

        private void AddTitleList()
        {
            var list = SearchResultDao._Stocker.GetTitleListRange(_Send);
            CreateTitleItems(list);
        }

        private void AddGstoryList()
        {
            var list = SearchResultDao._Stocker.GetGStoryListRange(_Send);
            CreateGStoryItems(list);
        }

        private void AddCharaList()
        {
            var list = SearchResultDao._Stocker.GetCharaListRange(_Send);
            CreateCharaItems(list);
        }

        /// <summary>
        /// A null or empty page marks the end of the results, so later ReadMore calls return
        /// without a request. The story and character versions below do the same.
        /// </summary>
        private void CreateTitleItems(List<SearchResultDto.Title> list)
        {
            if (list == null || list.Count == 0)
            {
                _isOver = true;
                return;
            }

            for (int index = 0; index < list.Count; index++)
            {
                CreateTitleItem(list[index]);
            }
        }

        private void CreateGStoryItems(List<SearchResultDto.Gstory> list)
        {
            if (list == null || list.Count == 0)
            {
                _isOver = true;
                return;
            }

            for (int index = 0; index < list.Count; index++)
            {
                CreateGstoryItem(list[index]);
            }
        }

        private void CreateCharaItems(List<SearchResultDto.Chara> list)
        {
            if (list == null || list.Count == 0)
            {
                _isOver = true;
                return;
            }

            for (int index = 0; index < list.Count; index++)
            {
                CreateCharaItem(list[index]);
            }
        }

        /// <summary>
        /// Builds one row under the grid. Because transform.parent keeps the world placement, local
        /// position and scale are reset. The story and character versions differ only in the
        /// component they add.
        /// </summary>
        private GameObject CreateTitleItem(SearchResultDto.Title data)
        {
            GameObject item = GameObject.Instantiate(_ItemPrefab) as GameObject;

            item.transform.parent = _Grid.transform;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;

            var component = item.AddComponent<SearchTopResultTitle>();
            component.Init(data);

            _ListCount++;

            return item;
        }

        private GameObject CreateGstoryItem(SearchResultDto.Gstory data)
        {
            GameObject item = GameObject.Instantiate(_ItemPrefab) as GameObject;

            item.transform.parent = _Grid.transform;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;

            var component = item.AddComponent<SearchTopResultGStory>();
            component.Init(data);

            _ListCount++;

            return item;
        }

        private GameObject CreateCharaItem(SearchResultDto.Chara data)
        {
            GameObject item = GameObject.Instantiate(_ItemPrefab) as GameObject;

            item.transform.parent = _Grid.transform;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;

            var component = item.AddComponent<SearchTopResultChara>();
            component.Init(data);

            _ListCount++;

            return item;
        }

        /// <summary>
        /// Fills the recommendation grid by cloning the BannerBase template once per story id. It
        /// then moves the template out of the grid and hides it. The template is still active while
        /// it is being cloned, so the clones start active.
        /// </summary>
        public void SetBanner(IList<int> gstoryList) {
            recommendGrid = recommendObject.transform.Find("BannerGrid").gameObject;
            recommendBase = recommendObject.transform.Find("BannerGrid/BannerBase").gameObject;

            if (recommendGrid == null) {
                return;
            }

            foreach (int gstoryId in gstoryList) {
                CreateBanner(gstoryId);
            }

            recommendBase.transform.parent = transform;
            recommendBase.SetActive(false);

        }

        /// <summary>
        /// Story ids with no story record, or whose story has no title record, get no banner.
        /// </summary>
        private void CreateBanner (int gstoryId) {

            if (MasterDao.MGstoryDao.GetDto(gstoryId) == null) {
                return;
            }

            int titleId = MasterDao.MGstoryDao.GetDto(gstoryId).TitleId;

            if (MasterDao.MTitleDao.GetDto(titleId) == null) {
                return;
            }

            string bannerImgUrl = MasterDao.MGstoryDao.GetDto(gstoryId).ImgUrl;
            string titleLogoImgUrl = MasterDao.MTitleDao.GetDto(titleId).ImgUrl;
            string storyName = MasterDao.MGstoryDao.GetDto(gstoryId).Name;

            Color titleColor = GetColor("#0E143AFF");

            GameObject bannerObject = (GameObject)Instantiate(recommendBase, recommendGrid.transform);
            bannerObject.name = gstoryId.ToString();

            // NGUI looks up ShowPopupStoryDetail by name, so renaming that method breaks banner
            // taps; parameter 0 carries this banner's story id.
            EventDelegate onClick = new EventDelegate(this, "ShowPopupStoryDetail");
            onClick.parameters[0].value = gstoryId;

            UIEventTrigger trigger = bannerObject.GetComponent<UIEventTrigger>();
            trigger.onClick.Add(onClick);

            bannerObject.transform.Find("Text").GetComponent<UILabel>().text = storyName;
            bannerObject.transform.Find("Text").GetComponent<UILabel>().color = titleColor;

            // When the banner image arrives, the callback hides the Loading object and starts the
            // texture's fade-in TweenAlpha. The title logo below loads separately and has no
            // indicator.
            bannerObject.AddComponent<LazyLoadTexture>().SetUrl(bannerImgUrl, (Texture2D texture) =>
            {
                bannerObject.transform.Find("Loading").gameObject.SetActive(false);
                bannerObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
                bannerObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true ;
            });

            bannerObject.AddComponent<LazyLoadTexture>().SetUrl(titleLogoImgUrl, (Texture2D texture) =>
            {
                bannerObject.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
            });
        }

        /// <summary>
        /// ストーリー詳細紹介ポップアップ
        /// </summary>
        public void ShowPopupStoryDetail(int gstoryId)
        {
            // Public because the banner EventDelegate reaches it by name, passing the story id.
            Debug.Log("CLICK.STORYID:" + gstoryId.ToString());
            var popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
            popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gstoryId);
        }

        private Color GetColor(string colorCode)
        {
            Color color;
            // The parse result is not checked; CreateBanner is its only caller here.
            ColorUtility.TryParseHtmlString(colorCode, out color);
            return color;
        }
    }
}
