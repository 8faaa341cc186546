using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
	// Part play: the script engine's novel, chat and comic modes, reached from the story detail popup.
	public class PlayTests
	{
		// TopScene on a fresh data folder -> policy -> HomeScene -> detail of gstory 101 -> chapter (01 novel, 03 comic,
		// 04 chat, 05 normal) -> name input -> the play scene GotoPlayScene picks.
		static PlayerSession OpenChapter(string chapter, string serverParams = null)
		{
			var p = OpenNameInput(chapter, serverParams);
			p.Run("type lastNameInput Smith");
			p.Run("type firstNameInput Anna");
			p.Run("call NameInputPopup.OnPressOkButton");
			for (int i = 0; i < 5 && !p.Run("scene").StartsWith("PlayScene"); i++) p.Run("wait");
			return p;
		}

		static PlayerSession OpenNameInput(string chapter, string serverParams = null)
		{
			var p = PlayerSession.Start("TopScene", null, serverParams == null ? null : new Dictionary<string, string> { { "GAME_SERVER_PARAMS", serverParams } });
			p.Run("call PolicyAgreePopup.OnPolicyCheckButton");
			p.Run("call PolicyAgreePopup.OnPrivacyPolicyCheckButton");
			p.Run("call PolicyAgreePopup.OnAgreeButton");
			p.Run("wait");
			p.Run("call TopSceneController.OnTapBackground");
			p.Run("wait");
			p.Run("call HomeSceneController.ShowPopupStoryDetail 101");
			p.Run("wait");
			p.Run("tap StoryGrid/" + chapter);
			p.Run("wait");
			for (int i = 0; i < 10 && !p.Run("show").Contains("NameInputPopup"); i++) p.Run("wait");
			return p;
		}

		/// <summary>Novel mode: the block up to the choice shows, the second choice's branch follows, the end posts
		/// story_end_api and the next-chapter button leaves through the clear scene.</summary>
		[Fact]
		public void NovelModeBranchesOnTheChoiceAndEnds()
		{
			using var p = OpenChapter("01");
			Assert.Equal("PlaySceneNovelMode", p.Run("scene").Trim());
			string shown = p.Run("show");
			Assert.Contains("Leon「Good morning. Did ", shown);
			Assert.Contains("line_20\n        _label [label \"Stay at the castle\"]", shown.Replace("\r", ""));
			p.Run("call NovelSelectController.SelectChoice 1");
			p.Run("wait");
			shown = p.Run("show");
			Assert.Contains("I stayed in my room and", shown);
			Assert.DoesNotContain("Go to the festival", shown);
			p.Run("call NovelController.NovelController_OnCenterChanged NovelDialog/_Grid/Empty_25");
			p.Run("wait");
			Assert.Contains("[GameServer] story_end_api ok", p.Log);
			p.Run("call NovelUrgeButton.Button_NextChapter");
			for (int i = 0; i < 60 && p.Run("scene").Trim() != "ClearPopupScene"; i++) p.Run("wait 5");
			Assert.Equal("ClearPopupScene", p.Run("scene").Trim());
			Assert.Contains("[GameServer] file /contents/t001/gstory/101/scripts/1011.bytes", p.Log);
		}

		/// <summary>Chat mode: each tap adds one message (speech, inner voice, stamp, narration), the choice adds
		/// its answer, and the end posts story_end_api and leaves the chat.</summary>
		[Fact]
		public void ChatModeShowsMessagesStampAndChoice()
		{
			using var p = OpenChapter("04");
			Assert.Equal("PlaySceneChatMode", p.Run("scene").Trim());
			Assert.Contains("_label_text [label \"Hey, are you awake?\"]", p.Run("show"));
			for (int i = 0; i < 5; i++) { p.Run("call ChatController.OnTapAnyWhere"); p.Run("wait 30"); }
			string shown = p.Run("show");
			Assert.Contains("ChatCloud(Clone)", shown);
			Assert.Contains("ChatStamp(Clone)", shown);
			Assert.Contains("_label [label \"Sorry, I'm busy today.\"]", shown);
			p.Run("call ChatSelectController.SelectChoice 0");
			p.Run("wait 30");
			shown = p.Run("show");
			Assert.Contains("Great! I'll wait by the fountain.", shown);
			Assert.DoesNotContain("ChatSelectItem", shown);
			for (int i = 0; i < 3 && !p.Log.Contains("story_end_api"); i++) { p.Run("call ChatController.OnTapAnyWhere"); p.Run("wait 30"); }
			p.Run("wait");
			Assert.Contains("[GameServer] story_end_api ok", p.Log);
			Assert.Equal("TitleScene", p.Run("scene").Trim());
		}

		/// <summary>Comic mode: the comic's three pages are laid out; at the end the code's own "Continue?" popup asks,
		/// No keeps the pages, Yes ends the chapter.</summary>
		[Fact]
		public void ComicModePagesThroughAndAsksToContinue()
		{
			using var p = OpenChapter("03");
			Assert.Equal("PlaySceneComicMode", p.Run("scene").Trim());
			string shown = p.Run("show");
			Assert.Equal(3, System.Text.RegularExpressions.Regex.Matches(shown, "ComicPage\\(Clone\\)").Count);
			Assert.Contains("[GameServer] file /dlc/1/3_page.png", p.Log);
			p.Run("call ComicController.nextPopup");
			Assert.Contains("Continue?\\n(Story will close after final episode.)", p.Run("show"));
			p.Run("call MessagePopup.OnRightButton");
			p.Run("wait");
			shown = p.Run("show");
			Assert.DoesNotContain("Continue?", shown);
			Assert.Contains("ComicPage(Clone)", shown);
			p.Run("call ComicController.nextPopup");
			p.Run("call MessagePopup.OnLeftButton");
			p.Run("wait");
			p.Run("wait");
			Assert.Contains("[GameServer] story_end_api ok", p.Log);
			Assert.Equal("TitleScene", p.Run("scene").Trim());
		}

		/// <summary>Normal mode (chapter 05, play_mode 0): the engine's text box shows one line a tap, auto goes on by
		/// itself, the history lists the lines read, skip stops at the choice, and the choice's branch follows.</summary>
		[Fact]
		public void NormalModeTapsAutoSkipsAndListsHistory()
		{
			using var p = OpenChapter("05");
			Assert.Equal("PlayScene", p.Run("scene").Trim());
			p.Run("wait");
			Assert.Contains("Text [label \"The morning light spilled into the castle room.\"]", p.Run("show"));
			p.Do("tap TextBox", "tap TextBox");
			Assert.Contains("Text [label \"「Good morning. Did you sleep well?」\"]", p.Run("show"));
			p.Do("tap MenuButton", "tap NMenuSocialDialog/Panel/Auto", "wait 120");
			Assert.Contains("Text [label \"I rubbed my eyes and smiled at him.\"]", p.Run("show"));
			p.Do("tap TextBox", "tap MenuButton", "tap NMenuSocialDialog/Panel/History");
			string shown = p.Run("show");
			Assert.Contains("Line1 [label \"Leon: 「Good morning. Did you sleep well?」\"]", shown);
			Assert.Contains("Line2 [label \"I rubbed my eyes and smiled at him.\"]", shown);
			p.Do("tap NHistoryDialog/Panel/Close", "tap MenuButton", "tap NMenuSocialDialog/Panel/Skip", "tap NJumpDialog/Panel/Yes", "wait 30");
			Assert.Contains("Choice1\n          Label [label \"Stay at the castle\"]", p.Run("show").Replace("\r", ""));
			p.Do("tap Selector/Choice1", "wait 60");
			Assert.Contains("I stayed in my room and", p.Run("show"));
		}

		/// <summary>Normal mode's end posts story_end_api; its answer's flags give the clear scene the popups novel mode
		/// shows for it, the rating first.</summary>
		[Fact]
		public void NormalModeEndShowsTheClearScenePopups()
		{
			using var p = OpenChapter("05");
			p.Do("wait", "tap MenuButton", "tap NMenuSocialDialog/Panel/Skip", "tap NJumpDialog/Panel/Yes", "wait 30", "tap Selector/Choice1", "wait 60");
			p.Do("tap MenuButton", "tap NMenuSocialDialog/Panel/Skip", "tap NJumpDialog/Panel/Yes", "wait");
			Assert.Contains("[GameServer] story_end_api ok", p.Log);
			Assert.Contains("Message [label \"How would you rate this story?\"]", p.Do("wait", "show"));
		}

		/// <summary>Normal mode's paid choice (chapter 05, 3 hearts): with the hearts the server holds it answers Success
		/// and the story goes down that branch; with none (hearts=0) the heart popup opens instead; its close button
		/// shows the selector again, and so does its shop (the play scene's small one) once closed.</summary>
		[Theory]
		[InlineData(null, "Roses bloomed all over the square.")]
		[InlineData("hearts=0", "How should I answer him?")]
		public void NormalModePaidChoiceFollowsTheServersAnswer(string serverParams, string after)
		{
			using var p = OpenChapter("05", serverParams);
			p.Do("wait", "tap MenuButton", "tap NMenuSocialDialog/Panel/Skip", "tap NJumpDialog/Panel/Yes", "wait 30");
			Assert.Contains("Label [label \"Go to the festival\"]\n          SelectPayEffect(Clone)", p.Run("show").Replace("\r", ""));
			p.Do("tap Selector/Choice0", "wait");
			Assert.Contains("[GameServer] story_choice_answer_api ok", p.Log);
			Assert.Contains("Text [label \"" + after + "\"]", p.Run("show"));
			if (serverParams == null) return;
			Assert.Contains("HeartPromotionPopup(Clone)", p.Run("show"));
			p.Do("call HeartPromotionPopup.OnCloseButton", "wait");
			Assert.Contains("heartLabel [label \"3\"]", p.Run("show"));
			Assert.Contains("HeartLabel [label \"0 Hearts\"]", p.Do("tap Selector/Choice0", "wait", "call HeartPromotionPopup.OnShopButton", "wait", "show"));
			Assert.Contains("heartLabel [label \"3\"]", p.Do("call ShopSmallPopup.OnCloseButton", "wait", "show"));
		}

		/// <summary>With a coupon held (lc_coupon=1) the paid choice opens the coupon list; the coupon chosen and confirmed
		/// reaches the server with the choice, and the story goes down that branch.</summary>
		[Fact]
		public void NormalModePaidChoiceTakesTheChosenCoupon()
		{
			using var p = OpenChapter("05", "lc_coupon=1");
			p.Do("wait", "tap MenuButton", "tap NMenuSocialDialog/Panel/Skip", "tap NJumpDialog/Panel/Yes", "wait 30", "tap Selector/Choice0", "wait");
			Assert.Contains("Name [label \"Love Choice Coupon\"]", p.Run("show"));
			p.Do("tap CouponLCListPopup(Clone)/couponPanel/Grid/0000/TapField", "call CouponLCListPopup.OnTapSelectButton", "call MessagePopup.OnLeftButton", "wait");
			Assert.Contains("[GameServer] story_choice_answer_api answers story_choice_answer_api@coupon_m_get_item_id=9101.json", p.Log);
			Assert.Contains("Text [label \"Roses bloomed all over the square.\"]", p.Run("show"));
		}

		/// <summary>From the detail of gstory 103: the web page's BGM message opens the BGM popup, which plays the
		/// downloaded BGM until closed; the album's movie is downloaded and plays in the movie scene, which returns.</summary>
		[Fact]
		public void BgmPopupAndAlbumMoviePlay()
		{
			using var p = PlayerSession.StartHome();
			p.Do("call HomeSceneController.ShowPopupStoryDetail 103", "wait", "call StoryDetailPopup.OnTapTitleGuide", "wait");
			p.Do("call WebViewObject.CallFromJS BGMPopup&bgm_path=dlc/bgm/title_1.ogg", "wait");
			Assert.Contains("BGMFIRST [audio dlc/bgm/title_1.ogg playing", p.Run("show"));
			p.Do("call BgmPlayPopup.OnCloseButton", "wait");
			Assert.Contains("BGMFIRST [audio dlc/bgm/title_1.ogg stopped", p.Run("show"));
			p.Do("call WebViewPopup.OnCloseButton", "wait", "tap ThumbnailGrid/01");
			string played = p.Run("wait");
			Assert.Matches("PlayFullScreenMovie .*/movie/1/movie_1\\.mp4", played);
			Assert.Contains("[GameServer] file /dlc/album/1/movie_1.mp4", p.Log);
			Assert.Equal("HomeScene", p.Run("scene").Trim());
		}

		/// <summary>The volume popup (opened from the setting scene, which nothing opens: the Player starts there) saves
		/// the voice volume where the touch-voice popup reads it; a touch then plays its voice at that volume.</summary>
		[Fact]
		public void VolumeSettingSetsTheTouchVoiceVolume()
		{
			string dir;
			using (var home = PlayerSession.StartHome()) dir = home.DataDir;
			using (var s = PlayerSession.Start("SettingScene", dir))
				s.Do("call SettingSceneController.OnVolumeSettingsButton", "wait", "type SliderGroup/SeSlider 0.8", "call VolumeSettingsPopup.OnSeSliderChange");
			using var p = PlayerSession.StartTopScene(dir);
			p.Do("call TopSceneController.OnTapBackground", "wait", "call HomeSceneController.ShowPopupStoryDetail 103", "wait");
			p.Do("tap ThumbnailGrid/02", "wait", "tap TouchVoiceGrid/TouchVoiceButton2", "wait");
			Assert.Contains("TouchVoice [audio claude_2 stopped volume 0.8]", p.Run("show"));
			Assert.Contains("[GameServer] file /dlc/voice/claude_2.wav", p.Log);
		}

		/// <summary>A first name left empty: the name popup's own message shows and no profile is posted.</summary>
		[Fact]
		public void EmptyFirstNameIsRefusedBeforePlay()
		{
			using var p = OpenNameInput("05");
			p.Do("type lastNameInput Smith", "call NameInputPopup.OnPressOkButton", "wait");
			Assert.Contains("There was a problem with the first name you entered.", p.Run("show"));
			Assert.Equal("StoryScene", p.Run("scene").Trim());
			Assert.DoesNotContain("post_profile_api", p.Log);
		}
	}
}
