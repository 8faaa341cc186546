// Stand-in for the IronSource ad SDK (IronSource.Agent, IronSourceEvents, IronSourcePlacement, IronSourceError): a rewarded video shows at once and reports it was watched.
using System;
using UnityEngine;

public class IronSource
{
	static IronSource agent;
	bool initialized;

	public static IronSource Agent {
		get {
			if (agent == null) {
				agent = new IronSource();
			}
			return agent;
		}
	}

	public void init(string appKey)
	{
		Console.WriteLine("[ads] IronSource init " + appKey);
		initialized = true;
		// The SDK reports the first video as available once it has loaded; IronSourceEvents delivers it on its next frame.
		IronSourceEvents.pendingAvailability = true;
	}

	public void onApplicationPause(bool isPaused)
	{
		Console.WriteLine("[ads] IronSource onApplicationPause " + isPaused);
	}

	public bool isRewardedVideoAvailable()
	{
		return initialized;
	}

	/// <summary>Plays the video at once: opened, started, ended, rewarded, closed; or show-failed before init.</summary>
	public void showRewardedVideo(string placementName)
	{
		Console.WriteLine("[ads] IronSource showRewardedVideo " + placementName);
		if (!initialized) {
			IronSourceEvents.ShowFailed(new IronSourceError(509, "Show Fail - No ads to show"));
			return;
		}
		IronSourceEvents.PlayedToEnd(new IronSourcePlacement(placementName));
	}
}

public class IronSourceEvents : MonoBehaviour
{
	public static event Action onRewardedVideoAdOpenedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
	public static event Action onRewardedVideoAdStartedEvent;
	public static event Action onRewardedVideoAdEndedEvent;
	public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
	public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

	internal static bool pendingAvailability;

	internal static void ShowFailed(IronSourceError error)
	{
		onRewardedVideoAdShowFailedEvent?.Invoke(error);
	}

	internal static void PlayedToEnd(IronSourcePlacement placement)
	{
		onRewardedVideoAdOpenedEvent?.Invoke();
		onRewardedVideoAdStartedEvent?.Invoke();
		onRewardedVideoAdEndedEvent?.Invoke();
		onRewardedVideoAdRewardedEvent?.Invoke(placement);
		onRewardedVideoAdClosedEvent?.Invoke();
	}

	void Update()
	{
		if (pendingAvailability && onRewardedVideoAvailabilityChangedEvent != null) {
			pendingAvailability = false;
			onRewardedVideoAvailabilityChangedEvent(true);
		}
	}
}

public class IronSourcePlacement
{
	readonly string placementName;

	public IronSourcePlacement(string placementName) { this.placementName = placementName; }
	public override string ToString() { return placementName; }
}

public class IronSourceError
{
	readonly int code;
	readonly string description;

	public IronSourceError(int code, string description)
	{
		this.code = code;
		this.description = description;
	}

	public override string ToString() { return code + " : " + description; }
}
