/*
 * Shows one title search result in a list row, using the title label set. Init casts the data to
 * SearchResultDto.Title, and SetTexture fills the name, the intro image and the master caption. A
 * tap stores the title id in SessionData and loads TitleScene instead of opening a popup. Unlike
 * the story and character rows, it skips base.OnTap, so no popup is closed.
 */
using UnityEngine;

namespace SearchTop
{
    public class SearchTopResultTitle : SearchTopResultItem
    {
        internal MTitleDto _Dto;

        public override void Init<T>(T data)
        {
            OnStart();
            IsTitle();

#region

            var dto = data as SearchResultDto.Title;

            if (dto == null)
            {
                return;
            }

            _Dto = dto.Dto;

            SetTexture();

            _Container.SetRatingValue(dto.rating_avg);
            _Container.SetRatingNum(dto.total_rating_count);

#endregion
        }

        protected override void SetTexture()
        {
            if (_Dto != null)
            {
                _label_name.text = _Dto.Name;

                _icon.gameObject.AddComponent<LazyLoadTexture>().SetUrl(_Dto.IntroImgUrl, (Texture2D texture) =>
                {
                    _icon.mainTexture = texture;
                    _Container._textureLoadIndicator.SetActive(false);
                });

                _label_caption.text = _Dto.Caption;
            }
        }

        public override void OnTap()
        {
            SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, _Dto.TitleId);
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
        }
    }
}
