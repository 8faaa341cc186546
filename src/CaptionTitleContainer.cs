/*
 * Fills a single-title home section from the first entry of the supplied banner list. That entry's
 * title id is looked up in master data to load a background, logo, caption, optional ad label and
 * prologue label. The id is kept in a field so the two tap handlers can later open the title scene
 * or the title's prologue story. SetLayout also attaches HomeLayoutBannerItem to the main texture
 * and the prologue button, and the handlers read it back from UIButton.current to report the tap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CaptionTitleContainer : IHomeBanner
{
	[SerializeField] private GameObject mTitleBannerBase;
	/// <summary>
	/// Set by SetLayout and read by both tap handlers; it stays 0 if SetLayout returns before
	/// reaching it.
	/// </summary>
	private int titleId;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	#region Home Layout Manager

	public void SetLayout(int layoutId, string displayLabel, string imageUrl, string IconImageUrl, IList<MHomeLayoutBannerDto> bannerList)
	{
		IList<MHomeLayoutBannerDto> homeLayoutBannerList = new List<MHomeLayoutBannerDto>();
		homeLayoutBannerList = bannerList;

		// A null or empty list hides the whole section. Entries after the first are never used.
		if (homeLayoutBannerList == null || homeLayoutBannerList.Count == 0) {
			Debug.LogError ("homeLayoutBannerList is null");
			this.gameObject.SetActive (false);
			return;
		}
		MHomeLayoutBannerDto homeLayoutBannerDto = homeLayoutBannerList[0];

		titleId = homeLayoutBannerDto.TitleId;
		MTitleDto mTitleDto = MasterDao.MTitleDao.GetDto (titleId);
		// An unknown title returns before the header, images, caption and anchors are set up, and
		// no HomeLayoutBannerItem is attached.
		if (mTitleDto == null) {
			return;
		}
		string titleBgImageUrl = mTitleDto.IntroImgUrl;
		string titleLogoImageUrl = mTitleDto.ImgUrl;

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

		//広告ラベルの設定
		var adObj = transform.Find ("TitleBase/AdSprite").gameObject;
		// Looked up by the title id; when there is no entry, the ad sprite is hidden.
		MTitleIntroductionLabelDto mTitleIntroductionLabelDto = MasterDao.MTitleIntroductionLabelDao.GetDto(titleId);
		if (mTitleIntroductionLabelDto != null) {
			adObj.transform.Find ("Label").GetComponent<UILabel> ().text = mTitleIntroductionLabelDto.Label;
			adObj.transform.Find ("Label").GetComponent<UILabel> ().color = GetColor ("#0E143AFF");
			adObj.transform.Find ("Label").GetComponent<UILabel> ().effectColor = GetColor ("#0E143AFF");
			adObj.GetComponent<UISprite> ().color = mTitleIntroductionLabelDto.BgColor;
		} else {
			adObj.SetActive (false);
		}

		//タイトルベース画像設定
		var titleBase = transform.Find ("TitleBase").gameObject;
		titleBase.AddComponent<LazyLoadTexture>().SetUrl(titleBgImageUrl, (Texture2D texture) => { 
			titleBase.transform.Find ("Loading").gameObject.SetActive(false);
			titleBase.transform.Find ("Texture").GetComponent<UITexture>().mainTexture = texture;
			titleBase.transform.Find ("Texture").GetComponent<TweenAlpha> ().enabled = true;
		});

		//タイトルロゴ画像設定
		titleBase.AddComponent<LazyLoadTexture>().SetUrl(titleLogoImageUrl, (Texture2D texture) => { 
			titleBase.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
		});

		//プロローグの操作無効
		var prologue = transform.Find ("PrologueSprite").GetComponent<UIButton>();
		prologue.tweenTarget = null;

		//Texture画像設定
		var textureObj = transform.Find ("Texture").gameObject;
		// Only sections with a header take this branch: the texture grows to 225, moves up by 13,
		// and its collider becomes 480 by 230.
		if (displayLabel != string.Empty) { //背景付きの作品レイアウトの場合
			textureObj.GetComponent<UITexture> ().height = 225;
			float nowHeight = textureObj.transform.localPosition.y;
			textureObj.transform.localPosition = new Vector3 (0, nowHeight + 13, 0);

			textureObj.GetComponent<BoxCollider> ().size = new Vector3 (480, 230, 0);

		}

		//キャプション設定
		var captionLabel = transform.Find ("CaptionSprite/CaptionLabel");
		// Looks the title up again by the same id rather than reusing mTitleDto.
		captionLabel.GetComponent<UILabel> ().text = MasterDao.MTitleDao.GetDto (titleId).Caption;

		//プロローグラベル
		var prologueLabel = transform.Find ("PrologueSprite/PrologueLabel");
		prologueLabel.GetComponent<UILabel>().text = Message.PrologueLabel;

		textureObj.GetComponent<UIButton> ().tweenTarget = null;
		textureObj.gameObject.AddComponent<LazyLoadTexture>().SetUrl(imageUrl, (Texture2D texture) => { 
			textureObj.GetComponent<UITexture>().mainTexture = texture;
		});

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

		// Both the texture and the prologue button get an item for the same entry, so each tap
		// handler finds one on whichever button UIButton.current is.
		textureObj.gameObject.AddComponent<HomeLayoutBannerItem> ().Init<MHomeLayoutBannerDto>(homeLayoutBannerDto, this, HomeSceneController.E_HomeLayoutType.titleWithCaptionLayoutType);
		transform.Find ("PrologueSprite").gameObject.AddComponent<HomeLayoutBannerItem>().Init<MHomeLayoutBannerDto>(homeLayoutBannerDto, this, HomeSceneController.E_HomeLayoutType.titleWithCaptionLayoutType);
	}

	public void ShowPopupTitleDetail()
	{
		Debug.Log ("CLICK.TITLEID:" + titleId);
		// The title id is stored in session data before the scene load starts, so the title scene
		// can read it.
		HomeSceneController.Singleton().CallTapJoy (_homeLayoutDto, UIButton.current.gameObject.GetComponent<HomeLayoutBannerItem>());
		SessionData.Set<int> (SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);
		StartCoroutine (CommonSceneManager.LoadScene (SceneName.TitleScene));
	}

	public void OnTapPrologue()
	{
		HomeSceneController.Singleton().CallTapJoy (_homeLayoutDto, UIButton.current.gameObject.GetComponent<HomeLayoutBannerItem>());

		// Only the first layout of type PROLOGUE is used. Its File string is converted to the
		// story id with Convert.ToInt32, which throws on a non-numeric value. If no prologue entry
		// exists, only the analytics call happens.
		IList<MTitleLayoutDto> titleList = MasterDao.MTitlePageDao.GetDtoListTitle(titleId);
		foreach (MTitleLayoutDto dto in titleList) {
			if (dto.Type == MTitleLayoutDto.TYPE.PROLOGUE) {
				SessionData.Set<int>(SessionDataKey.STORY_GSTORY_ID, System.Convert.ToInt32(dto.File));
				StartCoroutine (CommonSceneManager.LoadScene (SceneName.StoryScene));
				break;
			}
		}
	}

	private Color GetColor(string colorCode)
	{
		Color setColor;
		ColorUtility.TryParseHtmlString (colorCode, out setColor);

		return setColor;
	}
	#endregion
}
