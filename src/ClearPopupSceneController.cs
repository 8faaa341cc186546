/*
 * Runs after a story clear and shows a chain of popups driven by integer session flags, then loads
 * the scene stored in SCENE_NAME (HomeScene by default). Awake logs the scene to Firebase
 * Analytics and then shows the unlimited-ticket expiry popup or calls ShowPopup. ShowPopup checks
 * the flags in a fixed priority, clears the one it handles and opens one popup. That popup's close
 * callback calls ShowPopup again, so each set flag is shown once until none remain and the scene
 * loads. The play-limit flag instead hands control to TimeReleasePopupController.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
/// <summary>
/// クリアポップアップの流れ
/// おすすめ
/// ガチャのやつ
/// 続きを読む
/// ガチャおすすめ
/// ポップアップ終了
/// </summary>
public class ClearPopupSceneController : MonoBehaviour
{
    /// <summary>
    /// Set once the expiry popup has been shown, so the expiry check in ShowPopup does not show it
    /// a second time in this scene.
    /// </summary>
    private bool isFinishUnlimitedTicket = false;
    private const int FLAG_ON = 1;
    private const int FLAG_OFF = 0;

    void Awake()
    {
        FirebaseAnalyticsManager.AnalyticsLoadScene(SceneManager.GetActiveScene().name);
        if (UserDao.UnlimitedTicketInfo != null)
        {
            if (UserDao.UnlimitedTicketInfo.TicketUseStatus == StaticGameConfig.UNLIMITED_TICKET_KIND.EXPIRED)
            {
                isFinishUnlimitedTicket = true;
                ShowFinishUnlimitedTicketPopup();
            }
            else
            {
                ShowPopup();
            }
        }
        else
        {
            ShowPopup();
        }
    }

    /// <summary>
    /// Priority order: play limit, review, serial story, next story, Gstory, recommend, unlimited
    /// expiry, free Gstory. Every branch returns, so the final block runs only when no flag is set.
    /// Example: with review and Gstory both on, the first pass shows review; closing it shows
    /// Gstory; closing that loads the return scene.
    /// </summary>
    public void ShowPopup()
    {
		bool isReturn = true;
        //プレイ制限復活ダイアログ
        if (SessionData.Get<int>(SessionDataKey.PLAY_LIMIT_POPUP_FLAG, FLAG_OFF) == FLAG_ON)
        {
            // Clears the other popup flags and hands control to TimeReleasePopupController.
            // No scene is loaded here.
            TimeReleasePopupController.Singleton().SetOption(true);
            ClearPopupSession();
            SessionData.Set<int>(SessionDataKey.PLAY_LIMIT_POPUP_FLAG, FLAG_OFF);
            TimeReleasePopupController.Singleton().IsRequestRelease = false;
            TimeReleasePopupController.Singleton().ShowPopup();
            return;
        }
        //レビューダイアログ
        if (SessionData.Get<int>(SessionDataKey.REVIEW_POPUP_FLAG, FLAG_OFF) == FLAG_ON)
        {
            isReturn = false;
            SessionData.Set<int>(SessionDataKey.REVIEW_POPUP_FLAG, FLAG_OFF);
            ShowReview();
            return;
        }
        //まとめ買いストーリー読了
        if (SessionData.Get<int>(SessionDataKey.SERIAL_STORY_FLAG, FLAG_OFF) == FLAG_ON)
        {
            isReturn = false;
            ClearPopupSession();
            SessionData.Set<int>(SessionDataKey.SERIAL_STORY_FLAG, FLAG_OFF);
            ShowNextStoryPurchase();
            return;
        }
        //有料ユーザー終章読了
        if (SessionData.Get<int>(SessionDataKey.NEXT_POPUP_FLAG, FLAG_OFF) == FLAG_ON)
        {
            isReturn = false;
			SessionData.Set<int>(SessionDataKey.NEXT_POPUP_FLAG, FLAG_OFF);
            if(PersonalConfig.checkPaymentUser())
            {
                ShowNextStoryReccomend();
            }
            else
            {
                SessionData.Set<int>(SessionDataKey.FREE_GSTORY_POPUP_FLAG, FLAG_ON);
                ShowNextStoryFreeRecommend();
            }
            return;
        }
        //Gストーリー
        if (SessionData.Get<int>(SessionDataKey.GSTORY_POPUP_FLAG, FLAG_OFF) == FLAG_ON)
        {
            isReturn = false;
            SessionData.Set<int>(SessionDataKey.GSTORY_POPUP_FLAG, FLAG_OFF);
            ShowGstory();
            return;
        }
        //おすすめ作品
		if (SessionData.Get<int>(SessionDataKey.RECOMMEND_POPUP_FLAG, FLAG_OFF) == FLAG_ON)
		{
			isReturn = false;
			SessionData.Set<int>(SessionDataKey.RECOMMEND_POPUP_FLAG, FLAG_OFF);
			ShowRecommend();
			return;
		}
        //アンリミテッド終了リマインドポップアップ
        if (UserDao.UnlimitedTicketInfo != null
            && UserDao.UnlimitedTicketInfo.TicketUseStatus == StaticGameConfig.UNLIMITED_TICKET_KIND.EXPIRED
            && !isFinishUnlimitedTicket)
        {
            isReturn = false;
            isFinishUnlimitedTicket = true;
            ShowFinishUnlimitedTicketPopup();
            return;
        }
        //無料ストーリーおすすめ
        if (SessionData.Get<int>(SessionDataKey.FREE_GSTORY_POPUP_FLAG, FLAG_OFF) == FLAG_ON)
        {
            isReturn = false;
            SessionData.Set<int>(SessionDataKey.FREE_GSTORY_POPUP_FLAG, FLAG_OFF);
            ShowFreeGstoryRecommend();
            return;
        }

		// Reached only when no flag matched: the five popup flags are cleared and the return scene
		// loads.
		if(isReturn)
		{
			ClearPopupSession();
			StartCoroutine (CommonSceneManager.LoadScene (SessionData.Get<SceneName> (SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
		}
    }

	/// <summary>
	/// Clears five popup flags. PLAY_LIMIT_POPUP_FLAG and SERIAL_STORY_FLAG are reset only in their
	/// own branches.
	/// </summary>
	private void ClearPopupSession()
	{
		SessionData.Set<int>(SessionDataKey.REVIEW_POPUP_FLAG, FLAG_OFF);
		SessionData.Set<int>(SessionDataKey.GSTORY_POPUP_FLAG, FLAG_OFF);
		SessionData.Set<int>(SessionDataKey.RECOMMEND_POPUP_FLAG, FLAG_OFF);
        SessionData.Set<int>(SessionDataKey.NEXT_POPUP_FLAG, FLAG_OFF);
        SessionData.Set<int>(SessionDataKey.FREE_GSTORY_POPUP_FLAG, FLAG_OFF);
	}

    /// <summary>
    /// Waits for MasterDao.Using(true) to finish before starting the popup chain.
    /// </summary>
    private IEnumerator TestTask()
    {
		yield return StartCoroutine( MasterDao.Using( true ) );
        ShowPopup();
    }

    /// <summary>
    /// Each popup method below loads the StoryClearPopup prefab and passes its own number to
    /// ShowClearPopup. The close callback re-enters ShowPopup so the next flag is handled.
    /// </summary>
    private void ShowReview()
    {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryClearPopup"), () =>
        {
            ShowPopup();
        });
        popup.GetComponent<StoryClearPopup>().ShowClearPopup(4);
    }

	private void ShowRecommend()
    {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryClearPopup"), () =>
        {
            ShowPopup();
        });
		popup.GetComponent<StoryClearPopup>().ShowClearPopup(3);
    }

	private void ShowNext()
    {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryClearPopup"), () =>
        {
            ShowPopup();
        });
        popup.GetComponent<StoryClearPopup>().ShowClearPopup(1);
    }

    private void ShowGstory()
    {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryClearPopup"), () => {
                                                                ShowPopup();
																		});
        popup.GetComponent<StoryClearPopup>().ShowClearPopup(2);
    }

    private void ShowNextStoryReccomend()
    {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryClearPopup"), () =>
        {
            ShowPopup();
        });
        popup.GetComponent<StoryClearPopup>().ShowClearPopup(5);

    }

    void ShowNextStoryFreeRecommend()
    {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryClearPopup"), () =>
        {
            ShowPopup();
        });
        popup.GetComponent<StoryClearPopup>().ShowClearPopup(6);
    }

    void ShowFreeGstoryRecommend()
    {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryClearPopup"), () =>
        {
            ShowPopup();
        });
        popup.GetComponent<StoryClearPopup>().ShowClearPopup(7);
    }

    void ShowNextStoryPurchase()
    {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryClearPopup"), () =>
        {
            ShowPopup();
        });
        popup.GetComponent<StoryClearPopup>().ShowClearPopup(8);
    }

    void ShowFinishUnlimitedTicketPopup()
    {
        // LimitTimeInterval is printed as two-digit hours followed by ":00:00". Example: 5 gives
        // "05:00:00" and 24 gives "24:00:00".
        string time = string.Format("{0:D2}:00:00", UserDao.UnlimitedTicketInfo.LimitTimeInterval);
        string message = string.Format(Message.UnlimitedTicketTimeOverNotScriptMessage, time, UserDao.UnlimitedTicketInfo.TicketName);

        MessagePopup.Format format = new MessagePopup.Format();
        // The first button stores the UNLIMITED_TICKET shop tab and the FINISH_UNLIMITED_TICKET
        // flag before loading the return scene. The second button opens a follow-up message
        // instead.
        format.SetButton(Message.MoreRead, () =>
        {
            SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.UNLIMITED_TICKET);
            SessionData.Set<int>(SessionDataKey.FINISH_UNLIMITED_TICKET, FLAG_ON);
            StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
        }, Message.Finish, () =>
        {
            ShowFinishUnlimitedTicketMessagePopup();
        });

        CommonPopupManager.ShowSmallPopupMessage(message, null, 20, format, false, false, "[0e1438]");
    }

    /// <summary>
    /// Follow-up notice whose OK button loads the return scene.
    /// </summary>
    void ShowFinishUnlimitedTicketMessagePopup()
    {
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.OK, () =>
        {
            StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
		});

        CommonPopupManager.ShowSmallPopupMessage(Message.UnlimitedTicketFinishMessage, null, 20, format, false, false, "[0e1438]");
    }
}
