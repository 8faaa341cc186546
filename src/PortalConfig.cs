/*
 * Holds the app's fixed settings: identifiers and versions, root-relative paths for web pages and
 * API calls, prefab and image paths, script path templates, colors, and two enums used for local
 * push notifications. Nothing here runs logic; other code reads these members directly. Entries
 * with {0}-style placeholders are templates that must be filled with string.Format before use. The
 * only mutable state is the static Color fields, which every reader shares. The using directive is
 * needed only for the Color type.
 */
using UnityEngine;

/// <summary>
/// Being static, the class cannot be instantiated and holds no instance state. Const members are
/// copied into the code that reads them at compile time, so code in another assembly sees a changed
/// value only after it is rebuilt.
/// </summary>
public static class PortalConfig {
	/// <summary>
	/// APP_DOMAIN is joined into URL_SCHEME below. The same domain text also appears as a literal
	/// inside BUNDLE_ID, BUNDLE_NAME and STORE_URL, and those do not follow this constant if it
	/// changes.
	/// </summary>
	public const string APP_DOMAIN           = "hykoi.en";
	public const string APP_NAME             = "Love 365";

    #region バージョン
    /// <summary>
    /// Both version values are currently the same text but are separate constants, so editing one
    /// leaves the other unchanged.
    /// </summary>
    public const string BUNDLE_VERSION = "4.9";
    public const string BUNDLE_VERSION_SHORT = "4.9";
    /// <summary>
    /// Versions are kept as strings, not numbers. An ordinal string comparison would put "10.0"
    /// before "8.0", so any numeric check has to parse them first.
    /// </summary>
    public const string MIN_SYSTEM_VERSION = "8.0";
    public const string BUNDLE_ID = "com.examplestudio.hykoi.en";
    public const string BUNDLE_NAME = "com.examplestudio.hykoi.en";
    public const string CONTENTS_ID = "182";
    /// <summary>
    /// Concatenating two constants is folded at compile time, so URL_SCHEME is itself a constant
    /// and can appear wherever C# requires one, such as switch labels or attribute arguments. Its
    /// value is the fixed prefix followed directly by APP_DOMAIN.
    /// </summary>
    public const string URL_SCHEME = "com.examplestudio.g." + PortalConfig.APP_DOMAIN;
    #endregion

    /// <summary>
    /// Unlike the paths below, this is a complete absolute URL. The id in its query is a literal
    /// equal to the text of URL_SCHEME, not to BUNDLE_ID, and it does not change when either
    /// constant changes.
    /// </summary>
    public const string STORE_URL = "https://play.google.com/store/apps/details?id=com.examplestudio.g.hykoi.en";

    #region デバッグ表示用フラグ
    /// <summary>
    /// Because this is a const false, any if statement on it has a body the compiler already knows
    /// is unreachable and reports as such. Turning it on needs a rebuild of every assembly that
    /// reads it.
    /// </summary>
    public const bool DEVELOP_BUILD_FLAG = false;
    #endregion

    #region WebView
    /// <summary>
    /// Web page paths start with '/', so they are root-relative and carry no host. Placeholders are
    /// filled positionally by string.Format, which inserts values as-is without URL encoding, so a
    /// value holding '&amp;', '=' or spaces changes the query string.
    /// </summary>
    public const string WEBVIEW_HOWTOPLAY_URL = "/webview/howtoplay.php";
    public const string WEBVIEW_NEWS_TOPICS_URL = "/webview/news_topics.php";
    public const string WEBVIEW_ENQUETE_URL = "/webview/enquete.php";
    public const string WEBVIEW_SCHEDULE_URL = "/webview/schedule_list.php";
    public const string WEBVIEW_INQUIRY_URL = "/webview/inquiry.php";
    public const string WEBVIEW_POLICY_URL = "/webview/policy.php";
    public const string WEBVIEW_QUESTION_URL = "/webview/question_topics.php";
    /// <summary>
    /// Example: string.Format(WEBVIEW_TUTORIAL_URL, 3) gives "/webview/tutorial.php?c=3".
    /// </summary>
    public const string WEBVIEW_TUTORIAL_URL = "/webview/tutorial.php?c={0}";
    public const string WEBVIEW_VIP_URL = "/webview/vip_page.php";
    /// <summary>
    /// The tf value is fixed in the text and only tid comes from the caller as {0}. string.Format
    /// ignores extra arguments but throws FormatException when an index has no argument.
    /// </summary>
    public const string WEBVIEW_COMMON_TITLE = "/webview/common_title.php?tf=52cGl1bGVfZ3VoZGU&tid={0}";
    public const string WEBVIEW_SPECIAL_ITEM_URL = "/webview/special_item.php?g={0}";
    public const string WEBVIEW_CAMPAIGN_ITEM = "/webview/campaign_item.php?ca={0}";
    public const string WEBVIEW_CALBEZO_TRANSFER = "/webview/calbezo_transfer/input.php";
    /// <summary>
    /// This template leaves tf open as {0}. WEBVIEW_SPECIAL_THANKS on the next line is the same
    /// page with tf already written in, so formatting this template with that key yields the
    /// identical string.
    /// </summary>
    public const string WEBVIEW_COMMON_TUTORIAL = "/webview/common.php?tf={0}";
    public const string WEBVIEW_SPECIAL_THANKS = "/webview/common.php?tf=82c3BlY2lhbF.1ZGFuZ3M";
    /// <summary>
    /// Arguments go in the order vote, then tf, matching indices {0} and {1}.
    /// </summary>
    public const string WEBVIEW_COMMON_VOTE = "/webview/vote_event/vote_common.php?vote={0}&tf={1}";
    public const string WEBVIEW_VOTE_NEWS_TOPICS = "/webview/vote_event/vote_topics.php?vote={0}";
    public const string WEBVIEW_VOTE_HISTORY = "/webview/vote_event/vote_history.php?vote={0}";
    public const string WEBVIEW_VOTE_TICKET_HISTORY = "/webview/vote_event/vote_ticket_history.php?vote={0}";
    /// <summary>
    /// Six placeholders, filled in the order gacha, tf, gacha_image, n, r, sr. Passing only five
    /// arguments makes string.Format throw FormatException because {5} has nothing to bind to.
    /// </summary>
    public const string WEBVIEW_COMMON_GACHA = "/webview/gacha_event/gacha_event_common.php?gacha={0}&tf={1}&gacha_image={2}&n={3}&r={4}&sr={5}";
    /// <summary>
    /// This page fixes tf in the text, so gacha_image, n, r and sr move down to {0}–{3}. The
    /// argument list built for WEBVIEW_COMMON_GACHA cannot be passed here unchanged.
    /// </summary>
    public const string WEBVIEW_GACHA_RATE = "/webview/common.php?tf=51Z2EiaGEfdmE1ZR&gacha_image={0}&n={1}&r={2}&sr={3}";
    /// <summary>
    /// Help page template with tf as {0}. WEBVIEW_HOME_DAILY_FREE_HELP and
    /// WEBVIEW_MYROOM_NOTICE_HELP below point at the same page with tf already filled in.
    /// </summary>
    public const string WEBVIEW_HELP_INFO = "/webview/help_info.php?tf={0}";
    public const string WEBVIEW_MYROOM_SCORE_HISTORY = "/webview/myroom_score_history.php?charaid={0}";
    public const string WEBVIEW_HOME_DAILY_FREE_HELP = "/webview/help_info.php?tf=70ZHFpbGleZmJlZV9oZXxw";
    public const string WEBVIEW_MYROOM_NOTICE_HELP = "/webview/help_info.php?tf=91cnlxX25vcGljZV90cXRvdnlhbA";
    public const string WEBVIEW_GIFT_HELP_URL = "/webview/gift_help.php";
    public const string WEBVIEW_VOTE_SCENE_EVENT = "/webview/vote_event/event_info.php?vote={0}";
    public const string WEBVIEW_BIRTHDAY_CAUTION = "/webview/birthday_caution.php";
    #endregion


