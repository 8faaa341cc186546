/*
 * Fills a home-screen section with title banners, showing at most two. SetHomeBanner sets or hides
 * the header, optionally lazy-loads an icon, and clones mTitleBannerBase into the grid through
 * CreateBanner2. It then hides the template, wires a "see more" link carrying the full list, and
 * re-anchors the widget. Tapping a banner stores its title id in session data and loads
 * TitleScene. "See more" opens SeeMorePopup with every entry, not only the two shown.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// TitleContainer.
/// </summary>
public class TitleContainer : IHomeBanner
{
	/// <summary>
	/// Template cloned once per displayed banner.
	/// </summary>
	[SerializeField]
	GameObject mTitleBannerBase;

	private void Start ()
	{
	}

	private void Update ()
	{
	}
	
	public void SetHomeBanner(int layoutId, int layoutType, string displayLabel, string name, int popupId, string IconImageUrl, IList<MHomeLayoutBannerDto> bannerList)
	{
		GameObject titleLayout = transform.Find("TitleBannerTable").gameObject;
		
		// An empty label hides the whole header, icon included.
		if (displayLabel != string.Empty)
		{
			transform.Find("ContentHeader/Label").GetComponent<UILabel>().text = displayLabel;
		}
		else
		{
			transform.Find("ContentHeader").gameObject.SetActive(false);
		}

		// The icon is fixed at 22×22, and its UISprite is disabled so that only the loaded texture
		// shows.
		if (IconImageUrl != "")
		{
			transform.Find("ContentHeader/Icon").gameObject.AddComponent<UITexture>();	// 先回りで追加してないとエラーになる？
			transform.Find("ContentHeader/Icon").gameObject.AddComponent<LazyLoadTexture>().SetUrl(IconImageUrl, (Texture2D Icon) => 
			{
				transform.Find("ContentHeader/Icon").GetComponent<UITexture>().mainTexture = Icon;
			});
			transform.Find("ContentHeader/Icon").GetComponent<UITexture>().width = 22;
			transform.Find("ContentHeader/Icon").GetComponent<UITexture>().height = 22;
			transform.Find("ContentHeader/Icon").GetComponent<UISprite>().enabled = false;
		}
		
		IList<MHomeLayoutBannerDto> homeLayoutBannerList = new List<MHomeLayoutBannerDto>();
		homeLayoutBannerList = bannerList;
		
		// With a null list the header is still set up, but no banners, "see more" or re-anchoring
		// happen.
		if (homeLayoutBannerList == null) {
			Debug.LogError("homeLayoutBannerList is null");
			return;
		}
		
		int i = 0;
		int iDisplayCount = 2;
		// The loop visits every entry but builds only the first two. i also counts entries whose
		// title is missing from master data, so with entries [missing, A, B] only A is shown.
		foreach (MHomeLayoutBannerDto homeLayoutBannerDto in homeLayoutBannerList)
		{
			if (i < iDisplayCount)
			{
				CreateBanner2(i, homeLayoutBannerDto, titleLayout);
				i++;
			}
		}
		
		// The BannerBase child is moved out of the grid and deactivated, so only cloned banners
		// stay in the grid.
		GameObject titleBannerBase = titleLayout.transform.Find("BannerPanel/BannerGridPanel/BannerGrid/BannerBase").gameObject;
		titleBannerBase.transform.parent = transform;
		titleBannerBase.SetActive(false);
		
		// Without any displayed banner, "see more" is not wired and the anchors are left
		// untouched.
		if (i <= 0)
		{
			return;
		}
		
		GameObject seeMoreButton = transform.Find("MoreStory/Label").gameObject;
		EventDelegate funcOnClick = new EventDelegate(this, "ShowPopupSeeMore");
		// Parameter order must match ShowPopupSeeMore(layoutType, layoutId, list, popupId).
		funcOnClick.parameters[0].value = layoutType;
		funcOnClick.parameters[1].value = layoutId;
		funcOnClick.parameters[2].value = homeLayoutBannerList;
		funcOnClick.parameters[3].value = popupId;
		UIEventTrigger eTrigger = seeMoreButton.GetComponent<UIEventTrigger>();
		eTrigger.onClick.Add(funcOnClick);

		// "See more" becomes visible only with more than two entries; for example, three entries
		// show it.
		if (homeLayoutBannerList.Count > iDisplayCount)
		{
			transform.Find("MoreStory").gameObject.SetActive(true);
		}

		// banner sizeがバラバラのときに、右下にレイアウトが崩れる不具合への対応
		UIWidget widget = transform.GetComponent<UIWidget>();
		// Both edges are pinned to the horizontal center (0.5) of the parent UITable with zero
		// offset. ResetAnchors and UpdateAnchors then apply the change at once.
		widget.leftAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
		widget.leftAnchor.relative = 0.5f;
		widget.leftAnchor.absolute = 0;
		widget.rightAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
		widget.rightAnchor.relative = 0.5f;
		widget.rightAnchor.absolute = 0;
		widget.ResetAnchors();
		widget.UpdateAnchors();
	}
	
	private void CreateBanner2(int index, MHomeLayoutBannerDto homeLayoutBannerDto, GameObject layoutTable)
	{
		int iTitleId = homeLayoutBannerDto.TitleId;
		MTitleDto mTitleDto = MasterDao.MTitleDao.GetDto(iTitleId);
		// A title with no master-data record produces no banner, but still uses up one of the two
		// slots.
		if(mTitleDto == null)
		{
			return;
		}
		string introLogoUrl = mTitleDto.IntroImgUrl;	// チラ見せ用
		string imageUrl  = mTitleDto.ImgUrl;			// ロゴ用
		
		Transform bannerGridTransform = layoutTable.transform.Find("BannerPanel/BannerGridPanel/BannerGrid");
		GameObject bunnerObject2 = Instantiate(mTitleBannerBase, bannerGridTransform) as GameObject;
		// Clones are named "1" and "2" from their slot index.
		bunnerObject2.name = (index+1).ToString();

		// 広告表示の透明UISprite
		GameObject adSprite = bunnerObject2.transform.Find("AdSprite").gameObject;
		
		// 広告表示の作成
		MTitleIntroductionLabelDto mTitleIntroductionLabelDto = MasterDao.MTitleIntroductionLabelDao.GetDto(iTitleId);
		// When a label record exists, the text and outline use one fixed colour and the background
		// takes the record's colour.
		if(mTitleIntroductionLabelDto != null)
		{
			adSprite.transform.Find("Label").GetComponent<UILabel>().text = mTitleIntroductionLabelDto.Label;
			adSprite.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#0E143AFF");
			adSprite.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#0E143AFF");
			adSprite.GetComponent<UISprite>().color = mTitleIntroductionLabelDto.BgColor;
		}
		else
		{
			// 広告表示のラベル表示がなかったら非表示
			adSprite.SetActive(false);
		}
		
		// バナーボタンのonClick
		EventDelegate funcOnClick = new EventDelegate(this, "ShowPopupTitleDetail");
		funcOnClick.parameters[0].value = iTitleId;
		UIEventTrigger eTrigger = bunnerObject2.GetComponent<UIEventTrigger>();
		eTrigger.onClick.Add(funcOnClick);
		
		// ボタンのサムネイルをセット
		bunnerObject2.AddComponent<LazyLoadTexture>().SetUrl(introLogoUrl, (Texture2D texture) => {
			// When the thumbnail arrives, the loading indicator is hidden and the texture's
			// TweenAlpha is started.
			bunnerObject2.transform.Find("Loading").gameObject.SetActive(false);
			bunnerObject2.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
			bunnerObject2.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
		});
		
		// タイトルロゴをセット
		bunnerObject2.AddComponent<LazyLoadTexture>().SetUrl(imageUrl, (Texture2D texture) => {
			bunnerObject2.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
		});
		
		// 項目のmHomeLayoutBannerDtoをセットしてタップ時に取得できるように
		bunnerObject2.AddComponent<HomeLayoutBannerItem>().Init<MHomeLayoutBannerDto>(homeLayoutBannerDto, this,HomeSceneController.E_HomeLayoutType.titleLayoutType );
	}
	
	public void ShowPopupTitleDetail(int titleId)
	{
		Debug.Log("CLICK.TITLEID:" + titleId);

		// UIEventTrigger.current is read, so this must run from a banner's trigger; the tapped
		// banner's HomeLayoutBannerItem is passed along.
		HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());
		
		SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
	}
	
	public void ShowPopupSeeMore(int layoutType, int layoutId, IList<MHomeLayoutBannerDto> homeLayoutBannerList, int popupId)
	{
		Debug.Log("CLICK.SEEMORE.layoutType:" + layoutType);

		GameObject seeMorePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), null);
		// Receives the full banner list, including entries beyond the two shown.
		seeMorePopup.GetComponent<SeeMorePopup>().ShowSeeMorePopup(layoutType, layoutId, homeLayoutBannerList, popupId, string.Empty);
	}

	private Color GetColor(string colorCode)
	{
		Color color;
		// Parses an HTML-style colour code such as "#0E143AFF" (RGBA hex).
		ColorUtility.TryParseHtmlString(colorCode, out color);
		return color;
	}

}
