/*
 * Shows a popup that lists campaign titles as grid buttons, with a pulldown that switches between
 * two orders. ShowCampaignListPopup fetches the title list and builds two maps from title id to
 * grid position. It then creates a button per title and applies the order saved in session data.
 * Changing the pulldown saves the new order and moves the existing buttons without rebuilding
 * them. Tapping a button saves its title id and opens a campaign popup; buttons are named by title
 * id so the reorder can find them.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// キャンペーン一覧ポップアップ
/// </summary>
public class CampaignListPopup : MonoBehaviour {
	/// <summary>
	/// Values are stored in session data as ints (END_DATE = 0, START_DATE = 1), so reordering
	/// members would change what saved values mean.
	/// </summary>
	public enum SORT {
		END_DATE,
		START_DATE
	}

	/** キャンペーンパネル */
	[SerializeField] private Transform campaignPanel;
	/** グリッド */
	private Transform grid;
	/** キャンペーンリスト */
	private IDictionary<int, string> campaignList;
	/** 現在のタイトルソート */
	private SORT currentSort = SORT.END_DATE;
	/** 並び替えプルダウンベース */
	private Transform sortPullDownBase;

	/// <summary>
	/// Map from title id to sibling index in the grid. Both maps are built before any button exists
	/// and are read only by GridSort.
	/// </summary>
	private Dictionary<int, int> cNearofEndSortIndex;
	private Dictionary<int, int> cNewArrivalSortIndex;

	private bool isRoll;

	public void ShowCampaignListPopup() {
		StartCoroutine(GetCampaignInfo());
	}

	/**
	 * キャンペーン一覧取得
	 */
	IEnumerator GetCampaignInfo() {
		campaignList = new Dictionary<int, string>();
		campaignList = CampaignTitleListDao.GetCurrentTitleList(0);

		// Both maps must exist before SetCampaignList, which ends in GridSort.
		// SetNewArrivalSortIndex reads campaignList, so it must run after the fetch above.
		SetNewArrivalSortIndex();
		SetNearofEndSortIndex();

		SetCampaignList();
		// All the work runs before this first yield.
		yield return null;
	}

	/**
	 * キャンペーン一覧設定
	 */
	public void SetCampaignList() {
		grid = campaignPanel.transform.Find("TitleGrid");
		sortPullDownBase = this.transform.Find("SortPullDownBase/SortPullDown");

		// Restores the last chosen order and falls back to START_DATE when nothing is saved.
		currentSort = (SORT) Enum.ToObject(typeof(SORT), SessionData.Get<int> (SessionDataKey.CAMPAIGN_SELECT_TITLE_SORT, (int) SORT.START_DATE));
		EventDelegate.Add(sortPullDownBase.GetComponent<UIPopupList>().onChange, OnChangePullDown);

		SetPopupList ();

		// When the list is empty, a no-data label replaces the pulldown. GridSort below then runs
		// over an empty grid.
		if (campaignList.Count > 0) {
			foreach (var item in campaignList) {
				// GetDto may return null for an id; CreateTitleButton skips those.
				CreateTitleButton (MasterDao.MTitleDao.GetDto (item.Key));
			}
		}
		else {
			Transform trans = this.transform.Find("NoDataLabel");
			trans.GetComponent<UILabel>().text = Message.CampaignNoDataLabel;
			trans.gameObject.SetActive(true);

			sortPullDownBase.gameObject.SetActive(false);
			this.transform.Find("SortPullDownBase/Sprite").gameObject.SetActive(false);
		}

		GridSort();
	}

	/**
	 * タイトルボタン生成
	 */
	void CreateTitleButton(MTitleDto titleDto) {
		if (titleDto == null) {
			return;
		}

		var baseObj = campaignPanel.transform.Find ("TitleButtonBase").gameObject;
		var titleObject = Instantiate (baseObj, grid);
		// The name is the title id, which GridSort parses back with Convert.ToInt32 to match
		// buttons to map entries.
		titleObject.name = titleDto.TitleId.ToString();
		titleObject.transform.localScale  = new Vector3 (1, 1, 1);
		titleObject.SetActive(true);

		// The delegate is bound by method name, and its parameter slots follow OnTapTitle's
		// signature: titleId, isTap, titleObject.
		EventDelegate onTapBottomBtn = new EventDelegate(this, "OnTapTitle");
		onTapBottomBtn.parameters[0].value = titleDto.TitleId;
		onTapBottomBtn.parameters[1].value = true;
		onTapBottomBtn.parameters[2].value = titleObject;

		var button = titleObject.transform.Find("Button").GetComponent<UIEventTrigger> ();
		button.onClick.Add (onTapBottomBtn);
		titleObject.AddComponent<LazyLoadTexture>().SetUrl(titleDto.ImgUrl, (Texture2D texture) => {
			titleObject.transform.Find ("TitleTexture/Texture").GetComponent<UITexture> ().mainTexture = texture;
		});
		// A second loader fills the TitleTexture from IntroImgUrl, hides the loading indicator and
		// starts the fade-in.
		titleObject.AddComponent<LazyLoadTexture>().SetUrl(titleDto.IntroImgUrl, (Texture2D texture) => {

			titleObject.transform.Find ("TitleTexture/Loading").gameObject.SetActive (false);
			titleObject.transform.Find ("TitleTexture").GetComponent<UITexture> ().mainTexture = texture;
			titleObject.transform.Find ("TitleTexture").GetComponent<TweenAlpha> ().enabled = true;
		});
	}

	/**
	 * キャンペーンポップアップ表示
	 */
	void OnTapTitle(int titleId, bool isTap, GameObject titleObject) {
		if(isTap){ // タイトルをタップした際はストーリーの並び順を初期値に戻す
			SessionData.Set<int>(SessionDataKey.CAMPAIGN_SELECT_STORY_SORT, 0);
		}
		SessionData.Set<int>(SessionDataKey.CAMPAIGN_SELECT_TITLE_ID, titleId);
		OpenCampaignListPopup(titleId);
    }

	/**
	 * キャンペーンポップアップ表示
	 */
	void OpenCampaignListPopup(int titleId, int mode = 1) {
		var popup = Resources.Load<GameObject> ("Prefabs/Popup/CampaignPopup");
		var popupObj = CommonPopupManager.ShowPopup(popup, () => {
		});
		popupObj.GetComponent<CampaignPopup> ().ShowCampaignPopup (titleId, mode);
	}

	/**
	 * ポップアップリスト設定
	 */
	private void SetPopupList() {
		UIPopupList popupList = sortPullDownBase.GetComponent<UIPopupList>();

		popupList.Clear();
		string currentValue = string.Empty;

		popupList.AddItem (Message.CampaignNearofEndSelectLabel);
		popupList.AddItem (Message.CampaignNewArrivalSelectLabel);

		// Item labels double as keys: OnChangePullDown maps the selected text back to a SORT
		// value.
		if (currentSort == SORT.END_DATE) {
			currentValue = Message.CampaignNearofEndSelectLabel;
		}
		else {
			currentValue = Message.CampaignNewArrivalSelectLabel;
		}
		popupList.Set(currentValue, true);
	}

	/**
	 * プルダウン変更
	 */
	public void OnChangePullDown() {
		if (UIPopupList.current.value == string.Empty) {
			return;
		}

		sortPullDownBase.Find("Label").GetComponent<UILabel>().text = UIPopupList.current.value;

		// Any label other than the near-of-end one is treated as START_DATE.
		if (UIPopupList.current.value == Message.CampaignNearofEndSelectLabel) {
			currentSort = SORT.END_DATE;
		} else {
			currentSort = SORT.START_DATE;
		}

		SessionData.Set<int> (SessionDataKey.CAMPAIGN_SELECT_TITLE_SORT, (int) currentSort);
		GridSort();
	}

	/// <summary>
	/// Fetches the list again with sortType 1 and ranks ids by ascending value. Example: ids 10
	/// "b", 11 "a", 12 "c" give 11→0, 10→1, 12→2.
	/// </summary>
	private void SetNearofEndSortIndex(){
		int sortType = (int)CampaignListPopup.SORT.START_DATE;
		cNearofEndSortIndex = new Dictionary<int, int>();
		IDictionary<int, string> isDictionary = new Dictionary<int,string>();
		isDictionary = CampaignTitleListDao.GetCurrentTitleList(sortType);

		int i = 0;
		List<KeyValuePair<int, string>> result = this.sortStringByValue(isDictionary);
		foreach (KeyValuePair<int, string> kvp in result)
		{
			cNearofEndSortIndex.Add(kvp.Key, i++);
		}
	}

	/// <summary>
	/// Ranks campaignList by descending value. With the same example this gives 12→0, 10→1, 11→2.
	/// </summary>
	private void SetNewArrivalSortIndex(){
		cNewArrivalSortIndex = new Dictionary<int, int>();
		IDictionary<int, string> isDictionary = new Dictionary<int,string>();
		isDictionary = campaignList;

		int i = 0;
		List<KeyValuePair<int, string>> result = this.sortStringByValue(isDictionary);
		result.Reverse();
		foreach (KeyValuePair<int, string> kvp in result)
		{
			cNewArrivalSortIndex.Add(kvp.Key, i++);
		}
	}

	private List<KeyValuePair<int, string>> sortStringByValue(IDictionary<int, string> dict)
	{
		List<KeyValuePair<int, string>> values = new List<KeyValuePair<int, string>>(dict);
		
		values.Sort(delegate(KeyValuePair<int, string> kvp1, 
		                     KeyValuePair<int, string> kvp2) { 
			// Compares values as culture-sensitive strings, not as numbers or dates.
			return string.Compare(kvp1.Value, kvp2.Value);
		});

		return values;
	}

	private void GridSort() {
		UIGrid grid = this.grid.gameObject.GetComponent<UIGrid>();
		grid.sorting = UIGrid.Sorting.Custom;

		Dictionary<int, int> sortIndex = null;

		if (currentSort == SORT.END_DATE) {
			sortIndex = cNearofEndSortIndex;
		}
		else if (currentSort == SORT.START_DATE) {
			sortIndex = cNewArrivalSortIndex;
		}

		if (sortIndex != null) { 
			// For each map entry, a linear search finds the child whose numeric name equals the
			// id. Ids with no button are skipped.
			foreach (KeyValuePair<int, int> kvp in sortIndex)
			{
				foreach (var transform in grid.GetChildList()) {
					if (Convert.ToInt32(transform.name) == kvp.Key) {
						transform.SetSiblingIndex(kvp.Value);
						break;
					}
				}
			}

			// With Custom sorting, Reposition lays the children out in the sibling order just set.
			grid.Reposition();
		}
	}

	/**
	 * 閉じるボタン押下
	 */
	public void OnCloseButton() {
		// Clears both open flags before the popup closes.
		SessionData.Set<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, false);
		SessionData.Set<bool>(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, false);

		CommonPopupManager.ClosePopup();
	}
}
