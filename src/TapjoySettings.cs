/*
 * Static purchase and event-tracking entry points grouped by the Category enum. Each one branches
 * on IsFiveRocks, which always returns true. FiveRocksCurrency always returns "JPY".
 */
using UnityEngine;
public static class TapjoySettings {
	public static bool IsFiveRocks
	{
		get
		{
			return true;
		}
	}

	static string FiveRocksCurrency
	{
		get
		{
			return "JPY";
		}
	}

	public enum Category {
		ExchangePoint,
		HomeTapAction,
	}

	//購入時のコール
	public static void Purchase(string product_id, int price)
	{
		if (IsFiveRocks) {
		}
	}

	public static void TrackEvent(Category category, string name, int value)
	{
		if (IsFiveRocks) {
		}
	}

	public static void TrackEvent(Category category, string name, string parameter1, string parameter2 = null, int value = 0)
	{
		if (IsFiveRocks) {
		}
	}
}
