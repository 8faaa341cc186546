/*
 * Keeps home-screen data from the server in static fields and exposes it through mostly read-only
 * static properties. homeDataDao parses the main home response and overwrites each field only when
 * its key is present and non-null. UsingBackUser is a coroutine that calls a background check API
 * and refreshes a smaller set: the timestamp, challenge progress, forced-message data, trial data
 * and profile flags. Notifications live in one list with a derived index of action types;
 * OpenNotification reports the shown popups to the server and then drops that type from the list.
 * The Set... methods create each master DAO once and afterwards refresh the same instance in
 * place.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ホーム画面Dao.
/// </summary>
public class HomeDao
{
	/// <summary>
	/// 公開フラグ
	/// </summary>
	private static bool isDone = false; 

	/// <summary>
	/// POST通知用のキー値
	/// </summary>
	private const string POST_NOTIFICATION_PARAM_KEY = "m_notification_popup_id";

	/// <summary>
	/// お知らせの種類：ニュース
	/// </summary>
	public const int ATION_TYPE_NEWS = 1;

	/// <summary>
	/// バースディクーポン
	/// </summary>
	private static IList<BirthdayCouponListDto> mBirthdayCouponList = new List<BirthdayCouponListDto>();

	/// <summary>
	/// お知らせ一覧のリストのインスタンス
	/// </summary>
	private static IList<NotificationDto> mNotificationList = new List<NotificationDto>();

	/// <summary>
	/// ログインボーナス一覧
	/// </summary>
	private static IList<LoginBonusDto> mLoginBonusList = new List<LoginBonusDto>();

	/// <summary>
	/// ログインボーナスセール一覧
	/// </summary>
	private static IList<LoginBonusSalesDto> mLoginBonusSalesList = new List<LoginBonusSalesDto>();

	/// <summary>
	/// カムバックボーナス一覧
	/// </summary>
	private static IList<ComeBackBonusDto> mComeBackBonusList = new List<ComeBackBonusDto>();

	/// <summary>
	/// ストーリーキャプションリスト.
	/// </summary>
	private static IList<GstoryCaptionListDto> mGstoryCaptionList = new List<GstoryCaptionListDto>();

	/// <summary>
	/// ストーリーキャプション辞書.
	/// </summary>
	private static IDictionary<int, string> mGstoryCaptionDic = new Dictionary<int, string>();

	/// <summary>
	/// ホーム画面レイアウト用マスターDaoのインスタンス
	/// </summary>
	private static MHomeLayoutDao mHomeLayoutDao;

	/// <summary>
	/// ホーム画面バナーレイアウト用マスターDaoのインスタンス
	/// </summary>
	private static MHomeLayoutBannerDao mHomeLayoutBannerDao;

	/// <summary>
	/// お知らせバナーマスタのDaoインスタンス
	/// </summary>
	private static MAnnounceBannerDao mAnnounceBannerDao;

	/// <summary>
	/// その他ポップアップヘッダーマスタのDaoインスタンス
	/// </summary>
	private static MMorePopupHeaderDao mMorePopupHeaderDao;

	/// <summary>
	/// name対応機能グループリストのDaoインスタンス
	/// </summary>
	private static MFeatureGroupDao mFeatureGroupDao;

	/// <summary>
	/// name対応機能リストのDaoインスタンス
	/// </summary>
	private static MFeatureListDao mFeatureListDao;

	/// <summary>
	/// 起動時表示ポップアップマスタのDaoインスタンス
	/// </summary>
	private static MStartupPopupDao mStartupPopupDao;

	/// <summary>
	/// 現在タイムスタンプ
	/// </summary>
	private static int nowTimeStamp;

	/// <summary>
	/// 無料バナー購入WEBVIEW
	/// </summary>
	private static string freeBannerWebview;

	/// <summary>
	/// お気に入りタイトルポップアップ
	/// </summary>
	private static bool isFavoriteTitlePopUpFlag;

	/// <summary>
	/// 8_ダッシュボード画面.docの「dailyfree_button_image」がこの変数に入る
	/// </summary>
	private static string dailyfreeButtonImage;
	
	/// <summary>
	/// 8_ダッシュボード画面.docの「notification_button_image」がこの変数に入る
	/// </summary>
	private static string notificationButtonImage;
	
	/// <summary>
	/// 8_ダッシュボード画面.docの「challenge_button_image」がこの変数に入る
	/// </summary>
	private static string challengeButtonImage;
	
	/// <summary>
	/// 8_ダッシュボード画面.docの「time_sale_button_image」がこの変数に入る
	/// </summary>
	private static string timeSaleButtonImage;

	/// <summary>
	/// 8_ダッシュボード画面.docの「お知らせポップアップ一覧情報」の各お知らせポップアップ名が入る
	/// </summary>
	public static IList<NotificationDto> NotificationList { get { init(); return mNotificationList; } }

	/// <summary>
	/// 8_ダッシュボード画面.docの「challenge_clear_count」がこの変数に入る
	/// </summary>
	private static int challengeClearCount;

	/// <summary>
	/// 8_ダッシュボード画面.docの「challenge_start_date」がこの変数に入る
	/// </summary>
	private static string challengeStartDate;

	/// <summary>
	/// 8_ダッシュボード画面.docの「latest_continue_gstory_id」がこの変数に入る
	/// </summary>
	private static int latestContinueGstoryId;

	/// <summary>
	/// 8_ダッシュボード画面.docの「latest_continue_title_id」がこの変数に入る
	/// </summary>
	private static int latestContinueTitleId;

	/// <summary>
	/// 8_ダッシュボード画面.docの「campaign_latest_date」がこの変数に入る
	/// </summary>
	private static string campaignLatestDate;

	/// <summary>
	/// お知らせを最後に取得した日時
	/// </summary>
	private static string notificationGetTime;

	/// <summary>
	/// 8_ダッシュボード画面.docの「sale_time_limit」がこの変数に入る
	/// </summary>
	private static string timeSaleLimit;
	
	/// <summary>
	/// 8_ダッシュボード画面.docの「sale_time_limit_now」がこの変数に入る
	/// </summary>
	private static string timeSaleLimitNow;
	
	/// <summary>
	/// 8_ダッシュボード画面.docの「古代の卵」の状況によって決まる
	/// </summary>
	private static bool freeGachaFlag;
	
	/// <summary>
	/// 8_ダッシュボード画面.docの「free_gacha_start_date」がこの変数に入る
	/// </summary>
	private static string freeGachaStartDate;
	
	/// <summary>
	/// 強制メッセージ表示.前回お祝いした日付
	/// </summary>
	private static int hisBdMessageFlag;
	
	/// <summary>
	/// 強制メッセージ表示.前回お祝いしたユーザーID
	/// </summary>
	private static int hisBirthdayId;

	/// <summary>
	/// 強制メッセージ表示.お祝い日かどうか
	/// </summary>
	private static int yourBdMessageFlag;
	
	/// <summary>
	/// 強制メッセージ表示.ユーザーID
	/// </summary>
	private static int yourBirthdayId;

	/// <summary>
	/// 強制メッセージ表示.通常表示
	/// </summary>
	private static int normalMessageFlag;

	/// <summary>
	/// 強制メッセージ表示.通常表示
	/// </summary>
	private static int normalMessageId;
	
	/// <summary>
	/// マイルーム体験版.体験版に入ってるかどうか
	/// </summary>
	private static int trialId;

	/// <summary>
	/// マイルーム体験版.体験日付
	/// </summary>
	private static string trialEndDate;

	/// <summary>
	/// マイルーム体験版.CP名
	/// </summary>
	private static string trialName;

	/// <summary>
	/// マイルーム体験版.体験終了ホームポップアップを表示するか
	/// </summary>
	private static bool trialEndHomePopupFlag;

    /// <summary>
    /// ガチャで得たポイントでオープンされる予定の宝箱のID
    /// </summary>
    private static int bonusPopupDisplayGachaId;

	/// <summary>
	/// ガチャ演出フラグ（プロフィールアイコンのバッジ表示）
	/// </summary>
	private static int profileImageBadgeFlag;

	/// <summary>
	/// ガチャ演出フラグ（プロフィールアイコンの時計さん表示）
	/// </summary>
	private static int profileImageBallonFlag;

	/// <summary>
	/// 8_ダッシュボード画面.docの「action_type」がこのキーに入る
	/// </summary>
	private static IDictionary<int, bool> mActionTypeList;

	/// <summary>
	/// 8_ダッシュボード画面.docの「before_status」のDtoインスタンス
	/// </summary>
	private static BeforeStatusDto mBeforeStatus;

	/// <summary>
	/// 8_ダッシュボード画面.docの「daily_free」のDtoインスタンス
	/// </summary>
	private static DailyFreeDto mDailyFree;

	/// <summary>
	/// 8_ダッシュボード画面.docの「daily_free_id」が最初に進んだかどうかのフラグがこの変数に入る
	/// </summary>
	private static IDictionary<int, bool> isFirstFrag;

	/// <summary>
	/// 8_ダッシュボード画面.docの「vote_event」のDtoインスタンス
	/// </summary>
	private static MVoteEventDto mVoteEventDto;

	/// <summary>
	/// 8_ダッシュボード画面.docの「home_caption_list」のDtoインスタンス
	/// </summary>
	private static GstoryCaptionListDto mGstoryCaption;

	/// <summary>
	/// 8_ダッシュボード画面.docの「notice_data」のDtoインスタンス
	/// </summary>
	private static ScoreNoticeListDto scoreNoticeListDto;

	/// <summary>
	/// ホーム画面レイアウト用マスターDaoのプロパティ
	/// </summary>
	public static MHomeLayoutDao MHomeLayoutDao { get { return mHomeLayoutDao; } }

	/// <summary>
	/// ホーム画面バナーレイアウト用マスターDaoのプロパティ
	/// </summary>
	public static MHomeLayoutBannerDao MHomeLayoutBannerDao { get { return mHomeLayoutBannerDao; } }

	/// <summary>
	/// お知らせバナーマスタのDaoデータ
	/// </summary>
	public static MAnnounceBannerDao MAnnounceBannerDao { get { return mAnnounceBannerDao; } }

	/// <summary>
	/// その他ポップアップヘッダーマスタのDaoデータ
	/// </summary>
	public static MMorePopupHeaderDao MMorePopupHeaderDao { get { return mMorePopupHeaderDao; } }

	/// <summary>
	/// name対応機能グループリストのDaoデータ
	/// </summary>
	public static MFeatureGroupDao MFeatureGroupDao { get { return mFeatureGroupDao; } }

	/// <summary>
	/// name対応機能リストのDaoデータ
	/// </summary>
	public static MFeatureListDao MFeatureListDao { get { return mFeatureListDao; } }

	/// <summary>
	/// 起動時表示ポップアップマスタのDaoデータ
	/// </summary>
	public static MStartupPopupDao MStartupPopupDao { get { return mStartupPopupDao; } }

	/// <summary>
	/// 現在タイムスタンプのプロパティ
	/// </summary>
	public static int NowTimeStamp { get { return nowTimeStamp; } }

	/// <summary>
	/// 無料バナー購入WEBVIEWプロパティ
	/// </summary>
	public static string FreeBannerWebview { get { return freeBannerWebview; } }

	/// <summary>
	/// お気に入りタイトルポップアップのプロパティ
	/// </summary>
	public static bool IsFavoriteTitlePopUpFlag { get { return isFavoriteTitlePopUpFlag; } }

	/// <summary>
	/// 8_ダッシュボード画面.docの「dailyfree_button_image」変数のプロパティ
	/// </summary>
	public static string DailyfreeButtonImage { get { return MasterDao.SetPathUrl (dailyfreeButtonImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none); } }
	
	/// <summary>
	/// 8_ダッシュボード画面.docの「notification_button_image」変数のプロパティ
	/// </summary>
	public static string NotificationButtonImage { get { return MasterDao.SetPathUrl (notificationButtonImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none); } }
	
	/// <summary>
	/// 8_ダッシュボード画面.docの「challenge_button_image」変数のプロパティ
	/// </summary>
	public static string ChallengeButtonImage { get { return MasterDao.SetPathUrl (challengeButtonImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none); } }
	
	/// <summary>
	/// 8_ダッシュボード画面.docの「time_sale_button_image」変数のプロパティ
	/// </summary>
	public static string TimeSaleButtonImage { get { return MasterDao.SetPathUrl (timeSaleButtonImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none); } }
	
	/// <summary>
	/// 8_ダッシュボード画面.docの「challenge_clear_count」変数のプロパティ
	/// </summary>
	public static int ChallengeClearCount { get { return challengeClearCount; } }
	
	/// <summary>
	/// 8_ダッシュボード画面.docの「challenge_start_date」変数のプロパティ
	/// </summary>
	public static string ChallengeStartDate { get { return challengeStartDate; } }

	/// <summary>
	/// 8_ダッシュボード画面.docの「latest_continue_gstory_id」変数のプロパティ
	/// </summary>
	public static int LatestContinueGstoryId { get { return latestContinueGstoryId; } }

	/// <summary>
	/// 8_ダッシュボード画面.docの「latest_continue_title_id」変数のプロパティ
	/// </summary>
	public static int LatestContinueTitleId { get { return latestContinueTitleId; } }

	/// <summary>
	/// 8_ダッシュボード画面.docの「campaign_latest_date」変数のプロパティ
	/// </summary>
	public static string CampaignLatestDate { get { return campaignLatestDate; } }
	
	/// <summary>
	/// お知らせを最後に取得した日時のプロパティ.
	/// </summary>
	public static string NotificationGetTime { get { return notificationGetTime; } }

	/// <summary>
	/// 8_ダッシュボード画面.docの「sale_time_limit」変数のプロパティ
	/// </summary>
	public static string TimeSaleLimit { get { return timeSaleLimit; } }
	
	/// <summary>
	/// 8_ダッシュボード画面.docの「sale_time_limit_now」変数のプロパティ
	/// </summary>
	public static string TimeSaleLimitNow { get { return timeSaleLimitNow; } }
	
	/// <summary>
	/// 8_ダッシュボード画面.docの「free_gacha_flag」変数のプロパティ
	/// </summary>
	public static bool FreeGachaFlag { get { return freeGachaFlag; } }
	
	/// <summary>
	/// 8_ダッシュボード画面.docの「free_gacha_start_date」変数のプロパティ
	/// </summary>
	public static string FreeGachaStartDate { get { return freeGachaStartDate; } }
	
	/// <summary>
	/// 強制メッセージ表示.前回お祝いした日付のプロパティ
	/// </summary>
	public static int HisBdMessageFlag { get { return hisBdMessageFlag; } }
	
	/// <summary>
	/// 強制メッセージ表示.前回お祝いしたユーザーIDのプロパティ
	/// </summary>
	public static int HisBirthdayId { get { return hisBirthdayId; } }
	
	/// <summary>
	/// 強制メッセージ表示.お祝い日かどうかのプロパティ
	/// </summary>
	public static int YourBdMessageFlag { get { return yourBdMessageFlag; } }
	
	/// <summary>
	/// 強制メッセージ表示.ユーザーIDのプロパティ
	/// </summary>
	public static int YourBirthdayId { get { return yourBirthdayId; } }

	/// <summary>
	/// 設定されたメッセージ
	/// </summary>
	public static int NormalMessageFlag { get { return normalMessageFlag; } }
	
	/// <summary>
	/// 設定されたメッセージ
	/// </summary>
	public static int NormalMessageId { get { return normalMessageId; } }

	/// <summary>
	/// マイルーム体験版.体験版に入ってるかどうかのプロパティ
	/// </summary>
	public static int TrialId { get { return trialId; } }
	
	/// <summary>
	/// マイルーム体験版.体験日付のプロパティ
	/// </summary>
	public static string TrialEndDate { get { return trialEndDate; } }
	
	/// <summary>
	/// マイルーム体験版.CP名のプロパティ
	/// </summary>
	public static string TrialName { get { return trialName; } }
	
	/// <summary>
	/// マイルーム体験版.体験終了ホームポップアップを表示するかのプロパティ
	/// </summary>
	public static bool TrialEndHomePopupFlag { get { return trialEndHomePopupFlag; } }

    /// <summary>
    /// ガチャで得たポイントでオープンされる予定の宝箱のIDのプロパティ
    /// </summary>
    public static int BonusPopupDisplayGachaId { 
        // Returns the chest ID last stored by homeDataDao or by the setter below. It keeps that
        // value when a later response omits bonus_popup_display_gacha_id.
        get { return bonusPopupDisplayGachaId; }
        // This is the only writable property here, so other code can overwrite the ID directly.
        // The next home response that carries the key replaces whatever was set.
        set { bonusPopupDisplayGachaId = value; } }

	/// <summary>
	/// ガチャ演出フラグ（プロフィールアイコンのバッジ表示）のプロパティ
	/// </summary>
	public static int ProfileImageBadgeFlag { get { return profileImageBadgeFlag; } }
	
	/// <summary>
	/// ガチャ演出フラグ（プロフィールアイコンの時計さん表示）のプロパティ
	/// </summary>
	public static int ProfileImageBallonFlag { get { return profileImageBallonFlag; } }

	/// <summary>
	/// 8_ダッシュボード画面.docの「action_type」のプロパティ
	/// </summary>
	public static IDictionary<int, bool> ActionTypeList { get { return mActionTypeList; } }

	/// <summary>
	/// daily_free_idのプロパティ
	/// </summary>
	public static IDictionary<int, bool> IsFirstFrag { get { return isFirstFrag; } }

	/// <summary>
	/// ログインボーナス一覧のプロパティ
	/// </summary>
	public static IList<LoginBonusDto> LoginBonusList { get { return mLoginBonusList; } }

	/// <summary>
	/// 8_ダッシュボード画面.docの「before_status」のプロパティ
	/// </summary>
	public static BeforeStatusDto BeforeStatusDto { get { return mBeforeStatus; } }

	/// <summary>
	/// 8_ダッシュボード画面.docの「daily_free」のプロパティ
	/// </summary>
	public static DailyFreeDto DailyFree { get { return mDailyFree; } }
	
	/// <summary>
	/// 8_ダッシュボード画面.docの「vote_event」のプロパティ
	/// </summary>
	public static MVoteEventDto MVoteEventDto { get { return mVoteEventDto; } }

	/// <summary>
	/// 8_ダッシュボード画面.docの「notice_data」のプロパティ
	/// </summary>
	public static ScoreNoticeListDto ScoreNoticeListDto { get { return scoreNoticeListDto; } }

	/// <summary>
	/// ログインボーナスセール一覧のプロパティ
	/// </summary>
	public static IList<LoginBonusSalesDto> LoginBonusSalesList { get { return mLoginBonusSalesList; } }

	/// <summary>
	/// カムバックボーナス一覧のプロパティ
	/// </summary>
	public static IList<ComeBackBonusDto> ComeBackBonusList { get { return mComeBackBonusList; } }

	/// <summary>
	/// バースデークーポンのプロパティ
	/// </summary>
	public static IList<BirthdayCouponListDto> BirthdayCouponList { get { return mBirthdayCouponList; } }

	/// <summary>
	/// バースデークーポンのリセット.
	/// </summary>
	public static void ResetBirthdayCouponList () {
		// Assigns a new empty list instead of clearing the old one, so a caller still holding the
		// previous list from BirthdayCouponList keeps its contents.
		mBirthdayCouponList = new List<BirthdayCouponListDto> ();
	}

	/// <summary>
	/// お知らせを種類別に取得する.
	/// </summary>
	/// <param name="actionType">Action type.</param>
	public static IList<NotificationDto> NotificationListActionType(int actionType) {
		// Makes sure the stored list is non-null before it is iterated.
		init ();
		// A fresh list is built on each call, so callers can modify the result without touching
		// the stored notifications.
		IList<NotificationDto> notificationList = new List<NotificationDto> ();

		foreach (NotificationDto dto in mNotificationList) {
			// Example: stored action types [1, 2, 1] with actionType 1 return the first and third
			// entries, in their original order.
			if (dto.ActionType == actionType) {
				notificationList.Add (dto);
				// Overwritten on each match, so after the loop it holds the GetTime of the last
				// matching notification. With no match it keeps its previous value.
				notificationGetTime = dto.GetTime;
			}
		}
		return notificationList;
	}
	
	/// <summary>
	/// お知らせの種類を除外させて再取得する.
	/// </summary>
	/// <param name="actionType">Action type.</param>
	private static void RemoveActionType(int actionType) {
		// Keeps every notification whose ActionType differs, in order, and then replaces the
		// stored list. For example, [1, 2, 1] with actionType 1 leaves [2].
		init ();
		int i = 0;
		IList<NotificationDto> notificationList = new List<NotificationDto> ();
		
		foreach (NotificationDto dto in mNotificationList) {
			if (dto.ActionType != actionType) {
				notificationList.Add (dto);
			}
			i ++;
		}
		
		// Reassigns the field rather than editing the list in place, so lists returned earlier by
		// NotificationList still hold the removed entries.
		mNotificationList = notificationList;
		// Rebuilds the type index so that ActionTypeList no longer reports the removed type.
		CreateActionTypeList ();
	}

	/// <summary>
	/// お知らせの種類をリストにする.
	/// </summary>
	private static void CreateActionTypeList() {
		init ();
		// The dictionary is recreated from scratch, so types that are no longer present disappear
		// from it.
		mActionTypeList = new Dictionary<int, bool>();
		foreach (NotificationDto dto in mNotificationList) {
			// Works as a set of the distinct action types present, and every value is true.
			// Example: [1, 2, 1] gives {1: true, 2: true}.
			if (!mActionTypeList.ContainsKey(dto.ActionType)) {
				mActionTypeList.Add(dto.ActionType, true );
			}
		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	private static void init() {
		// Only replaces a null list with an empty one; an existing list is never reset here.
		if (mNotificationList == null) {
			mNotificationList = new List<NotificationDto> ();
		}
	}

	/// <summary>
	/// 無料版.daily_free_idのリストを取得する.
	/// </summary>
	private static void DailyFreeFirstFlagList() {
		// Requires DailyFree and its dailyFreeList to be set already, because the map is built
		// from them. The map is recreated on each call, so IDs from an earlier response do not
		// remain.
		isFirstFrag = new Dictionary<int, bool> ();
		foreach (DailyFreeListDto dailyFreeListDto in DailyFree.dailyFreeList) {
			// Dictionary.Add throws ArgumentException when two entries share a DailyFreeId, and
			// the catch in homeDataDao handles only KeyNotFoundException.
			isFirstFrag.Add(dailyFreeListDto.DailyFreeId, dailyFreeListDto.IsFirstFlag);
		}
	}
	
	/// <summary>
	/// Merges story captions keyed by story ID into the shared dictionary. Keys arrive as strings
	/// and are converted to int, so "12" becomes 12. A null argument does nothing.
	/// </summary>
	public static void SetGstoryCaptionList (IDictionary<string, object> dataList)
	{
		if (dataList != null) {
			foreach (KeyValuePair<string, object> obj in dataList) {
				// Convert.ToInt32 throws FormatException on a non-numeric key. The string cast
				// throws InvalidCastException when a value is not a string; a null value passes
				// through as null.
				GstoryCaptionListDto dto = new GstoryCaptionListDto(Convert.ToInt32(obj.Key), (string) obj.Value);
				// The first caption for an ID wins. Later calls never replace an existing caption,
				// and this class never clears the dictionary.
				if (!mGstoryCaptionDic.ContainsKey(dto.GstoryId)) {
					mGstoryCaptionDic.Add(dto.GstoryId, dto.Caption);
				}
			}
		}
	}

	/// <summary>
	/// Looks up a caption stored by SetGstoryCaptionList. An unknown ID returns null rather than
	/// throwing.
	/// </summary>
	public static string GetStoryCaption (int storyId)
	{
		if (mGstoryCaptionDic.ContainsKey (storyId))
		{
			return mGstoryCaptionDic[storyId];
		}
		return null;
	}

	/// <summary>
	/// ホーム画面データを取得する.
	/// </summary>
	public static void homeDataDao (IDictionary<string, object> responseDataDic)
	{
		// Each key is applied only when it is present and non-null, so omitted keys keep the
		// values from the previous call. The bonus lists and notice_data follow different rules,
		// described where they are read.
		try {
			// A null response changes nothing.
			if (responseDataDic != null) {
				// Master DAOs are rebuilt as new instances here, unlike the Set... methods below,
				// which update the existing instance.
				if (responseDataDic.ContainsKey("m_home_layout_list") && responseDataDic["m_home_layout_list"] != null) {
					mHomeLayoutDao = new MHomeLayoutDao(responseDataDic["m_home_layout_list"] as IList);
				}
				if (responseDataDic.ContainsKey("m_home_layout_banner") && responseDataDic["m_home_layout_banner"] != null) {
					mHomeLayoutBannerDao = new MHomeLayoutBannerDao(responseDataDic["m_home_layout_banner"] as IList);
				}
				if (responseDataDic.ContainsKey("m_announce_banner_list") && responseDataDic["m_announce_banner_list"] != null) {
					mAnnounceBannerDao = new MAnnounceBannerDao(responseDataDic["m_announce_banner_list"] as IList);
				}
				if (responseDataDic.ContainsKey("m_more_popup_header_list") && responseDataDic["m_more_popup_header_list"] != null) {
					mMorePopupHeaderDao = new MMorePopupHeaderDao(responseDataDic["m_more_popup_header_list"] as IList);
				}
				if (responseDataDic.ContainsKey("m_feature_group") && responseDataDic["m_feature_group"] != null) {
					// The as-cast yields null when the value is not a Dictionary<string, object>,
					// and that null is what the constructor receives.
					mFeatureGroupDao = new MFeatureGroupDao(responseDataDic["m_feature_group"] as Dictionary<string, object>);
				}
				if (responseDataDic.ContainsKey("m_feature_list") && responseDataDic["m_feature_list"] != null) {
					mFeatureListDao = new MFeatureListDao(responseDataDic["m_feature_list"] as Dictionary<string, object>);
				}
				if (responseDataDic.ContainsKey("startup_popup_list") && responseDataDic["startup_popup_list"] != null) {
					mStartupPopupDao = new MStartupPopupDao(responseDataDic["startup_popup_list"] as IList);
				}
				if (responseDataDic.ContainsKey("now_data_timestamp") && responseDataDic["now_data_timestamp"] != null) {
					// Convert.ToInt32 accepts boxed numbers and numeric strings. A value outside
					// int range throws OverflowException, which this method does not catch.
					nowTimeStamp = Convert.ToInt32(responseDataDic["now_data_timestamp"]);
				}
				if (responseDataDic.ContainsKey("tutorial_banner_webview") && responseDataDic["tutorial_banner_webview"] != null) {
					freeBannerWebview = Convert.ToString(responseDataDic["tutorial_banner_webview"]);
				}
				if (responseDataDic.ContainsKey("home_caption_list") && responseDataDic["home_caption_list"] != null) {
					// Captions merge into the existing dictionary instead of replacing it, under
					// the first-wins rule of SetGstoryCaptionList.
					SetGstoryCaptionList(responseDataDic["home_caption_list"] as Dictionary<string, object>);
				}
				if (responseDataDic.ContainsKey("vote_event") && responseDataDic["vote_event"] != null) {
					mVoteEventDto = new MVoteEventDto(responseDataDic["vote_event"] as Dictionary<string, object>);
				}

				// Stores the raw image value. The DailyfreeButtonImage property passes it through
				// MasterDao.SetPathUrl each time it is read, and the other three button images
				// work the same way.
				if (responseDataDic.ContainsKey("dailyfree_button_image") && responseDataDic["dailyfree_button_image"] != null) {
					dailyfreeButtonImage = Convert.ToString(responseDataDic["dailyfree_button_image"]);
				}

				if (responseDataDic.ContainsKey("notification_button_image") && responseDataDic["notification_button_image"] != null) {
					notificationButtonImage = Convert.ToString(responseDataDic["notification_button_image"]);
				}

				if (responseDataDic.ContainsKey("challenge_button_image") && responseDataDic["challenge_button_image"] != null) {
					challengeButtonImage = Convert.ToString(responseDataDic["challenge_button_image"]);
				}

				if (responseDataDic.ContainsKey("time_sale_button_image") && responseDataDic["time_sale_button_image"] != null) {
					timeSaleButtonImage = Convert.ToString(responseDataDic["time_sale_button_image"]);
				}

				if (responseDataDic.ContainsKey("notification_popup_list") && responseDataDic["notification_popup_list"] != null) {
					IList notificationArrayList = responseDataDic["notification_popup_list"] as IList;
					// A present list fully replaces the old notifications. An absent or null key
					// keeps the previous list and its type index.
					mNotificationList = new List<NotificationDto>(notificationArrayList.Count);
					// foreach casts each element to IDictionary<string, object>, so an element of
					// another type throws InvalidCastException.
					foreach (System.Collections.Generic.IDictionary<string, object> notificationObject in notificationArrayList) {
						mNotificationList.Add(new NotificationDto(notificationObject));
					}

					// Rebuilds the action-type index right after the list is replaced, so
					// ActionTypeList matches the new list.
					CreateActionTypeList();
				}

				if (responseDataDic.ContainsKey("birthday_coupon_info") && responseDataDic["birthday_coupon_info"] != null) {
					IList birthdayCouponInfoArrayList = responseDataDic["birthday_coupon_info"] as IList;
						// Capacity comes from the incoming count, and the previous coupon list is
						// discarded before the new entries are added.
						mBirthdayCouponList = new List<BirthdayCouponListDto>(birthdayCouponInfoArrayList.Count);
						if (birthdayCouponInfoArrayList != null) {
							foreach (System.Collections.Generic.IDictionary<string, object> birthdayCouponInfoObject in birthdayCouponInfoArrayList) {
								mBirthdayCouponList.Add(new BirthdayCouponListDto(birthdayCouponInfoObject));
							}
						}
					}

				// Unlike most keys, login_bonus has three cases: an absent key leaves the list
				// unchanged, a null value empties it, and a list replaces it.
				if (responseDataDic.ContainsKey ("login_bonus")) {
					if (responseDataDic ["login_bonus"] != null) {
						IList loginBonusArrayList = responseDataDic ["login_bonus"] as IList;
							mLoginBonusList = new List<LoginBonusDto> (loginBonusArrayList.Count);
							foreach (System.Collections.Generic.IDictionary<string, object> LoginBonusObject in loginBonusArrayList) {
						Debug.Log(LoginBonusObject);
							mLoginBonusList.Add (new LoginBonusDto (LoginBonusObject));
							}
					} else {
							// Clear empties the existing list object, so references already handed
							// out through LoginBonusList become empty too.
							mLoginBonusList.Clear();
					}
				}

				// For login_bonus_sales, an absent key and a null value both empty the list. Only
				// a non-null list replaces it.
				if (responseDataDic.ContainsKey ("login_bonus_sales") && responseDataDic ["login_bonus_sales"] != null) {
					IList loginBonusSalesArrayList = responseDataDic["login_bonus_sales"] as IList;
						mLoginBonusSalesList = new List<LoginBonusSalesDto>(loginBonusSalesArrayList.Count);
						foreach (System.Collections.Generic.IDictionary<string, object> loginBonusSalesObject in loginBonusSalesArrayList) {
						mLoginBonusSalesList.Add (new LoginBonusSalesDto (loginBonusSalesObject));
						}
				} else {
						// Clears in place, so any list obtained earlier from LoginBonusSalesList
						// is emptied as well.
						mLoginBonusSalesList.Clear();
				}

				// Uses the same rule as login_bonus_sales: a missing or null value empties the
				// comeback bonus list, and a list replaces it.
				if (responseDataDic.ContainsKey("comeback_bonus") && responseDataDic["comeback_bonus"] != null) {
					IList comeBackBonusArrayList = responseDataDic["comeback_bonus"] as IList;
						mComeBackBonusList = new List<ComeBackBonusDto>(comeBackBonusArrayList.Count);
						foreach (System.Collections.Generic.IDictionary<string, object> comeBackBonusObject in comeBackBonusArrayList) {
							mComeBackBonusList.Add(new ComeBackBonusDto(comeBackBonusObject));
						}
				} else {
						// Clears in place, so references from ComeBackBonusList see the empty
						// list.
						mComeBackBonusList.Clear();
				}

				if (responseDataDic.ContainsKey("before_status") && responseDataDic["before_status"] != null) {
					mBeforeStatus = new BeforeStatusDto(responseDataDic["before_status"] as Dictionary<string, object>);
				}
				
				// Applied only when present. A response without daily_free keeps the previous
				// DailyFree and first-flag map.
				if (responseDataDic.ContainsKey("daily_free") && responseDataDic["daily_free"] != null) {
					mDailyFree = new DailyFreeDto(responseDataDic["daily_free"] as Dictionary<string, object>);
					// A second DailyFreeDto is built from the same dictionary and stored on
					// HomeFreeLayoutDao, so both classes take their daily-free data from this one
					// response.
					HomeFreeLayoutDao.mDailyFree = new DailyFreeDto(responseDataDic["daily_free"] as Dictionary<string, object>);
					// Runs after mDailyFree is assigned, because it reads DailyFree to build the
					// per-ID first flags.
					DailyFreeFirstFlagList();
				}
				
				if (responseDataDic.ContainsKey("favorite_title_popup_flag") && responseDataDic["favorite_title_popup_flag"] != null) {
					// This is a direct unbox, so the value must be a boxed bool. An integer such
					// as 1 throws InvalidCastException, which the catch below does not handle.
					isFavoriteTitlePopUpFlag = (bool) responseDataDic["favorite_title_popup_flag"];
				}

				if (responseDataDic.ContainsKey("challenge_start_date") && responseDataDic["challenge_start_date"] != null) {
					challengeStartDate = Convert.ToString(responseDataDic["challenge_start_date"]);
				}

				if (responseDataDic.ContainsKey("challenge_clear_count") && responseDataDic["challenge_clear_count"] != null) {
					challengeClearCount = Convert.ToInt32(responseDataDic["challenge_clear_count"]);
				}

				// Checks only that a non-null value is present, not what it is. Each present flag
				// fires one AdjustSettings tracking call per response, so repeated responses fire
				// repeated calls.
				if (responseDataDic.ContainsKey("challenge_clear_flag_exchenge") && responseDataDic["challenge_clear_flag_exchenge"] != null) {
					AdjustSettings.TrackEventBeginnerMissonExchange();
				}

				if (responseDataDic.ContainsKey("challenge_clear_flag_special") && responseDataDic["challenge_clear_flag_special"] != null) {
					AdjustSettings.TrackEventBeginnerMissoSpecialStory();
				}
				
				if (responseDataDic.ContainsKey("challenge_clear_flag_story") && responseDataDic["challenge_clear_flag_story"] != null) {
					AdjustSettings.TrackEventBeginnerMissonStory();
				}

				if (responseDataDic.ContainsKey("latest_continue_gstory_id") && responseDataDic["latest_continue_gstory_id"] != null) {
					latestContinueGstoryId = Convert.ToInt32(responseDataDic["latest_continue_gstory_id"]);
				}


				
				if (responseDataDic.ContainsKey("latest_continue_title_id") && responseDataDic["latest_continue_title_id"] != null) {
					latestContinueTitleId = Convert.ToInt32(responseDataDic["latest_continue_title_id"]);
				}
				
				
				if (responseDataDic.ContainsKey("campaign_latest_date") && responseDataDic["campaign_latest_date"] != null) {
					campaignLatestDate = Convert.ToString(responseDataDic["campaign_latest_date"]);
				}
				
				
				if (responseDataDic.ContainsKey("sale_time_limit") && responseDataDic["sale_time_limit"] != null) {
					timeSaleLimit = Convert.ToString(responseDataDic["sale_time_limit"]);
				}
				
				
				if (responseDataDic.ContainsKey("sale_time_limit_now") && responseDataDic["sale_time_limit_now"] != null) {
					timeSaleLimitNow = Convert.ToString(responseDataDic["sale_time_limit_now"]);
				}

				// Reset on every call, so notice_data is visible only for the response that
				// carried it. A later response without the key leaves ScoreNoticeListDto null.
				scoreNoticeListDto = null;
				if (responseDataDic.ContainsKey("notice_data") && responseDataDic["notice_data"] != null) {
					scoreNoticeListDto = new ScoreNoticeListDto(responseDataDic["notice_data"] as Dictionary<string, object>);
				}
                // Without the key, any earlier value stays, including one written through the
                // BonusPopupDisplayGachaId setter.
                if (responseDataDic.ContainsKey("bonus_popup_display_gacha_id") && responseDataDic["bonus_popup_display_gacha_id"] != null) {
					bonusPopupDisplayGachaId = Convert.ToInt32(responseDataDic["bonus_popup_display_gacha_id"]);
				}

			}
		} catch (KeyNotFoundException e) {
			// Only a missing key is caught and logged. Fields assigned before the failure keep
			// their new values, so the state can end up partly updated.
			Debug.LogError ("ホーム画面データ取得失敗（インターフェースが異なる）");
			Debug.LogError (e.StackTrace);
		}
	}

	/// <summary>
	/// ホーム画面裏データ.
	/// </summary>
	public static IEnumerator UsingBackUser(Action callback = null) {

		// The request is sent with an empty parameter set.
		Dictionary<string, object> sendDic = new Dictionary<string, object> ();
		// Filled by the response callback, and stays empty if that callback never runs.
		string responseData = string.Empty;
		
		// Only the raw response text is captured here; parsing happens after the request has
		// finished.
		IEnumerator process = CommonWebRequest.AsynchronousAPI("/api/home_user_check_api.php", sendDic, null, (string response) => {
			responseData = response;
		});
		
		// Steps the request enumerator once per frame. Values it yields are not passed on, so
		// Unity sees only one-frame null waits.
		while (process.MoveNext()) {
			yield return null;
		}
		
		
		// The as-cast gives null when the JSON top level is not an object, and the parsing block
		// is then skipped.
		IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

		try {
			if (responseDataDic != null) {
				// Only fields under the home object are read; top-level fields are ignored.
				if (responseDataDic.ContainsKey("home")) {
					IDictionary<string, object> homeObject = responseDataDic["home"] as Dictionary<string, object>;
					if (homeObject != null) {
						
						if (homeObject.ContainsKey("now_data_timestamp") && homeObject["now_data_timestamp"] != null) {
							nowTimeStamp = Convert.ToInt32(homeObject["now_data_timestamp"]);
						}

						if (homeObject.ContainsKey("challenge_start_date") && homeObject["challenge_start_date"] != null) {
							challengeStartDate = Convert.ToString(homeObject["challenge_start_date"]);
						}

						if (homeObject.ContainsKey("challenge_clear_count") && homeObject["challenge_clear_count"] != null) {
							challengeClearCount = Convert.ToInt32(homeObject["challenge_clear_count"]);
							// Unlike homeDataDao, this path also stores the clear count in
							// SessionData under the footer key.
							SessionData.Set(SessionDataKey.FOOTER_CHALLENGE_CLEAR_COUNT, challengeClearCount);
						}
						
						// Uses the same presence-only checks as homeDataDao, so a flag present in
						// both responses fires its tracking call twice.
						if (homeObject.ContainsKey("challenge_clear_flag_exchenge") && homeObject["challenge_clear_flag_exchenge"] != null) {
							AdjustSettings.TrackEventBeginnerMissonExchange();
						}
						
						if (homeObject.ContainsKey("challenge_clear_flag_special") && homeObject["challenge_clear_flag_special"] != null) {
							AdjustSettings.TrackEventBeginnerMissoSpecialStory();
						}
						
						if (homeObject.ContainsKey("challenge_clear_flag_story") && homeObject["challenge_clear_flag_story"] != null) {
							AdjustSettings.TrackEventBeginnerMissonStory();
						}
						
						if (homeObject.ContainsKey("campaign_latest_date") && homeObject["campaign_latest_date"] != null) {
							campaignLatestDate = Convert.ToString(homeObject["campaign_latest_date"]);
						}

						// Convert.ToBoolean accepts a bool or a number, where non-zero means true.
						// A string must read "True" or "False" in any letter case, or it throws
						// FormatException.
						if (homeObject.ContainsKey("free_gacha_flag") && homeObject["free_gacha_flag"] != null) {
							freeGachaFlag = Convert.ToBoolean(homeObject["free_gacha_flag"]);
						}
						
						if (homeObject.ContainsKey("free_gacha_start_date") && homeObject["free_gacha_start_date"] != null) {
							freeGachaStartDate = Convert.ToString(homeObject["free_gacha_start_date"]);
						}
						
						// Each forced-message field updates on its own, and a missing subfield
						// keeps its previous value.
						if (homeObject.ContainsKey("compel_message_info") && homeObject["compel_message_info"] != null) {
							IDictionary<string, object> compelMessageInfoObject = homeObject["compel_message_info"] as Dictionary<string, object>;
							
							if (compelMessageInfoObject != null) {
								if (compelMessageInfoObject.ContainsKey("his_birthday_flag") && compelMessageInfoObject["his_birthday_flag"] != null) {
									hisBdMessageFlag = Convert.ToInt32(compelMessageInfoObject["his_birthday_flag"]);
								}
								
								if (compelMessageInfoObject.ContainsKey("his_birthday_id") && compelMessageInfoObject["his_birthday_id"] != null) {
									hisBirthdayId = Convert.ToInt32(compelMessageInfoObject["his_birthday_id"]);
								}
								
								if (compelMessageInfoObject.ContainsKey("your_birthday_flag") && compelMessageInfoObject["your_birthday_flag"] != null) {
									yourBdMessageFlag = Convert.ToInt32(compelMessageInfoObject["your_birthday_flag"]);
								}
								
								if (compelMessageInfoObject.ContainsKey("your_birthday_id") && compelMessageInfoObject["your_birthday_id"] != null) {
									yourBirthdayId = Convert.ToInt32(compelMessageInfoObject["your_birthday_id"]);
								}

								if (compelMessageInfoObject.ContainsKey("normal_play_flag") && compelMessageInfoObject["normal_play_flag"] != null) {
									normalMessageFlag = Convert.ToInt32(compelMessageInfoObject["normal_play_flag"]);
								}

								if (compelMessageInfoObject.ContainsKey("normal_message_id") && compelMessageInfoObject["normal_message_id"] != null) {
									normalMessageId = Convert.ToInt32(compelMessageInfoObject["normal_message_id"]);
								}
							}
						}
						
						// Trial data follows the same per-field rule. This class never resets
						// these fields, so earlier trial values remain until a response overwrites
						// them.
						if (homeObject.ContainsKey("myroom_trial_info") && homeObject["myroom_trial_info"] != null) {
							IDictionary<string, object> myroomTrialInfoObject = homeObject["myroom_trial_info"] as Dictionary<string, object>;
							
							if (myroomTrialInfoObject != null) {
								if (myroomTrialInfoObject.ContainsKey("trial_id") && myroomTrialInfoObject["trial_id"] != null) {
									trialId = Convert.ToInt32(myroomTrialInfoObject["trial_id"]);
								}

								if (myroomTrialInfoObject.ContainsKey("trial_end_date") && myroomTrialInfoObject["trial_end_date"] != null) {
									trialEndDate = Convert.ToString(myroomTrialInfoObject["trial_end_date"]);
								}
								
								if (myroomTrialInfoObject.ContainsKey("trial_cp_name") && myroomTrialInfoObject["trial_cp_name"] != null) {
									trialName = Convert.ToString(myroomTrialInfoObject["trial_cp_name"]);
								}
								
								if (myroomTrialInfoObject.ContainsKey("trial_end_home_popup_flag") && myroomTrialInfoObject["trial_end_home_popup_flag"] != null) {
									trialEndHomePopupFlag = Convert.ToBoolean(myroomTrialInfoObject["trial_end_home_popup_flag"]);
								}
							}
						}
						// Both profile flags are read only in this background refresh, never in
						// homeDataDao.
						if (homeObject.ContainsKey("profile_image_badge_flag") && homeObject["profile_image_badge_flag"] != null) {
							profileImageBadgeFlag = Convert.ToInt32(homeObject["profile_image_badge_flag"]);
						}
						
						if (homeObject.ContainsKey("profile_image_balloon_flag") && homeObject["profile_image_balloon_flag"] != null) {
							profileImageBallonFlag = Convert.ToInt32(homeObject["profile_image_balloon_flag"]);
						}
					}
				}
			}

			// The callback runs after parsing even when the response had no home object or did not
			// parse. It is skipped only when a KeyNotFoundException is caught.
			if (callback != null) {
				callback();
			}
		} catch (KeyNotFoundException e) {
			Debug.LogError ("ホーム画面裏データ取得失敗（インターフェースが異なる）");
			Debug.LogError (e.StackTrace);
		}
	}

	/// <summary>
	/// お知らせポップアップを開く.
	/// </summary>
	/// <returns>The notification.</returns>
	public static IEnumerator OpenNotification(int actionType, Action callback = null) {
		
		// The lookup also updates notificationGetTime as a side effect.
		IList<NotificationDto> dataList = NotificationListActionType (actionType);

		// With no notifications of this type, the method returns without calling the server or the
		// callback.
		if (dataList.Count == 0) {
            yield break;
		}

		//POST通知用のパラメター配列を作成
		IList<int> idList = new List<int>();
		// IDs are sent in list order; for example, popups 5 and 9 give [5, 9].
		foreach (NotificationDto dto in dataList) {
			idList.Add(dto.PopupId);
		}
		
		Dictionary<string, object> param = new Dictionary<string, object>();
		// The whole ID list goes under the single key m_notification_popup_id.
		param.Add (POST_NOTIFICATION_PARAM_KEY, idList);
		
		// Removal and the callback both happen inside the response handler, so the local list
		// changes only after a response arrives. If none arrives, the notifications stay.
		IEnumerator process = CommonWebRequest.Api("/api/post_notification_api.php", param, (string response) => {
			//REMOVE特定のactionType
			RemoveActionType(actionType);
			
			if (callback != null) {
				callback();	
			}
		}, true);

		// Uses the same manual stepping as UsingBackUser, with one null yield per step of the
		// request.
		while (process.MoveNext()) {
			yield return null;
		}
	}

	/// <summary>
	/// ホーム画面レイアウト用マスターDaoを取得する.
	/// </summary>
	public static void SetMHomeLayoutDao(object value, MHomeLayoutDao dao)
	{
		// The first call builds the DAO from value and ignores dao. Later calls ignore value and
		// copy dao's DTO list into the existing instance, so references held elsewhere see the
		// update; a null dao in that branch throws NullReferenceException.
		if (MHomeLayoutDao == null) {
			mHomeLayoutDao = new MHomeLayoutDao(value as IList);
		} else {
			MHomeLayoutDao.SetDtoList(dao.GetDtoList());
		}
	}

	/// <summary>
	/// ホーム画面バナーレイアウト用マスターDaoを取得する.
	/// </summary>
	public static void SetMHomeLayoutBanner(object value, MHomeLayoutBannerDao dao)
	{
		// Follows the same create-once-then-update rule as SetMHomeLayoutDao.
		if (MHomeLayoutBannerDao == null) {
			mHomeLayoutBannerDao = new MHomeLayoutBannerDao(value as IList);
		} else {
			MHomeLayoutBannerDao.SetDtoList(dao.GetDtoList());
		}
	}

	/// <summary>
	/// お知らせバナーマスタのDaoを取得する.
	/// </summary>
	/// <param name="value">Value.</param>
	/// <param name="dao">Dao.</param>
	public static void SetMAnnounceBannerDao(object value, MAnnounceBannerDao dao)
	{
		// Same rule: value is used only when the DAO is first created.
		if (MAnnounceBannerDao == null) {
			mAnnounceBannerDao = new MAnnounceBannerDao(value as IList);
		} else {
			MAnnounceBannerDao.SetDtoList(dao.GetDtoList());
		}
	}

	/// <summary>
	/// その他ポップアップヘッダーマスタのDaoを取得する.
	/// </summary>
	/// <param name="value">Value.</param>
	/// <param name="dao">Dao.</param>
	public static void SetMMorePopupHeaderDao(object value, MMorePopupHeaderDao dao)
	{
		// Same rule: later calls copy the DTO list from dao into the instance that already exists.
		if (MMorePopupHeaderDao == null) {
			mMorePopupHeaderDao = new MMorePopupHeaderDao(value as IList);
		} else {
			MMorePopupHeaderDao.SetDtoList(dao.GetDtoList());
		}
	}

	/// <summary>
	/// name対応機能グループリストのDaoを取得する.
	/// </summary>
	/// <param name="value">Value.</param>
	/// <param name="dao">Dao.</param>
	public static void SetMFeatureGroupDao(object value, MFeatureGroupDao dao)
	{
		// Feature DAOs are built from a dictionary rather than a list. After creation, the result
		// of dao's GetDtoList is passed to SetDtoDic.
		if (MFeatureGroupDao == null) {
			mFeatureGroupDao = new MFeatureGroupDao (value as Dictionary<string, object>);
		} else {
			MFeatureGroupDao.SetDtoDic(dao.GetDtoList());
		}
	}

	/// <summary>
	/// name対応機能リストのDaoを取得する.
	/// </summary>
	/// <param name="value">Value.</param>
	/// <param name="dao">Dao.</param>
	public static void SetMFeatureListDao(object value, MFeatureListDao dao)
	{
		// Follows the same dictionary-based create-then-update rule as SetMFeatureGroupDao.
		if (MFeatureListDao == null) {
			mFeatureListDao = new MFeatureListDao (value as Dictionary<string, object>);
		} else {
			MFeatureListDao.SetDtoDic(dao.GetDtoList());
		}
	}

	/// <summary>
	/// Clears only isDone; all other cached home data stays as it was.
	/// </summary>
	public static void Reset () {
		isDone = false;
	}
}
