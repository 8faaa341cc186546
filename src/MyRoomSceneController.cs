/*
 * Drives the my-room screen. Awake caches the panel objects, sets localized button labels and
 * binds the tap handlers. Start then runs StartTask, which calls the my-room top API and uses
 * MyRoomDao.MyRoomStatus to choose between the entrance panel (non-zero) and the room scroll panel
 * (zero, possibly after a welcome story). It then fills character info, banners, popups, footer
 * badges and notices from MyRoomDao. Tapping the character shows a random comment and either calls
 * the appeal API, which moves the score meter and may start a break countdown, or plays a voice
 * clip; Update animates the meter and advances that countdown each frame.
 */
#pragma warning disable 168
#pragma warning disable 219
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class MyRoomSceneController : MonoBehaviour
{
    /// <summary>
    /// Holds the MyRoomHeartGetEffectController whose heart effect, once finished, starts the
    /// appeal request in OnTapChara.
    /// </summary>
    [SerializeField] private GameObject _effectController;
    
    private const int FLAG_ON = 1; 
    private const int FLAG_OFF = 0;
    /// <summary>
    /// Face type of the resting expression, looked up in MyRoomDao.CharaImageList by
    /// getImgFaceType; with no matching entry no character image is loaded.
    /// </summary>
    private const int DEFALT_FACE_TYPE = 1;
    
    private Transform scrollPanel;
    private Transform entrancePanel;
    private Transform infoObject;
    private Transform limitTimeObject;
    private GameObject charaIconObject;
    private GameObject randomCommentObject;
    private GameObject voiceIcon;
    
    private int titleId;
    private int charaId;
    private MTitleDto mTitleDto;
    private MCharaDto mCharaDto;
    
    /// <summary>
    /// True while a tapped comment is on screen on the appeal path, blocking further taps until
    /// CommentFinish clears it when the fade ends.
    /// </summary>
    private bool isErase;
    
    private UILabel limitTimeLabel;
    private UILabel kareTouchLabel;
    /// <summary>
    /// breakTime is the remaining break parsed from MyRoomDao.LimitTime as a time of today, and
    /// breakEndTime starts at today's midnight and grows by frame time, so their difference is the
    /// time left; "01:30:00" starts at 90 minutes.
    /// </summary>
    private DateTime breakTime;
    private DateTime breakEndTime;
    private TimeSpan diffTime;
    /// <summary>
    /// Sentinel value of MyRoomDao.LimitTime meaning no break is running, in which case the touch
    /// counter is shown instead of the countdown.
    /// </summary>
    private string defaltTime = "00:00:00";
    /// <summary>
    /// Set when LimitTime differs from defaltTime; while true Update calls CountDown and the Time
    /// label replaces the Touch label.
    /// </summary>
    private bool isCountDownFlag;
    /// <summary>
    /// TweenScale targets for the limit-time labels: the small one while the touch counter is still
    /// below its maximum, the large one when it reaches the maximum or when a countdown starts.
    /// </summary>
    private readonly Vector3 LABEL_TWEEN_SCALE_SMALL = new Vector3(1.1f, 1.1f, 1);
    private readonly Vector3 LABEL_TWEEN_SCALE_LARGE = new Vector3(1.5f, 1.5f, 1);
    
    private UILabel meterLabel;
    private UIProgressBar meterProgressBar;
    /// <summary>
    /// Target fill of the score bar; while isCommentScoreUpFlag is set Update raises the bar by
    /// 0.01 per frame toward it, so 0.40 to 0.55 takes about 15 frames.
    /// </summary>
    private float meterRating;
    
    private bool isCommentScoreUpFlag;
    
    private GameObject announceContainer;
    
    private const string GACHA_BUTTON_OBJECT_NAME = "FirstFreeGachaButtonEn";
    
    /// <summary>
    /// Placeholders that OnTapChara replaces in comment text with UserDao.FirstName and
    /// UserDao.LastName.
    /// </summary>
    private string userFirstName = "[USER_FIRST_NAME]";
    private string userLastName = "[USER_LAST_NAME]";
    
    private bool isMyRoomTutorial;
    
    /// <summary>
    /// Minimum delay in seconds before the comment starts fading; CommentDisplayTime raises any
    /// shorter value to this.
    /// </summary>
    private float commentTime = 3.3f;
    /// <summary>
    /// Becomes true once the first character texture has arrived; until then a tap only plays the
    /// scale tween.
    /// </summary>
    private bool isFirstCharaSet = false;
    /// <summary>
    /// lastRandomComment is the index shown last time; isFirstRandomCommentFlag stays true until
    /// the first comment so the repeat check is skipped once.
    /// </summary>
    private int lastRandomComment = 0;
    private bool isFirstRandomCommentFlag = false;
    
    /// <summary>
    /// Shared BGM options; isLoop is set to true before each play.
    /// </summary>
    private VCSoundUtility.BGMOption option = new VCSoundUtility.BGMOption();
    /// <summary>
    /// Static source taken from the comment object in PlaySetVoice and used by PlayStart and
    /// Checking.
    /// </summary>
    public static AudioSource audioSource;  
    /// <summary>
    /// Static flag that is true from the start of a voice load until Checking has waited 0.3
    /// seconds into playback or until loading fails; while true OnTapChara ignores taps.
    /// </summary>
    private static bool isLoad = false;
    
    /// <summary>
    /// Reward icon and its state, set together in SwitchLimitTimeLabel.
    /// </summary>
    private GameObject rewardIcon;
    private bool rewardFlag = false;

    /// <summary>
    /// Set by the DownloadBgm callback when a download reports failure; DownloadBgm plays the track
    /// only while it is false.
    /// </summary>
    private bool isDlError = false;
    private static Action bkd;
    
    /// <summary>
    /// Runs before Start: caches every transform and component later methods use and binds
    /// OnTapChara, OnTapCoffee and CommentFinish; the Find paths must match the scene hierarchy,
    /// since a missing child throws here.
    /// </summary>
    private void Awake()
    {
        // First of two AwakeScene calls; StartTask repeats it with the room name and the MYROOM
        // footer once the API data has arrived.
        CommonSceneManager.AwakeScene(string.Empty, SelectedFooterButtonType.NONE, true);
        
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ScreenView, "MyRoomScene"));

        scrollPanel = GameObject.Find("UIRoot/MainCamera/ScrollPanel").transform;
        entrancePanel = GameObject.Find("UIRoot/MainCamera/EntrancePanel").transform;

        infoObject = scrollPanel.Find("Info");
        entrancePanel.Find("SelectCharaButton/Label").GetComponent<UILabel>().text = Message.MyRoomTopSelectCharaButton;
        entrancePanel.Find("SelectCharaRightButton/Label").GetComponent<UILabel>().text = Message.MyRoomTopSelectCharaButton;
        entrancePanel.Find("ViewItemButton/Label").GetComponent<UILabel>().text = Message.MyRoomTopViewItemButton;
        entrancePanel.Find("SubscriptionButton/Label").GetComponent<UILabel>().text = Message.MyRoomTopSubscriptionButton;
        scrollPanel.transform.Find("Info/Level/Label").gameObject.GetComponent<UILabel>().text = Message.MyRoomTopLevelLabel;
        limitTimeObject = infoObject.Find("LimitTime");
        charaIconObject = scrollPanel.Find("CharaTexture").gameObject;
        randomCommentObject = scrollPanel.Find("RandomComment").gameObject;
        announceContainer = scrollPanel.Find("Announce").gameObject;
        voiceIcon = randomCommentObject.transform.Find("VoiceIcon").gameObject;
        limitTimeLabel = limitTimeObject.Find("Time/TimeLabel").GetComponent<UILabel>();
        kareTouchLabel = limitTimeObject.Find("Touch/Label").GetComponent<UILabel>();
        meterLabel = infoObject.Find("Score/Label").GetComponent<UILabel>();
        meterProgressBar = infoObject.Find("Score/Meter").GetComponent<UIProgressBar>();
        
        rewardIcon = infoObject.Find("RewardIcon").gameObject;

        // NGUI EventDelegate finds the handler by method name, so renaming OnTapChara or
        // OnTapCoffee breaks these bindings without a compile error.
        EventDelegate onFinished = new EventDelegate(this, "OnTapChara");
        UIEventTrigger charaIconObjectTrigger = charaIconObject.GetComponent<UIEventTrigger>();
        charaIconObjectTrigger.onClick.Add (onFinished);
        
        EventDelegate onFinished2 = new EventDelegate(this, "OnTapCoffee");
        UIEventTrigger limitTimeObjectTrigger = limitTimeObject.GetComponent<UIEventTrigger>();
        limitTimeObjectTrigger.onClick.Add (onFinished2);

        // CommentFinish runs when the comment's alpha tween ends, hiding the comment and restoring
        // the default face.
        EventDelegate.Set(randomCommentObject.GetComponent<TweenAlpha>().onFinished, CommentFinish);
    }

    private void OnDestroy()
    {
        // isLoad is static and would otherwise outlive the scene, blocking taps in the next
        // instance if a voice load was still pending.
        isLoad = false;
    }

    private void Start()
    {
        // isFirstRandomCommentFlag is set right after starting the coroutine so the first tap
        // skips the repeat-comment check.
        StartCoroutine(StartTask());
        isFirstRandomCommentFlag = true;
    }

    private IEnumerator StartTask()
    {
        // The top API fills MyRoomDao; every step below reads it, so this yield must finish first.
        yield return StartCoroutine(CommonWebRequest.Api("/api/myroom_top_api.php", null, null, true));

        // A non-zero status shows only the entrance panel with its status-specific text and
        // buttons; zero shows the room and may leave for the welcome story.
        if (MyRoomDao.MyRoomStatus != 0)
        {
            scrollPanel.gameObject.SetActive(false);
            SetEntrance(MyRoomDao.MyRoomStatus);
        }
        else
        {
            entrancePanel.gameObject.SetActive(false);
            // OnStartWelcomeStory may start loading StoryScene, and the steps below still run
            // during its 0.3 second wait.
            yield return StartCoroutine(OnStartWelcomeStory());
        }
        
        MTitleDto titleDto = MasterDao.MTitleDao.GetDto(MyRoomDao.TitleId);
        if (titleDto != null && MyRoomDao.CharaId != 0)
        {
            // Checks the cached my-room files for this title's domain and character against the
            // master keep-days value, only when the title and a character are known.
            FileUtility.CheckMyroomDirectory(MasterDao.MCacheStoryResourceKeepDays, titleDto.DomainName, MyRoomDao.CharaId);
        }
        // ShowTutorial must run first because it sets isMyRoomTutorial, which SetInfo,
        // SetStatusMessagePopup and SetCompelMessage read to hold back BGM and popups during the
        // tutorial.
        ShowTutorial();
        SetInfo();
        SetBanner();
        SetStatusMessagePopup();

        // With NoticeFlag 1 from the API the level-up popup is shown at once, and
        // SetIconAfterLevel runs when it closes.
        if (MyRoomDao.NoticeFlag == 1)
        {
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomLevelUpPopup"),
                () =>
                {
                    SetIconAfterLevel();
                });
        }

        SetFooterBadge();
        SetCompelMessage();
        HideTrialBadge();
        SetNoticeInfo();
        
        // Second AwakeScene call, now with the room name from the API and the MYROOM footer
        // selected, before the common scene start runs.
        CommonSceneManager.AwakeScene(MyRoomDao.RoomName, SelectedFooterButtonType.MYROOM, false);
        StartCoroutine(CommonSceneManager.StartScene());
    }

    /// <summary>
    /// Shows the first-time tutorial only in the room view (status 0); its close callback handles
    /// the deferred BGM setting, BGM playback and the next popup. Outside the tutorial only the
    /// status-4 popup for non-subscribers is considered here.
    /// </summary>
    private void ShowTutorial()
    {
        isMyRoomTutorial = UserDao.GetDtoTutoriaDisplay(TutorialType.MyRoomFirstTime);

        if (isMyRoomTutorial && MyRoomDao.MyRoomStatus == 0)
        {
            GameObject tutorialObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Panel/Tutorial/TutorialIntroPanel"),() =>
            {
                StartCoroutine(TutorialUpdateDao.Using(TutorialType.MyRoomFirstTime));
                bool isCheckBgmFlag = false;

                // A session flag left by the tutorial is read once and deleted; when set, a
                // setting request with setting_id 0 for the BGM closet type is sent and the saved
                // BGM is not played.
                if(SessionData.Get<bool>(SessionDataKey.MYROOM_TUTORIAL_BGM_CHECK_FLAG, false))
                {
                    isCheckBgmFlag = SessionData.Get<bool>(SessionDataKey.MYROOM_TUTORIAL_BGM_CHECK_FLAG, false);
                    SessionData.Delete(SessionDataKey.MYROOM_TUTORIAL_BGM_CHECK_FLAG);

                    Dictionary<string, object> sendDic = new Dictionary<string, object>();
                    sendDic.Add("chara_id", MyRoomDao.CharaId);
                    sendDic.Add("setting_type", MyRoomClosetPopup.CLOSET_ITEM_TYPE_BGM);
                    sendDic.Add("setting_id",0);
                    StartCoroutine(MyRoomSettingDao.Using("/api/myroom_setting_api.php",sendDic));
                }
            
                if (!string.IsNullOrEmpty(MyRoomDao.Bgm) && !isCheckBgmFlag && MyRoomDao.MyRoomStatus == 0)
                {
                    PlaySetBgm(MyRoomDao.Bgm);
                } 

                // This condition and the next one are exact opposites, so exactly one runs:
                // non-subscribers at entrance status 4 get the status popup, whose close callback
                // opens the level-up popups, and everyone else gets the level-up popup directly.
                if(UserDao.SubscriptionContinuedMonths <= 0 && MyRoomDao.EntrancePopupStatus == 4){
                    OnStatusMessagePopup();   
                }

                if(UserDao.SubscriptionContinuedMonths > 0 || (UserDao.SubscriptionContinuedMonths <= 0 && MyRoomDao.EntrancePopupStatus != 4)){
                    OpenFirstLevelUpPopup();
                }
            });

            tutorialObject.GetComponent<TutorialIntroPanel>().ShowPopup((int)TutorialIntroPanel.TutorialIntroType.MYROOM);
        }
        else
        {
            // The status-4 popup is skipped when the value stored under this trial id already
            // equals the current status, so it shows once per trial status.
            if(UserDao.SubscriptionContinuedMonths <= 0 && MyRoomDao.EntrancePopupStatus == 4){
                bool checkData = true;
                if(VCPermanentData.HasKeyAndNullOrEmptyCheck($"MYROOM_ENTRANCE_POPUP_FLAG_{MyRoomDao.MyRoomTrialId}"))
                {
                    if(VCPermanentData.GetData($"MYROOM_ENTRANCE_POPUP_FLAG_{MyRoomDao.MyRoomTrialId}") == MyRoomDao.EntrancePopupStatus.ToString())
                    {
                        checkData = false;
                    }
                }

                if(checkData)
                {
                   OnStatusMessagePopup();
                }
            }
        }
    }
    
    /// <summary>
    /// Loads the title and character masters and stops silently if either is missing, leaving the
    /// labels, images and BGM untouched. Otherwise fills the name, level and meter, starts the
    /// countdown if a break is running, loads the images and starts or stops BGM.
    /// </summary>
    private void SetInfo()
    {
        titleId = MyRoomDao.TitleId;
        charaId = MyRoomDao.CharaId;
        mTitleDto = MasterDao.MTitleDao.GetDto(titleId);
        mCharaDto = MasterDao.MCharaDao.GetDto(charaId);

        if(mTitleDto == null)
        {
            return;
        }

        if(mCharaDto == null)
        {
            return;
        }
        
        infoObject.Find("Name/Label").GetComponent<UILabel>().text = mCharaDto.Name;
        infoObject.Find("Level/LevelLabel").GetComponent<UILabel>().text = MyRoomDao.Level.ToString();

        if(MyRoomDao.Level != MyRoomDao.LevelMax)
        {
            // Below max level the meter shows "now/max", for example 30 and 120 give "30/120" and
            // a bar at 0.25; at max level a fixed label is shown while the bar still uses the same
            // ratio.
            meterLabel.text = MyRoomDao.ScoreNow + "/" + MyRoomDao.ScoreMax;
        }
        else
        {
            meterLabel.text = Message.MyRoomMaxLevelLabel;
        }
        
        meterRating = (float)MyRoomDao.ScoreNow / MyRoomDao.ScoreMax;
        meterProgressBar.value = meterRating;

        // Only turns the countdown on; it is turned off by CountDown when the time runs out.
        if(MyRoomDao.LimitTime != defaltTime)
        {
            isCountDownFlag = true;
        }

        SwitchLimitTimeLabel();

        StartCoroutine(CommonWebRequest.Texture(mTitleDto.ImgUrl,
            (Texture2D texture) => 
            {
                infoObject.Find("Name/Texture").GetComponent<UITexture>().mainTexture = texture;
            }));
        
        // Loading the default face also sets isFirstCharaSet, which enables character taps.
        ChangeCharaImg(DEFALT_FACE_TYPE);
        
        string url = MyRoomDao.BgFileName;
        StartCoroutine(CommonWebRequest.Texture(url,
            (Texture2D texture) => 
            {
                UITexture background = scrollPanel.Find("Background").GetComponent<UITexture>();
                background.mainTexture = texture;
                // The background starts transparent and its TweenAlpha fades it in only after the
                // texture has arrived.
                background.alpha = 0.0f;

                scrollPanel.Find("Background").GetComponent<TweenAlpha>().enabled = true;
            }));
        
        // Binds the score history button to a web view whose URL carries the current charaId.
        CreateScoreHistoryButton(infoObject.Find("Score/History").gameObject);

        // During the tutorial BGM is not started here because the tutorial close callback starts
        // it; with no BGM set the current track is faded out over 0.2 seconds.
        if (!string.IsNullOrEmpty(MyRoomDao.Bgm) && !isMyRoomTutorial) {
            PlaySetBgm(MyRoomDao.Bgm);
        } else {
            VCSoundUtility.Stop(VCSoundUtility.SoundType.BGM, 0.2f);
        }
    }

    /// <summary>
    /// Shows either the countdown (Time) or the touch counter (Touch). Called from SetInfo without
    /// effects, and from SetAppealTask and CountDown with isEffectFlag true to replay the scale
    /// tween.
    /// </summary>
    public void SwitchLimitTimeLabel(bool isEffectFlag = false)
    {
        if(isCountDownFlag)
        {
            limitTimeLabel.text = MyRoomDao.LimitTime;
            // Both parse to times of today, so their difference equals LimitTime: "00:10:00" gives
            // breakTime 00:10 and breakEndTime 00:00, a 600 second countdown.
            breakTime = DateTime.Parse(MyRoomDao.LimitTime); 
            breakEndTime = DateTime.Parse(defaltTime);
            limitTimeObject.Find("Time").gameObject.SetActive(true);
            limitTimeObject.Find("Touch").gameObject.SetActive(false);
            
            if(isEffectFlag)
            {
                // ResetToBeginning restarts the tween so it plays again on every call, not only
                // the first.
                limitTimeObject.Find("Time").GetComponent<TweenScale>().to = LABEL_TWEEN_SCALE_LARGE;
                limitTimeObject.Find("Time").GetComponent<TweenScale>().enabled = true;
                limitTimeObject.Find("Time").GetComponent<TweenScale>().ResetToBeginning();
            }
        }
        else
        {
            if(MyRoomDao.Level != MyRoomDao.LevelMax)
            {
                // The counter text shows UntilBreak; at max level a dash replaces the number.
                kareTouchLabel.text = string.Format(Message.MyRoomKareTouchLabel, MyRoomDao.UntilBreak);
            }
            else
            {
                kareTouchLabel.text = string.Format(Message.MyRoomKareTouchLabel, "-");
            }
            
            limitTimeObject.Find("Time").gameObject.SetActive(false);
            limitTimeObject.Find("Touch").gameObject.SetActive(true);
            
            if(isEffectFlag)
            {
                // Small pulse while UntilBreak is below UntilBreakMax, large pulse once it reaches
                // the maximum.
                if(MyRoomDao.UntilBreak < MyRoomDao.UntilBreakMax)
                {
                    limitTimeObject.Find("Touch").GetComponent<TweenScale>().to = LABEL_TWEEN_SCALE_SMALL;
                }
                else
                {
                    limitTimeObject.Find("Touch").GetComponent<TweenScale>().to = LABEL_TWEEN_SCALE_LARGE; 
                }

                limitTimeObject.Find("Touch").GetComponent<TweenScale>().enabled = true;
                limitTimeObject.Find("Touch").GetComponent<TweenScale>().ResetToBeginning();
            }
            // With no break running, any pending end-of-break push for this character is
            // cancelled; its id is 1000 plus charaId, so character 7 uses 1007.
            LocalPushHelper.CancelLocalPush(1000 + charaId);
        }
        
        // The reward icon needs both reward functions enabled, a positive remaining count and a
        // break in the last API data; the check reads LimitTime, not isCountDownFlag.
        if (MasterDao.FunctionDao.isEnableReward() && MasterDao.FunctionDao.isEnableRewardCandy() && MyRoomDao.RewardRemainingCount > 0 && MyRoomDao.LimitTime != defaltTime)
        {
            rewardIcon.SetActive(true);
            rewardFlag = true;
        }
        else
        {
            rewardIcon.SetActive(false);
            rewardFlag = false;
        }
    }

    /// <summary>
    /// Only in the room view (entrance panel hidden), adds the announce prefab under the Announce
    /// container and passes it the banner list from MyRoomDao.
    /// </summary>
    private void SetBanner()
    {
        if(!entrancePanel.gameObject.activeSelf)
        {
            IList<BannerListDto> bannerList = MyRoomDao.BannerList;
            GameObject prefab = Resources.Load("Prefabs/Scene/MyRoom/MyRoomAnnounce") as GameObject;
            GameObject prefabObj = NGUITools.AddChild(announceContainer, prefab);
            prefabObj.name = "Banner";
            prefabObj.GetComponent<MyRoomAnnounceContainer>().setBanner(bannerList);
        }
    }
    
    /// <summary>
    /// Handles a character tap: picks a random comment, fills in the user's names, switches the
    /// face, and then either plays the heart effect and calls the appeal API or plays the comment's
    /// voice. Ignored while a voice is loading, while a comment is on screen on the appeal path, or
    /// before the first image has loaded.
    /// </summary>
    private void OnTapChara()
    {
        if(isLoad)
        {
            return;
        }

        charaIconObject.GetComponent<TweenScale>().enabled = true;
        charaIconObject.GetComponent<TweenScale>().ResetToBeginning();
        
        if (!isErase && isFirstCharaSet)
        {
            isErase = true;
            IList<CommentListDto> list = MyRoomDao.CommentList;
            int num = list.Count;
            int randNum = 0;
                
            if (num > 0)
            {                
                // Range with ints excludes the upper bound, so the index runs from 0 to num-1.
                int commentNum = UnityEngine.Random.Range(0, num);

                // One re-roll when the same index as last time comes up; the re-roll may still
                // return it. With 3 comments and last index 1, a first roll of 1 is replaced by
                // any of 0, 1 or 2.
                if(!isFirstRandomCommentFlag && num >= 2 && lastRandomComment == commentNum)
                {
                    commentNum = UnityEngine.Random.Range(0, num);
                }

                lastRandomComment = commentNum;
                isFirstRandomCommentFlag = false;

                string comment = list[commentNum].Comment;

                if(comment.Contains(userFirstName))
                {
                    comment = comment.Replace(userFirstName, UserDao.FirstName);
                }

                if(comment.Contains(userLastName))
                {
                    comment = comment.Replace(userLastName, UserDao.LastName);
                }

                randomCommentObject.GetComponent<UILabel>().text = comment;
                ChangeCharaImg(list[commentNum].FaceType);
                randNum = commentNum;
            }
            else
            {
                // With no comments an ellipsis is shown with the current face and no voice.
                randomCommentObject.GetComponent<UILabel>().text = "…";
            }

            // Called without a time, so the fade delay is set to commentTime (3.3 seconds);
            // PlayStart may extend it to the clip length.
            CommentDisplayTime();
                
            randomCommentObject.SetActive(true);
            randomCommentObject.GetComponent<TweenAlpha>().enabled = true;
            randomCommentObject.GetComponent<TweenAlpha>().ResetToBeginning();

            // Outside a break and below max level the tap counts toward the score: the heart
            // effect plays, then SetAppealTask calls the API. No voice plays on this path, and
            // isErase stays true until the fade ends.
            if (!isCountDownFlag && MyRoomDao.Level != MyRoomDao.LevelMax)
            {
                _effectController.GetComponent<MyRoomHeartGetEffectController>()
                    .PlayHeartGetEffect (() =>
                {
                    StartCoroutine(SetAppealTask());
                });
            }
            else
            {
                // In a break or at max level the chosen comment's voice is played instead; randNum
                // equals commentNum here, and the voice icon shows only when the file name is not
                // empty.
                if (num > 0)
                {
                    if (string.IsNullOrEmpty(list[randNum].VoiceFile))
                    {
                        voiceIcon.SetActive(false);
                    }
                    else
                    {
                        voiceIcon.SetActive(true);
                    }

                    PlaySetVoice(list[randNum].VoiceFile);
                }
            }
            
            // On the voice path taps are re-enabled at once, so a new tap can replace the comment
            // before it fades.
            if(isCountDownFlag || MyRoomDao.Level == MyRoomDao.LevelMax)
            {
                isErase = false;
            }
        }
    }

    public void CommentFinish()
    {
        // Bound to the comment's TweenAlpha onFinished in Awake, so this runs after the delay and
        // fade have completed.
        randomCommentObject.SetActive(false);

        ChangeCharaImg(DEFALT_FACE_TYPE);

        isErase = false;
    }

    /// <summary>
    /// Sets the comment's fade delay: zero or anything below commentTime becomes 3.3 seconds, while
    /// a longer voice length is kept, so a 5.2 second clip keeps the comment for 5.2 seconds.
    /// </summary>
    private void CommentDisplayTime(float time = 0)
    {
        if(time == 0 || time < commentTime)
        {
            time = commentTime;
        }

        randomCommentObject.GetComponent<TweenAlpha>().delay = time;
        randomCommentObject.GetComponent<TweenAlpha>().ResetToBeginning();
    }

    /// <summary>
    /// Configures the entrance panel for statuses 1 to 5. The free gacha button is clickable only
    /// when FreeGachaFlag is set and is grayed out otherwise. Statuses 1 and 2 differ only in text
    /// and choose buttons by GachaPlayedFlag; statuses 3 to 5 differ only in text and show the
    /// item, subscription and gacha buttons.
    /// </summary>
    private void SetEntrance(int myroomStatus)
    {
        if (myroomStatus != 0)
        {
            entrancePanel.gameObject.SetActive(true);

            if(MyRoomDao.FreeGachaFlag)
            {
                entrancePanel.Find(GACHA_BUTTON_OBJECT_NAME).GetComponent<BoxCollider>().enabled = true;
            }
            else
            {
                entrancePanel.Find(GACHA_BUTTON_OBJECT_NAME).GetComponent<BoxCollider>().enabled = false;
                entrancePanel.Find(GACHA_BUTTON_OBJECT_NAME).GetComponent<UISprite>().color = PortalConfig.COLOR_GRAY;
            }

            switch (myroomStatus)
            {
                case 1:
                {
                    entrancePanel.Find("Texture/MemberTxt").gameObject.SetActive(true);

                    // Before any gacha play the plain character-select button is shown; afterwards
                    // the item button and the right-side select button are shown.
                    if (MyRoomDao.GachaPlayedFlag == 0)
                    {
                        entrancePanel.Find("SelectCharaButton").gameObject.SetActive(true);
                        entrancePanel.Find(GACHA_BUTTON_OBJECT_NAME).gameObject.SetActive (true);
                    }
                    else
                    {
                        entrancePanel.Find("ViewItemButton").gameObject.SetActive(true);
                        entrancePanel.Find("SelectCharaRightButton").gameObject.SetActive(true);
                        entrancePanel.Find(GACHA_BUTTON_OBJECT_NAME).gameObject.SetActive (true);
                    }
                    break;
                }
                case 2:
                {
                    entrancePanel.Find("Texture/NoMemberTxt").gameObject.SetActive(true);
                
                    if (MyRoomDao.GachaPlayedFlag == 0)
                    {
                        entrancePanel.Find("SelectCharaButton").gameObject.SetActive(true);
                        entrancePanel.Find(GACHA_BUTTON_OBJECT_NAME).gameObject.SetActive (true);
                    }
                    else
                    {
                        entrancePanel.Find("ViewItemButton").gameObject.SetActive(true);
                        entrancePanel.Find("SelectCharaRightButton").gameObject.SetActive(true);
                        entrancePanel.Find(GACHA_BUTTON_OBJECT_NAME).gameObject.SetActive (true);
                    }
                
                    break;
                }
                case 3:
                {
                    entrancePanel.Find("Texture/TrialEndTxt").gameObject.SetActive(true);
                    entrancePanel.Find("ViewItemButton").gameObject.SetActive(true);
                    entrancePanel.Find("SubscriptionButton").gameObject.SetActive(true);
                    entrancePanel.Find (GACHA_BUTTON_OBJECT_NAME).gameObject.SetActive (true);
                    break;
                }
                case 4:
                {
                    entrancePanel.Find("Texture/WitinOneMonthTxt").gameObject.SetActive(true);
                    entrancePanel.Find("ViewItemButton").gameObject.SetActive(true);
                    entrancePanel.Find("SubscriptionButton").gameObject.SetActive(true);
                    entrancePanel.Find (GACHA_BUTTON_OBJECT_NAME).gameObject.SetActive (true);
                    break;
                }
                case 5:
                {    
                    entrancePanel.Find("Texture/OverOneMonthTxt").gameObject.SetActive(true);
                    entrancePanel.Find("ViewItemButton").gameObject.SetActive(true);
                    entrancePanel.Find("SubscriptionButton").gameObject.SetActive(true);
                    entrancePanel.Find (GACHA_BUTTON_OBJECT_NAME).gameObject.SetActive (true);
                    break;
                }
            }
        }
    }

    private IEnumerator SetAppealTask()
    {
        // Sends the tapped character's id to the appeal API and then updates the countdown, meter
        // and level from the MyRoomDao values read after the call, reserving an end-of-break push
        // when a break is running.
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("chara_id", charaId);
        
        string responseData = string.Empty;
        
        IEnumerator process = CommonWebRequest.Api("/api/myroom_appeal_api.php", sendDic,
            (string response) =>
            {
                responseData = response;
            });
        
        // The API enumerator is advanced by hand, waiting one frame per step, so the code below
        // runs only after it has finished.
        while (process.MoveNext())
        {
            yield return null;
        }

        // A break begun by this appeal switches the countdown on before the label is refreshed.
        if(MyRoomDao.LimitTime != defaltTime)
        {
            isCountDownFlag = true;
        }

        bool isEffectFlag = true;
        SwitchLimitTimeLabel(isEffectFlag);

        if (MyRoomDao.NoticeFlag == 1)
        {
            // On level-up the bar first fills to 1.0; when the popup closes it restarts from 0
            // toward the new ratio, so ScoreNow 10 of 200 ends at 0.05.
            MeterUp(meterProgressBar.value, 1.0f);
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomLevelUpPopup"),
                () =>
                {
                    MeterUp(0, (float)MyRoomDao.ScoreNow / MyRoomDao.ScoreMax);
                    SetIconAfterLevel();
                });

            infoObject.Find("Level/LevelLabel").GetComponent<UILabel>().text = MyRoomDao.Level.ToString();
        }
        else
        {
            MeterUp(meterProgressBar.value, (float)MyRoomDao.ScoreNow / MyRoomDao.ScoreMax);
        }
        
        if (isCountDownFlag)
        {
            // Any earlier push for this character is cancelled first so that only one end-of-break
            // push with id 1000 plus charaId exists.
            LocalPushHelper.CancelLocalPush(1000 + charaId);

            if (UserDao.pushFlag((int)PushNotificationType.COMP_BREAK))
            {
                // SwitchLimitTimeLabel has just reset breakEndTime to midnight, so this is the
                // full remaining break: "02:00:00" schedules the push 7200 seconds ahead.
                TimeSpan diffTimes = breakTime - breakEndTime;
                LocalPushHelper.ReserveLocalPush(
                    string.Format(
                        Message.LocalPushEndofBreak,
                        MasterDao.MCharaDao.GetDto(charaId).Name),
                        (int)diffTimes.TotalSeconds,
                        1000 + charaId
                    );
            }
        }
    }
    
    /// <summary>
    /// Sets the meter label, places the bar at start and hands the target to Update, which only
    /// moves the bar upward and stops once it reaches or passes end.
    /// </summary>
    private void MeterUp(float start, float end)
    {
        if(MyRoomDao.Level != MyRoomDao.LevelMax)
        {
            meterLabel.text = MyRoomDao.ScoreNow.ToString() + "/" + MyRoomDao.ScoreMax.ToString();
        }
        else
        {
            meterLabel.text = Message.MyRoomMaxLevelLabel;
        }

        meterProgressBar.value = start;
        meterRating = end;
        isCommentScoreUpFlag = true;
    }

    public void OnTapCoffee()
    {
        // Bound in Awake to taps on the limit-time area.
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCoffeePopup"));
    }

    public void OnTapCharaChangeButton()
    {
        GameObject gameObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCharaListPopup"));
        // The character list popup receives the current status so it can match the entrance or
        // room view.
        gameObject.GetComponent<MyRoomCharaListPopup>().ShowMyRoomCharaListPopup(MyRoomDao.MyRoomStatus);
    }

    public void OnTapHistoryButton()
    {
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomMemoryPopup"));
        // Opening the memory popup clears both the new and play markers on the history button.
        scrollPanel.Find("HistoryBotton/NewIcon").gameObject.SetActive(false);
        scrollPanel.Find("HistoryBotton/PlayIcon").gameObject.SetActive(false);
    }
    
    public void OnTapClosetButton()
    {
        GameObject gameObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomClosetPopup"));
        gameObject.GetComponent<MyRoomClosetPopup>().ShowClosetPopup(charaId, MyRoomClosetPopup.TAB.DEFAULT);
        scrollPanel.Find("ClosetBotton/NewIcon").gameObject.SetActive(false);
    }
    
    public void OnTapEventButton()
    {
        // The stored tab is cleared and set to ACTIVE so the event list opens on that tab.
        SessionData.Delete(SessionDataKey.GACHA_EVENT_LIST_SCENE_DISPLAY_TAB);
        SessionData.Set(SessionDataKey.GACHA_EVENT_LIST_SCENE_DISPLAY_TAB, GachaEventListSceneController.TAB.ACTIVE);

        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventListScene));
    }
    
    /// <summary>
    /// Loads the image for the given face type into the character texture; when no image matches,
    /// nothing loads and isFirstCharaSet is left as it is.
    /// </summary>
    public void ChangeCharaImg(int face_type)
    {
        string url = string.Empty;
        url = getImgFaceType(face_type);

        if(url != string.Empty)
        {
            StartCoroutine(
                CommonWebRequest.Texture(url, 
                    (Texture2D texture) => 
                    {
                        charaIconObject.GetComponent<UITexture>().mainTexture = texture;
                        isFirstCharaSet = true;
                    })
            );
        }
    }

    /// <summary>
    /// Returns the image of the first entry with the given face type, or an empty string when none
    /// matches.
    /// </summary>
    private string getImgFaceType(int face_type)
    {
        string image = string.Empty;

        foreach(CharaImageListDto data in MyRoomDao.CharaImageList)
        {
            if(data.FaceType == face_type)
            {
                image = data.Img;
                break;
            }
        }

        return image;
    }

    /// <summary>
    /// Advances the break countdown while it is active and steps the score bar by 0.01 per frame
    /// until it reaches meterRating.
    /// </summary>
    private void Update()
    {
        if(isCountDownFlag)
        {
            CountDown();
        }
        
        if(isCommentScoreUpFlag)
        {
            if(meterProgressBar.value < meterRating)
            {
                meterProgressBar.value += 0.01f;
            }
            else
            {
                isCommentScoreUpFlag = false;
            }
        }
    }

    public void CountDown()
    {
        // Adds the frame's elapsed time to breakEndTime, so breakTime minus breakEndTime shrinks
        // in real time.
        breakEndTime = breakEndTime.AddSeconds(Time.deltaTime);
        
        diffTime = breakTime - breakEndTime;
        
        // While time remains, hours, minutes and seconds are formatted into the countdown label;
        // once it goes negative the countdown stops and the Touch counter comes back with its
        // pulse.
        if (diffTime.TotalSeconds >= 0)
        {
            limitTimeLabel.text = 
                    string.Format(
                        Message.UnlimitedTicketCountDown, 
                        Mathf.Abs(diffTime.Hours), 
                        Mathf.Abs(diffTime.Minutes), 
                        Mathf.Abs(diffTime.Seconds)
                    );
        }
        else
        {
            isCountDownFlag = false;
            
            bool isEffectFlag = true;
            SwitchLimitTimeLabel(isEffectFlag);
        }
    }
    
    /// <summary>
    /// Opens the story detail popup for the given id.
    /// </summary>
    public void ShowPopupStoryDetail(int gid)
    {
        GameObject gameObject = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup")
        );
        gameObject.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gid);
    }
    
    private void CreateScoreHistoryButton(GameObject button)
    {
        var bindEvent = new EventDelegate(this, "OnTapOpenWebView");
        // The first parameter of OnTapOpenWebView is its url; with charaId 12 it becomes
        // "/webview/myroom_score_history.php?charaid=12".
        bindEvent.parameters[0].value = string.Format("/webview/myroom_score_history.php?charaid={0}", charaId);
        UIEventTrigger trigger = button.GetComponent<UIEventTrigger>();
        trigger.onClick.Add(bindEvent);
    }
        
    public void OnTapOpenWebView(string url)
    {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"));
        popup.GetComponent<WebViewPopup>().SetUrl(url);
    }

    public void OnTapSubscription()
    {
        // Opens the shop on the subscription tab; if the user is subscribed when it closes, the
        // scene reloads so the top API returns the new status.
        SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.SUBSCRIBE);
        
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"),
            () =>
            {
                if(0 < UserDao.SubscriptionContinuedMonths)
                {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
                }
            });
    }
    
    /// <summary>
    /// Shows the new markers on the history and closet buttons from the API flags and, when the
    /// history pop icon is active, binds its tap to OnStartStory with ReleaseGstoryId. Each call
    /// adds another delegate to that trigger.
    /// </summary>
    private void SetIconAfterLevel()
    {
        if(MyRoomDao.MemoryNewFlag == 1)
        {
            scrollPanel.Find("HistoryBotton/NewIcon").gameObject.SetActive(true);
        }
        
        if(MyRoomDao.ClosetNewFlag == 1)
        {
            scrollPanel.Find("ClosetBotton/NewIcon").gameObject.SetActive(true);
        }

        if(scrollPanel.Find("HistoryPopIcon").gameObject.activeSelf)
        {
            var bindEvent = new EventDelegate(this, "OnStartStory");
            bindEvent.parameters[0].value = MyRoomDao.ReleaseGstoryId;
            UIEventTrigger trigger = scrollPanel.Find("HistoryPopIcon").gameObject.GetComponent<UIEventTrigger>();
            trigger.onClick.Add(bindEvent);
        }
    }
    
    private void OnStartStory(int gstoryId)
    {
        // The story id is handed to StoryScene through session data before the scene loads.
        SessionData.Set(SessionDataKey.STORY_GSTORY_ID, gstoryId);
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }
    
    /// <summary>
    /// When FirstFlag is 1 the welcome story is started. Above level 1 the stored MYROOM_FIRST_FLAG
    /// "1" makes OpenFirstLevelUpPopup show on return, and a new-memory flag is passed through
    /// session data so that popup marks the history button.
    /// </summary>
    private IEnumerator OnStartWelcomeStory()
    {
        int fistFlag = MyRoomDao.FirstFlag;
        
        if(fistFlag == 1)
        {
            int gstoryId = MyRoomDao.GstoryId;
            
            if(MyRoomDao.Level > 1)
            {
                VCPermanentData.SetData("MYROOM_FIRST_FLAG", "1");
            }

            if(MyRoomDao.MemoryNewFlag == 1)
            {
                SessionData.Set(SessionDataKey.MYROOM_FIRST_LEVEL_UP_FLAG, true);
            }

            SessionData.Set(SessionDataKey.STORY_GSTORY_ID, gstoryId);
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));

            yield return new WaitForSeconds(0.3f);
        }
    }
    
    /// <summary>
    /// Decides between the entrance status popup and the level-up and add-story popups, using a
    /// status value stored per trial id.
    /// </summary>
    public void SetStatusMessagePopup()
    {
        string dbDate = MyRoomDao.EntrancePopupDate;
        int dbStatus = MyRoomDao.EntrancePopupStatus;
        string localFlag = string.Empty;

        if(VCPermanentData.HasKeyAndNullOrEmptyCheck($"MYROOM_ENTRANCE_POPUP_FLAG_{MyRoomDao.MyRoomTrialId}"))
        {
            localFlag = VCPermanentData.GetData($"MYROOM_ENTRANCE_POPUP_FLAG_{MyRoomDao.MyRoomTrialId}");
        }
        
        //DBから日付が取得できない また ステータスが0 
        //もしくは ローカルに保存されているステータス情報とDB上のステータス情報が違う場合はフラグ情報を削除
        if((dbDate == string.Empty && dbStatus == 0) || (localFlag != string.Empty && localFlag != dbStatus.ToString()))
        {
            // The stored value is cleared together with the key, so the check below treats it as
            // not yet shown.
            localFlag = string.Empty;
            VCPermanentData.Delete($"MYROOM_ENTRANCE_POPUP_FLAG_{MyRoomDao.MyRoomTrialId}");
        }
        
        // A status other than 0 and 4 with no stored value opens the status popup, whose close
        // callback opens the level-up popups. Otherwise, outside the tutorial, the level-up popups
        // open for subscribers, for any status other than 4, or when the stored value already
        // equals the status; with status 4 and nothing stored they are left to the popup opened in
        // ShowTutorial.
        if(dbStatus != 0 && dbStatus != 4 && localFlag == string.Empty)
        {
            OnStatusMessagePopup();
        } else {
            if(!isMyRoomTutorial && (UserDao.SubscriptionContinuedMonths > 0 || (UserDao.SubscriptionContinuedMonths <= 0 && (dbStatus != 4 || dbStatus.ToString() == localFlag))))
            {
                OpenFirstLevelUpPopup();
                OpenAddStoryPopup();
            }
        }
    }

    /// <summary>
    /// Shows the free-gacha badge on the events button, and sets the footer session flag, when the
    /// server has a free-gacha start date that is later than the stored one or when nothing is
    /// stored; otherwise clears both.
    /// </summary>
    private void SetFooterBadge()
    {
        DateTime? dbFreeGachaStartDate = null;
        if(!string.IsNullOrEmpty(MyRoomDao.FreeGachaStartDate))
        {
            dbFreeGachaStartDate = DateTime.Parse(MyRoomDao.FreeGachaStartDate);
        }

        DateTime? localFreeGachaStartDate = null;
        if(VCPermanentData.HasKeyAndNullOrEmptyCheck(PrefsDataKey.FREE_GACHA_START_DATE))
        {
            localFreeGachaStartDate = DateTime.Parse(VCPermanentData.GetData(PrefsDataKey.FREE_GACHA_START_DATE));
        }

        if(dbFreeGachaStartDate != null && (localFreeGachaStartDate == null || (localFreeGachaStartDate != null && dbFreeGachaStartDate != null && localFreeGachaStartDate < dbFreeGachaStartDate)))
        {
            SessionData.Set(SessionDataKey.FOOTER_GACHA_FREE_FLAG, true); 
            scrollPanel.Find("EventsBotton/FreeIcon").gameObject.SetActive(true);
        }
        else
        {
            SessionData.Set(SessionDataKey.FOOTER_GACHA_FREE_FLAG, false);
            scrollPanel.Find("EventsBotton/FreeIcon").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Records the current message ids, sets the play markers on the character-change and history
    /// buttons, and outside the tutorial shows the compel message popup, marking history when it
    /// closes.
    /// </summary>
    public void SetCompelMessage()
    {
        checkCompelMessage();

        if(MyRoomDao.OthersCompelMessageFlag == 1)
        {
            scrollPanel.Find("CharaChangeBotton/PlayIcon").gameObject.SetActive(true);
        }
        else
        {
            scrollPanel.Find("CharaChangeBotton/PlayIcon").gameObject.SetActive(false);
        }

        // The session flag is consumed once: the history play marker is shown and the flag is
        // reset to 0.
        if(SessionData.Get(SessionDataKey.MYROOM_COMPEL_MESSAGE_CHECK_FLAG, 0) == 1)
        {
            scrollPanel.Find("HistoryBotton/PlayIcon").gameObject.SetActive(true);
            SessionData.Set(SessionDataKey.MYROOM_COMPEL_MESSAGE_CHECK_FLAG, 0);
        }

        if(!isMyRoomTutorial && MyRoomDao.CompelMessageFlag)
        {  
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCompelMessagePopup"), 
            () =>
            {
                scrollPanel.Find("HistoryBotton/PlayIcon").gameObject.SetActive(true);
            }).GetComponent<MyRoomCompelMessagePopup>().SetLayout();
        }
    }

    /// <summary>
    /// Stores the current birthday and normal message ids from HomeDao and clears the three
    /// matching footer flags.
    /// </summary>
    private void checkCompelMessage()
    {
        int num = 0;

        num = HomeDao.YourBirthdayId;
        VCPermanentData.SetData("MYROOM_YOUR_BIRTHDAY_ID", num.ToString());
        SessionData.Set(SessionDataKey.FOOTER_YOUR_BIRTHDAY_MESSAGE_FLAG, false);

        num = HomeDao.HisBirthdayId;
        VCPermanentData.SetData("MYROOM_HIS_BIRTHDAY_ID", num.ToString());
        SessionData.Set(SessionDataKey.FOOTER_HIS_BIRTHDAY_MESSAGE_FLAG, false);

        num = HomeDao.NormalMessageId;
        VCPermanentData.SetData("MYROOM_COMPEL_MESSAGE_ID", num.ToString());
        SessionData.Set(SessionDataKey.FOOTER_NORMAL_MESSAGE_FLAG, false);
    }

    private void HideTrialBadge()
    {
        // Stores the current trial id when there is one; an id of 0 leaves the stored value
        // untouched.
        if (HomeDao.TrialId != 0) {
            VCPermanentData.SetData("MYROOM_TRIAL_BADGE_FLAG", HomeDao.TrialId.ToString());
        }
    }

    /// <summary>
    /// Shows the notice bar when MyRoomNoticeFlag is 1; month and day come from EntrancePopupDate
    /// and stay 0 when it is empty. The campaign wording is used only when a trial name and a
    /// non-zero trial id are both present.
    /// </summary>
    public void SetNoticeInfo()
    {
        if(MyRoomDao.MyRoomNoticeFlag == 1)
        {
            scrollPanel.Find("NoticeMessage").gameObject.SetActive(true);

            int month = 0;
            int day = 0;

            if(MyRoomDao.EntrancePopupDate != string.Empty)
            {
                DateTime date = DateTime.Parse(MyRoomDao.EntrancePopupDate);
                month = date.Month;
                day = date.Day;
            }

            if(MyRoomDao.EntrancePopupTrialName != string.Empty && MyRoomDao.MyRoomTrialId != 0)
            {
                scrollPanel.Find("NoticeMessage/Label").GetComponent<UILabel>().text = string.Format(Message.MyRoomTrialCpNoticeLabel, MyRoomDao.EntrancePopupTrialName, month, day);
            }
            else
            {
                scrollPanel.Find("NoticeMessage/Label").GetComponent<UILabel>().text = string.Format(Message.MyRoomTrialNoticeLabel, month, day);
            }
        }
        else
        {
            scrollPanel.Find("NoticeMessage").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the entrance status popup; when it closes, the level-up and add-story popups are tried
    /// and a subscribed user gets the scene reloaded.
    /// </summary>
    public void OnStatusMessagePopup() {
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomStatusMessagePopup"),
                () =>
                {
                    OpenFirstLevelUpPopup();
                    OpenAddStoryPopup();
                    if(0 < UserDao.SubscriptionContinuedMonths)
                    {
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
                    }
                });
    }

    /// <summary>
    /// Ignores a null or empty URL and otherwise hands it to LocalBgmPlay.
    /// </summary>
    private void PlaySetBgm(string bgmurl)
    {
        if (string.IsNullOrEmpty(bgmurl))
        {
            return;
        }
        LocalBgmPlay(bgmurl);
        return;
    }

    public void LocalBgmPlay(string bgmurl)
    {
        // Everything after "?" is dropped, so "a.mp3?v=3" becomes "a.mp3", and the file is looked
        // for under the persistent data path in Audio/BGM/ followed by the my-room cache type
        // folder.
        List<string> fileNameList = StringUtility.StringToList(bgmurl, "?");
        string relativePath = FileUtility.CACHE_TYPE.MyRoom + "/" + fileNameList[0];
        string fullPath = $"{VCPlugin.GetPersistentDataPath()}/Audio/{VCSoundUtility.SoundType.BGM}/{relativePath}";

        // A cached file is played at once as a looping track at volume 0.3; otherwise it is
        // downloaded, unless no download URL can be built.
        if (System.IO.File.Exists(fullPath))
        {
            option.isLoop = true;
            VCSoundUtility.Play(relativePath, VCSoundUtility.SoundType.BGM, option);
            VCSoundUtility.SetVolume(VCSoundUtility.SoundType.BGM, 0.3f);
        }
        else
        {
            string url = MasterDao.SetPathUrl(fileNameList[0]);
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            StartCoroutine(DownloadBgm(fileNameList[0], fullPath));
        }
    }
    
    /// <summary>
    /// Downloads the track to fullPath by advancing the download enumerator a frame at a time,
    /// waits 0.5 seconds, then plays it looping at volume 0.3 unless a failure was reported.
    /// </summary>
    public IEnumerator DownloadBgm(string bgmurl, string fullPath)
    {
        string url = MasterDao.SetPathUrl(bgmurl);
        string bgmPath = FileUtility.CACHE_TYPE.MyRoom + "/" + bgmurl; 
        
        IEnumerator process = CommonWebRequest.Download(url,
            fullPath, 
            (bool result) => 
            {
            if (!result)
            {
                isDlError = true;
            }
            });
        
        while (process.MoveNext())
        {
            yield return null;
        }

        // ファイル操作が失敗した場合にエラーが発生する為、出来上がるまで少し待つ
        yield return new WaitForSeconds(0.5f);

        if (!isDlError) 
        {
            option.isLoop = true;
            VCSoundUtility.Play(bgmPath, VCSoundUtility.SoundType.BGM, option);
            VCSoundUtility.SetVolume(VCSoundUtility.SoundType.BGM, 0.3f);
            yield break;
        }
    }

    private void PlaySetVoice(string voiceurl)
    {
        // The clip is cleared before any check, so a comment without a voice leaves nothing
        // playable.
        audioSource = randomCommentObject.gameObject.GetComponent<AudioSource>();
        audioSource.clip = null;

        if (string.IsNullOrEmpty(voiceurl))
        {
            return;
        }
        
        // Taps are blocked from here until playback has started or loading has failed.
        isLoad = true;

        List<string> fileNameList = StringUtility.StringToList(voiceurl, "?");
        string relativePath = FileUtility.CACHE_TYPE.MyRoom + "/" + fileNameList[0];
        // Voice files share the BGM audio folder with the same my-room cache type folder, cached
        // by name without the query string.
        string fullPath = $"{VCPlugin.GetPersistentDataPath()}/Audio/{VCSoundUtility.SoundType.BGM}/{relativePath}";

        if(System.IO.File.Exists(fullPath))
        {
            StartCoroutine(LoadClip(fullPath, (audioClip) =>
            {
                PlayStart(audioClip);
            }));
        }
        else
        {
            DownloadVoice(voiceurl, fullPath,
                        (audioClip) =>
                        {
                            PlayStart(audioClip);
                        });
        }
    }

    /// <summary>
    /// Downloads the voice and judges success by whether the file now exists rather than by the
    /// reported result; when it is missing the callback gets null and isLoad is cleared.
    /// </summary>
    public void DownloadVoice(string voiceurl, string fullPath, Action<AudioClip> callback)
    {
        string url = MasterDao.SetPathUrl(voiceurl);

        StartCoroutine(CommonWebRequest.Download(url,
            fullPath, 
            (bool result) => 
            {
                if(!System.IO.File.Exists(fullPath))
                {
                    callback(null);
                    isLoad = false;
                    return;
                }

                StartCoroutine(LoadClip(fullPath, (audioClip) =>
                {
                    callback(audioClip);
                }));
            },
            false));
    }

    private void PlayStart(AudioClip audioClip)
    {
        // A missing clip or one whose data fails to load only releases the tap block.
        if(audioClip != null && audioClip.LoadAudioData())
        {
            audioSource.clip = audioClip;
            audioSource.Play ();
            // BGM is lowered to 0.05 during the voice and the comment delay is stretched to the
            // clip length; Checking restores 0.3 when playback ends.
            VCSoundUtility.SetVolume(VCSoundUtility.SoundType.BGM, 0.05f);
            CommentDisplayTime(audioClip.length);
        }
        else
        {
            isLoad = false;
            return;
        }
        StartCoroutine(Checking (() => 
        {
            VCSoundUtility.SetVolume(VCSoundUtility.SoundType.BGM, 0.3f);
        }));
    }
    
    // 再生終了待ち
    private IEnumerator Checking (Action callback)
    {
        // isLoad stays true for the first 0.3 seconds of playback, then the source is polled every
        // fixed update until it stops playing and the callback runs.
        yield return new WaitForSeconds(0.3f);
        isLoad = false;
        while (true)
        {
            yield return new WaitForFixedUpdate ();
            if (!audioSource.isPlaying)
            {
                callback ();
                break;
            }
        }
    }

    /// <summary>
    /// Loads a cached MPEG file through a file: URL as a 2D streaming clip and passes it to the
    /// callback; when the file is missing the callback is not called and isLoad is cleared.
    /// </summary>
    public IEnumerator LoadClip(string fullPath, Action<AudioClip> callback)
    {
        if (System.IO.File.Exists(fullPath))
        {
            using (WWW www = new WWW ("file:" + fullPath))
            {
                yield return www;
                callback (www.GetAudioClip(false, true, AudioType.MPEG));
            }
        }
        else
        {
            isLoad = false;
            yield return null;
        }
    }
    
    public void OnTapNoticeButton(bool flag = false)
    {
        // The flag is passed to the notice popup's layout.
        GameObject gameObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomNoticePopup"));
        gameObject.GetComponent<MyRoomNoticePopup>().SetLayout(flag);
    }

    public void OnTapEntranceNoticeButton()
    {
        // The first time, a help web view is shown and the notice popup opens when it closes; the
        // stored flag makes later taps open the notice popup directly.
        if(!VCPermanentData.HasKeyAndNullOrEmptyCheck("ENDOFBREAK_FIRST_NOTICE_FLAG"))
        {
            VCPermanentData.SetData("ENDOFBREAK_FIRST_NOTICE_FLAG", "1");
            GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"),
                () => 
                {
                    OnTapNoticeButton(true);
                });
            popup.GetComponent<WebViewPopup>().SetUrl("/webview/help_info.php?tf=91cnlxX25vcGljZV90cXRvdnlhbA");
        }
        else
        {
            OnTapNoticeButton(true);
        }
    }

    /// <summary>
    /// Shown only in the room view, and only when the stored MYROOM_FIRST_FLAG is "1" and the level
    /// is above 1; on close it updates the button markers and consumes the session first-level-up
    /// flag to mark the history button.
    /// </summary>
    public void OpenFirstLevelUpPopup()
    {
        if(MyRoomDao.MyRoomStatus != 0)
        {
            return;
        }

        if(VCPermanentData.HasKeyAndNullOrEmptyCheck("MYROOM_FIRST_FLAG") && VCPermanentData.GetData("MYROOM_FIRST_FLAG") == "1" && MyRoomDao.Level > 1){
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomLevelUpPopup"),
            () =>
            {
                SetIconAfterLevel();
                if(SessionData.Get<bool>(SessionDataKey.MYROOM_FIRST_LEVEL_UP_FLAG, false))
                {
                    SessionData.Set(SessionDataKey.MYROOM_FIRST_LEVEL_UP_FLAG, false);
                    scrollPanel.Find("HistoryBotton/NewIcon").gameObject.SetActive(true);
                }
            });
        }
    }

    /// <summary>
    /// Skipped on the welcome-story visit (FirstFlag 1) and whenever MYROOM_FIRST_FLAG is stored;
    /// otherwise a new story shows a small message popup. It reads mCharaDto.Name, so SetInfo must
    /// have loaded the character first.
    /// </summary>
    public void OpenAddStoryPopup()
    {
        if(MyRoomDao.FirstFlag == 1)
        {
            return;
        }
        
        if(!VCPermanentData.HasKeyAndNullOrEmptyCheck("MYROOM_FIRST_FLAG") && MyRoomDao.StoryNewFlag == 1){
            string message = string.Format(Message.MyRoomCharaStoryAddMessage, mCharaDto.Name);
            Action okAction = () => 
                {
                    CommonPopupManager.ClosePopup();
                    scrollPanel.Find("HistoryBotton/NewIcon").gameObject.SetActive(true);
                };

            MessagePopup.Format option = new MessagePopup.Format();
            // OKボタンを追加
            option.SetButton(Message.Yes, okAction);
            // The label is set to resize freely so the character name in the message is not cut
            // off.
            GameObject smallPopup = CommonPopupManager.ShowSmallPopupMessage(message, null, 20, option, false, false, "[0e1438]");
            smallPopup.transform.Find("Label").GetComponent<UILabel>().overflowMethod = UILabel.Overflow.ResizeFreely;
        }
    }
}
