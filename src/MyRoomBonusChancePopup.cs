/*
 * Shows a bonus offer popup for one gacha series. ShowPopup stores the series id and starts a
 * coroutine. The coroutine waits for MyRoomBonusChanceDao to load, then fills the three labels
 * from it. The join button opens the shop on its subscribe tab. The cancel button asks for
 * confirmation; if the user declines the offer, the popup posts a reject request and then moves to
 * the gacha event scene for the same series id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MyRoomBonusChancePopup : MonoBehaviour {

    public int gachaSeriesId;

    // メッセージラベル
    private UILabel message1;
    private UILabel message2;

    // ボックスラベル
    private UILabel boxLabel;

    // 断った際に返ってくるフラグ
    private int rejectFlag;

    private void Awake()
    {
        // Awake resolves the labels once. SetLabel depends on them, so the prefab needs children
        // at Message1, Message2 and Box/Label, or GetComponent is called on a null Find result.
        message1 = transform.Find("Message1").GetComponent<UILabel>();
        message2 = transform.Find("Message2").GetComponent<UILabel>();
        boxLabel = transform.Find("Box/Label").GetComponent<UILabel>();
    }

    public void ShowPopup(int gachaId)
    {
        // This is stored before the coroutine starts because both the DAO load and the later
        // reject request read gachaSeriesId.
        gachaSeriesId = gachaId;

        StartCoroutine(StartTask());
    }

    private IEnumerator StartTask()
    {
        yield return StartCoroutine(MyRoomBonusChanceDao.Using(gachaSeriesId));

        // The labels are filled only after the DAO coroutine ends, because they read
        // BonusFreePlayCount and BonusHeartNumber from it.
        SetLabel();
    }

    private void SetLabel()
    {
        message1.text = Message.MyRoomBonusChanceMessage1;
        message2.text = string.Format(Message.MyRoomBonusChanceMessage2, MyRoomBonusChanceDao.BonusFreePlayCount);
        boxLabel.text = string.Format(Message.MyRoomBonusChanceBox, MyRoomBonusChanceDao.BonusHeartNumber);
    }

    public void OnJoinButton()
    {
        SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.SUBSCRIBE);
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ShopPopup"), () =>
        {
            // When the shop popup runs this callback, the top popup is closed only if UserDao
            // reports at least one continued subscription month; otherwise this offer stays on
            // screen.
            if (UserDao.SubscriptionContinuedMonths > 0)
            {
                CommonPopupManager.ClosePopup();
            }
        });
    }

    public void OnCancelButton()
    {
        MessagePopup.Format formatGold = new MessagePopup.Format();
        // The first button only closes the reminder. The second button starts the reject flow,
        // which closes the popup itself.
        formatGold.SetButton(Message.MyRoomBonusChanceRemindBack, () => {
            CommonPopupManager.ClosePopup();
        }, Message.MyRoomBonusChanceRemindClose, () =>
        {
            StartCoroutine(StartRejectTask());
        });
        CommonPopupManager.ShowSmallPopupMessage(Message.MyRoomBonusChanceRemindMessage, null, 20, formatGold, false, false, "[0e1438]");
    }

    public IEnumerator StartRejectTask()
    {
        yield return CallRejectApi();

        // This step runs once the reject request has finished, whether or not a response arrived.
        // The scene change is therefore not gated on rejectFlag.
        CommonPopupManager.ClosePopup();
        SessionData.Set<int>(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, gachaSeriesId);
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
    }

    public IEnumerator CallRejectApi()
    {
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("m_gacha_series_id", gachaSeriesId);

        string responseData = string.Empty;

        IEnumerator process = CommonWebRequest.Api("/api/post_bonus_chance_reject_api.php", sendDic, (string response) =>
        {
            responseData = response;
        }, true);
        // The request coroutine is stepped by hand with MoveNext, with one frame between steps.
        // Values it yields are not passed to Unity to wait on.
        while (process.MoveNext())
        {
            yield return null;
        }

        // On an empty response rejectFlag keeps its previous value.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        var responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        if (responseDataDic != null && responseDataDic.ContainsKey("reject_flag") && responseDataDic["reject_flag"] != null)
        {
            // Convert.ToInt32 accepts whatever boxed numeric type MiniJson produced for the
            // number.
            rejectFlag = Convert.ToInt32(responseDataDic["reject_flag"]);
        }
    }

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
