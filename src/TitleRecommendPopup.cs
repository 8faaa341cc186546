/*
 * Runs a title-recommendation quiz inside a popup and then shows the recommended title. Awake
 * starts at question id 0. StartTask resets TitleRecommendDao, waits for it to load the question
 * set, and clones ImageBase once per answer into ContentGrid, giving each clone's
 * TitleRecommendQuestion its next question id, title id and caption. Tapping a clone calls
 * TitleRecommendPop with the next question, or PopupResult once a title is reached, which hides
 * the quiz body and fills tutorialPanelBase through SetLayout. The result panel's buttons open a
 * web guide or start the title's prologue story scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class TitleRecommendPopup : MonoBehaviour {

	/// <summary>
	/// タイトル診断PopUP
	/// </summary>
	[SerializeField]
	GameObject titleRecommendPopup;

	/// <summary>
	/// 診断内容
	/// </summary>
	[SerializeField]
	GameObject CntentBody;

	/// <summary>
	/// 診断結果表示
	/// </summary>
	[SerializeField]
	GameObject ResultDisplay;

	/// <summary>
	/// 診断質問内容
	/// </summary>
	[SerializeField]
	GameObject ContentGrid;

	/// <summary>
	/// 診断質問ボタン
	/// </summary>
	[SerializeField]
	GameObject ImageBase;

	/// <summary>
	/// 診断文言1
	/// </summary>
	[SerializeField]
	GameObject DispryLabel;

	/// <summary>
	/// Loaded by SetLayout before the caption, guide and prologue setters run, since all three read
	/// it.
	/// </summary>
	private MTitleDto mTitle;

	[SerializeField]
	private GameObject tutorialPanelBase = null;
	private static Action asa;
	private void Awake() {
		TitleRecommendPop();
	}
	public void Initialize() {
		// Resets the popup to quiz mode before a question set is built, so answers from the
		// previous question don't stay on screen.
		if(!CntentBody.activeInHierarchy) {
			CntentBody.SetActive(true);
		}
		if( ResultDisplay.activeInHierarchy ) {
			ResultDisplay.SetActive(false);
		}
		
		if( ContentGrid.activeInHierarchy ) {
			// Destroy removes objects at the end of the frame, so deleting children while
			// iterating the transform doesn't cut the loop short.
			foreach( Transform item in ContentGrid.transform ) {
				if( item != null ) {
					Destroy( item.gameObject );
				}
			}
		}
		
		ResultDisplay.SetActive(false);
	}


	/// <summary>
	/// タイトル診断所法
	/// </summary>
	public void TitleRecommendPop( int nextQuestionId = 0) {
		Initialize();
		StartCoroutine( ShowPopup(nextQuestionId) );
	}

	IEnumerator ShowPopup( int nextQuestionId = 0 ) {
		yield return StartCoroutine( StartTask(nextQuestionId) );
	}

	IEnumerator StartTask( int nextQuestionId = 0 ) {
		// リセット
		TitleRecommendDao.Reset();
		yield return StartCoroutine( TitleRecommendDao.Using(nextQuestionId) );
		TitleRecommendInfoDao TitleRecommendInfo = TitleRecommendDao.titleRecommendInfoDao;
		// An empty question list leaves the cleared grid empty. Only counts of 2 and 3 change the
		// layout; other counts keep the last label position and cell height.
		if( TitleRecommendInfo.QuestionList.Count > 0 ) {
			DispryLabel.GetComponent<UILabel>().text = TitleRecommendInfo.DisplayMessage;
			if(TitleRecommendInfo.QuestionList.Count == 2) {
				DispryLabel.transform.localPosition = new Vector3(0,(140),0);
				ContentGrid.GetComponent<UIGrid>().cellHeight = 120;
			} else if(TitleRecommendInfo.QuestionList.Count == 3) {
				DispryLabel.transform.localPosition = new Vector3(0,(150),0);
				ContentGrid.GetComponent<UIGrid>().cellHeight = 100;
			}
			int index = 0;
			foreach (TitleRecommendInfoDao.QuestionListDto question in TitleRecommendInfo.QuestionList) {
				GameObject obj = Instantiate(ImageBase);
				// Clones are named "0", "1", … in list order.
				obj.gameObject.name = Convert.ToString(index);
				obj.transform.parent = ContentGrid.transform;
				// Assigning transform.parent keeps world scale, so the local scale is reset to 1
				// to match the grid.
				obj.transform.localScale = new Vector3(1f, 1f, 1f);
				_setImage(obj,question.AnswerImageName);
				// These values drive the clone's click: a nonzero NextQuestionId loads that
				// question, otherwise a nonzero TitleId opens the result.
				obj.GetComponent<TitleRecommendQuestion>().NextQuestionId = question.NextQuestionId;
				obj.GetComponent<TitleRecommendQuestion>().TitleId = question.TitleId;
				obj.GetComponent<TitleRecommendQuestion>().TitleCaption = question.TitleCaption;
				index++;
			}
			ImageBase.SetActive(false);
			ContentGrid.GetComponent<UIGrid>().Reposition();
		}
	}

	private void _setImage(GameObject targetObj, string ImageName) {
        StartCoroutine (CommonWebRequest.Texture (MasterDao.SRC_DOMAIN  + ImageName, (Texture2D texture) => {
            targetObj.GetComponent<UITexture>().mainTexture = texture;

			targetObj.SetActive(true);
        }));
    }

	public void PopupResult(int titleId, string titleCaption = "") {
		CntentBody.SetActive(false);
		ResultDisplay.SetActive(true);
		SetLayout(titleId, titleCaption);
	}

		/// <summary>
		/// チュートリアルポップアップレイアウト調整
		/// </summary>
		public void SetLayout(int dicId, string caption) {

			var base_obj = tutorialPanelBase;
	
			// Must run before the setters at 164–166, which read mTitle.
			mTitle = MasterDao.MTitleDao.GetDto(dicId);
	
	
			base_obj.SetActive(true);
			base_obj.transform.localScale =new Vector3(1f,1f,1f);
	
			IList<MTitleAnnounceBannerDto> titleAnnounceBanners = MasterDao.MTitleAnnounceBannerDao.GetDtoListTitle(dicId);
			// On a null banner list the panel stays shown, but no texture, caption or buttons are
			// set.
			if(titleAnnounceBanners == null) {
				Debug.LogError("MAdBannerList is null");
				return;
			}
			string titleTexture1Url = string.Empty;
			// If several banners have TutorialId 1, the last one wins.
			foreach (MTitleAnnounceBannerDto dto in titleAnnounceBanners) {
				if(dto.TutorialId == 1) {
					titleTexture1Url = dto.ImgUrl;
				}
			}

			// A new LazyLoadTexture is added to the panel on every call.
			var lazyLoadTexture = base_obj.AddComponent<LazyLoadTexture>();
			lazyLoadTexture.SetUrl(titleTexture1Url, (Texture2D texture) => {
				base_obj.transform.Find("TitleTexture1").GetComponent<UITexture>().mainTexture = texture;
			});

	
			if(titleAnnounceBanners.Count == 0) {
				return;
			}
			SetCaptionLabel(dicId, base_obj.transform.Find("CaptionLabel"), caption);
			SetLPTransitionPanel(dicId, base_obj.transform.Find("LPTransitionPanel"));
			SetPrologue(dicId, base_obj.transform.Find("ProloguePanel"));
			
		}
		
	
		/// <summary>
		/// チュートリアルキャプションテキスト設定
		/// </summary>
		private void SetCaptionLabel(int titleId, Transform intro, string caption) {
			UILabel captionLabel = intro.GetComponent<UILabel>();
			
			captionLabel.text = mTitle.TextColor1Str + caption;
		}
		/// <summary>
		/// プロローグ
		/// </summary>
		/// <param name="intro"></param>
		private void SetPrologue(int titleId, Transform intro) {
			intro.Find("Button/Label").GetComponent<UILabel> ().text = Message.TutorialMessage13;
			
			EventDelegate eventDelegate = new EventDelegate(this, "OnTapPrologue");
	
			// Fills OnTapPrologue's int parameter with the master title id rather than dicId.
			eventDelegate.parameters[0].value = mTitle.TitleId;
			
			UIEventTrigger trigger = intro.Find("Button").GetComponent<UIEventTrigger>();
			trigger.onClick.Add(eventDelegate);
	
			intro.Find("Button").gameObject.AddComponent<ButtonActionManager>();
		}
		


	private void SetLPTransitionPanel(int titleId, Transform intro) {
		intro.Find("Button/Label").GetComponent<UILabel> ().text = Message.TutorialMessage27;
			
		EventDelegate eventDelegate = new EventDelegate(this, "OnTapTitleGuide");
		eventDelegate.parameters[0].value = mTitle.TitleId;
			
		UIEventTrigger trigger = intro.Find("Button").GetComponent<UIEventTrigger>();
		trigger.onClick.Add(eventDelegate);
	}

	private void OnTapTitleGuide(int titleId) {
		// Deleting each key before setting it means both keys end up holding only this tap's
		// values.
		SessionData.Delete(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID);
		SessionData.Delete(SessionDataKey.TUTORIAL_TITLE_RECOMMEND);
		SessionData.Set<bool>(SessionDataKey.TUTORIAL_TITLE_RECOMMEND, true);
		SessionData.Set<int>(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID, titleId);
		
		var webViewPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
		webViewPopup.GetComponent<WebViewPopup>().SetUrl(string.Format("/webview/common_title.php?tf=52cGl1bGVfZ3VoZGU&tid={0}", titleId.ToString()));
	}

	/// <summary>
	/// プロローグ 始める ボタンを押したときの処理
	/// </summary>
	public void OnTapPrologue(int titleId) {
		// A zero id skips tracking and the tap log but still tries to start the prologue.
		if(titleId != 0) {
            AdjustSettings.TrackEventTutorialPrologue(titleId);
			SessionData.Delete(SessionDataKey.TUTORIAL_TITLE_RECOMMEND);
            StartCoroutine(LogCallDao.DoLogCallPostAPI(string.Format(Message.TapTitleRecommend, titleId), LogCallDao.LOG_TYPE.TAPLOG));
        }
		
		StartPrologue(titleId);
	}

	/// <summary>
	/// プロローグページ開始
	/// </summary>
	private void StartPrologue(int titleId) {
		IList<MTitleLayoutDto> titleLayoutList = MasterDao.MTitlePageDao.GetDtoListTitle(titleId);
		// Uses the first PROLOGUE entry. Its File value must parse as an int, or Convert.ToInt32
		// throws. If there is no such entry, nothing happens.
		foreach (MTitleLayoutDto dto in titleLayoutList) {
			if (dto.Type == MTitleLayoutDto.TYPE.PROLOGUE) {
				SessionData.Set<int>(SessionDataKey.STORY_GSTORY_ID, Convert.ToInt32(dto.File));
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
                break;
			}
		}
	}

	/// <summary>
	/// 選択ストーリーチュートリアル表示
	/// </summary>
	public void ShowTutorialInfo() {
		SessionData.Delete(SessionDataKey.TUTORIAL_TITLE_RECOMMEND);
		// Closes the current popup before opening the tutorial panel.
		CommonPopupManager.ClosePopup();
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Panel/Tutorial/SelectStoryTutorialPanel"), () => {
		});
	}

}
