/*
 * Builds the free-layout tab's contents into a UITable: one frame after Start it reads the common
 * and free layout lists and starts one HomeSceneController.CreateTabLayout coroutine per entry,
 * common entries first. RemakeHomeFreeLayout clears the table's children and rebuilds the same
 * way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// コンテンツのタブコンテナ.
/// </summary>
public class FreeTabContainer : MonoBehaviour
{
	// ---

	// singleton instance.
	private static FreeTabContainer _Instance;

	// Get instance.
	public static FreeTabContainer Singleton()
	{
		if (_Instance == null)
		{
			// The found instance is cached; if none is in the scene this returns null, and later
			// calls search again.
			_Instance = FindObjectOfType<FreeTabContainer>();
		}

		return _Instance;
	}

	// ---

	// vars.
	[Header("Master")]
	[SerializeField] private UITable contentsTable;
	
	const int SEE_MORE_COUNT = 20;

	// --- Unity EventFunction.

	// Use this for initialization
	void Start()
	{
		StartCoroutine(StartTask());
	}

	// Update is called once per frame
	void Update()
	{
	}

	// --- method.

	public IEnumerator StartTask()
	{
		// Yielding once defers the build to the next frame, after this frame's Start calls have
		// run.
		yield return null;
		SetHomeFreeLayout();
	}

	/// <summary>
	/// レイアウトを作り直す.
	/// </summary>
	public void RemakeHomeFreeLayout()
	{
		if (contentsTable.GetChildList() != null && contentsTable.GetChildList().Count != 0)
		{
			foreach (Transform child in contentsTable.GetChildList())
			{
				// Detaching takes the child out of the table at once, because Destroy only removes
				// the object at the end of the frame, so the rebuild below does not see old items.
				child.gameObject.transform.parent = null;
				Destroy(child.gameObject);
			}
		}

		SetHomeFreeLayout();
	}

	/// <summary>
	/// 共通レイアウトとフリーレイアウトを取得して、表示する.
	/// </summary>
	private void SetHomeFreeLayout()
	{
		IList<MHomeLayoutDto> freeLayoutDto = HomeFreeLayoutDao.MHomeLayoutDao.GetDtoList();
		IList<MHomeLayoutDto> commonLayoutDto = HomeDao.MHomeLayoutDao.GetDtoListCommonCategoryList();

		// With no free layouts nothing is built, even when common layouts exist.
		if (freeLayoutDto == null || freeLayoutDto.Count == 0) return;

		int layoutCount = 0;

		// 共通レイアウトを生成.
		if (commonLayoutDto != null && commonLayoutDto.Count > 0)
		{
			foreach (MHomeLayoutDto dto in commonLayoutDto)
			{
				CreateLayout(dto, true);
				layoutCount++;
			}
		}

		// フリーレイアウトを生成.
		foreach (MHomeLayoutDto dto in freeLayoutDto)
		{
			CreateLayout(dto, false);
			layoutCount++;
		}

		contentsTable.Reposition();
	}

	private void CreateLayout(MHomeLayoutDto homeFreeLayoutDto, bool commonLayout)
	{
		if (commonLayout)
		{
			// Common layouts draw their banners and features from HomeDao and pass null as the
			// last source, while free layouts use HomeFreeLayoutDao, including its scenario choice
			// banners.
			StartCoroutine(HomeSceneController.Singleton().CreateTabLayout(homeFreeLayoutDto, contentsTable, HomeDao.MHomeLayoutBannerDao, HomeDao.MAnnounceBannerDao, HomeDao.MFeatureGroupDao, HomeDao.MFeatureListDao, null));
		}
		else
		{
			StartCoroutine(HomeSceneController.Singleton().CreateTabLayout(homeFreeLayoutDto, contentsTable, HomeFreeLayoutDao.MHomeLayoutBannerDao, HomeFreeLayoutDao.MAnnounceBannerDao, HomeFreeLayoutDao.MFeatureGroupDao, HomeFreeLayoutDao.MFeatureListDao, HomeFreeLayoutDao.MHomeScenarioChoiceBannerDao));
		}
	}
}
