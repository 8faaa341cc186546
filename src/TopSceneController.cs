/*
 * Runs the title screen's startup. Awake clears session data, creates helper objects that persist
 * across scenes, hides the title art, and starts a check of the saved JSON file alongside the main
 * startup coroutine. StartTask makes the wake-up request and then a fixed chain of server calls,
 * reloads master data, and hands off to StartNext, which shows popups, prunes caches and enables
 * the start button. Boolean fields connect the parts: the transfer and policy flags hold back the
 * birthday caution popup, and the task, policy and deep-link flags gate Update's one-time
 * deep-link move. A launch from 3D Touch skips the popups and loads the story scene, using resume
 * ids stored in prefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;
using com.adjust.sdk;

public class TopSceneController : MonoBehaviour {
	private const string FLAG_ON = "1";
	private const string FLAG_OFF = "0";

	/// <summary>
	/// Set only at the end of StartNext's normal path. OnTapBackground loads the home scene only
	/// once this is true, and Update needs it before acting on a deep link.
	/// </summary>
	private bool isFinishTask = false;
	/// <summary>
	/// Becomes true when the transfer reminder is skipped or when the transfer popup closes.
	/// WaitPopupCheck holds the birthday caution popup until this flag and the policy flag are both
	/// true.
	/// </summary>
	private bool isFinishTransferPopup = false;
	/// <summary>
	/// Written only by ShowPolicyPopup, either directly or from the policy popup's close callback,
	/// so it stays false while that popup is open.
	/// </summary>
	private bool isFinishPolicyCheck = false;
	/// <summary>
	/// Armed when StartNext finishes. Update clears it after a single check, so the deep-link scene
	/// move runs at most once for each instance.
	/// </summary>
	private bool isDeepLinkCheckStart = false;

	[SerializeField]
	private UILabel UinfoLabel;
	[SerializeField]
	private Transform BackgroundPanel;
	[SerializeField]
	private Transform ControlPanel;

	/// <summary>
	/// Set when the keychain uid disagrees with the saved uid. From then on a tap on the background
	/// shows an attention popup instead of changing scene, and a repeated fraud check skips the
	/// report request.
	/// </summary>
	private bool CheckkeyChain = false;
	/// <summary>
	/// Filled by CreateDeepLinkObject during Awake. Update calls its DeepLinkController only after
	/// startup has finished.
	/// </summary>
	GameObject DeepLink = null;

	// top画像非表示→表示アニメ用
	private TweenAlpha mTweenAlpha;

	enum ImageType {
		DEFAULT = 1,
		VOLUSER = 2,
	}
	/// <summary>
	/// Id passed to the top-image master's GetDto. It starts as DEFAULT and ImageCheck switches it
	/// to VOLUSER when the player type is 2.
	/// </summary>
	private int imageType = (int)ImageType.DEFAULT;

	/// <summary>
	/// リマインド送信間隔
	/// </summary>
	private const int REMIND_INTERVAL = 14;

	/// <summary>
	/// 今の日時
	/// </summary>
	private DateTime nowDateTime;

	[SerializeField]
	private GameObject CalbezoTransferPopup;
	[SerializeField]
	private GameObject TransferPopup;

	/// <summary>
	/// Session data is cleared before any coroutine reads it. The screen-view log runs without
	/// being awaited, and the persistent objects are created before SetupObject starts the startup
	/// work.
	/// </summary>
	private void Awake() {
		CommonWebRequest.GetLoadingPanel().Visible(700);

		SessionData.DeleteAll();
		SetResolution.Set(SetResolution.Resolution.Portrait);
		CommonSceneManager.AwakeScene();

		StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ScreenView, "TopScene"));

		CreatePushNotificationAchievementObject();
		SetupObject();
	}

	/// <summary>
	/// The persistent objects are created first, so DeepLink is already set when the startup
	/// coroutines begin. The pieces hidden here are shown again later: ImageDisp shows the texture,
	/// the label and the control panel, and StartNext shows the start button.
	/// </summary>
	private void SetupObject() {
		CreateDontDestroyObject();

		// top画像 非表示→表示文字アニメ登録
		mTweenAlpha = BackgroundPanel.gameObject.AddComponent<TweenAlpha>();
		mTweenAlpha.style = UITweener.Style.Once;

		BackgroundPanel.Find("Loading").gameObject.SetActive(false);
		BackgroundPanel.Find("Texture").gameObject.SetActive(false);
		BackgroundPanel.Find("UinfoLabel").gameObject.SetActive(false);
		BackgroundPanel.Find("ButtonStart").gameObject.SetActive(false);
		ControlPanel.gameObject.SetActive(false);
		VCSoundUtility.Stop(VCSoundUtility.SoundType.BGM, 0.2f);
		StartCheckJson();
	}

	/// <summary>
	/// Update polls every frame. The deep-link move waits for the finished startup, the policy
	/// agreement, the armed flag and the session flag, so a deep link never changes scene while the
	/// policy popup is still open.
	/// </summary>
	private void Update() {
		if (isFinishTask && isFinishPolicyCheck && isDeepLinkCheckStart && SessionData.Get<bool>(SessionDataKey.DEEP_LINK_START_FLAG)) {
			isDeepLinkCheckStart = false;
			string path = SessionData.Get<string>(SessionDataKey.DEEP_LINK_URI);
			// A missing or empty uri only disarms the check, and the scene stays as it is.
			if (!string.IsNullOrEmpty(path)) {
				DeepLink.GetComponent<DeepLinkController>().MoveScene(path);
			}
		}
	}

	private void CreateDontDestroyObject() {
		CreateLoadStoryObject();
		CreateDeepLinkObject();
		CreateAdjustObject();
		CreateFabricObject();
		CreateIronSourceObject();
		CreateDebugObject();
	}

	/// <summary>
	/// Both coroutines start in the same frame and are not chained. Checkjson never yields on a
	/// wait, so it runs to completion inside its StartCoroutine call, before StartTask begins.
	/// </summary>
	private void StartCheckJson() {
		StartCoroutine(Checkjson());
		StartCoroutine(StartTask());
	}

	/// <summary>
	/// Jsonチェック処理
	/// </summary>
	/// <returns></returns>
	public IEnumerator Checkjson() {
		// With no saved "rsp" data, a first copy is written only when prefs already hold a uid. In
		// both cases the remake flag is set, so the remake step below does not run afterwards.
		Dictionary<string, object> dic = PrefsSaveJsonData.Load("rsp");
		if(dic == null) {
			if(VCPermanentData.HasKeyAndNullOrEmptyCheck(VCPermanentData.KEY.UID)) {
				PrefsSaveJsonData.SaveFirst("rsp");
				VCPermanentData.SetData("PREFS_SAVE_JSON_FILE_REMAKE_FLAG","1");
				yield break;
			}
			VCPermanentData.SetData("PREFS_SAVE_JSON_FILE_REMAKE_FLAG","1");
			yield break;
		}
		// A uid in the saved file while prefs have none means the prefs were lost. The uid entry
		// is removed from the saved file and an error report is posted without waiting for it.
		if(dic.ContainsKey(VCPermanentData.KEY.UID +"") && !VCPermanentData.HasKeyAndNullOrEmptyCheck(VCPermanentData.KEY.UID)) {
			if( dic[VCPermanentData.KEY.UID +""] != (object)"") {
				PrefsSaveJsonData.DeleteUidSave(dic);
				StartCoroutine(ErrorCallDao.DoErrorCallPostAPI(string.Format(Message.ErrorDeletePreference, VCPermanentData.GetData(VCPermanentData.KEY.UID)), ErrorCallDao.ERROR_TYPE.ERROR,5.0f));
			}
		}

		// The remake runs once per install. After it, the flag is set and later launches skip this
		// step.
		if(!VCPermanentData.HasKeyAndNullOrEmptyCheck("PREFS_SAVE_JSON_FILE_REMAKE_FLAG")) {
			PrefsSaveJsonData.RemakeJsonFIle("rsp",dic);
			VCPermanentData.SetData("PREFS_SAVE_JSON_FILE_REMAKE_FLAG","1");
		}
	}

	/// <summary>
	/// Each yield return waits for its nested coroutine, so the requests run strictly in order. On
	/// wake-up failure the error goes to CheckErrorInfoAction together with the current retry
	/// count; the retry action calls OnRetry and increments the count, so each retry reports a
	/// higher number. Only a successful wake-up saves the uid to the keychain and tracks the event.
	/// </summary>
	private IEnumerator StartTask() {
		int retryCount = 0;
		yield return StartCoroutine(SolteDor.VCWakeUp.StartTask((backResult, backData, backApiErrorInfo) => {
			if(backResult == false) {
				CommonWebRequest.CheckErrorInfoAction(backApiErrorInfo, (retry) => {
					backApiErrorInfo.OnRetry();
					retryCount++;
				}, retryCount);
				return;
			}
			KeyChainHelper.SaveDlapUid();

			AdjustSettings.TrackEventVID();
		}));

		Debug.Log("<color=red>UID:"+VCPermanentData.GetData(VCPermanentData.KEY.UID)+"</color>");
		AdjustSettings.TrackEventWakeUp();

		yield return StartCoroutine(CommonWebRequest.Api("/api/comeback_bonus_regist_api.php"));

		IDictionary<string,object> sendDic = new Dictionary<string, object>();
		sendDic.Add("country_code",DeviceInfo.Country);
		sendDic.Add("language_code",DeviceInfo.Language);
		sendDic.Add("device_time",DeviceInfo.DeviceTime);
		sendDic.Add("connection_type",DeviceInfo.ConnectType);
		// The push setting is sent as the string "1" or "0".
		sendDic.Add("push_notification_setting_flag",((DeviceInfo.PushNotificationSettings) ? 1 : 0).ToString());
		yield return StartCoroutine(CommonWebRequest.Api("/api/user_api.php", sendDic));

		// Both caches are reset before MasterDao.Using(true) reloads them, so later reads such as
		// MShowCalbezoTransferButton, MPolicyVersion and the cache limits come from this fetch.
		MasterDao.Reset();
		RankingTabDao.Reset();
		yield return StartCoroutine(MasterDao.Using(true));

		// 3D Touchで開かれていない場合はムービー再生してタイトル画像セット
		// レジューム可能な状態で3D Touchで開かれた場合も、ムービー再生して背景画像をセットする
		if (!SessionData.Get<bool>(SessionDataKey.THREED_TOUCH_START_FLAG) &&
			!SessionData.Get<bool>(SessionDataKey.DEEP_LINK_START_FLAG)) {

			// ムービー再生
			playStartupMovie();

			// トップ画像セット
			SetTopImage();
		}

		// Plusitフラッドチェック
		yield return StartCoroutine(PlsitFraudcheck());

		// ここからTask終了後の処理
		yield return StartCoroutine(StartNext());
	}

	private IEnumerator StartNext() {
		//Vapl引き継ぎボタンは表示制御フラグが1なら表示
		if(MasterDao.MShowCalbezoTransferButton == 1){
			// The label text is set before the popup object is activated.
			CalbezoTransferPopup.transform.Find("Label").GetComponent<UILabel>().text = Message.TopBuyDataTransferLable;
			CalbezoTransferPopup.SetActive(true);
		}else{
			CalbezoTransferPopup.SetActive(false);
		}

		UinfoLabel.color = new Color(255, 255, 255, 1.0f);
		UinfoLabel.text = string.Format(Message.TopVersion, VCPermanentData.GetData(VCPermanentData.KEY.UID), VCPlugin.GetAppliVersion(false));

		// The scene's opening runs without being awaited while the disk-space check proceeds.
		StartCoroutine(CommonSceneManager.StartScene());

		// 端末容量不足チェック
		yield return StartCoroutine(CheckDeviceShortage());

		// 3D Touchで開かれていない場合は下記処理を実行する
		if (!SessionData.Get<bool>(SessionDataKey.THREED_TOUCH_START_FLAG)) {
			// DeepLinkで開かれていない場合は下記のポップアップを表示する
			if (!SessionData.Get<bool>(SessionDataKey.DEEP_LINK_START_FLAG)) {
				// The reminder and the caution popup appear only on a normal launch. The caution
				// coroutine is started without waiting and blocks itself until both popup flags
				// are set.
				TransferPopupRemind();

				// 誕生日注意喚起ポップアップ表示
				StartCoroutine(ShowBirthdayCautionPopup());
			}

			// [誕生日設定]のプッシュ通知性別依存分岐
			SetBirthdayPush();

			// プライバシーポリシー・利用規約がバージョンアップしていた場合のポップアップ表示
			yield return StartCoroutine(ShowPolicyPopup());

			// キャッシュディレクトリを週単位でチェックし、古いディレクトリを削除
			FileUtility.CheckWeeklyDirectory(MasterDao.MCacheKeepDays);

			// キャッシュディレクトリを日毎にチェックし、古いディレクトリを削除
			FileUtility.CheckDailyDirectory();

			// キャッシュファイルが許容範囲を超えたらキャッシュを削除
			FileUtility.CheckSizeDirectory(MasterDao.MCacheSizeLimit);

			//ローディング中は押されたくないのでSetActiveは遅らせて
			BackgroundPanel.Find("ButtonStart").gameObject.SetActive(true);

			// Facebook情報送信APIをコール
			new FacebookTransferHelper().LoginCheckWithSendApi(false, (isSuccess) => {
				if (isSuccess) {
					StartCoroutine(LoginTask());
				}
			});

			// ShowPolicyPopup returns without waiting when it shows a popup, so
			// isFinishPolicyCheck can still be false at this point. Update checks that flag
			// separately before it handles a deep link.
			isFinishTask = true;
			// 以降でDeepLinkがあるかをチェックする
			isDeepLinkCheckStart = true;
		// 3D Touchで開かれていたら下記処理を実行する
		} else {
			int storyType = 0;
			int chapterStoryType = 0;
			// Both resume ids must be stored as integer strings, because int.Parse throws on a
			// missing or non-numeric value. isFinishTask stays false on this path.
			storyType = int.Parse(VCPermanentData.GetData("RESUME_TYPE_ID"));
			chapterStoryType = int.Parse(VCPermanentData.GetData("RESUME_CHAPTER_TYPE_ID"));

			// 情報を保持してストーリー画面に遷移する
			StoryHelper.SetSpecialStorySession(storyType, chapterStoryType);
			yield return CommonSceneManager.LoadScene(SceneName.StoryScene);
		}
	}

	/// <summary>
	/// The popup is shown when the stored POLICY_VERSION differs from the master value or is
	/// absent. VCVLinkUtility.Start runs only in the absent case, after that popup closes. When
	/// IsFrist is true, StartTask is started again, either after the popup closes or directly when
	/// the versions match.
	/// </summary>
	private IEnumerator ShowPolicyPopup(bool IsFrist = false) {
		if(VCPermanentData.HasKeyAndNullOrEmptyCheck("POLICY_VERSION")) {
			if(MasterDao.MPolicyVersion != VCPermanentData.GetData("POLICY_VERSION")) {
				GameObject clone = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/PolicyAgreePopup"), () => {
					if(IsFrist) {
						StartCoroutine(StartTask());
					}
					isFinishPolicyCheck = true;
				});
			}else {
				if(IsFrist) {
					yield return StartCoroutine(StartTask());
				}
				isFinishPolicyCheck = true;
			}
		}else {
			GameObject clone = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/PolicyAgreePopup"), () => {
				if(IsFrist) {
					StartCoroutine(StartTask());
				}
				VCVLinkUtility.Start();
				isFinishPolicyCheck = true;
			});
		}
	}

	private IEnumerator ShowBirthdayCautionPopup() {
		// 他のポップアップ表示後に実行したいのでボタンが有効になるまで待つ
		yield return StartCoroutine(WaitPopupCheck());

		// ポップアップ表示
		CheckBirthdayCautionPopup();
	}

	//他のポップアップが全部完了するまで待つ
	private IEnumerator WaitPopupCheck() {
		// Checks both flags once per frame at end of frame, with no timeout. It keeps waiting for
		// as long as either flag stays false.
		while(!isFinishTransferPopup || !isFinishPolicyCheck) {
			yield return new WaitForEndOfFrame();
		}
		yield return null;
	}

	//誕生日注意喚起ポップアップが未表示なら出す
	private void CheckBirthdayCautionPopup() {
		// The first pass only stores "0" and shows nothing. The popup first appears on a later
		// call that finds "0", and closing it stores "1", which stops it from being shown again.
		if(!VCPermanentData.HasKeyAndNullOrEmptyCheck("BIRTHDAY_CAUTION_POPUP_FLAG")) {
			VCPermanentData.SetData("BIRTHDAY_CAUTION_POPUP_FLAG","0");
		}
		else if(VCPermanentData.GetData("BIRTHDAY_CAUTION_POPUP_FLAG") == "0") {
			GameObject clone = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), () => {
				VCPermanentData.SetData("BIRTHDAY_CAUTION_POPUP_FLAG","1");
			});
			clone.GetComponent<WebViewPopup>().SetUrl("/webview/birthday_caution.php");
		}
	}

	/// <summary>
	/// 誕生日プッシュ設定
	/// </summary>
	public void SetBirthdayPush() {

		// 誕生日
		string birthday = UserDao.BirthDay.ToString();
		// 通知が一致した時に、同じ通知が増えないため、通知一覧を把握して、通知種別を把握
		int NOTIFICATION_TYPE = 1;
		// The birthday push always uses id 100000001 + NOTIFICATION_TYPE and the week-before push
		// uses 200000001 + NOTIFICATION_TYPE_BEFORE. Every cancel uses the same sums, so
		// cancelling before reserving leaves at most one pending push of each kind.
		int NOTIFICATION_TYPE_BEFORE = 2;

		// 1日の秒数
		const int ONEDAY = 60 * 60 * 24;
		// 1週間の秒数(通知はこのタイミング前にはいかない)
		const int ONEWEEK = 60 * 60 * 24 * 7;

		// 継続課金中の場合
		if (UserDao.SubscriptionContinuedMonths > 0) {
			// 新規ユーザは誕生日が0となっているため、誕生日通知の設定を解除
			if (birthday == "0") {
				// Only subscribers, where SubscriptionContinuedMonths > 0, get birthday pushes. A
				// birthday of "0" cancels the birthday push here but leaves any week-before push
				// untouched.
				LocalPushHelper.CancelLocalPush(100000001 + NOTIFICATION_TYPE);

			} else {
				// 現在日時(時間のみサーバーから取得)
				string nowDate = UserDao.NowDateTime;
				// スペース削除
				string nowDateTimeToCompare = nowDate.Replace(" ", string.Empty);

				// 今年
				string year	 = nowDate.Substring(0,4);
				// 誕生月
				string birthdayMonth = birthday.Substring(4, 2);
				// 誕生日
				string birthdayDay = birthday.Substring(6, 2);
	
				// 現在日時から取り除く時間
				string timeHour = nowDateTimeToCompare.Substring(10, 2);
				// nowDate is read as a "yyyy-MM-dd HH:mm:ss" layout. Once the space is removed,
				// the hour starts at index 10, the minute at 13 and the second at 16.
				string timeMinute = nowDateTimeToCompare.Substring(13, 2);
				string timeSeconds = nowDateTimeToCompare.Substring(16 ,2);

				// 取得
				int timeHours = int.Parse(timeHour);
				int timeMinutes = int.Parse(timeMinute);
				// For a time of 13:45:30 the seconds total is 13*3600 + 45*60 + 30 = 49530.
				int timeSecond = int.Parse(timeSeconds);

				// 取り除く時間(秒)
				int sampleToCanceledTime = (timeHours * 3600) + (timeMinutes * 60) + timeSecond;

				// This string holds the current year with the birth month and day. Comparing it
				// with the stored value detects either a changed birthday or a new year.
				string mixJsonBirthday = year + "-" + birthdayMonth + "-" + birthdayDay;

				int birthYearNum = int.Parse(year);
				int birthMonthNum = int.Parse(birthdayMonth);
				// The day is clamped to the length of the month: day 31 in a 30-day month becomes
				// 30, and day 29 of February becomes 28 in a non-leap year. The birthday string
				// must have at least 8 characters.
				DateTime birthDate = new DateTime(birthYearNum, birthMonthNum, Math.Min(int.Parse(birthdayDay), DateTime.DaysInMonth(birthYearNum, birthMonthNum)));
	
				int lastBirthday = 0;

				// 現在日時を生成
				string currentTime = nowDate.Substring(0, 10);

				// currentDate carries no time of day, so the differences below count whole days.
				DateTime currentDate = DateTime.Parse(currentTime);

				// 初回リンクは、Prefsに保存
				if(!VCPermanentData.HasKeyAndNullOrEmptyCheck("USER_BIRTHDAY_DATE_")) {
					// 次の誕生日を求める
					TimeSpan toBirthday;
					// A birthday that falls today is not later than currentDate, so it is counted
					// as next year's.
					if(birthDate > currentDate) {
						toBirthday = birthDate - currentDate;
					} else {
						toBirthday = birthDate.AddYears(1) - currentDate;
					}
					// Example: a birthday 10 days away gives 864000 seconds, which is more than
					// 604800, so the week-before push is reserved at 259200. The birthday push is
					// reserved at 864000 - 49530 = 814470. The week-before value is computed
					// before the time of day is subtracted.
					lastBirthday = toBirthday.Days * ONEDAY;
					// 通知
					if (lastBirthday > ONEWEEK) {
						int adjustBefore = lastBirthday - ONEWEEK;
						LocalPushHelper.ReserveLocalPush(Message.LocalPushBeforeBirthday, adjustBefore, (200000001 + NOTIFICATION_TYPE_BEFORE));	
					}
					lastBirthday -= sampleToCanceledTime;
					LocalPushHelper.ReserveLocalPush(Message.LocalPushBirthday, lastBirthday, (100000001 + NOTIFICATION_TYPE));

					VCPermanentData.SetData("USER_BIRTHDAY_DATE_",mixJsonBirthday);
				} else {

					// A different stored value triggers a reschedule. The week-before push is
					// cancelled and re-reserved only when more than a week remains, while the
					// birthday push is always replaced.
					if(VCPermanentData.GetData("USER_BIRTHDAY_DATE_") != mixJsonBirthday) {
						// 次の誕生日を求める
						TimeSpan toBirthday;

						if(birthDate > currentDate) {
							toBirthday = birthDate - currentDate;
						} else {
							toBirthday = birthDate.AddYears(1) - currentDate;
						}

						lastBirthday = toBirthday.Days * ONEDAY;
						// 通知
						if (lastBirthday > ONEWEEK) {
							int adjustBefore = lastBirthday - ONEWEEK;
							LocalPushHelper.CancelLocalPush((200000001 + NOTIFICATION_TYPE_BEFORE));							
							LocalPushHelper.ReserveLocalPush(Message.LocalPushBeforeBirthday, adjustBefore, (200000001 + NOTIFICATION_TYPE_BEFORE));	
						}
						lastBirthday -= sampleToCanceledTime;
						LocalPushHelper.CancelLocalPush((100000001 + NOTIFICATION_TYPE));							
						LocalPushHelper.ReserveLocalPush(Message.LocalPushBirthday, lastBirthday, (100000001 + NOTIFICATION_TYPE));
						
						VCPermanentData.Delete("USER_BIRTHDAY_DATE_");
						VCPermanentData.SetData("USER_BIRTHDAY_DATE_",mixJsonBirthday);
					} else {
						// With an unchanged stored value, pushes are rescheduled only once this
						// year's birthday has passed. On the birthday itself, or before it,
						// nothing changes.
						if(currentDate > birthDate) {
							// 次の誕生日を求める
							TimeSpan toBirthday = birthDate.AddYears(1) - currentDate;
							lastBirthday = toBirthday.Days * ONEDAY;
							// 通知
							if (lastBirthday > ONEWEEK) {
								int adjustBefore = lastBirthday - ONEWEEK;
								LocalPushHelper.CancelLocalPush((200000001 + NOTIFICATION_TYPE_BEFORE));							
								LocalPushHelper.ReserveLocalPush(Message.LocalPushBeforeBirthday, adjustBefore, (200000001 + NOTIFICATION_TYPE_BEFORE));	
							}
							lastBirthday -= sampleToCanceledTime;
							LocalPushHelper.CancelLocalPush((100000001 + NOTIFICATION_TYPE));							
							LocalPushHelper.ReserveLocalPush(Message.LocalPushBirthday, lastBirthday, (100000001 + NOTIFICATION_TYPE));
							VCPermanentData.Delete("USER_BIRTHDAY_DATE_");
							VCPermanentData.SetData("USER_BIRTHDAY_DATE_",mixJsonBirthday);
						}
					}
				}
			}
		} else {

			// 条件を満たさなくなった場合、通知を解除して、prefs情報も消す
			if(VCPermanentData.HasKeyAndNullOrEmptyCheck("USER_BIRTHDAY_DATE_")) {
				// Runs only when a date was stored earlier. It clears both pushes and the stored
				// date, so a returning subscriber is treated as a first-time link.
				LocalPushHelper.CancelLocalPush((200000001 + NOTIFICATION_TYPE_BEFORE));
				LocalPushHelper.CancelLocalPush((100000001 + NOTIFICATION_TYPE));
				VCPermanentData.Delete("USER_BIRTHDAY_DATE_");
			}
		}
	}

	/// <summary>
	/// While the keychain mismatch flag is set, every tap shows the attention popup. Before startup
	/// finishes, a tap does nothing.
	/// </summary>
	public void OnTapBackground() {
		if(CheckkeyChain) {
			CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/AttentionPopup"), null);
			return;
		}
		else if (isFinishTask == true) {
			StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
		}
	}

	public void OnTransferButton() {
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/TransferSelectionPopup"), ()=> {
			// When the reminder opened this popup, closing it releases WaitPopupCheck.
			isFinishTransferPopup = true;
		});
	}

	/// <summary>
	/// 容量不足チェック
	/// </summary>
	/// <returns></returns>
	private IEnumerator CheckDeviceShortage() {
		long NeedDiskSpace = 400;
		int MegaByte = 1048576;
		bool tap = false;

		long freeSpace = VCPlugin.GetFreeSpace(VCPlugin.GetPersistentDataPath());

		// The threshold is 400 * 1048576 = 419,430,400 bytes. NeedDiskSpace is a long, so the
		// product is computed as a long.
		if (freeSpace < NeedDiskSpace * MegaByte) {

			CommonPopupManager.ShowSmallPopupMessage(Message.LackSpace, () => {
					tap = true;
			}, 20, null, false, false, "[0e1438]");
		}else {
			tap = true;
		}
		// Waits frame by frame until the popup callback sets tap, then pauses for 0.5 s whether or
		// not the popup was shown.
		while (tap == false) {
			yield return null;
		}

		yield return new WaitForSeconds(0.5f);
	}

	private IEnumerator PlsitFraudcheck() {
		string keychianUid = null;

		// デバイスチェックがNG、鍵サーバのuidとprefsのuidが違ったら
		if(UserDao.IdfvDifferenceFlag == 1) {
			keychianUid = KeyChainHelper.GetKeyChainUid();
			// 鍵サーバのuidとprefsが同じなら、Idfvだけを更新する
			if(keychianUid == VCPermanentData.GetData(VCPermanentData.KEY.UID)) {
				Dictionary<string,object> sendDic = new Dictionary<string, object>();
				sendDic.Add("device_uid",DeviceInfo.Idfv);
				yield return StartCoroutine(Using("/api/idfv_update_api.php",sendDic));

			// 鍵サーバのuidとprefsのuidが違ったら、pref削除フラグを立てる→サインアウト
			}else if(!CheckkeyChain){
				// The flag is set before the report request, so a second pass skips the report and
				// only shows the popup.
				CheckkeyChain = true;
				Dictionary<string,object> sendDic = new Dictionary<string, object>();
				sendDic.Add("keychain_uid",keychianUid);
				yield return StartCoroutine(Using("/api/illegal_update_api.php",sendDic));
				CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/AttentionPopup"), null);
			} else{
				CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/AttentionPopup"), null);
				yield break;
			}
		} else {
			yield break;
		}
	}

	/// <summary>
	/// Steps the request enumerator by hand and yields null after each step, so Unity waits one
	/// frame per step. Any wait objects the request yields are dropped rather than honoured.
	/// </summary>
	public IEnumerator Using(string url, Dictionary<string, object> sendDic) {
		string responseData = string.Empty;
		IEnumerator process = CommonWebRequest.Api(url, sendDic, (string response) => {
			responseData = response;
		}, true);

		while (process.MoveNext()) {
			yield return null;
		}
		if (string.IsNullOrEmpty(responseData)) {
			yield break;
		}
	}

	/// <summary>
	/// タイトル画像文言切り替え
	/// </summary>
	public void SetTopImage() {
		// タイトル画像文言処理
		if (UserDao.UserInstallType == 0) {
			// Install type 0 means undecided. The controller's callback settles it and then
			// continues to ImageCheck. Without that callback, the image is never shown on this
			// path.
			InstallCheckController titleSchemeController = gameObject.AddComponent<InstallCheckController>();
			titleSchemeController.SendTitleList = MasterDao.TitleSchemeList;
			titleSchemeController.Callback += (Dictionary<string, object> result) => {
				UserDao.userInstallType = 1;
				if (result != null) {
					// titleSchemeの数と端末にインストールされているtitleSchemeの数が違ったら
					// ポケイン決定
					int TitleSchemeCount = MasterDao.TitleSchemeList.Count;
					int InstallTitleSchemeCount = result.Count;

					// Example: 5 configured schemes with 3 found installed gives counts that
					// differ, so the install type becomes 2 and the player type becomes 2, which
					// selects the VOLUSER image. A null result leaves the install type at 1.
					if (TitleSchemeCount != InstallTitleSchemeCount) {
						UserDao.userInstallType = 2;
						UserDao.playerType = 2;
					}
				}

				// 画像の種類のチェック
				ImageCheck();
			};
		} else {
			// 画像の種類のチェック
			ImageCheck();
		}
	}

	/// <summary>
	/// タイトル画像の取得
	/// </summary>
	public void ImageCheck() {
		// userタイプが決定している場合、ポケインのときは２
		if (UserDao.PlayerType == 2) {
			imageType = (int)ImageType.VOLUSER;
		}
		// 画像の取得
		ImageGet();
	}

	/// <summary>
	/// 画像の取得
	/// </summary>
	public void ImageGet() {
		// タイトル画像をマスターから取得して表示する
		if (MasterDao.MTopImageDao != null && MasterDao.MTopImageDao.GetDto(imageType) != null && MasterDao.MTopImageDao.GetDtoList().Count > 0) {
			// The texture is downloaded only when the master has a non-empty list and an entry for
			// imageType. Otherwise the screen is shown without a new texture.
			StartCoroutine(CommonWebRequest.Texture(MasterDao.MTopImageDao.GetDto(imageType).Img, (Texture2D texture) => {
				BackgroundPanel.Find("Texture").GetComponent<UITexture>().mainTexture = texture;

				// 画像の表示
				ImageDisp();
			}));
		} else {
			// 画像の表示
			ImageDisp();
		}
	}

	/// <summary>
	/// 画像の表示
	/// </summary>
	public void ImageDisp() {
		// 背景、ビルド番号とボタンを表示
		BackgroundPanel.Find("Texture").gameObject.SetActive(true);
		BackgroundPanel.Find("UinfoLabel").gameObject.SetActive(true);
		ControlPanel.gameObject.SetActive(true);

		// 0.5秒でフェードイン
		mTweenAlpha.from = 0.0f;
		mTweenAlpha.to = 1.0f;
		mTweenAlpha.delay = 0.0f;
		mTweenAlpha.duration = 0.5f;
		// ResetToBeginning restarts the fade from alpha 0 even if the tween has already played.
		mTweenAlpha.ResetToBeginning();
		mTweenAlpha.PlayForward();
	}

	public void OnCalbezoTransferButton(){
		GameObject clone = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
		clone.GetComponent<WebViewPopup>().SetUrl("/webview/calbezo_transfer/input.php");
	}

	/// <summary>
	/// 引き継ぎパスワードリマインド
	/// </summary>
	private void TransferPopupRemind() {
		//引き継ぎ設定を済ませていたらお知らせしない
		if(UserDao.PasswordRegistFlag) {
			// Users who have registered a transfer password are never reminded.
			isFinishTransferPopup = true;
			return;
		}

		nowDateTime = DateTime.Now;

		if(!VCPermanentData.HasKeyAndNullOrEmptyCheck("TRANSFER_REMIND_REFERENCE_DATE")) {
			// The first call only records the reference time, so the earliest reminder comes 14
			// days later.
			VCPermanentData.SetData("TRANSFER_REMIND_REFERENCE_DATE",nowDateTime.ToString());
			isFinishTransferPopup = true;
			return;
		}
		DateTime orgDate = DateTime.Parse(VCPermanentData.GetData("TRANSFER_REMIND_REFERENCE_DATE"));
		bool userType = UserDao.isPurchase();
		if(userType == true) {
			if(!VCPermanentData.HasKeyAndNullOrEmptyCheck("TRANSFER_REMIND_GSTORY_FLAG")) {
				TimeSpan rimindInterval = new TimeSpan(14, 0, 0, 0);
				// For purchasers the reference is moved back 14 days once, guarded by the stored
				// flag, so the next check shows the reminder immediately. For example, a reference
				// 3 days old counts as 17 days.
				orgDate = orgDate - rimindInterval;
				VCPermanentData.SetData("TRANSFER_REMIND_GSTORY_FLAG","isRemind");
			}
		}
		// Whole days are compared. When a reminder is shown, the reference resets to now and
		// isFinishTransferPopup waits for the popup to close.
		if((nowDateTime - orgDate).Days >= REMIND_INTERVAL) {
			OnTransferButton();
			VCPermanentData.SetData("TRANSFER_REMIND_REFERENCE_DATE",nowDateTime.ToString());
		}else {
			isFinishTransferPopup = true;
		}
	}

	/// <summary>
	/// 画面遷移をするとロードされてまうので注意
	/// </summary>
	public void CreateLoadStoryObject() {
		// Looking the object up by name prevents duplicates when the top scene loads again.
		// DontDestroyOnLoad keeps the object alive across later scene loads.
		if(GameObject.Find("LoadStory") == null) {
			GameObject obj = new GameObject("LoadStory");
			DontDestroyOnLoad(obj);
			obj.AddComponent<LoadStory>();
		}
	}

	/// <summary>
	/// DeepLink設定
	/// </summary>
	public void CreateDeepLinkObject() {
		// DeepLink refers to the existing object, or to the one this instance creates.
		DeepLink = GameObject.Find("DeepLink");
		if(DeepLink == null) {
			DeepLink =new GameObject("DeepLink");
			DontDestroyOnLoad(DeepLink);
			DeepLink.AddComponent<DeepLinkController>();
		}
	}

	/// <summary>
	/// プッシュ通知Achievement設定
	/// </summary>
	public void CreatePushNotificationAchievementObject() {
		if(GameObject.Find("PushNotificationAchievement") == null) {
			GameObject obj = new GameObject("PushNotificationAchievement");
			DontDestroyOnLoad(obj);
			obj.AddComponent<PushNotificationAchievementController>();
		}
	}

	/// <summary>
	/// アジャスト設定
	/// </summary>
	public void CreateAdjustObject(){
		if(GameObject.Find("Adjust") == null) {
			GameObject obj =new GameObject("Adjust");
			DontDestroyOnLoad(obj);
			obj.AddComponent<Adjust>();
		}
	}

	/// <summary>
	/// Fabric設定
	/// </summary>
	public void CreateFabricObject() {
		if(GameObject.Find("FabricInit") == null) {
			GameObject objFabricInit =new GameObject("FabricInit");
			DontDestroyOnLoad(objFabricInit);
			objFabricInit.AddComponent<Fabric.Internal.FabricInit>();
		}
		if(GameObject.Find("CrashlyticsInit") == null) {
			GameObject objCrashlyticsInit =new GameObject("CrashlyticsInit");
			DontDestroyOnLoad(objCrashlyticsInit);
			objCrashlyticsInit.AddComponent<Fabric.Internal.Crashlytics.CrashlyticsInit>();
		}
	}

	/// <summary>
	/// IronSource設定
	/// </summary>
	public void CreateIronSourceObject() {
		if(GameObject.Find("IronSourceEvents") == null) {
			GameObject objIronSourceEvents =new GameObject("IronSourceEvents");
			objIronSourceEvents.AddComponent<IronSourceEvents>();
		}
		if(GameObject.Find("IronSourceManager") == null) {
			GameObject objIronSourceManager =new GameObject("IronSourceManager");
			DontDestroyOnLoad(objIronSourceManager);
			objIronSourceManager.AddComponent<IronSourceManager>();
		}
	}

	/// <summary>
	/// デバッグ用設定
	/// </summary>
	public void CreateDebugObject() {
		if(GameObject.Find("DebugPanel") == null) {
			GameObject obj = Instantiate(Resources.Load<GameObject>("Prefabs/Debug/DebugPanel"));
			// Instantiate appends "(Clone)" to the name, so renaming keeps the Find check above
			// working on later loads.
			obj.name = "DebugPanel";
		}
	}

	private IEnumerator LoginTask() {
		Dictionary<string, object> sendDic = new Dictionary<string, object>();
		sendDic = FacebookTransferHelper.AddFacebookInfo(sendDic);

		yield return StartCoroutine(FacebookInfoDao.Using(sendDic));
		// Only status 2 has an effect: it shows the confirmation popup with the new first and last
		// names.
		switch (FacebookInfoDao.FbRegistStatus) {
			case 0:
				// none.
				break;
			case 1:
				// none.
				break;
			case 2:
				//新しいsintakuを登録。
				GameObject clone = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/TransferFbConfirmPopup"), null);
				clone.GetComponent<TransferFbConfirmPopup>().SetFbProfile(FacebookInfoDao.NewFirstName, FacebookInfoDao.NewLastName);
				break;
			case 3:
				// none.
				break;
		}
	}

	/// <summary>
	/// ムービー再生
	/// </summary>
	private void playStartupMovie() {
		// With CancelOnInput, a tap ends the movie early.
		Handheld.PlayFullScreenMovie("op_movie.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
	}
}
