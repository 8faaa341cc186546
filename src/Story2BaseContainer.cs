/*
 * Builds a home-screen section of story banners in NGUI: SetHomeBanner instantiates grid prefabs
 * under StoryBannerTable/StoryTable, each holding two items, and fills them from master story and
 * title data through CreateBanner and SetLayout. The layout type decides how many grids are
 * created, whether the see-more button appears and whether caption and rating widgets are kept.
 * Stories whose caption is empty are collected in the static gstoryHashList and sent as one
 * HomeCaptionDao request. Update then re-reads the captions each frame until none is empty.
 * Tapping an item opens a story detail popup, and the see-more button opens a popup with the whole
 * banner list.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class Story2BaseContainer : IHomeBanner
{
	
	[SerializeField]
	private	GameObject	mStoryBannerGrid;

	private int homeLayoutType;
	/// <summary>
	/// Set to true for layout types 14 and 17 in SetHomeBanner and nowhere set back to false.
	/// SetLayout reads it to decide whether rating and caption widgets survive.
	/// </summary>
	private bool isCaption;

	private const int FLAG_ON = 1;
	private const int FLAG_OFF = 0;
	/// <summary>
	/// Number of grid rows created. It stays 0 until SetHomeBanner finishes its loop, which keeps
	/// Update idle until then.
	/// </summary>
	private int baneerCount;
	private UILabel storyLabel;
	/// <summary>
	/// Because it is static, every instance shares this set, and each SetHomeBanner call replaces
	/// it with a new empty set.
	/// </summary>
	private static HashSet<int> gstoryHashList = new HashSet<int> (); //重複するものを除外するため、HashSetを使用
	/// <summary>
	/// Becomes true once a caption pass in Update finds every caption filled. Any empty caption
	/// sets it back to false, so the next frame tries again.
	/// </summary>
	private bool isCompNewList;
	/// <summary>
	/// HomeCaptionDaoで使っているLayoutIDが該当したら実行　prefabで設定している値
	/// </summary>
	private int story2baseLayoutType = 13;
	/// <summary>
	/// Same as type 13 (six items and the see-more button) but captions and ratings are kept.
	/// </summary>
	private int story2baseWithCaptionLayoutType = 14;
	/// <summary>
	/// Keeps captions but uses the default limit of 20 and never shows see-more.
	/// </summary>
	private int story2baseFreeStoryType = 17;
	void Awake()
	{
	}

	void Start()
	{

	}
	private void Update()
	{ 
		// Waits until SetHomeBanner has set baneerCount, then refreshes captions. The captions may
		// arrive later from the HomeCaptionDao request.
		if (baneerCount != 0 && isCompNewList == false ) {
			isCompNewList = true;
			Transform captionLabel;
			// Rows are named "01", "02"… by SetHomeBanner, so i.ToString("00") rebuilds those
			// names. For example, i = 2 and j = 1 gives
			// StoryBannerTable/StoryTable/02/Item1/CaptionLabel.
			for (int i = 1; i <= baneerCount; i++) {
				for(int j = 1;j < 3;j++)
				{
					captionLabel = this.transform.Find("StoryBannerTable/StoryTable/" + i.ToString("00") + "/Item" + j.ToString() + "/CaptionLabel");
					if (captionLabel == null)
						continue;
					UILabel caption = captionLabel.GetComponent<UILabel>();
					// When isCaption is false, SetLayout destroys the UILabel component but keeps
					// its GameObject, so that item is skipped here.
					if (caption == null)
						continue;

					// GstoryKeepClass is added in SetLayout and carries the story id used to look
					// up the caption.
					if (captionLabel.GetComponent<GstoryKeepClass> () == null)
						continue;
					
					string storyCaption = HomeDao.GetStoryCaption (captionLabel.GetComponent<GstoryKeepClass>().GstoryId);
					caption.text = storyCaption;
					if (string.IsNullOrEmpty (caption.text)) {
						isCompNewList = false;
					}

				}
			}

		}
	}
	/// <summary>
	/// HomeBannerの初期化処理を行う
	/// 引数の
	/// homeLayoutId;//ホーム裏側のレイアウトId
	/// homeLayoutType;//ホーム表側のレイアウトType
	/// displayLebel;//ホーム表側のレイアウト名
	/// name;//ホーム裏側のレイアウト名
	/// popopId;//ポップアップ生成時に参照するId
	/// iconImageUrl;//レイアウトのアイコンの画像URL
	/// homeLayoutBannerList//レイアウトに該当するバナーのリスト、/コラボバナーの場合は対象のものが入っているのは1つ
	/// </summary>
	/// <param name="layoutId">Layout identifier.</param>
	/// <param name="layoutType">Layout type.</param>
	/// <param name="displayLabel">Display label.</param>
	/// <param name="name">Name.</param>
	/// <param name="popupId">Popup identifier.</param>
	/// <param name="IconImageUrl">Icon image URL.</param>
	/// <param name="bannerList">Banner list.</param>
	/// 
	public IEnumerator SetHomeBanner(int layoutId, int layoutType, string displayLabel, string name, int popupId, string IconImageUrl, IList<MHomeLayoutBannerDto> bannerList)
	{
		// Clears ids queued by any earlier call. SetLayout adds ids to this set during the loop
		// below, and the end of this method sends them.
		gstoryHashList = new HashSet<int> ();
		homeLayoutType = layoutType;
		GameObject		layoutTable = transform.Find("StoryBannerTable").gameObject;


		// With an empty label the whole header is hidden, icon included, although the icon is
		// still set up below.
		if (displayLabel != string.Empty)
			transform.gameObject.transform.Find("ContentHeader/Label").GetComponent<UILabel>().text = displayLabel;
		else
			transform.gameObject.transform.Find("ContentHeader").gameObject.SetActive(false);

		if(IconImageUrl !=string.Empty)
		{
			// The icon object gets a UITexture for the lazily loaded image. After that its
			// UISprite is disabled and the size is fixed at 22×22.
			transform.gameObject.transform.Find("ContentHeader/Icon").gameObject.AddComponent<UITexture>();
			transform.gameObject.transform.Find("ContentHeader/Icon").gameObject.AddComponent<LazyLoadTexture>().SetUrl(IconImageUrl,
				(Texture2D Icon) =>
				{
					transform.gameObject.transform.Find("ContentHeader/Icon").GetComponent<UITexture>().mainTexture = Icon;
				});

			transform.gameObject.transform.Find("ContentHeader/Icon").GetComponent<UITexture>().width = 22;
			transform.gameObject.transform.Find("ContentHeader/Icon").GetComponent<UITexture>().height = 22;
			transform.gameObject.transform.Find("ContentHeader/Icon").GetComponent<UISprite>().enabled = false;
		}

		IList<MHomeLayoutBannerDto> homeLayoutBannerList = new List<MHomeLayoutBannerDto>();
		homeLayoutBannerList = bannerList;

		if (homeLayoutBannerList == null || homeLayoutBannerList.Count == 0)
		{
			Debug.LogError("homeLayoutBannerList is null");
			yield return null;
		}

		int indexBanner = 0;
		Transform storyTable = layoutTable.transform.Find("StoryTable");
		GameObject seeMoreButton = storyTable.transform.Find("MoreStory").gameObject;

		//表示数制限 layoutTypeによって制限される表示件数が変わる
		//デフォルトは20件表示　スクロール不要ストーリーの表示件数指定が変わります
		int displayLimitCount = 20;
		// Example: type 13 with 9 banners gives a limit of 6 and turns on MoreStory. Type 17 keeps
		// the limit of 20 and never shows the button.
		if (layoutType == story2baseLayoutType || layoutType == story2baseWithCaptionLayoutType)
		{
			displayLimitCount = 6;		//SeeMore対象のため6件表示

			//6件以上ならもっと見るボタンを出す
			if(homeLayoutBannerList.Count > displayLimitCount)
			{
				seeMoreButton.SetActive(true);
			}
		}

		//キャプション表示付きのレイアウトタイプかの判定 キャプション表示付タイプならisCaptionにtrueを代入する
		if (layoutType == story2baseWithCaptionLayoutType || layoutType == story2baseFreeStoryType)
		{
			isCaption = true;
		}

		// The first row is created before the loop, so indexBanner is already 1 when the first
		// banner is placed into row "01".
		GameObject bannerObject = GameObject.Instantiate<GameObject>(mStoryBannerGrid, storyTable);;
		bannerObject.name = (indexBanner+1).ToString("00");
		indexBanner++;

		bool isCreate = true;
		foreach (MHomeLayoutBannerDto bannerItem in homeLayoutBannerList)
		{
			//バナーがGStoryの場合
			MGstoryDto mGstoryDto = MasterDao.MGstoryDao.GetDto(bannerItem.GstoryId);
			// Banners whose story or title master entry is missing are skipped here. SetLayout
			// repeats the same check.
			if (mGstoryDto == null)
			{
				continue;
			}


			MTitleDto mTitleDto = MasterDao.MTitleDao.GetDto(mGstoryDto.TitleId);
			if (mTitleDto == null)
			{
				continue;
			}

			// A new row is made only after the previous CreateBanner reported its row as full.
			// Each row holds two items, so the row count is capped at displayLimitCount / 2. With
			// a limit of 6, rows 02 and 03 are created (2 ≤ 3, 3 ≤ 3), but 4 ≤ 3 fails. Later
			// banners then meet a full row 03, and CreateBanner places nothing.
			if (isCreate == false)
			{
				
				if (indexBanner + 1 <= displayLimitCount / 2)
				{
				bannerObject = GameObject.Instantiate<GameObject>(mStoryBannerGrid, storyTable);
				bannerObject.name = (indexBanner+1).ToString("00");
				indexBanner++;
				}

			}

			// The callback runs synchronously inside CreateBanner, so isCreate is up to date
			// before the next iteration.
			CreateBanner(bannerObject, bannerItem, (bool isFull) =>
				{
				    if (isFull == true)
					isCreate = false;
					else
					isCreate = true;
				});
		}

		//コンテンツバナー数
		baneerCount = indexBanner;
		// Only the last row is checked. If one of its items is still inactive (an odd item count),
		// the row collider is moved toward the filled item.
		foreach (Transform t in bannerObject.GetComponent<UIGrid>().GetChildList())
		{
			if (t.gameObject.activeSelf == false)
			{
				bannerObject.GetComponent<BoxCollider>().center = new Vector3 (-125f,-40f,5);
			}
		}

		// Waits one frame so the new rows and the deferred Destroy calls from SetLayout have taken
		// effect before the table lays out its rows.
		yield return null;
		storyTable.GetComponent<UITable>().Reposition();

		//seeMoreボタンイベント作成
		EventDelegate onClickEventseeMore = new EventDelegate (this, "ShowPopupSeeMore");
		// The parameter indexes follow ShowPopupSeeMore's argument order: layoutType, layoutId,
		// banner list, popupId, label.
		onClickEventseeMore.parameters[0].value = layoutType;
		onClickEventseeMore.parameters[1].value = layoutId;
		onClickEventseeMore.parameters[2].value = homeLayoutBannerList;
		onClickEventseeMore.parameters[3].value = popupId;
		onClickEventseeMore.parameters[4].value = displayLabel;

		UIEventTrigger triggerseeMore = seeMoreButton.transform.Find("label").GetComponent<UIEventTrigger>();
		triggerseeMore.onClick.Add(onClickEventseeMore);

		UIWidget storyLayout = transform.GetComponent<UIWidget>();

		#pragma warning disable
		// 親のBaseContainerが持つUITable.Repositionが呼ばれて
		// 親とこのクラスのUIAnchor指定で競合が起こることがあるため、未使用のUIAnchor項目もここで指定/更新する
		storyLayout.leftAnchor.target = transform.gameObject.GetComponentInParent<UITable>().transform;
		// A relative value of 0.5 with no offset ties both the left and the right edge to the
		// horizontal centre of the parent UITable.
		storyLayout.leftAnchor.relative = 0.5f;
		storyLayout.leftAnchor.absolute = 0;
		
		storyLayout.rightAnchor.target = transform.gameObject.GetComponentInParent<UITable>().transform;
		storyLayout.rightAnchor.relative = 0.5f;
		storyLayout.rightAnchor.absolute = 0;
		#pragma warning restore

		storyLayout.ResetAnchors();
		storyLayout.UpdateAnchors();

		// Sends one request for every story whose caption was empty. Update then fills the labels
		// once HomeDao returns text for them.
		if (gstoryHashList.Count != 0) {
			var tmpKeyList = gstoryHashList.ToList ();
			Dictionary<string,object>request = new Dictionary<string, object> ();
			request.Add ("gstory_id",tmpKeyList);
			StartCoroutine(HomeCaptionDao.Using(request));
		}



	}

	/// <summary>
	/// バナー生成
	/// </summary>
	private void CreateBanner(GameObject bannerParent,MHomeLayoutBannerDto homeLayoutBannerDto, Action<bool> isFull)
	{
		// Item1 is filled first and Item2 second. The callback reports false after Item1, and true
		// after Item2 or when both are already active.
		GameObject thumnail1 = bannerParent.transform.Find("Item1").gameObject;
		GameObject thumnail2 = bannerParent.transform.Find("Item2").gameObject;

		if (thumnail1.activeSelf == false)
		{
			thumnail1.SetActive(true);
			SetLayout(thumnail1, homeLayoutBannerDto);
			isFull (false);
			return;
		}

		if (thumnail2.activeSelf == false)
		{
			thumnail2.SetActive(true);
			SetLayout(thumnail2, homeLayoutBannerDto);
			isFull (true);
			return;
		}
		isFull (true);
		return;
	}

	/// <summary>
	/// バナーへ必要なデータの格納
	/// </summary>
	private void SetLayout(GameObject thumnail , MHomeLayoutBannerDto homeLayoutBannerDto)
	{
		int gstoryId = homeLayoutBannerDto.GstoryId;
		int rewardFlag = homeLayoutBannerDto.RewardFlag;

		MGstoryDto mGstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
		if (mGstoryDto == null)
		{
			return;
		}


		MTitleDto mTitleDto = MasterDao.MTitleDao.GetDto(mGstoryDto.TitleId);
		if (mTitleDto == null)
		{
			return;
		}

		int titleId = mGstoryDto.TitleId;
		string thumnailUrl = mGstoryDto.ImgUrl;
		string titleImgUrl = mTitleDto.ImgUrl;
		string storyName = mGstoryDto.Name;
		string displayLabel = mGstoryDto.Detail;
		// The caption may be empty at this point. In that case the id is queued below for the
		// HomeCaptionDao request, and Update fills the label later.
		string displayLabel2 = HomeDao.GetStoryCaption(gstoryId);
		string endDate = homeLayoutBannerDto.EndDate;
		double rating = mGstoryDto.RatingAverage;
		int ratingCount =mGstoryDto.RatingCount;
		Color titleColor = mTitleDto.BgColor1;
		Color color = GetColor ("#0E143AFF");
		bool newFlag = mGstoryDto.NewStoryFlag;
		//ストーリー名
		UILabel story = thumnail.transform.Find("Story").GetComponent<UILabel>();
		story.text = storyName;
		story.color = color;
		story.effectColor = color;
		//キャプション
		UILabel captionLabel = thumnail.transform.Find("CaptionLabel").GetComponent<UILabel>();
		captionLabel.text = displayLabel2;
		captionLabel.color = GetColor ("#9B9B9BFF");
		captionLabel.effectColor = GetColor ("#9B9B9BFF");

		//ワインドアップギャラリー追加要素
		GstoryKeepClass keepStory = thumnail.transform.Find ("CaptionLabel").gameObject.AddComponent<GstoryKeepClass> ();
		keepStory.GstoryId = gstoryId;
		if (string.IsNullOrEmpty (displayLabel2)&& gstoryId !=0) {
			gstoryHashList.Add(gstoryId);
		}

		//説明ラベル
		GameObject displayLabel1 = thumnail.transform.Find("DisplayLabel").gameObject;
		// An end date takes priority over the story detail text. The detail text is not shown for
		// layout type 18. When neither applies, the whole DisplayLabel is hidden.
		if (!string.IsNullOrEmpty(endDate))
		{
			// DateTime.Parse throws if endDate is not a parseable date. Only month, day, hour and
			// minute go into the message.
			DateTime dt = DateTime.Parse (endDate);
			displayLabel1.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.FreeStoryEndTime,dt.Month,dt.Day,dt.Hour,dt.Minute);
		}
		else if (!string.IsNullOrEmpty(displayLabel) && homeLayoutType != 18)
		{
			displayLabel1.transform.Find("Label").GetComponent<UILabel>().text = displayLabel;
		}
		else
		{
			displayLabel1.SetActive(false);
		}
		//報酬ラベル
		GameObject rewardLabel = thumnail.transform.Find("RewardLabel").gameObject;
		if (rewardFlag == FLAG_ON)
		{
			rewardLabel.SetActive(true);
		}
		else
		{
			rewardLabel.SetActive(false);
		}

		//ユーザ評価

		//ソロストーリー or 有料ソロストーリー or イラストストーリーの場合、ユーザー評価を表示しない
		if(mGstoryDto.StoryType == 1 || mGstoryDto.StoryType == 3 || mGstoryDto.StoryType == 5)
		{
			thumnail.transform.Find("Rating").gameObject.SetActive(false);
			thumnail.transform.Find("RatingCount").gameObject.SetActive(false);
		}
		else
		{
			UIProgressBar storyrate = thumnail.transform.Find("Rating").GetComponent<UIProgressBar>();
			storyrate.value = (float)rating / 5f;
			//UIParent
			thumnail.transform.Find("Rating/Background").parent = thumnail.transform;
			UILabel storyCount = thumnail.transform.Find("RatingCount").GetComponent<UILabel>();

			storyCount.text = "(" + ratingCount.ToString() + ")";
		}

		//NEWアイコン
		thumnail.transform.Find("NewBand").gameObject.SetActive(newFlag);

		//コンテンツバナーイベント生成
		EventDelegate onClickEvent = new EventDelegate(this, "ShowPopupStoryDetail");
		onClickEvent.parameters[0].value = gstoryId;
		UIEventTrigger trigger = thumnail.transform.Find("EventTrigger").GetComponent<UIEventTrigger>();
		trigger.onClick.Add(onClickEvent);

		//サムネイル画像
		thumnail.AddComponent<LazyLoadTexture>().SetUrl(thumnailUrl,
			(Texture2D texture) => 
			{
				thumnail.transform.Find("Loading").gameObject.SetActive(false);
				thumnail.transform.Find("Icon").GetComponent<UITexture>().mainTexture = texture;
				thumnail.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;
			});

		//タイトルロゴ画像
		thumnail.AddComponent<LazyLoadTexture>().SetUrl(titleImgUrl,
			(Texture2D texture) => 
			{
				thumnail.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
			});

		//キャプション表示付きでなければRating,RatingCount,CaptionLabelを削除
		if (isCaption == false)
		{
			GameObject.Destroy(thumnail.transform.Find("Rating").gameObject);
			GameObject.Destroy(thumnail.transform.Find("RatingCount").gameObject);
			// Destroys the UILabel component itself, not its GameObject.
			GameObject.Destroy(captionLabel);
			Transform background = thumnail.transform.Find("Background");
			if (background != null)
			{
				GameObject.Destroy(background.gameObject);
			}

		}
		//hommemanager一部改修で表示件数超過を入れる場所
		thumnail.transform.Find("EventTrigger").gameObject.AddComponent<HomeLayoutBannerItem> ().Init(homeLayoutBannerDto,this,HomeSceneController.E_HomeLayoutType.storyLayoutType);
	}

	/// <summary>
	/// ストーリー詳細を表示する
	/// </summary>
	public void ShowPopupStoryDetail(int gstoryId)
	{

		Debug.Log("CLICK.STORYID;" + gstoryId.ToString());
		// UIEventTrigger.current is the trigger that fired this call, so its HomeLayoutBannerItem
		// belongs to the tapped item.
		HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());
		GameObject ContentListPopupGameObject = CommonPopupManager.ShowPopup((GameObject)Resources.Load("Prefabs/Popup/StoryDetailPopup"), null);
		StoryDetailPopup contentsDetailPopup = ContentListPopupGameObject.GetComponent<StoryDetailPopup>();
		contentsDetailPopup.ShowStoryDetailPopup(gstoryId);
	}
	public void ShowPopupSeeMore(int layoutType, int layoutId,IList<MHomeLayoutBannerDto> homeLayoutBannerList,int popupId,string label)
	{
		Debug.Log("CLICK.SEEMORE.layoutType:" + layoutType);

		//　targetPageのPlayerPrefs.SetStringはbannerId.になっていたが、ランキングページ以外は指定がない。とりあえず値をnullにしておく
		GameObject layoutListPopupGameObject = CommonPopupManager.ShowPopup((GameObject)Resources.Load("Prefabs/Popup/SeeMorePopup"),null);
		SeeMorePopup seeMorePopup = layoutListPopupGameObject.GetComponent<SeeMorePopup>();
		seeMorePopup.ShowSeeMorePopup(layoutType, layoutId , homeLayoutBannerList,popupId,label);
	}

	private	Color GetColor(string colorCode)
	{
		Color color;
		// Parses an HTML-style hex code such as "#0E143AFF" (RGBA) into a Unity Color. The bool
		// result of TryParseHtmlString is not checked.
		ColorUtility.TryParseHtmlString(colorCode, out color);
		return	color;
	}
}
