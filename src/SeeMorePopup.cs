/*
 * Builds a scrolling "see more" popup that lists story, title or bundle banners, each cloned from
 * a template object and laid out by NGUI grids and a table. Awake must run first: it caches child
 * transforms and takes the three templates out of their grids. One of the Show methods then sets
 * the header, creates one clone per entry through CreateBanner3 (stories), CreateBanner2 (titles)
 * or CreateBanner (bundles), names each clone by its loop index and repositions the layout. Story
 * ids whose captions are empty go into a static set that is sent to HomeCaptionDao, and Update
 * then copies captions into the story labels every frame until none is empty. Taps are wired
 * through NGUI EventDelegates to handlers that open exchange or detail popups or load another
 * scene, and the popup close callbacks use the index-to-id maps to find clones by name and switch
 * their buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SolteDor;

public class SeeMorePopup : MonoBehaviour
{
	//----------------------------------------------------------------
	// レイアウトタイプ ※追加時は必ずマスタのm_display_layout_typeも追加すること
	//----------------------------------------------------------------
	private int storyLayoutType                  = 2; // ストーリー
	/// <summary>
	/// ShowSeeMorePopup compares its layoutType argument with these values. Title (1) builds title
	/// banners, and the seven story values build story banners. Any other value builds nothing, but
	/// index still counts every entry.
	/// </summary>
	private int titleLayoutType                  = 1; // タイトル
	private int storyWithBackgroundLayoutType    = 4; // ストーリー(背景つき)
	private int story2baseLayoutType             = 13; // ストーリー2列(キャプションなし)
	private int story2baseWithCaptionLayoutType  = 14; // ストーリー2列(キャプションあり)
	private int storyListLayoutType              = 15; // ストーリー(リスト表示)
	private int freeStoryLayoutType              = 17; // 無料ストーリー
	private int scenarioChoiceStoryLayoutType    = 18; // 選択肢ストーリー

	//----------------------------------------------------------------
	// 画面構築用
	//----------------------------------------------------------------
	[SerializeField] private GameObject[]         containers           = default;          // SeeMoreコンテナ   ***公開***
	private Transform      contentsTable       = null;             // 構成コンテナ
	private GameObject     mContentHeader      = null;             // ヘッダー
	private GameObject     mHeaderLabel        = null;             // ポップアップタイトル ラベル
	private GameObject     mHeaderImg          = null;             // ポップアップタイトル コンテナ
	/// <summary>
	/// Maps a story banner's index, which is also its GameObject name under mStoryGrid, to its
	/// gstory id. ShowPopupStoryDetail's close callback walks it to update the banners. Entries are
	/// added with Dictionary.Add, so building banners twice on one instance reuses indexes from 0
	/// and throws ArgumentException on an existing key.
	/// </summary>
	private Dictionary<int, int>  mIndexToGstory      = new Dictionary<int, int>();   // Story
	
	private Transform      mStory              = null;             // ストーリーコンテナ
	private Transform      mTitle              = null;             // タイトルコンテナ
	private Transform	   mBundle			   = null;  // まとめ買いコンテナ

	private Transform      mStoryGrid          = null;             // ストーリーグリッド
	/// <summary>
	/// The three Base objects are templates. Awake detaches and deactivates them, and the
	/// CreateBanner methods instantiate them into the grids.
	/// </summary>
	private GameObject     mStoryBase          = null;             // ストーリーコンテナ　プレハブ
	private Transform      mTitleGrid          = null;             // タイトルグリッド
	private GameObject     mTitleBase          = null;             // タイトルコンテナ　プレハブ
	private Transform      mBundleGrid         = null;             // セットアップグリッド
	private GameObject     mBundleBase         = null;             // まとめ買いコンテナ　プレハブ
	/// <summary>
	/// Same index-to-id scheme as mIndexToGstory, but for bundle clones under mBundleGrid. The
	/// bundle popups' close callbacks use it.
	/// </summary>
	private Dictionary<int, int> mIndexToBundle      = new Dictionary<int, int>();   // Bundle

	/// <summary>
	/// Set by ShowSeeMorePopup and ShowSeeMoreFeaturePopup to the number of list entries processed.
	/// It counts entries whose banner was skipped, so Update's lookups for those indexes find
	/// nothing and move on. While it is zero, Update does no work.
	/// </summary>
	private int            baneerCount         = 0;

	private UILabel        storyLabel;
	
	/// <summary>
	/// Update sets this to true at the start of each pass and resets it to false if any caption is
	/// still empty. Polling therefore repeats every frame until all found caption labels have text.
	/// </summary>
	private bool           isCompNewList       = false;
    
    /// <summary>
    /// Static, so it is shared by every instance of this popup. ShowSeeMorePopup and
    /// ShowSeeMoreFeaturePopup replace it with a fresh set before building. CreateBanner3 adds ids
    /// whose caption was empty when the banner was built.
    /// </summary>
    private static HashSet<int> gstoryHashList = new HashSet<int>();


	#region MonoBehaviour methods

	/// <summary>
	/// Caches the child objects the Show methods and CreateBanner methods rely on. Because it runs
	/// Find on fixed paths, renaming any of these children in the prefab makes the later uses fail
	/// with null references.
	/// </summary>
	private void Awake()
	{
		// GameObject取得 構成コンテナ
		contentsTable = transform.Find ("ScrollPanel/Table").transform;
		// Every section of the table starts hidden. Only the parts a Show method fills in are
		// activated again: the header label and image, and the Story, Title or Bundle section.
		foreach (Transform child in contentsTable)
		{
			child.gameObject.SetActive (false);
		}
		// GameObject取得 ヘッダー
		mContentHeader = transform.Find("ContentHeader/Label").gameObject;
		
		// GameObject取得 概要ラベル
		mHeaderImg = contentsTable.transform.Find("Texture").gameObject;
		mHeaderLabel = contentsTable.transform.Find("Label").gameObject;
		
		// GameObject取得 ストーリー
		mStory     = contentsTable.transform.Find("Story");
		// GameObject取得 タイトル
		mTitle     = contentsTable.transform.Find("Title");
		// GameObject取得 セットアップ
		mBundle    = contentsTable.transform.Find("Bundle");

		// GameObject取得 ストーリーグリッド
		mStoryGrid = mStory.transform.Find("StoryGrid");
		// GameObject取得 タイトルグリッド
		mTitleGrid = mTitle.transform.Find("TitleGrid");
		// GameObject取得 セットアップグリッド
		mBundleGrid = mBundle.transform.Find("BundleGrid");
		// GameObject取得 ストーリープレハブ
		mStoryBase = mStoryGrid.Find("StoryBase").gameObject;
		// GameObject取得 タイトルプレハブ
		mTitleBase = mTitleGrid.Find("TitleBase").gameObject;
		// GameObject取得 セットアッププレハブ
		mBundleBase = mBundleGrid.Find("BundleBase").gameObject;

		// parent変更
		mStoryBase.transform.parent             = this.transform;
		// Moving the templates to the popup root keeps UIGrid.Reposition from laying them out. It
		// also means a grid's named children are only the clones, so Find(index) reaches a banner.
		mTitleBase.transform.parent             = this.transform;
		mBundleBase.transform.parent            = this.transform;

		// SetActive
		mStoryBase.SetActive(false);
		// Instantiate copies the source's active state, so clones start inactive and each
		// CreateBanner method activates its clone once it is fully set up.
		mTitleBase.SetActive(false);
		mBundleBase.SetActive(false);
	}

	/// <summary>
	/// Polls for story captions that arrive after the banners are built. For each index below
	/// baneerCount it finds the clone's CaptionLabel, reads the gstory id stored on it by
	/// GstoryKeepClass, and copies HomeDao.GetStoryCaption into the label. Example: with
	/// baneerCount 3, clone "1" skipped and clone "2" still captionless, index 1 is passed over and
	/// the pass ends with isCompNewList false, so the loop runs again next frame.
	/// </summary>
	private void Update()
	{
		// 表示件数が０以外＆最新化していない場合
		if (baneerCount != 0 && !isCompNewList)
		{
			// 最新化したとみなす
			isCompNewList = true;
			// 表示件数回Loop
			for (int i = 0; i < baneerCount; i++)
			{
				// 検索＆取得：ストーリーキャプションラベル
				Transform captionLabelParent = mStoryGrid.Find(i.ToString() + "/CaptionLabel");

				if (captionLabelParent == null)
				{
					// A missing clone means CreateBanner3 returned early for that index, or the
					// popup shows titles, whose clones live in another grid.
					continue;
				}
				
				// 検索＆取得：ストーリーのキャプションlabel
				UILabel captionLabel = captionLabelParent.GetComponent<UILabel>();

				// キャプションがあるかを確認する GstoryKeepClassには、gstoryのIDが入っている。
				string captionText = HomeDao.GetStoryCaption(captionLabelParent.GetComponent<GstoryKeepClass>().GstoryId);

				// キャプション設定
				captionLabel.text = captionText;

				if (string.IsNullOrEmpty(captionLabel.text))
				{
					// One empty label is enough to keep the polling going next frame.
					isCompNewList = false;
				}
			}
		}
	}
	#endregion

	/// <summary>
	/// Sees the more popup.
	/// </summary>
	/// <param name="layoutType">Layout type.</param>
	/// <param name="layoutId">Layout identifier.</param>
	/// <param name="homeLayoutBannerList">Home layout banner list.</param>
	/// <param name="popupId">Popup identifier.</param>
	/// <param name="label">Label.</param>
	public void ShowSeeMorePopup(int layoutType, int layoutId, IList<MHomeLayoutBannerDto> homeLayoutBannerList, int popupId, string label = "")
	{
		// Starts a new set so ids queued by an earlier popup are not requested again.
		gstoryHashList = new HashSet<int>();
		
		// ポップアップ_見出しを取得
		MMorePopupHeaderDto popupHeader = HomeDao.MMorePopupHeaderDao.GetDtoListLayout(popupId);
		// 概要 意味合い
        // m_more_popup_layoutテーブルから見出し（XXXをすべて見る）を取得
		// ポップアップタイトルを値をセット
		if (HomeDao.MHomeLayoutDao.GetDtoListLayout(layoutId) != null
			&& HomeDao.MHomeLayoutDao.GetDtoListLayout(layoutId).DisplayLabel != string.Empty)
		{
			// The layout's DisplayLabel takes precedence over the label argument. When neither has
			// text, the header is hidden.
			mContentHeader.GetComponent<UILabel>().text = HomeDao.MHomeLayoutDao.GetDtoListLayout(layoutId).DisplayLabel;
		}
		else if(label != string.Empty)
		{
			mContentHeader.GetComponent<UILabel>().text = label;
		}
		else
		{
			// label情報がなければheaderは非表示にする
			transform.Find("ContentHeader").gameObject.SetActive(false);
			// With the header gone, the scroll panel moves to y 40, its clip region is re-centred
			// at y 0 with height 720, and its clip offset becomes -26, which claims the header's
			// space. The clip x and width are kept.
			transform.Find("ScrollPanel").transform.localPosition = new Vector3(0f, 40f, 0f);
			UIPanel mPanel = transform.Find("ScrollPanel").transform.GetComponent<UIPanel>();
			mPanel.clipRange = new Vector4(mPanel.clipRange.x, 0f, mPanel.clipRange.z, 720f);
			mPanel.clipOffset = new Vector2(0f, -26f);
		}

		// 見出しを設定する
		if (popupHeader != null)
		{
			// 概要 複数行表示
            // pageIdに対して紐づけられたテキストやイメージの情報をここで設置。（ヘッダーのText, Headline情報）
			string headerText       = popupHeader.Label;
			string headerImg        = popupHeader.ImgUrl;
			if (!string.IsNullOrEmpty(headerText))
			{
				//ポップアップタイトル テキスト変更
				headerText = headerText.Replace("　", "\n");
				// A full-width space in the master text marks a line break. The text is prefixed
				// with an NGUI colour tag.
				mHeaderLabel.GetComponent<UILabel>().text = "[0e1438]" + headerText;
				mHeaderLabel.SetActive(true);
			}
			// ImgUrl is read through Length, so it must be non-null; an empty string skips the
			// image. The loaded texture goes in with alpha 0 and TweenAlpha fades it in. The
			// Loading child stays visible until the callback runs.
			if (0 < headerImg.Length)
			{
				// ポップアップタイトル テクスチャ、マテリアル付与
				mHeaderImg.AddComponent<LazyLoadTexture>().SetUrl(headerImg, (Texture2D texture) =>
				{
					// 「Loading」文字非表示
					mHeaderImg.transform.Find("Loading").gameObject.SetActive(false);

                    // テクスチャ反映＋動作
                    UITexture nowTexture = mHeaderImg.GetComponent<UITexture>();

                    nowTexture.mainTexture = texture;
                    nowTexture.alpha = 0;

                    mHeaderImg.GetComponent<TweenAlpha>().enabled = true;
				});
				// Activated before the download completes, so the Loading indicator shows in the
				// meantime.
				mHeaderImg.SetActive(true);
			}
		}
		
		// バナー数分繰り返し表示
		int index = 0;
		foreach (var contentBanner in homeLayoutBannerList)
		{
			// All seven story layout values share the same banner builder and differ only in the
			// master layout data.
			if(layoutType == storyLayoutType 
				|| layoutType == story2baseLayoutType
				|| layoutType == story2baseWithCaptionLayoutType
				|| layoutType == storyListLayoutType
				|| layoutType == storyWithBackgroundLayoutType
				|| layoutType == freeStoryLayoutType
                || layoutType == scenarioChoiceStoryLayoutType)
			{
				// ストーリー画像を表示
				mStory.gameObject.SetActive(true);

				// インスタンス化
				CreateBanner3(index, contentBanner.GstoryId);
			}
			else if(layoutType == titleLayoutType)
			{
				// タイトル画像を表示
				mTitle.gameObject.SetActive(true);
				
				// インスタンス化
				CreateBanner2(index, contentBanner);
			}
			// Counted for every entry, even when no banner was built. Clone names can therefore
			// have gaps, such as 0, 2, 3.
			index++;
		}
		
		// 整列
		mStoryGrid.GetComponent<UIGrid>().Reposition();
		// The grids are repositioned before the table, because the table stacks the sections by
		// their laid-out sizes.
		mTitleGrid.GetComponent<UIGrid>().Reposition();
		contentsTable.GetComponent<UITable>().Reposition();

		// ポップアップ内にバナーが１件以上表示されていた場合はバナーの件数を退避しておく
		if (index <= 0)
		{
			// An empty list leaves baneerCount unchanged and sends no caption request.
			return ;
		}
		// バナーの数を格納する
		baneerCount = index;
		// ストーリーIDを渡し最新ストーリーのキャプションを取得する
		if (gstoryHashList.Count != 0)
		{
		    Dictionary<string, object> param = new Dictionary<string, object>();
            // The queued ids go as a List under the gstory_id key. Update picks up the resulting
            // captions through HomeDao.GetStoryCaption.
            param.Add("gstory_id", gstoryHashList.ToList());
		    
		    StartCoroutine(HomeCaptionDao.Using(param));
		}
	}

	/// <summary>
	/// タイトルのストーリーを含むバンドル（バンドルごとに1件）だけを表示する
	/// </summary>
	public void ShowSeeMoreBundlePopup(int layoutId, int popupId, IList<MBundleGetItemDto> sameBundleList, int titleId)
	{
		IList<MBundleGetItemDto> titleBundleList = new List<MBundleGetItemDto>();
		// A null list falls back to every bundle item in master data.
		foreach (MBundleGetItemDto item in sameBundleList ?? MasterDao.MBundleGetItemDao.GetDtoList())
		{
			MGstoryDto gstoryDto = MasterDao.MGstoryDao.GetDto(item.GstoryId);
			// Keeps only items whose gstory belongs to titleId, and only the first item per
			// BundleId. Example: items (b1,g1), (b1,g2), (b2,g3), all of this title, give a list
			// of b1 and b2. An item whose gstory is missing is dropped.
			if (gstoryDto != null && gstoryDto.TitleId == titleId && !titleBundleList.Any(b => b.BundleId == item.BundleId))
			{
				titleBundleList.Add(item);
			}
		}
		// The list passed on is never null, so the all-bundles branch of ShowSeeMoreBundlPopup is
		// not taken from here.
		ShowSeeMoreBundlPopup(layoutId, popupId, titleBundleList);
	}

	/// <summary>
	/// Sees the more bundl popup.
	/// </summary>
	/// <param name="layoutId">Layout identifier.</param>
	/// <param name="popupId">Popup identifier.</param>
	/// <param name="sameBundleList">Same bundle list.</param>
	public void ShowSeeMoreBundlPopup(int layoutId, int popupId, IList<MBundleGetItemDto> sameBundleList)
	{
		// ポップアップ_見出しを取得
		MMorePopupHeaderDto popupHeader = HomeDao.MMorePopupHeaderDao.GetDtoListLayout(popupId);
		// 概要 意味合い
        // m_more_popup_layoutテーブルから見出し（XXXをすべて見る）を取得
		// ポップアップタイトルを値をセット
		if (HomeDao.MHomeLayoutDao.GetDtoListLayout(layoutId) != null
		    && HomeDao.MHomeLayoutDao.GetDtoListLayout(layoutId).DisplayLabel != string.Empty)
		{
			// Unlike ShowSeeMorePopup, there is no label-argument fallback: without a layout
			// DisplayLabel the header is hidden.
			mContentHeader.GetComponent<UILabel>().text = HomeDao.MHomeLayoutDao.GetDtoListLayout(layoutId).DisplayLabel;
		}
		else
		{
			// label情報がなければheaderは非表示にする
		    transform.Find("ContentHeader").gameObject.SetActive(false);
			transform.Find("ScrollPanel").transform.localPosition = new Vector3(0f, 40f, 0f);
			UIPanel mPanel = transform.Find("ScrollPanel").transform.GetComponent<UIPanel>();
			mPanel.clipRange = new Vector4(mPanel.clipRange.x, 0f, mPanel.clipRange.z, 720f);
			mPanel.clipOffset = new Vector2(0f, -26f);
		}

        // 現時点では種類関わらず、下記で取得した値を当てている。
        IList<MBundleDto> mBundleDtoList =
            MasterDao.MBundleDao == null ? null : MasterDao.MBundleDao.GetDtoList();


		// 見出しを設定する
		if (popupHeader != null)
		{
			// 概要 複数行表示
            // pageIdに対して紐づけられたテキストやイメージの情報をここで設置。（ヘッダーのText, Headline情報）
			string headerText       = popupHeader.Label;
			string headerImg        = popupHeader.ImgUrl;
			if (!string.IsNullOrEmpty(headerText))
			{
				//ポップアップタイトル テキスト変更
				headerText = headerText.Replace("　", "\n");
				mHeaderLabel.GetComponent<UILabel>().text = "[0e1438]" + headerText;
				mHeaderLabel.SetActive(true);
			}
			if (0 < headerImg.Length)
			{
				// ポップアップタイトル テクスチャ、マテリアル付与
				mHeaderImg.AddComponent<LazyLoadTexture>().SetUrl(headerImg, (Texture2D texture) =>
				{
					// 「Loading」文字非表示
					mHeaderImg.transform.Find("Loading").gameObject.SetActive(false);

                    // テクスチャ反映＋動作

                    UITexture nowTexture = mHeaderImg.GetComponent<UITexture>();

                    nowTexture.mainTexture = texture;
                    nowTexture.alpha = 0;

                    mHeaderImg.GetComponent<TweenAlpha>().enabled = true;
				});
				mHeaderImg.SetActive(true);
			}
		}
		
		// バナー数分繰り返し表示
		int index = 0;
		// A null list shows every bundle from MBundleDao, and this path needs MBundleDao to be
		// non-null. Neither branch touches baneerCount or gstoryHashList, so bundle popups never
		// start caption polling.
		if (sameBundleList == null)
		{
			foreach (var contentBanner in mBundleDtoList)
			{
				// セットアップ画像を表示
				mBundle.gameObject.SetActive(true);
				
				// インスタンス化
				CreateBanner(index, contentBanner.BundleId);
				// Counted even when CreateBanner returns early, so bundle clone names can have
				// gaps too.
				index++;
			}
		}
		else 
		{
			foreach (var contentBanner in sameBundleList)
			{
				// セットアップ画像を表示
				mBundle.gameObject.SetActive(true);
				
				// インスタンス化
				CreateBanner(index, contentBanner.BundleId);
				index++;
			}
		}
		
		// 整列
		mBundleGrid.GetComponent<UIGrid>().Reposition();
		// Only the bundle grid and the table are laid out here. The story and title grids stay
		// empty.
		contentsTable.GetComponent<UITable>().Reposition();
	}

	/// <summary>
	/// Sees the more feature popup.
	/// </summary>
	/// <param name="featureList">Feature list.</param>
	/// <param name="label">Label.</param>
	/// <param name="popupId">Popup identifier.</param>
	public void ShowSeeMoreFeaturePopup(IList<MFeatureListDto> featureList, string label, int popupId)
	{
		// Header handling differs from the other popups: the label argument is the only header
		// text source, and the popup header is read afterwards just for the headline block.
		gstoryHashList = new HashSet<int>();
		// ポップアップタイトルを値をセット
		if (label != string.Empty)
		{
			mContentHeader.GetComponent<UILabel>().text = label;
		}
		else
		{
            // label情報がなければheaderは非表示にする
            transform.Find("ContentHeader").gameObject.SetActive(false);
			transform.Find("ScrollPanel").transform.localPosition = new Vector3(0f, 40f, 0f);
			UIPanel mPanel = transform.Find("ScrollPanel").transform.GetComponent<UIPanel>();
			mPanel.clipRange = new Vector4(mPanel.clipRange.x, 0f, mPanel.clipRange.z, 720f);
			mPanel.clipOffset = new Vector2(0f, -26f);
		}

		// ポップアップ_見出しを取得
		MMorePopupHeaderDto popupHeader = HomeDao.MMorePopupHeaderDao.GetDtoListLayout(popupId);

		// 見出しを設定する
		if (popupHeader != null)
		{
			// 概要 複数行表示
            // pageIdに対して紐づけられたテキストやイメージの情報をここで設置。（ヘッダーのText, Headline情報）
			string headerText       = popupHeader.Label;
			string headerImg        = popupHeader.ImgUrl;
			if (!string.IsNullOrEmpty(headerText))
			{
				//ポップアップタイトル テキスト変更
				headerText = headerText.Replace("　", "\n");
				mHeaderLabel.GetComponent<UILabel>().text = "[0e1438]" + headerText;
				mHeaderLabel.SetActive(true);
			}
			if (0 < headerImg.Length)
			{
				// ポップアップタイトル テクスチャ、マテリアル付与
				mHeaderImg.AddComponent<LazyLoadTexture>().SetUrl(headerImg, (Texture2D texture) =>
				{
					// 「Loading」文字非表示
					mHeaderImg.transform.Find("Loading").gameObject.SetActive(false);

                    // テクスチャ反映＋動作
                    UITexture nowTexture = mHeaderImg.GetComponent<UITexture>();

                    nowTexture.mainTexture = texture;
                    nowTexture.alpha = 0;

                    mHeaderImg.GetComponent<TweenAlpha>().enabled = true;
				});
				mHeaderImg.SetActive(true);
			}
		}
		
		// バナー数分繰り返し表示
		int index = 0;
		// Each feature's ActionData must hold a gstory id as a decimal integer; int.Parse throws
		// on null or non-numeric text.
		foreach (var contentBanner in featureList)
		{
			// ストーリー画像を表示
			mStory.gameObject.SetActive(true);
			// インスタンス化
			CreateBanner3(index, int.Parse(contentBanner.ActionData));
			index++;
		}
		// バナーの数を格納する
		baneerCount = index;
		
		// 整列
		mStoryGrid.GetComponent<UIGrid>().Reposition();
		// The title grid is repositioned although only story banners are built here; it has no
		// clones to move.
		mTitleGrid.GetComponent<UIGrid>().Reposition();
		contentsTable.GetComponent<UITable>().Reposition();
		
		// ストーリーIDを渡し最新ストーリーのキャプションを取得する
		if (gstoryHashList.Count != 0)
		{
		    Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("gstory_id", gstoryHashList.ToList());
		    
		    StartCoroutine(HomeCaptionDao.Using(param));
		}
	}

	/// <summary>
	/// Creates the banner3. ストーリーの表示を作る関数
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="gId">g identifier.</param>
	private void CreateBanner3(int index, int gId)
	{
		// IDをセット
		int  gstoryId       = gId;
		// A missing gstory or title returns before anything is instantiated or recorded. The
		// caller has already used this index, which leaves a gap in the clone names.
		MGstoryDto gstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
		if (gstoryDto == null)
		{
			return; // gstoryデータが見つからない場合は処理を抜ける
		}

		// タイトルIDを取得
        int titleId         = gstoryDto.TitleId;
		MTitleDto titleDto   = MasterDao.MTitleDao.GetDto(titleId);
		if (titleDto == null)
		{
			return; // titleデータが見つからない場合は処理を抜ける
		}

		// 登録データを取得
		string   storyImg   = gstoryDto.ImgUrl;                         // 画像URL
		string   storyTitle = titleDto.Name;                           // タイトル名
		string   story      = gstoryDto.Name;                          // ストーリー名
		string   displayText= gstoryDto.Detail;                        // 表示文
		// First caption snapshot. When it is empty, the id is queued for the caption request and
		// Update fills the label later.
		string   caption    = HomeDao.GetStoryCaption(gstoryId);       // ストーリーの更新情報
		Color    bgColor    = titleDto.BgColor1;                       // bgColor
		Color    textColor  = titleDto.TextColor1;                     // textColor
		bool     newStory   = gstoryDto.NewStoryFlag;                  // NEW
		double   rating     = gstoryDto.RatingAverage;                 // 評価点（小数あり）
		int      ratingCnt  = gstoryDto.RatingCount;                   // 評価点数

		// インスタンス化
		GameObject createObject    = GameObject.Instantiate(mStoryBase, mStoryGrid);
		// The name is the lookup key used by Update, SetPurchaseButton and the story detail close
		// callback through mStoryGrid.Find. The index is also recorded in mIndexToGstory.
		createObject.name                 = index.ToString();

		// Index番号に紐づく gstoryIDをセット
		mIndexToGstory.Add(index,gstoryId);

		// ボタン処理
		EventDelegate eventClick      = new EventDelegate(this, "ShowPopupStoryDetail");
		eventClick.parameters[0].value = gstoryId;
		UIEventTrigger evtClick        = createObject.GetComponent<UIEventTrigger>();
		evtClick.onClick.Add(eventClick);
		
		// Same deferred fade-in as the header image: the Loading label is hidden, the texture is
		// applied at alpha 0, and the Icon's TweenAlpha is enabled.
		createObject.AddComponent<LazyLoadTexture>().SetUrl(storyImg, (Texture2D texture) =>
		                                                    {
			// 「Loading」文字非表示
			createObject.transform.Find("Loading").gameObject.SetActive(false);
			// テクスチャ反映＋動作
			UITexture nowTexture = createObject.transform.Find("Icon").GetComponent<UITexture>();

			nowTexture.mainTexture = texture;
			nowTexture.alpha = 0;
			
			createObject.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;
		});

		// タイトル設定
		createObject.transform.Find("Story").GetComponent<UILabel>().text = story;
		// タイトル設定
		UILabel titleLabel = createObject.transform.Find("TitleLabel").GetComponent<UILabel>();
		titleLabel.text = storyTitle;
		// テキストカラー指定
		titleLabel.color = textColor;
		// 背景カラー指定
		GameObject shadow = createObject.transform.Find("Shadow").gameObject;
		// The title's colour pair is applied here: text colour to the title label, background
		// colour to the Shadow sprite.
		shadow.GetComponent<UISprite>().color = bgColor;
		
		// newフラグ設定
		createObject.transform.Find("NewBand").gameObject.SetActive(newStory);
		
		// 更新情報ラベル
		UILabel captionLabel = createObject.transform.Find("CaptionLabel").GetComponent<UILabel>();
		captionLabel.text = caption;
		// 文字色と縁取り色をグレーに
		captionLabel.color = GetColor("#9B9B9BFF");
		// Sets the text and outline to the same grey.
		captionLabel.effectColor = GetColor("#9B9B9BFF");

		// 文言はhttpの中に入ってきてるので、gstoryIDを保持させる必要がある。
		GstoryKeepClass gstoryKeepClass =
			createObject.transform.Find("CaptionLabel").gameObject.AddComponent<GstoryKeepClass>();
		// The label carries its own gstory id, so Update can fetch the caption without using
		// mIndexToGstory.
		gstoryKeepClass.GstoryId = gstoryId;
		// キャプションが空の場合とGstoryIdが0以外の場合にリストに格納する
		if (string.IsNullOrEmpty(caption) && gstoryId != 0)
		{
			// Id 0 is never queued, and a banner that already has a caption is not requested
			// again.
			gstoryHashList.Add(gstoryId);
		}

		//評価点
		if (gstoryDto.StoryType == 1
		    || gstoryDto.StoryType == 3
		    || gstoryDto.StoryType == 5)
		{
			// Story types 1, 3 and 5 show no rating. For other types the bar is rating/5; for
			// example, 3.5 gives 0.7 and a count of 12 shows as "(12)".
			createObject.transform.Find("Rating").gameObject.SetActive(false);
			createObject.transform.Find("RatingCount").gameObject.SetActive(false);
		}
		else
		{
			// 評価点
			UIProgressBar ratingBar = createObject.transform.Find("Rating").GetComponent<UIProgressBar>();
			ratingBar.value = (float)rating / 5;
			createObject.transform.Find("Rating/Background").parent = createObject.transform;

			// 評価点数
			UILabel ratingLabel = createObject.transform.Find("RatingCount").GetComponent<UILabel>();
			ratingLabel.text = "(" + ratingCnt + ")";
		}

		// 交換アイテム取得済み、もしくは購入済み、もしくは無課金チャプター
		bool purchase = UserDao.isGstoryPurchase(gstoryId);
		// The read button needs a purchased gstory or a nonzero FreeChapterId, and also
		// PlayLimitStoryFlag 0.
		if (purchase || gstoryDto.FreeChapterId != 0)
		{
			// play_limit_story_flgが0の場合のみ読むボタンを表示
			if (gstoryDto.PlayLimitStoryFlag == 0)
			{
				// 読むボタン
				GameObject readButton     = createObject.transform.Find("ReadButton").gameObject;
				UILabel     readButtonLabel = readButton.transform.Find("Label").GetComponent<UILabel>();

				// Label precedence: purchased or priced at 0 or less gives Read; otherwise
				// AllStoryFreeFlag 1 or 2 gives AllFreeRead; otherwise TrialRead. Example: not
				// purchased, FreeChapterId 7, ExchangePoint 300, AllStoryFreeFlag 0 gives
				// TrialRead, and the exchange button below is shown too.
				if (purchase || gstoryDto.ExchangePoint <= 0)
				{
					readButtonLabel.text = Message.Read;
				}
				else if (gstoryDto.AllStoryFreeFlag == 1)
				{
					readButtonLabel.text = Message.AllFreeRead;
				}
				else if (gstoryDto.AllStoryFreeFlag == 2)
				{
					readButtonLabel.text = Message.AllFreeRead;
				}
				else
				{
					readButtonLabel.text = Message.TrialRead;
				}

				// 読むボタン処理
				EventDelegate onReadStory     = new EventDelegate(this, "OnReadStory");
				// OnReadStory's parameters are filled in order: the banner index, then the gstory
				// id.
				onReadStory.parameters[0].value = index;
				onReadStory.parameters[1].value = gstoryId;

				readButton.GetComponent<UIEventTrigger>().onClick.Add(onReadStory);
				readButton.SetActive(true);
			}
		}

        // 交換アイテム未取得
		if (!purchase && 0 < gstoryDto.ExchangePoint && gstoryDto.PlayLimitStoryFlag == 0)
		{
			// 交換ボタン
			GameObject exchangeButton          = createObject.transform.Find("ExchangeButton").gameObject;
			// Shown only for an unpurchased story with a positive price and PlayLimitStoryFlag 0.
			UILabel     exchangeButtonLabel      = exchangeButton.transform.Find("Label").GetComponent<UILabel>();
			bool        exchangeSale             = false;

			// The sale flag covers both a fixed sale and a time-limited sale. It travels to
			// OnExchangeStory and on to the coupon popup.
			if (0 < gstoryDto.SaleBeforeExchangePoint || UserDao.isGstoryTimeSale(gstoryId))
			{
				exchangeSale = true;
			}

			exchangeButtonLabel.text = string.Format(Message.ExchangePointText, gstoryDto.ExchangePoint);

			// 交換ボタン処理
			EventDelegate onExchangeStory    = new EventDelegate(this, "OnExchangeStory");
			onExchangeStory.parameters[0].value = index;
			onExchangeStory.parameters[1].value = gstoryId;
			onExchangeStory.parameters[2].value = exchangeSale;
			exchangeButton.GetComponent<UIEventTrigger>().onClick.Add(onExchangeStory);
			exchangeButton.SetActive(true);

			// セール
			if (0 < gstoryDto.SaleBeforeExchangePoint)
			{
				// Fixed sale: before is SaleBeforeExchangePoint, after is ExchangePoint. Example:
				// 500 and 300 give a discount of 200. The sale block replaces the plain label only
				// when the discount is positive.
				Transform saleObj         = exchangeButton.transform.Find("SaleObject");
				UILabel   saleBeforePoint   = saleObj.Find("BeforePointLabel").GetComponent<UILabel>();
				UILabel   saleAfterPoint    = saleObj.Find("AfterPointLabel").GetComponent<UILabel>();
				UILabel   saleDiscountPoint = saleObj.Find("DiscountLabel").GetComponent<UILabel>();

				double      saleDiscount      = gstoryDto.SaleBeforeExchangePoint - gstoryDto.ExchangePoint;
				saleBeforePoint.text   = string.Format(Message.ExchangePointText, gstoryDto.SaleBeforeExchangePoint);
				saleAfterPoint.text    = string.Format(Message.SaleAfterPoint, gstoryDto.ExchangePoint);
				saleDiscountPoint.text = string.Format(Message.SaleDiscountPoint, saleDiscount);

				if (0 < saleDiscount)
				{
					exchangeButton.transform.Find("Label").gameObject.SetActive(false);
					saleObj.gameObject.SetActive(true);
				}
			}
			// 期間限定セール
			else if (UserDao.isGstoryTimeSale(gstoryId))
			{
				// Time sale: before is BaseExchangePoint and after is the user's sale point.
				// Example: 400 and 250 give 150. The plain label set above still holds
				// ExchangePoint, and it is the one shown when the discount is not positive.
				int         salePoint         = UserDao.GetTimeSalePoint(gstoryId);

                Transform saleObj = exchangeButton.transform.Find("SaleObject");
                UILabel     saleBeforePoint   = saleObj.Find("BeforePointLabel").GetComponent<UILabel>();
				UILabel     saleAfterPoint    = saleObj.Find("AfterPointLabel").GetComponent<UILabel>();
				UILabel     saleDiscountPoint = saleObj.Find("DiscountLabel").GetComponent<UILabel>();

				double      saleDiscount      = gstoryDto.BaseExchangePoint - salePoint;
				saleBeforePoint.text   = string.Format(Message.ExchangePointText, gstoryDto.BaseExchangePoint);
				saleAfterPoint.text    = string.Format(Message.SaleAfterPoint, salePoint);
				saleDiscountPoint.text = string.Format(Message.SaleDiscountPoint, saleDiscount);

				if (0 < saleDiscount)
				{
					exchangeButton.transform.Find("Label").gameObject.SetActive(false);
					saleObj.gameObject.SetActive(true);
				}
			}
		}

		//概要
		GameObject displayLabel = createObject.transform.Find("DisplayLabel").gameObject;
		if (!string.IsNullOrEmpty(displayText))
		{
			displayLabel.transform.Find("Label").GetComponent<UILabel>().text = displayText;
		}
		else
		{
			displayLabel.SetActive(false);
		}
		// Activated last, so the clone does not appear half configured.
		createObject.SetActive(true);
	}

	/// <summary>
	/// Creates the banner2.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="homeLayoutBannerDto">Home layout banner dto.</param> ここにタイトルの情報の取得がされている。
	private void CreateBanner2(int index, MHomeLayoutBannerDto homeLayoutBannerDto)
	{
		// titleIdをセット
		int    titleId       = homeLayoutBannerDto.TitleId;

		// bannner種類・リンク先取得
		string titleIntroImg = MasterDao.MTitleDao.GetDto(titleId).IntroImgUrl; // m_title.intro_img_urlから取得
		// This method reads the title's master row three times with no null check, unlike
		// CreateBanner3, so titleId must exist in MTitleDao.
		string titleImg      = MasterDao.MTitleDao.GetDto(titleId).ImgUrl;      // m_title.img_urlはtitleのロゴ画像取得時に使用
		string   caption        = MasterDao.MTitleDao.GetDto(titleId).Caption;     // タイトルの概要

		// インスタンス化
		GameObject createObject     = GameObject.Instantiate(mTitleBase, mTitleGrid);
		// Title clones are named by index but are not recorded in any map, so no close callback
		// updates them later.
		createObject.name                  = index.ToString();
		
		// ボタン処理
		EventDelegate eventClick       = new EventDelegate(this, "ShowPopupTitleDetail");
		eventClick.parameters[0].value = titleId;
		UIEventTrigger evtClick        = createObject.GetComponent<UIEventTrigger>();
		evtClick.onClick.Add(eventClick);

		// Two LazyLoadTexture components sit on the same clone. The intro image goes to Icon with
		// a fade-in, and the logo goes straight to TitleLogo.
		createObject.AddComponent<LazyLoadTexture>().SetUrl(titleIntroImg, (Texture2D texture) =>
		                                                    {
			// 「Loading」文字非表示
			createObject.transform.Find("Loading").gameObject.SetActive(false);
			
			
			// テクスチャ反映＋動作
			UITexture nowTexture = createObject.transform.Find("Icon").GetComponent<UITexture>();
			
			nowTexture.mainTexture = texture;
			nowTexture.alpha = 0;
			
			createObject.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;
		});
		createObject.AddComponent<LazyLoadTexture>().SetUrl(titleImg, (Texture2D texture) =>
		                                                    {
			// 「Loading」文字非表示
			createObject.transform.Find("TitleLogo/Loading").gameObject.SetActive(false);
			
			// 画像表示設定
			createObject.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
		});

		// Prologueボタン文言表示
		createObject.transform.Find("Caption/CaptionLabel").GetComponent<UILabel>().text = "[0e1438]" + caption;
		// The prologue button passes the title id to OnTapPrologue.
		createObject.transform.Find("PrologueButton/Label").GetComponent<UILabel>().text = Message.PrologueLabel;

		// ボタン処理
		EventDelegate eventClick2       = new EventDelegate(this, "OnTapPrologue");
		eventClick2.parameters[0].value = titleId;
		UIEventTrigger evtClick2        = createObject.transform.Find("PrologueButton").GetComponent<UIEventTrigger>();
		evtClick2.onClick.Add(eventClick2);

		GameObject      createADSprite     = createObject.transform.Find("AdSprite").gameObject;

        // titleidに対して、introlabelが設定されていたら表示する
		if (MasterDao.MTitleIntroductionLabelDao.GetDto(titleId) != null)
		{
			// An introduction label row for the title fills the AdSprite badge with its text and
			// colours; without one, the badge is hidden.
			string displayLabel   = MasterDao.MTitleIntroductionLabelDao.GetDto(titleId).Label;
			Color  bgColor        = MasterDao.MTitleIntroductionLabelDao.GetDto(titleId).BgColor;
			Color  textColor      = MasterDao.MTitleIntroductionLabelDao.GetDto(titleId).TextColor;
			createADSprite.transform.Find("Label").GetComponent<UILabel>().text = displayLabel;
			createADSprite.transform.Find("Label").GetComponent<UILabel>().color = textColor;
			createADSprite.GetComponent<UISprite>().color = bgColor;
		}
		else
		{
		    createADSprite.SetActive(false);
		}
		
		createObject.SetActive(true);
	}

	/// <summary>
	/// Creates the banner.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="bId">B identifier.</param>
	private void CreateBanner(int index, int bId)
	{
		// IDをセット
		int bundleId            = bId;
		// A missing DAO or a missing bundle row returns before anything is instantiated, leaving a
		// gap in the clone indexes.
		MBundleDao mBundleDao   = MasterDao.MBundleDao;
		if (mBundleDao == null)
		{
			return; // bundleデータが見つからない場合は処理を抜ける
		}
		MBundleDto bundleDto = mBundleDao.GetDto(bundleId);
		if (bundleDto == null)
		{
			return; // bundleデータが見つからない場合は処理を抜ける
		}
		
		// 登録データを取得
		string   bundleName       = bundleDto.Name;  // セット名
		string   bundleImg        = bundleDto.ImgUrl; // 画像URL
		string   caption          = bundleDto.Caption; // 概要
		string   displayText      = bundleDto.Label; // 表示文

		// インスタンス化
		GameObject createObject    = GameObject.Instantiate(mBundleBase, mBundleGrid);
		// The name links this clone to its entry in mIndexToBundle.
		createObject.name                 = index.ToString();

		// Index番号に紐づくbundleIDをセット
		mIndexToBundle.Add(index, bundleId);
		
		// ボタン処理
		EventDelegate eventClick   = new EventDelegate(this, "ShowPopupBundleDetail");
		eventClick.parameters[0].value = bundleId;
		UIEventTrigger evtClick    = createObject.GetComponent<UIEventTrigger>();
		evtClick.onClick.Add(eventClick);

		createObject.AddComponent<LazyLoadTexture>().SetUrl(bundleImg, (Texture2D texture) =>
		                                                    {
			// 「Loading」文字非表示
			createObject.transform.Find("Loading").gameObject.SetActive(false);
			// テクスチャ反映＋動作
			UITexture nowTexture = createObject.transform.Find("Icon").GetComponent<UITexture>();

			nowTexture.mainTexture = texture;
			nowTexture.alpha = 0;
			
			createObject.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;
		});
		
		//タイトル設定
		createObject.transform.Find("Caption/CaptionLabel").GetComponent<UILabel>().text = "[0e1438]" + caption;
		// Both texts carry the same NGUI colour tag as the popup header.
		createObject.transform.Find("Bundle").GetComponent<UILabel>().text               = "[0e1438]" + bundleName;
		
		// 背景表示
		GameObject backGround   = createObject.transform.Find("Shadow").gameObject;
		// 詳細へ見るボタン作成
		GameObject exchangeButton          = createObject.transform.Find("ExchangeButton").gameObject;
		UILabel     exchangeButtonLabel      = exchangeButton.transform.Find("Label").GetComponent<UILabel>();
		// The exchange button is hidden here. Code elsewhere in this class only ever hides it
		// again, from the bundle close callbacks.
		exchangeButton.SetActive(false);
		exchangeButtonLabel.text = Message.BundleListDetail;

		// 詳細へ行くボタン処理
		EventDelegate exchangeEventClick       = new EventDelegate(this, "ShowPopupBundleDetail");
		exchangeEventClick.parameters[0].value = bundleId;
		UIEventTrigger exchangeEvtClick        = exchangeButton.GetComponent<UIEventTrigger>();
		exchangeEvtClick.onClick.Add(exchangeEventClick);

		// 表現文
		GameObject      displayLabel       = createObject.transform.Find("DisplayLabel").gameObject;
		if (!string.IsNullOrEmpty(displayText))
		{
			// Bundles with a Label show it; bundles without one have the DisplayLabel block
			// hidden.
			displayLabel.SetActive(true);
			displayLabel.transform.Find("Label").GetComponent<UILabel>().text = displayText;
		}
		else
		{
			displayLabel.SetActive(false);
		}
		
		createObject.SetActive(true);
	}

	
	/// <summary>
	/// Raises the exchange story event.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="gstoryId">Gstory identifier.</param>
	/// <param name="saleFlag">If set to <c>true</c> sale flag.</param>
	public void OnExchangeStory(int index, int gstoryId, bool saleFlag)
	{
		// Target of the story exchange button. The coupon lookup is a request, so it runs as a
		// coroutine.
		StartCoroutine (CouponCheck (index, gstoryId, saleFlag));
	}

	// クーポンチェック通信
	public IEnumerator CouponCheck(int index, int gstoryId, bool saleFlag){
		// リセット
		GetCouponListDao.Reset();
		
		// 通信用Dictionary
		Dictionary<string, object> sendDic = new Dictionary<string, object>();
		// The DAO is reset before the request, so the list read afterwards belongs to this gstory.
		sendDic.Add("m_gstory_id", gstoryId);
		// リフレッシュ
		yield return StartCoroutine(GetCouponListDao.Using(sendDic));
		// 使用可能なクーポンリストを取得
		IList<GetCouponListDto> list = GetCouponListDao.GetCouponList;

		// With at least one coupon, the coupon exchange popup opens; otherwise the plain point
		// exchange popup opens through SetPurchase. Either popup refreshes this banner through
		// SetPurchaseButton when it closes.
		if(list.Count != 0)
		{
			// 交換対象ID
			int exchangeId = GetCouponListDao.MExchangeGetItemId;
			int layoutType = 2;
			
			// GstoryExchangeCouponPopupオブジェクト作成
			GameObject popup = CommonPopupManager.ShowPopup(
				Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangeCouponPopup"), () =>
				{
					SetPurchaseButton(index, gstoryId);
				});
			
			// 利用クーポン設定
			popup.GetComponent<GstoryExchangeCouponPopup>().SetLayout(exchangeId, gstoryId, layoutType, index, saleFlag);
		}
		else
		{
			// No usable coupon, so the plain point exchange popup is used.
			SetPurchase(index, gstoryId);
		}
	}

	/// <summary>
	/// Opens the point exchange popup for one story. Its close callback refreshes only that banner.
	/// </summary>
	public void SetPurchase(int index, int gstoryId)
	{
		// 「GstoryExchangePopup」オブジェクト作成
		GameObject gstoryExchangePopup = CommonPopupManager.ShowPopup(
			Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangePopup"), () =>
			{
				// ストーリー更新
				SetPurchaseButton(index, gstoryId);
			});
		
		// ストーリーポイント交換のgstoryIDを設定
		gstoryExchangePopup.GetComponent<GstoryExchangePopup>().SetData(gstoryId);
	}

    // インデックス番号に紐づいたgstoryIDが購入済みならボタン表示を更新する
	public void SetPurchaseButton(int index, int gstoryId)
	{
		// Does nothing unless the purchase is now recorded. It finds the clone by its index name,
		// hides the exchange button and, for stories without a play limit, shows the read button
		// labelled Read.
		if (UserDao.isGstoryPurchase(gstoryId) == true)
		{
			string index2 = string.Empty;
			index2 = index.ToString();
			GameObject createObject = mStoryGrid.Find(index2).gameObject;
			
			createObject.transform.Find("ExchangeButton").gameObject.SetActive(false);
			// play_limit_story_flgが0以外のものは非表示
			if (MasterDao.MGstoryDao.GetDto(gstoryId).PlayLimitStoryFlag == 0)
			{
				// 読むボタン表示
				createObject.transform.Find("ReadButton").gameObject.SetActive(true);
				createObject.transform.Find("ReadButton/Label").GetComponent<UILabel>().text = Message.Read;
			}
		}
	}

	/// <summary>
	/// Raises the bundle point button event.
	/// </summary>
	/// <param name="bundleId">Bundle identifier.</param>
	public void OnBundlePointButton(int bundleId)
	{
		// Target for a bundle point button. The exchange item id comes from a web request, so the
		// popup opens from a coroutine.
		StartCoroutine(ShowBundleExchangePopup(bundleId));
	}
	
	/// <summary>
	/// アイテム交換ポップアップ表示
	/// 未交換、未購入のバンドルは交換ボタン表示
	/// </summary>
	/// <returns>The exchange point popup.</returns>
	/// <param name="bundleId">Bundle identifier.</param>
	private IEnumerator ShowBundleExchangePopup(int bundleId)
	{
        // Web API 実行に必要なパラメータを設定する
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("m_bundle_id", bundleId);

        // Api実行（交換アイテムのIDを取得する）

		string responseData = string.Empty;
		// The coroutine waits for the request. The callback copies the raw response into
		// responseData.
		yield return CommonWebRequest.Api(
			"/api/get_exchange_item_id_api.php",
			param,
			(string response) =>
			{
				responseData = response;
			},
			true,
			null
		);
		
		// An empty response ends the coroutine without a popup. Otherwise the JSON's m_bundle_id
		// field is taken as the exchange item id for ExchangePopup.
		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}

        // 交換アイテム情報を取得し、アイテム情報を検索する条件を作成する
        IDictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		
		//交換アイテムID
		int exchangeItemId = Convert.ToInt32(responseDataDic["m_bundle_id"]);
		
		// 「ExchangePopup」オブジェクト作成
		GameObject exchangeItemPopup = CommonPopupManager.ShowPopup(
			Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"), () =>
			{
				// 全まとめReadボタン
				foreach (KeyValuePair<int, int> entry in mIndexToBundle)
				{
					// When the popup closes, each bundle banner is checked. If any gstory in that
					// bundle is now purchased, its exchange button is hidden. MBundleGetItemDao
					// must be non-null here, because a null list fails the inner foreach.
					IList<MBundleGetItemDto> mBundleGetItemDto =
						MasterDao.MBundleGetItemDao == null ? null : MasterDao.MBundleGetItemDao.GetDtoList(entry.Value);
					foreach (var gstoryDto in mBundleGetItemDto)
					{
						if (UserDao.isGstoryPurchase(gstoryDto.GstoryId) == true)
						{
							string index2 = string.Empty;
							index2 = entry.Key.ToString();
							GameObject createObject = mBundleGrid.Find(index2).gameObject;
							
							createObject.transform.Find("ExchangeButton").gameObject.SetActive(false);
						}
					}
				}
			}
		);
		// popupを設定する
		exchangeItemPopup.GetComponent<ExchangePopup>().ShowPopupExchangeItem(exchangeItemId, 0);
	}

	/// <summary>
	/// Raises the read story event.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="gstoryId">Gstory identifier.</param>
	public void OnReadStory(int index, int gstoryId)
	{
		// A positive continue scenario resumes at that chapter through STORY_SCENARIO_ID.
		// Otherwise only STORY_GSTORY_ID is set and the story scene picks the start. The index
		// argument is not used.
		int scenarioId = UserDao.GetGstoryContinueScenario(gstoryId);
		if (0 < scenarioId)
		{
			// 中断章が存在する場合、その章から再開する
			SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
		}
		else
		{
			// 章を指定せずストーリーシーンへ移行する
			SessionData.Set<int>(SessionDataKey.STORY_GSTORY_ID, gstoryId);
		}
		
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
	}
	
	/// <summary>
	/// Starts the story.
	/// </summary>
	/// <param name="scenarioId">Scenario identifier.</param>
	private void StartStory(int scenarioId)
	{
		//章IDをセッションにセットしてストーリーシーン移行
		SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
		// Sets the chapter id and loads the story scene, with no check on purchase or play limit.
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
	}


	/// <summary>
	/// Starts the playLimitFirstStory.
	/// </summary>
	/// <param name="scenarioId">Scenario identifier.</param>
	/// <param name="gstoryId">Gstory identifier.</param>
	private void StartPlayLimitFirstStory(int scenarioId, int gstoryId)
	{
		//確認メッセージ用
		MessagePopup.Format messageFormat = new MessagePopup.Format();
		// Yes closes the message, starts the time-limit reset request without waiting for it,
		// stores the chapter and loads the story scene. No only closes the message.
		messageFormat.SetButton(Message.Yes, () => {
			// ポップアップを閉じる
			CommonPopupManager.ClosePopup();
			
			Dictionary<string, object> sendDic = new Dictionary<string, object>();
			sendDic.Add("gstory_id", gstoryId);
			
			// 時間制限リセット処理
			StartCoroutine(TimeReleaseResetDao.Using(sendDic));
			
			//章IDをセッションにセットしてストーリーシーン移行
			SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
			StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
		}, Message.No, () =>  {
			// ポップアップを閉じる
			CommonPopupManager.ClosePopup();
		});
		
		CommonPopupManager.ShowSmallPopupMessage(
			Message.FirstRemind, null,
			20,
			messageFormat, false, false, "[0e1438]");
	}
	
	/// <summary>
	/// Raises the story detail method.バナーをタップした時に動作
	/// </summary>
	/// <param name="gstoryId">Gstory identifier.</param>
	public void ShowPopupStoryDetail(int gstoryId)
	{
		Debug.Log("CLICK.STORY:" + gstoryId);

		// The close callback sweeps every story banner recorded in mIndexToGstory, not only the
		// tapped one. A purchase made inside the detail popup can cover several entries.
		GameObject storyDetailPopup = CommonPopupManager.ShowPopup(
			Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), () =>
			{
				//storyの購入完了を待ってからstoryリストを更新
				foreach (KeyValuePair<int, int> entry in mIndexToGstory)
				{
					if (UserDao.isGstoryPurchase(entry.Value) == true)
					{
						string index2 = string.Empty;
						index2 = entry.Key.ToString();
						GameObject createObject    = mStoryGrid.Find(index2).gameObject;

						createObject.transform.Find("ExchangeButton").gameObject.SetActive(false);
						// play_limit_story_flgが0以外のものは非表示
						if (MasterDao.MGstoryDao.GetDto(entry.Value).PlayLimitStoryFlag == 0)
						{
							// 読むボタン表示
							createObject.transform.Find("ReadButton").gameObject.SetActive(true);
							// Same refresh as SetPurchaseButton, applied to each purchased entry.
							createObject.transform.Find("ReadButton/Label").GetComponent<UILabel>().text = Message.Read;
						}
					}
				}
			});
		//GstoryId指定
		storyDetailPopup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gstoryId);
	}
	
	/// <summary>
	/// 該当のタイトルPickUpSceneへ移動
	/// </summary>
	/// <param name="titleId">タイトルID</param>
	public void ShowPopupTitleDetail(int titleId)
	{
		Debug.Log("CLICK.TITLE:" + titleId);
		//TitledIDをセッションにセットしてタイトルシーン移行
		SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);
		// The title id goes to the title scene through session data.
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
	}

	/// <summary>
	/// Shows the popup bundle detail.
	/// </summary>
	/// <param name="bundleId">Bundle identifier.</param>
	public void ShowPopupBundleDetail(int bundleId)
	{
		Debug.Log("CLICK.BUNDLEID:" + bundleId);

		// When the detail popup closes, the same bundle sweep as in ShowBundleExchangePopup runs:
		// any bundle containing a purchased gstory gets its exchange button hidden.
		GameObject bundleDetailPopup = CommonPopupManager.ShowPopup(
				 Resources.Load<GameObject>("Prefabs/Popup/BundleDetailPopup"), () =>
				{
					//storyの購入完了を待ってからstoryリストを更新
					foreach (KeyValuePair<int, int> entry in mIndexToBundle)
					{
						IList<MBundleGetItemDto> mBundleGetItemDto =
							MasterDao.MBundleGetItemDao == null ? null : MasterDao.MBundleGetItemDao.GetDtoList(entry.Value);
						foreach (var gstoryDto in mBundleGetItemDto)
						{
							if (UserDao.isGstoryPurchase(gstoryDto.GstoryId) == true)
							{
								string index2 = string.Empty;
								index2 = entry.Key.ToString();
								GameObject createObject    = mBundleGrid.Find(index2).gameObject;
								
								createObject.transform.Find("ExchangeButton").gameObject.SetActive(false);
							}
						}
					}
				});
		//BundleId指定
		bundleDetailPopup.GetComponent<BundleDetailPopup>().ShowBundleDetailPopup(bundleId);
	}
	/// <summary>
	/// プロローグを読む
	/// </summary>
	/// <param name="titleId">タイトルID</param>
	private void OnTapPrologue(int titleId)
	{
        // title_id に紐づくページ情報を取得
		IList<MTitleLayoutDto> mTitleLayout = MasterDao.MTitlePageDao.GetDtoListTitle(titleId);
		
		// Only the first PROLOGUE page is used; break stops after one scene load. A title with no
		// prologue page does nothing. File must be numeric, because Convert.ToInt32 throws on
		// other text.
		foreach (var titleDto in mTitleLayout)
		{
            // ページタイプがprologueの場合
			if (titleDto.Type == MTitleLayoutDto.TYPE.PROLOGUE)
			{
                // ファイルのIDを指定してストーリーを開始する
				SessionData.Set<int>(SessionDataKey.STORY_GSTORY_ID,
				                     Convert.ToInt32(titleDto.File));
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
				break;
			}
		}
	}
	
	/// <summary>
	/// Raises the click back button event.
	/// </summary>
	public void OnCloseButton()
	{
		// ポップアップを閉じる
		CommonPopupManager.ClosePopup();
	}
	
	/// <summary>
	/// Gets the color.
	/// </summary>
	/// <returns>The color.</returns>
	/// <param name="colorCode">Color code.</param>
	private Color GetColor(string colorCode)
	{
		Color color;
		// Parses a "#RRGGBBAA" string with Unity's HTML colour parser and returns the out value;
		// the parser's bool result is not looked at.
		ColorUtility.TryParseHtmlString(colorCode, out color);
		return color;
	}
}
