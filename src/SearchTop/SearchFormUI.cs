/*
 * Drives the search form: a free-text input, a sort popup, three category sub-tabs and tag
 * buttons. Picking a tab, a sort order or a tag, or clearing the text, ends in SubmitSearch.
 * SubmitSearch joins the held tags and the input text into one string and passes it, with the sort
 * pair and category, to SearchTopSceneController.Search. When the controller reports a finished
 * search, the form rebuilds its tag list and input text from the request that was sent. The first
 * tab switch, made in Start, only sets up the tabs; later switches also search.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SearchTop
{
    public class SearchFormUI : MonoBehaviour
    {

        /// <summary>
        /// Raised with the new category after every SwitchSubTab; the form itself subscribes so
        /// that it can reset its scroll position.
        /// </summary>
        public delegate void SubTabHandler(SearchResultDto.Category category);
        public SubTabHandler OnSubTabSwitched;

        /// <summary>
        /// One category tab's widgets, set in the inspector. Switch shows either the active or the
        /// inactive tab look, and shows the result container only for the selected category.
        /// </summary>
        [System.Serializable]
        public struct SubTab
        {
            public UILabel label;
            public UILabel label_Inactive;
            public GameObject TabActive;
            public GameObject TabInActive;

            public SearchResultDto.Category category;
            public SearchTopResultListContainer container;

            /// <summary>
            /// Writes the category's display name into both the active and the inactive label; any
            /// other category leaves the labels as they are in the scene.
            /// </summary>
            public void Init()
            {
                switch (this.category)
                {
                    case SearchResultDto.Category.title:
                        this.label.text = "Title";
                        this.label_Inactive.text = "Title";
                        break;

                    case SearchResultDto.Category.gstory:
                        this.label.text = "Story";
                        this.label_Inactive.text = "Story";

                        break;

                    case SearchResultDto.Category.chara:
                        this.label.text = "Character";
                        this.label_Inactive.text = "Character";
                        break;

                    default:
                        break;
                }
            }

            public void Switch(SearchResultDto.Category selectedCategory)
            {
                if (selectedCategory == this.category)
                {
                    this.TabActive.SetActive(true);
                    this.TabInActive.SetActive(false);
                    this.container.gameObject.SetActive(true);
                }
                else
                {
                    this.TabActive.SetActive(false);
                    this.TabInActive.SetActive(true);
                    this.container.gameObject.SetActive(false);
                }
            }


        }

        /// <summary>
        /// Set in Awake; Singleton falls back to searching the scene while it is still null.
        /// </summary>
        private static SearchFormUI _Instance;

        [SerializeField]
        private UIInput _InputField;
        [SerializeField]
        private UIPopupList _popUpList;
        /// <summary>
        /// Tags currently applied to the search; TagsToString turns them into the leading part of
        /// the query.
        /// </summary>
        private List<SearchTagDto.Tag> _tagStack;
        /// <summary>
        /// Sort and order sent with each search; set to the first pair in SetPopupList and replaced
        /// from the popup.
        /// </summary>
        private SearchResultDao.SortOrderPair _sortOrder;

        [SerializeField]
        private SubTab _tab_title;
        [SerializeField]
        private SubTab _tab_story;
        [SerializeField]
        private SubTab _tab_chara;

        [SerializeField]
        internal SearchResultDto.Category _CurrentCategory;

        /// <summary>
        /// Seconds that TimeCounter keeps _Busy set; at 60 frames per second that is about 90
        /// frames.
        /// </summary>
        const float _waitTime = 1.5f;
        float _timer = 0;
        Coroutine _timerTask;
        /// <summary>
        /// While true, Button_Search ignores presses.
        /// </summary>
        internal bool _Busy = false;

        /// <summary>
        /// False until the first SwitchSubTab, so the tab setup in Start does not send a search.
        /// </summary>
        bool _initedSubTab = false;

        /// <summary>
        /// Counts OnPopupListSelected calls; only the third call and later ones submit a search.
        /// </summary>
        int _popupListCallCount = 0;

        public static SearchFormUI Singleton()
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<SearchFormUI>();
            }
            return _Instance;
        }

        void OnEnable()
        {
            TagButtonItem.OnTagSelected += this.TagButtonItem_OnTagSelected;
        }
        void OnDisable()
        {
            TagButtonItem.OnTagSelected -= this.TagButtonItem_OnTagSelected;
        }
        /// <summary>
        /// Rebuilds the form from the request just sent. Each sent tag that matches a known tag by
        /// name goes back into _tagStack, and the rest join the free words as text. Example: sent
        /// tags "a" and "b" with only "a" known, plus free word "c", give _tagStack [a] and input
        /// text "b c".
        /// </summary>
        private void SearchFormUI_OnSearchComplete()
        {
            SearchResultDto.Send sendData = SearchResultDao._Dto.m_Send;

            string str = string.Empty;

            this._tagStack.Clear();
            bool flg;

            foreach (string send_word in sendData.tags)
            {
                flg = false;
                foreach (SearchTagDto.Tag tag in SearchTagDao._Dto.m_Response._tags)
                {
                    // Every known tag with that name is added, so tags that share a name each
                    // enter the stack.
                    if (send_word == tag.name)
                    {
                        flg = true;
                        this._tagStack.Add(tag);
                    }
                }
                if (!flg)
                {
                    if (str.Length > 0)
                    {
                        str += " ";
                    }
                    str += send_word;
                }
            }

            foreach (string send_word in sendData.free_words)
            {
                if (str.Length > 0)
                {
                    str += " ";
                }
                str += send_word;
            }

            // _autoInput stops OnInputValueChanged from treating this change made in code as the
            // user clearing the field.
            this._autoInput = true;
            this._InputField.value = str;
            this._autoInput = false;
        }


        void Awake()
        {
            _Instance = this;
            this._tagStack = new List<SearchTagDto.Tag>();

        }

        void Start()
        {
            // Because the form subscribes to its own event, every tab switch also resets the
            // result scroll position.
            SearchTopSceneController.Singleton().OnSearchComplete += this.SearchFormUI_OnSearchComplete;
            Singleton().OnSubTabSwitched += this.OnSubTabSwitchedSearchForm;

            this.SetPopupList();

            this._tab_title.Init();
            this._tab_story.Init();
            this._tab_chara.Init();

            // The story tab is the starting category; this first SwitchSubTab only updates the
            // tabs because _initedSubTab is still false.
            this._CurrentCategory = SearchResultDto.Category.gstory;
            this.SwitchSubTab();
        }

        /// <summary>
        /// Fills the popup from SearchResultDao._SortOrderPair, storing each pair as the item data
        /// that OnPopupListSelected reads back. The first pair becomes the default, so the list
        /// needs at least one entry.
        /// </summary>
        void SetPopupList()
        {
            this._popUpList.keepValue = true;
            this._popUpList.Clear();

            foreach (SearchResultDao.SortOrderPair pair in SearchResultDao._SortOrderPair)
            {
                this._popUpList.AddItem(pair.title, pair);
            }

            this._sortOrder = SearchResultDao._SortOrderPair[0];
            this._popUpList.value = this._sortOrder.title;
        }

        /// <summary>
        /// Coroutine that replaces the applied tags with the known tags whose id equals tagId, then
        /// searches in the title category; if title is already selected it first waits one frame.
        /// </summary>
        public IEnumerator SearchTitleTagId(int tagId)
        {
            if (this._CurrentCategory == SearchResultDto.Category.title)
            {
                yield return null;
            }

            this._CurrentCategory = SearchResultDto.Category.title;
            // After Start, this switch already submits a search with the tags held at this moment;
            // the stack is then rebuilt below and searched again.
            this.SwitchSubTab();

            foreach (SearchTagDto.Tag tag in this._tagStack)
            {
                string name = tag.name;
                // Lets the UI deselect each held tag before the stack is cleared.
                UIController.Singleton().resetSearchTag(name);
            }
            this._tagStack.Clear();

            foreach (SearchTagDto.Tag tag in SearchTagDao._Dto.m_Response._tags)
            {
                if (tagId == tag.m_search_tag_id)
                {
                    this._tagStack.Add(tag);
                }
            }

            this.SubmitSearch();
            yield return null;
        }

        /// <summary>
        /// Each tab handler returns early when its tab is already selected, so pressing that tab
        /// again sends no search.
        /// </summary>
        public void OnTitleTabSelected()
        {
            if (this._CurrentCategory == SearchResultDto.Category.title)
            {
                return;
            }

            this._CurrentCategory = SearchResultDto.Category.title;
            this.SwitchSubTab();
        }
        public void OnStoryTabSelected()
        {
            if (this._CurrentCategory == SearchResultDto.Category.gstory)
            {
                return;
            }

            this._CurrentCategory = SearchResultDto.Category.gstory;
            this.SwitchSubTab();
        }
        public void OnCharaTabSelected()
        {
            if (this._CurrentCategory == SearchResultDto.Category.chara)
            {
                return;
            }

            this._CurrentCategory = SearchResultDto.Category.chara;
            this.SwitchSubTab();
        }

        /// <summary>
        /// Searches first, except on the very first call, then updates all three tabs and notifies
        /// listeners.
        /// </summary>
        void SwitchSubTab()
        {
            if (this._initedSubTab)
            {
                this.SubmitSearch();
            }

            this._initedSubTab = true;

            this._tab_title.Switch(this._CurrentCategory);
            this._tab_story.Switch(this._CurrentCategory);
            this._tab_chara.Switch(this._CurrentCategory);

            if (this.OnSubTabSwitched != null)
            {
                this.OnSubTabSwitched.Invoke(this._CurrentCategory);
            }
        }

        public void Button_Search()
        {
            if (this._Busy)
            {
                return;
            }

            this.SubmitSearch();
        }

        /// <summary>
        /// Reads the selected label and its SortOrderPair data; an item without a pair is ignored.
        /// The label is copied into the child UILabel and the pair is stored, but a search is sent
        /// only from the third call on, so calls one and two only record the choice.
        /// </summary>
        public void OnPopupListSelected()
        {
            this._popupListCallCount++;

            string label = this._popUpList.value;
            object data = this._popUpList.data;

            SearchResultDao.SortOrderPair pair = data as SearchResultDao.SortOrderPair;
            if (pair == null)
            {
                return;
            }

            this._popUpList.gameObject.GetComponentInChildren<UILabel>().text = label;

            this._sortOrder = pair;
            if (this._popupListCallCount > 2)
            {
                this.SubmitSearch();
            }
        }

        /// <summary>
        /// Clearing the text searches with the tags alone, unless the change came from code. Text
        /// longer than _FREE_WORD_MAX_LENGTH is cut back; for example, 35 characters has 5 removed
        /// from index 30, leaving 30.
        /// </summary>
        public void OnInputValueChanged()
        {
            string inputString = _InputField.value;
            if (string.IsNullOrEmpty(inputString))
            {
                if (!this._autoInput)
                {
                    this.SubmitSearch();
                }

            }
            else
            {
                if (inputString.Length > _FREE_WORD_MAX_LENGTH)
                {
                    string str_resize = inputString.Remove(_FREE_WORD_MAX_LENGTH, inputString.Length - _FREE_WORD_MAX_LENGTH);
                    this._InputField.value = str_resize;
                }
            }
        }

        public void OnInputSubmitt()
        {
        }

        /// <summary>
        /// Selecting a tag already held does nothing. Otherwise the stack is updated and a search
        /// is sent, including when a tag that is not held is deselected.
        /// </summary>
        void TagButtonItem_OnTagSelected(SearchTagDto.Tag tag, bool selected)
        {
            if (selected)
            {
                if (this._tagStack.Contains(tag))
                {
                    return;
                }
                this._tagStack.Add(tag);
            }
            else
            {
                if (this._tagStack.Contains(tag))
                {
                    this._tagStack.Remove(tag);
                }
            }

            this.SubmitSearch();
        }

        /// <summary>
        /// 検索抑止力の一時停止をセットする
        /// </summary>
        /// <returns>The counter.</returns>
        IEnumerator TimeCounter()
        {
            this._Busy = true;
            this._timer = 0f;
            // Adds up elapsed frame time, so the wait follows real frame durations rather than a
            // frame count.
            while (this._timer < _waitTime)
            {
                this._timer += Time.deltaTime;
                yield return null;
            }
            this._Busy = false;
        }

        //!< 再検索の検索動機停止時間をカウントするコルーチンをとめる    
        void EndTimeCounter()
        {
            // Stops the counter only if a handle is held; _Busy is cleared either way, so presses
            // are accepted again.
            if (this._timerTask != null)
            {
                StopCoroutine(this._timerTask);
            }
            this._Busy = false;
        }

        void SubmitSearch()
        {
            string searchWords = this.InputMergeToTags();

            SearchTopSceneController.Singleton().Search(
                searchWords, this._sortOrder, this._CurrentCategory);
        }

        public const int _FREE_WORD_MAX_LENGTH = 30;

        /// <summary>
        /// Puts a space before each tag, so tags "a" and "b" give " a b".
        /// </summary>
        string TagsToString()
        {
            string res = string.Empty;
            foreach (SearchTagDto.Tag t in this._tagStack)
            {
                res = res + " " + t.name;
            }
            return res;
        }
        string InputMergeToTags()
        {
            string res = this.TagsToString();

            // Input equal to the placeholder text counts as no input; otherwise the text follows
            // the tags after a space, as in " a b cat".
            if (_InputField.value == "Search by Title/Story/Character")
            {
                return res;
            }
            return res + " " + _InputField.value;
        }

        void OnSubTabSwitchedSearchForm(SearchResultDto.Category category)
        {
            ResetPosition();
        }

        /// <summary>
        /// Scrolls the result view back to its start and sets the scroll bar to 0.
        /// </summary>
        void ResetPosition()
        {
            this._ScrollView.ResetPosition();
            this._ScrollBar.value = 0f;
        }

        /// <summary>
        /// True only while SearchFormUI_OnSearchComplete writes the input field.
        /// </summary>
        bool _autoInput = false;
        public UIScrollView _ScrollView;
        [SerializeField]
        private UIScrollBar _ScrollBar;
    }
}
