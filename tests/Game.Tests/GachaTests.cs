using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
	public class GachaTests
	{
		// From the Player start: agree, home, MyRoom, its event button: the gacha event list (GAME_SERVER_PARAMS set when given).
		static PlayerSession EventList(string serverParams = null)
		{
			var p = PlayerSession.StartHome(serverParams == null ? null : new System.Collections.Generic.Dictionary<string, string> { { "GAME_SERVER_PARAMS", serverParams } });
			p.Do("call HeaderFooterPanel.OnVipButton", "wait", "call MyRoomSceneController.OnTapEventButton", "wait");
			Assert.Equal("GachaEventListScene", p.Run("scene").Trim());
			return p;
		}

		/// <summary>The list shows the running events from gacha_list_api; tapping one opens its top.</summary>
		[Fact]
		public void EventListShowsEventsAndOpensTop()
		{
			using var p = EventList();
			string shown = p.Run("show");
			Assert.Contains("Offer Hearts and collect Leon's roses!", shown);
			Assert.Contains("Ren's masquerade: one free Offering!", shown);
			Assert.Contains("[GameServer] gacha_list_api ok", p.Log);
			Assert.Contains("TutorialIntroPanel(Clone)", shown);
			Assert.Contains("[GameServer] file /img/tutorial/gacha_3.png", p.Log);
			shown = p.Do("tap ActiveGridParent/000/Button", "wait", "show");
			Assert.Contains("scene GachaEventTopScene", shown);
			Assert.Contains("MaxLabel [label \"/6\"]", shown);
			Assert.Contains("[GameServer] gacha_top_api ok", p.Log);
		}

		/// <summary>One play posts gacha_play_api, the effect runs and the result scene shows the prize won.</summary>
		[Fact]
		public void PlayShowsEffectThenResult()
		{
			using var p = EventList();
			string shown = p.Do("tap ActiveGridParent/000/Button", "wait", "tap SubGachaTexture", "wait", "show");
			Assert.Contains("Current Hearts：20 > 10", shown);
			Assert.Contains("scene GachaEventPlayScene", p.Do("call GachaPlayExchangePopup.OnGachaPlayExecute", "wait", "show"));
			Assert.Contains("[GameServer] gacha_play_api ok", p.Log);
			shown = p.Do("call GachaPlayEffectController.OnAniamtionFinished", "wait", "show");
			Assert.Contains("scene GachaEventResultScene", shown);
			Assert.Contains("ItemName [label \"Knight's Uniform\"]", shown);
			Assert.Contains("HeartLabel [label \"10\"]", shown);
			Assert.Contains("GetLabel [label \"3\"]", shown);
		}

		/// <summary>With a gacha coupon (coupon=1) one play asks to use it; the coupon list pays the play.</summary>
		[Fact]
		public void SinglePlayPaidWithACoupon()
		{
			using var p = EventList("coupon=1");
			string shown = p.Do("tap ActiveGridParent/000/Button", "wait", "tap SubGachaTexture", "wait", "call MessagePopup.OnLeftButton", "wait", "show");
			Assert.Contains("UseLimit [label \"Valid: 2024/6/1 - Indefinite\"]", shown);
			shown = p.Do("tap CouponGachaListPopup(Clone)/couponPanel/Grid/0000/TapField", "tap CouponGachaListPopup(Clone)/SelectButton", "wait", "show");
			Assert.Contains("UseHeartLabel [label \"Coupons: 2 ▶ 1\"]", shown);
			Assert.Contains("scene GachaEventResultScene", p.Do("call GachaPlayExchangePopup.OnGachaPlayExecute", "wait", "call GachaPlayEffectController.OnAniamtionFinished", "wait", "show"));
			Assert.Contains("[GameServer] gacha_play_api answers gacha_play_api@coupon_m_get_item_id=9003.json", p.Log);
		}

		/// <summary>Too few hearts for the multi play: the code's shortage message shows and nothing is posted.</summary>
		[Fact]
		public void MultiPlayWithTooFewHeartsShowsShortage()
		{
			using var p = EventList();
			string shown = p.Do("tap ActiveGridParent/000/Button", "wait", "tap MultiGachaTexture", "wait", "show");
			Assert.Contains("You do not have enough Hearts.", shown);
			Assert.Contains("Required Hearts：  30", shown);
			Assert.DoesNotContain("gacha_play_api", p.Log);
		}

		/// <summary>Enough hearts for the multi play (hearts=50): three prizes, and leaving the result offers the room's bonus chance.</summary>
		[Fact]
		public void MultiPlayWinsThreeAndOffersBonusChance()
		{
			using var p = PlayerSession.StartHome(new Dictionary<string, string> { { "GAME_SERVER_PARAMS", "hearts=50" } });
			p.Do("call HeaderFooterPanel.OnVipButton", "wait", "call MyRoomSceneController.OnTapEventButton", "wait", "tap ActiveGridParent/000/Button", "wait");
			Assert.Contains("Current Hearts：50 > 20", p.Do("tap MultiGachaTexture", "wait", "show"));
			string shown = p.Do("call GachaPlayExchangePopup.OnGachaPlayExecute", "wait", "call GachaPlayEffectController.OnAniamtionFinished", "wait", "show");
			Assert.Contains("gacha_play_api answers gacha_play_api@play_number=3.json", p.Log);
			Assert.Contains("ItemName [label \"Waltz of Roses\"]", shown);
			Assert.Contains("HeartLabel [label \"20\"]", shown);
			shown = p.Do("call GachaEventResultPopup.OnCloseButton", "wait", "call GachaEventResultSceneController.OnEventTopButton", "wait", "show");
			Assert.Contains("MyRoomBonusChancePopup(Clone)", shown);
			Assert.Contains("3 more times", shown);
		}

		/// <summary>The item list shows owned and missing items; an item's detail popup opens; the odds button opens the odds web view.</summary>
		[Fact]
		public void ItemListShowsItemsAndDetail()
		{
			using var p = EventList();
			string shown = p.Do("tap ActiveGridParent/000/Button", "wait", "tap infoItemComplete/GetItemList", "wait", "show");
			Assert.Contains("scene GachaEventItemListScene", shown);
			Assert.Contains("[GameServer] gacha_item_list_api ok", p.Log);
			Assert.Contains("ItemName [label \"Castle Balcony\"]", shown);
			Assert.Matches(@"ItemName \[label ""Leon's Rose Letter""\]\s+SuperRareFrame\s+Score\s+Label \[label ""30""\]\s+NewIcon", shown);
			Assert.Matches(@"ItemName \[label ""Castle Balcony""\]\s+Score\s+Label \[label ""10""\]\s+Mask", shown);
			shown = p.Do("tap Grid/001", "wait", "show");
			Assert.Contains("GachaItemDetailPopup(Clone)", shown);
			Assert.Contains("A secret story: Leon's letter under the roses.", shown);
			shown = p.Do("call GachaItemDetailPopup.OnCloseButton", "wait", "tap Odds/Button", "wait", "show");
			Assert.Contains("WebViewPopup(Clone)", shown);
		}

		/// <summary>A past event is unlocked for its coins through gacha_back_number_release; the coins drop.</summary>
		[Fact]
		public void PastEventReleaseSpendsCoins()
		{
			using var p = EventList();
			string shown = p.Do("tap DisplayChangeTab/BackNumber", "wait", "tap BackNumberGridParent/000/Button", "wait",
				"tap gachaTexture", "wait", "tap ExchangeReleaseButton", "wait", "show");
			Assert.Contains("Current Coins：150 > 50", shown);
			shown = p.Do("call GachaReleaseExchangePopup.OnGachaPlayExecute", "wait", "show");
			Assert.Contains("[GameServer] gacha_back_number_release ok", p.Log);
			Assert.Contains("Unlocked", shown);
			Assert.Contains("PointLabel [label \"50\"]", shown);
		}

		/// <summary>The roulette from ChallengePopup spins after the ad, posts its result call and shows the prize.</summary>
		[Fact]
		public void RouletteSpinsAndShowsPrize()
		{
			using var p = EventList();
			string shown = p.Do("call HeaderFooterPanel.OnChallengeButton", "wait", "call ChallengePopup.OnRewardButton", "wait", "show");
			Assert.Contains("CountIcon\n            Label [label \"3 times left\"]", shown.Replace("\r", ""));
			Assert.Contains("[GameServer] get_roulette_api ok", p.Log);
			shown = p.Do("call RoulettePopup.OnClickStart", "wait", "call RoulettePopup.OnClickStop", "wait 900", "show");
			Assert.Contains("[GameServer] get_roulette_result_api ok", p.Log);
			Assert.Contains("PrizeLabel [label \"50 Coins\"]", shown);
			Assert.Contains("paramLabel [label \"200\"]", shown);
		}

		/// <summary>Stop and skip tapped before the spin's result call has answered: the result still shows the server's prize.</summary>
		[Fact]
		public void RouletteSkippedBeforeResultShowsServersPrize()
		{
			using var p = PlayerSession.StartHome();
			p.Do("call HeaderFooterPanel.OnChallengeButton", "wait", "call ChallengePopup.OnRewardButton", "wait");
			string shown = p.Do("call RoulettePopup.OnClickStart", "call RoulettePopup.OnClickStop", "call RoulettePopup.OnTapSkip", "wait 900", "show");
			Assert.Contains("[GameServer] get_roulette_result_api ok", p.Log);
			Assert.Contains("PrizeLabel [label \"50 Coins\"]", shown);
		}
	}
}
