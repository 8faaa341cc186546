// Stand-in for the Java plug-in that tells which of the given apps are installed on the device: on this host, none.
using System;
using UnityEngine;
using System.Collections.Generic;

namespace AndroidStandIns
{
	[JavaStandIn("com.voltage.installAppInfo.InstallAppInfoPlugin")]
	public class InstallAppInfoPlugin
	{
		/// <summary>titleSchemes: {title id: url scheme}; answers {title id: scheme} for each app installed.</summary>
		public static string checkOwn(object activity, string titleSchemes)
		{
			var installed = new Dictionary<string, object>();
			return MiniJSON.Json.Serialize(installed);
		}
	}
}
