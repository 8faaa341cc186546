/*
 * Shows a popup that exchanges the user's hearts for vote tickets. Awake looks up the two panels
 * and wires the exchange, close and shop buttons. Start runs a coroutine that sends the vote id to
 * the ticket check API, and only after it finishes does it fill the layout from VoteTicketCheckDao
 * values. Each edit of the count input reruns SetExchangeAfter, which previews the heart and
 * ticket totals after the exchange. The exchange button validates the count, then either swaps to
 * the shortage panel or opens a confirmation popup whose close runs the stored callback and a full
 * relayout.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class VoteTicketPopup : MonoBehaviour {
    [SerializeField]
    GameObject mHeaderLabel;
    [SerializeField]
    GameObject iconBackground;

    /// <summary>
    /// Panel holding the exchange form; OnExchangeButton hides it when the shortage panel replaces
    /// it.
    /// </summary>
    Transform scrollPanel;
    /// <summary>
    /// Panel with the shortage message and the shop and close buttons, shown in place of
    /// scrollPanel when the requested count exceeds the user's hearts.
    /// </summary>
    Transform messagePanel;

    /// <summary>
    /// The same object holds the UIInput read by SetExchangeAfter and the UILabel read by
    /// OnExchangeButton.
    /// </summary>
    Transform heartNumLabelTransform;

    /// <summary>
    /// Assigned in SetLayout, so SetExchangeAfter must not run before the first layout.
    /// </summary>
    UIInput ticketNumInput;

    // 数量の最初の数
    private static int FIRST_VALUE = 1;
    // 入力可能な文字数
    private static int MAX_CHAR_CAPITAL = 3;
    // 禁止文字(半角カナ含む)
    private const string PATTERN_SPECIAL = @"[\\\\ \u3000\^\.\$\*\?\|\(\)\[\]\{\}\+\-,:;_\&\#\'\""]";

    public string inputText;

    /// <summary>
    /// Set through SetVoteHomeGetTicket and invoked after the confirmation popup closes; it may be
    /// null, in which case that step is skipped.
    /// </summary>
    private System.Action getTicketCallBack;

    /// <summary>
    /// Sprite name applied to the headers of both panels.
    /// </summary>
    private string headerLabel = "senkyo_pop_text_en";

    /// <summary>
    /// Runs before Start, so the panels and button handlers exist before the request completes and
    /// SetLayout uses them.
    /// </summary>
    void Awake() {
        scrollPanel = transform.Find("Panel");
        messagePanel = transform.Find("ShortagePanel");

        heartNumLabelTransform = scrollPanel.transform.Find("HeartNum/Label");

        /// ボタン処理登録
        EventDelegate onExchangeButton = new EventDelegate(this, "OnExchangeButton");
        UIEventTrigger exchangeButton = (UIEventTrigger)(scrollPanel.Find("ExchangeButton").GetComponent<UIEventTrigger>());
        exchangeButton.onClick.Add(onExchangeButton);

        EventDelegate onCloseButton = new EventDelegate(this, "OnCloseButton");
        UIEventTrigger messageCloseButton = (UIEventTrigger)(messagePanel.Find("CloseButton").GetComponent<UIEventTrigger>());
        messageCloseButton.onClick.Add(onCloseButton);

        EventDelegate onShopButton = new EventDelegate(this, "OnShopButton");
        UIEventTrigger messageShopButton = (UIEventTrigger)(messagePanel.Find("ShopButton").GetComponent<UIEventTrigger>());
        messageShopButton.onClick.Add(onShopButton);
    }

    void Start() {
        StartCoroutine(GetTicketTask());
    }

    // Update is called once per frame
    void Update() {
    }

    /// <summary>
    ///  通信
    /// </summary>
    IEnumerator GetTicketTask() {
        // 参稿チケットデータ取得通信
        var sendDic = new Dictionary<string, object>();
        sendDic.Add("vote_id", VoteHomeDao.mVoteDto.MVoteId);
        // Yielding on the request coroutine makes SetLayout wait until the request has finished
        // before reading VoteTicketCheckDao.
        yield return StartCoroutine(VoteTicketCheckDao.Using("/api/get_vote_ticket_check_api.php", sendDic));

        SetLayout();
    }

    public void SetLayout() {
        /// アイコン
        if(VoteTicketCheckDao.ImageFileName != null) {
            // The texture arrives later through the callback, which fixes the width at 120 and
            // scales the height by the aspect ratio, e.g. a 240x120 texture gives ratio 2 and
            // height 60.
            iconBackground.AddComponent<LazyLoadTexture>().SetUrl(VoteTicketCheckDao.ImageFileName, (Texture2D texture) => {
                float ratio = ((float)texture.width / (float)texture.height);

                UITexture imageTexture = iconBackground.transform.Find("ImageTexture").GetComponent<UITexture>();
                imageTexture.mainTexture = texture;
                imageTexture.width = 120;
                imageTexture.height = Convert.ToInt32(120.0f / ratio);
            });
        }

        // ヘッダ
        scrollPanel.Find("Header/Label").GetComponent<UISprite>().spriteName = headerLabel;
        messagePanel.Find("Header/Label").GetComponent<UISprite>().spriteName = headerLabel;

        // タイトル
        scrollPanel.Find("TitleLabel").GetComponent<UILabel>().text = string.Format(Message.VoteTicketName, VoteTicketCheckDao.TicketCheckData.Name);
        // レイアウト
        scrollPanel.Find("Label").GetComponent<UILabel>().text = Message.VoteTicketLabel;
        scrollPanel.Find("SubLabel").GetComponent<UILabel>().text = string.Format(Message.VoteTicketSubLabel,  VoteTicketCheckDao.TicketExchangeRatio);

        // ハートの交換枚数
        ticketNumInput = heartNumLabelTransform.GetComponent<UIInput>();
        // Every layout resets the count to 1, including the relayout after a confirmed exchange.
        ticketNumInput.value = FIRST_VALUE.ToString();
        // Three characters cap the count at 999.
        ticketNumInput.characterLimit = MAX_CHAR_CAPITAL;
        ticketNumInput.keyboardType = UIInput.KeyboardType.NumberPad;
        // EventDelegate.Set replaces any earlier onChange handlers, so repeated SetLayout calls
        // don't stack SetExchangeAfter.
        EventDelegate.Set(ticketNumInput.onChange, new EventDelegate.Callback(this.SetExchangeAfter));

        // ハート
        scrollPanel.Find("Point/Title/Label").GetComponent<UILabel>().text = Message.VoteTicketExchangeHeart;
        scrollPanel.Find("Point/BeforeLabel").GetComponent<UILabel>().text = string.Format(Message.VoteTicketExchangeHeartLabel, UserDao.Heart);
        // スロットチケット
        scrollPanel.Find("Ticket/Title/Label").GetComponent<UILabel>().text = Message.VoteTicketExchangeTicket;
        // The before labels show current balances; SetExchangeAfter fills the matching after
        // labels.
        scrollPanel.Find("Ticket/BeforeLabel").GetComponent<UILabel>().text = string.Format(Message.VoteTicketExchangeTicketLabel, VoteTicketCheckDao.TotalTicketCount);

        // 再描画
        SetExchangeAfter();

        // ボタンラベル
        scrollPanel.Find("ExchangeButton/Label").GetComponent<UILabel>().text = Message.VoteTicketExchangeButton;
        scrollPanel.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.Close;
        messagePanel.Find("ShopButton/Label").GetComponent<UILabel>().text = Message.Shop;
        messagePanel.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.Close;
    }

    /// <summary>
    /// Reads the label text rather than the input value, checks it as 1 to 999, then compares it
    /// with the heart balance.
    /// </summary>
    public void OnExchangeButton() {
        // 1 ~ 999
        string num = heartNumLabelTransform.GetComponent<UILabel>().text;
        if(!Validation(num)) {
            CommonPopupManager.ShowSmallPopupMessage(Message.VoteTicketInputError, null, 20, null, false, false, "[0e1438]");
            return;
        }

        // Validation allows at most three digits, so this conversion can't overflow.
        int n = Convert.ToInt32(num);
        int totalHeart = Convert.ToInt32(UserDao.Heart);

        // Asking for more hearts than owned hides the form and fades in the shortage panel instead
        // of confirming.
        if(n > totalHeart) {
            // 不足
            scrollPanel.gameObject.SetActive(false);
            messagePanel.Find("Label").GetComponent<UILabel>().text = Message.VoteTicketShortageLabel;
            SetTweenVisible(messagePanel.gameObject);
            messagePanel.gameObject.SetActive(true);
        } else if(n != 0) {
            // The close callback first notifies the opener, then rebuilds the layout from the
            // current UserDao and VoteTicketCheckDao values.
            GameObject popupTicketObj = CommonPopupManager.ShowPopup((GameObject)Resources.Load("Prefabs/Popup/VoteEvent/VoteTicketExchangeConfirmPopup"), () => {
                if(getTicketCallBack != null) {
                    getTicketCallBack();
                }
                SetLayout();
            });

            VoteTicketConfirmPopup popupScript = popupTicketObj.GetComponent<VoteTicketConfirmPopup>();
            // Passes the validated heart count on to the confirmation popup.
            popupScript.SetLayout(n);
            
        }
    }

    /// <summary>
    /// Previews balances after exchanging the typed count. Invalid or empty input counts as 0, so
    /// the after values equal the current ones. Example: with 10 hearts, input 3, ratio 5 and 2
    /// tickets, the result is 7 hearts and 17 tickets.
    /// </summary>
    public void SetExchangeAfter() {
        string num = ticketNumInput.value;
        int n;
        if(!Validation(num)) {
            n = 0;
        } else {
            n = Convert.ToInt32(num);
        }

        // ハート
        int totalHeart = UserDao.Heart;
        int afterHeart = totalHeart - n;
        // A negative result hides the heart row and shows the shortage text instead of an after
        // value.
        if(afterHeart >= 0) {
            scrollPanel.Find("Point").gameObject.SetActive(true);
            scrollPanel.Find("Point/AfterLabel").GetComponent<UILabel>().text = string.Format(Message.VoteTicketExchangeHeartLabel, afterHeart);
            scrollPanel.Find("Point/AfterLabel").gameObject.SetActive(true);
            scrollPanel.Find("Point/Icon").gameObject.SetActive(true);
            // ハートが不足
            scrollPanel.Find("ShortageInfoLabel").GetComponent<UILabel>().text = string.Empty;
            scrollPanel.Find("ShortageInfoLabel").gameObject.SetActive(false);
        } else {
            scrollPanel.Find("Point").gameObject.SetActive(false);
            // ハートが不足
            scrollPanel.Find("ShortageInfoLabel").GetComponent<UILabel>().text = Message.VoteTicketShortageLabel;
            scrollPanel.Find("ShortageInfoLabel").gameObject.SetActive(true);
        }

        // スロットチケット
        int totalTicket = VoteTicketCheckDao.TotalTicketCount;
        // Each heart yields TicketExchangeRatio tickets.
        int addTicket = n * VoteTicketCheckDao.TicketExchangeRatio;
        int afterTotalTicket = totalTicket + addTicket;
        scrollPanel.Find("Ticket/AfterLabel").GetComponent<UILabel>().text = string.Format(Message.VoteTicketExchangeTicketLabel, afterTotalTicket);
        scrollPanel.Find("Ticket/AfterLabel").gameObject.SetActive(true);
    }

    /// <summary>
    /// 入力できる文字数、入力文字の禁止文字、バリデーション
    /// </summary>
    /// <returns><c>true</c>, if the input is valid, <c>false</c> otherwise.</returns>
    public bool Validation(string text) {
        // Only strings of one to three ASCII digits with a value of at least 1 pass. For example,
        // "000" fails the final check, while "007" passes as 7.
        if(text.Length <= 0 || text.Length > MAX_CHAR_CAPITAL) {
            Debug.Log("文字の長さが不正です : " + text);
            return false;
        }

        // 入力された文字に禁止文字が含まれているかどうか
        if(Regex.IsMatch(text, PATTERN_SPECIAL) || !Regex.IsMatch(text, @"^[0-9]+\z")) {
            Debug.Log("不正です : " + text);
            return false;
        }


        // 0数以下は不正
        if(Convert.ToInt32(text) <= 0) {
            Debug.Log("0個以下です : " + text);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Used both by the shortage panel's close button and after the shop popup closes.
    /// </summary>
    public void OnCloseButton() {
        CommonPopupManager.ClosePopup();
    }

    public void OnShopButton() {
        // Stores the HEART tab in session data before the shop opens; closing the shop also closes
        // this popup.
        SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.HEART);
        CommonPopupManager.ShowPopup((GameObject)Resources.Load("Prefabs/Popup/ShopPopup"), () => {
            OnCloseButton();
        });
    }

    /// <summary>
    /// ポップアップの表示タイプをアニメーション
    /// </summary>
    /// <param name="gameObject">アニメーションさせるオブジェクト</param>
    void SetTweenVisible(GameObject gameObject) {
        // A new TweenAlpha is added on each call, and resetting before playing starts the fade
        // from alpha 0 over 0.3 seconds.
        TweenAlpha tween = gameObject.AddComponent<TweenAlpha>();
        tween.style = UITweener.Style.Once;
        tween.from = 0f;
        tween.to = 1f;
        tween.duration = 0.3f;
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    /// <summary>
    /// Lets the opener register code to run after the confirmation popup closes.
    /// </summary>
    public void SetVoteHomeGetTicket(Action callback) {
        getTicketCallBack = callback;
    }
}
