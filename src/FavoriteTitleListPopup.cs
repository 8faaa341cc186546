/*
 * Builds a scrollable list of favorited titles as soon as the popup wakes. Each favorite entry
 * whose value converts to 1 becomes a clone of a hidden template button under the grid, wired to
 * open that title's scene, and two lazy loads fill in its images. The scroll panel stays hidden
 * until every entry is added and the grid is repositioned. The other buttons close the popup or
 * jump to the bookshelf scene's new-story tab.
 */
using UnityEngine;
using System.Collections.Generic;

public class FavoriteTitleListPopup : MonoBehaviour
{
	[SerializeField] Transform scrollPanel;
	Dictionary<int , int> titleIdList;
	MTitleDto mTitle;
	GameObject panelBase;
	Transform grid;
	
	public void Awake()
	{
		scrollPanel.gameObject.SetActive(false);
		// The template is looked up before being deactivated; it stays inactive and only serves as
		// the source for clones.
		panelBase = scrollPanel.Find("Grid/TitleButtonBase").gameObject;
		panelBase.SetActive(false);
		grid = scrollPanel.Find("Grid");
		transform.Find("0Announce/Label").GetComponent<UILabel>().text = Message.FavoriteTitleListMessage;
		transform.Find("BookchelfButton/Button/Label").GetComponent<UILabel>().text = Message.FavoriteTitleListToBookshelfMessage;
		CreateFavoriteTitleList();
	}
	
	public void CreateFavoriteTitleList()
	{
		foreach(KeyValuePair<string,object> dicId in UserDao.TitleFavoriteList)
		{
			// Entries with any other value are skipped; keys must convert to int, or Convert
			// throws.
			if(System.Convert.ToInt32(dicId.Value) == 1)
			{
				SetFavoriteLayout(System.Convert.ToInt32(dicId.Key));
			}
		}
		
		scrollPanel.gameObject.SetActive(true);
		UIGrid uiGrid = grid.gameObject.GetComponent<UIGrid>();
		uiGrid.Reposition();

	}
	
	public void SetFavoriteLayout(int dicId)
	{
		mTitle = MasterDao.MTitleDao.GetDto(dicId);
		// Ids with no master record return early, so no panel is created for them.
		if(mTitle == null)
		{
			return;
		}
		GameObject panel = Instantiate(panelBase , grid) as GameObject;
		// Padded to three digits, e.g. id 7 gives "007".
		panel.name = dicId.ToString().PadLeft(3 , '0');
		panel.SetActive(true);
		panel.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		// EventDelegate binds OnTapTitle by name, and parameter 0 is its titleId argument, so
		// renaming that method breaks the button.
		EventDelegate ed = new EventDelegate(this ,"OnTapTitle");
		ed.parameters[0].value = mTitle.TitleId;
		UIEventTrigger hoge = panel.transform.Find("Button").GetComponent<UIEventTrigger>();
		hoge.onClick.Add(ed);
		panel.AddComponent<LazyLoadTexture>().SetUrl(
			mTitle.ImgUrl,
			(texture) => {
				panel.transform.Find("TitleTexture/Texture").GetComponent<UITexture>().mainTexture = texture;
			}
		);
		// A second loader on the same panel; its callback hides the loading indicator and starts
		// the fade tween.
		panel.AddComponent<LazyLoadTexture>().SetUrl(
			mTitle.IntroImgUrl,
			(texture) => {
				panel.transform.Find("TitleTexture/Loading").gameObject.SetActive(false);
				panel.transform.Find("TitleTexture").GetComponent<UITexture>().mainTexture = texture;
				panel.transform.Find("TitleTexture").GetComponent<TweenAlpha>().enabled = true;

			}
		);
	}
	
	public void OnTapCloseButton()
	{
		CommonPopupManager.ClosePopup();
	}
	
	
	void OnTapTitle(int titleId)
	{
		SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID , titleId);
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
	}

	public void OnTapBookshelf(){

		SessionData.Set (SessionDataKey.BOOKSHELF_SELECT_TAB, BookshelfSceneController.NEW_STORY_TAB);
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.BookshelfScene));

		
	}
	
}
