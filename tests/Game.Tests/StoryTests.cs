using System.IO;
using Xunit;

namespace Game.Tests
{
	// Part story (issue 8): story detail, unlocking, time release, download, reviews, reward story.
	public class StoryTests
	{
		// TopScene on a fresh data folder, through the policy agreement, to HomeScene; then the story's detail popup.
		static PlayerSession OpenDetail(int gstoryId)
		{
			var p = PlayerSession.Start("TopScene");
			p.Run("call PolicyAgreePopup.OnPolicyCheckButton");
			p.Run("call PolicyAgreePopup.OnPrivacyPolicyCheckButton");
			p.Run("call PolicyAgreePopup.OnAgreeButton");
			p.Run("wait");
			p.Run("call TopSceneController.OnTapBackground");
			p.Run("wait");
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
			Assert.Contains("Chapter 2\\n(100 Coins)", s);
			Assert.Contains("Label [label \"300 Coins\"]", s);
			p.Run("call StoryDetailPopup.OnTapNextStory");
			p.Run("wait");
			Assert.Contains("StoryLabel [label \"Claude's Route\"]", p.Run("show"));
			Assert.Contains("[GameServer] story_detail_api ok", p.Log);
		}

		[Fact]
		public void ChapterUnlocksWithCoinsAndBalanceDrops()
		{
			using var p = OpenDetail(102);
			p.Run("tap StoryGrid/02");
			p.Run("wait");
			Assert.Contains("Exchange Coins for Leon's Route: Chapter 2?", p.Run("show"));
			p.Run("call ExchangePopup.OnExchangeButton");
			p.Run("wait");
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
			Assert.DoesNotContain("post_exchange_item_api", p.Log);
		}

		[Fact]
		public void TimeLimitedChapterIsReleasedOnRequest()
		{
			using var p = OpenDetail(103);
			p.Run("tap StoryGrid/02");
			p.Run("wait");
			Assert.Contains("[GameServer] get_play_limit_release_api ok", p.Log);
			p.Run("tap ExchangeContainer/ExchangeButton");
			p.Run("wait");
			Assert.Contains("[GameServer] post_play_limit_release_api ok", p.Log);
			Assert.Equal("StoryScene", p.Run("scene").Trim());
		}

		[Fact]
		public void FreeChapterDownloadsAndGoesToThePlayScene()
		{
			using var p = OpenDetail(101);
			p.Run("tap StoryGrid/02");
			p.Run("wait");
			p.Run("wait 300");
			p.Run("type lastNameInput Smith");
			p.Run("type firstNameInput Anna");
			p.Run("call NameInputPopup.OnPressOkButton");
			p.Run("wait");
			Assert.Equal("PlaySceneNovelMode", p.Run("scene").Trim());
			Assert.Contains("[GameServer] get_script_api ok", p.Log);
			Assert.True(File.Exists(Path.Combine(p.DataDir, "Story", "1", "101", "1012.bytes")));
		}

		[Fact]
		public void ReviewsAreListedAndAnEmptyReviewIsRefused()
		{
			using var p = OpenDetail(102);
			p.Run("tap InformationPanel/ReviewButton");
			p.Run("wait");
			Assert.Contains("ReviewTitle [label \"Leon stole my heart\"]", p.Run("show"));
			p.Run("tap Z_ReviewEdit/ReviewButton");
			p.Run("wait");
			p.Run("call StoryReviewEditPopup.OnTapEdit");
			p.Run("wait");
			Assert.Contains("NoteLabel [label \"Title and/or Content has been left blank.\"]", p.Run("show"));
			Assert.Contains("[GameServer] review_list_api ok", p.Log);
			Assert.Contains("[GameServer] review_check_api ok", p.Log);
		}

