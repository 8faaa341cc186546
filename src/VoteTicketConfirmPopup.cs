/*
 * Asks whether to trade a number of hearts for vote tickets, sends the trade to the server and
 * then switches to a result panel. Awake caches the child transforms and button labels. SetLayout
 * must be called next with the heart count: it computes the tickets and binds the buttons by
 * method name. Yes runs a coroutine that posts the trade, waits for the response, parses it and
 * writes the new ticket total into three DAO stores before showing the faded-in result. Both close
 * buttons close the popup through CommonPopupManager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using SolteDor;

/// <summary>
/// 投票画面_ハート交換する確認画面ポップアップクラス
/// </summary>
public class VoteTicketConfirmPopup : MonoBehaviour
{
    //　交換するの領域
    private Transform mExchangeContainer;
    //　交換する　Yesボタン
    private Transform mExchangeButton;
    //　交換する　Noボタン
    private Transform mCloseButton;
    //　投票チケットコンプリートの領域
    private Transform mMessageContainer;
    //　投票チケットコンプリート　閉じるボタン
    private Transform mMessageClosebutton;
    // 消費する新星のビジュアル
    private int useExchangeHeart;
    // 獲得する交換チケット
    private int getExchangeTicket;
    // 必要な新星のビジュアル
    private int needHeart;
    private int checkResultStatus;
    // 交換アイテム項目名
    private const string PARAM_KEY_NAME = "m_exchange_item_id";
    // 交換アイテムid
    private int mExchangeItemId = 0;
    // 交換アイテム交換数
    private int mExchangeCount = 0;
    // 交換アイテム交換に必要なpt
    private int mExchangePoint = 0;
    // 交換アイテムを交換をしたときの所持pt
    private int mTotalPoint = 0;
    // 交換の可否
    private bool mExchangeFlag = false;
    // 交換完了画面で表示するヴィジュアル
    private int exchangeHeart;
    // 交換完了画面で表示するチケットの数
    private int exchangeTicket;
    // 交換アイテム名
    private string mItemName = string.Empty;
    // 交換完了画面で表示するタイトル
    private string headerLabel = "senkyo_pop_text_en";

    /// <summary>
    /// The Find paths are fixed, so renaming or moving these children in the prefab makes Find
    /// return null and the calls below fail.
    /// </summary>
    private void Awake()
    {
        mExchangeContainer = transform.Find("ExchangeContainer");
        mExchangeButton = mExchangeContainer.Find("ExchangeButton");
        mCloseButton = mExchangeContainer.Find("CloseButton");
        mMessageContainer = transform.Find("MessageContainer");
        mMessageClosebutton = mMessageContainer.Find("CloseButton");

        // 「Yes」ボタン
        mExchangeButton.Find("Label").GetComponent<UILabel>().text = Message.Yes;
        // 「No」ボタン
        mCloseButton.Find("Label").GetComponent<UILabel>().text = Message.No;
        // 「閉じる」ボタン
        mMessageContainer.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.Close;
    }

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// ハート交換用確認画面ポップアップのレイアウト設定
    /// </summary>
    /// <param name="heart">消費するハート数</param>
    public void SetLayout(int heart)
    {
        // Both the confirm and the result headers use the same sprite name.
        mExchangeContainer.Find("Header/Label").GetComponent<UISprite>().spriteName = headerLabel;
        mMessageContainer.Find("Header/Label").GetComponent<UISprite>().spriteName = headerLabel;

        // データセット
        useExchangeHeart = heart;
        // The ticket count is the hearts times the exchange ratio. For example, 3 hearts at ratio
        // 10 give 30 tickets.
        getExchangeTicket = heart * VoteTicketCheckDao.TicketExchangeRatio;


        // 「<color=GoldenRod>{0}ヴィジュアル</color>を消費して<color=GoldenRod>{1}枚</color>交換しますか？」
        mExchangeContainer.Find("MessageLabel").GetComponent<UILabel>().text = string.Format(Message.VoteTicketConfirmLabel, useExchangeHeart, getExchangeTicket);
        // 「一度交換すると獲得したヴィジュアルとチケットは元に戻せません。」
        mExchangeContainer.Find("MessageSubLabel").GetComponent<UILabel>().text = Message.VoteTicketConfirmSubLabel;

        // Yesボタン
        EventDelegate yesBtnDel = new EventDelegate(this, "OnTapUseButton");
        // Each button is bound by method name string, so these three handlers must keep their
        // names. Each SetLayout call adds the delegates again.
        UIEventTrigger yesBtnTrigger = mExchangeButton.GetComponent<UIEventTrigger>();
        yesBtnTrigger.onClick.Add(yesBtnDel);

        // No（×）ボタン
        EventDelegate closeBtnDel = new EventDelegate(this, "OnTapCloseButton");
        UIEventTrigger closeBtnTrigger = mCloseButton.GetComponent<UIEventTrigger>();
        closeBtnTrigger.onClick.Add(closeBtnDel);

        // 完了ポップアップの閉じるボタン
        EventDelegate messageBtnDel = new EventDelegate(this, "OnTapMessageCloseButton");
        UIEventTrigger messageBtnTrigger = mMessageClosebutton.GetComponent<UIEventTrigger>();
        messageBtnTrigger.onClick.Add(messageBtnDel);
    }

    /// <summary>
    /// Yesボタンアクション
    /// </summary>
    public void OnTapUseButton()
    {
        // サーバー通信開始
        StartCoroutine(ShowExchangeTask());
    }

    /// <summary>
    /// 交換タスク
    /// </summary>
    /// <returns>The exchange task.</returns>
    private IEnumerator ShowExchangeTask()
    {
        // SetResultDisplay waits until the API coroutine has finished and the totals have been
        // updated.
        yield return StartCoroutine(UseExchangeHeartInfo());
        SetResultDisplay();
    }

    /// <summary>
    /// 交換アイテム交換APIを使用する
    /// </summary>
    /// <returns>The exchange item.</returns>
    private IEnumerator UseExchangeHeartInfo()
    {
        // 投票イベントID
        int voteId = VoteHomeDao.mVoteDto.MVoteId;
        // 交換APIの返却データ
        string responseDataDic = string.Empty;
        // APIに渡す項目
        IDictionary<string, object> post = new Dictionary<string, object>();
        // The post sends the requested heart and ticket counts. The server's totals come back in
        // the response.
        post.Add("vote_id", voteId);
        post.Add("use_heart", useExchangeHeart);
        post.Add("get_ticket", getExchangeTicket);
        // API引き渡し
        var process = CommonWebRequest.Api("/api/use_vote_ticket_exchange_api.php", post, response =>
        {
            responseDataDic = response;
        }, true);
        // The enumerator is stepped manually, yielding one frame per step. responseDataDic is only
        // filled by the callback before MoveNext returns false.
        while (process.MoveNext())
        {
            yield return null;
        }
        // 交換処理をしたときのデータを反映
        IDictionary<string, object> dataDictionary = MiniJson.Deserialize(responseDataDic) as Dictionary<string, object>;
        // 交換アイテムを交換をしたときの総heart数
        exchangeHeart = Convert.ToInt32(dataDictionary["total_heart"]);
        // 交換アイテムを交換をしたときの投票チケット数
        exchangeTicket = Convert.ToInt32(dataDictionary["after_count"]);
        // 交換アイテム交換後の投票チケット数
        VoteSelectNumberDao.TicketNumber = exchangeTicket;
        // The same post-exchange count is written to all three stores. VotePopup's shortage check
        // reads VoteSelectNumberDao.TicketNumber.
        VoteHomeDao.TotalTicketCount = exchangeTicket;
        VoteTicketCheckDao.TotalTicketCount = exchangeTicket;
    }

    /// <summary>
    /// 交換完了したときの結果説明
    /// </summary>
    private void SetResultDisplay()
    {
        // The result text uses the requested useExchangeHeart and getExchangeTicket, not the
        // server's totals held in exchangeHeart and exchangeTicket.
        mExchangeContainer.gameObject.SetActive(false);

        // 「<color=GoldenRod>{0}ヴィジュアル</color>を交換して<color=GoldenRod>{1}枚</color>を獲得できました。」
        mMessageContainer.Find("MessageLabel").GetComponent<UILabel>().text = string.Format(Message.VoteTicketConfirmLabel2, useExchangeHeart, getExchangeTicket);
        // 「投票チケットを使用して選抜総選挙に投票しましょう。」
        mMessageContainer.Find("MessageSubLabel").GetComponent<UILabel>().text = Message.VoteTicketSubMessage;

        // The tween is set up before the container is activated, so the panel fades in from
        // transparent.
        SetTweenVisible(mMessageContainer.gameObject);
        mMessageContainer.gameObject.SetActive(true);
    }

    /// <summary>
    /// 交換する　Noボタンアクション
    /// </summary>
    public void OnTapCloseButton()
    {
        // Closes without calling the API, so no tickets change.
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// 投票チケット獲得完了ポップアップを閉じるボタンアクション
    /// </summary>
    public void OnTapMessageCloseButton()
    {
        // Closes after a completed exchange, with the DAO totals already updated.
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// テキストのフェードイン演出
    /// </summary>
    /// <param name="gameObject">演出を行うobject</param>
    private void SetTweenVisible(GameObject gameObject)
    {
        // Each call adds a new TweenAlpha component. ResetToBeginning applies alpha 0 before
        // PlayForward runs the single 0.3 second fade to 1.
        TweenAlpha tween = gameObject.AddComponent<TweenAlpha>();
        tween.style = UITweener.Style.Once;
        tween.from = 0;
        tween.to = 1;
        tween.duration = 0.3f;
        tween.ResetToBeginning();
        tween.PlayForward();
    }
}
