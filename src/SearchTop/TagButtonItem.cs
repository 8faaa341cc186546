/*
 * A toggle button for one search tag, sized from its name. Init, or titleTagLabelSet, which skips
 * the search subscription, records the current colors as the unselected look, stores the tag and
 * returns the button width for the caller's layout. A tap switches between the selected colors and
 * those defaults and reports the tag and its new state through the static OnTagSelected. After a
 * search completes, a button subscribed through Init turns selected when its name is among the
 * sent tags.
 */
using UnityEngine;

namespace SearchTop
{
    public class TagButtonItem : MonoBehaviour
    {
        public delegate void TagButtonHandler(SearchTagDto.Tag tag, bool selected);

        /// <summary>
        /// Static, so one handler hears taps from every tag button.
        /// </summary>
        public static event TagButtonHandler OnTagSelected;

        private SearchTagDto.Tag _tagData;

        [SerializeField]
        private BoxCollider _buttonCollider;

        [SerializeField]
        private UISprite _sprite;

        [SerializeField]
        private UISprite _spriteFrame;

        [SerializeField]
        private UILabel _label;

        private static readonly Color _selectedSpriteColor = new Color(0f, 0f, 0f, 1f);
        private static readonly Color _selectedSpriteFrameColor = new Color(1f, 1f, 1f, 1f);
        private static readonly Color _selectedLabelColor = new Color(1f, 1f, 1f, 1f);

        /// <summary>
        /// Captured from the widgets' colors when Init runs, so Init must run while the button
        /// still shows its unselected look.
        /// </summary>
        private Color _defaultSpriteColor;
        private Color _defaultSpriteFrameColor;
        private Color _defaultLabelColor;

        private bool _selected = false;

		/// <summary>
		/// Width per character of the tag name; a 6-character name gives a button 66 wide.
		/// </summary>
		private float _perFontWidth = 11;
		private float _Height = 50;

        public float Init(SearchTagDto.Tag tagData)
        {
            _defaultSpriteColor = _sprite.color;
            _defaultSpriteFrameColor = _spriteFrame.color;
            _defaultLabelColor = _label.color;

            _tagData = tagData;

            SearchTopSceneController.Singleton().OnSearchComplete += TagButtonItem_OnSearchComplete;

            return SetLabel();
        }

        public float titleTagLabelSet(SearchTagDto.Tag tagData)
        {
            _defaultSpriteColor = _sprite.color;
            _defaultSpriteFrameColor = _spriteFrame.color;
            _defaultLabelColor = _label.color;

            _tagData = tagData;

            return SetLabel();
        }

        /// <summary>
        /// Only ever selects: a tag missing from the sent list keeps whatever state it had.
        /// </summary>
        private void TagButtonItem_OnSearchComplete()
        {
            var send = SearchResultDao._Dto.m_Send;

            foreach (string tag in send.tags)
            {
                if (tag == _tagData.name)
                {
                    Selected();
                    break;
                }
            }
        }

        /// <summary>
        /// Sizes the sprite, frame, label and collider to the name length × 11. For example,
        /// "Drama" (5 characters) gives 55, and the collider is 55 by 50 centred at x 27.5, so it
        /// spans 0 to 55 from the button's origin.
        /// </summary>
        private float SetLabel()
        {
            float length = _tagData.name.Length * _perFontWidth;
            _sprite.width = (int)length;
            _spriteFrame.width = (int)length;
            _label.width = (int)length;
            _label.text = _tagData.name;

            _buttonCollider.size = new Vector3(length, _Height, 0);
            _buttonCollider.center = new Vector3(length / 2, 0, 0);

            _label.transform.localPosition = new Vector3(0, -1, 0);

            return length;
        }

        public void Button_Tap()
        {
            // Taps are ignored while the search form is busy, so neither the state nor the event
            // changes.
            if (SearchFormUI.Singleton()._Busy)
            {
                return;
            }

            if (_selected)
            {
                UnSelected();
            }
            else
            {
                Selected();
            }

            if (OnTagSelected != null)
            {
                // Reports the state after the toggle, so selected is true when this tap has just
                // selected the tag.
                OnTagSelected(_tagData, _selected);
            }
        }

        private void Selected()
        {
            _selected = true;
            _sprite.GetComponent<UIWidget>().color = _selectedSpriteColor;
            // The UIButton's defaultColor is set as well as the widget color, so the button's own
            // color changes return to the selected color.
            _sprite.GetComponent<UIButton>().defaultColor = _selectedSpriteColor;
            _spriteFrame.GetComponent<UIWidget>().color = _selectedSpriteFrameColor;
            _label.color = _selectedLabelColor;
        }

        private void UnSelected()
        {
            _selected = false;
            _sprite.GetComponent<UIWidget>().color = _defaultSpriteColor;
            _sprite.GetComponent<UIButton>().defaultColor = _defaultSpriteColor;
            _spriteFrame.GetComponent<UIWidget>().color = _defaultSpriteFrameColor;
            _label.color = _defaultLabelColor;
        }
    }
}
