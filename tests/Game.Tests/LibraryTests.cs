using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	/// <summary>Part library: my page, profile, bookshelf, album, campaigns and bundles, notification settings.</summary>
	public class LibraryTests
	{
		const string Edit = "ProfileEditPopup(Clone)/profilePopup/";

		/// <summary>My page opens from the footer with the user's balance and support id; its buttons open the web view and the campaign list.</summary>
		[Fact]
		public void MyPageShowsUserDataAndItsButtonsOpenTheirScreens()
		{
			using var p = OpenMyPage();
			string uid = Regex.Match(p.Log, @"user_registration_api ok \(uid ([^)]+)\)").Groups[1].Value;
			string shown = p.Run("show");
			Assert.Contains("PointLabel [label \"100\"]", shown);
			Assert.Contains("Id [label \"" + uid + "\"]", shown);
			Assert.Contains("get_mypage_api ok", p.Log);
			Assert.Contains("[webview] load https://app.example/webview/howtoplay.php", p.Run("call MyPageSceneController.OnHowToPlayButton"));
			p.Run("call WebViewPopup.OnCloseButton");
			p.Run("call MyPageSceneController.OnCampaignButton");
			p.Run("tap CampaignListPopup(Clone)/campaignPanel/TitleGrid/1/Button");
			Assert.Contains("Castle of Roses Spring Campaign", p.Run("show"));
		}

		/// <summary>The campaign scene (reached by the debug panel's scene button) lists the campaign titles, newest campaign first.</summary>
		[Fact]
		public void CampaignSceneListsTitlesNewestFirst()
		{
			using var p = PlayerSession.StartHome();
			string shown = p.Do("call DebugPanel.TapDebugButton", "call DebugPanel.OnTapSceneChange", "tap DebugPanel/ScenePanel/SceneButton_CampaignScene", "wait", "show");
			Assert.Equal("CampaignScene", p.Run("scene").Trim());
			Assert.Matches(@"TitleGrid\s+2\s[\s\S]*\n      1\n[\s\S]*\n      3\n", shown.Replace("\r", ""));
			Assert.Contains("[GameServer] get_campaign_title_api ok", p.Log);
		}

		/// <summary>The profile's name and icon are saved through the profile DAOs.</summary>
		[Fact]
		public void ProfileEditSavesNameAndIcon()
		{
			using var p = OpenProfileEdit(true);
			p.Run("tap ProfileEditPopup(Clone)/selectImagePopup/ScrollPanel/Acquired/Grid/007002/ImageTexture");
			p.Run("call ProfileEditPopup.OnTapSetImage");
			p.Run("wait");
			p.Run("type " + Edit + "NickNameInput/LabelNickName Mina");
			p.Run("type " + Edit + "FirstNameInput/LabelFirstName Aki");
			p.Run("type " + Edit + "LastNameInput/LabelLastName Sato");
			p.Run("type " + Edit + "BirthdayInput/YearInput/LabelYear 1995");
			p.Run("type " + Edit + "BirthdayInput/MonthInput/LabelMonth 4");
			p.Run("type " + Edit + "BirthdayInput/DayInput/LabelDay 7");
			p.Run("call ProfileEditPopup.OnPressOkButton");
			p.Run("wait");
			Assert.Contains("NameLabel [label \"Sato Aki\"]", p.Run("show"));
			p.Run("call StoryReviewCheckPopup.OnRegistButton");
			p.Run("wait");
			Assert.Contains("[label \"Done\"]", p.Run("show"));
			Assert.Contains("get_profile_image_list_api ok", p.Log);
			Assert.Contains("profile_edit_api ok", p.Log);
		}

		/// <summary>The image selection opened a second time lists the unclaimed icons once.</summary>
		[Fact]
		public void ProfileIconListReopenedShowsEachIconOnce()
		{
			using var p = OpenProfileEdit(true);
			p.Do("call ProfileEditPopup.OnCloseIconList", "call ProfileEditPopup.ShowSelectImagePopup", "wait");
			string shown = p.Do("tap ProfileEditPopup(Clone)/selectImagePopup/SelectTab/UnAcquiredButton", "wait", "show");
			Assert.Single(Regex.Matches(shown, @"\b007003\b"));
		}

		/// <summary>Saving with no nickname shows the popup's own message and posts nothing.</summary>
		[Fact]
		public void ProfileWithEmptyNicknameShowsMessage()
		{
			using var p = OpenProfileEdit(false);
			p.Run("call ProfileEditPopup.OnPressOkButton");
			p.Run("wait");
			Assert.Contains("There was a problem with the nickname you entered.", p.Run("show"));
			Assert.DoesNotContain("profile_edit_api", p.Log);
		}

		/// <summary>An impossible birthday (February 30) shows the popup's own message and posts nothing.</summary>
		[Fact]
		public void ProfileWithImpossibleBirthdayShowsMessage()
		{
			using var p = OpenProfileEdit(false);
			p.Do("type " + Edit + "NickNameInput/LabelNickName Kenji", "type " + Edit + "LastNameInput/LabelLastName Tanaka", "type " + Edit + "FirstNameInput/LabelFirstName Hana");
			p.Do("type " + Edit + "BirthdayInput/YearInput/LabelYear 2001", "type " + Edit + "BirthdayInput/MonthInput/LabelMonth 2", "type " + Edit + "BirthdayInput/DayInput/LabelDay 30");
			Assert.Contains("There was a problem with the birthday you entered.", p.Do("call ProfileEditPopup.OnPressOkButton", "wait", "show"));
			Assert.DoesNotContain("profile_edit_api", p.Log);
		}

		/// <summary>The bookshelf lists by tab, the pull-down re-sorts, and "Continue" reads the story from its saved scenario.</summary>
		[Fact]
		public void BookshelfTabsSortAndReadingMovesToTheStory()
		{
			using var p = OpenBookshelf();
			string shown = p.Run("show");
			Assert.Contains("Castle of Roses: Prologue", shown);
			Assert.Contains("[label \"Continue\"]", shown);
			p.Run("call BookshelfSceneController.OnTapPurchasedTab");
			p.Run("wait");
			Assert.Matches("Midnight Detective(.|\n)*Castle of Roses", p.Run("show"));
			p.Run("call UIPopupList.Set Purchases true");
			p.Run("wait 5");
			Assert.Matches("Castle of Roses(.|\n)*Midnight Detective", p.Run("show"));
			p.Run("call BookshelfSceneController.OnTapReadingTab");
			p.Run("wait");
			p.Run("tap Controller/scrollPanel/StoryGrid/0000/ReadButton");
			p.Run("wait");
			Assert.Equal("StoryScene", p.Run("scene").Trim());
			Assert.Contains("scripts/1012.bytes", p.Log);
		}

		/// <summary>A favourite with no master record (bookshelf=more: story 999) is skipped: the rows after it show and the tabs still switch.</summary>
		[Fact]
		public void BookshelfSkipsAStoryWithoutMasterData()
		{
			using var p = OpenBookshelf(MoreShelf);
			Assert.Contains("Castle of Roses: Side Story", p.Do("call BookshelfSceneController.OnTapFavoriteTab", "wait", "show"));
			Assert.Contains("TitleText [label \"Midnight Detective\"]", p.Do("call BookshelfSceneController.OnTapPurchasedTab", "wait", "show"));
		}

		/// <summary>A favourite without a free chapter (bookshelf=more: story 104), exchanged for coins, reads from its row's read button.</summary>
		[Fact]
		public void BookshelfExchangedStoryReadsFromItsRow()
		{
			using var p = OpenBookshelf(MoreShelf);
			p.Do("call BookshelfSceneController.OnTapFavoriteTab", "wait", "tap Controller/scrollPanel/StoryGrid/0002/ExchangeButton", "wait");
			p.Do("call GstoryExchangePopup.OnPointButton", "wait", "call ExchangePopup.OnExchangeButton", "wait", "call ExchangePopup.OnCloseButton", "wait");
			Assert.Contains("post_exchange_item_api ok", p.Log);
			Assert.Equal("StoryScene", p.Do("tap Controller/scrollPanel/StoryGrid/0002/ReadButton", "wait", "scene").Trim());
		}

		/// <summary>The album scene lists the titles, a still opens in the preview and is saved.</summary>
		[Fact]
		public void AlbumPreviewShowsAndSavesAStill()
		{
			using var p = OpenMyPage();
			p.Run("call MyPageSceneController.OnAlbumButton");
			p.Run("wait");
			Assert.Contains("TitleText [label \"Midnight Detective\"]", p.Run("show"));
			p.Run("tap Controller/scrollPanel/TitleGrid/1/Button");
			p.Run("wait");
			p.Run("tap AlbumListPopup(Clone)/scrollPanel/AlbumGrid/1001/Button");
			p.Run("wait");
			Assert.Contains("AlbumPreviewPopup(Clone)", p.Run("show"));
			p.Run("call AlbumPreviewPopup.OnSaveButton");
			p.Run("wait");
			Assert.Contains("[label \"Saved\"]", p.Run("show"));
			Assert.Contains("get_album_list_by_title_api ok", p.Log);
			Assert.Contains("file /dlc/album/1/still_1.png", p.Log);
		}

		/// <summary>The bundle scene (the debug panel's scene button) lists, for a title's button, that title's bundles only.</summary>
		[Fact]
		public void BundleSceneListsTheTitlesBundles()
		{
			using var p = PlayerSession.StartHome();
			p.Do("call DebugPanel.TapDebugButton", "call DebugPanel.OnTapSceneChange", "tap DebugPanel/ScenePanel/SceneButton_BundleScene", "wait");
			string shown = p.Do("tap Controller/scrollPanel/TitleGrid/2/Button", "wait", "show");
			Assert.Contains("Midnight Detective Route Set", shown);
			Assert.DoesNotContain("Castle of Roses Route Set", shown);
		}

		/// <summary>A story's set opens the bundle detail with its contents; buying without the coins offers the shop.</summary>
		[Fact]
		public void BundleDetailListsItsContentsAndBuyingOffersTheShop()
		{
			using var p = OpenStoryDetail();
			p.Run("tap StoryDetailPopup(Clone)/scrollPanel/InformationPanel/Button1");
			p.Run("wait");
			string shown = p.Run("show");
			Assert.Contains("Castle of Roses Complete Set", shown);
			Assert.Contains("Theme Song (Set Bonus)", shown);
			Assert.Contains("bundle_detail_api ok", p.Log);
			p.Run("tap BundleDetailPopup(Clone)/scrollPanel/InformationPanel/Button2");
			p.Run("wait");
			Assert.Contains("You do not have enough Coins.", p.Run("show"));
			p.Run("call ExchangePopup.OnExchangeButton");
			p.Run("wait");
			Assert.Contains("ShopPopup(Clone)", p.Run("show"));
			Assert.Contains("get_shop_api ok", p.Log);
		}

		/// <summary>A story's detail shares through the share plug-in; its album still opens and is saved.</summary>
		[Fact]
		public void StoryDetailSharesAndSavesItsAlbumStill()
		{
			using var p = OpenStoryDetail();
			p.Run("call StoryDetailPopup.OnTapShereButton");
			Assert.Contains("[share] Check out \"Leon's Route\"", p.Run("wait 15"));
			p.Run("tap StoryDetailPopup(Clone)/scrollPanel/AlbumTab/ThumbnailGrid/01");
			p.Run("wait");
			p.Run("call AlbumDownloadPopup.OnSaveButton");
			p.Run("wait");
			Assert.Contains("Saved", p.Run("show"));
			Assert.Contains("file /dlc/album/1/still_1.png", p.Log);
			Assert.NotEmpty(System.IO.Directory.GetFiles(p.DataDir, "still_1.png", System.IO.SearchOption.AllDirectories));
		}

		/// <summary>A notification switch is saved to the server.</summary>
		[Fact]
		public void NotificationSettingSavesTheChoice()
		{
			using var p = OpenMyPage();
			p.Run("call MyPageSceneController.OnNotificationPopup");
			p.Run("wait");
			Assert.DoesNotContain("ButtonOff", p.Run("show"));
			p.Run("call NotificationSettingPopup.OnTapDailyFreeNotificationButton");
			p.Run("wait");
			Assert.Contains("ButtonOff", p.Run("show"));
			Assert.Contains("push_regist_api ok", p.Log);
		}

		static readonly Dictionary<string, string> MoreShelf = new Dictionary<string, string> { { "GAME_SERVER_PARAMS", "bookshelf=more" } };

		static PlayerSession OpenMyPage(IDictionary<string, string> env = null)
		{
			var p = PlayerSession.StartHome(env, "call PolicyAgreePopup.OnAgreeButton");
			p.Run("call HeaderFooterPanel.OnMypageButton");
			p.Run("wait");
			p.Run("call WebViewPopup.OnCloseButton");
			p.Run("wait 5");
			return p;
		}

		static PlayerSession OpenStoryDetail()
		{
			var p = OpenBookshelf();
			p.Run("call BookshelfSceneController.OnTapPurchasedTab");
			p.Run("wait");
			p.Run("tap Controller/scrollPanel/TitleGrid/1/Button");
			p.Run("wait");
			p.Run("tap BookshelfPopup(Clone)/scrollPanel/StoryGrid/102/Button");
			p.Run("wait");
			return p;
		}

		static PlayerSession OpenProfileEdit(bool icon)
		{
			var p = OpenMyPage();
			p.Run("call MyPageSceneController.OnProfileButton");
			p.Run("wait");
			p.Run(icon ? "call StoryReviewUserPagePopup.OnTapIconButton" : "call StoryReviewUserPagePopup.OnProfileEditButton false");
			p.Run("wait");
			p.Run("call StoryReviewCheckPopup.OnCloseButton");
			return p;
		}

		static PlayerSession OpenBookshelf(IDictionary<string, string> env = null)
		{
			var p = OpenMyPage(env);
			p.Run("call HeaderFooterPanel.OnBookshelfButton");
			p.Run("wait");
			p.Run("call WebViewPopup.OnCloseButton");
			p.Run("call BookshelfSceneController.OnTutorialBookshelfClose");
			p.Run("wait");
			return p;
		}
	}
}
