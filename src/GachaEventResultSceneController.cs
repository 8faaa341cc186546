/*
 * Runs the event gacha result screen. It reads the gacha id from session data and hands the drawn
 * items in GachaPlayDao to the effect controller. It drives a completion meter that starts at the
 * count held before this draw and rises as the effect reports items. When the effect finishes, the
 * skip button and tap blocker give way to the navigation buttons, and the replay button is shown
 * or hidden by whether every item is owned. The helper component added in Start shows the bonus
 * chance popups, so the handlers that use it rely on Start having run. The event BGM plays from a
 * local cache file, which is downloaded first when it is missing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using SolteDor;
using static SolteDor.VCSoundUtility;

/// <summary>
/// ガシャ結果画面
/// </summary>
public class GachaEventResultSceneController : MonoBehaviour 
{
    /// <summary>プレイ状態</summary>
    public enum PlayStatus
    {
        /// <summary>可能</summary>
        Possible,
        /// <summary>不足</summary>
        Shortage,
        /// <summary>期限切れ</summary>
        TermOut,
        /// <summary>コンプ済</summary>
        Completed,
        /// <summary>不可</summary>
        Impossible,
    }

    /// <summary>フラグON</summary>
	private const int FLAG_ON = 1;
    /// <summary>フラグOFF</summary>
	private const int FLAG_OFF = 0;

    /// <summary>演出コントローラー</summary>
	[SerializeField]
	private GachaResultEffectController effectController;
    /// <summary>メーターオブジェクト</summary>
	[SerializeField]
	private GameObject meterObject;
    /// <summary>消費オブジェクト</summary>
	[SerializeField]
	private GameObject gachaPlayButtonObject;
    /// <summary>イベントへボタンオブジェクト</summary>
    [SerializeField]
    private GameObject eventTopButtonObject;
    /// <summary>アイテム一覧ボタンのオブジェクト</summary>
    [SerializeField]
    private GameObject itemListButtonMask;
    /// <summary>アイテム一覧ボタン</summary>
    [SerializeField]
    private UIButton itemListButton;
    /// <summary>スキップボタン</summary>
    [SerializeField]
    private UIButton skipButton;
    /// <summary>消費オブジェクト</summary>
    [SerializeField]
    private GameObject effectObject;
    /// <summary>タッチブロックオブジェクト</summary>
    [SerializeField]
    private GameObject tapBlockObject;
    /// <summary>ガチャTopボタンのオブジェクト</summary>
    [SerializeField]
    private GameObject gachaTopButton;

    // アイテム一覧ボタンオブジェクトの中央座標
    private readonly Vector3 ItemListButtonCenterPosition = new Vector3(0, -312, 0);

    /// <summary>
    /// Sprite name put on the gacha top button in SetGachaPlayButton, only when the gacha is not
    /// yet complete.
    /// </summary>
    private string gachaTopBtnSprite = "vip_event_result_return_btn_en";

    /// <summary>白くなる演出か否か</summary>
	private bool squareFlag;
    /// <summary>ガチャ結果件前のアイテム件数</summary>
    private int beforeItemCount;

    /// <summary>ガチャID</summary>
    private int gachaSeriesId;
    /// <summary>
    /// Added as a component in Start, not assigned in the Inspector, so it is null until Start
    /// runs.
    /// </summary>
    private GachaEventHelper helper;
    /// <summary>BGMオプション</summary>
    private BGMOption option = new BGMOption();
    /// <summary>
    /// Set by the download callback in DownloadBgm when the download fails; playback after a
    /// download is skipped while it is true.
    /// </summary>
    private bool isDlError = false;


    #region life cycle
    private void Awake()
    {
        CommonSceneManager.AwakeScene(Message.GachaEventResultSceneName, SelectedFooterButtonType.MYROOM, true);

        // Logs a screen-view event for this scene; it runs as a coroutine, so Awake does not wait
        // for it.
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ScreenView, "GachaEventResultScene", string.Empty, string.Empty, string.Empty));

        // Gacha id used by the bonus chance checks and the exchange popup; a value of 0 makes both
        // button handlers skip the bonus chance popup.
        gachaSeriesId = SessionData.Get<int>(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID);

        // NGUI's EventDelegate.Set replaces any handlers already on the list, so skipping only
        // jumps the effect to its end, which then calls OnFinish.
        EventDelegate.Set(skipButton.onClick, () =>
        {
            effectController.SkipToFinish();
        });

        EventDelegate.Set(itemListButton.onClick, () =>
        {
            OnItemListButton();
        }
        );
        // Disabled until OnFinish, so the list scene cannot be opened while the draw effect is
        // still playing.
        itemListButton.isEnabled = false;
    }

    private void Start()
    {
        helper = this.gameObject.AddComponent<GachaEventHelper>();

        StartCoroutine(StartTask());
    }

    #endregion // lifecycle

    #region private method

    /// <summary>Update</summary>
    private void Update()
	{
    }

    private IEnumerator StartTask()
    {
        // 演出開始
        if (GachaPlayDao.GetItemInfoList != null && GachaPlayDao.GetItemInfoList.Count > 0)
        {
            /*
             * 獲得件数
             * 同じアイテムを複数持っていた場合は獲得件数から減算する
             */
            beforeItemCount = Mathf.Max(0, GachaPlayDao.GetCount - GachaPlayDao.GetItemInfoList.Count);
            // OnFinish, OnClickItemIcon and AddItemCount are passed as callbacks, so the effect
            // controller decides when the meter rises and when the buttons switch.
            effectController.Init(GachaPlayDao.GetItemInfoList, OnFinish, OnClickItemIcon, AddItemCount);
        }
        else
        {
            Debug.LogError("獲得アイテム情報が存在しない");
        }

        //コンプ状況ゲージ設定(初期値)
        SetCompleteStatus(beforeItemCount);
        SetBgm();

        // ホームボーナスポップアップ表示フラグ更新処理
        if (GachaPlayDao.BonusPopupDisplayFlag == 1)
        {
            // Clearing the DAO flag while setting the session flag passes the home bonus popup
            // request on only once.
            GachaPlayDao.BonusPopupDisplayFlag = 0;
            SessionData.Set(SessionDataKey.MYROOM_BONUS_POPUP_DISPLAY_FLAG, 1);
        }

        // Waits one frame after the setup above before the scene start and the bonus chance popup
        // coroutines begin.
        yield return null;

        // シーン開始
        StartCoroutine(CommonSceneManager.StartScene());
        StartCoroutine(helper.ShowBonusChancePopupSceneStart(gachaSeriesId));
    }

    public void OnFinish()
    {
        /*
         * OPアニメ終了時の処理。
         * スキップボタン活性から、イベントトップ遷移/ガチャ遷移ボタンを活性へ
         */
        skipButton.gameObject.SetActive(false);
        // Replaces the skip button with the event top button and removes the tap blocker so the
        // result buttons can be pressed.
        eventTopButtonObject.SetActive(true);
        tapBlockObject.SetActive(false);
        itemListButton.isEnabled = true;
        itemListButtonMask.SetActive(false);
        SetGachaPlayButton();
    }

    // アイテムアイコンクリック
    public void OnClickItemIcon(GetItemInfoDto gachaItemInfoDto)
    {
        int itemType = gachaItemInfoDto.ItemType;
        // Always true here, because every icon on this screen is an item that was just obtained.
        bool getFlag = true;
        string itemName = gachaItemInfoDto.ItemName;
        string itemDetail = gachaItemInfoDto.ItemDetails;
        string itemUrl = gachaItemInfoDto.GetItemImageUrl;
        int mgStoryId = gachaItemInfoDto.MGstoryId;
        string downloadFileUrl = gachaItemInfoDto.GetDownloadFileUrl;
        int rate = gachaItemInfoDto.Rate;
        int releasCharaId = gachaItemInfoDto.ReleasCharaId;
        bool releasCharaFlag = gachaItemInfoDto.MyroomReleasFlag;
        bool trialPlay = GachaPlayDao.MyroomTrialStatus;

        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaItemDetailPopup"), ()=>
        {
            // Runs when the detail popup closes, letting the helper decide from the item type
            // whether to show a bonus chance popup.
            helper.ShowBonusChancePopupItemClose(gachaSeriesId, getFlag, itemType);
        });
        
        popup.GetComponent<GachaItemDetailPopup>().ShowItemDetailPopup(itemType, getFlag, itemName, itemDetail, itemUrl, mgStoryId, downloadFileUrl, rate, releasCharaId, trialPlay, releasCharaFlag, true, GachaEventTopDao.GetMDto.BgmFileName);
    }

    //コンプリート状況の最新可能
    private void SetCompleteStatus(int itemCount)
    {
        int maxGetNum = GachaPlayDao.MaxGetCount;

        // ゲージ設定
        GameObject progressBar = meterObject.transform.Find("ProgressBar").gameObject;
        UISprite bar = progressBar.GetComponent<UISprite>();
        // Multiplying by 1f forces float division: 7 of 20 gives 0.35, whereas integer division
        // would give 0 for any count below the maximum.
        bar.fillAmount = itemCount * 1f / maxGetNum;

        // 数字部分設定
        string itemCountStr = itemCount.ToString();
        string maxItemStr = "/" + GachaPlayDao.MaxGetCount.ToString();
        meterObject.transform.Find("MeterNumber/GetLabel").GetComponent<UILabel>().text = itemCountStr;
        meterObject.transform.Find("MeterNumber/MaxLabel").GetComponent<UILabel>().text = maxItemStr;
    }

    // アイテムカウントをプラスする
    private void AddItemCount(int addCount)
    {
        // 獲得見込みのアイテム件数を盛る
        int getItemCount = beforeItemCount + addCount;

        // そののコンプ状況を設定いたします。
        SetCompleteStatus(getItemCount);
    }

    //もう一度引くボタン設定
    private void SetGachaPlayButton()
    {
        // Completion is judged from the totals in GachaPlayDao, not from the value the meter is
        // currently showing.
        if (GachaPlayDao.GetCount == GachaPlayDao.MaxGetCount)
        {
            //コンプリートしていたら、ガチャボタン非表示
            gachaPlayButtonObject.SetActive(false);
            effectObject.SetActive(false);
            // With the play button hidden, the item list button moves to the center position (0,
            // -312, 0).
            itemListButton.transform.localPosition = this.ItemListButtonCenterPosition;
        }
        else
        {
            // コンプしていないことが確定している場合
            // ガチャTopボタンのスプライトを変更
            this.gachaTopButton.GetComponent<UISprite>().spriteName = this.gachaTopBtnSprite;
            //ガチャヘ案内ボタン表示
            gachaTopButton.SetActive(true);


            int freeFlag = GachaPlayDao.FreePlayFlag;
            // Hidden first, so the free play label appears only when the free flag is on.
            gachaPlayButtonObject.transform.Find("FreeGachaObject").gameObject.SetActive(false);
            if (freeFlag == FLAG_ON)
            {
                //ガシャ無料回数があったら無料回数ガシャ表示
                gachaPlayButtonObject.transform.Find("FreeGachaObject/DiscountLabel").GetComponent<UILabel>().text = string.Format(Message.GachaEventDiscountFreePlay, GachaPlayDao.FreePlayCount.ToString());
                gachaPlayButtonObject.transform.Find("FreeGachaObject").gameObject.SetActive(true);
            }
            else if (GachaPlayDao.CouponFlag)
            {
                //ガシャ無料回数がなく、クーポン所持でチケットガシャ表示
                GameObject couponBalloon = gachaTopButton.transform.Find("CouponBalloon").gameObject;
                couponBalloon.transform.Find("Label").GetComponent<UILabel>().text = Message.GachaEventCouponBalloon;
                couponBalloon.SetActive(true);
            }
        }
    }
    #endregion // private method

    #region public method(inspector event method)

    /// <summary>
    /// ガシャTopボタン
    /// </summary>
    public void OnEventTopButton()
    {
        // If a bonus chance popup is due, it is shown instead of leaving the scene.
        if (gachaSeriesId != 0 && helper.CheckShowBonusChancePopup())
        {
            helper.ShowBonusChancePopup(gachaSeriesId);
        }
        else
        {
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
        }
    }
    /// <summary>
    /// ガシャボタン
    /// </summary>
    public void OnGachaPlayButton()
    {
        if (gachaSeriesId != 0 && helper.CheckShowBonusChancePopup())
        {
            helper.ShowBonusChancePopup(gachaSeriesId);
        }
        else
        {
            // 会員状態チェック
            if (UserDao.SubscriptionContinuedMonths > 0 || GachaPlayDao.MyroomTrialStatus || GachaPlayDao.FreePlayFlag == 1)
            {
                // 引き直せる
                int freeFlag = GachaPlayDao.FreePlayFlag;
                // A free play costs no hearts, so the check below then passes at any heart count;
                // otherwise, for example, a cost of 30 with 20 hearts opens the shortage message.
                int useHeartNumber = freeFlag != 1 ? GachaPlayDao.ExchangeHeartNumber : 0;

                if (UserDao.Heart >= useHeartNumber)
                {
                    // 交換ハートが足りている
                    GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaPlayExchangePopup"), null);
                    // The exchange popup is given the gacha id, the two constants 1 and 1, and the
                    // heart cost.
                    popup.GetComponent<GachaPlayExchangePopup>().ShowPopup(gachaSeriesId, 1, 1, useHeartNumber);
                }
                else
                {
                    // ハートが少ない場合
                    string msg = string.Format(Message.GachaEventLackHeart, useHeartNumber, UserDao.Heart);

                    MessagePopup.Format format = new MessagePopup.Format();
                    format.SetButton(Message.Yes, () => {
                        CommonPopupManager.ClosePopup();
                        //課金タブのハートを開く
                        SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.HEART);
                        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"), () =>
                        {
                            if (GachaPlayDao.BeginnerSetHeartStatusFlag)
                            {
                                GachaPlayDao.BeginnerSetHeartStatusFlag = false;
                            }
                            // Calling the handler again once the shop closes re-checks hearts, so
                            // a purchase leads straight on to the exchange popup.
                            OnGachaPlayButton();
                        });
                    }, Message.Close, () =>
                    {
                        CommonPopupManager.ClosePopup();
                    });
                    CommonPopupManager.ShowSmallPopupMessage(msg, null, 20, format, false, GachaPlayDao.BeginnerSetHeartStatusFlag, "[0e1438]");
                }
            }
            else
            {
                // 会員でないなら
                CommonPopupManager.ShowSmallPopupMessage(Message.GachaEventGachaOnlyMember, null, 20, null, false, false, "[0e1438]");
            }
        }
    }

    /// <summary>
    /// アイテムリスト一覧へ遷移
    /// </summary>
    public void OnItemListButton()
    {
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventItemListScene));
    }

    /// <summary>
    /// ガシャTop画面へ遷移
    /// </summary>
    public void OnGachaTopButton()
    {
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
    }


    /// <summary>
    /// 行数に達したら改行する。
    /// </summary>
    /// <returns>The new line text.</returns>
    /// <param name="text">Text.</param>
    /// <param name="offset">Offset.</param>
    private string AddNewLineText(string text, int offset = 20)
    {
        int start = 1;
        int limit = offset;
        string victim = text;
        string result = string.Empty;
        // Text no longer than offset is returned unchanged.
        if (victim.Length <= offset)
        {
            return victim;
        }
        for (int i = start; i <= victim.Length; i++)
        {
            result += victim[i - 1];
            // Example with offset 4: "abcdefghij" becomes "abcd\nefgh\nij", while "abcdefgh"
            // becomes "abcd\nefgh"; the length test stops a trailing newline from being added.
            if (i == limit && i != victim.Length)
            {
                result += "\n";
                limit += offset;
            }
        }
        return result;
    }
    #endregion // public method(inspector event method)

    #region BGM
    private void SetBgm()
    {
        // MyRoomDao.Bgm only controls whether music plays at all; the track played is always the
        // event master's BgmFileName.
        if (GachaEventTopDao.GetMDto == null || MyRoomDao.Bgm == null) { return; }

        if (!string.IsNullOrEmpty(GachaEventTopDao.GetMDto.BgmFileName) && !string.IsNullOrEmpty(MyRoomDao.Bgm))
        {
            PlaySetBgm(GachaEventTopDao.GetMDto.BgmFileName);
        }
    }

    private void PlaySetBgm(string bgmurl)
    {
        if (string.IsNullOrEmpty(bgmurl)) { return; }

        LocalBgmPlay(bgmurl);
    }

    public void LocalBgmPlay(string bgmurl)
    {
        // Only the part before the first "?" is used, so any query string is dropped from both the
        // cache path and the download name.
        List<string> keyList = StringUtility.StringToList(bgmurl, "?");
        string path = FileUtility.CACHE_TYPE.MyRoom + "/" + keyList[0];
        // The cache file sits under persistent data at Audio/BGM/, then the MyRoom cache type,
        // then the file name; VCSoundUtility.Play is passed only the part after BGM.
        string fullPath = $"{VCPlugin.GetPersistentDataPath()}/{"Audio"}/{SoundType.BGM}/{path}";

        if (File.Exists(fullPath))
        {
            option.isLoop = true;
            VCSoundUtility.Play(path, SoundType.BGM, option);
        }
        else
        {
            string url = MasterDao.SetPathUrl(keyList[0], MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
            // When the master gives no download URL for the name, nothing plays.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            StartCoroutine(DownloadBgm(keyList[0], fullPath));
        }
    }

    public IEnumerator DownloadBgm(string bgmurl, string fullPath)
    {
        string url = MasterDao.SetPathUrl(bgmurl, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
        string bgmPath = FileUtility.CACHE_TYPE.MyRoom + "/" + bgmurl;
        // The final true is passed through to CommonWebRequest.Download; the callback records only
        // failure.
        IEnumerator process = CommonWebRequest.Download(url, fullPath, result =>
        {
            if (!result)
            {
                isDlError = true;
            }
        }, true);
        // Steps the download enumerator by hand and yields one frame per step, so the download
        // finishes before this coroutine goes on.
        while (process.MoveNext())
        {
            yield return null;
        }
        // Waits half a second after the download before it tries to play the file.
        yield return new WaitForSeconds(0.5f);

        if (!isDlError)
        {
            option.isLoop = true;
            VCSoundUtility.Play(bgmPath, SoundType.BGM, option);
        }
    }
    #endregion // BGM
}
