/*
 * Sends measurement events to the Adjust SDK. Every public method goes through TrackEvent, which
 * builds an AdjustEvent from the given event token. When a value is supplied, it is attached as
 * the callback parameter "value". The fixed events use literal tokens, while AdjustPurchaseSend
 * and AdjustSend pass through a token supplied by the caller.
 */
using com.adjust.sdk;

/// <summary>
/// 計測イベントの送信。イベントはAdjust（計測SDK）へ名前で記録する
/// </summary>
public class AdjustSettings {

	private static void TrackEvent(string eventName, string value = null) {
		AdjustEvent adjustEvent = new AdjustEvent(eventName);
		// A null value sends the event with no callback parameter, but an empty string is still
		// attached.
		if (value != null) adjustEvent.addCallbackParameter("value", value);
		// The event is handed to the SDK with no return value or result callback here.
		Adjust.trackEvent(adjustEvent);
	}

	/// <summary>起動</summary>
	public static void TrackEventWakeUp() { TrackEvent("wake_up"); }

	/// <summary>ユーザー登録（VID取得）</summary>
	public static void TrackEventVID() { TrackEvent("vid"); }

	/// <summary>プロローグチュートリアル（タイトルID）</summary>
	public static void TrackEventTutorialPrologue(int titleId) { TrackEvent("tutorial_prologue", titleId.ToString()); }

	/// <summary>チュートリアル完了（タイトルID）</summary>
	public static void TrackEventTutorialEnd(int titleId) { TrackEvent("tutorial_end", titleId.ToString()); }

	public static void TrackEventPurchase() { TrackEvent("purchase"); }

	public static void TrackEventFirstPurchase() { TrackEvent("first_purchase"); }

	public static void TrackEventFirstPurchaseSubscribe() { TrackEvent("first_purchase_subscribe"); }

	public static void TrackEventReward() { TrackEvent("reward"); }

	public static void TrackEventBeginnerMissonStory() { TrackEvent("beginner_mission_story"); }

	public static void TrackEventBeginnerMissonExchange() { TrackEvent("beginner_mission_exchange"); }

	public static void TrackEventBeginnerMissoSpecialStory() { TrackEvent("beginner_mission_special_story"); }

	/// <summary>
	/// サーバが返したイベントトークンで売上を記録する
	/// </summary>
	public static void AdjustPurchaseSend(string token, string price) { TrackEvent(token, price); }

	/// <summary>
	/// サーバが返したイベントトークンを記録する
	/// </summary>
	public static void AdjustSend(string token, bool isUnique) { TrackEvent(token, isUnique ? "unique" : null); }
}
