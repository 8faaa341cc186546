/*
 * Shows one character search result: its name, the image and title of the story it belongs to, and
 * its rating. Tapping the row opens that story's detail popup.
 */
using UnityEngine;

namespace SearchTop {
    /// <summary>
    /// キャラ結果
    /// </summary>
    public class SearchResultChara : SearchResultItem {

        internal MCharaDto _Dto;
        internal SearchResultDto.Chara _Chara;

        /// <summary>
        /// OnStart must run first because it binds _Container, and IsNotTilte routes the label
        /// properties to the story/character group. Data that is not a SearchResultDto.Chara leaves
        /// the row unfilled.
        /// </summary>
        public override void Init<T>(T data){
            OnStart();
            IsNotTilte();
            var item = data as SearchResultDto.Chara;
            if (item == null) return;
            _Chara = item;
            _Dto = item.Dto;
            SetDisplay();

            // An average of 4 gives a slider value of 0.8, and a count of 12 shows as "(12)".
            _Container._RatingSlider.value = item.rating_avg / 5f;
            _Container._Label_RatingNum.text= "(" + (item.total_rating_count + ")");
        }

        protected override void SetDisplay() {
            if (_Dto == null) return;

            _label_name.text = _Dto.Name;
            _label_caption.text = string.Empty;
            _label_subTitle.text = string.Empty;
            // The icon shows the image of the character's story, not of the character. Once the
            // texture arrives, the loading indicator is hidden.
            MGstoryDto storyDto = MasterDao.MGstoryDao.GetDto(_Chara.m_gstory_id);
            var lazyload = _icon.gameObject.AddComponent<LazyLoadTexture>();
            lazyload.SetUrl(storyDto.ImgUrl, texture =>
            {
                _icon.mainTexture = texture;
                _Container._textureLoadIndicator.SetActive(false);
            });
            _label_caption.text = string.Empty;
            _label_subTitle.text = string.Empty;
            MTitleDto titleDto = MasterDao.MTitleDao.GetDto(storyDto.TitleId);
            // The subtitle becomes "- name -" only when the story's title is found.
            if (titleDto != null) _Container.SetSubtitle(titleDto.Name);
        }

        public override void OnTap() {
            base.OnTap();

            //ストーリー詳細
            GameObject w_gameObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
            w_gameObject.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(_Chara.m_gstory_id);
        }
    }
}
