/*
 * Popup list of search results for one category. It is filled from stocked data and extended page
 * by page as the user pulls past the bottom. Show copies the current search parameters, clears the
 * view and adds the first range. The scroll callbacks and Update then move _moreStat from none
 * through a counted pull to ReadMore, which fetches and appends the next page and returns to none
 * once scrolling stops. When a range comes back empty, _isOver stops further fetches.
 */
using System.Collections;
using UnityEngine;

namespace SearchTop {
    public class SearchResultListPopup : MonoBehaviour {

        /// <summary>
        /// This class moves through none, dragStart, apiStart, apiComplete, displaying and
        /// displayFinish.
        /// </summary>
        private enum APISTAT {
            none,
            dragStart,
            apiStart,
            apiComplete,
            displayStart,
            displaying,
            displayFinish,
        }

        [SerializeField]
        private GameObject _ItemPrefab;
        [SerializeField]
        private UIScrollBar _Scrollbar;
        [SerializeField]
        private UIScrollView _ScrollView;
        [SerializeField]
        private UIGrid _Grid;

        private SearchResultDto.Category _Category;

        /// <summary>
        /// Set when a create step receives no entries, and cleared only by Show.
        /// </summary>
        private bool _isOver;

        private SearchResultDto.Send _Send;

        private APISTAT _moreStat {
            get { return m_moreStart; }
            set {
                //APIを呼ぶ→表示終了してからスタートするので、
                //呼び出し回数を数え、回避する。
                if (value == APISTAT.none) {
                    // Reaching none restarts the bottom-frame count for the next pull.
                    _dragvalueCount = 0;
                }
                m_moreStart = value;
            }
        }
        private APISTAT m_moreStart;

        private int _dragvalueCount;
        private int _ListCount;

        private void Start() {
            // Plain assignment replaces any handlers already set on these scroll view callbacks.
            _ScrollView.onDragStarted = OnDragStarged;
            _ScrollView.onDragFinished = onDragFinished;
            _ScrollView.onStoppedMoving = onStoppedMoving;
        }

        public void Show(SearchResultDto.Category category) {
            // _Send is allocated once and then refilled by SearchResultDto.Send.Copy from the
            // scene's current parameters on each Show.
            if (_Send == null) _Send = new SearchResultDto.Send();

            SearchResultDto.Send tmp = SearchTopSceneController._Send;
            SearchResultDto.Send.Copy(ref _Send,tmp);
            
            _isOver = false;
            _Category = category;
            Clear();
            AddList();
            return;
        }

        private void Update() {
            // Frames with the scrollbar at its end are counted while armed, and the 21st counted
            // frame starts ReadMore. ReadMore runs up to its first yield inside StartCoroutine, so
            // the state leaves dragStart before the next Update. As a result, only one coroutine
            // starts per pull.
            if (_moreStat == APISTAT.dragStart && _Scrollbar.value >= 1) {
                _dragvalueCount++;
            }

            if (_moreStat == APISTAT.dragStart && _dragvalueCount > 20) {
                StartCoroutine(ReadMore());
            }
        }

        private void OnDragStarged() {
            // A pull is armed only from none, so drags made during a fetch, or before scrolling
            // stops, are ignored.
            if (_moreStat != APISTAT.none) return;
            _moreStat = APISTAT.dragStart;
        }
        private void onDragFinished() {
        }
        private void onStoppedMoving() {
            // The state returns to none when scrolling stops, not when the drag ends. A drag that
            // ends mid-fetch leaves the state untouched.
            if (_moreStat == APISTAT.displayFinish) _moreStat = APISTAT.none;
        }

        private IEnumerator ReadMore() {
            // With no more data, the request is skipped. The state still goes to displayFinish, so
            // the next stop rearms paging.
            if (_isOver) {
                _moreStat = APISTAT.displayFinish;
                yield break;
            }

            _moreStat = APISTAT.apiStart;
            _Send.category = _Category;
            // limit_min moves ahead by 10 for each page, for example from 0 to 10 and then to 20.
            // limit_max is set to 10.
            _Send.limit_min = _Send.limit_min + 10;
            _Send.limit_max = 10;
            // Waits for SearchResultDao.Using to finish. MoreDisplay then reads the new range from
            // the stocker with the same _Send.
            yield return StartCoroutine(SearchResultDao.Using(_Send,this));

            _moreStat = APISTAT.apiComplete;
            MoreDisplay();
            _moreStat = APISTAT.displayFinish;
        }