    #region API
    /// <summary>
    /// API paths are root-relative under /api/ and carry no placeholders, except SUPPORT_URL at the
    /// end of this region. Any request data therefore has to travel outside these strings.
    /// </summary>
    public const string API_GET_ADVERTISEMENT = "/api/get_advertisement_api.php";
    public const string API_GET_BOOKSHELF = "/api/bookshelf_api.php";
    public const string API_GET_BOOKSHELF_PURCHASED = "/api/bookshelf_purchased_api.php";
    public const string API_GET_MASTER_CHECK = "/api/top_api.php";
    public const string API_GET_COMMON_USER = "/api/user_api.php";
    public const string API_GET_EXCHANGE_ITEM = "/api/get_exchange_item_api.php";
    public const string API_GET_HOME_USER_CHECK = "/api/home_user_check_api.php";
    public const string API_GET_HOME = "/api/home_common_api.php";
    public const string API_GET_HOME_CHECK = "/api/home_check_api.php";
    public const string API_GET_HOME_CAPTION = "/api/home_caption_api.php";
    public const string API_GET_RANKING_TAB = "/api/home_ranking_api.php";
    public const string API_GET_MYPAGE = "/api/get_mypage_api.php";
    public const string API_TITLE_TOP = "/api/title_top_api.php";
    public const string API_GET_SUBSCRIPTION_STORY_HISTORY = "/api/get_subscription_history_api.php";
    public const string API_GET_POINT_HISTORY = "/api/get_point_history_api.php";
    public const string API_GET_HEART_HISTORY = "/api/get_heart_history_api.php";
    public const string API_GET_UNLIMITED_TIKCET_HISTORY = "/api/get_unlimited_ticket_history_api.php";
    public const string API_GET_POLICY = "/api/get_policy_api.php";
    public const string API_GET_PRIVACY_POLICY = "/api/get_privacy_policy_api.php";
    public const string API_GET_INITIAL_POLICY = "/api/get_initial_policy_api.php";
    public const string API_GET_INITIAL_PRIVACY_POLICY = "/api/get_initial_privacy_policy_api.php";
    public const string API_GET_RECOMMEND_FREE = "/api/get_recommend_free_api.php";
    public const string API_GET_RECOMMEND = "/api/get_recommend_api.php";
    public const string API_GET_SHOP = "/api/get_shop_api.php";
    public const string API_GET_SCRIPT = "/api/get_script_api.php";
    public const string API_GET_USER_TRANSFER_STATUS = "/api/get_user_transfer_status_api.php";
    public const string API_GET_UNLIMITED_TICKET_STORY_LIST = "/api/get_unlimited_ticket_story_list_api.php";
    public const string API_IDFV_UPDATE = "/api/idfv_update_api.php";
    public const string API_ILLEGAL_UPDATE = "/api/illegal_update_api.php";
    public const string API_POST_COMPEL_MESSAGE = "/api/post_compel_message_api.php";
    public const string API_POST_EXCHANGE_ITEM = "/api/post_exchange_item_api.php";
    public const string API_POST_NOTIFICATION = "/api/post_notification_api.php";
    public const string API_POST_PROFILE = "/api/post_profile_api.php";
    public const string API_USER_RESTORE = "/api/user_restore_api.php";
    public const string API_GET_USER_RESTORE_INFO = "/api/get_user_restore_info_api.php";
    public const string API_STORY_DETAIL = "/api/story_detail_api.php";
    public const string API_STORY_END = "/api/story_end_api.php";
    public const string API_STORY_END_NEXT_DETAIL = "/api/story_end_next_detail_api.php";
    public const string API_TITLE_FAVORITE = "/api/title_favorite_api.php";
    public const string API_STORY_FAVORITE = "/api/story_favorite_api.php";
    public const string API_STORY_RATING_REGIST = "/api/story_rating_regist_api.php";
    public const string API_STORY_START = "/api/story_start_api.php";
    public const string API_STORY_PAIDSELECT_SELECTED = "/api/story_choice_answer_api.php";
    public const string API_STORY_LIST = "/api/story_list_api.php";
    public const string API_TUTORIAL_REGIST = "/api/tutorial_regist_api.php";
    public const string API_GET_STORY_SCRIPT_LIST_API = "/api/get_script_list_api.php";
    public const string API_GET_EXCHANGE_ITEM_ID = "/api/get_exchange_item_id_api.php";
    public const string API_POST_TICKET_USE = "/api/post_ticket_use_api.php";
    public const string API_GET_TUTORIAL_TITLE_LIST_API = "/api/get_tutorial_title_list_api.php";
    public const string API_GET_DAILY_FREE_DETAIL = "/api/get_daily_free_detail_api.php";
    public const string API_STORY_END_DAILY_FREE = "/api/story_end_daily_free_api.php";
    public const string API_DAILY_FREE_GET_EXCHANGE = "/api/get_daily_free_heart_exchange_api.php";
    public const string API_DAILY_FREE_USE_EXCHANGE = "/api/use_daily_free_heart_exchange_api.php";
    public const string API_GET_UNLIMITED_TICKET_UPDATE = "/api/get_unlimited_ticket_update_api.php";
    public const string API_GET_CAMPAIGN = "/api/get_campaign_api.php";
    public const string API_GET_CAMPAIGN_TITLE = "/api/get_campaign_title_api.php";
    public const string API_GET_COUPON_DETAIL = "/api/get_coupon_detail_api.php";
    public const string API_GET_COUPON_LIST = "/api/get_coupon_list_api.php";
    public const string API_GIFT_BOX_STOCK_RECEIVE = "/api/stock_receive_api.php";
    public const string API_SEARCH_TAGS = "/api/get_search_tags_api.php";
    public const string API_SEARCH_RESULT = "/api/get_search_result_api.php";
    public const string API_GET_CHALLENGE_LIST = "/api/get_challenge_list_api.php";
    public const string API_GET_CLEAR_CHALLENGE_LIST = "/api/get_clear_challenge_list_api.php";
    public const string API_CHECK_CHALLENGE = "/api/check_challenge_api.php";
    public const string API_GET_TITLE_RECOMMEND = "/api/get_title_recommend_api.php";
    public const string API_GET_PUSH_NOTICE_DETAIL = "/api/get_push_notice_detail_api.php";
    public const string API_PUSH_RESIST = "/api/push_regist_api.php";
    public const string API_POST_PUSH_LOG = "/api/push_log_call_api.php";
    public const string API_ALBUM_TITLE_LIST = "/api/get_title_id_list_owns_album_api.php";
    public const string API_POST_BONUS_CHANCE_REJECT = "/api/post_bonus_chance_reject_api.php";
    public const string API_ALBUM_LIST = "/api/get_album_list_by_title_api.php";
    public const string API_SKIN = "/api/get_skin_api.php";
    public const string API_COMEBACK_BONUS_REGIST = "/api/comeback_bonus_regist_api.php";
    public const string API_EVENT_LOG = "/api/event_log_api.php";
    public const string API_MYROOM_TOP = "/api/myroom_top_api.php";
    public const string API_MYROOM_CHARA_LIST = "/api/myroom_chara_list_api.php";
    public const string API_MYROOM_CHARA_RELEASE = "/api/myroom_chara_release_api.php";
    public const string API_MYROOM_SETTING = "/api/myroom_setting_api.php";
    public const string API_MYROOM_COOFEE_CHECK = "/api/myroom_coffee_check_api.php";
    public const string API_MYROOM_COOFEE_USE = "/api/myroom_coffee_use_api.php";
    public const string API_MYROOM_APPEAL = "/api/myroom_appeal_api.php";
    public const string API_MYROOM_MEMORY = "/api/myroom_memory_api.php";
    public const string API_MYROOM_CLOSET = "/api/myroom_closet_api.php";
    public const string API_MYROOM_BONUS_CHANCE = "/api/myroom_bonus_chance_api.php";
    public const string API_GACHA_PLAY = "/api/gacha_play_api.php";
    /// <summary>
    /// This path and API_GET_GIFT_USER_INFO do not end in "_api.php" like most others here, so a
    /// path cannot be rebuilt from a constant's name.
    /// </summary>
    public const string API_GACHA_BACK_NUMBER = "/api/gacha_back_number_release.php";
    public const string API_GACHA_LIST = "/api/gacha_list_api.php";
    public const string API_GACHA_TOP = "/api/gacha_top_api.php";
    public const string API_GACHA_ITEM_LIST = "/api/gacha_item_list_api.php";
    public const string API_GET_ITEM_DETAIL = "/api/get_item_detail_api.php";
    public const string API_GET_GIFT_USER_INFO = "/api/get_gift_user_info.php";
    public const string API_POST_GIFT = "/api/post_gift_api.php";
    public const string API_USER_TIME_SALE = "/api/user_time_sale_api.php";
    public const string API_USER_TIME_SALE_POPUP_FLAG_CHANGE = "/api/user_time_sale_popup_flag_change_api.php";
    public const string API_CHECK_USER_TRANSFER_INFO = "/api/check_user_transfer_info_api.php";
    public const string API_USER_TRANSFER_INFO_REGISTER = "/api/user_transfer_info_register_api.php";
    public const string API_USER_TRANSFER_PASSWORD_REGISTER = "/api/user_transfer_password_register_api.php";
    public const string API_GET_TIME_RELEASE_INFO = "/api/get_play_limit_release_api.php";
    public const string API_TIME_RELASE_REQUEST = "/api/post_play_limit_release_api.php";
    public const string API_TIME_RELASE_CLEAR = "/api/post_play_limit_reset_api.php";
    public const string API_REWARD_PLAY_HISOTRY = "/api/reward_play_api.php";
    public const string API_GET_ROULETTE = "/api/get_roulette_api.php";
    public const string API_GET_ROULETTE_RESULT = "/api/get_roulette_result_api.php";
    public const string API_GET_VOTE_HOME = "/api/get_vote_home_api.php";
    public const string API_GET_VOTE_RANKING = "/api/get_vote_ranking_api.php";
    public const string API_GET_VOTE_OFFICE = "/api/get_vote_office_api.php";
    public const string API_GET_VOTE_SELECT_NUMBER = "/api/get_vote_select_number_api.php";
    public const string API_GET_VOTE_CHARA_COMMENT = "/api/get_vote_chara_comment_api.php";
    public const string API_POST_VOTE_TICKET = "/api/post_vote_ticket_api.php";
    public const string API_GET_VOTE_TICKET_NUMBER = "/api/get_vote_ticket_number_api.php";
    public const string API_GET_VOTE_TICKET_CHECK = "/api/get_vote_ticket_check_api.php";
    public const string API_USE_VOTE_TICKET_EXCHANGE = "/api/use_vote_ticket_exchange_api.php";
    public const string API_REVIEW_LIST = "/api/review_list_api.php";
    public const string API_REVIEW_LIKE = "/api/review_like_api.php";
    public const string API_REVIEW_CHECK = "/api/review_check_api.php";
    public const string API_REVIEW_REGIST = "/api/review_regist_api.php";
    public const string API_REVIEW_REPORT = "/api/review_report_api.php";
    public const string API_REVIEW_SEARCH = "/api/review_search_api.php";
    public const string API_ADD_REVIEW_HISTORY = "/api/add_review_search_history_api.php";
    public const string API_BEST_STORY_REGIST = "/api/best_story_regist_api.php";
    public const string API_PROFILE_EDIT = "/api/profile_edit_api.php";
    public const string API_PROFILE_IMAGE_LIST = "/api/get_profile_image_list_api.php";
    /// <summary>
    /// Holds the same path as API_ADD_REVIEW_HISTORY, so both constants reach one endpoint. Editing
    /// either one leaves the other pointing at the old path.
    /// </summary>
    public const string API_REVIEW_HISTORY = "/api/add_review_search_history_api.php";
    /// <summary>
    /// Sits under /ggl/ instead of /api/ and takes a value as {0}, so it must go through
    /// string.Format before use.
    /// </summary>
    public const string SUPPORT_URL = "/ggl/view_inquire.php?d={0}";
    public const string API_POST_FB_INFO = "/api/post_fb_info_api.php";
    #endregion

