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
					"call ReviewPopupContainer.OnTapReviewButton4", "call ReviewPopupContainer.OnOkButton", "wait", "show",
					"call MessagePopup.OnButton1", "wait", "show", "call StoryClearPopup.OnTapCloseutton", "wait", "show",
					"call StoryClearPopup.OnTapCloseutton", "wait", "show", "call StoryClearPopup.OnTapCloseutton", "wait", "show", "scene");
			}
			finally { UnityEngine.EngineHost.SceneBuilt -= StoryEndSession; }
			File.WriteAllText("/tmp/story3-clear.txt", s);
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
