/*
 * Builds the item list screen for one gacha series, along with a large picture covered by numbered
 * mask panels that open as the player collects items. Awake reads the series id from session data,
 * picks one of three panel orders by id mod 3 and finds the child objects. Start adds a
 * GachaEventHelper and runs StartTask, which waits for GachaEventItemListDao.Using and then fills
 * the banner, grid, meter, picture and music. OpenPanel compares the current completion rate with
 * the rate saved per series in VCPermanentData, so only newly earned panels fade when
 * LoadCompleteIllust shows the picture. LoadCompleteIllust and OnItemListButton switch between the
 * two views, guarded by isChanging.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

/**
 * ガチャイベントアイテム一覧画面
 */ 
public class GachaEventItemListSceneController : MonoBehaviour {

	/// <summary>
	/// Written as the string "1" into VCPermanentData for the detail-tap and completion-effect
	/// keys.
	/// </summary>
	private const int FLAG_ON = 1;
	private const int FLAG_OFF = 0;

	/// <summary>
	/// Pixel width and height given to a landscape item image after it is cropped to a centred
	/// square.
	/// </summary>
	private const int STORY_THUMBNAIL_SIZE = 132;
	
	/// <summary>
	/// 解放順番パターン配列
	/// </summary>
	private List<int> openPattern;

	/// <summary>
	/// 解放順番パターン1
	/// </summary>
	private readonly List<int> openPattern1 = new List<int>() {
		19, 14, 23, 8, 1, 16, 17, 9, 25, 12, 5, 15, 20, 10, 6, 22, 11, 24, 3, 7, 21, 13, 4, 18, 2
	};

	/// <summary>
	/// 解放順番パターン2
	/// </summary>
	private readonly List<int> openPattern2 = new List<int>() {
		8, 20, 7, 23, 17, 25, 4, 21, 14, 18, 5, 13, 15, 10, 22, 12, 19, 11, 3, 1, 6, 9, 24, 2, 16
	};

	/// <summary>
	/// 解放順番パターン3
	/// </summary>
	private readonly List<int> openPattern3 = new List<int>() {
		11, 4, 20, 13, 2, 12, 5, 3, 7, 14, 6, 24, 10, 16, 18, 23, 21, 8, 25, 1, 9, 15, 17, 19, 22
	};
	
	// ミニ進捗状況のアイコン名
	private const string ICON_SPRITE_NAME_GACHA_STORY = "vip_event_ic_01";
	private const string ICON_SPRITE_NAME_EXISTING_STORY = "vip_event_ic_02";
	private const string ICON_SPRITE_NAME_COMMENT = "vip_event_ic_03";
	private const string ICON_SPRITE_NAME_ILLUST = "vip_event_ic_04";

	/// <summary>
	/// マスク解放アニメーション時間
	/// </summary>
	private const float MASK_DURATION = 3f;
	
	/// <summary>
	/// ミニ進捗表示エリア
	/// </summary>
	[SerializeField]
	private Transform conditionPanel;
	
	/// <summary>
	/// スクロールエリア
	/// </summary>
	[SerializeField]
	private Transform scrollPanel;
	
	/// <summary>
	/// アイテムアイコン欄
	/// </summary>
	[SerializeField]
	private GameObject itemBase;
	
	/// <summary>
	/// 全体画像エリア
	/// </summary>
	[SerializeField]
	private Transform completePanel;
	
	/// <summary>
	/// 全体画像完成エフェクトコントローラ
	/// </summary>
	[SerializeField]
	private GachaCompleteEffectController _effectController;
	
	/// <summary>
	/// アイコン欄グリッド
	/// </summary>
	private Transform itemGrid;
	
	/// <summary>
	/// ガチャシリーズID
	/// </summary>
	private int gachaSeriesId;
	
	/// <summary>
	/// バナー表示欄
	/// </summary>
	private GameObject bannerObject;
	
	/// <summary>
	/// ミニ進捗インジケータ欄
	/// </summary>
	private GameObject meterObject;

	/// <summary>
	/// 全体画像ボタン
	/// </summary>
	private GameObject compIllustButton;
	
	/// <summary>
	/// アイテムリストボタン
	/// </summary>
	private GameObject itemListButton;
	
	/// <summary>
	/// 画像複数解放マスクテクスチャ格納欄
	/// </summary>
	private Transform maskContainer;
	
	/// <summary>
	/// 排出確率サマリー
	/// </summary>
	private Transform oddsObject;
	
	/// <summary>
	/// 全体画像のマスク開放フラグ
	/// </summary>
	private bool isComplete;
	
	/// <summary>
	/// 全体画像表示切り替え中フラグ
	/// </summary>
	private bool isChanging;
	
	/// <summary>
	/// 最後に解放したマスクの解放率（3秒アニメーションが途中で終わってもラストに続けられるように保持しておく）
	/// </summary>
	private float currentRate;
	
	/// <summary>
	/// 全体画像にアニメーションの必要なマスクの配列
	/// </summary>
	private List<int> tweenMaskList = new List<int>();
	
