/*
 * Defines string constants that name stored preference entries, plus one shared list that groups
 * sixteen of them. Most keys are fixed strings whose text matches the constant's name. Several
 * others are composite-format templates with {0} or {1} placeholders, and each argument passed
 * when formatting yields a separate key. SavePrefsKeyList refers to the constants by name, so it
 * always holds their current text.
 */
using System.Collections.Generic;

/// <summary>
/// The string values, not the constant names, are the actual keys. Changing a value means an entry
/// stored under the old text is no longer found under the new one. Renaming a constant leaves the
/// key text unchanged.
/// </summary>
public class PrefsDataKey {
	public  const string CHECK_MASTER_DATETIME = "CHECK_MASTER_DATETIME";
	public  const string CHECK_HOME_DATETIME = "CHECK_HOME_DATETIME";
	public  const string RECCOMEND_DATA = "RECCOMEND_DATA";
	public  const string RECCOMEND_NOT_BUY_DATA = "RECCOMEND_NOT_BUY_DATA";
	public  const string TITLE_SEARCH_WORD = "TITLE_SEARCH_WORD";
	public  const string STORY_CLEAR_COUNT = "STORY_CLEAR_COUNT";
	public  const string NEW_DISPLAY_NEWS = "NEW_DISPLAY_NEWS";
	public  const string NEW_DISPLAY_ENQUETE = "NEW_DISPLAY_ENQUETE";
	public  const string NEW_DISPLAY_CAMPAIGN = "NEW_DISPLAY_CAMPAIGN";
	public  const string POLICY_VERSION = "POLICY_VERSION";
	public  const string BIRTHDAY_CAUTION_POPUP_FLAG = "BIRTHDAY_CAUTION_POPUP_FLAG";
	public  const string BULK_DOWNLOAD_DATA = "BULK_DOWNLOAD_DATA";
	public  const string SUBSCRIPTION_MONTH_CHECK = "SUBSCRIPTION_MONTH_CHECK";
	public  const string FIRST_PURCHASED_FLAG = "FIRST_PURCHASED_FLAG";
	public  const string FIRST_PURCHASED_SUBSCRIBE_FLAG = "FIRST_PURCHASED_SUBSCRIBE_FLAG";
	/// <summary>
	/// This is a template, not a finished key. Formatted with string.Format and an argument of 5,
	/// it becomes "STARTUP_POPUP_DATA_5", so each argument gets its own entry.
	/// </summary>
	public  const string STARTUP_POPUP_DATA = "STARTUP_POPUP_DATA_{0}";
	/// <summary>
	/// Takes two arguments: string.Format(TITLE_SORT_FLAG, 12, 2) gives "TITLE_SORT_FLAG_12_TAB_2".
	/// Leaving out the second argument makes string.Format throw a FormatException.
	/// </summary>
	public  const string TITLE_SORT_FLAG = "TITLE_SORT_FLAG_{0}_TAB_{1}";
	public  const string RESUME_STORY_ID = "RESUME_STORY_ID";
	public  const string RESUME_TITLE_ID = "RESUME_TITLE_ID";
	public  const string RESUME_SCENARIO_ID = "RESUME_SCENARIO_ID";
	public  const string RESUME_TYPE_ID = "RESUME_TYPE_ID";
	public  const string RESUME_CHAPTER_TYPE_ID = "RESUME_CHAPTER_TYPE_ID";
	public  const string BOOKSHELF_SELECT_TAB = "BOOKSHELF_SELECT_TAB";
	public  const string VOTEOFFICE_SELECT_TAB = "VOTEOFFICE_SELECT_TAB";
	public  const string VOTEOFFICE_SELECT_MENU_SORT_MULTI = "VOTEOFFICE_SELECT_MENU_SORT_MULTI";
	public  const string VOTEOFFICE_SELECT_MENU_SORT_GROUP = "VOTEOFFICE_SELECT_MENU_SORT_GROUP";
	public  const string VOTEOFFICE_SELECT_GROUP_SORT = "VOTEOFFICE_SELECT_GROUP_SORT";
	public  const string VOTEOFFICE_POPUP_TITLE_SORT_MULTI = "VOTEOFFICE_POPUP_TITLE_SORT_MULTI";
	public  const string VOTEOFFICE_POPUP_TITLE_SORT_GROUP = "VOTEOFFICE_POPUP_TITLE_SORT_GROUP";
	public  const string VOTERANKING_SELECT_TAB = "VOTERANKING_SELECT_TAB";
	public  const string VOTERANKING_SELECT_GROUP_SORT = "VOTERANKING_SELECT_GROUP_SORT";
	public  const string VOTE_ID = "VOTE_ID";
	public  const string NEW_DISPLAY_LIMITED_CHALLENGE = "NEW_DISPLAY_LIMITED_CHALLENGE";
	public  const string NEW_DISPLAY_NORMAL_CHALLENGE = "NEW_DISPLAY_NORMAL_CHALLENGE";
	public  const string FOOTER_INFO_BADGE_FLAG = "FOOTER_INFO_BADGE_FLAG";
	public  const string PRESENT_BOX_LATEST_DATE = "PRESENT_BOX_LATEST_DATE";
	public  const string CAMPAIGN_RECIEVE_ITEM_LATEST_DATE = "CAMPAIGN_RECIEVE_ITEM_LATEST_DATE";
	public  const string GIFT_ITEM_LATEST_DATE = "GIFT_ITEM_LATEST_DATE";
	/// <summary>
	/// A one-argument template whose prefix is different from CAMPAIGN_RECIEVE_ITEM_LATEST_DATE.
	/// Formatted keys from this template therefore never match that fixed key.
	/// </summary>
	public  const string CAMPAIGN_RECIEVE_ITME_TITLE_LATEST_DATE = "CAMPAIGN_RECIEVE_ITME_TITLE_LATEST_DATE_{0}";
	public  const string LIMITED_ITEM_BEGINNER = "LIMITED_ITEM_BEGINNER";
	public  const string FOOTER_INFO_NEWS_POPUP_FLAG = "FOOTER_INFO_NEWS_POPUP_FLAG";
	public  const string FOOTER_INFO_BADGE_DATE = "FOOTER_INFO_BADGE_DATE";
	public  const string CHALLENGE_START_DATE = "CHALLENGE_START_DATE";
	public  const string OPEN_CAMPAING_TITLE_ID = "OPEN_CAMPAING_TITLE_ID_{0}";
	public  const string TRANSFER_REMIND_REFERENCE_DATE = "TRANSFER_REMIND_REFERENCE_DATE";
	public  const string TRANSFER_REMIND_GSTORY_FLAG = "TRANSFER_REMIND_GSTORY_FLAG";
	public  const string CHAT_STORY_SCENARIO_ID = "CHAT_STORY_SCENARIO_ID";
	public  const string CHAT_STORY_COMMENT_COUNT = "CHAT_STORY_COMMENT_COUNT";
	public  const string COMIC_STORY_TUTORIAL = "COMIC_STORY_TUTORIAL";
	public  const string GACHA_EVENT_SKIP_EFFECT = "GACHA_EVENT_SKIP_EFFECT";
	public  const string GACHA_EVENT_LIST_ACTIVE_NEW = "GACHA_EVENT_LIST_ACTIVE_NEW_{0}";
	public  const string GACHA_EVENT_ITEM_DETAIL_TAP = "GACHA_EVENT_ITEM_DETAIL_TAP_{0}";
	public  const string GACHA_EVENT_COMPLETE_EFFECT = "GACHA_EVENT_COMPLETE_EFFECT_{0}";
	public  const string GACHA_EVENT_COMPLETE_PANEL_TWEEN = "GACHA_EVENT_COMPLETE_PANEL_TWEEN_{0}";
	/// <summary>
	/// The text ends in POPUP_FLAG_{0}, not POPUP_STATUS, so searches by key text must use the
	/// value shown here. It is a template, and formatting with 3 gives
	/// "MYROOM_ENTRANCE_POPUP_FLAG_3".
	/// </summary>
	public  const string MYROOM_ENTRANCE_POPUP_STATUS = "MYROOM_ENTRANCE_POPUP_FLAG_{0}";
	public  const string MYROOM_TRIAL_END_HOME_POPUP_FLAG= "MYROOM_TRIAL_END_HOME_POPUP_FLAG";
	public  const string REWARD_ROULETTE_DATE = "REWARD_ROULETTE_DATE";
	public  const string REWARD_ROULETTE_POPUP_FLAG = "REWARD_ROULETTE_POPUP_FLAG";
	public  const string READING_STORY_FLAG = "READING_STORY_FLAG";
	public const string ENDOFBREAK_FIRST_NOTICE_FLAG = "ENDOFBREAK_FIRST_NOTICE_FLAG";
	public const string PREFS_SAVE_JSON_FILE_REMAKE_FLAG = "PREFS_SAVE_JSON_FILE_REMAKE_FLAG";
	public const string PROFILE_BIRTHDAY_FLAG = "PROFILE_BIRTHDAY_FLAG";
	public const string SCORE_CLEAR_NOTICE_FLAG = "SCORE_CLEAR_NOTICE_FLAG";
	public const string MYROOM_FIRST_FLAG = "MYROOM_FIRST_FLAG";
	public const string PROFILE_FIRST_FLAG = "PROFILE_FIRST_FLAG";
	public const string FREE_GACHA_START_DATE = "FREE_GACHA_START_DATE";
	public const string GACHA_EVENT_LIST_FREE_GACHA_START_DATE = "GACHA_EVENT_LIST_FREE_GACHA_START_DATE_{0}";
	public const string MYROOM_TRIAL_BADGE_FLAG = "MYROOM_TRIAL_BADGE_FLAG";
	public const string MYROOM_YOUR_BIRTHDAY_ID = "MYROOM_YOUR_BIRTHDAY_ID";
	public const string MYROOM_HIS_BIRTHDAY_ID = "MYROOM_HIS_BIRTHDAY_ID";
	public const string MYROOM_COMPEL_MESSAGE_ID = "MYROOM_COMPEL_MESSAGE_ID";
	public const string NEXT_FREE_STORY_DATA = "NEXT_FREE_STORY_DATA";
	public const string COUPON_LATEST_GET_DATE = "COUPON_LATEST_GET_DATE";
	public const string SELECT_COUPON_ITEM_ID = "SELECT_COUPON_ITEM_ID";
	/// <summary>
	/// Unlike the templates, this value has no placeholder and ends with a trailing underscore.
	/// Formatting it does nothing; any suffix has to be joined onto the text directly.
	/// </summary>
	public const string USER_BIRTHDAY_DATE_ = "USER_BIRTHDAY_DATE_";

