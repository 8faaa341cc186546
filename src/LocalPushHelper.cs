using SolteDor;

public static class LocalPushHelper
{
	public static void ReserveLocalPush(string message, int time, int tag)
	{
		#if !UNITY_EDITOR
		SolteDor.VCPlugin.ReserveLocalPush (message, time, tag, string.Empty, string.Empty);
		#endif
	}

	public static void CancelLocalPush(int tag)
	{
		#if !UNITY_EDITOR
		SolteDor.VCPlugin.CancelLocalPush (tag);
		#endif
	}
}
