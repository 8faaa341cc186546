/*
 * Lives on one object that persists across scene loads. It turns the Escape key into a quit
 * confirmation. Pause and resume handle local push reminders, a return to the top scene after an
 * hour away, and a refresh of the unlimited ticket state. On resume it also reapplies the settings
 * of any open notification popup. isQuitProcess, shared with the popup callbacks, keeps only one
 * quit popup on screen.
 */
using UnityEngine;
using System.Collections;

public class ResidentController : MonoBehaviour {

	float pauseStartTime = 0f;

	bool isQuitProcess;

	void Awake () {
		DontDestroyOnLoad (this.gameObject);
	}

    void Start () {
		Localization.language = "English";
    }
		
	void Update () {
		if( Input.GetKeyDown( KeyCode.Escape ) ) {
			OnQuit();
		}
	}

	void OnQuit()
	{
		// 多重表示防止
		if( isQuitProcess ) {
			return;
		}
		isQuitProcess = true;

        //パレット時にエスケープ処理の防止
        bool isStoryReview = false;
        GameObject storyReviewPanel = null;
        if(GameObject.Find("StoryReviewPanel") != null)
        {
            storyReviewPanel = GameObject.Find("StoryReviewPanel");
            // An active StoryReviewPanel is hidden while the quit popup is open. The No handler
            // shows it again.
            if (storyReviewPanel.activeSelf)
            {
                isStoryReview = true;
                storyReviewPanel.SetActive(false);
            }
        }

        MessagePopup.Format format = new MessagePopup.Format();
		
		// 選択肢
		format.SetButton(
			Message.Yes, delegate 
		{
			// ゲームを終了
			Application.Quit();
		},
			Message.No, delegate
			{
                CommonPopupManager.ClosePopup();
                // クリック処理許可
                isQuitProcess = false;

                if (isStoryReview)
                {
                    storyReviewPanel.SetActive(true);
                    isStoryReview = false;
                }

            });
		
		// ポップアップ
		CommonPopupManager.ShowSmallPopupMessage(Message.AppricationQuit, delegate 
		{
		// クリック処理許可
		isQuitProcess = false;
		},
		20,
		format,
		
		false,
		false,
		"[0e1438]");

    }