    #region プレハブのパス
    /// <summary>
    /// Prefab paths are relative and have no file extension. Most popups sit directly in
    /// Prefabs/Popup, while feature groups use subfolders such as VoteEvent, GachaEvent, MyRoom and
    /// StoryReview.
    /// </summary>
    public const string POPUP_MESSAGE                   = "Prefabs/Popup/MessagePopup";
    public const string POPUP_MESSAGE_SMALL             = "Prefabs/Popup/MessageSmallPopup";
    public const string POPUP_WEBVIEW                   = "Prefabs/Popup/WebViewPopup";
    public const string POPUP_CAMERA                    = "Prefabs/Popup/PopupCamera";
    public const string POPUP_SHOP                      = "Prefabs/Popup/ShopPopup";
    public const string POPUP_SHOP_SMALL                = "Prefabs/Popup/ShopSmallPopup";
    public const string POPUP_SHOP_DETAIL               = "Prefabs/Popup/ShopDetailPopup";
    public const string POPUP_STORY_DETAIL              = "Prefabs/Popup/StoryDetailPopup";
    public const string POPUP_EXCHANGE                  = "Prefabs/Popup/ExchangePopup";
    public const string POPUP_REWARD                    = "Prefabs/Popup/RewardPopup";
    public const string POPUP_SKIP_EXCHANGE             = "Prefabs/Popup/SkipExchangePopup";
    public const string POPUP_GSTORY_EXCHANGE           = "Prefabs/Popup/GstoryExchangePopup";
    public const string POPUP_GSTORY_EX_TICKET          = "Prefabs/Popup/GstoryExchangeTicketPopup";
    public const string POPUP_POLICY                    = "Prefabs/Popup/PolicyPopup";
    public const string POPUP_POLICY_AGREE              = "Prefabs/Popup/PolicyAgreePopup";
    public const string POPUP_POLICY_DISAGREE           = "Prefabs/Popup/PolicyDisagreePopup";
    public const string POPUP_BIRTHDAY_CAUTION          = "Prefabs/Popup/BirthdayCautionPopup";
    public const string POPUP_STORY_CLEAR               = "Prefabs/Popup/StoryClearPopup";
    public const string POPUP_PLOFILE                   = "Prefabs/Popup/ProfilePopup";
    public const string POPUP_IMG                       = "Prefabs/Popup/ImgPopup";
    public const string POPUP_NAME_INPUT                = "Prefabs/Popup/NameInputPopup";
    public const string POPUP_ATTENTION                 = "Prefabs/Popup/AttentionPopup";
    public const string POPUP_DL_ALBUM                  = "Prefabs/Popup/AlbumDownloadPopup";
    public const string POPUP_TOUCH_VOICE               = "Prefabs/Popup/TouchVoicePopup";
    public const string POPUP_SEE_MORE                  = "Prefabs/Popup/SeeMorePopup";
    public const string POPUP_BOOKSHELF                 = "Prefabs/Popup/BookshelfPopup";
    public const string POPUP_TRANSFER                  = "Prefabs/Popup/TransferPopup";
    public const string POPUP_END_HELP                  = "Prefabs/Popup/EndHelpPopup";
    public const string POPUP_CHARA_INTRODUCTION        = "Prefabs/Popup/CharaIntroductionPopup";
    public const string POPUP_CAMPAIGN_LIST             = "Prefabs/Popup/CampaignListPopup";
    public const string POPUP_CAMPAIGN                  = "Prefabs/Popup/CampaignPopup";
    public const string POPUP_GIFT_GET                  = "Prefabs/Popup/GiftGetPopup";
    public const string POPUP_BUNDLE_DETAIL             = "Prefabs/Popup/BundleDetailPopup";
    public const string POPUP_LOGIN_BONUS               = "Prefabs/Popup/LoginBonusPopup";
    public const string POPUP_DAILY_FREE                = "Prefabs/Popup/DailyFreePopup";
    public const string POPUP_DAILY_FREE_EXCHANGE       = "Prefabs/Popup/DaiiyFreeExchangeComfirmPopup";
    public const string POPUP_RECCOMEND_DETAIL          = "Prefabs/Popup/ReccomendDetailPopup";
    public const string POPUP_HISTORY                   = "Prefabs/Popup/HistoryPopup";
    public const string POPUP_UNILIMITED_TICKET         = "Prefabs/Popup/UnlimitedTicketPopup";
    public const string POPUP_PLAY_BGM                  = "Prefabs/Popup/BgmPlayPopup";
    public const string POPUP_VOTE_TITLE_SORT           = "Prefabs/Popup/VoteEvent/VoteTitleSortPopup";
    public const string POPUP_VOTE                      = "Prefabs/Popup/VoteEvent/VotePopup";
    public const string POPUP_VOTE_CHARA_COMMENT        = "Prefabs/Popup/VoteEvent/VoteCharaCommentPopup";
    public const string POPUP_VOTE_CONFIRM              = "Prefabs/Popup/VoteEvent/VoteConfirmPopup";
    public const string POPUP_VOTE_THANKS               = "Prefabs/Popup/VoteEvent/VoteThanksPopup";
    public const string POPUP_VOTE_TICKET_EXCHANGE      = "Prefabs/Popup/VoteEvent/VoteTicketExchangePopup";
    public const string POPUP_VOTE_TICKET_EXCHANGE_CONFIRM = "Prefabs/Popup/VoteEvent/VoteTicketExchangeConfirmPopup";
    public const string POPUP_CHALLENGE                 = "Prefabs/Popup/ChallengePopup";
    public const string POPUP_THANKS_CHALLENGE          = "Prefabs/Popup/ChallengeThanksPopup";
    /// <summary>
    /// Despite its POPUP_ prefix, this prefab lives under Prefabs/Panel/Tutorial, so the prefix
    /// does not tell you the folder.
    /// </summary>
    public const string POPUP_TITLE_RECOMMEND           = "Prefabs/Panel/Tutorial/TitleRecommendPopup";
    public const string POPUP_UPDATE_MESSAGE            = "Prefabs/Popup/UpdateMessagePopup";
    public const string POPUP_NOTIFICATION_SETTING      = "Prefabs/Popup/NotificationSettingPopup";
    public const string POPUP_NOTIFICATION_GUIDE        = "Prefabs/Popup/NotificationGuidePopup";
    public const string POPUP_GACHA_PLAY_EXCHANGE       = "Prefabs/Popup/GachaEvent/GachaPlayExchangePopup";
    public const string POPUP_GACHA_RELEASE_EXCAHNGE    = "Prefabs/Popup/GachaEvent/GachaReleaseExchangePopup";
    public const string POPUP_GACHA_EVENT_RELEASE       = "Prefabs/Popup/GachaEvent/GachaEventReleasePopup";
    public const string POPUP_GACHA_ITEM_DETAIL         = "Prefabs/Popup/GachaEvent/GachaItemDetailPopup";
    public const string POPUP_GACHA_ITEM_DETAIL_NOTICE  = "Prefabs/Popup/GachaEvent/GachaItemDetailNoticePopup";
    public const string POPUP_GACHA_MULTI_RESULT        = "Prefabs/Popup/GachaEvent/GachaEventResultPopup";
    public const string POPUP_MYROOM_COFFEE             = "Prefabs/Popup/MyRoom/MyRoomCoffeePopup";
    public const string POPUP_MYROOM_COFFEE_EXCHANGE    = "Prefabs/Popup/MyRoom/MyRoomCoffeeExchangePopup";
    public const string POPUP_MYROOM_CHARA_LIST         = "Prefabs/Popup/MyRoom/MyRoomCharaListPopup";
    public const string POPUP_MYROOM_MEMORY             = "Prefabs/Popup/MyRoom/MyRoomMemoryPopup";
    public const string POPUP_MYROOM_CLOSET             = "Prefabs/Popup/MyRoom/MyRoomClosetPopup";
    public const string POPUP_MYROOM_LEVEL_UP           = "Prefabs/Popup/MyRoom/MyRoomLevelUpPopup";
    public const string POPUP_MYROOM_EXCHANGE           = "Prefabs/Popup/MyRoom/MyRoomExchangePopup";
    public const string POPUP_MYROOM_STATUS_MESSAGE_POPUP = "Prefabs/Popup/MyRoom/MyRoomStatusMessagePopup";
    public const string POPUP_MYROOM_CHARA_RELEASE      = "Prefabs/Popup/MyRoom/MyRoomCharaReleasePopup";
    public const string POPUP_MYROOM_CHARA_RELEASE_SUCCESS = "Prefabs/Popup/MyRoom/MyRoomCharaReleaseSuccessPopup";
    public const string POPUP_MYROOM_CHARA_EXCHANGE     = "Prefabs/Popup/MyRoom/MyRoomCharaExchangePopup";
    public const string POPUP_MYROOM_NOTICE             = "Prefabs/Popup/MyRoom/MyRoomNoticePopup";
    public const string POPUP_MYROOM_BONUS_CHANCE       = "Prefabs/Popup/MyRoom/MyRoomBonusChancePopup";
    public const string POPUP_MYROOM_COMPEL_MESSAGE     = "Prefabs/Popup/MyRoom/MyRoomCompelMessagePopup";
    public const string POPUP_PROFILE_EDIT              = "Prefabs/Popup/ProfileEditPopup";
    public const string POPUP_ICON_ITEM_DETAIL          = "Prefabs/Popup/IconItemDetailPopup";
    public const string POPUP_ICON_EXCHANGE_POPUP       = "Prefabs/Popup/IconItemExchangePopup";
    public const string POPUP_ALERT                     = "Prefabs/Popup/AlertPopup";
    public const string POPUP_LOGIN_BONUS_SET           = "Prefabs/Popup/LoginBonusSetPopup";
    public const string POPUP_STORY_TIME_SALE           = "Prefabs/Popup/StoryTimeSalePopup";
    public const string POPUP_COMEBACK_BONUS            = "Prefabs/Popup/ComeBackBonusPopup";
    public const string POPUP_COMEBACK_EFFECT            = "Prefabs/Popup/ComeBackEffectPopup";
    public const string POPUP_GIFT_COMPLETE             = "Prefabs/Popup/GiftCompletePopup";
    public const string POPUP_GIFT                      = "Prefabs/Popup/GiftPopup";
    public const string POPUP_ALBUM_LIST                = "Prefabs/Popup/AlbumListPopup";
    public const string POPUP_PREVIEW_ALBUM             = "Prefabs/Popup/AlbumPreviewPopup";
    public const string POPUP_STORY_REVIEW_EDIT         = "Prefabs/Popup/StoryReview/StoryReviewEditPopup";
    public const string POPUP_STORY_REVIEW_EDIT_WIDE    = "Prefabs/Popup/StoryReview/StoryReviewEditWidePopup";
    public const string POPUP_STORY_REVIEW_REPORT       = "Prefabs/Popup/StoryReview/StoryReviewReportPopup";
    public const string POPUP_STORY_REVIEW_CHECK        = "Prefabs/Popup/StoryReview/StoryReviewCheckPopup";
    public const string POPUP_STORY_REVIEW_CHECK_WIDE   = "Prefabs/Popup/StoryReview/StoryReviewCheckWidePopup";
    public const string POPUP_STORY_REVIEW_USER_PAGE    = "Prefabs/Popup/StoryReview/StoryReviewUserPagePopup";
    public const string POPUP_TRANSFER_SELECTION        = "Prefabs/Popup/TransferSelectionPopup";
    public const string POPUP_TRANSFER_FB_COMPLETE      = "Prefabs/Popup/TransferFbCompletePopup";
    public const string POPUP_TRANSFER_FB_CONFIRM       = "Prefabs/Popup/TransferFbConfirmPopup";
    public const string POPUP_TRANSFER_FB_UNLOCK_CONFIRM= "Prefabs/Popup/TransferUnlockFbConfirmPopup";

