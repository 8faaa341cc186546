/*
 * Fills one home-screen section with up to three story banners over a background image.
 * SetHomeBanner picks the banner source: story ids saved in preferences when the section name is
 * "Recommend", otherwise the supplied list. It keeps only entries whose story and title both exist
 * in master data and passes each of the first three to CreateBanner3, which clones the banner
 * prefab into the grid and wires its click to ShowPopupStoryDetail. It then hides the template
 * banner, sizes and loads the background, wires the see-more link to ShowPopupSeeMore and anchors
 * the widget to the parent table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgImageStoryContainer : IHomeBanner
{
	[SerializeField] private GameObject mStoryBannerBase;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	#region Home Layout Manager

	/// <summary>
	/// The anchor step at the end looks up a UITable among the parents, so the object must already
	/// sit under one. layoutType and popupId are only passed on to the see-more handler.
	/// </summary>
	public void SetHomeBanner(int layoutId, int layoutType, string displayLabel, string name, string bgImageUrl, int popupId, string IconImageUrl, IList<MHomeLayoutBannerDto> bannerList)
	{
		var homeLayoutTable = transform.Find("StoryBannerTable").gameObject;

		//ヘッダーラベルの設定
		if (displayLabel != string.Empty) {
			transform.Find ("ContentHeader/Label").GetComponent<UILabel> ().text = displayLabel;
		} else {
			transform.Find ("ContentHeader").gameObject.SetActive (false);
		}

		//アイコンの設定
		if (IconImageUrl != string.Empty) {
			transform.Find ("ContentHeader/Icon").gameObject.AddComponent<UITexture>();
			transform.Find ("ContentHeader/Icon").gameObject.AddComponent<LazyLoadTexture> ().SetUrl (IconImageUrl, (Texture2D Icon) => {
				transform.Find ("ContentHeader/Icon").GetComponent<UITexture> ().mainTexture = Icon;
			});
			//アイコンの大きさを指定
			transform.Find ("ContentHeader/Icon").GetComponent<UITexture> ().width = 22;
			transform.Find ("ContentHeader/Icon").GetComponent<UITexture> ().height = 22;
			transform.Find ("ContentHeader/Icon").GetComponent<UISprite> ().enabled = false;
		}

		IList<MHomeLayoutBannerDto> homeLayoutBannerList = new List<MHomeLayoutBannerDto> ();

		// For the "Recommend" section the caller's bannerList is ignored: banners come from story
		// ids saved under the preferences key, and every other field is zero.
		if (name == "Recommend") {
			var bookmarkList = new List<int> ();
			bookmarkList = PrefsCustomData.Get ("RECCOMEND_DATA");
			// With nothing saved, the banner panel is destroyed and an empty list stands in, so no
			// banner is built and the method returns after retiring the template.
			if (bookmarkList == null || bookmarkList.Count == 0) {
				Destroy (homeLayoutTable.transform.Find ("BannerPanel").gameObject);
				bookmarkList = bookmarkList ?? new List<int> ();
			}
			// Reversed so the last stored id is shown first; for example, saved [4, 9, 12] gives
			// banners 12, 9, 4.
			bookmarkList.Reverse ();

			foreach (var gstoryId in bookmarkList) {
				var test = new Dictionary<string,object> ();
				test ["hlid"] = 0;
				test ["tid"] = 0;
				test ["gsid"] = gstoryId;
				test ["sort"] = 0;
				homeLayoutBannerList.Add (new MHomeLayoutBannerDto(test));
			}
		} else {
			homeLayoutBannerList = bannerList;
		}
		if (homeLayoutBannerList == null) {
			Debug.LogError ("homeLayoutBannerList is null");
			return;
		}

		int i = 0;
		int maxNumber = 3;

		// i counts only banners actually created. Entries with missing story or title master data
		// are skipped without using a slot, and the loop keeps scanning after three without adding
		// more. For example, ids [A, missing, B, C, D] yield banners A, B, C.
		foreach (MHomeLayoutBannerDto pop in homeLayoutBannerList) {
			MGstoryDto mGstoryDto = MasterDao.MGstoryDao.GetDto (pop.GstoryId);
			if (mGstoryDto == null) {
				continue;
			}
			MTitleDto mTitleDto = MasterDao.MTitleDao.GetDto (mGstoryDto.TitleId);
			if (mTitleDto == null) {
				continue;
			}
			if (i < maxNumber) {
				CreateBanner3 (i, pop, homeLayoutTable);
				++i;
			}
		}

		//バナーベースのオブジェクトをメモリ解放対象外の親子関係に入れ替える
		var bannerBase = homeLayoutTable.transform.Find("BannerPanel/BannerGridPanel/BannerGrid/BannerBase").gameObject;
		// This runs before the early return, so the grid template is moved out and hidden even
		// when no banner was built.
		bannerBase.transform.parent = transform;
		bannerBase.SetActive (false);

		//バナーが一つも登録されていない場合終了
		if (i <= 0) {
			return;
		}

		var BgTexture = transform.Find ("BgTexture").gameObject;

		//3要素飲みでかつヘッダがない場合、バナーパネルを縦小さく表示する
		if (displayLabel == string.Empty && homeLayoutBannerList.Count <= maxNumber) {
			BgTexture.GetComponent<UITexture> ().height = 142;
			float nowYPosition = BgTexture.transform.localPosition.y;
			BgTexture.transform.localPosition = new Vector3 (0, nowYPosition - 10, 0);
		}

		//背景画像設定
		BgTexture.gameObject.AddComponent<LazyLoadTexture>().SetUrl(bgImageUrl, (Texture2D texture) => { 
			BgTexture.GetComponent<UITexture>().mainTexture = texture;
		});

		var seeMoreSprite = transform.Find ("MoreStory/Label").gameObject;
		// NGUI binds these values by position to ShowPopupSeeMore's parameters, so the order must
		// match its signature: layoutType, layoutId, list, popupId.
		EventDelegate seeMoreClick = new EventDelegate(this, "ShowPopupSeeMore");
		seeMoreClick.parameters [0].value = layoutType;
		seeMoreClick.parameters [1].value = layoutId;
		seeMoreClick.parameters [2].value = homeLayoutBannerList;
		seeMoreClick.parameters [3].value = popupId;
		UIEventTrigger conEvent = seeMoreSprite.GetComponent<UIEventTrigger> ();
		conEvent.onClick.Add(seeMoreClick);
		// The label is always wired, but its parent is activated only when the full list has more
		// than three entries; 5 entries show it, 3 do not.
		if (homeLayoutBannerList.Count > maxNumber) {
			transform.Find ("MoreStory").gameObject.SetActive (true);
		}

		//アンカー設定追加
		UIWidget widget = transform.GetComponent<UIWidget>();
		widget.leftAnchor.target =  gameObject.GetComponentInParent<UITable>().transform;
		widget.leftAnchor.relative = 0.5f;
		widget.leftAnchor.absolute = 0;
		widget.rightAnchor.target =  gameObject.GetComponentInParent<UITable>().transform;
		widget.rightAnchor.relative = 0.5f;
		widget.rightAnchor.absolute = 0;
		widget.ResetAnchors();
		widget.UpdateAnchors();
	}

	/// <summary>
	/// バナー要素を追加
	/// </summary>
	private void CreateBanner3(int index, MHomeLayoutBannerDto homeLayoutBannerDto, GameObject layoutTable)
	{

		//バナーに入れる情報を取得
		int gstoryId = homeLayoutBannerDto.GstoryId;
		// Repeats the caller's master-data checks, so a call with an unknown story id creates
		// nothing.
		MGstoryDto mGstoryDto = MasterDao.MGstoryDao.GetDto (gstoryId);
		if (mGstoryDto == null) {
			return;
		}
		MTitleDto mTitleDto = MasterDao.MTitleDao.GetDto (mGstoryDto.TitleId);
		if (mTitleDto == null) {
			return;
		}
		int titleId = mGstoryDto.TitleId;
		string storyImageUrl = mGstoryDto.ImgUrl;
		string titleImageUrl = mTitleDto.ImgUrl;
		string storyName = mGstoryDto.Name;
		Color titleColor = mTitleDto.BgColor1;
		Color storyColor = GetColor ("#0E143AFF");
		bool newOpenFlag = mGstoryDto.NewStoryFlag;

		layoutTable.transform.Find ("BannerPanel").gameObject.SetActive (true); //3要素以上の時も直す
		var storyGrid = layoutTable.transform.Find("BannerPanel/BannerGridPanel/BannerGrid");
		var bunnerObject3 = Instantiate(mStoryBannerBase, storyGrid) as GameObject;
		bunnerObject3.name = (index+1).ToString();

		//ストーリー名
		var storyLabel = bunnerObject3.transform.Find("Story").GetComponent<UILabel>() as UILabel;
		storyLabel.text = storyName;
		storyLabel.color = storyColor;
		storyLabel.effectColor = storyColor;

		//NEWマーク
		bunnerObject3.transform.Find ("NewBand").gameObject.SetActive (newOpenFlag);

		//クリック処理
		EventDelegate gstoryDetailClick = new EventDelegate(this, "ShowPopupStoryDetail");
		gstoryDetailClick.parameters [0].value = gstoryId;
		UIEventTrigger conEvent = bunnerObject3.GetComponent<UIEventTrigger> ();
		conEvent.onClick.Add(gstoryDetailClick);

		//ストーリー画像
		bunnerObject3.AddComponent<LazyLoadTexture>().SetUrl(storyImageUrl, (Texture2D texture) => { 
			bunnerObject3.transform.Find("Loading").gameObject.SetActive(false);
			bunnerObject3.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
			bunnerObject3.transform.Find ("Texture").GetComponent<TweenAlpha> ().enabled = true;
		});

		//タイトルロゴ画像
		bunnerObject3.AddComponent<LazyLoadTexture>().SetUrl(titleImageUrl, (Texture2D texture) => { 
			bunnerObject3.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
		});

		// ShowPopupStoryDetail reads this component back through UIEventTrigger.current to report
		// the tap, so it must sit on the same object as the trigger.
		var analyticsLayout = bunnerObject3.AddComponent<HomeLayoutBannerItem> ();
		analyticsLayout.Init<MHomeLayoutBannerDto>(homeLayoutBannerDto, this, HomeSceneController.E_HomeLayoutType.storyWithBackgroundLayoutType);

	}

	public void ShowPopupStoryDetail(int gstoryId)
	{
		Debug.Log ("CLICK.STORYID:" + gstoryId);
		HomeSceneController.Singleton().CallTapJoy (_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem> ());
		GameObject instance1 = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
		instance1.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gstoryId);
	}
	public void ShowPopupSeeMore(int layoutType, int layoutId, IList<MHomeLayoutBannerDto> homeLayoutBannerList, int popupId)
	{
		Debug.Log ("CLICK.SEEMORE.layoutType:" + layoutType);
		GameObject instance1 = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), null);
		instance1.GetComponent<SeeMorePopup>().ShowSeeMorePopup(layoutType, layoutId, homeLayoutBannerList, popupId, string.Empty);
	}

	private Color GetColor(string colorCode)
	{
		Color setColor;
		ColorUtility.TryParseHtmlString (colorCode, out setColor);

		return setColor;
	}

	#endregion
}
