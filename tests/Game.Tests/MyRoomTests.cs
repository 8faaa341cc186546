using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	public class MyRoomTests
	{
		const string Room = "UIRoot/MainCamera/ScrollPanel/";

		/// <summary>The room shows the server's character, level, score and hearts; a tap on him shows a comment and his face.</summary>
		[Fact]
		public void RoomShowsCharaAndTapPlaysReaction()
		{
			using var p = OpenMyRoom();
			string shown = p.Run("show");
			Assert.Matches("Name\\s+Label \\[label \"Leon\"\\]", shown);
			Assert.Contains("LevelLabel [label \"2\"]", shown);
			Assert.Contains("[label \"90/100\"]", shown);
			Assert.Contains("HeartLabel [label \"5\"]", shown);
			Assert.Contains("Touch him x 1", shown);
			p.Run("tap " + Room + "CharaTexture");
			p.Run("wait 5");
			Assert.Matches("RandomComment \\[label \"(Welcome back, \\.|The roses bloomed just for you\\.)\"\\]", p.Run("show"));
			p.Run("wait");
			Assert.Matches(@"file /img/myroom/chara/11_[23]\.png", p.Log);
		}

		/// <summary>Leaving the room while a tap's voice (voice=1) is still loading: on the next visit a tap on him still shows a comment.</summary>
		[Fact]
		public void TapAfterLeavingDuringVoiceShowsComment()
		{
			using var p = OpenMyRoom(new Dictionary<string, string> { { "GAME_SERVER_PARAMS", "voice=1" } });
			p.Do("tap " + Room + "CharaTexture", "call HeaderFooterPanel.OnHomeButton", "wait", "call HeaderFooterPanel.OnVipButton", "wait");
			Assert.Contains("file /voice/11_1.mp3", p.Log);
			p.Do("tap " + Room + "CharaTexture", "wait 5");
			Assert.Matches("RandomComment \\[label \"(Welcome back, \\.|The roses bloomed just for you\\.)\"\\]", p.Run("show"));
		}

		/// <summary>The coffee popup shows the check's counts, serving one posts its use and ends the break; the buy button offers the exchange.</summary>
		[Fact]
		public void CoffeeIsServedAndExchangeOffersMore()
		{
			using var p = OpenMyRoom();
			p.Run("tap " + Room + "Info/LimitTime");
			p.Run("wait");
			Assert.Contains("myroom_coffee_check_api ok", p.Log);
			string shown = p.Run("show");
			Assert.Contains("BeforeLabel [label \"00:29:30\"]", shown);
			Assert.Contains("Acquire with 100 Coins", shown);
			p.Run("tap MyRoomCoffeePopup(Clone)/Panel/UseButton");
			p.Run("wait");
			Assert.Contains("myroom_coffee_use_api ok", p.Log);
			Assert.Contains("Recovery time shortened!", p.Run("show"));
			p.Run("call MessagePopup.OnCenterButton");
			p.Run("wait");
			Assert.Contains("Touch him x 5", p.Run("show"));
			p.Run("tap " + Room + "Info/LimitTime");
			p.Run("wait");
			p.Run("tap MyRoomCoffeePopup(Clone)/Panel/BuyButton");
			p.Run("wait");
			p.Run("tap MyRoomCoffeeExchangePopup(Clone)/Panel/ExchangeButton");
			p.Run("wait");
			Assert.Contains("get_exchange_item_api ok", p.Log);
			Assert.Contains("Exchange Coins for Coffee?", p.Run("show"));
		}

		/// <summary>No coffee left (the check answers count 0): the count shows "0" in place of before/after, and the buy button offers the exchange.</summary>
		[Fact]
		public void NoCoffeeLeftOffersExchange()
		{
			using var p = OpenMyRoom(new Dictionary<string, string> { { "GAME_SERVER_PARAMS", "coffee=0" } });
			p.Run("tap " + Room + "Info/LimitTime");
			p.Run("wait");
			Assert.Contains("myroom_coffee_check_api answers myroom_coffee_check_api@coffee=0.json", p.Log);
			Assert.Matches("ItemCount\\s+Title\\s+Label \\[label \"Inventory\"\\]\\s+NoLabel \\[label \"0\"\\]\\s+Time", p.Run("show"));
			p.Run("tap MyRoomCoffeePopup(Clone)/Panel/BuyButton");
			p.Run("wait");
			Assert.Contains("How many would you like?", p.Run("show"));
			Assert.DoesNotContain("myroom_coffee_use_api", p.Log);
		}

		/// <summary>Zero coffees to buy: the exchange popup shows its own input error and asks the server nothing.</summary>
		[Fact]
		public void ZeroCoffeesShowsInputError()
		{
			using var p = OpenMyRoom();
			p.Run("tap " + Room + "Info/LimitTime");
			p.Run("wait");
			p.Run("tap MyRoomCoffeePopup(Clone)/Panel/BuyButton");
			p.Run("wait");
			p.Run("type MyRoomCoffeeExchangePopup(Clone)/Panel/CoffeeNum/Label 0");
			p.Run("tap MyRoomCoffeeExchangePopup(Clone)/Panel/ExchangeButton");
			p.Run("wait");
			Assert.Contains("There was a problem with the number you input.", p.Run("show"));
			Assert.DoesNotContain("get_exchange_item_api", p.Log);
		}

		/// <summary>The chara list lists the characters; changing one saves it and reloads the room; a key releases another and shows the success popup.</summary>
		[Fact]
		public void CharaListChangesAndReleasesCharacters()
		{
			using var p = OpenMyRoom();
			p.Run("call MyRoomSceneController.OnTapCharaChangeButton");
			p.Run("wait");
			string shown = p.Run("show");
			foreach (var name in new[] { "Leon", "Claude", "Ren", "Haruto" }) Assert.Contains("CharaLabel [label \"" + name + "\"]", shown);
			p.Run("tap MyRoomCharaListPopup(Clone)/mItemGrid/002");
			p.Run("wait");
			Assert.Contains("Would you like to use a room key to visit this character?", p.Run("show"));
			p.Run("call MyRoomCharaReleasePopup.OnTapUseButton");
			p.Run("wait");
			Assert.Contains("myroom_chara_release_api ok", p.Log);
			Assert.Contains("You can now visit this character!", p.Run("show"));
			p.Run("call MyRoomCharaReleaseSuccessPopup.OnCloseButton");
			p.Run("wait");
			p.Run("tap MyRoomCharaListPopup(Clone)/mItemGrid/001");
			p.Run("tap MyRoomCharaListPopup(Clone)/CharaChangeButton/Button");
			Assert.Contains("Change to Claude?", p.Run("show"));
			p.Run("call MessagePopup.OnLeftButton");
			p.Run("wait");
			Assert.Contains("myroom_setting_api ok", p.Log);
			Assert.Equal(2, Regex.Matches(p.Log, "myroom_top_api ok").Count);
		}

		/// <summary>With two keys (keys=2): Ren's release succeeds; a second release, of Haruto, answered without a result shows the error, not the success popup.</summary>
		[Fact]
		public void SecondReleaseWithoutResultShowsError()
		{
			using var p = OpenMyRoom(new Dictionary<string, string> { { "GAME_SERVER_PARAMS", "keys=2" } });
			Assert.Contains("You can now visit this character!", p.Do("call MyRoomSceneController.OnTapCharaChangeButton", "wait",
				"tap MyRoomCharaListPopup(Clone)/mItemGrid/002", "wait", "call MyRoomCharaReleasePopup.OnTapUseButton", "wait", "show"));
			string shown = p.Do("call MyRoomCharaReleaseSuccessPopup.OnCloseButton", "wait", "tap MyRoomCharaListPopup(Clone)/mItemGrid/003", "wait",
				"call MessagePopup.OnCenterButton", "wait", "call MyRoomCharaReleasePopup.OnTapUseButton", "wait", "show");
			Assert.Contains("myroom_chara_release_api answers myroom_chara_release_api@m_get_item_id=9231.json", p.Log);
			Assert.Contains("An unexpected error has occurred.", shown);
			Assert.DoesNotContain("MyRoomCharaReleaseSuccessPopup(Clone)", shown);
		}

		/// <summary>After a trial (myroom=more): the status popup tells of its end; the next visit shows Leon's message, whose
		/// close is posted and ends it; with no room key left, releasing Ren offers the key for coins.</summary>
		[Fact]
		public void TrialEndMessageAndKeyPurchasePopupsShow()
		{
			using var p = PlayerSession.StartHome(new Dictionary<string, string> { { "GAME_SERVER_PARAMS", "myroom=more" } });
			Assert.Contains("Trial ends on", p.Do("call HeaderFooterPanel.OnVipButton", "wait", "show"));
			p.Do("call MyRoomStatusMessagePopup.OnCloseButton", "wait", "call TutorialIntroPanel.OnSkipButton", "wait",
				"call HeaderFooterPanel.OnHomeButton", "wait", "call TutorialIntroPanel.OnSkipButton", "wait");
			Assert.Contains("MessageLabel [label \"Leon has something to tell you.\"]", p.Do("call HeaderFooterPanel.OnVipButton", "wait", "show"));
			p.Do("call MyRoomCompelMessagePopup.OnCloseButton", "wait");
			Assert.Contains("post_compel_message_api ok", p.Log);
			string shown = p.Do("call MyRoomSceneController.OnTapCharaChangeButton", "wait", "tap MyRoomCharaListPopup(Clone)/mItemGrid/002", "wait",
				"call MyRoomCharaReleasePopup.OnTapUseButton", "wait", "show");
			Assert.Contains("Would you like to purchase a room key for 300 Coins?", shown);
			Assert.Contains("You do not have enough Coins.", shown);
			Assert.DoesNotContain("MyRoomCompelMessagePopup(Clone)", shown);
		}

		/// <summary>The closet lists the outfits, the "Acquired" filter hides the unowned one, and a chosen outfit is saved.</summary>
		[Fact]
		public void ClosetFiltersAndSavesItem()
		{
			using var p = OpenMyRoom();
			const string c = "MyRoomClosetPopup(Clone)/";
			p.Run("call MyRoomSceneController.OnTapClosetButton");
			p.Run("wait");
			string shown = p.Run("show");
			Assert.Contains("ItemName [label \"Ball Tuxedo\"]", shown);
			Assert.Contains("PossessionNumber [label \"2/3\"]", shown);
			p.Run("tap " + c + "FilterButtonPanel/OwnButton");
			p.Run("wait");
			shown = p.Run("show");
			Assert.Contains("ItemName [label \"Casual Shirt\"]", shown);
			Assert.DoesNotContain("Ball Tuxedo", shown);
			p.Run("tap " + c + "ScrollPanel/DressContainer/Table/Grid/00001");
			p.Run("tap " + c + "SettingButton/Button");
			Assert.Contains("Are you sure you would like Casual Shirt?", p.Run("show"));
			p.Run("call MessagePopup.OnCenterButton");
			p.Run("wait");
			Assert.Contains("myroom_setting_api ok", p.Log);
			Assert.DoesNotContain("MyRoomClosetPopup", p.Run("show"));
		}

		/// <summary>The memory popup's album lists stills and voices; "Acquired" hides the locked one.</summary>
		[Fact]
		public void MemoryAlbumListsAndFilters()
		{
			using var p = OpenMyRoom();
			const string m = "MyRoomMemoryPopup(Clone)/";
			p.Run("call MyRoomSceneController.OnTapHistoryButton");
			p.Run("wait");
			Assert.Contains("myroom_memory_api ok", p.Log);
			Assert.Contains("Details [label \"Level 2 reward\"]", p.Run("show"));
			p.Run("tap " + m + "TabPanel/AlbumTab");
			p.Run("wait");
			string shown = p.Run("show");
			Assert.Contains("Good Morning Voice", shown);
			Assert.Contains("Moonlit Balcony Still", shown);
			p.Run("tap " + m + "FilterButtonPanel/OwnButton");
			p.Run("wait");
			shown = p.Run("show");
			Assert.Contains("Rose Garden Still", shown);
			Assert.DoesNotContain("Moonlit Balcony Still", shown);
		}

		/// <summary>The trial notice shows from the entrance data; a scoring tap levels up and the level-up popup lists the rewards; the notice popup posts a push setting.</summary>
		[Fact]
		public void LevelUpAndNoticePopupsShow()
		{
			using var p = OpenMyRoom();
			Assert.Contains("Try out the VIP Room until", p.Run("show"));
			p.Run("tap " + Room + "CharaTexture");
			p.Run("wait 5");
			p.Run("call MyRoomHeartGetEffectController.OnFinished");
			p.Run("wait");
			Assert.Contains("myroom_appeal_api ok", p.Log);
			string shown = p.Run("show");
			Assert.Contains("MyRoomLevelUpPopup(Clone)", shown);
			Assert.Contains("Label [label \"Background: Rose Garden\"]", shown);
			Assert.Contains("LevelLabel [label \"3\"]", shown);
			Assert.Contains("[label \"5/150\"]", shown);
			p.Run("call MyRoomLevelUpPopup.OnCloseButton");
			p.Run("wait");
			p.Run("call MyRoomSceneController.OnTapNoticeButton False");
			Assert.Contains("Turn VIP Room notifications ON/OFF", p.Run("show"));
			p.Run("call MyRoomNoticePopup.OnTapEndofBreakNoticeChangeButton");
			p.Run("wait");
			Assert.Contains("push_regist_api ok", p.Log);
		}

		/// <summary>SkinScene (from My Page) lists the server's skins (skins=more), a two-digit sort number last; applying one recolours the header and masks and keeps it.</summary>
		[Fact]
		public void SkinSceneListsAndAppliesSkin()
		{
			using var p = PlayerSession.StartHome(new Dictionary<string, string> { { "GAME_SERVER_PARAMS", "skins=more" } });
			p.Run("call HeaderFooterPanel.OnMypageButton");
			p.Run("wait");
			p.Run("call MyPageSceneController.OnSkinButton");
			p.Run("wait");
			Assert.Contains("get_skin_api ok", p.Log);
			string shown = p.Run("show");
			Assert.Contains("Label [label \"Rose Pink\"]", shown);
			Assert.Contains("Label [label \"Midnight Blue\"]", shown);
			Assert.Contains("-> 0010 ", p.Run("call Controller/mScrollPanel/Grid/UIGrid.GetChild 3"));
			p.Run("tap Controller/mScrollPanel/Grid/0002/ApplyButton");
			p.Run("wait");
			shown = p.Run("show");
			Assert.Contains("Footer [texture header_footer_bg_2]", shown);
			Assert.Contains("maskLeft [texture header_footer_bg_2]", shown);
			Assert.Contains("\"skin_bg_name\":2", File.ReadAllText(Path.Combine(p.DataDir, "playerprefs.json")));
		}

		/// <summary>TopScene -> HomeScene -> the footer's VIP button -> MyRoomScene, its first-visit tutorial skipped.</summary>
		static PlayerSession OpenMyRoom(IDictionary<string, string> env = null)
		{
			var p = PlayerSession.StartHome(env);
			p.Run("call HeaderFooterPanel.OnVipButton");
			p.Run("wait");
			Assert.Equal("MyRoomScene", p.Run("scene").Trim());
			p.Run("call TutorialIntroPanel.OnSkipButton");
			p.Run("wait");
			return p;
		}
	}
}
