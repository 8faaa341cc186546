/*
 * Builds and runs the gift box popup. ShowGiftBoxPopup loads the gift list through
 * GiftBoxPopupDao, then fills the header and clones one row per gift into the grid under
 * scrollPanel. It then shows the receive-all button, or a no-gift label when the list is empty.
 * The receive-all button sends every stock id from that same Dao list in one request through
 * AcquireAllGiftsDao, closes this popup and shows a small message popup chosen by the returned
 * status. For the time-limit and error outcomes, OK reopens a fresh gift box popup from its prefab
 * so the list loads again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
// ギフトボックスポップアップクラス
public class GiftBoxPopup : MonoBehaviour
{
    // 変数宣言
    [SerializeField]
    private Transform scrollPanel; // ギフトボックスポップアップのスクロールパネル
    private Transform grid;
    private Transform contentHeader; // ギフトボックスポップアップのヘッダー
    /// <summary>
    /// Assigned only when the list has at least one gift, which is also the only case where the
    /// button is made visible for OnAcquireAllButton to use.
    /// </summary>
    private Transform acquireAllButton; // 全て受け取るボタン

    // listレスポンス時以外ではリターン値をみて手動でメッセージを出して再描画する(大基本)

    // ギフトボックスポップアップ用の大枠オブジェクト表示
    public void ShowGiftBoxPopup()
    {
        StartCoroutine(GetGiftBoxPopupInfo());
    }
    // ギフトボックスポップアップで必要な情報を取得して画面表示する
    private IEnumerator GetGiftBoxPopupInfo()
    {
        // Waits for the Dao load to finish so GiftBoxPopupList is filled before any row is built.
        yield return StartCoroutine(GiftBoxPopupDao.Using());

        SetGiftBoxPopup(GiftBoxPopupDao.GiftBoxPopupList);
    }
    // ギフトボックスを画面に表示
    private void SetGiftBoxPopup(IList<GiftBoxPopupDto> giftBoxPopupList)
    {
        // The grid must be found before CreateEachGiftObject, because each clone is parented to
        // it.
        grid = scrollPanel.Find("GiftBoxGrid");

        // Also caches contentHeader, which ActivateAcquireAllButton reads later, so this call has
        // to come first.
        SetTitleLabel();

        if ( giftBoxPopupList.Count > 0 )
        {
            foreach ( GiftBoxPopupDto giftBoxPopupDto in giftBoxPopupList )
            {
                CreateEachGiftObject(giftBoxPopupDto);
            }

            // Reposition runs once, after all rows exist, so the UIGrid lays them out together.
            GridReposition();

            ActivateAcquireAllButton();
        }
        else
        {
            Transform noGiftLabel = transform.Find("NoGiftLabel");
            noGiftLabel.GetComponent<UILabel>().text = Message.GiftBoxNoGiftLabel;
            noGiftLabel.gameObject.SetActive(true);
        }
    }

    private void SetTitleLabel()
    {
        contentHeader = transform.Find("ContentHeader");

        contentHeader.Find("TitleLabel").GetComponent<UILabel>().text = Message.GiftBoxTitle;
    }
    // ギフトになるオブジェクト(EachGift)をクローンして設定
    private void CreateEachGiftObject(GiftBoxPopupDto giftBoxPopupDto)
    {
        // EachGiftBase is a template under scrollPanel; each gift gets its own clone under grid,
        // named after its stock id and activated.
        GameObject eachGiftObject = scrollPanel.Find("EachGiftBase").gameObject;
        GameObject cloneObject = Instantiate(eachGiftObject, grid);

        cloneObject.name = giftBoxPopupDto.UStockId.ToString();
        cloneObject.SetActive(true);

        GameObject baseBackground = cloneObject.transform.Find("BaseBackground").gameObject;
        // The icon loads asynchronously while the labels below are filled at once; the texture is
        // assigned only if the callback gets a non-null one, otherwise the template's icon stays.
        StartCoroutine(CommonWebRequest.Texture(giftBoxPopupDto.IconFilePath, texture =>
        {
            if(texture != null)
            {
                baseBackground.transform.Find("GiftIcon").GetComponent<UITexture>().mainTexture = texture;
            }
        }));

        UILabel sendInfoLabel = baseBackground.transform.Find("SendInfoLabel").GetComponent<UILabel>();
        sendInfoLabel.text = giftBoxPopupDto.SendInfo;

        UILabel itemNameLabel = baseBackground.transform.Find("ItemNameLabel").GetComponent<UILabel>();
        itemNameLabel.text = giftBoxPopupDto.ItemName;

        UILabel timeLimitLabel = baseBackground.transform.Find("TimeLimitLabel").GetComponent<UILabel>();
        timeLimitLabel.text = Message.GiftBoxTimeLimitLabel;

        UILabel endDateLabel = baseBackground.transform.Find("EndDateLabel").GetComponent<UILabel>();
        endDateLabel.text = giftBoxPopupDto.ReceiveEndDate;
    }
    // GridレイアウトのRepositionで位置リフレッシュ
    private void GridReposition()
    {
        UIGrid uiGrid = grid.gameObject.GetComponent<UIGrid>();
        uiGrid.Reposition();
    }
    // 全てのギフトを受け取るボタンを設定して出現
    private void ActivateAcquireAllButton()
    {
        acquireAllButton = contentHeader.Find("AcquireAllButton");
        acquireAllButton.Find("AcquireAllLabel").GetComponent<UILabel>().text = Message.GiftBoxAcquireAllButtonLabel;
        acquireAllButton.gameObject.SetActive(true);
    }

    // 全てのギフトを受け取るボタンをクリック時
    public void OnAcquireAllButton()
    {
        // Disabling the button first stops a second press from starting another request while this
        // one runs.
        acquireAllButton.GetComponent<UIButton>().isEnabled = false; // ボタン無効化

        StartCoroutine(AcquireAllGifts());
    }

    // 全てのギフトを受け取る
    private IEnumerator AcquireAllGifts()
    {
        Dictionary<string, object> sendParam = new Dictionary<string, object>();
        sendParam.Add("u_stock_id", FormSendUStockIdList());

        yield return StartCoroutine(AcquireAllGiftsDao.Using(sendParam));

        // This popup is closed before any result or error popup is shown.
        OnCloseButton();

        // Status 0 (ERROR) goes straight to the error popup; any other value goes to
        // ShowAcquiredMessagePopup, whose default case, which LIST_DISPLAY also reaches, ends in
        // the error popup as well.
        if ( AcquireAllGiftsDao.AcquiredAllGiftsResult.GiftsAcquiredStatus != (int)ReturnStatus.ERROR )
        {
            ShowAcquiredMessagePopup(AcquireAllGiftsDao.AcquiredAllGiftsResult);
        }
        else
        {
            Debug.LogError("ギフト受け取りステータスがエラーなためエラー@AcquireAllGifts");
            ShowErrorPopup();
        }
    }

    /// <summary>
    /// Joins the stock ids of the list GiftBoxPopupDao last loaded, not the rows on screen.
    /// Example: ids 12 and 34 give "12,34," and the trim yields "12,34"; an empty list gives an
    /// empty string and skips the trim.
    /// </summary>
    private string FormSendUStockIdList()
    {
        string sendUStockIdList = string.Empty;

        foreach ( GiftBoxPopupDto giftBoxDto in GiftBoxPopupDao.GiftBoxPopupList )
        {
            sendUStockIdList += giftBoxDto.UStockId + ",";
        }

        if ( sendUStockIdList.EndsWith(",") )
        {
            sendUStockIdList = sendUStockIdList.Trim(',');
        }

        return sendUStockIdList;
    }

    /*
        「BACK」ボタン押下時の処理
        画面非表示
    */
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }

    // ギフト受け取り成功・失敗ポップアップ設定・表示
    private void ShowAcquiredMessagePopup(AcquiredAllGiftsDto acquiredAllGiftsResult)
    {
        MessagePopup.Format messagePopupFormType = SetMessagePopupForm(acquiredAllGiftsResult.GiftsAcquiredStatus);

        switch ( acquiredAllGiftsResult.GiftsAcquiredStatus )
        {
            case (int)ReturnStatus.ACQUIRED_SUCCESS:
                CommonPopupManager.ShowSmallPopupMessage(Message.AcquiredSuccessMessage, null, 40, messagePopupFormType);
                break;
            case (int)ReturnStatus.NOT_ACQUIRED_AMOUNT_LIMIT:
                CommonPopupManager.ShowSmallPopupMessage(Message.NotAcquiredAmountLimitMessage, null, 40, messagePopupFormType);
                break;
            case (int)ReturnStatus.NOT_ACQUIRED_EXCEED_TIME_LIMIT:
                CommonPopupManager.ShowSmallPopupMessage(Message.NotAcquiredExceedTimeLimitMessage, null, 40, messagePopupFormType);
                break;
            default:
                Debug.LogError("ギフト受け取りステータスが想定外のものなためエラー@ShowAcquiredMessagePopup");
                ShowErrorPopup();
                break;
        }
    }

    /// <summary>
    /// Success and amount-limit OK buttons only close the message; the time-limit OK also reopens
    /// the gift box from its prefab so the list reloads. An unmatched status returns a Format with
    /// no button set.
    /// </summary>
    private MessagePopup.Format SetMessagePopupForm(int resultStatus)
    {
        MessagePopup.Format messagePopupFormType = new MessagePopup.Format();

        switch ( resultStatus )
        {
            case (int)ReturnStatus.ACQUIRED_SUCCESS:
                messagePopupFormType.SetButton(Message.OK, () =>
                {
                    CommonPopupManager.ClosePopup();
                });
                break;
            case (int)ReturnStatus.NOT_ACQUIRED_AMOUNT_LIMIT:
                messagePopupFormType.SetButton(Message.OK, () =>
                {
                    CommonPopupManager.ClosePopup();
                });
                break;
            case (int)ReturnStatus.NOT_ACQUIRED_EXCEED_TIME_LIMIT:
                messagePopupFormType.SetButton(Message.OK, () =>
                {
                    CommonPopupManager.ClosePopup();

                    var giftBoxPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GiftBoxPopup"), null);
                    giftBoxPopup.GetComponent<GiftBoxPopup>().ShowGiftBoxPopup();
                });
                break;
            default:
                break;
        }

        return messagePopupFormType;
    }

    // エラーポップアップ表示
    private static void ShowErrorPopup()
    {
        // Static, so OK reopens the gift box through a new prefab instance rather than this
        // object, after closing the error message.
        MessagePopup.Format messagePopupFormType = new MessagePopup.Format();
        messagePopupFormType.SetButton(Message.OK, () =>
        {
            CommonPopupManager.ClosePopup();

            var giftBoxPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GiftBoxPopup"), null);
            giftBoxPopup.GetComponent<GiftBoxPopup>().ShowGiftBoxPopup();
        });

        CommonPopupManager.ShowSmallPopupMessage(Message.NotAcquiredUnexpectedErrorMessage, null, 40, messagePopupFormType);
    }

    // ギフトボックスポップアップ表示タイプ用の列挙型
    private enum ReturnStatus
    {
        /// <summary>
        /// Compared as ints with the server status: ERROR is 0 and the rest follow in order, so
        /// LIST_DISPLAY is 1, ACQUIRED_SUCCESS 2, NOT_ACQUIRED_AMOUNT_LIMIT 3 and
        /// NOT_ACQUIRED_EXCEED_TIME_LIMIT 4.
        /// </summary>
        ERROR = 0,
        LIST_DISPLAY,
        ACQUIRED_SUCCESS,
        NOT_ACQUIRED_AMOUNT_LIMIT,
        NOT_ACQUIRED_EXCEED_TIME_LIMIT
    }
}
