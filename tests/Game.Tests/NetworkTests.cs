using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	public class NetworkTests
	{
		/// <summary>
		/// First launch: registration goes out under the default key, the uid and key it answers are stored,
		/// and the next call goes out under the user's own key, which the server reads.
		/// </summary>
		[Fact]
		public void RegisteredUidsKeyIsReadByTheServer()
		{
			using var p = PlayerSession.StartTopScene();
			var m = Regex.Match(p.Log, @"user_registration_api ok \(uid ([^)]+)\)");
			Assert.True(m.Success, p.Log);
			Assert.Contains("device_registration_api ok (uid " + m.Groups[1].Value + ")", p.Log);
		}

		/// <summary>A failed registration shows the error popup with the code; Retry sends it again and it goes through.</summary>
		[Fact]
		public void ApiErrorShowsPopupAndRetrySendsAgain()
		{
			var env = new Dictionary<string, string> { { "GAME_SERVER_FAIL", "user_registration_api:1" } };
			using var p = PlayerSession.StartTopScene(env: env);
			string shown = p.Run("show");
			Assert.Contains("(500)", shown);
			Assert.Contains("Retry", shown);
			Assert.DoesNotContain("user_registration_api ok", p.Log);

			p.Run("call MessagePopup.OnLeftButton");
			p.Run("wait");
			Assert.Contains("user_registration_api ok", p.Log);
			Assert.DoesNotContain("(500)", p.Run("show"));
		}
	}
}
