// Stand-in for the VLink SDK's Java VLinkManager (device ids, the install-measurement call, store links) that VLinkPlugin reaches through AndroidJavaClass.
using System;
using UnityEngine;

namespace AndroidStandIns
{
	[JavaStandIn("com.voltage.vlink.sdk.VLinkManager")]
	public class VLinkManager
	{
		public static void accessVLinkAPI(object activity, string platformID, string contentID, string appliUID)
		{
			Console.WriteLine("[analytics] VLink access platform " + platformID + " content " + contentID + " uid " + appliUID);
		}

		public static void openStoreLink(object activity, string url, string platformID, string contentID, string appliUID)
		{
			Application.OpenURL(url);
		}

		public static string getUniqueID(object activity)
		{
			return DeviceIds.Get("vlink_unique_id");
		}

		public static string getTerminalKey(object activity)
		{
			return DeviceIds.Get("vlink_terminal_key");
		}

		public static string getVIDv3(object activity)
		{
			return DeviceIds.Get("vlink_vid_v3");
		}

		/// <summary>The code of the VLink campaign the app was installed through: none on this host.</summary>
		public static string getVLinkAccd(object activity)
		{
			return string.Empty;
		}
	}
}
