/*
 * Confirms a gacha play that costs hearts (ShowPopup) or one coupon (ShowCouponUsePopup). Both
 * store the request values in fields and show the balance before and after. The skip-effect
 * checkbox is kept in VCPermanentData under GACHA_EVENT_SKIP_EFFECT and decides which scene
 * follows a successful play. OnGachaPlayExecute sends the request once through GachaPlayDao and
 * routes the returned status either to a success scene or to an error message with a scene to
 * return to.
 */
using System.Collections;
using UnityEngine;
using SolteDor;

public class GachaPlayExchangePopup : MonoBehaviour
{
	private bool isClose;
	private const int FLAG_ON = 1;
	private const int FLAG_OFF = 0;
	private int sendGachaSeriesId;
	private int sendGachaType;
	private int sendPlayNumber;
	private int sendCouponMGetItemId;
	private int sendCouponUseNumber;
	/// <summary>
	/// 1 skips the play effect; read from and written back to VCPermanentData.
	/// </summary>
	private int skipEffectFlag;
	private bool isPlay;

	/// <summary>
	/// Compared with GachaPlayDao.PlayStatus; 0 means the play went through.
	/// </summary>
	private enum PlayExchangeStatus
	{
		Play = 0,
		LackHeart = 1,
		TermExpired = 2,
		ReceptionFinish = 3,
		LackCoupon = 4
	}

	public GachaPlayExchangePopup()
	{
	}

	public void ShowPopup(int gachaSeriesId, int gachaType, int gachaPlayNumber, int exchangeHeartNumber)
	{
		sendGachaSeriesId = gachaSeriesId;
		sendGachaType = gachaType;
		sendPlayNumber = gachaPlayNumber;
		// An empty stored value leaves the flag unchanged, which is 0 on a new popup, so the box
		// starts unchecked.
		if (VCPermanentData.GetData("GACHA_EVENT_SKIP_EFFECT") != string.Empty)
		{
			skipEffectFlag = System.Convert.ToInt32(VCPermanentData.GetData("GACHA_EVENT_SKIP_EFFECT"));
		}
		if (skipEffectFlag == FLAG_ON)
		{
			((Component)transform.Find("SkipEffectCheck")).GetComponent<UISprite>().spriteName = "btn_check_on";
		}
		((Component)transform.Find("MessageLabel")).GetComponent<UILabel>().text = string.Format(Message.GachaEventPlayLabel);
		((Component)transform.Find("UseHeartLabel")).GetComponent<UILabel>().text = string.Format(Message.GachaEventUseHeart, UserDao.Heart, UserDao.Heart - exchangeHeartNumber);
		((Component)transform.Find("SkipEffectLabel")).GetComponent<UILabel>().text = string.Format(Message.GachaEventSkipLabel);
		((Component)transform.Find("ExchangeButton/Label")).GetComponent<UILabel>().text = string.Format(Message.OK);
	}

	public void ShowCouponUsePopup(int gachaSeriesId, int gachaType, int gachaPlayNumber, int couponMGetItemId, string couponName, int couponCount)
	{
		// A coupon play always uses one coupon; the coupon fields stay 0 on the heart path.
		int useNumber = FLAG_ON;
		sendGachaSeriesId = gachaSeriesId;
		sendGachaType = gachaType;
		sendPlayNumber = gachaPlayNumber;
		sendCouponMGetItemId = couponMGetItemId;
		sendCouponUseNumber = useNumber;
		if (VCPermanentData.GetData("GACHA_EVENT_SKIP_EFFECT") != string.Empty)
		{
			skipEffectFlag = System.Convert.ToInt32(VCPermanentData.GetData("GACHA_EVENT_SKIP_EFFECT"));
		}
		if (skipEffectFlag == FLAG_ON)
		{
			((Component)transform.Find("SkipEffectCheck")).GetComponent<UISprite>().spriteName = "btn_check_on";
		}
		((Component)transform.Find("MessageLabel")).GetComponent<UILabel>().text = string.Format(Message.GachaEventPlayCouponLabel, couponName);
		((Component)transform.Find("MessageLabel")).GetComponent<UILabel>().fontSize = (20);
		((Component)transform.Find("UseHeartLabel")).GetComponent<UILabel>().text = string.Format(Message.GachaEventUseCoupon, couponCount, couponCount - useNumber);
		((Component)transform.Find("SkipEffectLabel")).GetComponent<UILabel>().text = string.Format(Message.GachaEventSkipLabel);
		((Component)transform.Find("ExchangeButton/Label")).GetComponent<UILabel>().text = string.Format(Message.OK);
	}