    public const string POPUP_ROULETTE                  = "Prefabs/Popup/RoulettePopup";
    public const string POPUP_ROULETTE_RESULT           = "Prefabs/Popup/RouletteResultPopup";
    public const string POPUP_COUPON_LIST               = "Prefabs/Popup/CouponListPopup";
    public const string POPUP_COUPON_DETAIL             = "Prefabs/Popup/CouponDetailPopup";
    public const string POPUP_COUPON_GET                = "Prefabs/Popup/CouponGetPopup";
    public const string POPUP_COUPON_STORY_LIST         = "Prefabs/Popup/CouponStoryListPopup";
    public const string POPUP_COUPON_LC_LIST            = "Prefabs/Popup/CouponLCListPopup";
    public const string POPUP_COUPON_GACHA_LIST         = "Prefabs/Popup/CouponGachaListPopup";
    public const string POPUP_COUPON_NEXT_STORY_LIST    = "Prefabs/Popup/CouponNextStoryListPopup";
    public const string POPUP_GSTORY_EX_COUPON          = "Prefabs/Popup/GstoryExchangeCouponPopup";
    /// <summary>
    /// PANEL_ and PREFAB_ entries share this region with the popups and use the same extension-free
    /// relative form.
    /// </summary>
    public const string PANEL_TUTORIAL_STORY            = "Prefabs/Panel/Tutorial/SelectStoryTutorialPanel";
    public const string PANEL_TUTORIAL_SPINOFF          = "Prefabs/Panel/Tutorial/TitleSpinOffTutorial";
    public const string PANEL_TUTORIAL_CHARA            = "Prefabs/Panel/Tutorial/TitleSelectCharaTutorial";
    public const string PANEL_DL_MOVIE                  = "Prefabs/Panel/DownloadMoviePanel";
    public const string PANEL_DL_STORY                  = "Prefabs/Panel/BulkStoryDownloadPanel";
    /// <summary>
    /// The five tab prefabs live in Home/Tab, while the PREFAB_HOME_LAYOUT_ entries that follow
    /// live in Home/Layout.
    /// </summary>
    public const string PREFAB_HOME_SEARCH              = "Prefabs/Scene/Home/Tab/SearchTab";
    public const string PREFAB_HOME_FREE                = "Prefabs/Scene/Home/Tab/FreeTab";
    public const string PREFAB_HOME_NEW                 = "Prefabs/Scene/Home/Tab/NewTab";
    public const string PREFAB_HOME_FEATURE             = "Prefabs/Scene/Home/Tab/FeatureTab";
    public const string PREFAB_HOME_RANKING             = "Prefabs/Scene/Home/Tab/RankingTab";
    public const string PREFAB_HOME_LAYOUT_TITLE        = "Prefabs/Scene/Home/Layout/Title";
    public const string PREFAB_HOME_LAYOUT_STORY        = "Prefabs/Scene/Home/Layout/Story";
    public const string PREFAB_HOME_LAYOUT_ANNOUNCE     = "Prefabs/Scene/Home/Layout/Announce";
    public const string PREFAB_HOME_LAYOUT_BG_IMAGE_STORY = "Prefabs/Scene/Home/Layout/BgImageStory";
    public const string PREFAB_HOME_LAYOUT_CAPTION_TITLE = "Prefabs/Scene/Home/Layout/CaptionTitle";
    public const string PREFAB_HOME_LAYOUT_FEATURE       = "Prefabs/Scene/Home/Layout/Feature";
    public const string PREFAB_HOME_LAYOUT_SMALL_ANNOUNCE = "Prefabs/Scene/Home/Layout/SmallAnnounce";
    public const string PREFAB_HOME_LAYOUT_BUNDLE        = "Prefabs/Scene/Home/Layout/Bundle";
	public const string PREFAB_HOME_LAYOUT_DAILY_FREE   = "Prefabs/Scene/Home/Layout/DailyFree";
    public const string PREFAB_HOME_LAYOUT_IMAGE_APPEAL  = "Prefabs/Scene/Home/Layout/ImageAppeal";
    public const string PREFAB_HOME_LAYOUT_MINI_SCROLL   = "Prefabs/Scene/Home/Layout/MiniScrollBanner";
    public const string PREFAB_HOME_LAYOUT_STORY_2BASE = "Prefabs/Scene/Home/Layout/Story2Base";
    public const string PREFAB_HOME_LAYOUT_STORY_LIST = "Prefabs/Scene/Home/Layout/StoryList";
    public const string PREFAB_HOME_LAYOUT_RECOMMEND = "Prefabs/Scene/Home/Layout/HighlyRecommend";
	public const string PREFAB_HOME_LAYOUT_FREE_STORY   = "Prefabs/Scene/Home/Layout/FreeStory";
    public const string PREFAB_HOME_LAYOUT_SCENARIO_CHOICE = "Prefabs/Scene/Home/Layout/ScenarioChoiceStory";
    public const string PREFAB_HOME_LAYOUT_PAST_RELEASE = "Prefabs/Scene/Home/Layout/PastReleaseStory";
    public const string PREFAB_MYROOM_ANNOUNCE           = "Prefabs/Scene/MyRoom/MyRoomAnnounce";
    /// <summary>
    /// Chat and comic play prefabs sit under Prefabs/Scene, grouped by play mode.
    /// </summary>
    public const string PREFAB_CHAT_URGE = "Prefabs/Scene/ChatPlay/ChatUrgeNext";
    public const string PREFAB_CHAT_PATH_TEXT = "Prefabs/Scene/ChatPlay/ChatNormal";
	public const string PREFAB_CHAT_PATH_FUKIDASHI   = "Prefabs/Scene/ChatPlay/ChatSerifu";
	public const string PREFAB_CHAT_PATH_CLOUD       = "Prefabs/Scene/ChatPlay/ChatCloud";
	public const string PREFAB_CHAT_PATH_STAMP       = "Prefabs/Scene/ChatPlay/ChatStamp";
	public const string COMIC_PAGE = "Prefabs/Scene/ComicPlay/ComicPage";
	#endregion
	#region ラベルカラー
	/// <summary>
	/// Label colors use six hex digits in square brackets, with no '#' and no alpha. The button and
	/// tab colors further down use "#RRGGBBAA" text instead, so values cannot be moved between the
	/// two groups unchanged.
	/// </summary>
	public const string LABEL_COLOR_PINK = "[ce5396]";
	public const string LABEL_COLOR_NAVY = "[0e1438]";
    public const string LABEL_COLOR_GOLD = "[bcaf75]";
    /// <summary>
    /// Color is a struct and cannot be const, so these are static fields. Assigning to one changes
    /// it for every reader. Reading one gives a copy, so editing that copy's channels leaves the
    /// field as it was.
    /// </summary>
    public static Color STORY_TEXT_COLOR = new Color(255.0f, 255.0f, 255.0f, 1.0f);
    /// <summary>
    /// Each channel is 1/255, about 0.0039, which is almost black at full alpha. HISTORY_TEXT_COLOR
    /// and ERROR_TEXT_COLOR hold the same values but are separate fields.
    /// </summary>
    public static Color SELECTOR_TEXT_COLOR = new Color(1.0f / 255.0f, 1.0f / 255.0f, 1.0f / 255.0f, 1.0f);
    public static Color HISTORY_TEXT_COLOR = new Color(1.0f / 255.0f, 1.0f / 255.0f, 1.0f / 255.0f, 1.0f);
    public static Color ERROR_TEXT_COLOR = new Color(1.0f / 255.0f, 1.0f / 255.0f, 1.0f / 255.0f, 1.0f);
    #endregion
    #region ボタンカラー
    /// <summary>
    /// Written as "#RRGGBBAA". BUTTON_COLOR_WHITE on the next line uses only six digits and omits
    /// alpha.
    /// </summary>
    public const string BUTTON_COLOR_PINK = "#CE5296FF";
    public const string BUTTON_COLOR_WHITE = "#FFFFFF";
    public const string BUTTON_COLOR_BLACK = "#000000FF";
    public const string BUTTON_COLOR_GRAY = "#9B9B9BFF";
    #endregion
    #region カラー
    public static Color COLOR_WHITE             = new Color(255.0f, 255.0f, 255.0f, 1.0f);
    /// <summary>
    /// Multiplying the channels by 255 gives about 14, 20 and 57, or hex 0E 14 39.
    /// </summary>
    public static Color COLOR_NAVY              = new Color(0.055f, 0.078f, 0.224f, 1.0f);
    /// <summary>
    /// Multiplying by 255 gives 206, 82 and 150 (0.588 × 255 ≈ 149.9), which is CE 52 96. That
    /// matches BUTTON_COLOR_PINK apart from its alpha.
    /// </summary>
    public static Color COLOR_PINK              = new Color(0.808f, 0.322f, 0.588f, 1.0f);
    /// <summary>
    /// 0.608 × 255 ≈ 155, which is 9B in every channel, the same as BUTTON_COLOR_GRAY.
    /// </summary>
    public static Color COLOR_GRAY              = new Color(0.608f, 0.608f, 0.608f, 1.0f);
    public static Color COLOR_BLUE_GRAY         = new Color(0.667f, 0.678f, 0.737f, 1.0f);
    public static Color COLOR_PINK_RED          = new Color(0.902f, 0.18f,  0.349f, 1.0f);
    #endregion

