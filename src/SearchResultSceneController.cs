/*
 * Start moves the pending search key from SessionData into the search input, clears it, and runs
 * ExecSearch. ExecSearch destroys the previous result buttons except ComingSoon and fills
 * matchIdList through SearchTitle and then SearchChara. SetSortIndex then builds the
 * id-to-position map, SetTitleList clones one button per match, and GridSort applies the
 * positions. matchIdList and mDataSortIndex are the shared state, and both must be filled before
 * SetTitleList and GridSort run. Button taps are bound by method name to OnTapPrologue, OnTapTitle
 * and OnTapCaption.
 */
using UnityEngine;
using System.Collections;
using SolteDor;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Search result screen. It collects the ids of titles that match by name, kana or character
/// name, then builds one button per match. Buttons are ordered newest release first, and the
/// ComingSoon entry always stays last.
/// </summary>
public class SearchResultSceneController : MonoBehaviour
{
	private Transform controllPanel;
	[SerializeField]
	private Transform mScrollPanel;
	private Transform mGrid;
	private Transform mComingSoon;
	private Transform mMessageLabel;
	private Transform mTagPanel;
	private GameObject mContentsButtonBase;
	private MTitleIntroductionLabelDto titleLabelDto;
	/// <summary>
	/// Maps a title id to its sibling position, 0 for the newest release; rebuilt by each
	/// SetSortIndex call.
	/// </summary>
	private Dictionary<int, int> mDataSortIndex;
	private string searchKey;
	private UIInput mSearchInput;
	/// <summary>
	/// Matched title ids for the current search; SearchChara skips ids already present, so the
	/// character pass adds no duplicates.
	/// </summary>
	private IList matchIdList;

	void Awake()
	{
		CommonSceneManager.AwakeScene(Message.SearchScenename, SelectedFooterButtonType.TITLE_LIST);
		mContentsButtonBase = mScrollPanel.Find ("TitleBase").gameObject;
		mGrid = mScrollPanel.Find ("Grid");
		mTagPanel = mScrollPanel.Find ("TagPanel");
		mComingSoon = mGrid.Find ("ComingSoon");
		mMessageLabel = mComingSoon.Find ("MessageLabel");
		controllPanel = GameObject.Find ("UIRoot/MainCamera/ControllPanel").transform;
		mTagPanel.Find ("SearchBoxLabel").GetComponent<UILabel> ().text = Message.SearchByName;
		// The saved search word only fills the tag panel's box; the grid search itself reads
		// mSearchInput.
		string temp = VCPermanentData.GetData ("TITLE_SEARCH_WORD");
		mTagPanel.Find ("SearchBoxLabel").GetComponent<UIInput> ().value = temp;
		mTagPanel.Find ("TagClearButton/Label").GetComponent<UILabel> ().text = Message.ClearTagLabel;
	}

	void Start()
	{
		mSearchInput = GameObject.Find ("UIRoot/MainCamera/ControllPanel/SearchPanel/SearchContainer/Input").GetComponent<UIInput>();
		mSearchInput.value = SessionData.Get<string>(SessionDataKey.SEARCH_KEY);
		// The session key is consumed once, so coming back to this scene without a new key leaves
		// the input empty and skips the search.
		SessionData.Set<string>(SessionDataKey.SEARCH_KEY, string.Empty);
		ExecSearch ();
		// The template is hidden after cloning; each clone is activated in CreateTitleButton.
		mContentsButtonBase.SetActive(false);
		StartCoroutine(CommonSceneManager.StartScene());
	}

	private void ExecSearch()
	{
		// Empty input leaves the grid, the tag panel and mDataSortIndex as they were.
		if (string.IsNullOrEmpty (mSearchInput.value)) return;
		var mGridScript = mGrid.gameObject.GetComponent<UIGrid>();
		foreach (var child in mGridScript.GetChildList()) 
		{
			if(child.name != mComingSoon.name)
			{
				// Destroy only takes effect at the end of the frame, so the old button is hidden
				// at once.
				child.gameObject.SetActive (false);
				Destroy (child.gameObject);
			}
		}
		matchIdList = new List<int> ();
		SearchTitle();
		SearchChara();
		SetSortIndex();
		SetTitleList();
		GridSort();
	}

