/*
 * Drives a shared header and footer. Awake caches child transforms by path, shows the point and
 * heart totals, applies the skin colors when skins are enabled, and resumes the unlimited-ticket
 * countdown. Each Update polls UserDao for point and heart changes, advances the countdown, and
 * rebuilds the info, challenge and VIP-area badges from HomeDao, SessionData and VCPermanentData.
 * The footer handlers load scenes through CommonSceneManager coroutines or open popups; Home,
 * Bookshelf and Mypage first offer GachaEventHelper's bonus chance popup. Tutorials form a chain:
 * ShowTutorialInfo, then the ShowTutorial coroutine, then OntapTutorialBackground, which reruns
 * ShowTutorial and walks the startup popups in OpenPopup using the num index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SolteDor;
public class HeaderFooterPanel : MonoBehaviour
{
	// コンポーネント
	private UILabel mSceneNameLabel;
	private UILabel mPointLabel;
	private UILabel mHeartLabel;
	private Transform mUnlimitedTicket;
	private Transform mFooter;
	private Transform mInfoBadge;
	private Transform mChallengeBadge;
	private Transform mChallengeClearBadge;
	private Transform mVipBadge;
	/// <summary>
	/// Shown or hidden only by SetVipBadge, which follows HomeDao.NormalMessageFlag and ignores the
	/// branches above it.
	/// </summary>
	private Transform mComepelMessageBadge;
	private Transform mTrialBadge;
	private Transform mYourBirthdayMessageBallon;
	private Transform mHisBirthdayMessageBallon;
    

    // 値
    private string		mSceneName;
	/// <summary>
	/// Last values written to the labels. Update compares them with UserDao so that a label text is
	/// rewritten only when its value changes.
	/// </summary>
	private int			mPoint;
	private int			mHeart;
	/// <summary>
	/// Instance ints used in comparisons against the int flags read from HomeDao, VCPermanentData
	/// and SessionData.
	/// </summary>
	private int			FLAG_OFF = 0;
	private int 		FLAG_ON =  1;
    /// <summary>
    /// Index of the next startup popup for OpenPopup. It starts at 0 for each panel instance and is
    /// only ever incremented in this class.
    /// </summary>
    private int 		num = 0;
    private enum ImageType
    {
        /// <summary>
        /// DEFAULT is 1 and VOLUSER is therefore 2. DEFAULT is the fallback for the skin_bg_name
        /// key in SetColor.
        /// </summary>
        DEFAULT = 1,
        VOLUSER
    }
    private int			tutorialStep;
	private int			infoBadgeFlag;
	private int			challengeBadgeFlag;
	private int			challengeClearBadgeFlag;
	private int			challengeCnt;
	/// <summary>
	/// Filled in OnChallengeButton from HomeDao.ChallengeStartDate and stored as text under
	/// CHALLENGE_START_DATE.
	/// </summary>
	private DateTime?	challengeStartDate;
	//よみほチケット
	private static DateTime limitTime;
	/// <summary>
	/// Local clock for the countdown. CountDown advances it by frame time instead of reading the
	/// device clock.
	/// </summary>
	private DateTime nowTime;
    private const string BALLLON_NAME_HIS_BIRTHDAY = "ballon_pink";
    private const string BALLLON_NAME_YOUR_BIRTHDAY = "new_band";
    private TimeSpan diffTime;
    /// <summary>
    /// Update calls CountDown only while this is true. The flag is set when a ticket is in use and
    /// cleared when the remaining time goes negative.
    /// </summary>
    private bool isCountDownFlag = false;
    /// <summary>
    /// Static copy of the last advanced nowTime, so a panel created in a new scene can continue the
    /// countdown. Its initial value is DateTime's default.
    /// </summary>
    static public DateTime nowTimeDelta = new DateTime();
    public DateTime _nowTimeDelta{
        get{
            return nowTimeDelta;
        }
    }
    /// <summary>
    /// FindObjectOfType returns null when no HomeSceneController is in the scene.
    /// OntapTutorialBackground calls ShowScrollBar on this field.
    /// </summary>
    private HomeSceneController homeSceneController;
    private GachaEventHelper gachaHelper;

    /// <summary>
    /// Header～Footerの初期化
    /// </summary>
    private void Awake()
	{
		// コンポーネントの取得
		mSceneNameLabel				= transform.Find("Header/SceneNameLabel")				.GetComponent<UILabel>();
		// Point and heart labels are found by path at startup. A missing child leaves Find with
		// null and GetComponent then throws.
		mPointLabel					= transform.Find("Header/PointLabel")					.GetComponent<UILabel>();
		mHeartLabel					= transform.Find("Header/HeartLabel")					.GetComponent<UILabel>();
		// Kept as a Transform. CountDown looks up its UILabel each frame to write the remaining
		// time.
		mUnlimitedTicket			= transform.Find("Header/UnlimitedTicketLabel");
		// Must be assigned before SetColor runs below, because SetFooterColor looks up the buttons
		// through mFooter.
		mFooter						= transform.Find("Footer");
		mInfoBadge					= transform.Find("Footer/MypageButton/Badge");
		mChallengeBadge				= transform.Find("Footer/ChallengeButton/Badge");
		mChallengeClearBadge		= transform.Find("Footer/ChallengeButton/ClearBadge");
		mVipBadge					= transform.Find("Footer/VipButton/Badge");
		// マイページの強制メッセージはこちらを表示
		mComepelMessageBadge = transform.Find("Footer/VipButton/CompelMessageBadge");
		// 無料TRIALはこちら
		mTrialBadge = transform.Find("Footer/VipButton/TrialBadge");
		mYourBirthdayMessageBallon = transform.Find("Footer/VipButton/YourBirthdayBallon");
		mHisBirthdayMessageBallon = transform.Find("Footer/VipButton/HisBirthdayBallon");

		// 画面名の設定
		mSceneNameLabel.text = mSceneName;

		// ポイントの値を取得・表示切り替え
		mPoint = UserDao.TotalPoint;
		// Seeds the label and the cached mPoint together, so Update does not rewrite the text on
		// its first frame.
		mPointLabel.text = mPoint.ToString();
		
		// 回復の泉の値を取得・表示切り替え
		mHeart = UserDao.Heart;
		// Same seeding as for points, applied to the heart value.
		mHeartLabel.text = mHeart.ToString();

        //スキン機能をつかえるのか
        if (MasterDao.FunctionDao.isEnableSkin())  SetColor();

        //よみほチケットリセット
        mUnlimitedTicket.gameObject.SetActive(false);
        // The ticket label starts hidden and is shown again only when ticket info exists and
        // TicketUseStatus is 1.
        if (UserDao.UnlimitedTicketInfo != null)
        {
            if (UserDao.UnlimitedTicketInfo.TicketUseStatus == 1)
            {
                // Resumes from the static nowTimeDelta rather than the server time. If
                // SetUnlimitedTicket has never parsed a limit, limitTime is DateTime's default, so
                // the first CountDown sees a negative remainder and stops counting.
                nowTime = HeaderFooterPanel.nowTimeDelta;
                mUnlimitedTicket.gameObject.SetActive(true);
                // While a ticket is in use, the coupon balloon on the campaign button is hidden.
                transform.Find("Header/CampaignButton/CouponNewBalloon").gameObject.SetActive(false);
                isCountDownFlag = true;
            }
        }

        if (SetResolution.IsScreenPortrait())
        {
            // These panels are added as components at runtime, and only when SetResolution reports
            // portrait.
            gameObject.AddComponent<CampaignPanel>();
            gameObject.AddComponent<StoryReviewPanel>();  
        }

        homeSceneController = FindObjectOfType<HomeSceneController>();

        // Created here so the Home, Bookshelf and Mypage handlers can check for the bonus chance
        // popup before changing scene.
        gachaHelper = gameObject.AddComponent<GachaEventHelper>();
        
    }
    /// <summary>
    /// Runs every frame. The labels change only when their value changes, but the three badge
    /// methods run on every frame, so a flag change in the DAOs or session data shows up on the
    /// next frame.
    /// </summary>
    void Update()
    {
        // TotalPoint is polled here rather than pushed, so the label catches purchases made in
        // popups without any callback.
        if (mPoint != UserDao.TotalPoint)
        {
            mPoint = UserDao.TotalPoint;
            mPointLabel.text = mPoint.ToString();
        }

        if (mHeart != UserDao.Heart)
        {
            mHeart = UserDao.Heart;
            mHeartLabel.text = mHeart.ToString();
        }

        //よみほチケット時間管理
        if (isCountDownFlag)
            CountDown();

        //情報バッチの制御
        SetInfoBadge();

        //チャレンジバッジの制御
        SetChallengeBadge();

        //VIPバッチの制御
        SetVipBadge();
    }
    /// <summary>
    /// よみほチケットを利用している時の制限時間を管理
    /// </summary>
    public void CountDown()
    {
        // Time.deltaTime is scaled time, so the countdown follows Time.timeScale. The float
        // seconds are added to the DateTime each frame.
        nowTime = nowTime.AddSeconds(Time.deltaTime);
        // Published to the static field so that a later Awake can resume from this point.
        nowTimeDelta = nowTime;
        diffTime = limitTime - nowTime;
        // Example: limit 12:00:00 and now 10:58:30 give a remainder of 1:01:30, so 1, 1 and 30 are
        // formatted into Message.UnlimitedTicketCountDown. TimeSpan.Hours is only the hours part,
        // so whole days are not shown.
        if (diffTime.TotalSeconds >= 0)
        {
            mUnlimitedTicket.GetComponent<UILabel>().text = string.Format(Message.UnlimitedTicketCountDown, Mathf.Abs(diffTime.Hours), Mathf.Abs(diffTime.Minutes), Mathf.Abs(diffTime.Seconds));
        }
        else
        {
            // Stops counting. The label stays active and keeps the last text it was given.
            isCountDownFlag = false;
        }
    }
    /// <summary>
    /// 今読めます制御
    /// </summary>
    public void SetUnlimitedTicket()
    {
        // Re-syncs the countdown from server strings. This is the only place that sets the static
        // limitTime.
        Debug.Log("よみほヘッダー再描画します");
        //よみほチケットをつかっていいるのか
        if (UserDao.UnlimitedTicketInfo != null)
        {
            //よみほチケットの利用ステータスが1の場合はよみほを利用してい
            if (UserDao.UnlimitedTicketInfo.TicketUseStatus == 1)
            {
                //制限時間を取得
                string limit_time = UserDao.UnlimitedTicketInfo.LimitTime;
                string now_time = UserDao.UnlimitedTicketInfo.NowTime;
                // DateTime.Parse uses the current culture and throws a FormatException on text it
                // cannot read.
                limitTime = DateTime.Parse(limit_time);
                // Resets the local clock to the server's time. nowTimeDelta catches up on the next
                // CountDown.
                nowTime = DateTime.Parse(now_time);
                mUnlimitedTicket.gameObject.SetActive(true);

                //待っていると無料楽曲が来てるをすぐに非表示にする
                transform.Find("Header/CampaignButton/CouponNewBalloon").gameObject.SetActive(false);

                isCountDownFlag = true;

            }
            else
            {
                // Any status other than 1 hides the label and stops the countdown.
                mUnlimitedTicket.gameObject.SetActive(false);
                isCountDownFlag = false;
            }
        }
        else
        {
            // With no ticket info at all, the result is the same as a status other than 1.
            mUnlimitedTicket.gameObject.SetActive(false);
            isCountDownFlag = false;
        }
    }

    /// <summary>
    /// 情報バッジの制御
    /// </summary>
    public void SetInfoBadge()
    {
        // Fallback date text, formatted by the current culture, used when no badge date has been
        // stored.
        string latestTimeStr = DateTime.MinValue.ToString();
        int newsPopupFlag = 0;
        int campaignFlag = 0;
        int imageFlag = 0;

        //情報ボタンよりカモン！バッチを表示
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("FOOTER_INFO_BADGE_DATE"))
        {
            // Stored text from an earlier visit, compared below against the latest campaign date.
            latestTimeStr = VCPermanentData.GetData("FOOTER_INFO_BADGE_DATE");
        }

        //抑制フラグのチェック
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("FOOTER_INFO_NEWS_POPUP_FLAG"))
        {
            // int.Parse throws if the stored value is not a number. Only the value 1 lights the
            // badge.
            newsPopupFlag = int.Parse(VCPermanentData.GetData("FOOTER_INFO_NEWS_POPUP_FLAG"));
        }

        //キャンペーンフラグのチェック
        if (HomeDao.CampaignLatestDate != null)
        {
            // A culture-sensitive comparison of the two strings, not of parsed dates. It counts
            // only when it returns exactly 1, meaning the campaign text sorts after the stored
            // text.
            campaignFlag = HomeDao.CampaignLatestDate.CompareTo(latestTimeStr);
        }

        // A profile image flag equal to 1 is enough to show the badge.
        imageFlag = HomeDao.ProfileImageBadgeFlag;

        //フラグによる表示対応
        if (newsPopupFlag == FLAG_ON || campaignFlag == FLAG_ON || imageFlag == FLAG_ON)
        {
            // The badge shows when any one of the three flags equals 1.
            mInfoBadge.gameObject.SetActive(true);
        }
        else
        {
            mInfoBadge.gameObject.SetActive(false);
        }
    }
	
    /// <summary>
    /// チャレンジバッジの制御
    /// </summary>
    public void SetChallengeBadge()
    {
        //チャレンジバッジの制御
        mChallengeBadge.gameObject.SetActive(SessionData.Get<bool>(SessionDataKey.FOOTER_CHALLENGE_BADGE_FLAG));

        //チャレンジクリアのバッジ制御
        if (SessionData.Get<int>(SessionDataKey.FOOTER_CHALLENGE_CLEAR_COUNT) == 0)
        {
            //0件の場合は非表示
            mChallengeClearBadge.gameObject.SetActive(false);
        }
        else
        {
            // The count is read from SessionData a second time. Any nonzero value, including a
            // negative one, is written to the child Label and shown; a count of 3 displays "3".
            mChallengeClearBadge.transform.Find("Label").GetComponent<UILabel>().text =
                SessionData.Get<int>(SessionDataKey.FOOTER_CHALLENGE_CLEAR_COUNT).ToString();
            mChallengeClearBadge.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// チャレンジカウント無料・年齢確認バッジの制御
    /// </summary>
    public void SetVipBadge()
    {
        // Badge priority: your-birthday balloon, then his-birthday balloon, then the trial badge,
        // then the VIP badge. The compel message badge is set after all branches.
        if(HomeDao.YourBdMessageFlag == FLAG_ON)
        {
            // The session key defaults to true, so the balloon shows until that key is set to
            // false. When it is hidden, the other badges keep whatever state they had.
            mYourBirthdayMessageBallon.gameObject.SetActive(SessionData.Get<bool>(SessionDataKey.FOOTER_YOUR_BIRTHDAY_MESSAGE_FLAG, true));
            // An active balloon hides the other three badges, so only one appears on the VIP
            // button.
            if (mYourBirthdayMessageBallon.gameObject.activeSelf)
            {
                mHisBirthdayMessageBallon.gameObject.SetActive(false);
                mTrialBadge.gameObject.SetActive(false);
                mVipBadge.gameObject.SetActive(false);
            }
        }
        else if(HomeDao.HisBdMessageFlag == FLAG_ON)
        {
            // If the your-birthday balloon is still active from an earlier frame, the his-birthday
            // balloon is left as it was.
            if (!mYourBirthdayMessageBallon.gameObject.activeSelf)
            {
                mHisBirthdayMessageBallon.gameObject.SetActive(SessionData.Get<bool>(SessionDataKey.FOOTER_HIS_BIRTHDAY_MESSAGE_FLAG, true));
            }
            // Hides the trial and VIP badges while this balloon is showing.
            if (mHisBirthdayMessageBallon.gameObject.activeSelf)
            {
                mTrialBadge.gameObject.SetActive(false);
                mVipBadge.gameObject.SetActive(false);
            }
        }
        else
        {
            // Show TRIAL BANNER if id is not 0
            if(HomeDao.TrialId != 0)
            {
                // The trial badge stays hidden when the stored id text equals the current TrialId,
                // which means this trial has already been recorded.
                if (VCPermanentData.HasKeyAndNullOrEmptyCheck("MYROOM_TRIAL_BADGE_FLAG")
                   && VCPermanentData.GetData("MYROOM_TRIAL_BADGE_FLAG") == HomeDao.TrialId.ToString())
                {
                    mTrialBadge.gameObject.SetActive(false);
                }
                else
                {
                    // On VoteHomeScene the trial badge is hidden when the NO_POPUP_WEBVIW session
                    // int equals 1. On every other scene it is shown.
                    if (SceneManager.GetActiveScene().name == SceneName.VoteHomeScene.ToString())
                    {
                        if (SessionData.Get<int>(SessionDataKey.NO_POPUP_WEBVIW, 0) != FLAG_ON)
                        {
                            mTrialBadge.gameObject.SetActive(true);
                        }
                        else
                            mTrialBadge.gameObject.SetActive(false);
                    }
                    else
                    {
                        mTrialBadge.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                // A TrialId of 0 means there is no trial, and the badge is hidden.
                mTrialBadge.gameObject.SetActive(false);
            }

            // TRIALが表示されていない時だけ表示する
            if (!mTrialBadge.gameObject.activeSelf)
            {
                // The VIP badge needs the free gacha flag, an install type other than 1, and the
                // session flag, which defaults to true.
                if (HomeDao.FreeGachaFlag && UserDao.userInstallType != 1)
                {
                    mVipBadge.gameObject.SetActive(SessionData.Get<bool>(SessionDataKey.FOOTER_GACHA_FREE_FLAG, true));
                }
                else
                {
                    mVipBadge.gameObject.SetActive(false);
                }
            }
            else
            {
                // The trial badge takes priority over the VIP badge.
                mVipBadge.gameObject.SetActive(false);
            }

            // Neither birthday flag is 1 in this branch, so both balloons are cleared.
            mYourBirthdayMessageBallon.gameObject.SetActive(false);
            mHisBirthdayMessageBallon.gameObject.SetActive(false);
        }

        // Runs whatever the birthday and trial state is.
        if (HomeDao.NormalMessageFlag == FLAG_ON) mComepelMessageBadge.gameObject.SetActive(true);
        else mComepelMessageBadge.gameObject.SetActive(false);
    }

    /// <summary>
    /// シーン名の変更
    /// </summary>
    /// <param name="sceneName"></param>
    public void SetSceneName(string sceneName)
	{
		// 空文字保存
		if (string.IsNullOrEmpty(sceneName))
		{
			// Null and empty input both store an empty string, so the label never receives null.
			mSceneName = string.Empty;
		}
		// シーン名保存
		else
		{
			mSceneName = sceneName;
		}

		// ラベルが存在する場合のみ表示を変更する
		if (mSceneNameLabel != null)
		{
			// Before Awake the label is still null. The stored name is then applied when Awake
			// assigns the label.
			mSceneNameLabel.text = mSceneName;
		}
	}

	/// <summary>
	/// フッターボタン選択状態の変更
	/// </summary>
	/// <param name="footerButtonType">
	/// 変更対象のフッターボタンタイプ
	/// </param>
	public void SetSelectedFooterButton(SelectedFooterButtonType buttonType)
	{
		// HOMEボタンを選択可能に
		transform.Find("Footer/HomeButton").GetComponent<UIButton>().isEnabled =
			(buttonType != SelectedFooterButtonType.HOME);
		// チャレンジボタンを選択可能に
		transform.Find("Footer/ChallengeButton").GetComponent<UIButton>().isEnabled =
			(buttonType != SelectedFooterButtonType.CHALLENGE);
		// 本棚ボタンを選択可能に
		transform.Find("Footer/BookshelfButton").GetComponent<UIButton>().isEnabled =
			(buttonType != SelectedFooterButtonType.BOOKSHELF);
		// マイルームボタンを選択可能に
		transform.Find("Footer/VipButton").GetComponent<UIButton>().isEnabled =
			(buttonType != SelectedFooterButtonType.MYROOM);
		// マイページボタンを選択可能に
		transform.Find("Footer/MypageButton").GetComponent<UIButton>().isEnabled =
			(buttonType != SelectedFooterButtonType.MYPAGE);
	}

	/// <summary>
	/// ボタン押下処理：ホーム画面遷移
	/// </summary>
	public void OnHomeButton()
	{
        // The session gacha id defaults to 0. When it is nonzero and the helper agrees, the bonus
        // chance popup opens and the scene does not change on this press.
        int gachaSceneGachaId = SessionData.Get<int>(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, 0);
        // ガチャ画面から遷移してきた場合はボーナスチャンス獲得ポップアップを表示
        if (gachaSceneGachaId != 0 && gachaHelper.CheckShowBonusChancePopup())
        {
            gachaHelper.ShowBonusChancePopup(gachaSceneGachaId);
            return;
        }

        // The load runs as a coroutine on this component, so it depends on this object staying
        // active while it runs.
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
	}

    /// <summary>
    /// ボタン押下処理：検索画面遷移
    /// </summary>
    public void OnListButton()
    {

        // No bonus chance check is made for the search screen.
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
    }

	/// <summary>
	/// ボタン押下処理：本棚トップ画面遷移
	/// </summary>
	public void OnBookshelfButton()
	{
        // Same bonus chance check as OnHomeButton, made before loading the bookshelf scene.
        int gachaSceneGachaId = SessionData.Get<int>(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, 0);
        // ガチャ画面から遷移してきた場合はボーナスチャンス獲得ポップアップを表示
        if (gachaSceneGachaId != 0 && gachaHelper.CheckShowBonusChancePopup())
        {
            gachaHelper.ShowBonusChancePopup(gachaSceneGachaId);
            return;
        }

        // Reached only when there is no gacha id or the helper declines to show its popup.
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.BookshelfScene));
	}

	/// <summary>
	/// ボタン押下処理：マイページ画面遷移
	/// </summary>
	public void OnMypageButton()
	{
        // Same bonus chance check as OnHomeButton, made before loading the my page scene.
        int gachaSceneGachaId = SessionData.Get<int>(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, 0);
        //ガチャ画面から遷移してきた場合はボーナスチャンス獲得ポップアップを表示
        if (gachaSceneGachaId != 0 && gachaHelper.CheckShowBonusChancePopup())
        {
            gachaHelper.ShowBonusChancePopup(gachaSceneGachaId);
            return;
        }

        StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyPageScene));
	}

	/// <summary>
	/// ボタン押下処理：マイルーム画面遷移
	/// </summary>
	public void OnVipButton()
	{
    // Goes straight to MyRoomScene with no bonus chance check.
    StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
  }

	/// <summary>
	/// ボタン押下処理：チャレンジ画面へ遷移
	/// </summary>
	public void OnChallengeButton()
	{
        //チャレンジ画面の起動
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ChallengePopup"), null);
      		
        //ガチャ画面経由の場合は、チャレンジアイコンのデータによる
        bool _flag = false;
        // The challenge popup has already opened above. The badge bookkeeping below runs only when
        // the session scene is HomeScene, which is also the default.
        if (SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene) == SceneName.HomeScene)
        {
            if (!string.IsNullOrEmpty(HomeDao.ChallengeStartDate))
            {
                // Throws on unparsable text. Empty or null text maps to a null date instead.
                challengeStartDate = DateTime.Parse(HomeDao.ChallengeStartDate);
            }
            else
            {
                challengeStartDate = null;
            }
            // A null nullable date's ToString returns an empty string, so a missing date is stored
            // as empty text.
            VCPermanentData.SetData("CHALLENGE_START_DATE", challengeStartDate.ToString());
            // The badge is kept only when spins remain and the roulette popup is still due.
            // Otherwise it is cleared below.
            if (UserDao.RouletteRemainingCount > 0)
            {
                if (VCPermanentData.HasKeyAndNullOrEmptyCheck("REWARD_ROULETTE_POPUP_FLAG"))
                {
                    // A stored "0" keeps the badge only once the calendar day has changed since
                    // REWARD_ROULETTE_DATE.
                    if (VCPermanentData.GetData("REWARD_ROULETTE_POPUP_FLAG") == "0")
                    {
                        // NowTimeStamp is taken as seconds since the Unix epoch and converted to
                        // device local time.
                        DateTime timestamp = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(HomeDao.NowTimeStamp).ToLocalTime();
                        DateTime registTime = DateTime.Parse(VCPermanentData.GetData("REWARD_ROULETTE_DATE"));
                        // Compares calendar dates only. A registration late yesterday against a
                        // time early today sets the flag.
                        if (timestamp.Date > registTime.Date)
                        {
                            _flag = true;
                        }
                    }
                }
                else
                {
                    // With no popup flag stored, the badge is kept.
                    _flag = true;
                }
            }

            if (!_flag)
            {
                // Clearing the session flag hides the challenge badge on the next Update through
                // SetChallengeBadge.
                SessionData.Set<bool>(SessionDataKey.FOOTER_CHALLENGE_BADGE_FLAG, false);
            }
        }
    }
	
	/// <summary>
	/// ボタン押下処理:ポイント押下
	/// </summary>
	public void OnPointClick()
	{
        // The tab is written to SessionData before the popup is created.
        SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.POINT);

		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"), null);
	}

	/// <summary>
	/// ボタン押下処理:回復の泉押下
	/// </summary>
	public void OnHeartClick()
	{
        // Same as OnPointClick, but with the heart tab selected.
        SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.HEART);

		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"), null);
	}

    /// <summary>
    /// ぼたん押下処理:よみほチケット押下
    /// </summary>
    public void OnUnlimitedTicketClick()
    {
       // UnlimitedTicketInfo is dereferenced without a null check, so this handler expects ticket
       // info to exist.
       GameObject obj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/UnlimitedTicketPopup"), null);
        obj.GetComponent<UnlimitedTicketPopup>().ShowUnlimitedTicketPopup(UserDao.UnlimitedTicketInfo.UnlimitedTicketId);


        // チュートリアル制御
        GameObject tutorialPanel = transform.Find("UnlimitedTicketTutorialPanel").gameObject;
        // Tapping the ticket while its first-use tutorial is showing closes that tutorial and
        // records it as seen.
        if (tutorialPanel.activeSelf)
        {
            //よみほチケット利用時のチュートリアルが終了しったをを返します
            ShowUnlimitedTicketTutorialFinish();
        }

        
        // Runs after the popup is opened above, because it finds that popup with FindObjectOfType.
        ShowUnlimitedTIcketListTutorial();
        
    }

    /// <summary>
    /// 初回チュートリアルの開始
    /// </summary>
    public void ShowTutorialInfo()
    {
        //ホーム画面の起動のみ
        if (SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene) == SceneName.HomeScene)
        {
            // Runs on the home scene only. A pending first-launch tutorial goes through the intro
            // or title list; otherwise the footer tutorial chain starts.
            bool is_first_launch_app = UserDao.GetDtoTutoriaDisplay(TutorialType.FirstLaunchApp, 0);
            if(is_first_launch_app == true)
            {
                //本棚一覧のチュートリアル表示
                if (UserDao.UserInstallType == 2)
                {
                    // Install type 2 skips the intro panel and goes straight to the title list
                    // tutorial.
                    ShowTutorialTitleList();
                }
                else
                {
                    // When the intro closes, the title list tutorial opens and FirstLaunchApp is
                    // recorded as seen.
                    GameObject tutorialIntroPanel = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Panel/Tutorial/TutorialIntroPanel"), () =>
                    {
                        //本棚一覧のチュートリアル表示
                        ShowTutorialTitleList();        
                        // FirstLaunchApp is recorded here and again when the title list tutorial
                        // closes.
                        StartCoroutine(TutorialUpdateDao.Using(TutorialType.FirstLaunchApp, true, 0));
                    });
                    // The intro panel is shown starting from page 0.
                    tutorialIntroPanel.GetComponent<TutorialIntroPanel>().ShowPopup(0);
                }
            }
            else
            {
                // Without a first-launch tutorial, control goes to the footer tutorial chain.
                StartCoroutine(ShowTutorial());
            }
        }
    }

    /// <summary>
    /// 本棚画面チュートリアルの表示
    /// </summary>
    public void ShowTutorialTitleList()
    {
        // FirstLaunchApp is recorded as seen when this panel closes.
        GameObject SelectStoryTutorialPanel = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Panel/Tutorial/SelectStoryTutorialPanel"), () =>
        {
            StartCoroutine(TutorialUpdateDao.Using(TutorialType.FirstLaunchApp, true, 0));
        });

        // Starts at once, without waiting for the tutorial panel to close.
        StartCoroutine(VCDeviceCheck.StartUpdate(null));
    }

    /// <summary>
    /// こうこのチュートリアまとめ
    /// </summary>
    /// <returns></returns>
    public  IEnumerator ShowTutorial()
    {
            //ホーム画面の起動のみ
            if (SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene) == SceneName.HomeScene)
            {
                // Reads every tutorial condition first. The branches below then pick exactly one,
                // in priority order: title button, beginner item, mission, VIP button, reading
                // story.
                bool isTitleBtnTutorial = UserDao.GetDtoTutoriaDisplay(TutorialType.FooterTitleListButton, 0);
                bool isMissionTutorial = UserDao.GetDtoTutoriaDisplay(TutorialType.MissionFirstTime, 0);
                bool isReadingTutorial = false;
                bool isVipBtnTutorial = false;
                int isBeginnerTutorial = 0;
                if (VCPermanentData.HasKeyAndNullOrEmptyCheck("LIMITED_ITEM_BEGINNER"))
                {
                    // Convert.ToInt32 throws on non-numeric stored text. A nonzero value selects
                    // the beginner branch.
                    isBeginnerTutorial = Convert.ToInt32(VCPermanentData.GetData("LIMITED_ITEM_BEGINNER"));
                }


                // The VIP button tutorial is considered only after at least one month of
                // subscription.
                if (1 <= UserDao.SubscriptionContinuedMonths)
                {
                    isVipBtnTutorial = UserDao.GetDtoTutoriaDisplay(TutorialType.FooterVipButton, 0);
                }

                var isPurchase = UserDao.isPurchase();

                // Convert.ToInt32(true) is 1, so this matches a stored "1".
                if (VCPermanentData.GetData("READING_STORY_FLAG") == Convert.ToInt32(true).ToString())
                {
                    isReadingTutorial = UserDao.GetDtoTutoriaDisplay(TutorialType.ReadingStory, 0);
                }

                // One panel is shared by every branch. Each branch switches on only its own
                // message label.
                GameObject TutorialPanel = transform.Find("TutorialPanel").gameObject;

            // Only install type 1 shows anything in this branch, but every user reaching it is
            // recorded as seen.
            if (isTitleBtnTutorial)
            {
                //無料ユーザの場合は、強制フラグ追加してもトークがスキップされるので、強制的に探すボタンの説明のみ表示スルようにする
                if (UserDao.userInstallType == 1)
                {
                    TutorialPanel.SetActive(true);
                    TutorialPanel.transform.Find("Background").
                    gameObject.GetComponent<UIButton>().enabled = false;
                    TutorialPanel.transform.Find("MessageLabel1").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("MessageLabel2").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("MessageLabel3").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("MessageLabel4").gameObject.SetActive(true);
                    TutorialPanel.transform.Find("MessageLabel5").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("MessageLabel6").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("BeginnerItemMessageLabel").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("MessageLabel4/Label").GetComponent<UILabel>().text = Message.TutorialMessage14;

                    Transform tutorialMask = transform.Find("TutorialMask2");
                    tutorialMask.gameObject.SetActive(true);
                    // Places the highlight mask at local x -96, y 120, keeping its z.
                    SetLocalPosition(tutorialMask, -96, 120);

                }

                //見たフラグをたてる
                StartCoroutine(TutorialUpdateDao.Using(TutorialType.FooterTitleListButton, true, 0));
            }
            else if (Convert.ToBoolean(isBeginnerTutorial))
            {
                TutorialPanel.SetActive(true);
                TutorialPanel.transform.Find("MessageLabel1").gameObject.SetActive(false);
                TutorialPanel.transform.Find("MessageLabel2").gameObject.SetActive(false);
                TutorialPanel.transform.Find("MessageLabel3").gameObject.SetActive(false);
                TutorialPanel.transform.Find("MessageLabel4").gameObject.SetActive(false);
                TutorialPanel.transform.Find("MessageLabel5").gameObject.SetActive(false);
                TutorialPanel.transform.Find("MessageLabel6").gameObject.SetActive(false);
                TutorialPanel.transform.Find("BeginnerItemMessageLabel").gameObject.SetActive(true);
                TutorialPanel.transform.Find("BeginnerItemMessageLabel/Label").GetComponent<UILabel>().text = Message.TutorialMessage26;

                Transform tutorialMask = transform.Find("BeginnerItemTutorialMask");
                tutorialMask.gameObject.SetActive(true);
                // y is 270 + 130 = 400.
                SetLocalPosition(tutorialMask, 135, 270 + 130);

                isBeginnerTutorial = 0;
                // Storing "0" makes the beginner item tutorial run once.
                VCPermanentData.SetData("LIMITED_ITEM_BEGINNER", isBeginnerTutorial.ToString());

                // Polls every frame until this label's own active flag is cleared. activeSelf
                // ignores the parent, so hiding TutorialPanel alone does not end the wait, but a
                // later ShowTutorial run that turns this label off does.
                while (true == TutorialPanel.transform.Find("BeginnerItemMessageLabel").gameObject.activeSelf)
                {
                    yield return null;
                }            
            }
            else if (isMissionTutorial)
                {
                    TutorialPanel.SetActive(true);
                    TutorialPanel.transform.Find("MessageLabel1").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("MessageLabel2").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("MessageLabel3").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("MessageLabel4").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("MessageLabel5").gameObject.SetActive(true);
                    TutorialPanel.transform.Find("MessageLabel6").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("BeginnerItemMessageLabel").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("MessageLabel5/Label").GetComponent<UILabel>().text = Message.TutorialMessage25;

                    Transform tutorialMask = transform.Find("TutorialMask");
                    tutorialMask.gameObject.SetActive(true);
                    // y is -350 - 40 = -390, the footer row. x picks the button.
                    SetLocalPosition(tutorialMask, -96, -350 - 40);
                    //見たフラグをたてる
                    StartCoroutine(TutorialUpdateDao.Using(TutorialType.MissionFirstTime, true, 0));

                    // Waits on MessageLabel5's own active flag, in the same way as the beginner
                    // wait.
                    while (true == TutorialPanel.transform.Find("MessageLabel5").gameObject.activeSelf)
                    {
                        yield return null;
                    }
                }
                else if (isVipBtnTutorial)
                {
                    TutorialPanel.SetActive(true);
                    TutorialPanel.transform.Find("MessageLabel1").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("MessageLabel2").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("MessageLabel3").gameObject.SetActive(true);
                    TutorialPanel.transform.Find("MessageLabel4").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("MessageLabel5").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("MessageLabel6").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("BeginnerItemMessageLabel").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("MessageLabel3/Label").GetComponent<UILabel>().text = Message.TutorialMessage3;

                    Transform tutorialMask = transform.Find("TutorialMask");
                    tutorialMask.gameObject.SetActive(true);
                    // The VIP mask sits at x -192 on the footer row. This branch does not wait
                    // afterwards.
                    SetLocalPosition(tutorialMask, -192, -350 - 40);
                    //見たフラグをたてる
                    StartCoroutine(TutorialUpdateDao.Using(TutorialType.FooterVipButton, true, 0));
                }
                else if(isReadingTutorial)
                {
                    TutorialPanel.SetActive(true);
                    TutorialPanel.transform.Find("MessageLabel1").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("MessageLabel2").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("MessageLabel3").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("MessageLabel4").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("MessageLabel5").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("MessageLabel6").gameObject.SetActive(true);
                    TutorialPanel.transform.Find("BeginnerItemMessageLabel").gameObject.SetActive(false);
                    TutorialPanel.transform.Find("MessageLabel6/Label").GetComponent<UILabel>().text = Message.TutorialMessage28;

                    Transform tutorialMask = transform.Find("TutorialMask6");
                    tutorialMask.gameObject.SetActive(true);
                    // The reading story mask sits at x 96 on the footer row.
                    SetLocalPosition(tutorialMask, 96, -350 - 40);
                    //見たフラグをたてる
                    StartCoroutine(TutorialUpdateDao.Using(TutorialType.ReadingStory, true, 0));

                    // Waits on MessageLabel6 in the same way as the other waiting branches.
                    while (true == TutorialPanel.transform.Find("MessageLabel6").gameObject.activeSelf)
                    {
                        yield return null;
                    }
                }
                else
                {
                    // When no tutorial is pending, the panel is hidden and the chain ends.
                    TutorialPanel.SetActive(false);
                }
            }
    }

    /// <summary>
    /// チュートリアルを終了
    /// </summary>
    public void OntapTutorialBackground()
    {
        //フッターチュートリアル
        GameObject TutorialPanel = transform.Find("TutorialPanel").gameObject;
        // Hides the panel and the masks used by the background-tap branches. TutorialMask2 and
        // TutorialMask3 are handled elsewhere.
        TutorialPanel.SetActive(false);
        Transform tutorialMask = transform.Find("TutorialMask");
        tutorialMask.gameObject.SetActive(false);
        Transform beginnerTutorialMask = transform.Find("BeginnerItemTutorialMask");
        beginnerTutorialMask.gameObject.SetActive(false);

        Transform tutorialMask5 = transform.Find("TutorialMask5");
        tutorialMask5.gameObject.SetActive(false);

        Transform tutorialMask6 = transform.Find("TutorialMask6");
        tutorialMask6.gameObject.SetActive(false);
        // Startup popups open until OpenPopup reaches the last entry and sets this flag to true.
        if (SessionData.Get<bool>(SessionDataKey.STARTUPOPUP_FLAG) == false)
        {
            OpenPopup();
        }
        // Reruns the chain, which picks the next branch whose condition still holds.
        StartCoroutine(ShowTutorial());
        
        // Needs a HomeSceneController in the scene. This field is null when Awake found none.
        homeSceneController.ShowScrollBar();
    }

    /// <summary>
    /// チュートリアルを終了
    /// </summary>
    public void OntapTutorialFreeBanner()
    {
        //フッターチュートリアル
        GameObject TutorialPanel = transform.Find("TutorialPanel").gameObject;
        // Undoes the disabled background tap set for install type 1 in ShowTutorial.
        TutorialPanel.transform.Find("Background").
        gameObject.GetComponent<UIButton>().enabled = true;
        TutorialPanel.SetActive(false);
        Transform tutorialMask = transform.Find("TutorialMask2");
        tutorialMask.gameObject.SetActive(false);
    }

    void SetLocalPosition(Transform t, float x, float y)
    {
        // Only x and y are replaced. z is kept from the current local position.
        Vector3 position = t.localPosition;
        position.x = x;
        position.y = y;
        t.localPosition = position;
    }

    #region よみほチケット用のチュートリアル

    public void ShowUnlitedTicketTutorial()
    {
        // Shows the first-use ticket tutorial only while a ticket is in use. With no info or
        // another status, both panels keep their current state.
        bool isTutorial = UserDao.GetDtoTutoriaDisplay(TutorialType.UseUnlimitedTicketFirstTime, 0);

        GameObject tutorialMaskPanel = transform.Find("TutorialMask3").gameObject;
       
        GameObject tutorialPanel = transform.Find("UnlimitedTicketTutorialPanel").gameObject;

        if (UserDao.UnlimitedTicketInfo != null)
        {
            if (UserDao.UnlimitedTicketInfo.TicketUseStatus == 1)
            {
                if (isTutorial)
                {
                    tutorialMaskPanel.SetActive(true);
                    tutorialPanel.SetActive(true);
                    tutorialPanel.transform.Find("MessageLabel1").gameObject.SetActive(true);
                    // The message text comes from Message and is written each time the tutorial is
                    // shown.
                    tutorialPanel.transform.Find("MessageLabel1/Label").GetComponent<UILabel>().text = Message.TutorialMessage19;
                }
                else
                {
                    tutorialMaskPanel.SetActive(false);
                    tutorialPanel.SetActive(false);
                }
            }
        }
    }

    public void ShowUnlimitedTicketTutorialFinish()
    {
        // Hides the panel and the mask, then records the tutorial as seen.
        transform.Find("UnlimitedTicketTutorialPanel").gameObject.SetActive(false);
        transform.Find("TutorialMask3").gameObject.SetActive(false);
        StartCoroutine(TutorialUpdateDao.Using(TutorialType.UseUnlimitedTicketFirstTime, true, 0));
    }

    /// <summary>
    /// よみほチケットのガチャ情報みるよ
    /// </summary>
    public void ShowUnlimitedTIcketListTutorial()
    {
        bool isTutorial = UserDao.GetDtoTutoriaDisplay(TutorialType.UnlimitedTicketListFirstTime, 0);
        // Needs an active UnlimitedTicketPopup, which OnUnlimitedTicketClick opens just before
        // calling this.
        UnlimitedTicketPopup ob =  FindObjectOfType<UnlimitedTicketPopup>();

        GameObject tutorialPanel = ob.gameObject.transform.Find("TutorialPanel").gameObject;

        GameObject tutorialMaskPanel = ob.gameObject.transform.Find("TutorialMask").gameObject;

        GameObject tutorialButtonPanel = ob.gameObject.transform.Find("TutorialButtonPanel").gameObject;

        // Bound by method name, so this string must match the name of the finish method below.
        EventDelegate eventDelegate = new EventDelegate(this, "ShowUnlimitedTicketListTutorialFinish");

        if (UserDao.UnlimitedTicketInfo != null)
        {
            if (UserDao.UnlimitedTicketInfo.TicketUseStatus == 1)
            {
                if (isTutorial)
                {
                    tutorialMaskPanel.SetActive(true);
                    tutorialButtonPanel.SetActive(true);
                    tutorialPanel.SetActive(true);
                    tutorialPanel.transform.Find("MessageLabel").gameObject.SetActive(true);
                    tutorialPanel.transform.Find("MessageLabel/Label").GetComponent<UILabel>().text = Message.TutorialMessage20;
                    // Appends the delegate to the background button's onClick list each time this
                    // branch runs.
                    tutorialButtonPanel.transform.Find("Background").GetComponent<UIButton>().onClick.Add(eventDelegate);
                }
                else
                {
                    tutorialMaskPanel.SetActive(false);
                    tutorialButtonPanel.SetActive(false);
                    tutorialPanel.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Finds the popup again, closes its three tutorial panels, and records the list tutorial as
    /// seen.
    /// </summary>
    public void ShowUnlimitedTicketListTutorialFinish()
    {
        UnlimitedTicketPopup ob = FindObjectOfType<UnlimitedTicketPopup>();
        ob.gameObject.transform.Find("TutorialButtonPanel").gameObject.SetActive(false);
        ob.gameObject.transform.Find("TutorialMask").gameObject.SetActive(false);
        ob.gameObject.transform.Find("TutorialPanel").gameObject.SetActive(false);
        StartCoroutine(TutorialUpdateDao.Using(TutorialType.UnlimitedTicketListFirstTime, true, 0));
    }

    #endregion

    #region 起動時ポップアップ

        /// <summary>
        /// 起動時ポップアップ
        /// </summary>
        void OpenPopup()
        {
            // Walks the startup popups one at a time. Each popup's close callback advances num and
            // calls this method again.
            if (HomeDao.MStartupPopupDao == null) return;
            //起動時ポップアップの数だけ呼び出し
            IList<MStartupPopupDto> data = HomeDao.MStartupPopupDao.GetDtoList();
            if (data == null) return;
            // The flag is set as the last entry is reached. With 3 entries, indexes 0 and 1 are
            // shown, the flag is set at index 2, and after the last popup closes num becomes 3 and
            // nothing more happens. An empty list never sets the flag.
            if (this.num == data.Count - 1)
            {
                SessionData.Set<bool>(SessionDataKey.STARTUPOPUP_FLAG, true);
            }
            // num equal to Count means the whole list has been walked.
            if (this.num != data.Count)
            {
                if (VCPermanentData.HasKeyAndNullOrEmptyCheck(string.Format("STARTUP_POPUP_DATA_{0}", data[this.num].StartupPopupId)))
                {
                    string storedData = VCPermanentData.GetData(string.Format("STARTUP_POPUP_DATA_{0}", data[this.num].StartupPopupId));
                    // The stored value is the Unix seconds of the last display, converted to local
                    // time.
                    DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(Convert.ToInt32(storedData)).ToLocalTime();
                    DateTime now = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(HomeDao.NowTimeStamp).ToLocalTime();
                    // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                    // number. A display 90 minutes ago gives 1.5 hours, which becomes 2, so a
                    // DisplayInterval of 2 shows it again.
                    int difference = Convert.ToInt32((now - startTime).TotalHours);
                    if (difference >= data[this.num].DisplayInterval)
                    {
                        // The next entry is handled only after this popup closes.
                        GameObject webViewPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), () =>
                        {
                            this.num++;
                            OpenPopup();
                        });
                    webViewPopup.GetComponent<WebViewPopup>().SetUrl(data[this.num].Url);
                        // Records the current timestamp so the interval restarts from now.
                        VCPermanentData.SetData(string.Format("STARTUP_POPUP_DATA_{0}", data[this.num].StartupPopupId), HomeDao.NowTimeStamp.ToString());
                    }
                    else
                    {
                        // Entries that are not yet due are skipped at once by recursing with the
                        // next index.
                        this.num++;
                        OpenPopup();
                    }
                }
                else
                {
                    // An entry with no stored timestamp has never been shown, so it is shown right
                    // away.
                    GameObject webViewPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), () =>
                    {
                        this.num++;
                        OpenPopup();
                    });
                    webViewPopup.GetComponent<WebViewPopup>().SetUrl(data[this.num].Url);
                    VCPermanentData.SetData(string.Format("STARTUP_POPUP_DATA_{0}", data[this.num].StartupPopupId), HomeDao.NowTimeStamp.ToString());
                }
            }
        }
        #endregion

        #region 背景のバナー取ってきて今の色をセットします
        public void SetColor()
        {
        // skin_color falls back to a fixed hex value. The parsed color goes to every element
        // below.
        var color = new Color();
        ColorUtility.TryParseHtmlString(PlayerPrefs.GetString("skin_color","#bcaf75"), out color);
        // With no skin_bg_name stored, this loads Common/header_footer_bg_1 from
        // ImageType.DEFAULT.
        transform.Find("Header").GetComponent<UITexture>().mainTexture = Resources.Load("Common/header_footer_bg_" + PlayerPrefs.GetInt("skin_bg_name",(int)ImageType.DEFAULT)) as Texture;
        transform.Find("Footer").GetComponent<UITexture>().mainTexture = Resources.Load("Common/header_footer_bg_" + PlayerPrefs.GetInt("skin_bg_name",(int)ImageType.DEFAULT)) as Texture;
        transform.Find("Header/CampaignButton").GetComponent<UISprite>().color = color;
        transform.Find("Header/CampaignButton").GetComponent<UIButton>().hover = color;
        transform.Find("Header/CampaignButton").GetComponent<UIButton>().disabledColor = color;
        transform.Find("Header/CampaignButton").GetComponent<UIButton>().pressed = color;
        transform.Find("Header/CampaignButton").GetComponent<UIButton>().defaultColor = color;
        transform.Find("Header/SceneNameLabel").GetComponent<UILabel>().color = color;
        transform.Find("CampaignPanel/Header").GetComponent<UITexture>().mainTexture = Resources.Load("Common/header_footer_bg_"+ PlayerPrefs.GetInt("skin_bg_name",(int)ImageType.DEFAULT)) as Texture;
        transform.Find("CampaignPanel/Header/NameLabel").GetComponent<UILabel>().color = color;
        transform.Find("CampaignPanel/Header/CampaignButton").GetComponent<UISprite>().color = color;
        transform.Find("CampaignPanel/Header/CampaignButton").GetComponent<UIButton>().hover = color;
        transform.Find("CampaignPanel/Header/CampaignButton").GetComponent<UIButton>().disabledColor = color;
        transform.Find("CampaignPanel/Header/CampaignButton").GetComponent<UIButton>().pressed = color;
        transform.Find("CampaignPanel/Header/CampaignButton").GetComponent<UIButton>().defaultColor = color;

        // Each footer button gets the same treatment through SetFooterColor.
        SetFooterColor(color, mFooter.Find("HomeButton"));
        SetFooterColor(color, mFooter.Find("ChallengeButton"));
        SetFooterColor(color, mFooter.Find("BookshelfButton"));
        SetFooterColor(color, mFooter.Find("VipButton"));
        SetFooterColor(color, mFooter.Find("MypageButton"));
        }

    /// <summary>
    /// Each button needs a Label child, a UISprite, a UIButton and a TweenColor. Giving the tween
    /// the same from and to color keeps the button at that color.
    /// </summary>
    public void  SetFooterColor(Color color,Transform name)
    {
        name.Find("Label").GetComponent<UILabel>().color = color;
        name.GetComponent<UISprite>().color = color;
        name.GetComponent<UIButton>().hover = color;
        name.GetComponent<UIButton>().pressed = color;
        name.GetComponent<UIButton>().disabledColor = color;
        name.GetComponent<UIButton>().defaultColor = color;
        name.GetComponent<TweenColor>().from = color;
        name.GetComponent<TweenColor>().to = color;
    }


    #endregion
}