	void OnApplicationPause( bool pauseStatus ) {

        //Push通知の登録
        if (pauseStatus)
        {
            if (UserDao.pushFlag(0))
            {
                // Parsing a time with no date gives that time today, so a negative span means it
                // has already passed. For example, at 20:07 the span is -3600, and adding 86400
                // gives 82800 seconds, which is tomorrow's time.
                System.TimeSpan ts1 = System.DateTime.Parse("19:07") - System.DateTime.Now;
                int tt = (int)ts1.TotalSeconds;
                if (tt < 0)
                {
                    tt = 86400 + tt;
                }

                //5日後のPushのリマインド
                LocalPushHelper.ReserveLocalPush(Message.LocalPushFiveDaysLeft, tt + 432000, 1);

                //10日後のPushのリマインド
                LocalPushHelper.ReserveLocalPush(Message.LocalPushTenDaysLeft, tt + 864000, 2);

                //15日後のPushのリマインド
                LocalPushHelper.ReserveLocalPush(Message.LocalPushFifteenDaysLeft, tt + 1296000, 3);

                //20日後のPushのリマインド
                LocalPushHelper.ReserveLocalPush(Message.LocalPushTwentyDaysLeft, tt + 1728000, 4);
            }
        }
        else
        {
            //Pushの削除
            LocalPushHelper.CancelLocalPush(1);
            // On resume, all four reminders are cancelled, whether or not they were reserved.
            LocalPushHelper.CancelLocalPush(2);
            LocalPushHelper.CancelLocalPush(3);
            LocalPushHelper.CancelLocalPush(4);
        }

                //縦に固定されているか
        if( Screen.orientation != ScreenOrientation.Portrait ) {
			// When the screen is not in portrait, this early return skips the timing logic and the
			// notification popup handling below.
			return;
		}
			
		if( pauseStatus ) {
			// アプリ開始
			pauseStartTime = Time.realtimeSinceStartup;
			
		} else {
			// アプリ終了
			float intervalTime = Time.realtimeSinceStartup - pauseStartTime;
			// After more than 3600 seconds, one hour, in the background, the app restarts from the
			// top scene. Otherwise, a ticket with use status 1 triggers a time check.
			if( intervalTime > 3600f ) {
				// TOPからやり直し
				StartCoroutine (CommonSceneManager.LoadScene (SceneName.TopScene));
			} else if(UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == 1) {
				StartCoroutine (ShowTask ());
			}
		}

        //通知設定判定ポップアップ
        if (GameObject.Find("NotificationSettingPopup(Clone)") != null)
        {
            GameObject NotificationSettingPopupObj = GameObject.Find("NotificationSettingPopup(Clone)");
            bool MyRoomNoticeSettingFlg = false;
            GameObject MyRoomNoticePopupObj = null;
            if (GameObject.Find("MyRoomNoticePopup(Clone)") != null)
            {
                MyRoomNoticePopupObj = GameObject.Find("MyRoomNoticePopup(Clone)");
                MyRoomNoticeSettingFlg = true;
            }
            if (!pauseStatus)
            {
                System.Collections.IDictionary apiParams = NotificationSettingPopupObj.GetComponent<NotificationSettingPopup>().GetRegistParamDic();
                if (MyRoomNoticeSettingFlg)
                {
                    // When a MyRoom notice popup is also open, its parameters replace those from
                    // the story detail popup.
                    apiParams = MyRoomNoticePopupObj.GetComponent<MyRoomNoticePopup>().GetRegistParamDic();
                }

                if (apiParams != null)
                {
                    int noticeType = System.Convert.ToInt32(apiParams["type"]);
                    int noticeTitleId = System.Convert.ToInt32(apiParams["titleId"]);
                    int noticeValue = System.Convert.ToInt32(apiParams["flag"]);
                    //物語詳細画面
                    if (!MyRoomNoticeSettingFlg)
                    {
                        if (DeviceInfo.PushNotificationSettings)
                        {
                            StartCoroutine(NotificationSettingPopupObj.GetComponent<NotificationSettingPopup>().SetPushNoticeDataandLayout(noticeTitleId, noticeType, noticeValue));
                        }

                    }
                    else
                    {//MyRoom
                        StartCoroutine(MyRoomNoticePopupObj.GetComponent<MyRoomNoticePopup>().StartSetPushNoticeData(noticeType, noticeValue, delegate
                        {
                            MyRoomNoticePopupObj.GetComponent<MyRoomNoticePopup>().SetLayout(false);
                        }));


                    }
                }

                // When notifications are off at the device level but the user's flag 0 is on, the
                // settings prompt is shown.
                if (!DeviceInfo.PushNotificationSettings && UserDao.pushFlag(0))
                {
                    StartCoroutine(NotificationSettingPopupObj.GetComponent<NotificationSettingPopup>().ShowPopuptask());
                }
            }
        }

    }

	/// <summary>
	/// Waits for the ticket time request, then refreshes the header's unlimited ticket button if
	/// the header exists.
	/// </summary>
	IEnumerator ShowTask()
	{
		// アンリミ時間のチェック
		yield return StartCoroutine (CheckUnlimitedTime ());
		
		// アンリミテッドボタン表示制御
		if (GameObject.Find ("HeaderFooterPanel") != null) {
			GameObject.Find ("HeaderFooterPanel").GetComponent<HeaderFooterPanel> ().SetUnlimitedTicket ();
		}
	}

	public static IEnumerator CheckUnlimitedTime()
	{
		IEnumerator process = CommonWebRequest.Api ("/api/get_unlimited_ticket_update_api.php", null, null, true, null);
		// Steps the request enumerator once per frame by hand. Anything it yields, such as a wait,
		// is discarded rather than waited on by Unity.
		while (process.MoveNext ()) {
			yield return null;
		}
	}
}
