// Stand-in for the Adjust SDK's Adjust component and events (com.adjust.sdk): prints that it started and each tracked event.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
	public class Adjust : MonoBehaviour
	{
		void Awake()
		{
			Console.WriteLine("[analytics] Adjust start");
		}

		public static void trackEvent(AdjustEvent adjustEvent)
		{
			Console.WriteLine("[analytics] Adjust trackEvent " + adjustEvent.eventToken + (adjustEvent.callbackList.Count == 0 ? string.Empty : " " + string.Join(" ", adjustEvent.callbackList)));
		}
	}

	public class AdjustEvent
	{
		internal string eventToken;
		internal List<string> callbackList = new List<string>();

		public AdjustEvent(string eventToken)
		{
			this.eventToken = eventToken;
		}

		public void addCallbackParameter(string key, string value)
		{
			callbackList.Add(key + "=" + value);
		}
	}
}
