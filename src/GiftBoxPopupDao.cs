/*
 * Downloads the gifts waiting to be received and keeps them in static state for the gift box
 * popup. Using clears isDone and the list, steps the stock receive API one frame at a time, parses
 * the JSON, and rebuilds the list from the gift_box_list array, keeping only entries that pass
 * CheckGiftDataCompleted. The empty-response, null-parse and non-list paths each set isDone, close
 * the popup and show an error popup, leaving an empty list. The GiftBoxPopupList getter expects
 * Using to have finished; if it is read earlier, it closes the popup and shows an error, then
 * still returns a list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// プレゼントボックス　DAO
/// </summary>
public class GiftBoxPopupDao
{
    // シングルトン
    // データ取得完了かどうか
    private static bool isDone = false;
    static IList<GiftBoxPopupDto> giftBoxPopupList;

    /// <summary>
    /// プレゼントボックス　DAO　取得メソッド
    /// </summary>
    public static IList<GiftBoxPopupDto> GiftBoxPopupList
    {
        get
        {
            init();
            return giftBoxPopupList;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    static void init()
    {
        // isDone is false before the first Using call and from the start of Using until its last
        // step or an error path, so a read during the download raises this close-and-error pair.
        if (!isDone)
        {
            // ダウンロード始まってないのに取得しようとしたらエラー
            Debug.LogError("通信終了前に通信結果を取得しようとしたためエラー");
            CloseGiftBoxPopup ();
            ShowErrorPopup (Message.ApiErrorUnknown);
        }

        if (giftBoxPopupList == null)
        {
            //ここできるのはおかしい
            giftBoxPopupList = new List<GiftBoxPopupDto>();
        }
    }

    /// <summary>
    /// 使用
    /// </summary>
    public static IEnumerator Using()
    {
        isDone = false;
        // Resetting here means a failed download leaves an empty list rather than the gifts from
        // an earlier call.
        giftBoxPopupList = new List<GiftBoxPopupDto>();		// リストの初期化

        // サーバからの受信データ
        string responseData = string.Empty;

        //--- Webサーバと通信開始 ---//
        IEnumerator process = CommonWebRequest.Api("/api/stock_receive_api.php", null, (response) => {
            responseData = response;
        });
        while (process.MoveNext())
        {
            yield return null;
        }
        //--- Webサーバとの通信結果を受け取る ---//

        //【エラー処理】通信処理でエラーが起きていたらポップアップ表示してリターン
        if (String.IsNullOrEmpty(responseData))
        {
            Debug.LogError("通信処理のレスポンスデータが取れていないためエラー");
            // Set before the popups are shown, so any later read of the list does not trigger
            // init's own error as well.
            isDone = true;
            CloseGiftBoxPopup ();
            ShowErrorPopup (Message.ApiErrorUnknown);
            yield break;
        }

        //受信データの解析
        IDictionary<string, object> responseDataDictionary = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        //【エラー処理】通信処理でエラーが起きていたらポップアップ表示してリターン
        if (responseDataDictionary == null)
        {
            Debug.LogError("通信処理の受信パラメータのパース結果がnullなためエラー");
            isDone = true;
            CloseGiftBoxPopup ();
            ShowErrorPopup (Message.ApiErrorApiErrorCode);
            yield break;
        }

        // List取得、giftBoxPopupListに代入
        foreach(KeyValuePair<string, object> dp in responseDataDictionary)
        {
            if (dp.Key == "gift_box_list")
            {
                if (dp.Value != null)
                {
                    IList dataList = dp.Value as IList;
                    if (dataList == null)
                    {
                        Debug.LogError("dataListがnullなためエラー");
                        isDone = true;
                        CloseGiftBoxPopup ();
                        ShowErrorPopup (Message.ApiErrorApiErrorCode);
                        yield break;
                    }
                    // The capacity comes from the raw count, but entries that fail the check are
                    // skipped. For example, five entries with one missing item_name give a list of
                    // four.
                    giftBoxPopupList = new List<GiftBoxPopupDto>(dataList.Count);

                    // The foreach casts each array element to IDictionary<string, object>, so
                    // every element must be a JSON object.
                    foreach (IDictionary<string, object> data in dataList)
                    {
                        GiftBoxPopupDto dto = new GiftBoxPopupDto(data);

                        //プレゼントデータの各種値が正しいかチェック
                        if (!CheckGiftDataCompleted(dto))
                        {
                            continue;
                        }
                        // チェックを通過したらダウンロードしたデータのリストに追加
                        giftBoxPopupList.Add(dto);
                    }
                }
            }
        }
        // This line is reached only when parsing finished; a response without a gift_box_list key,
        // or with a null value, ends with an empty list.
        isDone = true;
    }

    // プレゼントボックスを閉じる
    static void CloseGiftBoxPopup()
    {
        CommonPopupManager.ClosePopup ();
    }

    /// <summary>
    /// エラーポップアップ
    /// </summary>
    /// <param name="message"></param>
    static void ShowErrorPopup(string message)
    {
        MessagePopup.Format format = new MessagePopup.Format ();
        format.SetButton (Message.OK, () => {
            CommonPopupManager.ClosePopup ();
        }
        );
        CommonPopupManager.ShowSmallPopupMessage (message, null, 40, format);
    }

    /// <summary>
    /// チェック
    /// </summary>
    private static bool CheckGiftDataCompleted(GiftBoxPopupDto giftDto)
    {
        // ストックIDがなかったらエラー
        if (giftDto.UStockId == 0)
        {
            // An entry is kept only when both IDs are nonzero and all four strings are non-empty.
            // Because the DTO turns a missing key into 0 or an empty string, any missing field
            // drops the entry.
            return false;
        }
        // アイテムタイプがなかったらエラー
        if (giftDto.ItemType == 0)
        {
            return false;
        }
        // アイコンファイルパスがなかったらエラー
        if (string.IsNullOrEmpty(giftDto.IconFilePath))
        {
            return false;
        }
        // アイテム名がなかったらエラー
        if (string.IsNullOrEmpty(giftDto.ItemName))
        {
            return false;
        }
        // ギフトメッセージがなかったらエラー
        if (string.IsNullOrEmpty(giftDto.SendInfo))
        {
            return false;
        }
        // 期限がなかったらエラー
        if (string.IsNullOrEmpty(giftDto.ReceiveEndDate))
        {
            return false;
        }

        return true;
    }
}
