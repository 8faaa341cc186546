/*
 * Builds the past-releases section. For each month entry in NewTabDao.PastReleaseStoryInfoList, it
 * creates a Story2Base layout under the child "Table", fills it with banner DTOs made from that
 * month's stories, and then repositions the table. Each month's CreateBanner coroutine is awaited
 * before the next one starts, so the layouts are built and named 01, 02 and so on in list order.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

public class PastReleaseStoryContainer : IHomeBanner
{
	[SerializeField]
	private GameObject mStoryBannerBase;

	/// <summary>
	/// ホーム画面のバナーを設定する.
	/// </summary>
	/// <param name="homeLayoutDto">ホームレイアウトDTO.</param>
	/// <param name="layoutId">レイアウトID.</param>
	/// <param name="layoutType">レイアウトの種類.</param>
	/// <param name="displayLabel">表示ラベル.</param>
	/// <param name="name">レイアウト名.</param>
	/// <param name="popupId">アイコンボタンのポップアップID.</param>
	/// <param name="IconImageUrl">アイコンボタンに使われる画像URL.</param>
	public IEnumerator SetHomeBanner(MHomeLayoutDto homeLayoutDto, int layoutId, int layoutType, string displayLabel, string name, int popupId, string IconImageUrl)
	{
		if (NewTabDao.PastReleaseStoryInfoList != null && NewTabDao.PastReleaseStoryInfoList.Count > 0)
		{
			int indexBanner = 0;

			// 過去のお届けリストの数だけループ
			foreach (PastReleaseStoryInfoDto dto in NewTabDao.PastReleaseStoryInfoList)
			{
				// Waiting on each month keeps the child names and the build order matched to the
				// list order.
				yield return StartCoroutine(CreateBanner(indexBanner, dto, homeLayoutDto, layoutId, layoutType, popupId));

				indexBanner++;
			}
		}

		// The table is repositioned one frame after the last month finishes, and it is
		// repositioned even when there are no months.
		yield return null;
		this.gameObject.transform.Find("Table").GetComponent<UITable>().Reposition();
	}

	/// <summary>
	/// バナーを作成.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="dto">Dto.</param>
	/// <param name="homeLayoutDto">ホームレイアウトDTO.</param>
	/// <param name="layoutId">レイアウトID.</param>
	/// <param name="layoutType">レイアウトの種類.</param>
	/// <param name="popupId">アイコンボタンのポップアップID.</param>
	private IEnumerator CreateBanner(int index, PastReleaseStoryInfoDto dto, MHomeLayoutDto homeLayoutDto, int layoutId, int layoutType, int popupId)
	{
		// Stories missing from master data are skipped, so a month's banner list can be shorter
		// than its story list or even empty.
		IList<MHomeLayoutBannerDto> storyList = new List<MHomeLayoutBannerDto>(dto.GstoryList.Count);

		foreach (StoryInfoDto storyInfoDto in dto.GstoryList)
		{
			MGstoryDto mGstoryDto = MasterDao.MGstoryDao.GetDto(storyInfoDto.GstoryId);

			if (mGstoryDto == null)
			{
				continue;
			}

			// Each banner is described by a dictionary with string values under the keys hlid, tid
			// and gsid, from which an MHomeLayoutBannerDto is built.
			Dictionary<string, object> dictionary = new Dictionary<string, object>();

			// ホームレイアウト
			dictionary.Add("hlid", homeLayoutDto.HomeLayoutId.ToString());

			// タイトルID
			dictionary.Add("tid", mGstoryDto.TitleId.ToString());

			// 物語ID
			dictionary.Add("gsid", storyInfoDto.GstoryId.ToString());

			storyList.Add(new MHomeLayoutBannerDto(dictionary));
		}

		// The month's heading comes from the Message.NewReleaseMonth format filled with the month
		// name.
		string displayLabel = string.Format(Message.NewReleaseMonth, dto.ReleaseMonthName);

		// 月ごとのストーリーレイアウトを作成.
		GameObject story2BaseLayout = (GameObject)Instantiate(Resources.Load("Prefabs/Scene/Home/Layout/Story2Base"));
		// Names are the one-based index padded to two digits: index 0 gives "01" and index 9 gives
		// "10".
		story2BaseLayout.name = (index + 1).ToString("00");
		story2BaseLayout.transform.parent = this.gameObject.transform.Find("Table");
		story2BaseLayout.transform.localPosition = new Vector3(0, 0, 0);
		story2BaseLayout.transform.localScale = new Vector3(1, 1, 1);

		// Banners are set with the story2base layout type and an empty name and icon URL.
		// SetLayoutData runs only after this coroutine has finished.
		yield return StartCoroutine(story2BaseLayout.GetComponent<Story2BaseContainer>().SetHomeBanner(layoutId, (int)HomeSceneController.E_HomeLayoutType.story2baseLayoutType, displayLabel, "", popupId, "", storyList));

		story2BaseLayout.GetComponent<Story2BaseContainer>().SetLayoutData(homeLayoutDto);
	}
}