    #region ランキングボタンカラー
    /// <summary>
    /// The ranking colors reuse values from above: week and third place match BUTTON_COLOR_PINK,
    /// and off and second place match BUTTON_COLOR_GRAY. RANK_ICON_COLOR_1ST is LABEL_COLOR_GOLD
    /// with "FF" alpha appended.
    /// </summary>
    public const string RANK_TAB_COLOR_ON_WEEK  = "#CE5296FF";
    public const string RANK_TAB_COLOR_ON_MONTH = "#8D6DBFFF";
    public const string RANK_TAB_COLOR_OFF      = "#9B9B9BFF";
    public const string RANK_ICON_COLOR_1ST     = "#BCAF75FF";
    public const string RANK_ICON_COLOR_2ND     = "#9B9B9BFF";
    public const string RANK_ICON_COLOR_3RD     = "#CE5296FF";
    #endregion
    #region ショップ履歴のタブカラー
    /// <summary>
    /// These repeat BUTTON_COLOR_PINK and BUTTON_COLOR_WHITE, including the missing alpha on white.
    /// They are separate constants, so changing the button colors does not change these.
    /// </summary>
    public const string SHOP_HISTORY_TAB_COLOR_PINK     = "#CE5296FF";
    public const string SHOP_HISTORY_TAB_COLOR_WHITE    = "#FFFFFF";
    #endregion
    /// <summary>
    /// These two colors sit outside any region and use the same "#RRGGBBAA" text form.
    /// </summary>
    public const string VOTE_BGCOLOR_PINK  = "#AE5DA1FF";
    public const string HOME_LABEL_COLOR  = "#0E143AFF";
    #region コメントのタブカラー
    /// <summary>
    /// The new and recommend "on" colors are equal today but separate, so either can change alone.
    /// </summary>
    public const string COMMENT_TAB_COLOR_ON_NEW        = "#CE5296FF";
    public const string COMMENT_TAB_COLOR_ON_RECOMMEND  = "#CE5296FF";
    public const string COMMENT_TAB_COLOR_OFF           = "#9B9B9BFF";
    #endregion
    #region 投票イベントのヘルプキー
    /// <summary>
    /// Opaque help keys are kept exactly as written. Any altered character produces a different
    /// key.
    /// </summary>
    public const string VOTE_HOWTO = "71aHVhcmReaHVscA";
    public const string VOTE_TUTORIAL_INFO_1 = "40cn90ZV90cYRvdnlibF8w";
    public const string VOTE_TUTORIAL_INFO_2 = "40cn90ZV90cYRvdnlibF8y";
    #endregion
    #region ガチャイベントの画像パス
    /// <summary>
    /// These two keys are readable words, unlike the VOTE_ keys above.
    /// </summary>
    public const string GACHA_HELP_INFO = "gacha_info";
    public const string GACHA_ITEM_INFO = "gacha_item_info";
    /// <summary>
    /// Gacha image paths are relative, include the .png extension, and share the
    /// common/gacha/common/ folder, unlike the extension-free prefab paths.
    /// </summary>
    public const string GACHA_PLAY_FILE_NAME        = "common/gacha/common/gacha_event_btn_play.png";
    public const string GACHA_UNABLE_PLAY_FILE_NAME = "common/gacha/common/gacha_event_btn_unable.png";
    public const string GACHA_COMPLETE_FILE_NAME    = "common/gacha/common/gacha_event_btn_complete.png";
    public const string GACHA_RELEASE_FILE_NAME     = "common/gacha/common/gacha_event_btn_release.png";
    public const string GACHA_MULTI_PLAY_NAME       = "common/gacha/common/gacha_event_btn_multi_play.png";
    public const string GACHA_MULTI_PLAY_FIX_NAME   = "common/gacha/common/gacha_event_btn_multi_play_fix.png";
    #endregion
    #region チュートリアルの画像
    /// <summary>
    /// Tutorial images live directly under common/ and also keep their extension.
    /// </summary>
    public const string TUTORIAL_INFO_1                 = "common/tutorial_01.png";
    public const string TUTORIAL_INFO_2                 = "common/tutorial_02.png";
    #endregion
    #region オブジェクトのファイル名
    /// <summary>
    /// These are bare file names with no folder part.
    /// </summary>
    public const string NEEDLE_OBJECT_FILE_NAME         = "object_needle.png";
    public const string BRANCH_OBJECT_FILE_NAME         = "object_display.png";
    public const string FRONT_OBJECT_FILE_NAME          = "bg_pop_top.png";
    public const string UNDER_OBJECT_FILE_NAME          = "bg_pop_bottom.png";
    /// <summary>
    /// The ROD_ names come in matching sets: N, H and SH object images, and a label image for each
    /// of the three.
    /// </summary>
    public const string ROD_NEEDLE_OBJECT_FILE_NAME     = "rod_object_needle.png";
    public const string ROD_BACK_OBJECT_FILE_NAME       = "rod_object_bg.png";
    public const string ROD_N_OBJECT_FILE_NAME          = "rod_object_n.png";
    public const string ROD_H_OBJECT_FILE_NAME          = "rod_object_h.png";
    public const string ROD_SH_OBJECT_FILE_NAME         = "rod_object_sh.png";
    public const string ROD_LABEL_N_OBJECT_FILE_NAME    = "rod_object_label_n.png";
    public const string ROD_LABEL_H_OBJECT_FILE_NAME    = "rod_object_label_h.png";
    public const string ROD_LABEL_SH_OBJECT_FILE_NAME   = "rod_object_label_sh.png";
    #endregion
    #region ノベル背景ファイル名
    /// <summary>
    /// A single fixed background file name. Unlike the chat names below, it takes no placeholder.
    /// </summary>
    public const string NOVEL_BACKGROUND_IMG_FILE_NAME  = "background_img.png";
    #endregion
    #region チャットフィクション背景・ヘッダーファイル名
    /// <summary>
    /// Example: string.Format(CHAT_BACKGROUND_IMG_FILE_NAME, 3) gives
    /// "chatfiction_background_3.png". The header name is built the same way.
    /// </summary>
    public const string CHAT_BACKGROUND_IMG_FILE_NAME        = "chatfiction_background_{0}.png";
    public const string CHAT_HEADER_IMG_FILE_NAME        = "chatfiction_header_{0}.png";
    /// <summary>
    /// The value comes first here, so string.Format(CHAT_ICON_IMG_FILE_NAME, "a") gives
    /// "a_icon.png".
    /// </summary>
    public const string CHAT_ICON_IMG_FILE_NAME = "{0}_icon.png";
    /// <summary>
    /// The chat and comic chapter types are distinct integers, 1 and 2, so code can use either to
    /// tell the two chapter kinds apart.
    /// </summary>
    public const int CHAT_STORY_CHAPTER_TYPE    = 1;
    #endregion
    #region コミック背景ファイル名
    /// <summary>
    /// Example: string.Format(COMIC_PAGE_IMG_FILE_NAME, 5) gives "5_page.png".
    /// </summary>
    public const string COMIC_PAGE_IMG_FILE_NAME  = "{0}_page.png";
    public const int COMIC_STORY_CHAPTER_TYPE         = 2;
    #endregion

