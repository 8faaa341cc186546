/*
 * Builds the free-story section of the home layout. SetFreeStoryLayout is a coroutine. It fills
 * the header and description, lazily loads the appeal image, and adds a Story2Base prefab under
 * storyGrid. It then waits for that child to fill itself from the free-story banner list. The
 * button that opens the full list is shown only when there are more than 20 stories. Update
 * repositions the outer table each frame until a second has passed, so late size changes from the
 * loading content are picked up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// フリーストーリー
/// </summary>
public class FreeStoryContainer : IHomeBanner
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
	private Transform storyGrid;
	[SerializeField]
	private GameObject moreStoryObject;

	//「もっと見る」ボタンを出すストーリー本数
	private const int SEE_MORE_STORY_COUNT = 20;

	/// <summary>
	/// Seconds summed by Update; repositioning stops once this passes 1.
	/// </summary>
	float tmpTime = 0f;

	void Update()
	{
		if(tmpTime <= 1){
		  tmpTime += Time.deltaTime;
		  contentsTable.Reposition();
		}
	}

    public IEnumerator SetFreeStoryLayout(MHomeLayoutDto homeLayoutDto, int layoutId, int layoutType, string displayLabel, string categoryLabel, int popupId, string bannerImageUrl)
    {
		var storyList = HomeFreeLayoutDao.MHomeFreeStoryBannerDao.GetDtoList();

		if(string.IsNullOrEmpty(displayLabel))
		{
			// An empty or null label hides the header.
			this.contentsHeader.gameObject.SetActive(false);
		}else
		{
			this.contentsHeader.Find("Label").GetComponent<UILabel>().text = displayLabel;
		}
        // Full-width spaces in the category text become line breaks.
        categoryLabel = categoryLabel.Replace("　","\n");			
		this.discriptionLabel.text = categoryLabel;

        this.appealImage.gameObject.AddComponent<LazyLoadTexture>().SetUrl(bannerImageUrl, (Texture2D texture) => {
            this.appealImage.mainTexture = texture;
        });

		GameObject thumbnailObject = (GameObject)Resources.Load("Prefabs/Scene/Home/Layout/Story2Base");

        var story2Base = NGUITools.AddChild(storyGrid.gameObject,thumbnailObject);
        var storyTable = story2Base.transform.Find("StoryBannerTable").gameObject;
		story2Base.transform.Find("ContentHeader").gameObject.SetActive(false);
		var isCreate = true;
		// Waits for the child container to finish building its banners before handing it the
		// layout data.
		yield return StartCoroutine(story2Base.GetComponent<Story2BaseContainer>().SetHomeBanner(layoutId, layoutType, string.Empty, string.Empty, popupId, string.Empty, storyList));
		story2Base.GetComponent<Story2BaseContainer>().SetLayoutData(homeLayoutDto);

		// The child's story grid template is moved under this object and hidden.
		GameObject layoutBase = story2Base.transform.Find("StoryBannerTable/StoryTable/StoryBaseGrid").gameObject;
		layoutBase.transform.parent = this.transform;
		layoutBase.SetActive(false);


		// Waits a frame so the new children are in place before the story table is repositioned.
		yield return null;
		storyTable.GetComponent<UITable>().Reposition();

		// 「もっとストーリー」ボタンの生成
		if (storyList.Count > SEE_MORE_STORY_COUNT)
		{
			this.moreStoryObject.SetActive(true);
			EventDelegate tapScenarioChoice = new EventDelegate(this, "OnSeeMoreLabel");
			// The values must follow the order of OnSeeMoreLabel's parameters: type, id, list,
			// then the popup id taken from homeLayoutDto.
			tapScenarioChoice.parameters[0].value = layoutType;
			tapScenarioChoice.parameters[1].value = layoutId;
			tapScenarioChoice.parameters[2].value = storyList;
			tapScenarioChoice.parameters[3].value = homeLayoutDto.PopupId;
			UIEventTrigger uiEventTrigger = this.moreStoryObject.GetComponent<UIEventTrigger>();
			uiEventTrigger.onClick.Add(tapScenarioChoice);
		}
		else
		{
			this.moreStoryObject.SetActive(false);
		}
	
		yield return null;
		contentsTable.Reposition();
	}

	//「もっと見る」ボタンタップ時の動作
	public void OnSeeMoreLabel(int layoutType, int layoutId, IList<MHomeLayoutBannerDto> homeLayoutBannerList, int popupId)
	{
		// Opens SeeMorePopup with the full list passed to it and an empty string as the last
		// argument.
		var popup = CommonPopupManager.ShowPopup(Resources.Load <GameObject>("Prefabs/Popup/SeeMorePopup"),null );
		popup.GetComponent<SeeMorePopup>().ShowSeeMorePopup(layoutType, layoutId, homeLayoutBannerList, popupId, string.Empty);
	}
		
    public void OnHelpButton()
    {
        // Does nothing when no help URL is set; otherwise opens that URL in a WebViewPopup.
        if(HomeFreeLayoutDao.FreeStoryHelpUrl.Length <= 0){
            return;
        }
        var popup = CommonPopupManager.ShowPopup(Resources.Load <GameObject>("Prefabs/Popup/WebViewPopup"),null );
        popup.GetComponent<WebViewPopup>().SetUrl(HomeFreeLayoutDao.FreeStoryHelpUrl);
    }
}
