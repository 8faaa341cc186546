using System;
using Xunit;

namespace Game.Tests
{
	/// <summary>The vote event: vote home, office, ranking, ticket exchange and comments, on the server stand-in's data.</summary>
	public class VoteTests
	{
		// A data folder where TopScene has run once and the policy is agreed; each test gets its own copy.
		static readonly Lazy<string> registered = PlayerSession.DataDirOnce(() => PlayerSession.StartAgreed());

		const string Home = "UIRoot/MainCamera/ScrollPanel/ContentsTable/";

		// TopScene (user_api brings the master settings) -> HomeScene -> the footer's vote button.
		static PlayerSession OpenVoteHome()
		{
			var p = PlayerSession.StartOnCopy("TopScene", registered.Value);
			p.Do("wait", "call TopSceneController.OnTapBackground", "wait", "call HomeSceneController.TapVoteHomeButton", "wait");
			return p;
		}

		static string After(string shown, string marker)
		{
			int i = shown.IndexOf(marker, StringComparison.Ordinal);
			Assert.True(i >= 0, shown);
			return shown.Substring(i);
		}

		/// <summary>An event in event mode (vote=event, active status 5): the vote home shows announcements, news and the event's web view, no vote buttons.</summary>
		[Fact]
		public void EventModeShowsNewsAndTheEventPage()
		{
			using var p = PlayerSession.StartHome(new System.Collections.Generic.Dictionary<string, string> { { "GAME_SERVER_PARAMS", "vote=event" } });
			Assert.Contains("/webview/vote_event/event_info.php?vote=", p.Do("call HomeSceneController.TapVoteHomeButton", "wait"));
			string shown = p.Run("show");
			Assert.Contains("NewsName [label \"Interim results are out!\"]", shown);
			Assert.Contains("Webview\n          WebviewPanel", shown.Replace("\r", ""));
			Assert.DoesNotContain("VotePopupButton", shown);
			Assert.DoesNotContain("Exception", p.Log);
		}

		/// <summary>The vote home shows the event, its news, the tickets held and the first-visit tutorials, then the tickets message.</summary>
		[Fact]
		public void VoteHomeShowsEventNewsAndTickets()
		{
			using var p = OpenVoteHome();
			Assert.Equal("VoteHomeScene", p.Run("scene").Trim());
			string shown = p.Run("show");
			Assert.Contains("get_vote_home_api ok", p.Log);
			Assert.Contains("SceneNameLabel [label \"Prince Election 2024\"]", shown);
			Assert.Contains("NewsName [label \"Interim results are out!\"]", shown);
			Assert.Contains("TicketCount [label \"[212D7C]30[-]\"]", shown);
			Assert.Contains("WebViewPopup(Clone)", shown);
			Assert.Contains("tutorial_vote_regist_api ok", p.Log);
			p.Run("call WebViewPopup.OnCloseButton");
			p.Run("wait");
			Assert.Contains("5 Votes has been sent.", p.Run("show"));
		}

		/// <summary>The office lists the characters; a vote of 5 tickets posts and opens the thanks popup.</summary>
		[Fact]
		public void OfficeVotePostsAndShowsThanks()
		{
			using var p = OpenVoteHome();
			p.Run("tap " + Home + "003/VotePopupButton");
			p.Run("wait");
			Assert.Equal("VoteOfficeScene", p.Run("scene").Trim());
			Assert.Contains("get_vote_office_api ok", p.Log);
			Assert.Contains("Name [label \"Haruto\"]", p.Run("show"));
			p.Run("tap UIRoot/MainCamera/ScrollPanel/MultiPanel/Grid/11/Button");
			p.Run("wait");
			Assert.Contains("get_vote_select_number_api ok", p.Log);
			Assert.Contains("ticketItemLabel [label \"Current Votes: 30\"]", p.Run("show"));
			p.Run("call VotePopup.OnTapRange VotePopup(Clone)/drumRollObject/RangeList/ScrollView/Grid/5");
			p.Run("tap VotePopup(Clone)/buttonSprite");
			p.Run("wait");
			Assert.Contains("NeedTicket [label \"Votes Needed: 5\"]", p.Run("show"));
			Assert.DoesNotContain("post_vote_ticket_api", p.Log);
			p.Run("tap VoteConfirmPopup(Clone)/buttonTrigger");
			p.Run("wait");
			Assert.Contains("post_vote_ticket_api ok", p.Log);
			Assert.Contains("VoteThanksPopup(Clone)", p.Run("show"));
		}

