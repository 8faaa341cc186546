/*
 * Lays out the tag buttons from SearchTagDao's response in rows inside _root, wrapping at a width
 * of 430, and counts the rows used. With fewer than three rows, the scroll panel is shrunk to the
 * height the rows take. The scroll view and bar are reset after layout, and UIController then
 * repositions its sub tabs.
 */
using UnityEngine;

namespace SearchTop
{
    public class TagListContainer : MonoBehaviour
    {
        [SerializeField]
        private GameObject _root;

        [SerializeField]
        private GameObject _tagButtonPrefab;

        public UIScrollView _ScrollView;

        [SerializeField]
        private UIScrollBar _ScrollBar;

        private float _iniX = 0;
        private float _Width = 430;
        private float _X;
        private float _Y;

        // 検索ボタンの行数
        internal int _lineCount = 0;

        public const int _LIMIT_LINE_COUNT = 3;

        private readonly float _perX = 10;
        private readonly float _perY = 40;

        /// <summary>
        /// 検索ボタン整列
        /// </summary>
        public void LineUp()
        {
            _Y = 0;
            _X = 0;
            _lineCount = 1;

            var list = SearchTagDao._Dto.m_Response._tags;
            int index = 0;

            foreach (SearchTagDto.Tag tag in list)
            {
                GameObject item = (GameObject)Instantiate(_tagButtonPrefab);
                item.transform.parent = _root.transform;
                item.transform.localScale = Vector3.one;

                TagButtonItem tag_button = item.GetComponent<TagButtonItem>();
                float length = tag_button.Init(tag);

                // Wraps before placing when the button would pass the right edge. For example, _X
                // 400 with a button 44 wide gives 444 > 430, so the button goes to x 0, one row
                // (40) lower.
                if (_X + length > _Width)
                {
                    _X = _iniX;
                    _Y -= _perY;
                    _lineCount++;
                }

                item.name = tag.name;
                item.transform.localPosition = new Vector3(_X, _Y, 0);

                // The next slot starts 10 past this button; if that already passes 430, the row
                // ends here.
                _X = _X + length + _perX;

                if (_X > _Width)
                {
                    _X = _iniX;
                    _Y -= _perY;
                    _lineCount++;
                }

                index++;
            }

            ResetPosition();

            // The literal 3 matches _LIMIT_LINE_COUNT.
            if (_lineCount < 3)
            {
                SetScrollViewRect();
            }

            UIController.Singleton().SetSubTabPos();
        }

        private void SetScrollViewRect()
        {
            // The height adds _root's distance from the panel origin to the depth of the rows; for
            // example, _root at y -20 and _Y at -40 give 60.
            float height =  Mathf.Abs(_root.transform.localPosition.y) + Mathf.Abs(_Y);

            UIPanel panel = _ScrollView.GetComponent<UIPanel>();
            panel.SetRect(0, 37, panel.width, height);
            panel.clipOffset = new Vector2(0, 0);

            var preposition = _root.transform.localPosition;
            _root.transform.localPosition = new Vector3(preposition.x, preposition.y, 0);
            ResetPosition();
        }

        private void ResetPosition()
        {
            _ScrollView.ResetPosition();
            _ScrollBar.value = 0;
        }
    }
}
