/*
 * Coffee break popup. It loads the current break data from the server, lays out the use, buy and
 * video-reward buttons, and runs the matching server call for each button. Awake hides the panel's
 * direct children. Start runs GetCoffeeTask, which fetches MyRoomCoffeeCheckDao data, registers
 * the IronSource callbacks, calls SetLayout, and then reveals the children. The ad callbacks only
 * record a result in rewardStatus. Update polls that field each frame: on a reward it reports the
 * play and starts BreakTimeRecoveryTask, and on a failure it hides the loading panel and shows a
 * message. The use task and the recovery task both call myroom_coffee_use_api and differ only in
 * use_type and in the result key they read. On success each shows a message and hides the scene's
 * limit-time label; otherwise it closes the popup and reloads the MyRoom scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
using System;
using UnityEngine.UI;

/// <summary>
/// 珈琲休憩ポップアップ
/// </summary>
public class MyRoomCoffeePopup : MonoBehaviour {

    [SerializeField]
    private GameObject mHeaderLabel;

    /// <summary>
    /// The enabled colour for the use and reward buttons, given as an HTML colour string that
    /// GetColor parses.
    /// </summary>
    public const string MYROOM_COFFEE_COLOR_PINK = "#CE5296";
    /// <summary>
    /// This disabled colour includes an alpha byte, which TryParseHtmlString accepts alongside the
    /// six-digit form.
    /// </summary>
    public const string MYROOM_COFFEE_COLOR_GREY = "#9B9B9BFF";
    /// <summary>
    /// The LimitTime value compared against throughout SetLayout. A match hides the before/after
    /// time labels and disables the use button.
    /// </summary>
    public const string MYROOM_COFFEE_DEFALT_TIME = "00:00:00";
    private const int FLAG_ON = 1;
    private const int FLAG_OFF = 0;

    /// <summary>
    /// The reward type passed both to TapShowReward and in the PlayReward request.
    /// </summary>
    private const int CANDY_TYPE = 4;
    /// <summary>
    /// The use_type values sent to the use API: 1 from the use button, 2 after a watched video.
    /// </summary>
    private const int RECOVERY_TYPE_CANDY = 1;
    private const int RECOVERY_TYPE_REWARD = 2;

    /// <summary>
    /// This field is static, so it keeps the value from the last response that carried
    /// reward_result, even one from an earlier popup instance. Its default 0 equals FLAG_OFF.
    /// </summary>
    private static int RESULT_REWARD;

    private Transform scrollPanel;

    /// <summary>
    /// Set by Update's FAILED case and cleared in the same frame's check below.
    /// </summary>
    private bool loadFaildFlag;
    private bool loadSuccessFlag;

    /// <summary>
    /// Written only by the IronSource callbacks registered in OnRewardStart, and read and reset by
    /// Update.
    /// </summary>
    private IronSourceManager.REWARD_STATUS rewardStatus = IronSourceManager.REWARD_STATUS.NONE;

    void Awake() {
        scrollPanel = gameObject.transform.Find("Panel");

        // 最初は非表示にしておき(レイアウト崩れ防止)、APIでデータを取得しにいった後に表示する
        foreach(Transform child in scrollPanel) {
            // Only direct children are hidden; nested labels such as ItemCount/NoLabel keep their
            // prefab state until SetLayout changes them.
            child.gameObject.SetActive(false);
        }
        mHeaderLabel.GetComponent<UILabel>().text = Message.MyRoomCoffeeTitleLabel;
        scrollPanel.Find("ItemCount/Title/Label").GetComponent<UILabel>().text = Message.MyRoomCoffeeItemCount;
        scrollPanel.Find("Time/Title/Label").GetComponent<UILabel>().text = Message.MyRoomCoffeeTime;
        scrollPanel.Find("UseButton/Label").GetComponent<UILabel>().text = Message.MyRoomCoffeeUseButton;
    }

    // Use this for initialization
    void Start () {
        // Layout waits for this coroutine, so nothing in the panel is visible until the check API
        // call returns.
        StartCoroutine(GetCoffeeTask());
    }

    // Update is called once per frame
    void Update() {
        // 動画広告
        switch (rewardStatus) {
            case IronSourceManager.REWARD_STATUS.REWARDED:
                // The status is reset before any work, so each rewarded callback is handled in
                // exactly one frame.
                rewardStatus = IronSourceManager.REWARD_STATUS.NONE;
                Dictionary<string, object> nextDic = new Dictionary<string, object>();
                nextDic.Add("reward_type", CANDY_TYPE);
                nextDic.Add("play_flag", FLAG_ON);
                nextDic.Add("m_chara_id", MyRoomDao.CharaId);
                // This coroutine is started but not waited on, so the recovery request below runs
                // alongside it.
                StartCoroutine(RewardPlayDao.PlayReward(nextDic));

                // Starts BreakTimeRecoveryTask, which sends use_type 2.
                RewardCallBack();

				AdjustSettings.TrackEventReward ();

                break;
            case IronSourceManager.REWARD_STATUS.FAILED:
                rewardStatus = IronSourceManager.REWARD_STATUS.NONE;
                // The message is shown in the check below rather than here, so both paths share
                // one place that hides the loading panel.
                loadFaildFlag = true;
                break;
        }

        //ここから処理していかない場合はフレームワーク側から適切な値をもらえず、挙動がおかしくなります
        if (loadFaildFlag) {
            loadFaildFlag = false;
            // Hides the loading panel that OnTapRewardButton showed before asking for the video.
            CommonWebRequest.GetLoadingPanel().Invisibul();
            CommonPopupManager.ShowSmallPopupMessage(Message.RewardVideoNoMassage, null, 20);
        }
    }

    private IEnumerator GetCoffeeTask() {
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("chara_id", MyRoomDao.CharaId);
        // SetLayout and the exchange popup both read CoffeeCheckData, so this call must finish
        // before either runs.
        yield return StartCoroutine(MyRoomCoffeeCheckDao.Using("/api/myroom_coffee_check_api.php", sendDic));

        // Callbacks are registered only once the data has loaded; from then on the ad results
        // update this instance's rewardStatus.
        OnRewardStart();

        // レイアウト設定とあわせてデータ取得の読み込み完了時に表示する
        SetLayout();
        // This loop runs after SetLayout, so its SetActive calls on direct children override any
        // SetActive that SetLayout made on them. Nested children keep SetLayout's state.
        foreach(Transform trans in scrollPanel) {
            trans.gameObject.SetActive(true);

            // 機能が無効だったらボタンを非表示にしておく
            if(trans.name == "RewardButton" || trans.name == "CountIcon") {
                // RewardButton and CountIcon stay visible only when both reward switches are on;
                // every other direct child is always shown.
                if(MasterDao.FunctionDao.isEnableReward() && MasterDao.FunctionDao.isEnableRewardCandy()) {
                    trans.gameObject.SetActive(true);
                } else {
                    trans.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// レイアウトを設定する
    /// </summary>
    public void SetLayout() {
        int charaId = MyRoomDao.CharaId;
        MCharaDto charaDto = MasterDao.MCharaDao.GetDto(charaId);
        // If the character is missing from master data, this returns before any label or handler
        // is set, and GetCoffeeTask still reveals the children.
        if(charaDto == null) {
            return;
        }

        Transform itemCountTrans = scrollPanel.Find("ItemCount");
        Transform timeTrans = scrollPanel.Find("Time");
        Transform useButtonTrans = scrollPanel.Find("UseButton");
        Transform buyButtonTrans = scrollPanel.Find("BuyButton");
        Transform rewardButtonTrans = scrollPanel.Find("RewardButton");
        Transform countIconTrans = scrollPanel.Find("CountIcon");

        rewardButtonTrans.Find("Label").GetComponent<UILabel>().text = Message.MyRoomCoffeeRewardLabel;
        countIconTrans.Find("Label").GetComponent<UILabel>().text = Message.MyRoomCoffeeRewardTomorrow;

        if(MyRoomCoffeeCheckDao.CoffeeCheckData.CoffeeCount > 0) {
            itemCountTrans.Find("BeforeLabel").GetComponent<UILabel>().text = MyRoomCoffeeCheckDao.CoffeeCheckData.CoffeeCount.ToString();
            // The after label shows one fewer coffee, for example 3 then 2. With a count of 0, the
            // NoLabel "0" replaces the before/after pair and the icon.
            itemCountTrans.Find("AfterLabel").GetComponent<UILabel>().text = (MyRoomCoffeeCheckDao.CoffeeCheckData.CoffeeCount - 1).ToString();
        } else {
            itemCountTrans.Find("NoLabel").GetComponent<UILabel>().text = "0";
            itemCountTrans.Find("NoLabel").gameObject.SetActive(true);
            itemCountTrans.Find("BeforeLabel").gameObject.SetActive(false);
            itemCountTrans.Find("AfterLabel").gameObject.SetActive(false);
            itemCountTrans.Find("Icon").gameObject.SetActive(false);
        }
        if(MyRoomCoffeeCheckDao.CoffeeCheckData.LimitTime != MYROOM_COFFEE_DEFALT_TIME) {
            timeTrans.Find("BeforeLabel").GetComponent<UILabel>().text = MyRoomCoffeeCheckDao.CoffeeCheckData.LimitTime;
            // The after time is always the default 00:00:00 string, whatever the current limit.
            timeTrans.Find("AfterLabel").GetComponent<UILabel>().text = MYROOM_COFFEE_DEFALT_TIME;
        } else {
            timeTrans.Find("NoLabel").GetComponent<UILabel>().text = Message.MyRoomCoffeeNoLimitTimeLabel;
            timeTrans.Find("NoLabel").gameObject.SetActive(true);
            timeTrans.Find("BeforeLabel").gameObject.SetActive(false);
            timeTrans.Find("AfterLabel").gameObject.SetActive(false);
            timeTrans.Find("Icon").gameObject.SetActive(false);
        }

        scrollPanel.Find("Label").GetComponent<UILabel>().text = string.Format(Message.MyRoomCoffeeUseComfirmLabel, charaDto.Name);

        EventDelegate onTapUseButton = new EventDelegate(this, "OnTapUseButton");
        UIEventTrigger useButtonTrigger = useButtonTrans.GetComponent<UIEventTrigger>();
        // Add appends, so every SetLayout call registers one more use handler.
        useButtonTrigger.onClick.Add(onTapUseButton);

        Color pinkColor = GetColor(MYROOM_COFFEE_COLOR_PINK);
        Color greyColor = GetColor(MYROOM_COFFEE_COLOR_GREY);
        // The buy button is wired only when exchange is allowed and the cost is positive. A zero
        // cost, used as the divisor-free multiplier in the exchange popup, never opens it from
        // here.
        if(MyRoomCoffeeCheckDao.CoffeeCheckData.ExchangeFlag == FLAG_ON && MyRoomCoffeeCheckDao.CoffeeCheckData.Point > 0) {
            // The label shows the per-exchange point cost.
            buyButtonTrans.Find("Label").GetComponent<UILabel>().text = string.Format(Message.MyRoomCoffeePointLabel, MyRoomCoffeeCheckDao.CoffeeCheckData.Point);
            EventDelegate onTapBuyButton = new EventDelegate(this, "OnTapBuyButton");
            UIEventTrigger buyButtonTrigger = buyButtonTrans.GetComponent<UIEventTrigger>();
            buyButtonTrigger.onClick.Add(onTapBuyButton);
        } else {
            buyButtonTrans.Find("Label").GetComponent<UILabel>().text = Message.ShopPriceNo;
            buyButtonTrans.GetComponent<UISprite>().color = greyColor;
            // In this branch no click handler is added, and ButtonActionManager is switched off
            // along with the grey colour.
            buyButtonTrans.GetComponent<ButtonActionManager>().enabled = false;
        }

        EventDelegate onTapRewardButton = new EventDelegate(this, "OnTapRewardButton");
        UIEventTrigger rewardButtonTrigger = rewardButtonTrans.GetComponent<UIEventTrigger>();
        rewardButtonTrigger.onClick.Add(onTapRewardButton);

        BoxCollider useButtonBoxCollider = useButtonTrans.GetComponent<BoxCollider>();
        UISprite useButtonSprite = useButtonTrans.GetComponent<UISprite>();

        BoxCollider rewardButtonBoxCollider = rewardButtonTrans.GetComponent<BoxCollider>();
        UISprite rewardButtonSprite = rewardButtonTrans.GetComponent<UISprite>();

        // Use needs all three: the usable flag, at least one coffee, and a limit time other than
        // the default. Otherwise the button is greyed and loses its collider.
        if(MyRoomCoffeeCheckDao.CoffeeCheckData.UsableFlag == FLAG_ON &&
           MyRoomCoffeeCheckDao.CoffeeCheckData.CoffeeCount > 0 &&
           MyRoomCoffeeCheckDao.CoffeeCheckData.LimitTime != MYROOM_COFFEE_DEFALT_TIME) {
            // The BoxCollider is what lets the button take taps; the colour only shows the state.
            useButtonBoxCollider.enabled = true;
            useButtonSprite.color = pinkColor;
        } else {
            useButtonBoxCollider.enabled = false;
            useButtonSprite.color = greyColor;
        }

        // リワード機能のON/OFF確認
        if(!MasterDao.FunctionDao.isEnableReward() || !MasterDao.FunctionDao.isEnableRewardCandy()) {
            rewardButtonBoxCollider.enabled = false;
            rewardButtonSprite.color = greyColor;
            countIconTrans.gameObject.SetActive(false);
        } else if(MyRoomCoffeeCheckDao.CoffeeCheckData.LimitTime != MYROOM_COFFEE_DEFALT_TIME && MyRoomDao.RewardRemainingCount > 0) {
            rewardButtonBoxCollider.enabled = true;
            rewardButtonSprite.color = pinkColor;
            countIconTrans.Find("Label").GetComponent<UILabel>().text = string.Format(Message.MyRoomCoffeeRewardCountLabel, MyRoomDao.RewardRemainingCount);
        } else {
            if(MyRoomDao.RewardRemainingCount > 0) {
                rewardButtonBoxCollider.enabled = false;
                rewardButtonSprite.color = greyColor;
                countIconTrans.Find("Label").GetComponent<UILabel>().text = string.Format(Message.MyRoomCoffeeRewardCountLabel, MyRoomDao.RewardRemainingCount);
            } else {
                rewardButtonBoxCollider.enabled = false;
                rewardButtonSprite.color = greyColor;
                // No plays left hides the count icon. The reveal loop in GetCoffeeTask runs
                // afterwards and sets it active again whenever both reward switches are on.
                countIconTrans.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 使用ボタン押下時
    /// </summary>
    private void OnTapUseButton() {
        // Each tap starts a new request coroutine; the button is not disabled here.
        StartCoroutine(CoffeeUseTask());
    }

    private IEnumerator CoffeeUseTask() {
        // 休憩を使用する
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("chara_id", MyRoomDao.CharaId);
        sendDic.Add("use_type", RECOVERY_TYPE_CANDY);

        string responseData = string.Empty;
        // The trailing true is passed to CommonWebRequest.Api. An empty or null response ends the
        // task and leaves the popup as it is.
        yield return CommonWebRequest.Api("/api/myroom_coffee_use_api.php", sendDic, response => { responseData = response; }, true);
        if (string.IsNullOrEmpty(responseData)) {
            yield break;
        }

        IDictionary<string, object> responseDataDic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        // use_result 1 means success. coffee_count is read but not used below.
        int result = Convert.ToInt32(responseDataDic["use_result"]);
        int coffeeNum = Convert.ToInt32(responseDataDic["coffee_count"]);

        if (result == FLAG_ON) {
            // 休憩成功の場合はポップアップを閉じる
            CommonPopupManager.ShowSmallPopupMessage(
                Message.MyRoomCoffeeUsedLabel,
                () => {
                    CommonPopupManager.ClosePopup();

                    // 制限時間ラベルを非表示にする
                    var script = GameObject.FindObjectOfType<MyRoomSceneController>();
                    // The success path looks up the scene controller and hides its limit-time
                    // label once the message is dismissed.
                    script.SwitchLimitTimeLabel(false);
                });
        } else {
            // 休憩に失敗した場合は表示を全て消してマイルームに戻る
            CommonPopupManager.ClosePopup();
            // On any other result the popup is closed and the whole MyRoom scene reloads, so its
            // state is rebuilt from the server.
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
        }
    }

    /// <summary>
    /// 購入ボタン押下時
    /// </summary>
    private void OnTapBuyButton(){
        // The opened MyRoomCoffeeExchangePopup reads the CoffeeCheckData that GetCoffeeTask loaded
        // for this popup.
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCoffeeExchangePopup"), null);
    }

    /// <summary>
    /// 閉じるボタン押下時
    /// </summary>
    public void OnCloseButton() {
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// HTMLカラーコードをColorに変換する
    /// </summary>
    /// <param name="colorCode">HTMLカラーコード(#FFFFFF)</param>
    private Color GetColor(string colorCode) {
        Color color;
        // The return value is ignored; both constants are valid HTML colour strings.
        ColorUtility.TryParseHtmlString(colorCode, out color);
        return color;
    }

    /// <summary>
    /// リワードボタンクリック時
    /// </summary>
    public void OnTapRewardButton() {
        // The loading panel stays up while the video loads; Update hides it on failure.
        CommonWebRequest.GetLoadingPanel().Visible(700);
        // The 0 passed here is an argument of TapShowReward.
        IronSourceManager.Singleton().TapShowReward(CANDY_TYPE, 0);
    }

    /// <summary>
    /// 動画リワード開始時
    /// </summary>
    public void OnRewardStart() {
        // IRonSource動画再生成功したときのメソッド呼び出しを登録
        IronSourceManager.Singleton().SetRewardedCallback(() => { rewardStatus = IronSourceManager.REWARD_STATUS.REWARDED; });

        // 動画再生失敗時にメソッドを呼び出すよう登録
        IronSourceManager.Singleton().SetShowFailedCallback(() => { rewardStatus = IronSourceManager.REWARD_STATUS.FAILED; });
    }

    /// <summary>
    /// リワードによるプレゼント成功時
    /// </summary>
    public void RewardCallBack() {
        // Called from Update after rewardStatus turns REWARDED.
        StartCoroutine(BreakTimeRecoveryTask());
    }

    /// <summary>
    /// RewardCallBackで呼び出されるリワード動画を見た際の休憩時間回復Task
    /// </summary>
    private IEnumerator BreakTimeRecoveryTask() {
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("chara_id", MyRoomDao.CharaId);
        // Same API as the use button, but use_type 2 makes the server treat this as a reward
        // recovery.
        sendDic.Add("use_type", RECOVERY_TYPE_REWARD);

        string responseData = string.Empty;
        yield return CommonWebRequest.Api("/api/myroom_coffee_use_api.php", sendDic, response => { responseData = response; }, true);
        if (string.IsNullOrEmpty(responseData)) {
            yield break;
        }

        IDictionary<string, object> responseDataMap = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        // The result is read only when the response is a JSON object with reward_result; otherwise
        // the static keeps its previous value.
        if(responseDataMap != null && responseDataMap.ContainsKey("reward_result")) {
            RESULT_REWARD = Convert.ToInt32(responseDataMap["reward_result"]);
        }

        // Like CoffeeUseTask: success shows a message and then hides the limit-time label, and any
        // other result reloads the MyRoom scene.
        if(RESULT_REWARD == FLAG_ON) {
            // 休憩成功の場合はポップアップを閉じる
            CommonPopupManager.ShowSmallPopupMessage(
                Message.RewardCandyResultMessage,
                () => {
                    CommonPopupManager.ClosePopup();

                    // 制限時間ラベルを非表示にする
                    var script = GameObject.FindObjectOfType<MyRoomSceneController>();
                    script.SwitchLimitTimeLabel(false);
                });
        } else {
            // 休憩に失敗した場合は表示を全て消してマイルームに戻る
            CommonPopupManager.ClosePopup();
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
        }
    }
}
