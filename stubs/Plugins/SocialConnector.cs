// Stand-in for the SocialConnector share plug-in: Share prints what would go to the device's share sheet.
using System;

namespace SocialConnector
{
	public static class SocialConnector
	{
		public static void Share(string text, string url)
		{
			Console.WriteLine("[share] " + text + " " + url);
		}
	}
}
