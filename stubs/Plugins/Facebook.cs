// Stand-in for the Facebook SDK (Facebook.Unity: FB, AccessToken, ILoginResult, IGraphResult, HttpMethod): sign-in answers as a signed-in test user.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		/// <summary>
		/// Only GET exists in this stub; the SDK's HttpMethod also has POST and DELETE.
		/// </summary>
		GET,
	}

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
	}

	class Result : ILoginResult, IGraphResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public string RawResult { get; set; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }

		internal AccessToken(string userId, IEnumerable<string> permissions)
		{
			UserId = userId;
			Permissions = permissions.ToList();
		}
	}

	public static class FB
	{
		/// <summary>The test user every sign-in answers as.</summary>
		static readonly Dictionary<string, object> testUser = new Dictionary<string, object> {
			{ "id", "100000000000001" },
			{ "email", "test.user@example.com" },
			{ "name", "Test User" },
			{ "first_name", "Test" },
			{ "last_name", "User" },
			{ "age_range", new Dictionary<string, object> { { "min", 21 } } },
			{ "link", "https://www.facebook.com/app_scoped_user_id/100000000000001/" },
			{ "gender", "female" },
			{ "locale", "en_US" },
			{ "picture", new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", "https://graph.facebook.com/100000000000001/picture" } } } } },
			{ "timezone", 9 },
			{ "updated_time", "2020-01-01T00:00:00+0000" },
		};

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn {
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			Console.WriteLine("[facebook] Init");
			IsInitialized = true;
			if (onInitComplete != null) {
				onInitComplete();
			}
		}

		public static void ActivateApp()
		{
			Console.WriteLine("[analytics] Facebook ActivateApp");
		}

		/// <summary>
		/// Signs in at once as the test user, with no login dialog and no check of IsInitialized,
		/// unlike the SDK, which shows a login and fails when FB.Init has not been called.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			var perms = permissions ?? new List<string> { "public_profile" };
			Console.WriteLine("[facebook] LogInWithReadPermissions " + string.Join(",", perms));
			AccessToken.CurrentAccessToken = new AccessToken((string)testUser["id"], perms);
			if (callback != null) {
				callback(new Result { RawResult = MiniJSON.Json.Serialize(new Dictionary<string, object> { { "user_id", AccessToken.CurrentAccessToken.UserId } }) });
			}
		}

		public static void LogOut()
		{
			Console.WriteLine("[facebook] LogOut");
			AccessToken.CurrentAccessToken = null;
		}

		/// <summary>Answers "/me?fields=..." with the asked fields of the signed-in test user; anything else is an error.</summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
		{
			Console.WriteLine("[facebook] API " + method + " " + query);
			var result = new Result();
			// No request is sent, unlike the SDK, which calls the Graph API; the method argument
			// is only printed.
			string path = query.Split('?')[0];
			if (!IsLoggedIn) {
				result.Error = "An active access token must be used to query information about the current user.";
			} else if (path != "/me" && path != "me") {
				result.Error = "Unsupported get request: " + path;
			} else {
				var fields = new List<string> { "id", "name" };
				int at = query.IndexOf("fields=", StringComparison.Ordinal);
				if (at >= 0) {
					fields = query.Substring(at + 7).Split('&')[0].Split(',').ToList();
				}
				var answer = new Dictionary<string, object>();
				foreach (string f in fields) {
					if (testUser.ContainsKey(f)) {
						answer[f] = testUser[f];
					}
				}
				result.RawResult = MiniJSON.Json.Serialize(answer);
			}
			if (callback != null) {
				callback(result);
			}
		}
	}
}
