/*
 * Fills the home-screen bundle section from the full bundle master list. SetHomeBanner chooses one
 * of two layouts: exactly one bundle selects the "BundleBannerMono" object and its prefab and sets
 * bundleBannerFlag, and any other count uses the table layout. It then passes up to two bundles to
 * CreateBanner, which clones the chosen prefab, fills in name, caption and label, and wires clicks
 * to ShowPopupBundleDetail. Finally it wires see-more to ShowPopupBundleSeeMore and anchors the
 * widget to the parent table.
 */
using UnityEngine;

public class BundleContainer : IHomeBanner
{
	[SerializeField] private GameObject mStoryBannerBase;
	[SerializeField] private GameObject mStoryBannerMonoBase;
	/// <summary>
	/// Set by SetHomeBanner before any CreateBanner call. Captions are filled in only while it is
	/// true, which means only in the single-bundle layout.
	/// </summary>
	private bool bundleBannerFlag = false;

	// Use this for initialization
	void Awake () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	#region Home Layout Manager

	public void SetHomeBanner(int layoutId, int popupId, string displayLabel, string IconImageUrl)
	{
		// A null DAO gives a null list. That takes the table branch, still sets up the header, and
		// then returns at the null check below.
		var bundleList = MasterDao.MBundleDao == null ? null : MasterDao.MBundleDao.GetDtoList ();
		GameObject homeLayoutTable;

		if (bundleList != null && bundleList.Count == 1) {
			transform.Find ("BundleBannerTable").gameObject.SetActive (false);
			homeLayoutTable = transform.Find ("BundleBannerMono").gameObject;
			// Replaces the serialized table prefab for the rest of this instance's life, so
			// CreateBanner clones the mono prefab.
			mStoryBannerBase = mStoryBannerMonoBase;
			bundleBannerFlag = true;
		} else {
			transform.Find ("BundleBannerMono").gameObject.SetActive (false);
			homeLayoutTable = transform.Find ("BundleBannerTable").gameObject;
		}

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

		if (bundleList == null) {
			Debug.LogError ("bundleList is null");
			return;
		}

		int i = 0;
		int maxNumber = 2;

		// No master-data filtering happens here: the first two bundles in list order become
		// banners. For example, five bundles yield banners 01 and 02 and a visible see-more link.
		foreach (MBundleDto pop in bundleList) {
			if (i < maxNumber) {
				CreateBanner (i, pop, homeLayoutTable);
				++i;
			}
		}



		//バナーベースのオブジェクトをメモリ解放対象外の親子関係に入れ替える
		var bannerBase = homeLayoutTable.transform.Find("BannerPanel/BannerGridPanel/BannerGrid/BannerBase").gameObject;
		bannerBase.transform.parent = transform;
		bannerBase.SetActive (false);

		//バナーが一つも登録されていない場合終了
		if (i <= 0) {
			return;
		}

		var seeMoreSprite = transform.Find ("MoreStory/Label").gameObject;
		EventDelegate seeMoreClick = new EventDelegate(this, "ShowPopupBundleSeeMore");
		// The indices follow ShowPopupBundleSeeMore's parameter order: layoutId, then popupId.
		seeMoreClick.parameters [0].value = layoutId;
		seeMoreClick.parameters [1].value = popupId;
		UIEventTrigger conEvent = seeMoreSprite.GetComponent<UIEventTrigger> ();
		conEvent.onClick.Add(seeMoreClick);
		if (bundleList.Count > maxNumber) {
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
	private void CreateBanner(int index, MBundleDto mBundleDto, GameObject layoutTable)
	{

		//バナーに入れる情報を取得
		int bundleId = mBundleDto.BundleId;
		string imageUrl = mBundleDto.ImgUrl;
		string storyName = mBundleDto.Name;
		string storyLabel = mBundleDto.Label;
		string storyCaption = mBundleDto.Caption;

		var storyGrid = layoutTable.transform.Find("BannerPanel/BannerGridPanel/BannerGrid");
		var bunnerObject3 = Instantiate(mStoryBannerBase, storyGrid) as GameObject;
		// Names use two digits from the zero-based index: index 0 gives "01", index 1 gives "02".
		bunnerObject3.name = (index+1).ToString("00");

		//作品名名
		var storyText = bunnerObject3.transform.Find("Bundle").GetComponent<UILabel>() as UILabel;
		storyText.text = storyName;

		//キャプション
		var captionText = bunnerObject3.transform.Find("CaptionLabel").GetComponent<UILabel>() as UILabel;
		if (bundleBannerFlag) {
			captionText.text = storyCaption;
		}

		var displayLabelHeader = bunnerObject3.transform.Find("DisplayLabel").gameObject;
		// The label band is shown with the text only when the label is non-empty; a null or empty
		// label hides it.
		if (!string.IsNullOrEmpty(storyLabel)) {
			displayLabelHeader.SetActive (true);
			displayLabelHeader.transform.Find("Label").GetComponent<UILabel>().text = storyLabel;
		} else {
			displayLabelHeader.SetActive (false);
		}

		//クリック処理
		EventDelegate storyDetailClick = new EventDelegate(this, "ShowPopupBundleDetail");
		storyDetailClick.parameters [0].value = bundleId;
		UIEventTrigger conEvent = bunnerObject3.GetComponent<UIEventTrigger> ();
		conEvent.onClick.Add(storyDetailClick);

		//作品画像
		bunnerObject3.AddComponent<LazyLoadTexture>().SetUrl(imageUrl, (Texture2D texture) => { 
			bunnerObject3.transform.Find("Loading").gameObject.SetActive(false);
			bunnerObject3.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
			bunnerObject3.transform.Find ("Texture").GetComponent<TweenAlpha> ().enabled = true;
		});

		var shadowImage = bunnerObject3.transform.Find ("Shadow").gameObject;

		// It sits on the same object as the UIEventTrigger so that ShowPopupBundleDetail can read
		// it through UIEventTrigger.current when reporting the tap.
		var analyticsLayout = bunnerObject3.AddComponent<HomeLayoutBannerItem> ();
		analyticsLayout.Init<MBundleDto>(mBundleDto, this, HomeSceneController.E_HomeLayoutType.bundleLayoutType);
	}

	public void ShowPopupBundleDetail(int bundleId)
	{
		Debug.Log ("CLICK.BUNDLEID:" + bundleId);
		HomeSceneController.Singleton().CallTapJoy (_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem> ());
		GameObject instance1 = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/BundleDetailPopup"), null);
		instance1.GetComponent<BundleDetailPopup>().ShowBundleDetailPopup(bundleId);
	}
	public void ShowPopupBundleSeeMore(int layoutId, int popupId)
	{
		Debug.Log ("CLICK.SEEMORE.layoutId:" + layoutId);
		GameObject instance1 = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), null);
		// The bundle see-more popup gets no list, only the layout and popup ids.
		instance1.GetComponent<SeeMorePopup>().ShowSeeMoreBundlPopup(layoutId, popupId, null);
	}

	#endregion
}