	private void SetTitleList()
	{
		var titleDtoList = MasterDao.MTitleDao.GetDtoList ();
		foreach(var titleDto in titleDtoList)
		{
			// Buttons are created in master-list order, and GridSort reorders them afterwards.
			if (0 <= matchIdList.IndexOf (titleDto.TitleId)) CreateTitleButton(titleDto);
		}
		mMessageLabel.GetComponent<UILabel> ().text = Message.CommingSoonLabel;
	}

	private void CreateTitleButton(MTitleDto titleDto)
	{
		GameObject titleObject = Instantiate (mContentsButtonBase, mGrid) as GameObject;
		titleLabelDto = MasterDao.MTitleIntroductionLabelDao.GetDto(titleDto.TitleId);
		// The object name is the title id, which GridSort parses back to look up the sort
		// position.
		titleObject.name = titleDto.TitleId.ToString ();
		titleObject.transform.localScale = new Vector3 (1f, 1f, 1f);
		titleObject.SetActive (true);
		titleObject.transform.Find ("AdSprite").gameObject.SetActive (false);
		// The AdSprite badge is shown only when the title has an introduction label row.
		if (null != titleLabelDto) 
		{
			titleObject.transform.Find ("AdSprite").gameObject.SetActive (true);
			titleObject.transform.Find ("AdSprite").GetComponent<UISprite> ().color = titleLabelDto.BgColor;
			titleObject.transform.Find ("AdSprite/Label").GetComponent<UILabel> ().text = titleLabelDto.Label;
			titleObject.transform.Find ("AdSprite/Label").GetComponent<UILabel> ().color = titleLabelDto.TextColor;
		}
		titleObject.transform.Find ("CaptionTitleLabel").GetComponent<UILabel> ().text = Message.IntroductionLabel;
		// The prefix is an NGUI colour tag applied to the caption text.
		titleObject.transform.Find ("Caption/CaptionLabel").GetComponent<UILabel> ().text = "[0e1438]" + titleDto.Caption;
		titleObject.transform.Find ("PrologueButton/Label").GetComponent<UILabel> ().text = Message.PrologueLabel;
		var buttonLabel = titleObject.transform.Find ("CaptionButton/Label").gameObject.GetComponent<UILabel>();
		buttonLabel.text = Message.ShowCaption;
		// EventDelegate resolves the private handlers by name, and its parameters are bound per
		// button, here the title id.
		var pro = new EventDelegate (this, "OnTapPrologue");
		pro.parameters [0].value = titleDto.TitleId;
		titleObject.transform.Find ("PrologueButton").GetComponent<UIEventTrigger> ().onClick.Add (pro);
		var eventDelegate = new EventDelegate (this, "OnTapTitle");
		eventDelegate.parameters [0].value = titleDto.TitleId;
		titleObject.transform.Find ("Button").GetComponent<UIEventTrigger> ().onClick.Add (eventDelegate);
		var captionEvent = new EventDelegate (this, "OnTapCaption");
		captionEvent.parameters [0].value = titleObject.transform.Find ("Caption").gameObject;
		captionEvent.parameters [1].value = buttonLabel;
		captionEvent.parameters [2].value = titleObject.gameObject;
		titleObject.transform.Find ("CaptionButton").GetComponent<UIEventTrigger> ().onClick.Add (captionEvent);

		// Each texture gets its own LazyLoadTexture, and its callback hides that texture's Loading
		// child when the image arrives.
		titleObject.AddComponent<LazyLoadTexture> ().SetUrl (titleDto.ImgUrl, 
			delegate(Texture2D texture) {
				titleObject.transform.Find ("ThumbnailTexture/Loading").gameObject.SetActive(false);
				titleObject.transform.Find ("ThumbnailTexture").GetComponent<UITexture>().mainTexture = texture;
		});

		titleObject.AddComponent<LazyLoadTexture> ().SetUrl (titleDto.IntroImgUrl, 
			delegate(Texture2D texture) {
				titleObject.transform.Find ("TitleTexture/Loading").gameObject.SetActive(false);
				titleObject.transform.Find ("TitleTexture").GetComponent<UITexture>().mainTexture = texture;
				titleObject.transform.Find ("TitleTexture").GetComponent<TweenAlpha>().enabled = true;
		});
	}

