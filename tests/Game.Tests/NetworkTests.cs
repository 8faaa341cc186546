using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	public class NetworkTests
	{
		/// <summary>
		/// First launch: registration goes out under the default key, the uid and key it answers are stored,
		/// and the next call goes out under the user's own key. Second launch: the uid is kept, no new
		/// registration, and the server still reads the client's envelope.
		/// </summary>
		[Fact]
		public void RegisteredUidIsKeptAndItsKeyReadByTheServer()
		{
			string dir, uid;
			using (var p = PlayerSession.StartTopScene())
			{
				var m = Regex.Match(p.Log, @"user_registration_api ok \(uid ([^)]+)\)");
				Assert.True(m.Success, p.Log);
				uid = m.Groups[1].Value;
				Assert.Contains("device_registration_api ok (uid " + uid + ")", p.Log);
				dir = p.DataDir;
			}
			using (var p = PlayerSession.StartTopScene(dir))
			{
				Assert.DoesNotContain("user_registration_api", p.Log);
				Assert.Contains("device_registration_api ok (uid " + uid + ")", p.Log);
			}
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