    #region スクリプトパス
    public const string SCRIPT_DL_PATH                  = "{0}contents/{1}/gstory/{2}/scripts/{3}.bytes";
    /// <summary>
    /// Example: Format with "/data", "7", "10", "3" gives "/data/Story/7/10/3.bytes". Here the
    /// separator after {0} is in the template, so the base must not end with '/'.
    /// </summary>
    public const string SCRIPT_SAVE_PATH                = "{0}/Story/{1}/{2}/{3}.bytes";
    /// <summary>
    /// With the same first three arguments, this yields the folder that holds the SCRIPT_SAVE_PATH
    /// file. For the example above that is "/data/Story/7/10/", which lets the folder be created
    /// before the file is written.
    /// </summary>
    public const string SCRIPT_TEP_PATH                 = "{0}/Story/{1}/{2}/";
    /// <summary>
    /// Both parts are joined with no separator and a '/' is added at the end. Format with "a/" and
    /// "b" gives "a/b/", while "a" and "b" gives "ab/".
    /// </summary>
    public const string SCRIPT_AUDIO_PATH               = "{0}{1}/";
    #endregion

    #region 年齢系
    /// <summary>
    /// Each age constant's value is the number in its name.
    /// </summary>
    public const int AGE_16                             = 16;
    public const int AGE_20                             = 20;
    #endregion

