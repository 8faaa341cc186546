using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Game.Tests
{
	// Part story: story detail, unlocking, time release, download, reviews, reward story.
	public class StoryTests
	{
		// TopScene on a fresh data folder, through the policy agreement, to HomeScene; then the story's detail popup.
		static PlayerSession OpenDetail(int gstoryId, string serverParams = null)
		{
			// With no params the env dictionary is null, so Start adds no variables.
			var p = PlayerSession.StartHome(serverParams == null ? null : new Dictionary<string, string> { { "GAME_SERVER_PARAMS", serverParams } });
			// The story id is passed as the call's argument.
			p.Run("call HomeSceneController.ShowPopupStoryDetail " + gstoryId);
			p.Run("wait");
			return p;
		}

		[Fact]
		public void DetailShowsServerDataAndMovesToNextStory()
		{
			using var p = OpenDetail(102);
			string s = p.Run("show");
			Assert.Contains("StoryLabel [label \"Leon's Route\"]", s);
			// The "\n" is a literal backslash-n in the printed label text, so the C# string
			// escapes the backslash.
			Assert.Contains("Chapter 2\\n(100 Coins)", s);
			Assert.Contains("Label [label \"300 Coins\"]", s);
			// From 102 the next story is Claude's Route, fetched again through story_detail_api.
			p.Run("call StoryDetailPopup.OnTapNextStory");
			p.Run("wait");
			Assert.Contains("StoryLabel [label \"Claude's Route\"]", p.Run("show"));
			Assert.Contains("[GameServer] story_detail_api ok", p.Log);
		}

		[Fact]
		public void ChapterUnlocksWithCoinsAndBalanceDrops()
		{
			using var p = OpenDetail(102);
			// Chapter 2 of story 102 costs coins, so tapping it opens the exchange confirmation
			// instead of the story.
			p.Run("tap StoryGrid/02");
			p.Run("wait");
			Assert.Contains("Exchange Coins for Leon's Route: Chapter 2?", p.Run("show"));
			p.Run("call ExchangePopup.OnExchangeButton");
			p.Run("wait");
			// The balance label must read 0 after the exchange, and the exchange must reach the
			// server.
			Assert.Contains("PointLabel [label \"0\"]", p.Run("show"));
			Assert.Contains("[GameServer] post_exchange_item_api ok", p.Log);
		}

		[Fact]
		public void TooFewCoinsShowsTheShortage()
		{
			using var p = OpenDetail(102);
			p.Run("tap StoryGrid/04");
			p.Run("wait");
			string s = p.Run("show");
			Assert.Contains("ItemPoint [label \"200 Coins\"]", s);
			Assert.Contains("You do not have enough Coins.", s);
			// When coins are short, the popup shows the price and the shortage and posts no
			// exchange.
			Assert.DoesNotContain("post_exchange_item_api", p.Log);
		}

		[Fact]
		public void TimeLimitedChapterIsReleasedOnRequest()
		{
			using var p = OpenDetail(103);
			// Chapter 2 of story 103 is time-limited: tapping it first reads the release state,
			// then the exchange button posts the release and the story scene opens.
			p.Run("tap StoryGrid/02");
			p.Run("wait");
			Assert.Contains("[GameServer] get_play_limit_release_api ok", p.Log);
			p.Run("tap ExchangeContainer/ExchangeButton");
			p.Run("wait");
			Assert.Contains("[GameServer] post_play_limit_release_api ok", p.Log);
			Assert.Equal("StoryScene", p.Run("scene").Trim());
		}

		// A time release not yet started (play_limit=new: next_release_time is the all-zero default) still lists its chapters.
		[Fact]
		public void UnstartedTimeReleaseListsItsChapters()
		{
			using var p = OpenDetail(103, "play_limit=new");
			string s = p.Run("show");
			// Both the free first chapter and the review list must show, so the popup is built
			// past the zero release time.
			Assert.Contains("Label [label \"Chapter 1\\n(Free)\"]", s);
			Assert.Contains("ReviewTitle [label \"Not for me\"]", s);
		}

		[Fact]
		public void FreeChapterDownloadsAndGoesToThePlayScene()
		{
			using var p = OpenDetail(101);
			p.Run("tap StoryGrid/02");
			p.Run("wait");
			// The longer wait gives the chapter's download time to finish before the name popup is
			// filled in.
			p.Run("wait 300");
			p.Run("type lastNameInput Smith");
			p.Run("type firstNameInput Anna");
			p.Run("call NameInputPopup.OnPressOkButton");
			p.Run("wait");
			Assert.Equal("PlaySceneNovelMode", p.Run("scene").Trim());
			Assert.Contains("[GameServer] get_script_api ok", p.Log);
			// The script is stored in this session's data folder. Its file name joins the story
			// and chapter numbers, 101 and 2 giving 1012, just as 102 and 2 give scenario_id=1022
			// in PurchasedChapterStartsTheStory.
			Assert.True(File.Exists(Path.Combine(p.DataDir, "Story", "1", "101", "1012.bytes")));
		}

		[Fact]
		public void ReviewsAreListedAndAnEmptyReviewIsRefused()
		{
			using var p = OpenDetail(102);
			p.Run("tap InformationPanel/ReviewButton");
			p.Run("wait");
			Assert.Contains("ReviewTitle [label \"Leon stole my heart\"]", p.Run("show"));
			// Opens the review editor and submits it with title and comment left empty.
			p.Run("tap Z_ReviewEdit/ReviewButton");
			p.Run("wait");
			p.Run("call StoryReviewEditPopup.OnTapEdit");
			p.Run("wait");
			Assert.Contains("NoteLabel [label \"Title and/or Content has been left blank.\"]", p.Run("show"));
			Assert.Contains("[GameServer] review_list_api ok", p.Log);
			// The check call is made, yet the popup refuses the blank review with its own note.
			Assert.Contains("[GameServer] review_check_api ok", p.Log);
		}

		// Chapter 01 of story 101 read to its end, in the clear scene (GAME_SERVER_PARAMS set when given).
		static PlayerSession ClearScene(string serverParams = null)
		{
			// Story 101's first chapter is free, so the tap opens it without an exchange.
			var p = PlayerSession.StartHome(serverParams == null ? null : new System.Collections.Generic.Dictionary<string, string> { { "GAME_SERVER_PARAMS", serverParams } });
			ReadToClearScene(p, "call HomeSceneController.ShowPopupStoryDetail 101", "wait", "tap StoryGrid/01", "wait");
			return p;
		}

		// A novel chapter opened by the given commands and read to its end (as PlayTests walks it), up to the clear scene;
		// returns what the Player printed on the way there.
		static string ReadToClearScene(PlayerSession p, params string[] open)
		{
			// Each command in open runs in turn; the chapter loads and downloads before the loops
			// below.
			p.Do(open);
			// Each loop condition is a command of its own sent to the Player. This one waits up to
			// 10 times for the name popup. The loops end quietly at their limits, and the caller's
			// asserts catch a walk that stopped short.
			for (int i = 0; i < 10 && !p.Run("show").Contains("NameInputPopup"); i++) p.Run("wait");
			p.Do("type lastNameInput Smith", "type firstNameInput Anna", "call NameInputPopup.OnPressOkButton", "wait");
			// StartsWith matches any play scene, such as PlaySceneNovelMode.
			for (int i = 0; i < 5 && !p.Run("scene").StartsWith("PlayScene"); i++) p.Run("wait");
			// Choosing 1, centring the dialog on Empty_25 and pressing next chapter carry the
			// novel to its end.
			p.Do("call NovelSelectController.SelectChoice 1", "wait",
				"call NovelController.NovelController_OnCenterChanged NovelDialog/_Grid/Empty_25", "wait", "call NovelUrgeButton.Button_NextChapter");
			string seen = "";
			// Up to 60 waits of "wait 5" until the clear scene loads; their output is kept because
			// callers look in it for lines printed on the way.
			for (int i = 0; i < 60 && p.Run("scene").Trim() != "ClearPopupScene"; i++) seen += p.Run("wait 5");
			return seen;
		}

		// story_end_api's flags pick the clear scene's popups; the next story (103) is offered for coins.
		[Fact]
		public void ClearSceneShowsRatingNextStoryAndChapterPopups()
		{
			using var p = ClearScene();
			// The rating popup opens first, after one more wait.
			Assert.Contains("Message [label \"How would you rate this story?\"]", p.Do("wait", "show"));
			// Rating 4 is posted as rating_number=4, which the log line below checks.
			string s = p.Do("call ReviewPopupContainer.OnTapReviewButton4", "call ReviewPopupContainer.OnOkButton", "wait",
				"call MessagePopup.OnCenterButton", "wait", "show");
			Assert.Contains("MessageLabel [label \"Leon's story goes on: the oath at the rose garden.\"]", s);
			Assert.Contains("Label [label \"Purchase 2 \\n(100 Coins)\"]", p.Do("call StoryClearPopup.OnTapCloseutton", "wait", "show"));
			// The purchase button for next story 103 asks the server for its exchange item before
			// showing the coin price.
			Assert.Contains("ItemPoint [label \"300 Coins\"]", p.Do("call GstoryPopupContainer.OnStoryPurchaseButton", "wait", "call GstoryExchangePopup.OnPointButton", "wait", "show"));
			Assert.Contains("[GameServer] get_exchange_item_id_api answers get_exchange_item_id_api@m_gstory_id=103.json", p.Log);
			// The exchange popup is closed first, then the popup it sits on.
			p.Do("call ExchangePopup.OnCloseButton", "wait", "call GstoryExchangePopup.OnCloseButton", "wait");
			Assert.Contains("StoryLabel [label \"Pirate's Promise: Prologue\"]", p.Do("call StoryClearPopup.OnTapCloseutton", "wait", "show"));
			// Each close button moves on to the next popup; the last close leaves the clear scene
			// for TitleScene.
			Assert.Equal("TitleScene", p.Do("call StoryClearPopup.OnTapCloseutton", "wait", "scene").Trim());
			Assert.Contains("[GameServer] story_rating_regist_api answers story_rating_regist_api@gstory_id=101&rating_number=4.json", p.Log);
			Assert.Contains("[GameServer] story_end_next_detail_api ok", p.Log);
		}

		// A story end whose reply also carries the common renew_data_flag (renew=0) still offers the next story.
		[Fact]
		public void ClearSceneOffersTheNextStoryBesideTheRenewFlag()
		{
			using var p = ClearScene("renew=0");
			string s = p.Do("wait", "call ReviewPopupContainer.OnTapReviewButton4", "call ReviewPopupContainer.OnOkButton", "wait",
				"call MessagePopup.OnCenterButton", "wait", "call StoryClearPopup.OnTapCloseutton", "wait", "show");
			Assert.Contains("Label [label \"Purchase 2 \\n(100 Coins)\"]", s);
			Assert.Contains("[GameServer] story_end_next_detail_api answers story_end_next_detail_api@renew=0.json", p.Log);
		}

		// A time sale (time_sale=1): the home's sale button opens the sale popup, whose purchase asks the sale price.
		[Fact]
		public void TimeSaleButtonOpensTheSaleAndItsPrice()
		{
			using var p = PlayerSession.StartHome(new System.Collections.Generic.Dictionary<string, string> { { "GAME_SERVER_PARAMS", "time_sale=1" } });
			string s = p.Do("tap IconButtonGroup/Grid/SaleButton", "wait", "show");
			Assert.Contains("TitleLabel [label \"Leon's Route\"]", s);
			// The seconds digits are left open because the clock moves while the test runs; the
			// sale must be inside its first minutes of under six hours.
			Assert.Matches(@"TimeText \[label ""05:5\d:\d\d""\]", s);
			Assert.DoesNotContain("Sale has timed out.", s);
			s = p.Do("call StoryTimeSalePopup.OnStoryPurchaseButton", "wait", "show");
			// The purchase asks the sale price of 200 Coins.
			Assert.Contains("ItemPoint [label \"200 Coins\"]", s);
		}

		// With a coupon for the next story (coupon=1), buying it from the clear scene goes through the coupon list.
		[Fact]
		public void ClearSceneBuysTheNextStoryWithACoupon()
		{
			using var p = ClearScene("coupon=1");
			p.Do("wait", "call ReviewPopupContainer.OnTapReviewButton4", "call ReviewPopupContainer.OnOkButton", "wait",
				"call MessagePopup.OnCenterButton", "wait", "call StoryClearPopup.OnTapCloseutton", "wait");
			string s = p.Do("call GstoryPopupContainer.OnStoryPurchaseButton", "wait", "call GstoryExchangeCouponPopup.OnTapExchangeButton", "wait", "show");
			Assert.Contains("CouponNextStoryListPopup(Clone)", s);
			Assert.Contains("Name [label \"Chapter Coupon\"]", s);
			// Tapping coupon row 0000 selects it, and the select button brings it into the
			// exchange.
			s = p.Do("tap CouponNextStoryListPopup(Clone)/couponPanel/Grid/0000/TapField", "tap CouponNextStoryListPopup(Clone)/SelectButton", "wait", "show");
			// With the coupon the exchange costs 0 Coins, and 100 Coins remain after it.
			Assert.Contains("ItemPoint [label \"0 Coins\"]", s);
			Assert.Contains("Exchanged.\\n\\nCurrent Coins: 100 Coins", p.Do("call ExchangePopup.OnExchangeButton", "wait", "show"));
			// The post carries both the exchange item and the chosen coupon's id.
			Assert.Contains("[GameServer] post_exchange_item_api answers post_exchange_item_api@m_exchange_item_id=1030&coupon_m_get_item_id=5101.json", p.Log);
		}

		[Fact]
		public void ReviewIsPostedReportedAndTheReviewersPageOpens()
		{
			using var p = OpenDetail(102);
			p.Run("tap InformationPanel/ReviewButton");
			p.Run("wait");
			p.Run("tap Z_ReviewEdit/ReviewButton");
			p.Run("wait");
			p.Run("type ReviewTitle/Label Sweet Leon");
			// Each typed field is followed by its change call, whose text the posted review
			// carries (see the review_regist_api line).
			p.Run("call StoryReviewEditPopup.OnChangeTitle");
			p.Run("type ScrollPanel/Comment The ball scene made me cry");
			p.Run("call StoryReviewEditPopup.OnChangeComment");
			p.Run("call StoryReviewEditPopup.OnTapEdit");
			p.Run("wait");
			p.Run("call StoryReviewCheckPopup.OnRegistButton");
			p.Run("wait");
			Assert.Contains("Label [label \"Done\"]", p.Run("show"));
			p.Run("call MessagePopup.OnCenterButton");
			p.Run("wait");
			// Reports review row 001. Checking Type1 is posted as report_type=1, and that row's
			// review id is 9002.
			p.Run("tap 001/Buttons/Report");
			p.Run("wait");
			p.Run("tap Type1/CheckBox");
			p.Run("type DetailInput/LabelDetail Spoils the ending");
			p.Run("call StoryReviewReportPopup.OnPressOkButton");
			p.Run("wait");
			// The report goes through the same check popup's register button as the review did.
			p.Run("call StoryReviewCheckPopup.OnRegistButton");
			p.Run("wait");
			p.Run("call MessagePopup.OnCenterButton");
			p.Run("wait");
			// Tapping the name in row 000 opens that reviewer's page, with its introduction and
			// reviews.
			p.Run("tap 000/Info/Name");
			p.Run("wait");
			string s = p.Run("show");
			Assert.Contains("Introduction [label \"Castle of Roses forever.\"]", s);
			Assert.Contains("ReviewTitle [label \"Ren is a puzzle\"]", s);
			Assert.Contains("[GameServer] review_regist_api answers review_regist_api@review_title=Sweet Leon&review_comment=The ball scene made me cry.json", p.Log);
			Assert.Contains("[GameServer] review_report_api answers review_report_api@u_story_review_id=9002&report_type=1.json", p.Log);
			Assert.Contains("[GameServer] review_user_page_api ok", p.Log);
		}

		[Fact]
		public void TimeReleaseCountsDownAndReadingFromTheStartResetsIt()
		{
			using var p = OpenDetail(103);
			string before = p.Run("show");
			// The countdown drops by 3 s across this wait (58 to 55); before was read ahead of it.
			p.Run("wait 90");
			Assert.Contains("Remaining: 03:29:58", before);
			Assert.Contains("Remaining: 03:29:55", p.Run("show"));
			p.Run("tap InformationPanel/Button1");
			p.Run("wait");
			Assert.Contains("will erase previous play data", p.Run("show"));
			// Button1 only asks: nothing is posted until the message popup's left button confirms.
			Assert.DoesNotContain("post_play_limit_reset_api", p.Log);
			p.Run("call MessagePopup.OnLeftButton");
			p.Run("wait");
			Assert.Contains("[GameServer] post_play_limit_reset_api ok", p.Log);
			Assert.Equal("StoryScene", p.Run("scene").Trim());
		}

		// A release 10 s away (release=soon): the countdown stops at zero.
		[Fact]
		public void TimeReleaseCountdownStopsAtZero()
		{
			using var p = OpenDetail(103, "release=soon");
			Assert.Contains("Remaining: 00:00:08", p.Run("show"));
			// This wait is four times the one that moved the other countdown by 3 s, so it runs
			// past the 8 s left, and the label must hold at zero.
			Assert.Contains("Remaining: 00:00:00", p.Do("wait 360", "show"));
		}

		// The love-choice notice turned on (off, then on), then chapter 1 of story 103 read to its end: chapter 2 waits
		// for its time release, so the clear scene counts down to it and reserves the reminder; coins release it.
		[Fact]
		public void ClearSceneOffersTheTimeReleaseAndReservesTheReminder()
		{
			using var p = PlayerSession.StartHome();
			// Tapping the love-choice button twice turns the notice off and then on; the web view
			// is closed first so the MyPage controls can be reached.
			p.Do("call HeaderFooterPanel.OnMypageButton", "wait", "call WebViewPopup.OnCloseButton", "wait 5", "call MyPageSceneController.OnNotificationPopup", "wait",
				"call NotificationSettingPopup.OnTapLoveChoiceNotificationButton", "wait", "call NotificationSettingPopup.OnTapLoveChoiceNotificationButton", "wait",
				"call NotificationSettingPopup.OnCloseButton", "call HeaderFooterPanel.OnHomeButton", "wait");
			// The message popup's left button is pressed as part of opening chapter 1 of story
			// 103.
			string s = ReadToClearScene(p, "call HomeSceneController.ShowPopupStoryDetail 103", "wait", "tap StoryGrid/01", "call MessagePopup.OnLeftButton", "wait");
			// The reminder line may print while reading or on the next wait, so both outputs are
			// searched.
			Assert.Contains("[localpush] reserve 100103 in 12659 s", s + p.Run("wait"));
			Assert.Matches("You can read .*Chapter 2.* in 03:29:5\\d", p.Run("show"));
			// The message popup's left button moves from the countdown to the coin offer for
			// chapter 2.
			Assert.Contains("100 Coins[0E143AFF] to read \\nChapter 2?", p.Do("call MessagePopup.OnLeftButton", "wait", "show"));
			p.Do("tap ExchangeContainer/ExchangeButton", "wait");
			Assert.Contains("[GameServer] post_play_limit_release_api ok", p.Log);
			// Releasing with coins leads to the Uninterrupted Play popup.
			Assert.Contains("PopupTitleLabel [label \"[ce5396]Uninterrupted Play\"]", p.Run("show"));
		}

		/// <summary>A story end that recommends (recommend=1): the first clear counts, the second shows the recommended stories.</summary>
		[Fact]
		public void SecondClearRecommendsStories()
		{
			using var p = PlayerSession.StartHome(new Dictionary<string, string> { { "GAME_SERVER_PARAMS", "recommend=1" } });
			// The same chapter is read twice through the home screen.
			for (int read = 0; read < 2; read++)
			{
				p.Do("call HeaderFooterPanel.OnHomeButton", "wait", "call HomeSceneController.ShowPopupStoryDetail 101", "wait", "tap StoryGrid/01", "wait");
				// Both checks are made, because the name popup shows only on the first read.
				for (int i = 0; i < 10 && !p.Run("show").Contains("NameInputPopup") && !p.Run("scene").StartsWith("PlayScene"); i++) p.Run("wait");
				// The name is entered only on the first read; the second read goes straight to the
				// play scene.
				if (read == 0) p.Do("type lastNameInput Smith", "type firstNameInput Anna", "call NameInputPopup.OnPressOkButton", "wait");
				for (int i = 0; i < 5 && !p.Run("scene").StartsWith("PlayScene"); i++) p.Run("wait");
				p.Do("call NovelSelectController.SelectChoice 1", "wait",
					"call NovelController.NovelController_OnCenterChanged NovelDialog/_Grid/Empty_25", "wait", "call NovelUrgeButton.Button_NextChapter");
				for (int i = 0; i < 60 && p.Run("scene").Trim() != "ClearPopupScene"; i++) p.Run("wait 5");
				p.Run("wait");
			}
			Assert.Contains("StoryLabel [label \"Midnight Detective: Prologue\"]", p.Run("show"));
			// Exactly one recommend call: the first clear only counts, and the second fetches the
			// recommended stories.
			Assert.Equal(1, System.Text.RegularExpressions.Regex.Matches(p.Log, "get_recommend_api ok").Count);
		}

		/// <summary>A bought chapter (purchased=1) shows as purchased and starts its story without an exchange.</summary>
		[Fact]
		public void PurchasedChapterStartsTheStory()
		{
			using var p = PlayerSession.StartHome(new Dictionary<string, string> { { "GAME_SERVER_PARAMS", "purchased=1" } });
			p.Do("call HomeSceneController.ShowPopupStoryDetail 102", "wait");
			Assert.Contains("Chapter 2\\n(Purchased", p.Run("show"));
			p.Do("tap StoryGrid/02", "wait");
			Assert.Equal("StoryScene", p.Run("scene").Trim());
			// The bought chapter loads its script at once; scenario 1022 is story 102's chapter 2.
			Assert.Contains("get_script_api answers get_script_api@scenario_id=1022.json", p.Log);
		}

		[Fact]
		public void RewardedAdUnlocksTheChapter()
		{
			using var p = OpenDetail(102);
			// Chapter 3 of story 102 is unlocked by watching a clip rather than with coins.
			p.Run("tap StoryGrid/03");
			p.Run("wait");
			Assert.Contains("Watch clip to", p.Run("show"));
			p.Run("call RewardStoryPopup.OnPlayRewardButton");
			p.Run("wait");
			Assert.Contains("[GameServer] reward_play_api ok", p.Log);
			// The reward call unlocks the chapter and the story scene opens without an exchange.
			Assert.Equal("StoryScene", p.Run("scene").Trim());
		}
	}
}
