/*
 * Fills a ranking popup with up to ten banners of titles, stories or characters, with the kind
 * chosen by the selectTab argument. Awake hides every child of the scroll table and takes the
 * BannerBase template out of each of the three grids. It reparents each template to the popup root
 * and deactivates it, so ShowSeeMorePopup must run after Awake. ShowSeeMorePopup filters the
 * ranking entries against master data, clones the matching template for each entry with its
 * running count as the rank, and repositions the grids and table. Tapping a title banner saves the
 * title ID and loads TitleScene; story and character banners open a story detail popup.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// もっと見るポップアップ
/// </summary>
public class SeeMoreRankingPopup : MonoBehaviour
{
	/// <summary>Table</summary>
	[SerializeField]
	private GameObject[] containers;

	/// <summary> 各種Prefab保有コンテナ </summary>
	private Transform contentsTable;

	/// <summary> ヘッダー </summary>
	private GameObject mContentHeader;
	private Transform mStory;
	private Transform mTitle;
	private Transform mChara;

	/// <summary> 条件ごとのUIGridの親 </summary>
	private Transform mStoryGrid;
	/// <summary>
	/// Templates cloned for each banner; Awake moves them out of their grids and keeps them
	/// inactive.
	/// </summary>
	private GameObject mStoryBase;
	private Transform mTitleGrid;
	private GameObject mTitleBase;
	private Transform mCharaGrid;
	private GameObject mCharaBase;

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		// 各種コンテナ選択
		contentsTable = transform.Find("ScrollPanel/Table").transform;
		// 各種Prefab保有コンテナの選択、アクティブOFF
		foreach (Transform child in contentsTable)
		{
			// Every table child starts hidden; ShowSeeMorePopup activates only the grid for the
			// requested tab.
			child.gameObject.SetActive(false);
		}
		// Prefab取得、アクティブOFF
		mTitleGrid = contentsTable.transform.Find("TitleGrid");
		mStoryGrid = contentsTable.transform.Find("BannerGrid");
		mCharaGrid = contentsTable.transform.Find("CharaGrid");

		mTitleBase = mTitleGrid.Find("BannerBase").gameObject;
		mStoryBase = mStoryGrid.Find("BannerBase").gameObject;
		mCharaBase = mCharaGrid.Find("BannerBase").gameObject;

		// 親階層変更
		mTitleBase.transform.parent = transform;
		// Moving the templates to the popup root keeps them out of the grids, so each grid holds
		// only cloned banners when it is repositioned.
		mStoryBase.transform.parent = transform;
		mCharaBase.transform.parent = transform;

		// The templates stay hidden; each clone is activated at the end of its CreateBanner
		// method.
		mTitleBase.SetActive(false);
		mStoryBase.SetActive(false);
		mCharaBase.SetActive(false);
	}

	/// <summary>
	/// もっと見るポップアップ出力
	/// </summary>
	public void ShowSeeMorePopup(string displayLabel, int selectTab, IList<RankingDto> rankingList)
	{
		// 取得したラベル表示している中身ごとに変更
		mContentHeader = transform.Find("ContentHeader/Label").gameObject;

		mContentHeader.GetComponent<UILabel>().text = displayLabel;

		// Maximum number of banners created per call.
		int limit = 10;
		int count = 0;

		// 取得したランキングの分だけ生成
		foreach (RankingDto rank in rankingList)
		{

			// Each entry is looked up by the kind of id its tab holds. It is skipped when that record,
			// or its title, is not found.
			int entryTitleId;
			// Tab 1 treats rank.Id as a title ID, tab 2 treats it as a character ID, and any other
			// value treats it as a story ID.
			if (selectTab == 1)
			{
				entryTitleId = rank.Id;
			}
			else if (selectTab == 2)
			{
				if(MasterDao.MCharaDao.GetDto(rank.Id) == null) continue;
				entryTitleId = MasterDao.MCharaDao.GetDto(rank.Id).TitleId;
			}
			else
			{
				if(MasterDao.MGstoryDao.GetDto(rank.Id) == null) continue;
				entryTitleId = MasterDao.MGstoryDao.GetDto(rank.Id).TitleId;
			}
			// ギャラリーに登録されているか
			if(MasterDao.MTitleDao.GetDto(entryTitleId) == null) continue;
			// The limit is checked after filtering, so the ten banners come from the first ten
			// entries that pass. Later entries are still looked up but skipped, and the loop does
			// not end early.
			if (count >= limit) continue; // 10件分しか生成しない

			// Creation maps tab 3 to stories. A tab other than 1, 2 or 3 passes filtering through
			// the story branch but creates nothing, and count still rises for it.
			if (selectTab == 1)
			{
				mTitleGrid.gameObject.SetActive(true);
				CreateBannerTitle(count, rank);
			}
			else if(selectTab == 3)
			{
				mStoryGrid.gameObject.SetActive(true);
				CreateBannerStory(count, rank);
			}
			else if(selectTab == 2)
			{
				mCharaGrid.gameObject.SetActive(true);
				CreateBannerChara(count, rank);
			}
			// The rank shown is count + 1, a position among the shown entries: if the second
			// entry's title is missing, the third entry is labeled rank 2.
			count++;
		}
		// 該当するランキングがなければ、処理中止
		if (count <= 0) return;

		// All three grids and the table are repositioned, including grids left inactive for this
		// tab.
		mTitleGrid.GetComponent<UIGrid>().Reposition();
		mStoryGrid.GetComponent<UIGrid>().Reposition();
		mCharaGrid.GetComponent<UIGrid>().Reposition();
		contentsTable.GetComponent<UITable>().Reposition();
	}

	/// <summary>
	/// バナー作る/タイトル
	/// </summary>
	/// <param name="index">生成するときのループ用（名前変更）</param>
	/// <param name="rankingDto">ランキング情報</param>
	private void CreateBannerTitle(int index, RankingDto rankingDto)
	{
		int id = rankingDto.Id;
		// Here rank.Id is a title ID, and ShowSeeMorePopup has already checked that MTitleDao has
		// it.
		string imgUrl = MasterDao.MTitleDao.GetDto(id).IntroImgUrl;
		string titleName = MasterDao.MTitleDao.GetDto(id).Name;
		string caption = MasterDao.MTitleDao.GetDto(id).Caption;

		double ratingAverage = rankingDto.RatingAverage;
		int ratingCount = rankingDto.RatingCount;

		// prefab生成
		GameObject bannerObject = Instantiate(mTitleBase, mTitleGrid);
		// 名前を"ランキングの順位"に
		bannerObject.name = (index + 1).ToString();

		// The banner name holds the rank text, which is copied to the Label and parsed back to
		// pick the rank color.
		GameObject rankNumber = bannerObject.transform.Find("Rank").gameObject;
		bannerObject.transform.Find("Label").GetComponent<UILabel>().text
			= bannerObject.name;

		SetRankNumber(int.Parse(bannerObject.name), rankNumber);

		// タイトルの名前表示
		UILabel textTitle = bannerObject.transform.Find("Title").
				GetComponent<UILabel>();
		textTitle.text = titleName;
		// おすすめコメントの表示
		UILabel textCaption = bannerObject.transform.Find("CaptionLabel").GetComponent<UILabel>();
		textCaption.text = caption;
		// The bar value is the average divided by 5, so an average of 4.0 fills the bar to 0.8.
		UIProgressBar ratingBar = bannerObject.transform.Find("Rating").GetComponent<UIProgressBar>();
		// 値を点数とし、それを点数(5)で割る
		ratingBar.value = (float)ratingAverage/ 5f;
		// 背景に設定
		bannerObject.transform.Find("Rating/Background").parent = bannerObject.transform;

		// レビューの文章
		UILabel ratingLabel = bannerObject.transform.Find("Num").GetComponent<UILabel>();
		// The count is inserted as text into the Message.ReviewCount format.
		ratingLabel.text = string.Format(Message.ReviewCount, ratingCount.ToString());

		// 押されたときの対応
		// 発生させるイベントのセットアップ
		EventDelegate onPress = new EventDelegate(this, "ShowTitleScene");
		// 一度引数をintで初期化しているので、objectでパラメータを再度設定する
		onPress.parameters[0].value = id;
		// イベントを渡す
		UIEventTrigger eventTrigger = bannerObject.GetComponent<UIEventTrigger>();
		// The delegate binds ShowTitleScene by name, with this title ID as its parameter.
		eventTrigger.onClick.Add(onPress);

		// 画像反映
		bannerObject.AddComponent<LazyLoadTexture>().SetUrl(imgUrl, (Texture2D texture)=>{
			// ロード表示の終了
			bannerObject.transform.Find("Loading").gameObject.SetActive(false);

			// テクスチャの反映
			bannerObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
		});

		// Activated last; the Loading child stays visible until the texture callback hides it.
		bannerObject.SetActive(true);
	}

	/// <summary>
	/// バナー作る/ストーリー
	/// </summary>
	/// <param name="index">生成するときのループ用（名前変更）</param>
	/// <param name="rankingDto">ランキング情報</param>
	private void CreateBannerStory(int index, RankingDto rankingDto)
	{
		int id = rankingDto.Id;
		// Here rank.Id is a story ID; the story's title ID is read to show the title name.
		int titleId = MasterDao.MGstoryDao.GetDto(id).TitleId;
		string imgUrl = MasterDao.MGstoryDao.GetDto(id).ImgUrl;
		string storyName = MasterDao.MGstoryDao.GetDto(id).Name;
		string titleName = MasterDao.MTitleDao.GetDto(titleId).Name;
		// The caption comes from RankingDao rather than from the story record, and NewStoryFlag
		// decides whether the NewBand child is shown.
		string storyCaption = RankingTabDao.RankingDao.GetStoryCaption(id);
		bool newStory = MasterDao.MGstoryDao.GetDto(id).NewStoryFlag;

		double ratingAverage = rankingDto.RatingAverage;
		int ratingCount = rankingDto.RatingCount;

		// prefab生成
		GameObject bannerObject = Instantiate(mStoryBase, mStoryGrid);

		//名前を"ランキングの順位"に
		bannerObject.name = (index + 1).ToString();

		GameObject rankNumber = bannerObject.transform.Find("Rank").gameObject;
		bannerObject.transform.Find("Label").GetComponent<UILabel>().text
			= bannerObject.name;

		// Set Rank Number
		SetRankNumber(int.Parse(bannerObject.name), rankNumber);

		// ストーリーの名前表示
		UILabel textStory = bannerObject.transform.Find("Story").
				GetComponent<UILabel>();
		textStory.text = storyName;

		// 所属タイトルの文章
		UILabel textTitle = bannerObject.transform.Find("TitleName").
				GetComponent<UILabel>();
		textTitle.text = string.Format(Message.RankingTitleText, titleName);

		// 見どころコメントの文章⇒おすすめコメントへ
		UILabel textCaption = bannerObject.transform.Find("CaptionLabel").GetComponent<UILabel>();
		textCaption.text = storyCaption;

		// New帯の表示
		bannerObject.transform.Find("NewBand").gameObject.SetActive(newStory);

		UIProgressBar ratingBar = bannerObject.transform.Find("Rating").GetComponent<UIProgressBar>();
		// 値を点数とし、それを点数(5)で割る
		ratingBar.value = (float)ratingAverage / 5f;
		// 背景に設定
		bannerObject.transform.Find("Rating/Background").parent = bannerObject.transform;

		// レビューの文章
		UILabel ratingLabel = bannerObject.transform.Find("Num").GetComponent<UILabel>();
		ratingLabel.text = string.Format(Message.ReviewCount, ratingCount.ToString());

		// 押されたときの対応
		// 発生させるイベントのセットアップ
		EventDelegate onPress = new EventDelegate(this, "ShowPopupStoryDetail");
		// 一度引数をintで初期化しているので、objectでパラメータを再度設定する
		onPress.parameters[0].value = id;
		// イベントを渡す
		UIEventTrigger eventTrigger = bannerObject.GetComponent<UIEventTrigger>();
		// Clicking opens the story detail popup for this story ID.
		eventTrigger.onClick.Add(onPress);

		// 画像反映
		bannerObject.AddComponent<LazyLoadTexture>().SetUrl(imgUrl, (Texture2D texture) => {
			// ロード表示の終了
			bannerObject.transform.Find("Loading").gameObject.SetActive(false);

			// テクスチャの反映
			bannerObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
		});

		bannerObject.SetActive(true);
	}

	/// <summary>
	/// バナー作る/マイキャラ
	/// </summary>
	/// <param name="index">生成するときのループ用（名前変更）</param>
	/// <param name="rankingDto">ランキング情報</param>
	private void CreateBannerChara(int index,RankingDto rankingDto)
	{
		int id = rankingDto.Id;

		int titleId = MasterDao.MCharaDao.GetDto(id).TitleId;
		// The banner shows a story linked to the character through RankingDao.GetCharaStory, not
		// the character itself. Its image comes from that story, and the click passes that story
		// ID to ShowPopupStoryDetail.
		int stortyId = RankingTabDao.RankingDao.GetCharaStory(id);
		string imgUrl = MasterDao.MGstoryDao.GetDto(stortyId).ImgUrl;
		string chara = MasterDao.MCharaDao.GetDto(id).Name;
		string titleName = MasterDao.MTitleDao.GetDto(titleId).Name;

		double ratingAverage = rankingDto.RatingAverage;
		int ratingCount = rankingDto.RatingCount;

		// prefab生成
		GameObject bannerObject = Instantiate(mCharaBase, mCharaGrid);
		//名前を"ランキングの順位"に
		bannerObject.name = (index + 1).ToString();

		GameObject rankNumber = bannerObject.transform.Find("Rank").gameObject;
		bannerObject.transform.Find("Label").GetComponent<UILabel>().text
			= bannerObject.name;

		SetRankNumber(int.Parse(bannerObject.name), rankNumber);

		// マイキャラの名前表示
		UILabel textChara=bannerObject.transform.Find("Chara").GetComponent<UILabel>();
		textChara.text = chara;

		// 所属タイトルの文章
		UILabel textTitle = bannerObject.transform.Find("Title").
			GetComponent<UILabel>();
		textTitle.text = string.Format(Message.RankingTitleText, titleName);

		// The same average-over-5 scaling and ReviewCount text are used as in the other banner
		// kinds.
		UIProgressBar ratingBar = bannerObject.transform.Find("Rating").GetComponent<UIProgressBar>();
		// 値を点数とし、それを点数(5)で割る
		ratingBar.value = (float)ratingAverage / 5f;
		// 背景に設定
		bannerObject.transform.Find("Rating/Background").parent = bannerObject.transform;


		// レビューの文章
		UILabel ratingLabel = bannerObject.transform.Find("Num").
				GetComponent<UILabel>();
		ratingLabel.text = string.Format(Message.ReviewCount, ratingCount.ToString());

		// 押されたときの対応
		// 発生させるイベントのセットアップ
		EventDelegate onPress = new EventDelegate(this, "ShowPopupStoryDetail");
		// 一度引数をintで初期化しているので、objectでパラメータを再度設定する
		onPress.parameters[0].value = stortyId;
		// イベントを渡す
		UIEventTrigger eventTrigger = bannerObject.GetComponent<UIEventTrigger>();
		eventTrigger.onClick.Add(onPress);

		// 画像反映
		bannerObject.AddComponent<LazyLoadTexture>().SetUrl(imgUrl, (Texture2D texture) => {
			// ロード表示の終了
			bannerObject.transform.Find("Loading").gameObject.SetActive(false);

			// テクスチャの反映
			bannerObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
		});

		bannerObject.SetActive(true);
	}

	/// <summary>
	/// ランキング順位の数字変更
	/// </summary>
	/// <param name="number">生成するときのループ用（名前変更）</param>
	/// <param name="Rank">ランキング順位の要素名</param>
	private void SetRankNumber(int number, GameObject Rank)
	{
		// Only ranks 1, 2 and 3 get a color; other ranks keep the Rank sprite's color from the
		// template.
		switch(number)
		{
			case 1:
				Rank.GetComponent<UISprite>().color = GetColor("#BCAF75FF");
				break;
			case 2:
				Rank.GetComponent<UISprite>().color = GetColor("#9B9B9BFF");
				break;
			case 3:
				Rank.GetComponent<UISprite>().color = GetColor("#CE5296FF");
				break;
			
		}
	}

	/// <summary>
	/// メッセージのカラー設定
	/// </summary>
	/// <param name="colorCode">カラーコード</param>
	private Color GetColor(string colorCode)
	{
		Color color;
		// Parses an HTML-style hex color string into a Unity Color.
		ColorUtility.TryParseHtmlString(colorCode, out color);
		return color;
	}

	/// <summary>
	/// ストーリー詳細ポップアップ表示（内容は別）
	/// </summary>
	/// <param name="gstoryId">GストーリーId</param>
	public void ShowPopupStoryDetail(int gstoryId)
	{
		// Logs the story ID, then loads the StoryDetailPopup prefab from Resources and shows it
		// through CommonPopupManager.
		Debug.Log("CLICK.STORYID:" + gstoryId.ToString());

		// ポップアップの生成
		GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
		popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gstoryId);
	}

	/// <summary>
	/// タイトル遷移処理
	/// </summary>
	/// <param name="titleId">TitleId</param>
	public void ShowTitleScene(int titleId)
	{
		// The title ID is written to SessionData under TITLE_SCENE_TITLE_ID before TitleScene is
		// loaded, so it is already stored when the new scene starts.
		Debug.Log("CLICK.TITLE:" + titleId.ToString());

		//タイトル再生の準備
		SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);
		//遷移
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
	}

	/// <summary>
	/// ×ボタン押す
	/// </summary>
	public void OnCloseButton()
	{
		// ポップアップ終了
		CommonPopupManager.ClosePopup();
	}
}
