/*
 * Drives a new user's session through the home screens with text commands and checks both the
 * rendered UI tree and the game-server log. Every test starts from Home, which reaches HomeScene
 * after the policy popup. Each test then issues "call", "tap", "type" and "wait" commands and
 * reads the outcome through "show", "scene" and the session's Log. A "wait" between steps lets
 * requests and scene changes settle before the next command or assertion reads the screen.
 */
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
	/// <summary>Part home: home tabs, footer, title screen, title recommend, tutorial intro.</summary>
	public class HomeTests
	{
		// A new user's first start: agree to the policy through its popup's buttons, tap the top screen, reach HomeScene.
		static PlayerSession Home(IDictionary<string, string> env = null)
		{
			return PlayerSession.StartHome(env, "tap ButtonPolicyCheck", "tap ButtonPrivacyPolicyCheck", "tap ButtonAgree");
		}

		[Fact]
		public void HomeTabsListServerDataAndSeeMoreOpens()
		{
			using var p = Home();
			// The free tab's list is read before any tab call; the test returns to the free tab
			// later through OnFreeTab.
			string free = p.Run("show");
			Assert.Contains("Castle of Roses: Prologue", free);
			Assert.Contains("[GameServer] home_common_api ok", p.Log);
			p.Run("call HomeSceneController.OnNewTab"); p.Run("wait");
			Assert.Contains("The story of Midnight Detective begins.", p.Run("show"));
			p.Run("call HomeSceneController.OnFeatureTab"); p.Run("wait");
			Assert.Contains("Sweet Romance", p.Run("show"));
			// The path picks row 0001 of the feature table and cell 1/1 inside it. Cell 2/4 below
			// opens a second story, and each SeeMorePopup is closed before the next tap.
			p.Run("tap Feature/ContentsTable/0001/Table/1/1/BgTexture"); p.Run("wait");
			string feature = p.Run("show");
			Assert.Contains("Claude's Route", feature);
			Assert.Contains("CaptionLabel [label \"New chapter of Claude's Route\"]", feature);   // the caption fetched for the story
			p.Run("call SeeMorePopup.OnCloseButton"); p.Run("wait");
			p.Run("tap Feature/ContentsTable/0001/Table/2/4/BgTexture"); p.Run("wait");
			Assert.Contains("Drake's Route", p.Run("show"));
			p.Run("call SeeMorePopup.OnCloseButton"); p.Run("wait");
			p.Run("call HomeSceneController.OnRankingTab"); p.Run("wait");
			Assert.Contains("Sota's Route", p.Run("show"));
			Assert.Contains("[GameServer] home_ranking_api ok", p.Log);
			// Month and back to week are called with no wait between them. The single match
			// asserted next shows the ranking list is not filled twice when the two ranges'
			// answers arrive.
			p.Do("call RankingContainer.OnMonthTab", "call RankingContainer.OnWeekTab", "wait");   // the other range and back within 0.3 s
			// Regex.Matches counts every occurrence in the dump, so Assert.Single fails if the
			// route appears zero times or more than once.
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(p.Run("show"), "Sota's Route"));
			p.Run("call HomeSceneController.OnFreeTab"); p.Run("wait");
			p.Run("tap Free/contentsTable/0001/MoreStory/Label"); p.Run("wait");
			string more = p.Run("show");
			Assert.Contains("SeeMorePopup(Clone)", more);
			Assert.Contains("New chapter of Starlight Office: Prologue", more);
			Assert.Contains("[GameServer] home_caption_api ok", p.Log);
		}

		/// <summary>The free tab's mini banner (3 banners and their clones) scrolls by itself; its dots stay the 3 of the banners.
		/// So do the new tab's small banners (2 banners and their clones) over their 2 dots.</summary>
		[Fact]
		public void MiniBannerScrollsOverItsOwnDots()
		{
			using var p = Home();
			// The 700 wait lets the mini banner scroll on its own. Carriage returns are stripped
			// so the "\n" in the pattern also matches Windows line endings.
			string shown = p.Do("wait 700", "show").Replace("\r", "");
			// The group captures DotGrid's indentation, and the children must sit exactly two
			// spaces deeper. The lookahead rejects a fourth child at that depth, so the banners'
			// clones must not add dots.
			Assert.Matches(@"\n( +)DotGrid\n\1  0\n\1  1\n\1  2\n(?!\1  )", shown);
			shown = p.Do("call HomeSceneController.OnNewTab", "wait", "wait 400", "show").Replace("\r", "");
			// The same pattern with two children checks the new tab's small banners.
			Assert.Matches(@"\n( +)DotGrid\n\1  0\n\1  1\n(?!\1  )", shown);
		}

		/// <summary>A reader with a past (home=more): after the first-launch tutorial, the login bonus, its sale, the favourites popup,
		/// the story to continue and the score notice open one after another; the free tab holds the daily-free and bundle layouts;
		/// the title screen offers the story to continue.</summary>
		[Fact]
		public void ReturningReaderSeesHomePopupsInTurn()
		{
			// GAME_SERVER_PARAMS switches the game server to the "home=more" answers for a reader
			// with a past.
			using var p = Home(new Dictionary<string, string> { { "GAME_SERVER_PARAMS", "home=more" } });
			// The first-launch tutorial is skipped and a title chosen, then the home button
			// returns to HomeScene, where the queued popups start.
			p.Do("call TutorialIntroPanel.OnSkipButton", "wait", "call SelectStoryTutorialPanel.OnTapTitleChoice", "wait", "call HeaderFooterPanel.OnHomeButton", "wait");
			string home = p.Run("show");
			Assert.Contains("Daily Free", home);
			Assert.Contains("Castle of Roses Complete Set", home);
			// Each close is followed by a show that must hold the next popup's text, which pins
			// the order: login bonus, its sale, favourites, story to continue, score notice.
			p.Do("call LoginBonusPopup.OnCloseButton", "wait");
			Assert.Contains("Completion Bonus", p.Run("show"));
			p.Do("call LoginBonusSetPopup.OnCloseButton", "wait");
			Assert.Contains("FavoriteTitleListPopup(Clone)", p.Run("show"));
			p.Do("call FavoriteTitleListPopup.OnTapCloseButton", "wait");
			Assert.Contains("Leon's Route: Chapter 2", p.Run("show"));
			p.Do("call ContinueStoryPanel.OnCloseButton", "wait");
			Assert.Contains("Leon's Affection Pts.(80)", p.Run("show"));
			p.Do("call ScoreClearStoryPanel.OnFinished", "wait", "call HomeSceneController.OnNewTab", "wait", "tap TitleBannerTable/BannerPanel/BannerGridPanel/BannerGrid/1", "wait");
			// The label text is compared verbatim, markup tags included.
			Assert.Contains("ContinueTitleLabel [label \"[6B1F3A][b]Leon's Route: Chapter 2[/b]\"]", p.Run("show"));
		}

		[Fact]
		public void FooterButtonsMoveToTheirScenes()
		{
			using var p = Home();
			// Each tuple pairs a footer button with the scene it must reach and the API whose "ok"
			// log line proves the request was made. The buttons run in turn, each from the scene
			// the previous one reached.
			foreach (var (button, scene, api) in new[] {
				("OnMypageButton", "MyPageScene", "get_mypage_api"), ("OnVipButton", "MyRoomScene", "myroom_top_api"),
				("OnBookshelfButton", "BookshelfScene", "bookshelf_api"), ("OnHomeButton", "HomeScene", "home_common_api"),
				("OnListButton", "SearchTop", "get_search_tags_api") })
			{
				p.Run("call HeaderFooterPanel." + button); p.Run("wait");
				Assert.Equal(scene, p.Run("scene").Trim());
				Assert.Contains("[GameServer] " + api + " ok", p.Log);
			}
		}

		[Fact]
		public void TitleTapOpensTitleSceneAndTabsSwitch()
		{
			using var p = Home();
			p.Run("call HomeSceneController.OnNewTab"); p.Run("wait");
			p.Run("tap TitleBannerTable/BannerPanel/BannerGridPanel/BannerGrid/1"); p.Run("wait");
			Assert.Equal("TitleScene", p.Run("scene").Trim());
			Assert.Contains("[GameServer] title_top_api ok", p.Log);
			string top = p.Run("show");
			Assert.Contains("SceneNameLabel [label \"Castle of Roses\"]", top);
			Assert.Contains("[label \"Characters\"]", top);
			// OnTab takes its tab name as an argument after the method in the command.
			p.Run("call TitleSceneController.OnTab MAIN"); p.Run("wait");
			Assert.Contains("Name [label \"Leon's Route\"]", p.Run("show"));
			p.Run("call TitleSceneController.OnTab SUB"); p.Run("wait");
			Assert.Contains("Name [label \"Castle of Roses: Side Story\"]", p.Run("show"));
		}

		[Fact]
		public void TitleRecommendWalksQuestionsToTheTitle()
		{
			using var p = Home();
			// This starts from the tutorial intro panel that a first start shows, and opens the
			// recommendation questions from the story select panel.
			p.Run("call TutorialIntroPanel.OnStartTitleButton"); p.Run("wait");
			p.Run("call SelectStoryTutorialPanel.OnTitleRecommendButton"); p.Run("wait");
			Assert.Contains("Which kind of story do you like?", p.Run("show"));
			// ContentGrid children are the answer buttons. The first answer leads to the second
			// question, whose second answer leads to the result.
			p.Run("tap ContentGrid/0"); p.Run("wait");
			Assert.Contains("Sweet it is! Which hero makes your heart race?", p.Run("show"));
			p.Run("tap ContentGrid/1"); p.Run("wait");
			string result = p.Run("show");
			Assert.Contains("ResultDisplay", result);
			Assert.Contains("A school-days love at Sakura Academy.", result);
			Assert.DoesNotContain("Which hero makes your heart race?", result);   // the question goes with its answers
			Assert.Contains("[GameServer] get_title_recommend_api ok", p.Log);
		}

		[Fact]
		public void TutorialIntroPagesThenStorySelectRecordsTheStep()
		{
			using var p = Home();
			Assert.Contains("TutorialIntroPanel(Clone)", p.Run("show"));
			Assert.Contains("[GameServer] get_tutorial_introduction_api ok", p.Log);
			// The short 40 waits are enough to turn each intro page before the next button call.
			p.Run("call TutorialIntroPanel.OnNextButton"); p.Run("wait 40");
			p.Run("call TutorialIntroPanel.OnNextButton"); p.Run("wait 40");
			p.Run("call TutorialIntroPanel.OnStartTitleButton"); p.Run("wait");
			string select = p.Run("show");
			Assert.DoesNotContain("TutorialIntroPanel(Clone)", select);
			Assert.Contains("SelectStoryTutorialPanel(Clone)", select);
			Assert.Contains("[GameServer] get_tutorial_title_list_api ok", p.Log);
			// Finishing the intro must both fetch the tutorial title list and record the tutorial
			// step on the server.
			Assert.Contains("[GameServer] tutorial_regist_api ok", p.Log);
		}

		[Fact]
		public void StorySearchMatchingNothingShowsTheCodesMessage()
		{
			using var p = Home();
			p.Run("call HomeSceneController.OnNewTab"); p.Run("wait");
			p.Run("tap TitleBannerTable/BannerPanel/BannerGridPanel/BannerGrid/1"); p.Run("wait");
			p.Run("call TitleSceneController.OnTab SUB"); p.Run("wait");
			// Before any search the story grid's label is empty.
			Assert.Contains("StoryGrid [label \"\"]", p.Run("show"));
			// "type" fills the search input and OnTextSearch then runs the search on it. The query
			// is chosen to match no sub story.
			p.Run("type SearchContainer/Input Pirate"); p.Run("call TitleSubContainer.OnTextSearch"); p.Run("wait");
			string shown = p.Run("show");
			// The empty result shows the code's own message in the grid label, and the side story
			// listed before is gone.
			Assert.Contains("StoryGrid [label \"No stories available\"]", shown);
			Assert.DoesNotContain("Castle of Roses: Side Story", shown);
		}
	}
}
