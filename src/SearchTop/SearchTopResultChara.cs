/*
 * Shows one character search result in a list row. Init casts the generic data to
 * SearchResultDto.Chara, keeps it and its master record, fills the row through SetTexture, then
 * sets the rating. The picture and subtitle come from the character's story (m_gstory_id) and that
 * story's title, not from the character record. A tap closes any open popup through the base class
 * and opens the story detail popup for that same story.
 */
using UnityEngine;

namespace SearchTop
{
    public class SearchTopResultChara : SearchTopResultItem
    {
        internal MCharaDto _Dto;

        internal SearchResultDto.Chara _Chara;

        public override void Init<T>(T data)
        {
            OnStart();
            IsNotTilte();

            // Any other data type gives null here, so the row keeps only the tap wiring done in
            // OnStart.
            var dto = data as SearchResultDto.Chara;

            if (dto == null)
            {
                return;
            }

            _Chara = dto;
            _Dto = dto.Dto;

            SetTexture();

            _Container.SetRatingValue(dto.rating_avg);
            _Container.SetRatingNum(dto.total_rating_count);
        }

        protected override void SetTexture()
        {
            if (_Dto != null)
            {
                _label_caption.text = string.Empty;
                _label_subTitle.text = string.Empty;

                var gStory = MasterDao.MGstoryDao.GetDto(_Chara.m_gstory_id);

                _label_name.text = _Dto.Name;

                // The callback puts the story image into the icon and hides the row's loading
                // indicator.
                _icon.gameObject.AddComponent<LazyLoadTexture>().SetUrl(gStory.ImgUrl, (Texture2D texture) =>
                {
                    _icon.mainTexture = texture;
                    _Container._textureLoadIndicator.SetActive(false);
                });

                _label_caption.text = string.Empty;
                _label_subTitle.text = string.Empty;

                var title = MasterDao.MTitleDao.GetDto(gStory.TitleId);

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
            popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(_Chara.m_gstory_id);
        }
    }
}