    #region プッシュ通知
    /// <summary>
    /// A fixed identifier string. Changing it gives a different identifier, not a renamed one.
    /// </summary>
    public const string PUSH_NOTICE_CHANNEL_ID          = "general_1";
    #endregion

    #region BGM
    /// <summary>
    /// BGM_VOLUME_SMALL is one third of this default (0.1 / 0.3).
    /// </summary>
    public const float BGM_VOLUME_DEFAULT                   = 0.3f;         //!< BGMの再生ボリューム
    public const float BGM_VOLUME_SMALL                     = 0.1f;         //!< BGMの小さい音量
    #endregion

    #region 解像度
    /// <summary>
    /// Width and height are both 1500, so a ratio taken from them is exactly 1.
    /// </summary>
    public const int SCREEN_WIDTH = 1500;
    public const int SCREEN_HEIGHT = 1500;
    #endregion

    #region 再生期限切れプッシュ通知
    /// <summary>
    /// Apart from TenMin, each member's value is its day count times 86400 seconds. TwoDays is 2 ×
    /// 86400 = 172800, and FourteenDays is 14 × 86400 = 1209600. Members are not declared in
    /// ascending order, so code should compare values, not declaration order.
    /// </summary>
    public enum LOCALPUSH_TIME
    {
        TenMin = 10,            //!< 10秒
        TwoDays = 172800,       //!< 2日
        SevenDays = 604800,     //!< 7日
        FourteenDays = 1209600, //!< 14日
        TwentyDays = 1728000,   //!< 20日
        FiveDays = 432000,      //!< 5日
        TenDays = 864000,       //!< 10日
        FifteenDays = 1296000,  //!< 15日
    }
    #endregion

