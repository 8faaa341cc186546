// Stand-in for the engine's Social API: the device's sign-in service answers as a signed-in test user.
using System;

namespace UnityEngine {
	public interface ILocalUser {
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
		string id { get; }
		string userName { get; }
	}

	public static class Social {
		class LocalUser : ILocalUser {
			bool signedIn;
			public void Authenticate(Action<bool> callback) { signedIn = true; if (callback != null) callback(true); }
			public bool authenticated { get { return signedIn; } }
			public string id { get { return "test-user"; } }
			public string userName { get { return "Test User"; } }
		}
		static readonly ILocalUser user = new LocalUser();
		public static ILocalUser localUser { get { return user; } }
	}
}
