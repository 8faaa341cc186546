/*
 * Holds inspector-set references for one search result row: the icon, rating bar and count, load
 * indicator, and two label groups, of which the row shows one. Helpers format the rating and
 * subtitle text.
 */
using UnityEngine;

namespace SearchTop {
    public class SearchResultItemContainer : MonoBehaviour {

        [System.Serializable]
        public struct Labels {
            public GameObject Root;
            public UILabel Title;
            public UILabel SubTitle;
            public UILabel Caption;
            /// <summary>
            /// アクティブにする
            /// </summary>
            public void Activate() {
                Root.SetActive(true);
            }
            /// <summary>
            /// 非アクティブにする
            /// </summary>
            public void DiActivate() {
                Root.SetActive(false);
            }
        }

        public UITexture _iconTexture;
        public UIProgressBar _RatingSlider;
        public UILabel _Label_RatingNum;

        public GameObject _textureLoadIndicator;
        public Labels _text_StoryOrChara;
        public Labels _text_Title;

        /// <summary>
        /// レート数を設定する
        /// </summary>
        /// <param name="rating"></param>
        public void SetRatingNum(int rating) {
            // A rating count of 7 shows as "(7)".
            _Label_RatingNum.text = "(" + rating + ")";
        }
        /// <summary>
        /// サブタイトルを設定する
        /// </summary>
        /// <param name="subTitle"></param>
        public void SetSubtitle(string subTitle) {
            // Always writes into the story/character group, so a row using the title group shows
            // no change.
            _text_StoryOrChara.SubTitle.text = "- " + subTitle + " -";
        }
        /// <summary>
        /// レイティング設定 割る5
        /// </summary>
        /// <param name="rating"></param>
        public void SetRatingValue(float rating) {
            // Maps a 0–5 rating onto the 0–1 bar, so 3.5 gives 0.7.
            _RatingSlider.value = rating / 5f;
        }
        
    }
}
