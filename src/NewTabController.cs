/*
 * Builds the new-tab home content by having HomeSceneController lay out each home layout row
 * inside this object's UITable, and lets a title filter swap that content for a filtered story
 * list. Start waits one frame and then calls SetHomeLayout, which builds the common-category
 * layouts first from HomeDao sources and then the tab's own layouts from NewTabDao sources.
 * SetLayoutWithTitleFilter records the table's children in disableObjectDic the first time it
 * runs, and on later calls hides or shows those same objects. It then removes any previous result
 * or empty label, collects matching story IDs through checkFilter, and adds either a StoryList
 * prefab or an EmptyLabel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class NewTabController : MonoBehaviour
{
	/// <summary>新着レイアウトのレイアウトID.</summary>
	private const int NEW_TAB_LAYOUT_ID = 3;

	/// <summary>タイトル絞り込みで表示させるレイアウトのタグ名.</summary>
	private const string TitleFilterResult = "titleFilterResult";

	/// <summary>検索結果0件の際に作成するゲームオブジェクト名.</summary>
	private const string EmptyLabelObject = "EmptyLabel";

	/// <summary>縦レイアウト.</summary>
	private GameObject layout;

	/// <summary>レイアウトを格納しているUITable.</summary>
	private UITable contentsUiTable;

	/// <summary>タイトル絞り込みで非表示にするオブジェクト（Key:インデックス、Value;ゲームオブジェクト）.</summary>
	private Dictionary<int, object> disableObjectDic = new Dictionary<int, object>();

	/// <summary>
	/// Awake.
	/// </summary>
	private void Awake()
	{
		// The table is cached here and handed to every CreateTabLayout call, so each layout row is
		// built as a child of this object.
		contentsUiTable = gameObject.GetComponent<UITable>();
	}

	/// <summary>
	/// Use this for initialization.
	/// </summary>
	private void Start()
	{
		StartCoroutine(StartTask());
	}

	// Update is called once per frame
	private void Update()
	{
	}

	/// <summary>
	/// Starts the task.
	/// </summary>
	/// <returns>The task.</returns>
	public IEnumerator StartTask()
	{
		// The yield means the layout build starts on the next frame rather than inside Start.
		yield return null;
		SetHomeLayout();
	}

	/// <summary>
	/// ホームのレイアウトを設定.
	/// </summary>
	private void SetHomeLayout()
	{
		IList<MHomeLayoutDto> mHomeLayoutList = NewTabDao.MHomeLayoutDao.GetDtoList();
		IList<MHomeLayoutDto> commonLayoutList = HomeDao.MHomeLayoutDao.GetDtoListCommonCategoryList();

		// This check runs before both loops, so an empty tab list also means no common-category
		// layouts are built.
		if (mHomeLayoutList == null || mHomeLayoutList.Count == 0)
		{
			Debug.LogError("MHomeLayoutList is null");
			return;
		}

		int layoutCount = 0;

		// 共通カテゴリーのレイアウト作成
		if (commonLayoutList != null && commonLayoutList.Count > 0)
		{
			foreach (MHomeLayoutDto HomeLayoutDto in commonLayoutList)
			{
				// Common layouts come first, so their CreateTabLayout coroutines are started
				// before any of the tab's own layouts.
				CreateLayout(HomeLayoutDto, true);
				layoutCount++;
			}
		}

		// 各タブカテゴリーのレイアウト作成
		foreach (MHomeLayoutDto HomeLayoutDto in mHomeLayoutList)
		{
			CreateLayout(HomeLayoutDto, false);
			layoutCount++;
		}

		if (layoutCount <= 0)
		{
			return;
		}
	}

	/// <summary>
	/// レイアウト作成.
	/// </summary>
	/// <param name="homeLayoutDto">home layout dto.</param>
	private void CreateLayout(MHomeLayoutDto homeLayoutDto, bool commonLayout)
	{
		if (commonLayout)
		{
			// Each layout gets its own coroutine that is not waited on here. Common layouts use
			// the HomeDao sources and pass null for the scenario-choice banner source.
			StartCoroutine(HomeSceneController.Singleton().CreateTabLayout(
				homeLayoutDto,
				contentsUiTable,
				HomeDao.MHomeLayoutBannerDao,
				HomeDao.MAnnounceBannerDao,
				HomeDao.MFeatureGroupDao,
				HomeDao.MFeatureListDao,
				null)
			);
		}
		else
		{
			// Tab-specific layouts use the NewTabDao sources, including the scenario-choice
			// banners.
			StartCoroutine(HomeSceneController.Singleton().CreateTabLayout(
				homeLayoutDto,
				contentsUiTable,
				NewTabDao.MHomeLayoutBannerDao,
				NewTabDao.MAnnounceBannerDao,
				NewTabDao.MFeatureGroupDao,
				NewTabDao.MFeatureListDao,
				NewTabDao.MHomeScenarioChoiceBannerDao)
			);
		}
	}

	/// <summary>
	/// レイアウトにタイトルフィルターをかける.
	/// </summary>
	/// <param name="titleList">タイトルリスト.</param>
	/// <param name="isNotExchange">交換済みを非表示を判定.</param>
	public void SetLayoutWithTitleFilter(List<int> titleList, bool isNotExchange)
	{
		List<int> displayGstoryList = new List<int>();	// ストーリー選択で選択する物語IDリスト
		
		// リストで選択中のオブジェクトを非表示に切り替え
		bool isSetActiveFalse = false;

		// Filtering counts as active when at least one title is selected or exchanged stories are
		// to be hidden. Otherwise the call only restores the full layout and removes any earlier
		// result.
		if ((titleList != null && titleList.Count > 0) || isNotExchange)
		{
			isSetActiveFalse = true;
		}

		// 非表示にしているオブジェクトがあった場合は、そのオブジェクトが表示するように変更する
		if (disableObjectDic != null && disableObjectDic.Count > 0)
		{
			// On later calls the objects recorded on the first call are toggled together. Children
			// added to the table after that first call are never recorded.
			foreach (KeyValuePair<int, object> obj in disableObjectDic)
			{
				GameObject layout = obj.Value as GameObject;

				if (layout != null)
				{
					layout.SetActive(!isSetActiveFalse);
				}
			}
		}
		else
		{
			// 子オブジェクトをインデックスをキーにして登録
			int i = 0;
			// On the first call every table child except a filter result is recorded. i counts all
			// children, skipped ones included, so the keys can have gaps, such as 0, 2, 3 when
			// child 1 is a result.
			foreach (Transform child in gameObject.GetComponent<UITable>().GetChildList())
			{
				if (child.name != TitleFilterResult)
				{
					child.gameObject.SetActive(!isSetActiveFalse);
					disableObjectDic.Add(i, child.gameObject);
				}

				i++;
			}
		}

		// 物語リストをすでに表示していた場合は削除する
		Transform currentFilterResultTransform = gameObject.transform.Find(TitleFilterResult);
		// Removing an earlier result lets the new one replace it. When the filter is cleared, only
		// the restored layouts stay.
		if (currentFilterResultTransform != null)
		{
			Destroy(currentFilterResultTransform.gameObject);
		}

		// 空白ラベルを消しておく
		Transform emptyTransform = gameObject.transform.Find(EmptyLabelObject);
		if (emptyTransform != null)
		{
			Destroy(emptyTransform.gameObject);
		}

		if (isSetActiveFalse)
		{
			// Candidates are gathered in a fixed order: highly recommended first, then latest
			// releases, then each past month. checkFilter drops IDs already taken, so a story that
			// is both recommended and latest appears once, at the front.
			if (NewTabDao.HighlyRecommendInfo != null && NewTabDao.HighlyRecommendInfo.GstoryId != 0 &&
				checkFilter(titleList, isNotExchange, NewTabDao.HighlyRecommendInfo.GstoryId, displayGstoryList))
			{
				displayGstoryList.Add(NewTabDao.HighlyRecommendInfo.GstoryId);
			}

			if (NewTabDao.LatestReleaseStoryList != null && NewTabDao.LatestReleaseStoryList.Count > 0)
			{
				foreach (StoryInfoDto dto in NewTabDao.LatestReleaseStoryList)
				{
					if (checkFilter(titleList, isNotExchange, dto.GstoryId, displayGstoryList))
					{
						displayGstoryList.Add(dto.GstoryId);
					}
				}
			}

			if (NewTabDao.PastReleaseStoryInfoList != null && NewTabDao.PastReleaseStoryInfoList.Count > 0)
			{
				foreach (PastReleaseStoryInfoDto dto in NewTabDao.PastReleaseStoryInfoList)
				{
					if (dto.GstoryList != null && dto.GstoryList.Count > 0)
					{
						foreach (StoryInfoDto storyInfoDto in dto.GstoryList)
						{
							if (checkFilter(titleList, isNotExchange, storyInfoDto.GstoryId, displayGstoryList))
							{
								displayGstoryList.Add(storyInfoDto.GstoryId);
							}
						}
					}
				}
			}

			// If the scenario-choice DAO is null, an empty banner list is passed instead.
			IList<MHomeLayoutBannerDto> mHomeLayoutBannerDtoList = NewTabDao.MHomeScenarioChoiceBannerDao != null ? NewTabDao.MHomeScenarioChoiceBannerDao.GetDtoList() : new List<MHomeLayoutBannerDto>();

			if (displayGstoryList != null && displayGstoryList.Count > 0)
			{
				// ストーリーリストを表示
				GameObject storyListInstance = (GameObject)Instantiate(Resources.Load("Prefabs/Scene/Home/Layout/StoryList"));
				storyListInstance.name = TitleFilterResult;
				storyListInstance.transform.parent = this.gameObject.transform;
				storyListInstance.transform.localPosition = new Vector3(0, 0, 0);
				storyListInstance.transform.localScale = new Vector3(1, 1, 1);
				storyListInstance.GetComponent<StoryListContainer>().SetHomeBannerNewStory(displayGstoryList, mHomeLayoutBannerDtoList);
			}
			else
			{
				// 空白ラベルを表示
				GameObject emptyLabelResource = (GameObject)Resources.Load("Prefabs/Scene/Home/Layout/EmptyLabel");
				// NGUITools.AddChild parents the label to this object. It is shown when filtering
				// is active but no story passes.
				GameObject emptyLabelInstance = NGUITools.AddChild(this.gameObject, emptyLabelResource);
				emptyLabelInstance.name = EmptyLabelObject;
			}
		}
	}

	/// <summary>
	/// フィルタリング判定
	/// </summary>
	/// <param name="filterTitleIdList">絞り込みを行っているタイトルリスト.</param>
	/// <param name="isNotExchange">交換済みを非表示を判定.</param>
	/// <param name="gstoryId">物語ID.</param>
	/// <param name="displayGstoryList">表示するストーリーリスト</param>
	private bool checkFilter(List<int> filterTitleIdList, bool isNotExchange, int gstoryId, List<int> displayGstoryList)
	{
		// Returns true only when the story is not already listed, exists in master data, belongs
		// to a selected title when titles are selected, and is not purchased when isNotExchange is
		// set. Example: filter [10], story 7 of title 10 that is purchased, isNotExchange true,
		// gives false.
		if (displayGstoryList.Contains(gstoryId))
		{
			return false;
		}

		MGstoryDto mGstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);

		if (mGstoryDto == null)
		{
			return false;
		}

		// A missing title rejects the story only while a title filter is active. Without one, the
		// title is not consulted.
		MTitleDto mTitleDto = MasterDao.MTitleDao.GetDto(mGstoryDto.TitleId);

		// タイトル絞り込み状態かどうか
		if (filterTitleIdList != null && filterTitleIdList.Count > 0)
		{
			if (mTitleDto == null)
			{
				return false;
			}

			if (!filterTitleIdList.Contains(mTitleDto.TitleId))
			{
				return false;
			}
		}

		// 交換済みを表示するかどうか
		if (isNotExchange)
		{
			if (UserDao.PurchaseGstoryList.Contains(gstoryId))
			{
				return false;
			}
		}

		return true;
	}
}
