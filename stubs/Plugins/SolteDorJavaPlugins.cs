// Stand-in for the game library's Java plug-ins (SolteDorPlugin, the FCM push plug-in, the local-push AlertSender) that VCPlugin reaches through AndroidJavaObject.
using System;
using UnityEngine;

namespace AndroidStandIns
{
	[JavaStandIn("com.voltage.soltedor.SolteDorPlugin")]
	public class SolteDorPlugin
	{
		public static string getAppliVersion()
		{
			return Application.version;
		}

		public static string getTimeZone()
		{
			return TimeZoneInfo.Local.Id;
		}

		/// <summary>This host has no SIM, so no carrier name.</summary>
		public static string getNetworkCarrier()
		{
			return string.Empty;
		}
	}

	[JavaStandIn("com.voltage.soltedor.fcm.VCPushNotification")]
	public class VCPushNotification
	{
		/// <summary>The push registration token of this device, made once.</summary>
		public static string getRegisterId(object activity)
		{
			return DeviceIds.Get("fcm_token");
		}
	}

	[JavaStandIn("com.voltage.soltedor.localpush.AlertSender")]
	public class AlertSender
	{
		public void localPushInJava(object activity, string packageName, string sound, string title, string icon, string ticker, string message, long delayMillis, int tag, string uri, bool vibrate)
		{
			Console.WriteLine("[localpush] reserve " + tag + " in " + (delayMillis / 1000) + " s: " + message);
		}

		public void localPushCancelInJava(object activity, int tag)
		{
			Console.WriteLine("[localpush] cancel " + tag);
		}
	}
}
