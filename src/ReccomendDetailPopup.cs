/*
 * Fills a detail panel for a gstory record that is looked up by id. The labels and colours come
 * from the title that the record links to, and the story image is loaded in the background. Show
 * must be called first, because it sets Gstorydto, which NextGstoryInfoSet and OnStoryButton both
 * read. The read button stores the story id and story type in session data and then loads the
 * story scene.
 */
using UnityEngine;

public class ReccomendDetailPopup : MonoBehaviour
{
	[SerializeField]
	private Transform ReccomendDetailPanel;

	private MTitleDto mTitleDto;

	private MGstoryDto Gstorydto;

	public void Show(int gstoryId, string caption)
	{
		Gstorydto = MasterDao.MGstoryDao.GetDto(gstoryId);
		NextGstoryInfoSet(caption);
	}

	public void NextGstoryInfoSet(string caption)
	{
		// Every colour below comes from the title that Gstorydto.TitleId refers to, not from the
		// gstory record itself.
		mTitleDto = MasterDao.MTitleDao.GetDto(Gstorydto.TitleId);
		ReccomendDetailPanel.Find("DetailLabel").GetComponent<UILabel>().text = Message.RecommendTitleMessage;
		ReccomendDetailPanel.Find("TitleLabel").GetComponent<UILabel>().text = Gstorydto.Name;
		ReccomendDetailPanel.Find("MessageLabel").GetComponent<UILabel>().text = caption;
		ReccomendDetailPanel.Find("ReadButton/Label").GetComponent<UILabel>().text = Message.ReadButtonMessage;
		ReccomendDetailPanel.Find("DetailBackground").GetComponent<UISprite>().color = mTitleDto.BgColor1;
		ReccomendDetailPanel.Find("DetailLabel").GetComponent<UILabel>().color = mTitleDto.TextColor1;
		ReccomendDetailPanel.Find("MessageLabel").GetComponent<UILabel>().color = mTitleDto.TextColor1;
		ReccomendDetailPanel.Find("TitleLabel").GetComponent<UILabel>().color = mTitleDto.TextColor1;
		ReccomendDetailPanel.Find("MessageLabel").GetComponent<UILabel>().color = mTitleDto.TextColor1;
		ReccomendDetailPanel.Find("ReadButton/Label").GetComponent<UILabel>().color = mTitleDto.TextColor2;
		ReccomendDetailPanel.Find("ReadButton").GetComponent<UISprite>().color = mTitleDto.BgColor4;
		// The image request runs as a coroutine on this component. When the texture arrives, the
		// loading indicator is hidden and the texture is assigned.
		StartCoroutine(CommonWebRequest.Texture(Gstorydto.ImgUrl, delegate(Texture2D texture)
		{
			ReccomendDetailPanel.Find("StoryImageBase/Loading").gameObject.SetActive(false);
			ReccomendDetailPanel.Find("StoryImageBase/StoryImage").GetComponent<UITexture>().mainTexture = texture;
		}));
	}

	public void OnStoryButton()
	{
		// The user's continue-chapter story type is read for this gstory, and StoryHelper receives
		// it together with the record's StoryType.
		int gstoryContinueChapterStoryType = UserDao.GetGstoryContinueChapterStoryType(Gstorydto.GstoryId);
		// The id and the special-story session values are written before the scene load starts.
		SessionData.Set(SessionDataKey.STORY_GSTORY_ID, Gstorydto.GstoryId);
		StoryHelper.SetSpecialStorySession(Gstorydto.StoryType, gstoryContinueChapterStoryType);
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
	}

	public void OnCloseButton()
	{
		CommonPopupManager.ClosePopup();
	}
}
