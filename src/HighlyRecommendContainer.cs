/*
 * Builds a home-screen banner with a featured story panel, filled from
 * NewTabDao.HighlyRecommendInfo, and a StoryList of the latest released stories below it.
 * SetHomeBanner calls CreateBanner before CreateBannerNewStoryList, and that order matters because
 * CreateBanner moves storyListPosition when it removes the featured panel. The panel's images
 * arrive later through LazyLoadTexture callbacks. A tap on the banner or its button calls
 * ShowPopupStoryDetail, which opens the story detail popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HighlyRecommendContainer : IHomeBanner {
	MHomeLayoutDto dto;
	/// <summary>
	/// Local position of the StoryList instance under this banner. CreateBanner changes it to (0,
	/// 200, 0) when there is no featured panel.
	/// </summary>
	private Vector3 storyListPosition = new Vector3(0, -140, 0);
	private void Awake() {
	}
	void Start() {
	}
	void Update() {
	}
	/// <summary>
	/// Of the parameters, only homeLayoutDto is read. It is kept in dto and passed to the
	/// StoryList.
	/// </summary>
	public void SetHomeBanner(int layoutId, int layoutType, string displayLabel, string name, int popupId, string IconImageUrl, MHomeLayoutDto homeLayoutDto) {

        dto = homeLayoutDto;
		this.CreateBanner();
		// With a null or empty list, no StoryList is created.
		if(NewTabDao.LatestReleaseStoryList != null && NewTabDao.LatestReleaseStoryList.Count > 0)
			this.CreateBannerNewStoryList(NewTabDao.LatestReleaseStoryList);
	}
	private void CreateBanner() {
		HighlyRecommendInfoDto dto = NewTabDao.HighlyRecommendInfo;

		// A missing info object or a GstoryId of 0 means there is no featured story. The panel is
		// destroyed and the list moves up by 340 units, from y -140 to y 200, to take its place.
		if( dto == null || dto.GstoryId == 0){

			Destroy(this.gameObject.transform.Find("HighlyPanel").gameObject);
			this.storyListPosition = new Vector3(0, 200, 0);
			return;
		}


		MGstoryDto gstoryDto = MasterDao.MGstoryDao.GetDto(dto.GstoryId);
		if (gstoryDto != null)
		{
			string charaUrl = string.Empty;
			// A chara image file name on the recommend info takes priority. Otherwise the
			// character master image is used. If neither exists, charaUrl stays empty.
			if (!string.IsNullOrEmpty(dto.CharaImageFileName))
			{
				charaUrl = dto.CharaImageUrl;
			}
			else
			{
				MCharaDto charaDto = MasterDao.MCharaDao.GetDto(gstoryDto.CharaId);
				if (charaDto != null)
					charaUrl = charaDto.ImgUrl;
			}
			this.gameObject.AddComponent<LazyLoadTexture>().SetUrl(charaUrl, (Texture2D texture) =>
			{

				// Landscape or square images get width 300 and portrait images get width 250, with
				// the height keeping the aspect ratio. For example, 400x800 gives aspect 0.5,
				// width 250 and height 500; 600x400 gives aspect 1.5, width 300 and height 200.
				float aspect = (float)texture.width / (float)texture.height;
				int w = 250;
				if(aspect >= 1.0f)
				{
					w = 300;
				}

				this.gameObject.transform.Find("HighlyPanel/Chara").GetComponent<UITexture>().width = w;
				this.gameObject.transform.Find("HighlyPanel/Chara").GetComponent<UITexture>().height = Convert.ToInt32(w / aspect);

				this.gameObject.transform.Find("HighlyPanel/LoadingChara").gameObject.SetActive(false);
				this.gameObject.transform.Find("HighlyPanel/Chara").GetComponent<UITexture>().mainTexture = texture;
				this.gameObject.transform.Find("HighlyPanel/Chara").GetComponent<TweenAlpha>().enabled = true;
			});

			// Each image gets its own LazyLoadTexture component. Its callback hides the loading
			// placeholder and starts the fade-in.
			this.gameObject.AddComponent<LazyLoadTexture>().SetUrl(gstoryDto.ImgUrl, (Texture2D texture) =>
			{
				this.gameObject.transform.Find("HighlyPanel/LoadingStory").gameObject.SetActive(false);
				this.gameObject.transform.Find("HighlyPanel/Texture").GetComponent<UITexture>().mainTexture = texture;
				this.gameObject.transform.Find("HighlyPanel/Texture").GetComponent<TweenAlpha>().enabled = true;
			});

			this.gameObject.transform.Find("HighlyPanel/NewBand").gameObject.SetActive(gstoryDto.NewStoryFlag);
			this.gameObject.AddComponent<LazyLoadTexture>().SetUrl(MasterDao.MTitleDao.GetDto(gstoryDto.TitleId).ImgUrl, (Texture2D texture) =>
			{
				this.gameObject.transform.Find("HighlyPanel/TitleLogo").GetComponent<UITexture>().mainTexture = texture;
			});

			UILabel storyLabel = this.gameObject.transform.Find("HighlyPanel/Story").GetComponent<UILabel>();
			storyLabel.text = gstoryDto.Name;
			UILabel labelComment = this.gameObject.transform.Find("HighlyPanel/Comment").GetComponent<UILabel>();
			labelComment.text = dto.Comment;

			// The delegate binds ShowPopupStoryDetail by name, and parameters[0] supplies its
			// gstoryId. The same delegate goes on both the root object and Button, so tapping
			// either one opens the popup.
			EventDelegate ed = new EventDelegate(this, "ShowPopupStoryDetail");
			ed.parameters[0].value = dto.GstoryId;
			UIEventTrigger t = this.gameObject.GetComponent<UIEventTrigger>();
			t.onClick.Add(ed);
			UIEventTrigger t2 = this.gameObject.transform.Find("HighlyPanel/Button").GetComponent<UIEventTrigger>();
			t2.onClick.Add(ed);
			// Banner data with hlid 2, tid 0 and the featured story id. It is attached through
			// HomeLayoutBannerItem to both tappable objects.
			IDictionary<string, object> _dictionary2 = new Dictionary<string, object>();
			_dictionary2.Add("hlid", 2);
			_dictionary2.Add("tid", 0);
			_dictionary2.Add("gsid", dto.GstoryId);

			MHomeLayoutBannerDto _homeLayoutDto = new MHomeLayoutBannerDto(_dictionary2);
			this.gameObject.AddComponent<HomeLayoutBannerItem>().Init<MHomeLayoutBannerDto>(_homeLayoutDto,this, HomeSceneController.E_HomeLayoutType.storyLayoutType);
			this.gameObject.transform.Find("HighlyPanel/Button").gameObject.AddComponent<HomeLayoutBannerItem>().Init<MHomeLayoutBannerDto>(_homeLayoutDto,this ,HomeSceneController.E_HomeLayoutType.storyLayoutType);
		}
	}

	private void CreateBannerNewStoryList(List<StoryInfoDto> gstoryList) {
		// Only the ids are passed on, in the same order as the source list.
		List<int> gstoryIdList = new List<int>(gstoryList.Count);
		foreach (StoryInfoDto dto in gstoryList) {
			gstoryIdList.Add(dto.GstoryId);
		}

		IList<MHomeLayoutBannerDto> homeLayoutBannerList = NewTabDao.MHomeScenarioChoiceBannerDao.GetDtoList();

		GameObject storyListPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/Scene/Home/Layout/StoryList"));
		storyListPrefab.name = "StoryList";
		// The position is set after parenting, so it is relative to this banner.
		storyListPrefab.transform.parent = this.gameObject.transform;
		storyListPrefab.transform.localPosition = this.storyListPosition;
		storyListPrefab.transform.localScale = new Vector3(1, 1, 1);
		storyListPrefab.GetComponent<StoryListContainer>().SetHomeBannerNewStory(gstoryIdList, homeLayoutBannerList);
        storyListPrefab.GetComponent<StoryListContainer>().SetLayoutData(this.dto);
        return;
	}
	public void ShowPopupStoryDetail(int gstoryId)
    {
        // Reads the HomeLayoutBannerItem from whichever object raised the current click.
        HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
		popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gstoryId);
	}

	/// <summary>
	/// These interface members do nothing for this banner.
	/// </summary>
	public void ShowPopupSeeMore(int layoutType, int layoutId, IList<MHomeLayoutBannerDto> homeLayoutBannerList, int popupId){}
	public void OnPressBanner(GameObject dragScrollObj) { }
	public void OnReleaseBanner(GameObject dragScrollObj) { }
}
