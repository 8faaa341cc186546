/*
 * Builds the skin selection screen. Awake sets up the scene, logs a screen view, finds the
 * template button and grid, and starts StartTask. StartTask waits for SkinDao.Using, then clones
 * the template once per skin into the grid and sorts the clones by name. It then hides the
 * template, finds or creates the loading panel and starts the common scene start. Each clone's
 * apply button calls OnTapApplyButton with its skin id and menu color.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スキンシーンのコントローラー
/// </summary>
public class SkinSceneController : MonoBehaviour {

	//スクロールビュー
	[SerializeField] Transform mScrollPanel;
	//テーブル
	Transform mGrid;
	//スキンのベース
	GameObject mSkinsButtonBase;

	/// <summary>
	/// ローディングパネル
	/// </summary>
	private LoadingPanel LoadingPanel;

	/// <summary>
	/// DataIndex : SortIndex を格納したディクショナリー
	/// </summary>
	private Dictionary<int, int> mDataSortIndex;

	/// <summary>
	/// The template and grid must be found before StartTask runs, since StartTask clones the
	/// template into the grid.
	/// </summary>
	private void Awake()
	{
		// Header, Footer の有無、 Footerボタンの押下状態
		CommonSceneManager.AwakeScene(Message.SkinSceneName, SelectedFooterButtonType.NONE, true);

		// スクリーンビューログを送信（非同期）
		StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ScreenView, "SkinScene", "", "", ""));

		// スキンのベースを取得
		mSkinsButtonBase = mScrollPanel.Find("SkinBase").gameObject;

		// テーブルを取得
		mGrid = mScrollPanel.Find("Grid");

		// 開始時の処理を実行
		StartCoroutine(StartTask());
	}

	private System.Collections.IEnumerator StartTask()
	{
		//スキンコンテンツを使用済みにする
		yield return StartCoroutine(SkinDao.Using());

		//スキンを格納
		SetSkinList();
		//表示ソート
		GridSort();

		//テンプレートを非表示
		mSkinsButtonBase.SetActive(false);

		// If the main camera has no LoadingPanel child, a new object named Loading is created with
		// a LoadingPanel component.
		GameObject camera = GameObject.FindWithTag("MainCamera");
		//ローディングパネル
		Transform loadingPanelTransform = camera.transform.Find("LoadingPanel");
		GameObject loadingPanel = loadingPanelTransform != null ? loadingPanelTransform.gameObject : null;
		if (loadingPanel == null)
		{
			GameObject node = new GameObject("Loading");
			this.LoadingPanel = node.AddComponent <LoadingPanel>();
		}
		else
		{
			this.LoadingPanel = loadingPanel.GetComponent<LoadingPanel>();
		}

		//ゲームシーンの開始処理を実行
		StartCoroutine (CommonSceneManager.StartScene ());
	}

	/// <summary>
	/// スキンを格納
	/// </summary>
	private void SetSkinList(){
		foreach(SkinDto skinData in SkinDao.SkinList){

			CreateSkinButton(skinData);
		}
	}
	/// <summary>
	/// スキンボタン作成
	/// </summary>
	void CreateSkinButton(SkinDto skinData){
		// スキンコンテンツの作成
		GameObject skinObject = Instantiate (mSkinsButtonBase, mGrid);
		// The name is the zero-padded sort number, which GridSort's alphabetic order goes by, so
		// "0009" sorts before "0010".
		skinObject.name = skinData.SortNo.ToString("0000");
		// Forces unit scale on each clone.
		skinObject.transform.localScale = new Vector3 (1f, 1f, 1f);

		// テンプレートを表示する
		skinObject.SetActive(true);

		//ラベルをセット
		skinObject.transform.Find("ApplyButton/Label").GetComponent<UILabel>().text = Message.ApplyLabel;
		skinObject.transform.Find("ContentHeader/Label").GetComponent<UILabel>().text = skinData.Name;
		//スキン適用ボタンタップ時のイベントを登録
		EventDelegate eventDel = new EventDelegate (this, "OnTapApplyButton");
		// Index 0 and 1 follow OnTapApplyButton's parameter order: skinId, then color.
		eventDel.parameters[0].value = skinData.SkinId;
		eventDel.parameters[1].value = skinData.MenuColor;
		UIEventTrigger triggerComponent = skinObject.transform.Find("ApplyButton").GetComponent<UIEventTrigger> ();
		triggerComponent.onClick.Add (eventDel);


		//画像をダウンロード.
		skinObject.AddComponent<LazyLoadTexture>().SetUrl(skinData.ImgFileName,(texture)=>{

			skinObject.transform.Find("SkinTexture/Loading").gameObject.SetActive(false);
			skinObject.transform.Find("SkinTexture").GetComponent<UITexture>().mainTexture = texture;
			skinObject.transform.Find("SkinTexture").GetComponent<TweenAlpha>().enabled = true;
		});

	}

	/// <summary>
	/// スキン適用ボタン押下ハンドル
	/// </summary>
	/// <param name="skinId">選択中のスキンID</param>
	private void OnTapApplyButton(int skinId ,string color){
		// Both values are written to PlayerPrefs before the header, footer and background refresh.
		PlayerPrefs.SetInt("skin_bg_name", skinId);
		PlayerPrefs.SetString("skin_color", color);

		//ヘッダーフッターを適用中のスキンカラーに変える.
		GameObject.Find("HeaderFooterPanel").GetComponent<HeaderFooterPanel>().SetColor();
		//backgroundのテクスチャを変更.
		GameObject.Find("WindowMargin").GetComponent<WindowMargin>().SetMaskTexture();
	}

	//スキンリストソート
	private void GridSort(){
		// Alphabetic sorting goes by the zero-padded names set in CreateSkinButton, and Reposition
		// lays the clones out in that order.
		UIGrid grid = mGrid.gameObject.GetComponent<UIGrid>(); 
		grid.sorting = UIGrid.Sorting.Alphabetic;
		grid.Reposition();
	}
}