    #region スマホプッシュ通知
    /// <summary>
    /// Members without an explicit value take the previous value plus one. FiveDaysLeft is 1, so
    /// TenDaysLeft, FifteenDaysLeft and TwentyDaysLeft become 2, 3 and 4. Inserting an unnumbered
    /// member among them would renumber everything after it up to DailyFree.
    /// </summary>
    public enum LOCALPUSH_TYPE
    {
        FiveDaysLeft = 1,             //!< 残り5日
        TenDaysLeft,                  //!< 残り10日
        FifteenDaysLeft,              //!< 残り15日
        TwentyDaysLeft,               //!< 残り20日
        /// <summary>
        /// From here on every member has an explicit value. Each value is different, so converting
        /// an int back to this enum matches at most one name.
        /// </summary>
        DailyFree = 50,               //!< デイリーフリー
        LimitedItem = 80,             //!< 限定アイテム配信
        BreakEnd = 1000,              //!< ブレイクエンド
        LoveChoice = 100000,          //!< ラブチョイス
        ComeBack = 1000000,           //!< カムバックボーナス
        RemindComeBack = 10000000,    //!< リマインドカムバックボーナス
        /// <summary>
        /// Birthday and BeforeBirthday are the largest values, both well within the int range that
        /// backs this enum.
        /// </summary>
        Birthday = 100000001,         //!< 誕生日
        BeforeBirthday = 200000001,   //!< 誕生日前日
    }
    #endregion
}
