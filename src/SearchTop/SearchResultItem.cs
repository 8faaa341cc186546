/*
 * Base for search result rows. Subclasses call OnStart to bind the row's SearchResultItemContainer
 * and route taps to OnTap. They then pick a label group with IsTitle or IsNotTilte and fill it in
 * SetDisplay.
 */
using UnityEngine;

namespace SearchTop {
    public class SearchResultItem : MonoBehaviour {

        protected SearchResultItemContainer _Container;

        protected UITexture _icon {
            get { return _Container._iconTexture; }
        }
        /// <summary>
        /// The group is chosen on each access from the title group's own active flag. Labels read
        /// before IsTitle or IsNotTilte can therefore land in the other group.
        /// </summary>
        protected UILabel _label_name {
            get {
                return _Container._text_Title.Root.activeSelf ? 
                    _Container._text_Title.Title : _Container._text_StoryOrChara.Title;
            }
        }

        protected UILabel _label_caption {
            get { return _Container._text_Title.Root.activeSelf ? 
                    _Container._text_Title.Caption : _Container._text_StoryOrChara.Caption; 
            }
        }
        protected UILabel _label_subTitle {
            get { return _Container._text_Title.Root.activeSelf ? 
                    _Container._text_Title.SubTitle : _Container._text_StoryOrChara.SubTitle; 
            }
        }

        protected void IsTitle() {
            _Container._text_Title.Activate();
            _Container._text_StoryOrChara.DiActivate();
        }
        protected void IsNotTilte() {
            _Container._text_Title.DiActivate();
            _Container._text_StoryOrChara.Activate();
        }

        protected void OnStart() {
            _Container = GetComponentInChildren<SearchResultItemContainer>();
            // The delegate calls the virtual OnTap, so a subclass override runs from the icon's
            // event trigger. It also runs from the Background child's button when that button
            // exists.
            var evTrigger = new EventDelegate(() => OnTap());
            evTrigger.target = this;
            _Container._iconTexture.GetComponent<UIEventTrigger>().onClick.Add(evTrigger);
            Transform bg = transform.Find("Background");
            UIButton btn = bg.GetComponent<UIButton>();
            if (btn != null) btn.onClick.Add(evTrigger);
        }
        public virtual void Init<T>(T data) { }
        protected virtual void SetDisplay(){}
        public virtual void OnTap() { }
    }
}