	/// <summary>
	/// 正方形調整用
	/// </summary>
	private bool squareFlag;
	
	/// <summary>
	/// ガチャ報酬表示確認パネル
	/// </summary>
	private GachaEventHelper helper;
	
	/// <summary>
	/// サウンド用オプション
	/// </summary>
	private VCSoundUtility.BGMOption option = new VCSoundUtility.BGMOption();
	
	/// <summary>
	/// 背景音楽ダウンロードエラーフラグ
	/// </summary>
	private bool isDlError = false;

	/// <summary>
	/// Runs before Start, so every field found here is ready before StartTask fills the screen.
	/// </summary>
	private void Awake() {

		CommonSceneManager.AwakeScene(Message.GachaEventItemListSceneName, SelectedFooterButtonType.MYROOM, true);
		
		// The screen-view log runs as its own coroutine and is not awaited.
		StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ScreenView, "GachaEventItemListScene", string.Empty, string.Empty, string.Empty));

		// Falls back to 0 when the session has no id; the leave handlers treat 0 as "skip the
		// bonus popup check".
		gachaSeriesId = SessionData.Get<int>(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, 0);

		// 解放順番パターンの決定
		openPattern = openPattern1;
		// Example: id 7 gives 7 % 3 = 1, so openPattern2. A negative id gives a negative
		// remainder, which matches no branch and keeps the openPattern1 default set above.
		int posNum = gachaSeriesId % 3;
		if (posNum == 0) {
			openPattern = openPattern1;
		} else if (posNum == 1) {
			openPattern = openPattern2;
		} else if (posNum == 2) {
			openPattern = openPattern3;
		}
		
		// バナー案
		bannerObject = scrollPanel.Find("Banner").gameObject;
		
		// アイテムリスト
		itemGrid = scrollPanel.Find("Grid");
		
		// 排出確率エリア
		oddsObject = scrollPanel.Find("Odds");
		
		// ミニ進捗
		meterObject = conditionPanel.Find("Meter").gameObject;
		// These two buttons swap visibility each time the view changes between the grid and the
		// picture.
		compIllustButton = conditionPanel.Find("CompIllustButton").gameObject;
		itemListButton = conditionPanel.Find("ItemListButton").gameObject;
		
		// 全体画像
		maskContainer = completePanel.Find("Container/Mask");
		// The odds area starts hidden; SetOddsButton positions it and then shows it.
		oddsObject.gameObject.SetActive(false);
		
		// 最終解放順
		GachaEventItemListDao.Reset();
	}

	// Use this for initialization
	private void Start () {
		// The helper is added at runtime and is needed by StartTask and by the leave and popup
		// handlers.
		helper = gameObject.AddComponent<GachaEventHelper>();
		// Drawing waits inside the coroutine because every Set method reads DAO data that Using
		// loads.
		StartCoroutine(StartTask());
	}

	// Update is called once per frame
	private void Update () {
	}
	
	/// <summary>
	/// 開始初期化
	/// </summary>
	private IEnumerator StartTask() {

		// 開始情報を取得する
		yield return StartCoroutine(GachaEventItemListDao.Using(gachaSeriesId));
		
		// 開始情報データを元に画面を更新する
		SetBanner();
		// Must run before the picture view is used: it places the odds area and the spacer from
		// the number of icons it creates.
		SetItemGrid();
		SetCompleteStatus();
		// Calls OpenPanel, which fills tweenMaskList for LoadCompleteIllust to animate later.
		SetCompleteIllust();
		SetBgm();

		// シーンを開始する
		StartCoroutine(CommonSceneManager.StartScene());
		
		// ガチャ報酬表示確認パネル
		StartCoroutine(helper.ShowBonusChancePopupSceneStart(gachaSeriesId));
	}

	/// <summary>
	/// バナー欄セット
	/// </summary>
	private void SetBanner() {
		// The callback runs when the texture arrives. It hides the spinner and then enables the
		// existing TweenAlpha to fade the banner in.
		bannerObject.AddComponent<LazyLoadTexture>().SetUrl(
			GachaEventItemListDao.GetBannerImageUrl(),
			delegate(Texture2D texture) {
				bannerObject.transform.Find("Loading").gameObject.SetActive(false);
				// 画像セット
				bannerObject.GetComponent<UITexture>().mainTexture = texture;
				bannerObject.GetComponent<TweenAlpha>().enabled = true;
			}
		);
	}
	
	/// <summary>
	/// アイテム欄セット
	/// </summary>
	private void SetItemGrid() {
		IList<GachaItemDto> itemList = GachaEventItemListDao.GachaItemList;
		int itemCount = 0;
		// Items are numbered from 1 in list order, and that number becomes the clone's name.
		foreach (GachaItemDto gachaItemDto in itemList) {
			itemCount++;
			CreateItemIcon(gachaItemDto, itemCount);
		}
		// The template is hidden after cloning, so only the clones, which activate themselves,
		// stay visible.
		itemBase.SetActive(false);
		// アイコンを並び替え
		itemGrid.GetComponent<UIGrid>().Reposition();
		// 排出確率ボタンを配置する
		SetOddsButton(itemCount);
	}
	
	/// <summary>
	/// 排出確率ボタンを配置する
	/// </summary>
	/// <param name="itemCount">アイテム数</param>
	private void SetOddsButton(int itemCount) {
		// Treats the grid's y as the centre of the first row and places the odds block just below
		// the last row.
		float oddsHeight = oddsObject.GetComponent<UIWidget>().height; // 排出確率オブジェクトの縦幅
		float gridPosY = itemGrid.localPosition.y; // グリッドのyポジション
		float cellHeight = itemGrid.GetComponent<UIGrid>().cellHeight; // セルの縦幅
		int maxPerLine = itemGrid.GetComponent<UIGrid>().maxPerLine; // 横に並べるアイテム数
		// Rows are rounded up. For example, 7 items at 3 per line give 7 / 3 = 2, plus 1 for the
		// remainder, so 3 rows.
		int columnNum = itemCount / maxPerLine; // 横に並べるアイテムの行数
		if (itemCount % maxPerLine != 0) {
			columnNum++;
		}
		// With gridPosY 0, cellHeight 200, 3 rows and oddsHeight 100, the result is 0 - 100 - 400
		// - 50 = -550.
		float oddsPosY = gridPosY - (cellHeight / 2.0f) - (cellHeight * (columnNum - 1)) - (oddsHeight / 2.0f); // 排出確率オブジェクトのyポジション
		// 排出確率オブジェクトを所定の位置に移動する
		oddsObject.transform.localPosition = new Vector3(oddsObject.transform.localPosition.x, oddsPosY, oddsObject.transform.localPosition.z);
		oddsObject.gameObject.SetActive(true);
		
		// The values come from GachaEventTopDao rather than the list DAO, so that DAO must already
		// hold this series' data.
		GameObject oddsButton = oddsObject.Find("Button").gameObject;
		// NGUI looks up OnOddsButton by its name string, and parameters[0] fills its url argument.
		EventDelegate eventDelegate = new EventDelegate(this, "OnOddsButton");
		// Each query value is passed through EncryptUtility.Encode before it goes into the
		// relative webview path.
		eventDelegate.parameters[0].value = String.Format("/webview/common.php?tf=51Z2EiaGEfdmE1ZR&gacha_image={0}&n={1}&r={2}&sr={3}"
														, EncryptUtility.Encode(GachaEventTopDao.GetMDto.BannerImagePath.ToString())
														, EncryptUtility.Encode(GachaEventTopDao.OddsNormal.ToString())
														, EncryptUtility.Encode(GachaEventTopDao.OddsRare.ToString())
														, EncryptUtility.Encode(GachaEventTopDao.OddsSr.ToString()));
		oddsButton.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
		
		// 排出確率オブジェクトの位置に応じて最終行に貼り付けているダミースペースも位置を合わせる
		MoveDummySpace();
	}
	
	/// <summary>
	/// ダミースペースを移動する
	/// </summary>
	private void MoveDummySpace() {
		// Must run after the odds block has moved, because it reads that block's new y.
		GameObject dummySpace = scrollPanel.Find("Space").gameObject;
		float spaceHeight = dummySpace.GetComponent<UIWidget>().height; // ダミースペースの縦幅
		float oddsPosY = oddsObject.localPosition.y; // 排出確率オブジェクトのyポジション
		float oddsHeight = oddsObject.GetComponent<UIWidget>().height; // 排出確率オブジェクトの縦幅
		// Puts the spacer directly under the odds block. For example, -550 - 50 - 20 = -620 for a
		// spacer 40 high.
		float spacePosY = oddsPosY - (oddsHeight / 2.0f) - (spaceHeight / 2.0f); // ダミースペースのyポジション
		// ダミースペースを所定の位置に移動する
		dummySpace.transform.localPosition = new Vector3(dummySpace.transform.localPosition.x, spacePosY, dummySpace.transform.localPosition.z);
	}

	/// <summary>
	/// アイテムアイコン生成
	/// </summary>
	/// <param name="gachaItemDto">アイコン情報</param>
	/// <param name="itemCount">アイテムの登録番号</param>
	private void CreateItemIcon(GachaItemDto gachaItemDto, int itemCount) {
		// Clones the template under the grid and resets the scale to 1 after parenting.
		GameObject itemObject = Instantiate(itemBase, itemGrid) as GameObject;
		// Names are padded to three digits, so item 7 becomes "007".
		itemObject.name = itemCount.ToString("000");
		itemObject.transform.localScale = new Vector3(1f, 1f, 1f);
		itemObject.SetActive(true);

		// 画像を登録
		if (!String.IsNullOrEmpty(gachaItemDto.GetItemImageUrl)) {
			itemObject.AddComponent<LazyLoadTexture>().SetUrl(
				gachaItemDto.GetItemImageUrl,
				delegate(Texture2D texture) {
					itemObject.transform.Find("Loading").gameObject.SetActive(false);
					// 画像セット					
					itemObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
					int width = texture.width;
					int height = texture.height;
					// 正方形に抜き出す（ストーリー一覧等のサムネサイズで正方形にする）
					if (width > height) {
						// Example: a 400x300 image gives a uv width of 0.75, an offset of 50 px
						// and a uv x of 0.125, which shows the middle 300 px.
						float uvRectW = (float)height / (float)width;
						int posOffSet = (width - height) / 2;
						float uvRectX = (float)posOffSet / (float)width;
						itemObject.transform.Find("Texture").GetComponent<UITexture>().uvRect = new Rect(uvRectX, 0f, uvRectW, 1f);
						itemObject.transform.Find("Texture").GetComponent<UITexture>().width = STORY_THUMBNAIL_SIZE;
						itemObject.transform.Find("Texture").GetComponent<UITexture>().height = STORY_THUMBNAIL_SIZE;
						squareFlag = true;
					}
					// The frame appears only after a texture loads, so items without an image
					// never show it.
					itemObject.transform.Find("FrameAndBg").gameObject.SetActive(true);
				}
			);
		} else {
			// Items with no image URL just drop the spinner and keep the template's empty texture.
			itemObject.transform.Find("Loading").gameObject.SetActive(false);
		}
		// アイテム名
		itemObject.transform.Find("ItemName").GetComponent<UILabel>().text = gachaItemDto.ItemName;
		
		// レアフレームを使うかスーパーレアフレームを使うか
		if (gachaItemDto.Rate == 2) {
			// レア
			itemObject.transform.Find("RareFrame").gameObject.SetActive(true);
		} else if (gachaItemDto.Rate == 3) {
			// SR
			itemObject.transform.Find("SuperRareFrame").gameObject.SetActive(true);
		}
		
		// The score badge appears only for a positive score; zero or less hides it.
		if (gachaItemDto.GetMyroomScore > 0) {
			itemObject.transform.Find("Score").gameObject.SetActive(true);
			itemObject.transform.Find("Score/Label").GetComponent<UILabel>().text = gachaItemDto.GetMyroomScore.ToString();
		} else {
			itemObject.transform.Find("Score").gameObject.SetActive(false);
		}
		
		// 入手済みかどうか
		if (!gachaItemDto.GetFlag) {
			// 未入手
			itemObject.transform.Find("Mask").gameObject.SetActive(true);
			// Unobtained items never show NEW. Obtained ones show it until OnClickItemIcon stores
			// the per-item detail-tap key.
			itemObject.transform.Find("NewIcon").gameObject.SetActive(false);
		} else {
			// 入手済み
			itemObject.transform.Find("Mask").gameObject.SetActive(false);
			// 詳細ボタン押下後は左上のNEWアイコン（「未」アイコン）が非表示になる
			if (!VCPermanentData.HasKeyAndNullOrEmptyCheck("GACHA_EVENT_ITEM_DETAIL_TAP_" + gachaItemDto.MGachaItemId)) {
				// 未詳細ならNEWアイコン
				itemObject.transform.Find("NewIcon").gameObject.SetActive(true);
			} else {
				itemObject.transform.Find("NewIcon").gameObject.SetActive(false);
			}
		}
		
		// アイコン画像
		if (gachaItemDto.ItemType == 1) {
			// ItemType 1 picks one of two story icons from the master story genre. If no story
			// record is found, the template's sprite is left unchanged.
			MGstoryDto dto = MasterDao.MGstoryDao.GetDto(gachaItemDto.MGstoryId);
			if (dto != null) {
				if (dto.GenreId == 9) {
					// コラボ限定ストーリー
					itemObject.transform.Find("TypeIcon").GetComponent<UISprite>().spriteName = ICON_SPRITE_NAME_GACHA_STORY;
				} else {
					// 既存ストーリー
					itemObject.transform.Find("TypeIcon").GetComponent<UISprite>().spriteName = ICON_SPRITE_NAME_EXISTING_STORY;
				}
			}
		} else if (gachaItemDto.ItemType == 2) {
			// Type 2 uses the illustration icon and type 17 uses the comment icon; any other type
			// hides the icon.
			itemObject.transform.Find("TypeIcon").GetComponent<UISprite>().spriteName = ICON_SPRITE_NAME_ILLUST;
		} else if (gachaItemDto.ItemType == 17) {
			itemObject.transform.Find("TypeIcon").GetComponent<UISprite>().spriteName = ICON_SPRITE_NAME_COMMENT;
		} else {
			itemObject.transform.Find("TypeIcon").GetComponent<UISprite>().enabled = false;
		}
		
		// タップデリゲート
		EventDelegate eventDelegate = new EventDelegate(this, "OnClickItemIcon");
		// Bound by position to OnClickItemIcon(int, GameObject), which NGUI finds by name, so
		// renaming or reordering its parameters breaks taps.
		eventDelegate.parameters[0].value = gachaItemDto.MGachaItemId;
		eventDelegate.parameters[1].value = itemObject;
		itemObject.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);

	}

	/// <summary>
	/// アイテムアイコンタップ時処理
	/// </summary>
	public void OnClickItemIcon(int gachaItemId, GameObject itemObject) {

		// Looks the item up again by id at tap time; an unknown id does nothing.
		GachaItemDto gachaItemDto = GachaEventItemListDao.GetDto(gachaItemId);
		if (gachaItemDto == null) {
			return;
		}
		int itemType = gachaItemDto.ItemType;
		bool getFlag = gachaItemDto.GetFlag;
		string itemName = gachaItemDto.ItemName;
		string itemDetails = gachaItemDto.ItemDetails;
		string image = gachaItemDto.GetItemImageUrl;
		int mstoryId = gachaItemDto.MGstoryId;
		string downloadFileUrl = gachaItemDto.GetDownloadFileUrl;
		int rate = gachaItemDto.Rate;
		int releaseCharaId = gachaItemDto.ReleasCharaId;
		bool myRoomReleaseFlag = gachaItemDto.MyroomReleasFlag;
		// The trial status is one value from the DAO for the whole series, not a per-item field.
		bool myroomTrialStatus = GachaEventItemListDao.MyroomTrialStatus;
		// 共通詳細画面呼び出し
		GameObject detailPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaItemDetailPopup"), delegate(){
			// 閉じた時のコールバック
			helper.ShowBonusChancePopupItemClose(gachaSeriesId, getFlag, itemType);
		});
		// The popup's close callback, set above, passes the obtained flag and item type so the
		// helper can decide on a bonus popup.
		detailPopup.GetComponent<GachaItemDetailPopup>().ShowItemDetailPopup(
							itemType,
							getFlag,
							itemName,
							itemDetails,
							image,
							mstoryId,
							downloadFileUrl,
							rate,
							releaseCharaId,
							myroomTrialStatus,
							myRoomReleaseFlag,
							true,
							GachaEventTopDao.GetMDto.BgmFileName);
		// Only obtained items record the tap, which is the same key CreateItemIcon checks to hide
		// NEW on later visits.
		if (getFlag) {// アイテム入手済みならフラグを立てる
			VCPermanentData.SetData("GACHA_EVENT_ITEM_DETAIL_TAP_" + gachaItemId, FLAG_ON.ToString());
			itemObject.transform.Find("NewIcon").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 集めた進捗状況欄セット
	/// </summary>
	private void SetCompleteStatus() {
		int nowProgress = GachaEventItemListDao.GetCount;
		int maxProgress = GachaEventItemListDao.MaxGetCount;
		// インジケータ
		GameObject progressBarObject = meterObject.transform.Find("ProgressBar").gameObject;
		UISprite sprite = progressBarObject.GetComponent<UISprite>();
		// Example: 12 of 25 collected fills the bar to 0.48.
		sprite.fillAmount = (float)nowProgress / (float)maxProgress;
		// インジケータの数字入力
		string getStr = GachaEventItemListDao.GetCount.ToString();
		string maxStr = "/" + GachaEventItemListDao.MaxGetCount.ToString();
		meterObject.transform.Find("MeterNumber/GetLabel").GetComponent<UILabel>().text = getStr;
		meterObject.transform.Find("MeterNumber/MaxLabel").GetComponent<UILabel>().text = maxStr;
	}
	
	/// <summary>
	/// 全体画像欄のセット
	/// </summary>
	private void SetCompleteIllust() {
		// The view uses the low-quality image; OnSaveCompleteIllust uses the full one.
		string imgURL = GachaEventItemListDao.GetLowQualityImageUrl();
		completePanel.Find("Container/Illust").gameObject.AddComponent<LazyLoadTexture>().SetUrl(
			imgURL,
			delegate(Texture2D texture) {
				completePanel.Find("Container/Illust").GetComponent<UITexture>().mainTexture = texture;
			}
		);
		
		OpenPanel();
	}
	
	/// <summary>
	/// マスク解放処理
	/// </summary>
	private void OpenPanel() {
		
		// 現在の完了率
		float completeRate = 0f;
		// Both counts must be positive, so an empty series keeps the rate at 0 instead of dividing
		// by zero.
		if (GachaEventItemListDao.GetCount > 0 && GachaEventItemListDao.MaxGetCount > 0) {
			completeRate = (float)GachaEventItemListDao.GetCount / (float)GachaEventItemListDao.MaxGetCount;
		}

		// 最終的に解放したマスクの解放率
		float lastOpenRate = 0f;
		// Reads back the currentRate that LoadCompleteIllust saved after its last finished fade.
		if (VCPermanentData.HasKeyAndNullOrEmptyCheck("GACHA_EVENT_COMPLETE_PANEL_TWEEN_" + gachaSeriesId)) {
			string doubleStr = VCPermanentData.GetData("GACHA_EVENT_COMPLETE_PANEL_TWEEN_" + gachaSeriesId);
			lastOpenRate = (float)Convert.ToDouble(doubleStr);
		}
		
		// 解放アニメーションの必要なマスクの番号を判定
		int itemCount = 1;
		// Entry n opens once the rate reaches n/count. For example, with 10 of 20 collected (0.5),
		// entries 1 to 12 qualify (12/25 = 0.48) and the 13th does not (0.52).
		foreach (int openItem in openPattern) {
			float itemRate = (float)itemCount / (float)openPattern.Count;
			if (completeRate >= itemRate) {
				// With a saved rate of 0.2, entries 1 to 5 are hidden at once and entries 6 to 12
				// are queued for the fade.
				if (itemRate <= lastOpenRate) {
					//解放済み
					maskContainer.Find("Panel" + openItem.ToString("000")).gameObject.SetActive(false);
				} else {
					// 解放アニメーションの必要があるリストに加える
					tweenMaskList.Add(openItem);
				}
				// Ends at the rate of the last qualifying entry, 0.48 in the example, and is saved
				// once the fade finishes.
				currentRate = itemRate;
			}
			itemCount++;
		}
		
		// 全解放されていたら、ひとまず全マスクを非表示にしておく
		if (completeRate >= 1f) {
			isComplete = true;
			// Moves the tap target from the mask container to the illustration once every panel is
			// open.
			maskContainer.GetComponent<BoxCollider>().enabled = false;
			completePanel.Find("Container/Illust").GetComponent<BoxCollider>().enabled = true;
			// すでに全体画像完成済みなら完成エフェクトは表示しない、全体絵はカラー表示
			if (VCPermanentData.HasKeyAndNullOrEmptyCheck("GACHA_EVENT_COMPLETE_EFFECT_" + gachaSeriesId)) {
				// If the effect was seen on an earlier visit, the picture starts in colour;
				// otherwise it stays grey until the effect plays.
				_effectController.SetIllustColorFull();
			} else {
				_effectController.SetIllustColorGray();
			}
		} else {
			_effectController.SetIllustColorGray();
		}
	}
	
	/// <summary>
	/// イベントトップへのタップ処理
	/// </summary>
	public void OnEventTopButton() {
		// When the helper says a bonus popup is due, it is shown and the scene does not change; id
		// 0 skips the check.
		if (gachaSeriesId != 0 && helper.CheckShowBonusChancePopup()) {
			helper.ShowBonusChancePopup(gachaSeriesId);
			return;
		}
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
	}
	
	/// <summary>
	/// マイルーム戻り処理
	/// </summary>
	public void OnReturnRoomButton() {
		if (gachaSeriesId != 0 && helper.CheckShowBonusChancePopup()) {
			helper.ShowBonusChancePopup(gachaSeriesId);
			return;
		}
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
	}
	
	/// <summary>
	/// 全体表示ボタンタップ時の処理
	/// </summary>
	public void OnCompIllustButton() {
		StartCoroutine(LoadCompleteIllust());
	}
	
	/// <summary>
	/// 全体表示ボタンタップ時の処理
	/// </summary>
	private IEnumerator LoadCompleteIllust() {
		// 切替中に同じボタン押してたら無視する
		if (isChanging) {
			// isChanging is set before the first yield, so a second tap during the waits below
			// ends here.
			yield break;
		}
		
		bool isMaskTween = false;
		
		isChanging = true;
		scrollPanel.Find("Grid").gameObject.SetActive(false);
		scrollPanel.Find("Space").gameObject.SetActive(false);
		// Resets the scroll view to its fixed start position and disables it while the picture is
		// shown.
		scrollPanel.GetComponent<UIScrollView>().DisableSpring(); // バネ解除
		// スクロールエリア座標などを初期値に戻しておく
		scrollPanel.localPosition = new Vector3(0, -7, 0);
		scrollPanel.GetComponent<UIPanel>().clipOffset = new Vector2(0, -11);
		scrollPanel.GetComponent<UIScrollView>().enabled = false;
		
		CompIllustContainerFadeIn();
		// Staggers the container fade before the illustration fade by a quarter second.
		yield return new WaitForSeconds(0.25f);

		CompIllustFadeIn();

		// 未解放のマスク全てのフェイドアウトアニメーションをする
		foreach (int openItem in tweenMaskList) {
			GameObject maskObject = maskContainer.Find("Panel" + openItem.ToString("000")).gameObject;
			// Reuses a TweenAlpha on the panel if one exists; otherwise adds one.
			TweenAlpha tweenAlpha = maskObject.GetComponent<TweenAlpha>() ?? maskObject.AddComponent<TweenAlpha>();
			tweenAlpha.duration = MASK_DURATION;
			tweenAlpha.animationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
			tweenAlpha.from = 1f;
			tweenAlpha.to = 0f;
			// Resetting first makes each run start from full opacity.
			tweenAlpha.ResetToBeginning();
			tweenAlpha.PlayForward();
			isMaskTween = true;
		}

		if (isMaskTween) {
			// Saves only after the full fade time, so the next visit hides these panels at once
			// and no longer queues them.
			yield return new WaitForSeconds(MASK_DURATION);
			
			// マスク開放状態をuserdataに保持
			VCPermanentData.SetData("GACHA_EVENT_COMPLETE_PANEL_TWEEN_" + gachaSeriesId, currentRate.ToString());
		}
		// Clearing the list stops the fade from replaying when the picture is reopened in the same
		// session.
		tweenMaskList.Clear();

		compIllustButton.SetActive(false);
		itemListButton.SetActive(true);
		// The item list button stays visible but cannot be tapped until a branch below re-enables
		// it.
		itemListButton.GetComponent<BoxCollider>().enabled = false;
		
		isChanging = false;
		
		if (isComplete) {
			if (!VCPermanentData.HasKeyAndNullOrEmptyCheck("GACHA_EVENT_COMPLETE_EFFECT_" + gachaSeriesId)) {
				// The flag is written before the effect plays, so it is shown once even if the
				// player leaves mid-animation.
				VCPermanentData.SetData("GACHA_EVENT_COMPLETE_EFFECT_" + gachaSeriesId, FLAG_ON.ToString());
				// 初めて表示する時は完成エフェクトを表示してからボタンを表示する
				_effectController.PlayCompleteAnimation(delegate(){
					// エフェクトを非表示にする
					completePanel.Find("HeartParticle/PurpleHeart_Big_Right").gameObject.SetActive(false);
					// Hides every heart and sparkle object after the effect, then shows the save
					// button and enables switching back.
					completePanel.Find("HeartParticle/PurpleHeart_Big_Left").gameObject.SetActive(false);
					completePanel.Find("HeartParticle/PinkHeart_Big_Right").gameObject.SetActive(false);
					completePanel.Find("HeartParticle/PinkHeart_Big_Left").gameObject.SetActive(false);
					completePanel.Find("HeartParticle/PurpleHeart_Small_Right").gameObject.SetActive(false);
					completePanel.Find("HeartParticle/PurpleHeart_Small_Left").gameObject.SetActive(false);
					completePanel.Find("HeartParticle/PinkHeart_Small_Right").gameObject.SetActive(false);
					completePanel.Find("HeartParticle/PinkHeart_Small_Left").gameObject.SetActive(false);
					completePanel.Find("HeartParticle/Kira").gameObject.SetActive(false);
					
					completePanel.Find("Container/SaveButton").gameObject.SetActive(true);
					itemListButton.GetComponent<BoxCollider>().enabled = true;
					_effectController.SetIllustColorFull();
				});
			} else {
				// すでに表示済みなら最後までのマスクアニメーションと最後の絵のフェイドインアニメーションの実行を待たずに表示する
				completePanel.Find("Container/SaveButton").gameObject.SetActive(true);
				itemListButton.GetComponent<BoxCollider>().enabled = true;
			}
		} else {
			// An unfinished picture has no effect, so switching back is allowed at once.
			itemListButton.GetComponent<BoxCollider>().enabled = true;
		}
	}
	
	/// <summary>
	/// 全体表示エリアコンテナのフェードインアニメーション
	/// </summary>
	private void CompIllustContainerFadeIn() {
		completePanel.gameObject.SetActive(true);
		// The container must already have a TweenAlpha; alpha is set to 0 so the tween starts from
		// transparent.
		completePanel.Find("Container").GetComponent<UIWidget>().alpha = 0;
		TweenAlpha old = completePanel.Find("Container").GetComponent<TweenAlpha>();
		old.from = 0f;
		old.to = 1f;
		old.ResetToBeginning();
		old.PlayForward();
	}
	
	/// <summary>
	/// 全体画像のフェードインアニメーション
	/// </summary>
	private void CompIllustFadeIn() {
		completePanel.Find("Container/Illust").gameObject.SetActive(true);
		// Same as the container fade, applied to the illustration, which also needs its own
		// TweenAlpha.
		completePanel.Find("Container/Illust").GetComponent<UITexture>().alpha = 0;
		TweenAlpha old = completePanel.Find("Container/Illust").GetComponent<TweenAlpha>();
		old.from = 0f;
		old.to = 1f;
		old.ResetToBeginning();
		old.PlayForward();
	}
	
	/// <summary>
	/// アイテム一覧ボタンタップ時の処理
	/// </summary>
	public void OnItemListButton() {
		
		// 切替中に同じボタン押してたら無視する
		if (isChanging) {
			return;
		}
		// Held only for the length of this method.
		isChanging = true;
		
		// Shows the grid and spacer again, which LoadCompleteIllust hid, then fades the grid in
		// and re-enables scrolling.
		scrollPanel.Find("Grid").gameObject.SetActive(true);
		scrollPanel.Find("Space").gameObject.SetActive(true);
		scrollPanel.Find("Grid").GetComponent<UIWidget>().alpha = 0;
		TweenAlpha old = scrollPanel.Find("Grid").GetComponent<TweenAlpha>();
		old.from = 0f;
		old.to = 1f;
		old.ResetToBeginning();
		old.PlayForward();
		scrollPanel.GetComponent<UIScrollView>().enabled = true;
		
		// 先に非表示にしておく
		completePanel.Find("Container/Illust").GetComponent<UITexture>().alpha = 0;
		completePanel.Find("Container/Illust").gameObject.SetActive(false);
		completePanel.gameObject.SetActive(false);

		compIllustButton.SetActive(true);
		itemListButton.SetActive(false);
		isChanging = false;
	}
	
	/// <summary>
	/// 全体画像のアルバム保存ダイアログ表示
	/// </summary>
	public void OnSaveCompleteIllust() {
		string imgURL = GachaEventItemListDao.GetCompleteImageUrl();
		// The popup has no close callback; it is given the full-quality picture URL.
		GameObject listObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/AlbumDownloadPopup"), null);
		// 確認ダイアログをセットする
		listObject.GetComponent<AlbumDownloadPopup>().SetThumnailTexture(imgURL, true);
	}
	
	/// <summary>
	/// bgmを鳴らす。
	/// </summary>
	private void SetBgm() {
		// Music plays only if both the event's file name and MyRoomDao.Bgm are non-empty.
		if (!String.IsNullOrEmpty (GachaEventTopDao.GetMDto.BgmFileName) && !String.IsNullOrEmpty (MyRoomDao.Bgm)) {
			// 背景音楽を再生する
			PlaySetBgm(GachaEventTopDao.GetMDto.BgmFileName);
		}
	}
	
	/// <summary>
	/// 排出確率ボタン
	/// </summary>
	public void OnOddsButton(string url) {
		// url is the relative path that SetOddsButton bound to the button.
		OpenWebviewPopup(url);
	}
	
	/// <summary>
	/// ガチャイベントの排出確率のWebView表示
	/// </summary>
	public void OpenWebviewPopup(string url){
		GameObject listObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
		listObject.GetComponent<WebViewPopup>().SetUrl(url);
	}

	/// <summary>
	/// 背景音楽を再生する
	/// </summary>
	private void PlaySetBgm(string bgmurl) {
		// 背景音楽がなければ処理を流さない。
		if(String.IsNullOrEmpty(bgmurl)) {
			return;
		}

		// The empty check above repeats SetBgm's condition for callers that reach this method
		// directly.
		LocalBgmPlay(bgmurl);
	}
	
	public void LocalBgmPlay(string bgmurl) {
		// 既にキャッシュが保存されていれば、直接キャッシュから再生する
		List<string> linkfileUrlList = StringUtility.StringToList (bgmurl, "?");
		// Drops any query string, so "song.ogg?x=1" becomes "song.ogg". The same relative path is
		// passed to VCSoundUtility.Play in both branches.
		String bgmPath = FileUtility.CACHE_TYPE.MyRoom + "/" + linkfileUrlList[0];
		string fullPath = VCPlugin.GetPersistentDataPath() + "/" + "Audio" + "/" + VCSoundUtility.SoundType.BGM + "/" + bgmPath;
		// The cached file is played directly and loops; without it, the file is downloaded into
		// the same fullPath first.
		if (System.IO.File.Exists(fullPath)) {
			option.isLoop = true;
			VCSoundUtility.Play(bgmPath, VCSoundUtility.SoundType.BGM, option);
		} else {
			// ダウンロードする必要がある
			string downloadUrl = MasterDao.SetPathUrl(linkfileUrlList[0], MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
			// URL生成に失敗したらダウンロードを行わない
			if (String.IsNullOrEmpty(downloadUrl)) {
				// If no URL can be built, nothing is downloaded and no music plays.
				return;
			}
			// ダウンロード完了後再生する
			StartCoroutine(DownloadBgm(linkfileUrlList[0], fullPath));
		}
	}
	
	/// <summary>
	/// 背景音楽再生用音楽ダウンロード
	/// </summary>
	public IEnumerator DownloadBgm(string bgmurl, string fullPath) {
		// Rebuilds the URL from the bare file name and downloads it to the path LocalBgmPlay
		// checked, so later visits take the cached branch.
		string url = MasterDao.SetPathUrl(bgmurl, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
		String bgmPath = FileUtility.CACHE_TYPE.MyRoom + "/" + bgmurl;
		// A failed download sets isDlError, which stops playback below.
		IEnumerator process = CommonWebRequest.Download(url, fullPath, (bool result) => {
			if (!result) {
				isDlError = true;
			}
		}, true);
		// Steps the download enumerator once per frame and discards every value it yields.
		while (process.MoveNext()) {
			yield return null;
		}
		yield return new WaitForSeconds(0.5f);
		if (!isDlError) {
			option.isLoop = true;
			// Plays only when the callback reported no failure, using the same looping option as
			// the cached branch.
			VCSoundUtility.Play(bgmPath, VCSoundUtility.SoundType.BGM, option);
		}
	}

}
