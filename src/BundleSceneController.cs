/*
 * Shows the titles listed in BundleTitleDao.BundleTitleDic as a grid of buttons, and reorders them
 * by one of two sort orders picked from a pulldown. Awake finds the grid and pulldown, records
 * NEW_ARRIVAL as the sort in SessionData, hooks the pulldown's change event and starts StartTask.
 * StartTask waits for BundleTitleDao.Using, then builds two maps from title ID to grid position.
 * It then fills the pulldown and creates one button per title found in MTitleDao. GridSort moves
 * each button, matched by its numeric name, to its mapped position. Tapping a button saves its
 * title ID and opens the bundle popup.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class BundleSceneController : MonoBehaviour
{
    /// <summary> スクロールパネル </summary>
    [SerializeField]
    private Transform scrollPanel;

    /// <summary> 条件パネル </summary>
    [SerializeField]
    private Transform conditionPanel;

    /// <summary>
    /// Sort applied by GridSort; it is set in Awake and changed only by OnChangePullDown.
    /// </summary>
    private SORT currentSort;
    /// <summary>
    /// Parent of the cloned title buttons; GridSort reads its children and matches them by name.
    /// </summary>
    private Transform grid;
    private Transform sortPullDown;

    private LoadingPanel LoadingPanel;

    //! 発売順ソートのソート情報 <店頭ID,表示順>
    private Dictionary<int, int> releaseSortIndex;
    //! 更新順ソートのソート情報 <店頭ID,表示順>
    Dictionary<int, int> newArrivalSortIndex;

    /// <summary>
    /// Stored in SessionData as its int value under BUNDLE_SELECT_TITLE_SORT.
    /// </summary>
    public enum SORT
    {
        RELEASE, // 発売順
        NEW_ARRIVAL // 新着順
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    void Awake()
    {
        CommonSceneManager.AwakeScene(Message.BundleSceneName, SelectedFooterButtonType.BUNDLE);

        // スクロールパネルの中のGridを取得
        grid = scrollPanel.Find("TitleGrid");

        // ソート用プルダウン取得
        sortPullDown = conditionPanel.Find("SortPullDownBase/SortPullDown");

        // 保存されたソートを取得後、新着順で初期化する
        currentSort = (SORT)Enum.ToObject(typeof(SORT), SessionData.Get<int>(SessionDataKey.BUNDLE_SELECT_TITLE_SORT, (int)SORT.NEW_ARRIVAL));
		currentSort = SORT.NEW_ARRIVAL;
        SessionData.Set(SessionDataKey.BUNDLE_SELECT_TITLE_SORT, (int)currentSort);

        //ソート用プルダウンのコールバック登録
        EventDelegate.Add(sortPullDown.GetComponent<UIPopupList>().onChange, new EventDelegate.Callback(OnChangePullDown));


        // Loading and button building run in a coroutine, so Awake returns while
        // BundleTitleDao.Using is still in progress.
        StartCoroutine(StartTask());
    }

    /// <summary>
    /// 超重い処理なので、非同期で管理
    /// </summary>
    /// <returns></returns>
    private IEnumerator StartTask()
    {
        // バンドルが対象のタイトルの取得
        yield return StartCoroutine(BundleTitleDao.Using());

        // 発売順ソートの作成
        releaseSortIndex = new Dictionary<int, int>();
        // Only titles that MTitleDao knows get a release position, while the new-arrival map built
        // next covers every key of BundleTitleDic.
        releaseSortIndex = SetReleaseSortIndexBundle(BundleTitleDao.BundleTitleDic);
        // 新着順ソートの作成
        SetNewArrivalSortIndex();

        // ソート用プルダウンリスト設定
        SetPullDownList();

        // バンドルタイトルリストを画面にセット
        SetBundleTitleList();

        // Reuses a LoadingPanel already under the main camera; otherwise a new GameObject named
        // Loading is created to carry one.
        GameObject camera = GameObject.FindWithTag("MainCamera");
        Transform loadingPanelTransform = camera.transform.Find("LoadingPanel");
        GameObject loadingPanel = loadingPanelTransform != null ? loadingPanelTransform.gameObject : null;
        if (loadingPanel == null)
        {
            // ローディング画面出力設定
            GameObject loadingObject = new GameObject("Loading");
            LoadingPanel = loadingObject.AddComponent<LoadingPanel>();
        }
        else
        {
            LoadingPanel = loadingPanel.GetComponent<LoadingPanel>();
        }

        // Started only after both sort maps are filled and the buttons have been created and
        // sorted.
        StartCoroutine(CommonSceneManager.StartScene());

    }

    /// <summary>
    /// プルダウン選択肢の設定
    /// </summary>
    void SetPullDownList()
    {
        // The option order is new arrival, then release; OnChangePullDown tells them apart by
        // label text, not by position.
        UIPopupList popup = sortPullDown.GetComponent<UIPopupList>();
        // 選択肢リストの削除
        popup.Clear();
        // 新着順を選択肢リストの先頭に追加
        popup.AddItem(Message.NewArrivalSelectLabel);
        // 発売順を選択肢リストに追加
        popup.AddItem(Message.ReleaseSelectLabel);

        // 現在のソートをプルダウン（ラベル）に反映
        string sortString = string.Empty;
        if (currentSort == SORT.RELEASE)
        {
            sortString = Message.ReleaseSelectLabel;
        }
        else
        {
            sortString = Message.NewArrivalSelectLabel;
        }

        // With notify set to true the popup raises onChange, so OnChangePullDown runs here too,
        // before SetBundleTitleList has created any buttons.
        popup.Set(sortString, true);
    }

    /// <summary>
    /// バンドルタイトルリストを画面にセット
    /// </summary>
    void SetBundleTitleList()
    {
        // バンドル対象タイトルリストを取得
        IDictionary<int, string> dic = BundleTitleDao.BundleTitleDic;

        // Titles without an MTitleDto are skipped, so the grid can hold fewer buttons than the
        // dictionary has entries.
        foreach (KeyValuePair<int, string> pairs in dic)
        {
            // タイトルボタンを動的に生成する
            MTitleDto titleDto = MasterDao.MTitleDao.GetDto(pairs.Key);
            if (titleDto == null)
            {
                continue;
            }
            CreateTitleButton(titleDto, MasterDao.MTitleIntroductionLabelDao.GetDto(pairs.Key));
        }

        // 生成したタイトルボタンを現ソートでグリッドする
        GridSort();
    }

    /// <summary>
    /// タイトルボタン生成
    /// </summary>
    /// <param name="titleDto">タイトルの情報が入っているDto</param>
    void CreateTitleButton(MTitleDto titleDto, MTitleIntroductionLabelDto titleLabelDto)
    {
        // The template sits in the scroll panel, outside the grid; each clone is parented to the
        // grid and activated.
        GameObject titleButtonBase = scrollPanel.Find("TitleButtonBase").gameObject;

        // 生成
        GameObject titleObject = Instantiate(titleButtonBase, grid);
        // ボタン名はタイトルIDで管理
        titleObject.name = titleDto.TitleId.ToString();

        // Scale is reset to one after the clone is parented under the grid; the name set above is
        // what GridSort parses back to match sort entries.
        titleObject.transform.localScale = new Vector3(1f, 1f, 1f);
        titleObject.SetActive(true);

        // 説明ラベルの適用
        Transform labelBgSprite = titleObject.transform.Find("TitleTexture/IntroductionSprite");
        // Without an introduction label record the label sprite is hidden, so only labeled titles
        // show the colored band.
        if (titleLabelDto!=null)
        {
            labelBgSprite.gameObject.SetActive(true);
            labelBgSprite.GetComponent<UISprite>().color = titleLabelDto.BgColor;
            labelBgSprite.Find("Label").GetComponent<UILabel>().text = titleLabelDto.Label;
            labelBgSprite.Find("Label").GetComponent<UILabel>().color = titleLabelDto.TextColor;
        }
        else
        {
            labelBgSprite.gameObject.SetActive(false);
        }

        // 押された時のイベント結びつけ
        // 生成されるタイトルボタンごとにイベントを結びつける必要があるため、ここで行っている。
        EventDelegate onPress = new EventDelegate(this, "OnTapTitle");
        // 引数にタイトルIDを代入
        onPress.parameters[0].value = titleDto.TitleId;
        // The delegate names OnTapTitle as a string, so renaming that method would leave the click
        // unbound; its single parameter carries this button's title ID.
        UIEventTrigger eventTrigger = titleObject.transform.Find("Button").GetComponent<UIEventTrigger>();
        eventTrigger.onClick.Add(onPress);

        // タイトルロゴ画バージョン
        titleObject.AddComponent<LazyLoadTexture>().SetUrl(titleDto.ImgUrl, (Texture2D texture) =>
        {
            // テクスチャの反映
            titleObject.transform.Find("TitleTexture/Texture").GetComponent<UITexture>().mainTexture = texture;
        });

        // A second LazyLoadTexture loads the introduction image. Only this callback hides the
        // Loading indicator and starts the TweenAlpha fade, so the indicator stays until this
        // image arrives, whatever the state of the logo.
        titleObject.AddComponent<LazyLoadTexture>().SetUrl(titleDto.IntroImgUrl, (Texture2D texture) =>
        {
            // ロード表示の終了
            titleObject.transform.Find("TitleTexture/Loading").gameObject.SetActive(false);

            // テクスチャの反映
            titleObject.transform.Find("TitleTexture").GetComponent<UITexture>().mainTexture = texture;

            // アニメーションスクリプト
            titleObject.transform.Find("TitleTexture").GetComponent<TweenAlpha>().enabled = true;
        });

    }

    /// <summary>
    /// バンドルタイトルタップ時処理
    /// </summary>
    /// <param name="titleId">タイトルID</param>
    void OnTapTitle(int titleId)
    {
        // On every tap the open flag is reset to false and the selected title ID is saved to
        // SessionData before the popup is created.
        SessionData.Set(SessionDataKey.BUNDLEPOPUP_OPEN_FLAG, false);
        SessionData.Set(SessionDataKey.BUNDLE_SELECT_TITLE_ID, titleId);

		OpenBundleListPopup (titleId);
    }

	/// <summary>
	/// バンドルポップアップ開く処理
	/// </summary>
	/// <param name="titleId">タイトルID</param>
	private void OpenBundleListPopup(int titleId){
		// ポップアップの生成
		GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), null);
		popup.GetComponent<SeeMorePopup>().ShowSeeMoreBundlePopup(13,
			0, null, titleId);
	}

	/// <summary>
	/// プルダウン変更された時の動作
	/// </summary>
	public void OnChangePullDown()
	{
		// An empty selection is ignored, which leaves the label and the current sort unchanged.
		if (UIPopupList.current.value == string.Empty)
		{
			return;
		}

		// プルダウンのラベルを変更する
		sortPullDown.Find("Label").GetComponent<UILabel>().text = UIPopupList.current.value;

		// 現ソートを取得し、グリッドの並び替えを行う
		if (UIPopupList.current.value == Message.ReleaseSelectLabel)
		{
			currentSort = SORT.RELEASE;
		}
		else 
		{
			// Any label other than the release label selects NEW_ARRIVAL.
			currentSort = SORT.NEW_ARRIVAL;
		}
		GridSort();
	}

	/// <summary>
	/// 現ソートに従いグリッドの並び替えを行う
	/// </summary>
	private void GridSort()
	{
		UIGrid comp = grid.gameObject.GetComponent<UIGrid>();
		comp.sorting = UIGrid.Sorting.Custom;

		// If no map is chosen, the grid is left untouched and not repositioned.
		Dictionary<int, int> sortIndex = null;

		// 現ソートに応じて適用するソート順を取得
		if (currentSort == SORT.RELEASE)
		{
			sortIndex = releaseSortIndex;
		}
		else if(currentSort == SORT.NEW_ARRIVAL)
		{
			sortIndex = newArrivalSortIndex;
		}

		// ソート要素が存在した場合
		if (sortIndex != null)
		{
			// Each SetSiblingIndex shifts the other children, so the final order depends on the
			// order in which entries are applied. When positions are applied from 0 upward, each
			// move keeps the buttons already placed.
			foreach (KeyValuePair<int, int> pair in sortIndex)
			{
				foreach (Transform child in comp.GetChildList())
				{
					// Convert.ToInt32 throws on a child whose name is not an integer, so the grid
					// must hold only buttons named by title ID.
					if (Convert.ToInt32(child.name) == pair.Key)
					{
						child.SetSiblingIndex(pair.Value);
						break;
					}
				}
			}

			// 再表示
			comp.Reposition();
		}
	}

	/// <summary>
	/// Bundle画面用の発売順ソートリスト作成
	/// </summary>
	/// <returns>The release sort index bundle.</returns>
	/// <param name="dic">バンドル対象タイトルの辞書</param>
	Dictionary<int, int> SetReleaseSortIndexBundle( IDictionary<int,string> dic )
	{
		// Builds and returns a new map, which StartTask assigns to the field.
		Dictionary<int, int> releaseSortIndex = new Dictionary<int, int>();
		// バンドルが対象のタイトル情報リストを、MTitleから取得
		IList<MTitleDto> bundleTitleList = new List<MTitleDto>();
		foreach (var bundleTitleDto in dic)
		{
			MTitleDto titleDto = MasterDao.MTitleDao.GetDto(bundleTitleDto.Key);
			if (titleDto != null)
			{
				bundleTitleList.Add(titleDto);
			}
		}

		if (bundleTitleList != null)
		{
			// キーに店頭ID、値に発表日を格納した辞書Dictionary<店頭ID,発表日>を作成
			Dictionary<int, string> dictionary = new Dictionary<int, string>();
			foreach (MTitleDto titleDto in bundleTitleList)
			{
				// Keys come from dictionary keys, so each title ID is added once and Add does not
				// meet a duplicate.
				dictionary.Add(titleDto.TitleId, titleDto.ReleaseDate);
			}

			// ソート順を辞書に格納 <発表日が新しい順,店頭ID>
			int o_index = 0;

			// Sorting by ReleaseDate text in ascending order and then reversing gives descending
			// order. With value "b" for title 5 and "a" for title 7, title 5 gets position 0 and
			// title 7 gets position 1.
			List<KeyValuePair<int, string>> list = sortStringByValue(dictionary);
			list.Reverse();
			foreach (KeyValuePair<int, string> pair in list)
			{
				releaseSortIndex.Add(pair.Key, o_index++);
			}
		}
		return releaseSortIndex;
	}
	
	/// <summary>
	/// 新着順ソートリスト作成
	/// </summary>
	void SetNewArrivalSortIndex()
	{
		// Positions follow the dictionary's string values, largest first, and include keys without
		// an MTitleDto. The as cast below needs BundleTitleDic to be a Dictionary<int,string>
		// instance.
		newArrivalSortIndex = new Dictionary<int, int>();
		
		// 辞書を直接ソートできないのでキー配列を取ってソートをかける
		Dictionary<int, string> dictionary = BundleTitleDao.BundleTitleDic as Dictionary<int, string>;
		int sortIndex = 0;
		
		List<KeyValuePair<int, string>> list = sortStringByValue( dictionary );
		list.Reverse();
		foreach( KeyValuePair<int, string> pair in list )
		{
			newArrivalSortIndex.Add( pair.Key, sortIndex++ );
		}
	}
	
	/// <summary>
	/// 辞書のソートを行う
	/// </summary>
	/// <returns>ソートされた辞書</returns>
	/// <param name="dict">ソートする辞書</param>
	List<KeyValuePair<int, string>> sortStringByValue( Dictionary<int, string> dict )
	{
		// ソートはリスト内包で行う
		List<KeyValuePair<int,string>> list = new List<KeyValuePair<int, string>>(dict);
		
		// 値で比較
		list.Sort( delegate(KeyValuePair<int, string> kvp1, KeyValuePair<int, string> kvp2 )
		          {
			// string.Compare uses the current culture. List.Sort is not stable, so pairs with
			// equal values keep no guaranteed order.
			return string.Compare(kvp1.Value, kvp2.Value);
		});
		
		// Returns a new list; the dictionary passed in is not reordered.
		return list;
	}
}
