/*
 * Builds one toggle button per title from the master title list and collects the ids of the titles
 * the user selects. Start first resets the selection list and then clones the template button for
 * each title into the grid, naming each clone with its title id. OnTapTitleButton uses those names
 * to find the tapped button among the grid's children, swaps its colours and adds or removes the
 * id. OnDecideButton then passes the selection to the ProfileEditPopup found in the scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProfileIconTitleFilterController : MonoBehaviour
{
	public GameObject mScrollPanel;

	public GameObject TitleButtonBase;

	public GameObject okButton;

	private Transform titleGrid;

	private UIGrid titleUiGrid;

	private ProfileEditPopup profileEditPopup;

	private List<int> selectedTitleIdList;

	private const string ColorCodeWhite = "#FFFFFF";

	private Color colorWhite;

	private const string ColorCodeBlue = "#212C7C";

	private Color colorBlue;

	private void Awake()
	{
		// Awake needs a child named "Grid" under the scroll panel, and that child must carry a
		// UIGrid, before any button is built.
		titleGrid = mScrollPanel.transform.Find("Grid");
		titleUiGrid = titleGrid.GetComponent<UIGrid>();
		// Both colours are parsed once here and reused: a selected button has a blue background
		// with a white label, and an unselected one the reverse.
		ColorUtility.TryParseHtmlString("#FFFFFF", out colorWhite);
		ColorUtility.TryParseHtmlString("#212C7C", out colorBlue);
	}

	public void Start()
	{
		StartTask();
		SetTitleButtonList();
	}

	public void StartTask()
	{
		// This has to run before SetTitleButtonList, because CreateTitleButton reads the list;
		// with a fresh list every button starts unselected.
		selectedTitleIdList = new List<int>();
	}

	public void SetTitleButtonList()
	{
		IList<MTitleDto> dtoList = MasterDao.MTitleDao.GetDtoList();
		int num = 0;
		foreach (MTitleDto item in dtoList)
		{
			CreateTitleButton(num, item);
			num++;
		}
		// The template is hidden only after the loop, since each clone copies the template's
		// active state at the moment it is instantiated.
		TitleButtonBase.SetActive(false);
	}

	public void CreateTitleButton(int index, MTitleDto titleDto)
	{
		int titleId = titleDto.TitleId;
		string name = titleDto.Name;
		GameObject gameObject = Object.Instantiate(TitleButtonBase, titleGrid);
		// The title id, as a string, becomes the clone's name, and OnTapTitleButton relies on that
		// name to find the button again.
		gameObject.name = titleId.ToString();
		gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		gameObject.transform.Find("Label").GetComponent<UILabel>().text = name;
		if (selectedTitleIdList.Contains(titleId))
		{
			gameObject.GetComponent<UISprite>().color = colorBlue;
			gameObject.transform.Find("Label").GetComponent<UILabel>().color = colorWhite;
		}
		else
		{
			gameObject.GetComponent<UISprite>().color = colorWhite;
			gameObject.transform.Find("Label").GetComponent<UILabel>().color = colorBlue;
		}
		EventDelegate eventDelegate = new EventDelegate(this, "OnTapTitleButton");
		// Parameter 0 carries this button's own id, so every clone reports a different titleId to
		// OnTapTitleButton.
		eventDelegate.parameters[0].value = titleId;
		UIEventTrigger component = gameObject.GetComponent<UIEventTrigger>();
		component.onClick.Add(eventDelegate);
	}

	public void OnTapTitleButton(int titleId)
	{
		// Only the child whose name matches is recoloured. For example, tapping id 5 while the
		// list is {5} makes that button white with a blue label and leaves the list empty.
		List<Transform> childList = titleUiGrid.GetChildList();
		foreach (Transform item in childList)
		{
			if (selectedTitleIdList.Contains(titleId))
			{
				if (item.gameObject.name == titleId.ToString())
				{
					item.GetComponent<UISprite>().color = colorWhite;
					item.Find("Label").GetComponent<UILabel>().color = colorBlue;
					selectedTitleIdList.Remove(titleId);
				}
			}
			else if (item.gameObject.name == titleId.ToString())
			{
				item.GetComponent<UISprite>().color = colorBlue;
				item.Find("Label").GetComponent<UILabel>().color = colorWhite;
				selectedTitleIdList.Add(titleId);
			}
		}
	}

	public void OnDecideButton()
	{
		profileEditPopup = UnityEngine.Object.FindObjectOfType<ProfileEditPopup>();
		// A non-empty selection is handed to SortTitleIcon and the method stops. An empty or null
		// selection closes the title list and calls SetIcon instead.
		if (selectedTitleIdList != null && 0 < selectedTitleIdList.Count)
		{
			profileEditPopup.SortTitleIcon(selectedTitleIdList);
			return;
		}
		profileEditPopup.onCloseTitleList();
		profileEditPopup.SetIcon();
	}
}