	private void OnTapPrologue(int titleId)
	{
		// Only the first PROLOGUE page is used, and its File value is parsed as the story id; with
		// no such page nothing happens.
		var pageDtoList = MasterDao.MTitlePageDao.GetDtoListTitle (titleId);
		foreach(var pageDto in pageDtoList)
		{
			if (pageDto.Type == MTitleLayoutDto.TYPE.PROLOGUE)
			{
				SessionData.Set<int>(SessionDataKey.STORY_GSTORY_ID, System.Convert.ToInt32(pageDto.File));
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
				break;
			}
		}
	}

	private void OnTapTitle(int titleId)
	{
		SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
	}

	private void OnTapCaption(GameObject caption, UILabel buttonLabel, GameObject title)
	{
		var mGridScript = mGrid.gameObject.GetComponent<UIGrid>();
		// The button label doubles as the expanded state. Expanding grows the button from 200 to
		// 300 high and moves every grid child lower than it down 100, e.g. y -400 to -500, and
		// collapsing reverses both. A label matching neither message does nothing.
		if(buttonLabel.text == Message.ShowCaption)
		{
			caption.SetActive(true);
			buttonLabel.text = Message.HideCaption;
			UIWidget titlePanel = title.gameObject.GetComponent<UIWidget>();
			titlePanel.SetDimensions(480, 300);
			foreach (var child in mGridScript.GetChildList()) {
				if(title.transform.localPosition.y > child.localPosition.y)
				{
					var childpotision = child.localPosition;
					childpotision.y -= 100;
					child.localPosition = childpotision;
				}
			}
		}
		else if(buttonLabel.text == Message.HideCaption)
		{
			caption.SetActive(false);
			buttonLabel.text = Message.ShowCaption;
			UIWidget titlePanel = title.gameObject.GetComponent<UIWidget>();
			titlePanel.SetDimensions(480, 200);
			foreach (var child in mGridScript.GetChildList()) {
				if(title.transform.localPosition.y > child.localPosition.y)
				{
					var childpotision = child.localPosition;
					childpotision.y += 100;
					child.localPosition = childpotision;
				}
			}
		}	
	}

	void GridSort()
	{
		var mGridScript = mGrid.gameObject.GetComponent<UIGrid>();
		mGridScript.sorting = UIGrid.Sorting.Custom;
		List<Transform> childList = new List<Transform>();
		foreach (var child in mGridScript.GetChildList()) {
			int sortIndex = 0;
			if(child.name == mComingSoon.name)
			{
				// ComingSoon gets one past the number of matches, e.g. 4 when three matches are
				// indexed 0 to 2.
				sortIndex = mDataSortIndex.Count + 1;
			}
			else
			{
				// The child name must be a matched title id, otherwise the lookup throws
				// KeyNotFoundException.
				sortIndex = mDataSortIndex[System.Convert.ToInt32 (child.name)];
			}
			child.SetSiblingIndex(sortIndex);
			if (child) childList.Add(child);
		}
		mGridScript.Reposition();
		// The tag panel is placed under the grid: with cellHeight 200 and four children its y
		// becomes -800.
		SetLocalPosition(mTagPanel, mTagPanel.localPosition.x, (mGridScript.cellHeight * mGridScript.GetChildList().Count) * -1);
	}