		/// <summary>A vote whose reply data is a list, not an object, shows the data error popup (back to the top), not the shortage message.</summary>
		[Fact]
		public void VoteReplyThatIsNotAnObjectShowsTheErrorPopup()
		{
			using var p = OpenVoteHome();
			p.Do("tap " + Home + "003/VotePopupButton", "wait", "tap UIRoot/MainCamera/ScrollPanel/MultiPanel/Grid/11/Button", "wait");
			p.Do("call VotePopup.OnTapRange VotePopup(Clone)/drumRollObject/RangeList/ScrollView/Grid/10", "tap VotePopup(Clone)/buttonSprite", "wait");
			p.Do("tap VoteConfirmPopup(Clone)/buttonTrigger", "wait");
			Assert.Contains("post_vote_ticket_api answers post_vote_ticket_api@use_ticket=10.json", p.Log);
			string shown = p.Run("show");
			Assert.Contains("Unable to get file.", shown);
			Assert.DoesNotContain("You don't have enough Votes.", shown);
			p.Do("call MessagePopup.OnCenterButton", "wait");
			Assert.Equal("TopScene", p.Run("scene").Trim());
		}

		/// <summary>The office's group tab lists only the chosen group's characters; the release sort puts the oldest first.</summary>
		[Fact]
		public void OfficeGroupTabFiltersAndSortReorders()
		{
			using var p = OpenVoteHome();
			p.Run("tap " + Home + "003/VotePopupButton");
			p.Run("wait");
			string shown = p.Run("show");
			Assert.True(shown.IndexOf("\"Sota\"", StringComparison.Ordinal) < shown.IndexOf("\"Leon\"", StringComparison.Ordinal), shown);
			p.Run("call VoteOfficeSceneController.OnTapReleaseSortButton");
			p.Run("wait");
			shown = p.Run("show");
			Assert.True(shown.IndexOf("\"Leon\"", StringComparison.Ordinal) < shown.IndexOf("\"Sota\"", StringComparison.Ordinal), shown);
			p.Run("call VoteOfficeSceneController.OnGroupTab");
			p.Run("tap UIRoot/MainCamera/ScrollPanel/GroupPanel/ContentsTable/GroupSort/Grid/2");
			p.Run("wait");
			string group = After(p.Run("show"), "CharaScroll");
			group = group.Substring(0, group.IndexOf("MultiPanel", StringComparison.Ordinal));
			Assert.Contains("Name [label \"Ren\"]", group);
			Assert.DoesNotContain("Leon", group);
		}

		/// <summary>The ranking lists the overall standings, and its group tab the group's.</summary>
		[Fact]
		public void RankingListsOverallThenGroup()
		{
			using var p = OpenVoteHome();
			p.Run("tap " + Home + "003/VoteRankingButton");
			p.Run("wait");
			Assert.Equal("VoteRankingScene", p.Run("scene").Trim());
			Assert.Contains("get_vote_ranking_api ok", p.Log);
			Assert.Matches(@"Name \[label ""Leon""\]\s+Title \[label ""Castle of Roses""\]\s+Votes \[label ""\[E52A90FF\]12,480 Votes""\]", p.Run("show"));
			p.Run("call VoteRankingSceneController.OnGroupTab");
			p.Run("wait");
			string shown = p.Run("show");
			Assert.Contains("Votes [label \"[E52A90FF]5,210 Votes\"]", shown);
			Assert.DoesNotContain("\"Ren\"", shown);
		}

