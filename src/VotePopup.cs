/*
 * Drives the vote popup for one character. ShowPopup stores the character and vote ids, picks the
 * overall or group tab from VoteSelectNumberDao.GroupId, fills and colours the layout, starts the
 * image downloads and builds the multiplier drum roll. The drum roll's children are named by their
 * multiplier. The initial centring or a tap (OnTapRange) feeds PostTicketCalculation, which writes
 * the point labels and sets useTicket. OnSendButton checks useTicket against
 * VoteSelectNumberDao.TicketNumber and opens either a shortage message that leads to the ticket
 * exchange popup, or the vote confirm popup. voteCharaId and chooseCenterObject keep their values,
 * so ShowPopup can be rerun on this instance after those popups close.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using SolteDor;

/// <summary>
/// 選抜総選挙_「投票する」ポップアップ
/// </summary>
public class VotePopup : MonoBehaviour
{

    //　キャラクターID
    private static int voteCharaId = 0;

    //　タブ番号
    private int currentTab;

    // ポップアップタイトル
    [Header("PopupTitle"), SerializeField] private UISprite titleBackgroud;
    /// <summary>
    /// The title sprite and label are recoloured and retitled per tab in SetLayout.
    /// </summary>
    [SerializeField] private UILabel titleLabel;

    // 左側キャラクター
    [Header("Chara"), SerializeField] private Transform charaObject;
    [SerializeField] private GameObject groupBackgroud;

    // 右側チケット
    [Header("Ticket"), SerializeField] private GameObject multiTicket;
    [SerializeField] private GameObject groupTicket;

    // 倍率ドラムロール
    [Header("DrumRoll"), SerializeField] private GameObject drumRollObject;
    [SerializeField] private GameObject rangeListObject;
    [Header("Label"), SerializeField] private UILabel ticketItemLabel;

    /// <summary>
    /// Assigned in SetDrumRoll and read by OnItemCenter, so the centring callback only works once
    /// SetDrumRoll has run.
    /// </summary>
    private UIGrid drumRollGrid;

    // 投票成功後のダイアログ用投票ID
    private int mVoteId = 0;

    // 使用予定チケット
    private int useTicket = 0;

    // 倍率ドラムロール中央にあるオブジェクト
    private GameObject chooseCenterObject;

    // SEの重複鳴動を防ぐ
    public  bool  isDone;

    // アクション終了コールバック
    private System.Action useTicketCallBack = null;

    // ピンクの色
    Color colorPink;

    // パープルの色
    Color colorPurple;

    // 「投票する」ボタン
    [Header("Button"), SerializeField] private GameObject sendButton;
    [SerializeField] private UISprite buttonSprite;

    /// <summary>
    /// タブ種類
    /// </summary>
    private enum TAB
    {
        /// <summary>
        /// These values are compared as ints against currentTab, so SetLayout's switch depends on
        /// them staying 1 and 2.
        /// </summary>
        MULTI = 1,
        GROUP = 2,
    }

    private void Update()
    {

    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Initialize()
    {
        // A GroupId of 0 selects the overall (MULTI) layout. Any other value, including a negative
        // one, selects the group layout.
        if (VoteSelectNumberDao.GroupId == 0)
        {
            currentTab = (int)TAB.MULTI;
        }
        else
        {
            currentTab = (int)TAB.GROUP;
        }

        // ハッシュ値からColorを設定
        ColorUtility.TryParseHtmlString("#E52A90", out colorPink);
        // The parse result is ignored. Both colours must be set before SetLayout reads them, which
        // is why Initialize runs first in ShowPopup.
        ColorUtility.TryParseHtmlString("#8346E2", out colorPurple);
    }

    /// <summary>
    /// 演出（ポップアップ表示）
    /// </summary>
    /// <param name="charaId">キャラクターID</param>
    /// <param name="voteId">投票ID</param>
    public void ShowPopup(int charaId, int voteId)
    {
        // voteCharaId is static, so the value is shared by every VotePopup and reused when
        // OnSendButton's callbacks call ShowPopup again.
        voteCharaId = charaId;
        mVoteId = voteId;

        // 初期化
        Initialize();

        // レイアウト表示
        SetLayout();

        // キャラクター情報
        SetCharaInfo();

        // SE終了待ち
        isDone = false;
    }

    /// <summary>
    /// レイアウト表示
    /// </summary>
    private void SetLayout()
    {
        // マルチか専属か
        switch (currentTab)
        {
            // The overall tab shows only the multi ticket panel and the multi background, and
            // hides the group versions.
            case (int)TAB.MULTI:
                titleBackgroud.color = colorPink; // ポップアップ背景色

                titleLabel.text = Message.VoteCommonMultiRanking; // 「リンクラシ全体」
                multiTicket.SetActive(true);      // マルチチケット
                // A fever multiplier other than 1 downloads the fever image. The Fever child is
                // only activated inside the callback, after the texture arrives.
                if (VoteSelectNumberDao.FeverOdds != 1)
                {
                    StartCoroutine(CommonWebRequest.Texture(
                                        VoteSelectNumberDao.FeverImageFileName, (texture) =>
                                        {
                                            multiTicket.transform.Find("Fever").gameObject.SetActive(true);
                                            multiTicket.transform.Find("Fever").GetComponent<UITexture>().mainTexture = texture;
                                        }));
                }
                else
                {
                    multiTicket.transform.Find("Fever").gameObject.SetActive(false);
                }
                groupTicket.SetActive(false);

                charaObject.Find("MultiBackground").gameObject.SetActive(true);
                charaObject.Find("GroupBackground").gameObject.SetActive(false);

                multiTicket.transform.Find("Title").GetComponent<UILabel>().text = Message.VoteCommonMultiRanking; // 「リンクラシ全体ランキング」
                buttonSprite.color = colorPink;

                // 「全チームランキング」バナー
                if (VoteSelectNumberDao.ImageFileName != null)
                {
                    // The banner is scaled to a fixed width of 200 while keeping its aspect ratio.
                    // For example, a 400x200 image gives ratio 2 and height 100.
                    multiTicket.AddComponent<LazyLoadTexture>().SetUrl(VoteSelectNumberDao.ImageFileName, (Texture2D texture) =>
                    {
                        float ratio = (float)texture.width / (float)texture.height;
                        UITexture uiTexture = multiTicket.transform.Find("ImageTexture").GetComponent<UITexture>();
                        uiTexture.mainTexture = texture;
                        uiTexture.width = 200;
                        uiTexture.height = Convert.ToInt32(200 / ratio);
                    });
                }

                break;
            // The group tab mirrors the overall branch on groupTicket, titling it with
            // VoteSelectNumberDao.GroupName and colouring it purple.
            case (int)TAB.GROUP:
                titleBackgroud.color = colorPurple; // ポップアップ背景色

                titleLabel.text = VoteSelectNumberDao.GroupName; // 「ユニット名」
                multiTicket.SetActive(false);                    // マルチチケット
                if (VoteSelectNumberDao.FeverOdds != 1)
                {
                    StartCoroutine(CommonWebRequest.Texture(
                                        VoteSelectNumberDao.FeverImageFileName, (texture) =>
                                        {
                                            groupTicket.transform.Find("Fever").gameObject.SetActive(true);
                                            groupTicket.transform.Find("Fever").GetComponent<UITexture>().mainTexture = texture;
                                        }));
                }
                else
                {
                    groupTicket.transform.Find("Fever").gameObject.SetActive(false);
                }
                groupTicket.SetActive(true);

                charaObject.Find("MultiBackground").gameObject.SetActive(false);
                charaObject.Find("GroupBackground").gameObject.SetActive(true);

                groupTicket.transform.Find("GroupTitle").GetComponent<UILabel>().text = VoteSelectNumberDao.GroupName; // 「ユニット名」
                groupTicket.transform.Find("MultiTitle").GetComponent<UILabel>().text = Message.VoteCommonMultiRanking; // 「リンクラシ全体ランキング」
                buttonSprite.color = colorPurple;

                // ユニットバナー
                if (VoteSelectNumberDao.ImageFileName != null)
                {
                    // Same 200-wide, aspect-preserving sizing as the overall banner, applied to
                    // the group panel's ImageTexture.
                    groupTicket.AddComponent<LazyLoadTexture>().SetUrl(VoteSelectNumberDao.ImageFileName, (Texture2D texture) =>
                    {
                        float ratio = (float)texture.width / (float)texture.height;
                        UITexture uiTexture = groupTicket.transform.Find("ImageTexture").GetComponent<UITexture>();
                        uiTexture.mainTexture = texture;
                        uiTexture.width = 200;
                        uiTexture.height = Convert.ToInt32(200 / ratio);
                    });
                }
                break;
        }

        // 選べる投票チケット
        ticketItemLabel.text = string.Format(Message.VoteCommonTicketItemLabel, VoteSelectNumberDao.TicketNumber.ToString("#,0")); // 「選べる投票チケット: 100枚」

        // 倍率のドラムロール
        StartCoroutine(SetDrumRoll());

        // 「投票する」ボタン
        sendButton.transform.Find("Label").GetComponent<UILabel>().text = Message.VotePopupVoteButton; // 「投票する」

        // ボタンのコールバック設定
        EventDelegate del = new EventDelegate(this, "OnSendButton");
        // The EventDelegate binds OnSendButton by its name string, so renaming that method
        // silently breaks the button. Each SetLayout call appends another delegate to onClick.
        UIEventTrigger trigger = buttonSprite.transform.GetComponent<UIEventTrigger>();
        trigger.onClick.Add(del);
    }

    /// <summary>
    /// 左側のキャラクター情報
    /// </summary>
    private void SetCharaInfo()
    {
        // The character image loads asynchronously, while the name and title below are set at
        // once. Wide or square images (ratio at least 1) become a 120x120 box. Taller ones get
        // width 100 and proportional height: a 200x400 image, ratio 0.5, gets height 200.
        StartCoroutine(CommonWebRequest.Texture(
                          VoteSelectNumberDao.CharaImgUrl, (texture) =>
                          {
                              // サイズ調整
                              float ratio = (float)texture.width / (float)texture.height;
                              if (ratio >= 1f)
                              {
                                  charaObject.transform.Find("Icon").GetComponent<UITexture>().width = 120;
                                  charaObject.transform.Find("Icon").GetComponent<UITexture>().height = 120;
                              }
                              else
                              {
                                  charaObject.Find("Icon").GetComponent<UITexture>().width = 100;
                                  charaObject.Find("Icon").GetComponent<UITexture>().height = Convert.ToInt32(100 / ratio);
                              }

                              charaObject.Find("Icon").GetComponent<UITexture>().mainTexture = texture;
                          }));
        charaObject.Find("Name").GetComponent<UILabel>().text = VoteSelectNumberDao.CharaName;
        charaObject.Find("Title").GetComponent<UILabel>().text = VoteSelectNumberDao.CharaTitle;
    }

    /// <summary>
    /// 倍率のドラムロール設定
    /// </summary>
    private IEnumerator SetDrumRoll()
    {
        // The list is activated while the grid is set up and centred, and it is closed again at
        // the end of the coroutine.
        rangeListObject.SetActive(true); // ＳＥ鳴動のためActive化
        GameObject rangeList = drumRollObject.transform.Find("RangeList").gameObject;

        drumRollGrid = rangeList.transform.Find("ScrollView/Grid").GetComponent<UIGrid>();

        // 倍率ドラムロール一覧
        GameObject firstCenterObject = null;
        // グリッド中央検出時の処理
        UICenterOnChild centerOnChild = drumRollGrid.GetComponent<UICenterOnChild>();
        // Each time the grid settles on a child, OnItemCenter recolours the labels.
        centerOnChild.onCenter = this.OnItemCenter;

        // Every child gets a tap delegate that passes its own Transform to OnTapRange, which is
        // bound by name string.
        if (drumRollGrid.GetChildList() != null)
        {
            foreach (var obj in drumRollGrid.GetChildList())
            {
                EventDelegate del = new EventDelegate(this, "OnTapRange");
                del.parameters[0].value = obj;

                UIEventTrigger trigger = obj.GetComponent<UIEventTrigger>();
                trigger.onClick.Add(del);

                // 選択できる倍率一覧　ALLは0
                if (obj.gameObject.name == "0")
                {
                    obj.gameObject.GetComponent<UILabel>().text = Message.VotePopupRangeAllLabel; // ALL
                }

                // The first time through, chooseCenterObject is still null, so the child named "1"
                // becomes the starting centre and its points are calculated. On later runs the
                // child the player last tapped is used instead. If no child matches, useTicket
                // keeps its earlier value.
                if (chooseCenterObject == null && obj.gameObject.name == "1")
                {
                    firstCenterObject = obj.gameObject; // (1倍)を番兵

                    // ドラムロール中央の倍率直下に表示されている獲得ポイントの計算
                    // 全選抜の場合、専属総合選抜の場合
                    PostTicketCalculation(Convert.ToInt32(obj.gameObject.name));
                }
                else if (chooseCenterObject != null && chooseCenterObject == obj.gameObject)
                {
                    firstCenterObject = chooseCenterObject; // 選択した値を保持

                    // ドラムロール中央の倍率直下に表示されている獲得ポイントの計算
                    // ユニット専属選抜の場合
                    PostTicketCalculation(Convert.ToInt32(chooseCenterObject.name));
                }
            }
        }

        // グリッドのスクロール可/不可
        drumRollObject.transform.Find("RangeList/ScrollView").GetComponent<UIScrollView>().enabled = true;

        // グリッドの表示位置を制御可/不可
        drumRollGrid.enabled = true;

        // Both names must parse as numbers for the value comparison in SortByNumericNameDesc. The
        // ALL entry is named "0".
        drumRollGrid.onCustomSort = SortByNumericNameDesc;
        drumRollGrid.Reposition();
        // Waiting one frame lets the repositioned grid settle before CenterOn measures child
        // positions.
        yield return null;

        // 検出用オブジェクトを初期位置まで移動 1倍の位置
        if (firstCenterObject != null)
        {
            // firstCenterObject stays null if no child is named "1" and none matches
            // chooseCenterObject. In that case the grid is not recentred.
            centerOnChild.CenterOn(firstCenterObject.transform);
        }

        // After this the list only reappears through OnTapDrumRoll.
        rangeListObject.SetActive(false); // ドラムロールリストを閉じる

    }

    /// <summary>
    /// ドラムロール中央の倍率直下に表示されている獲得ポイントの計算
    /// </summary>
    /// <param name="range">倍率</param>
    private void PostTicketCalculation(int range)
    {
        // ALL対応
        if (range == 0)
        {
            // ALL (range 0) uses the full ticket count as the base. useTicket becomes TicketNumber
            // itself, without the fever factor.
            drumRollObject.transform.Find("Label").GetComponent<UILabel>().text = Message.VotePopupRangeAllLabel; // ALL

            // フィーバー倍率
            if (VoteSelectNumberDao.FeverOdds != 1)
            {
                // With fever, the displayed points are base times FeverOdds. For example, 1500
                // tickets with odds 2 display 3,000.
                int odds = VoteSelectNumberDao.TicketNumber * VoteSelectNumberDao.FeverOdds;
                multiTicket.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, odds.ToString("#,0"));

                float groupTicket = (odds * 0.5f);
                // The group label shows the full amount, and the multi label shows half of it,
                // floored. With odds 3,000 these are 3,000 and 1,500.
                this.groupTicket.transform.Find("GroupLabel").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, odds.ToString("#,0"));
                this.groupTicket.transform.Find("MultiLabel").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, Mathf.Floor(groupTicket).ToString("N0"));
            }
            else
            {
                multiTicket.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, VoteSelectNumberDao.TicketNumber.ToString("#,0"));

                // Without fever the base is shown unchanged. With 1,500 tickets, the group label
                // shows 1,500 and the multi label shows 750.
                float groupTicket = (VoteSelectNumberDao.TicketNumber * 0.5f);
                this.groupTicket.transform.Find("GroupLabel").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, VoteSelectNumberDao.TicketNumber.ToString("#,0"));
                this.groupTicket.transform.Find("MultiLabel").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, Mathf.Floor(groupTicket).ToString("N0"));
            }
            // This is the value OnSendButton compares against the ticket count.
            useTicket = VoteSelectNumberDao.TicketNumber;
        }
        else
        {
            // A numeric multiplier shows its own number in the drum roll label and uses it as the
            // base.
            drumRollObject.transform.Find("Label").GetComponent<UILabel>().text = range.ToString();

            // フィーバー倍率
            if (VoteSelectNumberDao.FeverOdds != 1)
            {
                // Example: range 3 with FeverOdds 2 gives 6, so the group label reads 6 and the
                // multi label reads floor(3.0) = 3.
                int odds = range * VoteSelectNumberDao.FeverOdds;
                multiTicket.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, odds.ToString("#,0"));

                float groupTicket = (odds * 0.5f);
                this.groupTicket.transform.Find("GroupLabel").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, odds.ToString("#,0"));
                this.groupTicket.transform.Find("MultiLabel").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, Mathf.Floor(groupTicket).ToString("N0"));
            }
            else
            {
                // Without fever, range 3 shows 3 on the group label and floor(1.5) = 1 on the
                // multi label.
                multiTicket.transform.Find("Label").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, range.ToString("#,0"));

                float groupTicket = (range * 0.5f);
                this.groupTicket.transform.Find("GroupLabel").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, range.ToString("#,0"));
                this.groupTicket.transform.Find("MultiLabel").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, Mathf.Floor(groupTicket).ToString("N0"));
            }
            // useTicket takes the multiplier, not the fever-scaled amount.
            useTicket = range;
        }
    }

    /// <summary>
    /// ドラムロール倍率検出
    /// </summary>
    /// <param name="center">項目</param>
    private void OnItemCenter(GameObject center)
    {
        // Every child except the centred one is set to the light grey label colour.
        foreach (var child in drumRollGrid.GetChildList())
        {
            if (center != child.gameObject)
            {
                UILabel text = child.gameObject.GetComponent<UILabel>();
                text.color = new Color(235 / 255f, 235 / 255f, 235 / 255f);
            }
        }

        // A null center leaves all labels grey. Otherwise the centred label gets the dark
        // highlight colour.
        if (center != null)
        {
            UILabel text = center.GetComponent<UILabel>();
            text.color = new Color(33 / 255f, 45 / 255f, 124 / 255f);
        }
    }

    /// <summary>
    /// ドラムロール降順ソート
    /// </summary>
    /// <param name="a">項目名  降順ソートのため「後/先」</param>
    /// <param name="b">項目名  降順ソートのため「先/後」</param>
    private int SortByNumericNameDesc(Transform a, Transform b)
    {
        // When both names parse as decimals they are ordered by value with x.CompareTo(y), so "1"
        // sorts before "5". Otherwise string.Compare is called with the arguments swapped, which
        // reverses the text order.
        decimal x;
        decimal y;

        if (decimal.TryParse(a.name, out x) && decimal.TryParse(b.name, out y))
        {
            return x.CompareTo(y);
        }
        // どちらかが数字でなかったら、文字列として再比較
        return string.Compare(b.name, a.name);
    }

    /// <summary>
    /// 倍率ドラムロール
    /// </summary>
    public void OnTapDrumRoll()
    {
        // Toggles the drum roll list open or closed.
        if (rangeListObject.activeSelf)
        {
            rangeListObject.SetActive(false);
        }
        else
        {
            rangeListObject.SetActive(true);
        }
    }

    /// <summary>
    /// 倍率ドラムロール
    /// </summary>
    public void OnTapRange(Transform t)
    {
        // Convert.ToInt32 throws FormatException if a child's name is not numeric, so drum roll
        // children must be named by their multiplier.
        int range = Convert.ToInt32(t.transform.gameObject.name);
        // Remembered so that a later SetDrumRoll run, after ShowPopup is called again, recentres
        // on this choice.
        chooseCenterObject = t.gameObject; // ドラムロール中央に現在表示している○○倍
        // 直下に表示されている獲得ポイントの計算
        PostTicketCalculation(range);
        rangeListObject.SetActive(false); // ドラムロールリストを閉じる
    }

    /// <summary>
    /// 「投票する」ボタン
    /// </summary>
    public void OnSendButton()
    {
        // ＳＥ重複鳴動を防ぐ
        if (isDone == true)
        {
            // isDone is reset only in ShowPopup, so taps after the first are ignored until the
            // popup is shown again.
            return;
        }

        isDone = true;
        // Zero, or more than the available tickets, leads to the shortage message. For example,
        // with 2 tickets and range 5 selected, the exchange route is offered.
        if (useTicket > VoteSelectNumberDao.TicketNumber || useTicket == 0)
        {
            string message = Message.VoteStatusGoTicketExchange; // 「投票チケットが不足しています。だら豆にご協力いただき、投票ケットを増やしましょう。」

            MessagePopup.Format button = new MessagePopup.Format();
            button.SetButton(Message.Yes, () =>
            {
                // Yes closes this popup and opens the exchange popup. Its callback runs
                // useTicketCallBack and then reruns ShowPopup with the active vote id.
                CommonPopupManager.ClosePopup();    // 現在のポップアップを閉じる
                // 投票ケットを増やすにポップアップ表示
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/VoteEvent/VoteTicketExchangePopup"), () =>
                {
                    if (this.useTicketCallBack != null)
                    {
                        useTicketCallBack();
                    }
                    this.ShowPopup(voteCharaId, VoteSelectNumberDao.VoteActiveStatusDto.MVoteId);
                });
            }, Message.No, () =>
            {
                // No closes the message and reruns ShowPopup, which also resets isDone.
                CommonPopupManager.ClosePopup();    // 現在のポップアップを閉じる
                this.ShowPopup(voteCharaId, VoteSelectNumberDao.VoteActiveStatusDto.MVoteId);
            });
            CommonPopupManager.ShowSmallPopupMessage(message, null, 20, button, false, false, "[0e1438]");
        }
        else
        {
            // The callback given here runs useTicketCallBack if one was registered through
            // SetVoteHomeUseTicket.
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/VoteEvent/VoteConfirmPopup"), (() =>
            {
                // 未選択で投票→戻って再度投票したときにSEがならない対応（isDone）
                if (this.useTicketCallBack != null)
                {
                    useTicketCallBack();
                }
            }));
            // FindObjectOfType returns the first active VoteConfirmPopup, so the confirm prefab
            // must already be in the scene when this line runs.
            var popup = FindObjectOfType<VoteConfirmPopup>();
            popup.ShowConfirmPopup(voteCharaId, mVoteId, useTicket);
        }
    }

    /// <summary>
    /// ×ボタン
    /// </summary>
    public void OnCloseButton()
    {
        // Closes the popup through CommonPopupManager. The drum roll state is not reset here.
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// ドラムロールを閉じる
    /// </summary>
    public void OnCloseDrumroll()
    {
        // Unlike OnTapDrumRoll, this only closes the list and never opens it.
        if (rangeListObject.activeSelf)
        {
            rangeListObject.SetActive(false);
        }
    }

    /// <summary>
    /// アクション終了時の処理
    /// </summary>
    public void SetVoteHomeUseTicket(System.Action callback)
    {
        // The stored action is invoked from the callbacks OnSendButton passes to
        // CommonPopupManager.ShowPopup. A null value means nothing is invoked.
        useTicketCallBack = callback;
    }
}
