/*
 * Confirms spending one member ticket on a story and reports the server's answer. SetData loads
 * the story and fills the labels. OnExchangeButton checks the subscription and ticket count before
 * starting ExecTicketUseApi. After the request, SetText refreshes the ticket count and CloseCheck
 * closes the popup once the user owns the story.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// チケット交換ポップアップ
/// </summary>
public class GstoryExchangeTicketPopup : MonoBehaviour
{
	/// <summary>ポップアップの表示状態</summary>
	private bool isClose = false;
	/// <summary>
	/// Loaded by SetData, which must run before any button handler.
	/// </summary>
	private MGstoryDto mGstoryDto;

	public void SetData(int gstoryId)
	{
		this.mGstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
		transform.Find("MessageLabel").GetComponent<UILabel>().text = Message.ExchangeMessage;
		transform.Find("ExchangeButton/Label").GetComponent<UILabel>().text = Message.Exchange;
		transform.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.Close;
		transform.Find("StoryTitleLabel").GetComponent<UILabel>().text = string.Format(Message.ExchangeGstoryName, this.mGstoryDto.Name);
		transform.Find("TicketLabel").GetComponent<UILabel>().text = string.Format(Message.ExchangeGstoryTicketCount,UserDao.MemberStoryTicket);

        this.SetText();
	}

    private void SetText()
    {
        // Reads the count from UserDao on every call, so calling it after the ticket request shows
        // the current count.
        transform.Find("TicketLabel").GetComponent<UILabel>().text = string.Format(Message.ExchangeGstoryTicketCount, UserDao.MemberStoryTicket);
    }
	/// <summary>
	/// ポップアップを閉じる。
	/// </summary>
	public void OnCloseButton()
	{
		// isClose makes closing happen once, so a second call from CloseCheck or a tap does
		// nothing.
		if (isClose == true)
		{
			return;
		}
		CommonPopupManager.ClosePopup();
		isClose = true;
	}
	/// <summary>
	/// 交換ボタン
	/// </summary>
	public void OnExchangeButton()
	{
        // A subscriber with a ticket starts the request, and a subscriber without one gets the
        // limit message. Anyone else is sent to the shop's subscription tab, in its small form
        // inside the clear-popup scene.
        if (0 < UserDao.SubscriptionContinuedMonths)
        {
            if (0 < UserDao.MemberStoryTicket)
            {
                StartCoroutine(this.ExecTicketUseApi());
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
            if (SceneName.ClearPopupScene.ToString() == SceneManager.GetActiveScene().name)
            {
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
		// An empty response ends the coroutine early, skipping SetText and CloseCheck.
		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}
		IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

		int status = Convert.ToInt32(responseDataDic["status"]);
		// Statuses 0 and 2 are successes, 1 is the ticket limit and 3 is the no-subscription
		// notice. Any other value shows nothing.
		if (status == 0)
		{
			// This local isClose hides the field of the same name. It only tracks when the success
			// message is dismissed.
			bool isClose = false;
			// 最新の予約状態、所持作品を反映させるためホーム画面の表示状態を破棄する
			if (SceneManager.GetActiveScene().name == SceneName.HomeScene.ToString())
			{
				HomeSceneController.Singleton().ResetHomeTab();
			}
            // A purchase-route tap log is posted only when a nonzero route was stored in the
            // session.
            if (SessionData.Get<int>(SessionDataKey.TAPLOG_BUY_ROUTE, 0) != 0)
            {
                StartCoroutine(LogCallDao.DoLogCallPostAPI(string.Format(Message.TapBuyRouteExchangeTicket, SessionData.Get<int>(SessionDataKey.TAPLOG_BUY_ROUTE, 0), this.mGstoryDto.GstoryId), LogCallDao.LOG_TYPE.TAPLOG));
            }
			CommonPopupManager.ShowSmallPopupMessage(string.Format(Message.ExchangeGstoryUseTicketSuccess,UserDao.MemberStoryTicket), () => { isClose = true;
				// On dismissal, if the session's CLEAR_POPUP_EXCHANGE_FLAG is 1,
				// CLEAR_POPUP_EXCHANGE_COMP_FLAG is also set to 1.
				if (SessionData.Get<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, 0) == 1)
				{
					SessionData.Set(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, 1);
				}
			}, 20);
			// Waits one frame at a time until the message is dismissed, so SetText and CloseCheck
			// run only afterwards.
			while (!isClose)
			{
				yield return null;
			}
        }
        else if (status == 1)
        {
            CommonPopupManager.ShowSmallPopupMessage(Message.ExchangeGstoryUseTicketLimit);
        }
		else if(status == 2)
		{
			// Same as status 0, but without the tap log or the clear-popup flags.
			bool isClose = false;
			// 最新の予約状態、所持作品を反映させるためホーム画面の表示状態を破棄する
			if (SceneManager.GetActiveScene().name == SceneName.HomeScene.ToString())
			{
				HomeSceneController.Singleton().ResetHomeTab();
			}
			CommonPopupManager.ShowSmallPopupMessage(string.Format(Message.ExchangeGstoryUseTicketSuccess,UserDao.MemberStoryTicket), () => { isClose = true; }, 20);
			while (!isClose)
			{
				yield return null;
			}
		}
		else if(status == 3)
		{
			MessagePopup.Format message = new MessagePopup.Format ();
			message.SetButton (Message.OK, () => {
				CommonPopupManager.ClosePopup();
			});
			CommonPopupManager.ShowSmallPopupMessage(Message.ShopNoSubscriptionExchange, null, 20, message);
		}
		// Runs for every non-empty response, whatever the status.
		this.SetText();
		this.CloseCheck();
	}

	private void CloseCheck()
	{
		if (UserDao.isGstoryPurchase(this.mGstoryDto.GstoryId))
		{
			this.OnCloseButton();
		}
	}
}
