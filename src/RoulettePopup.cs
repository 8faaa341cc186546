/*
 * Runs a prize-roulette popup in which watching a rewarded ad spins a wheel that stops on a prize
 * chosen by the server. SetRoulettePopup resets and fetches roulette data, then lays out the
 * board. OnClickStart asks IronSourceManager to show the ad, and the callbacks registered in
 * OnRewardStart set rewardStatus. Update reads rewardStatus on the next frame and starts the spin,
 * and the result request runs alongside the spin. After the player taps stop and the result has
 * arrived, Update slows the wheel onto the stop position and then shows the result panel. The
 * header counters then animate the point or heart gain, and closing the result starts the whole
 * cycle again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

/// <summary>
/// The Awake, Update and Initialize methods share the spin state fields, so a new spin is only
/// correct after ShowTask has reset them.
/// </summary>
public class RoulettePopup : MonoBehaviour {
  //　初回待機時間
  private const float INITIAL_WAIT_TIME    = 1f;
  // 初回回転速度
  private const float INITIAL_SPEED        = 220f;
  // 初回回転角度
  private const float INITIAL_ANGLE        = 360f;
  // 1 枠のルーレット
  private int animationFrames              = 120;
  // フラグON
  private const int   FLAG_ON              = 1;
  // フラグOFF
  private const int   FLAG_OFF             = 0;
  // ポイント種別
  private const int   POINT_TYPE           = 1;
  // ハート種別
  private const int   HEART_TYPE           = 2;
  // ルーレット6枠
  private const int   BOAD_COUNT_SIX       = 6;
  // ルーレット8枠
  private const int   BOAD_COUNT_EIGHT     = 8;

  // ルーレット
  private Transform   rouletteContainer    = null;
  // ヘッダー＆結果
  private Transform   resultContainer      = null;
  // 盤面のカバー
  private GameObject  boardWrap            = null;
  // 盤面
  private GameObject  board                = null;
  // 受賞
  private GameObject  buttonViewing        = null;
  // ストップ
  private GameObject  buttonStop           = null;
  // 受賞なし
  private GameObject  buttonNoViewing      = null;
  // スキップ
  private GameObject  buttonSkip           = null;
  // 回数
  private GameObject  countIcon            = null;
  // 注意書き
  private GameObject  attentionLabel       = null;
  // ストップラベル
  private GameObject  stopLabel            = null;
  // ヘルプ
  private GameObject  helpButton           = null;
  // ヘルプのURL
  private string      helpUrl              = null;
  // 待ち時間
  private float       popupWait            = INITIAL_WAIT_TIME;
  // ルーレット開始
  private bool        isStarted            = false;
  // ルーレット停止
  private bool        isStopped            = false;
  // 減速フラグ
  private bool        decelerate           = false;
  // 比較用時間
  private float       compareTime          = 0;
  // Z軸の傾き
  private float       zAngle               = 0f;
  // 秒速
  private float       speedPerSec          = INITIAL_SPEED;
  // 回転角度
  private float       fullAngle            = INITIAL_ANGLE;
  // フォント用のプレハブ
  private GameObject  fontPrefab;
  // フォント用オブジェクト
  private GameObject  fontObject;
  // 結果画面アルファ効果
  private TweenAlpha  resultTweenAlpha;
  // ヘッダーポイントコンテナ
  private GameObject  headerPointContainer;
  // ヘッダーハートコンテナ
  private GameObject  headerHeartContainer;
  // ヘッダーポイントTween
  private TweenScale  headerPointTween;
  // ヘッダーポイントラベル
  private CountUpLabel headerPointLabel;
  // ヘッダーハートTween
  private TweenScale  headerHeartTween;
  // ヘッダーハートラベル
  private CountUpLabel headerHeartLabel;
  // 景品スプライト
  private UISprite prizeSprite = null;

  // 広告読み込み失敗フラグ
  private bool loadFaildFlag  = false;
  // 広告動画再生可能フラグ
  private bool loadSuccessFlag  = false;

  // 報酬ステータス
  private IronSourceManager.REWARD_STATUS rewardStatus = IronSourceManager.REWARD_STATUS.NONE;

  // ルーレット結果取得済みフラグ
  private bool resultReceived = false;

  void Awake() {
    // Any object named NendRewardController found in the scene is destroyed before this popup
    // wires up its own reward callbacks.
    var nendController = GameObject.Find("NendRewardController");
    if (nendController != null) {
      Destroy(GameObject.Find("NendRewardController"));
    }

    // These child paths must exist in the prefab, because calling .gameObject on a failed Find
    // throws during Awake.
    rouletteContainer    = transform.Find("RouletteContainer");
    resultContainer      = transform.Find("ResultContainer");
    buttonViewing        = rouletteContainer.transform.Find("Button/ButtonViewing").gameObject;
    buttonStop           = rouletteContainer.transform.Find("Button/ButtonStop").gameObject;
    boardWrap            = rouletteContainer.transform.Find("RouletteBoardWrap").gameObject;
    buttonNoViewing      = rouletteContainer.transform.Find("Button/ButtonNoViewing").gameObject;
    buttonSkip           = rouletteContainer.transform.Find("Button/ButtonSkip").gameObject;
    countIcon            = rouletteContainer.transform.Find("CountIcon").gameObject;
    stopLabel            = rouletteContainer.transform.Find("StopLabel").gameObject;
    attentionLabel       = rouletteContainer.transform.Find("AttentionLabel").gameObject;
    helpButton           = rouletteContainer.transform.Find("HelpButton").gameObject;

    board                = boardWrap.transform.Find("RouletteBoard").gameObject;

    headerPointContainer = resultContainer.transform.Find("Header/PointContainer").gameObject;
    headerHeartContainer = resultContainer.transform.Find("Header/HeartContainer").gameObject;
    headerPointTween     = headerPointContainer.transform.Find("PointIcon").GetComponent<TweenScale>();
    headerPointLabel     = headerPointContainer.transform.Find("PointLabel").GetComponent<CountUpLabel>();
    headerHeartTween     = headerHeartContainer.transform.Find("HeartIcon").GetComponent<TweenScale>();
    headerHeartLabel     = headerHeartContainer.transform.Find("HeartLabel").GetComponent<CountUpLabel>();

    // The roulette flag is stored as "1" while the popup is open and is cleared to "0" only after
    // a result has been fetched in LoginBonusLotteryTask.
    VCPermanentData.SetData("REWARD_ROULETTE_POPUP_FLAG", FLAG_ON.ToString());
    SessionData.Set (SessionDataKey.FOOTER_CHALLENGE_BADGE_FLAG,  false);
  }

  /// <summary>
  /// Resets the spin physics to their starting values; isStarted and isStopped are cleared
  /// elsewhere, by the stop path in Update or by OnTapSkip.
  /// </summary>
  private void Initialize() {
    popupWait         = INITIAL_WAIT_TIME;
    compareTime       = 0;
    zAngle            = 0f;
    speedPerSec       = INITIAL_SPEED;
    fullAngle         = INITIAL_ANGLE;
  }

  /// <summary>
  /// Puts the wheel back at 0 degrees and restores the pre-spin button layout, which SetItemBoard
  /// may then change based on the remaining play count.
  /// </summary>
  private void InitializeRouletteSetting() {
    boardWrap.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
    buttonViewing.SetActive(true);
    buttonSkip.SetActive(false);
    buttonStop.SetActive(false);
    buttonNoViewing.SetActive(false);
    attentionLabel.SetActive(true);
    stopLabel.SetActive(false);
    helpButton.SetActive(true);
    countIcon.SetActive(true);
    headerPointContainer.SetActive(false);
    headerHeartContainer.SetActive(false);
  }

  void Update() {
    // zAngle keeps growing without wrapping, and Quaternion.Euler handles values past 360.
    if(isStarted) {
      //　回転
      zAngle += Time.deltaTime * speedPerSec;
      boardWrap.transform.localRotation = Quaternion.Euler(0f, 0f, zAngle);
    }
    // 停止
    if(isStopped && resultReceived) {
      // Deceleration starts only after both the stop tap and the server result, so the wheel keeps
      // spinning at its current speed while the result is still loading.
      if(popupWait > 0) {
        // First phase: the speed drops by about 3 per 0.1 s, and compareTime carries the part of
        // the frame time below 0.1 s over to the next frame. The speed is clamped to exactly 64 so
        // that the next branch can detect this value.
        if(speedPerSec > 64f) {
          speedPerSec -= (compareTime + Time.deltaTime) / 0.1f * 3;
          compareTime = (compareTime + Time.deltaTime) % 0.1f;
          if(speedPerSec < 64f) {
            speedPerSec = 64f;
          }
        } else if(speedPerSec > 24f) {
          // At exactly 64 the wheel holds its speed until it is 60 to 64 degrees short of the
          // target. It then takes one step below 64, which hands control to the else branch.
          if(speedPerSec == 64f) {
            // Stop positions are in units of fullAngle / animationFrames, which is 360 / 120 = 3
            // degrees; for example, StopPosition 40 means 120 degrees.
            float stopSalePosition = RouletterResultDao.StopPosition * fullAngle / animationFrames;
            float angle = Mathf.Round(boardWrap.transform.localEulerAngles.z);
            // This gives the degrees still to travel, in the range 0 to 359. For example, with a
            // target of 120 and a wheel at 60: (120 + 360 - 60) % 360 = 60.
            int remainder = ((int)((stopSalePosition + fullAngle) - angle)) % ((int)fullAngle);
            if(speedPerSec == 64f && remainder >= 60 && remainder < 65) {
              speedPerSec -= (compareTime + Time.deltaTime) / 0.1f * 2.5f;
              compareTime = (compareTime + Time.deltaTime) % 0.1f;
            }
          } else {
            // Second phase: a gentler drop of 1.5 per 0.1 s until the speed reaches 24.
            speedPerSec -= (compareTime + Time.deltaTime) / 0.1f * 1.5f;
            compareTime = (compareTime + Time.deltaTime) % 0.1f;
          }
        } else if(speedPerSec > 0f) {
          // Final phase: the wheel slows by 1.3 per 0.1 s down to about 10 and then creeps at that
          // speed until it reaches the target.
          if(speedPerSec > 10f) {
            speedPerSec -= (compareTime + Time.deltaTime) / 0.1f * 1.3f;
          }
          compareTime = (compareTime + Time.deltaTime) % 0.1f;
          float stopSalePosition = RouletterResultDao.StopPosition * fullAngle / animationFrames;
          float angle = Mathf.Round(boardWrap.transform.localEulerAngles.z);
          int remainder = ((int)((stopSalePosition + fullAngle) - angle)) % ((int)fullAngle);
          // The wheel is stopped only when the rounded angle lands exactly on the target, so at
          // creep speed several frames may pass before a frame hits a remainder of 0.
          if(remainder == 0) {
            speedPerSec = 0;
          }
        } else {
          // Once the speed is 0, popupWait (1 second) counts down so the stopped wheel stays
          // visible before the result appears.
          popupWait -= Time.deltaTime;
          speedPerSec = 0;
        }
      } else {
        // This is the same end-of-spin path as OnTapSkip: show the result and clear both spin
        // flags.
        rouletteContainer.gameObject.SetActive(true);
        SetResultContainer();
        isStarted = false;
        isStopped = false;
      }
    }

    // The ad SDK callbacks only set rewardStatus; the work happens here on Unity's main loop, and
    // the status is reset first so it runs only once.
    switch(rewardStatus) {
      case IronSourceManager.REWARD_STATUS.REWARDED:
        rewardStatus = IronSourceManager.REWARD_STATUS.NONE;
        Dictionary<string, object> parammeter = new Dictionary<string, object>();
        parammeter.Add("reward_type", 1);
        parammeter.Add("play_flag", 1);
        parammeter.Add("m_roulette_id", RouletteDao.RouletteId);
        // Reports the ad play for this roulette id; the call runs as a coroutine and is not
        // awaited before the spin starts.
        StartCoroutine(RewardPlayDao.PlayReward(parammeter));
        RewardCallBack();
        AdjustSettings.TrackEventReward();
        break;
      // A failed ad show is turned into loadFaildFlag, which the block below uses to hide the
      // loading panel and show an error message.
      case IronSourceManager.REWARD_STATUS.FAILED:
        rewardStatus = IronSourceManager.REWARD_STATUS.NONE;
        loadFaildFlag = true;
        break;
    }

    // 広告読み込み失敗(エラーメッセージの表示)
    if (loadFaildFlag) {
      loadFaildFlag = false;
      // Hides the loading panel that OnClickStart showed before requesting the ad.
      CommonWebRequest.GetLoadingPanel().Invisibul();
      CommonPopupManager.ShowSmallPopupMessage(Message.RewardVideoNoMassage);
    }
  }

  // ルーレットポップアップ
  public void SetRoulettePopup() {
    // RouletteDao is reset before ShowTask fetches it again, so each display, including each
    // replay from OnCloseResult, uses fresh roulette data.
    RouletteDao.Reset();
    StartCoroutine(ShowTask());
  }

  private System.Collections.IEnumerator ShowTask() {
    // Prize objects from a previous display are removed so that SetItemBoard does not stack new
    // items on old ones.
    foreach (Transform child in board.transform) {
      Destroy(child.gameObject);
    }

    // ルーレット情報取得
    yield return StartCoroutine(RouletteDao.Using());
    // 初期化
    Initialize();
    // ルーレットの初期化
    InitializeRouletteSetting();
    // 景品設定
    SetItemBoard();
    // ルーレットダイアログ表示
    rouletteContainer.gameObject.SetActive(true);
  }

  // 景品の配置
  public void SetItemBoard() {
    // Here radian is the radius in pixels from the board centre to each prize icon.
    float radian = 136f;
    float itemJointPos = 90f;
    float shiftPos = 50f;
    float moveAnglesMax6 = 60f;
    float moveAnglesMax8 = 45f;
    float moveAngles = 0;
    float angle = 0;

    // ルーレット広告
    OnRewardStart();
    // The font prefab is loaded and instantiated only once per popup instance, and later layouts
    // reuse that instance.
    if (fontObject == null) {
      fontPrefab = (GameObject)Resources.Load("Font/NotoSansCJKjp-Regular");
      fontObject = (GameObject)Instantiate(fontPrefab);
      fontObject.transform.parent = transform;
    }

    // Exactly 8 items selects the 45-degree board; any other count uses the 60-degree six-slot
    // layout.
    IList<RouletteDto> itemList =  RouletteDao.ItemList;

    // 景品の枠数により角度を調整
    angle = moveAnglesMax6;
    if (itemList.Count == BOAD_COUNT_EIGHT) {
      // 景品枠背景の貼り替え
      board.GetComponent<UISprite>().spriteName = "roulette_board8";
      angle = moveAnglesMax8;
    } else {
      // 景品枠背景の貼り替え
      board.GetComponent<UISprite>().spriteName = "roulette_board";
    }

    // Items are placed clockwise from the top, one segment per item, and moveAngles grows by one
    // segment each time.
    foreach (RouletteDto item in itemList) {
      // 景品アイテムの配置
      GameObject prizeObject = new GameObject("PrizeItem");
      prizeObject.transform.parent = board.transform;
      UISprite myPrizeSprite = prizeObject.AddComponent<UISprite>();
      myPrizeSprite.atlas = board.GetComponent<UISprite>().atlas;
      myPrizeSprite.depth = 4;
      myPrizeSprite.spriteName = string.Format("{0}_{1}_{2}_en", "prize", item.BonusType, item.BonusRank);
      myPrizeSprite.width = 71;
      myPrizeSprite.height = 71;
      // Centre of segment n is 90 - n × angle - angle / 2; for six slots this gives 60, 0, -60 and
      // so on, and for eight slots it gives 67.5, 22.5 and so on.
      float advancedAngle = itemJointPos - moveAngles - (fullAngle * angle / INITIAL_ANGLE / 2);
      // Polar to Cartesian conversion: for 60 degrees the icon sits at (cos 60, sin 60) × 136,
      // which is about (68, 118).
      float xPos = Mathf.Cos ((advancedAngle) * Mathf.Deg2Rad) * radian;
      float yPos = Mathf.Sin ((advancedAngle) * Mathf.Deg2Rad) * radian;
      prizeObject.transform.localPosition = new Vector3(xPos, yPos, 0);
      // Each icon is rotated by its angle minus 90 so that it faces outward along its spoke.
      prizeObject.transform.localRotation = Quaternion.Euler(0f, 0f, advancedAngle - itemJointPos);
      prizeObject.transform.localScale    = new Vector3(1f, 1f, 1f);

      // 景品名のテキストを配置
      GameObject prizeLabel = new GameObject("PrizeLabel");
      prizeLabel.transform.parent = prizeObject.transform;
      UILabel myPrizeLabel = prizeLabel.AddComponent<UILabel>();
      // The leading bracketed hex code is an NGUI colour tag that tints the prize name.
      myPrizeLabel.text = "[ce5396]" + item.Name;
      myPrizeLabel.fontSize = 22;
      myPrizeLabel.effectStyle = UILabel.Effect.Outline;
      myPrizeLabel.effectColor = PortalConfig.COLOR_WHITE;
      myPrizeLabel.depth = 4;
      myPrizeLabel.bitmapFont = fontObject.GetComponent<UIFont>();
      float labelXPos = 0;
      float labelYPos = -50;
      prizeLabel.transform.localPosition = new Vector3(labelXPos, labelYPos, 0);
      prizeLabel.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
      prizeLabel.transform.localScale    = new Vector3(1f, 1f, 1f);

      // The step is added at the end of the loop, so the first item gets offset 0.
      moveAngles += angle;
    }

    // イベント（X2）表示状態の取得
    if (RouletteDao.FeverFlag == FLAG_ON) {
      rouletteContainer.transform.Find("TwiceIcon").gameObject.SetActive(true);
      attentionLabel.GetComponent<UILabel>().text = Message.RouletteTwiceLabel;
    } else {
      rouletteContainer.transform.Find("TwiceIcon").gameObject.SetActive(false);
      attentionLabel.GetComponent<UILabel>().text = Message.RouletteViewingVideoLbal;
    }

    // ルーレット回数の取得
    if (RouletteDao.RewardEnableFlag == FLAG_ON) {
      // When rewards are enabled but no plays remain, the counter and the spin button are swapped
      // for the no-viewing button.
      if (UserDao.RouletteRemainingCount > 0) {
        countIcon.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.RouletteCountLabel, UserDao.RouletteRemainingCount);
      } else {
        countIcon.SetActive(false);
        buttonViewing.SetActive(false);
        buttonNoViewing.SetActive(true);
      }
    } else {
      // When rewards are disabled, the double-reward icon and the counter are also hidden,
      // overriding the fever setting above.
      countIcon.SetActive(false);
      rouletteContainer.transform.Find("TwiceIcon").gameObject.SetActive(false);
      buttonViewing.SetActive(false);
      buttonNoViewing.SetActive(true);
      attentionLabel.GetComponent<UILabel>().text = Message.RouletteFinishLabel;
    }

    // 停止ボタンのラベル設定
    stopLabel.GetComponent<UILabel>().text = Message.RouletteTapStopLabel;

    // 閉じるボタンを活性化
    rouletteContainer.transform.Find("CloseButton").gameObject.SetActive(true);

    // 閉じるゾーンを活性化
    rouletteContainer.transform.Find("CloseZoneButton").gameObject.SetActive(true);

    // ヘルプボタンのURL取得
    helpUrl = RouletteDao.HelpUrl;
  }

  // 回す(ルーレット広告開始ボタン押下)
  public void OnClickStart() {
    // Shows the loading panel while the rewarded ad is requested; Update hides it again if the
    // show fails.
    CommonWebRequest.GetLoadingPanel().Visible(700);
    IronSourceManager.Singleton().TapShowReward(1, 0);
  }

  // ルーレットを回す
  public void RewardCallBack() {
    // ルーレット結果の取得処理
    StartCoroutine(LoginBonusLotteryTask());
    // 即結果が出る
    isStarted = true;
    // The UI switches to spinning mode, and the close controls are disabled below so the popup
    // cannot be dismissed mid-spin.
    buttonViewing.SetActive(false);
    buttonStop.SetActive(true);
    countIcon.SetActive(false);
    stopLabel.SetActive(true);
    attentionLabel.SetActive(false);
    helpButton.SetActive(false);
    // 閉じるボタンの無効化
    rouletteContainer.transform.Find("CloseButton").gameObject.SetActive(false);
    // 閉じるゾーンボタンの無効化
    rouletteContainer.transform.Find("CloseZoneButton").gameObject.SetActive(false);
  }

  // 止める
  public void OnClickStop() {
    // Stop only starts deceleration in Update; the skip button lets the player jump to the result
    // once it has arrived.
    buttonStop.SetActive(false);
    buttonSkip.SetActive(true);
    rouletteContainer.transform.Find("StopLabel").gameObject.GetComponent<UILabel>().text = Message.RouletteSkipLabel;
    // If the result has not arrived yet, the wheel keeps spinning until LoginBonusLotteryTask sets
    // resultReceived.
    isStopped = true;
  }

  // ヘルプのタップ
  public void OnTapHelp() {
    // Opens the help page using the URL saved by SetItemBoard, so it depends on the board having
    // been laid out first.
    GameObject webViewPopup = CommonPopupManager.ShowPopup((GameObject)Resources.Load("Prefabs/Popup/WebViewPopup"));
    webViewPopup.GetComponent<WebViewPopup>().SetUrl(helpUrl);
  }

  // 閉じるのタップ
  public void OnCloseButton() {
    CommonPopupManager.ClosePopup();
  }

  // スキップのタップ
  public void OnTapSkip() {
    // Skipping before the server result arrives does nothing, because SetResultContainer reads
    // RouletterResultDao.
    if (!resultReceived) {
      return;
    }
    // Setting popupWait to 0 and clearing both flags stops the deceleration branch in Update from
    // running again.
    popupWait = 0;
    isStarted = false;
    isStopped = false;
    rouletteContainer.gameObject.SetActive(true);
    SetResultContainer();
    buttonSkip.SetActive(false);
  }

  // ログインボーナスロテーション処理
  IEnumerator LoginBonusLotteryTask() {
    // resultReceived is cleared at the start of each spin and gates both the Update stop path and
    // OnTapSkip.
    resultReceived = false;
    Dictionary<string, object> sendParam = new Dictionary<string, object> (){
      {"m_roulette_id", RouletteDao.RouletteId }
    };
    // Fetches the spin result, which provides StopPosition, the prize and the before and after
    // balances, before the flag is set below.
    yield return StartCoroutine(RouletterResultDao.Using(sendParam));
    resultReceived = true;
    // The play date is stored and the popup flag is cleared only after a successful fetch.
    VCPermanentData.SetData("REWARD_ROULETTE_DATE" , RouletterResultDao.PlayDate);
    VCPermanentData.SetData("REWARD_ROULETTE_POPUP_FLAG" , FLAG_OFF.ToString());
  }

  // ルーレット広告スタート
  public void OnRewardStart() {
    // These callbacks may fire outside Update, so they only record a status for Update to act on;
    // registering again replaces the previous handlers.
    IronSourceManager.Singleton().SetRewardedCallback(() => {
      rewardStatus = IronSourceManager.REWARD_STATUS.REWARDED;
    });
    IronSourceManager.Singleton ().SetShowFailedCallback (() => {
      rewardStatus = IronSourceManager.REWARD_STATUS.FAILED;
    });
  }

  // 結果画面
  public void SetResultContainer() {
    // A new TweenAlpha is added on each call, and OnCloseResult destroys it so components do not
    // pile up.
    resultContainer.gameObject.SetActive(true);
    resultTweenAlpha = resultContainer.gameObject.AddComponent<TweenAlpha>();
    resultTweenAlpha.from     = 0;
    resultTweenAlpha.to       = 1;
    resultTweenAlpha.duration = 0.3f;

    // 景品画像設定
    int bonus;
    string bonusName;
    // A nonzero Point means a point prize; otherwise the prize is treated as hearts, and the
    // sprite name uses the same pattern as the board icons.
    if (RouletterResultDao.Point != 0) {
      bonus     = POINT_TYPE;
      bonusName = Message.Point;
    } else {
      bonus     = HEART_TYPE;
      bonusName = Message.Heart;
    }
    // The sprite name becomes prize_<type>_<rank>_en, for example prize_1_3_en for a rank 3 point
    // prize.
    prizeSprite = resultContainer.transform.Find("PrizeImage").GetComponent<UISprite>();
    prizeSprite.spriteName = string.Format("{0}_{1}_{2}_en", "prize", bonus, RouletterResultDao.Rank);

    // 景品名
    resultContainer.transform.Find("PrizeLabel").gameObject.GetComponent<UILabel>().text = RouletterResultDao.Name;

    // 表示内容をメッセージ化
    resultContainer.transform.Find("MsgLabel").gameObject.GetComponent<UILabel>().text = string.Format(Message.RouletteResultMessage, bonusName);

    // Header counters start from the balances before the prize and then animate the gain.
    SetHeader();
  }

  // 結果画面バナーを閉じた場合(もう一回ルーレットを回す)
  public void OnCloseResult() {
    // Hides the result panel and reloads the roulette for another spin, because the data and the
    // remaining count have changed.
    resultContainer.gameObject.SetActive(false);

    // 再描画後にポイント飛ばないorハートが飛んでくるようにアニメーションリセット
    Destroy(resultTweenAlpha);
    // SetRoulettePopup starts a coroutine, so the tween resets below run before the new data
    // arrives.
    SetRoulettePopup();
    // The header icon tweens are rewound so that the next result can play them forward again.
    headerPointTween.ResetToBeginning ();
    headerHeartTween.ResetToBeginning ();
  }

  // ヘッダーポイント/ハート個数設定
  private void SetHeader () {
    // Passing false sets the pre-prize balances without the count-up animation.
    headerPointLabel.SetParam (RouletterResultDao.BeforePoint, false);
    headerHeartLabel.SetParam (RouletterResultDao.BeforeHeart, false);
    // The true argument is passed on to AddParam as its immediate setting for the gain.
    StartCoroutine (AddHeaderItem (true));
  }

  // ヘッダーポイント/ハート追加
  private IEnumerator AddHeaderItem (bool immediate) {
    // The 0.75 second delay lets the result panel fade in before the header gain is shown.
    yield return new WaitForSeconds (0.75f);

    // Only the currency that was actually won gets its container shown and its icon pulse played.
    if (RouletterResultDao.Point != 0) {
      headerPointContainer.SetActive (true);
      headerPointLabel.AddParam (RouletterResultDao.Point, immediate);
      headerPointTween.enabled = true;
      headerPointTween.PlayForward ();
    }
    if (RouletterResultDao.Heart != 0) {
      headerHeartContainer.SetActive (true);
      headerHeartLabel.AddParam (RouletterResultDao.Heart, immediate);
      headerHeartTween.enabled = true;
      headerHeartTween.PlayForward ();
    }
    // The cached user balances are set from the server's before-values plus the prize, not from
    // the current local values.
    UserDao.freePoint = RouletterResultDao.BeforeFreePoint + RouletterResultDao.Point;
    UserDao.freeHeart = RouletterResultDao.BeforeFreeHeart + RouletterResultDao.Heart;
  }
}
