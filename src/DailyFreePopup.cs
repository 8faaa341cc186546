using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using System;
using static ScriptEngine.PlaySetting;

public class DailyFreePopup : MonoBehaviour
{
    Transform storyTab;
    Transform storyGrid;
    Transform informationPanel = null;
    [SerializeField] Transform scrollPanel;
    [SerializeField] Transform popupPanel = null;
    [SerializeField] Transform popupBackGround = null;
    [SerializeField] MeetHimEffectController effectController;
    GameObject episodeButtonBase = null;

    private const int FLAG_ON = 1;
    private const int FLAG_OFF = 0;
    int dailyFree = 0;
    int tutorialCnt = 0;
    const int CHAPTER_TYPE_FREE = 1;
    const int CHAPTER_CLEAR_TYPE_NOT_CLEARED = 0;
    const int CHAPTER_CLEAR_TYPE_CLEAR = 1;

    private int titleId = 0;
    private int gstoryId = 0;
    private int charaId = 0;
    private MTitleDto mTitleDto;
    private MGstoryDto mGstoryDto;
    private MCharaDto mCharaDto;
    bool isRoll = false;
    int moveGstoryId = 0;
    bool isErase = false;
    UILabel countDownLabel;
    DateTime nextOpenDailyFreeTime;
    DateTime nowTime;
    TimeSpan diffTime;
    bool isCountDownFlag = false;

    void Awake()
    {
        informationPanel = scrollPanel.Find("InformationPanel");
        countDownLabel = informationPanel.Find("CountDownLabel").GetComponent<UILabel>();

        storyTab = scrollPanel.Find("StoryTab");
        storyGrid = storyTab.Find("StoryGrid");
        episodeButtonBase = storyTab.Find("EpisodeButtonBase").gameObject;

        EventDelegate.Set(popupPanel.gameObject.GetComponent<TweenAlpha>().onFinished, PopupPanelFinish);
    }

	void Start ()
    {

    }

    void Update()
    {
        if (isCountDownFlag) {
            CountDown();
        }
    }

    /// <summary>
    /// カウントダウン
    /// </summary>
    public void CountDown() {
        nowTime = nowTime.AddSeconds(Time.deltaTime);
        diffTime = nextOpenDailyFreeTime - nowTime;
        if (diffTime.TotalSeconds >= 0) {
            countDownLabel.text = string.Format(Message.CountDown, Mathf.Abs(diffTime.Hours), Mathf.Abs(diffTime.Minutes), Mathf.Abs(diffTime.Seconds));
        } else {
            isCountDownFlag = false;
        }
    }

