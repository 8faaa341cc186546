/*
 * Builds a home-screen banner for scenario-choice stories. It keeps only the banners whose layout
 * id matches, fills the header, description and lazily loaded appeal image, and passes the
 * filtered list to a StoryList child. When there are more than 20 stories, it wires the see-more
 * trigger to open a popup showing the full list. A help handler opens a web view popup when a help
 * URL is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScenarioChoiceStoryContainer : IHomeBanner
{
	[SerializeField]
	private UITable contentsTable;

	[SerializeField]
	private Transform contentsHeader;

	[SerializeField]
	private UITexture appealImage;

	[SerializeField]
	private UILabel discriptionLabel;

	[SerializeField]
	private UIGrid storyGrid;

	[SerializeField]
	private GameObject moreStoryObject;

	private const int SEE_MORE_STORY_COUNT = 20;

	private const int SEE_MORE_DEFAULT_POSITION = 90;

	private const int SEE_MORE_ADD_POSITION = 100;

	public IEnumerator SetScenarioChoiceStoryLayout(MHomeLayoutDto homeLayoutDto, int layoutId, int layoutType, string displayLabel, string categoryLabel, int popupId, string bannerImage)
	{
		IList<MHomeLayoutBannerDto> storyList = HomeFreeLayoutDao.MHomeScenarioChoiceBannerDao.GetDtoList();
		IList<MHomeLayoutBannerDto> differentStoryList = new List<MHomeLayoutBannerDto>();
		// Keeps only the banners whose HomeLayoutId equals layoutId; an empty result still creates
		// a StoryList child.
		foreach (MHomeLayoutBannerDto storyDto in storyList)
		{
			if (storyDto.HomeLayoutId == layoutId)
			{
				differentStoryList.Add(storyDto);
			}
		}
		// A null or empty label destroys the header object rather than showing a blank title.
		if (string.IsNullOrEmpty(displayLabel))
		{
			Destroy(contentsHeader.gameObject);
		}
		else
		{
			contentsHeader.Find("Label").GetComponent<UILabel>().text = displayLabel;
		}
		// Ideographic spaces become line breaks, so each segment they separate appears on its own
		// line.
		categoryLabel = categoryLabel.Replace("\u3000", "\n");
		discriptionLabel.text = categoryLabel;
		appealImage.gameObject.AddComponent<LazyLoadTexture>().SetUrl(bannerImage, delegate(Texture2D texture)
		{
			appealImage.mainTexture = texture;
		});
		GameObject thumbnailObject = (GameObject)Resources.Load("Prefabs/Scene/Home/Layout/StoryList");
		GameObject storyListObject = NGUITools.AddChild(storyGrid.gameObject, thumbnailObject);
		storyListObject.GetComponent<StoryListContainer>().SetHomeBanner(layoutId, layoutType, string.Empty, string.Empty, popupId, string.Empty, differentStoryList, null);
		storyListObject.GetComponent<StoryListContainer>().SetLayoutData(homeLayoutDto);
		// StoryBase is moved under this container and deactivated, taking it out of the StoryList
		// hierarchy.
		GameObject layoutBase = storyListObject.transform.Find("StoryBannerTable/StoryPanel/StoryBase").gameObject;
		layoutBase.transform.parent = base.transform;
		layoutBase.SetActive(false);
		// For example, 21 matching stories show the trigger, while exactly 20 hide it.
		if (differentStoryList.Count > SEE_MORE_STORY_COUNT)
		{
			moreStoryObject.SetActive(true);
			// NGUI binds OnSeeMoreLabel by name and fills its four parameters in declared order;
			// the popup id comes from homeLayoutDto, not from the popupId argument.
			EventDelegate eventDelegate = new EventDelegate(this, "OnSeeMoreLabel");
			eventDelegate.parameters[0].value = layoutType;
			eventDelegate.parameters[1].value = layoutId;
			eventDelegate.parameters[2].value = differentStoryList;
			eventDelegate.parameters[3].value = homeLayoutDto.PopupId;
			UIEventTrigger component = moreStoryObject.GetComponent<UIEventTrigger>();
			component.onClick.Add(eventDelegate);
		}
		else
		{
			moreStoryObject.SetActive(false);
		}
		// Waits one frame so the children can lay themselves out before the table repositions.
		yield return null;
		contentsTable.Reposition();
	}

	public void OnSeeMoreLabel(int layoutType, int layoutId, IList<MHomeLayoutBannerDto> homeLayoutBannerList, int popupId)
	{
		GameObject original = Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup");
		GameObject gameObject = CommonPopupManager.ShowPopup(original, null);
		gameObject.GetComponent<SeeMorePopup>().ShowSeeMorePopup(layoutType, layoutId, homeLayoutBannerList, popupId, string.Empty);
	}

	public void OnHelpButton()
	{
		// Does nothing when the help URL is empty.
		if (HomeFreeLayoutDao.ScenarioChoiceHelpUrl.Length > 0)
		{
			GameObject original = Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup");
			GameObject gameObject = CommonPopupManager.ShowPopup(original, null);
			gameObject.GetComponent<WebViewPopup>().SetUrl(HomeFreeLayoutDao.ScenarioChoiceHelpUrl);
		}
	}
}