		// What the story end (ScriptEngineNovelController.GoingToOtherScene) sets from story_end_api's popup flags
		// just before it loads ClearPopupScene; set here as that scene is built (the debug panel loads it).
		static void StoryEndSession(string scene, UnityEngine.GameObject root)
		{
			if (scene != "ClearPopupScene") return;
			SessionData.Set<int>(SessionDataKey.GSTORY_ID, 101);
			SessionData.Set<int>(SessionDataKey.REVIEW_GSTORY_ID, 101);
			SessionData.Set<int>(SessionDataKey.REVIEW_POPUP_FLAG, 1);
			SessionData.Set<int>(SessionDataKey.SCENARIO_ID, 1021);
			SessionData.Set<int>(SessionDataKey.RECOMMEND_GSTORY_ID, 101);
			SessionData.Set<int>(SessionDataKey.NEXT_GSTORY_ID, 102);
			SessionData.Set<int>(SessionDataKey.NEXT_POPUP_FLAG, 1);
			SessionData.Set<int>(SessionDataKey.CHAPTER_ID, 1012);
			SessionData.Set<int>(SessionDataKey.NEXT_CHAPTER_ID, 1021);
			SessionData.Set<int>(SessionDataKey.GSTORY_POPUP_FLAG, 1);
		}

		[Fact]
		public void ClearSceneShowsRatingNextStoryAndChapterPopups()
		{
			string s;
			UnityEngine.EngineHost.SceneBuilt += StoryEndSession;
			try
			{
				s = PlayerSession.RunInProcess(new[] { "TopScene" },
					"call PolicyAgreePopup.OnPolicyCheckButton", "call PolicyAgreePopup.OnPrivacyPolicyCheckButton",
					"call PolicyAgreePopup.OnAgreeButton", "wait", "call TopSceneController.OnTapBackground", "wait",
					"call DebugPanel.OnTapSceneButton ClearPopupScene", "wait", "show",
					"call ReviewPopupContainer.OnTapReviewButton4", "call ReviewPopupContainer.OnOkButton", "wait",
					"call MessagePopup.OnCenterButton", "wait", "show", "call StoryClearPopup.OnTapCloseutton", "wait", "show",
					"call StoryClearPopup.OnTapCloseutton", "wait", "show", "call StoryClearPopup.OnTapCloseutton", "wait", "scene");
			}
			finally { UnityEngine.EngineHost.SceneBuilt -= StoryEndSession; }
			Assert.Contains("Message [label \"How would you rate this story?\"]", s);
			Assert.Contains("[GameServer] story_rating_regist_api answers story_rating_regist_api@gstory_id=101&rating_number=4.json", s);
			Assert.Contains("MessageLabel [label \"Leon's story goes on: the oath at the rose garden.\"]", s);
			Assert.Contains("Label [label \"Purchase 2 \\n(100 Coins)\"]", s);
			Assert.Contains("StoryLabel [label \"Pirate's Promise: Prologue\"]", s);
			Assert.Contains("[GameServer] story_end_next_detail_api ok", s);
			Assert.Contains("\nHomeScene\n#done\nbye", s);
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
			p.Run("tap 001/Buttons/Report");
			p.Run("wait");
			p.Run("tap Type1/CheckBox");
			p.Run("type DetailInput/LabelDetail Spoils the ending");
			p.Run("call StoryReviewReportPopup.OnPressOkButton");
			p.Run("wait");
			p.Run("call StoryReviewCheckPopup.OnRegistButton");
			p.Run("wait");
			p.Run("call MessagePopup.OnCenterButton");
			p.Run("wait");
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
			p.Run("wait 90");
			Assert.Contains("Remaining: 03:29:58", before);
			Assert.Contains("Remaining: 03:29:55", p.Run("show"));
			p.Run("tap InformationPanel/Button1");
			p.Run("wait");
			Assert.Contains("will erase previous play data", p.Run("show"));
			Assert.DoesNotContain("post_play_limit_reset_api", p.Log);
			p.Run("call MessagePopup.OnLeftButton");
			p.Run("wait");
			Assert.Contains("[GameServer] post_play_limit_reset_api ok", p.Log);
			Assert.Equal("StoryScene", p.Run("scene").Trim());
		}

		[Fact]
		public void RewardedAdUnlocksTheChapter()
		{
			using var p = OpenDetail(102);
			p.Run("tap StoryGrid/03");
			p.Run("wait");
			p.Run("call RewardStoryPopup.OnPlayRewardButton");
			p.Run("wait");
			Assert.Contains("[GameServer] reward_play_api ok", p.Log);
			Assert.Equal("StoryScene", p.Run("scene").Trim());
		}
	}
}