	public void OnSkipEffectCheck()
	{
		if (skipEffectFlag == FLAG_ON)
		{
			skipEffectFlag = FLAG_OFF;
			((Component)transform.Find("SkipEffectCheck")).GetComponent<UISprite>().spriteName = "btn_check_off";
		}
		else
		{
			skipEffectFlag = FLAG_ON;
			((Component)transform.Find("SkipEffectCheck")).GetComponent<UISprite>().spriteName = "btn_check_on";
		}
		// Persists the new state so the next popup starts with the same choice.
		VCPermanentData.SetData("GACHA_EVENT_SKIP_EFFECT", skipEffectFlag.ToString());
	}

	public void OnGachaPlayExecute()
	{
		// isPlay is never cleared, so one popup sends at most one play request even if the button
		// is tapped again.
		if (isPlay)
		{
			return;
		}
		isPlay = true;
		GachaPlayDao.Reset();
		StartCoroutine(StartPostGachaPlay());
	}

	private IEnumerator StartPostGachaPlay()
	{
		yield return StartCoroutine(GachaPlayDao.Using(sendGachaSeriesId, sendGachaType, sendPlayNumber, sendCouponMGetItemId, sendCouponUseNumber));
		if (GachaPlayDao.PlayStatus == (int)GachaPlayExchangePopup.PlayExchangeStatus.Play)
		{
			gachaPlaySuccess();
		}
		else
		{
			int playStatus = GachaPlayDao.PlayStatus;
			gachaPlayFailure(playStatus);
		}
	}

	private void gachaPlaySuccess()
	{
		// With effects on, the play scene runs first; with skip on, the result scene loads
		// directly.
		if (skipEffectFlag == FLAG_OFF)
		{
			StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventPlayScene));
		}
		else
		{
			StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventResultScene));
		}
	}

	private void gachaPlayFailure(int playStatus)
	{
		// Any status not in the switch keeps the generic message and returns to HomeScene;
		// LackCoupon also uses the generic message but returns to the event list.
		string text = Message.GachaPlayExchangeImpossible;
		SceneName nextScene = SceneName.HomeScene;
		switch (playStatus)
		{
			case (int)GachaPlayExchangePopup.PlayExchangeStatus.LackHeart:
				text = Message.GachaPlayExchangeLackHeart;
				nextScene = SceneName.GachaEventTopScene;
				break;
			case (int)GachaPlayExchangePopup.PlayExchangeStatus.TermExpired:
				text = Message.GachaPlayExchangeEventOver;
				nextScene = SceneName.GachaEventListScene;
				break;
			case (int)GachaPlayExchangePopup.PlayExchangeStatus.ReceptionFinish:
				text = Message.GachaPlayExchangeAlreadyComplete;
				nextScene = SceneName.GachaEventTopScene;
				break;
			case (int)GachaPlayExchangePopup.PlayExchangeStatus.LackCoupon:
				text = Message.GachaPlayExchangeImpossible;
				nextScene = SceneName.GachaEventListScene;
				break;
		}
		MessagePopup.Format format = new MessagePopup.Format();
		// Both the OK button and the popup callback load the same nextScene captured by the
		// closures.
		format.SetButton(Message.OK, delegate()
		{
			StartCoroutine(CommonSceneManager.LoadScene(nextScene));
		});
		CommonPopupManager.ShowSmallPopupMessage(text, delegate()
		{
			StartCoroutine(CommonSceneManager.LoadScene(nextScene));
		}, 20, format, false, false, "[0e1438]");
	}

	public void OnCloseButton()
	{
		// isClose limits ClosePopup to one call.
		if (isClose)
		{
			return;
		}
		CommonPopupManager.ClosePopup();
		isClose = true;
	}
}
