/*
 * Runs the title filter panel on the new tab. The first time the panel opens, it builds one toggle
 * button per title in NewTabDao.NewTitleList. It keeps the selected title IDs and an
 * exclude-exchanged flag, and on decide passes both to NewTabController.SetLayoutWithTitleFilter.
 * Awake caches the arrow tween, grid and colours from fixed child paths, and StartTask must create
 * selectedTitleIdList before any button is built or tapped. Opening hides the hamburger menu,
 * rotates the arrow and moves the banner and content panel; closing or deciding shows the menu
 * again, reverses the arrow and hides the panel. newTabController is looked up only when the panel
 * opens, so deciding depends on an earlier open.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class NewTabTitleFilterController : MonoBehaviour
{
	/// <summary>タイトル絞込みの背景のゲームオブジェクト.</summary>
	public GameObject FilterPanel;

	/// <summary>タイトル絞込みボタン.</summary>
	public GameObject TitleButtonBase;

	/// <summary>コンテンツの大枠.</summary>
	public GameObject HomeContentsPanel;

	/// <summary>タイトル絞り込みボタンが作成されているかどうか.</summary>
	private bool isTitleCreate = false;

	/// <summary>NewTabController.</summary>
	private NewTabController newTabController;

	/// <summary>タイトルリストグリッド.</summary>
	private Transform titleGrid;
	/// <summary>
	/// Cached component of titleGrid, read whenever the buttons are walked for a tap or a reset.
	/// </summary>
	private UIGrid titleUiGrid;

	/// <summary>
	/// フィルタリストが見えているかどうか.
	/// </summary>
	private bool isOpen = false;

	/// <summary>押したときに回転させる矢印.</summary>
	private TweenRotation arrowTween;

	/// <summary>交換済みを除外するかどうか判定.</summary>
	private bool isCheckNotExchange = false;

	/// <summary>現在選択中のタイトルIDリスト.</summary>
	private List<int> selectedTitleIdList;

	/// <summary>ボタンの色：白.</summary>
	private const string ColorCodeWhite = "#FFFFFF";
	/// <summary>
	/// Selected buttons use a blue sprite with a white label; unselected ones use a white sprite
	/// with a blue label.
	/// </summary>
	private Color colorWhite;
	/// <summary>ボタンの色：青.</summary>
	private const string ColorCodeBlue = "#212C7C";
	private Color colorBlue;

	/// <summary>ホーム画面の施策バナーのY座標.</summary>
	private const float HomeAnnounceBannerPosY = 475f;

	/// <summary>コンテンツのY座標.</summary>
	private const float ContentsPanelTopLimitPosY = 212f;

	/// <summary>タイトルフィルターのY座標.</summary>
	private const float TitleFilterTopLimitPosY = 296f;

	/// <summary>
	/// Awake.
	/// </summary>
	private void Awake()
	{
		isOpen = false;
		// These child paths are resolved once here, so renaming them in the prefab breaks later
		// taps and opens.
		arrowTween = transform.Find("FilterButton/Arrow").GetComponent<TweenRotation>();
		titleGrid = this.transform.Find("FilterPanel/ScrollPanel/Grid");
		titleUiGrid = titleGrid.GetComponent<UIGrid>();
		ColorUtility.TryParseHtmlString(ColorCodeWhite, out colorWhite);
		ColorUtility.TryParseHtmlString(ColorCodeBlue, out colorBlue);
	}

	/// <summary>
	/// Use this for initialization.
	/// </summary>
	private void Start()
	{
		StartTask();
	}

	/// <summary>
	/// 起動時の初期化処理
	/// </summary>
	public void StartTask()
	{
		selectedTitleIdList = new List<int>();
	}

	/// <summary>
	/// タイトルフィルタボタンのリストを作成
	/// </summary>
	/// <param name="titleList">タイトルリスト.</param>
	private void SetTitleButtonList(List<int> titleList)
	{
		// Titles missing from master data are skipped and get no button.
		int indexTitle = 0;

		foreach (int titleId in titleList)
		{
			MTitleDto mTitleDto = MasterDao.MTitleDao.GetDto(titleId);

			if (mTitleDto == null)
			{
				continue;
			}

			CreateTitleButton(indexTitle, mTitleDto);
			indexTitle++;
		}
	}

	/// <summary>
	/// タイトルボタンを作成.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="titleDto">TitleDto.</param>
	private void CreateTitleButton(int index, MTitleDto titleDto)
	{
		int titleId = titleDto.TitleId;
		string name = titleDto.Name;

		// タイトルボタンを作成
		var titleButtonObject = Instantiate(TitleButtonBase, titleGrid) as GameObject;
		// The button is named after its title ID, and OnTapTitleButton finds the tapped button by
		// matching this name.
		titleButtonObject.name = titleId.ToString();
		titleButtonObject.transform.localScale = new Vector3(1, 1, 1);
		titleButtonObject.transform.Find("Label").GetComponent<UILabel>().text = name;

		// すでに選択中の状態の場合は選択中のカラーに変更する
		if (selectedTitleIdList.Contains(titleId))
		{
			titleButtonObject.GetComponent<UISprite>().color = colorBlue;
			titleButtonObject.transform.Find("Label").GetComponent<UILabel>().color = colorWhite;
		}
		else
		{
			titleButtonObject.GetComponent<UISprite>().color = colorWhite;
			titleButtonObject.transform.Find("Label").GetComponent<UILabel>().color = colorBlue;
		}

		// コールバック.
		EventDelegate callback = new EventDelegate(this, "OnTapTitleButton");
		// The NGUI EventDelegate calls OnTapTitleButton by name. Binding parameter 0 to this
		// titleId means each button passes its own ID when clicked.
		callback.parameters[0].value = titleId;

		UIEventTrigger UIEventTrigger = titleButtonObject.GetComponent<UIEventTrigger>();
		UIEventTrigger.onClick.Add(callback);
	}

	/// <summary>
	/// OnTapTitleButton.called method by UIEventTrigger delegate
	/// </summary>
	public void OnTapTitleButton(int titleId)
	{
		// Toggles one title: if it is selected, the button with that name goes back to unselected
		// colours and the ID is removed; otherwise it turns blue and the ID is added. Example:
		// [3], tap 12 gives [3, 12], tap 12 again gives [3].
		foreach (Transform child in titleUiGrid.GetChildList())
		{
			if (selectedTitleIdList.Contains(titleId))
			{
				if (child.gameObject.name == titleId.ToString())
				{
					child.GetComponent<UISprite>().color = colorWhite;
					child.Find("Label").GetComponent<UILabel>().color = colorBlue;
					selectedTitleIdList.Remove(titleId);
				}
			}
			else
			{
				if (child.gameObject.name == titleId.ToString())
				{
					child.GetComponent<UISprite>().color = colorBlue;
					child.Find("Label").GetComponent<UILabel>().color = colorWhite;
					selectedTitleIdList.Add(titleId);
				}
			}
		}
	}

	/// <summary>
	/// タイトル絞り込みを開く
	/// </summary>
	public void OnTapTitleFilterButton()
	{
		if (newTabController == null)
		{
			newTabController = FindObjectOfType<NewTabController>();
		}

		// Buttons are built only once, so reopening keeps the same buttons and their selection.
		// The template is hidden afterwards so it is not shown as a button, and Reposition lays
		// the new children out in the grid.
		if (!isTitleCreate)
		{
			List<int> titleList = NewTabDao.NewTitleList;
			
			SetTitleButtonList(titleList);

			//タイトルボタンの作成が出来上がったら非表示にする
			TitleButtonBase.SetActive(false);

			titleGrid.GetComponent<UIGrid>().Reposition();

			isTitleCreate = true;
		}

		// isOpen turns this handler into a toggle. Opening plays the arrow tween in reverse and
		// closing plays it forward.
		if (!isOpen)
		{
			//ハンガーメニューを非表示
			HomeSceneController.Singleton().HideButtonGroupAndHideTopLink();

			//矢印を回転させる
			arrowTween.PlayReverse();

			//タイトル絞込みを表示
			FilterPanel.SetActive(true);

			isOpen = true;

			moveTitleFilterButton();

			// The title list scrolls back to its start on every open.
			FilterPanel.transform.Find("ScrollPanel").GetComponent<UIScrollView>().ResetPosition();
		}
		else
		{
			//ハンガーメニューを表示
			HomeSceneController.Singleton().ShowButtonGroupAndHideTopLink();

			//矢印を回転(逆)
			arrowTween.PlayForward();

			//タイトル絞込みを非表示
			FilterPanel.SetActive(false);

			isOpen = false;
		}
	}

	/// <summary>
	/// 交換済みを除外するかどうか判定.
	/// </summary>
	public void OnNotExchangeCheck()
	{
		// Only the flag and the checkbox sprite change here. The layout is filtered only when the
		// decide button is pressed.
		if (isCheckNotExchange)
		{
			isCheckNotExchange = false;
			transform.Find("FilterPanel/NotExchangeCheck").GetComponent<UISprite>().spriteName = "btn_check_off";
		}
		else
		{
			isCheckNotExchange = true;
			transform.Find("FilterPanel/NotExchangeCheck").GetComponent<UISprite>().spriteName = "btn_check_on";
		}
	}

	/// <summary>
	/// タイトル絞り込みの選択状態をリセットする
	/// </summary>
	public void OnResetButton()
	{
		// Reset clears the colours, the selection and the checkbox, but it does not reapply the
		// filter. The shown layout stays as it is until decide.
		if (titleUiGrid.GetChildList() != null)
		{
			foreach (Transform child in titleUiGrid.GetChildList())
			{
				child.Find("Label").GetComponent<UILabel>().color = colorBlue;
				child.GetComponent<UISprite>().color = colorWhite;
			}

			selectedTitleIdList.Clear();
		}

		// 交換済み除外の選択を解除
		isCheckNotExchange = false;
		transform.Find("FilterPanel/NotExchangeCheck").GetComponent<UISprite>().spriteName = "btn_check_off";
	}

	/// <summary>
	/// OnDecideButton.
	/// </summary>
	public void OnDecideButton()
	{
		// The live selection list is passed, and its contents are read at this point to build the
		// filtered result.
		newTabController.SetLayoutWithTitleFilter(selectedTitleIdList, isCheckNotExchange);

		// After the content changes, the home content scroll view goes back to its start.
		HomeContentsPanel.GetComponent<UIScrollView>().ResetPosition();

		//ハンガーメニューを表示
		HomeSceneController.Singleton().ShowButtonGroupAndHideTopLink();
		
		//矢印を回転(逆)
		arrowTween.PlayForward();

		//タイトル絞込みを非表示
		FilterPanel.SetActive(false);

		isOpen = false;
	}

	/// <summary>
	/// タイトルフィルタボタンの表示位置を移動する.フィルタが開かれたとき.
	/// </summary>
	/// <remarks>
	/// タイトル絞り込みボタンを画面外に移動する際、
	/// 施策バナーとコンテンツのパネルも移動するように変更
	/// </remarks>
	private void moveTitleFilterButton()
	{
		// Both objects are found by name anywhere in the scene.
		GameObject announceObj = GameObject.Find("Announce");
		GameObject contentsObj = GameObject.Find("ContentsPanel");
		
		// 施策バナーの位置を移動させる
		announceObj.transform.localPosition = new Vector3(announceObj.transform.localPosition.x, HomeAnnounceBannerPosY, announceObj.transform.localPosition.z);

		// コンテンツの位置を移動
		float movedContentPosY = contentsObj.transform.localPosition.y;
		// Content that is already at or above 212 stays put. Otherwise it moves up by the distance
		// from this object's y to 296, capped at 212. Example: content 100, filter 250, gives 146;
		// with filter 0 it would be 396, capped to 212.
		if (movedContentPosY < ContentsPanelTopLimitPosY)
		{
			movedContentPosY = contentsObj.transform.localPosition.y + (TitleFilterTopLimitPosY - transform.localPosition.y);
			movedContentPosY = movedContentPosY >= ContentsPanelTopLimitPosY ? ContentsPanelTopLimitPosY : movedContentPosY;
		}

		contentsObj.transform.localPosition = new Vector3(contentsObj.transform.localPosition.x, movedContentPosY, contentsObj.transform.localPosition.z);
	}
}