    /// <summary>
    /// 出会いエフェクトを表示
    /// </summary>
    public void ShowEffect() {
        if(SessionData.Get<bool>(SessionDataKey.DAILY_FREE_EFFECT_START_FLAG)) {
            SessionData.Set(SessionDataKey.DAILY_FREE_EFFECT_START_FLAG, false);
            transform.Find("MeetHimEffect").gameObject.SetActive(true);
            popupPanel.transform.Find("PopupElements/ClosePanel").gameObject.SetActive(false);
            transform.Find("CloseZoneButton").gameObject.SetActive(false);

            if (SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene) == SceneName.HomeScene) {
                SessionData.Set<bool>(SessionDataKey.DAILY_FREE_ICON_FLAG, false);
                HomeSceneController homeController = FindObjectOfType<HomeSceneController>();
                homeController.SetIconButton();
            }

            FreeTabContainer freeListContainer = FindObjectOfType<FreeTabContainer>();
            if (freeListContainer != null) {
                StartCoroutine(SetHomeFreeLayout(freeListContainer));
            } else {
                StartCoroutine(HomeCommonDao.Using());
            }

            string charaImg = DailyFreeDao.DailyFreeInfo.CharaImg;
            string nameText = mCharaDto.Name;
            string storyText = mTitleDto.Name;
            StartCoroutine(
                CommonWebRequest.Texture(charaImg,
                (Texture2D texture) => {
                    effectController.SetData(texture, nameText, storyText);
                    effectController.OnFinishAnimation = () => {
                        Debug.Log("結果画面表示");
                        popupPanel.transform.Find("PopupElements/ClosePanel").gameObject.SetActive(true);
                        transform.Find("CloseZoneButton").gameObject.SetActive(true);
                        HomeDao.IsFirstFrag[dailyFree] = false;

                        //ローカルプッシュ（デイリー無料）再設定
                        int criPushNum = 5;
                        LocalPushHelper.CancelLocalPush(50 + dailyFree);
                        if (UserDao.pushFlag(criPushNum)) {
                            LocalPushHelper.ReserveLocalPush(Message.LocalPushDailyFree, (int)diffTime.TotalSeconds, 50 + dailyFree);
                        }

                        ShowTutorial();
                    };
                })
            );
        } else {
            ShowTutorial();
        }
    }

    private IEnumerator SetHomeFreeLayout(FreeTabContainer homeFreeTab) {
        yield return StartCoroutine(HomeCommonDao.Using());
        homeFreeTab.RemakeHomeFreeLayout();
    }

    /// <summary>
    /// 開封演出チュートリアルの表示
    /// </summary>
    public void ShowTutorial() {

        bool isTutorial = UserDao.GetDtoTutoriaDisplay(TutorialType.DailyFreePopupFirstTime);
        GameObject movieTutorial = transform.Find("TutorialPanel").gameObject;
        movieTutorial.transform.Find("Background").GetComponent<UIButton>().tweenTarget = null;
        if (isTutorial) {
            movieTutorial.SetActive(true);

            movieTutorial.transform.Find("Background").gameObject.SetActive(true);
            movieTutorial.transform.Find("TutorialMask1").gameObject.SetActive(true);
            movieTutorial.transform.Find("MessageLabel1").gameObject.SetActive(true);
            movieTutorial.transform.Find("MessageLabel2").gameObject.SetActive(false);
            movieTutorial.transform.Find("MessageLabel3").gameObject.SetActive(false);
            movieTutorial.transform.Find("MessageLabel4").gameObject.SetActive(false);

            movieTutorial.transform.Find("MessageLabel1/Label").GetComponent<UILabel>().text = Message.DailyFreeTutorialMessage1;
            movieTutorial.transform.Find("MessageLabel2/Label").GetComponent<UILabel>().text = Message.DailyFreeTutorialMessage2;
            movieTutorial.transform.Find("MessageLabel3/Label").GetComponent<UILabel>().text = Message.DailyFreeTutorialMessage3;
            movieTutorial.transform.Find("MessageLabel4/Label").GetComponent<UILabel>().text = Message.DailyFreeTutorialMessage4;

            transform.Find("CloseZoneButton").gameObject.SetActive(false);
            tutorialCnt++;
        } else {
            movieTutorial.SetActive(false);
            transform.Find("CloseZoneButton").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// ポップアップ表示
    /// </summary>
    /// <param name="dailyFreeId">表示したいデイリー無料ID</param>
    public void ShowDailyFreePopup(int dailyFreeId) {
        isRoll = false;
        StartCoroutine(ShowStoryPopupTask(dailyFreeId));
    }

    private IEnumerator ShowStoryPopupTask(int dailyFreeId) {
        transform.Find("PopupPanel").gameObject.SetActive(false);
        transform.Find("PopupBackGround").gameObject.SetActive(false);
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("m_daily_free_id", dailyFreeId);

        yield return StartCoroutine(DailyFreeDao.Using(sendDic));
        if (DailyFreeDao.CheckResult == 0) {
            CommonPopupManager.ShowSmallPopupMessage(Message.AllCharaClearMessage, () => {
                CommonPopupManager.ClosePopup();
            }, 20);
            yield break;
        }

        transform.Find("PopupPanel").gameObject.SetActive(true);
        transform.Find("PopupBackGround").gameObject.SetActive(true);
        dailyFree = dailyFreeId;
        SessionData.Set(SessionDataKey.DAILY_FREE_ID, dailyFree);

        SetInformationPanel();
        SetStoryTab();
        RedisplayAnimation(false);

        bool isTutorial = UserDao.GetDtoTutoriaDisplay(TutorialType.DailyFreePopupFirstTime);
        if (isTutorial) {
            GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), () => {
                ShowEffect();
            });
            WebViewPopup webView = popup.GetComponent<WebViewPopup>();
            webView.SetUrl("/webview/help_info.php?tf=70ZHFpbGleZmJlZV9oZXxw");
        } else {
            ShowEffect();
        }

        // イベントログAPI叩く
        StartCoroutine(
            EventLogDao.DoEventLogAPI(
                EventLogDao.PopupView,
                SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(),
                this.GetType().Name,
                string.Empty,
                string.Empty));
    }

    // 情報欄の設定
    private void SetInformationPanel() {
        titleId = DailyFreeDao.GStoryinfo.TitleId;
        gstoryId = DailyFreeDao.GStoryinfo.GstoryId;
        charaId = DailyFreeDao.DailyFreeInfo.CharaId;
        mTitleDto = MasterDao.MTitleDao.GetDto(titleId);
        mGstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
        mCharaDto = MasterDao.MCharaDao.GetDto(charaId);
        UILabel charaLabel = informationPanel.Find("CharaLabel").GetComponent<UILabel>();
        charaLabel.text = mCharaDto.Name;
        UILabel storyLabel = informationPanel.Find("StoryLabel").GetComponent<UILabel>();
        storyLabel.text = DailyFreeDao.GStoryinfo.GstoryName;
        UILabel captionLabel = informationPanel.Find("CaptionLabel").GetComponent<UILabel>();
        captionLabel.text = DailyFreeDao.GStoryinfo.Caption;
        UILabel charaCaptionLabel = informationPanel.Find("CharaCaptionLabel").GetComponent<UILabel>();
        charaCaptionLabel.text = DailyFreeDao.DailyFreeInfo.CharaDetail;
        UILabel charaCommentLabel = informationPanel.Find("CharaComment/Label").GetComponent<UILabel>();
        charaCommentLabel.text = DailyFreeDao.DailyFreeInfo.CharaComment;

        string nextTime = DailyFreeDao.DailyFreeInfo.NextReleaseTime;
        string nowTimeStr = DailyFreeDao.DailyFreeInfo.NowTime;
        nextOpenDailyFreeTime = DateTime.Parse(nextTime);
        nowTime = DateTime.Parse(nowTimeStr);
        isCountDownFlag = true;


        StartCoroutine(
            CommonWebRequest.Texture(DailyFreeDao.DailyFreeInfo.CharaImg,
            (Texture2D texture) => {
                informationPanel.Find("CharaTexture").GetComponent<UITexture>().mainTexture = texture;
            })
        );
        StartCoroutine(
            CommonWebRequest.Texture(mTitleDto.ImgUrl,
            (Texture2D texture) => {
                informationPanel.Find("LogoTexture").GetComponent<UITexture>().mainTexture = texture;
            })
        );
        StartCoroutine(
            CommonWebRequest.Texture(mGstoryDto.ImgUrl,
            (Texture2D texture) => {
                informationPanel.Find("ThumbnailTexture").GetComponent<UITexture>().mainTexture = texture;
            })
        );

        Transform nextGacha = informationPanel.Find("Button0");
        EventDelegate nextEventDelegateObj = new EventDelegate(this, "OnTapNextCharaGacha");
        UIEventTrigger nextUIEventTrigger = nextGacha.GetComponent<UIEventTrigger>();
        nextUIEventTrigger.onClick.Add(nextEventDelegateObj);

        Transform titleGuide = informationPanel.Find("Button1");
        /* ボタン有効化 */
        titleGuide.GetComponent<UIEventTrigger>().onClick.Clear();
        titleGuide.GetComponent<UIEventTrigger>().enabled = true;

        UILabel titleLabel = titleGuide.Find("Label").GetComponent<UILabel>();
        titleLabel.text = Message.TitleGuide;
        EventDelegate titleGuideDelegateObj = new EventDelegate(this, "OnTapTitleGuide");
        UIEventTrigger titleGuideUIEventTrigger = titleGuide.GetComponent<UIEventTrigger>();
        titleGuideUIEventTrigger.onClick.Add(titleGuideDelegateObj);

        Transform charaGuide = informationPanel.Find("Button2");
        /* ボタン有効化 */
        charaGuide.GetComponent<UIEventTrigger>().onClick.Clear();
        charaGuide.GetComponent<UIEventTrigger>().enabled = true;

        UILabel charaLabel2 = charaGuide.Find("Label").GetComponent<UILabel>();
        charaLabel2.text = Message.CharaGuide;
        EventDelegate charaIntroductionDelegateObj = new EventDelegate(this, "OnTapCharaGuide");
        UIEventTrigger charaIntroductionUIEventTrigger = charaGuide.GetComponent<UIEventTrigger>();
        charaIntroductionUIEventTrigger.onClick.Add(charaIntroductionDelegateObj);

        Transform storyDetail = informationPanel.Find("Button3");
        /* ボタン有効化 */
        storyDetail.GetComponent<UIEventTrigger>().onClick.Clear();
        storyDetail.GetComponent<UIEventTrigger>().enabled = true;

        UILabel storyLabel2 = storyDetail.Find("Label").GetComponent<UILabel>();
        storyLabel2.text = Message.ReadStory;
        EventDelegate storyDetailDelegateObj = new EventDelegate(this, "OnTapStoryDetail");
        UIEventTrigger storyDetailIUIEventTrigger = storyDetail.GetComponent<UIEventTrigger>();
        storyDetailIUIEventTrigger.onClick.Add(storyDetailDelegateObj);

        titleGuide.gameObject.SetActive(true);
        charaGuide.gameObject.SetActive(true);
        storyDetail.gameObject.SetActive(true);
    }

    public void OnTapNextCharaGacha() {
        CommonPopupManager.ClosePopup();
        GameObject comfirmPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/DaiiyFreeExchangeComfirmPopup"), null);
        DailyFreeExchangeComfirmPopup popupScript = comfirmPopup.GetComponent<DailyFreeExchangeComfirmPopup>();
        popupScript.ShowPopupDailyFreeExchange(dailyFree, diffTime);
    }

    /// <summary>
    /// タイトルガイドタップ
    /// </summary>
    private void OnTapTitleGuide() {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
        WebViewPopup webView = popup.GetComponent<WebViewPopup>();
        webView.SetUrl(string.Format("/webview/common_title.php?tf=52cGl1bGVfZ3VoZGU&tid={0}", titleId.ToString()));
    }

    /// <summary>
    /// キャラ図鑑タップ
    /// </summary>
    private void OnTapCharaGuide() {
        if(mCharaDto.IntroductionImgUrl1.Length > 0) {
            GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CharaIntroductionPopup"), null);
            CharaIntroductionPopup charaScript = popup.GetComponent<CharaIntroductionPopup>();
            charaScript.SetUrl(mCharaDto.IntroductionImgUrl1, mCharaDto.IntroductionImgUrl2);

        }
    }

    /// <summary>
    /// あらすじ確認タップ
    /// </summary>
    private void OnTapStoryDetail() {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
        StoryDetailPopup storyScript = popup.GetComponent<StoryDetailPopup>();
        storyScript.ShowStoryDetailPopup(DailyFreeDao.DailyFreeInfo.MainPartGstoryId);
    }

    // ストーリーリスト設定
    private void SetStoryTab() {
        NGUITools.DestroyChildren(storyGrid);
        SetLocalPosition(storyTab, 0, -587); // Fix storyタブ位置

        int episodeListLength = DailyFreeDao.ChapterInfoList.Count;
        foreach (DailyFreeChapterInfoDto chapterInfo in DailyFreeDao.ChapterInfoList) {
            CreateEpisodeButton(chapterInfo);
        }

        episodeButtonBase.SetActive(false);

        UIGrid grid = storyGrid.GetComponent<UIGrid>();
        grid.Reposition();  //再配置
        int childCount = grid.GetChildList().Count;
        double line = System.Math.Ceiling((double)childCount / (double)grid.maxPerLine);

        UISprite storyTabBackground = storyTab.Find("TabBackground").GetComponent<UISprite>();
        storyTabBackground.height = 71;
        int topOffset = 10;
        SetLocalPosition(storyGrid, -150, -33);
        float height = (float)(grid.cellHeight * line);
        int setHight = (int)height;
        storyTabBackground.height = topOffset + setHight;

        if (episodeListLength == 0) {
            storyTab.gameObject.SetActive(false);
        }
    }

    // エピソードボタン生成
    private void CreateEpisodeButton(DailyFreeChapterInfoDto chapterInfo) {
        string secondName = string.Empty;
         
        // 表示区分が「非表示」の場合は生成しない
        if (((int)chapterInfo.DisplayFlag) == FLAG_OFF) return;

        GameObject obj = Instantiate(episodeButtonBase, storyTab) as GameObject;
        Transform button = obj.transform;
        button.parent = storyGrid;
        UISprite lockSprite = button.GetComponent<UISprite>();
        UISprite bgSprite = button.Find("Background").GetComponent<UISprite>();
        UILabel label = button.Find("Label").GetComponent<UILabel>();
        UISprite clearSprite = button.Find("IconTexture").GetComponent<UISprite>();
        UISprite continueSprite = button.Find("ContinueTexture").GetComponent<UISprite>();
        UISprite continueBackgroundSprite = button.Find("ContinueTexture/Backgrounf").GetComponent<UISprite>();

        int sortNo = int.Parse(chapterInfo.SortNo);
        obj.name = sortNo.ToString("00"); // Hierarchyで見やすくするための処置
        button.localScale = new Vector3(1f, 1f, 1f);
        obj.SetActive(true);
        lockSprite.color = GetColor(SPRITE_COLOR_NAVY);
        bgSprite.color = Color.white;
        label.color = GetColor(SPRITE_COLOR_NAVY);

        if (chapterInfo.ChapterClearType == CHAPTER_CLEAR_TYPE_NOT_CLEARED) {
            button.Find("IconTexture").gameObject.SetActive(false);
        } else {
            button.Find("IconTexture").gameObject.SetActive(true);
            clearSprite.color = GetColor(SPRITE_COLOR_NAVY);
        }
        if (chapterInfo.IsContinueFlag) {
            button.Find("ContinueTexture").gameObject.SetActive(true);
            continueSprite.color = GetColor(SPRITE_COLOR_PINK);
            continueBackgroundSprite.color = Color.white;
        } else {
            button.Find("ContinueTexture").gameObject.SetActive(false);
        }

        EventDelegate delegateObj = new EventDelegate(this, "StartStory");
        delegateObj.parameters[0].value = chapterInfo.ScenarioId;
        UIEventTrigger eventTrigger = obj.GetComponent<UIEventTrigger>();
        eventTrigger.onClick.Add(delegateObj);

        if (secondName == string.Empty) {
            label.text = chapterInfo.ChapterName;
        } else {
            label.text = chapterInfo.ChapterName + "\n(" + secondName + ")";
        }
    }

    private const string SPRITE_COLOR_NAVY = "#0E143AFF";
    private const string SPRITE_COLOR_PINK = "#CE5296FF";


    public void PopupPanelFinish() {
        if(isErase) {
            isErase = false;
            Redisplay(moveGstoryId);
        }
    }


    /// <summary>
    /// ストーリー再表示アニメーション設定
    /// </summary>
    private void RedisplayAnimation(bool erase, int gstoryId = 0) {
        isErase = erase;
        moveGstoryId = gstoryId;
        popupPanel.gameObject.GetComponent<TweenAlpha>().enabled = true;
        popupPanel.gameObject.GetComponent<TweenAlpha>().from = isErase ? 1f : 0f;
        popupPanel.gameObject.GetComponent<TweenAlpha>().to = isErase ? 0f : 1f;
        popupPanel.gameObject.GetComponent<TweenAlpha>().duration = 0.35f;
        popupPanel.gameObject.GetComponent<TweenAlpha>().delay = 0.05f;
        popupPanel.gameObject.GetComponent<TweenAlpha>().ResetToBeginning();

        popupBackGround.gameObject.GetComponent<TweenAlpha>().enabled = true;
        popupBackGround.gameObject.GetComponent<TweenAlpha>().from = isErase ? 1f : 0f;
        popupBackGround.gameObject.GetComponent<TweenAlpha>().to = isErase ? 0f : 1f;
        popupBackGround.gameObject.GetComponent<TweenAlpha>().duration = 0.35f;
        popupBackGround.gameObject.GetComponent<TweenAlpha>().delay = 0.05f;
        popupBackGround.gameObject.GetComponent<TweenAlpha>().ResetToBeginning();
    }

    // ストーリー開始
    void StartStory(int scenarioId) {
        CommonPopupManager.ClosePopup();
        SessionData.Set(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
        SessionData.Set(SessionDataKey.DAILY_FREE_POPUP_FLAG, 1);
        SessionData.Set(SessionDataKey.DAILY_FREE_ID, dailyFree);
        SessionData.Set<E_PlayMode>(SessionDataKey.PLAY_MODE, DailyFreeDao.GStoryinfo.PlayMode);
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }
    public void OnCloseButton() {
        CommonPopupManager.ClosePopup();
        SessionData.Set(SessionDataKey.DAILY_FREE_ID, 0);  // SessionDataのデイリー無料IDをリセット

        ChallengePopup challengePopup = FindObjectOfType<ChallengePopup>();
        if (challengePopup != null) {
            challengePopup.OnCloseButton();
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ChallengePopup"), null);
        }
    }

    /// <summary>
    /// チュートリアル
    /// </summary>
    public void OntapTutorialBackground() {
        GameObject movieTutorial = transform.Find("TutorialPanel").gameObject;
        UIGrid grid = storyGrid.GetComponent<UIGrid>();

        switch (tutorialCnt) {
            case 1:
                movieTutorial.transform.Find("TutorialMask1").gameObject.SetActive(false);
                movieTutorial.transform.Find("TutorialMask2").gameObject.SetActive(true);
                movieTutorial.transform.Find("MessageLabel1").gameObject.SetActive(false);
                movieTutorial.transform.Find("MessageLabel2").gameObject.SetActive(true);
                TutorialTween tween1 = movieTutorial.transform.Find("MessageLabel2").GetComponent<TutorialTween>();
                tween1.Reposition();
                tween1.enabled = true;
                break;
            case 2:
                movieTutorial.transform.Find("TutorialMask2").gameObject.SetActive(false);
                movieTutorial.transform.Find("TutorialMask3").gameObject.SetActive(true);
                movieTutorial.transform.Find("MessageLabel2").gameObject.SetActive(false);
                movieTutorial.transform.Find("MessageLabel3").gameObject.SetActive(true);
                TutorialTween tween2 = movieTutorial.transform.Find("MessageLabel3").GetComponent<TutorialTween>();
                tween2.Reposition();
                tween2.enabled = true;
                break;
            case 3:
                movieTutorial.transform.Find("TutorialMask3").gameObject.SetActive(false);
                movieTutorial.transform.Find("TutorialMask4").gameObject.SetActive(true);
                movieTutorial.transform.Find("MessageLabel3").gameObject.SetActive(false);
                movieTutorial.transform.Find("MessageLabel4").gameObject.SetActive(true);
                TutorialTween tween4 = movieTutorial.transform.Find("MessageLabel4").GetComponent<TutorialTween>();
                tween4.Reposition();
                tween4.enabled = true;
                break;
            default:
                movieTutorial.SetActive(false);
                transform.Find("CloseZoneButton").gameObject.SetActive(true);
                StartCoroutine(TutorialUpdateDao.Using(TutorialType.DailyFreePopupFirstTime, true));
                break;
        }
        tutorialCnt++;
    }

    /// <summary>
    /// 再表示
    /// </summary>
    public void Redisplay(int gstoryId) {
        isRoll = false;
        StartCoroutine(ShowStoryPopupTask(gstoryId));
    }

    /// <summary>
    /// カラーコードからColor取得
    /// </summary>
    private Color GetColor(string colorCode) {
        Color newCol;
        ColorUtility.TryParseHtmlString(colorCode, out newCol);
        return newCol;
    }

    /// <summary>
    /// ローカルポジション指定
    /// </summary>
    private void SetLocalPosition(Transform t, float x, float y) {
        Vector3 pos = t.localPosition;
        pos.x = x;
        pos.y = y;
        t.localPosition = pos;
    }

    /// <summary>
    /// ポジション指定
    /// </summary>
    private void SetPosition(Transform t, float x, float y) {
        Vector3 pos = t.position;
        pos.x = x;
        pos.y = y;
        t.position = pos;
    }

    /// <summary>
    /// 填充値変更
    /// </summary>
    private void SetFillAmount(UISprite sprite, float score, int review) {
        float fill = 0;
        if (score >= review) {
            fill = 1f;
        } else if (score >= review - 1f && score <= review) {
            fill = score % 1f;
        } else if (score <= review) {
            fill = 0;
        }
        sprite.fillAmount = fill;
    }

    private void rollControl() {
        if (!isRoll) {//回転用フラグ true:変更禁止  false:値変更可能
            return;
        }
    }
}
