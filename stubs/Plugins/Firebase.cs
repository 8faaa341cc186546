// Stand-in for the Firebase SDK (FirebaseApp, Firebase.Analytics): dependencies are always available and analytics calls are printed.
using System;
using System.Threading.Tasks;

namespace Firebase
{
	public enum DependencyStatus
	{
		Available,
		UnavailableOther,
	}

	public sealed class FirebaseApp
	{
		/// <summary>Nothing is missing on this host, so the check finishes at once as Available.</summary>
		public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
		{
			return Task.FromResult(DependencyStatus.Available);
		}
	}
}

namespace Firebase.Analytics
{
	public static class FirebaseAnalytics
	{
		public static void LogEvent(string name)
		{
			Console.WriteLine("[analytics] Firebase LogEvent " + name);
		}
	}
}
