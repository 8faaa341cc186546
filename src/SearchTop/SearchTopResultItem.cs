/*
 * Base class for a search result row. A subclass's Init calls OnStart to find the row's
 * SearchResultItemContainer and route taps to OnTap, then calls IsTitle or IsNotTilte to choose
 * which of two label sets is shown. The label properties read whichever set is active, so that
 * choice must come before any label is written. OnStart must come first because every accessor
 * reads _Container.
 */
using UnityEngine;

namespace SearchTop
{
    public class SearchTopResultItem : MonoBehaviour
    {
        protected SearchResultDto.Category _category;

        protected SearchResultItemContainer _Container;

        protected UITexture _icon
        {
            get
            {
                return _Container._iconTexture;
            }
        }

        protected UILabel _label_name
        {
            get
            {
                // Reads the title set while its root is active, and the story or character set
                // otherwise; the caption and subtitle accessors below use the same test.
                return _Container._text_Title.Root.activeSelf ? _Container._text_Title.Title : _Container._text_StoryOrChara.Title;
            }
        }

        protected UILabel _label_caption
        {
            get
            {
                return _Container._text_Title.Root.activeSelf ? _Container._text_Title.Caption : _Container._text_StoryOrChara.Caption;
            }
        }

        protected UILabel _label_subTitle
        {
            get
            {
                return _Container._text_Title.Root.activeSelf ? _Container._text_Title.SubTitle : _Container._text_StoryOrChara.SubTitle;
            }
        }

        protected UIProgressBar _Rating
        {
            get
            {
                return _Container._RatingSlider;
            }
        }

        protected void IsTitle()
        {
            _Container._text_Title.Activate();
            _Container._text_StoryOrChara.DiActivate();
        }

        protected void IsNotTilte()
        {
            _Container._text_Title.DiActivate();
            _Container._text_StoryOrChara.Activate();
        }

        protected void OnStart()
        {
            _Container = GetComponentInChildren<SearchResultItemContainer>();

            EventDelegate ontap = new EventDelegate(() =>
            {
                OnTap();
            });
            ontap.target = this;

            _Container._iconTexture.GetComponent<UIEventTrigger>().onClick.Add(ontap);

            // Title検索時、背景をタップしても反応しなかった問題
            // UIButtonが無くて反応しなかっただけなので、UIButtonを付けて反応するようにすることで対応。
            Transform bgTransform = this.transform.Find("Background");
            // Background gets the same tap delegate only when it has a UIButton; the icon's
            // UIEventTrigger is wired in every case.
            UIButton background = bgTransform.GetComponent<UIButton>();
            if (background != null)
            {
                background.onClick.Add(ontap);
            }
        }

        public virtual void Init<T>(T data)
        {
        }

        protected virtual void SetTexture()
        {
        }

        public virtual void OnTap()
        {
            // The story and character rows call this before showing their popup, so ClosePopup
            // runs first.
            CommonPopupManager.ClosePopup();
        }
    }
}