        private void MoreDisplay() {
            _moreStat = APISTAT.displaying;
            AddList();
            _moreStat = APISTAT.displayFinish;
        }

        //ビューのクリア
        private void Clear() {
            // Destroys the game object of each SearchTopResultItem under the scroll view and
            // returns the view to its start position.
            SearchTopResultItem[] items = _ScrollView.gameObject.GetComponentsInChildren<SearchTopResultItem>();
            if (items != null && items.Length > 0) {
                foreach (SearchTopResultItem item in items)
                    GameObject.Destroy(item.gameObject);
            }
            _ScrollView.ResetPosition();
        }

        private void AddList() {
            // A category other than title, gstory or chara adds nothing, but the grid is still
            // repositioned.
            switch (_Category) {
                case SearchResultDto.Category.title:
                    AddTitleList();
                    break;
                case SearchResultDto.Category.gstory:
                    AddGstoryList();
                    break;
                case SearchResultDto.Category.chara:
                    AddCharaList();
                    break;
            }
            // Lays out the new children, all of which were created at the grid's local origin.
            _Grid.Reposition();
        }

        private void AddTitleList() {
            // The range described by _Send is read from data SearchResultDao._Stocker already
            // holds, and no request is made here.
            var data = SearchResultDao._Stocker.GetTitleListRange(_Send);
            CreateTitleItems(data);
        }

        private void AddGstoryList() {
            var data = SearchResultDao._Stocker.GetGStoryListRange(_Send);
            CreateGStoryItems(data);
        }

        private void AddCharaList() {
            var data = SearchResultDao._Stocker.GetCharaListRange(_Send);
            CreateCharaItems(data);
        }


        private void CreateTitleItems(System.Collections.Generic.List<SearchResultDto.Title> list) {
            // An empty or null range marks the list as over, so the next ReadMore skips its
            // request.
            if (list == null || list.Count == 0) {
                _isOver = true;
                return;
            }
            //アイテムを生成
            for (int i = 0; i < list.Count; i++)
            {
                //アイテムを生成
                GameObject obj = Instantiate(_ItemPrefab) as GameObject;
                // Each row is parented to the grid with unit scale. Init on the added component
                // then binds its container and fills it from the entry.
                obj.transform.parent = _Grid.transform;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;
                //小説情報をセットする
                var item = obj.AddComponent<SearchResultTitle>();
                item.Init(list[i]);
                _ListCount++;
            }
        }

        /// <summary>
        /// Works like CreateTitleItems, but each row gets a SearchResultGstory component.
        /// </summary>
        private void CreateGStoryItems(System.Collections.Generic.List<SearchResultDto.Gstory> list) {
            if (list == null || list.Count == 0) {
                _isOver = true;
                return;
            }
            //アイテムを生成
            for (int i = 0; i < list.Count; i++) {
                //アイテムを生成
                GameObject obj = Instantiate(_ItemPrefab) as GameObject;
                obj.transform.parent = _Grid.transform;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;
                //小説情報をセットする
                var item = obj.AddComponent<SearchResultGstory>();
                item.Init(list[i]);
                _ListCount++;
            }
        }

        /// <summary>
        /// Works like CreateTitleItems, but each row gets a SearchResultChara component.
        /// </summary>
        private void CreateCharaItems(System.Collections.Generic.List<SearchResultDto.Chara> list) {
            if (list == null || list.Count == 0) {
                _isOver = true;
                return;
            }
            //アイテムを生成
            for (int i = 0; i < list.Count; i++) {
                //アイテムを生成
                GameObject obj = Instantiate(_ItemPrefab) as GameObject;
                obj.transform.parent = _Grid.transform;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;
                //小説情報をセットする
                var item = obj.AddComponent<SearchResultChara>();
                item.Init(list[i]);
                _ListCount++;
            }
        }


        /// <summary>
        /// ポップアップの終了ボタン
        /// </summary>
        public void Button_Close() {
            CommonPopupManager.ClosePopup();
        }
    }
}
