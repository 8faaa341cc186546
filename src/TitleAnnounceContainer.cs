/*
 * Builds a looping, swipeable strip of announcement banners for the title id held in SessionData,
 * with a row of indicator dots under it. Start loads and reorders the entries through BannerSort.
 * It then clones a banner template per entry into BannerGrid and a dot template into DotGrid, and
 * lays them out with UIGrid. Each frame, Update either drags the grid with the pointer or advances
 * one cell every BANNER_SCROLL_INTERVAL seconds, then moves banners that drift more than half the
 * strip away to the other side so the strip never ends. Press and release toggle between dragging
 * and a tweened snap to a cell, and a tap runs the action stored on the banner's entry.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TitleAnnounceContainer : MonoBehaviour
{
	/// <summary>
	/// 1バナーあたりの幅
	/// </summary>
	private const float BANNER_CELL = 420;

	/// <summary>
	/// スクリーン座標からUI座標に変換する際に必要になる
	/// </summary>
	private float mScreenRate = 1f;

	/// <summary>
	/// バナーに自動で次の画像へ移動するアニメーションを設定
	/// </summary>
	private const float BANNER_SCROLL_INTERVAL = 5.5f;


	/// <summary>
	/// ドット連動バナー用の変数
	/// </summary>
	private GameObject	mBannerBase;
	private GameObject	mDotBase;
	private Transform	mBannerGrid;
	private Transform	mDotGrid;
	private TweenPosition	mBannerTween;
	/// <summary>
	/// Unbounded cell counter that may go negative or past the banner count; only GetDotGridTween
	/// reads it, reduced modulo mBannerDotNum.
	/// </summary>
	private int			mNowIndex;
	/// <summary>
	/// Counts entries and dots, not banner objects, which number four when there are two entries.
	/// </summary>
	private int			mBannerDotNum;
	private float		mBannerTweenTimer;

	private Transform	mFirstBanner;
	private Transform	mLastBanner;

	private List<GameObject>	mBannerList;

	private UIScrollView	mParentScrollView;

	private bool	mIsCheckScroll;
	/// <summary>
	/// True between OnPressBanner and OnReleaseBanner; while set, Update moves the grid with the
	/// pointer and the auto-scroll timer is paused.
	/// </summary>
	private bool	mIsDrag;
	/// <summary>
	/// Pointer x in screen pixels from the last dragged frame; RepositionBanner compares it with
	/// the release position to get the swipe direction.
	/// </summary>
	private float	mBeforeX;
	private float	mBeforeY;

	/// <summary>
	/// Grid x from the previous frame; recentering in Update happens only when this equals the
	/// current x, that is, when the grid is at rest.
	/// </summary>
	private float	mPrevGridPosX;

	/// <summary>
	/// 取得したデータを保持する
	/// </summary>
	IList<MTitleAnnounceBannerDto> mMTitleAnnounceDtoList;

	// Use this for initialization
	void Start ()
	{
		//解像度を取得してUI座標を取得する際の割合を取得
		this.mScreenRate = (float)854 / (float)Screen.height;

		// BannerGrid must carry TweenPosition and UIGrid, and each grid must hold a template child
		// that is cloned per banner or dot.
		this.mBannerGrid		= this.transform.Find("BannerGrid");
		this.mBannerTween		= this.mBannerGrid.GetComponent<TweenPosition>();
		this.mBannerBase		= this.mBannerGrid.Find("BannerBase").gameObject;
		this.mDotGrid			= this.transform.Find("DotGrid");
		this.mDotBase			= this.mDotGrid.Find("DotBase").gameObject;

		var announceBannerList = MasterDao.MTitleAnnounceBannerDao.GetDtoListTitle(SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1));
		// Returning here or at the empty check leaves mBannerDotNum at 0, so Update,
		// ShowFirstBanner and ShowNextBanner all return at once.
		if (announceBannerList == null)
		{
			return;
		}

		mMTitleAnnounceDtoList = BannerSort(announceBannerList);

		this.mBannerDotNum = mMTitleAnnounceDtoList.Count;

		if (this.mBannerDotNum == 0)
		{
			return;
		}

		mBannerList = new List<GameObject>();
		for (int i = 0; i < this.mBannerDotNum; i++)
		{
			// Banners and dots are named 0..n-1; GetDotGridTween finds dots by these names.
			this.mBannerList.Add(CreateBanner(i, mMTitleAnnounceDtoList[i].ImgUrl, true));
		}

		// With two entries, copies named 2 and 3 are added without dots, giving four cells so a
		// neighbour can sit on each side of the visible banner while Update wraps the far one.
		if (this.mBannerDotNum == 2)
		{
			for (int i = 0; i < this.mBannerDotNum; i++)
			{
				this.mBannerList.Add(CreateBanner(i + 2, mMTitleAnnounceDtoList[i].ImgUrl, false));
			}
		}

		// Templates leave the grids before Reposition, so UIGrid lays out only the clones. The
		// cell math assumes the grid's cell width equals BANNER_CELL.
		this.mBannerBase.transform.parent	= this.transform;
		this.mDotBase.transform.parent		= this.transform;

		this.mBannerBase.SetActive(false);
		this.mDotBase.SetActive(false);

		this.mBannerGrid.GetComponent<UIGrid>().Reposition();

		// mNowIndex is still 0 here, so dot 0 is lit.
		this.ShowFirstBanner();
	}

	/// <summary>
	/// 情報を取得
	/// チュートリアル対応
	/// </summary>
	IList<MTitleAnnounceBannerDto> BannerSort(IList<MTitleAnnounceBannerDto> announceBannerList)
	{
		// A single entry skips the tutorial check and its coroutine.
		if (announceBannerList.Count == 1)
		{
			return announceBannerList;
		}

		var tmp = new List<MTitleAnnounceBannerDto>(announceBannerList.Count);
		var tmpList = new List<MTitleAnnounceBannerDto>(announceBannerList.Count);
		MTitleAnnounceBannerDto dto = null;
		bool isTutorial = false;

		// チュートリアルフラグを獲得
		var isTutorialFlags = UserDao.GetDtoTutoriaDisplay(TutorialType.TitleSceneBanner, SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1));
		// With the flag set, the tutorial banner leads only once six days have passed since its
		// show date (show on day 1 gives offerEnd day 7) and the title is unpaid. Otherwise the
		// flag is updated and the banner goes last.
		if(isTutorialFlags == true)
		{
			DateTime showDate = UserDao.GetShowTutorialTitleDate(SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1));
			DateTime offerEnd = showDate.AddDays(6);
			bool isPayment = (offerEnd <= DateTime.Today &&
							  (!UserDao.isTitlePurchase(SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1))));

			if(isPayment)
			{
				isTutorial = true;
			}

			if(!isTutorial)
			{
				StartCoroutine(TutorialUpdateDao.Using(TutorialType.TitleSceneBanner, true, SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1)));
			}
		}

		foreach(var info in announceBannerList)
		{
			// If several entries have TutorialId 1, only the last one found is kept.
			if(info.TutorialId == 1)
			{
				//チュートリアル用dtoを発見
				dto = info;
			}
			else
			{
				tmpList.Add(info);
			}
		}

		// Example: A, T, B with T the tutorial entry gives T, A, B when isTutorial, else A, B, T.
		// If every entry is a tutorial entry and isTutorial is false, the result is empty.
		if (dto != null)
		{
			if(isTutorial)
			{
				tmp.Add(dto);
			}

			for(int i = 0; i < tmpList.Count; i++)
			{
				tmp.Add(tmpList[i]);

				//最後のバナー
				if(!isTutorial && tmpList.Count - 1 == i)
				{
					tmp.Add(dto);
				}
			}
		}
		else
		{
			tmp = tmpList;
		}

		return tmp;
	}
	
	// Update is called once per frame
	void Update ()
	{
		//バナーが1つのみの場合はUpdate処理を行わない
		if (this.mBannerDotNum <= 1)
		{
			return;
		}

		if (this.mIsDrag)
		{
			// Pixel delta is scaled to UI units: on a 1708-pixel-tall screen the rate is 0.5, so a
			// 100 px drag moves the grid 50 units.
			float offsetX = (Input.mousePosition.x - this.mBeforeX) * this.mScreenRate;

			this.mBannerGrid.localPosition = new Vector3(
				this.mBannerGrid.localPosition.x + offsetX,
				this.mBannerGrid.localPosition.y,
				this.mBannerGrid.localPosition.z);

			this.mBeforeX = Input.mousePosition.x;
		}
		else
		{
			// OnReleaseBanner zeroes the timer, so the next auto-advance comes 5.5 s after
			// release.
			this.mBannerTweenTimer += Time.deltaTime;

			if (BANNER_SCROLL_INTERVAL < this.mBannerTweenTimer)
			{
				this.mBannerTweenTimer = 0;

				this.ShowNextBanner();
			}
		}

		float gridPosX = this.mBannerGrid.localPosition.x;

		// Keeps the grid x from growing without bound. mNowIndex moves by Count*500, a multiple of
		// mBannerDotNum, so the lit dot is unchanged.
		if (this.mPrevGridPosX == gridPosX)
		{
			if (gridPosX > 210000)
			{
				this.mBannerGrid.localPosition = new Vector3(this.mBannerGrid.localPosition.x - 210000, 0, 0);
				this.mNowIndex += this.mBannerList.Count*500;
			}
			else if (gridPosX < -210000)
			{
				this.mBannerGrid.localPosition = new Vector3(this.mBannerGrid.localPosition.x + 210000, 0, 0);
				this.mNowIndex -= this.mBannerList.Count*500;
			}
		}
		this.mPrevGridPosX = gridPosX;

		// Example: 3 banners give rangeX 1260. With the grid at -840, banner 0 at x 0 has offset
		// -840 < -630, so it moves to 1260 and shows right of banner 2. Each banner moves by at
		// most one strip length per frame.
		float rangeX = BANNER_CELL * this.mBannerList.Count;

		foreach(var bannerObject in this.mBannerList)
		{
			float offsetX = bannerObject.transform.localPosition.x + gridPosX;

			if (offsetX > 0.5f*rangeX)
			{
				bannerObject.transform.localPosition = new Vector3(bannerObject.transform.localPosition.x - rangeX, 0, 0);
			}
			else if (offsetX < -0.5f * rangeX)
			{
				bannerObject.transform.localPosition = new Vector3(bannerObject.transform.localPosition.x + rangeX, 0, 0);
			}
		}
	}

	/// <summary>
	/// 最初のバナー画像を設定する
	/// </summary>
	private void ShowFirstBanner()
	{
		if (this.mBannerDotNum <= 0)
		{
			return;
		}

		TweenColor tween = this.GetDotGridTween(this.mNowIndex);
		tween.ResetToBeginning();
		tween.PlayForward();
	}

	/// <summary>
	/// 自動で次のバナー画像を見せる
	/// </summary>
	private void ShowNextBanner()
	{
		if (this.mBannerDotNum <= 0)
		{
			return;
		}

		// Uses the real grid position, so a partial drag still advances one cell: x = -900 gives
		// floor(2.14)+1 = 3.
		int nextIndex = (int)Mathf.Floor(-1 * this.mBannerGrid.localPosition.x / BANNER_CELL) + 1;
		this.PlayBannerMoveAnimation(nextIndex, 0.5f);
	}

	/// <summary>
	/// スワイプが終了した際に、バナー画像の座標を調整をする
	/// </summary>
	private void RepositionBanner()
	{
		if (this.mBannerDotNum <= 0)
		{
			return;
		}

		float move = 0.1f;

		// mBeforeX holds the x from the last dragged frame, so the comparison reflects the final
		// movement direction.
		float nowMouseX = Input.mousePosition.x;

		if (this.mBeforeX > nowMouseX)
		{
			move = 0.9f;
		}

		// Example at x = -500 (1.19 cells): a leftward release gives floor(2.09) = 2, anything
		// else floor(1.29) = 1. A left swipe past 0.1 cells advances, and other swipes snap back
		// unless past 0.9 cells.
		int nextIndex = (int)Mathf.Floor(move - this.mBannerGrid.localPosition.x / BANNER_CELL);

		PlayBannerMoveAnimation(nextIndex, 0.2f);
	}

	/// <summary>
	/// 指定したインデックスに設定されているバナー画像まで移動するアニメーションを実行する
	/// </summary>
	/// <param name="nextIndex">移動先インデックス番号</param>
	/// <param name="animDuration">アニメーションを実行する継続時間</param>
	private void PlayBannerMoveAnimation(int nextIndex, float animDuration)
	{
		int toX = nextIndex * -(int)BANNER_CELL;

		this.mBannerTween.duration = animDuration;
		// Starting from the current position lets the snap continue from where a drag stopped.
		this.mBannerTween.from = this.mBannerGrid.localPosition;
		this.mBannerTween.to = new Vector3(toX, this.mBannerGrid.localPosition.y, this.mBannerGrid.localPosition.z);
		this.mBannerTween.ResetToBeginning();
		this.mBannerTween.PlayForward();

		TweenColor nowDot = this.GetDotGridTween(this.mNowIndex);
		TweenColor nextDot = this.GetDotGridTween(nextIndex);

		// Indices a whole loop apart map to the same dot, which then keeps its state.
		if (nowDot != nextDot)
		{
			nowDot.PlayReverse();

			nextDot.ResetToBeginning();
			nextDot.PlayForward();
		}

		this.mNowIndex = nextIndex;
	}

	/// <summary>
	/// 指定したインデックスに一致するドット画像のアニメーションコンポーネントを取得する
	/// </summary>
	private TweenColor GetDotGridTween(int index)
	{
		// Example: index -1 with 3 dots gives dot 2.
		int unsignedIndex = this.UnsignedMod(index, this.mBannerDotNum);

		return this.mDotGrid.Find(unsignedIndex.ToString()).GetComponent<TweenColor>();
	}

	/// <summary>
	/// 指定した数値を正の数で出力する
	/// </summary>
	private int UnsignedMod(int a, int b)
	{
		// Floor division keeps the result in 0..b-1: a = -1, b = 3 gives -1 - (-1*3) = 2.
		return a - (int)Mathf.Floor((float)a / (float)b) * b;
	}

	/// <summary>
	/// バナー画像とドット画像を新規で作成する
	/// </summary>
	/// <param name="index">連番で付けられたID</param>
	/// <param name="imagePath">バナー画像までのパス</param>
	/// <param name="createDotFlag">ドット画像を生成する場合はtrue</param>
	/// <returns>作成したバナーGameObject</returns>
	private GameObject CreateBanner(int index, string imagePath, bool createDotFlag)
	{
		GameObject bunnerObject = Instantiate(this.mBannerBase, this.mBannerGrid) as GameObject;

		bunnerObject.name = index.ToString();

		// Any non-zero index overwrites mLastBanner, so it ends as the last banner created.
		if (index == 0)
		{
			this.mFirstBanner = bunnerObject.transform;
		}
		else
		{
			this.mLastBanner = bunnerObject.transform;
		}

		// バナー設定
		EventDelegate tap = new EventDelegate(this, "OnTapBanner");
		tap.parameters[0].value = index;
		UIEventTrigger trigger = bunnerObject.GetComponent<UIEventTrigger>();
		trigger.onClick.Add(tap);

		EventDelegate press = new EventDelegate(this, "OnPressBanner");
		trigger.onPress.Add(press);

		EventDelegate release = new EventDelegate(this, "OnReleaseBanner");
		trigger.onRelease.Add(release);

		if (createDotFlag)
		{
			// ドット画像の土台を作成
			GameObject dotObject = Instantiate(this.mDotBase, this.mDotGrid) as GameObject;
			dotObject.name = index.ToString();
		}

		// バナー画像を読み込む
		StartCoroutine(CommonWebRequest.Texture(imagePath, (Texture2D texture) =>
		{
			bunnerObject.transform.Find("Loading").gameObject.SetActive(false);
			bunnerObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
			bunnerObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
		}, 0, 0));
		return bunnerObject;
	}

	/// <summary>
	/// バナー画像がタッチされた際の処理
	/// </summary>
	public void OnTapBanner(int index)
	{
		// The modulo maps copies 2 and 3 back to entries 0 and 1.
		var dto = mMTitleAnnounceDtoList[index % mBannerDotNum];
		if (dto.ActionType == MTitleAnnounceBannerDto.ACTION_TYPE.SCENE)
		{
			// Unlisted names do nothing, and "TitleListScene" opens SearchTop.
			switch (dto.ActionData)
			{
				case "HomeScene":
					StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
					break;
				case "MyPageScene":
					StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyPageScene));
					break;
				case "BookshelfScene":
					StartCoroutine(CommonSceneManager.LoadScene(SceneName.BookshelfScene));
					break;
				case "TitleListScene":
					StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
					break;
			}
		}
		//ストーリーの再生
		else if (dto.ActionType == MTitleAnnounceBannerDto.ACTION_TYPE.STORY_PLAY)
		{
			int scenarioId = System.Convert.ToInt32(dto.ActionData);
			// Non-positive ids are ignored.
			if (0 < scenarioId)
			{
				SessionData.Set(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
			}
		}
		else if (dto.ActionType == MTitleAnnounceBannerDto.ACTION_TYPE.TITLE_PAGE)
		{
			// Reloads TitleScene, whose Start reads this new id.
			SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, int.Parse(dto.ActionData));
			StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
		}
		//絵本の詳細ポップアップ
		else if(dto.ActionType == MTitleAnnounceBannerDto.ACTION_TYPE.GSTORY_POPUP)
		{
			var gstoryId = int.Parse(dto.ActionData);
			ShowPopupStoryDetail(gstoryId);
		}
		//アプリ外のブラウザで表示
		else if(dto.ActionType == MTitleAnnounceBannerDto.ACTION_TYPE.WEB_BROWSER)
		{
			Application.OpenURL(dto.ActionData);
		}
		//アプリ内のwebviewで表示
		else if(dto.ActionType == MTitleAnnounceBannerDto.ACTION_TYPE.WEB_VIEW)
		{
			GameObject webView = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
			webView.GetComponent<WebViewPopup>().SetUrl(dto.ActionData);
		}
		//キャンペーン一覧ポップアップ
		else if (dto.ActionType == MTitleAnnounceBannerDto.ACTION_TYPE.CAMPAIGN_PAGE)
		{
			GameObject objPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CampaignListPopup"), () => { });
			objPopup.GetComponent<CampaignListPopup>().ShowCampaignListPopup();

			// Stores the latest campaign date only when it compares greater than the saved one.
			if (HomeDao.CampaignLatestDate != null && HomeDao.CampaignLatestDate.CompareTo(SolteDor.VCPermanentData.GetData("NEW_DISPLAY_CAMPAIGN")) == 1)
			{
				SolteDor.VCPermanentData.SetData("NEW_DISPLAY_CAMPAIGN", HomeDao.CampaignLatestDate);
			}
		}
	}

	/// <summary>
	/// ストーリー閲覧ポップアップ表示
	/// </summary>
	/// <param name="gstoryId"></param>
	public void ShowPopupStoryDetail(int gstoryId)
	{
		GameObject _objPopup= CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
		_objPopup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gstoryId);
	}
	/// <summary>
	/// バナーが長押しされた際に、スワイプ可能な状態にする
	/// </summary>
	public void OnPressBanner()
	{
		this.mIsDrag = true;

		this.mBeforeX = Input.mousePosition.x;
		this.mBeforeY = Input.mousePosition.y;

		// Stops any running snap or auto-scroll so the drag starts from the grid's current
		// position.
		this.mBannerTween.enabled = false;
	}

	/// <summary>
	/// Ends the drag, restarts the auto-scroll countdown and snaps to the cell RepositionBanner
	/// picks.
	/// </summary>
	public void OnReleaseBanner()
	{
		this.mIsDrag = false;
		this.mBannerTweenTimer = 0;

		this.RepositionBanner();
	}
}
