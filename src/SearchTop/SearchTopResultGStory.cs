/*
 * Shows one story search result in a list row. Init casts the data to SearchResultDto.Gstory and
 * keeps it and its master record. SetTexture then fills the name and image, with the story's title
 * name as the subtitle. A tap closes any open popup through the base class and then opens the
 * story detail popup for the story.
 */
using UnityEngine;

namespace SearchTop
{
    public class SearchTopResultGStory : SearchTopResultItem
    {
        internal MGstoryDto _Dto;

        internal SearchResultDto.Gstory _Gstory;

        public override void Init<T>(T data)
        {
            OnStart();
            IsNotTilte();

            var dto = data as SearchResultDto.Gstory;

            if (dto == null)
            {
                return;
            }

            _Gstory = dto;
            _Dto = dto.Dto;

            SetTexture();

            _Container.SetRatingValue(dto.rating_avg);
            _Container.SetRatingNum(dto.total_rating_count);
        }

        protected override void SetTexture()
        {
            if (_Dto != null)
            {
                _label_name.text = _Dto.Name;

                _icon.gameObject.AddComponent<LazyLoadTexture>().SetUrl(_Dto.ImgUrl, (Texture2D texture) =>
                {
                    _icon.mainTexture = texture;
                    _Container._textureLoadIndicator.SetActive(false);
                });

                // The caption comes from the search result, not from the master record that
                // supplies the name and image above.
                _label_caption.text = _Gstory.caption;

                var title = MasterDao.MTitleDao.GetDto(_Dto.TitleId);

                _label_subTitle.text = string.Empty;

                if (title != null)
                {
                    _Container.SetSubtitle(title.Name);
                }
            }
        }

        public override void OnTap()
        {
            base.OnTap();
            var popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
            popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(_Dto.GstoryId);
        }
    }
}
