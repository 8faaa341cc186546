/*
 * Shows a popup for trading the user's points for an item. ShowPopupExchangeItem stores the item
 * id and count, then a coroutine fetches the item's name, point cost and already-exchanged flag
 * before SetDisplay picks a display mode and turns on exactly one of three child containers. The
 * exchange button either opens the shop when points are short, running SetDisplay again when the
 * shop closes, or posts the exchange, whose response sets COMPLETE or FAILED and redraws. A coupon
 * id read during the fetch is sent with that exchange and then cleared, and vote ticket data in
 * the exchange response makes closing go through an extra ticket popup first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class ExchangePopup : MonoBehaviour {

    public enum DISPLAY_MODE
    {
        NORMAL,					// 通常
        SHORT,					// ショート
        COMPLETE,				// 交換完了
        FAILED,					// 交換失敗
        EXCHANGED,				// 交換済
        FREESTORY				// フリーストーリー
    }

    /// <summary>
    /// Holds only SHORT, COMPLETE, FAILED and EXCHANGED, and SetDisplay indexes it only in those
    /// branches; the COMPLETE text is a format string that takes the point balance.
    /// </summary>
    static private Dictionary<DISPLAY_MODE, string> MESSAGE = new Dictionary<DISPLAY_MODE, string> {
            {DISPLAY_MODE.COMPLETE,     Message.ExchangeComplete},
            {DISPLAY_MODE.FAILED,       Message.ExchangeFailed},
            {DISPLAY_MODE.EXCHANGED,    Message.ExchangeExchanged},
            {DISPLAY_MODE.SHORT,        Message.ExchangeShort},
    };

    private string mItemName = string.Empty;
    private string mTicketName = string.Empty;
    private Transform mExchangeContainer;
    private Transform mMessageContainer;
    private Transform mMessageFreeStoryContainer;
    private Transform mExchangeButton;

    private const string PARAM_KEY_NAME = "m_exchange_item_id";
    private const string PARAM_KEY_COUPON = "coupon_m_get_item_id";

    /// <summary>
    /// Starts as NORMAL, the enum's zero value. SetDisplay recomputes the mode only while it is
    /// NORMAL or SHORT, so COMPLETE and FAILED set by Exchange survive the redraw, as do EXCHANGED
    /// and FREESTORY once chosen.
    /// </summary>
    private DISPLAY_MODE mDisplayMode;

    private int mExchangeItemId;
    private int mExchangePoint;
    private int mExchangeCount;
    private int mTotalPoint;

    private bool mExchangeFlag;

    /// <summary>
    /// Filled during the item fetch and cleared after each exchange post, so only the first
    /// exchange after a fetch carries the coupon.
    /// </summary>
    private string mCouponGetItemId = string.Empty;

    /// <summary>
    /// Stays 0 unless an exchange response included get_vote_ticket; a positive value routes
    /// OnCloseButton through the ticket popup.
    /// </summary>
    private int mTicketNumber = 0;

	private void Awake()
	{
        // Looks up child objects by name. ExchangeButton is searched under ExchangeContainer, so
        // that container must exist for the lookup to work.
        this.mExchangeContainer	= transform.Find("ExchangeContainer");
        this.mMessageContainer = transform.Find("MessageContainer");

        this.mExchangeButton = mExchangeContainer.Find("ExchangeButton");
        this.mMessageFreeStoryContainer = transform.Find("MessageFreeStoryContainer");

        mExchangeContainer.Find("ItemPointLabel").GetComponent<UILabel>().text = Message.ExchangeLabelShort;
        mExchangeContainer.Find("OwnPointLabel").GetComponent<UILabel>().text = Message.ExchangeLabelOwn;
        mExchangeContainer.Find("DiffPointLabel").GetComponent<UILabel>().text = Message.ExchangeLabelDiff;

        mExchangeButton.Find("Label").GetComponent<UILabel>().text = Message.Yes;
        mExchangeContainer.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.Close;

        mMessageContainer.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.Close;

        mMessageFreeStoryContainer.Find("OkButton/Label").GetComponent<UILabel>().text = Message.Yes;
    }
    // Use this for initialization
    void Start () {		}
	
	// Update is called once per frame
	void Update () {	}

    /// <summary>
    /// An exchangeCount of 0 or less leaves exchange_count out of both the fetch and the exchange
    /// requests.
    /// </summary>
    public void ShowPopupExchangeItem(int exchangeItemId, int exchangeCount = 0)
    {
        mExchangeItemId = exchangeItemId;
        mExchangeCount = exchangeCount;

        StartCoroutine(ShowTask());
    }

    private IEnumerator ShowTask()
    {
        // Waiting here ensures the item name, cost and exchanged flag are filled before SetDisplay
        // reads them.
        yield return StartCoroutine(GetExchangeItemInfo());

        SetDisplay();
    }

    private IEnumerator GetExchangeItemInfo()
    {
        string responseData = string.Empty;

        var post = new Dictionary<string, object>();
        post.Add(PARAM_KEY_NAME, mExchangeItemId);
        if(mExchangeCount > 0)
        {
            post.Add("exchange_count", mExchangeCount);
        }
        // The coupon id is remembered in a field so Exchange can send the same id later.
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("SELECT_COUPON_ITEM_ID"))
        {
            mCouponGetItemId = VCPermanentData.GetData("SELECT_COUPON_ITEM_ID");
            post.Add(PARAM_KEY_COUPON, mCouponGetItemId);
        }

        IEnumerator process = CommonWebRequest.Api("/api/get_exchange_item_api.php", post, response => 
        {
            responseData = response;
        });
        // アクセス完了まで次の行にいかず待つ
        while (process.MoveNext()) { yield return null; }
        // The response must be a JSON object with item_name as a string, exchange_point
        // convertible to int and is_exchange as a bool; the direct casts throw if the types
        // differ.
        var responseDataMap = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        mItemName = (string)responseDataMap["item_name"];
        mExchangePoint = System.Convert.ToInt32(responseDataMap["exchange_point"]);
        mExchangeFlag = (bool)responseDataMap["is_exchange"];
    }

    private void SetDisplay()
    {
        // The balance is read again on every call, so returning from the shop shows the updated
        // total.
        mTotalPoint = UserDao.TotalPoint;

        // 表示判定
        if(mDisplayMode == DISPLAY_MODE.NORMAL || mDisplayMode == DISPLAY_MODE.SHORT)
        {
            if (mExchangeFlag)
            {
                // 既に交換済みであること
                mDisplayMode = DISPLAY_MODE.EXCHANGED;
            }
            else if (mTotalPoint < mExchangePoint)
            {
                // For example, with 300 points against a cost of 500, a subscriber whose
                // free-story flag is 1 sees FREESTORY and anyone else sees SHORT; 500 against 500
                // is not less, so it gives NORMAL.
                if(0 < UserDao.SubscriptionContinuedMonths && SessionData.Get<int>(SessionDataKey.CLEAR_POPUP_MEMBER_FREE_STORY_FLAG, 0) == 1)
                {
                    mDisplayMode = DISPLAY_MODE.FREESTORY;
                }
                else
                {
                    // ポイント数が足りないこと
                    mDisplayMode = DISPLAY_MODE.SHORT;
                }
            }
            else
            {
                mDisplayMode = DISPLAY_MODE.NORMAL;
            }
        }


        switch (mDisplayMode)
        {
            // The completion flag is raised only if the exchange flag was already 1 in session
            // data.
            case DISPLAY_MODE.COMPLETE:
                // コインが交換された場合はクリアポップフラグを立てる
                if (SessionData.Get<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, 0) == 1)
                {
                    SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, 1);
                }
                mExchangeContainer.gameObject.SetActive(false);
                mMessageFreeStoryContainer.gameObject.SetActive(false);
                // COMPLETE's message is formatted with the balance read at the top of this call.
                mMessageContainer.Find("MessageLabel").GetComponent<UILabel>().text = string.Format(MESSAGE[mDisplayMode], mTotalPoint.ToString());
                mMessageContainer.Find("MessageLabel").GetComponent<UILabel>().fontSize = 20;
                SetTweenVisible(mMessageContainer.gameObject);
                mMessageContainer.gameObject.SetActive(true);
                // Only in the home scene is the home tab reset after a completed exchange.
                if (SceneManager.GetActiveScene().name == SceneName.HomeScene.ToString())		// ホーム画面でコインボタンを押した場合はホーム画面へ戻す
                {
                    HomeSceneController.Singleton().ResetHomeTab();
                }
                break;
            case DISPLAY_MODE.FREESTORY:
                mExchangeContainer.gameObject.SetActive(false);
                mMessageContainer.gameObject.SetActive(false);
                mMessageFreeStoryContainer.Find("MessageLabel").GetComponent<UILabel>().text = Message.NextFreePopupMessage;
                mMessageFreeStoryContainer.Find("MessageLabel").GetComponent<UILabel>().fontSize = 20;
                SetTweenVisible(mMessageFreeStoryContainer.gameObject);
                mMessageFreeStoryContainer.gameObject.SetActive(true);
                break;
            case DISPLAY_MODE.FAILED:
            case DISPLAY_MODE.EXCHANGED:
                mExchangeContainer.gameObject.SetActive(false);
                mMessageFreeStoryContainer.gameObject.SetActive(false);
                mMessageContainer.Find("MessageLabel").GetComponent<UILabel>().text = MESSAGE[mDisplayMode];
                mMessageContainer.Find("MessageLabel").GetComponent<UILabel>().fontSize = 20;
                SetTweenVisible(mMessageContainer.gameObject);
                mMessageContainer.gameObject.SetActive(true);
                break;

            case DISPLAY_MODE.NORMAL:
            case DISPLAY_MODE.SHORT:
            default:
                mMessageContainer.gameObject.SetActive(false);
                mMessageFreeStoryContainer.gameObject.SetActive(false);
                string message;
                string itemPointLabel;
                // SHORT shows the fixed shortage text, while NORMAL formats the item name into the
                // exchange prompt.
                if (mDisplayMode == DISPLAY_MODE.SHORT)
                {
                    message = MESSAGE[mDisplayMode];
                    itemPointLabel = Message.ExchangeLabelShort;
                }
                else
                {
                    message = string.Format(Message.ExchangeItemText, mItemName);
                    itemPointLabel = Message.ExchangeLabelDiff;
                }
                mExchangeContainer.Find("MessageLabel").GetComponent<UILabel>().text = message;
                mExchangeContainer.Find("MessageLabel").GetComponent<UILabel>().fontSize = 20;
                // These labels overwrite the texts Awake set, so ItemPointLabel ends up showing
                // the item label rather than the shortage label.
                mExchangeContainer.Find("ItemPointLabel").GetComponent<UILabel>().text = Message.ExchangeLabelItem;
                mExchangeContainer.Find("OwnPointLabel").GetComponent<UILabel>().text = Message.ExchangeLabelOwn;
                mExchangeContainer.Find("ItemPoint").GetComponent<UILabel>().text = string.Format(Message.ExchangePointText, mExchangePoint);
                mExchangeContainer.Find("OwnPoint").GetComponent<UILabel>().text = string.Format(Message.ExchangePointText, mTotalPoint);
                SetTweenVisible(mExchangeContainer.gameObject);
                mExchangeContainer.gameObject.SetActive(true);

                break;
        }
    }

    /// <summary>
    /// With vote tickets won, the exchange popup is closed from the callback handed to the ticket
    /// popup instead of right away.
    /// </summary>
    public void OnCloseButton()
    {
        if(mTicketNumber > 0)
		{
			OpenGetVoteTickePopup(() =>
			{
				// ポップアップを閉じる
            	CommonPopupManager.ClosePopup();
			});
		}
		else
		{
			// ポップアップを閉じる
        	CommonPopupManager.ClosePopup();
		}
    }

    /// <summary>
    /// The stored free scenario id becomes the story's scenario id, and the id and flag are then
    /// reset to 0 so SetDisplay will not pick FREESTORY again.
    /// </summary>
    public void OnOkStoryButton()
    {
        CommonPopupManager.ClosePopup();
        SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, SessionData.Get<int>(SessionDataKey.CLEAR_POPUP_MEMBER_FREE_SCENARIO_ID));
        SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_MEMBER_FREE_SCENARIO_ID, 0);
        SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_MEMBER_FREE_STORY_FLAG, 0);
        // ストーリーに遷移
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    /// <summary>
    /// In SHORT mode the shop opens on its point tab. Since the mode is still SHORT when the shop's
    /// close callback runs SetDisplay, the mode is recomputed with the new balance.
    /// </summary>
    public void OnExchangeButton()
    {
        if (mDisplayMode == DISPLAY_MODE.SHORT)
        {
            SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.POINT);
            var shopPopupPrefabPath = "Prefabs/Popup/ShopPopup";
            // In the clear-popup scene the smaller shop prefab is loaded instead.
            if(SceneName.ClearPopupScene.ToString() == SceneManager.GetActiveScene().name)
            {
                shopPopupPrefabPath = "Prefabs/Popup/ShopSmallPopup";
            }
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>(shopPopupPrefabPath), () =>
            {
                SetDisplay();
            });
        }
        else
        {
            Exchange();
        }
    }
    
    /// <summary>
    /// Sends the exchange for the fetched item; the push notification setting goes as the string
    /// "1" or "0".
    /// </summary>
    private void Exchange()
    {
        var post = new Dictionary<string, object>();
        post.Add(PARAM_KEY_NAME, mExchangeItemId);
        post.Add("push_notification_setting_flag", (DeviceInfo.PushNotificationSettings ? 1 : 0).ToString());
        if (mExchangeCount > 0)
        {
            post.Add("exchange_count", mExchangeCount);
        }
        if (mCouponGetItemId != string.Empty)
        {
            post.Add(PARAM_KEY_COUPON, mCouponGetItemId);
        }

        StartCoroutine(CommonWebRequest.Api("/api/post_exchange_item_api.php", post, response => 
        {
            var responseDataMap = SolteDor.MiniJson.Deserialize(response) as Dictionary<string, object>;

            // exchange_result must be a bool in the response JSON; true sets COMPLETE and anything
            // else FAILED.
            if (((bool)(responseDataMap["exchange_result"])) == true)
            {
                mDisplayMode = DISPLAY_MODE.COMPLETE;

                // タップ先からの場合は、ログ計測する
                if (SessionData.Get<int>(SessionDataKey.TAPLOG_BUY_ROUTE, 0) != 0)
                {
                    // The tap log records the stored route value, the item id and its point cost.
                    StartCoroutine( LogCallDao.DoLogCallPostAPI(string.Format(Message.TapBuyRouteExchangePoint, SessionData.Get<int>(SessionDataKey.TAPLOG_BUY_ROUTE, 0), mExchangeItemId, mExchangePoint), LogCallDao.LOG_TYPE.TAPLOG, 1f) );
                }

            }
            else
            {
                mDisplayMode = DISPLAY_MODE.FAILED;
            }
            
            // Ticket name and count are kept for OpenGetVoteTickePopup; without this key
            // mTicketNumber keeps its earlier value.
            if(responseDataMap.ContainsKey("get_vote_ticket"))
			{
				var voteTicketObj = responseDataMap["get_vote_ticket"] as Dictionary<string, object>;
				mTicketName = (string)voteTicketObj["ticket_name"];
				mTicketNumber = System.Convert.ToInt32(voteTicketObj["ticket_number"]);
			}

            // Because the mode is now COMPLETE or FAILED, SetDisplay skips the mode calculation
            // and shows the result message.
            SetDisplay();
            
        }));
        // The post dictionary already holds the coupon id, so clearing the field here does not
        // change the request just started.
        mCouponGetItemId = string.Empty;
    }
    
    /// <summary>
    /// Adds a new TweenAlpha that fades the object from 0 to 1 over 0.3 seconds, played once from
    /// the start.
    /// </summary>
    private void SetTweenVisible(GameObject gameObject)
    {
        var tween = gameObject.AddComponent<TweenAlpha>();
        tween.style = UITweener.Style.Once;
        tween.from = 0.0f;
        tween.to = 1.0f;
        tween.duration = 0.3f;
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    /// <summary>
    /// The shown text is the formatted ticket line followed by the confirmation message. The Yes
    /// button marks tickets for refresh only in the vote home scene, then closes; callback is
    /// passed on to the small popup unchanged.
    /// </summary>
    private void OpenGetVoteTickePopup(System.Action callback)
    {
        var labelTmp = string.Format(Message.VoteTicketAcquiredLabel, mTicketName, mTicketNumber.ToString());
		var messageTmp = Message.VoteTicketComfirmMessage;

		var format = new MessagePopup.Format();
		format.SetButton(Message.Yes, () => 
		{
			if(SceneManager.GetActiveScene().name == SceneName.VoteHomeScene.ToString()){
				VoteHomeDao.UpdateTicketFlag = true;
			}

			CommonPopupManager.ClosePopup();
		});

        CommonPopupManager.ShowSmallPopupMessage(labelTmp + messageTmp, callback, 20, format, false, false, "[0e1438]");
    }
}
