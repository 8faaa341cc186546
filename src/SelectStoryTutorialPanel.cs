/*
 * Shows the tutorial-start story picker. Awake hides both scroll panels, fills their fixed labels
 * and starts a coroutine that fetches the tutorial title list from the server. That coroutine
 * fills the caption, sort, display-flag and name dictionaries, reserves at most one local push,
 * and passes the names to an InstallCheckController. Its callback picks either the possession
 * panel or the normal panel, builds one cloned entry per chosen title, and lets the grid order
 * them by name. Taps on an entry load the title scene, start a prologue story, or open a web view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
/// <summary>
/// チュートリアルスタートで遊べるストーリーの選択画面
/// </summary>
public class SelectStoryTutorialPanel : MonoBehaviour
{
	/// <summary>
	/// 表示物を入れるスクロールパネルのTransform
	/// </summary>
	[SerializeField]
	private Transform scrollPanel;
	/// <summary>
	/// チュートリアルスタート時のオリジナルストーリー選択ボタンのTransform
	/// </summary>
	[SerializeField]
	private Transform buttonTitleChoice;
	/// <summary>
	/// 表示物を入れるスクロールパネルのTransform
	/// </summary>
	[SerializeField]
	private Transform scrollPosseionPanel;
	/// <summary>
	/// 推奨タイトルで表示するタイトルＩＤ1
	/// </summary>
	private int titleId1;
	/// <summary>
	/// 初始化所持选择的TitleList
	/// </summary>
	private Dictionary<int, string> titleList;
	/// <summary>
	/// 初始化所持选择的TitleId列表
	/// </summary>
	private Dictionary<int, int> titleIdList;
	/// <summary>
	/// Hime書籍情報
	/// </summary>
	private MTitleDto mTitle;
	/// <summary>
	/// チュートリアルスタートで生成する物の元
	/// </summary>
	private GameObject tutorialPanelBase;
	/// <summary>
	/// 初始化、修正タイトルパネルの元
	/// </summary>
	private GameObject tutorialPossesionPanelBase;
	/// <summary>
	/// チュートリアルスタートのGrid
	/// </summary>
	private Transform grid;
	/// <summary>
	/// 初始化専用Grid
	/// </summary>
	private Transform possesiongrid;
	/// <summary>
	/// チュートリアルスタートの体験ボタン背景
	/// </summary>
	private Transform experienceBackground;
	/// <summary>
	/// 初始化专用表面
	/// </summary>
	private Transform experiencePossesionBackground;
	/// <summary>
	/// 並び順
	/// </summary>
	private Dictionary<int, int> mDataSortIndex;
	/// <summary>
	/// キャプション
	/// </summary>
	private Dictionary<int, string> titleCaptionList;
	/// <summary>
	/// 表示フラグ
	/// </summary>
	private Dictionary<int, int> tutorialTitleDisp;
	/// <summary>
	/// Set by the install-check callback. It chooses the possession panel (true) or the normal
	/// panel with the title-choice button (false) for both building and grid layout.
	/// </summary>
	private bool isPossesion = false;
	/// <summary>
	/// 処理を開始する前に呼び出されます。
	/// </summary>
	public void Awake()
	{
		// All three roots stay hidden until the install-check callback knows which panel to show.
		scrollPanel.gameObject.SetActive(false);
		buttonTitleChoice.gameObject.SetActive(false);
		scrollPosseionPanel.gameObject.SetActive(false);
		// Both templates are hidden and only used as clone sources. The Find paths must match the
		// prefab hierarchy, or the lookups return null and Awake throws.
		tutorialPanelBase = scrollPanel.Find("Grid/BeginnerBackground").gameObject;
		tutorialPossesionPanelBase = scrollPosseionPanel.Find("Grid/TitleButtonBase").gameObject;
		tutorialPanelBase.SetActive(false);
		tutorialPossesionPanelBase.SetActive(false);
		grid = scrollPanel.Find("Grid");
		possesiongrid = scrollPosseionPanel.Find("Grid");
		experienceBackground = scrollPanel.Find("Grid/ExperienceBackground");
		experiencePossesionBackground = scrollPosseionPanel.Find("Grid/ExperienceBackground");
		experienceBackground.gameObject.SetActive(false);
		experiencePossesionBackground.gameObject.SetActive(false);
		// Fixed texts are set once here. Per-title texts are set later on each clone.
		scrollPanel.Find("bgTexcure/Label").GetComponent<UILabel>().text = Message.TutorialMessage15;
		scrollPanel.Find("Grid/ExperienceBackground/Button/Label").GetComponent<UILabel>().text = Message.TutorialMessage4;
		scrollPosseionPanel.Find("bgTexcure/Label").GetComponent<UILabel>().text = Message.TutorialMessage21;
		scrollPosseionPanel.Find("Grid/ExperienceBackground/Button/Label").GetComponent<UILabel>().text = Message.TutorialMessage4;
		// The list request runs in parallel with the popup-view log call. Neither waits for the
		// other.
		StartCoroutine(GetTutorialTitleList());
		StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.PopupView, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "SelectStoryTutorial", string.Empty, string.Empty));
	}
	/// <summary>
	/// プロローグを表示
	/// </summary>
	/// <param name="titleId"></param>
	public void OnTapPrologue(int titleId) {
		// A zero id skips tracking but still goes on to look for a prologue.
		if (titleId != 0) {
			AdjustSettings.TrackEventTutorialPrologue(titleId);
		}
		StartPrologue(titleId);
	}
	/// <summary>
	/// チュートリアルを終了
	/// </summary>
	public void OnTapButton()
	{
		StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ButtonTap, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "SelectStoryTutorial", "FindYourselfButton", string.Empty));
		CommonPopupManager.ClosePopup();
	}
	/// <summary>
	/// プロローグを開始する
	/// </summary>
	private void StartPrologue(int titleId)
	{
		// Only the first layout entry of type PROLOGUE is used. Its File value is parsed as the
		// story id, so a non-numeric File throws. If there is no such entry, nothing happens.
		IList<MTitleLayoutDto> mTitleLayoutDto = MasterDao.MTitlePageDao.GetDtoListTitle(titleId);
		foreach(MTitleLayoutDto dto in mTitleLayoutDto) {
			if (dto.Type == MTitleLayoutDto.TYPE.PROLOGUE) {
				SessionData.Set(SessionDataKey.STORY_GSTORY_ID, Convert.ToInt32(dto.File));
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
			
				// Stops after one match, so only one scene load starts.
				break;
			}
		}
	}
	/// <summary>
	/// チュートリアル用のタイトル一覧をサーバーから取得する
	/// </summary>
	/// <returns>The tutorial title list.</returns>
	IEnumerator GetTutorialTitleList()
	{
		// Filled by the Api callback while the loop below steps the request one frame at a time.
		var responseData = string.Empty;
		IDictionary<string, object> post = new Dictionary<string, object>();
		IEnumerator process = CommonWebRequest.Api("/api/get_tutorial_title_list_api.php", post, 
			response => {
				responseData = response;
			});
		while (process.MoveNext()) { yield return null; }
		
		// The dictionaries are rebuilt on every fetch. They are keyed by m_title_id, so a repeated
		// id keeps the last entry's values.
		titleList = new Dictionary<int, string>();
		titleCaptionList = new Dictionary<int, string>();
		tutorialTitleDisp = new Dictionary<int, int>();
		mDataSortIndex = new Dictionary<int, int>();
		
		bool pushNoticeBeginnerSetFlag = false;
		// The response is expected to be a JSON object. If it does not deserialize to a
		// dictionary, the foreach below throws.
		IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		foreach(KeyValuePair<string, object> kvp in responseDataDic) {
			if (kvp.Key == "tutorial_title_list" && kvp.Value != null) {
				IDictionary<string, object> tutorialTitleListDic = kvp.Value as IDictionary<string, object>;
				// Keys are sorted numerically, not as text, so "10" comes after "2".
				var resultObjectsSorted = from newQuery in tutorialTitleListDic
					orderby int.Parse(newQuery.Key)
					select newQuery;
				foreach(KeyValuePair<string, object> pair in resultObjectsSorted) {
					IDictionary<string, object> tutorialTitle = pair.Value as IDictionary<string, object>;
					titleCaptionList[Convert.ToInt32(tutorialTitle["m_title_id"])] = (string) tutorialTitle["caption"];
					mDataSortIndex[Convert.ToInt32(tutorialTitle["m_title_id"])] = Convert.ToInt32(tutorialTitle["sort_number"]);
					tutorialTitleDisp[Convert.ToInt32(tutorialTitle["m_title_id"])] = Convert.ToInt32(tutorialTitle["display_flag"]);
					titleList[Convert.ToInt32(tutorialTitle["m_title_id"])] = (string) tutorialTitle["active_scheme_name"];
				}
			} else if (kvp.Key == "local_push" && kvp.Value != null && !pushNoticeBeginnerSetFlag) {
				// pushNoticeBeginnerSetFlag lets only one of local_push or local_push_heart
				// reserve a notification per response, whichever comes first in the dictionary,
				// and only when pushFlag(0) is true.
				IDictionary<string, object> pushDic = kvp.Value as IDictionary<string, object>;
				if (pushDic != null) {
					// The notification id is offset from the item id, e.g. limited_item_id 3 gives
					// id 83.
					int notifyId1 = 80 + Convert.ToInt32(pushDic["limited_item_id"]);
					if (UserDao.pushFlag(0)) {
						LocalPushHelper.ReserveLocalPush(Message.LocalPushBeginnerItem, 
							Convert.ToInt32(pushDic["push_time"]), notifyId1);
						pushNoticeBeginnerSetFlag = true;
					}
				}
			} else if (kvp.Key == "beginner_flag" && kvp.Value != null) {
				// The beginner item id is saved as a string in permanent storage.
				int limitedItemId = Convert.ToInt32(kvp.Value);
				SolteDor.VCPermanentData.SetData("LIMITED_ITEM_BEGINNER", limitedItemId.ToString());
			} else if (kvp.Key == "local_push_heart" && kvp.Value != null && !pushNoticeBeginnerSetFlag) {
				IDictionary<string, object> pushDic = kvp.Value as IDictionary<string, object>;
				if (pushDic != null) {
					// Uses a fixed notification id instead of one derived from the item.
					int notifyId1 = 81;
					if (UserDao.pushFlag(0)) {
						LocalPushHelper.ReserveLocalPush(Message.LocalPushBeginnerItem, 
							Convert.ToInt32(pushDic["push_time"]), notifyId1);
						pushNoticeBeginnerSetFlag = true;
					}
				}
			}
		}
		// The panels are populated later, in the install-check callback, not in this call.
		CheckTitleList();
		experiencePossesionBackground.gameObject.SetActive(true);
		// The experience button on the normal panel appears only for install type 2. The
		// possession one always appears once the list has loaded.
		if(UserDao.UserInstallType == 2) {
			experienceBackground.gameObject.SetActive(true);
		}
	}
	/// <summary>
	/// titleID而检查
	/// </summary>
	private void CheckTitleList() {
		// Reset before each check, so the callback starts from an empty list and titleId1 of 0.
		titleIdList = new Dictionary<int, int>();
		titleId1 = 0;
		InstallCheckController installCheck = gameObject.AddComponent<InstallCheckController>();
		installCheck.SendTitleList = titleList;
		// The callback gets a dictionary keyed by title id strings, or null. titleIdList maps a
		// running index 0,1,2… to a title id, and titleId1 ends as the last id added.
		installCheck.Callback += result =>
		{
			if (result != null) {
				int idRecord = 0;
				// Equal counts select normal mode with only display_flag 1 titles. Otherwise each
				// title missing from the result is listed in possession mode, whatever its flag.
				if(titleList.Count == result.Count) {
					isPossesion = false;
					foreach (int key in titleList.Keys) {
						if(tutorialTitleDisp[key] == 1) {
							titleId1 = key;
							titleIdList.Add(idRecord,key);
							idRecord++;
						}
					}
				} else {
					foreach (int key in titleList.Keys) {
						if (result.ContainsKey(key.ToString()) || titleIdList.ContainsValue(key)) {
							continue;
						}
						isPossesion = true;
						titleId1 = key;
						titleIdList.Add(idRecord,key);
						idRecord++;
					}
				}
			} else {
				// With a null result, flagged titles are listed and possession mode is set
				// whenever titleList has any entry.
				if(titleId1 == 0) {
					int idRecord = 0;
					foreach (int key in titleList.Keys) {
						isPossesion = true;
						if(tutorialTitleDisp[key] == 1) {
							titleId1 = key;
							titleIdList.Add(idRecord,key);
							idRecord++;
						}
					}
				}
			}
			int LayoutCnt = 0;
			// Each listed id gets one clone, built from the possession template or the normal
			// template.
			if(isPossesion) {
				scrollPosseionPanel.gameObject.SetActive(true);
				foreach( int value in titleIdList.Values) {
					SetVolkoLayout(value);
					LayoutCnt ++;
				}
			} else {
				scrollPanel.gameObject.SetActive(true);
				buttonTitleChoice.gameObject.SetActive(true);
				foreach( int value in titleIdList.Values) {
					SetLayout(value);
					LayoutCnt ++;
				}
			}
			if(isPossesion) {
				UIGrid uiGrid = possesiongrid.gameObject.GetComponent<UIGrid>();
				// Clone names are zero-padded sort numbers, so alphabetic order equals sort_number
				// order.
				uiGrid.sorting = UIGrid.Sorting.Alphabetic;
				uiGrid.Reposition();
				Vector3 vector = experiencePossesionBackground.gameObject.transform.localPosition;
				// Both shifts are applied to the original y, so an odd count replaces the 40
				// shift. For example, y 100 becomes 60, or -100 with three titles.
				experiencePossesionBackground.gameObject.transform.localPosition = new Vector3(0,vector.y - 40,vector.z);
				if(titleIdList.Count % 2 == 1) {
					experiencePossesionBackground.gameObject.transform.localPosition = new Vector3(0,vector.y - 200,vector.z);
				}
			} else {
				UIGrid uiGrid = grid.gameObject.GetComponent<UIGrid>();
				uiGrid.sorting = UIGrid.Sorting.Alphabetic;
				uiGrid.Reposition();
			}
		};
	}
	/// <summary>
	/// チュートリアルスタートのレイアウトを設定します
	/// </summary>
	public void SetVolkoLayout(int dicId) {
		// mTitle is shared with later per-title helpers and holds the title last built.
		mTitle = MasterDao.MTitleDao.GetDto(dicId);
		GameObject layout = Instantiate(tutorialPossesionPanelBase, possesiongrid);
		// A sort_number of 7 gives the name "007". Padding keeps alphabetic grid order numeric up
		// to 999.
		layout.name = mDataSortIndex[dicId].ToString().PadLeft(3, '0');
		layout.SetActive(true);
		layout.transform.localScale = new Vector3(1f, 1f, 1f);
		// NGUI resolves OnTapTitle by name, so renaming that method breaks the tap without a
		// compile error. parameters[0] is its titleId.
		EventDelegate OnTapTitleImage= new EventDelegate(this, "OnTapTitle");
		OnTapTitleImage.parameters[0].value = mTitle.TitleId;
		UIEventTrigger titleTrigger = layout.transform.Find ("Button").GetComponent<UIEventTrigger> ();
		titleTrigger.onClick.Add (OnTapTitleImage);
		// Two loaders run on one clone. The intro image fills the outer texture, hides the spinner
		// and starts a fade-in.
		layout.AddComponent<LazyLoadTexture>().SetUrl(mTitle.ImgUrl, texture =>
		{
			layout.transform.Find("TitleTexture/Texture").GetComponent<UITexture>().mainTexture = texture;
		});
		layout.AddComponent<LazyLoadTexture>().SetUrl(mTitle.IntroImgUrl, texture =>
		{
			layout.transform.Find("TitleTexture/Loading").gameObject.SetActive(false);
			layout.transform.Find("TitleTexture").GetComponent<UITexture>().mainTexture = texture;
			layout.transform.Find("TitleTexture").GetComponent<TweenAlpha>().enabled = true;
		});
	}
	/// <summary>
	/// チュートリアルスタートのレイアウトを設定します
	/// </summary>
	public void SetLayout(int dicId) {
		// SetCaptionLabel, SetLPTransitionPanel and SetPrologue read mTitle, so they must run
		// after this line for the same id.
		mTitle = MasterDao.MTitleDao.GetDto(dicId);
		GameObject layout = Instantiate(tutorialPanelBase, grid);
		layout.name = mDataSortIndex[dicId].ToString().PadLeft(3, '0');
		layout.SetActive(true);
		layout.transform.localScale = new Vector3(1f, 1f, 1f);
		// A null banner list logs an error and leaves the clone visible with only its name set.
		IList<MTitleAnnounceBannerDto> mAdBannerList = MasterDao.MTitleAnnounceBannerDao.GetDtoListTitle(dicId);
		if (mAdBannerList == null) {
				Debug.LogError("MAdBannerList is null");
				return;
		}
		// The last banner with TutorialId 1 wins. If none matches, the empty URL is passed to the
		// loader.
		string texture1_File = string.Empty;
		foreach(MTitleAnnounceBannerDto bannerDto in mAdBannerList) {
			if(bannerDto.TutorialId == 1) {
				texture1_File = bannerDto.ImgUrl;
			}
		}
		layout.AddComponent<LazyLoadTexture>().SetUrl(texture1_File, texture =>
		{
			layout.transform.Find("TitleTexture1").GetComponent<UITexture>().mainTexture = texture;
		});
		// With no banners, the caption and both buttons keep the template's defaults.
		if(mAdBannerList.Count == 0) {
			return;
		}
		SetCaptionLabel(dicId, layout.transform.Find("CaptionLabel"));
		SetLPTransitionPanel(dicId, layout.transform.Find("LPTransitionPanel"));
		SetPrologue(dicId, layout.transform.Find("ProloguePanel"));

	}
	/// <summary>
	/// 紹介画像の下に表示されるテキストを設定します。
	/// </summary>
	/// <param name="intro">紹介画像に対してのTransform</param>
	private void SetCaptionLabel(int titleId, Transform intro)
	{
		UILabel Label = intro.GetComponent<UILabel>();
		// The caption is prefixed with the title's TextColor1Str. A title id missing from
		// titleCaptionList throws.
		Label.text = mTitle.TextColor1Str + titleCaptionList[titleId];
	}
	/// <summary>
	/// プロローグがあれば表示されるボタンを設定します
	/// </summary>
	private void SetPrologue(int titleId, Transform intro) {
		intro.Find("Button/Label").GetComponent<UILabel>().text = Message.TutorialMessage13;
		// Bound by name to OnTapPrologue, with the title id as its one argument.
		EventDelegate buttonTap = new EventDelegate(this, "OnTapPrologue");
		buttonTap.parameters[0].value = mTitle.TitleId;
		UIEventTrigger prologueTrigger = intro.Find("Button").GetComponent<UIEventTrigger>();
		prologueTrigger.onClick.Add(buttonTap);
		// ButtonActionManager is added to each button clone.
		intro.Find ("Button").gameObject.AddComponent<ButtonActionManager> ();
	}
	/// <summary>
	/// IOS審査用単話リーダー
	/// </summary>
	private void SetLPTransitionPanel(int titleId, Transform intro) {
		intro.Find("Button/Label").GetComponent<UILabel>().text = Message.TutorialMessage27;
		// Bound by name to OnTapTitleGuide, which is private and reached only through this
		// delegate.
		EventDelegate buttonTap = new EventDelegate(this, "OnTapTitleGuide");
		buttonTap.parameters[0].value = mTitle.TitleId;
		UIEventTrigger prologueTrigger = intro.Find("Button").GetComponent<UIEventTrigger>();
		prologueTrigger.onClick.Add(buttonTap);
		intro.Find ("Button").gameObject.AddComponent<ButtonActionManager> ();
	}
	/// <summary>
	/// IOS審査用単話リーダー起動時
	/// </summary>
	private void OnTapTitleGuide(int titleId)
	{
		// The token is deleted, then set to the tapped title id before the web view opens.
		SessionData.Delete(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID);
		SessionData.Set(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID,titleId);
		GameObject webViewLogin = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"));
		// The title id is appended to the URL as tid, e.g. tid=12 for title 12.
		webViewLogin.GetComponent<WebViewPopup>().SetUrl(string.Format("/webview/common_title.php?tf=52cGl1bGVfZ3VoZGU&tid={0}",titleId.ToString()));
	}
	/// <summary>
	/// タイトル画面へ遷移
	/// </summary>
	private void OnTapTitle(int titleId) {
		// Marks the FirstLaunchApp tutorial and stores the chosen id, then loads the title scene
		// in parallel.
		StartCoroutine(TutorialUpdateDao.Using(TutorialType.FirstLaunchApp, true));
		SessionData.Set (SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);
		StartCoroutine (CommonSceneManager.LoadScene (SceneName.TitleScene));
	}
	/// <summary>
	/// タイトル選択ボタン
	/// </summary>
	public void OnTapTitleChoice()
	{
		CommonPopupManager.ClosePopup ();
	}
	/// <summary>
	/// 推奨タイトル表示ボタン
	/// </summary>
	public void OnTitleRecommendButton()
	{
		StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ButtonTap, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "SelectStoryTutorial", "DiagnosisButton", string.Empty));
		// This popup closes first, so the recommendation popup replaces it. Its close callback
		// does nothing.
		CommonPopupManager.ClosePopup ();
		GameObject titleRecommendPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Panel/Tutorial/TitleRecommendPopup"),
			() =>
			{
			});
	}
}
