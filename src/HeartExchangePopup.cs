/*
 * Shows a confirmation for exchanging points for one heart item, and then the outcome.
 * ShowPopupExchangeHeart stores the item id, fetches the shop data to find that item's name and
 * point cost, and calls SetDisplay. SetDisplay compares the user's total points with the cost and
 * shows either the exchange panel or the message panel. The exchange button either opens the shop
 * on its point tab when points are short, or posts the exchange and redraws with the result.
 * mDisplayMode is the shared state: NORMAL and SHORT are recomputed on each SetDisplay, while
 * COMPLETE and FAILED, set only from the exchange response, are kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeartExchangePopup : MonoBehaviour
{
    /// <summary>
    /// NORMAL is 0, so it is also the starting value of mDisplayMode.
    /// </summary>
    public enum DISPLAY_MODE
    {
        NORMAL,
        SHORT,
        COMPLETE,
        FAILED,
    }

    private Transform mExchangeContainer;
    private Transform mMessageContainer;
    private Transform mExchangeButton;
    private DISPLAY_MODE mDisplayMode;
    private int mExchangeItemId;
    private int mExchangePoint;
    private int mTotalPoint;
    private string mItemName = string.Empty;
    private IList mHeartItemList;

    /// <summary>
    /// No NORMAL entry: the NORMAL branch of SetDisplay builds its text from ExchangeHeartItemText
    /// and does not look up this map.
    /// </summary>
    private static Dictionary<DISPLAY_MODE, string> MESSAGE = new Dictionary<DISPLAY_MODE, string>()
    {
        { DISPLAY_MODE.COMPLETE, Message.ExchangeComplete },
        { DISPLAY_MODE.FAILED, Message.ExchangeFailed },
        { DISPLAY_MODE.SHORT, Message.ExchangeShort },
    };

    private const string PARAM_KEY_NAME = "m_heart_id";

    void Awake()
    {
        // Containers are cached in Awake, before ShowPopupExchangeHeart or any button handler can
        // use them.
        mExchangeContainer = transform.Find("HeartExchangeContainer");
        mMessageContainer = transform.Find("MessageContainer");
        mExchangeButton = mExchangeContainer.Find("ExchangeButton");

        mExchangeButton.Find("Label").GetComponent<UILabel>().text = Message.Yes;
        mExchangeContainer.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.Close;
        mMessageContainer.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.Close;
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void ShowPopupExchangeHeart(int exchangeHeartId)
    {
        mExchangeItemId = exchangeHeartId;

        StartCoroutine(ShowTask());
    }

    private IEnumerator ShowTask()
    {
        yield return StartCoroutine(GetExchangeItemInfo());

        SetDisplay();
    }

    // 交換アイテムのデータを取得します。
    private IEnumerator GetExchangeItemInfo()
    {
        string responseData = string.Empty;

        IDictionary<string, object> post = new Dictionary<string, object>();
        // The request enumerator is stepped by hand, one MoveNext per frame, until it ends; the
        // callback stores the response text for parsing below.
        IEnumerator process = CommonWebRequest.Api("/api/get_shop_api.php", post, response => responseData = response);
        while (process.MoveNext())
        {
            yield return null;
        }

        IDictionary<string, object> responseDataMap = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        mHeartItemList = responseDataMap["heart_item"] as IList;

        // Each entry whose heart_id equals the requested id overwrites name and cost, so the last
        // match wins; with no match the name stays empty and the cost stays 0.
        foreach (Dictionary<string, object> item in mHeartItemList)
        {
            if (mExchangeItemId == System.Convert.ToInt32(item["heart_id"]))
            {
                mItemName = (string)item["name"];
                mExchangePoint = System.Convert.ToInt32(item["exchange_point_number"]);
            }
        }
    }

    // 表示設定
    private void SetDisplay()
    {
        // The total is reread on every call, so a redraw after visiting the shop uses the updated
        // points.
        mTotalPoint = UserDao.TotalPoint;

        if (mDisplayMode == DISPLAY_MODE.NORMAL || mDisplayMode == DISPLAY_MODE.SHORT)
        {
            // Example: 80 points against a cost of 100 gives SHORT; 150 against 100 gives NORMAL.
            // An equal total counts as enough.
            if (mTotalPoint < mExchangePoint)
            {
                mDisplayMode = DISPLAY_MODE.SHORT;
            }
            else
            {
                mDisplayMode = DISPLAY_MODE.NORMAL;
            }
        }

        switch (mDisplayMode)
        {
            case DISPLAY_MODE.COMPLETE:
                // The completion flag is recorded in session data only when the clear-popup heart
                // flag is 1.
                if (SessionData.Get<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_HEART_FLAG, 0) == 1)
                {
                    SessionData.Set(SessionDataKey.CLEAR_POPUP_EXCHANGE_HEART_COMP_FLAG, 1);
                }

                mExchangeContainer.gameObject.SetActive(false);
                // The complete message takes the user's total points as its format argument.
                mMessageContainer.Find("MessageLabel").GetComponent<UILabel>().text = string.Format(MESSAGE[mDisplayMode], mTotalPoint.ToString());
                mMessageContainer.Find("MessageLabel").GetComponent<UILabel>().fontSize = 40;
                this.SetTweenVisible(mMessageContainer.gameObject);
                mMessageContainer.gameObject.SetActive(true);
                break;
            case DISPLAY_MODE.FAILED:
                mExchangeContainer.gameObject.SetActive(false);
                mMessageContainer.Find("MessageLabel").GetComponent<UILabel>().text = MESSAGE[mDisplayMode];
                mMessageContainer.Find("MessageLabel").GetComponent<UILabel>().fontSize = 40;
                this.SetTweenVisible(mMessageContainer.gameObject);
                mMessageContainer.gameObject.SetActive(true);
                break;
            case DISPLAY_MODE.SHORT:
            case DISPLAY_MODE.NORMAL:
            default:
                mMessageContainer.gameObject.SetActive(false);
                string messageText;
                string labelDiff;
                if (mDisplayMode == DISPLAY_MODE.SHORT)
                {
                    messageText = MESSAGE[mDisplayMode];
                    labelDiff = Message.ExchangeLabelShort;
                }
                else
                {
                    messageText = string.Format(Message.ExchangeHeartItemText, mItemName);
                    labelDiff = Message.ExchangeLabelDiff;
                }
                mExchangeContainer.Find("MessageLabel").GetComponent<UILabel>().text = messageText;
                mExchangeContainer.Find("MessageLabel").GetComponent<UILabel>().fontSize = 40;
                mExchangeContainer.Find("ItemPointLabel").GetComponent<UILabel>().text = Message.ExchangeLabelItem;
                mExchangeContainer.Find("OwnPointLabel").GetComponent<UILabel>().text = Message.ExchangeLabelOwn;
                mExchangeContainer.Find("DiffPointLabel").GetComponent<UILabel>().text = labelDiff;
                mExchangeContainer.Find("ItemPoint").GetComponent<UILabel>().text = string.Format(Message.ExchangePointText, mExchangePoint);
                mExchangeContainer.Find("OwnPoint").GetComponent<UILabel>().text = string.Format(Message.ExchangePointText, mTotalPoint);
                // Mathf.Abs keeps the difference positive in both modes, and labelDiff says which
                // it means. Example: cost 100 with total 80 shows 20 under the short label; total
                // 150 shows 50 under the normal label.
                mExchangeContainer.Find("DiffPoint").GetComponent<UILabel>().text = string.Format(Message.ExchangePointText, Mathf.Abs(mTotalPoint - mExchangePoint));
                this.SetTweenVisible(mExchangeContainer.gameObject);
                mExchangeContainer.gameObject.SetActive(true);
                break;
        }

    }

    /// <summary>
    /// 「CLOSE」ボタン押下時の処理
    /// 画面非表示
    /// </summary>
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }

    // ストーリーOKが押下されました時の処理
    public void OnOkStoryButton()
    {
        CommonPopupManager.ClosePopup();

        // The scenario id is read before its key is reset to 0, so the story scene gets the stored
        // id.
        SessionData.Set(SessionDataKey.STORY_SCENARIO_ID, SessionData.Get<int>(SessionDataKey.CLEAR_POPUP_MEMBER_FREE_SCENARIO_ID));
        SessionData.Set(SessionDataKey.CLEAR_POPUP_MEMBER_FREE_SCENARIO_ID, 0);
        SessionData.Set(SessionDataKey.CLEAR_POPUP_MEMBER_FREE_STORY_FLAG, 0);

        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    public void OnExchangeButton()
    {
        if (mDisplayMode == DISPLAY_MODE.SHORT)
        {
            SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.POINT);
            string prefab = "Prefabs/Popup/ShopPopup";
            // The smaller shop prefab is used when the active scene is ClearPopupScene or
            // PlayScene.
            if (SceneName.ClearPopupScene.ToString() == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name ||
                SceneName.PlayScene.ToString() == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)
            {
                prefab = "Prefabs/Popup/ShopSmallPopup";
            }
            // If a shop popup is already open, this marks that the exchange could not happen and
            // closes this popup rather than opening a second shop.
            if (SessionData.Get<bool>(SessionDataKey.SHOPPOPUP_OPEN_FLAG, false))
            {
                SessionData.Set(SessionDataKey.SHOP_CAN_NOT_EXCHANGED, true);
                CommonPopupManager.ClosePopup();
            }
            else
            {
                // The callback redraws with SetDisplay when CommonPopupManager invokes it,
                // rechecking points against the cost.
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>(prefab),
                    () =>
                    {
                        SetDisplay();
                    });
            }
        }
        else
        {
            this.Exchange();
        }
    }

    private void Exchange()
    {
        IDictionary<string, object> post = new Dictionary<string, object>();
        post.Add(PARAM_KEY_NAME, mExchangeItemId);
        StartCoroutine(CommonWebRequest.Api("/api/post_exchange_heart_api.php", post, response =>
        {
            IDictionary<string, object> responseDataMap = SolteDor.MiniJson.Deserialize(response) as Dictionary<string, object>;
            // The mode set here is COMPLETE or FAILED, so the SetDisplay call below keeps it
            // instead of recomputing it from points.
            if ((bool)responseDataMap["exchange_result"])
            {
                mDisplayMode = DISPLAY_MODE.COMPLETE;
            }
            else
            {
                mDisplayMode = DISPLAY_MODE.FAILED;
            }

            SetDisplay();
        }));
    }

    // ポップアップをトゥイーンで表示
    private void SetTweenVisible(GameObject gameObject)
    {
        // A new TweenAlpha fades the object from transparent to opaque over 0.3 seconds, played
        // once; ResetToBeginning makes it start at alpha 0.
        TweenAlpha tweenAlpha = gameObject.AddComponent<TweenAlpha>();
        tweenAlpha.style = UITweener.Style.Once;
        tweenAlpha.from = 0;
        tweenAlpha.to = 1;
        tweenAlpha.duration = 0.3f;
        tweenAlpha.ResetToBeginning();
        tweenAlpha.PlayForward();
    }
}
