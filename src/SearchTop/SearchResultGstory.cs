/*
 * Shows one story search result: its image, name, a caption from the search data, the parent title
 * as subtitle, and a rating. Tapping the row opens the story detail popup.
 */
using UnityEngine;

namespace SearchTop {
    public class SearchResultGstory : SearchResultItem {

        internal MGstoryDto _Dto;
        internal SearchResultDto.Gstory _Data;

        /// <summary>
        /// OnStart binds the container and tap handlers, and IsNotTilte selects the story/character
        /// label group. Data of another type leaves the row unfilled.
        /// </summary>
        public override void Init<T>(T data) {
            OnStart();
            IsNotTilte();
            var item = data as SearchResultDto.Gstory;
            if (item == null) return;
            _Data = item;
            _Dto = item.Dto;
            SetDisplay();
            _Container.SetRatingValue(item.rating_avg);
            _Container.SetRatingNum(item.total_rating_count);
        }

        protected override void SetDisplay() {
            if (_Dto == null) return;
            var lazyload = _icon.gameObject.AddComponent<LazyLoadTexture>();
            lazyload.SetUrl(_Dto.ImgUrl, texture =>
            {
                _icon.mainTexture = texture;
                _Container._textureLoadIndicator.SetActive(false);
            });
            _label_name.text = _Dto.Name;
            // The caption comes from the search result, while the name and image come from master
            // data.
            _label_caption.text = _Data.caption;
            _label_subTitle.text = string.Empty;
            MTitleDto titleDto = MasterDao.MTitleDao.GetDto(_Dto.TitleId);
            if (titleDto != null) _Container.SetSubtitle(titleDto.Name);
        }

        public override void OnTap() {
            base.OnTap();
            //ストーリー詳細
            GameObject w_gameObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
            w_gameObject.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(_Dto.GstoryId);
        }
    }
}
