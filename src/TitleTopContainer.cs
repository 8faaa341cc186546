/*
 * Builds the title top screen for one title. Start reads the title id from SessionData and loads
 * the title master record and its layout entries. It then clones three template objects (button,
 * detail, credit) into their grids, one clone per layout entry, and adds an optional continue
 * button and a favorite toggle. Each clone's click delegate carries the entry's list index, which
 * OnTapObject uses to look the entry back up and open a web view, movie, story scene or image
 * popup. OnTapContinue and FavoriteTask act on the continue ids and favorite flag that Start
 * stored in fields.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

public class TitleTopContainer : MonoBehaviour {
	/// <summary>
	/// Master record for the current title; its colors are applied to every clone and to the
	/// favorite button.
	/// </summary>
	private MTitleDto		mMTitleDto;
	/// <summary>
	/// Layout entries in master order; a position in this list is the index baked into each clone's
	/// click delegate, so OnTapObject relies on the list staying as Start loaded it.
	/// </summary>
	private IList<MTitleLayoutDto>	mTitlePageDtoList;
	private Transform		mPrologueButtonGrid;
	private GameObject		mPrologueButtonBase;
	private Transform		mDetailGrid;
	private GameObject		mDetailBase;
	private Transform		mCreditGrid;
	private GameObject		mCreditBase;

	/// <summary>
	/// Filled only when the title has continue data; a scenario id of 0 disables the continue
	/// button and makes OnTapContinue do nothing.
	/// </summary>
	private int				mContinueScenarioId = 0;
	private int				mContinueGstoryId = 0;
	private int				mContinueStoryTypeId = 0;
	private int				mContinueChapterStoryTypeId = 0;

	private Transform		favoriteButton;
	/// <summary>
	/// Holds FAVORITE_ON or FAVORITE_OFF; it is sent to the server as is and then replaced by the
	/// value the server returns.
	/// </summary>
	private int				favorite;
	private const int		FAVORITE_ON = 1;
	private const int		FAVORITE_OFF = 0;

	/// <summary>
	/// True while a favorite request is running, so repeated taps are ignored until FavoriteTask
	/// finishes.
	/// </summary>
	private bool			isDone;

	void Start() {
		var titleId = SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 0);
		if (titleId == 0) {
			Debug.LogError("SessionDataKey.TITLE_SCENE_TITLE_IDにID設定して遷移して下さい");
			titleId = 1;
			Debug.LogError("今はとりあえずID1として動かします");
		}
		this.mMTitleDto			= MasterDao.MTitleDao.GetDto(titleId);
		this.mTitlePageDtoList	= MasterDao.MTitlePageDao.GetDtoListTitle(titleId);
		// Missing master data or an empty layout list goes to the error scene and returns before
		// any template lookup.
		if (this.mMTitleDto == null || this.mTitlePageDtoList == null || this.mTitlePageDtoList.Count <= 0) {
			StartCoroutine(CommonSceneManager.ErrorScene());
				return;
		}

		// The templates must exist as children of their grids; Find returns null otherwise and the
		// following lines throw.
		mPrologueButtonGrid		= transform.Find("PrologueButtonGrid");
		mPrologueButtonBase		= mPrologueButtonGrid.Find("PrologueButtonBase").gameObject;
		mDetailGrid				= transform.Find("DetailGrid");
		mDetailBase				= mDetailGrid.Find("DetailBase").gameObject;
		mCreditGrid				= transform.Find("CreditGrid");
		mCreditBase				= mCreditGrid.Find("CreditBase").gameObject;

		// The continue button is cloned before any layout entry, so it is the first child of the
		// prologue grid.
		if (UserDao.isTitleContinue(titleId)) {
			this.mContinueScenarioId			= UserDao.GetTitleContinueScenario(titleId);
			this.mContinueGstoryId				= UserDao.GetTitleContinueGstory(titleId);
			this.mContinueStoryTypeId			= UserDao.GetTitleContinueStoryTypeId(titleId);
			this.mContinueChapterStoryTypeId	= UserDao.GetTitleContinueChapterStoryTypeId(titleId);
			CreateContinueButton();
		}

		var index = 0;
		foreach (MTitleLayoutDto titlePageDto in this.mTitlePageDtoList) {
			// PROLOGUE entries become buttons only when there is no continue data, so the prologue
			// grid holds either the continue button or the prologue buttons.
			if (titlePageDto.Type == MTitleLayoutDto.TYPE.PROLOGUE) {
				if (!UserDao.isTitleContinue(titleId)) {
					CreatePrologueButton(index, titlePageDto);
				}
			} else if (titlePageDto.Type == MTitleLayoutDto.TYPE.TITLE_DETAIL) {
				CreateDetail(index, titlePageDto);
			} else if (titlePageDto.Type == MTitleLayoutDto.TYPE.TITLE_MOVIE) {
				CreateDetail(index, titlePageDto);
			} else if (titlePageDto.Type == MTitleLayoutDto.TYPE.TITLE_WEBVIEW) {
				CreateDetail(index, titlePageDto);
			} else if (titlePageDto.Type == MTitleLayoutDto.TYPE.TITLE_CREDIT) {
				CreateCredit(index, titlePageDto);
			}
			// Counts every entry, skipped prologues included, so the index always equals the
			// position in mTitlePageDtoList; e.g. for [PROLOGUE, DETAIL] with continue data the
			// detail clone still gets index 1.
			index++;
		}

		favorite            = UserDao.GetFavoriteFlag(titleId);
		// Found by an absolute scene path, not under this object.
		favoriteButton      = GameObject.Find("UIRoot/MainCamera/ControllPanel/Tabs/FavoriteButton").transform;

		CreateFavoriteButton();

		// Templates are moved out of the grids and hidden only after all cloning, so the grid
		// repositioning below lays out just the clones.
		mPrologueButtonBase.transform.parent	= transform;
		mDetailBase.transform.parent			= transform;
		mCreditBase.transform.parent			= transform;
		mPrologueButtonBase.SetActive(false);
		mDetailBase.SetActive(false);
		mCreditBase.SetActive(false);

		mPrologueButtonGrid.GetComponent<UIGrid>().Reposition();
		mDetailGrid.GetComponent<UIGrid>().Reposition();

		// The table is repositioned last, after the grids inside it have their final layout.
		var uiTable = this.GetComponent<UITable>();
		uiTable.Reposition();
	}

	/// <summary>
	/// Clones the button template as a continue button wired to OnTapContinue, which takes no
	/// delegate parameters.
	/// </summary>
	private void CreateContinueButton() {
		var gameObject = Instantiate(mPrologueButtonBase, mPrologueButtonGrid) as GameObject;
		var gameObjectUiSprite = gameObject.GetComponent<UISprite>();
		var continueTextBlur = gameObject.transform.Find("ContinueTitleLabel").gameObject;

		gameObject.name = "0";
		var eventDelegate = new EventDelegate(this, "OnTapContinue");
		var uiEventTrigger = gameObject.GetComponent<UIEventTrigger>();
		uiEventTrigger.onClick.Add(eventDelegate);

		gameObject.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryContinue;

		if (this.mContinueScenarioId == 0) {
			//コンティニューした事がなかった場合(消すわけじゃなく無効化)
			gameObject.GetComponent<BoxCollider>().enabled = false;
			continueTextBlur.SetActive(false);
			gameObject.GetComponent<UISprite>().color = Color.gray;
			gameObject.transform.Find("Label").GetComponent<UILabel>().color = Color.white;
			gameObject.transform.Find("Frame").GetComponent<UISprite>().color = Color.white;
		} else {
			var titleId = SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 0);
			//コンティニューできる
			var scenarioName = UserDao.GetContinueScenarioName(titleId);

			// An empty scenario name hides the subtitle label; otherwise the name is formatted
			// into the message and prefixed with TextColor1Str.
			if (scenarioName == string.Empty) {
			    continueTextBlur.SetActive(false);
			} else {
			    continueTextBlur.GetComponent<UILabel>().text = mMTitleDto.TextColor1Str + string.Format(Message.ContinueSenarioNameLabel, scenarioName);
            }

			gameObject.GetComponent<UISprite>().color = this.mMTitleDto.BgColor4;
			gameObject.transform.Find("Label").GetComponent<UILabel>().color = this.mMTitleDto.TextColor2;
			gameObject.transform.Find("Frame").GetComponent<UISprite>().color = this.mMTitleDto.TextColor2;
		}
	}

	/// <summary>
	/// Names the clone 100 plus the index, e.g. index 3 gives "103", unlike detail and credit
	/// clones, which use the bare index. Delegate parameters 0 and 1 fill OnTapObject's index and
	/// tapObject; drag start and drag end are forwarded to the TitleSceneController on the object
	/// named "Controller".
	/// </summary>
	private void CreatePrologueButton(int index, MTitleLayoutDto titlePageDto) {
		if (titlePageDto.Type != MTitleLayoutDto.TYPE.PROLOGUE) {
			Debug.LogError("ERROR");
			return;
		}
		var createObject = Instantiate(mPrologueButtonBase, this.mPrologueButtonGrid) as GameObject;
		createObject.name = (100 + index).ToString();
		var continueTextBlur = createObject.transform.Find("ContinueTitleLabel").gameObject;
		continueTextBlur.SetActive(false);
		var eventDelegate = new EventDelegate(this, "OnTapObject");
		eventDelegate.parameters[0].value	= index;
		eventDelegate.parameters[1].value	= createObject;
		var uiEventTrigger					= createObject.GetComponent<UIEventTrigger>();
		uiEventTrigger.onClick.Add(eventDelegate);

		var controll		= GameObject.Find("Controller").gameObject.GetComponent<TitleSceneController>();
		var eventDelegate2	= new EventDelegate(controll, "OnDragStart");
		uiEventTrigger.onDragStart.Add(eventDelegate2);

		var eventDelegate3	= new EventDelegate(controll, "FricChangeTab");
		uiEventTrigger.onDragEnd.Add(eventDelegate3);

		createObject.transform.Find("Label").GetComponent<UILabel>().text = titlePageDto.Name;
		createObject.GetComponent<UISprite>().color = this.mMTitleDto.BgColor4;
		createObject.transform.Find("Label").GetComponent<UILabel>().color = this.mMTitleDto.TextColor2;
		createObject.transform.Find("Frame").GetComponent<UISprite>().color = this.mMTitleDto.TextColor2;
	}

	/// <summary>
	/// Used for detail, movie and web view entries alike; what a tap does is decided later in
	/// OnTapObject by the entry type. The image is loaded lazily, and when it arrives its alpha is
	/// set to 0 and TweenAlpha is enabled to fade it in.
	/// </summary>
	private void CreateDetail(int index, MTitleLayoutDto titlePageDto) {
		var createObject = Instantiate(this.mDetailBase, this.mDetailGrid) as GameObject;
		createObject.name = index.ToString();
		var eventDelegate = new EventDelegate(this, "OnTapObject");
		eventDelegate.parameters[0].value	= index;
		eventDelegate.parameters[1].value	= createObject;
		var uiEventTrigger					= createObject.GetComponent<UIEventTrigger>();
		uiEventTrigger.onClick.Add(eventDelegate);

		var controll		= GameObject.Find("Controller").gameObject.GetComponent<TitleSceneController>();
		var eventDelegate2	= new EventDelegate(controll, "OnDragStart");
		uiEventTrigger.onDragStart.Add(eventDelegate2);

		var eventDelegate3	= new EventDelegate(controll, "FricChangeTab");
		uiEventTrigger.onDragEnd.Add(eventDelegate3);

		createObject.GetComponent<UISprite>().color = this.mMTitleDto.BgColor2;
		createObject.transform.Find("Label").GetComponent<UILabel>().text = titlePageDto.Name;
		createObject.transform.Find("Label").GetComponent<UILabel>().color = this.mMTitleDto.TextColor2;
		createObject.transform.Find("Frame").GetComponent<UISprite>().color = this.mMTitleDto.TextColor2;
		createObject.AddComponent<LazyLoadTexture>().SetUrl(titlePageDto.ImgUrl, texture => {
			var uiTexture	= createObject.transform.Find("Texture").GetComponent<UITexture>();
			uiTexture.mainTexture	= texture;
			uiTexture.alpha			= 0f;
			createObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled	= true;
		});
	}

	/// <summary>
	/// Same as CreateDetail but in the credit grid and without drag handlers.
	/// </summary>
	private void CreateCredit(int index, MTitleLayoutDto titlePageDto) {
		var createObject = Instantiate(this.mCreditBase, this.mCreditGrid) as GameObject;
		createObject.name = index.ToString();
		var eventDelegate = new EventDelegate(this, "OnTapObject");
		eventDelegate.parameters[0].value	= index;
		eventDelegate.parameters[1].value	= createObject;
		var uiEventTrigger					= createObject.GetComponent<UIEventTrigger>();
		uiEventTrigger.onClick.Add(eventDelegate);
		createObject.GetComponent<UISprite>().color = this.mMTitleDto.BgColor2;
		createObject.transform.Find("Label").GetComponent<UILabel>().text = titlePageDto.Name;
		createObject.transform.Find("Label").GetComponent<UILabel>().color = this.mMTitleDto.TextColor2;
		createObject.transform.Find("Frame").GetComponent<UISprite>().color = this.mMTitleDto.TextColor2;
		createObject.AddComponent<LazyLoadTexture>().SetUrl(titlePageDto.ImgUrl, texture => {
			var uiTexture	= createObject.transform.Find("Texture").GetComponent<UITexture>();
			uiTexture.mainTexture	= texture;
			uiTexture.alpha			= 0f;
			createObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled	= true;
		});
	}

	private void CreateFavoriteButton () {
        var sprite = favoriteButton.GetComponent<UISprite>();
        sprite.color        = this.mMTitleDto.TextColor1;
        var frame			= GameObject.Find("UIRoot/MainCamera/ControllPanel/Tabs/Frame").GetComponent<UISprite>();
        frame.color         = this.mMTitleDto.TextColor1;

        // Any value other than FAVORITE_ON shows the off icon.
        if (favorite == FAVORITE_ON) {
            sprite.spriteName   = "icon_star_on";
        } else {
            sprite.spriteName   = "icon_star_off";
        }

        var eventDelegate		= new EventDelegate(this, "OnTapFavoriteButton");
        var uiEventTrigger		= favoriteButton.GetComponent<UIEventTrigger>();
        uiEventTrigger.onClick.Add(eventDelegate);
	}

	public void OnTapObject(int index, GameObject tapObject) {
		var titlePageDto = this.mTitlePageDtoList[index];
		if (titlePageDto.Type == MTitleLayoutDto.TYPE.TITLE_WEBVIEW
				|| titlePageDto.Type == MTitleLayoutDto.TYPE.TITLE_CREDIT) {
			// Web view and credit entries open their File value in a WebViewPopup.
			var webViewPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
			webViewPopup.GetComponent<WebViewPopup>().SetUrl(titlePageDto.File);
		} else if (titlePageDto.Type == MTitleLayoutDto.TYPE.TITLE_MOVIE) {
			// Plays the first TITLE_MOVIE entry in the list, which may not be the tapped one; if
			// its resolved URL is empty nothing plays. The title id defaults to 1 here and is
			// passed as the key.
			foreach (MTitleLayoutDto pageDto in this.mTitlePageDtoList) {
				if (pageDto.Type == MTitleLayoutDto.TYPE.TITLE_MOVIE) {
					var url		= MasterDao.SetPathUrl(pageDto.File,MasterDao.KEY.none,MasterDao.SUB_KEY.none,0,0,0);
					var keyId	= SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1);
					if (url == string.Empty) {
						break;
					}
					SessionData.Set<SceneName>(SessionDataKey.MOVIE_RETURN_SCENE, SceneName.TitleScene);
					var dmPanelObj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Panel/DownloadMoviePanel"), null);
					dmPanelObj.GetComponent<DownloadMoviePanel>().LocalMoviePlay(url, keyId.ToString());
					break;
				}
			}
		} else if (titlePageDto.Type == MTitleLayoutDto.TYPE.PROLOGUE) {
			// File holds the gstory id; int.Parse throws on a non-numeric value, and 0 means no
			// story is started.
			var gstoryId	= int.Parse(titlePageDto.File);
			if (gstoryId == 0) {
				return;
			}
			SessionData.Set<int>(SessionDataKey.STORY_GSTORY_ID, gstoryId);
			StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
		} else if (titlePageDto.Type == MTitleLayoutDto.TYPE.TITLE_DETAIL) {
			// Collects the URLs of all detail entries in list order and finds the tapped entry's
			// position among them. Example: for [DETAIL, MOVIE, DETAIL] and a tap on index 2, the
			// URL count is 1 after i=0 and 2 at i=2, so detailIndex is 1.
			IList<string>	urlList			= new List<string>();
			var	i=0;
			var detailIndex = 0;
			foreach (MTitleLayoutDto pageDto in this.mTitlePageDtoList) {
				if(pageDto.Type == MTitleLayoutDto.TYPE.TITLE_DETAIL) {
					urlList.Add(MasterDao.SetPathUrl(pageDto.File,MasterDao.KEY.none,MasterDao.SUB_KEY.none,0,0,0));
				}
				if (i == index) {
					detailIndex = urlList.Count - 1;
				}
				i++;
			}
			var imgPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ImgPopup"), null);
			imgPopup.GetComponent<ImgPopup>().SetTextures(urlList, detailIndex);
		}
	}

	/// <summary>
	/// Writes the continue and special story session values before loading the story scene, which
	/// reads them.
	/// </summary>
	public void OnTapContinue() {
		if (mContinueScenarioId == 0) {
			return;
		}
		MGstoryDto scenarioGstory = MasterDao.MGstoryDao.GetDto(mContinueGstoryId);
		StoryHelper.SetContinueSession(mContinueGstoryId, mContinueScenarioId);
		StoryHelper.SetSpecialStorySession(mContinueStoryTypeId, mContinueChapterStoryTypeId);

		StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
	}

    public void OnTapFavoriteButton () {
        // Only one favorite request at a time; isDone is cleared at the end of FavoriteTask.
        if(isDone) {
            Debug.Log("WAIT FOR REGISTRAITION");
            return;
        }
        isDone = true;
        StartCoroutine(FavoriteTask());

	}

    /// <summary>
    /// Sends the current flag and title id, waits for the request coroutine to finish, then takes
    /// the new state from FavoriteUpdateDao.FavoriteFlag and updates the icon to match.
    /// </summary>
    IEnumerator FavoriteTask () {

        int titleId = SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 0);

        var sendDic          = new Dictionary<string, object>();
        sendDic.Add("favorite_flag", favorite.ToString());
        sendDic.Add("title_id", titleId.ToString());

        yield return StartCoroutine(FavoriteUpdateDao.Using("/api/title_favorite_api.php", sendDic));

        favorite = FavoriteUpdateDao.FavoriteFlag;
        UISprite favoriteButtonSprite = favoriteButton.GetComponent<UISprite>();
        if (favorite == FAVORITE_ON) {
            favoriteButtonSprite.spriteName = "icon_star_on";
        } else {
            favoriteButtonSprite.spriteName = "icon_star_off";
        }

        isDone = false;
    }
}
