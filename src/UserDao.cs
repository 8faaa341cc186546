/*
 * Keeps the signed-in user's profile, balances, purchases, tutorial flags, reading positions and
 * notification settings in static state shared by the whole app. CheckCommonUserData parses an API
 * response and copies the "common_user_data" block into that state. Scalar values change only when
 * their key is present. Some collections are replaced each time, while others are merged and keep
 * keys the response leaves out. The query methods read the same fields and fall back to 0, false,
 * an empty value or "show" until a response has filled them, so they reflect only the responses
 * parsed so far.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
using System.Linq;

/// <summary>
/// Class for User data.
/// </summary>
public class UserDao
{
	//--------------------
	// consts for API
	//--------------------
	// Get User Api
	private const string GET_USER_API = "/dummy_get_user_api.php";

	//--------------------
	// Public members
	//--------------------
	// Name
	public static string LastName { get { return lastName; } }
	public static string FirstName { get { return firstName; } }
	/// <summary>
	/// Joins last and first name with one space, so with both names still at their empty defaults
	/// the result is a single space.
	/// </summary>
	public static string FullName { get { return LastName + " " + FirstName; } }

	public static string NickName { get { return nickName; } }
	public static int BirthDay { get { return birthDay; } }
	public static int FreePoint { get { return freePoint; } }
	public static int ChargePoint { get { return chargePoint; } }
	/// <summary>
	/// Computed on every read rather than stored, e.g. freePoint 30 and chargePoint 70 give 100; it
	/// updates as soon as either part is overwritten.
	/// </summary>
	public static int TotalPoint { get { return freePoint + chargePoint; } }
	public static bool SaleFlag { get { return saleFlag; } }
	// ハートの実装に対応
	public static int FreeHeart { get { return freeHeart; } }
	public static int ChargeHeart { get { return chargeHeart; } }
	/// <summary>
	/// Sums freeHeart, which is filled from the "heart" key, and chargeHeart from "charge_heart".
	/// </summary>
	public static int Heart { get { return freeHeart + chargeHeart; } }
	/// <summary>
	/// Returns the stored list itself, so callers that modify it change the shared state until the
	/// next response carrying "enable_subscription" replaces it.
	/// </summary>
	public static List<string> EnableSubscription { get { return enableSubscription; } }

	public static int SubscriptionContinuedMonths { get { return subscriptionContinuedMonths; } }

	public static int MemberStoryTicket { get { return memberStoryTicket; } }

	public static int IdfvDifferenceFlag { get { return idfvDifferenceFlag; } }

	/// <summary>
	/// Maps a title id, as a string key, to a date string that GetShowTutorialTitleDate parses. The
	/// whole dictionary is replaced whenever the key arrives.
	/// </summary>
	public static IDictionary<string, object> showTutorialTitleList;
	/// <summary>
	/// Keys are title ids as strings. isTitlePurchase and isPurchase read this dictionary, not
	/// purchaseTitleList, so the two can disagree after a response.
	/// </summary>
	public static IDictionary<string, object> purchaseTitleDic;
	public static IDictionary<string, object> LoginBonusItem = new Dictionary<string, object>();
    /// <summary>
    /// Title id string to favorite flag; merged by key, so entries are added or overwritten but
    /// never removed by a response.
    /// </summary>
    private static IDictionary<string, object> titleFavoriteList;

    /// <summary>
    /// These maps are keyed by title or gstory id as a string and merged across responses. The
    /// getters below turn the stored object into an int with Convert.ToInt32, or, for the name map,
    /// into a string.
    /// </summary>
    private static IDictionary<string, object> titleContinueScenarioList;
    private static IDictionary<string, object> titleContinueGstoryList;
    private static IDictionary<string, object> titleContinueScenarioNameList;
    private static IDictionary<string, object> gstoryContinueScenarioList;
    private static IDictionary<string, object> titleContinueStoryTypeList;
    private static IDictionary<string, object> titleContinueChapterStoryTypeList;
    private static IDictionary<string, object> gstoryContinueChapterStoryTypeList;

	/// <summary>
	/// Null means there is no ticket information. It is cleared by ResetUnlimitedTicketInfo, or by
	/// a null server value unless the current TicketUseStatus is 1.
	/// </summary>
	private static UnlimitedTicketInfoDto unlimitedTicketInfo;
	private static string nowDateTime;
	private static List<UVoteTutorialDto> voteTutorialList;

    public static IDictionary<string, object> TitleFavoriteList { get { return titleFavoriteList; } }

    public static IDictionary<string, object> GstoryContinueScenarioList { get { return gstoryContinueScenarioList; } }
    public static IDictionary<string, object> TitleContinueScenarioNameList { get { return titleContinueScenarioNameList; } }

    /// <summary>
    /// Both lists only grow: ids are appended once and never removed by CheckCommonUserData.
    /// </summary>
    public static List<int> PurchaseGstoryList { get { return purchaseGstoryList; } }
    public static List<int> PurchaseTitleList { get { return purchaseTitleList; } }

	public static int UserInstallType { get { return userInstallType; } }

	/// <summary>
	/// ユーザのプレイヤータイプを取得
	/// </summary>
	public static int PlayerType { get { return playerType; } }

	/// <summary>
	/// パスワード登録フラグ
	/// </summary>
	public static bool PasswordRegistFlag { get { return passwordRegistFlag; } }

	/// <summary>
	/// 無料ポイント失効日
	/// </summary>
	public static string FreePointInvalidDate { get { return freePointInvalidDate; } }
	/// <summary>
	/// 無料ポイント失効件数
	/// </summary>
	public static int FreePointInvalidCount { get { return freePointInvalidCount; } }
	/// <summary>
	/// 無料ハート失効日
	/// </summary>
	public static string FreeHeartInvalidDate { get { return freeHeartInvalidDate; } }
	/// <summary>
	/// 無料ハート失効件数
	/// </summary>
	public static int FreeHeartInvalidCount { get { return freeHeartInvalidCount; } }

	/// <summary>
	/// 無料おかわり使用情報
	/// </summary>
	public static UnlimitedTicketInfoDto UnlimitedTicketInfo { get {return unlimitedTicketInfo;} }
	/// <summary>
	/// Lets callers drop the ticket info locally; the next response with an "unlimited_ticket_info"
	/// object rebuilds it.
	/// </summary>
	public static void ResetUnlimitedTicketInfo() { unlimitedTicketInfo = null; }

	/// <summary>
	/// プレゼントの最新.
	/// </summary>
	/// <value>The present latest date.</value>
	public static string PresentLatestDate { get { return presentLatestDate; } }
	/// <summary>
	/// クーポンの最新.
	/// </summary>
	/// <value>The coupon latest date.</value>
	public static string CouponLatestDate { get { return couponLatestDate;} }

	/// <summary>
	/// 残りルーレット挑戦回数
	/// </summary>
	public static int RouletteRemainingCount { get { return rouletteRemainingCount; } }
	/// <summary>
	/// ボーナスプレイするガチャのシリーズID
	/// </summary>
	public static int BonusPlayGachaSeriesId
	{
		get
		{
			return bonusPlayGachaSeriesId;
		}
        // Callers may set this, but any later response carrying "bonus_play_gacha_series_id"
        // overwrites their value.
        set
        {
            bonusPlayGachaSeriesId = value;
        }
	}

    public static int ResumeStoryType { get { return resumeStoryType; } }
    public static int ResumeChapterStoryType { get { return resumeChapterStoryType; } }

    /// <summary>
    /// 現在の日時
    /// </summary>
    public static string NowDateTime { get { return nowDateTime; } }

	/// <summary>
	/// ユーザのヘッダ情報をチェックする処理を組み込む
	/// </summary>
	/// <param name="apiResponseData">API呼び出しの戻り値</param>
	public static void CheckCommonUserData(string apiResponseData)
	{
		// Using "as" yields null when the JSON root is not an object, and then both the user block
		// and the coupon block are skipped.
		IDictionary<string, object> dic = SolteDor.MiniJson.Deserialize(apiResponseData) as Dictionary<string, object>;

		// ヘッダーを持つAPIならばユーザー情報を更新する
		if (dic != null && dic.ContainsKey("common_user_data"))
		{
			// Returning here when the block is not an object also skips the "get_coupon_data"
			// handling at the end of the method.
			IDictionary<string, object> userData = dic["common_user_data"] as Dictionary<string, object>;
			if (userData == null)
			{
				return;
			}
			if (userData.ContainsKey("last_name"))
			{
				lastName = (string)userData["last_name"];
			}
			if (userData.ContainsKey("first_name"))
			{
				firstName = (string)userData["first_name"];
			}
			if (userData.ContainsKey("nickname"))
			{
				nickName = (string)userData["nickname"];
			}
			if (userData.ContainsKey("birthday"))
			{
				// Convert.ToInt32 accepts whatever numeric type the JSON parser produced and turns
				// a JSON null into 0; a fractional value is rounded to the nearest even integer,
				// e.g. 2.5 gives 2.
				birthDay = System.Convert.ToInt32(userData["birthday"]);
			}
			if (userData.ContainsKey("free_point"))
			{
				freePoint = System.Convert.ToInt32(userData["free_point"]);
			}
			if (userData.ContainsKey("charge_point"))
			{
				chargePoint = System.Convert.ToInt32(userData["charge_point"]);
			}
			if (userData.ContainsKey("sale_flag"))
			{
				// A direct bool cast, so the value must be a JSON boolean rather than 0 or 1.
				saleFlag = (bool)userData["sale_flag"];
			}
            if (userData.ContainsKey("heart"))
            {
                // The server's "heart" key holds the free heart count; the paid count comes
                // separately as "charge_heart".
                freeHeart = System.Convert.ToInt32(userData["heart"]);
            }
			if (userData.ContainsKey("charge_heart"))
			{
				chargeHeart = System.Convert.ToInt32(userData["charge_heart"]);
			}



			/// <summary>
			/// 新しいチュートリアル情報.
			/// </summary>
			if (userData.ContainsKey("u_tutorial")){

				// A full tutorial list replaces whatever was stored. This runs before
				// "u_tutorial_update", so if one response carries both, the update is applied to
				// the fresh list.
				IList uList = userData["u_tutorial"] as IList;
				tutorialList = new List<UTutorialDto>();
				foreach (IDictionary<string,object> d in uList){
					UTutorialDto dto = new UTutorialDto();
					dto.Set(d);
					tutorialList.Add(dto);
				}
			}

			// Applies a single changed record. Every entry matching both title id and tutorial id
			// gets the new DisplayFlag; if none matches, a new DTO built from the same dictionary
			// is appended.
			if (userData.ContainsKey("u_tutorial_update")){

				IDictionary<string,object> dict = userData["u_tutorial_update"] as IDictionary<string,object>;
				int titleId = Convert.ToInt32(dict["title_id"]);
				int tutorialId = Convert.ToInt32(dict["tutorial_id"]);
				int displayFlag = Convert.ToInt32(dict["display_flag"]);
				if (null == tutorialList || tutorialList.Count == 0){
					tutorialList = new List<UTutorialDto>();
				}
				bool mF = false;
				for (int i=0; i<tutorialList.Count; i++){
					UTutorialDto dtoRef = tutorialList[i];
					if (dtoRef.TitleId == titleId && dtoRef.TutorialId == tutorialId ){
						mF = true;
						dtoRef.DisplayFlag = displayFlag;
						// Writing the element back keeps the change whether UTutorialDto is a
						// class or a struct.
						tutorialList[i] = dtoRef;
					}
				}
				if (!mF){
					UTutorialDto dtoRef = new UTutorialDto();
					dtoRef.Set(dict);
					tutorialList.Add(dtoRef);
				}
			}

			if (userData.ContainsKey("show_tutorial_title_list")){
				showTutorialTitleList = userData["show_tutorial_title_list"] as Dictionary<string,object>;
			}



			// The dictionary is replaced, but its keys are only added to purchaseTitleList. For
			// example, a list of {1,2} and response keys "2","3" give the list {1,2,3} and the
			// dictionary {"2","3"}.
			if (userData.ContainsKey("purchase_title_list")){
				purchaseTitleDic = userData["purchase_title_list"] as Dictionary<string,object>;

				if(purchaseTitleList == null){
					purchaseTitleList = new List<int>();
				}

				foreach( KeyValuePair<string, System.Object> kvp in purchaseTitleDic ) 
				{
					int titleid = System.Convert.ToInt32(kvp.Key);
					if (!purchaseTitleList.Contains(titleid)){
						purchaseTitleList.Add(titleid);
					}
				}



			}
			// Each array element is a gstory id, and ids already present are not added again.
			if (userData.ContainsKey("purchase_gstory_list"))
			{
				if(purchaseGstoryList == null){
					purchaseGstoryList = new List<int>();
				}

				var gstorys = userData["purchase_gstory_list"] as IList;	
				foreach(var gstory in gstorys)
				{
					int gstoryid = System.Convert.ToInt32(gstory);
					if (!purchaseGstoryList.Contains(gstoryid)){
						purchaseGstoryList.Add(gstoryid);
					}
				}

			}
			// The stored list is cleared and refilled each time, so an empty array ends every time
			// sale.
			if (userData.ContainsKey("time_sale_list"))
			{
				IList l = userData["time_sale_list"] as IList;	

				if (null == timeSaleItem){
					timeSaleItem = new List<UTimeSaleDto>();
				}

				timeSaleItem.Clear();

				if (l.Count > 0)
				{
					foreach (IDictionary<string, object> d in l)
					{
						UTimeSaleDto dto = new UTimeSaleDto();
						dto.Set(d);
						timeSaleItem.Add(dto);

					}
				}

			}
			// Replaced rather than merged, so an empty array removes all enabled subscriptions.
			if (userData.ContainsKey("enable_subscription"))
			{
				enableSubscription = new List<string>();
				IList enableSubscriptionList = userData["enable_subscription"] as IList;
				foreach (string enableSubscriptionKind in enableSubscriptionList)
				{
					enableSubscription.Add(enableSubscriptionKind);
				}
			}

			if (userData.ContainsKey("subscription_continued_months"))
			{
				subscriptionContinuedMonths = System.Convert.ToInt32(userData["subscription_continued_months"]);
			}

			if (userData.ContainsKey("member_story_ticket"))
			{
				memberStoryTicket = System.Convert.ToInt32(userData["member_story_ticket"]);
			}

			if (userData.ContainsKey("idfv_difference_flag"))
			{
				idfvDifferenceFlag = System.Convert.ToInt32(userData["idfv_difference_flag"]);
			}
            
			// Upsert merge: an existing key is overwritten and a new key is added. Keys missing
			// from the response stay, e.g. stored {"5":2} plus response {"7":1} gives
			// {"5":2,"7":1}.
			if (userData.ContainsKey("title_continue"))
			{
				if (titleContinueScenarioList == null)
				{
					titleContinueScenarioList = new Dictionary<string, object>();
				}

				var upsertData = userData["title_continue"] as Dictionary<string, object>;
				foreach (var x in upsertData)
				{
					if (titleContinueScenarioList.ContainsKey(x.Key))
					{
						titleContinueScenarioList[x.Key] = x.Value;
					}
					else
					{
						titleContinueScenarioList.Add(x);
					}
				}
			}

			// Title id to the gstory id that GetTitleContinueGstory returns, merged the same way.
			if (userData.ContainsKey("title_continue_gstory"))
			{
				if (titleContinueGstoryList == null)
				{
					titleContinueGstoryList = new Dictionary<string, object>();
				}

				var upsertData = userData["title_continue_gstory"] as Dictionary<string, object>;
				foreach (var x in upsertData)
				{
					if (titleContinueGstoryList.ContainsKey(x.Key))
					{
						titleContinueGstoryList[x.Key] = x.Value;
					}
					else
					{
						titleContinueGstoryList.Add(x);
					}
				}
			}

			// Gstory id to scenario order, read by GetGstoryContinueScenario.
			if (userData.ContainsKey("gstory_continue"))
			{
				if (gstoryContinueScenarioList == null)
				{
					gstoryContinueScenarioList = new Dictionary<string, object>();
				}

				var upsertData = userData["gstory_continue"] as Dictionary<string, object>;
				foreach (var x in upsertData)
				{
					if (gstoryContinueScenarioList.ContainsKey(x.Key))
					{
						gstoryContinueScenarioList[x.Key] = x.Value;
					}
					else
					{
						gstoryContinueScenarioList.Add(x);
					}
				}
			}

			// Title id to display name, read by GetContinueScenarioName.
			if (userData.ContainsKey("title_continue_name"))
			{
				if (titleContinueScenarioNameList == null)
				{
					titleContinueScenarioNameList = new Dictionary<string, object>();
				}

				var upsertData = userData["title_continue_name"] as Dictionary<string, object>;
				foreach (var x in upsertData)
				{
					if (titleContinueScenarioNameList.ContainsKey(x.Key))
					{
						titleContinueScenarioNameList[x.Key] = x.Value;
					}
					else
					{
						titleContinueScenarioNameList.Add(x);
					}
				}
			}

            
			// Merged the same way, so a title stays favorited locally until the server sends a new
			// value for its key.
			if (userData.ContainsKey("title_favorite_list"))
			{
				if (titleFavoriteList == null)
				{
					titleFavoriteList = new Dictionary<string, object>();
				}

				var upsertData = userData["title_favorite_list"] as Dictionary<string, object>;
				foreach (var x in upsertData)
				{
					if (titleFavoriteList.ContainsKey(x.Key))
					{
						titleFavoriteList[x.Key] = x.Value;
					}
					else
					{
						titleFavoriteList.Add(x);
					}
				}
			}

			if (userData.ContainsKey("title_continue_story_type"))
			{
				if (titleContinueStoryTypeList == null)
				{
					titleContinueStoryTypeList = new Dictionary<string, object>();
				}

				var upsertData = userData["title_continue_story_type"] as Dictionary<string, object>;
				foreach (var x in upsertData)
				{
					if (titleContinueStoryTypeList.ContainsKey(x.Key))
					{
						titleContinueStoryTypeList[x.Key] = x.Value;
					}
					else
					{
						titleContinueStoryTypeList.Add(x);
					}
				}
			}

			if (userData.ContainsKey("title_continue_chapter_story_type"))
			{
				if (titleContinueChapterStoryTypeList == null)
				{
					titleContinueChapterStoryTypeList = new Dictionary<string, object>();
				}

				var upsertData = userData["title_continue_chapter_story_type"] as Dictionary<string, object>;
				foreach (var x in upsertData)
				{
					if (titleContinueChapterStoryTypeList.ContainsKey(x.Key))
					{
						titleContinueChapterStoryTypeList[x.Key] = x.Value;
					}
					else
					{
						titleContinueChapterStoryTypeList.Add(x);
					}
				}
			}

			if (userData.ContainsKey("gstory_continue_chapter_story_type"))
			{
				if (gstoryContinueChapterStoryTypeList == null)
				{
					gstoryContinueChapterStoryTypeList = new Dictionary<string, object>();
				}

				var upsertData = userData["gstory_continue_chapter_story_type"] as Dictionary<string, object>;
				foreach (var x in upsertData)
				{
					if (gstoryContinueChapterStoryTypeList.ContainsKey(x.Key))
					{
						gstoryContinueChapterStoryTypeList[x.Key] = x.Value;
					}
					else
					{
						gstoryContinueChapterStoryTypeList.Add(x);
					}
				}
			}

			if (userData.ContainsKey("resume_story_type"))
			{
				resumeStoryType = System.Convert.ToInt32(userData["resume_story_type"]);
			}

			if (userData.ContainsKey("resume_chapter_story_type"))
			{
				resumeChapterStoryType = System.Convert.ToInt32(userData["resume_chapter_story_type"]);
			}

            if (userData.ContainsKey("now_datetime")) {
                nowDateTime = (string)userData["now_datetime"];
            }

            if (userData.ContainsKey("user_install_type"))
            {
                userInstallType = System.Convert.ToInt32(userData["user_install_type"]);
            }

			if (userData.ContainsKey("free_point_invalid_date"))
			{
				freePointInvalidDate = (string)userData["free_point_invalid_date"];
			}
			if (userData.ContainsKey("free_point_invalid_count"))
			{
				freePointInvalidCount = System.Convert.ToInt32(userData["free_point_invalid_count"]);
			}
			if (userData.ContainsKey("free_heart_invalid_date"))
			{
				freeHeartInvalidDate = (string)userData["free_heart_invalid_date"];
			}
			if (userData.ContainsKey("free_heart_invalid_count"))
			{
				freeHeartInvalidCount = System.Convert.ToInt32(userData["free_heart_invalid_count"]);
			}
			// An object replaces the ticket info. A JSON null clears it only when the current
			// TicketUseStatus is not 1, so info with status 1 survives. If the key is absent,
			// nothing changes.
			if (userData.ContainsKey("unlimited_ticket_info"))
			{
				IDictionary<string, object> dict = userData["unlimited_ticket_info"] as IDictionary<string, object>;
				if (null == dict){
					if (null != UnlimitedTicketInfo && 1 != UnlimitedTicketInfo.TicketUseStatus){
						unlimitedTicketInfo = null;
					}
				} else {
					unlimitedTicketInfo = new UnlimitedTicketInfoDto(dict);
				}
			}


			if (userData.ContainsKey("cancel_limited_id")){
				// The server id is offset by 80 to get the local push id to cancel, e.g. 3 becomes
				// 83.
				int realId = 80 + System.Convert.ToInt32(userData["cancel_limited_id"]);
				LocalPushHelper.CancelLocalPush(realId);
			}

			if (userData.ContainsKey("story_exchange_token")){
				// The token is passed on to AdjustSettings.AdjustSend with the flag set to true
				// each time it appears.
				string storyExchangeToken = (string)userData["story_exchange_token"];
				AdjustSettings.AdjustSend(storyExchangeToken,true);
			}

            if(userData.ContainsKey("present_latest_date"))
			{
				presentLatestDate = (string)userData["present_latest_date"];
			}
			if (userData.ContainsKey("coupon_latest_date"))
			{
				couponLatestDate = (string)userData["coupon_latest_date"];
			}

			// Unlike "u_tutorial", this appends to the existing list; the list is recreated only
			// when null or empty. Records accumulate across responses, and the same record can be
			// stored more than once.
			if (userData.ContainsKey("u_vote_tutorial"))
			{
				if (null == voteTutorialList || voteTutorialList.Count == 0){
					voteTutorialList = new List<UVoteTutorialDto>();
				}
				IList uList = userData["u_vote_tutorial"] as IList;
				if (null != uList){
					foreach (IDictionary<string,object> d in uList){
						UVoteTutorialDto dto = new UVoteTutorialDto();
						dto.Set(d);
						voteTutorialList.Add(dto);
					}
				}
			}

			// A non-null array replaces the push notice list outright; a non-array value leaves
			// the current list as it is.
			if (userData.ContainsKey("u_push_notice_list")){
				IList uList = userData["u_push_notice_list"] as IList;
				if (null != uList){
					pushNoticeList = new List<UPushNoticeDto>();
					foreach (IDictionary<string,object> d in uList){
						UPushNoticeDto dto = new UPushNoticeDto();
						dto.Set(d);
						pushNoticeList.Add(dto);
					}
				}
			}
			// Each update record sets IgnorePushFlag on every entry with the same title id and
			// notice type, or is appended as a new DTO. This runs after the full list above, so
			// updates apply to it.
			if (userData.ContainsKey("u_push_notice_list_update")){
				IList uList = userData["u_push_notice_list_update"] as IList;
				if (null != uList){
					foreach (IDictionary<string,object> d in uList){
						int type = Convert.ToInt32(d["m_push_notice_type_id"]);
						int titleId = Convert.ToInt32(d["title_id"]);
						int ignorePushFlag = Convert.ToInt32(d["ignore_push_flag"]);

						if (null == pushNoticeList || pushNoticeList.Count == 0){
							pushNoticeList = new List<UPushNoticeDto>();
						}

						bool mF = false;
						for (int i=0; i<pushNoticeList.Count; i++){
							UPushNoticeDto dtoRef = pushNoticeList[i];
							if (dtoRef.TitleId == titleId && dtoRef.PushNoticeType == type ){
								mF = true;
								dtoRef.IgnorePushFlag = ignorePushFlag;
								pushNoticeList[i] = dtoRef;
							}
						}
						if (!mF){
							UPushNoticeDto dtoRef = new UPushNoticeDto();
							dtoRef.Set(d);
							pushNoticeList.Add(dtoRef);
						}
					}
				}
			}
			// ルーレット挑戦回数
			if (userData.ContainsKey("roulette_remaining_count")){
				rouletteRemainingCount = System.Convert.ToInt32(userData["roulette_remaining_count"]);
			}

			//パスワード登録が終わっているか取得
			if (userData.ContainsKey("password_regist_flag")){
				passwordRegistFlag = (bool)userData["password_regist_flag"];
			}

			//プレイヤータイプを取得
			if (userData.ContainsKey("player_type")) {
				playerType = System.Convert.ToInt32(userData["player_type"]);
			}

			//ボーナスプレイするガチャ
			if (userData.ContainsKey("bonus_play_gacha_series_id")) {
				bonusPlayGachaSeriesId = Convert.ToInt32(userData["bonus_play_gacha_series_id"]);
			}
			//facebook_idがから送られていれば、次回起動時使用所できるようにsetしておく
			if (userData.ContainsKey("facebook_id")) {
				// A non-null id is saved in SessionData so it is available on a later launch.
				if (null != userData["facebook_id"]){
					SessionData.Set(SessionDataKey.FACEBOOK_ID,userData["facebook_id"].ToString());
				}
			}


		}

		// Replaced on every response that carries the key, with capacity set to the array length;
		// a non-array value leaves an empty list.
		if (dic != null && dic.ContainsKey("get_coupon_data")){
			IList dtoList = dic["get_coupon_data"] as IList;
			mGetCouponInfoList = new List<GetCouponInfoDto>(null != dtoList ? dtoList.Count : 0);
			if (null != dtoList){
				foreach (IDictionary<string,object> dto in dtoList){
					mGetCouponInfoList.Add(new GetCouponInfoDto(dto));
				}
			}
		}

    }

	//クーポン
	private static IList<GetCouponInfoDto> mGetCouponInfoList = new List<GetCouponInfoDto>();
	public static IList<GetCouponInfoDto> GetCouponInfoList{ get{return mGetCouponInfoList;} }
	/// <summary>
	/// Swaps in a fresh empty list instead of clearing the old one, so a list a caller still holds
	/// keeps its items.
	/// </summary>
	public static void ResetGetCouponInfoList(){ mGetCouponInfoList = new List<GetCouponInfoDto>(); }


	/// <summary>
	/// チュートリアル.
	/// </summary>
	// サーバから来た全部。
	private static List<UTutorialDto> tutorialList;
	/// <summary>
	/// Created on first read so callers never see null, even before any response.
	/// </summary>
	public static List<UTutorialDto> TutorialList{
		get{
			if (null == tutorialList){
				tutorialList = new List<UTutorialDto>();
			}
			return tutorialList;
		}
	}
	/// <summary>
	/// Defaults to true, meaning show. If several entries match, the last one decides: DisplayFlag
	/// 0 gives true and any other value gives false.
	/// </summary>
	public static bool GetDtoTutoriaDisplay(TutorialType tutorialId,int titleId = 0)
	{
		int tId = (int)tutorialId;
		bool isDisplay = true;
		foreach(UTutorialDto tempUTutDto in TutorialList){
			if (tempUTutDto.TutorialId == tId  && tempUTutDto.TitleId == titleId)
			{
				isDisplay = (tempUTutDto.DisplayFlag==0)?true:false;
			}
		}
		return isDisplay;
	}

	/// <summary>
	/// Returns a new default DTO when nothing matches. If several match, the last one is returned.
	/// </summary>
	public static UTutorialDto GetDtoTutoria(TutorialType tutorialId,int titleId = 0)
	{
		int tId = (int)tutorialId;
		UTutorialDto createDto = new UTutorialDto();
		foreach(UTutorialDto tempUTutDto in TutorialList){
			if (tempUTutDto.TutorialId == tId && tempUTutDto.TitleId == titleId)
			{
				createDto = tempUTutDto;
			}
		}
		return createDto;
	}


	/// <summary>
	/// Returns default(DateTime) when the title is missing. Otherwise the stored string is parsed
	/// with DateTime.Parse using the current culture.
	/// </summary>
	public static DateTime GetShowTutorialTitleDate(int titleId)
	{
		DateTime td = new DateTime();
		if (null != showTutorialTitleList && showTutorialTitleList.Count != 0)
		{
			if (showTutorialTitleList.ContainsKey(titleId.ToString()))
			{
				string date = (string)showTutorialTitleList[titleId.ToString()];
				td = DateTime.Parse(date);
			}
		}
		return td;
	}
	//投票イベント中：チュートリアル表示フラグ
	public static List<UVoteTutorialDto> VoteTutorialList{
		get{
			if (null == voteTutorialList){
				voteTutorialList = new List<UVoteTutorialDto>();
			}
			return voteTutorialList;
		}
	}
	/// <summary>
	/// Any stored record for this vote and tutorial means it was already shown, so the result is
	/// false; no matching record returns true.
	/// </summary>
	public static bool GetDtoVoteTutoriaDisplay(int voteId ,VoteTutorialType tutorialId)
	{
		int tId = (int)tutorialId;
		bool isDisplay = true;
		foreach (UVoteTutorialDto dto in VoteTutorialList){
			if (dto.VoteId == voteId && dto.TutorialId == tId ) {
				isDisplay = false;
			}
		}
		return isDisplay;
	}


	/// <summary>
	/// Looks only at the latest purchaseTitleDic, so titles that remain only in purchaseTitleList
	/// count as not purchased here.
	/// </summary>
	public static bool isTitlePurchase(int titleId)
	{
		bool flag = false;
		if (null != purchaseTitleDic && purchaseTitleDic.Count != 0){
			flag = purchaseTitleDic.ContainsKey(titleId.ToString());
		} else {
			flag = false;
		}

		return flag;
	}

	/// <summary>
	/// True if either the gstory list or the title dictionary holds any entry.
	/// </summary>
	public static bool isPurchase()
	{
		if (null != purchaseGstoryList && purchaseGstoryList.Count != 0 || null != purchaseTitleDic && purchaseTitleDic.Count != 0){
			return true;
		}
		return false;
	}

	public static bool isGstoryPurchase(int gstoryId)
	{
		bool flag = false;

		if (null != purchaseGstoryList && purchaseGstoryList.Count != 0){
			flag = purchaseGstoryList.Contains(gstoryId);
		} else {
			flag = false;
		}

		return flag;
	}

	/// <summary>
	/// Gstory_id のタイムセールの有無
	/// </summary>
	/// <returns><c>true</c> 対象作品はセール中, <c>false</c> otherwise.</returns>
	/// <param name="gstoryId">Gstory identifier.</param>
	public static bool isGstoryTimeSale(int gstoryId){
		bool flag = false;
		if (null != timeSaleItem && timeSaleItem.Count != 0){
			foreach (UTimeSaleDto dto in timeSaleItem){
				if(dto.GStoryId == gstoryId){
					flag = true;
					break;
				}
			}
		} else {
			flag = false;
		}

		return flag;
	}


	/// <summary>
	/// Gstory_id のタイムセール価格
	/// </summary>
	/// <returns>The gstory time sale.</returns>
	/// <param name="gstoryId">Gstory identifier.</param>
	public static int GetTimeSalePoint(int gstoryId){
		// Returns the sale price of the first matching entry, or 0 when the gstory is not on sale.
		if (null != timeSaleItem && timeSaleItem.Count != 0){
			foreach (UTimeSaleDto dto in timeSaleItem){
				if(dto.GStoryId == gstoryId){
					return dto.SalePoint;
				}
			}
		}
		return 0;
	}


	public static bool isGstoryContinue(int gstoryId)
	{
		bool flag = false;
		
		if (null != gstoryContinueScenarioList && gstoryContinueScenarioList.Count != 0){
			flag = gstoryContinueScenarioList.ContainsKey(gstoryId.ToString());
		} else {
			flag = false;
		}
		
		return flag;
	}

	/// <summary>
	/// 0 means there is no saved position, because the lookup runs only after isGstoryContinue
	/// confirms the key.
	/// </summary>
	public static int GetGstoryContinueScenario(int gstoryId)
	{
		if (!isGstoryContinue(gstoryId)){
			return 0;
		}
		
		int scenarioOrder = Convert.ToInt32(gstoryContinueScenarioList[gstoryId.ToString()]);
		
		return scenarioOrder;
	}

	public static bool isTitleContinue(int titleId)
	{
		bool flag = false;
		
		if (null != titleContinueScenarioList && titleContinueScenarioList.Count != 0){
			flag = titleContinueScenarioList.ContainsKey(titleId.ToString());
		} else {
			flag = false;
		}
		
		return flag;
	}

    /// <summary>
    /// 前回読んでいた物語のルートIDの取得
    /// </summary>
    /// <returns></returns>
	public static int GetTitleContinueScenario(int titleId)
	{
		// 0 when the title has no entry in the scenario map.
		if (!isTitleContinue(titleId)){
			return 0;
		}	
		int scenarioOrder = Convert.ToInt32(titleContinueScenarioList[titleId.ToString()]);
		
		return scenarioOrder;
	}

	public static int GetTitleContinueGstory(int titleId)
	{
		// The guard checks titleContinueGstoryList itself, so the indexer below always finds the
		// key.
		if (!isTitleGstoryContinue(titleId)){
			return 0;
		}
		
		int gstoryId = Convert.ToInt32(titleContinueGstoryList[titleId.ToString()]);
		
		return gstoryId;
	}

	public static bool isTitleGstoryContinue(int titleId)
	{
		bool flag = false;
		
		if (null != titleContinueGstoryList && titleContinueGstoryList.Count != 0){
			flag = titleContinueGstoryList.ContainsKey(titleId.ToString());
		} else {
			flag = false;
		}
		
		return flag;
	}

	public static int GetTitleContinueStoryTypeId(int titleId)
	{
		// Presence is checked in titleContinueScenarioList, while the value comes from
		// titleContinueStoryTypeList under the same title key.
		if (!isTitleContinue(titleId)){
			return 0;
		}	
		int typeId = Convert.ToInt32(titleContinueStoryTypeList[titleId.ToString()]);
		
		return typeId;
	}

	public static int GetTitleContinueChapterStoryTypeId(int titleId)
	{
		// Presence is checked in the scenario map and the value is read from the chapter story
		// type map.
		if (!isTitleContinue(titleId)){
			return 0;
		}	
		int typeId = Convert.ToInt32(titleContinueChapterStoryTypeList[titleId.ToString()]);
		
		return typeId;
	}

	public static int GetGstoryContinueChapterStoryType(int gstoryId)
	{
		// Unlike the title getters, this one checks its own map for the key, and returns 0 for an
		// empty map or an unknown id.
		if (null == gstoryContinueChapterStoryTypeList || gstoryContinueChapterStoryTypeList.Count == 0){
			return 0;
		}
		if (!gstoryContinueChapterStoryTypeList.ContainsKey(gstoryId.ToString())) {
			return 0;
		}
		
		int typeId = Convert.ToInt32(gstoryContinueChapterStoryTypeList[gstoryId.ToString()]);
		
		return typeId;
	}

	public static string GetContinueScenarioName(int titleId)
	{
		// Returns empty unless the title has a saved scenario and the name map holds a non-null
		// value for it.
		if (!isTitleContinue(titleId) || null == titleContinueScenarioNameList || titleContinueScenarioNameList.Count == 0){
			return string.Empty;
		}
		string name;
		if (titleContinueScenarioNameList.ContainsKey(titleId.ToString()) && titleContinueScenarioNameList[titleId.ToString()] != null){
			name = titleContinueScenarioNameList[titleId.ToString()].ToString();
		}else {
			name = string.Empty;
		}
		
		return name;
	}

    public static bool isFavoriteTitle(int titleid)
    {
        bool flag = false;

		if (null != titleFavoriteList && titleFavoriteList.Count != 0){
			flag = titleFavoriteList.ContainsKey(titleid.ToString());
        } else {
            flag = false;
        }

        return flag;
    }

	public static int GetFavoriteFlag(int titleId)
	{
		// 0 for titles with no entry. Otherwise the stored flag is returned as sent, which may
		// itself be 0.
		if (!isFavoriteTitle(titleId)){
			return 0;
		}
		
		int flag = Convert.ToInt32(titleFavoriteList[titleId.ToString()]);
		
		return flag;
	}

	private static List<UPushNoticeDto> pushNoticeList;

	public static List<UPushNoticeDto> PushNoticeList
	{
		get{
			if (null == pushNoticeList){
				pushNoticeList = new List<UPushNoticeDto>();
			}
			return pushNoticeList;
		}
	}

	private static List<UTimeSaleDto>　timeSaleItem;

	public static List<UTimeSaleDto> TimeSaleGstoryList
	{
		get{
			if (null == timeSaleItem){
				timeSaleItem = new List<UTimeSaleDto>();
			}
			return timeSaleItem;
		}
	}


	/// <summary>
	/// Returns the first notice for the title whatever its type, or null when none exists.
	/// </summary>
	public static UPushNoticeDto GetDtoTitleNotification(int titleId)
	{
		// サーバから来たノチフィケーション情報から、目当てのものが見つかったら、それを使う。
		foreach(UPushNoticeDto localDto in PushNoticeList){
			if (localDto.TitleId == titleId){
				return localDto;
			}
		}
		// サーバから来たノチフィケーション情報ここまで
		return null;
	}

	/// <summary>
	///　通知ディフォルト　0のまま設定する
	/// </summary>
	public static bool pushFlag(int type = 0) {
		// With type 0, true if any notice is not ignored; otherwise only notices of that type
		// count. A null or empty list gives false.
		if (null == pushNoticeList) {
			return false;
		}
		foreach(UPushNoticeDto localDto in pushNoticeList){
			if (type == 0) {
				if (localDto.IgnorePushFlag == 0){
					return true;
				}
			} else if (localDto.PushNoticeType == type && localDto.IgnorePushFlag == 0){
				return true;
			}
		}
		return false;
	}

	//--------------------
	// User data
	//--------------------
	public static string lastName = string.Empty;
	public static string firstName = string.Empty;
	public static string nickName = string.Empty;
	public static int birthDay = 0;
	public static int freePoint = 0;
	public static int chargePoint = 0;
	public static bool saleFlag = false;
	public static int freeHeart = 0;
	public static int chargeHeart = 0;
	public static List<int> purchaseTitleList = new List<int>();
	private static List<string> enableSubscription = new List<string>();
	private static int subscriptionContinuedMonths = 0;
	private static int memberStoryTicket = 0;
	private static int idfvDifferenceFlag = 0;
	private static List<int> purchaseGstoryList = new List<int>();
	public static int userInstallType = 0;
	/// <summary>
	/// Starts at 1 rather than 0 and keeps that value until a response carries "player_type".
	/// </summary>
	public static int playerType = 1;
	private static bool passwordRegistFlag = false;
	public static string freePointInvalidDate = string.Empty;
	public static int freePointInvalidCount = 0;
	public static string freeHeartInvalidDate = string.Empty;
	public static int freeHeartInvalidCount = 0;
	public static string presentLatestDate = string.Empty;
	public static string couponLatestDate = string.Empty;
	private static int rouletteRemainingCount = 0;
	private static int bonusPlayGachaSeriesId = 0;
	private static int resumeStoryType = 0;
	private static int resumeChapterStoryType = 0;

}
