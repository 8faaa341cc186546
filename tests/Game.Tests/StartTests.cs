using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		/// <summary>A new user registers, agrees to the policy and goes home; the next start skips both.</summary>
		[Fact]
		public void FirstStartAgreesToPolicyAndReachesHome()
		{
			string dir;
			using (var p = PlayerSession.Start("TopScene"))
			{
				Assert.Contains("user_registration_api ok", p.Log);
				Assert.Contains("user_api ok", p.Log);
				Assert.Contains("PolicyAgreePopup", p.Run("show"));
				p.Run("call PolicyAgreePopup.OnAgreeButton");
				p.Run("wait");
				Assert.DoesNotContain("PolicyAgreePopup", p.Run("show"));
				p.Run("call TopSceneController.OnTapBackground");
				p.Run("wait");
				Assert.Equal("HomeScene", p.Run("scene").Trim());
				Assert.Contains("home_common_api ok", p.Log);
				dir = p.DataDir;
			}
			using (var p = PlayerSession.Start("TopScene", dir))
			{
				Assert.DoesNotContain("user_registration_api", p.Log);
				Assert.Contains("top_api ok", p.Log);
				Assert.DoesNotContain("PolicyAgreePopup", p.Run("show"));
			}
		}

		/// <summary>The transfer popup posts mail and password; the server's account replaces this one and TopScene starts with it.</summary>
		[Fact]
		public void TransferPopupMovesToTheTransferredAccount()
		{
			using var p = OpenTransferPopup();
			string before = Regex.Match(p.Log, @"user_registration_api ok \(uid ([^)]+)\)").Groups[1].Value;
			p.Run("type TransferPopup(Clone)/transfer_input_password/Label abc123");
			p.Run("call TransferPopup.OnSubmitButton");
			Assert.Contains("player@example.com", p.Run("show"));
			p.Run("call MessagePopup.OnLeftButton");
			p.Run("wait");
			Assert.Contains("Data transfer completed.", p.Run("show"));
			p.Run("call MessagePopup.OnCenterButton");
			p.Run("wait");
			string after = Regex.Match(p.Log, @"user_transfer_api ok \(uid ([^)]+)\)").Groups[1].Value;
			Assert.NotEqual(before, after);
			Assert.Contains("user_api ok (uid " + after + ")", p.Log);
			Assert.Equal("TopScene", p.Run("scene").Trim());
		}

		/// <summary>Registering a transfer account with a mail address the popup rejects shows its own warning and posts nothing.</summary>
		[Fact]
		public void TransferRegisterWithBadMailShowsWarning()
		{
			using var p = OpenTransferPopup();
			p.Run("type TransferPopup(Clone)/register_input_id/Label a b@example.com");
			p.Run("call TransferPopup.OnRegisterButton");
			p.Run("wait");
			Assert.Contains("the format is incorrect.", p.Run("show"));
			Assert.DoesNotContain("user_transfer_info_register_api", p.Log);
		}

		/// <summary>Credentials the server does not know: the failure message shows and the account stays.</summary>
		[Fact]
		public void TransferWithWrongPasswordFails()
		{
			using var p = OpenTransferPopup();
			p.Run("type TransferPopup(Clone)/transfer_input_password/Label wrong99");
			p.Run("call TransferPopup.OnSubmitButton");
			p.Run("call MessagePopup.OnLeftButton");
			p.Run("wait");
			string shown = p.Run("show");
			Assert.Contains("Could not transfer data.", shown);
			Assert.Contains("user_transfer_api ok", p.Log);
			string uid = Regex.Match(p.Log, @"user_registration_api ok \(uid ([^)]+)\)").Groups[1].Value;
			Assert.Contains(uid + "_", shown);
		}

		/// <summary>A deleted account (error 1004) opens UserRestoreScene; restoring shows the names and returns to TopScene.</summary>
		[Fact]
		public void DeletedAccountRunsTheRestoreFlow()
		{
			var env = new Dictionary<string, string> { { "GAME_SERVER_FAIL", "user_api:1:1004" } };
			using var p = PlayerSession.Start("TopScene", env: env);
			Assert.Equal("UserRestoreScene", p.Run("scene").Trim());
			p.Run("call UserRestoreSceneController.OnRestoreButton");
			p.Run("wait");
			Assert.Contains("Ando", p.Run("show"));
			p.Run("call UserRestoreSceneController.OnYesButton");
			p.Run("wait");
			Assert.Contains("user_restore_api ok", p.Log);
			Assert.DoesNotContain("ConfirmPanel", p.Run("show"));
			p.Run("call UserRestoreSceneController.OnTopButton");
			p.Run("wait");
			Assert.Equal("TopScene", p.Run("scene").Trim());
		}

		/// <summary>An error on a start call (not registration) shows the error popup; Retry sends it again and the start goes on.</summary>
		[Fact]
		public void StartCallErrorRetriesAndGoesOn()
		{
			var env = new Dictionary<string, string> { { "GAME_SERVER_FAIL", "user_api:1" } };
			using var p = PlayerSession.Start("TopScene", env: env);
			Assert.Contains("(500)", p.Run("show"));
			Assert.DoesNotContain("top_api", p.Log);
			p.Run("call MessagePopup.OnLeftButton");
			p.Run("wait");
			Assert.Contains("user_api ok", p.Log);
			Assert.Contains("top_api ok", p.Log);
			Assert.Contains("PolicyAgreePopup", p.Run("show"));
		}

		/// <summary>Maintenance (error 7000) shows the server's notice; OK sends the call again.</summary>
		[Fact]
		public void MaintenanceShowsTheServersNoticeAndRetries()
		{
			var env = new Dictionary<string, string> { { "GAME_SERVER_FAIL", "user_api:1:7000" } };
			using var p = PlayerSession.Start("TopScene", env: env);
			Assert.Contains("The server is under maintenance.", p.Run("show"));
			p.Run("call MessagePopup.OnCenterButton");
			p.Run("wait");
			Assert.Contains("user_api ok", p.Log);
		}

		/// <summary>The debug panel opens on the device view (uid decoded), its server button reaches the server (which grants nothing), its scene button changes scene.</summary>
		[Fact]
		public void DebugPanelOpensAndItsButtonsRun()
		{
			using var p = PlayerSession.Start("TopScene");
			p.Run("call DebugPanel.TapDebugButton");
			p.Run("wait 2");
			Assert.Matches(@"UID : \d+\\n", p.Run("show"));
			p.Run("call DebugPanel.OnTapAddPoint");
			p.Run("wait");
			Assert.Contains("debug_button_api ok", p.Log);
			p.Run("call DebugPanel.OnTapSceneChange");
			p.Run("tap DebugPanel/ScenePanel/SceneButton_MyPageScene");
			p.Run("wait");
			Assert.Equal("MyPageScene", p.Run("scene").Trim());
		}

		/// <summary>A subscribed user born on 29 February, in a year without one: the start sets the birthday notices and still shows the policy popup.</summary>
		[Fact]
		public void LeapDayBirthdayInAnOrdinaryYearStillReachesThePolicy()
		{
			var env = new Dictionary<string, string> { { "GAME_SERVER_PARAMS", "leap_birthday=1" } };
			using var p = PlayerSession.StartTopScene(env: env);
			Assert.Contains("PolicyAgreePopup", p.Run("show"));
		}

		/// <summary>A deep link that arrives on TopScene loaded a second time (as after an hour away) is followed.</summary>
		[Fact]
		public void DeepLinkOnTopSceneLoadedAgainIsFollowed()
		{
			using var p = PlayerSession.StartAgreed();
			p.Do("call DebugPanel.OnTapSceneTop", "wait");
			Assert.Equal("TopScene", p.Run("scene").Trim());
			p.Do("call DeepLinkController.Receive game://home/3", "wait");
			Assert.Equal("HomeScene", p.Run("scene").Trim());
		}

		/// <summary>Facebook transfer: a Facebook account without data is linked (complete popup); one holding other data
		/// (fb_registered=1) asks first, and its OK moves to that account.</summary>
		[Fact]
		public void FacebookTransferLinksOrMovesToTheLinkedAccount()
		{
			using (var p = PlayerSession.StartAgreed())
			{
				Assert.Contains("TransferFbCompletePopup(Clone)", p.Do("call TopSceneController.OnTransferButton", "wait", "call TrasferSelectionPopup.OnFacebookTransferButton", "wait", "show"));
			}
			using (var p = PlayerSession.StartAgreed(new Dictionary<string, string> { { "GAME_SERVER_PARAMS", "fb_registered=1" } }))
			{
				string shown = p.Do("call TopSceneController.OnTransferButton", "wait", "call TrasferSelectionPopup.OnFacebookTransferButton", "wait", "show");
				Assert.Contains("LabelPlayerName [label \"[FF0000]Anna Smith\"]", shown);
				Assert.Contains("Data transfer completed.", p.Do("call TransferFbConfirmPopup.OnOkButton", "wait", "show"));
				Assert.Contains("[GameServer] user_transfer_api answers user_transfer_api@facebook_id=100000000000001.json", p.Log);
			}
		}

		static PlayerSession OpenTransferPopup()
		{
			var p = PlayerSession.StartAgreed();
			p.Run("call TopSceneController.OnTransferButton");
			p.Run("call TrasferSelectionPopup.OnTransferButton");
			p.Run("wait");
			// An empty submit first: its warning shows, and the password field (built when the popup reads it) takes text.
			p.Run("type TransferPopup(Clone)/transfer_input_id/Label player@example.com");
			p.Run("call TransferPopup.OnSubmitButton");
			Assert.Contains("No mail address and/or password has been entered.", p.Run("show"));
			p.Run("call MessagePopup.OnCenterButton");
			p.Run("wait");
			return p;
		}
	}
}