	/// <summary>
	/// The readonly modifier fixes only the reference. Add, Remove or Clear on this list change it
	/// for every caller in the process. The list holds key text, including the unformatted
	/// MYROOM_ENTRANCE_POPUP_STATUS template. An equality check such as Contains finds
	/// "MYROOM_ENTRANCE_POPUP_FLAG_{0}" but not a formatted key like
	/// "MYROOM_ENTRANCE_POPUP_FLAG_3".
	/// </summary>
	public static readonly List<string> SavePrefsKeyList = new List<string>(){
		POLICY_VERSION,
		BULK_DOWNLOAD_DATA,
		SUBSCRIPTION_MONTH_CHECK,
		FIRST_PURCHASED_FLAG,
		FIRST_PURCHASED_SUBSCRIBE_FLAG,
		RESUME_STORY_ID,
		RESUME_TITLE_ID,
		RESUME_SCENARIO_ID,
		RESUME_TYPE_ID,
		RESUME_CHAPTER_TYPE_ID,
		CHAT_STORY_SCENARIO_ID,
		CHAT_STORY_COMMENT_COUNT,
		MYROOM_ENTRANCE_POPUP_STATUS,
		READING_STORY_FLAG,
		ENDOFBREAK_FIRST_NOTICE_FLAG,
		PREFS_SAVE_JSON_FILE_REMAKE_FLAG
	};
}
