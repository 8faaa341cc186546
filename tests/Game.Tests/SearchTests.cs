/*
 * Drives the Player process through the home screen's search tab and the SearchTop scene with
 * PlayerSession's text commands, and checks both the printed scene tree and the engine log. Most
 * tests start from OpenSearchTab, which puts each test on its own copy of a data folder that was
 * registered once. Each session is disposed through using, which ends the process. Where layout
 * matters, the asserts use regexes over the "show" text: \s+ spans the gap between a node and its
 * state, and [\s\S]* requires one label to come somewhere before another.
 */
using System;
using Xunit;

namespace Game.Tests
{
	/// <summary>The search tab of the home screen and the SearchTop scene, on the server stand-in's data.</summary>
	public class SearchTests
	{
		// A data folder where TopScene has run once (registration done); each test gets its own copy.
		static readonly Lazy<string> registered = PlayerSession.DataDirOnce(() => PlayerSession.StartTopScene());

		/// <summary>
		/// The copy gives each test its own PlayerPrefs and files, so one test's writes never reach
		/// another. registered.Value runs the TopScene start only on its first read. The "wait"
		/// lets the tab's calls answer before the test reads anything.
		/// </summary>
		static PlayerSession OpenSearchTab()
		{
			var p = PlayerSession.StartOnCopy("HomeScene", registered.Value);
			p.Do("call HomeSceneController.OnSelectTab 1", "wait");
			return p;
		}

		/// <summary>
		/// Path prefix of the search form on the home screen's search tab, used by the type and tap
		/// commands.
		/// </summary>
		const string Form = "Search/_Panel_Search/";

		[Fact]
		public void SearchTopShowsTagsAndTitleTab()
		{
			using var p = OpenSearchTab();
			string shown = p.Run("show");
			Assert.Contains("get_search_tags_api ok", p.Log);
			Assert.Contains("_label [label \"#Sweet\"]", shown);
			Assert.Contains("_label [label \"#Comedy\"]", shown);
			Assert.Matches(@"_Tab_Title\s+TabActive", shown);
			Assert.Matches(@"_Tab_Search\s+TabInActive", shown);
			Assert.DoesNotContain("ReviewComment", shown);   // the comment list waits for its tab
		}

		[Fact]
		public void KeywordSearchListsStoriesThenTitles()
		{
			using var p = OpenSearchTab();
			p.Run("call UIController.Tab_SwithToSearch");
			// The tab switch comes first, so the input field under Form exists to take the typed
			// word.
			p.Run("type " + Form + "_InputField Leon");
			p.Run("call SearchFormUI.Button_Search");
			p.Run("wait");
			Assert.Contains("get_search_result_api ok", p.Log);
			Assert.Contains("Title [label \"Leon's Route\"]", p.Run("show"));
			// The title tab shows its own list, so "Leon" must match titles as well as stories.
			p.Run("call SearchFormUI.OnTitleTabSelected");
			p.Run("wait");
			Assert.Contains("Title [label \"Castle of Roses\"]", p.Run("show"));
		}

		[Fact]
		public void EmptyWordSendsNoSearch()
		{
			using var p = OpenSearchTab();
			p.Run("call UIController.Tab_SwithToSearch");
			p.Run("call SearchFormUI.Button_Search");
			p.Run("wait");
			// Nothing was typed, so the input is empty; the log must hold no search request at
			// all, not even a failed one.
			Assert.DoesNotContain("get_search_result_api", p.Log);
			Assert.Contains("No matching stories found.", p.Run("show"));
		}

		[Fact]
		public void TagSearchListsTheTaggedStories()
		{
			using var p = OpenSearchTab();
			p.Run("call UIController.Tab_SwithToSearch");
			p.Run("call TagButtonItem.Button_Tap");
			p.Run("wait");
			Assert.Contains("Title [label \"Leon's Route\"]", p.Run("show"));
		}

		// "r" stands in every story's name: the first page holds 10, See more reads the next 10 into the same list.
		[Fact]
		public void SeeMoreReadsTheNextPageInPlace()
		{
			using var p = OpenSearchTab();
			p.Do("call UIController.Tab_SwithToSearch", "type " + Form + "_InputField r", "call SearchFormUI.Button_Search", "wait");
			// Shun's Route must lie beyond the first page of 10, so its absence here is what makes
			// the later Contains prove paging.
			Assert.DoesNotContain("Title [label \"Shun's Route\"]", p.Run("show"));
			p.Do("call SearchTopResultListContainer.Button_SeeMore", "wait");
			string shown = p.Run("show");
			// The results grow in the open list rather than in a popup.
			Assert.DoesNotContain("SearchResultListPopup", shown);
			Assert.Contains("Title [label \"Leon's Route\"]", shown);
			Assert.Contains("Title [label \"Shun's Route\"]", shown);
			Assert.Matches(@"Shun's Route""\][\s\S]*_SeeMoreButton", shown);   // after the page read, the button follows it
		}

