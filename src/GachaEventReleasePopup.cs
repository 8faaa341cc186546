/*
 * Shows the popup that reissues a gacha series for points. Awake fills the fixed captions, then
 * ShowGachaEventReleasePopup must be called with the series id and cost. That call shows the
 * user's total points, lazy-loads an optional banner, labels the cost and binds the exchange
 * button with id, cost and title. On tap, enough points opens the exchange popup. Otherwise a
 * message offers to open the shop at its point tab, and the callback given to the shop popup
 * re-runs the same check with the same arguments.
 */
using System;
using UnityEngine;

public class GachaEventReleasePopup : MonoBehaviour
{
    [Header("Texture")]
    [SerializeField] private Transform textureObject;
    private static Action m_action;

    void Awake()
    {
        transform.Find("Panel/PopupLabel/CaptionLabel").GetComponent<UILabel>().text = Message.GachaEventReleaseCaption;
        transform.Find("Panel/PopupLabel/NoteLabel").GetComponent<UILabel>().text = Message.GachaEventReleaseNote;
        transform.Find("Panel/PopupLabel/NoteLabel2").GetComponent<UILabel>().text = Message.GachaEventReleaseNote2;
    }

    /// <summary>
    /// 復刻ガチャポップアップ表示します。
    /// </summary>
    /// <param name="gachaSeriesId">ガチャシリーズID</param>
    /// <param name="backNumberReleasePoint">復刻必要ポイント</param>
    /// <param name="bannerImageUrl">バナー画像URL（指定があった場合のみ）</param>
    /// <param name="gachaSeriesTitle">ガチャシリーズ名（指定があった場合のみ）</param>
    public void ShowGachaEventReleasePopup(int gachaSeriesId, int backNumberReleasePoint, string bannerImageUrl = "", string gachaSeriesTitle = "")
    {
        transform.Find("Panel/PopupLabel/PointLabel").GetComponent<UILabel>().text = string.Format(Message.GachaEventReleaseUserPoint, UserDao.TotalPoint.ToString());

        // The default empty URL skips the banner load, so the texture object keeps whatever it
        // shows by default.
        if (bannerImageUrl != string.Empty)
        {
            textureObject.gameObject.AddComponent<LazyLoadTexture>().
            SetUrl( bannerImageUrl
                    , (texture) => {
                        textureObject.transform.Find("Loading").gameObject.SetActive( false );
                        textureObject.transform.GetComponent<UITexture>().mainTexture = texture;
                    }
                );
        }

        transform.Find("Panel/ExchangeReleaseButton/Label").GetComponent<UILabel>().text = string.Format(Message.GachaEventReleasePoint, backNumberReleasePoint.ToString());
        // The three parameter values below must follow OnExchangeReleaseButton's signature order:
        // series id, cost, title.
        EventDelegate ed = new EventDelegate(this, "OnExchangeReleaseButton");
        ed.parameters[0].value = gachaSeriesId;
        ed.parameters[1].value = backNumberReleasePoint;
        ed.parameters[2].value = gachaSeriesTitle;
        transform.Find("Panel/ExchangeReleaseButton").GetComponent<UIEventTrigger>().onClick.Add(ed);
    }

    public void OnExchangeReleaseButton(int gachaSeriesId, int backNumberReleasePoint, string title)
    {
        // Equality counts as enough, e.g. 300 points against a cost of 300 opens the exchange.
        if (UserDao.TotalPoint >= backNumberReleasePoint)
        {
            GameObject infoPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaReleaseExchangePopup"), null);
            infoPopup.GetComponent<GachaReleaseExchangePopup>().ShowPopup(gachaSeriesId, backNumberReleasePoint, title);
        }
        else
        {
            // The format arguments are the required cost first, then the user's current total.
            string backNumberComment = string.Format
                                       (
                                           Message.GachaEventReleaseLackPoint,
                                           backNumberReleasePoint,
                                           UserDao.TotalPoint
                                       );

            var format = new MessagePopup.Format();
            format.SetButton(Message.Yes, () => {
                // The message popup is closed before the shop opens, so the two popups don't
                // stack.
                CommonPopupManager.ClosePopup();
                SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.POINT);
                // When CommonPopupManager invokes this callback, the point check repeats with the
                // original arguments, so a purchase made in the shop can lead straight to the
                // exchange.
                CommonPopupManager.ShowPopup(( Resources.Load<GameObject>( "Prefabs/Popup/ShopPopup" ) ), () =>
                {
                    OnExchangeReleaseButton( gachaSeriesId, backNumberReleasePoint, title);
                });
            }, Message.Close, () => {
                CommonPopupManager.ClosePopup();
            });

            CommonPopupManager.ShowSmallPopupMessage(backNumberComment, null, 20, format, false, false, "[0e1438]");
        }
    }

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }

    private Color GetColor(string colorCode)
    {
        Color newCol;
        ColorUtility.TryParseHtmlString(colorCode, out newCol);
        return newCol;
    }
}
