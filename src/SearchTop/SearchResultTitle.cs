/*
 * Shows one title search result with its intro image, name, caption and rating. Tapping it stores
 * the title id in session data and loads the title scene.
 */
using UnityEngine;

namespace SearchTop {
    public class SearchResultTitle : SearchResultItem {
        internal MTitleDto _Dto;
        internal SearchResultDto.Title _Data;
        public override void Init<T>(T data) {
            OnStart();
            // Shows the title label group, so the label properties route into it; the subtitle is
            // left unset.
            IsTitle();
            var item = data as SearchResultDto.Title;
            if (item == null) return;
            _Data =  item;
            _Dto = item.Dto;
            SetDisplay();
            _Container.SetRatingValue(item.rating_avg);
            _Container.SetRatingNum(item.total_rating_count);
        }

        protected override void SetDisplay() {
            if (_Dto == null) return;
            _label_name.text = _Dto.Name;
            var lazyload = _icon.gameObject.AddComponent<LazyLoadTexture>();
            lazyload.SetUrl(_Dto.IntroImgUrl, texture =>
            {
                _icon.mainTexture = texture;
                _Container._textureLoadIndicator.SetActive(false);
            });
            _label_caption.text = _Dto.Caption;
        }

        public override void OnTap() {

            // Does not call base.OnTap. The id is stored in session data before the scene-load
            // coroutine starts.
            SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, _Data.m_title_id);
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));  
        }
    }
}
