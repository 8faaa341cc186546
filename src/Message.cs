/*
 * Holds the application's display text, plus one preference-key name and a few log templates, as
 * static fields of one static class; there are no methods and no state changes after
 * initialisation. Most members are static readonly strings, set by the type initializer the first
 * time Message is touched. The nested SearchStrings struct instead holds const strings, which the
 * compiler copies into every place that reads them. Many values are composite format strings whose
 * numbered placeholders string.Format fills, so the argument count must reach the highest index
 * and each argument must suit any format specifier. Bracketed tags such as [b], [-] and hex colour
 * codes are ordinary characters to string.Format and reach the drawing label unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Api用メッセージ定義
/// </summary>
public static class Message {
	////////////////////////////////////
	//画面系
	public static readonly string HomeSceneName = "Home";
	/// <summary>
	/// The scene and header names here are plain literals with no placeholders, so they can be
	/// shown without string.Format. If one is ever passed through string.Format, a literal brace
	/// added to it would have to be written doubled, as {{ or }}, or formatting throws
	/// FormatException.
	/// </summary>
	public static readonly string BookshelfSceneName = "Bookshelf";
	public static readonly string TitleListSceneName = "Titles";
	public static readonly string MyPageSceneName = "Profile & Settings";
	public static readonly string VoteOfficeName = "Vote";
	public static readonly string VoteRankingName = "Ranking";
	public static readonly string SearchScenename = "Search";
	public static readonly string VoteHomeSceneName = "Election";
	/// <summary>
	/// GachaEventListSceneName and the four fields below it all hold "Event", so the five event
	/// screens show the same name and the text alone cannot tell them apart. Each is its own
	/// literal rather than a reference to another field, so renaming one screen means editing only
	/// that field.
	/// </summary>
	public static readonly string GachaEventListSceneName = "Event";
	public static readonly string GachaEventTopSceneName = "Event";
	public static readonly string GachaEventResultSceneName = "Event";
	public static readonly string GachaEventItemListSceneName = "Event";
	public static readonly string GachaEventCompleteSceneName = "Event";
	/// <summary>
	/// AlbumSceneName, SkinSceneName and the rest of this group hold the same kind of single-word
	/// text as the menu labels further down, but they are separate fields. For example,
	/// AlbumSceneName and Album both read "Album", and editing one leaves the other as it is.
	/// </summary>
	public static readonly string AlbumSceneName = "Album";
	public static readonly string SkinSceneName = "Skins";
	public static readonly string SettingSceneName = "Settings";
	public static readonly string BundleSceneName = "Discount Sets";
	public static readonly string CampaignSceneName = "Campaigns";

	/// <summary>
	/// TopVersion joins two arguments with an underscore: string.Format(TopVersion, "A", "B")
	/// yields "A_B". Both indices are required; passing only one argument throws FormatException
	/// because {1} has nothing to bind to, while extra arguments are ignored.
	/// </summary>
	public static readonly string TopVersion = "{0}_{1}";
	public static readonly string TopBuyDataTransferLable = "Transfer from old apps";

	////////////////////////////////////////
	//本棚無料系
	public static readonly string FreeLimitDate = "★Until {1:D2} / {0:D2}★";
	/// <summary>
	/// Each slot uses D2, which sets a minimum of two digits: 1, 5, 9 gives "FREE until 01:05:09".
	/// A first value of 123 prints all three digits, because D2 is not a maximum. D2 needs an
	/// integer: a double throws FormatException, and a string argument ignores the specifier and
	/// prints unchanged.
	/// </summary>
	public static readonly string FreeCountDown = "FREE until {0:D2}:{1:D2}:{2:D2}";
	public static readonly string FreeLimitDateEnd = "Period has ended";
	/// <summary>
	/// FreeTitleText wraps its single argument in the corner brackets 『』.
	/// MyRoomStatusMessageTrialCpNameLabel uses the same bracket style, so names shown through
	/// either field look alike.
	/// </summary>
	public static readonly string FreeTitleText = "『{0}』";
	/// <summary>
	/// The three remaining-time texts cover hours, minutes and an immediate case. The caller
	/// chooses which one to use, and each takes only index 0, so for three hours left
	/// string.Format(FreeStoryRemainingHour, 3) gives "3 hours left".
	/// </summary>
	public static readonly string FreeStoryRemainingHour = "{0} hours left";
	public static readonly string FreeStoryRemainingMinutes = "{0} minutes left";
	public static readonly string FreeStoryRemainingNow = "Read now!";
	/// <summary>
	/// Takes four arguments, and only the last two are padded: 3, 7, 9, 0 gives "Until 3/7 09:00
	/// JST", and 11, 20 keeps its natural width as "11/20". The zone suffix is fixed text, so any
	/// conversion into that zone has to happen before formatting.
	/// </summary>
	public static readonly string FreeStoryEndTime = "Until {0}/{1} {2:D2}:{3:D2} JST";

	////////////////////////////////////////
	//一覧系　共通
	public static readonly string NewTitleText = "FREE for a limited time!";
	/// <summary>
	/// The argument goes in front of " Updates" using its own ToString: 4 gives "4 Updates", and a
	/// month name that is already formatted passes through unchanged.
	/// </summary>
	public static readonly string NewReleaseMonth = "{0} Updates";
	public static readonly string FeatureTap = "TAP";
	/// <summary>
	/// The ranking tabs and sort captions from here to RankingSortCount are fixed labels with no
	/// placeholders. RankingTitleTab shares the text "Titles" with TitleListSceneName and
	/// TitleIntroduction, but each is a separate field, so editing one leaves the others unchanged.
	/// </summary>
	public static readonly string RankingWeekTab = "Weekly Ranking";
	public static readonly string RankingMonthTab = "Monthly Ranking";
	public static readonly string RankingTitleTab = "Titles";
	public static readonly string RankingStoryTab = "Stories";
	public static readonly string RankingCharaTab = "Characters";
	public static readonly string RankingSortAverage = "Highest Rated";
	public static readonly string RankingSortCount = "Most Reviewed";

	/// <summary>
	/// RankingTitleText puts a spaced hyphen on each side of its argument:
	/// string.Format(RankingTitleText, "Weekly") yields "- Weekly -".
	/// </summary>
	public static readonly string RankingTitleText = "- {0} -";

	/// <summary>
	/// Spreads three arguments over four lines with embedded \n escapes, and an eight-digit hex tag
	/// switches colour before each part. With "Login", "Coupon", 2 it reads "[Login]Bonus,", then
	/// "[Coupon]", then "× 2", then "has been sent.". The square brackets around {0} and {1} are
	/// part of the string and stay around the inserted values.
	/// </summary>
	public static readonly string CouponDetailText = "[0E143AFF][{0}]Bonus,\n[CE5296FF][{1}]\n× {2}\n[0E143AFF]has been sent.";
	/// <summary>
	/// SortAscLabel and SortDescLabel differ only in their arrow, ↓ for SortAscLabel and ↑ for
	/// SortDescLabel. The arrow is the only thing in the text that shows the sort direction.
	/// </summary>
	public static readonly string SortAscLabel = "Sort↓";
	public static readonly string SortDescLabel = "Sort↑";
	public static readonly string TitleSelectLabel = "All";
	public static readonly string ReleaseSelectLabel = "Releases";
	public static readonly string PurchasedSelectLabel = "Purchases";
	public static readonly string RegSelectLabel = "Registered";
	public static readonly string NewArrivalSelectLabel = "Newest";

	////////////////////////////////////////
	//本棚系
	public static readonly string PurchaseTabLabel = "Purchased";
	public static readonly string FavoriteTabLabel = "Wish List";
	public static readonly string CampaignTabLabel = "Gift Box";
	public static readonly string ReadingTabLabel = "Current Reading";
	public static readonly string MoreReadLabel = "See More";

	////////////////////////////////////////
	//マイページ系
	public static readonly string Top				= "TOP";
	/// <summary>
	/// The whitespace that lines up the names and values in this group sits outside the string
	/// literals, so it does not change any value. Only characters between the quotes are shown.
	/// </summary>
	public static readonly string MainStory			= "Main Stories";
	public static readonly string SpinOffStory		= "Special Stories";
	public static readonly string CharaIntroduction	= "Who is he?";
	public static readonly string TitleIntroduction	= "Titles";
	public static readonly string Sort				= "Change Order";
	public static readonly string ReleaseSortLabel	= "Oldest";
	public static readonly string NewStorySortLabel	= "Newest";
	public static readonly string StorySearch		= "Search Stories";
	public static readonly string StoryContinue		= "Continue";
	public static readonly string NotFoundStory		= "No stories found";
	public static readonly string CharaCommingSoon	= "Coming\nSoon";

	public static readonly string Read				= "Read";
	public static readonly string TrialRead		    = "Read a sample";
	public static readonly string AllFreeRead		= "Read all chapters for free";

	/// <summary>
	/// Wraps the argument in [b] and [/b], so a label that reads those tags draws the inserted name
	/// in bold. The name is inserted exactly as given, brackets included.
	/// </summary>
	public static readonly string ContinueSenarioNameLabel	= "[b]{0}[/b]";

	public static readonly string FreeAnnounceLabel			= "All Episodes Free";
	/// <summary>
	/// AllStoryButton, NotPurchaseStoryButton and PurchaseStoryButton are three filter captions
	/// with no placeholders. PurchaseStoryButton has the same text as PurchaseTabLabel, but the two
	/// fields are independent.
	/// </summary>
	public static readonly string AllStoryButton			= "All";
	public static readonly string NotPurchaseStoryButton	= "Not Purchased";
	public static readonly string PurchaseStoryButton		= "Purchased";
	public static readonly string NotExistStory				= "No stories available";

	public static readonly string Shop           			= "Shop";
	public static readonly string Profile        			= "Profile";
	public static readonly string Enquete        			= "Surveys";
	public static readonly string Schedule       			= "Schedule";
	public static readonly string NewsTopics     			= "News";
	public static readonly string HowToPlay   				= "How to Play";
	/// <summary>
	/// Question holds Japanese text while the entries around it hold English. This class applies no
	/// language selection, so the value is shown exactly as written.
	/// </summary>
	public static readonly string Question       			= "よくある質問";
	public static readonly string Help           			= "Help";
	public static readonly string Inquiry        			= "Contact Us";
	public static readonly string Policy         			= "Terms of Use";
	public static readonly string PlivacyPolicy  			= "Privacy Policy";
	public static readonly string SupportId      			= "Support ID";
	public static readonly string SpecialThanks      		= "special thanks";
	public static readonly string Transfer       			= "Transfer Data";
	/// <summary>
	/// CacheClear, History, Campaign and the labels below are fixed menu captions. Campaign repeats
	/// the text of CampaignSceneName and Album that of AlbumSceneName, so renaming a screen
	/// everywhere means editing both fields.
	/// </summary>
	public static readonly string CacheClear				= "Cache Clear";
	public static readonly string History					= "History";
	public static readonly string Campaign					= "Campaigns";
	public static readonly string Notificationsetting		= "Notifications";
	public static readonly string Album						= "Album";
	public static readonly string Skin						= "Change Skins";
	public static readonly string AppVersion				= "App Version";
	public static readonly string VolumeSettings			= "Volume Settings";
	public static readonly string TitleListLabel			= "Title List";

	/// <summary>
	/// SupportIdCopy captions the copy action and SupportIdCopyMessage confirms it. Neither takes
	/// an argument, so the copied value itself never appears in these texts.
	/// </summary>
	public static readonly string SupportIdCopy				= "Copy";
	public static readonly string SupportIdCopyMessage		= "Copied.";

	/// <summary>
	/// SearchByName is a static readonly field outside SearchStrings, even though the struct holds
	/// the other search texts. Callers reach it as Message.SearchByName, not through the struct.
	/// </summary>
	public static readonly string SearchByName				= "Search by Title/Character";
	/// <summary>
	/// SearchStrings holds its texts as const members, which are compile-time constants inlined
	/// into the code that reads them. Unlike the static readonly fields, they can appear in switch
	/// cases and attribute arguments. The struct has no instance fields, and members are reached as
	/// Message.SearchStrings.LabelTitle.
	/// </summary>
	public struct SearchStrings {
		/// <summary>
		/// The three selection captions each contain \n, so the text breaks after "Select by" and
		/// the second word goes on its own line.
		/// </summary>
		public const string SelectByTitle					= "Select by\nTitle";
		public const string FindByKeyWord					= "Select by\nKeyword";
		public const string FindByComment					= "Select by\nComment";
		/// <summary>
		/// All three sort captions end in ▼ whatever their direction. The direction is carried only
		/// by the words "Most Reviewed", "Newest" or "Oldest".
		/// </summary>
		public const string SortByReviewCountDesc			= "Most Reviewed ▼";
		public const string SortByReleaseDayDesc			= "Newest ▼";
		public const string SortByReleaseDayAsc				= "Oldest ▼";
		public const string LabelTitle						= "Title";
		public const string LabelStory						= "Story";
		public const string LabelChara						= "Character";
		public const string ResultEmptyTitle				= "No matching titles found.";
		public const string ResultEmptyStory				= "No matching stories found.";
		public const string ResultEmptyChara				= "No matching characters found.";
		/// <summary>
		/// InputFieldStr names three categories, while SearchByName outside the struct names two.
		/// The two fields are unrelated values and can differ.
		/// </summary>
		public const string InputFieldStr					= "Search by Title/Story/Character";
		/// <summary>
		/// あなたへのオススメ
		/// </summary>
		public const string RecommendHomeMessage			= "[000000]Recommendations based on recent reads[-]";
	}

	////////////////////////////////////////
	//リセット系
	public static readonly string ClearTagLabel			= "Uncheck";

	////////////////////////////////////////
	//Version情報系
	public static readonly string CommingSoonLabel		= "Coming soon!\n Lots more titles forthcoming!";
	/// <summary>
	/// ShowCaption and HideCaption are the two captions of one toggle. Neither holds any state, so
	/// the caller decides which one to show based on whether the details are open.
	/// </summary>
	public static readonly string IntroductionLabel		= "Introduction";
	public static readonly string PrologueLabel			= "Read the Prologue";
	public static readonly string ShowCaption			= "Show Details";
	public static readonly string HideCaption			= "Hide Details";

	////////////////////////////////////////
	//イベント系
	public static readonly string VoteNewArrivalSelectLabel = "Newest";
	public static readonly string VoteReleaseSelectLabel	= "Order by Title";
	public static readonly string VoteTitleSelectLabel		= "By Title";
	//ガチャ系
	public static readonly string GachaEventListBackButton			= "Back";
	/// <summary>
	/// The two event list tabs have no placeholders, so neither text includes a count.
	/// </summary>
	public static readonly string GachaEventListTabActive			= "On Now!";
	public static readonly string GachaEventListTabBackNumber		= "Past Events";
	/// <summary>
	/// Renders a cost: 300 gives "300 Coins". The same "{0} Coins" pattern is repeated as separate
	/// literals in GachaEventReleaseGachaPoint, GachaEventReleasePoint, ShopPt, PurchaseStory and
	/// others, so changing the unit's wording means editing each of them.
	/// </summary>
	public static readonly string GachaEventListReleasePoint		= "{0} Coins";
	/// <summary>
	/// Takes four arguments and pads the last two: 3, 7, 9, 5 gives "Available until 3/7 09:05".
	/// GachaEventEndDate further down also pads the second value, so the same inputs there give
	/// "3/07".
	/// </summary>
	public static readonly string GachaEventListEndDate				= "Available until {0}/{1} {2:D2}:{3:D2}";
	public static readonly string GachaEventListEmptyLabel			= "There are currently no Event running.";
	public static readonly string GachaEventListGachaEnd			= "Event finished.";
	public static readonly string GachaEventBackButton             	= "Back";
	public static readonly string GachaEventGoRoomButton			= "Room";
	public static readonly string GachaEventItemInfoButton			= "Prize List";
	/// <summary>
	/// 入手済み○○一覧に切り替え
	/// </summary>
	public static readonly string GachaEventItemCompleteInfo		= "Completion Status";
	/// <summary>
	/// Supplies only the "/total" half of a progress count: 12 gives "/12". The owned count is not
	/// part of this string and has to be placed in front of it.
	/// </summary>
	public static readonly string GachaEventItemCompleteNumber		= "/{0}";
	/// <summary>
	/// GachaEventDiscountFreePlay, GachaEventMultiGachaNumber and GachaEventMultiGachaRare are bare
	/// {0} templates. Formatting them just turns the argument into text, and a null argument
	/// becomes an empty string.
	/// </summary>
	public static readonly string GachaEventDiscountFreePlay		= "{0}";
	/// <summary>
	/// One six-digit colour tag colours the heart and a second one switches colour before the
	/// count: 5 gives "♡ × 5" with both tags still in place. These tags are six-digit codes, unlike
	/// the eight-digit ones in CouponDetailText.
	/// </summary>
	public static readonly string GachaEventGachaUseHeart			= "[ce5396]♡[0e1438] × {0}";
	public static readonly string GachaEventMultiGachaNumber		= "{0}";
	public static readonly string GachaEventMultiGachaRare			= "{0}";
	public static readonly string GachaEventReleaseGachaPoint		= "{0} Coins";
	/// <summary>
	/// GachaEventGachaEnd breaks after "The Event" with \n. GachaPlayExchangeEventOver holds the
	/// same words on one line in its own field.
	/// </summary>
	public static readonly string GachaEventGachaEnd				= "The Event\nhas concluded.";
	public static readonly string GachaEventGachaOnlyMember			= "Participation limited to Monthly Access Pass members.";
	public static readonly string GachaEventNoMultiGacha			= "Send multiple hearts when you have more than two.";
	/// <summary>
	/// Takes the same four values as GachaEventListEndDate, but {1:D2} also pads the second: 3, 7,
	/// 9, 5 gives "Available until 3/07 09:05". D2 needs integers; a double throws FormatException.
	/// </summary>
	public static readonly string GachaEventEndDate					= "Available until {0}/{1:D2} {2:D2}:{3:D2}";


	/// <summary>
	/// ガチャで入手したものリストへの「みだし」切り替え
	/// </summary>
	public static readonly string GachaEventGetItemList				= "Prizes Acquired";
	public static readonly string GachaEventAttention				= "Access the following from Received Gifts!";
	public static readonly string GachaEventCouponBalloon			= "Coupons Valid";
	public static readonly string GachaOdds							= "Event Item Drop Rate";
	// 端末に保存する無料ガシャ開始日のキー（一覧画面が同じ名前で読む）
	public static readonly string FreeGachaStartDateKey			= PrefsDataKey.FREE_GACHA_START_DATE;
	/// <summary>
	/// GachaEventListKey is a plain literal and does not come from PrefsDataKey, so changing the
	/// shared key on the line above leaves this value as it is.
	/// </summary>
	public static readonly string GachaEventListKey				= "GACHA_EVENT_LIST_FREE_GACHA_START_DATE";

	////////////////////////////////////////
	//アカウント復旧系

    public static readonly string UserRestoreAnnounceHeader        = "【アカウントの復旧】";
	/// <summary>
	/// The account-restore texts are written in Japanese and broken with \n at fixed points. They
	/// wrap where the text puts its breaks, not where the label width would.
	/// </summary>
	public static readonly string UserRestoreAnnounceMessage1	   = "1年以上本アプリへの\nアクセスがなかったため\nお客様のアカウントが\n無効になりました。";
	public static readonly string UserRestoreAnnounceMessage2	   = "アカウントを復旧する場合は、\n下記の「データ復旧する」\nを選択して下さい。";
	public static readonly string UserRestoreAnnounceRestoreButton = "データ復旧する";
	public static readonly string UserRestoreAnnounceResetButton   = "データ復旧しない";

	public static readonly string UserRestoreConfirmMessage			= "下記のアカウントを\n復旧しますか？";
	/// <summary>
	/// Holds two notes on separate lines, each starting with ※. Neither has a placeholder.
	/// </summary>
	public static readonly string UserRestoreConfirmAttention		= "※交換済みのストーリーデータのみ、復旧されます。\n※所持していたポイント・ハート・プレイ履歴は復旧されません。";
	public static readonly string UserRestoreConfirmYesButton		= "はい";
	public static readonly string UserRestoreConfirmNoButton		= "いいえ";

	public static readonly string UserRestoreResultMessage1			= "下記のアカウントを\n復旧しました。";
	/// <summary>
	/// Spreads over three lines with \n and quotes a title inside 『』, the same bracket style
	/// FreeTitleText uses.
	/// </summary>
	public static readonly string UserRestoreResultMessage2			= "引き続き\n『100シーンの恋+』\nをお楽しみください。";
	public static readonly string UserRestoreResultTopButton		= "TOPへ";

	/// <summary>
	/// The three profile headers end in a full-width colon with nothing after it. The values shown
	/// beside them are not part of these strings.
	/// </summary>
	public static readonly string UserRestoreHeaderNickName			= "ニックネーム：";
	public static readonly string UserRestoreHeaderLastName			= "名字：";
	public static readonly string UserRestoreHeaderFirstName		= "名前：";

	////////////////////////////////////////
	//ポイント交換系
	public static readonly string ApplyLabel		= "Apply";
	/// <summary>
	/// CouponBalloonLabel has the same text as GachaEventCouponBalloon and CouponStoryBalloon; all
	/// three are separate fields.
	/// </summary>
	public static readonly string CouponBalloonLabel= "Coupons Valid";

	/// <summary>
	/// Takes the item name: "Ticket" gives "Exchange Coins for Ticket?". ExchangeHeartItemText uses
	/// the same shape with Hearts.
	/// </summary>
	public static readonly string ExchangeItemText			= "Exchange Coins for {0}?";
	public static readonly string ExchangePointText			= "{0} Coins";

	/// <summary>
	/// The four exchange labels end in ": " with a trailing space and have no placeholder, so a
	/// number joined straight onto one reads cleanly: "Cost: " plus 300 gives "Cost: 300".
	/// </summary>
	public static readonly string ExchangeLabelItem			= "Cost: ";
	public static readonly string ExchangeLabelOwn			= "Current Coins: ";
	public static readonly string ExchangeLabelDiff			= "Remaining Coins: ";
	public static readonly string ExchangeLabelShort		= "Necessary Coins: ";

	/// <summary>
	/// Puts the new balance on the third line after an empty one: 120 gives "Exchanged.", a blank
	/// line, then "Current Coins: 120 Coins".
	/// </summary>
	public static readonly string ExchangeComplete			= "Exchanged.\n\nCurrent Coins: {0} Coins";
	public static readonly string ExchangeFailed			= "Could not exchange.";
    /// <summary>
    /// ExchangeExchanged is the first sentence of ExchangeComplete without the balance. It takes no
    /// argument.
    /// </summary>
    public static readonly string ExchangeExchanged        ="Exchanged.";
	public static readonly string ExchangeShort				= "You do not have enough Coins. \nAdd more Coins?";

	/// <summary>
	/// Inserts the month count on the second line: 1 gives "Pass has been held for 1 month(s)". The
	/// "(s)" is fixed text, not chosen from the count.
	/// </summary>
	public static readonly string VipUpdate					= "Your Monthly Access Pass has been renewed!\n Pass has been held for {0} month(s)";

	////////////////////////////////////////
	//ポイント交換ストーリー系
	public static readonly string ExchangeGstoryMessage		= "Exchange Story？";
	public static readonly string ExchangeGstoryUsePoint	= "Purchase with Coins";
	/// <summary>
	/// ExchangeGstoryUseTicket and ExchangeVipAdmission hold the same words, but the first breaks
	/// the line after "with". Which field a screen uses decides whether the caption wraps there.
	/// </summary>
	public static readonly string ExchangeGstoryUseTicket	= "Acquire with\nMonthly Access Pass";
	public static readonly string ExchangeVipAdmission		= "Acquire with Monthly Access Pass";
	public static readonly string ExchangeGstoryUseTicketLimit = "You cannot read any more stories with your Pass this month.";

	public static readonly string ExchangeGstoryName		= "Story title: {0}";
	public static readonly string ExchangeGstoryTicketCount	= "Remaining stories: {0}";
	/// <summary>
	/// Puts the count on its own line after \n: 4 gives "Story acquired. " then "Remaining stories:
	/// 4". ExchangeGstoryTicketCount above shows the same count without the first line.
	/// </summary>
	public static readonly string ExchangeGstoryUseTicketSuccess	= "Story acquired. \nRemaining stories: {0}";

	public static readonly string ExchangeMessage			= "Get with Monthly Access Pass?";

	////////////////////////////////////////
	//クーポン系
	public static readonly string CouponExchangeMessage		= "Would you like to use a coupon?";
	/// <summary>
	/// Places the original price in parentheses: 500 gives "Discounted from original price (500
	/// coins)". The unit here is lower case, unlike most coin texts in this class.
	/// </summary>
	public static readonly string CouponAttentionMessage	= "Discounted from original price ({0} coins)";
	/// <summary>
	/// Breaks into two lines with \n, and the second line is a parenthesised hint. It takes no
	/// argument.
	/// </summary>
	public static readonly string CouponGuideMessage		= "Please select a coupon.\n(Tap the picture for details.)";
	/// <summary>
	/// Puts the multiplication sign directly before the count with no space: 3 gives "×3".
	/// GachaEventGachaUseHeart, by contrast, has spaces around ×.
	/// </summary>
	public static readonly string CouponCountNumber			= "×{0}";
	public static readonly string CouponDecide				= "Confirm";
	public static readonly string CouponCancel				= "Quit";

	/// <summary>
	/// The discount amount sits in the middle of the sentence: 100 gives "Limited Offer! 100 Coins
	/// OFF Select Stories!".
	/// </summary>
	public static readonly string CouponDetailMessage		= "Limited Offer! {0} Coins OFF Select Stories!";

	public static readonly string CouponNotSelect			= "You haven't selected a coupon.";

	/// <summary>
	/// Needs six arguments, three for the start and three for the end, joined by slashes and a
	/// dash: 1, 2, 3, 4, 5, 6 gives "Valid: 1/2/3 - 4/5/6". Passing only three throws
	/// FormatException. CouponNoLimitDate below takes three and ends in fixed text.
	/// </summary>
	public static readonly string CouponLimitDate			= "Valid: {0}/{1}/{2} - {3}/{4}/{5}";
	public static readonly string CouponNoLimitDate			= "Valid: {0}/{1}/{2} - Indefinite";

	/// <summary>
	/// Takes a name and two heart counts placed on separate lines: "Coupon", 3, 10 gives the
	/// question, then "Hearts Needed : 3" and "Current Hearts : 10". The counts are printed as
	/// given, and nothing here compares them.
	/// </summary>
	public static readonly string CouponUseCheckMessage 	= "Are you use you want to use {0}?\n\nHearts Needed : {1}\nCurrent Hearts : {2}";
	////////////////////////////////////////
	//ポイントショップ系
	public static readonly string ShopHeaderTabShop = "Shop";            // ショップ
	public static readonly string ShopHeaderTabHistory = "History";        // 履歴
	public static readonly string AddPoints			= "Add Coins";
	/// <summary>
	/// Puts the amount between words: 50 gives "Use 50 Coins". AddPoints above has no placeholder.
	/// </summary>
	public static readonly string ConsumePoints		= "Use {0} Coins";
	public static readonly string NoHistory			= "No history available";

	public static readonly string ExtraMonthlyCourse = "Monthly Access Pass Goodies"; //追加特典
	public static readonly string Tax				= "(Before tax)";
	/// <summary>
	/// HeartUnit starts with a space, so joining it straight after a number reads "5 Hearts".
	/// HeartSymbol ends in × with no trailing space, so joining a number after it gives "♥×5".
	/// </summary>
	public static readonly string HeartUnit			= " Hearts";
	public static readonly string HeartSymbol		= "♥×";

	/////////////////////////
	//ショップメニュータブ

	public static readonly string ShopTabSubscribeHistory		= "Access Pass\nHistory";                // アクセスパス 契約/更新履歴
	/// <summary>
	/// Most shop tab captions contain \n and show on two lines. Any space before the \n stays at
	/// the end of the first line. ShopTabUnlimitedTicketHistory and ShopTabUnlimitedTicket have no
	/// break.
	/// </summary>
	public static readonly string ShopTabHistory             	= "Coin \nHistory";                // コイン使用履歴
	public static readonly string ShopTabHeartHistory      	 	= "Heart \nHistory";
	public static readonly string ShopTabUnlimitedTicketHistory = "Unlimited Reading Time History";
	public static readonly string ShopTabSubscrive           	= "Monthly\nAccess Pass";             // アクセスパス
	public static readonly string ShopTabPoint               	= "Purchase\nCoins";                     // コインを買う
	public static readonly string ShopTabHeart				 	= "Purchase \nHearts";
	public static readonly string ShopTabUnlimitedTicket 	 	= "Unlimited Reading Time";

	public static readonly string ShopPt                     	= "{0} Coins";
	/// <summary>
	/// Bolds the count and ends with \n, so any text joined after it starts on a new line: 2 gives
	/// "[b]2 times[/b] left" followed by a line break.
	/// </summary>
	public static readonly string ShopSaleLimitCount		 	= "[b]{0} times[/b] left\n";
	public static readonly string ShopPriceExc               	= "exc";
	public static readonly string ShopPriceNo               	= "---";
	/// <summary>
	/// Wraps the count in parentheses: 40 gives "(Free Coins: 40)". ShopHeaderHeartFree repeats
	/// this pattern for hearts.
	/// </summary>
	public static readonly string ShopHeaderFree             	= "(Free Coins: {0})";

	public static readonly string ShopHeaderSubscribe        	= "Mon. Acc. Pass Holder";              // アクセスパス契約中
	public static readonly string ShopHeaderSubscribeNone    	= "No Monthly Acc. Pass";             // アクセスパスがない
	public static readonly string ShopHeaderSubscribeStory      = "(Remaining Stories: {0})";

    public static readonly string ShopHeaderUnlimitedTicket		= "Unlimited Reading Time";              // 読み放題契約中
	/// <summary>
	/// Shows three zero-padded integers inside parentheses: 2, 5, 0 gives "(02:05:00 left)". A
	/// value above 99 in the first slot prints all its digits, because D2 sets only a minimum
	/// width.
	/// </summary>
	public static readonly string ShopHeaderUnlimitedTicketTime 	= "({0:D2}:{1:D2}:{2:D2} left)"; // 残り時間
	public static readonly string ShopHeaderNoUnlimitedTicket	= "Unlimited Reading Time Unpurchased"; // 読み放題未購入

	public static readonly string ShopButtonBeginnerHelp    	= "New to the app? Start here!";            // 初心者向け
	public static readonly string ShopButtonSubscribeHelp   	= "About Monthly\nAccess Pass";              // アクセスパス概要
	public static readonly string ShopButtonTorihikiHou    		= "Notation based on the Specified Commercial Transactions\u00A0Act";             // 特定商取引法に基づく表記
	public static readonly string ShopButtonKessaiHou    		= "Notation based on the Act on Settlement";             // 資金決済法に基づく表記

	public static readonly string ShopFreePoint             	= "Free";

	public static readonly string ShopCourseName                = "Pass Type";              // 商品名
	public static readonly string ShopCoursePrice               = "Monthly Fee";              // 月会費用
	public static readonly string ShopCoursePoint               = "Added Coins";              // 付与Pt
	/// <summary>
	/// Breaks the line inside the pass name and appends {0} after "Holder " on the second line. An
	/// empty argument leaves only the trailing space after "Holder".
	/// </summary>
	public static readonly string ShopCourseAdmission           = "Become a Monthly Access\nPass Holder {0}";              // 月会費用

	public static readonly string ShopRestore 					= "Restore Monthly\nAccess Pass";              // リストア
	public static readonly string ShopRestoreMessage 			= "Your membership information will be restored. If you’d like to retrieve previously purchased stories, please transfer your data.";              // リストア

	public static readonly string ShopApiPointSubNormal         = "Coins acquired at the time of purchase have already been added.";
	public static readonly string ShopApiHeartSubNormal         = "Hearts acquired at the time of purchase have already been added.";
	public static readonly string ShopApiUnlimitedTicketSubNormal  = "Unlimited Reading Tickets acquired at the time of purchase have already been sent.";
	/// <summary>
	/// Takes a plan name and a charge: "Gold", "$1" gives "AddGold Pass to your plan?" on the first
	/// line and "New charges ($1)" on the second. There is no space between "Add" and {0}, so any
	/// spacing has to come from the argument.
	/// </summary>
	public static readonly string ShopSubscribeConform          = "Add{0} Pass to your plan?\nNew charges ({1})\nwill occur.";
	public static readonly string ShopSubscribeRestoreSuccess   = "Monthly Access Pass has been restored.";
	public static readonly string ShopSubscribeRestoreNone      = "You do not have a Monthly Access Pass to restore.";
	public static readonly string ShopSubscribeDeprivation      = "Previously held Monthly Access Pass restored.";
	public static readonly string ShopSubscribeExpired          = "Expired data has been removed.\nPlease try signing up again.";

	public static readonly string ShopSubscribeMonth        	= "Pass Holder for {0} month(s)";              // アクセスパス契約月数
	public static readonly string ShopSubscribeGrade        	= "Title: {0}";              // アクセスパス契約会員ランク
	/// <summary>
	/// ShopSubscribeStartDate is Japanese text with a full-width colon, while its neighbours are
	/// English. Each of these takes one argument printed with its own ToString, so a DateTime
	/// passed in uses the current culture's default format.
	/// </summary>
	public static readonly string ShopSubscribeStartDate       	= "入会日：{0}";              // アクセスパス契約開始日
	/// <summary>
	/// The time-zone name after {0} is fixed text and the argument is printed as passed. Converting
	/// the time into that zone has to happen before formatting.
	/// </summary>
	public static readonly string ShopSubscribeEndDate			= "Next Update: {0} JST";              // アクセスパス次回更新日

	/// <summary>
	/// ShopUnlimitedTicket and ShopUnlimitedTicketOverFlow take the same two values. The first puts
	/// the hours on their own line, the second keeps both on one line: "Plan", 24 gives "Plan" then
	/// "(24h)", or "Plan (24h)".
	/// </summary>
	public static readonly string ShopUnlimitedTicket			= "{0}\n({1}h)";				// 読み放題
	public static readonly string ShopUnlimitedTicketOverFlow	= "{0} ({1}h)";
	public static readonly string ShopUnlimitedTicketInfo		= "Details";

	public static readonly string ShopPocessComp            	= "Completed";              // 決済プロセスが終わっいます
	public static readonly string ShopResumePurchase        	= "The previously interrupted purchase will restart.";              // 決済プロセスの再開

	/// <summary>
	/// The ", 6" alignment right-aligns each amount to six characters, and the $ is literal text
	/// because the string has no $ prefix. With 12 and 38 the two lines read "$    12 USD" and "$
	/// 38 USD". A value wider than six characters prints in full and pushes the rest to the right.
	/// </summary>
	public static readonly string ShopAgeConfirm                = "Purchase has been canceled\nfor exceeding the purchase limit.\n\nThis month's purchases: ${0, 6} USD\nAmount left before limit: ${1, 6} USD";
	/// <summary>
	/// Uses the same two aligned amounts as ShopAgeConfirm, after a yes/no question. Both strings
	/// take the same two arguments in the same order.
	/// </summary>
	public static readonly string ShopParentConfirm		        = "You need a parent/guardian's permission\nto purchase.\nDid you receive permission?\n\nThis month's purchases: ${0, 6} USD\nAmount left before limit: ${1, 6} USD";

	/// <summary>
	/// ShopPlusPoint and ShopMinusPoint write the sign themselves, so a signed argument gets a
	/// second sign: passing -5 to ShopMinusPoint prints "--5 Coins".
	/// </summary>
	public static readonly string ShopPlusPoint					= "+{0} Coins";
	public static readonly string ShopMinusPoint				= "-{0} Coins";

	public static readonly string ShopHeaderHeartFree			= "(Free Hearts: {0})";
	/// <summary>
	/// Ends with a colon and no trailing space, so a value joined directly after it touches the
	/// colon.
	/// </summary>
	public static readonly string ShopHeaderInvalidDate     	= "Nearest Expiration Date:";

	/// <summary>
	/// ShopPlusHeart and ShopMinusHeart follow the coin pair above: 3 gives "+3 Hearts", and a
	/// negative argument gets a second sign in the same way.
	/// </summary>
	public static readonly string ShopPlusHeart 				= "+{0} Hearts";
	public static readonly string ShopMinusHeart 				= "-{0} Hearts";

	/// <summary>
	/// Fixes the hour at 3:00 and takes a day and an amount: "A", "B" gives "On A 3:00 B will
	/// expire.". ShopInvalidDouble takes a third argument, joined to the second by a middle dot.
	/// </summary>
	public static readonly string ShopInvalid					= "On {0} 3:00 {1} will expire.";
	public static readonly string ShopInvalidDouble				= "On {0} 3:00 {1}・{2} will expire.";

	public static readonly string ShopHowToUnlimitedTicket		= "What's Unlimited\nReading Time?";

	public static readonly string ShopNoSubscriptionExchange	= "This story cannot be\npurchased with a Monthly Access Pass.";

	/// <summary>
	/// 最後のアイテム切り替え文言
	/// </summary>
	public static readonly string ShopLimitedItemCountDownDate	= "{0} day(s) left";
	/// <summary>
	/// Pads hours, minutes and seconds to two digits: 5, 4, 3 gives "05:04:03 left". The day form
	/// on the line above covers longer spans, and choosing between the two is left to the caller.
	/// </summary>
	public static readonly string ShopLimitedItemCountDownHour	= "{0:D2}:{1:D2}:{2:D2} left";
	public static readonly string ShopBeginnerItemTimeLabel		= "1 time only!";

	/// <summary>
	/// 購入詳細系
	/// </summary>
	public static readonly string ShopSubscribeMessage	= "[888888]\nThe Monthly Access Pass is a monthly subscription ($8.99 USD) that allows you to save big!\n\n◆Become a Member!\nTap the button \"Become a Monthly Access Pass Holder\".\nYou'll be charged $8.99 USD and the Pass will be yours.\n\n◆Pricing/Subscription Period\n >Subscription period: A full month after purchase of subscription.\nEx: Acquired Pass on 8/22 > Subscription lasts until 9/22\n >Pricing: $8.99 USD\n\n◆Automatic Subscription Renewal\nYou will be charged for a full month ($8.99 USD) if you fail to unsubscribe 24 hours before the subscription is set to renew.\nTo unsubscribe and cancel your Monthly Access Pass, go to your Subscriptions page in Google Play and turn off the automatic renewal function.";
	public static readonly string ShopHowToSubscrive	= "About Monthly Access";
	public static readonly string ShopHowToPoint	= "What are Coins?";
	public static readonly string ShopHowToHeart	= "What are Hearts?";

	/// <summary>
	/// ＶＩＰ会員情報　メンバー情報参照
	/// </summary>
	public static readonly string ShopMemberInfoContinueCapiton	= "Continue";
	public static readonly string ShopMemberInfoContinueMonth	= "{0} Months";
	/// <summary>
	/// Prints its arguments in the order {1}/{2}/{0}, so the first one passed appears last: "A",
	/// "B", "C" gives "Next Update: B/C/A JST". ShopMemberInfoBirthday uses the same ordering
	/// without the suffix.
	/// </summary>
	public static readonly string ShopMemberInfoEndDate			= "Next Update: {1}/{2}/{0} JST";
	public static readonly string ShopMemberInfoFreeStoryCaption= "Remaining Stories";
	public static readonly string ShopMemberInfoFreeStory		= "{0} Stories";
	/// <summary>
	/// Starts with the count: 2 gives "2 unexchanged stories will expire with the next update.".
	/// </summary>
	public static readonly string ShopMemberInfoFreeStoryCautionLabel	= "{0} unexchanged stories will expire with the next update.";
	public static readonly string ShopMemberInfoBirthdayCapiton	= "Birthday";
	public static readonly string ShopMemberInfoNoBirthday		= "Not Set";
	public static readonly string ShopMemberInfoBirthday		= "{1}/{2}/{0}";

	//ボーナスアイテム
	public static readonly string ShopBonusItemAddNumber = "+{0}";
	/// <summary>
	/// Colours and bolds the count, then switches colour for the words after it. The count is the
	/// only placeholder.
	/// </summary>
	public static readonly string ShopBonusItemCount	= "[ce5296][b]{0}[/b][0e143a]times left";
	public static readonly string ShopBonusItemNote		= "*Bonus Votes can only be used in certain Events.";

	public static readonly string ShopLoginBonusSetDetial = "Set Details";

	////////////////////////////////////////
	//レビュー系
	public static readonly string ReviewMessage		 	= "How would you rate this story?";
	public static readonly string FreeLabel				= "Read Episode 1 Free";
    /// <summary>
    /// AllFreeLabel has the same text as FreeAnnounceLabel; FreeLabel above states a single free
    /// episode. None of them takes an argument.
    /// </summary>
    public static readonly string AllFreeLabel			= "All Episodes Free";
	public static readonly string ReviewWriteLabel		= "Tell us what you liked about this story!";
	public static readonly string ReviewWriteNoteLabel	= "(You can leave comments even after giving stars.)";
	public static readonly string ReviewWriteButton		= "Comment";
	public static readonly string ReviewCloseButton		= "Close w/o Commenting";

	////////////////////////////////////////
	//クリア画面系
	public static readonly string StoryClearPopupMessage1	= "{0} Epilogue";
	/// <summary>
	/// The six leading spaces are part of the value, so the text is drawn indented. Removing them
	/// shifts the line to the left.
	/// </summary>
	public static readonly string StoryClearPopupMessage2	= "      You have finished reading {0}";
	public static readonly string StoryClearPopupMessage3	= "Read episode {0} for free";
	/// <summary>
	/// Switches colour partway through, so everything from "first free episode" onward is drawn in
	/// the second colour. There is no closing [-], so that colour runs to the end of the string.
	/// </summary>
	public static readonly string NextpPopupMessage         ="[533B21]Would you like to read the [E878C0]first free episode of the next story?";
	public static readonly string NextFreePopupMessage		= "[533B21]Continue[E878C0] to the next story for free?";
	public static readonly string RecommendPopupMessage	    = "[533B21]Recommended for you:";
	/// <summary>
	/// RatingError has the same wording as ReviewMessage; they are separate fields.
	/// </summary>
	public static readonly string RatingError				= "How would you rate this story?";
	public static readonly string RatingMessage				= "Thank you very much!";

	//ストーリー終了時文言
	public static readonly string NextGstoryTitleMessage	= "[000000]Next story[-]";
	/// <summary>
	/// Holds exactly the same text as SearchStrings.RecommendHomeMessage, but this one is a static
	/// readonly field and that one is a const.
	/// </summary>
	public static readonly string RecommendTitleMessage		= "[000000]Recommendations based on recent reads[-]";
	public static readonly string ReadButtonMessage			= "[ffffff]Read 1 Episode free[-]";
	public static readonly string RecommendFreeStoryMessage	= "[000000]Recommended Free Stories[-]";

	//ストーリー末尾配置ボタン文言
	public static readonly string NextStoryPurchaseMessage    = "completed";
	/// <summary>
	/// Takes a name and a price: "Ep. 2", 50 gives "Purchase Ep. 2 (50 Coin)". The unit word does
	/// not change with the number. NextStoryPurchaseButton2 takes only the name.
	/// </summary>
	public static readonly string NextStoryPurchaseButton     = "Purchase {0} ({1} Coin)";
	public static readonly string NextStoryPurchaseButton2    = "Read {0}";

	////////////////////////////////////////
	//利用規約
	public static readonly string TitlePolicy = "Agreement";
	public static readonly string TitlePolicyAgree = "Terms of Use";
	public static readonly string TitlePrivacyPolicyAgree = "Privacy Policy";
	/// <summary>
	/// LabelPolicyAgree and LabelPrivacyPolicyAgree wrap their words in an underline tag, opened
	/// with [u] and closed with [-].
	/// </summary>
	public static readonly string LabelPolicyAgree = "[u]Terms of Use[-]";
	public static readonly string LabelPrivacyPolicyAgree = "[u]Privacy Policy[-]";
	/// <summary>
	/// Built from adjacent literals joined with +. Every operand is a constant, so the compiler
	/// folds them into a single string and nothing is concatenated at run time. The lone "\n"
	/// literal produces an empty line between the two sentences.
	/// </summary>
	public static readonly string PolicyAgreePopupText =
		"Users must agree to\n" +
		"the Terms of Use and Privacy Policy\n" +
		"before using the app.\n" +
		"\n" +
		"Please check the boxes above\n" +
		"'Agree' to continue.";
	public static readonly string PolicyNotAgree = "The game cannot be played until you have agreed to the User Agreement.";

	public static readonly string DisagreeLabel = "If you wish to revoke your agreement, press the button below.";

	public static readonly string DisagreeCautionLavel = "Your game data will reset if you choose to revoke agreement.";

	public static readonly string Disagree = "Revoke agreement";

	public static readonly string PrivacyPolicyTitle = "Privacy Policy";
	/// <summary>
	/// Uses \n\n twice to separate the warning, the question and the note that starts with *. It
	/// takes no argument.
	/// </summary>
	public static readonly string DisagreeCautionMessage = "All of your game data will reset.\nDo you still wish to revoke your agreement?\n\n*Make sure you have registered a Transfer Account before proceeding.";
	public static readonly string AttentionTitle = "[b]ATTENTION";
    public static readonly string AttentionPlistMessage      = "You cannot use this app as this device ID is already in use. Please reinstall the app from the store. If you have any questions, do not hesitate to contact us using the link below.";
	public static readonly string AttentionButton = "Contact Us";

	/// <summary>
	/// Starts with a colour tag and has no closing [-], so the whole message is drawn in that
	/// colour.
	/// </summary>
	public static readonly string LackSpace = "[000000]There is not enough memory on your device.\n\nYou may not be able to play this app properly if you do not have enough space.";

	public static readonly string ExternalBrowserMessage = "Go to the web page?";

	public static readonly string CacheClearMessage = "All cached image data on the device will be cleared.";
	public static readonly string CacheClearEnd     = "Cache has been cleared.";

	/// <summary>
	/// Changes colour three times: the opening words in one colour, the word "name" in another,
	/// then the first colour again before the line break.
	/// </summary>
	public static readonly string NameTitle = "[0e143a]This is the [ce5296]name[0e143a]\nthat will be used in the stories.";
	public static readonly string NameWarn = "*Emojis cannot be used.";
	public static readonly string ProfileLabel = "Edit Profile";
	public static readonly string NickName = "Nickname";
	public static readonly string GuestNickName = "Guest";
	public static readonly string FirstName = "First Name";
	public static readonly string LastName = "Last Name";
	public static readonly string BirthDay = "Birthday";
	public static readonly string BirthDayYear = "Year";
	public static readonly string BirthDayMonth = "Month";
	public static readonly string BirthDayDay = "Day";
	public static readonly string NickNameInputError	    = "There was a problem with the nickname you entered.";
	public static readonly string NameInputError = "There was a problem with the last name you entered.";
	public static readonly string NameWidthError = "Non-English characters cannot be entered.";
	public static readonly string FirstNameInputError	    = "There was a problem with the first name you entered.";
	public static readonly string BirthDayInputError	    = "There was a problem with the birthday you entered.";
	public static readonly string NamePostComp = "Registration complete";
	public static readonly string ProfileImage = "Profile Image";
	public static readonly string SelectProfileImage = "Choose an image";
	/// <summary>
	/// The limits 30 and 95 are written into these captions, not taken from a placeholder. Changing
	/// an input field's real limit does not update the text.
	/// </summary>
	public static readonly string CharactersWitin30 = "30 char. max";
	public static readonly string CharactersWitin95 = "95 char. max";
	public static readonly string InTheStoryMessage = "(In Story)";
	public static readonly string Introduction = "Introduction";
	public static readonly string AttentionMessage = "By contacting us you agree to the privacy policy (located here: http://www.storypublisher.example/en/privacy/) You are choosing to give us your personal information. Please note that failure to provide a correct email address may interfere with services.";
	public static readonly string Save = "Save";
	public static readonly string DisplayReview = "This information will be viewable in comments.";
	public static readonly string DisplayReviewAttention	= "(To make your profile private, please check the \"Make Profile Private\" box below)";
	public static readonly string PrivateProfile		= "Make Profile Private";
	public static readonly string PrivateProfileAttention = "This will hide your profile from others.\nYour nickname in comments will be shown as [No Name].";
	public static readonly string BirthdayInfoTitle = "Birthday";
	/// <summary>
	/// BirthdayInfoYear, BirthdayInfoMonth and BirthdayInfoDay attach the unit straight to the
	/// number with no space: 5 gives "5Month".
	/// </summary>
	public static readonly string BirthdayInfoYear = "{0}Year";
	public static readonly string BirthdayInfoMonth = "{0}Month";
	public static readonly string BirthdayInfoDay = "{0}Day";
	public static readonly string BirthDayAttention = "*You cannot change your birthdate after registering it.";
	public static readonly string IconGetButton	      = "Received";
	public static readonly string IconNotGetButton    = "Unclaimed";
	public static readonly string IconTitleSort	      = "List by Title";
	public static readonly string IconNotPricelabel   = "---";
	public static readonly string IconExchangelabel   = "Purchase";
	/// <summary>
	/// Takes the coin cost: 200 gives "Get by exchanging 200 coins?".
	/// </summary>
	public static readonly string IconExhangeConfirm = "Get by exchanging {0} coins?";
	/// <summary>
	/// Uses a full-width colon before the value: 80 gives "Current Coins：80 coins".
	/// </summary>
	public static readonly string IconExchangeUserPoint = "Current Coins：{0} coins";
	public static readonly string BackProfile = "Profile";
	public static readonly string SelectIconButton = "Select Image";
	public static readonly string NotFoundIcon = "No Icons Available";
	public static readonly string AnnounceNewIcon = "New Icon\nAdded";
	public static readonly string IconSetHeader      = "Change Profile Image";
	public static readonly string IconSetButton      = "Choose this image";


	/// <summary>
	/// 期間限定フリーストーリー（期限切れ前おみせメッセージ）テロップ白抜きラベル
	/// </summary>
	public static readonly string MessageSmallPopupBalloonLabel      = "Special Deal!";

	////////////////////////////////////////////////////////
	//ストーリーインフォアラート
	public static readonly string ReadTrial              = "Read a Sample";
	public static readonly string ReadAllFree            = "Read whole story for free";
	public static readonly string ReadUnlimited          = "Unlimited Reading Time";
	/// <summary>
	/// Puts the price on a second line: 80 gives "Ending Set " then "80 Coins". The space before \n
	/// stays at the end of the first line. EndSet below has the first word pair alone.
	/// </summary>
	public static readonly string EndSetPoint            = "Ending Set \n{0} Coins";
	public static readonly string EndSet                 = "Ending Set";

	/// <summary>
	/// PurchaseStory is the plain "{0} Coins" pattern, and PointChapter further down holds
	/// identical text.
	/// </summary>
	public static readonly string PurchaseStory			 = "{0} Coins";
	public static readonly string ReadMore               = "Continue";
	public static readonly string ReadPrologue           = "Read the Prologue";
	public static readonly string EpisodeList            = "Episode List";
	/// <summary>
	/// AddToCart and RemoveFromCart are the two captions of one toggle, and both break after the
	/// first line with \n.
	/// </summary>
	public static readonly string AddToCart				 = "Add to \nWish List";
	public static readonly string RemoveFromCart		 = "Remove from \nWish List";
	public static readonly string Share             	 = "Share";
	/// <summary>
	/// Only wraps the number in parentheses: 12 gives "(12)".
	/// </summary>
	public static readonly string ReviewCount		     = "({0})";


	////////////////////////////////////////////////////////
	//ストーリー選択アラート

	public static readonly string FreeChapter            = "Free";
	public static readonly string RewardChapter            = "Free after viewing clip";
	public static readonly string PointChapter           = "{0} Coins";
	/// <summary>
	/// Ends with a tab character, \t, which is part of the value, so the label receives trailing
	/// whitespace after "Purchased".
	/// </summary>
	public static readonly string PurchaseChapter        = "Purchased\t";
	public static readonly string StoryDownload          = "Download\n Story";
	public static readonly string ReStoryDownload        = "Downloaded. \n(Redownload)";
	public static readonly string TitleGuide	   	     = "Title info";
	public static readonly string ReadFirst              = "Read a Sample";
	/// <summary>
	/// Takes the chapter name: "Episode 3" gives "Read Episode 3".
	/// </summary>
	public static readonly string ReadChapter            = "Read {0}";
	/// <summary>
	/// Inserts {0} directly before the words and closes with [-], so whatever is passed as {0} is
	/// placed verbatim in front: "[ff0000]", "2 days" gives "[ff0000]Remaining: 2 days[-]".
	/// StoryRelease below has the same shape with fixed text after {0}.
	/// </summary>
	public static readonly string StoryRemaining         = "{0}Remaining: {1}[-]";
	public static readonly string StoryRelease           = "{0}Now Available![-]";
	public static readonly string FirstRemind            = "Starting from Episode 1will erase previous play data. Would you like to continue?";
	public static readonly string ChoicePossession       = "Collector's Edition";
	public static readonly string BestStory              = "BEST Stories";
	/// <summary>
	/// ReviewNumber and CheckReview hold identical text. Each takes the comment count: 7 gives
	/// "Comments(7)".
	/// </summary>
	public static readonly string ReviewNumber           = "Comments({0})";
	public static readonly string CheckReview            = "Comments({0})";
	//ストーリー選択の人物のページに行くページ
	public static readonly string LandindPage            = ">>Sample image";
	//アラートが限界でた
	public static readonly string AlertMessage           = "You have reached the\nmaximum amount of pop-ups.\n\nContinuing may cause an error\nwith the app.\n\nWe recommend closing all\npop-ups before proceeding.";
	//SNSにシェアするメッセージ
	public static readonly string ShareMessage           = "Check out \"{0}\" in #Love365 ";

	//ギフトに送るモーダル
	public static readonly string GiftRemind             = "Would you like to gift\n\"{0}\"\nto a friend?";
	//ギフトで送れないストーリーが表示中にモーダル
	public static readonly string GiftAttentionMesage    = "You cannot purchase this story as your friend has already sent it to you!\nGo to your Gift Box to claim it.";
	public static readonly string GiftButtonLabel        = "Gift Box";
	public static readonly string GiftBoxTitle           = "Gift Box";
	public static readonly string GiftBoxNoGiftLabel     = "There are no gifts.";
	public static readonly string GiftBoxTimeLimitLabel  = "Time limit";
	public static readonly string GiftBoxAcquireAllButtonLabel = "Receive All";
	public static readonly string AcquiredSuccessMessage = "Gifts received.";
	public static readonly string NotAcquiredUnexpectedErrorMessage = "Could not receive the gifts.";
	/// <summary>
	/// Follows ExchangeItemText with Hearts instead of Coins: "Ticket" gives "Exchange Hearts for
	/// Ticket?".
	/// </summary>
	public static readonly string ExchangeHeartItemText  = "Exchange Hearts for {0}?";
	public static readonly string ContinueReadingMessage = "Continue reading?";
	public static readonly string ReturnTitleTopLabel    = "Return to Title top page";

	////////////////////////////////////////////////////////
	//LivePlistページ
	//クーポン貼り付けバルーン
	public static readonly string CouponStoryBalloon            = "Coupons Valid";
	/// <summary>
	/// Splits "Heart Coupons" and "Valid" over two lines, while CouponStoryBalloon above keeps its
	/// words on one line.
	/// </summary>
	public static readonly string LoveChoiceCoupon              = "Heart Coupons\nValid";
	public static readonly string ReviewSeeMoreLabel			= "See more >";
	/// <summary>
	/// SaleDiscountPoint and SaleAfterPoint show a reduction and a new price as two separate
	/// strings: 100 and 400 give "100 Coins Off!" and "→ 400 Coins". Neither string computes the
	/// other number.
	/// </summary>
	public static readonly string SaleDiscountPoint             = "{0} Coins Off!";
	public static readonly string SaleAfterPoint                = "→ {0} Coins";
	public static readonly string LoveChoiceDiscount            = "Free for a limited time!";
	public static readonly string TimeSaleTitleLabel            = "Limited Time Sale!";
	public static readonly string TimeSaleLabel                 = "Limited Time!";
	public static readonly string TimeSaleEndLabel              = "Sale ends in...";
	public static readonly string TimeSaleCautionLabel1st       = "*This is a ONE TIME ONLY offer.";
	/// <summary>
	/// Holds the full text of TimeSaleCautionLabel3rd followed by a second note after \n.
	/// </summary>
	public static readonly string TimeSaleCautionLabel2nd       = "Sale will not reappear if you read previous story again.\n*Price will return to normal once countdown concludes.";
	public static readonly string TimeSaleCautionLabel3rd       = "Sale will not reappear if you read previous story again.";
	public static readonly string TimedOutSaleLabel             = "Sale has timed out.";
	/// <summary>
	/// TimeSaleAfterPoint, TimeSaleBeforePoint and TimeSaleDiscountPoint repeat the texts of
	/// SaleAfterPoint, the plain coin pattern and SaleDiscountPoint. They are separate fields, so
	/// timed-sale wording can be changed without touching the ordinary sale.
	/// </summary>
	public static readonly string TimeSaleAfterPoint            = "→ {0} Coins";
	public static readonly string TimeSaleBeforePoint           = "{0} Coins";
	public static readonly string TimeSaleDiscountPoint         = "{0} Coins Off!";
	public static readonly string TimeSaleLabelPurchase         = "Purchase";

	////////////////////////////////////////////////////////
	//アルバムページ
	public static readonly string AlbumMainButton				= "Main Stories";
	public static readonly string AlbumSpecialButton			= "Special Stories";
	public static readonly string AlbumTitleLabel               = "Titles";
	public static readonly string AllPullDown                   = "All";
	public static readonly string AlbumOwned                    = "Owned";
	/// <summary>
	/// Puts the price in parentheses on a second line: 900 gives "Buy Story" then "(900 Coins)".
	/// </summary>
	public static readonly string AllPurchaseLabel              = "Buy Story\n({0} Coins)";
	/// <summary>
	/// ChapterPurchaseLabel takes a name and a price on two lines. ChapterNoPurchaseLabel below
	/// takes only the name and has no price line.
	/// </summary>
	public static readonly string ChapterPurchaseLabel          = "Purchase {0} \n({1} Coins)";
	public static readonly string ChapterNoPurchaseLabel        = "Purchase {0}";
	public static readonly string RegCourseLabel                = "Register for a Monthly Access Pass";
	/// <summary>
	/// Shortens the unit to "C": 300 gives "Buy Ending Set (300C)".
	/// </summary>
	public static readonly string EndPurchaseLabel              = "Buy Ending Set ({0}C)";
	public static readonly string EndHelpLabel					= "What's the \"Ending Set\"";
	public static readonly string LoveChoiceEndHelpLabel				= "What is Love Choice?";
	/// <summary>
	/// Attaches "Episode(s)" straight after the number: 4 gives "Bookmark: 4Episode(s)". AlbumLabel
	/// below adds a space: 12 gives "12 images".
	/// </summary>
	public static readonly string ContinueLabel                 = "Bookmark: {0}Episode(s)";
	public static readonly string AlbumLabel                    = "{0} images";
	public static readonly string StoryTabLabel                 = "Stories";
	public static readonly string AlbumTabLabel                 = "Album";
	public static readonly string SaveAlbumImage				= "Save";
	public static readonly string SavedMessage					= "Saved";
	public static readonly string SaveFailedMessage				= "Failed";

	////////////////////////////////////////
	//カムバックボーナス系

	public static readonly string ComebackBonusDayLabel = "Day {0}";

	////////////////////////////////////////
	//ギフト系
	public static readonly string TopLabelGift				= "Gift Page";
	public static readonly string TopLabelConfirm			= "Confirm Page";
	public static readonly string MessageLabelGift     		= "Please enter your friend's Support ID.";
	public static readonly string MessageLabelConfirm		= "Make sure the following information is correct.";
	public static readonly string TitleSupportId      		= "Your Friend's Supprt ID";
	public static readonly string NoticeSubjectLabel  		= "<Important>";
	/// <summary>
	/// One string holding twelve numbered rules, each starting with a circled digit and separated
	/// by \n. Nothing generates the digits, so adding or removing a rule means renumbering them by
	/// hand.
	/// </summary>
	public static readonly string NoticeDetailLabel   		= "①You must use your own Coins to send gifts.\n②You cannot send a friend an item they already own.\n③You cannot give Love Choice stories, Bundles or Ending Sets to friends.\n④You cannot be refunded for a gift once it's been sent.\n⑤You cannot send a gift to yourself.\n⑥The recipient will have a three-month window to collect the gift.\n⑦You cannot get a gift back once it's been sent.\n⑧You cannot gift someone a story if they have purchased individual episodes from that story.\n⑨If you delete the app before acquiring the story from your Gift Box, you will be unable to reclaim it.\n⑩Be wary of posting your Support ID on social media.\n⑪Story Publisher Inc. is not responsible for any issues caused by posting Support IDs to social media.\n⑫Story Publisher Inc. will not intervene in disagreements between players, etc.";
	public static readonly string SupportIdNotInputMessage	= "Please enter a Support ID.";
	public static readonly string OwnSupportIdErrorMessage	= "You cannot send yourself gifts.";
	public static readonly string SupportIdErrorMessage  	= "There was an error in the Support ID you entered.";
	public static readonly string ConfirmButtonLabel  		= "Confirm";
	public static readonly string SendButtonLabel     		= "Gift to My Friend";
	public static readonly string FProfileSubjectLabel		= "【Your Friend's Profile】";
	/// <summary>
	/// Three values on three lines, each after a bold caption: "A", "B", "C" gives "Nickname: A",
	/// "First Name: B" and "Last Name: C". The arguments must come in that order.
	/// </summary>
	public static readonly string FProfileDetailLabel 		= "[b]Nickname: [/b]{0}\n[b]First Name: [/b]{1}\n[b]Last Name: [/b]{2}";
	public static readonly string GiftStorySubjectLabel		= "【Story to Gift】";
	public static readonly string GiftStoryDetailLabel 		= "[b]Title: [/b]{0}\n[b]Story: [/b]{1}";
	public static readonly string UseCoinsSubjectLabel		= "【Coins to Use】";
    /// <summary>
    /// Cost comes first, then balance: 300, 1200 gives "Cost: 300 Coins" then "Current Coins: 1200
    /// Coins". UseCoinsSaleDetailLabel below has no placeholder.
    /// </summary>
    public static readonly string UseCoinsDetailLabel 		= "[b]Cost: [/b]{0} Coins\n[b]Current Coins: [/b]{1} Coins";
	public static readonly string UseCoinsSaleDetailLabel	= "This item can only be sent at its original price.";
	public static readonly string ExpiredDateSubjectLabel 	= "【Gift must be collected before】";
	public static readonly string PossessionErrorMessage 	= "We're sorry, your friend already has this item.\nPlease select another story.";

	////////////////////////////////////////
	//きょうから無料
	public static readonly string CountDown                = "Free after {0:D2}:{1:D2}:{2:D2}!";

	////////////////////////////////////////
	//きょうから無料
	public static readonly string CharaGuide               = "Characters";
	public static readonly string ReadStory                = "Read a Main Story";
	public static readonly string AllCharaClearMessage     = "All characters have already been purchased.";
	public static readonly string NextCharaMessage         = "Meet your next boyfriend?";
	/// <summary>
	/// Pads two values: 3, 5 gives "Free after 03:05!". CountDown further up has a third, seconds
	/// slot.
	/// </summary>
	public static readonly string NextCharaCountDown       = "Free after {0:D2}:{1:D2}!";
	public static readonly string NextCharaCheckMessage    = "[0E143AFF]You cannot return to this character after proceeding. OK?[-]";
	/// <summary>
	/// Takes the hours as {0} without padding: 6 gives "Shorten waiting time by 6 hours with ♡ x
	/// 1!" inside one colour tag closed by [-].
	/// </summary>
	public static readonly string HeartReductionTime       = "[CE5296FF]Shorten waiting time by {0} hours with ♡ x 1![-]";
	public static readonly string NextCharaWaiting          = "Please wait for a short time.";
	public static readonly string HeartLack                = "Not enough ♡. Please try again after getting more.";
	public static readonly string DailyFreeErrorMessage    = "All characters have already been purchased. Please wait for new characters to be added.";
	public static readonly string NextChara                = "Meet your next boyfriend.";
	/// <summary>
	/// {0:D1} asks for at least one digit, which for an integer matches its plain form: 0 gives "0"
	/// and 12 gives "12". Unlike a bare {0}, it throws FormatException for a double. NowHeart and
	/// ExchangeHeart below use the same specifier.
	/// </summary>
	public static readonly string SkipNextChara            = "[000000]Use ♡ ×{0:D1}[-] to meet your next boyfriend.";
	public static readonly string NowHeart                 = "[FF0000FF](Current number of ♡ : {0:D1})[-]";
	public static readonly string ExchangeHeart            = "You used ♡ × {0:D1}. Go meet your next boyfriend!";
	/// <summary>
	/// Fills two padded values into the waiting time: 1, 30 gives "Wait 01:30", after which the
	/// colour switches for the rest of the sentence.
	/// </summary>
	public static readonly string ChoiceUseHaert           = "[CE5296FF]Wait {0:D2}:{1:D2}[0E143AFF] or use ♡ [0E143AFF] to meet your next boyfriend![-]";

	///////////////////////////////////////////////////////
	//クーポンとポイントの獲得履歴
	public static readonly string CampaignButtonHistory     = "Received Gifts";
	public static readonly string CampaignNoDataLabel       = "There are no gifts to obtain.";
	public static readonly string ReceiveItemNoDataLabel    = "No Items available.\nCheck Campaigns to receive\nItems!";
	public static readonly string GiftNoDataLabel           = "No Coins/Hearts available.";
	public static readonly string GiftGetMessage            = "Received.";
	/// <summary>
	/// The 90-day period is written into the text, not supplied through a placeholder, so the
	/// sentence does not follow any value computed elsewhere.
	/// </summary>
	public static readonly string GiftGetLabel              = "Coins and Hearts gotten for free will expire after 90 days. You can check to see when they'll expire by checking the Shop for details.";
	public static readonly string GiftGetLimitLabel         = "Available until: {0} JST";
	/// <summary>
	/// GiftGetPointLabel ends in \n and GiftGetHeartLabel does not, so joining the heart line after
	/// the coin line gives two lines: 10 and 3 give "Coins: 10" then "Hearts: 3".
	/// </summary>
	public static readonly string GiftGetPointLabel         = "Coins: {0}\n";
	public static readonly string GiftGetHeartLabel         = "Hearts: {0}";
	public static readonly string NotAcquiredExceedTimeLimitMessage   = "Not acquired due to\ntime limit exceed on item.";
	public static readonly string NotAcquiredAmountLimitMessage       = "Not acquired due to\namount limit reached.";
	public static readonly string CouponNoDataLabel			= "You have no coupons.";
	/// <summary>
	/// CouponUseLimit, CouponUseLimitless and CouponUseLimitOut cover the same cases as
	/// CouponLimitDate and CouponNoLimitDate but use a full-width colon after "Valid". The
	/// six-argument form needs all six values, or formatting throws.
	/// </summary>
	public static readonly string CouponUseLimit				= "Valid：{0}/{1}/{2} - {3}/{4}/{5}";
	public static readonly string CouponUseLimitless			= "Valid：{0}/{1}/{2} - indefinitely";
	public static readonly string CouponUseLimitOut			= "Valid：Expired";
	public static readonly string CouponTargetStory			= "Check Applicable Stories";
	public static readonly string CouponTargetGacha			= "Check VIP Room Events";
	public static readonly string AllPurchasedLabel    		= "You've already purchased all applicable stories.";
	public static readonly string SortByReleaseDay		= "List by Release";
	public static readonly string SortByNewStory			= "List by Newest";
	public static readonly string NoStoryLabel        		= "There are no applicable stories available.";
	/// <summary>
	/// Prints {1} and {2} before {0}: "Day 1", "Coupon", 2 gives "You have received", then
	/// "Coupon:2x", then "as a bonus for Day 1.".
	/// </summary>
	public static readonly string CouponGetDetailText		= "[0E143AFF]You have received\n[CE5296FF]{1}:{2}x\n[0E143AFF]as a bonus for {0}.";
	public static readonly string CouponGetHeaderLabel		= "Get Coupon";
	/// <summary>
	/// The three-field timer with no words: 1, 2, 3 gives "01:02:03".
	/// </summary>
	public static readonly string UnlimitedTicketCountDown	= "{0:D2}:{1:D2}:{2:D2}";

	////////////////////////////////////////
	//ログイン引き継ぎ
	////////////////////////////////////////
	public static readonly string TransferConfirmMessage    = "The following data will be transferred. Is this okay? \n\nMail Address: {0}";
	public static readonly string TransferCompleteMessage   = "Data transfer completed.";
	public static readonly string TransferFailedMessage		= "Could not transfer data.";
	/// <summary>
	/// Takes two values, each on its own line under its heading, with blank lines between the
	/// blocks. Both are inserted exactly as given.
	/// </summary>
	public static readonly string RegisterConfirmMessage    = "The follow information will be registered.\n Is this okay?\n\n Mail Address: \n{0}\n\n Password:\n{1}";
	public static readonly string RegisterTransferIdCompleteMessage = "Mail address & password successfully registered.";
	public static readonly string RegisterPasswordCompleteMessage   = "Password successfully registered.";
	public static readonly string RegisterGoogleCompleteMessage     = "Account now linked.";
	public static readonly string GoogleAccountErrorMessage         = "Failed to link account.";
	public static readonly string TransferIdNotInputMessage	= "No mail address has been entered.";
	public static readonly string TransferInfoNotInputMessage      = "No mail address and/or password has been entered.";
	public static readonly string TransferInfoNotRegisterMessage   ="The mail address and password are not registered.";
	public static readonly string TransferPasswordMissMessage		= "Incorrect password";
	public static readonly string TransferPasswordErrorMessage		= "Either your password has not been entered, or the format is incorrect.";
	public static readonly string TransferInfoErrorMessage         = "Either your mail address or password has not been entered, or the format is incorrect.";
	public static readonly string TransferIdDuplicateMessage		= "The mail address you have entered is already in use.";
	public static readonly string TransferMailAddressDuplicateMessage = "This mail address and password combination is already registered.";
	/// <summary>
	/// Switches between two six-digit colour tags to pick out key words. There is no [-] anywhere,
	/// so each colour runs until the next tag.
	/// </summary>
	public static readonly string TransferRegisterCausion           = "[0e143a]In order to transfer data you need a registered [ce5296]mail address [0e143a]and [ce5296]password[0e143a].\nPlease make sure you have registered a transfer account.\n\n[0e143a]The mail address and password you register are encrypted, meaning that [ce5296]Story Publisher Inc. cannot look up your mail address or password. [0e143a]Please make sure to save your registered information in a safe and secure location.";
	/// <summary>
	/// Puts {0} in its own colour and switches back before the typographic apostrophe: "A" gives
	/// "A’s account." in the first colour after the name.
	/// </summary>
	public static readonly string TransferFbConfirmNoticeMessage	= "[10143A]The following player data is linked to\n [FF0000]{0}[10143A]’s account.";
	public static readonly string TransferFbCompleteMessage		= "Link completed.";
	public static readonly string TransferFbLogoutMessage			= "Successfully logged out.";
	public static readonly string TransferFbError1Message			= "Data cannot be transferred to your current device.";
	public static readonly string TransferFbError2Message			= "Facebook login could not be completed.";
	public static readonly string TransferFbError3Message			= "Facebook account unlinked.\nPlease login again.";

	////////////////////////////////////////
	//期間限定ストーリーバンドル
	public static readonly string StoryList = "Story List";
	public static readonly string StoryBundle             = "Purchase Discount Sets";
	public static readonly string BundleListDetail			= "Tap to confirm";
	public static readonly string CanNotPurchaseMessage   = "Set cannot be purchased due to duplicate items.";
	/// <summary>
	/// A fixed run of ten hyphens inside a strike tag and a colour tag. It has no placeholder, so
	/// its length never changes.
	/// </summary>
	public static readonly string TextCrossLabel			= "[FF0000FF][s]----------[/s][-]";
	/// <summary>
	/// Whitespace, a line break and an arrow. The leading spaces and the spaces before ⇒ are part
	/// of the value and set where the arrow appears on its line.
	/// </summary>
	public static readonly string BeforePurchasePoint		= "           \n      ⇒ ";
	/// <summary>
	/// SaleBundleRemindMessage and BundleRemindMessage differ only in the words "special value set"
	/// before the quoted name. Both take the set name as {0}, printed in double quotes in its own
	/// colour.
	/// </summary>
	public static readonly string SaleBundleRemindMessage = "[0e1438]Purchasing this item\nmeans you will no\nlonger be able to purchase\nspecial value set[ce5396]\"{0}\"[0e1438].\nPurchase anyway?";
	public static readonly string BundleRemindMessage = "[0e1438]Purchasing this item\nmeans you will no\nlonger be able to purchase\n[ce5396]\"{0}\"[0e1438].\nPurchase anyway?";
	public static readonly string BundleExchangeNotReplaced		= "Cannot be Exchanged";
	public static readonly string BundleExchangeComp		=	"Already Exchanged";
	/// <summary>
	/// Puts "OFF" on a second line: 200 gives "200 Coins" then "OFF".
	/// </summary>
	public static readonly string BundleSaleLabel			= "{0} Coins\nOFF";
	public static readonly string BundleWarningLabel			= "*Outfits, Dialogues, Backgrounds and BGM can only be set\nby going to \"His Room\" inside the VIP Room.";
	public static readonly string BundleWarningLabel2			= "Tap the image below to purchase items separately.";
	public static readonly string BundleLimitMessage		= 	"Item is no longer available.";

	////////////////////////////////////////////////////////
	//お気に入り一覧ページ
	public static readonly string FavoriteTitleListMessage = "Favorites";
	public static readonly string FavoriteTitleListToBookshelfMessage = "Bookshelf";

	////////////////////////////////////////
	//　読み放題系
	public static readonly string UnlimitedTicketTimeOverMessage 	= "[ce5396]{0}\n[0e1438]{1} has passed.";
	/// <summary>
	/// Puts the elapsed time {0} in the first line and the plan name {1} alone on the second: "a
	/// day", "Plan" gives "It's been a day, so", "Plan", "has ended.". The field above takes its
	/// two values the other way round.
	/// </summary>
	public static readonly string UnlimitedTicketTimeOverNotScriptMessage 	= "[0e1438]It's been {0}, so\n[ce5396]{1}\n[0e1438]has ended.";
	/// <summary>
	/// One colour tag at the start covers all three paragraphs, which are separated by a blank
	/// line. It takes no argument.
	/// </summary>
	public static readonly string UnlimitedTicketFinishMessage 		= "[ce5396]Did you have a good time reading?\n\nPlease continue to enjoy playing\nLove 365: Find Your Story.";

	////////////////////////////////////////
	//投票系
	public static readonly string VoteCommonMultiRanking		= "General Ranking"; // 全体ランキングの「全体枠での順位」行のラベル
	/// <summary>
	/// 5 gives "Current Votes: 5".
	/// </summary>
	public static readonly string VoteCommonTicketItemLabel	= "Current Votes: {0}"; // いま選択しているキャラへの投票に使える票数（複数投票数一行ボタン）
	/// <summary>
	/// Opens an eight-digit colour tag and has no closing [-]: 120 gives "[E52A90FF]120 Votes", and
	/// the colour continues over any text that follows in the same label.
	/// </summary>
	public static readonly string VoteCommonRankingTicket		= "[E52A90FF]{0} Votes"; // [順位] があるカテゴリでのランキング票数（順位の行に表示）

	public static readonly string VotePopupRangeAllLabel			= "All"; // 投票対象者選択ポップアップの「全体」見出し
	public static readonly string VotePopupVoteButton			= "Vote"; // 投票対象者選択ポップアップの「投票する」ボタン

	/// <summary>
	/// A bare {0}, so it adds no words of its own; a null argument formats as an empty string.
	/// </summary>
	public static readonly string VoteConfirmPopupCharaName		= "{0}"; // 最終確認ポップアップに表示される誰に投票するかのキャラ名表記
	public static readonly string VoteConfirmPopupNeedTicket	= "Votes Needed: {0}"; // 「利用で必要な票数は？？票です」ってやつ

	public static readonly string VoteConfirmMessage				= "Cast your vote?"; // 誰に投票するか最終確認ポップアップ見出し
	public static readonly string VoteStatusNotVote				= "Event has ended.\nThank you for participating."; // 投票してから「投票は終了しました」など
	public static readonly string VoteStatusNotPost				= "Voting period has ended.";
	public static readonly string VoteStatusNotRanking				= "Ranking can't be displayed as the election period has ended.";

	//票数が足りなくて投票する時に出す最終確認文言
	public static readonly string VoteStatusGoTicketExchange		= "[212D7CFF]You don't have enough Votes.\nExchange Hearts for more [E52A90FF]Votes[212D7CFF]?";

	/// <summary>
	/// Prints its second argument first: "Votes", 10 gives "You got 10 Votes".
	/// </summary>
	public static readonly string VoteTicketAcquiredLabel			= "You got {1} {0}";
	/// <summary>
	/// VoteTicketComfirmMessage and VoteTicketComfirmMessageTop start with \n\n, so joining one
	/// after an acquired-label text leaves a blank line between them. Neither takes an argument.
	/// </summary>
	public static readonly string VoteTicketComfirmMessage			= "\n\n*You can view your History by tapping\nyour Votes on applicable Event pages."; // エクスチェンジポップで、票数獲得が終わったら出る文言（キャラ一覧ページのボタン押したら出る）
	/// <summary>
	/// "Event", 10 gives "Event" on the first line and "10 Votes has been sent." on the second.
	/// </summary>
	public static readonly string VoteTicketAcquiredLabelTop		= "{0}\n{1} Votes has been sent."; // エクスチェンジポップで、票数獲得が終わったら出る文言（スタートアップページのボタン押したら出る）
	public static readonly string VoteTicketComfirmMessageTop		= "\n\n*You can view your History by tapping your Votes."; // エクスチェンジポップで、票数獲得が終わったら出る文言（スタートアップページのボタン押したら出る）

	public static readonly string ChatStoryRestart = "Continue from where you left off?";
	public static readonly string ComicStoryPopup = "Continue?\n(Story will close after final episode.)";

	////////////////////////////////////////
	//　彼の部屋
	//リボン
	public static readonly string MyRoomBoldLabel = "[b]{0}[-]";
	/// <summary>
	/// 3 gives "Touch him x 3". MyRoomBoldLabel above bolds its argument and closes with [-].
	/// </summary>
	public static readonly string MyRoomKareTouchLabel = "Touch him x {0}";
	public static readonly string MyRoomMaxLevelLabel = "Your Affection Lv. has maxed out";
	public static readonly string MyRoomTopLevelLabel = "Affection Lv.";
	public static readonly string MyRoomTopSelectCharaButton = "Choose him";
	public static readonly string MyRoomTopViewItemButton = "Acquired Items";
	public static readonly string MyRoomTopSubscriptionButton = "Monthly Access Pass details";
	/// <summary>
	/// Takes two values joined by a slash in bold: 3, 9 ends with "until" followed by a bold "3/9".
	/// The bold opened by [b] is closed by [/b] within the string.
	/// </summary>
	public static readonly string MyRoomTrialNoticeLabel = "[0E143AFF]Try out the VIP Room until[CE5296FF][b]{0}/{1}[/b]";
	/// <summary>
	/// Adds a leading {0} in front of the same bold pair, so it takes three arguments where
	/// MyRoomTrialNoticeLabel takes two.
	/// </summary>
	public static readonly string MyRoomTrialCpNoticeLabel = "[0E143AFF]{0} until [CE5296FF][b]{1}/{2}[/b]";
	//レベルアップ割り込み
	public static readonly string MyRoomLevelUpCharaLabel = "[0e1438]Your Affection Lv.[ce5396]{0}[0e1438] with \nhas increased![-]";
	public static readonly string MyRoomLevelUpItemLabel = "You've won the following";
	public static readonly string MyRoomLevelUpNoItemLabel = "You have obtained no new items.";
	public static readonly string MyRoomLevelUpLabel = "Affection Lv.";
	//キャラ変更時割り込み
	public static readonly string MyRoomLevelUpFirstCharaLabel = "[ce5396]The {0}[0e1438]stories you have read have been added to your total Pts.![-]";
	public static readonly string MyRoomLevelUpFirstLabel = "Current Affection Lv.";
	//キャラ一覧
	public static readonly string MyRoomCharaListPopupHeaderLabel = "Hang out with him";
	public static readonly string MyRoomCharaListPopupAttentionLabel = "You will retain your current Affection Level & Obtained Items.";
	/// <summary>
	/// MyRoomCharaListPopupComfirmFirstMessage and MyRoomCharaListPopupComfirmMessage each take one
	/// name. The first adds a note after a blank line.
	/// </summary>
	public static readonly string MyRoomCharaListPopupComfirmFirstMessage = "Would you like {0}? \n\n*You can add characters later with Coins.";
	public static readonly string MyRoomCharaListPopupComfirmMessage = "Change to {0}?";
	public static readonly string MyRoomCharaListPopupSubmitButton = "Okay";
	public static readonly string MyRoomCharaListPopupCancelButton = "Cancel";
	public static readonly string MyRoomCharaListPopupLevelLabel = "[0e1438]Affection Lv.[ce5396]{0}";
	/// <summary>
	/// Appends the score directly after "Pts.": 50 gives "Total Pts.50".
	/// MyRoomCharaListPopupScorePop below puts the score on the next line instead.
	/// </summary>
	public static readonly string MyRoomCharaListPopupScoreLabel = "Total Pts.{0}";
	public static readonly string MyRoomCharaListPopupScorePop = "Pts.\n{0}";
	//メモリー割り込みラベル
	public static readonly string RoomMemoryPopupRewardStoryTab = "Affection Lv.\nStories";
	public static readonly string RoomMemoryPopupEventStoryTab = "Event Stories";
	public static readonly string RoomMemoryPopupAlbumTab = "Album";
	public static readonly string RoomMemoryPopupMeaageTab = "Messages";
	public static readonly string RoomMemoryPopupNoStoryLabel = "Your Affection Level is not high enough.";
	public static readonly string RoomMemoryPopupHeaderLabel = "Memory";
	public static readonly string RoomMemoryPopupAll = "All";
	public static readonly string RoomMemoryPopupOwn = "Acquired";
	public static readonly string RoomMemoryPopupReadItem = "Read";
	//クローゼット割り込みラベル
	public static readonly string LoveCharaClosetPopupPointText = "{0}";
	/// <summary>
	/// LoveCharaClosetPopupPointText and LoveCharaClosetPopupHeartText are bare {0} templates that
	/// only turn the value into text.
	/// </summary>
	public static readonly string LoveCharaClosetPopupHeartText = "{0}";
	public static readonly string ClosetPopupDressTab = "Outfit";
	public static readonly string ClosetPopupCommentPackTab = "Dialogue";
	public static readonly string ClosetPopupBackGroundTab = "Background";
	public static readonly string ClosetPopupBackGroundMusicTab = "BGM";
	/// <summary>
	/// Shows two numbers as a fraction: 3, 10 gives "3/10". They are not compared, so 12, 10 prints
	/// "12/10" as is.
	/// </summary>
	public static readonly string ClosetPopupItemCounter = "{0}/{1}";
	public static readonly string ClosetPopupHeaderLabel = "Closet";
	public static readonly string ClosetPopupItemAll = "All";
	public static readonly string ClosetPopupItemGet = "Acquired";
	public static readonly string ClosetPopupDecideButton = "Okay";
	/// <summary>
	/// Adds a plus sign and bold: 5 gives "[b]+5[-]", with the bold closed by [-].
	/// </summary>
	public static readonly string MyRoomClosetPopupScoreNum = "[b]+{0}[-]";
	public static readonly string MyRoomClosetPopupChangeItem = "[0e1438]Are you sure you would like {0}?";
	public static readonly string MyRoomClosetPopupNoChangeItem = "You haven't selected anything. \nPlease select an item you'd like to change.";
	public static readonly string MyRoomClosetPopupRemoveItem = "(Remove)";
	public static readonly string MyRoomClosetPopupNoAcquired = "You don't have anything yet.";
	//チケット交換ページ
	public static readonly string MyRoomExchangePopupComfirmMessage = "Would you like to purchase {1} for {0} Coins?";
	public static readonly string MyRoomExchangePopupPointLabel = "Current Coins: {0}";
	public static readonly string MyRoomExchangePopupCharaLabel = "Room Key";
	public static readonly string MyRoomExchangePopupExchangeButton = "Purchase";
	public static readonly string MyRoomExchangePopupBundleExchange = "Purchase\nDiscount Sets";
	//コーヒタイム割り込み
	public static readonly string MyRoomCoffeeTitleLabel = "[b]Candy";
	public static readonly string MyRoomCoffeeUseComfirmLabel = "Use Candy to shorten recovery time?";
	public static readonly string MyRoomCoffeeUsedLabel = "Recovery time shortened!";
	/// <summary>
	/// 30 gives "Acquire with 30 Coins". MyRoomCoffeeExchangePointLabel below is the bare number.
	/// </summary>
	public static readonly string MyRoomCoffeePointLabel = "Acquire with {0} Coins";
	public static readonly string MyRoomCoffeeExchangePointLabel = "{0}";
	public static readonly string MyRoomCoffeeNoLimitTimeLabel = "You have enough energy.";
	public static readonly string MyRoomCoffeeInputError = "There was a problem with the number you input.";
	public static readonly string MyRoomCoffeeShortageLabel = "You do not have enough Coins.";
	public static readonly string MyRoomCoffeeItemCount = "Inventory";
	public static readonly string MyRoomCoffeeTime = "Recovery Time";
	public static readonly string MyRoomCoffeeUseButton = "Use Candy";
	public static readonly string MyRoomCoffeeExchangeLabel = "How many would you like?";
	public static readonly string MyRoomCoffeePoint = "Current Coins";
	public static readonly string MyRoomCoffeeExchangeButton = "Purchase";
	public static readonly string MyRoomCoffeeCloseButton = "Close";
	public static readonly string MyRoomCoffeeRewardLabel = "Watch clips to shorten Recovery Time";
	/// <summary>
	/// Colours and bolds the count: 2 gives a bold "2" followed by " times left".
	/// </summary>
	public static readonly string MyRoomCoffeeRewardCountLabel = "[CE5296FF][b]{0}[/b][-] times left";
	public static readonly string MyRoomCoffeeRewardTomorrow = "See you tomorrow!";
	//期間切れライト割り込み
	public static readonly string MyRoomStatusMessageTrialTitleLabel = "Try out the VIP Room";
	/// <summary>
	/// Wraps a name in 『』, the same as FreeTitleText.
	/// </summary>
	public static readonly string MyRoomStatusMessageTrialCpNameLabel = "『{0}』";
	/// <summary>
	/// The three trial date texts each take two values joined by a slash in a highlight colour.
	/// MyRoomStatusMessageTrialCpDateLabel also bolds them and closes with [/b][-].
	/// </summary>
	public static readonly string MyRoomStatusMessageTrialFirstDateLabel = "[0e1438]Users without a Monthly Acces Pass\ncan try[ce5396] a free trial until {0}/{1}.";
	public static readonly string MyRoomStatusMessageTrialDateLabel = "[0e1438]Trial ends on [ce5396][b]{0}/{1}.";
	public static readonly string MyRoomStatusMessageTrialCpDateLabel = "[0e1438][b]You can enter the VIP Room until [ce5396]{0}/{1}.[/b][-]";
	public static readonly string MyRoomStatusMessageTrialFirstLabel = "Your play history will transfer\nif you decide to become a Monthly Access Pass Holder later.";
	public static readonly string MyRoomStatusMessageTrialLabel = "Get a Monthly Access Pass\nto continue using the VIP Room.";
	//期間切れMAX割り込み
	public static readonly string MyRoomStatusMessageResetTitleLabel = "Your VIP Room Affection level will be reset.";
	/// <summary>
	/// Shows two bold values between colour switches: 6, 1 gives "On 6/1 your Affection level",
	/// with a line break before "for the VIP Room will be reset.".
	/// </summary>
	public static readonly string MyRoomStatusMessageResetDateLabel = "[0e1438]On [ce5396][b]{0}/{1}[/b][0e1438] your Affection level\nfor the VIP Room will be reset.";
	public static readonly string MyRoomStatusMessageResetLabel = "A Monthly Access Pass will let you resume where you left off!";
	//期間切れ後2度目の入会受付割り込みライト
	public static readonly string MyRoomStatusMessageReEnrollmentTitleLabel = "\"VIP Room\"";
	public static readonly string MyRoomStatusMessageReEnrollmentDateLabel = "[0e1438]One month has passed since your\nMonthly Access Pass expired,\nso your Affection has been reset.";
	public static readonly string MyRoomStatusMessageReEnrollmentLabel = "※Your Obtained Item are still available,\nso enjoy your private room with him!";
	public static readonly string MyRoomStatusMessageMonthlyAccessPass = "Monthly Access Pass details";
	//キャラ制限解除画面
	public static readonly string MyRoomCharaReleaseHeaderLabel = "Would you like to use a room key to visit this character?";
	/// <summary>
	/// MyRoomCharaReleaseKeyTitleLabel and MyRoomCharaReleaseSuccessKeyTitleLabel end in a colon
	/// with no value after it. The count shown beside them is not part of these strings.
	/// </summary>
	public static readonly string MyRoomCharaReleaseKeyTitleLabel = "Inventory:";
	public static readonly string MyRoomCharaReleaseKeyUseLabel = "Use key";
	public static readonly string MyRoomCharaReleaseNoLabel = "You can't \nvisit him yet.";


	//キャラ制限解除成功画面
	public static readonly string MyRoomCharaReleaseSuccessHeaderLabel = "You can now visit this character!";
	public static readonly string MyRoomCharaReleaseSuccessKeyLabel = "Room Key";
	public static readonly string MyRoomCharaReleaseSuccessKeyTitleLabel = "Inventory:";

	//キャラ制限解除画面再チャレンジボタン
	public static readonly string MyRoomCharaExchangePointLabel = "{0}";
	public static readonly string MyRoomCharaExchangeHeaderLabel = "You don't have a room key.";
	/// <summary>
	/// 100 gives "Would you like to purchase a room key for 100 Coins?".
	/// </summary>
	public static readonly string MyRoomCharaExchangeConfirmLabel = "Would you like to purchase a room key for {0} Coins?";
	public static readonly string MyRoomCharaExchangeKeyTitleLabel = "Current Coins:";
	public static readonly string MyRoomCharaExchangeKeyUseLabel = "Purchase";
	public static readonly string MyRoomCharaExchangeCancelLabel = "Cancel";
	public static readonly string MyRoomCharaExchangeShortageLabel = "You do not have enough Coins.";

	//アイテムとストーリー追加お知らせ画面
	public static readonly string MyRoomCharaStoryAddLaterAttention = "[0e1438]<Important>\n{0}does not have\nan Affection Lv. Story you can unlock.[ce5396]\n\nYou can still earn Pts.\nnow to unlock the story at a later date\nafter it's released.";
	/// <summary>
	/// Holds the same note as the end of MyRoomCharaStoryAddLaterAttention, but without colour tags
	/// or a placeholder.
	/// </summary>
	public static readonly string MyRoomCharaStoryAddLater = "Affection Lv. Story currently in development. \nStory coming soon. \n\n *You can still earn Pts. now to unlock the story at a later date after it's released.";
	public static readonly string MyRoomCharaNoneItem = "No items obtained";
	/// <summary>
	/// Puts the name {0} on its own line, directly followed by the period.
	/// </summary>
	public static readonly string MyRoomCharaStoryAddMessage = "New Affection Lv. Story Added\n\n Affection Lv. Story added for \n{0}.\n\n *Tap on Memories button in upper-right hand corner to check.";
	//通知予約
	public static readonly string MyRoomNoticeLabel = "Turn VIP Room notifications ON/OFF";
	public static readonly string MyRoomNoticeScoreClear = "Boyfriend Pts. Notifications\n(After completing a story)";
	public static readonly string MyRoomNoticeScoreClearExplanation = "Receive notifications at your Home Screen\nfor Boyfriend Pts. acquired from stories.";
	public static readonly string MyRoomNoticeEndBreak = "\"Break Time\" Notifications";
	public static readonly string MyRoomNoticeEndBreakExplanation = "Receive notifications when your\nboyfriend's Recovery Time has ended.";
	//ボーナスチャンスゲーム中断
	public static readonly string MyRoomBonusChanceMessage1 = "[0E143A]Become a Monthly Access Pass member to spin again![-]";
	/// <summary>
	/// Puts the count in a second colour on its own line: 2 gives "2 more times" between two line
	/// breaks. The first [-] closes the inner colour and the last closes the outer one.
	/// </summary>
	public static readonly string MyRoomBonusChanceMessage2 = "[0E143A]You can play free\n[CE5296]{0} more times[-]\nfor this event![-]";
	/// <summary>
	/// 10 gives "Don't miss this chance to save 10 ♥!".
	/// </summary>
	public static readonly string MyRoomBonusChanceBox = "Don't miss this chance to save {0} ♥!";
	public static readonly string MyRoomBonusChanceRemindMessage = "You'll lose your chance\nto play the event for a\nspecial value.\nQuit anyway?";
	public static readonly string MyRoomBonusChanceRemindBack = "Don't quit";
	public static readonly string MyRoomBonusChanceRemindClose = "Quit";

	//限定ガチャ未プレイ確認モーダル
	public static readonly string MyRoomCompelMessagePlay = "Play";
	public static readonly string MyRoomCompelMessageSkip = "Skip";

	/// <summary>
	/// 限定ガチャを引く・ガチャをOFFにするときのお知らせポップアップ
	/// </summary>
	public static readonly string GachaEventPlayLabel	= "Offer Hearts?";
	/// <summary>
	/// Shows a before and an after count: 10, 7 gives "Current Hearts：10 &gt; 7". The string does
	/// not compute the second value.
	/// </summary>
	public static readonly string GachaEventUseHeart	= "Current Hearts：{0} > {1}";
	public static readonly string GachaEventSkipLabel   = "Skip animation";
	/// <summary>
	/// Lists the required count, then the current one: 5, 2 gives "Required Hearts：  5" and
	/// "Current Hearts：  2", each with two spaces after the full-width colon.
	/// </summary>
	public static readonly string GachaEventLackHeart	= "You do not have enough Hearts.\nWould you like to add more？\n\nRequired Hearts：  {0}\nCurrent Hearts：  {1}";
	/// <summary>
	/// 1 gives "1 Coupon(s) will be used." then "OK?". GachaEventUseCoupon below shows a before and
	/// an after count with ▶ between them.
	/// </summary>
	public static readonly string GachaEventPlayCouponLabel = "{0} Coupon(s) will be used.\nOK?";
	public static readonly string GachaEventUseCoupon	= "Coupons: {0} ▶ {1}";
	/// <summary>
	/// 限定ガチャ解除ヘッダタイトル切り替え
	/// </summary>
	public static readonly string GachaEventReleaseCaption			= "The Event has concluded.\nYou need more Coins to access.";
	/// <summary>
	/// Holds two notes, each starting with * and separated by \n. The second note is the longer
	/// sentence about the free offering.
	/// </summary>
	public static readonly string GachaEventReleaseNote				= "*Simple unlocking an Event will not earn you event prizes.\nYou can earn a random event prize by offering Hearts.\n*If you have not made a free Offering of Hearts while the Event was originally running, then you will be able to make one free offering after unlocking.";
	public static readonly string GachaEventReleaseNote2			= "※There is a chance this Event could re-open.";
	public static readonly string GachaEventReleaseUserPoint		= "Current Coins：{0}";
	/// <summary>
	/// GachaEventReleasePoint repeats the text of GachaEventReleaseGachaPoint and
	/// GachaEventListReleasePoint as a separate field.
	/// </summary>
	public static readonly string GachaEventReleasePoint			= "{0} Coins";
	/// <summary>
	/// Uses the layout of GachaEventLackHeart for coins: 300, 120 gives "Coins needed：  300" and
	/// "Current Coins：  120".
	/// </summary>
	public static readonly string GachaEventReleaseLackPoint		= "You do not have enough Coins.\nWould you like to add more？\n\nCoins needed：  {0}\nCurrent Coins：  {1}";
	public static readonly string GachaReleaseHeader				= "Confirm Purchase";
	public static readonly string GachaReleaseResult				= "Purchase Completed";
	/// <summary>
	/// Puts the quoted name alone on the middle line and a lone ? on the third: "Room A" gives
	/// "Unlock", "\"Room A\"", "?".
	/// </summary>
	public static readonly string GachaReleaseTitleCaption			= "Unlock\n\"{0}\"\n?";
	/// <summary>
	/// 500, 200 gives "Current Coins：500 &gt; 200". GachaReleaseSuccess below quotes the name and
	/// puts "Unlocked" on the next line.
	/// </summary>
	public static readonly string GachaReleasePoint					= "Current Coins：{0} > {1}";
	public static readonly string GachaReleaseSuccess				= "\"{0}\"\nUnlocked";
	public static readonly string GachaReleaseGoEventTop			= "Event Page";
	public static readonly string GachaReleaseFailed 				= "You do not have enough Coins.";
	/// <summary>
	/// GachaReleaseImpossible and GachaPlayExchangeImpossible hold the same generic error text in
	/// separate fields.
	/// </summary>
	public static readonly string GachaReleaseImpossible			= "An error has occurred";
	public static readonly string GachaPlayExchangeImpossible		= "An error has occurred";
	public static readonly string GachaPlayExchangeLackHeart		= "You don't have enough Hearts.";
	public static readonly string GachaPlayExchangeEventOver		= "The Event has concluded.";
	public static readonly string GachaPlayExchangeAlreadyComplete	= "You've completed this Event.";

	/// <summary>
	/// ギャラリー詳細アラート
	/// </summary>
	public static readonly string GachaItemDetailStory	= "Read Story";
	public static readonly string GachaItemDetailIllust	= "Save CG";
	public static readonly string GachaItemDetailBgm	= "Play BGM";
	public static readonly string GachaItemDetailBgmTrial	= "Play Sample";
	public static readonly string GachaItemDetailBackground	= "See BG";
	public static readonly string GachaItemDetailCloset	= "Go to Closet";
	public static readonly string GachaItemDetailNoticeNoMemberHeader = "[0E143A]His Room";
	public static readonly string GachaItemDetailNoticeNoMemberMessage = "[CE5296]Only Monthly Access Pass Members[-][0E143A]\ncan use this feature.";
	/// <summary>
	/// Wraps the double-quoted {0} inside 「」 corner brackets: "A" gives 「"A"」 in the highlight
	/// colour, followed by "yet.".
	/// </summary>
	public static readonly string GachaItemDetailNoticeHeader 	= "You can't visit\n[CE5296]「\"{0}\"」[0E143A]yet.";
	public static readonly string GachaItemDetailNoticeMessage 	= "[0E143A]※Once you can visit him,\nyou can use Outfits and greetings acquired.";

	/// <summary>
	/// Puts {0} alone between two blank lines, so the inserted name stands apart from the question
	/// above and the note below.
	/// </summary>
	public static readonly string RewardStoryPopupPlayInfo 		= "Watch clip to\nread for free?\n\n{0}\n\n*You can reread the story\nuntil 23:59 JST of the day of viewing.";
	/// <summary>
	/// Has the same text as RewardVideoNoMassage further down, in a separate field.
	/// </summary>
	public static readonly string RewardStoryPopupNoPlayMovie   = "No clips currently available.\n\nPlease wait a while\nbefore trying again.";

	/// <summary>
	/// ルーレット用ラベル
	/// </summary>

	public static readonly string RouletteCountLabel 		= "{0} times left";
	public static readonly string RouletteViewingVideoLbal 	= "Watch clips to earn Coins!";
	public static readonly string RouletteTapStopLabel 		= "Here it goes!\nTap to stop!";
	public static readonly string RouletteSkipLabel 		= "Tap \"Skip\"\nto see results now!";
	public static readonly string RouletteTwiceLabel 		= "Earn twice the Coins!\nTry playing again!";
	public static readonly string RouletteFinishLabel 		= "That's all for today!\nCome play again tomorrow!";
	/// <summary>
	/// Puts the prize text on its own first line: "10 Coins" gives "10 Coins", then "acquired from
	/// the roulette", then "will be added automatically.".
	/// </summary>
	public static readonly string RouletteResultMessage 	= "{0}\nacquired from the roulette\nwill be added automatically.";
	public static readonly string RewardCandyResultMessage 	= "Recovery Time has\ndecreased!";

	// 動画広告終了通知モーダル
	public static readonly string RewardVideoNoMassage 		= "No clips currently available.\n\nPlease wait a while\nbefore trying again.";

	//////////////////////////////////////////////
	//general
	//レビュー⇔ユーザー
	public static readonly string NewArrival             = "Newest";
	public static readonly string Like                   = "Like";
	public static readonly string LikeOrder              = "Recommended";
	public static readonly string Spoil                  = "Spoilers";
	/// <summary>
	/// 2, 5 gives "2/5". Nothing here checks that the first number is within the second.
	/// </summary>
	public static readonly string NowPage                = "{0}/{1}";

	////////////////////////////////////////
	//ストーリー再生（通常モード）のダイアログ系
	public static readonly string NovelFinishConfirm		= "Finish reading this story?";
	public static readonly string NovelSecretEnding			= "Secret ending {0} unlocked!";
	public static readonly string NovelEndingClear			= "Ending {0} cleared!";
	/// <summary>
	/// 40, 100 gives "Love 40 / 100".
	/// </summary>
	public static readonly string NovelLoveScore			= "Love {0} / {1}";
	public static readonly string NovelOption				= "Options";
	/// <summary>
	/// NovelOptionBgm and NovelOptionSpeed put the setting value after a space. Passing NovelOn's
	/// text gives "BGM ON".
	/// </summary>
	public static readonly string NovelOptionBgm			= "BGM {0}";
	public static readonly string NovelOptionSpeed			= "SPEED {0}";
	public static readonly string NovelOn					= "ON";
	public static readonly string NovelOff					= "OFF";
	public static readonly string NovelSkipToEnd			= "Skip to the end?";
	public static readonly string NovelSkipToChoice			= "Skip to the next choice?";

	/////////////////////////////////////////////
	// ストーリー詳細からの評価機能系
	////////////////////////////////////////
	public static readonly string StoryReviewReadNext		= ">>Continued";
	public static readonly string StoryReviewWrite			= "Write a Comment";
	public static readonly string StoryReviewReport			= "Report Comment";
	public static readonly string StoryReviewReported		= "Reported.";
	public static readonly string StoryReviewPrivate		= "Hide Comment";

	public static readonly string StoryReviewNickname		= "NO NAME";
	/// <summary>
	/// StoryReviewSpoilMessage and StoryReviewJudgeMessage have the same text as
	/// StoryReviewUserPageSpoilMessage and StoryReviewUserPageJudgeMessage; the two pairs are
	/// separate fields.
	/// </summary>
	public static readonly string StoryReviewSpoilMessage	= "This comment contains spoilers.";
	public static readonly string StoryReviewJudgeMessage	= "This comment is under investigation.";


	/// <summary>
	/// StoryReviewLisNoteTop and StoryReviewListNoteBottom hold the same sentence, the first broken
	/// over two lines.
	/// </summary>
	public static readonly string StoryReviewLisNoteTop		= "You can post a comment\nafter finishing a story.";
	public static readonly string StoryReviewListNoteBottom = "You can post a comment after finishing a story.";
	/// <summary>
	/// A bold heading, a blank line, then the instructions, which quote the button name "Write a
	/// Comment".
	/// </summary>
	public static readonly string StoryReviewListNoReview = "[b]No comments yet.[/b]\n\nTell us what you thought by tapping\nbelow on \"Write a Comment\".";

	///////////////////////////////////////
	//クチコミ編集
	public static readonly string StoryReviewEditInitialTitle		= "Enter Title (30 char. max)";
	/// <summary>
	/// Starts with \n, so its first line is empty, and the paragraphs after it are separated by
	/// blank lines.
	/// </summary>
	public static readonly string StoryReviewEditInitialComment		= "\nPlease tell us your thoughts on the story.\n(You have to give Stars first to comment.)\n\nPlease use the \"Spoilers\" button for comments that contain spoilers.\n\nYou can go to \"Profile Settings\" and set your profile to private to make it invisible.";
	/// <summary>
	/// The limit 1000 is fixed in the text: 250 gives "250/1000 char.", and a count above 1000
	/// prints as is.
	/// </summary>
	public static readonly string StoryReviewEditCommentChar		= "{0}/1000 char.";
	public static readonly string StoryReviewEditCommentButton		= "Post";
	public static readonly string StoryReviewEditHeaderLabel		= "Write Comment";
	/// <summary>
	/// Underlines the single word "here" in a second colour with [u] and [/u]. Each coloured run is
	/// closed with [-] before the next one opens.
	/// </summary>
	public static readonly string StoryReviewEditNote				= "[0E143AFF]We are unable to view your comment due to an error. Please go [-][CE5296FF][u]here[/u][-][0E143AFF].\nEmoji may not display properly, so please avoid using them.[-]";

	///////////////////////////////////
	//クチコミ通報
	public static readonly string StoryReviewReportHeaderTitle			= "Report Comment";
	public static readonly string StoryReviewReportUpperLabel			= "Thank you for supporting Love 365: Find Your Story.\nPlease contact us here to report posts violating our rules.";
	public static readonly string StoryReviewReportUnderLabel			= "We will investigate and respond to any reports made.\nWe are unable to reply directly to reports that have been sent.";
	public static readonly string StoryReviewReportReviewUserTitle		= "Name of Poster";
	public static readonly string StoryReviewReportReviewCommentTitle		= "Comment Contents";
	/// <summary>
	/// StoryReviewReportReasonTitle and StoryReviewReportReasonDetailTitle open [b] with no closing
	/// tag, so bold runs to the end of each string.
	/// </summary>
	public static readonly string StoryReviewReportReasonTitle				= "[b]Reason for Reporting";
	public static readonly string StoryReviewReportReasonDetailTitle		= "[b]Details (1000 char. max)";
	public static readonly string StoryReviewReportReasonNote				= "*required";
	public static readonly string StoryReviewReportReasonTypeLabel1		= "Slander";
	public static readonly string StoryReviewReportReasonTypeLabel2		= "Inappropriate Comments";
	public static readonly string StoryReviewReportReasonTypeLabel3		= "Privacy Violation";
	public static readonly string StoryReviewReportReasonTypeLabel4		= "Other";
	public static readonly string StoryReviewReportButtonLabel			= "Report";

	/////////////////////////////////////
	//ポップアップ
	public static readonly string StoryReviewCheckHeadTitleReviewCheck		= "Confirm";
	public static readonly string StoryReviewCheckConfirmMessage			= "Post this comment?\nPlease confirm \"Contents\" \"Spoiler Settings\" before posting.";
	/// <summary>
	/// The five-minute figure is fixed text, not a placeholder.
	/// </summary>
	public static readonly string StoryReviewCheckAllRightMessage			= "It may take up to 5 minutes for comments to appear.";
	public static readonly string StoryReviewCheckEmptyMessage				= "Title and/or Content has been left blank.";
	public static readonly string StoryReviewCheckNgWordMessage			= "Comment includes inappropriate language.";
	public static readonly string StoryReviewCheckReviewButtonLabel		= "Post";
	public static readonly string StoryReviewCheckPrivateLabel				= "Contents have been made private.";
	public static readonly string StoryReviewCheckPersonalInfoMessage      = "Comment may violate privacy.";
	public static readonly string StoryReviewCheckStarLabel                  = "Stars";

	/// <summary>
	/// The review, profile and report confirmation groups each set their header to "Confirm" in a
	/// separate field, so one can be reworded without affecting the others.
	/// </summary>
	public static readonly string StoryReviewCheckHeadTitleProfileCheck		= "Confirm";
	public static readonly string StoryReviewCheckProfileConfirmMessage	= "Please confirm.";
	public static readonly string StoryReviewCheckProfileAllRightMessage	= "Save contents?";
	public static readonly string StoryReviewCheckProfileEmptyMessage		= "Nickname and/or introduction has been left blank.";
	public static readonly string StoryReviewCheckProfileNgWordMessage		= "Contains inappropriate language.";
	public static readonly string StoryReviewCheckProfileSaveButtonLabel	= "Save";
	public static readonly string StoryReviewCheckProfilePrivateLabel		= "This profile is set to private.";
	public static readonly string StoryReviewCheckProfilePersonalInfoMessage	= "Content may violate privacy.";

	public static readonly string StoryReviewCheckHeadTitleReportCheck		= "Confirm";
	public static readonly string StoryReviewCheckReportConfirmMessage		= "Please confirm contents";
	public static readonly string StoryReviewCheckReportAllRightMessage	= "Report with the following?";
	public static readonly string StoryReviewCheckReportEmptyMessage		= "Please select your reason for reporting.";
	public static readonly string StoryReviewCheckReportAlreadyMessage		= "This comment has already been reported.";
	public static readonly string StoryReviewCheckReportButtonLabel		= "Report";
	/// <summary>
	/// The report summary captions end in a full-width colon. The values shown after them are not
	/// part of these strings.
	/// </summary>
	public static readonly string StoryReviewCheckReportUserNameLabel		= "Name of Poster：";
	public static readonly string StoryReviewCheckReportUserReviewLabel	= "Review：";
	public static readonly string StoryReviewCheckReportTypeLabel			= "Reason for Reporting：";
	public static readonly string StoryReviewCheckReportComment			= "Details：";

	public static readonly string StoryReviewCheckHeadTitleReviewPolicy	= "Rules for Comments";
	public static readonly string StoryReviewCheckHeadTitleProfilePolicy	= "Rules for Profiles";

	public static readonly string StoryReviewCheckCompleteMessage	= "Done";
	public static readonly string StoryReviewCheckRegistButtonLabel = "Save";

	///////////////////
	//あなた編集
	public static readonly string StoryReviewProfilePrivate     =  "Profile\nPrivate";

	//////////////////////////////////
	//クチコミポップアップ
	public static readonly string StoryReviewUserPageProfile       = "Profile";
	public static readonly string StoryReviewUserPageNoSet         = "Not Set";
	/// <summary>
	/// StoryReviewUserPageTotalLike and StoryReviewUserPageReview each take one count: 8 gives
	/// "Total Likes: 8".
	/// </summary>
	public static readonly string StoryReviewUserPageTotalLike     = "Total Likes: {0}";
	public static readonly string StoryReviewUserPageReview        = "Comments: {0}";
	/// <summary>
	/// A bare {0}, so the tab shows only the value passed in.
	/// </summary>
	public static readonly string StoryReviewUserPageReviewTab     = "{0}";
	public static readonly string StoryReviewUserPageJudgeMessage  = "This comment is under investigation.";
	public static readonly string StoryReviewUserPageSpoilMessage  = "This comment contains spoilers.";
	public static readonly string StoryReviewUserPageReviewNoSet   = "Comment hasn't been posted yet.";
	public static readonly string StoryReviewUserPageBestNoReview  = "No comments yet.";
	public static readonly string StoryReviewUserPageLikeNoSet     = "No Liked comments yet.";
	public static readonly string StoryReviewUserPagePulldownReviewNew    = "Recent Posts";
	public static readonly string StoryReviewUserPagePulldownReviewOld    = "Oldest Posts";
	public static readonly string StoryReviewUserPagePulldownLikeLarge    = "Most Likes";
	public static readonly string StoryReviewUserPagePulldownPrivate      = "Prioritize Privacy Settings";
	public static readonly string StoryReviewUserPagePulldownLikeNew      = "Newest Likes";
	public static readonly string StoryReviewUserPagePulldownLikeOld      = "Oldest Likes";
	public static readonly string StoryReviewUserPagePrivate              = "Profile has been made private.";
	public static readonly string StoryReviewUserPageRejectMessage        = "This comment has been deleted for\nviolating our rules.";
	public static readonly string StoryReviewUserPageEditButton           = "Edit";
	public static readonly string StoryReviewUserPagePrivateLabel         = "Will not be viewable to others.";
	public static readonly string StoryReviewUserPageStoryName            = "Name in story";
	public static readonly string StoryReviewUserPageReadStoryLabel       = "Story Read";
	public static readonly string StoryReviewUserPageReadTitleLabel       = "Title Read";
	public static readonly string StoryReviewUserPageTabComment           = "Comment";
	public static readonly string StoryReviewUserPageTabBestStory         = "Best Stories";
	public static readonly string StoryReviewUserPageTabNiceList          = "\"Like\" List";
	public static readonly string StoryReviewUserPageJudgeMark            = "Under Review";
	public static readonly string StoryReviewUserPagePrivateMark          = "Currently Private";
	/// <summary>
	/// Joins two values with a slash: 3, 9 gives "3/9". Unlike ShopMemberInfoBirthday, it has no
	/// third slot.
	/// </summary>
	public static readonly string StoryReviewUserPageBirthDay             = "{0}/{1}";
	public static readonly string StoryReviewUserPagePoster			      = "Poster:";

	////////////////////////////////////////////////////////
	//ログインボーナスセット
	public static readonly string LoginBonusSet                 = "Login Bonus Set";
	/// <summary>
	/// Takes a start and an end text: "A", "B" gives "Period: A - B JST", all in one colour closed
	/// by [-].
	/// </summary>
	public static readonly string LoginBonusSetTerm             = "[0E143AFF]Period: {0} - {1} JST[-]";
	public static readonly string LoginBonusSetNormalLoginGetPoint        = "[0E143AFF]Login Days: {0}　[FFC332FF][b]C[/b][-] {1} Coins[-]";
	/// <summary>
	/// The heart version of the line above: the same day-then-amount order, with a coloured ♥
	/// instead of the C mark.
	/// </summary>
	public static readonly string LoginBonusSetNormalLoginGetHeart        = "[0E143AFF]Login Days: {0}　[-][CE5296FF]♥[-] [0E143AFF]{1} Hearts[-]";
	/// <summary>
	/// LoginBonusSetTotalLoginGetPoint and LoginBonusSetTotalLoginGetHeart take the day number
	/// first, then the amount: 5, 100 gives "Bonus for Day 5" followed by the amount and unit.
	/// </summary>
	public static readonly string LoginBonusSetTotalLoginGetPoint         = "[0E143AFF]Bonus for Day {0}　[FFC332FF][b]C[/b][-] {1} Coins[-]";
	public static readonly string LoginBonusSetTotalLoginGetHeart         = "[0E143AFF]Bonus for Day {0}　[-][CE5296FF]♥[-] [0E143AFF]{1} Hearts[-]";
	/// <summary>
	/// The two completion-bonus texts take only the amount, as {0}, because they have no day slot.
	/// </summary>
	public static readonly string LoginBonusSetCompleteLoginGetPoint      = "[0E143AFF]Completion Bonus　[FFC332FF][b]C[/b][-] {0} Coins[-]";
	public static readonly string LoginBonusSetCompleteLoginGetHeart      = "[0E143AFF]Completion Bonus　[-][CE5296FF]♥[-] [0E143AFF]{0} Hearts[-]";
	/// <summary>
	/// LoginBonusSetCountDownTotalBonus and LoginBonusSetCountDownCompleteBonus take the number of
	/// days left: 2 gives "2 days left until Total Bonus".
	/// </summary>
	public static readonly string LoginBonusSetCountDownTotalBonus        = "[0E143AFF]{0} days left until Total Bonus[-]";
	public static readonly string LoginBonusSetCountDownCompleteBonus     = "[0E143AFF]{0} days left until Completion Bonus[-]";
	public static readonly string LoginBonusSetGet                        = "[0E143AFF]Received![-]";
	public static readonly string LoginBonusSetTommorowLogin              = "[CE5296FF]Come back tomorrow![-]";
	/// <summary>
	/// 7 gives "7 daily logins!" then "Thanks for logging in!", in one colour closed by [-].
	/// </summary>
	public static readonly string LoginBonusSetCompleteLogin              = "[CE5296FF]{0} daily logins!\nThanks for logging in![-]";

	//////////////
	//カムバックボーナス
	public static readonly string ComebackBonusStoryGuide	= "Check your \nbookshelf > \n\"Purchased\"!";

	////////////////////////////////////////
	//チュートリアル君のメッセージ群↓
	////////////////////////////////////////
	public static readonly string TutorialMessage1            = "Read the summary";
	public static readonly string TutorialMessage2             = "[ce5396]Find one you like? \nThe first episode[ce5396]is free[0e1438]\n, so go ahead! Try it out.";
	public static readonly string TutorialMessage3             = "[0e1438]This page is \nfor [ce5396]Monthly Access Pass Holders only";
	//////////////////////////////////////
	public static readonly string TutorialMessage4            = "Search for a story";
	public static readonly string TutorialMessage5            = "[0e1438]You can see [ce5396]all titles [0e1438]here!";
	public static readonly string TutorialMessage6             = "[ce5396]Your purchased stories[0e1438]\n can be found here!";
	public static readonly string TutorialMessage7             = "[0e1438]What kind of mood are you in?\nYou can search for\n[ce5396]your perfect story!";
	public static readonly string TutorialMessage8            = "[0e1438]Here, you can [ce5396]change[0e1438]\nand select!";
	public static readonly string TutorialMessage9             = "[ce5396]Which story [0e1438]interests you most?";
	/// <summary>
	/// TutorialMessage11 and TutorialMessage12 hold Japanese text while the tutorial texts around
	/// them are English.
	/// </summary>
	public static readonly string TutorialMessage11            = "初心者向け";
	public static readonly string TutorialMessage12           = "経験者向け";
	public static readonly string TutorialMessage13            = "Read for free";
	public static readonly string TutorialMessage14           = "[0e1438]Check out [ce5396]free[0e1438] stories here!";
	public static readonly string TutorialMessage15            = "Here are some of our most popular titles!\nPick a title you like and read the Prologue!";
	/// <summary>
	/// Japanese text broken after its first phrase with \n.
	/// </summary>
	public static readonly string TutorialMessage16            = "キャラクターの選択は\nコチラから☆";
	/// <summary>
	/// Broken into seven short lines with \n, with colour switches around the quoted product term.
	/// </summary>
	public static readonly string TutorialMessage17            = "[0e1438]Here you can purchase\n[ce5396]\"Unlimited Reading Time,\"[0e1438]\nwhich will give you\nunlimited reading \nwithin a certain\nperiod of time.";
	public static readonly string TutorialMessage18            = "[0e1438]Check here for details\non Unlimited Reading Time!";
	public static readonly string TutorialMessage19            = "[0e1438]Unlimited Reading Time has started!\nTime left will be displayed.\n[ce5396]Tap the mark[0e1438] to see a list\nof the stories included!";
	public static readonly string TutorialMessage20            = "[0e1438]These stories can be read in Unlimited Reading Time.\nChoose one you like!\n\n[ce5396]Enjoy your reading!";
	public static readonly string TutorialMessage21            = "Welcome to Love 365: Find Your Story!\nSelect the title you were playing and go fall in love!";
	public static readonly string TutorialMessage22            = "Tap the Star mark to favorite a title!";
	public static readonly string TutorialMessage23            = "Titles you've favorited can be found in the Favorites section of your Bookshelf!";
	public static readonly string TutorialMessage24            = "Tap to change the menu!";
	public static readonly string TutorialMessage25            = "[0e1438]Enjoy the app to earn rewards!";
	public static readonly string TutorialMessage26            = "[0e1438]Beginners Campaign\nON NOW!";
	public static readonly string TutorialMessage27            = "Details";
	public static readonly string TutorialMessage28            = "[0e1438]Access all [ce5396]Current Reading[0e1438] here!";


	////////////////////////////////////////
	//きょうから無料テロップ
	////////////////////////////////////////
	public static readonly string DailyFreeTutorialMessage1 = "[0E143A]Destiny decides [-]who you will meet! Meet a new boyfriend [0E143A]every day![-]";
	public static readonly string DailyFreeTutorialMessage2 = "[0E143A]Check out his profile[-] to learn more!";
	public static readonly string DailyFreeTutorialMessage3 = "For [0E143A]24 hours only[-], you can read a sample story for your [0E143A]new boyfriend![-]";
	/// <summary>
	/// Joins two literals with +, which the compiler folds into one constant string. The line break
	/// comes from the \n at the end of the first literal.
	/// </summary>
	public static readonly string DailyFreeTutorialMessage4 = "[0E143A]TAP here [-]\n" +
	                                                          "to meet your next boyfriend!";
	/// <summary>
	/// Takes the hours as {0}: 6 gives "Wait 6 hours, or" followed by a colour tag and "use ? to
	/// meet your new boyfriend!". The ? is a literal character in the text.
	/// </summary>
	public static readonly string DailyFreeTutorialMessage5 =
		"Wait {0} hours, or [0E143AFF] use ? to meet your new boyfriend![-]";

	////////////////////////////////////////
	//きょうから無料テロップ
	////////////////////////////////////////
	public static readonly string PlayLimitTutorialMessage1 = "Welcome to Love Choice!\n" +
	                                                          "These are stories you can read start to finish for FREE!\n" +
	                                                          "Use Hearts♡ to unlock super special segments of the story!";
	public static readonly string PlayLimitTutorialMessage2 = "Let's give it a whirl!";
	/// <summary>
	/// Separates the rule from the note with a blank line, and the note starts with *.
	/// </summary>
	public static readonly string PlayLimitTutorialMessage3 =
		"Once the timer counts down, the next episode will unlock.\n\n*You cannot go back to replay episodes you have already read.";
	////////////////////////////////////////
	//エラーメッセージ群
	////////////////////////////////////////
	public static readonly string ApiErrorUnknown           = "An unexpected error has occurred. \n\nIf the problem persists, please try restarting your device.";
	public static readonly string ApiErrorTimeout           = "Failed to connect. \n\nPlease try again in an area with a strong signal.";
	public static readonly string ApiErrorTransferred       = "Your account has been transferred. You cannot use this device to access the app.";
	/// <summary>
	/// Japanese text that ends with a question on its own line, after a blank line.
	/// </summary>
	public static readonly string ApiErrorAccountDeleted    = "長期間ご利用がなかったため、\nアカウントが削除されました。\n\n復元しますか？";
	public static readonly string ApiErrorForceUpdate       = "A new version of the app is now available. Please go to the store to update it.";
	/// <summary>
	/// Shows the code in parentheses: 503 gives "Failed to connect. (503)", followed by the advice
	/// after a blank line. The other API error texts take no code.
	/// </summary>
	public static readonly string ApiErrorApiErrorCode      = "Failed to connect. ({0}) \n\nCheck to make sure you have a strong signal. If the problem persists, please try restarting your device.";
	public static readonly string ApiErrorInquiry           = "Failed to connect. \n\nPlease contact us.";

	public static readonly string ApiErrorButtonRetry       = "Retry";
	public static readonly string ApiErrorButtonGiveup      = "Quit";
	public static readonly string ApiErrorButtonReset       = "Start again";
	public static readonly string ApiErrorButtonQuit        = "Quit the app";
	public static readonly string ApiErrorButtonInquiry     = "Contact us";

	public static readonly string AccountRestoreSuccess     = "アカウント復元に成功しました。";
	public static readonly string AccountRestoreFailed      = "アカウント復元に失敗しました。\n運営にお問い合わせください。";
	/// <summary>
	/// Matches ApiErrorAccountDeleted except for the final question.
	/// </summary>
	public static readonly string AccountRestoreAccountDeleted = "長期間ご利用がなかったため、\nアカウントが削除されました。\n\n復元して引き継ぎますか？";

	// Local Push Message
	public static readonly string LocalPushDailyFree        = "The secret door has opened. Go meet the man of your destiny!";
	public static readonly string LocalPushBeginnerItem     = "LAST CHANCE! Beginners Set Campaign ends today! Get more Coins for your buck♪";
	/// <summary>
	/// Starts with the name: "A" gives "A's Recovery Time has ended!✨", then "Go pay him a visit!"
	/// on the next line.
	/// </summary>
	public static readonly string LocalPushEndofBreak       = "{0}'s Recovery Time has ended!✨\nGo pay him a visit!";
	public static readonly string LocalPushLoveChoice       = "The next episode of your Love Choice story is now available to read!";

	/// <summary>
	/// The 60-day figure is written into the text, not supplied through a placeholder.
	/// </summary>
	public static readonly string LocalPushComeBack         = "Limited Time Offer! To those away for 60 days or more,\nrekindle your love with a free Coins gift!";
	public static readonly string LocalPushRemindComeBack   = "More to receive! Stories, Coupons, and much more!\nWe're bringing you a special login bonus!";

	public static readonly string LocalPushBirthday         = "❤❤Happy Birthday!❤❤\n[VIP Exclusive] You got a birthday message from your man! He's waiting for you in the VIP Room.✨";
	public static readonly string LocalPushBeforeBirthday   = "✨✨One more week until your birthday!✨✨\n[VIP Exclusive] You'll get a special message from your man when the day comes! He'll be waiting in Love 365 and the VIP Room.❤";

	/// <summary>
	/// The four reminder texts from here to LocalPushTwentyDaysLeft take no argument, and none of
	/// their values contains a day count.
	/// </summary>
	public static readonly string LocalPushFiveDaysLeft     = "Tons of free stories have been added! Let your favorite men give you some sugar!";
	public static readonly string LocalPushTenDaysLeft      = "[Free] Capable boss by day, your FWB by night?!\nWill your physical bond turn into something more?";
	public static readonly string LocalPushFifteenDaysLeft  = "[Free Sweet Moments!] Experience your fairytale ending with your man!";
	public static readonly string LocalPushTwentyDaysLeft   = "Find the love story of your dreams!\nAll sorts of romantic scenarios to choose from!";

	public static readonly string MovieFailedMessage        = "Unable to play movie";
	/// <summary>
	/// The literal "0%". It has no placeholder, so the % is just a character in the text.
	/// </summary>
	public static readonly string InitPercent                      = "0%";
	public static readonly string BulkDownloadComp                 = "Download \ncomplete";

	public static readonly string AppricationQuit           = "Would you like to quit the app?";

	/// <summary>
	/// Generic button captions. Finish and CloseLabel also read "Close", and Exchange reads "Yes",
	/// so several fields show the same word on screen.
	/// </summary>
	public static readonly string OK                        = "OK";
	public static readonly string Close                     = "Close";
	public static readonly string Back                      = "Back";
	public static readonly string Yes                       = "Yes";
	public static readonly string No                        = "No";
	public static readonly string Randum                    = "Random";
	public static readonly string Registration              = "Register";
	public static readonly string Cancel                    = "Cancel";
	public static readonly string Confirm                   = "Confirm";

	////////////////////////////////////////////
	//テストプレイヤー用
	public static readonly string DataUpdate                = "Data has been updated. Return to the title screen.";
	public static readonly string DataError                 = "An unexpected error has occurred. Return to the title screen.";
	public static readonly string DataFileError             = "Unable to get file.\nReturning to TOP.";

	/// <summary>
	/// 「続きを読む」
	/// </summary>
	public static readonly string MoreRead                  = "Read More";
	public static readonly string Finish                    = "Close";
	public static readonly string GoShop                    = "Shop";
	public static readonly string Point                     = "Coins";
	public static readonly string Heart                     = "Hearts";
	public static readonly string DataFileFailed            = "Unable to get file.";
	/// <summary>
	/// Exchange holds "Yes", the same text as the Yes field.
	/// </summary>
	public static readonly string Exchange                  = "Yes";

	////////////////////////////////////////////////////////
	//ギフト確認ポップアップ
	////////////////////////////////////////////////////////
	/// <summary>
	/// 選択肢でハートが足りない時のエラー文使用はしていない
	/// </summary>
	public static readonly string SelectPay_Error_LackPt			= "You don't have enough Hearts.\nAdd more?\n\nHearts Needed: {0}\nCurrent Hearts: {1}";
	//チュートリアル文言
	public static readonly string SelectPay_Tutorial_Score		= "The amount of hearts needed to reach the special ending is displayed here.\nYou'll definitely want that special, spicy ending!";
	public static readonly string SelectPay_Tutorial_Discription	= "These special selections require Hearts, and may lead to scintillating & exciting outcomes!";
	public static readonly string SelectPay_Tutorial_AddHeart		= "We'll give you Hearts, so try it out!";

	/// <summary>
	/// Prints the amount {1} before the target {0}: "Ending A", 20 gives "20 pts remaining until
	/// Ending A".
	/// </summary>
	public static readonly string SelectPay_HeartEnd_Message	= "{1} pts remaining until {0}";

	public static readonly string SelectPay_Skip_Popup		    = "[ce5396]Uninterrupted Play";
	/// <summary>
	/// Puts the per-episode cost {0} in the middle of the note: 30 gives the line "*30 Coins will
	/// be automatically", and the sentence continues on the following lines.
	/// </summary>
	public static readonly string SelectPay_Skip_Message		= "[0e1438]Would you like to read the story\nwithout interruption?\n*{0} Coins will be automatically\ndeducted every time you are moved to\na new episode.";
	public static readonly string SelectPay_Skip_Coution			= "[0e1438]*Quitting the story will cause\nyour Settings to reset.";
	public static readonly string SelectPay_Skip_Later		    = "Later";

	////////////////////////////////////////////////////////
	//タイムリリース
	////////////////////////////////////////////////////////
	public static readonly string TimeRelease_Confirm_Popup		= "[0E143A]You've finished the episode!\n\nYou can read [-][ce5396]{1}[-]\n[0E143A] in {0}.\n\nUse Coins to enjoy the story now without waiting.[-]";

	//ポイントで解凍するか
	public static readonly string TimeRelease_PtEx_Confirm		= "ポイントを使用して、続きを読みますか？\n\n必要なポイント：{0}pt\n現在のポイント：{1}pt\n交換後所持ポイント：{2}pt\n";
	/// <summary>
	/// Japanese text that puts the amount before the unit: 50 gives "50ptで解放する".
	/// </summary>
	public static readonly string TimeRlease_OK_Button			= "{0}ptで解放する";
	//ポイントたりないよ
	public static readonly string TimeRelease_LackPt				= "You do not have enough Coins.\n\nNecessary Coinss : {0}Coinss\nCurrent   Coins : {1}Coins";
	//リリースする前のポップアップ
	public static readonly string TimeRelease_Confirm				= "[0E143AFF]Would you like to use [CE5296FF]{0} Coins[0E143AFF] to read \n{1}?";
	//リリースした後に押した時に表示
	public static readonly string TimeRelease_AlreadyReleased		= "This episode is unlocked.";
	//リリースした後にポイントを使って読んだ時に表示すっよ有期間タイムリリース
	public static readonly string TimeReleased_ByExPt				= "You used Coins.\n\nCoins Remaining：{0}";
	public static readonly string ReadNext						= "Use Coins";
	//再プレイ不可
	public static readonly string TimeRelease_NotReread			= "[CE5296FF]This is a Love Choice story\nand cannot be reread without using Coins.";
	//////////////////////////////////////////////
	//ギフト！
	public static readonly string CampaignBoxName 				= "Gift Box";
	/// <summary>
	/// CampaignReleaseSelectLabel and CampaignNewArrivalSelectLabel repeat ReleaseSelectLabel and
	/// NewArrivalSelectLabel as separate fields.
	/// </summary>
	public static readonly string CampaignReleaseSelectLabel 	= "Releases";
	public static readonly string CampaignNearofEndSelectLabel = "List by date completed";
	public static readonly string CampaignNewArrivalSelectLabel 	= "Newest";
	public static readonly string CampaignCouponButton 			= "Current Coupons";

	//////////////////////////////////////////////
	//クーポン
	public static readonly string CouponGetDateSelectLabel 		= "List by Date";
	public static readonly string CouponNearOfEndSelectLabel 	= "List by Expiration";
	/// <summary>
	/// Starts the second line with two spaces after \n, and those spaces are part of the value.
	/// </summary>
	public static readonly string CouponNewBalloon 				= "Get\n  Coupon here";

	//////////////////////////////////////////////
	//投票
	public static readonly string VoteRankLabel 					= "General #{0}";

	/// <summary>
	/// VoteMoreViewLabel and VoteNewsLabel each open a six-digit colour tag and close it with [-].
	/// </summary>
	public static readonly string VoteMoreViewLabel 				= "[E52A90]See More[-]";

	public static readonly string VoteNewsLabel 					= "[E52A90]♥News[-]";
	public static readonly string TotalVoteLabel 					= "General";
	public static readonly string GroupVoteLabel 					= "Division";

	/// <summary>
	/// Only colours the number: 12 gives "[212D7C]12[-]".
	/// </summary>
	public static readonly string VoteTicket 						= "[212D7C]{0}[-]";
	public static readonly string VoteTicketLabel 					= "[212D7C]Choose how many Hearts to exchange.[-]";
	/// <summary>
	/// The Heart side is fixed at 1 in the text, and only the vote rate is a placeholder: 10 gives
	/// "You can exchange 1 Heart for 10 Votes." with each number in the highlight colour.
	/// </summary>
	public static readonly string VoteTicketSubLabel				= "[212D7C]You can exchange [-][E52A90]1[-][212D7C] Heart for [-][E52A90]{0}[-][212D7C] Votes.[-]" ;
	/// <summary>
	/// Takes hearts, then votes, on separate lines: 2, 20 gives "You will exchange", "2 Hearts",
	/// "for", "20 Votes.". The vote figure is not computed from the hearts here.
	/// </summary>
	public static readonly string VoteTicketConfirmLabel			= "[212D7C]You will exchange\n[-][E52A90]{0}[-][212D7C] Hearts\nfor\n[-][E52A90]{1}[-][212D7C] Votes.[-]" ;
	/// <summary>
	/// The past-tense form of the line above, with the same two arguments in the same order.
	/// </summary>
	public static readonly string VoteTicketConfirmLabel2			= "[212D7C]You exchanged\n[-][E52A90]{0}[-][212D7C] Hearts\nfor\n[-][E52A90]{1}[-][212D7C] Votes.[-]" ;
	public static readonly string VoteTicketConfirmSubLabel		= "[212D7C]This exchange cannot be undone.\nAre you sure you want to exchange?";
	public static readonly string VoteTicketInputError				= "[212D7C]There was a problem\nwith the number you entered.[-]";
	public static readonly string VoteTicketExchangeHeart			= "Hearts";
	/// <summary>
	/// VoteTicketExchangeHeartLabel and VoteTicketExchangeTicketLabel are bare {0} templates that
	/// only turn the count into text.
	/// </summary>
	public static readonly string VoteTicketExchangeHeartLabel		= "{0}";
	public static readonly string VoteTicketExchangeTicket			= "Votes";
	public static readonly string VoteTicketExchangeTicketLabel	= "{0}";
	/// <summary>
	/// Opens [b] and a colour tag but closes only with [-], so no [/b] is included.
	/// </summary>
	public static readonly string VoteTicketName					= "[212D7C][b]{0}[-]";
	public static readonly string VoteTicketExchangeButton			= "Exchange";
	public static readonly string VoteTicketSubMessage				= "[212D7C]Finished[-]";
	//票数を交換する時に、ハートが足りなかった時の文言
	public static readonly string VoteTicketShortageLabel			= "[212D7C]You don't have enough Hearts.[-]";

	public static readonly string VoteHistoryLabel 		= "[E52A90]Most Recent Vote[-]";
	/// <summary>
	/// Alternates two colours over five segments, each closed with [-] before the next one opens.
	/// </summary>
	public static readonly string NoVoteHistoryLabel 		= "[212D7C]Vote even once to\nsee a [-][e52a90]special message\nfrom him[-][212D7C] in the current [-][e52a90]General Ranking![-]";
	public static readonly string VoteHistoryButtonLabel 	= "[E52A90]Vote History[-]";

	//投票カテゴリ（選挙）を選んだ際に表示される日程の表示
	public static readonly string VoteTopicsDate 			= "{0}/{1}";

	/// <summary>
	/// VoteRankingUpdateDate uses full-width parentheses and VoteRankingUpdateLabel a full-width
	/// colon with nothing after it. The update time itself is not part of either string.
	/// </summary>
	public static readonly string VoteRankingUpdateDate 	= "（Updated Hourly）";
	public static readonly string VoteRankingUpdateLabel 	= "Last Updated：";

	//題名を変更	全体のラベルの場合
	public static readonly string VoteInfoLabel 			= "What's voting?";

	/// <summary>
	/// Holds "Guest", the same text as GuestNickName, in a separate field.
	/// </summary>
	public static readonly string VoteCharaCommentLabel 	= "Guest";
	//Celeb.（セレブ）並び順を変更ボタン文言
	public static readonly string VoteTitleSortLabel 		= "List by Title";

	public static readonly string VoteTitleSortDescriptionLabel = "Select a title and tap OK";
	public static readonly string VoteTitleSortResetButton	= "Reset";

	//誰宛のコメントかの問いかけ文言
	public static readonly string VoteCharaCommentPopupLabel = "Who have you sent Hearts to?";


	//////////////////////////////////////////////
	//ログインボーナス
	public static readonly string AddPointLabel = "{0} Coins";
	/// <summary>
	/// Like AddPointLabel above, it puts the amount before the unit: 5 gives "5 Hearts".
	/// </summary>
	public static readonly string AddHeartLabel = "{0} Hearts";



	//////////////////////////////////////////////
	//デイリーミッション
	public static readonly string NoLimitedChallenge 		= "There are currently no Timed Missions available, but check back soon!";
	public static readonly string NoNormalChallenge 		= "There are currently no Missions available.";
	/// <summary>
	/// The three time-left forms each take one unpadded count: 2 gives "2 day(s) left". Choosing
	/// days, hours or minutes is up to the caller.
	/// </summary>
	public static readonly string ChallengeLimitTimeDays 	= "{0} day(s) left";
	public static readonly string ChallengeLimitTimeHours 	= "{0} hour(s) left";
	public static readonly string ChallengeLimitTimeMinutes 	= "{0} minute(s) left";
	/// <summary>
	/// Has no space after the colon: 4 gives "Missions Completed:4".
	/// </summary>
	public static readonly string ClearChallengeCount 		= "Missions Completed:{0}";
	public static readonly string ChallengeClearDate 		= "Completed: {0}";
	/// <summary>
	/// Puts the name in a second colour and switches back before the typographic apostrophe: "A"
	/// gives "Go to A’s story page?".
	/// </summary>
	public static readonly string ShowCharaSceneMessage 		= "[0E143A]Go to [ce5396]{0}[0E143A]’s story page?";
	public static readonly string ShowTitleSceneMessage 		= "[0E143A]Jump to \"[ce5396]{0}[0E143A]\"?";
	/// <summary>
	/// 3 gives "3" in one colour, then " times left today" in another. Neither colour is closed
	/// with [-].
	/// </summary>
	public static readonly string ChallengeRewardRemaining		= "[ce5396]{0}[bcaf75] times left today";
	public static readonly string ChallengeRewardEnd				= "[bcaf75]See you tomorrow!";
	public static readonly string ChallengeThanksPopupLabel		= "Collect rewards!";

	//////////////////////////////////////////////
	//プッシュ通知
	public static readonly string NotificationSetting				= "Notification Settings";
	public static readonly string SeeMoreLabel					= "See more";
	/// <summary>
	/// CloseLabel repeats the text of Close and Finish.
	/// </summary>
	public static readonly string CloseLabel						= "Close";
	public static readonly string LaterLabel						= "Later";
	public static readonly string SettingLabel						= "Change Settings";

	// iosが7と他のバージョンで通知の文言を変えている
    // 通知無効
	public static readonly string NotificationAttensionMessage	= "You will no longer receive any notifications. Is this OK?";
    //通知有効にするメッセージ
	public static readonly string NotificationGuideMessage		= "Go to \"Settings\" and turn notifications to ON to receive notifications.";
	// ios7
	public static readonly string IosNotificationGuideMessage		= "1.                 Tap \"Notifications\"\n\n\n2.                 Turn\n                    \"Permit  Notifications\"\n                     to ON";
	// ios7以外
	public static readonly string IosSevenNotificationGuideMessage		= "1.                 Tap \"Notifications\"\n\n\n2.                 Turn\n                    \"Permit  Notifications\"\n                     to ON";
	/// <summary>
	/// A two-step list in one string separated by \n. The iOS texts above set out their steps with
	/// runs of spaces and blank lines instead.
	/// </summary>
	public static readonly string AndroidNotificationGuideMessage	= "1. Tap \"Notifications\"\n2. Please permit push notifications";
	public static readonly string AndroidNotificationNote			= "※Setting display may vary according to your device";

	//////////////////////////////////////////////
	//ポイント引継ぎ通知ポップアップ
	public static readonly string ScoreClearLabel		= "{0}'s Affection Pts.({1})";
	/// <summary>
	/// Uses {1} before {0}: "Story A", 30 gives "Your Pts. went up by (30)", then "after reading
	/// \"Story A\"". ScoreClearLabel on the line above takes the same two slots in index order.
	/// </summary>
	public static readonly string ScoreClearCaption 	= "Your Pts. went up by ({1})\nafter reading \"{0}\"";
	public static readonly string ScoreClearStatus		= "Story Completed";
	// 書き込みエラー
	public static readonly string ErrorDeletePreference = "Delete Prefarense : {0}";
	/// <summary>
	/// A log template rather than display text: "A" gives "Material Download Error : url=A".
	/// string.Format parses only the template, so braces inside the inserted value are printed as
	/// they are.
	/// </summary>
	public static readonly string ErrorMaterial = "Material Download Error : url={0}";

	// nendロードエラーログ
	public static readonly string ErrorNendLoad = "Nend Load Error : errorCode={0}";

	// ホーム画面（Top.cs）の「おすすめ」内にあるFREEストーリーをタップした時
	public static readonly string TapStoryDetailFromHome = "GSTORYPOPUP_FROM_HOME : category_type={0} : gstory_id={1}";
	// フッタタップ時
	public static readonly string TapFooter = "FOOTERTAP : type={0}";

	// 検索する
	public static readonly string TapSearchWord = "SEARCH_INFO : search_category={0} : search_word={1}";

	// 購入ルート⇒ ポイントチケット交換
	public static readonly string TapBuyRouteExchangePoint = "BUY_ROUTE_EXCHANGE_POINT : buy_route={0} : exchange_get_item_id={1} : point={2}";
	// 購入ルート⇒ 特典チケット交換
	public static readonly string TapBuyRouteExchangeTicket = "BUY_ROUTE_EXCHANGE_TICKET : buy_route={0} : gstory_id={1}";
	// 購入ルート⇒ 無料開始
	public static readonly string TapBuyRouteStartStory = "BUY_ROUTE_START_STORY : buy_route={0} : gstory_id={1}, scenario_id={2}";

	// ホーム画面おすすめバナータップ
	public static readonly string TapHomeBanner = "HOME_TAP_ACTION : category_type={0} : layout_type={1} : home_layout_id={2} : layout_name={3} : param_id={4} : param_value={5} : pid={6}";

	// 引継ぎ
	public static readonly string TapTransfer = "TRANSFER : {0}";

	// 続きを読む
	public static readonly string TapReadNextStory = "TAP_READ_NEXT_STORY : gstory_id={0}";

	// あなたへのおすすめ
	public static readonly string TapRecommendFreeStory = "TAP_RECOMMEND_FREE_STORY : gstory_id={0}";

	// ホーム画面で続きを読む
	public static readonly string  TapReadNextStoryFromHome = "TAP_READ_NEXT_STORY_HOME : gstory_id={0}";

	// ストーリー詳細画面から続きを読む
	public static readonly string  TapTitleRecommend = "TITLE_RECOMMEND : title_id={0}";

	// ストーリー詳細のWebバナー表示のタップした時
	public static readonly string  TapTitleRecommendWebView = "TITLE_RECOMMEND : title_id={0} : WebView";

	// ホーム画面バナーロリポップ系のアクションログ
	public static readonly string  TapABtestHomeAnnounceBanner = "ABTEST_OF_HOME_ANNOUNCE_BANNER : user_type={0} : abtest_id={1} : image_file_name={2}";
}
