/*
 * Drives the shop, gift, coupon, challenge, bonus and exchange screens by sending commands to a
 * Player that PlayerSession starts at HomeScene, and checks both the printed screen and the engine
 * log. Each test walks its screens with "call", "tap" and "wait" commands, and ends a step with
 * "show" so that Do returns the screen dump. GAME_SERVER_PARAMS passes a key=value switch that
 * picks which answers the Player's server gives. One test instead runs the Player inside the test
 * process, because it must flip a static switch in this process.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	public class ShopTests
	{
		// From the Player start: agree to the policies, tap the title, reach HomeScene (GAME_SERVER_PARAMS set when given).
		static PlayerSession Home(string serverParams = null)
		{
			// With no params the environment is left as StartHome builds it. Otherwise the one
			// variable is added on top of the inherited environment.
			return PlayerSession.StartHome(serverParams == null ? null : new Dictionary<string, string> { { "GAME_SERVER_PARAMS", serverParams } });
		}

		[Fact]
		public void ShopListsItemsUnpaidPurchaseAddsNothingAndRestoreFindsNothing()
		{
			using var p = Home();
			// Do returns only the output of its last command, so every step that is checked ends
			// with "show". The wait lets the shop call finish before the dump.
			string shown = p.Do("call HeaderFooterPanel.OnPointClick", "wait", "show");
			Assert.Contains("[label \"600 Coins\"]", shown);
			Assert.Contains("[label \"Free+30 Coins\"]", shown);
			// 100 Coins is the starting balance; later tests check their changes against it.
			Assert.Contains("PointLabel [label \"100 Coins\"]", shown);
			Assert.Contains("[GameServer] get_shop_api ok", p.Log);

			// The purchase step brings no paid result, so the balance must stay at 100. The log
			// must also hold no purchase post.
			shown = p.Do("call ShopPopup.OnHeartButton", "call ShopPopup.OnTapPoint point_600", "wait", "show");
			Assert.Contains("PointLabel [label \"100 Coins\"]", shown);
			Assert.DoesNotContain("purchase_aos_api", p.Log);

			// The restore dialog is answered with its left button before the message about the
			// missing pass is checked.
			shown = p.Do("call ShopPopup.OnRestore", "call MessagePopup.OnLeftButton", "wait", "show");
			Assert.Contains("You do not have a Monthly Access Pass to restore.", shown);
		}

		[Fact]
		public void PaidPurchasePostsTheReceiptAndTheBalanceRises()
		{
			// The switch is static, so only RunInProcess, which runs the Player in this process,
			// sees it. The finally resets it even if the run throws, so later tests get unpaid
			// billing again.
			AndroidStandIns.BillingStandIn.TestPaid = true;
			string output;
			try
			{
				// HomeCalls first brings the new user to HomeScene; the shop steps are then
				// appended. RunInProcess appends a "quit" after the last command.
				output = PlayerSession.RunInProcess(new[] { "TopScene" },
					PlayerSession.HomeCalls.Concat(new[] { "call HeaderFooterPanel.OnPointClick", "wait", "call ShopPopup.OnTapPoint point_120", "wait", "show" }).ToArray());
			}
			finally { AndroidStandIns.BillingStandIn.TestPaid = false; }
			Assert.Contains("[billing] purchase point_120 paid", output);
			Assert.Contains("[GameServer] purchase_aos_api ok", output);
			// The balance rises from the starting 100 to 220, which is the 120 of point_120.
			Assert.Contains("PointLabel [label \"220 Coins\"]", output);
		}

		[Fact]
		public void HistoriesListTheirEntries()
		{
			using var p = Home();
			string shown = p.Do("call HeaderFooterPanel.OnPointClick", "wait", "call ShopPopup.OnHistoryTab", "wait", "show");
			Assert.Contains("ReasonLabel [label \"Purchased 600 Coins\"]", shown);
			Assert.Contains("PointLabel [label \"-300 Coins\"]", shown);
			// Each history tab is opened and dumped on its own; the shared Log is checked only
			// once at the end.
			Assert.Contains("HeartLabel [label \"+5 Hearts\"]", p.Do("call ShopPopup.OnHeartHistoryButton", "wait", "show"));
			Assert.Contains("PointLabel [label \"Renewed\"]", p.Do("call ShopPopup.OnSubscribeHistoryButton", "wait", "show"));
			Assert.Contains("NameLabel [label \"Free Unlimited Ticket\"]", p.Do("call ShopPopup.OnUnlimitedTicketHistoryButton", "wait", "show"));
		}

		[Fact]
		public void GiftBoxReceivesOneThenAll()
		{
			using var p = Home();
			string shown = p.Do("call CampaignPanel.OntapCampaignButton", "wait", "call CampaignPanel.OnTapGiftTab", "wait", "show");
			Assert.Contains("GiftLabel [label \"New Year Present\"]", shown);
			shown = p.Do("tap GiftGrid/5001/GetButton", "wait", "show");
			// The popup lists what the single gift gave. The header rises from 100 to 200, and the
			// gift disappears from the list.
			Assert.Contains("PointLabel [label \"Coins: 100\\n\"]", shown);
			Assert.Contains("PointLabel [label \"200\"]", shown);
			Assert.DoesNotContain("New Year Present", shown);
			// The single-gift popup is closed before the get-all button is tapped.
			shown = p.Do("call GiftGetPopup.OnCloseButton", "tap GiftGetAllPanel/Button", "wait", "show");
			// Get-all brings 50 coins and 5 hearts. The heart count of 10 means there were 5
			// hearts before. The list then shows its empty message.
			Assert.Contains("PointLabel [label \"Coins: 50\\nHearts: 5\"]", shown);
			Assert.Contains("HeartLabel [label \"10\"]", shown);
			Assert.Contains("[label \"No Coins/Hearts available.\"]", shown);
			Assert.Contains("[GameServer] stock_receive_api", p.Log);
		}

		[Fact]
		public void GiftRefusedAtTheAmountLimitStaysListedOnce()
		{
			// The server refuses the claim (amount limit) and sends the same three gifts back.
			using var p = Home("gift=limit");
			string shown = p.Do("call CampaignPanel.OntapCampaignButton", "wait", "call CampaignPanel.OnTapGiftTab", "wait",
				"tap GiftGrid/5001/GetButton", "wait", "show");
			Assert.Contains("Not acquired due to\\namount limit reached.", shown);
			// Split on the label counts how often it appears: one copy gives two pieces, so 1. A
			// duplicated entry would give three pieces and fail as 2.
			Assert.Equal(1, shown.Split("GiftLabel [label \"New Year Present\"]").Length - 1);
			Assert.Equal(1, shown.Split("GiftLabel [label \"Maintenance Apology\"]").Length - 1);
		}

		[Fact]
		public void CouponListOpensADetailWithItsStories()
		{
			using var p = Home();
			string shown = p.Do("call CampaignPanel.OntapCampaignButton", "wait", "tap CampaignPanel/CouponButton", "wait", "show");
			Assert.Contains("Name [label \"Chapter Coupon\"]", shown);
			Assert.Contains("Name [label \"Gacha Coupon\"]", shown);
			// Cell 2 holds the chapter coupon, whose detail lists its stories. Cell 1, opened
			// after closing, shows the gacha coupon's target.
			shown = p.Do("tap CouponGrid/2/Coupon/Button", "wait", "show");
			Assert.Contains("Name [label \"Claude's Route\"]", shown);
			shown = p.Do("call CouponDetailPopup.OnCloseButton", "wait", "tap CouponGrid/1/Coupon/Button", "wait", "show");
			Assert.Contains("TargetLabel [label \"Check VIP Room Events\"]", shown);
			Assert.Contains("[GameServer] get_coupon_detail_api ok", p.Log);
			// Tapping a gacha in the detail must change the scene, which the next "scene" command
			// reports.
			p.Do("tap GachaGrid/0001", "wait");
			Assert.Equal("GachaEventTopScene", p.Run("scene").Trim());
		}

		[Fact]
		public void StoryCouponExchangesTheStoryForNoCoins()
		{
			using var p = Home("coupon=1");
			// 102 is the story id that the log lines of the exchange tests show as
			// m_gstory_id=102.
			string shown = p.Do("call HomeSceneController.ShowPopupStoryDetail 102", "wait", "tap InformationPanel/Button2", "wait",
				"call GstoryExchangeCouponPopup.OnTapExchangeButton", "wait", "show");
			Assert.Contains("UseLimit [label \"Valid: 2024/5/1 - 2099/12/31\"]", shown);
			shown = p.Do("tap CouponStoryListPopup(Clone)/SelectButton", "wait", "show");
			// Pressing select before any coupon is chosen must give a warning, not an exchange.
			Assert.Contains("You haven't selected a coupon.", shown);
			// The warning is dismissed, then coupon cell 0000 is picked and select is pressed
			// again.
			shown = p.Do("call MessagePopup.OnCenterButton", "tap CouponStoryListPopup(Clone)/couponPanel/Grid/0000/TapField",
				"tap CouponStoryListPopup(Clone)/SelectButton", "wait", "show");
			Assert.Contains("ItemPoint [label \"0 Coins\"]", shown);
			// The coupon exchange costs 0 coins, so the balance stays at the starting 100.
			Assert.Contains("Exchanged.\\n\\nCurrent Coins: 100 Coins", p.Do("call ExchangePopup.OnExchangeButton", "wait", "show"));
			// The log names the answer file by its request fields: item 1020, the one fetched for
			// story 102, plus the coupon that was used.
			Assert.Contains("[GameServer] post_exchange_item_api answers post_exchange_item_api@m_exchange_item_id=1020&coupon_m_get_item_id=5101.json", p.Log);
		}

		// From a list's purchase button the coupon list fetches the story's coupons itself (get_coupon_list_api, then the detail).
		[Fact]
		public void TitleListPurchaseOffersTheStoryCoupon()
		{
			using var p = Home("coupon=1");
			// The story list reaches the exchange popup from the title scene's MAIN tab, not from
			// the story detail popup.
			p.Do("call HomeSceneController.OnNewTab", "wait", "tap TitleBannerTable/BannerPanel/BannerGridPanel/BannerGrid/1", "wait",
				"call TitleSceneController.OnTab MAIN", "wait", "tap MainContainer/StoryGrid/001/ExchangeButton", "wait");
			Assert.Contains("Name [label \"Chapter Coupon\"]", p.Do("call GstoryExchangeCouponPopup.OnTapExchangeButton", "wait", "show"));
			string shown = p.Do("tap CouponStoryListPopup(Clone)/couponPanel/Grid/0000/TapField", "tap CouponStoryListPopup(Clone)/SelectButton", "wait", "show");
			Assert.Contains("ItemPoint [label \"0 Coins\"]", shown);
			Assert.Contains("[GameServer] get_coupon_list_api answers get_coupon_list_api@m_gstory_id=102&coupon=1.json", p.Log);
		}

		[Fact]
		public void CouponReceivedAtHomeShowsItsDetail()
		{
			using var p = Home("coupon_get=1");
			// The tutorial is finished first because the login bonus only appears after it.
			// Closing that bonus then brings up the coupon popup.
			string shown = p.Do("call TutorialIntroPanel.OnSkipButton", "wait", "call SelectStoryTutorialPanel.OnTapTitleChoice", "wait",
				"call HeaderFooterPanel.OnHomeButton", "wait", "call LoginBonusPopup.OnCloseButton", "wait", "show");
			Assert.Contains("as a bonus for Login Bonus.", shown);
			shown = p.Do("tap CouponGetPopup(Clone)/CheckButton", "wait", "show");
			Assert.Contains("Label [label \"Read one chapter of any main story for free.\"]", shown);
		}

		[Fact]
		public void ChallengesListAndATapChallengeShowsTheThanksPopup()
		{
			using var p = Home();
			// The challenge tabs are switched in turn; the tap on cell 00001 needs a wait before
			// its message shows.
			string shown = p.Do("call HeaderFooterPanel.OnChallengeButton", "wait", "show");
			Assert.Contains("Label [label \"Say Hello\"]", shown);
			Assert.Contains("Label [label \"First Login\"]", p.Do("call ChallengePopup.OnClearChallengeButton", "wait", "show"));
			shown = p.Do("call ChallengePopup.OnNormalChallengeButton", "wait", "tap NormalChallengeContainer/Grid/00001", "wait", "show");
			Assert.Contains("Thank you for playing! Claim your reward?", shown);
			shown = p.Do("call MessagePopup.OnCenterButton", "wait", "show");
			Assert.Contains("ChallengeThanksPopup(Clone)", shown);
			Assert.Contains("[GameServer] check_challenge_api", p.Log);
		}

		[Fact]
		public void LoginBonusShowsItsStampCardOnceTheFirstLaunchTutorialIsDone()
		{
			using var p = Home();
			// Right after the first start, while the first-launch tutorial is still pending, no
			// login bonus popup may be shown.
			Assert.DoesNotContain("LoginBonusPopup", p.Run("show"));
			string shown = p.Do("call TutorialIntroPanel.OnSkipButton", "wait", "call SelectStoryTutorialPanel.OnTapTitleChoice", "wait",
				"call HeaderFooterPanel.OnHomeButton", "wait", "show");
			Assert.Contains("[GameServer] tutorial_regist_api ok", p.Log);
			Assert.Contains("LoginBonusPopup(Clone)", shown);
			// Line endings are normalized so that the two-line label matches the same way on every
			// platform.
			Assert.Contains("Special\n              Day [label \"7\"]", shown.Replace("\r\n", "\n"));
			Assert.Contains("mItemLabel [label \"10 Coins\"]", shown);
			// The bonus adds 10 coins to the starting 100, giving 110.
			Assert.Contains("mPointLabel [label \"110\"]", shown);
		}

		[Fact]
		public void ComebackBonusPlaysItsEffectThenStampsTheFirstDay()
		{
			using var p = Home("comeback=1");
			// The effect popup comes first; its Anim_End call stands in for the animation ending.
			Assert.Contains("ComeBackEffectPopup(Clone)", p.Run("show"));
			string shown = p.Do("call ComeBackEffectPopup.Anim_End", "wait", "show");
			Assert.Contains("dayLabel [label \"Day 3\"]", shown);
			Assert.Contains("getPointHeartLabel [label \"50 Coins\"]", shown);
			Assert.Contains("termLabel [label \"2025-01-01 ~ 2025-01-07\"]", shown);
			shown = p.Do("call ComeBackBonusStampCell.Anim_End", "wait", "show");
			// The stamp adds 50 coins to 100, giving 150. Closing the popup must then remove it.
			Assert.Contains("paramLabel [label \"150\"]", shown);
			Assert.DoesNotContain("ComeBackBonusPopup", p.Do("call ComeBackBonusPopup.OnCloseButton", "wait", "show"));
		}

		[Fact]
		public void DailyFreeShowsItsStoryAndHeartsShortenTheWait()
		{
			using var p = Home();
			string shown = p.Do("call HomeSceneController.ShowPopupDailyFree 1", "wait", "show");
			Assert.Contains("StoryLabel [label \"Leon's Route\"]", shown);
			Assert.Contains("Label [label \"Chapter 2\"]", shown);
			// The confirm text names the cost of 3 hearts, which the exchange then spends.
			shown = p.Do("call DailyFreePopup.OnTapNextCharaGacha", "wait", "show");
			Assert.Contains("[label \"[000000]Use ♡ ×3[-] to meet your next boyfriend.\"]", shown);
			shown = p.Do("call DailyFreeExchangeComfirmPopup.OnExchangeButton", "wait", "show");
			Assert.Contains("You used ♡ × 3. Go meet your next boyfriend!", shown);
			Assert.Contains("[GameServer] use_daily_free_heart_exchange_api ok", p.Log);
		}

		[Fact]
		public void GstoryExchangeWithCoinsOpensTheStorysExchangeItem()
		{
			using var p = Home();
			string shown = p.Do("call HomeSceneController.ShowPopupStoryDetail 102", "wait", "tap InformationPanel/Button2", "wait", "show");
			Assert.Contains("StoryTitleLabel [label \"Story title: Leon's Route\"]", shown);
			// The coin route fetches the exchange id for story 102 and then item 1020, as both log
			// lines show.
			shown = p.Do("call GstoryExchangePopup.OnPointButton", "wait", "show");
			Assert.Contains("ItemPoint [label \"300 Coins\"]", shown);
			Assert.Contains("[GameServer] get_exchange_item_id_api answers get_exchange_item_id_api@m_gstory_id=102.json", p.Log);
			Assert.Contains("[GameServer] get_exchange_item_api answers get_exchange_item_api@m_exchange_item_id=1020.json", p.Log);
		}

		[Fact]
		public void GstoryExchangeWithoutAPassOffersThePassInTheShop()
		{
			using var p = Home();
			string shown = p.Do("call HomeSceneController.ShowPopupStoryDetail 102", "wait", "tap InformationPanel/Button2", "wait",
				"call GstoryExchangePopup.OnTicketButton", "wait", "show");
			// Without a pass, the ticket route opens the shop on its subscription part and posts
			// no ticket use.
			Assert.Contains("ShopPopup(Clone)", shown);
			Assert.Contains("SubscribeContainer", shown);
			Assert.DoesNotContain("[GameServer] post_ticket_use_api", p.Log);
		}

		[Fact]
		public void IconItemShowsItsDetailAndExchangesForCoins()
		{
			using var p = Home();
			// The walk closes the web view and the review check popup on the way, then opens the
			// not-yet-acquired tab of the icon picker.
			p.Do("call HeaderFooterPanel.OnMypageButton", "wait", "call WebViewPopup.OnCloseButton", "wait 5",
				"call MyPageSceneController.OnProfileButton", "wait", "call StoryReviewUserPagePopup.OnTapIconButton", "wait",
				"call StoryReviewCheckPopup.OnCloseButton", "tap selectImagePopup/SelectTab/UnAcquiredButton", "wait");
			Assert.Contains("ItemDetail [label \"Claude from Castle of Roses.\"]", p.Do("tap UnAcquired/Grid/007003/InfoIcon", "wait", "show"));
			string shown = p.Do("call IconItemDetailPopup.OnCloseButton", "tap UnAcquired/Grid/007003/Price", "wait", "show");
			Assert.Contains("ConfirmLabel [label \"Get by exchanging 50 coins?\"]", shown);
			shown = p.Do("tap exchangeButtonTransform", "wait", "call ExchangePopup.OnExchangeButton", "wait", "show");
			// The icon costs 50 coins, so the balance falls from 100 to 50.
			Assert.Contains("MessageLabel [label \"Exchanged.\\n\\nCurrent Coins: 50 Coins\"]", shown);
			Assert.Contains("[GameServer] post_exchange_item_api answers post_exchange_item_api@m_exchange_item_id=8003.json", p.Log);
			Assert.DoesNotContain("IconItemExchangePopup", p.Do("call ExchangePopup.OnCloseButton", "wait", "show"));
		}

		[Fact]
		public void DailyFreeExchangeWithTooFewHeartsShowsTheCodesMessage()
		{
			// With hearts=0 the same exchange as in the daily-free test must fail with the
			// short-of-hearts message.
			using var p = Home("hearts=0");
			string shown = p.Do("call HomeSceneController.ShowPopupDailyFree 1", "wait", "call DailyFreePopup.OnTapNextCharaGacha", "wait",
				"call DailyFreeExchangeComfirmPopup.OnExchangeButton", "wait", "show");
			Assert.DoesNotContain("Go meet your next boyfriend!", shown);
			Assert.Contains("MessageLabel [label \"Not enough ♡. Please try again after getting more.\"]", shown);
		}
	}
}
