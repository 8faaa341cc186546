/*
 * Builds a home-screen feature block from grouped DTOs. SetFeatureLayout fills or removes the
 * header, then for each row key clones a one-, two- or three-column panel template, fills one
 * cloned cell per group, and moves the row under Table. Each cell whose group has list entries
 * gets a click delegate bound by name to ShowPopupSeeMore. That method routes on the group's
 * feature type to a popup, a scene load, a browser prompt or a web view. The panel templates are
 * destroyed only after every row exists, and layout is finished by re-anchoring the widget and
 * repositioning the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FeatureContainer : IHomeBanner
{
	/** ヘッダー */
	[SerializeField]
	private Transform ContentHeader;

	/** パネルタイプ：1列 */
	[SerializeField]
	private Transform Panel1Base;

	/** パネルタイプ：2列 */
	[SerializeField]
	private Transform Panel2Base;

	/** パネルタイプ：3列 */
	[SerializeField]
	private Transform Panel3Base;

	/// <summary> テーブル </summary>
	[SerializeField]
	private Transform Table;

	/// <summary> マージン用空間 </summary>
	[SerializeField]
	private Transform Margin;

	/// <summary>
	/// Static, so the scene-name map built in ShowPopupSeeMore's case 7 is created once and shared
	/// by every instance.
	/// </summary>
	static Dictionary<string, int> schemeNameDictionary;

	// Use this for initialization
	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
	}

	/// <summary>
	/// お知らせ欄表示の際、レイアウト設定
	/// </summary>
	/// <param name="homeLayoutId">ホーム画面レイアウトID</param>
	/// <param name="displayLabel">表示ラベル</param>
	/// <param name="featureGroupDtoList">表示しているお知らせ欄のエンティティリスト</param>
	/// <param name="featureDtoList">表示しているお知らせ欄のエンティティリストの、固有のDTO</param>
	public void SetFeatureLayout(int homeLayoutId, string displayLabel, string IconImageUrl, IDictionary<int, IList<MFeatureGroupDto>> featureGroupDtoList, IDictionary<int, IList<MFeatureListDto>> featureDtoList)
	{
		// An empty label removes the whole header rather than showing a blank one.
		if (displayLabel != string.Empty)
		{
			ContentHeader.transform.Find("Label").GetComponent<UILabel>().text = displayLabel;
		}
		else
		{
			Destroy(ContentHeader.gameObject);
		}

		// For a non-empty icon URL, the Icon child gets a UITexture fixed at 22 by 22 and its
		// UISprite is hidden; the texture is filled in later, when LazyLoadTexture's callback
		// delivers the image.
		if (IconImageUrl != string.Empty)
		{
			ContentHeader.Find("Icon").gameObject.AddComponent<UITexture>();
			ContentHeader.Find("Icon").gameObject.AddComponent<LazyLoadTexture>().SetUrl(
				IconImageUrl, 
				(Texture2D Icon) =>
				{
					ContentHeader.Find("Icon").GetComponent<UITexture>().mainTexture = Icon;
				});
			ContentHeader.Find("Icon").GetComponent<UITexture>().width = 22;
			ContentHeader.Find("Icon").GetComponent<UITexture>().height = 22;
			ContentHeader.Find("Icon").GetComponent<UISprite>().enabled = false;
		}

		int rowCnt = featureGroupDtoList.Count;
		// Rows are built in the dictionary's key order, and each key becomes that row object's
		// name.
		foreach (int rowNo in featureGroupDtoList.Keys)
		{
			SetColumnsLayout(featureGroupDtoList[rowNo], rowNo, featureDtoList);
		}

		// The templates are destroyed only after every row has been cloned from them, so they
		// never appear in the finished layout.
		Destroy(Panel1Base.gameObject);
		Destroy(Panel2Base.gameObject);
		Destroy(Panel3Base.gameObject);

		// Reparenting puts Margin last among Table's children, after the rows added above.
		Margin.transform.SetParent(Table);

		UIWidget widget = transform.GetComponent<UIWidget>();
		// Both anchors target the parent UITable at relative 0.5 with zero offset, which pins both
		// edges to the table's horizontal center; ResetAnchors and UpdateAnchors then apply the
		// change at once.
		widget.leftAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
		widget.leftAnchor.relative = 0.5f;
		widget.leftAnchor.absolute = 0;
		widget.rightAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
		widget.rightAnchor.relative = 0.5f;
		widget.rightAnchor.absolute = 0;

		widget.ResetAnchors();
		widget.UpdateAnchors();
		
		// Reposition lays out the newly added rows and the margin.
		Table.GetComponent<UITable>().Reposition();
	}

	/// <summary>
	/// 列レイアウト設定
	/// </summary>
	/// <param name="columnsList">展開先のリスト</param>
	/// <param name="rowNo">行インデックス</param>
	/// <param name="featureDtoList">DTOのリスト</param>
	private void SetColumnsLayout(IList<MFeatureGroupDto> columnsList, int rowNo, IDictionary<int, IList<MFeatureListDto>> featureDtoList)
	{
		GameObject target;
		// The column count picks the template: 1 uses Panel1Base, 2 uses Panel2Base, and any other
		// count, including 0 or more than 3, falls to Panel3Base; for example, a row of 3 groups
		// clones Panel3Base.
		switch (columnsList.Count)
		{
			case 1:
				target = Panel1Base.gameObject;
				break;
			case 2:
				target = Panel2Base.gameObject;
				break;
			default:
				target = Panel3Base.gameObject;
				break;
		}

		// The row is cloned under this object first so SetElements can fill it, then moved under
		// Table so the table lays it out.
		GameObject obj = Instantiate(target, transform);
		obj.name = rowNo.ToString();

		SetElements(obj, columnsList, columnsList.Count, featureDtoList);

		obj.transform.SetParent(Table);
	}

	/// <summary>
	/// 列レイアウトにオブジェクトを配置する。
	/// </summary>
	/// <param name="obj">親オブジェクト</param>
	/// <param name="dtoList">配置対象リスト</param>
	/// <param name="elementCnt">List中の要素数</param>
	/// <param name="featureDtoList">DTOのリスト</param>
	private void SetElements(GameObject obj, IList<MFeatureGroupDto> dtoList, int elementCnt, IDictionary<int, IList<MFeatureListDto>> featureDtoList)
	{
		// The "Base" child is a cell prototype: it is cloned once per group and destroyed after
		// the loop, leaving one cell per DTO.
		GameObject column = obj.transform.Find("Base").gameObject;
		foreach (MFeatureGroupDto dto in dtoList)
		{
			GameObject element = Instantiate(column, obj.transform);
			element.name = dto.SortNumber.ToString();
			GameObject bgTexture = element.transform.Find("BgTexture").gameObject;
			GameObject text = element.transform.Find("Text").gameObject;
			GameObject tapLabel = element.transform.Find("TapLabel").gameObject;
			GameObject colorSprite = element.transform.Find("ColorSprite").gameObject;

			// The background loads asynchronously; when the texture arrives it is assigned and the
			// TweenAlpha is enabled.
			if (dto.ImageFileName != string.Empty)
			{
				bgTexture.AddComponent<LazyLoadTexture>().SetUrl(dto.ImageFileName, (Texture2D texture) =>
				{
					bgTexture.GetComponent<UITexture>().mainTexture = texture;
					bgTexture.GetComponent<TweenAlpha>().enabled = true;
				});
			}

			text.GetComponent<UILabel>().text = dto.DisplayLabel;
			text.GetComponent<UILabel>().color = dto.CharacterColor;
			tapLabel.GetComponent<UILabel>().text = Message.FeatureTap;
			tapLabel.GetComponent<UILabel>().color = dto.CharacterColor;
			colorSprite.GetComponent<UISprite>().color = dto.BackgroundColor;

			// A missing GroupId key and an empty list are treated alike: the cell stays visible
			// but gets no click handler and no banner item.
			IList<MFeatureListDto> list = new List<MFeatureListDto>();
			if (featureDtoList.ContainsKey(dto.GroupId))
			{
				list = featureDtoList[dto.GroupId];
			}

			if (list.Count == 0)
			{
				continue;
			}

			// The delegate calls ShowPopupSeeMore by name, so parameter slots 0 to 4 must follow
			// that method's list, label, layoutId, popupId and typeId order; FeatureType becomes
			// typeId.
			EventDelegate eventDelegate = new EventDelegate(this, "ShowPopupSeeMore");
			eventDelegate.parameters[0].value = list;
			eventDelegate.parameters[1].value = dto.DisplayLabel;
			eventDelegate.parameters[2].value = dto.HomeLayoutId;
			eventDelegate.parameters[3].value = dto.PopupId;
			eventDelegate.parameters[4].value = dto.FeatureType;
			UIEventTrigger eventTrigger = bgTexture.GetComponent<UIEventTrigger>();
			eventTrigger.onClick.Add(eventDelegate);
			
			// HomeLayoutBannerItem goes on the same object as the trigger, where ShowPopupSeeMore
			// reads it back through UIEventTrigger.current.
			bgTexture.AddComponent<HomeLayoutBannerItem>().Init(dto,
				this ,HomeSceneController.E_HomeLayoutType.featureStoryLayoutType);
		}

		Destroy(column);
	}

	/// <summary>
	/// 「もっと見る」ポップアップ表示
	/// </summary>
	/// <param name="list">一覧</param>
	/// <param name="label">ボタン名</param>
	/// <param name="layoutId">ホーム画面レイアウトID</param>
	/// <param name="popupId">ポップアップID</param>
	/// <param name="typeId">処理分岐ID</param>
	public void ShowPopupSeeMore(IList<MFeatureListDto> list, string label, int layoutId, int popupId, int typeId)
	{
		// The banner item is looked up on the object that raised the current click, so this method
		// expects to run from a UIEventTrigger callback.
		HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto,
			UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());
		// Line breaks in the label are stripped before it is passed to the See More popup.
		string _label = label.Replace(Environment.NewLine, string.Empty);
		var _list = list;
		// Only the first entry's ActionData drives cases 2 to 7; SetElements wires the click only
		// for non-empty lists.
		string action_data = _list[0].ActionData;
		// typeId values outside 1 to 7 do nothing.
		switch (typeId)
		{
			case 1:
				GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"));
				popup.GetComponent<SeeMorePopup>().ShowSeeMoreFeaturePopup(_list, _label, popupId);
				break;
			case 2:
				// Cases 2 to 4 need ActionData to be an integer string, since int.Parse throws
				// otherwise; for example, "12" stores chapter 12 before StoryScene loads.
				SessionData.Set(SessionDataKey.STORY_CHAPTER_ID, int.Parse(action_data));
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
				break;
			case 3:
				SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, int.Parse(action_data));
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
				break;
			case 4:
				GameObject Controller = GameObject.Find("Controller");
				HomeSceneController homeScene = Controller.GetComponent<HomeSceneController>();
				homeScene.ShowPopupStoryDetail(int.Parse(action_data));
				break;
			case 5:
				MessagePopup.Format messageFormat = new MessagePopup.Format();
				// The URL opens only after the user answers Yes, and both buttons close the popup
				// first.
				messageFormat.SetButton(Message.Yes, () =>
				{
					CommonPopupManager.ClosePopup();
					Application.OpenURL(action_data);
				}, Message.No, () =>
				{
					CommonPopupManager.ClosePopup();
				});
				CommonPopupManager.ShowSmallPopupMessage(
					Message.ExternalBrowserMessage,
					null,
					20,
					messageFormat, false, false, "[0e1438]");
				break;
			case 6:
				GameObject WebPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"));
				WebPopup.GetComponent<WebViewPopup>().SetUrl(action_data);
				break;
			case 7:
				if (action_data != null)
				{
					if (schemeNameDictionary == null)
					{
						// Built lazily on the first case-7 tap; the numbers only index the switch
						// below.
						schemeNameDictionary = new Dictionary<string, int>()
						{
							{ "HomeScene", 0 },
							{ "MyPageScene", 1 },
							{ "BookshelfScene", 2 },
							{ "TitleListScene", 3 },
							{ "VoteHomeScene", 4 },
							{ "VoteOfficeScene", 5 },
							{ "VoteRankingScene", 6 },
							{ "MyRoomScene", 7 },
							{ "GachaEventListScene", 8 },
						};
					}
					// シーン遷移
					int processId;
					// Names missing from the map are ignored, so an unknown ActionData loads
					// nothing.
					if (schemeNameDictionary.TryGetValue(action_data, out processId))
					{
						switch (processId)
						{
							//　HomeScene
							case 0:
								StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
								break;

							// MyPageScene
							case 1:
								StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyPageScene));
								break;

							// BookshelfScene
							case 2:
								StartCoroutine(CommonSceneManager.LoadScene(SceneName.BookshelfScene));
								break;

							// TitleListScene
							case 3:
								// The TitleListScene entry loads SearchTop, not a scene of the
								// same name.
								StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
								break;

							// VoteHomeScene
							case 4:
								// Vote keys are cleared and then set from HomeDao.MVoteEventDto,
								// so VoteHomeScene reads these values rather than earlier ones.
								SessionData.Delete(SessionDataKey.VOTE_ID);
								SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
								SessionData.Set(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
								SessionData.Set(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
								StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
								break;

							// VoteOfficeScene
							case 5:
								StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteOfficeScene));
								break;

							// VoteRankingScene
							case 6:
								StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteRankingScene));
								break;

							// MyRoomScene
							case 7:
								StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
								break;
							
							// Gacha
							case 8:
								// The display tab is stored in session before the load so
								// GachaEventListScene can read it.
								SessionData.Set(SessionDataKey.GACHA_EVENT_LIST_SCENE_DISPLAY_TAB, GachaEventListSceneController.TAB.ACTIVE);
								StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventListScene));
								break;
						}
					}
				}
				break;
		}
		 
	}
}
