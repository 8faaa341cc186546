/*
 * Runs the search scene. Singleton gives other components this instance, Start loads tags and lays
 * out both tag lists, and Search starts a query. Search_core writes the first-page request into
 * the static _Send, waits for SearchResultDao, then raises OnSearchComplete. Result containers and
 * tag buttons listen to that event, and each container pages onward with its own Send filled from
 * this one.
 */
using System.Collections;
using UnityEngine;

namespace SearchTop
{
    public class SearchTopSceneController : MonoBehaviour
    {
        public delegate void SceneEventHandler();

        public event SceneEventHandler OnSearchBegin;

        public event SceneEventHandler OnSearchComplete;

        public event SceneEventHandler OnSearchError;

        private static SearchTopSceneController _Instance;

        internal static SearchResultDto.Send _Send;

        public static SearchTopSceneController Singleton()
        {
            // Looks the instance up in the scene while _Instance is still null, for example when
            // another component calls before this object's Awake.
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<SearchTopSceneController>();
            }

            return _Instance;
        }

        void Awake()
        {
            _Instance = this;
            //親オブジェクトが参照されてしまうため
            _Instance.gameObject.GetComponent<TweenAlpha>().PlayForward();
        }


        private IEnumerator Start()
        {
            SearchResultDao.init(this);
            // Tag buttons are laid out only after SearchTagDao.Using finishes, because
            // TagListContainer.LineUp reads its tag list.
            yield return StartCoroutine(SearchTagDao.Using());

            UIController.Singleton()._TagListContainer.LineUp();
            UIController.Singleton().LineUpTitleTags();
        }

        public void Search(string search_words, SearchResultDao.SortOrderPair orders, SearchResultDto.Category category)
        {
            // Null, empty or one-character words raise OnSearchError and send no request: "a" is
            // rejected, while "ab" is searched.
            if (string.IsNullOrEmpty(search_words)　||　search_words.Length <= 1 )
            {
                if (OnSearchError != null)
                {
                    OnSearchError();
                }

                return;
            }

            StartCoroutine(Search_core(search_words, orders, category));

            // The event log request starts alongside the search coroutine, not after it.
            string parameter = "|word=" + search_words + "|category=" + category + "|";
            StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.Search, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "", "", parameter));
        }

        private IEnumerator Search_core(string search_words, SearchResultDao.SortOrderPair orders, SearchResultDto.Category category)
        {

            if (OnSearchBegin != null)
            {
                OnSearchBegin();
            }

            if (_Send == null)
            {
                _Send = new SearchResultDto.Send();
            }

            // 送信データ作成

            _Send.SetWords(search_words);
            // Every new search restarts at the first page, with limit_min 0 and limit_max 10.
            _Send.limit_min = 0;
            _Send.limit_max = 10;
            _Send.order_type = orders.orderType;
            _Send.sort_type = orders.sortType;
            _Send.category = category;

            // API叩く

            yield return StartCoroutine(SearchResultDao.Using(_Send, this));

            // Raised after the request coroutine ends. The list containers then read _Stocker, and
            // the tag buttons read SearchResultDao._Dto.
            if (OnSearchComplete != null)
            {
                OnSearchComplete();
            }

            yield break;
        }

        private void OnDestroy()
        {
            SearchResultDao.Clear();
        }
    }
}
