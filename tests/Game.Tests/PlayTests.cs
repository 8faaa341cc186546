using Xunit;

namespace Game.Tests
{
	// Part play (issue 9): the script engine's novel, chat and comic modes, reached from the story detail popup.
	public class PlayTests
	{
		// TopScene on a fresh data folder -> policy -> HomeScene -> detail of gstory 101 -> chapter (01 novel, 03 comic,
		// 04 chat) -> name input -> the play scene GotoPlayScene picks.
		static PlayerSession OpenChapter(string chapter)
		{
			var p = PlayerSession.Start("TopScene");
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
			p.Run("type lastNameInput Smith");
			p.Run("type firstNameInput Anna");
			p.Run("call NameInputPopup.OnPressOkButton");
			for (int i = 0; i < 5 && !p.Run("scene").StartsWith("PlayScene"); i++) p.Run("wait");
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
	}
}