	private void SetSortIndex()
	{
		var releaseDates = new Dictionary<int, string>();
		mDataSortIndex = new Dictionary<int, int>();
		var titleDtoList = MasterDao.MTitleDao.GetDtoList ();
		foreach(var titleDto in titleDtoList)
		{
			if (0 <= matchIdList.IndexOf (titleDto.TitleId))
			{
				// Dictionary.Add throws if the master list holds one title id twice.
				releaseDates.Add(titleDto.TitleId, titleDto.ReleaseDate);
			}
		}
		int index = 0;
		// Sorted ascending by the date text and then reversed, so the newest title gets index 0.
		// This order is chronological only if all ReleaseDate strings share one format. List.Sort
		// is unstable, so titles with equal dates may come out in either order.
		var releaseDateList = sortStringByValue (releaseDates);
		releaseDateList.Reverse ();
		foreach(var titleRelease in releaseDateList)
		{
			mDataSortIndex.Add (titleRelease.Key, index++);
		}
	}



	/// <summary>
	/// string.Compare here is culture-sensitive, not ordinal.
	/// </summary>
	private System.Comparison<KeyValuePair<int, string>> comparison = (kvp1, kvp2) => string.Compare(kvp1.Value, kvp2.Value);
	private List<KeyValuePair<int,string>> sortStringByValue(Dictionary<int, string> dict)
	{
		List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>(dict);
		list.Sort(comparison);
		return list;
	}

	/// <summary>
	/// True when any tag row of the title has the given tag id.
	/// </summary>
	private bool IsContains(int settingTag, int titleId)
	{
		var titleTagList = MasterDao.RTitleTagDao.GetDtoListTitle (titleId);
		foreach(var rTitleTagDto in titleTagList)
		{
			if(settingTag == rTitleTagDto.TagId)
			{
				return true;
			}
		}
		return false;
	}

	private bool IsExistCharaName(string searchWord, int titleId)
	{
		// Scans every character without stopping early; an empty searchWord matches any character
		// of the title, because IndexOf returns 0 for it.
		bool returnValue = false;
		var characterDtoList = MasterDao.MCharaDao.GetDtoList ();
		foreach(var characterDto in characterDtoList)
		{
			if(characterDto.TitleId == titleId)
			{
				if (0 <= characterDto.Name.IndexOf (searchWord))
				{
					returnValue = true;
				}
			}
		}
		return returnValue;
	}

	public void SearchTitle()
	{
		var value = mSearchInput.value;
		if (0 >= value.Length) return;
		// Full-width spaces become ASCII spaces in both the query and the names, so either spacing
		// matches. The escaped query is matched literally and case-insensitively, e.g. ab finds
		// xAbc.
		value = value.Replace( "　", " " );
		Regex regex = new Regex(Regex.Escape(value), RegexOptions.IgnoreCase);
		var titleDtoList = MasterDao.MTitleDao.GetDtoList ();
		foreach(var titleDto in titleDtoList)
		{
			// Kana is checked only when the name misses, so an id is added at most once.
			if(regex.IsMatch(titleDto.Name.Replace( "　", " " ))) matchIdList.Add (titleDto.TitleId);
			else if(regex.IsMatch(titleDto.Kana.Replace( "　", " " ))) matchIdList.Add (titleDto.TitleId);
		}
	}

	public void SearchChara()
	{
		var value = mSearchInput.value;
		if (0 >= value.Length) return;
		value = value.Replace( "　", " " );
		Regex regex = new Regex(Regex.Escape(value), RegexOptions.IgnoreCase);
		var characterDtoList = MasterDao.MCharaDao.GetDtoList ();
		foreach(var characterDto in characterDtoList)
		{
			// Titles already matched by name or kana are skipped, so each id is added once.
			if (0 <= matchIdList.IndexOf (characterDto.TitleId)) continue;
			if(regex.IsMatch(characterDto.Name.Replace( "　", " " ))) matchIdList.Add (characterDto.TitleId);
		}
	}

	private Color GetColor(string colorCode)
	{
		Color setColor;
		ColorUtility.TryParseHtmlString(colorCode, out setColor);
		return setColor;
	}

	private void SetLocalPosition(Transform t, float x, float y)
	{
		// Only x and y change, and z is kept.
		var pos = t.localPosition;
		pos.x = x;
		pos.y = y;
		t.localPosition = pos;
	}
}