		/// <summary>A ranked character with no master entry gets a row without name or icon, and the rows after it still build.</summary>
		[Fact]
		public void RankingRowWithoutCharacterMasterKeepsTheList()
		{
			using var p = PlayerSession.StartHome(new System.Collections.Generic.Dictionary<string, string> { { "GAME_SERVER_PARAMS", "chara=missing" } });
			p.Do("call HomeSceneController.TapVoteHomeButton", "wait", "tap " + Home + "003/VoteRankingButton", "wait");
			Assert.Contains("get_vote_ranking_api answers get_vote_ranking_api@chara=missing.json", p.Log);
			Assert.Contains("Votes [label \"[E52A90FF]6,300 Votes\"]", p.Run("show"));
		}

		/// <summary>The ticket popup exchanges 5 hearts for 50 tickets through its DAO.</summary>
		[Fact]
		public void TicketPopupExchangesHearts()
		{
			using var p = OpenVoteHome();
			p.Run("tap " + Home + "003/TicketExchangeButton");
			p.Run("wait");
			Assert.Contains("get_vote_ticket_check_api ok", p.Log);
			p.Run("type VoteTicketExchangePopup(Clone)/Panel/HeartNum/Label 5");
			p.Run("tap VoteTicketExchangePopup(Clone)/Panel/ExchangeButton");
			p.Run("wait");
			p.Run("tap VoteTicketExchangeConfirmPopup(Clone)/ExchangeContainer/ExchangeButton");
			p.Run("wait");
			Assert.Contains("use_vote_ticket_exchange_api ok", p.Log);
			string shown = p.Run("show");
			Assert.Contains("[E52A90]50[-][212D7C] Votes.", shown);
			Assert.Contains("HeartLabel [label \"15\"]", shown);
		}

		/// <summary>Letters in the amount get the popup's input message, not an exception.</summary>
		[Fact]
		public void TicketPopupRejectsLetters()
		{
			using var p = OpenVoteHome();
			p.Do("tap " + Home + "003/TicketExchangeButton", "wait");
			p.Do("type VoteTicketExchangePopup(Clone)/Panel/HeartNum/Label ab", "tap VoteTicketExchangePopup(Clone)/Panel/ExchangeButton", "wait");
			Assert.Contains("There was a problem", p.Run("show"));
			Assert.DoesNotContain("FormatException", p.Log);
		}

		/// <summary>The comment popup shows each voted character's comment, addressed to the player.</summary>
		[Fact]
		public void CommentPopupShowsCharacterComments()
		{
			using var p = OpenVoteHome();
			p.Run("tap " + Home + "005/VoteCharaTable/ContentHeader/MoreView");
			p.Run("wait");
			Assert.Contains("get_vote_chara_comment_api ok", p.Log);
			string popup = After(p.Run("show"), "VoteCharaCommentPopup(Clone)");
			Assert.Contains("CommentLabel [label \"See you after class, Guest!\"]", popup);
			Assert.Contains("CharaNameLabel [label \"Claude\"]", popup);
		}

		/// <summary>Voting more tickets than held shows the code's shortage message and posts nothing; Yes opens the ticket exchange.</summary>
		[Fact]
		public void VotingMoreTicketsThanHeldShowsShortage()
		{
			using var p = OpenVoteHome();
			p.Run("tap " + Home + "003/VotePopupButton");
			p.Run("wait");
			p.Run("tap UIRoot/MainCamera/ScrollPanel/MultiPanel/Grid/11/Button");
			p.Run("wait");
			p.Run("call VotePopup.OnTapRange VotePopup(Clone)/drumRollObject/RangeList/ScrollView/Grid/50");
			p.Run("tap VotePopup(Clone)/buttonSprite");
			p.Run("wait");
			Assert.Contains("You don't have enough Votes.", p.Run("show"));
			Assert.DoesNotContain("VoteConfirmPopup", p.Run("show"));
			p.Run("call MessagePopup.OnLeftButton");
			p.Run("wait");
			Assert.Contains("VoteTicketExchangePopup(Clone)", p.Run("show"));
			Assert.Contains("get_vote_ticket_check_api ok", p.Log);
			Assert.DoesNotContain("post_vote_ticket_api", p.Log);
		}
	}
}
