/*
 * Builds a scrolling list of campaign title buttons in either the main grid or a slide-up loto
 * panel, chosen by the CAMPAIGNLOTO_OPEN_FLAG session flag, which StartTask, SetCampaignTitleList
 * and CreateTitleButton each reread. Awake, OntapLotoButton and OntapCloseLotoButton set that flag
 * before a rebuild runs. StartTask then waits for CampaignTitleDao to load, computes the release
 * and new-arrival sort maps, fills the pull-down, creates the buttons and starts the scene. Each
 * sort map gives a title ID its sibling position, which GridSort applies to the main grid. Tapping
 * a title records a view time in permanent data, which hides its New mark, and opens the campaign
 * popup.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using SolteDor;

public class CampaignSceneController : MonoBehaviour {

	[SerializeField]
	private Transform scrollPanel;

	[SerializeField]
	private Transform conditionPanel;

	[SerializeField]
	private Transform lotoPanel;
	// ソートモード用
	public enum SORT {
		RELEASE,
		NEW_ARRIVAL,
	}
	// 選択中ソート
	private SORT currentSort;
	// グリッド
	private Transform grid;
	// ソート用プルダウン
	private Transform sortPullDown;

	/// <summary>
	/// Holds the buttons while the loto flag is set; GridSort never sorts this grid.
	/// </summary>
	private Transform lotoGrid;

	// ロード表示用パネル
	private LoadingPanel LoadingPanel;

	// 発売日順のソートインデックス配列
	Dictionary<int, int> releaseSortIndex;
	// 新着順のソートインデックス
	Dictionary<int, int> newArrivalSortIndex;

	/// <summary>
	/// The pull-down handler is registered either way. With the loto flag set, only the loto panel
	/// is opened, and LotoOpen builds the list later. Otherwise StartTask builds the main list.
	/// </summary>
	private void Awake() {
		CommonSceneManager.AwakeScene( Message.CampaignSceneName, SelectedFooterButtonType.NONE );

		grid = scrollPanel.Find( "TitleGrid" );
		sortPullDown = conditionPanel.Find( "SortPullDownBase/SortPullDown" );
		lotoGrid = lotoPanel.Find("ScrollPanel/TitleGrid");
		lotoPanel.Find("TitleLabel").GetComponent<UILabel>().text = Message.TitleListLabel;
		// The panel starts hidden; only OntapLotoButton shows it again.
		lotoPanel.gameObject.SetActive(false);

		// 選択中ソートの取得(デフォは新着順)
		this.currentSort = (SORT)Enum.ToObject( typeof( SORT ), SessionData.Get<int>( SessionDataKey.CAMPAIGN_SELECT_TITLE_SORT, ( int )SORT.NEW_ARRIVAL ) );

		// When the scene is re-entered with the loto flag still set, the loto panel is reopened.
		// The list is built later by LotoOpen, after its 0.3 s slide.
		if (SessionData.Get<bool>(SessionDataKey.CAMPAIGNLOTO_OPEN_FLAG)) {
			OntapLotoButton();
			EventDelegate.Add( sortPullDown.GetComponent<UIPopupList>().onChange, OnChangePullDown );

			// A pending web-view request is consumed once: the flag is cleared and the URL deleted
			// before the popup opens, so entering the scene again does not repeat it.
			if( SessionData.Get<int>( SessionDataKey.WEBVIEW_POPUP_FLAG, 0 ) == 1 ) {
				SessionData.Set<int>( SessionDataKey.WEBVIEW_POPUP_FLAG, 0 );
				var url = SessionData.Get<string>( SessionDataKey.WEBVIEW_URL );
				SessionData.Delete( SessionDataKey.WEBVIEW_URL );

				var go = CommonPopupManager.ShowPopup( Resources.Load<GameObject>( "Prefabs/Popup/WebViewPopup" ), null );
				go.GetComponent<WebViewPopup>().SetUrl( url );
			}
		}else {
			if (SessionData.Get<int>( SessionDataKey.WEBVIEW_POPUP_FLAG, 0 ) == 1 ) {
				int displayNum = SessionData.Get<int>( SessionDataKey.CAMPAIGNPOPUP_SELECT_DISPLAY_MODE, 0 );
				int select_titleId = SessionData.Get<int>( SessionDataKey.CAMPAIGN_SELECT_TITLE_ID, 0 );
				// Reopens one campaign popup per mode from 1 to the stored count before the web
				// view; with a count of 0 none open. In this branch currentSort keeps its stored
				// value.
				for (int i = 1; i <= displayNum; i++) {
					OpenCampaignListPopup( select_titleId, i );
				}

				SessionData.Set<int>( SessionDataKey.WEBVIEW_POPUP_FLAG, 0 );
				var url = SessionData.Get<string>( SessionDataKey.WEBVIEW_URL );
				SessionData.Delete( SessionDataKey.WEBVIEW_URL );

				var go = CommonPopupManager.ShowPopup( Resources.Load<GameObject>( "Prefabs/Popup/WebViewPopup" ), null );
				go.GetComponent<WebViewPopup>().SetUrl( url );

			} else {
				// Without a pending web view the sort is reset to new-arrival and saved, so
				// outside the loto and web-view paths the list opens in new-arrival order.
				currentSort = SORT.NEW_ARRIVAL;
				SessionData.Set<int>( SessionDataKey.CAMPAIGN_SELECT_TITLE_SORT, ( int )currentSort );
			}
			EventDelegate.Add( sortPullDown.GetComponent<UIPopupList>().onChange, OnChangePullDown );
			StartCoroutine(StartTask());
		}

	}

	// プルダウン初期化
	void SetPullDownList() {
		// 項目追加
		UIPopupList pullDown = sortPullDown.GetComponent<UIPopupList>();
		// Cleared first because StartTask, and so this method, runs again on every loto open and
		// close.
		pullDown.Clear();
		pullDown.AddItem( Message.NewArrivalSelectLabel );
		pullDown.AddItem( Message.ReleaseSelectLabel );

		// デフォルト表示
		string label = string.Empty;
		// Any sort other than RELEASE shows the new-arrival label.
		if (this.currentSort == SORT.RELEASE)
			label = Message.ReleaseSelectLabel;
		else
			label = Message.NewArrivalSelectLabel;

		// 選択項目設定
		pullDown.Set( label, true );
	}

	// ボタン作成
	void SetCampaignTitleList() {
		// セッションに格納した作品IDリスト
		IDictionary<int, string> dic = CampaignTitleDao.CampaignTitleDic;

		// キャンペーンが配布されている作品数分ボタンを作成する
		foreach (var item in dic) {
			MTitleDto titleDto = MasterDao.MTitleDao.GetDto( item.Key );
			// Titles missing from the master data get no button. The new-arrival map still lists
			// their IDs, but GridSort finds no child for them and skips them.
			if (titleDto == null) {
				continue;
			}
			CreateTitleButton( titleDto, MasterDao.MTitleIntroductionLabelDao.GetDto( item.Key ), item.Value );
		}

		// 初期ソート
		if (SessionData.Get<bool>(SessionDataKey.CAMPAIGNLOTO_OPEN_FLAG)) {
			// The loto grid is only repositioned; neither sort map is applied to it.
			this.lotoGrid.gameObject.GetComponent<UIGrid>().sorting = UIGrid.Sorting.Custom;
			this.lotoGrid.gameObject.GetComponent<UIGrid>().Reposition();
		}else {
			GridSort();
		}
		
	}

	// 作品用ボタン作成
	private void CreateTitleButton(MTitleDto titleDto, MTitleIntroductionLabelDto titleLabelDto, string releaseDate) {

		// ボタンオブジェクトの作成
		GameObject titleObject;
		GameObject titleButtonBase;
		// The template and the parent grid both follow the loto flag, so buttons land in whichever
		// list is being built.
		if (SessionData.Get<bool>(SessionDataKey.CAMPAIGNLOTO_OPEN_FLAG)) {
			titleButtonBase = lotoPanel.Find("ScrollPanel/TitleButtonBase").gameObject;
			titleObject = Instantiate( titleButtonBase , lotoGrid);
		}else {
			titleButtonBase = scrollPanel.Find( "TitleButtonBase" ).gameObject;
			titleObject = Instantiate( titleButtonBase , grid);
		}

		// 最新作で表示するタイトルNewマークを非表示に設定しておく
		var newMark = titleObject.transform.Find( "TitleTexture/IntroductionSprite/NewMark" );
		newMark.gameObject.SetActive( false );

		// 発売日
		var StartDate = DateTime.Parse( releaseDate ).ToUniversalTime();
		// Both times become whole seconds since the Unix epoch, cast to uint.
		var releaseDateToTimeSpan = StartDate - new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );

		// 現在の時間(NewMark用)
		var nowDateToInt = (uint)( DateTime.UtcNow - DateTime.SpecifyKind( new DateTime( 1970, 1, 1 ), DateTimeKind.Utc ) ).TotalSeconds;
		uint relealseDateToInt = ( uint )releaseDateToTimeSpan.TotalSeconds;

		// キャンペーン見たらもうNewマークは出さない
		if (VCPermanentData.HasKeyAndNullOrEmptyCheck( string.Format( "OPEN_CAMPAING_TITLE_ID_{0}", titleDto.TitleId.ToString() ) )) {
			// The stored value is the seconds figure OnTapTitle wrote. If it is at least the
			// release seconds, the stored time replaces the release time for the seven-day check,
			// and the key stays, which keeps the mark hidden. A newer release deletes the key so
			// the mark can return.
			int openTitle = Convert.ToInt32( VCPermanentData.GetData( string.Format( "OPEN_CAMPAING_TITLE_ID_{0}", titleDto.TitleId.ToString() ) ) );
			if (openTitle >= releaseDateToTimeSpan.TotalSeconds) {
				relealseDateToInt = ( uint )openTitle;
			} else {
				VCPermanentData.Delete( string.Format( "OPEN_CAMPAING_TITLE_ID_{0}", titleDto.TitleId.ToString() ) );
			}
		}
		// 7日以内の作品に関してはNewマーク表示
		if ((nowDateToInt - relealseDateToInt) < 604800u) {
			if (!VCPermanentData.HasKeyAndNullOrEmptyCheck( string.Format( "OPEN_CAMPAING_TITLE_ID_{0}", titleDto.TitleId.ToString() ) )) {
				newMark.gameObject.SetActive( true );
			}
		}

		// テクスチャ情報の設定
		titleObject.name = titleDto.TitleId.ToString();
		// The object name set above is the title ID, which GridSort parses back with
		// Convert.ToInt32 to match each button to its sort position.
		titleObject.transform.localScale = new Vector3( 1, 1, 1 );
		titleObject.SetActive( true );
		// 作品紹介文のテクスチャとして使用する
		var titleLabelSprite = titleObject.transform.Find( "TitleTexture/IntroductionSprite" );
		// ラベル設定
		if (titleLabelDto != null) {
			titleLabelSprite.gameObject.SetActive( true );
			titleLabelSprite.GetComponent<UISprite>().color = titleLabelDto.BgColor;
			titleLabelSprite.Find( "Label" ).GetComponent<UILabel>().text = titleLabelDto.Label;
			titleLabelSprite.Find( "Label" ).GetComponent<UILabel>().color = titleLabelDto.TextColor;
		} else {
			titleLabelSprite.gameObject.SetActive( false );
		}

		// ボタン押下時にメッセージを登録
		if (titleDto.TitleId == MasterDao.MCommonTitleId) {
			// The common title ID opens the loto panel instead of a campaign popup.
			var evt = new EventDelegate(this, "OntapLotoButton");
			var eventTrigger = titleObject.transform.Find( "Button" ).GetComponent<UIEventTrigger>();
			eventTrigger.onClick.Add( evt );
		}else {
			// EventDelegate binds by method name, and the three parameters fill OnTapTitle's
			// arguments in order. The second is whichever time the seven-day check used: the
			// release time or a later stored view time.
			var evt = new EventDelegate( this , "OnTapTitle" );
			evt.parameters[0].value = titleDto.TitleId;
			evt.parameters[1].value = relealseDateToInt;
			evt.parameters[2].value = newMark;
			var eventTrigger = titleObject.transform.Find( "Button" ).GetComponent<UIEventTrigger>();
			eventTrigger.onClick.Add( evt );
		}
		

		var thumbnail = titleObject.transform.Find( "TitleTexture/Texture" );
		var introductionText = titleObject.transform.Find( "TitleTexture" );

		// サムネイル設定
		titleObject.AddComponent<LazyLoadTexture>().SetUrl( titleDto.ImgUrl , texture => {
			thumbnail.GetComponent<UITexture>().mainTexture = texture;
		} );
		// 作品紹介文読み込み
		titleObject.AddComponent<LazyLoadTexture>().SetUrl( titleDto.IntroImgUrl, texture => {
			// When the intro image arrives, its loading indicator is hidden and the TweenAlpha
			// fade on the texture is enabled.
			titleObject.transform.Find( "TitleTexture/Loading" ).gameObject.SetActive( false );
			introductionText.GetComponent<UITexture>().mainTexture = texture;
			introductionText.GetComponent<TweenAlpha>().enabled = true;
		} );
	}

	/// <summary>
	/// Stores the given seconds under the title's view key. The next build then finds a value at
	/// least equal to the release time and keeps the mark hidden until a newer release. Opens the
	/// popup in mode 1 with no filter.
	/// </summary>
	private void OnTapTitle(int titleId, uint releaseDateToTimeSpan , Transform newMark) {
		// CampaignPopupにてフィルターをかけずに開く
		SessionData.Set<bool>( SessionDataKey.CAMPAIGNPOPUP_OPEN_FLAG, false );
		// タイトルIDをセッションへ保存
		SessionData.Set<int>( SessionDataKey.CAMPAIGN_SELECT_TITLE_ID, titleId );
		// easterMarkを２重に出さないために最新作で表示している方を消す
		newMark.gameObject.SetActive( false );
		//　作品紹介読み込みをみたらnewMark ほっとく 
		VCPermanentData.SetData( string.Format( "OPEN_CAMPAING_TITLE_ID_{0}", titleId.ToString() ) , releaseDateToTimeSpan.ToString() );

		OpenCampaignListPopup( titleId );
	}

	/// <summary>
	/// The flag is set before LotoOpen starts, so the StartTask it runs loads the loto data and
	/// builds into lotoGrid.
	/// </summary>
	private void OntapLotoButton() {
		lotoPanel.gameObject.SetActive(true);
		SessionData.Set<bool>(SessionDataKey.CAMPAIGNLOTO_OPEN_FLAG, true);//新キャンペーンシーン用確認フラグセット
		StartCoroutine(LotoOpen());
		
		
	}

	/// <summary>
	/// The flag is cleared at once, well before LotoClose's StartTask runs after the 0.3 s slide,
	/// so that rebuild loads the main data into the main grid.
	/// </summary>
	public void OntapCloseLotoButton() {
		StartCoroutine(LotoClose());
		CampaignReset();
		SessionData.Set<bool>(SessionDataKey.CAMPAIGNLOTO_OPEN_FLAG, false);//新キャンペーンシーン用確認フラグセット
	}

	/// <summary>
	/// Slides the loto panel from y -854 to 0 over 0.3 s using a temporary TweenPosition, which is
	/// removed once the wait ends.
	/// </summary>
	private IEnumerator LotoOpen() {
		Transform mImgContainer = this.lotoPanel.transform;

		TweenPosition lotoTween = mImgContainer.gameObject.AddComponent<TweenPosition>();

		lotoTween.from = new Vector3(0, -854, 0);
		lotoTween.to = new Vector3(0, 0, 0);
		lotoTween.duration = 0.3f;

		yield return new WaitForSeconds(lotoTween.duration);

		Destroy(lotoTween);

		// The main grid stays empty until LotoClose rebuilds it.
		NGUITools.DestroyChildren(this.grid);

		StartCoroutine(StartTask());
	}
	/// <summary>
	/// Mirrors LotoOpen: slides the panel down, removes the loto buttons and hides the panel before
	/// StartTask rebuilds the main list.
	/// </summary>
	private IEnumerator LotoClose() {
		Transform mImgContainer = this.lotoPanel.transform;

		TweenPosition lotoTween = mImgContainer.gameObject.AddComponent<TweenPosition>();

		lotoTween.from = new Vector3(0, 0, 0);
		lotoTween.to = new Vector3(0, -854, 0);
		lotoTween.duration = 0.3f;

		yield return new WaitForSeconds(lotoTween.duration);

		Destroy(lotoTween);

		NGUITools.DestroyChildren(this.lotoGrid);
		this.lotoPanel.gameObject.SetActive(false);

		StartCoroutine(StartTask());

	}

	// キャンペーンポップアップ表示
	private void OpenCampaignListPopup(int titleId , int mode = 1) {
		// ローディング準備
		if (this.LoadingPanel == null) {
			// Awake's web-view branch calls this before StartTask has assigned LoadingPanel, so a
			// panel is created on demand.
			var loadingObj = new GameObject( "Loading" );
			this.LoadingPanel = loadingObj.AddComponent<LoadingPanel>();
		}

		// ローディング表示
		this.LoadingPanel.Visible();
		this.LoadingPanel.gameObject.GetComponent<UIPanel>().depth = 500;

		// ポップアップ表示
		var campaignPopup = CommonPopupManager.ShowPopup( Resources.Load<GameObject>( "Prefabs/Popup/CampaignPopup" ) ,
			() => { this.LoadingPanel.Invisibul(); } );
		// The popup's close callback hides the loading panel shown above.
		campaignPopup.GetComponent<CampaignPopup>().ShowCampaignPopup(titleId , mode );
	}

	public void OnChangePullDown() {
		// プルダウンの値が未選択なら処理を行わない
		if (UIPopupList.current.value == string.Empty) {
			return;
		}

		// プルダウン部分の表示を同期させておく
		sortPullDown.Find( "Label" ).GetComponent<UILabel>().text = UIPopupList.current.value;

		// 現在選択中のソートタイプを保持
		if (UIPopupList.current.value == Message.ReleaseSelectLabel) {
			this.currentSort = SORT.RELEASE;
		}
		else {
			this.currentSort = SORT.NEW_ARRIVAL;
		}

		// 並び替え
		GridSort();
	}

	private IEnumerator StartTask() {
		// Every step below reads CampaignTitleDic, so each must wait until Using has loaded the
		// loto or main title set for the current flag.
		yield return StartCoroutine( CampaignTitleDao.Using( SessionData.Get<bool>(SessionDataKey.CAMPAIGNLOTO_OPEN_FLAG) ) );
		// 発売日順ソートインデックス取得
		releaseSortIndex = new Dictionary<int, int>();
		releaseSortIndex = SetReleaseSortIndexCampaign( CampaignTitleDao.CampaignTitleDic );

		// 新着順ソートインデックス取得
		SetNewArrivalSortIndex();


		// プルダウンの初期化
		SetPullDownList();

		// 作品はかたはボタン作成
		SetCampaignTitleList();

		// ロード表示用の準備
		// 外部からのアクセスに対応できるように、LoadingPanelを生成・取得する
		var camera = GameObject.FindWithTag( "MainCamera" );
		// LoadingPanel is reassigned here even if OpenCampaignListPopup already made one. A
		// LoadingPanel child of the main camera is reused; otherwise a new object is created.
		var loadingPanelTransform = camera.transform.Find( "LoadingPanel" );
		var loadingPanel = loadingPanelTransform != null ? loadingPanelTransform.gameObject : null;

		if (loadingPanel == null) {
			var loadingObj = new GameObject( "Loading" );
			this.LoadingPanel = loadingObj.AddComponent<LoadingPanel>();
		} else {
			this.LoadingPanel = loadingPanel.GetComponent<LoadingPanel>();
		}

		StartCoroutine(CommonSceneManager.StartScene());

	}

	private void GridSort() {
		UIGrid gridSetting = grid.gameObject.GetComponent<UIGrid>();
		gridSetting.sorting = UIGrid.Sorting.Custom;

		// ソートの方を見て、表示順序のディクショナリを選択する
		Dictionary<int, int> sortIndex = null;
		if (currentSort == SORT.RELEASE) {
			sortIndex = releaseSortIndex;
		} else if (currentSort == SORT.NEW_ARRIVAL) {
			sortIndex = newArrivalSortIndex;
		}

		// sortIndex is null only before StartTask has built the maps.
		if (sortIndex != null) {
			// Entries were added with positions 0, 1, 2… in sorted order and are applied in that
			// order; each SetSiblingIndex(k) leaves positions 0 to k settled. Example: children
			// [5,3,9] with {9:0,3:1,5:2} give [9,5,3], then [9,3,5]; 5 already sits at 2.
			foreach (KeyValuePair<int, int> pair in sortIndex) {
				foreach (Transform child in gridSetting.GetChildList()) {
					// タイトルリストにある作品子は作品ID順に並んでいるため、差分分だけ位置を更新していくだけで正しいソートになる
					if (Convert.ToInt32( child.name ) == pair.Key) {
						child.SetSiblingIndex( pair.Value );
						break;
					}
				}
			}
			// 位置情報をもとにして表示更新
			gridSetting.Reposition();
		}
	}

	// 発売日順のソートインデックスを作成する
	private Dictionary<int, int> SetReleaseSortIndexCampaign(IDictionary<int, string> dic) {
		// サーバからの配布時点ではソートされているため、そこから作品IDを配列に格納しておく
		Dictionary<int, int> tmpReleaseSortIndex = new Dictionary<int, int>();
		IList<MTitleDto> titleList = new List<MTitleDto>();

		// Only titles found in the master data get a release position.
		foreach (var title in dic) {
			MTitleDto titleDto = MasterDao.MTitleDao.GetDto( title.Key );
			if (titleDto != null) {
				titleList.Add( titleDto );
			}
		}

		if (titleList != null) {
			// 作品ID順になっているので、一旦発売日の情報を整える
			Dictionary<int, string> releaseDates = new Dictionary<int, string>();
			foreach (var title in titleList) {
				releaseDates.Add( title.TitleId, title.ReleaseDate );
			}

			// 発売日でソート
			int index = 0;
			// Sorts master ReleaseDate strings ascending with culture-aware String.Compare, then
			// reverses them, so the string ordering last gets position 0.
			List<KeyValuePair<int, string>> sortedDic
				= sortStringByValue( ( Dictionary<int, string> )releaseDates );
			sortedDic.Reverse();
			foreach (var title in sortedDic) {
				tmpReleaseSortIndex.Add( title.Key, index++ );
			}
		}

		return tmpReleaseSortIndex;
	}

	private void SetNewArrivalSortIndex() {
		// サーバからの配布時点ではソートされているため、ソート後の作品情報のみを格納する
		newArrivalSortIndex = new Dictionary<int, int>();

		// The cast requires CampaignTitleDic to be a Dictionary<int, string>; otherwise dic is
		// null and the list copy in sortStringByValue throws.
		Dictionary<int, string> dic = CampaignTitleDao.CampaignTitleDic as Dictionary<int, string>;

		int index = 0;
		// Orders titles by the dictionary's own strings, the values CreateTitleButton parses as
		// release dates, in descending order. Unlike the release map, this one includes titles
		// absent from the master data.
		List<KeyValuePair<int, string>> sortedDic =
			sortStringByValue( dic );
		sortedDic.Reverse();

		foreach (var title in sortedDic) {
			newArrivalSortIndex.Add( title.Key, index++ );
		}
	}

	// 辞書型の値をソート
	private List<KeyValuePair<int, string>> sortStringByValue(Dictionary<int, string> dict) {
		// Sorts a copy, so the source dictionary is untouched. List.Sort is not stable, so pairs
		// with equal values may come out in any order.
		List<KeyValuePair<int, string>> result = new List<KeyValuePair<int, string>>( dict );

		result.Sort(( kvp1, kvp2 ) => {
			return String.Compare( kvp1.Value, kvp2.Value );
		} );

		return result;
	}

	void OnDestroy() {
		// キーの削除
		CampaignDao.Reset();
	}
	//エラーシーンへの移動
	public void MoveErrorScene() {
		StartCoroutine( CommonSceneManager.ErrorScene() );
	}

	//シーン変移の際にはキャンペーンデータを削除する
	private void CampaignReset() {
		// Also called when the loto panel closes, before the rebuild loads fresh data.
		CampaignDao.Reset();
		Debug.Log( "CAMPAIGN_RESET" );
	}
}