		// "ro" stands in 17 stories' names: See more shows the short second page of 7, and no button after it.
		[Fact]
		public void SeeMoreShowsAShortLastPage()
		{
			using var p = OpenSearchTab();
			p.Do("call UIController.Tab_SwithToSearch", "type " + Form + "_InputField ro", "call SearchFormUI.Button_Search", "wait");
			p.Do("call SearchTopResultListContainer.Button_SeeMore", "wait");
			string shown = p.Run("show");
			Assert.Contains("Title [label \"Shun's Route\"]", shown);
			// 10 items from the first page plus the 7 of the short second page make 17 clones in
			// one list.
			Assert.Equal(17, System.Text.RegularExpressions.Regex.Matches(shown, @"_ItemPrefab\(Clone\)").Count);
			Assert.DoesNotContain("_SeeMoreButton", shown);
		}

		[Fact]
		public void SearchTopFromFooterShowsTagsAndKeywordResults()
		{
			using var p = PlayerSession.StartOnCopy("HomeScene", registered.Value);
			p.Do("call HeaderFooterPanel.OnListButton", "wait");
			// The footer's list button opens SearchTop as its own scene, so the form path there
			// has no "Search/" prefix and Form is not used.
			Assert.Equal("SearchTop", p.Run("scene").Trim());
			Assert.Contains("_label [label \"#Comedy\"]", p.Run("show"));
			p.Do("call UIController.Tab_SwithToSearch", "type _Panel_Search/_InputField Leon", "call SearchFormUI.Button_Search", "wait");
			Assert.Contains("Title [label \"Leon's Route\"]", p.Run("show"));
		}

		[Fact]
		public void TitleTabFromBannerListsTitleTagsAndTagTapSearchesIt()
		{
			// A fresh start rather than a copy, because the banner is reached from the full first
			// start.
			using var p = PlayerSession.StartHome();
			p.Do("tap Announce/BannerGrid/3", "wait");
			Assert.Equal("SearchTop", p.Run("scene").Trim());
			// Entry 1 of the title panel must list the #Mystery tag before its Castle of Roses
			// label.
			Assert.Matches(@"_Panel_Titles\s+1\s+_root\s+#Mystery[\s\S]*TitleLabel \[label ""Castle of Roses""\]", p.Run("show"));
			// Tapping a tag under title entry 3 searches that tag, and the results land in the
			// title tab's container.
			p.Do("tap _Panel_Titles/3/_root/#Sweet/Btn", "wait");
			Assert.Matches(@"_tab_title\s+container[\s\S]*Title \[label ""Sakura Academy""\]", p.Run("show"));
		}

		[Fact]
		public void CommentSearchListsReviewsAndNewestTabReloads()
		{
			using var p = OpenSearchTab();
			p.Run("call UIController.Tab_SwithToComment");
			// No "wait" is needed: Run returns only after the log has caught up with the command,
			// so the call's log line is already there.
			Assert.Contains("review_search_api ok", p.Log);
			Assert.Matches(@"RecommendGrid\s+1\s+ReviewComment \[label ""The first chapter", p.Run("show"));
			p.Run("tap Comment/ReviewBannerTable/Tab/NewTab");
			p.Run("wait");
			string shown = p.Run("show");
			// Two calls: one made when the comment tab opened and one made by the Newest tab.
			Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(p.Log, "review_search_api ok").Count);
			Assert.DoesNotContain("RecommendGrid", shown);
			Assert.Matches(@"NewGrid\s+1\s+ReviewComment \[label ""The festival chapter", shown);
		}

		// A second tab tapped while the first tab's list loads: one list is built, not two.
		[Fact]
		public void CommentTabsTappedTogetherBuildOneList()
		{
			using var p = OpenSearchTab();
			p.Do("call UIController.Tab_SwithToComment", "wait");
			p.Do("tap Comment/ReviewBannerTable/Tab/NewTab", "tap Comment/ReviewBannerTable/Tab/RecommendTab", "wait");
			string shown = p.Run("show");
			// Three review labels make up one list; a second list would add its own labels on top
			// of these.
			Assert.Equal(3, System.Text.RegularExpressions.Regex.Matches(shown, "ReviewComment \\[label").Count);
			// The list that stays is the one for the tab tapped first (Newest).
			Assert.Matches(@"NewGrid\s+1\s+ReviewComment \[label ""The festival chapter", shown);
		}

		[Fact]
		public void ResultsOpenStoryDetailAndTitleScene()
		{
			using var p = OpenSearchTab();
			p.Run("call UIController.Tab_SwithToSearch");
			p.Run("type " + Form + "_InputField Leon");
			p.Run("call SearchFormUI.Button_Search");
			p.Run("wait");
			// Opens the first story result; a story shows in a popup over the search screen.
			p.Run("tap " + Form + "_tab_story/container/_Grid/_ItemPrefab(Clone)/Background");
			p.Run("wait");
			Assert.Contains("StoryDetailPopup(Clone)", p.Run("show"));
			p.Run("call SearchFormUI.OnTitleTabSelected");
			p.Run("wait");
			// A title result leaves the search for TitleScene, which loads through title_top_api.
			p.Run("tap " + Form + "_tab_title/container/_Grid/_ItemPrefab(Clone)/Background");
			p.Run("wait");
			Assert.Equal("TitleScene", p.Run("scene").Trim());
			Assert.Contains("title_top_api ok", p.Log);
		}
	}
}
