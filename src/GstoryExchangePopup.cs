/*
 * Offers three ways to obtain one story: exchange it for points, use a member ticket, or take a
 * bundle offer. SetData must run first, because it loads the story record that every button
 * handler reads. Each child popup opened here gets CloseCheck as its close callback. Once the user
 * owns the story, this popup closes itself through OnCloseButton, whose isClose flag stops
 * ClosePopup from running twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// アイテム作品交換ポップアップ
/// </summary>
public class GstoryExchangePopup : MonoBehaviour
{
	/// <summary>ポップアップの表示状態</summary>
	private bool isClose;
	/// <summary>
	/// The story's master record, loaded by SetData. It is null until then, and every handler
	/// dereferences it.
	/// </summary>
	private MGstoryDto mGstoryDto;
	/// <summary>作品交換ポップアップタイプ</summary>
	private int bundleLayoutType = 8;
	/// <summary>お得なセットリスト</summary>
	private IList<MBundleGetItemDto> bundleList = new List<MBundleGetItemDto>();

	public void SetData(int gstoryId)
	{
		transform.Find("MessageLabel").GetComponent<UILabel>().text = Message.ExchangeGstoryMessage;
		mGstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
		// お得なセットのリスト取得
		bundleList = MasterDao.MBundleGetItemDao == null? null: MasterDao.MBundleGetItemDao.GetDtoBundleList(mGstoryDto.GstoryId);
		transform.Find("StoryTitleLabel").GetComponent<UILabel>().text = string.Format(Message.ExchangeGstoryName, mGstoryDto.Name);
		transform.Find("PointButton/Label").GetComponent<UILabel>().text = Message.ExchangeGstoryUsePoint;
		transform.Find("TicketButton/Label").GetComponent<UILabel>().text = Message.ExchangeGstoryUseTicket;
		// お得な機能on/off
		bundleSwitch();
		// 会員読み放題作品交換ボタンon/off
		noSubscriptionExchangeSwitch();

		// For story id 42, the logged comment is "|story=42|".
		string comment = "|story=" + mGstoryDto.GstoryId + "|";
		StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.PopupView, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), this.GetType().Name, string.Empty, comment));
	}
	/// <summary>
	/// ポップアップを閉じる。
	/// </summary>
	public void OnCloseButton()
	{
		// Once the popup is closed, later calls from CloseCheck or repeated taps return without
		// calling ClosePopup again.
		if (isClose == true)
		{
			return;
		}
		CommonPopupManager.ClosePopup();
		isClose = true;
	}
	/// <summary>
	/// ポイント交換ボタン
	/// </summary>
	public void OnPointButton()
	{
        StartCoroutine(ShowExchangePopup());
	}

    private IEnumerator ShowExchangePopup()
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("m_gstory_id", this.mGstoryDto.GstoryId);
        string responseData = string.Empty;
        // Waits for the request while the callback stores the response body. An empty body ends
        // the coroutine without opening anything.
        yield return CommonWebRequest.Api("/api/get_exchange_item_id_api.php", param, (response) => { responseData = response; });
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }
        IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        // The exchange item id is read from the response's m_gstory_id field and passed to
        // ExchangePopup together with 0.
        int exchangeItemId = Convert.ToInt32(responseDataDic["m_gstory_id"]);
        GameObject exchangeItemPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"), () => { this.CloseCheck(); });
        exchangeItemPopup.GetComponent<ExchangePopup>().ShowPopupExchangeItem(exchangeItemId, 0);
    }
    /// <summary>
    /// チケット交換ボタン
    /// </summary>
    public void OnTicketButton()
    {
        // There are four outcomes. A story flagged as not exchangeable by subscription shows a
        // notice with an OK button. A subscriber with at least one ticket gets the ticket popup. A
        // subscriber with no tickets gets a limit message. A non-subscriber is sent to the shop's
        // subscription tab.
        if (this.mGstoryDto.NoSubscriptionExchangeFlag == 1)
        {
            MessagePopup.Format message = new MessagePopup.Format();
            message.SetButton(Message.OK, () =>
            {
                CommonPopupManager.ClosePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(Message.ShopNoSubscriptionExchange, null, 20, message);
        }
        else if (0 < UserDao.SubscriptionContinuedMonths)
        {
            if (0 < UserDao.MemberStoryTicket)
            {
                GameObject TicketExchangePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangeTicketPopup"), () => { this.CloseCheck(); });
                TicketExchangePopup.GetComponent<GstoryExchangeTicketPopup>().SetData(this.mGstoryDto.GstoryId);
            }
            else
            {
                CommonPopupManager.ShowSmallPopupMessage(Message.ExchangeGstoryUseTicketLimit, null, 20, null);
            }
        }
        else
        {
            // サブスクリプションの入会を訴求するポップアップを開く
            SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.SUBSCRIBE);
            string path = "Prefabs/Popup/ShopPopup";
            // Inside the clear-popup scene, the smaller shop prefab is used and the tab key is set
            // to ShopSmallPopup's enum value instead.
            if (SceneName.ClearPopupScene.ToString() == SceneManager.GetActiveScene().name)
            {
                SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopSmallPopup.TAB.SUBSCRIBE);
                path = "Prefabs/Popup/ShopSmallPopup";
            }
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>(path), null);
        }
    }

	/// <summary>
	/// チケット利用API実行
	/// </summary>
	private IEnumerator ExecTicketUseApi()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("m_gstory_id", this.mGstoryDto.GstoryId);
		param.Add("push_notification_setting_flag", (DeviceInfo.PushNotificationSettings == true ? 1 : 0).ToString());
		string responseData = string.Empty;
		yield return CommonWebRequest.Api("/api/post_ticket_use_api.php", param, (response) => { responseData = response; });
		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}
		IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

		// Status 1 shows the ticket limit message. Every non-empty response then ends in
		// CloseCheck.
		int status = Convert.ToInt32(responseDataDic["status"]);
		if(status == 1)
		{
			CommonPopupManager.ShowSmallPopupMessage(Message.ExchangeGstoryUseTicketLimit);
		}
		this.CloseCheck();
	}

	public void bundleSwitch()
	{
		// In this code the bundle button is hidden every time, whatever bundleList holds.
		GameObject bundleButton = transform.Find("BundleButton").gameObject;
		bundleButton.SetActive(false);
	}

	public void OnTapBundleButton()
	{
		// Exactly one bundle opens its detail popup directly. Null, empty or multiple bundles go
		// to the see-more list.
		if (bundleList != null && bundleList.Count == 1)
		{
			GameObject bundleDetailPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/BundleDetailPopup"), () => { this.CloseCheck(); });
			bundleDetailPopup.GetComponent<BundleDetailPopup>().ShowBundleDetailPopup(bundleList[0].BundleId);
		}
		else
		{
			// Looks up the home layout whose type is bundleLayoutType to get the layout and popup
			// ids for the see-more popup.
			int layoutId = HomeDao.MHomeLayoutDao.GetDtoListLayoutType(bundleLayoutType).HomeLayoutId;
			int popupId = HomeDao.MHomeLayoutDao.GetDtoListLayoutType(bundleLayoutType).PopupId;
			GameObject popupObj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup"), () => { this.CloseCheck(); });
			popupObj.GetComponent<SeeMorePopup>().ShowSeeMoreBundlPopup(layoutId, popupId, bundleList);
		}
	}
	/// <summary>
	/// 会員読み放題作品交換ボタンの表示関数
	/// </summary>
	public void noSubscriptionExchangeSwitch()
	{
		// Only the colors turn gray. The button still responds, and OnTicketButton shows the
		// notice for this flag.
		if (mGstoryDto.NoSubscriptionExchangeFlag == 1)
		{
			transform.Find("TicketButton").GetComponent<UISprite>().color = Color.gray;
			transform.Find("TicketButton").GetComponent<UIButton>().hover = Color.gray;
			transform.Find("TicketButton").GetComponent<UIButton>().pressed = Color.gray;
		}
	}

	private void CloseCheck()
	{
		// Runs when a child popup closes, and closes this popup only if the user now owns the
		// story.
		if (UserDao.isGstoryPurchase(this.mGstoryDto.GstoryId))
		{
			this.OnCloseButton();
		}
	}
}
